/*
 * Three Unity-side helpers that share the "HomeShot" ModPrefs section. CameraSettings snapshots a
 * camera's clear flags, rendering path, background colour, target texture and HDR flag, plus the
 * global skybox, when it is constructed; optimize applies HDR and rendering path from prefs, and
 * restore writes the snapshot back, so an instance must be built before any change and restored
 * after. HoneyShotGui, toggled by Pause with a modifier check, shows a window whose buttons write
 * the camera size (width/height), the output size (output_width/output_height) and two format
 * flags. HoneyShotGrid, toggled by G, draws a box showing where the output size sits, centred,
 * within the camera size, scaled to the screen.
 */
using System;
using System.Text;
using System.Threading;
using System.Timers;
using Illusion;
using Illusion.Game;
using IllusionPlugin;
using UnityEngine;
using System.Runtime.InteropServices;

namespace HomeShot
{
	/// <summary>
	/// The snapshot is taken only in the constructor, so restore also undoes changes made by code
	/// other than optimize between construction and restore.
	/// </summary>
	internal class CameraSettings
	{
		private RenderTexture targetTexture;
		private CameraClearFlags clearFlags;
		private RenderingPath renderingPath;
		private Color backgroundColor;
		private Material skybox;
		private bool hdr;
		private Camera cam;

		public CameraSettings(Camera cam)
		{
			this.cam = cam;
			clearFlags = cam.clearFlags;
			renderingPath = cam.renderingPath;
			backgroundColor = cam.backgroundColor;
			targetTexture = cam.targetTexture;
			hdr = cam.hdr;
			// The skybox lives in RenderSettings rather than on the camera, so restoring it
			// affects every camera.
			skybox = RenderSettings.skybox;
		}

		/// <summary>
		/// Reads the "HomeShot" section; rendering_path must name
		/// a RenderingPath member (case ignored), or Enum.Parse throws.
		/// </summary>
		public void optimize()
		{
			cam.hdr = ModPrefs.GetBool("HomeShot", "hdr", false, false);
			cam.renderingPath = (RenderingPath)System.Enum.Parse(typeof(RenderingPath),
				ModPrefs.GetString("HomeShot", "rendering_path", "", false), true);
		}

		/// <summary>
		/// Use the same instance that was built before optimize; an instance built afterwards would
		/// capture the changed values and restore nothing.
		/// </summary>
		public void restore()
		{
			cam.clearFlags = clearFlags;
			cam.renderingPath = renderingPath;
			cam.backgroundColor = backgroundColor;
			cam.targetTexture = targetTexture;
			cam.hdr = hdr;
			RenderSettings.skybox = skybox;
		}

		public void debugCamera()
		{
			Console.Write("camera = " + cam.name);
			if (cam.targetTexture != null)
			{
				Console.Write(", targetTexture not null");
			}
			if(cam.hdr) 
			{
				Console.Write(", hdr");
			}
			Console.Write(", cameraType=" + cam.cameraType);
			Console.Write(", clearFlags=" + cam.clearFlags);
			// actualRenderingPath is the path Unity really uses, which can differ from the
			// requested renderingPath.
			Console.Write(", renderingPath=" + cam.actualRenderingPath);
			Console.Write(", backgroundColor=" + cam.backgroundColor);
			Console.Write(", skybox=" + RenderSettings.skybox);
			Console.WriteLine();
		}
	}

	internal class HoneyShotGui : MonoBehaviour
	{
		/// <summary>
		/// GUILayout.Window returns the dragged rect, and storing it here keeps the window's
		/// position from frame to frame.
		/// </summary>
		private Rect rect = new Rect(10, 10, 100, 100);
		private bool showGui = false;
		private int id;
		private string cameraResolution;
		private string captureResolution;

		private void OnGUI()
		{
			if (showGui)
			{
				// Rebuilt on every OnGUI call, so pref changes made elsewhere show up on the next
				// frame.
				cameraResolution = ModPrefs.GetString("HomeShot", "width", "", false) + "x"
						+ ModPrefs.GetString("HomeShot", "height", "", false);
				captureResolution = ModPrefs.GetString("HomeShot", "output_width", "", false) + "x"
							+ ModPrefs.GetString("HomeShot", "output_height", "", false);
				rect = GUILayout.Window(id, rect, HandleGui, "HomeShot");
			}
		}

