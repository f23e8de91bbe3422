/*
 * Event data pairing one subscription type with a user, both set only by the constructor.
 */
using System;
using Syroza.Selbevio.Data;

namespace Syroza.Selbevio.Net.Secret
{
    public class SubscriptionNagEventArgs : EventArgs
    {
        public SubscriptionNagEventArgs(SubscriptionType subType, User user)
        {
            SubscriptionType = subType;
            User = user;
        }

        public SubscriptionType SubscriptionType { get; private set; }

        public User User { get; private set; }
    }
}
