/*
 * Draws a colour-gradient test pattern through direct immediate-mode calls into opengl32.dll.
 * Setup maps the rectangle's coordinates onto the viewport with an orthographic projection and
 * then leaves the modelview matrix current. Render clears and fills that same rectangle, so it
 * relies on Setup having run with the same rectangle.
 */
using System.Runtime.InteropServices;

namespace Topten.GuiKit.OpenGL;

internal static class TestPattern
{
	public const int GL_MODELVIEW = 0x1700;                      /* Matrix Constants */
	public const int GL_PROJECTION = 0x1701;
	public const int GL_COLOR_BUFFER_BIT = 0x0004000;           /* Clear Constants */

	[DllImport("opengl32.dll")]
	private static extern void glClear(int mode);
	[DllImport("opengl32.dll")]
	private static extern void glMatrixMode(int mode);
	[DllImport("opengl32.dll")]
	private static extern void glLoadIdentity();
	[DllImport("opengl32.dll")]
	private static extern void glOrtho(double l, double r, double b, double t, double n, double f);
	[DllImport("opengl32.dll")]
	private static extern void glBegin(int mode);
	[DllImport("opengl32.dll")]
	private static extern void glEnd();
	[DllImport("opengl32.dll")]
	private static extern void glFlush();
	[DllImport("opengl32.dll")]
	private static extern void glColor3f(float r, float g, float b);
	[DllImport("opengl32.dll")]
	private static extern void glVertex2f(float x, float y);

	public static void Setup(Rectangle r)
	{
		glMatrixMode(GL_PROJECTION);
		glLoadIdentity();
		// Vertices from glVertex2f have z of 0, which lies inside the near and far planes of -1
		// and 1, so nothing is clipped.
		glOrtho(r.Left, r.Right, r.Bottom, r.Top, -1, 1);
		glMatrixMode(GL_MODELVIEW);
	}

	public static void Render(Rectangle r)
	{
		glClear(GL_COLOR_BUFFER_BIT);
		// The corner order (top-left, bottom-left, top-right, bottom-right) gives two triangles
		// that exactly cover the rectangle, with colours blended between the corners.
		glBegin(0x5);  /* TRIANGLE_STRIP */
		glColor3f(1, 0, 0);
		glVertex2f((float)r.Left, (float)r.Top);
		glColor3f(0, 1, 0);
		glVertex2f((float)r.Left, (float)r.Bottom);
		glColor3f(0, 0, 1);
		glVertex2f((float)r.Right, (float)r.Top);
		glColor3f(1, 0, 0);
		glVertex2f((float)r.Right, (float)r.Bottom);
		glEnd();
		glFlush();
	}
}
