/*
 * Builds the upgrade script for the EdeNew database by queueing SQL batches instead of running
 * them directly. FillSqlCommands fixes the order. First come synonyms under the remote schema that
 * point at objects in the Elevage database. Then the stats schema is created, and then one method
 * per table creates a pass-through view over the matching remote.ipg_ object plus the procedures
 * that read or write it. The ede and stats views hold no data of their own, and the Action_
 * procedures write through them to the objects the synonyms name. The constructor ties the script
 * to one Elevage version.
 */
using System;
using GallaTor.Core.Extensions;
using GallaTor.Data.SqlServer;
using Lordaren.Core.Data;

namespace Lordaren.Ede.Data.Migrations
{

    /// <summary>
    /// Keeps no state of its own. Everything it produces goes to the inherited
    /// AddNeighborDbRequirement and Enqueue calls, so the queued script depends only on the strings
    /// written in this class and the resolved Elevage database name.
    /// </summary>
    internal class Migrate0027To0028 : BaseSqlServerDapperUpdater
    {
        /// <summary>
        /// The first base argument picks EdeNew as the database the queued batches run against. The
        /// service provider is passed through unchanged.
        /// </summary>
        public Migrate0027To0028(IServiceProvider serviceProvider) : base(
            LordarenDatabases.EdeNew,
            serviceProvider)
        {
            // Requires the Elevage database to be at version 9. The synonyms built in
            // Create_Remotes resolve their targets in that database, so the tables and views they
            // name must exist at that version.
            AddNeighborDbRequirement(LordarenDatabases.Elevage, version: 9);
        }

        /// <summary>
        /// Order matters. Every view below selects from a remote.ipg_ object, so the synonyms are
        /// queued first. The stats schema must exist before any stats view or procedure is queued.
        /// Inside each Create_ method the view is queued before the procedures that use it.
        /// </summary>
        protected override void FillSqlCommands()
        {
            Create_Remotes();
            // Only the stats schema is created here. Objects placed under ede and ref rely on
            // those schemas already being present in EdeNew.
            EnqueueCreateSchema("stats");

            Create_EFF_PAR_CATEGORIE();
            Create_EFF_PAR_CATEGORIE_DETAIL();

            Create_EDI_HISTO();
            Create_EDI_HISTO_SUIVI();
            // Adds no procedures. It only gives a fixed column list over the same remote view that
            // Create_Views later exposes again as stats.V_ANO_CHEP_OCTAGRI with SELECT *.
            Create_ANO_CHEP_OCTAGRI();
            Create_CALCUL_UBE();

            Create_CFG_ADHESION();
            Create_CHEP_COMPLEMENTS();

            Create_Views();
        }

        /// <summary>
        /// Gets the physical name of the Elevage database from DBStore at run time, so the synonyms
        /// follow the name that database has in the current environment rather than a fixed string.
        /// </summary>
        private void Create_Remotes()
        {
            // Pas de création de base de données lordaren.ede (il y en avait une sur prod, mais seulement pour bidouiller à la main en prod)

            string dbEdition = DBStore.DatabaseName(LordarenDatabases.Elevage);

            // Each call passes the schema remote, the Elevage database, its ipg schema and an
            // object name. The views in this class read from remote.ipg_<name>, e.g.
            // remote.ipg_EFF_PAR_CATEGORIE for EFF_PAR_CATEGORIE, so renaming an entry here means
            // renaming the matching FROM clause too.
            EnqueueCreateSynonym("remote", dbEdition, "ipg", "EFF_PAR_CATEGORIE");
            EnqueueCreateSynonym("remote", dbEdition, "ipg", "EFF_PAR_CATEGORIE_DETAIL");
            EnqueueCreateSynonym("remote", dbEdition, "ipg", "EDI_HISTO");
            EnqueueCreateSynonym("remote", dbEdition, "ipg", "EDI_HISTO_SUIVI");
            EnqueueCreateSynonym("remote", dbEdition, "ipg", "CALCUL_UBE");
            EnqueueCreateSynonym("remote", dbEdition, "ipg", "CFG_ADHESION");
            EnqueueCreateSynonym("remote", dbEdition, "ipg", "CHEP_COMPLEMENTS");

            // NB : no synonyms for tables referenced by views as views will be dispatched differently
            EnqueueCreateSynonym("remote", dbEdition, "ipg", "V_EDI_HISTO");
            // These two synonyms target views rather than tables. stats.ANO_CHEP_OCTAGRI and
            // stats.V_ANO_CHEP_OCTAGRI both read remote.ipg_V_ANO_CHEP_OCTAGRI, and
            // ede.V_EDI_HISTO reads remote.ipg_V_EDI_HISTO. No Action_ procedure in this class
            // writes through them.
            EnqueueCreateSynonym("remote", dbEdition, "ipg", "V_ANO_CHEP_OCTAGRI");

        }

        /// <summary>
        /// Exposes the two remote views under local names and adds lookups over them.
        /// sp_get_V_EDI_HISTO filters on IdEditHisto and Rang together, so the remote view must
        /// carry both columns. Its other procedures repeat the ExtLink, Tiers and TiersOrganisme
        /// filters used on EDI_HISTO.
        /// </summary>
        private void Create_Views()
        {
            // Every batch is an interpolated raw string with no holes, so a single { written into
            // the SQL would start an interpolation and stop compilation. Each CREATE VIEW or
            // CREATE PROCEDURE gets its own call because T-SQL does not allow these statements to
            // share a batch with others.
            EnqueueWithInfo(
                $"""
                CREATE VIEW ede.V_EDI_HISTO
                AS
                  SELECT *
                  FROM remote.ipg_V_EDI_HISTO;
                """);

            // Returns the rows that match both IdEditHisto and Rang. When nothing matches, the
            // result set is empty; no error is raised.
            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE ede.sp_get_V_EDI_HISTO
                       @IdEditHisto int,
                       @Rang tinyint
                AS
                BEGIN
                     SELECT *
                     FROM ede.V_EDI_HISTO
                     WHERE ((IdEditHisto=@IdEditHisto) AND (Rang=@Rang))
                END
                """);

            // Returns every row for an external link. ExtLinkType separates links that share the
            // same ExtLinkID, so both values must be passed.
            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE ede.sp_getcol_V_EDI_HISTO_ExtLink
                       @ExtLinkID int,
                       @ExtLinkType tinyint
                AS
                BEGIN
                  SELECT *
                  FROM ede.V_EDI_HISTO
                  WHERE ((ExtLinkID=@ExtLinkID) AND (ExtLinkType=@ExtLinkType))
                END
                """);

