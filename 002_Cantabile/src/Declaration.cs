/// <summary>
/// A node of the automation tree the program presents of its windows (WindowListing): a window's
/// entry lists these for its views (ViewWrapper).
/// </summary>
public abstract class Declaration
{
}
