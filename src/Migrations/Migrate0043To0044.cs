using GallaTor.Data.SqlServer;
using Lordaren.Core.Data;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Lordaren.Ede.Data.Migrations {

	/// <summary>
	/// Migration for database version 0043 to version 0044
	/// </summary>
	internal sealed class Migrate0043To0044 : BaseSqlServerDapperUpdater {

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="serviceProvider">What service provider to use</param>
		public Migrate0043To0044(IServiceProvider serviceProvider) : base(LordarenDatabases.EdeNew, serviceProvider) {
			// The view below reads remote.arsoe_ANRG, so this migration also declares a
			// requirement on ArsoeCpb with 5.
			this.AddNeighborDbRequirement(LordarenDatabases.ArsoeCpb, 5);
		}

		/// <inheritdoc/>
		protected override Task FillSqlCommandsAsync(CancellationToken cancellationToken = default) {
			// ALTER VIEW fails unless arsoe.ANRG already exists. SQL Server fixes the SELECT *
			// column list when the view is altered.
			this.EnqueueWithInfo(
				$"ALTER VIEW arsoe.ANRG{Environment.NewLine}" +
				$"AS{Environment.NewLine}" +
				$"  SELECT *{Environment.NewLine}" +
				$"  FROM remote.arsoe_ANRG;"
				);
			return Task.CompletedTask;
		}
	}
}
