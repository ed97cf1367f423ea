using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Diagnostics;
namespace NotificationRouter
{
    /// <summary>
    /// Delegate functions
    /// </summary>
    /// <param name="notification">Notification which is being sent</param>

    public delegate void NotificationDeledate(AbstractNotification notification);
    /// <summary>
    /// Derived routers must register handlers in initializeCallbacks, which runs before any timer
    /// tick.
    /// </summary>
    public abstract class AbstractNotificationRouter
    {
        static private class NativeUtils
        {
            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool QueryPerformanceCounter(out long lpPerformanceCount);


            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool QueryPerformanceFrequency(out long lpFrequency);

            [System.Runtime.InteropServices.DllImport("kernel32", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
            public static extern IntPtr SetThreadAffinityMask(IntPtr handle, IntPtr mask);

            /// <summary>
            /// Get One Tick Count in Counts per Seconds
            /// Used to calculate the total time
            /// </summary>
            /// <returns></returns>
            public static long GetFrequency()
            {
                long temp;
                // A false result means the hardware has no high-resolution counter, so no queue
                // time can be measured.
                if (QueryPerformanceFrequency(out temp) == false)
                {
                    //High Resolution Performance Counter is not supported on the hardware
                    throw new Exception("QueryPerformanceFrequency() failed");
                }
                return temp;

            }

            /// <summary>
            /// Get Resolution Counter from the High Precision Timer
            /// </summary>
            /// <returns></returns>
            public static long GetHiResCounter()
            {

                long temp = 0;
                // The return value is ignored; on failure the counter reads as 0.
                QueryPerformanceCounter(out temp);
                return temp;
            }
        }

        /// <summary>
        /// Update Sequence - Responsible for the communication between Service Sender and Service Reciever.
        /// e.g. (AbstractNotificationRouter::SendNotification() -----> AbstractNotificationRouter::timerProc() ) is a publisher-subscribe message mechanism.
        /// A lock is used to guard the Queue, which stores the pending notifications in a non blocking manner for the senders.
        /// 
        /// Naming Conventions - are expected to be followed
        /// Initilaizes the Callbacks - Each Service has a Callback method
        /// AbstractNotificationRouter::initializeCallbacks() initilizes the event handers - service call backs. Service Recievers need to override this method in order to register the event handlers (methods required by Reciever). 
        /// Naming Convention -->  NotificationType
        /// 
        /// Service Sender gives the Call backl the Notifications --> Queue (performance check) ---> CallbackMap[ CallbackType ]. As it gets the service call back from the Map then sends the notification (message) to the servie reciever.
        /// Notification router finds and invokes the call back defined in the service reciever object.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// This is the Windows Forms timer, so every tick and every handler call runs on the UI
        /// thread that created the router.
        /// </summary>
        private Timer _mTmr;                                                                   // Notification router is a Timer
        private Queue<AbstractNotification> notificationQueue = new Queue<AbstractNotification>();     //FIFO - Notification Queue which stores events at runtime for services in non blocking manner 
        /// <summary>
        /// One handler per type; a second registration for the same type throws from
        /// Dictionary.Add.
        /// </summary>
        private Dictionary<string, NotificationDeledate> _mCallBacks = new Dictionary<string, NotificationDeledate>();
        /// <summary>
        /// Initilaes the Call backs Map
        /// Notification router is a Timer with an interval = 5 MilliSeonds
        /// </summary>
        public AbstractNotificationRouter()
        {
            // Runs inside the base constructor, before derived constructors, so fields set there
            // are not yet assigned when handlers are registered.
            initializeCallbacks();              // Initial step is to populate the call back map with the callback methods
            _mTmr = new Timer();                //Create Timer
            // Messages are delivered in batches at most every 5 ms, so the measured queue time
            // includes up to one timer interval.
            _mTmr.Interval = 5;                 //Notification Router is osolely dependent on the Timer 5 miliseconds .....
            _mTmr.Tick += new EventHandler(timerProc);              //Attaca  method with the Timer Event
            _mTmr.Start();
        }


        protected abstract void initializeCallbacks();
        /// <summary>
        /// Attaches a call back ( event handler / method (s) ) that the service require to react upon the notifications. 
        /// e.g. AutoProbe Service would require Power Off method 
        /// --> AddNotificationListener("POWERHAS",POWER_OFF_method); 
        ///     
        /// Example:
        /// 
        ///         protected override void initializeCallbacks()
        ///         {
        ///             AddNotificationListener("POWERHAS",POWER_OFF_method);   // Adds a new call back into the call back map
        ///             AddNotificationListener("NAME",OTHER_method);
        ///         }
        /// 
        /// </summary>
        /// <param name="notificationType"> User Defined Name </param>
        /// <param name="callback"></param>
        protected void AddNotificationListener(string notificationType, NotificationDeledate callback)   // Controls the call back map: Adds up the new call backs. 
        {
            // A null notificationType throws here.
            _mCallBacks.Add(notificationType, callback);        // Mapping NoitificationType with the CallBack Function.
        }



        private void timerProc(object sender, EventArgs e)              // Timer Call  back method
        {
            timerProc();                                                 // Invokes the Routing Mecanism in order to transmit the notificaitons Route and Call.
        }

        public void SendNotification(AbstractNotification notification)     // Responsible to Set, Lock, Push the Notifications (messages).
        {

            // Senders may call from any thread; the lock keeps Enqueue and the drain loop from
            // touching the queue together.
            lock (_lock)                                            // Locks down, in case another service comes it will simply get added in Queue
            {
                // The receive stamp is taken under the lock, so stamps follow queue order.
                notification.rcvdtime = NativeUtils.GetHiResCounter();   //Performance time counter
                // The frequency is stored per message so RoutingTimeout can turn counts into
                // seconds without calling the router.
                notification.tickCount = NativeUtils.GetFrequency();     
                notificationQueue.Enqueue(notification);                //Cuurent Notification is Queued
            }

        }



        private void timerProc()
        {
            AbstractNotification notification;
            // The whole queue is drained per tick, in FIFO order.
            while (true)                                                            //Dequeue all the notifications in the queue
            {
                lock (_lock)                                                        //LOCK flag again, held only while a notification is taken off the queue
                {
                    if (notificationQueue.Count == 0)
                        break;
                    notification = notificationQueue.Dequeue();                
                }
                // A null NotificationType throws from ContainsKey and stops this tick's drain.
                if (_mCallBacks.ContainsKey(notification.NotificationType))     // Invoke call back method for each notification (message), notification.notificationType maps out the call back method.
                {
                    // Only handled messages get a sent stamp; unhandled ones keep senttime 0.
                    notification.senttime = NativeUtils.GetHiResCounter();      // Performance timer
                    // The handler runs without the lock, so senders on other threads never
                    // wait for it; a message sent while it runs, from any thread, is
                    // delivered in this same loop.
                    _mCallBacks[notification.NotificationType](notification);   // Invokes the Call back ( event handler ). Service given call back method would be invoked
                }
                else 
                {
                    // Messages with no handler are logged and dropped, not re-queued.
                    Trace.TraceError("Event with name {0} not found in Type = {1}.", notification.NotificationType, GetType().Name);
                }
            }
        }
    }
}
