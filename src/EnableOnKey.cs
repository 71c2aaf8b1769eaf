/*
 * Keeps this GameObject active only while the current character holds a positive quantity of the
 * inventory item named by key. It re-checks on every "BBCharacterDidUpdate" notification.
 */
using UnityEngine;

public class EnableOnKey : MonoBehaviour {

	public string key;


	// Use this for initialization
	void Start () {
		BBNotificationServer.instance.addObserver(gameObject, "BBCharacterDidUpdate", ()=> { CheckEnable(); }  );
		
		CheckEnable();
	}

	void OnDestroy() {
		// The notification server may already be gone during teardown.
		if (BBNotificationServer.instance) {
			BBNotificationServer.instance.removeObserver(gameObject, "BBCharacterDidUpdate");
		}	
	}
	
	public void CheckEnable() {
		if(BBGameController.instance.character != null && BBGameController.instance.character.InventoryItemQuantity(key)> 0) {
			gameObject.SetActive(true);
		} else {
			gameObject.SetActive(false);
		}
	}
}
