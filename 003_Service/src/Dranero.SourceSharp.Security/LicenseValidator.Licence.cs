using System;

using Dranero.SourceSharp.Common;
using Dranero.SourceSharp.Common.Security;
using Dranero.SourceSharp.Common.SQL;
using Dranero.SourceSharp.Common.Tree;

namespace Dranero.SourceSharp.Security
{
	/// <summary>
	/// Licence, activation, backup and restore
	/// </summary>
	public partial class LicenseValidator
	{
		public string PrepareActivationRequest(string name, string company)
		{
			throw new NotImplementedException();
		}

		public bool CheckActivation(string company, string name, string data)
		{
			throw new NotImplementedException();
		}

		public void UpdateLicence(string licence)
		{
			throw new NotImplementedException();
		}

		public BackupInfo[] GetBackupInfo()
		{
			throw new NotImplementedException();
		}

		public BackupInfo[] CreateBackup(string name, string description)
		{
			throw new NotImplementedException();
		}

		public BackupInfo[] DeleteBackup(string path)
		{
			throw new NotImplementedException();
		}

		public void RestoreBackup(string path, bool ignoreVersionCheck)
		{
			throw new NotImplementedException();
		}
	}
}
