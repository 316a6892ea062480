using Topten.JsonKit;
using Xunit;

namespace Tests.Documents
{
    // The per-state values of a document's objects (ObjectStateCache), as states are saved and
    // loaded.
    public class StateValuesTests
    {
        public sealed class GainState : BehaviourSettings
        {
            [Json("gain")]
            public float gain;
        }

        // An object of a rack with one value kept per state (behaviour bit 1)
        sealed class GainObject : IObjectState<GainState>
        {
            public float Gain;
            public string GetId() => "gainObject";
            public string ObjectKindName => "StateValuesTests.GainObject";
            public GainState SaveState(StateFlags flags) => new GainState { gain = Gain };
            public void LoadState(GainState state, StateFlags flags)
            {
                if (flags.Contains(1))
                    Gain = state.gain;
            }
            public void MergeStates(GainState dest, GainState src, StateFlags flags)
            {
                if (flags.Contains(1))
                    dest.gain = src.gain;
            }
            public void SetModified(bool modified) { }
        }

        [Fact]
        public void EachStateLoadsBackTheValueSavedInIt()
        {
            var obj = new GainObject();
            var states = new ObjectStateCache<GainState>(obj, 1, 1);

            obj.Gain = 0.5f;
            states.SaveState(1);
            obj.Gain = 0.25f;
            states.SaveState(2);

            states.Insert(1, 0, null);
            Assert.Equal(0.5f, obj.Gain);
            states.Insert(2, 0, null);
            Assert.Equal(0.25f, obj.Gain);
        }

        [Fact]
        public void AStateNeverSavedTakesTheLiveValue()
        {
            var obj = new GainObject { Gain = 0.75f };
            var states = new ObjectStateCache<GainState>(obj, 1, 1);

            states.Insert(3, 0, null);
            obj.Gain = 0.1f;
            states.Insert(3, 0, null);

            Assert.Equal(0.75f, obj.Gain);
            Assert.True(states.Contains(3));
        }

        // A binding's scheduling values (behaviour 16) pushed into a saved state, as the states
        // panel's Update All does (ReplaceRange), come back when that state is loaded.
        [Fact]
        public void ABindingsDelayUpdatedIntoAStateLoadsBack()
        {
            var slot = new BindingSlot();
            var states = slot.GetStateManager();
            states.SetFlag(16, true);
            states.SaveState(1);

            slot.SetPreDelay(100);
            states.ReplaceRange(new[] { 1L }, new[] { 16L });
            slot.SetPreDelay(5);
            states.Insert(1, 0, null);

            Assert.Equal(100, slot.GetPreDelay());
        }
    }
}
