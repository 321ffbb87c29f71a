using System.IO;
using BrilaRex;
using DOW;
using LuaInterface;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AssetTests
{
    /// <summary>
    /// Lua and the resource manager started on a new data folder holding the test's bundles.
    /// </summary>
    static ResourceManager Start()
    {
        LuaWorld.Start();
        AppFacade.Instance.AddManager<ResourceManager>("ResourceManager");
        // The ui subfolder has to exist before the two bundles inside it are written.
        Directory.CreateDirectory(Util.DataPath + "ui");
        // As the first test's assertion shows, %20 in a property value reads as a space, giving
        // the title Hello there.
        File.WriteAllText(Util.DataPath + "ui/panel", "asset GameObject Panel\n  UnityEngine.UI.Image\n  child Title\n    UnityEngine.UI.Text text=Hello%20there\n");
        File.WriteAllText(Util.DataPath + "ui/cells", "asset GameObject Cell\n  BrilaRex.ScrollViewHandlerItem\n");
        // The click clip lasts 0.2 seconds, so a played effect stops within the frames the sound
        // test runs.
        File.WriteAllText(Util.DataPath + "AudioClips", "asset AudioClip click length=0.2\nasset AudioClip m_town length=60\n");
        return AppFacade.Instance.GetManager<ResourceManager>("ResourceManager");
    }

    [Fact]
    public void PrefabLoaderClonesUnderItselfWithTheParentsOrderAndUnloadsItsBundleWhenDestroyed()
    {
        ResourceManager resources = Start();
        GameObject window = new GameObject("Window");
        window.AddComponent<UIDepth>().order = 10;
        GameObject holder = new GameObject("Holder");
        holder.transform.SetParent(window.transform, false);
        PrefabLoader loader = holder.AddComponent<PrefabLoader>();
        loader.BundlePath = "ui/panel";
        loader.AssetName = "Panel";
        loader.UIOrderOffset = 2;

        // The loader clones asynchronously, so frames run until the clone appears under the
        // holder.
        Assert.True(World.RunUntil(() => holder.transform.childCount == 1));
        GameObject panel = holder.transform.GetChild(0).gameObject;
        Assert.True(panel.activeInHierarchy);
        Assert.Equal("Hello there", panel.GetComponentInChildren<Text>().text);
        // The clone's order is the window's order plus the loader's offset: 10 + 2 = 12.
        Assert.Equal(12, panel.GetComponent<UIDepth>().order);
        // The test holds the prefab as a requester of its own.
        Object prefab = resources.GetAsset("ui/panel", "Panel", typeof(GameObject), this);
        Assert.Null(GameObject.Find("Panel"));

        Object.Destroy(holder);
        World.Frames(1);
        // A different object means destroying the loader unloaded the bundle despite the test's
        // own request, and this call loaded it again.
        Assert.NotSame(prefab, resources.GetAsset("ui/panel", "Panel", typeof(GameObject), this));
    }

    [Fact]
    public void ABundleADestroyedPrefabLoaderLetGoIsUnloadedWhenItsNextRequesterReturnsIt()
    {
        ResourceManager resources = Start();
        GameObject holder = new GameObject("Holder");
        PrefabLoader loader = holder.AddComponent<PrefabLoader>();
        loader.BundlePath = "ui/panel";
        loader.AssetName = "Panel";
        Assert.True(World.RunUntil(() => holder.transform.childCount == 1));
        Object.Destroy(holder);
        World.Frames(1);

        GameObject other = new GameObject("Other");
        ELTools.ResourceManager.Instance.CloneAsset("ui/panel", "Panel", other);
        Object prefab = resources.GetAsset("ui/panel", "Panel", typeof(GameObject), other);
        ELTools.ResourceManager.Instance.ReturnAllByRequester(other, true, true);
        // A new object shows that returning the other requester's assets unloaded the bundle that
        // the destroyed loader had let go.
        Assert.NotSame(prefab, resources.GetAsset("ui/panel", "Panel", typeof(GameObject), this));
    }

    [Fact]
    public void SoundManagerPlaysBgmAndEffectsReusingFinishedSourcesAndKeepsTheMutes()
    {
        Start();
        AppFacade.Instance.AddManager<SoundManager>("SoundManager");
        SoundManager sound = AppFacade.Instance.GetManager<SoundManager>("SoundManager");
        // Registering the sound manager creates BGM_NODE, under which the background tracks get
        // their AudioSources.
        Transform bgm = GameObject.Find("BGM_NODE").transform;

        sound.PlayBGMFromRes("m_battle");
        AudioSource battle = bgm.GetChild(0).GetComponent<AudioSource>();
        Assert.Equal("m_battle", battle.name);
        Assert.True(battle.isPlaying && battle.loop);
        sound.PlayBGMFromRes("m_battle");
        World.Frames(1);
        // Asking for the playing track again keeps the single source rather than adding another.
        Assert.Same(battle, Assert.Single(bgm.GetComponentsInChildren<AudioSource>()));
        sound.PlayBGM("m_town");
        World.Frames(1);
        // Another track replaces the old source, leaving one named after the new track.
        Assert.Equal("m_town", Assert.Single(bgm.GetComponentsInChildren<AudioSource>()).name);

        sound.PlayEffect("click");
        AudioSource first = sound.m_audios[0];
        sound.PlayEffect("click");
        // A second effect while the first still plays gets a source of its own.
        Assert.Equal(2, sound.m_audios.Count);
        Assert.True(first.isPlaying && sound.m_audios[1].isPlaying);
        Assert.Same(first.clip, sound.m_audios[1].clip);
        Assert.True(World.RunUntil(() => !first.isPlaying));
        sound.PlayEffect("click");
        // Once the first source has stopped, the next effect reuses it instead of adding a third.
        Assert.Equal(2, sound.m_audios.Count);
        Assert.True(first.isPlaying);

        sound.BgmMute = true;
        sound.EffectMute = true;
        Assert.True(bgm.GetComponentInChildren<AudioSource>().mute && first.mute);
        Object.Destroy(sound);
        World.Frames(1);
        AppFacade.Instance.AddManager<SoundManager>("SoundManager");
        sound = AppFacade.Instance.GetManager<SoundManager>("SoundManager");
        // The mutes set before the manager was destroyed hold in the one created after it.
        Assert.True(sound.BgmMute && sound.EffectMute);
    }

    [Fact]
    public void AScrollViewFromLuaPlacesAndRecyclesCellsAndTellsLuaAsItScrolls()
    {
        Start();
        GameObject view = new GameObject("List");
        view.AddComponent<RectTransform>().sizeDelta = new Vector2(100, 300);
        ScrollViewHandler handler = view.AddComponent<ScrollViewHandler>();
        ScrollRect scrollRect = view.GetComponent<ScrollRect>();
        scrollRect.horizontal = false;
        GameObject content = new GameObject("Content");
        content.transform.SetParent(view.transform, false);
        scrollRect.content = content.AddComponent<RectTransform>();

        Util.CallMethod("Probe", "ScrollView", handler);
        // TakeCells reports, by index, the cells shown (+) and taken away (-) since it was last
        // called.
        Assert.Equal("+0 +1 +2 +3", Util.CallMethod("Probe", "TakeCells")[0]);
        GameObject first = handler.GetItemByIndex(0);
        Assert.Same(content.transform, first.transform.parent);

        scrollRect.content.anchoredPosition = new Vector2(0, 150);
        // The test raises onValueChanged itself after moving the content, as a drag would.
        scrollRect.onValueChanged.Invoke(new Vector2(0, 0.5f));
        Assert.Equal("-0 +4", Util.CallMethod("Probe", "TakeCells")[0]);
        Assert.Null(handler.GetItemByIndex(0));
        Assert.Same(first, handler.GetItemByIndex(4));
        // The object that held cell 0 now holds cell 4, placed at y -400.
        Assert.Equal(-400f, first.transform.localPosition.y);

        GameObject eighth = (GameObject)Util.CallMethod("Probe", "ScrollTo", handler, 8)[0];
        Assert.Equal("-1 -2 -3 -4 +7 +8 +9", Util.CallMethod("Probe", "TakeCells")[0]);
        Assert.Equal("8", eighth.name);
        // ScrollTo hands back the object for cell 8 and moves the content to y 700.
        Assert.Equal(700f, scrollRect.content.anchoredPosition.y);
    }

    [Fact]
    public void ADestroyedLuaBehaviourReturnsItsAssetsAndClones()
    {
        ResourceManager resources = Start();
        GameObject page = new GameObject("Page");
        page.AddComponent<LuaBehaviour>().BindLuaClass((LuaTable)Util.CallMethod("Probe", "MakeTable")[0], "Page");
        GameObject clone = ELTools.ResourceManager.Instance.CloneAsset("ui/panel", "Panel", page);
        Object prefab = resources.GetAsset("ui/panel", "Panel", typeof(GameObject), "another requester");
        Object clip = resources.GetAsset("AudioClips", "click", typeof(AudioClip), page);
        // CloneAsset hands the clone back inactive.
        Assert.False(clone.activeSelf);

        Object.Destroy(page);
        World.Frames(1);
        // The clone went with the page that requested it; == null is Unity's test for a destroyed
        // object.
        Assert.True(clone == null);
        // Another requester still holds the panel bundle, so the same prefab comes back.
        Assert.Same(prefab, resources.GetAsset("ui/panel", "Panel", typeof(GameObject), this));
        // The page was the only requester of the AudioClips bundle, so it was unloaded and the
        // clip is loaded anew.
        Assert.NotSame(clip, resources.GetAsset("AudioClips", "click", typeof(AudioClip), this));
    }
}
