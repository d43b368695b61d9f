using System;
using GallaTor.Data;
using GallaTor.Data.SqlServer;

namespace Lordaren.Ede.Data.Migrations;

/// <summary>
/// Classe chargée de migrer la base de 0.0.0.0 vers 0.0.0.1
/// </summary>
/// <seealso cref="Lordaren.Ede.Data.Migrations" />
internal class Migrate0000To0001 : BaseSqlServerDapperUpdater
{
    /// <summary>
    /// Initialise une nouvelle instance de la classe <see cref="Migrate0000To0001" />.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    public Migrate0000To0001(
        IServiceProvider serviceProvider) : 
        base(Core.Data.LordarenDatabases.EdeNew, serviceProvider)
    {
        // Registers InfraElevage as a database this step depends on, since every synonym built in
        // Create_Remotes points into it.
        AddNeighborDbRequirement(Core.Data.LordarenDatabases.InfraElevage, 1);
    }

    /// <summary>
    /// Collecte la liste des commandes SQL à jouer
    /// </summary>
    protected override void FillSqlCommands()
    {
        // CREATE USER ... FOR LOGIN fails on SQL Server unless the matching server login already
        // exists.
        Add_Users();

        // The remote schema must exist before Create_Remotes puts synonyms in it, and the synonyms
        // must exist before the progs views, because SQL Server rejects a CREATE VIEW whose source
        // object is missing.
        EnqueueCreateSchema("remote", "dbo");
        Create_Remotes();

        // Views come before the procedures that read them: AUTH_DROITAFFECTE and AUTH_PROFILS
        // precede the AUTH_TYPEDROITS procedures, and AUTH_USERPROFILS precedes the AUTH_USERS
        // procedures.
        EnqueueCreateSchema(schema: "progs");
        Create_AUTH_APPLICATION();
        Create_AUTH_DROITAFFECTE();
        Create_AUTH_PROFILS();
        Create_AUTH_TYPEDROITS();
        Create_AUTH_USERPROFILS();
        Create_AUTH_USERS();
    }

    #region Users

    private void Add_Users()
    {
        // Only this first account gets db_datawriter; the two accounts below get db_datareader
        // alone.
        Enqueue("CREATE USER gestipg_v5 FOR LOGIN [gestipg_v5] WITH DEFAULT_SCHEMA = dbo;");
        Enqueue("ALTER ROLE db_datareader ADD MEMBER gestipg_v5;");
        Enqueue("ALTER ROLE db_datawriter ADD MEMBER gestipg_v5;");

        Enqueue("CREATE USER elevageAlsace FOR LOGIN [elevageAlsace] WITH DEFAULT_SCHEMA = dbo;");
        Enqueue("ALTER ROLE db_datareader ADD MEMBER elevageAlsace;");

        Enqueue("CREATE USER gdsAlsace FOR LOGIN [gdsAlsace] WITH DEFAULT_SCHEMA = dbo;");
        Enqueue("ALTER ROLE db_datareader ADD MEMBER gdsAlsace;");
    }
    #endregion

    #region Remotes

    private void Create_Remotes()
    {
        // Resolves the InfraElevage database name through DBStore, so the synonyms target that
        // name rather than a fixed one.
        var dbInfra = DBStore.DatabaseName(Core.Data.LordarenDatabases.InfraElevage);

        // The views read these synonyms as remote.auth_<table>, for example
        // remote.auth_APPLICATIONS, so renaming an entry here means changing every view that reads
        // it.
        EnqueueCreateSynonym("remote", dbInfra, "auth", "APPLICATIONS");
        EnqueueCreateSynonym("remote", dbInfra, "auth", "PERMISSIONS");
        EnqueueCreateSynonym("remote", dbInfra, "auth", "ROLES");
        EnqueueCreateSynonym("remote", dbInfra, "auth", "RESSOURCES");
        EnqueueCreateSynonym("remote", dbInfra, "auth", "USER_ROLES");
        EnqueueCreateSynonym("remote", dbInfra, "auth", "USERS");
    }
    #endregion

    #region AUTH_APPLICATION

    private void Create_AUTH_APPLICATION()
    {
        EnqueueWithInfo(
$@"CREATE VIEW progs.AUTH_APPLICATION
AS
  SELECT Id AS IdApplication,
         Nom,
         Code AS CodeApplication
  FROM remote.auth_APPLICATIONS;");

        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_get_AUTH_APPLICATION
       @IdApplication int
AS
BEGIN
  SELECT * FROM progs.AUTH_APPLICATION
  WHERE IdApplication=@IdApplication;
END");

        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_getcol_AUTH_APPLICATION
AS
BEGIN
  SELECT * FROM progs.AUTH_APPLICATION;
END");

        // Returns a count, not a flag: 0 means no application uses @CodeApplication.
        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_getexists_AUTH_APPLICATION
       @CodeApplication varchar(10)
AS
BEGIN
     SELECT count(*)
     FROM progs.AUTH_APPLICATION
     WHERE CodeApplication=@CodeApplication;
END");
    }
    #endregion

    #region AUTH_DROITAFFECTE

    private void Create_AUTH_DROITAFFECTE()
    {
        // CdApplication and CdTypeDroit come from the joined resource, not from the role. The
        // inner join drops any permission whose RessourceId matches no resource. CdTypeDroit holds
        // the resource Code, the same value AUTH_TYPEDROITS exposes as IdTypeDroit.
        EnqueueWithInfo(
$@"CREATE VIEW progs.AUTH_DROITAFFECTE
AS
  SELECT p.Id AS IdDroitAffecte,
         p.RoleId AS CdProfil,
         r.ApplicationId AS CdApplication,
         r.Code AS CdTypeDroit,
         p.Acces,
         p.Visualisation,
         p.Execution,
         p.Ajout,
         p.Modification,
         p.Suppression
  FROM remote.auth_PERMISSIONS p
  INNER JOIN remote.auth_RESSOURCES r ON (p.RessourceId=r.Id);");

        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_get_AUTH_DROITAFFECTE
       @IdDroitAffecte int
AS
BEGIN
  SELECT * FROM progs.AUTH_DROITAFFECTE
  WHERE IdDroitAffecte=@IdDroitAffecte;
END");

        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_getcol_AUTH_DROITAFFECTE_All
AS
BEGIN
  SELECT * FROM progs.AUTH_DROITAFFECTE;
END");

        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_getcol_AUTH_DROITAFFECTE_Profil
       @CdProfil int
AS
BEGIN
  SELECT * FROM progs.AUTH_DROITAFFECTE
  WHERE CdProfil=@CdProfil;
END");

        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_getcol_AUTH_DROITAFFECTE_TypeDroit
       @CdTypeDroit varchar(50),
       @CdApplication int
AS
BEGIN
  SELECT * FROM progs.AUTH_DROITAFFECTE
  WHERE ((CdApplication=@CdApplication) AND (CdTypeDroit=@CdTypeDroit));
END");

        // Counts the permissions using a rights type within one application; 0 means no profile is
        // granted that type.
        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_getused_AUTH_TYPEDROITS
       @CdTypeDroit varchar(50),
       @CdApplication int
AS
BEGIN
     SELECT count(*)
     FROM progs.AUTH_DROITAFFECTE
     WHERE ((CdTypeDroit=@CdTypeDroit) AND (CdApplication=@CdApplication));
END");
    }
    #endregion

    #region AUTH_PROFILS

    private void Create_AUTH_PROFILS()
    {
        EnqueueWithInfo(
$@"CREATE VIEW progs.AUTH_PROFILS
AS
  SELECT Id AS IdProfil,
         ApplicationId AS CdApplication,
         Code AS NomProfil
  FROM remote.auth_ROLES;");

        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_get_AUTH_PROFILS
       @IdProfil int
AS
BEGIN
  SELECT * FROM progs.AUTH_PROFILS
  WHERE IdProfil=@IdProfil;
END");

        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_getcol_AUTH_PROFILS_All
AS
BEGIN
  SELECT * FROM progs.AUTH_PROFILS;
END");

        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_getcol_AUTH_PROFILS_Application
       @CdApplication int
AS
BEGIN
  SELECT * FROM progs.AUTH_PROFILS
  WHERE CdApplication=@CdApplication;
END");

        // Counts other profiles of the same application named @NomProfil, leaving out the row
        // whose id is @IdProfil so a profile being renamed does not count itself.
        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_getexists_AUTH_PROFIL
       @IdProfil int,
       @CdApplication int,
       @NomProfil varchar(50)
AS
BEGIN
     SELECT COUNT(*)
     FROM progs.AUTH_PROFILS
     WHERE ((CdApplication=@CdApplication) AND (NomProfil=@NomProfil)
            AND
            (IdProfil<>@IdProfil));
END");
    }
    #endregion

    #region AUTH_TYPEDROITS

    private void Create_AUTH_TYPEDROITS()
    {
        // Code becomes IdTypeDroit, so a rights type is identified by its code together with its
        // application.
        EnqueueWithInfo(
$@"CREATE VIEW progs.AUTH_TYPEDROITS
AS
  SELECT Code AS IdTypeDroit,
         ApplicationId AS CdApplication,
         Libelle
  FROM remote.auth_RESSOURCES;");

        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_get_AUTH_TYPEDROITS
       @IdTypeDroit varchar(50),
       @CdApplication int
AS
BEGIN
  SELECT * FROM progs.AUTH_TYPEDROITS
  WHERE ((IdTypeDroit=@IdTypeDroit) AND (CdApplication=@CdApplication));
END");

        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_getcol_AUTH_TYPEDROITS_All
AS
BEGIN
  SELECT * FROM progs.AUTH_TYPEDROITS;
END");

        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_getcol_AUTH_TYPEDROITS_CdApplication
       @CdApplication int
AS
BEGIN
  SELECT * FROM progs.AUTH_TYPEDROITS
  WHERE CdApplication=@CdApplication;
END");

        // Lists the rights types of @CdApplication not yet granted to @CdProfil. The right join
        // keeps every type of the application, and a NULL IdDroitAffecte marks one with no
        // assignment. With types A, B and C where the profile holds only A, it returns B and C.
        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_getcol_AUTH_TYPEDROITS_DisponibleProfil
	@CdProfil int,
    @CdApplication int
AS
BEGIN

  SELECT TyDroit.*
  FROM (SELECT IdDroitAffecte, CdApplication, CdTypeDroit
        FROM progs.AUTH_DROITAFFECTE
        WHERE ((CdProfil=@CdProfil) AND (CdApplication=@CdApplication))
       ) AS Aff
  RIGHT JOIN (SELECT * FROM progs.AUTH_TYPEDROITS WHERE CdApplication=@CdApplication) AS TyDroit
  ON Aff.CdTypeDroit = TyDroit.IdTypeDroit
  WHERE Aff.IdDroitAffecte IS NULL;

END");

        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_getexists_AUTH_TYPEDROITS
       @IdTypeDroit varchar(50),
       @CdApplication int
AS
BEGIN
     SELECT count(*)
     FROM progs.AUTH_TYPEDROITS
     WHERE ((IdTypeDroit=@IdTypeDroit) AND (CdApplication=@CdApplication));
END");

        // Sums the references to an application across permissions, profiles and rights types.
        // With 4, 2 and 3 it returns 9, and 0 means nothing refers to it.
        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_getused_AUTH_APPLICATION
       @CdApplication int
AS
BEGIN

     DECLARE @Nb int = 0;

     SET @Nb = @Nb + (SELECT count(*)
                      FROM progs.AUTH_DROITAFFECTE
                      WHERE CdApplication=@CdApplication);


     SET @Nb = @Nb + (SELECT count(*)
                      FROM progs.AUTH_PROFILS
                      WHERE CdApplication=@CdApplication);

     SET @Nb = @Nb + (SELECT count(*)
                      FROM progs.AUTH_TYPEDROITS
                      WHERE CdApplication=@CdApplication);

     SELECT @Nb;

END");
    }
    #endregion

    #region AUTH_USERPROFILS

    private void Create_AUTH_USERPROFILS()
    {
        // IdUserProfil is computed as UserId*1000+RoleId, so user 12 with role 7 gives 12007. It
        // stays distinct per pair only while RoleId lies between 0 and 999: user 1 with role 1000
        // and user 2 with role 0 both give 2000.
        EnqueueWithInfo(
$@"CREATE VIEW progs.AUTH_USERPROFILS
AS
  SELECT ((UserId*1000)+RoleId) AS IdUserProfil,
         UserId AS CdUser,
         RoleId AS CdProfil
  FROM remote.auth_USER_ROLES;");

        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_get_AUTH_USERPROFILS
       @IdUserProfil int
AS
BEGIN
  SELECT * FROM progs.AUTH_USERPROFILS
  WHERE IdUserProfil=@IdUserProfil;
END");
        
        // Lists the profiles, across all applications, that @CdUser does not hold, using the same
        // right-join pattern.
        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_getcol_AUTH_PROFILS_DisponibleUser
	@CdUser int
AS
BEGIN

  SELECT p.*
  FROM (SELECT IdUserProfil, CdProfil
        FROM progs.AUTH_USERPROFILS
        WHERE CdUser=@CdUser
       ) AS Aff
  RIGHT JOIN progs.AUTH_PROFILS p
  ON Aff.CdProfil = p.IdProfil
  WHERE Aff.IdUserProfil IS NULL;

END");
        
        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_getcol_AUTH_PROFILS_User
	@CdUser int
AS
BEGIN

  SELECT p.*
  FROM progs.AUTH_PROFILS p
  INNER JOIN progs.AUTH_USERPROFILS up
  ON p.IdProfil=up.CdProfil
  WHERE up.CdUser=@CdUser;

END");

        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_getcol_AUTH_PROFILS_UserApplication
	@CdUser int,
    @CdApplication int
AS
BEGIN

  SELECT p.*
  FROM progs.AUTH_PROFILS p
  INNER JOIN progs.AUTH_USERPROFILS up
  ON p.IdProfil=up.CdProfil
  WHERE ((up.CdUser=@CdUser) AND (p.CdApplication=@CdApplication));

END");

        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_getcol_AUTH_USERPROFILS_All
AS
BEGIN
  SELECT * FROM progs.AUTH_USERPROFILS;
END");

        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_getcol_AUTH_USERPROFILS_CdProfil
       @CdProfil int
AS
BEGIN
  SELECT * FROM progs.AUTH_USERPROFILS
  WHERE CdProfil=@CdProfil;
END");

        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_getcol_AUTH_USERPROFILS_CdUser
       @CdUser int
AS
BEGIN
  SELECT * FROM progs.AUTH_USERPROFILS
  WHERE CdUser=@CdUser;
END");

        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_getused_AUTH_USERS
       @CdUser int
AS
BEGIN
     SELECT count(*)
     FROM progs.AUTH_USERPROFILS
     WHERE CdUser=@CdUser;
END");
    }
    #endregion

    #region AUTH_USERS

    private void Create_AUTH_USERS()
    {
        // Login is exposed as WindowsIdentity; the other columns keep their remote names.
        EnqueueWithInfo(
$@"CREATE VIEW progs.AUTH_USERS
AS
  SELECT Id AS IdUser,
         Active,
         Login AS WindowsIdentity,
         Domaine,
         NomCourt,
         Nom,
         Prenom,
         CdOrganisme,
         AllowedOrganismes,
         Courriel,
         IdentifiantOctagri
  FROM remote.auth_USERS;");

        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_get_AUTH_USERS
       @IdUser int
AS
BEGIN
  SELECT * FROM progs.AUTH_USERS
  WHERE IdUser=@IdUser;
END");
        
        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_getcol_AUTH_USERS_All
AS
BEGIN
  SELECT *
  FROM progs.AUTH_USERS
  ORDER BY Nom;
END");

        // Lists the users who lack @CdProfil, ordered by Nom.
        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_getcol_AUTH_USERS_DisponibleProfil
	@CdProfil int
AS
BEGIN

  SELECT u.*
  FROM (SELECT IdUserProfil, CdUser
        FROM progs.AUTH_USERPROFILS
        WHERE CdProfil=@CdProfil
       ) AS Aff
  RIGHT JOIN progs.AUTH_USERS u
  ON Aff.CdUser = u.IdUser
  WHERE Aff.IdUserProfil IS NULL
  ORDER BY u.Nom ASC;

END");

        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_getcol_AUTH_USERS_Profil
	@CdProfil int
AS
BEGIN

  SELECT u.*
  FROM progs.AUTH_USERS u
  INNER JOIN progs.AUTH_USERPROFILS p
  ON u.IdUser=p.CdUser
  WHERE p.CdProfil=@CdProfil
  ORDER BY u.Nom ASC;

END");

        // A match on either the login or the short name makes the count non-zero.
        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_getexists_AUTH_USERS
       @WindowsIdentity varchar(50),
       @NomCourt varchar(10)
AS
BEGIN
     SELECT count(*)
     FROM progs.AUTH_USERS
     WHERE ((WindowsIdentity=@WindowsIdentity) OR (NomCourt=@NomCourt));
END");

        EnqueueWithInfo(
$@"CREATE PROCEDURE progs.sp_getexists_AUTH_USERS_From_ID
       @IdUser int
AS
BEGIN
     SELECT count(*)
     FROM progs.AUTH_USERS
     WHERE IdUser=@IdUser;
END");
    }
    #endregion
}
