// Namespaces of the toolkit that application files import but that hold none of the types they
// use (those stand in Topten.GuiKit itself): declared so that the imports resolve.
namespace Topten.GuiKit.Layouts { }
namespace Topten.GuiKit.Controls { }
namespace Topten.GuiKit.Styles { }
namespace Topten.GuiKit.Styling { }
namespace Topten.GuiKit.Gtk { }
namespace Topten.GuiKit.Screens { }
namespace Topten.GuiKit.Interfaces { }
namespace Topten.GuiKit.Input { }
namespace Topten.GuiKit.Extensions { }
namespace Topten.GuiKit.Docking { }
namespace Topten.GuiKit.Behaviours { }
namespace Topten.GuiKit.Adapters { }
namespace Topten.GuiKit.StringPointerParseExt { }
