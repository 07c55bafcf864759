// Stand-in for the Unity engine's built-in components and assets (renderers, meshes, materials,
// text, audio, particles, animation, camera, light, colliders). Unity is not on this machine:
// nothing is drawn or heard; what would reach the player is printed, one line each.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Behaviour
    {
        public Material sharedMaterial;
        [NonSerialized] private bool ownMaterial;

        // Like Unity, reading material gives this renderer its own copy of the shared one.
        public Material material
        {
            get
            {
                if (!ownMaterial && sharedMaterial != null)
                {
                    sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                    ownMaterial = true;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownMaterial = false; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            vectors = new Dictionary<string, Vector4>(source.vectors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public void SetVector(string property, Vector4 value) { vectors[property] = value; }
        public Vector4 GetVector(string property) { return vectors.TryGetValue(property, out Vector4 v) ? v : Vector4.zero; }
        public void SetColor(string property, Color c) { SetVector(property, new Vector4(c.r, c.g, c.b, c.a)); }

        public Color GetColor(string property)
        {
            Vector4 v = GetVector(property);
            return new Color(v.x, v.y, v.z, v.w);
        }

        public void SetFloat(string property, float value) { floats[property] = value; }
        public float GetFloat(string property) { return floats.TryGetValue(property, out float f) ? f : 0; }
    }

    public static class Shader
    {
        /// <summary>
        /// Global keywords are not kept here, so both calls change nothing; Unity turns the keyword
        /// on or off for every shader.
        /// </summary>
        public static void EnableKeyword(string keyword)
        {
        }

        public static void DisableKeyword(string keyword)
        {
        }
    }

    public class Mesh : Object
    {
        private Vector3[] vertexArray = new Vector3[0];
        private Vector3[] normalArray = new Vector3[0];
        private Color[] colorArray = new Color[0];
        private int[] triangleArray = new int[0];

        // As in Unity, the arrays are copies: a change reaches the mesh only when assigned back.
        public Vector3[] vertices { get { return (Vector3[])vertexArray.Clone(); } set { vertexArray = (Vector3[])value.Clone(); } }
        public Vector3[] normals { get { return (Vector3[])normalArray.Clone(); } set { normalArray = (Vector3[])value.Clone(); } }
        public Color[] colors { get { return (Color[])colorArray.Clone(); } set { colorArray = (Color[])value.Clone(); } }
        public int[] triangles { get { return (int[])triangleArray.Clone(); } set { triangleArray = (int[])value.Clone(); } }
        public int vertexCount { get { return vertexArray.Length; } }

        internal Mesh Copy()
        {
            return new Mesh { name = name, vertexArray = vertexArray, normalArray = normalArray, colorArray = colorArray, triangleArray = triangleArray };
        }

        public void MarkDynamic()
        {
        }

        public void Clear()
        {
            vertexArray = new Vector3[0];
            normalArray = new Vector3[0];
            colorArray = new Color[0];
            triangleArray = new int[0];
        }

        public void RecalculateNormals()
        {
            Vector3[] result = new Vector3[vertexArray.Length];
            for (int i = 0; i + 2 < triangleArray.Length; i += 3)
            {
                int a = triangleArray[i], b = triangleArray[i + 1], c = triangleArray[i + 2];
                Vector3 n = Vector3.Cross(vertexArray[b] - vertexArray[a], vertexArray[c] - vertexArray[a]);
                result[a] += n;
                result[b] += n;
                result[c] += n;
            }
            for (int i = 0; i < result.Length; i++)
                result[i] = result[i].normalized;
            normalArray = result;
        }

        /// <summary>
        /// mergeSubMeshes is ignored, and the normals are left as they were instead of being
        /// combined, whereas Unity merges normals as well.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<Vector3> v = new List<Vector3>();
            List<Color> c = new List<Color>();
            List<int> t = new List<int>();
            foreach (CombineInstance instance in combine)
            {
                if (instance.mesh == null)
                    continue;
                int offset = v.Count;
                foreach (Vector3 p in instance.mesh.vertexArray)
                    v.Add(useMatrices ? instance.transform.MultiplyPoint3x4(p) : p);
                c.AddRange(instance.mesh.colorArray);
                foreach (int index in instance.mesh.triangleArray)
                    t.Add(index + offset);
            }
            vertexArray = v.ToArray();
            colorArray = c.Count == v.Count ? c.ToArray() : new Color[0];
            triangleArray = t.ToArray();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public static class StaticBatchingUtility
    {
        /// <summary>
        /// Does nothing here; Unity combines the objects' meshes for static batching.
        /// </summary>
        public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
        {
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        [NonSerialized] private bool ownMesh;

        // Like Unity, the first read gives this filter its own copy of the shared mesh.
        public Mesh mesh
        {
            get
            {
                if (!ownMesh)
                {
                    sharedMesh = sharedMesh == null ? new Mesh() : sharedMesh.Copy();
                    ownMesh = true;
                }
                return sharedMesh;
            }
            set { sharedMesh = value; ownMesh = true; }
        }
    }

    public class TextMesh : Component
    {
        public string text;
        public Color color = Color.white;
    }

    public class Collider : Behaviour
    {
    }

    public class BoxCollider : Collider
    {
    }

    public class Light : Behaviour
    {
        public float shadowStrength = 1;
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (Camera camera in Engine.FindAll(typeof(Camera)))
                    if (camera.tag == "MainCamera" && camera.enabled)
                        return camera;
                return null;
            }
        }
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] private bool playing;

        public bool isPlaying
        {
            get { return playing; }
        }

        /// <summary>
        /// isPlaying stays true until Stop; in Unity a system that does not loop stops by itself
        /// once its particles are gone.
        /// </summary>
        public void Play()
        {
            playing = true;
            Engine.Print("particles: " + name);
        }

        public void Stop()
        {
            if (playing)
                Engine.Print("particles stop: " + name);
            playing = false;
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        [NonSerialized] private bool playing;

        public bool isPlaying
        {
            get { return playing; }
        }

        /// <summary>
        /// isPlaying stays true until Stop, even for a clip that does not loop; in Unity it turns
        /// false when such a clip ends.
        /// </summary>
        public void Play()
        {
            playing = clip != null;
            if (clip != null)
                Engine.Print("sound: " + clip.name + (loop ? " (loop)" : string.Empty));
        }

        public void Stop()
        {
            playing = false;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            if (oneShot != null)
                Engine.Print("sound: " + oneShot.name);
        }
    }

    public class CanvasRenderer : Component
    {
        [NonSerialized] private float alpha = 1;

        public void SetAlpha(float value)
        {
            alpha = value;
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool blocksRaycasts = true;
        public bool interactable = true;
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        public float length = 1;
        private readonly List<AnimationEvent> eventList = new List<AnimationEvent>();

        // Stand-in only (the host's): how the clip poses the animated object at a time 0..1.
        public Action<GameObject, float> Sampler;

        public AnimationEvent[] events
        {
            get { return eventList.ToArray(); }
        }

        public void AddEvent(AnimationEvent evt)
        {
            eventList.Add(evt);
        }
    }

    // One clip playing on an Animation or Animator; the engine advances it each frame.
    internal class ClipState
    {
        public Behaviour owner;
        public AnimationClip clip;
        public float time;
        public bool playing, shown;

        public void Play(AnimationClip newClip)
        {
            clip = newClip;
            time = 0;
            playing = true;
            shown = false;
            if (!Engine.clipStates.Contains(this))
                Engine.clipStates.Add(this);
        }

        public void Sample()
        {
            if (clip != null && clip.Sampler != null)
                clip.Sampler(owner.gameObject, clip.length <= 0 ? 1 : Mathf.Clamp01(time / clip.length));
        }

        public void Advance(float deltaTime)
        {
            if (!shown)
                Engine.Print("animation: " + clip.name + " on " + owner.name);
            shown = true;
            float previous = time;
            time = Math.Min(time + deltaTime, clip.length);
            Sample();
            foreach (AnimationEvent evt in clip.events)
                if (evt.time > previous && evt.time <= time)
                    owner.gameObject.SendMessage(evt.functionName);
            if (time >= clip.length)
                playing = false;
        }
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        [NonSerialized] private ClipState state;

        private ClipState State
        {
            get { return state ?? (state = new ClipState { owner = this, clip = clip }); }
        }

        public bool isPlaying
        {
            get { return state != null && state.playing; }
        }

        public bool Play()
        {
            if (clip == null)
                return false;
            State.Play(clip);
            return true;
        }

        public void Stop()
        {
            State.playing = false;
        }

        public void Rewind()
        {
            State.time = 0;
        }

        public void Sample()
        {
            State.Sample();
        }
    }

    public struct AnimatorStateInfo
    {
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, AnimationClip> triggerClips = new Dictionary<int, AnimationClip>();
        [NonSerialized] private Dictionary<int, float> floats = new Dictionary<int, float>();
        [NonSerialized] private ClipState state;

        // Stand-in only (the host's): the clip that a trigger plays.
        public void AddTriggerClip(string trigger, AnimationClip clip)
        {
            triggerClips[StringToHash(trigger)] = clip;
        }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                    hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        public void SetTrigger(int id)
        {
            if (enabled && triggerClips.TryGetValue(id, out AnimationClip clip))
                (state ?? (state = new ClipState { owner = this })).Play(clip);
        }

        /// <summary>
        /// Empty here, because SetTrigger plays its clip at once and leaves no trigger pending;
        /// Unity clears a trigger that was set but not yet used.
        /// </summary>
        public void ResetTrigger(int id)
        {
        }

        /// <summary>
        /// The value is stored, but no clip or transition reads it here; in Unity parameters drive
        /// the state machine's transitions.
        /// </summary>
        public void SetFloat(int id, float value)
        {
            floats[id] = value;
        }
    }

    public static class Gizmos
    {
        public static Color color;

        /// <summary>
        /// Draws nothing here, and neither does DrawLine; Unity draws both in the editor's scene
        /// view.
        /// </summary>
        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}
