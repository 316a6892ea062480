/*
 * Builds the lookup table that maps an integer id, taken from each configured KeyHandle, to a
 * Binding that pairs that KeyHandle with a BindingHandler delegate. createBindingMap reads one
 * ConfigSet field per entry and calls din() on it to get the dictionary key. It wraps a named
 * static handler method in a BindingHandler and stores the pair under that key. Each call fills a
 * fresh local Dictionary and hands it to the caller, so no state is shared between calls. Every
 * entry goes through Dictionary.Add, so the ids returned by din() for all these fields must be
 * distinct or the build fails.
 */
using System.Collections.Generic;

internal sealed partial class BindingRegistryBuilder
{
	/// <summary>
	/// Returns a new map from din() id to Binding. config must not be null, because the first field
	/// read on the way in dereferences it. The method takes no other input and keeps no reference
	/// to the result, so two calls produce two independent dictionaries, each holding 205 entries.
	/// </summary>
	private static Dictionary<int, Binding> createBindingMap(ConfigSet config)
	{
		// An initial capacity of 256 exceeds the 205 entries added below, so the dictionary never
		// resizes while it is being filled. Adding up to 51 more entries would still fit, and
		// going past that only costs a resize, not a failure.
		Dictionary<int, Binding> bindings = new(256);
		// Scratch variable used only by the first block of entries. Each pair of lines assigns it
		// a field and uses it at once, so a value from an earlier pair never leaks into a later
		// key.
		KeyHandle key;
		// The key and the Binding come from the same field. The dictionary key is key.din(), and
		// the Binding is constructed with config.dzu itself, which keeps the id and its handle
		// paired in one entry.
		key = config.dzu;
		// Dictionary.Add throws ArgumentException when the id is already present rather than
		// overwriting the entry. Because the map is a local, such a throw discards every entry
		// added so far, and the caller receives no partial map.
		bindings.Add(key.din(), new Binding(config.dzu, new BindingHandler(showFullscreenMenu)));
		key = config.dye;
		bindings.Add(key.din(), new Binding(config.dye, new BindingHandler(showUserSettingsMenu)));
		key = config.dsj;
		bindings.Add(key.din(), new Binding(config.dsj, new BindingHandler(showPerfomanceCountersMenu)));
		key = config.dws;
		// new BindingHandler(showScreenSaver) only converts the method group to a delegate.
		// Because createBindingMap is static, every handler named in this list must be a static
		// method whose signature matches BindingHandler, otherwise the class would not compile.
		bindings.Add(key.din(), new Binding(config.dws, new BindingHandler(showScreenSaver)));
		key = config.dyy;
		bindings.Add(key.din(), new Binding(config.dyy, new BindingHandler(showDSPUsageInfo)));
		key = config.dyi;
		bindings.Add(key.din(), new Binding(config.dyi, new BindingHandler(showPluginsMenu)));
		key = config.duq;
		bindings.Add(key.din(), new Binding(config.duq, new BindingHandler(showAudioInMenu)));
		key = config.dun;
		bindings.Add(key.din(), new Binding(config.dun, new BindingHandler(showAudioDevicesMenu)));
		key = config.dvs;
		bindings.Add(key.din(), new Binding(config.dvs, new BindingHandler(showPluginAllListSettings)));
		key = config.dta;
		bindings.Add(key.din(), new Binding(config.dta, new BindingHandler(showPluginInValueListSettings)));
		key = config.dxs;
		bindings.Add(key.din(), new Binding(config.dxs, new BindingHandler(showSampleRateSettings)));
		key = config.dzv;
		bindings.Add(key.din(), new Binding(config.dzv, new BindingHandler(showPluginHighQualitySettings)));
		key = config.duu;
		// Worked case of the duplicate rule: if config.dtp.din() on the next pair returned the
		// same int as config.duu.din() here, the Add for showBufferSizeSettingsMenu would throw.
		// The entry for showCpuLoadMainMenu, already in the map, would then be lost together with
		// the map.
		bindings.Add(key.din(), new Binding(config.duu, new BindingHandler(showCpuLoadMainMenu)));
		key = config.dtp;
		bindings.Add(key.din(), new Binding(config.dtp, new BindingHandler(showBufferSizeSettingsMenu)));
		key = config.dwj;
		bindings.Add(key.din(), new Binding(config.dwj, new BindingHandler(showHelpMenu)));
		key = config.dyx;
		bindings.Add(key.din(), new Binding(config.dyx, new BindingHandler(showCpuLoadMenu)));
		key = config.dux;
		bindings.Add(key.din(), new Binding(config.dux, new BindingHandler(showPluginIssuesMenu)));
		key = config.dxa;
		bindings.Add(key.din(), new Binding(config.dxa, new BindingHandler(showInterAppAudioConnections)));
		key = config.dxd;
		bindings.Add(key.din(), new Binding(config.dxd, new BindingHandler(showJackMenu)));
		key = config.dsu;
		bindings.Add(key.din(), new Binding(config.dsu, new BindingHandler(showAllPluginActivityChart)));
		key = config.dvv;
		bindings.Add(key.din(), new Binding(config.dvv, new BindingHandler(showPluginAllListAndValueListSettings)));
		key = config.dwi;
		bindings.Add(key.din(), new Binding(config.dwi, new BindingHandler(showHelpMidiMenu)));
		key = config.dsl;
		// Keying by int lets a holder of an id reach its Binding with one indexer or TryGetValue
		// call, instead of comparing against each ConfigSet field in turn.
		bindings.Add(key.din(), new Binding(config.dsl, new BindingHandler(showChooseAudioDevice)));
		key = config.dvf;
		bindings.Add(key.din(), new Binding(config.dvf, new BindingHandler(showPluginListSettings)));
		key = config.dxz;
		bindings.Add(key.din(), new Binding(config.dxz, new BindingHandler(showHelpDSPUsage)));
		key = config.dsm;
		bindings.Add(key.din(), new Binding(config.dsm, new BindingHandler(showAudioDeviceChannels)));
		key = config.dui;
		bindings.Add(key.din(), new Binding(config.dui, new BindingHandler(showIP)));
		key = config.dtg;
		bindings.Add(key.din(), new Binding(config.dtg, new BindingHandler(showCpuInfo)));
		key = config.dsx;
		bindings.Add(key.din(), new Binding(config.dsx, new BindingHandler(showYesNo)));
		key = config.dyd;
		// Last entry of the first block. At this point 30 bindings are in the map.
		bindings.Add(key.din(), new Binding(config.dyd, new BindingHandler(showConfirmQuit)));
		// From here on, each field is read inline twice per line, once for din() and once as the
		// Binding argument, instead of going through the key variable. The resulting entries are
		// built the same way as in the block above.
		bindings.Add(config.dxg.din(), new Binding(config.dxg, new BindingHandler(showPluginsLoadingFirstStart)));
		bindings.Add(config.dwq.din(), new Binding(config.dwq, new BindingHandler(showOpenExplainMidi)));
		bindings.Add(config.dzz.din(), new Binding(config.dzz, new BindingHandler(showHelpPowerMode)));
		bindings.Add(config.duz.din(), new Binding(config.duz, new BindingHandler(showPluginIssuesWriteOff)));
		bindings.Add(config.eaj.din(), new Binding(config.eaj, new BindingHandler(showHelpPlugin_PlugInIssuesListing1)));
		bindings.Add(config.dyw.din(), new Binding(config.dyw, new BindingHandler(showShowJackMappings)));
		bindings.Add(config.dwm.din(), new Binding(config.dwm, new BindingHandler(showHelpIndices)));
		bindings.Add(config.dur.din(), new Binding(config.dur, new BindingHandler(showHelpQuality)));
		// Numbered handler names are separate methods, each keyed by its own field:
		// showAudioDeviceDebug0 to 5 use dud, dul, duc, duk, dug and duf, and plain
		// showAudioDeviceDebug uses dto. Their order in this list does not follow their suffixes.
		bindings.Add(config.dug.din(), new Binding(config.dug, new BindingHandler(showAudioDeviceDebug4)));
		bindings.Add(config.dtm.din(), new Binding(config.dtm, new BindingHandler(showAudioInDebug)));
		bindings.Add(config.dud.din(), new Binding(config.dud, new BindingHandler(showAudioDeviceDebug0)));
		bindings.Add(config.dvz.din(), new Binding(config.dvz, new BindingHandler(showJackDebug1)));
		bindings.Add(config.dzd.din(), new Binding(config.dzd, new BindingHandler(showPluginDebug2)));
		bindings.Add(config.dxp.din(), new Binding(config.dxp, new BindingHandler(showAllPluginActivityChart3)));
		bindings.Add(config.dvm.din(), new Binding(config.dvm, new BindingHandler(showIT)));
		// showHelpQuality, bound to dur above, and showHelpQuality1, bound to dxf here, are
		// distinct entries. Whether both can be added depends only on the din() values of dur and
		// dxf, not on the similar handler names.
		bindings.Add(config.dxf.din(), new Binding(config.dxf, new BindingHandler(showHelpQuality1)));
		bindings.Add(config.dtc.din(), new Binding(config.dtc, new BindingHandler(showHelpMidiVoieAllocationInfo)));
		bindings.Add(config.dys.din(), new Binding(config.dys, new BindingHandler(showSettingsSaved)));
		bindings.Add(config.dvl.din(), new Binding(config.dvl, new BindingHandler(showHelpPluginSettings)));
		bindings.Add(config.dvy.din(), new Binding(config.dvy, new BindingHandler(showHelpGui)));
		bindings.Add(config.dzh.din(), new Binding(config.dzh, new BindingHandler(showInterAppAudioDisplayList)));
		bindings.Add(config.dyh.din(), new Binding(config.dyh, new BindingHandler(showBluetoothDisplayList)));
		bindings.Add(config.dwp.din(), new Binding(config.dwp, new BindingHandler(showOpenExplainLinuxGui)));
		bindings.Add(config.dwl.din(), new Binding(config.dwl, new BindingHandler(showAllowOffsettingGui)));
		bindings.Add(config.eaq.din(), new Binding(config.eaq, new BindingHandler(showPerformanceStatusExternalMidi)));
		bindings.Add(config.dsq.din(), new Binding(config.dsq, new BindingHandler(showPluginHighQuality)));
		bindings.Add(config.dxb.din(), new Binding(config.dxb, new BindingHandler(showHelpAudioDeviceCompatibility)));
		bindings.Add(config.dtn.din(), new Binding(config.dtn, new BindingHandler(showAudioUnsupportedChannelsExplation)));
		bindings.Add(config.duc.din(), new Binding(config.duc, new BindingHandler(showAudioDeviceDebug2)));
		bindings.Add(config.dtv.din(), new Binding(config.dtv, new BindingHandler(showPluginInValue)));
		// The order of the Add calls only decides which line throws first when two ids clash. A
		// lookup by id returns the same Binding wherever its line sits in this list.
		bindings.Add(config.eaf.din(), new Binding(config.eaf, new BindingHandler(showOverloadFree)));
		bindings.Add(config.dzj.din(), new Binding(config.dzj, new BindingHandler(showMidiVoiceAllocationError)));
		bindings.Add(config.dxe.din(), new Binding(config.dxe, new BindingHandler(showJackSampleRate)));
		bindings.Add(config.dxl.din(), new Binding(config.dxl, new BindingHandler(showBatteryLow)));
		bindings.Add(config.dxc.din(), new Binding(config.dxc, new BindingHandler(showJackControlSetup)));
		bindings.Add(config.dsz.din(), new Binding(config.dsz, new BindingHandler(showNotYetImplemented)));
		bindings.Add(config.dum.din(), new Binding(config.dum, new BindingHandler(showAudioBadBuffersExplanation)));
		bindings.Add(config.dyj.din(), new Binding(config.dyj, new BindingHandler(showAudioUnavailableExplanation)));
		bindings.Add(config.dve.din(), new Binding(config.dve, new BindingHandler(showPluginIssuesNewAdded)));
		bindings.Add(config.dtz.din(), new Binding(config.dtz, new BindingHandler(showPluginInValueList)));
		bindings.Add(config.dwu.din(), new Binding(config.dwu, new BindingHandler(showPluginString)));
		bindings.Add(config.dzo.din(), new Binding(config.dzo, new BindingHandler(showLuaScriptError)));
		bindings.Add(config.dzx.din(), new Binding(config.dzx, new BindingHandler(showHelpMidiVoieAllocation)));
		bindings.Add(config.dxm.din(), new Binding(config.dxm, new BindingHandler(showHelpPlugins)));
		bindings.Add(config.dzm.din(), new Binding(config.dzm, new BindingHandler(showLowPowerModeActivated)));
		bindings.Add(config.dsr.din(), new Binding(config.dsr, new BindingHandler(showPluginHighQualityPapers)));
		// Creating the delegate here does not run showMenu. No show method is called while the map
		// is built; a handler runs only when its delegate is invoked later through the Binding.
		bindings.Add(config.dyu.din(), new Binding(config.dyu, new BindingHandler(showMenu)));
		bindings.Add(config.dze.din(), new Binding(config.dze, new BindingHandler(showHelpPluginAnotherPath)));
		bindings.Add(config.dwy.din(), new Binding(config.dwy, new BindingHandler(showPluginsMidiNote)));
		bindings.Add(config.eah.din(), new Binding(config.eah, new BindingHandler(showIAAInputPortAcceptedNowOutputPort)));
		// showJackDebug here and showJackDebug1, bound to dvz earlier, are separate entries with
		// separate keys, so each needs its own distinct din() value.
		bindings.Add(config.dyn.din(), new Binding(config.dyn, new BindingHandler(showJackDebug)));
		bindings.Add(config.dtb.din(), new Binding(config.dtb, new BindingHandler(showAudioDeviceUnsupportedChannels)));
		bindings.Add(config.dvd.din(), new Binding(config.dvd, new BindingHandler(showInterAppAudioMenu)));
		bindings.Add(config.dwv.din(), new Binding(config.dwv, new BindingHandler(showInterAppAudioDisplayListNone)));
		bindings.Add(config.dwt.din(), new Binding(config.dwt, new BindingHandler(showInterAppAudioWillButDoNotNeedMoreInput)));
		bindings.Add(config.dwn.din(), new Binding(config.dwn, new BindingHandler(showCouldNotInitJackClient)));
		bindings.Add(config.dva.din(), new Binding(config.dva, new BindingHandler(showPowerMode)));
		bindings.Add(config.dwg.din(), new Binding(config.dwg, new BindingHandler(showPlugin)));
		bindings.Add(config.dvg.din(), new Binding(config.dvg, new BindingHandler(showAudioDevices)));
		bindings.Add(config.dty.din(), new Binding(config.dty, new BindingHandler(showShowIssueWithBuilderAPIErrorExplain)));
		bindings.Add(config.dtw.din(), new Binding(config.dtw, new BindingHandler(showPluginValue)));
		bindings.Add(config.duo.din(), new Binding(config.duo, new BindingHandler(showNoAudioDevice)));
		bindings.Add(config.duj.din(), new Binding(config.duj, new BindingHandler(showAudioAllowOffset)));
		bindings.Add(config.dwf.din(), new Binding(config.dwf, new BindingHandler(showConfirmReboot)));
		bindings.Add(config.dti.din(), new Binding(config.dti, new BindingHandler(showDSPUsage)));
		bindings.Add(config.dtj.din(), new Binding(config.dtj, new BindingHandler(showActivityChart)));
		bindings.Add(config.dzf.din(), new Binding(config.dzf, new BindingHandler(showOpenExplainLinuxGui1)));
		bindings.Add(config.dwb.din(), new Binding(config.dwb, new BindingHandler(showDebugInfo)));
		bindings.Add(config.dxh.din(), new Binding(config.dxh, new BindingHandler(showJackStartupWarnings)));
		bindings.Add(config.duk.din(), new Binding(config.duk, new BindingHandler(showAudioDeviceDebug3)));
		// showAudioDeviceDebug1 is keyed by dul, next to showAudioDeviceDebug3 on duk in the line
		// above. The two neighbouring fields produce two separate keys, and each Add checks only
		// its own id.
		bindings.Add(config.dul.din(), new Binding(config.dul, new BindingHandler(showAudioDeviceDebug1)));
		bindings.Add(config.dzt.din(), new Binding(config.dzt, new BindingHandler(showPluginIssuesList)));
		bindings.Add(config.dzg.din(), new Binding(config.dzg, new BindingHandler(showInterAppAudioMoreInput)));
		bindings.Add(config.eal.din(), new Binding(config.eal, new BindingHandler(showBluetoothInDebug)));
		bindings.Add(config.dvx.din(), new Binding(config.dvx, new BindingHandler(showPluginIssuesIgnoreListing)));
		bindings.Add(config.dsw.din(), new Binding(config.dsw, new BindingHandler(showPluginStatus)));
		bindings.Add(config.dts.din(), new Binding(config.dts, new BindingHandler(showPerformanceCounters)));
		bindings.Add(config.dsy.din(), new Binding(config.dsy, new BindingHandler(showNotSupportedYet)));
		bindings.Add(config.eam.din(), new Binding(config.eam, new BindingHandler(showPerformanceBlockEntry1)));
		bindings.Add(config.dus.din(), new Binding(config.dus, new BindingHandler(showAudioConfiguration)));
		// An id whose field is not listed in this method has no entry. The dictionary indexer
		// throws KeyNotFoundException for such an id, while TryGetValue returns false and leaves
		// the Binding at its default.
		bindings.Add(config.dxj.din(), new Binding(config.dxj, new BindingHandler(showJackXrunsWamings)));
		bindings.Add(config.dzp.din(), new Binding(config.dzp, new BindingHandler(showListAll)));
		bindings.Add(config.dvb.din(), new Binding(config.dvb, new BindingHandler(showAudioDeviceReloadRestart)));
		bindings.Add(config.dzb.din(), new Binding(config.dzb, new BindingHandler(showInterAppAudioConnectionsMissingInterAppAudio)));
		bindings.Add(config.dtd.din(), new Binding(config.dtd, new BindingHandler(showAudioBadBuffersDisable)));
		bindings.Add(config.dua.din(), new Binding(config.dua, new BindingHandler(showAboutBluetoothMidi)));
		bindings.Add(config.dsp.din(), new Binding(config.dsp, new BindingHandler(showPluginHighQualityBlocksize)));
		bindings.Add(config.dvo.din(), new Binding(config.dvo, new BindingHandler(showInterAppAudioConnections1)));
		bindings.Add(config.dsk.din(), new Binding(config.dsk, new BindingHandler(showAudioDeviceHighLatencyWarning)));
		bindings.Add(config.dzn.din(), new Binding(config.dzn, new BindingHandler(showJackMappings)));
		bindings.Add(config.dut.din(), new Binding(config.dut, new BindingHandler(showAudioDeviceError)));
		bindings.Add(config.eae.din(), new Binding(config.eae, new BindingHandler(showInterAppAudioConnectionsMissingAPI)));
		bindings.Add(config.duw.din(), new Binding(config.duw, new BindingHandler(showHelpPluginListSettings)));
		bindings.Add(config.dyg.din(), new Binding(config.dyg, new BindingHandler(showAudioInUnsupportedExplanation)));
		bindings.Add(config.dth.din(), new Binding(config.dth, new BindingHandler(showAudioInSampleRateAsk)));
		bindings.Add(config.eao.din(), new Binding(config.eao, new BindingHandler(showPluginHighQualityPapersBlocksizeLatency)));
		bindings.Add(config.dtt.din(), new Binding(config.dtt, new BindingHandler(showPluginInitExceptionError)));
		bindings.Add(config.dwh.din(), new Binding(config.dwh, new BindingHandler(showPowerModeLowLatencySwitch)));
		bindings.Add(config.eac.din(), new Binding(config.eac, new BindingHandler(showDebugTuningInfo)));
		bindings.Add(config.dwz.din(), new Binding(config.dwz, new BindingHandler(showPluginHighQualityOversampling)));
		// showAudioBadBuffersDisable1 on dte and showAudioBadBuffersDisable on dtd, added earlier,
		// are independent entries. Removing either line leaves the other binding in place and only
		// shrinks the map by one.
		bindings.Add(config.dte.din(), new Binding(config.dte, new BindingHandler(showAudioBadBuffersDisable1)));
		bindings.Add(config.dwr.din(), new Binding(config.dwr, new BindingHandler(showMore)));
		bindings.Add(config.dyk.din(), new Binding(config.dyk, new BindingHandler(showAudioInLatencySetting)));
		bindings.Add(config.dwa.din(), new Binding(config.dwa, new BindingHandler(showBluetoothOutDebug)));
		bindings.Add(config.dzl.din(), new Binding(config.dzl, new BindingHandler(showLowPowerModeActivatedIAA)));
		bindings.Add(config.eag.din(), new Binding(config.eag, new BindingHandler(showInitQueuingPortReturnedErrors)));
		bindings.Add(config.dxi.din(), new Binding(config.dxi, new BindingHandler(showJackLatencyWarnings)));
		bindings.Add(config.dvr.din(), new Binding(config.dvr, new BindingHandler(showInterAppAudioChanges)));
		bindings.Add(config.duf.din(), new Binding(config.duf, new BindingHandler(showAudioDeviceDebug5)));
		bindings.Add(config.dtl.din(), new Binding(config.dtl, new BindingHandler(showAudioInError)));
		bindings.Add(config.dub.din(), new Binding(config.dub, new BindingHandler(showAboutBluetooth)));
		bindings.Add(config.dso.din(), new Binding(config.dso, new BindingHandler(showHelpLinuxMemory)));
		bindings.Add(config.dyp.din(), new Binding(config.dyp, new BindingHandler(showPluginDebug1)));
		bindings.Add(config.dww.din(), new Binding(config.dww, new BindingHandler(showPluginString1)));
		bindings.Add(config.dvc.din(), new Binding(config.dvc, new BindingHandler(showPluginAllList)));
		bindings.Add(config.ean.din(), new Binding(config.ean, new BindingHandler(showPluginNotFound)));
		bindings.Add(config.dyz.din(), new Binding(config.dyz, new BindingHandler(showRestartNeeded)));
		bindings.Add(config.dto.din(), new Binding(config.dto, new BindingHandler(showAudioDeviceDebug)));
		bindings.Add(config.dtx.din(), new Binding(config.dtx, new BindingHandler(showPluginInitExceptionHandled)));
		bindings.Add(config.dxx.din(), new Binding(config.dxx, new BindingHandler(showJackMinimumWarnings)));
		bindings.Add(config.dtk.din(), new Binding(config.dtk, new BindingHandler(showAudioUnsupportedChannels)));
		bindings.Add(config.dup.din(), new Binding(config.dup, new BindingHandler(showNoMoreAudioDevice)));
		bindings.Add(config.dvt.din(), new Binding(config.dvt, new BindingHandler(showPluginIssuesOverride)));
		bindings.Add(config.dzi.din(), new Binding(config.dzi, new BindingHandler(showPluginAllList1)));
		bindings.Add(config.dzq.din(), new Binding(config.dzq, new BindingHandler(showNotListAll)));
		bindings.Add(config.dtq.din(), new Binding(config.dtq, new BindingHandler(showDSPUsage3)));
		// This entry, keyed by eaa, and the showInterAppAudioConnectionsDebugListOnlyOutput entry,
		// keyed by eap further down, are kept apart only by their fields' ids. If those ids were
		// equal, the later Add would throw.
		bindings.Add(config.eaa.din(), new Binding(config.eaa, new BindingHandler(showInterAppAudioConnectionsDebugListNoOutput)));
		bindings.Add(config.dwd.din(), new Binding(config.dwd, new BindingHandler(showPerformanceBlockHeader)));
		bindings.Add(config.dwx.din(), new Binding(config.dwx, new BindingHandler(showPluginHighQualityX)));
		bindings.Add(config.dsn.din(), new Binding(config.dsn, new BindingHandler(showChooseAudioInputDevice)));
		bindings.Add(config.dwc.din(), new Binding(config.dwc, new BindingHandler(showHelpAPIVersion)));
		bindings.Add(config.dtf.din(), new Binding(config.dtf, new BindingHandler(showBluetoothInDisplayList)));
		bindings.Add(config.dyr.din(), new Binding(config.dyr, new BindingHandler(showNoAudioDevicesFound)));
		bindings.Add(config.dxk.din(), new Binding(config.dxk, new BindingHandler(showBatteryPersentage)));
		bindings.Add(config.dst.din(), new Binding(config.dst, new BindingHandler(showBlocksizesUsage)));
		bindings.Add(config.dxy.din(), new Binding(config.dxy, new BindingHandler(showBlocksizesPapersUsage)));
		bindings.Add(config.dxu.din(), new Binding(config.dxu, new BindingHandler(showHelpTunningMenu)));
		bindings.Add(config.eai.din(), new Binding(config.eai, new BindingHandler(showAudioUnsupportedChannelsMoreOutput)));
		bindings.Add(config.dyf.din(), new Binding(config.dyf, new BindingHandler(showAudioInUnsupportedChannelsExplanation)));
		bindings.Add(config.dtr.din(), new Binding(config.dtr, new BindingHandler(showDSPUsage1)));
		bindings.Add(config.dzk.din(), new Binding(config.dzk, new BindingHandler(showMidiVoiceAllocation)));
		bindings.Add(config.dvk.din(), new Binding(config.dvk, new BindingHandler(showInterAppAudioDebugList)));
		bindings.Add(config.dyt.din(), new Binding(config.dyt, new BindingHandler(showRestartIssue)));
		bindings.Add(config.eab.din(), new Binding(config.eab, new BindingHandler(showPluginLoadError)));
		bindings.Add(config.duh.din(), new Binding(config.duh, new BindingHandler(showPluginIssuesMute)));
		bindings.Add(config.dvn.din(), new Binding(config.dvn, new BindingHandler(showInterAppAudioDeviceChannelNotMatch)));
		bindings.Add(config.dyl.din(), new Binding(config.dyl, new BindingHandler(showAudioInVersion)));
		bindings.Add(config.dvq.din(), new Binding(config.dvq, new BindingHandler(showIAAInputPortDenied)));
		bindings.Add(config.dzy.din(), new Binding(config.dzy, new BindingHandler(showMidiNoteOn)));
		// showDefaultBufferSize here and showGeneralBufferSize a few lines below are bound to dvw
		// and dxv respectively. Adding a new buffer-size handler means adding one more line with
		// its own field, and that field's din() value must not match any id already added.
		bindings.Add(config.dvw.din(), new Binding(config.dvw, new BindingHandler(showDefaultBufferSize)));
		bindings.Add(config.eap.din(), new Binding(config.eap, new BindingHandler(showInterAppAudioConnectionsDebugListOnlyOutput)));
		bindings.Add(config.dyc.din(), new Binding(config.dyc, new BindingHandler(showJackExplanationPleaseFixMessage)));
		bindings.Add(config.dvj.din(), new Binding(config.dvj, new BindingHandler(showHelpPower)));
		bindings.Add(config.dyv.din(), new Binding(config.dyv, new BindingHandler(showRestart)));
		bindings.Add(config.dzs.din(), new Binding(config.dzs, new BindingHandler(showPlusenginePlugin)));
		bindings.Add(config.dxv.din(), new Binding(config.dxv, new BindingHandler(showGeneralBufferSize)));
		bindings.Add(config.eak.din(), new Binding(config.eak, new BindingHandler(showInterAppAudioOutputExplanation)));
		bindings.Add(config.dxo.din(), new Binding(config.dxo, new BindingHandler(showAllPluginActivityChart1)));
		bindings.Add(config.dss.din(), new Binding(config.dss, new BindingHandler(showBlocksizeMax)));
		bindings.Add(config.dzc.din(), new Binding(config.dzc, new BindingHandler(showOverloadMayAppear)));
		bindings.Add(config.dyb.din(), new Binding(config.dyb, new BindingHandler(showOptionsMislabeled)));
		bindings.Add(config.dsv.din(), new Binding(config.dsv, new BindingHandler(showClocksource)));
		bindings.Add(config.ead.din(), new Binding(config.ead, new BindingHandler(showBluetoothInAudioMidi)));
		bindings.Add(config.dvu.din(), new Binding(config.dvu, new BindingHandler(showEditMenuPluginsFull)));
		bindings.Add(config.dwk.din(), new Binding(config.dwk, new BindingHandler(showHelpLowLatencyMode)));
		// As with every line, the whole map is rebuilt from config on each call. A change to this
		// field in the ConfigSet only affects maps built after the change, not a dictionary
		// returned earlier.
		bindings.Add(config.dxr.din(), new Binding(config.dxr, new BindingHandler(showOverloadMayAppearBlockSize128)));
		bindings.Add(config.dyq.din(), new Binding(config.dyq, new BindingHandler(showPluginsList)));
		bindings.Add(config.duv.din(), new Binding(config.duv, new BindingHandler(showHelpPluginGui)));
		bindings.Add(config.duy.din(), new Binding(config.duy, new BindingHandler(showJackDSPUsage)));
		bindings.Add(config.dvp.din(), new Binding(config.dvp, new BindingHandler(showOpenExplainExlusive)));
		bindings.Add(config.dxn.din(), new Binding(config.dxn, new BindingHandler(showMemoryAllocationFailure)));
		bindings.Add(config.dxt.din(), new Binding(config.dxt, new BindingHandler(showYouvStart)));
		bindings.Add(config.dym.din(), new Binding(config.dym, new BindingHandler(showJackRestart)));
		bindings.Add(config.dwo.din(), new Binding(config.dwo, new BindingHandler(showBluetoothOutDisplayList)));
		// Final entry. The map now holds 205 bindings, 51 below the initial capacity of 256.
		bindings.Add(config.dwe.din(), new Binding(config.dwe, new BindingHandler(showPluginBlocksizeLatency)));
		// The dictionary is returned as is, neither copied nor wrapped, so the caller can still
		// add or remove entries. Those edits are seen only through the returned reference, because
		// this method keeps none.
		return bindings;
	}
}
