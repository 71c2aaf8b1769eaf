using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class AchievementController : MonoBehaviour {

// Class to store the achievements on
	[System.Serializable]
	public class Achievement {
		public string id; // The achievement id to store on this device
		public string gpgId; // The google play google id
		public string gameCenterId; // The game center achievement id
		public string SteamID;

		public Achievement() {

		}

		public bool HasEarned() {
			return PlayerPrefs.HasKey(id);
		}

/// Earn the specified id if it mactches out id or our Steam ID
		public bool Earn(string id) {
			// Matches either the local id or the SteamID; the PlayerPrefs key written is the id
			// passed in, which may be the SteamID.
			if (this.id == id || this.SteamID == id) {
				PlayerPrefs.SetInt(id, 1);
				return true;
			}
			return false;
		}
	}

// Store the singleton instance
 	private static AchievementController sharedInstance = null;

// Check and auth the user at the start
	void Start () {
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration
			.Builder()
			.RequestIdToken()
			.Build();
		// The configuration must be set before Activate so the platform is built with it.
		PlayGamesPlatform.InitializeInstance (config);

		PlayGamesPlatform.Activate();
		// True asks for a silent sign-in, and SilentAuthResult ignores the outcome.
		PlayGamesPlatform.Instance.Authenticate(SilentAuthResult, true);
	}

// Attempt a silet sign-in to Google Play Games
	void SilentAuthResult (bool result) {
		
	}

	void AuthResult (bool result) {
	}

	public void Authenticate () {
		PlayGamesPlatform.Instance.Authenticate(AuthResult);
	}

/// Turn the singleton into the actual class
	public static AchievementController instance {
		get {
			if (sharedInstance == null) {
				sharedInstance = FindObjectOfType(typeof(AchievementController)) as AchievementController;
				
				if(sharedInstance == null) {
					Debug.Log("Could not locate a BBAchievementController object. You have to have exactly one BBAchievementController in the scene.");
					return null;
				}
		    }

		    return sharedInstance;
		}
	}

/// Handle the pickup and see of it is cover by our achievements
	public void DidPickup(BBInventoryItem pickupItem) {
		// Without book data there is no achievement list, so the pickup is ignored.
		if (BBGameController.instance.book.bookData == null) {
			return;
		}

		foreach (Achievement achievement in BBGameController.instance.book.bookData.Achievements) {
			if (achievement.Earn(pickupItem.gameID)) {
				Debug.Log ("Earned: " + pickupItem.gameID);
				CompleteAchievement(achievement);
				// Stops at the first match, so one pickup unlocks at most one achievement.
				return;
			}
		}
	}

/// Actually unlock the achievement
	void CompleteAchievement(Achievement achievement) {
		// When not signed in, only the local PlayerPrefs flag is kept.
		if (PlayGamesPlatform.Instance.IsAuthenticated()) {
			PlayGamesPlatform.Instance.UnlockAchievement(achievement.gpgId, null);
		}
	}

	public void ShowNativeAchievements () {
		PlayGamesPlatform.Instance.ShowAchievementsUI();
	}

}
