/*
 * Builds the application's main menu bar as one tree of menus, items and separators, each showing
 * a translated label and carrying an untranslated command string, both looked up by numeric id.
 * CreateMenu constructs the whole tree in a single object initializer and keeps references to two
 * nodes, the recent set lists submenu and a separator in the tools menu. It then prunes the tree
 * in a fixed order: command filtering, removal of the set lists submenu when that feature is off,
 * and separator cleanup. Several submenus are filled only when opened, through MenuOpening
 * callbacks that read MainWindow2.Instance at that moment rather than at build time. The help menu
 * comes from two iterator methods whose output depends on AppEnvironment.Settings.
 */
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

/// <summary>
/// Stateless holder for menu construction: every call to CreateMenu produces a new, independent
/// tree, so the result can be built again at any time without sharing nodes with an earlier menu.
/// </summary>
static class MainMenu
{
    /// <summary>
    /// Produces display text by passing the decoded string through Localizer.Translate. Captions
    /// use this helper and commands use Command, so ids given to Label must name translatable
    /// captions.
    /// </summary>
    static string Label(int id)
    {
        // The second argument to Translate is always null here, so every caption in the tree is
        // translated the same way.
        return Localizer.Translate(StringDecoder.GetString(id), null);
    }

    /// <summary>
    /// Returns the decoded string with no translation, so command names stay the same whatever the
    /// user interface language; the help link fallbacks also use this for both title and target.
    /// </summary>
    static string Command(int id)
    {
        // Unlike Label, nothing here goes through the Localizer.
        return StringDecoder.GetString(id);
    }

