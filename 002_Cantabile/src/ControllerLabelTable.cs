/*
 * Maps fifteen keys to localized display labels; each key and each label source comes from
 * StringDecoder.GetString with a numeric id, and each label is passed through Localizer.Translate
 * with a null second argument.
 */
using System.Collections.Generic;

public static class ControllerLabelTable
{
    /// <summary>
    /// The static initializer fills this table once, when the class is first used, so the labels
    /// reflect the Localizer state at that moment and are not refreshed later. The collection
    /// initializer calls Add, so two ids that decode to the same key would throw and the type would
    /// fail to initialize.
    /// </summary>
    public static Dictionary<string, string> DisplayNames = new()
    {
        { StringDecoder.GetString(1410002543), Localizer.Translate(StringDecoder.GetString(1409904294), null) },
        { StringDecoder.GetString(1409975283), Localizer.Translate(StringDecoder.GetString(1409904304), null) },
        { StringDecoder.GetString(1409975557), Localizer.Translate(StringDecoder.GetString(1409904328), null) },
        { StringDecoder.GetString(1409975622), Localizer.Translate(StringDecoder.GetString(1409904357), null) },
        { StringDecoder.GetString(1409974817), Localizer.Translate(StringDecoder.GetString(1409986842), null) },
        { StringDecoder.GetString(1409988139), Localizer.Translate(StringDecoder.GetString(1409900803), null) },
        { StringDecoder.GetString(1410000066), Localizer.Translate(StringDecoder.GetString(1409900822), null) },
        { StringDecoder.GetString(1410041424), Localizer.Translate(StringDecoder.GetString(1409900847), null) },
        { StringDecoder.GetString(1409975678), Localizer.Translate(StringDecoder.GetString(1409900864), null) },
        { StringDecoder.GetString(1410041001), Localizer.Translate(StringDecoder.GetString(1409900893), null) },
        { StringDecoder.GetString(1410041031), Localizer.Translate(StringDecoder.GetString(1409900919), null) },
        { StringDecoder.GetString(1409919708), Localizer.Translate(StringDecoder.GetString(1409900942), null) },
        { StringDecoder.GetString(1409974863), Localizer.Translate(StringDecoder.GetString(1409900971), null) },
        { StringDecoder.GetString(1409974912), Localizer.Translate(StringDecoder.GetString(1409900987), null) },
        { StringDecoder.GetString(1409964147), Localizer.Translate(StringDecoder.GetString(1409901018), null) }
    };
}
