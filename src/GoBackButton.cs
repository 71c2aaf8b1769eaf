/*
 * Asks for confirmation in a two-button popup and, on yes, steps the game back once and reflows
 * the layout at the resulting section.
 */
using Tin.Events;
using UnityEngine;
using Tin;

public class GoBackButton : MonoBehaviour {

	BBSimpleFader theFader;
	
	public void OnClick() {

		PopupPanel.instance.SetPopupContents(ConfigManager.instance.stringForKey("go back popup"));
		PopupPanel.instance.buttonCount = 2;
		PopupPanel.instance.SetButtonLabel(0,ConfigManager.instance.stringForKey("go back yes"));
		PopupPanel.instance.SetButtonAction(0,DoGoBack);
		PopupPanel.instance.SetButtonLabel(1,ConfigManager.instance.stringForKey("go back no"));
		PopupPanel.instance.SetButtonAction(1,PopupPanel.instance.Hide);

		PopupPanel.instance.ShowPopup();
		// Set after ShowPopup so it applies to this popup.
		PopupPanel.IgnoreHide = true;
	} //end OnClick

	public void DoGoBack() {
		// If the step back fails, the popup stays open and nothing is reflowed.
		if (BBGameController.instance.goBackOneStep()) {
			PopupPanel.instance.Hide();
			BBMasterLayout.instance.reflowWithSection(BBGameController.instance.section);
		}
	}
}
