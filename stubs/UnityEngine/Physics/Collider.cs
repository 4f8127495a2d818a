// Stand-in for the Unity engine: colliders as oriented boxes (Collider/MeshCollider: the unit cube) in their transform's space; a ray starting inside misses.
using System;

namespace UnityEngine
{
    public partial class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }

        internal static Vector3 WorldScale(Transform t)
        {
            Vector3 s = Vector3.one;
            for (; t != null; t = t.parent) s = Vector3.Scale(s, t.localScale);
            return s;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            if (!enabled || gameObject == null || !gameObject.activeInHierarchy) return false;
            Transform t = transform;
            Quaternion r = t.rotation, inv = Quaternion.Inverse(r);
            Vector3 o = inv * (ray.origin - t.position), d = inv * ray.direction;
            float dist;
            Vector3 n;
            if (!LocalHit(o, d, WorldScale(t), out dist, out n) || dist > maxDistance) return false;
            // Only distance, point and normal are filled in here, so the hit does not record which
            // collider was struck, unlike Unity, whose RaycastHit also reports the collider.
            hitInfo.distance = dist;
            hitInfo.point = ray.GetPoint(dist);
            hitInfo.normal = (r * n).normalized;
            return true;
        }

        bool LocalHit(Vector3 o, Vector3 d, Vector3 scale, out float dist, out Vector3 normal)
        {
            dist = 0f; normal = Vector3.zero;
            Vector3 a = Vector3.Scale(LocalCenter - LocalSize * 0.5f, scale), b = Vector3.Scale(LocalCenter + LocalSize * 0.5f, scale);
            Vector3 lo = Vector3.Min(a, b), hi = Vector3.Max(a, b);
            double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
            int axis = -1; float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                double t1 = (lo[i] - o[i]) / (double)d[i], t2 = (hi[i] - o[i]) / (double)d[i];
                float s = -1f;
                if (t1 > t2) { double x = t1; t1 = t2; t2 = x; s = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (axis < 0 || tmin < 0) return false;
            dist = (float)tmin;
            normal[axis] = sign;
            return true;
        }
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }

    public partial class MeshCollider : Collider
    {
    }
}
