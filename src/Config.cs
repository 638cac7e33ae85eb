/*
 * Keeps one process-wide AppConfig in memory and stores it as JSON in a TypeFlow folder under the
 * user's roaming application-data folder. Load replaces the in-memory settings from that file,
 * first skipping any UTF-8 byte-order mark so the serializer reads from the first JSON byte; any
 * read or parse error resets the settings to defaults. Save writes the current settings back,
 * creating the folder when needed and discarding any error. AppConfig applies its defaults both on
 * construction and before deserialization, so a key missing from the file keeps its default.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace TypeFlow
{
    public static class Config
    {
        /// <summary>
        /// Starts as defaults, so Settings is usable even if Load is never called or finds no file.
        /// </summary>
        private static AppConfig settings = new AppConfig();
        private static string ConfigPath
        {
            get
            {
                // Recomputed on every access rather than cached, so Load and Save each resolve the
                // current user's folder themselves.
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                return Path.Combine(appData, "TypeFlow", "settings.json");
            }
        }

        public static AppConfig Settings { get { return settings; } }

        public static void Load()
        {
            try
            {
                // A missing file is not an error: the current settings (defaults on first run)
                // stay as they are.
                if (!File.Exists(ConfigPath)) return;
                byte[] jsonBytes = File.ReadAllBytes(ConfigPath);
                // Example: a file saved with a BOM starts EF BB BF '{', so offset is 3 and the
                // stream begins at '{'; a file shorter than 3 bytes gets offset 0.
                int offset = (jsonBytes.Length >= 3 &&
                              jsonBytes[0] == 0xEF && jsonBytes[1] == 0xBB && jsonBytes[2] == 0xBF) ? 3 : 0;
                DataContractJsonSerializer s = new DataContractJsonSerializer(typeof(AppConfig));
                using (MemoryStream ms = new MemoryStream(jsonBytes, offset, jsonBytes.Length - offset))
                {
                    AppConfig loaded = s.ReadObject(ms) as AppConfig;
                    // A null result leaves the previous settings in place instead of clearing
                    // them.
                    if (loaded != null) settings = loaded;
                }
            }
            catch
            {
                // Any I/O or parse failure discards the previously loaded settings and falls back
                // to fresh defaults.
                settings = new AppConfig();
            }
        }

        /// <summary>
        /// Errors such as an unwritable folder are swallowed, so callers get no signal that nothing
        /// was written.
        /// </summary>
        public static void Save()
        {
            try
            {
                string dir = Path.GetDirectoryName(ConfigPath);
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                DataContractJsonSerializer s = new DataContractJsonSerializer(typeof(AppConfig));
                using (MemoryStream ms = new MemoryStream())
                {
                    // Serializing into memory first means a serialization error throws before the
                    // file is opened; WriteAllBytes then replaces the whole file in one call.
                    s.WriteObject(ms, settings);
                    File.WriteAllBytes(ConfigPath, ms.ToArray());
                }
            }
            catch { }
        }
    }

    [DataContract]
    public class AppConfig
    {
        [DataMember] public string Profile { get; set; }
        [DataMember] public int CustomWpm { get; set; }
        [DataMember] public int CustomVariation { get; set; }
        [DataMember] public int CustomWordPause { get; set; }
        [DataMember] public int CustomSentencePause { get; set; }
        [DataMember] public int CustomStartDelay { get; set; }
        // Per-keystroke typo rate while typing; each typo is backspaced + fixed.
        [DataMember] public int TypoRate { get; set; }
        [DataMember] public bool Sound { get; set; }
        [DataMember] public bool AlwaysOnTop { get; set; }
        [DataMember] public bool FocusZoom { get; set; }
        [DataMember] public string LastText { get; set; }
        // Name of the last imported/dropped document (shown in the status bar).
        [DataMember] public string DocName { get; set; }
        // Last folder a document was picked/dropped from (open/save dialogs).
        [DataMember] public string LastFolder { get; set; }
        // Remembered window placement. WinX == int.MinValue means "no value
        // saved" (first run), so the window Load keeps its designer defaults.
        [DataMember] public int WinX { get; set; }
        [DataMember] public int WinY { get; set; }
        [DataMember] public int WinW { get; set; }
        [DataMember] public int WinH { get; set; }
        [DataMember] public bool Maximized { get; set; }
        [DataMember] public bool TutorialDone { get; set; }

        /// <summary>
        /// The constructor and the deserialization hook both call SetDefaults, so every default is
        /// set in one place.
        /// </summary>
        public AppConfig()
        {
            SetDefaults();
        }

        // JSON deserialization creates the object without running its constructor.
        // Without this, a config missing a newer key (added since it was saved)
        // would deserialize to null/0 instead of the default.
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context) { SetDefaults(); }

        private void SetDefaults()
        {
            Profile = "student";
            CustomWpm = 70;
            CustomVariation = 18;
            CustomWordPause = 300;
            CustomSentencePause = 1200;
            CustomStartDelay = 4;
            TypoRate = 0;
            Sound = false;
            AlwaysOnTop = false;
            FocusZoom = true;
            LastText = "";
            DocName = "";
            LastFolder = "";
            // int.MinValue serves as the unset marker because zero and negative values are real
            // window positions on multi-monitor layouts.
            WinX = int.MinValue;
            WinY = int.MinValue;
            WinW = 0;
            WinH = 0;
            Maximized = false;
            TutorialDone = false;
        }
    }
}
