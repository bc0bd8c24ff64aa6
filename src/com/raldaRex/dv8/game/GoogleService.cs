/*
 * Wraps Google Play Games services through the Prime31 PlayGameServices API and GPGManager events.
 * The constructor subscribes to the license, sign-in success and sign-in failure events. Init
 * tries a silent sign-in only if the attemptGoogleAuth flag is stored as 1, which OnSessionOpened
 * sets and Logout clears. A successful sign-in sets the local logged-in state and caches
 * achievement metadata by id, which IncrementAchievement consults to skip finished achievements.
 */
namespace com.raldaRex.dv8.game
{
    using System.Collections.Generic;
    using Prime31;
    using UnityEngine;

	public class GoogleService : BaseService
	{
		// Private variables //
		private bool							isLoggedIn;

		public Dictionary<string, GPGAchievementMetadata>	achievementData;

		public GoogleService() : base()
		{
			GPGManager.licenseCheckFailedEvent += OnLicenseCheckFailed;
			GPGManager.authenticationSucceededEvent += OnSessionOpened;
			GPGManager.authenticationFailedEvent += OnSessionFailed;
		}

		public override bool IsActive()
		{
			return true;
		}

		public void Init()
		{
			if (PlayerPrefs.GetInt("attemptGoogleAuth", 0) == 1)
			{
				PlayGameServices.attemptSilentAuthentication();
			}
		}

		public void Login()
		{
			PlayGameServices.authenticate ();
		}

		public void ShowLeaderboard()
		{
			// The show methods test the local isLoggedIn flag; when it is false they start
			// interactive sign-in and return without showing anything, so the caller has to ask
			// again after sign-in.
			if (IsLoggedIn() == false)
			{
				Login();
				return;
			}

			PlayGameServices.showLeaderboards();
		}

		public void UpdateTotalScore(long newScore)
		{
			string leaderboardId = GameManager.SetupData.googleLeaderboardTotalScore;
			if (string.IsNullOrEmpty(leaderboardId))
			{
				return;
			}
			PlayGameServices.submitScore(leaderboardId, newScore, string.Empty);
		}

		public void ShowAchievements()
		{
			if (IsLoggedIn() == false)
			{
				Login();
				return;
			}

			PlayGameServices.showAchievements();
		}

		public void Logout()
		{
			PlayGameServices.signOut();
			this.isLoggedIn = false;

			// dont automatically try to log back in
			PlayerPrefs.SetInt("attemptGoogleAuth", 0);
			PlayerPrefs.Save();
		}

		public bool IsLoggedIn()
		{
			return this.isLoggedIn;
		}

		public bool IsAchievementComplete(string achievementId)
		{
			if (achievementData != null && achievementData.ContainsKey(achievementId))
			{
				var achievement = achievementData[achievementId];
				// An achievement counts as complete when its completed steps reach its step count,
				// e.g. 5 of 5; an id missing from the cache, or no cache before sign-in, counts as
				// incomplete.
				if (achievement.completedSteps >= achievement.numberOfSteps)
				{
					return true;
				}
			}
			return false;
		}

		public void IncrementAchievement(string achievementId, int amount)
		{
			if (string.IsNullOrEmpty(achievementId))
			{
				return;
			}
			// Unlike the show methods this asks the library for its own sign-in state; the
			// completion check uses metadata cached at sign-in, which increments made here do not
			// update.
			if (PlayGameServices.isSignedIn() == true && this.IsAchievementComplete(achievementId) == false)
			{
				PlayGameServices.incrementAchievement(achievementId, amount);
			}
		}

        public void UnlockAchievement(string achievementId)
        {
            if (PlayGameServices.isSignedIn())
            {
                PlayGameServices.unlockAchievement(achievementId, true);
            }
        }

		private void OnSessionOpened(string userId)
		{
			DBG.Warning("GoogleService::OnSessionOpened", "A new Google session was opened with token: " + userId);

			// flag game to try to login automatically on next startup
			PlayerPrefs.SetInt("attemptGoogleAuth", 1);
			PlayerPrefs.Save();

			this.isLoggedIn = true;
			this.achievementData = new Dictionary<string, GPGAchievementMetadata>();
			var dataList = PlayGameServices.getAllAchievementMetadata();
			if (dataList != null)
			{
				foreach (var item in dataList)
				{
					achievementData[item.achievementId] = item;
				}
			}
		}

		private void OnLicenseCheckFailed()
		{
			Debug.LogError("GOOGLE PLAY SERVICES FAILED LICENSE CHECK");
		}

		private void OnSessionFailed(string obj)
		{
			Debug.LogError("OnSessionFailed: " + obj);
		}
	}
}
