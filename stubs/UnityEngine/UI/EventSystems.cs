// Stand-in for UnityEngine.EventSystems: UIBehaviour (base of the UI components), EventSystem, the pointer event data and the
// pointer handler interface. No input module raycasts the UI: tests call the handlers with event data they build.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class BaseEventData
	{
	}

	public class PointerEventData : BaseEventData
	{
		// Screen position of the pointer.
		public Vector2 position { get; set; }
		// Camera of the canvas that got the press (null for an overlay canvas); set by whoever raises the event.
		public Camera pressEventCamera { get; set; }
	}

	public interface IEventSystemHandler { }

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}
}
