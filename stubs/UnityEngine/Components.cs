// Stand-in for Unity's built-in Camera and AudioSource components and Graphics.Blit. Nothing is
// drawn or heard: a Camera keeps its projection settings and maps world points to the viewport; an
// AudioSource keeps its volume.
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;

        /// <summary>The first enabled camera tagged "MainCamera" (null when there is none).</summary>
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.gameObject.tag == "MainCamera"); }
        }

        public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

        /// <summary>Viewport space: (0,0) bottom left to (1,1) top right; z is the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = orthographic ? orthographicSize : p.z * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            if (halfHeight == 0f) return new Vector3(0.5f, 0.5f, p.z);
            return new Vector3(p.x / (halfHeight * aspect) * 0.5f + 0.5f, p.y / halfHeight * 0.5f + 0.5f, p.z);
        }
    }

    public static class Graphics
    {
        /// <summary>Copies source into dest; textures hold no pixels here, so nothing is copied.</summary>
        public static void Blit(Texture source, RenderTexture dest) { }
    }

    public sealed class AudioSource : Behaviour
    {
        float volumeField = 1f;

        /// <summary>0 to 1; values outside are clamped, as Unity does.</summary>
        public float volume { get { return volumeField; } set { volumeField = Mathf.Clamp01(value); } }
    }
}
