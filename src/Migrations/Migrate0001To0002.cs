using System;
using GallaTor.Data;
using GallaTor.Data.SqlServer;

namespace Lordaren.Ede.Data.Migrations;

/// <summary>
/// Classe chargée de migrer la base de 0.0.0.1 vers 0.0.0.2
/// </summary>
/// <seealso cref="Lordaren.Ede.Data.Migrations" />
internal class Migrate0001To0002 : BaseSqlServerDapperUpdater
{
    /// <summary>
    /// Initialise une nouvelle instance de la classe <see cref="Migrate0001To0002" />.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    public Migrate0001To0002(
        IServiceProvider serviceProvider) : 
        base(Core.Data.LordarenDatabases.EdeNew, serviceProvider)
    {
        AddNeighborDbRequirement(Core.Data.LordarenDatabases.Elevage, 2);
    }

    /// <summary>
    /// Collecte la liste des commandes SQL à jouer
    /// </summary>
    protected override void FillSqlCommands()
    {
        Create_Remotes();

        EnqueueCreateSchema("arsoe");

        Create_REF_ABO_INTERNET();
        Create_REF_ARSOE_DIVERS();
        Create_REF_CC_BOVINS();
        Create_Procedures();
    }

    #region Remotes

    private void Create_Remotes()
    {
        var dbElevage = DBStore.DatabaseName(Core.Data.LordarenDatabases.Elevage);

        EnqueueCreateSynonym("remote", dbElevage, "ref", "TYPE_ABO_INTERNET");
        EnqueueCreateSynonym("remote", dbElevage, "ref", "ARSOE_REF_DIVERS");
        EnqueueCreateSynonym("remote", dbElevage, "ref", "TYPE_CC_BOVINS");
    }
    #endregion

    #region REF_ABO_INTERNET

    private void Create_REF_ABO_INTERNET()
    {
        // SELECT * binds the view to the remote columns present when it is created. Columns added
        // later appear only after the view is refreshed or recreated.
        EnqueueWithInfo(
$@"CREATE VIEW arsoe.REF_ABO_INTERNET
AS
  SELECT *
  FROM remote.ref_TYPE_ABO_INTERNET;");
    }
    #endregion

    #region REF_ARSOE_DIVERS

    private void Create_REF_ARSOE_DIVERS()
    {
        EnqueueWithInfo(
$@"CREATE VIEW arsoe.REF_ARSOE_DIVERS
AS
  SELECT *
  FROM remote.ref_ARSOE_REF_DIVERS;");
    }
    #endregion

    #region REF_CC_BOVINS

    private void Create_REF_CC_BOVINS()
    {
        EnqueueWithInfo(
$@"CREATE VIEW arsoe.REF_CC_BOVINS
AS
  SELECT *
  FROM remote.ref_TYPE_CC_BOVINS;");
    }
    #endregion


    #region PROCEDURES

    private void Create_Procedures()
    {
        EnqueueWithInfo(
$@"CREATE PROCEDURE arsoe.sp_get_REF_ARSOE_DIVERS
       @CodeRef char(6),
       @ValRef varchar(4)
AS
BEGIN
  SELECT *
  FROM arsoe.REF_ARSOE_DIVERS
  WHERE ((CodeRef=@CodeRef) AND (ValRef=@ValRef))
END");

        // Returns every value for one @CodeRef, ordered by Ordre. sp_get above narrows the result
        // to a single value with @ValRef.
        EnqueueWithInfo(
$@"CREATE PROCEDURE arsoe.sp_getcol_REF_ARSOE_DIVERS
       @CodeRef char(6)
AS
BEGIN
  SELECT *
  FROM arsoe.REF_ARSOE_DIVERS
  WHERE CodeRef=@CodeRef ORDER BY Ordre ASC
END");
    }
    #endregion
}
