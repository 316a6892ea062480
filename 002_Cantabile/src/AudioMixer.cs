/// <summary>
/// Wraps a native mixer object and exposes its channels as a fixed, read-only list of wrappers, one
/// per index from zero up to the count returned by InvokeNative(0). Each channel builds its own
/// native object, binds it to this mixer and its index, and then reads its name, label and details
/// through it. The enabled flag is cached locally and also pushed to the native side.
/// </summary>
public sealed class AudioMixer : TransportClip {
    #region inline
    bool enabled;
    #endregion

    #region reads, readwrites
    readonly System.Collections.ObjectModel.ReadOnlyCollection<MidiChannel> sections;
    #endregion

    #region private

    AudioMixer.MidiChannel CreateChannel(int index) {
        return new AudioMixer.MidiChannel(this, index);
    }
    #endregion

    #region inner classes
    public sealed class MidiChannel : NativeWrapper2 {
        /// <summary>
        /// Mixer and index are bound right after construction, before any getter queries the native
        /// object.
        /// </summary>
        internal MidiChannel(AudioMixer mixer, int index) : base(NativeInterop.Interop_Construct((NativeFunction)39, 0)) {
            InvokeNative(0, mixer);
            InvokeNative(1, index);
        }
        #region nonvirt
        public string GetName() {
            return GetStringValue(2, 0);
        }

        public string GetLabel() {
            return GetStringValue(3, 0);
        }

        public bool HasEvents() {
            // True whenever the native call returns a non-zero pointer.
            return !(InvokeNative(4) == System.IntPtr.Zero);
        }

        public string GetDetails() {
            return GetStringValue(5, 0);
        }
        #endregion
    }
    #endregion

    #region constructor
    public AudioMixer(string name) : base(NativeInterop.Interop_Construct((NativeFunction)38, System.IntPtr.Zero), name) {
        this.sections = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, (int) InvokeNative(0)), CreateChannel)).AsReadOnly();
    }

    public AudioMixer(byte[] data) : base(NativeInterop.Interop_Construct((NativeFunction)38, System.IntPtr.Zero)) {
        try {
            SetByteArray(2, data);
        } catch {
            Dispose();
            throw;
        }
        // The count is read only after the data is set.
        this.sections = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, (int) InvokeNative(0)), index => new AudioMixer.MidiChannel(this, index))).AsReadOnly();
    }

    #endregion

    #region public
    /// <summary>
    /// Reads the cached field and does not query the native object, so it is false until SetEnabled
    /// runs.
    /// </summary>
    public bool GetEnabled() {
        return this.enabled;
    }
    
    public void SetEnabled(bool value) {
        InvokeNative(1, this.enabled = value);
    }
    
    /// <summary>
    /// Returns the same list on every call, with its size fixed at construction.
    /// </summary>
    public System.Collections.ObjectModel.ReadOnlyCollection<AudioMixer.MidiChannel> GetTracks() {
        return this.sections;
    }
    #endregion
}
