internal static class ValidationHelper
{
    // The native fault handler's state, as the raw code the native side reports
    public enum Session
    {
    }

    public static bool Validate( string t )
    {
        return NativeInterop.Testing_installFaultHandler( t );
    }

    public static void ValidateNull()
    {
        // Passes null as the value given to the native fault handler.
        Validate( null );
    }

    public static Session GetSession()
    {
        // The cast throws if the native state is not a Session.
        return (Session)NativeInterop.Testing_getFaultHandlerState();
    }

    public static void Reset()
    {
        NativeInterop.Testing_nativeAssert();
    }
}
