/*
 * Phases of an input-method composition: start, update and finish.
 */
namespace Topten.GuiKit
{
    public enum ImeComposeKind
    {
        Start,
        Update,
        Finish,
    }
}
