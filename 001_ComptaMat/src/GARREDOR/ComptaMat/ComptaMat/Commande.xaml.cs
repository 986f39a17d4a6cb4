/*
 * Manages purchase orders in a WPF window backed by an OLE DB database. ChargerBonCMD fills
 * DataTables with today's order headers, all order lines, quotation evaluations, every order
 * number, and the supplier, material and need reference rows. The grid and the detail panels are
 * bound to one DataView, so moving myNav changes what every panel shows. Order lines and supplier
 * evaluations are WrapPanel rows built in code, and every handler reaches their child controls by
 * fixed index. The string codeModif ("" browse, "I" new, "U" modify) gates the editing handlers
 * and picks what ManipBonCMD writes; ManipBonCMD runs every statement in one transaction and then
 * reloads through ChargerBonCMD.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Input;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Documents;
using DatePicker = Microsoft.Windows.Controls.DatePicker;

namespace ComptaMat
{
    /// <summary>
    /// Logique d'interaction pour Commande.xaml
    /// </summary>
    public partial class Commande : Window
    {
        #region databaseConf
        /// <summary>
        /// One connection shared by every load and save. Each method opens it and closes it around
        /// its own work, and ManipBonCMD closes it before calling ChargerBonCMD. That order matters
        /// because calling Open on a connection that is already open throws.
        /// </summary>
        private OleDbConnection Conn = new OleDbConnection();
        /// <summary>
        /// Set by ManipBonCMD only while a save runs, and put back to null after commit or
        /// rollback. The catch block in ManipBonCMD depends on this null to know whether a rollback
        /// is still needed.
        /// </summary>
        private OleDbTransaction _transact;
        /// <summary>
        /// MyAdapter fills the order, line, quotation and number tables, and ChargerCMD reuses it
        /// to refill the filtered header table.
        /// </summary>
        private OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
        /// <summary>
        /// MyAdapter2 fills only the reference tables (suppliers, materials, needs), which are
        /// reloaded in browse mode only.
        /// </summary>
        private OleDbDataAdapter MyAdapter2 = new OleDbDataAdapter();
        private OleDbCommand cd_manip;

        /// <summary>
        /// dsBonCMDBis holds only the header table, so the filter can clear and refill it without
        /// losing the lines and quotations in dsBonCMD. dsMatFrn holds the reference tables.
        /// </summary>
        DataSet dsBonCMD = new DataSet(), dsBonCMDBis = new DataSet(), dsMatFrn = new DataSet();
        /// <summary>
        /// mesBonCMD is the header list shown in the grid and may be filtered. mesNumCMD holds the
        /// number of every order whatever its date, and automatic numbering reads it.
        /// </summary>
        DataTable mesBonCMD = new DataTable(), mesNumCMD = new DataTable();
        /// <summary>
        /// mesLigneBonCMD caches every order line; LoadLigneBonCMD and the update branch of
        /// ManipBonCMD look up an order's lines in it by NumBonCMD.
        /// </summary>
        DataTable mesLigneBonCMD = new DataTable(), mesFournis = new DataTable();
        /// <summary>
        /// mesMatiere is searched by designation, reference or code to fill line rows. mesCotation
        /// holds the stored supplier evaluations.
        /// </summary>
        DataTable mesMatiere = new DataTable(), mesCotation = new DataTable();
        /// <summary>
        /// Source of the need-number combo box, loaded on its first focus.
        /// </summary>
        DataTable mesBesoin = new DataTable();
        string StrConn = ConnexionDATA._stringCon;

        /// <summary>
        /// Signature images picked with btCachet_Click are copied here under a GUID-prefixed name.
        /// </summary>
        private string _dossierFichier = ConnexionDATA._dirPath + "\\dossierFichier\\SignFiles";
        /// <summary>
        /// Dépouillement report files and supplier offer files are copied here under GUID-prefixed
        /// names. The folder is created hidden on first use.
        /// </summary>
        private string _dossierFichier2 = ConnexionDATA._dirPath + "\\dossierFichier\\PVFiles";
        #endregion

        //variables fonction
        private lesFonctions _getFonct = new lesFonctions();
        /// <summary>
        /// Builds the printable order document in btImprimer_Click.
        /// </summary>
        private Import_Export _export = new Import_Export();
        /// <summary>
        /// dgIndex follows the grid selection. dgIndexBis keeps the position btEnregistrer_Click
        /// returns to after an update.
        /// </summary>
        private int dgIndex = -1, dgIndexBis = -1;
        /// <summary>
        /// codeModif is the edit mode: "" browse, "I" new order, "U" modify. Many handlers do
        /// nothing while it is empty. msgManip carries ManipBonCMD's success text or exception text
        /// back to the caller. _where, _wher1 and _andor hold the pieces of the filter clause built
        /// by ChargerCMD.
        /// </summary>
        private string codeModif = "", msgManip = "", _drNum = "", _where="", _wher1="", _andor = "";
        /// <summary>
        /// Number of decimals used when formatting amounts. When it is 0, the amount handlers pass
        /// values through double_to_int instead.
        /// </summary>
        private int _decimal = 2;
        /// <summary>
        /// Currency name written after the total in words and saved as Devise. LieParam replaces it
        /// from global settings.
        /// </summary>
        private string _deviz = "F CFA";
        /// <summary>
        /// Default view of the grid's DataView; moving it moves the grid selection and every panel
        /// bound to the same source.
        /// </summary>
        private ICollectionView myNav;
        /// <summary>
        /// When true, an unfiltered ChargerCMD call clears the WHERE clause; the listing and "Tous"
        /// filter set it before calling.
        /// </summary>
        private bool _isTous = true;
        /// <summary>
        /// Set false at the start of ManipBonCMD and true only after commit; btEnregistrer_Click
        /// reads it to decide between the error and success message.
        /// </summary>
        private bool _manipOk = false;

        //variables item
        private WrapPanel wpItem;
        private TextBox tbPrixUnitaire, tbQuantite, tbRemise, tbMotant;
        private ComboBox cbDesignation;
        private TextBox tbReference, tbNumOrdre;
        private TextBox tbNumLot;
        private DatePicker dpDateFabriq, dpDatePeremp;
        private TextBox tbNumControle, tbCodeMat;
        private TextBox tbTypeMat, tbNomDepot;
        /// <summary>
        /// _montTotalHT is the running sum of line amounts shown in lbTotalHT; _montItemHT is one
        /// line's computed amount.
        /// </summary>
        private double _montTotalHT = 0, _montItemHT = 0;
        private double _Quantite = 0, _PrixUnitaire = 0;
        private string _Designation = "", _Reference = "";
        /// <summary>
        /// String forms of a line's values used while building SQL or rows. _anc_QTCmd receives the
        /// stored quantity of an existing line found during an update.
        /// </summary>
        private string _UnitPrice = "", _QTCmd = "0", _anc_QTCmd="0";
        private string _Remise = "0", _Montant = "0";
        private string _NumLot = "", _DateFabriq = "", _DatePeremp = "";
        private string _NumControle = "", _CodeMat = "";
        private string _TypeMat = "", _NomDepot = "";
        /// <summary>
        /// _numOrdre is a 1-based row position in itmDetBonCMD, computed as IndexOf plus one.
        /// _isSupEnd is true when the only row after the current one is hidden (Height 0).
        /// </summary>
        private int _numOrdre = 0;
        private bool _isSupEnd = false;
        /// <summary>
        /// _Rmz is written as the order's general discount (RemiseGen); _RmzItm is a line's
        /// discount percentage.
        /// </summary>
        private double _Rmz = 0, _RmzItm = 0;
        /// <summary>
        /// Sum of TotalHT over the orders currently listed, shown in tbQtValCATotal.
        /// </summary>
        private double _ValCATotal = 0;

        //items justif
        private TextBox tbSoumissio, tbCoutVal, tbCoutNot, tbFonctVal, tbFonctNot;
        private TextBox tbCapaciteVal, tbCapaciteNot, tbDelaiVal, tbDelaiNot, tbGarantieVal;
        private TextBox tbGarantieNot, tbSAVVal, tbSAVNot, tbSolvNot, tbFiscNot, tbEvalFinale, tbDocLien;
        private TextBox tbNumControle2;
        /// <summary>
        /// String or SQL forms of the evaluation columns, filled either from a stored row or from
        /// the controls during a save.
        /// </summary>
        private string _Soumissio = "", _CoutVal = "", _CoutNot = "", _FonctVal = "", _FonctNot = "";
        private string _CapaciteVal = "", _CapaciteNot = "";
        private string _DelaiVal = "", _DelaiNot = "", _GarantieVal = "", _GarantieNot = "";
        private string _SAVVal = "", _SAVNot = "", _SolvNot = "", _FiscNot = "", _EvalFinale = "";
        private string _DocLien = "", _NumControle2 = "";

        /// <summary>
        /// 1-based row position in itmDetJustif, the evaluation counterpart of _numOrdre.
        /// </summary>
        private int _numOrdre2 = 0;

        //FILTRAGE
        private bool filtre=false;

        /// <summary>
        /// Data is loaded first, then LieParam applies settings and privileges. A load error only
        /// shows a message box, so the window still opens with its permissions set.
        /// </summary>
        public Commande()
        {
            InitializeComponent();

            ChargerBonCMD();
            LieParam();
        }
        
        #region Fonctions_Mecaniques
        /// <summary>
        /// Loads today's orders and the cached tables, then rebinds the grid, the detail panels and
        /// myNav to the header view. It also sums TotalHT, resets codeModif to browse mode and
        /// selects the last order. It runs at start-up, after every save, on cancel, and when the
        /// grid gets focus during editing.
        /// </summary>
        private void ChargerBonCMD()
        {
            try
            {
                // Date() is evaluated by the database engine, so the initial list holds only
                // orders whose DateBonCMD equals the current date; the filter can widen it later.
                string req = "select * from tb_BonCMD where DateBonCMD = Date() order by NumBonCMD";
                string reqLigne = "select * from tb_LigneBonCMD order by NumControle";
                string reqFour = "select * from tb_Fournisseur order by NomFournis";
                string reqMatr = "select * from tb_Matiere order by DescripMat";
                string reqCota = "select * from tb_Cotation ";
                string reqBesoin = "select * from tb_Besoin ";
                Conn.ConnectionString = this.StrConn;
                Conn.Open();
                // Both DataSets are cleared before refilling, because Fill would otherwise add
                // rows to those left by an earlier load.
                dsBonCMD.Clear();
                dsBonCMDBis.Clear();
                MyAdapter.SelectCommand = new OleDbCommand(req, Conn);
                MyAdapter.Fill(dsBonCMDBis, "tb_BonCMD");
                mesBonCMD = dsBonCMDBis.Tables["tb_BonCMD"];

                MyAdapter.SelectCommand = new OleDbCommand(reqLigne, Conn);
                MyAdapter.Fill(dsBonCMD, "tb_LigneBonCMD");
                mesLigneBonCMD = dsBonCMD.Tables["tb_LigneBonCMD"];

                MyAdapter.SelectCommand = new OleDbCommand(reqCota, Conn);
                MyAdapter.Fill(dsBonCMD, "tb_Cotation");
                mesCotation = dsBonCMD.Tables["tb_Cotation"];
                
                // Every order's number regardless of date, so NewNumAuto in btAjout_Click sees the
                // whole table rather than the filtered list.
                MyAdapter.SelectCommand = new OleDbCommand("select NumBonCMD, NumControle from tb_BonCMD", Conn);
                MyAdapter.Fill(dsBonCMD, "tb_NumCMD");
                mesNumCMD = dsBonCMD.Tables["tb_NumCMD"];

                // Reference tables are reloaded only in browse mode. A reload triggered by a save,
                // where codeModif is still "I" or "U", keeps the supplier, material and need rows
                // already cached.
                if (string.IsNullOrEmpty(codeModif))
                {
                    dsMatFrn.Clear();
                    MyAdapter2.SelectCommand = new OleDbCommand(reqFour, Conn);
                    MyAdapter2.Fill(dsMatFrn, "tb_Fournis");
                    mesFournis = dsMatFrn.Tables["tb_Fournis"];
                    MyAdapter2.SelectCommand = new OleDbCommand(reqMatr, Conn);
                    MyAdapter2.Fill(dsMatFrn, "tb_Matiere");
                    mesMatiere = dsMatFrn.Tables["tb_Matiere"];

                    MyAdapter2.SelectCommand = new OleDbCommand(reqBesoin, Conn);
                    MyAdapter2.Fill(dsMatFrn, "tb_Besoin");
                    mesBesoin = dsMatFrn.Tables["tb_Besoin"];
                }
                Conn.Close();
                // Every reload ends editing; the handlers gated on codeModif stop acting until Add
                // or Modify is pressed again.
                codeModif = "";
                // Clearing the supplier sources makes their item count zero, which is the
                // condition cbNomFournis_GotFocus uses to refill them once editing starts.
                cbNomFournis.ItemsSource = null;
                cbCodeFournis.ItemsSource = cbNomFournis.ItemsSource;
                // The grid and the three panels share one DataView. A panel whose DataContext is a
                // collection binds to the view's current item, so the panels show whatever record
                // myNav points to.
                dgListe.ItemsSource = mesBonCMD.AsDataView();
                spCorps.DataContext = dgListe.ItemsSource;
                brReference.DataContext = dgListe.ItemsSource;
                tbCondiPaieBonCMD.DataContext = dgListe.ItemsSource;
                // GetDefaultView returns the same view the grid uses, so calls on myNav move the
                // grid selection as well.
                myNav = CollectionViewSource.GetDefaultView(dgListe.ItemsSource);
                cbVariableFiltre.Text = "Date Bon CMD";
                // Pre-fills the filter so that pressing Filter reproduces the start-up list of
                // today's orders.
                tbValeurFiltre.Text = DateTime.Today.ToShortDateString();
                _ValCATotal = 0;
                foreach (DataRowView dr in dgListe.ItemsSource)
                {
                    // TotalHT is parsed with the current culture; an empty value makes
                    // double.Parse throw, which falls into the catch below and shows its message.
                    _ValCATotal += double.Parse(dr["TotalHT"].ToString());
                }
                lbNbrEnrg.Content = "Enregistrement : " + dgListe.Items.Count;
                tbQtValCATotal.Content = _ValCATotal.ToString();

                brJustif.Visibility = Visibility.Hidden;

                // The query sorts by NumBonCMD, so moving to the last item selects the highest
                // order number of the day.
                myNav.MoveCurrentToLast ();
            }
            catch (Exception cha)
            {
                // The exception may come after Open, so the connection is closed here to let the
                // next load open it again.
                Conn.Close();
                MessageBox.Show(cha.Message, "Compta Mat : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //charger les parametres utiles
        private void LieParam()
        {
            try
            {
                lbDateJour.Content = DateTime.Today;
                _decimal = int.Parse(varsGlobe._PrecisionDeci);
                _deviz = varsGlobe._Devise;
                tbNbrFact.Text = varsGlobe._NbrFact;
                // Privilege 3 controls the ordonnateur's observation box and stamp 1; privilege 1
                // controls the purchasing manager's box and stamp 2.
                tbObsOrdonnateur.IsReadOnly = !lesPrivlege._isApprouv3Doc;
                btCachet1.IsEnabled = lesPrivlege._isApprouv3Doc;
                tbObsRespAchat.IsReadOnly = !lesPrivlege._isApprouv1Doc;
                btCachet2.IsEnabled = lesPrivlege._isApprouv1Doc;
                btAjout.IsEnabled = lesPrivlege._isAccesAjout;
                btModif.IsEnabled = lesPrivlege._isAccesModif;
                // Delete and Cancel follow the Add permission rather than having their own.
                btSuppr.IsEnabled = btAjout.IsEnabled;
                btAnnuler.IsEnabled = btAjout.IsEnabled;
                btMatiere.IsEnabled = lesPrivlege._isAccesMatiere;
                btFournisseur.IsEnabled = lesPrivlege._isAccesFournisseur;
                btBesoin.IsEnabled = lesPrivlege._isAccesBesion;
                btJustifCotation.IsEnabled = lesPrivlege._isAccesDepouillement;
                try
                {
                    // With no logo configured, the bundled placeholder path is written back into
                    // the global setting before loading.
                    varsGlobe._LogoStruc = string.IsNullOrEmpty(varsGlobe._LogoStruc) ? "Resources\\logoToReplaceM.png" : varsGlobe._LogoStruc;
                    imgLogoS.Source = new BitmapImage(new Uri(varsGlobe._LogoStruc, UriKind.RelativeOrAbsolute));
                }
                catch (Exception)
                {
                    // Reached when the configured logo cannot be loaded; the placeholder is shown
                    // and the user is told to set the new location.
                    imgLogoS.Source = new BitmapImage(new Uri("Resources\\logoToReplaceM.png", UriKind.RelativeOrAbsolute));
                    MessageBox.Show("Votre logo a été deplacé, indiquez le nouvel emplacement dans les paramètres.", "Compta Mat : BonCMD", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception) { }
        }
        //valeur numerique au format SQL
        private static string NumSql(string valeur)
        {
            return decimal.Parse(valeur, NumberStyles.Float, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }
        //fonction de manipulation BonCMD
        public void ManipBonCMD(string laManip)
        {
            try
            {
                _manipOk = false;
                Conn.ConnectionString = this.StrConn;
                Conn.Open();
                // Every command below is created with this transaction, so a failure at any step
                // undoes all statements already run.
                _transact = Conn.BeginTransaction();

                // The order number as a quoted SQL literal with quotes doubled; O'12 becomes
                // 'O''12'. Every other text value below is quoted the same way.
                string req = "", num="'"+tbNumBonCMD.Text.Replace("'", "''")+"'";
                if (laManip == "D")
                {
                    // Lines and quotations are removed first; the header delete is only stored in
                    // req and runs as the final statement.
                    req = "delete from tb_LigneBonCMD where NumBonCMD =" + num;
                    cd_manip = new OleDbCommand(req, Conn, _transact);
                    cd_manip.ExecuteNonQuery();

                    req = "delete from tb_Cotation where NumBonCMD =" + num;
                    cd_manip = new OleDbCommand(req, Conn, _transact);
                    cd_manip.ExecuteNonQuery();

                    req = "delete from tb_BonCMD where NumBonCMD =" + num;
                    msgManip = "Suppression des données effectuée avec succès!!!";
                }
                else
                {
                    string _NumBesoin = "'"+cbNumBesoin.Text.Replace("'", "''")+"'";
                    string _RefCotation ="'"+tbRefCotation.Text.Replace("'", "''")+"'";
                    string _DateBonCMD = dpDateBonCMD.Text;
                        // Dates are sent as the DatePicker's display text in quotes, and an empty
                        // picker becomes SQL null.
                        _DateBonCMD = string.IsNullOrEmpty(_DateBonCMD) ? "null" : "'" + _DateBonCMD + "'";
                    // The total label is formatted with spaces and a "," decimal mark; stripping
                    // and swapping them gives, for example, "1 250,50" → "1250.50" before NumSql.
                    string _TotalHT = lbTotalHT.Content.ToString().Replace(" ", "").Replace(",", ".");
                        _TotalHT = string.IsNullOrEmpty(_TotalHT) ? "0" : NumSql(_TotalHT);
                    // The VAT base, the BIC base and TotalTTC all take the TotalHT text. ValTVA,
                    // ValBIC and ValRemiseGen start as empty strings, so their ternaries always
                    // end at "0".
                    string _BaseTVA = _TotalHT;
                    string _TVA = varsGlobe._ValeurTaxe.Replace(",", ".");
                        _TVA = string.IsNullOrEmpty(_TVA)? "0" : NumSql(_TVA);
                    string _ValTVA = "";
                        _ValTVA = string.IsNullOrEmpty(_ValTVA)? "0" : _ValTVA;
                    string _BaseBIC = _TotalHT;
                    string _BIC = varsGlobe._ValeurBIC.Replace(",", ".");
                        _BIC = string.IsNullOrEmpty(_BIC)? "0" : NumSql(_BIC);
                    string _ValBIC = "";
                        _ValBIC = string.IsNullOrEmpty(_ValBIC)? "0" : _ValBIC;
                    // _Rmz is rendered with the current culture, so its "," is swapped for "."
                    // before NumSql.
                    string _RemiseGen = _Rmz.ToString().Replace(",", ".");
                        _RemiseGen = string.IsNullOrEmpty(_RemiseGen)? "0" : NumSql(_RemiseGen);
                    string _ValRemiseGen = "";
                        _ValRemiseGen = string.IsNullOrEmpty(_ValRemiseGen)? "0" : _ValRemiseGen;
                    string _TotalTTC = _TotalHT;
                        _TotalTTC = string.IsNullOrEmpty(_TotalTTC) ? "0" : _TotalTTC;
                    string _DeviseBonCMD = "'"+_deviz.Replace("'", "''")+"'";
                    string _ObsOrdonnateur = "'" + tbObsOrdonnateur.Text.Replace("'", "''") + "'";
                    string _ObsRespAchat = "'" + tbObsRespAchat.Text.Replace("'", "''") + "'";
                    string _ObsGenerale = "''";
                    string _Cachet1 = "'"+tbCachet1.Text.Replace("'", "''")+"'";
                    string _Cachet2 = "'" + tbCachet2.Text.Replace("'", "''") + "'";
                    string _EmetteurBonCMD = "'" + tbEmetteurBonCMD.Text.Replace("'", "''") + "'";
                    string _AdresseLivBonCMD = "'" + tbAdresseLivBonCMD.Text.Replace("'", "''") + "'";
                    string _ReceptionBonCMD = "'" + tbReceptionBonCMD.Text.Replace("'", "''") + "'";
                    string _DureLivBonCMD = tbDureLivBonCMD.Text;
                        _DureLivBonCMD = string.IsNullOrEmpty(_DureLivBonCMD) ? "0" : NumSql(_DureLivBonCMD);
                    string _DateLivBonCMD = dpDateLivBonCMD.Text;
                        _DateLivBonCMD = string.IsNullOrEmpty(_DateLivBonCMD) ? "null" : "'" + _DateLivBonCMD + "'";
                    string _DureReglBonCMD = tbDureReglBonCMD.Text;
                        _DureReglBonCMD = string.IsNullOrEmpty(_DureReglBonCMD) ? "0" : NumSql(_DureReglBonCMD);
                    string _DateReglBonCMD = dpDateReglBonCMD.Text;
                        _DateReglBonCMD = string.IsNullOrEmpty(_DateReglBonCMD) ? "null" : "'" + _DateReglBonCMD + "'";
                    string _ModeReglBonCMD = "'" + cbModeReglBonCMD.Text.Replace("'", "''") + "'";
                    string _ObservationBonCMD = "'" + tbObservationBonCMD.Text.Replace("'", "''") + "'";
                    string _CodeFournis = "'"+cbCodeFournis.Text.Replace("'", "''")+"'";
                    string _NomFournis = "'"+cbNomFournis.Text.Replace("'", "''")+"'";
                    string _CondiPaieBonCMD = "'"+tbCondiPaieBonCMD.Text.Replace("'", "''")+"'";
                    // Author stamp made of the user name and the current date-time; the insert
                    // stores it as CmdAjouterPar, the update as CmdModifierPar.
                    string _CmdAjouterPar = "'" + (lesPrivlege._nomUser + ", le " + DateTime.Now).Replace("'", "''") + "'";
                    // Requires a selected order date; with none, .Value throws and the save rolls
                    // back. The year becomes Exercice.
                    string _Exer = dpDateBonCMD.SelectedDate.Value.Year.ToString(); _Exer = "'"+ _Exer +"'";
                    int _mois = dpDateBonCMD.SelectedDate.Value.Month;
                    // Period keys come from the order month: month 8 gives semester S2, quarter T3
                    // and period "<year>-08"; month 3 gives S1, T1 and "<year>-03".
                    string _Semes = _mois > 6? "S2" : "S1";
                    _Semes = "'"+_Exer.Replace("'", "") + "-" + _Semes+"'";
                    string _Trimes = _mois > 9 ? "T4" : _mois > 6 ? "T3" : _mois > 3 ? "T2" : "T1";
                    _Trimes = "'" + _Exer.Replace("'", "") + "-" + _Trimes+"'";
                    // Months below 10 are zero-padded, so 3 becomes "03" and 11 stays "11".
                    string _Period = _mois > 9 ? _mois.ToString() : "0"+_mois;
                    _Period = "'" + _Exer.Replace("'", "") + "-" + _Period+"'";

                    if (laManip == "I")
                    {
                        // Each child is a row built by AjoutLigneOperation. By index: 1
                        // designation, 2 reference, 3 unit price, 4 quantity, 5 discount, 6
                        // amount, 7 lot, 8 and 9 dates, 10 control number, 11 material code, 12
                        // type, 13 depot.
                        foreach (object item in itmDetBonCMD.Children)
                        {
                            wpItem = item as WrapPanel;
                            tbCodeMat = wpItem.Children[11] as TextBox;
                            // On insert, rows with no material code (never matched to a material)
                            // and rows hidden with F5 (Height 0) are left out.
                            if (!string.IsNullOrEmpty(tbCodeMat.Text) && wpItem.Height != 0)
                            {
                                cbDesignation = wpItem.Children[1] as ComboBox;
                                tbReference = wpItem.Children[2] as TextBox;
                                tbPrixUnitaire = wpItem.Children[3] as TextBox;
                                tbQuantite = wpItem.Children[4] as TextBox;
                                tbRemise = wpItem.Children[5] as TextBox;
                                tbMotant = wpItem.Children[6] as TextBox;
                                tbNumLot = wpItem.Children[7] as TextBox;
                                dpDateFabriq = wpItem.Children[8] as DatePicker;
                                dpDatePeremp = wpItem.Children[9] as DatePicker;
                                tbNumControle = wpItem.Children[10] as TextBox;
                                tbTypeMat = wpItem.Children[12] as TextBox;
                                tbNomDepot = wpItem.Children[13] as TextBox;

                                _CodeMat = "'"+tbCodeMat.Text.Replace("'", "''")+"'";
                                _NumLot = "'" + tbNumLot.Text.Replace("'", "''") + "'";
                                _DateFabriq = dpDateFabriq.Text;
                                    _DateFabriq = string.IsNullOrEmpty(_DateFabriq) ? "null" : "'" + _DateFabriq + "'";
                                _DatePeremp = dpDatePeremp.Text;
                                    _DatePeremp = string.IsNullOrEmpty(_DatePeremp) ? "null" : "'" + _DatePeremp + "'";
                                _Reference = "'" + tbReference.Text.Replace("'", "''") + "'";
                                _Designation = "'" + cbDesignation.Text.Replace("'", "''") + "'";
                                string _NatureTypeMat = "'" + tbTypeMat.Text.Replace("'", "''") + "'";
                                _NomDepot = "'" + tbNomDepot.Text.Replace("'", "''") + "'";
                               
                                _QTCmd = tbQuantite.Text.Replace(" ", "").Replace(",", ".");
                                _UnitPrice = tbPrixUnitaire.Text.Replace(" ", "").Replace(",", ".");
                                _Montant = tbMotant.Text.Replace(" ", "").Replace(",", ".");
                                string _TX_VAT = "0";
                                string _ValTVAMat = "0";
                                _Remise = tbRemise.Text.Replace(" ", "").Replace(",", ".");
                                string _TX_RMZ = "0";
                                string _NetHT = tbMotant.Text.Replace(" ", "").Replace(",", ".");

                                // The material is looked up by code in the cached table.
                                // ElementAt(0) throws when no row matches, which aborts and rolls
                                // back the whole save.
                                var dtMatiere = from _inf in mesMatiere.AsEnumerable()
                                             where _inf.Field<string>("CodeMat") == tbCodeMat.Text
                                             select _inf;
                                
                                string _ClasseMat = "'"+dtMatiere.ElementAt(0)["ClasseMat"].ToString().Replace("'", "''")+"'";
                                string _CatgMat = "'"+dtMatiere.ElementAt(0)["CatgMat"].ToString().Replace("'", "''")+"'";
                                string _SousCatgMat = "'"+dtMatiere.ElementAt(0)["SousCatgMat"].ToString().Replace("'", "''")+"'";
                                _TypeMat = "'"+dtMatiere.ElementAt(0)["TypeMat"].ToString().Replace("'", "''")+"'";
                                string _NatureMat = "'"+dtMatiere.ElementAt(0)["FormeMat"].ToString().Replace("'", "''")+"'";
                                string _CondiMat = "'"+dtMatiere.ElementAt(0)["CondiMat"].ToString().Replace("'", "''")+"'";
                                string _PositionMat = "'"+dtMatiere.ElementAt(0)["PositionMat"].ToString().Replace("'", "''")+"'";
                                // The material's total stock at the time of the order is stored on
                                // the line as QTDispoMat.
                                string _QTDispoMat = NumSql(dtMatiere.ElementAt(0)["StockTotalMat"].ToString().Replace(",", "."));
                                _QTCmd = NumSql(_QTCmd);
                                _UnitPrice = NumSql(_UnitPrice);
                                _Montant = NumSql(_Montant);
                                _Remise = NumSql(_Remise);
                                _NetHT = NumSql(_NetHT);
                                string _ObsLigneBonCMDMat = "''";

                                // Line rows are inserted as the loop goes; the header insert is
                                // built after the loop and executes last, within the same
                                // transaction.
                                req = "insert into tb_LigneBonCMD (NumBonCMD, CodeFournis, CodeMat, NumLotMat, DateFabMat, DatePerMat, RefMat, " +
                                                "ClasseMat, CatgMat, SousCatgMat, DescripMat, NatureMat, FormeMat, CondiMat, PositionMat, TypeMat, NomDepot, QTCmdMat, " +
                                                "QTDispoMat, PrixUnitaireMat, TotalHTMat, TVAMat, ValTVAMat, RemiseMat, ValRemiseMat, TotalTTCMat, ObsLigneBonCMDMat ) " +
                                                "values (" + num + ", " + _CodeFournis + ", " + _CodeMat + ", " + _NumLot + ", " + _DateFabriq + ", " + _DatePeremp + ", " +
                                                _Reference + ", " + _ClasseMat + ", " + _CatgMat + ", " + _SousCatgMat + ", " + _Designation + ", " + _NatureTypeMat + ", " + _NatureMat + ", " + 
                                                _CondiMat + ", " + _PositionMat + ", " + _TypeMat + ", " + _NomDepot + ", " + _QTCmd + ", " +
                                                _QTDispoMat + ", " + _UnitPrice + ", " + _Montant + ", " + _TX_VAT + ", " + _ValTVAMat + ", " + _Remise + ", " + _TX_RMZ + ", " +
                                                _NetHT + ", " + _ObsLigneBonCMDMat + ") ";
                                cd_manip = new OleDbCommand(req, Conn, _transact);
                                cd_manip.ExecuteNonQuery();
                            }
                        }
                        
                        // Built here but executed only after the evaluation rows are written, by
                        // the shared ExecuteNonQuery at the end of the method.
                        req = "insert into tb_BonCMD (NumBonCMD, DateBonCMD, NumBesoin, RefCotation, TotalHT, BaseTVA, TVA, ValTVA, BaseBIC, BIC, ValBIC, " +
                                        "RemiseGen, ValRemiseGen, TotalTTC, Devise, ObsOrdonnateur, ObsRespAchat, ObsGenerale, Cachet1, Cachet2, EmetteurBonCMD, " +
                                        "AdresseLivBonCMD, ReceptionBonCMD, DureLivBonCMD, DateLivBonCMD, DureReglBonCMD, DateReglBonCMD, ModeReglBonCMD, " +
                                        "ObservationBonCMD, CodeFournis, NomFournis, CondiPaieBonCMD, Exercice, Semestre, Trimestre, Periode, CmdAjouterPar ) " +
                                        "values (" + num + ", " + _DateBonCMD + ", " + _NumBesoin + ", " + _RefCotation + ", " + _TotalHT + ", " + _BaseTVA + ", " + _TVA + ", " + _ValTVA + ", " +
                                        _BaseBIC + ", " + _BIC + ", " + _ValBIC + ", " + _RemiseGen + ", " + _ValRemiseGen + ", " + _TotalTTC + ", " + _DeviseBonCMD + ", " +
                                        _ObsOrdonnateur + ", " + _ObsRespAchat + ", " + _ObsGenerale + ", " + _Cachet1 + ", " + _Cachet2 + ", " +_EmetteurBonCMD + ", " +
                                        _AdresseLivBonCMD + ", " + _ReceptionBonCMD + ", " + _DureLivBonCMD + ", " + _DateLivBonCMD + ", " + _DureReglBonCMD + ", " +
                                        _DateReglBonCMD + ", " + _ModeReglBonCMD + ", " + _ObservationBonCMD + ", " + _CodeFournis + ", " + _NomFournis + ", " + _CondiPaieBonCMD + ", "
                                        + _Exer+", "+_Semes+", "+_Trimes+", "+_Period+", "+_CmdAjouterPar+") ";
                        msgManip = "Ajout des données effectué avec succès!!!";
                    }
                    else
                    {
                        string _NumControl;
                        // The stored lines of this order from the cache. Their NumControle values
                        // tell rows that already exist from rows added during this edit.
                        var dtMatiere = from _li in mesLigneBonCMD.AsEnumerable()
                                     where _li.Field<string>("NumBonCMD") == tbNumBonCMD.Text
                                     select _li;
                        bool _isExist = false;
                        foreach (object item in itmDetBonCMD.Children)
                        {
                            wpItem = item as WrapPanel;
                            tbCodeMat = wpItem.Children[11] as TextBox;
                            // Unlike the insert branch, hidden rows are not skipped here, because
                            // a hidden stored line still has to be deleted.
                            if (!string.IsNullOrEmpty(tbCodeMat.Text))
                            {
                                cbDesignation = wpItem.Children[1] as ComboBox;
                                tbReference = wpItem.Children[2] as TextBox;
                                tbPrixUnitaire = wpItem.Children[3] as TextBox;
                                tbQuantite = wpItem.Children[4] as TextBox;
                                tbRemise = wpItem.Children[5] as TextBox;
                                tbMotant = wpItem.Children[6] as TextBox;
                                tbNumLot = wpItem.Children[7] as TextBox;
                                dpDateFabriq = wpItem.Children[8] as DatePicker;
                                dpDatePeremp = wpItem.Children[9] as DatePicker;
                                tbNumControle = wpItem.Children[10] as TextBox;
                                tbTypeMat = wpItem.Children[12] as TextBox;
                                tbNomDepot = wpItem.Children[13] as TextBox;

                                _NumControl = tbNumControle.Text;
                                _CodeMat = "'"+tbCodeMat.Text.Replace("'", "''")+"'";
                                _NumLot = "'" + tbNumLot.Text.Replace("'", "''") + "'";
                                _DateFabriq = dpDateFabriq.Text;
                                    _DateFabriq = string.IsNullOrEmpty(_DateFabriq) ? "null" : "'" + _DateFabriq + "'";
                                _DatePeremp = dpDatePeremp.Text;
                                    _DatePeremp = string.IsNullOrEmpty(_DatePeremp) ? "null" : "'" + _DatePeremp + "'";
                                _Reference = "'" + tbReference.Text.Replace("'", "''") + "'";
                                _Designation = "'" + cbDesignation.Text.Replace("'", "''") + "'";
                                string _NatureTypeMat = "'" + tbTypeMat.Text.Replace("'", "''") + "'";
                                _NomDepot = "'" + tbNomDepot.Text.Replace("'", "''") + "'";

                                _QTCmd = tbQuantite.Text.Replace(" ", "").Replace(",", ".");
                                _UnitPrice = tbPrixUnitaire.Text.Replace(" ", "").Replace(",", ".");
                                _Montant = tbMotant.Text.Replace(" ", "").Replace(",", ".");
                                string _TX_VAT = "0";
                                string _ValTVAMat = "0";
                                _Remise = tbRemise.Text.Replace(" ", "").Replace(",", ".");
                                string _TX_RMZ = "0";
                                string _NetHT = tbMotant.Text.Replace(" ", "").Replace(",", ".");

                                var dtMateriel = from _inf in mesMatiere.AsEnumerable()
                                             where _inf.Field<string>("CodeMat") == tbCodeMat.Text
                                             select _inf;
                                
                                string _ClasseMat = "'"+dtMateriel.ElementAt(0)["ClasseMat"].ToString().Replace("'", "''")+"'";
                                string _CatgMat = "'"+dtMateriel.ElementAt(0)["CatgMat"].ToString().Replace("'", "''")+"'";
                                string _SousCatgMat = "'"+dtMateriel.ElementAt(0)["SousCatgMat"].ToString().Replace("'", "''")+"'";
                                _TypeMat = "'"+dtMateriel.ElementAt(0)["TypeMat"].ToString().Replace("'", "''")+"'";
                                string _NatureMat = "'"+dtMateriel.ElementAt(0)["FormeMat"].ToString().Replace("'", "''")+"'";
                                string _CondiMat = "'"+dtMateriel.ElementAt(0)["CondiMat"].ToString().Replace("'", "''")+"'";
                                string _PositionMat = "'"+dtMateriel.ElementAt(0)["PositionMat"].ToString().Replace("'", "''")+"'";
                                string _QTDispoMat = NumSql(dtMateriel.ElementAt(0)["StockTotalMat"].ToString().Replace(",", "."));
                                _QTCmd = NumSql(_QTCmd);
                                _UnitPrice = NumSql(_UnitPrice);
                                _Montant = NumSql(_Montant);
                                _Remise = NumSql(_Remise);
                                _NetHT = NumSql(_NetHT);
                                string _ObsLigneBonCMDMat = "''";

                                _isExist = false;
                                _anc_QTCmd = "0";
                                // Rows added during this edit have an empty control number and
                                // find no match, so they fall to the insert branch.
                                foreach (DataRow dr in dtMatiere.AsEnumerable())
                                {
                                    if (dr["NumControle"].ToString() == tbNumControle.Text)
                                    {
                                        _anc_QTCmd = dr["QTCmdMat"].ToString().Replace(",", ".");
                                        _isExist = true;
                                        break;
                                    }
                                }

                                // The control number is only converted with NumSql for stored
                                // rows, because it is used as a numeric key in the WHERE clause.
                                if (_isExist)
                                {
                                    _NumControl = NumSql(_NumControl);
                                    // Only a quantity that is exactly "0" after NumSql deletes the
                                    // line. F5 writes "0", which stays "0", while a typed "0,00"
                                    // becomes "0.00" and updates the line with a zero quantity
                                    // instead.
                                    if (_QTCmd != "0")
                                    {
                                        req = "update tb_LigneBonCMD set  CodeFournis ="+_CodeFournis + ", CodeMat ="+_CodeMat + ", NumLotMat ="+_NumLot + ", DateFabMat ="
                                       +_DateFabriq + ", DatePerMat ="+_DatePeremp + ", RefMat ="+_Reference + ", ClasseMat ="+_ClasseMat + ", CatgMat ="+_CatgMat + ", SousCatgMat ="
                                       +_SousCatgMat + ", DescripMat ="+_Designation + ", NatureMat ="+_NatureTypeMat + ", FormeMat ="+_NatureMat + ", CondiMat ="+_CondiMat + ", PositionMat ="
                                       +_PositionMat + ", TypeMat ="+_TypeMat + ", NomDepot ="+_NomDepot + ", QTCmdMat ="+_QTCmd + ", QTDispoMat ="+_QTDispoMat + ", PrixUnitaireMat ="
                                       +_UnitPrice + ", TotalHTMat ="+_Montant + ", TVAMat ="+_TX_VAT + ", ValTVAMat ="+_ValTVAMat + ", RemiseMat ="+_Remise + ", ValRemiseMat ="+_TX_RMZ + ", TotalTTCMat ="
                                       +_NetHT + ", ObsLigneBonCMDMat ="+_ObsLigneBonCMDMat + " where NumControle ="+_NumControl;
                                    }
                                    else
                                        req = "delete from tb_LigneBonCMD where NumControle =" +_NumControl;
                                }
                                else
                                {
                                    req = "insert into tb_LigneBonCMD (NumBonCMD, CodeFournis, CodeMat, NumLotMat, DateFabMat, DatePerMat, RefMat, " +
                                                "ClasseMat, CatgMat, SousCatgMat, DescripMat, NatureMat, FormeMat, CondiMat, PositionMat, TypeMat, NomDepot, QTCmdMat, " +
                                                "QTDispoMat, PrixUnitaireMat, TotalHTMat, TVAMat, ValTVAMat, RemiseMat, ValRemiseMat, TotalTTCMat, ObsLigneBonCMDMat ) " +
                                                "values (" + num + ", " + _CodeFournis + ", " + _CodeMat + ", " + _NumLot + ", " + _DateFabriq + ", " + _DatePeremp + ", " +
                                                _Reference + ", " + _ClasseMat + ", " + _CatgMat + ", " + _SousCatgMat + ", " + _Designation + ", " + _NatureTypeMat + ", " + _NatureMat + ", " + 
                                                _CondiMat + ", " + _PositionMat + ", " + _TypeMat + ", " + _NomDepot + ", " + _QTCmd + ", " + _QTDispoMat + ", " + _UnitPrice + ", " + _Montant + ", " + _TX_VAT + ", " + _ValTVAMat + ", " + _Remise + ", " + _TX_RMZ + ", " +
                                                _NetHT + ", " + _ObsLigneBonCMDMat + ") ";
                                }
                                // Stored rows always run their update or delete. New rows are
                                // inserted only while visible, so a row added and then hidden with
                                // F5 is never written.
                                if (_isExist || wpItem.Height != 0)
                                {
                                    cd_manip = new OleDbCommand(req, Conn, _transact);
                                    cd_manip.ExecuteNonQuery();
                                }
                            }
                        }
                        
                        // The header update rewrites every editable column and stamps
                        // CmdModifierPar; ObsGenerale and CmdAjouterPar are left as stored.
                        req = "update tb_BonCMD set DateBonCMD ="+_DateBonCMD + ", NumBesoin =" + _NumBesoin + ", RefCotation =" + _RefCotation + ", TotalHT =" 
                            + _TotalHT + ", BaseTVA ="+_BaseTVA + ", TVA ="+_TVA + ", ValTVA ="+_ValTVA + ", BaseBIC ="+_BaseBIC + ", BIC ="+_BIC + ", ValBIC ="
                            + _ValBIC + ", RemiseGen ="+_RemiseGen + ", ValRemiseGen ="+_ValRemiseGen + ", TotalTTC ="+_TotalTTC + ", Devise ="+_DeviseBonCMD + 
                            ", ObsOrdonnateur ="+_ObsOrdonnateur + ", ObsRespAchat ="+_ObsRespAchat + ", Cachet1 ="+_Cachet1 + ", Cachet2 ="+_Cachet2 + ", EmetteurBonCMD ="
                            +_EmetteurBonCMD + ", AdresseLivBonCMD ="+_AdresseLivBonCMD + ", ReceptionBonCMD ="+_ReceptionBonCMD + ", DureLivBonCMD ="+_DureLivBonCMD + ", DateLivBonCMD ="
                            +_DateLivBonCMD + ", DureReglBonCMD ="+_DureReglBonCMD + ", DateReglBonCMD ="+_DateReglBonCMD + ", ModeReglBonCMD ="+_ModeReglBonCMD + ", " +
                            "ObservationBonCMD ="+_ObservationBonCMD + ", CodeFournis ="+_CodeFournis + ", NomFournis ="+_NomFournis + ", CondiPaieBonCMD ="+_CondiPaieBonCMD + ", " +
                            "Exercice ="+_Exer+", Semestre ="+_Semes+", Trimestre ="+_Trimes+", Periode ="+_Period+", CmdModifierPar ="+_CmdAjouterPar+" where NumBonCMD =" + num;
                        msgManip = "Mise à jour des données effectuée avec succès!!!";
                    }

                    // Call-for-tender fields shared by every evaluation row: each inserted or
                    // updated cotation row gets the same AO number, financing, budget, report path
                    // and decision.
                    string _NumAO = "'" + tbNumAO.Text.Replace("'", "''") + "'";
                    string _FinanceAO = "'" + tbFinanceAO.Text.Replace("'", "''") + "'";
                    string _BudgetAO = tbBudgetAO.Text.Replace(",", ".").Replace(" ", "");
                    _BudgetAO = string.IsNullOrEmpty(_BudgetAO) ? "0" : NumSql(_BudgetAO);
                    string _PVDepouy = "'" + tbPVDepouy.Text.Replace("'", "''") + "'";
                    string _ObsEtDecision = "'" + tbObsEtDecision.Text.Replace("'", "''") + "'";

                    // Stored evaluations of this order, used to tell existing rows from new ones
                    // by NumControle.
                    var dtCotation = from _li in mesCotation.AsEnumerable()
                                where _li.Field<string>("NumBonCMD") == tbNumBonCMD.Text
                                select _li;
                    bool _isExistJust = false;
                    string _allLigneJust = "";
                    // itmDetJustif holds rows only after the evaluation panel was opened or
                    // started. It is cleared after each successful save, so a later save with the
                    // panel unopened writes no cotation rows.
                    foreach (object item in itmDetJustif.Children)
                    {
                        wpItem = item as WrapPanel;
                        tbSoumissio = wpItem.Children[1] as TextBox;
                        // Rows without a bidder name are ignored; a row hidden with F5 keeps its
                        // name with "|Suppr" appended.
                        if (!string.IsNullOrEmpty(tbSoumissio.Text))
                        {
                            tbCoutVal = wpItem.Children[2] as TextBox;
                            tbCoutNot = wpItem.Children[3] as TextBox;
                            tbFonctVal = wpItem.Children[4] as TextBox;
                            tbFonctNot = wpItem.Children[5] as TextBox;
                            tbCapaciteVal = wpItem.Children[6] as TextBox;
                            tbCapaciteNot = wpItem.Children[7] as TextBox;
                            tbDelaiVal = wpItem.Children[8] as TextBox;
                            tbDelaiNot = wpItem.Children[9] as TextBox;
                            tbGarantieVal = wpItem.Children[10] as TextBox;
                            tbGarantieNot = wpItem.Children[11] as TextBox;
                            tbSAVVal = wpItem.Children[12] as TextBox;
                            tbSAVNot = wpItem.Children[13] as TextBox;
                            tbSolvNot = wpItem.Children[14] as TextBox;
                            tbFiscNot = wpItem.Children[15] as TextBox;
                            tbEvalFinale = wpItem.Children[16] as TextBox;
                            tbDocLien = wpItem.Children[17] as TextBox;
                            // Index 19 is the control number, because index 18 is the Border that
                            // holds the document button.
                            tbNumControle2 = wpItem.Children[19] as TextBox;

                            _Soumissio = "'" + tbSoumissio.Text.Replace("'", "''") + "'";
                            // Each score must parse. tbJustif_LostFocus replaces blank or
                            // non-numeric scores with "1" and a blank cost with "0", but only for
                            // rows whose boxes lost focus; an empty value that was never checked
                            // makes NumSql throw and the save rolls back.
                            _CoutVal = NumSql(tbCoutVal.Text.Replace(",", ".").Replace(" ", ""));
                            _CoutNot = NumSql(tbCoutNot.Text.Replace(",", ".").Replace(" ", ""));
                            _FonctVal = "'" + tbFonctVal.Text.Replace("'", "''") + "'";
                            _FonctNot = NumSql(tbFonctNot.Text.Replace(",", ".").Replace(" ", ""));
                            _CapaciteVal = "'" + tbCapaciteVal.Text.Replace("'", "''") + "'";
                            // Spaces are not stripped for these two scores, so NumSql accepts only
                            // leading or trailing ones.
                            _CapaciteNot = NumSql(tbCapaciteNot.Text.Replace(",", "."));
                            _DelaiVal = "'" + tbDelaiVal.Text.Replace("'", "''") + "'";
                            _DelaiNot = NumSql(tbDelaiNot.Text.Replace(",", ".").Replace(" ", ""));
                            _GarantieVal = "'" + tbGarantieVal.Text.Replace("'", "''") + "'";
                            _GarantieNot = NumSql(tbGarantieNot.Text.Replace(",", "."));
                            _SAVVal = "'" + tbSAVVal.Text.Replace("'", "''") + "'";
                            _SAVNot = NumSql(tbSAVNot.Text.Replace(",", ".").Replace(" ", ""));
                            _SolvNot = NumSql(tbSolvNot.Text.Replace(",", ".").Replace(" ", ""));
                            _FiscNot = NumSql(tbFiscNot.Text.Replace(",", ".").Replace(" ", ""));
                            _EvalFinale = NumSql(tbEvalFinale.Text.Replace(",", ".").Replace(" ", ""));
                            _DocLien = "'"+tbDocLien.Text.Replace("'", "''")+"'";
                            _NumControle2 = tbNumControle2.Text;

                            _isExistJust = false;
                            foreach (DataRow dr in dtCotation.AsEnumerable())
                            {
                                if (dr["NumControle"].ToString() == tbNumControle2.Text)
                                {
                                    _isExistJust = true;
                                    break;
                                }
                            }

                            if (_isExistJust)
                            {
                                _NumControle2 = NumSql(_NumControle2);
                                // The "|Suppr" marker is added by F5 in wpItem2_PreviewKeyUp; for
                                // a stored row it turns the statement into a delete.
                                if (tbSoumissio.Text.EndsWith("|Suppr"))
                                {
                                    _allLigneJust = "delete from tb_Cotation where NumControle = " + _NumControle2;
                                }
                                else
                                {
                                    _allLigneJust = "update tb_Cotation set  NumAO =" + _NumAO + ", NumBesoin =" + _NumBesoin + ", FinanceAO =" + _FinanceAO + ", BudgetAO =" + _BudgetAO + ", PVDepouy =" + _PVDepouy + ", Soumissio =" 
                                             + _Soumissio + ", CoutVal =" + _CoutVal + ", CoutNot =" + _CoutNot + ", FonctVal =" + _FonctVal + ", FonctNot =" 
                                             + _FonctNot + ", CapaciteVal =" + _CapaciteVal + ", CapaciteNot =" + _CapaciteNot + ", DelaiVal =" + _DelaiVal + ", DelaiNot ="
                                             + _DelaiNot + ", GarantieVal =" + _GarantieVal + ", GarantieNot =" + _GarantieNot + ", SAVVal =" + _SAVVal + ", SAVNot =" + _SAVNot
                                             + ", SolvNot =" + _SolvNot + ", FiscNot =" + _FiscNot + ", EvalFinale =" + _EvalFinale + ", DocLien =" + _DocLien + ", ObsEtDecision ="
                                             +_ObsEtDecision+ " where NumControle = " + _NumControle2;
                                }
                            }
                            else
                            {
                                    // New evaluation rows are linked to this order through num and
                                    // to the need and call-for-tender fields read above.
                                    _allLigneJust = "insert into tb_Cotation (NumAO, NumBesoin, NumBonCMD, FinanceAO, BudgetAO, PVDepouy, Soumissio, " +
                                             "CoutVal, CoutNot, FonctVal, FonctNot, CapaciteVal, CapaciteNot, DelaiVal, DelaiNot, GarantieVal, " +
                                             "GarantieNot, SAVVal, SAVNot, SolvNot, FiscNot, EvalFinale, DocLien, ObsEtDecision ) " +
                                             "values (" + _NumAO + ", " + _NumBesoin + ", " + num + ", " + _FinanceAO + ", " + _BudgetAO + ", " + _PVDepouy + 
                                             ", " + _Soumissio + ", " + _CoutVal + ", " + _CoutNot + ", " + _FonctVal + ", " + _FonctNot + ", " +
                                             _CapaciteVal + ", " + _CapaciteNot + ", " + _DelaiVal + ", " + _DelaiNot + ", " + _GarantieVal + ", " + 
                                             _GarantieNot + ", " + _SAVVal + ", " + _SAVNot + ", " + _SolvNot + ", " + _FiscNot + ", " + _EvalFinale +
                                             ", " + _DocLien + ", " + _ObsEtDecision + ") ";
                            }
                            // Stored rows run their update or delete. New rows run their insert
                            // unless they were marked for removal before ever being saved.
                            if (_isExistJust || !tbSoumissio.Text.EndsWith("|Suppr"))
                            {
                                cd_manip = new OleDbCommand(_allLigneJust, Conn, _transact);
                                cd_manip.ExecuteNonQuery();
                            }
                        }
                    }
                }
                // The header statement (delete, insert or update) is executed last, inside the
                // same transaction.
                cd_manip = new OleDbCommand(req, Conn, _transact);
                cd_manip.ExecuteNonQuery();

                // Cleared after commit so the catch block cannot try to roll back a transaction
                // that has already finished.
                _transact.Commit();
                _transact = null;
                _manipOk = true;

                Conn.Close();
                
                // The reload runs after Close because ChargerBonCMD opens the connection itself.
                // It shows today's orders again whatever filter was active and ends edit mode.
                ChargerBonCMD();

                // Evaluation rows are dropped after a save; btJustifCotation_Click rebuilds them
                // from mesCotation when the panel is opened again.
                itmDetJustif.Children.Clear();
            }
            catch (Exception bm)
            {
                // Rolls back every statement of this save; the caller shows msgManip and can tell
                // success from _manipOk.
                if (_transact != null) _transact.Rollback();
                _transact = null;
                Conn.Close();
                msgManip = bm.Message;
            }
        }
        //charger les lignes du bon de commande
        private void LoadLigneBonCMD(string _numBonCMD)
        {
            try
            {
                if (dgListe.IsEnabled)
                {
                    var dtLigne = from _li in mesLigneBonCMD.AsEnumerable()
                                where _li.Field<string>("NumBonCMD") == _numBonCMD
                                select _li;
                    int _numOrdreLoad = 1;
                    itmDetBonCMD.Children.Clear();
                    _montTotalHT = 0;
                    foreach (DataRow dr in dtLigne.AsEnumerable())
                    {
                        _Designation = dr["DescripMat"].ToString();
                        _Reference = dr["RefMat"].ToString();
                        _UnitPrice = dr["PrixUnitaireMat"].ToString();
                        _QTCmd = dr["QTCmdMat"].ToString();
                        _Remise = dr["RemiseMat"].ToString();
                        // The displayed amount is TotalTTCMat, which ManipBonCMD writes from the
                        // same line amount as TotalHTMat; a non-numeric value shows as "0".
                        _Montant = dr["TotalTTCMat"].ToString();
                            _Montant = _getFonct.IsFloat(_Montant)? _Montant : "0";
                        // The running total is updated before each row is added. Adding a row
                        // fires the amount box's TextChanged, which in browse mode prints
                        // _montTotalHT, so once the last row is added the label shows the full
                        // total.
                        _montTotalHT += double.Parse(_Montant);
                        _NumLot = dr["NumLotMat"].ToString();
                        _DateFabriq = dr["DateFabMat"].ToString();
                        _DatePeremp = dr["DatePerMat"].ToString();
                        _NumControle = dr["NumControle"].ToString();
                        _CodeMat = dr["CodeMat"].ToString();
                        _TypeMat = dr["TypeMat"].ToString();
                        _NomDepot = dr["NomDepot"].ToString();
                        // Array positions match the child indexes AjoutLigneOperation creates,
                        // with position 0 as the row number.
                        string[] actMat = { _numOrdreLoad.ToString(), _Designation, _Reference, _UnitPrice, _QTCmd, _Remise, _Montant, _NumLot,
                                              _DateFabriq, _DatePeremp, _NumControle, _CodeMat, _TypeMat, _NomDepot};
                        AjoutLigneOperation(_numOrdreLoad, actMat);
                        _numOrdreLoad += 1;
                    }
                }
            }
            catch (Exception li)
            {
                MessageBox.Show(li.Message, "Compta Mat : Ligne BonCMD", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //ajout d'un materiau dans la liste des item d'un bon de commande
        private void AjoutLigneOperation(int _numOrdre, string[] lesData)
        {
            try
            {
                // Pads the row number to three digits: 7 → "007", 42 → "042", 123 → "123". The
                // result is the visible row label and the suffix of the control names.
                string nO = _numOrdre > 99 ? _numOrdre.ToString() : _numOrdre > 9 ? "0" + _numOrdre : "00" + _numOrdre;

                wpItem = new WrapPanel();
                wpItem.Name = "itm"+nO;
                // Even rows take lbTotalHT's brush and odd rows stay transparent; wpItem_LostFocus
                // restores the same pattern.
                wpItem.Background = _numOrdre % 2 == 0 ? lbTotalHT.Background : Brushes.Transparent;
                // Focus and key events bubble up from any child to the row, so these handlers
                // cover every control in it.
                wpItem.GotFocus += new RoutedEventHandler(wpItem_GotFocus);
                wpItem.LostFocus += new RoutedEventHandler(wpItem_LostFocus);
                wpItem.PreviewKeyUp += new KeyEventHandler(wpItem_PreviewKeyUp);

                tbNumOrdre = new TextBox();
                tbNumOrdre.Name = "tbNumLigne"+nO;
                tbNumOrdre.Width = lbNumLigne.Width;
                tbNumOrdre.BorderBrush = Brushes.LightGray;
                tbNumOrdre.HorizontalContentAlignment = HorizontalAlignment.Right;
                tbNumOrdre.VerticalContentAlignment = VerticalAlignment.Center;
                tbNumOrdre.Background = Brushes.Transparent;
                tbNumOrdre.BorderThickness = new Thickness(0, 0, 1, 1);
                tbNumOrdre.MaxHeight = 60;
                tbNumOrdre.IsReadOnly = true;
                tbNumOrdre.Text = nO;
                wpItem.Children.Add(tbNumOrdre);

                cbDesignation = new ComboBox();
                cbDesignation.Name = "cbDesignationMat"+nO;
                cbDesignation.Width = lbDesignationMat.Width;
                cbDesignation.BorderBrush = Brushes.LightGray;
                cbDesignation.VerticalContentAlignment = VerticalAlignment.Center;
                cbDesignation.IsEditable = true;
                cbDesignation.Background = Brushes.Transparent;
                cbDesignation.BorderThickness = new Thickness(0, 0, 1, 1);
                cbDesignation.MaxHeight = 60;
                // Leaving the designation looks the material up by name and fills the rest of the
                // row.
                cbDesignation.LostFocus += new RoutedEventHandler(cbMatiere_LostFocus);
                cbDesignation.Text = lesData[1];
                // Every row binds to a view of the same material table and shows DescripMat.
                cbDesignation.ItemsSource = mesMatiere.AsDataView();
                cbDesignation.DisplayMemberPath = "DescripMat";
                wpItem.Children.Add(cbDesignation);

                tbReference = new TextBox();
                tbReference.Name = "tbReferenceMat"+nO;
                tbReference.Width = lbReferenceMat.Width;
                tbReference.BorderBrush = Brushes.LightGray;
                tbReference.VerticalContentAlignment = VerticalAlignment.Center;
                tbReference.Background = Brushes.Transparent;
                tbReference.BorderThickness = new Thickness(0, 0, 1, 1);
                tbReference.MaxHeight = 60;
                // The reference becomes read-only once filled from a material, and focusing it
                // then skips to the price. While it is editable, leaving it looks the material up
                // by reference or code.
                tbReference.GotFocus += new RoutedEventHandler(tbReference_GotFocus);
                tbReference.LostFocus += new RoutedEventHandler(tbReference_LostFocus);
                tbReference.IsReadOnly = true;
                tbReference.TextWrapping = TextWrapping.Wrap;
                tbReference.Text = lesData[2];
                wpItem.Children.Add(tbReference);

                tbPrixUnitaire = new TextBox();
                tbPrixUnitaire.Name = "tbPrixUnitaireMat"+nO;
                tbPrixUnitaire.Width = lbPrixUnitaireMat.Width;
                tbPrixUnitaire.BorderBrush = Brushes.LightGray;
                tbPrixUnitaire.HorizontalContentAlignment = HorizontalAlignment.Right;
                tbPrixUnitaire.VerticalContentAlignment = VerticalAlignment.Center;
                tbPrixUnitaire.Background = Brushes.Transparent;
                tbPrixUnitaire.BorderThickness = new Thickness(0, 0, 1, 1);
                tbPrixUnitaire.MaxHeight = 60;
                // Leaving the price, quantity or discount recomputes the row amount, but only in
                // edit mode.
                tbPrixUnitaire.LostFocus += new RoutedEventHandler(tbPrixQuantRemizMat_LostFocus);
                tbPrixUnitaire.Text = lesData[3];
                wpItem.Children.Add(tbPrixUnitaire);

                tbQuantite = new TextBox();
                tbQuantite.Name = "tbQTCmdMat"+nO;
                tbQuantite.Width = lbQTCmdMat.Width;
                tbQuantite.BorderBrush = Brushes.LightGray;
                tbQuantite.HorizontalContentAlignment = HorizontalAlignment.Right;
                tbQuantite.VerticalContentAlignment = VerticalAlignment.Center;
                tbQuantite.Background = Brushes.Transparent;
                tbQuantite.BorderThickness = new Thickness(0, 0, 1, 1);
                tbQuantite.MaxHeight = 60;
                tbQuantite.LostFocus += new RoutedEventHandler(tbPrixQuantRemizMat_LostFocus);
                // Enter in the quantity or discount moves on through tbMontant_GotFocus, which
                // focuses the next row or appends a new one.
                tbQuantite.PreviewKeyUp += new KeyEventHandler(wpQtRemz_PreviewKeyUp);
                tbQuantite.Text = lesData[4];
                wpItem.Children.Add(tbQuantite);

                tbRemise= new TextBox();
                tbRemise.Name = "tbRemiseMat"+nO;
                tbRemise.Width = lbRemiseMat.Width;
                tbRemise.BorderBrush = Brushes.LightGray;
                tbRemise.HorizontalContentAlignment = HorizontalAlignment.Right;
                tbRemise.VerticalContentAlignment = VerticalAlignment.Center;
                tbRemise.Background = Brushes.Transparent;
                tbRemise.BorderThickness = new Thickness(0, 0, 1, 1);
                tbRemise.MaxHeight = 60;
                tbRemise.LostFocus += new RoutedEventHandler(tbPrixQuantRemizMat_LostFocus);
                tbRemise.PreviewKeyUp += new KeyEventHandler(wpQtRemz_PreviewKeyUp);
                tbRemise.Text = lesData[5];
                wpItem.Children.Add(tbRemise);

                tbMotant= new TextBox();
                tbMotant.Name = "tbMontantMat"+nO;
                tbMotant.Width = lbMontantMat.Width;
                tbMotant.BorderBrush = Brushes.LightGray;
                tbMotant.HorizontalContentAlignment = HorizontalAlignment.Right;
                tbMotant.VerticalContentAlignment = VerticalAlignment.Center;
                tbMotant.Background = Brushes.Transparent;
                tbMotant.BorderThickness = new Thickness(0, 0, 1, 1);
                tbMotant.MaxHeight = 60;
                // Every amount change recomputes the order total; setting Text just below already
                // fires this handler.
                tbMotant.TextChanged += new TextChangedEventHandler(tbMontantMat_TextChanged);
                tbMotant.GotFocus += new RoutedEventHandler(tbMontant_GotFocus);
                // The amount is computed only, never typed; getting focus makes tbMontant_GotFocus
                // move on.
                tbMotant.IsReadOnly = true;
                tbMotant.Text = lesData[6];
                wpItem.Children.Add(tbMotant);

                tbNumLot = new TextBox();
                tbNumLot.Name = "tbNumLotMat"+nO;
                tbNumLot.Width = lbNumLotMat.Width;
                tbNumLot.BorderBrush = Brushes.LightGray;
                tbNumLot.VerticalContentAlignment = VerticalAlignment.Center;
                tbNumLot.Background = Brushes.Transparent;
                tbNumLot.BorderThickness = new Thickness(0, 0, 1, 1);
                tbNumLot.MaxHeight = 60;
                tbNumLot.Text = lesData[7];
                wpItem.Children.Add(tbNumLot);

                dpDateFabriq = new DatePicker();
                dpDateFabriq.Name = "dpDateFabriqMat"+nO;
                dpDateFabriq.Width = lbDateFabMat.Width;
                dpDateFabriq.BorderBrush = Brushes.LightGray;
                dpDateFabriq.VerticalContentAlignment = VerticalAlignment.Center;
                dpDateFabriq.Background = Brushes.Transparent;
                dpDateFabriq.BorderThickness = new Thickness(0, 0, 1, 1);
                dpDateFabriq.MaxHeight = 60;
                dpDateFabriq.Text = lesData[8];
                wpItem.Children.Add(dpDateFabriq);

                dpDatePeremp = new DatePicker();
                dpDatePeremp.Name = "dpDatePerempMat"+nO;
                dpDatePeremp.Width = lbDatePerMat.Width;
                dpDatePeremp.BorderBrush = Brushes.LightGray;
                dpDatePeremp.VerticalContentAlignment = VerticalAlignment.Center;
                dpDatePeremp.Background = Brushes.Transparent;
                dpDatePeremp.BorderThickness = new Thickness(0, 0, 1, 1);
                dpDatePeremp.MaxHeight = 60;
                dpDatePeremp.Text = lesData[9];
                wpItem.Children.Add(dpDatePeremp);

                tbNumControle = new TextBox();
                tbNumControle.Name = "tbNumControleMat"+nO;
                // Zero width keeps the value out of sight while leaving it in the row for
                // ManipBonCMD and the handlers.
                tbNumControle.Width = 0;
                tbNumControle.Text = lesData[10];
                wpItem.Children.Add(tbNumControle);

                tbCodeMat = new TextBox();
                tbCodeMat.Name = "tbCodeMatMat"+nO;
                tbCodeMat.Width = 0;
                tbCodeMat.Text = lesData[11];
                wpItem.Children.Add(tbCodeMat);

                tbTypeMat = new TextBox();
                tbTypeMat.Name = "tbTypeMatMat"+nO;
                tbTypeMat.Width = 0;
                tbTypeMat.Text = lesData[12];
                wpItem.Children.Add(tbTypeMat);

                tbNomDepot = new TextBox();
                tbNomDepot.Name = "tbNomDepotMat"+nO;
                tbNomDepot.Width = 0;
                tbNomDepot.Text = lesData[13];
                wpItem.Children.Add(tbNomDepot);

                itmDetBonCMD.Children.Add(wpItem);

                // During editing, a newly added row puts focus on its designation. Rows built
                // while loading in browse mode do not take focus.
                if (!string.IsNullOrEmpty(codeModif))
                {
                    cbDesignation.Focus();
                }
            }
            catch (Exception oli)
            {
                MessageBox.Show(oli.Message, "Compta Mat : Ajout ligne", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //ajout d'une ligne d'evaluation d'un fournisseur soumissionnaire
        private void AjoutLigneEvalFournis(int _numOrdre, string[] lesData)
        {
            try
            {
                string _ordre = _numOrdre > 99 ? _numOrdre.ToString() : _numOrdre > 9 ? "0" + _numOrdre : "00" + _numOrdre;
                wpItem = new WrapPanel();
                wpItem.Name = "itm"+_ordre;
                wpItem.Background = _numOrdre % 2 == 0 ? lbTotalHT.Background : Brushes.Transparent;
                wpItem.GotFocus += new RoutedEventHandler(wpItem_GotFocus);
                wpItem.LostFocus += new RoutedEventHandler(wpItem_LostFocus);
                // Evaluation rows use their own key handler, which moves within itmDetJustif and
                // marks removals with "|Suppr".
                wpItem.PreviewKeyUp += new KeyEventHandler(wpItem2_PreviewKeyUp);

                tbNumOrdre = new TextBox();
                tbNumOrdre.Name = "tbNumLigne"+_ordre;
                tbNumOrdre.Width = 30;
                tbNumOrdre.BorderBrush = Brushes.LightGray;
                tbNumOrdre.HorizontalContentAlignment = HorizontalAlignment.Right;
                tbNumOrdre.VerticalContentAlignment = VerticalAlignment.Center;
                tbNumOrdre.Background = Brushes.Transparent;
                tbNumOrdre.BorderThickness = new Thickness(1, 0, 1, 1);
                tbNumOrdre.MaxHeight = 60;
                tbNumOrdre.IsReadOnly = true;
                tbNumOrdre.Text = _ordre;
                wpItem.Children.Add(tbNumOrdre);

                tbSoumissio = new TextBox();
                tbSoumissio.Name = "tbSoumissio"+_ordre;
                tbSoumissio.Width = lbSoumissio.Width;
                tbSoumissio.BorderBrush = Brushes.LightGray;
                tbSoumissio.HorizontalContentAlignment = lbSoumissio.HorizontalContentAlignment;
                tbSoumissio.VerticalContentAlignment = VerticalAlignment.Center;
                tbSoumissio.Background = Brushes.Transparent;
                tbSoumissio.BorderThickness = new Thickness(0, 0, 1, 1);
                tbSoumissio.MaxHeight = 60;
                tbSoumissio.Text = lesData[1];
                tbSoumissio.TextWrapping = TextWrapping.Wrap;
                // tbJustif_LostFocus uses the sender only to find its row, so one handler serves
                // the bidder name and every score box.
                tbSoumissio.LostFocus += new RoutedEventHandler(tbJustif_LostFocus);
                wpItem.Children.Add(tbSoumissio);

                tbCoutVal = new TextBox();
                tbCoutVal.Name = "tbCoutVal"+_ordre;
                tbCoutVal.Width = lbCoutVal.Width;
                tbCoutVal.BorderBrush = Brushes.LightGray;
                tbCoutVal.HorizontalContentAlignment = lbCoutVal.HorizontalContentAlignment;
                tbCoutVal.VerticalContentAlignment = VerticalAlignment.Center;
                tbCoutVal.Background = Brushes.Transparent;
                tbCoutVal.BorderThickness = new Thickness(0, 0, 1, 1);
                tbCoutVal.MaxHeight = 60;
                tbCoutVal.Text = lesData[2];
                tbCoutVal.TextWrapping = TextWrapping.Wrap;
                tbCoutVal.LostFocus += new RoutedEventHandler(tbJustif_LostFocus);
                // Enter in the cost value or the tax score advances through tbEvalFinale_GotFocus,
                // which focuses the next row or adds one.
                tbCoutVal.PreviewKeyUp += new KeyEventHandler(tbJustif_PreviewKeyUp);
                wpItem.Children.Add(tbCoutVal);
                
                tbCoutNot = new TextBox();
                tbCoutNot.Name = "tbCoutNot"+_ordre;
                tbCoutNot.Width = lbCoutNot.Width;
                tbCoutNot.BorderBrush = Brushes.LightGray;
                tbCoutNot.HorizontalContentAlignment = lbCoutNot.HorizontalContentAlignment;
                tbCoutNot.VerticalContentAlignment = VerticalAlignment.Center;
                tbCoutNot.Background = Brushes.Transparent;
                tbCoutNot.BorderThickness = new Thickness(0, 0, 1, 1);
                tbCoutNot.MaxHeight = 60;
                tbCoutNot.Text = lesData[3];
                tbCoutNot.LostFocus += new RoutedEventHandler(tbJustif_LostFocus);
                wpItem.Children.Add(tbCoutNot);

                tbFonctVal = new TextBox();
                tbFonctVal.Name = "tbFonctVal"+_ordre;
                tbFonctVal.Width = lbFonctVal.Width;
                tbFonctVal.BorderBrush = Brushes.LightGray;
                tbFonctVal.HorizontalContentAlignment = lbFonctVal.HorizontalContentAlignment;
                tbFonctVal.VerticalContentAlignment = VerticalAlignment.Center;
                tbFonctVal.Background = Brushes.Transparent;
                tbFonctVal.BorderThickness = new Thickness(0, 0, 1, 1);
                tbFonctVal.MaxHeight = 60;
                tbFonctVal.Text = lesData[4];
                tbFonctVal.TextWrapping = TextWrapping.Wrap;
                wpItem.Children.Add(tbFonctVal);

                tbFonctNot = new TextBox();
                tbFonctNot.Name = "tbFonctNot"+_ordre;
                tbFonctNot.Width = lbFonctNot.Width;
                tbFonctNot.BorderBrush = Brushes.LightGray;
                tbFonctNot.HorizontalContentAlignment = lbFonctNot.HorizontalContentAlignment;
                tbFonctNot.VerticalContentAlignment = VerticalAlignment.Center;
                tbFonctNot.Background = Brushes.Transparent;
                tbFonctNot.BorderThickness = new Thickness(0, 0, 1, 1);
                tbFonctNot.MaxHeight = 60;
                tbFonctNot.Text = lesData[5];
                tbFonctNot.LostFocus += new RoutedEventHandler(tbJustif_LostFocus);
                wpItem.Children.Add(tbFonctNot);

                tbCapaciteVal = new TextBox();
                tbCapaciteVal.Name = "tbCapaciteVal"+_ordre;
                tbCapaciteVal.Width = lbCapaciteVal.Width;
                tbCapaciteVal.BorderBrush = Brushes.LightGray;
                tbCapaciteVal.HorizontalContentAlignment = lbCapaciteVal.HorizontalContentAlignment;
                tbCapaciteVal.VerticalContentAlignment = VerticalAlignment.Center;
                tbCapaciteVal.Background = Brushes.Transparent;
                tbCapaciteVal.BorderThickness = new Thickness(0, 0, 1, 1);
                tbCapaciteVal.MaxHeight = 60;
                tbCapaciteVal.Text = lesData[6];
                tbCapaciteVal.TextWrapping = TextWrapping.Wrap;
                wpItem.Children.Add(tbCapaciteVal);

                tbCapaciteNot = new TextBox();
                tbCapaciteNot.Name = "tbCapaciteNot"+_ordre;
                tbCapaciteNot.Width = lbCapaciteNot.Width;
                tbCapaciteNot.BorderBrush = Brushes.LightGray;
                tbCapaciteNot.HorizontalContentAlignment = lbCapaciteNot.HorizontalContentAlignment;
                tbCapaciteNot.VerticalContentAlignment = VerticalAlignment.Center;
                tbCapaciteNot.Background = Brushes.Transparent;
                tbCapaciteNot.BorderThickness = new Thickness(0, 0, 1, 1);
                tbCapaciteNot.MaxHeight = 60;
                tbCapaciteNot.Text = lesData[7];
                tbCapaciteNot.LostFocus += new RoutedEventHandler(tbJustif_LostFocus);
                wpItem.Children.Add(tbCapaciteNot);

                tbDelaiVal = new TextBox();
                tbDelaiVal.Name = "tbDelaiVal"+_ordre;
                tbDelaiVal.Width = lbDelaiVal.Width;
                tbDelaiVal.BorderBrush = Brushes.LightGray;
                tbDelaiVal.HorizontalContentAlignment = lbDelaiVal.HorizontalContentAlignment;
                tbDelaiVal.VerticalContentAlignment = VerticalAlignment.Center;
                tbDelaiVal.Background = Brushes.Transparent;
                tbDelaiVal.BorderThickness = new Thickness(0, 0, 1, 1);
                tbDelaiVal.MaxHeight = 60;
                tbDelaiVal.Text = lesData[8];
                tbDelaiVal.TextWrapping = TextWrapping.Wrap;
                wpItem.Children.Add(tbDelaiVal);

                tbDelaiNot = new TextBox();
                tbDelaiNot.Name = "tbDelaiNot"+_ordre;
                tbDelaiNot.Width = lbDelaiNot.Width;
                tbDelaiNot.BorderBrush = Brushes.LightGray;
                tbDelaiNot.HorizontalContentAlignment = lbDelaiNot.HorizontalContentAlignment;
                tbDelaiNot.VerticalContentAlignment = VerticalAlignment.Center;
                tbDelaiNot.Background = Brushes.Transparent;
                tbDelaiNot.BorderThickness = new Thickness(0, 0, 1, 1);
                tbDelaiNot.MaxHeight = 60;
                tbDelaiNot.Text = lesData[9];
                tbDelaiNot.LostFocus += new RoutedEventHandler(tbJustif_LostFocus);
                wpItem.Children.Add(tbDelaiNot);

                tbGarantieVal = new TextBox();
                tbGarantieVal.Name = "tbGarantieVal"+_ordre;
                tbGarantieVal.Width = lbGarantieVal.Width;
                tbGarantieVal.BorderBrush = Brushes.LightGray;
                tbGarantieVal.HorizontalContentAlignment = lbGarantieVal.HorizontalContentAlignment;
                tbGarantieVal.VerticalContentAlignment = VerticalAlignment.Center;
                tbGarantieVal.Background = Brushes.Transparent;
                tbGarantieVal.BorderThickness = new Thickness(0, 0, 1, 1);
                tbGarantieVal.MaxHeight = 60;
                tbGarantieVal.Text = lesData[10];
                tbGarantieVal.TextWrapping = TextWrapping.Wrap;
                wpItem.Children.Add(tbGarantieVal);

                tbGarantieNot = new TextBox();
                tbGarantieNot.Name = "tbGarantieNot"+_ordre;
                tbGarantieNot.Width = lbGarantieNot.Width;
                tbGarantieNot.BorderBrush = Brushes.LightGray;
                tbGarantieNot.HorizontalContentAlignment = lbGarantieNot.HorizontalContentAlignment;
                tbGarantieNot.VerticalContentAlignment = VerticalAlignment.Center;
                tbGarantieNot.Background = Brushes.Transparent;
                tbGarantieNot.BorderThickness = new Thickness(0, 0, 1, 1);
                tbGarantieNot.MaxHeight = 60;
                tbGarantieNot.Text = lesData[11];
                tbGarantieNot.LostFocus += new RoutedEventHandler(tbJustif_LostFocus);
                wpItem.Children.Add(tbGarantieNot);

                tbSAVVal = new TextBox();
                tbSAVVal.Name = "tbSAVVal"+_ordre;
                tbSAVVal.Width = lbSAVVal.Width;
                tbSAVVal.BorderBrush = Brushes.LightGray;
                tbSAVVal.HorizontalContentAlignment = lbSAVVal.HorizontalContentAlignment;
                tbSAVVal.VerticalContentAlignment = VerticalAlignment.Center;
                tbSAVVal.Background = Brushes.Transparent;
                tbSAVVal.BorderThickness = new Thickness(0, 0, 1, 1);
                tbSAVVal.MaxHeight = 60;
                tbSAVVal.Text = lesData[12];
                tbSAVVal.TextWrapping = TextWrapping.Wrap;
                wpItem.Children.Add(tbSAVVal);

                tbSAVNot = new TextBox();
                tbSAVNot.Name = "tbSAVNot"+_ordre;
                tbSAVNot.Width = lbSAVNot.Width;
                tbSAVNot.BorderBrush = Brushes.LightGray;
                tbSAVNot.HorizontalContentAlignment = lbSAVNot.HorizontalContentAlignment;
                tbSAVNot.VerticalContentAlignment = VerticalAlignment.Center;
                tbSAVNot.Background = Brushes.Transparent;
                tbSAVNot.BorderThickness = new Thickness(0, 0, 1, 1);
                tbSAVNot.MaxHeight = 60;
                tbSAVNot.Text = lesData[13];
                tbSAVNot.LostFocus += new RoutedEventHandler(tbJustif_LostFocus);
                wpItem.Children.Add(tbSAVNot);

                tbSolvNot = new TextBox();
                tbSolvNot.Name = "tbSolvNot"+_ordre;
                tbSolvNot.Width = lbSolvNot.Width;
                tbSolvNot.BorderBrush = Brushes.LightGray;
                tbSolvNot.HorizontalContentAlignment = lbSolvNot.HorizontalContentAlignment;
                tbSolvNot.VerticalContentAlignment = VerticalAlignment.Center;
                tbSolvNot.Background = Brushes.Transparent;
                tbSolvNot.BorderThickness = new Thickness(0, 0, 1, 1);
                tbSolvNot.MaxHeight = 60;
                tbSolvNot.Text = lesData[14];
                tbSolvNot.LostFocus += new RoutedEventHandler(tbJustif_LostFocus);
                wpItem.Children.Add(tbSolvNot);

                tbFiscNot = new TextBox();
                tbFiscNot.Name = "tbFiscNot"+_ordre;
                tbFiscNot.Width = lbFiscNot.Width;
                tbFiscNot.BorderBrush = Brushes.LightGray;
                tbFiscNot.HorizontalContentAlignment = lbFiscNot.HorizontalContentAlignment;
                tbFiscNot.VerticalContentAlignment = VerticalAlignment.Center;
                tbFiscNot.Background = Brushes.Transparent;
                tbFiscNot.BorderThickness = new Thickness(0, 0, 1, 1);
                tbFiscNot.MaxHeight = 60;
                tbFiscNot.Text = lesData[15];
                tbFiscNot.LostFocus += new RoutedEventHandler(tbJustif_LostFocus);
                tbFiscNot.PreviewKeyUp += new KeyEventHandler(tbJustif_PreviewKeyUp);
                wpItem.Children.Add(tbFiscNot);

                tbEvalFinale = new TextBox();
                tbEvalFinale.Name = "tbEvalFinale"+_ordre;
                tbEvalFinale.Width = lbEvalFinale.Width;
                tbEvalFinale.BorderBrush = Brushes.LightGray;
                tbEvalFinale.HorizontalContentAlignment = lbEvalFinale.HorizontalContentAlignment;
                tbEvalFinale.VerticalContentAlignment = VerticalAlignment.Center;
                tbEvalFinale.Background = Brushes.Transparent;
                tbEvalFinale.BorderThickness = new Thickness(0, 0, 1, 1);
                tbEvalFinale.MaxHeight = 60;
                tbEvalFinale.IsReadOnly = true;
                // The final score is computed only; focusing it moves on or adds a row.
                tbEvalFinale.GotFocus += new RoutedEventHandler(tbEvalFinale_GotFocus);
                tbEvalFinale.Text = lesData[16];
                wpItem.Children.Add(tbEvalFinale);

                tbDocLien = new TextBox();
                tbDocLien.Name = "tbDocLien"+_ordre;
                tbDocLien.Width = 0;
                tbDocLien.Text = lesData[17];
                wpItem.Children.Add(tbDocLien);

                // The document cell is an icon with a fully transparent button pulled over it by a
                // negative top margin, so a click on the icon reaches the button.
                Border brDocLien = new Border();
                brDocLien.Width = lbDocLien.Width;
                brDocLien.BorderBrush = Brushes.LightGray;
                brDocLien.Background = Brushes.Transparent;
                brDocLien.BorderThickness = new Thickness(0, 0, 1, 1);
                brDocLien.MaxHeight = 60;

                StackPanel spDocLien = new StackPanel();
                spDocLien.VerticalAlignment = VerticalAlignment.Center;
                spDocLien.Margin = new Thickness(0, 2, 0, 2);
                
                Image imgDocLien = new Image();
                imgDocLien.Stretch = Stretch.Uniform;
                imgDocLien.Height = 20;
                imgDocLien.Source = new BitmapImage(new Uri("Resources\\" + "_Depouy.png", UriKind.RelativeOrAbsolute));
                spDocLien.Children.Add(imgDocLien);

                Button btDocLien = new Button();
                btDocLien.Width = 30;
                btDocLien.Height = 20;
                btDocLien.Cursor = Cursors.Hand;
                // btDocLien_Click walks from the button through the StackPanel and Border to the
                // row to find the path in child 17.
                btDocLien.Click += new RoutedEventHandler(btDocLien_Click);
                btDocLien.Margin = new Thickness(0, -20, 0, 0);
                btDocLien.Background = Brushes.Transparent;
                btDocLien.Opacity = 0;
                spDocLien.Children.Add(btDocLien);

                brDocLien.Child = spDocLien;
                wpItem.Children.Add(brDocLien);

                tbNumControle2 = new TextBox();
                tbNumControle2.Name = "tbNumControleMat" + _ordre;
                tbNumControle2.Width = 0;
                tbNumControle2.Text = lesData[18];
                wpItem.Children.Add(tbNumControle2);

                itmDetJustif.Children.Add(wpItem);
            }
            catch (Exception ahe)
            {
                MessageBox.Show(ahe.Message, "Compta Mat", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //charger les commandes selon le filtre
        private void ChargerCMD(bool _filtr)
        {
            try
            {
                this.filtre = _filtr;
                string varFiltre = cbVariableFiltre.Text;
                bool _isNumeric = false;
                if (!_filtr)
                {
                    // Unfiltered: _isTous true clears the clause, otherwise the previous clause is
                    // kept and run again.
                    _where = _isTous? "" : _where;
                    tbValeurFiltre.Text = "";
                }
                else
                {
                    // The previous clause, without its where keyword, is kept only when _andor
                    // holds a connector; with _andor empty the new clause replaces the old one.
                    _wher1 = string.IsNullOrEmpty(_andor)? "" : _where.Replace("where", "");
                    _where = "";
                    // The value is uppercased and its quotes doubled before being placed in SQL
                    // text.
                    string _valFiltre = tbValeurFiltre.Text.ToUpper().Replace("'","''");
                    // Maps each filter label to a column or expression and falls back to NumBonCMD
                    // for any other label. The labels must match those added in
                    // cbVariableFiltre_GotFocus exactly.
                    string nomV = varFiltre == "Numéro" ? "NumBonCMD" :
                                varFiltre == "Ref Besoin" ? "NumBesoin" :
                                varFiltre == "Date Bon CMD" ? "DateValue(DateBonCMD)" :
                                varFiltre == "Date arrivage" ? "Format(DateArivBonCMD, 'dd/mm/yyyy')" :
                                varFiltre == "Fournisseur" ? "CodeFournis" :                                 
                                varFiltre == "Conditions" ? "CondiPaieBonCMD" :
                                varFiltre == "Ref cotation" ? "RefCotation" :
                                varFiltre == "Valeur" ? "TotalHT" :
                                varFiltre == "Mois" ? "Periode" :
                                varFiltre == "Trimestre" ? "Trimestre" :
                                varFiltre == "Semestre" ? "Semestre" :
                                varFiltre == "Exercice" ? "Exercice" :
                                varFiltre == "Creé Par" ? "CmdAjouterPar" :
                                varFiltre == "Modifié Par" ? "CmdModifierPar" : "NumBonCMD" ;

                    string _Operation = _valFiltre;
                    string _operator = "=";
                    // Comparison signs are removed from the value but kept in _Operation: ">=100"
                    // leaves value "100" and _Operation ">=100".
                    _valFiltre = _Operation.Replace("=", "").Replace("<", "").Replace(">", "");

                    // Date branch. A value longer than two characters is parsed as a date in the
                    // current culture, keeping today on failure. A shorter value is taken as a
                    // month with day 01 of the current year, so "5" gives #5/01/<year>#. An empty
                    // value gives the first day of the current month.
                    if (nomV.Contains("Date"))
                    {
                        DateTime _testDate = DateTime.Today;
                        string _mois = _valFiltre, _jour = "01";
                        if (_valFiltre.Length > 2)
                        {
                            try
                            {
                                _testDate = DateTime.Parse(_valFiltre);
                            }
                            catch (Exception) { }
                            _mois = _testDate.Month.ToString();
                            _jour = _testDate.Day.ToString();
                        }
                        _mois = !string.IsNullOrEmpty(_mois) ? _mois : _testDate.Month.ToString();
                        // The literal is built month first between # signs, whatever the culture
                        // used to parse the value.
                        _valFiltre = "#" + _mois + "/" + _jour + "/" + _testDate.Year + "#";
                    }
                    else if (nomV.ToLower().Contains("remise") || nomV.ToLower().Contains("dure") || nomV.ToLower().Contains("delai") 
                                || nomV.ToLower().Contains("reclam") || nomV.ToLower().Contains("taxe"))
                    {
                        // Columns whose names contain these words compare numerically; the value
                        // goes through NumSql after "," becomes ".".
                        _valFiltre = NumSql(_valFiltre.Replace(",", "."));
                        _operator = "=";
                    }
                    else
                    {
                        // _isNumeric stays false, so other columns get a contains-match: "ABC"
                        // becomes like '%ABC%'.
                        _valFiltre = _isNumeric ? "'" + _valFiltre + "'" : "'%" + _valFiltre + "%'";
                        _operator = " like ";
                    }

                    // A leading sign overrides the operator: "<" or ">" is taken first, and "=" is
                    // appended when present, giving "<=" or ">=".
                    if (_Operation.Contains("<") || _Operation.Contains(">"))
                    {
                        _operator = _Operation.Contains("<") ? "<" : "";
                        _operator = _Operation.Contains(">") ? ">" : _operator;
                        _operator += _Operation.Contains("=") ? "=" : "";
                    }

                    _where = nomV + _operator + _valFiltre;
                        // The supplier filter matches either the supplier code or the supplier
                        // name.
                        _where = nomV !="CodeFournis"? _where : "(CodeFournis like "+_valFiltre+" or NomFournis like "+_valFiltre+")";
                    _where = " where "+_wher1+_andor+_where;
                    // Every "|" in the assembled clause is replaced by the word where.
                    _where = _where.Replace("|", "where");
                }
                // Cleared after each run, so a connector applies to the next clause only once.
                _andor = "";
                string reqRech = "select * from tb_BonCMD " + _where+" order by NumBonCMD";
                Conn.ConnectionString = this.StrConn;
                Conn.Open();
                dsBonCMDBis.Clear();
                MyAdapter.SelectCommand = new OleDbCommand(reqRech, Conn);
                MyAdapter.Fill(dsBonCMDBis, "tb_BonCMD");
                mesBonCMD = dsBonCMDBis.Tables["tb_BonCMD"];
                Conn.Close();
                dgListe.ItemsSource = mesBonCMD.AsDataView();
                spCorps.DataContext = dgListe.ItemsSource;
                brReference.DataContext = dgListe.ItemsSource;
                tbCondiPaieBonCMD.DataContext = dgListe.ItemsSource;
                myNav = CollectionViewSource.GetDefaultView(dgListe.ItemsSource);
                _ValCATotal=0;
                foreach (DataRowView dr in dgListe.ItemsSource)
                {
                    _ValCATotal += double.Parse(dr["TotalHT"].ToString());
                }
                lbNbrEnrg.Content = "Enregistrement : " + dgListe.Items.Count;
                // Unlike ChargerBonCMD, the total here is formatted with the configured decimals.
                tbQtValCATotal.Content = _ValCATotal.ToString(_getFonct.format(_ValCATotal.ToString(), _decimal));

            }
            catch (Exception drh)
            {
                Conn.Close();
                MessageBox.Show(drh.Message, "Compta Mat : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        #region control_saisie
        //passer a la liste des fournisseurs
        private void tbNomFournis_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Tab or Enter in the supplier search box moves to the supplier list.
            if (e.Key == Key.Tab || e.Key == Key.Return)
            {
                cbNomFournis.Focus();
            }
        }
        //rechercher selon les lettres entrees 
        private void tbNomFournis_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(codeModif))
                {
                    if (string.IsNullOrEmpty(tbNomFournis.Text))
                    {
                        cbNomFournis.ItemsSource = mesFournis.AsDataView();
                    }
                    else
                    {
                        var dtFourn = from _inf in mesFournis.AsEnumerable()
                                      where _inf.Field<string>("CodeFournis").ToUpper().Contains(tbNomFournis.Text.ToUpper())
                                      || _inf.Field<string>("NomFournis").ToUpper().Contains(tbNomFournis.Text.ToUpper())
                                      select _inf;
                        cbNomFournis.ItemsSource = dtFourn.AsDataView();
                    }
                    // Both supplier combos share one source so their indexes line up;
                    // cbNomFournis_LostFocus copies the selected index from one to the other.
                    cbCodeFournis.ItemsSource = cbNomFournis.ItemsSource;
                }
            }
            catch (Exception tr)
            {
                MessageBox.Show(tr.Message, "Compta Mat : Recherche", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //focus sur la zone de recherche du fournisseur
        private void lbNomFournis_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clicking the supplier label sends focus to the search box.
            tbNomFournis.Focus();
        }
        //bouton quitter pour les references
        private void btQReference_Click(object sender, RoutedEventArgs e)
        {
            brReference.Visibility = Visibility.Hidden;
        }
        private void tbDureLivBonCMD_LostFocus(object sender, RoutedEventArgs e)
        {
        }
        //afficher les choix de references
        private void btRefBonCMD_Click(object sender, RoutedEventArgs e)
        {
            brJustif.Visibility = Visibility.Hidden;
            brReference.Visibility = Visibility.Visible;
        }
        //changement de couleur
        private void wpItem_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (wpItem.Background != Brushes.LightCyan)
                {
                    wpItem = sender as WrapPanel;
                    wpItem.Background = Brushes.LightCyan;
                }
            }
            catch (Exception wy)
            {
                MessageBox.Show(wy.Message, "Compta Mat", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //retour a la couleur d'origine
        private void wpItem_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                wpItem = sender as WrapPanel;
                _numOrdre = itmDetBonCMD.Children.IndexOf(wpItem) + 1;
                wpItem.Background = _numOrdre % 2 == 0 ? lbTotalHT.Background : Brushes.Transparent;
                if (brJustif.Visibility == Visibility.Visible)
                {
                    _numOrdre2 = itmDetJustif.Children.IndexOf(wpItem) + 1;
                    wpItem.Background = _numOrdre2 % 2 == 0 ? lbTotalHT.Background : Brushes.Transparent;
                }
            }
            catch (Exception disf)
            {
                MessageBox.Show(disf.Message, "Compta Mat", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //controle matiere selectionnee
        private void cbMatiere_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                cbDesignation = sender as ComboBox;
                wpItem = cbDesignation.Parent as WrapPanel;
                if (string.IsNullOrEmpty(cbDesignation.Text))
                {
                    tbReference = wpItem.Children[2] as TextBox;
                    tbReference.IsReadOnly = false;
                }
                else
                {
                    var dtMatiere = from _item in mesMatiere.AsEnumerable()
                                    where _item.Field<string>("DescripMat") == cbDesignation.Text
                                    select _item;
                    if (dtMatiere.Count() > 0)
                    {
                        tbReference = wpItem.Children[2] as TextBox;
                        tbReference.Text = dtMatiere.ElementAt(0)["RefMat"].ToString();
                        tbReference.IsReadOnly = true;
                        
                        tbPrixUnitaire = wpItem.Children[3] as TextBox;
                        tbPrixUnitaire.Text = string.IsNullOrEmpty(tbPrixUnitaire.Text)? dtMatiere.ElementAt(0)["ValAchatMarche"].ToString() : tbPrixUnitaire.Text;

                        tbRemise = wpItem.Children[5] as TextBox;
                        // A blank or non-numeric discount is reset to "0"; a numeric one is kept.
                        tbRemise.Text = string.IsNullOrEmpty(tbRemise.Text) ? "0" : !_getFonct.IsFloat(tbRemise.Text) ? "0" : tbRemise.Text; 
                        
                        tbCodeMat = wpItem.Children[11] as TextBox;
                        tbCodeMat.Text = dtMatiere.ElementAt(0)["CodeMat"].ToString();
                        
                        tbTypeMat = wpItem.Children[12] as TextBox;
                        tbTypeMat.Text = dtMatiere.ElementAt(0)["NatureMat"].ToString();

                        tbNomDepot = wpItem.Children[13] as TextBox;
                        tbNomDepot.Text = dtMatiere.ElementAt(0)["DepotMat"].ToString();

                        tbNumLot = wpItem.Children[7] as TextBox;
                        tbNumLot.Text = "";

                        dpDateFabriq = wpItem.Children[8] as DatePicker;
                        dpDateFabriq.Text = "";

                        dpDatePeremp = wpItem.Children[9] as DatePicker;
                        dpDatePeremp.Text = "";

                        tbQuantite = wpItem.Children[4] as TextBox;
                        if (string.IsNullOrEmpty(tbQuantite.Text))
                        {
                            tbQuantite.Text = "1";

                            tbRemise = wpItem.Children[5] as TextBox;
                            tbRemise.Text = "0";

                            tbMotant = wpItem.Children[6] as TextBox;
                            _PrixUnitaire = double.Parse(tbPrixUnitaire.Text.Replace(" ", ""));
                            _Quantite = double.Parse(tbQuantite.Text.Replace(" ", ""));
                            _RmzItm = double.Parse(tbRemise.Text.Replace(" ", "").Replace("%", ""));
                            // Amount = price × quantity × (100 − discount) / 100. For example,
                            // 2500 × 4 with 10 gives 10000 × 90 / 100 = 9000.
                            _montItemHT = (_PrixUnitaire * _Quantite) * (100 - _RmzItm) / 100;
                                // With zero decimals the amount goes through double_to_int before
                                // formatting.
                                _montItemHT = _decimal > 0 ? _montItemHT : _getFonct.double_to_int(_montItemHT);
                            tbMotant.Text = _montItemHT.ToString(_getFonct.format(_montItemHT.ToString(), _decimal));

                            tbPrixUnitaire.Text = _PrixUnitaire.ToString(_getFonct.format(_PrixUnitaire.ToString(), _decimal));
                            tbQuantite.Text = _Quantite.ToString(_getFonct.format(_Quantite.ToString(), _decimal));
                            tbRemise.Text = _RmzItm.ToString(_getFonct.format(_RmzItm.ToString(), _decimal));                            
                        }                        
                    }
                }
            }
            catch (Exception hub)
            {
                MessageBox.Show("Erreur 1 : "+hub.Message, "Compta Mat ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //controle saisie des justifs
        private void tbJustif_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                tbSoumissio = sender as TextBox;
                wpItem = tbSoumissio.Parent as WrapPanel;
                if (!string.IsNullOrEmpty(tbSoumissio.Text))
                {
                    double _tauxCoutVal = 0, _tauxNot = 0;

                    tbCoutVal = wpItem.Children[2] as TextBox;
                        tbCoutVal.Text = _getFonct.IsFloat(tbCoutVal.Text) ? tbCoutVal.Text : "0";
                    _tauxCoutVal = double.Parse(tbCoutVal.Text);
                        tbCoutVal.Text = _tauxCoutVal.ToString(_getFonct.format(_tauxCoutVal.ToString(), _decimal));
                    tbCoutNot = wpItem.Children[3] as TextBox;
                        tbCoutNot.Text = _getFonct.IsFloat(tbCoutNot.Text) ? tbCoutNot.Text : "1";
                    _tauxNot += double.Parse(tbCoutNot.Text);

                    tbFonctNot = wpItem.Children[5] as TextBox;
                        tbFonctNot.Text = _getFonct.IsFloat(tbFonctNot.Text) ? tbFonctNot.Text : "1";
                    _tauxNot += double.Parse(tbFonctNot.Text);

                    tbCapaciteNot = wpItem.Children[7] as TextBox;
                        tbCapaciteNot.Text = _getFonct.IsFloat(tbCapaciteNot.Text) ? tbCapaciteNot.Text : "1";
                    _tauxNot += double.Parse(tbCapaciteNot.Text);

                    tbDelaiNot = wpItem.Children[9] as TextBox;
                        tbDelaiNot.Text = _getFonct.IsFloat(tbDelaiNot.Text) ? tbDelaiNot.Text : "1";
                    _tauxNot += double.Parse(tbDelaiNot.Text);

                    tbGarantieNot = wpItem.Children[11] as TextBox;
                        tbGarantieNot.Text = _getFonct.IsFloat(tbGarantieNot.Text) ? tbGarantieNot.Text : "1";
                    _tauxNot += double.Parse(tbGarantieNot.Text);

                    tbSAVNot = wpItem.Children[13] as TextBox;
                        tbSAVNot.Text = _getFonct.IsFloat(tbSAVNot.Text) ? tbSAVNot.Text : "1";
                    _tauxNot += double.Parse(tbSAVNot.Text);

                    tbSolvNot = wpItem.Children[14] as TextBox;
                        tbSolvNot.Text = _getFonct.IsFloat(tbSolvNot.Text) ? tbSolvNot.Text : "1";
                    _tauxNot += double.Parse(tbSolvNot.Text);

                    tbFiscNot = wpItem.Children[15] as TextBox;
                        tbFiscNot.Text = _getFonct.IsFloat(tbFiscNot.Text) ? tbFiscNot.Text : "1";
                    _tauxNot += double.Parse(tbFiscNot.Text);

                    tbEvalFinale = wpItem.Children[16] as TextBox;
                    // Every score defaults to at least "1" when blank, so the sum is zero only if
                    // scores are typed as zero or as values that cancel out.
                    _tauxCoutVal = _tauxCoutVal / _tauxNot;
                    tbEvalFinale.Text = _tauxCoutVal.ToString(_getFonct.format(_tauxCoutVal.ToString(), _decimal));
                    if (_tauxCoutVal <= 0)
                    {
                        tbEvalFinale.Background = Brushes.Red;
                        tbEvalFinale.Foreground = Brushes.White;
                    }
                    else
                    {
                        tbEvalFinale.Background = Brushes.Transparent;
                        tbEvalFinale.Foreground = Brushes.Black;
                    }
                }
            }
            catch (Exception qu)
            {
                MessageBox.Show(qu.Message, "Compta Mat ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //parcourir lignes
        private void wpItem_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Down || e.Key == Key.Return)
                {
                    wpItem = sender as WrapPanel;
                    _numOrdre = itmDetBonCMD.Children.IndexOf(wpItem) + 1;
                    // On the last row there is no next row, so the key does nothing here.
                    if (_numOrdre != itmDetBonCMD.Children.Count)
                    {
                        wpItem = itmDetBonCMD.Children[_numOrdre] as WrapPanel;
                        tbNumOrdre = wpItem.Children[0] as TextBox;
                        tbNumOrdre.Focus();
                    }
                }
                if (e.Key == Key.Up)
                {
                    wpItem = sender as WrapPanel;
                    _numOrdre = itmDetBonCMD.Children.IndexOf(wpItem);
                    if (_numOrdre != 0)
                    {
                        wpItem = itmDetBonCMD.Children[_numOrdre - 1] as WrapPanel;
                        tbNumOrdre = wpItem.Children[0] as TextBox;
                        tbNumOrdre.Focus();
                    }
                }
                if (e.Key == Key.F5)
                {
                    wpItem = sender as WrapPanel;
                    tbQuantite = wpItem.Children[4] as TextBox;
                    tbQuantite.Text = "0";
                    wpItem.Height = 0;
                    this.btEnregistrer.Focus();
                }
            }
            catch (Exception ZX)
            {
                MessageBox.Show(ZX.Message, "Compta Mat ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //parcourir lignes
        private void wpItem2_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Down || e.Key == Key.Return)
                {
                    wpItem = sender as WrapPanel;
                    _numOrdre2 = itmDetJustif.Children.IndexOf(wpItem) + 1;
                    if (_numOrdre2 != itmDetJustif.Children.Count)
                    {
                        wpItem = itmDetJustif.Children[_numOrdre2] as WrapPanel;
                        tbNumOrdre = wpItem.Children[0] as TextBox;
                        tbNumOrdre.Focus();
                    }
                }
                if (e.Key == Key.Up)
                {
                    wpItem = sender as WrapPanel;
                    _numOrdre2 = itmDetJustif.Children.IndexOf(wpItem);
                    if (_numOrdre2 != 0)
                    {
                        wpItem = itmDetJustif.Children[_numOrdre2 - 1] as WrapPanel;
                        tbNumOrdre = wpItem.Children[0] as TextBox;
                        tbNumOrdre.Focus();
                    }
                }
                if (e.Key == Key.F5)
                {
                    wpItem = sender as WrapPanel;
                    tbSoumissio = wpItem.Children[1] as TextBox;
                    tbSoumissio.Text = tbSoumissio.Text + "|Suppr";
                    wpItem.Height = 0;
                    this.tbNumAO.Focus();
                }
            }
            catch (Exception ZX)
            {
                MessageBox.Show(ZX.Message, "Compta Mat ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //passer a la ligne suivante
        private void wpQtRemz_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Passing the key event as RoutedEventArgs works because KeyEventArgs derives from
                // it.
                tbMontant_GotFocus(sender, e);
            }
        }
        //ajout ligne evaluation des fournisseurs
        private void tbJustif_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Enter reuses tbEvalFinale_GotFocus with the score box as sender, which only needs
            // its parent row.
            if (e.Key == Key.Return)
            {
                tbEvalFinale_GotFocus(sender, e);
            }
        }
        //control des prix, quantite, remise
        private void tbPrixQuantRemizMat_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(codeModif))
                {
                    // The sender may be any of the three boxes; it is used only to reach its row,
                    // and the right boxes are then read by index.
                    tbQuantite = sender as TextBox;
                    wpItem = tbQuantite.Parent as WrapPanel;
                    tbPrixUnitaire = wpItem.Children[3] as TextBox;
                    tbPrixUnitaire.Text = string.IsNullOrEmpty(tbPrixUnitaire.Text) ? "0" : tbPrixUnitaire.Text;
                    tbQuantite = wpItem.Children[4] as TextBox;
                    tbQuantite.Text = string.IsNullOrEmpty(tbQuantite.Text) ? "1" : tbQuantite.Text;
                    tbRemise = wpItem.Children[5] as TextBox;
                    tbRemise.Text = string.IsNullOrEmpty(tbRemise.Text) ? "0" : tbRemise.Text;
                    tbMotant = wpItem.Children[6] as TextBox;
                    _PrixUnitaire = double.Parse(tbPrixUnitaire.Text.Replace(" ", ""));
                    _Quantite = double.Parse(tbQuantite.Text.Replace(" ", ""));
                    _RmzItm = double.Parse(tbRemise.Text.Replace(" ", "").Replace("%", ""));
                    if (_RmzItm >= 100)
                    {
                        _RmzItm = 100;
                        tbRemise.Background = Brushes.Red;
                        tbRemise.Foreground = Brushes.White;
                    }
                    else
                    {
                        tbRemise.Background = Brushes.Transparent;
                        tbRemise.Foreground = Brushes.Black;
                    }
                    _montItemHT = (_PrixUnitaire * _Quantite) * (100 - _RmzItm) / 100;
                        _montItemHT = _decimal > 0 ? _montItemHT : _getFonct.double_to_int(_montItemHT);
                    tbMotant.Text = _montItemHT.ToString(_getFonct.format(_montItemHT.ToString(), _decimal));

                    tbPrixUnitaire.Text = _PrixUnitaire.ToString(_getFonct.format(_PrixUnitaire.ToString(), _decimal));
                    tbQuantite.Text = _Quantite.ToString(_getFonct.format(_Quantite.ToString(), _decimal));
                    tbRemise.Text = _RmzItm.ToString(_getFonct.format(_RmzItm.ToString(), _decimal));
                }
            }
            catch (Exception ZX)
            {
                MessageBox.Show(ZX.Message, "Compta Mat ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //passe au suivant
        private void wpDate_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            dpDatePeremp = sender as DatePicker;
            wpItem = dpDatePeremp.Parent as WrapPanel;
            if (e.Key == Key.Return)
            {
                wpItem.Children[6].Focus();
            }
            if (e.Key == Key.Tab && dpDatePeremp.Name.Contains("remp"))
            {
                wpItem.Children[6].Focus();
            }
        }
        //passe au suivant
        private void tbMontant_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                tbMotant = sender as TextBox;
                wpItem = tbMotant.Parent as WrapPanel;
                _numOrdre = itmDetBonCMD.Children.IndexOf(wpItem) + 1;
                _isSupEnd = false;
                // Checks whether the only row after this one was hidden with F5.
                if (_numOrdre == itmDetBonCMD.Children.Count - 1)
                {
                    WrapPanel wp = itmDetBonCMD.Children[_numOrdre] as WrapPanel;
                    _isSupEnd = wp.Height == 0 ? true : false;
                }
                if (_numOrdre >= itmDetBonCMD.Children.Count || _isSupEnd)
                {
                    cbDesignation = wpItem.Children[1] as ComboBox;
                    if (!string.IsNullOrEmpty(cbDesignation.Text))
                    {
                        // With 3 rows and focus on row 3, the new row is numbered 4. With row 3
                        // hidden and focus on row 2, it is numbered 3, matching the hidden row's
                        // number.
                        _numOrdre = itmDetBonCMD.Children.Count;
                            _numOrdre += _isSupEnd ? 0 : 1;
                        string[] actMat = { _numOrdre.ToString(), "", "","","","","","","","","","","","" };
                        AjoutLigneOperation(_numOrdre, actMat);
                    }
                }
                else
                {
                    wpItem = itmDetBonCMD.Children[_numOrdre] as WrapPanel;
                    cbDesignation = wpItem.Children[1] as ComboBox;
                    cbDesignation.Focus();
                }
            }
            catch (Exception hgf)
            {
                MessageBox.Show(hgf.Message, "Compta Mat : Ajout ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //control des montants
        private void tbMontantMat_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(codeModif))
                {
                    _montTotalHT = 0;
                    foreach (object item in itmDetBonCMD.Children)
                    {
                        wpItem = item as WrapPanel;
                        tbMotant = wpItem.Children[6] as TextBox;
                        _montTotalHT += double.Parse(string.IsNullOrEmpty(tbMotant.Text) ? "0" : tbMotant.Text.Replace(" ", ""));
                    }
                        _montTotalHT = _decimal > 0 ? _montTotalHT : _getFonct.double_to_int(_montTotalHT);
                }
                lbTotalHT.Content = _montTotalHT.ToString(_getFonct.format(_montTotalHT.ToString(), _decimal));
                // The split depends on double.ToString using "," as decimal mark under the current
                // culture; otherwise the whole value is spelled as one number.
                if (_decimal > 0 && _montTotalHT.ToString().Contains(","))
                {
                    char[] Split_Montant = { ',' };
                    string[] _dtMontant = _montTotalHT.ToString().Replace(" ", "").Split(Split_Montant);
                    this.lbTotalHTLettre.Content = _getFonct.MontantLettre(_dtMontant[0]) + " virgule " + _getFonct.MontantLettre(_dtMontant[1]) + " " + _deviz;
                }
                else
                {
                    this.lbTotalHTLettre.Content = _getFonct.MontantLettre(_montTotalHT.ToString()) + " " + _deviz;
                }
            }
            catch (Exception sf)
            {
                MessageBox.Show(sf.Message, "Compta Mat ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //selectionne si focused
        private void tbReference_GotFocus(object sender, RoutedEventArgs e)
        {
            tbReference = sender as TextBox;
            if (tbReference.IsReadOnly)
            {
                wpItem = tbReference.Parent as WrapPanel;
                tbPrixUnitaire = wpItem.Children[3] as TextBox;
                tbPrixUnitaire.Focus();
            }
        }
        //controle la saisie manuelle
        private void tbReference_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                tbReference = sender as TextBox;
                if (!tbReference.IsReadOnly)
                {
                    wpItem = tbReference.Parent as WrapPanel;
                    if (!string.IsNullOrEmpty(tbReference.Text))
                    {
                        var dtMatiere = from _item in mesMatiere.AsEnumerable()
                                        where _item.Field<string>("RefMat").ToUpper() == tbReference.Text.ToUpper() || _item.Field<string>("CodeMat").ToUpper() == tbReference.Text.ToUpper()
                                        select _item;
                        if (dtMatiere.Count() > 0)
                        {
                            cbDesignation = wpItem.Children[1] as ComboBox;
                            cbDesignation.Text = dtMatiere.ElementAt(0)["DescripMat"].ToString();
                            tbReference = wpItem.Children[2] as TextBox;
                            tbReference.Text = dtMatiere.ElementAt(0)["RefMat"].ToString();

                            tbPrixUnitaire = wpItem.Children[3] as TextBox;
                            tbPrixUnitaire.Text = string.IsNullOrEmpty(tbPrixUnitaire.Text) ? dtMatiere.ElementAt(0)["ValAchatMarche"].ToString() : tbPrixUnitaire.Text;

                            tbRemise = wpItem.Children[5] as TextBox;
                            tbRemise.Text = string.IsNullOrEmpty(tbRemise.Text) ? "0" : !_getFonct.IsFloat(tbRemise.Text) ? "0" : tbRemise.Text; 

                            tbCodeMat = wpItem.Children[11] as TextBox;
                            tbCodeMat.Text = dtMatiere.ElementAt(0)["CodeMat"].ToString();
                            
                            tbTypeMat = wpItem.Children[12] as TextBox;
                            tbTypeMat.Text = dtMatiere.ElementAt(0)["NatureMat"].ToString();

                            tbNomDepot = wpItem.Children[13] as TextBox;
                            tbNomDepot.Text = dtMatiere.ElementAt(0)["DepotMat"].ToString();

                            tbNumLot = wpItem.Children[7] as TextBox;
                            tbNumLot.Text = "";

                            dpDateFabriq = wpItem.Children[8] as DatePicker;
                            dpDateFabriq.Text = "";

                            dpDatePeremp = wpItem.Children[9] as DatePicker;
                            dpDatePeremp.Text = "";

                            tbQuantite = wpItem.Children[4] as TextBox;
                            if (string.IsNullOrEmpty(tbQuantite.Text))
                            {
                                tbQuantite.Text = "1";

                                tbRemise = wpItem.Children[5] as TextBox;
                                tbRemise.Text = "0";

                                tbMotant = wpItem.Children[6] as TextBox;
                                _PrixUnitaire = double.Parse(tbPrixUnitaire.Text.Replace(" ", ""));
                                _Quantite = double.Parse(tbQuantite.Text.Replace(" ", ""));
                                _RmzItm = double.Parse(tbRemise.Text.Replace(" ", "").Replace("%", ""));
                                _montItemHT = (_PrixUnitaire * _Quantite) * (100 - _RmzItm) / 100;
                                    _montItemHT = _decimal > 0 ? _montItemHT : _getFonct.double_to_int(_montItemHT);
                                tbMotant.Text = _montItemHT.ToString(_getFonct.format(_montItemHT.ToString(), _decimal));

                                tbPrixUnitaire.Text = _PrixUnitaire.ToString(_getFonct.format(_PrixUnitaire.ToString(), _decimal));
                                tbQuantite.Text = _Quantite.ToString(_getFonct.format(_Quantite.ToString(), _decimal));
                                tbRemise.Text = _RmzItm.ToString(_getFonct.format(_RmzItm.ToString(), _decimal));
                            }                           
                        }
                    }
                }
            }
            catch (Exception gf)
            {
                MessageBox.Show("Erreur 2 : "+gf.Message, "Compta Mat ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void tbNumLot_GotFocus(object sender, RoutedEventArgs e)
        {

        }
        //controle passer à la ligne suivante
        private void tbEvalFinale_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                tbEvalFinale = sender as TextBox;
                wpItem = tbEvalFinale.Parent as WrapPanel;
                _numOrdre2 = itmDetJustif.Children.IndexOf(wpItem) + 1;
                _isSupEnd = false;
                if (_numOrdre2 == itmDetJustif.Children.Count - 1)
                {
                    WrapPanel wp = itmDetJustif.Children[_numOrdre2] as WrapPanel;
                    _isSupEnd = wp.Height == 0 ? true : false;
                }
                if (_numOrdre2 >= itmDetJustif.Children.Count || _isSupEnd)
                {
                    tbSoumissio = wpItem.Children[1] as TextBox;
                    if (!string.IsNullOrEmpty(tbSoumissio.Text))
                    {
                        _numOrdre2 = itmDetJustif.Children.Count;
                        _numOrdre2 += _isSupEnd ? 0 : 1;
                        string[] actMat = { _numOrdre2.ToString(), "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
                        AjoutLigneEvalFournis(_numOrdre2, actMat);
                    }
                }
                else
                {
                    wpItem = itmDetJustif.Children[_numOrdre2] as WrapPanel;
                    tbSoumissio = wpItem.Children[1] as TextBox;
                    tbSoumissio.Focus();
                }
            }
            catch (Exception hgf)
            {
                MessageBox.Show(hgf.Message, "Compta Mat : Ajout ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        
        //permet un bon de commande via BonCMD
        private void btAjout_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.myNav.MoveCurrentToLast();
                _drNum = "";
                this.myNav.MoveCurrentToNext();
                // Automatic numbering runs only when the setting is "true" (any case) or "1";
                // otherwise the number is typed and gets focus.
                if (varsGlobe._isNumAuto.ToLower() == "true" || varsGlobe._isNumAuto == "1")
                {
                    _drNum = _getFonct.NewNumAuto(mesNumCMD, "NumBonCMD", varsGlobe._InitNumBCMD);
                }
                brJustif.Visibility = Visibility.Hidden;
                itmDetJustif.Children.Clear();
                itmDetBonCMD.Children.Clear();
                string[] actMat = { "1", "", "","","","","","","","","","","","" };
                AjoutLigneOperation(1, actMat);
                dgListe.IsEnabled = false;
                tbNumBonCMD.Text = _drNum;
                codeModif = "I";
                cbNumBesoin.Text = "";
                dpDateBonCMD.Text = DateTime.Today.ToString();
                tbCondiPaieBonCMD.Text = "";
                tbRefCotation.Text = "";
                lbTotalHT.Content = "0";
                // Placeholder texts cleared and restored by the observation GotFocus and LostFocus
                // handlers; if the box is never edited, the placeholder is what ManipBonCMD saves.
                tbObsOrdonnateur.Text = "Observations ordonnateur";
                tbObsRespAchat.Text = "Observations responsable achat";
                cbCodeFournis.SelectedIndex = -1;
                tbNomFournis.Text = "";
                btEnregistrer.IsEnabled = true;
                btAnnuler.IsEnabled = true;
                if (string.IsNullOrEmpty(_drNum))
                {
                    tbNumBonCMD.Focus();
                }
                else
                {
                    cbNumBesoin.Focus();
                }
            }
            catch (Exception oy)
            {
                MessageBox.Show(oy.Message, "Compta Mat : Nouveau BonCMD ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //effacer le texte d'invite des observations
        private void tbObservationBonCMD_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tbObservationBonCMD = sender as TextBox;

            if (tbObservationBonCMD.Name.Contains("rdo"))
            {
                tbObservationBonCMD.Text = tbObservationBonCMD.Text.Equals("Observations ordonnateur") ? "" : tbObservationBonCMD.Text;
            }
            if (tbObservationBonCMD.Name.Contains("cha"))
            {
                tbObservationBonCMD.Text = tbObservationBonCMD.Text.Equals("Observations responsable achat") ? "" : tbObservationBonCMD.Text;
            }
        }
        //remettre le texte d'invite des observations
        private void tbObservationBonCMD_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tbObservationBonCMD = sender as TextBox;

            if (tbObservationBonCMD.Name.Contains("rdo"))
            {
                tbObservationBonCMD.Text = string.IsNullOrEmpty(tbObservationBonCMD.Text) ? "Observations ordonnateur" : tbObservationBonCMD.Text;
            }
            if (tbObservationBonCMD.Name.Contains("cha"))
            {
                tbObservationBonCMD.Text = string.IsNullOrEmpty(tbObservationBonCMD.Text) ? "Observations responsable achat" : tbObservationBonCMD.Text;
            }
        }
        //permet la modification dans BonCMD
        private void btModif_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                dgIndexBis = dgIndex;
                this.myNav.MoveCurrentToPrevious();
                this.myNav.MoveCurrentToPosition(dgIndexBis);
                codeModif = "U";
                btEnregistrer.IsEnabled = true;
            }
            catch (Exception hk)
            {
                MessageBox.Show(hk.Message, "Compta Mat : Modifiacation ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //fenetre besoin
        private void btBesoin_Click(object sender, RoutedEventArgs e)
        {
            Besoin besoin = new Besoin();
            besoin.Show();
        }
        //fenetre matiere
        private void btMatiere_Click(object sender, RoutedEventArgs e)
        {
            Matiere matiere = new Matiere();
            matiere.Show();
        }
        //fenetre fournisseur
        private void btFournisseur_Click(object sender, RoutedEventArgs e)
        {
            Fournisseur fournisseur = new Fournisseur();
            fournisseur.Show();
        }
        //fermer la justification de la cotation
        private void btQJustif_Click(object sender, RoutedEventArgs e)
        {
            brJustif.Visibility = Visibility.Hidden;
        }
        //permet la justification de la cotation
        private void btJustifCotation_Click(object sender, RoutedEventArgs e)
        {
            var dtFourn = from _li in mesCotation.AsEnumerable()
                                     where _li.Field<string>("NumBonCMD") == tbNumBonCMD.Text
                                     select _li;
            int _numOrdreLoad = 1;
            itmDetJustif.Children.Clear();
            foreach (DataRow dr in dtFourn.AsEnumerable())
            {
                _Soumissio = dr["Soumissio"].ToString();
                _CoutVal = dr["CoutVal"].ToString();
                _CoutNot = dr["CoutNot"].ToString();
                _FonctVal = dr["FonctVal"].ToString();
                _FonctNot = dr["FonctNot"].ToString();
                _CapaciteVal = dr["CapaciteVal"].ToString();
                _CapaciteNot = dr["CapaciteNot"].ToString();
                _DelaiVal = dr["DelaiVal"].ToString();
                _DelaiNot = dr["DelaiNot"].ToString();
                _GarantieVal = dr["GarantieVal"].ToString();
                _GarantieNot = dr["GarantieNot"].ToString();
                _SAVVal = dr["SAVVal"].ToString();
                _SAVNot = dr["SAVNot"].ToString();
                _SolvNot = dr["SolvNot"].ToString();
                _FiscNot = dr["FiscNot"].ToString();
                _EvalFinale = dr["EvalFinale"].ToString();
                _DocLien = dr["DocLien"].ToString();
                _NumControle2 = dr["NumControle"].ToString();

                string[] actMat = { _numOrdreLoad.ToString(), _Soumissio, _CoutVal, _CoutNot, _FonctVal, _FonctNot, 
                                     _CapaciteVal, _CapaciteNot, _DelaiVal, _DelaiNot, _GarantieVal, _GarantieNot, _SAVVal, _SAVNot, _SolvNot, 
                                     _FiscNot, _EvalFinale, _DocLien, _NumControle2};
                AjoutLigneEvalFournis(_numOrdreLoad, actMat);
                _numOrdreLoad += 1;
            }
            brJustif.DataContext = dtFourn.AsDataView();
            brJustif.Visibility = Visibility.Visible;
        }
        //ajout nouvelle justification
        private void btAjoutEvalFournis_Click(object sender, RoutedEventArgs e)
        {
            itmDetJustif.Children.Clear();
            string[] actMat = { "1", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "","" };
            AjoutLigneEvalFournis(1, actMat);
        }
        //Procès Verbal de dépouillement
        private void btPVDepouy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (tbPVDepouy.Text != "")
                {
                    string msg = "Voulez vous changer le Procès verbal de dépouillement ?";
                    MessageBoxResult res = MessageBox.Show(msg, "Compta Mat : PV dépouillement", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (res == MessageBoxResult.Yes)
                    {
                        Microsoft.Win32.OpenFileDialog OpenFileDialog1 = new Microsoft.Win32.OpenFileDialog();
                        OpenFileDialog1.Filter = "Image Files(*.doc;*.docx; *.pdf; *.xps; *.jpg; *.png; *.jpeg; *.gif; *.bmp; *.odt)" +
                                        "|*.doc;*.docx; *.pdf; *.xps; *.jpg; *.png; *.jpeg; *.gif; *.bmp; *.odt";
                        // ShowDialog returns bool?; the cast treats the dialog result as true or
                        // false.
                        if ((bool)OpenFileDialog1.ShowDialog())
                        {
                            if (!System.IO.Directory.Exists(_dossierFichier2))
                            {
                                System.IO.Directory.CreateDirectory(_dossierFichier2);
                                // The folder is created on first use and marked hidden.
                                System.IO.File.SetAttributes(_dossierFichier2, System.IO.FileAttributes.Hidden);
                            }
                            string sourceFile = OpenFileDialog1.FileName;
                            // The GUID prefix gives each copy its own name, so two files picked
                            // under the same name do not replace each other.
                            string destFile = System.IO.Path.Combine(_dossierFichier2, Guid.NewGuid().ToString("N") + "_" + OpenFileDialog1.SafeFileName);
                            System.IO.File.Copy(sourceFile, destFile, true);
                            tbPVDepouy.Text = destFile;
                        }
                    }
                    else
                    {
                        // Opens the file through Process.Start; WaitForExit keeps this window
                        // unresponsive until the started program exits.
                        System.Diagnostics.Process Process1 = new System.Diagnostics.Process();
                        Process1.StartInfo.FileName = tbPVDepouy.Text;
                        Process1.Start();
                        Process1.WaitForExit();
                    }
                }
                else
                {
                    Microsoft.Win32.OpenFileDialog OpenFileDialog1 = new Microsoft.Win32.OpenFileDialog();
                    OpenFileDialog1.Filter = "Image Files(*.doc;*.docx; *.pdf; *.xps; *.jpg; *.png; *.jpeg; *.gif; *.bmp; *.odt)" +
                                    "|*.doc;*.docx; *.pdf; *.xps; *.jpg; *.png; *.jpeg; *.gif; *.bmp; *.odt";

                    if ((bool)OpenFileDialog1.ShowDialog())
                    {
                        if (!System.IO.Directory.Exists(_dossierFichier2))
                        {
                            System.IO.Directory.CreateDirectory(_dossierFichier2);
                            System.IO.File.SetAttributes(_dossierFichier2, System.IO.FileAttributes.Hidden);
                        }
                        string sourceFile = OpenFileDialog1.FileName;
                        string destFile = System.IO.Path.Combine(_dossierFichier2, Guid.NewGuid().ToString("N") + "_" + OpenFileDialog1.SafeFileName);
                        System.IO.File.Copy(sourceFile, destFile, true);
                        tbPVDepouy.Text = destFile;
                    }
                }
            }
            catch (Exception tyu)
            {
                MessageBox.Show("Erreur survenue lors du chargement PV dépouillement\n" + tyu.Message, "Compta Mat : PV dépouillement", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //ouvrir document sur le lien
        private void btDocLien_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button btDocLien = sender as Button;
                StackPanel spDocLien = btDocLien.Parent as StackPanel;
                Border brDocLien = spDocLien.Parent as Border;
                // The button sits in a StackPanel inside a Border inside the row, so three Parent
                // steps reach the row.
                wpItem = brDocLien.Parent as WrapPanel;
                tbDocLien = wpItem.Children[17] as TextBox;
                if (tbDocLien.Text != "")
                {
                    string msg = "Voulez vous recharger l'offre du soumissionnaire?";
                    MessageBoxResult res = MessageBox.Show(msg, "Compta Mat : Offre", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (res == MessageBoxResult.Yes)
                    {
                        Microsoft.Win32.OpenFileDialog OpenFileDialog1 = new Microsoft.Win32.OpenFileDialog();
                        OpenFileDialog1.Filter = "Image Files(*.doc;*.docx; *.pdf; *.xps; *.jpg; *.png; *.jpeg; *.gif; *.bmp; *.odt)" +
                                        "|*.doc;*.docx; *.pdf; *.xps; *.jpg; *.png; *.jpeg; *.gif; *.bmp; *.odt";
                        if ((bool)OpenFileDialog1.ShowDialog())
                        {
                            if (!System.IO.Directory.Exists(_dossierFichier2))
                            {
                                System.IO.Directory.CreateDirectory(_dossierFichier2);
                                System.IO.File.SetAttributes(_dossierFichier2, System.IO.FileAttributes.Hidden);
                            }
                            string sourceFile = OpenFileDialog1.FileName;
                            string destFile = System.IO.Path.Combine(_dossierFichier2, Guid.NewGuid().ToString("N") + "_" + OpenFileDialog1.SafeFileName);
                            System.IO.File.Copy(sourceFile, destFile, true);
                            tbDocLien.Text = destFile;
                        }
                    }
                    else
                    {
                        System.Diagnostics.Process Process1 = new System.Diagnostics.Process();
                        Process1.StartInfo.FileName = tbDocLien.Text;
                        Process1.Start();
                        Process1.WaitForExit();
                    }
                }
                else
                {
                    Microsoft.Win32.OpenFileDialog OpenFileDialog1 = new Microsoft.Win32.OpenFileDialog();
                    OpenFileDialog1.Filter = "Image Files(*.doc;*.docx; *.pdf; *.xps; *.jpg; *.png; *.jpeg; *.gif; *.bmp; *.odt)" +
                                    "|*.doc;*.docx; *.pdf; *.xps; *.jpg; *.png; *.jpeg; *.gif; *.bmp; *.odt";

                    if ((bool)OpenFileDialog1.ShowDialog())
                    {
                        if (!System.IO.Directory.Exists(_dossierFichier2))
                        {
                            System.IO.Directory.CreateDirectory(_dossierFichier2);
                            System.IO.File.SetAttributes(_dossierFichier2, System.IO.FileAttributes.Hidden);
                        }
                        string sourceFile = OpenFileDialog1.FileName;
                        string destFile = System.IO.Path.Combine(_dossierFichier2, Guid.NewGuid().ToString("N") + "_" + OpenFileDialog1.SafeFileName);
                        System.IO.File.Copy(sourceFile, destFile, true);
                        tbDocLien.Text = destFile;
                    }
                }
            }
            catch (Exception tyu)
            {
                MessageBox.Show("Erreur survenue lors du chargement de l'offre du soumissionnaire\n" + tyu.Message, "Compta Mat : Offre", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //charger les lignes du bon de commande affiche
        private void tbNumBonCMD_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                LoadLigneBonCMD(tbNumBonCMD.Text);
            }
            catch (Exception)
            { }
        }
        //permet la suppression dans BonCMD
        private void btSuppr_Click(object sender, RoutedEventArgs e)
        {
            string msg = "Voulez vous supprimer l'enregistrement encours ?";
            MessageBoxResult rslt = MessageBox.Show(msg, "Compta Mat : Suppression", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (rslt == MessageBoxResult.Yes)
            {
                ManipBonCMD("D");
                codeModif = "";
                string msgg = msgManip.StartsWith("Cela")? "Impossible de supprimer car il est lié dans le journal des entrées " : msgManip;
                MessageBox.Show(msgg, "Compta Mat : Suppression", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        //Fonction enregistrer
        private void btEnregistrer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (codeModif != "")
                {
                    //rendre modifcation projet valide
                    if (codeModif == "U")
                    {
                        string msg = "Voulez vous porter les modifications ?";
                        MessageBoxResult res = MessageBox.Show(msg, "Compta Mat : Modification", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (res == MessageBoxResult.Yes)
                        {
                            ManipBonCMD("U");
                            if (!_manipOk)
                            {
                                MessageBox.Show(msgManip, "Compta Mat : Modification", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }
                            btEnregistrer.IsEnabled = false;
                            dgListe.IsEnabled = true;
                            codeModif = "";
                            // ChargerBonCMD has already reloaded today's orders, so dgIndexBis is
                            // a position in that reloaded list.
                            this.myNav.MoveCurrentToPosition(dgIndexBis);
                            MessageBox.Show(msgManip, "Compta Mat : Modification", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                    //rendre Ajout projet valide
                    if (codeModif=="I")
                    {
                        string msg = "Voulez vous enregistrer ces données ?";
                        MessageBoxResult res = MessageBox.Show(msg, "Compta Mat : Ajout", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (res == MessageBoxResult.Yes)
                        {
                            // A number, need, quotation reference, supplier, date and at least one
                            // row are required. btAjout_Click always adds a starter row, so the
                            // row test passes; empty rows are left out later by ManipBonCMD's
                            // material-code check.
                            if (!string.IsNullOrEmpty(tbNumBonCMD.Text) && !string.IsNullOrEmpty(cbNumBesoin.Text)
                            && !string.IsNullOrEmpty(tbRefCotation.Text) && !string.IsNullOrEmpty(cbNomFournis.Text)
                            && !string.IsNullOrEmpty(dpDateBonCMD.Text) && itmDetBonCMD.Children.Count > 0)
                            {
                                ManipBonCMD("I");
                                if (!_manipOk)
                                {
                                    MessageBox.Show(msgManip, "Compta Mat : Ajout", MessageBoxButton.OK, MessageBoxImage.Error);
                                    return;
                                }
                                // The list is sorted by number, so the new order is selected as
                                // the last row.
                                myNav.MoveCurrentToLast();
                                dgIndex = dgListe.Items.Count - 1;
                                dgListe.SelectedIndex = dgIndex;
                                MessageBox.Show(msgManip, "Compta Mat : Ajout", MessageBoxButton.OK, MessageBoxImage.Information);
                                btEnregistrer.IsEnabled = false;
                                dgListe.IsEnabled = true;
                                codeModif = "";
                            }
                            else
                            {
                                MessageBox.Show("Un numéro de bon de commande, une date, une réferences de cotation, un fournisseur et au moins un article sont obligatoires", 
                                    "Compta Mat : Ajout", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }
                    }
                }
            }
            catch (Exception lm)
            {
                MessageBox.Show(lm.Message, "Compta Mat : Enregistrement données", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Moving before the first item leaves no current item and a blank number, so the view
        /// snaps back to the first order.
        /// </summary>
        private void btPrecedent_Click(object sender, RoutedEventArgs e)
        {
            myNav.MoveCurrentToPrevious();
            if (tbNumBonCMD.Text == "") { myNav.MoveCurrentToFirst(); }
        }
        private void btSuivant_Click(object sender, RoutedEventArgs e)
        {
            // Moving past the last item is undone the same way, by snapping to the last order.
            myNav.MoveCurrentToNext();
            if (tbNumBonCMD.Text == "") { myNav.MoveCurrentToLast(); }
        }
        #endregion

        /// <summary>
        /// Keeps the view's current item in step with the grid. Any selection change disables Save,
        /// even in modify mode.
        /// </summary>
        private void dgListe_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                btEnregistrer.IsEnabled = false;
                dgIndex = dgListe.SelectedIndex;
                this.myNav.MoveCurrentToPosition(dgIndex);
            }
            catch (Exception) { }
        }
        //charger les num besoins
        private void cbNumBesoin_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The need list is loaded lazily on first focus.
                if (cbNumBesoin.Items.Count <= 0)
                {
                    cbNumBesoin.ItemsSource = mesBesoin.AsDataView();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Copies the chosen supplier index to the code combo, which shares the same source. It
        /// then rebinds the reference panel and payment-condition box to that supplier's row, so
        /// they show its details instead of the order's.
        /// </summary>
        private void cbNomFournis_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(codeModif))
                {
                    cbCodeFournis.SelectedIndex = cbNomFournis.SelectedIndex;
                    if (!string.IsNullOrEmpty(cbCodeFournis.Text))
                    {
                        var dtFourn = from _ltr in mesFournis.AsEnumerable()
                                      where _ltr.Field<string>("CodeFournis") == cbCodeFournis.Text
                                      select _ltr;
                        brReference.DataContext = dtFourn.AsDataView();
                        tbCondiPaieBonCMD.DataContext = dtFourn.AsDataView();
                    }
                }
            }
            catch (Exception el)
            {
                MessageBox.Show("Erreur : "+el.Message);
            }
        }

        /// <summary>
        /// Shows the signature image whose path is in the box; a path that cannot be loaded leaves
        /// the previous image in place.
        /// </summary>
        private void tbCachet1_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                imgCachet1.Source = new BitmapImage(new Uri(tbCachet1.Text, UriKind.RelativeOrAbsolute));
            }
            catch (Exception)
            { }
        }

        private void tbCachet2_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                imgCachet2.Source = new BitmapImage(new Uri(tbCachet2.Text, UriKind.RelativeOrAbsolute));
            }
            catch (Exception)
            { }
        }
        //charger une signature
        private void btCachet_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string msg = "Voulez vous charger une signature  ?";
                MessageBoxResult rslt = MessageBox.Show(msg, "Compta Mat : signature", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (rslt == MessageBoxResult.Yes)
                {
                    Microsoft.Win32.OpenFileDialog OpenFileDialog1 = new Microsoft.Win32.OpenFileDialog();
                    OpenFileDialog1.Filter = "Image Files(*.png;*.jpg; *.jpeg; *.gif; *.bmp)" +
                                    "|*.png;*.jpg; *.jpeg; *.gif; *.bmp";

                    if ((bool)OpenFileDialog1.ShowDialog())
                    {
                        Button btCachet = sender as Button;
                        if (!Directory.Exists(_dossierFichier))
                        {
                            Directory.CreateDirectory(_dossierFichier);
                            File.SetAttributes(_dossierFichier, FileAttributes.Hidden);
                        }
                        string sourceFile = OpenFileDialog1.FileName;
                        string destFile = System.IO.Path.Combine(_dossierFichier, Guid.NewGuid().ToString("N") + "_" + OpenFileDialog1.SafeFileName);
                        try
                        {
                            File.Copy(sourceFile, destFile, true);
                        }
                        catch (Exception)
                        { }
                        if (btCachet.Name.Contains("1"))
                        {
                            tbCachet1.Text = destFile;
                        }
                        else
                        {
                            tbCachet2.Text = destFile;
                        }
                    }
                }
            }
            catch (Exception jd)
            {
                MessageBox.Show("Erreur survenue lors du chargement de la signature\n" + jd.Message, "Compta Mat : Chargement", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //annuler la saisie en cours
        private void btAnnuler_Click(object sender, RoutedEventArgs e)
        {
            this.ChargerBonCMD();
            this.dgListe.IsEnabled = true;
            this.btAnnuler.IsEnabled = false;
            myNav.MoveCurrentToPrevious();
            myNav.MoveCurrentToNext();
        }
        //charger dans la ComboBox
        private void cbNomFournis_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cbNomFournis.Items.Count <= 0 && !string.IsNullOrEmpty(codeModif))
                {
                    cbNomFournis.ItemsSource = mesFournis.AsDataView();
                    cbCodeFournis.ItemsSource = cbNomFournis.ItemsSource;
                }
            }
            catch (Exception sxt)
            {
                MessageBox.Show(sxt.Message);
            }
        }
        //rafficher l'enregistrement apres modification
        private void dgListe_GotFocus(object sender, RoutedEventArgs e)
        {
            if(!string.IsNullOrEmpty(codeModif))
            {
                this.ChargerBonCMD();
            }
        }
        //charger les modes de paiement
        private void cbModeReglBonCMD_GotFocus(object sender, RoutedEventArgs e)
        {
            if (cbModeReglBonCMD.Items.Count <= 0)
            {
                cbModeReglBonCMD.Items.Clear();
                cbModeReglBonCMD.Items.Add("Cash");
                cbModeReglBonCMD.Items.Add("Cheque");
                cbModeReglBonCMD.Items.Add("Virement");
                cbModeReglBonCMD.Items.Add("Visa");
                cbModeReglBonCMD.Items.Add("MasterCard");
                cbModeReglBonCMD.Items.Add("Mobile");
                cbModeReglBonCMD.Items.Add("Autres");
            }
        }

        /// <summary>
        /// The tender budget must be numeric: a valid value is reformatted, anything else becomes
        /// "0" with a warning.
        /// </summary>
        private void tbBudgetAO_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_getFonct.IsFloat(tbBudgetAO.Text))
                {
                    double a = double.Parse(tbBudgetAO.Text);
                    tbBudgetAO.Text = a.ToString(_getFonct.format(a.ToString(), _decimal));
                }
                else
                {
                    tbBudgetAO.Text = "0";
                    MessageBox.Show("Le budget doit être numérique", "Compta Mat : Justif", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception drt) { MessageBox.Show(drt.Message); }
        }

        /// <summary>
        /// Filter labels are added on first focus. "Tous" means no filter, and the other labels
        /// must match ChargerCMD's mapping exactly to reach their column.
        /// </summary>
        private void cbVariableFiltre_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cbVariableFiltre.Items.Count <= 0)
                {
                    cbVariableFiltre.Items.Add("Tous");                    
                    cbVariableFiltre.Items.Add("Numéro");
                    cbVariableFiltre.Items.Add("Ref Besoin");
                    cbVariableFiltre.Items.Add("Date Bon CMD");
                    cbVariableFiltre.Items.Add("Fournisseur");
                    cbVariableFiltre.Items.Add("Date arrivage");
                    cbVariableFiltre.Items.Add("Conditions");
                    cbVariableFiltre.Items.Add("Ref cotation");
                    cbVariableFiltre.Items.Add("Valeur");
                    cbVariableFiltre.Items.Add("Mois");
                    cbVariableFiltre.Items.Add("Trimestre");
                    cbVariableFiltre.Items.Add("Semestre");
                    cbVariableFiltre.Items.Add("Exercice");
                    cbVariableFiltre.Items.Add("Creé Par");
                    cbVariableFiltre.Items.Add("Modifié Par");
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// "Tous" reloads the full list; any other label builds a filtered clause.
        /// </summary>
        private void btFiltrer_Click(object sender, RoutedEventArgs e)
        {
            if (cbVariableFiltre.Text != "Tous")
            {
                ChargerCMD(true);
            }
            else
            {
                _isTous = true;
                ChargerCMD(false);
            }
        }

        private void tbValeurFiltre_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                btFiltrer_Click(sender, e);
            }
        }

        /// <summary>
        /// Quick search: filters on the order number with a contains-match.
        /// </summary>
        private void btRecherche_Click(object sender, RoutedEventArgs e)
        {
            cbVariableFiltre.Text = "Numéro";
            tbValeurFiltre.Text = tbRecherche.Text;
            btFiltrer_Click(sender, e);
        }

        private void tbRecherche_GotFocus(object sender, RoutedEventArgs e)
        {

            // Clears the placeholder so the user types into an empty box.
            if (tbRecherche.Text.Equals("Votre recherche ici !!!"))
            {
                tbRecherche.Text = "";
            }
        }

        private void tbRecherche_LostFocus(object sender, RoutedEventArgs e)
        {
            // Restores the placeholder when the box is left empty.
            if (string.IsNullOrEmpty(tbRecherche.Text))
            {
                tbRecherche.Text = "Votre recherche ici !!!";
            }
        }

        private void tbRecherche_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                btRecherche_Click(sender, e);
            }
        }

        /// <summary>
        /// Full listing without any filter.
        /// </summary>
        private void btListing_Click(object sender, RoutedEventArgs e)
        {
            _isTous = true;
            ChargerCMD(false);
        }

        /// <summary>
        /// Prints the displayed order as many times as tbNbrFact says, or once if it is not
        /// numeric. Supplier details come from the row matching the selected code; with no match,
        /// ElementAt(0) throws and the error is shown. With automatic printing enabled, pages go
        /// straight to the default printer. Otherwise the user confirms and picks a printer first.
        /// The document is built once and printed repeatedly.
        /// </summary>
        private void btImprimer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PrintDialog pdMAP = new PrintDialog();
                int _nbrFact = _getFonct.IsNumeric(tbNbrFact.Text) ? int.Parse(tbNbrFact.Text) : 1;
                    
                string _numBonCMD = tbNumBonCMD.Text;
                // Values are passed in this order to documentImpressionBB together with the line
                // rows and stamp panel.
                string[] tbInfos = { lbTotalHT.Content.ToString(), lbTotalHTLettre.Content.ToString(), tbObsOrdonnateur.Text, tbObsRespAchat.Text, "", "" };

                var dtFourn = from _cl in mesFournis.AsEnumerable()
                              where _cl.Field<string>("CodeFournis") == cbCodeFournis.Text
                              select _cl;
                string[] tbInfos2 = { _numBonCMD, dpDateBonCMD.Text, "", tbCondiPaieBonCMD.Text, tbRefCotation.Text, cbNumBesoin.Text, "", "",
                                        "0", cbNomFournis.Text, cbCodeFournis.Text,
                                        dtFourn.ElementAt(0)["BPFournis"].ToString(), dtFourn.ElementAt(0)["VilleFournis"].ToString(), 
                                        dtFourn.ElementAt(0)["PaysFournis"].ToString(), dtFourn.ElementAt(0)["AdresseLocalFournis"].ToString(),                                                 
                                        dtFourn.ElementAt(0)["Tel1Fournis"].ToString(), dtFourn.ElementAt(0)["Tel2Fournis"].ToString(), 
                                        dtFourn.ElementAt(0)["FaxFournis"].ToString(), dtFourn.ElementAt(0)["GSMFournis"].ToString(), 
                                        dtFourn.ElementAt(0)["EmailFournis"].ToString(), dtFourn.ElementAt(0)["ReseauFournis"].ToString(),
                                        dtFourn.ElementAt(0)["ContactRespFournis"].ToString()};
                // Automatic printing is on when the setting is "true" (any case) or "1".
                if (varsGlobe._isImpAuto.ToLower() == "true" || varsGlobe._isImpAuto == "1")
                {
                    FlowDocument doc = _export.documentImpressionBB(imgLogoS, "BON DE COMMANDE", tbInfos2, itmDetBonCMD, tbInfos, wpLesCachet);
                    doc.Name = "ImprimeOrdre";
                    IDocumentPaginatorSource idpSource = doc;
                    for (int i = 0; i < _nbrFact; i++)
                    {
                        pdMAP.PrintDocument(idpSource.DocumentPaginator, "IMPBCMD_" + _numBonCMD);
                    }
                }
                else
                {
                    string msg = "Voulez vous imprimer ?";
                    MessageBoxResult rslt = MessageBox.Show(msg, "Compta Mat : Impression", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (rslt == MessageBoxResult.Yes)
                    {
                        if ((bool)pdMAP.ShowDialog())
                        {
                            FlowDocument doc = _export.documentImpressionBB(imgLogoS, "BON DE COMMANDE", tbInfos2, itmDetBonCMD, tbInfos, wpLesCachet);
                            doc.Name = "ImprimeOrdre";
                            IDocumentPaginatorSource idpSource = doc;
                            for (int i = 0; i < _nbrFact; i++)
                            {
                                pdMAP.PrintDocument(idpSource.DocumentPaginator, "IMPBCMD_" + _numBonCMD);
                            }
                        }
                    }
                }
            }
            catch (Exception ty)
            {
                MessageBox.Show(ty.Message, "Compta Mat : Impression", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
