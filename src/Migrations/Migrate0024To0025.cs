/*
 * Enqueues the SQL that lets the EdeNew database read belterex data held in the BelterexPerf
 * database. FillSqlCommands queues the commands in a fixed order. First come synonyms in the
 * remote schema that point at BelterexPerf objects. Then, for each table, a pass-through view in
 * the belterex schema is queued, followed by stored procedures that query that view. Last come
 * three views over the remote V_ objects. Every view is a SELECT * over remote.belterex_<name>, so
 * its columns follow the remote object. The procedures only read, filtering by herd, agent or a
 * date range.
 */
using System;
using Lordaren.Core.Data;
using GallaTor.Data;
using GallaTor.Core.Extensions.DataStructures;
using GallaTor.Data.SqlServer;
using GallaTor.Data.Comparison;
using Dapper;
using System.Data.SqlClient;

namespace Lordaren.Ede.Data.Migrations
{
    /// <summary>
    /// Updater bound to LordarenDatabases.EdeNew through the base constructor; all its work is
    /// queuing SQL text through the inherited Enqueue helpers.
    /// </summary>
    internal class Migrate0024To0025 : BaseSqlServerDapperUpdater
    {
        public Migrate0024To0025(IServiceProvider serviceProvider) : base( LordarenDatabases.EdeNew, serviceProvider )
        {
            // Registers BelterexPerf as a neighbor database with the argument 8. The synonyms
            // created in Create_Remotes resolve into this database.
            AddNeighborDbRequirement(LordarenDatabases.BelterexPerf, 8);
        }

        /// <summary>
        /// The order of the calls matters. Each view selects from a remote synonym, and each
        /// procedure selects from a belterex view. A synonym must therefore be queued before its
        /// view, and a view before its procedures.
        /// </summary>
        protected override void FillSqlCommands()
        {
            // Queued first because every CREATE VIEW below names a remote.belterex_* object that
            // only exists once these synonyms are in place.
            Create_Remotes();

            // Each Create_CL_* call queues its view and then that view's procedures, so no
            // procedure is created ahead of the view it reads.
            Create_CL_AGTS();
            Create_CL_CONTRAT();
            Create_CL_DET();
            Create_CL_FE_FICELV();
            Create_CL_FE_FPRFO();
            Create_CL_HIS_ADHCL();
            Create_CL_INTER();
            Create_CL_MAMCLI();
            Create_CL_OPTABO();
            Create_CL_PALMARES();
            Create_CL_RFTXACTI();
            Create_CL_UL();

            // Kept last. These views read remote.belterex_V_* synonyms, which Create_Remotes
            // queues along with the table synonyms.
            Create_Views();
        }

        /// <summary>
        /// Queues fifteen synonyms under the remote schema: twelve for the CL_* tables and three
        /// for the V_* views. Each pairs the belterex schema with an object name, matching the
        /// remote.belterex_&lt;name&gt; objects that the views select from. A view added here needs
        /// a matching synonym, or its CREATE VIEW has nothing to point at.
        /// </summary>
        private void Create_Remotes()
        {
            // Looks up the database name at run time instead of hard-coding it, so the synonyms
            // follow whatever physical name is configured for BelterexPerf.
            string belterexPerfDb = DBStore.DatabaseName(LordarenDatabases.BelterexPerf);
            EnqueueCreateSynonym("remote", belterexPerfDb, "belterex", "CL_AGTS");
            EnqueueCreateSynonym("remote", belterexPerfDb, "belterex", "CL_CONTRAT");
            EnqueueCreateSynonym("remote", belterexPerfDb, "belterex", "CL_DET");
            EnqueueCreateSynonym("remote", belterexPerfDb, "belterex", "CL_FE_FICELV");
            EnqueueCreateSynonym("remote", belterexPerfDb, "belterex", "CL_FE_FPRFO");
            EnqueueCreateSynonym("remote", belterexPerfDb, "belterex", "CL_HIS_ADHCL");
            EnqueueCreateSynonym("remote", belterexPerfDb, "belterex", "CL_INTER");
            EnqueueCreateSynonym("remote", belterexPerfDb, "belterex", "CL_MAMCLI");
            EnqueueCreateSynonym("remote", belterexPerfDb, "belterex", "CL_OPTABO");
            EnqueueCreateSynonym("remote", belterexPerfDb, "belterex", "CL_PALMARES");
            EnqueueCreateSynonym("remote", belterexPerfDb, "belterex", "CL_RFTXACTI");
            EnqueueCreateSynonym("remote", belterexPerfDb, "belterex", "CL_UL");

            // These three back the views queued in Create_Views rather than any Create_CL_*
            // method.
            EnqueueCreateSynonym("remote", belterexPerfDb, "belterex", "V_ELEVEURS_CL_ACTIFS");
            EnqueueCreateSynonym("remote", belterexPerfDb, "belterex", "V_CL_CPTE_RENDU");
            EnqueueCreateSynonym("remote", belterexPerfDb, "belterex", "V_CL_PATHO_ZONE");
        }

