/*
 * Both public reads build a path and go through the private GetStatList, which sends a GET through
 * ServiceCall.Send and parses the stats list.
 */
using System;
using System.Collections.Generic;
using Cyvanix.AppSteroid.Models;
using Cyvanix.AppSteroid.Util;

namespace Cyvanix.AppSteroid.Services
{
    /// <summary>
    /// The play statistics (launch count and play time) the server keeps per user.
    /// </summary>
    public class PlayStatsService
    {
        protected FASClient client;

        public PlayStatsService(FASClient client)
        {
            this.client = client;
        }

        public void GetStatList(string[] userIds, Action<IList<Stat>, ListMeta, Error> callback)
        {
            // The ids are joined before escaping, so the commas are escaped too: {"a", "b"} is
            // sent as user_ids=a%2Cb, and an empty array as user_ids= with nothing after it.
            GetStatList("/stats?user_ids=" + ServiceCall.Escape(string.Join(",", userIds)), callback);
        }

        public void GetAccountStat(Action<IList<Stat>, ListMeta, Error> callback)
        {
            GetStatList("/account/stats", callback);
        }

        void GetStatList(string path, Action<IList<Stat>, ListMeta, Error> callback)
        {
            // When the request fails, the callback gets an empty list and a null meta rather than
            // a null list.
            ServiceCall.Send(client, WebClientRunner.Get, path, null, (string text) =>
            {
                IList<Stat> stats;
                ListMeta meta;
                Error error;
                Stat.ParseJsonStatList(text, out stats, out meta, out error);
                callback(stats, meta, error);
            }, (Error error) => callback(new List<Stat>(), null, error));
        }
    }
}
