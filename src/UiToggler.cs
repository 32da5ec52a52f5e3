/*
 * Toggles every Canvas and the immediate-mode GUI off and on with Shift+Space. Hiding records each
 * canvas's enabled flag and each other behaviour's useGUILayout, switches them off and zeroes
 * GUI.matrix. Showing writes the recorded values back and sets the matrix to identity, so only the
 * state seen at the last hide is restored.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HomeShot
{
    internal class UiToggler : MonoBehaviour
    {
        /// <summary>
        /// Enabled flags recorded at the last hide and written back by ShowUI.
        /// </summary>
        private Dictionary<Canvas, bool> canvasStates = new Dictionary<Canvas, bool>();
        private Dictionary<MonoBehaviour, bool> monoBehaviours = new Dictionary<MonoBehaviour, bool>();
        private bool showUI = true;

        public void UpdateCanvas()
        {
            if (showUI)
            {
                ShowUI();
                return;
            }
            HideUI();
        }

        /// <summary>
        /// Shift+Space with no Ctrl or Alt flips the flag and applies it.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyUp(KeyCode.Space) && ModifierKeysSet(true, false, false))
            {
                showUI = !showUI;
                UpdateCanvas();
            }
        }

        private void HideUI()
        {
            // Clearing first makes each hide record fresh values, so Add never meets keys left
            // over from an earlier hide.
            canvasStates.Clear();
            monoBehaviours.Clear();
            foreach (Canvas canvas in FindObjectsOfType<Canvas>())
            {
                canvasStates.Add(canvas, canvas.enabled);
                canvas.enabled = false;
            }
            foreach (MonoBehaviour behaviour in FindObjectsOfType<MonoBehaviour>())
            {
                if (behaviour != this)
                {
                    monoBehaviours.Add(behaviour, behaviour.useGUILayout);
                    behaviour.useGUILayout = false;
                }
            }
            // A zero matrix scales all GUI drawing to nothing; ShowUI sets identity back rather
            // than a saved matrix.
            GUI.matrix = Matrix4x4.zero;
        }

        private void ShowUI()
        {
            foreach (KeyValuePair<Canvas, bool> entry in canvasStates)
            {
                // Canvases destroyed while hidden are skipped, as are the behaviours below.
                if (entry.Key != null)
                {
                    entry.Key.enabled = entry.Value;
                }
            }
            foreach (KeyValuePair<MonoBehaviour, bool> entry in monoBehaviours)
            {
                if (entry.Key != null)
                {
                    entry.Key.useGUILayout = entry.Value;
                }
            }
            GUI.matrix = Matrix4x4.identity;
        }

        private bool ModifierKeysSet(bool shift, bool control, bool alt)
        {
            bool shiftDown = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
            bool controlDown = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
            bool altDown = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
            return shift == shiftDown && control == controlDown && alt == altDown;
        }
    }
}
