/*
 * Registers itself with the host as an extension and offers three binding actions: key-press and
 * key-release sources and a send-key target. Each ShortcutBinding joins the owner's m_Messages
 * list when RaiseIndexChanged runs and leaves it on RaiseReset; both steps fire the change
 * handlers, and joining also flags a re-sort. DispatchKey sorts lazily, then publishes every
 * listed binding whose press or release kind, scope and parsed key code match. KeyboardRangeView
 * draws a key range, and its transposed copy, over a strip spanning keys 21 to 108.
 */
using Cantabile.Bindings;
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Topten.JsonKit;

public sealed class ShortcutCommands : ValueBinding
{
	List<ShortcutBinding> m_Messages = new List<ShortcutBinding>();
	bool m_SortRequired;

	public ShortcutCommands(AppHost host) : base(StringDecoder.GetString(1410069073), StringDecoder.GetString(1410047033))
	{
		// Registers this instance with the host as its ShortcutCommands extension.
		host.RegisterExtension<ShortcutCommands>(this, null);
	}

	/// <summary>
	/// Multicast delegate of change listeners, swapped atomically by the add and remove loops.
	/// </summary>
	Action m_bindingsChangedCallbacks;
	/// <summary>
	/// Answers only for bindings currently in m_Messages, meaning those added by RaiseIndexChanged
	/// and not yet reset.
	/// </summary>
	public bool HasSystemWideBindings() => m_Messages.Any(x => x.Scope == WindowScope.SystemWide);
	/// <summary>
	/// Reads the field once through ?. so a concurrent removal cannot null it between the check and
	/// the call.
	/// </summary>
	void NotifyBindingsChanged() => m_bindingsChangedCallbacks?.Invoke();

	public void AddChangedHandler(Action callback)
	{
		// Lock-free add: combine with the observed value and publish with CompareExchange; if
		// another thread changed the field in between, the returned value differs and the loop
		// retries with it.
		Action oldValue, newValue, compareValue;
		compareValue = m_bindingsChangedCallbacks;
		do
		{
			oldValue = compareValue;
			newValue = (Action)Delegate.Combine(oldValue, callback);
			compareValue = System.Threading.Interlocked.CompareExchange(ref m_bindingsChangedCallbacks, newValue, oldValue);
		} while (compareValue != oldValue);
	}

	public void RemoveChangedHandler(Action callback)
	{
		// Same retry pattern with Delegate.Remove; removing the last handler leaves the field
		// null.
		Action oldValue, newValue, compareValue;
		compareValue = m_bindingsChangedCallbacks;
		do
		{
			oldValue = compareValue;
			newValue = (Action)Delegate.Remove(oldValue, callback);
			compareValue = System.Threading.Interlocked.CompareExchange(ref m_bindingsChangedCallbacks, newValue, oldValue);
		} while (compareValue != oldValue);
	}

	// Dispatch a key press or release to the matching shortcut bindings
	public bool DispatchKey(bool pressRelease, WindowScope scope, int key)
	{
		// Sorting waits until dispatch, so adding several bindings in a row costs a single sort.
		if (m_SortRequired)
		{
			m_Messages.Sort(s_PriorityComparer);
			m_SortRequired = false;
		}

		// Reports whether any binding fired; one key can publish several bindings.
		bool handled = false;
		foreach (var m in m_Messages.ToList())			// Changes can occur while looping!!!
		{
			// A binding whose Key did not parse to exactly one token has key code 0, so it matches
			// only a dispatched key of 0.
			if (m.IsKeyPress() == pressRelease && m.Scope == scope && m.GetKeyCode() == key)
			{
				// Bindings marked IgnoreInTextFields are skipped while a text field has focus, and
				// they do not count as handled.
				if (!m.IgnoreInTextFields || !Application.IsTextFieldFocused)
				{
					m.PublishOne();
					handled = true;
				}
			}
		}

		return handled;
	}

	/// <summary>
	/// Orders bindings by descending order value, so orders 1, 5, 3 dispatch as 5, 3, 1.
	/// </summary>
	static PriorityComparer s_PriorityComparer = new PriorityComparer();



	[ActionAttribute("keyPress", "Key Press")]
	IBindingSource Fire_KeyPress()
	{
		// Each call creates a new source, and it takes part in dispatch only after its
		// RaiseIndexChanged runs.
		return new ShortcutBinding(this, true);
	}

	[ActionAttribute("keyRelease", "Key Release")]
	IBindingSource Fire_KeyRelease()
	{
		return new ShortcutBinding(this, false);
	}

	[ActionAttribute("sendKey", "Send Key")]
	IBindingTarget SendKey()
	{
		// Creates a target that sends its Key string whenever it receives a value.
		return new SendKeyCommand();
	}

