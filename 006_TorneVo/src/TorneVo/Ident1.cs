/*
 * Calls TimerHandler once a second on thread-pool threads, using a single static timer that Start
 * creates and Stop disposes.
 */
using TorneVo.IComponents;
using TorneVo.IComponents.Ident1Protocol;
using System.Threading;
using TorneVo.Events;

class Timer
{
    private static bool started;
    private static TimerCallback tm;
    private static System.Threading.Timer timer;
    public static EmptyHandler TimerHandler;

    public static void Start()
    {
        // Repeated calls keep only the first timer.
        if (started)
            return;
        started = true;
        tm = new TimerCallback(Count);
        // A due time of 0 sends the first tick at once.
        timer = new System.Threading.Timer(tm, null, 0, 1000);
    }

    private static void Count(object obj)
    {
        if (TimerHandler != null)
            TimerHandler();
    }

    public static void Stop()
    {
        timer.Dispose();
        started = false;
    }
}

namespace TorneVo
{
    class ComBackgrd1
    {

    }
}
