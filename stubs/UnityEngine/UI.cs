// Stand-in for the Unity engine: UnityEngine.Events (UnityEvent, UnityAction), uGUI components (UnityEngine.UI) that hold their state and fire their events as Unity's do, UnityEngine.EventSystems.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 a);
	public abstract class UnityEventBase
	{
		internal abstract UnityEventBase Copy();
	}
	public abstract class UnityEventOf<D> : UnityEventBase where D : Delegate
	{
		internal List<D> calls = new List<D>();
		public void AddListener(D a) => calls.Add(a);
		internal override UnityEventBase Copy() { var c = (UnityEventOf<D>)MemberwiseClone(); c.calls = new List<D>(calls); return c; }
	}
	public class UnityEvent : UnityEventOf<UnityAction> { public void Invoke() { foreach (var c in calls.ToArray()) c(); } }
	public class UnityEvent<T0> : UnityEventOf<UnityAction<T0>> { public void Invoke(T0 a) { foreach (var c in calls.ToArray()) c(a); } }
}

namespace UnityEngine.EventSystems
{
	public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
	public class PointerEventData { public PointerEventData(EventSystem eventSystem) { } }
	public class UIBehaviour : MonoBehaviour { public virtual bool IsActive() => isActiveAndEnabled; }
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current => FindObjectOfType<EventSystem>();
		// true while the host presses a UI element
		public bool IsPointerOverGameObject() => Host.PointerOverUI;
		/// <summary>
		/// The pointerId argument is ignored in this stub and both overloads give the same host
		/// flag, unlike Unity, which answers for the pointer with that id only.
		/// </summary>
		public bool IsPointerOverGameObject(int pointerId) => Host.PointerOverUI;
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour { public Color color { get; set; } = Color.white; }
	public class Text : Graphic { public string text { get; set; } = ""; }
	public class Image : Graphic
	{
		Sprite over; float fill = 1;
		public Sprite sprite { get; set; }
		public Sprite overrideSprite { get => over ?? sprite; set => over = value; }
		public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
	}
	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public Image image { get; set; }
		public virtual bool IsInteractable() => interactable;
	}
	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
		/// <summary>
		/// The eventData argument is ignored in this stub, so any click fires onClick, unlike
		/// Unity's Button, which fires only for the left button.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) onClick.Invoke(); }
	}
	public class Toggle : Selectable, IPointerClickHandler
	{
		public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
		public class ToggleEvent : UnityEvent<bool> { }
		bool on; ToggleGroup grp;
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		public ToggleGroup group
		{
			get => grp;
			set { grp?.toggles.Remove(this); grp = value; if (grp == null) return; grp.toggles.Add(this); if (on && IsActive()) grp.NotifyToggleOn(this); }
		}
		// as Unity: in a group that does not allow all off, the last toggle on stays on (and still reports)
		public bool isOn
		{
			get => on;
			set
			{
				if (on == value) return;
				on = value;
				if (grp != null && grp.isActiveAndEnabled && IsActive() && (on || !grp.AnyTogglesOn() && !grp.allowSwitchOff)) { on = true; grp.NotifyToggleOn(this); }
				onValueChanged.Invoke(on);
			}
		}
	}
	public class ToggleGroup : UIBehaviour
	{
		internal readonly List<Toggle> toggles = new List<Toggle>();
		public bool allowSwitchOff { get; set; }
		public void NotifyToggleOn(Toggle t) { foreach (var o in toggles.ToArray()) if (o != t) o.isOn = false; }
		public bool AnyTogglesOn() => toggles.Any(t => t.isOn);
	}
	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }
		float v;
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		public float maxValue { get; set; } = 1;
		/// <summary>
		/// The low end is fixed at 0 in this stub, which has no minValue; Unity clamps to
		/// [minValue, maxValue] and can round to whole numbers.
		/// </summary>
		public float value { get => v; set { var x = Mathf.Clamp(value, 0, maxValue); if (x == v) return; v = x; onValueChanged.Invoke(x); } }
	}
	public class ScrollRect : UIBehaviour { }
}
