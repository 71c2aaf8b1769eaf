/*
 * Lets a UI panel be dragged by one pointer. The panel moves by the pointer's world-space delta,
 * and its top edge is kept under an orientation-specific maximum Y. On release, CheckMax either
 * eases the panel back inside the min and max range along smoothCurve or hides it through
 * TweeningPanel. A click that did not follow a drag posts page-touched events when TouchEvent is
 * set. pointerId, lastMousePos and isDrag are the state shared across these handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Linq;
using Tin;

public class Draggable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler {

	/// <summary>
	/// Sentinel meaning that no pointer owns the drag.
	/// </summary>
	const int NO_POINTER = -1337;
	public bool restrictMax = true;
	public bool restrictAngle = false;
	public float angle;
	public float portraitMaxY;
	public float portraitMinY;
	public float landscapeMaxY;
	public float landscapeMinY;
	
	public AnimationCurve smoothCurve;
	public float smoothTime;

	public bool TouchEvent = false;
	

	RectTransform rectTransform;
	Vector3 lastMousePos;

	/// <summary>
	/// Captured on the first successful point conversion. OnDrag then ignores other pointers, and
	/// OnEndDrag resets it.
	/// </summary>
	int pointerId = NO_POINTER;

	IEnumerator smoothRoutine;

	// Use this for initialization
	void Start () {
		rectTransform = transform as RectTransform;
	}

	bool isDrag = false;
	
	public void OnBeginDrag(PointerEventData eventData) {
		// Cleared here and set once a point converts, which lets OnPointerClick tell a tap from a
		// drag.
		isDrag = false;
		Canvas canvas = GetComponentInParent<Canvas>();
		if (canvas == null)
			return;

		StopSmooth();

		// The first call records lastMousePos, so the initial delta is zero.
		SetDraggedPosition(eventData);
	}

	public void OnDrag(PointerEventData eventData) {
		if (pointerId == eventData.pointerId) {
			SetDraggedPosition(eventData);
		}
	}

	void SetDraggedPosition(PointerEventData eventData) {

		
		Vector3 globalMousePos;
		if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out globalMousePos)) {

			isDrag = true;
			if (pointerId == NO_POINTER) {
				lastMousePos = globalMousePos;
				pointerId = eventData.pointerId;
			}

			
			// Example: the pointer moving from y 10 to y 25 in world space moves the panel up 15.
			Vector3 dif = (globalMousePos - lastMousePos);

			if (restrictAngle) {
				dif = RestrictToAngle(dif);
			}

			Vector3 newpos = rectTransform.position + dif;
			newpos.z = rectTransform.position.z;
			rectTransform.position = newpos;

			lastMousePos = globalMousePos;


			//Keep Position from going too high.
			if (restrictMax) {
				// Only the maximum is enforced while dragging; the minimum is enforced on release
				// by CheckMax.
				if (rectTransform.anchoredPosition.y > GetMaxPos()) {
					Vector2 temp =rectTransform.anchoredPosition;
					temp.y = GetMaxPos();
					rectTransform.anchoredPosition = temp;
				}
			}

			Vector3 temp2 = rectTransform.position;
			temp2.x = newpos.x;
			rectTransform.position = temp2;
		}
	}

	/// <summary>
	/// Drops the horizontal part of the delta and maps the vertical part through the cosine and
	/// sine of angle. The result is clamped to the original delta's length, so the panel never
	/// moves farther than the pointer did.
	/// </summary>
	Vector3 RestrictToAngle(Vector3 dif) { 

		float m = dif.magnitude;

		float tempX =0;
		float tempY = dif.y;

		//Geometry happens here.
		float theta = angle * Mathf.Deg2Rad;

		float cosTheta = Mathf.Cos(theta) * Mathf.Rad2Deg;
		float sinTheta = Mathf.Sin(theta) * Mathf.Rad2Deg;

		dif.x = (tempX * cosTheta) - (tempY * sinTheta);
		dif.y = (tempX * sinTheta) + (tempY * cosTheta);

		return Vector3.ClampMagnitude(dif, m);

	
	}

	public void OnEndDrag(PointerEventData eventData) {
		CheckMax();
		pointerId = NO_POINTER;
	}

	public void OnPointerClick(PointerEventData eventData) {
		if (!TouchEvent)
			return;

		if (!isDrag) {
			EventDispatcher.Post(GameEvent.PageTouched);
			Tin.Events.EventDispatcher.Post(Tin.Events.EventFlag.Book.OnPageTouch);
		}

		isDrag = false;
	}

	public bool HideOnMaxY = false;

	/// <summary>
	/// Past either bound, the panel is eased back to that bound, or, with HideOnMaxY, hidden
	/// instead. HideOnMaxY also applies below the minimum.
	/// </summary>
	void CheckMax() {
		if (rectTransform.anchoredPosition.y > GetMaxPos()) {
			if (!HideOnMaxY) {
				StartSmooth(GetMaxPos());
			} else {
				this.GetComponent<TweeningPanel>().visible = false;
			}
		}
		else if (rectTransform.anchoredPosition.y < GetMinPos()) {
			if (!HideOnMaxY) {
				StartSmooth(GetMinPos());
			} else {
				this.GetComponent<TweeningPanel>().visible = false;
			}
		}
	}

	float GetMinPos() {
		return OrientationController.instance.IsLandscape()? landscapeMinY : portraitMinY;
	}

	float GetMaxPos() {
		return OrientationController.instance.IsLandscape()? landscapeMaxY : portraitMaxY;
	}

	void StopSmooth() {
		if (smoothRoutine != null) {
			StopCoroutine(smoothRoutine);
			smoothRoutine = null;
		}
	}

	void StartSmooth(float yTarget) {
		StopSmooth();
		smoothRoutine = SmoothToValue(yTarget);
		StartCoroutine(smoothRoutine);
	}

	IEnumerator SmoothToValue(float yTarget) {
		float timer = 0;
		// The target is (0, yTarget), so x is also eased toward 0.
		Vector2 dif = new Vector2(0, yTarget) - rectTransform.anchoredPosition;
		Vector2 startPos =  rectTransform.anchoredPosition;
		
		if (restrictAngle) {
			dif = RestrictToAngle(dif);
		}
		
		// The loop ends as soon as y enters the min and max range, not when the curve reaches its
		// end.
		while (rectTransform.anchoredPosition.y > GetMaxPos() || rectTransform.anchoredPosition.y < GetMinPos()) {
			timer += Time.deltaTime;

			// Example: smoothTime 0.5 after 0.25 seconds evaluates the curve at 0.5.
			float percent = timer/smoothTime;

			rectTransform.anchoredPosition =  startPos + (smoothCurve.Evaluate(percent) * dif);

			yield return null;
		}

		smoothRoutine = null;
	}
}
