using System.Collections.Generic;
using System.Diagnostics;

namespace Matrox
{
	public class RunCommand : CommandDelegate
	{
		public override int RunCommands(IEnumerable<string> commands, out List<string> response)
        {
			response = new List<string>();

			ProcessStartInfo startInfo = new ProcessStartInfo("/bin/bash");
			startInfo.CreateNoWindow = true;
			startInfo.RedirectStandardInput = true;
			startInfo.UseShellExecute = false;
			startInfo.RedirectStandardOutput = true;
			startInfo.RedirectStandardError = true;

			Process process = null;

			// Starting the process can fail intermittently, apparently a resource issue, so retry until it works.
			while (process == null)
			{
				try
				{
					process = Process.Start(startInfo);
					break;
				}
				catch
				{
				}
			}

			// Error output goes to the same pipe as the output, so it is kept in order and never fills a pipe nobody reads.
			process.StandardInput.WriteLine("exec 2>&1");

			foreach (var command in commands)
            {
                process.StandardInput.WriteLine(command);
            }

			// "exit" makes bash end after the commands, so reading stdout ends at EOF.
			process.StandardInput.WriteLine("exit");

			// Output is shown to the end user for error reporting.  If they paste into support, it should look like it is on the unit by pasting into a SSH console.

			string line = string.Empty;

			while (line != null)
			{
				line = process.StandardOutput.ReadLine();

				// Drops any echo line ending in ">exit".
				if (line != null && !line.EndsWith(">exit"))
				{
					response.Add(line);
				}
			}

			process.WaitForExit();
			process.Dispose();

			// Always returns 0; callers must check the echoed "$?" line in the response.
			return 0;
		}
    }
}
