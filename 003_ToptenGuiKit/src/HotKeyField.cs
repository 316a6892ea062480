using System;
using System.Collections.Generic;

namespace Topten.GuiKit
{
    /// <summary>
    /// Control to capture a keyboard hot-key
    /// </summary>
    public class HotKeyField : TextField
    {
        /// <summary>
        /// An action invoked when the hot-key is changed.
        /// </summary>
        public Action Changed;

        /// <summary>
        /// The maximum number of keys that can be entered in the sequence.
        /// </summary>
        public int MaxSequenceLength { get; set; } = 1;

        List<ValueTuple<KeyModifier, char>> _sequence = new List<ValueTuple<KeyModifier, char>>();
        bool _clearOnNextKey = true;

        /// <summary>
        /// Creates a new HotKeyField.
        /// </summary>
        public HotKeyField()
        {
            // The field is read-only because its text comes only from captured keys, never from
            // typing.
            ReadOnly = true;
        }

        /// <summary>
        /// Gets or sets the hot key.
        /// </summary>
        /// <remarks>
        /// If the user partially pressed a key sequence, this will return
        /// an incomplete hot-key string, eg: "Ctrl+".  The control should
        /// always display the complete hot-key string.
        /// </remarks>
        public string Key
        {
            get
            {
                if (_sequence.Count == 0)
                    return null;

                // The last entry having no character means that only modifiers are held so far, so
                // the hot key is not yet complete.
                if (_sequence[_sequence.Count - 1].Item2 == 0)
                    return null;

                return ShortcutKey.Format(_sequence);
            }
            set
            {
                _clearOnNextKey = true;

                // Parse hot key
                if (!ShortcutKey.Parse(value, out _sequence))
                    _sequence = new List<ValueTuple<KeyModifier, char>>();

                // Update UI
                UpdateDisplay();

                // Done
                OnChanged();
            }
        }

        /// <summary>
        /// Called when the value of <see cref="Key"/> changes
        /// </summary>
        virtual protected void OnChanged()
        {
            if (IsHostAttached)
                Changed?.Invoke();
        }

        void UpdateDisplay()
        {
            Text = ShortcutKey.FormatDisplay(_sequence);
            // The caret is kept at the end of the displayed text.
            Selection = new Topten.RichTextKit.TextRange(Text.Length, Text.Length);
        }

        /// <inheritdoc/>
        protected override void OnPreviewKey(Key key)
        {
            switch (key.EventKind)
            {
                case KeyEventKind.Press:
                    {
                        // Ignore modifier keys
                        if (key.KeyCode == KeyCode.Shift || key.KeyCode == KeyCode.Control ||
                            key.KeyCode == KeyCode.Alt ||
                            key.KeyCode == KeyCode.LWin || key.KeyCode == KeyCode.RWin)
                        {
                            // Start a new key thing if this one is complete or it
                            // previously had modifiers.  Can't reuse existing entry
                            // because keypress for modifier keys doesn't have
                            // updated Modifiers property.
                            if (_clearOnNextKey)
                            {
                                _sequence.Clear();
                                _clearOnNextKey = false;
                            }

                            // Set entry if empty
                            if (_sequence.Count == 0 || _sequence[_sequence.Count - 1].Item2 != '\0')
                            {
                                if (_sequence.Count >= MaxSequenceLength)
                                {
                                    _sequence.Clear();
                                }
                                _sequence.Add(new ValueTuple<KeyModifier, char>(Keyboard.CurrentModifiers, (char)0));
                            }
                            else if (_sequence[_sequence.Count-1].Item2 == '\0')
                            {
                                // A modifier-only entry is rewritten in place so that it shows
                                // every modifier currently held.
                                _sequence[_sequence.Count - 1] = new ValueTuple<KeyModifier, char>(Keyboard.CurrentModifiers, (char)0);
                            }

                        }
                        else
                        {
                            // Set entry
                            if (_sequence.Count == 0 || _sequence[_sequence.Count-1].Item2 != '\0')
                            {
                                if (_sequence.Count >= MaxSequenceLength)
                                {
                                    _sequence.Clear();
                                }
                                _sequence.Add(new ValueTuple<KeyModifier, char>(Keyboard.CurrentModifiers, key.CharCode));
                            }
                            else
                            {
                                // A character completes the pending modifier-only entry rather
                                // than adding a new one.
                                _sequence[_sequence.Count - 1] = new ValueTuple<KeyModifier, char>(Keyboard.CurrentModifiers, key.CharCode);
                            }
                        }

                        UpdateDisplay();
                        OnChanged();
                    }
                    break;

                case KeyEventKind.Release:
                    {
                        // Handle releasing of modifier key
                        if (key.KeyCode == KeyCode.Shift || key.KeyCode == KeyCode.Control ||
                            key.KeyCode == KeyCode.Alt ||
                            key.KeyCode == KeyCode.LWin || key.KeyCode == KeyCode.RWin)
                        {
                            if (_sequence.Count > 0 && _sequence[_sequence.Count - 1].Item2 == '\0')
                            {
                                // When all modifiers are released without a character, the
                                // unfinished entry is dropped.
                                if (Keyboard.CurrentModifiers == KeyModifier.None)
                                {
                                    _sequence.RemoveAt(_sequence.Count - 1);
                                }
                                else
                                {
                                    _sequence[_sequence.Count - 1] = new ValueTuple<KeyModifier, char>(Keyboard.CurrentModifiers, (char)0);
                                }
                            }

                            UpdateDisplay();
                            OnChanged();
                        }
                    }
                    break;
            }
        }

    }
}
