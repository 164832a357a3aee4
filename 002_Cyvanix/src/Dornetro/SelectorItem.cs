/*
 * Shows one demo entry in the selector list: Refresh copies the entry's name, description and
 * enabled state into the UI, and Click asks the owning DemoSelector to load the entry's level.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Cyvanix.Dornetro
{
    [AddComponentMenu("Dornetro/SelectorItem")]
    public class SelectorItem : MonoBehaviour
    {
        public Button Button;
        public Text Name;
        public Text Descripton;
        /// <summary>
        /// Not serialized; DemoSelector.CreateItems assigns both fields before calling Refresh.
        /// </summary>
        [System.NonSerialized]
        public DemoSelector.Button ButtonSetting;
        [System.NonSerialized]
        public DemoSelector Selector;

        public Color EnabledDescriptonColor = Color.black;
        public Color DisabledDescriptonColor = Color.red;

        public void Refresh()
        {
            ButtonSetting._(s =>
            {
                Button.gameObject.SetActive(false);
                Button.interactable = s.Enabled;
                Button.gameObject.SetActive(true);
                Name.text = s.Name;
                Descripton.text = s.Description;
                // Disabled entries get DisabledDescriptonColor and a non-interactable button.
                Descripton.color = s.Enabled ? EnabledDescriptonColor : DisabledDescriptonColor;
            });
        }

        public void Click()
        {
            Selector._(selector =>
            {
                selector.OpenLevel(this);
            });
        }
    }
}
