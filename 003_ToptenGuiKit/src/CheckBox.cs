using System;

namespace Topten.GuiKit
{
	/// <summary>
	/// A control to display a clickable on/off boolean indicator.
	/// </summary>
	public class CheckBox : TextView, IMnemonicBehaviour
	{
		/// <summary>
		/// Initialize a new instance of a Checkbox.
		/// </summary>
		/// <param name="caption">The label to display next to the checkbox.</param>
		public CheckBox(string caption = "")
			: base(caption)
		{
			// The checkbox takes keyboard focus and sits in the tab order, and mnemonics in the
			// caption are enabled.
			ThemeClass = "CheckBox";
			TakesFocus = true;
			TabStop = true;
			HasMnemonics = true;
			Gravity = Gravity.LeftCenter;
			MarginTop = 2;
			MarginBottom = 2;
		}

		/// <summary>
		/// Triggered when the user clicks or otherwise modifies the value of this control.
		/// </summary>
		public Action Click;

		/// <summary>
		/// Sets/gets the boolean On/Off state of the checkbox.
		/// </summary>
		public bool Checked
		{
			// The indeterminate state reads as false here. Setting this always clears the
			// indeterminate state, because it goes through Value.
			get { return Value ?? false; }
			set { Value = value; }
		}

		/// <summary>
		/// Get/set the state of the checkbox.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This a tri-state property with values of <see langword="null"/>, <see langword="true"/> or <see langword="false"/>.
		/// </para>
		/// <para>
		/// If set to <see langword="null"/> the control will display as Indeterminate.
		/// </para>
		/// </remarks>
		public bool? Value
		{
			get
			{
				if (StateIndeterminate)
					return null;
				else
					return StateChecked;
			}
			set
			{
				// Null also clears StateChecked, so an indeterminate box never carries a stale
				// checked flag into the next click.
				if (value == null)
				{
					StateChecked = false;
					StateIndeterminate = true;
				}
				else
				{
					StateIndeterminate = false;
					StateChecked = value.Value;
				}
			}
		}

		/// <summary>
		/// Indicate whether pressing the control with a mouse or touch should cycle between unchecked/indeterminate or unchecked/checked states.
		/// </summary>
		public bool HasIndeterminate { get; set; }

		private
		ThemeData _themeData = null;

		public virtual void OnClick()
		{
			// Click cycle: indeterminate goes to checked. With HasIndeterminate, unchecked goes to
			// indeterminate, giving unchecked → indeterminate → checked → unchecked. Otherwise the
			// state simply toggles.
			if (StateIndeterminate)
			{
				StateIndeterminate = false;
				StateChecked = true;
			}
			else if (HasIndeterminate && !StateChecked)
			{
				StateIndeterminate = true;
				StateChecked = false;
			}
			else
			{
				StateChecked = !StateChecked;
			}

			// Click fires after the state has changed, so handlers read the new Value.
			if (Click != null)
				Click();
		}


		private
		class ThemeData
		{

		}

		protected override void OnLoadTheme()
		{
			base.OnLoadTheme();
			_themeData = this.GetThemeClass<ThemeData>();
		}

		private
		GestureTap _gestureTap;

		protected override void OnTouch(Touch touch)
		{
			if (touch.State == TouchState.Down)
			{
				if (TakesFocus)
				{
					TakeFocus(true);
				}

				// The tap gesture is created on the first press and then reused for later presses.
				if (_gestureTap == null)
				{
					_gestureTap = new GestureTap(this)
					{
						IsPressedChanged = delegate () { StatePressed = _gestureTap.IsPressed; },
						Click = delegate (Touch t)
						{
							// When touch events cause the button to press we need to ensure the content is visible
							// (for example when inside a ScrollView).
							// Note, we can't do this for mouse events because it causes the content to jump around
							// discomfortingly whenever the mouse moves.
							if (t.Kind == TouchKind.Touch)
							{
								PostedCallback.Invoke(delegate ()
								{
									EnsureVisible();
								});
							}

							OnClick();
						}
					};
				}

				_gestureTap.Update(touch);
			}
		}

		protected override void OnKey(Key key)
		{
			if (key.IsPress)
			{
				// Space only marks the box as pressed. The toggle happens on release, and only if
				// the press was seen here. All other keys go to the base handler.
				if (key.KeyCode == KeyCode.Space)
				{
					StatePressed = true;
					return;
				}
			}
			else if (key.IsRelease)
			{
				if (key.KeyCode == KeyCode.Space && StatePressed)
				{
					OnClick();
					StatePressed = false;
					return;
				}
			}
			base.OnKey(key);
		}


		protected override void OnMnemonic()
		{
			// A mnemonic acts like a click: it takes focus and then advances the state cycle.
			TakeFocus(true);
			OnClick();
		}

		bool IMnemonicBehaviour.DetectPlainMnemonic()
		{
			return true;
		}

		bool IMnemonicBehaviour.AcceptPlainMnemonic()
		{
			return true;
		}

		protected override AutomationPeerView OnCreateAutomationPeer()
		{
			return new AutomationCheckBox(this);
		}

		class AutomationCheckBox : AutomationPeerView<CheckBox>, IAutomationPatternInvoke, IAutomationPatternToggle
		{
			public AutomationCheckBox(CheckBox owner) : base(owner)
			{
			}

			protected override AutomationControlType GetControlType()
			{
				return AutomationControlType.CheckBox;
			}

			protected override string GetName()
			{
				// An explicit Name wins. Otherwise the caption is used with its mnemonic marker
				// removed.
				return Owner.Name ?? Mnemonic.CleanText(Owner?.Text);
			}

			protected override bool GetIsContent()
			{
				return true;
			}

			protected override bool GetIsControl()
			{
				return true;
			}

			protected override string GetAccessKey()
			{
				if (Owner == null)
					return null;

				char mnemonic = Mnemonic.FromText(Owner.Text);
				if (mnemonic == 0)
					return null;

				return string.Format(Translation.Translation.T("Alt+{0}"), mnemonic);
			}

			string IAutomationPatternInvoke.GetAcceleratorKey()
			{
				return null;
			}

			/// <summary>
			/// Invoke and Toggle both go through OnClick, so they follow the same cycle and raise
			/// Click. Both do nothing while the control is not interactive.
			/// </summary>
			void IAutomationPatternInvoke.Invoke()
			{
				if (Owner.IsInteractive)
				{
					Owner.OnClick();
				}
			}

			bool? IAutomationPatternToggle.GetToggle()
			{
				return Owner.Value;
			}

			void IAutomationPatternToggle.Toggle()
			{
				if (Owner.IsInteractive)
				{
					Owner.OnClick();
				}
			}
		}


		public override string OnGetClassName()
		{
			return "CheckBox";
		}
	}
}