        /// <summary>
        /// Queues the CL_AGTS view, then two procedures over it: one filtered by sector and one
        /// returning every row.
        /// </summary>
        private void Create_CL_AGTS()
        {
            // Pass-through view. SELECT * exposes whatever columns the remote object has, so a
            // column change there shows up here with no change to this view.
            EnqueueWithInfo( "CREATE VIEW belterex.CL_AGTS" + System.Environment.NewLine
                            + "AS" + System.Environment.NewLine
                            + "  SELECT *" + System.Environment.NewLine
                            + "  FROM remote.belterex_CL_AGTS;");

            // Returns the rows whose SectCL equals the three-character @SectCL; the result has no
            // ordering.
            EnqueueWithInfo( "CREATE PROCEDURE belterex.sp_get_CL_AGTS" + System.Environment.NewLine
                                + "       @SectCL char(3)" + System.Environment.NewLine
                                + "AS" + System.Environment.NewLine
                                + "BEGIN" + System.Environment.NewLine
                                + System.Environment.NewLine
                                + "     SELECT * FROM belterex.CL_AGTS" + System.Environment.NewLine
                                + "     WHERE SectCL=@SectCL;" + System.Environment.NewLine
                                + System.Environment.NewLine
                                + "END");

            // Takes no parameters and returns the whole view sorted by SectCL, for callers that
            // need the full list.
            EnqueueWithInfo( "CREATE PROCEDURE belterex.sp_getcol_CL_AGTS" + System.Environment.NewLine
                                + "AS" + System.Environment.NewLine
                                + "BEGIN" + System.Environment.NewLine
                                + System.Environment.NewLine
                                + "     SELECT * FROM belterex.CL_AGTS" + System.Environment.NewLine
                                + "     ORDER BY SectCL ASC;" + System.Environment.NewLine
                                + System.Environment.NewLine
                                + "END");
        }

        /// <summary>
        /// Queues the CL_CONTRAT view and two herd-keyed procedures: one for a single search date,
        /// one for the full history.
        /// </summary>
        private void Create_CL_CONTRAT()
        {
            EnqueueWithInfo( "CREATE VIEW belterex.CL_CONTRAT" + System.Environment.NewLine
                            + "AS" + System.Environment.NewLine
                            + "  SELECT *" + System.Environment.NewLine
                            + "  FROM remote.belterex_CL_CONTRAT;");

            // Returns the contracts of @Cheptel that are in force on @DtRech. AdhCLDeb must be on
            // or before the date, and AdhCLFin must be NULL (open-ended) or on or after it. The
            // end bound is inclusive: a contract running from day 1 to day 30 matches a search on
            // day 30 but not on day 31.
            EnqueueWithInfo( "CREATE PROCEDURE belterex.sp_get_CL_CONTRAT_ChepDtRech" + System.Environment.NewLine
                                + "       @Cheptel char(8)," + System.Environment.NewLine
                                + "       @DtRech datetime" + System.Environment.NewLine
                                + "AS" + System.Environment.NewLine
                                + "BEGIN" + System.Environment.NewLine
                                + System.Environment.NewLine
                                + "  SELECT * FROM belterex.CL_CONTRAT" + System.Environment.NewLine
                                + "  WHERE ((Cheptel=@Cheptel)" + System.Environment.NewLine
                                + "     AND (((AdhCLDeb<=@DtRech) AND (AdhCLFin IS NULL))" + System.Environment.NewLine
                                + "       OR ((AdhCLDeb<=@DtRech) AND (AdhCLFin>=@DtRech))));" + System.Environment.NewLine
                                + System.Environment.NewLine
                                + "END");

            // Returns every contract of @Cheptel with no date filter, oldest AdhCLDeb first.
            EnqueueWithInfo( "CREATE PROCEDURE belterex.sp_getcol_CL_CONTRAT_Cheptel" + System.Environment.NewLine
                                + "       @Cheptel char(8)" + System.Environment.NewLine
                                + "AS" + System.Environment.NewLine
                                + "BEGIN" + System.Environment.NewLine
                                + System.Environment.NewLine
                                + "  SELECT * FROM belterex.CL_CONTRAT" + System.Environment.NewLine
                                + "  WHERE (Cheptel=@Cheptel)" + System.Environment.NewLine
                                + "  ORDER BY AdhCLDeb ASC;" + System.Environment.NewLine
                                + System.Environment.NewLine
                                + "END");
        }

