/*
 * Spawns short-lived confetti copies at random points in a rectangle around this object, one every
 * spawnInterval, from Play until Stop halts the loop. Each copy is parented here and destroyed
 * after lifeTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConfettiPlayer : MonoBehaviour
{
	[SerializeField]
	private GameObject confettiPrefab;
	[SerializeField]
	private float spawnInterval = 0.4f;
	[SerializeField]
	private float lifeTime = 1.2f;

	[SerializeField]
	private float minX;
	[SerializeField]
	private float minY;

	[SerializeField]
	private float maxX;
	[SerializeField]
	private float maxY;

	public Coroutine _routine;

	public void Play()
	{
		_routine = StartCoroutine(SpawnRoutine());
	}

	public void Stop()
	{
		if (_routine != null)
		{
			StopCoroutine(_routine);
		}
	}

	/// <summary>
	/// Returns the rectangle's corners in world space, in the order min-min, max-min, max-max,
	/// min-max.
	/// </summary>
	private List<Vector2> GetBounds()
	{
		Vector2 pos = transform.position;

		return new List<Vector2>
		{
			new Vector2(minX, minY) + pos,
			new Vector2(maxX, minY) + pos,
			new Vector2(maxX, maxY) + pos,
			new Vector2(minX, maxY) + pos
		};
	}

	private IEnumerator SpawnRoutine()
	{
		while (true)
		{
			var confetti = Instantiate(
				confettiPrefab,
				GetRandomPoint() + transform.position,
				Quaternion.identity,
				transform
			);

			Destroy(confetti, lifeTime);

			// The first copy appears at once; the wait follows each spawn.
			yield return new WaitForSeconds(spawnInterval);
		}
	}
	
	private Vector3 GetRandomPoint()
	{
		float x = Random.Range(minX, maxX);
		float y = Random.Range(minY, maxY);

		return new Vector3(x, y, 0);
	}
}
