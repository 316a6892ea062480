/*
 * Holds the General options page, whose controls edit appearance, language, tray behaviour,
 * auto-save prompts, metronome sounds and MIDI number formatting. ApplyChanges copies each
 * control's current value onto the main window, the app and its audio environment in one pass, so
 * the controls must be filled before it runs. Language choices come from the null "system setting"
 * entry, the built-in English entry, and any strings-*.json files beside the entry assembly. A DPI
 * or language change, or any change to the number formatting, sets the main window's restart flag
 * instead of taking effect at once.
 */
using Cantabile.App;
using Cantabile.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Topten.GuiKit;
using Topten.GuiKit.Interfaces;
using System.IO;

namespace Cantabile.Options
{
    class GeneralPage : OptionsPage
	{
		/// <summary>
		/// Combo of UI scale percentages whose Value is the matching scale factor.
		/// </summary>
		class ScalingField : ComboBox<int>
		{
			public ScalingField(double defaultValue)
			{
				// Range(5, 16) yields 5 through 20, so the items run from 50 to 200 in steps of
				// 10.
				Items.AddRange(Enumerable.Range(5, 16).Select(x=>x*10));
				Width = 180;
			}

			protected override string OnFormatItem(int item)
			{
				return $"{item}%";
			}

			public double Value
			{
				// For example, 150 gives a factor of 1.5.
				get { return SelectedItem / 100.0f; }
				// Adding 0.5 before truncating rounds to the nearest percent, so a factor of 1.5
				// selects the item 150.
				set { SelectedItem = (int)(value * 100 + 0.5); }
			}
		}

		/// <summary>
		/// Tri-state combo in which null stands for "Prompt"; passing false leaves only Yes and No.
		/// </summary>
		class YesNoPromptCombo : ComboBox<bool?>
		{
			public YesNoPromptCombo(bool allowPrompt=true)
			{
				FormatItem = (x) => x.HasValue ? (x.Value ? Translation.T("Yes") : Translation.T("No")) : Translation.T("Prompt");
				if (allowPrompt)
				{
					LoadItems = new bool?[] { true, false, null };
				}
				else
				{
					LoadItems = new bool?[] { true, false };
				}
			}
		}


		public GeneralPage() : base(Translation.T("General"))
		{
		}

		ComboBox<string> _theme;
		ComboBox<string> _language;
		ScalingField _mainWindowScale;
		ComboBox<DpiMode> _dpiMode;
		ComboBox<bool> _preferredRoutingView;
		CheckBox _enableOpenGL;
		CheckBox _showTrayIcon;
		CheckBox _minimizeToTray;
		YesNoPromptCombo _autoSaveSongs;
		YesNoPromptCombo _autoSaveSongsFromMidi;
		YesNoPromptCombo _autoSaveSongsFromSetList;
		YesNoPromptCombo _autoSaveSetLists;
		CheckBox _savePreviousVersions;
		ComboBox<MetronomeSoundsKind> _metronomeSoundsKind;
		TextField _metronomeBeatSound;
		TextField _metronomeMeasureSound;
		Button _browse1;
		Button _browse2;
		ComboBox<int> _baseProgramNumber;
        ComboBox<ProgramNumberFormat> _combinedProgramBanks;
		ComboBox<RpnFormat> _rpnFormat;
		ComboBox<int> _octaveOffset;

		/// <summary>
		/// Yields codes lazily, so the folder is only scanned when the sequence is enumerated.
		/// </summary>
		IEnumerable<string> GetInstalledLanguages()
		{
			// Default
			yield return null;

			// Built in English
			yield return "en";

			var dir = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
			foreach (var f in Directory.EnumerateFiles(dir, "strings-*.json"))
			{
				var code = Path.GetFileNameWithoutExtension(f);
				// Strips the eight-character "strings-" prefix, so "strings-de.json" yields "de".
				yield return code.Substring(8);
			}
		}

		string FormatLanguageName(string code)
		{
			if (code == null)
				return Translation.T("Use System Setting");

			if (code == "en")
				return Translation.T("English");

			// Takes the first culture whose two-letter name, three-letter name or full name equals
			// the code, and falls back to the raw code if none does.
			var lang = CultureInfo.GetCultures(CultureTypes.AllCultures).FirstOrDefault(x =>
			{
				return x.TwoLetterISOLanguageName == code || x.ThreeLetterISOLanguageName == code || x.Name == code;
			});
			if (lang == null)
				return code;

			return $"{lang.NativeName} ({lang.DisplayName})";
		}

