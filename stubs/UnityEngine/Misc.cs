// Stand-in for the Unity engine (not the engine): resources, logging, quitting, sprites and 3D text.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public static class Resources
    {
        /// <summary>
        /// Reads Resources/path.* beside the running program; null when there is none.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            // Only text assets load here: any other T gets null from the cast, where Unity loads
            // an asset of that type.
            return file == null ? null : new TextAsset(File.ReadAllText(file)) as T;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit()
        {
            // Only raises quitting here and leaves the process running, while Unity's Quit closes
            // the player.
            quitting?.Invoke();
        }

        internal static void Reset()
        {
            quitting = null;
        }
    }

    public class Sprite : Object
    {
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
    }
}
