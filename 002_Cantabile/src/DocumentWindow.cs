public sealed class DocumentWindow : PagedDialog
{
	RackHost2 _host;

	public DocumentWindow(RackHost2 cfg, object data = null)
	{
		_host = cfg;

		Title = Localizer.Translate("Application Preferences", null);
		AddPage(new LabelEditPage(_host));

	}
	
	protected override void ApplyPages()
	{
		// The scope is null when the host has no document; a using statement accepts null and the base
		// apply still runs.
		using (var lr = _host.GetDocument()?.GetUndoStack().BeginGroup(Localizer.Translate("Application Preferences", null)))
		base.ApplyPages();
	}
}
