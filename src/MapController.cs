/*
 * Places the current book's map prefab inside a scrolling panel and keeps a "you are here" marker
 * on the map location that lists the current section. Character, reflow and orientation
 * notifications all lead to LateCheckLocation, while the ViewMap event toggles the panel through
 * MapShow. CheckLocation moves the marker via SetPosition, which scrolls it into view with
 * CenterOnLocation, and remembers the last mapped section in PlayerPrefs. Zoom steps through fixed
 * scale levels with a short tween.
 */
using System;
using Tin;
using Tin.Events;
using UnityEngine;
using UnityEngine.UI;

public class MapController : MonoBehaviour {
	public Transform mapContainer;
	public Transform map;
	public GameObject youAreHerePrefab;
	private Transform youAreHere;

	private MapLocation[] mapLocations;

	private ScrollRect scroll;
	[SerializeField] RectTransform scrollTransform;

	const string LAST_LOCATION = "last_location";

	public TweenItem tweener;
	public Tin.TweeningPanel panel;

	private GameObject mapObject;

	void Start() {
		// Without a map in the book data, mapLocations stays null, so CheckLocation returns early
		// and only the subscriptions below take effect.
		if (BBGameController.instance.book.bookData.Map != null) {
			mapObject = Instantiate(BBGameController.instance.book.bookData.Map.gameObject, mapContainer);
			mapObject.transform.SetSiblingIndex(1);
			mapLocations = mapObject.GetComponentsInChildren<MapLocation>();
			map = mapObject.GetComponentInChildren<Mercury.MercuryMap>().transform;

			youAreHere = Instantiate(youAreHerePrefab, map).transform;
			youAreHere.SetAsLastSibling();

			scroll = GetComponentInChildren<ScrollRect>();
			scrollTransform = scroll.content;

			map.GetComponent<Mercury.MercuryMap>().HideLinks();
			panel.visible = false;
		}

		BBNotificationServer.instance.addObserver(gameObject, "BBCharacterDidUpdate", () => {
			LateCheckLocation();
		});

		BBNotificationServer.instance.addObserver(gameObject, "BBSectionDidReflow", () => {
			LateCheckLocation();
		});

		OrientationController.instance.OnOrientationChange += OnOrientationChange;
	}

	private void CenterToItem(RectTransform obj) {
		float value = scrollTransform.anchorMin.y - obj.anchoredPosition.y;
		value += (float)obj.transform.GetSiblingIndex() / scrollTransform.childCount;
		value /= 1000;
		value = Mathf.Clamp01(1-value);
		scroll.verticalNormalizedPosition = value;
		Debug.Log(value + ":" + scroll.verticalNormalizedPosition);
	}

	/// <summary>
	/// Converts the target's content-space position, nudged by a quarter of its size, into a
	/// normalized scroll position, then shifts it by the viewport's share of the content so the
	/// target sits nearer the middle. Example, ignoring the nudge: viewport 1000x1000, content
	/// 2000x2000, target at (750, -750) gives raw (0.5, 0.5), share 0.25, final (0.375, 0.625).
	/// </summary>
	private void CenterOnLocation(RectTransform target) {
		Vector2 halfViewportSize = ((RectTransform)mapContainer).rect.size * 0.5f;
		Vector2 contentSize = scrollTransform.rect.size;
		Vector3 result = scrollTransform.InverseTransformPoint(target.position);
		result+= new Vector3(target.rect.size.x, target.rect.size.y, 0) * 0.25f;
		Vector2 pivotOffset = new Vector2(Mathf.Clamp01(result.x / (contentSize.x - halfViewportSize.x)), 1 - Mathf.Clamp01(result.y / -(contentSize.y - halfViewportSize.y)));
		Vector2 viewportShare = new Vector2(halfViewportSize.x / contentSize.x, halfViewportSize.y / contentSize.y);
		pivotOffset.x -= (1 - pivotOffset.x) * viewportShare.x;
		pivotOffset.y += (pivotOffset.y)* viewportShare.y;
		pivotOffset.x = Mathf.Clamp01(pivotOffset.x);
		pivotOffset.y = Mathf.Clamp01(pivotOffset.y);
		scroll.normalizedPosition = pivotOffset;
	}

