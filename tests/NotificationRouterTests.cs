/*
 * Exercises the notification router from the test thread. Each test sends notifications and then
 * pumps Windows Forms messages until the expected deliveries arrive or five seconds pass.
 * TestRouter records every TICK it gets. Number 100 makes it send a follow-up from inside the
 * handler, and number 200 makes it send one from a worker thread while the handler waits. The
 * tests check delivery order and timing fields, that unknown types are dropped, that re-entrant
 * and cross-thread sends arrive, and that a second handler for one type throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using NotificationRouter;
using Xunit;

namespace Tests
{
    public class NotificationRouterTests
    {
        class TestNotification : AbstractNotification
        {
            public int No;
            public TestNotification(string type, int no) { NotificationType = type; No = no; }
        }

        class TestRouter : AbstractNotificationRouter
        {
            public readonly List<TestNotification> Received = new List<TestNotification>();

            protected override void initializeCallbacks()
            {
                // The router hands handlers the base type, so the lambda casts back to read No.
                AddNotificationListener("TICK", n => OnTick((TestNotification)n));
                // Fields of the derived class are not yet set here, so the flag comes from a static.
                if (RegisterTwice)
                    AddNotificationListener("TICK", n => { });
            }

            void OnTick(TestNotification n)
            {
                Received.Add(n);
                // Sent while still inside a delivery, so the test can check that re-entrant sends
                // are queued and later delivered.
                if (n.No == 100)
                    SendNotification(new TestNotification("TICK", 101));
                if (n.No == 200)
                {
                    // The handler blocks in Join for up to 2000 ms. WorkerFinished is true only if
                    // the worker's SendNotification returned without needing this thread to pump.
                    var worker = new Thread(() => SendNotification(new TestNotification("TICK", 201)));
                    worker.Start();
                    WorkerFinished = worker.Join(2000);
                }
            }

            public bool WorkerFinished;

            /// <summary>
            /// ThreadStatic gives each test thread its own flag, so one test setting it cannot
            /// affect routers built on other threads.
            /// </summary>
            [ThreadStatic] public static bool RegisterTwice;
        }

        /// <summary>
        /// Delivery happens only while messages are pumped, so DoEvents runs until done is true or
        /// 5000 ms pass. The final assert then fails with "timed out".
        /// </summary>
        static void PumpUntil(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 5000)
                Application.DoEvents();
            Assert.True(done(), "timed out");
        }

        [Fact]
        public void HandlerReceivesNotificationsInOrderWithTimes()
        {
            var router = new TestRouter();
            var sent = new[] { new TestNotification("TICK", 1), new TestNotification("TICK", 2), new TestNotification("TICK", 3) };
            foreach (var n in sent)
                router.SendNotification(n);
            PumpUntil(() => router.Received.Count == 3);

            // TestNotification does not override Equals, so this checks that the same objects
            // arrived in sending order.
            Assert.Equal(sent, router.Received);
            foreach (var n in sent)
            {
                Assert.True(n.rcvdtime > 0);
                Assert.True(n.senttime >= n.rcvdtime);
                Assert.True(n.RoutingTimeout >= 0);
            }
        }

        [Fact]
        public void NotificationWithoutHandlerIsDroppedAndTheNextStillArrives()
        {
            var router = new TestRouter();
            var unknown = new TestNotification("UNKNOWN", 1);
            router.SendNotification(unknown);
            router.SendNotification(new TestNotification("TICK", 2));
            PumpUntil(() => router.Received.Count == 1);

            Assert.Equal(2, router.Received[0].No);
            // A senttime still at 0 shows the unhandled notification was never stamped as
            // delivered.
            Assert.Equal(0, unknown.senttime);
        }

        [Fact]
        public void NotificationSentFromAHandlerIsDeliveredToo()
        {
            var router = new TestRouter();
            router.SendNotification(new TestNotification("TICK", 100));
            PumpUntil(() => router.Received.Count == 2);
            Assert.Equal(101, router.Received[1].No);

            // A handler that waits for a worker thread's send must not block it.
            router.SendNotification(new TestNotification("TICK", 200));
            PumpUntil(() => router.Received.Count == 4);
            Assert.True(router.WorkerFinished);
            Assert.Equal(201, router.Received[3].No);
        }

        [Fact]
        public void SecondHandlerForTheSameTypeThrows()
        {
            TestRouter.RegisterTwice = true;
            try
            {
                Assert.Throws<ArgumentException>(() => new TestRouter());
            }
            finally
            {
                // Resetting the flag in finally keeps later tests on this thread from registering
                // twice, even if the assertion fails.
                TestRouter.RegisterTwice = false;
            }
        }
    }
}
