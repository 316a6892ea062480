namespace Cantabile
{
    /// <summary>
    /// A view site interface for the PluginEditorView - allows the plugin view to interact with its owner
    /// </summary>
    public interface IPluginEditorViewSite
    {
        /// <summary>
        /// Lets the plugin editor ask its host frame whether it is docked and request layout
        /// changes.
        /// </summary>
        bool IsDocked();
        void UpdateTitle(string name);
        void Close();
        void Activate();
        void SaveLayout();
        void ResizeFrame();
        /// <summary>
        /// Grows or shrinks the host frame by the given deltas rather than setting an absolute
        /// size.
        /// </summary>
        void AdjustFrameSize(double dx, double dy);
    }
}