        /// <summary>
        /// Queues only the pass-through CL_DET view; no procedure reads it here.
        /// </summary>
        private void Create_CL_DET()
        {
            EnqueueWithInfo( "CREATE VIEW belterex.CL_DET" + System.Environment.NewLine
                            + "AS" + System.Environment.NewLine
                            + "  SELECT *" + System.Environment.NewLine
                            + "  FROM remote.belterex_CL_DET;");
        }

        /// <summary>
        /// Queues only the pass-through CL_FE_FICELV view.
        /// </summary>
        private void Create_CL_FE_FICELV()
        {
            EnqueueWithInfo( "CREATE VIEW belterex.CL_FE_FICELV" + System.Environment.NewLine
                            + "AS" + System.Environment.NewLine
                            + "  SELECT *" + System.Environment.NewLine
                            + "  FROM remote.belterex_CL_FE_FICELV;");
        }

        /// <summary>
        /// Queues only the pass-through CL_FE_FPRFO view.
        /// </summary>
        private void Create_CL_FE_FPRFO()
        {
            EnqueueWithInfo( "CREATE VIEW belterex.CL_FE_FPRFO" + System.Environment.NewLine
                            + "AS" + System.Environment.NewLine
                            + "  SELECT *" + System.Environment.NewLine
                            + "  FROM remote.belterex_CL_FE_FPRFO;");
        }

