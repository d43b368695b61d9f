/*
 * Builds a local arsoe layer in EdeNew over four ArsoeIpg tables: synonyms in the remote schema
 * point into that database, each table gets a SELECT * view that reads from remote.arsoe_<table>,
 * and stored procedures on ABO_INTERNET and ADR query those views. The methods only enqueue SQL
 * text through the base class helpers, and FillSqlCommands calls them in that order. Order matters
 * because each view selects from its remote object, and the procedures read the views.
 */
namespace Lordaren.Ede.Data.Migrations;

using GallaTor.Data.SqlServer;
using Lordaren.Core.Data;
using System;

internal class Migrate0003To0004 : BaseSqlServerDapperUpdater {
  /// <summary>
  /// Schema of the synonyms; every view below selects from remote.arsoe_&lt;table&gt;, so changing
  /// this changes where each view looks.
  /// </summary>
  private const string schemaRemote = "remote";
  /// <summary>
  /// Schema for the local views and procedures; it is also passed to each synonym call as the
  /// schema of the target tables in the neighbour database.
  /// </summary>
  private const string schemaArsoe = "arsoe";

  /// <summary>
  /// The objects are built in EdeNew, the database given to the base class, and ArsoeIpg at version
  /// 1 is declared as a requirement because every synonym below points at tables in it.
  /// </summary>
  public Migrate0003To0004(IServiceProvider serviceProvider) : base(LordarenDatabases.EdeNew, serviceProvider) {
    this.AddNeighborDbRequirement(LordarenDatabases.ArsoeIpg, version: 1);
  }

  /// <summary>
  /// Synonyms come first because CREATE VIEW in SQL Server fails when an object it selects from
  /// does not exist yet, and these views read only through the synonyms.
  /// </summary>
  protected override void FillSqlCommands() {
    this.Create_Remotes();
    this.Create_ABO_INTERNET();
    this.Create_ADR();
    this.Create_ANONOT();
    this.Create_ASS();
  }

  private void Create_Remotes() {
    // The database name comes from DBStore at run time and is not written into the SQL, so the
    // synonyms follow whatever name ArsoeIpg has in this installation.
    string arsoeIpgDbName = this.DBStore.DatabaseName(LordarenDatabases.ArsoeIpg);
    this.EnqueueCreateSynonym(schemaRemote, arsoeIpgDbName, schemaArsoe, "ABO_INTERNET");
    this.EnqueueCreateSynonym(schemaRemote, arsoeIpgDbName, schemaArsoe, "ADR");
    this.EnqueueCreateSynonym(schemaRemote, arsoeIpgDbName, schemaArsoe, "ANONOT");
    this.EnqueueCreateSynonym(schemaRemote, arsoeIpgDbName, schemaArsoe, "ASS");
  }

