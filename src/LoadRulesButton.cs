/*
 * Autosaves into the resume bookmark, loads the rulebook in its place, hides the option windows
 * and enables resuming.
 */
using UnityEngine;
using Tin;

public class LoadRulesButton : UnityEngine.MonoBehaviour {
	
	public void OnClick()
	{
		BBGameController.instance.ResumeGameBookmark = BBGameController.instance.autoSave();
		BBGameController.OverloadBook("ffhub.rulebook", true);
		OptionsMenu.instance.HideWindows();
		Data.Set("enable_resumegame", true);
	}
    
}
