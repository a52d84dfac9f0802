// Stand-in for the vendor's licence check. The vendor checks licence texts and activation data with a
// key that this server does not hold and does not make, so this stand-in refuses everything: no licence
// is ever in force and the service stays the free single-user version.
namespace Dranero.SourceSharp.Security
{
	internal static class VendorLicenceCheck
	{
		/// <summary>
		/// True when the vendor accepts the data; the stand-in never does
		/// </summary>
		internal static bool Accepts(params string[] data)
		{
			return false;
		}
	}
}
