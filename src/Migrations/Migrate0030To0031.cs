/*
 * Extends the EdeNew mirror to the ArsoeIpg database plus one more Elevage table, and builds on
 * them procedures that list herds from V_ELEVEURS_ACTIF with optional Octagri filters.
 * FillSqlCommands queues the remote synonyms first, then the two procedures, then local views over
 * the synonyms. The procedures depend on arsoe.V_CheptelAsTiers_DernierDet: its NumeroTiers key,
 * its ExternalTableId link to the enterprise table and its renamed CodeOctave column. The dbo
 * views pass their sources through unchanged.
 */
using Lordaren.Core.Data;
using GallaTor.Data.SqlServer;
using System;


namespace Lordaren.Ede.Data.Migrations
{
    internal class Migrate0030To0031 : BaseSqlServerDapperUpdater
    {
        public Migrate0030To0031(IServiceProvider serviceProvider)
            : base(LordarenDatabases.EdeNew, serviceProvider)
        {
            // Records a requirement on ArsoeIpg with the value 12; five of the six synonyms below
            // point into that database.
            AddNeighborDbRequirement(LordarenDatabases.ArsoeIpg, 12);
        }


        /// <summary>
        /// The procedures are queued before arsoe.V_CheptelAsTiers_DernierDet even though they read
        /// it. SQL Server resolves a procedure's table and view names when the procedure runs,
        /// whereas each view below needs its synonym to exist when created, so Create_Remotes must
        /// stay first.
        /// </summary>
        protected override void FillSqlCommands()
        {
            Create_Remotes();
            Create_Procedures();
            Create_Views();
        }


        private void Create_Remotes()
        {
            // Two database names are resolved: ENTERPRISE comes from Elevage and everything else
            // from ArsoeIpg. Each synonym is read back as remote.<schema>_<object> in the SQL
            // below.
            var elevageDbName = DBStore.DatabaseName(LordarenDatabases.Elevage);
            var arsoeIpgDbName = DBStore.DatabaseName(LordarenDatabases.ArsoeIpg);

            // Read by sp_getcol_Cheptels_Actifs through a join on ExternalTableId = EntId, to get
            // each herd's Actif flag.
            EnqueueCreateSynonym("remote", elevageDbName, "octagri", "ENTERPRISE");
            EnqueueCreateSynonym("remote", arsoeIpgDbName, "arsoe", "V_CheptelAsTiers_DernierDet");
            EnqueueCreateSynonym("remote", arsoeIpgDbName, "dbo", "V_ADRESSE");
            EnqueueCreateSynonym("remote", arsoeIpgDbName, "dbo", "V_AGENTS_CL_ACTIFS");
            EnqueueCreateSynonym("remote", arsoeIpgDbName, "dbo", "V_DETENTEUR");
            EnqueueCreateSynonym("remote", arsoeIpgDbName, "dbo", "V_SITES");
        }


