/*
 * Mirrors tables and views from the Elevage database into the EdeNew database, and adds lookup
 * procedures on some of them. FillSqlCommands queues the commands in a fixed order. First come
 * synonyms in the remote schema that point at Elevage objects. Then comes one stats view per
 * synonym that selects every column through it, and finally procedures that filter those views.
 * Each view's FROM clause names remote.ipg_... or remote.stats_..., which lines up with the schema
 * and object passed to EnqueueCreateSynonym, so a rename on either side must be made in both
 * places. No data is copied: every query reaches Elevage through the synonyms.
 */
using Lordaren.Core.Data;
using GallaTor.Data.SqlServer;
using System;


namespace Lordaren.Ede.Data.Migrations
{
	/// <summary>
	/// Migration step on EdeNew: the base constructor receives the target database, and
	/// FillSqlCommands supplies the SQL to run.
	/// </summary>
	internal class Migrate0029To0030 : BaseSqlServerDapperUpdater
	{
		public Migrate0029To0030(IServiceProvider serviceProvider)
			: base(LordarenDatabases.EdeNew, serviceProvider)
		{
			// Records a requirement on the Elevage database with the value 11. Every synonym below
			// targets Elevage objects, so those objects have to be present there for the views to
			// be created.
			AddNeighborDbRequirement(LordarenDatabases.Elevage, 11);
		}


		/// <summary>
		/// Synonyms are queued first because each CREATE VIEW selects from one, and SQL Server
		/// checks a view's referenced objects when the view is created. Each procedure is queued
		/// after the view it reads.
		/// </summary>
		protected override void FillSqlCommands()
		{
			Create_Remotes();
			Create_TAUREAUX_POTENTIELS();
			Create_N98_TRANCHE_DISPONIBLE();
			Create_BDN_ATTRIBUTION_N98();
			Create_BOVINS_DETAIL_EFFECTIF();
			Create_BOVINS_EFFECTIF_MOIS();
			Create_ETAT_STOCK_N98();
			Create_EVOLUTION_CHEPTELS();
			Create_NOTIF_MVT();
			Create_SYNTHESE_SUIVI_QUAL_DEPT();
			Create_TENUE_BOUCLES();
			Create_Views();
		}


        private void Create_Remotes()
        {
            // Resolves the Elevage database name through DBStore, so the synonyms are not tied to
            // a fixed database name.
            var elevageDbName = DBStore.DatabaseName(LordarenDatabases.Elevage);

            // Three synonyms target the ipg schema and the rest target stats. The views read them
            // as remote.ipg_... and remote.stats_..., so the schema and object names here must
            // stay in step with those FROM clauses.
            EnqueueCreateSynonym("remote", elevageDbName, "ipg", "TAUREAUX_POTENTIELS");
            EnqueueCreateSynonym("remote", elevageDbName, "ipg", "N98_TRANCHE_DISPONIBLE");
            EnqueueCreateSynonym("remote", elevageDbName, "ipg", "BDN_ATTRIBUTION_N98");
            EnqueueCreateSynonym("remote", elevageDbName, "stats", "BOVINS_DETAIL_EFFECTIF");
            EnqueueCreateSynonym("remote", elevageDbName, "stats", "BOVINS_EFFECTIF_MOIS");
            EnqueueCreateSynonym("remote", elevageDbName, "stats", "ETAT_STOCK_N98");
            EnqueueCreateSynonym("remote", elevageDbName, "stats", "EVOLUTION_CHEPTELS");
            EnqueueCreateSynonym("remote", elevageDbName, "stats", "NOTIF_MVT");
            EnqueueCreateSynonym("remote", elevageDbName, "stats", "SYNTHESE_SUIVI_QUAL_DEPT");
            EnqueueCreateSynonym("remote", elevageDbName, "stats", "TENUE_BOUCLES");
            // These six target Elevage views rather than tables; Create_Views wraps each one in a
            // local stats view.
            EnqueueCreateSynonym("remote", elevageDbName, "stats", "V_DERNIER_BOVINS_EFFECTIF_MOIS");
            EnqueueCreateSynonym("remote", elevageDbName, "stats", "V_ETAT_STOCK_N98");
            EnqueueCreateSynonym("remote", elevageDbName, "stats", "V_ETAT_STOCK_N98_For_Access");
            EnqueueCreateSynonym("remote", elevageDbName, "stats", "V_TypeNotifMvt");
            EnqueueCreateSynonym("remote", elevageDbName, "stats", "V_TypeNotifMvtForAccess");
            EnqueueCreateSynonym("remote", elevageDbName, "stats", "V_SYNTHESE_SUIVI_QUAL_DEPT_For_Graphique");
        }


