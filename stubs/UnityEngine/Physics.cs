// Stand-in for the Unity 4 engine: plain rigid-body physics (boxes falling on planes), raycasts and the camera.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration }

    public class Collider : Component
    {
        internal bool plane; // a Plane primitive (10 x 10 in x and z), else a unit box
    }

    public class Collision
    {
        public Vector3 relativeVelocity, impactForceSum;
    }

    public class Rigidbody : Component
    {
        const float mass = 1;
        bool kinematic, sleeping;
        int calmSteps;
        Vector3 force, torque;
        Vector3 angularVelocity;
        HashSet<Collider> touching = new HashSet<Collider>();
        public Vector3 velocity;
        public float maxAngularVelocity = 7;

        public bool isKinematic { get { return kinematic; } set { kinematic = value; WakeUp(); } }
        public bool IsSleeping() { return sleeping; }
        void WakeUp() { sleeping = false; calmSteps = 0; }

        public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
        public void AddForce(Vector3 f, ForceMode mode) { force += mode == ForceMode.Force ? f / mass : f; WakeUp(); }
        public void AddTorque(Vector3 t) { AddTorque(t, ForceMode.Force); }
        public void AddTorque(Vector3 t, ForceMode mode) { torque += mode == ForceMode.Force ? t / Inertia : t; WakeUp(); }
        public void MovePosition(Vector3 position) { transform.position = position; WakeUp(); }

        internal override Component Clone(GameObject target)
        {
            Rigidbody r = (Rigidbody)base.Clone(target);
            r.touching = new HashSet<Collider>();
            return r;
        }

        Vector3 Size { get { return transform.lossyScale; } }
        float Inertia { get { Vector3 s = Size; return mass * (s.x * s.x + s.y * s.y + s.z * s.z) / 18; } }

        internal void Step(float dt, List<Collider> statics, List<Rigidbody> bodies)
        {
            if (kinematic || sleeping) { force = torque = Vector3.zero; return; }
            velocity += (Physics.gravity + force) * dt;
            angularVelocity += torque * dt;
            force = torque = Vector3.zero;
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
            angularVelocity *= 1 - 0.05f * dt;
            int corners = statics.Sum(c => Collide(c, dt));
            transform.position += velocity * dt;
            if (angularVelocity.magnitude > 0) transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt / Mathf.Deg2Rad, angularVelocity) * transform.rotation;
            foreach (Rigidbody other in bodies) if (other != this) Separate(other);
            // A box sleeps once calm, in the air or on a face (not balanced on an edge or a corner).
            if (velocity.magnitude < 0.14f && angularVelocity.magnitude < 0.14f && (corners == 0 || corners > 2)) calmSteps++; else calmSteps = 0;
            if (calmSteps > 10) { sleeping = true; velocity = angularVelocity = Vector3.zero; }
        }

        // Box against a plane: the corners on or under it take impulses (summed, never pulling)
        // that stop them, bounce hard hits back with 0.3 of their speed and push out what sank in;
        // friction up to half the push stops sliding.
        int Collide(Collider plane, float dt)
        {
            Transform t = plane.transform;
            Vector3 n = t.rotation * Vector3.up, center = transform.position, half = Size * 0.5f;
            var arms = new List<Vector3>();
            var targets = new List<float>();
            for (int i = 0; i < 8; i++)
            {
                Vector3 r = transform.rotation * new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
                Vector3 local = t.InverseTransformPoint(center + r);
                float d = Vector3.Dot(center + r - t.position, n), vn = Vector3.Dot(PointVelocity(r), n);
                if (Math.Abs(local.x) > 5 || Math.Abs(local.z) > 5 || d > 0.01f || d < -1) continue;
                arms.Add(r);
                targets.Add(vn < -1 ? -0.3f * vn : Math.Min(-0.2f * d / dt, 1));
            }
            if (arms.Count == 0) { touching.Remove(plane); return 0; }
            Vector3 before = velocity;
            float invI = 1 / Inertia;
            float[] pushes = new float[arms.Count];
            Vector3[] rubs = new Vector3[arms.Count];
            for (int pass = 0; pass < 10; pass++)
            {
                for (int i = 0; i < arms.Count; i++)
                {
                    Vector3 r = arms[i];
                    float push = Math.Max(0, pushes[i] + (targets[i] - Vector3.Dot(PointVelocity(r), n)) / (1 / mass + invI * Vector3.Cross(r, n).sqrMagnitude));
                    Apply(r, n * (push - pushes[i]), invI);
                    pushes[i] = push;
                    Vector3 v = PointVelocity(r), slide = v - n * Vector3.Dot(v, n);
                    if (slide.magnitude < 1e-6f) continue;
                    Vector3 rub = rubs[i] - slide / (1 / mass + invI * Vector3.Cross(r, slide.normalized).sqrMagnitude);
                    if (rub.magnitude > 0.5f * push) rub = rub.normalized * 0.5f * push;
                    Apply(r, rub - rubs[i], invI);
                    rubs[i] = rub;
                }
            }
            if (touching.Add(plane))
            {
                Collision collision = new Collision { relativeVelocity = before, impactForceSum = n * pushes.Sum() + rubs.Aggregate(Vector3.zero, (a, b) => a + b) };
                foreach (Component c in gameObject.components.ToArray()) Player.Call(c, "OnCollisionEnter", collision);
            }
            return arms.Count;
        }

        // Bodies keep apart sideways, as upright cylinders as wide as their boxes; the other one stays put.
        void Separate(Rigidbody other)
        {
            Vector3 d = Vector3.Scale(transform.position - other.transform.position, new Vector3(1, 0, 1));
            float gap = (Size.x + other.Size.x) / 2 - d.magnitude;
            if (gap <= 0 || d.magnitude < 1e-4f) return;
            transform.position += d.normalized * gap;
            velocity -= d.normalized * Math.Min(0, Vector3.Dot(velocity, d.normalized));
        }

        void Apply(Vector3 arm, Vector3 impulse, float invI)
        {
            velocity += impulse / mass;
            angularVelocity += Vector3.Cross(arm, impulse) * invI;
        }

        Vector3 PointVelocity(Vector3 r) { return velocity + Vector3.Cross(angularVelocity, r); }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Transform transform;
        internal float distance;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        static IEnumerable<Collider> Colliders { get { return Player.Live.SelectMany(o => o.components.OfType<Collider>()); } }

        internal static void Step(float dt)
        {
            List<Collider> statics = Colliders.Where(c => c.rigidbody == null).ToList();
            List<Rigidbody> bodies = Player.Live.Select(o => o.rigidbody).Where(b => b != null).ToList();
            foreach (Rigidbody body in bodies) body.Step(dt, statics, bodies);
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hit, distance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
        {
            hit = new RaycastHit { distance = float.MaxValue };
            direction = direction.normalized;
            foreach (Collider c in Colliders.Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                // In the collider's own space the ray keeps its parameter, so t is a world distance.
                Transform t = c.transform;
                Vector3 o = t.InverseTransformPoint(origin), d = t.InverseTransformPoint(origin + direction) - o;
                float near = 0, far = distance;
                Vector3 min = c.plane ? new Vector3(-5, 0, -5) : Vector3.one * -0.5f, max = c.plane ? new Vector3(5, 0, 5) : Vector3.one * 0.5f;
                float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (Math.Abs(ds[i]) < 1e-6f)
                    {
                        if (os[i] < mins[i] || os[i] > maxs[i]) far = -1;
                        continue;
                    }
                    float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && near < hit.distance)
                    hit = new RaycastHit { distance = near, point = origin + direction * near, transform = t };
            }
            return hit.transform != null;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main
        {
            get { return Player.Live.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }

        float TanHalf { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }

        // Screen points are pixels from the bottom left, with z the depth along the camera's forward.
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = v.z * TanHalf, w = h * Screen.width / Screen.height;
            return new Vector3((v.x / w + 1) / 2 * Screen.width, (v.y / h + 1) / 2 * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float h = p.z * TanHalf, w = h * Screen.width / Screen.height;
            Vector3 v = new Vector3((p.x / Screen.width * 2 - 1) * w, (p.y / Screen.height * 2 - 1) * h, p.z);
            return transform.position + transform.rotation * v;
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            return new Ray(transform.position, ScreenToWorldPoint(new Vector3(p.x, p.y, 1)) - transform.position);
        }
    }
}
