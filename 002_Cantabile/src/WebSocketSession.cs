/*
 * Initialize must run before RunAsync, because it sets the owner, the exchange, the cancellation
 * sources and the signals. RunAsync accepts the socket, starts a dedicated send thread and
 * registers with the owner. It then reassembles incoming messages and hands them to the virtual
 * hooks until the socket closes, the operation is cancelled or an error occurs. After that it
 * unregisters, stops the send thread, disposes and clears its state, sets stoppedEvent, and
 * rethrows any error other than cancellation. Send queues text from any thread, and the send
 * thread drains the queue.
 */
#nullable enable
using System;
using System.Threading.Tasks;
using System.Net.WebSockets;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Collections.Concurrent;
using System.IO;

public class WebSocketSession
{
	private ConcurrentQueue<string> sendQueue = new ConcurrentQueue<string>();

	private HttpListenerWebSocketContext? socketContext;
	private WebSocket? socket;

	public WebSocket? GetSocket() => socket;
	public HttpListenerWebSocketContext? GetSocketContext() => socketContext;

	public void Send(string message)
	{
		// After RunAsync finishes, the queue is null, so Send does nothing.
		if (sendQueue != null)
		{
			sendQueue.Enqueue(message);
			sendSignal!.Set();
		}
	}

	private void SendLoop()
	{
		try
		{
			while (true)
			{
				// One wake can drain several messages, and all sends run on this single thread,
				// one at a time.
				sendSignal!.WaitOne();
				// Messages still queued when stopping is set are not sent.
				if (stopping)
					break;

				while (sendQueue.TryDequeue(out var m))
				{
					byte[] buffer = Encoding.UTF8.GetBytes(m);
					socket!.SendAsync(
						new ArraySegment<byte>(buffer),
						WebSocketMessageType.Text,
						true,
						linkedCancelSource!.Token).GetAwaiter().GetResult();
				}
			}
		}
		catch (OperationCanceledException)
		{
		}
		catch (WebSocketException)
		{
		}
	}

	private AutoResetEvent? sendSignal;
	private Thread? sendThread;
	private bool stopping;

	private CancellationTokenSource? cancelSource;
	private CancellationTokenSource? linkedCancelSource;
	private ObjectFactoryBase? owner;
	public ObjectFactoryBase? GetOwner() => owner;
	private HttpExchange? context;
	public HttpExchange? GetContext() => context;
	private ManualResetEventSlim? stoppedEvent;
	public async Task RunAsync()
	{
		// accept the WebSocket request from HttpListenerContext
		socketContext = await GetContext()!.GetContext().AcceptWebSocketAsync(subProtocol: null);
		socket = GetSocketContext()!.WebSocket;

		Exception? error = null;
		try
		{
			sendThread = new Thread(SendLoop);
			sendThread.Start();

			await OnStartedAsync();

			GetOwner()!.AddConnection(this);

			// Loop while receiving WebSocket requests
			var sendChunk = new byte[GetOwner()!.GetBufferSize()];
			// The buffer size comes from the owner, and a larger message arrives in chunks that
			// are appended to the stream.
			while (socket!.State == WebSocketState.Open)
			{
				var incoming = await socket.ReceiveAsync(
					new ArraySegment<byte>(sendChunk), linkedCancelSource!.Token);
				var message = new MemoryStream();
				message.Write(sendChunk, 0, incoming.Count);
				// For example, with a 4096-byte buffer, a 10000-byte message takes reads of 4096,
				// 4096 and 1808 bytes.
				while (!incoming.EndOfMessage && incoming.MessageType != WebSocketMessageType.Close)
				{
					incoming = await socket.ReceiveAsync(
						new ArraySegment<byte>(sendChunk), linkedCancelSource!.Token);
					message.Write(sendChunk, 0, incoming.Count);
				}

				// Process the request
				switch (incoming.MessageType)
				{
					// Answers the peer's close frame, which ends the outer loop because the socket
					// leaves the Open state.
					case WebSocketMessageType.Close: 
						await socket.CloseAsync(
							WebSocketCloseStatus.NormalClosure,
							string.Empty, 
							CancellationToken.None);
						break;
					case WebSocketMessageType.Binary: 
						// GetBuffer can be longer than its contents, so the segment is bounded by
						// message.Length.
						await OnBinaryReceivedAsync(new ArraySegment<byte>(message.GetBuffer(), 0, (int)message.Length));
						break;

					case WebSocketMessageType.Text:
						var incomingString = Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length);
						await OnTextReceivedAsync(incomingString);
						break;
				}
			}
		}
		catch (OperationCanceledException)
		{
		}
		catch (Exception err)
		{
			error = err;
		}

		// Cleanup runs once the try block exits, whether the socket closed, the operation was
		// cancelled or an error occurred.
		GetOwner()!.RemoveConnection(this);

		// End write thread
		stopping = true;
		// Setting stopping before the signal makes the woken send thread exit, so Join returns.
		sendSignal!.Set();
		sendThread!.Join();

		await OnStoppedAsync();

		// Cleanup
		socket?.Dispose();

		linkedCancelSource!.Dispose();
		linkedCancelSource = null;

		cancelSource!.Dispose();
		cancelSource = null;

		socket!.Dispose();
		socket = null;

		socketContext = null;

		context = null;
		owner = null;

		sendThread = null;
		sendSignal = null;
		sendQueue = null!;

		// Lets waiters know that cleanup has finished.
		stoppedEvent!.Set();

		// Rethrows with the original stack trace preserved.
		if (error != null)
			ExceptionDispatchInfo.Capture(error).Throw();
	}

	internal void Initialize(ObjectFactoryBase factory, HttpExchange exchange)
	{
		owner = factory;
		context = exchange;

		cancelSource = new CancellationTokenSource();
		// The linked token cancels when either Close or the exchange owner's token cancels.
		linkedCancelSource = CancellationTokenSource.CreateLinkedTokenSource(cancelSource.Token, exchange.GetOwner().GetCancellationToken());

		stoppedEvent = new ManualResetEventSlim();
		sendSignal = new AutoResetEvent(false);
	}

	public void Close()
	{
		// The close request is not awaited, and the cancel then aborts any pending receive or
		// send.
		GetSocket()?.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
		cancelSource?.Cancel();
	}

	/// <summary>
	/// Overridable hooks that do nothing by default.
	/// </summary>
	protected virtual Task OnStartedAsync()
	{
		return Task.CompletedTask;
	}
	protected virtual Task OnStoppedAsync()
	{
		return Task.CompletedTask;
	}
	protected virtual Task OnBinaryReceivedAsync(ArraySegment<byte> message)
	{
		return Task.CompletedTask;
	}
	protected virtual Task OnTextReceivedAsync(string text)
	{
		return Task.CompletedTask;
	}
}
