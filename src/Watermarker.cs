/*
 * Blends a watermark into the bottom-right corner of a target texture, weighting each watermark
 * pixel by its own alpha. Both textures are read as Color32 arrays, combined in memory and written
 * back with SetPixels32.
 */
using UnityEngine;

namespace HomeShot
{
    internal class Watermarker
    {
        /// <summary>
        /// Maps an alpha byte to a blend factor: 255 gives 1.0, 128 gives about 0.502 and 0 gives
        /// 0.
        /// </summary>
        private static float[] TRANSPARENCY_MAP;

        static Watermarker()
        {
            TRANSPARENCY_MAP = new float[256];
            for (int alpha = 255; alpha >= 0; alpha--)
            {
                TRANSPARENCY_MAP[alpha] = alpha / 255f;
            }
        }

        public void AddWatermark(Texture2D targetTexture, Texture2D watermarkTexture)
        {
            Color32[] watermarkPixels = watermarkTexture.GetPixels32();
            Color32[] targetPixels = targetTexture.GetPixels32();
            for (int y = watermarkTexture.height - 1; y >= 0; y--)
            {
                for (int x = watermarkTexture.width - 1; x >= 0; x--)
                {
                    // Pixel arrays start at the bottom row, so row y shifted by the width
                    // difference pins the watermark to the bottom-right corner. For example, a
                    // 1546-wide target and a 300-wide watermark put watermark column 0 at x =
                    // 1246.
                    int rowStart = y * targetTexture.width + (targetTexture.width - watermarkTexture.width);
                    int targetIndex = rowStart + x;
                    int watermarkIndex = y * watermarkTexture.width + x;
                    // The length checks drop pixels past the end of the target when the watermark
                    // is taller than it; the column check drops those left of it when it is wider.
                    if (x >= watermarkTexture.width - targetTexture.width && targetIndex < targetPixels.Length
                        && watermarkIndex < watermarkPixels.Length)
                    {
                        Color32 targetColor = targetPixels[targetIndex];
                        Color32 watermarkColor = watermarkPixels[watermarkIndex];
                        float transparency = TRANSPARENCY_MAP[watermarkColor.a];
                        targetPixels[targetIndex] = Color32.Lerp(targetColor, watermarkColor, transparency);
                    }
                }
            }
            targetTexture.SetPixels32(targetPixels);
        }
    }
}
