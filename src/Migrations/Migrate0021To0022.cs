/*
 * Extends the EdeNew database with a belterex schema that mirrors objects of the BelterexPerf
 * database. It queues one synonym per remote object, then a pass-through view over each synonym,
 * then read-only stored procedures that filter those views by country code and identifier,
 * sometimes with a date bound or a sort order. FillSqlCommands queues everything, so its call
 * order is the execution order: synonyms, then the RVG views with their procedures, then the V_RVG
 * views with theirs.
 */
using Lordaren.Core.Data;

using GallaTor.Data;
using GallaTor.Data.SqlServer;

using System;

namespace Lordaren.Ede.Data.Migrations;

internal class Migrate0021To0022: BaseSqlServerDapperUpdater
{
  #region Constructors

  /// <summary>
  /// The base constructor binds this migration to EdeNew. The requirement adds BelterexPerf with
  /// the value 3, and Create_Remotes reads that database's name.
  /// </summary>
  public Migrate0021To0022(IServiceProvider serviceProvider): base(LordarenDatabases.EdeNew, serviceProvider)
  {
    AddNeighborDbRequirement(LordarenDatabases.BelterexPerf, 3);
  }

  #endregion

  #region Overrides

  /// <summary>
  /// Create_Remotes must run first. Each CREATE VIEW below selects from a remote.belterex_ object,
  /// and SQL Server rejects a view whose referenced object does not yet exist. Each procedure is
  /// queued after the view it reads.
  /// </summary>
  protected override void FillSqlCommands()
  {
    Create_Remotes();

    Create_RVG_BOFIGE();
    Create_RVG_BOVIDE();
    Create_RVG_BOVIGE();
    Create_RVG_CHEPCO();
    Create_RVG_CHESTU();
    Create_RVG_CTRCPB();
    Create_RVG_IPGMOU();
    Create_RVG_LACT();
    Create_RVG_NUCHEP();
    Create_RVG_PALMARES();
    Create_RVG_PERSID();

    Create_Views();
  }

  #endregion

  #region CreateDatabase

  /// <summary>
  /// Queues twenty synonyms, one for each pass-through view created later. A view added below
  /// without a matching entry here would reference an object this migration never creates.
  /// </summary>
  private void Create_Remotes()
  {
    // The name comes from DBStore at fill time rather than being written into the SQL, so the
    // synonyms point at whatever database BelterexPerf resolves to.
    var remoteDbName = DBStore.DatabaseName(LordarenDatabases.BelterexPerf);

    EnqueueCreateSynonym("remote", remoteDbName, "belterex", "RVG_BOFIGE");
    EnqueueCreateSynonym("remote", remoteDbName, "belterex", "RVG_BOVIDE");
    EnqueueCreateSynonym("remote", remoteDbName, "belterex", "RVG_BOVIGE");
    EnqueueCreateSynonym("remote", remoteDbName, "belterex", "RVG_CHEPCO");
    EnqueueCreateSynonym("remote", remoteDbName, "belterex", "RVG_CHESTU");
    EnqueueCreateSynonym("remote", remoteDbName, "belterex", "RVG_CTRCPB");
    EnqueueCreateSynonym("remote", remoteDbName, "belterex", "RVG_IPGMOU");
    EnqueueCreateSynonym("remote", remoteDbName, "belterex", "RVG_LACT");
    EnqueueCreateSynonym("remote", remoteDbName, "belterex", "RVG_NUCHEP");
    EnqueueCreateSynonym("remote", remoteDbName, "belterex", "RVG_PALMARES");
    EnqueueCreateSynonym("remote", remoteDbName, "belterex", "RVG_PERSID");
    EnqueueCreateSynonym("remote", remoteDbName, "belterex", "V_RVG_ADH_CPB");
    EnqueueCreateSynonym("remote", remoteDbName, "belterex", "V_RVG_ADH_OS");
    EnqueueCreateSynonym("remote", remoteDbName, "belterex", "V_RVG_PERSID");
    EnqueueCreateSynonym("remote", remoteDbName, "belterex", "V_RVG_ConduiteCheptel");
    EnqueueCreateSynonym("remote", remoteDbName, "belterex", "V_RVG_DernierDetenteur");
    EnqueueCreateSynonym("remote", remoteDbName, "belterex", "V_RVG_Detenteur");
    EnqueueCreateSynonym("remote", remoteDbName, "belterex", "V_RVG_FG");
    EnqueueCreateSynonym("remote", remoteDbName, "belterex", "V_RVG_INFOS_ADH_OS");
    EnqueueCreateSynonym("remote", remoteDbName, "belterex", "V_RVG_CheptelAsTiers");
  }

