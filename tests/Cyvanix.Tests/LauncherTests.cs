/*
 * Starts the player on a fresh state folder and checks that the launcher hands over to the Main
 * scene. It covers two paths: straight through when the expansion file came with the install, and
 * through the download button when GooglePlayDownloader reports that it did not.
 */
using System.IO;
using Cyvanix.Player;
using UnityEngine;
using Xunit;

namespace Cyvanix.Tests
{
    [Collection("Unity")]
    public class LauncherTests
    {
        [Fact]
        public void LauncherGoesOnToMainThroughTheObbCheck()
        {
            Program.Start(Program.FindRoot(), Play.NewState());
            Host.Run(1f);
            Assert.Equal("Main", Application.loadedLevelName);
            Assert.Null(Host.Find("Launcher"));
        }

        [Fact]
        public void MissingExpansionFileIsFetchedByTheDownloadButton()
        {
            // The flag is static, so the finally block sets it back to true and later tests in the
            // collection start with the file present.
            GooglePlayDownloader.DeliveredWithInstall = false;
            try
            {
                Program.Start(Program.FindRoot(), Play.NewState());
                Host.Run(0.5f);
                Assert.Equal("Launcher", Application.loadedLevelName);
                Assert.True(Host.Find("Launcher/StartDownloadButton").activeSelf);
                // TextWriter.Null discards whatever the click command writes.
                Program.Execute("click Launcher/StartDownloadButton", TextWriter.Null);
                Host.Run(0.5f);
                Assert.Equal("Main", Application.loadedLevelName);
            }
            finally
            {
                GooglePlayDownloader.DeliveredWithInstall = true;
            }
        }
    }
}
