// Stand-in for the Unity engine (UnityEngine.dll): cameras, colours and textures. The renderer is
// not rebuilt: a camera's render clears its target to the background colour.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox,
        SolidColor,
        Depth,
        Nothing
    }

    public enum RenderingPath
    {
        UsePlayerSettings,
        VertexLit,
        Forward,
        DeferredLighting,
        DeferredShading
    }

    public enum CameraType
    {
        Game
    }

    public enum TextureFormat
    {
        ARGB32,
        RGB24
    }

    public enum RenderTextureFormat
    {
        ARGB32
    }

    public enum FilterMode
    {
        Point
    }

    public enum TextureWrapMode
    {
        Clamp
    }

    /// <summary>
    /// A colour with float channels from 0 to 1.
    /// </summary>
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    /// <summary>
    /// A colour with byte channels.
    /// </summary>
    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color32(Color color)
        {
            return new Color32(ToByte(color.r), ToByte(color.g), ToByte(color.b), ToByte(color.a));
        }

        /// <summary>
        /// Blends each channel from a towards b by t, clamped to 0..1.
        /// </summary>
        public static Color32 Lerp(Color32 a, Color32 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Color32((byte)(a.r + (b.r - a.r) * t), (byte)(a.g + (b.g - a.g) * t),
                (byte)(a.b + (b.b - a.b) * t), (byte)(a.a + (b.a - a.a) * t));
        }

        private static byte ToByte(float channel)
        {
            return (byte)Math.Round(Math.Clamp(channel, 0f, 1f) * 255f);
        }
    }

    /// <summary>
    /// A rectangle from its corner (x, y) and its size.
    /// </summary>
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})",
                x, y, width, height);
        }
    }

    /// <summary>
    /// An image in memory: Color32 pixels, row 0 at the bottom.
    /// </summary>
    public class Texture : Object
    {
        internal Color32[] pixels;

        public int width { get; private set; }
        public int height { get; private set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }

        protected Texture(int width, int height)
        {
            Resize(width, height);
        }

        internal void Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }
    }

    /// <summary>
    /// A texture that cameras render into.
    /// </summary>
    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        private RenderTexture(int width, int height)
            : base(width, height)
        {
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            return new RenderTexture(width, height);
        }

        public static void ReleaseTemporary(RenderTexture temporary)
        {
            Destroy(temporary);
        }
    }

    /// <summary>
    /// A texture whose pixels the CPU reads and writes, and that encodes to and decodes from
    /// PNG and JPEG through StbImageWriteSharp and StbImageSharp.
    /// </summary>
    public class Texture2D : Texture
    {
        private readonly TextureFormat format;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
            : base(width, height)
        {
            this.format = format;
        }

        /// <summary>
        /// Copies the source rectangle of RenderTexture.active to (destX, destY) of this texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            for (int row = 0; row < (int)source.height; row++)
            {
                Array.Copy(from.pixels, ((int)source.y + row) * from.width + (int)source.x,
                    pixels, (destY + row) * width + destX, (int)source.width);
            }
        }

        /// <summary>
        /// Uploads the pixels to the graphics card; this engine has none, so the pixels already stand.
        /// </summary>
        public void Apply()
        {
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            Array.Copy(colors, pixels, pixels.Length);
        }

        public byte[] EncodeToPNG()
        {
            MemoryStream stream = new MemoryStream();
            new ImageWriter().WritePng(TopDownBytes(), width, height, Components(), stream);
            return stream.ToArray();
        }

        public byte[] EncodeToJPG(int quality)
        {
            MemoryStream stream = new MemoryStream();
            new ImageWriter().WriteJpg(TopDownBytes(), width, height, Components(), stream, quality);
            return stream.ToArray();
        }

        /// <summary>
        /// Decodes a PNG or JPEG into this texture, which takes the image's size.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            ImageResult image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            Resize(image.Width, image.Height);
            for (int i = 0; i < pixels.Length; i++)
            {
                int offset = FlippedIndex(i) * 4;
                pixels[i] = new Color32(image.Data[offset], image.Data[offset + 1], image.Data[offset + 2], image.Data[offset + 3]);
            }
            return true;
        }

        private StbImageWriteSharp.ColorComponents Components()
        {
            return format == TextureFormat.RGB24
                ? StbImageWriteSharp.ColorComponents.RedGreenBlue
                : StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha;
        }

        /// <summary>
        /// The pixel bytes with the top row first, as image files store them.
        /// </summary>
        private byte[] TopDownBytes()
        {
            int channels = (int)Components();
            byte[] bytes = new byte[pixels.Length * channels];
            for (int i = 0; i < pixels.Length; i++)
            {
                Color32 pixel = pixels[FlippedIndex(i)];
                int offset = i * channels;
                bytes[offset] = pixel.r;
                bytes[offset + 1] = pixel.g;
                bytes[offset + 2] = pixel.b;
                if (channels == 4)
                {
                    bytes[offset + 3] = pixel.a;
                }
            }
            return bytes;
        }

        private int FlippedIndex(int index)
        {
            return (height - 1 - index / width) * width + index % width;
        }
    }

    /// <summary>
    /// A material; only its name is kept.
    /// </summary>
    public class Material : Object
    {
    }

    /// <summary>
    /// The scene's global render settings.
    /// </summary>
    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    /// <summary>
    /// A camera. Render() clears its target texture to the background colour, unless clearFlags
    /// is Depth or Nothing; nothing else is drawn.
    /// </summary>
    public class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public RenderingPath renderingPath { get; set; }
        public Color backgroundColor { get; set; }
        public bool hdr { get; set; }
        public float depth { get; set; }
        public float orthographicSize { get; set; }

        public CameraType cameraType
        {
            get { return CameraType.Game; }
        }

        public RenderingPath actualRenderingPath
        {
            get { return renderingPath; }
        }

        /// <summary>
        /// The enabled cameras, lowest depth first.
        /// </summary>
        public static Camera[] allCameras
        {
            get { return FindObjectsOfType<Camera>().Where(camera => camera.enabled).OrderBy(camera => camera.depth).ToArray(); }
        }

        /// <summary>
        /// The first enabled camera whose GameObject is tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get { return allCameras.FirstOrDefault(camera => camera.gameObject.tag == "MainCamera"); }
        }

        public void Render()
        {
            if (targetTexture != null && clearFlags != CameraClearFlags.Depth && clearFlags != CameraClearFlags.Nothing)
            {
                Array.Fill(targetTexture.pixels, (Color32)backgroundColor);
            }
        }
    }

    /// <summary>
    /// A uGUI canvas; the interface drawn on it shows while it is enabled.
    /// </summary>
    public class Canvas : Behaviour
    {
    }
}
