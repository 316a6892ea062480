/*
 * Steps a loop mode through Auto, Break, LoopOnce and Loop, and any other value, Loop included,
 * goes back to Auto to close the cycle.
 */
using Cantabile.Core;

static class LoopModeExtensions
{
    // Implements the looping state machine
    public static LoopMode Next(this LoopMode state)
    {
        switch (state)
        {
            case LoopMode.Auto:
                return LoopMode.Break;

            case LoopMode.Break:
                return LoopMode.LoopOnce;

            case LoopMode.LoopOnce:
                return LoopMode.Loop;

            default:
                return LoopMode.Auto;
        }
    }
}
