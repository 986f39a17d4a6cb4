-- Compta Mat : base Access bdzsk (SQL Access / Jet-ACE), créée au premier démarrage quand le fichier manque.
-- Une instruction par commande : chaque instruction finit par ';' en fin de ligne ; les lignes '--' sont ignorées.
-- {EXERCICE} est remplacé par l'année en cours à la création.

-- Paramètres : l'organisation (ligne 'nyb'), les exercices, les utilisateurs, le crédit
CREATE TABLE tb_Structure (NumControle TEXT(20) PRIMARY KEY,
  NomStruc TEXT(255), RaisonSociale TEXT(255), DomaineStruc TEXT(255), LogoStruc TEXT(255), DescripStruc TEXT(255),
  AdresseStruc TEXT(255), BPStruc TEXT(255), VilleStruc TEXT(255), PaysStruc TEXT(255),
  Tel1Struc TEXT(255), Tel2Struc TEXT(255), FaxStruc TEXT(255), GSMStruc TEXT(255), EmailStruc TEXT(255), SitewebStruc TEXT(255),
  RCCMStruc TEXT(255), NomRCCMStruc TEXT(255), NifStruc TEXT(255), NomNifStruc TEXT(255),
  NumTaxeStruc TEXT(255), NomTaxeStruc TEXT(255), SecuStruc TEXT(255), NomSecuStruc TEXT(255),
  NomBank1Struc TEXT(255), CodeBank1Struc TEXT(255), SwiftBank1Struc TEXT(255), CompteBank1Struc TEXT(255), CleCompteBank1Struc TEXT(255),
  PreparePar TEXT(255), StPreparePar TEXT(255), SignPreparePar TEXT(255), RevuPar TEXT(255), StRevuPar TEXT(255), SignRevuPar TEXT(255),
  AprouvPar1 TEXT(255), StAprouvPar1 TEXT(255), SignAprouvPar1 TEXT(255), AprouvPar2 TEXT(255), StAprouvPar2 TEXT(255), SignAprouvPar2 TEXT(255),
  AprouvPar3 TEXT(255), StAprouvPar3 TEXT(255), SignAprouvPar3 TEXT(255),
  Ligne1 TEXT(255), Ligne2 TEXT(255), Ligne3 TEXT(255), Ligne4 TEXT(255), Ligne5 TEXT(255), Ligne6 TEXT(255),
  DecretPV MEMO, DecretInv1 MEMO, DecretInv2 MEMO, DecretInv3 MEMO);

CREATE TABLE tb_Config (Exercice TEXT(10), DureeExo LONG, DebutExo DATETIME, FinExo DATETIME, PaysExo TEXT(255), SystemeExo TEXT(255),
  Devise TEXT(50), PrecisionDeci LONG, isTaxeRepartie YESNO, NomTaxe TEXT(50), ValeurTaxe DOUBLE, isTaxeApp YESNO,
  NomBIC TEXT(50), ValeurBIC DOUBLE, isBICApp YESNO, FormaNum TEXT(50), isNumAuto YESNO, ModelFact TEXT(255), isImpAuto YESNO,
  ModelBordero TEXT(255), isBorderoAuto YESNO,
  InitNumSortie TEXT(50), InitNumAffec TEXT(50), InitNumBCMD TEXT(50), InitNumPV TEXT(50), InitExprB TEXT(50), NbrFact LONG,
  Cotation TEXT(255), DureeValid LONG, CondiPaie TEXT(255), GestErreur TEXT(255), GestionRetour TEXT(255),
  CmpteFournisseur TEXT(50), CmpteAchat TEXT(50), CmpteClient TEXT(50), CmpteVente TEXT(50), CmpteBenef TEXT(50),
  CmpteDonation TEXT(50), CmpteDetenteur TEXT(50), CmpteAffect TEXT(50), CmpteGerant TEXT(50), CmpteTransfert TEXT(50));