        /// <summary>
        /// Exposes TAUREAUX_POTENTIELS locally and adds two lookups on it: one for a single animal
        /// in one herd, one for a whole herd.
        /// </summary>
        private void Create_TAUREAUX_POTENTIELS()
        {
            // A view written with SELECT * fixes its column list when it is created, so columns
            // added later to the Elevage object do not show up here until the view is recreated or
            // refreshed.
            EnqueueWithInfo("CREATE VIEW stats.TAUREAUX_POTENTIELS"
            + Environment.NewLine
            + "AS"
            + Environment.NewLine
            + "  SELECT *"
            + Environment.NewLine
            + "  FROM remote.ipg_TAUREAUX_POTENTIELS;"
        );

            // Matches all four parameters by equality, comparing the herd pair against
            // CpCheptelPresence and NumCheptelPresence. Under default ANSI_NULLS a NULL argument
            // matches no row, so callers must pass every value. Example: CpBovin 'AA', NumBovin
            // '123', herd 'BB','12345678' returns only rows for that animal present in that herd.
            EnqueueWithInfo("CREATE PROCEDURE stats.sp_get_TAUREAUX_POTENTIELS"
                + Environment.NewLine
                + "       @CpBovin char(2),"
                + Environment.NewLine
                + "       @NumBovin varchar(12),"
                + Environment.NewLine
                + "       @CpCheptelDet char(2),"
                + Environment.NewLine
                + "       @NumCheptelDet char(8)"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "BEGIN"
                + Environment.NewLine
                + Environment.NewLine
                + "  SELECT *"
                + Environment.NewLine
                + "  FROM stats.TAUREAUX_POTENTIELS"
                + Environment.NewLine
                + "  WHERE ((CpBovin=@CpBovin) AND (NumBovin=@NumBovin)"
                + Environment.NewLine
                + "     AND (CpCheptelPresence=@CpCheptelDet) AND (NumCheptelPresence=@NumCheptelDet));"
                + Environment.NewLine
                + Environment.NewLine
                + "END"
            );

            // Returns every row for one herd of presence, ordered by DtNaissance from oldest to
            // newest, with no animal filter.
            EnqueueWithInfo("CREATE PROCEDURE stats.sp_getcol_TAUREAUX_POTENTIELS"
                + Environment.NewLine
                + "       @CpCheptel char(2),"
                + Environment.NewLine
                + "       @NumCheptel char(8)"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "BEGIN"
                + Environment.NewLine
                + Environment.NewLine
                + "     SELECT *"
                + Environment.NewLine
                + "     FROM stats.TAUREAUX_POTENTIELS"
                + Environment.NewLine
                + "     WHERE ((CpCheptelPresence=@CpCheptel) AND (NumCheptelPresence=@NumCheptel))"
                + Environment.NewLine
                + "     ORDER BY DtNaissance ASC;"
                + Environment.NewLine
                + Environment.NewLine
                + "END"
            );
        }


        /// <summary>
        /// This and the following Create_ methods each wrap one synonym in a stats view with no
        /// filtering; most keep the source object name.
        /// </summary>
        private void Create_N98_TRANCHE_DISPONIBLE()
        {
            EnqueueWithInfo("CREATE VIEW stats.N98_TRANCHE_DISPONIBLE"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "  SELECT *"
                + Environment.NewLine
                + "  FROM remote.ipg_N98_TRANCHE_DISPONIBLE;"
            );
        }


        private void Create_BDN_ATTRIBUTION_N98()
        {
            EnqueueWithInfo("CREATE VIEW stats.BDN_ATTRIBUTION_N98"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "  SELECT *"
                + Environment.NewLine
                + "  FROM remote.ipg_BDN_ATTRIBUTION_N98;"
            );
        }


        private void Create_BOVINS_DETAIL_EFFECTIF()
        {
            EnqueueWithInfo("CREATE VIEW stats.BOVINS_DETAIL_EFFECTIF"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "  SELECT *"
                + Environment.NewLine
                + "  FROM remote.stats_BOVINS_DETAIL_EFFECTIF;"
            );
        }


        private void Create_BOVINS_EFFECTIF_MOIS()
        {
            EnqueueWithInfo("CREATE VIEW stats.BOVINS_EFFECTIF_MOIS"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "  SELECT *"
                + Environment.NewLine
                + "  FROM remote.stats_BOVINS_EFFECTIF_MOIS;"
            );
        }


        private void Create_ETAT_STOCK_N98()
        {
            EnqueueWithInfo("CREATE VIEW stats.ETAT_STOCK_N98"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "  SELECT *"
                + Environment.NewLine
                + "  FROM remote.stats_ETAT_STOCK_N98;"
            );
        }


        private void Create_EVOLUTION_CHEPTELS()
        {
            EnqueueWithInfo("CREATE VIEW stats.EVOLUTION_CHEPTELS"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "  SELECT *"
                + Environment.NewLine
                + "  FROM remote.stats_EVOLUTION_CHEPTELS;"
            );
        }


        private void Create_NOTIF_MVT()
        {
            // The local view is named NotifMVT, not NOTIF_MVT like its synonym, so queries in
            // EdeNew must use stats.NotifMVT.
            EnqueueWithInfo("CREATE VIEW stats.NotifMVT"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "  SELECT *"
                + Environment.NewLine
                + "  FROM remote.stats_NOTIF_MVT;"
            );
        }


