using System.Collections.Generic;
using UnityEngine;

namespace Water
{
    /// <summary>
    /// Fills a module's water mesh from the connectors the water comes in by: the vertices at those
    /// connectors rise first, then the others in bands by their distance from them. Draining lowers
    /// every vertex together.
    /// </summary>
    public class ModuleWaterMeshAnim : WaterMeshAnim
    {
        // A vertex this near a connector, across the mesh, belongs to it; bands are this wide.
        private const float connectorReach = 0.05f;
        private const float bandWidth = 0.2f;

        private Vector3[] restVertices;
        private Vector3[] connectorPoints;

        void Awake()
        {
            restVertices = GetComponent<MeshFilter>().sharedMesh.vertices;
            connectorPoints = new Vector3[moduleConnectors.Length];
            vertexPerConnector = new int[moduleConnectors.Length][];

            for (int c = 0; c < moduleConnectors.Length; c++)
            {
                List<int> near = new List<int>();
                if (moduleConnectors[c] != null)
                {
                    connectorPoints[c] = transform.InverseTransformPoint(moduleConnectors[c].transform.position);
                    for (int v = 0; v < restVertices.Length; v++)
                    {
                        if (FlatDistance(v, connectorPoints[c]) < connectorReach)
                            near.Add(v);
                    }
                }
                // -1 marks a side without a connector, or a connector with no vertex at it.
                vertexPerConnector[c] = near.Count > 0 ? near.ToArray() : new[] { -1 };
            }
        }

        public override void FillFromConnector(ModuleConnector connector, bool slow)
        {
            FillFromConnectors(new[] { connector }, slow);
        }

        public override void FillFromConnectors(ModuleConnector[] connectors, bool slow)
        {
            fillFromCon = connectors[0];
            StopOldAndStartCoroutine(Fill(GroupsFrom(connectors), slow));
        }

        public override void DrainFromConnector(ModuleConnector connector, bool slow)
        {
            int[] all = new int[restVertices.Length];
            for (int v = 0; v < all.Length; v++)
                all[v] = v;
            StopOldAndStartCoroutine(Drain(new[] { all }, slow));
        }

        /// <summary>
        /// Every vertex in one group: first those at the given connectors, then bands of growing
        /// distance from the nearest of them.
        /// </summary>
        private int[][] GroupsFrom(ModuleConnector[] connectors)
        {
            SortedDictionary<int, List<int>> bands = new SortedDictionary<int, List<int>>();
            for (int v = 0; v < restVertices.Length; v++)
            {
                float distance = float.MaxValue;
                foreach (ModuleConnector connector in connectors)
                    distance = Mathf.Min(distance, FlatDistance(v, connectorPoints[(int)connector.type]));

                int band = distance < connectorReach ? 0 : Mathf.FloorToInt(distance / bandWidth) + 1;
                if (!bands.ContainsKey(band))
                    bands[band] = new List<int>();
                bands[band].Add(v);
            }

            List<int[]> groups = new List<int[]>();
            foreach (List<int> band in bands.Values)
                groups.Add(band.ToArray());
            return groups.ToArray();
        }

        // Distance across the mesh, leaving out the height, which is the water level.
        private float FlatDistance(int vertex, Vector3 point)
        {
            Vector3 offset = restVertices[vertex] - point;
            offset.y = 0;
            return offset.magnitude;
        }
    }
}
