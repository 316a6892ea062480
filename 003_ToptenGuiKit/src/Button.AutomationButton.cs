/*
 * Presents a Button to UI Automation as a Button control that supports Invoke, plus ExpandCollapse
 * only when the button shows a drop arrow. Expand and Collapse drive the button's popup tracking,
 * and the expanded state reads the same tracking flag.
 */
using System;
using static Topten.GuiKit.Translation.Translation;

namespace Topten.GuiKit
{
	public partial class Button
	{
		/// <summary>
		/// A UI automation peer for Button instances
		/// </summary>
		public class AutomationButton : AutomationPeerView<Button>, IAutomationPatternInvoke, IAutomationPatternExpandCollapse
		{
			public AutomationButton(Button owner)
				: base(owner)
			{
			}

			public override AutomationPeer GetPattern(Type itf)
			{
				if (itf==typeof(IAutomationPatternExpandCollapse))
				{
					if (!Owner.HasDropArrow)
						return null;
					return this;
				}
				else
				{
					return base.GetPattern(itf);
				}
			}

			protected override AutomationControlType GetControlType()
			{
				return AutomationControlType.Button;
			}

			protected override string GetName()
			{
				if (Owner.Name!=null)
					return Owner.Name;
				// Falls back in order: explicit Name, then Text or RichText with mnemonic markers
				// removed, then the tooltip title at the origin.
				var name = Owner.Text ?? Owner.RichText?.ToString();
				if (!String.IsNullOrEmpty(name))
				{
					if (Owner.HasMnemonics)
						return Mnemonic.CleanText(name);
					else
						return name;
				}
				return Owner.OnGetTooltipInfo(Vector.Zero)?.Title;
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
				if (Owner==null)
					return null;

				char mnemonic=Mnemonic.FromText(Owner.Text);
				if (mnemonic==0)
					return null;

				// The access key comes from the mnemonic character in Text, formatted through the
				// translation lookup.
				return String.Format(T("Alt+{0}"), mnemonic);
			}

			string IAutomationPatternInvoke.GetAcceleratorKey()
			{
				return null;
			}

			void IAutomationPatternInvoke.Invoke()
			{
				// OnClick is posted through PostedCallback rather than called here, and only while
				// the button is interactive.
				if (Owner.IsInteractive)
					PostedCallback.Invoke(Owner.OnClick);
			}

			void IAutomationPatternExpandCollapse.Expand()
			{
				Owner.OnTrackPopup();
			}

			void IAutomationPatternExpandCollapse.Collapse()
			{
				// Ends all popup tracking, but only while this button is the one tracking.
				if (Owner._trackingPopup)
					PopupWindow.EndTrackAll();
			}

			bool IAutomationPatternExpandCollapse.GetIsExpanded()
			{
				// Cleared by the callback that OnTrackPopup registers for when the input filter is
				// removed.
				return Owner._trackingPopup;
			}
		}
	}
}
