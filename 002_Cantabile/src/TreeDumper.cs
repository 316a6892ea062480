/*
 * Base class for dumpers built around a LocationLabel. WriteIndented prints a formatted console
 * line indented four spaces per level, so level 2 gives eight spaces.
 */
using System;

abstract class TreeDumper
{
    internal TreeDumper(LocationLabel node)
    {
        this.node = node;
    }

    internal abstract void Dump(int indent);

    public static void WriteIndented(int indent, string text, params object[] args)
    {
        Console.Write(new string(' ', indent * 4));
        Console.WriteLine(text, args);
    }

    public LocationLabel node;
}
