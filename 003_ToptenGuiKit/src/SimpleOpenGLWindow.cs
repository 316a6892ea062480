namespace Topten.GuiKit.OpenGL
{
    /// <summary>
    /// A top-level window whose client draws straight through OpenGL (override the client's
    /// OnRender), for programs that do their own drawing rather than use views
    /// </summary>
    public class SimpleOpenGLWindow : Window
    {
        public SimpleOpenGLWindow()
        {
            Content = new WindowClient()
            {
                Renderer = new OpenGLClientRenderer(),
            };
        }
    }
}
