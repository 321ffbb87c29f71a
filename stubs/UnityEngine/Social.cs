// Stands in for Unity's Social API: only the local user of the active social platform, which
// PlayGamesPlatform.Activate sets.
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        internal static ILocalUser s_LocalUser;

        public static ILocalUser localUser
        {
            get { return s_LocalUser; }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
    }
}
