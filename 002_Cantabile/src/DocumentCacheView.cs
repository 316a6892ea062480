using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

// Serves the show notes of the current song and notifies clients of changes
sealed class DocumentCacheView : HttpRouter
{
    Song song;
    INoteList notes;
    bool listening;
    SystemVariableStore variableStore;
    Dictionary<ShowNote, ValueWatcher> watchList = new Dictionary<ShowNote, ValueWatcher>();

    void SetSong(Song song, bool listen)
    {
        // Stop watching old notes
        if (notes != null && listening)
        {
            notes.RemoveItemAddedHandler(OnAdded);
            notes.RemoveItemVisibilityChangedHandler(OnVisibilityChanged);
            notes.RemoveItemRemovedHandler(OnRemoved);
            notes.RemoveItemMovedHandler(OnMoved);
            foreach (var i in notes)
            {
                UnWatch(i);
            }
        }

        this.song = song;
        notes = song?.GetNotes();
        listening = listen;

        // Watch new notes
        if (notes != null && listening)
        {
            notes.AddItemAddedHandler(OnAdded);
            notes.AddItemVisibilityChangedHandler(OnVisibilityChanged);
            notes.AddItemRemovedHandler(OnRemoved);
            notes.AddItemMovedHandler(OnMoved);
            foreach (var i in notes)
            {
                Watch(i);
            }
        }
    }

    void Watch(ShowNote o)
    {
        var expression = variableStore.GetBindings().Parse(o.GetText());
        // Only notes whose text is dynamic get a watcher. Plain text is read straight from the
        // note in Describe.
        if (!Expression2.IsDynamic(expression))
            return;

        var info = new ValueWatcher(this, o, expression);
        watchList.Add(o, info);
    }

    void UnWatch(ShowNote o)
    {
        ValueWatcher i;
        if (!watchList.TryGetValue(o, out i))
            return;

        i.Dispose();
        watchList.Remove(o);
    }

    void OnMoved(int oldIndex, int newIndex)
    {
        SendEvent(StringDecoder.GetString(1409968932), new Transition<int, int>(oldIndex, newIndex));
    }

    void OnRemoved(int index, ShowNote item)
    {
        UnWatch(item);
        SendEvent(StringDecoder.GetString(1409968918), new ValueBox3<int>(index));
    }

    void OnVisibilityChanged(int index, ShowNote item, bool visible)
    {
        // The note is unwatched and then watched again, so its text is parsed afresh. The client
        // gets the same event as for a text change.
        UnWatch(item);
        Watch(item);
        SendEvent(StringDecoder.GetString(1409968948), new Pair7<int, object>(index, Describe(item)));
    }

    void OnAdded(int index, ShowNote item)
    {
        Watch(item);
        SendEvent(StringDecoder.GetString(1409968902), new Pair7<int, object>(index, Describe(item)));
    }

    void OnNoteTextChanged(ShowNote item)
    {
        if (notes == null)
            return;

        // A debounced notify can arrive after the note has left the list. A negative index means
        // there is nothing to send.
        int index = notes.IndexOf(item);
        if (index < 0)
            return;

        SendEvent(StringDecoder.GetString(1409968948), new Pair7<int, object>(index, Describe(item)));
    }

    public override void OnEnter()
    {
        AppHost.GetInstance().songChangedHandler.Add(OnSongChanged, 0);
        SetSong(AppHost.GetInstance().GetCurrentSong(), true);
        base.OnEnter();
    }

    public override void OnClose()
    {
        SetSong(null, false);
        AppHost.GetInstance().songChangedHandler.Remove(OnSongChanged);
        base.OnClose();
    }

    void OnSongChanged(Song song)
    {
        SetSong(AppHost.GetInstance().GetCurrentSong(), true);

        // Notify client
        SendEvent(StringDecoder.GetString(1409968970), BuildSnapshot());
    }

    protected override void BeforeRoute()
    {
        // Routing a request only reads the notes. Passing false means no handlers or watchers are
        // attached for the request.
        SetSong(AppHost.GetInstance().GetCurrentSong(), false);
    }

    protected override void AfterRoute()
    {
        SetSong(null, false);
    }

    public object BuildSnapshot()
    {
        if (notes == null)
            return new Pair<object, string>(null, null);

        return new ValueBox4<object[]>(notes.Select(x => Describe(x)).ToArray());
    }

    public object Describe(ShowNote note)
    {
        string text = note.GetText();
        ValueWatcher watcher;
        // Bound notes report their last rendered value, not the raw expression text.
        if (watchList.TryGetValue(note, out watcher))
            text = watcher.CurrentValue();

        SizeI size = ImageSizeCache.GetImageSize(note.GetImageFile());
        return new TextStyle<int, bool, bool, float, bool, string, float, int, int, string, string, int>(
            (int)note.BackgroundColor,
            note.Bold,
            note.FixedPitch,
            note.FontSize,
            note.Hidden,
            ImageSizeCache.ToStableId(note.GetImageFile()),
            note.GetImageScale(),
            size.Width,
            size.Height,
            text,
            note.TextAlignment.ToString().ToLowerInvariant(),
            (int)note.TextColor);
    }

    [PlaylistLabel]
    [Name("/")]
    object GetRoot()
    {
        return BuildSnapshot();
    }

    [PlaylistLabel]
    [Name("/v1raw")]
    object GetRaw()
    {
        var current = AppHost.GetInstance().GetCurrentSong();
        if (current == null)
            return null;

        current.GetNotes().ApplyDocumentDirectory();
        return new NotesStatePair<INoteList, ObservableList<RackState>>(current.GetNotes(), current.GetRacks());
    }

    sealed class ValueWatcher : IDisposable
    {
        public ValueWatcher(DocumentCacheView owner, ShowNote note, object expression)
        {
            this.owner = owner;
            this.note = note;
            this.expression = expression;
            bindings = owner.variableStore.GetBindings();

            bindings.Subscribe(this.expression, OnValueChanged);
            // The text is rendered once here, so CurrentValue is valid before any change arrives.
            text = bindings.RenderNodes(this.expression, null);
            updateThrottle = new Debouncer(OnDelayedNotify, _ThrottleInterval);
        }

        void OnValueChanged()
        {
            string newText = bindings.RenderNodes(expression, null);
            // The notification goes through the debouncer only when the rendered text actually
            // differs.
            if (text != newText)
            {
                text = newText;
                updateThrottle.Fire();
            }
        }

        public string CurrentValue()
        {
            return text;
        }

        public void Dispose()
        {
            bindings.Unsubscribe(expression, null);
        }

        void OnDelayedNotify()
        {
            owner.OnNoteTextChanged(note);
        }

        DocumentCacheView owner;
        ShowNote note;
        object expression;
        Expression2 bindings;
        string text;
        Debouncer updateThrottle;
        const double _ThrottleInterval = 0.25;      // 250ms
    }
}
