/*
 * Extends EdeNew with pass-through views over four ArsoeIpg2 objects and with three lookup
 * procedures on one of those views. FillSqlCommands enqueues the synonyms, then the QCRI, QVAD and
 * QVAE views, and runs Create_Views last. Inside Create_Views, the V_SUIVI_APCA view is queued
 * before the procedures that select from it. Each view returns every column of its remote.arsoe_
 * source unchanged.
 */
using GallaTor.Data.SqlServer;
using Lordaren.Core.Data;
using System;

namespace Lordaren.Ede.Data.Migrations
{
    internal class Migrate0018To0019 : BaseSqlServerDapperUpdater
    {
        #region Constructor

        public Migrate0018To0019(IServiceProvider serviceProvider)
            : base(LordarenDatabases.EdeNew, serviceProvider)
        {
            // ArsoeIpg2 is required here with the value 5, and Create_Remotes resolves its name
            // for the four synonyms.
            this.AddNeighborDbRequirement(LordarenDatabases.ArsoeIpg2, 5);

        }

        #endregion // Constructor

        #region Methods

        protected override void FillSqlCommands()
        {
            Create_Remotes();
            Create_QCRI();
            Create_QVAD();
            Create_QVAE();
            Create_Views();
        }

        private void Create_Remotes()
        {
            string databaseName = DBStore.DatabaseName(LordarenDatabases.ArsoeIpg2);
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "QCRI");
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "QVAD");
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "QVAE");
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "V_SUIVI_APCA");
        }

        private void Create_QCRI()
        {
            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.QCRI
AS
  SELECT *
  FROM remote.arsoe_QCRI;");
        }

        private void Create_QVAD()
        {
            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.QVAD
AS
  SELECT *
  FROM remote.arsoe_QVAD;");
        }

        private void Create_QVAE()
        {
            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.QVAE
AS
  SELECT *
  FROM remote.arsoe_QVAE;");
        }

        private void Create_Views()
        {
            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.V_SUIVI_APCA
AS
  SELECT *
  FROM remote.arsoe_V_SUIVI_APCA;");

            // Fetches the rows for one herd, period and criterion, matched exactly on all four
            // keys and returned in no set order.
            base.EnqueueWithInfo(
    @"CREATE PROCEDURE arsoe.sp_get_V_SUIVI_APCA
       @CpCheptel char(2),
       @Cheptel char(8),
       @Periode char(6),
       @Critere char(6)
AS
BEGIN
  SELECT * FROM arsoe.V_SUIVI_APCA
  WHERE ((CpCheptel=@CpCheptel) AND (Cheptel=@Cheptel) AND (Periode=@Periode) AND (Critere=@Critere))
END");

            // Leaves out the criterion key, so it returns every criterion for one herd and period,
            // sorted by Critere.
            base.EnqueueWithInfo(
    @"CREATE PROCEDURE arsoe.sp_getcol_V_SUIVI_APCA
       @CpCheptel char(2),
       @Cheptel char(8),
       @Periode char(6)
AS
BEGIN
  SELECT * FROM arsoe.V_SUIVI_APCA
  WHERE ((CpCheptel=@CpCheptel) AND (Cheptel=@Cheptel) AND (Periode=@Periode))
  ORDER BY Critere
END");

            // Works across herds: for one period and criterion it returns the matching rows of all
            // herds, sorted by Cheptel.
            base.EnqueueWithInfo(
    @"CREATE PROCEDURE arsoe.sp_getcol_V_SUIVI_APCA_PeriodeCritere
       @Periode char(6),
       @Critere char(6)
AS
BEGIN
  SELECT * FROM arsoe.V_SUIVI_APCA
  WHERE ((Periode=@Periode) AND (Critere=@Critere))
  ORDER BY Cheptel
END");
        }

        #endregion // Methods
    }
}