	sealed class ShortcutBinding : BindingPoint, IValueLookup, INameHolder
	{
		public ShortcutBinding(ShortcutCommands owner, bool isKeyPress)
		{
			m_Owner = owner;
			m_IsKeyPress = isKeyPress;

			SetPointKind(BindingPointKind.Command);
		}

		public bool IsKeyPress() => m_IsKeyPress;

		public int GetKeyCode() => m_Key;

		[Json("key"), SourceLine("Key", 108, Scope = ParameterEditorKind.KeyCode)]
		public string Key
		{
			get => m_KeyString;
			set
			{
				m_KeyString = value;

				// The key code is reparsed before NotifyChanged, so listeners see the code that
				// matches the new string.
				SetupKeyCode();

				NotifyChanged();
			}
		}

		void SetupKeyCode()
		{
			var tokens = ShortcutKey.ParseKeyToTokens(Key);
			// A key string that parses to a single token uses that token; zero or several tokens
			// give 0.
			m_Key = tokens.Length == 1 ? tokens[0] : 0;
		}

		[Json("ignoreInTextFields"), SourceLine("Ignore in Text Fields", 122)]
		public bool IgnoreInTextFields
		{
			get => m_ignoreInTextFields;
			set
			{
				m_ignoreInTextFields = value;
				NotifyChanged();
			}
		}


		[Json("scope"), SourceLine("Scope", 134, Scope = ParameterEditorKind.Popup)]
		public WindowScope Scope
		{
			get { return m_scope; }
			set
			{
				m_scope = value;
				// Only a scope change notifies the owner, because HasSystemWideBindings depends on
				// scope.
				m_Owner.NotifyBindingsChanged();
				NotifyChanged();
			}
		}

		/// <summary>
		/// Set from the channel in RaiseIndexChanged and read by PriorityComparer.
		/// </summary>
		public int order;

		/// <summary>
		/// Records the channel as the sort order, adds this binding to the owner's dispatch list,
		/// flags a re-sort, then runs the base handling.
		/// </summary>
		public override void RaiseIndexChanged(int channel)
		{
			order = channel;
			m_Owner.m_Messages.Add(this);
			m_Owner.m_SortRequired = true;
			m_Owner.NotifyBindingsChanged();
			base.RaiseIndexChanged(channel);
		}

		public override void RaiseReset()
		{
			// List.Remove drops the first matching entry and ignores a binding that is not in the
			// list.
			m_Owner.m_Messages.Remove(this);
			m_Owner.NotifyBindingsChanged();
			base.RaiseReset();
		}

		object IValueLookup.LookupValue(string key)
		{
			// Only the "condition" key is answered, with the scope choices; any other key throws.
			if (key == "condition")
				return new ScopeChoices(this);

			throw new NotImplementedException();
		}

		ShortcutCommands m_Owner;
		WindowScope m_scope;
		string m_KeyString;
		int m_Key;
		bool m_ignoreInTextFields;
		bool m_IsKeyPress;

		string INameHolder.GetName()
		{
			// Shows the formatted key, or a translated "*" when FormatDisplay returns null.
			return $"Key: '{ ShortcutKey.FormatDisplay(Key) ?? Localizer.Translate("*", null) }'";
		}
	}

	sealed class SendKeyCommand : BindingPoint, INameHolder
	{
		public SendKeyCommand()
		{
			SetPointKind(BindingPointKind.Command);
		}

		[Json("key"), SourceLine("Key", 213, Scope = ParameterEditorKind.KeyCode)]
		public string Key
		{
			get => m_KeyString;
			set
			{
				m_KeyString = value;
				NotifyChanged();
			}
		}

		public override void SetValue(double velocity)
		{
			// The velocity is ignored, so any value sends the key.
			Keyboard.SendKey(m_KeyString);
		}

		string m_KeyString;

		string INameHolder.GetName()
		{
			return $"Key: '{ ShortcutKey.FormatDisplay(Key) ?? Localizer.Translate("*", null) }'";
		}
	}


	sealed class ScopeChoices : IKeyedItems
	{
		public ScopeChoices(ShortcutBinding owner)
		{
			m_owner = owner;
		}

		string IKeyedItems.GetItemKey(object value)
		{
			switch ((WindowScope)value)
			{
				// Maps each scope to a translated label; any other value falls back to "*".
				case WindowScope.MainWindow: return Localizer.Translate(StringDecoder.GetString(1410047474), null);
				case WindowScope.AnyWindow: return Localizer.Translate(StringDecoder.GetString(1410046990), null);
				case WindowScope.SystemWide: return Localizer.Translate(StringDecoder.GetString(1410047019), null);
			}
			return "*";
		}

		IEnumerable<object> IKeyedItems.GetItems()
		{
			// Lists the three scopes in the order the popup shows them.
			yield return WindowScope.MainWindow;
			yield return WindowScope.AnyWindow;
			yield return WindowScope.SystemWide;
		}

