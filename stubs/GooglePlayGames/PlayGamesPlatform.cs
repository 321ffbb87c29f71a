// Stands in for the Google Play Games plugin's platform and local user. There is no Google
// account here: sign-in fails unless a test has called PlayGamesPlatform.SetSignInResult.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        internal string m_IdToken;

        public string userName { get; internal set; }
        public string Email { get; internal set; }

        public string GetIdToken()
        {
            return m_IdToken;
        }
    }

    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform s_Instance;
        private static string s_UserName;
        private static string s_Email;
        private static string s_IdToken;

        private PlayGamesClientConfiguration m_Config;
        private PlayGamesLocalUser m_LocalUser = new PlayGamesLocalUser();

        private PlayGamesPlatform(PlayGamesClientConfiguration config)
        {
            m_Config = config;
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (s_Instance == null)
                    s_Instance = new PlayGamesPlatform(new PlayGamesClientConfiguration());
                return s_Instance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            s_Instance = new PlayGamesPlatform(configuration);
        }

        public static void Activate()
        {
            // The plugin makes itself Social.Active; this stub only hands over its local user.
            Social.s_LocalUser = Instance.m_LocalUser;
        }

        // Test entry: later sign-ins succeed as this account. A null userName makes them fail again.
        public static void SetSignInResult(string userName, string email, string idToken)
        {
            s_UserName = userName;
            s_Email = email;
            s_IdToken = idToken;
        }

        public void Authenticate(Action<bool> callback)
        {
            bool success = s_UserName != null;
            if (success)
            {
                m_LocalUser.userName = s_UserName;
                m_LocalUser.Email = m_Config.requestEmail ? s_Email : string.Empty;
                m_LocalUser.m_IdToken = m_Config.requestIdToken ? s_IdToken : null;
            }
            if (DebugLogEnabled)
                Debug.Log("PlayGamesPlatform: authentication " + (success ? "succeeded for " + s_UserName : "failed"));
            // The callback runs before Authenticate returns, whereas the plugin calls it later,
            // once sign-in ends.
            callback(success);
        }
    }
}
