/*
 * Looks up the handler for a command by walking a chain of contexts outward, from GetContext
 * through GetOuterContext until it reaches null. Each context is either a command target itself or
 * provides one for the given id. The first target that reports the command as Supported or
 * Disabled answers every query; with none, the results are Unsupported, false and null. Both
 * delegates must be assigned before any call.
 */
using System;

namespace Topten.GuiKit
{
    /// <summary>
    /// A command target that walks outwards through a chain of contexts
    /// until one of them handles the command
    /// </summary>
    public class BubblingCommandTarget<T> : ICommandTarget
    {
        public Func<T> GetContext;
        public Func<T, T> GetOuterContext;

        public BubblingCommandTarget()
        {
        }

        ICommandTarget FindCommandTarget(string id)
        {
            for (var context = GetContext(); context != null; context = GetOuterContext(context))
            {
                var target = context as ICommandTarget;
                if (target == null && context is IProvideCommandTarget provider)
                    target = provider.GetCommandTarget(id);

                if (target == null)
                    continue;

                var state = target.GetCommandState(id);
                // A target reporting Disabled without Supported still claims the command, so outer
                // contexts are never consulted for it.
                if ((state & CommandState.Supported) != 0 || (state & CommandState.Disabled) != 0)
                    return target;
            }

            return null;
        }

        public CommandState GetCommandState(string id)
        {
            var target = FindCommandTarget(id);
            if (target != null)
                return target.GetCommandState(id);
            return CommandState.Unsupported;
        }

        public bool ExecuteCommand(string id, object param)
        {
            // Returns true once a claiming target is found, whatever that target's own
            // ExecuteCommand returns.
            var target = FindCommandTarget(id);
            if (target == null)
                return false;

            target.ExecuteCommand(id, param);
            return true;
        }

        public string GetCommandMenuText(string id)
        {
            return FindCommandTarget(id)?.GetCommandMenuText(id);
        }
    }
}
