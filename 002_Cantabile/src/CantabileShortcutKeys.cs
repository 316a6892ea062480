/*
 * Fills a GuiKit shortcut-key collection with one of two fixed key lists, chosen by the
 * ShortcutKeyScheme passed to the constructor. Each list is an array of ShortcutKey objects built
 * from pairs of strings returned by StringDecoder.GetString. The array is sorted by each key's id
 * and handed to the inherited AddRange in one call. The scheme is kept in a readonly field so
 * callers can ask which scheme was requested, and nothing reloads the keys after construction. The
 * two lists share their first seven entries and reuse many of the same strings, so a change to a
 * shared pair usually has to be made in both methods.
 */
using System.Linq;
using Cantabile;
using Topten.GuiKit;

/// <summary>
/// Sealed, so the only way to get a different key set is to pass a different scheme value; the
/// collection storage and AddRange come from the GuiKit base class.
/// </summary>
public sealed class CantabileShortcutKeys : Topten.GuiKit.ShortcutKeys
{
    /// <summary>
    /// Set once in the constructor and readonly, so an instance never changes scheme; switching
    /// bindings means building a new CantabileShortcutKeys and using it in place of the old one.
    /// </summary>
    private readonly ShortcutKeyScheme _scheme;

    /// <summary>
    /// The base class's parameterless constructor runs before this body, so _scheme still holds the
    /// enum default while it runs. All keys are created here and nowhere else in the class, because
    /// both Add methods are private and only this switch calls them. Each construction runs
    /// GetString for every string in the chosen list: 116 pairs, or 232 calls, for Classic, and 129
    /// pairs, or 258 calls, for any other value.
    /// </summary>
    public CantabileShortcutKeys(ShortcutKeyScheme scheme)
    {
        // Stored exactly as passed and separately from the switch, so the field records the
        // requested value even when that value falls to the default branch.
        _scheme = scheme;

        // Only Classic selects the first set. Every other value, including any scheme
        // added to the enum later, falls through to the Reaper set, so a new scheme needs its own
        // case here or it silently gets the Reaper bindings.
        switch (scheme)
        {
            // Matches the enum member by value, so an integer cast to ShortcutKeyScheme that names
            // no member skips this case as well.
            case ShortcutKeyScheme.Classic:
                // Classic is the value that loads the 116-entry list in AddCantabileShortcuts; the
                // method name differs from the enum member, so trace the lists from this call site
                // rather than by matching names.
                AddCantabileShortcuts();
                break;

            default:
                // Loads the 129-entry list, 13 entries more than Classic, so the collection is
                // larger for every non-Classic scheme and holds entries whose second strings never
                // occur in the Classic list.
                AddReaperShortcuts();
                break;
        }
    }

    /// <summary>
    /// Reports the requested scheme, not which list was loaded. An instance built with any value
    /// other than Classic returns that value while holding the Reaper list, so comparing the result
    /// with Classic is the only way to tell which of the two lists is present.
    /// </summary>
    public ShortcutKeyScheme GetScheme()
    {
        return _scheme;
    }

