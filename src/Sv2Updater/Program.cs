/*
 * Starts the updater by setting global JSON converters, then preparing the directory and files
 * before loading the Windows Forms interface. Any startup exception is appended to a log file and
 * echoed to the console.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MelvaDex.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Sv2Updater
{
	internal static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		private static void Main()
		{
			try
			{
				// Set before anything else so that later JsonConvert calls using default settings
				// get these converters.
				JsonConvert.DefaultSettings = () => new JsonSerializerSettings
				{
					Converters = new List<JsonConverter> { new IsoDateTimeConverter(), new IsoTimeSpanJsonConverter() }
				};

				Matrox.MatroxCommon.FixCurrentDirectory();
				Matrox.MatroxCommon.UnblockFiles();
				WindowsFormsLoader.Load();
			}
			catch (System.Exception excep)
			{
				// Replacing ".exe" with ".log" puts the log beside the executable, so
				// Sv2Updater.exe writes to Sv2Updater.log.
				System.IO.StreamWriter writerErrors = System.IO.File.AppendText(Application.ExecutablePath.Replace(".exe", ".log"));
				writerErrors.WriteLine(excep.ToString());
				writerErrors.Close();

				System.Console.WriteLine("");
				System.Console.WriteLine("An error occurred while attempting to load the user interface:" + excep.ToString());
				System.Console.WriteLine("");
			}
		}
	}
}
