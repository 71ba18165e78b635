/*
 * Times a sequence of steps in Environment.TickCount milliseconds and builds a text report in
 * memory. Stop writes the report to '<name>.txt' beside the executing assembly.
 */
using System;
using System.Reflection;
using System.IO;

namespace JalbeVan
{
	public class PerformanceMonitor
	{
		private string m_s;
		private string m_name;
		private int m_startTick;
		private int m_lastTick;
		private bool m_append;

		void Init(string Name, bool append)
		{
			m_startTick = Environment.TickCount;
			m_lastTick = m_startTick;
			m_s = "Starting to time " + Name + "\r\n";
			m_name = Name;
			m_append = append;
		}

		public PerformanceMonitor(string Name)
		{
			Init(Name,false);
		}

		public PerformanceMonitor(string Name, bool append)
		{
			Init(Name,append);
		}

		/// <summary>
		/// Records the time since the previous Log call, or since construction for the first one.
		/// </summary>
		public void Log(string s)
		{
			m_s += s + ": " + System.Convert.ToString(Environment.TickCount - m_lastTick) + "\r\n";
			m_lastTick = Environment.TickCount;
		}

		public void Stop()
		{
			int iEnd = Environment.TickCount;
			m_s += "Total Time: " + System.Convert.ToString(iEnd - m_startTick) + "\r\n";
				string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				path = Path.Combine(path, m_name + ".txt");
				// The append flag chooses between adding to an existing file and replacing it.
				using (StreamWriter sw = new StreamWriter(path, m_append))
				{
					sw.WriteLine(m_s);
				}
		}
	}
}
