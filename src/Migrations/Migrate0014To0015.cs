/*
 * Exposes movement data from the ArsoeIpg database inside the EdeNew database as one migration
 * step. FillSqlCommands fills the command queue in three stages. First come synonyms in the remote
 * schema that point into ArsoeIpg. Then come arsoe views that SELECT * through those synonyms, and
 * last the stored procedures that query the views. Each stage names objects queued by the one
 * before, so the order of the calls in FillSqlCommands must be kept. All SQL is built as plain
 * strings and handed to the inherited queueing helpers; nothing runs inside this class itself.
 */
using System;
using GallaTor.Data.SqlServer;
using Lordaren.Core.Data;

namespace Lordaren.Ede.Data.Migrations {
    /// <summary>
    /// Migration step whose behaviour comes entirely from the inherited queueing helpers and this
    /// FillSqlCommands override. Each CREATE VIEW and CREATE PROCEDURE is queued as its own string
    /// because SQL Server requires those statements to be the first in a batch, so merging two of
    /// them into one string would fail.
    /// </summary>
    internal class Migrate0014To0015 : BaseSqlServerDapperUpdater {
        /// <summary>
        /// Targets LordarenDatabases.EdeNew through the base constructor. The ArsoeIpg name used
        /// later in Create_Remotes is resolved through the same base class's DBStore.
        /// </summary>
        public Migrate0014To0015(IServiceProvider serviceProvider) : base(LordarenDatabases.EdeNew, serviceProvider) {
            // Registers ArsoeIpg as a neighbouring database this step depends on, passing 9 as the
            // value the base class records for it; every synonym below points into that database.
            this.AddNeighborDbRequirement(LordarenDatabases.ArsoeIpg, 9);
        }

        /// <summary>
        /// Every SQL string queued here starts with CREATE VIEW or CREATE PROCEDURE, so none of
        /// these names may already exist in the arsoe schema when the queue runs. The three calls
        /// are ordered so that each object is queued after everything it reads: synonyms, then
        /// arsoe.MVT with its procedures, then the second view with its procedure.
        /// </summary>
        protected override void FillSqlCommands() {
            // Queues both synonyms first, since arsoe.MVT selects from remote.arsoe_MVT and the
            // view in Create_Views selects from remote.arsoe_V_MVT_ELEVEUR_BOVIN_ACTIF.
            this.Create_Remotes();
            // Queues arsoe.MVT and nine procedures over it. GroupeAge turns months into a birth
            // window before @DtTraitement: with AgeMin 12 and AgeMax 24, births from one day after
            // the date 24 months back through the date 12 months back qualify, both ends
            // inclusive. @TypeProd 0 skips the production-type test. @EstVache 1 keeps animals
            // calved on or before that date, and 0 keeps the rest. The StatsIPG procedures match
            // rows whose entry or exit date falls in the inclusive range, so a NULL exit never
            // matches. getmax returns NULL when every exit is NULL and no row for an unknown herd.
            this.Create_MVT();
            // Queued last because its procedure reads arsoe.V_MVT_ELEVEUR_BOVIN_ACTIF, which in
            // turn reads a synonym queued by Create_Remotes.
            this.Create_Views();
        }

        /// <summary>
        /// Builds both synonyms against the database name that DBStore returns at run time, so they
        /// follow whatever name that store resolves for ArsoeIpg.
        /// </summary>
        private void Create_Remotes() {
            // The name is fetched once and shared by both synonym calls, so both point into the
            // same database.
            String arsoeIpgDbName = this.DBStore.DatabaseName(LordarenDatabases.ArsoeIpg);
            // The arsoe.MVT view text reads remote.arsoe_MVT, so the schema and object passed here
            // must keep producing that name. Changing either argument means changing the view text
            // in Create_MVT as well.
            this.EnqueueCreateSynonym("remote", arsoeIpgDbName, "arsoe", "MVT");
            // Same pattern for V_MVT_ELEVEUR_BOVIN_ACTIF, which Create_Views reads as
            // remote.arsoe_V_MVT_ELEVEUR_BOVIN_ACTIF.
            this.EnqueueCreateSynonym("remote", arsoeIpgDbName, "arsoe", "V_MVT_ELEVEUR_BOVIN_ACTIF");
        } //Create_Remotes

