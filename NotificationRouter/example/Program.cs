/*
 * Queues three price notifications on a router with a single handler, then runs a Windows Forms
 * message loop on the main thread. The handler prints each price with its routing time and exits
 * the loop after the last expected notification has arrived.
 */
using System;
using System.Windows.Forms;
using NotificationRouter;

namespace NotificationRouterExample
{
    /// <summary>
    /// A message the example router knows by its NotificationType.
    /// </summary>
    class PriceNotification : AbstractNotification
    {
        public double Price { get; private set; }

        public PriceNotification(double price)
        {
            NotificationType = "PRICE";
            Price = price;
        }
    }

    /// <summary>
    /// Router with one handler; it leaves the message loop once every notification has arrived.
    /// </summary>
    class PriceRouter : AbstractNotificationRouter
    {
        public int Expected;
        int received;

        /// <summary>
        /// The "PRICE" key must equal the NotificationType that PriceNotification's constructor
        /// sets, or its notifications find no handler.
        /// </summary>
        protected override void initializeCallbacks()
        {
            AddNotificationListener("PRICE", OnPrice);
        }

        void OnPrice(AbstractNotification notification)
        {
            // The cast holds only because "PRICE" is sent here solely as PriceNotification.
            PriceNotification n = (PriceNotification)notification;
            Console.WriteLine("PRICE {0} delivered after {1:F6} s", n.Price, n.RoutingTimeout);
            // The pre-increment counts this delivery first. With three prices, the third call ends
            // the loop.
            if (++received == Expected)
                Application.ExitThread();
        }
    }

    class Program
    {
        static void Main()
        {
            PriceRouter router = new PriceRouter();
            double[] prices = { 101.5, 102.25, 99.75 };
            router.Expected = prices.Length;
            foreach (double price in prices)
                router.SendNotification(new PriceNotification(price));
            // Blocks until OnPrice calls ExitThread, and only then prints the summary line.
            Application.Run();
            Console.WriteLine("All {0} notifications delivered.", prices.Length);
        }
    }
}
