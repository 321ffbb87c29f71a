using UnityEngine;

namespace BrilaRex
{
    /// <summary>
    /// Base of the game's Lua-bound behaviours.
    /// </summary>
    public class BaseBehaviour : MonoBehaviour
    {
        protected void OnDestroy()
        {
        }
    }
}
