/*
 * Handles unhandled errors for the web service. Application_Error takes the last server error and
 * turns a ProtocolFaultException into a SoapSecurityException. PrepareException leaves SOAP and
 * security faults as they are and wraps any other error in an ApplicationException. WriteException
 * then finds a loaded assembly by name, builds a protocol object through a factory type found by
 * reflection, and asks it to write the fault to the response. The reflected factory type, create
 * method and service type are cached in static fields after the first lookup. If the write
 * succeeds the error is cleared; otherwise the prepared exception is thrown again.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Web;
using System.Web.SessionState;
using System.Web.Services.Protocols;
using System.Reflection;

namespace Dranero.SourceSharp.Service
{
	public class Global : System.Web.HttpApplication
	{
        /// <summary>
        /// These static fields are shared by every Global instance and filled in by WriteException
        /// the first time it finds the assembly.
        /// </summary>
        private static Type _factoryType;
        private static Type _serviceType;
        private static MethodInfo _createMethod;
        /// <summary>
        /// Once this is true the cached values are reused, even if a lookup returned null.
        /// </summary>
        private static bool _initialized = false;

		public Global()
		{
            InitializeComponent();
		}

		protected void Application_Start(Object sender, EventArgs e)
		{
		}
 
		protected void Session_Start(Object sender, EventArgs e)
		{

		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_EndRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_AuthenticateRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_Error(Object sender, EventArgs e)
		{
			Exception exc = Server.GetLastError();
		    
			// The inner exception is kept when the fault is converted, so the original cause is
			// still reachable.
			if (exc is ProtocolFaultException)
			{
				ProtocolFaultException se = (ProtocolFaultException)exc;
				exc = new Security.SoapSecurityException(se.Message, se.InnerException);
			}
			
			if (exc != null && WriteException(PrepareException(exc)))
			{
				Server.ClearError();
			} 
			else if (exc != null) 
			{
				// Reached when writing did not handle the error, so the prepared exception goes
				// back to ASP.NET.
				throw PrepareException(exc);
			}
		}

		protected void Session_End(Object sender, EventArgs e)
		{

		}

		protected void Application_End(Object sender, EventArgs e)
		{

		}
        #region Web Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
		#endregion

        private Exception PrepareException(Exception e)
        {
            // GetBaseException returns the innermost exception, so a SoapException wrapped inside
            // another exception also passes through unchanged.
            if (e is ProtocolFaultException ||
                e is Security.SoapSecurityException ||
                e is Security.SecurityException ||
                e is SoapException ||
                e.GetBaseException() is SoapException) { return e; }
            // Any other error is wrapped, and its message comes from
            // ServiceException.BuildErrorReport.
            return new ApplicationException(ServiceException.BuildErrorReport(e));
        }

		private bool WriteException(Exception err)
		{
			bool handled = false;

			try
			{
				Assembly asm = null;
				foreach (Assembly candidate in AppDomain.CurrentDomain.GetAssemblies())
				{
					// The assembly's full name is lowercased before the search, so the name from
					// Strings.WebServicesAssemblyName can only match if it has no capital letters.
					if (candidate.FullName.ToLower().IndexOf(Strings.WebServicesAssemblyName()) > -1)
					{
						asm = candidate;
						break;
					}
				}

				//	Get class used for error processing
				if (asm != null)
				{
                    if (!_initialized) { 
                        _factoryType = asm.GetType(Strings.ProtocolFactoryTypeName());
                        // If the factory type is not found, this line throws before _initialized
                        // is set. The catch below then returns false, and the lookup runs again on
                        // the next error.
                        _createMethod = _factoryType.BaseType.GetMethod(Strings.CreateMethodName(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                        _serviceType = typeof(Service);
                        _initialized = true;
                    }
					if (_factoryType != null)
					{
                        object factory = System.Activator.CreateInstance(_factoryType);
                        if (_createMethod != null && _serviceType != null)
                        {
                            // The create method is called with the service type, the current
                            // context, the request, the response and false.
                            object protocol = _createMethod.Invoke(factory, new object[]{_serviceType, System.Web.HttpContext.Current, this.Request, this.Response, false});

                            if (protocol != null)
                            {
                                object written = protocol.GetType().InvokeMember(Strings.WriteExceptionMethodName(), BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, protocol, new object[]{err, this.Response.OutputStream});
                                // The write method's return value is treated as a bool, and only
                                // true counts as handled.
                                if ((written != null) && (bool)written)
                                {
                                    handled = true;
                                    Server.ClearError();
                                    Response.Flush();
                                    // Ending the response here makes the flushed fault the whole
                                    // reply.
                                    Response.End();
                                }
                            }
                        }
					}
				}
			}
            catch { }

			// Any reflection failure above is swallowed, so handled stays false and
			// Application_Error throws the error again.
			return handled;
		}
	}
}
