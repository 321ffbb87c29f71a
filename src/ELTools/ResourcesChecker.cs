using System;
using UnityEngine;

namespace ELTools
{
    public enum ResCheckType
    {
        VERIFY,
        CHECKUPDATE,
        DOWNLOAD
    }

    public enum ResCheckRst
    {
        SUCCESS,
        FAILED,
        LOW_VERSION
    }

    public class ResourcesChecker : MonoBehaviour
    {
        public static bool agreeDownLoad = false;

        public static ResourcesChecker CreateInstance(GameObject host)
        {
            return host.AddComponent<ResourcesChecker>();
        }

        public void CheckResources(Action<ResCheckRst> onFinish, Action<ResCheckType, string, int, int> onProgress, Action<long, string> onNeedUpdate)
        {
        }
    }
}
