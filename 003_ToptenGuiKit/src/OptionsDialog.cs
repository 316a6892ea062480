/*
 * A dialog that shows OptionsPage objects as a list of titles on the left and the selected page's
 * layout in a scroll view, or as a wizard with Back and Next buttons and no list. Pages must be
 * assigned before the first open; OnWillOpen fills the list, links each page back to this dialog
 * and loads the start page. Page layouts are created on first display or through EnsurePageLoaded,
 * and LoadPage runs the pages' appear and disappear callbacks in order. OK applies every loaded
 * page and stops at the first failure, switching to that page to show the error.
 */
using System.Linq;
using System;
using Topten.GuiKit.Translation;

namespace Topten.GuiKit
{
    public class OptionsDialog : Dialog
    {
        public OptionsDialog(bool wizardMode = false)
        {
            Resizeable = true;
            Title = "Options".T();
            // The minimum size is 555 by 380 in wizard mode and 700 by 420 otherwise.
            MinimumSize = new Size(wizardMode ? 555 : 700, wizardMode ? 380 : 420);

            _wizardMode = wizardMode;

            LinearLayout buttonsContainer;
            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(8),
                Spacing = 5,
                InitSubViews = new View[]
                {
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Spacing = 5,
                        Height = AutoSize.FillParent,
                        MinHeight = 0,
                        InitSubViews = new View[]
                        {
                            (_list = new ListBox<string>()
                            {
                                Id = "listPages",
                                ThemeClass = "CategoryList",
                                Height = AutoSize.FillParent,
                                Width = 140,
                                Gone = wizardMode,
                                SelectionChanged = OnListSelectionChanged
                            }),
                            (_pageFrame = new ScrollView()
                            {
                                Id = "framePage",
                                UseMinSizeAsContentSize = true,
                                Width = AutoSize.FillParent,
                                Height = AutoSize.FillParent,
                                ShouldClip = true
                            })
                        }
                    },
                    (buttonsContainer = new LinearLayout(Orientation.Horizontal)
                    {
                        Spacing = 5,
                        Gravity = Gravity.End,
                        Height = AutoSize.WrapContent,
                        InitSubViews = new View[]
                        {
                            new Button("Cancel".T())
                            {
                                Id = "buttonCancel",
                                IsCancel = true
                            },
                        }
                    })
                }
            };

