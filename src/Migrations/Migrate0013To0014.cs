/*
 * Builds the EdeNew database's reference layer on top of the Elevage database. The SQL is queued
 * in a fixed order and not run here. Synonyms in the remote schema point at the ref tables of
 * Elevage. A local ref view over each one selects every column. Stored procedures then read,
 * validate and write the data through those views. FillSqlCommands sets the order: the schemas
 * first, then the synonyms, then the views and procedures for each table. A view or procedure that
 * reads another view is queued after the step that creates that view.
 */
using System;
using GallaTor.Data.SqlServer;
using Lordaren.Core.Data;

namespace Lordaren.Ede.Data.Migrations
{
    /// <summary>
    /// Migration that takes EdeNew from version 13 to 14. It only queues SQL text through the base
    /// updater's Enqueue helpers.
    /// </summary>
    internal class Migrate0013To0014 : BaseSqlServerDapperUpdater
    {
        /// <summary>
        /// The base constructor receives EdeNew as the database these commands target.
        /// </summary>
        public Migrate0013To0014(IServiceProvider serviceProvider)
            : base(LordarenDatabases.EdeNew, serviceProvider)
        {
            // Declares a dependency on the Elevage database with the value 6. Every view created
            // here reads Elevage tables through synonyms, so that database must be reachable and
            // at the required state.
            AddNeighborDbRequirement(LordarenDatabases.Elevage, 6);
        }

        /// <summary>
        /// Queue order matters: the views select from remote objects, so Create_Remotes must come
        /// before any Create_ method for a table. Create_EQUA_DOCUMENT also queues a procedure that
        /// reads both EQUA_COMMUNE and EQUA_DOCUMENT, so it follows Create_EQUA_COMMUNE.
        /// </summary>
        protected override void FillSqlCommands()
        {
            // Runs before everything else because ref.Action_EDI_TYPEEDITION is later created in
            // the ede schema rather than ref.
            EnqueueCreateSchema("ede", "dbo");

            // Queues the synonyms first, since every view below depends on them.
            Create_Remotes();
            Create_EQUA_COMMUNE();
            Create_EQUA_ETABLISSEMENT();
            Create_EQUA_DOCUMENT();
            Create_NUM_ENTITE_POSSIBLE();
            Create_RACE_TYPEPROD();
            Create_REF_DIVERS();
            Create_EDI_TYPEEDITION();
            Create_EFF_MODEEXTRACTION();
            Create_EFF_CATEGORIE();
            Create_BDNI_TYPEANOMALIE();
            Create_BOV_COR_NUMGEST();
            Create_CHEP_TYPE_COMPLEMENT();
            Create_CL_TPS_TRAVAIL_JOUR();
        }

        private void Create_Remotes()
        {
            // Resolves the real database name of Elevage at run time, so the synonyms point at
            // whichever database that logical entry maps to.
            var dbBovin = DBStore.DatabaseName(LordarenDatabases.Elevage);
            // Each call places a synonym in the remote schema for one ref table of the Elevage
            // database. The thirteen tables listed match, one for one, the thirteen views created
            // below.
            EnqueueCreateSynonym("remote", dbBovin, "ref", "EQUA_COMMUNE");
            EnqueueCreateSynonym("remote", dbBovin, "ref", "EQUA_ETABLISSEMENT");
            EnqueueCreateSynonym("remote", dbBovin, "ref", "EQUA_DOCUMENT");
            EnqueueCreateSynonym("remote", dbBovin, "ref", "NUM_ENTITE_POSSIBLE");
            EnqueueCreateSynonym("remote", dbBovin, "ref", "RACE_TYPEPROD");
            EnqueueCreateSynonym("remote", dbBovin, "ref", "REF_DIVERS");
            EnqueueCreateSynonym("remote", dbBovin, "ref", "EDI_TYPEEDITION");
            EnqueueCreateSynonym("remote", dbBovin, "ref", "EFF_MODEEXTRACTION");
            EnqueueCreateSynonym("remote", dbBovin, "ref", "EFF_CATEGORIE");
            EnqueueCreateSynonym("remote", dbBovin, "ref", "BDNI_TYPEANOMALIE");
            EnqueueCreateSynonym("remote", dbBovin, "ref", "BOV_COR_NUMGEST");
            EnqueueCreateSynonym("remote", dbBovin, "ref", "CHEP_TYPE_COMPLEMENT");
            EnqueueCreateSynonym("remote", dbBovin, "ref", "CL_TPS_TRAVAIL_JOUR");
        }

