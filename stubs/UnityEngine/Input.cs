// Stand-in for the Unity engine (UnityEngine.dll): the keyboard, the screen and immediate-mode GUI.
// Nothing is painted: each GUI control prints one line of what it draws.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        Space,
        BackQuote,
        G,
        S,
        CapsLock,
        Pause,
        LeftShift,
        RightShift,
        LeftControl,
        RightControl,
        LeftAlt,
        RightAlt
    }

    /// <summary>
    /// The keyboard as it stands in this frame.
    /// </summary>
    public static class Input
    {
        private static KeyCode[] heldKeys = new KeyCode[0];
        private static KeyCode releasedKey = KeyCode.None;

        /// <summary>
        /// Sets the keys held in this frame and the one released in it.
        /// </summary>
        public static void SetFrame(KeyCode[] held, KeyCode released)
        {
            heldKeys = held;
            releasedKey = released;
        }

        public static bool GetKey(KeyCode key)
        {
            return heldKeys.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return key != KeyCode.None && key == releasedKey;
        }
    }

    public static class Screen
    {
        public static int width
        {
            get { return 1920; }
        }

        public static int height
        {
            get { return 1080; }
        }
    }

    /// <summary>
    /// A 4x4 transform matrix.
    /// </summary>
    public struct Matrix4x4
    {
        private readonly float[] values;

        private Matrix4x4(float diagonal)
        {
            values = new float[16];
            for (int i = 0; i < 4; i++)
            {
                values[i * 5] = diagonal;
            }
        }

        public static Matrix4x4 zero
        {
            get { return new Matrix4x4(0f); }
        }

        public static Matrix4x4 identity
        {
            get { return new Matrix4x4(1f); }
        }

        public override bool Equals(object other)
        {
            return other is Matrix4x4 && values.SequenceEqual(((Matrix4x4)other).values);
        }

        public override int GetHashCode()
        {
            return values.Sum().GetHashCode();
        }
    }

    public enum TextAnchor
    {
        MiddleCenter
    }

    /// <summary>
    /// How a control looks.
    /// </summary>
    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            alignment = other.alignment;
        }
    }

    public class GUISkin
    {
        public GUIStyle textField { get; } = new GUIStyle();
    }

    public class GUIContent
    {
        public static GUIContent none { get; } = new GUIContent();
    }

    public class GUILayoutOption
    {
    }

    /// <summary>
    /// Immediate-mode GUI. Nothing is drawn, and so nothing pressed, while matrix is Matrix4x4.zero.
    /// </summary>
    public static class GUI
    {
        public delegate void WindowFunction(int id);

        private static string pressedLabel;

        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static GUISkin skin { get; } = new GUISkin();

        /// <summary>
        /// Presses the button or toggle with this label in this frame; null presses none.
        /// </summary>
        public static void Press(string label)
        {
            pressedLabel = label;
        }

        /// <summary>
        /// Prints what a control draws; false when nothing is drawn.
        /// </summary>
        internal static bool Draw(string control, string text)
        {
            if (matrix.Equals(Matrix4x4.zero))
            {
                return false;
            }
            Console.WriteLine("GUI " + control + ": " + text);
            return true;
        }

        internal static bool IsPressed(string label)
        {
            return label == pressedLabel;
        }

        public static void Box(Rect position, GUIContent content)
        {
            Draw("box", position.ToString());
        }

        public static void DragWindow(Rect position)
        {
        }
    }

    /// <summary>
    /// Immediate-mode GUI laid out automatically; layout groups and sizes do not change what is drawn.
    /// </summary>
    public static class GUILayout
    {
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text)
        {
            GUI.Draw("window", text);
            func(id);
            return screenRect;
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            GUI.Draw("label", text);
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.Draw("label", text);
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return GUI.Draw("button", text) && GUI.IsPressed(text);
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            return GUI.Draw("toggle", text + " = " + (value ? "on" : "off")) && GUI.IsPressed(text) ? !value : value;
        }

        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption();
        }

        public static void Space(float pixels)
        {
        }

        public static void BeginHorizontal(string style, params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginVertical(string style, params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }
    }
}
