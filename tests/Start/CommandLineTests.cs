using System;
using Xunit;

namespace Tests.Start
{
    // The start's command line: a song file given to the program is the song it opens.
    public class CommandLineTests
    {
        /// <summary>
        /// The extension comes from AppEnvironment, so the test's file name is whatever the program
        /// counts as a song file.
        /// </summary>
        static string SongFile => "Song." + AppEnvironment.GetDefaultExtension();

        [Fact]
        public void SongFileOnTheCommandLineIsTheSongToOpen()
        {
            var options = new CommandLineOptions();
            Assert.True(options.ParseArguments(new[] { SongFile }));
            Assert.Equal(SongFile, options.GetInputPath());
        }

        [Fact]
        public void EveryArgumentIsTakenBeforeTheFirstFaultIsThrown()
        {
            var options = new CommandLineOptions();
            // "notes.txt" is refused, but the song file after it is still recorded. Parsing reads
            // every argument before it throws.
            Assert.Throws<InvalidOperationException>(() => options.ParseArguments(new[] { "notes.txt", SongFile }));
            Assert.Equal(SongFile, options.GetInputPath());
        }

        [Fact]
        public void SecondSongFileIsRefused()
        {
            var options = new CommandLineOptions();
            // The parse must throw when two song files are given, since only one input path can be
            // kept.
            Assert.Throws<InvalidOperationException>(() => options.ParseArguments(new[] { SongFile, "Other." + AppEnvironment.GetDefaultExtension() }));
        }
    }
}