        /// <summary>
        /// Queues the CL_HIS_ADHCL view and three herd-keyed procedures: by search date, full
        /// history, and by period.
        /// </summary>
        private void Create_CL_HIS_ADHCL()
        {
            EnqueueWithInfo( "CREATE VIEW belterex.CL_HIS_ADHCL" + System.Environment.NewLine
                                + "AS" + System.Environment.NewLine
                                + "  SELECT *" + System.Environment.NewLine
                                + "  FROM remote.belterex_CL_HIS_ADHCL;");

            // Returns the @Cheptel rows in force on @DtRech. DaDeb must be on or before the date,
            // and DaFin must be NULL or on or after it. A row ending on day 30 still matches a
            // search on day 30.
            EnqueueWithInfo( "CREATE PROCEDURE belterex.sp_get_CL_HIS_ADHCL_ChepDtRech" + System.Environment.NewLine
                                + "       @Cheptel char(8)," + System.Environment.NewLine
                                + "       @DtRech datetime" + System.Environment.NewLine
                                + "AS" + System.Environment.NewLine
                                + "BEGIN" + System.Environment.NewLine
                                + System.Environment.NewLine
                                + "  SELECT * FROM belterex.CL_HIS_ADHCL" + System.Environment.NewLine
                                + "  WHERE ((Cheptel=@Cheptel)" + System.Environment.NewLine
                                + "     AND (((DaDeb<=@DtRech) AND (DaFin IS NULL))" + System.Environment.NewLine
                                + "       OR ((DaDeb<=@DtRech) AND (DaFin>=@DtRech))))" + System.Environment.NewLine
                                + System.Environment.NewLine
                                + "END");

            // Returns the full history of @Cheptel, oldest DaDeb first, with no date filter.
            EnqueueWithInfo( "CREATE PROCEDURE belterex.sp_getcol_CL_HIS_ADHCL_Cheptel" + System.Environment.NewLine
                                + "       @Cheptel char(8)" + System.Environment.NewLine
                                + "AS" + System.Environment.NewLine
                                + "BEGIN" + System.Environment.NewLine
                                + System.Environment.NewLine
                                + "  SELECT * FROM belterex.CL_HIS_ADHCL" + System.Environment.NewLine
                                + "  WHERE (Cheptel=@Cheptel)" + System.Environment.NewLine
                                + "  ORDER BY DaDeb ASC;" + System.Environment.NewLine
                                + System.Environment.NewLine
                                + "END");

            // Returns the @Cheptel rows that overlap the period from @DtDebPeriode to
            // @DtFinPeriode. The row must start on or before the period end and either be open
            // (DaFin NULL) or end strictly after the period start. Take a period of days 10 to 20:
            // a row ending on day 10 is left out, a row ending on day 11 is kept, and a row
            // starting on day 20 is kept.
            EnqueueWithInfo( "CREATE PROCEDURE belterex.sp_getcol_CL_HIS_ADHCL_CheptelPeriode" + System.Environment.NewLine
                                + "       @Cheptel char(8)," + System.Environment.NewLine
                                + "       @DtDebPeriode date," + System.Environment.NewLine
                                + "       @DtFinPeriode date" + System.Environment.NewLine
                                + "AS" + System.Environment.NewLine
                                + "BEGIN" + System.Environment.NewLine
                                + System.Environment.NewLine
                                + "  SELECT * FROM belterex.CL_HIS_ADHCL" + System.Environment.NewLine
                                + "  WHERE ((Cheptel=@Cheptel)" + System.Environment.NewLine
                                + "     AND (DaDeb<=@DtFinPeriode)" + System.Environment.NewLine
                                + "     AND ((DaFin IS NULL) OR (DaFin >@DtDebPeriode)))" + System.Environment.NewLine
                                + "  ORDER BY DaDeb ASC;" + System.Environment.NewLine
                                + System.Environment.NewLine
                                + "END");
        }

        /// <summary>
        /// Queues only the pass-through CL_INTER view.
        /// </summary>
        private void Create_CL_INTER()
        {
            EnqueueWithInfo( "CREATE VIEW belterex.CL_INTER" + System.Environment.NewLine
                            + "AS" + System.Environment.NewLine
                            + "  SELECT *" + System.Environment.NewLine
                            + "  FROM remote.belterex_CL_INTER;");
        }

        /// <summary>
        /// Queues only the pass-through CL_MAMCLI view.
        /// </summary>
        private void Create_CL_MAMCLI()
        {
            EnqueueWithInfo( "CREATE VIEW belterex.CL_MAMCLI" + System.Environment.NewLine
                            + "AS" + System.Environment.NewLine
                            + "  SELECT *" + System.Environment.NewLine
                            + "  FROM remote.belterex_CL_MAMCLI;");
        }

