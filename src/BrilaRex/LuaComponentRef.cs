using UnityEngine;

namespace BrilaRex
{
    [AddComponentMenu("Lua/LuaComponentRef", 1)]
    public class LuaComponentRef: MonoBehaviour
    {
        /// <summary>
        /// Number of slots in obj, empty slots included.
        /// </summary>
        public int GetSize()
        {
            return obj.Length;
        }
        public GameObject[] obj;
        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
