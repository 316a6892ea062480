using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using SkiaSharp;
using Topten.GuiKit;
using Topten.GuiKit.DataTransfer;
using Topten.JsonKit;
using Topten.RichTextKit;
using Obvolio.ShowNotes;
using Obvolio.Dialogs;
using Obvolio.Racks;
using Obvolio.Core;

namespace Obvolio
{
	public class ShowNotesPanel : LinearLayout, IVirtualListProvider, IVirtualListProviderWithMoveSupport, IProvideCommandTarget, IViewWithActiveObject
	{
		public ShowNotesPanel()
			:base(Orientation.Vertical)
		{
			ThemeClass = "ShowNotesPanel";
			InitSubViews = new View[]
			{
				// Tip text
				_tipPanel = new TipPanel()
				{
					Text = Translation.T("Use show notes to display notes, reminders, lyrics, ascii guitar tabs, chord progressions, images or any other information you\nmight find useful during performance.  (Right click to create and edit notes)"),
					TipFlag = TipFlag.ShowNotes,
					Url = "https://www.stagenotes.example/guides/showNotes",
				},

				// Scroll view containing the list
				_scrollView = new ScrollView
				{
					ThemeClass = null,
					
					HorizontalScrollBarStyle = ScrollBarStyle.None,
					VerticalScrollBarStyle = ScrollBarStyle.Styled,

					ContentView = _list = new VirtualList
					{
						Width = -1,
						Height = -1,
						MultiSelect = true,
						ClearSelectionOnTap = true,
						Provider = this,
					}
				},
			};

			// Hook the list events
			_list.SelectionChanged += OnSelectionChanged;

			_commandDispatcher = new CommandDispatcher(this);
			_scrollView.VerticalScrollbar.LineSize = 22;
		}

		CommandDispatcher _commandDispatcher;
		ScrollView _scrollView;
		VirtualList _list;
		TipPanel _tipPanel;
		ShowNotesManager _manager;
		IList<ShowNote> _viewItems;
		bool _ignoreNoteChanges;

		double ScrollbarWidth => 16;


		// A selection change might also change the currently active object
		void OnSelectionChanged()
		{
			if (ActiveFocusPresence != default(Presence))
				OnChildFocus(this);
		}

		public Scrollbar Scrollbar
		{
			get
			{
				return _scrollView.VerticalScrollbar;
			}
		}

		protected override void OnPreviewKey(Key key)
		{
			if (key.IsPress)
			{
				switch (key.KeyCode)
				{
					case 27: //Esc
						_list.ClearSelection();
						return;

					case 13: //Enter
						onShowEditor();
						return;

					case 33: // page-up
					case 34: // page-Down
						// Without Ctrl, Page Up/Down fall through to the base class for normal
						// scrolling.
						if (Keyboard.IsKeyPressed(17)) // Ctrl
						{
							if (SelectedShowNote!=null)
							{
								// Changes to the scale are kept from OnShowNoteChanged and
								// remeasured just once below. Page Down stops shrinking once the
								// scale reaches 0.1, so the image never reaches zero or negative
								// size; Page Up has no upper limit.
								_ignoreNoteChanges = true;
								if (key.KeyCode == 34)
								{
									// Page down - decrease
									if (SelectedShowNote.ImageScale > 0.1f)
										SelectedShowNote.ImageScale-=0.05f;
								}
								else
								{
									// Page Up - increase
									SelectedShowNote.ImageScale += 0.05f;
								}
								_ignoreNoteChanges = false;
								OnNoteContentChanged(SelectedShowNote);
							}
							return;
						}
						break;
				}
			}

			base.OnPreviewKey(key);
		}

		protected override void OnTouch(Touch touch)
		{
			if (touch.IsPrimary && touch.State == TouchState.Down && touch.TapCount == 2)
			{
				touch.Update(TouchState.Cancelled);
				onShowEditor();
			}
			else
			{
				base.OnTouch(touch);
			}
		}


		protected override void OnBroadcast(object obj)
		{
			// Take note of true setting changes and force a redraw
			if (obj is int && (int)obj == 1 && _manager != null)
			{
				// Invalidate all item UI state.  This is necessary because the fixed pitch font
				// might have changed.
				foreach (var i in _manager)
				{
					// GetNoCreate is used so that notes that were never shown do not get state
					// created here only to refresh it.
					var ui = UIState.GetNoCreate(i);
					if (ui != null)
					{
						ui.UpdateText();
						ui.View?.Invalidate();
					}
				}
			}
		}

