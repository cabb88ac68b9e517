using System;
using System.Collections.Generic;
using System.Xml;

namespace DoublebackSync
{
	/// <summary>
	/// One backup task: the Source folder is backed up to the Destination folder.
	/// </summary>
	public class Task
	{
		public string Source;
		public string Destination;
	}

	public class Settings
	{
		public List<Task> Tasks = new List<Task>();

		/// <summary>
		/// Adds one task per Task element, in file order, from its Source and Destination
		/// attributes. A file with no Task throws, since there would be nothing to back up.
		/// </summary>
		public void LoadFromXml(string strFile)
		{
			XmlDocument objDocument = new XmlDocument();
			objDocument.Load(strFile);
			foreach (XmlElement objTask in objDocument.GetElementsByTagName("Task"))
			{
				Tasks.Add(new Task { Source = objTask.GetAttribute("Source"), Destination = objTask.GetAttribute("Destination") });
			}
			if (Tasks.Count == 0)
			{
				throw new Exception("The configuration file has no Task: " + strFile);
			}
		}
	}
}
