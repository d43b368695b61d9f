/*
 * Extends the EdeNew arsoe layer with two ArsoeIpg objects, BOV and V_VELAGES, and requires
 * ArsoeIpg at version 2. FillSqlCommands enqueues the synonyms first, then the views that read
 * them, then the two BOV procedures.
 */
namespace Lordaren.Ede.Data.Migrations;

using GallaTor.Data.SqlServer;
using Lordaren.Core.Data;
using System;

internal class Migrate0006To0007 : BaseSqlServerDapperUpdater {
  private const string schemaRemote = "remote";
  private const string schemaArsoe = "arsoe";

  public Migrate0006To0007(IServiceProvider serviceProvider) : base(LordarenDatabases.EdeNew, serviceProvider) {
    // ArsoeIpg at version 2 is required because both synonyms below point into it.
    this.AddNeighborDbRequirement(LordarenDatabases.ArsoeIpg, version: 2);
  }

  protected override void FillSqlCommands() {
    this.Create_Remotes();

    this.Create_BOV();
    this.Create_V_VELAGES();
  }

  private void Create_Remotes() {
    string arsoeIpgDbName = this.DBStore.DatabaseName(LordarenDatabases.ArsoeIpg);
    this.EnqueueCreateSynonym(schemaRemote, arsoeIpgDbName, schemaArsoe, "BOV");
    this.EnqueueCreateSynonym(schemaRemote, arsoeIpgDbName, schemaArsoe, "V_VELAGES");
  }

  private void Create_BOV() {
    this.EnqueueWithInfo(
         "CREATE VIEW " + schemaArsoe + ".BOV" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaRemote + ".arsoe_BOV;");

    // Looks up one animal by CpBovin and NumBovin.
    this.EnqueueWithInfo(
         "CREATE PROCEDURE " + schemaArsoe + ".sp_get_BOV" + Environment.NewLine +
         "       @CpBovin char(2)," + Environment.NewLine +
         "       @NumBovin varchar(12)" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "BEGIN" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaArsoe + ".BOV" + Environment.NewLine +
         "  WHERE ((CpBovin=@CpBovin) AND (NumBovin=@NumBovin))" + Environment.NewLine +
         "END");

    // Returns the latest DtNaissance among BOV rows whose mother is (CpMere, NumMere), counting
    // births up to and including @DtLimite. If the mother has no such calf, it returns one row
    // holding NULL. The result is a bare date, not the calf's row.
    this.EnqueueWithInfo(
         "CREATE PROCEDURE " + schemaArsoe + ".sp_getval_BOV_DernierVelage" + Environment.NewLine +
         "       @CpMere char(2)," + Environment.NewLine +
         "       @NumMere varchar(12)," + Environment.NewLine +
         "       @DtLimite date" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "BEGIN" + Environment.NewLine +
         "" + Environment.NewLine +
         "	SELECT Max(DtNaissance) AS DtDernierVelage" + Environment.NewLine +
         "    FROM " + schemaArsoe + ".BOV" + Environment.NewLine +            
         "    WHERE ((CpMere=@CpMere)" + Environment.NewLine +
         "       AND (NumMere=@NumMere)" + Environment.NewLine +
         "       AND (DtNaissance<=@DtLimite));" + Environment.NewLine +
         "" + Environment.NewLine +
         "END");
  }

  private void Create_V_VELAGES() {
    // V_VELAGES gets a view only, with no procedure.
    this.EnqueueWithInfo(
         "CREATE VIEW " + schemaArsoe + ".V_VELAGES" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaRemote + ".arsoe_V_VELAGES;");
  }
} //Migrate0006To0007
