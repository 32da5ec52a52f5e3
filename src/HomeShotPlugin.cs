/*
 * Hooks into the game through the plugin interface to take large screenshots and character card
 * images. OnUpdate turns hotkeys into a pending capture state, and OnLateUpdate carries out that
 * one request and then resets it. A capture renders the eligible cameras into a temporary render
 * texture and reads it into a reused Texture2D. The result is then cropped to a centred region
 * when needed, watermarked and encoded. A card capture instead cuts a card-shaped region, saves it
 * through the character and reloads the editor's card list. Sizes, formats and watermark options
 * are read from preferences at each capture.
 */
using System;
using System.IO;
using System.Reflection;
using IllusionPlugin;
using UnityEngine;

namespace HomeShot
{
    public class HomeShotPlugin : IPlugin, IEnhancedPlugin
    {
        /// <summary>
        /// Built-in watermark, decoded once at start and used for cards when no custom watermark
        /// path is set.
        /// </summary>
        private Texture2D cardWatermarkTexture;
        /// <summary>
        /// Readback texture reused across captures; it is created in OnLevelWasInitialized and
        /// replaced by getTargetTexture2D when the render size changes.
        /// </summary>
        private Texture2D targetTexture2D;
        /// <summary>
        /// Cropped output texture, rebuilt only when the configured output size changes.
        /// </summary>
        private Texture2D outputTexture2D;
        private Watermarker watermarker = new Watermarker();
        /// <summary>
        /// Request set by OnUpdate and consumed by OnLateUpdate.
        /// </summary>
        private CaptureStates capture = CaptureStates.NotCapturing;

        public string Name
        {
            get { return GetType().Name; }
        }

        public string Version
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        public string[] Filter
        {
            get { return new string[] { "PlayHome32bit", "PlayHome64bit" }; }
        }

        public void OnApplicationQuit()
        {
        }

        /// <summary>
        /// Combines a millisecond timestamp, the camera name and its depth in brackets, so all
        /// files from one debug capture share a prefix.
        /// </summary>
        private string getCaptureFilename(DateTime now, Camera camera = null)
        {
            return Path.Combine("UserData/cap",
                now.ToString("yyyyMMddHHmmssfff") + "-" + camera.name + "(" + camera.depth + ").png");
        }

        public void OnApplicationStart()
        {
            // The results are discarded, and the later reads pass 0, false or an empty string as
            // defaults. These calls, with the last argument true, are where the real defaults
            // (3840x2160, antialias 1, JPEG quality 75 and so on) are supplied.
            ModPrefs.GetInt("HomeShot", "width", 3840, true);
            ModPrefs.GetInt("HomeShot", "height", 2160, true);
            ModPrefs.GetInt("HomeShot", "output_width", 3840, true);
            ModPrefs.GetInt("HomeShot", "output_height", 2160, true);
            ModPrefs.GetInt("HomeShot", "antialias", 1, true);
            ModPrefs.GetBool("HomeShot", "optimize_camera", false, true);
            ModPrefs.GetBool("HomeShot", "hdr", true, true);
            ModPrefs.GetString("HomeShot", "rendering_path", "DeferredShading", true);
            ModPrefs.GetBool("HomeShot", "card_watermark", true, true);
            ModPrefs.GetBool("HomeShot", "use_jpeg", false, true);
            ModPrefs.GetInt("HomeShot", "jpeg_quality", 75, true);
            ModPrefs.GetBool("HomeShot", "watermark", false, true);
            ModPrefs.GetString("HomeShot", "watermark_png", "", true);
            cardWatermarkTexture = PngToTexture2D(Properties.Resources.Watermark_png);
        }

        private Texture2D PngToTexture2D(byte[] png)
        {
            Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            texture.LoadImage(png);
            return texture;
        }

