// Stand-in for the Unity engine: transforms. There are no parents, so local and world are one.
namespace UnityEngine
{
    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = Vector3.one;
        public Vector3 eulerAngles;

        public Vector3 localPosition
        {
            get { return position; }
            set { position = value; }
        }

        public void Rotate(Vector3 inAxis, float inAngle)
        {
            eulerAngles = eulerAngles + inAxis * inAngle;
        }

        public override string ToString()
        {
            return GetType().Name + " at " + position + " scale " + localScale + " rotation " + eulerAngles;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        /// <summary>
        /// The x and y of its position, as there is no parent.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(position.x, position.y); }
            set { position = new Vector3(value.x, value.y, position.z); }
        }

        public Rect rect
        {
            get { return new Rect(0f, 0f, sizeDelta.x, sizeDelta.y); }
        }
    }
}
