using System;
using System.IO;
using System.Linq;
using Cantabile;
using Xunit;

namespace Tests.Racks
{
    [Collection("AppHost")]
    public class PluginTests : IDisposable
    {
        readonly string _folder = Path.Combine(Path.GetTempPath(), "plugin-tests-" + Guid.NewGuid().ToString("N"));
        readonly AppHost _host;

        public PluginTests()
        {
            DataDirectory.SetDataRoot(Path.Combine(_folder, "Data"));
            _host = new AppHost(new SessionOptions { DeviceHandle = new Documents.SongFileTests.DeviceHandle() });
            AppHost.SetCurrent(_host);
            AppLogger.SetDefault(new AppLogger { Writer = (logger, level, message) => { } });
        }

        public void Dispose()
        {
            _host.Dispose();
            AppHost.SetCurrent(null);
            DataDirectory.ResetDataRoot();
            Directory.Delete(_folder, true);
        }

        // A plugin file in a folder the catalogue scans is listed (and kept in its cache file; a
        // .dll the engine does not load is not); inserted into a song as Insert > Plugin does
        // (RackViewHost.InsertPluginFromFile), it has its ports, parameters and routes, and a value
        // set on it as the parameter window's slider sets it (PluginEditorView.OnSliderValueChanged:
        // SetDouble, then Reset) is saved with the song and back when the song is opened again.
        [Fact]
        public void APluginFileInAScannedFolderIsListedInsertedAndKeptBySaveAndOpen()
        {
            var plugins = Path.Combine(_folder, "Plugins");
            Directory.CreateDirectory(plugins);
            File.WriteAllBytes(Path.Combine(plugins, "Echo.vst3"), new byte[0]);
            File.WriteAllBytes(Path.Combine(plugins, "Notes.dll"), new byte[0]);
            var catalog = _host.GetPluginCache();
            catalog.SetVstPluginPath(plugins);

            Assert.True(catalog.ScanPlugins(true));
            var info = catalog.GetVisiblePlugins().Single();
            Assert.Equal("Echo", info.Name);
            Assert.Contains("Echo.vst3", File.ReadAllText(_host.GetCommonPluginFolder()));

            _host.CreateDefaultPorts();
            _host.CreateNewSong(null);
            var song = _host.GetCurrentSong();
            var slot = new PluginHost();
            slot.SetPluginPath(info.GetStoredPath());
            slot.SetRunMode(RunMode.Running);
            slot.SetName(song.MakeUniquePluginName(info.Name, slot.PluginId));
            slot.LoadPlugin();
            var data = new ProjectData();
            data.objects.Add(slot);
            song.PasteConnections(data, slot, false, true);
            song.PasteObjects(data, -1);

            Assert.False(slot.HasLoadError());
            Assert.Equal(new[] { 2, 2 }, slot.GetAudioPorts().Select(p => p.GetChannels().Count));
            Assert.Equal(2, slot.GetMidiPorts().Count);
            var output = slot.GetAudioPorts().Single(p => !p.IsInput()).GetName();
            Assert.Equal(output, slot.GetWires().OfType<AudioRouteObject>().Single().GetSourcePort());
            var plugin = slot.GetPluginInstance();
            Assert.Equal(4, plugin.GetParameterCount());
            Assert.Equal("Parameter 2", plugin.GetParameterAt(1).GetText());
            plugin.GetParameterAt(1).SetDouble(0.25);
            plugin.GetParameterAt(1).Reset();

            var path = Path.Combine(_folder, "a.song");
            song.SaveFile(path, true);
            Assert.True(_host.OpenSong(path, null));

            var back = _host.GetCurrentSong().GetObjects().OfType<PluginHost>().Single();
            Assert.NotSame(slot, back);
            Assert.False(back.HasLoadError());
            Assert.Equal(0.25, back.GetPluginInstance().GetParameterAt(1).GetDouble());
        }

        // The catalogue after a scan of a folder holding the engine's plugin, Echo.vst3.
        PluginCatalog ScanEcho()
        {
            var plugins = Path.Combine(_folder, "Plugins");
            Directory.CreateDirectory(plugins);
            File.WriteAllBytes(Path.Combine(plugins, "Echo.vst3"), new byte[0]);
            var catalog = _host.GetPluginCache();
            catalog.SetVstPluginPath(plugins);
            Assert.True(catalog.ScanPlugins(true));
            return catalog;
        }

        // A partial rescan (ScanPlugins(true), as at the start) keeps files that an earlier scan's
        // state file marks as not plugins (a .clap and a .dll the engine does not load), unchanged
        // since, out of the plugin list, as a fresh probe of them does.
        [Fact]
        public void ARescanLeavesCachedNonPluginsOutOfTheList()
        {
            var plugins = Path.Combine(_folder, "Plugins");
            Directory.CreateDirectory(plugins);
            File.WriteAllBytes(Path.Combine(plugins, "Echo.vst3"), new byte[0]);
            var state = new[] { "Notes.clap", "Notes.dll" }.Select(name =>
            {
                var path = Path.Combine(plugins, name);
                File.WriteAllBytes(path, new byte[0]);
                var info = new PluginInfo2 { Name = "Notes", ModifiedTime = File.GetLastWriteTimeUtc(path) };
                info.SetStoredPath(path);
                info.SetCategories([PluginCategory.NotAPlugin]);
                return info;
            }).ToList();
            var stateFile = Path.ChangeExtension(_host.GetCommonPluginFolder(), ".state");
            Directory.CreateDirectory(Path.GetDirectoryName(stateFile));
            Topten.JsonKit.Json.WriteFileAtomic(stateFile, state);
            var catalog = _host.GetPluginCache();
            catalog.SetVstPluginPath(plugins);

            Assert.True(catalog.ScanPlugins(true));

            Assert.Equal(new[] { "Echo" }, catalog.GetPlugins().Select(p => p.Name));
        }

        // Trim Unused Plugin Ports on a plugin no route reaches but by its audio output: its
        // audio input and its MIDI ports are listed as unused.
        [Fact]
        public void APluginsUnusedPortsListedForTrimmingIncludeItsMidiPorts()
        {
            var catalog = ScanEcho();
            _host.CreateDefaultPorts();
            var song = new Song();
            var slot = new PluginHost();
            slot.SetPluginPath(catalog.GetVisiblePlugins().Single().GetStoredPath());
            slot.SetName("Echo");
            slot.LoadPlugin();
            var data = new ProjectData();
            data.objects.Add(slot);
            song.PasteConnections(data, slot, false, true);
            song.PasteObjects(data, -1);

            var unused = RouteCollector.CollectFilteredRoutes(song, x => x == slot);

            Assert.Equal(2, unused.OfType<PluginItemBase>().Count());
            Assert.Equal(slot.GetAudioPorts().Where(p => p.IsInput()), unused.OfType<ChannelGroup>());
        }

        // A plugin hidden as the selector's Hidden box hides it (PluginCatalog.SetHidden) leaves
        // the selector's Effects, Instruments and Other lists too.
        [Fact]
        public void AHiddenPluginLeavesTheCategoryLists()
        {
            var catalog = ScanEcho();
            var info = catalog.GetVisiblePlugins().Single();
            Assert.Contains(info, catalog.GetEffectPlugins().Concat(catalog.GetSynthPlugins()).Concat(catalog.GetInstrumentPlugins()));

            catalog.SetHidden(info, true);

            Assert.DoesNotContain(info, catalog.GetEffectPlugins().Concat(catalog.GetSynthPlugins()).Concat(catalog.GetInstrumentPlugins()));
        }
    }
}
