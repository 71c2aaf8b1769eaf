using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Tin;

/// <summary>
/// Loads one scene at a time through SceneManager behind the loading panel, then runs the caller's
/// routine; CurrentScene is the build index of the scene last loaded.
/// </summary>
public class SceneLoader : MonoBehaviour
{
    public TweeningPanel LoadingPanel;

    public static int CurrentScene { get; private set; }

    static Coroutine loading;

    public static bool IsRunning() {
        return loading != null;
    }

    void Awake() {
        CurrentScene = SceneManager.GetActiveScene().buildIndex;
    }

    public bool StartAsyncLoad(int scene, IEnumerator onLoaded = null, bool showLoading = true) {
        return StartLoad(() => SceneManager.LoadSceneAsync(scene), onLoaded, showLoading);
    }

    public bool StartAsyncLoad(string scene) {
        return StartAsyncLoad(scene, null, true);
    }

    public bool StartAsyncLoad(string scene, IEnumerator onLoaded, bool showLoading = true) {
        return StartLoad(() => SceneManager.LoadSceneAsync(scene), onLoaded, showLoading);
    }

    bool StartLoad(Func<AsyncOperation> load, IEnumerator onLoaded, bool showLoading) {
        // One load at a time; a second request while loading is refused.
        if (IsRunning()) return false;
        loading = StartCoroutine(LoadRoutine(load, onLoaded, showLoading));
        return true;
    }

    IEnumerator LoadRoutine(Func<AsyncOperation> load, IEnumerator onLoaded, bool showLoading) {
        if (showLoading && LoadingPanel) LoadingPanel.visible = true;
        while (LoadingPanel && LoadingPanel._animating) yield return null;

        AsyncOperation op = load();
        while (op != null && !op.isDone) yield return null;

        CurrentScene = SceneManager.GetActiveScene().buildIndex;
        // Objects of the new scene run Start on the next frame.
        yield return null;

        if (onLoaded != null) yield return StartCoroutine(onLoaded);

        if (LoadingPanel) LoadingPanel.visible = false;
        loading = null;
        Tin.Events.EventDispatcher.Post(Tin.Events.EventFlag.Global.SceneChange);
    }
}
