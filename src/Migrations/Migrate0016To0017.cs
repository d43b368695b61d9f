/*
 * Builds the SQL that gives the EdeNew database an arsoe schema over objects held in the ArsoeIpg
 * database. FillSqlCommands first enqueues synonyms for nine remote objects. It then enqueues one
 * SELECT * view per object, each reading from a remote.arsoe_ name, plus procedures that filter
 * the SKB and V_BOUCLES_NAISSANCES_LIVREES views. Every statement is only queued through
 * base-class calls; none of them runs in this class.
 */
using GallaTor.Data.SqlServer;
using Lordaren.Core.Data;
using System;

namespace Lordaren.Ede.Data.Migrations
{
    internal class Migrate0016To0017 : BaseSqlServerDapperUpdater
    {
        #region Constructor

        public Migrate0016To0017(IServiceProvider serviceProvider)
            : base(LordarenDatabases.EdeNew, serviceProvider)
        {
            this.AddNeighborDbRequirement(LordarenDatabases.ArsoeIpg, 11);

        }

        #endregion // Constructor

        #region Methods

        /// <summary>
        /// Each helper only enqueues, so the call order here is the order of the queue.
        /// Create_Remotes comes first because every view below selects from a remote.arsoe_ name.
        /// </summary>
        protected override void FillSqlCommands()
        {
            Create_Remotes();
            Create_CMO();
            Create_COF();
            Create_LCM();
            Create_REFREP();
            Create_SKB();
            Create_Views();
        }

