/*
 * Holds a parsed expression tree and evaluates it against a caller-supplied IScriptRunner, while
 * also acting as an observable value itself. Each evaluation records the observable results of
 * calls. Once something attaches to this evaluator, it attaches to those recorded values and
 * forwards their change notifications to its own observers, who can then read Value to re-evaluate
 * against the last context. Parse requires the whole string to form one expression, whereas
 * TryParse reads one expression from a cursor and reports where it stopped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

sealed partial class ExpressionEvaluator : IValueVisitor, IObservableValue
{
	string _strExpression;
	bool _hasError;
	ExpressionNode _root;
	Lexer _lexer;
	bool _allowVariableDeclarations;
	IScriptRunner _context;
	IScriptRunner _lastContext;
	List<IObservableValue> _observers;
	WeakReferenceList<IValueVisitor> _observableObservers;

	/// <summary>
	/// Wraps a fixed value as a constant expression and builds source text for it: doubles in the
	/// invariant culture, and strings quoted with any inner quote doubled.
	/// </summary>
	public ExpressionEvaluator(object value)
	{
		_root = new ConstantNode(value);
		if (value is double)
		{
			_strExpression = ((double)value).ToString(CultureInfo.InvariantCulture);
		}
		else if (value is string)
		{
			_strExpression = "\"" + ((string)value).Replace("\"", "\"\"") + "\"";
		}
		else
		{
			_strExpression = value.ToString();
		}
	}

	public ExpressionEvaluator(string strExpression = null)
	{
		// Null or blank text leaves no tree parsed.
		if (!string.IsNullOrWhiteSpace(strExpression))
		{
			Parse(strExpression);
		}
	}

	public bool GetAllowVariables() { return _allowVariableDeclarations; }
	public void SetAllowVariables(bool value) { _allowVariableDeclarations = value; }

	public string GetSource() { return _strExpression; }

	/// <summary>
	/// _hasError is true only while an evaluation runs, so a nested call to Evaluate on the same
	/// instance throws. The finally clears it again whether or not evaluation succeeds. Observables
	/// recorded by the previous run are detached and cleared before evaluation starts.
	/// </summary>
	public object Evaluate(IScriptRunner context)
	{
		if (_hasError)
		{
			throw new InvalidOperationException("Retrying evaluation a problematic expression is pointless");
		}

		try
		{
			_hasError = true;
			_context = context;
			// _lastContext outlives the call, unlike _context, so reading Value later re-evaluates
			// with it.
			_lastContext = context;
			ResetObservables();
			return _root.Evaluate(this);
		}
		finally
		{
			_hasError = false;
			_context = null;
		}
	}

	public void Parse(string strExpression)
	{
		_strExpression = strExpression;

		try
		{
			_lexer = new Lexer(strExpression, 0);
			_root = ParseExpression();
			// Requiring EOF rejects trailing text: "1 2" parses 1 and then throws on the second
			// literal.
			_lexer.ExpectToken(Token.EOF);
		}
		finally
		{
			// _lexer exists only during parsing, and the parse methods depend on it being set.
			_lexer = null;
		}
	}

	/// <summary>
	/// Unlike Parse, this allows trailing text and leaves _strExpression unchanged, but syntax
	/// errors still throw. For example, starting at cursor 0 in "a+b) x", parsing stops at ')' and
	/// cursor becomes 3.
	/// </summary>
	public bool TryParse(string strExpression, ref int cursor)
	{
		try
		{
			_lexer = new Lexer(strExpression, cursor);
			_root = ParseExpression();
			if (_lexer.CurrentToken == Token.EOF)
			{
				cursor = strExpression.Length;
			}
			else
			{
				cursor = _lexer.TokenPosition;
			}
			return _root != null;
		}
		finally
		{
			_lexer = null;
		}
	}

	private void AttachToObservables()
	{
		if (_observers != null)
		{
			foreach (var i in _observers)
			{
				i.Attach(this);
			}
		}
	}

	private void DetachFromObservables()
	{
		if (_observers != null)
		{
			foreach (var i in _observers)
			{
				i.Detach(this);
			}
		}
	}

	private void ResetObservables()
	{
		if (_observers != null)
		{
			DetachFromObservables();
			_observers.Clear();
		}
	}

	/// <summary>
	/// Unwraps an IObservableValue to its current Value and remembers it. It is attached at once
	/// only if this evaluator already has observers; otherwise Attach does this later.
	/// </summary>
	object RegisterObservable(object value)
	{
		var o = value as IObservableValue;
		if (o == null)
			return value;

		// Register it
		if (_observers == null)
			_observers = new List<IObservableValue>();
		_observers.Add(o);

		// Attach proxy if this expression observed
		if (_observableObservers != null && _observableObservers.Count() > 0)
		{
			o.Attach(this);
		}

		return o.Value;
	}

	// Callback from observed values, passed on to our own observers
	void IValueVisitor.Visit(IObservableValue value)
	{
		if (_observableObservers != null)
		{
			// A change in any recorded value is passed on to every observer of this evaluator.
			EnumerableExtensions2.ForEachItem<IValueVisitor>(_observableObservers.Enumerate(), NotifyObserver);
		}
	}

	object IObservableValue.Value => Evaluate(_lastContext);

	void IObservableValue.Attach(IValueVisitor observer)
	{
		// Add observer
		if (_observableObservers == null)
		{
			_observableObservers = new WeakReferenceList<IValueVisitor>();
		}
		_observableObservers.Add(observer);

		// If this is the first, attach to all observed observables
		if (_observableObservers.Count() == 1)
		{
			AttachToObservables();
		}
	}

	void IObservableValue.Detach(IValueVisitor observer)
	{
		if (_observableObservers != null)
		{
			_observableObservers.Remove(observer);
			// When the last observer leaves, this evaluator detaches from all recorded values.
			if (_observableObservers.Count() == 0)
			{
				DetachFromObservables();
			}
		}
	}

	/// <summary>
	/// Logical operators accept only real bool values, so 1 or null throws with the type name
	/// found.
	/// </summary>
	private static bool AsBool(object value)
	{
		if (value is bool)
		{
			return (bool)value;
		}
		throw new InvalidOperationException(string.Format("Expected a boolean value but found {0}", value == null ? "null" : value.GetType().Name));
	}

	private void NotifyObserver(IValueVisitor observer)
	{
		observer.Visit(this);
	}
}
