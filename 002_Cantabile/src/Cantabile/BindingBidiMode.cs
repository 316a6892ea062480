/*
 * Defines three binding modes whose implicit values run from 0 to 2.
 */
namespace Cantabile
{
    public enum BindingBidiMode
    {
        Disabled,
        Half,
        Full    
    }
}
