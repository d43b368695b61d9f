/*
 * Builds the ordered list of SQL commands that make tables and views of the ArsoeIpg database
 * readable inside EdeNew under the arsoe schema. Create_Remotes first enqueues one synonym per
 * source object in the remote schema. Each later Create_ method then enqueues a view arsoe.X that
 * selects from remote.arsoe_X. Some of them also enqueue stored procedures that filter that view
 * by a two-part key. FillSqlCommands fixes the order: synonyms before views, and each procedure
 * after the view it reads. Nothing is executed in this class; commands are only enqueued.
 */
using System;

using GallaTor.Data.SqlServer;

using Lordaren.Core.Data;

namespace Lordaren.Ede.Data.Migrations
{
  internal class Migrate0008To0009 : BaseSqlServerDapperUpdater
  {
    public Migrate0008To0009(IServiceProvider serviceProvider) : base(LordarenDatabases.EdeNew, serviceProvider)
    {
      // Registers ArsoeIpg as a neighbouring database with the value 4. The next two migrations
      // pass 5 and then 6 for the same database.
      AddNeighborDbRequirement(LordarenDatabases.ArsoeIpg, 4);
    }

    /// <summary>
    /// Create_Remotes must stay first because every view below reads a remote.arsoe_ synonym.
    /// Inside each method, the view is enqueued before the procedures that query it.
    /// </summary>
    protected override void FillSqlCommands()
    {
      Create_Remotes();
      Create_RFCOPO();
      Create_CHEPAC();
      Create_CHEPCO();
      Create_CHEPID();
      Create_CHESPR();
      Create_CHS();
      Create_CONDUITE_CHEPTEL();
      Create_DET();
      Create_DETENTEUR();
      Create_PCO();
      Create_PERSID();
      Create_PRD();
      Create_ENT();
      Create_RAT();
      Create_IND();
      Create_NUMDET();
      Create_NUMEXP();
      Create_Views();
    }