        /// <summary>
        /// Queues the CL_OPTABO view and three procedures keyed by COPACH plus NUCHEP, each sorted
        /// by DADEAD.
        /// </summary>
        private void Create_CL_OPTABO()
        {
            EnqueueWithInfo( "CREATE VIEW belterex.CL_OPTABO" + System.Environment.NewLine
                            + "AS" + System.Environment.NewLine
                            + "  SELECT *" + System.Environment.NewLine
                            + "  FROM remote.belterex_CL_OPTABO;");

            // Returns every row for the COPACH/NUCHEP pair, with no date filter, earliest DADEAD
            // first.
            EnqueueWithInfo( "CREATE PROCEDURE belterex.sp_getcol_CL_OPTABO_Cheptel" + System.Environment.NewLine
                                + "       @COPACH char(2)," + System.Environment.NewLine
                                + "       @NUCHEP char(8)" + System.Environment.NewLine
                                + "AS" + System.Environment.NewLine
                                + "BEGIN" + System.Environment.NewLine
                                + System.Environment.NewLine
                                + "     SELECT * FROM belterex.CL_OPTABO" + System.Environment.NewLine
                                + "     WHERE ((COPACH=@COPACH) AND (NUCHEP=@NUCHEP))" + System.Environment.NewLine
                                + "     ORDER BY DADEAD ASC;" + System.Environment.NewLine
                                + System.Environment.NewLine
                                + "END");

            // Returns the rows in force on @DtRech. DADEAD must be on or before the date, and
            // DAFIAD must be NULL or on or after it. Both ends are inclusive: a row from day 5 to
            // day 15 matches searches on days 5 through 15.
            EnqueueWithInfo( "CREATE PROCEDURE belterex.sp_getcol_CL_OPTABO_CheptelDtRech" + System.Environment.NewLine
                                + "       @COPACH char(2)," + System.Environment.NewLine
                                + "       @NUCHEP char(8)," + System.Environment.NewLine
                                + "       @DtRech date" + System.Environment.NewLine
                                + "AS" + System.Environment.NewLine
                                + "BEGIN" + System.Environment.NewLine
                                + System.Environment.NewLine
                                + "     SELECT * FROM belterex.CL_OPTABO" + System.Environment.NewLine
                                + "     WHERE ((COPACH=@COPACH) AND (NUCHEP=@NUCHEP)" + System.Environment.NewLine
                                + "        AND (DADEAD<=@DtRech)" + System.Environment.NewLine
                                + "        AND ((DAFIAD>=@DtRech) OR (DAFIAD IS NULL))" + System.Environment.NewLine
                                + "           )" + System.Environment.NewLine
                                + "     ORDER BY DADEAD ASC;" + System.Environment.NewLine
                                + System.Environment.NewLine
                                + "END");

            // Returns the rows that overlap the period from @DtDebut to @DtFin, both ends
            // inclusive. The row starts on or before @DtFin and either has no DAFIAD or ends on or
            // after @DtDebut. For a period of days 10 to 20, a row ending on day 10 is kept.
            EnqueueWithInfo( "CREATE PROCEDURE belterex.sp_getcol_CL_OPTABO_CheptelPeriode" + System.Environment.NewLine
                                + "       @COPACH char(2)," + System.Environment.NewLine
                                + "       @NUCHEP char(8)," + System.Environment.NewLine
                                + "       @DtDebut date," + System.Environment.NewLine
                                + "       @DtFin date" + System.Environment.NewLine
                                + "AS" + System.Environment.NewLine
                                + "BEGIN" + System.Environment.NewLine
                                + System.Environment.NewLine
                                + "     SELECT * FROM belterex.CL_OPTABO" + System.Environment.NewLine
                                + "     WHERE ((COPACH=@COPACH) AND (NUCHEP=@NUCHEP)" + System.Environment.NewLine
                                + "        AND (DADEAD<=@DtFin)" + System.Environment.NewLine
                                + "        AND ((DAFIAD>=@DtDebut) OR (DAFIAD IS NULL))" + System.Environment.NewLine
                                + "           )" + System.Environment.NewLine
                                + "     ORDER BY DADEAD ASC;" + System.Environment.NewLine
                                + System.Environment.NewLine
                                + "END");
        }

        /// <summary>
        /// Queues only the pass-through CL_PALMARES view.
        /// </summary>
        private void Create_CL_PALMARES()
        {
            EnqueueWithInfo( "CREATE VIEW belterex.CL_PALMARES" + System.Environment.NewLine
                            + "AS" + System.Environment.NewLine
                            + "  SELECT *" + System.Environment.NewLine
                            + "  FROM remote.belterex_CL_PALMARES;");
        }

