/*
 * Routes commands to methods marked with CommandAttribute, CommandStateAttribute and
 * CommandTextAttribute. It does this by reflecting over registered targets and building a table
 * that maps each id to its execute, state and menu-text delegates. Several targets can share one
 * dispatcher; when a later registration uses the same id, its delegate replaces the earlier one.
 * Queries then come from the table alone. CommandAuth is checked before state and execution but
 * not before menu text.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Topten.GuiKit
{
    /// <summary>
    /// A command target that routes commands to methods marked with
    /// command attributes on one or more target objects
    /// </summary>
    public class CommandDispatcher : ICommandTarget
    {
        /// <summary>
        /// One entry per command id, with case-sensitive keys; its delegates may come from
        /// different methods or even different targets.
        /// </summary>
        Dictionary<string, CommandInfo> _commandInfos = new Dictionary<string, CommandInfo>();

        public CommandDispatcher()
        {
        }

        public CommandDispatcher(object target)
        {
            AddTarget(target);
        }

        public CommandDispatcher(object target, Type targetType)
        {
            AddTarget(target, targetType);
        }

        public void AddTarget(object target)
        {
            // A null target throws here from GetType.
            AddTarget(target, target.GetType());
        }

        /// <summary>
        /// Passing a base type of the target limits the scan to that type and its ancestors.
        /// </summary>
        public void AddTarget(object target, Type targetType)
        {
            // Walks from the base types to the most derived. A later registration for the same id
            // overwrites the earlier delegate, so a derived method wins over a base method.
            var types = new Stack<Type>();
            for (; targetType != null; targetType = targetType.BaseType)
                types.Push(targetType);
            while (types.Count != 0)
            {
                targetType = types.Pop();
                // Instance methods of any visibility are scanned, private ones included, and each
                // type's own declarations are visited once.
                foreach (var method in targetType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Command handlers
                    foreach (CommandAttribute attr in method.GetCustomAttributes(typeof(CommandAttribute), true))
                    {
                        var info = CreateInfo(attr.id);
                        // Context sensitivity comes from the execute attribute; a later execute
                        // attribute for the same id overwrites it.
                        info.contextSensitive = attr.ContextSensitive;
                        // The parameter count picks the wrapper. Save() ignores both arguments,
                        // Open(string id) receives the id, and a two-parameter method must be void
                        // (string, object), or CreateDelegate throws ArgumentException.
                        switch (method.GetParameters().Length)
                        {
                            case 0:
                                var handler0 = (Action)Delegate.CreateDelegate(typeof(Action), target, method);
                                info.handler = (id, param) => handler0();
                                break;

                            case 1:
                                var handler1 = (Action<string>)Delegate.CreateDelegate(typeof(Action<string>), target, method);
                                info.handler = (id, param) => handler1(id);
                                break;

                            case 2:
                                info.handler = (Action<string, object>)Delegate.CreateDelegate(typeof(Action<string, object>), target, method);
                                break;

                            default:
                                // Throwing here aborts the rest of the scan, but ids already added
                                // to the table stay registered.
                                throw new InvalidOperationException("Command handler has unsupported number of parameters");
                        }
                    }

                    // Command state handlers
                    foreach (CommandStateAttribute attr in method.GetCustomAttributes(typeof(CommandStateAttribute), true))
                    {
                        var info = CreateInfo(attr.id);
                        switch (method.GetParameters().Length)
                        {
                            case 0:
                                // State methods must return CommandState, with no parameter or a
                                // single string id.
                                var state0 = (Func<CommandState>)Delegate.CreateDelegate(typeof(Func<CommandState>), target, method);
                                info.stateHandler = id => state0();
                                break;

                            case 1:
                                info.stateHandler = (Func<string, CommandState>)Delegate.CreateDelegate(typeof(Func<string, CommandState>), target, method);
                                break;

                            default:
                                throw new InvalidOperationException("Command state handler has unsupported number of parameters");
                        }
                    }

                    // Command menu text handlers
                    foreach (CommandTextAttribute attr in method.GetCustomAttributes(typeof(CommandTextAttribute), true))
                    {
                        var info = CreateInfo(attr.id);
                        switch (method.GetParameters().Length)
                        {
                            case 0:
                                var text0 = (Func<string>)Delegate.CreateDelegate(typeof(Func<string>), target, method);
                                info.menuTextHandler = id => text0();
                                break;

                            case 1:
                                info.menuTextHandler = (Func<string, string>)Delegate.CreateDelegate(typeof(Func<string, string>), target, method);
                                break;

                            default:
                                throw new InvalidOperationException("Command text handler has unsupported number of parameters");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True for any id named by any of the three attributes, even one with only a state or text
        /// handler.
        /// </summary>
        public bool IsKnownCommand(string id)
        {
            return _commandInfos.ContainsKey(id);
        }

        public CommandState GetCommandState(string id)
        {
            // A null id is reported as Supported, while ExecuteCommand refuses it.
            if (id == null)
                return CommandState.Supported;

            if (!CommandAuth.IsCommandAuthorized(id))
                return CommandState.Unsupported;

            if (!_commandInfos.TryGetValue(id, out var info))
                return CommandState.Unsupported;

            // Supported is always added for a registered id. For example, a context-sensitive
            // command whose state handler returns Checked yields Checked, ContextSensitive and
            // Supported. An id with no state handler starts from Unsupported before the flags are
            // added.
            var state = info.stateHandler != null ? info.stateHandler(id) : CommandState.Unsupported;
            if (info.contextSensitive)
                state |= CommandState.ContextSensitive;
            return state | CommandState.Supported;
        }

        public bool ExecuteCommand(string id, object param)
        {
            if (id == null)
                return false;

            if (!CommandAuth.IsCommandAuthorized(id))
                return false;

            // An id registered only through state or text attributes has no handler and returns
            // false.
            if (_commandInfos.TryGetValue(id, out var info) && info.handler != null)
            {
                info.handler(id, param);
                return true;
            }

            return false;
        }

        public string GetCommandMenuText(string id)
        {
            // Unlike state and execution, no authorization check happens here; a null id makes
            // TryGetValue throw ArgumentNullException.
            if (_commandInfos.TryGetValue(id, out var info) && info.menuTextHandler != null)
                return info.menuTextHandler(id);
            return null;
        }

        /// <summary>
        /// Returning the existing entry lets execute, state and text attributes for the same id
        /// build up on one record.
        /// </summary>
        CommandInfo CreateInfo(string id)
        {
            if (_commandInfos.TryGetValue(id, out var info))
                return info;

            info = new CommandInfo() { commandId = id };
            _commandInfos.Add(id, info);
            return info;
        }

        class CommandInfo
        {
            public string commandId;
            public bool contextSensitive;
            public Action<string, object> handler;
            public Func<string, CommandState> stateHandler;
            public Func<string, string> menuTextHandler;
        }
    }
}
