/*
 * A drop-down button that lists a source object's MIDI and audio port names and, when one is
 * picked, wires a new object to the source from that port. SetProjectSource must supply the source
 * before the popup opens. ShowChoices fills the list, and OnChoiceChosen builds the target and
 * adds the wire through the source's document. Retiring the view drops the source reference.
 */
using System.Linq;
using Topten.GuiKit;

public sealed class CategoryPopupView : ThemedControl
{
    Button _addButton;
    RoutableObject _source;
    /// <summary>
    /// Static, so one context menu is built on first request and shared by every instance.
    /// </summary>
    static Menu _contextMenu;

    public CategoryPopupView() : base(StringDecoder.GetString(1410059770))
    {
        InitSubViews = new View[]
        {
            new LinearLayout(Orientation.Horizontal)
            {
                Gravity = Gravity.Left | Gravity.FillVertical,
                InitSubViews = new View[] { new PassThroughView() },
            },
            _addButton = new DropDownButton(Localizer.Translate(StringDecoder.GetString(1410059974), null))
            {
                InternalId = 6,
                TrackPopup = ShowChoices,
                ContextMenu = GetContextMenu,
                TooltipInfo = new ValueTooltipInfo(
                    Localizer.Translate(StringDecoder.GetString(1410059974), null),
                    Localizer.Translate(StringDecoder.GetString(1410059990), null)),
                PointerLock = MainWindow2.Instance.TryReleasePointerLock,
            },
        };
    }

    public override string OnGetClassName()
    {
        return StringDecoder.GetString(1410056477);
    }

    protected override void OnRetireView()
    {
        _source = null;
        base.OnRetireView();
    }

    public void SetProjectSource(RoutableObject source)
    {
        _source = source;
    }

    void OnChoiceChosen(PopupChoice choice)
    {
        RoutableObject2 target;
        // MIDI port names carry createsNew and get a RouteConfig; audio port names get an
        // AudioRouteObject. In both cases the chosen label becomes the target's source port.
        if (choice.createsNew)
        {
            var config = new RouteConfig();
            target = config;
            // Shared transpose is ignored only when the source also has an input port with the
            // same name as the chosen label.
            config.SetSharedTransposeIgnored(_source.HasInputPort(choice.label));
        }
        else
        {
            target = new AudioRouteObject();
        }
        target.SetSourcePort(choice.label);
        _source.GetDocument().AddWire(_source, target, -1);
    }

    void ShowChoices()
    {
        var popup = new ListPopup<PopupChoice>(Localizer.Translate(StringDecoder.GetString(1410056498), null));
        popup.SetFormatter(x => x.label);
        popup.SetItemChosen(OnChoiceChosen);
        popup.SelectIndex(-1);
        // MIDI names are added before audio names, so all MIDI ports appear first in the list.
        popup.GetItems().AddRange(_source.GetMidiPortNames(true).Select(x => new PopupChoice { createsNew = true, label = x }));
        popup.GetItems().AddRange(_source.GetAudioPortNames(true).Select(x => new PopupChoice { createsNew = false, label = x }));
        popup.Track(_addButton, Gravity.Right);
    }

    static Menu GetContextMenu()
    {
        if (_contextMenu == null)
        {
            _contextMenu = new Menu(null)
            {
                InitItems = new MenuBase[]
                {
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1410059389), null), StringDecoder.GetString(1410059400)),
                },
            };
        }
        return _contextMenu;
    }

    private sealed class PopupChoice
    {
        public bool createsNew;
        public string label;
    }
}
