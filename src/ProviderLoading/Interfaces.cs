using System.Data;
using System.Collections;

namespace ProviderLoading
{
    #region Structures
	public interface ICacheRegion
	{
        void Merge(ICacheRegion value);

        void Reset();

		string Key
		{
			get;
		}

		IList Items
		{
			get;
		}
	}

	public interface IValueFormatter
	{
        string Format(object parameter);
	}

    /// <summary>
    /// Defines a data access controller interface.
    /// </summary>
    public interface ICacheStore : IValueFormatter, ICacheRegion
	{
		/// <summary>
		/// Gets the name of the data access controller.
		/// </summary>
		string ProviderName
		{
			get;
		}

		/// <summary>
		/// Gets the database connection.
		/// </summary>
		IDbConnection Connection 
		{
			get;
		}

		string ConnectionString
		{
			get;
		}

        IDataParameter CreateParameter();

        IDataParameter CreateParameter(string Name, object Value);

        /// <summary>
        /// The store is itself an ICacheRegion, so regions returned here exist alongside the
        /// store's own Key and Items.
        /// </summary>
        ICacheRegion GetRegion(string tableName);

        /// <summary>
        /// Because the store also implements IValueFormatter, returning itself here satisfies this
        /// contract.
        /// </summary>
        IValueFormatter GetFormatter();
	}
    #endregion Structures
}
