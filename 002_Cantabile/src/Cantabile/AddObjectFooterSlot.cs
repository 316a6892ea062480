/*
 * Builds the footer row of a song or rack list, holding a gripper and a slot button for adding new
 * objects. A plain click runs the "insert.plugin" command through the main window's bubble target.
 * When the edition has embedded racks, a media player or linked racks, the button's popup gesture
 * instead shows an insert menu. That menu is built from the edition's features and from the rack
 * the row sits in. The right-click menu offers only a paste command, and it is created once and
 * shared by every instance.
 */
using Cantabile.Dialogs;
using Cantabile.Racks;
using System;
using System.Collections.Generic;
using Cantabile.Gui.Binding;
using Topten.GuiKit;
using static Topten.GuiKit.Platform;

namespace Cantabile
{
    class AddObjectFooterSlot : TableRow
    {
        /// <summary>
        /// Kept so the insert popup can be anchored to this button.
        /// </summary>
        private SlotButton _button;

        public AddObjectFooterSlot()
            : base("TableRow_TopLevelFooter")
        {
            // The caption is fixed when the row is built: "Add Object" if NeedsPopup is true,
            // otherwise "Add Plugin".
            InitSubViews= new View[]{
				new LinearLayout 
				{ 
					Orientation= Orientation.Horizontal,
					Gravity =  Gravity.Top,
					InitSubViews=new View[]
					{
						new Gripper()
					}
				},
				_button = new SlotButton(NeedsPopup ?  Translation.T("Add Object") : Translation.T("Add Plugin")) 
                {
					TrackPopup= OnInsertPopup,
					Click=OnInsertClick,
                    GetContextMenu = GetContextMenu,
					TooltipInfo = new CantabileTooltipInfo(Translation.T("Add Object"), Translation.T("Adds new objects to this song or rack.\n\neg: plugins, media players, racks etc...")),
					PointerLock = MainWindow.Instance.IsPointerLocked,
					InternalId = 6
				}
			};
        }

        public override string OnGetClassName()
        {
            return "AddObjectSlot";
        }

        /// <summary>
        /// True when the edition has any feature that can add entries to the insert popup beyond
        /// the plugin entry.
        /// </summary>
        static bool NeedsPopup
        {
            get
            {
                return Edition.Has(Feature.EmbeddedRacks) || Edition.Has(Feature.MediaPlayer) || Edition.Has(Feature.LinkedRacks);
            }
        }

        void OnInsertClick()
        {
            MainWindow.Instance.BubbleTarget.ExecuteCommand("insert.plugin");
        }

        public class InsertInfo
        {
            public string Command;
            public string Text;
        }

        /// <summary>
        /// "Plugin..." is always the first item, and feature-dependent items follow in a fixed
        /// order. For example, an edition with EmbeddedRacks and MediaPlayer, inserting into a
        /// rack, gives Plugin..., Embedded Rack, Embedded Rack (from file), Media Player. Clicking
        /// an item executes its Command through the main window's bubble target.
        /// </summary>
        public static PopupMenu<InsertInfo> CreateInsertObjectPopup(RackBase rackBase)
        {
            List<InsertInfo> items = new List<InsertInfo>
            {
                new InsertInfo { Command = "insert.plugin", Text = Translation.T("Plugin...") },
            };

            if (Edition.Has(Feature.EmbeddedRacks))
            {
                items.Add(new InsertInfo { Command = "insert.embeddedRack", Text = Translation.T("Embedded Rack") });
                items.Add(new InsertInfo { Command = "insert.embeddedRackFromFile", Text = Translation.T("Embedded Rack (from file)") });
            }

            // Linked rack entries are offered only when the target is a Song, not a rack.
            if (Edition.Has(Feature.LinkedRacks) && rackBase is Song)
            {
                items.Add(new InsertInfo { Command = "insert.newRack", Text = Translation.T("New Linked Rack...") });
                items.Add(new InsertInfo { Command = "insert.existingRack", Text = Translation.T("Existing Linked Rack...") });
            }

            if (Edition.Has(Feature.MediaPlayer))
            {
                items.Add(new InsertInfo { Command = "insert.mediaPlayer", Text = Translation.T("Media Player") });
            }

            return new PopupMenu<InsertInfo>()
            {
                FormatItem = (info) => info.Text,
                ClickItem = (info) => { MainWindow.Instance.BubbleTarget.ExecuteCommand(info.Command); },
                LoadItems = items,
                Title = Translation.T("Insert"),
            };
        }


        /// <summary>
        /// Without the extra features this returns and leaves the click handler as the only action.
        /// The RackBase comes from the enclosing RackPanel, so the row must be hosted inside one.
        /// </summary>
        void OnInsertPopup()
        {
            if (!NeedsPopup)
                return;

            CreateInsertObjectPopup(SuperviewOfType<RackPanel>().RackBase).Track(_button);
        }

        static Menu _contextMenu;
        /// <summary>
        /// The menu is built lazily on first request and then reused by all instances, because the
        /// field is static.
        /// </summary>
        static Menu GetContextMenu()
        {
            if (_contextMenu == null)
            {
                _contextMenu = new Menu(null)
                {
                    InitItems = new MenuBase[]
                    {
                        new MenuItem ( Translation.T("&Paste"), "edit.paste"),
                    }
                };
            }
            return _contextMenu;
        }
    }
}