    /// <summary>
    /// Builds the full menu tree, then prunes it. The caller receives the root after command
    /// filtering, feature pruning and separator cleanup have all run, so no item removed by those
    /// steps is visible to it.
    /// </summary>
    public static Topten.GuiKit.Menu CreateMenu()
    {
        // Assigned inside the initializer below so that, once the tree exists, the set lists
        // submenu can be removed from its parent without searching the tree for it.
        Topten.GuiKit.Menu setListsMenu;
        // Assigned as an element of the tools menu's InitItems, which that initializer sets before
        // MenuOpening. C# requires a local captured by a lambda to be definitely assigned where
        // the lambda is written, so swapping those two initializer members would stop this code
        // compiling.
        Topten.GuiKit.MenuBase toolsInsertPoint;

        var menu = new Topten.GuiKit.Menu((string)null)
        {
            InitItems = new Topten.GuiKit.MenuBase[]
            {
                new Topten.GuiKit.Menu(Label(1409980367))
                {
                    // Items of the first top-level menu. The recent set lists submenu's
                    // KeepEvenIfEmpty follows the same SetLists feature flag that later decides
                    // whether the submenu is removed outright.
                    InitItems = new Topten.GuiKit.MenuBase[]
                    {
                        new MenuItem(Label(1409980379), Command(1410003003)),
                        new MenuItem(Label(1409980395), Command(1410003033)),

                        // Recent songs
                        new Topten.GuiKit.Menu(Label(1409980415))
                        {
                            MenuOpening = m => MenuExtensions.AddRecentFileItems(MainWindow2.Instance.GetRecentSongs(), (Topten.GuiKit.Menu)m, null, f => MainWindow2.Instance.OpenFile(f, null)),
                            KeepEvenIfEmpty = true,
                        },
                        new MenuSeparator(),
                        new MenuItem(Label(1410003065), Command(1410040862)),
                        new MenuItem(Label(1409979927), Command(1410040880)),

                        // Recent set lists
                        setListsMenu = new Topten.GuiKit.Menu(Label(1409979944))
                        {
                            MenuOpening = m => MenuExtensions.AddRecentFileItems(MainWindow2.Instance.GetRecentSetLists(), (Topten.GuiKit.Menu)m, null, f => MainWindow2.Instance.OpenFile(f, null)),
                            KeepEvenIfEmpty = AppEnvironment.IsFormatEnabled(FeatureFlag.SetLists),
                        },

                        new Topten.GuiKit.Menu(Label(1409979972))
                        {
                            InitItems = new Topten.GuiKit.MenuBase[]
                            {
                                new MenuItem(Label(1409979988), Command(1410041424)),
                                new MenuSeparator(),
                                new MenuItem(Label(1409980004), Command(1410041178)),
                                new MenuItem(Label(1409980028), Command(1410041215)),
                                new MenuItem(Label(1409980048), Command(1410041279)),
                                new MenuItem(Label(1409980068), Command(1410041336)),
                                new MenuSeparator(),
                                new MenuItem(Label(1409980114), Command(1410041001)),
                                new MenuItem(Label(1409980124), Command(1410041031)),
                            }
                        },
                        new MenuSeparator(),
                        new MenuItem(Label(1409980154), Command(1410003833)),
                        new MenuSeparator(),
                        new MenuItem(Label(1409976585), Command(1410003179)),
                        new MenuItem(Label(1409976597), Command(1410003712)),
                        new MenuItem(Label(1409976619), Command(1410003744)),
                        new MenuItem(Label(1409976636), Command(1410003786)),
                        new MenuSeparator(),
                        new MenuItem(Label(1409976666), Command(1410003883)),
                        new MenuItem(Label(1409976695), Command(1410040980)),
                        new MenuSeparator(),
                        new MenuItem(Label(1409976711), Command(1410003928)),
                        new MenuSeparator(),
                        new MenuItem(Label(1409976730), Command(1410055343)),
                        new MenuSeparator(),
                        new MenuItem(Label(1409976753), Command(1410003659)),
                    }
                },

                new Topten.GuiKit.Menu(Label(1410009538))
                {
                    InitItems = new Topten.GuiKit.MenuBase[]
                    {
                        new MenuItem(Label(1409976765), Command(1409992243)),
                        new MenuItem(Label(1409976782), Command(1409992201)),
                        new MenuSeparator(),
                        new MenuItem(Label(1409976798), Command(1409994460)),
                        new MenuItem(Label(1409976812), Command(1409994489)),
                        new MenuSeparator(),
                        new MenuItem(Label(1410057334), Command(1410057347)),
                        new MenuItem(Label(1410057356), Command(1410057368)),
                        new MenuItem(Label(1410059389), Command(1410059400)),
                        new MenuItem(Label(1410057384), Command(1410057402)),
                        new MenuItem(Label(1410057416), Command(1410057439)),
                        new MenuSeparator(),
                        new MenuItem(Label(1410019652), Command(1409991045)),
                        new MenuItem(Label(1410019669), Command(1409991067)),
                        new MenuSeparator(),
                        new MenuItem(Label(1410058670), Command(1410041378)),
                        new MenuItem(Label(1410058637), Command(1410041401)),
                        new MenuSeparator(),
                        new Topten.GuiKit.Menu(Label(1409976322))
                        {
                            InitItems = new Topten.GuiKit.MenuBase[]
                            {
                                new MenuItem(Label(1409976337), Command(1410054706)),
                                new MenuItem(Label(1409976353), Command(1410054733)),
                            }
                        },
                        new MenuSeparator(),
                        new MenuItem(Label(1409976375), Command(1409991087)),
                        new MenuItem(Label(1409976390), Command(1409991127)),
                        new MenuItem(Label(1409976418), Command(1409992274)),
                        new MenuSeparator(),
                        new MenuItem(Label(1409976451), Command(1410056112)),
                        new MenuItem(Label(1409976468), Command(1409990678)),
                        new MenuSeparator(),
                        new MenuItem(Label(1409976503), Command(1409991012)),
                        new MenuItem(Label(1409976518), Command(1410057984)),
                        new MenuSeparator(),
                        new MenuItem(Label(1409976537), Command(1409992349)),
                    }
                },

                new Topten.GuiKit.Menu(Label(1409976573))
                {
                    InitItems = new ReadOnlyArray<Topten.GuiKit.MenuBase>(new Topten.GuiKit.MenuBase[]
                    {
                        new MenuItem(Label(1409977097), Command(1410055644)),
                        new MenuItem(Label(1409977112), Command(1409977132)),
                        new MenuItem(Label(1409977167), Command(1409977191)),
                        new Topten.GuiKit.Menu(Label(1409977209))
                        {
                            InitItems = new ReadOnlyArray<Topten.GuiKit.MenuBase>(new Topten.GuiKit.MenuBase[]
                            {
                                new MenuItem(Label(1410071402), Command(1409977221)),
                                new MenuItem(Label(1409977240), Command(1409977263)),
                                new MenuItem(Label(1409977285), Command(1409977300)),
                            })
                        },
                        new MenuSeparator(),
                        new MenuItem(Label(1409977330), Command(1410041637)),
                        new MenuItem(Label(1409976837), Command(1410055204)),
                        new MenuItem(Label(1409976859), Command(1409976878)),
                        new MenuItem(Label(1409976906), Command(1409976931)),
                        new MenuItem(Label(1409976958), Command(1410055366)),
                        new MenuSeparator(),
                        new MenuItem(Label(1409976974), Command(1410055555)),
                        new MenuItem(Label(1409976988), Command(1409977011)),
                        new MenuItem(Label(1409977030), Command(1410055233)),
                        new MenuItem(Label(1409977046), Command(1409977069)),
                        new MenuItem(Label(1409977609), Command(1410055522)),
                        new MenuItem(Label(1409977635), Command(1410056067)),
                        new MenuSeparator(),
                        new MenuItem(Label(1410066068), Command(1410056014)),
                        new MenuItem(Label(1410066051), Command(1410056037)),
                        new MenuSeparator(),
                        new Topten.GuiKit.Menu(Label(1409977663))
                        {
                            InitItems = new MenuItem[]
                            {
                                new MenuItem(Label(1409977677), Command(1410041058)),
                                new MenuItem(Label(1409977693), Command(1410041453)),
                                new MenuItem(Label(1409977715), Command(1410054663)),
                                new MenuItem(Label(1409977725), Command(1410054677)),
                                new MenuItem(Label(1409977750), Command(1410054820)),
                                new MenuItem(Label(1409977764), Command(1410054846)),
                                new MenuItem(Label(1409977790), Command(1409977807)),
                            }
                        },
                        new Topten.GuiKit.Menu(Label(1409977831))
                        {
                            InitItems = new ReadOnlyArray<Topten.GuiKit.MenuBase>(new Topten.GuiKit.MenuBase[]
                            {
                                new MenuItem(Label(1409977847), Command(1409977351)),
                                new MenuItem(Label(1409977374), Command(1409977391)),
                                new MenuItem(Label(1409977414), Command(1409977431)),
                            })
                        },
                        new Topten.GuiKit.Menu(Label(1409977455))
                        {
                            InitItems = new Topten.GuiKit.MenuBase[]
                            {
                                new MenuItem(Label(1409977467), Command(1409977479)),
                                new MenuSeparator(),
                                new MenuItem(Label(1409977501), Command(1409977515)),
                                new MenuItem(Label(1409977529), Command(1409977542)),
                                new MenuSeparator(),
                                new MenuItem(Label(1409977563), Command(1409977577)),
                            }
                        },
                        new MenuSeparator(),

                        // Layouts
                        new Topten.GuiKit.Menu(Label(1409978119))
                        {
                            InitItems = new ReadOnlyArray<Topten.GuiKit.MenuBase>(new Topten.GuiKit.MenuBase[]
                            {
                                new MenuItem(Label(1409978138), Command(1409978155)),
                                new MenuItem(Label(1409978173), Command(1409978188)),
                                new MenuItem(Label(1409978212), Command(1409978235)),
                            }),
                            MenuOpening = m => MainWindow2.Instance.PopulateLayoutMenu((Topten.GuiKit.Menu)m),
                        },

                        // Tab sets
                        new Topten.GuiKit.Menu(Label(1409978258))
                        {
                            InitItems = new ReadOnlyArray<Topten.GuiKit.MenuBase>(new Topten.GuiKit.MenuBase[]
                            {
                                new MenuItem(Label(1409978138), Command(1409978275)),
                                new MenuItem(Label(1409978173), Command(1409978293)),
                                new MenuItem(Label(1409978212), Command(1409978317)),
                            }),
                            MenuOpening = m => MainWindow2.Instance.PopulateTabSetMenu((Topten.GuiKit.Menu)m),
                        },
                        new MenuSeparator(),
                        new MenuItem(Label(1409978340), Command(1409978363)),
                        new MenuItem(Label(1409977871), Command(1409977898)),
                        new MenuItem(Label(1409977927), Command(1409977956)),
                        new MenuItem(Label(1409977980), Command(1409978013)),
                    })
                },

                new Topten.GuiKit.Menu(Label(1409978038))
                {
                    InitItems = new Topten.GuiKit.MenuBase[]
                    {
                        new MenuItem(Label(1409978048), Command(1410055626)),
                        new MenuSeparator(),
                        new MenuItem(Label(1409978068), Command(1410060177)),
                        new MenuItem(Label(1409978091), Command(1410060213)),
                        new MenuItem(Label(1409978110), Command(1410060263)),
                        new MenuItem(Label(1409974562), Command(1410059813)),
                        new MenuItem(Label(1409974584), Command(1410059863)),
                        new MenuItem(Label(1409974617), Command(1410059919)),
                        new MenuSeparator(),
                        new MenuItem(Label(1409974637), Command(1410055386)),
                        new MenuItem(Label(1409974654), Command(1410055405)),
                    }
                },

                new Topten.GuiKit.Menu(Label(1409974678))
                {
                    InitItems = new Topten.GuiKit.MenuBase[]
                    {
                        new MenuItem(Label(1410049823), Command(1410041472)),
                        new MenuItem(Label(1409974689), Command(1410041488)),
                        new MenuItem(Label(1409974718), Command(1410041517)),
                        new MenuSeparator(),
                        new MenuItem(Label(1410009066), Command(1410041541)),
                        new MenuItem(Label(1409974743), Command(1410041556)),
                        new MenuItem(Label(1410057384), Command(1410041577)),
                        new MenuSeparator(),
                        new MenuItem(Label(1409993545), Command(1410054412)),
                        new MenuItem(Label(1409974753), Command(1410054433)),
                        new MenuItem(Label(1409974769), Command(1410054453)),
                        new MenuSeparator(),
                        new MenuItem(Label(1409974279), Command(1410041598)),
                    }
                },

                new Topten.GuiKit.Menu(Label(1409974290))
                {
                    InitItems = new Topten.GuiKit.MenuBase[]
                    {
                        new MenuItem(Label(1409974307), Command(1410053265)),
                        new MenuItem(Label(1410049893), Command(1410053299)),
                        new MenuItem(Label(1410018246), Command(1410053331)),
                        new MenuItem(Label(1409974319), Command(1410053357)),
                        new MenuItem(Label(1409974334), Command(1410053921)),
                        new MenuSeparator(),
                        new MenuItem(Label(1409974348), Command(1410048374)),
                        new MenuSeparator(),
                        new MenuItem(Label(1409974373), Command(1410054766)),
                        new MenuItem(Label(1410049871), Command(1410054799)),
                        new MenuSeparator(),
                        new Topten.GuiKit.Menu(Label(1409974394))
                        {
                            InitItems = new Topten.GuiKit.MenuBase[]
                            {
                                new MenuItem(Label(1409974405), Command(1410041795)),
                                new MenuItem(Label(1409974417), Command(1410055118)),
                                new MenuItem(Label(1409974437), Command(1410054387)),
                                new MenuItem(Label(1409974448), Command(1410050229)),
                            }
                        },
                        new Topten.GuiKit.Menu(Label(1409974466))
                        {
                            InitItems = new Topten.GuiKit.MenuBase[]
                            {
                                new MenuItem(Label(1409974405), Command(1410041836)),
                                new MenuItem(Label(1409974478), Command(1410055056)),
                                new MenuItem(Label(1409974490), Command(1410054998)),
                                new MenuItem(Label(1409974437), Command(1410054946)),
                                new MenuItem(Label(1409974448), Command(1410050272)),
                            }
                        },
                        new Topten.GuiKit.Menu(Label(1409974510))
                        {
                            InitItems = new Topten.GuiKit.MenuBase[]
                            {
                                new MenuItem(Label(1409974405), Command(1410041349)),
                                new MenuItem(Label(1409974478), Command(1410055085)),
                                new MenuItem(Label(1409974490), Command(1410055025)),
                                new MenuItem(Label(1409974437), Command(1410054970)),
                                new MenuItem(Label(1409974448), Command(1410050829)),
                            }
                        },
                        new Topten.GuiKit.Menu(Label(1409974526))
                        {
                            InitItems = new Topten.GuiKit.MenuBase[]
                            {
                                new MenuItem(Label(1409974405), Command(1410041819)),
                                new MenuItem(Label(1409975050), Command(1410055146)),
                                new MenuItem(Label(1409974437), Command(1410054922)),
                                new MenuItem(Label(1409974448), Command(1410050882)),
                            }
                        },
                        new MenuSeparator(),
                        new MenuItem(Label(1409975070), Command(1410055307)),
                        new MenuItem(Label(1409975103), Command(1410056088)),
                        new Topten.GuiKit.Menu(Label(1410065511))
                        {
                            InitItems = new Topten.GuiKit.MenuBase[]
                            {
                                new MenuItem(Label(1409975124), Command(1410055765)),
                                new MenuSeparator(),
                                new MenuItem(Label(1409975136), Command(1410055792)),
                                new MenuItem(Label(1409975155), Command(1410055826)),
                                new MenuItem(Label(1409975164), Command(1410055885)),
                                new MenuItem(Label(1409975183), Command(1410055858)),
                            }
                        },
                        new MenuSeparator(),
                        new MenuItem(Label(1409975195), Command(1410051430)),
                        new MenuItem(Label(1409975208), Command(1410051475)),
                    }
                },

                new Topten.GuiKit.Menu(Label(1409975240))
                {
                    InitItems = new Topten.GuiKit.MenuBase[]
                    {
                        new MenuItem(Label(1409975259), Command(1409975283)),
                        new MenuSeparator(),
                        new MenuItem(Label(1409974799), Command(1409974817)),
                        new MenuItem(Label(1409974840), Command(1409974863)),
                        new MenuItem(Label(1409974882), Command(1409974912)),
                        new MenuSeparator(),
                        new MenuItem(Label(1409974942), Command(1409974958)),
                        new ListMenu<ISearchable>(Label(1409999121), Label(1409974978), null)
                        {
                            ArgumentProvider = () => MainWindow2.Instance.GetSelection(),
                            ItemSelected = item => ApplicationView.ShowForSource(item),
                            KeepEvenIfEmpty = true,
                        },
                        new MenuSeparator(),
                        new MenuItem(Label(1410000042), Command(1410000066)),
                        new MenuSeparator(),
                        new MenuItem(Label(1409975008), Command(1409975557)),
                        new MenuItem(Label(1409975584), Command(1409975622)),
                        new MenuSeparator(),
                        new MenuItem(Label(1409975650), Command(1409975678)),

                        // External tools get inserted after this separator
                        toolsInsertPoint = new MenuSeparator(),
                        new MenuItem(Label(1409975711), Command(1410002543)),
                    },
                    MenuOpening = m => ToolMenuEntry.InsertIntoMenu((Topten.GuiKit.Menu)m, toolsInsertPoint, MainWindow2.Instance.ExternalTools.Where(x => x.ShowInToolsMenu)),
                },

                new Topten.GuiKit.Menu(Label(1410021908))
                {
                    InitItems = HelpMenuItems()
                },
            }
        };

        // Filter the menu against command authentication
        CommandAuth.FilterMenu(menu);

        // Set lists aren't available in all editions
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.SetLists))
        {
            // Removes the submenu through its Owner's item list, since the tree holds it only by
            // reference. This runs after CommandAuth.FilterMenu and before separator cleanup, so
            // any separator left next to the gap is still tidied by the final pass.
            setListsMenu.Owner.Items.Remove(setListsMenu);
        }

        // Remove any dangly separators left by the command auth
        menu.RemoveUnnecessarySeparators();

        // Every pruning step has already run on this tree by this point, and no reference to it is
        // kept here, so each CreateMenu call returns a tree owned by its caller alone.
        return menu;
    }

    /// <summary>
    /// Iterator that yields the help menu's top-level entries. Nothing in its body runs until the
    /// help menu's InitItems is enumerated, so the Settings checks reflect the state at that point,
    /// not at the CreateMenu call.
    /// </summary>
    private static IEnumerable<Topten.GuiKit.MenuBase> HelpMenuItems()
    {
        // The first help entry is always a fixed three-item submenu. Its third label id,
        // 1410071402, is also used in another submenu elsewhere in the tree, with a different
        // command.
        yield return new Topten.GuiKit.Menu(Label(1409979600))
        {
            InitItems = new Topten.GuiKit.MenuBase[]
            {
                new MenuItem(Label(1409979623), Command(1410004110)),
                new MenuItem(Label(1409980163), Command(1410004175)),
                new MenuItem(Label(1410071402), Command(1410004737)),
            }
        };
        // Always present, directly after the first submenu, in every Settings case.
        yield return new MenuItem(Label(1409980177), Command(1410004067));
        // Closes the fixed group at the top. Any separator left adjacent to another after command
        // filtering is later removed by RemoveUnnecessarySeparators.
        yield return new MenuSeparator();

        // The null test comes first and && short-circuits, so HelpLinks.Length is read only when
        // Settings exists. Example: Settings present with two links gives 3 + 2 + 2 = 7 top-level
        // help entries before filtering (two submenus, item, separator, then the custom and online
        // submenus, separator, last item); Settings present with no links gives 10; Settings null
        // gives 13.
        if (AppEnvironment.Settings != null && AppEnvironment.Settings.HelpLinks.Length != 0)
        {
            // Custom help links from the settings
            yield return new Topten.GuiKit.Menu(AppEnvironment.Settings.HelpLinksTitle)
            {
                InitItems = AppEnvironment.Settings.HelpLinks.Select(link => new MenuItem(link.Title ?? Command(1410057326), (string)null)
                {
                    Clicked = m => Platform.OpenURL(link.Target ?? Command(1410057326)),
                })
            };
            // With custom links present, the five online help items are grouped under this submenu
            // instead of sitting directly in the help menu, keeping the help menu short. The
            // custom links submenu above uses HelpLinksTitle as given, without translation. Each
            // of its items has a null command and acts through Clicked. The Select lambda captures
            // its own link, so each item opens its own target. A null Title or Target falls back
            // to the same untranslated string.
            yield return new Topten.GuiKit.Menu(Label(1410044483))
            {
                InitItems = OnlineHelpMenuItems()
            };
        }
        else
        {
            // No custom links, or no Settings at all: the same five online items are flattened
            // into the help menu itself. Because OnlineHelpMenuItems is also an iterator, each
            // call creates new item objects.
            foreach (var item in OnlineHelpMenuItems())
            {
                // Re-yields each item one at a time. An item object from the online help list is
                // never shared between two places in the tree.
                yield return item;
            }
        }

        // Always yielded, whichever branch ran above, so it separates the links section from the
        // rest of the help entries.
        yield return new MenuSeparator();

        // These two items appear only when there is no Settings object at all. A Settings object
        // with an empty HelpLinks array still omits them.
        if (AppEnvironment.Settings == null)
        {
            // First of the pair shown only when Settings is null. Like every item here, it may
            // still be dropped by command filtering.
            yield return new MenuItem(Label(1409980202), Command(1409980225));
            // Second of the pair; its command id is unrelated to its label id, as with the other
            // items.
            yield return new MenuItem(Label(1409980248), Command(1410004787));
            // Keeps this pair apart from the final item; if filtering removes both items,
            // separator cleanup drops the doubled separator.
            yield return new MenuSeparator();
        }

        // Last entry of the help menu in every Settings case.
        yield return new MenuItem(Label(1409980279), Command(1410003996));
    }

    /// <summary>
    /// Iterator for the five online help items. Each enumeration builds new MenuItem objects, which
    /// lets the same list be shown inline or inside a submenu without sharing nodes.
    /// </summary>
    private static IEnumerable<Topten.GuiKit.MenuBase> OnlineHelpMenuItems()
    {
        // First of the five items; their order here is their order in the menu in both placements.
        yield return new MenuItem(Label(1409980295), Command(1410004031));
        // Second online help item.
        yield return new MenuItem(Label(1409980305), Command(1410004878));
        // Third online help item.
        yield return new MenuItem(Label(1409980323), Command(1410004911));
        // Fourth online help item.
        yield return new MenuItem(Label(1409980332), Command(1410004829));
        // Fifth and last online help item; the iterator ends after this one.
        yield return new MenuItem(Label(1409980355), Command(1410004942));
    }
}
