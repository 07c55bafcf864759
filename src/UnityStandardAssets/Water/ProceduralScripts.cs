/*
 * Small water helpers that drive shader state. WaterBasic scrolls the material's wave offset every
 * frame, in edit mode too. Displace turns the global vertex-displacement shader keywords on or off
 * with the component's enabled state, and GerstnerDisplace inherits that behaviour. MeshContainer
 * copies a mesh's vertex and normal arrays for editing and writes them back in Update.
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
    [ExecuteInEditMode] // Make water live-update even when not in play mode
    public class WaterBasic : MonoBehaviour
    {

        #region Unity methods

        void Update()
        {
            var wr = GetComponent<Renderer>();
            if (!wr)
                return;

            // sharedMaterial is used, so the offset written here affects every renderer that
            // shares this material.
            Material mat = wr.sharedMaterial;
            if (!mat)
                return;

            var v = mat.GetVector("WaveSpeed");
            var waveScale = mat.GetFloat("_WaveScale");
            var t = (Time.time / 20);

            // The offset is WaveSpeed times a time slowed twentyfold and times _WaveScale.
            var waveOffset = v * (t * waveScale);

            // Horrible hack: Setting the texture scale in legacy shaders doesn't actually scale the normal map / detail?
            // So we do this to create tiling artifacts
            var offsetClamped = new Vector4(Mathf.Repeat(waveOffset.x, 1.0f), Mathf.Repeat(waveOffset.y, 1.0f),
                Mathf.Repeat(waveOffset.z, 1.0f), Mathf.Repeat(waveOffset.w, 1.0f));

            // Wrapping keeps each component within the range from 0 up to 1 as time grows; for
            // example, 2.3 becomes 0.3.
            mat.SetVector("_WaveOffset", offsetClamped);
        }

        #endregion
    }

    [ExecuteInEditMode]
    [RequireComponent(typeof(WaterBase))]
    public class Displace : MonoBehaviour
    {
        /// <summary>
        /// Applying the state in Awake sets the keywords even when the component starts disabled
        /// and OnEnable never runs.
        /// </summary>
        public void Awake()
        {
            if (enabled)
                OnEnable();
            else
                OnDisable();
        }

        public void OnEnable()
        {
            // The keywords are global, so the Displace component enabled or disabled last decides
            // the state for every shader that uses them.
            Shader.EnableKeyword("WATER_VERTEX_DISPLACEMENT_ON");
            Shader.DisableKeyword("WATER_VERTEX_DISPLACEMENT_OFF");
        }

        public void OnDisable()
        {
            Shader.EnableKeyword("WATER_VERTEX_DISPLACEMENT_OFF");
            Shader.DisableKeyword("WATER_VERTEX_DISPLACEMENT_ON");
        }
    }

    [ExecuteInEditMode]
    [RequireComponent(typeof(WaterBase))]
    public class GerstnerDisplace : Displace
    {
    }

    public class MeshContainer
    {
        public Mesh mesh;
        public Vector3[] vertices;
        public Vector3[] normals;

        public MeshContainer(Mesh m)
        {
            mesh = m;
            // Mesh.vertices and Mesh.normals return copies, so edits to these arrays take effect
            // only after Update assigns them back.
            vertices = m.vertices;
            normals = m.normals;
        }

        public void Update()
        {
            mesh.vertices = vertices;
            mesh.normals = normals;
        }
    }
}
