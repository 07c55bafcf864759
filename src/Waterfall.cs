/*
 * Runs one pooled waterfall effect under a connector: filling raises and widens its mesh while
 * fading it in, draining lowers and fades it, then detaches it and returns it to its pool. One
 * coroutine runs at a time, and both start from a height taken from the parent connector's water
 * level. The prefab hands out instances through GetPooledInstance, creating its pool on first use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.DesignPatterns;

public class Waterfall : MonoBehaviour
{
	public MeshFilter meshFilter;
	public ParticleSystem particleSystem;

	[System.NonSerialized]
	private WaterfallsPool poolInstanceForPrefab;

	[System.NonSerialized]
	public Animator animator;

	// Vertices colors and positions
	private Vector3[] vertices;
	private Color[] vertexColors;
	private Mesh mesh;

	System.Collections.IEnumerator coroutine;

	// From where animation fill/unfill
	private Vector3 initialPos;
	/// <summary>
	/// Captured in Awake; ReturnToPool restores them and the drain shrinks toward initialScale.
	/// </summary>
	private Vector3 initialScale;

	private bool debug = true;

	
	public WaterfallsPool pool { get; set; }

	private void Awake()
	{
		mesh = meshFilter.mesh;

		initialPos = meshFilter.transform.localPosition;
		initialScale = meshFilter.transform.localScale;
	}

	public void ReturnToPool()
	{
		// pool is set by WaterfallsPool when it creates the instance; an instance without one is
		// destroyed instead.
		if (pool)
		{
			transform.parent = null;

			meshFilter.transform.localPosition = initialPos;
			meshFilter.transform.localScale = initialScale;
			meshFilter.GetComponent<MeshRenderer>().enabled = false;
			pool.AddObject(this);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public T GetPooledInstance<T>() where T : Waterfall
	{
		// Called on the prefab; Unity's object test also treats a destroyed pool as missing and
		// replaces it.
		if (poolInstanceForPrefab == false)
		{
			poolInstanceForPrefab = WaterfallsPool.GetPool(this);
		}
		return (T)poolInstanceForPrefab.GetObject();
	}

	public void OnStopWaterfallEnd()
	{
        // Needs a parent; clearing the connector's reference makes the next StartWaterFall take a
        // fresh instance.
        ModuleConnector c = transform.parent.GetComponent<ModuleConnector>();
        if (c != null)
        {
            c.waterfall = null;
        }

		ReturnToPool();
	}

	public void StartWaterfall()
	{
		StopOldAndStartCoroutine(WaterfallFill());
	}
	public void StopWaterfall()
	{
		StopOldAndStartCoroutine(WaterfallDrain());
	}

	public void StopWaterfallInstantly()
	{
		meshFilter.GetComponent<MeshRenderer>().enabled = false;
		particleSystem.Stop();
		if (coroutine != null)
		{
			StopCoroutine(coroutine);
		}
		OnStopWaterfallEnd();
	}

	private void StopOldAndStartCoroutine(IEnumerator c)
	{
		if (coroutine != null)
		{
			StopCoroutine(coroutine);
		}

		coroutine = c;
		StartCoroutine(coroutine);
	}

	IEnumerator WaterfallFill()
	{
		particleSystem.Play();

		float waterLevel = transform.parent.GetComponent<ModuleConnector>().GetWaterLevel();

		Vector3 posFrom = meshFilter.transform.localPosition;
		// Starts at the connector level times yAtFullFilled minus yBecomeVisible and rises 0.1 ×
		// speedIn per second to yAtFullFilled − yBecomeVisible; with 1, 0.2 and level 0.5 it
		// starts at 0.3 of 0.8, so alpha and scale begin at 0.375.
		posFrom.y = waterLevel * Style.Instance.style.yAtFullFilled - Style.Instance.style.yBecomeVisible;
		Vector3 posTo = posFrom;

		Vector3 scaleFrom = new Vector3(waterLevel * Style.Instance.style.yAtFullFilled, 1, waterLevel * Style.Instance.style.yAtFullFilled);
		Vector3 scaleTo = new Vector3(1, 1, 1);

		meshFilter.transform.localScale = scaleFrom;
		meshFilter.GetComponent<MeshRenderer>().enabled = true;

		vertexColors = mesh.colors;

		float yAtFullFilled = Style.Instance.style.yAtFullFilled - Style.Instance.style.yBecomeVisible;
		float value = 0;

		// Stops at the target with the waterfall still shown; only a drain or instant stop returns
		// it.
		while (meshFilter.transform.localPosition.y < yAtFullFilled)
		{

			posTo.y += 0.1f * Style.Instance.style.speedIn * Time.smoothDeltaTime;
			meshFilter.transform.localPosition = posTo;

			// The fraction of target height drives both scale and alpha.
			value = (meshFilter.transform.localPosition.y / yAtFullFilled);

			meshFilter.transform.localScale = Vector3.Lerp(scaleFrom, scaleTo, value);

			for (int i = 0; i < vertexColors.Length; ++i)
			{
				Color tempColor = vertexColors[i];
				tempColor.a = value;
				vertexColors[i] = tempColor;
			}
			mesh.colors = vertexColors;

			yield return null;
		}
	}

	IEnumerator WaterfallDrain()
	{
		particleSystem.Stop();
		meshFilter.GetComponent<MeshRenderer>().enabled = true;

		float waterLevel = transform.parent.GetComponent<ModuleConnector>().GetWaterLevel();

		Vector3 posFrom = meshFilter.transform.localPosition;
		posFrom.y = waterLevel * Style.Instance.style.yAtFullFilled - Style.Instance.style.yBecomeVisible;
		Vector3 posTo = posFrom;

		Vector3 scaleFrom = new Vector3(waterLevel, 1, waterLevel);
		Vector3 scaleTo = initialScale;

		vertexColors = mesh.colors;

		float yAtFullFilled = Style.Instance.style.yAtFullFilled - Style.Instance.style.yBecomeVisible;
		float value = 0;

		while (meshFilter.transform.localPosition.y > Style.Instance.style.yBecomeVisible)
		{

			posTo.y += -0.1f * Style.Instance.style.speedIn * Time.smoothDeltaTime;
			meshFilter.transform.localPosition = posTo;

			value = (meshFilter.transform.localPosition.y / yAtFullFilled);

			// Arguments are reversed from the fill, so scale moves from the (level, 1, level) end
			// toward initialScale as the height drops.
			meshFilter.transform.localScale = Vector3.Lerp(scaleTo, scaleFrom, value);

			for (int i = 0; i < vertexColors.Length; ++i)
			{
				Color tempColor = vertexColors[i];
				tempColor.a = value;
				vertexColors[i] = tempColor;
			}
			mesh.colors = vertexColors;

			yield return null;
		}

		// Hidden and handed back once the height reaches yBecomeVisible.
		meshFilter.GetComponent<MeshRenderer>().enabled = false;

		OnStopWaterfallEnd();
	}
}