        private void Create_Remotes()
        {
            string databaseName = DBStore.DatabaseName(LordarenDatabases.ArsoeIpg);
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "CMO");
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "COF");
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "LCM");
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "REFREP");
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "SKB");
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "V_BOUCLES_BOVINES");
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "V_BOUCLES_NAISSANCES_LIVREES");
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "V_STOCK_ELEVEUR_DISPO");
            base.EnqueueCreateSynonym("remote", databaseName, "arsoe", "V_REBOUCLAGES");
        }

        private void Create_CMO()
        {
            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.CMO
AS
  SELECT *
  FROM remote.arsoe_CMO;");
        }

        private void Create_COF()
        {
            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.COF
AS
  SELECT *
  FROM remote.arsoe_COF;");
        }

        private void Create_LCM()
        {
            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.LCM
AS
  SELECT *
  FROM remote.arsoe_LCM;");
        }

        private void Create_REFREP()
        {
            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.REFREP
AS
  SELECT *
  FROM remote.arsoe_REFREP;");
        }

        private void Create_SKB()
        {
            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.SKB
AS
  SELECT *
  FROM remote.arsoe_SKB;");

            // Returns one animal's rows with TypeBou 4, matched exactly on both CpBovin and Bovin.
            base.EnqueueWithInfo(
    @"CREATE PROCEDURE arsoe.sp_get_SKB_Naiss
       @CpBovin char(2),
       @Bovin varchar(12)
AS
BEGIN
  SELECT *
  FROM arsoe.SKB
  WHERE ((TypeBou=4) AND (CpBovin=@CpBovin) AND (Bovin=@Bovin))
END");
            // Counts rows per Cheptel and TypeBou whose TDComm lies in the inclusive date range
            // and that have no Electro and no TDRetour. @TypeBou goes through LIKE, so passing '%'
            // covers every type. The Electro output column is always NULL here.
            base.EnqueueWithInfo(
@"CREATE PROCEDURE arsoe.sp_getcol_Bilan_SKB_Conventionelle
	@DtMin date,
	@DtMax date,
	@TypeBou varchar(1)
AS
BEGIN

    SELECT Cheptel,
    	   TypeBou,
    	   Count(*) AS NbBoucles,
    	   Electro
	FROM arsoe.SKB
	WHERE ((TDComm BETWEEN @DtMin AND @DtMax)
       AND (TypeBou LIKE @TypeBou)
       AND (Electro IS NULL)
       AND (TDRetour IS NULL))
	GROUP BY Cheptel, TypeBou, Electro
    ORDER BY Cheptel;

END");

            // Applies the same count to rows that do have an Electro value. Grouping by Electro
            // gives a herd one row per distinct Electro value, for example two rows when its tags
            // carry two different codes.
            base.EnqueueWithInfo(
@"CREATE PROCEDURE arsoe.sp_getcol_Bilan_SKB_Electronique
	@DtMin date,
	@DtMax date,
	@TypeBou varchar(1)
AS
BEGIN

    SELECT Cheptel,
    	   TypeBou,
    	   Count(*) AS NbBoucles,
    	   Electro
	FROM arsoe.SKB
	WHERE ((TDComm BETWEEN @DtMin AND @DtMax)
       AND (TypeBou LIKE @TypeBou)
       AND (Electro IS NOT NULL)
       AND (TDRetour IS NULL))
	GROUP BY Cheptel, TypeBou, Electro
    ORDER BY Cheptel;

END");

            // Lists the individual rows behind the conventional count. Cheptel and TypeBou are
            // matched with LIKE, so wildcards widen the search, and results are sorted by TDComm
            // and then Bovin.
            base.EnqueueWithInfo(
@"CREATE PROCEDURE arsoe.sp_getcol_SKB_ForListe_Conv
	@DtMin date,
    @DtMax date,
    @Cheptel varchar(8),
    @TypeBou varchar(1)
AS
BEGIN

	SELECT *
    FROM arsoe.SKB
    WHERE ((TDComm BETWEEN @DtMin AND @DtMax)
       AND (Cheptel LIKE @Cheptel)
       AND (TypeBou LIKE @TypeBou)
       AND (Electro IS NULL)
       AND (TDRetour IS NULL))
    ORDER BY TDComm ASC, Bovin ASC;

END");

            // @Electro is also matched with LIKE, which never matches NULL. Rows without an
            // Electro value therefore stay out even when '%' is passed.
            base.EnqueueWithInfo(
@"CREATE PROCEDURE arsoe.sp_getcol_SKB_ForListe_Elec
	@DtMin date,
    @DtMax date,
    @Cheptel varchar(8),
    @TypeBou varchar(1),
    @Electro varchar(3)
AS
BEGIN

	SELECT *
    FROM arsoe.SKB
    WHERE ((TDComm BETWEEN @DtMin AND @DtMax)
       AND (Cheptel LIKE @Cheptel)
       AND (TypeBou LIKE @TypeBou)
       AND (Electro LIKE @Electro)
       AND (TDRetour IS NULL))
    ORDER BY TDComm ASC, Bovin ASC;

END");

            // Returns a herd's delivered TypeBou 4 rows in two sets chosen by the bits. @Utilise=1
            // adds rows that have a TDaUtil and a CodUtil other than 5, and @Disponible=1 adds
            // rows with no TDaUtil or with CodUtil 5. Both bits at 1 give the union and both at 0
            // give nothing. A row with TDaUtil set but CodUtil NULL falls in neither set, because
            // the <> test yields unknown.
            base.EnqueueWithInfo(
@"CREATE PROCEDURE arsoe.sp_getcol_SKB_Naiss
       @Cheptel char(8),
       @Disponible bit,
       @Utilise bit
AS
BEGIN
  SELECT * FROM arsoe.SKB
  WHERE (((TDLivr Is Not Null) AND (TypeBou=4) AND (Cheptel=@Cheptel) AND (TDaUtil is Not Null) AND (CodUtil<>5) AND (@Utilise=1))
      OR ((TDLivr Is Not Null) AND (TypeBou=4) AND (Cheptel=@Cheptel) AND ((TDaUtil is Null) OR ((TDaUtil is not Null) AND (CodUtil=5))) AND (@Disponible=1))
        )
  ORDER BY TDAttribution ASC, Bovin ASC
END");

        }

        private void Create_Views()
        {
            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.V_BOUCLES_BOVINES
AS
  SELECT *
  FROM remote.arsoe_V_BOUCLES_BOVINES;");

            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.V_BOUCLES_NAISSANCES_LIVREES
AS
  SELECT *
  FROM remote.arsoe_V_BOUCLES_NAISSANCES_LIVREES;");

            // Returns a herd's rows attributed within the inclusive date range that still count as
            // unused at the range end: no CodUtil and no TDaUtil, CodUtil '5', or CodUtil '1' with
            // TDaUtil after @MaxDtAttribution. A '1' row used on the max date itself is excluded,
            // while one used the following day is kept.
            base.EnqueueWithInfo(
    @"CREATE PROCEDURE arsoe.sp_getcol_SKB_CheptelDt
       @NumCheptel varchar(8),
       @MinDtAttribution date,
       @MaxDtAttribution date
AS
BEGIN

  SELECT *
  FROM arsoe.V_BOUCLES_NAISSANCES_LIVREES
  WHERE (TDAttribution Between @MinDtAttribution And @MaxDtAttribution)
        AND
        (Cheptel=@NumCheptel)
        AND
        (
         ((CodUtil Is Null) AND (TDaUtil Is Null))
         OR
         (CodUtil='5')
         OR
         ((CodUtil='1') AND (TDaUtil>@MaxDtAttribution))
        );

END");

            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.V_STOCK_ELEVEUR_DISPO
AS
  SELECT *
  FROM remote.arsoe_V_STOCK_ELEVEUR_DISPO;");

            base.EnqueueWithInfo(
    @"CREATE VIEW arsoe.V_REBOUCLAGES
AS
  SELECT *
  FROM remote.arsoe_V_REBOUCLAGES;");
        }

        #endregion // Methods

    }
}
