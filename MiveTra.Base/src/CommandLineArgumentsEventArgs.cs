/*
 * Wraps a sequence of command-line argument strings as event data, fixed at construction and
 * exposed through Args.
 */
using System;
using System.Collections.Generic;

namespace MiveTra.Base
{
	public class CommandLineArgumentsEventArgs : EventArgs
	{
		public CommandLineArgumentsEventArgs(IEnumerable<string> args)
		{
			this.Args = args;
		}

		public IEnumerable<string> Args { get; private set; }
	}
}