		ShortcutBinding m_owner;
	}

	sealed class PriorityComparer : IComparer<ShortcutBinding>
	{
		int IComparer<ShortcutBinding>.Compare(ShortcutBinding x, ShortcutBinding y)
		{
			// Reversed comparison: an x with a smaller order sorts after y.
			if (x.order < y.order) return 1;
			if (x.order > y.order) return -1;
			return 0;
		}
	}
}

/// <summary>
/// A simple control to draw the key range and its transposed range
/// </summary>
internal sealed class KeyboardRangeView : View
{
	public KeyboardRangeView()
	{
		RenderMode = RenderMode.Rasterized;
		ThemeClass = StringDecoder.GetString(1409999532);
		Height = 15;
	}

	public int GetRangeStart()
	{
		return m_KeyLow;
	}

	public void SetRangeStart(int value)
	{
		// Setters do no range checking; OnDraw clamps to 21..108 when drawing.
		m_KeyLow = value;
		Invalidate();
	}

	public int GetRangeEnd()
	{
		return m_KeyHigh;
	}

	public void SetRangeEnd(int value)
	{
		m_KeyHigh = value;
		Invalidate();
	}

	public int GetTranspose()
	{
		return m_Transpose;
	}

	public void SetTranspose(int value)
	{
		m_Transpose = value;
		Invalidate();
	}

	protected override void OnDraw(DrawingContext dc)
	{
		base.OnDraw(dc);

		dc.DrawDrawable(m_Theme.Frame, ContentBounds);

		// The strip covers 88 keys from 21 to 108, and key k maps to x = 1 + (W-2)*(k-21)/88.
		int lastKey = 21 + 87;
		// Octave markers go every 12 keys from 0; those falling outside 2..W-2 are skipped. With W
		// = 90, key 12 maps to -8 and is skipped, and key 24 maps to 4 and is drawn.
		for (int i = 0; i < 127; i += 12)
		{
			double x = 1 + (ContentBounds.Width - 2) * (i - 21) / (lastKey - 21 + 1);
			if (x < 2)
				continue;
			if (x > ContentBounds.Width - 2)
				continue;
			dc.FillRectangle(new Rectangle(x.Snap(DpiContent), 1, 0.5, ContentBounds.Height - 2), m_Theme.OctaveIndicatorColor);
		}

		int keyLo = Math.Max(GetRangeStart(), 21);
		int keyHi = Math.Min(GetRangeEnd(), 108);
		double x0 = 1 + (ContentBounds.Width - 2) * (keyLo - 21) / (lastKey - 21 + 1);
		// Using keyHi+1 makes the bar cover the last key in full; with W = 90, the range 60..60
		// spans x = 40 to 41.
		double x1 = 1 + (ContentBounds.Width - 2) * (keyHi + 1 - 21) / (lastKey - 21 + 1);
		dc.DrawDrawable(m_Theme.KeyRangeIndicator, new Rectangle(x0, ContentBounds.Height / 2 + 1, x1 - x0, ContentBounds.Height / 2 - 3));

		if (m_Transpose != 0)
		{
			// The transposed range is shifted by m_Transpose, clamped the same way, and drawn in
			// the upper half.
			keyLo = Math.Max(GetRangeStart() + m_Transpose, 21);
			keyHi = Math.Min(GetRangeEnd() + m_Transpose, 108);
			x0 = 1 + (ContentBounds.Width - 2) * (keyLo - 21) / (lastKey - 21 + 1);
			x1 = 1 + (ContentBounds.Width - 2) * (keyHi + 1 - 21) / (lastKey - 21 + 1);
			dc.DrawDrawable(m_Theme.TransposeIndicator, new Rectangle(x0, 2, x1 - x0, ContentBounds.Height / 2 - 3));
		}
	}

	protected override SizeI OnMeasureContent(ScaleFactor scaleFactor, MeasureKind measureKind, int hintWidth, int hintHeight)
	{
		// Reports a fixed 40 by 15 size whatever the hints.
		return scaleFactor.ToPixels(new Size(40, 15));
	}

	protected override void OnLoadTheme()
	{
		base.OnLoadTheme();
		// OnDraw reads m_Theme, so it depends on the theme having loaded first.
		m_Theme = GetThemeClass<ThemeData>();
	}

	class ThemeData
	{
		public IDrawable Frame;
		public Color OctaveIndicatorColor = Color.Black;
		public IDrawable KeyRangeIndicator;
		public IDrawable TransposeIndicator;
	}

	int m_KeyLow;
	/// <summary>
	/// The default range 0..127 is clamped to 21..108 when drawn.
	/// </summary>
	int m_KeyHigh = 127;
	int m_Transpose;

	ThemeData m_Theme;
}
