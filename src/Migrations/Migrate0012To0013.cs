/*
 * Continues the EdeNew schema upgrades by exposing a further set of ArsoeIpg objects, using the
 * same pattern as the previous migration. The constructor passes 8 for the ArsoeIpg requirement.
 * FillSqlCommands queues the synonyms first, then one pass-through view per object, then lookup
 * procedures for a few objects. Most objects go into the arsoe schema, while V_RACE and its
 * procedures are placed in the ref schema.
 */
using System;
using GallaTor.Data;
using GallaTor.Data.SqlServer;
using Lordaren.Core.Data;

namespace Lordaren.Ede.Data.Migrations
{
  internal class Migrate0012To0013 : BaseSqlServerDapperUpdater
  {
    public Migrate0012To0013(IServiceProvider serviceProvider)
      : base(LordarenDatabases.EdeNew, serviceProvider)
    {
      // Passes 8 for the ArsoeIpg requirement, one more than the previous migration; the synonyms
      // added here point into that database.
      AddNeighborDbRequirement(LordarenDatabases.ArsoeIpg, 8);
    }

    /// <summary>
    /// Create_Remotes runs first because each view below names a remote.arsoe_ synonym, and SQL
    /// Server will not create a view over an object that does not exist yet.
    /// </summary>
    protected override void FillSqlCommands()
    {
      Create_Remotes();
      Create_RFCDFG();
      Create_RFCOFG();
      Create_RFEIPG();
      Create_RFERNR();
      Create_RFFCEC();
      Create_RFINGC();
      Create_RFORGA();
      Create_RFORSI();
      Create_RFPADI();
      Create_RFPAIP();
      Create_RFRACE();
      Create_RFREFI();
      Create_RFSICI();
      Create_RFSIPG();
      Create_RFSITE();
      Create_RFTYEI();
      Create_RFTYER();
      Create_RFVADU();
      Create_V_RACE();
    }

