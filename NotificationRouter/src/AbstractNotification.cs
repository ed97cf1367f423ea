/*
 * Event data whose type key selects a handler, holding two counter readings and a count rate for
 * timing.
 */
using System;

namespace NotificationRouter
{
    public abstract class AbstractNotification : EventArgs
    {
        public string NotificationType { get; protected set; }
        public long    senttime { get; set; }
        public long rcvdtime { get; set; }
        internal long tickCount { get; set; }

        public double RoutingTimeout
        {
            get { 
                double diff = senttime - rcvdtime;
                // Counts divided by tickCount give seconds: 50000 over 10000000 is 0.005.
                return diff / tickCount;
            }
        }
    }
}
