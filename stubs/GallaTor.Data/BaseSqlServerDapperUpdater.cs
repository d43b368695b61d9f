// Stand-in for GallaTor.Data.SqlServer.BaseSqlServerDapperUpdater (GallaTor framework, served by no registry).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GallaTor.Data.SqlServer
{
    /// <summary>
    /// One migration of a SQL Server database: the SQL commands that bring it to the next version
    /// </summary>
    public abstract class BaseSqlServerDapperUpdater
    {
        private readonly List<string> sqlCommands = new List<string>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="database">The database that this migration upgrades</param>
        /// <param name="serviceProvider">The service provider that holds the <see cref="GallaTor.Data.DBStore"/></param>
        protected BaseSqlServerDapperUpdater(Enum database, IServiceProvider serviceProvider)
        {
            DBStore = (DBStore)serviceProvider.GetService(typeof(DBStore));
        }

        /// <summary>
        /// The version that each neighbour database must have reached before this migration may run
        /// </summary>
        public Dictionary<Enum, int> NeighborDbRequirements { get; } = new Dictionary<Enum, int>();

        /// <summary>
        /// The store of the databases
        /// </summary>
        protected DBStore DBStore { get; }

        /// <summary>
        /// Fills and returns the SQL commands of this migration, in order
        /// </summary>
        public async Task<IReadOnlyList<string>> SqlCommandsAsync(CancellationToken cancellationToken)
        {
            await FillSqlCommandsAsync(cancellationToken);
            return sqlCommands;
        }

        /// <summary>
        /// Records that this migration needs the neighbour database at this version or later
        /// </summary>
        protected void AddNeighborDbRequirement(Enum database, int version)
        {
            NeighborDbRequirements[database] = version;
        }

        /// <summary>
        /// Collects the SQL commands to run
        /// </summary>
        protected virtual void FillSqlCommands()
        {
        }

        /// <summary>
        /// Collects the SQL commands to run; by default through <see cref="FillSqlCommands"/>
        /// </summary>
        protected virtual Task FillSqlCommandsAsync(CancellationToken cancellationToken = default)
        {
            FillSqlCommands();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Queues one SQL command
        /// </summary>
        protected void Enqueue(string sql)
        {
            sqlCommands.Add(sql);
        }

        /// <summary>
        /// Queues one SQL command and writes its first line to the console as progress
        /// </summary>
        protected void EnqueueWithInfo(string sql)
        {
            Console.WriteLine(sql.Split('\n')[0].TrimEnd());
            Enqueue(sql);
        }

        /// <summary>
        /// Queues the creation of a schema, owned by <paramref name="owner"/> when one is given
        /// </summary>
        protected void EnqueueCreateSchema(string schema, string owner = null)
        {
            Enqueue(owner == null ? $"CREATE SCHEMA [{schema}]" : $"CREATE SCHEMA [{schema}] AUTHORIZATION [{owner}]");
        }

        /// <summary>
        /// Queues the creation of the synonym [refn].[schn_tbl] of the table [dbn].[schn].[tbl]
        /// </summary>
        /// <param name="refn">The schema of the synonym</param>
        /// <param name="dbn">The database of the table</param>
        /// <param name="schn">The schema of the table</param>
        /// <param name="tbl">The table</param>
        protected void EnqueueCreateSynonym(string refn, string dbn, string schn, string tbl)
        {
            Enqueue($"CREATE SYNONYM [{refn}].[{schn}_{tbl}] FOR [{dbn}].[{schn}].[{tbl}]");
        }
    }
}
