// Stand-in for UnityEngine's Canvas, CanvasGroup, RectTransform, Sprite and TextMesh (headless player): property bags.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    // Anchors at one point and the pivot in the middle: offsets follow from position and size.
    public class RectTransform : Transform
    {
        /// <summary>
        /// The pivot is fixed at the centre here, while Unity has a settable pivot property, and
        /// offsetMin, offsetMax and rect then follow whatever pivot is set.
        /// </summary>
        const float PivotX = 0.5f;
        const float PivotY = 0.5f;

        public Vector2 sizeDelta { get; set; }
        public Vector2 anchoredPosition { get; set; }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(anchoredPosition.x, anchoredPosition.y, localPosition.z); }
            set
            {
                anchoredPosition = new Vector2(value.x, value.y);
                Vector3 p = localPosition;
                localPosition = new Vector3(p.x, p.y, value.z);
            }
        }

        public Vector2 offsetMin
        {
            get
            {
                return new Vector2(anchoredPosition.x - sizeDelta.x * PivotX, anchoredPosition.y - sizeDelta.y * PivotY);
            }
            set
            {
                Vector2 cur = offsetMin;
                float dx = value.x - cur.x;
                float dy = value.y - cur.y;
                sizeDelta = new Vector2(sizeDelta.x - dx, sizeDelta.y - dy);
                anchoredPosition = new Vector2(anchoredPosition.x + dx * (1f - PivotX), anchoredPosition.y + dy * (1f - PivotY));
            }
        }

        public Vector2 offsetMax
        {
            get
            {
                return new Vector2(anchoredPosition.x + sizeDelta.x * (1f - PivotX), anchoredPosition.y + sizeDelta.y * (1f - PivotY));
            }
            set
            {
                Vector2 cur = offsetMax;
                float dx = value.x - cur.x;
                float dy = value.y - cur.y;
                sizeDelta = new Vector2(sizeDelta.x + dx, sizeDelta.y + dy);
                anchoredPosition = new Vector2(anchoredPosition.x + dx * PivotX, anchoredPosition.y + dy * PivotY);
            }
        }

        public Rect rect
        {
            get { return new Rect(-sizeDelta.x * PivotX, -sizeDelta.y * PivotY, sizeDelta.x, sizeDelta.y); }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect textureRect { get; private set; }

        // A sprite made by Create is never packed into an atlas.
        public bool packed { get { return false; } }

        /// <summary>
        /// The pivot argument is ignored and not stored, while Unity keeps it and reports it in
        /// pixels through the sprite's pivot property.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite s = new Sprite();
            s.texture = texture;
            s.textureRect = rect;
            return s;
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
    }
}
