// Stand-in for Unity's Renderer, MeshRenderer, Camera (orthographic), Collider, BoxCollider, ParticleSystem (play state on simulated time) and Texture2D: nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Bounds local;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>
        /// This is true whenever the renderer is enabled and its object is active, unlike Unity,
        /// where it means some camera sees the renderer.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

        // World-space box; it moves with the object (the size is kept, its centre relative to the object).
        public Bounds bounds
        {
            get { return new Bounds(transform.position + local.center, local.size); }
            set { local = new Bounds(value.center - transform.position, value.size); }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; }

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                    if (go.CompareTag("MainCamera") && go.activeInHierarchy) { Camera c = go.GetComponent<Camera>(); if (c != null && c.enabled) return c; }
                return null;
            }
        }

        float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            // The maths here is always orthographic on unrotated axes, whatever orthographic
            // holds, unlike Unity, which uses the camera's rotation and its perspective
            // projection. For example, with size 5 and a 100-pixel height, each pixel is 0.1
            // units.
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
        /// <summary>
        /// The box keeps its size whatever the transform's scale or rotation, unlike Unity, whose
        /// world bounds take both into account.
        /// </summary>
        public override Bounds bounds { get { return new Bounds(transform.position + center, size); } }
    }

    public class ParticleSystem : Component
    {
        internal float duration = 5f, lifetime = 5f;
        internal bool loop = true, playOnAwake = true, wasLive;
        internal Color color = Color.white;
        internal Vector3 shapeScale = Vector3.one;
        bool emitting, hasParticles;
        double playStart, emitEnd;

        public Color startColor { get { return color; } set { color = value; } }
        public MainModule main { get { return new MainModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }

        double EmitEnd { get { return emitting ? (loop ? double.MaxValue : playStart + duration) : emitEnd; } }
        public bool isPlaying { get { return emitting && Engine.Now < EmitEnd; } }
        public bool isStopped { get { return !IsAlive(); } }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            if (!isPlaying) { emitting = true; playStart = Engine.Now; }
            hasParticles = true;
            if (withChildren) foreach (ParticleSystem ps in Children()) ps.Play(false);
        }

        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            if (emitting) { emitEnd = System.Math.Min(EmitEnd, Engine.Now); emitting = false; }
            if (withChildren) foreach (ParticleSystem ps in Children()) ps.Stop(false);
        }

        public void Clear() { Clear(true); }
        public void Clear(bool withChildren)
        {
            if (!isPlaying) hasParticles = false;
            if (withChildren) foreach (ParticleSystem ps in Children()) ps.Clear(false);
        }

        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren)
        {
            if (isPlaying || (hasParticles && Engine.Now < EmitEnd + lifetime)) return true;
            if (withChildren) foreach (ParticleSystem ps in Children()) if (ps.IsAlive(false)) return true;
            return false;
        }

        ParticleSystem[] Children()
        {
            var all = GetComponentsInChildren<ParticleSystem>(true);
            return System.Array.FindAll(all, ps => !ReferenceEquals(ps, this));
        }

        internal override void ResetForClone(GameObject owner)
        {
            base.ResetForClone(owner);
            wasLive = emitting = hasParticles = false;
        }

        internal void SetLive(bool live)
        {
            if (live && !wasLive && playOnAwake) Play(false);
            wasLive = live;
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get { return ps.duration; } set { ps.duration = value; } }
            public bool loop { get { return ps.loop; } set { ps.loop = value; } }
            public bool playOnAwake { get { return ps.playOnAwake; } set { ps.playOnAwake = value; } }
            public MinMaxCurve startLifetime { get { return ps.lifetime; } set { ps.lifetime = value.constant; } }
            public MinMaxGradient startColor { get { return ps.color; } set { ps.color = value.color; } }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public Vector3 scale { get { return ps.shapeScale; } set { ps.shapeScale = value; } }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
}