CREATE TABLE tb_Users (NomUtilisateur TEXT(255), PrenomUtilisateur TEXT(255), LoginUtilisateur TEXT(255), thePasseWord TEXT(255),
  isAccesConf YESNO, isAccesPriv YESNO, isAccesAjout YESNO, isAccesModif YESNO, isAccesEntre YESNO, isAccesSortie YESNO,
  isAccesMatiere YESNO, isAccesMouvement YESNO, isAccesBenef YESNO, isAccesFournisseur YESNO, isAccesBCMD YESNO,
  isAccesBesion YESNO, isAccesPV YESNO, isAccesDepouillement YESNO, isAccesValeur YESNO, isAccesLocal YESNO,
  isAccesStock YESNO, isAccesHistorique YESNO, isRevizDoc YESNO, isApprouv1Doc YESNO, isApprouv2Doc YESNO, isApprouv3Doc YESNO);

CREATE TABLE tb_galdevelLicence (NumControle TEXT(20) PRIMARY KEY, Credit LONG);

CREATE TABLE tb_Nomenclature (NumControle COUNTER PRIMARY KEY, CodeNomancla TEXT(3), LibelleNomancla TEXT(255));

-- Sélections enregistrées des listes et journaux (insérées sans liste de colonnes : cinq colonnes, dans cet ordre)
CREATE TABLE tb_Rapport (NomRapport TEXT(255), TitreRapport TEXT(255), ChampsRapport MEMO, Where1 MEMO, Where2 TEXT(20),
  CONSTRAINT pk_Rapport PRIMARY KEY (NomRapport, Where2));

-- Tiers
CREATE TABLE tb_Fournisseur (CodeFournis TEXT(50), DateCreaFournis DATETIME, NomFournis TEXT(255), TypeFournis TEXT(255),
  GenreFournis TEXT(255), StatutFournis TEXT(255), RaisonSocialFournis TEXT(255), PhotoFournis TEXT(255), DescripFournis TEXT(255),
  BPFournis TEXT(255), VilleFournis TEXT(255), PaysFournis TEXT(255), AdresseLocalFournis TEXT(255),
  AdresseLivFournis TEXT(255), AdresseFactFournis TEXT(255),
  Tel1Fournis TEXT(255), Tel2Fournis TEXT(255), FaxFournis TEXT(255), GSMFournis TEXT(255), EmailFournis TEXT(255),
  ReseauFournis TEXT(255), WebFournis TEXT(255), ResponsableFournis TEXT(255), ContactRespFournis TEXT(255),
  VenteFournis TEXT(255), ContactVenteFournis TEXT(255), TransitFournis TEXT(255), ContactTransitFournis TEXT(255),
  MediateurFournis TEXT(255), DureLivFournis DOUBLE, BanqueFournis TEXT(255), ObserationsFournis MEMO,
  FrnAjouterPar TEXT(255), FrnModifierPar TEXT(255));

CREATE TABLE tb_Beneficiaire (CodeBenef TEXT(50), DateCreaBenef DATETIME, NomBenef TEXT(255), TypeBenef TEXT(255),
  GenreBenef TEXT(255), StatutBenef TEXT(255), RaisonSocialBenef TEXT(255), PhotoBenef TEXT(255), DescripBenef TEXT(255),
  BPBenef TEXT(255), VilleBenef TEXT(255), PaysBenef TEXT(255), AdresseLocalBenef TEXT(255),
  Tel1Benef TEXT(255), Tel2Benef TEXT(255), FaxBenef TEXT(255), GSMBenef TEXT(255), EmailBenef TEXT(255), ReseauBenef TEXT(255),
  AdresseLivBenef TEXT(255), AdresseFactBenef TEXT(255), ResponsableBenef TEXT(255), ContactRespBenef TEXT(255),
  AchatBenef TEXT(255), ContactAchatBenef TEXT(255), ReceptionBenef TEXT(255), ContactRecepBenef TEXT(255),
  DelegueBenef TEXT(255), DureLivBenef DOUBLE, ObserationsBenef MEMO, CondiPaieBenef TEXT(255), NIFBenef TEXT(255),
  TaxeBenef DOUBLE, RemiseFinBenef DOUBLE, RemiseComBenef DOUBLE, DelaiPaieBenef DOUBLE, ReclamBenef DOUBLE,
  RemarquePaieBenef TEXT(255), BenAjouterPar TEXT(255), BenModifierPar TEXT(255));

