/*
 * Queues the SQL that builds, in the EdeNew database, a read-and-write layer over five tables held
 * in the Elevage database. FillSqlCommands drives the sequence. It first queues synonyms in the
 * remote schema that point at the Elevage tables. Then, for each table, it queues a view in ede or
 * stats that selects everything from its synonym, followed by stored procedures that read or write
 * through that view. Each CREATE statement goes through its own EnqueueWithInfo call, matching the
 * T-SQL rule that CREATE VIEW and CREATE PROCEDURE must open their batch. Queue order matters
 * because every view names a synonym, and every procedure uses a view queued before it.
 */
using GallaTor.Data.SqlServer;
using Lordaren.Core.Data;
using System;

namespace Lordaren.Ede.Data.Migrations;

/// <summary>
/// Only queues statements. Nothing here runs SQL itself, and neither the stats nor the ede schema
/// is created in this class, so both must already exist in EdeNew for the views to be created.
/// </summary>
internal class Migrate0028To0029 : BaseSqlServerDapperUpdater
{
    /// <summary>
    /// Binds the updater to EdeNew and records a dependency on Elevage, the database that every
    /// synonym queued in Create_Remotes points into.
    /// </summary>
    public Migrate0028To0029(IServiceProvider serviceProvider)
        : base(LordarenDatabases.EdeNew, serviceProvider)
    {
        // The value 10 is passed as given. Elevage is declared here because all data reached by
        // the views below lives there.
        AddNeighborDbRequirement(LordarenDatabases.Elevage, 10);
    }

    /// <summary>
    /// The order of these calls is the order of the queue. Synonyms must come before any view that
    /// selects from them, and each Create_ method queues its view before the procedures that use
    /// it.
    /// </summary>
    protected override void FillSqlCommands()
    {
        // Runs first, since all five views read from remote.* synonyms and would fail to create if
        // the synonyms were missing.
        Create_Remotes();
        Create_N98_TRANCHES_ACTIVES();
        // Queued between the N98 view and the GDS objects, with the two arguments passed straight
        // to the base class. None of the SQL in this class refers to a gds schema on the EdeNew
        // side; the GDS view itself is created in ede.
        EnqueueCreateSchema("gds", "dbo");
        Create_GDS_CHEPTEL_ASDA();
        Create_CL_ZONES();
        Create_CL_AGTS_ZONES();
        Create_CL_BILAN_ACTIVITE();
    }

    /// <summary>
    /// Creates one synonym per Elevage table used by this migration, all in the remote schema of
    /// EdeNew.
    /// </summary>
    private void Create_Remotes()
    {
        // Resolves the physical name of the Elevage database at run time, so the synonyms follow
        // whatever name DBStore reports for the current installation.
        var remoteDb = DBStore.DatabaseName(LordarenDatabases.Elevage);

        // The views below select from names such as remote.ref_N98_TRANCHES_ACTIVES and
        // remote.cl_CL_ZONES. These match the schema and table given in each call joined by an
        // underscore, so changing an argument here means changing the matching view's FROM clause
        // too.
        EnqueueCreateSynonym("remote", remoteDb, "ref", "N98_TRANCHES_ACTIVES");
        EnqueueCreateSynonym("remote", remoteDb, "gds", "GDS_CHEPTEL_ASDA");
        EnqueueCreateSynonym("remote", remoteDb, "cl", "CL_ZONES");
        EnqueueCreateSynonym("remote", remoteDb, "cl", "CL_AGTS_ZONES");
        EnqueueCreateSynonym("remote", remoteDb, "cl", "CL_BILAN_ACTIVITE");
    }

    /// <summary>
    /// Exposes the remote reference table as a read-only view in stats. No procedures are created
    /// for it.
    /// </summary>
    private void Create_N98_TRANCHES_ACTIVES()
    {
        #region CREATE VIEW stats.N98_TRANCHES_ACTIVES
        // SELECT * in a view is expanded to the column list when the view is created, so columns
        // added to the remote table later won't appear until the view is refreshed or recreated.
        EnqueueWithInfo
        (
            "CREATE VIEW stats.N98_TRANCHES_ACTIVES" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "  SELECT *" + Environment.NewLine +
            "  FROM remote.ref_N98_TRANCHES_ACTIVES;"
        );
        #endregion
    }

