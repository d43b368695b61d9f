// Stand-in for GallaTor.Data.SqlServer.SqlServerDapperWorker (GallaTor framework, served by no registry).
using System.Data;
using Dapper;

namespace GallaTor.Data.SqlServer
{
    /// <summary>
    /// Runs the SQL commands of a migration on SQL Server through Dapper
    /// </summary>
    public class SqlServerDapperWorker
    {
        /// <summary>
        /// Runs one command on the connection
        /// </summary>
        public void Execute(IDbConnection connection, string sql, int commandTimeout)
        {
            connection.Execute(sql, commandTimeout: commandTimeout);
        }
    }
}
