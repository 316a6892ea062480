/*
 * Defines a two-string holder and an on-screen numeric keypad. The keypad stacks four rows of
 * three KeyButtons above a return key. When a button becomes pressed, it finds its enclosing
 * KeypadLayout and raises KeyPressed. A one-character caption is sent as typed characters, and the
 * translated return arrow is sent as a Return key-down.
 */
using System;
using Topten.GuiKit;
using Topten.GuiKit.Extensions;


public sealed class StringPair
{
    /// <summary>
    /// Stores command as FirstValue and characters as SecondValue, unchanged.
    /// </summary>
    public StringPair(string command, string characters)
    {
        FirstValue = command;
        SecondValue = characters;
    }

    public string FirstValue;
    public string SecondValue;
}

internal sealed class KeypadLayout : LinearLayout
{
    public Action<Key> KeyPressed;

    float keyWidth = 60;
    float keyHeight = 50;

    sealed class KeyButton : Button
    {
        public KeyButton(string text)
            : base(text)
        {
            Width = AutoSize.FillParent;
            Height = AutoSize.FillParent;
            Gravity = Gravity.CenterBoth;
            TakesFocus = false;
            TakesFocusOnClick = false;
            ThemeClass = nameof(KeyButton);
        }

        protected override void OnControlStateChanged(ControlState oldState)
        {
            // Fires only on the change into Pressed, so a held press raises one key event, not one
            // per state change.
            if (!oldState.HasFlag(ControlState.Pressed) && ControlState.HasFlag(ControlState.Pressed))
            {
                // KeyButtons are created only by the keypad constructor and CreateButtonRow, so an
                // enclosing KeypadLayout is expected here.
                var keyboard = SuperviewOfType<KeypadLayout>()!;
                // Single-character captions other than the translated return arrow are submitted as
                // typed text; the translated return arrow sends the Enter key.
                if (Text.Length == 1 && Text != Localizer.Translate("\u21B5", null))
                {
                    keyboard.RaiseKeyPressed(new Key { EventKind = KeyEventKind.Characters, Characters = Text });
                }
                else if (Text == Localizer.Translate("\u21B5", null))
                {
                    keyboard.RaiseKeyPressed(new Key { EventKind = KeyEventKind.KeyDown, KeyCode = KeyCode.Return });
                }
            }
            base.OnControlStateChanged(oldState);
        }
    }

    public KeypadLayout() : base(Orientation.Vertical)
    {
        // Three key widths plus four 6-unit gaps, for two padding edges and two spacings: 60 * 3 +
        // 24 = 204.
        Width = keyWidth * 3 + 4 * 6;
        Height = AutoSize.WrapContent;
        Padding = 6;
        Spacing = 6;

        InitSubViews = [
            CreateButtonRow("7", "8", "9"), 
            CreateButtonRow("4", "5", "6"), 
            CreateButtonRow("1", "2", "3"), 
            CreateButtonRow(".", "0", "0"), 
            new KeyButton("↵") { Height = keyHeight } 
            ];
    }

    protected void RaiseKeyPressed(Key key)
    {
        // Does nothing when no handler is attached.
        KeyPressed?.Invoke(key);
    }

    /// <summary>
    /// Builds one row keyHeight tall whose three keys are each set to fill it.
    /// </summary>
    View CreateButtonRow(string t1, string t2, string t3) => new LinearLayout(Orientation.Horizontal)
    {
        Spacing = 6,
        Height = keyHeight,
        InitSubViews = [
             new KeyButton(t1),
             new KeyButton(t2),
             new KeyButton(t3),
            ],
    };

}
