/*
 * Gathers one session's state. The constructor makes a fresh AccessToken and one instance of every
 * service, and hands each service this client, so all services read and update the same User and
 * token through it. User starts null and is set from outside the class. The token and service
 * properties can be replaced only by this class or a subclass. Nothing here talks to the server.
 */
using Cyvanix.AppSteroid.Models;
using Cyvanix.AppSteroid.Services;

namespace Cyvanix.AppSteroid
{
    /// <summary>
    /// The session of the FAS object: the logged-in user, the access token, and one instance of each
    /// service, made for this client.
    /// </summary>
    public class FASClient
    {
        public FASClient(FAS fas)
        {
            // Made before any service, so a service that reaches AccessToken through the client,
            // even from its own constructor, never finds null.
            AccessToken = new AccessToken();
            UserService = new UserService(this);
            AdvertisementService = new AdvertisementService(this);
            AppsService = new AppsService(this);
            CustomMessageService = new CustomMessageService(this);
            DirectMessageService = new DirectMessageService(this);
            LeaderboardService = new LeaderboardService(this);
            MatchMakingService = new MatchMakingService(this);
            NotificationService = new NotificationService(this);
            PlayStatsService = new PlayStatsService(this);
            StickerService = new StickerService(this);
            KeyValueDataStorageService = new KeyValueDataStorageService(this);
        }

        public User User { get; set; }
        public AccessToken AccessToken { get; protected set; }

        public UserService UserService { get; protected set; }
        public AdvertisementService AdvertisementService { get; protected set; }
        public AppsService AppsService { get; protected set; }
        public CustomMessageService CustomMessageService { get; protected set; }
        public DirectMessageService DirectMessageService { get; protected set; }
        public LeaderboardService LeaderboardService { get; protected set; }
        public MatchMakingService MatchMakingService { get; protected set; }
        public NotificationService NotificationService { get; protected set; }
        public PlayStatsService PlayStatsService { get; protected set; }
        public StickerService StickerService { get; protected set; }
        public KeyValueDataStorageService KeyValueDataStorageService { get; protected set; }
    }
}
