// Namespaces that files import but whose types stand elsewhere (the note editor imports them).
namespace Cantabile.Model { }
namespace Cantabile.GUI.UndoSystem.SongEdits { }
namespace Cantabile.Services { }
