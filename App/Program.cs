using System;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

// The program's start. The classes it creates (command line, crash handling, the application
// object, the main window) come into it as their parts come into the build.
static partial class Program
{
    static int Main(string[] args)
    {
        Console.Error.WriteLine("The start is not there yet: the main window's parts are still held out of the build.");
        return 1;
    }
}
