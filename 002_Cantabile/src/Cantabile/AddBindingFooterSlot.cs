/*
 * Shows a footer row under a binding group with a gripper and an "Add Binding" button. Pressing
 * the button opens a source picker, and choosing an entry adds a new binding to the group. Init
 * must supply the group before the button is used, because both the picker and the learn dialog
 * read it, and retiring the view clears it again. The button's right-click menu is a single Paste
 * item, built once and shared by every instance of this row.
 */
using System.Linq;
using Topten.GuiKit;

namespace Cantabile
{
    public class AddBindingFooterSlot : TableRow
    {
        public AddBindingFooterSlot() : base("TableRow_ChildFooter")
        {
            // The button is stored in _addButton as it is built, so OnAddPopup can anchor its
            // popup to it.
            InitSubViews = new View[] { new LinearLayout(Orientation.Horizontal){
                                            Gravity=Gravity.Left|Gravity.CenterVertical,
                                            InitSubViews=new View[] { new Gripper()
                                            }
                                        },
                                        _addButton = new SlotButton(Translation.T("Add Binding"))
                                        {
                                            InternalId = 7,
                                            TrackPopup=OnAddPopup,
                                            GetContextMenu=GetContextMenu,
                                            TooltipInfo = new CantabileTooltipInfo(Translation.T("Add Binding"), Translation.T("Adds a new binding between two objects in this song or rack.")),
                                            PointerLock = MainWindow.Instance.IsPointerLocked,
                                        }
            };
        }


        public override string OnGetClassName()
        {
            return "AddBindingSlot";
        }

        protected override void OnRetireView()
        {
            _group = null;
            base.OnRetireView();
        }

        Button _addButton;


        BindingGroup _group;
        /// <summary>
        /// Stores the group that the picker reads; OnRetireView sets it back to null.
        /// </summary>
        public void Init(BindingGroup group)
        {
            _group = group;
        }

        private void OnLearnSource()
        {
            Dialogs.LearnBindingDialog.Present(_group.Owner.Owner, _group, null, null);
        }

        void OnAddPopup()
        {
            new PopupMenu<IBindingClass>()
            {
                // The null entry placed first in LoadItems is the "(learn)" choice; every other
                // entry shows its display name.
                FormatItem = x => x == null ? Translation.T("(learn)") : x.DisplayName,
                ClickItem = x =>
                {
                    if (x == null)
                    {
                        OnLearnSource();
                        return;
                    }

                    // A class with no indexes gets its binding straight away. Otherwise the index
                    // dialog runs first, and if it is cancelled no binding is inserted. In both
                    // paths the binding is inserted into the group before its source fields are
                    // set.
                    if (x.GetIndexCount() == 0)
                    {
                        var binding = new Binding();
                        _group.Owner.InsertBinding(_group, -1, binding);
                        binding.SourceObject = x.Name;
                    }
                    else
                    {
                        var indexDialog = new Dialogs.BindingIndiciesDialog(x, null);
                        if (indexDialog.DoModal())
                        {
                            var binding = new Binding();
                            _group.Owner.InsertBinding(_group, -1, binding);
                            binding.SourceIndicies = indexDialog.SelectedIndicies;
                            binding.SourceObject = x.Name;
                        }
                    }
                },
                LoadItems = new IBindingClass[] { null }.Concat(_group.Owner.Owner.GetBindableObjects(true).Where(x => x.IsSource).OrderBy(x => x.DisplayName)),
                Title = Translation.T("Choose Source"),
            }
            .Track(_addButton);
        }

        static Topten.GuiKit.Menu _contextMenu;
        /// <summary>
        /// The menu is created on the first call and cached in a static field, so every footer row
        /// returns the same instance.
        /// </summary>
        private static Menu GetContextMenu()
        {
            if (_contextMenu == null)
            {
                _contextMenu = new Menu()
                {
                    InitItems = new MenuBase[]
                    { 
                        new MenuItem(Translation.T("&Paste"), "edit.paste"),
                    }
                };
            }

            return _contextMenu;
        }
    }
}