-- Matières, lots, dépôts
CREATE TABLE tb_Matiere (CodeMat TEXT(50), RefMat TEXT(255), DescripMat TEXT(255), ClasseMat TEXT(255), CatgMat TEXT(255),
  SousCatgMat TEXT(255), NatureMat TEXT(255), FormeMat TEXT(255), CondiMat TEXT(255), PositionMat TEXT(255), TypeMat TEXT(255),
  DepotMat TEXT(255), StockTotalMat DOUBLE, ValAchatMarche DOUBLE, ValVente DOUBLE, Rotation LONG, EtatSortie TEXT(255));

CREATE TABLE tb_LotMatiere (CodeMat TEXT(50), NumLotMat TEXT(255), NumRefEntree TEXT(50), DateArvgLotMat DATETIME,
  CodeFournisLotMat TEXT(50), FournisseurLotMat TEXT(255), FabriquantLotMat TEXT(255), MarqueLotMat TEXT(255),
  DateFabLotMat DATETIME, DateMiseFoncLotMat DATETIME, DateExpLotMat DATETIME, DateAlerteLotMat DATETIME,
  StockCmdLotMat DOUBLE, StockRecuLotMat DOUBLE, StockDispoLotMat DOUBLE,
  EtatAchatLotMat TEXT(255), EtatActuLotMat TEXT(255), StatutLoMat TEXT(255), ObservationLotMat MEMO);

CREATE TABLE tb_DepotMat (NomDepot TEXT(255), AdresseDepot TEXT(255), LocalisationDepot TEXT(255), CodeMat TEXT(50),
  NumLotMat TEXT(255), StockLotMat DOUBLE, DateArvgLotMat DATETIME, RefArvgLotMat TEXT(50), EtatLotMat TEXT(255), StatutLotMat TEXT(255));

-- Achats : besoins, bons de commande, cotations
CREATE TABLE tb_Besoin (NumControle COUNTER PRIMARY KEY, NumBesoin TEXT(50), DateBesoin DATETIME, EmisPAR TEXT(255),
  StatutBesoin TEXT(255), ResulatBesoin TEXT(255), NomBenef TEXT(255), CodeBenef TEXT(50), BenefFinal TEXT(255),
  ObsChefBeneficiare MEMO, ObsGestionnaire MEMO, ObsOrdonnateur MEMO, Cachet1 TEXT(255), Cachet2 TEXT(255), Cachet3 TEXT(255),
  Priorite TEXT(255), Exercice TEXT(10), Semestre TEXT(10), Trimestre TEXT(10), Periode TEXT(10),
  Marche TEXT(255), Budget TEXT(255), Financement TEXT(255), Instruction TEXT(255), DateLimite DATETIME,
  BesAjouterPar TEXT(255), BesModifierPar TEXT(255));

CREATE TABLE tb_LigneBesoin (NumControle COUNTER PRIMARY KEY, NumBesoin TEXT(50), CodeBenef TEXT(50), CodeMat TEXT(50),
  RefMat TEXT(255), ClasseMat TEXT(255), CatgMat TEXT(255), SousCatgMat TEXT(255), DescripMat TEXT(255),
  QTMinCmdMat DOUBLE, QTACmdMat DOUBLE, QTMaxCmdMat DOUBLE, MotifBesoin TEXT(255), BenefFinal TEXT(255), QTAccordee DOUBLE,
  DecisionLigne TEXT(255), ObservationLigne MEMO);

