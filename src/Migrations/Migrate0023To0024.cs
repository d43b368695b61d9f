/*
 * Queues the SQL Server statements that bring the EdeNew database from version 23 to 24 by
 * exposing objects of the BelterexPerf database locally. The constructor binds the updater to
 * EdeNew and declares BelterexPerf as a neighbor database, because every object created here reads
 * across databases. FillSqlCommands calls the private Create_ methods in a fixed order: synonyms
 * in the "remote" schema first, then one belterex view per synonym that selects everything through
 * it, then read procedures over two of those views. These methods run no SQL themselves; each call
 * only adds a statement to the base class queue.
 */
using Lordaren.Core.Data;
using System;

namespace Lordaren.Ede.Data.Migrations
{
    /// <summary>
    /// Migrate any database from v0.0.0.23 to v0.0.0.24.
    /// </summary>
    class Migrate0023To0024 : GallaTor.Data.SqlServer.BaseSqlServerDapperUpdater
    {
        /// <summary>
        /// Migration object from v0.0.0.23 to v0.0.0.24.
        /// </summary>
        /// <param name="serviceProvider">Can be null.</param>
        public Migrate0023To0024(IServiceProvider serviceProvider)
            : base(LordarenDatabases.EdeNew, serviceProvider)
        {
            //Activation des requêtes inter-bases
            // --> nécessaires pour synonymes vers Perf
            base.AddNeighborDbRequirement(LordarenDatabases.BelterexPerf, 7);
        }

