// Stand-in for UnityEngine.EventSystems (headless player): pointer interfaces and an event system that hits nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem : MonoBehaviour
    {
        // The first enabled event system on an active object, as in a scene; null if there is none.
        public static EventSystem current
        {
            get
            {
                foreach (Object o in FindObjectsOfType(typeof(EventSystem)))
                {
                    EventSystem es = o as EventSystem;
                    if (es != null && es.enabled && es.gameObject.activeInHierarchy)
                        return es;
                }
                return null;
            }
        }

        // There is no UI raycasting here: the pointer is over nothing.
        public bool IsPointerOverGameObject()
        {
            return false;
        }

        public void RaycastAll(PointerEventData eventDataPointer, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }
    }
}
