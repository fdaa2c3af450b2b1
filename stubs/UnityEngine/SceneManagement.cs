// Stand-in for the Unity engine's UnityEngine.SceneManagement: scenes are set-ups that the host
// registers by name; a load takes effect at the end of the frame. Not Unity itself.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement {

    public struct Scene {
        public string name { get; }
        public Scene(string name) { this.name = name; }
    }

    public static class SceneManager {
        internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pending;
        internal static Scene active = new Scene("");

        /// <summary>The host's set-up that builds the scene of that name.</summary>
        public static void Register(string name, Action build) { scenes[name] = build; }
        public static Scene GetActiveScene() { return active; }
        public static void LoadScene(string name) { pending = name; }
    }
}
