using System;

namespace Dranero.SourceSharp.Service
{
	/// <summary>
	/// A fault of the sign-in protocol: an expired session, or a right that the caller does not hold
	/// </summary>
	public class ProtocolFaultException : ApplicationException
	{
		public enum FaultKind
		{
			General,
			/// <summary>
			/// The caller's rights do not reach the call; reported as a permission fault
			/// </summary>
			TimedOut
		}

		/// <summary>
		/// Set only by the constructor.
		/// </summary>
		private FaultKind _errorType;

		/// <summary>
		/// errorType tells callers which kind of protocol fault this is.
		/// </summary>
		public ProtocolFaultException(string message, FaultKind errorType)
			: base(message)
		{
			_errorType = errorType;
		}

		public FaultKind ErrorType
		{
			get { return _errorType; }
		}
	}

	/// <summary>
	/// A request that the server refuses, reported with its message in the fault's detail
	/// </summary>
	public class ServerFaultException : ApplicationException
	{
		/// <summary>
		/// The message is the only payload of this fault.
		/// </summary>
		public ServerFaultException(string message)
			: base(message)
		{
		}
	}
}