        private void Create_MVT() {
            // 1. synonyme vers arsoe.MVT
            this.EnqueueWithInfo("CREATE VIEW arsoe.MVT"
                + Environment.NewLine + "AS"
                + Environment.NewLine + "  SELECT *"
                + Environment.NewLine + "  FROM remote.arsoe_MVT;");

            // 2. Procédure getcol_BOVIDE_MulticritereEcb
            this.EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_getcol_BOVIDE_MulticritereEcb"
                + Environment.NewLine + "       @TestCheptel bit,"
                + Environment.NewLine + "       @Cheptel char(8),"
                + Environment.NewLine + "       @TestDtRecherche bit,"
                + Environment.NewLine + "       @DtRecherche date,"
                + Environment.NewLine + "       @TestAgeMinMois bit,"
                + Environment.NewLine + "       @AgeMinMois int,"
                + Environment.NewLine + "       @TestSexe bit,"
                + Environment.NewLine + "       @Sexe char(1),"
                + Environment.NewLine + "       @TestHasRefGen bit,"
                + Environment.NewLine + "       @HasRefGen bit"
                + Environment.NewLine + "AS"
                + Environment.NewLine + "BEGIN"
                + Environment.NewLine
                + Environment.NewLine + "  -- Initialisation de la date limite age (J - param)"
                + Environment.NewLine + "  IF (@AgeMinMois IS NULL) SELECT @AgeMinMois=0;"
                + Environment.NewLine + "  DECLARE @DtLimiteAgeMin datetime;"
                + Environment.NewLine + "  SELECT @DtLimiteAgeMin = DATEADD(month,@AgeMinMois*-1,GETDATE());"
                + Environment.NewLine
                + Environment.NewLine + "  WITH"
                + Environment.NewLine + "  tmpMouvementCheptel /* Filtre Cheptel */"
                + Environment.NewLine + "  AS (SELECT mv.CpBovin,"
                + Environment.NewLine + "             mv.Bovin,"
                + Environment.NewLine + "             mv.Cheptel,"
                + Environment.NewLine + "             mv.TDentree,"
                + Environment.NewLine + "             mv.TDsortie"
                + Environment.NewLine + "      FROM arsoe.MVT mv"
                + Environment.NewLine + "      WHERE (((@TestCheptel=1) AND (mv.Cheptel=@Cheptel))"
                + Environment.NewLine + "             OR"
                + Environment.NewLine + "             (@TestCheptel=0))"
                + Environment.NewLine + "      ),"
                + Environment.NewLine + "  tmpMouvementDate /* Filtre Date de presence */"
                + Environment.NewLine + "  AS (SELECT tmpMouvementCheptel.CpBovin,"
                + Environment.NewLine + "             tmpMouvementCheptel.Bovin,"
                + Environment.NewLine + "             tmpMouvementCheptel.Cheptel"
                + Environment.NewLine + "      FROM tmpMouvementCheptel"
                + Environment.NewLine + "      WHERE (((@TestDtRecherche=1) AND ((tmpMouvementCheptel.TDentree)<=@DtRecherche) AND ((tmpMouvementCheptel.TDsortie>@DtRecherche) OR (tmpMouvementCheptel.TDsortie IS NULL)))"
                + Environment.NewLine + "             OR"
                + Environment.NewLine + "             (@TestDtRecherche=0))"
                + Environment.NewLine + "     ),"
                + Environment.NewLine + "  tmpIdentiteAge /* Filtre Age */"
                + Environment.NewLine + "  AS (SELECT bv.*"
                + Environment.NewLine + "      FROM arsoe.BOVIDE bv"
                + Environment.NewLine + "      INNER JOIN tmpMouvementDate ON (bv.NUNATI = tmpMouvementDate.Bovin) AND (bv.COPAIP = tmpMouvementDate.CpBovin)"
                + Environment.NewLine + "      WHERE (((@TestAgeMinMois=1) AND (bv.DANAIS<=@DtLimiteAgeMin))"
                + Environment.NewLine + "             OR"
                + Environment.NewLine + "             (@TestAgeMinMois=0))"
                + Environment.NewLine + "     ),"
                + Environment.NewLine + "  tmpIdentiteSexe /* Filtre Sexe */"
                + Environment.NewLine + "  AS (SELECT tmpIdentiteAge.*"
                + Environment.NewLine + "      FROM tmpIdentiteAge"
                + Environment.NewLine + "      WHERE (((@TestSexe=1) AND (tmpIdentiteAge.SEXBOV=@Sexe))"
                + Environment.NewLine + "             OR"
                + Environment.NewLine + "             (@TestSexe=0))"
                + Environment.NewLine + "     ),"
                + Environment.NewLine + "  tmpIdentiteRefGen /* Filtre Référence Génétique */"
                + Environment.NewLine + "  AS (SELECT tmpIdentiteSexe.*"
                + Environment.NewLine + "      FROM tmpIdentiteSexe"
                + Environment.NewLine + "      WHERE (((@TestHasRefGen=1) AND (@HasRefGen=1) AND (tmpIdentiteSexe.DernRefGen IS NOT NULL))"
                + Environment.NewLine + "             OR"
                + Environment.NewLine + "             ((@TestHasRefGen=1) AND (@HasRefGen=0) AND (tmpIdentiteSexe.DernRefGen IS NULL))"
                + Environment.NewLine + "             OR"
                + Environment.NewLine + "             (@TestHasRefGen=0))"
                + Environment.NewLine + "     )"
                + Environment.NewLine
                + Environment.NewLine + "  -- Renvoi du résultat en enregistrements arsoe.BOVIDE"
                + Environment.NewLine + "  SELECT * FROM tmpIdentiteRefGen;"
                + Environment.NewLine
                + Environment.NewLine + "END");

