/*
 * Raises TimerHandler about once a second on a thread-pool thread through System.Threading.Timer,
 * firing first with no delay. Start has effect only on its first call, and Stop disposes the
 * timer.
 */
using System;
using System.Threading;

namespace Zenvofen.SelvaTec
{
    class TimerApp
    {
        private static bool started = false;

        private static TimerCallback tm;
        private static Timer timer;

        public static Events.EmptyHandler TimerHandler;

        public static void Start()
        {
            if (started == true) return;

            started = true;

            tm = new TimerCallback(Count);
            timer = new Timer(tm, null , 0, 1000);
        }

        private static void Count(Object obj)
        {
            if (TimerHandler != null) TimerHandler();
        }

        public static void Stop()
        {
            timer.Dispose();
        }
    }
}