		private void HandleGui(int windowID)
		{
			GUIStyle TextStyle = new GUIStyle(GUI.skin.textField)
			{
				alignment = TextAnchor.MiddleCenter
			};

			GUILayout.BeginHorizontal("box");
			GUILayout.Space(10);
			GUILayout.Label("Camera Resolution", GUILayout.Width(100));
			GUILayout.Space(20);
			GUILayout.Label(cameraResolution, TextStyle, GUILayout.Width(100));
			GUILayout.Space(20);
			GUILayout.BeginVertical("box2");
			// Each resolution preset sets the camera size and then copies it into the output size,
			// so the output becomes the full frame.
			if (GUILayout.Button("1080p", GUILayout.Width(100)))
			{
				ModPrefs.SetInt("HomeShot", "width", 1920);
				ModPrefs.SetInt("HomeShot", "height", 1080);
				ModPrefs.SetInt("HomeShot", "output_width", ModPrefs.GetInt("HomeShot", "width", 0, false));
				ModPrefs.SetInt("HomeShot", "output_height", ModPrefs.GetInt("HomeShot", "height", 0, false));
				// The labels are set directly so this frame shows the new values; OnGUI would only
				// rebuild them on its next call.
				cameraResolution = "1920x1080";
				captureResolution = "1920x1080";
			}
			GUILayout.EndVertical();
			GUILayout.BeginVertical("box2");
			if (GUILayout.Button("4K", GUILayout.Width(100)))
			{
				ModPrefs.SetInt("HomeShot", "width", 3840);
				ModPrefs.SetInt("HomeShot", "height", 2160);
				ModPrefs.SetInt("HomeShot", "output_width", ModPrefs.GetInt("HomeShot", "width", 0, false));
				ModPrefs.SetInt("HomeShot", "output_height", ModPrefs.GetInt("HomeShot", "height", 0, false));
				cameraResolution = "3840x2160";
				captureResolution = "3840x2160";
			}
			GUILayout.EndVertical();
			GUILayout.BeginVertical("box2");
			if (GUILayout.Button("8K", GUILayout.Width(100)))
			{
				ModPrefs.SetInt("HomeShot", "width", 7680);
				ModPrefs.SetInt("HomeShot", "height", 4320);
				ModPrefs.SetInt("HomeShot", "output_width", ModPrefs.GetInt("HomeShot", "width", 0, false));
				ModPrefs.SetInt("HomeShot", "output_height", ModPrefs.GetInt("HomeShot", "height", 0, false));
				cameraResolution = "7680x4320";
				captureResolution = "7680x4320";
			}
			GUILayout.EndVertical();
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal("box");
			GUILayout.Space(10);
			GUILayout.Label("Capture Resolution", GUILayout.Width(100));
			GUILayout.Space(20);
			GUILayout.Label(captureResolution, TextStyle, GUILayout.Width(100));
			GUILayout.Space(20);
			GUILayout.BeginVertical("box2");
			if (GUILayout.Button("Full", GUILayout.Width(100)))
			{
				ModPrefs.SetInt("HomeShot", "output_width", ModPrefs.GetInt("HomeShot", "width", 0, false));
				ModPrefs.SetInt("HomeShot", "output_height", ModPrefs.GetInt("HomeShot", "height", 0, false));
				captureResolution = ModPrefs.GetString("HomeShot", "output_width", "", false) + "x"
							+ ModPrefs.GetString("HomeShot", "output_height", "", false);
			}
			if (GUILayout.Button("iPhone 5", GUILayout.Width(100)))
			{
				// Width is height × 744 / 1392 in integer math, truncated; for example, height
				// 2160 gives 1607040 / 1392 = 1154.
				ModPrefs.SetInt("HomeShot", "output_width", ModPrefs.GetInt("HomeShot", "height", 0, false) * 744 / 1392);
				ModPrefs.SetInt("HomeShot", "output_height", ModPrefs.GetInt("HomeShot", "height", 0, false));
				captureResolution = ModPrefs.GetString("HomeShot", "output_width", "", false) + "x"
							+ ModPrefs.GetString("HomeShot", "output_height", "", false);
			}
			GUILayout.EndVertical();
			GUILayout.BeginVertical("box2");
			if (GUILayout.Button("Dual Monitor", GUILayout.Width(100)))
			{
				ModPrefs.SetInt("HomeShot", "output_width", ModPrefs.GetInt("HomeShot", "width", 0, false));
				// Halves the height and keeps full width; an odd height loses its remainder, e.g.
				// 1081 gives 540.
				ModPrefs.SetInt("HomeShot", "output_height", ModPrefs.GetInt("HomeShot", "height", 0, false) / 2);
				captureResolution = ModPrefs.GetString("HomeShot", "output_width", "", false) + "x"
							+ ModPrefs.GetString("HomeShot", "output_height", "", false);
			}
			if (GUILayout.Button("iPhone 6/7", GUILayout.Width(100)))
			{
				// For example, height 1080 gives 1080 × 852 / 1608 = 920160 / 1608 = 572 after
				// truncation.
				ModPrefs.SetInt("HomeShot", "output_width", ModPrefs.GetInt("HomeShot", "height", 0, false) * 852 / 1608);
				ModPrefs.SetInt("HomeShot", "output_height", ModPrefs.GetInt("HomeShot", "height", 0, false));
				captureResolution = ModPrefs.GetString("HomeShot", "output_width", "", false) + "x"
							+ ModPrefs.GetString("HomeShot", "output_height", "", false);
			}
			GUILayout.EndVertical();
			GUILayout.BeginVertical("box2");
			if (GUILayout.Button("Portrait", GUILayout.Width(100)))
			{
				// Halves the width and keeps the full height; 3840x2160 gives 1920x2160.
				ModPrefs.SetInt("HomeShot", "output_width", ModPrefs.GetInt("HomeShot", "width", 0, false) / 2);
				ModPrefs.SetInt("HomeShot", "output_height", ModPrefs.GetInt("HomeShot", "height", 0, false));
				captureResolution = ModPrefs.GetString("HomeShot", "output_width", "", false) + "x"
							+ ModPrefs.GetString("HomeShot", "output_height", "", false);
			}
			if (GUILayout.Button("6+/7+/iPad", GUILayout.Width(100)))
			{
				// A square output with the camera height as each side.
				ModPrefs.SetInt("HomeShot", "output_width", ModPrefs.GetInt("HomeShot", "height", 0, false));
				ModPrefs.SetInt("HomeShot", "output_height", ModPrefs.GetInt("HomeShot", "height", 0, false));
				captureResolution = ModPrefs.GetString("HomeShot", "output_width", "", false) + "x"
							+ ModPrefs.GetString("HomeShot", "output_height", "", false);
			}
			GUILayout.EndVertical();
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal("box");
			GUILayout.Space(10);
			// The toggle is read from prefs and written back on every layout pass, so the pref
			// always mirrors the checkbox.
			ModPrefs.SetBool("HomeShot", "use_jpeg",
				GUILayout.Toggle(ModPrefs.GetBool("HomeShot", "use_jpeg", false, false), "Use JPEG"));
			ModPrefs.SetBool("HomeShot", "card_watermark",
				GUILayout.Toggle(ModPrefs.GetBool("HomeShot", "card_watermark", false, false), "Card Watermark"));

			GUILayout.EndHorizontal();
			// Only the top 20-pixel strip drags the window; the 10000 width covers any window
			// width.
			GUI.DragWindow(new Rect(0, 0, 10000, 20));
		}