        /// <summary>
        /// Renders at the configured size, cuts a centred card-shaped region, watermarks it and
        /// saves it as a character card, then reloads the editor's card list when an EditMode
        /// exists.
        /// </summary>
        private void CaptureForCustomizer(Human human, EditMode editMode)
        {
            int width = ModPrefs.GetInt("HomeShot", "width", 0, false);
            int height = ModPrefs.GetInt("HomeShot", "height", 0, false);
            Console.WriteLine("width = " + width + " height = " + height);
            RenderTexture renderTexture = getRenderTexture(width, height);
            Texture2D texture = getTargetTexture2D(renderTexture);
            // ReadPixels below copies from whichever render texture is active, so it has to be set
            // before rendering.
            RenderTexture.active = renderTexture;

            foreach (Camera camera in Camera.allCameras)
            {
                // Cameras that already draw into their own texture are left alone; the rest render
                // in turn into the shared texture.
                if (camera.isActiveAndEnabled && camera.targetTexture == null)
                {
                    CameraSettings settings = new CameraSettings(camera);
                    settings.debugCamera();
                    camera.targetTexture = renderTexture;
                    camera.Render();
                    settings.restore();
                    // Rendering stops at the main camera, so cameras listed after it are not drawn
                    // into the card.
                    if (camera == Camera.main)
                    {
                        break;
                    }
                }
            }

            texture.ReadPixels(new Rect(0f, 0f, texture.width, texture.height), 0, 0);
            // Card width is 252/352 of the height, with integer division: at 2160 high this gives
            // 1546 wide, and with a width of 3840 the crop starts at x = (3840-1546)/2 = 1147, y =
            // 0.
            int cardWidth = height * 252 / 352;
            int cardHeight = height;
            Color32[] pixels = texture.GetPixels32();
            Color32[] cardPixels = new Color32[cardWidth * cardHeight];
            int offsetX = (texture.width - cardWidth) / 2;
            int offsetY = (texture.height - cardHeight) / 2;
            for (int row = 0; row < cardHeight; row++)
            {
                Array.Copy(pixels, (row + offsetY) * texture.width + offsetX, cardPixels, row * cardWidth, cardWidth);
            }
            // A separate RGB24 texture holds the card so the cached readback texture keeps its
            // capture size; only this new one is destroyed after saving.
            texture = new Texture2D(cardWidth, cardHeight, TextureFormat.RGB24, false);
            texture.SetPixels32(cardPixels);
            AddCardWatermark(texture);

            string path = Path.Combine("UserData/Chara/female", "HomeShot_" + DateTime.Now.ToString("yyyyMMddHHmmssff")) + ".png";
            if (human.sex == Character.SEX.MALE)
            {
                path = Path.Combine("UserData/Chara/male", "HomeShot_" + DateTime.Now.ToString("yyyyMMddHHmmssfff")) + ".png";
            }
            human.Save(path, texture);
            UnityEngine.Object.Destroy(texture);
            Console.WriteLine("Saved " + path);
            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(renderTexture);

            Console.WriteLine("editMode = " + editMode);
            // Outside the editor there is no card list to reload.
            if (editMode == null)
            {
                return;
            }
            // The card list sits in non-public fields, so it is reached by reflection, and the
            // names "data" and "caraList" must match the game's fields exactly.
            DataCustomEdit dataCustomEdit = (DataCustomEdit)typeof(EditMode)
                .GetField("data", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(editMode);
            Console.WriteLine("dataCustomEdit = " + dataCustomEdit);
            CardFileList cardFileList = (CardFileList)typeof(DataCustomEdit)
                .GetField("caraList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dataCustomEdit);
            Console.WriteLine("CardFileList = " + cardFileList);
            cardFileList.Replacement(true);
        }

        public void OnFixedUpdate()
        {
        }

        /// <summary>
        /// LateUpdate follows Update within a frame, so a hotkey seen in OnUpdate is handled in the
        /// same frame.
        /// </summary>
        public void OnLateUpdate()
        {
            try
            {
                switch (capture)
                {
                    case CaptureStates.NormalCapture:
                        // The extension comes from the same use_jpeg preference that
                        // CaptureUsingCameras reads when encoding, so the file name and content
                        // agree.
                        string path = Path.Combine("UserData/cap", DateTime.Now.ToString("yyyyMMddHHmmssfff"));
                        if (ModPrefs.GetBool("HomeShot", "use_jpeg", false, false))
                        {
                            path += ".jpg";
                        }
                        else
                        {
                            path += ".png";
                        }
                        new BackgroundImageWriter(CaptureUsingCameras()).WithFinalPath(path).Write();
                        break;
                    case CaptureStates.CaptureWithData:
                        EditMode editMode = UnityEngine.Object.FindObjectOfType<EditMode>();
                        Human human = UnityEngine.Object.FindObjectOfType<Human>();
                        Console.WriteLine("Human = " + human);
                        if (human != null)
                        {
                            CaptureForCustomizer(human, editMode);
                        }
                        break;
                    case CaptureStates.DebugCapture:
                        DebugCaptureUsingCameras();
                        break;
                }
            }
            finally
            {
                // Resetting in finally means a capture that throws is not retried on every
                // following frame.
                capture = CaptureStates.NotCapturing;
            }
        }

        /// <summary>
        /// Returns a temporary ARGB32 render texture with a 24-bit depth buffer; every caller must
        /// hand it back with ReleaseTemporary.
        /// </summary>
        private RenderTexture getRenderTexture(int width, int height)
        {
            ModPrefs.GetInt("HomeShot", "antialias", 1, true);
            RenderTexture renderTexture = RenderTexture.GetTemporary(width, height, 24, RenderTextureFormat.ARGB32);
            renderTexture.anisoLevel = 9;
            return renderTexture;
        }

        /// <summary>
        /// Hands out the cached readback texture. When its size differs from the render texture, it
        /// is recreated with point filtering and clamping so that ReadPixels covers the whole
        /// frame. It expects targetTexture2D to have been created by OnLevelWasInitialized.
        /// </summary>
        private Texture2D getTargetTexture2D(RenderTexture rt)
        {
            if (targetTexture2D.width != rt.width || targetTexture2D.height != rt.height)
            {
                UnityEngine.Object.Destroy(targetTexture2D);
                Resources.UnloadUnusedAssets();
                targetTexture2D = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
                targetTexture2D.filterMode = FilterMode.Point;
                targetTexture2D.wrapMode = TextureWrapMode.Clamp;
            }
            return targetTexture2D;
        }

        /// <summary>
        /// Returns the RGB24 texture for the cropped image at output_width x output_height, reusing
        /// the cached one while its size still matches.
        /// </summary>
        private Texture2D getOutputTexture2D()
        {
            int outputWidth = ModPrefs.GetInt("HomeShot", "output_width", 0, false);
            int outputHeight = ModPrefs.GetInt("HomeShot", "output_height", 0, false);
            if (outputTexture2D == null)
            {
                Console.WriteLine("Creating output texture");
                outputTexture2D = new Texture2D(outputWidth, outputHeight, TextureFormat.RGB24, false);
            }
            else if (outputTexture2D.width != outputWidth || outputTexture2D.height != outputHeight)
            {
                UnityEngine.Object.Destroy(outputTexture2D);
                Resources.UnloadUnusedAssets();
                outputTexture2D = null;
                // With the field cleared, the recursive call takes the creation branch, so it
                // recurses at most once.
                return getOutputTexture2D();
            }
            return outputTexture2D;
        }

        /// <summary>
        /// Cropping applies only when the output size differs from the capture and fits inside it
        /// both ways. For example, a 3840x2160 capture with a 1920x1080 output gives true, while an
        /// output of 4000x2000 or one equal to the capture gives false.
        /// </summary>
        private bool isOutputTextureNeeded()
        {
            int width = ModPrefs.GetInt("HomeShot", "width", 0, false);
            int height = ModPrefs.GetInt("HomeShot", "height", 0, false);
            int outputWidth = ModPrefs.GetInt("HomeShot", "output_width", 0, false);
            int outputHeight = ModPrefs.GetInt("HomeShot", "output_height", 0, false);
            if (outputWidth == width && outputHeight == height)
            {
                return false;
            }
            if (outputWidth > width || outputHeight > height)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Renders every active camera without its own target into one shared render texture, in
        /// the order Camera.allCameras lists them, with no early stop. The frame is then read back,
        /// optionally cropped and watermarked, and encoded as JPEG or PNG.
        /// </summary>
        private byte[] CaptureUsingCameras()
        {
            int width = ModPrefs.GetInt("HomeShot", "width", 0, false);
            int height = ModPrefs.GetInt("HomeShot", "height", 0, false);
            RenderTexture renderTexture = getRenderTexture(width, height);
            Texture2D texture = getTargetTexture2D(renderTexture);
            RenderTexture.active = renderTexture;

            foreach (Camera camera in Camera.allCameras)
            {
                if (camera.isActiveAndEnabled && camera.targetTexture == null)
                {
                    CameraSettings settings = new CameraSettings(camera);
                    settings.debugCamera();
                    if (ModPrefs.GetBool("HomeShot", "optimize_camera", false, false))
                    {
                        settings.optimize();
                    }
                    // Half the capture height by integer division: 2160 gives 1080, so an
                    // orthographic camera spans one world unit per pixel vertically.
                    camera.orthographicSize = height / 2;
                    camera.targetTexture = renderTexture;
                    Console.WriteLine("Render Texture {0}x{1}", renderTexture.width, renderTexture.height);
                    camera.Render();
                    settings.restore();
                }
            }

            texture.ReadPixels(new Rect(0f, 0f, texture.width, texture.height), 0, 0);
            texture.Apply();
            int outputWidth = ModPrefs.GetInt("HomeShot", "output_width", 0, false);
            int outputHeight = ModPrefs.GetInt("HomeShot", "output_height", 0, false);
            if (isOutputTextureNeeded())
            {
                Color32[] pixels = texture.GetPixels32();
                Color32[] outputPixels = new Color32[outputWidth * outputHeight];
                int offsetX = (texture.width - outputWidth) / 2;
                int offsetY = (texture.height - outputHeight) / 2;
                for (int row = 0; row < outputHeight; row++)
                {
                    Array.Copy(pixels, (row + offsetY) * texture.width + offsetX, outputPixels, row * outputWidth, outputWidth);
                }
                // The crop goes into the separate output texture, leaving the cached readback
                // texture at full size.
                texture = getOutputTexture2D();
                texture.SetPixels32(outputPixels);
            }
            // The render texture is no longer needed once its pixels are in a Texture2D, so it is
            // released before watermarking and encoding.
            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(renderTexture);

            // The general watermark file is loaded on every capture and destroyed afterwards; the
            // card_watermark setting does not apply here.
            if (ModPrefs.GetBool("HomeShot", "watermark", false, false))
            {
                string watermarkPath = ModPrefs.GetString("HomeShot", "watermark_png", "", false);
                Texture2D watermarkTexture = PngToTexture2D(File.ReadAllBytes(watermarkPath));
                watermarker.AddWatermark(texture, watermarkTexture);
                UnityEngine.Object.Destroy(watermarkTexture);
            }

            bool useJpeg = ModPrefs.GetBool("HomeShot", "use_jpeg", false, false);
            int jpegQuality = ModPrefs.GetInt("HomeShot", "jpeg_quality", 0, false);
            if (useJpeg)
            {
                return texture.EncodeToJPG(jpegQuality);
            }
            return texture.EncodeToPNG();
        }

        /// <summary>
        /// Stamps cards only when card_watermark is on. A blank or whitespace watermark_png selects
        /// the built-in texture; otherwise that file is loaded, applied and destroyed.
        /// </summary>
        private void AddCardWatermark(Texture2D targetTexture)
        {
            string watermarkPath = ModPrefs.GetString("HomeShot", "watermark_png", "", false);
            if (ModPrefs.GetBool("HomeShot", "card_watermark", false, false))
            {
                if (watermarkPath == null || watermarkPath.Trim().Length == 0)
                {
                    watermarker.AddWatermark(targetTexture, cardWatermarkTexture);
                    return;
                }
                Console.WriteLine("Using watermark " + watermarkPath);
                Texture2D watermarkTexture = PngToTexture2D(File.ReadAllBytes(watermarkPath));
                watermarker.AddWatermark(targetTexture, watermarkTexture);
                UnityEngine.Object.Destroy(watermarkTexture);
            }
        }

        /// <summary>
        /// Writes one PNG per camera, including inactive cameras and those with their own target,
        /// each rendered alone into a fresh temporary texture. All files from one press share the
        /// timestamp taken at the start.
        /// </summary>
        private void DebugCaptureUsingCameras()
        {
            DateTime now = DateTime.Now;
            int width = ModPrefs.GetInt("HomeShot", "width", 0, false);
            int height = ModPrefs.GetInt("HomeShot", "height", 0, false);
            foreach (Camera camera in Camera.allCameras)
            {
                CameraSettings settings = new CameraSettings(camera);
                settings.debugCamera();
                RenderTexture renderTexture = getRenderTexture(width, height);
                RenderTexture.active = renderTexture;
                camera.targetTexture = renderTexture;
                camera.Render();
                settings.restore();
                Texture2D texture = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.ARGB32, false);
                texture.filterMode = FilterMode.Point;
                texture.wrapMode = TextureWrapMode.Clamp;
                texture.ReadPixels(new Rect(0f, 0f, texture.width, texture.height), 0, 0);
                texture.Apply();
                byte[] png = texture.EncodeToPNG();
                UnityEngine.Object.Destroy(texture);
                File.WriteAllBytes(getCaptureFilename(now, camera), png);
                RenderTexture.ReleaseTemporary(renderTexture);
            }
            RenderTexture.active = null;
        }

        public void OnLevelWasInitialized(int level)
        {
            capture = CaptureStates.NotCapturing;
            if (targetTexture2D == null)
            {
                int width = ModPrefs.GetInt("HomeShot", "width", 0, false);
                int height = ModPrefs.GetInt("HomeShot", "height", 0, false);
                // Created once at the configured capture size; later size changes are handled by
                // getTargetTexture2D.
                targetTexture2D = new Texture2D(width, height, TextureFormat.RGB24, false);
            }
        }

        public void OnLevelWasLoaded(int level)
        {
            // Each helper object is added only if none with that name is found, so reloading a
            // level does not create duplicates.
            if (!GameObject.Find("HoneyShotGrid"))
            {
                new GameObject("HoneyShotGrid").AddComponent<HoneyShotGrid>();
            }
            if (!GameObject.Find("HoneyShotGui"))
            {
                new GameObject("HoneyShotGui").AddComponent<HoneyShotGui>();
            }
            if (!GameObject.Find("UiToggler"))
            {
                new GameObject("UiToggler").AddComponent<UiToggler>();
            }
            Console.WriteLine("OnLevelWasLoaded {0}", level);
            CardCapture cardCapture = UnityEngine.Object.FindObjectOfType<CardCapture>();
            Console.WriteLine("cardCapture  = {0}", cardCapture);
        }

        /// <summary>
        /// True only on an exact match: the requested modifiers are down and the others are up,
        /// with left or right keys counting alike. For (false, true, true), Ctrl+Alt passes but
        /// Ctrl+Alt+Shift does not.
        /// </summary>
        private bool modifierKeysSet(bool shift, bool control, bool alt)
        {
            bool shiftDown = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
            bool controlDown = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
            bool altDown = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
            return shift == shiftDown && control == controlDown && alt == altDown;
        }

        /// <summary>
        /// Maps released keys to a request: Shift+CapsLock for debug, Pause alone or
        /// Ctrl+Alt+BackQuote for normal, and Ctrl+Alt+S for a card. The else-if chain accepts at
        /// most one key per frame.
        /// </summary>
        public void OnUpdate()
        {
            if (Input.GetKeyUp(KeyCode.CapsLock))
            {
                if (modifierKeysSet(true, false, false))
                {
                    capture = CaptureStates.DebugCapture;
                }
            }
            else if (Input.GetKeyUp(KeyCode.Pause))
            {
                if (modifierKeysSet(false, false, false))
                {
                    capture = CaptureStates.NormalCapture;
                }
            }
            else if (Input.GetKeyUp(KeyCode.S) && modifierKeysSet(false, true, true))
            {
                capture = CaptureStates.CaptureWithData;
            }
            else if (Input.GetKeyUp(KeyCode.BackQuote) && modifierKeysSet(false, true, true))
            {
                capture = CaptureStates.NormalCapture;
            }
        }
    }
}