		RackBase _rackBase;
		public RackBase RackBase
		{
			get 
			{
				return _rackBase; 
			}
			set 
			{
				// Unsubscribe
				if (_rackBase != null)
				{
					_rackBase.UndoManager.StartOperation -= OnStartUndoOperation;
					_rackBase.UndoManager.EndOperation -= OnEndUndoOperation;
					_rackBase = null;
				}

				if (_manager != null)
				{
					// Discard any cached state
					_manager.DiscardUIState();

					// Unsubscribe
					_manager.ShowNoteAdded -= this.OnShowNoteAdded;
					_manager.ShowNoteRemoved -= this.OnShowNoteRemoved;
					_manager.ShowNoteMoved -= this.OnShowNoteMoved;
					_manager.ShowNoteChanged -= this.OnShowNoteChanged;
					_manager.ShowNoteTextChanged -= this.OnShowNoteTextChanged;
					_manager = null;

					// Detach view
					_viewItems = null;
				}

				// Set new rack base
				_rackBase = value;
				if (_rackBase is Song)
				{
					// Only a Song has show notes; any other rack leaves _manager null and the list
					// empty, though undo events are still hooked.
					_manager = (_rackBase as Song).ShowNotes;
				}

				// Subscribe
				if (_rackBase != null)
				{
					_rackBase.UndoManager.StartOperation += OnStartUndoOperation;
					_rackBase.UndoManager.EndOperation += OnEndUndoOperation;
				}
				if (_manager != null)
				{
					_manager.ShowNoteAdded += this.OnShowNoteAdded;
					_manager.ShowNoteRemoved += this.OnShowNoteRemoved;
					_manager.ShowNoteMoved += this.OnShowNoteMoved;
					_manager.ShowNoteChanged += this.OnShowNoteChanged;
					_manager.ShowNoteTextChanged += this.OnShowNoteTextChanged;
				}

				ReloadViewItems();
			}
		}

		bool _showHiddenItems;

		/// <summary>
		/// Gets or sets whether hidden items should be shown in the view
		/// </summary>
		public bool ShowHiddenItems
		{
			get
			{
				return _showHiddenItems;
			}
			set
			{
				if (_showHiddenItems == value)
					return;

				_showHiddenItems = value;
				ReloadViewItems();
			}
		}

		/// <summary>
		/// Sets the dataset for the view using the current filter settings
		/// </summary>
		void ReloadViewItems()
		{
			if (_manager == null)
				_viewItems = null;
			else if (_showHiddenItems)
				_viewItems = _manager;
			else
				_viewItems = _manager.Where(x => !x.Hidden).ToList(); 

			_list.ReloadData();
		}

		double _oldWidth = 0;

		protected override void OnGeometryChanged(GeometryFlag flags)
		{
			base.OnGeometryChanged(flags);

			// Row heights depend on the width through text wrapping and image fitting, so all rows
			// are remeasured when the width changes; height-only changes are skipped.
			if (VisibleBounds.Width != _oldWidth)
			{
				_oldWidth = VisibleBounds.Width;
				_list.ReloadItems();
			}
		}

		ICommandTarget IProvideCommandTarget.GetCommandTarget(string id)
		{
			return _commandDispatcher;
		}


		/// <summary>
		/// Changes from an undo or redo are batched so the list updates once at the end.
		/// </summary>
		void OnStartUndoOperation()
		{
			_list.StartUpdates();
		}

		void OnEndUndoOperation()
		{
			_list.EndUpdates();
		}

		[Conditional("DEBUG")]
		void CheckViewConsistency()
		{
			if (_showHiddenItems)
				return;

			var expected = _manager.Where(x => !x.Hidden).ToList();
			for (int i = 0; i < expected.Count; i++)
			{
			}
		}

		void OnShowNoteAdded(int position, ShowNote ShowNote)
		{
			if (!_showHiddenItems)
			{
				if (ShowNote.Hidden)
					return;

				// The raw position counts hidden notes, so the filtered index is used instead to
				// keep the view list and the virtual list in step.
				position = _manager.FilteredIndexOf(ShowNote);
				_viewItems.Insert(position, ShowNote);
			}

			_list.InsertItem(position);
		}

		void OnShowNoteRemoved(int position, ShowNote ShowNote)
		{
			// Get position in view
			if (!_showHiddenItems)
			{
				// Ignore hidden items
				if (ShowNote.Hidden)
					return;

				// Looked up before removal from the view; the raw manager position would be wrong
				// whenever hidden notes come earlier.
				position = _viewItems.IndexOf(ShowNote);
				_viewItems.RemoveAt(position);
			}

			_list.DeleteItem(position);
		}

