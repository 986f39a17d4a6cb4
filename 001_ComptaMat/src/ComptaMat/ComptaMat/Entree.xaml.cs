/*
 * Records incoming material receipts ("entrées") in a WPF window backed by an OLE DB database.
 * ChargerEntree fills DataTables held in fields: today's entry headers, all entry lines,
 * suppliers, materials, lots, reception reports and the entry numbers already flagged as encoded
 * in the movement journal. Headers appear in dgListe, and the header panels bind to the same
 * default collection view, so moving myNav changes the record shown. Each entry line is a
 * WrapPanel of fourteen controls built by AjoutLigneOperation, and ManipEntree reads them back by
 * child index when it saves. Add and edit buttons set codeModif to "I" or "U". btEnregistrer_Click
 * then calls ManipEntree, which writes lines, stock, lots, depots, journal rows and the header in
 * one transaction, then reloads through ChargerEntree.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.IO;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Documents;
using DatePicker = Microsoft.Windows.Controls.DatePicker;

namespace ComptaMat
{
    /// <summary>
    /// Logique d'interaction pour Entree.xaml
    /// </summary>
    public partial class Entree : Window
    {
        // tache sur les connexions
        OleDbConnection Conn = new OleDbConnection();
        /// <summary>
        /// Reused for every header and line query; each load replaces its SelectCommand before
        /// Fill, so after a call it holds whichever query ran last.
        /// </summary>
        OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
        /// <summary>
        /// Second adapter kept for the reference tables, which ChargerEntree refills only when no
        /// insert or edit is pending.
        /// </summary>
        OleDbDataAdapter MyAdapter2 = new OleDbDataAdapter();
        /// <summary>
        /// Opened by ManipEntree on Conn; every statement of one save is enlisted in it, so an
        /// exception anywhere rolls back all of them together.
        /// </summary>
        OleDbTransaction _transact;
        OleDbCommand cd_manip;
        /// <summary>
        /// Lines and the NumEntree/NumControle list live in dsEntree, while headers live in
        /// dsEntreeBis, so ChargerIN can clear and refill the header set alone without dropping the
        /// lines.
        /// </summary>
        DataSet dsEntree = new DataSet();
        DataSet dsEntreeBis = new DataSet();
        /// <summary>
        /// Holds the supplier, material, lot, reception report and journal-number tables that the
        /// line editors, the save logic and the edit/delete checks look up in memory.
        /// </summary>
        DataSet dsMatFrn = new DataSet();
        DataTable mesEntree = new DataTable();
        /// <summary>
        /// NumEntree/NumControle pairs from every header; only used to compute the next automatic
        /// entry number in btAjout_Click.
        /// </summary>
        DataTable mesNumEnt = new DataTable();
        DataTable mesLigneEntree = new DataTable();
        DataTable mesFournis = new DataTable();
        DataTable mesMatiere = new DataTable();
        DataTable mesLotMatiere = new DataTable();
        DataTable mesPV = new DataTable();
        /// <summary>
        /// Distinct journal NumMouv values already flagged as encoded; btModif_Click and
        /// btSuppr_Click refuse to act on an entry whose number is in here.
        /// </summary>
        DataTable mesCodeJrnl = new DataTable();

        //heritage
        string StrConn = ConnexionDATA._stringCon;
        /// <summary>
        /// dgIndex follows the grid selection and starts at -1; dgIndexBis keeps the position of
        /// the record being edited so btEnregistrer_Click can return to it after the reload.
        /// </summary>
        int dgIndex = -1, dgIndexBis;
        /// <summary>
        /// Folder that btCachet_Click copies signature images into, created and marked hidden on
        /// first use.
        /// </summary>
        string _dossierFichier = ConnexionDATA._dirPath + "\\dossierFichier\\SignFiles";
        /// <summary>
        /// codeModif is "" while browsing, "I" while adding and "U" while editing; many focus and
        /// text handlers do nothing unless it is non-empty. msgManip carries the success text or
        /// the exception message out of ManipEntree.
        /// </summary>
        string codeModif = "", msgManip = "", _drNum = "";
        /// <summary>
        /// Set true by ManipEntree only after the commit; callers test it to choose between the
        /// error and the success message.
        /// </summary>
        bool _manipOk = false;
        /// <summary>
        /// Display precision and currency label, replaced from the global settings by LieParam.
        /// </summary>
        int _decimal = 2;
        string _deviz = "F CFA";
        lesFonctions _getFonct = new lesFonctions();
        /// <summary>
        /// Default view over dgListe's source; since the header panels use that same source as
        /// DataContext, moving its current item is what swaps the record displayed.
        /// </summary>
        ICollectionView myNav;
        Import_Export _export = new Import_Export();
        //Manip vars
        //principales
        string _Designation = "", _Reference = "", _UnitPrice = "", _QTCmd = "0", _anc_QTCmd = "0", _Remise = "0", _Montant = "0";
        /// <summary>
        /// Per-line SQL fragments shared by the three branches of ManipEntree; each row of the
        /// loops overwrites them before use.
        /// </summary>
        string _NumLot = "", _DateFabriq = "", _DatePeremp = "", _NumControle = "", _CodeMat = "", _TypeMat = "", _NomDepot = "";
        string _DateMouv = "", _TypeMouv = "", _NumMouv = "", _NumPieceJustif = "";
        /// <summary>
        /// Entries have no beneficiary, so these start as an empty quoted SQL string; the
        /// entry-side journal columns are filled per line and the exit-side ones stay "0".
        /// </summary>
        string _CodeBenef = "''", _NomBenef = "''", _QTCmdEntreeMat = "0", _QTCmdSortieMat = "0", _TotalHTEntreeMat = "0", _TotalHTSortieMat = "0", _TotalTTCEntreeMat = "0", _TotalTTCSortieMat = "0";
        /// <summary>
        /// Movements written here carry isMouvEncode 0, so they do not join mesCodeJrnl, which only
        /// selects rows where isMouvEncode is true.
        /// </summary>
        string _isMouvEncode = "0", _MvjAjouterPar = "", _MvjModifierPar = "", _ObsLigneMouvMat = "";
        //Details
        double _montTotalHT, _montItemHT, _Quantite, _PrixUnitaire;
        int _numOrdre;
        /// <summary>
        /// One shared set of control references; each handler and loop reassigns them to the row it
        /// is working on, so after a call they point at the last row touched.
        /// </summary>
        WrapPanel wpItem;
        TextBox tbPrixUnitaire, tbQuantite, tbRemise, tbMotant, tbReference, tbNumOrdre, tbNumLot, tbNumControle, tbCodeMat, tbTypeMat, tbNomDepot;
        DatePicker dpDateFabriq, dpDatePeremp;
        ComboBox cbDesignation;
        /// <summary>
        /// True when the row after the current one is the last row and has been collapsed to Height
        /// 0 by F5.
        /// </summary>
        bool _isSupEnd = false;
        /// <summary>
        /// _Rmz is written as the header's RemiseGen; _ValCATotal sums TotalHT over the headers
        /// shown; _varQTCmd is new minus old quantity of a line during an update.
        /// </summary>
        double _Rmz, _ValCATotal, _varQTCmd;
        /// <summary>
        /// Pieces of the header filter built by ChargerIN; _where outlives each call so an
        /// unfiltered reload with _isTous false reuses the previous clause.
        /// </summary>
        string _andor = "", _where = "", _wher1 = "";
        bool filtre = false, _isTous = true;

        /// <summary>
        /// InitializeComponent must run first because ChargerEntree binds named controls; LieParam
        /// runs last so privilege settings override what the load enabled.
        /// </summary>
        public Entree()
        {
            InitializeComponent();
            ChargerEntree();
            LieParam();
        }

        /// <summary>
        /// Opens the connection, fills the working tables, rebinds the grid and the header panels,
        /// and totals TotalHT; any exception closes the connection and is shown as a message.
        /// </summary>
        private void ChargerEntree()
        {
            try
            {
                // The header query keeps only entries whose DateEntree equals the database's
                // current date, while lines, suppliers, materials, lots and reports are loaded in
                // full.
                string _requete = "select * from tb_Entree where DateEntree = Date() order by NumEntree", _requeteLigne = "select * from tb_LigneEntree order by NumControle", _requeteFournis = "select * from tb_Fournisseur order by NomFournis", _requeteMatiere = "select * from tb_Matiere order by DescripMat";
                string _requeteLotMat = "select * from tb_LotMatiere ", _requeteReceptionPV = "select * from tb_PVReception ";
                Conn.ConnectionString = StrConn;
                Conn.Open();
                // Both sets are cleared first, because Fill into an existing table adds rows
                // rather than replacing them.
                dsEntree.Clear();
                dsEntreeBis.Clear();
                MyAdapter.SelectCommand = new OleDbCommand(_requete, Conn);
                MyAdapter.Fill(dsEntreeBis, "tb_Entree");
                mesEntree = dsEntreeBis.Tables["tb_Entree"];
                MyAdapter.SelectCommand = new OleDbCommand(_requeteLigne, Conn);
                MyAdapter.Fill(dsEntree, "tb_LigneEntree");
                mesLigneEntree = dsEntree.Tables["tb_LigneEntree"];
                // Only numbers are needed here; this table feeds the automatic numbering in
                // btAjout_Click.
                MyAdapter.SelectCommand = new OleDbCommand("select NumEntree, NumControle from tb_Entree", Conn);
                MyAdapter.Fill(dsEntree, "tb_NumEnt");
                mesNumEnt = dsEntree.Tables["tb_NumEnt"];
                // When reached with an edit pending (dgListe_GotFocus), the reference tables keep
                // their in-memory rows; codeModif is reset further down either way, which ends the
                // edit.
                if (string.IsNullOrEmpty(codeModif))
                {
                    dsMatFrn.Clear();
                    MyAdapter2.SelectCommand = new OleDbCommand(_requeteFournis, Conn);
                    MyAdapter2.Fill(dsMatFrn, "tb_Fournis");
                    mesFournis = dsMatFrn.Tables["tb_Fournis"];
                    MyAdapter2.SelectCommand = new OleDbCommand(_requeteMatiere, Conn);
                    MyAdapter2.Fill(dsMatFrn, "tb_Matiere");
                    mesMatiere = dsMatFrn.Tables["tb_Matiere"];
                    MyAdapter2.SelectCommand = new OleDbCommand(_requeteLotMat, Conn);
                    MyAdapter2.Fill(dsMatFrn, "tb_LotMatiere");
                    mesLotMatiere = dsMatFrn.Tables["tb_LotMatiere"];
                    MyAdapter2.SelectCommand = new OleDbCommand(_requeteReceptionPV, Conn);
                    MyAdapter2.Fill(dsMatFrn, "tb_ReceptionPV");
                    mesPV = dsMatFrn.Tables["tb_ReceptionPV"];
                    // Entry numbers with at least one journal movement flagged encoded and a
                    // TypeMouv containing "ntree"; these entries become locked against edit and
                    // delete.
                    MyAdapter2.SelectCommand = new OleDbCommand("select distinct NumMouv from tb_JournalMouvement where isMouvEncode = true and TypeMouv like '%ntree%'", Conn);
                    MyAdapter2.Fill(dsMatFrn, "tb_CodeJrnl");
                    mesCodeJrnl = dsMatFrn.Tables["tb_CodeJrnl"];
                }
                Conn.Close();
                // Clearing codeModif puts the window back in browse mode, so the line handlers
                // stop recalculating.
                codeModif = "";
                // Supplier combos are emptied; cbNomFournis_GotFocus and tbNomFournis_LostFocus
                // refill them once an insert or edit starts. The code combo always gets the same
                // source so both stay index-aligned.
                cbNomFournis.ItemsSource = null;
                cbCodeFournis.ItemsSource = cbNomFournis.ItemsSource;
                dgListe.ItemsSource = mesEntree.AsDataView();
                // The body panel, the supplier reference panel and the payment-conditions box all
                // bind to the same view so they follow its current item.
                spCorps.DataContext = dgListe.ItemsSource;
                brReference.DataContext = dgListe.ItemsSource;
                tbCondiPaieFournis.DataContext = dgListe.ItemsSource;
                myNav = CollectionViewSource.GetDefaultView(dgListe.ItemsSource);
                // The filter boxes are preset to match the "today only" restriction of the header
                // query.
                cbVariableFiltre.Text = "Date entree";
                tbValeurFiltre.Text = DateTime.Today.ToShortDateString();
                _ValCATotal = 0;
                // Sums TotalHT with current-culture parsing; a header whose TotalHT is null
                // converts to an empty string, the parse throws and the catch below shows the
                // error, leaving the remaining UI updates undone.
                foreach (DataRowView item in dgListe.ItemsSource)
                {
                    _ValCATotal += double.Parse(item["TotalHT"].ToString());
                }
                lbNbrEnrg.Content = "Enregistrement : " + dgListe.Items.Count;
                tbQtValCATotal.Content = _ValCATotal.ToString();
                // Rows are ordered by NumEntree, so this shows the highest-numbered entry of the
                // day.
                myNav.MoveCurrentToLast();
            }
            catch (Exception ex)
            {
                Conn.Close();
                MessageBox.Show(ex.Message, "Compta Mat : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Checks that a string is a plain number before it is pasted unquoted into SQL, and
        /// returns the very same string, not a reformatted one. Invariant culture with only sign,
        /// decimal point and exponent allowed means "12.5" and "-3E2" pass, while "12,5", " 3" or
        /// "" throw; callers therefore strip spaces and turn commas into dots first.
        /// </summary>
        private static string NombreSql(string valeur)
        {
            double nombre;
            if (!double.TryParse(valeur, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out nombre) || double.IsNaN(nombre) || double.IsInfinity(nombre))
            {
                // In ManipEntree this exception reaches the catch that rolls back the transaction
                // and reports the message; in ChargerIN it is shown in a message box.
                throw new FormatException("Valeur numérique invalide : " + valeur);
            }
            return valeur;
        }
        /// <summary>
        /// Applies global settings and the user's rights to the window; the outer catch swallows
        /// any error, so a failing step leaves the later controls with their XAML defaults.
        /// </summary>
        private void LieParam()
        {
            try
            {
                lbDateJour.Content = DateTime.Today;
                // int.Parse throws on a non-numeric precision setting, which jumps straight to the
                // silent outer catch.
                _decimal = int.Parse(varsGlobe._PrecisionDeci);
                _deviz = varsGlobe._Devise;
                tbNbrFact.Text = varsGlobe._NbrFact;
                tbObsOrdonnateur.IsReadOnly = !lesPrivlege._isApprouv3Doc;
                btCachet1.IsEnabled = lesPrivlege._isApprouv3Doc;
                tbObsGestionnaire.IsReadOnly = !lesPrivlege._isApprouv2Doc;
                btCachet2.IsEnabled = lesPrivlege._isApprouv2Doc;
                btAjout.IsEnabled = lesPrivlege._isAccesAjout;
                btModif.IsEnabled = lesPrivlege._isAccesModif;
                // Delete and cancel follow the add right rather than having rights of their own.
                btSuppr.IsEnabled = btAjout.IsEnabled;
                btAnnuler.IsEnabled = btAjout.IsEnabled;
                btMatiere.IsEnabled = lesPrivlege._isAccesMatiere;
                btFournisseur.IsEnabled = lesPrivlege._isAccesFournisseur;
                btReception.IsEnabled = lesPrivlege._isAccesPV;
                try
                {
                    // An empty logo setting falls back to the bundled image; if loading the
                    // configured path throws, the bundled image is used and the user is told to
                    // set the new location.
                    varsGlobe._LogoStruc = string.IsNullOrEmpty(varsGlobe._LogoStruc) ? "Resources\\logoToReplaceM.png" : varsGlobe._LogoStruc;
                    imgLogoS.Source = new BitmapImage(new Uri(varsGlobe._LogoStruc, UriKind.RelativeOrAbsolute));
                }
                catch (Exception)
                {
                    imgLogoS.Source = new BitmapImage(new Uri("Resources\\logoToReplaceM.png", UriKind.RelativeOrAbsolute));
                    MessageBox.Show("Votre logo a été deplacé, indiquez le nouvel emplacement dans les paramètres.", "Compta Mat : Entree", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Saves the current entry inside one transaction. laManip "D" deletes, "I" inserts, and
        /// any other value updates. Each branch walks the line panels, writes line, stock, lot,
        /// depot and journal rows, and leaves the header statement in _requete, which the shared
        /// tail runs last before committing and reloading. On any exception the transaction is
        /// rolled back, _manipOk stays false and msgManip holds the error text.
        /// </summary>
        public void ManipEntree(string laManip)
        {
            _manipOk = false;
            try
            {
                Conn.ConnectionString = StrConn;
                Conn.Open();
                // Every OleDbCommand below is created with this transaction; Jet/ACE rejects a
                // command on a connection with an open transaction unless it is enlisted.
                _transact = Conn.BeginTransaction();

                //on defini les variables a manipuler
                string _requete = "";
                // Entree
                string _NumEntree = "'" + tbNumEntree.Text.Replace("'", "''") + "'", _Exercice = dpDateEntree.SelectedDate.Value.Year.ToString(), _Semestre = dpDateEntree.SelectedDate.Value.Month > 6 ? "S2" : "S1";
                // The period columns are prefixed with the year, e.g. month 8 yields Semestre
                // 'YYYY-S2', Trimestre 'YYYY-T3' and Periode 'YYYY-08'.
                _Semestre = "'" + _Exercice + "-" + _Semestre + "'";
                string _Trimestre = dpDateEntree.SelectedDate.Value.Month > 9 ? "T4" : dpDateEntree.SelectedDate.Value.Month > 6 ? "T3" : dpDateEntree.SelectedDate.Value.Month > 3 ? "T2" : "T1";
                _Trimestre = "'" + _Exercice + "-" + _Trimestre + "'";
                // Zero-pads the month: 3 becomes "03", 11 stays "11".
                string montEvol = dpDateEntree.SelectedDate.Value.Month > 9 ? dpDateEntree.SelectedDate.Value.Month.ToString() : "0" + dpDateEntree.SelectedDate.Value.Month;
                string _Mois = "'" + _Exercice + "-" + montEvol + "'";
                _Exercice = "'" + _Exercice + "'";
                // Dates are taken from the pickers' displayed text, so their format is the current
                // culture's short date; the arrival date is left unquoted until the empty check
                // below.
                string _NumPV = "'" + cbNumPV.Text.Replace("'", "''") + "'", _RefArrivage = "'" + tbRefArrivage.Text.Replace("'", "''") + "'", _DateEntree = "'" + dpDateEntree.Text + "'", _DateArivEntree = dpDateArivEntree.Text;
                string _CodeFournis = "'" + cbCodeFournis.Text.Replace("'", "''") + "'", _NomFournis = "'" + cbNomFournis.Text.Replace("'", "''") + "'";
                string _ObsOrdonnateur = "'" + tbObsOrdonnateur.Text.Replace("'", "''") + "'", _ObsGestionnaire = "'" + tbObsGestionnaire.Text.Replace("'", "''") + "'", _ObsGenerale = "''";
                // The same user-and-timestamp text is stored as both added-by and modified-by, and
                // also reused for the journal rows.
                string _ParUser = lesPrivlege._nomUser + ", le " + DateTime.Now;
                string _EntAjouterPar = "'" + _ParUser.Replace("'", "''") + "'", _Cachet1 = "'" + tbCachet1.Text.Replace("'", "''") + "'", _Cachet2 = "'" + tbCachet2.Text.Replace("'", "''") + "'";
                string _EntModifierPar = "'" + _ParUser.Replace("'", "''") + "'";
                _MvjAjouterPar = _EntAjouterPar;
                _MvjModifierPar = _EntModifierPar;
                string _NumBonCMD = "'" + tbNumBonCMD.Text.Replace("'", "''") + "'", _CondiPaieFournis = "'" + tbCondiPaieFournis.Text.Replace("'", "''") + "'", _DelaiPaieFournis = tbDelaiPaieFournis.Text;
                // An empty payment delay becomes 0; any other text must pass NombreSql as typed,
                // without the space and comma replacement used for line numbers.
                _DelaiPaieFournis = string.IsNullOrEmpty(_DelaiPaieFournis) ? "0" : NombreSql(_DelaiPaieFournis);
                string _DureLivFournis = tbDureLivFournis.Text, _VenteFournis = "'" + tbVenteFournis.Text.Replace("'", "''") + "'", _TransitFournis = tbTransitFournis.Text, _MediateurFournis = "'" + cbMediateurFournis.Text.Replace("'", "''") + "'";
                _DureLivFournis = string.IsNullOrEmpty(_DureLivFournis) ? "0" : NombreSql(_DureLivFournis);
                // An empty arrival date is written as SQL null rather than as a quoted empty
                // string.
                _DateArivEntree = string.IsNullOrEmpty(_DateArivEntree) ? "null" : "'" + _DateArivEntree + "'";
                _TransitFournis = "'" + _TransitFournis.Replace("'", "''") + "'";
                // The movement timestamp is the current time formatted by the current culture and
                // sent as a quoted string.
                _DateMouv = "'" + DateTime.Now + "'";
                _TypeMouv = "'Entree'";
                // A journal movement is identified by the entry number, and its supporting
                // document is the reception report number.
                _NumMouv = _NumEntree;
                _NumPieceJustif = _NumPV;
                string _NumControle = "", _ObsLigneEntreeMat = "", _TVAMat = "0", _ValTVAMat = "0", _ValRemiseMat = "0", _TotalTTCMat = "0";
                string _ClasseMat = "", _CatgMat = "", _SousCatgMat = "", _NatureMat = "", _FormeMat = "", _CondiMat = "", _PositionMat = "", _QTDispoMat = "";
                // Delete: lines are removed, stock is reversed and a negative journal row is
                // logged per line, then the header is deleted by the shared tail.
                if (laManip == "D")
                {
                    //première étape
                    _requete = "delete from tb_LigneEntree where NumEntree =" + _NumEntree;
                    cd_manip = new OleDbCommand(_requete, Conn, _transact);
                    cd_manip.ExecuteNonQuery();
                    //second étape
                    foreach (var item in itmDetEntree.Children)
                    {
                        wpItem = item as WrapPanel;
                        // Child indexes follow the order set in AjoutLigneOperation: 1
                        // designation, 2 reference, 3 price, 4 quantity, 5 lot, 6–7 dates, 8
                        // amount, 9 discount, 10 NumControle, 11 code, 12 type, 13 depot.
                        tbCodeMat = wpItem.Children[11] as TextBox;
                        if (!string.IsNullOrEmpty(tbCodeMat.Text))
                        {
                            cbDesignation = wpItem.Children[1] as ComboBox;
                            tbReference = wpItem.Children[2] as TextBox;
                            tbPrixUnitaire = wpItem.Children[3] as TextBox;
                            tbQuantite = wpItem.Children[4] as TextBox;
                            tbNumLot = wpItem.Children[5] as TextBox;
                            dpDateFabriq = wpItem.Children[6] as DatePicker;
                            dpDatePeremp = wpItem.Children[7] as DatePicker;
                            tbMotant = wpItem.Children[8] as TextBox;
                            tbRemise = wpItem.Children[9] as TextBox;
                            tbNumControle = wpItem.Children[10] as TextBox;
                            tbTypeMat = wpItem.Children[12] as TextBox;
                            tbNomDepot = wpItem.Children[13] as TextBox;
                            _CodeMat = "'" + tbCodeMat.Text.Replace("'", "''") + "'";
                            _NumLot = "'" + tbNumLot.Text.Replace("'", "''") + "'";
                            _DateFabriq = dpDateFabriq.Text;
                            _DateFabriq = string.IsNullOrEmpty(_DateFabriq) ? "null" : "'" + _DateFabriq + "'";
                            _DatePeremp = dpDatePeremp.Text;
                            _DatePeremp = string.IsNullOrEmpty(_DatePeremp) ? "null" : "'" + _DatePeremp + "'";
                            _Reference = "'" + tbReference.Text.Replace("'", "''") + "'";
                            _Designation = "'" + cbDesignation.Text.Replace("'", "''") + "'";
                            _NatureMat = "'" + tbTypeMat.Text.Replace("'", "''") + "'";
                            _NomDepot = "'" + tbNomDepot.Text.Replace("'", "''") + "'";
                            // Spaces are removed and commas turned into dots before validation,
                            // e.g. "1 250,5" becomes "1250.5".
                            _QTCmd = NombreSql(tbQuantite.Text.Replace(" ", "").Replace(",", "."));
                            _UnitPrice = NombreSql(tbPrixUnitaire.Text.Replace(" ", "").Replace(",", "."));
                            _Montant = NombreSql(tbMotant.Text.Replace(" ", "").Replace(",", "."));
                            _TVAMat = "0";
                            _ValTVAMat = "0";
                            _Remise = NombreSql(tbRemise.Text.Replace(" ", "").Replace(",", "."));
                            _ValRemiseMat = "0";
                            // With VAT fixed at 0, the tax-inclusive total of a line is its
                            // amount.
                            _TotalTTCMat = NombreSql(tbMotant.Text.Replace(" ", "").Replace(",", "."));
                            //calcul
                            var _infPerempMat = from _inf in mesMatiere.AsEnumerable() where _inf.Field<string>("CodeMat") == tbCodeMat.Text select _inf;
                            _ClasseMat = "'" + _infPerempMat.ElementAt(0)["ClasseMat"].ToString().Replace("'", "''") + "'";
                            _CatgMat = "'" + _infPerempMat.ElementAt(0)["CatgMat"].ToString().Replace("'", "''") + "'";
                            _SousCatgMat = "'" + _infPerempMat.ElementAt(0)["SousCatgMat"].ToString().Replace("'", "''") + "'";
                            // _TypeMat comes from tb_Matiere.TypeMat, while _NatureMat comes from
                            // the row's hidden type box, which the line handlers fill from
                            // NatureMat.
                            _TypeMat = "'" + _infPerempMat.ElementAt(0)["TypeMat"].ToString().Replace("'", "''") + "'";
                            _FormeMat = "'" + _infPerempMat.ElementAt(0)["FormeMat"].ToString().Replace("'", "''") + "'";
                            _CondiMat = "'" + _infPerempMat.ElementAt(0)["CondiMat"].ToString().Replace("'", "''") + "'";
                            _PositionMat = "'" + _infPerempMat.ElementAt(0)["PositionMat"].ToString().Replace("'", "''") + "'";
                            // Stock recorded in the journal is the material's total as loaded in
                            // memory before this save, with a dot separator.
                            _QTDispoMat = _infPerempMat.ElementAt(0)["StockTotalMat"].ToString().Replace(",", ".");
                            _ObsLigneEntreeMat = "''";
                            _TypeMouv = "'Suppression entree'";
                            // The reversal is logged as a negative entry: quantity "5" and amount
                            // "1500" become "-5" and "-1500"; exit columns stay 0.
                            _QTCmdEntreeMat = "-" + _QTCmd;
                            _QTCmdSortieMat = "0";
                            _TotalHTEntreeMat = "-" + _Montant;
                            _TotalHTSortieMat = "0";
                            _TotalTTCEntreeMat = "-" + _TotalTTCMat;
                            _TotalTTCSortieMat = "0";
                            _ObsLigneMouvMat = _ObsLigneEntreeMat;
                            // Stock tables are only touched when the quoted, lower-cased TypeMat
                            // contains "rissable"; other materials get the journal row only.
                            if (_TypeMat.ToLower().Contains("rissable"))
                            {
                                // Removes the line's quantity from the material total, from the
                                // lot's received and available stock, and from the matching
                                // lot-and-depot row.
                                _requete = "update tb_Matiere set StockTotalMat = (StockTotalMat - " + _QTCmd + ") where CodeMat =" + _CodeMat;
                                cd_manip = new OleDbCommand(_requete, Conn, _transact);
                                cd_manip.ExecuteNonQuery();
                                _requete = "update tb_LotMatiere set StockDispoLotMat = (StockDispoLotMat - " + _QTCmd + "), StockRecuLotMat = (StockRecuLotMat - " + _QTCmd + ")  where CodeMat =" + _CodeMat + " and NumLotMat =" + _NumLot;
                                cd_manip = new OleDbCommand(_requete, Conn, _transact);
                                cd_manip.ExecuteNonQuery();
                                _requete = "update tb_DepotMat set StockLotMat = (StockLotMat - " + _QTCmd + ") where CodeMat =" + _CodeMat + " and NumLotMat =" + _NumLot + " and NomDepot =" + _NomDepot;
                                cd_manip = new OleDbCommand(_requete, Conn, _transact);
                                cd_manip.ExecuteNonQuery();
                            }
                            // Journal row for the reversal, inserted for every line whether or not
                            // stock was touched.
                            _requete = "insert into tb_JournalMouvement (Exercice, Semestre, Trimestre, Periode, DateMouv, TypeMouv, NumMouv, NumPieceJustif, CodeFournis, NomFournis, CodeBenef, NomBenef, Intermediaire, ClasseMat, CatgMat, SousCatgMat, CodeMat, RefMat, DescripMat, NatureMat, FormeMat, CondiMat, PositionMat, TypeMat, NumLotMat, NomDepot, QTCmdEntreeMat, QTCmdSortieMat, QTDispoMat, PrixUnitaireMat, RemiseMat, ValRemiseMat, TotalHTEntreeMat, TotalHTSortieMat, TVAMat, ValTVAMat, TotalTTCEntreeMat, TotalTTCSortieMat, ObsLigneMouvMat, isMouvEncode, MvjAjouterPar ) values (" + _Exercice + ", " + _Semestre + ", " + _Trimestre + ", " + _Mois + ", " + _DateMouv + ", " + _TypeMouv + ", " + _NumMouv + ", " + _NumPieceJustif + ", " + _CodeFournis + ", " + _NomFournis + ", " + _CodeBenef + ", " + _NomBenef + ", " + _MediateurFournis + ", " + _ClasseMat + ", " + _CatgMat + ", " + _SousCatgMat + ", " + _CodeMat + ", " + _Reference + ", " + _Designation + ", " + _NatureMat + ", " + _FormeMat + ", " + _CondiMat + ", " + _PositionMat + ", " + _TypeMat + ", " + _NumLot + ", " + _NomDepot + ", " + _QTCmdEntreeMat + ", " + _QTCmdSortieMat + ", " + _QTDispoMat + ", " + _UnitPrice + ", " + _Remise + ", " + _ValRemiseMat + ", " + _TotalHTEntreeMat + ", " + _TotalHTSortieMat + ", " + _TVAMat + ", " + _ValTVAMat + ", " + _TotalTTCEntreeMat + ", " + _TotalTTCSortieMat + ", " + _ObsLigneMouvMat + ", " + _isMouvEncode + ", " + _MvjAjouterPar + ") ";
                            cd_manip = new OleDbCommand(_requete, Conn, _transact);
                            cd_manip.ExecuteNonQuery();

                        }
                    }
                    //troisième étape
                    _requete = "delete from tb_Entree where NumEntree =" + _NumEntree;
                    msgManip = "Suppression des données effectuée avec succès!!!";
                }
                else
                {
                    string laDeviz = "'" + _deviz + "'";
                    // The header total is taken from the displayed label, with spaces removed and
                    // commas turned into dots; it is not passed through NombreSql.
                    string _TotalHT = lbTotalHT.Content.ToString().Replace(" ", "").Replace(",", ".");
                    _TotalHT = string.IsNullOrEmpty(_TotalHT) ? "0" : _TotalHT;
                    // Both tax bases equal TotalHT, rates come from the global settings, the value
                    // fields start empty and so end as "0", and TotalTTC equals TotalHT.
                    string _BaseTVA = _TotalHT;
                    string _TVA = varsGlobe._ValeurTaxe.Replace(",", ".");
                    _TVA = string.IsNullOrEmpty(_TVA) ? "0" : _TVA;
                    string _ValTVA = "";
                    _ValTVA = string.IsNullOrEmpty(_ValTVA) ? "0" : _ValTVA;
                    string _BaseBIC = _TotalHT;
                    string _BIC = varsGlobe._ValeurBIC.Replace(",", ".");
                    _BIC = string.IsNullOrEmpty(_BIC) ? "0" : _BIC;
                    string _ValBIC = "";
                    _ValBIC = string.IsNullOrEmpty(_ValBIC) ? "0" : _ValBIC;
                    // _Rmz is formatted by the current culture, then any comma is turned into a
                    // dot.
                    string _RemiseGen = _Rmz.ToString().Replace(",", ".");
                    _RemiseGen = string.IsNullOrEmpty(_RemiseGen) ? "0" : _RemiseGen;
                    string _ValRemiseGen = "";
                    _ValRemiseGen = string.IsNullOrEmpty(_ValRemiseGen) ? "0" : _ValRemiseGen;
                    string _TotalTTC = _TotalHT;
                    _TotalTTC = string.IsNullOrEmpty(_TotalTTC) ? "0" : _TotalTTC;
                    // Insert: each line is written with its stock, lot, depot and journal effects,
                    // then the header insert is left for the shared tail.
                    if (laManip == "I")
                    {
                        //première étape
                        foreach (var item in itmDetEntree.Children)
                        {
                            wpItem = item as WrapPanel;
                            tbCodeMat = wpItem.Children[11] as TextBox;
                            // Rows with no material code and rows collapsed to Height 0 with F5
                            // are not saved.
                            if (!string.IsNullOrEmpty(tbCodeMat.Text) && wpItem.Height != 0)
                            {
                                cbDesignation = wpItem.Children[1] as ComboBox;
                                tbReference = wpItem.Children[2] as TextBox;
                                tbPrixUnitaire = wpItem.Children[3] as TextBox;
                                tbQuantite = wpItem.Children[4] as TextBox;
                                tbNumLot = wpItem.Children[5] as TextBox;
                                dpDateFabriq = wpItem.Children[6] as DatePicker;
                                dpDatePeremp = wpItem.Children[7] as DatePicker;
                                tbMotant = wpItem.Children[8] as TextBox;
                                tbRemise = wpItem.Children[9] as TextBox;
                                tbNumControle = wpItem.Children[10] as TextBox;
                                tbTypeMat = wpItem.Children[12] as TextBox;
                                tbNomDepot = wpItem.Children[13] as TextBox;
                                _CodeMat = "'" + tbCodeMat.Text.Replace("'", "''") + "'";
                                _NumLot = "'" + tbNumLot.Text.Replace("'", "''") + "'";
                                _DateFabriq = dpDateFabriq.Text;
                                _DateFabriq = string.IsNullOrEmpty(_DateFabriq) ? "null" : "'" + _DateFabriq + "'";
                                _DatePeremp = dpDatePeremp.Text;
                                _DatePeremp = string.IsNullOrEmpty(_DatePeremp) ? "null" : "'" + _DatePeremp + "'";
                                _Reference = "'" + tbReference.Text.Replace("'", "''") + "'";
                                _Designation = "'" + cbDesignation.Text.Replace("'", "''") + "'";
                                _NatureMat = "'" + tbTypeMat.Text.Replace("'", "''") + "'";
                                _NomDepot = "'" + tbNomDepot.Text.Replace("'", "''") + "'";
                                _QTCmd = NombreSql(tbQuantite.Text.Replace(" ", "").Replace(",", "."));
                                _UnitPrice = NombreSql(tbPrixUnitaire.Text.Replace(" ", "").Replace(",", "."));
                                _Montant = NombreSql(tbMotant.Text.Replace(" ", "").Replace(",", "."));
                                _TVAMat = "0";
                                _ValTVAMat = "0";
                                _Remise = NombreSql(tbRemise.Text.Replace(" ", "").Replace(",", "."));
                                _ValRemiseMat = "0";
                                _TotalTTCMat = NombreSql(tbMotant.Text.Replace(" ", "").Replace(",", "."));
                                //calcul
                                var _infPerempMat = from _inf in mesMatiere.AsEnumerable() where _inf.Field<string>("CodeMat") == tbCodeMat.Text select _inf;
                                _ClasseMat = "'" + _infPerempMat.ElementAt(0)["ClasseMat"].ToString().Replace("'", "''") + "'";
                                _CatgMat = "'" + _infPerempMat.ElementAt(0)["CatgMat"].ToString().Replace("'", "''") + "'";
                                _SousCatgMat = "'" + _infPerempMat.ElementAt(0)["SousCatgMat"].ToString().Replace("'", "''") + "'";
                                _TypeMat = "'" + _infPerempMat.ElementAt(0)["TypeMat"].ToString().Replace("'", "''") + "'";
                                _FormeMat = "'" + _infPerempMat.ElementAt(0)["FormeMat"].ToString().Replace("'", "''") + "'";
                                _CondiMat = "'" + _infPerempMat.ElementAt(0)["CondiMat"].ToString().Replace("'", "''") + "'";
                                _PositionMat = "'" + _infPerempMat.ElementAt(0)["PositionMat"].ToString().Replace("'", "''") + "'";
                                _QTDispoMat = _infPerempMat.ElementAt(0)["StockTotalMat"].ToString().Replace(",", ".");
                                _ObsLigneEntreeMat = "''";
                                // An incoming line is logged with positive entry quantity and
                                // amounts and zero exit values.
                                _QTCmdEntreeMat = _QTCmd;
                                _QTCmdSortieMat = "0";
                                _TotalHTEntreeMat = _Montant;
                                _TotalHTSortieMat = "0";
                                _TotalTTCEntreeMat = _TotalTTCMat;
                                _TotalTTCSortieMat = "0";
                                _ObsLigneMouvMat = _ObsLigneEntreeMat;
                                // One tb_LigneEntree row per saved panel; NumControle is not in
                                // the column list.
                                _requete = "insert into tb_LigneEntree (NumEntree, CodeFournis, CodeMat, NumLotMat, DateFabMat, DatePerMat, RefMat, ClasseMat, CatgMat, SousCatgMat, DescripMat, NatureMat, FormeMat, CondiMat, PositionMat, TypeMat, NomDepot, QTCmdMat, QTDispoMat, PrixUnitaireMat, TotalHTMat, TVAMat, ValTVAMat, RemiseMat, ValRemiseMat, TotalTTCMat, ObsLigneEntreeMat ) values (" + _NumEntree + ", " + _CodeFournis + ", " + _CodeMat + ", " + _NumLot + ", " + _DateFabriq + ", " + _DatePeremp + ", " + _Reference + ", " + _ClasseMat + ", " + _CatgMat + ", " + _SousCatgMat + ", " + _Designation + ", " + _NatureMat + ", " + _FormeMat + ", " + _CondiMat + ", " + _PositionMat + ", " + _TypeMat + ", " + _NomDepot + ", " + _QTCmd + ", " + _QTDispoMat + ", " + _UnitPrice + ", " + _Montant + ", " + _TVAMat + ", " + _ValTVAMat + ", " + _Remise + ", " + _ValRemiseMat + ", " + _TotalTTCMat + ", " + _ObsLigneEntreeMat + ") ";
                                cd_manip = new OleDbCommand(_requete, Conn, _transact);
                                cd_manip.ExecuteNonQuery();
                                // Same "rissable" test as the delete branch decides whether stock,
                                // lot and depot tables change.
                                if (_TypeMat.ToLower().Contains("rissable"))
                                {
                                    _requete = "update tb_Matiere set StockTotalMat = (StockTotalMat + " + _QTCmd + ") where CodeMat =" + _CodeMat;
                                    cd_manip = new OleDbCommand(_requete, Conn, _transact);
                                    cd_manip.ExecuteNonQuery();
                                    // A lot counts as existing when mesLotMatiere, as loaded at
                                    // the last reload, has the same code and lot number, compared
                                    // without case.
                                    bool isNouvLot = true;
                                    var _infLotMat = from _lo in mesLotMatiere.AsEnumerable() where _lo.Field<string>("CodeMat").ToUpper() == tbCodeMat.Text.ToUpper() select _lo;
                                    foreach (var item1 in _infLotMat.AsEnumerable())
                                    {
                                        if (item1["NumLotMat"].ToString().ToUpper() == tbNumLot.Text.ToUpper())
                                        {
                                            isNouvLot = false;
                                            break;
                                        }
                                    }
                                    if (isNouvLot)
                                    {
                                        // A new lot starts with ordered, received and available
                                        // stock all equal to the line quantity, state 'En
                                        // mouvement', the entry number as NumRefEntree and the
                                        // line's fabrication and expiry dates.
                                        string _lesLots = _NumEntree, _DateArvgLotMat = _DateArivEntree, _CodeFournisLotMat = _CodeFournis, _FournisseurLotMat = _NomFournis, _FabriquantLotMat = "''", _MarqueLotMat = "''", _DateFabLotMat = _DateFabriq, _DateMiseFoncLotMat = "null", _DateExpLotMat = _DatePeremp, _DateAlerteLotMat = "null", _StockCmdLotMat = _QTCmd, _StockRecuLotMat = _QTCmd, _StockDispoLotMat = _QTCmd, _EtatAchatLotMat = "''", _EtatActuLotMat = "'En mouvement'", _StatutLoMat = "''", _ObservationLotMat = "''";
                                        _requete = "insert into tb_LotMatiere (CodeMat, NumLotMat, NumRefEntree, DateArvgLotMat, CodeFournisLotMat, FournisseurLotMat, FabriquantLotMat, MarqueLotMat, DateFabLotMat, DateMiseFoncLotMat, DateExpLotMat, DateAlerteLotMat, StockCmdLotMat, StockRecuLotMat, StockDispoLotMat, EtatAchatLotMat, EtatActuLotMat, StatutLoMat, ObservationLotMat  ) values (" + _CodeMat + ", " + _NumLot + ", " + _lesLots + ", " + _DateArvgLotMat + ", " + _CodeFournisLotMat + ", " + _FournisseurLotMat + ", " + _FabriquantLotMat + ", " + _MarqueLotMat + ", " + _DateFabLotMat + ", " + _DateMiseFoncLotMat + ", " + _DateExpLotMat + ", " + _DateAlerteLotMat + ", " + _StockCmdLotMat + ", " + _StockRecuLotMat + ", " + _StockDispoLotMat + ", " + _EtatAchatLotMat + ", " + _EtatActuLotMat + ", " + _StatutLoMat + ", " + _ObservationLotMat + ") ";
                                        cd_manip = new OleDbCommand(_requete, Conn, _transact);
                                        cd_manip.ExecuteNonQuery();
                                        // Positionally the depot row gets StockLotMat = quantity,
                                        // DateArvgLotMat = arrival date, RefArvgLotMat = entry
                                        // number and EtatLotMat = 'En mouvement'; the local names
                                        // do not match the columns they fill.
                                        string ZoneMagasinD = "''", NomMagasinier = "''", _EtatLotMat = _StockRecuLotMat, _DateArvgLotMatD = _lesLots, _RefArvgLotMat = _EtatActuLotMat, _StatutLotMat = "''";
                                        _requete = "insert into tb_DepotMat (NomDepot, AdresseDepot, LocalisationDepot, CodeMat, NumLotMat, StockLotMat, DateArvgLotMat, RefArvgLotMat, EtatLotMat, StatutLotMat ) values (" + _NomDepot + ", " + ZoneMagasinD + ", " + NomMagasinier + ", " + _CodeMat + ", " + _NumLot + ", " + _EtatLotMat + ", " + _DateArvgLotMat + ", " + _DateArvgLotMatD + ", " + _RefArvgLotMat + ", " + _StatutLotMat + ") ";
                                        cd_manip = new OleDbCommand(_requete, Conn, _transact);
                                        cd_manip.ExecuteNonQuery();
                                    }
                                    else
                                    {
                                        // For an existing lot the quantity is added to available
                                        // and received stock and its state is set back to 'En
                                        // mouvement'; the depot update only changes a row already
                                        // matching code, lot and depot.
                                        _requete = "update tb_LotMatiere set StockDispoLotMat = (StockDispoLotMat + " + _QTCmd + "), StockRecuLotMat = (StockRecuLotMat + " + _QTCmd + "), EtatActuLotMat = 'En mouvement' where CodeMat =" + _CodeMat + " and NumLotMat =" + _NumLot;
                                        cd_manip = new OleDbCommand(_requete, Conn, _transact);
                                        cd_manip.ExecuteNonQuery();
                                        _requete = "update tb_DepotMat set StockLotMat = (StockLotMat + " + _QTCmd + ") where CodeMat =" + _CodeMat + " and NumLotMat =" + _NumLot + " and NomDepot =" + _NomDepot;
                                        cd_manip = new OleDbCommand(_requete, Conn, _transact);
                                        cd_manip.ExecuteNonQuery();
                                    }
                                }
                                // journal des mouvements
                                _requete = "insert into tb_JournalMouvement (Exercice, Semestre, Trimestre, Periode, DateMouv, TypeMouv, NumMouv, NumPieceJustif, CodeFournis, NomFournis, CodeBenef, NomBenef, Intermediaire, ClasseMat, CatgMat, SousCatgMat, CodeMat, RefMat, DescripMat, NatureMat, FormeMat, CondiMat, PositionMat, TypeMat, NumLotMat, NomDepot, QTCmdEntreeMat, QTCmdSortieMat, QTDispoMat, PrixUnitaireMat, RemiseMat, ValRemiseMat, TotalHTEntreeMat, TotalHTSortieMat, TVAMat, ValTVAMat, TotalTTCEntreeMat, TotalTTCSortieMat, ObsLigneMouvMat, isMouvEncode, MvjAjouterPar ) values (" + _Exercice + ", " + _Semestre + ", " + _Trimestre + ", " + _Mois + ", " + _DateMouv + ", " + _TypeMouv + ", " + _NumMouv + ", " + _NumPieceJustif + ", " + _CodeFournis + ", " + _NomFournis + ", " + _CodeBenef + ", " + _NomBenef + ", " + _MediateurFournis + ", " + _ClasseMat + ", " + _CatgMat + ", " + _SousCatgMat + ", " + _CodeMat + ", " + _Reference + ", " + _Designation + ", " + _NatureMat + ", " + _FormeMat + ", " + _CondiMat + ", " + _PositionMat + ", " + _TypeMat + ", " + _NumLot + ", " + _NomDepot + ", " + _QTCmdEntreeMat + ", " + _QTCmdSortieMat + ", " + _QTDispoMat + ", " + _UnitPrice + ", " + _Remise + ", " + _ValRemiseMat + ", " + _TotalHTEntreeMat + ", " + _TotalHTSortieMat + ", " + _TVAMat + ", " + _ValTVAMat + ", " + _TotalTTCEntreeMat + ", " + _TotalTTCSortieMat + ", " + _ObsLigneMouvMat + ", " + _isMouvEncode + ", " + _MvjAjouterPar + ") ";
                                cd_manip = new OleDbCommand(_requete, Conn, _transact);
                                cd_manip.ExecuteNonQuery();
                            }
                        }
                        //secondo etape
                        _requete = "insert into tb_Entree (NumEntree, NumPV, DateEntree, DateArivEntree, RefArrivage, TotalHT, BaseTVA, TVA, ValTVA, BaseBIC, BIC, ValBIC, RemiseGen, ValRemiseGen, TotalTTC, Devise, ObsOrdonnateur, ObsGestionnaire, ObsGenerale, Cachet1, Cachet2, CodeFournis, NomFournis, CondiPaieFournis, DelaiPaieFournis, NumBonCMD, DureLivFournis, VenteFournis, TransitFournis, MediateurFournis, Exercice, Semestre, Trimestre, Periode, EntAjouterPar ) values (" + _NumEntree + ", " + _NumPV + ", " + _DateEntree + ", " + _DateArivEntree + ", " + _RefArrivage + ", " + _TotalHT + ", " + _BaseTVA + ", " + _TVA + ", " + _ValTVA + ", " + _BaseBIC + ", " + _BIC + ", " + _ValBIC + ", " + _RemiseGen + ", " + _ValRemiseGen + ", " + _TotalTTC + ", " + laDeviz + ", " + _ObsOrdonnateur + ", " + _ObsGestionnaire + ", " + _ObsGenerale + ", " + _Cachet1 + ", " + _Cachet2 + ", " + _CodeFournis + ", " + _NomFournis + ", " + _CondiPaieFournis + ", " + _DelaiPaieFournis + ", " + _NumBonCMD + ", " + _DureLivFournis + ", " + _VenteFournis + ", " + _TransitFournis + ", " + _MediateurFournis + ", " + _Exercice + ", " + _Semestre + ", " + _Trimestre + ", " + _Mois + ", " + _EntAjouterPar + ") ";
                        msgManip = "Ajout des données effectué avec succès!!!";

                    }
                    else
                    {
                        //maj des lignes
                        var _infLig = from _li in mesLigneEntree.AsEnumerable() where _li.Field<string>("NumEntree") == tbNumEntree.Text select _li;
                        //on recherche les num controle
                        bool isNouvLig = false;
                        foreach (var item in itmDetEntree.Children)
                        {
                            wpItem = item as WrapPanel;
                            tbCodeMat = wpItem.Children[11] as TextBox;
                            if (!string.IsNullOrEmpty(tbCodeMat.Text))
                            {
                                cbDesignation = wpItem.Children[1] as ComboBox;
                                tbReference = wpItem.Children[2] as TextBox;
                                tbPrixUnitaire = wpItem.Children[3] as TextBox;
                                tbQuantite = wpItem.Children[4] as TextBox;
                                tbNumLot = wpItem.Children[5] as TextBox;
                                dpDateFabriq = wpItem.Children[6] as DatePicker;
                                dpDatePeremp = wpItem.Children[7] as DatePicker;
                                tbMotant = wpItem.Children[8] as TextBox;
                                tbRemise = wpItem.Children[9] as TextBox;
                                tbNumControle = wpItem.Children[10] as TextBox;
                                tbTypeMat = wpItem.Children[12] as TextBox;
                                tbNomDepot = wpItem.Children[13] as TextBox;
                                // The raw NumControle text is kept so a row can be matched to its
                                // stored line; new rows have an empty value.
                                _NumControle = tbNumControle.Text;
                                _CodeMat = "'" + tbCodeMat.Text.Replace("'", "''") + "'";
                                _NumLot = "'" + tbNumLot.Text.Replace("'", "''") + "'";
                                _DateFabriq = dpDateFabriq.Text;
                                _DateFabriq = string.IsNullOrEmpty(_DateFabriq) ? "null" : "'" + _DateFabriq + "'";
                                _DatePeremp = dpDatePeremp.Text;
                                _DatePeremp = string.IsNullOrEmpty(_DatePeremp) ? "null" : "'" + _DatePeremp + "'";
                                _Reference = "'" + tbReference.Text.Replace("'", "''") + "'";
                                _Designation = "'" + cbDesignation.Text.Replace("'", "''") + "'";
                                _NatureMat = "'" + tbTypeMat.Text.Replace("'", "''") + "'";
                                _NomDepot = "'" + tbNomDepot.Text.Replace("'", "''") + "'";
                                _QTCmd = NombreSql(tbQuantite.Text.Replace(" ", "").Replace(",", "."));
                                _UnitPrice = NombreSql(tbPrixUnitaire.Text.Replace(" ", "").Replace(",", "."));
                                _Montant = NombreSql(tbMotant.Text.Replace(" ", "").Replace(",", "."));
                                _TVAMat = "0";
                                _ValTVAMat = "0";
                                _Remise = NombreSql(tbRemise.Text.Replace(" ", "").Replace(",", "."));
                                _ValRemiseMat = "0";
                                _TotalTTCMat = NombreSql(tbMotant.Text.Replace(" ", "").Replace(",", "."));
                                //calcul
                                var _infPerempMat = from _inf in mesMatiere.AsEnumerable() where _inf.Field<string>("CodeMat") == tbCodeMat.Text select _inf;
                                _ClasseMat = "'" + _infPerempMat.ElementAt(0)["ClasseMat"].ToString().Replace("'", "''") + "'";
                                _CatgMat = "'" + _infPerempMat.ElementAt(0)["CatgMat"].ToString().Replace("'", "''") + "'";
                                _SousCatgMat = "'" + _infPerempMat.ElementAt(0)["SousCatgMat"].ToString().Replace("'", "''") + "'";
                                _TypeMat = "'" + _infPerempMat.ElementAt(0)["TypeMat"].ToString().Replace("'", "''") + "'";
                                _FormeMat = "'" + _infPerempMat.ElementAt(0)["FormeMat"].ToString().Replace("'", "''") + "'";
                                _CondiMat = "'" + _infPerempMat.ElementAt(0)["CondiMat"].ToString().Replace("'", "''") + "'";
                                _PositionMat = "'" + _infPerempMat.ElementAt(0)["PositionMat"].ToString().Replace("'", "''") + "'";
                                _QTDispoMat = _infPerempMat.ElementAt(0)["StockTotalMat"].ToString().Replace(",", ".");
                                _ObsLigneEntreeMat = "''";
                                _ObsLigneMouvMat = _ObsLigneEntreeMat;
                                //maj lignes deficientes
                                isNouvLig = false;
                                _anc_QTCmd = "0";
                                foreach (var item1 in _infLig.AsEnumerable())
                                {
                                    // A row is an existing line when its hidden NumControle equals
                                    // a stored line's NumControle; the stored quantity becomes the
                                    // old quantity.
                                    if (item1["NumControle"].ToString() == tbNumControle.Text)
                                    {
                                        _anc_QTCmd = item1["QTCmdMat"].ToString().Replace(",", ".");
                                        isNouvLig = true;
                                        break;
                                    }
                                }
                                // A new row collapsed with F5 is dropped without any write; an
                                // existing collapsed row continues with its quantity "0" and is
                                // deleted below.
                                if (!isNouvLig && wpItem.Height == 0) continue;
                                // Variation is new minus old, parsed invariantly: old 10 and new
                                // 12 give +2, new 7 gives -3, a deleted line (new 0) gives -10.
                                _varQTCmd = double.Parse(_QTCmd, CultureInfo.InvariantCulture) - double.Parse(_anc_QTCmd, CultureInfo.InvariantCulture);
                                if (isNouvLig)
                                {
                                    // NumControle is validated because it is placed unquoted in
                                    // the WHERE clause.
                                    _NumControle = NombreSql(_NumControle);
                                    // This is a string comparison, so only an exact "0", as F5
                                    // sets it, sends the line to the delete path.
                                    if (_QTCmd != "0")
                                    {
                                        // The journal receives only the variation; its amount is
                                        // the price parsed from the box in the current culture
                                        // times the variation, e.g. 500 × 2 = 1000.
                                        _QTCmdEntreeMat = _varQTCmd.ToString().Replace(",", ".");
                                        _QTCmdSortieMat = "0";
                                        _TotalHTEntreeMat = (double.Parse(tbPrixUnitaire.Text.Replace(" ", "")) * _varQTCmd).ToString().Replace(",", ".");
                                        _TotalHTSortieMat = "0";
                                        _TotalTTCEntreeMat = _TotalHTEntreeMat;
                                        _TotalTTCSortieMat = "0";
                                        // A rise is logged as 'Entree par modification' and a fall
                                        // as 'Suppr-surplus entree'; with no change the line is
                                        // still rewritten but the journal step below is skipped.
                                        if (_varQTCmd > 0)
                                        { _TypeMouv = "'Entree par modification'"; }
                                        else
                                        { _TypeMouv = "'Suppr-surplus entree'"; }

                                        // Rewrites every column of the stored line, including the
                                        // material attributes re-read from mesMatiere.
                                        _requete = "update tb_LigneEntree set  CodeFournis =" + _CodeFournis + ", CodeMat =" + _CodeMat + ", NumLotMat =" + _NumLot + ", DateFabMat =" + _DateFabriq + ", DatePerMat =" + _DatePeremp + ", RefMat =" + _Reference + ", ClasseMat =" + _ClasseMat + ", CatgMat =" + _CatgMat + ", SousCatgMat =" + _SousCatgMat + ", DescripMat =" + _Designation + ", NatureMat =" + _NatureMat + ", FormeMat =" + _FormeMat + ", CondiMat =" + _CondiMat + ", PositionMat =" + _PositionMat + ", TypeMat =" + _TypeMat + ", NomDepot =" + _NomDepot + ", QTCmdMat =" + _QTCmd + ", QTDispoMat =" + _QTDispoMat + ", PrixUnitaireMat =" + _UnitPrice + ", TotalHTMat =" + _Montant + ", TVAMat =" + _TVAMat + ", ValTVAMat =" + _ValTVAMat + ", RemiseMat =" + _Remise + ", ValRemiseMat =" + _ValRemiseMat + ", TotalTTCMat =" + _TotalTTCMat + ", ObsLigneEntreeMat =" + _ObsLigneEntreeMat + " where NumControle =" + _NumControle;
                                    }
                                    else
                                    {
                                        // Quantity 0 deletes the stored line and logs the old
                                        // quantity as negative, with amounts negated from the
                                        // row's current amount box.
                                        _TypeMouv = "'Modif-suppr entree'";
                                        _QTCmdEntreeMat = "-" + _anc_QTCmd;
                                        _QTCmdSortieMat = "0";
                                        _TotalHTEntreeMat = "-" + _Montant;
                                        _TotalHTSortieMat = "0";
                                        _TotalTTCEntreeMat = "-" + _TotalTTCMat;
                                        _TotalTTCSortieMat = "0";
                                        _requete = "delete from tb_LigneEntree where NumControle =" + _NumControle;
                                    }
                                }
                                else
                                {
                                    // A row with no stored match is inserted and logged with its
                                    // full quantity and amounts.
                                    _TypeMouv = "'Entree par modif-ajout'";
                                    _QTCmdEntreeMat = _QTCmd;
                                    _QTCmdSortieMat = "0";
                                    _TotalHTEntreeMat = _Montant;
                                    _TotalHTSortieMat = "0";
                                    _TotalTTCEntreeMat = _TotalTTCMat;
                                    _TotalTTCSortieMat = "0";
                                    _requete = "insert into tb_LigneEntree (NumEntree, CodeFournis, CodeMat, NumLotMat, DateFabMat, DatePerMat, RefMat, ClasseMat, CatgMat, SousCatgMat, DescripMat, NatureMat, FormeMat, CondiMat, PositionMat, TypeMat, NomDepot, QTCmdMat, QTDispoMat, PrixUnitaireMat, TotalHTMat, TVAMat, ValTVAMat, RemiseMat, ValRemiseMat, TotalTTCMat, ObsLigneEntreeMat ) values (" + _NumEntree + ", " + _CodeFournis + ", " + _CodeMat + ", " + _NumLot + ", " + _DateFabriq + ", " + _DatePeremp + ", " + _Reference + ", " + _ClasseMat + ", " + _CatgMat + ", " + _SousCatgMat + ", " + _Designation + ", " + _NatureMat + ", " + _FormeMat + ", " + _CondiMat + ", " + _PositionMat + ", " + _TypeMat + ", " + _NomDepot + ", " + _QTCmd + ", " + _QTDispoMat + ", " + _UnitPrice + ", " + _Montant + ", " + _TVAMat + ", " + _ValTVAMat + ", " + _Remise + ", " + _ValRemiseMat + ", " + _TotalTTCMat + ", " + _ObsLigneEntreeMat + ") ";
                                }
                                cd_manip = new OleDbCommand(_requete, Conn, _transact);
                                cd_manip.ExecuteNonQuery();
                                //stock des matieres
                                if (_TypeMat.ToLower().Contains("rissable") && _varQTCmd != 0)
                                {
                                    // _QTCmd now holds the variation, e.g. "-3", and the lot and
                                    // depot statements below use that instead of the line
                                    // quantity.
                                    _QTCmd = _varQTCmd.ToString().Replace(",", ".");
                                    _requete = "update tb_Matiere set StockTotalMat = (StockTotalMat + " + _QTCmd + ") where CodeMat =" + _CodeMat;
                                    cd_manip = new OleDbCommand(_requete, Conn, _transact);
                                    cd_manip.ExecuteNonQuery();
                                    // pour les stock lot
                                    bool isNouvLot = true;
                                    var _infLotMat = from _lo in mesLotMatiere.AsEnumerable() where _lo.Field<string>("CodeMat").ToUpper() == tbCodeMat.Text.ToUpper() select _lo;
                                    foreach (var item1 in _infLotMat.AsEnumerable())
                                    {
                                        if (item1["NumLotMat"].ToString().ToUpper() == tbNumLot.Text.ToUpper())
                                        {
                                            isNouvLot = false;
                                            break;
                                        }
                                    }
                                    // When the lot is not in mesLotMatiere, a lot and a depot row
                                    // are created with the variation as their stock, using the
                                    // same column mapping as in the insert branch.
                                    if (isNouvLot)
                                    {
                                        string _lesLots = _NumEntree, _DateArvgLotMat = _DateArivEntree, _CodeFournisLotMat = _CodeFournis, _FournisseurLotMat = _NomFournis, _FabriquantLotMat = "''", _MarqueLotMat = "''", _DateFabLotMat = _DateFabriq, _DateMiseFoncLotMat = "null", _DateExpLotMat = _DatePeremp, _DateAlerteLotMat = "null", _StockCmdLotMat = _QTCmd, _StockRecuLotMat = _QTCmd, _StockDispoLotMat = _QTCmd, _EtatAchatLotMat = "''", _EtatActuLotMat = "'En mouvement'", _StatutLoMat = "''", _ObservationLotMat = "''";
                                        _requete = "insert into tb_LotMatiere (CodeMat, NumLotMat, NumRefEntree, DateArvgLotMat, CodeFournisLotMat, FournisseurLotMat, FabriquantLotMat, MarqueLotMat, DateFabLotMat, DateMiseFoncLotMat, DateExpLotMat, DateAlerteLotMat, StockCmdLotMat, StockRecuLotMat, StockDispoLotMat, EtatAchatLotMat, EtatActuLotMat, StatutLoMat, ObservationLotMat  ) values (" + _CodeMat + ", " + _NumLot + ", " + _lesLots + ", " + _DateArvgLotMat + ", " + _CodeFournisLotMat + ", " + _FournisseurLotMat + ", " + _FabriquantLotMat + ", " + _MarqueLotMat + ", " + _DateFabLotMat + ", " + _DateMiseFoncLotMat + ", " + _DateExpLotMat + ", " + _DateAlerteLotMat + ", " + _StockCmdLotMat + ", " + _StockRecuLotMat + ", " + _StockDispoLotMat + ", " + _EtatAchatLotMat + ", " + _EtatActuLotMat + ", " + _StatutLoMat + ", " + _ObservationLotMat + ") ";
                                        cd_manip = new OleDbCommand(_requete, Conn, _transact);
                                        cd_manip.ExecuteNonQuery();
                                        string ZoneMagasinD = "''", NomMagasinier = "''", _EtatLotMat = _StockRecuLotMat, _DateArvgLotMatD = _lesLots, _RefArvgLotMat = _EtatActuLotMat, _StatutLotMat = "''";
                                        _requete = "insert into tb_DepotMat (NomDepot, AdresseDepot, LocalisationDepot, CodeMat, NumLotMat, StockLotMat, DateArvgLotMat, RefArvgLotMat, EtatLotMat, StatutLotMat ) values (" + _NomDepot + ", " + ZoneMagasinD + ", " + NomMagasinier + ", " + _CodeMat + ", " + _NumLot + ", " + _EtatLotMat + ", " + _DateArvgLotMat + ", " + _DateArvgLotMatD + ", " + _RefArvgLotMat + ", " + _StatutLotMat + ") ";
                                        cd_manip = new OleDbCommand(_requete, Conn, _transact);
                                        cd_manip.ExecuteNonQuery();
                                    }
                                    else
                                    {
                                        // Existing lot: the variation is added to available and
                                        // received stock; unlike the insert branch, EtatActuLotMat
                                        // is left unchanged.
                                        _requete = "update tb_LotMatiere set StockDispoLotMat = (StockDispoLotMat + " + _QTCmd + "), StockRecuLotMat = (StockRecuLotMat + " + _QTCmd + ") where CodeMat =" + _CodeMat + " and NumLotMat =" + _NumLot;
                                        cd_manip = new OleDbCommand(_requete, Conn, _transact);
                                        cd_manip.ExecuteNonQuery();
                                        _requete = "update tb_DepotMat set StockLotMat = (StockLotMat + " + _QTCmd + ") where CodeMat =" + _CodeMat + " and NumLotMat =" + _NumLot + " and NomDepot =" + _NomDepot;
                                        cd_manip = new OleDbCommand(_requete, Conn, _transact);
                                        cd_manip.ExecuteNonQuery();
                                    }
                                }
                                // journal des mouvements
                                if (_varQTCmd != 0)
                                {
                                    _requete = "insert into tb_JournalMouvement (Exercice, Semestre, Trimestre, Periode, DateMouv, TypeMouv, NumMouv, NumPieceJustif, CodeFournis, NomFournis, CodeBenef, NomBenef, Intermediaire, ClasseMat, CatgMat, SousCatgMat, CodeMat, RefMat, DescripMat, NatureMat, FormeMat, CondiMat, PositionMat, TypeMat, NumLotMat, NomDepot, QTCmdEntreeMat, QTCmdSortieMat, QTDispoMat, PrixUnitaireMat, RemiseMat, ValRemiseMat, TotalHTEntreeMat, TotalHTSortieMat, TVAMat, ValTVAMat, TotalTTCEntreeMat, TotalTTCSortieMat, ObsLigneMouvMat, isMouvEncode, MvjAjouterPar ) values (" + _Exercice + ", " + _Semestre + ", " + _Trimestre + ", " + _Mois + ", " + _DateMouv + ", " + _TypeMouv + ", " + _NumMouv + ", " + _NumPieceJustif + ", " + _CodeFournis + ", " + _NomFournis + ", " + _CodeBenef + ", " + _NomBenef + ", " + _MediateurFournis + ", " + _ClasseMat + ", " + _CatgMat + ", " + _SousCatgMat + ", " + _CodeMat + ", " + _Reference + ", " + _Designation + ", " + _NatureMat + ", " + _FormeMat + ", " + _CondiMat + ", " + _PositionMat + ", " + _TypeMat + ", " + _NumLot + ", " + _NomDepot + ", " + _QTCmdEntreeMat + ", " + _QTCmdSortieMat + ", " + _QTDispoMat + ", " + _UnitPrice + ", " + _Remise + ", " + _ValRemiseMat + ", " + _TotalHTEntreeMat + ", " + _TotalHTSortieMat + ", " + _TVAMat + ", " + _ValTVAMat + ", " + _TotalTTCEntreeMat + ", " + _TotalTTCSortieMat + ", " + _ObsLigneMouvMat + ", " + _isMouvEncode + ", " + _MvjAjouterPar + ") ";
                                    cd_manip = new OleDbCommand(_requete, Conn, _transact);
                                    cd_manip.ExecuteNonQuery();
                                }
                            }
                        }
                        //maj retour entete
                        _requete = "update tb_Entree set NumPV =" + _NumPV + ", DateEntree =" + _DateEntree + ", DateArivEntree =" + _DateArivEntree + ", RefArrivage =" + _RefArrivage + ", TotalHT =" + _TotalHT + ", BaseTVA =" + _BaseTVA + ", TVA =" + _TVA + ", ValTVA =" + _ValTVA + ", BaseBIC =" + _BaseBIC + ", BIC =" + _BIC + ", ValBIC =" + _ValBIC + ", RemiseGen =" + _RemiseGen + ", ValRemiseGen =" + _ValRemiseGen + ", TotalTTC =" + _TotalTTC + ", Devise =" + laDeviz + ", ObsOrdonnateur =" + _ObsOrdonnateur + ", ObsGestionnaire =" + _ObsGestionnaire + ", Cachet1 =" + _Cachet1 + ", Cachet2 =" + _Cachet2 + ", CodeFournis =" + _CodeFournis + ", NomFournis =" + _NomFournis + ", CondiPaieFournis =" + _CondiPaieFournis + ", DelaiPaieFournis =" + _DelaiPaieFournis + ", NumBonCMD =" + _NumBonCMD + ", DureLivFournis =" + _DureLivFournis + ", VenteFournis =" + _VenteFournis + ", TransitFournis =" + _TransitFournis + ", MediateurFournis =" + _MediateurFournis + ", Exercice =" + _Exercice + ", Semestre =" + _Semestre + ", Trimestre =" + _Trimestre + ", Periode =" + _Mois + ", EntModifierPar =" + _EntModifierPar + " where NumEntree =" + _NumEntree;
                        msgManip = "Mise à jour des données effectuée avec succès!!!";
                    }
                }
                // Runs the header statement chosen by the branch: the delete, insert or update of
                // tb_Entree.
                cd_manip = new OleDbCommand(_requete, Conn, _transact);
                cd_manip.ExecuteNonQuery();
                // The commit comes before _manipOk is set, so a failing commit keeps the flag
                // false. codeModif is cleared before ChargerEntree so the reference tables,
                // including updated stock and lots, are reloaded too.
                _transact.Commit();
                _manipOk = true;
                Conn.Close();
                codeModif = "";
                ChargerEntree();
            }
            catch (Exception e)
            {
                // Rolls back only while the transaction is still attached to a connection, i.e. it
                // was neither committed nor already rolled back.
                if (_transact != null && _transact.Connection != null)
                {
                    _transact.Rollback();
                }
                Conn.Close();
                // The error text is stored, not shown; btEnregistrer_Click and btSuppr_Click
                // decide how to display it.
                msgManip = e.Message;
            }
        }
        /// <summary>
        /// Rebuilds the line panel from the in-memory lines of the given entry. During an insert
        /// the grid is disabled, so typing or generating a new number does not wipe the rows being
        /// entered.
        /// </summary>
        private void LoadLigneEntree(string _numEntree)
        {
            try
            {
                if (dgListe.IsEnabled)
                {
                    var _infLig = from _li in mesLigneEntree.AsEnumerable() where _li.Field<string>("NumEntree") == _numEntree select _li;
                    // Visible numbering restarts at 1 for each entry, independently of
                    // NumControle.
                    int _numLigne = 1;
                    itmDetEntree.Children.Clear();
                    _montTotalHT = 0;
                    foreach (var item in _infLig.AsEnumerable())
                    {
                        _Designation = item["DescripMat"].ToString();
                        _Reference = item["RefMat"].ToString();
                        _UnitPrice = item["PrixUnitaireMat"].ToString();
                        _QTCmd = item["QTCmdMat"].ToString();
                        _Remise = item["RemiseMat"].ToString();
                        _Montant = item["TotalTTCMat"].ToString();
                        // The line amount comes from TotalTTCMat; a value IsFloat rejects counts
                        // as 0 and is added into the running header total.
                        _Montant = _getFonct.IsFloat(_Montant) ? _Montant : "0";
                        _montTotalHT += double.Parse(_Montant);
                        _NumLot = item["NumLotMat"].ToString();
                        _DateFabriq = item["DateFabMat"].ToString();
                        _DatePeremp = item["DatePerMat"].ToString();
                        _NumControle = item["NumControle"].ToString();
                        _CodeMat = item["CodeMat"].ToString();
                        _TypeMat = item["TypeMat"].ToString();
                        _NomDepot = item["NomDepot"].ToString();
                        // The array order (5 discount, 6 amount, 7 lot, 8 and 9 dates) differs
                        // from the control order; AjoutLigneOperation places each element into its
                        // control explicitly.
                        string[] laLigne = { _numLigne.ToString(), _Designation, _Reference, _UnitPrice, _QTCmd, _Remise, _Montant, _NumLot, _DateFabriq, _DatePeremp, _NumControle, _CodeMat, _TypeMat, _NomDepot };
                        AjoutLigneOperation(_numLigne, laLigne);
                        _numLigne += 1;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Compta Mat : Ligne entree", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Builds one line panel from a 14-element array and appends it to itmDetEntree. The
        /// children are added in a fixed order that ManipEntree and the line handlers rely on: the
        /// visible ones are number, designation, reference, price, quantity, lot, two dates, then
        /// the amount and five width-0 fields carrying discount, NumControle, code, type and depot.
        /// lesData[0] is not read; _numOrdre supplies the number.
        /// </summary>
        private void AjoutLigneOperation(int _numOrdre, string[] lesData)
        {
            try
            {
                // Pads the order number to three digits for both the control names and the
                // displayed number: 7 becomes "007", 42 becomes "042", 120 stays "120".
                string soit = _numOrdre > 99 ? _numOrdre.ToString() : _numOrdre > 9 ? "0" + _numOrdre : "00" + _numOrdre;
                wpItem = new WrapPanel();
                wpItem.Name = "itm" + soit;
                // Even rows take lbTotalHT's background and odd rows stay transparent;
                // wpItem_LostFocus restores the same pattern after highlighting.
                wpItem.Background = _numOrdre % 2 == 0 ? lbTotalHT.Background : Brushes.Transparent;
                wpItem.GotFocus += new RoutedEventHandler(wpItem_GotFocus);
                wpItem.LostFocus += new RoutedEventHandler(wpItem_LostFocus);
                wpItem.PreviewKeyUp += new KeyEventHandler(wpItem_PreviewKeyUp);

                tbNumOrdre = new TextBox();
                tbNumOrdre.Name = "tbNumLigne" + soit;
                tbNumOrdre.Width = 30;
                tbNumOrdre.BorderBrush = Brushes.LightGray;
                tbNumOrdre.HorizontalContentAlignment = HorizontalAlignment.Right;
                tbNumOrdre.VerticalContentAlignment = VerticalAlignment.Center;
                tbNumOrdre.Background = Brushes.Transparent;
                tbNumOrdre.BorderThickness = new Thickness(0,0,1,1);
                tbNumOrdre.MaxHeight = 60;
                // The number cell is read-only but focusable, so keyboard navigation moves focus
                // onto it.
                tbNumOrdre.IsReadOnly = true;
                tbNumOrdre.Text = soit;
                wpItem.Children.Add(tbNumOrdre);

                cbDesignation = new ComboBox();
                cbDesignation.Name = "cbDesignationMat" + soit;
                cbDesignation.Width = 151;
                cbDesignation.BorderBrush = Brushes.LightGray;
                cbDesignation.VerticalContentAlignment = VerticalAlignment.Center;
                cbDesignation.IsEditable = true;
                cbDesignation.Background = Brushes.Transparent;
                cbDesignation.BorderThickness = new Thickness(0, 0, 1, 1);
                cbDesignation.MaxHeight = 60;
                cbDesignation.LostFocus += new RoutedEventHandler(cbMatiere_LostFocus);
                cbDesignation.Text = lesData[1];
                // Text is set before ItemsSource, and the combo is editable, so a stored
                // designation is shown even if it no longer matches a material.
                cbDesignation.ItemsSource = mesMatiere.AsDataView();
                cbDesignation.DisplayMemberPath = "DescripMat";
                wpItem.Children.Add(cbDesignation);

                tbReference = new TextBox();
                tbReference.Name = "tbReferenceMat" + soit;
                tbReference.Width = 110;
                tbReference.BorderBrush = Brushes.LightGray;
                tbReference.VerticalContentAlignment = VerticalAlignment.Center;
                tbReference.Background = Brushes.Transparent;
                tbReference.BorderThickness = new Thickness(0, 0, 1, 1);
                tbReference.MaxHeight = 60;
                tbReference.GotFocus += new RoutedEventHandler(tbReference_GotFocus);
                tbReference.LostFocus += new RoutedEventHandler(tbReference_LostFocus);
                // Reference entry starts locked; cbMatiere_LostFocus unlocks it when the
                // designation is left empty, allowing lookup by reference or code instead.
                tbReference.IsReadOnly = true;
                tbReference.TextWrapping = TextWrapping.Wrap;
                tbReference.Text = lesData[2];
                wpItem.Children.Add(tbReference);

                tbPrixUnitaire = new TextBox();
                tbPrixUnitaire.Name = "tbPrixUnitaireMat" + soit;
                tbPrixUnitaire.Width = 70;
                tbPrixUnitaire.BorderBrush = Brushes.LightGray;
                tbPrixUnitaire.HorizontalContentAlignment = HorizontalAlignment.Right;
                tbPrixUnitaire.VerticalContentAlignment = VerticalAlignment.Center;
                tbPrixUnitaire.Background = Brushes.Transparent;
                tbPrixUnitaire.BorderThickness = new Thickness(0, 0, 1, 1);
                tbPrixUnitaire.MaxHeight = 60;
                tbPrixUnitaire.LostFocus += new RoutedEventHandler(tbPrixQuantRemizMat_LostFocus);
                tbPrixUnitaire.Text = lesData[3];
                wpItem.Children.Add(tbPrixUnitaire);

                tbQuantite = new TextBox();
                tbQuantite.Name = "tbQTCmdMat" + soit;
                tbQuantite.Width = 60;
                tbQuantite.BorderBrush = Brushes.LightGray;
                tbQuantite.HorizontalContentAlignment = HorizontalAlignment.Right;
                tbQuantite.VerticalContentAlignment = VerticalAlignment.Center;
                tbQuantite.Background = Brushes.Transparent;
                tbQuantite.BorderThickness = new Thickness(0, 0, 1, 1);
                tbQuantite.MaxHeight = 60;
                tbQuantite.LostFocus += new RoutedEventHandler(tbPrixQuantRemizMat_LostFocus);
                tbQuantite.PreviewKeyUp += new KeyEventHandler(wpQtRemz_PreviewKeyUp);
                tbQuantite.Text = lesData[4];
                wpItem.Children.Add(tbQuantite);


                tbNumLot = new TextBox();
                tbNumLot.Name = "tbNumLotMat" + soit;
                tbNumLot.Width = 70;
                tbNumLot.BorderBrush = Brushes.LightGray;
                tbNumLot.VerticalContentAlignment = VerticalAlignment.Center;
                tbNumLot.Background = Brushes.Transparent;
                tbNumLot.BorderThickness = new Thickness(0, 0, 1, 1);
                tbNumLot.MaxHeight = 60;
                tbNumLot.Text = lesData[7];
                wpItem.Children.Add(tbNumLot);

                dpDateFabriq = new DatePicker();
                dpDateFabriq.Name = "dpDateFabriqMat" + soit;
                dpDateFabriq.Width = 95;
                dpDateFabriq.BorderBrush = Brushes.LightGray;
                dpDateFabriq.VerticalContentAlignment = VerticalAlignment.Center;
                dpDateFabriq.Background = Brushes.Transparent;
                dpDateFabriq.BorderThickness = new Thickness(0, 0, 1, 1);
                dpDateFabriq.MaxHeight = 60;
                dpDateFabriq.PreviewKeyUp += new KeyEventHandler(wpDate_PreviewKeyUp);
                dpDateFabriq.Text = lesData[8];
                wpItem.Children.Add(dpDateFabriq);

                dpDatePeremp = new DatePicker();
                dpDatePeremp.Name = "dpDatePerempMat" + soit;
                dpDatePeremp.Width = 95;
                dpDatePeremp.BorderBrush = Brushes.LightGray;
                dpDatePeremp.VerticalContentAlignment = VerticalAlignment.Center;
                dpDatePeremp.Background = Brushes.Transparent;
                dpDatePeremp.BorderThickness = new Thickness(0, 0, 1, 1);
                dpDatePeremp.MaxHeight = 60;
                dpDatePeremp.PreviewKeyUp += new KeyEventHandler(wpDate_PreviewKeyUp);
                dpDatePeremp.Text = lesData[9];
                wpItem.Children.Add(dpDatePeremp);


                tbMotant = new TextBox();
                tbMotant.Name = "tbMontantMat" + soit;
                // The amount box has width 0: it stays child 8 and keeps its handlers, but is not
                // visible to the user.
                tbMotant.Width = 0;
                tbMotant.BorderBrush = Brushes.LightGray;
                tbMotant.HorizontalContentAlignment = HorizontalAlignment.Right;
                tbMotant.VerticalContentAlignment = VerticalAlignment.Center;
                tbMotant.Background = Brushes.Transparent;
                tbMotant.BorderThickness = new Thickness(0, 0, 1, 1);
                tbMotant.MaxHeight = 60;
                // Because the handler is attached before Text is set, loading a row fires
                // tbMontantMat_TextChanged, which then only refreshes the label from the running
                // _montTotalHT.
                tbMotant.TextChanged += new TextChangedEventHandler(tbMontantMat_TextChanged);
                // Focus landing on this hidden box acts as "end of row": tbMontant_GotFocus moves
                // to or creates the next row.
                tbMotant.GotFocus += new RoutedEventHandler(tbMontant_GotFocus);
                tbMotant.IsReadOnly = true;
                tbMotant.Text = lesData[6];
                wpItem.Children.Add(tbMotant);

                // Width-0 fields carry data the save needs without showing it: discount (9),
                // NumControle (10), material code (11), type (12) and depot (13).
                tbRemise = new TextBox();
                tbRemise.Name = "tbRemiseMat" + soit;
                tbRemise.Width = 0;
                tbRemise.Text = lesData[5];
                wpItem.Children.Add(tbRemise);
                tbNumControle = new TextBox();
                tbNumControle.Name = "tbNumControleMat" + soit;
                tbNumControle.Width = 0;
                tbNumControle.Text = lesData[10];
                wpItem.Children.Add(tbNumControle);

                tbCodeMat = new TextBox();
                tbCodeMat.Name = "tbCodeMatMat" + soit;
                tbCodeMat.Width = 0;
                tbCodeMat.Text = lesData[11];
                wpItem.Children.Add(tbCodeMat);

                tbTypeMat = new TextBox();
                tbTypeMat.Name = "tbTypeMatMat" + soit;
                tbTypeMat.Width = 0;
                tbTypeMat.Text = lesData[12];
                wpItem.Children.Add(tbTypeMat);

                tbNomDepot = new TextBox();
                tbNomDepot.Name = "tbNomDepotMat" + soit;
                tbNomDepot.Width = 0;
                tbNomDepot.Text = lesData[13];
                wpItem.Children.Add(tbNomDepot);

                itmDetEntree.Children.Add(wpItem);

                // Only in insert or edit mode does a new row take focus, so loading a stored entry
                // does not move focus.
                if (!string.IsNullOrEmpty(codeModif))
                {
                    cbDesignation.Focus();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Compta Mat : Ajout ligne", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Rebuilds the header WHERE clause from the chosen field and typed value, refills the
        /// header table and rebinds the grid, panels, navigator and total. With _filtr false the
        /// value box is cleared and the previous clause is kept unless _isTous is set.
        /// </summary>
        private void ChargerIN(bool _filtr)
        {
            try
            {
                filtre = _filtr;
                string _SoitVar = cbVariableFiltre.Text;
                bool _SoitNum = false;
                if (!_filtr)
                {// on filtre pas
                    _where = _isTous ? "" : _where;
                    tbValeurFiltre.Text = "";
                }
                else
                {
                    // When _andor is empty the previous clause is discarded; otherwise its text
                    // without "where" is kept to chain another condition.
                    _wher1 = string.IsNullOrEmpty(_andor) ? "" : _where.Replace("where", "");
                    _where = "";

                    // The value is upper-cased and apostrophes are doubled before it goes into a
                    // quoted literal.
                    string _SoitVal = tbValeurFiltre.Text.ToUpper().Replace("'", "''");
                    // Maps the visible field label to a column; date columns are wrapped in
                    // DateValue so the time part is ignored, and an unknown label falls back to
                    // NumEntree.
                    string _SoitCdv = _SoitVar == "Numéro" ? "NumEntree" : _SoitVar == "Ref PV" ? "NumPV" : _SoitVar == "Date entree" ? "DateValue(DateEntree)" : _SoitVar == "Date arrivage" ? "DateValue(DateArivEntree)" : _SoitVar == "Fournisseur" ? "CodeFournis" : _SoitVar == "Conditions" ? "CondiPaieFournis" : _SoitVar == "Ref arrivage" ? "RefArrivage" : _SoitVar == "Valeur" ? "TotalHT" : _SoitVar == "Mois" ? "Periode" : _SoitVar == "Trimestre" ? "Trimestre" : _SoitVar == "Semestre" ? "Semestre" : _SoitVar == "Exercice" ? "Exercice" : _SoitVar == "Creé Par" ? "EntAjouterPar" : _SoitVar == "Modifié Par" ? "EntModifierPar" : "NumEntree";
                    string _SoitDebut = _SoitVal;
                    string _SoitComp = "=";
                    // Comparison signs are stripped from the value; the original text kept in
                    // _SoitDebut decides the operator later.
                    _SoitVal = _SoitVal.Replace("=", "").Replace("<", "").Replace(">", "");
                    // on teste si on a une date
                    if (_SoitCdv.Contains("Date"))
                    {
                        DateTime _SoitDate = DateTime.Today;
                        string _SoitMois = _SoitVal, _SoirJour = "01";
                        if (_SoitVal.Length > 2)
                        {
                            try
                            { _SoitDate = DateTime.Parse(_SoitVal); }
                            catch (Exception) { }

                            _SoitMois = _SoitDate.Month.ToString();

                            _SoirJour = _SoitDate.Day.ToString();
                        }
                        _SoitMois = !string.IsNullOrEmpty(_SoitMois) ? _SoitMois : _SoitDate.Month.ToString();
                        // The literal uses the #month/day/year# form that Access expects
                        // regardless of the display culture.
                        _SoitVal = "#" + _SoitMois + "/" + _SoirJour + "/" + _SoitDate.Year + "#";
                    }
                    else if(_SoitCdv.ToLower().Contains("remise") || _SoitCdv.ToLower().Contains("dure") || _SoitCdv.ToLower().Contains("delai") || _SoitCdv.ToLower().Contains("reclam") || _SoitCdv.ToLower().Contains("taxe"))
                    {
                        _SoitVal = NombreSql(_SoitVal.Replace(",","."));
                        _SoitComp = "=";
                    }
                    else
                    {
                        // Other columns use LIKE with wildcards on both sides, since _SoitNum is
                        // always false here.
                        _SoitVal = _SoitNum ? "'" + _SoitVal + "'" : "'%" + _SoitVal + "%'";
                        _SoitComp = " like ";
                    }
                    // "<" or ">" typed in the value replaces the operator, with "=" appended when
                    // present: ">=" on a date gives DateValue(DateEntree)>=#m/d/yyyy#.
                    if (_SoitDebut.Contains("<") || _SoitDebut.Contains(">"))
                    {
                        _SoitComp = _SoitDebut.Contains("<") ? "<" : "";
                        _SoitComp = _SoitDebut.Contains(">") ? ">" : _SoitComp;
                        _SoitComp = _SoitComp + (_SoitDebut.Contains("=") ? "=" : "");
                    }
                    _where = _SoitCdv + _SoitComp + _SoitVal;
                    // The supplier filter matches either the code or the name with the same
                    // pattern.
                    _where = _SoitCdv != "CodeFournis" ? _where : "(CodeFournis like " + _SoitVal + " or NomFournis like " + _SoitVal + ")";
                    _where = " where " + _wher1 + _andor + _where;
                    // Any "|" left in the clause is turned into "where" before the query is built.
                    _where = _where.Replace("|", "where");
                }
                // _andor is reset after each run, so chaining applies to one filter at a time.
                _andor = "";
                string _requete = "select * from tb_Entree " + _where + " order by NumEntree";
                Conn.ConnectionString = StrConn;
                Conn.Open();
                dsEntreeBis.Clear();
                MyAdapter.SelectCommand = new OleDbCommand(_requete, Conn);
                MyAdapter.Fill(dsEntreeBis, "tb_Entree");
                mesEntree = dsEntreeBis.Tables["tb_Entree"];
                Conn.Close();
                dgListe.ItemsSource = mesEntree.AsDataView();
                spCorps.DataContext = dgListe.ItemsSource;
                brReference.DataContext = dgListe.ItemsSource;
                tbCondiPaieFournis.DataContext = dgListe.ItemsSource;
                myNav = CollectionViewSource.GetDefaultView(dgListe.ItemsSource);
                _ValCATotal = 0;
                // Same TotalHT sum as ChargerEntree, but the result is formatted with the
                // configured precision.
                foreach (DataRowView item in dgListe.ItemsSource)
                {
                    _ValCATotal += double.Parse(item["TotalHT"].ToString());
                }
                lbNbrEnrg.Content = "Enregistrement : " + dgListe.Items.Count;
                tbQtValCATotal.Content = _ValCATotal.ToString(_getFonct.format(_ValCATotal.ToString(), _decimal));
            }
            catch (Exception ex)
            {
                Conn.Close();
                MessageBox.Show(ex.Message, "Compta Mat : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void tbNomFournis_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Tab or Enter in the supplier search box moves focus to the name combo.
            if (e.Key == Key.Tab || e.Key == Key.Enter)
            {
                cbNomFournis.Focus();
            }
        }
        /// <summary>
        /// In insert or edit mode, narrows the supplier list to rows whose code or name contains
        /// the typed text, ignoring case; empty text restores the full list. Both combos share the
        /// source so their indexes match.
        /// </summary>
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
                        var _infFrn = from _inf in mesFournis.AsEnumerable() where _inf.Field<string>("CodeFournis").ToUpper().Contains(tbNomFournis.Text.ToUpper()) || _inf.Field<string>("NomFournis").ToUpper().Contains(tbNomFournis.Text.ToUpper()) select _inf;
                        cbNomFournis.ItemsSource = _infFrn.AsDataView();
                    }
                    cbCodeFournis.ItemsSource = cbNomFournis.ItemsSource;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Compta Mat : Recherche", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void lbFournisseur_GotFocus(object sender, RoutedEventArgs e)
        {
            tbNomFournis.Focus();
        }
        private void btQReference_Click(object sender, RoutedEventArgs e)
        {
            brReference.Visibility = Visibility.Collapsed;
        }
        private void tbDureLivFournis_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void btRefFournis_Click(object sender, RoutedEventArgs e)
        {
            brReference.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Highlights the focused row in LightCyan; the shared wpItem field is repointed to the row
        /// that received focus.
        /// </summary>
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
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Compta Mat", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Recomputes the row's 1-based position to restore the even/odd background set in
        /// AjoutLigneOperation.
        /// </summary>
        private void wpItem_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                wpItem = sender as WrapPanel;
                _numOrdre = itmDetEntree.Children.IndexOf(wpItem) + 1;
                wpItem.Background = _numOrdre % 2 == 0 ? lbTotalHT.Background : Brushes.Transparent;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Compta Mat", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// On leaving the designation, looks up the material by exact description. A match fills
        /// the reference and the hidden code, type (from NatureMat) and depot, resets lot and
        /// dates, defaults price to 0 and discount to 0, and when quantity is empty sets it to 1
        /// and computes the amount. An empty designation unlocks the reference box instead.
        /// </summary>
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
                    // With no exact description match nothing is changed, and a row without a
                    // hidden code is skipped by ManipEntree.
                    var _infMat = from _item in mesMatiere.AsEnumerable() where _item.Field<string>("DescripMat") == cbDesignation.Text select _item;
                    if (_infMat.Count() > 0)
                    {
                        tbReference = wpItem.Children[2] as TextBox;
                        tbReference.Text = _infMat.ElementAt(0)["RefMat"].ToString();
                        tbReference.IsReadOnly = true;
                        tbPrixUnitaire = wpItem.Children[3] as TextBox;
                        tbPrixUnitaire.Text = string.IsNullOrEmpty(tbPrixUnitaire.Text) ? "0" : !_getFonct.IsFloat(tbPrixUnitaire.Text) ? "0" : tbPrixUnitaire.Text;
                        tbRemise = wpItem.Children[9] as TextBox;
                        tbRemise.Text = "0";
                        tbCodeMat = wpItem.Children[11] as TextBox;
                        tbCodeMat.Text = _infMat.ElementAt(0)["CodeMat"].ToString();
                        tbTypeMat = wpItem.Children[12] as TextBox;
                        tbTypeMat.Text = _infMat.ElementAt(0)["NatureMat"].ToString();
                        tbNomDepot = wpItem.Children[13] as TextBox;
                        tbNomDepot.Text = _infMat.ElementAt(0)["DepotMat"].ToString();

                        tbNumLot = wpItem.Children[5] as TextBox;
                        tbNumLot.Text = "";
                        dpDateFabriq = wpItem.Children[6] as DatePicker;
                        dpDateFabriq.Text = "";
                        dpDatePeremp = wpItem.Children[7] as DatePicker;
                        dpDatePeremp.Text = "";
                        tbQuantite = wpItem.Children[4] as TextBox;
                        if (string.IsNullOrEmpty(tbQuantite.Text))
                        {
                            tbQuantite.Text = "1";
                            tbMotant = wpItem.Children[8] as TextBox;
                            // Amount = price × quantity, e.g. 250 × 1 = 250; writing it fires
                            // tbMontantMat_TextChanged, which refreshes the header total.
                            _PrixUnitaire = double.Parse(tbPrixUnitaire.Text.Replace(" ", ""));
                            _Quantite = double.Parse(tbQuantite.Text.Replace(" ", ""));
                            _montItemHT = _PrixUnitaire * _Quantite;
                            tbMotant.Text = _montItemHT.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Erreur 1 : " + ex.Message, "Compta Mat ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Down or Enter moves to the next row's number cell, Up to the previous one. F5 marks the
        /// row for removal: quantity "0" and Height 0, which the insert loop skips and the update
        /// loop turns into a line deletion.
        /// </summary>
        private void wpItem_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Down || e.Key == Key.Enter)
                {
                    wpItem = sender as WrapPanel;
                    _numOrdre = itmDetEntree.Children.IndexOf(wpItem) + 1;
                    if (_numOrdre != itmDetEntree.Children.Count)
                    {
                        wpItem = itmDetEntree.Children[_numOrdre] as WrapPanel;
                        tbNumOrdre = wpItem.Children[0] as TextBox;
                        tbNumOrdre.Focus();
                    }
                }
                if (e.Key == Key.Up)
                {
                    wpItem = sender as WrapPanel;
                    _numOrdre = itmDetEntree.Children.IndexOf(wpItem);
                    if (_numOrdre != 0)
                    {
                        wpItem = itmDetEntree.Children[_numOrdre - 1] as WrapPanel;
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
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Compta Mat ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Enter in a quantity box behaves like reaching the row's amount: it moves to or creates
        /// the next row.
        /// </summary>
        private void wpQtRemz_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                tbMontant_GotFocus(sender, e);
            }
        }
        /// <summary>
        /// Shared by price and quantity boxes in insert or edit mode. Empty price becomes 0 and
        /// empty quantity 1, the quantity is reformatted with the configured precision, and the
        /// amount is recomputed with current-culture parsing, e.g. 3 × 1500 = 4500.
        /// </summary>
        private void tbPrixQuantRemizMat_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(codeModif))
                {
                    tbQuantite = sender as TextBox;
                    wpItem = tbQuantite.Parent as WrapPanel;
                    tbPrixUnitaire = wpItem.Children[3] as TextBox;
                    tbPrixUnitaire.Text = string.IsNullOrEmpty(tbPrixUnitaire.Text) ? "0" : tbPrixUnitaire.Text;
                    tbQuantite = wpItem.Children[4] as TextBox;
                    tbQuantite.Text = string.IsNullOrEmpty(tbQuantite.Text) ? "1" : tbQuantite.Text;
                    tbMotant = wpItem.Children[8] as TextBox;
                    _PrixUnitaire = double.Parse(tbPrixUnitaire.Text.Replace(" ", ""));
                    _Quantite = double.Parse(tbQuantite.Text.Replace(" ", ""));
                    tbQuantite.Text = _Quantite.ToString(_getFonct.format(_Quantite.ToString(), _decimal));
                    _montItemHT = _PrixUnitaire * _Quantite;
                    tbMotant.Text = _montItemHT.ToString();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Compta Mat ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Enter on either date, or Tab on the expiry picker (name containing "remp"), moves focus
        /// to the hidden amount box, which then advances to the next row.
        /// </summary>
        private void wpDate_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            dpDatePeremp = sender as DatePicker;
            wpItem = dpDatePeremp.Parent as WrapPanel;
            if (e.Key == Key.Enter)
            {
                wpItem.Children[8].Focus();
            }
            if (e.Key == Key.Tab && dpDatePeremp.Name.Contains("remp"))
            {
                wpItem.Children[8].Focus();
            }
        }
        /// <summary>
        /// Treats focus on a row's amount as the end of that row. _numOrdre is the row's 1-based
        /// position, i.e. the index of the next row. With three rows and focus in row 3, 3 ≥ 3 and
        /// a row numbered 4 is appended if the designation is filled. With focus in row 2 and row 3
        /// collapsed by F5, _isSupEnd is true and the new row is numbered 3. Otherwise the next
        /// row's designation gets focus.
        /// </summary>
        private void tbMontant_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                tbMotant = sender as TextBox;
                wpItem = tbMotant.Parent as WrapPanel;
                _numOrdre = itmDetEntree.Children.IndexOf(wpItem) + 1;
                _isSupEnd = false;
                if (_numOrdre == itmDetEntree.Children.Count - 1)
                {
                    WrapPanel wpTmp = itmDetEntree.Children[_numOrdre] as WrapPanel;
                    _isSupEnd = wpTmp.Height == 0 ? true : false;
                }
                if (_numOrdre >= itmDetEntree.Children.Count || _isSupEnd)
                {
                    cbDesignation = wpItem.Children[1] as ComboBox;
                    if (!string.IsNullOrEmpty(cbDesignation.Text))
                    {
                        _numOrdre = itmDetEntree.Children.Count;
                        _numOrdre += (_isSupEnd ? 0 : 1);
                        string[] laLigne = { _numOrdre.ToString(), "", "", "", "", "", "", "", "", "", "", "", "", "" };
                        AjoutLigneOperation(_numOrdre, laLigne);
                    }
                }
                else
                {
                    wpItem = itmDetEntree.Children[_numOrdre] as WrapPanel;
                    cbDesignation = wpItem.Children[1] as ComboBox;
                    cbDesignation.Focus();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Compta Mat : Ajout ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// In insert or edit mode recomputes the header total from every row's amount, collapsed
        /// rows included. The total is always written in figures and in words. When it has a comma
        /// decimal part, each side is spelled separately, e.g. "1250,5" gives words for 1250, "
        /// virgule ", words for 5, then the currency.
        /// </summary>
        private void tbMontantMat_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(codeModif))
                {
                    _montTotalHT = 0;
                    foreach (var item in itmDetEntree.Children)
                    {
                        wpItem = item as WrapPanel;
                        tbMotant = wpItem.Children[8] as TextBox;
                        _montTotalHT += double.Parse(string.IsNullOrEmpty(tbMotant.Text) ? "0" : tbMotant.Text.Replace(" ", ""));
                    }
                }
                lbTotalHT.Content = _montTotalHT.ToString(_getFonct.format(_montTotalHT.ToString(), _decimal));
                if (_decimal > 0 && _montTotalHT.ToString().Contains(","))
                {
                    char[] MyChar = { ',' };
                    string[] NewString = _montTotalHT.ToString().Replace(" ", "").Split(MyChar);
                    lbTotalHTLettre.Content = _getFonct.MontantLettre(NewString[0]) + " virgule " + _getFonct.MontantLettre(NewString[1]) + " " + _deviz;
                }
                else
                {
                    lbTotalHTLettre.Content = _getFonct.MontantLettre(_montTotalHT.ToString()) + " " + _deviz;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Compta Mat ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// A locked reference box passes focus straight on to the price.
        /// </summary>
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
        /// <summary>
        /// When the reference box is unlocked, a typed value is matched against RefMat or CodeMat
        /// without case, and a match fills the row exactly as a designation match does.
        /// </summary>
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
                        var _infMat = from _item in mesMatiere.AsEnumerable() where _item.Field<string>("RefMat").ToUpper() == tbReference.Text.ToUpper() || _item.Field<string>("CodeMat").ToUpper() == tbReference.Text.ToUpper() select _item;
                        if (_infMat.Count() > 0)
                        {
                            cbDesignation = wpItem.Children[1] as ComboBox;
                            cbDesignation.Text = _infMat.ElementAt(0)["DescripMat"].ToString();
                            tbReference = wpItem.Children[2] as TextBox;
                            tbReference.Text = _infMat.ElementAt(0)["RefMat"].ToString();
                            tbPrixUnitaire = wpItem.Children[3] as TextBox;
                            tbPrixUnitaire.Text = string.IsNullOrEmpty(tbPrixUnitaire.Text) ? "0" : !_getFonct.IsFloat(tbPrixUnitaire.Text) ? "0" : tbPrixUnitaire.Text;
                            tbRemise = wpItem.Children[9] as TextBox;
                            tbRemise.Text = "0";
                            tbCodeMat = wpItem.Children[11] as TextBox;
                            tbCodeMat.Text = _infMat.ElementAt(0)["CodeMat"].ToString();
                            tbTypeMat = wpItem.Children[12] as TextBox;
                            tbTypeMat.Text = _infMat.ElementAt(0)["NatureMat"].ToString();
                            tbNomDepot = wpItem.Children[13] as TextBox;
                            tbNomDepot.Text = _infMat.ElementAt(0)["DepotMat"].ToString();

                            tbNumLot = wpItem.Children[5] as TextBox;
                            tbNumLot.Text = "";
                            dpDateFabriq = wpItem.Children[6] as DatePicker;
                            dpDateFabriq.Text = "";
                            dpDatePeremp = wpItem.Children[7] as DatePicker;
                            dpDatePeremp.Text = "";
                            tbQuantite = wpItem.Children[4] as TextBox;
                            if (string.IsNullOrEmpty(tbQuantite.Text))
                            {
                                tbQuantite.Text = "1";
                                tbMotant = wpItem.Children[8] as TextBox;
                                _PrixUnitaire = double.Parse(tbPrixUnitaire.Text.Replace(" ", ""));
                                _Quantite = double.Parse(tbQuantite.Text.Replace(" ", ""));
                                _montItemHT = _PrixUnitaire * _Quantite;
                                tbMotant.Text = _montItemHT.ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Erreur 2 : " + ex.Message, "Compta Mat ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void tbNumLot_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Switches to insert mode. Moving past the last record leaves the bound header fields with
        /// no current item, so they show nothing. The number is generated from mesNumEnt with the
        /// "EN000000" pattern when automatic numbering is on. The grid is disabled before the
        /// number is written, so LoadLigneEntree skips rebuilding and the single blank row stays.
        /// </summary>
        private void btAjout_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                myNav.MoveCurrentToLast();
                _drNum = "";
                myNav.MoveCurrentToNext();
                if (varsGlobe._isNumAuto.ToLower() == "true" || varsGlobe._isNumAuto == "1")
                {
                    _drNum = _getFonct.NewNumAuto(mesNumEnt, "NumEntree", "EN000000");
                }
                itmDetEntree.Children.Clear();
                string[] laLigne = { "1", "", "", "", "", "", "", "", "", "", "", "", "", "" };
                AjoutLigneOperation(1, laLigne);
                dgListe.IsEnabled = false;
                tbNumEntree.Text = _drNum;
                codeModif = "I";
                cbNumPV.Text = "";
                // The picker receives today's date as a full date-time string.
                dpDateEntree.Text = DateTime.Today.ToString();
                dpDateArivEntree.Text = "";
                tbCondiPaieFournis.Text = "";
                tbRefArrivage.Text = "";
                lbTotalHT.Content = "0";
                tbObsOrdonnateur.Text = "Observations ordonnateur";
                tbObsGestionnaire.Text = "Observations gestionnaire";
                cbCodeFournis.SelectedIndex = -1;
                btEnregistrer.IsEnabled = true;
                btAnnuler.IsEnabled = true;
                // Without an automatic number the user must type one, so focus goes to the number
                // box; otherwise it goes to the report number.
                if (string.IsNullOrEmpty(_drNum))
                {
                    tbNumEntree.Focus();
                }
                else
                {
                    cbNumPV.Focus();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Compta Mat : Nouvelle entrée ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Clears the placeholder text of the two observation boxes on focus; boxes are told apart
        /// by names containing "rdo" or "naire".
        /// </summary>
        private void tbObservationEntree_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox _SoitObj = sender as TextBox;
            if (_SoitObj.Name.Contains("rdo"))
            {
                _SoitObj.Text = _SoitObj.Text == "Observations ordonnateur" ? "" : _SoitObj.Text;
            }
            if (_SoitObj.Name.Contains("naire"))
            {
                _SoitObj.Text = _SoitObj.Text == "Observations gestionnaire" ? "" : _SoitObj.Text;
            }
        }
        /// <summary>
        /// Puts the placeholder back when an observation box is left empty.
        /// </summary>
        private void tbObservationEntree_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox _SoitObj = sender as TextBox;
            if (_SoitObj.Name.Contains("rdo"))
            {
                _SoitObj.Text = string.IsNullOrEmpty(_SoitObj.Text) ? "Observations ordonnateur" : _SoitObj.Text;
            }
            if (_SoitObj.Name.Contains("naire"))
            {
                _SoitObj.Text = string.IsNullOrEmpty(_SoitObj.Text) ? "Observations gestionnaire" : _SoitObj.Text;
            }
        }
        /// <summary>
        /// Allows editing only when the entry's number is not in mesCodeJrnl. Moving to the
        /// previous record and back to the saved position re-pushes the current row into the bound
        /// controls before codeModif becomes "U".
        /// </summary>
        private void btModif_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool isEnreg = false;
                foreach (var item in mesCodeJrnl.AsEnumerable())
                {
                    if (item["NumMouv"].ToString() == tbNumEntree.Text)
                    {
                        isEnreg = true;
                        break;
                    }
                }
                if (!isEnreg)
                {// tu peux modifier car pas encore encodé
                    dgIndexBis = dgIndex;
                    myNav.MoveCurrentToPrevious();
                    myNav.MoveCurrentToPosition(dgIndexBis);
                    codeModif = "U";
                    btEnregistrer.IsEnabled = true;
                }
                else
                { MessageBox.Show("Impossible de modifier cette entrée car elle est encodée dans le journal des mouvements", "Compta Mat : Modifiacation", MessageBoxButton.OK, MessageBoxImage.Warning); }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Compta Mat : Modifiacation ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Opens the reception report, supplier and material windows without waiting for them.
        /// </summary>
        private void btReception_Click(object sender, RoutedEventArgs e)
        {
            PVReception _PVReceptionOn = new PVReception();
            _PVReceptionOn.Show();
        }
        private void btFournisseur_Click(object sender, RoutedEventArgs e)
        {
            Fournisseur _PVReceptionOn = new Fournisseur();
            _PVReceptionOn.Show();
        }
        private void btMatiere_Click(object sender, RoutedEventArgs e)
        {
            Matiere _PVReceptionOn = new Matiere();
            _PVReceptionOn.Show();
        }
        /// <summary>
        /// Every change of the entry number, from navigation or typing, rebuilds the line panel;
        /// errors here are ignored.
        /// </summary>
        private void tbNumEntree_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                LoadLigneEntree(tbNumEntree.Text);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// After confirmation, deletes the entry through ManipEntree("D") unless its number is in
        /// mesCodeJrnl. The result text is shown even on failure, and an error message beginning
        /// with "Cela" is replaced by an explanation about journal links.
        /// </summary>
        private void btSuppr_Click(object sender, RoutedEventArgs e)
        {
            String demandeMsg = "Voulez vous supprimer l'enregistrement encours ?";
            MessageBoxResult SoitRep = MessageBox.Show(demandeMsg, "Compta Mat : Suppression", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (SoitRep == MessageBoxResult.Yes)
            {
                bool isEnreg = false;
                foreach (var item in mesCodeJrnl.AsEnumerable())
                {
                    if (item["NumMouv"].ToString() == tbNumEntree.Text)
                    {
                        isEnreg = true;
                        break;
                    }
                }
                if (!isEnreg)
                {// tu peux supprimer car pas encore encodé
                    ManipEntree("D");
                    codeModif = "";
                    string _SoitMsg = msgManip.StartsWith("Cela") ? "Impossible de supprimer car il est lié dans le journal des entrées et sorties" : msgManip;
                    MessageBox.Show(_SoitMsg, "Compta Mat : Suppression", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                { MessageBox.Show("Impossible de modifier cette entrée car elle est encodée dans le journal des mouvements", "Compta Mat : Modifiacation", MessageBoxButton.OK, MessageBoxImage.Warning); }
            }
        }

        /// <summary>
        /// Saves according to codeModif. For "U" it asks, runs ManipEntree and returns to the
        /// edited position. For "I" it first requires number, report, arrival reference, supplier,
        /// both dates and at least one line panel. A failed save shows msgManip and leaves the mode
        /// and buttons as they were.
        /// </summary>
        private void btEnregistrer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (codeModif != "")
                {
                    if (codeModif == "U")
                    {
                        String demandeMsg = "Voulez vous porter les modifications ?";
                        MessageBoxResult SoitRep = MessageBox.Show(demandeMsg, "Compta Mat : Modification", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (SoitRep == MessageBoxResult.Yes)
                        {
                            ManipEntree("U");
                            if (!_manipOk) { MessageBox.Show(msgManip, "Compta Mat : Modification", MessageBoxButton.OK, MessageBoxImage.Error); return; }
                            btEnregistrer.IsEnabled = false;
                            dgListe.IsEnabled = true;
                            codeModif = "";
                            myNav.MoveCurrentToPosition(dgIndexBis);
                            MessageBox.Show(msgManip, "Compta Mat : Modification", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                    //ajouter
                    if (codeModif == "I")
                    {
                        String demandeMsg = "Voulez vous enregistrer ces données ?";
                        MessageBoxResult SoitRep = MessageBox.Show(demandeMsg, "Compta Mat : Ajout", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (SoitRep == MessageBoxResult.Yes)
                        {
                            if (!string.IsNullOrEmpty(tbNumEntree.Text) && !string.IsNullOrEmpty(cbNumPV.Text) && !string.IsNullOrEmpty(tbRefArrivage.Text) && !string.IsNullOrEmpty(cbNomFournis.Text) && !string.IsNullOrEmpty(dpDateArivEntree.Text) && !string.IsNullOrEmpty(dpDateEntree.Text) && itmDetEntree.Children.Count > 0)
                            {
                                ManipEntree("I");
                                if (!_manipOk) { MessageBox.Show(msgManip, "Compta Mat : Ajout", MessageBoxButton.OK, MessageBoxImage.Error); return; }
                                // After the reload only today's entries are listed and they are
                                // sorted by number, so the last row is taken as the new entry.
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
                                MessageBox.Show("Un numéro d'entrée, une date d'arrivage, les réferences PV et arrivage, un fournisseur et au moins un article sont obligatoires", "Compta Mat : Ajout", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Compta Mat : Enregistrement données", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Previous and Next snap back to the first or last record when the move leaves no current
        /// item, detected by an empty number box.
        /// </summary>
        private void btPrecedent_Click(object sender, RoutedEventArgs e)
        {
            myNav.MoveCurrentToPrevious();
            if (tbNumEntree.Text == "")
            {
                myNav.MoveCurrentToFirst();
            }
        }

        private void btSuivant_Click(object sender, RoutedEventArgs e)
        {
            myNav.MoveCurrentToNext();
            if (tbNumEntree.Text == "")
            {
                myNav.MoveCurrentToLast();
            }
        }

        /// <summary>
        /// Keeps the navigator on the selected grid row and disables saving, since a selection
        /// change means browsing.
        /// </summary>
        private void dgListe_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                btEnregistrer.IsEnabled = false;
                dgIndex = dgListe.SelectedIndex;
                myNav.MoveCurrentToPosition(dgIndex);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// The report list is bound on first focus only, from the table loaded by ChargerEntree.
        /// </summary>
        private void cbNumPV_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cbNumPV.Items.Count <= 0)
                {
                    cbNumPV.ItemsSource = mesPV.AsDataView();
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// The code combo follows the name combo by index, which works because both share one
        /// source; the matching supplier row then feeds the reference panel and the
        /// payment-conditions box.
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
                        var _infFrn = from _inf in mesFournis.AsEnumerable() where _inf.Field<string>("CodeFournis") == cbCodeFournis.Text select _inf;
                        brReference.DataContext = _infFrn.AsDataView();
                        tbCondiPaieFournis.DataContext = _infFrn.AsDataView();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Erreur : " + ex.Message);
            }
        }

        /// <summary>
        /// Reloads the signature image whenever its path text changes; a path that cannot be loaded
        /// leaves the previous image.
        /// </summary>
        private void tbCachet1_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                imgCachet1.Source = new BitmapImage(new Uri(tbCachet1.Text, UriKind.RelativeOrAbsolute));
            }
            catch (Exception)
            {
            }
        }

        private void tbCachet2_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                imgCachet2.Source = new BitmapImage(new Uri(tbCachet2.Text, UriKind.RelativeOrAbsolute));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Copies a chosen image into the hidden signature folder under a new name and stores that
        /// path in the first or second cachet box, picked by whether the button name contains "1".
        /// A failed copy is ignored and the path is still set.
        /// </summary>
        private void btCachet_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                String demandeMsg = "Voulez vous charger une signature  ?";
                MessageBoxResult SoitRep = MessageBox.Show(demandeMsg, "Compta Mat : signature", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (SoitRep == MessageBoxResult.Yes)
                {
                    OpenFileDialog op = new OpenFileDialog();
                    op.Filter = "Image Files(*.png;*.jpg; *.jpeg; *.gif; *.bmp)|*.png;*.jpg; *.jpeg; *.gif; *.bmp";
                    if (op.ShowDialog() == true)
                    {
                        Button _MonBoutonCachet = sender as Button;
                        if (!Directory.Exists(_dossierFichier))
                        {
                            Directory.CreateDirectory(_dossierFichier);
                            File.SetAttributes(_dossierFichier, FileAttributes.Hidden);
                        }
                        string _monFichier = op.FileName;
                        // The 32-hex-digit GUID prefix keeps two signatures with the same file
                        // name from overwriting each other, e.g. "sign.png" becomes
                        // "<guid>_sign.png".
                        string _adressFichier = Path.Combine(_dossierFichier, Guid.NewGuid().ToString("N") + "_" + op.SafeFileName);
                        try
                        {
                            File.Copy(_monFichier, _adressFichier, true);
                        }
                        catch (Exception) { }
                        if (_MonBoutonCachet.Name.Contains("1"))
                        {
                            tbCachet1.Text = _adressFichier;
                        }
                        else
                        { tbCachet2.Text = _adressFichier; }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Erreur survenue lors du chargement de la signature\n" + ex.Message, "Compta Mat : Chargement", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Cancelling reloads from the database, which also clears codeModif; stepping back and
        /// forward refreshes the bound fields and the line panel.
        /// </summary>
        private void btAnnuler_Click(object sender, RoutedEventArgs e)
        {
            ChargerEntree();
            dgListe.IsEnabled = true;
            btAnnuler.IsEnabled = false;
            myNav.MoveCurrentToPrevious();
            myNav.MoveCurrentToNext();
        }

        /// <summary>
        /// Loads the full supplier list on first focus, but only in insert or edit mode.
        /// </summary>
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
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Focusing the grid during an insert or edit reloads everything, which also ends that mode
        /// and discards unsaved rows.
        /// </summary>
        private void dgListe_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(codeModif))
            {
                ChargerEntree();
            }
        }

        private void btListing_Click(object sender, RoutedEventArgs e)
        {
            // The shared flag tells the journal window to show entries.
            varsGlobe._InOrOut = "In";
            JournalEntreeSortie _JournalEntreeSortieOn = new JournalEntreeSortie();
            _JournalEntreeSortieOn.Show();
        }

        /// <summary>
        /// The filter choices are added once, on first focus; their labels must match the mapping
        /// in ChargerIN.
        /// </summary>
        private void cbVariableFiltre_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cbVariableFiltre.Items.Count <= 0)
                {
                    cbVariableFiltre.Items.Add("Tous");
                    cbVariableFiltre.Items.Add("Numéro");
                    cbVariableFiltre.Items.Add("Ref PV");
                    cbVariableFiltre.Items.Add("Date entree");
                    cbVariableFiltre.Items.Add("Fournisseur");
                    cbVariableFiltre.Items.Add("Date arrivage");
                    cbVariableFiltre.Items.Add("Conditions");
                    cbVariableFiltre.Items.Add("Ref arrivage");
                    cbVariableFiltre.Items.Add("Valeur");
                    cbVariableFiltre.Items.Add("Mois");
                    cbVariableFiltre.Items.Add("Trimestre");
                    cbVariableFiltre.Items.Add("Semestre");
                    cbVariableFiltre.Items.Add("Exercice");
                    cbVariableFiltre.Items.Add("Creé Par");
                    cbVariableFiltre.Items.Add("Modifié Par");
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// "Tous" sets _isTous, so ChargerIN runs with an empty clause and lists every entry, not
        /// only today's.
        /// </summary>
        private void btFiltrer_Click(object sender, RoutedEventArgs e)
        {
            if (cbVariableFiltre.Text != "Tous")
            {
                ChargerIN(true);
            }
            else
            { _isTous = true; ChargerIN(false); }
        }

        private void tbValeurFiltre_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                btFiltrer_Click(sender, e);
            }
        }

        /// <summary>
        /// Quick search is a "Numéro" filter, so it finds entries whose number contains the text.
        /// </summary>
        private void btRecherche_Click(object sender, RoutedEventArgs e)
        {
            cbVariableFiltre.Text = "Numéro";
            tbValeurFiltre.Text = tbRecherche.Text;
            btFiltrer_Click(sender, e);
        }

        private void tbRecherche_GotFocus(object sender, RoutedEventArgs e)
        {
            if (tbRecherche.Text.Equals("Votre recherche ici !!!"))
            {
                tbRecherche.Text = "";
            }
        }
        private void tbRecherche_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tbRecherche.Text))
            {
                tbRecherche.Text = "Votre recherche ici !!!";
            }
        }
        private void tbRecherche_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                btRecherche_Click(sender, e);
            }
        }

        /// <summary>
        /// Prints the current entry as many times as tbNbrFact says (1 when it is not numeric).
        /// With automatic printing on, no dialog or confirmation is shown. The supplier's details
        /// come from mesFournis by code; with no matching supplier ElementAt(0) throws and the
        /// error is shown.
        /// </summary>
        private void btImprimer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PrintDialog printDlg = new PrintDialog();
                int _SoitdecompteNbr = _getFonct.IsNumeric(tbNbrFact.Text) ? int.Parse(tbNbrFact.Text) : 1;
                string _Soitlenum = tbNumEntree.Text;
                // Totals in figures and words plus both observations, in the positional order
                // documentImpressionOrdre reads.
                string[] _SoitUnInfo = { lbTotalHT.Content.ToString(), lbTotalHTLettre.Content.ToString(), tbObsOrdonnateur.Text, tbObsGestionnaire.Text ,"","" };
                var _infStruc = from _cl in mesFournis.AsEnumerable() where _cl.Field<string>("CodeFournis") == cbCodeFournis.Text select _cl;
                // Positional header data for the printed document: number, dates, conditions,
                // references, supplier name and code, then the supplier's postal, phone, mail and
                // contact fields.
                string[] _SoitDeuxInfo = { _Soitlenum, dpDateEntree.Text, dpDateArivEntree.Text, tbCondiPaieFournis.Text,tbRefArrivage.Text, cbNumPV.Text, "","", "0", cbNomFournis.Text, cbCodeFournis.Text, _infStruc.ElementAt(0)["BPFournis"].ToString(), _infStruc.ElementAt(0)["VilleFournis"].ToString(), _infStruc.ElementAt(0)["PaysFournis"].ToString(), _infStruc.ElementAt(0)["AdresseLocalFournis"].ToString(), _infStruc.ElementAt(0)["Tel1Fournis"].ToString(), _infStruc.ElementAt(0)["Tel2Fournis"].ToString(), _infStruc.ElementAt(0)["FaxFournis"].ToString(), _infStruc.ElementAt(0)["GSMFournis"].ToString(), _infStruc.ElementAt(0)["EmailFournis"].ToString(), _infStruc.ElementAt(0)["ReseauFournis"].ToString(), _infStruc.ElementAt(0)["ContactRespFournis"].ToString() };
                if (varsGlobe._isImpAuto.ToLower() == "true" || varsGlobe._isImpAuto == "1")
                {
                    FlowDocument _SoitMonEtat = _export.documentImpressionOrdre(imgLogoS, "entrée", _SoitDeuxInfo, itmDetEntree, _SoitUnInfo, wpLesCachet);
                    _SoitMonEtat.Name = "ImprimeOrdre";
                    IDocumentPaginatorSource idpSource = _SoitMonEtat;
                    for (int i = 0; i < _SoitdecompteNbr; i++)
                    {
                        printDlg.PrintDocument(idpSource.DocumentPaginator, "IMPORDRE_" + _Soitlenum);
                    }
                }
                else
                {
                    String demandeMsg = "Voulez vous imprimer ?";
                    MessageBoxResult SoitRep = MessageBox.Show(demandeMsg, "Compta Mat : Impression", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (SoitRep == MessageBoxResult.Yes)
                    {
                        if (printDlg.ShowDialog() == true)
                        {
                            FlowDocument _SoitMonEtat = _export.documentImpressionOrdre(imgLogoS, "entree", _SoitDeuxInfo, itmDetEntree, _SoitUnInfo, wpLesCachet);
                            _SoitMonEtat.Name = "ImprimeOrdre";
                            IDocumentPaginatorSource idpSource = _SoitMonEtat;
                            for (int i = 0; i < _SoitdecompteNbr; i++)
                            {
                                printDlg.PrintDocument(idpSource.DocumentPaginator, "IMPORDRE_" + _Soitlenum);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            { MessageBox.Show(ex.Message, "Compta Mat : Impression", MessageBoxButton.OK, MessageBoxImage.Error); }
        }
    }
}
