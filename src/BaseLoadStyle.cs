/*
 * Keeps a loading component alive across scene changes and hands each subclass's Progress callback
 * to the scene manager's LoadScene.
 */
using System;
using UnityEngine;
using BrilaRex;

public abstract class BaseLoadStyle : MonoBehaviour
{

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        gameObject.SetActive(true);
    }

    public void loadScene(string sceneName)
    {
        LuaHelper.GetSceneManager().LoadScene(sceneName, Progress);
    }

    public abstract void Progress(AsyncOperation loadSceneAsync);

}
