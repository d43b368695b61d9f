// Stand-in for the GallaTor framework's store of database connections (served by no registry).
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;

namespace GallaTor.Data
{
    /// <summary>
    /// Holds the connection string of each database and gives its connections.
    /// </summary>
    public class DBStore
    {
        private readonly IDictionary<Enum, string> connectionStrings;
        private readonly DbConnection connection;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connectionStrings">The connection string of each database</param>
        /// <param name="connection">The connection to use instead of a <see cref="SqlConnection"/>, if any</param>
        public DBStore(IDictionary<Enum, string> connectionStrings, DbConnection connection = null)
        {
            this.connectionStrings = connectionStrings;
            this.connection = connection;
        }

        /// <summary>
        /// Returns the catalog named in the database's connection string
        /// </summary>
        public string DatabaseName(Enum database)
        {
            return new SqlConnectionStringBuilder(connectionStrings[database]).InitialCatalog;
        }

        /// <summary>
        /// Returns the connection to the database: the one handed to this store, else a new <see cref="SqlConnection"/>
        /// </summary>
        public DbConnection Connection(Enum database)
        {
            return connection ?? new SqlConnection(connectionStrings[database]);
        }
    }
}