    private void Create_Remotes()
    {
      // Resolved through DBStore at run time, so the synonyms point at whatever physical name the
      // ArsoeIpg database has.
      var arsoeDb = DBStore.DatabaseName(LordarenDatabases.ArsoeIpg);

      // The arguments are the target schema remote, the source database, the source schema arsoe
      // and the object name. The views below read the result as remote.arsoe_<name>, for example
      // RFCOPO becomes remote.arsoe_RFCOPO.
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "RFCOPO");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "CHEPAC");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "CHEPCO");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "CHEPID");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "CHESPR");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "CHS");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "CONDUITE_CHEPTEL");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "DET");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "DETENTEUR");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "PCO");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "PERSID");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "PRD");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "ENT");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "RAT");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "IND");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "NUMDET");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "NUMEXP");
      // The V_ entries are source views rather than tables; Create_Views wraps each of them the
      // same way.
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "V_PERSID");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "V_CHEPCO_PERSID");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "V_ENTITE_GLOBAL");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "V_DERNIERE_CONDUITE_CHEPTEL");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "V_Cheptel_Dernier_NUMEXP");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "V_Detenteur_Dernier_NUMDET");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "V_NUMRAT");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "V_NUMRAT_ACTIFS");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "V_SITE");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "V_ELEVEURS_ACTIF");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "V_ELEVEURS_PORCINS_ACTIFS");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "V_ELEVEURS_OC_ACTIFS");
      EnqueueCreateSynonym("remote", arsoeDb, "arsoe", "V_Max_PeriodeProduction");
    }

    private void Create_RFCOPO()
    {
      // Each wrapper is a plain SELECT * over its synonym, so the view's column list is the one
      // the source object had when the view was created.
      EnqueueWithInfo(@"CREATE VIEW arsoe.RFCOPO
AS
  SELECT *
  FROM remote.arsoe_RFCOPO;");
    }

    private void Create_CHEPAC()
    {
      EnqueueWithInfo(@"CREATE VIEW arsoe.CHEPAC
AS
  SELECT *
  FROM remote.arsoe_CHEPAC;");
      // Returns every CHEPAC row for one key made of a 2-character COPACH and an 8-character
      // NUCHEP, oldest DACRCH first. The getcol procedures sort their rows; the get procedures do
      // not.
      EnqueueWithInfo(@"CREATE PROCEDURE arsoe.sp_getcol_CHEPAC
       @COPACH char(2),
       @NUCHEP char(8)
AS
BEGIN
  SELECT * FROM arsoe.CHEPAC
  WHERE ((COPACH=@COPACH) AND (NUCHEP=@NUCHEP))
  ORDER BY DACRCH ASC
END");
    }

    private void Create_CHEPCO()
    {
      EnqueueWithInfo(@"CREATE VIEW arsoe.CHEPCO
AS
  SELECT *
  FROM remote.arsoe_CHEPCO;");
    }

    private void Create_CHEPID()
    {
      EnqueueWithInfo(@"CREATE VIEW arsoe.CHEPID
AS
  SELECT *
  FROM remote.arsoe_CHEPID;");
      // Adds the commune label LIBELO as Commune by joining RFCOPO on commune number, department
      // and postal code together. Because this is an INNER JOIN, a CHEPID row whose three values
      // match no RFCOPO row is left out. A key that exists in CHEPID can therefore still return
      // nothing here.
      EnqueueWithInfo(@"CREATE PROCEDURE arsoe.sp_get_CHEPID
       @COPACH char(2),
       @NUCHEP char(8)
AS
BEGIN
  SELECT ch.*,
         cp.LIBELO as Commune
  FROM arsoe.CHEPID ch
  INNER JOIN arsoe.RFCOPO cp ON (ch.NUCOMM = cp.NUCOMM)
        AND (ch.NUDEPA = cp.NUDEPA)
        AND (ch.COPOST = cp.COPOST)
  WHERE ((COPACH=@COPACH) AND (NUCHEP=@NUCHEP))
END");
    }

    private void Create_CHESPR()
    {
      EnqueueWithInfo(@"CREATE VIEW arsoe.CHESPR
AS
  SELECT *
  FROM remote.arsoe_CHESPR;");
    }

    private void Create_CHS()
    {
      EnqueueWithInfo(@"CREATE VIEW arsoe.CHS
AS
  SELECT *
  FROM remote.arsoe_CHS;");
      // No ORDER BY, so the row order is not fixed when several CHS rows share the key.
      EnqueueWithInfo(@"CREATE PROCEDURE arsoe.sp_get_CHS
       @CpCheptel char(2),
       @Cheptel char(8)
AS
BEGIN
  SELECT * FROM arsoe.CHS
  WHERE ((CpCheptel=@CpCheptel) AND (Cheptel=@Cheptel))
END");
    }

    private void Create_CONDUITE_CHEPTEL()
    {
      EnqueueWithInfo(@"CREATE VIEW arsoe.CONDUITE_CHEPTEL
AS
  SELECT *
  FROM remote.arsoe_CONDUITE_CHEPTEL;");
      // CONDUITE_CHEPTEL is read by two keys: this procedure uses the cheptel pair, and the next
      // one uses the detenteur pair. Both sort by DtDebut, so the rows come oldest first.
      EnqueueWithInfo(@"CREATE PROCEDURE arsoe.sp_getcol_CONDUITE_CHEPTEL_Cheptel
       @PaysCheptel char(2),
       @NumCheptel char(8)
AS
BEGIN

  SELECT * FROM arsoe.CONDUITE_CHEPTEL
  WHERE ((PaysCheptel=@PaysCheptel) AND (NumCheptel=@NumCheptel))
  ORDER BY DtDebut ASC;

END");
      // Same query shape as the cheptel variant, but keyed on PaysDetenteur and NumDetenteur,
      // which is varchar(12) rather than char(8).
      EnqueueWithInfo(@"CREATE PROCEDURE arsoe.sp_getcol_CONDUITE_CHEPTEL_Detenteur
       @PaysDetenteur char(2),
       @NumDetenteur varchar(12)
AS
BEGIN

  SELECT * FROM arsoe.CONDUITE_CHEPTEL
  WHERE ((PaysDetenteur=@PaysDetenteur) AND (NumDetenteur=@NumDetenteur))
  ORDER BY DtDebut ASC;

END");
    }

    private void Create_DET()
    {
      EnqueueWithInfo(@"CREATE VIEW arsoe.DET
AS
  SELECT *
  FROM remote.arsoe_DET;");
    }

    private void Create_DETENTEUR()
    {
      EnqueueWithInfo(@"CREATE VIEW arsoe.DETENTEUR
AS
  SELECT *
  FROM remote.arsoe_DETENTEUR;");
      // Lookup by the detenteur pair with no ordering, unlike the CONDUITE_CHEPTEL procedures
      // keyed the same way.
      EnqueueWithInfo(@"CREATE PROCEDURE arsoe.sp_get_DETENTEUR
       @PaysDetenteur char(2),
       @NumDetenteur varchar(12)
AS
BEGIN

  SELECT * FROM arsoe.DETENTEUR
  WHERE ((PaysDetenteur=@PaysDetenteur) AND (NumDetenteur=@NumDetenteur));

END");
    }

    private void Create_PCO()
    {
      EnqueueWithInfo(@"CREATE VIEW arsoe.PCO
AS
  SELECT *
  FROM remote.arsoe_PCO;");
    }

    private void Create_PERSID()
    {
      EnqueueWithInfo(@"CREATE VIEW arsoe.PERSID
AS
  SELECT *
  FROM remote.arsoe_PERSID;");
    }

    private void Create_PRD()
    {
      EnqueueWithInfo(@"CREATE VIEW arsoe.PRD
AS
  SELECT *
  FROM remote.arsoe_PRD;");
      // Sorted by Espece first and then by TDDebPr, so the rows of one species stay together in
      // start-date order.
      EnqueueWithInfo(@"CREATE PROCEDURE arsoe.sp_getcol_PRD
       @CpCheptel char(2),
       @Cheptel char(8)
AS
BEGIN
  SELECT * FROM arsoe.PRD
  WHERE ((CpCheptel=@CpCheptel) AND (Cheptel=@Cheptel))
  ORDER BY Espece ASC,TDDebPr ASC
END");
    }

    private void Create_ENT()
    {
      EnqueueWithInfo(@"CREATE VIEW arsoe.ENT
AS
  SELECT *
  FROM remote.arsoe_ENT;");
      // DISTINCT covers only the descriptive columns. Two ENT rows for one entity that differ only
      // in production columns such as TDDebPrd or ModeElv collapse into one row here.
      // sp_getcol_ENT below returns both of those rows.
      EnqueueWithInfo(@"CREATE PROCEDURE arsoe.sp_get_ENT
       @CpEntite char(2),
       @Entite varchar(12)
AS
BEGIN
  SELECT DISTINCT CpEntite, Entite, Espece, NomEntite, Capacite, Adresse1, Adresse2, CPostal, Commune, NomCommune
  FROM arsoe.ENT
  WHERE ((CpEntite=@CpEntite) AND (Entite=@Entite))
END");
      // Returns the per-row production columns for the same key, oldest TDDebPrd first.
      EnqueueWithInfo(@"CREATE PROCEDURE arsoe.sp_getcol_ENT
       @CpEntite char(2),
       @Entite varchar(12)
AS
BEGIN
  SELECT CpEntite, Entite, EspeceElem, TDDebPrd, TDFinPrd, CodeFil, ModeElv
  FROM arsoe.ENT
  WHERE ((CpEntite=@CpEntite) AND (Entite=@Entite))
  ORDER BY TDDebPrd ASC
END");
    }

    private void Create_RAT()
    {
      EnqueueWithInfo(@"CREATE VIEW arsoe.RAT
AS
  SELECT *
  FROM remote.arsoe_RAT;");
      // Rows for the cheptel pair, ordered by TDDebRa ascending.
      EnqueueWithInfo(@"CREATE PROCEDURE arsoe.sp_getcol_RAT
       @CpCheptel char(2),
       @Cheptel char(8)
AS
BEGIN
  SELECT * FROM arsoe.RAT
  WHERE ((CpCheptel=@CpCheptel) AND (Cheptel=@Cheptel))
  ORDER BY TDDebRa ASC
END");
    }

    private void Create_IND()
    {
      EnqueueWithInfo(@"CREATE VIEW arsoe.IND
AS
  SELECT *
  FROM remote.arsoe_IND;");
      // IND is queried by two keys. sp_get_IND uses CpIndic plus the 6-character Indic and does
      // not sort. sp_getcol_IND below uses the cheptel pair and orders by TDDebAff.
      EnqueueWithInfo(@"CREATE PROCEDURE arsoe.sp_get_IND
       @CpIndic char(2),
       @Indic char(6)
AS
BEGIN
  SELECT *
  FROM arsoe.IND
  WHERE ((CpIndic=@CpIndic) AND (Indic=@Indic))
END");
      EnqueueWithInfo(@"CREATE PROCEDURE arsoe.sp_getcol_IND
       @CpCheptel char(2),
       @Cheptel char(8)
AS
BEGIN
  SELECT *
  FROM arsoe.IND
  WHERE ((CpCheptel=@CpCheptel) AND (Cheptel=@Cheptel))
  ORDER BY TDDebAff ASC
END");
    }

    private void Create_NUMDET()
    {
      EnqueueWithInfo(@"CREATE VIEW arsoe.NUMDET
AS
  SELECT *
  FROM remote.arsoe_NUMDET;");
    }

    private void Create_NUMEXP()
    {
      EnqueueWithInfo(@"CREATE VIEW arsoe.NUMEXP
AS
  SELECT *
  FROM remote.arsoe_NUMEXP;");
    }

    private void Create_Views()
    {
      // Each source view gets an arsoe view of the same name. Every one of them except
      // V_ELEVEURS_ACTIF passes all columns through.
      EnqueueWithInfo(@"CREATE VIEW arsoe.V_PERSID
AS
  SELECT *
  FROM remote.arsoe_V_PERSID;");
      EnqueueWithInfo(@"CREATE VIEW arsoe.V_CHEPCO_PERSID
AS
  SELECT *
  FROM remote.arsoe_V_CHEPCO_PERSID;");
      EnqueueWithInfo(@"CREATE VIEW arsoe.V_ENTITE_GLOBAL
AS
  SELECT *
  FROM remote.arsoe_V_ENTITE_GLOBAL;");
      EnqueueWithInfo(@"CREATE VIEW arsoe.V_DERNIERE_CONDUITE_CHEPTEL
AS
  SELECT *
  FROM remote.arsoe_V_DERNIERE_CONDUITE_CHEPTEL;");
      EnqueueWithInfo(@"CREATE VIEW arsoe.V_Cheptel_Dernier_NUMEXP
AS
  SELECT *
  FROM remote.arsoe_V_Cheptel_Dernier_NUMEXP;");
      EnqueueWithInfo(@"CREATE VIEW arsoe.V_Detenteur_Dernier_NUMDET
AS
  SELECT *
  FROM remote.arsoe_V_Detenteur_Dernier_NUMDET;");
      EnqueueWithInfo(@"CREATE VIEW arsoe.V_NUMRAT
AS
  SELECT *
  FROM remote.arsoe_V_NUMRAT;");
      EnqueueWithInfo(@"CREATE VIEW arsoe.V_NUMRAT_ACTIFS
AS
  SELECT *
  FROM remote.arsoe_V_NUMRAT_ACTIFS;");
      EnqueueWithInfo(@"CREATE VIEW arsoe.V_SITE
AS
  SELECT *
  FROM remote.arsoe_V_SITE;");
      // The nine columns are listed by name, so only these are exposed. Columns added to the
      // source view later stay hidden here.
      EnqueueWithInfo(@"CREATE VIEW arsoe.V_ELEVEURS_ACTIF
AS
  SELECT Departement,
         CpCheptel,
         Cheptel,
         TDDebPrBovin,
         TDDebPrOvin,
         TDDebPrCaprin,
         TDDebPrPorcin,
         TDDebPrVolaille,
         Productions
  FROM remote.arsoe_V_ELEVEURS_ACTIF;");
      EnqueueWithInfo(@"CREATE VIEW arsoe.V_ELEVEURS_PORCINS_ACTIFS
AS
  SELECT *
  FROM remote.arsoe_V_ELEVEURS_PORCINS_ACTIFS;");
      EnqueueWithInfo(@"CREATE VIEW arsoe.V_ELEVEURS_OC_ACTIFS
AS
  SELECT *
  FROM remote.arsoe_V_ELEVEURS_OC_ACTIFS;");
      EnqueueWithInfo(@"CREATE VIEW arsoe.V_Max_PeriodeProduction
AS
  SELECT *
  FROM remote.arsoe_V_Max_PeriodeProduction;");
    }
  }
}
