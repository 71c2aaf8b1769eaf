// Stand-in for Unity's Application (UnityEngine), for running the scripts outside the engine.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
        WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Hugarian = 18, Icelandic = 19, Indonesian = 20, Japanese = 21, Korean = 22,
        Latvian = 23, Lithuanian = 24, Norwegian = 25, Polish = 26, Portuguese = 27, Romanian = 28, Russian = 29,
        SerboCroatian = 30, Slovak = 31, Slovenian = 32, Spanish = 33, Swedish = 34, Thai = 35, Turkish = 36,
        Ukrainian = 37, Vietnamese = 38, ChineseSimplified = 39, ChineseTraditional = 40, Unknown = 42
    }

    public static class Application
    {
        static string root;

        public static string dataPath
        {
            // Resolves to src under the folder Root finds, not to Unity's player data folder.
            get { return Path.Combine(Root(), "src"); }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(dataPath, "StreamingAssets"); }
        }

        public static string persistentDataPath
        {
            get { return Host.PersistentDataPath; }
        }

        public static RuntimePlatform platform
        {
            get { return Host.Platform; }
        }

        /// <summary>
        /// These are fixed values: the stub always reports a player in play mode, whereas Unity
        /// reports the actual editor and play state.
        /// </summary>
        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isMobilePlatform
        {
            get { return Host.Platform == RuntimePlatform.Android || Host.Platform == RuntimePlatform.IPhonePlayer; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return Host.Language; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static string loadedLevelName
        {
            get { return SceneManager.GetActiveScene().name; }
        }

        public static void LoadLevel(int index)
        {
            SceneManager.LoadScene(index);
        }

        public static void LoadLevel(string name)
        {
            SceneManager.LoadScene(name);
        }

        public static AsyncOperation LoadLevelAsync(int index)
        {
            return SceneManager.LoadSceneAsync(index);
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            return SceneManager.LoadSceneAsync(levelName);
        }

        /// <summary>
        /// Only records the URL in Host.OpenedUrls, where Unity opens it; Quit likewise only sets
        /// Host.QuitRequested instead of closing the player.
        /// </summary>
        public static void OpenURL(string url)
        {
            Host.OpenedUrls.Add(url);
        }

        public static void Quit()
        {
            Host.QuitRequested = true;
        }

        static string Root()
        {
            if (root != null)
                return root;
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "src", "Game.csproj")))
                    return root = dir.FullName;
            return root = Directory.GetCurrentDirectory();
        }
    }
}
