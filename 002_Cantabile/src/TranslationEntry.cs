/// <summary>
/// Pairs a phrase with its translation, which JsonKit maps to the JSON keys "phrase" and
/// "translation".
/// </summary>
internal sealed class TranslationEntry
{
    [Topten.JsonKit.JsonAttribute("phrase")]
    public string Phrase;

    [Topten.JsonKit.JsonAttribute("translation")]
    public string Translation;
}
