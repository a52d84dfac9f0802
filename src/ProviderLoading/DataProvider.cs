using System;

namespace ProviderLoading
{
    #region ApplicationException classes
    
    public class ConfigurationReadException : ApplicationException {
        public ConfigurationReadException() {}
    }
    
    public class ProviderNotFoundException : ApplicationException {
        public ProviderNotFoundException() {}
    }
    
    #endregion
    
	/// <summary>
	/// Loads the data provider named in the application configuration.
	/// </summary>
	public class ProviderFactory
	{
		/// <summary>
		/// Set only by the static constructor and left unchanged afterwards.
		/// </summary>
		private static ICacheStore dataProvider;

		private ProviderFactory()
		{
		}

		/// <summary>
		/// The data provider that the configuration names
		/// </summary>
		public static ICacheStore DataProvider
		{
			get { return dataProvider; }
		}

		/// <summary>
		/// Instantiates the object responsible for accessing the data store.
		/// </summary>
		static ProviderFactory()
		{
            // The static constructor runs once. If it throws, every later use of ProviderFactory
            // throws a TypeInitializationException.
            string configItem;

            try
            {
                // A missing key gives null rather than an exception. Path.Combine then rejects
                // that null when the assembly path is built.
                configItem = System.Configuration.ConfigurationSettings.AppSettings[ConfigConstants.DataProviderName()];
            }
            catch
            {
                throw new ConfigurationReadException();
            }

			// Loads the file named in the configuration file and creates the first class
			// in it that implements ICacheStore. If no such class exists then an exception
			// is thrown.
			System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadFrom(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, (System.AppDomain.CurrentDomain.SetupInformation.PrivateBinPath ?? ConfigConstants.EmptyPath()), configItem));
			// The first matching class in GetTypes order wins; any later implementations are
			// ignored.
			foreach (Type type in assembly.GetTypes())
			{
				if (type.IsClass)
				{
					foreach (Type interfaceType in type.GetInterfaces())
					{
						// GetInterfaces also lists inherited interfaces, so a class inheriting
						// ICacheStore from a base class matches.
						if (interfaceType == typeof(ICacheStore))
						{
							// CreateInstance needs a public parameterless constructor on the
							// chosen class.
							dataProvider = (ICacheStore)assembly.CreateInstance(type.FullName);
							return; 
						}
					}

				}
			}

            // Reached only when no class in the assembly implements ICacheStore.
            throw new ProviderNotFoundException();
		}
	}
    
    #region Attributes
    
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
        public ServiceAttribute() { }
    }

    public class LabelAttribute : Attribute
    {
        private string transactionName = null;
        public LabelAttribute(string s) 
        {
            transactionName = s;
        }
    }

    public class TagAttribute : Attribute
    {
        private string name = null;
        public TagAttribute(string s) 
        {
            name = s;
        }
    }
    
    public class MarkerAttribute : Attribute
    {
        public MarkerAttribute() { }
    }
    
    public class CacheableAttribute : Attribute
    {
        public CacheableAttribute() { }
    }
    
    /// <summary>
    /// AllowMultiple lets one assembly declare several routes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class RouteAttribute : Attribute
    {
        private string route = string.Empty;
        public RouteAttribute(string s)
        {
            route = s;
        }
    }
    
    #endregion
    
    #region Enums
    
    /// <summary>
    /// The values are explicit, so reordering the members does not change them.
    /// </summary>
    public enum CacheMode
    {
        Disabled = 0,

        Memory = 1,

        Persistent = 2,
    }
    
    #endregion
}
