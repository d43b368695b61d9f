// Stand-in for SQL Server, which can't run here: a connection that keeps every batch it is given,
// in order, and answers each as SQL Server answers DDL (-1 rows). It parses nothing and returns no data.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace Stubs.SqlServer
{
    /// <summary>
    /// A connection to the SQL Server stand-in
    /// </summary>
    public class SqlServerStandInConnection : DbConnection
    {
        private ConnectionState state = ConnectionState.Closed;

        /// <summary>
        /// Every batch that the server received, in order
        /// </summary>
        public List<string> Batches { get; } = new List<string>();

        /// <inheritdoc/>
        public override string ConnectionString { get; set; } = string.Empty;

        /// <inheritdoc/>
        public override string Database => string.Empty;

        /// <inheritdoc/>
        public override string DataSource => string.Empty;

        /// <inheritdoc/>
        public override string ServerVersion => string.Empty;

        /// <inheritdoc/>
        public override ConnectionState State => state;

        /// <inheritdoc/>
        public override void Open()
        {
            state = ConnectionState.Open;
        }

        /// <inheritdoc/>
        public override void Close()
        {
            state = ConnectionState.Closed;
        }

        /// <inheritdoc/>
        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        protected override DbCommand CreateDbCommand()
        {
            return new Command { Connection = this };
        }

        private class Command : DbCommand
        {
            public override string CommandText { get; set; }

            public override int CommandTimeout { get; set; }

            public override CommandType CommandType { get; set; }

            public override bool DesignTimeVisible { get; set; }

            public override UpdateRowSource UpdatedRowSource { get; set; }

            protected override DbConnection DbConnection { get; set; }

            protected override DbParameterCollection DbParameterCollection { get; } = new SqlCommand().Parameters;

            protected override DbTransaction DbTransaction { get; set; }

            public override int ExecuteNonQuery()
            {
                ((SqlServerStandInConnection)Connection).Batches.Add(CommandText);
                return -1;
            }

            public override object ExecuteScalar()
            {
                throw new NotSupportedException();
            }

            protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
            {
                throw new NotSupportedException();
            }

            public override void Cancel()
            {
            }

            public override void Prepare()
            {
            }

            protected override DbParameter CreateDbParameter()
            {
                throw new NotSupportedException();
            }
        }
    }
}
