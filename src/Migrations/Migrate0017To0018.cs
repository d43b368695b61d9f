/*
 * Adds two pass-through views to EdeNew, arsoe.ENV and arsoe.RET, over the ArsoeIpg2 database.
 * FillSqlCommands enqueues their synonyms first, then one SELECT * view per object that reads from
 * its remote.arsoe_ name.
 */
using GallaTor.Data.SqlServer;
using Lordaren.Core.Data;
using System;

namespace Lordaren.Ede.Data.Migrations
{
    internal class Migrate0017To0018 : BaseSqlServerDapperUpdater
    {
        #region Constructor

        public Migrate0017To0018(IServiceProvider serviceProvider)
            : base(LordarenDatabases.EdeNew, serviceProvider)
        {
            // Requires the ArsoeIpg2 neighbor with the value 2; Create_Remotes resolves that same
            // database's name through DBStore.
            this.AddNeighborDbRequirement(LordarenDatabases.ArsoeIpg2, 2);

        }

        #endregion // Constructor

        #region Methods

        protected override void FillSqlCommands()
        {
            Create_Remotes();
            Create_ENV();
            Create_RET();
        }

        private void Create_Remotes()
        {
            string databaseName = DBStore.DatabaseName(LordarenDatabases.ArsoeIpg2);
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "ENV");
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "RET");
        }

        private void Create_ENV()
        {
            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.ENV
AS
  SELECT *
  FROM remote.arsoe_ENV;");
        }

        private void Create_RET()
        {
            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.RET
AS
  SELECT *
  FROM remote.arsoe_RET;");
        }

        #endregion // Methods
    }
}
