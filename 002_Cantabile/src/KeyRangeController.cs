/*
 * Captures a MIDI key range from two note-on messages. The constructor hands OnSelectionChanged to
 * the editor's LoadStateEntries and shows a prompt. The first note-on stores an anchor key, and
 * the second writes the range and closes. OnDidClose passes the same handler to SaveStateEntries.
 */
using System;
using System.Linq;

using SkiaSharp;
using Topten.RichTextKit;
using Topten.GuiKit;
using Topten.JsonKit;

public sealed class KeyRangeController : MessagePopup2
{
    /// <summary>
    /// Null until the first note-on, then holds that note's data1 value.
    /// </summary>
    int? _anchorKey;
    RouteConfig _editor;


    public KeyRangeController(RouteConfig editor)
    {
        _editor = editor;
        _editor.LoadStateEntries(new Action<MidiMessage>(OnSelectionChanged));
        SetMessage(Localizer.Translate(StringDecoder.GetString(1410008226), null));
        ShowBriefly();
    }


    protected override void OnDidClose()
    {
        _editor.SaveStateEntries(new Action<MidiMessage>(OnSelectionChanged));
        _editor = null;
        base.OnDidClose();
    }


    void OnSelectionChanged(MidiMessage obj)
    {
        if (obj.IsNoteOn())
        {
            if (!_anchorKey.HasValue)
            {
                _anchorKey = obj.GetData1Value();
                SetMessage(Localizer.Translate(StringDecoder.GetString(1410008263), null));
                ShowBriefly();
                return;
            }

            // The two notes can come in either order: anchor 64 then 60 gives min 60 and max 64.
            int keyMin = Math.Min(_anchorKey.Value, obj.GetData1Value());
            int keyMax = Math.Max(_anchorKey.Value, obj.GetData1Value());

            _editor.KeyRangeMin = keyMin;
            _editor.KeyRangeMax = keyMax;
            Close();
        }
    }
}
