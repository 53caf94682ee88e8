// Stand-in for Unity's 2D physics: box colliders and a ray test against them, computed for real.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Rays hit the nearest enabled BoxCollider2D on a masked layer by slab intersection; boxes use
    /// position, offset and lossyScale but not rotation, unlike Unity, which turns a BoxCollider2D
    /// with its transform.
    /// </summary>
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
    }

    public class BoxCollider2D : Collider2D
    {
        private Vector2? m_Size;

        /// <summary>Until set, the size of the sprite on the same object (1x1 without one), as a newly added collider has.</summary>
        public Vector2 size
        {
            get
            {
                if (m_Size == null)
                {
                    SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
                    m_Size = spriteRenderer != null && spriteRenderer.sprite != null ? (Vector2)spriteRenderer.sprite.bounds.size : new Vector2(1f, 1f);
                }
                return m_Size.Value;
            }
            set => m_Size = value;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D nearest = new RaycastHit2D();
            Vector2 dir = direction.normalized;
            foreach (BoxCollider2D box in Object.FindObjectsOfType<BoxCollider2D>())
            {
                if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
                Vector3 scale = box.transform.lossyScale;
                Vector2 center = (Vector2)box.transform.position + new Vector2(box.offset.x * scale.x, box.offset.y * scale.y);
                Vector2 half = new Vector2(Math.Abs(box.size.x * scale.x) / 2f, Math.Abs(box.size.y * scale.y) / 2f);
                float enter = 0f, exit = distance;
                if (!Slab(origin.x, dir.x, center.x - half.x, center.x + half.x, ref enter, ref exit)) continue;
                if (!Slab(origin.y, dir.y, center.y - half.y, center.y + half.y, ref enter, ref exit)) continue;
                if (nearest.collider == null || enter < nearest.distance)
                {
                    nearest = new RaycastHit2D { collider = box, point = origin + dir * enter, distance = enter };
                }
            }
            return nearest;
        }

        private static bool Slab(float start, float dir, float min, float max, ref float enter, ref float exit)
        {
            if (dir == 0f) return start >= min && start <= max;
            float t1 = (min - start) / dir, t2 = (max - start) / dir;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }
    }
}
