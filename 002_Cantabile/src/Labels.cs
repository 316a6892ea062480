/*
 * Holds a static table that maps eleven key strings to their translated display texts.
 */
using System.Collections.Generic;
using System.Text;
using Topten.RichTextKit;
using Topten.GuiKit;
using Topten.JsonKit;
using Microsoft.Win32;
using Topten.GuiKit.Primitives;
using System.Security.Cryptography;

public static partial class Labels
{
	/// <summary>
	/// The table is filled once, when the class is first initialized, so each Localizer.Translate
	/// call runs only then. Later language changes don't reach these values. The collection
	/// initializer adds entries one by one, so a duplicate key would throw during initialization.
	/// </summary>
	public static Dictionary<string, string> Labels2 = new Dictionary<string, string>()
	{
		{StringDecoder.GetString(1410041472), Localizer.Translate(StringDecoder.GetString(1409992953), null) },
		{StringDecoder.GetString(1410041488), Localizer.Translate(StringDecoder.GetString(1409922635), null) },
		{StringDecoder.GetString(1410041517), Localizer.Translate(StringDecoder.GetString(1409916096), null) },
		{StringDecoder.GetString(1410041541), Localizer.Translate(StringDecoder.GetString(1409922652), null) },
		{StringDecoder.GetString(1410041556), Localizer.Translate(StringDecoder.GetString(1409922683), null) },
		{StringDecoder.GetString(1410041577), Localizer.Translate(StringDecoder.GetString(1409922696), null) },
		{StringDecoder.GetString(1410041598), Localizer.Translate(StringDecoder.GetString(1409922725), null) },
		{StringDecoder.GetString(1410054412), Localizer.Translate(StringDecoder.GetString(1409922755), null) },
		{StringDecoder.GetString(1410054433), Localizer.Translate(StringDecoder.GetString(1409922787), null) },
		{StringDecoder.GetString(1410054453), Localizer.Translate(StringDecoder.GetString(1409922805), null) },
		{StringDecoder.GetString(1410054479), Localizer.Translate(StringDecoder.GetString(1409919245), null) },
	};
}
