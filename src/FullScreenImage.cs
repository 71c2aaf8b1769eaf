/*
 * Full-screen viewer for a single sprite or texture. Showing turns the background white and hides
 * the game's bottom menu. Any click on the viewer hides it again and restores the menu.
 * activeInstance exposes the current viewer.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FullScreenImage : MonoBehaviour, IPointerClickHandler {

	public static FullScreenImage activeInstance;

	public Image backgroundImage;

	public Image targetImage;
	public RawImage targetRaw;

	AspectRatioFitter fitter;

	RectTransform rectTransform;

	// Use this for initialization
	void Awake () {
		activeInstance = this;
	}

	void OnDestroy() {
		activeInstance = null;
	}

	void Start() {
		fitter = targetRaw.gameObject.GetComponent<AspectRatioFitter>();
		rectTransform = targetRaw.GetComponent<RectTransform>();
		Hide();
	}

	void Hide () {
		backgroundImage.color = Color.clear;
		// Without raycasts the cleared background stops blocking input to what lies behind it.
		backgroundImage.raycastTarget = false;

		targetImage.gameObject.SetActive(false);
		targetRaw.gameObject.SetActive(false);

		BBGameController.instance.BottomMenu.visible = true;
	}

	public void Show(Sprite sprite) {
		targetImage.sprite = sprite;
		targetImage.gameObject.SetActive(true);
		targetRaw.gameObject.SetActive(false);
		backgroundImage.color = Color.white;
		backgroundImage.raycastTarget = true;

		BBGameController.instance.BottomMenu.visible = false;
	}

	public void Show(Texture tex, Color? c = null) {
		// A null colour tints the texture white.
		SetTexture(tex, c ?? Color.white);
		targetRaw.gameObject.SetActive(true);
		targetImage.gameObject.SetActive(false);
		backgroundImage.color = Color.white;
		backgroundImage.raycastTarget = true;

		BBGameController.instance.BottomMenu.visible = false;

	}

	public void OnPointerClick(PointerEventData eventData){
		Hide();
	}

	void SetTexture(Texture t, Color c) {
		// FitInParent lets the fitter size the rect to the largest area that keeps the texture's
		// ratio.
		fitter.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
		// Width / height, for example 1024x512 gives 2.
		fitter.aspectRatio = (float)t.width / t.height;
		targetRaw.texture = t;
		targetRaw.color = c;
		rectTransform.sizeDelta = Vector2.one;
	}
}
