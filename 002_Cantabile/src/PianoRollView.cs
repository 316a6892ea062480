/*
 * Draws a piano keyboard covering note numbers 0 to 127 with coloured note bars stacked above it,
 * and turns mouse, touch and computer-keyboard input into note-on, note-off, sustain and note-edit
 * callbacks. UpdateLayout paints the unpressed keys and labels once into a cached bitmap, keyed on
 * the keyboard height. OnDraw then overlays key states, note bars, handles and octave bars on
 * every paint. The key, touch and gesture paths share per-key state in parallel 128-entry arrays:
 * _keyFlags, _pressCounts and _pitchPressMask. Note editing selects a NoteData, moves its ends or
 * body by keys or drag gestures, and reports each change by the note's Tag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using Cantabile;
using Topten.GuiKit;

#nullable enable

public sealed class PianoRollView : View
{
    /// <summary>
    /// Themed as "KeyboardView", focusable and filling its parent. The default range puts the lower
    /// computer-keyboard rows at octave 4 (note 48) and the upper rows at octave 5 (note 60).
    /// </summary>
    public PianoRollView()
    {
        ThemeClass = "KeyboardView";
        TakesFocus = true;
        TabStop = true;
        Width = AutoSize.FillParent;
        Height = AutoSize.FillParent;

        _rangeStart = 4;
        _rangeEnd = 5;
    }

    /// <summary>
    /// Key codes compared against Key.KeyCode and passed to Keyboard.IsKeyPressed; ProcessKey and
    /// OnKey switch on these.
    /// </summary>
    const int KeyCodeTab = 9;
    const int KeyCodeEnter = 13;
    const int KeyCodeShift = 16;
    const int KeyCodeControl = 17;
    const int KeyCodeAlt = 18;
    const int KeyCodeEscape = 27;
    const int KeyCodePageUp = 33;
    const int KeyCodePageDown = 34;
    const int KeyCodeLeft = 37;
    const int KeyCodeUp = 38;
    const int KeyCodeRight = 39;
    const int KeyCodeDown = 40;

    // Position of each pitch class among the white keys of an octave (-1 for black keys)
    static int[] WhiteKeyIndex = new int[] { 0, -1, 1, -1, 2, 3, -1, 4, -1, 5, -1, 6 };

    // White key index that each black key follows (-1 for white keys)
    static int[] BlackKeyIndex = new int[] { -1, 0, -1, 1, -1, -1, 3, -1, 4, -1, 5, -1 };

    // Pitch class of each white key of an octave
    static int[] WhiteKeyNotes = new int[] { 0, 2, 4, 5, 7, 9, 11 };

    #region Callbacks

    /// <summary>
    /// Multicast delegate raised by SetRange after the computer-keyboard octave range changes; it
    /// is only altered through AddViewChanged and RemoveViewChanged.
    /// </summary>
    Action? _viewChanged;

    /// <summary>
    /// Raised with note number and velocity when a key starts sounding, whether from the computer
    /// keyboard, a mouse press, a slide onto a key or a latch.
    /// </summary>
    public Action<int, int>? NoteOn;
    /// <summary>
    /// Raised during a mouse press when the velocity at the pointer changes without leaving the
    /// key.
    /// </summary>
    public Action<int, int>? NoteUpdated;
    /// <summary>
    /// Raised with the note number when a key is released, slid off, unlatched, or cleared by
    /// ReleaseAllKeys with notify.
    /// </summary>
    public Action<int>? NoteOff;
    /// <summary>
    /// SustainOn is raised once when Shift goes down while playing is allowed; SustainOff pairs
    /// with the Shift release or with loss of focus.
    /// </summary>
    public Action? SustainOn;
    public Action? SustainOff;
    /// <summary>
    /// The note-edit callbacks receive NoteData.Tag, not the NoteData. Started and Finished bracket
    /// a drag, Moved and LengthChanged fire on each real change, and Activated fires on Enter or
    /// double click.
    /// </summary>
    public Action<object?>? NoteEditStarted;
    public Action<object?>? NoteEditFinished;
    public Action<object?, int, int>? NoteMoved;
    public Action<object?, int>? NoteLengthChanged;
    public Action<object?>? NoteActivated;

    /// <summary>
    /// Adds a handler without a lock. It reads the delegate, builds the combined one, and swaps it
    /// in with Interlocked.CompareExchange only if the field still holds what was read. Otherwise
    /// it retries with the newer value, so two concurrent adds cannot drop one another.
    /// </summary>
    public void AddViewChanged(Action handler)
    {
        Action? current = _viewChanged;
        Action? previous;
        do
        {
            previous = current;
            var combined = (Action?)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref _viewChanged, combined, previous);
        } while (current != previous);
    }

    /// <summary>
    /// Mirror of AddViewChanged using Delegate.Remove, with the same compare-and-retry loop;
    /// removing a handler that isn't present leaves the delegate as it was.
    /// </summary>
    public void RemoveViewChanged(Action handler)
    {
        Action? current = _viewChanged;
        Action? previous;
        do
        {
            previous = current;
            var remaining = (Action?)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref _viewChanged, remaining, previous);
        } while (current != previous);
    }

    #endregion

    #region Properties

    /// <summary>
    /// Lowest visible note. UpdateLayout rewrites it while normalizing (swapping it with the high
    /// end, clamping it to 0–126, moving it down off a black key), so the getter can return a
    /// different value than was set.
    /// </summary>
    public int GetVisibleLow()
    {
        return _visibleLow;
    }

    public void SetVisibleLow(int value)
    {
        // Only a real change discards the cached key bitmap through InvalidateKeyboard and
        // repaints.
        if (_visibleLow != value)
        {
            _visibleLow = value;
            InvalidateKeyboard();
            Invalidate();
        }
    }
    int _visibleLow;

    public int GetVisibleHigh()
    {
        return _visibleHigh;
    }

    public void SetVisibleHigh(int value)
    {
        if (_visibleHigh != value)
        {
            _visibleHigh = value;
            InvalidateKeyboard();
            Invalidate();
        }
    }
    /// <summary>
    /// Highest visible note, 127 by default; UpdateLayout clamps it to 1–127 and moves it up off a
    /// black key.
    /// </summary>
    int _visibleHigh = 127;

    public bool GetCompactMode()
    {
        return _compactMode;
    }

    public void SetCompactMode(bool value)
    {
        // Compact mode drops the 20-point label strip under the keys, sizes keys from the zoom
        // instead of the height, and hides the octave bars and right-click latching. Storing -1 as
        // the height forces UpdateLayout to rebuild the bitmap.
        _compactMode = value;
        _keyboardHeight = -1;
        Invalidate();
    }
    bool _compactMode;

    /// <summary>
    /// Gets/sets whether the note lanes share the full keyboard height
    /// </summary>
    public bool GetFitToHeight()
    {
        return _fitToHeight;
    }

    public void SetFitToHeight(bool value)
    {
        // Resets the cached height so the key bitmap and lane sizes are recomputed on the next
        // paint; GetLaneHeight shows how this flag changes the lane height.
        _fitToHeight = value;
        _keyboardHeight = -1;
        Invalidate();
    }
    bool _fitToHeight = true;

    public double GetZoom()
    {
        return _zoom;
    }

    public void SetZoom(double value)
    {
        // Zoom only feeds the white key width in compact mode; outside it the width comes from the
        // keyboard height.
        _zoom = value;
        InvalidateKeyboard();
        Invalidate();
    }
    double _zoom;

    public bool GetEditable()
    {
        return _editable;
    }

    public void SetEditable(bool value)
    {
        // Turning editing off releases every pressed or latched key and sends NoteOff for each, so
        // no note is left sounding while input is blocked.
        _editable = value;
        if (!_editable)
        {
            ReleaseAllKeys(true);
        }

        Invalidate();
    }
    bool _editable = true;

    public bool GetEditingNotes()
    {
        return _editingNotes;
    }

    public void SetEditingNotes(bool value)
    {
        // Leaving note editing also leaves length mode, which only applies to a selected note
        // being edited.
        _editingNotes = value;
        if (!_editingNotes)
        {
            _lengthMode = false;
        }

        Invalidate();
    }
    bool _editingNotes;

    /// <summary>
    /// Gets/sets whether to display note names
    /// </summary>
    public bool GetShowNoteNames()
    {
        return _showNoteNames;
    }

    public void SetShowNoteNames(bool value)
    {
        // A change rebuilds the bitmap, because UpdateLayout paints the labels into it.
        if (_showNoteNames != value)
        {
            _showNoteNames = value;
            InvalidateKeyboard();
            Invalidate();
        }
    }
    bool _showNoteNames;

    public List<NoteData> GetNotes()
    {
        // Returns the live list, not a copy; RefreshNotes sorts it and rewrites its lanes in
        // place.
        return _notes;
    }

    public void SetNotes(List<NoteData> value)
    {
        // Ignored while a note drag or length edit is in progress, so the note being edited is not
        // swapped out from under the gesture. A null list becomes an empty one.
        if (_dragging || _lengthMode)
            return;

        _notes = value ?? new List<NoteData>();
        RefreshNotes(true);
    }
    List<NoteData> _notes = new List<NoteData>();

    public void RefreshNotes(bool resetLanes)
    {
        // The steps are: sort notes by start key then end key, optionally clear every lane so all
        // are packed afresh, assign lanes to notes still at -1, then find the selection again by
        // its Tag. With resetLanes false, notes that already have lanes keep them and only new
        // notes are placed around them.
        object? selectedTag = _selectedNote != null ? _selectedNote.Tag : null;

        _notes.Sort((a, b) =>
        {
            if (a.StartKey != b.StartKey)
                return a.StartKey.CompareTo(b.StartKey);
            return a.EndKey.CompareTo(b.EndKey);
        });

        if (resetLanes && _notes != null)
        {
            foreach (var n in _notes)
            {
                n.Lane = -1;
            }
        }

        AssignLanes();

        if (selectedTag != null && _notes != null)
        {
            // Tags are matched by reference (object ==), so a boxed value-type tag matches only
            // the same box. If no note carries the tag, the selection becomes null.
            _selectedNote = _notes.FirstOrDefault(x => x.Tag == selectedTag);
        }
        else
        {
            _selectedNote = null;
        }

        Invalidate();
    }

    public NoteData? GetSelectedNote()
    {
        // Reports a selection only while editing notes, even though _selectedNote may still be
        // set.
        if (!_editingNotes)
            return null;

        return _selectedNote;
    }

    public void SelectNote(NoteData note)
    {
        // Notes not in the current list are ignored, so the selection always points into _notes.
        if (_notes.Contains(note))
        {
            _selectedNote = note;
            Invalidate();
        }
    }
    NoteData? _selectedNote;

    public NoteData? FindNoteByTag(object tag)
    {
        object t = tag;
        // Compares tags by reference, like RefreshNotes.
        return _notes.FirstOrDefault(x => x.Tag == t);
    }

    public Rectangle GetNoteRectangle(NoteData note)
    {
        // Uses the same geometry as OnDraw outside length mode. The x span runs from the start key
        // centre to the end key centre, and lanes stack upward from the bottom of the keys, each
        // laneHeight tall plus a 2-point gap. Example: lane 0 with laneHeight 10 on keys 100 high
        // has top 100 - 1 - 12 = 87.
        int lanes = _notes.Max(x => x.Lane) + 1;
        double laneHeight = GetLaneHeight(lanes);
        GetNoteExtent(note.StartKey, note.EndKey, out double x1, out double x2);
        double y1 = _keyboardHeight - 1 - (note.Lane + 1) * (laneHeight + 2);
        return new Rectangle(x1, y1, x2 - x1, laneHeight);
    }

    /// <summary>
    /// Sets the octaves played by the lower and upper rows of the computer keyboard
    /// </summary>
    public void SetRange(int startOctave, int endOctave)
    {
        // Refuses an unchanged range, and refuses any change while a key is Pressed, because key
        // releases are mapped through the current range; moving it mid-press would send NoteOff to
        // a different note. ViewChanged is raised only after a real change.
        if (_rangeStart == startOctave && _rangeEnd == endOctave)
            return;

        // Don't move the range while keys are pressed
        for (int note = 0; note < 128; note++)
        {
            if ((_keyFlags[note] & KeyFlags.Pressed) != 0)
                return;
        }

        _rangeStart = startOctave;
        _rangeEnd = endOctave;
        Invalidate();

        _viewChanged?.Invoke();
    }

    void MoveRange(int octave)
    {
        // Sets both ends to octave and octave+1, but only if both octaves are at least partly
        // visible; afterwards the lower row is always one octave under the upper.
        if (!IsOctaveVisible(octave) || !IsOctaveVisible(octave + 1))
            return;

        SetRange(octave, octave + 1);
    }

    void SetRangeStartOctave(int octave)
    {
        // Changes only the lower-row octave; it may end up equal to or above the upper one, since
        // only visibility is checked.
        if (!IsOctaveVisible(octave))
            return;

        SetRange(octave, _rangeEnd);
    }

    void SetRangeEndOctave(int octave)
    {
        // Changes only the upper-row octave, with the same visibility check and no ordering check.
        if (!IsOctaveVisible(octave))
            return;

        SetRange(_rangeStart, octave);
    }

    public int GetRangeStart()
    {
        return _rangeStart;
    }

    public int GetRangeEnd()
    {
        return _rangeEnd;
    }
    int _rangeStart;
    int _rangeEnd;

    #endregion

    #region Key State

    public void SetKeyFlag(int note, bool on)
    {
        // Only toggles Highlighted, leaving Pressed, Held and Keyboard untouched, and repaints
        // only if the flag changed. It sends no note callbacks.
        KeyFlags flags = _keyFlags[note];
        KeyFlags newFlags = on ? flags | KeyFlags.Highlighted : flags & ~KeyFlags.Highlighted;
        if (newFlags != flags)
        {
            _keyFlags[note] = newFlags;
            Invalidate();
        }
    }

    public void ToggleKeyHold(int note, int velocity)
    {
        // Latches a key: the first call sets Held and sends NoteOn, and the second clears Held and
        // sends NoteOff. The latch velocity also becomes the velocity used for later
        // computer-keyboard notes.
        if ((_keyFlags[note] & KeyFlags.Held) == 0)
        {
            _keyFlags[note] |= KeyFlags.Held;
            RaiseNoteOn(note, velocity);
            _lastVelocity = velocity;
        }
        else
        {
            _keyFlags[note] &= ~KeyFlags.Held;
            RaiseNoteOff(note);
        }

        Invalidate();
    }

    /// <summary>
    /// Release all keys
    /// </summary>
    public void ReleaseAllKeys(bool notify)
    {
        // With notify, NoteOff goes only to keys that were Pressed or Held; keys that were merely
        // Highlighted are cleared silently. All flags, press counts and source masks are zeroed in
        // every case, so external highlights are lost too.
        for (int note = 0; note < _keyFlags.Length; note++)
        {
            if (notify && (_keyFlags[note] & (KeyFlags.Pressed | KeyFlags.Held)) != 0)
            {
                RaiseNoteOff(note);
            }
            _keyFlags[note] = KeyFlags.None;
        }

        for (int i = 0; i < _pressCounts.Length; i++)
        {
            _pressCounts[i] = 0;
        }

        for (int i = 0; i < _pitchPressMask.Length; i++)
        {
            _pitchPressMask[i] = 0;
        }

        Invalidate();
    }

    /// <summary>
    /// Mark a key as pressed or released by one of several sources
    /// </summary>
    /// <param name="note">The key</param>
    /// <param name="source">The source bit</param>
    /// <param name="pressed">True for pressed, false for released</param>
    public void SetPitchPressed(int note, int source, bool pressed)
    {
        // The mask is 16 bits, so sources 0 to 15 each get their own bit. Example: sources 0 and 2
        // press note 60, and the mask becomes 0b101, with the highlight set by the first press.
        // Releasing source 0 leaves 0b100 and the highlight stays; releasing source 2 clears it.
        if (note < 0 || note > 127)
            return;

        var mask = (ushort)(1 << source);

        if (pressed)
        {
            // First source to press this key highlights it
            if (_pitchPressMask[note] == 0)
            {
                SetKeyFlag(note, true);
            }

            _pitchPressMask[note] |= mask;
            return;
        }

        _pitchPressMask[note] = (ushort)(_pitchPressMask[note] & ~mask);

        // Last source released, remove the highlight
        if (_pitchPressMask[note] == 0)
        {
            SetKeyFlag(note, false);
        }
    }

    public bool IsOverKeyboard(Vector pt)
    {
        // True for points at or below the bottom edge of the keys, which is the strip where octave
        // bars and labels are drawn.
        return pt.Y >= _keyboardHeight;
    }

    /// <summary>
    /// Play notes and adjust the keyboard range from the computer keyboard
    /// </summary>
    public bool ProcessKey(Key key, bool bKeyboardCaptured)
    {
        // Returns true when the key was consumed. Every key is ignored while 'K' or Alt is held.
        // bKeyboardCaptured lets notes play even when the view isn't editable.
        if (Keyboard.IsKeyPressed('K'))
        {
            return false;
        }

        bool bShiftPressed = Keyboard.IsKeyPressed(KeyCodeShift);
        bool bCtrlPressed = Keyboard.IsKeyPressed(KeyCodeControl);
        if (Keyboard.IsKeyPressed(KeyCodeAlt))
        {
            return false;
        }

        // Key down?
        if (key.EventKind == KeyEventKind.Press)
        {
            // A note key plays only without Ctrl. The Keyboard-flag check skips repeated presses
            // of a key that is already down. The velocity is the last mouse or latch velocity with
            // a floor of 40: 25 becomes 40, and 80 stays 80.
            if (!bCtrlPressed && (_editable || bKeyboardCaptured))
            {
                int note = KeyCodeToNote(key.KeyCode);
                if (note >= 0 && (_keyFlags[note] & KeyFlags.Keyboard) != KeyFlags.Keyboard)
                {
                    UpdatePress(note, true, true);
                    RaiseNoteOn(note, _lastVelocity < 40 ? 40 : _lastVelocity);
                }
            }

            // Note keys also reach this switch and land in the default case, which reports them
            // handled.
            switch (key.KeyCode)
            {
                case KeyCodeEscape:
                    return false;

                // Shift key holds the sustain
                case KeyCodeShift:
                {
                    // Sustain turns on once per Shift hold; repeated presses while _sustain is set
                    // send nothing.
                    if (!_sustain && (_editable || bKeyboardCaptured))
                    {
                        _sustain = true;
                        RaiseSustainOn();
                    }
                    return true;
                }

                case KeyCodePageDown:
                case KeyCodeDown:
                    // Down or PageDown lowers by one octave: Shift moves only the upper-row
                    // octave, Ctrl only the lower-row one, and otherwise MoveRange moves both.
                    // Each step is rejected when its target octave isn't visible.
                    if (bShiftPressed)
                    {
                        SetRangeEndOctave(_rangeEnd - 1);
                    }
                    else if (bCtrlPressed)
                    {
                        SetRangeStartOctave(_rangeStart - 1);
                    }
                    else
                    {
                        MoveRange(_rangeStart - 1);
                    }
                    return true;

                case KeyCodePageUp:
                case KeyCodeUp:
                    // Up or PageUp raises by one octave, with the same Shift, Ctrl and plain
                    // choices as the downward keys.
                    if (bShiftPressed)
                    {
                        SetRangeEndOctave(_rangeEnd + 1);
                    }
                    else if (bCtrlPressed)
                    {
                        SetRangeStartOctave(_rangeStart + 1);
                    }
                    else
                    {
                        MoveRange(_rangeStart + 1);
                    }
                    return true;

                // Cursor left/right scroll the keyboard
                case KeyCodeLeft:
                    // In note editing the arrows belong to OnKey. Otherwise scrolling starts from
                    // GetScrollOffset, the clamped effective offset, so repeated presses at an end
                    // don't build up hidden overshoot. Left raises the offset, shifting the keys
                    // right by one white key width to reveal lower notes.
                    if (_editingNotes)
                        return false;
                    _scrollOffset = GetScrollOffset() + _whiteKeyWidth;
                    Invalidate();
                    return true;

                case KeyCodeRight:
                    if (_editingNotes)
                        return false;
                    _scrollOffset = GetScrollOffset() - _whiteKeyWidth;
                    Invalidate();
                    return true;

                default:
                    // The 'A' character releases every key with notifications and is reported
                    // handled even when playing isn't allowed. Other keys count as handled only
                    // when Ctrl is up and playing is allowed.
                    if (key.CharCode == 'A')
                    {
                        if (_editable || bKeyboardCaptured)
                        {
                            ReleaseAllKeys(true);
                        }
                        return true;
                    }
                    if (bCtrlPressed || !(_editable || bKeyboardCaptured))
                    {
                        return false;
                    }
                    return true;
            }
        }

        // Anything that isn't a press is treated as a release. NoteOff is raised before the press
        // count drops, and UpdatePress clears the Keyboard flag.
        int upNote = KeyCodeToNote(key.KeyCode);
        if (upNote >= 0 && (_editable || bKeyboardCaptured))
        {
            // Key up, release the note
            RaiseNoteOff(upNote);
            UpdatePress(upNote, false, true);
            return true;
        }

        if (key.KeyCode == KeyCodeShift)
        {
            // Shift key up, end the sustain
            if (_sustain && (_editable || bKeyboardCaptured))
            {
                _sustain = false;
                RaiseSustainOff();
            }
            return true;
        }

        return false;
    }

    #endregion

    #region Gui Kit Overrides

    protected override void OnGeometryChanged(GeometryFlag flags)
    {
        if ((flags & (GeometryFlag.FrameSize | GeometryFlag.ContentSize)) != 0)
        {
            // A cached height of 0 makes UpdateLayout's equality test fail for any nonzero height,
            // so the key bitmap is rebuilt at the new size.
            _keyboardHeight = 0;
        }

        base.OnGeometryChanged(flags);
    }

    /// <summary>
    /// Handle a broadcast message
    /// </summary>
    protected override void OnBroadcast(object o)
    {
        // The integer 1 clears the per-colour note bar drawables so GetRangeBarDrawable rebuilds
        // them from the theme on the next paint; other messages are ignored.
        if (o is int i)
        {
            switch (i)
            {
                case 1:
                    for (int xx = 0; xx < _rangeBarDrawables.Length; xx++)
                    {
                        _rangeBarDrawables[xx] = null;
                    }

                    Invalidate();
                    break;
            }
        }
    }

    /// <summary>
    /// Draw the keys and the note bars
    /// </summary>
    /// <param name="dc">The drawing context</param>
    protected override void OnDraw(DrawingContext dc)
    {
        base.OnDraw(dc);

        // Layout is refreshed first because every coordinate below depends on the key sizes and
        // the bitmap it computes.
        UpdateLayout();

        // origin is the x of white index 0 (note 0), which may lie far to the left; a key at white
        // index w starts at origin + w * pitch.
        double origin = GetKeyOrigin();
        dc.DrawBitmap(_keysBitmap!, new Vector(GetBitmapOffset(), 0), 1f);

        // Highlighted or pressed white keys
        for (int note = _visibleLow; note <= _visibleHigh; note++)
        {
            if (_keyFlags[note] != KeyFlags.None)
            {
                // Only flagged keys are repainted over the bitmap. Example: note 64 is white
                // position 2 in octave 5, so its x is origin + 37 * pitch.
                int whiteIndex = WhiteKeyIndex[note % 12];
                if (whiteIndex >= 0)
                {
                    var drawable = GetKeyStateDrawable(_keyFlags[note]) ?? _theme.WhiteKey;
                    dc.DrawDrawable(drawable, new Rectangle(origin + (7 * (note / 12) + whiteIndex) * _whiteKeyPitch, -1, _whiteKeyWidth, _keyboardHeight + 1));
                }
            }
        }

        // Black keys, redrawn when they or a neighbour are highlighted
        for (int note = _visibleLow; note <= _visibleHigh; note++)
        {
            int blackIndex = BlackKeyIndex[note % 12];
            if (blackIndex < 0)
            {
                continue;
            }

            // A white overlay covers the edges of its black neighbours, so a black key is
            // repainted when it or either adjacent white key has flags. note - 1 stays in bounds
            // because a black key is never note 0.
            if (_keyFlags[note - 1] != KeyFlags.None || _keyFlags[note] != KeyFlags.None || (note + 1 < 128 && _keyFlags[note + 1] != KeyFlags.None))
            {
                var drawable = GetKeyStateDrawable(_keyFlags[note]) ?? _theme.BlackKey;
                dc.DrawDrawable(drawable, new Rectangle(origin + _blackKeyOffset + (7 * (note / 12) + blackIndex) * _whiteKeyPitch, -1, _blackKeyWidth, _blackKeyHeight + 1));
            }
        }

        // Note bars
        if (_notes.Count > 0)
        {
            // The lane count is the highest assigned lane plus one, and lanes stack upward from
            // the bottom of the keys.
            int lanes = _notes.Max(x => x.Lane) + 1;
            double laneHeight = GetLaneHeight(lanes);
            foreach (var note in _notes)
            {
                GetNoteExtent(note.StartKey, note.EndKey, out double x1, out double x2);
                if (x1 == x2)
                    continue;

                // In length mode only the selected note is drawn, forced into lane 0, with a faded
                // ghost in lane 1 shifted right by its Length in keys.
                if (_lengthMode && note != _selectedNote)
                    continue;

                int lane = _lengthMode ? 0 : note.Lane;
                double top = _keyboardHeight - 1 - (lane + 1) * (laneHeight + 2);
                var rect = new Rectangle(x1, top, x2 - x1, laneHeight);
                dc.DrawDrawable(GetRangeBarDrawable(note.Color), rect);

                // Labels are drawn only when lanes share the keyboard height and the bar is taller
                // than the font.
                if (_fitToHeight && !string.IsNullOrEmpty(note.Label) && rect.Height > _theme.RangeFont.Size)
                {
                    dc.DrawText(note.Label, rect, _theme.RangeFont, _theme.RangeTextColor, Gravity.Center, 1);
                }

                if (_editingNotes)
                {
                    var options = new DrawableOptions() { ControlState = note == _selectedNote ? ControlState.Selected : default };
                    // Handles default to 15 by 15 points when the theme gives no size. They are
                    // centred on each end of the bar and snapped to the content scale, and
                    // HitTestNote uses the same geometry.
                    var sz = _theme.RangeHandle.PointSize ?? new Size(15, 15);

                    var handleY = (top + laneHeight / 2 - sz.Height / 2).Snap(DpiContent);
                    dc.DrawDrawable(_theme.RangeHandle,
                        new Rectangle((x1 - sz.Width / 2).Snap(DpiContent), handleY, sz.Width, sz.Height), options);
                    dc.DrawDrawable(_theme.RangeHandle,
                        new Rectangle((x2 - sz.Width / 2).Snap(DpiContent), handleY, sz.Width, sz.Height), options);

                    // Ghost of the note shifted by its length
                    if (_lengthMode)
                    {
                        GetNoteExtent(note.StartKey + note.Length, note.EndKey + note.Length, out x1, out x2);
                        top = _keyboardHeight - 1 - 2 * (laneHeight + 2);
                        var ghostOptions = new DrawableOptions() { Alpha = 0.33f };
                        dc.DrawDrawable(GetRangeBarDrawable(note.Color), new Rectangle(x1, top, x2 - x1, laneHeight), ghostOptions);
                    }
                }
            }
        }

        // Bars below the keyboard showing the octaves played by the computer keyboard
        if (!GetCompactMode() && _editable && IsInteractive)
        {
            // The two bars mark the lower-row and upper-row octaves in the strip below the keys.
            // Each spans the octave's seven white keys, inset by 3 points at the left and 2 at the
            // right. Example with pitch 20: octave 4 starts at origin + 563 and is 135 wide.
            IDrawable octaveBar = _theme.OctaveBar;
            if (IsOctaveVisible(_rangeStart))
            {
                dc.DrawDrawable(octaveBar,
                    new Rectangle(origin + _rangeStart * _whiteKeyPitch * 7 + 3, _keyboardHeight + 3, _whiteKeyPitch * 7 - 5, 3),
                    ControlState);
            }

            if (IsOctaveVisible(_rangeEnd))
            {
                dc.DrawDrawable(octaveBar,
                    new Rectangle(origin + _rangeEnd * _whiteKeyPitch * 7 + 3, _keyboardHeight + 3, _whiteKeyPitch * 7 - 5, 3),
                    ControlState);
            }
        }
    }

    /// <summary>
    /// Update the mouse cursor when over a note's handles
    /// </summary>
    protected override void OnSetCursor(Vector pt)
    {
        // Both end handles show a resize cursor, and the body or ghost a hand; outside note
        // editing the base cursor applies.
        if (_editingNotes && HitTestNote(pt, out _, out NoteZone zone))
        {
            if (zone == NoteZone.Start || zone == NoteZone.End)
            {
                SetCursor(CursorKind.ResizeUpDown);
                return;
            }

            SetCursor(CursorKind.Hand);
            return;
        }

        base.OnSetCursor(pt);
    }

    /// <summary>
    /// Release all keys played from the computer keyboard
    /// </summary>
    protected override void OnFocusPresenceChanged()
    {
        // Losing focus releases every key marked as played from the computer keyboard, sending
        // NoteOff for each, and ends Shift sustain and length mode. Keys pressed by mouse or
        // latched are left alone.
        if (ActiveFocusPresence == Presence.Absent)
        {
            for (int i = 0; i < _keyFlags.Length; i++)
            {
                if ((_keyFlags[i] & KeyFlags.Keyboard) == KeyFlags.Keyboard)
                {
                    RaiseNoteOff(i);
                    UpdatePress(i, false, true);
                }
            }

            if (_sustain && _editable)
            {
                _sustain = false;
                RaiseSustainOff();
            }

            if (_lengthMode)
            {
                _lengthMode = false;
            }
        }
        Invalidate();
        base.OnFocusPresenceChanged();
    }

    /// <summary>
    /// Handle key events
    /// </summary>
    /// <param name="e">The key event</param>
    protected override void OnKey(Key e)
    {
        // In note editing mode, Tab, Enter, Ctrl and the left and right arrows edit notes and
        // return. Every other key, and every key outside that mode, goes to ProcessKey without
        // keyboard capture.
        if (_editingNotes)
        {
            // Key down?
            if (e.EventKind == KeyEventKind.Press)
            {
                switch (e.KeyCode)
                {
                    // TAB key cycles through notes
                    case KeyCodeTab:
                        if (_notes.Count > 0)
                        {
                            // Steps the selection forward, or back with Shift, wrapping around;
                            // adding Count keeps the index non-negative. With 4 notes and the last
                            // one selected, (3 + 4 + 1) % 4 = 0. With nothing selected, IndexOf
                            // gives -1 and Tab picks the first note.
                            int i = (_notes.IndexOf(_selectedNote!) + _notes.Count + (Keyboard.IsKeyPressed(KeyCodeShift) ? -1 : 1)) % _notes.Count;
                            _selectedNote = _notes[i];
                            Invalidate();
                        }
                        return;

                    case KeyCodeEnter:
                        if (_selectedNote != null)
                        {
                            NoteActivated?.Invoke(_selectedNote.Tag);
                        }
                        return;

                    // Control key switches to length editing
                    case KeyCodeControl:
                        // Holding Ctrl enters length mode, where the arrows change Length instead
                        // of the keys; the release branch below leaves it.
                        if (_editingNotes)
                        {
                            _lengthMode = true;
                            Invalidate();
                        }
                        return;

                    // Cursor left/right
                    case KeyCodeLeft:
                    case KeyCodeRight:
                        if (_selectedNote != null)
                        {
                            if (_lengthMode)
                            {
                                SetSelectedNoteLength(_selectedNote.Length + (e.KeyCode == KeyCodeRight ? 1 : -1));
                                return;
                            }

                            int s = _selectedNote.StartKey;
                            int ee = _selectedNote.EndKey;

                            // With Shift only the end key moves, keeping at least one key between
                            // start and end, so 60–64 can shrink only to 60–61. Without Shift both
                            // ends move together and stop at 0 or 127.
                            if (Keyboard.IsKeyPressed(KeyCodeShift))
                            {
                                if (e.KeyCode == KeyCodeLeft && ee > s + 1)
                                    ee--;
                                if (e.KeyCode == KeyCodeRight && ee < 127)
                                    ee++;
                            }
                            else
                            {
                                if (e.KeyCode == KeyCodeLeft && s > 0)
                                {
                                    s--;
                                    ee--;
                                }

                                if (e.KeyCode == KeyCodeRight && ee < 127)
                                {
                                    s++;
                                    ee++;
                                }
                            }

                            MoveSelectedNote(s, ee);
                        }
                        return;
                }
            }

            // Control key up?
            if (e.EventKind == KeyEventKind.Release && e.KeyCode == KeyCodeControl)
            {
                // A Ctrl release is consumed here even when length mode was already off, so it
                // never reaches ProcessKey while editing notes.
                if (_lengthMode)
                {
                    _lengthMode = false;
                    Invalidate();
                }
                return;
            }
        }

        ProcessKey(e, false);
    }

    /// <summary>
    /// Handle touch events
    /// </summary>
    /// <param name="e">The touch event</param>
    protected override void OnTouch(Touch e)
    {
        Vector p = e.ViewPoint(this);

        // key is -1 when the point is off the keys or outside the visible range.
        int key = KeyAtPoint(p);

        // A right click selects the note under the pointer when editing notes, and otherwise
        // latches the key under it; the latch is skipped in compact mode.
        if (e.Kind == TouchKind.RightMouse && e.State == TouchState.Down)
        {
            if (_editingNotes)
            {
                if (_editingNotes && HitTestNote(p, out NoteData? hitNote, out _))
                {
                    _selectedNote = hitNote;
                    Invalidate();
                    return;
                }
            }
            else if (IsInteractive && !GetCompactMode() && key >= 0)
            {
                ToggleKeyHold(key, GetVelocity(e));
            }
            return;
        }

        if (e.IsPrimary && e.State == TouchState.Down)
        {
            TakeFocus(true);

            // When the view isn't editable, or while editing notes, a press on a note starts a
            // note drag (a double click activates the note instead), and a press anywhere else
            // starts a scroll drag.
            if (!_editable || _editingNotes)
            {
                if (_editingNotes && HitTestNote(p, out NoteData? note, out _))
                {
                    if (e.TapCount == 2)
                    {
                        // Double click activates the note
                        NoteActivated?.Invoke(note.Tag);
                        e.Update(TouchState.Cancelled);
                    }
                    else
                    {
                        TrackGesture(CreateNoteDragGesture(e));
                    }
                }
                else
                {
                    TrackGesture(CreateScrollGesture(e));
                }
            }
            else if (key >= 0)
            {
                // Ctrl-click latches without starting a gesture; a plain click starts a press
                // gesture that can slide across keys.
                if (Keyboard.IsKeyPressed(KeyCodeControl))
                {
                    // Ctrl+Click latches the key
                    ToggleKeyHold(key, GetVelocity(e));
                    e.Update(TouchState.Cancelled);
                }
                else
                {
                    TrackGesture(CreateKeyPressGesture(e));
                }
            }
            else if (p.Y > _keyboardHeight)
            {
                // The bar below the keyboard for moving the key range
                int octave = (int)((p.X - GetKeyOrigin()) / (_whiteKeyPitch * 7));

                if (Keyboard.IsKeyPressed(KeyCodeShift))
                {
                    // Shift + Click = Change upper octave
                    SetRangeEndOctave(octave);
                    e.Update(TouchState.Cancelled);
                }
                else if (Keyboard.IsKeyPressed(KeyCodeControl))
                {
                    // Control + Click = Change lower octave
                    SetRangeStartOctave(octave);
                    e.Update(TouchState.Cancelled);
                }
                else
                {
                    // Click = Move whole range
                    if (_rangeStart != octave && _rangeEnd != octave)
                    {
                        MoveRange(octave);
                    }

                    TrackGesture(CreateScrollGesture(e));
                }
            }
        }

        // Every touch event is forwarded to the tracked gestures, including the one that just
        // created a gesture.
        UpdateGestures(e);
        base.OnTouch(e);
    }

    protected override void OnLoadTheme()
    {
        base.OnLoadTheme();
        // _theme starts as null and is only assigned here. The cached height is reset so the keys
        // are repainted with the new drawables.
        _theme = GetThemeClass<ThemeData>();
        _keyboardHeight = 0;
    }

    #endregion

    #region Notifications

    protected void RaiseNoteOn(int note, int velocity)
    {
        // All note callbacks go through these helpers, and a callback with no handler is simply
        // skipped.
        NoteOn?.Invoke(note, velocity);
    }

    protected void RaiseNoteUpdated(int note, int velocity)
    {
        NoteUpdated?.Invoke(note, velocity);
    }

    protected void RaiseNoteOff(int note)
    {
        NoteOff?.Invoke(note);
    }

    protected void RaiseSustainOn()
    {
        SustainOn?.Invoke();
    }

    protected void RaiseSustainOff()
    {
        SustainOff?.Invoke();
    }

    #endregion

    #region Layout

    void InvalidateKeyboard()
    {
        // Marks the cached height stale so UpdateLayout rebuilds the key bitmap on the next paint.
        _keyboardHeight = -1;
    }

    double GetLaneHeight(int lanes)
    {
        double laneHeight;
        // With fit-to-height, the full key height is divided by the lane count, at least 2.
        // Otherwise lanes share only the area above the black keys, counted as at least 5 lanes
        // and truncated to whole points. The result is then clamped between 3 and the range font
        // size plus 6. Example: keys 100 high, black keys 67, 3 lanes, font 12. Fitting gives
        // 33.3, capped to 18; not fitting gives (int)(33.3 / 5) = 6.
        if (_fitToHeight)
        {
            laneHeight = _keyboardHeight / Math.Max(lanes, 2);
        }
        else
        {
            laneHeight = (int)((_keyboardHeight - _blackKeyHeight) / Math.Max(lanes, 5));
        }

        if (laneHeight < 3)
            laneHeight = 3;

        if (laneHeight > _theme.RangeFont.Size + 6)
            laneHeight = _theme.RangeFont.Size + 6;

        return laneHeight;
    }

    /// <summary>
    /// Normalize the visible range and render the unpressed keys to a bitmap
    /// </summary>
    void UpdateLayout()
    {
        // The visible range is normalized on every paint: it is swapped if reversed, kept at least
        // two notes wide, and clamped to 0–126 at the low end and 1–127 at the high end. It is
        // then widened outward so both ends are white keys, so 61–70 becomes 60–71.
        if (_visibleLow > _visibleHigh)
        {
            int temp = _visibleLow;
            _visibleLow = _visibleHigh;
            _visibleHigh = temp;
        }

        if (_visibleHigh == _visibleLow)
            _visibleHigh = _visibleLow + 1;
        if (_visibleLow < 0)
            _visibleLow = 0;
        if (_visibleLow > 126)
            _visibleLow = 126;
        if (_visibleHigh < 1)
            _visibleHigh = 1;
        if (_visibleHigh > 127)
            _visibleHigh = 127;

        // Start and end on white keys
        GetWhiteKeyIndex(_visibleLow, out bool isBlack);
        if (isBlack)
            _visibleLow--;
        GetWhiteKeyIndex(_visibleHigh, out isBlack);
        if (isBlack)
            _visibleHigh++;

        // The bitmap is rebuilt only when the keyboard height changes; other setters force a
        // rebuild by storing -1 or 0 as the cached height.
        double keyboardHeight = ContentBounds.Height - (_compactMode ? 0 : 20);
        if (_keyboardHeight == keyboardHeight)
            return;

        if (_keysBitmap != null)
        {
            _keysBitmap.Dispose();
            _keysBitmap = null;
        }

        _keyboardHeight = keyboardHeight;

        // The bitmap holds only this white-key span, and _firstKeyOffset maps it back to white
        // index 0.
        int firstWhite = GetWhiteKeyIndex(_visibleLow);
        int lastWhite = GetWhiteKeyIndex(_visibleHigh);

        // Key sizes follow a width-to-height ratio of 14:56, based on the height or, in compact
        // mode, the zoom. Example: keys 100 high give white keys 25 wide, black keys about 67 high
        // and 25 * 7 / 12 ≈ 14.6 wide. Compact mode with zoom 100 gives a width of (100 - 20) / 4
        // = 20.
        if (_compactMode)
        {
            _whiteKeyWidth = ((_zoom - 20) * 14 / 56).Snap(DpiContent);
            _blackKeyHeight = ContentBounds.Height / 6;
            if (_blackKeyHeight < 6)
                _blackKeyHeight = 6;
        }
        else
        {
            _whiteKeyWidth = (_keyboardHeight * 14 / 56).Snap(DpiContent);
            _blackKeyHeight = (_keyboardHeight * 2 / 3).Snap(DpiContent);
        }

        _blackKeyWidth = (_whiteKeyWidth * 7 / 12).Snap(DpiContent);
        // The pitch is the width less 1/DpiContent, so adjacent white keys overlap by that amount
        // and share one border.
        _whiteKeyPitch = (_whiteKeyWidth - (double)((ScaleFactor)1.0 / DpiContent)).Snap(DpiContent);
        _firstKeyOffset = firstWhite * _whiteKeyPitch;

        _keysBitmap = new Bitmap(_whiteKeyPitch * (lastWhite - firstWhite + 1) + (double)DpiContent, ContentBounds.Height, (double)DpiContent);
        var ctx = _keysBitmap.CreateDrawingContext();

        // White keys
        for (int i = firstWhite; i <= lastWhite; i++)
        {
            ctx.DrawDrawable(_theme.WhiteKey, new Rectangle(_whiteKeyPitch * (i - firstWhite), -1, _whiteKeyWidth, _keyboardHeight + 1));
            // White index 35 is 5 * 7 + 0, the C of octave 5 (note 60), which gets an extra
            // overlay in compact mode.
            if (i == 35 && _compactMode)
            {
                ctx.DrawDrawable(_theme.MiddleCKey, new Rectangle(_whiteKeyPitch * (i - firstWhite), -1, _whiteKeyWidth, _keyboardHeight + 1));
            }
        }

        // Black keys
        _blackKeyOffset = (_whiteKeyPitch - _blackKeyWidth / 2).Snap(DpiContent);
        // _blackKeyOffset is one pitch minus half a black width, which centres each black key on
        // the boundary after white key i. White positions 2 and 6 (E and B) have no black key
        // after them, and the last white key gets none so nothing spills past the bitmap.
        for (int i = firstWhite; i <= lastWhite; i++)
        {
            switch (i % 7)
            {
                case 2:
                case 6:
                    continue;
            }

            if (i != lastWhite)
            {
                ctx.DrawDrawable(_theme.BlackKey, new Rectangle(_whiteKeyPitch * (i - firstWhite) + _blackKeyOffset, -1, _blackKeyWidth, _blackKeyHeight + 1));
            }
        }

        // Labels below the keys
        if (!_compactMode)
        {
            if (GetShowNoteNames())
            {
                // Narrow keys, with a pitch under 25, get a number only at each C, while wider
                // keys number every white key. A C that is the last visible white key is not
                // labelled, because the test is strictly less than lastWhite.
                if (_whiteKeyPitch < 25)
                {
                    // Note number of each C
                    for (int oct = 0; oct <= 10; oct++)
                    {
                        if (oct * 7 >= firstWhite && oct * 7 < lastWhite)
                        {
                            double x = (oct * 7 - firstWhite) * _whiteKeyPitch;
                            ctx.DrawText((oct * 12).ToString(), new Rectangle(x + 2, _keyboardHeight + 3, 40, 17),
                                _theme.OctaveLabelFont, _theme.OctaveLabelTextColor, Gravity.Left | Gravity.Top, 1);
                            ctx.FillRectangle(new Rectangle(x, _keyboardHeight + 2, 1, 16), _theme.OctaveLabelDividerColor);
                        }
                    }
                }
                else
                {
                    // Note number of each white key
                    for (int i = firstWhite; i <= lastWhite; i++)
                    {
                        // Example: white index 37 is octave 5, position 2, giving 5 * 12 + 4 = 64.
                        // Numbers outside 0–127 are skipped.
                        int keyNum = i / 7 * 12 + WhiteKeyNotes[i % 7];
                        if (keyNum >= 0 && keyNum <= 127)
                        {
                            double x = (i - firstWhite) * _whiteKeyPitch;
                            ctx.DrawText(keyNum.ToString(), new Rectangle(x + 2, _keyboardHeight + 3, _whiteKeyPitch, 17),
                                _theme.OctaveLabelFont, _theme.OctaveLabelTextColor, Gravity.Center, 1);
                        }
                    }

                    // C dividers
                    for (int oct = 0; oct <= 10; oct++)
                    {
                        if (oct * 7 >= firstWhite && oct * 7 < lastWhite)
                        {
                            double x = (oct * 7 - firstWhite) * _whiteKeyPitch;
                            ctx.FillRectangle(new Rectangle(x, _keyboardHeight + 2, 1, 16), _theme.OctaveLabelDividerColor);
                        }
                    }
                }
            }
            else
            {
                // Octave numbers
                for (int oct = 0; oct <= 10; oct++)
                {
                    if (oct * 7 >= firstWhite && oct * 7 < lastWhite)
                    {
                        double x = (oct * 7 - firstWhite) * _whiteKeyPitch;
                        // The label is oct + OctaveOffset - 2; with an offset of 0, the C at note
                        // 60 is labelled 3.
                        ctx.DrawText((oct - (1 - NoteNumbers.OctaveOffset) - 1).ToString(), new Rectangle(x + 2, _keyboardHeight + 3, 40, 17),
                            _theme.OctaveLabelFont, _theme.OctaveLabelTextColor, Gravity.Left | Gravity.Top, 1);
                        ctx.FillRectangle(new Rectangle(x, _keyboardHeight + 2, 1, 16), _theme.OctaveLabelDividerColor);
                    }
                }
            }
        }

        ctx.Dispose();
    }

    bool IsOctaveVisible(int octave)
    {
        // An octave counts as visible when its first or last note lies in range. With a range of
        // 21–108, both octave 1 (12–23) and octave 9 (108–119) qualify.
        int first = octave * 12;
        int last = octave * 12 + 11;
        return (first >= _visibleLow && first <= _visibleHigh) || (last >= _visibleLow && last <= _visibleHigh);
    }

    void GetNoteExtent(int startKey, int endKey, out double x1, out double x2)
    {
        // Bars run from the centre of the start key to the centre of the end key. A single-key
        // note is widened by 5 points on each side so it stays visible and clickable.
        x1 = GetKeyCenterX(startKey);
        x2 = GetKeyCenterX(endKey);
        if (startKey == endKey)
        {
            x1 = x1 - 5;
            x2 = x2 + 5;
        }
    }

    double GetKeyCenterX(int note)
    {
        // Notes below 0 return the origin, and notes above 127 map to 128 so the end of the
        // keyboard has a position. A black key returns the left edge of the next white key: note
        // 61 becomes 62, white index 5 * 7 + 1 = 36, so x is origin + 36 * pitch, the C–D
        // boundary.
        if (note < 0)
            return GetKeyOrigin();

        if (note > 127)
            note = 128;

        int whiteIndex = WhiteKeyIndex[note % 12];
        if (whiteIndex >= 0)
        {
            return GetKeyOrigin() + (7 * (note / 12) + whiteIndex) * _whiteKeyPitch + _whiteKeyPitch / 2;
        }

        // Black keys sit on the boundary before the next white key
        note++;
        return GetKeyOrigin() + (7 * (note / 12) + WhiteKeyIndex[note % 12]) * _whiteKeyPitch;
    }

    int NoteFromX(double x)
    {
        // Finds the white key under x, then returns the lower neighbour if its centre is nearer,
        // or else the upper neighbour if that is nearer. This lets black keys be picked between
        // whites. Example: with pitch 20 and origin 0, x = 719 falls in white 35 (note 60, centre
        // 710). The centre of 61 at 720 is nearer, so 61 is returned.
        int white = (int)((x - GetKeyOrigin()) / _whiteKeyPitch);
        if (white < 0)
            white = 0;

        int note = white / 7 * 12 + WhiteKeyNotes[white % 7];
        if (note > 1 && Math.Abs(x - GetKeyCenterX(note)) > Math.Abs(x - GetKeyCenterX(note - 1)))
        {
            return note - 1;
        }

        if (note < 127)
        {
            if (Math.Abs(x - GetKeyCenterX(note)) > Math.Abs(x - GetKeyCenterX(note + 1)))
            {
                return note + 1;
            }
        }
        else
        {
            note = 127;
        }

        return note;
    }

    bool HitTestNote(Vector pt, [NotNullWhen(true)] out NoteData? note, out NoteZone zone)
    {
        // Tests notes in list order using the same geometry as OnDraw and returns the first hit.
        // It checks the start handle, then the end handle, then the body, and in length mode the
        // ghost. When lanes are thinner than a handle, the body test uses the handle height so
        // thin bars stay clickable.
        note = null;
        zone = NoteZone.Body;
        if (_notes.Count == 0)
            return false;

        int lanes = _notes.Max(x => x.Lane) + 1;
        double laneHeight = GetLaneHeight(lanes);
        var sz = _theme.RangeHandle.PointSize ?? new Size(15, 15);

        foreach (var n in _notes)
        {
            if (_lengthMode && n != _selectedNote)
                continue;

            GetNoteExtent(n.StartKey, n.EndKey, out double x1, out double x2);
            if (x1 == x2)
                continue;

            int lane = _lengthMode ? 0 : n.Lane;
            double top = _keyboardHeight - 1 - (lane + 1) * (laneHeight + 2);
            double handleY = (top + laneHeight / 2 - sz.Height / 2).Snap(DpiContent);

            var handle = new Rectangle((x1 - sz.Width / 2).Snap(DpiContent), handleY, sz.Width, sz.Height);
            if (handle.Contains(pt))
            {
                note = n;
                zone = NoteZone.Start;
                return true;
            }

            handle = new Rectangle((x2 - sz.Width / 2).Snap(DpiContent), handleY, sz.Width, sz.Height);
            if (handle.Contains(pt))
            {
                note = n;
                zone = NoteZone.End;
                return true;
            }

            Rectangle body;
            if (laneHeight < sz.Height)
            {
                body = new Rectangle(x1, handleY, x2 - x1, sz.Height);
            }
            else
            {
                body = new Rectangle(x1, top, x2 - x1, laneHeight);
            }

            if (body.Contains(pt))
            {
                note = n;
                return true;
            }

            if (_lengthMode)
            {
                // The ghost is the note shifted right by Length keys; raising the test area's top
                // by one lane pitch reaches lane 1, where OnDraw paints it.
                GetNoteExtent(n.StartKey + n.Length, n.EndKey + n.Length, out double lx1, out double lx2);
                body.Left = lx1;
                body.Right = lx2;
                body.Top -= laneHeight + 2;
                if (body.Contains(pt))
                {
                    note = n;
                    zone = NoteZone.Length;
                    return true;
                }
            }
        }

        return false;
    }

    #endregion

    #region Gestures

    void UpdatePress(int key, bool pressed, bool fromKeyboard)
    {
        // Counts presses per key, so a key held by both mouse and keyboard stays Pressed until the
        // last release, and repaints happen only on the first press and the last release. Any
        // keyboard press sets the Keyboard flag and any keyboard release clears it, even if a
        // mouse press keeps the count above zero. A release with a count of 0 does nothing.
        if (pressed)
        {
            _pressCounts[key]++;
            _keyFlags[key] |= KeyFlags.Pressed;
            if (_pressCounts[key] == 1)
                Invalidate();
            if (fromKeyboard)
            {
                _keyFlags[key] |= KeyFlags.Keyboard;
            }
        }
        else if (_pressCounts[key] > 0)
        {
            _pressCounts[key]--;
            if (_pressCounts[key] == 0)
            {
                _keyFlags[key] &= ~KeyFlags.Pressed;
                Invalidate();
            }
            if (fromKeyboard)
            {
                _keyFlags[key] &= ~KeyFlags.Keyboard;
            }
        }
    }

    void TrackGesture(Gesture? gesture)
    {
        if (gesture == null)
            return;

        // Each gesture removes itself from the list when it finishes.
        gesture.Finished = t => _gestures.Remove(gesture);
        _gestures.Add(gesture);
    }

    void UpdateGestures(Touch e)
    {
        // Iterating from the end keeps indexes valid when a gesture's Finished handler removes it
        // during Update.
        for (int i = _gestures.Count - 1; i >= 0; i--)
        {
            _gestures[i].Update(e);
        }
    }

    void MoveSelectedNote(int startKey, int endKey)
    {
        // Requires a selection. Writes the keys straight into the NoteData and reports by Tag only
        // on a real change, so repeated drag updates to the same keys send nothing.
        var note = _selectedNote!;
        if (startKey != note.StartKey || endKey != note.EndKey)
        {
            note.StartKey = startKey;
            note.EndKey = endKey;
            Invalidate();
            NoteMoved?.Invoke(note.Tag, startKey, endKey);
        }
    }

    void SetSelectedNoteLength(int length)
    {
        // Requires a selection. Stores the length and reports it only when it differs from the
        // current one.
        var note = _selectedNote!;
        if (note.Length != length)
        {
            note.Length = length;
            Invalidate();
            NoteLengthChanged?.Invoke(note.Tag, length);
        }
    }

    int KeyAtPoint(Vector pt)
    {
        // Restricts hits to the visible range; keys outside it return -1.
        int key = HitTestKey(pt);
        if (key < _visibleLow || key > _visibleHigh)
            return -1;
        return key;
    }

    int HitTestKey(Vector pt)
    {
        // Picks the white key column under x, then, within the black-key zone, checks whether x
        // lies on the black key straddling its left or right edge. A black key after white w spans
        // (w + 1) * pitch plus or minus half a black width. With pitch 20 and black width 12, the
        // key between C (white 35) and D spans 714 to 726.
        if (pt.Y > _keyboardHeight)
            return -1;

        double origin = GetKeyOrigin();
        if (pt.X < origin)
            return -1;

        int white = (int)((pt.X - origin) / _whiteKeyPitch);
        int note = white / 7 * 12 + WhiteKeyNotes[white % 7];
        if (note > 127)
            return -1;

        // Below the black keys
        if (pt.Y > _blackKeyHeight)
            return note;

        double left = white * _whiteKeyPitch + origin;
        if (note > 0 && pt.X < left - _whiteKeyPitch + _blackKeyOffset + _blackKeyWidth)
        {
            if (BlackKeyIndex[(note - 1) % 12] >= 0)
                return note - 1;
        }
        else if (pt.X > left + _blackKeyOffset && note + 1 <= 127 && BlackKeyIndex[(note + 1) % 12] >= 0)
        {
            return note + 1;
        }

        return note;
    }

    Gesture? CreateNoteDragGesture(Touch e)
    {
        // Only one note drag runs at a time, so a second press during a drag is cancelled.
        // startPoint, startValue, zone and target are captured locals shared by the three
        // callbacks of this gesture.
        if (_dragging)
        {
            e.Update(TouchState.Cancelled);
            return null;
        }

        Vector startPoint = Vector.Zero;
        int startValue = 0;
        NoteZone zone = NoteZone.Body;
        NoteData? target = null;

        return new GestureDrag(this)
        {
            TakeCapture = true,
            StartDrag = t =>
            {
                // If the hit test finds no note, every later callback of this gesture does
                // nothing. startValue is the key that pointer travel is measured from: the start
                // key, or start plus Length for the ghost.
                startPoint = t.ViewPoint(this);
                HitTestNote(startPoint, out target, out zone);
                if (target == null)
                    return;
                if (target != _selectedNote)
                {
                    _selectedNote = target;
                    Invalidate();
                }

                if (zone == NoteZone.Length)
                {
                    startValue = _selectedNote!.StartKey + _selectedNote.Length;
                }
                else
                {
                    startValue = _selectedNote!.StartKey;
                }

                _dragging = true;
                NoteEditStarted?.Invoke(target!.Tag);
            },
            ContinueDrag = t =>
            {
                if (target == null)
                    return;
                Vector pt = t.ViewPoint(this);
                var selected = _selectedNote!;
                int start = selected.StartKey;
                int end = selected.EndKey;
                switch (zone)
                {
                    case NoteZone.Start:
                        // End handles move independently but can't cross: a start dragged past the
                        // end stops at the end, giving a one-key note, and the same holds for the
                        // end.
                        start = NoteFromX(pt.X);
                        if (start >= end)
                            start = end;
                        break;

                    case NoteZone.End:
                        end = NoteFromX(pt.X);
                        if (end <= start)
                            end = start;
                        break;

                    case NoteZone.Body:
                        // Body drags turn the pointer's horizontal travel into keys by adding it
                        // to the centre x of the starting key, then keep the span and clamp into
                        // 0–127. Example: note 60–64 dragged right by two white pitches lands on
                        // 64–68.
                        start = NoteFromX(GetKeyCenterX(startValue) + pt.X - startPoint.X);
                        end = start + selected.EndKey - selected.StartKey;
                        if (start < 0)
                        {
                            start = 0;
                            end = start + (selected.EndKey - selected.StartKey);
                        }
                        if (end > 127)
                        {
                            end = 127;
                            start = end - (selected.EndKey - selected.StartKey);
                        }
                        break;

                    case NoteZone.Length:
                        // The length is the key under the dragged ghost start minus the note's
                        // start, so dragging left of the start gives a negative length.
                        int length = NoteFromX(GetKeyCenterX(startValue) + pt.X - startPoint.X) - selected.StartKey;
                        SetSelectedNoteLength(length);
                        return;
                }

                MoveSelectedNote(start, end);
            },
            FinishDrag = t =>
            {
                if (target == null)
                    return;
                // Clears _dragging so SetNotes and new drags are accepted again.
                _dragging = false;
                NoteEditFinished?.Invoke(_selectedNote!.Tag);
            },
        };
    }

    Gesture CreateScrollGesture(Touch e)
    {
        // Starts from the clamped effective offset and follows horizontal travel one-to-one;
        // GetBitmapOffset clamps the result when drawing.
        Vector startPoint = e.ViewPoint(this);
        double startOffset = GetScrollOffset();

        return new GestureDrag(this)
        {
            TakeCapture = true,
            ContinueDrag = t =>
            {
                double oldOffset = _scrollOffset;
                _scrollOffset = startOffset + t.ViewPoint(this).X - startPoint.X;
                if (_scrollOffset != oldOffset)
                {
                    Invalidate();
                }
            },
        };
    }

    Gesture CreateKeyPressGesture(Touch touch)
    {
        // The key and velocity are captured locals, so the gesture can tell a velocity change on
        // the same key from a slide to another key.
        int pressedKey = 0;
        int velocity = 0;

        return new GestureDrag(this)
        {
            TakeCapture = true,
            StartDrag = t =>
            {
                pressedKey = KeyAtPoint(touch.ViewPoint(this));
                velocity = GetVelocity(touch);
                _lastVelocity = velocity;
                UpdatePress(pressedKey, true, false);
                RaiseNoteOn(pressedKey, velocity);
            },
            ContinueDrag = t =>
            {
                int key = KeyAtPoint(touch.ViewPoint(this));
                int newVelocity = GetVelocity(touch);

                // Same key, just update the velocity
                if (key == pressedKey && pressedKey >= 0)
                {
                    if (newVelocity != velocity)
                    {
                        RaiseNoteUpdated(pressedKey, newVelocity);
                    }
                    velocity = newVelocity;
                    return;
                }

                // Slid to another key
                if (pressedKey >= 0)
                {
                    RaiseNoteOff(pressedKey);
                    UpdatePress(pressedKey, false, false);
                }

                pressedKey = key;
                velocity = newVelocity;

                if (pressedKey >= 0)
                {
                    RaiseNoteOn(pressedKey, velocity);
                    UpdatePress(pressedKey, true, false);
                }
            },
            FinishDrag = t =>
            {
                // On release, the key currently under the gesture gets NoteOff and its press count
                // drops.
                if (pressedKey >= 0)
                {
                    RaiseNoteOff(pressedKey);
                    UpdatePress(pressedKey, false, false);
                }
            },
        };
    }

    /// <summary>
    /// Velocity from how far down the key the touch is
    /// </summary>
    int GetVelocity(Touch touch)
    {
        // Velocity grows from 1 at the top of the keys to 127 at the bottom of the black keys and
        // is clamped, so any point lower on a white key plays 127. Example: with black keys 60
        // high, y = 30 gives 63.
        int velocity = (int)(touch.ViewPoint(this).Y * 127 / _blackKeyHeight);
        if (velocity < 1)
            velocity = 1;
        if (velocity > 127)
            velocity = 127;
        return velocity;
    }

    IDrawable? GetKeyStateDrawable(KeyFlags flags)
    {
        // Pressed wins over every other flag, and Highlighted, Held or Keyboard alone share the
        // highlight drawable. Null lets the caller fall back to the plain key.
        if ((flags & KeyFlags.Pressed) != 0)
            return _theme.PressedKey;

        if (flags != KeyFlags.None)
            return _theme.HighlightedKey;

        return null;
    }

    #endregion

    #region Helpers

    int GetWhiteKeyIndex(int note)
    {
        return GetWhiteKeyIndex(note, out _);
    }

    int GetWhiteKeyIndex(int note, out bool isBlack)
    {
        // Counts white keys from note 0, seven per octave. A black key gets the index of the white
        // key below it, with isBlack set; for example, 61 gives 5 * 7 + 0 = 35 with isBlack true.
        int octave = note / 12;
        int index = 0;
        isBlack = false;
        switch (NoteNumbers.NoteOf(note))
        {
            case PitchClass.C:
                index = 0;
                break;
            case PitchClass.CSharp:
                index = 0;
                isBlack = true;
                break;
            case PitchClass.D:
                index = 1;
                break;
            case PitchClass.DSharp:
                index = 1;
                isBlack = true;
                break;
            case PitchClass.E:
                index = 2;
                break;
            case PitchClass.F:
                index = 3;
                break;
            case PitchClass.FSharp:
                index = 3;
                isBlack = true;
                break;
            case PitchClass.G:
                index = 4;
                break;
            case PitchClass.GSharp:
                index = 4;
                isBlack = true;
                break;
            case PitchClass.A:
                index = 5;
                break;
            case PitchClass.ASharp:
                index = 5;
                isBlack = true;
                break;
            case PitchClass.B:
                index = 6;
                break;
        }
        return octave * 7 + index;
    }

    /// <summary>
    /// Give each note without a lane the lowest lane where it doesn't overlap another note
    /// </summary>
    void AssignLanes()
    {
        // Relies on the start-then-end order from RefreshNotes, and gives each unassigned note the
        // lowest lane where no note overlaps it. The overlap test is strict, so a note ending
        // where another begins can share its lane: 0–12, 5–20 and 12–24 get lanes 0, 1 and 0. A
        // note still at -1 matches no lane, so it never blocks itself.
        if (_notes == null)
            return;

        for (int i = 0; i < _notes.Count; i++)
        {
            var note = _notes[i];
            if (note.Lane != -1)
                continue;

            int lane = 0;
            while (_notes.Any(x => x.Lane == lane && note.EndKey > x.StartKey && note.StartKey < x.EndKey))
            {
                lane++;
            }
            note.Lane = lane;
        }
    }

    IDrawable GetRangeBarDrawable(BasicColor color)
    {
        // Recoloured drawables are cached per colour index until OnBroadcast clears them. When the
        // theme bar can't be recoloured, the colour itself is used as the drawable.
        int index = (int)color;
        if (_rangeBarDrawables[index] == null)
        {
            if (_theme.RangeBar is IDrawableRecolor recolor)
            {
                _rangeBarDrawables[index] = recolor.Recolor(ColorScheme.colors[index]);
            }
            else
            {
                _rangeBarDrawables[index] = ColorScheme.colors[index];
            }
        }
        return _rangeBarDrawables[index]!;
    }

    double GetScrollOffset()
    {
        // Recovers the scroll actually in effect after GetBitmapOffset clamps it, as the bitmap
        // offset minus its centred position; it is 0 when the keys fit the view.
        return -(ContentBounds.Width / 2 - _keysBitmap!.PointSize.Width / 2 - GetBitmapOffset());
    }

    double GetBitmapOffset()
    {
        // A bitmap narrower than the view is centred and ignores scrolling. A wider one is shifted
        // from centred by _scrollOffset, then clamped so its left edge is never right of 0 and its
        // right edge never left of the view's right edge. Example: view 500 wide, bitmap 800 wide.
        // Centred x is -150, and a scroll of +200 gives 50, which is clamped to 0.
        double bitmapWidth = _keysBitmap!.PointSize.Width;
        double x = ContentBounds.Width / 2 - bitmapWidth / 2;
        if (x >= 0)
            return x.Snap(DpiContent);

        x += _scrollOffset;
        if (x > 0)
            return 0;

        if (x + bitmapWidth < ContentBounds.Width)
            return (ContentBounds.Width - bitmapWidth).Snap(DpiContent);

        return x.Snap(DpiContent);
    }

    double GetKeyOrigin()
    {
        // Subtracting the first white key's offset gives the x where white index 0 would be, so
        // every note position can be computed from absolute white indexes.
        return GetBitmapOffset() - _firstKeyOffset;
    }

    int KeyCodeToNote(int keyCode)
    {
        // Notes outside the visible range return -1, so those keys neither play nor count as note
        // keys.
        int note = KeyCodeToRangeNote(keyCode);
        if (note < _visibleLow || note > _visibleHigh)
            return -1;
        return note;
    }

    int KeyCodeToRangeNote(int keyCode)
    {
        // Lower-row offsets count from the start octave and upper-row offsets from the end octave.
        // With the default range 4 and 5, lower offset 0 is note 48 and upper offset 0 is note 60.
        // Since the lower row reaches offset 16 (note 64), the two rows overlap.
        int offset = KeyCodeToOffset(keyCode, out bool upperRow);
        if (offset < 0)
            return offset;

        if (upperRow)
            return _rangeEnd * 12 + offset;

        return _rangeStart * 12 + offset;
    }

    /// <summary>
    /// Maps the lower two rows of the computer keyboard to the start octave and
    /// the upper two rows to the end octave
    /// </summary>
    static int KeyCodeToOffset(int keyCode, out bool upperRow)
    {
        // The first table gives lower-row offsets 0–16 with upperRow false. An unmatched code sets
        // upperRow and tries the second table, which gives offsets 0–19. Unknown codes return -1
        // with upperRow left true, which callers ignore because they test the offset first.
        upperRow = false;
        switch (keyCode)
        {
            case 90: return 0;
            case 83: return 1;
            case 88: return 2;
            case 68: return 3;
            case 67: return 4;
            case 86: return 5;
            case 71: return 6;
            case 66: return 7;
            case 72: return 8;
            case 78: return 9;
            case 74: return 10;
            case 77: return 11;
            case 188: return 12;
            case 76: return 13;
            case 190: return 14;
            case 186: return 15;
            case 191: return 16;
        }

        upperRow = true;
        switch (keyCode)
        {
            case 81: return 0;
            case 50: return 1;
            case 87: return 2;
            case 51: return 3;
            case 69: return 4;
            case 82: return 5;
            case 53: return 6;
            case 84: return 7;
            case 54: return 8;
            case 89: return 9;
            case 55: return 10;
            case 85: return 11;
            case 73: return 12;
            case 57: return 13;
            case 79: return 14;
            case 48: return 15;
            case 80: return 16;
            case 219: return 17;
            case 187: return 18;
            case 221: return 19;
            default: return -1;
        }
    }

    #endregion

    #region Fields

    /// <summary>
    /// One bit per external source holding a key down, set by SetPitchPressed; the key stays
    /// highlighted while any bit is set.
    /// </summary>
    ushort[] _pitchPressMask = new ushort[128];
    /// <summary>
    /// Unpressed keys and labels for only the visible white-key span, rebuilt by UpdateLayout. It
    /// is null before the first paint, and GetScrollOffset and GetBitmapOffset require it.
    /// </summary>
    Bitmap? _keysBitmap;
    /// <summary>
    /// Height of the keys in points, which is also the bitmap cache key; -1 and 0 mark it stale.
    /// </summary>
    double _keyboardHeight;
    /// <summary>
    /// x of the first visible white key measured from white index 0, used to turn bitmap positions
    /// into absolute ones.
    /// </summary>
    double _firstKeyOffset;
    double _blackKeyHeight;
    double _whiteKeyWidth;
    double _blackKeyWidth;
    /// <summary>
    /// Horizontal distance between successive white keys, slightly less than their width.
    /// </summary>
    double _whiteKeyPitch;
    /// <summary>
    /// x of a black key's left edge relative to the white key before it.
    /// </summary>
    double _blackKeyOffset;
    /// <summary>
    /// Requested horizontal shift of the keys; it may exceed what GetBitmapOffset allows, which
    /// clamps it when used.
    /// </summary>
    double _scrollOffset;
    /// <summary>
    /// Per-note state bits, combined as described by KeyFlags.
    /// </summary>
    KeyFlags[] _keyFlags = new KeyFlags[128];
    /// <summary>
    /// Lazily built note-bar drawables, one slot per BasicColor index.
    /// </summary>
    IDrawable?[] _rangeBarDrawables = new IDrawable?[15];
    /// <summary>
    /// Velocity for computer-keyboard notes, updated by mouse presses and latches, and 80 until the
    /// first of these.
    /// </summary>
    int _lastVelocity = 80;
    List<Gesture> _gestures = new List<Gesture>();
    /// <summary>
    /// Number of active mouse and keyboard presses per note, kept by UpdatePress.
    /// </summary>
    int[] _pressCounts = new int[128];
    /// <summary>
    /// Whether Shift sustain is on, so SustainOn and SustainOff are sent once per hold.
    /// </summary>
    bool _sustain;
    /// <summary>
    /// True while Ctrl is held during note editing; it limits drawing and hit testing to the
    /// selected note and its ghost.
    /// </summary>
    bool _lengthMode;
    /// <summary>
    /// True from the start to the finish of a note drag; it blocks SetNotes and a second drag.
    /// </summary>
    bool _dragging;
    ThemeData _theme = null!;

    #endregion

    /// <summary>
    /// Highlighted comes from SetKeyFlag, Pressed from UpdatePress counts, Held from latching, and
    /// Keyboard marks presses from the computer keyboard; the flags combine freely.
    /// </summary>
    [Flags]
    enum KeyFlags
    {
        None = 0,
        Highlighted = 1,
        Pressed = 2,
        Held = 4,
        Keyboard = 8,
    }

    /// <summary>
    /// Part of a note bar under the pointer, as found by HitTestNote: the start or end handle, the
    /// body, or the length ghost.
    /// </summary>
    enum NoteZone
    {
        Start = 0,
        Body = 1,
        End = 2,
        Length = 3,
    }

    /// <summary>
    /// Start and end keys are note numbers whose centres bound the bar. Length shifts the ghost in
    /// length mode, Lane is -1 until AssignLanes places the note, and Tag identifies the note to
    /// callers and across refreshes.
    /// </summary>
    public sealed class NoteData
    {
        public int StartKey;
        public int EndKey;
        public int Length;
        public BasicColor Color;
        public string? Label;
        public object? Tag;
        public int Lane = -1;
    }

    /// <summary>
    /// Filled by GetThemeClass in OnLoadTheme; the colours default to black.
    /// </summary>
    class ThemeData
    {
        public IDrawable WhiteKey = null!;
        public IDrawable MiddleCKey = null!;
        public IDrawable BlackKey = null!;
        public IDrawable HighlightedKey = null!;
        public IDrawable PressedKey = null!;
        public IDrawable OctaveBar = null!;
        public IDrawable RangeHandle = null!;
        public IDrawable RangeBar = null!;
        public Font RangeFont = null!;
        public Font OctaveLabelFont = null!;
        public Color RangeTextColor = Color.Black;
        public Color OctaveLabelTextColor = Color.Black;
        public Color OctaveLabelDividerColor = Color.Black;
    }
}
