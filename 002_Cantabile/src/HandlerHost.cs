/*
 * Wraps a native handler-host object that is created when the class is constructed. Each setter
 * stores the delegate in a field and passes it to a numbered native slot: 0 for the error handler
 * and 1 for the completed handler. Slot 2 supplies the handle for IHandleOwner.
 */
using System;

internal sealed class HandlerHost : NativeHandleObject, IHandleOwner
{
    DoubleGetter _completedHandler;
    ParameterChangedCallback _errorHandler;

    public HandlerHost() : base(NativeInterop.Interop_Construct(NativeFunction.CreateHandlerHost, IntPtr.Zero))
    {
    }

    public DoubleGetter GetCompletedHandler()
    {
        return _completedHandler;
    }

    public void SetCompletedHandler(DoubleGetter value)
    {
        _completedHandler = value;
        InvokeNative(1, _completedHandler);
    }

    public ParameterChangedCallback GetErrorHandler()
    {
        return _errorHandler;
    }

    public void SetErrorHandler(ParameterChangedCallback value)
    {
        _errorHandler = value;
        InvokeNative(0, _errorHandler);
    }

    nint IHandleOwner.GetHandle3()
    {
        return InvokeNative(2);
    }
}
