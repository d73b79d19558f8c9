/*
 * Runs the built Example.dll as a separate dotnet process, types a script into standard input and
 * checks the printed screens. Both runs share one fresh PERSISTENT_DATA_PATH folder, so the second
 * run shows what the first one saved.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// The start program, run as its user runs it: typed actions in, the screens it prints out.
public class ExampleTests {
	/// <summary>
	/// Input is closed so the program sees its end. Output is read fully before WaitForExit, so a
	/// full pipe cannot stall both processes.
	/// </summary>
	static string Run(string dataFolder, string input) {
		ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll")) {
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
		};
		start.Environment["PERSISTENT_DATA_PATH"] = dataFolder;
		using (Process example = Process.Start(start)) {
			example.StandardInput.Write(input);
			example.StandardInput.Close();
			string output = example.StandardOutput.ReadToEnd();
			example.WaitForExit();
			return output;
		}
	}

	[Fact]
	public void ASessionShowsEachResultAndTheNextRunGoesOn() {
		// A new GUID per run keeps earlier runs' data out.
		string data = Path.Combine(Path.GetTempPath(), "example-test-" + Guid.NewGuid().ToString("N"));
		string first = Run(data, "open 1\nhint\nmove 1 1 down\nmove 1 3 down\nmove 1 2 down\npass\nrank\nname Ann\nrank\nlevels\nopen 1\n"
			+ "restart\nreplay\nlevels\npull end\nbuy\nmusic off\nfly\n");
		Assert.Contains("hint: move piece G Down", first);
		Assert.Contains("  1 FBBI\n", first);
		Assert.Contains("level 1 First Steps | steps 2 | best 0", first);
		// The step count arrives inside a rich-text colour tag.
		Assert.Contains("[PageEnd]\n  Level passed in <color=#FF0000FF>2</color> steps!", first);
		Assert.Contains("[PageInput]\n  Enter your name", first);
		Assert.Contains("[PageRank]\n  Leaderboard", first);
		Assert.Contains("level 1 First Steps | steps 0 | best 2", first);
		Assert.Contains("replay of Ann, 2 steps\n  move 1 1 Down\n  move 1 3 Down\n  move 1 2 Down\nreplay ended at step 2", first);
		Assert.Contains("  15 | Grand Exit | best - | locked", first);
		Assert.Contains("[PageDialog]\n  The purchase did not go through.", first);
		Assert.Contains("actions: open N", first);

		string second = Run(data, "open 1\npull start\nopen 1\n");
		// The open count, the music setting and the level unlocked by the pass all carry over.
		Assert.Contains("==== user Ann | opened 2 times | music off | sound on | unlocked up to level 2", second);
		// Only text before the first "> open 1" is searched, so this must be in the list printed
		// at start.
		Assert.Contains("  6 | Wide Gate | best - | locked", second.Substring(0, second.IndexOf("> open 1")));
		Assert.Contains("level 1 is not in the list", second);
		Assert.Contains("level 1 First Steps | steps 0 | best 2", second);
	}
}
