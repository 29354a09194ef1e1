/*
 * Runs an action once, after a delay, on the thread of a given Dispatcher, using a one-shot
 * DispatcherTimer at Send priority.
 */
using System;
using System.Windows.Threading;

namespace Shuriken
{
    /// <summary>
    /// Dispatcherヘルパ
    /// </summary>
    public static class DispatcherHelper
    {
        /// <summary>
        /// 遅延実行
        /// </summary>
        /// <param name="dispatcher">Dispatcher</param>
        /// <param name="delay">遅延時間</param>
        /// <param name="action">メインスレッドで実行するアクション</param>
        public static void DelayInvoke(Dispatcher dispatcher, TimeSpan delay, Action action)
        {
            var delayTimer = new DispatcherTimer(
                DispatcherPriority.Send,
                dispatcher);

            delayTimer.Interval = delay;
            delayTimer.Tick += (s, e) =>
            {
                // The timer is stopped before the action runs, so it cannot tick again and the
                // action runs once even if it throws.
                delayTimer.Stop();
                action();
            };
            delayTimer.Start();
        }
    }
}
