using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HomeShot;
using UnityEngine;

namespace HomeShotExample
{
    /// <summary>
    /// Plays the plugin loader's and the engine's part for HomeShot in the current directory,
    /// taken as the game's folder: the game's folders and scene, the plugin's start, one frame per
    /// key combination or click:LABEL, and the quit.
    /// </summary>
    public class Host
    {
        private static readonly Dictionary<string, KeyCode> modifiers = new Dictionary<string, KeyCode>
        {
            { "Shift", KeyCode.LeftShift },
            { "Ctrl", KeyCode.LeftControl },
            { "Alt", KeyCode.LeftAlt }
        };

        public HomeShotPlugin Plugin { get; } = new HomeShotPlugin();

        public void Run(string[] arguments)
        {
            CreateFolders();
            BuildScene();
            Start();
            foreach (string argument in arguments)
            {
                RunFrame(argument);
            }
            Plugin.OnApplicationQuit();
        }

        public void CreateFolders()
        {
            Directory.CreateDirectory("UserData/cap");
            Directory.CreateDirectory("UserData/Chara/female");
            Directory.CreateDirectory("UserData/Chara/male");
        }

        /// <summary>
        /// Replaces whatever scene is loaded with the game's: a main camera, a UI camera that
        /// clears depth only, one Canvas, and the character editor with a female Human.
        /// </summary>
        public void BuildScene()
        {
            foreach (UnityEngine.Object leftOver in UnityEngine.Object.FindObjectsOfType<UnityEngine.Object>())
            {
                UnityEngine.Object.Destroy(leftOver);
            }
            GUI.matrix = Matrix4x4.identity;

            GameObject mainCamera = new GameObject("Main Camera");
            mainCamera.tag = "MainCamera";
            Camera camera = mainCamera.AddComponent<Camera>();
            camera.clearFlags = CameraClearFlags.SolidColor;
            camera.backgroundColor = new Color(0.2f, 0.4f, 0.6f, 1f);
            Camera uiCamera = new GameObject("UI Camera").AddComponent<Camera>();
            uiCamera.depth = 1;
            uiCamera.clearFlags = CameraClearFlags.Depth;
            new GameObject("Canvas").AddComponent<Canvas>();
            GameObject editor = new GameObject("CustomEdit");
            editor.AddComponent<Human>().sex = Character.SEX.FEMALE;
            editor.AddComponent<EditMode>();
        }

        public void Start()
        {
            Console.WriteLine("Name: " + Plugin.Name);
            Console.WriteLine("Version: " + Plugin.Version);
            Console.WriteLine("Filter: " + string.Join(", ", Plugin.Filter));
            Plugin.OnApplicationStart();
            Plugin.OnLevelWasLoaded(0);
            Plugin.OnLevelWasInitialized(0);
        }

        /// <summary>
        /// One frame: a key combination such as Ctrl+Alt+S holds the modifiers and releases the last
        /// key; click:LABEL presses the GUI control with that label.
        /// </summary>
        public void RunFrame(string argument)
        {
            if (argument.StartsWith("click:"))
            {
                Input.SetFrame(new KeyCode[0], KeyCode.None);
                GUI.Press(argument.Substring("click:".Length));
            }
            else
            {
                string[] keys = argument.Split('+');
                Input.SetFrame(keys.Take(keys.Length - 1).Select(key => modifiers[key]).ToArray(),
                    Enum.Parse<KeyCode>(keys[keys.Length - 1]));
                GUI.Press(null);
            }
            Plugin.OnUpdate();
            SendToBehaviours("Update");
            Plugin.OnLateUpdate();
            SendToBehaviours("OnGUI");
        }

        private static void SendToBehaviours(string message)
        {
            foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            {
                behaviour.SendMessage(message);
            }
        }
    }
}
