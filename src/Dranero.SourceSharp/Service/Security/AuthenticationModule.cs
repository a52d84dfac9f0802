using System;
using System.Web;

namespace Dranero.SourceSharp.Service.Security
{

	/// <summary>
	/// AuthenticationModule allow to secure directory from unwanted access.
	/// It's possible to configure excluded sequences, which you don't want to authenticate
	/// </summary>
	public class AuthenticationModule : IHttpModule
	{
        public void Init(HttpApplication context)
        {
            // Both lifecycle calls are forwarded unchanged to the single RequestFilterModule
            // instance this module creates.
            _implementation.Init(context);
        }

        public void Dispose()
        {
            _implementation.Dispose();
        }

		#region Private members
	
        Records.RequestFilterModule _implementation = new Records.RequestFilterModule();

        #endregion	
	}

}


namespace Records
{
    public partial class RequestFilterModule : IHttpModule
    {
        #region IHttpModule Members

        public void Dispose()
        {
        }

        /// <summary>
        /// Function initialize and attach handler
        /// </summary>
        public void Init(HttpApplication app)
        {
            // Attaching at AuthenticateRequest runs the check before the requested handler
            // executes.
            app.AuthenticateRequest += new EventHandler(OnAuthenticateRequest);
        }

        #endregion

        #region Private members
		
        /// <summary>
        /// These method names are the excluded sequences the class summary mentions. The list is
        /// fixed when the module is constructed.
        /// </summary>
        private readonly string[] _excludedSequences = new string[] {
            Strings.AuthenticationStage1Method(),
            Strings.AuthenticationStage2Method(),
            Strings.GetServiceVersionMethod(),
            Strings.GetSupportedClientVersionMethod(),
            Strings.CheckClientMethod()
        };

        #endregion
    }
}
