/*
 * Event data for a subscription change: the old and new types and the user, all fixed at
 * construction. Properties have private setters.
 */
using System;
using Syroza.Selbevio.Data;

namespace Syroza.Selbevio.Net.Secret
{
    public class SubscriptionChangedEventArgs : EventArgs
    {
        public SubscriptionChangedEventArgs(SubscriptionType oldSubType, SubscriptionType newSubType, User user)
        {
            OldSubscription = oldSubType;
            NewSubscription = newSubType;
            User = user;
        }

        public SubscriptionType OldSubscription { get; private set; }

        public SubscriptionType NewSubscription { get; private set; }

        public User User { get; private set; }
    }
}
