/*
 * Class attribute holding a pair of names, fixed at construction and read back by GetFirst and
 * GetSecond; one class may carry several.
 */
using System;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
internal sealed class DualNameAttribute : Attribute

{
	private readonly string first;

	private readonly string second;

	public DualNameAttribute(string firstName, string secondName)
	{
		first = firstName;
		second = secondName;
	}

	public string GetFirst()
	{
		return first;
	}

	public string GetSecond()
	{
		return second;
	}
}