    /// <summary>
    /// Builds the 116 keys for the Classic scheme, each from two decoded strings whose roles
    /// ShortcutKey defines. Neither argument is unique here. GetString(1410011436) and
    /// GetString(1410028571) each start two entries that have different second strings.
    /// GetString(1410057984) and GetString(1409994489) each end two entries that have different
    /// first strings. Any entry added or removed therefore has to be matched on both arguments.
    /// </summary>
    void AddCantabileShortcuts()
    {
        // The array is only input to OrderBy(x => x.id), so where an entry is written does not
        // decide its place in the collection. OrderBy is a stable sort, so entries with equal ids
        // keep their written order. For example, two entries that both had id 5 would stay in the
        // order listed. That tie is the only case where moving a line changes the result. ToList
        // materializes the sorted sequence, so every GetString call and the sort are finished
        // before AddRange receives the list.
        AddRange(
        new ShortcutKey[]
        {
            new ShortcutKey(StringDecoder.GetString(1410011436), StringDecoder.GetString(1409992349)),
            new ShortcutKey(StringDecoder.GetString(1410011436), StringDecoder.GetString(1409982490)),
            new ShortcutKey(StringDecoder.GetString(1409982518), StringDecoder.GetString(1409982526)),
            new ShortcutKey(StringDecoder.GetString(1409982552), StringDecoder.GetString(1409982560)),
            new ShortcutKey(StringDecoder.GetString(1409982597), StringDecoder.GetString(1409991817)),
            new ShortcutKey(StringDecoder.GetString(1409982605), StringDecoder.GetString(1410041401)),
            new ShortcutKey(StringDecoder.GetString(1409982613), StringDecoder.GetString(1410041378)),
            new ShortcutKey(StringDecoder.GetString(1409964615), StringDecoder.GetString(1410055056)),
            new ShortcutKey(StringDecoder.GetString(1410028571), StringDecoder.GetString(1410054799)),
            new ShortcutKey(StringDecoder.GetString(1410028571), StringDecoder.GetString(1409982621)),
            new ShortcutKey(StringDecoder.GetString(1409964623), StringDecoder.GetString(1410041836)),
            new ShortcutKey(StringDecoder.GetString(1409964631), StringDecoder.GetString(1410054946)),
            new ShortcutKey(StringDecoder.GetString(1409964639), StringDecoder.GetString(1410050272)),
            new ShortcutKey(StringDecoder.GetString(1410052408), StringDecoder.GetString(1409982657)),
            new ShortcutKey(StringDecoder.GetString(1409982695), StringDecoder.GetString(1409974817)),
            new ShortcutKey(StringDecoder.GetString(1409982702), StringDecoder.GetString(1409974863)),
            new ShortcutKey(StringDecoder.GetString(1409982719), StringDecoder.GetString(1410057984)),
            new ShortcutKey(StringDecoder.GetString(1409983238), StringDecoder.GetString(1410055644)),
            new ShortcutKey(StringDecoder.GetString(1409983245), StringDecoder.GetString(1410000066)),
            new ShortcutKey(StringDecoder.GetString(1410044919), StringDecoder.GetString(1410057402)),
            new ShortcutKey(StringDecoder.GetString(1409983259), StringDecoder.GetString(1410053357)),
            new ShortcutKey(StringDecoder.GetString(1409983271), StringDecoder.GetString(1409991294)),
            new ShortcutKey(StringDecoder.GetString(1409983279), StringDecoder.GetString(1409991353)),
            new ShortcutKey(StringDecoder.GetString(1409983287), StringDecoder.GetString(1409992167)),
            new ShortcutKey(StringDecoder.GetString(1410069562), StringDecoder.GetString(1409991717)),
            new ShortcutKey(StringDecoder.GetString(1410052225), StringDecoder.GetString(1410055555)),
            new ShortcutKey(StringDecoder.GetString(1409983295), StringDecoder.GetString(1409983301)),
            new ShortcutKey(StringDecoder.GetString(1409983346), StringDecoder.GetString(1410057984)),
            new ShortcutKey(StringDecoder.GetString(1409964647), StringDecoder.GetString(1410055366)),
            new ShortcutKey(StringDecoder.GetString(1409964656), StringDecoder.GetString(1410057368)),
            new ShortcutKey(StringDecoder.GetString(1409964673), StringDecoder.GetString(1410057439)),
            new ShortcutKey(StringDecoder.GetString(1409964690), StringDecoder.GetString(1410055233)),
            new ShortcutKey(StringDecoder.GetString(1409964707), StringDecoder.GetString(1409992243)),
            new ShortcutKey(StringDecoder.GetString(1409964716), StringDecoder.GetString(1410041637)),
            new ShortcutKey(StringDecoder.GetString(1409964733), StringDecoder.GetString(1409977069)),
            new ShortcutKey(StringDecoder.GetString(1409964750), StringDecoder.GetString(1410041058)),
            new ShortcutKey(StringDecoder.GetString(1409964767), StringDecoder.GetString(1409977011)),
            new ShortcutKey(StringDecoder.GetString(1409964776), StringDecoder.GetString(1410003003)),
            new ShortcutKey(StringDecoder.GetString(1409964793), StringDecoder.GetString(1410003033)),
            new ShortcutKey(StringDecoder.GetString(1409965322), StringDecoder.GetString(1410055204)),
            new ShortcutKey(StringDecoder.GetString(1409965339), StringDecoder.GetString(1410003659)),
            new ShortcutKey(StringDecoder.GetString(1409965348), StringDecoder.GetString(1410054820)),
            new ShortcutKey(StringDecoder.GetString(1409965365), StringDecoder.GetString(1410003179)),
            new ShortcutKey(StringDecoder.GetString(1409965382), StringDecoder.GetString(1410054663)),
            new ShortcutKey(StringDecoder.GetString(1409965399), StringDecoder.GetString(1410041556)),
            new ShortcutKey(StringDecoder.GetString(1409965408), StringDecoder.GetString(1410059400)),
            new ShortcutKey(StringDecoder.GetString(1409965425), StringDecoder.GetString(1409978363)),
            new ShortcutKey(StringDecoder.GetString(1409965442), StringDecoder.GetString(1410057347)),
            new ShortcutKey(StringDecoder.GetString(1409965459), StringDecoder.GetString(1409994489)),
            new ShortcutKey(StringDecoder.GetString(1409965468), StringDecoder.GetString(1409994460)),
            new ShortcutKey(StringDecoder.GetString(1409965485), StringDecoder.GetString(1410053921)),
            new ShortcutKey(StringDecoder.GetString(1409965506), StringDecoder.GetString(1409991045)),
            new ShortcutKey(StringDecoder.GetString(1409965522), StringDecoder.GetString(1409991067)),
            new ShortcutKey(StringDecoder.GetString(1409965536), StringDecoder.GetString(1409984409)),
            new ShortcutKey(StringDecoder.GetString(1409965558), StringDecoder.GetString(1409984437)),
            new ShortcutKey(StringDecoder.GetString(1409965067), StringDecoder.GetString(1410055253)),
            new ShortcutKey(StringDecoder.GetString(1409965086), StringDecoder.GetString(1409984487)),
            new ShortcutKey(StringDecoder.GetString(1409965105), StringDecoder.GetString(1409987180)),
            new ShortcutKey(StringDecoder.GetString(1409965124), StringDecoder.GetString(1410002543)),
            new ShortcutKey(StringDecoder.GetString(1409965151), StringDecoder.GetString(1409964584)),
            new ShortcutKey(StringDecoder.GetString(1409965170), StringDecoder.GetString(1410055307)),
            new ShortcutKey(StringDecoder.GetString(1409965189), StringDecoder.GetString(1410060177)),
            new ShortcutKey(StringDecoder.GetString(1409965208), StringDecoder.GetString(1409990678)),
            new ShortcutKey(StringDecoder.GetString(1409965235), StringDecoder.GetString(1410040980)),
            new ShortcutKey(StringDecoder.GetString(1409965254), StringDecoder.GetString(1410041472)),
            new ShortcutKey(StringDecoder.GetString(1409965273), StringDecoder.GetString(1409987212)),
            new ShortcutKey(StringDecoder.GetString(1409965292), StringDecoder.GetString(1409994489)),
            new ShortcutKey(StringDecoder.GetString(1409965831), StringDecoder.GetString(1409984173)),
            new ShortcutKey(StringDecoder.GetString(1409965855), StringDecoder.GetString(1409984223)),
            new ShortcutKey(StringDecoder.GetString(1409965878), StringDecoder.GetString(1410003883)),
            new ShortcutKey(StringDecoder.GetString(1409965899), StringDecoder.GetString(1410055765)),
            new ShortcutKey(StringDecoder.GetString(1409965912), StringDecoder.GetString(1409977515)),
            new ShortcutKey(StringDecoder.GetString(1409965942), StringDecoder.GetString(1409977542)),
            new ShortcutKey(StringDecoder.GetString(1409965970), StringDecoder.GetString(1409977479)),
            new ShortcutKey(StringDecoder.GetString(1409964369), StringDecoder.GetString(1409977191)),
            new ShortcutKey(StringDecoder.GetString(1409964385), StringDecoder.GetString(1409991528)),
            new ShortcutKey(StringDecoder.GetString(1409964403), StringDecoder.GetString(1409991476)),
            new ShortcutKey(StringDecoder.GetString(1409965987), StringDecoder.GetString(1410054970)),
            new ShortcutKey(StringDecoder.GetString(1409965997), StringDecoder.GetString(1410041349)),
            new ShortcutKey(StringDecoder.GetString(1409966015), StringDecoder.GetString(1410055085)),
            new ShortcutKey(StringDecoder.GetString(1409966025), StringDecoder.GetString(1410050829)),
            new ShortcutKey(StringDecoder.GetString(1409964413), StringDecoder.GetString(1409991981)),
            new ShortcutKey(StringDecoder.GetString(1409964431), StringDecoder.GetString(1409992037)),
            new ShortcutKey(StringDecoder.GetString(1409964439), StringDecoder.GetString(1409992103)),
            new ShortcutKey(StringDecoder.GetString(1410069650), StringDecoder.GetString(1409977898)),
            new ShortcutKey(StringDecoder.GetString(1409964447), StringDecoder.GetString(1409990934)),
            new ShortcutKey(StringDecoder.GetString(1409964460), StringDecoder.GetString(1409992201)),
            new ShortcutKey(StringDecoder.GetString(1409964475), StringDecoder.GetString(1409977956)),
            new ShortcutKey(StringDecoder.GetString(1409964482), StringDecoder.GetString(1409978013)),
            new ShortcutKey(StringDecoder.GetString(1409964499), StringDecoder.GetString(1409964506)),
            new ShortcutKey(StringDecoder.GetString(1409964534), StringDecoder.GetString(1409964033)),
            new ShortcutKey(StringDecoder.GetString(1409964063), StringDecoder.GetString(1410005329)),
            new ShortcutKey(StringDecoder.GetString(1409964072), StringDecoder.GetString(1410005268)),
            new ShortcutKey(StringDecoder.GetString(1409964088), StringDecoder.GetString(1409964100)),
            new ShortcutKey(StringDecoder.GetString(1409966043), StringDecoder.GetString(1409964147)),
            new ShortcutKey(StringDecoder.GetString(1409964171), StringDecoder.GetString(1409964179)),
            new ShortcutKey(StringDecoder.GetString(1409966061), StringDecoder.GetString(1409983426)),
            new ShortcutKey(StringDecoder.GetString(1409966079), StringDecoder.GetString(1409983471)),
            new ShortcutKey(StringDecoder.GetString(1409965577), StringDecoder.GetString(1409982996)),
            new ShortcutKey(StringDecoder.GetString(1409965595), StringDecoder.GetString(1409983041)),
            new ShortcutKey(StringDecoder.GetString(1409965605), StringDecoder.GetString(1409983086)),
            new ShortcutKey(StringDecoder.GetString(1409965623), StringDecoder.GetString(1409983131)),
            new ShortcutKey(StringDecoder.GetString(1409965633), StringDecoder.GetString(1409983168)),
            new ShortcutKey(StringDecoder.GetString(1409965651), StringDecoder.GetString(1409983213)),
            new ShortcutKey(StringDecoder.GetString(1409965661), StringDecoder.GetString(1409983770)),
            new ShortcutKey(StringDecoder.GetString(1409965679), StringDecoder.GetString(1409983815)),
            new ShortcutKey(StringDecoder.GetString(1409965688), StringDecoder.GetString(1409983859)),
            new ShortcutKey(StringDecoder.GetString(1409965710), StringDecoder.GetString(1409983896)),
            new ShortcutKey(StringDecoder.GetString(1409965724), StringDecoder.GetString(1409983941)),
            new ShortcutKey(StringDecoder.GetString(1409965746), StringDecoder.GetString(1409983986)),
            new ShortcutKey(StringDecoder.GetString(1409965760), StringDecoder.GetString(1409983519)),
            new ShortcutKey(StringDecoder.GetString(1409965782), StringDecoder.GetString(1409983556)),
            new ShortcutKey(StringDecoder.GetString(1409965796), StringDecoder.GetString(1409983601)),
            new ShortcutKey(StringDecoder.GetString(1409965818), StringDecoder.GetString(1409983646)),
            new ShortcutKey(StringDecoder.GetString(1409962248), StringDecoder.GetString(1409983691)),
            new ShortcutKey(StringDecoder.GetString(1409962270), StringDecoder.GetString(1409983728)),
        }
        .OrderBy(x => x.id)
        .ToList());
    }
    
