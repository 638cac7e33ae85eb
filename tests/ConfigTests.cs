using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace TypeFlow.Tests
{
    public class ConfigTests
    {
        private static readonly string file;

        static ConfigTests()
        {
            // Mono takes the application-data folder from XDG_CONFIG_HOME: keep the user's own untouched.
            string home = Path.Combine(Path.GetTempPath(), "typeflow-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TypeFlow", "settings.json");
            Assert.StartsWith(home, file);
        }

        [Fact]
        public void SavedSettingsLoadBack()
        {
            Config.Settings.CustomWpm = 93;
            Config.Settings.TutorialDone = true;
            Config.Save();
            Config.Settings.CustomWpm = 1;
            Config.Load();
            Assert.True(File.Exists(file));
            Assert.Equal(93, Config.Settings.CustomWpm);
            Assert.True(Config.Settings.TutorialDone);
        }

        [Fact]
        public void OlderFileGetsDefaultsForMissingKeysAndBrokenFileGivesAllDefaults()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, new byte[] { 0xEF, 0xBB, 0xBF }.Concat(Encoding.UTF8.GetBytes("{\"CustomWpm\":55}")).ToArray());
            Config.Load();
            Assert.Equal(55, Config.Settings.CustomWpm);
            Assert.True(Config.Settings.FocusZoom);
            Assert.Equal(int.MinValue, Config.Settings.WinX);
            Assert.Equal("student", Config.Settings.Profile);

            File.WriteAllText(file, "{\"CustomWpm\":66, broken");
            Config.Load();
            Assert.Equal(70, Config.Settings.CustomWpm);
        }
    }
}