            // 3. Procédure getcol_BOV_MulticritereEcb
            this.EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_getcol_BOV_MulticritereEcb"
                + Environment.NewLine + "       @TestCheptel bit,"
                + Environment.NewLine + "       @Cheptel char(8),"
                + Environment.NewLine + "       @TestDtRecherche bit,"
                + Environment.NewLine + "       @DtRecherche date,"
                + Environment.NewLine + "       @TestAgeMinMois bit,"
                + Environment.NewLine + "       @AgeMinMois int,"
                + Environment.NewLine + "       @TestSexe bit,"
                + Environment.NewLine + "       @Sexe char(1), /* Format M/F */"
                + Environment.NewLine + "       @TestHasRefGen bit,"
                + Environment.NewLine + "       @HasRefGen bit"
                + Environment.NewLine + "AS"
                + Environment.NewLine + "BEGIN"
                + Environment.NewLine
                + Environment.NewLine + "  -- Initialisation de la date limite age (J - param)"
                + Environment.NewLine + "  IF (@AgeMinMois IS NULL) SELECT @AgeMinMois=0;"
                + Environment.NewLine + "  DECLARE @DtLimiteAgeMin datetime;"
                + Environment.NewLine + "  SELECT @DtLimiteAgeMin = DATEADD(month,@AgeMinMois*-1,GETDATE());"
                + Environment.NewLine
                + Environment.NewLine + "  WITH"
                + Environment.NewLine + "  tmpMouvementCheptel /* Filtre Cheptel */"
                + Environment.NewLine + "  AS (SELECT mv.CpBovin,"
                + Environment.NewLine + "             mv.Bovin,"
                + Environment.NewLine + "             mv.Cheptel,"
                + Environment.NewLine + "             mv.TDentree,"
                + Environment.NewLine + "             mv.TDsortie"
                + Environment.NewLine + "      FROM arsoe.MVT mv"
                + Environment.NewLine + "      WHERE (((@TestCheptel=1) AND (mv.Cheptel=@Cheptel))"
                + Environment.NewLine + "             OR"
                + Environment.NewLine + "             (@TestCheptel=0))"
                + Environment.NewLine + "      ),"
                + Environment.NewLine + "  tmpMouvementDate /* Filtre Date de presence */"
                + Environment.NewLine + "  AS (SELECT tmpMouvementCheptel.CpBovin,"
                + Environment.NewLine + "             tmpMouvementCheptel.Bovin,"
                + Environment.NewLine + "             tmpMouvementCheptel.Cheptel"
                + Environment.NewLine + "      FROM tmpMouvementCheptel"
                + Environment.NewLine + "      WHERE (((@TestDtRecherche=1) AND ((tmpMouvementCheptel.TDentree)<=@DtRecherche) AND ((tmpMouvementCheptel.TDsortie>@DtRecherche) OR (tmpMouvementCheptel.TDsortie IS NULL)))"
                + Environment.NewLine + "             OR"
                + Environment.NewLine + "             (@TestDtRecherche=0))"
                + Environment.NewLine + "     ),"
                + Environment.NewLine + "  tmpIdentiteAge /* Filtre Age */"
                + Environment.NewLine + "  AS (SELECT bo.*"
                + Environment.NewLine + "      FROM arsoe.BOV bo"
                + Environment.NewLine + "      INNER JOIN tmpMouvementDate ON (bo.NumBovin = tmpMouvementDate.Bovin) AND (bo.CpBovin = tmpMouvementDate.CpBovin)"
                + Environment.NewLine + "      WHERE (((@TestAgeMinMois=1) AND (bo.DtNaissance<=@DtLimiteAgeMin))"
                + Environment.NewLine + "             OR"
                + Environment.NewLine + "             (@TestAgeMinMois=0))"
                + Environment.NewLine + "     ),"
                + Environment.NewLine + "  tmpIdentiteSexe /* Filtre Sexe */"
                + Environment.NewLine + "  AS (SELECT tmpIdentiteAge.*"
                + Environment.NewLine + "      FROM tmpIdentiteAge"
                + Environment.NewLine + "      WHERE (((@TestSexe=1) AND (tmpIdentiteAge.Sexe=@Sexe))"
                + Environment.NewLine + "             OR"
                + Environment.NewLine + "             (@TestSexe=0))"
                + Environment.NewLine + "     ),"
                + Environment.NewLine + "  tmpIdentiteRefGen /* Filtre Référence Génétique */"
                + Environment.NewLine + "  AS (SELECT tmpIdentiteSexe.*"
                + Environment.NewLine + "      FROM tmpIdentiteSexe"
                + Environment.NewLine + "      WHERE (((@TestHasRefGen=1) AND (@HasRefGen=1) AND (tmpIdentiteSexe.DernRefGen IS NOT NULL))"
                + Environment.NewLine + "             OR"
                + Environment.NewLine + "             ((@TestHasRefGen=1) AND (@HasRefGen=0) AND (tmpIdentiteSexe.DernRefGen IS NULL))"
                + Environment.NewLine + "             OR"
                + Environment.NewLine + "             (@TestHasRefGen=0))"
                + Environment.NewLine + "     )"
                + Environment.NewLine
                + Environment.NewLine + "  -- Renvoi du résultat en enregistrements arsoe.BOVIDE"
                + Environment.NewLine + "  SELECT * FROM tmpIdentiteRefGen;"
                + Environment.NewLine
                + Environment.NewLine + "END");

