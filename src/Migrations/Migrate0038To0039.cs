/*
 * Sets up, in the EdeNew database, read access and write procedures for five MAJIC tables kept in
 * the InfraElevage database. FillSqlCommands queues the work in a fixed order. Synonyms under the
 * remote schema come first. Then come progs views that read through those synonyms and rename the
 * key columns. Last come the procedures for each table. The get and getcol procedures read only
 * through the views. Each Action procedure writes through the synonyms using the underlying column
 * names, so a rename in a view must be mirrored in the matching Action procedure.
 */
using GallaTor.Data.SqlServer;
using Lordaren.Core.Data;
using System;

namespace Lordaren.Ede.Data.Migrations
{
  class Migrate0038To0039 : BaseSqlServerDapperUpdater
  {
    public Migrate0038To0039(IServiceProvider serviceProvider)
      : base(LordarenDatabases.EdeNew,
             serviceProvider)
    {
      // Declares a dependency on the InfraElevage database with the value 13; the synonyms built
      // in Create_Remotes resolve their names in that database.
      AddNeighborDbRequirement(LordarenDatabases.InfraElevage, 13);
    }//Constructor

    protected override void FillSqlCommands()
    {
      // Order matters: CREATE VIEW checks that the objects it selects from exist when it runs, so
      // the synonyms must be queued before the views, and the procedures that read the views come
      // after both.
      Create_Remotes();
      Create_Views();
      Create_MAJIC_PROG_REF_Procedures();
      Create_MAJIC_PROG_Procedures();
      Create_MAJIC_ELEMENTS_Procedures();
      Create_MAJIC_TABLES_Procedures();
      Create_MAJIC_INTRUCTIONSQL_Procedures();
    }//FillSqlCommands

    void Create_Remotes()
    {
      // The database name is looked up through DBStore rather than written into the SQL, so the
      // synonyms follow whatever name DBStore reports for InfraElevage.
      var dbName = DBStore.DatabaseName(LordarenDatabases.InfraElevage);

      // Each call names one table of the majic schema in that database; the views and procedures
      // below reach these tables under names of the form remote.majic_<table>, so a table added
      // here has to be referenced that way there.
      EnqueueCreateSynonym(refn: "remote", dbn: dbName, schn: "majic", tbl: "ELEMENTS");
      EnqueueCreateSynonym(refn: "remote", dbn: dbName, schn: "majic", tbl: "INSTRUCTIONS");
      EnqueueCreateSynonym(refn: "remote", dbn: dbName, schn: "majic", tbl: "PROGRAMMES");
      EnqueueCreateSynonym(refn: "remote", dbn: dbName, schn: "majic", tbl: "PROG_ELEMENTS");
      EnqueueCreateSynonym(refn: "remote", dbn: dbName, schn: "majic", tbl: "TABLES");
    }//Create_Remotes