            // Narrows by tiers type and number only. The TiersOrganisme variant below adds
            // CdOrganisme to the same filter.
            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE ede.sp_getcol_V_EDI_HISTO_Tiers
                       @TypeTiers int,
                       @NumeroTiers varchar(16)
                AS
                BEGIN
                     SELECT *
                     FROM ede.V_EDI_HISTO
                     WHERE ((TypeTiers=@TypeTiers) AND (NumeroTiers=@NumeroTiers))
                END
                """);

            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE ede.sp_getcol_V_EDI_HISTO_TiersOrganisme
                       @TypeTiers int,
                       @NumeroTiers varchar(16),
                       @CdOrganisme char(5)
                AS
                BEGIN
                     SELECT *
                     FROM ede.V_EDI_HISTO
                     WHERE ((TypeTiers=@TypeTiers) AND (NumeroTiers=@NumeroTiers) AND (CdOrganisme=@CdOrganisme))
                END
                """);

            // Built with SELECT *, so it takes whatever columns the remote view has when this view
            // is created. The procedures below query this V_ view, not the fixed-column
            // stats.ANO_CHEP_OCTAGRI.
            EnqueueWithInfo(
                $"""
                CREATE VIEW stats.V_ANO_CHEP_OCTAGRI
                AS
                  SELECT *
                  FROM remote.ipg_V_ANO_CHEP_OCTAGRI;
                """);

            // All three values must match. A NULL argument therefore matches no row, because a
            // comparison with = against NULL is never true.
            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE stats.sp_get_V_ANO_CHEP_OCTAGRI
                       @Cheptel char(8),
                       @CodeEntOctagri char(10),
                       @Synchro tinyint
                AS
                BEGIN

                  SELECT * FROM stats.V_ANO_CHEP_OCTAGRI
                  WHERE ((Cheptel=@Cheptel) AND (CodeEntOctagri=@CodeEntOctagri) AND (Synchro=@Synchro));

                END
                """);

            // Cheptel is matched with LIKE, so @Departement is a pattern: '12%' keeps cheptels
            // starting with 12 and '%' keeps all. @OnlyWithoutStatut=1 keeps only Statut '-', 0
            // keeps every Statut, and NULL keeps nothing. The species flags are OR'ed:
            // @AvecBovins=1 with @AvecOvins=1 returns rows with EstBovins=1 or EstOvins=1.
            // @AvecAucuns=1 adds rows where all five Est flags are 0. If every @Avec flag is 0, no
            // row is returned.
            EnqueueWithInfo($"""
                CREATE PROCEDURE stats.sp_getcol_V_ANO_CHEP_OCTAGRI
                       @Departement varchar(3),
                       @OnlyWithoutStatut bit,
                       @AvecBovins bit,
                       @AvecOvins bit,
                       @AvecCaprins bit,
                       @AvecPorcins bit,
                       @AvecVolailles bit,
                       @AvecAucuns bit
                AS
                BEGIN

                  SELECT *
                  FROM stats.V_ANO_CHEP_OCTAGRI
                  WHERE ((Cheptel like @Departement)
                     AND (((@OnlyWithoutStatut=1) AND (Statut='-')) OR (@OnlyWithoutStatut=0))
                     AND (((@AvecBovins=1) AND (EstBovins=1))
                       OR ((@AvecOvins=1) AND (EstOvins=1))
                       OR ((@AvecCaprins=1) AND (EstCaprins=1))
                       OR ((@AvecPorcins=1) AND (EstPorcins=1))
                       OR ((@AvecVolailles=1) AND (EstVolailles=1))
                       OR ((@AvecAucuns=1) AND (EstBovins=0) AND (EstOvins=0) AND (EstCaprins=0) AND (EstPorcins=0) AND (EstVolailles=0))
                         )
                        );

                END
                """);

            // Filters on Statut alone, with no department or species filter. Passing '-' returns
            // the same status set that @OnlyWithoutStatut=1 keeps in the procedure above.
            EnqueueWithInfo($"""
                CREATE PROCEDURE stats.sp_getcol_V_ANO_CHEP_OCTAGRI_OnlyStatut
                	@Statut char(1)
                AS
                BEGIN

                  SELECT *
                  FROM stats.V_ANO_CHEP_OCTAGRI
                  WHERE (Statut=@Statut);

