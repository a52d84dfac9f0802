/*
 * Forwards check-ins to the LicenseValidator that the constructor creates, passing every argument
 * through and returning its result.
 */
using System;

using Dranero.SourceSharp.Security;

namespace Records
{
	/// <summary>
	/// Hands a check-in to the manager
	/// </summary>
	public partial class CryptoKeys
	{
		private LicenseValidator _validator;

		public bool AddFileData(Guid fileID, byte[] data, int clientVersion, string comment, bool unLockAfterCheckIn)
		{
			return _validator.AddFileData(fileID, data, clientVersion, comment, unLockAfterCheckIn);
		}

		/// <summary>
		/// Here clientVersion comes before data, the reverse of AddFileData, and the validator call
		/// keeps that order.
		/// </summary>
		public bool AddFileDataTransactional(Guid fileID, int clientVersion, byte[] data, string comment, Guid tranID)
		{
			return _validator.AddFileDataTransactional(fileID, clientVersion, data, comment, tranID);
		}
	}
}
