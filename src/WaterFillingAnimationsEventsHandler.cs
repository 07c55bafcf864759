/*
 * Tracks whether this water piece is in a fill animation and keeps the shared
 * ConnectionManager.waterAnimsCounter in step: a fill start adds one only when none is running,
 * and the fill's end or an interruption removes it. A fill start shows the mesh renderers and a
 * drain's end hides them.
 */
using System.Linq;
using UnityEngine;

public class WaterFillingAnimationsEventsHandler : MonoBehaviour {

	private SkinnedMeshRenderer skinnedMeshRenderer;
	private MeshRenderer meshRenderer;

	private bool animating = false;
	/// <summary>
	/// Name of the latest AnimStart call; WaterMeshAnim and Interruption read it.
	/// </summary>
	public string lastAnim;

	private string[] inAnimations = new string[]{"WaterIn","WaterInSlow","WaterInSingle","WaterInSingleSlow"};
	private string[] outAnimations = new string[] { "WaterOut", "WaterOutSlow", "WaterOutSingle", "WaterOutSingleSlow" };

	// Use this for initialization
	void Start () {
		meshRenderer = GetComponent<MeshRenderer>();
		skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer> ();
	}

	// AnimStart/AnimEnd can be called several times by both events (animation, in-code in WaterMeshAnim.cs)
	public void AnimStart(string name) {
		lastAnim = name;
		// Drain starts only record their name.
		if (outAnimations.Contains (name)) {
		} else if (inAnimations.Contains (name)) {
			// A fill that has already started is counted once.
			if (!animating)
				ConnectionManager.Instance.waterAnimsCounter++;
			animating = true;
			if (meshRenderer != null) {
				meshRenderer.enabled = true;
			}
			if (skinnedMeshRenderer != null) {
				skinnedMeshRenderer.enabled = true;
			}
		}
	}
	public void AnimEnd(string name) {
		if (outAnimations.Contains (name)) {
			if (meshRenderer != null) {
				meshRenderer.enabled = false;
			}
			if (skinnedMeshRenderer != null) {
				skinnedMeshRenderer.enabled = false;
			}
		} else if (inAnimations.Contains (name) && animating) {
			animating = false;
			ConnectionManager.Instance.waterAnimsCounter--;
		}
	}

	public void Interruption() {
		if (inAnimations.Contains (lastAnim) && animating) {
			animating = false;
			ConnectionManager.Instance.waterAnimsCounter--;
		}
	}
}
