/*
 * Declares an empty class whose constructor takes no arguments and does nothing.
 */
namespace Win32
{
	class Modules
	{
		public Modules()
		{
		}
	}
}
