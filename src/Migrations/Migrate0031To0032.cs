/*
 * Schema migration for the EdeNew database. It makes objects from the Elevage database reachable
 * as synonyms in the remote schema, wraps each one in a pass-through view in the ede or gds
 * schema, and creates six read-only stored procedures that select breeder herds (cheptels) for
 * mass mailings and reminders. The constructor records requirements on three neighbor databases.
 * FillSqlCommands then enqueues the SQL in a fixed order, synonyms first, then views, then
 * procedures, because each view selects from a synonym. Every procedure only runs SELECTs and
 * returns one result set.
 */
using System;
using GallaTor.Data.SqlServer;
using GallaTor.Data;
using Lordaren.Core.Data;
using GallaTor.Core;

namespace Lordaren.Ede.Data.Migrations
{
    /// <summary>
    /// One migration step, 0031 to 0032. The base updater supplies the command queue, DBStore and
    /// the Enqueue helpers used below; this class only fills the queue.
    /// </summary>
    internal class Migrate0031To0032
        : BaseSqlServerDapperUpdater
    {
        /// <summary>
        /// The base constructor receives EdeNew as the database this migration targets. The three
        /// calls that follow add conditions on other databases, not on EdeNew.
        /// </summary>
        public Migrate0031To0032(IServiceProvider serviceProvider)
            : base(LordarenDatabases.EdeNew, serviceProvider)
        {
            // Each requirement pairs a neighbor database with a number: 12 for Elevage and
            // ArsoeIpg, and 1 for ArsoeCpb. Changing either the database or the number changes
            // which neighbor states this migration accepts.
            this.AddNeighborDbRequirement(LordarenDatabases.Elevage, 12);
            this.AddNeighborDbRequirement(LordarenDatabases.ArsoeIpg, 12);
            this.AddNeighborDbRequirement(LordarenDatabases.ArsoeCpb, 1);
        }

        /// <summary>
        /// Override that the base updater calls to collect this migration's SQL. The order of the
        /// three calls matters. The views refer to synonyms by name, so Create_Remotes must be
        /// enqueued before Create_Views. The procedures are independent of these views and come
        /// last.
        /// </summary>
        protected override void FillSqlCommands()
        {
            this.Create_Remotes();
            this.Create_Views();
            this.Create_Procedures();
        }

        /// <summary>
        /// Queues one synonym per Elevage object used by the views: six from the techeco schema and
        /// five from the gds schema.
        /// </summary>
        private void Create_Remotes()
        {
            // The physical Elevage database name comes from DBStore rather than a literal, so the
            // synonyms follow whatever name that store holds for Elevage in the current
            // environment.
            string sourceDbName_Elevage = this.DBStore.DatabaseName(LordarenDatabases.Elevage);

            // The views below read from remote.techeco_V_TECH_ECO_ALIM_DETAIL and similar names.
            // They expect each synonym to live in the remote schema under the source schema and
            // object name joined by an underscore. Renaming an argument here means changing the
            // matching FROM clause in Create_Views.
            this.EnqueueCreateSynonym("remote", sourceDbName_Elevage, "techeco", "V_TECH_ECO_ALIM_DETAIL");
            this.EnqueueCreateSynonym("remote", sourceDbName_Elevage, "techeco", "V_TECH_ECO_ALIM_DETAIL_REGROUP");
            this.EnqueueCreateSynonym("remote", sourceDbName_Elevage, "techeco", "V_TECH_ECO_ASSOLEMENT");
            this.EnqueueCreateSynonym("remote", sourceDbName_Elevage, "techeco", "V_TECH_ECO_IA");
            this.EnqueueCreateSynonym("remote", sourceDbName_Elevage, "techeco", "V_TECH_ECO_LAITERIE");
            this.EnqueueCreateSynonym("remote", sourceDbName_Elevage, "techeco", "V_TECH_ECO_REFLET");

            // Same pattern for the gds schema. For example, "gds" plus "V_INFO_BANCAIRE" is read
            // below as remote.gds_V_INFO_BANCAIRE.
            this.EnqueueCreateSynonym("remote", sourceDbName_Elevage, "gds", "V_ELEVEURS_BOVINS_EFFECTIF");
            this.EnqueueCreateSynonym("remote", sourceDbName_Elevage, "gds", "V_DATE_MAJ_MVT");
            this.EnqueueCreateSynonym("remote", sourceDbName_Elevage, "gds", "V_ELEVEURS_ACTIFS");
            this.EnqueueCreateSynonym("remote", sourceDbName_Elevage, "gds", "V_INFO_BANCAIRE");
            this.EnqueueCreateSynonym("remote", sourceDbName_Elevage, "gds", "V_NAISSANCES_MOIS");
        }

        /// <summary>
        /// Creates eleven views, each a SELECT * over one synonym. Callers inside EdeNew therefore
        /// query local ede or gds names. Because the views use SELECT *, their columns are whatever
        /// the Elevage objects expose.
        /// </summary>
        private void Create_Views()
        {
            // The six techeco objects are exposed under the ede schema with unchanged names, not
            // under a techeco schema.
            this.EnqueueWithInfo(
    @"CREATE VIEW ede.V_TECH_ECO_ALIM_DETAIL
AS
  SELECT *
  FROM remote.techeco_V_TECH_ECO_ALIM_DETAIL;");
            
            this.EnqueueWithInfo(
    @"CREATE VIEW ede.V_TECH_ECO_ALIM_DETAIL_REGROUP
AS
  SELECT *
  FROM remote.techeco_V_TECH_ECO_ALIM_DETAIL_REGROUP;");
            
            this.EnqueueWithInfo(
    @"CREATE VIEW ede.V_TECH_ECO_ASSOLEMENT
AS
  SELECT *
  FROM remote.techeco_V_TECH_ECO_ASSOLEMENT;");
            
            this.EnqueueWithInfo(
    @"CREATE VIEW ede.V_TECH_ECO_IA
AS
  SELECT *
  FROM remote.techeco_V_TECH_ECO_IA;");
            
            this.EnqueueWithInfo(
    @"CREATE VIEW ede.V_TECH_ECO_LAITERIE
AS
  SELECT *
  FROM remote.techeco_V_TECH_ECO_LAITERIE;");
            
            this.EnqueueWithInfo(
    @"CREATE VIEW ede.V_TECH_ECO_REFLET
AS
  SELECT *
  FROM remote.techeco_V_TECH_ECO_REFLET;");
            
            // This view is named gds.ELEVEURS_BOVINS_EFFECTIF, without the V_ prefix that its
            // synonym and the other gds views carry. Queries must use exactly this name.
            this.EnqueueWithInfo(
    @"CREATE VIEW gds.ELEVEURS_BOVINS_EFFECTIF
AS
  SELECT *
  FROM remote.gds_V_ELEVEURS_BOVINS_EFFECTIF;");
            
            this.EnqueueWithInfo(
    @"CREATE VIEW gds.V_DATE_MAJ_MVT
AS
  SELECT *
  FROM remote.gds_V_DATE_MAJ_MVT;");
            
            this.EnqueueWithInfo(
    @"CREATE VIEW gds.V_ELEVEURS_ACTIFS
AS
  SELECT *
  FROM remote.gds_V_ELEVEURS_ACTIFS;");
            
            this.EnqueueWithInfo(
    @"CREATE VIEW gds.V_INFO_BANCAIRE
AS
  SELECT *
  FROM remote.gds_V_INFO_BANCAIRE;");
            
            this.EnqueueWithInfo(
    @"CREATE VIEW gds.V_NAISSANCES_MOIS
AS
  SELECT *
  FROM remote.gds_V_NAISSANCES_MOIS;");
        }

        private void Create_Procedures()
        {
            // Picks herds due for an ear-tag order form. @DtLimiteDernierBonCommande is today
            // minus six months. A herd needs at least one bovine and must meet one of two rules.
            // Rule 1: at least one birth in the last 12 months, females over 1 year, and remaining
            // stock rate at or below @TauxLimite. Rule 2: 2 to 4 births, females, exactly one tag
            // left, and a rate above @TauxLimite. Both rules also require no order form since the
            // limit date, or none ever. Example with @TauxLimite 20: 3 births, 1 tag, rate 35 fits
            // rule 2; rate 15 fits rule 1. A NULL category counts as HCP.
            this.EnqueueWithInfo(
    @"CREATE PROCEDURE ede.sp_cherche_edit_masse_bon_commande_bovin_pretabule
      @Departement varchar(3),
      @AdhCPL bit,
      @AdhCPV bit,
      @AdhHCP bit,
      @AdhCPLV bit,
      @TauxLimite int
AS
BEGIN

  -- Initialisation de la date limite du dernier bon envoyé (J - 6 mois)
  DECLARE @DtLimiteDernierBonCommande datetime;
  SELECT @DtLimiteDernierBonCommande = DATEADD(month,-6,GETDATE());

  -- Requête d'extraction des cheptels au format <tiers>
  WITH
  tmp_Selection
  AS (
      SELECT Chept.*
      FROM remote.stats_V_ETAT_STOCK_N98 et
      INNER JOIN remote.arsoe_V_CheptelAsTiers_DernierDet Chept
      ON Chept.NumeroTiers=et.Cheptel
      WHERE (et.NbTotalBovins>0) AND /* On ne prend que les cheptels avec des bovins présents */
            (
             (/* Règle 1 : Cheptels avec femelles de plus de 1 an
                                     des naissances les 12 derniers mois
                                     moins de @TauxLimite de stock restant
                                     pas de bon édité depuis au moins 6 mois */
                  (et.NbNaissances12mois>0)
              AND (et.NbFemellesPlus1an>0)
              AND (et.TauxStockRestant<=@TauxLimite)
              AND ((et.DtDernierEnvoiBonCommande<@DtLimiteDernierBonCommande) OR (et.DtDernierEnvoiBonCommande is null))
             )
           OR
             (/* Règle 2 : Cheptels avec femelles de plus de 1 an
                                         de 2 à 4 naissances les 12 derniers mois
                                         1 boucle dans le stock restant et un stock supérieur à @TauxLimite des besoins
                                         pas de bon édité depuis au moins 6 mois */
                  (et.NbNaissances12mois>=2)
              AND (et.NbNaissances12mois<=4)
              AND (et.NbFemellesPlus1an>0)
              AND (et.StockTotal=1)
              AND (et.TauxStockRestant>@TauxLimite)
              AND ((et.DtDernierEnvoiBonCommande<@DtLimiteDernierBonCommande) OR (et.DtDernierEnvoiBonCommande is null))
             )
            )
     )

  -- Renvoi de la sélection filtrée pour la catégorie d'éleveur choisie
  SELECT *
  FROM tmp_Selection
  WHERE (((CategorieCheptelBovin='CPL') AND (@AdhCPL=1))
         OR
         ((CategorieCheptelBovin='CPV') AND (@AdhCPV=1))
         OR
         (((CategorieCheptelBovin='HCP') OR (CategorieCheptelBovin IS NULL)) AND (@AdhHCP=1))
         OR
         ((CategorieCheptelBovin='CPLV') AND (@AdhCPLV=1)))
        AND (NumeroTiers LIKE @Departement)
  ORDER BY NumeroTiers;

END");


            // Chains CTEs, each one narrowing the previous. tmp_EditMasse collects the editions of
            // year @CdAnnee whose code lies in the inclusive range and whose type is 1 when
            // @SearchMasse is set or 2 when @SearchPonct is set. The LEFT JOIN with the IS NULL
            // test keeps open bovine herds of TypExp '10' that have no such edition. In
            // tmp_MajDate, an exit date after TDDebPr is kept and any other is replaced by NULL.
            // For example, an exit in 2019 and a start in 2020 gives NULL. Each later filter
            // passes every row when its test flag is 0 or NULL. With the flag set to 1, value 1
            // keeps rows with data and value 0 keeps rows without it.
            this.EnqueueWithInfo(
    @"CREATE PROCEDURE ede.sp_cherche_edit_masse_bovin
      @idEditDeb int,
      @idEditFin int,
      @Departement varchar(3),
      @SearchMasse bit,
      @SearchPonct bit,
      @CdAnnee Char(2),
      @AdhCL bit,
      @AdhCCBV bit,
      @AdhHCP bit,
      @AdhCLCCBV bit,
      @bTestAvecBovins bit,
      @bAvecBovins bit,
      @bTestCheptelCPB bit,
      @CheptelCPB bit,
      @bTestMaxDtSortie bit,
      @MaxDtSortie datetime,
      @bTestAvecStockN98 bit,
      @bAvecStockN98 bit
AS
BEGIN

  -- Mise à jour des valeurs NULL
  IF (@bTestAvecBovins IS NULL) SET @bTestAvecBovins=0;
  IF (@bAvecBovins IS NULL) SET @bAvecBovins=0;
  IF (@bTestCheptelCPB IS NULL) SET @bTestCheptelCPB=0;
  IF (@CheptelCPB IS NULL) SET @CheptelCPB=0;
  IF (@bTestMaxDtSortie IS NULL) SET @bTestMaxDtSortie=0;
  IF (@bTestAvecStockN98 IS NULL) SET @bTestAvecStockN98=0;
  IF (@bAvecStockN98 IS NULL) SET @bAvecStockN98=0;

  -- Création des tables CTE pour sélectionner les éleveurs à faire
  WITH
  tmp_EditMasse /* Selection des éditions faites */
  AS (
      SELECT *
      FROM remote.ipg_EDI_HISTO
      WHERE ((((TypeEdition=1) AND (@SearchMasse=1)) OR ((TypeEdition=2) AND (@SearchPonct=1)))
           AND (CdEdition BETWEEN @idEditDeb AND @idEditFin)
           AND (CdAnnee=@CdAnnee))
     ),
  tmp_EleveursBovinsOuverts /* Mise en relation des éditions avec tous les éléveurs avec activité bovine ouverte et choix de ceux qui n'ont pas d'édition */
  AS (
      SELECT pr.CpCheptel,
             pr.Cheptel,
             pr.TDDebPr
      FROM (SELECT *
            FROM remote.arsoe_PRD
            WHERE ((Espece = 'B') AND (TDFinPr Is NULL))
           ) pr
      INNER JOIN remote.arsoe_CHS c
      ON ((pr.CpCheptel=c.CpCheptel) AND (pr.Cheptel=c.Cheptel))
      LEFT JOIN tmp_EditMasse e
      ON (pr.Cheptel = e.NumeroTiers)
      WHERE ((e.IdEditHisto Is Null) AND (c.TypExp='10'))
      GROUP BY pr.CpCheptel, pr.Cheptel, pr.TDDebPr
     ),
  tmp_EleveursInfo /* Raccroche NbBovin, NbBoucles et DtMaxSortie */
  AS (
      SELECT e.*,
             m.NbBovin,
             adhCPB.DtDebCpb,
             bouc.NbBoucles,
             dMax.DtMaxSortie
      FROM tmp_EleveursBovinsOuverts e
      LEFT JOIN remote.arsoe_V_MVT_ELEVEUR_BOVIN_ACTIF m
      ON (e.Cheptel = m.Cheptel)
      LEFT JOIN (SELECT Cheptel,
                        COUNT(*) AS NbBoucles
                 FROM arsoe.V_STOCK_ELEVEUR_DISPO
                 GROUP BY Cheptel
                ) bouc
      ON (e.Cheptel=bouc.Cheptel)
      LEFT JOIN (SELECT Cheptel,
                        MIN(ec.TDDebCon) AS DtDebCpb
                 FROM remote.arsoe_ECB ec
                 WHERE ec.TDFinCon IS NULL
                 GROUP BY Cheptel
                ) adhCPB
      ON (e.Cheptel=adhCPB.Cheptel)
      LEFT JOIN (SELECT mv.CpCheptel,
                        mv.Cheptel,
                        MAX(mv.TDsortie) AS DtMaxSortie
                 FROM remote.arsoe_MVT mv
                 GROUP BY mv.CpCheptel, mv.Cheptel
                ) dMax
      ON ((e.CpCheptel=dMax.CpCheptel) AND (e.Cheptel=dMax.Cheptel))
     ),
  tmp_MajDate /* Mise à Null de DtMaxSortie si non cohérant avec TDDebPr */
  AS (SELECT t1.CpCheptel,
             t1.Cheptel,
             t1.NbBovin,
             t1.DtDebCpb,
             t1.NbBoucles,
             t1.TDDebPr,
             t1.DtMaxSortie
      FROM tmp_EleveursInfo t1
      WHERE t1.DtMaxSortie>t1.TDDebPr
      UNION
      SELECT t2.CpCheptel,
             t2.Cheptel,
             t2.NbBovin,
             t2.DtDebCpb,
             t2.NbBoucles,
             t2.TDDebPr,
             NULL
      FROM tmp_EleveursInfo t2
      WHERE ((t2.DtMaxSortie<=t2.TDDebPr) OR (t2.DtMaxSortie IS NULL))
     ),
  tmp_EleveursNbBovins /* Recherche sur le critère AvecBovins*/
  AS (SELECT *
      FROM tmp_MajDate e
      WHERE (
             ((@bTestAvecBovins=1)
              AND
              (
               ((@bAvecBovins=1) AND (e.NbBovin IS NOT NULL))
               OR
               ((@bAvecBovins=0) AND (e.NbBovin IS NULL))
              )
             )
             OR
             (@bTestAvecBovins=0)
            )
     ),
  tmp_EleveursDateSortie /* Recherche sur le critère avec date limite */
  AS (SELECT *
      FROM tmp_EleveursNbBovins m
      WHERE (
             ((@bTestMaxDtSortie=1)
              AND
              (
               ((@MaxDtSortie IS NOT NULL) AND (m.DtMaxSortie<=@MaxDtSortie))
               OR
               ((@MaxDtSortie IS NULL) AND (m.DtMaxSortie IS NULL))
              )
             )
             OR
             (@bTestMaxDtSortie=0)
            )
     ),
  tmp_EleveursStockN98 /* Recherche sur le critère AvecStockN98 */
  AS (SELECT *
      FROM tmp_EleveursDateSortie e
      WHERE (
             ((@bTestAvecStockN98=1)
              AND
              (
               ((@bAvecStockN98=1) AND (e.NbBoucles IS NOT NULL))
               OR
               ((@bAvecStockN98=0) AND (e.NbBoucles IS NULL))
              )
             )
             OR
             (@bTestAvecStockN98=0)
            )
     ),
  tmp_EleveursCpb /* Recherche sur le critère CheptelCpb */
  AS (SELECT *
      FROM tmp_EleveursStockN98 e
      WHERE (
             ((@bTestCheptelCPB=1)
              AND
              (
               ((@CheptelCPB=1) AND (e.DtDebCpb IS NOT NULL))
               OR
               ((@CheptelCPB=0) AND (e.DtDebCpb IS NULL))
              )
             )
             OR
             (@bTestCheptelCPB=0)
            )
     ),
  tmp_TiersSelectionnes /* Récupération des tiers */
  AS (
      SELECT c.*, e.NbBovin, e.DtDebCpb, e.NbBoucles, e.TDDebPr, e.DtMaxSortie
      FROM remote.arsoe_V_CheptelAsTiers_DernierDet c
      INNER JOIN tmp_EleveursCpb e
      ON (c.NumeroTiers = e.Cheptel)
     )

  -- Renvoi de la sélection filtrée pour la catégorie d'éleveur choisie
  SELECT *
  FROM tmp_TiersSelectionnes
  WHERE (((CategorieCheptelBovin='CPL') AND (@AdhCL=1))
         OR
         ((CategorieCheptelBovin='CPV') AND (@AdhCCBV=1))
         OR
         (((CategorieCheptelBovin='HCP') OR (CategorieCheptelBovin IS NULL)) AND (@AdhHCP=1))
         OR
         ((CategorieCheptelBovin='CPLV') AND (@AdhCLCCBV=1)))
        AND (NumeroTiers LIKE @Departement)
  ORDER BY TypeTiers, NumeroTiers;

END");


            // Finds herds holding candidate bulls. @DtLimiteNaissance is set only when the age
            // test is on. For example, @AgeMinimumMois 18 keeps bulls born 18 months ago or
            // earlier. The descendant filters use BETWEEN, so both bounds are inclusive. Flags
            // that are NULL default to 0, which disables that filter or excludes that category.
            // Bulls are then counted per herd and category. A herd is kept when its latest edition
            // with code @CdEdit is before @DtMaxDernierEnvoi or it has none. Unlike the other
            // category filters, a NULL Categorie matches no flag here, so those herds are dropped.
            this.EnqueueWithInfo(
    @"CREATE PROCEDURE ede.sp_cherche_edit_masse_liste_taureaux_adn
       @CdEdit int,
       @DtMaxDernierEnvoi datetime,
       @Departement varchar(3),
       @AdhCL bit,
       @AdhCCBV bit,
       @AdhHCP bit,
       @AdhCLCCBV bit,
       @bTestCheptelCPB bit,
       @CheptelCPB bit,
       @bTestAgeMinimumMois bit,
       @AgeMinimumMois int,
       @bTestNbDescendantsCPB bit,
       @MinNbDescendantsCPB int,
       @MaxNbDescendantsCPB int,
       @bTestNbDescendantsIPG bit,
       @MinNbDescendantsIPG int,
       @MaxNbDescendantsIPG int,
       @bTestAvecRefGen bit,
       @AvecRefGen bit
AS
BEGIN

  -- Initialisation des valeurs nulles
  IF (@AdhCL IS NULL) SET @AdhCL=0;
  IF (@AdhCCBV IS NULL) SET @AdhCCBV=0;
  IF (@AdhHCP IS NULL) SET @AdhHCP=0;
  IF (@AdhCLCCBV IS NULL) SET @AdhCLCCBV=0;
  IF (@bTestCheptelCPB IS NULL) SET @bTestCheptelCPB=0;
  IF (@bTestAgeMinimumMois IS NULL) SET @bTestAgeMinimumMois=0;
  IF (@bTestNbDescendantsCPB IS NULL) SET @bTestNbDescendantsCPB=0;
  IF (@bTestNbDescendantsIPG IS NULL) SET @bTestNbDescendantsIPG=0;
  IF (@bTestAvecRefGen IS NULL) SET @bTestAvecRefGen=0;
  IF (@AvecRefGen IS NULL) SET @AvecRefGen=0;

  -- Initialisation de la date limite de naissance des mâles (J - param)
  DECLARE @DtLimiteNaissance datetime;
  IF (@bTestAgeMinimumMois=1) SELECT @DtLimiteNaissance = DATEADD(month,@AgeMinimumMois*-1,GETDATE());

  -- Tables CTE d'extraction
  WITH
  tmp_TaureauxCPB /* On recherche tous les taureaux en fonction du statut CPB du cheptel détenteur */
  AS (
      SELECT tx.*,
             c.Categorie
      FROM remote.ipg_TAUREAUX_POTENTIELS tx
      INNER JOIN remote.arsoe_CHS c
      ON (tx.CpCheptelPresence=c.CpCheptel) AND (tx.NumCheptelPresence=c.Cheptel)
      WHERE (
             ((@bTestCheptelCPB=1) AND (c.AdhFil=@CheptelCPB))
             OR
             (@bTestCheptelCPB=0)
            )
     ),
  tmp_Taureaux_Age /* On recherche tous les taureaux d'un certain age */
  AS (
      SELECT *
      FROM tmp_TaureauxCPB
      WHERE (
             ((@bTestAgeMinimumMois=1) AND (DtNaissance<=@DtLimiteNaissance))
             OR
             (@bTestAgeMinimumMois=0)
            )
     ),
  tmp_Taureaux_VeauxCPB /* On recherche tous les taureaux avec un certain nombre de veaux CPB */
  AS (
      SELECT *
      FROM tmp_Taureaux_Age
      WHERE (
             ((@bTestNbDescendantsCPB=1) AND (NbDescendantsCPB BETWEEN @MinNbDescendantsCPB AND @MaxNbDescendantsCPB))
             OR
             (@bTestNbDescendantsCPB=0)
            )
     ),
  tmp_Taureaux_VeauxIPG /* On recherche tous les taureaux avec un certain nombre de veaux IPG */
  AS (
      SELECT *
      FROM tmp_Taureaux_VeauxCPB
      WHERE (
             ((@bTestNbDescendantsIPG=1) AND (NbDescendantsIPG BETWEEN @MinNbDescendantsIPG AND @MaxNbDescendantsIPG))
             OR
             (@bTestNbDescendantsIPG=0)
            )
     ),
  tmp_Taureaux_RefGen /* On recherche tous les taureaux en fonction de la référence génétique */
  AS (
      SELECT *
      FROM tmp_Taureaux_VeauxIPG
      WHERE (
             ((@bTestAvecRefGen=1)
              AND
              (
               ((@AvecRefGen=0) AND (DernRefGen IS NULL))
               OR
               ((@AvecRefGen=1) AND (DernRefGen IS NOT NULL))
              )
             )
             OR
             (@bTestAvecRefGen=0)
            )
     ),
  tmp_Cheptels /* On regroupe les taureaux sélectionnés par cheptel */
  AS (
      SELECT CpCheptelPresence AS CpCheptel,
             NumCheptelPresence AS NumCheptel,
             Categorie,
             COUNT(NumBovin) AS NbTaureaux
      FROM tmp_Taureaux_RefGen
      GROUP BY CpCheptelPresence, NumCheptelPresence, Categorie
     ),
  tmp_CheptelsEdit /* On selectionne les cheptels par rapport à la derniere édition */
  AS (
      SELECT c.*
      FROM tmp_Cheptels c
      LEFT JOIN (SELECT MAX(e.DtHeEdition) AS LastEditListe,
                        e.NumeroTiers
                 FROM remote.ipg_V_EDI_HISTO e
                 WHERE (e.CdEdition=@CdEdit)
                 GROUP BY e.NumeroTiers
                ) AS ed
      ON (c.NumCheptel = ed.NumeroTiers)
      WHERE ((ed.LastEditListe<@DtMaxDernierEnvoi) OR (ed.LastEditListe IS NULL))
     ),
  tmp_TiersSelectionnes /* Récupération des tiers */
  AS (
      SELECT ti.*,
             c.Categorie
      FROM remote.arsoe_V_CheptelAsTiers_DernierDet ti
      INNER JOIN tmp_CheptelsEdit c
      ON ti.NumeroTiers = c.NumCheptel
     )

  -- Renvoi de la sélection filtrée pour la catégorie d'éleveur choisie
  SELECT *
  FROM tmp_TiersSelectionnes
  WHERE (((Categorie='CPL') AND (@AdhCL=1))
         OR
         ((Categorie='CPV') AND (@AdhCCBV=1))
         OR
         ((Categorie='HCP') AND (@AdhHCP=1))
         OR
         ((Categorie='CPLV') AND (@AdhCLCCBV=1)))
        AND (NumeroTiers LIKE @Departement)
  ORDER BY NumeroTiers;

END");


            // Selects active OC breeders with a non-null Indic that have no edition in the same
            // type, code range and year window used by the bovine search. The RIGHT JOIN keeps
            // every such breeder and attaches Nb, the count of its rows in arsoe_V_REPOC_I1_SEUL
            // dated within the inclusive verification period. When @OnlyI1SansI2 is 1, only
            // breeders with at least one such row remain. When it is 0 or NULL, all breeders pass,
            // and Nb is only informative. The output returns Det columns only.
            this.EnqueueWithInfo(
    @"CREATE PROCEDURE ede.sp_cherche_edit_masse_OC_actifs
      @idEditDeb int,
      @idEditFin int,
      @Departement varchar(3),
      @SearchMasse bit,
      @SearchPonct bit,
      @CdAnnee Char(2),
      @OnlyI1SansI2 bit,
      @DtDebVerifI1SansI2 datetime,
      @DtFinVerifI1SansI2 datetime
AS
BEGIN

  -- Création des tables CTE pour sélectionner les éleveurs à faire
  WITH
  tmp_EditMasseOC /* Selection des éditions faites */
  AS (
      SELECT *
      FROM remote.ipg_EDI_HISTO ed
      WHERE (((@SearchMasse=1 and ed.TypeEdition=1)
          OR (@SearchPonct=1 and ed.TypeEdition=2))
         AND (ed.CdEdition BETWEEN @idEditDeb AND @idEDitFin)
         AND (ed.CdAnnee=@CdAnnee))
     ),
  tmp_EleveurEditMasseOC /* Mise en relation des éditions avec tous les éléveurs et choix de ceux qui n'ont pas d'édition */
  AS (
      SELECT ElevOC.*
      FROM (SELECT *
            FROM remote.arsoe_V_ELEVEURS_OC_ACTIFS
            WHERE Indic IS NOT NULL
           ) AS ElevOC
      LEFT JOIN tmp_EditMasseOC
      ON ElevOC.Cheptel = tmp_EditMasseOC.NumeroTiers
      WHERE (tmp_EditMasseOC.IdEditHisto IS NULL)
     ),
  tmp_EleveurAvecI1SansI2  /*Recherche les éleveurs qui ont des commandes I1 sans I2 sur la période */
  AS (
      SELECT tmp_EleveurEditMasseOC.*,
             ElevAvecI2.Nb
      FROM (SELECT Count(*) as Nb,
                   Cheptel
            FROM remote.arsoe_V_REPOC_I1_SEUL
            WHERE (TDDateFic BETWEEN @DtDebVerifI1SansI2 AND @DtFinVerifI1SansI2)
            GROUP BY Cheptel
           ) AS ElevAvecI2
      RIGHT JOIN tmp_EleveurEditMasseOC
      ON ElevAvecI2.Cheptel = tmp_EleveurEditMasseOC.Cheptel
      WHERE ((ElevAvecI2.Nb IS NOT NULL) AND (@OnlyI1SansI2 = 1))
            OR
            (@OnlyI1SansI2 = 0) OR (@OnlyI1SansI2 IS NULL)

     )

  -- Lancement de la sélection de la catégorie d'éleveur restant à selectionner
  SELECT Det.*
  FROM remote.arsoe_V_CheptelAsTiers_DernierDet Det
  INNER JOIN tmp_EleveurAvecI1SansI2
  ON Det.NumeroTiers = tmp_EleveurAvecI1SansI2.Cheptel
  WHERE (Det.NumeroTiers LIKE @Departement)
  ORDER BY Det.TypeTiers, Det.NumeroTiers;

END");


      // Returns active pig breeders, joined to arsoe_CHS on both herd keys, that have no matching
      // edition in the chosen type, code range and year. The anti-join works as in the other
      // searches, through the LEFT JOIN and the IdEditHisto IS NULL test. Only the department
      // pattern filters further, with no category flags. Results are sorted by tiers type and
      // number.
      this.EnqueueWithInfo(
    @"CREATE PROCEDURE ede.sp_cherche_edit_masse_porcin_actif
      @idEditDeb int,
      @idEditFin int,
      @Departement varchar(3),
      @SearchMasse bit,
      @SearchPonct bit,
      @CdAnnee Char(2)
AS
BEGIN

  -- Création des tables CTE pour sélectionner les éleveurs à faire
  WITH
  tmp_EditPorcin /* Sélection des éditions faites */
  AS (
      SELECT *
      FROM remote.ipg_EDI_HISTO
      WHERE ((((TypeEdition=1) AND (@SearchMasse=1)) OR ((TypeEdition=2) AND (@SearchPonct=1)))
           AND (CdEdition BETWEEN @idEditDeb AND @idEditFin)
           AND (CdAnnee=@CdAnnee))
     ),
  tmp_EleveurEditMassePorcin /* Fusion des infos porcines actives et filtre des non édités */
  AS (
      SELECT po.*,
             ch.PorcEngr,
             ch.PorcNais,
             ch.PorcNaisEng,
             tmp_EditPorcin.IDEditHisto
      FROM (remote.arsoe_V_ELEVEURS_PORCINS_ACTIFS po
            INNER JOIN remote.arsoe_CHS ch
            ON ((po.CpCheptel=ch.CpCheptel) AND (po.Cheptel=ch.Cheptel))
           )
      LEFT JOIN tmp_EditPorcin
      ON ch.Cheptel=tmp_EditPorcin.NumeroTiers
      WHERE (IdEditHisto IS NULL)
     )

  -- Renvoi de la sélection filtrée pour la catégorie d'éleveur choisie
  SELECT Chep.*
  FROM tmp_EleveurEditMassePorcin ChPorc
  INNER JOIN remote.arsoe_V_CheptelAsTiers_DernierDet Chep
  ON Chep.NumeroTiers = ChPorc.Cheptel
  WHERE (Chep.NumeroTiers LIKE @Departement)
  ORDER BY Chep.TypeTiers, Chep.NumeroTiers;

END");


      // Lists editions that still need a reminder. Each must be tracked for replies
      // (SuiviReponse=1), match the edition code and year, and have been edited strictly before
      // @DtLimite with no reply code yet. Rows come straight from the edition history view, with
      // no department filter.
      this.EnqueueWithInfo(
    @"CREATE PROCEDURE ede.sp_cherche_edit_non_reponse
      @idEdit int, -- IDEdition
      @CdAnnee char(2), -- Code de l'année
      @DtLimite Datetime -- Date en-dessous de laquelle le rappel est généré
AS
BEGIN

  SELECT *
  FROM remote.ipg_V_EDI_HISTO
  WHERE ((SuiviReponse=1)
         AND (CdEdition=@idEdit)
         AND (CdAnnee=@CdAnnee)
         AND (DtHeEdition<@DtLimite)
         AND (CdReponse Is Null))
  ORDER BY TypeTiers ASC, NumeroTiers ASC;

END");
        }

    }
}
