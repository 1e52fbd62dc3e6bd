/*
 * Drives parallax layers from a tracked object's position. Start captures the layers under the
 * container, sorted by order. Update, which also runs in edit mode while previewing, feeds each
 * layer the tracker position minus its origin. CreateLayerSettings rebuilds the Origin and Offset
 * objects for every layer.
 */
namespace ZALRIVAN.ParallaxSystem
{
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	[ExecuteInEditMode]
	public class ParallaxSystem : MonoBehaviour
	{
		/// <summary>
		/// Without this flag, Update returns early outside Play mode.
		/// </summary>
		private bool PreviewParallax;
		
		public OswaldTracker ActiveTracker;

		[SerializeField]
		private Transform Container;

		private Transform GetContainer => Container ? Container : transform;

		/// <summary>
		/// The child array is fetched when this is read, but OrderBy is deferred, so the sort runs
		/// again on each enumeration of that same set of layers.
		/// </summary>
		private IEnumerable<ParallaxLayer> GetOrderedLayer => GetContainer.GetComponentsInChildren<ParallaxLayer>().OrderBy(t => t.GetOrder);
		private IEnumerable<ParallaxLayer> CurrentOrderedLayer;

		private void Start()
		{
			CurrentOrderedLayer = GetOrderedLayer;
		}

		private void Update()
		{
			if(Application.isPlaying == false && PreviewParallax == false)
				return;	

			foreach (ParallaxLayer item in CurrentOrderedLayer)
			{
				item?.SetPosition(ActiveTracker.GetControl.position - item.Origin.Position);
			}
		}

		private void CreateLayerSettings()
		{
			string GetSettingName(int order) => $"Layer {order} Setting";


			Transform Setting = null;

			// destroy all existing children that hold no parallax layer
			for (int i = transform.childCount; i > 0; --i)
			{
				Transform child = transform.GetChild(i - 1);
				if (child.GetComponentInChildren<ParallaxLayer>(true) == null)
					DestroyImmediate(child.gameObject);
			}

			if (Setting == null)
				Setting = new GameObject("Settings").transform;
			
			Setting.SetParent(transform);

			CurrentOrderedLayer = GetOrderedLayer;

			foreach (ParallaxLayer item in CurrentOrderedLayer)
			{
				GameObject GetSetting = new GameObject(GetSettingName(item.GetOrder));
				GetSetting.transform.SetParent(Setting);

				GameObject Offset = new GameObject("Offset", typeof(ParallaxOffset));
				GameObject Origin = new GameObject("Origin", typeof(ParallaxOrigin));

				Origin.transform.SetParent(GetSetting.transform);
				Offset.transform.SetParent(Origin.transform);

				ParallaxOrigin origin = Origin.GetComponent<ParallaxOrigin>();
				ParallaxOffset offset = Offset.GetComponent<ParallaxOffset>();

				origin.SetPosition(ActiveTracker.GetControl.position);
				// The origin sits at the tracker and the offset equals tracker minus layer, so the
				// first placement, origin minus offset minus zero, is the layer's position at
				// setup.
				offset.SetPosition(ActiveTracker.GetControl.position - item.transform.position, false);

				item.SetReference(origin, offset);
			}
		}

	}
}