CREATE TABLE tb_BonCMD (NumControle COUNTER PRIMARY KEY, NumBonCMD TEXT(50), DateBonCMD DATETIME, NumBesoin TEXT(50),
  RefCotation TEXT(255), TotalHT DOUBLE, BaseTVA DOUBLE, TVA DOUBLE, ValTVA DOUBLE, BaseBIC DOUBLE, BIC DOUBLE, ValBIC DOUBLE,
  RemiseGen DOUBLE, ValRemiseGen DOUBLE, TotalTTC DOUBLE, Devise TEXT(50), ObsOrdonnateur MEMO, ObsRespAchat MEMO, ObsGenerale MEMO,
  Cachet1 TEXT(255), Cachet2 TEXT(255), EmetteurBonCMD TEXT(255), AdresseLivBonCMD TEXT(255), ReceptionBonCMD TEXT(255),
  DureLivBonCMD DOUBLE, DateLivBonCMD DATETIME, DureReglBonCMD DOUBLE, DateReglBonCMD DATETIME, DateArivBonCMD DATETIME,
  ModeReglBonCMD TEXT(255), ObservationBonCMD MEMO, CodeFournis TEXT(50), NomFournis TEXT(255), CondiPaieBonCMD TEXT(255),
  Exercice TEXT(10), Semestre TEXT(10), Trimestre TEXT(10), Periode TEXT(10), CmdAjouterPar TEXT(255), CmdModifierPar TEXT(255));

CREATE TABLE tb_LigneBonCMD (NumControle COUNTER PRIMARY KEY, NumBonCMD TEXT(50), CodeFournis TEXT(50), CodeMat TEXT(50),
  NumLotMat TEXT(255), DateFabMat DATETIME, DatePerMat DATETIME, RefMat TEXT(255), ClasseMat TEXT(255), CatgMat TEXT(255),
  SousCatgMat TEXT(255), DescripMat TEXT(255), NatureMat TEXT(255), FormeMat TEXT(255), CondiMat TEXT(255), PositionMat TEXT(255),
  TypeMat TEXT(255), NomDepot TEXT(255), QTCmdMat DOUBLE, QTDispoMat DOUBLE, PrixUnitaireMat DOUBLE, TotalHTMat DOUBLE,
  TVAMat DOUBLE, ValTVAMat DOUBLE, RemiseMat DOUBLE, ValRemiseMat DOUBLE, TotalTTCMat DOUBLE, ObsLigneBonCMDMat MEMO);

CREATE TABLE tb_Cotation (NumControle COUNTER PRIMARY KEY, NumAO TEXT(255), NumBesoin TEXT(50), NumBonCMD TEXT(50),
  FinanceAO TEXT(255), BudgetAO DOUBLE, PVDepouy TEXT(255), Soumissio TEXT(255), CoutVal DOUBLE, CoutNot DOUBLE,
  FonctVal TEXT(255), FonctNot DOUBLE, CapaciteVal TEXT(255), CapaciteNot DOUBLE, DelaiVal TEXT(255), DelaiNot DOUBLE,
  GarantieVal TEXT(255), GarantieNot DOUBLE, SAVVal TEXT(255), SAVNot DOUBLE, SolvNot DOUBLE, FiscNot DOUBLE,
  EvalFinale DOUBLE, DocLien TEXT(255), ObsEtDecision MEMO);

-- Entrées et sorties de stock
CREATE TABLE tb_PVReception (NumControle COUNTER PRIMARY KEY, NumPV TEXT(50), DatePV DATETIME, BudgetImput TEXT(255),
  FinanceMarche TEXT(255));

