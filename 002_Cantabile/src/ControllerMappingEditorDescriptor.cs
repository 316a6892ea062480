/// <summary>
/// Attribute carrying a lookup name decoded by StringDecoder from a fixed id.
/// </summary>
internal sealed class ControllerMappingEditorDescriptor : LookupNameAttribute
{
    public ControllerMappingEditorDescriptor() : base(StringDecoder.GetString(1409886873)) { }
}
