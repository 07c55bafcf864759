/*
 * Merges the meshes of this object and its children that share its material into one mesh at
 * start, hiding the source renderers and drawing only the combined one, then marks it for static
 * batching. ShowMeshes and HideMeshes swap back and forth between the static source renderers and
 * the combined renderer. AutoWeld is a separate static helper that merges near-duplicate vertices
 * of a mesh using a grid of buckets, then rebuilds its triangles.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class MeshOptimizer : MonoBehaviour
{
    void Start()
    {
        CombineMesh(0.1f);
    }

    void CombineMesh(float delay)
    {
        // GetComponentsInChildren includes this object's own MeshFilter, so its mesh is combined
        // too and its renderer is turned off here before being turned on again below.
        MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
        CombineInstance[] combine = new CombineInstance[meshFilters.Length];

        Material material = GetComponent<MeshRenderer>().sharedMaterial;

        for (int i = 0; i < meshFilters.Length; i++)
        {
            // Only filters with the same shared material as this object and a mesh are combined;
            // other slots in the array stay at their default value.
            if (material == meshFilters[i].GetComponent<MeshRenderer>().sharedMaterial && meshFilters[i].sharedMesh != null)
            {
                combine[i].mesh = meshFilters[i].sharedMesh;
                combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
                // Disable mesh render instead of making them inactive
                meshFilters[i].GetComponent<MeshRenderer>().enabled = false;

            }
        }

        GetComponent<MeshFilter>().sharedMesh = new Mesh();
        // Passing true merges all submeshes into one and applies each stored transform matrix.
        GetComponent<MeshFilter>().sharedMesh.CombineMeshes(combine, true, true);

        GetComponent<MeshFilter>().sharedMesh.RecalculateNormals();
        GetComponent<MeshRenderer>().enabled = true;

        // The object is moved to its parent's origin after combining, with vertices stored in
        // world space from localToWorldMatrix.
        transform.localPosition = Vector3.zero;

        StaticBatchingUtility.Combine(new GameObject[] { gameObject }, gameObject);
    }

    public void ShowMeshes()
    {
        MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
        Material material = GetComponent<MeshRenderer>().sharedMaterial;

        for (int i = 0; i < meshFilters.Length; i++)
        {
            // Only static children with the matching material are touched, the same set
            // CombineMesh hid, provided they are marked static.
            if (meshFilters[i].gameObject.isStatic && material == meshFilters[i].GetComponent<MeshRenderer>().sharedMaterial && meshFilters[i].sharedMesh != null)
            {
                meshFilters[i].gameObject.GetComponent<MeshRenderer>().enabled = true;
            }
        }

        GetComponent<MeshRenderer>().enabled = false;
    }

    public void HideMeshes()
    {
        MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
        Material material = GetComponent<MeshRenderer>().sharedMaterial;

        for (int i = 0; i < meshFilters.Length; i++)
        {
            if (meshFilters[i].gameObject.isStatic && material == meshFilters[i].GetComponent<MeshRenderer>().sharedMaterial && meshFilters[i].sharedMesh != null)
            {
                meshFilters[i].gameObject.GetComponent<MeshRenderer>().enabled = false;
            }
        }

        GetComponent<MeshRenderer>().enabled = true;
    }

    /// <summary>
    /// Returns the same mesh instance, changed in place. Vertices are placed in cubic grid cells of
    /// size bucketStep; a vertex reuses an earlier kept vertex in the same cell if their squared
    /// distance is below threshold, so threshold is in squared units.
    /// </summary>
    public static Mesh AutoWeld(Mesh mesh, float threshold, float bucketStep)
    {
        Vector3[] oldVertices = mesh.vertices;
        Vector3[] newVertices = new Vector3[oldVertices.Length];
        int[] old2new = new int[oldVertices.Length];
        int newSize = 0;

        // Find AABB
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        for (int i = 0; i < oldVertices.Length; i++)
        {
            if (oldVertices[i].x < min.x) min.x = oldVertices[i].x;
            if (oldVertices[i].y < min.y) min.y = oldVertices[i].y;
            if (oldVertices[i].z < min.z) min.z = oldVertices[i].z;
            if (oldVertices[i].x > max.x) max.x = oldVertices[i].x;
            if (oldVertices[i].y > max.y) max.y = oldVertices[i].y;
            if (oldVertices[i].z > max.z) max.z = oldVertices[i].z;
        }

        // Make cubic buckets, each with dimensions "bucketStep"
        int bucketSizeX = Mathf.FloorToInt((max.x - min.x) / bucketStep) + 1;
        int bucketSizeY = Mathf.FloorToInt((max.y - min.y) / bucketStep) + 1;
        int bucketSizeZ = Mathf.FloorToInt((max.z - min.z) / bucketStep) + 1;
        List<int>[,,] buckets = new List<int>[bucketSizeX, bucketSizeY, bucketSizeZ];

        // Make new vertices
        for (int i = 0; i < oldVertices.Length; i++)
        {
            // Determine which bucket it belongs to
            int x = Mathf.FloorToInt((oldVertices[i].x - min.x) / bucketStep);
            int y = Mathf.FloorToInt((oldVertices[i].y - min.y) / bucketStep);
            int z = Mathf.FloorToInt((oldVertices[i].z - min.z) / bucketStep);

            // Check to see if it's already been added
            if (buckets[x, y, z] == null)
                buckets[x, y, z] = new List<int>(); // Make buckets lazily

            bool alreadyAdded = false;
            for (int j = 0; j < buckets[x, y, z].Count; j++)
            {
                Vector3 to = newVertices[buckets[x, y, z][j]] - oldVertices[i];
                if (Vector3.SqrMagnitude(to) < threshold)
                {
                    // old2new records which kept vertex each original vertex now points to, for
                    // remapping triangles below.
                    old2new[i] = buckets[x, y, z][j];
                    alreadyAdded = true;
                    break;
                }
            }

            // Skip to next old vertex if this one is already there
            if (alreadyAdded)
                continue;

            // Add new vertex
            newVertices[newSize] = oldVertices[i];
            buckets[x, y, z].Add(newSize);
            old2new[i] = newSize;
            newSize++;
        }

        // Make new triangles
        int[] oldTris = mesh.triangles;
        int[] newTris = new int[oldTris.Length];
        for (int i = 0; i < oldTris.Length; i++)
        {
            newTris[i] = old2new[oldTris[i]];
        }

        Vector3[] vertices = new Vector3[newSize];
        for (int i = 0; i < newSize; i++)
            vertices[i] = newVertices[i];

        // Make new mesh
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.triangles = newTris;
        mesh.RecalculateNormals();

        return mesh;
    }
}