CREATE TABLE tb_Entree (NumControle COUNTER PRIMARY KEY, NumEntree TEXT(50), NumPV TEXT(50), DateEntree DATETIME,
  DateArivEntree DATETIME, RefArrivage TEXT(255), TotalHT DOUBLE, BaseTVA DOUBLE, TVA DOUBLE, ValTVA DOUBLE, BaseBIC DOUBLE,
  BIC DOUBLE, ValBIC DOUBLE, RemiseGen DOUBLE, ValRemiseGen DOUBLE, TotalTTC DOUBLE, Devise TEXT(50),
  ObsOrdonnateur MEMO, ObsGestionnaire MEMO, ObsGenerale MEMO, Cachet1 TEXT(255), Cachet2 TEXT(255),
  CodeFournis TEXT(50), NomFournis TEXT(255), CondiPaieFournis TEXT(255), DelaiPaieFournis DOUBLE, NumBonCMD TEXT(50),
  DureLivFournis DOUBLE, VenteFournis TEXT(255), TransitFournis TEXT(255), MediateurFournis TEXT(255),
  Exercice TEXT(10), Semestre TEXT(10), Trimestre TEXT(10), Periode TEXT(10), EntAjouterPar TEXT(255), EntModifierPar TEXT(255));

CREATE TABLE tb_LigneEntree (NumControle COUNTER PRIMARY KEY, NumEntree TEXT(50), CodeFournis TEXT(50), CodeMat TEXT(50),
  NumLotMat TEXT(255), DateFabMat DATETIME, DatePerMat DATETIME, RefMat TEXT(255), ClasseMat TEXT(255), CatgMat TEXT(255),
  SousCatgMat TEXT(255), DescripMat TEXT(255), NatureMat TEXT(255), FormeMat TEXT(255), CondiMat TEXT(255), PositionMat TEXT(255),
  TypeMat TEXT(255), NomDepot TEXT(255), QTCmdMat DOUBLE, QTDispoMat DOUBLE, PrixUnitaireMat DOUBLE, TotalHTMat DOUBLE,
  TVAMat DOUBLE, ValTVAMat DOUBLE, RemiseMat SINGLE, ValRemiseMat DOUBLE, TotalTTCMat DOUBLE, ObsLigneEntreeMat MEMO);

CREATE TABLE tb_Sortie (NumControle COUNTER PRIMARY KEY, NumSortie TEXT(50), TypeOp TEXT(255), DateSortie DATETIME,
  TotalHT DOUBLE, BaseTVA DOUBLE, TVA DOUBLE, ValTVA DOUBLE, BaseBIC DOUBLE, BIC DOUBLE, ValBIC DOUBLE, RemiseGen DOUBLE,
  ValRemiseGen DOUBLE, TotalTTC DOUBLE, Acompte DOUBLE, ResteApayer DOUBLE, Devise TEXT(50), isSolde YESNO,
  ObsOrdonnateur MEMO, ObsGestionnaire MEMO, ObsGenerale MEMO, Cachet1 TEXT(255), Cachet2 TEXT(255),
  CodeBenef TEXT(50), NomBenef TEXT(255), NumBonCMD TEXT(50), EmetteurBonCMD TEXT(255), CondiPaieBenef TEXT(255),
  DelaiPaieBenef LONG, DateEcheance DATETIME, DateLivSortie DATETIME, AdresseLivBenef TEXT(255), ReclamBenef DOUBLE,
  DelegueBenef TEXT(255), Exercice TEXT(10), Semestre TEXT(10), Trimestre TEXT(10), Periode TEXT(10),
  SrtAjouterPar TEXT(255), SrtModifierPar TEXT(255));

CREATE TABLE tb_LigneSortie (NumControle COUNTER PRIMARY KEY, NumSortie TEXT(50), CodeBenef TEXT(50), CodeMat TEXT(50),
  NumLotMat TEXT(255), DateFabMat DATETIME, DatePerMat DATETIME, RefMat TEXT(255), ClasseMat TEXT(255), CatgMat TEXT(255),
  SousCatgMat TEXT(255), DescripMat TEXT(255), NatureMat TEXT(255), FormeMat TEXT(255), CondiMat TEXT(255), PositionMat TEXT(255),
  TypeMat TEXT(255), NomDepot TEXT(255), QTCmdMat DOUBLE, QTDispoMat DOUBLE, PrixUnitaireMat DOUBLE, TotalHTMat DOUBLE,
  TVAMat DOUBLE, ValTVAMat DOUBLE, RemiseMat SINGLE, ValRemiseMat DOUBLE, TotalTTCMat DOUBLE, ObsLigneSortieMat MEMO);

