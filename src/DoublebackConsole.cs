/*
 * Runs a console backup. Settings are loaded from an XML config file: the single command-line
 * argument if there is one, else Doubleback.Config.xml in the application directory. Each
 * configured task then runs in order on a new thread through one shared Synchronizer. The
 * ThreadDone handler adds that task's counts to static totals and starts the next task, so tasks
 * run one after another and the chain ends in BackupComplete. Copy and delete events are echoed to
 * the console.
 */
using System;
using DoublebackSync;

namespace Doubleback
{
	internal static partial class DoublebackConsole
	{
		private static int mintTotalFileCount;
		private static int mintTotalTaskCount;
		private static int mintCurrentTask;
		private static Synchronizer _mobjSync;
		private static System.Threading.Thread mobjThread;

		private static int mintErrors;
		private static int mintFilesAnalyzed;
		private static int mintFilesCopied;

		private static DateTime mdtStartDateTime;
		private static DateTime mdtEndDateTime;
		//=========================================
		public static string gstrConfigFile;
		public static Settings gobjSettings;
		//=========================================

		static DoublebackConsole()
		{
			gstrConfigFile = "";
			mintCurrentTask = 0;
			mobjSync = new Synchronizer();
		}

		/// <summary>
		/// Assign only through this property: the setter detaches the handlers from the old
		/// instance before attaching them to the new one, so a replaced Synchronizer never keeps
		/// firing into these methods.
		/// </summary>
		private static Synchronizer mobjSync
		{
			get
			{
				return _mobjSync;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set
			{
				if (_mobjSync != null)
				{
					_mobjSync.ThreadDone -= mobjSync_ThreadDone;
					_mobjSync.DeleteFile -= mobjSync_DeleteFile;
					_mobjSync.CopyFile -= mobjSync_CopyFile;
				}
				_mobjSync = value;
				if (_mobjSync != null)
				{
					_mobjSync.ThreadDone += mobjSync_ThreadDone;
					_mobjSync.DeleteFile += mobjSync_DeleteFile;
					_mobjSync.CopyFile += mobjSync_CopyFile;
				}
			}
		}

		/// <summary>
		/// Runs from ThreadDone, so it executes on the finished task's worker thread. With 3 tasks
		/// the index goes 0→1→2, and the step to 3 (3 &gt;= 3) ends the run.
		/// </summary>
		private static void MoveToNextTask()
		{
			mintCurrentTask = checked(mintCurrentTask + 1);
			if (mintCurrentTask >= gobjSettings.Tasks.Count)
			{
				BackupComplete();
			}
			else
			{
				ProcessCurrentTask();
			}
		}

		/// <summary>
		/// Runs the current task on mobjThread, logging its errors beside the config file with the
		/// extension .log; its ThreadDone starts the next task.
		/// </summary>
		private static void ProcessCurrentTask()
		{
			mobjSync.Task = gobjSettings.Tasks[mintCurrentTask];
			// ChangeExtension swaps only the last extension, so Doubleback.Config.xml gives
			// Doubleback.Config.log.
			mobjSync.ErrorLog = System.IO.Path.ChangeExtension(gstrConfigFile, ".log");
			mobjThread = new System.Threading.Thread(mobjSync.Synchronize);
			mobjThread.Start();
		}

		private static void BackupStart()
		{
			mdtStartDateTime = Microsoft.VisualBasic.DateAndTime.Now;

			Console.WriteLine("Backup Started " + mdtStartDateTime.ToString());
			Console.WriteLine("================================");

			mintErrors = 0;
			mintFilesAnalyzed = 0;
			mintFilesCopied = 0;

			// Reset so every run starts from the first task.
			mintCurrentTask = 0;
			ProcessCurrentTask();
		}

		private static void BackupComplete()
		{
			mdtEndDateTime = Microsoft.VisualBasic.DateAndTime.Now;

			// The summary with file counts prints only when no task reported an error.
			if (mintErrors > 0)
			{
				Console.WriteLine("*** There were errors processing one or more of the tasks.  Please check the error log for detail. ***");
			}
			else
			{
				Console.WriteLine("================================");
				Console.WriteLine("Backup Completed " + mdtEndDateTime.ToString());
				Console.WriteLine(mintFilesAnalyzed.ToString() + " Files Analyzed - " + mintFilesCopied.ToString() + " File Copied");
			}
		}

		private static void mobjSync_CopyFile(string strFolder, string strFile)
		{
			Console.WriteLine("Copying File: " + strFile);
		}

		private static void mobjSync_DeleteFile(string strFolder, string strFile)
		{
			Console.WriteLine("Deleting File: " + strFile);
		}

		private static void mobjSync_ThreadDone(int intFileCount, int intFilesCopied, int intErrors)
		{
			// The checked sums throw OverflowException instead of wrapping if a total passes
			// int.MaxValue.
			mintErrors = checked(mintErrors + intErrors);
			mintFilesAnalyzed = checked(mintFilesAnalyzed + intFileCount);
			mintFilesCopied = checked(mintFilesCopied + intFilesCopied);

			MoveToNextTask();
		}

		[STAThread]
		public static void Main()
		{
			// Display welcome mesage
			Console.WriteLine("Doubleback Console Version " + My.MyProject.Application.Info.Version.ToString());

			try
			{
				SetGlobalVariables();
				// Initialize Settings Object and load config file
				gobjSettings = new Settings();
				gobjSettings.LoadFromXml(gstrConfigFile);
			}
			catch (Exception ExceptionErr)
			{
				// A problem occured loading the settings file
				// Display error message
				Console.WriteLine("*** Error loading the cofiguration file ***");
				Console.WriteLine(ExceptionErr.Message);
				// Returning here skips BackupStart, so no task runs without loaded settings.
				return;
			}

			// Start the Backup
			BackupStart();
		}

		public static void SetGlobalVariables()
		{
			gstrConfigFile = My.MyProject.Application.Info.DirectoryPath + "\\Doubleback.Config.xml";
			// Only exactly one argument overrides the default path. Zero arguments, or two or
			// more, keep the file in the application directory.
			if (My.MyProject.Application.CommandLineArgs.Count == 1)
			{
				gstrConfigFile = My.MyProject.Application.CommandLineArgs[0];
			}
		}
	}
}
