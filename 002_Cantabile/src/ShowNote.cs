/*
 * Models one show note: its text, an optional image, colours and layout, plus per-state overrides
 * held in an ObjectStateCache. Through IObjectState it snapshots, restores and merges those
 * overrides field by field under bit flags. ISourceBundle exposes the same flags with localized
 * labels and uses the cache as its sequence. Image paths are absolute in memory, root-relative in
 * JSON, and also kept relative to the load directory or a search folder so they can be restored
 * later. ExportText writes a text description, emitting values shared by all states once and
 * grouping states whose remaining values match.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cantabile;
using Cantabile.Racks;
using Cantabile.ShowNotes;
using Topten.JsonKit;

public sealed partial class ShowNote : ISourceBundle, IObjectState<ShowNote.ShowNoteState>
{
	// State fields
	const long FieldHidden = 1;
	/// <summary>
	/// State flags are single bits, so they combine with | into one mask tested with Has.
	/// GetEntries hands out the same values as ids.
	/// </summary>
	const long FieldText = 2;
	const long FieldImage = 4;
	const long FieldColors = 8;

	// Fields written per state when exporting
	const int ExportFlagHidden = 1;
	/// <summary>
	/// These are a separate int set used only by ExportText and GenerateCommonState. Text and
	/// background colour have their own bits here, while the state flags move both colours under
	/// FieldColors.
	/// </summary>
	const int ExportFlagText = 2;
	const int ExportFlagImage = 4;
	const int ExportFlagTextColor = 1024;
	const int ExportFlagBackgroundColor = 2048;

	[Json("uniqueID")]
	public int UniqueId;
	private bool _hidden;
	private BasicColor _backgroundColor;
	private BasicColor _textColor;
	private ShowNoteAlignment _alignment;
	[Json("text")]
	private string _text;
	private float _fontSize;
	private bool _bold;
	private bool _fixedPitch;
	private string _imageFile;
	[Json("imageFileRelative")]
	private string _imageFileRelative;

	[Json("imageScale")]
	private float _imageScale;

	[Json("stateManager", KeepInstance = true)]
	private ObjectStateCache<ShowNoteState> _stateManager;

	private INoteList _owner;
	private object _tag;


	public ShowNote()
	{
		// SetImageScale skips its owner notification here because no owner is attached yet.
		SetImageScale(1);
		// Size 16 and centre alignment match ShowNoteFormat's starting values, so a default first
		// note exports no layout line.
		FontSize = 16;
		TextAlignment = ShowNoteAlignment.Center;
		_stateManager = new(this, FieldHidden | FieldText | FieldImage, FieldHidden | FieldText | FieldImage | FieldColors);
	}


	public ISequence GetStateManager() => _stateManager;

	[Json("hidden")]
	public bool Hidden
	{
		get => _hidden;
		set => _hidden = value;
	}

	[Json("backgroundColor")]
	public BasicColor BackgroundColor
	{
		get => _backgroundColor;
		set => _backgroundColor = value;
	}

	[Json("textColor")]
	public BasicColor TextColor
	{
		get => _textColor;
		set => _textColor = value;
	}

	[Json("alignment")]
	public ShowNoteAlignment TextAlignment
	{
		get => _alignment;
		set => _alignment = value;
	}

	public string GetText() => _text;

	public void SetText(string value)
	{
		// The change notification fires only when the text actually differs.
		if (_text != value)
		{
			_text = value;
			NotifyLineChanged();
		}
	}


	[Json("fontSize")]
	public float FontSize
	{
		get => _fontSize;
		set => _fontSize = value;
	}

	[Json("bold")]
	public bool Bold
	{
		get => _bold;
		set => _bold = value;
	}

	[Json("fixedPitch")]
	public bool FixedPitch
	{
		get => _fixedPitch;
		set => _fixedPitch = value;
	}

	public string GetImageFile() => _imageFile;

	public void SetImageFile(string value) => _imageFile = value;

	[Json("imageFile")]
	private string StoredImageFile
	{
		// Written root-relative and expanded again on read, so after loading the runtime field
		// holds the expanded form.
		get => DataDirectory.ToRootRelativePath(GetImageFile());
		set => SetImageFile(DataDirectory.ExpandRootToken(value));
	}

	public float GetImageScale() => _imageScale;

	public void SetImageScale(float value)
	{
		_imageScale = value;
		// Reports to the owner with the unchanged Hidden value. Without an owner the new scale is
		// only stored.
		if (GetOwner() != null)
			GetOwner().NotifyVisibilityChanged(this, Hidden);
	}

	public void MakeImagePathsRelative()
	{
		// The path is made relative to the document's load directory, with the previous relative
		// value passed as the fallback. Each state's stored path is normalized before its own
		// relative path is computed.
		_imageFileRelative = PathUtil.GetRelativePathOrDefault(RackDocument.loadDirectory, GetImageFile(), _imageFileRelative);
		foreach (var o in _stateManager.GetStates().Values)
		{
			o.NormalizeImagePath();
			o.ImageFileRelative = PathUtil.GetRelativePathOrDefault(RackDocument.loadDirectory, o.GetImageFile(), o.ImageFileRelative);
		}
	}

	public void ResolveImagePaths(string relRoot)
	{
		// One context is shared by the note and all its states, so every image is tried against
		// the same search root.
		var context = new ImageSearchContext() { SearchRoot = relRoot };

		_imageFileRelative = FixupImagePath(GetImageFile(), ref context);
		foreach (var o in _stateManager.GetStates().Values)
		{
			o.ImageFileRelative = FixupImagePath(o.GetImageFile(), ref context);
		}
	}

	public void RestoreImageFiles()
	{
		string path;
		// A relative path replaces the absolute one only when the resolved file exists. Otherwise
		// the absolute path is kept.
		if (_imageFileRelative != null)
		{
			path = PathUtil.ResolveFromDirectory(RackDocument.loadDirectory, _imageFileRelative);
			if (File.Exists(path))
				SetImageFile(path);
		}
		foreach (var o in _stateManager.GetStates().Values)
		{
			if (o.ImageFileRelative != null)
			{
				path = PathUtil.ResolveFromDirectory(RackDocument.loadDirectory, o.ImageFileRelative);
				if (File.Exists(path))
					o.SetImageFile(path);
			}
		}
	}

	string IObjectState<ShowNoteState>.ObjectKindName => StringDecoder.GetString(1409923940);
	/// <summary>
	/// Captures hidden, text, image and both colours whatever the flags say. Field selection
	/// happens in LoadState and MergeStates.
	/// </summary>
	ShowNoteState IObjectState<ShowNoteState>.SaveState(StateFlags flags)
	{
		var state = new ShowNoteState();
		state.Hidden = Hidden;
		state.Text = GetText();
		state.SetImageFile(GetImageFile());
		state.TextColor = TextColor;
		state.BackgroundColor = BackgroundColor;
		return state;
	}
	void IObjectState<ShowNoteState>.LoadState(ShowNoteState state, StateFlags fields)
	{
		// The old hidden value is passed on so the owner sees the visibility from before the load.
		// This call expects an owner to be attached.
		var hidden = Hidden;
		if (fields.Has(FieldHidden))
			Hidden = state.Hidden;
		if (fields.Has(FieldText))
			SetText(state.Text);
		if (fields.Has(FieldImage))
			SetImageFile(state.GetImageFile());
		if (fields.Has(FieldColors))
		{
			BackgroundColor = state.BackgroundColor;
			TextColor = state.TextColor;
		}
		GetOwner().NotifyVisibilityChanged(this, hidden);
	}

	public INoteList GetOwner() => _owner;

	internal void SetOwner(INoteList owner)
	{
		_owner = owner;
		NotifyLineChanged();
	}


	void IObjectState<ShowNoteState>.MergeStates(ShowNoteState dst, ShowNoteState src, StateFlags fields)
	{
		// Copies only the flagged fields from src into dst. FieldColors moves both colours
		// together.
		if (fields.Has(FieldColors))
		{
			dst.BackgroundColor = src.BackgroundColor;
			dst.TextColor = src.TextColor;
		}

		if (fields.Has(FieldHidden))
			dst.Hidden = src.Hidden;

		if (fields.Has(FieldText))
			dst.Text = src.Text;

		if (fields.Has(FieldImage))
			dst.SetImageFile(src.GetImageFile());
	}

	void IObjectState<ShowNoteState>.SetModified(bool modified)
	{
		// Forwards the modification to the owning document. Without an owner it is dropped.
		if (GetOwner() != null)
			GetOwner().Document().MarkModified(modified, ModifySource.ShowNotesStateManager);
	}

	IEnumerable<IdNamePair> ISourceBundle.GetEntries()
	{
		// Yields the state flag values as ids with localized labels, in the order text, image,
		// colours, hidden.
		yield return new IdNamePair(FieldText, Localizer.Translate(StringDecoder.GetString(1409923923), null));
		yield return new IdNamePair(FieldImage, Localizer.Translate(StringDecoder.GetString(1409923928), null));
		yield return new IdNamePair(FieldColors, Localizer.Translate(StringDecoder.GetString(1409949567), null));
		yield return new IdNamePair(FieldHidden, Localizer.Translate(StringDecoder.GetString(1409930905), null));
	}

	public string GetId() => string.Format(StringDecoder.GetString(1409923957), UniqueId);

	ISequence ISourceBundle.GetSequence() => _stateManager;

	string ISourceBundle.GetName4() => Localizer.Translate(StringDecoder.GetString(1409999768), null);

	RackDocument ISourceBundle.GetStream() => GetOwner().Document();

	// Export to text
	public void ExportText(StreamWriter wr, ShowNoteFormat options)
	{
		// Every per-state field starts out pending. Each block below clears a field once that
		// field has been written as a common value.
		int stateFields = ExportFlagHidden | ExportFlagText | ExportFlagImage | ExportFlagTextColor | ExportFlagBackgroundColor;

		wr.WriteLine($"showNoteSetup");

		var stateMap = new Dictionary<RackState, ShowNoteState>();
		// Only document states that have a cached value for this note are considered.
		foreach (var rackState in GetOwner().Document().GetStateList())
		{
			var found = (ShowNoteState)_stateManager.GetValue(rackState.GetId());
			if (found != null)
				stateMap.Add(rackState, found);
		}

		// A field counts as common when the cache does not track it, or when every active state
		// matches the note. All returns true on an empty list, so with no states every field is
		// common.
		var activeStates = stateMap.Values.ToList();

		// Common props
		if (_stateManager.HasFlag(FieldHidden) == false || activeStates.All(x => x.Hidden == Hidden))
		{
			if (Hidden)
				wr.WriteLine($"    hidden true");
			stateFields &= ~ExportFlagHidden;
		}

		if (_stateManager.HasFlag(FieldImage) == false || activeStates.All(x => x.GetImageFile() == GetImageFile()))
		{
			if (!string.IsNullOrWhiteSpace(GetImageFile()))
			{
				var rel = PathUtil.GetRelativePathFromFile(GetOwner().Document().GetFilePath(), GetImageFile());
				wr.WriteLine($"    imageFile \"{rel}\"");
			}
			stateFields &= ~ExportFlagImage;
		}

		// The scale is written only when it differs from 1 and the note or some state has an
		// image.
		if (GetImageScale() != 1)
		{
			if (GetImageFile() != null || activeStates.Any(x => !string.IsNullOrEmpty(x.GetImageFile())))
			{
				wr.WriteLine($"    imageScale {GetImageScale()}");
			}
		}

		if (_stateManager.HasFlag(FieldColors) == false || activeStates.All(x => x.TextColor == TextColor))
		{
			// Colours and layout are compared with the values carried in options, so a value
			// repeated from an earlier note or state section is not written again.
			if (TextColor != options.LastTextColor)
			{
				wr.WriteLine($"    textColor {TextColor}");
				options.LastTextColor = TextColor;
			}
			stateFields &= ~ExportFlagTextColor;
		}

		if (_stateManager.HasFlag(FieldColors)== false || activeStates.All(x => x.BackgroundColor == BackgroundColor))
		{
			if (BackgroundColor != options.LastBackgroundColor)
			{
				wr.WriteLine($"    backgroundColor {BackgroundColor}");
				options.LastBackgroundColor = BackgroundColor;
			}
			stateFields &= ~ExportFlagBackgroundColor;
		}

		// Layout options
		var layout = new List<string>();
		// Layout changes share one line. For example, after default notes a note at size 18 and
		// bold writes "layout 18, bold". The font size is written with at most two decimals.
		if (TextAlignment != options.LastTextAlignment)
		{
			layout.Add(TextAlignment.ToString());
			options.LastTextAlignment = TextAlignment;
		}
		if (FontSize != options.LastFontSize)
		{
			layout.Add(FontSize.ToString("0.##"));
			options.LastFontSize = FontSize;
		}
		if (Bold != options.LastBold)
		{
			layout.Add(Bold ? "bold" : "notBold");
			options.LastBold = Bold;
		}
		if (FixedPitch != options.LastFixedPitch)
		{
			layout.Add(FixedPitch ? "fixedPitch" : "proportional");
			options.LastFixedPitch = FixedPitch;
		}
		if (layout.Count > 0)
		{
			wr.WriteLine($"    layout {string.Join(", ", layout)}");
		}

		// Text lines
		if (_stateManager.HasFlag(FieldText) == false || activeStates.All(x => x.Text == GetText()))
		{
			// Text is framed by blank lines and left out when it is empty.
			if (!string.IsNullOrEmpty(GetText()))
			{
				wr.WriteLine();
				wr.WriteLine(GetText());
				wr.WriteLine();
			}
			stateFields &= ~ExportFlagText;
		}

		// Remaining state values
		// Group states that share the same values for the remaining fields
		foreach (var group in stateMap.GroupBy(x => GenerateCommonState(x.Value, stateFields)).Where(x => x.Key != string.Empty))
		{
			// Groups whose key is empty never get a section. That happens when no per-state field
			// is left, or when only hidden is left and the state is visible.
			wr.WriteLine($"    state " + string.Join(", ", group.Select(pr => pr.Key.GetName())));

			// All states in a group share one key, so the first state's values stand for the whole
			// group.
			var state = group.First().Value;

			if ((stateFields & ExportFlagHidden) != 0)
			{
				// A hidden state's section holds only the hidden line. This matches its key, which
				// ignores the other fields.
				if (state.Hidden)
				{
					wr.WriteLine($"    hidden true");
					wr.WriteLine();
					continue;
				}
			}

			if ((stateFields & ExportFlagImage) != 0)
			{
				if (!string.IsNullOrWhiteSpace(state.GetImageFile()))
				{
					var rel = PathUtil.GetRelativePathFromFile(GetOwner().Document().GetFilePath(), state.GetImageFile());
					wr.WriteLine($"    imageFile \"{rel}\"");
				}
			}

			if ((stateFields & ExportFlagTextColor) != 0)
			{
				if (state.TextColor != options.LastTextColor)
				{
					wr.WriteLine($"    textColor {state.TextColor}");
					options.LastTextColor = state.TextColor;
				}
			}

			if ((stateFields & ExportFlagBackgroundColor) != 0)
			{
				if (state.BackgroundColor != options.LastBackgroundColor)
				{
					wr.WriteLine($"    backgroundColor {state.BackgroundColor}");
					options.LastBackgroundColor = state.BackgroundColor;
				}
			}

			if ((stateFields & ExportFlagText) != 0)
			{
				if (!string.IsNullOrEmpty(state.Text))
				{
					wr.WriteLine();
					wr.WriteLine(state.Text);
					wr.WriteLine();
				}
			}

			// A blank line ends each state section.
			wr.WriteLine();
		}
	}

	private string GenerateCommonState(ShowNoteState state, int options)
	{
		// Builds the grouping key from the fields still set in options, ending each part with a
		// NUL character. With image and text set, image a.png and text Hi give "image: a.png",
		// NUL, "text: Hi".
		var sb = new StringBuilder();
		if ((options & ExportFlagHidden) != 0)
		{
			// Every hidden state gets the same key, whatever its other fields hold.
			if (state.Hidden)
				return "hidden: true\0";
		}

		if ((options & ExportFlagImage) != 0)
		{
			sb.Append($"image: ");
			if (!string.IsNullOrEmpty(state.GetImageFile()))
				sb.Append(state.GetImageFile());
			sb.Append('\0');
		}

		if ((options & ExportFlagTextColor) != 0)
		{
			sb.Append($"textColor: ");
			sb.Append(state.TextColor.ToString());
			sb.Append('\0');
		}
		if ((options & ExportFlagBackgroundColor) != 0)
		{
			sb.Append($"backgroundColor: ");
			sb.Append(state.BackgroundColor.ToString());
			sb.Append('\0');
		}

		if ((options & ExportFlagText) != 0)
		{
			sb.Append($"text: ");
			sb.Append(state.Text);
		}

		return sb.ToString();
	}

	static string FixupImagePath(string path, ref ImageSearchContext context)
	{
		// An empty or null path yields null, so nothing is left to restore for it.
		if (path == string.Empty || path == null)
			return null;

		if (context.SearchRoot != null)
		{
			var relRoot = PathUtil.GetRelativePath(context.SearchRoot, path);
			// A result is accepted only when it lies under the root: it must not start with .. and
			// must not come back fully qualified.
			if (relRoot != null && !relRoot.StartsWith("..") && !Path.IsPathFullyQualified(relRoot))
			{
				return relRoot;
			}
		}

		// Otherwise the first music folder containing the path wins. Empty entries are skipped,
		// and no match gives null.
		foreach (var musicFolder in AppHost.GetInstance().GetSettings().GetMusicFolders())
		{
			if (musicFolder == string.Empty)
				continue;

			var relFolder = PathUtil.GetRelativePath(musicFolder, path);
			if (relFolder != null && !relFolder.StartsWith("..") && !Path.IsPathFullyQualified(relFolder))
			{
				return relFolder;
			}
		}

		return null;
	}

	internal void NotifyLineChanged()
	{
		// Does nothing before an owner is set.
		GetOwner()?.NotifyItemChanged(this);
	}

	public sealed class ShowNoteDefaults
	{
	}

	/// <summary>
	/// Holds the last values written by ExportText. Sharing one instance across notes lets later
	/// notes skip repeated formatting.
	/// </summary>
	public sealed class ShowNoteFormat
	{
		public BasicColor LastTextColor;
		public BasicColor LastBackgroundColor;
		public ShowNoteAlignment LastTextAlignment;
		public bool LastBold;
		public float LastFontSize;
		public bool LastFixedPitch;

		public ShowNoteFormat()
		{
			LastTextAlignment = ShowNoteAlignment.Center;
			LastFontSize = 16;
		}
	}

	/// <summary>
	/// Per-state snapshot. Unlike the note's own field, its image path is stored root-relative and
	/// expanded on each read.
	/// </summary>
	public sealed class ShowNoteState : BehaviourSettings
	{
		[Json("text")]
		public string Text;

		[Json("imageFile")]
		private string _imageFile;

		[Json("imageFileRelative")]
		public string ImageFileRelative;

		[Json("hidden")]
		public bool Hidden;

		[Json("backgroundColor")]
		public BasicColor BackgroundColor;

		[Json("textColor")]
		public BasicColor TextColor;

		public string GetImageFile() => DataDirectory.ExpandRootToken(_imageFile);

		public void SetImageFile(string value) => _imageFile = DataDirectory.ToRootRelativePath(value);

		internal void NormalizeImagePath() => _imageFile = DataDirectory.NormalizePath(_imageFile);
	}

	/// <summary>
	/// Carries the search root into FixupImagePath by reference.
	/// </summary>
	private struct ImageSearchContext
	{
		public string SearchRoot;
	}
}
