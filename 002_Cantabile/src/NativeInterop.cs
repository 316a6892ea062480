using System;
using System.Runtime.InteropServices;
using System.Buffers;

internal static class NativeInterop
{
	/// <summary>
	/// Native heap allocation; memory from this must be returned through RtHeapFree rather than a
	/// managed free.
	/// </summary>
	[DllImport("CantabileCore")] public static extern IntPtr RtHeapAlloc(int cb);
	[DllImport("CantabileCore")] public static extern void RtHeapFree(IntPtr lpMem);


	// Get an error string
	[DllImport("CantabileCore")]
	public static extern void Interop_GetErrorString(int errorCode, TextCallback callback);



	// Object constructor
	[DllImport("CantabileCore")]
	public static extern IntPtr Interop_Construct(NativeFunction callback, IntPtr instanceId);

	/// <summary>
	/// Release and dispose are separate entry points; a wrapper may need both, and the order
	/// between them is decided by the caller.
	/// </summary>
	[DllImport("CantabileCore")]
	public static extern void Interop_release(IntPtr ptr);

	[DllImport("CantabileCore")]
	public static extern void Interop_dispose(IntPtr ptr);

	/// <summary>
	/// The native object calls back through this delegate, so the delegate instance must be kept
	/// referenced for as long as the native side may invoke it, or the collector can reclaim it.
	/// </summary>
	[DllImport("CantabileCore")]
	public static extern void Interop_setKeepAliveCallback(IntPtr ptr, FlagCallback callback);

	/// <summary>
	/// Each invoke variant differs only in the type of the argument marshalled alongside the
	/// property code; all return a native pointer.
	/// </summary>
	[DllImport("CantabileCore")]
	public static extern IntPtr Interop_invoke(IntPtr item, int prop);

	[DllImport("CantabileCore")]
	public static extern IntPtr Interop_InvokeBool(IntPtr item, int prop, bool value);

	[DllImport("CantabileCore")]
	public static extern IntPtr Interop_InvokeInt(IntPtr item, int prop, int value);

	[DllImport("CantabileCore")]
	public static extern IntPtr Interop_InvokeInt64(IntPtr item, int prop, long value);

	[DllImport("CantabileCore")]
	public static extern IntPtr Interop_InvokeFloat(IntPtr item, int prop, float value);

	[DllImport("CantabileCore")]
	public static extern IntPtr Interop_InvokeDouble(IntPtr item, int prop, double value);

	/// <summary>
	/// Strings cross the boundary as UTF-8, so non-ASCII text is encoded before the call.
	/// </summary>
	[DllImport("CantabileCore")]
	public static extern IntPtr Interop_InvokeString(IntPtr item, int prop, [MarshalAs(UnmanagedType.LPUTF8Str)] string value);

	[DllImport("CantabileCore")]
	public static extern IntPtr Interop_InvokeObject(IntPtr item, int prop, IntPtr value);

	[DllImport("CantabileCore")]
	public static extern IntPtr Interop_InvokePtr(IntPtr item, int prop, IntPtr value);

	/// <summary>
	/// Takes both an index and a pointer, for properties addressed by position.
	/// </summary>
	[DllImport("CantabileCore")]
	public static extern IntPtr Interop_InvokeIntPtr(IntPtr item, int prop, int index, IntPtr value);

	/// <summary>
	/// Takes an object id pointer plus a value pointer, for properties keyed by another object.
	/// </summary>
	[DllImport("CantabileCore")]
	public static extern IntPtr Interop_InvokePtrPtr(IntPtr item, int prop, IntPtr objectId, IntPtr value);

	// Get string property value
	[DllImport("CantabileCore")]
	public static extern void Interop_GetString(IntPtr item, int prop, int len, TextCallback callback);

	// Get float property value
	[DllImport("CantabileCore")]
	public static extern float Interop_GetFloat(IntPtr item, int prop, int len);

	// Get double property value
	[DllImport("CantabileCore")]
	public static extern double Interop_GetDouble(IntPtr item, int prop, int len);

	// Get double property value
	[DllImport("CantabileCore")]
	public static extern double Interop_GetDoublePtr(IntPtr item, int prop, IntPtr extra);

	// Convert an audio level
	[DllImport("CantabileCore")]
	public static extern double Interop_ConvertDouble(IntPtr item, int prop, double dValue);

	// Get int64 property value
	[DllImport("CantabileCore")]
	public static extern long Interop_GetInt64(IntPtr item, int prop, long len);

	// Get byte array property value
	[DllImport("CantabileCore")]
	public static extern int Interop_GetByteArray(IntPtr item, int prop, ByteArrayCallback callback);

	// Set byte array
	[DllImport("CantabileCore")]
	public static extern int Interop_SetByteArray(IntPtr item, int prop, int len, IntPtr buffer);

