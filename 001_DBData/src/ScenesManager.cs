/*
 * Loads scenes additively by their Scenes enum name and keeps currentScene up to date through the
 * sceneLoaded event. LoadScene stores the previous and next scenes, then runs a coroutine that
 * reports load progress and calls the loaded callback. With removePrevious, the coroutine
 * afterwards asks Unity to unload the other scenes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Spine.Unity;
using CielaSpike;
using DG.Tweening;

public class ScenesManager : MVCElement
{
    [SerializeField]
    public Scenes currentScene;
    public Scenes nextScene;
    public Scenes prevScene;
    public LoadingOverlay loadingOverlay;

    private Coroutine m_waitingUnload = null;

    void OnEnable()
    {
        SceneManager.sceneLoaded += StartScene;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= StartScene;
    }


    public void StartScene(Scene scene, LoadSceneMode m)
    {
        SetCurrentScene(scene.name);
    }

    private void SetCurrentScene(string sceneName)
    {
        currentScene = GetCurrentSceneEnum(sceneName);
    }

    public void MainMenuActions()
    {
    }

    public void GameplayActions()
    {
    }

    public void ResetScene()
    {
    }

    public void LoadScene(Scenes _nextScene, bool removePrevious, Action sceneLoaded = null, Action<float> percentageCB = null)
    {
        Debug.Log(nextScene);
        // prevScene takes the old current scene before nextScene is overwritten. The loading
        // coroutine reads nextScene to choose which scene to load.
        prevScene = currentScene;
        nextScene = _nextScene;

        if (removePrevious)
        {
            StartCoroutine(StartLoading(sceneLoaded, percentageCB));
        }
        else
        {
            StartCoroutine(StartLoadingWithoutRemoving(sceneLoaded, percentageCB));
        }
    }

    Scenes GetCurrentSceneEnum(string SceneName)
    {
        // Enum.Parse throws if a loaded scene's name is not a member of Scenes, so every scene
        // that loads needs a matching enum value.
        Scenes returnScene = (Scenes)System.Enum.Parse(typeof(Scenes), SceneName);
        return returnScene;
    }

    public void UnloadScene(Scenes sceneToUnload)
    {
        string _toUnloadScene = System.Enum.GetName(typeof(Scenes), sceneToUnload);
        AsyncOperation async = SceneManager.UnloadSceneAsync(_toUnloadScene);
    }

    public void RemoveLoading()
    {
        this.ExecuteDelayed(loadingOverlay.DismissFullScreenLoading, 0.5f);
    }

    IEnumerator StartLoading(Action sceneLoaded, Action<float> percentageCB = null)
    {
        yield return StartCoroutine(StartLoadingWithoutRemoving(sceneLoaded, percentageCB));

        // Unloads the scenes at indices 0 to sceneCount - 2 and leaves the last one in the list.
        // For example, with three scenes loaded, indices 0 and 1 are unloaded.
        for (int i = 0; i < SceneManager.sceneCount - 1; i++)
        {
            AsyncOperation asy = SceneManager.UnloadSceneAsync(SceneManager.GetSceneAt(i));
        }

        
    }

    IEnumerator StartLoadingWithoutRemoving(Action sceneLoaded, Action<float> percentageCB = null)
    {
        loadingOverlay.m_subLoadingText.Activate();

        string _nextScene = System.Enum.GetName(typeof(Scenes), nextScene);
        AsyncOperation async = SceneManager.LoadSceneAsync(_nextScene, LoadSceneMode.Additive);
        // Progress is reported each frame until the load finishes. The loaded callback runs only
        // after isDone becomes true.
        while (async.isDone == false)
        {
            if (percentageCB != null)
            {
                percentageCB(async.progress);
            }
            yield return null;
        }

        if (sceneLoaded != null)
        {
            sceneLoaded();
        }
        string _prevScene = System.Enum.GetName(typeof(Scenes), prevScene);

    }
}
