/*
 * Binds a UI Toggle to a stored graphics setting: Awake pushes the stored value into the toggle,
 * and later UpdateValue calls set the toggle and have GraphicsSettings capture and save it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Cyvanix.Dornetro
{
    [RequireComponent(typeof(Toggle))]
    public class SettingToggle : MonoBehaviour
    {
        public GraphicsSettings GraphicsSettings;

        Toggle toggle;
        bool loaded = false;

        void Awake()
        {
            toggle = GetComponent<Toggle>();
            Load();
        }

        void Load()
        {
            loaded = true;
            GraphicsSettings.Get(this)._(i => toggle.isOn = i.Value);
        }

        public void UpdateValue(bool value)
        {
            // Calls that arrive before Awake has run Load are ignored.
            if (!loaded)
                return;
            toggle.isOn = value;
            GraphicsSettings.CaptureAndSave(this);
        }
    }
}