		private void Awake()
		{
			// Takes the first four GUID bytes as a window id, making a clash with other windows'
			// ids unlikely.
			id = BitConverter.ToInt32(Guid.NewGuid().ToByteArray(), 0);
		}

		void Update()
		{
			// GetKeyUp is true only in the frame the key is released, so one press toggles once.
			if (Input.GetKeyUp(KeyCode.Pause) && Hotkey.ModifierKeysSet(true,false,false))
			{
				showGui = !showGui;
			}
		}
	}

	internal class HoneyShotGrid : MonoBehaviour
	{
		private bool showGrid = false;

		void Update()
		{
			// The local ModifierKeysSet needs Control and Alt held and Shift not held.
			if (Input.GetKeyUp(KeyCode.G) && ModifierKeysSet(false, true, true))
			{
				showGrid = !showGrid;
			}
		}

		void OnGUI()
		{
			if (showGrid)
			{
				// Reads the "HomeShot" section; if width or height is 0, the divisions below give
				// NaN or infinity and the box is not meaningful.
				int captureW = ModPrefs.GetInt("HomeShot", "width", 0, false);
				int captureH = ModPrefs.GetInt("HomeShot", "height", 0, false);
				int outputW = ModPrefs.GetInt("HomeShot", "output_width", 0, false);
				int outputH = ModPrefs.GetInt("HomeShot", "output_height", 0, false);
				// For example, with a 3840x2160 camera, a 1920x2160 output and a 1920x1080 screen,
				// anchorW is 960 and boxAnchorW 480, boxW 960, boxH 1080, so the box is centred;
				// an output larger than the camera gives a negative anchor.
				int anchorW = (captureW - outputW) / 2;
				int anchorH = (captureH - outputH) / 2;
				float boxAnchorW = (float)anchorW / captureW * Screen.width;
				float boxAnchorH = (float)anchorH / captureH * Screen.height;
				float boxW = (float)outputW / captureW * Screen.width;
				float boxH = (float)outputH / captureH * Screen.height;
				GUI.Box(new Rect(boxAnchorW, boxAnchorH, boxW, boxH), GUIContent.none);
			}
		}

		private bool ModifierKeysSet(bool shift, bool control, bool alt)
		{
			bool Shift = Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift);
			bool Control = Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl);
			bool Alt = Input.GetKey(KeyCode.RightAlt) || Input.GetKey(KeyCode.LeftAlt);

			// Each modifier must match exactly, so holding an extra one makes the result false;
			// either the left or right key counts.
			return shift == Shift && control == Control && alt == Alt;
		}

	}
}
