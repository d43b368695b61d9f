// Stand-in for GallaTor.Data.SqlServer.BaseSqlServerDapperUpgrader (GallaTor framework, served by no registry).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace GallaTor.Data.SqlServer
{
    /// <summary>
    /// Brings a SQL Server database up to its last version by running, in order, the migrations
    /// <c>MigrateNNNNToMMMM</c> of the running assembly that it has not reached yet
    /// </summary>
    /// <typeparam name="TWorker">What runs the SQL commands</typeparam>
    /// <typeparam name="TUpdater">The base class of the migrations</typeparam>
    public abstract class BaseSqlServerDapperUpgrader<TWorker, TUpdater>
        where TWorker : SqlServerDapperWorker, new()
        where TUpdater : BaseSqlServerDapperUpdater
    {
        private readonly Enum database;
        private readonly IServiceProvider serviceProvider;
        private readonly int commandTimeout;
        private readonly VersionDbDictionary versions;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="database">The database to upgrade</param>
        /// <param name="serviceProvider">The service provider handed to the migrations</param>
        /// <param name="commandTimeout">The timeout of each SQL command, in seconds</param>
        /// <param name="versions">The version of each database, updated as the migrations run</param>
        protected BaseSqlServerDapperUpgrader(Enum database, IServiceProvider serviceProvider, int commandTimeout, VersionDbDictionary versions)
        {
            this.database = database;
            this.serviceProvider = serviceProvider;
            this.commandTimeout = commandTimeout;
            this.versions = versions;
        }

        /// <summary>
        /// Returns the assembly that holds the migrations
        /// </summary>
        public abstract Assembly DefineRunningAssembly();

        /// <summary>
        /// Runs every migration whose target version is above the database's version, in ascending order
        /// </summary>
        /// <exception cref="InvalidOperationException">A neighbour database has not reached the version that a migration needs</exception>
        public async Task UpgradeAsync(CancellationToken cancellationToken = default)
        {
            var migrations = DefineRunningAssembly().GetTypes()
                .Where(type => typeof(TUpdater).IsAssignableFrom(type) && !type.IsAbstract)
                .Select(type => (Type: type, Target: int.Parse(type.Name.Substring(type.Name.LastIndexOf("To") + 2))))
                .Where(migration => migration.Target > versions.GetValueOrDefault(database))
                .OrderBy(migration => migration.Target);
            var worker = new TWorker();
            var connection = ((DBStore)serviceProvider.GetService(typeof(DBStore))).Connection(database);
            foreach (var (type, target) in migrations)
            {
                var updater = (TUpdater)Activator.CreateInstance(type, serviceProvider);
                foreach (var (neighbor, needed) in updater.NeighborDbRequirements)
                {
                    var found = versions.GetValueOrDefault(neighbor);
                    if (found < needed)
                    {
                        throw new InvalidOperationException($"{type.Name} needs {neighbor} at version {needed} or later, but it is at version {found}.");
                    }
                }
                Console.WriteLine(type.Name);
                foreach (var sql in await updater.SqlCommandsAsync(cancellationToken))
                {
                    worker.Execute(connection, sql, commandTimeout);
                }
                versions[database] = target;
            }
        }
    }
}
