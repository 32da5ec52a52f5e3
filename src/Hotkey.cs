/*
 * Reports whether Shift, Control and Alt are held exactly as requested, with left or right keys
 * counting alike, so a hotkey fires only with its precise modifier combination.
 */
using UnityEngine;

namespace HomeShot
{
    internal class Hotkey
    {
        public static bool ModifierKeysSet(bool shift, bool control, bool alt)
        {
            bool shiftDown = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
            bool controlDown = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
            bool altDown = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
            return shift == shiftDown && control == controlDown && alt == altDown;
        }
    }
}
