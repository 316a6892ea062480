using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

internal sealed class BindingMenuItem : MenuItem
{
	/// <summary>
	/// Hidden unless the OSC feature is enabled, matching the checks in HasBindingTag and
	/// BuildContext.
	/// </summary>
	public BindingMenuItem() : base(Localizer.Translate("{d1ec0a96-9faa-4605-9171-7a3c5dd90066}", null), "L")
	{
		Hidden = !AppEnvironment.IsFormatEnabled(FeatureFlag.OSC);
	}

	Menu _triggerMenu;

	protected internal override void OnMenuOpening()
	{
		// Records the item's position so the trigger submenu can be inserted directly after it.
		var index = Owner.Items.IndexOf(this);
		var context = BuildContext(MainWindow2.Instance.Content as SplitRackView);
		if (context != null)
		{
			List<BindingSlot> triggers = new List<BindingSlot>();
			// Distinct stops the same rack, such as the song also being the view's rack, from
			// being scanned twice.
			foreach (var rack in context.Sources.Distinct())
			{
				foreach (var t in rack.GetBindingManager().GetAllClips())
				{
					foreach (var entry in context.RoutingTable.Values)
					{
						// Only bindings that target the bindable found for the clicked view are
						// considered.
						if (t.GetTargetBindableId() == context.ProjectContext.Title())
						{
							var (bindingPointId, requiredData) = KeyedValues.SplitBraceSuffix(entry);
							if (t.GetTargetBindingPointId() == bindingPointId)
							{
								// When the brace suffix parses, every key and value it holds must
								// also appear in the binding's target data; otherwise the binding
								// is matched on binding point id alone.
								var targetBp = BindingSlot.ParseDictionary(requiredData);
								if (targetBp != null)
								{
									var targetBindingPointData = t.TargetBindingPointData;
									if (targetBindingPointData == null)
										continue;

									var all = true;
									foreach (var kv in targetBp)
									{
										var (k, v) = kv;
										if (!targetBindingPointData.TryGetValue(k, out var dbv) || !object.Equals(dbv, v))
										{
											all = false;
											break;
										}
									}

									if (!all)
										continue;
								}

								triggers.Add(t);
							}
						}
					}
				}
			}

			// Build menu
			if (triggers.Count > 0)
			{
				_triggerMenu = new Menu(Localizer.Translate("{b12f9e32-1dfb-48f9-92b2-708afe29aa3c}", null));
				// Added for this opening only; OnMenuClosing removes it so it is never duplicated.
				Owner.Items.Insert(index + 1, _triggerMenu);
				foreach (var t in triggers)
				{
					_triggerMenu.Items.Add(new WeakMenuItem(t));
				}
			}
		}

		base.OnMenuOpening();
	}

	protected internal override void OnMenuClosing()
	{
		if (_triggerMenu != null)
		{
			_triggerMenu.Owner.Items.Remove(_triggerMenu);
			_triggerMenu = null;
		}
		base.OnMenuClosing();
	}

	public static bool HasBindingTag(View startingView)
	{
		if (!AppEnvironment.IsFormatEnabled(FeatureFlag.OSC))
			return false;

		// Both lookups start at the last clicked view, not at startingView, and require it to lie
		// inside startingView.
		View v = View.LastClickedView;
		if (v == null || (startingView != null && !startingView.IsSuperviewOf(v)))
			return false;

		while (v != null)
		{
			if (v.Tag is KeyedValues)
				return true;
			v = v.Superview;
		}
		return false;
	}

	/// <summary>
	/// Find the binding context for a given view
	/// </summary>
	/// <param name="startingView">The view to start probing from</param>
	/// <returns></returns>
	public static SessionState BuildContext(View startingView)
	{
		if (!AppEnvironment.IsFormatEnabled(FeatureFlag.OSC))
			return null;

		View v = View.LastClickedView;
		if (v == null || (startingView != null && !startingView.IsSuperviewOf(v)))
			return null;

		KeyedValues routing = null;
		string key = null;
		RackDocument rack = null;

		// Walks up from the clicked view: the first KeyedValues tag gives the routing, then a key
		// from the tag or a block or name source, then the nearest stream provider gives the rack.
		while (v != null)
		{
			if (routing == null)
			{
				if (v.Tag is KeyedValues keyedValues)
				{
					routing = keyedValues;
					key = keyedValues.Key;
				}
			}

			if (key == null && routing != null)
			{
				if (v is IBlockSource blockSource)
				{
					key = blockSource.GetBlock()?.Title();
				}
				else if (v is INameSource nameSource)
				{
					key = nameSource.GetLabel();
				}
			}

			if (rack == null && key != null)
			{
				if (v is IStreamProvider streamProvider)
				{
					rack = streamProvider.GetStream();
				}
			}

			// Enough info?
			if (key != null && rack != null)
				break;

			// Next superview
			v = v.Superview;
		}

		if (key == null)
			return null;

		var bindable = ((IBindableObjectProvider)AppHost.GetInstance()).GetBindableObject(key);
		bool includeScriptEntries = true;
		// Session-level bindables come first; a rack-level one is used only when the session has
		// none, and then the session's fixed racks are left out of the sources.
		if (bindable == null)
		{
			if (rack == null)
				return null;

			bindable = ((IBindableObjectProvider)rack).GetBindableObject(key);
			if (bindable == null)
				return null;

			includeScriptEntries = false;
		}

		// Views whose bindable has no action-trigger children yield no context.
		if (!bindable.GetChildren().Any(x => (x.data & ItemKind.ActionTrigger) == ItemKind.ActionTrigger))
			return null;

		var retv = new SessionState();
		retv.RoutingTable = routing;
		retv.ProjectContext = bindable;

		if (includeScriptEntries)
		{
			retv.Sources.Add(AppHost.GetInstance().GetCurrentSong());
			retv.Sources.Add((RackDocument)AppHost.GetSession().GetControlSurfaceRack());
			retv.Sources.Add((RackDocument)AppHost.GetSession().GetKeyboardRack());
		}
		if (retv.Sources.IndexOf(rack) < 0)
			retv.Sources.Add(rack);
		// Drops the null entries left when a fixed rack is absent or no rack was found.
		retv.Sources.RemoveAll(x => x == null);

		return retv;
	}

	public static bool ShowMenuAt(View superView, PointerKind kind, View relativeTo, Vector? atPt)
	{
		if (!atPt.HasValue)
			return false;

		if (!HasBindingTag(superView))
			return false;

		var parent = new Menu(null)
		{
			InitItems = [new BindingMenuItem()],
		};
		superView.TrackPopupMenu(parent, atPt.Value, kind);
		return true;
	}

	public static CommandState GetCommandState(View superView)
	{
		return HasBindingTag(superView) ? CommandState.Enabled : CommandState.Disabled | CommandState.Hide;
	}

	public static void RunBinding(View superView)
	{
		var context = BuildContext(superView);
		if (context == null)
			return;

		LearnBindingDialog.Show(context);
	}
}