		/// <summary>
		/// Sound paths and their browse buttons can only be edited while the Custom metronome kind
		/// is selected.
		/// </summary>
		void EnableMetronomeFields()
		{
			var e = _metronomeSoundsKind.SelectedItem == MetronomeSoundsKind.Custom;
			_metronomeMeasureSound.Enabled = e;
			_metronomeBeatSound.Enabled = e;
			_browse1.Enabled = e;
			_browse2.Enabled = e;
		}

		void BrowseFile(TextField targetField)
		{
			var dlg = new FileDialog();
			dlg.LoadFileTypes = new string[]
			{
				Translation.T("Wave Files"), "*.wav",
				Translation.T("Wave-64 Files"), "*.w64",
				Translation.T("All Files"), "*.*"
			};
			// Seeds the dialog with the current path; the field is changed only if the user
			// confirms a file.
			dlg.FileName = targetField.Text;
			if (dlg.PromptOpen())
			{
				targetField.Text = dlg.FileName;
				targetField.TakeFocus();
			}
		}

		IEnumerable<string> FindThemes()
		{
			return CantabileApp.Instance.EnumerateResources("*.cantabileTheme").Keys;
		}

		public override void ApplyChanges()
		{
			// The old mode is kept so a restart is requested only when the DPI mode actually
			// changes.
			var dpi = MainWindow.Instance.AppDpiMode;
			MainWindow.Instance.AppDpiMode = _dpiMode.SelectedItem;
			if (dpi != MainWindow.Instance.AppDpiMode)
				MainWindow.Instance.RestartNeeded = true;
			MainWindow.Instance.EnableOpenGLRendering = _enableOpenGL.Checked;
			MainWindow.Instance.MinimizeToTray = _minimizeToTray.Checked;
			MainWindow.Instance.ShowTrayIcon = _showTrayIcon.Checked;
			MainWindow.Instance.UIScale = _mainWindowScale.Value;

			if (MainWindow.Instance.Language != _language.SelectedItem)
				MainWindow.Instance.RestartNeeded = true;
			MainWindow.Instance.Language = _language.SelectedItem;
			
			// The theme package is reloaded only for a real, non-null change, which avoids
			// reloading the active theme.
			if (MainWindow.Instance.ThemeName != _theme.SelectedItem && _theme.SelectedItem!=null)
			{
				MainWindow.Instance.Theme.LoadPackage(_theme.SelectedItem);
				MainWindow.Instance.ThemeName = _theme.SelectedItem;
			}

			MainWindow.FormatSettings formatting = MainWindow.Instance.Formatting;
			formatting.BaseProgramNumber = _baseProgramNumber.SelectedItem;
            formatting.ProgramNumberFormat = _combinedProgramBanks.SelectedItem;
			formatting.RpnFormat = _rpnFormat.SelectedItem;
			formatting.OctaveOffset = _octaveOffset.SelectedItem;
			// The or-assignment keeps a restart already requested by the DPI or language checks
			// above.
			MainWindow.Instance.RestartNeeded |= formatting.Changed;

			Framework.Environment.Environment env = CantabileApp.Instance.Environment;
			env.MetronomeSoundsKind = _metronomeSoundsKind.SelectedItem;
			env.MetronomeBeatSound = _metronomeBeatSound.Text;
			env.MetronomeMeasureSound = _metronomeMeasureSound.Text;

			MainWindow.Instance.AutoSaveSongs = _autoSaveSongs.SelectedItem;
			MainWindow.Instance.AutoSaveSongsFromMidi = _autoSaveSongsFromMidi.SelectedItem;
			MainWindow.Instance.AutoSaveSongsFromSetList = _autoSaveSongsFromSetList.SelectedItem;
			MainWindow.Instance.AutoSaveSetLists = _autoSaveSetLists.SelectedItem;
			CantabileApp.Instance.SavePreviousVersions = _savePreviousVersions.Checked;

			CantabileApp.Instance.PreferRoutingDiagram = _preferredRoutingView.SelectedItem;
		}
	}
}
