using System.Collections.Generic;

namespace Matrox
{
	/// <summary>
	/// Runs shell commands, giving back their output lines.
	/// </summary>
	public abstract class CommandDelegate
	{
		/// <summary>
		/// Runs the commands, returning an int status and the output lines through response.
		/// </summary>
		public abstract int RunCommands(IEnumerable<string> commands, out List<string> response);
	}
}
