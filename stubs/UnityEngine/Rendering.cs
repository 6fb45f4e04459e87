// Stand-in for the Unity engine: cameras, textures, renderers and canvases. Nothing is drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public int cullingMask = -1;
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;

        /// <summary>
        /// Orthographic: the camera's view is 2 x orthographicSize high, and as wide as the screen's
        /// aspect makes it, centred on the camera's position.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 inPosition)
        {
            // Always treated as orthographic and unrotated, unlike Unity. For example, with a size
            // of 5 and a 1080 x 1920 screen, the view is 10 high and 5.625 wide, so a point 2.8125
            // to the right of the camera maps to x 1.
            float height = orthographicSize * 2f;
            float width = height * Screen.width / Screen.height;
            Vector3 offset = inPosition - transform.position;
            return new Vector3(offset.x / width + 0.5f, offset.y / height + 0.5f, offset.z);
        }

        public override string ToString()
        {
            return "Camera " + (enabled ? "enabled" : "disabled") + " mask " + cullingMask + " size " + Mathf.Str(orthographicSize) + (targetTexture != null ? " into " + targetTexture.name : "");
        }
    }

    public class Texture : Object
    {
    }

    public enum RenderTextureFormat
    {
        ARGB32
    }

    public class RenderTexture : Texture
    {
        public int antiAliasing = 1;

        private readonly int _width;
        private readonly int _height;
        private bool _created;

        public RenderTexture(int inWidth, int inHeight, int inDepth, RenderTextureFormat inFormat)
        {
            _width = inWidth;
            _height = inHeight;
        }

        public bool Create()
        {
            _created = true;
            return true;
        }

        public bool IsCreated()
        {
            return _created;
        }

        public void Release()
        {
            _created = false;
        }

        public override string ToString()
        {
            return "RenderTexture " + name + " " + _width + " x " + _height + (_created ? " created" : " released");
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;

        public override string ToString()
        {
            return GetType().Name + (enabled ? " enabled" : " disabled");
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Canvas : Behaviour
    {
        public override string ToString()
        {
            return "Canvas " + (enabled ? "enabled" : "disabled");
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;

        public override string ToString()
        {
            return "CanvasGroup alpha " + Mathf.Str(alpha) + (interactable ? " interactable" : "") + (blocksRaycasts ? " blocks raycasts" : "");
        }
    }
}
