/*
 * Drives the settings window, the output-area grid and the interface hide toggle one frame at a
 * time. Each frame passes a shortcut or button click to the host and reads the GUI calls it prints
 * from the console text. Results are checked in that text, in the prefs file and in each Canvas's
 * enabled flag.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace HomeShot.Tests
{
    /// <summary>
    /// The settings window, the grid and hiding the interface.
    /// </summary>
    public class InterfaceTests : GameFolder
    {
        /// <summary>
        /// Centring a 577x1080 output on a 1920x1080 capture at scale 1 gives x = (1920 − 577) / 2
        /// = 671.5, expected as 671.
        /// </summary>
        private const string Box = "GUI box: (x:671.00, y:0.00, width:577.00, height:1080.00)";

        [Fact]
        public void TheSettingsWindowWritesPresetsAndTogglesToThePrefs()
        {
            Start();

            Assert.Contains("GUI window: HomeShot", Frame("Shift+Pause"));
            Frame("click:1080p");
            Frame("click:iPhone 5");
            Frame("click:Use JPEG");
            string printed = Frame("click:Card Watermark");

            Assert.Contains("GUI label: 1920x1080", printed);
            Assert.Contains("GUI label: 577x1080", printed);
            string prefs = File.ReadAllText("UserData/modprefs.ini");
            foreach (string line in new[] { "width = 1920", "height = 1080", "output_width = 577", "output_height = 1080",
                "use_jpeg = 1", "card_watermark = 0" })
            {
                // The leading newline anchors each key, so height = 1080 cannot be matched inside
                // output_height = 1080.
                Assert.Contains("\n" + line, prefs);
            }
            Assert.DoesNotContain("GUI window", Frame("Shift+Pause"));
        }

        [Fact]
        public void CtrlAltGDrawsTheOutputAreaScaledToTheScreen()
        {
            Start("width = 3840", "height = 2160", "output_width = 1920", "output_height = 1080");

            // Shown on a 1920-wide screen, the 3840x2160 capture halves everything: the 1920x1080
            // output is drawn as 960x540, centred at ((1920 − 960) / 2, (1080 − 540) / 2) = (480,
            // 270).
            Assert.Contains("GUI box: (x:480.00, y:270.00, width:960.00, height:540.00)", Frame("Ctrl+Alt+G"));
            Assert.DoesNotContain("GUI box", Frame("Ctrl+Alt+G"));
        }

        [Fact]
        public void ShiftSpaceHidesTheInterfaceAndRestoresEachCanvasAsItWas()
        {
            Canvas shown = Object.FindObjectOfType<Canvas>();
            Canvas hidden = new GameObject("Hidden Canvas").AddComponent<Canvas>();
            hidden.enabled = false;
            Start("width = 1920", "height = 1080", "output_width = 577", "output_height = 1080");
            Frame("Ctrl+Alt+G");

            Assert.DoesNotContain("GUI", Frame("Shift+Space"));
            Assert.False(shown.enabled);

            Assert.Contains(Box, Frame("Shift+Space"));
            Assert.True(shown.enabled);
            // Only canvases that were on before hiding come back, and one disabled beforehand
            // stays off.
            Assert.False(hidden.enabled);
        }

        [Fact]
        public void ACanvasDestroyedWhileHiddenLeavesTheRestToBeShown()
        {
            Canvas destroyed = Object.FindObjectOfType<Canvas>();
            Canvas other = new GameObject("Other Canvas").AddComponent<Canvas>();
            Start("width = 1920", "height = 1080", "output_width = 577", "output_height = 1080");
            Frame("Ctrl+Alt+G");
            Frame("Shift+Space");
            Object.Destroy(destroyed);

            // Showing again skips the destroyed canvas and still re-enables the others.
            Assert.Contains(Box, Frame("Shift+Space"));
            Assert.True(other.enabled);
        }
    }
}
