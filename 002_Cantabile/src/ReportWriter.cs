/*
 * Builds a report as a tree of MarkupElement nodes and writes it out on request. The constructor
 * creates the root, a first child holding text, a body and a header. Sections nest by pushing
 * ReportSection records whose parent links form a stack, and AddLine appends text to the section
 * on top. EndSection pops the stack, tags the section element with classes for its outcome and
 * passes any failure up to the enclosing section.
 */
using System.IO;

internal sealed class ReportWriter
{
  /// <summary>
  /// Top of the section stack; it starts as a parentless record wrapping the body.
  /// </summary>
  private ReportSection _current;
  private readonly MarkupElement _root = new MarkupElement(StringDecoder.GetString(1410004971));

  public ReportWriter()
  {
    _root.AddChild(new MarkupElement(StringDecoder.GetString(1410004976)).AddText(StringDecoder.GetString(1410004989)));
    var body = new MarkupElement(StringDecoder.GetString(1410001933));
    _root.AddChild(body);
    _current = new ReportSection { content = body };

    var header = new MarkupElement(StringDecoder.GetString(1410001946))
      .SetAttribute(StringDecoder.GetString(1410001952), StringDecoder.GetString(1410001964));
    header.AddChild(new MarkupElement(StringDecoder.GetString(1410001982))
      .SetAttribute(StringDecoder.GetString(1410001990), StringDecoder.GetString(1410057067))
      .SetAttribute(StringDecoder.GetString(1410002003), StringDecoder.GetString(1410002013))
      .AddEscapedText(StringDecoder.GetString(1410002049)));
    body.AddChild(header);
  }

  public void WriteTo(TextWriter writer)
  {
    _root.WriteTo(writer);
  }

  public void BeginSection(string title, string className)
  {
    var section = new MarkupElement(StringDecoder.GetString(1410001946));
    section.SetAttribute(StringDecoder.GetString(1410001952), className);
    section.AddChild(new MarkupElement(StringDecoder.GetString(1410001946))
      .SetAttribute(StringDecoder.GetString(1410001952), StringDecoder.GetString(1410002078))
      .AddChild(new MarkupElement(StringDecoder.GetString(1410002090)).AddClass(StringDecoder.GetString(1410002103)))
      .AddChild(new MarkupElement(StringDecoder.GetString(1410001982))
        .AddClass(StringDecoder.GetString(1410002119))
        .SetAttribute(StringDecoder.GetString(1410001990), StringDecoder.GetString(1410057067))
        .AddEscapedText(title)));

    var content = new MarkupElement(StringDecoder.GetString(1410001946))
      .SetAttribute(StringDecoder.GetString(1410001952), StringDecoder.GetString(1410002130));
    section.AddChild(content);

    _current.content.AddChild(section);
    // Clears the enclosing section's line block so that lines added after this nested section ends
    // go into a new block below it, not into the old block above it.
    _current.lines = null;
    _current = new ReportSection { parent = _current, content = content };
  }

  /// <summary>
  /// Must pair with an earlier BeginSection, because the root record has no parent. The classes go
  /// on the section element, which is the parent of the content element.
  /// </summary>
  public void EndSection(bool succeeded)
  {
    if (!_current.failed)
    {
      _current.content.GetParent().AddClass(StringDecoder.GetString(1410002140) + (succeeded ? string.Empty : StringDecoder.GetString(1410002153)));
    }
    else
    {
      _current.content.GetParent().AddClass(StringDecoder.GetString(1410002168));
    }

    if (!succeeded)
    {
      _current.content.GetParent().AddClass(StringDecoder.GetString(1410002693));
    }

    // A failure marked in a nested section makes each enclosing section report failure when it
    // ends.
    _current.parent.failed |= _current.failed;
    _current = _current.parent;
  }

  public void MarkFailed()
  {
    _current.failed = true;
  }

  public void AddLine(string format, object[] args)
  {
    AddLine(string.Format(format, args));
  }

  /// <summary>
  /// Creates the line container lazily, on the first line of a section or on the first line after a
  /// nested section.
  /// </summary>
  public void AddLine(string text)
  {
    if (_current.lines == null)
    {
      _current.lines = new MarkupElement(StringDecoder.GetString(1410002718));
      _current.content.AddChild(_current.lines);
    }

    _current.lines.AddEscapedText(text);
  }

  private sealed class ReportSection
  {
    public ReportSection parent;
    public MarkupElement content;
    public MarkupElement lines;
    public bool failed;
  }
}