    private void Create_Remotes()
    {
      // Looks up the ArsoeIpg database name at run time, so the synonyms follow the configured
      // name instead of a fixed one.
      string remoteIpgName = DBStore.DatabaseName(LordarenDatabases.ArsoeIpg);

      // Each object read by a view below gets one synonym here. V_RACE is listed with arsoe like
      // the rest, because its view reads remote.arsoe_V_RACE even though that view lives in the
      // ref schema.
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "RFCDFG");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "RFCOFG");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "RFEIPG");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "RFERNR");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "RFFCEC");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "RFINGC");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "RFORGA");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "RFORSI");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "RFPADI");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "RFPAIP");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "RFRACE");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "RFREFI");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "RFSICI");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "RFSIPG");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "RFSITE");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "RFTYEI");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "RFTYER");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "RFVADU");
      EnqueueCreateSynonym("remote", remoteIpgName, "arsoe", "V_RACE");
    }

    private void Create_RFCDFG()
    {
      // Pass-through view. SQL Server fixes the columns of SELECT * when it creates the view, so a
      // column change on the remote side needs the view refreshed.
      EnqueueWithInfo("CREATE VIEW arsoe.RFCDFG" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_RFCDFG;");
    }

    private void Create_RFCOFG()
    {
      EnqueueWithInfo("CREATE VIEW arsoe.RFCOFG" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_RFCOFG;");
    }

    private void Create_RFEIPG()
    {
      EnqueueWithInfo("CREATE VIEW arsoe.RFEIPG" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_RFEIPG;");

      // Looks up RFEIPG rows by the one-character CAENTR code. sp_getcol_RFEIPG below returns the
      // whole table sorted by the same column.
      EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_get_RFEIPG" + Environment.NewLine +
        "       @CAENTR char(1)" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "BEGIN" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM arsoe.RFEIPG" + Environment.NewLine +
        "  WHERE CAENTR=@CAENTR" + Environment.NewLine +
        "END");

      // Takes no parameters and returns every row, ordered by CAENTR.
      EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_getcol_RFEIPG" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "BEGIN" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM arsoe.RFEIPG" + Environment.NewLine +
        "  ORDER BY CAENTR ASC" + Environment.NewLine +
        "END");
    }

    private void Create_RFERNR()
    {
      // RFERNR, RFFCEC, RFINGC, RFORGA and RFORSI get views only.
      EnqueueWithInfo("CREATE VIEW arsoe.RFERNR" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_RFERNR;");
    }

    private void Create_RFFCEC()
    {
      EnqueueWithInfo("CREATE VIEW arsoe.RFFCEC" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_RFFCEC;");
    }

    private void Create_RFINGC()
    {
      EnqueueWithInfo("CREATE VIEW arsoe.RFINGC" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_RFINGC;");
    }

    private void Create_RFORGA()
    {
      EnqueueWithInfo("CREATE VIEW arsoe.RFORGA" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_RFORGA;");
    }

    private void Create_RFORSI()
    {
      EnqueueWithInfo("CREATE VIEW arsoe.RFORSI" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_RFORSI;");
    }

    private void Create_RFPADI()
    {
      EnqueueWithInfo("CREATE VIEW arsoe.RFPADI" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_RFPADI;");

      // Fetches the rows for one COPARA and VAPARA pair, restricted to COVALI 0. Neither RFPADI
      // procedure ever returns a row with any other COVALI value.
      EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_get_RFPADI" + Environment.NewLine +
        "       @COPARA char(6)," + Environment.NewLine +
        "       @VAPARA char(1)" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "BEGIN" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM arsoe.RFPADI" + Environment.NewLine +
        "  WHERE ((COPARA=@COPARA) AND (VAPARA=@VAPARA) AND (COVALI=0))" + Environment.NewLine +
        "END");

      // Lists the rows for one COPARA with COVALI 0, sorted by LIPARA rather than by VAPARA.
      EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_getcol_RFPADI" + Environment.NewLine +
        "       @COPARA char(6)" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "BEGIN" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM arsoe.RFPADI" + Environment.NewLine +
        "  WHERE ((COPARA=@COPARA) AND (COVALI=0)) ORDER BY LIPARA ASC" + Environment.NewLine +
        "END");
    }

    /// <summary>
    /// RFPAIP, RFRACE, RFREFI and RFSICI get views only.
    /// </summary>
    private void Create_RFPAIP()
    {
      EnqueueWithInfo("CREATE VIEW arsoe.RFPAIP" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_RFPAIP;");
    }

    private void Create_RFRACE()
    {
      EnqueueWithInfo("CREATE VIEW arsoe.RFRACE" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_RFRACE;");
    }

    private void Create_RFREFI()
    {
      EnqueueWithInfo("CREATE VIEW arsoe.RFREFI" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_RFREFI;");
    }

    private void Create_RFSICI()
    {
      EnqueueWithInfo("CREATE VIEW arsoe.RFSICI" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_RFSICI;");
    }

    private void Create_RFSIPG()
    {
      EnqueueWithInfo("CREATE VIEW arsoe.RFSIPG" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_RFSIPG;");

      // Follows the same single-key pattern as RFEIPG, keyed on the one-character CASORT.
      EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_get_RFSIPG" + Environment.NewLine +
        "       @CASORT char(1)" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "BEGIN" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM arsoe.RFSIPG" + Environment.NewLine +
        "  WHERE CASORT=@CASORT" + Environment.NewLine +
        "END");

      // Returns the full table in CASORT order.
      EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_getcol_RFSIPG" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "BEGIN" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM arsoe.RFSIPG" + Environment.NewLine +
        "  ORDER BY CASORT ASC" + Environment.NewLine +
        "END");
    }

    private void Create_RFSITE()
    {
      EnqueueWithInfo("CREATE VIEW arsoe.RFSITE" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_RFSITE;");
    }

    private void Create_RFTYEI()
    {
      EnqueueWithInfo("CREATE VIEW arsoe.RFTYEI" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_RFTYEI;");
    }

    private void Create_RFTYER()
    {
      EnqueueWithInfo("CREATE VIEW arsoe.RFTYER" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_RFTYER;");
    }

    private void Create_RFVADU()
    {
      // Last plain view; like RFSITE, RFTYEI and RFTYER, it has no procedure over it.
      EnqueueWithInfo("CREATE VIEW arsoe.RFVADU" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_RFVADU;");
    }

    private void Create_V_RACE()
    {
      // Unlike every other view in this class, V_RACE is created in the ref schema, though it
      // still reads the remote.arsoe_V_RACE synonym. The procedures below must therefore name
      // ref.V_RACE.
      EnqueueWithInfo("CREATE VIEW ref.V_RACE" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM remote.arsoe_V_RACE;");

      // Looks up rows for a two-character CORABO code. A one-character argument is padded with a
      // space, which the = comparison ignores.
      EnqueueWithInfo("CREATE PROCEDURE ref.sp_get_V_RACE" + Environment.NewLine +
        "       @CORABO char(2)" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "BEGIN" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM ref.V_RACE" + Environment.NewLine +
        "  WHERE CORABO=@CORABO" + Environment.NewLine +
        "END");

      // Lists all of V_RACE ordered by CORABO, using the same key as sp_get_V_RACE.
      EnqueueWithInfo("CREATE PROCEDURE ref.sp_getcol_V_RACE" + Environment.NewLine +
        "AS" + Environment.NewLine +
        "BEGIN" + Environment.NewLine +
        "  SELECT *" + Environment.NewLine +
        "  FROM ref.V_RACE" + Environment.NewLine +
        "  ORDER BY CORABO ASC" + Environment.NewLine +
        "END");
    }
  }
}
