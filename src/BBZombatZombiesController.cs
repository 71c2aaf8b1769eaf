/*
 * Lays out zombie images for a combat sheet and kills them with sound, then tells a delegate when
 * it is done. updateZombies picks either a special group (Kong or Yurr) or the normal grid. The
 * grid resets up to zombieCount child images, places them row by row and computes slideOffset for
 * the sheet slider. killZombiesWithSound either kills the whole special group at once or starts a
 * coroutine that kills from the end of the placed list. liveZombieCount links the two steps: the
 * layout sets it and each kill lowers it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BBZombatZombiesController : MonoBehaviour
{
	public int zombiesPerRow = 6;
	public float maxRows = 5;
	public GameObject zombieParent;
	public GameObject kongZombieParent;
	public GameObject yurrZombieParent;
	public Vector2 zombieSpacing; 
	public int zombieCount;
	public int liveZombieCount = 0;
	public float slideOffset;
	public float killDelay = 0.2f;
	
	public string notificationMessage = "zombiesFinishedDying";
	
	public bool isKong = false;
	public bool isYurr = false;
	
	public GameObject notificationDelegate;
	
	private GameObject soundFX;
	
	/// <summary>
	/// Images from the last grid layout, in placing order; kills index into it from the end.
	/// </summary>
	private List<BBZombatZombieImage> activeZombies = new List<BBZombatZombieImage>();
	
	public void setKongZombie() {
		// Unlike the Yurr loop, this one expects every child to carry an image component.
		foreach (Transform zombieTransform in kongZombieParent.transform) {
			BBZombatZombieImage zombieImage = zombieTransform.gameObject.GetComponent<BBZombatZombieImage>();
			zombieTransform.gameObject.SetActive(true);
			zombieImage.resetZombie();
		}
		
		// Special groups use a fixed offset of 60 instead of the grid calculation.
		slideOffset = 60f;
	}
	
	public void setYurrZombie() {
		foreach (Transform zombieTransform in yurrZombieParent.transform) {
			BBZombatZombieImage zombieImage = zombieTransform.gameObject.GetComponent<BBZombatZombieImage>();
			if (zombieImage == null) {
				continue;
			}
			zombieTransform.gameObject.SetActive(true);
			zombieImage.resetZombie();
		}
		
		slideOffset = 60f;
	}
	
	public void updateZombies() {
		// The grid parent is hidden first, so the special modes show only their own group.
		zombieParent.SetActive(false);
		if (isKong) {
			setKongZombie();
			return;
		} else if (isYurr) {
			setYurrZombie();
			return;
		}
		 
		
		activeZombies.Clear();
		
		zombieParent.SetActive(true);
		int zombieCounter = 0;
		int zombiesInRow = 0;
		Vector3 zombiePosition = Vector3.zero;
		
		int rowCount = 1;
		
		// Together with the later subtraction this gives (maxRows - rowCount) * spacing.y. With
		// maxRows 5, spacing.y 40 and 8 zombies at 6 per row, rowCount is 2, so the offset is 120.
		slideOffset = maxRows * zombieSpacing.y;
		
		foreach (Transform zombieTransform in zombieParent.transform) {
			BBZombatZombieImage zombieImage = zombieTransform.gameObject.GetComponent<BBZombatZombieImage>();
			// Children past those placed, left on by an earlier larger count, are hidden.
			if (zombieCounter > 0 && zombieCounter >= zombieCount) {
				// The zombieCounter > 0 test means the first child is always placed, so a
				// zombieCount of 0 still shows one.
				zombieTransform.gameObject.SetActive(false);
				continue;
			}
			zombieTransform.gameObject.SetActive(true);
			zombieTransform.localPosition = zombiePosition;
			
			
			// Each placed image draws a new random picture.
			zombieImage.resetZombie();
			zombiesInRow++;
			zombieCounter++;
			activeZombies.Add(zombieImage);
			// Placing stops once zombieCount images are placed; if there are fewer children, all of
			// them are used.
			if (zombieCounter >= zombieCount) {
				// Skipping the step below keeps rowCount from growing after the last zombie;
				// exactly 6 zombies at 6 per row leaves rowCount at 1.
				continue;
			}
			if (zombiesInRow >= zombiesPerRow) {
				// After zombiesPerRow placements, x returns to 0 and y drops by one spacing.
				zombiesInRow = 0;
				zombiePosition.x = 0f;
				rowCount++;
				zombiePosition.y -= zombieSpacing.y;
			} else {
				zombiePosition.x += zombieSpacing.x;
			}
		}
		
		slideOffset -= (rowCount * zombieSpacing.y);
		
		// This is the number actually placed, which is below zombieCount when there are fewer
		// children.
		liveZombieCount = activeZombies.Count;
		
	}
	
	public void killZombiesWithSound(string soundKey, int count) {
		
		if (soundFX == null) {
			// Found by name once and cached; killZombies sends the sound request to it.
			soundFX = GameObject.Find("SoundFX");
		}
		
		if (isKong) {
			// Special groups ignore the sound key and the count.
			killSpecial(kongZombieParent);
			return;
		} else if (isYurr) {
			killSpecial(yurrZombieParent);
			return;
		}
		
		// Kills count zombies, one every killDelay seconds.
		StartCoroutine(killZombies(soundKey, count));
	}
	
	private void killSpecial(GameObject killParent) {
		foreach (Transform zombieTransform in killParent.transform) {
			BBZombatZombieImage zombieImage = zombieTransform.gameObject.GetComponent<BBZombatZombieImage>();
			
			if (zombieImage == null) {
				continue;
			}
			
			zombieTransform.gameObject.SetActive(true);
			zombieImage.killZombie();
		}
		// Special kills notify at once, with no delay or sound.
		if (notificationDelegate != null) {
			notificationDelegate.SendMessage(notificationMessage,SendMessageOptions.DontRequireReceiver);
		}
	} 
	
	private IEnumerator killZombies(string soundKey, int count) {
		while (count > 0) {
			Debug.Log("kill zombie! " + liveZombieCount);
			soundFX.SendMessage("playSoundWithKey",soundKey,SendMessageOptions.DontRequireReceiver);
			// Kills from the end: with 8 live and a count of 3, indices 7, 6 and 5 die and 5
			// remain.
			activeZombies[liveZombieCount -1].killZombie();
			liveZombieCount--;
			count--;
			yield return new WaitForSeconds(killDelay);
		}
		// The wait follows each kill, so the notification arrives killDelay after the last one.
		if (notificationDelegate != null) {
			notificationDelegate.SendMessage(notificationMessage,SendMessageOptions.DontRequireReceiver);
		}
	}
}
