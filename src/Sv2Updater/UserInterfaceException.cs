using System;

namespace Sv2Updater
{
	/// <summary>
	/// Exception that is carried when an exception is raised from the user interface.
	/// </summary>
	public class UserInterfaceException : System.Exception
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public UserInterfaceException() : base ()
		{
		}
		
		/// <summary>
		/// Constructor with the message of the exception.
		/// </summary>
		/// <param name="message">The exception's message.</param>
		public UserInterfaceException(string message) : base (message)
		{
		}
		/// <summary>
		/// Constructor with the exception that caused the exception.
		/// </summary>
		/// <param name="message">The exception's message.</param>
		/// <param name="inner">The exception that caused this one.</param>
		public UserInterfaceException(string message, System.Exception inner) : base(message, inner)
		{
		}
	}
}
