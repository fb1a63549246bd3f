/*
 * Checks TaskListParser.ParseTasks against small .kis files written to a temporary folder. xUnit
 * makes a new instance for each test and calls Dispose afterwards, so each test gets its own
 * random folder, which is then deleted with its contents. Each result is flattened to a
 * file:line:description string, so one assertion checks both order and content.
 */
using System;
using System.IO;
using System.Linq;
using Hosui.TextEditor;
using Xunit;

namespace Hosui.Tests
{
    public class TaskListParserTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public TaskListParserTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private string Write(string name, params string[] lines)
        {
            string path = Path.Combine(_dir, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>
        /// Lines are one-based in the expected strings.
        /// </summary>
        private static string[] Parse(params string[] files)
        {
            return TaskListParser.ParseTasks(files)
                .Select(t => string.Format("{0}:{1}:{2}", t.FileName, t.Line, t.Description)).ToArray();
        }

        [Fact]
        public void ListsTasksOfEachFileWithOneBasedLines()
        {
            string a = Write("a.kis",
                "# TODO: greet",
                "word : hello",
                ":rem",
                "UNDONE: farewell",
                "# HACK: fix later",
                ":endrem");
            string b = Write("b.kis", "", "#HACK: spacing");

            Assert.Equal(new[]
            {
                "a.kis:1:TODO: greet",
                "a.kis:4:UNDONE: farewell",
                "a.kis:5:HACK: fix later",
                "b.kis:2:HACK: spacing",
            }, Parse(a, b));
        }

        [Fact]
        public void MarkerLinesAndOtherWordsAreNotTasks()
        {
            string a = Write("a.kis",
                ":rem TODO: on the marker",
                "# NOTE: not a task",
                "# todo: lower case",
                "# see TODO: later",
                ":endrem TODO: on the end marker");

            Assert.Empty(Parse(a));
        }

        [Fact]
        public void OutsideRemBlockALineNeedsTheHash()
        {
            string a = Write("a.kis",
                "TODO: no hash",
                ":rem",
                ":endrem",
                "HACK: after the block",
                "  # UNDONE: indented");

            Assert.Equal(new[] { "a.kis:5:UNDONE: indented" }, Parse(a));
        }
    }
}
