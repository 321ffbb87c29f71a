/*
 * Pool of Unity GameObjects where Get hands one out and Remove returns it.
 */
using UnityEngine;
namespace BrilaRex
{
    public interface IGameObjectPool : IPool
    {
        GameObject Get ();

        void Remove (GameObject obj);
    }
}
