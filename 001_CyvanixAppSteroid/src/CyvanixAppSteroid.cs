using System.Collections;
using Cyvanix.AppSteroid.Models;
using UnityEngine;

namespace Cyvanix.AppSteroid
{
    /// <summary>
    /// The scene component that starts the SDK: it takes the settings asset (FASSettings in
    /// Resources) as FASConfig.Instance and calls FAS.Init; once the host is provisioned and the app's
    /// preference (the default user name a sign-up sends) is loaded, it logs this device's user in,
    /// retrying every 5 seconds until that succeeds.
    /// </summary>
    public class CyvanixAppSteroid : MonoBehaviour
    {
        void Awake()
        {
            if (FASConfig.Instance == null)
            {
                FASConfig.Instance = (FASConfig)Resources.Load(FASConfig.fasSettingAssetName);
            }
            FAS.Init();
        }

        IEnumerator Start()
        {
            if (FAS.Instance == null)
            {
                yield break;
            }
            while (!FAS.Initialized || FAS.AppPreference.DefaultUserName == null)
            {
                yield return null;
            }
            while (!FASUser.IsLoggedIn())
            {
                bool answered = false;
                FASUser.RelogIn((Error error) =>
                {
                    answered = true;
                    if (error != null && FASConfig.Instance.logLevel <= FAS.LogLevels.Error)
                    {
                        Debug.LogError(error.ToString());
                    }
                });
                while (!answered)
                {
                    yield return null;
                }
                if (!FASUser.IsLoggedIn())
                {
                    yield return new WaitForSeconds(5f);
                }
            }
        }
    }
}
