/*
 * Tests for HomeShot's capture keys and the settings that shape a capture. Each test first calls
 * Start with setting lines, then runs frames with Frame, giving a key combination for each. It
 * then checks what landed in UserData/cap, reading images back with Load, where pixel row 0 is the
 * bottom row.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace HomeShot.Tests
{
    /// <summary>
    /// The capture keys, and the rules the captures rest on.
    /// </summary>
    public class CaptureTests : GameFolder
    {
        [Fact]
        public void PauseAndCtrlAltBackQuoteCaptureTheCamerasWithoutTargetsAtTheCaptureSize()
        {
            // The mirror camera renders into its own 8x8 target at depth 2. The 64x36
            // all-Background result below shows that this camera's target neither sets the capture
            // size nor shows in the image.
            Camera mirror = new GameObject("Mirror Camera").AddComponent<Camera>();
            mirror.depth = 2;
            mirror.clearFlags = CameraClearFlags.SolidColor;
            mirror.targetTexture = RenderTexture.GetTemporary(8, 8, 24, RenderTextureFormat.ARGB32);
            Start("width = 64", "height = 36", "output_width = 64", "output_height = 36");

            foreach (string keys in new[] { "Pause", "Ctrl+Alt+BackQuote" })
            {
                Frame(keys);
                // Assert.Single needs exactly one file, so each capture is deleted at the end of
                // the loop. That way the second key combination's capture is again the only file.
                string capture = Assert.Single(Files("UserData/cap"));
                Assert.Matches(@"^\d{17}\.png$", Path.GetFileName(capture));
                Texture2D image = Load(capture);
                Assert.Equal((64, 36), (image.width, image.height));
                Assert.All(image.GetPixels32(), pixel => Assert.Equal(Background, pixel));
                File.Delete(capture);
            }
        }

        [Fact]
        public void CaptureKeysWithOtherModifiersCaptureNothing()
        {
            Start("width = 64", "height = 36");

            Frame("Ctrl+Pause");
            // This combination adds Shift to the Ctrl+Alt that BackQuote captures with. No file
            // appearing shows that the modifiers must match exactly, not just include the required
            // ones.
            Frame("Shift+Ctrl+Alt+BackQuote");

            Assert.Empty(Files("UserData/cap"));
        }

        [Fact]
        public void ShiftCapsLockWritesOnePngPerCameraAndDescribesEach()
        {
            Start("width = 64", "height = 36");

            string printed = Frame("Shift+CapsLock");

            // Sorting puts Main Camera (depth 0) before UI Camera (depth 1). Both names share one
            // 17-digit stamp, so taking the stamp from the first name is enough.
            string[] names = Files("UserData/cap").Select(Path.GetFileName).OrderBy(name => name).ToArray();
            Assert.Equal(2, names.Length);
            string stamp = names[0].Substring(0, 17);
            Assert.Matches(@"^\d{17}$", stamp);
            Assert.Equal(new[] { stamp + "-Main Camera(0).png", stamp + "-UI Camera(1).png" }, names);
            Assert.Contains("camera = Main Camera, ", printed);
            Assert.Contains("camera = UI Camera, ", printed);
        }

        /// <summary>
        /// The output size is applied only if both sides fit within the 64x36 capture. With 128x18,
        /// the width 128 exceeds 64, so the full 64x36 is kept even though the height 18 fits.
        /// </summary>
        [Theory]
        [InlineData(32, 18, 32, 18)]
        [InlineData(64, 36, 64, 36)]
        [InlineData(128, 18, 64, 36)]
        public void OutputSizeIsCutOnlyWhenWithinTheCapture(int outputWidth, int outputHeight, int width, int height)
        {
            Start("width = 64", "height = 36", "output_width = " + outputWidth, "output_height = " + outputHeight);

            Frame("Pause");

            Texture2D image = Load(Assert.Single(Files("UserData/cap")));
            Assert.Equal((width, height), (image.width, image.height));
        }

        [Fact]
        public void UseJpegWritesAJpeg()
        {
            Start("width = 64", "height = 36", "use_jpeg = 1", "jpeg_quality = 90");

            Frame("Pause");

            string capture = Assert.Single(Files("UserData/cap"));
            Assert.EndsWith(".jpg", capture);
            // Every JPEG file starts with the bytes FF D8.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(capture).Take(2));
            Assert.Equal(36, Load(capture).height);
        }

        [Fact]
        public void WatermarkFileIsBlendedIntoTheBottomRightCornerOfTheOutput()
        {
            WriteRedPng("mark.png", 4, 2);
            Start("width = 64", "height = 36", "output_width = 32", "output_height = 18",
                "watermark = 1", "watermark_png = mark.png");

            Frame("Pause");

            Texture2D image = Load(Assert.Single(Files("UserData/cap")));
            Color32[] pixels = image.GetPixels32();
            Color32 red = new Color32(255, 0, 0, 255);
            Assert.Equal((32, 18), (image.width, image.height));
            // The 4x2 mark sits at the bottom right of the 32x18 output. Index 31 is the last
            // pixel of row 0, and 32+28 is row 1 at column 28 (32-4), the mark's left edge. Index
            // 27 is just left of the mark and 2*32+31 is just above it, so exactly 4*2=8 pixels
            // are red.
            Assert.Equal(red, pixels[31]);
            Assert.Equal(red, pixels[32 + 28]);
            Assert.Equal(Background, pixels[27]);
            Assert.Equal(Background, pixels[2 * 32 + 31]);
            Assert.Equal(8, pixels.Count(pixel => pixel.Equals(red)));
        }

        [Fact]
        public void AWatermarkWiderThanTheOutputIsCutAtItsLeftEdge()
        {
            WriteRedPng("mark.png", 40, 2);
            Start("width = 64", "height = 36", "output_width = 32", "output_height = 18",
                "watermark = 1", "watermark_png = mark.png");

            Frame("Pause");

            Color32[] pixels = Load(Assert.Single(Files("UserData/cap"))).GetPixels32();
            // Only the mark's right 32 columns fit, so rows 0 and 1 (64 pixels) are fully red.
            Assert.All(pixels.Take(64), pixel => Assert.Equal(new Color32(255, 0, 0, 255), pixel));
            Assert.All(pixels.Skip(64), pixel => Assert.Equal(Background, pixel));
        }

        [Fact]
        public void OptimizeCameraCapturesAndRestoresTheCamera()
        {
            Start("width = 64", "height = 36", "optimize_camera = 1", "hdr = 1", "rendering_path = forward");

            Frame("Pause");

            Assert.Single(Files("UserData/cap"));
            // These are the values BuildScene left on the main camera, so the capture's hdr and
            // forward settings were undone.
            Assert.Equal(RenderingPath.UsePlayerSettings, Camera.main.renderingPath);
            Assert.False(Camera.main.hdr);
        }

        [Fact]
        public void AFailedCaptureIsNotRetriedOnTheNextFrame()
        {
            Start("width = 64", "height = 36", "watermark = 1", "watermark_png = missing.png");

            Assert.Throws<FileNotFoundException>(() => Frame("Pause"));
            // Key G triggers no capture, so any file here would come from a retry of the failed
            // one.
            Frame("G");

            Assert.Empty(Files("UserData/cap"));
        }
    }
}