  private void Create_ABO_INTERNET() {
    // Each CREATE VIEW or CREATE PROCEDURE is enqueued as its own command because SQL Server
    // requires either statement to be the first in its batch. The view uses SELECT *, so its
    // columns are those of the remote table when the view is created.
    this.EnqueueWithInfo(
         "CREATE VIEW " + schemaArsoe + ".ABO_INTERNET" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaRemote + ".arsoe_ABO_INTERNET;");

    // Fetches the rows for one Service and Cheptel pair; there is no ORDER BY, so the order of
    // several matches is not defined.
    this.EnqueueWithInfo(
         "CREATE PROCEDURE " + schemaArsoe + ".sp_get_ABO_INTERNET" + Environment.NewLine +
         "       @Cheptel char(8)," + Environment.NewLine +
         "       @Service varchar(21)" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "BEGIN" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaArsoe + ".ABO_INTERNET" + Environment.NewLine +
         "  WHERE ((Service=@Service) AND (Cheptel=@Cheptel))" + Environment.NewLine +
         "END");

    this.EnqueueWithInfo(
         "CREATE PROCEDURE " + schemaArsoe + ".sp_getcol_ABO_INTERNET_Cheptel" + Environment.NewLine +
         "       @Cheptel char(8)" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "BEGIN" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaArsoe + ".ABO_INTERNET" + Environment.NewLine +
         "  WHERE Cheptel=@Cheptel" + Environment.NewLine +
         "END");

    // A subscription counts as active on @DtActif when it started on or before that day and either
    // has no end or ends after it; for start day S and end day E, days S to E minus one match, but
    // E itself does not.
    this.EnqueueWithInfo(
         "CREATE PROCEDURE " + schemaArsoe + ".sp_getcol_ABO_INTERNET_CheptelActif" + Environment.NewLine +
         "       @Cheptel char(8)," + Environment.NewLine +
         "       @DtActif date" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "BEGIN" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaArsoe + ".ABO_INTERNET" + Environment.NewLine +
         "  WHERE ((Cheptel=@Cheptel) AND" + Environment.NewLine +
         "         (TDatDebAbo<=@DtActif) AND ((TDatFinAbo IS NULL) OR (TDatFinAbo>@DtActif)))" + Environment.NewLine +
         "END");

    this.EnqueueWithInfo(
         "CREATE PROCEDURE " + schemaArsoe + ".sp_getcol_ABO_INTERNET_Pack" + Environment.NewLine +
         "       @CodePack varchar(10)" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "BEGIN" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaArsoe + ".ABO_INTERNET" + Environment.NewLine +
         "  WHERE CodePack=@CodePack" + Environment.NewLine +
         "  ORDER BY Cheptel ASC" + Environment.NewLine +
         "END");

    this.EnqueueWithInfo(
         "CREATE PROCEDURE " + schemaArsoe + ".sp_getcol_ABO_INTERNET_PackActif" + Environment.NewLine +
         "       @CodePack varchar(10)," + Environment.NewLine +
         "       @DtActif date" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "BEGIN" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaArsoe + ".ABO_INTERNET" + Environment.NewLine +
         "  WHERE ((CodePack=@CodePack) AND" + Environment.NewLine +
         "         (TDatDebAbo<=@DtActif) AND ((TDatFinAbo IS NULL) OR (TDatFinAbo>@DtActif)))" + Environment.NewLine +
         "  ORDER BY Cheptel ASC" + Environment.NewLine +
         "END");

    // Filters on the CodeService column, whereas sp_get_ABO_INTERNET filters on Service.
    this.EnqueueWithInfo(
          "CREATE PROCEDURE " + schemaArsoe + ".sp_getcol_ABO_INTERNET_Service" + Environment.NewLine +
          "       @CodeService varchar(10)" + Environment.NewLine +
          "AS" + Environment.NewLine +
          "BEGIN" + Environment.NewLine +
          "  SELECT *" + Environment.NewLine +
          "  FROM " + schemaArsoe + ".ABO_INTERNET" + Environment.NewLine +
          "  WHERE CodeService=@CodeService" + Environment.NewLine +
          "  ORDER BY Cheptel ASC" + Environment.NewLine +
          "END");

    // Uses the same active-date test as the Cheptel variant, applied per CodeService and sorted by
    // Cheptel.
    this.EnqueueWithInfo(
         "CREATE PROCEDURE " + schemaArsoe + ".sp_getcol_ABO_INTERNET_ServiceActif" + Environment.NewLine +
         "       @CodeService varchar(10)," + Environment.NewLine +
         "       @DtActif date" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "BEGIN" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaArsoe + ".ABO_INTERNET" + Environment.NewLine +
         "  WHERE ((CodeService=@CodeService) AND" + Environment.NewLine +
         "         (TDatDebAbo<=@DtActif) AND ((TDatFinAbo IS NULL) OR (TDatFinAbo>@DtActif)))" + Environment.NewLine +
         "  ORDER BY Cheptel ASC" + Environment.NewLine +
         "END");
  }

  private void Create_ADR() {
    this.EnqueueWithInfo(
         "CREATE VIEW " + schemaArsoe + ".ADR" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaRemote + ".arsoe_ADR;");

    // Looks up one herd by the CpCheptel and Cheptel pair, reading through the local ADR view
    // rather than the synonym.
    this.EnqueueWithInfo(
         "CREATE PROCEDURE " + schemaArsoe + ".sp_get_ADR" + Environment.NewLine +
         "       @CpCheptel char(2)," + Environment.NewLine +
         "       @Cheptel char(8)" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "BEGIN" + Environment.NewLine +
         "  SELECT * FROM " + schemaArsoe + ".ADR" + Environment.NewLine +
         "  WHERE ((CpCheptel=@CpCheptel) AND (Cheptel=@Cheptel))" + Environment.NewLine +
         "END");
  }

  private void Create_ANONOT() {
    // ANONOT and ASS get only a view and no procedures, so callers query the views directly.
    this.EnqueueWithInfo(
         "CREATE VIEW " + schemaArsoe + ".ANONOT" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaRemote + ".arsoe_ANONOT;");
  }

  private void Create_ASS() {
    this.EnqueueWithInfo(
         "CREATE VIEW " + schemaArsoe + ".ASS" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaRemote + ".arsoe_ASS;");
  }
} //Migrate0003To0004
