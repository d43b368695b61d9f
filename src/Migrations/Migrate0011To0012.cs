/*
 * Builds a schema upgrade for the EdeNew database that exposes objects of the ArsoeIpg database
 * locally under the arsoe schema. The constructor records a requirement on ArsoeIpg.
 * FillSqlCommands queues work in a fixed order: first the remote synonyms, then for each object a
 * pass-through view, and for some objects lookup procedures over that view. Each view is a SELECT
 * * from remote.arsoe_<name>, so the view and its procedures follow the columns of the remote
 * object. Nothing runs here; each step only enqueues SQL text through the base class helpers.
 */
using System;
using GallaTor.Data;
using GallaTor.Data.SqlServer;
using Lordaren.Core.Data;

namespace Lordaren.Ede.Data.Migrations
{
  internal class Migrate0011To0012 : BaseSqlServerDapperUpdater
  {
    public Migrate0011To0012(IServiceProvider serviceProvider)
      : base(LordarenDatabases.EdeNew, serviceProvider)
    {
      // Declares that this migration depends on the ArsoeIpg database, passing 7 as the value for
      // that requirement; every synonym created below points into that database.
      AddNeighborDbRequirement(LordarenDatabases.ArsoeIpg, 7);
    }

    /// <summary>
    /// Order matters here. Views are created over the synonyms and procedures over the views, and
    /// SQL Server refuses to create a view whose referenced object does not exist yet, so
    /// Create_Remotes must stay first.
    /// </summary>
    protected override void FillSqlCommands()
    {
      Create_Remotes();
      Create_CIRA();
      Create_CIRC();
      Create_PRECIRC();
      Create_COMOC();
      Create_FOC();
      Create_ROC();
      Create_ROCBL();
      Create_ROCBC();
      Create_REPOC();
      // Create_Views covers the V_ objects; each one also gets a local pass-through view before
      // any procedure that reads it.
      Create_Views();
    }

