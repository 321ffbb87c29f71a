// Stands in for the Google Play Games plugin's client configuration and its builder.
namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        internal bool requestEmail;
        internal bool requestIdToken;

        public class Builder
        {
            private bool m_RequestEmail;
            private bool m_RequestIdToken;

            /// <summary>
            /// Saved games and the server auth code request are ignored here; the plugin's builder
            /// keeps both in the configuration it builds.
            /// </summary>
            public Builder EnableSavedGames()
            {
                return this;
            }

            public Builder RequestEmail()
            {
                m_RequestEmail = true;
                return this;
            }

            public Builder RequestServerAuthCode(bool forceRefresh)
            {
                return this;
            }

            public Builder RequestIdToken()
            {
                m_RequestIdToken = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                PlayGamesClientConfiguration config = new PlayGamesClientConfiguration();
                config.requestEmail = m_RequestEmail;
                config.requestIdToken = m_RequestIdToken;
                return config;
            }
        }
    }
}
