// Stand-in for the game engine (Unity): the built-in components the scripts use (renderers,
// meshes, colliders and the physics sweep, audio, canvas) and the layer names. Nothing is drawn
// or heard: each keeps the state that the scripts set and read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Color color = Color.white;

        public Material(Material source)
        {
            if (source != null)
            {
                color = source.color;
                floats = new Dictionary<string, float>(source.floats);
                name = source.name;
            }
        }

        public void SetFloat(string propertyName, float value) => floats[propertyName] = value;
    }

    public class Sprite : Object
    {
    }

    public class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];

        public int[] triangles = new int[0];

        public Vector3[] vertices
        {
            get { return m_Vertices; }
            set { m_Vertices = value ?? new Vector3[0]; }
        }

        public Bounds bounds
        {
            get
            {
                if (m_Vertices.Length == 0)
                {
                    return new Bounds();
                }
                Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
                foreach (Vector3 v in m_Vertices)
                {
                    b.Encapsulate(v);
                }
                return b;
            }
        }

        /// <summary>
        /// Unity fills the mesh's normals from its triangles here. This stub keeps no normals, so
        /// the call does nothing.
        /// </summary>
        public void RecalculateNormals()
        {
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;

        public Mesh mesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material m_Material;
        private bool ownMaterial;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return m_Material; }
            set { m_Material = value; ownMaterial = false; }
        }

        /// <summary>
        /// Each renderer gets its own copy on first use.
        /// </summary>
        public Material material
        {
            get
            {
                if (!ownMaterial)
                {
                    m_Material = new Material(m_Material);
                    ownMaterial = true;
                }
                return m_Material;
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Vector2 size = new Vector2(1f, 1f);
    }

    public class ParticleSystem : Component
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;

        /// <summary>
        /// Host side: each one-shot played, with the clip, volume and pitch it was played with.
        /// </summary>
        public readonly List<(AudioClip clip, float volume, float pitch)> OneShots = new List<(AudioClip, float, float)>();

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            OneShots.Add((clip, volume, pitch));
        }
    }

    public class Canvas : Behaviour
    {
        public bool overrideSorting;
    }

    public class Rigidbody : Component
    {
    }

    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool isTrigger;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        /// <summary>
        /// The world box around the collider's shape.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        internal virtual bool HasShape => false;
    }

    /// <summary>
    /// Added to an object with a MeshFilter, it fits the mesh's bounds.
    /// </summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal void Fit()
        {
            Mesh mesh = GetComponent<MeshFilter>()?.mesh;
            if (mesh != null)
            {
                center = mesh.bounds.center;
                size = mesh.bounds.size;
            }
        }

        public override Bounds bounds
        {
            get
            {
                Vector3 e = size / 2f;
                Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                }
                return b;
            }
        }

        internal override bool HasShape => true;
    }

    /// <summary>
    /// It has no shape here: sweeps never meet it.
    /// </summary>
    public class MeshCollider : Collider
    {
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide,
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>
        /// Sweeps the sphere against the enabled colliders of the layer mask: each world box grown
        /// by the radius is met by the segment from origin along direction for maxDistance.
        /// </summary>
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            Vector3 dir = direction.normalized;
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Player.Components().OfType<Collider>().ToList())
            {
                if (!c.enabled || !c.HasShape || !c.gameObject.activeInHierarchy || c.gameObject.IsAsset || (layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                if (c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore)
                {
                    continue;
                }
                Bounds b = c.bounds;
                // This is the axis-aligned world box grown evenly by the radius. So a sweep past
                // its corners, or past a rotated box, counts as a hit here, where Unity, which
                // sweeps the true shape, would miss.
                b.size += Vector3.one * radius * 2f;
                if (Meets(b, origin, dir, maxDistance, out float distance))
                {
                    hits.Add(new RaycastHit { collider = c, distance = distance });
                }
            }
            return hits.ToArray();
        }

        private static bool Meets(Bounds b, Vector3 origin, Vector3 dir, float maxDistance, out float enter)
        {
            float tMin = 0f;
            float tMax = maxDistance;
            float[] o = { origin.x, origin.y, origin.z };
            float[] d = { dir.x, dir.y, dir.z };
            float[] lo = { b.min.x, b.min.y, b.min.z };
            float[] hi = { b.max.x, b.max.y, b.max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        enter = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i];
                float t2 = (hi[i] - o[i]) / d[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            enter = tMin;
            return tMin <= tMax;
        }
    }

    public static class LayerMask
    {
        private static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        private static readonly Dictionary<string, int> userLayers = new Dictionary<string, int>();

        /// <summary>
        /// The built-in names, and any other name gets the next free user layer (8 up).
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            int index = string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(builtIn, layerName);
            if (index >= 0)
            {
                return index;
            }
            // Unity returns -1 for a name with no layer. This stub hands out a new layer instead,
            // with no cap at Unity's 32 layers.
            if (!userLayers.TryGetValue(layerName, out int layer))
            {
                layer = 8 + userLayers.Count;
                userLayers[layerName] = layer;
            }
            return layer;
        }

        internal static void Clear() => userLayers.Clear();
    }
}
