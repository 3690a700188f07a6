using System;
using System.Threading.Tasks;

namespace EvlaLia.Threads {
    /// <summary>
    /// Runs an action later on a pool thread: Wait.For(time).Then(action) or
    /// Wait.Until(condition).Then(action). The caller does not block.
    /// </summary>
    public class Wait {
        private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(200);

        private readonly TimeSpan Delay;
        private readonly Func<bool> Condition;

        private Wait(TimeSpan delay, Func<bool> condition) {
            Delay = delay;
            Condition = condition;
        }

        public static Wait For(TimeSpan timeSpan) {
            return new Wait(timeSpan, () => true);
        }

        /// <summary>
        /// The condition is tested on a pool thread until it holds.
        /// </summary>
        public static Wait Until(Func<bool> condition) {
            return new Wait(TimeSpan.Zero, condition);
        }

        public void Then(Action action) {
            Task.Run(async () => {
                await Task.Delay(Delay);
                while (!Condition())
                    await Task.Delay(PollInterval);
                action();
            });
        }
    }
}