  private void Create_RVG_BOFIGE()
  {
    // SQL Server expands the SELECT * in a view when the view is created. Columns added to the
    // remote object later are not seen until the view is refreshed.
    EnqueueWithInfo(@"CREATE VIEW belterex.RVG_BOFIGE
AS
  SELECT *
  FROM remote.belterex_RVG_BOFIGE;");

    // Always returns exactly one row, because MAX without GROUP BY gives NULL when none of the
    // mother's rows fall on or before @DtLimite. The bound is inclusive, so a DAFIGE equal to
    // @DtLimite counts.
    EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_getval_RVG_BOFIGE_DernierVelage
       @CpMere char(2),
       @NumMere varchar(12),
       @DtLimite datetime
AS
BEGIN

	SELECT Max(DAFIGE) AS DtDernierVelage
    FROM belterex.RVG_BOFIGE
    WHERE ((COPAIP=@CpMere)
       AND (NUNATI=@NumMere)
       AND (DAFIGE<=@DtLimite));

END");
  }

  private void Create_RVG_BOVIDE()
  {
    EnqueueWithInfo(@"CREATE VIEW belterex.RVG_BOVIDE
AS
  SELECT *
  FROM remote.belterex_RVG_BOVIDE;");

    EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_get_RVG_BOVIDE
       @CpBovin char(2),
       @NumBovin varchar(12)
AS
BEGIN
  SELECT *
  FROM belterex.RVG_BOVIDE
  WHERE ((COPAIP=@CpBovin) AND (NUNATI=@NumBovin))
END");
  }

  private void Create_RVG_BOVIGE()
  {
    EnqueueWithInfo(@"CREATE VIEW belterex.RVG_BOVIGE
AS
  SELECT *
  FROM remote.belterex_RVG_BOVIGE;");


    EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_get_RVG_BOVIGE
       @COPAIP char(2),
       @NUNATI varchar(12)
AS
BEGIN
  SELECT * FROM belterex.RVG_BOVIGE
  WHERE ((COPAIP=@COPAIP) AND (NUNATI=@NUNATI))
END");
  }

  private void Create_RVG_CHEPCO()
  {
    EnqueueWithInfo(@"CREATE VIEW belterex.RVG_CHEPCO
AS
  SELECT *
  FROM remote.belterex_RVG_CHEPCO;");
  }

  private void Create_RVG_CHESTU()
  {
    EnqueueWithInfo(@"CREATE VIEW belterex.RVG_CHESTU
AS
  SELECT *
  FROM remote.belterex_RVG_CHESTU;");
  }

  private void Create_RVG_CTRCPB()
  {
    EnqueueWithInfo(@"CREATE VIEW belterex.RVG_CTRCPB
AS
  SELECT *
  FROM remote.belterex_RVG_CTRCPB;");
  }

  private void Create_RVG_IPGMOU()
  {
    EnqueueWithInfo(@"CREATE VIEW belterex.RVG_IPGMOU
AS
  SELECT *
  FROM remote.belterex_RVG_IPGMOU;");

    // Returns one animal's rows in DAENCH order. The two procedures below key on COPACH and CHEIPG
    // instead.
    EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_getcol_RVG_IPGMOU_bovin
       @CpBovin char(2),
       @Bovin varchar(12)
AS
BEGIN
  SELECT *
  FROM belterex.RVG_IPGMOU
  WHERE ((COPAIP=@CpBovin) AND (NUNATI=@Bovin)) ORDER BY DAENCH ASC
END");

    EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_getcol_RVG_IPGMOU_cheptel
       @CpCheptel char(2),
       @Cheptel char(8)
AS
BEGIN
  SELECT *
  FROM belterex.RVG_IPGMOU
  WHERE ((COPACH=@CpCheptel) AND (CHEIPG=@Cheptel)) ORDER BY COPAIP ASC, NUNATI ASC
END");

    // Keeps the rows present on @DtRecherche: entered on or before it, and either no DASORT or a
    // DASORT strictly after it. For example, entry on day D and exit on day D+10 match search
    // dates D through D+9 but not D+10.
    EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_getcol_RVG_IPGMOU_dtrech
       @CpCheptel char(2),
       @Cheptel char(8),
       @DtRecherche date
AS
BEGIN
  SELECT *
  FROM belterex.RVG_IPGMOU
  WHERE ((COPACH=@CpCheptel) AND (CHEIPG=@Cheptel) AND (DAENCH<=@DtRecherche) AND ((DASORT is NULL) OR (DASORT>@DtRecherche))) ORDER BY COPAIP ASC, NUNATI ASC
END");
  }

  private void Create_RVG_LACT()
  {
    EnqueueWithInfo(@"CREATE VIEW belterex.RVG_LACT
AS
  SELECT *
  FROM remote.belterex_RVG_LACT;");

    // Fetches one lactation by number, while sp_getcol_RVG_LACT returns them all ordered by
    // NuLact. @NuLact is tinyint, so only 0 to 255 can be passed.
    EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_get_RVG_LACT
       @Pays char(2),
       @Bovin varchar(12),
       @NuLact tinyint
AS
BEGIN
  SELECT *
  FROM belterex.RVG_LACT
  WHERE ((Pays=@Pays) AND (Bovin=@Bovin) AND (NuLact=@NuLact))
END");

    EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_getcol_RVG_LACT
       @Pays char(2),
       @Bovin varchar(12)
AS
BEGIN
  SELECT *
  FROM belterex.RVG_LACT
  WHERE ((Pays=@Pays) AND (Bovin=@Bovin)) ORDER BY NuLact ASC
END");
  }

  private void Create_RVG_NUCHEP()
  {
    EnqueueWithInfo(@"CREATE VIEW belterex.RVG_NUCHEP
AS
  SELECT *
  FROM remote.belterex_RVG_NUCHEP;");
  }

  private void Create_RVG_PALMARES()
  {
    EnqueueWithInfo(@"CREATE VIEW belterex.RVG_PALMARES
AS
  SELECT *
  FROM remote.belterex_RVG_PALMARES;");
  }

  private void Create_RVG_PERSID()
  {
    EnqueueWithInfo(@"CREATE VIEW belterex.RVG_PERSID
AS
  SELECT *
  FROM remote.belterex_RVG_PERSID;");
  }

  private void Create_Views()
  {
    // Uses the same pattern as the RVG methods for the V_RVG objects: a pass-through view per
    // synonym, followed directly by the procedures that read it.
    EnqueueWithInfo(@"CREATE VIEW belterex.V_RVG_ADH_CPB
AS
  SELECT *
  FROM remote.belterex_V_RVG_ADH_CPB;");

    EnqueueWithInfo(@"CREATE VIEW belterex.V_RVG_ADH_OS
AS
  SELECT *
  FROM remote.belterex_V_RVG_ADH_OS;");
  
    EnqueueWithInfo(@"CREATE VIEW belterex.V_RVG_PERSID
AS
  SELECT *
  FROM remote.belterex_V_RVG_PERSID;");
  
    EnqueueWithInfo(@"CREATE VIEW belterex.V_RVG_ConduiteCheptel
AS
  SELECT *
  FROM remote.belterex_V_RVG_ConduiteCheptel;");

    // This procedure and the next read the same view by herd (char(8) number) or by holder
    // (varchar(12) number), both ordered by DtDebut.
    EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_getcol_V_RVG_ConduiteCheptel_Cheptel
       @PaysCheptel char(2),
       @NumCheptel char(8)
AS
BEGIN

  SELECT * FROM belterex.V_RVG_ConduiteCheptel
  WHERE ((PaysCheptel=@PaysCheptel) AND (NumCheptel=@NumCheptel))
  ORDER BY DtDebut ASC;

END");

    EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_getcol_V_RVG_ConduiteCheptel_Detenteur
       @PaysDetenteur char(2),
       @NumDetenteur varchar(12)
AS
BEGIN

  SELECT * FROM belterex.V_RVG_ConduiteCheptel
  WHERE ((PaysDetenteur=@PaysDetenteur) AND (NumDetenteur=@NumDetenteur))
  ORDER BY DtDebut ASC;

END");

    EnqueueWithInfo(@"CREATE VIEW belterex.V_RVG_DernierDetenteur
AS
  SELECT *
  FROM remote.belterex_V_RVG_DernierDetenteur;");

    EnqueueWithInfo(@"CREATE VIEW belterex.V_RVG_Detenteur
AS
  SELECT *
  FROM remote.belterex_V_RVG_Detenteur;");
  
    EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_get_V_RVG_Detenteur
       @PaysDetenteur char(2),
       @NumDetenteur varchar(12)
AS
BEGIN

  SELECT * FROM belterex.V_RVG_Detenteur
  WHERE ((PaysDetenteur=@PaysDetenteur) AND (NumDetenteur=@NumDetenteur));

END");
    
    EnqueueWithInfo(@"CREATE VIEW belterex.V_RVG_FG
AS
  SELECT *
  FROM remote.belterex_V_RVG_FG;");

    EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_get_V_RVG_FG
       @CpMere char(2),
       @NumMere varchar(12),
       @DtFinGestation date
AS
BEGIN
  SELECT *
  FROM belterex.V_RVG_FG
  WHERE ((CpMere=@CpMere) AND (NumMere=@NumMere) AND (DtFinGestation=@DtFinGestation))
END");

    // The derived table finds the mother's latest DtFinGestation on or before @DtLimite, and the
    // join returns the full rows at that date. If several rows share that date, all are returned.
    // If none qualify, MAX is NULL and the result is empty.
    EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_get_V_RVG_FG_DerniereFg
       @CpMere char(2),
       @NumMere varchar(12),
       @DtLimite date
AS
BEGIN

	SELECT f.*
    FROM belterex.V_RVG_FG f
    INNER JOIN (SELECT MAX(DtFinGestation) AS MaxDtFg FROM belterex.V_RVG_FG
                WHERE ((CpMere=@CpMere) AND (NumMere=@NumMere) AND (DtFinGestation<=@DtLimite))
               ) As rqMaxFg
    ON ((f.CpMere=@CpMere) AND (f.NumMere=@NumMere) AND (f.DtFinGestation=rqMaxFg.MaxDtFg));

END");

    EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_getcol_V_RVG_FG
       @CpMere char(2),
       @NumMere varchar(12)
AS
BEGIN
  SELECT *
  FROM belterex.V_RVG_FG
  WHERE ((CpMere=@CpMere) AND (NumMere=@NumMere))
  ORDER BY DtFinGestation ASC
END");

    EnqueueWithInfo(@"CREATE VIEW belterex.V_RVG_INFOS_ADH_OS
AS
  SELECT *
  FROM remote.belterex_V_RVG_INFOS_ADH_OS;");

    EnqueueWithInfo(@"CREATE VIEW belterex.V_RVG_CheptelAsTiers
AS
  SELECT *
  FROM remote.belterex_V_RVG_CheptelAsTiers;");

    // Filters on a single varchar(16) key rather than a country code and number pair.
    EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_get_V_RVG_CheptelAsTiers
       @NumeroTiers varchar(16)
AS
BEGIN

  SELECT * FROM belterex.V_RVG_CheptelAsTiers
  WHERE (NumeroTiers=@NumeroTiers);

END");
  }

  #endregion
}