            // 4. Procédure sp_getcol_MVT_GroupeAge
            this.EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_getcol_MVT_GroupeAge"
                + Environment.NewLine + "       @CpCheptel char(2),"
                + Environment.NewLine + "       @Cheptel char(8),"
                + Environment.NewLine + "       @DtTraitement date,"
                + Environment.NewLine + "       @TypeProd tinyint,"
                + Environment.NewLine + "       @Sexe char(1),"
                + Environment.NewLine + "       @EstVache bit,"
                + Environment.NewLine + "       @AgeMin int,"
                + Environment.NewLine + "       @AgeMax int"
                + Environment.NewLine + "AS"
                + Environment.NewLine + "BEGIN"
                + Environment.NewLine
                + Environment.NewLine + "  DECLARE @DtNaisMin date;"
                + Environment.NewLine + "  DECLARE @DtNaisMax date;"
                + Environment.NewLine
                + Environment.NewLine + "  SET @DtNaisMin=DATEADD(d, 1, DATEADD(m,@AgeMax*-1,@DtTraitement));"
                + Environment.NewLine + "  SET @DtNaisMax=DATEADD(m,@AgeMin*-1,@DtTraitement);"
                + Environment.NewLine
                + Environment.NewLine + "  SELECT mv.*"
                + Environment.NewLine + "  FROM arsoe.MVT mv INNER JOIN arsoe.V_RACE ra ON mv.Race = ra.CORABO"
                + Environment.NewLine + "  WHERE (mv.TDentree<=@DtTraitement) AND (mv.TDsortie IS NULL OR mv.TDsortie>@DtTraitement)"
                + Environment.NewLine + "    AND ((ra.TypeProduction=@TypeProd) OR (@TypeProd=0))"
                + Environment.NewLine + "    AND (mv.Sexe LIKE @Sexe)"
                + Environment.NewLine + "    AND (mv.TDNais BETWEEN @DtNaisMin AND @DtNaisMax)"
                + Environment.NewLine + "    AND ("
                + Environment.NewLine + "         (((mv.DtPremVelage IS NULL) OR (mv.DtPremVelage>@DtTraitement)) AND (@EstVache=0))"
                + Environment.NewLine + "          OR"
                + Environment.NewLine + "         ((mv.DtPremVelage<=@DtTraitement) AND (@EstVache=1))"
                + Environment.NewLine + "        )"
                + Environment.NewLine + "    AND ((mv.CpCheptel=@CpCheptel) AND (mv.Cheptel=@Cheptel));"
                + Environment.NewLine
                + Environment.NewLine + "END");

            // 5. Procédure sp_getcol_MVT_StatsIPG_Entrees
            this.EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_getcol_MVT_StatsIPG_Entrees"
                + Environment.NewLine + "       @CpCheptel char(2),"
                + Environment.NewLine + "       @Cheptel char(8),"
                + Environment.NewLine + "       @DtDebRech date,"
                + Environment.NewLine + "       @DtFinRech date,"
                + Environment.NewLine + "       @DelaiMin int,"
                + Environment.NewLine + "       @TypeMvtEntree varchar(1)"
                + Environment.NewLine + "AS"
                + Environment.NewLine + "BEGIN"
                + Environment.NewLine
                + Environment.NewLine + "  SELECT * FROM arsoe.MVT"
                + Environment.NewLine + "  WHERE ((CpCheptel=@CpCheptel)"
                + Environment.NewLine + "     AND (Cheptel=@Cheptel)"
                + Environment.NewLine + "     AND (TDentree BETWEEN @DtDebRech AND @DtFinRech)"
                + Environment.NewLine + "     AND (Delai_Entr>=@DelaiMin)"
                + Environment.NewLine + "     AND (CauseE like @TypeMvtEntree))"
                + Environment.NewLine + "  ORDER BY TDentree;"
                + Environment.NewLine
                + Environment.NewLine + "END");

            // 6. Procédure sp_getcol_MVT_StatsIPG_Sorties
            this.EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_getcol_MVT_StatsIPG_Sorties"
                + Environment.NewLine + "       @CpCheptel char(2),"
                + Environment.NewLine + "       @Cheptel char(8),"
                + Environment.NewLine + "       @DtDebRech date,"
                + Environment.NewLine + "       @DtFinRech date,"
                + Environment.NewLine + "       @DelaiMin int,"
                + Environment.NewLine + "       @TypeMvtSortie varchar(1)"
                + Environment.NewLine + "AS"
                + Environment.NewLine + "BEGIN"
                + Environment.NewLine
                + Environment.NewLine + "  SELECT * FROM arsoe.MVT"
                + Environment.NewLine + "  WHERE ((CpCheptel=@CpCheptel)"
                + Environment.NewLine + "     AND (Cheptel=@Cheptel)"
                + Environment.NewLine + "     AND (TDsortie BETWEEN @DtDebRech AND @DtFinRech)"
                + Environment.NewLine + "     AND (Delai_Sort>=@DelaiMin)"
                + Environment.NewLine + "     AND (CauseS like @TypeMvtSortie))"
                + Environment.NewLine + "  ORDER BY TDsortie;"
                + Environment.NewLine
                + Environment.NewLine + "END");

            // 7. Procédure sp_getcol_MVT_bovin
            this.EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_getcol_MVT_bovin"
                + Environment.NewLine + "       @CpBovin char(2),"
                + Environment.NewLine + "       @Bovin varchar(12)"
                + Environment.NewLine + "AS"
                + Environment.NewLine + "BEGIN"
                + Environment.NewLine + "  SELECT *"
                + Environment.NewLine + "  FROM arsoe.MVT"
                + Environment.NewLine + "  WHERE ((CpBovin=@CpBovin) AND (Bovin=@Bovin)) ORDER BY TDentree ASC"
                + Environment.NewLine + "END");

            // 8. Procédure sp_getcol_MVT_cheptel
            this.EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_getcol_MVT_cheptel"
                + Environment.NewLine + "       @CpCheptel char(2),"
                + Environment.NewLine + "       @Cheptel char(8)"
                + Environment.NewLine + "AS"
                + Environment.NewLine + "BEGIN"
                + Environment.NewLine + "  SELECT *"
                + Environment.NewLine + "  FROM arsoe.MVT"
                + Environment.NewLine + "  WHERE ((CpCheptel=@CpCheptel) AND (Cheptel=@Cheptel)) ORDER BY CpBovin ASC, Bovin ASC"
                + Environment.NewLine + "END");

            // 9. Procédure sp_getcol_MVT_dtrech
            this.EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_getcol_MVT_dtrech"
                + Environment.NewLine + "       @CpCheptel char(2),"
                + Environment.NewLine + "       @Cheptel char(8),"
                + Environment.NewLine + "       @DtRecherche date"
                + Environment.NewLine + "AS"
                + Environment.NewLine + "BEGIN"
                + Environment.NewLine + "  SELECT *"
                + Environment.NewLine + "  FROM arsoe.MVT"
                + Environment.NewLine + "  WHERE ((CpCheptel=@CpCheptel) AND (Cheptel=@Cheptel) AND (TDentree<=@DtRecherche) AND ((TDSortie is NULL) OR (TDSortie>@DtRecherche))) ORDER BY CpBovin ASC, Bovin ASC"
                + Environment.NewLine + "END");

            // 10. Procédure sp_getmax_MVT_DtSortieCheptel
            this.EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_getmax_MVT_DtSortieCheptel"
                + Environment.NewLine + "       @CpCheptel char(2),"
                + Environment.NewLine + "       @Cheptel char(8)"
                + Environment.NewLine + "AS"
                + Environment.NewLine + "BEGIN"
                + Environment.NewLine
                + Environment.NewLine + "  SELECT MAX(TDSortie) AS MaxDtSortie"
                + Environment.NewLine + "  FROM arsoe.MVT"
                + Environment.NewLine + "  WHERE ((CpCheptel=@CpCheptel) AND (Cheptel=@Cheptel))"
                + Environment.NewLine + "  GROUP BY CpCheptel, Cheptel"
                + Environment.NewLine
                + Environment.NewLine + "END");
        }

        /// <summary>
        /// Pairs the V_MVT_ELEVEUR_BOVIN_ACTIF view, a SELECT * over the synonym from
        /// Create_Remotes, with a procedure that filters it on both herd key parts, CpCheptel and
        /// Cheptel. The view is queued before the procedure that names it. SQL Server binds the
        /// columns of a SELECT * view when the view is created, so the procedure relies on the
        /// remote object exposing CpCheptel and Cheptel at that moment.
        /// </summary>
        private void Create_Views() {
            // 1. synonyme vers arsoe.V_MVT_ELEVEUR_BOVIN_ACTIF
            this.EnqueueWithInfo("CREATE VIEW arsoe.V_MVT_ELEVEUR_BOVIN_ACTIF"
                + Environment.NewLine + "AS"
                + Environment.NewLine + "  SELECT *"
                + Environment.NewLine + "  FROM remote.arsoe_V_MVT_ELEVEUR_BOVIN_ACTIF;");

            // 2. Procédure sp_get_V_MVT_ELEVEUR_BOVIN_ACTIF
            this.EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_get_V_MVT_ELEVEUR_BOVIN_ACTIF"
               + Environment.NewLine + "       @CpCheptel char(2),"
               + Environment.NewLine + "       @Cheptel char(8)"
               + Environment.NewLine + "AS"
               + Environment.NewLine + "BEGIN"
               + Environment.NewLine
               + Environment.NewLine + "  SELECT *"
               + Environment.NewLine + "  FROM arsoe.V_MVT_ELEVEUR_BOVIN_ACTIF"
               + Environment.NewLine + "  WHERE ((CpCheptel=@CpCheptel) AND (Cheptel=@Cheptel))"
               + Environment.NewLine
               + Environment.NewLine + "END");
        }
    } //Migrate0014To0015
} //Lordaren.Ede.Data.Migrations
