/*
 * Exposes the ArsoeIpg table BOVIDE in EdeNew through a remote synonym, a SELECT * view in the
 * arsoe schema and one lookup procedure, and requires ArsoeIpg at version 3. The synonym is
 * enqueued before the view that selects from it, and the view before the procedure.
 */
namespace Lordaren.Ede.Data.Migrations;

using GallaTor.Data.SqlServer;
using Lordaren.Core.Data;
using System;

internal class Migrate0007To0008 : BaseSqlServerDapperUpdater {
  private const string schemaRemote = "remote";
  private const string schemaArsoe = "arsoe";

  public Migrate0007To0008(IServiceProvider serviceProvider) : base(LordarenDatabases.EdeNew, serviceProvider) {
    this.AddNeighborDbRequirement(LordarenDatabases.ArsoeIpg, version: 3);
  }

  protected override void FillSqlCommands() {
    this.Create_Remotes();
    this.Create_BOVIDE();
  }

  private void Create_Remotes() {
    string arsoeIpgDbName = this.DBStore.DatabaseName(LordarenDatabases.ArsoeIpg);
    this.EnqueueCreateSynonym(schemaRemote, arsoeIpgDbName, schemaArsoe, "BOVIDE");
  }

  private void Create_BOVIDE() {
    this.EnqueueWithInfo(
         "CREATE VIEW " + schemaArsoe + ".BOVIDE" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaRemote + ".arsoe_BOVIDE;");

    // Keyed lookup on COPAIP and NUNATI; the parameter names match the BOVIDE columns they are
    // compared with.
    this.EnqueueWithInfo(
         "CREATE PROCEDURE " + schemaArsoe + ".sp_get_BOVIDE" + Environment.NewLine +
         "       @COPAIP char(2)," + Environment.NewLine +
         "       @NUNATI varchar(12)" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "BEGIN" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaArsoe + ".BOVIDE" + Environment.NewLine +
         "  WHERE ((COPAIP=@COPAIP) AND (NUNATI=@NUNATI))" + Environment.NewLine +
         "END");
  }
} //Migrate0007To0008
