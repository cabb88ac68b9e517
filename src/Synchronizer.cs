using System;
using System.Collections.Generic;
using System.IO;

namespace DoublebackSync
{
	public class Synchronizer
	{
		public delegate void ThreadDoneEventHandler(int intFileCount, int intFilesCopied, int intErrors);
		public delegate void FileEventHandler(string strFolder, string strFile);

		public event ThreadDoneEventHandler ThreadDone;
		public event FileEventHandler CopyFile;
		public event FileEventHandler DeleteFile;

		public Task Task;
		public string ErrorLog;

		private int mintErrors;

		/// <summary>
		/// Makes Task.Destination a copy of Task.Source's tree, then raises ThreadDone once. A file
		/// is copied when the destination has none at its relative path, or one of another size or
		/// last-write time. Destination files with no source twin are deleted, unless the source
		/// could not be read. Each failure counts one error, is logged, and the work goes on.
		/// </summary>
		public void Synchronize()
		{
			int intFilesCopied = 0;
			mintErrors = 0;
			HashSet<string> objSourceFiles = null;
			try
			{
				objSourceFiles = RelativeFiles(Task.Source);
			}
			catch (Exception ExceptionErr)
			{
				LogError(Task.Source, ExceptionErr);
			}
			if (objSourceFiles != null)
			{
				foreach (string strFile in objSourceFiles)
				{
					FileInfo objSource = new FileInfo(Path.Combine(Task.Source, strFile));
					FileInfo objDestination = new FileInfo(Path.Combine(Task.Destination, strFile));
					if (objDestination.Exists && objDestination.Length == objSource.Length && objDestination.LastWriteTimeUtc == objSource.LastWriteTimeUtc)
					{
						continue;
					}
					try
					{
						CopyFile?.Invoke(objDestination.DirectoryName, objDestination.Name);
						objDestination.Directory.Create();
						objSource.CopyTo(objDestination.FullName, true);
						intFilesCopied = checked(intFilesCopied + 1);
					}
					catch (Exception ExceptionErr)
					{
						LogError(objSource.FullName, ExceptionErr);
					}
				}
				if (Directory.Exists(Task.Destination))
				{
					foreach (string strFile in RelativeFiles(Task.Destination))
					{
						if (objSourceFiles.Contains(strFile))
						{
							continue;
						}
						FileInfo objDestination = new FileInfo(Path.Combine(Task.Destination, strFile));
						try
						{
							DeleteFile?.Invoke(objDestination.DirectoryName, objDestination.Name);
							objDestination.Delete();
						}
						catch (Exception ExceptionErr)
						{
							LogError(objDestination.FullName, ExceptionErr);
						}
					}
				}
			}
			ThreadDone?.Invoke(objSourceFiles == null ? 0 : objSourceFiles.Count, intFilesCopied, mintErrors);
		}

		private static HashSet<string> RelativeFiles(string strFolder)
		{
			string strRoot = Path.GetFullPath(strFolder);
			HashSet<string> objFiles = new HashSet<string>();
			foreach (string strFile in Directory.GetFiles(strRoot, "*", SearchOption.AllDirectories))
			{
				objFiles.Add(strFile.Substring(strRoot.Length).TrimStart(Path.DirectorySeparatorChar));
			}
			return objFiles;
		}

		private void LogError(string strPath, Exception ExceptionErr)
		{
			mintErrors = checked(mintErrors + 1);
			File.AppendAllText(ErrorLog, DateTime.Now.ToString() + " " + strPath + ": " + ExceptionErr.Message + Environment.NewLine);
		}
	}
}
