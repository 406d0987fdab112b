using System;

namespace StateMachine
{
	/// <summary>
	/// Represents a machine with internal state.
	/// </summary>
	/// <typeparam name="T">
	/// Enumeration specifying the machine states.
	/// </typeparam>
	public class Machine<T> where T : struct, IConvertible
	{
		/// <summary>
		/// The current state of the machine.
		/// </summary>
		protected T _currentState;
		
		/// <summary>
		/// Initializes a new instance of the StateMachine.Machine class.
		/// </summary>
		public Machine()
		{
			if (!typeof(T).IsEnum) {
				throw new ArgumentException("T must be an enumeration");
			}
		}
		
		/// <summary>
		/// Input a symbol from the machine's alphabet.
		/// </summary>
		/// <param name="input">
		/// The symbol to enter.
		/// </param>
		/// <returns>
		/// The new state of the machine.
		/// </returns>
		public virtual T InOut(T input)
		{
			_currentState = input;
			return input;
		}
	}
}
