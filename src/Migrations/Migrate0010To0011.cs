/*
 * Exposes four more ArsoeIpg tables in EdeNew. Create_Remotes enqueues their remote synonyms, then
 * each table gets a SELECT * view under arsoe. EDI also gets two procedures. The second joins to
 * arsoe.CHEPID, which Migrate0008To0009 creates.
 */
using System;

using GallaTor.Data.SqlServer;

using Lordaren.Core.Data;

namespace Lordaren.Ede.Data.Migrations
{
  internal class Migrate0010To0011 : BaseSqlServerDapperUpdater
  {
    public Migrate0010To0011(IServiceProvider serviceProvider) : base(LordarenDatabases.EdeNew, serviceProvider)
    {
      AddNeighborDbRequirement(LordarenDatabases.ArsoeIpg, 6);
    }

    protected override void FillSqlCommands()
    {
      Create_Remotes();
      Create_EDI();
      Create_ENGDEM();
      Create_ENGDEM_HISTO();
      Create_COURRIER();
    }

    private void Create_Remotes()
    {
      var arsoeDb = DBStore.DatabaseName(LordarenDatabases.ArsoeIpg);

      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "EDI");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "ENGDEM");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "ENGDEM_HISTO");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "COURRIER");
    }

    private void Create_EDI()
    {
      EnqueueWithInfo(@"CREATE VIEW arsoe.EDI
AS
  SELECT *
  FROM remote.arsoe_EDI;");
      // Newest edition first: ordered by TDaEdit descending.
      EnqueueWithInfo(@"CREATE PROCEDURE arsoe.sp_getcol_EDI
       @Cheptel char(8)
AS
BEGIN
  SELECT *
  FROM arsoe.EDI
  WHERE Cheptel=@Cheptel ORDER BY TDaEdit DESC
END");
      // The inner query keeps cheptels that have a B or O document, a period equal to the given
      // dates exactly, and NbBovValid above zero. GROUP BY makes each cheptel appear once, so
      // three matching EDI rows yield a single join. The join uses NUCHEP only, so every CHEPID
      // row with that number is returned, whatever its COPACH.
      EnqueueWithInfo(@"CREATE PROCEDURE arsoe.sp_getcol_EDI_ForCotisation
       @DtDebPer datetime,
       @DtFinPer datetime
AS
BEGIN
  SELECT ch.*
  FROM (SELECT Cheptel FROM arsoe.EDI
        WHERE ((TypDoc = 'B' OR TypDoc = 'O')
           AND (TDaDebPer = @DtDebPer)
           AND (TDaFinPer = @DtFinPer)
           AND (NbBovValid > 0))
        GROUP BY arsoe.EDI.Cheptel) AS Edit
  INNER JOIN arsoe.CHEPID ch ON Edit.Cheptel = ch.NUCHEP;
END");
    }

    private void Create_ENGDEM()
    {
      EnqueueWithInfo(@"CREATE VIEW arsoe.ENGDEM
AS
  SELECT *
  FROM remote.arsoe_ENGDEM;");
    }

    private void Create_ENGDEM_HISTO()
    {
      EnqueueWithInfo(@"CREATE VIEW arsoe.ENGDEM_HISTO
AS
  SELECT *
  FROM remote.arsoe_ENGDEM_HISTO;");
    }

    private void Create_COURRIER()
    {
      EnqueueWithInfo(@"CREATE VIEW arsoe.COURRIER
AS
  SELECT *
  FROM remote.arsoe_COURRIER;");
    }
  }
}
