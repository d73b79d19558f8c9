// Stand-in for the Unity engine's UI, event and input-event parts (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems): plain components holding what the game's scripts set, a plain layout, and events.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase {
	}

	public class UnityEvent : UnityEventBase {
		readonly List<UnityAction> _calls = new List<UnityAction>();

		public void AddListener(UnityAction call) { _calls.Add(call); }
		public void RemoveListener(UnityAction call) { _calls.Remove(call); }

		public void Invoke() {
			foreach (UnityAction call in _calls.ToArray()) {
				call();
			}
		}
	}

	public class UnityEvent<T0> : UnityEventBase {
		readonly List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { _calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { _calls.Remove(call); }

		public void Invoke(T0 arg0) {
			foreach (UnityAction<T0> call in _calls.ToArray()) {
				call(arg0);
			}
		}
	}
}

namespace UnityEngine.EventSystems {
	public class PointerEventData {
	}
}

namespace UnityEngine.UI {
	public class Text : MonoBehaviour {
		public string text;
	}

	public class Image : MonoBehaviour {
		public Sprite sprite;
	}

	public class Button : MonoBehaviour {
		public UnityEvent onClick = new UnityEvent();
		public bool interactable = true;

		public void OnPointerClick(PointerEventData eventData) {
			if (gameObject.activeInHierarchy && interactable) {
				onClick.Invoke();
			}
		}
	}

	public class ScrollRect : MonoBehaviour {
		public enum MovementType {
			Elastic,
			Clamped
		}

		public class ScrollRectEvent : UnityEvent<Vector2> {
		}

		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal = true;
		public bool vertical = true;
		public MovementType movementType = MovementType.Elastic;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		Vector2 _position;

		public float horizontalNormalizedPosition {
			get { return _position.x; }
			set { Scroll(new Vector2(value, _position.y)); }
		}

		public float verticalNormalizedPosition {
			get { return _position.y; }
			set { Scroll(new Vector2(_position.x, value)); }
		}

		// Moves the content over the viewport (vertical 1 is the top) and tells the listeners.
		void Scroll(Vector2 position) {
			if (position == _position) {
				return;
			}
			_position = position;
			if (content != null && viewport != null) {
				content.offsetMax = new Vector2(-position.x * Mathf.Max(0, content.rect.width - viewport.rect.width),
					(1 - position.y) * Mathf.Max(0, content.rect.height - viewport.rect.height));
			}
			onValueChanged.Invoke(position);
		}

		public void StopMovement() {
		}

		public virtual void OnBeginDrag(PointerEventData eventData) {
		}

		public virtual void OnEndDrag(PointerEventData eventData) {
		}
	}

	public class LayoutElement : MonoBehaviour {
		public float minWidth = -1, minHeight = -1, preferredWidth = -1, preferredHeight = -1;
	}

	public abstract class HorizontalOrVerticalLayoutGroup : MonoBehaviour {
		public float spacing;
		internal abstract int axis { get; }
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup {
		internal override int axis { get { return 0; } }
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup {
		internal override int axis { get { return 1; } }
	}

	public class ContentSizeFitter : MonoBehaviour {
		public enum FitMode {
			Unconstrained,
			PreferredSize
		}

		public FitMode horizontalFit, verticalFit;
	}

	public static class LayoutUtility {
		public static float GetPreferredWidth(RectTransform rect) { return Preferred(rect, 0); }
		public static float GetPreferredHeight(RectTransform rect) { return Preferred(rect, 1); }

		// A layout group sums its active children along its axis, with spacing between them, and takes the
		// largest across it; else a LayoutElement's larger of min and preferred; else the set size.
		internal static float Preferred(RectTransform rect, int axis) {
			HorizontalOrVerticalLayoutGroup group = rect.GetComponent<HorizontalOrVerticalLayoutGroup>();
			if (group != null) {
				float sum = 0, largest = 0;
				int count = 0;
				foreach (Transform child in rect._children) {
					RectTransform r = child as RectTransform;
					if (r != null && r.gameObject.activeSelf) {
						float size = Preferred(r, axis);
						sum += size;
						largest = Mathf.Max(largest, size);
						count++;
					}
				}
				return group.axis == axis ? sum + group.spacing * Mathf.Max(0, count - 1) : largest;
			}
			LayoutElement element = rect.GetComponent<LayoutElement>();
			float preferred = element == null ? -1 : axis == 0 ? Mathf.Max(element.minWidth, element.preferredWidth) : Mathf.Max(element.minHeight, element.preferredHeight);
			return preferred >= 0 ? preferred : axis == 0 ? rect.sizeDelta.x : rect.sizeDelta.y;
		}
	}
}