        /// <summary>
        /// Queues the CL_RFTXACTI view and six procedures keyed by NUMOCL, NAGENT and DATEDEB in
        /// several combinations.
        /// </summary>
        private void Create_CL_RFTXACTI()
        {
            EnqueueWithInfo( "CREATE VIEW belterex.CL_RFTXACTI" + System.Environment.NewLine
                            + "AS" + System.Environment.NewLine
                            + "  SELECT *" + System.Environment.NewLine
                            + "  FROM remote.belterex_CL_RFTXACTI;");

            // Exact lookup: NUMOCL, NAGENT and DATEDEB must all be equal, so the search date must
            // be the row's exact start date, not a date inside its range.
            EnqueueWithInfo( "CREATE PROCEDURE belterex.sp_get_CL_RFTXACTI_Id" + System.Environment.NewLine
                                + "       @NUMOCL char(4)," + System.Environment.NewLine
                                + "       @NAGENT char(5)," + System.Environment.NewLine
                                + "       @DATEDEB date" + System.Environment.NewLine
                                + "AS" + System.Environment.NewLine
                                + "BEGIN" + System.Environment.NewLine
                                + "  SELECT *" + System.Environment.NewLine
                                + "  FROM belterex.CL_RFTXACTI" + System.Environment.NewLine
                                + "  WHERE ((NUMOCL=@NUMOCL)" + System.Environment.NewLine
                                + "     AND (NAGENT=@NAGENT)" + System.Environment.NewLine
                                + "     AND (DATEDEB=@DATEDEB));" + System.Environment.NewLine
                                + "END");

            // Returns the NUMOCL/NAGENT rows in force on @DtRech. DATEDEB must be on or before the
            // date, and DATEFIN must be NULL or strictly after it. The end is exclusive: a row
            // ending on day 30 matches on day 29 but not on day 30. The CL_CONTRAT and CL_OPTABO
            // date searches treat their end date as inclusive instead.
            EnqueueWithInfo( "CREATE PROCEDURE belterex.sp_get_CL_RFTXACTI_OclAgentDtRech" + System.Environment.NewLine
                                + "       @NUMOCL char(4)," + System.Environment.NewLine
                                + "       @NAGENT char(5)," + System.Environment.NewLine
                                + "       @DtRech date" + System.Environment.NewLine
                                + "AS" + System.Environment.NewLine
                                + "BEGIN" + System.Environment.NewLine
                                + "  SELECT *" + System.Environment.NewLine
                                + "  FROM belterex.CL_RFTXACTI" + System.Environment.NewLine
                                + "  WHERE ((NUMOCL=@NUMOCL)" + System.Environment.NewLine
                                + "     AND (NAGENT=@NAGENT)" + System.Environment.NewLine
                                + "     AND (DATEDEB<=@DtRech) AND ((DATEFIN IS NULL) OR (DATEFIN>@DtRech)));" + System.Environment.NewLine
                                + "END");

            // Returns the full history of one agent across every NUMOCL, sorted by DATEDEB only,
            // so rows of different NUMOCL values interleave by date.
            EnqueueWithInfo( "CREATE PROCEDURE belterex.sp_getcol_CL_RFTXACTI_Agent" + System.Environment.NewLine
                                + "       @NAGENT char(5)" + System.Environment.NewLine
                                + "AS" + System.Environment.NewLine
                                + "BEGIN" + System.Environment.NewLine
                                + "  SELECT *" + System.Environment.NewLine
                                + "  FROM belterex.CL_RFTXACTI" + System.Environment.NewLine
                                + "  WHERE (NAGENT=@NAGENT)" + System.Environment.NewLine
                                + "  ORDER BY DATEDEB ASC;" + System.Environment.NewLine
                                + "END");

            // Returns the whole view in key order: NUMOCL, then NAGENT, then DATEDEB. Rows of one
            // NUMOCL and agent are therefore contiguous and in date order.
            EnqueueWithInfo( "CREATE PROCEDURE belterex.sp_getcol_CL_RFTXACTI_All" + System.Environment.NewLine
                                + "AS" + System.Environment.NewLine
                                + "BEGIN" + System.Environment.NewLine
                                + "  SELECT *" + System.Environment.NewLine
                                + "  FROM belterex.CL_RFTXACTI" + System.Environment.NewLine
                                + "  ORDER BY NUMOCL ASC, NAGENT ASC, DATEDEB ASC;" + System.Environment.NewLine
                                + "END");

            // Returns every row for one NUMOCL, grouped by agent and date-ordered within each
            // agent.
            EnqueueWithInfo( "CREATE PROCEDURE belterex.sp_getcol_CL_RFTXACTI_Ocl" + System.Environment.NewLine
                                + "       @NUMOCL char(4)" + System.Environment.NewLine
                                + "AS" + System.Environment.NewLine
                                + "BEGIN" + System.Environment.NewLine
                                + "  SELECT *" + System.Environment.NewLine
                                + "  FROM belterex.CL_RFTXACTI" + System.Environment.NewLine
                                + "  WHERE (NUMOCL=@NUMOCL)" + System.Environment.NewLine
                                + "  ORDER BY NAGENT ASC, DATEDEB ASC;" + System.Environment.NewLine
                                + "END");

            // Returns the rows of one NUMOCL in force on @DtRech, with the same exclusive DATEFIN
            // rule as sp_get_CL_RFTXACTI_OclAgentDtRech. The result is sorted by agent.
            EnqueueWithInfo( "CREATE PROCEDURE belterex.sp_getcol_CL_RFTXACTI_OclDtRech" + System.Environment.NewLine
                                + "       @NUMOCL char(4)," + System.Environment.NewLine
                                + "       @DtRech date" + System.Environment.NewLine
                                + "AS" + System.Environment.NewLine
                                + "BEGIN" + System.Environment.NewLine
                                + "  SELECT *" + System.Environment.NewLine
                                + "  FROM belterex.CL_RFTXACTI" + System.Environment.NewLine
                                + "  WHERE ((NUMOCL=@NUMOCL)" + System.Environment.NewLine
                                + "     AND (DATEDEB<=@DtRech) AND ((DATEFIN IS NULL) OR (DATEFIN>@DtRech)))" + System.Environment.NewLine
                                + "  ORDER BY NAGENT ASC;" + System.Environment.NewLine
                                + "END");
        }

