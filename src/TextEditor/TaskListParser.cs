using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Hosui.TextEditor
{
    internal static class TaskListParser
    {
        public static IEnumerable<Task> ParseTasks(IEnumerable<string> files)
        {
            List<Task> tasks = new List<Task>();

            foreach (string fullPath in files)
            {
                using (var reader = new StreamReader(fullPath, Encoding.Default))
                {
                    int lineNumber = 1;
                    bool rem = false;

                    while (reader.Peek() != -1)
                    {
                        string line = reader.ReadLine().Trim();

                        // The marker lines themselves never become tasks; ":endrem" does not start
                        // with ":rem", so the two tests do not overlap.
                        if (line.StartsWith(":rem"))
                            rem = true;
                        else if (line.StartsWith(":endrem"))
                            rem = false;
                        else if (rem || line.StartsWith("#"))
                        {
                            line = line.StartsWith("#") ? line.Substring(1).Trim() : line;    
                            if (line.StartsWith("TODO:") || line.StartsWith("UNDONE:")
                                || line.StartsWith("HACK:"))
                            {
                                tasks.Add(new Task(line, fullPath, lineNumber));
                            }
                        }

                        lineNumber++;
                    }
                }
            }

            return tasks;
        }
    }
}