        /// <summary>
        /// Fills the list SQL commands to run in order to perform migration from v0.0.0.23
        /// to v0.0.0.24.
        /// </summary>
        protected override void FillSqlCommands()
        {
            // Synonyms go first because each view below names remote.belterex_<object> in its FROM
            // clause, and SQL Server rejects CREATE VIEW when a referenced object does not exist
            // yet.
            Create_Remotes();
            Create_CL_ALIM_DETAIL();
            Create_CL_MOUV();
            Create_CL_REFLET();
            // Besides the view, this queues six procedures over belterex.CL_ACTIVITE. One fetches
            // a row by IdActivite. Five return collections for a Controleur, optionally narrowed
            // by AnneeMois or by a date range, and optionally by an exact Type. AnneeMois is
            // compared with LIKE, so wildcards in the argument widen the match. The date range
            // uses BETWEEN, which includes both ends. All five sort by Date, then HeureDebut.
            Create_CL_ACTIVITE();
            Create_CL_ECHANGE_HISTO();
            Create_CL_BOVIN();
            Create_CL_ECHANGE();
            Create_CL_PATHO();
            Create_CL_LAITERIE();
            Create_CL_CPTE_RENDU();
            Create_CL_CPTE_RENDU_TYPE();
            // This must stay last. It queues the five V_ views, then four procedures that read
            // belterex.V_CL_REFLETS, whose view is queued earlier in the same method. The
            // procedures filter by Cheptel, optionally with an inclusive DaCtle range. The
            // HorsGenere variant also drops rows whose Origine is 'G'. All four return the newest
            // DaCtle first.
            Create_Views();
        }
        /// <summary>
        /// Create remote synonyms.
        /// </summary>
        private void Create_Remotes()
        {
            // The name is resolved when the migration runs, not hard-coded, so the synonyms target
            // whichever physical database BelterexPerf maps to in this deployment.
            string basePerf = DBStore.DatabaseName(LordarenDatabases.BelterexPerf);

            // The arguments are the synonym schema "remote", then the target database, the schema
            // "belterex" and the object. The views below expect each synonym under
            // remote.belterex_<object>, so renaming an object here means renaming it in its view
            // as well.
            base.EnqueueCreateSynonym("remote", basePerf, "belterex", "CL_ALIM_DETAIL");
            base.EnqueueCreateSynonym("remote", basePerf, "belterex", "CL_MOUV");
            base.EnqueueCreateSynonym("remote", basePerf, "belterex", "CL_REFLET");
            base.EnqueueCreateSynonym("remote", basePerf, "belterex", "CL_ACTIVITE");
            base.EnqueueCreateSynonym("remote", basePerf, "belterex", "CL_ECHANGE_HISTO");
            base.EnqueueCreateSynonym("remote", basePerf, "belterex", "CL_BOVIN");
            base.EnqueueCreateSynonym("remote", basePerf, "belterex", "CL_ECHANGE");
            base.EnqueueCreateSynonym("remote", basePerf, "belterex", "CL_PATHO");
            base.EnqueueCreateSynonym("remote", basePerf, "belterex", "CL_LAITERIE");
            base.EnqueueCreateSynonym("remote", basePerf, "belterex", "CL_CPTE_RENDU");
            base.EnqueueCreateSynonym("remote", basePerf, "belterex", "CL_CPTE_RENDU_TYPE");
            // These five synonyms target views of the Perf database rather than tables;
            // Create_Views gives each one a local view of the same name.
            base.EnqueueCreateSynonym("remote", basePerf, "belterex", "V_CL_DERNIER_REFLET");
            base.EnqueueCreateSynonym("remote", basePerf, "belterex", "V_CL_ECHANGE");
            base.EnqueueCreateSynonym("remote", basePerf, "belterex", "V_CL_REFLETS");
            base.EnqueueCreateSynonym("remote", basePerf, "belterex", "V_CL_PATHO_DETAIL");
            base.EnqueueCreateSynonym("remote", basePerf, "belterex", "V_CL_PATHO_TYPE");
        }
        /// <summary>
        /// Create view "belterex.CL_ALIM_DETAIL".
        /// </summary>
        private void Create_CL_ALIM_DETAIL()
        {
            // SQL Server expands SELECT * into a fixed column list when the view is created.
            // Columns later added to the remote object do not appear here until the view is
            // refreshed or recreated.
            base.EnqueueWithInfo(@"CREATE VIEW belterex.CL_ALIM_DETAIL
AS
  SELECT *
  FROM remote.belterex_CL_ALIM_DETAIL;");
        }
        /// <summary>
        /// Create view "belterex.CL_MOUV".
        /// </summary>
        private void Create_CL_MOUV()
        {
            // Like every view in this migration, this one stores no rows. Each read goes through
            // the synonym to the Perf database, so that database must be reachable whenever the
            // view is queried.
            base.EnqueueWithInfo(@"CREATE VIEW belterex.CL_MOUV
AS
  SELECT *
  FROM remote.belterex_CL_MOUV;");
        }
        /// <summary>
        /// Create view "belterex.CL_REFLET".
        /// </summary>
        private void Create_CL_REFLET()
        {
            // The views queued in Create_Views also read reflet data from Perf. This view is
            // independent of them and can be created in any order relative to them.
            base.EnqueueWithInfo(@"CREATE VIEW belterex.CL_REFLET
AS
  SELECT *
  FROM remote.belterex_CL_REFLET;");
        }
        /// <summary>
        /// Create view "belterex.CL_ACTIVITE" and associated procedures.
        /// </summary>
        private void Create_CL_ACTIVITE()
        {
            //-------------------
            // Vues
            //-------------------
            base.EnqueueWithInfo(@"CREATE VIEW belterex.CL_ACTIVITE
AS
  SELECT *
  FROM remote.belterex_CL_ACTIVITE;");

            //--------------------------
            // Procédures
            //--------------------------
            // SELECT SINGLE
            base.EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_get_CL_ACTIVITE
       @IdActivite int
AS
BEGIN
  SELECT *
  FROM belterex.CL_ACTIVITE
  WHERE IdActivite=@IdActivite;
END");
            // SELECT COLLECTION BY CONTROLEUR
            base.EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_getcol_CL_ACTIVITE_Controleur
       @Controleur varchar(5)
AS
BEGIN

     SELECT * FROM belterex.CL_ACTIVITE
     WHERE Controleur=@Controleur
     ORDER BY Date ASC, HeureDebut ASC, [Type] ASC;

END");
            // SELECT COLLECTION BY CONTROLEUR & ANNEEMOIS
            base.EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_getcol_CL_ACTIVITE_ControleurAnneeMois
       @Controleur varchar(5),
       @AnneeMois varchar(7)
AS
BEGIN

     SELECT * FROM belterex.CL_ACTIVITE
     WHERE ((Controleur=@Controleur)
        AND (AnneeMois like @AnneeMois))
     ORDER BY Date ASC, HeureDebut ASC;

END");
            // SELECT COLLECTION BY CONTROLEUR & ANNEEMOIS & TYPE
            base.EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_getcol_CL_ACTIVITE_ControleurAnneeMoisType
       @Controleur varchar(5),
       @AnneeMois varchar(7),
       @Type varchar(4)
AS
BEGIN

     SELECT * FROM belterex.CL_ACTIVITE
     WHERE ((Controleur=@Controleur)
        AND (AnneeMois like @AnneeMois)
        AND ([Type]=@Type))
     ORDER BY Date ASC, HeureDebut ASC;

END");
            // SELECT COLLECTION BY CONTROLEUR & PERIODE
            base.EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_getcol_CL_ACTIVITE_ControleurPeriode
       @Controleur varchar(5),
       @DtDebut date,
       @DtFin date
AS
BEGIN

     SELECT * FROM belterex.CL_ACTIVITE
     WHERE ((Controleur=@Controleur) AND ([Date] BETWEEN @DtDebut AND @DtFin))
     ORDER BY Date ASC, HeureDebut ASC, [Type] ASC;

END");
            // SELECT COLLECTION BY CONTROLEUR & PERIODE & TYPE
            base.EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_getcol_CL_ACTIVITE_ControleurPeriodeType
       @Controleur varchar(5),
       @DtDebut date,
       @DtFin date,
       @Type varchar(4)
AS
BEGIN

     SELECT * FROM belterex.CL_ACTIVITE
     WHERE ((Controleur=@Controleur)
        AND ([Date] BETWEEN @DtDebut AND @DtFin)
        AND ([Type]=@Type))
     ORDER BY Date ASC, HeureDebut ASC;

END");
        }
        /// <summary>
        /// Create view "belterex.CL_ECHANGE_HISTO".
        /// </summary>
        private void Create_CL_ECHANGE_HISTO()
        {
            // The local view keeps the exact remote object name inside schema belterex. A mismatch
            // with the name given to EnqueueCreateSynonym would leave the view referencing a
            // synonym that was never created.
            base.EnqueueWithInfo(@"CREATE VIEW belterex.CL_ECHANGE_HISTO
AS
  SELECT *
  FROM remote.belterex_CL_ECHANGE_HISTO;");
        }
        /// <summary>
        /// Create view "belterex.CL_BOVIN".
        /// </summary>
        private void Create_CL_BOVIN()
        {
            // The same single-synonym pattern applies here. Adding a new remote table means adding
            // both its synonym call in Create_Remotes and a view like this one.
            base.EnqueueWithInfo(@"CREATE VIEW belterex.CL_BOVIN
AS
  SELECT *
  FROM remote.belterex_CL_BOVIN;");
        }
        /// <summary>
        /// Create view "belterex.CL_ECHANGE".
        /// </summary>
        private void Create_CL_ECHANGE()
        {
            // CL_ECHANGE is exposed as a raw table view here. V_CL_ECHANGE, a separate remote
            // view, gets its own local view in Create_Views.
            base.EnqueueWithInfo(@"CREATE VIEW belterex.CL_ECHANGE
AS
  SELECT *
  FROM remote.belterex_CL_ECHANGE;");
        }
        /// <summary>
        /// Create view "belterex.CL_PATHO".
        /// </summary>
        private void Create_CL_PATHO()
        {
            // CL_PATHO is exposed directly here. The related V_CL_PATHO_DETAIL and V_CL_PATHO_TYPE
            // views are queued at the end of Create_Views.
            base.EnqueueWithInfo(@"CREATE VIEW belterex.CL_PATHO
AS
  SELECT *
  FROM remote.belterex_CL_PATHO;");
        }
        /// <summary>
        /// Create view "belterex.CL_LAITERIE".
        /// </summary>
        private void Create_CL_LAITERIE()
        {
            // CREATE VIEW has no existence check, so it fails if belterex.CL_LAITERIE already
            // exists. This statement therefore assumes a database still at version 23.
            base.EnqueueWithInfo(@"CREATE VIEW belterex.CL_LAITERIE
AS
  SELECT *
  FROM remote.belterex_CL_LAITERIE;");
        }
        /// <summary>
        /// Create view "belterex.CL_CPTE_RENDU".
        /// </summary>
        private void Create_CL_CPTE_RENDU()
        {
            // SELECT * passes through every column of the remote CL_CPTE_RENDU. No filtering or
            // renaming happens on the EdeNew side.
            base.EnqueueWithInfo(@"CREATE VIEW belterex.CL_CPTE_RENDU
AS
  SELECT *
  FROM remote.belterex_CL_CPTE_RENDU;");
        }
        /// <summary>
        /// Create view "belterex.CL_CPTE_RENDU_TYPE".
        /// </summary>
        private void Create_CL_CPTE_RENDU_TYPE()
        {
            // This is the last single-table view. Create_Views then covers the five remaining
            // synonyms, which point at remote views.
            base.EnqueueWithInfo(@"CREATE VIEW belterex.CL_CPTE_RENDU_TYPE
AS
  SELECT *
  FROM remote.belterex_CL_CPTE_RENDU_TYPE;");
        }
        /// <summary>
        /// Create views and associated procedures.
        /// </summary>
        private void Create_Views()
        {
            //--------------------------
            // Vues
            //--------------------------
            // V_CL_DERNIER_REFLET
            base.EnqueueWithInfo(@"CREATE VIEW belterex.V_CL_DERNIER_REFLET
AS
  SELECT *
  FROM remote.belterex_V_CL_DERNIER_REFLET;");
            // V_CL_ECHANGE
            base.EnqueueWithInfo(@"CREATE VIEW belterex.V_CL_ECHANGE
AS
  SELECT *
  FROM remote.belterex_V_CL_ECHANGE;");
            // V_CL_REFLETS
            base.EnqueueWithInfo(@"CREATE VIEW belterex.V_CL_REFLETS
AS
  SELECT *
  FROM remote.belterex_V_CL_REFLETS;");

            //--------------------------
            // Procédures
            //--------------------------
            // SELECT SINGLE
            base.EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_get_V_CL_REFLETS
       @Cheptel char(8),
       @DaCtle date
AS
BEGIN

     SELECT * FROM belterex.V_CL_REFLETS
     WHERE (Cheptel=@Cheptel) AND (DaCtle=@DaCtle);

END");
            // SELECT COLLECTION BY CHEPTEL
            base.EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_getcol_V_CL_REFLETS_Cheptel
       @Cheptel char(8)
AS
BEGIN

     SELECT * FROM belterex.V_CL_REFLETS
     WHERE (Cheptel=@Cheptel)
     ORDER BY DaCtle DESC;

END");
            // SELECT COLLECTION BY CHEPTEL & INTERVALLE
            base.EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_getcol_V_CL_REFLETS_CheptelIntervalle
       @Cheptel char(8),
       @DtDeb date,
       @DtFin date
AS
BEGIN

     SELECT * FROM belterex.V_CL_REFLETS
     WHERE (Cheptel=@Cheptel) AND (DaCtle BETWEEN @DtDeb AND @DtFin)
     ORDER BY DaCtle DESC;

END");
            // SELECT COLLECTION BY CHEPTEL & INTERVALLE & ORIGINE<>GENERE
            // --> "rs.Origine != 'G'"
            base.EnqueueWithInfo(@"CREATE PROCEDURE belterex.sp_getcol_V_CL_REFLETS_CheptelIntervalle_HorsGenere
       @Cheptel char(8),
       @DtDeb date,
       @DtFin date
AS
BEGIN

     SELECT * FROM belterex.V_CL_REFLETS
     WHERE (Cheptel=@Cheptel) AND (DaCtle BETWEEN @DtDeb AND @DtFin)
           AND (Origine<>'G')
     ORDER BY DaCtle DESC;

END");
            // V_CL_PATHO_DETAIL
            base.EnqueueWithInfo(@"CREATE VIEW belterex.V_CL_PATHO_DETAIL
AS
  SELECT *
  FROM remote.belterex_V_CL_PATHO_DETAIL;");
            // V_CL_PATHO_TYPE
            base.EnqueueWithInfo(@"CREATE VIEW belterex.V_CL_PATHO_TYPE
AS
  SELECT *
  FROM remote.belterex_V_CL_PATHO_TYPE;");
        }
    }
}
