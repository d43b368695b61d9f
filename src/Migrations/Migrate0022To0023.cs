/*
 * Adds three more pass-through views to the belterex schema of EdeNew, over CL_OBSV, CL_ACETO and
 * CL_LACT in BelterexPerf. It follows the same order as the previous migration: synonyms first,
 * then views, then procedures filtering by animal and lactation.
 */
using Lordaren.Core.Data;

using GallaTor.Data;
using GallaTor.Data.SqlServer;

using System;

namespace Lordaren.Ede.Data.Migrations;

internal class Migrate0022To0023: BaseSqlServerDapperUpdater
{
  #region Constructors

  /// <summary>
  /// Declares the same BelterexPerf requirement as the previous migration, with the value 6.
  /// Create_Remotes reads that database's name.
  /// </summary>
  public Migrate0022To0023(IServiceProvider serviceProvider): base(LordarenDatabases.EdeNew, serviceProvider)
  {
    AddNeighborDbRequirement(LordarenDatabases.BelterexPerf, 6);
  }

  #endregion

  #region Overrides

  protected override void FillSqlCommands()
  {
    Create_Remotes();

    Create_CL_OBSV();
    Create_CL_ACETO();
    Create_CL_LACT();
  }

  #endregion

  #region CreateDatabase

  private void Create_Remotes()
  {
    var remoteDbName = DBStore.DatabaseName(LordarenDatabases.BelterexPerf);

    EnqueueCreateSynonym("remote", remoteDbName, "belterex", "CL_OBSV");
    EnqueueCreateSynonym("remote", remoteDbName, "belterex", "CL_ACETO");
    EnqueueCreateSynonym("remote", remoteDbName, "belterex", "CL_LACT");
  }

  private void Create_CL_OBSV()
  {
    EnqueueWithInfo(@"CREATE VIEW belterex.CL_OBSV
AS
  SELECT *
  FROM remote.belterex_CL_OBSV;");

    // Unlike the CL_LACT procedures, the CL_OBSV procedures take no country code and filter on
    // Bovin alone, here combined with lactation and NuCont.
    EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_get_CL_OBSV
       @Bovin varchar(12),
       @NuLact tinyint,
       @NuCont tinyint
AS
BEGIN
  SELECT *
  FROM belterex.CL_OBSV
  WHERE ((Bovin=@Bovin) AND (NuLact=@NuLact) AND (NuCont=@NuCont))
END");

    // @NuLact is smallint here but tinyint in sp_get_CL_OBSV, so this procedure accepts lactation
    // numbers above 255.
    EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_get_CL_OBSV_DateBovinLact
       @DaPaUL date,
       @Bovin varchar(12),
       @NuLact smallint
AS
BEGIN
  SELECT *
  FROM belterex.CL_OBSV
  WHERE ((DaPaUL=@DaPaUL) AND (Bovin=@Bovin) AND (NuLact=@NuLact))
END");

    // Orders by lactation, then by DaPaUL within each lactation, so one animal's observations come
    // back in sequence.
    EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_getcol_CL_OBSV_bovin
       @Bovin varchar(12)
AS
BEGIN
  SELECT *
  FROM belterex.CL_OBSV
  WHERE Bovin=@Bovin ORDER BY NuLact ASC, DaPaUL ASC
END");

    EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_getcol_CL_OBSV_lactation
       @Bovin varchar(12),
       @NuLact smallint
AS
BEGIN
  SELECT *
  FROM belterex.CL_OBSV
  WHERE ((Bovin=@Bovin) AND (NuLact=@NuLact)) ORDER BY DaPaUL ASC
END");
  }

  private void Create_CL_ACETO()
  {
    EnqueueWithInfo(@"CREATE VIEW belterex.CL_ACETO
AS
  SELECT *
  FROM remote.belterex_CL_ACETO;");
  }

  private void Create_CL_LACT()
  {
    EnqueueWithInfo(@"CREATE VIEW belterex.CL_LACT
AS
  SELECT *
  FROM remote.belterex_CL_LACT;");

    EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_get_CL_LACT
       @Pays char(2),
       @Bovin varchar(12),
       @NuLact tinyint
AS
BEGIN
  SELECT *
  FROM belterex.CL_LACT
  WHERE ((Pays=@Pays) AND (Bovin=@Bovin) AND (NuLact=@NuLact))
END");

    EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_getcol_CL_LACT
       @Pays char(2),
       @Bovin varchar(12)
AS
BEGIN
  SELECT *
  FROM belterex.CL_LACT
  WHERE ((Pays=@Pays) AND (Bovin=@Bovin)) ORDER BY NuLact ASC
END");
  }

  #endregion
}