    /// <summary>
    /// Builds the GDS_CHEPTEL_ASDA view plus its write procedure and six read procedures. The view
    /// is queued first because every procedure here reads or writes through it.
    /// </summary>
    private void Create_GDS_CHEPTEL_ASDA()
    {
        #region CREATE VIEW ede.GDS_CHEPTEL_ASDA
        // All later procedures, including INSERT, UPDATE and DELETE in Action_GDS_CHEPTEL_ASDA,
        // work through this view. This means they change the Elevage table it reads from.
        EnqueueWithInfo
        (
            "CREATE VIEW ede.GDS_CHEPTEL_ASDA" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "  SELECT *" + Environment.NewLine +
            "  FROM remote.gds_GDS_CHEPTEL_ASDA;"
        );
        #endregion

        #region CREATE PROCEDURE ede.Action_GDS_CHEPTEL_ASDA
        // One entry point for insert, update and delete, chosen by @MODE: 'I', 'U' or 'D'. The
        // three IF blocks are independent; any other value, or NULL, matches none of them and the
        // call does nothing. On 'I', @IdGdsCheptelAsda is ignored on input and set from
        // SCOPE_IDENTITY() so the caller gets the new key back. On 'U' and 'D' it must carry the
        // key of an existing row. An unknown key affects zero rows without raising an error.
        // Overlap checks are not made here; sp_getchevauchement_GDS_CHEPTEL_ASDA is separate.
        EnqueueWithInfo
        (
            "CREATE PROCEDURE ede.Action_GDS_CHEPTEL_ASDA" + Environment.NewLine +
            "       @MODE char(1)," + Environment.NewLine +
            "       @IdGdsCheptelAsda int OUTPUT," + Environment.NewLine +
            "       @Cheptel char(8)," + Environment.NewLine +
            "       @DtDebut date," + Environment.NewLine +
            "       @DtFin date," + Environment.NewLine +
            "       @TypeAsda varchar(3)" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "BEGIN" + Environment.NewLine +
            "     IF (@MODE='I')" + Environment.NewLine +
            "            BEGIN" + Environment.NewLine +
            "            INSERT INTO ede.GDS_CHEPTEL_ASDA" + Environment.NewLine +
            "                   (Cheptel," + Environment.NewLine +
            "                    DtDebut," + Environment.NewLine +
            "                    DtFin," + Environment.NewLine +
            "                    TypeAsda)" + Environment.NewLine +
            "            VALUES" + Environment.NewLine +
            "                   (@Cheptel," + Environment.NewLine +
            "                    @DtDebut," + Environment.NewLine +
            "                    @DtFin," + Environment.NewLine +
            "                    @TypeAsda);" + Environment.NewLine +
            "            SET @IdGdsCheptelAsda = SCOPE_IDENTITY();" + Environment.NewLine +
            "            END" + Environment.NewLine +
            Environment.NewLine +
            "     IF (@MODE='U')" + Environment.NewLine +
            "            UPDATE ede.GDS_CHEPTEL_ASDA" + Environment.NewLine +
            "            SET Cheptel=@Cheptel," + Environment.NewLine +
            "                DtDebut=@DtDebut," + Environment.NewLine +
            "                DtFin=@DtFin," + Environment.NewLine +
            "                TypeAsda=@TypeAsda" + Environment.NewLine +
            "            WHERE IdGdsCheptelAsda=@IdGdsCheptelAsda;" + Environment.NewLine +
            Environment.NewLine +
            "     IF (@MODE='D')" + Environment.NewLine +
            "            DELETE FROM ede.GDS_CHEPTEL_ASDA" + Environment.NewLine +
            "            WHERE IdGdsCheptelAsda=@IdGdsCheptelAsda;" + Environment.NewLine +
            "END"
        );
        #endregion

        #region CREATE PROCEDURE ede.sp_get_GDS_CHEPTEL_ASDA_CheptelDtRech
        // Returns the period active for one cheptel on a given day. A row matches when DtDebut <=
        // @DtRech and DtFin is NULL or later than @DtRech, so DtFin itself is excluded. For
        // example, a row running from day 1 to day 10 matches searches on days 1 through 9, but
        // not on day 10. Several rows come back if stored periods overlap.
        EnqueueWithInfo
        (
            "CREATE PROCEDURE ede.sp_get_GDS_CHEPTEL_ASDA_CheptelDtRech" + Environment.NewLine +
            "       @Cheptel char(8)," + Environment.NewLine +
            "       @DtRech date" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "BEGIN" + Environment.NewLine +
            Environment.NewLine +
            "     SELECT * FROM ede.GDS_CHEPTEL_ASDA" + Environment.NewLine +
            "     WHERE ((Cheptel=@Cheptel) AND" + Environment.NewLine +
            "            ((DtDebut<=@DtRech) AND ((DtFin IS NULL) OR (DtFin>@DtRech)))" + Environment.NewLine +
            "           );" + Environment.NewLine +
            Environment.NewLine +
            "END"
        );
        #endregion

        #region CREATE PROCEDURE ede.sp_get_GDS_CHEPTEL_ASDA_Id
        // Fetches one row by key, or an empty result set when the key doesn't exist.
        EnqueueWithInfo
        (
            "CREATE PROCEDURE ede.sp_get_GDS_CHEPTEL_ASDA_Id" + Environment.NewLine +
            "       @IdGdsCheptelAsda int" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "BEGIN" + Environment.NewLine +
            Environment.NewLine +
            "     SELECT * FROM ede.GDS_CHEPTEL_ASDA" + Environment.NewLine +
            "     WHERE IdGdsCheptelAsda=@IdGdsCheptelAsda;" + Environment.NewLine +
            Environment.NewLine +
            "END"
        );
        #endregion

        #region CREATE PROCEDURE ede.sp_getchevauchement_GDS_CHEPTEL_ASDA
        // Returns a single unnamed count of other periods for the same cheptel that would overlap
        // the period @DtDebut to @DtFin. NULL @IdGdsCheptelAsda becomes -1, because comparing with
        // NULL using <> is never true and would exclude every row. With -1, a new row is checked
        // against all rows. For an open-ended new period, it counts rows that start on or after
        // @DtDebut, end on or after it, or are open. Otherwise it counts rows starting on or
        // before @DtFin that end on or after @DtDebut or have no end. Ends are inclusive: an
        // existing period from day 1 to 10 against a new one from day 10 to 20 gives 1 <= 20 and
        // 10 >= 10, so it counts.
        EnqueueWithInfo
        (
            "CREATE PROCEDURE ede.sp_getchevauchement_GDS_CHEPTEL_ASDA" + Environment.NewLine +
            "       @IdGdsCheptelAsda int," + Environment.NewLine +
            "       @DtDebut date," + Environment.NewLine +
            "       @DtFin date," + Environment.NewLine +
            "       @Cheptel char(8)" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "BEGIN" + Environment.NewLine +
            Environment.NewLine +
            Environment.NewLine +
            "     IF (@IdGdsCheptelAsda IS NULL) SET @IdGdsCheptelAsda=-1;" + Environment.NewLine +
            Environment.NewLine +
            "     IF (@DtFin IS NULL)" + Environment.NewLine +
            "          BEGIN" + Environment.NewLine +
            "               SELECT count(*)" + Environment.NewLine +
            "               FROM ede.GDS_CHEPTEL_ASDA" + Environment.NewLine +
            "               WHERE ((IdGdsCheptelAsda<>@IdGdsCheptelAsda) AND (Cheptel=@Cheptel) AND (DtDebut>=@DtDebut))" + Environment.NewLine +
            "                  OR ((IdGdsCheptelAsda<>@IdGdsCheptelAsda) AND (Cheptel=@Cheptel) AND (DtFin>=@DtDebut))" + Environment.NewLine +
            "                  OR ((IdGdsCheptelAsda<>@IdGdsCheptelAsda) AND (Cheptel=@Cheptel) AND (DtFin IS NULL))" + Environment.NewLine +
            "          END" + Environment.NewLine +
            "     ELSE" + Environment.NewLine +
            "          BEGIN" + Environment.NewLine +
            "               SELECT count(*)" + Environment.NewLine +
            "               FROM ede.GDS_CHEPTEL_ASDA" + Environment.NewLine +
            "               WHERE ((IdGdsCheptelAsda<>@IdGdsCheptelAsda) AND (Cheptel=@Cheptel) AND (DtDebut<=@DtFin) AND (DtFin>=@DtDebut))" + Environment.NewLine +
            "                  OR ((IdGdsCheptelAsda<>@IdGdsCheptelAsda) AND (Cheptel=@Cheptel) AND (DtDebut<=@DtFin) AND (DtFin IS NULL))" + Environment.NewLine +
            "          END" + Environment.NewLine +
            Environment.NewLine +
            "END"
        );
        #endregion

        #region CREATE PROCEDURE ede.sp_getcol_GDS_CHEPTEL_ASDA
        // @OnlyActif = 1 returns only open-ended rows, those with DtFin NULL. Both 0 and NULL fall
        // to the ELSE branch, because NULL = 1 is not true, and return every row. Both branches
        // sort by Cheptel.
        EnqueueWithInfo
        (
            "CREATE PROCEDURE ede.sp_getcol_GDS_CHEPTEL_ASDA" + Environment.NewLine +
            "       @OnlyActif bit" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "BEGIN" + Environment.NewLine +
            Environment.NewLine +
            "     IF (@OnlyActif=1)" + Environment.NewLine +
            "        BEGIN" + Environment.NewLine +
            "              SELECT * FROM ede.GDS_CHEPTEL_ASDA" + Environment.NewLine +
            "              WHERE DtFin IS NULL" + Environment.NewLine +
            "              ORDER BY Cheptel ASC;" + Environment.NewLine +
            "        END" + Environment.NewLine +
            "     ELSE" + Environment.NewLine +
            "        BEGIN" + Environment.NewLine +
            "              SELECT * FROM ede.GDS_CHEPTEL_ASDA" + Environment.NewLine +
            "              ORDER BY Cheptel ASC;" + Environment.NewLine +
            "        END" + Environment.NewLine +
            Environment.NewLine +
            "END"
        );
        #endregion

        #region CREATE PROCEDURE ede.sp_getcol_GDS_CHEPTEL_ASDA_Cheptel
        // Lists every period for one cheptel, open or closed, in no guaranteed order because there
        // is no ORDER BY.
        EnqueueWithInfo
        (
            "CREATE PROCEDURE ede.sp_getcol_GDS_CHEPTEL_ASDA_Cheptel" + Environment.NewLine +
            "       @Cheptel char(8)" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "BEGIN" + Environment.NewLine +
            Environment.NewLine +
            "     SELECT * FROM ede.GDS_CHEPTEL_ASDA" + Environment.NewLine +
            "     WHERE Cheptel=@Cheptel;" + Environment.NewLine +
            Environment.NewLine +
            "END"
        );
        #endregion

        #region CREATE PROCEDURE ede.sp_getcol_GDS_CHEPTEL_ASDA_TypeAsdaDtRech
        // Same date window as sp_get_GDS_CHEPTEL_ASDA_CheptelDtRech, with DtFin excluded, but
        // filtered on TypeAsda through LIKE. This means % and _ in @TypeAsda act as wildcards, and
        // a value without them behaves as an exact match. The parameter is varchar(5), while
        // Action_GDS_CHEPTEL_ASDA accepts varchar(3).
        EnqueueWithInfo
        (
            "CREATE PROCEDURE ede.sp_getcol_GDS_CHEPTEL_ASDA_TypeAsdaDtRech" + Environment.NewLine +
            "       @TypeAsda varchar(5)," + Environment.NewLine +
            "       @DtRech date" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "BEGIN" + Environment.NewLine +
            Environment.NewLine +
            "     SELECT * FROM ede.GDS_CHEPTEL_ASDA" + Environment.NewLine +
            "     WHERE ((TypeAsda like @TypeAsda) AND" + Environment.NewLine +
            "            ((DtDebut<=@DtRech) AND ((DtFin IS NULL) OR (DtFin>@DtRech)))" + Environment.NewLine +
            "           );" + Environment.NewLine +
            Environment.NewLine +
            "END"
        );
        #endregion
    }

