using Topten.RichTextKit;
using System;
using System.Linq;

namespace Topten.GuiKit
{
	/// <summary>
	/// Interface for the UI provider that actually implements a menu
	/// </summary>
	public interface IMenuSite
	{
		/// <summary>
		/// Called when an menu item's title changes
		/// </summary>
		/// <param name="item">The item that changed</param>
		virtual void OnTitleChanged(MenuBase item) { }

		/// <summary>
		/// Called when an menu item's visibility changes
		/// </summary>
		/// <param name="item">The item that changed</param>
		virtual void OnHiddenChanged(MenuBase item) { }

		/// <summary>
		/// Called when an menu item's special handling status changes
		/// </summary>
		/// <param name="item">The item that changed</param>
		virtual void OnSpecialItemChanged(MenuBase item) { }

		/// <summary>
		/// Called when a menu item's enabled status changes
		/// </summary>
		/// <param name="item">The changed menu item</param>
		virtual void OnEnabledChanged(MenuItem item) { }

		/// <summary>
		/// Called when a menu item's check status changes
		/// </summary>
		/// <param name="item">The changed menu item</param>
		virtual void OnCheckedChanged(MenuItem item) { }

		/// <summary>
		/// Called when the shortcut associated with a menu item changes
		/// </summary>
		/// <param name="item">The changed menu item</param>
		virtual void OnShortcutChanged(MenuItem item) { }

		/// <summary>
		/// Called when a new item has been inserted into a menu
		/// </summary>
		/// <param name="position">The index where the new item is located</param>
		/// <param name="item">The item added to the menu</param>
		virtual void OnItemInserted(int position, MenuBase item) { }

		/// <summary>
		/// Called when an item has been removed from a menu
		/// </summary>
		/// <param name="position">Index were the removed item was located</param>
		/// <param name="item">The item removed from the menu</param>
		virtual void OnItemRemoved(int position, MenuBase item) { }
	}


	/// <summary>
	/// Base class for menu items
	/// </summary>
	public abstract class MenuBase
	{
		private string _title;
		private bool _hidden;
		private string _specialItem;

		/// <summary>
		/// Constructor
		/// </summary>
		protected MenuBase()
		{
		}

		/// <summary>
		/// Gets the menu to which this item belongs
		/// </summary>
		public Menu Owner { get; internal set; }

		/// <summary>
		/// Gets/sets an ID for this menu item
		/// </summary>
		/// <remarks>
		/// * Must be unique (within this menu).
		/// * If the Id ends with a ':', this item is considered a special item and should
		///   appear before all other regular items in the menu.
		/// </remarks>
		public string Id { get; set; }

		/// <summary>
		/// Gets/Sets an application defined parameter associated with this item
		/// </summary>
		public object Param { get; set; }

		/// <summary>
		/// Gets/Sets this item's title
		/// </summary>
		public string Title
		{
			get
			{
				return _title;
			}
			set
			{
				if (_title != value)
				{
					_title = value;
					// The host is told only when the owner has an implementation attached; changes
					// made before the item joins a menu send no notice.
					Owner?.Implementation?.OnTitleChanged(this);
				}
			}
		}

		/// <summary>
		/// Gets/sets a special item, which is rendered by the menu's owner
		/// </summary>
		/// <remarks>
		/// * Not actually used internally by GuiKit.
		/// </remarks>
		public string SpecialItem
		{
			get
			{
				return _specialItem;
			}
			set
			{
				if (_specialItem != value)
				{
					_specialItem = value;
					Owner?.Implementation?.OnSpecialItemChanged(this);
				}
			}
		}

		/// <summary>
		/// Indicates if this item is actually inserted into the menu or not.
		/// If hidden this item will be completely hidden from the UI.
		/// </summary>
		public bool Hidden
		{
			get
			{
				return _hidden;
			}
			set
			{
				if (_hidden != value)
				{
					_hidden = value;
					Owner?.Implementation?.OnHiddenChanged(this);
				}
			}
		}

		/// <summary>
		/// A condition that is checked when this item is added to a menu.  If false
		/// the item won't be inserted
		/// </summary>
		public bool OnlyIf { get; set; } = true;

