using Topten.JsonKit;

// The shapes of the web API's replies and events; each property is a JSON key (see WatchResult,
// NamedContent and the set list events of RemoteControlHandler).

/// <summary>
/// A name change event: the new name.
/// </summary>
internal sealed class NamedItem<TName>(TName name)
{
	public TName name { get; } = name;
}

/// <summary>
/// A move event: the old and the new index.
/// </summary>
internal sealed class Transition<TFrom, TTo>(TFrom from, TTo to)
{
	public TFrom from { get; } = from;

	public TTo to { get; } = to;
}

/// <summary>
/// An item at an index (insert, add and change events; the current state reply).
/// </summary>
internal sealed class Pair7<TIndex, TItem>(TIndex index, TItem item)
{
	public TIndex index { get; } = index;

	public TItem item { get; } = item;
}

/// <summary>
/// The current index alone.
/// </summary>
internal sealed class ValueBox2<TIndex>(TIndex currentIndex)
{
	public TIndex currentIndex { get; } = currentIndex;
}

/// <summary>
/// One state: its name, program number and color.
/// </summary>
internal sealed class NamedTriple<TName, TProgram, TColor>(TName name, TProgram program, TColor color)
{
	public TName name { get; } = name;

	public TProgram program { get; } = program;

	public TColor color { get; } = color;
}

/// <summary>
/// A state list: the owner's name, the current index and the states.
/// </summary>
internal sealed class Triple<TName, TIndex, TStates>(TName name, TIndex currentIndex, TStates states)
{
	public TName name { get; } = name;

	public TIndex currentIndex { get; } = currentIndex;

	public TStates states { get; } = states;
}

/// <summary>
/// Whether the engine is running.
/// </summary>
internal sealed class ValueHolder<TRunning>(TRunning running)
{
	public TRunning running { get; } = running;
}

/// <summary>
/// Whether an operation completed in time.
/// </summary>
internal sealed class CompletedHolder<TCompleted>(TCompleted completed)
{
	public TCompleted completed { get; } = completed;
}

/// <summary>
/// The reply to an open request: like ApiResponse, plus the id of the opened endpoint that later
/// requests name (RpcMessage's keys).
/// </summary>
internal sealed class StatusEnvelope<TStatus, TText, TRequestId, TEndpointId, TData>(TStatus status, TText statusText, TRequestId requestId, TEndpointId endpointId, TData data)
{
	[Json("status")]
	public TStatus Status { get; } = status;

	[Json("statusText")]
	public TText StatusText { get; } = statusText;

	[Json("rid")]
	public TRequestId RequestId { get; } = requestId;

	[Json("epid")]
	public TEndpointId EndpointId { get; } = endpointId;

	[Json("data")]
	public TData Data { get; } = data;
}

/// <summary>
/// The reply to a request: status, status text, the request's id and the result.
/// </summary>
internal sealed class ApiResponse<TStatus, TText, TRequestId, TData>(TStatus status, TText statusText, TRequestId requestId, TData data)
{
	[Json("status")]
	public TStatus Status { get; } = status;

	[Json("statusText")]
	public TText StatusText { get; } = statusText;

	[Json("rid")]
	public TRequestId RequestId { get; } = requestId;

	[Json("data")]
	public TData Data { get; } = data;
}

/// <summary>
/// An error reply to a request with an id.
/// </summary>
internal sealed class StatusRecord<TRequestId, TStatus, TText>(TRequestId requestId, TStatus status, TText statusText)
{
	[Json("rid")]
	public TRequestId RequestId { get; } = requestId;

	[Json("status")]
	public TStatus Status { get; } = status;

	[Json("statusText")]
	public TText StatusText { get; } = statusText;
}

/// <summary>
/// An error with no request id.
/// </summary>
internal sealed class StatusPair<TStatus, TText>(TStatus status, TText statusText)
{
	[Json("status")]
	public TStatus Status { get; } = status;

	[Json("statusText")]
	public TText StatusText { get; } = statusText;
}
