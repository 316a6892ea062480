/*
 * Caches one layout object per show note, holding the note's rich-text block, its decoded image
 * and the view currently drawing it. The panel creates an entry the first time a note is measured
 * or bound, through GetOrCreateItemContainer, and reuses it afterwards. The text block is rebuilt
 * from the note's pitch, size, weight and color whenever alignment or text changes, and waits
 * until the panel has theme data. The image file is read again only when the note's image path
 * differs from the one last loaded.
 */
using Cantabile;
using Cantabile.ShowNotes;
using System;
using System.Collections.Generic;
using Topten.GuiKit;

public sealed partial class NoteListPanel
{
    // Map items to containers
    Dictionary<ShowNote, NoteLayout> _containers = new Dictionary<ShowNote, NoteLayout>();

    /// <summary>
    /// Per-note layout state shared by measuring in the panel and drawing in NoteView, so both see
    /// the same text block and bitmap.
    /// </summary>
    private sealed class NoteLayout
    {
        public NoteListPanel owner;
        public ShowNote note;
        public Topten.RichTextKit.TextBlock textBlock;
        /// <summary>
        /// Set by NoteView.SetNote and cleared when that view retires, so a theme change can
        /// repaint whichever view shows this note, if any.
        /// </summary>
        public NoteView view;

        Bitmap bitmap;
        /// <summary>
        /// Path of the last load attempt; comparing it with the note's current path means the file
        /// is read once per path change, not on every measure or draw.
        /// </summary>
        string imagePath;

        public NoteLayout(NoteListPanel owner, ShowNote note)
        {
            this.owner = owner;
            this.note = note;
            textBlock = new Topten.RichTextKit.TextBlock();
            UpdateAlignment();
        }

        public Bitmap GetBitmap()
        {
            // A load that throws keeps the previous bitmap but still records the new path, so the
            // same path is not tried again until it changes.
            if (imagePath != note.GetImageFile())
            {
                if (!string.IsNullOrWhiteSpace(note.GetImageFile()))
                {
                    try
                    {
                        bitmap = new Bitmap(note.GetImageFile(), 1);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // An empty or whitespace path disposes the old bitmap, so the note then
                    // measures and draws with no image.
                    bitmap?.Dispose();
                    bitmap = null;
                }
                imagePath = note.GetImageFile();
            }

            return bitmap;
        }

        public void UpdateAlignment()
        {
            // Fixed-pitch blocks are always laid out left-aligned; NoteView.OnDraw places them by
            // the note's alignment instead.
            if (note.FixedPitch)
            {
                textBlock.Alignment = Topten.RichTextKit.TextAlignment.Left;
            }
            else
            {
                switch (note.TextAlignment)
                {
                    case ShowNoteAlignment.Left:
                        textBlock.Alignment = Topten.RichTextKit.TextAlignment.Left;
                        break;
                    case ShowNoteAlignment.Right:
                        textBlock.Alignment = Topten.RichTextKit.TextAlignment.Right;
                        break;
                    default:
                        textBlock.Alignment = Topten.RichTextKit.TextAlignment.Center;
                        break;
                }
            }

            // Alignment is part of the layout, so the block is refilled to lay it out again.
            UpdateText();
        }


        public void UpdateText()
        {
            // Nothing is built until the panel has theme data, because fonts and the default text
            // color come from it.
            if (owner.themeData == null)
                return;

            // Font style
            var style = new Topten.RichTextKit.Style();

            style.FontFamily = note.FixedPitch ? owner.themeData.FixedPitchFaceName : owner.themeData.VariablePitchFaceName;
            style.FontSize = (float)note.FontSize;
            style.FontWeight = note.Bold ? 700 : 400;
            // Default takes the theme's text color; any other value indexes the shared color
            // table.
            if (note.TextColor == BasicColor.Default)
                style.TextColor = owner.themeData.TextColor.ToSK();
            else
                style.TextColor = ColorScheme.colors[(int)note.TextColor].ToSK();

            // Create block
            textBlock.Clear();
            textBlock.AddText(note.GetText().Replace(StringDecoder.GetString2(1409924425), StringDecoder.GetString2(1410044549)), style);
        }
    }

    NoteLayout GetItemContainer(ShowNote item)
    {
        if (_containers.TryGetValue(item, out var ic))
            return ic;
        return null;
    }

    /// <summary>
    /// Entries are removed only when a note is deleted from the list, so notes that are hidden or
    /// scrolled out of view keep their layouts.
    /// </summary>
    NoteLayout GetOrCreateItemContainer(ShowNote item)
    {
        var ic = GetItemContainer(item);
        if (ic == null)
        {
            ic = new NoteLayout(this, item);
            _containers.Add(item, ic);
        }

        return ic;
    }
}
