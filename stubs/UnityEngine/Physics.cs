// Stand-in for the Unity engine, not the engine: plain 2D bodies, boxes and triggers, the camera,
// sprites and animator parameters, with nothing drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1f;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        internal virtual Vector2 extents => new Vector2(0f, 0f);
        internal Vector2 min => (Vector2)transform.position - extents;
        internal Vector2 max => (Vector2)transform.position + extents;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
        internal override Vector2 extents => new Vector2(size.x / 2f, size.y / 2f);
    }

    public struct LayerMask
    {
        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics2D
    {
        /// <summary>
        /// Fixed here, whereas Unity's Physics2D.gravity is a settable vector with this same
        /// default downward value.
        /// </summary>
        private const float gravity = -9.81f;
        internal static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        private static List<T> Live<T>() where T : Component
        {
            return EngineHost.components.OfType<T>().Where(c => !c.gameObject.dying && c.gameObject.activeInHierarchy).ToList();
        }

        /// <summary>
        /// A collider on a layer of the mask that the circle touches, or null.
        /// </summary>
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            return Live<Collider2D>().FirstOrDefault(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0
                && Square(point.x - Mathf.Clamp(point.x, c.min.x, c.max.x)) + Square(point.y - Mathf.Clamp(point.y, c.min.y, c.max.y)) <= radius * radius);
        }

        private static float Square(float f) => f * f;

        private static bool Overlap(Collider2D a, Collider2D b)
        {
            const float skin = 1e-4f;
            return a.min.x < b.max.x - skin && b.min.x < a.max.x - skin && a.min.y < b.max.y - skin && b.min.y < a.max.y - skin;
        }

        /// <summary>
        /// Moves every body by its velocity with gravity, stops solid boxes against solid boxes
        /// that have no body, then sends trigger enter and exit messages.
        /// </summary>
        internal static void Step(float dt)
        {
            var colliders = Live<Collider2D>().Where(c => c.enabled).ToList();
            // Only colliders without a body block movement, so two bodies pass through each other,
            // unlike dynamic bodies in Unity.
            var solids = colliders.Where(c => !c.isTrigger && c.GetComponent<Rigidbody2D>() == null).ToList();
            foreach (var body in Live<Rigidbody2D>())
            {
                var v = body.velocity;
                v.y += gravity * body.gravityScale * dt;
                var box = colliders.FirstOrDefault(c => c.gameObject == body.gameObject && !c.isTrigger);
                for (int axis = 0; axis < 2; axis++)
                {
                    var pos = body.transform.position;
                    float move = (axis == 0 ? v.x : v.y) * dt;
                    if (axis == 0) pos.x += move; else pos.y += move;
                    body.transform.position = pos;
                    foreach (var solid in solids.Where(s => box != null && Overlap(box, s)))
                    {
                        if (axis == 0)
                        {
                            pos.x = move > 0 ? solid.min.x - box.extents.x : solid.max.x + box.extents.x;
                            v.x = 0f;
                        }
                        else
                        {
                            pos.y = move > 0 ? solid.min.y - box.extents.y : solid.max.y + box.extents.y;
                            v.y = 0f;
                        }
                        body.transform.position = pos;
                    }
                }
                body.velocity = v;
            }

            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (var a in colliders.Where(c => c.GetComponent<Rigidbody2D>() != null))
            {
                foreach (var b in colliders.Where(c => c.gameObject != a.gameObject && (c.isTrigger || a.isTrigger) && Overlap(a, c)))
                {
                    if (!now.Contains((b, a)))
                    {
                        now.Add((a, b));
                    }
                }
            }
            // Only enter and exit messages are sent: no OnTriggerStay2D, and no collision messages
            // for solid contacts, unlike Unity.
            foreach (var pair in now.Where(p => !touching.Contains(p) && !touching.Contains((p.Item2, p.Item1))).ToList())
            {
                Tell(pair, "OnTriggerEnter2D");
            }
            foreach (var pair in touching.Where(p => !now.Contains(p) && !now.Contains((p.Item2, p.Item1))).ToList())
            {
                if (!pair.Item1.destroyed && !pair.Item2.destroyed)
                {
                    Tell(pair, "OnTriggerExit2D");
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        private static void Tell((Collider2D a, Collider2D b) pair, string message)
        {
            foreach (var mb in pair.a.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                EngineHost.Send(mb, message, pair.b);
            }
            foreach (var mb in pair.b.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                EngineHost.Send(mb, message, pair.a);
            }
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>
        /// The tag and active checks are made, but the camera's enabled flag is not, whereas
        /// Unity's Camera.main takes only an enabled camera.
        /// </summary>
        public static Camera main => EngineHost.components.OfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera") && !c.gameObject.dying && c.gameObject.activeInHierarchy);

        /// <summary>
        /// In screen pixels, (0, 0) at the bottom left.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var offset = position - transform.position;
            return new Vector3(Screen.width * (0.5f + offset.x / (2f * orthographicSize * aspect)), Screen.height * (0.5f + offset.y / (2f * orthographicSize)), offset.z);
        }
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public bool flipX { get; set; }
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
        public Bounds bounds => new Bounds(transform.position, size);
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public IReadOnlyDictionary<string, object> Parameters => parameters;

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
