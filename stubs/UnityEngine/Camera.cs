// Stand-in for UnityEngine.Camera (Unity engine): orthographic screen/world conversions, Camera.main.
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public float depth;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public static Camera main
        {
            get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }

        public static Camera[] allCameras
        {
            get { return Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray(); }
        }

        /// <summary>
        /// Maps points only as an orthographic camera would, whatever orthographic holds, unlike
        /// Unity, which uses a perspective projection when orthographic is false.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = orthographicSize / (Screen.height / 2f);
            var offset = new Vector3((p.x - Screen.width / 2f) * unit, (p.y - Screen.height / 2f) * unit, p.z);
            return transform.position + transform.rotation * offset;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float unit = orthographicSize / (Screen.height / 2f);
            return new Vector3(local.x / unit + Screen.width / 2f, local.y / unit + Screen.height / 2f, local.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 s = WorldToScreenPoint(p);
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }

        /// <summary>The dump shows what the camera looks at: its size and where it is.</summary>
        internal override string DumpInfo() { return string.Format(CultureInfo.InvariantCulture, "size {0:0.##} at {1}", orthographicSize, transform.position); }
    }
}
