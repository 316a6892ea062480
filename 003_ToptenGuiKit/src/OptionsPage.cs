namespace Topten.GuiKit
{
    public abstract class OptionsPage
    {
        /// <summary>
        /// Initializes a new <see cref="OptionsPage"/>
        /// </summary>
        /// <param name="title">The title of this page</param>
        public OptionsPage(string title)
        {
            Title = title;
        }

        /// <summary>
        /// Gets or sets the title of this page
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// The dialog containing this options page.
        /// </summary>
        public OptionsDialog OptionsDialog { get; internal set; }

        /// <summary>
        /// You must override this function to create the layout for this page
        /// </summary>
        /// <returns>The layout for this page.</returns>
        public abstract View CreateLayout();

        /// <summary>
        /// Null until the dialog first shows or explicitly loads this page.
        /// </summary>
        internal View _layout;


        /// <summary>
        /// Gets the layout for this page
        /// </summary>
        internal View Layout
        {
            get { return _layout; }
        }

        /// <summary>
        /// Override this function to be called when this page is first shown.
        /// </summary>
        public virtual void OnDidLoad()
        {
        }

        /// <summary>
        /// Override this function to be called when this page is unloaded from view.
        /// </summary>
        public virtual void OnWillUnload()
        {
        }

        /// <summary>
        /// Override this function to be called before this page is made visible.
        /// </summary>
        public virtual void OnWillAppear()
        {
        }

        /// <summary>
        /// Override this function to be called after this page is made visible.
        /// </summary>
        public virtual void OnDidAppear()
        {
        }

        /// <summary>
        /// Override this function to be called before this page is hidden.
        /// </summary>
        public virtual void OnWillDisappear()
        {
        }

        /// <summary>
        /// Override this function to be called after this page is hidden.
        /// </summary>
        public virtual void OnDidDisappear()
        {
        }

        /// <summary>
        /// You must override this function to apply changed options
        /// </summary>
        /// <remarks>
        /// Throw a <see cref="ValidationError"/> or other <see cref="ValidationErrorBase"/> derived exception if
        /// a validation error occurs
        /// </remarks>
        public abstract void ApplyChanges();

        /// <summary>
        /// Gets the root view of this options page
        /// </summary>
        public View RootView => _layout;
    }
}