		void OnShowNoteMoved(int from, int to)
		{
			// with filtered view, need a complete reload
			if (!_showHiddenItems)
			{
				// The manager has already moved the note, so it is found at "to"; both positions
				// are then recomputed in filtered terms, because the raw indices count hidden
				// notes that the view does not show.
				var item = _manager[to];

				// Hidden notes are not in the view
				if (item.Hidden)
					return;

				// Fix from and to positions
				from = _viewItems.IndexOf(item);
				to = _manager.FilteredIndexOf(item);

				// Sync view items
				_viewItems.RemoveAt(from);
				_viewItems.Insert(to, item);
			}

			// Move
			_list.StartUpdates();
			_list.MoveItem(from, to);
			_list.EndUpdates();
		}

		void OnShowNoteChanged(int index, ShowNote note, bool wasHidden)
		{
			// Set while Ctrl+PageUp/PageDown changes the image scale, so that change only
			// remeasures the row instead of running through this full update.
			if (_ignoreNoteChanges)
				return;

			// Update the cached UI state to reflect the change
			UIState.GetNoCreate(note)?.Update();

			// Every return below still passes through finally, so each StartUpdates is matched by
			// an EndUpdates.
			try
			{
				_list.StartUpdates();

				// If showing hidden items, then everything shows in the list
				if (!_showHiddenItems)
				{
					// If it was hidden before and still is hidden, no need to update anything
					if (note.Hidden && wasHidden)
					{
						return;
					}

					// Now hidden - remove it
					if (note.Hidden && !wasHidden)
					{
						// The note has just become hidden, so it can only be found by looking in
						// the view list; the manager's filtered index no longer includes it.
						int p = _viewItems.IndexOf(note);
						_viewItems.RemoveAt(p);
						_list.DeleteItem(p);
						return;
					}

					// Now visibile - insert it
					if (!note.Hidden && wasHidden)
					{
						// The note is visible again, so its filtered position in the manager is
						// where it goes in the view.
						int p = _manager.FilteredIndexOf(note);
						_viewItems.Insert(p, note);
						_list.InsertItem(p);
						return;
					}

					// Still visible - update it
					if (!note.Hidden && !wasHidden)
					{
						index = _viewItems.IndexOf(note);
						_list.RemeasureItem(index);
						_list.ReloadItem(index);
						return;
					}
				}
				else
				{
					// When hidden notes are shown the manager index is also the view index, so it
					// is used directly.
					_list.ReloadItem(index);
					_list.RemeasureItem(index);
				}
			}
			finally
			{
				_list.EndUpdates();
			}
		}

		void OnShowNoteTextChanged(int index, ShowNote note)
		{
			if (!_showHiddenItems)
			{
				// Can be null if these methods are called during initialization
				if (_viewItems == null)
					return;

				// The index passed in counts hidden notes; the view index is looked up instead,
				// and a note not in the view (hidden) is skipped.
				index = _viewItems.IndexOf(note);

				// Ignore if not found
				if (index < 0)
					return;
			}

			// Invalidate state
			UIState.GetNoCreate(note)?.UpdateText();
			_list.RemeasureItem(index);

			// Redraw any visible items - can't use RedrawItem here because that only remeasures
			// the items while RemeasureItem invalidates the positions of following items.
			_list.FindActiveItem<ShowNoteRow>(index)?.Invalidate();
		}

		void OnNoteContentChanged(ShowNote note)
		{
			// During an update block the list remeasures at EndUpdates, so remeasuring here is
			// skipped.
			if (!_list.IsInUpdate)
			{
				int index = _viewItems.IndexOf(note);
				if (index >= 0)
				{
					_list.RemeasureItem(index);
				}
			}
		}

		public void OnInsert()
		{
			if (_manager == null)
				return;

			var note = new ShowNote();
			var dlg = new ShowNoteDialog(null, note);
			if (!dlg.DoModal())
				return;

			_manager.InsertShowNote(-1, note);
		}

		#region IVirtualListProvider members

		void IVirtualListProvider.SetList(VirtualList list)
		{
		}

		int IVirtualListProvider.GetItemCount()
		{
			if (_viewItems == null)
				return 0;

			return _viewItems.Count;
		}

		View IVirtualListProvider.GetItemView(int row)
		{
			var view = _list.GetReusableView<ShowNoteRow>();
			if (view == null)
			{
				// Create
				view = new ShowNoteRow(this);
			}

			// Init it
			view.Init(_viewItems[row]);
			return view;
		}

		protected override void OnLoadTheme()
		{
			base.OnLoadTheme();

			// Load theme data
			_itemThemeData = Theme.GetClass<ShowNoteRow.ThemeData>("ShowNotesPanel.Note");
		}

