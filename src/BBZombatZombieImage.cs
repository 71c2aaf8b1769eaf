/*
 * Picks a random zombie picture key from the configured list and turns it into its dead variant on
 * kill. resetZombie reloads the list, draws an index and passes the special key or the derived one
 * to setSpriteKey. killZombie reuses that same index, so a reset must come before it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BBZombatZombieImage : MonoBehaviour
{
	public string specialKey;
	public string specialDeadKey;
	public bool isDead = false;
	private int zombieNumber = 1;
	private List<string> imageKeyList = new List<string>();
	public float imageScale = 0.8f;
	
	public string extension = "~ipad";
	
	public void Start () {
		BBNotificationServer.instance.registerForLateLoad(gameObject);
	}
	
	public void lateLoad() {
		resetZombie();
	}
	
	public void resetZombie() {
		isDead = false;
		// The list is rebuilt from config on every reset, so it follows config changes.
		imageKeyList.Clear();
		string[] imageList = ConfigManager.instance.stringArrayForKey("zombieCombatImages");
		foreach (string image in imageList) {
			imageKeyList.Add(image);
		}
		// The integer Random.Range excludes its maximum, so the index is 0 to Count-1; an empty
		// list gives 0, and the next line's indexing then throws.
		zombieNumber = UnityEngine.Random.Range(0, imageKeyList.Count);
		
		// With the default extension, "zombie1.png" becomes "zombie1~ipad".
		string key = imageKeyList[zombieNumber].Replace(".png", string.Empty) + extension;
		
		// A special key counts only when it is longer than one character.
		if (specialKey != null && specialKey.Length > 1) {
			setSpriteKey(specialKey);
		} else {
			setSpriteKey(key);
		}
	}
	
	public void killZombie() {
		// Uses the same index as the last reset, e.g. "zombie1_dead~ipad"; the derived key is
		// logged even when the special dead key is used.
		string deadKey = imageKeyList[zombieNumber].Replace(".png", string.Empty) + "_dead" + extension;
		
		if (specialDeadKey != null && specialDeadKey.Length > 1) {
			setSpriteKey(specialDeadKey);
		} else {
			setSpriteKey(deadKey);
		}
		
		
		Debug.Log("dead zombie key " + deadKey);
		isDead = true;
	}
	
	public void setSpriteKey(string spriteKey) {
	}
}