        /// <summary>
        /// Queues the CL_UL view and one procedure filtered by herd.
        /// </summary>
        private void Create_CL_UL()
        {
            EnqueueWithInfo( "CREATE VIEW belterex.CL_UL" + System.Environment.NewLine
                            + "AS" + System.Environment.NewLine
                            + "  SELECT *" + System.Environment.NewLine
                            + "  FROM remote.belterex_CL_UL;");

            // Returns every CL_UL row whose Cheptel equals @Cheptel, with no ordering.
            EnqueueWithInfo( "CREATE PROCEDURE belterex.sp_get_CL_UL" + System.Environment.NewLine
                                + "       @Cheptel char(8)" + System.Environment.NewLine
                                + "AS" + System.Environment.NewLine
                                + "BEGIN" + System.Environment.NewLine
                                + "  SELECT *" + System.Environment.NewLine
                                + "  FROM belterex.CL_UL" + System.Environment.NewLine
                                + "  WHERE Cheptel=@Cheptel" + System.Environment.NewLine
                                + "END");
        }

        /// <summary>
        /// Queues pass-through belterex views over the three remote V_* synonyms. Like the table
        /// views, they only exist if Create_Remotes queued the matching synonym.
        /// </summary>
        private void Create_Views()
        {
            EnqueueWithInfo( "CREATE VIEW belterex.V_ELEVEURS_CL_ACTIFS" + System.Environment.NewLine
                                + "AS" + System.Environment.NewLine
                                + "  SELECT *" + System.Environment.NewLine
                                + "  FROM remote.belterex_V_ELEVEURS_CL_ACTIFS;");

            EnqueueWithInfo( "CREATE VIEW belterex.V_CL_CPTE_RENDU" + System.Environment.NewLine
                                + "AS" + System.Environment.NewLine
                                + "  SELECT *" + System.Environment.NewLine
                                + "  FROM remote.belterex_V_CL_CPTE_RENDU;");

            EnqueueWithInfo( "CREATE VIEW belterex.V_CL_PATHO_ZONE" + System.Environment.NewLine
                                + "AS" + System.Environment.NewLine
                                + "  SELECT *" + System.Environment.NewLine
                                + "  FROM remote.belterex_V_CL_PATHO_ZONE;");
        }
    }
}
