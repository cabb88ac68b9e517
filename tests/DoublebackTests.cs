/*
 * Tests the backup two ways: in process through Synchronizer, reading its counts from ThreadDone,
 * and end to end by running the assembly that holds Synchronizer under mono with a config file and
 * checking its standard output. Each test instance creates its own new temp folder, so tests share
 * no files.
 */
using System;
using System.Diagnostics;
using System.IO;
using DoublebackSync;
using Xunit;

namespace Doubleback.Tests
{
	public class DoublebackTests
	{
		private readonly string mstrFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

		private string Write(string strFile, string strText)
		{
			string strPath = Path.Combine(mstrFolder, strFile);
			Directory.CreateDirectory(Path.GetDirectoryName(strPath));
			File.WriteAllText(strPath, strText);
			return strPath;
		}

		private static string RunProgram(string strConfigFile)
		{
			ProcessStartInfo objStart = new ProcessStartInfo("mono", "\"" + typeof(Synchronizer).Assembly.Location + "\" \"" + strConfigFile + "\"");
			objStart.UseShellExecute = false;
			objStart.RedirectStandardOutput = true;
			using (Process objProcess = Process.Start(objStart))
			{
				// Reading the redirected output to the end before WaitForExit keeps the child from
				// blocking on a full pipe.
				string strOutput = objProcess.StandardOutput.ReadToEnd();
				objProcess.WaitForExit();
				return strOutput;
			}
		}

		private int[] Synchronize(string strSource)
		{
			int[] aintCounts = null;
			Synchronizer objSync = new Synchronizer();
			objSync.Task = new Task { Source = Path.Combine(mstrFolder, strSource), Destination = Path.Combine(mstrFolder, "d") };
			objSync.ErrorLog = Path.Combine(mstrFolder, "errors.log");
			// Synchronize raises ThreadDone synchronously, so the array is set before the return;
			// it is ordered as file count, files copied, errors.
			objSync.ThreadDone += (intFileCount, intFilesCopied, intErrors) => aintCounts = new[] { intFileCount, intFilesCopied, intErrors };
			objSync.Synchronize();
			return aintCounts;
		}

		[Fact]
		public void BackupRunsEachTaskAndPrintsTotals()
		{
			Write("s1/sub/a.txt", "a");
			Write("s2/b.txt", "b");
			Write("d2/stale.txt", "old");
			string strConfigFile = Write("config.xml", "<Settings><Task Source=\"" + mstrFolder + "/s1\" Destination=\"" + mstrFolder + "/d1\" /><Task Source=\"" + mstrFolder + "/s2\" Destination=\"" + mstrFolder + "/d2\" /></Settings>");

			string strOutput = RunProgram(strConfigFile);

			Assert.Contains("Copying File: a.txt", strOutput);
			Assert.Contains("Copying File: b.txt", strOutput);
			Assert.Contains("Deleting File: stale.txt", strOutput);
			Assert.Contains("Backup Completed", strOutput);
			// Both tasks are summed: s1 and s2 hold one file each, and d1 starts empty, so 2 are
			// analyzed and 2 copied.
			Assert.Contains("2 Files Analyzed - 2 File Copied", strOutput);
			Assert.Equal("a", File.ReadAllText(Path.Combine(mstrFolder, "d1/sub/a.txt")));
			// stale.txt has no twin in s2, so the deletion pass leaves only b.txt in d2.
			Assert.Equal(new[] { Path.Combine(mstrFolder, "d2/b.txt") }, Directory.GetFiles(Path.Combine(mstrFolder, "d2")));
		}

		[Fact]
		public void OnlyNewOrChangedFilesAreCopied()
		{
			Write("s/a.txt", "a");
			Write("s/b.txt", "b");
			Assert.Equal(new[] { 2, 2, 0 }, Synchronize("s"));
			// The test expects the copies from the first run to match on size and last-write time,
			// so nothing is copied again.
			Assert.Equal(new[] { 2, 0, 0 }, Synchronize("s"));

			Write("s/b.txt", "changed");
			// The size changes from 1 byte to 7, so the copy happens whatever the timestamps are.
			Assert.Equal(new[] { 2, 1, 0 }, Synchronize("s"));
			Assert.Equal("changed", File.ReadAllText(Path.Combine(mstrFolder, "d/b.txt")));
		}

		[Fact]
		public void MissingSourceCountsAnErrorAndDeletesNothing()
		{
			Write("d/keep.txt", "keep");

			// Listing the missing folder throws, which logs one error and skips the deletion pass,
			// so d/keep.txt survives.
			Assert.Equal(new[] { 0, 0, 1 }, Synchronize("missing"));
			Assert.True(File.Exists(Path.Combine(mstrFolder, "d/keep.txt")));
			Assert.Contains("missing", File.ReadAllText(Path.Combine(mstrFolder, "errors.log")));
		}

		[Fact]
		public void ConfigLoadErrorStartsNoBackup()
		{
			foreach (string strConfigFile in new[] { Path.Combine(mstrFolder, "none.xml"), Write("empty.xml", "<Settings />") })
			{
				string strOutput = RunProgram(strConfigFile);

				Assert.Contains("*** Error loading the cofiguration file ***", strOutput);
				Assert.DoesNotContain("Backup Started", strOutput);
			}
		}
	}
}
