/*
 * Splits a string into literal text segments and embedded expression segments, then renders them
 * by evaluating each expression against a script runner and joining the results. Parse returns the
 * segment list as an opaque object, and the other public methods return null or false, or do
 * nothing, when given anything else. Subscribing attaches the list to each of its expressions as a
 * visitor. A change only marks the list dirty. When the busy tracker reports that work has ended,
 * the callbacks of every dirty list run once and the dirty set is cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Topten.GuiKit;

public sealed class Expression2
{
	private abstract class Segment
	{
		public abstract string GetText(IScriptRunner runner);
	}

	private sealed class ExpressionSegment : Segment
	{
		public ExpressionEvaluator expression;

		public ExpressionSegment(ExpressionEvaluator expression)
		{
			this.expression = expression;
		}

		/// <summary>
		/// A null result renders as empty text. A failure renders as formatted error text instead
		/// of propagating, and a TargetInvocationException is unwrapped so the text shows the inner
		/// exception's message.
		/// </summary>
		public override string GetText(IScriptRunner runner)
		{
			try
			{
				object obj = expression.Evaluate(runner);
				if (obj == null)
				{
					return string.Empty;
				}
				return obj.ToString();
			}
			catch (Exception ex)
			{
				if (ex is TargetInvocationException)
				{
					ex = ((TargetInvocationException)ex).InnerException;
				}
				return string.Format(StringDecoder.GetString(1409876454), ex.Message);
			}
		}
	}

	private sealed class TextSegment : Segment
	{
		private string text;

		public TextSegment(string text)
		{
			this.text = text;
		}

		public override string GetText(IScriptRunner runner)
		{
			return text;
		}
	}

	/// <summary>
	/// Holds the parsed result and is also the visitor attached to its expressions, so a change
	/// notification can name the list that needs re-rendering.
	/// </summary>
	private sealed class SegmentList : List<Segment>, IValueVisitor
	{
		/// <summary>
		/// Stays null until the first Subscribe, and expressions are only attached after it is
		/// created.
		/// </summary>
		public List<Action> callbacks;

		private Expression2 owner;

		public SegmentList(Expression2 owner)
		{
			this.owner = owner;
		}

		void IValueVisitor.Visit(IObservableValue value)
		{
			owner.MarkDirty(this);
		}
	}

	private BusyTracker busyTracker;

	private HashSet<SegmentList> dirtyLists = new HashSet<SegmentList>();

	private Dictionary<string, List<SegmentList>> listsByName = new Dictionary<string, List<SegmentList>>((IEqualityComparer<string>)StringComparer.InvariantCultureIgnoreCase);

	public Expression2(BusyTracker busyTracker)
	{
		this.busyTracker = busyTracker;
		this.busyTracker.AddBusyEnded(OnBusyEnded);
	}

	/// <summary>
	/// Returns null only for null input, and does not wrap evaluation in Begin/EndProgress as
	/// RenderNodes does.
	/// </summary>
	public string Render(string str)
	{
		SegmentList segmentList = Parse(str) as SegmentList;
		if (segmentList == null)
		{
			return null;
		}
		StringBuilder stringBuilder = new StringBuilder();
		// Expression segments are evaluated with the busy tracker as the script runner.
		foreach (Segment item in segmentList)
		{
			stringBuilder.Append(item.GetText(busyTracker));
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Text is copied character by character until the marker string is found. The pending text is
	/// flushed, and the expression is parsed from just after the marker and must end with ')'. For
	/// example, text "a", then the marker, then "x)b" gives Text "a", Expression x and Text "b". If
	/// parsing throws or ')' is missing, the marker is kept as literal text and scanning resumes
	/// right after it.
	/// </summary>
	public object Parse(string str)
	{
		if (str == null)
		{
			return null;
		}
		StringPointer stringPointer = new StringPointer(str);
		SegmentList segmentList = new SegmentList(this);
		StringBuilder stringBuilder = new StringBuilder();
		while (!stringPointer.EOF)
		{
			if (!stringPointer.Skip(StringDecoder.GetString(1410051610)))
			{
				stringBuilder.Append(stringPointer[0]);
				stringPointer++;
				continue;
			}
			if (stringBuilder.Length > 0)
			{
				segmentList.Add(new TextSegment(stringBuilder.ToString()));
				stringBuilder.Length = 0;
			}
			// This is both the start offset handed to TryParse and the restore point used by the
			// catch block.
			int position = stringPointer.Position;
			try
			{
				ExpressionEvaluator expression = new ExpressionEvaluator(null);
				if (expression.TryParse(str, ref position))
				{
					stringPointer.Position = position;
					if (stringPointer[0] != ')')
					{
						throw new InvalidOperationException(StringDecoder.GetString(1409876474));
					}
					stringPointer++;
					segmentList.Add(new ExpressionSegment(expression));
				}
			}
			catch
			{
				stringBuilder.Append(StringDecoder.GetString(1410051610));
				stringPointer.Position = position;
			}
		}
		if (stringBuilder.Length > 0)
		{
			segmentList.Add(new TextSegment(stringBuilder.ToString()));
		}
		return segmentList;
	}

	public string RenderNodes(object nodes, IScriptRunner runner)
	{
		// A null runner falls back to the busy tracker.
		if (!(nodes is SegmentList segmentList))
		{
			return null;
		}
		busyTracker.BeginProgress();
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < segmentList.Count; i++)
		{
			Segment segment = segmentList[i];
			IScriptRunner scriptRunner;
			if (runner == null)
			{
				scriptRunner = busyTracker;
			}
			else
			{
				scriptRunner = runner;
			}
			stringBuilder.Append(segment.GetText(scriptRunner));
		}
		busyTracker.EndProgress();
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Returns false for an empty list or a single text segment, and true for a single expression
	/// segment or any list with two or more segments.
	/// </summary>
	public static bool IsDynamic(object nodes)
	{
		if (!(nodes is SegmentList segmentList))
		{
			return false;
		}
		if (segmentList.Count > 1)
		{
			return true;
		}
		if (segmentList.Count == 0)
		{
			return false;
		}
		if (segmentList[0] is TextSegment)
		{
			return false;
		}
		return true;
	}

	public string RenderWith(string str, IScriptRunner runner)
	{
		if (str == null)
		{
			return null;
		}
		object a = Parse(str);
		return RenderNodes(a, runner);
	}

	public void Subscribe(object nodes, Action callback)
	{
		if (!(nodes is SegmentList segmentList))
		{
			return;
		}
		if (segmentList.callbacks == null)
		{
			segmentList.callbacks = new List<Action>();
		}
		segmentList.callbacks.Add(callback);
		// Expressions are attached only when the first callback is added, so each list is attached
		// once however many callbacks it has.
		if (segmentList.callbacks.Count != 1)
		{
			return;
		}
		foreach (ExpressionSegment item in Enumerable.OfType<ExpressionSegment>(segmentList))
		{
			IObservableValue val = item.expression;
			val.Attach(segmentList);
		}
	}

	public void Unsubscribe(object nodes, Action callback)
	{
		if (nodes is SegmentList segmentList && segmentList.callbacks != null)
		{
			// A null callback removes all callbacks. Once none remain, the list is detached from
			// its expressions.
			if (callback == null)
			{
				segmentList.callbacks.Clear();
			}
			else
			{
				segmentList.callbacks.Remove(callback);
			}
			if (segmentList.callbacks.Count != 0)
			{
				return;
			}
			foreach (ExpressionSegment item in Enumerable.OfType<ExpressionSegment>(segmentList))
			{
				IObservableValue val = item.expression;
				val.Detach(segmentList);
			}
		}
	}

	private void OnBusyEnded()
	{
		// Because dirtyLists is a set, many changes to one list during a busy period produce a
		// single round of callbacks.
		foreach (SegmentList segmentList in dirtyLists)
		{
			foreach (Action item in segmentList.callbacks)
			{
				item();
			}
		}
		dirtyLists.Clear();
	}

	private void MarkDirty(SegmentList segmentList)
	{
		dirtyLists.Add(segmentList);
	}
}
