/*
 * Adds to EdeNew pass-through views over six objects of the ArsoePerf database, plus two
 * procedures that read the ULTYCO view. FillSqlCommands enqueues all the synonyms first and then
 * each view in turn. Create_ULTYCO queues its view ahead of the procedures that select from it.
 * Both procedures keep only rows whose COSU is 0.
 */
using GallaTor.Data.SqlServer;
using Lordaren.Core.Data;
using System;

namespace Lordaren.Ede.Data.Migrations
{
    internal class Migrate0019To0020 : BaseSqlServerDapperUpdater
    {
        #region Constructor

        public Migrate0019To0020(IServiceProvider serviceProvider)
            : base(LordarenDatabases.EdeNew, serviceProvider)
        {
            // ArsoePerf is required with the value 1, and its name is resolved for the six
            // synonyms below.
            this.AddNeighborDbRequirement(LordarenDatabases.ArsoePerf, 1);

        }

        #endregion // Constructor

        #region Methods

        protected override void FillSqlCommands()
        {
            Create_Remotes();
            Create_BOCLUL();
            Create_ULCLDB();
            Create_CHEZOO();
            Create_ULTYCO();
            Create_CHCCPO();
            Create_BUL_BOVIUL();
        }

        private void Create_Remotes()
        {
            string databaseName = DBStore.DatabaseName(LordarenDatabases.ArsoePerf);
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "BOCLUL");
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "ULCLDB");
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "CHEZOO");
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "ULTYCO");
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "CHCCPO");
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "BUL_BOVIUL");
        }

        private void Create_BOCLUL()
        {
            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.BOCLUL
AS
  SELECT *
  FROM remote.arsoe_BOCLUL;");
        }

        private void Create_ULCLDB()
        {
            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.ULCLDB
AS
  SELECT *
  FROM remote.arsoe_ULCLDB;");
        }

        private void Create_CHEZOO()
        {
            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.CHEZOO
AS
  SELECT *
  FROM remote.arsoe_CHEZOO;");
        }

        private void Create_ULTYCO()
        {
            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.ULTYCO
AS
  SELECT *
  FROM remote.arsoe_ULTYCO;");

            // Returns the herd's COSU 0 rows whose DACOCL to DAFICL range contains @DtRech,
            // inclusive at both ends. A NULL DAFICL counts as a range that is still open. For
            // example, a row that starts before @DtRech and ends on it is kept, but a row starting
            // the day after is not.
            base.EnqueueWithInfo(
    @"CREATE PROCEDURE arsoe.sp_get_ULTYCO_CheptelDt
       @Cheptel char(8),
       @DtRech date
AS
BEGIN
  SELECT * FROM arsoe.ULTYCO
  WHERE ((Cheptel=@Cheptel) AND (COSU=0)
     AND (((DACOCL<=@DtRech) AND (DAFICL IS NULL))
       OR ((DACOCL<=@DtRech) AND (DAFICL>=@DtRech))))
END");

            // Lists every COSU 0 row of one herd regardless of dates, with the oldest DACOCL
            // first.
            base.EnqueueWithInfo(
    @"CREATE PROCEDURE arsoe.sp_getcol_ULTYCO
       @Cheptel char(8)
AS
BEGIN
  SELECT * FROM arsoe.ULTYCO
  WHERE (Cheptel=@Cheptel) AND (COSU=0)
  ORDER BY DACOCL ASC
END");
        }

        private void Create_CHCCPO()
        {
            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.CHCCPO
AS
  SELECT *
  FROM remote.arsoe_CHCCPO;");
        }

        private void Create_BUL_BOVIUL()
        {
            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.BUL_BOVIUL
AS
  SELECT *
  FROM remote.arsoe_BUL_BOVIUL;");
        }

        #endregion // Methods
    }
}
