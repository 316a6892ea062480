/*
 * Maps each label key to its localized text, translated once when the static dictionary is first
 * initialized; every key and the string given to the translator are identical, including the
 * leading newline.
 */
using System.Collections.Generic;

namespace Cantabile;

public static class LabelTable
{
    /// <summary>
    /// Public mutable static field: lookups must use the exact key with its leading newline, and
    /// any caller can edit or replace the dictionary.
    /// </summary>
    public static Dictionary<string, string> Labels = new()
    {
        ["\nPerformance"] = Localizer.Translate("\nPerformance", null),
        ["\nNext Song"] = Localizer.Translate("\nNext Song", null),
        ["\nPrevious Song"] = Localizer.Translate("\nPrevious Song", null),
        ["\nNext Setlist"] = Localizer.Translate("\nNext Setlist", null),
        ["\nPrevious Setlist"] = Localizer.Translate("\nPrevious Setlist", null),
        ["\nPanic"] = Localizer.Translate("\nPanic", null),
        ["\nMIDI Panic"] = Localizer.Translate("\nMIDI Panic", null),
        ["\nAll Notes Off"] = Localizer.Translate("\nAll Notes Off", null),
        ["\nTranspose"] = Localizer.Translate("\nTranspose", null),
        ["\nAdjust Transpose"] = Localizer.Translate("\nAdjust Transpose", null),
        ["\nKey Range"] = Localizer.Translate("\nKey Range", null)
    };
}