        private void Create_SYNTHESE_SUIVI_QUAL_DEPT()
        {
            // Also renamed locally: stats.SyntheseSuiviQualDept reads the SYNTHESE_SUIVI_QUAL_DEPT
            // synonym.
            EnqueueWithInfo("CREATE VIEW stats.SyntheseSuiviQualDept"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "  SELECT *"
                + Environment.NewLine
                + "  FROM remote.stats_SYNTHESE_SUIVI_QUAL_DEPT;"
            );
        }


        private void Create_TENUE_BOUCLES()
        {
            EnqueueWithInfo("CREATE VIEW stats.TENUE_BOUCLES"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "  SELECT *"
                + Environment.NewLine
                + "  FROM remote.stats_TENUE_BOUCLES;"
            );
        }


        /// <summary>
        /// Wraps the six Elevage views and adds procedures on two of them; each procedure is queued
        /// right after the view it reads.
        /// </summary>
        private void Create_Views()
        {
            EnqueueWithInfo("CREATE VIEW stats.V_DERNIER_BOVINS_EFFECTIF_MOIS"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "  SELECT *"
                + Environment.NewLine
                + "  FROM remote.stats_V_DERNIER_BOVINS_EFFECTIF_MOIS;"
            );

            EnqueueWithInfo("CREATE VIEW stats.V_ETAT_STOCK_N98"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "  SELECT *"
                + Environment.NewLine
                + "  FROM remote.stats_V_ETAT_STOCK_N98;"
            );

            // Filters on cheptel only. char(8) pads shorter values with spaces and SQL Server
            // ignores trailing spaces when comparing, so a shorter herd number still matches its
            // stored value.
            EnqueueWithInfo("CREATE PROCEDURE stats.sp_get_V_ETAT_STOCK_N98"
                + Environment.NewLine
                + "       @cheptel char(8)"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "BEGIN"
                + Environment.NewLine
                + Environment.NewLine
                + "     SELECT * FROM stats.V_ETAT_STOCK_N98"
                + Environment.NewLine
                + "     WHERE cheptel=@cheptel;"
                + Environment.NewLine
                + Environment.NewLine
                + "END"
            );

            // Plain pass-through with no procedure over it, like V_TypeNotifMvtForAccess below.
            EnqueueWithInfo("CREATE VIEW stats.V_ETAT_STOCK_N98_For_Access"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "  SELECT *"
                + Environment.NewLine
                + "  FROM remote.stats_V_ETAT_STOCK_N98_For_Access;"
            );

            EnqueueWithInfo("CREATE VIEW stats.V_TypeNotifMvt"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "  SELECT *"
                + Environment.NewLine
                + "  FROM remote.stats_V_TypeNotifMvt;"
            );

            // Returns one herd's rows for a single AnneeSaisie value, passed as a four-character
            // string.
            EnqueueWithInfo("CREATE PROCEDURE stats.sp_get_V_TypeNotifMvt"
                + Environment.NewLine
                + "       @Cheptel char(8),"
                + Environment.NewLine
                + "       @Annee char(4)"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "BEGIN"
                + Environment.NewLine
                + "  SELECT *"
                + Environment.NewLine
                + "  FROM stats.V_TypeNotifMvt"
                + Environment.NewLine
                + "  WHERE Cheptel=@Cheptel AND AnneeSaisie=@Annee ORDER BY AnneeSaisie DESC"
                + Environment.NewLine
                + "END"
            );

            // Same view without the year filter: all of a herd's rows, sorted by AnneeSaisie
            // descending.
            EnqueueWithInfo("CREATE PROCEDURE stats.sp_getcol_V_TypeNotifMvt"
                + Environment.NewLine
                + "       @Cheptel char(8)"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "BEGIN"
                + Environment.NewLine
                + "  SELECT *"
                + Environment.NewLine
                + "  FROM stats.V_TypeNotifMvt"
                + Environment.NewLine
                + "  WHERE Cheptel=@Cheptel ORDER BY AnneeSaisie DESC"
                + Environment.NewLine
                + "END"
            );

            EnqueueWithInfo("CREATE VIEW stats.V_TypeNotifMvtForAccess"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "  SELECT *"
                + Environment.NewLine
                + "  FROM remote.stats_V_TypeNotifMvtForAccess;"
            );

            // The local name V_SyntheseSuiviQualDept_For_Graphique differs from the synonym's
            // V_SYNTHESE_SUIVI_QUAL_DEPT_For_Graphique; callers use the local name.
            EnqueueWithInfo("CREATE VIEW stats.V_SyntheseSuiviQualDept_For_Graphique"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "  SELECT *"
                + Environment.NewLine
                + "  FROM remote.stats_V_SYNTHESE_SUIVI_QUAL_DEPT_For_Graphique;"
            );
        }
    }
}
