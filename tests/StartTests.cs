/*
 * Checks that starting the plugin fills in every missing [HomeShot] pref after the player's own
 * lines. It also checks that the plugin builds its helper objects just once, even when a level
 * load follows.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace HomeShot.Tests
{
    /// <summary>
    /// The loader starts the plugin and loads levels.
    /// </summary>
    public class StartTests : GameFolder
    {
        [Fact]
        public void StartWritesMissingDefaultsAndCreatesEachHelperOnce()
        {
            Start("width = 64");
            host.Plugin.OnLevelWasLoaded(1);

            string[] prefs = File.ReadAllLines("UserData/modprefs.ini");
            // Lines are trimmed and blank ones dropped, so only the keys, values and their order
            // are compared, with the player's width = 64 kept.
            Assert.Equal(new[]
            {
                "[HomeShot]", "width = 64", "height = 2160", "output_width = 3840", "output_height = 2160",
                "antialias = 1", "optimize_camera = 0", "hdr = 1", "rendering_path = DeferredShading",
                "card_watermark = 1", "use_jpeg = 0", "jpeg_quality = 75", "watermark = 0", "watermark_png ="
            }, prefs.Select(line => line.Trim()).Where(line => line.Length > 0));
            foreach (string name in new[] { "HoneyShotGrid", "HoneyShotGui", "UiToggler" })
            {
                Assert.Single(Object.FindObjectsOfType<GameObject>(), gameObject => gameObject.name == name);
            }
        }
    }
}
