/*
 * Edits the settings kept in an OleDb database across four tabs: the organisation's details, the
 * accounting settings for each year, and user accounts with their access rights, while the fourth
 * tab stores nothing. ChargerConfig loads the three tables into one DataSet when the window is
 * built and binds each tab to its table, so the table's current row fills the form. The tab change
 * handler points myNav at the config or users table, and the previous and next buttons move that
 * current row. The validate button passes the selected tab index to ManipConfig, which copies the
 * form into varsGlobe and runs one insert or update inside a transaction. The fields _newOn and
 * _Exo, set by the new button and by focus on the year box, decide between insert and update and
 * which year's row an update targets.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ComptaMat
{
    /// <summary>
    /// Logique d'interaction pour Parametrage.xaml
    /// </summary>
    public partial class Parametrage : Window
    {
        /// <summary>
        /// One connection serves every method here. Its connection string is reassigned before each
        /// Open, which is only allowed while it is closed, so every path closes it again, including
        /// the catch blocks.
        /// </summary>
        OleDbConnection Conn = new OleDbConnection();
        /// <summary>
        /// Reused by ChargerConfig for all three fills; only its SelectCommand is swapped between
        /// them.
        /// </summary>
        OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
        /// <summary>
        /// Transaction opened by each ManipConfig call. The catch block rolls it back only while it
        /// still has a connection, which is no longer true once it has committed or rolled back.
        /// </summary>
        OleDbTransaction _transact;
        OleDbCommand cd_manip;
        /// <summary>
        /// Holds the three loaded tables under the names tb_Struct, tb_Users and tb_Config;
        /// maStruct, mesUsers and mesConfig point at these same tables.
        /// </summary>
        DataSet dsConfig = new DataSet();
        DataTable maStruct = new DataTable();
        DataTable mesUsers = new DataTable();
        DataTable mesConfig = new DataTable();
       
        /// <summary>
        /// Scratch buffers for the password hash in ManipConfig tab 2: the password bytes and the
        /// 16-byte digest.
        /// </summary>
        byte[] originalBytes, encodedBytes;
        MD5 md5;
        /// <summary>
        /// Default collection view of mesConfig or mesUsers, chosen in tabParam_SelectionChanged.
        /// Because the same table is the DataContext of the tab's panel, moving this view's current
        /// item changes the row the form displays.
        /// </summary>
        ICollectionView myNav;
        string StrConn = ConnexionDATA._stringCon;
        /// <summary>
        /// _dossierFichier is the folder where btLoaderLogo_Click copies logos. msgfAjout receives
        /// ManipConfig's result text, either a success sentence or an exception message, and
        /// btValider_Click displays it.
        /// </summary>
        string _dossierFichier = ConnexionDATA._dirPath + "\\dossierFichier", msgfAjout = "";
        /// <summary>
        /// Year shown in tbExercice when the box gained focus. ManipConfig uses it as the key of
        /// the tb_Config update, so changing the year edits the row stored under the old year
        /// instead of missing it.
        /// </summary>
        string _Exo = "";
        /// <summary>
        /// Set by the new button. While true, the next save of tab 1 or tab 2 inserts a row instead
        /// of updating one.
        /// </summary>
        bool _newOn = false;
        public Parametrage()
        {
            InitializeComponent();
            // Loading runs inside the constructor, so the bindings and privilege-based enabling
            // are in place before the window is first shown.
            ChargerConfig();
        }

        /// <summary>
        /// Converts text to a double with the comma always taken as the decimal mark: "12,5"
        /// becomes "12.5" and parses as 12.5 under the invariant culture. Empty or non-numeric text
        /// throws, which ManipConfig catches and rolls back, showing the exception message instead
        /// of the success text.
        /// </summary>
        private static object EnNombre(string valeur)
        {
            return double.Parse(valeur.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Saves the tab whose index is _tab (0 to 3) in one transaction. Each branch first copies
        /// the form into varsGlobe, so other windows read the new values even if the database write
        /// later fails. Text values go into _valeurs in the same order as the ? placeholders,
        /// because OleDb binds parameters by position, not by name. Checkbox flags are written into
        /// the SQL text as literal 0 or 1, so they never appear in _valeurs.
        /// </summary>
        public void ManipConfig(int _tab)
        {
            try
            {
                // Open and BeginTransaction come first so that the single command below and the
                // commit share one transaction; tab 3 commits an empty one.
                Conn.ConnectionString = StrConn; Conn.Open(); this._transact = Conn.BeginTransaction();
                string InStr = "";
                List<object> _valeurs = new List<object>();
                if (_tab == 0)
                {
                    // Tab 0 copies every organisation field into varsGlobe, in the same order as
                    // the columns of the update below.
                    varsGlobe._NomStruc = tbNomStruc.Text;
                    varsGlobe._RaisonSociale = cbRaisonSociale.Text;
                    varsGlobe._DomaineStruc = tbDomaineStruc.Text;
                    varsGlobe._LogoStruc = tbLogoStruc.Text;
                    varsGlobe._DescripStruc = tbDescripStruc.Text;
                    varsGlobe._AdresseStruc = tbAdresseStruc.Text;
                    varsGlobe._BPStruc = tbBPStruc.Text;
                    varsGlobe._VilleStruc = tbVilleStruc.Text;
                    varsGlobe._PaysStruc = tbPaysStruc.Text;
                    varsGlobe._Tel1Struc = tbTel1Struc.Text; varsGlobe._Tel2Struc = tbTel2Struc.Text; varsGlobe._FaxStruc = tbFaxStruc.Text; varsGlobe._GSMStruc = tbGSMStruc.Text;
                    varsGlobe._EmailStruc = tbEmailStruc.Text;
                    varsGlobe._SitewebStruc = tbSitewebStruc.Text;
                    varsGlobe._RCCMStruc = tbRCCMStruc.Text;
                    varsGlobe._NomRCCMStruc = tbNomRCCMStruc.Text;
                    varsGlobe._NifStruc = tbNifStruc.Text;
                    varsGlobe._NomNifStruc = tbNomNifStruc.Text;
                    varsGlobe._NumTaxeStruc = tbNumTaxeStruc.Text;
                    varsGlobe._NomTaxeStruc = tbNomTaxeStruc.Text;
                    varsGlobe._SecuStruc = tbSecuStruc.Text;
                    varsGlobe._NomSecuStruc = tbNomSecuStruc.Text;
                    varsGlobe._NomBank1Struc = tbNomBank1Struc.Text; varsGlobe._CodeBank1Struc = tbCodeBank1Struc.Text; varsGlobe._SwiftBank1Struc = tbSwiftBank1Struc.Text; varsGlobe._CompteBank1Struc = tbCompteBank1Struc.Text; varsGlobe._CleCompteBank1Struc = tbCleCompteBank1Struc.Text;
                    varsGlobe._PreparePar = tbPreparePar.Text; varsGlobe._StPreparePar = tbStPreparePar.Text; varsGlobe._SignPreparePar = tbSignPreparePar.Text;
                    varsGlobe._RevuPar = tbRevuPar.Text; varsGlobe._StRevuPar = tbStRevuPar.Text; varsGlobe._SignRevuPar = tbSignRevuPar.Text;
                    varsGlobe._AprouvPar1 = tbAprouvPar1.Text; varsGlobe._StAprouvPar1 = tbStAprouvPar1.Text; varsGlobe._SignAprouvPar1 = tbSignAprouvPar1.Text;
                    varsGlobe._AprouvPar2 = tbAprouvPar2.Text; varsGlobe._StAprouvPar2 = tbStAprouvPar2.Text; varsGlobe._SignAprouvPar2 = tbSignAprouvPar2.Text;
                    varsGlobe._AprouvPar3 = tbAprouvPar3.Text; varsGlobe._StAprouvPar3 = tbStAprouvPar3.Text; varsGlobe._SignAprouvPar3 = tbSignAprouvPar3.Text;
                    varsGlobe._Ligne1 = tbLigne1.Text; varsGlobe._Ligne2 = tbLigne2.Text; varsGlobe._Ligne3 = tbLigne3.Text; varsGlobe._Ligne4 = tbLigne4.Text; varsGlobe._Ligne5 = tbLigne5.Text; varsGlobe._Ligne6 = tbLigne6.Text;
                    varsGlobe._DecretPV = tbDecretPV.Text; varsGlobe._DecretInv1 = tbDecretInv1.Text; varsGlobe._DecretInv2 = tbDecretInv2.Text; varsGlobe._DecretInv3 = tbDecretInv3.Text;
                    // Updates the single structure row selected by its NumControle value. No
                    // insert branch exists for this table, so that row must already exist.
                    InStr = "update tb_Structure set  NomStruc =?, RaisonSociale =?, DomaineStruc =?, LogoStruc =?, DescripStruc =?, AdresseStruc =?, BPStruc =?, VilleStruc =?, PaysStruc =?, " +
                        "Tel1Struc =?, Tel2Struc =?, FaxStruc =?, GSMStruc =?, EmailStruc =?, SitewebStruc =?, RCCMStruc =?, NomRCCMStruc =?, NifStruc =?, NomNifStruc =?, " +
                        "NumTaxeStruc =?, NomTaxeStruc =?, SecuStruc =?, NomSecuStruc =?, NomBank1Struc =?, CodeBank1Struc =?, SwiftBank1Struc =?, CompteBank1Struc =?, CleCompteBank1Struc =?, " +
                        "PreparePar =?, StPreparePar =?, SignPreparePar =?, RevuPar =?, StRevuPar =?, SignRevuPar =?, AprouvPar1 =?, StAprouvPar1 =?, SignAprouvPar1 =?, " +
                        "AprouvPar2 =?, StAprouvPar2 =?, SignAprouvPar2 =?, AprouvPar3 =?, StAprouvPar3 =?, SignAprouvPar3 =?, " +
                        "Ligne1 =?, Ligne2 =?, Ligne3 =?, Ligne4 =?, Ligne5 =?, Ligne6 =?, DecretPV =?, DecretInv1 =?, DecretInv2 =?, DecretInv3 =? where NumControle = 'nyb'";
                    // The order of this array must match the order of the placeholders above;
                    // inserting a column in one without the other shifts every later value into
                    // the wrong column.
                    _valeurs.AddRange(new object[] { varsGlobe._NomStruc, varsGlobe._RaisonSociale, varsGlobe._DomaineStruc, varsGlobe._LogoStruc, varsGlobe._DescripStruc,
                        varsGlobe._AdresseStruc, varsGlobe._BPStruc, varsGlobe._VilleStruc, varsGlobe._PaysStruc,
                        varsGlobe._Tel1Struc, varsGlobe._Tel2Struc, varsGlobe._FaxStruc, varsGlobe._GSMStruc, varsGlobe._EmailStruc, varsGlobe._SitewebStruc,
                        varsGlobe._RCCMStruc, varsGlobe._NomRCCMStruc, varsGlobe._NifStruc, varsGlobe._NomNifStruc,
                        varsGlobe._NumTaxeStruc, varsGlobe._NomTaxeStruc, varsGlobe._SecuStruc, varsGlobe._NomSecuStruc,
                        varsGlobe._NomBank1Struc, varsGlobe._CodeBank1Struc, varsGlobe._SwiftBank1Struc, varsGlobe._CompteBank1Struc, varsGlobe._CleCompteBank1Struc,
                        varsGlobe._PreparePar, varsGlobe._StPreparePar, varsGlobe._SignPreparePar, varsGlobe._RevuPar, varsGlobe._StRevuPar, varsGlobe._SignRevuPar,
                        varsGlobe._AprouvPar1, varsGlobe._StAprouvPar1, varsGlobe._SignAprouvPar1, varsGlobe._AprouvPar2, varsGlobe._StAprouvPar2, varsGlobe._SignAprouvPar2,
                        varsGlobe._AprouvPar3, varsGlobe._StAprouvPar3, varsGlobe._SignAprouvPar3,
                        varsGlobe._Ligne1, varsGlobe._Ligne2, varsGlobe._Ligne3, varsGlobe._Ligne4, varsGlobe._Ligne5, varsGlobe._Ligne6,
                        varsGlobe._DecretPV, varsGlobe._DecretInv1, varsGlobe._DecretInv2, varsGlobe._DecretInv3 });
                    msgfAjout = "Les infos sur votre structure sont validées avec succès";
                }
                if (_tab == 1)
                {
                    // Each empty box falls back to a default. With an empty year box in 2024, for
                    // example, the year becomes "2024" and the start and end dates become
                    // "01/01/2024" and "31/12/2024".
                    varsGlobe._Exercice = !string.IsNullOrEmpty(tbExercice.Text) ? tbExercice.Text : System.DateTime.Today.Year.ToString();
                    // When the year box never gained focus, _Exo is still empty, so the update key
                    // falls back to the year being saved.
                    _Exo = string.IsNullOrEmpty(_Exo) ? varsGlobe._Exercice : _Exo;
                    varsGlobe._DureeExo = !string.IsNullOrEmpty(tbDureeExo.Text) ? tbDureeExo.Text : "12";
                    varsGlobe._DebutExo = !string.IsNullOrEmpty(dpDebutExo.Text) ? dpDebutExo.Text : "01/01/" + varsGlobe._Exercice;
                    varsGlobe._FinExo = !string.IsNullOrEmpty(dpFinExo.Text) ? dpFinExo.Text : "31/12/" + varsGlobe._Exercice;
                    // An empty country falls back to the country typed on the structure tab.
                    varsGlobe._PaysExo = !string.IsNullOrEmpty(cbPaysExo.Text) ? cbPaysExo.Text : tbPaysStruc.Text;
                    varsGlobe._SystemeExo = cbSystemeExo.Text;
                    varsGlobe._Devise = !string.IsNullOrEmpty(cbDevise.Text) ? cbDevise.Text : "F CFA";
                    varsGlobe._PrecisionDeci = !string.IsNullOrEmpty(tbPrecisionDeci.Text) ? tbPrecisionDeci.Text : "0";
                    varsGlobe._NomTaxe = !string.IsNullOrEmpty(tbNomTaxe.Text) ? tbNomTaxe.Text : "TVA"; varsGlobe._ValeurTaxe = !string.IsNullOrEmpty(tbValeurTaxe.Text) ? tbValeurTaxe.Text : "19";
                    // Tax application and tax splitting exclude each other: applied is stored as
                    // "1" only when its box is checked and the split box is not, so checking both
                    // stores applied "0" and split "1".
                    varsGlobe._isTaxeApp = ckbisTaxeApp.IsChecked == true && ckbisTaxeRepartie.IsChecked == false ? "1" : "0"; varsGlobe._isTaxeRepartie = ckbisTaxeRepartie.IsChecked == true ? "1" : "0";
                    varsGlobe._NomBIC = !string.IsNullOrEmpty(tbNomBIC.Text) ? tbNomBIC.Text : "BIC"; varsGlobe._ValeurBIC = !string.IsNullOrEmpty(tbValeurBIC.Text) ? tbValeurBIC.Text : "2";
                    varsGlobe._isBICApp = ckbisBICApp.IsChecked == true ? "1" : "0";
                    varsGlobe._FormaNum = !string.IsNullOrEmpty(tbFormaNum.Text) ? tbFormaNum.Text : "XY000000";
                    varsGlobe._isNumAuto = ckbisNumAuto.IsChecked == true ? "1" : "0";
                    varsGlobe._ModelFact = !string.IsNullOrEmpty(cbModelFact.Text) ? cbModelFact.Text : "Standard";
                    varsGlobe._isImpAuto = ckbisImpAuto.IsChecked == true ? "1" : "0";
                    // An empty voucher model falls back to whatever invoice model was chosen just
                    // above, including its own "Standard" default.
                    varsGlobe._ModelBordero = !string.IsNullOrEmpty(cbModelBordero.Text) ? cbModelBordero.Text : varsGlobe._ModelFact;
                    varsGlobe._isBorderoAuto = ckbisBorderoAuto.IsChecked == true ? "1" : "0";
                    varsGlobe._InitNumSortie = !string.IsNullOrEmpty(tbInitNumSortie.Text) ? tbInitNumSortie.Text : "ST000000";
                    varsGlobe._InitNumAffec = !string.IsNullOrEmpty(tbInitNumAffec.Text) ? tbInitNumAffec.Text : "AF000000";
                    varsGlobe._InitNumBCMD = !string.IsNullOrEmpty(tbInitNumBCMD.Text) ? tbInitNumBCMD.Text : "BC000000";
                    varsGlobe._InitNumPV = !string.IsNullOrEmpty(tbInitNumPV.Text) ? tbInitNumPV.Text : "PV000000";
                    varsGlobe._InitExprB = !string.IsNullOrEmpty(tbInitExprB.Text) ? tbInitExprB.Text : "EB000000";
                    varsGlobe._NbrFact = !string.IsNullOrEmpty(tbNbrFact.Text) ? tbNbrFact.Text : "1";
                    varsGlobe._Cotation = !string.IsNullOrEmpty(tbCotation.Text) ? tbCotation.Text : "PROFORMA";
                    varsGlobe._DureeValid = !string.IsNullOrEmpty(tbDureeValid.Text) ? tbDureeValid.Text : "30";
                    varsGlobe._CondiPaie = !string.IsNullOrEmpty(tbCondiPaie.Text) ? tbCondiPaie.Text : "100% à la livraison!!!";
                    varsGlobe._GestErreur = tbGestErreur.Text; varsGlobe._GestionRetour = tbGestionRetour.Text;
                    varsGlobe._CmpteFournisseur = tbCmpteFournisseur.Text; varsGlobe._CmpteAchat = tbCmpteAchat.Text;
                    varsGlobe._CmpteClient = tbCmpteClient.Text; varsGlobe._CmpteVente = tbCmpteVente.Text;
                    varsGlobe._CmpteBenef = tbCmpteBenef.Text; varsGlobe._CmpteDonation = tbCmpteDonation.Text;
                    varsGlobe._CmpteDetenteur = tbCmpteDetenteur.Text; varsGlobe._CmpteAffect = tbCmpteAffect.Text;
                    varsGlobe._CmpteGerant = tbCmpteGerant.Text; varsGlobe._CmpteTransfert = tbCmpteTransfert.Text;
                    // Numeric columns go through EnNombre, so any of them containing letters makes
                    // the whole save fail and roll back.
                    _valeurs.AddRange(new object[] { varsGlobe._Exercice, EnNombre(varsGlobe._DureeExo), varsGlobe._DebutExo, varsGlobe._FinExo, varsGlobe._PaysExo,
                        varsGlobe._SystemeExo, varsGlobe._Devise, EnNombre(varsGlobe._PrecisionDeci),
                        varsGlobe._NomTaxe, EnNombre(varsGlobe._ValeurTaxe), varsGlobe._NomBIC, EnNombre(varsGlobe._ValeurBIC),
                        varsGlobe._FormaNum, varsGlobe._ModelFact, varsGlobe._ModelBordero,
                        varsGlobe._InitNumSortie, varsGlobe._InitNumAffec, varsGlobe._InitNumBCMD, varsGlobe._InitNumPV, varsGlobe._InitExprB, EnNombre(varsGlobe._NbrFact),
                        varsGlobe._Cotation, EnNombre(varsGlobe._DureeValid), varsGlobe._CondiPaie, varsGlobe._GestErreur, varsGlobe._GestionRetour,
                        varsGlobe._CmpteFournisseur, varsGlobe._CmpteAchat, varsGlobe._CmpteClient, varsGlobe._CmpteVente, varsGlobe._CmpteBenef,
                        varsGlobe._CmpteDonation, varsGlobe._CmpteDetenteur, varsGlobe._CmpteAffect, varsGlobe._CmpteGerant, varsGlobe._CmpteTransfert });
                    // The flag is cleared before the command runs, so a failed insert is followed
                    // by an update on the next save unless the new button is pressed again.
                    if (_newOn)
                    {
                        _newOn = false;
                        // The flag values are built into the statement text as 0 or 1 between the
                        // ? placeholders. The 36 values in _valeurs fill the placeholders in the
                        // order written.
                        InStr = "insert into tb_Config (Exercice, DureeExo, DebutExo, FinExo, PaysExo, SystemeExo, Devise, PrecisionDeci, " +
                        "isTaxeRepartie, NomTaxe, ValeurTaxe, isTaxeApp, NomBIC, ValeurBIC, isBICApp, FormaNum, isNumAuto, ModelFact, isImpAuto, ModelBordero, isBorderoAuto, " +
                        "InitNumSortie, InitNumAffec, InitNumBCMD, InitNumPV, InitExprB, NbrFact, Cotation, DureeValid, CondiPaie, GestErreur, GestionRetour, CmpteFournisseur, CmpteAchat, " +
                        "CmpteClient, CmpteVente, CmpteBenef, CmpteDonation, CmpteDetenteur, CmpteAffect, CmpteGerant, CmpteTransfert) values (?, ?, ?, ?, ?, ?, ?, ?, " + varsGlobe._isTaxeRepartie +
                        ", ?, ?, " + varsGlobe._isTaxeApp + ", ?, ?, " + varsGlobe._isBICApp + ", ?, " + varsGlobe._isNumAuto + ", ?, " + varsGlobe._isImpAuto + ", ?, " + varsGlobe._isBorderoAuto +
                        ", ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
                    }
                    else
                    {
                        // Same column order as the insert, followed by one more placeholder for
                        // the year in the where clause.
                        InStr = "update tb_Config set  Exercice =?, DureeExo =?, DebutExo =?, FinExo =?, PaysExo =?, SystemeExo =?, Devise =?, PrecisionDeci =?, isTaxeRepartie =" + varsGlobe._isTaxeRepartie +
                            ", NomTaxe =?, ValeurTaxe =?, isTaxeApp =" + varsGlobe._isTaxeApp + ", NomBIC =?, ValeurBIC =?, isBICApp =" + varsGlobe._isBICApp + ", FormaNum =?, isNumAuto =" + varsGlobe._isNumAuto +
                            ", ModelFact =?, isImpAuto =" + varsGlobe._isImpAuto + ", ModelBordero =?, isBorderoAuto =" + varsGlobe._isBorderoAuto +
                            ", InitNumSortie =?, InitNumAffec =?, InitNumBCMD =?, InitNumPV =?, InitExprB =?, NbrFact =?, Cotation =?, DureeValid =?, CondiPaie =?, GestErreur =?, GestionRetour =?, " +
                            "CmpteFournisseur =?, CmpteAchat =?, CmpteClient =?, CmpteVente =?, CmpteBenef =?, CmpteDonation =?, CmpteDetenteur =?, CmpteAffect =?, CmpteGerant =?, CmpteTransfert =? " +
                            "where Exercice=?";
                        // This value must be added last, because the where placeholder comes after
                        // every set placeholder.
                        _valeurs.Add(_Exo);
                    }
                    msgfAjout = "Les paramètres sont validés avec succès";
                }
                if (_tab == 2)
                {
                    // Tab 2 builds a user row from the form. Unlike tabs 0 and 1, nothing is
                    // copied into varsGlobe here.
                    string _NomUtilisateur = tbNomUtilisateur.Text, _PrenomUtilisateur = tbPrenomUtilisateur.Text, _LoginUtilisateur = tbLoginUtilisateur.Text;
                    // The password comes from the password box if something is typed there,
                    // otherwise from tbthePasseWord (the stored value shown for the current user),
                    // and otherwise from a fixed default.
                    string _thePasseWord = !string.IsNullOrEmpty(tbPasseWord.Password.ToString()) ? tbPasseWord.Password.ToString() : !string.IsNullOrEmpty(tbthePasseWord.Text) ? tbthePasseWord.Text : "CHANGE_ME";
                    // A newly typed password, or any value shorter than 30 characters, is hashed
                    // with MD5 into 32 uppercase hex characters with the dashes of BitConverter
                    // removed. A 32-character value already stored in tbthePasseWord is therefore
                    // kept as it is and not hashed a second time. ASCIIEncoding.Default is the
                    // inherited Encoding.Default, so the bytes come from the system default
                    // encoding.
                    if (!string.IsNullOrEmpty(tbPasseWord.Password.ToString()) || _thePasseWord.Length < 30) { md5 = new MD5CryptoServiceProvider(); originalBytes = System.Text.ASCIIEncoding.Default.GetBytes(_thePasseWord); encodedBytes = md5.ComputeHash(originalBytes); _thePasseWord = BitConverter.ToString(encodedBytes).Replace("-", ""); }
                    string NomUtilisateur = _NomUtilisateur, PrenomUtilisateur = _PrenomUtilisateur, LoginUtilisateur = _LoginUtilisateur, thePasseWord = _thePasseWord;
                    // Each checkbox becomes "1" or "0". Approval levels 2 and 3 exclude each
                    // other: if both are checked, both are stored as "0".
                    string isAccesConf = ckbisAccesConf.IsChecked == true ? "1" : "0", isAccesPriv = ckbisAccesPriv.IsChecked == true ? "1" : "0", isAccesAjout = ckbisAccesAjout.IsChecked == true ? "1" : "0",
                        isAccesModif = ckbisAccesModif.IsChecked == true ? "1" : "0", isAccesEntre = ckbisAccesEntre.IsChecked == true ? "1" : "0", isAccesSortie = ckbisAccesSortie.IsChecked == true ? "1" : "0",
                        isAccesMatiere = ckbisAccesMatiere.IsChecked == true ? "1" : "0", isAccesMouvement = ckbisAccesMouvement.IsChecked == true ? "1" : "0",
                        isAccesBenef = ckbisAccesBenef.IsChecked == true ? "1" : "0", isAccesFournisseur = ckbisAccesFournisseur.IsChecked == true ? "1" : "0",
                        isAccesBCMD = ckbisAccesBCMD.IsChecked == true ? "1" : "0", isAccesBesion = ckbisAccesBesion.IsChecked == true ? "1" : "0", isAccesPV = ckbisAccesPV.IsChecked == true ? "1" : "0",
                        isAccesDepouillement = ckbisAccesDepouillement.IsChecked == true ? "1" : "0", isAccesValeur = ckbisAccesValeur.IsChecked == true ? "1" : "0", isAccesLocal = ckbisAccesLocal.IsChecked == true ? "1" : "0",
                        isAccesStock = ckbisAccesStock.IsChecked == true ? "1" : "0", isAccesHistorique = ckbisAccesHistorique.IsChecked == true ? "1" : "0", isRevizDoc = ckbisRevizDoc.IsChecked == true ? "1" : "0",
                        isApprouv1Doc = ckbisApprouv1Doc.IsChecked == true ? "1" : "0", isApprouv2Doc = ckbisApprouv2Doc.IsChecked == true && ckbisApprouv3Doc.IsChecked == false ? "1" : "0", isApprouv3Doc = ckbisApprouv3Doc.IsChecked == true && ckbisApprouv2Doc.IsChecked == false ? "1" : "0";
                    if (_newOn)
                    {
                        _newOn = false;
                        // The four text values are parameters. All access flags are written into
                        // the statement as literals, in the same order as the column list.
                        InStr = "insert into tb_Users (NomUtilisateur, PrenomUtilisateur, LoginUtilisateur, thePasseWord, isAccesConf, isAccesPriv, isAccesAjout, isAccesModif, isAccesEntre, isAccesSortie, isAccesMatiere, isAccesMouvement, " +
                        "isAccesBenef, isAccesFournisseur, isAccesBCMD, isAccesBesion, isAccesPV, isAccesDepouillement, isAccesValeur, isAccesLocal, isAccesStock, isAccesHistorique, isRevizDoc, isApprouv1Doc, isApprouv2Doc, isApprouv3Doc) values (" +
                        "?, ?, ?, ?, " +
                        isAccesConf + ", " + isAccesPriv + ", " + isAccesAjout + ", " + isAccesModif + ", " + isAccesEntre + ", " + isAccesSortie + ", " + isAccesMatiere + ", " + isAccesMouvement + ", " +
                        isAccesBenef + ", " + isAccesFournisseur + ", " + isAccesBCMD + ", " + isAccesBesion + ", " + isAccesPV + ", " + isAccesDepouillement + ", " + isAccesValeur + ", " + isAccesLocal + ", " + isAccesStock + ", " + isAccesHistorique + ", " +
                            isRevizDoc + ", " + isApprouv1Doc + ", " + isApprouv2Doc + ", " + isApprouv3Doc + ") ";
                        _valeurs.AddRange(new object[] { NomUtilisateur, PrenomUtilisateur, LoginUtilisateur, thePasseWord });
                    }
                    else
                    {
                        // Rows are matched by login, so the login itself is never changed by an
                        // update. Editing the login box instead targets whichever user has the new
                        // login.
                        InStr = "update tb_Users set NomUtilisateur =?, PrenomUtilisateur =?, thePasseWord =?, isAccesConf =" + isAccesConf + ", isAccesPriv =" + isAccesPriv +
                            ", isAccesAjout =" + isAccesAjout + ", isAccesModif =" + isAccesModif + ", isAccesEntre =" + isAccesEntre + ", isAccesSortie =" + isAccesSortie + ", isAccesMatiere =" + isAccesMatiere + ", isAccesMouvement =" + isAccesMouvement +
                            ", isAccesBenef =" + isAccesBenef + ", isAccesFournisseur =" + isAccesFournisseur + ", isAccesBCMD =" + isAccesBCMD + ", isAccesBesion =" + isAccesBesion + ", isAccesPV =" + isAccesPV +
                            ", isAccesDepouillement =" + isAccesDepouillement + ", isAccesValeur =" + isAccesValeur + ", isAccesLocal =" + isAccesLocal + ", isAccesStock =" + isAccesStock + ", isAccesHistorique =" + isAccesHistorique +
                            ", isRevizDoc =" + isRevizDoc + ", isApprouv1Doc =" + isApprouv1Doc + ", isApprouv2Doc =" + isApprouv2Doc + ", isApprouv3Doc =" + isApprouv3Doc + " where LoginUtilisateur =?";
                        // The login goes last because it fills the where placeholder, after the
                        // three set placeholders.
                        _valeurs.AddRange(new object[] { NomUtilisateur, PrenomUtilisateur, thePasseWord, LoginUtilisateur });
                    }
                    msgfAjout = "Les droits d'accès sont validés avec succès";
                }
                // Tab 3 prepares no statement. Only the success message is set, and an empty
                // transaction is committed.
                if (_tab == 3)
                    msgfAjout = "Les données sont validées avec succès";

                // The statement is run only when a branch built one, which is why tab 3 still
                // reaches the commit.
                if (InStr != "")
                {
                    cd_manip = new OleDbCommand(InStr, Conn, _transact);
                    // The "?" names are ignored by OleDb; only the order in which parameters are
                    // added matters.
                    foreach (object _valeur in _valeurs) cd_manip.Parameters.AddWithValue("?", _valeur);
                    cd_manip.ExecuteNonQuery();
                }
                this._transact.Commit();
                Conn.Close();
                // The old-year key is cleared only after a successful commit. After a failure it
                // is kept, so a retry still updates the original row.
                _Exo = "";
            }
            catch (Exception EE)
            {
                // The check skips rollback when the transaction was never started, for example
                // when Open failed, or has already finished.
                if (_transact != null && _transact.Connection != null) _transact.Rollback();
                Conn.Close();
                // The message is later shown under the same information box as a success, so the
                // caller cannot tell the two apart except by the text.
                msgfAjout = EE.Message;
            }
        }
        /// <summary>
        /// Reloads all three tables and binds them to the tabs. It then enables the tabs and
        /// buttons according to the current user's privileges held in lesPrivlege.
        /// </summary>
        public void ChargerConfig()
        {
            try
            {
                //INSTRUCTIOn DE SELECTION DES DIFFERENTES TABLES
                string InStr = "select * from tb_Structure; "; string InStr1 = "select * from tb_Users;"; string InStr2 = "select * from tb_Config;";
                Conn.ConnectionString = StrConn;
                // Fill appends rows to an existing table, so the DataSet is cleared first to avoid
                // duplicate rows when this method runs more than once.
                Conn.Open(); dsConfig.Clear();
                MyAdapter.SelectCommand = new OleDbCommand(InStr, Conn); MyAdapter.Fill(dsConfig, "tb_Struct"); maStruct = dsConfig.Tables["tb_Struct"];
                MyAdapter.SelectCommand = new OleDbCommand(InStr1, Conn); MyAdapter.Fill(dsConfig, "tb_Users"); mesUsers = dsConfig.Tables["tb_Users"];
                MyAdapter.SelectCommand = new OleDbCommand(InStr2, Conn); MyAdapter.Fill(dsConfig, "tb_Config"); mesConfig = dsConfig.Tables["tb_Config"];
                Conn.Close();
                // Binding the whole table as DataContext makes the controls show the current row
                // of the table's default view, which myNav later moves.
                wpStructure.DataContext = maStruct; spReference.DataContext = maStruct;
                wpCompta.DataContext = mesConfig;
                wpAcces.DataContext = mesUsers;
                // The accounting tab opens for users with add or edit rights, and the access tab
                // only for users with privilege rights.
                itCompta.IsEnabled = lesPrivlege._isAccesAjout || lesPrivlege._isAccesModif ? true : false; itAcces.IsEnabled = lesPrivlege._isAccesPriv;
                btNouveau.IsEnabled = lesPrivlege._isAccesAjout; btValider.IsEnabled = lesPrivlege._isAccesAjout || lesPrivlege._isAccesModif ? true : false;
            }
            catch (Exception)
            {
                Conn.Close();
                MessageBox.Show("Erreur survenue lors de la connexion à la base de données. \nVérifiez si elle n'est pas ouverte ailleurs ou un accès concurrentiel réseau", "Compta Mat : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        private void tabParam_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Only the selected tab's header gets a light grey border; indexes 0 to 3 match
                // the order of the four tabs.
                itStructure.BorderBrush = tabParam.SelectedIndex == 0 ? System.Windows.Media.Brushes.LightGray : System.Windows.Media.Brushes.Transparent;
                itCompta.BorderBrush = tabParam.SelectedIndex == 1 ? System.Windows.Media.Brushes.LightGray : System.Windows.Media.Brushes.Transparent;
                itAcces.BorderBrush = tabParam.SelectedIndex == 2 ? System.Windows.Media.Brushes.LightGray : System.Windows.Media.Brushes.Transparent;
                itAutres.BorderBrush = tabParam.SelectedIndex == 3 ? System.Windows.Media.Brushes.LightGray : System.Windows.Media.Brushes.Transparent;
                try
                {
                    // Navigation and the new button only apply to tab 1 (years) and tab 2 (users).
                    btNouveau.IsEnabled = tabParam.SelectedIndex == 1 || tabParam.SelectedIndex == 2 ? true : false;
                    btSuivant.IsEnabled = btNouveau.IsEnabled; btPrecedent.IsEnabled = btNouveau.IsEnabled;
                    if (tabParam.SelectedIndex == 1)
                    {
                        // Any tab other than 1 points the navigator at the users table, so the
                        // structure tab and tab 3 also move the users view to its last row.
                        myNav = CollectionViewSource.GetDefaultView(mesConfig);
                    }
                    else
                    {
                        myNav = CollectionViewSource.GetDefaultView(mesUsers);
                    }
                    // Selecting a tab shows its last row, for example the most recently added
                    // year.
                    myNav.MoveCurrentToLast();
                }
                catch (Exception) { }
            }
            catch (Exception RR) { MessageBox.Show(RR.Message); }
        }

        private void cbRaisonSociale_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The list of legal forms is filled only once, on the first focus while the combo
                // box is still empty.
                if (cbRaisonSociale.Items.Count <= 0)
                {
                    cbRaisonSociale.Items.Clear();
                    cbRaisonSociale.Items.Add("EI  : Entreprise Individuelle"); cbRaisonSociale.Items.Add("EURL: Entreprise Unipersonnelle à Responsabilité Limitée");
                    cbRaisonSociale.Items.Add("SARL: Société Anonyme à Responsabilité Limitée"); cbRaisonSociale.Items.Add("SA  : Société Anonyme");
                    cbRaisonSociale.Items.Add("GIE : Groupement d'Intérêt Economique"); cbRaisonSociale.Items.Add("SEM : Société d'Economie Mixte");
                    cbRaisonSociale.Items.Add("ONG : Organisation Non Gouvernementale"); cbRaisonSociale.Items.Add("SCP : Société Civile Professionnelle");
                    cbRaisonSociale.Items.Add("SAS : Société par Action Simplifiée"); cbRaisonSociale.Items.Add("SCA : Société en Commandite par Action");
                    cbRaisonSociale.Items.Add("SEL : Société d'Exercice Libéral"); cbRaisonSociale.Items.Add("EPIC : "); cbRaisonSociale.Items.Add("OG : Organisation Gouvernementale"); cbRaisonSociale.Items.Add("SG : Structure Gouvernementale");
                    cbRaisonSociale.Items.Add("CT : Collectivité Territoriale");
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// If the logo path is not the bundled default image, the user must confirm the change. The
        /// chosen file is then copied, overwriting any file of the same name, into _dossierFichier,
        /// and the path of that copy is stored and previewed. While the default image is still set,
        /// the chosen file's own path is stored as it is, with no copy and no preview.
        /// </summary>
        private void btLoaderLogo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (tbLogoStruc.Text != @"Resources\logoToReplaceM.png")  //Nom du logo à remplacer "logoToReplaceM.png"
                {
                    string message = "Voulez vous changer votre logo ?";
                    MessageBoxResult result = MessageBox.Show(message, "Salaire+ : Logo société", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        OpenFileDialog op = new OpenFileDialog();
                        op.Filter = "Image Files(*.png;*.jpg; *.jpeg; *.gif; *.bmp)|*.png;*.jpg; *.jpeg; *.gif; *.bmp";
                        if (op.ShowDialog() == true)
                        {
                            if (!System.IO.Directory.Exists(_dossierFichier))
                            {
                                System.IO.Directory.CreateDirectory(_dossierFichier);
                            }
                            // SafeFileName is only the file name, so logos from different folders
                            // with the same name overwrite each other's copy.
                            string pathNL = System.IO.Path.Combine(_dossierFichier, op.SafeFileName);
                            System.IO.File.Copy(op.FileName, pathNL, true);
                            tbLogoStruc.Text = pathNL;
                            imgLoaderLogo.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(tbLogoStruc.Text, UriKind.RelativeOrAbsolute));
                        }
                    }
                }
                else
                {
                    OpenFileDialog op = new OpenFileDialog();
                    op.Filter = "Image Files(*.png;*.jpg; *.jpeg; *.gif; *.bmp)|*.png;*.jpg; *.jpeg; *.gif; *.bmp";
                    if (op.ShowDialog() == true)
                    {
                        tbLogoStruc.Text = op.FileName;
                    }
                }
            }
            catch (Exception EE) { MessageBox.Show(EE.Message + "Erreur survenue lors du chargement du logo", "Compta Mat : Chargement logo", MessageBoxButton.OK, MessageBoxImage.Hand); }
        }

        private void tbExercice_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Typing a year fills the start and end dates as dd/MM/yyyy: "2025" gives
                // "01/01/2025" and "31/12/2025".
                dpDebutExo.Text = "01/01/" + tbExercice.Text;
                dpFinExo.Text = "31/12/" + tbExercice.Text;
            }
            catch (Exception) { }
        }

        private void tbExercice_GotFocus(object sender, RoutedEventArgs e)
        {
            // Remembers the year before editing, so that ManipConfig can update the row stored
            // under that year.
            _Exo = tbExercice.Text;
        }

        private void tbPassConfirm_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Comparison happens when focus leaves the confirmation box. A mismatch only warns
                // and moves focus; saving is not blocked here.
                if (tbPasseWord.Password != tbPassConfirm.Password)
                {
                    tbthePasseWord.Focus();
                    System.Windows.MessageBox.Show("Le mot de passe doit être conforme", "Compta Mat : Conformité de mot de passe", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception) { }
        }

        private void tbNomTaxeStruc_LostFocus(object sender, RoutedEventArgs e)
        {
            // Copies the tax name entered on the structure tab into the tax name box of the
            // accounting tab.
            tbNomTaxe.Text = tbNomTaxeStruc.Text;
        }

        private void btQEnteteEtat_Click(object sender, RoutedEventArgs e)
        {
            brEnteteEtat.Visibility = Visibility.Hidden;
        }

        private void cbRaisonSociale_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The substrings match the legal forms "OG : Organisation Gouvernementale", "SG :
                // Structure Gouvernementale" and "CT : Collectivité Territoriale", and also "ONG :
                // Organisation Non Gouvernementale", since it contains "ouverne" too. For these
                // the state-header panel is shown; btQEnteteEtat_Click hides it again.
                if (cbRaisonSociale.Text.Contains("ouverne") || cbRaisonSociale.Text.Contains("errito"))
                    brEnteteEtat.Visibility = Visibility.Visible;
            }
            catch (Exception) { }
        }

        private void btValider_Click(object sender, RoutedEventArgs e)
        {
            string message = "Voulez vous validez ces données ?";
            MessageBoxResult result = MessageBox.Show(message, "Compta Mat : Paramètres de configuration", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                msgfAjout = "";
                // The selected tab index picks the branch in ManipConfig. msgfAjout is cleared
                // first so that an index outside 0 to 3 shows an empty message instead of a stale
                // one.
                ManipConfig(tabParam.SelectedIndex);
                MessageBox.Show(msgfAjout, "Compta Mat : Paramètres de configuration", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void btNouveau_Click(object sender, RoutedEventArgs e)
        {
            // The flag stays set until a save of tab 1 or 2 uses it, or a navigation button clears
            // it.
            _newOn = true;
            if (tabParam.SelectedIndex == 2)
            {
                // Clearing both password boxes makes ManipConfig fall back to the default password
                // unless a new one is typed.
                tbLoginUtilisateur.Text = ""; tbNomUtilisateur.Text = ""; tbPrenomUtilisateur.Text = ""; tbthePasseWord.Text = ""; tbPasseWord.Password = "";
                tbLoginUtilisateur.Focus();
            }
            if (tabParam.SelectedIndex == 1)
            {
                // Only the year is cleared; the other accounting fields keep the values shown, and
                // those become the new year's settings unless edited.
                tbExercice.Text = ""; tbExercice.Focus();
            }
        }

        private void btPrecedent_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Moving before the first row leaves the view without a current item, so the bound
                // boxes read empty, and the check below then returns to the first row. The check
                // reads both the login and the year box, whichever tab is shown.
                myNav.MoveCurrentToPrevious();
                if (tbLoginUtilisateur.Text == "" || tbExercice.Text == "")
                    myNav.MoveCurrentToFirst();
                // Navigating cancels a pending new record, so the next save updates the displayed
                // row.
                _newOn = false;
            }
            catch (Exception) { }
        }

        private void btSuivant_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Mirrors the previous button: stepping past the last row empties the bound boxes,
                // and the view returns to the last row.
                myNav.MoveCurrentToNext();
                if (tbLoginUtilisateur.Text == "" || tbExercice.Text == "")
                    myNav.MoveCurrentToLast();
                _newOn = false;
            }
            catch (Exception) { }
        }

        private void btClasse_Click(object sender, RoutedEventArgs e)
        {
            // Each of these four buttons stores a different code in varsGlobe._CodeNomancla before
            // creating a Nomenclature window. The constructor takes no argument, so this shared
            // value is how the window is told which list to show, and it must be written first.
            // The window is opened without blocking this one.
            varsGlobe._CodeNomancla = "cls";
            Nomenclature acl = new Nomenclature();
            acl.Show();
        }

        private void btCategorie_Click(object sender, RoutedEventArgs e)
        {
            varsGlobe._CodeNomancla = "ctg";
            Nomenclature acl = new Nomenclature();
            acl.Show();
        }

        private void btSousCatg_Click(object sender, RoutedEventArgs e)
        {
            varsGlobe._CodeNomancla = "scg";
            Nomenclature acl = new Nomenclature();
            acl.Show();
        }

        private void btDepot_Click(object sender, RoutedEventArgs e)
        {
            varsGlobe._CodeNomancla = "dep";
            Nomenclature acl = new Nomenclature();
            acl.Show();
        }

        private void cbDevise_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The currency list is filled once, on the first focus while the combo box is
                // still empty. "F CFA" is among the entries and is also the default used by
                // ManipConfig when no currency is chosen.
                if (cbDevise.Items.Count <= 0)
                {
                    cbDevise.Items.Add("XOF"); cbDevise.Items.Add("F CFA"); cbDevise.Items.Add("EUR"); cbDevise.Items.Add("MAD"); cbDevise.Items.Add("DZD"); cbDevise.Items.Add("CHF"); cbDevise.Items.Add("USD");
                    cbDevise.Items.Add("CAD"); cbDevise.Items.Add("AUD"); cbDevise.Items.Add("GBP"); cbDevise.Items.Add("FRANC"); cbDevise.Items.Add("NAIRA"); cbDevise.Items.Add("CEDI"); cbDevise.Items.Add("RAND");
                    cbDevise.Items.Add("YUAN"); cbDevise.Items.Add("YEN"); cbDevise.Items.Add("ROUPIE"); cbDevise.Items.Add("PESO"); cbDevise.Items.Add("RIYAL"); cbDevise.Items.Add("SHEQEL"); cbDevise.Items.Add("LIVRE");
                }
            }
            catch (Exception) { }
        }
    }
}
