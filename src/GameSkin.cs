/*
 * Serializable set of page sprites for one skin; PageSkin and RetroPageSkin pick landscape or
 * portrait by the flag.
 */
using UnityEngine;

[System.Serializable]
public class GameSkin {
	public string ID, Title;
	public Sprite PageLandscape;
	public Sprite PagePortrait;
	public Sprite RetroPageLandscape;
	public Sprite RetroPagePortrait;

	public Sprite PageSkin(bool landscape) {
		return landscape ? PageLandscape : PagePortrait;
	}
	public Sprite RetroPageSkin(bool landscape) {
		return landscape ? RetroPageLandscape : RetroPagePortrait;
	}
}