	// Insert item in list
	[DllImport("CantabileCore")]
	public static extern void Interop_InsertItem(IntPtr list, int index, IntPtr item);

	// Update item in list
	[DllImport("CantabileCore")]
	public static extern void Interop_UpdateItem(IntPtr list, int index, IntPtr item);

	// Remove item in list
	[DllImport("CantabileCore")]
	public static extern void Interop_RemoveItem(IntPtr list, int index, IntPtr item);

	// Move item in list
	[DllImport("CantabileCore")]
	public static extern void Interop_MoveItem(IntPtr item, int fromIndex, int toIndex);

	/// <summary>
	/// Debug name is passed as UTF-8 like the other string arguments.
	/// </summary>
	[DllImport("CantabileCore")]
	public static extern IntPtr Interop_SetDebugName(IntPtr item, [MarshalAs(UnmanagedType.LPUTF8Str)] string value);

	/// <summary>
	/// A plain bool parameter uses the default four-byte marshalling, unlike the single-byte
	/// returns declared further down.
	/// </summary>
	[DllImport("CantabileCore")]
	public static extern IntPtr Interop_SetDebugFlag(IntPtr item, bool value);

	// Set the host window's title
	[DllImport("CantabileCore")]
	public static extern void Interop_SetTitle([MarshalAs(UnmanagedType.LPUTF8Str)] string title);



	// Constructor
	[DllImport("CantabileCore")]
	public static extern IntPtr AudioDriver_construct(IntPtr instanceId, AudioBackendKind complainCallback, [MarshalAs(UnmanagedType.LPUTF8Str)] string name, [MarshalAs(UnmanagedType.LPUTF8Str)] string path, [MarshalAs(UnmanagedType.LPUTF8Str)] string deviceUID);

	// Enumerate input channels
	[DllImport("CantabileCore")]
	public static extern void AudioDriver_EnumInputChannels(IntPtr driver, NamedCallback callback);

	// Enumerate output channels
	[DllImport("CantabileCore")]
	public static extern void AudioDriver_EnumOutputChannels(IntPtr driver, NamedCallback callback);

	// Enable/disable a channel
	[DllImport("CantabileCore")]
	public static extern void AudioDriver_EnableChannel(IntPtr driver, bool isInput, int channel, bool enabled);

	// Enumerate sample rates
	[DllImport("CantabileCore")]
	public static extern void AudioDriver_EnumSampleRates(IntPtr driver, IntCallback callback);

	// Enumerate buffer sizes
	[DllImport("CantabileCore")]
	public static extern void AudioDriver_EnumBufferSizes(IntPtr driver, IntCallback callback);


	// Enumerate available audio drivers
	[DllImport("CantabileCore")]
	public static extern void EnumerateAudioDrivers(BackendConfigCallback callback);


	////////////////////////////////////////////////////////////////////////
	//
	// Blobs
	//
	// Blobs hold chunks of native memory opaquely so that they can be passed
	// around the system without data copies
	//

	// Allocate a blob. Initial ref count is 0.
	[DllImport("CantabileCore")]
	public static extern IntPtr BlobAlloc(IntPtr transfer, int size);

	// Retrieve the size of a blob
	[DllImport("CantabileCore")]
	public static extern UInt32 BlobSize(IntPtr blob);

	// Increment a blob's reference count
	[DllImport("CantabileCore")]
	public static extern void BlobRetain(IntPtr blob);

	// Create a copy of a blob (new object with initial ref count of 0)
	[DllImport("CantabileCore")]
	public static extern IntPtr BlobCopy(IntPtr blob);

	// Decrement a blob's reference count
	[DllImport("CantabileCore")]
	public static extern void BlobRelease(IntPtr blob);

	// Decrement a blob's reference count without deleting
	[DllImport("CantabileCore")]
	public static extern IntPtr BlobTransferOut(IntPtr blob);


	////////////////////////////////////////////////////////////////////////
	//
	// Other Utilities
	//

	[DllImport("CantabileCore")]
	public static extern ulong GetProcessorCoreMask();

	/// <summary>
	/// Companion to the core mask above; both come back as 64-bit bit masks.
	/// </summary>
	[DllImport("CantabileCore")]
	public static extern ulong GetProcessorEcoCoreMask();

	// Delete an expression context
	[DllImport("CantabileCore")]
	public static extern void ExprDelete(IntPtr context);

	// Create an expression context
	[DllImport("CantabileCore")]
	public static extern IntPtr ExprCreateContext();

	// Register a native function
	[DllImport("CantabileCore")]
	public static extern void ExprRegisterFunction(IntPtr context, int id, IntPtr func);

	// Push stack arguments
	[DllImport("CantabileCore")]
	public static extern void ExprPushArgs(IntPtr context, [In] double[] args, int count);

