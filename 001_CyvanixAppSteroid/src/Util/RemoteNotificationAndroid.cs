namespace Cyvanix.AppSteroid.Util
{
    /// <summary>
    /// The Android push (GCM) settings the registration uses.
    /// </summary>
    public class RemoteNotificationAndroid
    {
        public static string ProjectNumber { get; protected set; }

        public static void SetIdAndApiKey(string projectNumber, string apiKey)
        {
            ProjectNumber = projectNumber;
        }
    }
}
