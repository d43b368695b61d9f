/*
 * Adds eight more pass-through views to EdeNew over ArsoePerf objects, with no procedures.
 * FillSqlCommands first enqueues one synonym per object, then calls one helper per object. Each
 * helper queues a CREATE VIEW that selects every column from the matching remote.arsoe_ name.
 * Because the views use SELECT * with no filtering or renaming, each one carries the columns its
 * remote object exposes when the view is created.
 */
using GallaTor.Data.SqlServer;
using Lordaren.Core.Data;
using System;

namespace Lordaren.Ede.Data.Migrations
{
    internal class Migrate0020To0021 : BaseSqlServerDapperUpdater
    {
        #region Constructor

        public Migrate0020To0021(IServiceProvider serviceProvider)
            : base(LordarenDatabases.EdeNew, serviceProvider)
        {
            // Requires ArsoePerf with the value 2; Create_Remotes looks up this same database's
            // name.
            this.AddNeighborDbRequirement(LordarenDatabases.ArsoePerf, 2);

        }

        #endregion // Constructor

        #region Methods

        /// <summary>
        /// These calls only enqueue statements, and Create_Remotes goes first so the synonym
        /// statements are queued ahead of any view that reads a remote.arsoe_ name.
        /// </summary>
        protected override void FillSqlCommands()
        {
            Create_Remotes();
            Create_RVAE();
            Create_RVAM();
            Create_RVAQ();
            Create_RCRI();
            Create_IVFEBR();
            Create_IVFEBT();
            Create_IVMAAD();
            Create_IVPOEL();
        }




        private void Create_Remotes()
        {
            string databaseName = DBStore.DatabaseName(LordarenDatabases.ArsoePerf);
            // The eight object names here match, one for one, the eight view helpers called from
            // FillSqlCommands.
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "RVAE");
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "RVAM");
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "RVAQ");
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "RCRI");
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "IVFEBR");
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "IVFEBT");
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "IVMAAD");
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "IVPOEL");
        }

        /// <summary>
        /// Each view helper queues exactly one statement, and none of these views references
        /// another, so their relative order only sets the order of the queue.
        /// </summary>
        private void Create_RVAE()
        {
            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.RVAE
AS
  SELECT *
  FROM remote.arsoe_RVAE;");
        }

        private void Create_RVAM()
        {
            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.RVAM
AS
  SELECT *
  FROM remote.arsoe_RVAM;");
        }

        private void Create_RVAQ()
        {
            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.RVAQ
AS
  SELECT *
  FROM remote.arsoe_RVAQ;");
        }

        private void Create_RCRI()
        {
            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.RCRI
AS
  SELECT *
  FROM remote.arsoe_RCRI;");
        }

        private void Create_IVFEBR()
        {
            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.IVFEBR
AS
  SELECT *
  FROM remote.arsoe_IVFEBR;");
        }

        private void Create_IVFEBT()
        {
            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.IVFEBT
AS
  SELECT *
  FROM remote.arsoe_IVFEBT;");
        }

        private void Create_IVMAAD()
        {
            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.IVMAAD
AS
  SELECT *
  FROM remote.arsoe_IVMAAD;");
        }

        private void Create_IVPOEL()
        {
            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.IVPOEL
AS
  SELECT *
  FROM remote.arsoe_IVPOEL;");
        }

        #endregion // Methods
    }
}
