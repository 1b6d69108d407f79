/*
 * Composite command that executes its children in insertion order and undoes them in reverse
 * order.
 */
using System.Collections.Generic;
using System.Linq;

namespace PrimeFramework.Statement.Command
{
	public class MacroCommand : ICommand
	{
		private readonly List<ICommand> _cmds;

		public MacroCommand()
		{
			_cmds = new List<ICommand>();
		}

		public void Add(ICommand cmd)
		{
			_cmds.Add(cmd);
		}

		public void Remove(ICommand cmd)
		{
			_cmds.Remove(cmd);
		}

		public void Execute()
		{
			_cmds.ForEach(command =>
			{
				command.Execute();
			});
		}

		public void Unexecute()
		{
			// AsEnumerable selects LINQ's Reverse, which returns a reversed sequence instead of
			// reversing the list in place.
			_cmds.AsEnumerable().Reverse().ToList().ForEach(command =>
			{
				command.Unexecute(); 
			});
		}
	}
}
