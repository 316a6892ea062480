/*
 * Attribute that passes one fixed lookup name to LookupNameAttribute.
 */
using Cantabile.Core;
using Topten.GuiKit;
using Topten.JsonKit;

sealed class DefaultPageInfo : LookupNameAttribute
{
    public DefaultPageInfo() : base("DedupPlugin")
    {
    }
}
