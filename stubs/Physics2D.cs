// Stand-in for Unity's engine: 2D physics, small (circles, and boxes as boxes or circles; no mass or forces).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4,
        FreezeAll = 7
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public RigidbodyConstraints2D constraints;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    public struct ContactPoint2D
    {
        public Vector2 normal;
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public ContactPoint2D[] contacts { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider.transform;
    }

    public static class Physics2D
    {
        /// <summary>A collider's shape in the world for one step.</summary>
        class Shape
        {
            public Collider2D collider;
            public Rigidbody2D body;
            public Vector2 center;
            public bool box;
            public float halfX, halfY, angle, radius, reach;

            /// <summary>The point of this shape nearest to p.</summary>
            public Vector2 Closest(Vector2 p)
            {
                if (!box)
                {
                    Vector2 d = p - center;
                    return d.magnitude <= radius ? p : center + d.normalized * radius;
                }
                float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
                Vector2 r = p - center;
                float lx = Math.Clamp(r.x * c + r.y * s, -halfX, halfX);
                float ly = Math.Clamp(-r.x * s + r.y * c, -halfY, halfY);
                return center + new Vector2(lx * c - ly * s, lx * s + ly * c);
            }
        }

        static readonly bool[,] ignored = new bool[32, 32];
        static readonly Dictionary<(Collider2D, Collider2D), bool> touching = new Dictionary<(Collider2D, Collider2D), bool>();

        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            ignored[layer1, layer2] = ignored[layer2, layer1] = true;
        }

        internal static void Reset()
        {
            Array.Clear(ignored);
            touching.Clear();
        }

        static List<Shape> Shapes(Func<Collider2D, bool> which)
        {
            List<Shape> shapes = new List<Shape>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && which(c)))
            {
                Transform t = c.transform;
                Rigidbody2D body = null;
                for (Transform p = t; body == null && p != null; p = p.parent)
                {
                    body = p.GetComponent<Rigidbody2D>();
                }
                Shape s = new Shape { collider = c, body = body, center = t.position };
                if (c is BoxCollider2D b)
                {
                    s.box = true;
                    s.halfX = b.size.x / 2;
                    s.halfY = b.size.y / 2;
                    s.angle = t.rotation.zAngle * (float)Math.PI / 180;
                    s.radius = Math.Max(s.halfX, s.halfY);
                    s.reach = new Vector2(s.halfX, s.halfY).magnitude;
                }
                else
                {
                    s.radius = s.reach = ((CircleCollider2D)c).radius;
                }
                shapes.Add(s);
            }
            return shapes;
        }

        /// <summary>Two boxes: the one with the shorter long side is taken as its circle.</summary>
        static bool Overlap(Shape a, Shape b)
        {
            if (a.box && b.box && a.radius > b.radius)
            {
                (a, b) = (b, a);
            }
            if (!a.box || b.box)
            {
                return (b.Closest(a.center) - a.center).magnitude <= a.radius;
            }
            return (a.Closest(b.center) - b.center).magnitude <= b.radius;
        }

        /// <summary>Moves the bodies, then sends the enter and exit messages of the pairs that touch.</summary>
        internal static void Step(float deltaTime)
        {
            // Bodies move by velocity alone and are never pushed apart, so solid colliders pass
            // through each other in this stub, while Unity's solver keeps them from overlapping.
            foreach (Rigidbody2D r in Object.FindObjectsOfType<Rigidbody2D>())
            {
                Vector3 p = r.transform.position;
                float x = (r.constraints & RigidbodyConstraints2D.FreezePositionX) == 0 ? r.velocity.x * deltaTime : 0;
                float y = (r.constraints & RigidbodyConstraints2D.FreezePositionY) == 0 ? r.velocity.y * deltaTime : 0;
                if (x != 0 || y != 0)
                {
                    r.transform.position = new Vector3(p.x + x, p.y + y, p.z);
                }
            }
            List<Shape> shapes = Shapes(c => true);
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < shapes.Count; i++)
            {
                for (int j = i + 1; j < shapes.Count; j++)
                {
                    Shape a = shapes[i], b = shapes[j];
                    float reach = a.reach + b.reach;
                    if (Math.Abs(a.center.x - b.center.x) > reach || Math.Abs(a.center.y - b.center.y) > reach
                        || (a.body == null && b.body == null) || a.body == b.body
                        || ignored[a.collider.gameObject.layer, b.collider.gameObject.layer] || !Overlap(a, b))
                    {
                        continue;
                    }
                    (Collider2D, Collider2D) key = (a.collider, b.collider);
                    now.Add(key);
                    if (!touching.ContainsKey(key))
                    {
                        bool trigger = a.collider.isTrigger || b.collider.isTrigger;
                        touching[key] = trigger;
                        if (trigger)
                        {
                            Send(a.collider, "OnTriggerEnter2D", b.collider);
                            Send(b.collider, "OnTriggerEnter2D", a.collider);
                        }
                        else
                        {
                            Send(a.collider, "OnCollisionEnter2D", Contact(a, b));
                            Send(b.collider, "OnCollisionEnter2D", Contact(b, a));
                        }
                    }
                }
            }
            // Pairs that stay in touch get no message in this stub, unlike Unity, which sends
            // OnCollisionStay2D or OnTriggerStay2D each step.
            foreach (KeyValuePair<(Collider2D, Collider2D), bool> pair in touching.Where(p => !now.Contains(p.Key)).ToList())
            {
                touching.Remove(pair.Key);
                // A trigger pair separates silently in this stub; Unity sends OnTriggerExit2D to
                // both sides.
                if (!pair.Value)
                {
                    // The exit carries one contact with a zero normal; in Unity an exit carries no
                    // contact points.
                    Send(pair.Key.Item1, "OnCollisionExit2D", new Collision2D { gameObject = pair.Key.Item2.gameObject, contacts = new ContactPoint2D[1] });
                    Send(pair.Key.Item2, "OnCollisionExit2D", new Collision2D { gameObject = pair.Key.Item1.gameObject, contacts = new ContactPoint2D[1] });
                }
            }
        }

        /// <summary>The collision as the receiver sees it: the normal points from the other side toward it.</summary>
        static Collision2D Contact(Shape receiver, Shape other)
        {
            Vector2 normal = (receiver.center - other.Closest(receiver.center)).normalized;
            if (normal == Vector2.zero)
            {
                normal = (receiver.center - other.center).normalized;
            }
            return new Collision2D { gameObject = other.collider.gameObject, contacts = new[] { new ContactPoint2D { normal = normal } } };
        }

        /// <summary>Every behaviour of the receiving object gets it, disabled ones too.</summary>
        static void Send(Collider2D receiver, string message, object arg)
        {
            if (receiver.gameObject.destroyed || !receiver.gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour b in receiver.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                EngineLoop.Send(b, message, arg);
            }
        }

        /// <summary>What a circle of radius, moved from origin along direction for distance, touches; nearest first.</summary>
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            Vector2 d = direction.normalized;
            List<(float, float, Collider2D)> hits = new List<(float, float, Collider2D)>();
            foreach (Shape s in Shapes(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                Vector2 o = origin - s.center;
                // Every shape is cast against as a circle, a box as one whose radius is its larger
                // half side; Unity casts against the box's real outline, so hits near its corners
                // and along its shorter side differ.
                float reach = radius + s.radius;
                float b = Vector2.Dot(d, o), c = Vector2.Dot(o, o) - reach * reach;
                if (c <= 0)
                {
                    hits.Add((0, o.magnitude, s.collider));
                    continue;
                }
                float disc = b * b - c;
                float t = -b - (float)Math.Sqrt(Math.Max(disc, 0));
                if (disc >= 0 && t >= 0 && t <= distance)
                {
                    hits.Add((t, o.magnitude, s.collider));
                }
            }
            return hits.OrderBy(h => h.Item1).ThenBy(h => h.Item2).Select(h => new RaycastHit2D { collider = h.Item3 }).ToArray();
        }
    }
}