	// Pop stack arguments
	[DllImport("CantabileCore")]
	public static extern void ExprPopArgs(IntPtr context);

	// Create a literal node
	[DllImport("CantabileCore")]
	public static extern IntPtr ExprCreateLiteralNode(double value);

	// Create an arg node
	[DllImport("CantabileCore")]
	public static extern IntPtr ExprCreateArgNode(int arg);

	// Create an expession
	[DllImport("CantabileCore")]
	public static extern IntPtr ExprCreateNode(ExprNodeType type, IntPtr arg1, IntPtr arg2, IntPtr arg3);

	// Create a call node
	[DllImport("CantabileCore")]
	public static extern IntPtr ExprCreateCallNode(int func, [In] IntPtr[] args, int count);

	// Evaluate an expression
	[DllImport("CantabileCore")]
	public static extern double ExprEvaluate(IntPtr expr, IntPtr context);

	// Create a curve object
	[DllImport("CantabileCore")]
	public static extern IntPtr ExprCreateCurve(IntPtr context);

	// Convert curve scalar position to screen point
	[DllImport("CantabileCore")]
	public static extern double ExprScalarToPosition(IntPtr curve, double x);

	// Convert curve screen point to scalar
	[DllImport("CantabileCore")]
	public static extern double ExprPositionToScalar(IntPtr curve, double x);


	// Parse sysex macros
	[DllImport("CantabileCore")]
	[return: MarshalAs(UnmanagedType.I1)]
	public static extern bool SysExMacros_Parse([MarshalAs(UnmanagedType.LPUTF8Str)] string input, HandleNamedCallback callback);

	// Expand macros in a string
	[DllImport("CantabileCore")]
	[return: MarshalAs(UnmanagedType.I1)]
	public static extern bool SysExMacros_Expand([MarshalAs(UnmanagedType.LPUTF8Str)] string input, ExpandCallback callback);

	/// <summary>
	/// Registers one macro name and its replacement text for later parsing and expansion.
	/// </summary>
	[DllImport("CantabileCore")]

	public static extern void SysExMacros_AddMacro([MarshalAs(UnmanagedType.LPUTF8Str)] string macro, [MarshalAs(UnmanagedType.LPUTF8Str)] string value);

	/// <summary>
	/// Path is passed as UTF-8 so non-ASCII file names survive the call.
	/// </summary>
	[DllImport("CantabileCore")]
	public static extern void DeleteReapeaksFile([MarshalAs(UnmanagedType.LPUTF8Str)] string path);


	/// <summary>
	/// The handler pointer is stored natively; whatever it points to must outlive the time until
	/// CrashReporting_close is called.
	/// </summary>
	[DllImport("CantabileCore")]
	public static extern void CrashReporting_init(IntPtr handler);


	/// <summary>
	/// Pairs with CrashReporting_init.
	/// </summary>
	[DllImport("CantabileCore")]
	public static extern void CrashReporting_close();


	/// <summary>
	/// Raises an exception inside native code on purpose, for exercising crash reporting.
	/// </summary>
	[DllImport("CantabileCore")]
	public static extern void CrashReporting_throwNativeException();


	/// <summary>
	/// Return is marshalled as a single byte, matching a one-byte native bool.
	/// </summary>
	[DllImport("CantabileCore")]
	[return: MarshalAs(UnmanagedType.I1)]
	public static extern bool Testing_installFaultHandler([MarshalAs(UnmanagedType.LPUTF8Str)] string path);

	/// <summary>
	/// Reports the fault handler state as a raw integer code.
	/// </summary>
	[DllImport("CantabileCore")]
	public static extern int Testing_getFaultHandlerState();

	/// <summary>
	/// Triggers an assertion in native code.
	/// </summary>
	[DllImport("CantabileCore")]
	public static extern void Testing_nativeAssert();


	// Get the message text for an error code
	public static string GetErrorMessage(int errorCode)
	{
		// Stays null if the native side never invokes the callback, so callers can receive null
		// for an unknown code.
		string message = null;
		// The callback runs synchronously during the call, which is why the captured local holds
		// the text once it returns.
		Interop_GetErrorString(errorCode, (string str) =>
		{
			message = str;
		});
		return message;
	}

	// Push all arguments onto the expression stack
	public static void PushExprArgs(IntPtr context, double[] args)
	{
		// The count is always the full array length; passing a null array throws before the native
		// call is made.
		ExprPushArgs(context, args, args.Length);
	}

	// Create a call node with all supplied arguments
	public static IntPtr CreateCallNode(int func, IntPtr[] args)
	{
		// The whole array is handed over as the argument list, so its length fixes how many
		// arguments the call node gets.
		return ExprCreateCallNode(func, args, args.Length);
	}
}
