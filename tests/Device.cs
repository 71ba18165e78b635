using System;
using System.IO;
using System.Windows.Forms;
using JalbeVan;

namespace Tests
{
	// A fresh device for each test: a copy of the device stand-in's seed data, its own log, the phone's command file.
	public static class Device
	{
		public static string Folder;
		public static string Log;
		public static string Phone = Path.Combine(Path.GetTempPath(), "mellato-phone-" + System.Diagnostics.Process.GetCurrentProcess().Id);
		static string Bin = Path.GetDirectoryName(typeof(Device).Assembly.Location);

		public static void Fresh()
		{
			Folder = Path.Combine(Path.GetTempPath(), "mellato-device-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Folder);
			foreach (string f in Directory.GetFiles(Path.Combine(Bin, "device-seed")))
				File.Copy(f, Path.Combine(Folder, Path.GetFileName(f)));
			Log = Path.Combine(Folder, "log.txt");
			File.WriteAllText(Log, "");
			File.WriteAllText(Phone, "");
			Environment.SetEnvironmentVariable("WINCE_DEVICE", Folder);
			Environment.SetEnvironmentVariable("WINCE_LOG", Log);
			Environment.SetEnvironmentVariable("WINCE_PHONE", Phone);
			foreach (string f in new string[] { "settings.txt", "speeddial.txt", "theme.txt", "Pelroren Telly.dll" })
				File.Delete(Path.Combine(Bin, f));
		}

		public static string LogText { get { return File.ReadAllText(Log); } }

		public static void Network(string command)
		{
			File.AppendAllText(Phone, command + "\n");
		}

		// Lets timers and the device's messages run for a while.
		public static void Run(int milliseconds)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (DateTime.Now < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		public static PelrorenPagesEngine Engine(DeviceForm form, bool singleApp)
		{
			form.Show();
			Application.DoEvents();
			return new PelrorenPagesEngine(form, form.Dummy, singleApp, "splash.gif", 240, 294, "MellaTo", null);
		}
	}
}