        /// <summary>
        /// Both procedures start from arsoe.V_ELEVEURS_ACTIF filtered with LIKE on Cheptel and
        /// Productions, so callers pass patterns: '35%' keeps herds whose number starts with 35,
        /// and '%' keeps all. The parameters are varchar(3), which leaves room for a two-character
        /// prefix plus one wildcard. Both end by joining back to V_CheptelAsTiers_DernierDet on
        /// Cheptel = NumeroTiers and return only that view's columns.
        /// </summary>
        private void Create_Procedures()
        {
            // The first CTE inner-joins the herd view, dropping herds absent from it. It then
            // left-joins the enterprise table, and ISNULL maps a missing match to Actif 0, so
            // unlinked herds count as inactive. tmp_Rattachement applies the CodeOctave test and
            // tmp_OctagriActif the Actif test; each passes every row when its bTest flag is 0. A
            // NULL flag satisfies neither branch and yields no rows. Example:
            // bTestRattachementOctagri 1, bEstRattachementOctagri 0, bTestActifOctagri 0 keeps
            // only herds with no CodeOctave, whatever their Actif.
            this.EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_getcol_Cheptels_Actifs"
                + Environment.NewLine
                + "       @Departement varchar(3),"
                + Environment.NewLine
                + "       @Production varchar(3),"
                + Environment.NewLine
                + "       @bTestRattachementOctagri bit,"
                + Environment.NewLine
                + "       @bEstRattachementOctagri bit,"
                + Environment.NewLine
                + "       @bTestActifOctagri bit,"
                + Environment.NewLine
                + "       @bEstActifOctagri bit"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "BEGIN"
                + Environment.NewLine
                + Environment.NewLine
                + "\tWITH"
                + Environment.NewLine
                + "    tmp_ElevagesActifs"
                + Environment.NewLine
                + "    AS ("
                + Environment.NewLine
                + "        SELECT ISNULL(oc.Actif,0) AS Actif,"
                + Environment.NewLine
                + "               ch.CodeOctave,"
                + Environment.NewLine
                + "               a.Cheptel"
                + Environment.NewLine
                + "        FROM arsoe.V_ELEVEURS_ACTIF a"
                + Environment.NewLine
                + "        INNER JOIN arsoe.V_CheptelAsTiers_DernierDet ch ON (a.Cheptel = ch.NumeroTiers)"
                + Environment.NewLine
                + "        LEFT JOIN remote.octagri_ENTERPRISE oc ON (ch.ExternalTableId = oc.EntId)"
                + Environment.NewLine
                + "        WHERE ((a.Cheptel LIKE @Departement) AND (a.Productions LIKE @Production))"
                + Environment.NewLine
                + "       ),"
                + Environment.NewLine
                + "    tmp_Rattachement"
                + Environment.NewLine
                + "    AS ("
                + Environment.NewLine
                + "    \tSELECT *"
                + Environment.NewLine
                + "        FROM tmp_ElevagesActifs"
                + Environment.NewLine
                + "        WHERE ((@bTestRattachementOctagri=0)"
                + Environment.NewLine
                + "        \t\t\tOR"
                + Environment.NewLine
                + "               ((@bTestRattachementOctagri=1)"
                + Environment.NewLine
                + "                 AND ("
                + Environment.NewLine
                + "                      ((@bEstRattachementOctagri=1) AND (CodeOctave IS NOT NULL))"
                + Environment.NewLine
                + "                \t\t\t\t\tOR"
                + Environment.NewLine
                + "                      ((@bEstRattachementOctagri=0) AND (CodeOctave IS NULL))"
                + Environment.NewLine
                + "                \t  )"
                + Environment.NewLine
                + "               )"
                + Environment.NewLine
                + "    \t\t  )"
                + Environment.NewLine
                + "       ),"
                + Environment.NewLine
                + "    tmp_OctagriActif"
                + Environment.NewLine
                + "    AS ("
                + Environment.NewLine
                + "    \tSELECT *"
                + Environment.NewLine
                + "        FROM tmp_Rattachement"
                + Environment.NewLine
                + "        WHERE ((@bTestActifOctagri=0)"
                + Environment.NewLine
                + "        \t\t\tOR"
                + Environment.NewLine
                + "               ((@bTestActifOctagri=1) AND (Actif=@bEstActifOctagri))"
                + Environment.NewLine
                + "    \t\t  )"
                + Environment.NewLine
                + "       )"
                + Environment.NewLine
                + Environment.NewLine
                + "\tSELECT ch.*"
                + Environment.NewLine
                + "    FROM tmp_OctagriActif a"
                + Environment.NewLine
                + "    INNER JOIN arsoe.V_CheptelAsTiers_DernierDet ch"
                + Environment.NewLine
                + "    ON (a.Cheptel = ch.NumeroTiers);"
                + Environment.NewLine
                + Environment.NewLine
                + "END"
            );

