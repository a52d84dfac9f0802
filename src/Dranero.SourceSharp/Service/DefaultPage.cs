using System;
using System.ComponentModel;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dranero.SourceSharp.Security;

namespace Dranero.SourceSharp.Service
{
	public class DefaultPage : System.Web.UI.Page
	{	
		public string GetVersion()
		{
			return Assembly.GetExecutingAssembly().GetName().Version.ToString();
		}

		public string GetServiceAddress()
		{
			// Lower-cased so the result does not vary with the casing of the machine name or
			// application path.
			return (Context.Server.MachineName + Context.Request.ApplicationPath).ToLower();
		}

		public string GetSiteAddress()
		{
			return TextHelper.SiteAddress;
		}

		public string GetVersionDescription()
		{
			// Any exception from the validator, of any type, selects the free label. Only a call
			// that returns normally selects the full label.
			try
			{
				//test security
				new LicenseValidator().FromEncoded(Guid.Empty, new byte[0]);
				return Strings.FullVersionLabel();
			}
			catch
			{
				return Strings.FreeVersionLabel();
			}
		}

		void Page_Load(object sender, System.EventArgs e)
		{

		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(Page_Load);
		}
		#endregion
	}
}
