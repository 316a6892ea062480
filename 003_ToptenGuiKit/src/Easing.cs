namespace Topten.GuiKit
{
    /// <summary>
    /// Easing functions for animations: each maps the fraction of time gone (0 to 1) to the
    /// fraction of the change made
    /// </summary>
    public static class Easing
    {
        /// <summary>
        /// No easing: the change follows time evenly
        /// </summary>
        public static double None(double t) => t;
    }
}