            // Same department and production filtering without the enterprise join or flags. It
            // returns every matching herd from V_ELEVEURS_ACTIF that has a row in
            // V_CheptelAsTiers_DernierDet, including herds with no CodeOctave.
            this.EnqueueWithInfo("CREATE PROCEDURE arsoe.sp_getcol_Cheptels_Actifs_Brut"
                + Environment.NewLine
                + "       @Departement varchar(3),"
                + Environment.NewLine
                + "       @Production varchar(3)"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "BEGIN"
                + Environment.NewLine
                + Environment.NewLine
                + "\tWITH"
                + Environment.NewLine
                + "    tmp_ElevagesActifs"
                + Environment.NewLine
                + "    AS ("
                + Environment.NewLine
                + "        SELECT a.Cheptel"
                + Environment.NewLine
                + "        FROM arsoe.V_ELEVEURS_ACTIF a"
                + Environment.NewLine
                + "        WHERE ((a.Cheptel LIKE @Departement) AND (a.Productions LIKE @Production))"
                + Environment.NewLine
                + "       )"
                + Environment.NewLine
                + Environment.NewLine
                + "\tSELECT ch.*"
                + Environment.NewLine
                + "    FROM tmp_ElevagesActifs a"
                + Environment.NewLine
                + "    INNER JOIN arsoe.V_CheptelAsTiers_DernierDet ch"
                + Environment.NewLine
                + "    ON (a.Cheptel = ch.NumeroTiers);"
                + Environment.NewLine
                + Environment.NewLine
                + "END"
            );
        }


        /// <summary>
        /// The local views are queued last, since each one reads a synonym created in
        /// Create_Remotes.
        /// </summary>
        private void Create_Views()
        {
            // Lists its columns explicitly instead of using SELECT *, and exposes CodeOctagri as
            // CodeOctave. sp_getcol_Cheptels_Actifs tests CodeOctave and joins on NumeroTiers and
            // ExternalTableId, so renaming or dropping those columns breaks it.
            this.EnqueueWithInfo("CREATE VIEW arsoe.V_CheptelAsTiers_DernierDet"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "  SELECT TypeTiers,"
                + Environment.NewLine
                + "         NumeroTiers,"
                + Environment.NewLine
                + "         ExternalTableId,"
                + Environment.NewLine
                + "         Denomination,"
                + Environment.NewLine
                + "         DenominationCourte,"
                + Environment.NewLine
                + "         Destinataire1,"
                + Environment.NewLine
                + "         Destinataire2,"
                + Environment.NewLine
                + "         ComplAdresse,"
                + Environment.NewLine
                + "         AdresseVoie,"
                + Environment.NewLine
                + "         DistribSpeciale,"
                + Environment.NewLine
                + "         CPostal,"
                + Environment.NewLine
                + "         Commune,"
                + Environment.NewLine
                + "         Pays,"
                + Environment.NewLine
                + "         Tel1,"
                + Environment.NewLine
                + "         Tel2,"
                + Environment.NewLine
                + "         Fax,"
                + Environment.NewLine
                + "         Mail,"
                + Environment.NewLine
                + "         NumDetenteur,"
                + Environment.NewLine
                + "         CodeOctagri AS CodeOctave,"
                + Environment.NewLine
                + "         Siren,"
                + Environment.NewLine
                + "         Numagrin,"
                + Environment.NewLine
                + "         DtDebActivite,"
                + Environment.NewLine
                + "         DtFinActivite,"
                + Environment.NewLine
                + "         CategorieCheptelBovin,"
                + Environment.NewLine
                + "         Siret,"
                + Environment.NewLine
                + "         Numagrit"
                + Environment.NewLine
                + "  FROM remote.arsoe_V_CheptelAsTiers_DernierDet;"
            );

            // The four dbo views pass their ArsoeIpg counterparts through unchanged. Because they
            // use SELECT *, their column lists are fixed when they are created.
            this.EnqueueWithInfo("CREATE VIEW dbo.V_ADRESSE"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "  SELECT *"
                + Environment.NewLine
                + "  FROM remote.dbo_V_ADRESSE;"
            );

            this.EnqueueWithInfo("CREATE VIEW dbo.V_AGENTS_CL_ACTIFS"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "  SELECT *"
                + Environment.NewLine
                + "  FROM remote.dbo_V_AGENTS_CL_ACTIFS;"
            );


            this.EnqueueWithInfo("CREATE VIEW dbo.V_DETENTEUR"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "  SELECT *"
                + Environment.NewLine
                + "  FROM remote.dbo_V_DETENTEUR;"
            );

            this.EnqueueWithInfo("CREATE VIEW dbo.V_SITES"
                + Environment.NewLine
                + "AS"
                + Environment.NewLine
                + "  SELECT *"
                + Environment.NewLine
                + "  FROM remote.dbo_V_SITES;"
            );
        }
    }
}
