/*
 * Delegate that runs a batch of commands and returns collected response lines.
 */
using System;
using System.Collections.Generic;

namespace Matrox
{
    public delegate int RunCommands(IEnumerable<String> commands, out List<String> response);
}
