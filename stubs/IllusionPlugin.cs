// Stand-in for the plugin loader (IllusionPlugin.dll): the plugin interfaces and the preferences
// that it keeps for its plugins in UserData/modprefs.ini.
using System.Globalization;
using System.IO;
using System.Text;
using IniParser;
using IniParser.Model;

namespace IllusionPlugin
{
    /// <summary>
    /// A plugin; the loader calls these on the game's application, level and frame events.
    /// </summary>
    public interface IPlugin
    {
        string Name { get; }
        string Version { get; }
        void OnApplicationStart();
        void OnApplicationQuit();
        void OnLevelWasLoaded(int level);
        void OnLevelWasInitialized(int level);
        void OnUpdate();
        void OnFixedUpdate();
    }

    /// <summary>
    /// A plugin that names the game executables it is for and is called after each frame's updates.
    /// </summary>
    public interface IEnhancedPlugin : IPlugin
    {
        string[] Filter { get; }
        void OnLateUpdate();
    }

    /// <summary>
    /// Preferences by section and name in UserData/modprefs.ini, read from the file on each call
    /// so that a player's edit counts. Bools are stored as 1 and 0.
    /// </summary>
    public static class ModPrefs
    {
        private const string PrefsPath = "UserData/modprefs.ini";

        public static string GetString(string section, string name, string defaultValue, bool autoSave)
        {
            string value = Read()[section][name];
            if (value != null)
            {
                return value;
            }
            if (autoSave)
            {
                Write(section, name, defaultValue);
            }
            return defaultValue;
        }

        public static int GetInt(string section, string name, int defaultValue, bool autoSave)
        {
            int value;
            if (int.TryParse(GetString(section, name, null, false), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            if (autoSave)
            {
                SetInt(section, name, defaultValue);
            }
            return defaultValue;
        }

        public static bool GetBool(string section, string name, bool defaultValue, bool autoSave)
        {
            string value = GetString(section, name, null, false);
            if (value == "1" || value == "0")
            {
                return value == "1";
            }
            if (autoSave)
            {
                SetBool(section, name, defaultValue);
            }
            return defaultValue;
        }

        public static void SetInt(string section, string name, int value)
        {
            Write(section, name, value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetBool(string section, string name, bool value)
        {
            Write(section, name, value ? "1" : "0");
        }

        private static IniData Read()
        {
            return File.Exists(PrefsPath) ? new FileIniDataParser().ReadFile(PrefsPath) : new IniData();
        }

        private static void Write(string section, string name, string value)
        {
            IniData data = Read();
            data[section][name] = value;
            new FileIniDataParser().WriteFile(PrefsPath, data, new UTF8Encoding(false));
        }
    }
}