    /// <summary>
    /// Builds the CL_ZONES view, its write procedure and two read procedures. A procedure that
    /// counts a zone's uses is created later in Create_CL_AGTS_ZONES, because it needs that view.
    /// </summary>
    private void Create_CL_ZONES()
    {
        #region CREATE VIEW ede.CL_ZONES
        EnqueueWithInfo
        (
            "CREATE VIEW ede.CL_ZONES" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "  SELECT *" + Environment.NewLine +
            "  FROM remote.cl_CL_ZONES;"
        );
        #endregion

        #region CREATE PROCEDURE ede.Action_CL_ZONES
        // Same @MODE pattern as Action_GDS_CHEPTEL_ASDA: 'I' inserts and returns the new key in
        // @IdZoneCL, 'U' renames, and 'D' deletes by @IdZoneCL, while any other mode does nothing.
        // Delete doesn't check ede.CL_AGTS_ZONES; sp_getused_CL_ZONES gives the count a caller can
        // test beforehand.
        EnqueueWithInfo
        (
            "CREATE PROCEDURE ede.Action_CL_ZONES" + Environment.NewLine +
            "       @MODE char(1)," + Environment.NewLine +
            "       @IdZoneCL int OUTPUT," + Environment.NewLine +
            "       @Libelle varchar(50)" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "BEGIN" + Environment.NewLine +
            "     IF (@MODE='I')" + Environment.NewLine +
            "            BEGIN" + Environment.NewLine +
            "            INSERT INTO ede.CL_ZONES" + Environment.NewLine +
            "                   (Libelle)" + Environment.NewLine +
            "            VALUES" + Environment.NewLine +
            "                   (@Libelle);" + Environment.NewLine +
            "            SET @IdZoneCL = SCOPE_IDENTITY();" + Environment.NewLine +
            "            END" + Environment.NewLine +
            Environment.NewLine +
            "     IF (@MODE='U')" + Environment.NewLine +
            "            UPDATE ede.CL_ZONES" + Environment.NewLine +
            "            SET Libelle=@Libelle" + Environment.NewLine +
            "            WHERE IdZoneCL=@IdZoneCL;" + Environment.NewLine +
            Environment.NewLine +
            "     IF (@MODE='D')" + Environment.NewLine +
            "            DELETE FROM ede.CL_ZONES" + Environment.NewLine +
            "            WHERE IdZoneCL=@IdZoneCL;" + Environment.NewLine +
            Environment.NewLine +
            "END"
        );
        #endregion

        #region CREATE PROCEDURE ede.sp_get_CL_ZONES
        // Returns the zone with the given key, or an empty result set.
        EnqueueWithInfo
        (
            "CREATE PROCEDURE ede.sp_get_CL_ZONES" + Environment.NewLine +
            "       @IdZoneCL int" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "BEGIN" + Environment.NewLine +
            "  SELECT *" + Environment.NewLine +
            "  FROM ede.CL_ZONES" + Environment.NewLine +
            "  WHERE IdZoneCL=@IdZoneCL" + Environment.NewLine +
            "END"
        );
        #endregion

        #region CREATE PROCEDURE ede.sp_getcol_CL_ZONES_All
        // Lists all zones, sorted alphabetically by Libelle.
        EnqueueWithInfo
        (
            "CREATE PROCEDURE ede.sp_getcol_CL_ZONES_All" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "BEGIN" + Environment.NewLine +
            "  SELECT *" + Environment.NewLine +
            "  FROM ede.CL_ZONES" + Environment.NewLine +
            "  ORDER BY Libelle ASC;" + Environment.NewLine +
            "END"
        );
        #endregion
    }