		Size MeasureNoteText(ShowNote note, double width)
		{
			var ui = UIState.GetOrCreate(this, note);
			if (note.FixedPitch)
			{
				// Fixed pitch text is never wrapped, so lines such as guitar tabs keep their
				// columns.
				ui.TextBlock.MaxWidth = null;
			}
			else
			{
				ui.TextBlock.MaxWidth = (float)width;
			}
			return new Size(ui.TextBlock.MeasuredWidth, ui.TextBlock.MeasuredHeight);
		}

		Size MeasureNoteImage(ShowNote note, double width)
		{
			// Get the ui state
			var ui = UIState.GetOrCreate(this, note);

			// Do we have a bitmap?
			if (ui.Bitmap == null)
			{
				return Size.Empty;
			}
			else
			{
				// Work out the image size, rendered at 100% dpi
				var szImage = ui.Bitmap.PointSize * (1.0 / DpiContent)  * note.ImageScale * DpiContent;

				// Fit to width?
				if (szImage.Width < width)
				{
					return szImage;
				}
				else
				{
					// Resize...
					return new Size(width, szImage.Height * width / szImage.Width);
				}
			}
		}

		/// <summary>
		/// Gets the size of an item in the list
		/// </summary>
		/// <param name="row"></param>
		Size IVirtualListProvider.GetItemSize(int row)
		{
			// Get the item and update state
			var note = _viewItems[row];

			// Measure text/image
			var textHeight = MeasureNoteText(note, VisibleBounds.Width - 20 - ScrollbarWidth).Height;
			var imageHeight = MeasureNoteImage(note, VisibleBounds.Width - 20 - ScrollbarWidth).Height;

			// Return height
			return new Size(0, Math.Max(textHeight, imageHeight) + 20);
		}

		bool IVirtualListProvider.IsHeaderItem(int index)
		{
			return false;
		}

		string IVirtualListProvider.GetItemAutomationText(int item)
		{
			return null;
		}

		#endregion

		[Command("view.showHiddenItems")]
		void OnShowHiddenItems()
		{
			ShowHiddenItems = !ShowHiddenItems;
		}

		[CommandState("view.showHiddenItems")]
		CommandState OnShowHiddenItemsState()
		{
			return ShowHiddenItems ? CommandState.On : CommandState.SupportedAndEnabled;
		}

		[CommandState("edit.copy")]
		CommandState onCommandStateCopy()
		{
			if (!SelectedShowNotes.Any())
				return CommandState.Disabled;

			return CommandState.SupportedAndEnabled;
		}

		[CommandState("edit.cut")]
		CommandState onCommandStateCut()
		{
			if (!SelectedShowNotes.Any())
				return CommandState.Disabled;

			return CommandState.SupportedAndEnabled;
		}

		[CommandState("edit.paste")]
		CommandState onCommandStatePaste()
		{
			if (!CanPaste)
				return CommandState.Disabled;

			return CommandState.SupportedAndEnabled;
		}

		[CommandState("edit.delete")]
		[CommandState("edit.deleteKeepConnections")]
		CommandState onCommandStateDelete()
		{
			// Anything selected?
			if (!this.SelectedShowNotes.Any())
				return CommandState.Disabled;

			return CommandState.SupportedAndEnabled;
		}

		[CommandState("edit.moveUp")]
		CommandState onCommandStateMoveUp()
		{
			if (!CanMoveUp)
				return CommandState.Disabled;

			return CommandState.SupportedAndEnabled;
		}

		[CommandState("edit.moveDown")]
		CommandState onCommandStateMoveDown()
		{
			if (!CanMoveDown)
				return CommandState.Disabled;

			return CommandState.SupportedAndEnabled;
		}

		[Command("edit.cut")]
		void onCut()
		{
			onCopy();
			onDelete();
		}

		public ShowNote ShowNoteAtListPosition(int index)
		{
			if (index < _viewItems.Count)
				return _viewItems[index];

			return null;
		}

		public IEnumerable<ShowNote> SelectedShowNotes => _list.SelectedItems.Select(x => ShowNoteAtListPosition(x)).Where(x => x != null);

		public ShowNote SelectedShowNote
		{
			get
			{
				var selection = SelectedShowNotes;
				// Null unless exactly one note is selected; editing, resizing and moving only work
				// on a single note.
				if (selection.Count() == 1)
					return selection.First();
				else
					return null;
			}
		}

		public bool CanPaste
		{
			get
			{
				return _manager != null && DataBundle.QueryClipboardFormat(ShowNotesClipboardFormat);
			}
		}

