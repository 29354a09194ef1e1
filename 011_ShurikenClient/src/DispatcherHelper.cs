/*
 * Runs an action once on the given dispatcher after a delay, using a Send-priority timer that
 * stops itself on its first tick.
 */
using System;
using System.Windows.Threading;

namespace ShurikenClient
{
    public static class DispatcherHelper
    {
        public static void DelayInvoke(Dispatcher dispatcher, TimeSpan delay, Action action)
        {
            var delayTimer = new DispatcherTimer(DispatcherPriority.Send, dispatcher) { Interval = delay };
            delayTimer.Tick += (s, e) =>
            {
                delayTimer.Stop();
                action.Invoke();
            };
            delayTimer.Start();
        }
    }
}
