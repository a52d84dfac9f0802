using System.Web.Services.Protocols;

namespace Dranero.SourceSharp.Service
{
	public class UserToken : SoapHeader
	{
		/// <summary>
		/// Stays null when a request carries no such header.
		/// </summary>
		public byte[] Token = null;

		/// <summary>
		/// Constructor initialize instance
		/// </summary>
		public UserToken()
		{
            
		}

    }
}
