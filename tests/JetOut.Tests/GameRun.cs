using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace JetOut.Tests
{
    /// <summary>
    /// A copy of the built game in a folder of its own, run as a user runs it: the program with
    /// an input script on standard input, its output and the files it writes read back.
    /// </summary>
    public class GameRun
    {
        /// <summary>
        /// From the end of the countdown on the sample track Lake: both laps, each out over the
        /// finish line and the checkpoint, brake, turn, and back over the finish line.
        /// </summary>
        public const string LakeLaps =
            "Up *240\nDown *60\nLeft *118\nUp *300\n" +
            "Down *60\nLeft *118\nUp *300\n" +
            "Down *60\nLeft *118\nUp *300\n";

        /// <summary>
        /// From the main menu to the countdown of a race on the first track, for one player.
        /// </summary>
        public const string OnePlayerRace = "\nEnter\n\nEnter\n\n";

        public string Folder;

        public GameRun()
        {
            Folder = Path.Combine(Path.GetTempPath(), "jetout-" + Guid.NewGuid().ToString("N"));
            string built = AppContext.BaseDirectory;
            Directory.CreateDirectory(Folder);
            foreach (string name in new string[] { "JetOut.dll", "JetOut.runtimeconfig.json", "JetOut.deps.json", "Microsoft.Xna.Framework.dll" })
            {
                File.Copy(Path.Combine(built, name), Path.Combine(Folder, name));
            }
            foreach (string file in Directory.GetFiles(Path.Combine(built, "Content"), "*", SearchOption.AllDirectories))
            {
                // The records that the tests' own HighScores write beside them are not the game's.
                if (Path.GetFileName(file) == "records.xml")
                {
                    continue;
                }
                string target = Path.Combine(Folder, Path.GetRelativePath(built, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }

        public string ContentFile(string name)
        {
            return Path.Combine(Folder, "Content", name);
        }

        /// <summary>
        /// Runs the game on the script and returns what it printed. With closeInput false the
        /// input stays open, so the game must end by itself.
        /// </summary>
        public string Run(string script, string arguments = "", bool closeInput = true)
        {
            return Run(script, null, "", arguments, closeInput);
        }

        /// <summary>
        /// Runs the first script and waits for all its shows; then, while the game still runs,
        /// lets the test change its files, and goes on with the second script.
        /// </summary>
        public string Run(string first, Action between, string second, string arguments = "", bool closeInput = true)
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet", "JetOut.dll " + arguments);
            info.WorkingDirectory = Folder;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            using (Process process = Process.Start(info))
            {
                System.Threading.Tasks.Task<string> errors = process.StandardError.ReadToEndAsync();
                StringBuilder output = new StringBuilder();
                process.StandardInput.Write(first);
                process.StandardInput.Flush();
                if (between != null)
                {
                    int shows = Lines(first).FindAll(line => line == "show").Count;
                    string line;
                    while (shows > 0 && (line = process.StandardOutput.ReadLine()) != null)
                    {
                        output.AppendLine(line);
                        if (line.StartsWith("drawn: "))
                        {
                            shows--;
                        }
                    }
                    between();
                    process.StandardInput.Write(second);
                    process.StandardInput.Flush();
                }
                if (closeInput)
                {
                    process.StandardInput.Close();
                }
                System.Threading.Tasks.Task<string> rest = process.StandardOutput.ReadToEndAsync();
                bool exited = process.WaitForExit(120000);
                if (!exited)
                {
                    process.Kill();
                }
                Assert.True(exited, "the game did not end by itself");
                Assert.True(process.ExitCode == 0, errors.Result);
                return output + rest.Result;
            }
        }

        public static List<string> Lines(string output)
        {
            return new List<string>(output.Replace("\r", "").Split('\n', StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// The texts that each show printed, in order, without its "drawn:" line.
        /// </summary>
        public static List<List<string>> Shows(string output)
        {
            List<List<string>> shows = new List<List<string>>();
            List<string> texts = new List<string>();
            foreach (string line in Lines(output))
            {
                if (line.StartsWith("drawn: "))
                {
                    shows.Add(texts);
                    texts = new List<string>();
                }
                else
                {
                    texts.Add(line);
                }
            }
            return shows;
        }

        /// <summary>
        /// The counts of the "drawn:" lines: index 0 for points, 1 for lines, 2 for triangles.
        /// </summary>
        public static List<int> Drawn(string output, int index)
        {
            List<int> counts = new List<int>();
            foreach (string line in Lines(output))
            {
                if (line.StartsWith("drawn: "))
                {
                    counts.Add(int.Parse(line.Substring(7).Split(", ")[index].Split(' ')[0]));
                }
            }
            return counts;
        }

        /// <summary>
        /// The numbers in the lines that start with the prefix, e.g. the speeds of "Speed 120 km/h".
        /// </summary>
        public static List<int> Numbers(List<string> texts, string prefix)
        {
            List<int> numbers = new List<int>();
            foreach (string line in texts)
            {
                if (line.StartsWith(prefix))
                {
                    numbers.Add(int.Parse(line.Substring(prefix.Length).Split(' ')[0]));
                }
            }
            return numbers;
        }
    }
}
