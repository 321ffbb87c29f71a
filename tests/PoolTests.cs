/*
 * Exercises the GameObject pools that PoolManager creates by name. Get hands out an object,
 * cloning the prefab when none is idle, and Remove takes it back; ActivatedCount and
 * NotActiveCount track taken and idle objects. The tests cover a pool made from Lua, the maximum
 * size past which returned objects are destroyed, the Clear variants, deferred against immediate
 * resizing, and clearing by idle time. Destroyed objects are checked only after World.Frames has
 * run a frame.
 */
using System;
using System.Linq;
using System.Threading;
using BrilaRex;
using LuaInterface;
using UnityEngine;
using Xunit;

public class PoolTests
{
    static GameObject Prefab()
    {
        // The prefab's name is why each clone is named coin(Clone).
        GameObject prefab = new GameObject("coin");
        prefab.AddComponent<RectTransform>();
        return prefab;
    }

    static int[] Counts(IPool pool)
    {
        return new[] { pool.ActivatedCount, pool.NotActiveCount };
    }

    [Fact]
    public void LuaCreatesAPoolTakesObjectsAndReadsTheCounts()
    {
        LuaWorld.Start();
        object[] r = Util.CallMethod("Probe", "Pool", Prefab());
        IGameObjectPool pool = (IGameObjectPool)r[0];
        // Probe.Pool returns the pool, a table of three taken objects and four numbers, converted
        // to int so they compare with the int array.
        Assert.Equal(new[] { 0, 2, 3, 0 }, new[] { r[2], r[3], r[4], r[5] }.Select(Convert.ToInt32));
        LuaTable taken = (LuaTable)r[1];
        for (int i = 1; i <= 3; i++)
        {
            GameObject go = (GameObject)taken[i];
            Assert.True(go.activeSelf);
            Assert.Equal("coin(Clone)", go.name);
            pool.Remove(go);
        }
        Assert.Equal(new object[] { 0L, 3L }, Util.CallMethod("Probe", "Counts", pool).Select(v => (object)Convert.ToInt64(v)));
        Assert.Same(pool, ((PoolManager)PoolManager.GetInstance()).GetGameObjectPool("coins"));
        Assert.Equal(new[] { 0, 2 }, Util.CallMethod("Probe", "ClearKeepInit", pool, false).Select(Convert.ToInt32));
    }

    [Fact]
    public void ObjectsGivenBackPastMaxSizeAreDestroyed()
    {
        World.Reset();
        IGameObjectPool pool = ((PoolManager)PoolManager.GetInstance()).CreateGameObjectPool("p", Prefab(), 1, 2);
        // Init 1, max 2: three Gets leave 3 taken and 0 idle. Giving all three back fills the idle
        // list to 2, so the third is destroyed, which shows after a frame. The next Get returns
        // the last object kept, taken[1].
        GameObject[] taken = { pool.Get(), pool.Get(), pool.Get() };
        Assert.Equal(new[] { 3, 0 }, Counts(pool));
        foreach (GameObject go in taken) pool.Remove(go);
        World.Frames(1);
        Assert.Equal(new[] { 0, 2 }, Counts(pool));
        Assert.False(taken[0].activeSelf);
        Assert.True(taken[2] == null);
        Assert.Same(taken[1], pool.Get());
    }

    [Fact]
    public void EachClearKeepsWhatItsNameSays()
    {
        World.Reset();
        PoolManager manager = (PoolManager)PoolManager.GetInstance();
        IGameObjectPool pool = manager.CreateGameObjectPool("p", Prefab(), 2, 5);
        GameObject active = pool.Get();
        pool.Get();
        GameObject c = pool.Get(), d = pool.Get();
        pool.Remove(c);
        pool.Remove(d);
        Assert.Equal(new[] { 2, 2 }, Counts(pool));

        // ClearKeepActive drops the 2 idle objects, leaving (2, 0). After the refill,
        // ClearKeepInit(true) keeps both taken objects and 2 idle. With no argument the taken ones
        // are destroyed too, leaving the 2 idle.
        pool.ClearKeepActive();
        Assert.Equal(new[] { 2, 0 }, Counts(pool));
        pool.ResizeImmediate(2, 5);
        pool.ClearKeepInit(true);
        Assert.Equal(new[] { 2, 2 }, Counts(pool));
        pool.ClearKeepInit();
        World.Frames(1);
        Assert.Equal(new[] { 0, 2 }, Counts(pool));
        Assert.True(active == null);

        IGameObjectPool spared = manager.CreateGameObjectPool("spared", Prefab(), 1, 5);
        // Clears every pool but the one named.
        manager.ClearAll("spared");
        Assert.Equal(new[] { 0, 0 }, Counts(pool));
        Assert.Equal(new[] { 0, 1 }, Counts(spared));
        manager.ClearAll();
        Assert.Equal(new[] { 0, 0 }, Counts(spared));
    }

    [Fact]
    public void ResizeWaitsForObjectsToComeAndGoWhileResizeImmediateActsAtOnce()
    {
        World.Reset();
        IGameObjectPool pool = ((PoolManager)PoolManager.GetInstance()).CreateGameObjectPool("p", Prefab(), 3, 5);
        // Resize drops no idle object at once, so 3 stay. They are trimmed as objects come back:
        // after two are taken and returned, 1 remains.
        pool.Resize(1, 1);
        Assert.Equal(new[] { 0, 3 }, Counts(pool));
        GameObject a = pool.Get(), b = pool.Get();
        pool.Remove(a);
        pool.Remove(b);
        Assert.Equal(new[] { 0, 1 }, Counts(pool));

        pool.ResizeImmediate(4, 6);
        Assert.Equal(new[] { 0, 4 }, Counts(pool));
        pool.ResizeImmediate(0, 2);
        Assert.Equal(new[] { 0, 2 }, Counts(pool));
    }

    [Fact]
    public void OvertimeClearingDropsObjectsUnusedTooLong()
    {
        World.Reset();
        IGameObjectPool pool = ((PoolManager)PoolManager.GetInstance()).CreateGameObjectPool("p", Prefab(), 1, 5);
        GameObject[] taken = { pool.Get(), pool.Get(), pool.Get() };
        pool.Remove(taken[0]);
        pool.Remove(taken[1]);
        Thread.Sleep(1100);
        pool.Remove(taken[2]);
        // Only the two returned over a second ago go, since the third is fresh. After another wait
        // the default call still leaves that last object, while false removes it.
        pool.ClearKeepOvertime(1, false);
        Assert.Equal(new[] { 0, 1 }, Counts(pool));
        Thread.Sleep(1100);
        pool.ClearKeepOvertime(1);
        Assert.Equal(new[] { 0, 1 }, Counts(pool));
        pool.ClearKeepOvertime(1, false);
        Assert.Equal(new[] { 0, 0 }, Counts(pool));
    }
}
