using System.Threading.Tasks;

internal abstract class DocumentChild
{
	public DocumentChild()
	{
	}

	public abstract RoutableObject2 GetState();

	public abstract ModuleBase GetPrimaryView();

	public abstract ModuleBase GetSecondaryView();

	public abstract bool IsEnabled();

	public abstract void Start();

	public abstract void Stop();

	public abstract Task SaveAsync(bool force);

	public abstract void Attach(RackDocument owner, bool value);

	protected abstract void OnClose();

	public abstract void ResetRouting();

	protected void AttachTo(RackDocument owner)
	{
		_owner = owner;
		owner.AddLink(this);
	}

	protected void RemoveFromOwner()
	{
		// Items already closed or being detached are not unlinked here, so the owner's link list
		// is only changed once per item.
		if (_owner != null && !_closed && !_detaching)
		{
			_owner.RemoveLink(this);
		}
	}

	/// <summary>
	/// Detaches this item asynchronously.
	/// </summary>
	public Task DetachAsync()
	{
		// The flag is set before the core runs so a RemoveFromOwner call made during detach leaves
		// the owner's links alone.
		_detaching = true;
		return DetachAsyncCore();
	}

	protected virtual Task DetachAsyncCore()
	{
		return Task.CompletedTask;
	}

	/// <summary>
	/// Closes this item, only the first call has any effect.
	/// </summary>
	public void Close()
	{
		// Close is idempotent; OnClose runs at most once.
		if (_closed)
			return;
		_closed = true;
		OnClose();
	}

	public virtual bool CanClose()
	{
		return true;
	}

	/// <summary>
	/// The document this item is linked into, or null before it is attached.
	/// </summary>
	public RackDocument GetParent()
	{
		return _owner;
	}

	RackDocument? _owner;
	bool _closed;
	bool _detaching;
}
