/*
 * Turns off groups of program commands according to feature flags. ConfigureCommandAuth calls
 * DisableCommands once per feature with that feature's command ids, and calls DisableContext once
 * to disable a whole context under the Bindings flag. Each helper asks
 * AppEnvironment.IsFormatEnabled whether its feature is on. Only when it is not does the helper
 * pass the string that StringDecoder returns for each id to CommandAuth. Nothing is re-enabled
 * here, so the result depends on the flag state at the moment ConfigureCommandAuth runs.
 */
using Topten.GuiKit;

public static class CommandAuthSetup
{
	public static void ConfigureCommandAuth()
	{
		DisableCommands(FeatureFlag.Basic,
			1410041178, 1410041215, 1410041242, 1410041279, 1410041306, 1410041336, 1410040862,
			1410040880, 1410040905, 1410040930, 1410040953, 1410040980, 1410041001, 1410041031,
			1410041058, 1410041079, 1410041608, 1410041637, 1410041664, 1410041697, 1410041731,
			1410041757, 1410041795, 1410041819, 1410041836, 1410041349, 1410041378, 1410041401);

		DisableCommands(FeatureFlag.Backups, 1410041424);

		DisableCommands(FeatureFlag.MediaPlayers,
			1410041453, 1410041472, 1410041488, 1410041517, 1410041541, 1410041556, 1410041577,
			1410041598, 1410054412, 1410054433, 1410054453, 1410054479, 1410054501, 1410054524,
			1410054549, 1410054581, 1410054614, 1410054647, 1410054164, 1410054200, 1410054240,
			1410054278, 1410054312, 1410054349, 1410054387, 1410054922, 1410054946, 1410054970,
			1410054998, 1410055025, 1410055056, 1410055085, 1410055118, 1410055146, 1410054663,
			1410054677, 1410054706, 1410054733);

		DisableCommands(FeatureFlag.Racks,
			1410054766, 1410054799, 1410054820, 1410054846, 1410054869, 1410054898, 1410055438);

		DisableCommands(FeatureFlag.Sequencing,
			1410055464, 1410055499, 1410055522, 1410055555, 1410055574, 1410055597, 1410055626,
			1410055644, 1410055674, 1410055181, 1410055204);

		DisableCommands(FeatureFlag.Bindings,
			1410059919, 1410055233, 1410055253, 1410055277, 1410055307, 1410055343);

		DisableCommands(FeatureFlag.SetLists,
			1410055366, 1410055386, 1410055405, 1410055947, 1410055968);

		DisableCommands(FeatureFlag.Recording, 1410059813, 1410059863);
		DisableCommands(FeatureFlag.Scripting, 1410060213, 1410060263);
		DisableCommands(FeatureFlag.Triggers, 1410056014, 1410056037);
		DisableCommands(FeatureFlag.Metronome, 1410056067);
		DisableCommands(FeatureFlag.Loopback, 1410056088);
		DisableCommands(FeatureFlag.Transport, 1410056112);

		// Bindings is checked twice: its commands are disabled above, and under the same flag a
		// whole context is disabled here.
		DisableContext(FeatureFlag.Bindings, 1410056137);

		DisableCommands(FeatureFlag.States,
			1410056154, 1410056179, 1410055690, 1410055713, 1410055743);

		DisableCommands(FeatureFlag.ShowNotes,
			1410055765, 1410055792, 1410055826, 1410055858, 1410055885);
	}

	static void DisableCommands(FeatureFlag feature, params int[] commandIds)
	{
		// An enabled feature leaves every listed command untouched, and an empty id list does
		// nothing either way.
		if (AppEnvironment.IsFormatEnabled(feature))
			return;

		foreach (var id in commandIds)
		{
			CommandAuth.DisableCommand(StringDecoder.GetString(id));
		}
	}

	static void DisableContext(FeatureFlag feature, int contextId)
	{
		// The test is the inverse of DisableCommands, but the effect matches: the context is
		// disabled only when the feature is off.
		if (!AppEnvironment.IsFormatEnabled(feature))
		{
			CommandAuth.DisableContext(StringDecoder.GetString(contextId));
		}
	}
}
