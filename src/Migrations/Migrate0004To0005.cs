/*
 * Adds a second group of arsoe views to EdeNew, this time over ArsoeCpb: eight synonyms in the
 * remote schema, one SELECT * view per synonym, and stored procedures on ECB, EVTREPRO and GEN.
 * FillSqlCommands enqueues the synonyms before any view, since each view selects from its
 * remote.arsoe_ object. It also enqueues each view before the procedures that read it. Each
 * statement is enqueued on its own because SQL Server requires CREATE VIEW and CREATE PROCEDURE to
 * start a batch.
 */
namespace Lordaren.Ede.Data.Migrations;

using GallaTor.Data.SqlServer;
using Lordaren.Core.Data;
using System;

internal class Migrate0004To0005 : BaseSqlServerDapperUpdater {
  /// <summary>
  /// Schema holding the synonyms that the views select from.
  /// </summary>
  private const string schemaRemote = "remote";
  /// <summary>
  /// Schema of the local views and procedures, also given as the schema of the remote objects in
  /// ArsoeCpb.
  /// </summary>
  private const string schemaArsoe = "arsoe";

  public Migrate0004To0005(IServiceProvider serviceProvider) : base(LordarenDatabases.EdeNew, serviceProvider) {
    // ArsoeCpb at version 1 is declared as a requirement; all eight synonyms below point into it.
    this.AddNeighborDbRequirement(LordarenDatabases.ArsoeCpb, version: 1);
  }

  protected override void FillSqlCommands() {
    this.Create_Remotes();

    this.Create_ANRG();
    this.Create_ANRG2();
    this.Create_V_ANRG();

    this.Create_BOCOGE();

    this.Create_BOFIGE();

    this.Create_ECB();

    this.Create_EVTREPRO();
    this.Create_GEN();
  }

  private void Create_Remotes() {
    // The name is resolved through DBStore, so the synonym targets follow this installation's name
    // for ArsoeCpb.
    string arsoeCpbDbName = this.DBStore.DatabaseName(LordarenDatabases.ArsoeCpb);
    this.EnqueueCreateSynonym(schemaRemote, arsoeCpbDbName, schemaArsoe, "ANRG");
    this.EnqueueCreateSynonym(schemaRemote, arsoeCpbDbName, schemaArsoe, "ANRG2");
    // V_ANRG gets a synonym and a pass-through view exactly as the tables do.
    this.EnqueueCreateSynonym(schemaRemote, arsoeCpbDbName, schemaArsoe, "V_ANRG");
    this.EnqueueCreateSynonym(schemaRemote, arsoeCpbDbName, schemaArsoe, "BOCOGE");
    this.EnqueueCreateSynonym(schemaRemote, arsoeCpbDbName, schemaArsoe, "BOFIGE");
    this.EnqueueCreateSynonym(schemaRemote, arsoeCpbDbName, schemaArsoe, "ECB");
    this.EnqueueCreateSynonym(schemaRemote, arsoeCpbDbName, schemaArsoe, "EVTREPRO");
    this.EnqueueCreateSynonym(schemaRemote, arsoeCpbDbName, schemaArsoe, "GEN");
  }

  private void Create_ANRG() {
    this.EnqueueWithInfo(
         "CREATE VIEW " + schemaArsoe + ".ANRG" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaRemote + ".arsoe_ANRG;");
  }

  private void Create_ANRG2() {
    this.EnqueueWithInfo(
         "CREATE VIEW " + schemaArsoe + ".ANRG2" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaRemote + ".arsoe_ANRG2;");
  }

  private void Create_V_ANRG() {
    this.EnqueueWithInfo(
         "CREATE VIEW " + schemaArsoe + ".V_ANRG" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaRemote + ".arsoe_V_ANRG;");
  }

  private void Create_BOCOGE() {
    this.EnqueueWithInfo(
         "CREATE VIEW " + schemaArsoe + ".BOCOGE" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaRemote + ".arsoe_BOCOGE;");
  }

  private void Create_BOFIGE() {
    this.EnqueueWithInfo(
         "CREATE VIEW " + schemaArsoe + ".BOFIGE" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaRemote + ".arsoe_BOFIGE;");
  }

