// Host-side API of the UnityEngine stand-in (engine not available here): what the Unity player itself would
// do - load the scene, run frames, pass on keys, pause/focus and screen/network changes. Used by the example
// and the tests only.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Host
    {
        static bool initialized;

        // Raised by Reset so library stand-ins can clear their static state.
        public static event Action OnReset;
        public static bool QuitRequested { get; internal set; }

        // A fresh start of the app: everything destroyed, saved prefs written, all engine state back to defaults.
        public static void Reset(string persistentDataPath)
        {
            Engine.Reset();
            PlayerPrefs.Save();
            PlayerPrefs.Unload();
            Application.persistentDataPath = persistentDataPath;
            Directory.CreateDirectory(persistentDataPath);
            Application.reachable = true;
            Application.platform = RuntimePlatform.Android;
            Screen.Set(1080, 1920, null);
            Input.Reset();
            Time.Reset();
            RemoteSettings.Reset();
            Debug.unityLogger.logEnabled = true;
            QuitRequested = false;
            initialized = false;
            OnReset?.Invoke();
        }

        // Activates a scene root that was built inactive; objects destroyed while loading go before the first frame,
        // and [RuntimeInitializeOnLoadMethod]s run after the first load.
        public static void LoadScene(GameObject root)
        {
            Time.levelStart = Time.now;
            root.SetActive(true);
            Engine.DestroyPending();
            if (initialized) return;
            initialized = true;
            Engine.RunInitializeOnLoadMethods();
        }

        public static void Frame() => Engine.Frame();

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Engine.Frame();
        }

        // Input is handled inside a frame: what it destroyed is gone at that frame's end, before the next frame.
        public static void EndInput() => Engine.DestroyPending();

        public static void PressKey(KeyCode key) => Input.Set(key, true);
        public static void ReleaseKey(KeyCode key) => Input.Set(key, false);

        // Going to the background loses focus first; coming back resumes first, then regains focus.
        public static void Pause(bool paused)
        {
            if (paused) Focus(false);
            Engine.Broadcast("OnApplicationPause", paused);
            if (!paused) Focus(true);
        }

        public static void Focus(bool focused) => Engine.Broadcast("OnApplicationFocus", focused);

        // The safe area is the whole screen unless given.
        public static void SetScreen(int width, int height, Rect? safeArea = null) => Screen.Set(width, height, safeArea);

        public static void SetReachable(bool reachable) => Application.reachable = reachable;
    }
}
