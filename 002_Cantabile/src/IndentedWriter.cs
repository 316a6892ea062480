/*
 * Writes lines to a TextWriter with two spaces of indent per level; until SetIndentLevel is
 * called, lines have no prefix.
 */
using System.IO;

internal sealed class IndentedWriter
{
	public IndentedWriter(TextWriter textWriter)
	{
		this.textWriter = textWriter;
	}

	public int GetIndentLevel()
	{
		return indent;
	}

	public void SetIndentLevel(int val)
	{
		indent = val;
		// Level 3 gives a six-space prefix.
		prefix = new string(' ', indent * 2);
	}

	public void WriteLine(string txt)
	{
		textWriter.Write(prefix);
		textWriter.WriteLine(txt);
	}

	public void WriteLine(string text, object[] args)
	{
		WriteLine(string.Format(text, args));
	}

	TextWriter textWriter;
	int indent;
	string prefix;
}