    /// <summary>
    /// Builds the 129 keys used for every scheme except Classic. The first seven entries match the
    /// Classic list pair for pair, and many later pairs match too. Other second strings sit beside
    /// a different first string: GetString(1409992243) follows GetString(1409964707) in Classic but
    /// GetString(1409983391) here. Twelve second strings occur here and never in the Classic list,
    /// among them GetString(1410055118) and GetString(1410056014). One of them,
    /// GetString(1410041795), is used twice, so 13 entries have a second string with no Classic
    /// counterpart.
    /// </summary>
    void AddReaperShortcuts()
    { 
        // The same OrderBy and ToList steps as in the Classic list sort this array by id, so the
        // entries written last, such as those starting with GetString(1409964554) and
        // GetString(1409964569), can land anywhere in the collection. Second strings repeat here
        // as well: GetString(1410041795), GetString(1409994489) and GetString(1410057984) each
        // appear on two entries, so match both arguments when changing an entry.
        AddRange(
        new ShortcutKey[]
        {
            new ShortcutKey(StringDecoder.GetString(1410011436), StringDecoder.GetString(1409992349)),
            new ShortcutKey(StringDecoder.GetString(1410011436), StringDecoder.GetString(1409982490)),
            new ShortcutKey(StringDecoder.GetString(1409982518), StringDecoder.GetString(1409982526)),
            new ShortcutKey(StringDecoder.GetString(1409982552), StringDecoder.GetString(1409982560)),
            new ShortcutKey(StringDecoder.GetString(1409982597), StringDecoder.GetString(1409991817)),
            new ShortcutKey(StringDecoder.GetString(1409982605), StringDecoder.GetString(1410041401)),
            new ShortcutKey(StringDecoder.GetString(1409982613), StringDecoder.GetString(1410041378)),
            new ShortcutKey(StringDecoder.GetString(1410028571), StringDecoder.GetString(1410054799)),
            new ShortcutKey(StringDecoder.GetString(1410028571), StringDecoder.GetString(1409982621)),
            new ShortcutKey(StringDecoder.GetString(1410052408), StringDecoder.GetString(1409982657)),
            new ShortcutKey(StringDecoder.GetString(1409982695), StringDecoder.GetString(1409974817)),
            new ShortcutKey(StringDecoder.GetString(1409982702), StringDecoder.GetString(1409974863)),
            new ShortcutKey(StringDecoder.GetString(1409982719), StringDecoder.GetString(1410057984)),
            new ShortcutKey(StringDecoder.GetString(1409983238), StringDecoder.GetString(1410055644)),
            new ShortcutKey(StringDecoder.GetString(1409983245), StringDecoder.GetString(1410000066)),
            new ShortcutKey(StringDecoder.GetString(1410044919), StringDecoder.GetString(1410057402)),
            new ShortcutKey(StringDecoder.GetString(1409983259), StringDecoder.GetString(1410053357)),
            new ShortcutKey(StringDecoder.GetString(1409983271), StringDecoder.GetString(1409991294)),
            new ShortcutKey(StringDecoder.GetString(1409983279), StringDecoder.GetString(1409991353)),
            new ShortcutKey(StringDecoder.GetString(1409983287), StringDecoder.GetString(1409992167)),
            new ShortcutKey(StringDecoder.GetString(1410069562), StringDecoder.GetString(1409991717)),
            new ShortcutKey(StringDecoder.GetString(1410052225), StringDecoder.GetString(1410055555)),
            new ShortcutKey(StringDecoder.GetString(1409983295), StringDecoder.GetString(1409983301)),
            new ShortcutKey(StringDecoder.GetString(1409983346), StringDecoder.GetString(1410057984)),
            new ShortcutKey(StringDecoder.GetString(1409983361), StringDecoder.GetString(1410057368)),
            new ShortcutKey(StringDecoder.GetString(1409983372), StringDecoder.GetString(1410057439)),
            new ShortcutKey(StringDecoder.GetString(1409983391), StringDecoder.GetString(1409992243)),
            new ShortcutKey(StringDecoder.GetString(1409983402), StringDecoder.GetString(1409983426)),
            new ShortcutKey(StringDecoder.GetString(1409983447), StringDecoder.GetString(1409983471)),
            new ShortcutKey(StringDecoder.GetString(1409983484), StringDecoder.GetString(1409982996)),
            new ShortcutKey(StringDecoder.GetString(1409983017), StringDecoder.GetString(1409983041)),
            new ShortcutKey(StringDecoder.GetString(1409983062), StringDecoder.GetString(1409983086)),
            new ShortcutKey(StringDecoder.GetString(1409983107), StringDecoder.GetString(1409983131)),
            new ShortcutKey(StringDecoder.GetString(1409983144), StringDecoder.GetString(1409983168)),
            new ShortcutKey(StringDecoder.GetString(1409983189), StringDecoder.GetString(1409983213)),
            new ShortcutKey(StringDecoder.GetString(1409983746), StringDecoder.GetString(1409983770)),
            new ShortcutKey(StringDecoder.GetString(1409983791), StringDecoder.GetString(1409983815)),
            new ShortcutKey(StringDecoder.GetString(1409983835), StringDecoder.GetString(1409983859)),
            new ShortcutKey(StringDecoder.GetString(1409983872), StringDecoder.GetString(1409983896)),
            new ShortcutKey(StringDecoder.GetString(1409983917), StringDecoder.GetString(1409983941)),
            new ShortcutKey(StringDecoder.GetString(1409983962), StringDecoder.GetString(1409983986)),
            new ShortcutKey(StringDecoder.GetString(1409983495), StringDecoder.GetString(1409983519)),
            new ShortcutKey(StringDecoder.GetString(1409983532), StringDecoder.GetString(1409983556)),
            new ShortcutKey(StringDecoder.GetString(1409983577), StringDecoder.GetString(1409983601)),
            new ShortcutKey(StringDecoder.GetString(1409983622), StringDecoder.GetString(1409983646)),
            new ShortcutKey(StringDecoder.GetString(1409983667), StringDecoder.GetString(1409983691)),
            new ShortcutKey(StringDecoder.GetString(1409983704), StringDecoder.GetString(1409983728)),
            new ShortcutKey(StringDecoder.GetString(1409984260), StringDecoder.GetString(1410003003)),
            new ShortcutKey(StringDecoder.GetString(1409984279), StringDecoder.GetString(1410003033)),
            new ShortcutKey(StringDecoder.GetString(1409984290), StringDecoder.GetString(1410003659)),
            new ShortcutKey(StringDecoder.GetString(1409984301), StringDecoder.GetString(1410003179)),
            new ShortcutKey(StringDecoder.GetString(1409984312), StringDecoder.GetString(1410041556)),
            new ShortcutKey(StringDecoder.GetString(1409984331), StringDecoder.GetString(1410059400)),
            new ShortcutKey(StringDecoder.GetString(1409984342), StringDecoder.GetString(1409978363)),
            new ShortcutKey(StringDecoder.GetString(1409984353), StringDecoder.GetString(1410057347)),
            new ShortcutKey(StringDecoder.GetString(1409984364), StringDecoder.GetString(1409994489)),
            new ShortcutKey(StringDecoder.GetString(1409984383), StringDecoder.GetString(1409994460)),
            new ShortcutKey(StringDecoder.GetString(1409984394), StringDecoder.GetString(1410053921)),
            new ShortcutKey(StringDecoder.GetString(1410069525), StringDecoder.GetString(1409991045)),
            new ShortcutKey(StringDecoder.GetString(1410069990), StringDecoder.GetString(1409991067)),
            new ShortcutKey(StringDecoder.GetString(1410070006), StringDecoder.GetString(1409984409)),
            new ShortcutKey(StringDecoder.GetString(1410069510), StringDecoder.GetString(1409984437)),
            new ShortcutKey(StringDecoder.GetString(1409984466), StringDecoder.GetString(1409984487)),
            new ShortcutKey(StringDecoder.GetString(1409984003), StringDecoder.GetString(1410002543)),
            new ShortcutKey(StringDecoder.GetString(1409984016), StringDecoder.GetString(1410055307)),
            new ShortcutKey(StringDecoder.GetString(1409984037), StringDecoder.GetString(1410060177)),
            new ShortcutKey(StringDecoder.GetString(1409984058), StringDecoder.GetString(1409990678)),
            new ShortcutKey(StringDecoder.GetString(1409984079), StringDecoder.GetString(1410040980)),
            new ShortcutKey(StringDecoder.GetString(1409984092), StringDecoder.GetString(1410041472)),
            new ShortcutKey(StringDecoder.GetString(1409984113), StringDecoder.GetString(1409987212)),
            new ShortcutKey(StringDecoder.GetString(1409984134), StringDecoder.GetString(1409994489)),
            new ShortcutKey(StringDecoder.GetString(1409984155), StringDecoder.GetString(1409984173)),
            new ShortcutKey(StringDecoder.GetString(1409984198), StringDecoder.GetString(1409984223)),
            new ShortcutKey(StringDecoder.GetString(1409984242), StringDecoder.GetString(1410003883)),
            new ShortcutKey(StringDecoder.GetString(1409964289), StringDecoder.GetString(1410055765)),
            new ShortcutKey(StringDecoder.GetString(1409964304), StringDecoder.GetString(1409977515)),
            new ShortcutKey(StringDecoder.GetString(1409964328), StringDecoder.GetString(1409977542)),
            new ShortcutKey(StringDecoder.GetString(1409964358), StringDecoder.GetString(1409977479)),
            new ShortcutKey(StringDecoder.GetString(1409964369), StringDecoder.GetString(1409977191)),
            new ShortcutKey(StringDecoder.GetString(1409964385), StringDecoder.GetString(1409991528)),
            new ShortcutKey(StringDecoder.GetString(1409964403), StringDecoder.GetString(1409991476)),
            new ShortcutKey(StringDecoder.GetString(1409964413), StringDecoder.GetString(1409991981)),
            new ShortcutKey(StringDecoder.GetString(1409964431), StringDecoder.GetString(1409992037)),
            new ShortcutKey(StringDecoder.GetString(1409964439), StringDecoder.GetString(1409992103)),
            new ShortcutKey(StringDecoder.GetString(1410069650), StringDecoder.GetString(1409977898)),
            new ShortcutKey(StringDecoder.GetString(1409964447), StringDecoder.GetString(1409990934)),
            new ShortcutKey(StringDecoder.GetString(1409964460), StringDecoder.GetString(1409992201)),
            new ShortcutKey(StringDecoder.GetString(1409964475), StringDecoder.GetString(1409977956)),
            new ShortcutKey(StringDecoder.GetString(1409964482), StringDecoder.GetString(1409978013)),
            new ShortcutKey(StringDecoder.GetString(1409964499), StringDecoder.GetString(1409964506)),
            new ShortcutKey(StringDecoder.GetString(1409964534), StringDecoder.GetString(1409964033)),
            new ShortcutKey(StringDecoder.GetString(1409964063), StringDecoder.GetString(1410005329)),
            new ShortcutKey(StringDecoder.GetString(1409964072), StringDecoder.GetString(1410005268)),
            new ShortcutKey(StringDecoder.GetString(1409964088), StringDecoder.GetString(1409964100)),
            new ShortcutKey(StringDecoder.GetString(1409964127), StringDecoder.GetString(1409964147)),
            new ShortcutKey(StringDecoder.GetString(1409964171), StringDecoder.GetString(1409964179)),
            new ShortcutKey(StringDecoder.GetString(1409964205), StringDecoder.GetString(1410041795)),
            new ShortcutKey(StringDecoder.GetString(1409964218), StringDecoder.GetString(1410055118)),
            new ShortcutKey(StringDecoder.GetString(1409964231), StringDecoder.GetString(1410041795)),
            new ShortcutKey(StringDecoder.GetString(1409964236), StringDecoder.GetString(1410054387)),
            new ShortcutKey(StringDecoder.GetString(1409964249), StringDecoder.GetString(1410050229)),
            new ShortcutKey(StringDecoder.GetString(1409964262), StringDecoder.GetString(1410054998)),
            new ShortcutKey(StringDecoder.GetString(1409964275), StringDecoder.GetString(1410055056)),
            new ShortcutKey(StringDecoder.GetString(1409964280), StringDecoder.GetString(1410041836)),
            new ShortcutKey(StringDecoder.GetString(1409964805), StringDecoder.GetString(1410054946)),
            new ShortcutKey(StringDecoder.GetString(1409964818), StringDecoder.GetString(1410050272)),
            new ShortcutKey(StringDecoder.GetString(1409964831), StringDecoder.GetString(1410055025)),
            new ShortcutKey(StringDecoder.GetString(1409964836), StringDecoder.GetString(1410055085)),
            new ShortcutKey(StringDecoder.GetString(1409964849), StringDecoder.GetString(1410041349)),
            new ShortcutKey(StringDecoder.GetString(1409964862), StringDecoder.GetString(1410054970)),
            new ShortcutKey(StringDecoder.GetString(1409964875), StringDecoder.GetString(1410050829)),
            new ShortcutKey(StringDecoder.GetString(1409964880), StringDecoder.GetString(1410055366)),
            new ShortcutKey(StringDecoder.GetString(1409964893), StringDecoder.GetString(1410055522)),
            new ShortcutKey(StringDecoder.GetString(1409964906), StringDecoder.GetString(1409976931)),
            new ShortcutKey(StringDecoder.GetString(1409964919), StringDecoder.GetString(1410055233)),
            new ShortcutKey(StringDecoder.GetString(1409964924), StringDecoder.GetString(1410041637)),
            new ShortcutKey(StringDecoder.GetString(1409964937), StringDecoder.GetString(1409977069)),
            new ShortcutKey(StringDecoder.GetString(1409964950), StringDecoder.GetString(1410041058)),
            new ShortcutKey(StringDecoder.GetString(1409964963), StringDecoder.GetString(1409977011)),
            new ShortcutKey(StringDecoder.GetString(1409964968), StringDecoder.GetString(1410055204)),
            new ShortcutKey(StringDecoder.GetString(1409964981), StringDecoder.GetString(1409977807)),
            new ShortcutKey(StringDecoder.GetString(1409964994), StringDecoder.GetString(1410056014)),
            new ShortcutKey(StringDecoder.GetString(1409965007), StringDecoder.GetString(1410056037)),
            new ShortcutKey(StringDecoder.GetString(1409965012), StringDecoder.GetString(1410054820)),
            new ShortcutKey(StringDecoder.GetString(1409965025), StringDecoder.GetString(1410054663)),
            new ShortcutKey(StringDecoder.GetString(1409965038), StringDecoder.GetString(1409976878)),
            new ShortcutKey(StringDecoder.GetString(1409965051), StringDecoder.GetString(1410055253)),
            new ShortcutKey(StringDecoder.GetString(1409964554), StringDecoder.GetString(1409987180)),
            new ShortcutKey(StringDecoder.GetString(1409964569), StringDecoder.GetString(1409964584)),
        }
        .OrderBy(x => x.id)
        .ToList());
    }

}
