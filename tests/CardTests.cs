/*
 * Checks the Ctrl+Alt+S card save from start to finish on GameFolder's fresh folder and scene.
 * Each test writes prefs and starts the plugin, runs one frame with the shortcut, then reads back
 * what landed under UserData/Chara. The tests cover the saved PNG's size and pixels, the folder
 * chosen by the human's sex, the watermark pref and a scene with no human.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace HomeShot.Tests
{
    /// <summary>
    /// The character card saved from the editor with Ctrl+Alt+S.
    /// </summary>
    public class CardTests : GameFolder
    {
        [Fact]
        public void CtrlAltSSavesAFemaleCardAndReloadsTheCardList()
        {
            Start("width = 64", "height = 36");

            string printed = Frame("Ctrl+Alt+S");

            string card = Assert.Single(Files("UserData/Chara/female"));
            Assert.Matches(@"^HomeShot_\d{16}\.png$", Path.GetFileName(card));
            Texture2D image = Load(card);
            // The card is the capture height scaled by 252/352 with integer division: 36 * 252 =
            // 9072, and 9072 / 352 = 25, so the image is 25x36.
            Assert.Equal((36 * 252 / 352, 36), (image.width, image.height));
            // The bare scene holds nothing but background, so every pixel must match it.
            Assert.All(image.GetPixels32(), pixel => Assert.Equal(Background, pixel));
            Assert.Contains("CardFileList: 1 cards", printed);
        }

        [Fact]
        public void AMaleCardGoesToTheMaleFolder()
        {
            Start("width = 64", "height = 36");
            Object.FindObjectOfType<Human>().sex = Character.SEX.MALE;

            Frame("Ctrl+Alt+S");

            Assert.Empty(Files("UserData/Chara/female"));
            Assert.Matches(@"^HomeShot_\d{17}\.png$", Path.GetFileName(Assert.Single(Files("UserData/Chara/male"))));
        }

        [Theory]
        [InlineData("1", 8)]
        [InlineData("0", 0)]
        public void TheWatermarkFileTakesTheEmbeddedOnesPlaceWhenCardWatermarkIsOn(string cardWatermark, int redPixels)
        {
            WriteRedPng("mark.png", 4, 2);
            Start("width = 64", "height = 36", "card_watermark = " + cardWatermark, "watermark_png = mark.png");

            Frame("Ctrl+Alt+S");

            Color32[] pixels = Load(Assert.Single(Files("UserData/Chara/female"))).GetPixels32();
            Color32 red = new Color32(255, 0, 0, 255);
            // GetPixels32 runs left to right from the bottom row, so in the 25-pixel-wide card
            // index 24 is the bottom-right corner, where the mark is expected.
            Assert.Equal(redPixels, pixels.Count(pixel => pixel.Equals(red)));
            Assert.Equal(redPixels > 0 ? red : Background, pixels[24]);
        }

        [Fact]
        public void WithoutAHumanNothingIsSaved()
        {
            Start("width = 64", "height = 36");
            Object.Destroy(Object.FindObjectOfType<Human>());

            Frame("Ctrl+Alt+S");

            Assert.Empty(Files("UserData/Chara/female"));
            Assert.Empty(Files("UserData/Chara/male"));
        }
    }
}
