using System;

namespace Jalsato.Ville
{
	/// <summary>
	/// A polled state machine: each Exec runs the current state once. SwitchTo takes effect on the
	/// next Exec; after Exit, Exec does nothing and Exited is true.
	/// </summary>
	public class StateMachine
	{
		private readonly string name;
		private State current;
		private State next;

		public StateMachine(string name)
		{
			this.name = name;
		}

		public bool Exited { get; private set; }

		public bool DisableLog { get; set; }

		/// <summary>
		/// Starts the machine in the given state.
		/// </summary>
		public void Spawn(Action state)
		{
			current = new State(state);
			next = null;
			Exited = false;
			Log("spawn " + current.Name);
		}

		public void SwitchTo(Action state)
		{
			next = new State(state);
		}

		public void Exit()
		{
			Exited = true;
			next = null;
			Log("exit");
		}

		public void Exec()
		{
			if (Exited || current == null)
			{
				return;
			}
			if (next != null)
			{
				Log(current.Name + " -> " + next.Name);
				current = next;
				next = null;
			}
			current.Exec();
		}

		private void Log(string message)
		{
			if (!DisableLog)
			{
				Debug.Log("[StateMachine " + name + "] " + message);
			}
		}
	}
}