		/// <summary>
		/// Returns a manager index, not a view index, with the manager count (append) when nothing
		/// or past the end is current. When hidden notes are filtered, the view index is mapped
		/// through the note shown there.
		/// </summary>
		public int PastePosition()
		{
			int current = _list.CurrentItem;
			if (current == -1)
				return _manager.Count;

			if (current >= _viewItems.Count)
				return _manager.Count;

			if (!_showHiddenItems)
				return _manager.IndexOf(_viewItems[current]);
			else
				return current;
		}

		[Command("edit.copy")]
		void onCopy()
		{
			// Build list of selected show notes
			List<ShowNote> items = (from i in SelectedShowNotes select i).ToList();

			// Get a data bundle containing the show notes
			var bundle = new DataBundle();
			bundle.Add(ShowNotesClipboardFormat, Json.Format(items));

			// Put it on the clipboard
			bundle.SetClipboard();
		}

		const string ShowNotesClipboardFormat = "Obvolio.ShowNotes";

		[Command("edit.paste")]
		void onPaste()
		{
			// Get the clipboard data
			IDataBundle bundle = DataBundle.FromClipboard();
			if (bundle.QueryFormat(ShowNotesClipboardFormat))
			{
				var pastedItems = Json.Parse<List<ShowNote>>(bundle.GetData<string>(ShowNotesClipboardFormat));
				if (pastedItems == null)
					return;

				// Clear the unique ID
				foreach (var i in pastedItems)
					i.UniqueID = 0;

				// Work out position to paste the Show Notes
				int pos = PastePosition();

				// Undo group
				_manager.UndoManager.StartGroup("Paste");

				// Add all
				for (int i = 0; i < pastedItems.Count; i++)
				{
					_manager.InsertShowNote(pos + i, pastedItems[i]);
				}

				_manager.UndoManager.EndGroup();

				// Raise main window
				MainWindow.Instance.Activate();
				return;
			}
		}



		[Command("edit.delete")]
		[Command("edit.deleteKeepConnections")]
		void onDelete()
		{
			_manager.UndoManager.StartGroup(Translation.T("Delete"));

			// Convert the selection to a list...because after deleting items
			// the selection will change
			var selectedItems = this.SelectedShowNotes.ToList();

			// Delete them
			foreach (var i in selectedItems)
			{
				_manager.DeleteShowNote(i);
			}


			_manager.UndoManager.EndGroup();
		}

		/// <summary>
		/// Moves a single selected note one step within the view. With testOnly it only reports
		/// whether the move is allowed, which is how the menu state is found.
		/// </summary>
		bool MoveBy(int delta, bool testOnly)
		{
			// Get selected item
			var item = SelectedShowNote;
			if (item == null)
				return false;

			// Get the index in the view
			int index = _viewItems.IndexOf(item);
			int newIndex = index + delta;

			// Check move is allowed
			if (newIndex >= 0 && newIndex < _viewItems.Count)	
			{
				if (!testOnly)
				{
					if (_showHiddenItems)
					{
						// Move 1:1 items in the view to the manager
						_manager.MoveShowNote(index, index + delta);
					}
					else
					{
						// ShowNote to move
						int mgrIndex = _manager.IndexOf(item);
						int mgrNewIndex;

						// When hidden notes are filtered, the view neighbour's manager index is
						// the target, so the note also steps over any hidden notes in between.
						if (newIndex == 0)
						{
							// Move before first item
							mgrNewIndex = 0;
						}
						else if (newIndex == _viewItems.Count)
						{
							// Move after last item
							mgrNewIndex = _manager.Count;
						}
						else
						{
							// Move before the item at the new view position
							mgrNewIndex = _manager.IndexOf(_viewItems[newIndex]);
						}

						// Do the move
						_manager.MoveShowNote(mgrIndex, mgrNewIndex);
					}
				}

				return true;
			}

			return false;
		}

		bool CanMoveUp
		{
			get
			{
				return MoveBy(-1, true);
			}
		}

		bool CanMoveDown
		{
			get
			{
				return MoveBy(1, true);
			}
		}


		[Command("edit.moveUp")]
		void onMoveUp()
		{
			MoveBy(-1, false);
		}

		[Command("edit.moveDown")]
		void onMoveDown()
		{
			MoveBy(1, false);
		}

		[Command("edit.showEditor")]
		void onShowEditor()
		{
			var item = SelectedShowNote;
			if (item == null)
				return;

			var dlg = new ShowNoteDialog(_manager, item);
			dlg.DoModal();
		}

