// Stand-in for Unity's Camera, Physics2D, RaycastHit2D, Collider2D and BoxCollider2D (UnityEngine): screen pixel = world unit, rect hit tests.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static Camera fallback;

        /// <summary>The first enabled camera on an active object, else a stand-alone one.</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in Engine.components) if (c is Camera cam && cam.live) return cam;
                return fallback ??= new Camera();
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider == null ? null : collider.transform;
    }

    public static class Physics2D
    {
        /// <summary>A point query: the first enabled Collider2D on an active object whose rect (world position +- size/2) holds the point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            foreach (var c in Engine.components.ToArray())
            {
                if (!(c is Collider2D col) || !col.live) continue;
                var size = col is BoxCollider2D box && box.size != Vector2.zero ? box.size : ((RectTransform)col.transform).sizeDelta;
                Vector2 centre = col.transform.position;
                if (Mathf.Abs(origin.x - centre.x) <= size.x / 2 && Mathf.Abs(origin.y - centre.y) <= size.y / 2)
                    return new RaycastHit2D { collider = col };
            }
            return default;
        }
    }
}
