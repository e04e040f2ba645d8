// Stand-in for Unity's 2D colliders and Physics2D.OverlapPoint (Unity engine): boxes in world x/y from their transforms.
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset = Vector2.zero;

        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 center = transform.TransformPoint(offset);
                return new Bounds(new Vector3(center.x, center.y, transform.position.z),
                    new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), 0f));
            }
        }
    }

    public static class Physics2D
    {
        /// <summary>Of the colliders that hold the point, the one with the lowest z, as in Unity.</summary>
        public static Collider2D OverlapPoint(Vector2 point)
        {
            return Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && c.OverlapPoint(point))
                .OrderBy(c => c.transform.position.z).FirstOrDefault();
        }
    }
}
