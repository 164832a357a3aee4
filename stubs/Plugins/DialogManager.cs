// Stand-in for the native dialog plug-in (a device service): a dialog is put on screen as the object
// "DialogManager/Dialog" holding Title and Message texts and two buttons, Decide and Cancel, labelled as
// SetLabel said. The host's input answers it: a click on a button closes the dialog and calls back true
// (Decide) or false (Cancel).
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogManager : MonoBehaviour
{
    static DialogManager instance;
    string decideLabel = "OK";
    string cancelLabel = "Cancel";

    public static DialogManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject container = new GameObject("DialogManager");
                DontDestroyOnLoad(container);
                instance = container.AddComponent<DialogManager>();
            }
            return instance;
        }
    }

    /// <summary>The labels of the decide and cancel buttons; a submit dialog has no close button.</summary>
    public void SetLabel(string decide, string cancel, string close)
    {
        decideLabel = decide;
        cancelLabel = cancel;
    }

    public void ShowSubmitDialog(string title, string message, Action<bool> callback)
    {
        GameObject dialog = AddText(transform, "Dialog", null);
        AddText(dialog.transform, "Title", title);
        AddText(dialog.transform, "Message", message);
        AddButton(dialog, "Decide", decideLabel, true, callback);
        AddButton(dialog, "Cancel", cancelLabel, false, callback);
    }

    static GameObject AddText(Transform parent, string name, string text)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent, false);
        if (text != null)
        {
            child.AddComponent<Text>().text = text;
        }
        return child;
    }

    static void AddButton(GameObject dialog, string name, string label, bool answer, Action<bool> callback)
    {
        GameObject button = AddText(dialog.transform, name, null);
        AddText(button.transform, "Text", label);
        button.AddComponent<Button>().onClick.AddListener(() =>
        {
            Destroy(dialog);
            callback(answer);
        });
    }
}