        private void Create_EQUA_COMMUNE()
        {
            // A single-source SELECT * view passes through whatever columns the remote table has.
            // The Action procedures write through this view, so inserts, updates and deletes reach
            // the Elevage table.
            EnqueueWithInfo(
@"CREATE VIEW ref.EQUA_COMMUNE
AS
  SELECT *
  FROM remote.ref_EQUA_COMMUNE;");

            // @MODE picks the operation: 'I' inserts and returns the new identity in @IdCommune
            // through SCOPE_IDENTITY, 'U' rewrites every column of the row with that id, and 'D'
            // deletes it. The three IF blocks are independent, so any other mode value does
            // nothing and raises no error.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.Action_EQUA_COMMUNE
       @MODE char(1),
       @IdCommune int OUTPUT,
       @CodeInsee char(5),
       @CdEtabEquarissage varchar(10),
       @DtDebut datetime,
       @DtFin datetime
AS
BEGIN
     IF (@MODE='I')
        BEGIN
            INSERT INTO ref.EQUA_COMMUNE
                   (CodeInsee,
                    CdEtabEquarissage,
                    DtDebut,
                    DtFin)
            VALUES
                   (@CodeInsee,
                    @CdEtabEquarissage,
                    @DtDebut,
                    @DtFin);
            SET @IdCommune = SCOPE_IDENTITY();
        END

     IF (@MODE='U')
            UPDATE ref.EQUA_COMMUNE
            SET CodeInsee=@CodeInsee,
                CdEtabEquarissage=@CdEtabEquarissage,
                DtDebut=@DtDebut,
                DtFin=@DtFin
            WHERE IdCommune=@IdCommune;

     IF (@MODE='D')
            DELETE FROM ref.EQUA_COMMUNE
            WHERE IdCommune=@IdCommune;

END");

            // Returns the rows for one INSEE code that are valid at @DtRech. The interval is
            // treated as closed at the start and open at the end, and a NULL DtFin means no end. A
            // row whose DtFin equals @DtRech is therefore not returned, while a row starting that
            // day is.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_get_EQUA_COMMUNE_CommuneDt
       @CodeInsee char(5),
       @DtRech datetime
AS
BEGIN
  SELECT *
  FROM ref.EQUA_COMMUNE
  WHERE ((CodeInsee=@CodeInsee)
     AND (DtDebut<=@DtRech)
     AND ((DtFin IS NULL) OR (DtFin>@DtRech))
        );
END");

            // Fetches one row by its identity key. The result set is empty when the id is unknown.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_get_EQUA_COMMUNE_Id
       @IdCommune int
AS
BEGIN
  SELECT *
  FROM ref.EQUA_COMMUNE
  WHERE IdCommune=@IdCommune;
END");

            // Counts other rows for the same INSEE code whose period overlaps the proposed one. A
            // count of zero means no overlap. A NULL id is replaced by -1 so that, on insert,
            // every existing row is compared, and on update the row being edited is excluded. With
            // an open-ended proposal, any row that starts on or after @DtDebut, ends on or after
            // it, or is itself open counts. With a closed proposal the bounds are inclusive: an
            // existing period ending on day 10 and a new one starting on day 10 give
            // DtDebut<=DtFin and DtFin(10)>=DtDebut(10), so the count is 1.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_getchevauchement_EQUA_COMMUNE
       @IdCommune int,
       @DtDebut datetime,
       @DtFin datetime,
       @CodeInsee char(5)
AS
BEGIN

     IF (@IdCommune Is Null) SET @IdCommune=-1;

     IF (@DtFin is Null)
          BEGIN
               SELECT count(*)
               FROM ref.EQUA_COMMUNE
               WHERE ((IdCommune<>@IdCommune) AND (CodeInsee=@CodeInsee) AND (DtDebut>=@DtDebut))
                  OR ((IdCommune<>@IdCommune) AND (CodeInsee=@CodeInsee) AND (DtFin>=@DtDebut))
                  OR ((IdCommune<>@IdCommune) AND (CodeInsee=@CodeInsee) AND (DtFin Is Null))
          END
     ELSE
          BEGIN
               SELECT count(*)
               FROM ref.EQUA_COMMUNE
               WHERE ((IdCommune<>@IdCommune) AND (CodeInsee=@CodeInsee) AND (DtDebut<=@DtFin) AND (DtFin>=@DtDebut) )
                  OR ((IdCommune<>@IdCommune) AND (CodeInsee=@CodeInsee) AND (DtDebut<=@DtFin) AND (DtFin Is Null))
          END

END");

            // Full list, grouped by INSEE code and then in chronological order.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_getcol_EQUA_COMMUNE_All
AS
BEGIN
  SELECT *
  FROM ref.EQUA_COMMUNE
  ORDER BY CodeInsee ASC, DtDebut ASC;
END");

            // Full history of one INSEE code, oldest period first.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_getcol_EQUA_COMMUNE_CommuneAll
       @CodeInsee char(5)
AS
BEGIN
  SELECT *
  FROM ref.EQUA_COMMUNE
  WHERE CodeInsee=@CodeInsee
  ORDER BY DtDebut ASC;
END");

            // All commune assignments of one rendering establishment, in any period, ordered by
            // code and then by start date.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_getcol_EQUA_COMMUNE_EtabAll
       @CdEtabEquarissage varchar(10)
AS
BEGIN
  SELECT *
  FROM ref.EQUA_COMMUNE
  WHERE CdEtabEquarissage=@CdEtabEquarissage
  ORDER BY CodeInsee ASC, DtDebut ASC;
END");

            // The communes assigned to one establishment at the searched date. The period test is
            // the same as in sp_get_EQUA_COMMUNE_CommuneDt.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_getcol_EQUA_COMMUNE_EtabDt
       @CdEtabEquarissage varchar(10),
       @DtRech datetime
AS
BEGIN
  SELECT *
  FROM ref.EQUA_COMMUNE
  WHERE ((CdEtabEquarissage=@CdEtabEquarissage)
     AND (DtDebut<=@DtRech)
     AND ((DtFin IS NULL) OR (DtFin>@DtRech))
        )
  ORDER BY CodeInsee ASC;
END");
        }

        /// <summary>
        /// Besides the establishment view and its procedures, this method queues the commune and
        /// document coherence checks, which both read EQUA_ETABLISSEMENT.
        /// </summary>
        private void Create_EQUA_ETABLISSEMENT()
        {
            EnqueueWithInfo(
@"CREATE VIEW ref.EQUA_ETABLISSEMENT
AS
  SELECT *
  FROM remote.ref_EQUA_ETABLISSEMENT;");

            // Unlike communes and documents, the establishment key @IdEtabEquarissage is supplied
            // by the caller and is not generated. 'U' never changes the key and only rewrites the
            // other twelve columns. Modes other than 'I', 'U' and 'D' do nothing.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.Action_EQUA_ETABLISSEMENT
       @MODE char(1),
       @IdEtabEquarissage varchar(10),
       @CpCheptel char(2),
       @Cheptel char(8),
       @DtDebutActivite datetime,
       @DtFinActivite datetime,
       @NumServeurVocal varchar(20),
       @NumAssistance varchar(20),
       @SiteWeb varchar(100),
       @NomResponsable varchar(100),
       @TelResponsable varchar(20),
       @MailResponsable varchar(50),
       @Notes varchar(1000),
       @NomEtablissement varchar(30)
AS
BEGIN
     IF (@MODE='I')
        BEGIN
            INSERT INTO ref.EQUA_ETABLISSEMENT
                   (IdEtabEquarissage,
                    CpCheptel,
                    Cheptel,
                    DtDebutActivite,
                    DtFinActivite,
                    NumServeurVocal,
                    NumAssistance,
                    SiteWeb,
                    NomResponsable,
                    TelResponsable,
                    MailResponsable,
                    Notes,
                    NomEtablissement)
            VALUES
                   (@IdEtabEquarissage,
                    @CpCheptel,
                    @Cheptel,
                    @DtDebutActivite,
                    @DtFinActivite,
                    @NumServeurVocal,
                    @NumAssistance,
                    @SiteWeb,
                    @NomResponsable,
                    @TelResponsable,
                    @MailResponsable,
                    @Notes,
                    @NomEtablissement);
        END

     IF (@MODE='U')
            UPDATE ref.EQUA_ETABLISSEMENT
            SET CpCheptel=@CpCheptel,
                Cheptel=@Cheptel,
                DtDebutActivite=@DtDebutActivite,
                DtFinActivite=@DtFinActivite,
                NumServeurVocal=@NumServeurVocal,
                NumAssistance=@NumAssistance,
                SiteWeb=@SiteWeb,
                NomResponsable=@NomResponsable,
                TelResponsable=@TelResponsable,
                MailResponsable=@MailResponsable,
                Notes=@Notes,
                NomEtablissement=@NomEtablissement
            WHERE (IdEtabEquarissage=@IdEtabEquarissage);

     IF (@MODE='D')
            DELETE FROM ref.EQUA_ETABLISSEMENT
            WHERE (IdEtabEquarissage=@IdEtabEquarissage);

END");

            // Checks a commune period against the activity of its establishment and returns one
            // row with NbIncoherent. Zero means consistent. A row counts when the establishment
            // starts its activity after @DtDebut. When the commune period is closed, a row also
            // counts when the establishment has ended its activity before @DtFin. An open commune
            // period does not test the activity end. An unknown establishment code also yields 0.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_getIncoherent_EQUA_COMMUNE
       @CdEtabEquarissage varchar(10),
       @DtDebut datetime,
       @DtFin datetime
AS
BEGIN

     DECLARE @Nb AS int;

     IF (@DtFin is Null)
          BEGIN

               SET @Nb = (SELECT COUNT(*)
               FROM ref.EQUA_ETABLISSEMENT
               WHERE ((IdEtabEquarissage=@CdEtabEquarissage) AND (DtDebutActivite>@DtDebut)))

          END
     ELSE
          BEGIN

               SET @Nb = (SELECT COUNT(*)
               FROM ref.EQUA_ETABLISSEMENT
               WHERE ((IdEtabEquarissage=@CdEtabEquarissage) AND (DtDebutActivite>@DtDebut)) OR ((IdEtabEquarissage=@CdEtabEquarissage) AND ((DtFinActivite IS NOT NULL) AND (DtFinActivite<@DtFin))))

          END

     SELECT @Nb AS NbIncoherent;

END");

            // Same rule as sp_getIncoherent_EQUA_COMMUNE, applied to a document's validity period
            // instead of a commune period.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_getIncoherent_EQUA_DOCUMENT
       @CdEtabEquarissage varchar(10),
       @DtDebutValidite datetime,
       @DtFinValidite datetime
AS
BEGIN

     DECLARE @Nb AS int;

     IF (@DtFinValidite is Null)
          BEGIN

               SET @Nb = (SELECT COUNT(*)
               FROM ref.EQUA_ETABLISSEMENT
               WHERE ((IdEtabEquarissage=@CdEtabEquarissage) AND (DtDebutActivite>@DtDebutValidite)))

          END
     ELSE
          BEGIN

               SET @Nb = (SELECT COUNT(*)
               FROM ref.EQUA_ETABLISSEMENT
               WHERE ((IdEtabEquarissage=@CdEtabEquarissage) AND (DtDebutActivite>@DtDebutValidite)) OR ((IdEtabEquarissage=@CdEtabEquarissage) AND ((DtFinActivite IS NOT NULL) AND (DtFinActivite<@DtFinValidite))))

          END

     SELECT @Nb AS NbIncoherent;

END");

            // Lookup by the caller-supplied varchar key. An unknown key returns an empty set.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_get_EQUA_ETABLISSEMENT_Id
       @IdEtabEquarissage varchar(10)
AS
BEGIN
  SELECT *
  FROM ref.EQUA_ETABLISSEMENT
  WHERE IdEtabEquarissage=@IdEtabEquarissage;
END");

            // Returned in no stated order, since there is no ORDER BY.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_getcol_EQUA_ETABLISSEMENT_All
AS
BEGIN
  SELECT *
  FROM ref.EQUA_ETABLISSEMENT;
END");

            // Establishments active at @DtActif. The activity end is exclusive, and a NULL end
            // means still active.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_getcol_EQUA_ETABLISSEMENT_DtActif
       @DtActif datetime
AS
BEGIN
  SELECT *
  FROM ref.EQUA_ETABLISSEMENT
  WHERE ((DtDebutActivite<=@DtActif)
     AND ((DtFinActivite IS NULL) OR (DtFinActivite>@DtActif))
        );
END");
        }

        /// <summary>
        /// Also queues the establishment-side checks, because they read EQUA_DOCUMENT and
        /// EQUA_COMMUNE and both views exist once this method's first statement is queued.
        /// </summary>
        private void Create_EQUA_DOCUMENT()
        {
            EnqueueWithInfo(
@"CREATE VIEW ref.EQUA_DOCUMENT
AS
  SELECT *
  FROM remote.ref_EQUA_DOCUMENT;");

            // Same I/U/D pattern as Action_EQUA_COMMUNE. @IdDocument is an output filled by
            // SCOPE_IDENTITY on insert and is the row key for 'U' and 'D'.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.Action_EQUA_DOCUMENT
       @MODE char(1),
       @IdDocument int OUTPUT,
       @CdEtabEquarissage varchar(10),
       @NomDocument varchar(100),
       @CheminDocument varchar(255),
       @DtDebValidite datetime,
       @DtFinValidite datetime,
       @Notes varchar(250)
AS
BEGIN
     IF (@MODE='I')
        BEGIN
            INSERT INTO ref.EQUA_DOCUMENT
                   (CdEtabEquarissage,
                    NomDocument,
                    CheminDocument,
                    DtDebValidite,
                    DtFinValidite,
                    Notes)
            VALUES
                   (@CdEtabEquarissage,
                    @NomDocument,
                    @CheminDocument,
                    @DtDebValidite,
                    @DtFinValidite,
                    @Notes);
            SET @IdDocument = SCOPE_IDENTITY();
        END

     IF (@MODE='U')
            UPDATE ref.EQUA_DOCUMENT
            SET CdEtabEquarissage=@CdEtabEquarissage,
                NomDocument=@NomDocument,
                CheminDocument=@CheminDocument,
                DtDebValidite=@DtDebValidite,
                DtFinValidite=@DtFinValidite,
                Notes=@Notes
            WHERE (IdDocument=@IdDocument);

     IF (@MODE='D')
            DELETE FROM ref.EQUA_DOCUMENT
            WHERE (IdDocument=@IdDocument);

END");

            // The reverse of the commune and document checks. It verifies that a proposed activity
            // period of an establishment still covers every commune assignment and document that
            // references it. A row counts when it starts before the new activity start. When the
            // activity period is closed, a row also counts when it is open-ended or ends after the
            // new activity end. The commune and document counts are added into one NbIncoherent.
            // For example, 2 communes starting too early plus 1 open document give 3.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_getIncoherent_EQUA_ETABLISSEMENT
       @IdEtabEquarissage varchar(10),
       @DtDebutActivite datetime,
       @DtFinActivite datetime
AS
BEGIN

     DECLARE @Nb AS int;

     IF (@DtFinActivite is Null)
          BEGIN

               SET @Nb = (SELECT COUNT(*)
               FROM ref.EQUA_COMMUNE
               WHERE ((CdEtabEquarissage=@IdEtabEquarissage) AND (DtDebut<@DtDebutActivite)))

               SET @Nb = @Nb + (SELECT COUNT(*)
               FROM ref.EQUA_DOCUMENT
               WHERE ((CdEtabEquarissage=@IdEtabEquarissage) AND (DtDebValidite<@DtDebutActivite)))

          END
     ELSE
          BEGIN

               SET @Nb = (SELECT COUNT(*)
               FROM ref.EQUA_COMMUNE
               WHERE ((CdEtabEquarissage=@IdEtabEquarissage) AND (DtDebut<@DtDebutActivite)) OR ((CdEtabEquarissage=@IdEtabEquarissage) AND ((DtFin IS NULL) OR (DtFin>@DtFinActivite))))

               SET @Nb = @Nb + (SELECT COUNT(*)
               FROM ref.EQUA_DOCUMENT
               WHERE ((CdEtabEquarissage=@IdEtabEquarissage) AND (DtDebValidite<@DtDebutActivite)) OR ((CdEtabEquarissage=@IdEtabEquarissage) AND ((DtFinValidite IS NULL) OR (DtFinValidite>@DtFinActivite))))

          END

     SELECT @Nb AS NbIncoherent;

END");

            // Sums the commune and document rows that reference the establishment. Any value above
            // zero means other rows still point at it. Both counts are taken over all periods, not
            // just current ones.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_getUsed_EQUA_ETABLISSEMENT
       @CdEtabEquarissage varchar(10)
AS
BEGIN

  DECLARE @Nb AS int;

  SET @Nb=(SELECT COUNT(*)
           FROM ref.EQUA_COMMUNE
           WHERE CdEtabEquarissage=@CdEtabEquarissage);

  SET @Nb=@Nb+(SELECT COUNT(*)
               FROM ref.EQUA_DOCUMENT
               WHERE CdEtabEquarissage=@CdEtabEquarissage);

  SELECT @Nb AS NbUsed;

END");

            // Single document by identity key.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_get_EQUA_DOCUMENT_Id
       @IdDocument int
AS
BEGIN
  SELECT *
  FROM ref.EQUA_DOCUMENT
  WHERE IdDocument=@IdDocument;
END");

            // Unordered full list of documents.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_getcol_EQUA_DOCUMENT_All
AS
BEGIN
  SELECT *
  FROM ref.EQUA_DOCUMENT;
END");

            // All documents of one establishment regardless of validity dates.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_getcol_EQUA_DOCUMENT_Etab
       @CdEtabEquarissage varchar(10)
AS
BEGIN
  SELECT *
  FROM ref.EQUA_DOCUMENT
  WHERE (CdEtabEquarissage=@CdEtabEquarissage);
END");

            // The documents of one establishment valid at @DtActif, with an exclusive end and a
            // NULL end meaning open.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_getcol_EQUA_DOCUMENT_EtabDtActif
       @CdEtabEquarissage varchar(10),
       @DtActif datetime
AS
BEGIN
  SELECT *
  FROM ref.EQUA_DOCUMENT
  WHERE ((CdEtabEquarissage=@CdEtabEquarissage)
     AND (DtDebValidite<=@DtActif)
     AND ((DtFinValidite IS NULL) OR (DtFinValidite>@DtActif))
        );
END");
        }

        /// <summary>
        /// Read-only pass-through view: no procedures are queued for this table.
        /// </summary>
        private void Create_NUM_ENTITE_POSSIBLE()
        {
            EnqueueWithInfo(
@"CREATE VIEW ref.NUM_ENTITE_POSSIBLE
AS
  SELECT *
  FROM remote.ref_NUM_ENTITE_POSSIBLE;");
        }

        /// <summary>
        /// Read-only pass-through view, with no procedures.
        /// </summary>
        private void Create_RACE_TYPEPROD()
        {
            EnqueueWithInfo(
@"CREATE VIEW ref.RACE_TYPEPROD
AS
  SELECT *
  FROM remote.ref_RACE_TYPEPROD;");
        }

        /// <summary>
        /// The view is a table of codes: rows are grouped by CodeRef, and within a group each value
        /// is identified by ValRef.
        /// </summary>
        private void Create_REF_DIVERS()
        {
            EnqueueWithInfo(
@"CREATE VIEW ref.REF_DIVERS
AS
  SELECT *
  FROM remote.ref_REF_DIVERS;");

            // Looks up one value of one code group. The result is empty when the pair is absent.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_get_REF_DIVERS
       @CodeRef char(6),
       @ValRef varchar(4)
AS
BEGIN
  SELECT *
  FROM ref.REF_DIVERS
  WHERE ((CodeRef=@CodeRef) AND (ValRef=@ValRef))
END");

            // Lists every value of a code group in the order given by the Ordre column.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_getcol_REF_DIVERS
       @CodeRef char(6)
AS
BEGIN
  SELECT *
  FROM ref.REF_DIVERS
  WHERE CodeRef=@CodeRef ORDER BY Ordre ASC
END");
        }

        /// <summary>
        /// Only a write procedure is queued for this table. No read procedures are created here.
        /// </summary>
        private void Create_EDI_TYPEEDITION()
        {
            EnqueueWithInfo(
@"CREATE VIEW ref.EDI_TYPEEDITION
AS
  SELECT *
  FROM remote.ref_EDI_TYPEEDITION;");

            // Created in the ede schema, which is why FillSqlCommands creates that schema first.
            // It still writes to ref.EDI_TYPEEDITION. @IdEdition is supplied by the caller on
            // insert, not generated, and 'U' changes only the label.
            EnqueueWithInfo(
@"CREATE PROCEDURE ede.Action_EDI_TYPEEDITION
       @MODE char(1),
       @IdEdition int,
       @Libelle varchar(100)
AS
BEGIN

     IF (@MODE='I')
     BEGIN
            INSERT INTO ref.EDI_TYPEEDITION
                   (IdEdition,
                    Libelle)
            VALUES
                   (@IdEdition,
                    @Libelle);
     END

     IF (@MODE='U')
            UPDATE ref.EDI_TYPEEDITION
            SET Libelle=@Libelle
            WHERE IdEdition=@IdEdition;

     IF (@MODE='D')
            DELETE FROM ref.EDI_TYPEEDITION
            WHERE IdEdition = @IdEdition;

END");
        }

        /// <summary>
        /// Reference list of extraction modes, keyed by a five-character code that EFF_CATEGORIE
        /// refers to through CdModeExtraction.
        /// </summary>
        private void Create_EFF_MODEEXTRACTION()
        {
            EnqueueWithInfo(
@"CREATE VIEW ref.EFF_MODEEXTRACTION
AS
  SELECT *
  FROM remote.ref_EFF_MODEEXTRACTION;");

            // The key is supplied by the caller. 'U' rewrites the label and the comment but never
            // the key.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.Action_EFF_MODEEXTRACTION
       @MODE char(1),
       @IDModeExtraction char(5),
       @LibModeExtraction varchar(50),
       @Commentaire varchar(100)
AS
BEGIN
     IF (@MODE='I')
            INSERT INTO ref.EFF_MODEEXTRACTION
                   (IDModeExtraction,
                    LibModeExtraction,
                    Commentaire)
            VALUES
                   (@IDModeExtraction,
                    @LibModeExtraction,
                    @Commentaire);

     IF (@MODE='U')
            UPDATE ref.EFF_MODEEXTRACTION
            SET LibModeExtraction=@LibModeExtraction,
                Commentaire=@Commentaire
            WHERE IDModeExtraction=@IDModeExtraction;

     IF (@MODE='D')
            DELETE FROM ref.EFF_MODEEXTRACTION
            WHERE IDModeExtraction = @IDModeExtraction;

END");

            // Single mode by its code.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_get_EFF_MODEEXTRACTION
       @IDModeExtraction char(5)
AS
BEGIN
  SELECT *
  FROM ref.EFF_MODEEXTRACTION
  WHERE IDModeExtraction=@IDModeExtraction
END");

            // All modes sorted by code.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_getcol_EFF_MODEEXTRACTION
AS
BEGIN
  SELECT *
  FROM ref.EFF_MODEEXTRACTION
  ORDER BY IDModeExtraction ASC
END");
        }

        private void Create_EFF_CATEGORIE()
        {
            EnqueueWithInfo(
@"CREATE VIEW ref.EFF_CATEGORIE
AS
  SELECT *
  FROM remote.ref_EFF_CATEGORIE;");

            // Identity-keyed like communes: @IDCategorie is filled by SCOPE_IDENTITY on insert and
            // selects the row for 'U' and 'D'.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.Action_EFF_CATEGORIE
       @MODE char(1),
       @IDCategorie int OUTPUT,
       @NomCourt varchar(12),
       @NomLong varchar(100),
       @LimiteAgeDebut int,
       @LimiteAgeFin int,
       @Sexe char(1),
       @Race tinyint,
       @EstVache tinyint,
       @CdModeExtraction char(5)
AS
BEGIN
     IF (@MODE='I')
            BEGIN
            INSERT INTO ref.EFF_CATEGORIE
                   (NomCourt,
                    NomLong,
                    LimiteAgeDebut,
                    LimiteAgeFin,
                    Sexe,
                    Race,
                    EstVache,
                    CdModeExtraction)
            VALUES
                   (@NomCourt,
                    @NomLong,
                    @LimiteAgeDebut,
                    @LimiteAgeFin,
                    @Sexe,
                    @Race,
                    @EstVache,
                    @CdModeExtraction);
            SET @IDCategorie = SCOPE_IDENTITY();
            END

     IF (@MODE='U')
            UPDATE ref.EFF_CATEGORIE
            SET NomCourt=@NomCourt,
                NomLong=@NomLong,
                LimiteAgeDebut=@LimiteAgeDebut,
                LimiteAgeFin=@LimiteAgeFin,
                Sexe=@Sexe,
                Race=@Race,
                EstVache=@EstVache,
                CdModeExtraction=@CdModeExtraction
            WHERE IDCategorie=@IDCategorie;

     IF (@MODE='D')
            DELETE FROM ref.EFF_CATEGORIE
            WHERE IDCategorie = @IDCategorie;

END");

            // Finds the categories that fit an animal. The age must fall within LimiteAgeDebut and
            // LimiteAgeFin, both inclusive, and the other four columns must match exactly. For
            // example, with bounds 0 and 12, an @Age of 12 matches and 13 does not. The result may
            // hold zero or several rows when the bounds of several categories overlap.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_get_EFF_CATEGORIE_bovin
       @Age int,
       @Sexe char(1),
       @Race tinyint,
       @EstVache tinyint,
       @CdModeExtraction char(5)
AS
BEGIN
  SELECT *
  FROM ref.EFF_CATEGORIE
  WHERE ((ref.EFF_CATEGORIE.LimiteAgeDebut<=@Age) AND
  (ref.EFF_CATEGORIE.LimiteAgeFin>=@Age) AND
  (ref.EFF_CATEGORIE.Sexe=@Sexe) AND
  (ref.EFF_CATEGORIE.Race=@Race) AND
  (ref.EFF_CATEGORIE.EstVache=@EstVache) AND
  (ref.EFF_CATEGORIE.CdModeExtraction=@CdModeExtraction));
END");

            // Single category by identity key.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_get_EFF_CATEGORIE_id
       @IDCategorie int
AS
BEGIN
  SELECT *
  FROM ref.EFF_CATEGORIE
  WHERE IDCategorie=@IDCategorie
END");

            // Full list grouped by mode, then sex, then the EstVache flag, with age bands rising
            // within each group.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_getcol_EFF_CATEGORIE
AS
BEGIN
  SELECT *
  FROM ref.EFF_CATEGORIE
  ORDER BY CdModeExtraction ASC, Sexe ASC, EstVache ASC, LimiteAgeDebut ASC
END");
        }

        /// <summary>
        /// Read-only pass-through view, with no procedures.
        /// </summary>
        private void Create_BDNI_TYPEANOMALIE()
        {
            EnqueueWithInfo(
@"CREATE VIEW ref.BDNI_TYPEANOMALIE
AS
  SELECT *
  FROM remote.ref_BDNI_TYPEANOMALIE;");
        }

        /// <summary>
        /// Read-only pass-through view, with no procedures.
        /// </summary>
        private void Create_BOV_COR_NUMGEST()
        {
            EnqueueWithInfo(
@"CREATE VIEW ref.BOV_COR_NUMGEST
AS
  SELECT *
  FROM remote.ref_BOV_COR_NUMGEST;");
        }

        /// <summary>
        /// Complement types are keyed by the pair IdTypeComplement and CdOrganisme, so the same id
        /// can exist for several bodies.
        /// </summary>
        private void Create_CHEP_TYPE_COMPLEMENT()
        {
            EnqueueWithInfo(
@"CREATE VIEW ref.CHEP_TYPE_COMPLEMENT
AS
  SELECT *
  FROM remote.ref_CHEP_TYPE_COMPLEMENT;");

            // 'U' and 'D' locate the row by the composite key. Because 'U' sets both key columns
            // to the values it matched on, only LibTypeComplement actually changes. Changing
            // either key part means a delete followed by an insert.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.Action_CHEP_TYPE_COMPLEMENT
       @MODE char(1),
       @IdTypeComplement varchar(10),
       @CdOrganisme char(5),
       @LibTypeComplement varchar(100)
AS
BEGIN
     IF (@MODE='I')
            BEGIN
            INSERT INTO ref.CHEP_TYPE_COMPLEMENT
                   (IdTypeComplement,
                    CdOrganisme,
                    LibTypeComplement)
            VALUES
                   (@IdTypeComplement,
                    @CdOrganisme,
                    @LibTypeComplement);
            END

     IF (@MODE='U')
            UPDATE ref.CHEP_TYPE_COMPLEMENT
            SET IdTypeComplement=@IdTypeComplement,
                CdOrganisme=@CdOrganisme,
                LibTypeComplement=@LibTypeComplement
            WHERE (IdTypeComplement=@IdTypeComplement) AND (CdOrganisme=@CdOrganisme);

     IF (@MODE='D')
            DELETE FROM ref.CHEP_TYPE_COMPLEMENT
            WHERE (IdTypeComplement=@IdTypeComplement) AND (CdOrganisme=@CdOrganisme);

END");

            // Exact lookup on the composite key, returning at most the rows that match both parts.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_get_CHEP_TYPE_COMPLEMENT
       @IdTypeComplement varchar(10),
       @CdOrganisme char(5)
AS
BEGIN
     SELECT *
     FROM ref.CHEP_TYPE_COMPLEMENT
     WHERE ((IdTypeComplement=@IdTypeComplement) AND (CdOrganisme=@CdOrganisme))
END");

            // All complement types sorted by label, across every body.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_getcol_CHEP_TYPE_COMPLEMENT_All
AS
BEGIN
     SELECT *
     FROM ref.CHEP_TYPE_COMPLEMENT
     ORDER BY LibTypeComplement ASC
END");

            // One body's complement types sorted by label.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_getcol_CHEP_TYPE_COMPLEMENT_Organisme
       @CdOrganisme char(5)
AS
BEGIN
     SELECT *
     FROM ref.CHEP_TYPE_COMPLEMENT
     WHERE CdOrganisme=@CdOrganisme ORDER BY LibTypeComplement ASC
END");

            // Returns a count rather than rows. It is zero when the pair is free and non-zero when
            // it is already used, so callers can check before an insert.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_getexists_CHEP_TYPE_COMPLEMENT
       @IdTypeComplement varchar(10),
       @CdOrganisme char(5)
AS
BEGIN
     SELECT count(*)
     FROM ref.CHEP_TYPE_COMPLEMENT
     WHERE ((IdTypeComplement=@IdTypeComplement) AND (CdOrganisme=@CdOrganisme))
END");
        }

        /// <summary>
        /// Working-time settings form a single timeline of validity periods with no grouping key,
        /// so the overlap check below compares against the whole table.
        /// </summary>
        private void Create_CL_TPS_TRAVAIL_JOUR()
        {
            EnqueueWithInfo(
@"CREATE VIEW ref.CL_TPS_TRAVAIL_JOUR
AS
  SELECT *
  FROM remote.ref_CL_TPS_TRAVAIL_JOUR;");

            // Same I/U/D pattern. The new identity comes back in @IdTpsTravailJour after an
            // insert.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.Action_CL_TPS_TRAVAIL_JOUR
       @MODE char(1),
       @IdTpsTravailJour int OUTPUT,
       @DtDebutValidite datetime,
       @DtFinValidite datetime,
       @TpsTravailJour smallint,
       @Commentaire varchar(100)
AS
BEGIN
     IF (@MODE='I')
        BEGIN
            INSERT INTO ref.CL_TPS_TRAVAIL_JOUR
                   (DtDebutValidite,
                    DtFinValidite,
                    TpsTravailJour,
                    Commentaire)
            VALUES
                   (@DtDebutValidite,
                    @DtFinValidite,
                    @TpsTravailJour,
                    @Commentaire);
            SET @IdTpsTravailJour = SCOPE_IDENTITY();
        END

     IF (@MODE='U')
            UPDATE ref.CL_TPS_TRAVAIL_JOUR
            SET DtDebutValidite=@DtDebutValidite,
                DtFinValidite=@DtFinValidite,
                TpsTravailJour=@TpsTravailJour,
                Commentaire=@Commentaire
            WHERE (IdTpsTravailJour=@IdTpsTravailJour);

     IF (@MODE='D')
            DELETE FROM ref.CL_TPS_TRAVAIL_JOUR
            WHERE (IdTpsTravailJour=@IdTpsTravailJour);

END");

            // Returns the setting valid at @DtRech: the start is inclusive, the end exclusive, and
            // a NULL end means open. Without overlapping periods this gives at most one row.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_get_CL_TPS_TRAVAIL_JOUR_DtRech
       @DtRech datetime
AS
BEGIN
  SELECT *
  FROM ref.CL_TPS_TRAVAIL_JOUR
  WHERE (DtDebutValidite<=@DtRech) AND
        ((DtFinValidite IS NULL) OR (DtFinValidite>@DtRech));
END");

            // Single period by identity key.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_get_CL_TPS_TRAVAIL_JOUR_Id
       @IdTpsTravailJour int
AS
BEGIN
  SELECT *
  FROM ref.CL_TPS_TRAVAIL_JOUR
  WHERE IdTpsTravailJour=@IdTpsTravailJour;
END");

            // Same overlap logic as sp_getchevauchement_EQUA_COMMUNE but without a code filter, so
            // any other period in the table can conflict. A NULL id becomes -1 so that inserts
            // compare against all rows. Closed bounds are inclusive: an existing period ending on
            // the new start date counts as 1.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_getchevauchement_CL_TPS_TRAVAIL_JOUR
       @IdTpsTravailJour int,
       @DtDebutValidite datetime,
       @DtFinValidite datetime
AS
BEGIN

     IF (@IdTpsTravailJour Is Null) SET @IdTpsTravailJour=-1;

     IF (@DtFinValidite is Null)
          BEGIN
               SELECT count(*)
               FROM ref.CL_TPS_TRAVAIL_JOUR
               WHERE ((IdTpsTravailJour<>@IdTpsTravailJour) AND (DtDebutValidite>=@DtDebutValidite))
                  OR ((IdTpsTravailJour<>@IdTpsTravailJour) AND (DtFinValidite>=@DtDebutValidite))
                  OR ((IdTpsTravailJour<>@IdTpsTravailJour) AND (DtFinValidite Is Null))
          END
     ELSE
          BEGIN
               SELECT count(*)
               FROM ref.CL_TPS_TRAVAIL_JOUR
               WHERE ((IdTpsTravailJour<>@IdTpsTravailJour) AND (DtDebutValidite<=@DtFinValidite) AND (DtFinValidite>=@DtDebutValidite) )
                  OR ((IdTpsTravailJour<>@IdTpsTravailJour) AND (DtDebutValidite<=@DtFinValidite) AND (DtFinValidite Is Null))
          END

END");

            // Whole timeline, oldest period first.
            EnqueueWithInfo(
@"CREATE PROCEDURE ref.sp_getcol_CL_TPS_TRAVAIL_JOUR_All
AS
BEGIN
  SELECT *
  FROM ref.CL_TPS_TRAVAIL_JOUR
  ORDER BY DtDebutValidite ASC;
END");
        }
    }
}