    /// <summary>
    /// Builds the CL_AGTS_ZONES view with its procedures, and also sp_getused_CL_ZONES, which reads
    /// this view and so must be queued after it.
    /// </summary>
    private void Create_CL_AGTS_ZONES()
    {
        #region CREATE VIEW ede.CL_AGTS_ZONES
        // Read and write path for agent-to-zone links. CdZone in this view is compared with
        // IdZoneCL of ede.CL_ZONES by sp_getused_CL_ZONES.
        EnqueueWithInfo
        (
            "CREATE VIEW ede.CL_AGTS_ZONES" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "  SELECT *" + Environment.NewLine +
            "  FROM remote.cl_CL_AGTS_ZONES;"
        );
        #endregion

        #region CREATE PROCEDURE ede.Action_CL_AGTS_ZONES
        // NumAgent is the key here and there is no OUTPUT parameter. 'I' inserts the pair, 'U'
        // moves every row with that NumAgent to @CdZone, and 'D' removes every row with that
        // NumAgent. An unknown agent on 'U' or 'D' affects no rows, and any other mode does
        // nothing.
        EnqueueWithInfo
        (
            "CREATE PROCEDURE ede.Action_CL_AGTS_ZONES" + Environment.NewLine +
            "       @MODE char(1)," + Environment.NewLine +
            "       @NumAgent varchar(3)," + Environment.NewLine +
            "       @CdZone int" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "BEGIN" + Environment.NewLine +
            "     IF (@MODE='I')" + Environment.NewLine +
            "            INSERT INTO ede.CL_AGTS_ZONES" + Environment.NewLine +
            "                   (NumAgent," + Environment.NewLine +
            "                    CdZone)" + Environment.NewLine +
            "            VALUES" + Environment.NewLine +
            "                   (@NumAgent," + Environment.NewLine +
            "                    @CdZone);" + Environment.NewLine +
            Environment.NewLine +
            "     IF (@MODE='U')" + Environment.NewLine +
            "            UPDATE ede.CL_AGTS_ZONES" + Environment.NewLine +
            "            SET CdZone=@CdZone" + Environment.NewLine +
            "            WHERE NumAgent=@NumAgent;" + Environment.NewLine +
            Environment.NewLine +
            "     IF (@MODE='D')" + Environment.NewLine +
            "            DELETE FROM ede.CL_AGTS_ZONES" + Environment.NewLine +
            "            WHERE NumAgent=@NumAgent;" + Environment.NewLine +
            Environment.NewLine +
            "END"
        );
        #endregion

        #region CREATE PROCEDURE ede.sp_get_CL_AGTS_ZONES
        // Returns the rows for one agent, normally one, as Action_CL_AGTS_ZONES updates and
        // deletes by NumAgent alone.
        EnqueueWithInfo
        (
            "CREATE PROCEDURE ede.sp_get_CL_AGTS_ZONES" + Environment.NewLine +
            "       @NumAgent varchar(3)" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "BEGIN" + Environment.NewLine +
            "  SELECT *" + Environment.NewLine +
            "  FROM ede.CL_AGTS_ZONES" + Environment.NewLine +
            "  WHERE NumAgent=@NumAgent" + Environment.NewLine +
            "END"
        );
        #endregion

        #region CREATE PROCEDURE ede.sp_getcol_CL_AGTS_ZONES_All
        // Lists every agent-zone link, sorted by NumAgent. Since NumAgent is varchar, sorting is
        // by text, so '10' comes before '9'.
        EnqueueWithInfo
        (
            "CREATE PROCEDURE ede.sp_getcol_CL_AGTS_ZONES_All" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "BEGIN" + Environment.NewLine +
            "  SELECT *" + Environment.NewLine +
            "  FROM ede.CL_AGTS_ZONES" + Environment.NewLine +
            "  ORDER BY NumAgent ASC" + Environment.NewLine +
            "END"
        );
        #endregion

        #region CREATE PROCEDURE ede.sp_getcol_CL_AGTS_ZONES_Zone
        // Lists the agents linked to one zone, sorted by NumAgent as text.
        EnqueueWithInfo
        (
            "CREATE PROCEDURE ede.sp_getcol_CL_AGTS_ZONES_Zone" + Environment.NewLine +
            "       @CdZone int" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "BEGIN" + Environment.NewLine +
            "  SELECT *" + Environment.NewLine +
            "  FROM ede.CL_AGTS_ZONES" + Environment.NewLine +
            "  WHERE CdZone=@CdZone" + Environment.NewLine +
            "  ORDER BY NumAgent ASC" + Environment.NewLine +
            "END"
        );
        #endregion

        #region CREATE PROCEDURE ede.sp_getused_CL_ZONES
        // Returns one row with one column, NbUsed, holding how many agent links point at
        // @IdZoneCL. COUNT(*) yields 0 rather than NULL when none do, so callers can test NbUsed =
        // 0 directly before deleting a zone.
        EnqueueWithInfo
        (
            "CREATE PROCEDURE ede.sp_getused_CL_ZONES" + Environment.NewLine +
            "       @IdZoneCL int" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "BEGIN" + Environment.NewLine +
            Environment.NewLine +
            "  DECLARE @Nb AS int;" + Environment.NewLine +
            Environment.NewLine +
            "  SET @Nb=(SELECT COUNT(*)" + Environment.NewLine +
            "           FROM ede.CL_AGTS_ZONES" + Environment.NewLine +
            "           WHERE CdZone=@IdZoneCL);" + Environment.NewLine +
            Environment.NewLine +
            "  SELECT @Nb AS NbUsed;" + Environment.NewLine +
            Environment.NewLine +
            "END"
        );
        #endregion
    }

