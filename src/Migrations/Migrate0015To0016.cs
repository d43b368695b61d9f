/*
 * Gives the EdeNew database access to two more ArsoeIpg objects, IPGMOU and OPE. Synonyms in the
 * remote schema are queued first, then arsoe views that SELECT * through them, then three lookup
 * procedures on arsoe.IPGMOU. The order of calls in FillSqlCommands keeps each object queued after
 * the one it reads.
 */
using System;
using GallaTor.Data.SqlServer;
using Lordaren.Core.Data;

namespace Lordaren.Ede.Data.Migrations {
    /// <summary>
    /// Follows the same migration pattern as the preceding step and targets EdeNew through the base
    /// constructor.
    /// </summary>
    internal class Migrate0015To0016 : BaseSqlServerDapperUpdater {
        public Migrate0015To0016(IServiceProvider serviceProvider) : base(LordarenDatabases.EdeNew, serviceProvider) {
            // Registers ArsoeIpg as a required neighbouring database with the value 10; the
            // synonyms below point into it.
            this.AddNeighborDbRequirement(LordarenDatabases.ArsoeIpg, 10);
        }

        /// <summary>
        /// Synonyms come first because both views select from remote.arsoe_IPGMOU and
        /// remote.arsoe_OPE.
        /// </summary>
        protected override void FillSqlCommands() {
            this.Create_Remotes();
            this.Create_IPGMOU();
            this.Create_OPE();
        }

        /// <summary>
        /// The view texts depend on the synonym names these calls produce, so the schema and object
        /// arguments and the view text must change together.
        /// </summary>
        private void Create_Remotes() {
            String arsoeIpgDbName = this.DBStore.DatabaseName(LordarenDatabases.ArsoeIpg);
            this.EnqueueCreateSynonym("remote", arsoeIpgDbName, "arsoe", "IPGMOU");
            this.EnqueueCreateSynonym("remote", arsoeIpgDbName, "arsoe", "OPE");
        } //Create_Remotes

        private void Create_IPGMOU() {
            // 1. synonyme vers arsoe.IPGMOU
            this.EnqueueWithInfo("CREATE VIEW arsoe.IPGMOU"
                + Environment.NewLine + "AS"
                + Environment.NewLine + "  SELECT *"
                + Environment.NewLine + "  FROM remote.arsoe_IPGMOU;");

            // 2. Procédure getcol_IPGMOU_bovin
            this.EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_getcol_IPGMOU_bovin"
                    + Environment.NewLine + "       @COPAIP char(2),"
                    + Environment.NewLine + "       @NUNATI varchar(12)"
                    + Environment.NewLine + "AS"
                    + Environment.NewLine + "BEGIN"
                    + Environment.NewLine + "  SELECT *"
                    + Environment.NewLine + "  FROM arsoe.IPGMOU"
                    + Environment.NewLine + "  WHERE ((COPAIP=@COPAIP) AND (NUNATI=@NUNATI)) ORDER BY DAENCH ASC"
                    + Environment.NewLine + "END");

            // 3. Procédure getcol_IPGMOU_cheptel
            this.EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_getcol_IPGMOU_cheptel"
                    + Environment.NewLine + "       @COPACH char(2),"
                    + Environment.NewLine + "       @CHEIPG char(8)"
                    + Environment.NewLine + "AS"
                    + Environment.NewLine + "BEGIN"
                    + Environment.NewLine + "  SELECT *"
                    + Environment.NewLine + "  FROM arsoe.IPGMOU"
                    + Environment.NewLine + "  WHERE ((COPACH=@COPACH) AND (CHEIPG=@CHEIPG)) ORDER BY COPAIP ASC, NUNATI ASC"
                    + Environment.NewLine + "END");

            // 4. Procédure getcol_IPGMOU_dtrech
            this.EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_getcol_IPGMOU_dtrech"
                    + Environment.NewLine + "       @COPACH char(2),"
                    + Environment.NewLine + "       @CHEIPG char(8),"
                    + Environment.NewLine + "       @DtRecherche datetime"
                    + Environment.NewLine + "AS"
                    + Environment.NewLine + "BEGIN"
                    + Environment.NewLine + "  SELECT *"
                    + Environment.NewLine + "  FROM arsoe.IPGMOU"
                    + Environment.NewLine + "  WHERE ((COPACH=@COPACH) AND (CHEIPG=@CHEIPG) AND (DAENCH<=@DtRecherche) AND ((DASORT is NULL) OR (DASORT>@DtRecherche))) ORDER BY COPAIP ASC, NUNATI ASC"
                    + Environment.NewLine + "END");
        } //Create_IPGMOU

        /// <summary>
        /// Only the view is queued for OPE; no procedure in this step reads it.
        /// </summary>
        private void Create_OPE() {
            // 1. synonyme vers arsoe.OPE
            this.EnqueueWithInfo("CREATE VIEW arsoe.OPE"
                + Environment.NewLine + "AS"
                + Environment.NewLine + "  SELECT *"
                + Environment.NewLine + "  FROM remote.arsoe_OPE;");
        } //Create_OPE
    } //Migrate0015To0016
} //Lordaren.Ede.Data.Migrations
