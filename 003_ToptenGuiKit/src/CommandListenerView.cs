using System;
using Topten.GuiKit.Translation;

namespace Topten.GuiKit
{
	/// <summary>
	/// A special view for receiving command target invocations. Only useful
	/// for use with view controllers.
	/// </summary>
	public class CommandListenerView : View
	{
		public CommandListenerView()
		{
			// The view has zero size, so it is present in the tree only for automation.
			Width = 0;
			Height = 0;
			Id = "commandListener";
		}

		/// <summary>
		/// As a convenience for testing, the string value can be anything
		/// </summary>
		public string Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
			}
		}

		/// <summary>
		/// Invoke the command using a SyncContext on the containing window
		/// </summary>
		public void Invoke()
		{
			// ContainingWindow must be set, or this dereference throws.
			if (!ContainingWindow.Enabled)
			{
				throw new InvalidOperationException("Can't invoke command when containing window isn't enabled");
			}

			OnInvoke();
		}

		/// <summary>
		/// Called to tell this view that the command view is about to be invoked
		/// </summary>
		protected virtual void OnInvoke()
		{
			// No explicit delegate, dispatch to containing window
			if (Invoked == null)
			{
				// Without a delegate, the window's command target runs the command named by Value.
				// If none is found, nothing happens.
				if (ContainingWindow is Window w)
				{
					var target = w.GetCommandTarget(_value);
					if (target != null)
					{
						target.ExecuteCommand(_value, null);
						return;
					}
				}
			}
			else
			{
				// Dispatch to explicit delegate
				Invoked?.Invoke(_value);
			}
		}

		/// <summary>
		/// Event fires when invoked
		/// </summary>
		public Action<string> Invoked;

		/// <summary>
		/// Create the automatin peer for this view
		/// </summary>
		/// <returns>The automation peer</returns>
		protected override AutomationPeerView OnCreateAutomationPeer()
		{
			return new AutomationCommandListener(this);
		}

		private class AutomationCommandListener : AutomationPeerView<CommandListenerView>, IAutomationPatternValue, IAutomationPatternInvoke
		{
			public AutomationCommandListener(CommandListenerView owner) : base(owner)
			{
			}

			protected override string GetName()
			{
				return Owner.Name ?? "Command Listener".T();
			}

			protected override string GetClassName()
			{
				return "CommandListener";
			}

			protected override bool GetIsControl()
			{
				return true;
			}

			string IAutomationPatternValue.GetValue()
			{
				return Owner.Value;
			}

			void IAutomationPatternValue.SetValue(string value)
			{
				Owner.Value = value;
			}

			bool IAutomationPatternValue.GetIsReadOnly()
			{
				return false;
			}

			string IAutomationPatternInvoke.GetAcceleratorKey()
			{
				return null;
			}

			void IAutomationPatternInvoke.Invoke()
			{
				// Invoke is posted rather than called, so an automation call does not run the
				// command reentrantly.
				PostedCallback.Invoke(Owner.Invoke);
			}
		}

		private string _value;
	}
}
