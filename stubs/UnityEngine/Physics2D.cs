// Stand-in of the Unity engine (the engine can't be had here): plain 2D physics with circle
// colliders. Each frame bodies move by their velocity, then colliders that start to overlap send
// OnTriggerEnter2D; BoxCast sweeps a circle along a direction.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        internal Vector2? target;

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        /// <summary>
        /// The body lands there at the next physics step.
        /// </summary>
        public void MovePosition(Vector2 position)
        {
            target = position;
        }
    }

    public class Collider2D : Behaviour
    {
        /// <summary>
        /// The body on this object or on its nearest parent.
        /// </summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; !(t is null); t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody2D>();
                    if (!(body is null))
                    {
                        return body;
                    }
                }
                return null;
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get { return radius * System.Math.Abs(transform.lossyScale.x); }
        }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
    }

    public static class Physics2D
    {
        private static HashSet<(CircleCollider2D, CircleCollider2D)> touching = new HashSet<(CircleCollider2D, CircleCollider2D)>();

        private static List<CircleCollider2D> Colliders()
        {
            return Engine.Active<CircleCollider2D>().Where(c => c.enabled).ToList();
        }

        private static bool Alive(Collider2D c)
        {
            return !c.destroyed && c.gameObject.activeInHierarchy;
        }

        internal static void Simulate(float deltaTime)
        {
            foreach (var body in Engine.Active<Rigidbody2D>())
            {
                body.position = body.target ?? (body.position + body.velocity * deltaTime);
                body.target = null;
            }

            var colliders = Colliders();
            var now = new HashSet<(CircleCollider2D, CircleCollider2D)>();
            var entered = new List<(CircleCollider2D, CircleCollider2D)>();
            for (int i = 0; i < colliders.Count; ++i)
            {
                for (int j = i + 1; j < colliders.Count; ++j)
                {
                    CircleCollider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
                    if ((bodyA is null && bodyB is null) || ReferenceEquals(bodyA, bodyB))
                    {
                        continue;
                    }
                    if (Vector2.Distance(a.transform.position, b.transform.position) < a.WorldRadius + b.WorldRadius)
                    {
                        now.Add((a, b));
                        if (!touching.Contains((a, b)))
                        {
                            entered.Add((a, b));
                        }
                    }
                }
            }
            touching = now;

            foreach (var (a, b) in entered)
            {
                Enter(a, b);
                Enter(b, a);
            }
        }

        // To the scripts on the collider's object and, if another, on its body's object.
        private static void Enter(Collider2D self, Collider2D other)
        {
            var targets = new List<GameObject> { self.gameObject };
            Rigidbody2D body = self.attachedRigidbody;
            if (!(body is null) && body.gameObject != self.gameObject)
            {
                targets.Add(body.gameObject);
            }
            foreach (var script in targets.SelectMany(go => go.components).OfType<MonoBehaviour>().ToList())
            {
                if (Alive(self) && Alive(other) && !script.destroyed)
                {
                    Engine.Call(script, "OnTriggerEnter2D", other);
                }
            }
        }

        /// <summary>
        /// The nearest collider on the layer mask that the box (here a circle of half its size) meets
        /// when swept from origin along direction; colliders it overlaps at the origin are not hit.
        /// </summary>
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D { distance = distance };
            Vector2 dir = direction.normalized;
            foreach (var c in Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                float reach = size.x / 2.0f + c.WorldRadius;
                Vector2 toCentre = (Vector2)c.transform.position - origin;
                float along = toCentre.x * dir.x + toCentre.y * dir.y;
                float square = along * along - (toCentre.x * toCentre.x + toCentre.y * toCentre.y - reach * reach);
                if (toCentre.magnitude < reach || square < 0)
                {
                    continue;
                }
                float t = along - System.MathF.Sqrt(square);
                if (t >= 0 && t <= hit.distance)
                {
                    hit = new RaycastHit2D { collider = c, distance = t };
                }
            }
            return hit;
        }
    }
}