		void SetItemsHidden(IEnumerable<ShowNote> notes, bool hide)
		{
			string undoMsg;
			if (hide)
				undoMsg = notes.Count() > 1 ? Translation.T("Hide Show Notes") : Translation.T("Hide Show Note");
			else
				undoMsg = notes.Count() > 1 ? Translation.T("Unhide Show Notes") : Translation.T("Unhide Show Note");

			_manager.UndoManager.StartGroup(undoMsg);

			// Copied to a list because hiding a note changes the selection this enumerable is read
			// from.
			foreach (var i in notes.ToList())
			{
				if (i.Hidden != hide)
				{
					// Make a local copy to workaround closure semantics
					var note = i;

					// Change the hidden state
					_manager.EditShowNote(note, () =>
					{
						note.Hidden = hide;
					});
				}
			}

			_manager.UndoManager.EndGroup();
		}

		protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? pt)
		{
			// Work out some menu states
			var items = SelectedShowNotes;
			var anyHidden = items.Any(x => x.Hidden);
			var anyUnhidden = items.Any(x => !x.Hidden);

			// Create menu
			var menu = new Menu()
			{
				InitItems = new MenuBase[]
				{
					new MenuItem() { Text = Translation.T("Edit..."), Command = "edit.showEditor" },
					new MenuItem() { Text = Translation.T("Add Note..."), Command = "insert.showNote" },
					new MenuSeparator(),
					new MenuItem()
					{
						Text = Translation.T("Hide"),
						Clicked = (_) => SetItemsHidden(items, true),
						Hidden = !anyUnhidden,
					},
					new MenuItem()
					{
						Text = Translation.T("Unhide"),
						Clicked = (_) => SetItemsHidden(items, false),
						Hidden = !anyHidden,
					},

					new MenuItem() { Text = Translation.T("Show Hidden Notes"), Command = "view.showHiddenItems" },
					new MenuSeparator(),
					new MenuItem() { Text = Translation.T("Mo&ve Up"), Command = "edit.moveUp" },
					new MenuItem() { Text = Translation.T("Move Do&wn"), Command = "edit.moveDown" },
					new MenuSeparator(),
					new MenuItem() { Text = Translation.T("Cut"), Command="edit.cut" },
					new MenuItem() { Text = Translation.T("Copy"), Command="edit.copy" },
					new MenuItem() { Text = Translation.T("Paste"), Command="edit.paste" },
					new MenuItem() { Text = Translation.T("Delete"), Command="edit.delete" },
				}
			};

			// If we've got items then add the additional menu items
			if (items.Any())
			{
				// Color menus are put in after Edit and Add Note, only when something is selected.
				menu.Items.Insert(2, new MenuSeparator());
				menu.Items.Insert(3, new ColorMenu(new BackgroundColorTarget(_manager, SelectedShowNotes), Translation.T("Background Color")));
				menu.Items.Insert(4, new ColorMenu(new ForegroundColorTarget(_manager, SelectedShowNotes), Translation.T("Text Color")));
			}

			// If no position, use the selected item
			if (pt == null && _list.CurrentItem!=-1)
			{
				// Got a selected item, popup the menu there
				var rcSelected = _list.GetItemRect(_list.CurrentItem);
				// With no pointer position (from the keyboard), the menu opens beside the current
				// row, 120 in from the left.
				pt = new Vector(120, _list.ConvertCoordsTo(this, rcSelected.Center).Y);
			}

			// Popup menu
			TrackPopupMenu(menu, pt ?? new Vector(5,5), pointerKind);
		}

		#region IVirtualListProviderWithMoveSupport members

		bool IVirtualListProviderWithMoveSupport.CanMove(IEnumerable<int> items)
		{
			return true;
		}

		bool IVirtualListProviderWithMoveSupport.CanMove(IEnumerable<int> items, ref int targetItem)
		{
			return true;
		}

		void IVirtualListProviderWithMoveSupport.Move(IEnumerable<int> items, int targetItem)
		{
			// Get the notes being moved
			var notes = items.Where(x => x < _viewItems.Count).Select(x => _viewItems[x]).ToList();

			// Group multiple moves into a single undo operation
			if (notes.Count > 1)
				_rackBase.UndoManager.StartGroup("Move Show Notes");

			// Map the target position from the view to the manager
			if (!_showHiddenItems && targetItem != 0)
			{
				if (targetItem >= _viewItems.Count)
					targetItem = _manager.Count;
				else
					targetItem = _manager.IndexOf(_viewItems[targetItem]);
			}

			// Move each note
			foreach (var note in notes)
			{
				int from = _manager.IndexOf(note);
				// A note taken from before the target moves out from below it, so the target
				// shifts down one; notes taken from at or after the target keep the target in
				// place and the next note goes after it, which is why targetItem advances only
				// when from >= targetItem.
				int to = targetItem > from ? targetItem - 1 : targetItem;

				_manager.MoveShowNote(from, to);

				if (from >= targetItem)
					targetItem++;
			}

			if (notes.Count > 1)
				_rackBase.UndoManager.EndGroup();
		}

