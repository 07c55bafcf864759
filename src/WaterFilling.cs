/*
 * Routes fill and drain commands for one water piece to the child WaterMeshAnim and attaches
 * pooled waterfalls to connectors. Connectors are read once in Start from that child, and their
 * WaterState decides whether a fill uses one connector or all connectors turned on. Mesh animation
 * is driven only when no child Animator was found.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaterFilling : MonoBehaviour
{
	public Waterfall waterfallPrefab;

	private Animator animator;

	private AbstractShape shape;

	private ModuleConnector[] connectors;

	private int[] waterfallHashes = { Animator.StringToHash("waterfall_in"), Animator.StringToHash("waterfall_out"), Animator.StringToHash("waterfall_out_instantly") };
	private int animSpeedHash = Animator.StringToHash("AnimSpeed");

	private Animator waterfallAnimator;

	private void Start()
	{

		animator = GetComponentInChildren<Animator>();
		shape = transform.parent.parent.GetComponent<AbstractShape>();
		connectors = GetComponentInChildren<Water.WaterMeshAnim>().moduleConnectors;
	}

	public void WaterOutAnimSpeed(float speed)
	{
		if (animator != null)
		{
			// Does nothing when no Animator was found in children.
			animator.SetFloat(animSpeedHash, speed);
		}
	}

	// Commands to start animation filling/draining water from the edge that listens an event
	// Deprecated
	public void Fill()
	{
		// Uses the first connector, so at least one must exist.
		FillFromConnector(connectors[0]);

	}
	public void Drain()
	{
		DrainFromConnector(connectors[0]);
	}


	public void FillFromConnector(ModuleConnector connector)
	{
		// The single-argument overloads default to a slow animation.
		FillFromConnector(connector, true);
	}

	public void FillFromConnector(ModuleConnector connector, bool slow)
	{
		AnimateFromConnector(true, connector, slow);
	}

	public void DrainFromConnector(ModuleConnector connector)
	{
		DrainFromConnector(connector, true);
	}

	public void DrainFromConnector(ModuleConnector connector, bool slow)
	{
		// Turned off first, so GetFilledConnectors no longer counts this connector.
		connector.WaterState = WaterStateEnum.WaterTurnOff;
		AnimateFromConnector(false, connector, slow);
	}

	/// <summary>
	/// Acts only when Start found no Animator; otherwise the call is ignored. A fill with zero or
	/// one connector turned on uses the given connector; with two or more, all turned-on connectors
	/// are passed together instead.
	/// </summary>
	private void AnimateFromConnector(bool isFill, ModuleConnector connector, bool slow)
	{
		// Without animator, just mesh fill

		if (animator == null)
		{

			if (isFill)
			{
				ModuleConnector[] filledConnectors = GetFilledConnectors();
				if (filledConnectors.Length <= 1)
				{
					GetComponentInChildren<Water.WaterMeshAnim>().FillFromConnector(connector, slow);
				}
				else
				{
					GetComponentInChildren<Water.WaterMeshAnim>().FillFromConnectors(filledConnectors, slow);
				}
			}
			else
			{
				GetComponentInChildren<Water.WaterMeshAnim>().DrainFromConnector(connector, slow);
			}
		}
		
	} // END AnimateFromConnector

	public void StartWaterFall(ModuleConnector connector)
	{
		// A pooled waterfall is attached only when the connector has none, placed at its origin
		// with the prefab's rotation, and reused on later calls.
		if (connector.waterfall == null)
		{
			connector.waterfall = waterfallPrefab.GetPooledInstance<Waterfall>();
			connector.waterfall.transform.SetParent(connector.transform, false);
			connector.waterfall.transform.localPosition = Vector3.zero;
			connector.waterfall.transform.localEulerAngles = waterfallPrefab.transform.localEulerAngles;
		}

		connector.waterfall.StartWaterfall();

	}

	/// <summary>
	/// If none is attached, a pooled instance is put on the connector just to run its stop path,
	/// which returns it to the pool.
	/// </summary>
	public void StopWaterFall(ModuleConnector connector)
	{
		if (connector.waterfall == null)
		{
			connector.waterfall = waterfallPrefab.GetPooledInstance<Waterfall>();
			connector.waterfall.transform.SetParent(connector.transform, false);
		}
		connector.waterfall.StopWaterfall();
	}

	public void StopWaterFallInstantly(ModuleConnector connector)
	{
		if (connector.waterfall == null)
		{
			connector.waterfall = waterfallPrefab.GetPooledInstance<Waterfall>();
			connector.waterfall.transform.SetParent(connector.transform, false);
		}
		connector.waterfall.StopWaterfallInstantly();
	}

	/// <summary>
	/// Skips null entries and counts WaterTurnOn, the same test GetFilledConnectors uses.
	/// </summary>
	public int GetFilledConnectorsCount()
	{
		int count = 0;
		for (int i = 0; i < connectors.Length; i++)
		{
			if (connectors[i] != null && connectors[i].WaterState == WaterStateEnum.WaterTurnOn)
			{
				count += 1;
			}
		}

		return count;
	}

	private ModuleConnector[] GetFilledConnectors()
	{
		List<ModuleConnector> filledConnectors = new List<ModuleConnector>();

		for (int i = 0; i < connectors.Length; i++)
		{
			if (connectors[i] != null && connectors[i].WaterState == WaterStateEnum.WaterTurnOn)
			{
				filledConnectors.Add(connectors[i]);
			}
		}

		return filledConnectors.ToArray();
	}
}