CREATE TABLE tb_JournalMouvement (NumControle COUNTER PRIMARY KEY, Exercice TEXT(10), Semestre TEXT(10), Trimestre TEXT(10),
  Periode TEXT(10), DateMouv DATETIME, TypeMouv TEXT(255), NumMouv TEXT(50), NumPieceJustif TEXT(255),
  CodeFournis TEXT(50), NomFournis TEXT(255), CodeBenef TEXT(50), NomBenef TEXT(255), Intermediaire TEXT(255),
  ClasseMat TEXT(255), CatgMat TEXT(255), SousCatgMat TEXT(255), CodeMat TEXT(50), RefMat TEXT(255), DescripMat TEXT(255),
  NatureMat TEXT(255), FormeMat TEXT(255), CondiMat TEXT(255), PositionMat TEXT(255), TypeMat TEXT(255), NumLotMat TEXT(255),
  NomDepot TEXT(255), QTCmdEntreeMat DOUBLE, QTCmdSortieMat DOUBLE, QTDispoMat DOUBLE, PrixUnitaireMat DOUBLE, RemiseMat SINGLE,
  ValRemiseMat DOUBLE, TotalHTEntreeMat DOUBLE, TotalHTSortieMat DOUBLE, TVAMat DOUBLE, ValTVAMat DOUBLE,
  TotalTTCEntreeMat DOUBLE, TotalTTCSortieMat DOUBLE, ObsLigneMouvMat MEMO, isMouvEncode YESNO, MvjAjouterPar TEXT(255));

-- Lignes de départ
INSERT INTO tb_Structure (NumControle) VALUES ('nyb');

INSERT INTO tb_Config (Exercice, DureeExo, DebutExo, FinExo, Devise, PrecisionDeci, isTaxeRepartie,
  NomTaxe, ValeurTaxe, isTaxeApp, NomBIC, ValeurBIC, isBICApp, FormaNum, isNumAuto, ModelFact, isImpAuto, ModelBordero,
  isBorderoAuto, InitNumSortie, InitNumAffec, InitNumBCMD, InitNumPV, InitExprB, NbrFact, Cotation, DureeValid, CondiPaie)
  VALUES ('{EXERCICE}', 12, #{EXERCICE}-01-01#, #{EXERCICE}-12-31#, 'F CFA', 0, False,
  'TVA', 19, True, 'BIC', 2, True, 'XY000000', True, 'Standard', True, 'Standard',
  True, 'ST000000', 'AF000000', 'BC000000', 'PV000000', 'EB000000', 1, 'PROFORMA', 30, '100% à la livraison!!!');

-- Pas de crédit : le contrôle du crédit reste en vigueur
INSERT INTO tb_galdevelLicence (NumControle, Credit) VALUES ('galdevel', 0);

-- Administrateur : identifiant admin, mot de passe initial admin (MD5 comme Paramétrage l'enregistre), à changer dans Paramétrage ;
-- il approuve comme gestionnaire (isApprouv2Doc) : Paramétrage n'enregistre qu'une des deux approbations 2 et 3
INSERT INTO tb_Users (NomUtilisateur, LoginUtilisateur, thePasseWord, isAccesConf, isAccesPriv, isAccesAjout,
  isAccesModif, isAccesEntre, isAccesSortie, isAccesMatiere, isAccesMouvement, isAccesBenef, isAccesFournisseur, isAccesBCMD,
  isAccesBesion, isAccesPV, isAccesDepouillement, isAccesValeur, isAccesLocal, isAccesStock, isAccesHistorique, isRevizDoc,
  isApprouv1Doc, isApprouv2Doc, isApprouv3Doc)
  VALUES ('Administrateur', 'admin', '21232F297A57A5A743894A0E4A801FC3', True, True, True,
  True, True, True, True, True, True, True, True,
  True, True, True, True, True, True, True, True,
  True, True, False);
