/*
 * Static pass-throughs to the play-stats service: one fetches stats for the given user ids, the
 * other for the account, and both return a list, list metadata and an error.
 */
using UnityEngine;
using System;
using Cyvanix.AppSteroid.Models;
using System.Collections.Generic;

namespace Cyvanix.AppSteroid 
{
	/// <summary>
	/// プレイ統計用のクラス
	/// </summary>
	public class FASPlayStats : MonoBehaviour 
	{
	    public static void GetStatList(string[] userIds 
            , Action<IList<Stat>, ListMeta, Error> callback)
	    {
			FAS.Instance.Client.PlayStatsService.GetStatList(userIds, callback);
	    }

        public static void GetAccountStat(Action<IList<Stat>, ListMeta, Error> callback)
        {
			FAS.Instance.Client.PlayStatsService.GetAccountStat(callback);
        }
	}
}
