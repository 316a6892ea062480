/*
 * Numbers binding point kinds from 0 in declaration order.
 */
namespace Cantabile
{
    public enum BindingPointKind
    {
        None,
        Midi,
        Command,
        Switch,
        Float,
        GainLevel,
        Integer,
        Index,
        PitchBend,
        ProgramNumber,
        BankedProgramNumber,
        Variant,
        Object,
        /// <summary>
        /// Being last, Count equals 13, the number of kinds above it.
        /// </summary>
        Count,
    }
}
