/*
 * Numbers binding point parameter kinds from 0, so None is the default value.
 */
namespace Cantabile
{
    public enum BindingPointParameterKind
    {
        None,
        TriggerNumber,
        Popup,
        Keystoke,
        TransportPosition,
        TransportRange,
        StringExpression,
        Script,
        GuiCommand,
    }
}
