/*
 * Lets desktop players step through the screen's supported resolutions, saving the chosen index
 * under "Resolution_current" and applying it on request. On mobile every method returns early, so
 * resolutions stays unset there.
 */
using System.Collections.Generic;
using UnityEngine;
using Tin;
using Tin.Events;
using TMPro;

public class ChangeResolution : MonoBehaviour
{
	public TextMeshProUGUI ResolutionValue;

	public List<Resolution> resolutions;

	private int current;

	 private void Awake()
	{
		if(Application.isMobilePlatform) return;
		resolutions = new List<Resolution>();
		resolutions.AddRange(Screen.resolutions);
		Resolution r = Screen.currentResolution;
		int index = resolutions.FindIndex(0, res => res.width == r.width && res.height == r.height);
		if(index < 0 || index >= resolutions.Count) index = resolutions.Count - 1;
		
		// The saved index defaults to the last listed resolution, and OnClick(0) then clamps it
		// into range, stores it and shows it.
		current = Data.Get("Resolution_current", resolutions.Count - 1, false);
		
		OnClick(0);
	}

	public void OnClick(int i)
	{
		if(Application.isMobilePlatform) return;
		// The step i is added and the result clamped to the list, so stepping past either end
		// stays at that end.
		current = Mathf.Clamp(current + i, 0, resolutions.Count - 1);
		Data.Set("Resolution_current", current);
		ResolutionValue.text = resolutions[current].ToString();
	}

	public void ScreenSettingsChanged()
	{
		// Applies the chosen size with the saved "Fullscreen" flag, then posts ReloadBook so
		// listeners can redraw for the new size.
		Screen.SetResolution(resolutions[current].width, resolutions[current].height, Data.Get("Fullscreen", false, false));
		EventDispatcher.Post(EventFlag.Global.ReloadBook);
	}
}
