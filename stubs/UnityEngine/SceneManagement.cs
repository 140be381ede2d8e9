// Stand-in for the Unity engine: SceneManagement, Rendering, Serialization, Assertions. Plain implementations that let the game's scripts run here.
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine.Rendering
{
    public enum AmbientMode
    {
        Skybox = 0, Trilight = 1, Flat = 3, Custom = 4
    }
    public enum DefaultReflectionMode
    {
        Skybox, Custom
    }
}
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string n;
        public string name => n;
        public static bool operator ==(Scene a, Scene b) => a.n == b.n;
        public static bool operator !=(Scene a, Scene b) => a.n != b.n;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => (n ?? "").GetHashCode();
    }
    public enum LoadSceneMode
    {
        Single, Additive
    }
    // Scenes are built by the host: it registers, by name, what each scene holds. Loading happens at the end of the frame,
    // destroying all but DontDestroyOnLoad objects first.
    public class SceneManager
    {
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static Scene active;
        public static void HostRegister(string name, Action build) => scenes.Add((name, build));
        public static Scene GetActiveScene() => active;
        public static void LoadScene(string n) => LoadScene(scenes.FindIndex(s => s.name == n));
        public static void LoadScene(int i)
        {
            if (i < 0 || i >= scenes.Count)
            {
                Debug.LogError("Scene " + i + " couldn't be loaded because it has not been added to the build settings");
                return;
            }
            EngineHost.endOfFrame += () => HostLoadNow(i);
        }
        // Builds scene i at once (the host's first scene, or a load requested during the frame).
        public static void HostLoadNow(int i)
        {
            EngineHost.ClearScene();
            active = new Scene { n = scenes[i].name };
            scenes[i].build();
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
    }
}
namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string s)
        {
        }
    }
}
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
