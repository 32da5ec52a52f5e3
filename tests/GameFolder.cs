using System;
using System.IO;
using System.Linq;
using HomeShotExample;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HomeShot.Tests
{
    /// <summary>
    /// Each test's game: a new temporary folder as the current directory, the game's folders and
    /// a new scene, played by the example's host, with the console kept for reading.
    /// </summary>
    public abstract class GameFolder : IDisposable
    {
        protected static readonly Color32 Background = new Color32(51, 102, 153, 255);
        protected readonly Host host = new Host();
        private readonly string previousDirectory = Directory.GetCurrentDirectory();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "homeshot-" + Guid.NewGuid().ToString("N"));
        private readonly TextWriter previousOut = Console.Out;
        private readonly StringWriter console = new StringWriter();

        protected GameFolder()
        {
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
            Console.SetOut(console);
            host.CreateFolders();
            host.BuildScene();
        }

        public void Dispose()
        {
            Console.SetOut(previousOut);
            Directory.SetCurrentDirectory(previousDirectory);
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Starts the plugin after writing these [HomeShot] lines, as a player's edit, to the prefs.
        /// </summary>
        protected void Start(params string[] prefs)
        {
            File.WriteAllLines("UserData/modprefs.ini", new[] { "[HomeShot]" }.Concat(prefs));
            host.Start();
        }

        /// <summary>
        /// Runs one frame and returns what it printed.
        /// </summary>
        protected string Frame(string argument)
        {
            console.GetStringBuilder().Clear();
            host.RunFrame(argument);
            return console.ToString();
        }

        protected static string[] Files(string directory)
        {
            return Directory.GetFiles(directory);
        }

        protected static Texture2D Load(string path)
        {
            Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            texture.LoadImage(File.ReadAllBytes(path));
            return texture;
        }

        /// <summary>
        /// Writes an opaque red PNG of the given size, to stand as a player's watermark file.
        /// </summary>
        protected static void WriteRedPng(string path, int width, int height)
        {
            Texture2D texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
            texture.SetPixels32(Enumerable.Repeat(new Color32(255, 0, 0, 255), width * height).ToArray());
            File.WriteAllBytes(path, texture.EncodeToPNG());
        }
    }
}
