/*
 * Holds the dialog that adds or edits one hot key binding, plus a combo for choosing quick
 * controller commands. The dialog writes its command and key back into the ShortcutKey it was
 * given only when OK passes validation, so the caller decides what to do with the edited object.
 * While a key is typed it looks up the owning page's list and shows which other command already
 * uses that key.
 */
using Cantabile.Core;
using System.Linq;
using System.Web;
using Topten.GuiKit;

namespace Cantabile.Options
{
	partial class HotKeysPage
	{
		class QuickCommandCombo : ComboBox<QuickController.CommandInfo>
		{
			public QuickCommandCombo()
			{
				Width = 200;
				FormatItem = (x) => x.Name;
				LoadItems = QuickController.Commands;
			}

			/// <summary>
			/// Falls back to RepeatLastCommand when nothing is selected; setting a command with no
			/// matching item clears the selection.
			/// </summary>
			public QuickController.Command Value
			{
				get
				{
					if (SelectedItem != null)
						return SelectedItem.Command;

					return QuickController.Command.RepeatLastCommand;
				}

				set
				{
					SelectedItem = Items.FirstOrDefault(x => x.Command == value);
				}
			}
		}

		class HotKeyDialog : Dialog
		{
			ComboBox<string> _command;
			HotKeyField _hotkey;
			HotKeysPage _owner;
			ShortcutKey _key;
			TextView _existingBinding;

			public HotKeyDialog(HotKeysPage owner, ShortcutKey key)
			{
				Title = Translation.T("Edit Hot Key");
				_owner = owner;
				_key = key;

				Content = new LinearLayout()
				{
					Padding = new EdgeInsets(10),
					Spacing = 8,

					InitSubViews = new View[]
					{
						new Label(Translation.T("&Command:")),
						_command = new ComboBox<string>()
						{
							FormatItem = (x)=>_owner._commandList.NameOfCommand(x),
							Width = -1,
							LoadItems = _owner._commandList.CommandIDsSorted,
							SelectedItem = _key.id,
							MinWidth = 300,
						},
						new Label(Translation.T("&Hot Key:")),
						_hotkey = new HotKeyField()
						{
							Width = -1,
							Key = _key.Key,
							Changed = ShowExistingBindings,
						},
						_existingBinding = new TextView("")
						{
							Width = -1,
							MeasurementText = "X\nY",
						},
						new OKCancelButtons(),
					}
				};

				// Run once so the message reflects the key the dialog opens with.
				ShowExistingBindings();
			}

			void ShowExistingBindings()
			{
				var selected = _hotkey.Key;
				if (selected == null)
				{
					_existingBinding.Text = " ";
					return;
				}

				// Keys are compared by their parsed token rather than by display text; the entry
				// being edited is not reported as a clash with itself.
				var existingBinding = _owner._list.Items.FirstOrDefault(x => x.Token == ShortcutKey.ParseKeyToToken(selected));
				if (existingBinding == null || existingBinding == _key)
				{
					_existingBinding.Text = " ";
					return;
				}

				_existingBinding.Text = string.Format(Translation.T("This key is already bound to:\n  {0}"), _owner._commandList.NameOfCommand(existingBinding.id));
			}

			protected override void OnOK()
			{
				if (_command.SelectedItem == null)
				{
					MessageBox.Error(Translation.T("Please select a command"));
					return;
				}

				if (_hotkey.Key == null)
				{
					MessageBox.Error(Translation.T("Please type a hot key"));
					return;
				}

				// The passed key is only modified here, after both checks pass, so cancelling
				// leaves it untouched.
				_key.id = _command.SelectedItem;
				_key.Key = _hotkey.Key;

				base.OnOK();
			}
		}
	}
}
