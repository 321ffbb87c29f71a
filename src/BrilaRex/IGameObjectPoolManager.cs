/*
 * Creates named GameObject pools from a base prefab, with defaults of 3 initial and 10 maximum
 * objects, and fetches pools by name.
 */
using UnityEngine;
namespace BrilaRex
{
    public interface IGameObjectPoolManager
    {
        IGameObjectPool CreateGameObjectPool(string poolName, GameObject basePrefab, int initSize = 3, int maxSize = 10);
        IGameObjectPool GetGameObjectPool(string poolName);
    }
}