  private void Create_ECB() {
    this.EnqueueWithInfo(
         "CREATE VIEW " + schemaArsoe + ".ECB" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaRemote + ".arsoe_ECB;");

    // Single-row lookup on a five-part key made of the herd (CpCheptel, Cheptel), the contract
    // start TDDebCon, CodeRace and TypeContrat. A row that differs in any one of these is not
    // returned, for example the same herd and date with another CodeRace.
    this.EnqueueWithInfo(
         "CREATE PROCEDURE " + schemaArsoe + ".sp_get_ECB" + Environment.NewLine +
         "       @CpCheptel char(2)," + Environment.NewLine +
         "       @Cheptel char(8)," + Environment.NewLine +
         "       @TDDebCon date," + Environment.NewLine +
         "       @CodeRace char(2)," + Environment.NewLine +
         "       @TypeContrat char(1)" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "BEGIN" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaArsoe + ".ECB" + Environment.NewLine +
         "  WHERE ((CpCheptel=@CpCheptel) AND (Cheptel=@Cheptel) AND (TDDebCon=@TDDebCon) AND (CodeRace=@CodeRace) AND (TypeContrat=@TypeContrat))" + Environment.NewLine +
         "END");

    // @OnlyActif=1 keeps only contracts with no TDFinCon, and 0 returns all of the herd's
    // contracts. A NULL @OnlyActif makes the IF test unknown, so it also falls to the ELSE branch
    // and returns everything. Both branches sort by TDDebCon and then CodeRace, so callers get the
    // same order either way.
    this.EnqueueWithInfo(
         "CREATE PROCEDURE " + schemaArsoe + ".sp_getcol_ECB" + Environment.NewLine +
         "       @CpCheptel char(2)," + Environment.NewLine +
         "       @Cheptel char(8)," + Environment.NewLine +
         "       @OnlyActif bit" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "BEGIN" + Environment.NewLine +
         "" + Environment.NewLine +
         "  IF (@OnlyActif=1)" + Environment.NewLine +
         "   BEGIN" + Environment.NewLine +
         "    SELECT * FROM " + schemaArsoe + ".ECB" + Environment.NewLine +
         "    WHERE ((CpCheptel=@CpCheptel) AND (Cheptel=@Cheptel) AND (TDFinCon IS NULL))" + Environment.NewLine +
         "    ORDER BY TDDebCon, CodeRace" + Environment.NewLine +
         "   END" + Environment.NewLine +
         "  ELSE" + Environment.NewLine +
         "   BEGIN" + Environment.NewLine +
         "    SELECT * FROM " + schemaArsoe + ".ECB" + Environment.NewLine +
         "    WHERE ((CpCheptel=@CpCheptel) AND (Cheptel=@Cheptel))" + Environment.NewLine +
         "    ORDER BY TDDebCon, CodeRace" + Environment.NewLine +
         "   END" + Environment.NewLine +
         "" + Environment.NewLine +
         "END");
  }

  private void Create_EVTREPRO() {
    this.EnqueueWithInfo(
         "CREATE VIEW " + schemaArsoe + ".EVTREPRO" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaRemote + ".arsoe_EVTREPRO;");

    // Returns one row with the animal's latest TDEven on or before @DtLimite, or a single NULL
    // when nothing matches, since MAX over no rows yields NULL. TypeEven is compared with LIKE, so
    // a caller may pass a pattern such as a one-character prefix followed by %. The parameter is
    // varchar(2), so SQL Server cuts longer arguments to their first two characters.
    this.EnqueueWithInfo(
         "CREATE PROCEDURE " + schemaArsoe + ".sp_getval_EVTREPRO_DernierEvt" + Environment.NewLine +
         "       @PaysBovin char(2)," + Environment.NewLine +
         "       @Bovin varchar(12)," + Environment.NewLine +
         "       @TypeEven varchar(2)," + Environment.NewLine +
         "       @DtLimite date" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "BEGIN" + Environment.NewLine +
         "" + Environment.NewLine +
         "	SELECT Max(TDEven) AS DtDernierEvt" + Environment.NewLine +
         "    FROM " + schemaArsoe + ".EVTREPRO" + Environment.NewLine +
         "    WHERE ((PaysBovin=@PaysBovin)" + Environment.NewLine +
         "       AND (Bovin=@Bovin)" + Environment.NewLine +
         "       AND (TypeEven like @TypeEven)" + Environment.NewLine +
         "       AND (TDEven<=@DtLimite));" + Environment.NewLine +
         "" + Environment.NewLine +
         "END");
  }

  private void Create_GEN() {
    this.EnqueueWithInfo(
         "CREATE VIEW " + schemaArsoe + ".GEN" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaRemote + ".arsoe_GEN;");

    // Looks up one animal by CpBovin and Bovin against the GEN view.
    this.EnqueueWithInfo(
         "CREATE PROCEDURE " + schemaArsoe + ".sp_get_GEN" + Environment.NewLine +
         "       @CpBovin char(2)," + Environment.NewLine +
         "       @Bovin varchar(12)" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "BEGIN" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaArsoe + ".GEN" + Environment.NewLine +
         "  WHERE ((CpBovin=@CpBovin) AND (Bovin=@Bovin))" + Environment.NewLine +
         "END");
  }
} //Migrate0004To0005
