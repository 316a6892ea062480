/*
 * Checks that a MIDI hook binding, once subscribed, puts one more message forwarder on the
 * engine's clock after the next GUI pass and takes it off again when released. GuiPasses replaces
 * the thread's synchronization context, so the test decides when posted work runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xunit;

namespace Tests.Engine
{
    // A MIDI hook binding learns its event from live input through a forwarder on the engine's
    // clock, from Subscribe until learning is cancelled.
    [Collection("AppHost")]
    public class MidiHookLearnTests
    {
        // The GUI thread's context: posts wait here until a pass runs them.
        sealed class GuiPasses : SynchronizationContext
        {
            /// <summary>
            /// Posts queue under a lock since they may come from other threads; Posted is released
            /// once per post so the test can wait for one.
            /// </summary>
            readonly List<(SendOrPostCallback, object)> _posts = new List<(SendOrPostCallback, object)>();
            public readonly SemaphoreSlim Posted = new SemaphoreSlim(0);

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (_posts)
                    _posts.Add((d, state));
                Posted.Release();
            }

            /// <summary>
            /// Copies and clears the queue under the lock, then runs the callbacks outside it, so a
            /// callback that posts again queues for the next pass instead of changing the list
            /// being run.
            /// </summary>
            public void RunPass()
            {
                (SendOrPostCallback, object)[] posts;
                lock (_posts)
                {
                    posts = _posts.ToArray();
                    _posts.Clear();
                }
                foreach (var (d, state) in posts)
                    d(state);
            }
        }

        [Fact]
        public void LearningOutlivesTheNextGuiPassAndEndsWhenReleased()
        {
            var host = new AppHost(new SessionOptions { DeviceHandle = new Documents.SongFileTests.DeviceHandle() });
            AppLogger.SetDefault(new AppLogger { Writer = (logger, level, message) => { } });
            AppHost.SetCurrent(host);
            // The previous context is kept so finally can restore it for later tests on this
            // thread.
            var context = SynchronizationContext.Current;
            var gui = new GuiPasses();
            SynchronizationContext.SetSynchronizationContext(gui);
            try
            {
                host.SetAudioDriver(AudioDevice.GetAvailableDrivers().Single(d => d.GetDeviceType() == AudioBackendKind.WASAPIOut));
                host.StartEngine();
                var hooks = new ObservableItemHost(false);
                hooks.SetParentItem(new MessageForwarder());
                var binding = new MidiHookBinding(() => hooks);
                // Baseline count, since the clock may already hold forwarders.
                int forwarders = host.GetClock().GetItems().OfType<MessageForwarder>().Count();

                binding.Subscribe(() => { });
                // Wait gives false after 1000 ms with nothing posted; the result is ignored, so a
                // missing post shows up as a wrong count.
                gui.Posted.Wait(1000);
                gui.RunPass();
                Assert.Equal(forwarders + 1, host.GetClock().GetItems().OfType<MessageForwarder>().Count());

                // Releasing the binding through Refresh3 must take its forwarder back off the
                // clock.
                binding.Refresh3();
                Assert.Equal(forwarders, host.GetClock().GetItems().OfType<MessageForwarder>().Count());
                host.StopEngine();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
                host.Dispose();
                AppHost.SetCurrent(null);
            }
        }
    }
}
