// Stand-in for the Unity engine (no engine code): the components that the scripts use for physics,
// drawing, sound, UI and events, each keeping the values that the host prints; nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;

        public void AddForce(Vector2 force, ForceMode2D mode) =>
            velocity += force / mass * (mode == ForceMode2D.Impulse ? 1 : Time.fixedDeltaTime);
    }

    /// <summary>Every collider is a circle about its object's position.</summary>
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal virtual float localRadius => 0;
        internal float worldRadius => localRadius * transform.scale;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override float localRadius => radius;
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(0.5f, 1);
        /// <summary>
        /// The capsule is treated as a circle of half its longer side, e.g. size 0.5 by 1.5 gives
        /// radius 0.75; Unity keeps the capsule shape.
        /// </summary>
        internal override float localRadius => Mathf.Max(size.x, size.y) / 2;
    }

    public struct ContactPoint2D
    {
        public Collider2D otherCollider { get; internal set; }
    }

    public class Collision2D
    {
        readonly ContactPoint2D contact;

        internal Collision2D(Collider2D own, Collider2D other)
        {
            var body = own.attachedRigidbody;
            rigidbody = other.attachedRigidbody;
            collider = other;
            transform = rigidbody is null ? other.transform : rigidbody.transform;
            relativeVelocity = (rigidbody is null ? Vector2.zero : rigidbody.velocity) - (body is null ? Vector2.zero : body.velocity);
            contact = new ContactPoint2D { otherCollider = own };
        }

        public Vector2 relativeVelocity { get; }
        public Transform transform { get; }
        public Rigidbody2D rigidbody { get; }
        public Collider2D collider { get; }
        /// <summary>
        /// The index is ignored and the single stored contact is returned; Unity returns the
        /// contact point at that index.
        /// </summary>
        public ContactPoint2D GetContact(int index) => contact;
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TrailRenderer : Behaviour
    {
        public float time;
        public Color startColor = Color.white;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        public void SetTextureOffset(string propertyName, Vector2 offset) => offsets[propertyName] = offset;
        public Vector2 GetTextureOffset(string propertyName) => offsets.GetValueOrDefault(propertyName);
    }

    public class MeshRenderer : Behaviour
    {
        public Material material { get; } = new Material();
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public string state { get; private set; }
        public void SetFloat(string name, float value) => floats[name] = value;
        public void Play(string stateName, int layer, float normalizedTime) => state = stateName;
    }

    public class ParticleSystem : Component
    {
        public int particleCount { get; private set; }
        public void Emit(int count) => particleCount += count;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip _clip;
        public float time;
        public float pitch = 1;
        public float volume = 1;
        public bool isPlaying { get; private set; }

        public AudioClip clip
        {
            get => _clip;
            set
            {
                _clip = value;
                time = 0;
            }
        }

        /// <summary>
        /// Play only sets the flag, which nothing here clears, so a source counts as playing
        /// forever; Unity's isPlaying turns false when a clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (var listener in listeners.ToArray())
            {
                listener();
            }
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