            if (wizardMode)
            {
                // In wizard mode the row becomes Back, Next, Cancel. Next has no Click handler of
                // its own; OnOK moves forward while there is a next page.
                buttonsContainer.SubViews.Insert(0, _prevButton = new Button("< Back".T())
                {
                    Id = "buttonBack",
                    Click = () =>
                    {
                        // Back does nothing on the first page. OnListSelectionChanged is called
                        // explicitly; if the list also raises SelectionChanged, LoadPage returns
                        // early for a page that is already current, so the second call does
                        // nothing.
                        if (_list.SelectedIndex > 0)
                        {
                            _list.SelectedIndex--;
                            OnListSelectionChanged();
                        }
                    },
                });

                buttonsContainer.SubViews.Insert(1, _nextButton = new Button("Next >".T())
                {
                    Id = "buttonNext",
                    IsDefault = true,
                });
            }
            else
            {
                // OK goes after Cancel on macOS and before it elsewhere, matching the order used
                // by OKCancelButtons.
                if (Environment.OSVersion.Platform == PlatformID.MacOSX)
                {
                    buttonsContainer.SubViews.Add(new Button("OK".T())
                    {
                        Id = "buttonOK",
                        IsDefault = true,
                    });
                }
                else
                {
                    buttonsContainer.SubViews.Insert(0, new Button("OK".T())
                    {
                        Id = "buttonOK",
                        IsDefault = true,
                    });
                }
            }
        }

        private void OnListSelectionChanged()
        {
            // A negative index means nothing is selected, so no page is loaded.
            if (_list.SelectedIndex < 0)
                return;

            LoadPage(_list.SelectedIndex);
        }

        public bool WizardMode => _wizardMode;


        /// <summary>
        /// Until OnWillOpen has filled the list, the index is only stored in _selectedPageIndex to
        /// be used as the start page. After that, reads and writes go straight to the list, and a
        /// write also loads the page.
        /// </summary>
        public int SelectedPageIndex
        {
            get
            {
                if (_listLoaded)
                    return _list.SelectedIndex;

                return _selectedPageIndex;
            }
            set
            {
                if (_listLoaded)
                {
                    _list.SelectedIndex = value;
                    OnListSelectionChanged();
                }
                else
                    _selectedPageIndex = value;
            }
        }

        /// <summary>
        /// Pages are matched by reference; a page that is not in Pages is ignored.
        /// </summary>
        public void EnsurePageLoaded(OptionsPage page)
        {
            for (int i = 0; i < _pages.Length; i++)
            {
                if (_pages[i] == page)
                {
                    EnsurePageLoaded(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Out-of-range indexes are ignored. A non-null _layout marks a page as loaded, so
        /// CreateLayout and OnDidLoad run at most once per page, and only loaded pages are applied
        /// on OK or told to unload on close.
        /// </summary>
        public void EnsurePageLoaded(int index)
        {
            // Check the index is in range
            if (index < 0 || index >= _pages.Length)
                return;

            var page = _pages[index];

            // Load the page
            if (page._layout == null)
            {
                page._layout = page.CreateLayout();
                page.OnDidLoad();
            }
        }

        /// <summary>
        /// pageIndex is not range-checked here. The order is: the old page's WillDisappear, then
        /// create the layout if needed, detach the old view, the old page's DidDisappear, the new
        /// page's WillAppear, attach the new view, and finally DidAppear. Callbacks only fire while
        /// IsOpen; the open and close overrides below cover the dialog's own showing and hiding.
        /// </summary>
        void LoadPage(int pageIndex)
        {
            // Switching to the same page?
            if (_currentPage == _pages[pageIndex])
                return;

            // Unload the current page
            OptionsPage prevPage = _currentPage;
            if (IsOpen && prevPage != null)
                prevPage.OnWillDisappear();

            // Ensure page layout is loaded
            EnsurePageLoaded(pageIndex);

            // Load the new page
            var newPage = _currentPage = _pages[pageIndex];
            // Clearing the content before DidDisappear means the old page has left the view by the
            // time it is told so.
            _pageFrame.ContentView = null;
            if (IsOpen && prevPage != null)
                prevPage.OnDidDisappear();
            if (IsOpen)
                _currentPage?.OnWillAppear();
            _pageFrame.ContentView = newPage._layout;

            // Wizard buttons
            if (_wizardMode)
            {
                // With three pages, index 1 gives 2 < 3 and the button reads "Next >"; index 2
                // gives 3, which is not below 3, so it reads "Finish".
                if (pageIndex + 1 < _list.Items.Count)
                    _nextButton.Text = "Next >".T();
                else
                    _nextButton.Text = "Finish".T();

                _prevButton.Enabled = pageIndex > 0;
            }

            if (IsOpen)
                _currentPage.OnDidAppear();
        }

        /// <summary>
        /// With three pages in wizard mode, OK on index 0 or 1 only moves forward; on index 2 it
        /// falls through and applies the pages.
        /// </summary>
        protected override void OnOK()
        {
            // If in wizard mode, move to the next page
            if (_wizardMode && _list.SelectedIndex + 1 < _list.Items.Count)
            {
                _list.SelectedIndex++;
                OnListSelectionChanged();
                return;
            }

            // Apply changes for all pages
            for (int i=0; i<_pages.Length; i++)
            {
                var page = _pages[i];
                // Pages never loaded are skipped, as they have no views holding edits.
                if (page._layout != null)
                {
                    // Pages earlier in the array have already applied their changes when a later
                    // one fails. A cancel stops silently. A ValidationErrorBase shows its message
                    // and then OnErrorShown, which ValidationError uses to focus the failing
                    // editor. Any other exception shows only its message. The ValidationErrorBase
                    // clause must stay before the general Exception clause.
                    try
                    {
                        page.ApplyChanges();
                    }
                    catch (OperationCanceledException)
                    {
                        // Page has already displayed it's own reasons for refusal
                        return;
                    }
                    catch (ValidationErrorBase ex)
                    {
                        // Display validation error
                        if (_list.SelectedIndex != i)
                        {
                            // The page is loaded before the list selection changes, so a
                            // SelectionChanged raised by the list finds the page already current
                            // and does nothing.
                            LoadPage(i);
                            _list.SelectedIndex = i;
                        }

                        MessageBox.Error(ex.Message);
                        ex.OnErrorShown();
                        return;
                    }
                    catch (Exception ex)
                    {
                        // Display validation error
                        if (_list.SelectedIndex != i)
                        {
                            LoadPage(i);
                            _list.SelectedIndex = i;
                        }
                        MessageBox.Error(ex.Message);
                        return;
                    }
                }
            }

            // Reached only when every loaded page has applied without throwing.
            EndModal(true);
        }

        protected override void OnWillOpen()
        {
            // Populate the list of pages first time it's shown
            if (!_listLoaded)
            {
                // Titles are added in array order, so a list index is always the same as a page
                // index. This runs once; changing Pages after the first open does not rebuild the
                // list.
                foreach (var i in _pages)
                {
                    _list.Items.Add(i.Title);
                    i.OptionsDialog = this;
                }

                _listLoaded = true;

                // Set initial page
                if (_selectedPageIndex < 0)
                    _selectedPageIndex = 0;

                // Show first page
                _list.SelectedIndex = _selectedPageIndex;
                // LoadPage only fires page callbacks while IsOpen, so the start page also gets
                // WillAppear here and DidAppear in OnDidOpen. On later opens the list is left
                // alone and only the current page is notified.
                LoadPage(_list.SelectedIndex);
            }

            if (_currentPage != null)
            {
                _currentPage.OnWillAppear();
            }

            base.OnWillOpen();
        }

        protected override void OnDidOpen()
        {
            if (_currentPage != null)
                _currentPage.OnDidAppear();

            base.OnDidOpen();
        }

        protected override void OnWillClose()
        {
            if (_currentPage != null)
                _currentPage.OnWillDisappear();

            // Layouts are kept after OnWillUnload, so on a later open the pages are shown again
            // without another CreateLayout or OnDidLoad.
            foreach (var page in _pages.Where(x=>x._layout!=null))
            {
                page.OnWillUnload();
            }

            base.OnWillClose();
        }

        protected override void OnDidClose()
        {
            if (_currentPage != null)
                _currentPage.OnDidDisappear();

            base.OnDidClose();
        }


        bool _wizardMode;
        Button _nextButton;
        Button _prevButton;

        bool _listLoaded;
        int _selectedPageIndex;
        OptionsPage _currentPage;

        /// <summary>
        /// Gets or sets an array of pages to be displayed in this options dialog.
        /// </summary>
        public OptionsPage[] Pages
        {
            get => _pages;
            // Only stores the array; it needs to be set before the first open, when OnWillOpen
            // reads it.
            set
            {
                _pages = value;
            }
        }

        private ListBox<string> _list;
        private ScrollView _pageFrame;
        OptionsPage[] _pages;
    }
}
