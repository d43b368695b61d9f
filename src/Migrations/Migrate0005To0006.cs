/*
 * Adds four more ArsoeCpb tables to the EdeNew arsoe layer and requires ArsoeCpb at version 2: a
 * synonym in the remote schema and a pass-through view for each, plus stored procedures over FG
 * and FG_DERNIER_MOIS. As in the other migrations, FillSqlCommands enqueues the synonyms first,
 * then each view, then the procedures that read it, each as its own command.
 */
namespace Lordaren.Ede.Data.Migrations;

using GallaTor.Data.SqlServer;
using Lordaren.Core.Data;
using System;

internal class Migrate0005To0006 : BaseSqlServerDapperUpdater {
  private const string schemaRemote = "remote";
  private const string schemaArsoe = "arsoe";

  public Migrate0005To0006(IServiceProvider serviceProvider) : base(LordarenDatabases.EdeNew, serviceProvider) {
    // ArsoeCpb must be at version 2 here; the FG, FG_DERNIER_MOIS, PES and RFI synonyms below
    // point into it.
    this.AddNeighborDbRequirement(LordarenDatabases.ArsoeCpb, version: 2);
  }

  protected override void FillSqlCommands() {
    this.Create_Remotes();

    this.Create_FG();
    this.Create_FG_DERNIER_MOIS();
    this.Create_PES();
    this.Create_RFI();
  }

  private void Create_Remotes() {
    // The name is resolved at run time from DBStore, so the synonyms follow the installation's
    // name for ArsoeCpb.
    string arsoeCpbDbName = this.DBStore.DatabaseName(LordarenDatabases.ArsoeCpb);
    this.EnqueueCreateSynonym(schemaRemote, arsoeCpbDbName, schemaArsoe, "FG");
    this.EnqueueCreateSynonym(schemaRemote, arsoeCpbDbName, schemaArsoe, "FG_DERNIER_MOIS");
    this.EnqueueCreateSynonym(schemaRemote, arsoeCpbDbName, schemaArsoe, "PES");
    this.EnqueueCreateSynonym(schemaRemote, arsoeCpbDbName, schemaArsoe, "RFI");
  }

  private void Create_FG() {
    this.EnqueueWithInfo(
        "CREATE VIEW " + schemaArsoe + ".FG" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM " + schemaRemote + ".arsoe_FG;");

    // Exact lookup of one gestation record by mother (CpMere, NumMere) and DtFinGestation.
    this.EnqueueWithInfo(
        "CREATE PROCEDURE " + schemaArsoe + ".sp_get_FG" + Environment.NewLine +
        "       @CpMere char(2)," + Environment.NewLine +
        "       @NumMere varchar(12)," + Environment.NewLine +
        "       @DtFinGestation date" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "BEGIN" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM " + schemaArsoe + ".FG" + Environment.NewLine +
        "  WHERE ((CpMere=@CpMere) AND (NumMere=@NumMere) AND (DtFinGestation=@DtFinGestation))" + Environment.NewLine +
        "END");

    // A subquery finds the latest gestation end on or before @DtLimite, and the join back to FG
    // returns every row with that date. If the mother has no FG row up to the limit, MAX yields
    // NULL, the join never matches and the result is empty. If two rows share the latest date,
    // both are returned. The outer tests on CpMere and NumMere are needed because the subquery
    // contributes only the date.
    this.EnqueueWithInfo(
        "CREATE PROCEDURE " + schemaArsoe + ".sp_get_FG_DerniereFg" + Environment.NewLine +
        "       @CpMere char(2)," + Environment.NewLine +
        "       @NumMere varchar(12)," + Environment.NewLine +
        "       @DtLimite date" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "BEGIN" + Environment.NewLine +
        "" + Environment.NewLine +
        "	SELECT f.*" + Environment.NewLine +
        "    FROM " + schemaArsoe + ".FG f" + Environment.NewLine +
        "    INNER JOIN (SELECT MAX(DtFinGestation) AS MaxDtFg FROM " + schemaArsoe + ".FG" + Environment.NewLine +
        "                WHERE ((CpMere=@CpMere) AND (NumMere=@NumMere) AND (DtFinGestation<=@DtLimite))" + Environment.NewLine +
        "               ) As rqMaxFg" + Environment.NewLine +
        "    ON ((f.CpMere=@CpMere) AND (f.NumMere=@NumMere) AND (f.DtFinGestation=rqMaxFg.MaxDtFg));" + Environment.NewLine +
        "" + Environment.NewLine +
        "END");

    // Returns all gestations of one mother, oldest DtFinGestation first.
    this.EnqueueWithInfo(
        "CREATE PROCEDURE " + schemaArsoe + ".sp_getcol_FG" + Environment.NewLine +
        "       @CpMere char(2)," + Environment.NewLine +
        "       @NumMere varchar(12)" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "BEGIN" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM " + schemaArsoe + ".FG" + Environment.NewLine +
        "  WHERE ((CpMere=@CpMere) AND (NumMere=@NumMere))" + Environment.NewLine +
        "  ORDER BY DtFinGestation ASC" + Environment.NewLine +
        "END");
  }

  private void Create_FG_DERNIER_MOIS() {
    this.EnqueueWithInfo(
         "CREATE VIEW " + schemaArsoe + ".FG_DERNIER_MOIS" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaRemote + ".arsoe_FG_DERNIER_MOIS;");

    // Has no date filter, so every FG_DERNIER_MOIS row for the mother is returned, in no fixed
    // order.
    this.EnqueueWithInfo(
         "CREATE PROCEDURE " + schemaArsoe + ".sp_get_FG_DERNIER_MOIS" + Environment.NewLine +
         "       @CpMere char(2)," + Environment.NewLine +
         "       @NumMere varchar(12)" + Environment.NewLine +
         "AS" + Environment.NewLine +
         "BEGIN" + Environment.NewLine +
         "  SELECT *" + Environment.NewLine +
         "  FROM " + schemaArsoe + ".FG_DERNIER_MOIS" + Environment.NewLine +
         "  WHERE ((CpMere=@CpMere) AND (NumMere=@NumMere))" + Environment.NewLine +
         "END");
  }

  private void Create_PES() {
    // PES and RFI are exposed only as views, with no procedures.
    this.EnqueueWithInfo(
        "CREATE VIEW " + schemaArsoe + ".PES" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM " + schemaRemote + ".arsoe_PES;");
  }

  private void Create_RFI() {
    this.EnqueueWithInfo(
        "CREATE VIEW " + schemaArsoe + ".RFI" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM " + schemaRemote + ".arsoe_RFI;");
  }
} //Migrate0005To0006
