using System;
using System.Threading;

namespace Topten.GuiKit
{
	/// <summary>
	/// A cross process message passing channel
	/// </summary>
	public partial class IpcChannel : IDisposable
	{
		/// <summary>
		/// The name of this channel
		/// </summary>
		public string Name { get; private set; }

		private bool disposed;

		/// <summary>
		/// Create this IPC channel, ensuring that the name is free to use
		/// </summary>
		public bool Create(string name)
		{
			// The named mutex claims the name for this session. Another process holding it makes
			// Create return false without creating a window, which is how a second instance is
			// detected.
			_mutex = new Mutex(initiallyOwned: true, $"Local\\{name}.Mutex", out bool createNew);
			if (!createNew)
				return false;

			Name = name;
			impl_Create();
			return true;
		}

		/// <summary>
		/// The mutex is released only on explicit Dispose. The window is destroyed on both paths,
		/// including from the finalizer.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					_mutex?.Dispose();
					_mutex = null;
				}

				impl_Dispose();

				disposed = true;
			}
		}

		~IpcChannel()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		Mutex _mutex;

		/// <summary>
		/// Post a message to an IPC channel created by another process
		/// </summary>
		/// <param name="channelName">The name the IPC channel</param>
		/// <param name="message">The message to send</param>
		/// <param name="allowActivate">Indicates whether the receiving process should be permitted to set itself as foreground</param>
		public static bool Post(string channelName, string message, bool allowActivate = true)
		{
			return impl_Post(channelName, message, allowActivate);
		}

		/// <summary>
		/// Raised when a message is received by the IPC channel
		/// </summary>
		public Action<string> MessageReceived;

		/// <summary>
		/// Called when a message is received by the IPC channel
		/// </summary>
		protected virtual void OnMessageReceived(string message)
		{
			// This runs on the thread that owns the IPC window, during the sender's blocking
			// SendMessage.
			MessageReceived?.Invoke(message);
		}
	}
}
