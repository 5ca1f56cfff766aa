/*
 * User settings contract covering login credentials, automatic synchronization and its interval,
 * timer alert sound and volume, remote timers, private server ids and cached app version. It also
 * holds the last synchronization time and one synchronization token per data kind, which sync
 * requests read and send to the server. Reload and Reset act on the whole set, and FirstSync,
 * FacebookEmail and an integer UserFlag sit alongside.
 */
using System;

namespace Tornelio.Shared
{
    public interface IUserSettings
    {
        string Email { get; set; }
        string Password { get; set; }

        bool AutomaticSynchronization { get; set; }
        int AutomaticSynchronizationInterval { get; set; }

        TimerSound AlertSound { get; set; }
        float AlertVolume { get; set; }
        bool AllowRemoteTimers { get; set; }
        string PrivateServerId { get; set; }
        string PrivateServerIdCached { get; set; }

        double AppVersionCached { get; set; }

        DateTime LastSynchronization { get; set; }
        string RecipeSynchronizationToken { get; set; }
        string RelatedRecipeSynchronizationToken { get; set; }
        string MenuSynchronizationToken { get; set; }
        string ScheduleSynchronizationToken { get; set; }
        string TagSynchronizationToken { get; set; }
        string ShoppingParserSynchronizationToken { get; set; }
        string ShoppingAisleSynchronizationToken { get; set; }
        string MarketPurchaseSynchronizationToken { get; set; }
        string AppType { get; set; }

        void Reload();
        void Reset();

        bool FirstSync { get; set; }

        string FacebookEmail { get; set; }
        int UserFlag { get; set; }
    }
}
