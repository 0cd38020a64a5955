// Stand-in for Unity's UnityEngine.EventSystems (UIBehaviour, EventSystem, BaseEventData) (engine not available
// here): the event system keeps which object is selected; input modules and ray casting are not simulated.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;

        public GameObject firstSelectedGameObject;
        public bool sendNavigationEvents = true;
        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>The event system last made current, else the first active, enabled one in the scene.</summary>
        public static EventSystem current
        {
            get
            {
                if (_current != null && _current.isActiveAndEnabled) return _current;
                foreach (var es in FindObjectsOfType<EventSystem>())
                    if (es.isActiveAndEnabled) return es;
                return null;
            }
            set => _current = value;
        }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) => currentSelectedGameObject = selected;
    }
}