    private void Create_Remotes()
    {
      // Resolves the name of the ArsoeIpg database through DBStore rather than a fixed string, so
      // the synonyms target whatever name that database has where the migration runs.
      string remoteIpgName = DBStore.DatabaseName(LordarenDatabases.ArsoeIpg);

      // Each call passes the schema remote, the target database, the schema arsoe and one object
      // name. The views in this class read from remote.arsoe_<name>, so every object listed here
      // has a matching view below, and adding a view means adding its synonym here as well.
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "CIRA");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "CIRC");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "PRECIRC");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "COMOC");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "FOC");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "ROC");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "ROCBL");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "ROCBC");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "REPOC");
      // Names prefixed V_ are queued exactly like the others; only Create_Views reads them.
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "V_REPOC_I1_SEUL");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "V_MAX_RECENSEMENT_OC");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "V_RECENSEMENT_OC");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "V_ELEVEURS_OC_DERNIER_RECENSEMENT");
    }

    private void Create_CIRA()
    {
      // SQL Server fixes the column list of SELECT * when it creates a view, so columns later
      // added to the remote object stay invisible here until the view is recreated or refreshed.
      EnqueueWithInfo("CREATE VIEW arsoe.CIRA" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "  SELECT *" + Environment.NewLine +
            "  FROM remote.arsoe_CIRA;");
    }

    private void Create_CIRC()
    {
      EnqueueWithInfo("CREATE VIEW arsoe.CIRC" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_CIRC;");

      // Returns every CIRC row whose Identifiant equals the argument; several rows can come back
      // if the column is not unique. SQL Server cuts an argument longer than 20 characters to 20
      // before comparing.
      EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_get_CIRC" + Environment.NewLine +
        "       @Identifiant varchar(20)" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "BEGIN" + Environment.NewLine +
        "  SELECT * FROM arsoe.CIRC" + Environment.NewLine +
        "  WHERE (Identifiant=@Identifiant)" + Environment.NewLine +
        "END");

      // Filters on the pair CpCheptelNot and CheptelNot. Both parameters are fixed-length char, so
      // shorter arguments are padded with spaces, which SQL Server ignores when comparing with =.
      EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_getcol_CIRC_Cheptel" + Environment.NewLine +
        "       @CpCheptelNot char(2)," + Environment.NewLine +
        "       @CheptelNot char(8)" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "BEGIN" + Environment.NewLine +
        "  SELECT * FROM arsoe.CIRC" + Environment.NewLine +
        "  WHERE ((CpCheptelNot=@CpCheptelNot) AND (CheptelNot=@CheptelNot))" + Environment.NewLine +
        "END");

      // BETWEEN is inclusive at both ends, so a row whose TDNotif equals DtDebutNotif or
      // DtFinNotif is returned. ModeNotif is matched with LIKE: passing % matches every mode,
      // while a plain letter behaves like equality.
      EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_getcol_CIRC_CheptelPeriodeMode" + Environment.NewLine +
        "       @CpCheptelNot char(2)," + Environment.NewLine +
        "       @CheptelNot char(8)," + Environment.NewLine +
        "       @DtDebutNotif date," + Environment.NewLine +
        "       @DtFinNotif date," + Environment.NewLine +
        "       @ModeNotif varchar(1)" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "BEGIN" + Environment.NewLine +
        "  SELECT * FROM arsoe.CIRC" + Environment.NewLine +
        "  WHERE ((CpCheptelNot=@CpCheptelNot) AND (CheptelNot=@CheptelNot)" + Environment.NewLine +
        "     AND (TDNotif BETWEEN @DtDebutNotif AND @DtFinNotif)" + Environment.NewLine +
        "     AND (ModeNotif LIKE @ModeNotif))" + Environment.NewLine +
        "END");
    }

    private void Create_PRECIRC()
    {
      // Plain pass-through view; no procedure in this migration reads it.
      EnqueueWithInfo("CREATE VIEW arsoe.PRECIRC" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_PRECIRC;");
    }

    private void Create_COMOC()
    {
      EnqueueWithInfo("CREATE VIEW arsoe.COMOC" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_COMOC;");

      // Returns one row holding a count, which is zero when nothing matches. The department test
      // takes the first two characters of Cheptel: a Cheptel of 35123456 gives 35 and matches a
      // @Departement of '35'. Because LEFT is applied to the column, an index on Cheptel cannot be
      // used for a seek.
      EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_getcount_COMOC_ProduitPeriode" + Environment.NewLine +
        "       @LibPdt varchar(50)," + Environment.NewLine +
        "       @DtDeb date," + Environment.NewLine +
        "       @DtFin date," + Environment.NewLine +
        "       @Departement char(2)" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "BEGIN" + Environment.NewLine +
        "  SELECT Count(*) FROM arsoe.COMOC" + Environment.NewLine +
        "  WHERE ((LibPdt=@LibPdt)" + Environment.NewLine +
        "     AND (TDValid BETWEEN @DtDeb AND @DtFin)" + Environment.NewLine +
        "     AND (LEFT(Cheptel, 2)=@Departement))" + Environment.NewLine +
        "END");
    }

    private void Create_FOC()
    {
      EnqueueWithInfo("CREATE VIEW arsoe.FOC" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_FOC;");
    }

    private void Create_ROC()
    {
      EnqueueWithInfo("CREATE VIEW arsoe.ROC" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_ROC;");
    }

    /// <summary>
    /// ROC, ROCBL and ROCBC each get a view only, with no lookup procedure.
    /// </summary>
    private void Create_ROCBL()
    {
      EnqueueWithInfo("CREATE VIEW arsoe.ROCBL" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_ROCBL;");
    }

    private void Create_ROCBC()
    {
      EnqueueWithInfo("CREATE VIEW arsoe.ROCBC" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_ROCBC;");
    }

    private void Create_REPOC()
    {
      // REPOC is the only object in this class with several procedures; all of them read this
      // local view rather than the synonym.
      EnqueueWithInfo("CREATE VIEW arsoe.REPOC" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_REPOC;");

      // Matches all five columns CpRep, NumRep, TyComm, SsTyCo and FicFab by equality. The
      // procedure that follows is the same query without the FicFab test.
      EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_get_REPOC" + Environment.NewLine +
        "       @CpRep char(2)," + Environment.NewLine +
        "       @NumRep varchar(12)," + Environment.NewLine +
        "       @TyComm char(1)," + Environment.NewLine +
        "       @SsTyCo char(1)," + Environment.NewLine +
        "       @FicFab varchar(12)" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "BEGIN" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM arsoe.REPOC" + Environment.NewLine +
        "  WHERE ((CpRep=@CpRep) AND (NumRep=@NumRep) AND (TyComm=@TyComm) AND (SsTyCo=@SsTyCo) AND (FicFab=@FicFab))" + Environment.NewLine +
        "END");

      // Drops the FicFab condition, so it can return several rows for one CpRep, NumRep, TyComm
      // and SsTyCo combination. It has no ORDER BY, so those rows come back in no guaranteed
      // order.
      EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_get_REPOC_SansFicFab" + Environment.NewLine +
        "       @CpRep char(2)," + Environment.NewLine +
        "       @NumRep varchar(12)," + Environment.NewLine +
        "       @TyComm char(1)," + Environment.NewLine +
        "       @SsTyCo char(1)" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "BEGIN" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM arsoe.REPOC" + Environment.NewLine +
        "  WHERE ((CpRep=@CpRep) AND (NumRep=@NumRep) AND (TyComm=@TyComm) AND (SsTyCo=@SsTyCo))" + Environment.NewLine +
        "END");

      // Selects by CpCheptel and Cheptel rather than by CpRep and NumRep, and sorts by the REPOC
      // key columns. Rows that tie on all four sort columns still come back in no fixed order
      // among themselves.
      EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_getcol_REPOC" + Environment.NewLine +
        "       @CpCheptel char(2)," + Environment.NewLine +
        "       @Cheptel char(8)," + Environment.NewLine +
        "       @TyComm char(1)," + Environment.NewLine +
        "       @SsTyCo char(1)" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "BEGIN" + Environment.NewLine +
        "  SELECT * FROM arsoe.REPOC" + Environment.NewLine +
        "  WHERE ((CpCheptel=@CpCheptel) AND (Cheptel=@Cheptel) AND (TyComm=@TyComm) AND (SsTyCo=@SsTyCo))" + Environment.NewLine +
        "  ORDER BY CpRep ASC, NumRep ASC, TyComm ASC, SsTyCo ASC" + Environment.NewLine +
        "END");
    }

    private void Create_Views()
    {
      // V_REPOC_I1_SEUL gets a list procedure and a count procedure with the same WHERE clause.
      // Against the same data and arguments, the count therefore equals the number of rows the
      // list returns.
      EnqueueWithInfo("CREATE VIEW arsoe.V_REPOC_I1_SEUL" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_V_REPOC_I1_SEUL;");

      // TDDateFic BETWEEN DtDeb AND DtFin includes both bounds; if DtDeb is later than DtFin, no
      // row matches.
      EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_getcol_V_REPOC_I1_SEUL" + Environment.NewLine +
        "       @CpCheptel char(2)," + Environment.NewLine +
        "       @Cheptel char(8)," + Environment.NewLine +
        "       @DtDeb date," + Environment.NewLine +
        "       @DtFin date" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "BEGIN" + Environment.NewLine +
        "  SELECT * FROM arsoe.V_REPOC_I1_SEUL" + Environment.NewLine +
        "  WHERE ((CpCheptel=@CpCheptel) AND (Cheptel=@Cheptel) AND (TDDateFic BETWEEN @DtDeb AND @DtFin))" + Environment.NewLine +
        "  ORDER BY CpRep ASC, NumRep ASC" + Environment.NewLine +
        "END");

      // Uses the same filter as sp_getcol_V_REPOC_I1_SEUL; keep the two WHERE clauses identical
      // when changing either one.
      EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_getcount_V_REPOC_I1_SEUL" + Environment.NewLine +
        "       @CpCheptel char(2)," + Environment.NewLine +
        "       @Cheptel char(8)," + Environment.NewLine +
        "       @DtDeb date," + Environment.NewLine +
        "       @DtFin date" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "BEGIN" + Environment.NewLine +
        "  SELECT Count(*) FROM arsoe.V_REPOC_I1_SEUL" + Environment.NewLine +
        "  WHERE ((CpCheptel=@CpCheptel) AND (Cheptel=@Cheptel) AND (TDDateFic BETWEEN @DtDeb AND @DtFin))" + Environment.NewLine +
        "END");

      // V_MAX_RECENSEMENT_OC gets a view only, with no procedure.
      EnqueueWithInfo("CREATE VIEW arsoe.V_MAX_RECENSEMENT_OC" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_V_MAX_RECENSEMENT_OC;");

      EnqueueWithInfo("CREATE VIEW arsoe.V_RECENSEMENT_OC" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_V_RECENSEMENT_OC;");

      // AnneeBDNI is compared as char(4), so the year must be passed as four characters; the =
      // test finds only the rows for exactly that year.
      EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_get_V_RECENSEMENT_OC" + Environment.NewLine +
        "       @CpCheptel char(2)," + Environment.NewLine +
        "       @Cheptel char(8)," + Environment.NewLine +
        "       @AnneeBDNI char(4)" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "BEGIN" + Environment.NewLine +
        "  SELECT * FROM arsoe.V_RECENSEMENT_OC" + Environment.NewLine +
        "  WHERE ((CpCheptel=@CpCheptel) AND (Cheptel=@Cheptel) AND (AnneeBDNI=@AnneeBDNI))" + Environment.NewLine +
        "END");

      // Returns the single latest row at or before the limit. AnneeBDNI is text, but for
      // four-digit values string order equals numeric order. Example: with rows for 2018, 2019 and
      // 2021 and a limit of 2020, the 2021 row is filtered out and the DESC sort puts 2019 first.
      // No row comes back if every year is above the limit.
      EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_get_V_RECENSEMENT_OC_MaxAnnee" + Environment.NewLine +
        "       @CpCheptel char(2)," + Environment.NewLine +
        "       @Cheptel char(8)," + Environment.NewLine +
        "       @LimiteAnneeBDNI CHAR(4)" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "BEGIN" + Environment.NewLine +
        "  SELECT TOP(1) * FROM arsoe.V_RECENSEMENT_OC" + Environment.NewLine +
        "  WHERE ((CpCheptel=@CpCheptel) AND (Cheptel=@Cheptel) AND (AnneeBDNI<=@LimiteAnneeBDNI))" + Environment.NewLine +
        "  ORDER BY AnneeBDNI DESC;" + Environment.NewLine +
        "END");

      // Mirrors the MaxAnnee query, but with no limit and an ascending sort, so it returns the
      // earliest year on record for the pair.
      EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_get_V_RECENSEMENT_OC_MinAnnee" + Environment.NewLine +
        "       @CpCheptel char(2)," + Environment.NewLine +
        "       @Cheptel char(8)" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "BEGIN" + Environment.NewLine +
        "  SELECT TOP(1) * FROM arsoe.V_RECENSEMENT_OC" + Environment.NewLine +
        "  WHERE ((CpCheptel=@CpCheptel) AND (Cheptel=@Cheptel))" + Environment.NewLine +
        "  ORDER BY AnneeBDNI ASC;" + Environment.NewLine +
        "END");

      // Returns every year for the pair, oldest first; its first row matches what
      // sp_get_V_RECENSEMENT_OC_MinAnnee returns.
      EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_getcol_V_RECENSEMENT_OC" + Environment.NewLine +
        "       @CpCheptel char(2)," + Environment.NewLine +
        "       @Cheptel char(8)" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "BEGIN" + Environment.NewLine +
        "  SELECT * FROM arsoe.V_RECENSEMENT_OC" + Environment.NewLine +
        "  WHERE ((CpCheptel=@CpCheptel) AND (Cheptel=@Cheptel))" + Environment.NewLine +
        "  ORDER BY AnneeBDNI ASC;" + Environment.NewLine +
        "END");

      // The last view has no procedure over it in this migration.
      EnqueueWithInfo("CREATE VIEW arsoe.V_ELEVEURS_OC_DERNIER_RECENSEMENT" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_V_ELEVEURS_OC_DERNIER_RECENSEMENT;");
    }
  }
}
