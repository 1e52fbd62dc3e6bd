/*
 * Runs the world map selector as a high-priority input listener. On enable it selects the node
 * named by the loaded night config, or a default node. The player can then move between nodes by
 * direction or by mouse proximity. Confirming travels to the chosen location; confirming the
 * initially selected node closes the map instead. Opening and closing go through scene fades, and
 * the static flags _isClosing and IsMapLoading block input during transitions. While enabled it
 * hides some characters and the flashlight, restores the flashlight on disable, and settles any
 * half-finished flashlight equip.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;

public class MapPanel : SingletonInputListener<MapPanel>
{
	[SerializeField]
	private MapSelectorModule[] Locations;
	[SerializeField]
	private GameObject RelatedObj;
	[SerializeField]
	private GameObject CameraPreview;

	[SerializeField]
	private GameObject DefaultSelected;

	private GameObject CurrentlySelected;
	private GameObject InitialSelected;

	/// <summary>
	/// Static, so these flags outlive scene loads. OnEnable and OnDisable both reset IsMapLoading
	/// to false.
	/// </summary>
	public static bool IsMapLoading = false;
	public static bool IsLoadFromMap = false;

	private RaycastHit RaycastHit;
	const string WORLD_MAP_NODE_TAG = "WorldMapNode";

	private float mouseInputCooldown = 0f;
	private bool isInitializing = false;
	/// <summary>
	/// Static so the static open and close helpers can set it. While it is true, node selection,
	/// select and click input are ignored.
	/// </summary>
	private static bool _isClosing = false;
	private bool isFindingClosestLocation = false;

	public MixedAudioPlayer OpenSFX;
	public MixedAudioPlayer CloseSFX;

	void Start()
	{
		// Opening the map forces an open pause menu shut.
		if(SingletonMB<PauseMenu>.Instance.PausePanelActive)
		{
			SingletonMB<PauseMenu>.Instance.ForceClose();
		}

		_isClosing = false;
	}

	public void SelectMapNode(GameObject selectable)
	{
		if(_isClosing)
		{
			return;
		}

		if(IsMapLoading)
		{
			return;
		}

		if (CurrentlySelected && CurrentlySelected.HasComponent<ExplicitSelectEvents>())
		{
			CurrentlySelected.GetComponent<ExplicitSelectEvents>().OnDeselected();
		}

		CurrentlySelected = selectable;

		if (CurrentlySelected && CurrentlySelected.HasComponent<ExplicitSelectEvents>())
		{
			CurrentlySelected.GetComponent<ExplicitSelectEvents>().OnSelected();
		}
	}
	
	/// <summary>
	/// Unlike SelectMapNode, this ignores _isClosing and records the node as InitialSelected, which
	/// confirmation later treats as "close the map".
	/// </summary>
	void SelectMapNodeInitial(GameObject selectable)
	{
		if(IsMapLoading)
		{
			return;
		}

		if (CurrentlySelected && CurrentlySelected.HasComponent<ExplicitSelectEvents>())
		{
			CurrentlySelected.GetComponent<ExplicitSelectEvents>().OnDeselected();
		}

		CurrentlySelected = selectable;

		if (CurrentlySelected && CurrentlySelected.HasComponent<ExplicitSelectEvents>())
		{
			CurrentlySelected.GetComponent<ExplicitSelectEvents>().OnSelected();
		}

		InitialSelected = CurrentlySelected;
	}

	#region Navigation

	public override int Priority => 800_000;
	public override bool DefaultInputConsumption => true;

	public override bool OnCancelInput(InputAction.CallbackContext ctx)
	{
		if (ctx.started && !IsMapLoading)
		{
			CloseWorldMap();

		}

		// Always returns true, whether or not the cancel was acted on.
		return true;
	}

	public static void OpenWorldMap()
	{
		_OpenWorldMap();
	}

	private static void _OpenWorldMap()
	{
		if (!SingletonMB<MapPanel>.Instance)
		{
			// The selector scene is loaded only when no MapPanel exists, so a second open call
			// while the map is up only clears _isClosing.
			SingletonMB<SceneFader>.Instance?.FadeToScene("Mechanic_MapSelector");
		}

		_isClosing = false;
	}

	public static void OpenWorldMap(Transform savePos)
	{
		if (!SingletonMB<MapPanel>.Instance)
		{
			SingletonMB<SceneFader>.Instance?.FadeToScene("Mechanic_MapSelector", savePos);
		}

		_isClosing = false;
	}

	public static void CloseWorldMap()
	{
		_CloseWorldMap();
	}

	private static void _CloseWorldMap()
	{
		// Set before the delayed fade, so select and click input during the short wait is ignored.
		_isClosing = true;

		SingletonMB<MapPanel>.Instance.CloseSFX?.PlayAudio();

		SingletonMB<MapPanel>.Instance.InvokeDelayed(0.1f, () =>
		{
			// Checkpoints hidden in OnEnable are shown again before returning to the previous
			// scene.
			SpeedrunTimerMB.Instance.ChangeCheckpointsVisible(true);

			SingletonMB<SceneFader>.Instance?.FadeToScene(SceneFader.PreviousSceneName);
		});
	}

	public override bool OnUINavigationInput(InputAction.CallbackContext ctx)
	{
		if (ctx.started && !IsMapLoading)
		{
			Vector2 val = ctx.ReadValue<Vector2>();
			// Horizontal input takes precedence. For example, (1, 1) only tries the right
			// neighbour. A missing neighbour leaves the selection unchanged.
			if(val.x != 0f)
			{
				GameObject node;
				if(val.x > 0f && HasRightNeighbor(out node))
				{
					SelectMapNode(node);
				}
				else if(val.x < 0f && HasLeftNeighbor(out node))
				{
					SelectMapNode(node);
				}

			}
			else if(val.y != 0f)
			{
				GameObject node;
				if(val.y > 0f && HasTopNeighbor(out node))
				{
					SelectMapNode(node);
				}
				else if(val.y < 0f && HasBottomNeighbor(out node))
				{
					SelectMapNode(node);
				}
			}
		}

		return true;
	}
	
	/// <summary>
	/// Checks one location per frame and selects the nearest to the mouse in world space after the
	/// loop. The flag keeps a second search from starting while one runs. With 5 locations, the
	/// selection changes about 5 frames after the call.
	/// </summary>
	private IEnumerator FindClosestLocation()
	{
		if(isFindingClosestLocation)
			yield break;

		isFindingClosestLocation = true;

		int closestIndex = 0;
		float smallestMagSqr = float.PositiveInfinity;
		for (int i = 0; i < Locations.Length; i++)
		{
			var worldPos = (Vector2)Camera.main.ScreenToWorldPoint(Mouse.current.position.ReadValue());
			var sqrMag = ((Vector2)Locations[i].transform.position - worldPos).sqrMagnitude;
			if (sqrMag < smallestMagSqr)
			{
				smallestMagSqr = sqrMag;
				closestIndex = i;
			}

			yield return null;
		}

		SelectMapNode(Locations[closestIndex].gameObject);

		isFindingClosestLocation = false;
	}

	public override bool OnMousePositionInput(InputAction.CallbackContext ctx)
	{
		// Only the canceled phase of mouse-position input starts the search.
		if(ctx.canceled && !IsMapLoading && !isFindingClosestLocation)
		{
			StartCoroutine(FindClosestLocation());
		}

		return true;
	}

	public override bool OnSelectInput(InputAction.CallbackContext ctx)
	{
		if(_isClosing)
		{
			return false;
		}

		if (ctx.started && !IsMapLoading && CurrentlySelected)
		{
			// Confirming the node selected on open closes the map instead of travelling.
			// IsMapLoading is then set so later confirms are ignored.
			if(InitialSelected == CurrentlySelected)
			{
				CloseWorldMap();
				IsMapLoading = true;

				return true;
			}

			if (!IsMapLoading && CurrentlySelected.HasComponent<MapSelectorModule>())
			{
				CurrentlySelected.GetComponent<MapSelectorModule>().GoToSelectedLocation();
			}
		}

		return true;
	}

	public override bool OnMouseClickInput(InputAction.CallbackContext ctx)
	{
		if(_isClosing)
		{
			return false;
		}

		if(CurrentlySelected == null)
		{
			return false;
		}

		var worldPos = (Vector2)Camera.main.ScreenToWorldPoint(Mouse.current.position.ReadValue());
		// A click counts only when the pointer lies inside the selected node's BoxCollider2D;
		// otherwise the method returns false.
		if (!CurrentlySelected.GetComponent<BoxCollider2D>().OverlapPoint(worldPos))
		{
			return false;
		}

		if (ctx.started && !IsMapLoading && CurrentlySelected)
		{
			if(InitialSelected == CurrentlySelected)
			{
				CloseWorldMap();
				IsMapLoading = true;

				return true;
			}

			if (!IsMapLoading && CurrentlySelected.HasComponent<MapSelectorModule>())
			{
				CurrentlySelected.GetComponent<MapSelectorModule>().GoToSelectedLocation();
			}
		}

		return true;
	}


	/// <summary>
	/// Reads the Top link of the selected node's NeighborNode. A missing component or unset link
	/// returns false with a null neighbour. The Bottom, Left and Right helpers below follow the
	/// same pattern.
	/// </summary>
	protected bool HasTopNeighbor(out GameObject neighbor)
	{
		neighbor = null;

		var node = CurrentlySelected.GetComponent<NeighborNode>();

		if (node is NeighborNode neighborNode)
		{
			if (neighborNode.neighbors.Top)
			{
				neighbor = neighborNode.neighbors.Top;

				return true;
			}
		}

		return (neighbor != null);
	}

	protected bool HasBottomNeighbor(out GameObject neighbor)
	{
		neighbor = null;

		var node = CurrentlySelected.GetComponent<NeighborNode>();

		if (node is NeighborNode neighborNode)
		{
			if (neighborNode.neighbors.Bottom)
			{
				neighbor = neighborNode.neighbors.Bottom;

				return true;
			}
		}

		return (neighbor != null);
	}

	protected bool HasLeftNeighbor(out GameObject neighbor)
	{
		neighbor = null;

		var node = CurrentlySelected.GetComponent<NeighborNode>();

		if (node is NeighborNode neighborNode)
		{
			if (neighborNode.neighbors.Left)
			{
				neighbor = neighborNode.neighbors.Left;

				return true;
			}
		}

		return (neighbor != null);
	}

	protected bool HasRightNeighbor(out GameObject neighbor)
	{
		neighbor = null;

		var node = CurrentlySelected.GetComponent<NeighborNode>();

		if (node is NeighborNode neighborNode)
		{
			if (neighborNode.neighbors.Right)
			{
				neighbor = neighborNode.neighbors.Right;

				return true;
			}
		}

		return (neighbor != null);
	}


	#endregion

	protected override void OnEnable()
	{
		base.OnEnable();

		AdventurePC.Instance?.Stop();

		IsMapLoading = false;

		// The node to select is the one named after the night config's location, otherwise
		// DefaultSelected. Only tagged MapSelectorModules under RelatedObj are searched, and
		// SingleOrDefault throws if two of them share that name.
		string TargetLevel = LocationManager.HasNightConfig() ? LocationManager.LoadedNightConfig.GetLocation() : DefaultSelected.name;
		GameObject go;
		if (SingletonMB<GameManager>.Instance && (go = RelatedObj.GetComponentsInChildren<MapSelectorModule>().Where(t => t.tag == WORLD_MAP_NODE_TAG).Select(t => t.gameObject).SingleOrDefault(t => t.name == TargetLevel)) != null && go != null)
		{
			SelectMapNodeInitial(go);
		}
		else
		{
			SelectMapNodeInitial(DefaultSelected);
		}

		if (SingletonMB<GameManager>.Instance)
		{
			SingletonMB<GameManager>.Instance?.SpringBonnie?.gameObject?.SetActive(false);
			SingletonMB<GameManager>.Instance?.ChicaController?.GetChica?.gameObject?.SetActive(false);

			if(SingletonMB<GameManager>.Instance.BonnieController)
			{
				SingletonMB<GameManager>.Instance.BonnieController.enabled = false;
			}

			if(SingletonMB<GameManager>.Instance.ChicaController)
			{
				SingletonMB<GameManager>.Instance.ChicaController.enabled = false;
			}
		}

		// Once a room is visible, RelatedObj is moved to the room's position, but with the x of
		// the room's camera.
		this.InvokeDelayed(new WaitUntil(() => SingletonMB<LocationManager>.Instance && SingletonMB<LocationManager>.Instance.VisibleRoom), () =>
		{
			Vector3 newPos = SingletonMB<LocationManager>.Instance.VisibleRoom.transform.position;
			newPos.x = SingletonMB<LocationManager>.Instance.VisibleRoom.RoomCamera.transform.position.x;
			RelatedObj.transform.position = newPos;
		});

		OpenSFX?.PlayAudio();

		// An equipped flashlight is hidden while the map is open; OnDisable shows it again.
		if(SingletonMB<GameManager>.Instance.Oswald.FlashtlightEquipped)
		{
			SingletonMB<GameManager>.Instance.Oswald.Flashlight.SetActive(false);
		}

		FlashlightAntiBlock();

		// Hidden here and shown again in _CloseWorldMap.
		SpeedrunTimerMB.Instance.ChangeCheckpointsVisible(false);
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		if(SingletonMB<GameManager>.Instance.Oswald.FlashtlightEquipped)
		{
			SingletonMB<GameManager>.Instance.Oswald.Flashlight.SetActive(true);
		}

		FlashlightAntiBlock();

		IsMapLoading = false;
	}

	/// <summary>
	/// If the flashlight is mid-transition, the player controller is set to process again and the
	/// state jumps to its end. For example, Equipping becomes Equipped and Unequipping becomes
	/// Unequipped.
	/// </summary>
	private void FlashlightAntiBlock()
	{
		if(SingletonMB<GameManager>.Instance.Oswald.IsOnFlashlightTransition)
		{
			((OswaldController)SingletonMB<PlayerController>.Instance).SetProcess(true);
			if(SingletonMB<GameManager>.Instance.Oswald.CurrentFlaslightState == Oswald.FlashlightState.Equipping)
			{
				SingletonMB<GameManager>.Instance.Oswald.CurrentFlaslightState = Oswald.FlashlightState.Equipped;
			}
			else if (SingletonMB<GameManager>.Instance.Oswald.CurrentFlaslightState == Oswald.FlashlightState.Unequipping)
			{
				SingletonMB<GameManager>.Instance.Oswald.CurrentFlaslightState = Oswald.FlashlightState.Unequipped;
			}
		}
	}
}