    /// <summary>
    /// Builds the stats view over the remote activity summary table, five read procedures, and the
    /// Reload procedure that rebuilds the table's contents.
    /// </summary>
    private void Create_CL_BILAN_ACTIVITE()
    {
        #region CREATE VIEW stats.CL_BILAN_ACTIVITE
        // Read by all procedures below and also written by Reload_CL_BILAN_ACTIVITE, so a reload
        // changes the Elevage table behind this view.
        EnqueueWithInfo
        (
            "CREATE VIEW stats.CL_BILAN_ACTIVITE" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "  SELECT *" + Environment.NewLine +
            "  FROM remote.cl_CL_BILAN_ACTIVITE;"
        );
        #endregion

        #region CREATE PROCEDURE stats.sp_get_CL_BILAN_ACTIVITE
        // Looks up one summary row by its three grouping values. Reload groups by these together
        // with Annee and Mois, so one row is expected per match.
        EnqueueWithInfo
        (
            "CREATE PROCEDURE stats.sp_get_CL_BILAN_ACTIVITE" + Environment.NewLine +
            "       @Controleur varchar(5)," + Environment.NewLine +
            "       @AnneeMois varchar(7)," + Environment.NewLine +
            "       @TypeActivite varchar(4)" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "BEGIN" + Environment.NewLine +
            Environment.NewLine +
            "  SELECT *" + Environment.NewLine +
            "  FROM stats.CL_BILAN_ACTIVITE" + Environment.NewLine +
            "  WHERE ((Controleur=@Controleur)" + Environment.NewLine +
            "     AND (AnneeMois=@AnneeMois)" + Environment.NewLine +
            "     AND (TypeActivite=@TypeActivite));" + Environment.NewLine +
            Environment.NewLine +
            "END"
        );
        #endregion

        #region CREATE PROCEDURE stats.sp_getcol_CL_BILAN_ACTIVITE_Annee
        // Filters on the smallint Annee column rather than the varchar AnneeMois, and sorts by
        // controller then month.
        EnqueueWithInfo
        (
            "CREATE PROCEDURE stats.sp_getcol_CL_BILAN_ACTIVITE_Annee" + Environment.NewLine +
            "       @Annee smallint" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "BEGIN" + Environment.NewLine +
            Environment.NewLine +
            "  SELECT *" + Environment.NewLine +
            "  FROM stats.CL_BILAN_ACTIVITE" + Environment.NewLine +
            "  WHERE Annee=@Annee" + Environment.NewLine +
            "  ORDER BY Controleur ASC, AnneeMois ASC;" + Environment.NewLine +
            Environment.NewLine +
            "END"
        );
        #endregion

        #region CREATE PROCEDURE stats.sp_getcol_CL_BILAN_ACTIVITE_AnneeMois
        // All controllers' rows for one month, sorted by controller; types within a controller
        // come back in no set order.
        EnqueueWithInfo
        (
            "CREATE PROCEDURE stats.sp_getcol_CL_BILAN_ACTIVITE_AnneeMois" + Environment.NewLine +
            "       @AnneeMois varchar(7)" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "BEGIN" + Environment.NewLine +
            Environment.NewLine +
            "  SELECT *" + Environment.NewLine +
            "  FROM stats.CL_BILAN_ACTIVITE" + Environment.NewLine +
            "  WHERE AnneeMois=@AnneeMois" + Environment.NewLine +
            "  ORDER BY Controleur ASC;" + Environment.NewLine +
            Environment.NewLine +
            "END"
        );
        #endregion

        #region CREATE PROCEDURE stats.sp_getcol_CL_BILAN_ACTIVITE_Controleur
        // One controller's rows over all periods, sorted by AnneeMois as text. That ordering is
        // chronological only if every AnneeMois value shares the same fixed-width layout.
        EnqueueWithInfo
        (
            "CREATE PROCEDURE stats.sp_getcol_CL_BILAN_ACTIVITE_Controleur" + Environment.NewLine +
            "       @Controleur varchar(5)" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "BEGIN" + Environment.NewLine +
            Environment.NewLine +
            "  SELECT *" + Environment.NewLine +
            "  FROM stats.CL_BILAN_ACTIVITE" + Environment.NewLine +
            "  WHERE Controleur=@Controleur" + Environment.NewLine +
            "  ORDER BY AnneeMois ASC;" + Environment.NewLine +
            Environment.NewLine +
            "END"
        );
        #endregion

        #region CREATE PROCEDURE stats.sp_getcol_CL_BILAN_ACTIVITE_ControleurAnnee
        // One controller's rows for one year, sorted by month and then by activity type.
        EnqueueWithInfo
        (
            "CREATE PROCEDURE stats.sp_getcol_CL_BILAN_ACTIVITE_ControleurAnnee" + Environment.NewLine +
            "       @Controleur varchar(5)," + Environment.NewLine +
            "       @Annee smallint" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "BEGIN" + Environment.NewLine +
            Environment.NewLine +
            "  SELECT *" + Environment.NewLine +
            "  FROM stats.CL_BILAN_ACTIVITE" + Environment.NewLine +
            "  WHERE ((Controleur=@Controleur)" + Environment.NewLine +
            "     AND (Annee=@Annee))" + Environment.NewLine +
            "  ORDER BY AnneeMois ASC, TypeActivite ASC;" + Environment.NewLine +
            Environment.NewLine +
            "END"
        );
        #endregion

        #region CREATE PROCEDURE stats.sp_getcol_CL_BILAN_ACTIVITE_ControleurAnneeMois
        // One controller's rows for one month, one per activity type, sorted by type.
        EnqueueWithInfo
        (
            "CREATE PROCEDURE stats.sp_getcol_CL_BILAN_ACTIVITE_ControleurAnneeMois" + Environment.NewLine +
            "       @Controleur varchar(5)," + Environment.NewLine +
            "       @AnneeMois varchar(7)" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "BEGIN" + Environment.NewLine +
            Environment.NewLine +
            "  SELECT *" + Environment.NewLine +
            "  FROM stats.CL_BILAN_ACTIVITE" + Environment.NewLine +
            "  WHERE ((Controleur=@Controleur)" + Environment.NewLine +
            "     AND (AnneeMois=@AnneeMois))" + Environment.NewLine +
            "  ORDER BY TypeActivite ASC;" + Environment.NewLine +
            Environment.NewLine +
            "END"
        );
        #endregion

        #region CREATE PROCEDURE stats.Reload_CL_BILAN_ACTIVITE
        // Empties the summary, then refills it from arsoe.CL_ACTIVITE, an object this class
        // doesn't create, so it must exist before the procedure is run. The INSERT has no column
        // list, so the SELECT order must match the view's column order. Each SQL line comment must
        // end with its Environment.NewLine, or it would swallow the statement after it. No
        // transaction wraps the two statements, so a failing INSERT leaves the table empty.
        // Example: three activities for one controller, month and type of 30, 45 and 15 minutes
        // give TotalMinutes 90 and NbActivites 3, with every row's DMAJ from GETDATE().
        EnqueueWithInfo
        (
            "CREATE PROCEDURE stats.Reload_CL_BILAN_ACTIVITE" + Environment.NewLine +
            "AS" + Environment.NewLine +
            "BEGIN" + Environment.NewLine +
            Environment.NewLine +
            "  -- Vidage de la table stats.CL_BILAN_ACTIVITE" + Environment.NewLine +
            "  DELETE FROM stats.CL_BILAN_ACTIVITE;" + Environment.NewLine +
            Environment.NewLine +
            "  -- Insertion des données à partir de arsoe.CL_ACTIVITE" + Environment.NewLine +
            "  INSERT INTO stats.CL_BILAN_ACTIVITE" + Environment.NewLine +
            "  SELECT Controleur," + Environment.NewLine +
            "         AnneeMois," + Environment.NewLine +
            "         [Type] AS TypeActivite," + Environment.NewLine +
            "         SUM(NbMinutes) AS TotalMinutes," + Environment.NewLine +
            "         COUNT(*) AS NbActivites," + Environment.NewLine +
            "         Annee," + Environment.NewLine +
            "         Mois," + Environment.NewLine +
            "         GETDATE() AS DMAJ" + Environment.NewLine +
            "  FROM arsoe.CL_ACTIVITE" + Environment.NewLine +
            "  GROUP BY Controleur, AnneeMois,[Type],Annee,Mois;" + Environment.NewLine +
            Environment.NewLine +
            "END"
        );
        #endregion
    }
}
