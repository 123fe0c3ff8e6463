using System;

namespace Jalsato.Ville
{
	/// <summary>
	/// One state of a StateMachine: the method that runs on each Exec while the state is current.
	/// </summary>
	public class State
	{
		private readonly Action action;

		public State(Action action)
		{
			this.action = action;
		}

		public string Name
		{
			get { return action.Method.Name; }
		}

		public void Exec()
		{
			action();
		}
	}
}