		#endregion

		#region IViewWithActiveObject members

		bool IViewWithActiveObject.MonitorsActiveObject => false;

		object IViewWithActiveObject.ActiveObject => SelectedShowNote;

		#endregion

		class BackgroundColorTarget : IObjectWithBasicColor
		{
			public BackgroundColorTarget(ShowNotesManager manager, IEnumerable<ShowNote> notes)
			{
				_notes = notes;
				_manager = manager;
			}

			IEnumerable<ShowNote> _notes;
			ShowNotesManager _manager;

			BasicColor IObjectWithBasicColor.Color 
			{ 
				get
				{
					// Returns Default when the selected notes have different colours. Getting this
					// with no notes fails, because first stays null.
					ShowNote first = null;
					foreach(var i in _notes)
					{
						if (first == null)
						{
							first = i;
						}
						else if (first.BackgroundColor != i.BackgroundColor)
							return BasicColor.Default;
					}
					return first.BackgroundColor;
				}
				set
				{
					_manager.UndoManager.StartGroup(Translation.T("Set Background Color"));
					// Each note is changed through EditShowNote inside one group, so a single undo
					// puts back every note's colour.
					foreach (var i in _notes.ToList())
					{
						var item = i;
						_manager.EditShowNote(item, () =>
						{
							item.BackgroundColor = value;
						});
					}
					_manager.UndoManager.EndGroup();
				}
			}
		}


		class ForegroundColorTarget : IObjectWithBasicColor
		{
			public ForegroundColorTarget(ShowNotesManager manager, IEnumerable<ShowNote> notes)
			{
				_notes = notes;
				_manager = manager;
			}

			IEnumerable<ShowNote> _notes;
			ShowNotesManager _manager;

			public BasicColor Color
			{
				get 
				{
					// Same rule as the background target: Default when the colours differ, and no
					// notes means first stays null.
					ShowNote first = null;
					foreach(var i in _notes)
					{
						if (first == null)
						{
							first = i;
						}
						else if (first.TextColor != i.TextColor)
							return BasicColor.Default;
					}
					return first.TextColor;
				}
				set 
				{
					_manager.UndoManager.StartGroup(Translation.T("Set Text Color"));
					foreach (var i in _notes.ToList())
					{
						var item = i;
						_manager.EditShowNote(item, () =>
						{
							item.TextColor = value;
						});
					}
					_manager.UndoManager.EndGroup();
				}
			}
		}


#region ShowNoteTextRow class and cached state

		ShowNoteRow.ThemeData _itemThemeData;

		/// <summary>
		/// Display state for each note, kept on the note itself: its laid-out text, the loaded
		/// image, and the row now showing it, if any.
		/// </summary>
		class UIState
		{
			public UIState(ShowNotesPanel owner, ShowNote note)
			{
				Owner = owner;
				Note = note;
				TextBlock = new TextBlock();
				Update();
			}

			public ShowNotesPanel Owner;
			public ShowNote Note;
			public TextBlock TextBlock;
			public ShowNoteRow View;
			Topten.GuiKit.Bitmap _bitmap;
			string _loadedBitmap;

			public Topten.GuiKit.Bitmap Bitmap
			{
				get
				{
					// Load or unload the bitmap
					if (_loadedBitmap != Note.ImageFile)
					{
						if (!String.IsNullOrWhiteSpace(Note.ImageFile))
						{
							try
							{
								_bitmap = new Topten.GuiKit.Bitmap(Note.ImageFile, 1.0);
							}
							catch
							{
							}
						}
						else
						{
							_bitmap?.Dispose();
							_bitmap = null;
						}

						_loadedBitmap = Note.ImageFile;
					}
					return _bitmap;
				}
			}

			public void Update()
			{
				// Set alignment
				if (Note.FixedPitch)
				{
					// Always left aligned for fixed pitch mode
					TextBlock.Alignment = TextAlignment.Left;
				}
				else
				{
					switch (Note.TextAlignment)
					{
						case ShowNoteAlignment.Left:
							TextBlock.Alignment = TextAlignment.Left;
							break;

						case ShowNoteAlignment.Right:
							TextBlock.Alignment = TextAlignment.Right;
							break;

						default:
							TextBlock.Alignment = TextAlignment.Center;
							break;
					}
				}

				UpdateText();
			}

