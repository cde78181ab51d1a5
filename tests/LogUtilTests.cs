using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Torvator;
using UnityEngine;
using Xunit;

// One class, so its tests run one at a time: they redirect the console and share LogUtil's state.
public class LogUtilTests
{
	private static readonly String dir = Path.Combine(Path.GetTempPath(), "logutil-" + Guid.NewGuid());

	static LogUtilTests()
	{
		// LogUtil reads its folder once, when it is first touched: here, before a test sets the platform.
		Application.dataPath = dir;
		LogUtil.EnableLog(true);
	}

	private static String Capture(Action log)
	{
		TextWriter console = Console.Out;
		StringWriter writer = new StringWriter();
		Console.SetOut(writer);
		try
		{
			log();
		}
		finally
		{
			Console.SetOut(console);
		}
		return writer.ToString();
	}

	private static readonly Action logAll = () =>
	{
		LogUtil.LogInfo("Tag", "info");
		LogUtil.LogWarn("Tag", "warn");
		LogUtil.LogError("Tag", "error");
	};

	private static void WaitFor(Func<Boolean> done)
	{
		for (int i = 0; i < 200 && !done(); i++)
		{
			Thread.Sleep(50);
		}
		Assert.True(done());
	}

	[Fact]
	public void EachLevelPrintsDateLetterTagAndMessage()
	{
		String printed = Capture(logAll);

		Assert.Matches(@"(?m)^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d I/Tag: info$", printed);
		Assert.Matches(@"(?m)^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d W/Tag: warn$", printed);
		Assert.Matches(@"(?m)^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d E/Tag: error$", printed);
	}

	[Fact]
	public void DebugOffHidesInfoAndWarnButNotErrorAndLogOffHidesAll()
	{
		LogUtil.EnableDebug(false);
		String debugOff = Capture(logAll);
		LogUtil.EnableDebug(true);
		LogUtil.EnableLog(false);
		String logOff = Capture(logAll);
		LogUtil.EnableLog(true);

		Assert.DoesNotContain("info", debugOff);
		Assert.DoesNotContain("warn", debugOff);
		Assert.Contains("E/Tag: error", debugOff);
		Assert.Equal("", logOff);
	}

	[Theory]
	[InlineData(RuntimePlatform.LinuxPlayer, "/var/app/Game.app/Data")]
	[InlineData(RuntimePlatform.Android, "/persistent")]
	[InlineData(RuntimePlatform.IPhonePlayer, "/var/app/Documents")]
	public void FolderFollowsThePlatform(RuntimePlatform platform, String expected)
	{
		Application.platform = platform;
		Application.dataPath = "/var/app/Game.app/Data";
		Application.persistentDataPath = "/persistent";

		Assert.Equal(expected, LogUtil.GetFilePath());
	}

	// The writer thread ends for good at ExitThread, so all that needs it runs here in sequence.
	[Fact]
	public void WriterAppendsRollsOverAndWritesAllQueuedLinesBeforeItEnds()
	{
		String log = Path.Combine(dir, DateTime.Now.ToString("yyyy-MM-dd") + "-unity.log");
		String big = new String('x', 6 * 1024 * 1024);
		Thread writeThread = (Thread)typeof(LogUtil).GetField("writeThread", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		// Captured only to keep the big lines off the test's console.
		Capture(() =>
		{
			LogUtil.EnableLogWriter(true);

			LogUtil.LogInfo("Tag", "first");
			WaitFor(() => File.Exists(log) && File.ReadAllText(log).Contains("I/Tag: first"));

			// Each line is logged a little after the writer takes the one before, often as it ends its pass.
			Queue<String> queue = (Queue<String>)typeof(LogUtil).GetField("msgQueue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			for (int i = 0; i < 10000; i++)
			{
				System.Diagnostics.Stopwatch taken = System.Diagnostics.Stopwatch.StartNew();
				while (queue.Count > 0 && taken.ElapsedMilliseconds < 5000) { }
				Assert.Empty(queue);
				Thread.SpinWait(i % 100);
				LogUtil.LogInfo("Tag", "line " + i);
			}
			WaitFor(() => File.ReadAllText(log).Contains("I/Tag: line 9999"));

			// While another program holds the file, the writer reports it, and its line is written later.
			StringWriter printed = new StringWriter();
			Console.SetOut(printed);
			using (File.Open(log, FileMode.Open, FileAccess.Read, FileShare.None))
			{
				LogUtil.LogInfo("Tag", "held");
				WaitFor(() => { lock (Console.Out) return printed.ToString().Contains(log); });
			}
			LogUtil.LogInfo("Tag", "released");
			WaitFor(() => File.ReadAllText(log).Contains("I/Tag: held"));

			LogUtil.LogInfo("Tag", big);
			WaitFor(() => File.Exists(log + ".1.BAK") && new FileInfo(log).Length == 0);
			Assert.Contains("I/Tag: first", File.ReadAllText(log + ".1.BAK"));

			LogUtil.LogInfo("Tag", big);
			WaitFor(() => File.Exists(log + ".2.BAK") && new FileInfo(log + ".2.BAK").Length > big.Length);

			// The lines below are queued while the writer waits, as at a game's last lines.
			WaitFor(() => writeThread.ThreadState == ThreadState.WaitSleepJoin);
			logAll();
			LogUtil.ExitThread();
			Assert.True(writeThread.Join(10000));
			Assert.Equal(3, File.ReadAllLines(log).Length);
		});
		Directory.Delete(dir, true);
	}
}
