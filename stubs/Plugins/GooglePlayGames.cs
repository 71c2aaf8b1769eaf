// Stands in for the Google Play Games sign-in service: never signed in, so sign-in and reports answer false.
using System;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        internal bool IsRequestingIdToken { get; private set; }

        public class Builder
        {
            bool requestIdToken;

            public Builder RequestIdToken()
            {
                requestIdToken = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration { IsRequestingIdToken = requestIdToken };
            }
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;
        static PlayGamesClientConfiguration configuration;

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                    instance = new PlayGamesPlatform();
                return instance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            // The configuration is kept but never read here, while the real platform applies it to
            // its client.
            configuration = config;
        }

        public static PlayGamesPlatform Activate()
        {
            return Instance;
        }

        public void Authenticate(Action<bool> callback)
        {
            Authenticate(callback, false);
        }

        public void Authenticate(Action<bool> callback, bool silent)
        {
            if (callback != null)
                callback(false);
        }

        public bool IsAuthenticated()
        {
            return false;
        }

        public void UnlockAchievement(string achievementID, Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }

        /// <summary>
        /// Nothing is shown, while the real platform opens its achievements screen.
        /// </summary>
        public void ShowAchievementsUI()
        {
        }
    }
}