			public void UpdateText()
			{
				// The theme is loaded by OnLoadTheme, and text built before then is left empty
				// until a later UpdateText.
				if (Owner._itemThemeData == null)
					return;

				// Setup default text style
				var defaultStyle = new Style()
				{
					FontFamily = Note.FixedPitch ? Owner._itemThemeData.FixedPitchFaceName : Owner._itemThemeData.VariablePitchFaceName,
					FontSize = (float)Note.FontSize,
					FontWeight = Note.Bold ? 700 : 400,
				};


				if (Note.TextColor == BasicColor.Default)
				{
					defaultStyle.TextColor = Owner._itemThemeData.TextColor.ToSK();
				}
				else
				{
					defaultStyle.TextColor = BasicColors.ForegroundColors[(int)Note.TextColor].ToSK();
				}

				// Build the text
				TextBlock.Clear();
				// CRLF is made plain LF so the text layout sees a single line break.
				TextBlock.AddText(Note.ExpandedText.Replace("\r\n","\n"), defaultStyle);
			}


			// Helpers
			public static UIState GetNoCreate(ShowNote note)
			{
				return (UIState)note.UIState;
			}

			public static UIState GetOrCreate(ShowNotesPanel owner, ShowNote note)
			{
				if (note.UIState == null)
				{
					note.UIState = new UIState(owner, note);
				}
				return (UIState)note.UIState;
			}
		}

		/// <summary>
		/// An item in the show notes list
		/// </summary>
		class ShowNoteRow : View
		{
			public ShowNoteRow(ShowNotesPanel owner)
			{
				_owner = owner;
				RenderMode = RenderMode.Retained;
				ThemeClass = ".Note";
			}


			ShowNotesPanel _owner;
			UIState _state;
			ThemeData _themeData;


			protected override void OnRetireView()
			{
				// Break link between state and view
				if (_state != null)
				{
					// Rows are reused, so the state's link to this row is cleared here or an
					// invalidate could reach a row now showing another note.
					_state.View = null;
					_state = null;
				}

				// Base implementation
				base.OnRetireView();
			}


			public void Init(ShowNote note)
			{
				_state = UIState.GetOrCreate(_owner, note);
				_state.View = this;

				StateInactive = _state.Note.Hidden;
			}

			protected override void OnDraw(DrawingContext ctx)
			{
				// Colored background?
				if (_state.Note.BackgroundColor != BasicColor.Default)
				{
					ctx.FillRectangle(VisibleBounds, BasicColors.BackgroundColors[(int)_state.Note.BackgroundColor]);
				}

				// Center image
				if (_state.Bitmap != null)
				{
					var szImage = _owner.MeasureNoteImage(_state.Note, VisibleBounds.Width - 20);
					
					// Can measure?
					if (szImage.Width > 0 && szImage.Height > 0)
					{
						ctx.DrawBitmap(_state.Bitmap, VisibleBounds.ApplyGravity(szImage, Gravity.Center), _state.Note.Hidden ? 0.5f : 1.0f);
					}
				}

				// Calculate text position for fixed pitch mode
				double xTextPos = 10;
				if (_state.Note.FixedPitch)
				{
					// Fixed pitch text is laid out unwrapped and left aligned, so the alignment
					// the note asks for is applied here by placing the block.
					switch (_state.Note.TextAlignment)
					{
						case ShowNoteAlignment.Left:
							xTextPos = 10;
							break;

						case ShowNoteAlignment.Right:
							xTextPos = VisibleBounds.Right - 10 - _state.TextBlock.MeasuredWidth;
							break;

						case ShowNoteAlignment.Center:
							xTextPos = (VisibleBounds.Width - _state.TextBlock.MeasuredWidth) / 2;
							break;
					}
				}

				// Draw text
				_state.TextBlock.Paint(ctx.Canvas, new SKPoint((float)xTextPos, 10), null);

				base.OnDraw(ctx);
			}

			protected override void OnTouch(Touch touch)
			{
				base.OnTouch(touch);
			}

			protected override void OnLoadTheme()
			{
				base.OnLoadTheme();
				_themeData = GetThemeClass<ThemeData>();
				Background = _themeData.Overlay;
			}

			public class ThemeData
			{
				public IDrawable Overlay;
				public Color TextColor = Color.Red;
				public string FixedPitchFaceName = SystemMetrics.DefaultFixedFont.FamilyName;
				public string VariablePitchFaceName = SystemMetrics.DefaultFont.FamilyName;
			}
		}
#endregion
	}
}
