using System;
using UnityEngine;

namespace Cyvanix.AppSteroid
{
    /// <summary>
    /// The SDK's community GUI, a scene of its own: ShowGUI records which screens it offers and the
    /// scene to go back to, then loads it.
    /// </summary>
    public class FASGui
    {
        [Flags]
        public enum Mode
        {
            None = 0,
            Forum = 1,
            Leaderboard = 2,
            MyProfile = 4,
            GroupMessage = 8
        }

        public static readonly string CyvanixGUISceneName = "CyvanixAppSteroidGUI";

        public static string ReturnSceneName;

        public static Mode GuiMode { get; protected set; }

        public static void ShowGUI(Mode mode, string returnScene)
        {
            GuiMode = mode;
            ReturnSceneName = returnScene;
            Application.LoadLevel(CyvanixGUISceneName);
        }
    }
}
