// Stand-in for Unity's built-in components: renderers, particles, animator, audio source,
// camera, canvas group and the 2D box colliders with their overlap query. Nothing is drawn or
// heard; each keeps the state the game sets and reads.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    /// <summary>Plays no animation: the stand-in has no clips.</summary>
    public class Animator : Behaviour
    {
        public void Play(string stateName)
        {
        }
    }

    /// <summary>Plays a clip for its length, or until stopped when it loops.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        double m_startAt = double.MaxValue;

        public bool isPlaying
        {
            get
            {
                double t = Host.s_time;
                return t >= m_startAt && (loop || (clip != null && t < m_startAt + clip.length));
            }
        }

        public void Play()
        {
            m_startAt = Host.s_time;
        }

        public void PlayDelayed(float delay)
        {
            m_startAt = Host.s_time + delay;
        }

        public void Stop()
        {
            m_startAt = double.MaxValue;
        }
    }

    /// <summary>An orthographic camera over a screen of Screen.width by Screen.height pixels.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                GameObject go = Host.LiveObjects().FirstOrDefault(o => o.tag == "MainCamera" && o.activeInHierarchy && o.GetComponent<Camera>() != null);
                return go?.GetComponent<Camera>();
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = 2f * orthographicSize / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public class Collider2D : Behaviour
    {
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;

        /// <summary>World bounds: offset and size scaled with the object.</summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 c = transform.position + Vector3.Scale(s, offset);
                return new Bounds(c, new Vector3(System.Math.Abs(size.x * s.x), System.Math.Abs(size.y * s.y), 0));
            }
        }
    }

    public static class Physics2D
    {
        /// <summary>Every enabled, active box collider whose bounds overlap the box.</summary>
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle)
        {
            Bounds box = new Bounds(point, size);
            List<Collider2D> hits = new List<Collider2D>();
            foreach (GameObject go in Host.LiveObjects())
                if (go.activeInHierarchy)
                    foreach (BoxCollider2D c in go.GetComponents<BoxCollider2D>())
                        if (c.enabled && c.bounds.Intersects(box))
                            hits.Add(c);
            return hits.ToArray();
        }
    }
}