    void Create_Views()
    {
      // Exposes Id as IdProg; this char(2) key is what the PROG_REF procedures filter and sort by.
      EnqueueWithInfo(@"CREATE VIEW progs.MAJIC_PROG_REF
AS
  SELECT Id AS IdProg,
         Description
  FROM remote.majic_PROGRAMMES;");

      // Link view between programmes and elements: ProgrammeId and ElementId are renamed CdProg
      // and CdElement, matching the parameter names of the MAJIC_PROG procedures.
      EnqueueWithInfo(@"CREATE VIEW progs.MAJIC_PROG
AS
  SELECT ProgrammeId AS CdProg,
         ElementId AS CdElement
  FROM remote.majic_PROG_ELEMENTS;");

      // Only Id is renamed, to IdElement; every other column keeps its name, so the Action
      // procedure can set them one to one.
      EnqueueWithInfo(@"CREATE VIEW progs.MAJIC_ELEMENTS
AS
  SELECT Id AS IdElement,
         TypePanel,
         TitreLabel,
         TitreElement,
         NumColonne,
         NumLigne,
         Description,
         ProcDebut,
         DtMaj,
         NbEnr,
         TpsExec,
         ProcFin,
         ModeRechargement,
         BDProcDebut,
         BDProcFin
  FROM remote.majic_ELEMENTS;");

      // Besides renaming Id and ElementId, this view exposes CondEffacement as SqlEffacement;
      // Action_MAJIC_TABLES maps @SqlEffacement back to CondEffacement when writing.
      EnqueueWithInfo(@"CREATE VIEW progs.MAJIC_TABLES
AS
  SELECT Id AS IdTable,
         ElementId AS CdElement,
         TitreTable,
         ProcDebut,
         ProcChargement,
         CondEffacement AS SqlEffacement,
         NomTableLocale,
         ProcFin,
         DtMaj,
         NbEnr,
         TpsExec,
         ModeEffacement,
         BDLocale
  FROM remote.majic_TABLES;");

      // TableId and DbConnexion are exposed as CdTable and CdConnexion; the Action procedure
      // writes them back under their original names.
      EnqueueWithInfo(@"CREATE VIEW progs.MAJIC_INSTRUCTIONSQL
AS
  SELECT Id AS IdInstructionSql,
         TableId AS CdTable,
         DbConnexion AS CdConnexion,
         SqlText,
         Ordre,
         AvecDepartement,
         Departement,
         DtMaj,
         NbEnr,
         TpsExec,
         TimeOut
  FROM remote.majic_INSTRUCTIONS;");
    }//Create_Views

    void Create_MAJIC_PROG_REF_Procedures()
    {
      //Procédures MAJIC_PROG_REF -----------------------------------------------
      EnqueueWithInfo(@"CREATE PROCEDURE progs.sp_get_MAJIC_PROG_REF
       @IdProg char(2)
AS
BEGIN
  SELECT * FROM progs.MAJIC_PROG_REF
  WHERE IdProg=@IdProg;
END");

      EnqueueWithInfo(@"CREATE PROCEDURE progs.sp_getcol_MAJIC_PROG_REF
AS
BEGIN
  SELECT * FROM progs.MAJIC_PROG_REF
  ORDER BY IdProg;
END");

      // The three IF statements are independent, so a @MODE other than 'I', 'U' or 'D' changes
      // nothing and raises no error. The caller supplies the char(2) Id on insert, because nothing
      // here generates it. On insert, UCre and UMaj both get @UserId, and DCre and DMaj both get
      // GETDATE(). On update, only UMaj and DMaj change.
      EnqueueWithInfo(@"CREATE PROCEDURE progs.Action_MAJIC_PROG_REF
       @MODE char(1),
       @IdProg char(2),
       @Description varchar(100),
       @UserId int
AS
BEGIN

     IF (@MODE='I')
            INSERT INTO remote.majic_PROGRAMMES
                   (Id,
                    Description,
                    UCre,
                    DCre,
                    UMaj,
                    DMaj)
            VALUES
                   (@IdProg,
                    @Description,
                    @UserId,
                    GETDATE(),
                    @UserId,
                    GETDATE());

      IF (@MODE='U')
            UPDATE remote.majic_PROGRAMMES
            SET Description = @Description,
                UMaj = @UserId,
                DMaj = GETDATE()
            WHERE Id = @IdProg;

      IF (@MODE='D')
            DELETE FROM remote.majic_PROGRAMMES
            WHERE Id = @IdProg;

END");
    }//Create_MAJIC_PROG_REF_Procedures

    void Create_MAJIC_PROG_Procedures()
    {
      //Procédures MAJIC_PROG ----------------------------------------------------
      EnqueueWithInfo(@"CREATE PROCEDURE progs.sp_get_MAJIC_PROG
       @CdElement int,
       @CdProg char(2)
AS
BEGIN
  SELECT * FROM progs.MAJIC_PROG
  WHERE ((CdElement=@CdElement) AND (CdProg=@CdProg));
END");

      EnqueueWithInfo(@"CREATE PROCEDURE progs.sp_getcol_MAJIC_PROG_Element
       @CdElement int
AS
BEGIN
  SELECT * FROM progs.MAJIC_PROG
  WHERE CdElement=@CdElement
  ORDER BY CdProg;
END");

      // Returns the elements of one programme joined to their element details, plus the elements
      // of programme 'NX' when @WithNX=1. For example, @CdProg='AB' with @WithNX=0 gives only AB
      // rows, while @WithNX=1 gives AB and NX rows together. Rows are sorted by NumColonne, then
      // NumLigne. SELECT * here returns the columns of both views, so CdElement and IdElement both
      // appear.
      EnqueueWithInfo(@"CREATE PROCEDURE progs.sp_getcol_MAJIC_PROG_Programme
       @CdProg char(2),
       @WithNX bit
AS
BEGIN
  SELECT * FROM progs.MAJIC_PROG
  INNER JOIN progs.MAJIC_ELEMENTS ON (progs.MAJIC_PROG.CdElement = progs.MAJIC_ELEMENTS.IdElement)
  WHERE (
         (CdProg=@CdProg)
         OR
         ((CdProg='NX') AND (@WithNX=1))
        )
  ORDER BY NumColonne ASC, NumLigne ASC;
END");

      // Only 'I' and 'D' are handled, so 'U' or any other mode changes nothing. A link is
      // identified by its programme and element pair, which is why the delete matches on both.
      EnqueueWithInfo(@"CREATE PROCEDURE progs.Action_MAJIC_PROG
       @MODE char(1),
       @CdProg char(2),
       @CdElement int,
       @UserId int
AS
BEGIN

     IF (@MODE='I')
            INSERT INTO remote.majic_PROG_ELEMENTS
                   (ProgrammeId,
                   ElementId,
                   UCre,
                   DCre,
                   UMaj,
                   DMaj)
            VALUES
                   (@CdProg,
                   @CdElement,
                   @UserId,
                   GETDATE(),
                   @UserId,
                   GETDATE());

      IF (@MODE='D')
            DELETE FROM remote.majic_PROG_ELEMENTS
            WHERE ((ProgrammeId = @CdProg)
            AND (ElementId = @CdElement));

END");
    }//Create_MAJIC_PROG_Procedures

    void Create_MAJIC_ELEMENTS_Procedures()
    {//Procédures MAJIC_ELEMENTS ------------------------------------------------------
      EnqueueWithInfo(@"CREATE PROCEDURE progs.sp_get_MAJIC_ELEMENTS
       @IdElement int
AS
BEGIN
  SELECT * FROM progs.MAJIC_ELEMENTS
  WHERE IdElement=@IdElement;
END");

      // Sorted by NumColonne then NumLigne, the same column-then-row order used by
      // sp_getcol_MAJIC_PROG_Programme.
      EnqueueWithInfo(@"CREATE PROCEDURE progs.sp_getcol_MAJIC_ELEMENTS
AS
BEGIN
  SELECT * FROM progs.MAJIC_ELEMENTS
  ORDER BY NumColonne, NumLigne;
END");

      // On 'I', the Id column is left out of the insert and @IdElement is set from
      // SCOPE_IDENTITY(), so the caller reads the new id back from the OUTPUT parameter. On 'U'
      // and 'D', @IdElement is an input that selects the row. The update overwrites every column,
      // so a caller must pass the current values of any fields it does not mean to change.
      EnqueueWithInfo(@"CREATE PROCEDURE progs.Action_MAJIC_ELEMENTS
       @MODE char(1),
       @IdElement int OUTPUT,
       @TypePanel char(1),
       @TitreLabel varchar(15),
       @TitreElement varchar(7),
       @NumColonne tinyint,
       @NumLigne tinyint,
       @Description varchar(50),
       @ProcDebut varchar(100),
       @ProcFin varchar(100),
       @DtMaj datetime,
       @NbEnr int,
       @TpsExec bigint,
       @ModeRechargement tinyint,
       @BDProcDebut varchar(30),
       @BDProcFin varchar(30),
       @UserId int
AS
BEGIN

       IF (@MODE='I')
       BEGIN
            INSERT INTO remote.majic_ELEMENTS
                   (TypePanel,
                    TitreLabel,
                    TitreElement,
                    NumColonne,
                    NumLigne,
                    Description,
                    ProcDebut,
                    DtMaj,
                    NbEnr,
                    TpsExec,
                    ProcFin,
                    ModeRechargement,
                    BDProcDebut,
                    BDProcFin,
                    UCre,
                    DCre,
                    UMaj,
                    DMaj)
            VALUES
                   (@TypePanel,
                    @TitreLabel,
                    @TitreElement,
                    @NumColonne,
                    @NumLigne,
                    @Description,
                    @ProcDebut,
                    @DtMaj,
                    @NbEnr,
                    @TpsExec,
                    @ProcFin,
                    @ModeRechargement,
                    @BDProcDebut,
                    @BDProcFin,
                    @UserId,
                    GETDATE(),
                    @UserId,
                    GETDATE());
            SET @IdElement = SCOPE_IDENTITY();
       END

       IF (@MODE='U')
            UPDATE remote.majic_ELEMENTS
            SET TypePanel=@TypePanel,
                TitreLabel=@TitreLabel,
                TitreElement=@TitreElement,
                NumColonne=@NumColonne,
                NumLigne=@NumLigne,
                Description=@Description,
                ProcDebut=@ProcDebut,
                ProcFin=@ProcFin,
                DtMaj=@DtMaj,
                NbEnr=@NbEnr,
                TpsExec=@TpsExec,
                ModeRechargement=@ModeRechargement,
                BDProcDebut=@BDProcDebut,
                BDProcFin=@BDProcFin,
                UMaj=@UserId,
                DMaj=GETDATE()
            WHERE Id=@IdElement;

       IF (@MODE='D')
            DELETE FROM remote.majic_ELEMENTS
            WHERE Id=@IdElement;

END");
    }//Create_MAJIC_ELEMENTS_Procedures

    void Create_MAJIC_TABLES_Procedures()
    {
      //Procédures MAJIC_TABLES ---------------------------------------------------------
      EnqueueWithInfo(@"CREATE PROCEDURE progs.sp_get_MAJIC_TABLES
       @IdTable int
AS
BEGIN
  SELECT * FROM progs.MAJIC_TABLES
  WHERE IdTable=@IdTable;
END");

      // Lists the tables attached to one element, ordered by IdTable.
      EnqueueWithInfo(@"CREATE PROCEDURE progs.sp_getcol_MAJIC_TABLES_Element
       @CdElement int
AS
BEGIN
  SELECT * FROM progs.MAJIC_TABLES
  WHERE CdElement=@CdElement
  ORDER BY IdTable;
END");

      EnqueueWithInfo(@"CREATE PROCEDURE progs.sp_getcol_MAJIC_TABLES
AS
BEGIN
  SELECT * FROM progs.MAJIC_TABLES
  ORDER BY IdTable;
END");

      // Follows the same pattern as Action_MAJIC_ELEMENTS: the new id comes back in @IdTable on
      // insert, and @IdTable selects the row on update or delete. @CdElement and @SqlEffacement
      // are written to ElementId and CondEffacement, the base names behind the view aliases.
      // Because the update also sets ElementId, it can move a table to another element.
      EnqueueWithInfo(@"CREATE PROCEDURE progs.Action_MAJIC_TABLES
       @MODE char(1),
       @IdTable int OUTPUT,
       @CdElement int,
       @TitreTable varchar(30),
       @ProcDebut varchar(100),
       @ProcChargement varchar(100),
       @SqlEffacement varchar(1000),
       @NomTableLocale varchar(30),
       @ProcFin varchar(100),
       @DtMaj datetime,
       @NbEnr int,
       @TpsExec bigint,
       @ModeEffacement tinyint,
       @BDLocale varchar(30),
       @UserId int
AS
BEGIN

       IF (@MODE='I')
       BEGIN
            INSERT INTO remote.majic_TABLES
                   (ElementId,
                    TitreTable,
                    ProcDebut,
                    ProcChargement,
                    CondEffacement,
                    NomTableLocale,
                    ProcFin,
                    DtMaj,
                    NbEnr,
                    TpsExec,
                    ModeEffacement,
                    BDLocale,
                    UCre,
                    DCre,
                    UMaj,
                    DMaj)
            VALUES
                   (@CdElement,
                    @TitreTable,
                    @ProcDebut,
                    @ProcChargement,
                    @SqlEffacement,
                    @NomTableLocale,
                    @ProcFin,
                    @DtMaj,
                    @NbEnr,
                    @TpsExec,
                    @ModeEffacement,
                    @BDLocale,
                    @UserId,
                    GETDATE(),
                    @UserId,
                    GETDATE());
            SET @IdTable = SCOPE_IDENTITY();
       END

       IF (@MODE='U')
            UPDATE remote.majic_TABLES
            SET ElementId=@CdElement,
                TitreTable=@TitreTable,
                ProcDebut=@ProcDebut,
                ProcChargement=@ProcChargement,
                CondEffacement=@SqlEffacement,
                NomTableLocale=@NomTableLocale,
                ProcFin=@ProcFin,
                DtMaj=@DtMaj,
                NbEnr=@NbEnr,
                TpsExec=@TpsExec,
                ModeEffacement=@ModeEffacement,
                BDLocale=@BDLocale,
                UMaj=@UserId,
                DMaj=GETDATE()
            WHERE Id=@IdTable;

       IF (@MODE='D')
            DELETE FROM remote.majic_TABLES
            WHERE Id=@IdTable;

END");
    }//Create_MAJIC_TABLES_Procedures

    void Create_MAJIC_INTRUCTIONSQL_Procedures()
    {
      //Procédures MAJIC_INTRUCTIONSQL ----------------------------------------------------
      EnqueueWithInfo(@"CREATE PROCEDURE progs.sp_get_MAJIC_INSTRUCTIONSQL
       @IdInstructionSql int
AS
BEGIN
  SELECT * FROM progs.MAJIC_INSTRUCTIONSQL
  WHERE IdInstructionSql=@IdInstructionSql;
END");

      // Instructions of one table come back in Ordre sequence; nothing here keeps Ordre unique, so
      // rows with equal values come back in no fixed order.
      EnqueueWithInfo(@"CREATE PROCEDURE progs.sp_getcol_MAJIC_INSTRUCTIONSQL_Table
       @CdTable int
AS
BEGIN
  SELECT * FROM progs.MAJIC_INSTRUCTIONSQL
  WHERE CdTable=@CdTable
  ORDER BY Ordre;
END");

      // Uses the same I/U/D pattern and returns the new id through @IdInstructionSql on insert;
      // @CdTable and @CdConnexion land in TableId and DbConnexion.
      EnqueueWithInfo(@"CREATE PROCEDURE progs.Action_MAJIC_INSTRUCTIONSQL
       @MODE char(1),
       @IdInstructionSql int OUTPUT,
       @CdTable int,
       @CdConnexion int,
       @SqlText varchar(1000),
       @Ordre int,
       @AvecDepartement bit,
       @Departement tinyint,
       @DtMaj datetime,
       @NbEnr int,
       @TpsExec bigint,
       @TimeOut int,
       @UserId int
AS
BEGIN

       IF (@MODE='I')
       BEGIN
            INSERT INTO remote.majic_INSTRUCTIONS
                   (TableId,
                    DbConnexion,
                    SqlText,
                    Ordre,
                    AvecDepartement,
                    Departement,
                    DtMaj,
                    NbEnr,
                    TpsExec,
                    TimeOut,
                    UCre,
                    DCre,
                    UMaj,
                    DMaj)
            VALUES
                   (@CdTable,
                    @CdConnexion,
                    @SqlText,
                    @Ordre,
                    @AvecDepartement,
                    @Departement,
                    @DtMaj,
                    @NbEnr,
                    @TpsExec,
                    @TimeOut,
                    @UserId,
                    GETDATE(),
                    @UserId,
                    GETDATE());
            SET @IdInstructionSql = SCOPE_IDENTITY();
       END

       IF (@MODE='U')
            UPDATE remote.majic_INSTRUCTIONS
            SET TableId=@CdTable,
                DbConnexion=@CdConnexion,
                SqlText=@SqlText,
                Ordre=@Ordre,
                AvecDepartement=@AvecDepartement,
                Departement=@Departement,
                DtMaj=@DtMaj,
                NbEnr=@NbEnr,
                TpsExec=@TpsExec,
                TimeOut=@TimeOut,
                UMaj=@UserId,
                DMaj=GETDATE()
            WHERE Id=@IdInstructionSql;

       IF (@MODE='D')
            DELETE FROM remote.majic_INSTRUCTIONS
            WHERE Id=@IdInstructionSql;

END");
    }//Create_MAJIC_INTRUCTIONSQL_Procedures
  }//Class Migrate0038To0039
}
