/*
 * Animates a water mesh by raising or lowering chosen vertex heights each frame, fading vertex
 * alpha with height, and writing the arrays back to the mesh. Subclasses choose the vertex groups
 * and start Fill or Drain through StopOldAndStartCoroutine, which stops the running animation
 * first and zeroes the heights if it was a drain. Fill and Drain share the vertices, vertexColors
 * and vertexGroups fields, report to the sibling events handler at start and end, and keep
 * waterLevelPerConnector as a fraction of full height. Start must run first, since it fetches the
 * mesh, handler and level array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VoxelBusters.DesignPatterns;

namespace Water
{
    public abstract class WaterMeshAnim : MonoBehaviour
	{
		[NonSerialized]
		public Vector3[] vertices;
		[NonSerialized]
		public Color[] vertexColors;
		[NonSerialized]
		public Mesh mesh;

		public delegate void ConnectorFilledDelegate(ModuleConnector connector, float waterLevelOnConnector);
		public event ConnectorFilledDelegate ConnectorFilledEvent;
		public delegate void ConnectorDrainedDelegate(ModuleConnector connector, float waterLevelOnConnector);
		public event ConnectorDrainedDelegate ConnectorDrainedEvent;

		public System.Collections.IEnumerator coroutine;

		// [ [0,1,2,3], [4,5,6,7] ]
		// first group will be filled first
		// For several connectors
		private int[][] vertexGroups;

		/// <summary>
		/// Indexed like moduleConnectors: entry c lists the vertex indices at connector c, and a
		/// first entry of -1 marks a connector with no vertex, which the level-update loops skip.
		/// </summary>
		[NonSerialized]
		public int[][] vertexPerConnector;

		public ModuleConnector[] moduleConnectors;
		protected ModuleConnector fillFromCon;

		private WaterFillingAnimationsEventsHandler eventsHandler;

		public bool debug;

		/// <summary>
		/// NonSerialized, so it has to be set from code before Start runs for the mesh to begin
		/// full.
		/// </summary>
		[NonSerialized]
		public bool startFilled = false;

		public virtual void Start()
		{
			mesh = GetComponent<MeshFilter>().mesh;
			mesh.MarkDynamic();

			waterLevelPerConnector = new float[4];

			eventsHandler = GetComponent<WaterFillingAnimationsEventsHandler>();

			if (startFilled)
			{
				SetFilled();
			}
		}

		// Stop any coroutine before starting new one
		public void StopOldAndStartCoroutine(IEnumerator c)
		{
			if (debug) Debug.Log("StopOldAndStartCoroutine");
			// A coroutine stopped here never reaches its own end call, so the handler is told of
			// the interruption; a cut-off drain is also finished at once so the next animation
			// starts from zero heights.
			if (coroutine != null)
			{
				StopCoroutine(coroutine);
				if (eventsHandler.lastAnim.Equals("WaterOut"))
				{
					ApplyDrainFinal();
				}
				eventsHandler.Interruption();
			}

			coroutine = c;
			StartCoroutine(coroutine);
		}

		// Allow to fill mesh from particular connector. Without waters(another shapes) connections
		public abstract void FillFromConnector(ModuleConnector connector, bool slow);
		public abstract void FillFromConnectors(ModuleConnector[] connectors, bool slow);

		public virtual void DrainFromConnector(ModuleConnector connector, bool slow)
		{
		}

		// Pair of connectors are filling in the same time, not slow - raising water by 1.5 times before some point.
		// verticesGroup contains pairs of vertices sorted by height.
		public IEnumerator Fill(int[][] pVertexGroup, bool slow)
		{
			eventsHandler.AnimStart("WaterIn");

			if(debug) Debug.Log("" + GetInstanceID() + ", Fill, slow = " + slow + "  pVertexGroup = " + pVertexGroup[0].Length);

			vertexGroups = pVertexGroup;

			// Working copies: height and alpha edits only reach the screen when these arrays are
			// assigned back to the mesh each frame.
			vertices = mesh.vertices;
			vertexColors = mesh.colors;

			int verticesFilled = 0;
			int i = 0;
			int groupsToIncrementCount = 1;

			float yAtFullFilled = Style.Instance.style.yAtFullFilled;
			float yBecomeVisible = Style.Instance.style.yBecomeVisible;

			// If shape have vertex at the same position as among shapes connector, the usual filling speed will increased to that connector water level
			int[] connectorsPerVertex = new int[vertices.Length];
			for (int t = 0; t < connectorsPerVertex.Length; t++) connectorsPerVertex[t] = -1;

			// Seeds each first-group vertex at its matching connector's reported level times
			// yAtFullFilled, or at 0 when it has no connector; a reported -1 also leaves it at 0
			// and stores -1 so it is never snapped later.
			for (int k = 0; k < vertexGroups[0].Length; k++)
			{
				float yLevel = 0;
				int j = 0;
				for (j = 0; j < vertexPerConnector.Length; j++)
				{
					if (vertexPerConnector[j].Contains(vertexGroups[0][k]))
					{
						connectorsPerVertex[vertexGroups[0][k]] = j;
						float yAtSame = ConnectionManager.Instance.GetYAtSameConnector(moduleConnectors[j]);
						if (yAtSame == -1)
						{
							connectorsPerVertex[vertexGroups[0][k]] = (int)yAtSame;
						}
						else {
							yLevel = yAtSame;
						}
						break;
					}
				}
				if (debug) Debug.Log("" + GetInstanceID() + ", connector = " + (j < moduleConnectors.Length ? moduleConnectors[j].type.ToString() : "none") + ", vertex = " + vertexGroups[0][k] + " yAtConWithSamePos = " + yLevel);
				vertices[vertexGroups[0][k]].y = yLevel * yAtFullFilled;
				vertexColors[vertexGroups[0][k]].a = CalcWaterAlpha(vertices[vertexGroups[0][k]].y);
			}

			bool firstLoop = true;
			// verticesFilled is recounted every pass from group entries that reached full height.
			while (verticesFilled < vertices.Length)
			{
				verticesFilled = 0;
				// The step scales with smoothed frame time, so height rises 0.1 × speedIn per
				// second; speedIn 5 at 60 fps adds about 0.0083 per frame.
				float increment = 0.1f * Style.Instance.style.speedIn * Time.smoothDeltaTime;

				if (debug) Debug.Log("groupsToIncrementCount = " + groupsToIncrementCount);

				// On a fast fill the first pass only shows the seeded heights for one frame; a
				// slow fill rises from the first pass.
				if (firstLoop == false || slow)
				{
					for (i = 0; i < groupsToIncrementCount; i++)
					{
						float yGroup = 0;
						for (int j = 0; j < vertexGroups[i].Length; j++)
						{
							if (vertices[vertexGroups[i][j]].y < yAtFullFilled)
							{
								// Fast fills raise groups 0 and 1 1.5 times faster; later groups
								// use the plain step.
								vertices[vertexGroups[i][j]].y += ((i < 2 && slow == false) ? increment * 1.5f : increment);
								// One module shape can have two connectors with water. For vertex with connectors at same position filling level will be higher to connector level
								if (i == 0 && connectorsPerVertex[vertexGroups[0][j]] != -1 && slow == false)
								{ // not least connector, without same points and not for slow animation
									// This overwrites the step just added, so while below full
									// these vertices follow the connector's current level each
									// frame.
									float yGround = ConnectionManager.Instance.GetYAtSameConnector(moduleConnectors[connectorsPerVertex[vertexGroups[0][j]]]);
									vertices[vertexGroups[i][j]].y = yGround * yAtFullFilled;
								}
                                    vertexColors[vertexGroups[i][j]].a = CalcWaterAlpha(vertices[vertexGroups[i][j]].y);
							}

							// If last vertex in group checks will group pass 25% filling, if so - new group start filling
							yGroup += vertices[vertexGroups[i][j]].y;
							if (j == vertexGroups[i].Length - 1)
							{
								yGroup /= vertexGroups[i].Length;
								if (yGroup > Style.Instance.style.yAt25pFill)
								{
									// Opens the next group once this group's average passes
									// yAt25pFill, capped at the group count; with 3 groups, group
									// 0 passing opens 2 groups, group 1 passing opens 3, and group
									// 2 passing keeps 3.
									groupsToIncrementCount = (i + 2) > vertexGroups.GetLength(0) ? vertexGroups.GetLength(0) : (i + 2);
								}
							}
							// Set vertex to maximum filling value
							if (vertices[vertexGroups[i][j]].y >= yAtFullFilled)
							{
								// Clamps overshoot and counts the entry; entries already full land
								// here on every pass.
								vertices[vertexGroups[i][j]].y = yAtFullFilled;
								vertexColors[vertexGroups[i][j]].a = CalcWaterAlpha(vertices[vertexGroups[i][j]].y);
								verticesFilled++;
							}
						}
						if (debug) Debug.Log("" + GetInstanceID() + ", water level at [i][0] = " + vertices[vertexGroups[i][0]].y / yAtFullFilled);
					}
				}
				else
				{
					firstLoop = false;
				}

				if (debug) Debug.Log(GetInstanceID() + ",fill tick " );
				mesh.vertices = vertices;
				mesh.colors = vertexColors;

				yield return null;

				// Regular update information about filling level on connectors
				for (int c = 0; c < vertexPerConnector.Length; c++)
				{
					// Once a connector vertex outside the seeded first group is above
					// yBecomeVisible, ConnectorFilledEvent is raised on every later frame of the
					// fill, not just once.
					if (vertexPerConnector[c][0] != -1)
					{
						waterLevelPerConnector[c] = vertices[vertexPerConnector[c][0]].y / yAtFullFilled;

						if (!vertexGroups[0].Contains(vertexPerConnector[c][0]) && vertices[vertexPerConnector[c][0]].y > yBecomeVisible)
						{
							if (debug) Debug.Log(GetInstanceID() + ", ConnectorFilledEvent with water level = " + waterLevelPerConnector[c]);
							if (ConnectorFilledEvent != null)
							{
								ConnectorFilledEvent(moduleConnectors[c], waterLevelPerConnector[c]);
							}
						}
					}
				}
			}

			eventsHandler.AnimEnd ("WaterIn");
		}


		public IEnumerator Drain(int[][] pVertexGroup, bool slow)
		{
			if (debug) Debug.Log("Drain, slow = " + slow);
			eventsHandler.AnimStart("WaterOut");

			vertexGroups = pVertexGroup;
			vertexColors = mesh.colors;
			vertices = mesh.vertices;

			// Seeded with the group count only so the loop body runs; with no groups the loop is
			// skipped.
			int verticesDrain = vertexGroups.Length;

			float yAtFullFilled = Style.Instance.style.yAtFullFilled;
			int i = 0;
			int groupsToIncrementCount = 1;

			while (verticesDrain != 0)
			{
				float increment = -0.1f * Style.Instance.style.speedIn * Time.smoothDeltaTime;
				verticesDrain = 0;

				for (i = 0; i < groupsToIncrementCount; i++)
				{
					for (int k = 0; k < vertexGroups[i].Length; k++)
					{
						if (debug) Debug.Log("i = " + i + ", k = " + k + ", vertices[vertexGroups[i][k]].y = " + vertices[vertexGroups[i][k]].y);
						// Only entries still above zero before this step are counted; a step can
						// take a vertex below zero, and the next pass clamps it to 0 uncounted.
						if (vertices[vertexGroups[i][k]].y > 0)
						{
							vertices[vertexGroups[i][k]].y += increment;
							vertexColors[vertexGroups[i][k]].a = CalcWaterAlpha(vertices[vertexGroups[i][k]].y);
							verticesDrain++;
						}
						else
						{
							vertices[vertexGroups[i][k]].y = 0;
						}
					}
				}

				// Each pass one more group starts to drain, up to the number of groups.
				if (groupsToIncrementCount < vertexGroups.Length) groupsToIncrementCount++;

				for (int i2 = 0; i2 < vertexPerConnector.Length; i2++)
				{
					if (vertexPerConnector[i2][0] != -1)
					{
						waterLevelPerConnector[i2] = vertices[vertexPerConnector[i2][0]].y / yAtFullFilled;
					}
				}

				if (debug) Debug.Log("drain tick");
				mesh.vertices = vertices;
				mesh.colors = vertexColors;

				yield return null;
			}

			// Reached once a pass counts no active entry above zero.
			ApplyDrainFinal();

			eventsHandler.AnimEnd ("WaterOut");
		}

		/// <summary>
		/// Used by the drain's normal end and by StopOldAndStartCoroutine; it writes positions
		/// only, leaving alpha as last set.
		/// </summary>
		private void ApplyDrainFinal()
		{
			for (int i = 0; i < vertexPerConnector.Length; i++)
			{
				if (vertexPerConnector[i][0] != -1)
				{
					waterLevelPerConnector[i] = 0;
				}
			}

			// Walks every vertex of every group, then writes the mesh back so a fill that follows
			// starts from the drained heights.
			for (int i = 0; i < vertexGroups.Length; i++)
			{
				for (int k = 0; k < vertexGroups[i].Length; k++)
				{
					vertices[vertexGroups[i][k]].y = 0;
				}
			}
			mesh.vertices = vertices;
		}

		public float[] waterLevelPerConnector = new float[4];

		/// <summary>
		/// Raises vertices in index pairs (i, i+1), moving to the next pair once vertex i reaches
		/// full height.
		/// </summary>
		private IEnumerator FillInVerticeOrder()
		{

			vertices = mesh.vertices;

			int i = 0;
			while (i < vertices.Length)
			{
				float increment = Style.Instance.style.speedOut * Time.smoothDeltaTime;
				vertices[i].y += increment;
				vertices[i + 1].y += increment;

				if (vertices[i].y >= Style.Instance.style.yAtFullFilled)
				{
					i += 2;
				}

				mesh.vertices = vertices;

				yield return null;

			}

		}

		/// <summary>
		/// Sets the filled initially
		/// </summary>
		public void SetFilled()
		{
			// Sets every vertex to full height and alpha 1 in one step, without a coroutine.
			MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
			if (meshRenderer != null)
			{
				meshRenderer.enabled = true;
			}

			vertices = mesh.vertices;
			vertexColors = mesh.colors;
			for (int i = 0; i < vertices.Length; i++)
			{
				vertices[i].y = Style.Instance.style.yAtFullFilled;
				vertexColors[i].a = 1.0f;
			}
			mesh.vertices = vertices;
			mesh.colors = vertexColors;
		}

		/// <summary>
		/// Gets the connectors types from array of connectors
		/// </summary>
		/// <returns>The connectors types.</returns>
		/// <param name="connectors">Connectors.</param>
		public ModuleConnectorType[] GetConnectorsTypes(ModuleConnector[] connectors)
		{
			ModuleConnectorType[] types = new ModuleConnectorType[connectors.Length];

			for (int i = 0; i < connectors.Length; i++)
			{

				types[i] = connectors[i].type;
			}
			return types;
		}

		private float CalcWaterAlpha(float vertexY)
		{
			// Linear, unclamped: with yBecomeVisible 0.2 and yAtFullFilled 1.2, a height of 0.7
			// gives (0.7 − 0.2) / 1.0 = 0.5, and a height of 0 gives −0.2.
			return (vertexY - Style.Instance.style.yBecomeVisible) / (Style.Instance.style.yAtFullFilled - Style.Instance.style.yBecomeVisible);
		}

		// Getters and setters
		public float GetWaterLevelForConnector(int connectorIndex)
		{
			// Reads the working vertices array, so it reflects the last Fill, Drain or SetFilled
			// pass.
			return vertices[vertexPerConnector[connectorIndex][0]].y / Style.Instance.style.yAtFullFilled;
		}

		private void OnDrawGizmos()
		{
			// Labels vertex indices at transform.position plus the local vertex, ignoring rotation
			// and scale; vertices at one position share a label such as "3 v 7". It also
			// overwrites the vertices field the coroutines use.
			if (debug && GetComponent<MeshFilter>() != null)
			{
				// Get an array of all vertex positions in the world:
				vertices = GetComponent<MeshFilter>().sharedMesh.vertices;

				Vector3[] vWorldPositions = new Vector3[vertices.Length];
				string[] vIndices = new string[vertices.Length];

				for (int i = 0; i < vertices.Length; i++)
				{

					vIndices[i] = i.ToString();
					Vector3 newPos = transform.position + vertices[i];
					for (int j = 0; j < i; j++)
					{
						if (vWorldPositions[j] == newPos)
						{
							vIndices[i] = vIndices[j] + " v " + i.ToString();
							vIndices[j] = string.Empty;
						}
					}

					vWorldPositions[i] = newPos;
				}

				// Draw:
				for (int i = 0; i < vertices.Length; i++)
				{
					TextGizmo.Draw(vWorldPositions[i], vIndices[i]);
				}
			}
		}
	} // end WaterMeshAnim
}