		/// <summary>
		/// (Used by AutoMenu) - the default title for this item
		/// </summary>
		internal string DefaultTitle { get; set; }

		/// <summary>
		/// Gets/sets an item to be rendered when the menu is popped up
		/// </summary>
		public View View { get; set; }
	}

	/// <summary>
	/// A Command or similar item that appears in a menu
	/// </summary>
	public class MenuItem : MenuBase
	{
		/// <summary>
		/// Container for any custom app defined data
		/// </summary>
		public object Tag { get; set; }

		/// <summary>
		/// Handler to be invoked when the item is clicked on
		/// </summary>
		public Action<MenuItem> Clicked;

		/// <summary>
		/// Handler to be invoked when the item's menu opens
		/// </summary>
		public Action<MenuItem> MenuOpening;

		/// <summary>
		/// Handler invoked when the item's menu closes
		/// </summary>
		public Action<MenuItem> MenuClosing;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="title">The title</param>
		/// <param name="id">The item's ID</param>
		public MenuItem(string title, string id = null)
		{
			Title = title;
			// An id ending in ':' is stored as SpecialItem, and Id is then left null.
			if (id != null && id.EndsWith(":"))
			{
				SpecialItem = id;
				return;
			}

			Id = id;
		}

		private bool _enabled = true;

		/// <summary>
		/// Gets/Sets whether the item is enabled for user interaction
		/// </summary>
		public bool Enabled
		{
			get
			{
				return _enabled;
			}
			set
			{
				if (_enabled != value)
				{
					_enabled = value;
					Owner?.Implementation?.OnEnabledChanged(this);
				}
			}
		}

		bool _checked;

		/// <summary>
		/// Gets/sets whether the item is displayed as checked
		/// </summary>
		public bool Checked
		{
			get
			{
				return _checked;
			}
			set
			{
				if (_checked != value)
				{
					_checked = value;
					Owner?.Implementation?.OnCheckedChanged(this);
				}
			}
		}


		ShortcutKey _shortcut;

		/// <summary>
		/// Gets or sets the shortcut key associated with this item
		/// </summary>
		public ShortcutKey Shortcut
		{
			get
			{
				return _shortcut;
			}
			set
			{
				// Unlike the other setters this one does not compare values first, so setting the
				// same shortcut again still notifies the host.
				_shortcut = value;
				Owner?.Implementation?.OnShortcutChanged(this);
			}
		}



		/// <summary>
		/// Called when this item's submenu is about to be shown
		/// </summary>
		protected internal virtual void OnMenuOpening()
		{
			MenuOpening?.Invoke(this);
		}

		/// <summary>
		/// Called after this item's submenu have closed
		/// </summary>
		protected internal virtual void OnMenuClosing()
		{
			MenuClosing?.Invoke(this);
		}

		/// <summary>
		/// Called when the user clicks on the menu item
		/// </summary>
		/// <remarks>
		/// If a Clicked handler is attached, it's invoked.
		/// Otherwise the event is sent to the owner.
		/// </remarks>
		protected virtual void OnClicked()
		{
			// A Clicked handler takes precedence; the owner gets the click only when no handler is
			// attached.
			if (Clicked != null)
				Clicked(this);
			else
				Owner?.OnContainedItemClicked(this);
		}

		/// <summary>
		/// Invokes the click handler for this menu item.
		/// </summary>
		/// <remarks>
		/// This method is only useful for invoking menu items associated
		/// with shortcuts when not using native UI's.  This method should be 
		/// used in response to a keyboard key to have the same effect as the user
		/// clicking on the menu item directly.
		/// 
		/// In general when using a native UI, this method has no effect since the
		/// native implementation bypasses GuiKit to directly run the click action.
		/// </remarks>
		public void RaiseClick()
		{
			// Runs the same path as a user click, handler first and then the owner.
			OnClicked();
		}
	}

	/// <summary>
	/// A menu separator item
	/// </summary>
	public class MenuSeparator : MenuBase
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public MenuSeparator()
		{
		}
	}
}
