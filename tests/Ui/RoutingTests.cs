using System.Linq;
using Cantabile.Racks;
using Topten.GuiKit;
using Xunit;

namespace Tests.Ui
{
    // A song's routes and its routing diagram, on the main window's song (Win32 windows: runs
    // under Wine in .ci/run, skipped here).
    [Collection("AppHost")]
    public class RoutingTests
    {
        static RouteConfig NewRoute(RackDocument song)
        {
            var route = new RouteConfig();
            route.SetSourcePort(song.GetMainInput().GetMidiPortNames(false).FirstOrDefault());
            route.SetTarget(RoutableObjectKind.OutputPortProvider, song.GetMainOutput().GetName(), song.GetMainOutput().GetMidiFolderNames(false).FirstOrDefault());
            return route;
        }

        static bool IsDrawn(DiagramView diagram, RoutableObject2 route)
        {
            return diagram.GetContentView().GetWires().Any(w => ((ControlAdapter)w).GetSource() == route);
        }

        // A route added through the song (as the diagram's drag and the table's add row add one)
        // is drawn in the song's routing diagram at once, and its wire goes with the route's
        // removal (undo), and comes back with the redo.
        [Fact, Trait("Win32", "Wine")]
        public void ARouteAddedAndRemovedThroughTheSongIsDrawnAndDroppedInItsDiagram()
        {
            Assert.SkipUnless(System.OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            var host = MainWindowCommandTests.StartOnASongWithThreeStates().GetActiveRack().GetActiveRackView();
            host.SetViewMode(RackViewMode.Wiring);
            var diagram = (DiagramView)host.GetActiveView();
            var song = diagram.GetDocument();
            var route = NewRoute(song);

            song.AddWire(song.GetMainInput(), route, -1);
            Assert.True(IsDrawn(diagram, route));

            song.GetUndoStack().Undo();
            Assert.False(IsDrawn(diagram, route));
            Assert.DoesNotContain(route, song.GetMainInput().GetWires());

            song.GetUndoStack().Redo();
            Assert.True(IsDrawn(diagram, route));
            song.RemoveWire(route);
            Assert.False(IsDrawn(diagram, route));
        }

        // Delete on a route selected in a diagram that drew it from the start (a reopened song's)
        // takes its wire out of the diagram, whose layout then runs (it ended the program: the
        // removed route's wire stayed, its left end looked up by no owner).
        [Fact, Trait("Win32", "Wine")]
        public void DeleteOnARouteSelectedInTheDiagramTakesItsWireOut()
        {
            Assert.SkipUnless(System.OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            MainWindowCommandTests.StartOnASongWithThreeStates();
            var song = new Song();
            var route = NewRoute(song);
            song.GetMainInput().GetWires().Add(route);
            var diagram = new DiagramView(song);
            diagram.AddConnectionView(route);

            Assert.True(((IProvideCommandTarget)diagram).GetCommandTarget("edit.delete").ExecuteCommand("edit.delete", null));

            Assert.Empty(song.GetMainInput().GetWires());
            Assert.False(IsDrawn(diagram, route));
            diagram.GetContentView().Relayout(true);
            diagram.SetDocument(null);
        }

        // With a route selected in the diagram, the main menu's View > MIDI Monitor lists it by a
        // title (a new route has no name: the item's title was null and ended the program) and its
        // item opens the monitor window for the route.
        [Fact, Trait("Win32", "Wine")]
        public void TheMidiMonitorMenuListsASelectedRouteAndOpensItsWindow()
        {
            Assert.SkipUnless(System.OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            var window = MainWindowCommandTests.StartOnASongWithThreeStates();
            var host = window.GetActiveRack().GetActiveRackView();
            host.SetViewMode(RackViewMode.Wiring);
            var diagram = (DiagramView)host.GetActiveView();
            var song = diagram.GetDocument();
            var route = NewRoute(song);
            song.AddWire(song.GetMainInput(), route, -1);
            diagram.GetContentView().TakeFocus(true);
            diagram.AddConnectionView(route);
            var bar = (MenuBarView)((ViewHost)window.Client).MenuBarView;
            var monitor = bar.Menu.Items.OfType<Menu>().SelectMany(m => m.Items).OfType<ListMenu<ISearchable>>().Single();

            monitor.OnMenuOpening();
            var item = (MenuItem)monitor.Items[0];
            Assert.False(string.IsNullOrEmpty(item.Title));
            item.Clicked(item);

            var shown = Window.AllWindows.OfType<ApplicationView>().Single();
            shown.Close();
            song.RemoveWire(route);
        }
    }
}