	private void OnOrientationChange(DeviceOrientation newOrientation) {
		if (youAreHere != null) {
			// Hides the marker at once; LateCheckLocation fades it back in after repositioning.
			youAreHere.GetComponent<Image>().TinCrossFade(0, Time.deltaTime);
		}
		if (panel.visible) {
			LateCheckLocation();
		}
	}

	private Coroutine latecheck;

	void Update() {
	}
	
	private void OnEnable() {
		ev = EventDispatcher.AddEvent(EventFlag.Book.ViewMap, MapShow);
		EventDispatcher.AddReceiver(new EventListener(OnEvent));
	}

	private void OnDisable() {
		EventDispatcher.RemoveReceiver(ev);
		EventDispatcher.RemoveReceiver(new EventListener(OnEvent));
	}

	TinEvent ev;
	void MapShow() {
		if (!panel.visible) {
			CheckLocation();
			panel.visible = true;
		}
		else {
			panel.visible = false;
		}
	}

	private void OnEvent(GameEvent gameEvent) {
		if (gameEvent.HasEnum(GameEvent.ShowMap)) {
			CheckLocation();
		}
	}
	
	private void OnDestroy() {
		if (BBNotificationServer.instance) {
			BBNotificationServer.instance.removeObserver(this.gameObject, "BBCharacterDidUpdate");
		}

		if (BBNotificationServer.instance) {
			BBNotificationServer.instance.removeObserver(this.gameObject, "BBSectionDidReflow");
		}

		if (OrientationController.instance) {
			OrientationController.instance.OnOrientationChange -= OnOrientationChange;
		}
	}

	/// <summary>
	/// The first MapLocation whose sections contain the section wins; returns false if none do,
	/// leaving the marker where it was.
	/// </summary>
	bool SetPosition(int section) {
		for (int i = 0; i < mapLocations.Length; i++) {
			if (mapLocations[i].sections.Contains(section)) {
				if (youAreHere.transform.position != mapLocations[i].transform.position) {
					youAreHere.transform.position = mapLocations[i].transform.position;
				}
				CenterOnLocation(youAreHere.GetComponent<RectTransform>());
				return true;
			}
		}
		return false;
	}

	void CheckLocation() {
		int currentSection = BBGameController.instance.section.sectionID;

		if (mapLocations == null) {
			return;
		}
		// Only sections found on the map are stored, so the fallback shows the last mapped place;
		// 0 is the PlayerPrefs default and means nothing is stored.
		if (SetPosition(currentSection)) {
			PlayerPrefs.SetInt(LAST_LOCATION, currentSection);
		}
		else {
			var lastSec = PlayerPrefs.GetInt(LAST_LOCATION, 0);
			if (lastSec != 0) {
				SetPosition(lastSec);
			}
		}
	}

	/// <summary>
	/// Restarts a delay of about two frames on each call, so several notifications in quick
	/// succession produce a single check.
	/// </summary>
	void LateCheckLocation() {
		if (latecheck != null) {
			StopCoroutine(latecheck);
		}
		latecheck = this.DoAfterSeconds(Time.deltaTime * 2f, () => {
			CheckLocation();
			if(youAreHere != null) {
				youAreHere.GetComponent<Image>().TinCrossFade(1, 0.3f);
			}
		});
	}

	Coroutine zoom_routine;
	int zoom_current = 2;
	float[] zoom_levels = new float[] { 0.5f, 0.75f, 1f, 1.25f };
	/// <summary>
	/// i is a step, not an index: zoom_current starts at 2 (scale 1), so Zoom(1) moves to 1.25 and
	/// Zoom(5) clamps to 1.25 too. Each tween step lerps from the scale at that moment, and a new
	/// call stops the running tween.
	/// </summary>
	public void Zoom(int i) {
		zoom_current = Mathf.Clamp(zoom_current + i, 0, zoom_levels.Length - 1);
		if (zoom_routine != null) {
			StopCoroutine(zoom_routine);
		}
		zoom_routine = this.DoOverTime(0.2f, (float x) => {
			mapObject.transform.localScale = Vector3.Lerp(
				mapObject.transform.localScale,
				Vector3.one * zoom_levels[zoom_current],
				x
			);
		});
	}
}