                END
                """);
        }

        /// <summary>
        /// Header rows of this view are addressed by the identity IDEffectif, which
        /// Action_EFF_PAR_CATEGORIE hands back on insert and the Id lookup below reads.
        /// </summary>
        private void Create_EFF_PAR_CATEGORIE()
        {
            // Action_EFF_PAR_CATEGORIE inserts, updates and deletes through this view. SQL Server
            // can route such changes only because the view selects plain columns from a single
            // source.
            EnqueueWithInfo(
                $"""
                CREATE VIEW stats.EFF_PAR_CATEGORIE
                AS
                  SELECT *
                  FROM remote.ipg_EFF_PAR_CATEGORIE;
                """);

            // @MODE picks the operation. 'I' inserts and returns the new identity in @IDEffectif
            // through SCOPE_IDENTITY, 'U' overwrites every data column of the row with that
            // IDEffectif, and 'D' deletes it. Any other mode, NULL included, matches none of the
            // IF tests and changes nothing, without an error. On 'U' and 'D' an unknown IDEffectif
            // affects zero rows, also silently. The other Action_ procedures follow this shape,
            // with differences noted at each.
            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE stats.Action_EFF_PAR_CATEGORIE
                       @MODE char(1),
                       @IDEffectif int OUTPUT,
                       @NumCheptel char(8),
                       @DtEffectif datetime,
                       @DtExtraction datetime,
                       @DtMajFichierSource datetime,
                       @CdModeExtraction char(5)
                AS
                BEGIN
                     IF (@MODE='I')
                            BEGIN
                            INSERT INTO stats.EFF_PAR_CATEGORIE
                                   (NumCheptel,
                                    DtEffectif,
                                    DtExtraction,
                                    DtMajFichierSource,
                                    CdModeExtraction)
                            VALUES
                                   (@NumCheptel,
                                    @DtEffectif,
                                    @DtExtraction,
                                    @DtMajFichierSource,
                                    @CdModeExtraction);
                            SET @IDEffectif = SCOPE_IDENTITY();
                            END

                     IF (@MODE='U')
                            UPDATE stats.EFF_PAR_CATEGORIE
                            SET NumCheptel=@NumCheptel,
                                DtEffectif=@DtEffectif,
                                DtExtraction=@DtExtraction,
                                DtMajFichierSource=@DtMajFichierSource,
                                CdModeExtraction=@CdModeExtraction
                            WHERE IDEffectif=@IDEffectif;

                     IF (@MODE='D')
                            DELETE FROM stats.EFF_PAR_CATEGORIE
                            WHERE IDEffectif = @IDEffectif;

                END
                """);

            // Selects by cheptel, effective date and extraction mode together. Every matching row
            // is returned, so several headers sharing the same three values would all come back.
            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE stats.sp_get_EFF_PAR_CATEGORIE_CheptelDateMode
                       @NumCheptel char(8),
                       @DtEffectif date,
                       @CdModeExtraction char(5)
                AS
                BEGIN

                  SELECT * FROM stats.EFF_PAR_CATEGORIE
                  WHERE ((NumCheptel=@NumCheptel) AND (DtEffectif=@DtEffectif) AND (CdModeExtraction=@CdModeExtraction));

                END
                """);
            // Reads one header by the identity value that the 'I' branch of
            // Action_EFF_PAR_CATEGORIE returns.
            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE stats.sp_get_EFF_PAR_CATEGORIE_Id
                       @IdEffectif int
                AS
                BEGIN

                  SELECT * FROM stats.EFF_PAR_CATEGORIE
                  WHERE IdEffectif=@IdEffectif;

                END
                """);
            // Lists every header of a cheptel, oldest DtEffectif first.
            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE stats.sp_getcol_EFF_PAR_CATEGORIE
                       @NumCheptel char(8)
                AS
                BEGIN

                  SELECT * FROM stats.EFF_PAR_CATEGORIE
                  WHERE NumCheptel=@NumCheptel
                  ORDER BY DtEffectif;

                END
                """);
        }

        /// <summary>
        /// Detail rows point to a header value through CdEffectif, and
        /// sp_getcol_EFF_PAR_CATEGORIE_DETAIL uses that column to fetch all details of one header.
        /// </summary>
        private void Create_EFF_PAR_CATEGORIE_DETAIL()
        {
            EnqueueWithInfo(
                $"""
                CREATE VIEW stats.EFF_PAR_CATEGORIE_DETAIL
                AS
                  SELECT *
                  FROM remote.ipg_EFF_PAR_CATEGORIE_DETAIL;
                """);

            // Same I/U/D pattern as Action_EFF_PAR_CATEGORIE, keyed by IDEffectifDetail.
            // CdEffectif is among the columns 'U' overwrites, so an update can move a detail under
            // another header value.
            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE stats.Action_EFF_PAR_CATEGORIE_DETAIL
                       @MODE char(1),
                       @IDEffectifDetail int OUTPUT,
                       @CdEffectif int,
                       @CpBovin char(2),
                       @NumBovin varchar(12),
                       @CauseEntree char(1),
                       @CdCategorie int
                AS
                BEGIN
                     IF (@MODE='I')
                            BEGIN
                            INSERT INTO stats.EFF_PAR_CATEGORIE_DETAIL
                                   (CdEffectif,
                                    CpBovin,
                                    NumBovin,
                                    CauseEntree,
                                    CdCategorie)
                            VALUES
                                   (@CdEffectif,
                                    @CpBovin,
                                    @NumBovin,
                                    @CauseEntree,
                                    @CdCategorie);
                            SET @IDEffectifDetail = SCOPE_IDENTITY();
                            END

                     IF (@MODE='U')
                            UPDATE stats.EFF_PAR_CATEGORIE_DETAIL
                            SET CdEffectif=@CdEffectif,
                                CpBovin=@CpBovin,
                                NumBovin=@NumBovin,
                                CauseEntree=@CauseEntree,
                                CdCategorie=@CdCategorie
                            WHERE IDEffectifDetail=@IDEffectifDetail;

                     IF (@MODE='D')
                            DELETE FROM stats.EFF_PAR_CATEGORIE_DETAIL
                            WHERE IDEffectifDetail = @IDEffectifDetail;

                END
                """);

            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE stats.sp_get_EFF_PAR_CATEGORIE_DETAIL
                       @IDEffectifDetail int
                AS
                BEGIN

                  SELECT * FROM stats.EFF_PAR_CATEGORIE_DETAIL
                  WHERE IDEffectifDetail=@IDEffectifDetail;

                END
                """);

            // Sorts by CpBovin and then NumBovin, so animals are grouped by their two-character
            // prefix before their number. NumBovin is varchar, so the order is textual: '100'
            // sorts before '99'.
            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE stats.sp_getcol_EFF_PAR_CATEGORIE_DETAIL
                       @CdEffectif int
                AS
                BEGIN

                  SELECT * FROM stats.EFF_PAR_CATEGORIE_DETAIL
                  WHERE CdEffectif=@CdEffectif
                  ORDER BY CpBovin ASC, NumBovin ASC;

                END
                """);
        }

        /// <summary>
        /// Rows of this view are keyed by the identity IdEditHisto. They can also be found by
        /// external link, or by tiers with or without an organisme.
        /// </summary>
        private void Create_EDI_HISTO()
        {
            EnqueueWithInfo(
                $"""
                CREATE VIEW ede.EDI_HISTO
                AS
                  SELECT *
                  FROM remote.ipg_EDI_HISTO;
                """);

            // The insert returns the new IdEditHisto through SCOPE_IDENTITY. 'U' rewrites all
            // eight data columns, and a NULL argument is written as NULL. Callers must therefore
            // send the current value of every column they do not mean to change.
            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE ede.Action_EDI_HISTO
                       @MODE char(1),
                       @IdEditHisto int OUTPUT,
                       @CdEdition int,
                       @CdAnnee char(2),
                       @TypeEdition tinyint,
                       @ExtLinkID int,
                       @ExtLinkType tinyint,
                       @CdOrganisme char(5),
                       @TypeTiers int,
                       @NumeroTiers varchar(16)
                AS
                BEGIN
                     IF (@MODE='I')
                            BEGIN
                            INSERT INTO ede.EDI_HISTO
                                   (CdEdition,
                                    CdAnnee,
                                    TypeEdition,
                                    ExtLinkID,
                                    ExtLinkType,
                                    CdOrganisme,
                                    TypeTiers,
                                    NumeroTiers)
                            VALUES
                                   (@CdEdition,
                                    @CdAnnee,
                                    @TypeEdition,
                                    @ExtLinkID,
                                    @ExtLinkType,
                                    @CdOrganisme,
                                    @TypeTiers,
                                    @NumeroTiers);
                            SET @IdEditHisto = SCOPE_IDENTITY();
                            END

                     IF (@MODE='U')
                            UPDATE ede.EDI_HISTO
                            SET CdEdition=@CdEdition,
                                CdAnnee=@CdAnnee,
                                TypeEdition=@TypeEdition,
                                ExtLinkID=@ExtLinkID,
                                ExtLinkType=@ExtLinkType,
                                CdOrganisme=@CdOrganisme,
                                TypeTiers=@TypeTiers,
                                NumeroTiers=@NumeroTiers
                            WHERE IdEditHisto=@IdEditHisto;

                     IF (@MODE='D')
                            DELETE FROM ede.EDI_HISTO
                            WHERE IdEditHisto = @IdEditHisto;

                END
                """);

            // Has the same parameters and body as sp_getcol_EDI_HISTO_ExtLink below. Like it, it
            // returns every matching row, not at most one.
            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE ede.sp_get_EDI_HISTO_ExtLink
                       @ExtLinkID int,
                       @ExtLinkType tinyint
                AS
                BEGIN
                  SELECT *
                  FROM ede.EDI_HISTO
                  WHERE ((ExtLinkID=@ExtLinkID) AND (ExtLinkType=@ExtLinkType))
                END
                """);

            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE ede.sp_get_EDI_HISTO_Id
                       @IdEditHisto int
                AS
                BEGIN
                  SELECT *
                  FROM ede.EDI_HISTO
                  WHERE IdEditHisto=@IdEditHisto
                END
                """);

            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE ede.sp_getcol_EDI_HISTO_ExtLink
                       @ExtLinkID int,
                       @ExtLinkType tinyint
                AS
                BEGIN
                  SELECT *
                  FROM ede.EDI_HISTO
                  WHERE ((ExtLinkID=@ExtLinkID) AND (ExtLinkType=@ExtLinkType))
                END
                """);

            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE ede.sp_getcol_EDI_HISTO_Tiers
                       @TypeTiers int,
                       @NumeroTiers varchar(16)
                AS
                BEGIN
                     SELECT *
                     FROM ede.EDI_HISTO
                     WHERE ((TypeTiers=@TypeTiers) AND (NumeroTiers=@NumeroTiers))
                END
                """);

            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE ede.sp_getcol_EDI_HISTO_TiersOrganisme
                       @TypeTiers int,
                       @NumeroTiers varchar(16),
                       @CdOrganisme char(5)
                AS
                BEGIN
                     SELECT *
                     FROM ede.EDI_HISTO
                     WHERE ((TypeTiers=@TypeTiers) AND (NumeroTiers=@NumeroTiers) AND (CdOrganisme=@CdOrganisme))
                END
                """);
        }

        /// <summary>
        /// Follow-up rows are grouped by CdEditHisto and numbered by Rang within each group. Every
        /// procedure here addresses a single row by that pair.
        /// </summary>
        private void Create_EDI_HISTO_SUIVI()
        {
            EnqueueWithInfo(
                $"""
                CREATE VIEW ede.EDI_HISTO_SUIVI
                AS
                  SELECT *
                  FROM remote.ipg_EDI_HISTO_SUIVI;
                """);

            // Unlike most Action_ procedures there is no identity output: the caller supplies both
            // key parts. On 'U' the key columns are set to the very values they are matched on, so
            // an update cannot renumber a row. Moving a row to another Rang takes a delete
            // followed by an insert.
            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE ede.Action_EDI_HISTO_SUIVI
                       @MODE char(1),
                       @CdEditHisto int,
                       @Rang tinyint,
                       @DtHeEdition datetime,
                       @SuiviReponse bit,
                       @CdReponse char(2),
                       @DtReponse datetime
                AS
                BEGIN

                     IF (@MODE='I')
                            BEGIN
                            INSERT INTO ede.EDI_HISTO_SUIVI
                                   (CdEditHisto,
                                    Rang,
                                    DtHeEdition,
                                    SuiviReponse,
                                    CdReponse,
                                    DtReponse)
                            VALUES
                                   (@CdEditHisto,
                                    @Rang,
                                    @DtHeEdition,
                                    @SuiviReponse,
                                    @CdReponse,
                                    @DtReponse);
                            END

                     IF (@MODE='U')
                            UPDATE ede.EDI_HISTO_SUIVI
                            SET CdEditHisto=@CdEditHisto,
                                Rang=@Rang,
                                DtHeEdition=@DtHeEdition,
                                SuiviReponse=@SuiviReponse,
                                CdReponse=@CdReponse,
                                DtReponse=@DtReponse
                            WHERE ((CdEditHisto=@CdEditHisto) AND (Rang=@Rang));

                     IF (@MODE='D')
                            DELETE FROM ede.EDI_HISTO_SUIVI
                            WHERE ((CdEditHisto=@CdEditHisto) AND (Rang=@Rang));

                END
                """);

            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE ede.sp_get_EDI_HISTO_SUIVI
                       @CdEditHisto int,
                       @Rang tinyint
                AS
                BEGIN
                     SELECT *
                     FROM ede.EDI_HISTO_SUIVI
                     WHERE ((CdEditHisto=@CdEditHisto) AND (Rang=@Rang))
                END
                """);

            // Returns the follow-ups of one history entry, lowest Rang first.
            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE ede.sp_getcol_EDI_HISTO_SUIVI
                       @CdEditHisto int
                AS
                BEGIN
                     SELECT *
                     FROM ede.EDI_HISTO_SUIVI
                     WHERE CdEditHisto=@CdEditHisto ORDER BY Rang ASC
                END
                """);

            // Returns one unnamed column holding the highest Rang for the entry, or NULL when it
            // has no follow-up rows. Gaps are ignored: ranks 1, 2 and 5 give 5. Rang is tinyint,
            // so stored values stay between 0 and 255.
            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE ede.sp_getmax_EDI_HISTO_SUIVI
                       @CdEditHisto int
                AS
                BEGIN
                     SELECT MAX(Rang)
                     FROM ede.EDI_HISTO_SUIVI
                     WHERE CdEditHisto=@CdEditHisto
                END
                """);
        }
        
            /////////////////////// STATS /////////////////////////////
        void Create_ANO_CHEP_OCTAGRI()
        {
            // Lists fourteen columns explicitly instead of using SELECT *. A column added to the
            // remote view does not appear here until this view is altered, and a column removed
            // from it makes queries on this view fail.
            EnqueueWithInfo(
                $"""
                CREATE VIEW stats.ANO_CHEP_OCTAGRI
                AS
                  SELECT Cheptel,
                         CodeEntOctagri,
                         IdEntOctagri,
                         Synchro,
                         CodeAnomalie,
                         LibelleAnomalie,
                         DtAnomalie,
                         Statut,
                         EstBovins,
                         EstOvins,
                         EstCaprins,
                         EstPorcins,
                         EstVolailles,
                         Categorie
                  FROM remote.ipg_V_ANO_CHEP_OCTAGRI;
                """);
        }


        /// <summary>
        /// Rows of stats.CALCUL_UBE have no identity. They are addressed by CpCheptel, NumCheptel
        /// and CdAnnee together, and Departement with CdAnnee selects a whole batch for deletion or
        /// listing.
        /// </summary>
        private void Create_CALCUL_UBE()
        {
            EnqueueWithInfo(
                $"""
                CREATE VIEW stats.CALCUL_UBE
                AS
                  SELECT *
                  FROM remote.ipg_CALCUL_UBE;
                """);

            // No OUTPUT parameter: the insert carries the full key. 'U' leaves the three key
            // columns out of the SET list and uses them only to find the row, so every other
            // column, Departement included, is overwritten. A key that matches nothing updates
            // zero rows silently. decimal(8, 2) holds up to 999999.99 and decimal(6, 2) up to
            // 9999.99; a larger argument fails the call with an overflow error.
            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE stats.Action_CALCUL_UBE
                       @MODE char(1),
                       @CpCheptel char(2),
                       @NumCheptel char(8),
                       @CdAnnee char(2),
                       @CotisationBovine decimal(8, 2),
                       @CotisationOvine decimal(8, 2),
                       @CotisationCaprine decimal(8, 2),
                       @NbJoursVache int,
                       @NbJoursMale int,
                       @NbJoursGenisse int,
                       @UbeVache decimal(6, 2),
                       @UbeAutresBovins decimal(6, 2),
                       @NbOvinsLait int,
                       @NbOvinsViande int,
                       @NbOvinsEngrais int,
                       @UbeOvinsRepro decimal(6, 2),
                       @UbeOvinsEngrais decimal(6, 2),
                       @NbCaprinsLait int,
                       @NbCaprinsViande int,
                       @NbCaprinsEngrais int,
                       @UbeCaprinsRepro decimal(6, 2),
                       @UbeCaprinsEngrais decimal(6, 2),
                       @Departement char(2)
                AS
                BEGIN
                     IF (@MODE='I')
                            INSERT INTO stats.CALCUL_UBE
                                   (CpCheptel,
                                    NumCheptel,
                                    CdAnnee,
                                    CotisationBovine,
                                    CotisationOvine,
                                    CotisationCaprine,
                                    NbJoursVache,
                                    NbJoursMale,
                                    NbJoursGenisse,
                                    UbeVache,
                                    UbeAutresBovins,
                                    NbOvinsLait,
                                    NbOvinsViande,
                                    NbOvinsEngrais,
                                    UbeOvinsRepro,
                                    UbeOvinsEngrais,
                                    NbCaprinsLait,
                                    NbCaprinsViande,
                                    NbCaprinsEngrais,
                                    UbeCaprinsRepro,
                                    UbeCaprinsEngrais,
                                    Departement)
                            VALUES
                                   (@CpCheptel,
                                    @NumCheptel,
                                    @CdAnnee,
                                    @CotisationBovine,
                                    @CotisationOvine,
                                    @CotisationCaprine,
                                    @NbJoursVache,
                                    @NbJoursMale,
                                    @NbJoursGenisse,
                                    @UbeVache,
                                    @UbeAutresBovins,
                                    @NbOvinsLait,
                                    @NbOvinsViande,
                                    @NbOvinsEngrais,
                                    @UbeOvinsRepro,
                                    @UbeOvinsEngrais,
                                    @NbCaprinsLait,
                                    @NbCaprinsViande,
                                    @NbCaprinsEngrais,
                                    @UbeCaprinsRepro,
                                    @UbeCaprinsEngrais,
                                    @Departement);

                     IF (@MODE='U')
                            UPDATE stats.CALCUL_UBE
                            SET CotisationBovine=@CotisationBovine,
                                CotisationOvine=@CotisationOvine,
                                CotisationCaprine=@CotisationCaprine,
                                NbJoursVache=@NbJoursVache,
                                NbJoursMale=@NbJoursMale,
                                NbJoursGenisse=@NbJoursGenisse,
                                UbeVache=@UbeVache,
                                UbeAutresBovins=@UbeAutresBovins,
                                NbOvinsLait=@NbOvinsLait,
                                NbOvinsViande=@NbOvinsViande,
                                NbOvinsEngrais=@NbOvinsEngrais,
                                UbeOvinsRepro=@UbeOvinsRepro,
                                UbeOvinsEngrais=@UbeOvinsEngrais,
                                NbCaprinsLait=@NbCaprinsLait,
                                NbCaprinsViande=@NbCaprinsViande,
                                NbCaprinsEngrais=@NbCaprinsEngrais,
                                UbeCaprinsRepro=@UbeCaprinsRepro,
                                UbeCaprinsEngrais=@UbeCaprinsEngrais,
                                Departement=@Departement
                            WHERE ((CpCheptel=@CpCheptel) AND (NumCheptel=@NumCheptel) AND (CdAnnee=@CdAnnee));

                     IF (@MODE='D')
                            DELETE FROM stats.CALCUL_UBE
                            WHERE ((CpCheptel=@CpCheptel) AND (NumCheptel=@NumCheptel) AND (CdAnnee=@CdAnnee));

                END
                """);

            // Deletes every row of one CdAnnee in one department at once. Unlike
            // sp_getcol_CALCUL_UBE it compares Departement with =, so a % in the argument is taken
            // literally.
            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE stats.sp_Delete_CALCUL_UBE
                       @CdAnnee char(2),
                       @Departement char(2)
                AS
                BEGIN

                     DELETE FROM stats.CALCUL_UBE
                     WHERE CdAnnee=@CdAnnee AND Departement=@Departement;

                END
                """);

            // Departement is matched with LIKE, so '%' returns every department for the year,
            // while a plain two-character code acts like equality. Rows come back ordered by
            // cheptel prefix, then number.
            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE stats.sp_getcol_CALCUL_UBE
                       @CdAnnee char(2),
                       @Departement varchar(2)
                AS
                BEGIN

                  SELECT * FROM stats.CALCUL_UBE
                  WHERE ((CdAnnee=@CdAnnee) AND (Departement LIKE @Departement))
                  ORDER BY CpCheptel ASC, NumCheptel ASC

                END
                """);

            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE stats.sp_get_CALCUL_UBE
                       @CpCheptel char(2),
                       @NumCheptel char(8),
                       @CdAnnee char(2)
                AS
                BEGIN

                  SELECT * FROM stats.CALCUL_UBE
                  WHERE ((CpCheptel=@CpCheptel) AND (NumCheptel=@NumCheptel) AND (CdAnnee=@CdAnnee));

                END
                """);

            // Returns all years of one cheptel with CdAnnee descending. The column is char(2), so
            // the sort follows its characters: '10' comes before '09'.
            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE stats.sp_getcol_CALCUL_UBE_Cheptel
                       @CpCheptel char(2),
                       @NumCheptel char(8)
                AS
                BEGIN

                  SELECT * FROM stats.CALCUL_UBE
                  WHERE ((CpCheptel=@CpCheptel) AND (NumCheptel=@NumCheptel))
                  ORDER BY CdAnnee DESC

                END
                """);
        }

        

        /// <summary>
        /// Rows of this view are keyed by the identity ID that Action_CFG_ADHESION returns on
        /// insert and sp_get_CFG_ADHESION_by_ID reads.
        /// </summary>
        void Create_CFG_ADHESION()
        {
            EnqueueWithInfo(
                $"""
                CREATE VIEW ede.CFG_ADHESION
                AS
                  SELECT *
                  FROM remote.ipg_CFG_ADHESION;
                """);

            // @DtCloture here is char(5) and is stored as given.
            // sp_getcol_CFG_ADHESION_Actifs_By_DtCloture compares this column with a 'dd/mm'
            // string, so a stored value is found there only if it has the same two-digit day,
            // slash, two-digit month form.
            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE ede.Action_CFG_ADHESION
                       @MODE char(1),
                       @ID int OUTPUT,
                       @Cheptel char(8),
                       @NumCFG char(8),
                       @Comptable char(2),
                       @DtCloture char(5),
                       @DtAdhesion datetime,
                       @DtRadiation datetime,
                       @Commentaire nvarchar(50),
                       @ConventionOK bit
                AS
                BEGIN
                     IF (@MODE='I')
                            BEGIN
                            INSERT INTO ede.CFG_ADHESION
                                   (Cheptel,
                                    NumCFG,
                                    Comptable,
                                    DtCloture,
                                    DtAdhesion,
                                    DtRadiation,
                                    Commentaire,
                                    ConventionOK)
                            VALUES
                                   (@Cheptel,
                                    @NumCFG,
                                    @Comptable,
                                    @DtCloture,
                                    @DtAdhesion,
                                    @DtRadiation,
                                    @Commentaire,
                                    @ConventionOK);
                            SET @ID = SCOPE_IDENTITY();
                            END

                     IF (@MODE='U')
                            UPDATE ede.CFG_ADHESION
                            SET Cheptel=@Cheptel,
                                NumCFG=@NumCFG,
                                Comptable=@Comptable,
                                DtCloture=@DtCloture,
                                DtAdhesion=@DtAdhesion,
                                DtRadiation=@DtRadiation,
                                Commentaire=@Commentaire,
                                ConventionOK=@ConventionOK
                            WHERE ID=@ID;

                     IF (@MODE='D')
                            DELETE FROM ede.CFG_ADHESION
                            WHERE ID = @ID;

                END
                """);

            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE ede.sp_get_CFG_ADHESION_by_ID
                       @ID int
                AS
                BEGIN

                  SELECT * FROM ede.CFG_ADHESION
                  WHERE ID=@ID;

                END
                """);

            // CONVERT style 103 yields dd/mm/yyyy, and the varchar(5) target cuts it to 'dd/mm';
            // day 5 of month 7 gives '05/07'. A row is kept if its stored closing day matches, it
            // joined on or before @DtCloture, and DtRadiation is NULL or strictly later. A row
            // struck off exactly at @DtCloture is excluded. Results are ordered by Cheptel.
            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE ede.sp_getcol_CFG_ADHESION_Actifs_By_DtCloture
                       @DtCloture datetime
                AS
                BEGIN

                  -- Extrait la partie da la date en chaine 'jj/mm'
                  DECLARE @Cloture varchar(5);
                  SELECT @Cloture = CONVERT(varchar(5),@DtCloture,103);

                  -- Execute la requete
                  SELECT *
                  FROM ede.CFG_ADHESION
                  WHERE ((DtCloture=@Cloture) AND
                         (DtAdhesion<=@DtCloture) AND
                         (DtRadiation Is Null)
                        )
                        OR
                        (
                         (DtCloture=@Cloture) AND
                         (DtAdhesion<=@DtCloture) AND
                         (DtRadiation>@DtCloture)
                        )
                  ORDER BY Cheptel;

                END
                """);
        }

        /// <summary>
        /// A complement is valid at a date when DtDebutValidite is on or before it and
        /// DtFinValidite is NULL or on or after it. Both ends are inclusive. The count, get and
        /// OrgaTypeDt procedures below repeat this same test.
        /// </summary>
        void Create_CHEP_COMPLEMENTS()
        {
            EnqueueWithInfo(
                $"""
                CREATE VIEW ede.CHEP_COMPLEMENTS
                AS
                  SELECT *
                  FROM remote.ipg_CHEP_COMPLEMENTS;
                """);

            // The insert returns the new IdComplement, and 'U' rewrites all six data columns of
            // that identity. The procedure itself does not look for overlapping periods;
            // sp_getchevauchement_CHEP_COMPLEMENTS is a separate call that counts them.
            EnqueueWithInfo($"""
                CREATE PROCEDURE ede.Action_CHEP_COMPLEMENTS
                       @MODE char(1),
                       @IdComplement int OUTPUT,
                       @Cheptel char(8),
                       @CdOrganisme char(5),
                       @CdTypeComplement varchar(10),
                       @DtDebutValidite datetime,
                       @DtFinValidite datetime,
                       @Observations varchar(255)
                AS
                BEGIN
                     IF (@MODE='I')
                            BEGIN
                            INSERT INTO ede.CHEP_COMPLEMENTS
                                   (Cheptel,
                                    CdOrganisme,
                                    CdTypeComplement,
                                    DtDebutValidite,
                                    DtFinValidite,
                                    Observations)
                            VALUES
                                   (@Cheptel,
                                    @CdOrganisme,
                                    @CdTypeComplement,
                                    @DtDebutValidite,
                                    @DtFinValidite,
                                    @Observations);
                            SET @IdComplement = SCOPE_IDENTITY();
                            END

                     IF (@MODE='U')
                            UPDATE ede.CHEP_COMPLEMENTS
                            SET Cheptel=@Cheptel,
                                CdOrganisme=@CdOrganisme,
                                CdTypeComplement=@CdTypeComplement,
                                DtDebutValidite=@DtDebutValidite,
                                DtFinValidite=@DtFinValidite,
                                Observations=@Observations
                            WHERE IdComplement=@IdComplement;

                     IF (@MODE='D')
                            DELETE FROM ede.CHEP_COMPLEMENTS
                            WHERE IdComplement=@IdComplement;
                END
                """);

            // Returns one row whose Nb column counts complements valid at @DtRecherche for the
            // cheptel, organisme and type; 0 means none. A row running from day 10 to day 20
            // counts for a search on day 20 but not on day 21.
            EnqueueWithInfo($"""
                CREATE PROCEDURE ede.sp_getCount_CHEP_COMPLEMENTS_CheptelOrgaTypeDt
                       @Cheptel char(8),
                       @CdOrganisme char(5),
                       @CdTypeComplement varchar(10),
                       @DtRecherche datetime
                AS
                BEGIN

                     SELECT COUNT(*) As Nb FROM ede.CHEP_COMPLEMENTS
                     WHERE ((Cheptel=@Cheptel)
                        AND (CdOrganisme=@CdOrganisme)
                        AND (CdTypeComplement=@CdTypeComplement)
                        AND (((DtDebutValidite<=@DtRecherche) AND (DtFinValidite IS NULL))
                          OR ((DtDebutValidite<=@DtRecherche) AND (DtFinValidite>=@DtRecherche)))
                           );

                END
                """);

            // Same filter as the count procedure, but returns the rows themselves. Several rows
            // come back if periods for the same cheptel, organisme and type overlap.
            EnqueueWithInfo($"""
                CREATE PROCEDURE ede.sp_get_CHEP_COMPLEMENTS_CheptelOrgaTypeDt
                       @Cheptel char(8),
                       @CdOrganisme char(5),
                       @CdTypeComplement varchar(10),
                       @DtRecherche datetime
                AS
                BEGIN

                     SELECT * FROM ede.CHEP_COMPLEMENTS
                     WHERE ((Cheptel=@Cheptel)
                        AND (CdOrganisme=@CdOrganisme)
                        AND (CdTypeComplement=@CdTypeComplement)
                        AND (((DtDebutValidite<=@DtRecherche) AND (DtFinValidite IS NULL))
                          OR ((DtDebutValidite<=@DtRecherche) AND (DtFinValidite>=@DtRecherche)))
                           );

                END
                """);

            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE ede.sp_get_CHEP_COMPLEMENTS_Id
                       @IdComplement int
                AS
                BEGIN

                     SELECT * FROM ede.CHEP_COMPLEMENTS
                     WHERE IdComplement=@IdComplement;

                END
                """);

            // Counts rows for the same cheptel, type and organisme whose period overlaps the
            // candidate, skipping the row with @IdComplement. A NULL id becomes -1, because
            // IdComplement<>NULL is never true and would drop every row. With no end date, a row
            // counts if it starts later, ends on or after the new start, or is open-ended. With an
            // end date, a row counts if it starts by that end and either ends on or after the new
            // start or is open-ended. Days 10 to 20 overlap days 20 to 30, but not days 21 to 30.
            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE ede.sp_getchevauchement_CHEP_COMPLEMENTS
                       @IdComplement int,
                       @DtDebutValidite datetime,
                       @DtFinValidite datetime,
                       @CdOrganisme char(5),
                       @Cheptel char(8),
                       @CdTypeComplement varchar(10)
                AS
                BEGIN


                     IF (@IdComplement Is Null) SET @IdComplement=-1;

                     IF (@DtFinValidite is Null)
                          BEGIN
                               SELECT count(*)
                               FROM ede.CHEP_COMPLEMENTS
                               WHERE ((IdComplement<>@IdComplement) AND (Cheptel=@Cheptel) AND (CdTypeComplement=@CdTypeComplement) AND (CdOrganisme=@CdOrganisme) AND (DtDebutValidite>=@DtDebutValidite))
                                  OR ((IdComplement<>@IdComplement) AND (Cheptel=@Cheptel) AND (CdTypeComplement=@CdTypeComplement) AND (CdOrganisme=@CdOrganisme) AND (DtFinValidite>=@DtDebutValidite))
                                  OR ((IdComplement<>@IdComplement) AND (Cheptel=@Cheptel) AND (CdTypeComplement=@CdTypeComplement) AND (CdOrganisme=@CdOrganisme) AND (DtFinValidite Is Null))
                          END
                     ELSE
                          BEGIN
                               SELECT count(*)
                               FROM ede.CHEP_COMPLEMENTS
                               WHERE ((IdComplement<>@IdComplement) AND (Cheptel=@Cheptel) AND (CdTypeComplement=@CdTypeComplement) AND (CdOrganisme=@CdOrganisme) AND (DtDebutValidite<=@DtFinValidite) AND (DtFinValidite>=@DtDebutValidite))
                                  OR ((IdComplement<>@IdComplement) AND (Cheptel=@Cheptel) AND (CdTypeComplement=@CdTypeComplement) AND (CdOrganisme=@CdOrganisme) AND (DtDebutValidite<=@DtFinValidite) AND (DtFinValidite Is Null))
                          END

                END
                """);

            // @OnlyActif=1 keeps only open-ended rows, ignoring dates, so a row whose end date
            // lies ahead is left out. 0, or NULL because the IF test is then not true, returns
            // every complement. Both branches order by Cheptel.
            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE ede.sp_getcol_CHEP_COMPLEMENTS
                       @OnlyActif bit
                AS
                BEGIN

                     IF (@OnlyActif=1)
                        BEGIN
                              SELECT * FROM ede.CHEP_COMPLEMENTS
                              WHERE DtFinValidite IS NULL
                              ORDER BY Cheptel ASC;
                        END
                     ELSE
                        BEGIN
                              SELECT * FROM ede.CHEP_COMPLEMENTS
                              ORDER BY Cheptel ASC;
                        END

                END
                """);

            // Returns every complement of one cheptel, whatever its dates or organisme. There is
            // no ORDER BY, so the row order is not fixed.
            EnqueueWithInfo($"""
                CREATE PROCEDURE ede.sp_getcol_CHEP_COMPLEMENTS_Cheptel
                       @Cheptel char(8)
                AS
                BEGIN

                     SELECT * FROM ede.CHEP_COMPLEMENTS
                     WHERE Cheptel=@Cheptel;

                END
                """);

            // Applies the same validity test as sp_get_CHEP_COMPLEMENTS_CheptelOrgaTypeDt, but
            // across all cheptels of one organisme and type, ordered by Cheptel.
            EnqueueWithInfo(
                $"""
                CREATE PROCEDURE ede.sp_getcol_CHEP_COMPLEMENTS_OrgaTypeDt
                       @CdOrganisme char(5),
                       @CdTypeComplement varchar(10),
                       @DtRecherche datetime
                AS
                BEGIN

                     SELECT * FROM ede.CHEP_COMPLEMENTS
                     WHERE ((CdOrganisme=@CdOrganisme)
                        AND (CdTypeComplement=@CdTypeComplement)
                        AND (((DtDebutValidite<=@DtRecherche) AND (DtFinValidite IS NULL))
                          OR ((DtDebutValidite<=@DtRecherche) AND (DtFinValidite>=@DtRecherche)))
                           )
                     ORDER BY Cheptel ASC;

                END
                """);

            // Created in the ref schema but reads ede.CHEP_COMPLEMENTS. It counts the complements
            // that use a type for an organisme at any date, so a non-zero result means the type is
            // still referenced.
            EnqueueWithInfo($"""
                CREATE PROCEDURE ref.sp_getused_CHEP_TYPE_COMPLEMENT
                       @CdTypeComplement varchar(10),
                       @CdOrganisme char(5)
                AS
                BEGIN
                     SELECT count(*)
                     FROM ede.CHEP_COMPLEMENTS
                     WHERE ((CdTypeComplement=@CdTypeComplement) AND (CdOrganisme=@CdOrganisme))
                END
                """);
        }
    }
}
