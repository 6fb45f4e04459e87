// Stand-in for the Unity engine: its UI components. Nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
        public bool raycastTarget = true;

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }

        public override string ToString()
        {
            return GetType().Name + (enabled ? " enabled" : " disabled") + " at " + rectTransform.anchoredPosition + " alpha " + Mathf.Str(color.a) + (raycastTarget ? " takes raycasts" : "");
        }
    }

    public class Image : Graphic
    {
        public float fillAmount = 1f;

        public override string ToString()
        {
            return base.ToString() + " fill " + Mathf.Str(fillAmount);
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture;

        public override string ToString()
        {
            return base.ToString() + " texture " + (texture != null ? texture.name : "none");
        }
    }

    public class Text : Graphic
    {
        public string text = "";

        public override string ToString()
        {
            return "Text \"" + text.Replace("\n", "\\n") + "\"";
        }
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        /// <summary>
        /// Nothing clicks here: onClick runs only when code calls Invoke, whereas Unity also raises
        /// it from pointer input.
        /// </summary>
        public UnityEvent onClick = new UnityEvent();

        public override string ToString()
        {
            return "Button " + (interactable ? "interactable" : "not interactable");
        }
    }
}
