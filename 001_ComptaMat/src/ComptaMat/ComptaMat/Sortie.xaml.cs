/*
 * Records stock exits (sorties) in an OLE DB database and shows them in a WPF window. Each exit is
 * a header row in tb_Sortie with detail lines in tb_LigneSortie, and every line also writes
 * movement rows to tb_JournalMouvement and adjusts stock counters in tb_Matiere, tb_LotMatiere and
 * tb_DepotMat. ChargerSortie and ChargerOut fill in-memory DataTables, which feed the grid, the
 * bound header panels and the lookups that fill each line. Each detail line is a WrapPanel built
 * by AjoutLigneOperation, with its children at fixed indices, and every handler and ManipSortie
 * reads those panels by index. The field codeModif holds the mode ("" browse, "I" add, "U"
 * modify): the buttons set it, the edit handlers act only while it is set, and ManipSortie writes
 * everything in one transaction, then clears it and reloads.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Data.OleDb;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Documents;
using System.IO;
using DatePicker = Microsoft.Windows.Controls.DatePicker;

namespace ComptaMat
{
    /// <summary>
    /// Logique d'interaction pour Sortie.xaml
    /// </summary>
    public partial class Sortie : Window
    {
        /// <summary>
        /// One connection shared by every method, opened and closed around each load or write, so
        /// no two database operations may overlap.
        /// </summary>
        OleDbConnection Conn = new OleDbConnection();
        OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
        OleDbDataAdapter MyAdapter2 = new OleDbDataAdapter();
        /// <summary>
        /// dsSortieBis holds the filtered header list, dsSortie the detail lines and sortie
        /// numbers, and dsMatBen the beneficiary and material lookups, so each group can be cleared
        /// and refilled on its own.
        /// </summary>
        DataSet dsSortie = new DataSet();
        DataSet dsSortieBis = new DataSet();
        DataSet dsMatBen = new DataSet();
        DataTable mesSortie = new DataTable();
        DataTable mesNumSor = new DataTable();
        DataTable mesLigneSortie = new DataTable();
        DataTable mesBenef = new DataTable();
        DataTable mesMatiere = new DataTable();
        DataTable mesLotMatiere = new DataTable();
        DataTable mesMatDispo = new DataTable();
        DataTable mesCodeJrnl = new DataTable();

        /// <summary>
        /// Connection string and data folder come from ConnexionDATA when the window is built, so
        /// later changes there are not seen by this window.
        /// </summary>
        private String StrConn = ConnexionDATA._stringCon;
        /// <summary>
        /// Target folder for copied signature images; btCachet_Click creates it as a hidden folder
        /// on first use.
        /// </summary>
        private String _dossierFichier = ConnexionDATA._dirPath + "\\dossierFichier\\SignFiles";
        private OleDbTransaction _transact;
        private OleDbCommand cd_manip;
        /// <summary>
        /// Grid index of the selected exit, updated by dgListe_SelectionChanged; -1 until a row is
        /// picked. dgIndexBis keeps it across a modify so the same record can be selected again
        /// after saving.
        /// </summary>
        private int dgIndex = -1;
        private int dgIndexBis;
        /// <summary>
        /// codeModif is the edit mode flag described above; msgManip carries the success or
        /// exception text out of ManipSortie; _drNum is the generated sortie number.
        /// </summary>
        private String codeModif = "", msgManip = "", _drNum = "";
        /// <summary>
        /// Set to true only after ManipSortie commits, so callers can tell success from failure
        /// without parsing msgManip.
        /// </summary>
        private Boolean _manipOk = false;

        private double _montTotalHT;
        private double _montItemHT;
        /// <summary>
        /// Maximum allowed quantity for the line being edited, replaced by each material or lot
        /// lookup before it is used.
        /// </summary>
        private double _qtMaxDispo = 5;
        private double _Quantite;
        private double _PrixUnitaire;
        private String _deviz = "F CFA";
        /// <summary>
        /// Number of decimals from LieParam, passed to _getFonct.format for totals and quantities
        /// and used to decide whether the amount in words has a decimal part.
        /// </summary>
        private int _decimal;
        private int _numOrdre;
        /// <summary>
        /// True when the row after the one in focus is the last row and has been hidden with F5,
        /// which tbMontant_GotFocus then treats as the end of the list.
        /// </summary>
        private bool _isSupEnd;
        /// <summary>
        /// Its value goes into RemiseGen on the header and into ValRemiseMat on the line and
        /// journal rows.
        /// </summary>
        private double _Rmz;

        ICollectionView myNav;
        lesFonctions _getFonct = new lesFonctions();
        Import_Export _export = new Import_Export();
        WrapPanel wpItem;
        /// <summary>
        /// Scratch references to the children of whichever row a handler is working on; every
        /// handler assigns them from the row panel before use, so their values mean nothing between
        /// events.
        /// </summary>
        TextBox tbNumOrdre, tbPrixUnitaire, tbQuantite, tbRemise, tbMotant, tbReference, tbNumControle, tbCodeMat, tbTypeMat, tbNomDepot;
        ComboBox cbDesignation, cbNumLot;
        DatePicker dpDateFabriq, dpDatePeremp;

        /// <summary>
        /// Most of these hold ready-made SQL literals, already wrapped in single quotes, or the SQL
        /// word null; _CodeFournis and _NomFournis stay as empty SQL strings because an exit has no
        /// supplier.
        /// </summary>
        String _Designation = "", _Reference = "", _UnitPrice = "", _QTCmd = "0",_anc_QTCmd="0", _Remise = "0", _Montant = "0",
             _NumLot = "", _DateFabriq = "", _DatePeremp = "", _NumControle = "", _CodeMat = "", _TypeMat = "", _NomDepot = "",
            _DateMouv = "", _TypeMouv = "", _NumMouv = "", _NumPieceJustif = "", _CodeFournis = "''", _NomFournis = "''", 
            _QTCmdEntreeMat = "0", _QTCmdSortieMat = "0", _TotalHTEntreeMat = "0", _TotalHTSortieMat = "0", 
            _TotalTTCEntreeMat = "0", _TotalTTCSortieMat = "0", _isMouvEncode = "0", _MvjAjouterPar = "", _MvjModifierPar = "", _ObsLigneMouvMat="";

        /// <summary>
        /// _ValCATotal is the sum of TotalHT over the listed exits; _varQTCmd is the new quantity
        /// minus the stored quantity of a line during a modify.
        /// </summary>
        double _ValCATotal,_varQTCmd;
        /// <summary>
        /// _where is kept between filter calls so that "Tous" can keep or drop it depending on
        /// _isTous.
        /// </summary>
        String _where = "", _wher1 = "", _andor = ""; bool _isTous = true;
        bool filtre;

        /// <summary>
        /// Loads the data first, then applies settings and privileges; both run after
        /// InitializeComponent because they write to named controls.
        /// </summary>
        public Sortie()
        {
            InitializeComponent();
            ChargerSortie();
            LieParam();
        }

        /// <summary>
        /// Reloads today's exits, all detail lines and all sortie numbers, and reloads the lookup
        /// tables only while not editing, then rebinds the form and moves to the last exit.
        /// </summary>
        void ChargerSortie()
        {
            try
            {
                
                // The header list starts with today's exits only (Date() is the database's current
                // date). All detail lines are loaded so that LoadLigneSortie can filter them in
                // memory by NumSortie.
                String strOpe = "select * from tb_Sortie where DateSortie = Date() order by NumSortie", ligneOpe = "select * from tb_LigneSortie order by NumControle";
                String _strBenef = "select * from tb_Beneficiaire order by NomBenef", _strMatiere = "select * from tb_Matiere order by DescripMat";
                // Lots offered in a line's lot combo: those with stock left and an EtatActuLotMat
                // containing 'v'.
                String _strLotMatiere = "select * from tb_LotMatiere where StockDispoLotMat > 0 and EtatActuLotMat like '%v%'";
                // Materials offered in the designation combo: those in stock with EtatSortie
                // containing 'v', plus any whose TypeMat does not match '%rissable', which stay
                // listed whatever their stock.
                String _strMatDispo = "select * from tb_Matiere where ((StockTotalMat > 0 and EtatSortie like '%v%')  or TypeMat not like '%rissable') order by DescripMat";
                
                Conn.ConnectionString = StrConn;
                Conn.Open();

                // Clearing before Fill stops a reload from appending duplicate rows to the same
                // named tables.
                dsSortie.Clear(); dsSortieBis.Clear();
                MyAdapter.SelectCommand = new OleDbCommand(strOpe, Conn);
                MyAdapter.Fill(dsSortieBis, "tb_Sortie");
                mesSortie = dsSortieBis.Tables["tb_Sortie"];

                MyAdapter.SelectCommand = new OleDbCommand(ligneOpe, Conn);
                MyAdapter.Fill(dsSortie, "tb_LigneSortie");
                mesLigneSortie = dsSortie.Tables["tb_LigneSortie"];

                 // tb_NumSor holds the numbers of every exit, not just today's, so that NewNumAuto
                 // in btAjout_Click can build the next number from all of them.
                 MyAdapter.SelectCommand = new OleDbCommand("select NumSortie, NumControle from tb_Sortie", Conn);
                MyAdapter.Fill(dsSortie, "tb_NumSor");
                mesNumSor = dsSortie.Tables["tb_NumSor"];

                // The lookups reload only in browse mode, so rows being edited keep pointing at
                // the same DataTables for their designation and lot lists.
                if (String.IsNullOrEmpty(codeModif))
                {
                    dsMatBen.Clear();
                    MyAdapter2.SelectCommand = new OleDbCommand(_strBenef, Conn);
                    MyAdapter2.Fill(dsMatBen, "tb_Benef");
                    mesBenef = dsMatBen.Tables["tb_Benef"];

                    MyAdapter2.SelectCommand = new OleDbCommand(_strMatiere, Conn);
                    MyAdapter2.Fill(dsMatBen, "tb_Matiere");
                    mesMatiere = dsMatBen.Tables["tb_Matiere"];

                    MyAdapter2.SelectCommand = new OleDbCommand(_strMatDispo, Conn);
                    MyAdapter2.Fill(dsMatBen, "tb_MatDispo");
                    mesMatDispo = dsMatBen.Tables["tb_MatDispo"];

                    MyAdapter2.SelectCommand = new OleDbCommand(_strLotMatiere, Conn);
                    MyAdapter2.Fill(dsMatBen, "tb_LotMatiere");
                    mesLotMatiere = dsMatBen.Tables["tb_LotMatiere"];

                    // Numbers of non-entry movements already marked isMouvEncode; btModif_Click
                    // and btSuppr_Click refuse to touch an exit whose number appears here.
                    MyAdapter2.SelectCommand = new OleDbCommand("select distinct NumMouv from tb_JournalMouvement where isMouvEncode = true and TypeMouv not like '%ntree%'", Conn);
                    MyAdapter2.Fill(dsMatBen, "tb_CodeJrnl");
                    mesCodeJrnl = dsMatBen.Tables["tb_CodeJrnl"];
                   
                }

                Conn.Close();

                // Returns to browse mode after loading; ManipSortie and btAnnuler_Click rely on
                // this reset.
                codeModif = "";
                // Unbinds both beneficiary combos; they are rebound on focus or search in edit
                // mode, and cbCodeBenef always shares cbNomBenef's source so that matching indexes
                // select the same beneficiary.
                cbNomBenef.ItemsSource = null; cbCodeBenef.ItemsSource = cbNomBenef.ItemsSource;
                dgListe.ItemsSource = mesSortie.AsDataView();
                // The header panels share the grid's view, so moving myNav shows the current exit
                // in the form, and the number change then drives LoadLigneSortie.
                spCorps.DataContext = dgListe.ItemsSource;
                brReference.DataContext = dgListe.ItemsSource;
                tbCondiPaieBenef.DataContext = dgListe.ItemsSource;

                myNav = CollectionViewSource.GetDefaultView(dgListe.ItemsSource);

                // Shows the criterion and value that match the query just run, so pressing filter
                // again without edits gives the same list.
                cbVariableFiltre.Text = "Date sortie";
                tbValeurFiltre.Text = DateTime.Today.ToShortDateString();

                _ValCATotal = 0;
                // Sums TotalHT over the listed rows, for example 1500 and 2500 give 4000,
                // formatted with the decimal count from settings.
                foreach (DataRowView dr in dgListe.ItemsSource) { _ValCATotal += double.Parse(dr["TotalHT"].ToString()); }
                lbNbrEnrg.Content = "Enregistrement : " + dgListe.Items.Count;
                tbQtValCATotal.Content = _ValCATotal.ToString(_getFonct.format(_ValCATotal.ToString(), _decimal));
                
                // Selects the newest exit of the day so its lines are shown at once.
                myNav.MoveCurrentToLast();
            }
            catch (Exception ex) { Conn.Close(); MessageBox.Show(ex.Message, "Compta Mat : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        /// <summary>
        /// Applies global settings and the user's privileges to the form; any failure in the outer
        /// block is silently ignored and leaves the remaining settings unapplied.
        /// </summary>
        void LieParam()
        {
            try
            {
                #region paramètres
                lbDateJour.Content = DateTime.Today;
                // int.Parse throws on a non-numeric setting, which skips every later line of this
                // block through the silent outer catch.
                _decimal = int.Parse(varsGlobe._PrecisionDeci);
                _deviz = varsGlobe._Devise;
                tbNbrFact.Text = varsGlobe._NbrFact;
                // The level 3 approval privilege controls the ordonnateur remark and first stamp;
                // level 2 controls the gestionnaire remark and second stamp.
                tbObsOrdonnateur.IsReadOnly = !lesPrivlege._isApprouv3Doc;
                btCachet1.IsEnabled = lesPrivlege._isApprouv3Doc;
                tbObsGestionnaire.IsReadOnly = !lesPrivlege._isApprouv2Doc;
                btCachet2.IsEnabled = lesPrivlege._isApprouv2Doc;
                btAjout.IsEnabled = lesPrivlege._isAccesAjout; btModif.IsEnabled = lesPrivlege._isAccesModif;
                // Delete and cancel follow the add privilege rather than a privilege of their own.
                btSuppr.IsEnabled = btAjout.IsEnabled; btAnnuler.IsEnabled = btAjout.IsEnabled;
                btMatiere.IsEnabled = lesPrivlege._isAccesMatiere; btBeneficiaire.IsEnabled = lesPrivlege._isAccesBenef;
                try
                {
                    // An empty logo path falls back to the bundled image and is written back to
                    // the global setting, so other windows see the same fallback.
                    varsGlobe._LogoStruc = String.IsNullOrEmpty(varsGlobe._LogoStruc) ? "Resources\\logoToReplaceM.png" : varsGlobe._LogoStruc;
                    imgLogoS.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(varsGlobe._LogoStruc, UriKind.RelativeOrAbsolute));
                }
                catch (Exception) { imgLogoS.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Resources\\logoToReplaceM.png", UriKind.RelativeOrAbsolute)); MessageBox.Show("Votre logo a été deplacé, indiquez le nouvel emplacement dans les paramètres.", "Compta Mat : Sortie", MessageBoxButton.OK, MessageBoxImage.Information); }
                #endregion
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Writes the current form to the database. "D" deletes, "I" inserts and any other value
        /// updates; every statement shares one transaction committed at the end. Details are read
        /// from the on-screen row panels, not from the DataTables, so the form must show the exit
        /// being saved. On exit _manipOk and msgManip report the result.
        /// </summary>
        public void ManipSortie(String laManip)
        {
            // Cleared first so that a failure at any point leaves the caller seeing false.
            _manipOk = false;
            try
            {
                Conn.ConnectionString = StrConn;
                Conn.Open();
                _transact = Conn.BeginTransaction();

                // Text values are wrapped in single quotes with inner quotes doubled before
                // splicing into SQL. SelectedDate.Value throws when no date is picked; the catch
                // below then rolls back.
                String strManip = "", _NS = "'" + tbNumSortie.Text.Replace("'", "''") + "'", _ExercS = "'" + dpDateSortie.SelectedDate.Value.Year + "'";
                // Half-year from the exit month: months 1 to 6 give S1, 7 to 12 give S2, so month
                // 8 gives the literal 'YYYY-S2' with the exit year in front.
                String _mois = dpDateSortie.SelectedDate.Value.Month > 6 ? "S2" : "S1"; _mois = "'" + _ExercS.Replace("'", "") + "-" + _mois + "'";
                // Quarter from the month: 1-3 T1, 4-6 T2, 7-9 T3, 10-12 T4; for example month 8
                // gives T3, then the year is prefixed below.
                String _Trim = dpDateSortie.SelectedDate.Value.Month > 9 ? "T4" : dpDateSortie.SelectedDate.Value.Month > 6 ? "T3" : dpDateSortie.SelectedDate.Value.Month > 3 ? "T2" : "T1";
                _Trim = "'" + _ExercS.Replace("'", "") + "-" + _Trim + "'";
                // Month padded to two digits: month 8 gives "08" and month 11 stays "11", so
                // Periode reads 'YYYY-08'.
                String _period = dpDateSortie.SelectedDate.Value.Month > 9 ? dpDateSortie.SelectedDate.Value.Month.ToString() : "0" + dpDateSortie.SelectedDate.Value.Month;
                _period = "'" + _ExercS.Replace("'", "") + "-" + _period + "'";

                // The exit date is stored as the picker's displayed text, so its format follows
                // the current culture.
                String _StrDateLib = "'" + dpDateSortie.Text + "'", _TypeOp = "'" + cbTypeOp.Text.Replace("'", "''") + "'";

                // _Benef holds the order-voucher number (tbNumBonCMD), stored as NumBonCMD on the
                // header and as NumPieceJustif on each movement.
                String _Benef = "'" + tbNumBonCMD.Text.Replace("'", "''") + "'",
                    _CodeBenef = "'" + cbCodeBenef.Text.Replace("'", "''") + "'",
                    _NomBenef = "'" + cbNomBenef.Text.Replace("'", "''") + "'",
                    _SrtAjouterPar = "'" + (lesPrivlege._nomUser + ", le " + DateTime.Now).Replace("'", "''") + "'",
                    _SrtModifierPar = "'" + (lesPrivlege._nomUser + ", le " + DateTime.Now).Replace("'", "''") + "'",
                    _deleg = "'" + cbDelegueBenef.Text.Replace("'", "''") + "'";

                // Both audit stamps carry the user name and the current time; the journal rows
                // reuse them.
                _MvjAjouterPar = _SrtAjouterPar; _MvjModifierPar = _SrtModifierPar;
                // Every movement written by this call shares one DateMouv timestamp, number and
                // voucher; _TypeMouv is later overwritten per line on delete and modify.
                _DateMouv = "'" + DateTime.Now + "'"; _TypeMouv = _TypeOp; _NumMouv = _NS; _NumPieceJustif = _Benef;

                #region lecture lots
                String _ClasseMat = "", _CatgMat = "", _SousCatgMat = "", _NatureMat = "", _FormeMat = "", _CondMat = "", _PositionMat = "",
                    _QTDispo = "", _TVAMat = "", _ValTVAMat = "", fidelisManip = "", fidelisManip2 = "";
                #endregion

                // Delete order: remove the lines, then reverse stock and journal each row still on
                // screen, then delete the header through the final statement after the branches.
                if (laManip == "D")
                {
                    // The lines are deleted first; the reversal loop below still works because it
                    // reads the values from the row panels, not from tb_LigneSortie.
                    strManip = "delete from tb_LigneSortie where NumSortie =" + _NS;
                    cd_manip = new OleDbCommand(strManip, Conn, _transact);
                    cd_manip.ExecuteNonQuery();

                    //Permet d'annuler le mouv: la somme est mise à zéro dans le mvj
                    foreach (WrapPanel item in itmDetSortie.Children)
                    {
                        wpItem = item as WrapPanel;
                        // Child 11 is the hidden CodeMat box; rows without a code, such as a blank
                        // trailing row, are skipped.
                        tbCodeMat = wpItem.Children[11] as TextBox;
                        if (!String.IsNullOrEmpty(tbCodeMat.Text))
                        {
                            cbDesignation = wpItem.Children[1] as ComboBox;

                            tbReference = wpItem.Children[2] as TextBox;
                            tbPrixUnitaire = wpItem.Children[3] as TextBox;
                            tbQuantite = wpItem.Children[4] as TextBox;
                            cbNumLot = wpItem.Children[5] as ComboBox;
                            dpDateFabriq = wpItem.Children[6] as DatePicker;
                            dpDatePeremp = wpItem.Children[7] as DatePicker;
                            tbMotant = wpItem.Children[8] as TextBox;
                            tbRemise = wpItem.Children[9] as TextBox;
                            tbNumControle = wpItem.Children[10] as TextBox;
                            tbTypeMat = wpItem.Children[12] as TextBox;
                            tbNomDepot = wpItem.Children[13] as TextBox;

                            _CodeMat = "'" + tbCodeMat.Text.Replace("'", "''") + "'";
                            _NumLot = "'" + cbNumLot.Text.Replace("'", "''") + "'";
                            // An empty date becomes the SQL word null, otherwise a quoted picker
                            // text.
                            _DateFabriq = dpDateFabriq.Text; _DateFabriq = String.IsNullOrEmpty(_DateFabriq) ? "null" : "'" + _DateFabriq + "'";
                            _DatePeremp = dpDatePeremp.Text; _DatePeremp = String.IsNullOrEmpty(_DatePeremp) ? "null" : "'" + _DatePeremp + "'";
                            _Reference = "'" + tbReference.Text.Replace("'", "''") + "'";
                            _Designation = "'" + cbDesignation.Text.Replace("'", "''") + "'";
                            _NatureMat = "'" + tbTypeMat.Text.Replace("'", "''") + "'"; _NomDepot = "'" + tbNomDepot.Text.Replace("'", "''") + "'";

                            // Spaces are stripped and comma turned into a dot so the number is a
                            // valid SQL literal: "1 250,5" becomes "1250.5".
                            _QTCmd = (tbQuantite.Text.Replace(" ", "")).Replace(",", ".");
                            _UnitPrice = tbPrixUnitaire.Text.Replace(" ", "").Replace(",", ".");
                            _Montant = tbMotant.Text.Replace(" ", "").Replace(",", ".");
                            _TVAMat = "0"; _ValTVAMat = "0";
                            _Remise = tbRemise.Text.Replace(" ", "").Replace(",", ".");

                            #region maj table

                            // Material details are looked up again in mesMatiere by code;
                            // ElementAt(0) throws if the code is absent, which rolls back the
                            // whole delete.
                            var rq = (from _inf in mesMatiere.AsEnumerable() where _inf.Field<string>("CodeMat") == tbCodeMat.Text select _inf);
                            _ClasseMat = "'" + rq.ElementAt(0)["ClasseMat"].ToString().Replace("'", "''") + "'";
                            _CatgMat = "'" + rq.ElementAt(0)["CatgMat"].ToString().Replace("'", "''") + "'";
                            _SousCatgMat = "'" + rq.ElementAt(0)["SousCatgMat"].ToString().Replace("'", "''") + "'";
                            _TypeMat = "'" + rq.ElementAt(0)["TypeMat"].ToString().Replace("'", "''") + "'";
                            _FormeMat = "'" + rq.ElementAt(0)["FormeMat"].ToString().Replace("'", "''") + "'";
                            _CondMat = "'" + rq.ElementAt(0)["CondiMat"].ToString().Replace("'", "''") + "'";
                            _PositionMat = "'" + rq.ElementAt(0)["PositionMat"].ToString().Replace("'", "''") + "'";
                            // QTDispoMat records the material's stock as loaded, before this
                            // reversal.
                            _QTDispo = rq.ElementAt(0)["StockTotalMat"].ToString().Replace(",", ".");

                            #region _isMouvEncode
                            // The reversal movement carries a "Suppression" type and negative
                            // quantity and amounts: quantity 4 with amount 2000 gives
                            // QTCmdSortieMat -4 and totals -2000.
                            _TypeMouv = "'Suppression " + cbTypeOp.Text.ToLower().Replace("'", "''") + "'";
                            _QTCmdEntreeMat = "0"; _QTCmdSortieMat = "-" + _QTCmd;
                            _TotalHTEntreeMat = "0"; _TotalHTSortieMat = "-" + _Montant;
                            _TotalTTCEntreeMat = "0"; _TotalTTCSortieMat = "-" + _Montant;
                            _ObsLigneMouvMat = "''";
                            #endregion

                            #region mise à jour matière

                            // _TypeMat is the quoted TypeMat from tb_Matiere; only types
                            // containing 'rissable' touch stock counters, all others only get a
                            // journal row.
                            if (_TypeMat.ToLower().Contains("rissable"))
                            {
                                // Gives the quantity back to the material total and lowers
                                // Rotation by one; the lot and depot rows below get the same
                                // quantity back.
                                strManip = "update tb_Matiere set StockTotalMat = (StockTotalMat + " + _QTCmd + "), Rotation = (Rotation - 1) where CodeMat =" + _CodeMat;
                                cd_manip = new OleDbCommand(strManip, Conn, _transact);
                                cd_manip.ExecuteNonQuery();

                                // The lot is matched by code and lot number, the depot row by
                                // code, lot number and depot name, so all three counters move
                                // together.
                                strManip = "update tb_LotMatiere set StockDispoLotMat = (StockDispoLotMat + " + _QTCmd + ") where CodeMat =" + _CodeMat + " and NumLotMat =" + _NumLot;
                                cd_manip = new OleDbCommand(strManip, Conn, _transact);
                                cd_manip.ExecuteNonQuery();

                                strManip = "update tb_DepotMat set StockLotMat = (StockLotMat + " + _QTCmd + ") where CodeMat =" + _CodeMat + " and NumLotMat =" + _NumLot + " and NomDepot =" + _NomDepot;
                                cd_manip = new OleDbCommand(strManip, Conn, _transact);
                                cd_manip.ExecuteNonQuery(); 
                            }
                            #endregion

                            // Column list and value list must stay in the same order;
                            // Intermediaire gets the delegate, and CodeFournis and NomFournis get
                            // empty strings.
                            strManip = "insert into tb_JournalMouvement (" +
                                "Exercice, Semestre, Trimestre, Periode, " +
                                "DateMouv, TypeMouv, NumMouv, NumPieceJustif, " +
                                "CodeFournis, NomFournis" +
                                ", CodeBenef, NomBenef, Intermediaire, " +
                                "ClasseMat, CatgMat, SousCatgMat, CodeMat, RefMat, " +
                                "DescripMat, NatureMat, FormeMat, CondiMat, PositionMat," +
                                " TypeMat, NumLotMat, NomDepot, QTCmdEntreeMat, QTCmdSortieMat," +
                                " QTDispoMat, PrixUnitaireMat, RemiseMat, ValRemiseMat, " +
                                "TotalHTEntreeMat, TotalHTSortieMat, " +
                                "TVAMat, ValTVAMat, TotalTTCEntreeMat, TotalTTCSortieMat, " +
                                "ObsLigneMouvMat, isMouvEncode, MvjAjouterPar " +
                                ") values (" + _ExercS + ", " + _mois + ", " + _Trim + ", " + _period + ", " +
                                _DateMouv + ", " + _TypeMouv + ", " + _NumMouv + ", " + _NumPieceJustif + ", " +
                                _CodeFournis + ", " + _NomFournis + ", " + _CodeBenef + ", " + _NomBenef + ", " + _deleg + ", " +
                                _ClasseMat + ", " + _CatgMat + ", " + _SousCatgMat + ", " + _CodeMat + ", " + _Reference + ", " +
                                _Designation + ", " + _NatureMat + ", " + _FormeMat + ", " + _CondMat + ", " + _PositionMat + ", " +
                                _TypeMat + ", " + _NumLot + ", " + _NomDepot + ", " + _QTCmdEntreeMat + ", " + _QTCmdSortieMat + ", " +
                                _QTDispo + ", " + _UnitPrice + ", " + _Remise + ", " + _Rmz + ", " +
                                _TotalHTEntreeMat + ", " + _TotalHTSortieMat + ", " +
                                _TVAMat + ", " + _ValTVAMat + ", " + _TotalTTCEntreeMat + ", " + _TotalTTCSortieMat + ", " +
                                _ObsLigneMouvMat + ", " + _isMouvEncode + ", " + _MvjAjouterPar +
                                ") ";
                            cd_manip = new OleDbCommand(strManip, Conn, _transact);
                            cd_manip.ExecuteNonQuery();
                            #endregion
                        }
                    }

                    // Only prepared here; it runs in the final statement after the loop, once
                    // every line has been reversed.
                    strManip = "delete from tb_Sortie where NumSortie =" + _NS;
                    msgManip = "Suppression des données effectuée avec succès!!!";
                }
                else
                {
                    #region Requette sortie
                    // Header total comes from the displayed label, with spaces removed and comma
                    // turned into a dot; an empty label gives "0".
                    String _TotalHT = lbTotalHT.Content.ToString().Replace(" ", "").Replace(",", ".");
                    _TotalHT = String.IsNullOrEmpty(_TotalHT) ? "0" : _TotalHT;

                    // TTC, both tax bases and the amount left to pay all equal TotalHT; tax and
                    // BIC rates are recorded but their values stay 0. Acompte and isSolde start at
                    // 0, and an empty payment condition falls back to varsGlobe._CondiPaie.
                    String _BaseTVA = _TotalHT, _TVA = varsGlobe._ValeurTaxe.Replace(",", "."),
                        _ValTVA = "", _BaseBIC = _TotalHT,
                        _BIC = varsGlobe._ValeurBIC.Replace(",", "."), _ValBIC = "", _RemiseGen = _Rmz.ToString().Replace(",", "."),
                        _ValRemiseGen = "", _TotalTTC = _TotalHT, _Acompte = "0", _ResteApayer = _TotalHT,
                        _Devise = "'" + _deviz + "'", _isSolde = "0",
                        _ObsOrdo = "'" + tbObsOrdonnateur.Text.Replace("'", "''") + "'",
                        _ObsGest = "'" + tbObsGestionnaire.Text.Replace("'", "''") + "'", _ObsGene = "''",
                        _Cachet1 = "'" + tbCachet1.Text.Replace("'", "''") + "'", _Cachet2 = "'" + tbCachet2.Text.Replace("'", "''") + "'",
                        _EmetteurBonCMD = "'" + tbEmetteurBonCMD.Text.Replace("'", "''") + "'",
                        _CondiPaieBenef = "'" + (String.IsNullOrEmpty(tbCondiPaieBenef.Text) ? varsGlobe._CondiPaie : tbCondiPaieBenef.Text).Replace("'", "''") + "'",
                        _DelaiPaieBenef = tbDelaiPaieBenef.Text, _DateEcheance = "", _DateLivSortie = dpDateLivSortie.Text,
                        _AdresseLivBenef = "'" + tbAdresseLivBenef.Text.Replace("'", "''") + "'", _ReclamBenef = tbReclamBenef.Text;

                    // Each empty value becomes "0" so that the numeric SQL literals are never
                    // blank.
                    _TVA = String.IsNullOrEmpty(_TVA) ? "0" : _TVA; _ValTVA = String.IsNullOrEmpty(_ValTVA) ? "0" : _ValTVA;
                    _BIC = String.IsNullOrEmpty(_BIC) ? "0" : _BIC; _ValBIC = String.IsNullOrEmpty(_ValBIC) ? "0" : _ValBIC;
                    _RemiseGen = String.IsNullOrEmpty(_RemiseGen) ? "0" : _RemiseGen; _ValRemiseGen = String.IsNullOrEmpty(_ValRemiseGen) ? "0" : _ValRemiseGen;
                    _Acompte = String.IsNullOrEmpty(_Acompte) ? "0" : _Acompte; _ResteApayer = String.IsNullOrEmpty(_ResteApayer) ? "0" : _ResteApayer;
                    // Payment delay defaults to 0 and must be an integer, because the next line
                    // parses it with int.Parse.
                    _DelaiPaieBenef = String.IsNullOrEmpty(_DelaiPaieBenef) ? "0" : _DelaiPaieBenef; _ReclamBenef = String.IsNullOrEmpty(_ReclamBenef) ? "0" : _ReclamBenef;
                    // Due date is the exit date plus the delay: a delay of 30 gives the date 30
                    // days after the exit, as a quoted short date.
                    _DateEcheance = "'" + dpDateSortie.SelectedDate.Value.AddDays(int.Parse(_DelaiPaieBenef)).ToShortDateString() + "'";
                    _DateLivSortie = String.IsNullOrEmpty(_DateLivSortie) ? "null" : "'" + _DateLivSortie + "'";
                    #endregion

                    // Insert order: each line, its stock decrement and its journal row, then the
                    // header through the final statement.
                    if (laManip == "I")
                    {
                        #region boucle lecture lots
                        foreach (WrapPanel item in itmDetSortie.Children)
                        {
                            wpItem = item as WrapPanel;
                            tbCodeMat = wpItem.Children[11] as TextBox;
                            // Rows with no code and rows hidden with F5 (Height 0) are not saved.
                            if (!String.IsNullOrEmpty(tbCodeMat.Text) && wpItem.Height != 0)
                            {
                                cbDesignation = wpItem.Children[1] as ComboBox;
                                
                                tbReference = wpItem.Children[2] as TextBox;
                                tbPrixUnitaire = wpItem.Children[3] as TextBox;
                                tbQuantite = wpItem.Children[4] as TextBox;
                                cbNumLot = wpItem.Children[5] as ComboBox;
                                dpDateFabriq = wpItem.Children[6] as DatePicker;
                                dpDatePeremp = wpItem.Children[7] as DatePicker;
                                tbMotant = wpItem.Children[8] as TextBox;
                                tbRemise = wpItem.Children[9] as TextBox;
                                tbNumControle = wpItem.Children[10] as TextBox;
                                tbTypeMat = wpItem.Children[12] as TextBox;
                                tbNomDepot = wpItem.Children[13] as TextBox;

                                _CodeMat = "'" + tbCodeMat.Text.Replace("'", "''") + "'"; 
                                _NumLot = "'" + cbNumLot.Text.Replace("'", "''") + "'";
                                _DateFabriq = dpDateFabriq.Text; _DateFabriq = String.IsNullOrEmpty(_DateFabriq) ? "null" : "'" + _DateFabriq + "'";
                                _DatePeremp = dpDatePeremp.Text; _DatePeremp = String.IsNullOrEmpty(_DatePeremp) ? "null" : "'" + _DatePeremp + "'";
                                _Reference = "'" + tbReference.Text.Replace("'", "''") + "'";
                                _Designation = "'" + cbDesignation.Text.Replace("'", "''") + "'";
                                _NatureMat = "'" + tbTypeMat.Text.Replace("'", "''") + "'";
                                _NomDepot = "'" + tbNomDepot.Text.Replace("'", "''") + "'";

                                _QTCmd = (tbQuantite.Text.Replace(" ", "")).Replace(",", ".");
                                _UnitPrice = tbPrixUnitaire.Text.Replace(" ", "").Replace(",", ".");
                                _Montant = tbMotant.Text.Replace(" ", "").Replace(",", ".");
                                _TVAMat = "0"; _ValTVAMat = "0";
                                _Remise = tbRemise.Text.Replace(" ", "").Replace(",", ".");

                                #region maj table

                                var rq = (from _inf in mesMatiere.AsEnumerable() where _inf.Field<string>("CodeMat") == tbCodeMat.Text select _inf);
                                _ClasseMat = "'" + rq.ElementAt(0)["ClasseMat"].ToString().Replace("'", "''") + "'";
                                _CatgMat = "'" + rq.ElementAt(0)["CatgMat"].ToString().Replace("'", "''") + "'";
                                _SousCatgMat = "'" + rq.ElementAt(0)["SousCatgMat"].ToString().Replace("'", "''") + "'";
                                _TypeMat = "'" + rq.ElementAt(0)["TypeMat"].ToString().Replace("'", "''") + "'";
                                _FormeMat = "'" + rq.ElementAt(0)["FormeMat"].ToString().Replace("'", "''") + "'";
                                _CondMat = "'" + rq.ElementAt(0)["CondiMat"].ToString().Replace("'", "''") + "'";
                                _PositionMat = "'" + rq.ElementAt(0)["PositionMat"].ToString().Replace("'", "''") + "'";
                                _QTDispo = rq.ElementAt(0)["StockTotalMat"].ToString().Replace(",", ".");
                                
                                #region _isMouvEncode
                                // An outgoing movement: positive exit quantity and amounts, with
                                // the entry side 0.
                                _QTCmdEntreeMat = "0";
                                _QTCmdSortieMat = _QTCmd;
                                _TotalHTEntreeMat = "0"; _TotalHTSortieMat = _Montant;
                                _TotalTTCEntreeMat = "0"; _TotalTTCSortieMat = _Montant;
                                _ObsLigneMouvMat = "''";
                                #endregion


                                // TotalHTMat and TotalTTCMat both take the line amount since no
                                // tax applies per line; ValRemiseMat takes _Rmz.
                                strManip = "insert into tb_LigneSortie (NumSortie, CodeBenef, CodeMat," +
                                    " NumLotMat, DateFabMat, DatePerMat, RefMat, ClasseMat, CatgMat, SousCatgMat, " +
                                    "DescripMat, NatureMat, FormeMat, CondiMat, PositionMat, TypeMat, NomDepot, QTCmdMat, " +
                                    "QTDispoMat, PrixUnitaireMat, TotalHTMat, TVAMat, ValTVAMat, RemiseMat, " +
                                    "ValRemiseMat, TotalTTCMat, ObsLigneSortieMat ) values (" + _NS + ", " + _CodeBenef + ", " + _CodeMat + ", " +
                                    _NumLot + ", " + _DateFabriq + ", " + _DatePeremp + ", " + _Reference + ", " +
                                    _ClasseMat + ", " + _CatgMat + ", " + _SousCatgMat + ", " +
                                    _Designation + ", " + _NatureMat + ", " + _FormeMat + ", " + _CondMat + ", " + _PositionMat + ", " + _TypeMat + ", " + _NomDepot + ", " + _QTCmd + ", " +
                                    _QTDispo + ", " + _UnitPrice + ", " + _Montant + ", " + _TVAMat + ", " + _ValTVAMat + ", " + _Remise + ", " +
                                    _Rmz + ", " + _Montant + ", " + _ObsLigneMouvMat + ") ";
                                cd_manip = new OleDbCommand(strManip, Conn, _transact);
                                cd_manip.ExecuteNonQuery();


                                // Only types containing 'rissable' reduce material, lot and depot
                                // stock; Rotation is lowered by one in the same statement as the
                                // material total.
                                if (_TypeMat.ToLower().Contains("rissable"))
                                {
                                    strManip = "update tb_Matiere set StockTotalMat = (StockTotalMat - " + _QTCmd + "), Rotation = (Rotation - 1) where CodeMat =" + _CodeMat;
                                    cd_manip = new OleDbCommand(strManip, Conn, _transact);
                                    cd_manip.ExecuteNonQuery();

                                    strManip = "update tb_LotMatiere set StockDispoLotMat = (StockDispoLotMat - " + _QTCmd + ") where CodeMat =" + _CodeMat + " and NumLotMat =" + _NumLot;
                                    cd_manip = new OleDbCommand(strManip, Conn, _transact);
                                    cd_manip.ExecuteNonQuery();

                                    strManip = "update tb_DepotMat set StockLotMat = (StockLotMat - " + _QTCmd + ") where CodeMat =" + _CodeMat + " and NumLotMat =" + _NumLot + " and NomDepot =" + _NomDepot;
                                    cd_manip = new OleDbCommand(strManip, Conn, _transact);
                                    cd_manip.ExecuteNonQuery();
                                }
                                                                
                                #region Mouvment
                                // One journal row per saved line, with the same columns as the
                                // delete reversal but positive values.
                                strManip = "insert into tb_JournalMouvement (" +
                                   "Exercice, Semestre, Trimestre, Periode, " +
                                   "DateMouv, TypeMouv, NumMouv, NumPieceJustif, " +
                                   "CodeFournis, NomFournis" +
                                   ", CodeBenef, NomBenef, Intermediaire, " +
                                   "ClasseMat, CatgMat, SousCatgMat, CodeMat, RefMat, " +
                                   "DescripMat, NatureMat, FormeMat, CondiMat, PositionMat," +
                                   " TypeMat, NumLotMat, NomDepot, QTCmdEntreeMat, QTCmdSortieMat," +
                                   " QTDispoMat, PrixUnitaireMat, RemiseMat, ValRemiseMat, " +
                                   "TotalHTEntreeMat, TotalHTSortieMat, " +
                                   "TVAMat, ValTVAMat, TotalTTCEntreeMat, TotalTTCSortieMat, " +
                                   "ObsLigneMouvMat, isMouvEncode, MvjAjouterPar " +
                                   ") values (" + _ExercS + ", " + _mois + ", " + _Trim + ", " + _period + ", " +
                                   _DateMouv + ", " + _TypeMouv + ", " + _NumMouv + ", " + _NumPieceJustif + ", " +
                                   _CodeFournis + ", " + _NomFournis + ", " + _CodeBenef + ", " + _NomBenef + ", " + _deleg + ", " +
                                   _ClasseMat + ", " + _CatgMat + ", " + _SousCatgMat + ", " + _CodeMat + ", " + _Reference + ", " +
                                   _Designation + ", " + _NatureMat + ", " + _FormeMat + ", " + _CondMat + ", " + _PositionMat + ", " +
                                   _TypeMat + ", " + _NumLot + ", " + _NomDepot + ", " + _QTCmdEntreeMat + ", " + _QTCmdSortieMat + ", " +
                                   _QTDispo + ", " + _UnitPrice + ", " + _Remise + ", " + _Rmz + ", " +
                                   _TotalHTEntreeMat + ", " + _TotalHTSortieMat + ", " +
                                   _TVAMat + ", " + _ValTVAMat + ", " + _TotalTTCEntreeMat + ", " + _TotalTTCSortieMat + ", " +
                                   _ObsLigneMouvMat + ", " + _isMouvEncode + ", " + _MvjAjouterPar +
                                   ") ";
                                cd_manip = new OleDbCommand(strManip, Conn, _transact);
                                cd_manip.ExecuteNonQuery();
                                #endregion

                                #endregion
                            }
                        }
                        #endregion

                        #region sauvgarde entête
                        // Header insert is only prepared here; it runs last, after the credit
                        // statements, inside the same transaction.
                        strManip = "insert into tb_Sortie (NumSortie, TypeOp, DateSortie, TotalHT, BaseTVA, TVA, ValTVA, BaseBIC, " +
                            "BIC, ValBIC, RemiseGen, ValRemiseGen, TotalTTC, Acompte, ResteApayer, Devise, isSolde, ObsOrdonnateur, " +
                            "ObsGestionnaire, ObsGenerale, Cachet1, Cachet2, CodeBenef, NomBenef, NumBonCMD, " +
                            "EmetteurBonCMD, CondiPaieBenef, DelaiPaieBenef, DateEcheance, " +
                            "DateLivSortie, AdresseLivBenef, ReclamBenef, DelegueBenef, Exercice, Semestre, Trimestre, Periode, SrtAjouterPar" +
                            " ) values (" + _NS + ", " + _TypeOp + ", " + _StrDateLib + ", " + _TotalHT + ", " + _BaseTVA + ", " + _TVA + ", " + _ValTVA + ", " + _BaseBIC + ", " +
                            _BIC + ", " + _ValBIC + ", " + _RemiseGen + ", " + _ValRemiseGen + ", " + _TotalTTC + ", " + _Acompte + ", " + _ResteApayer + ", " + _Devise + ", " + _isSolde + ", " + _ObsOrdo + ", " +
                            _ObsGest + ", " + _ObsGene + ", " + _Cachet1 + ", " + _Cachet2 + ", " + _CodeBenef + ", " + _NomBenef + ", " + _Benef + ", " +
                            _EmetteurBonCMD + ", " + _CondiPaieBenef + ", " + _DelaiPaieBenef + ", " + _DateEcheance + ", " +
                            _DateLivSortie + ", " + _AdresseLivBenef + ", " + _ReclamBenef + ", " + _deleg +
                            ", " + _ExercS + ", " + _mois + ", " + _Trim + ", " + _period + ", " + _SrtAjouterPar + ") ";
                        msgManip = "Ajout des données effectué avec succès!!!";

                        fidelisManip = "update tb_galdevelLicence set Credit = (Credit - 5) where NumControle ='galdevel'";
                        fidelisManip2 = "update _ set Credit == (Credit - 5) where NumControle ='galdevel'";
                        #endregion
                    }
                    else
                    {
                        #region maj sortie
                        // Lines of this exit as they were when last loaded, giving each line's
                        // stored quantity before this change.
                        var rqLigne = (from _li in mesLigneSortie.AsEnumerable() where _li.Field<string>("NumSortie") == tbNumSortie.Text select _li);

                        Boolean isSortieExiste = false;

                        foreach (WrapPanel item in itmDetSortie.Children)
                        {
                            wpItem = item as WrapPanel;
                            tbCodeMat = wpItem.Children[11] as TextBox;
                            // Only rows with a material code are processed; hidden rows are
                            // handled after their stored quantity is known.
                            if (!String.IsNullOrEmpty(tbCodeMat.Text))
                            {
                                cbDesignation = wpItem.Children[1] as ComboBox;

                                tbReference = wpItem.Children[2] as TextBox;
                                tbPrixUnitaire = wpItem.Children[3] as TextBox;
                                tbQuantite = wpItem.Children[4] as TextBox;
                                cbNumLot = wpItem.Children[5] as ComboBox;
                                dpDateFabriq = wpItem.Children[6] as DatePicker;
                                dpDatePeremp = wpItem.Children[7] as DatePicker;
                                tbMotant = wpItem.Children[8] as TextBox;
                                tbRemise = wpItem.Children[9] as TextBox;
                                tbNumControle = wpItem.Children[10] as TextBox;
                                tbTypeMat = wpItem.Children[12] as TextBox;
                                tbNomDepot = wpItem.Children[13] as TextBox;

                                // NumControle identifies an existing line; new rows have an empty
                                // one, so no stored line matches and the insert branch is used. It
                                // is spliced into the SQL unquoted.
                                _NumControle = tbNumControle.Text;
                                _CodeMat = "'" + tbCodeMat.Text.Replace("'", "''") + "'";
                                _NumLot = "'" + cbNumLot.Text.Replace("'", "''") + "'";
                                _DateFabriq = dpDateFabriq.Text; _DateFabriq = String.IsNullOrEmpty(_DateFabriq) ? "null" : "'" + _DateFabriq + "'";
                                _DatePeremp = dpDatePeremp.Text; _DatePeremp = String.IsNullOrEmpty(_DatePeremp) ? "null" : "'" + _DatePeremp + "'";
                                _Reference = "'" + tbReference.Text.Replace("'", "''") + "'";
                                _Designation = "'" + cbDesignation.Text.Replace("'", "''") + "'";
                                _NatureMat = "'" + tbTypeMat.Text.Replace("'", "''") + "'";
                                _NomDepot = "'" + tbNomDepot.Text.Replace("'", "''") + "'";

                                _QTCmd = (tbQuantite.Text.Replace(" ", "")).Replace(",", ".");
                                _UnitPrice = tbPrixUnitaire.Text.Replace(" ", "").Replace(",", ".");
                                _Montant = tbMotant.Text.Replace(" ", "").Replace(",", ".");
                                _TVAMat = "0"; _ValTVAMat = "0";
                                _Remise = tbRemise.Text.Replace(" ", "").Replace(",", ".");

                                #region maj table

                                var rq = (from _inf in mesMatiere.AsEnumerable() where _inf.Field<string>("CodeMat") == tbCodeMat.Text select _inf);
                                _ClasseMat = "'" + rq.ElementAt(0)["ClasseMat"].ToString().Replace("'", "''") + "'";
                                _CatgMat = "'" + rq.ElementAt(0)["CatgMat"].ToString().Replace("'", "''") + "'";
                                _SousCatgMat = "'" + rq.ElementAt(0)["SousCatgMat"].ToString().Replace("'", "''") + "'";
                                _TypeMat = "'" + rq.ElementAt(0)["TypeMat"].ToString().Replace("'", "''") + "'";
                                _FormeMat = "'" + rq.ElementAt(0)["FormeMat"].ToString().Replace("'", "''") + "'";
                                _CondMat = "'" + rq.ElementAt(0)["CondiMat"].ToString().Replace("'", "''") + "'";
                                _PositionMat = "'" + rq.ElementAt(0)["PositionMat"].ToString().Replace("'", "''") + "'";
                                _QTDispo = rq.ElementAt(0)["StockTotalMat"].ToString().Replace(",", ".");
                                _ObsLigneMouvMat = "''";

                                #region maj stock divergeant

                                // Reset per row so a previous row's match does not carry over.
                                isSortieExiste = false;
                                _anc_QTCmd = "0";
                                // Finds the stored quantity of this line by its NumControle.
                                foreach (DataRow item2 in rqLigne.AsEnumerable())
                                {
                                    if (item2["NumControle"].ToString() == tbNumControle.Text)
                                    {
                                        _anc_QTCmd = (item2["QTCmdMat"].ToString()).Replace(",", ".");
                                        isSortieExiste = true;
                                        break;
                                        
                                    }
                                }
                                

                                // A new row hidden with F5 never reached the database, so there is
                                // nothing to write for it.
                                if (!isSortieExiste && wpItem.Height == 0) continue;
                                // Variation of the line: stored 10 and new 7 gives -3; for a new
                                // row the stored value is "0", so the variation is the whole
                                // quantity. Both strings already use a dot, hence the invariant
                                // culture.
                                _varQTCmd = double.Parse(_QTCmd, System.Globalization.CultureInfo.InvariantCulture) - double.Parse(_anc_QTCmd, System.Globalization.CultureInfo.InvariantCulture);

                                if (isSortieExiste)
                                {
                                    // Only an exact "0" in the quantity box counts as removing the
                                    // line.
                                    if (_QTCmd != "0")
                                    {
                                        // The journal records only the change: with a unit price
                                        // of 500 and a variation of -3, the exit quantity is -3
                                        // and both totals -1500. The price is parsed with the
                                        // current culture straight from the box.
                                        _QTCmdEntreeMat ="0"; _QTCmdSortieMat = _varQTCmd.ToString().Replace(",", "."); 
                                        _TotalHTEntreeMat = "0"; _TotalHTSortieMat = (double.Parse(tbPrixUnitaire.Text.Replace(" ", "")) * _varQTCmd).ToString().Replace(",", "."); 
                                        _TotalTTCEntreeMat = "0"; _TotalTTCSortieMat = _TotalHTSortieMat;
                                        // A rise is logged as "par modification", anything else as
                                        // "Suppr-surplus".
                                        if (_varQTCmd > 0)
                                        { _TypeMouv = "'" + cbTypeOp.Text.Replace("'", "''") + " par modification'"; }
                                        else { _TypeMouv = "'Suppr-surplus " + cbTypeOp.Text.ToLower().Replace("'", "''") + "'"; }
                                        // Rewrites every column of the stored line, matched by
                                        // NumControle.
                                        strManip = "update tb_LigneSortie set  CodeBenef =" + _CodeBenef + ", CodeMat =" + _CodeMat + ", NumLotMat =" + _NumLot + ", DateFabMat =" + _DateFabriq + ", DatePerMat =" + _DatePeremp + 
                                            ", RefMat =" + _Reference + ", ClasseMat =" + _ClasseMat + ", CatgMat =" + _CatgMat + ", SousCatgMat =" + _SousCatgMat + ", DescripMat =" + _Designation + 
                                            ", NatureMat =" + _NatureMat + ", FormeMat =" + _FormeMat + ", CondiMat =" + _CondMat + ", PositionMat =" + _PositionMat + ", TypeMat =" + _TypeMat + ", NomDepot =" + _NomDepot + 
                                            ", QTCmdMat =" + _QTCmd + ", QTDispoMat =" + _QTDispo + ", PrixUnitaireMat =" + _UnitPrice + ", TotalHTMat =" + _Montant + ", TVAMat =" + _TVAMat + ", ValTVAMat =" + _ValTVAMat + 
                                            ", RemiseMat =" + _Remise + ", ValRemiseMat =" + _Rmz + ", TotalTTCMat =" + _Montant + ", ObsLigneSortieMat =" + _ObsLigneMouvMat + " where NumControle ="+_NumControle;
                                    }
                                    else
                                    {
                                        // Quantity 0 deletes the line and logs the negative of its
                                        // stored quantity and of the row's amount.
                                        _TypeMouv = "'Modif-suppr " + cbTypeOp.Text.ToLower().Replace("'", "''") + "'";
                                        _QTCmdEntreeMat = "0"; _QTCmdSortieMat = "-" + _anc_QTCmd;
                                        _TotalHTEntreeMat = "0"; _TotalHTSortieMat = "-" + _Montant;
                                        _TotalTTCEntreeMat = "0"; _TotalTTCSortieMat = "-" + _Montant;
                                        strManip = "delete from tb_LigneSortie where NumControle ="+_NumControle;
                                    }
                                }
                                else
                                {
                                    // Rows without a stored match are inserted as new lines of
                                    // this exit.
                                    _TypeMouv = "'" + cbTypeOp.Text.Replace("'", "''") + " par modif-ajout'";
                                    _QTCmdEntreeMat = "0"; _QTCmdSortieMat = _QTCmd;
                                    _TotalHTEntreeMat = "0"; _TotalHTSortieMat = _Montant;
                                    _TotalTTCEntreeMat = "0"; _TotalTTCSortieMat = _Montant;

                                    strManip = "insert into tb_LigneSortie (NumSortie, CodeBenef, CodeMat, NumLotMat, " +
                                       "DateFabMat, DatePerMat, RefMat, ClasseMat, CatgMat, SousCatgMat, DescripMat, NatureMat, " +
                                       "FormeMat, CondiMat, PositionMat, TypeMat, NomDepot, QTCmdMat, QTDispoMat, PrixUnitaireMat, " +
                                       "TotalHTMat, TVAMat, ValTVAMat, RemiseMat, ValRemiseMat, TotalTTCMat, ObsLigneSortieMat ) values (" +
                                       _NS + ", " + _CodeBenef + ", " + _CodeMat + ", " + _NumLot + ", " + _DateFabriq + ", " + _DatePeremp + ", " + _Reference + ", " + _ClasseMat + ", " + _CatgMat + ", " + _SousCatgMat + ", " + _Designation + ", " + _NatureMat + ", " + _FormeMat + ", " + _CondMat + ", " + _PositionMat + ", " + _TypeMat + ", " + _NomDepot + ", " + _QTCmd + ", " + _QTDispo + ", " + _UnitPrice + ", " + _Montant + ", " + _TVAMat + ", " + _ValTVAMat + ", " + _Remise + ", " + _Rmz + ", " + _Montant + ", " + _ObsLigneMouvMat + ") ";
                                }
                                // Runs the line update, delete or insert built above.
                                cd_manip = new OleDbCommand(strManip, Conn, _transact);
                                cd_manip.ExecuteNonQuery();
                                #endregion

                                #region Stock
                                // Stock moves only by the variation: with -3, StockTotalMat - -3
                                // adds three back. Rotation is not changed on a modify.
                                if (_TypeMat.ToLower().Contains("rissable") && (_varQTCmd != 0))
                                {
                                    // Reusing _QTCmd for the variation is harmless here because
                                    // the line statement has already run.
                                    _QTCmd = _varQTCmd.ToString().Replace(",", ".");
                                    strManip = "update tb_Matiere set StockTotalMat = (StockTotalMat - " + _QTCmd + ") where CodeMat =" + _CodeMat;
                                    cd_manip = new OleDbCommand(strManip, Conn, _transact);
                                    cd_manip.ExecuteNonQuery();

                                    strManip = "update tb_LotMatiere set StockDispoLotMat = (StockDispoLotMat - " + _QTCmd + ") where CodeMat =" + _CodeMat + " and NumLotMat =" + _NumLot;
                                    cd_manip = new OleDbCommand(strManip, Conn, _transact);
                                    cd_manip.ExecuteNonQuery();

                                    strManip = "update tb_DepotMat set StockLotMat = (StockLotMat - " + _QTCmd + ") where CodeMat =" + _CodeMat + " and NumLotMat =" + _NumLot + " and NomDepot =" + _NomDepot;
                                    cd_manip = new OleDbCommand(strManip, Conn, _transact);
                                    cd_manip.ExecuteNonQuery();
                                }
                                #endregion

                                // No journal row is built when the quantity did not change.
                                if (_varQTCmd != 0)
                                {
                                    #region Mouvment
                                    strManip = "insert into tb_JournalMouvement (" +
                                       "Exercice, Semestre, Trimestre, Periode, " +
                                       "DateMouv, TypeMouv, NumMouv, NumPieceJustif, " +
                                       "CodeFournis, NomFournis" +
                                       ", CodeBenef, NomBenef, Intermediaire, " +
                                       "ClasseMat, CatgMat, SousCatgMat, CodeMat, RefMat, " +
                                       "DescripMat, NatureMat, FormeMat, CondiMat, PositionMat," +
                                       " TypeMat, NumLotMat, NomDepot, QTCmdEntreeMat, QTCmdSortieMat," +
                                       " QTDispoMat, PrixUnitaireMat, RemiseMat, ValRemiseMat, " +
                                       "TotalHTEntreeMat, TotalHTSortieMat, " +
                                       "TVAMat, ValTVAMat, TotalTTCEntreeMat, TotalTTCSortieMat, " +
                                       "ObsLigneMouvMat, isMouvEncode, MvjAjouterPar " +
                                       ") values (" + _ExercS + ", " + _mois + ", " + _Trim + ", " + _period + ", " +
                                       _DateMouv + ", " + _TypeMouv + ", " + _NumMouv + ", " + _NumPieceJustif + ", " +
                                       _CodeFournis + ", " + _NomFournis + ", " + _CodeBenef + ", " + _NomBenef + ", " + _deleg + ", " +
                                       _ClasseMat + ", " + _CatgMat + ", " + _SousCatgMat + ", " + _CodeMat + ", " + _Reference + ", " +
                                       _Designation + ", " + _NatureMat + ", " + _FormeMat + ", " + _CondMat + ", " + _PositionMat + ", " +
                                       _TypeMat + ", " + _NumLot + ", " + _NomDepot + ", " + _QTCmdEntreeMat + ", " + _QTCmdSortieMat + ", " +
                                       _QTDispo + ", " + _UnitPrice + ", " + _Remise + ", " + _Rmz + ", " +
                                       _TotalHTEntreeMat + ", " + _TotalHTSortieMat + ", " +
                                       _TVAMat + ", " + _ValTVAMat + ", " + _TotalTTCEntreeMat + ", " + _TotalTTCSortieMat + ", " +
                                       _ObsLigneMouvMat + ", " + _isMouvEncode + ", " + _MvjAjouterPar +
                                       ") ";
                                    #endregion
                                }
                                // Runs strManip as it stands; when the variation is nonzero it
                                // holds the journal insert built just above.
                                cd_manip = new OleDbCommand(strManip, Conn, _transact);
                                cd_manip.ExecuteNonQuery();
                                #endregion
                            }
                        }

                        // Rewrites the header, matched by NumSortie; the audit stamp goes to
                        // SrtModifierPar instead of SrtAjouterPar.
                        strManip = "update tb_Sortie set TypeOp =" + _TypeOp + ", DateSortie =" + _StrDateLib + ", TotalHT =" + _TotalHT + ", BaseTVA =" + _BaseTVA + ", TVA =" + _TVA +
                            ", ValTVA =" + _ValTVA + ", BaseBIC =" + _BaseBIC + ", BIC =" + _BIC + ", ValBIC =" + _ValBIC + ", RemiseGen =" + _RemiseGen +
                            ", ValRemiseGen =" + _ValRemiseGen + ", TotalTTC =" + _TotalTTC + ", Acompte =" + _Acompte + ", ResteApayer =" + _ResteApayer +
                            ", Devise =" + _Devise + ", isSolde =" + _isSolde + ", ObsOrdonnateur =" + _ObsOrdo + ", ObsGestionnaire =" + _ObsGest +
                            ", Cachet1 =" + _Cachet1 + ", Cachet2 =" + _Cachet2 + ", CodeBenef =" + _CodeBenef + ", NomBenef =" + _NomBenef +
                            ", NumBonCMD =" + _Benef + ", EmetteurBonCMD =" + _EmetteurBonCMD + ", CondiPaieBenef =" + _CondiPaieBenef +
                            ", DelaiPaieBenef =" + _DelaiPaieBenef + ", DateEcheance =" + _DateEcheance + ", DateLivSortie =" + _DateLivSortie +
                            ", AdresseLivBenef =" + _AdresseLivBenef + ", ReclamBenef =" + _ReclamBenef + ", DelegueBenef =" + _deleg +
                            ", Exercice =" + _ExercS + ", Semestre =" + _mois + ", Trimestre =" + _Trim + ", Periode =" + _period +
                            ", SrtModifierPar =" + _SrtModifierPar + " where NumSortie =" + _NS;
                        msgManip = "Mise à jour des données effectuée avec succès!!!";

                        // A modify deducts 2 from the Credit column, against 5 for an insert.
                        fidelisManip = "update tb_galdevelLicence set Credit = (Credit - 2) where NumControle ='galdevel'";
                        fidelisManip2 = "update _ set Credit == (Credit - 2) where NumControle ='galdevel'";
                        #endregion
                    }
                    // The credit statements run after the detail work and before the final header
                    // statement, all in the same transaction.
                    cd_manip = new OleDbCommand(fidelisManip, Conn, _transact);
                    cd_manip.ExecuteNonQuery();

                    cd_manip = new OleDbCommand(fidelisManip2, Conn, _transact);
                    cd_manip.ExecuteNonQuery();
                }
                // Final statement of every mode: header delete, insert or update.
                cd_manip = new OleDbCommand(strManip, Conn, _transact);
                cd_manip.ExecuteNonQuery();

                // Nothing is committed until here, so any failing statement above undoes stock,
                // journal and line changes together.
                _transact.Commit();
                _manipOk = true;
                Conn.Close();

                if (laManip != "D")
                {
                    // In-memory credit follows the database: 5 for an insert, 2 for a modify,
                    // nothing for a delete.
                    varsGlobe._NbrCredit = laManip == "I" ? varsGlobe._NbrCredit - 5 : varsGlobe._NbrCredit - 2;
                }

                // Clearing the mode before reloading makes ChargerSortie refresh the lookup tables
                // with the new stock figures.
                codeModif = "";
                ChargerSortie();
            }
            catch (Exception ex)
            {
                // A committed transaction has a null Connection, so a transaction left from an
                // earlier successful call is not rolled back again.
                if (_transact != null && _transact.Connection != null) { _transact.Rollback(); }
                Conn.Close();
                // The exception text replaces the success message so the caller can show why the
                // save failed.
                msgManip = ex.Message;
            }
        }

        /// <summary>
        /// Rebuilds the row panels for one exit from mesLigneSortie, in the order the lines were
        /// loaded; called whenever tbNumSortie changes.
        /// </summary>
        void LoadLigneSortie(String _numSortie)
        {
            try
            {
                // Skipped while the grid is disabled, that is during an add, so typing a new
                // number does not wipe the rows being entered.
                if (dgListe.IsEnabled)
                {
                    var rq = (from _li in mesLigneSortie.AsEnumerable() where _li.Field<string>("NumSortie") == _numSortie select _li);

                    // Numbering starts at 1, and the running total starts at 0 before the rows add
                    // to it.
                    int i = 1; itmDetSortie.Children.Clear(); _montTotalHT = 0;

                    foreach (DataRow item in rq.AsEnumerable())
                    {
                        _Designation = item["DescripMat"].ToString();
                        _Reference = item["RefMat"].ToString();
                        _UnitPrice = item["PrixUnitaireMat"].ToString();
                        _QTCmd = item["QTCmdMat"].ToString();
                        _Remise = item["RemiseMat"].ToString();
                        // A non-numeric amount counts as 0. The running total is already updated
                        // when the row is created, so the amount's TextChanged handler shows the
                        // total so far.
                        _Montant = item["TotalTTCMat"].ToString(); _Montant = _getFonct.IsFloat(_Montant) ? _Montant : "0";
                        _montTotalHT += double.Parse(_Montant);

                        _NumLot = item["NumLotMat"].ToString();
                        _DateFabriq = item["DateFabMat"].ToString();
                        _DatePeremp = item["DatePerMat"].ToString();
                        _NumControle = item["NumControle"].ToString();
                        _CodeMat = item["CodeMat"].ToString();
                        _TypeMat = item["TypeMat"].ToString();
                        _NomDepot = item["NomDepot"].ToString();

                        // lesData order differs from child order (remise is entry 5, amount 6, lot
                        // 7); AjoutLigneOperation maps each entry to its control.
                        String[] lesData = { i.ToString(), _Designation, _Reference, _UnitPrice, _QTCmd, _Remise, _Montant, _NumLot, _DateFabriq, _DatePeremp, _NumControle, _CodeMat, _TypeMat, _NomDepot };
                        AjoutLigneOperation(i, lesData); i++;
                    }
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat : Ligne sortie", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        /// <summary>
        /// Builds one line panel with 14 children in a fixed order: 0 number, 1 designation, 2
        /// reference, 3 unit price, 4 quantity, 5 lot, 6 manufacture date, 7 expiry date, 8 amount,
        /// 9 remise, 10 NumControle, 11 CodeMat, 12 type, 13 depot. Every handler and ManipSortie
        /// reads children by these indices.
        /// </summary>
        void AjoutLigneOperation(int _numOrdre, String[] lesData)
        {
            try
            {
                // Pads the order number to three digits: 7 gives "007", 42 gives "042", 123 stays
                // "123"; the result is used in the control names and the number box.
                String _ordre = _numOrdre > 99 ? _numOrdre.ToString() : _numOrdre > 9 ? "0" + _numOrdre : "00" + _numOrdre;

                wpItem = new WrapPanel();
                wpItem.Name = "itm" + _ordre;
                // Even rows take the background of lbTotalHT, odd rows stay transparent;
                // wpItem_LostFocus restores the same striping.
                wpItem.Background = _numOrdre % 2 == 0 ? lbTotalHT.Background : System.Windows.Media.Brushes.Transparent;
                wpItem.GotFocus += new RoutedEventHandler(wpItem_GotFocus);
                wpItem.LostFocus += new RoutedEventHandler(wpItem_LostFocus);
                wpItem.PreviewKeyUp += new KeyEventHandler(wpItem_PreviewKeyUp);
                
                //tb num ordre
                tbNumOrdre = new TextBox();
                tbNumOrdre.Name = "tbNumLigne" + _ordre; tbNumOrdre.Width = 30;
                tbNumOrdre.BorderBrush = System.Windows.Media.Brushes.LightGray;
                tbNumOrdre.HorizontalContentAlignment = HorizontalAlignment.Right;
                tbNumOrdre.VerticalContentAlignment = VerticalAlignment.Center;
                tbNumOrdre.Background = System.Windows.Media.Brushes.Transparent; tbNumOrdre.BorderThickness = new Thickness(0, 0, 1, 1);
                tbNumOrdre.MaxHeight = 60; tbNumOrdre.IsReadOnly = true; tbNumOrdre.Text = _ordre;
                wpItem.Children.Add(tbNumOrdre);

                //cb matiere
                cbDesignation = new ComboBox();
                cbDesignation.Name = "cbDesignationMat" + _ordre; cbDesignation.Width = 203;
                cbDesignation.BorderBrush = System.Windows.Media.Brushes.LightGray;
                cbDesignation.VerticalContentAlignment = VerticalAlignment.Center;
                cbDesignation.IsEditable = true;
                cbDesignation.Background = System.Windows.Media.Brushes.Transparent; cbDesignation.BorderThickness = new Thickness(0, 0, 1, 1);
                // The designation is typed or picked; leaving it fills the rest of the row through
                // cbMatiere_LostFocus.
                cbDesignation.MaxHeight = 60; cbDesignation.LostFocus += new RoutedEventHandler(cbMatiere_LostFocus);
                cbDesignation.Text = lesData[1];
                // Designations come from mesMatDispo, so only materials that pass its stock or
                // type rule can be picked.
                cbDesignation.ItemsSource = mesMatDispo.AsDataView();
                cbDesignation.DisplayMemberPath = "DescripMat";
                wpItem.Children.Add(cbDesignation);

                tbReference = new TextBox();
                tbReference.Name = "tbReferenceMat" + _ordre; tbReference.Width = 110;
                tbReference.BorderBrush = System.Windows.Media.Brushes.LightGray;
                tbReference.VerticalContentAlignment = VerticalAlignment.Center;
                tbReference.Background = System.Windows.Media.Brushes.Transparent; tbReference.BorderThickness = new Thickness(0, 0, 1, 1);
                tbReference.MaxHeight = 60; tbReference.GotFocus += new RoutedEventHandler(tbReference_GotFocus);
                tbReference.LostFocus += new RoutedEventHandler(tbReference_LostFocus);
                // Read-only until the designation is left empty, which lets the user type a code
                // or reference instead.
                tbReference.IsReadOnly = true;
                tbReference.TextWrapping = TextWrapping.Wrap;
                tbReference.Text = lesData[2];
                wpItem.Children.Add(tbReference);

                tbPrixUnitaire = new TextBox();
                // Zero width hides the unit price while it still holds the value used in amount
                // calculations.
                tbPrixUnitaire.Name = "tbPrixUnitaireMat" + _ordre; tbPrixUnitaire.Width = 0;
                tbPrixUnitaire.BorderBrush = System.Windows.Media.Brushes.LightGray;
                tbPrixUnitaire.HorizontalContentAlignment = HorizontalAlignment.Right;
                tbPrixUnitaire.VerticalContentAlignment = VerticalAlignment.Center;
                tbPrixUnitaire.Background = System.Windows.Media.Brushes.Transparent; tbPrixUnitaire.BorderThickness = new Thickness(0, 0, 1, 1);
                tbPrixUnitaire.MaxHeight = 60; tbPrixUnitaire.IsReadOnly = true; tbPrixUnitaire.Text = lesData[3];
                wpItem.Children.Add(tbPrixUnitaire);

                tbQuantite = new TextBox();
                tbQuantite.Name = "tbQTCmdMat" + _ordre; tbQuantite.Width = 70;
                tbQuantite.BorderBrush = System.Windows.Media.Brushes.LightGray;
                tbQuantite.HorizontalContentAlignment = HorizontalAlignment.Right;
                tbQuantite.VerticalContentAlignment = VerticalAlignment.Center;
                tbQuantite.Background = System.Windows.Media.Brushes.Transparent; tbQuantite.BorderThickness = new Thickness(0, 0, 1, 1);
                tbQuantite.MaxHeight = 60; tbQuantite.LostFocus += new RoutedEventHandler(tbPrixQuantRemizMat_LostFocus);
                // Return in the quantity box calls tbMontant_GotFocus, moving to the next row or
                // adding one.
                tbQuantite.PreviewKeyUp += new KeyEventHandler(wpQtRemz_PreviewKeyUp);
                tbQuantite.Text = lesData[4];
                wpItem.Children.Add(tbQuantite);

                cbNumLot = new ComboBox();
                cbNumLot.Name = "cbNumLotMat" + _ordre;
                cbNumLot.Width = 78;
                cbNumLot.BorderBrush = System.Windows.Media.Brushes.LightGray;
                cbNumLot.VerticalContentAlignment = VerticalAlignment.Center;
                cbNumLot.IsEditable = false;
                cbNumLot.Background = System.Windows.Media.Brushes.Transparent; cbNumLot.BorderThickness = new Thickness(0, 0, 1, 1);
                cbNumLot.MaxHeight = 60; cbNumLot.GotFocus += new RoutedEventHandler(cbNumLot_GotFocus);
                cbNumLot.LostFocus += new RoutedEventHandler(cbLot_LostFocus);
                // IsEditable is set again here, and this later value wins, so the lot combo
                // accepts typed text.
                cbNumLot.DisplayMemberPath = "NumLotMat"; cbNumLot.IsEditable = true; cbNumLot.Text = lesData[7];
                wpItem.Children.Add(cbNumLot);

                dpDateFabriq = new DatePicker();
                dpDateFabriq.Name = "dpDateFabriqMat" + _ordre;
                dpDateFabriq.Width = 95;
                dpDateFabriq.BorderBrush = System.Windows.Media.Brushes.LightGray;
                dpDateFabriq.VerticalContentAlignment = VerticalAlignment.Center;
                dpDateFabriq.Background = System.Windows.Media.Brushes.Transparent; dpDateFabriq.BorderThickness = new Thickness(0, 0, 1, 1);
                dpDateFabriq.MaxHeight = 60; dpDateFabriq.PreviewKeyUp += new KeyEventHandler(wpDate_PreviewKeyUp);
                dpDateFabriq.Text = lesData[8];
                wpItem.Children.Add(dpDateFabriq);

                dpDatePeremp = new DatePicker();
                dpDatePeremp.Name = "dpDatePerempMat" + _ordre;
                dpDatePeremp.Width = 95;
                dpDatePeremp.BorderBrush = System.Windows.Media.Brushes.LightGray;
                dpDatePeremp.VerticalContentAlignment = VerticalAlignment.Center;
                dpDatePeremp.Background = System.Windows.Media.Brushes.Transparent; dpDatePeremp.BorderThickness = new Thickness(0, 0, 1, 1);
                dpDatePeremp.MaxHeight = 60; dpDatePeremp.PreviewKeyUp += new KeyEventHandler(wpDate_PreviewKeyUp);
                dpDatePeremp.Text = lesData[9];
                wpItem.Children.Add(dpDatePeremp);

                tbMotant = new TextBox();
                tbMotant.Name = "tbMontantMat" + _ordre; tbMotant.Width = 0;
                tbMotant.BorderBrush = System.Windows.Media.Brushes.LightGray;
                tbMotant.HorizontalContentAlignment = HorizontalAlignment.Right;
                tbMotant.VerticalContentAlignment = VerticalAlignment.Center;
                tbMotant.Background = System.Windows.Media.Brushes.Transparent; tbMotant.BorderThickness = new Thickness(0, 0, 1, 1);
                // The TextChanged handler is attached before the text is set below, so loading a
                // row refreshes the total label.
                tbMotant.MaxHeight = 60; tbMotant.TextChanged += new TextChangedEventHandler(tbMontantMat_TextChanged);
                tbMotant.GotFocus += new RoutedEventHandler(tbMontant_GotFocus);
                tbMotant.IsReadOnly = true;
                tbMotant.Text = lesData[6];
                wpItem.Children.Add(tbMotant);

                // Remise, NumControle, CodeMat, type and depot are hidden zero-width boxes that
                // only carry values.
                tbRemise = new TextBox();
                tbRemise.Name = "tbRemiseMat" + _ordre; tbRemise.Width = 0;
                tbRemise.Text = lesData[5];
                wpItem.Children.Add(tbRemise);

                // An empty NumControle marks a row that does not exist yet in tb_LigneSortie.
                tbNumControle = new TextBox();
                tbNumControle.Name = "tbNumControleMat" + _ordre; tbNumControle.Width = 0;
                tbNumControle.Text = lesData[10];
                wpItem.Children.Add(tbNumControle);

                tbCodeMat = new TextBox();
                tbCodeMat.Name = "tbCodeMatMat" + _ordre; tbCodeMat.Width = 0;
                tbCodeMat.Text = lesData[11];
                wpItem.Children.Add(tbCodeMat);

                tbTypeMat = new TextBox();
                tbTypeMat.Name = "tbTypeMatMat" + _ordre; tbTypeMat.Width = 0;
                tbTypeMat.Text = lesData[12];
                wpItem.Children.Add(tbTypeMat);

                tbNomDepot = new TextBox();
                tbNomDepot.Name = "tbNomDepotMat" + _ordre; tbNomDepot.Width = 0;
                tbNomDepot.Text = lesData[13];
                wpItem.Children.Add(tbNomDepot);

                itmDetSortie.Children.Add(wpItem);
                // In edit mode the new row's designation gets focus so entry can continue.
                if (!String.IsNullOrEmpty(codeModif)) { cbDesignation.Focus();  }

            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat : Ajout ligne", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        /// <summary>
        /// Reloads the header list with a WHERE clause built from the chosen criterion and value;
        /// with _filtr false it keeps or drops the last clause depending on _isTous.
        /// </summary>
        void ChargerOut(bool _filtr)
        {
            try
            {
                filtre = _filtr;

                // _isTxt stays false here, so text criteria always become like '%value%'.
                String _crit = cbVariableFiltre.Text; Boolean _isTxt = false;

                if (!_filtr)
                {
                    // With _isTous the clause is dropped and every exit is listed.
                    _where = _isTous ? "" : _where;
                    tbValeurFiltre.Text = "";
                }
                else
                {
                    //exemple: where cl = 'x' and fg = y....
                    _wher1 = String.IsNullOrEmpty(_andor) ? "" : _where.Replace("where", "");//idem ici: cl= 'x' and
                    _where = "";
                    // The value is uppercased and its quotes doubled before it goes into the SQL
                    // text.
                    String _filtrV1 = tbValeurFiltre.Text.ToUpper().Replace("'", "''");

                    //on initialise les signes
                    String _filtrV2 = _crit == "Numéro" ? "NumSortie" : _crit == "Operation" ? "TypeOp" :
                        _crit == "Date sortie" ? "DateValue(DateSortie)" : _crit == "Date livraison" ? "Format(DateLivSortie, 'dd/mm/yyyy')" : _crit == "Bénéficiaire" ? "CodeBenef" :
                        _crit == "Conditions paie" ? "CondiPaieBenef" : _crit == "Délai paie" ? "DelaiPaieBenef" : _crit == "Justicatif" ? "NumBonCMD" :
                        _crit == "Emetteur" ? "EmetteurBonCMD" : _crit == "Valeur" ? "TotalHT" : _crit == "Mois" ? "Periode" :
                        _crit == "Trimestre" ? "Trimestre" : _crit == "Semestre" ? "Semestre" : _crit == "Exercice" ? "Exercice" :
                        _crit == "Creé Par" ? "SrtAjouterPar" : _crit == "Modifié Par" ? "SrtModifierPar" : _crit == "Matière" ? "DescripMat" : "NumSortie";
                    // _val keeps the raw entry with any comparison signs, and _filtrV1 has them
                    // removed. The column chosen above maps each criterion label to a column or
                    // expression, and unknown labels fall back to NumSortie.
                    string _val = _filtrV1, _op = "=";
                    _filtrV1 = _val.Replace("=", "").Replace("<", "").Replace(">", "");
                    // Both date criteria contain "Date" in their expression and compare against a
                    // date literal.
                    if (_filtrV2.Contains("Date"))
                    {
                        DateTime dd = DateTime.Today; String _debMois = _filtrV1, jour = "01";
                        // An entry of one or two characters is a month: "7" gives #7/01/<current
                        // year>#. A longer entry is parsed as a date, and an unparsable one falls
                        // back to today.
                        if (_filtrV1.Length > 2)
                        {
                            try { dd = DateTime.Parse(_filtrV1); }
                            catch (Exception) { }
                            _debMois = dd.Month.ToString();
                            jour = dd.Day.ToString();
                        }
                        _debMois = !String.IsNullOrEmpty(_debMois) ? _debMois : dd.Month.ToString();
                        // Built as month/day/year between # signs, the date literal form of the
                        // database.
                        _filtrV1 = "#" + _debMois + "/" + jour + "/" + dd.Year + "#";
                    }
                    else if (_filtrV2.ToLower().Contains("remise") || _filtrV2.ToLower().Contains("dure") || _filtrV2.ToLower().Contains("delai") || _filtrV2.ToLower().Contains("reclam") || _filtrV2.ToLower().Contains("taxe"))
                    {
                        _filtrV1 = double.Parse(_filtrV1.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);
                        _op = "=";
                    }
                    else
                    {
                        // Text criteria match anywhere: a value "ABC" becomes like '%ABC%'.
                        _filtrV1 = _isTxt ? "'" + _filtrV1 + "'" : "'%" + _filtrV1 + "%'";
                        _op = " like ";
                    }
                    // Signs in the raw entry override the operator: ">=30" gives ">=", "<5" gives
                    // "<".
                    if (_val.Contains("<") || _val.Contains(">"))
                    {
                        _op = _val.Contains("<") ? "<" : ""; _op = _val.Contains(">") ? ">" : _op; _op = _op + (_val.Contains("=") ? "=" : "");
                    }
                    _where = _filtrV2 + _op + _filtrV1;
                    // A beneficiary value matches either the code or the name.
                    _where = _filtrV2 == "CodeBenef" ? "(CodeBenef like " + _filtrV1 + " or NomBenef like " + _filtrV1 + ")" : _where;
                    // A material value keeps the exits that have at least one line whose
                    // designation or code matches.
                    _where = _filtrV2 == "DescripMat" ? "NumSortie in (select NumSortie from tb_LigneSortie where DescripMat like " + _filtrV1 + " or CodeMat like " + _filtrV1 + ")" : _where;
                    
                    _where = " where " + _wher1 + _andor + _where;
                    _where = _where.Replace("|", "where");
                }
                _andor = "";

                // _where is either empty or starts with " where ".
                String strReq = "select * from tb_Sortie " + _where + " order by NumSortie";

                Conn.ConnectionString = StrConn;
                Conn.Open();
                // Only the header dataset is refilled; lines and lookups keep their last load.
                dsSortieBis.Clear();
                MyAdapter.SelectCommand = new OleDbCommand(strReq, Conn);
                MyAdapter.Fill(dsSortieBis, "tb_Sortie");
                mesSortie = dsSortieBis.Tables["tb_Sortie"];
                Conn.Close();

                // Rebinding the same panels as ChargerSortie keeps the form on the filtered list.
                dgListe.ItemsSource = mesSortie.AsDataView();
                spCorps.DataContext = dgListe.ItemsSource;
                brReference.DataContext = dgListe.ItemsSource;
                tbCondiPaieBenef.DataContext = dgListe.ItemsSource;
                myNav = CollectionViewSource.GetDefaultView(dgListe.ItemsSource);

                // Recomputes the total and the count for the filtered rows.
                _ValCATotal = 0;
                foreach (DataRowView dr in dgListe.ItemsSource) { _ValCATotal += double.Parse(dr["TotalHT"].ToString()); }
                lbNbrEnrg.Content = "Enregistrement : " + dgListe.Items.Count;
                tbQtValCATotal.Content = _ValCATotal.ToString(_getFonct.format(_ValCATotal.ToString(), _decimal));
                
            }
            catch (Exception ex) { Conn.Close(); MessageBox.Show(ex.Message, "Compta Mat : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        #region txtb

        /// <summary>
        /// Tab or Return leaves the search box for the name combo, which runs the filter through
        /// this box's LostFocus.
        /// </summary>
        private void tbBeneficiaire_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Return)
            { cbNomBenef.Focus(); }
        }

        /// <summary>
        /// In edit mode, limits the beneficiary combos to codes or names containing the typed text,
        /// ignoring case; an empty box lists all beneficiaries.
        /// </summary>
        private void tbBeneficiaire_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!String.IsNullOrEmpty(codeModif))
                {
                    if (String.IsNullOrEmpty(tbBenefOperation.Text))
                    { cbNomBenef.ItemsSource = mesBenef.AsDataView(); }
                    else
                    {
                        var rq = (from _inf in mesBenef.AsEnumerable()
                                  where _inf.Field<string>("CodeBenef").ToUpper().Contains(tbBenefOperation.Text.ToUpper()) ||
                                  _inf.Field<string>("NomBenef").ToUpper().Contains(tbBenefOperation.Text.ToUpper())
                                  select _inf);
                        cbNomBenef.ItemsSource = rq.AsDataView();
                    }
                    // The code combo shares the name combo's source, so cbNomBenef_LostFocus can
                    // align them by index.
                    cbCodeBenef.ItemsSource = cbNomBenef.ItemsSource;
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat : Recherche", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        #endregion

        #region Classification
        #region ouverture ferme
        private void lbBeneficiaire_GotFocus(object sender, RoutedEventArgs e)
        { tbBenefOperation.Focus(); }

        private void btQReference_Click(object sender, RoutedEventArgs e)
        {
            brReference.Visibility = Visibility.Collapsed;
        }

        private void tbDureLivBenef_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void btRefBenef_Click(object sender, RoutedEventArgs e)
        {
            brReference.Visibility = Visibility.Visible;
        }
        #endregion

        #region wp
        /// <summary>
        /// Highlights the focused row. The test reads the wpItem field, the last row any handler
        /// touched, not the sender.
        /// </summary>
        private void wpItem_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (wpItem.Background != Brushes.LightCyan)
                {
                    wpItem = sender as WrapPanel;
                    wpItem.Background = System.Windows.Media.Brushes.LightCyan;
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        /// <summary>
        /// Restores the striping by position: index 1 (second row) gives number 2, even, so it
        /// takes the label background.
        /// </summary>
        private void wpItem_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                wpItem = sender as WrapPanel;
                _numOrdre = itmDetSortie.Children.IndexOf(wpItem) + 1;
                wpItem.Background = _numOrdre % 2 == 0 ? lbTotalHT.Background : System.Windows.Media.Brushes.Transparent;
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat", MessageBoxButton.OK, MessageBoxImage.Error); }
        }
        #endregion

        #region cb
        /// <summary>
        /// When the designation is left, fills the row from the matching material: reference,
        /// price, code, type, depot, lot choices, a quantity limit and, for an empty quantity, a
        /// default of 1.
        /// </summary>
        private void cbMatiere_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                cbDesignation = sender as ComboBox; wpItem = cbDesignation.Parent as WrapPanel;
                // An empty designation unlocks the reference box so the row can be found by code
                // or reference instead.
                if (String.IsNullOrEmpty(cbDesignation.Text))
                {
                    tbReference = wpItem.Children[2] as TextBox; tbReference.IsReadOnly = false;
                }
                else
                {
                    // Exact match on DescripMat; typed text with no match leaves the row as it is.
                    var rq = (from _item in mesMatDispo.AsEnumerable() where _item.Field<string>("DescripMat") == cbDesignation.Text select _item);
                    if (rq.Count() > 0)
                    {
                        tbReference = wpItem.Children[2] as TextBox;
                        tbReference.Text = rq.ElementAt(0)["RefMat"].ToString();
                        tbReference.IsReadOnly = true;

                        tbPrixUnitaire = wpItem.Children[3] as TextBox;
                        // The unit price is the material's ValVente.
                        tbPrixUnitaire.Text = rq.ElementAt(0)["ValVente"].ToString();

                        tbRemise = wpItem.Children[9] as TextBox; tbRemise.Text = "0";

                        tbCodeMat = wpItem.Children[11] as TextBox;
                        tbCodeMat.Text = rq.ElementAt(0)["CodeMat"].ToString();

                        tbTypeMat = wpItem.Children[12] as TextBox;
                            // The type box gets NatureMat; ManipSortie reads TypeMat again from
                            // mesMatiere for the stock rule.
                            tbTypeMat.Text = rq.ElementAt(0)["NatureMat"].ToString();

                        tbNomDepot = wpItem.Children[13] as TextBox;
                        tbNomDepot.Text = rq.ElementAt(0)["DepotMat"].ToString();

                        // Lot choices are this material's lots that still have stock.
                        var rqlot = (from _inf in mesLotMatiere.AsEnumerable() where _inf.Field<string>("CodeMat") == tbCodeMat.Text select _inf);
                        cbNumLot = wpItem.Children[5] as ComboBox; cbNumLot.Text = "";
                        dpDateFabriq = wpItem.Children[6] as DatePicker; dpDateFabriq.Text = "";
                        dpDatePeremp = wpItem.Children[7] as DatePicker; dpDatePeremp.Text = "";
                        // Without a single lot, the limit is the material's total stock, with its
                        // dot turned into a comma before double.Parse.
                        String _qtDispo = rq.ElementAt(0)["StockTotalMat"].ToString().Replace(".", ",");
                        cbNumLot.ItemsSource = rqlot.AsDataView();
                        // With exactly one lot it is preselected, its dates are filled and its own
                        // stock becomes the limit.
                        if (rqlot.Count() == 1)
                        {
                            cbNumLot.Text = rqlot.ElementAt(0)["NumLotMat"].ToString();
                            dpDateFabriq.Text = rqlot.ElementAt(0)["DateFabLotMat"].ToString();
                            dpDatePeremp.Text = rqlot.ElementAt(0)["DateExpLotMat"].ToString();
                            _qtDispo = rqlot.ElementAt(0)["StockDispoLotMat"].ToString(); _qtDispo = String.IsNullOrEmpty(_qtDispo) ? "0" : _qtDispo;
                        }
                        _qtMaxDispo = double.Parse(_qtDispo);

                        // The limit is stored in the quantity box's Tag, where
                        // tbPrixQuantRemizMat_LostFocus reads it.
                        tbQuantite = wpItem.Children[4] as TextBox; tbQuantite.Tag = _qtMaxDispo.ToString();
                        // An existing quantity is kept; only an empty one becomes 1, with amount =
                        // price × 1.
                        if (String.IsNullOrEmpty(tbQuantite.Text))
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
            catch (Exception ex) { MessageBox.Show("Erreur 1 : " + ex.Message, "Compta Mat ", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        /// <summary>
        /// When a lot is chosen, fills its dates and caps the quantity at the lot's stock: lot
        /// stock 8 and quantity 12 give quantity 8 and amount price × 8.
        /// </summary>
        private void cbLot_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                cbNumLot = sender as ComboBox; wpItem = cbNumLot.Parent as WrapPanel;
                // ElementAt(0) throws when no lot matches the typed text, which shows the "Erreur
                // 3" message.
                if ((cbNumLot.Items.Count > 0) && (!String.IsNullOrEmpty(cbNumLot.Text)))
                {
                    tbCodeMat = wpItem.Children[11] as TextBox;
                    var rqlot = (from _inf in mesLotMatiere.AsEnumerable()
                                 where _inf.Field<string>("CodeMat") == tbCodeMat.Text &&
                                 _inf.Field<string>("NumLotMat") == cbNumLot.Text select _inf);
                    dpDateFabriq = wpItem.Children[6] as DatePicker;
                    dpDateFabriq.Text = rqlot.ElementAt(0)["DateFabLotMat"].ToString();
                    dpDatePeremp = wpItem.Children[7] as DatePicker;
                    dpDatePeremp.Text = rqlot.ElementAt(0)["DateExpLotMat"].ToString();
                    String _qtDispo = rqlot.ElementAt(0)["StockDispoLotMat"].ToString();_qtDispo = String.IsNullOrEmpty(_qtDispo) ? "0" : _qtDispo;
                    _qtMaxDispo = double.Parse(_qtDispo);

                    tbQuantite = wpItem.Children[4] as TextBox;
                    tbQuantite.Tag = _qtMaxDispo.ToString();
                    if (!String.IsNullOrEmpty(tbQuantite.Text))
                    {
 
                        _Quantite = double.Parse(tbQuantite.Text.Replace(" ", ""));
                        if (_Quantite > _qtMaxDispo)
                        {
                            _Quantite = _qtMaxDispo;
                            tbQuantite.Text = _Quantite.ToString(_getFonct.format(_Quantite.ToString(), _decimal));
                            tbPrixUnitaire = wpItem.Children[3] as TextBox;
                            _PrixUnitaire = double.Parse(tbPrixUnitaire.Text.Replace(" ", ""));
                            tbMotant = wpItem.Children[8] as TextBox;
                            _montItemHT = _PrixUnitaire * _Quantite;
                            tbMotant.Text = _montItemHT.ToString();
                        }
                    }
                }
            }
            catch (Exception ex) { MessageBox.Show("Erreur 3 : " + ex.Message, "Compta Mat ", MessageBoxButton.OK, MessageBoxImage.Error); }
        }
        #endregion

        #region UpDown pour wp
        /// <summary>
        /// Keyboard moves between rows: Down or Return goes to the next row's number box, Up to the
        /// previous one. F5 sets the quantity to "0" and the height to 0, which hides the row;
        /// insert then skips it and modify treats an exact "0" as a delete.
        /// </summary>
        private void wpItem_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if ((e.Key == Key.Down) || (e.Key == Key.Return))
                {
                    wpItem = sender as WrapPanel;
                    _numOrdre = itmDetSortie.Children.IndexOf(wpItem) + 1;
                    // On the last row Down does nothing.
                    if (_numOrdre != itmDetSortie.Children.Count)
                    {
                        wpItem = itmDetSortie.Children[_numOrdre] as WrapPanel;
                        tbNumOrdre = wpItem.Children[0] as TextBox;
                        tbNumOrdre.Focus();
                    }
                }
                if (e.Key == Key.Up)
                {
                    wpItem = sender as WrapPanel;
                    _numOrdre = itmDetSortie.Children.IndexOf(wpItem);
                    if (_numOrdre != 0)
                    { wpItem = itmDetSortie.Children[_numOrdre - 1] as WrapPanel; tbNumOrdre = wpItem.Children[0] as TextBox; tbNumOrdre.Focus(); }
                }
                if (e.Key == Key.F5)
                {
                    wpItem = sender as WrapPanel;
                    tbQuantite = wpItem.Children[4] as TextBox; tbQuantite.Text = "0";
                    // Focus moves to the save button so the hidden row cannot keep focus.
                    wpItem.Height = 0; btEnregistrer.Focus();
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat ", MessageBoxButton.OK, MessageBoxImage.Error); }
        }
        /// <summary>
        /// Return in the quantity box acts as if the amount cell had been reached.
        /// </summary>
        private void wpQtRemz_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) { tbMontant_GotFocus(sender, e); }
        }
        #endregion

        #region tb de wp
        /// <summary>
        /// In edit mode, defaults empty price and quantity, caps the quantity at the allowed
        /// maximum for 'rissable' types and recomputes the line amount; any error, such as a blank
        /// row with no material, is silently ignored.
        /// </summary>
        private void tbPrixQuantRemizMat_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!String.IsNullOrEmpty(codeModif))
                {
                    tbQuantite = sender as TextBox; wpItem = tbQuantite.Parent as WrapPanel;
                    tbPrixUnitaire = wpItem.Children[3] as TextBox;
                    tbPrixUnitaire.Text = String.IsNullOrEmpty(tbPrixUnitaire.Text) ? "0" : tbPrixUnitaire.Text;
                    tbQuantite = wpItem.Children[4] as TextBox;
                    tbQuantite.Text = String.IsNullOrEmpty(tbQuantite.Text) ? "1" : tbQuantite.Text;
                    tbMotant = wpItem.Children[8] as TextBox;

                    _PrixUnitaire = double.Parse(tbPrixUnitaire.Text.Replace(" ", ""));
                    _Quantite = double.Parse(tbQuantite.Text.Replace(" ", ""));
                    tbCodeMat = wpItem.Children[11] as TextBox;
                    // ElementAt(0) throws for a row with no known code, which ends the handler
                    // silently.
                    var rqMat = (from _inf in mesMatiere.AsEnumerable() where _inf.Field<string>("CodeMat") == tbCodeMat.Text select _inf);

                    _TypeMat = rqMat.ElementAt(0)["TypeMat"].ToString();
                    // A null Tag marks a row loaded from the database with no lookup since. Its
                    // limit is current stock plus what this line already took: stock 20 and stored
                    // 5 allow 25.
                    if (tbQuantite.Tag == null)
                    {
                        tbNumControle = wpItem.Children[10] as TextBox;
                        var rqAnc = (from _li in mesLigneSortie.AsEnumerable() where _li["NumControle"].ToString() == tbNumControle.Text select _li);
                        String _ancQt = rqAnc.Count() > 0 ? rqAnc.ElementAt(0)["QTCmdMat"].ToString() : "0";
                        String _stkMat = rqMat.ElementAt(0)["StockTotalMat"].ToString();
                        tbQuantite.Tag = (double.Parse(_getFonct.IsFloat(_stkMat) ? _stkMat : "0") + double.Parse(_getFonct.IsFloat(_ancQt) ? _ancQt : "0")).ToString();
                    }
                    _qtMaxDispo = double.Parse(tbQuantite.Tag.ToString());

                    // The test uses >=, so a quantity equal to the limit is also flagged red; only
                    // types containing 'rissable' are capped and flagged.
                    if ((_Quantite >= _qtMaxDispo) && (_TypeMat.Contains("rissable")))
                    { _Quantite = _qtMaxDispo; tbQuantite.Background = Brushes.Red; tbQuantite.Foreground = Brushes.White; }
                    else { tbQuantite.Background = Brushes.Transparent; tbQuantite.Foreground = Brushes.Black; }

                    // Rewritten with the configured decimals; for example, a capped quantity of 25
                    // shows as 25 with that many decimals.
                    tbQuantite.Text = _Quantite.ToString(_getFonct.format(_Quantite.ToString(), _decimal));

                    _montItemHT = _PrixUnitaire * _Quantite;
                    tbMotant.Text = _montItemHT.ToString();
                }
            }
            catch (Exception) { }
        }
        #endregion

        #region DatePicker
        /// <summary>
        /// Return from either date moves to the hidden amount box, whose GotFocus handler advances;
        /// Tab does the same only from the expiry picker, whose name contains "remp".
        /// </summary>
        private void wpDate_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            dpDatePeremp = sender as DatePicker; wpItem = dpDatePeremp.Parent as WrapPanel;
            if (e.Key == Key.Return) { wpItem.Children[8].Focus(); }
            if (e.Key == Key.Tab && dpDatePeremp.Name.Contains("remp")) { wpItem.Children[8].Focus(); }
        }

        #endregion

        #region montant
        /// <summary>
        /// The hidden amount box marks the end of a row. Reaching it on the last row adds an empty
        /// row if the designation is filled: with three rows, focus in row 3 gives 3 ≥ 3 and adds
        /// row 4. Otherwise focus goes to the next row's designation.
        /// </summary>
        private void tbMontant_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                tbMotant = sender as TextBox; wpItem = tbMotant.Parent as WrapPanel;

                _numOrdre = itmDetSortie.Children.IndexOf(wpItem) + 1;

                _isSupEnd = false;
                // When the next row is the last one and was hidden with F5, the current row counts
                // as the end and the new number is the child count, without adding one.
                if (_numOrdre == itmDetSortie.Children.Count - 1)
                {
                    WrapPanel wpEnd = itmDetSortie.Children[_numOrdre] as WrapPanel;
                    _isSupEnd = wpEnd.Height == 0;
                }
                if ((_numOrdre >= itmDetSortie.Children.Count) || _isSupEnd)
                {
                    cbDesignation = wpItem.Children[1] as ComboBox;
                    if (!String.IsNullOrEmpty(cbDesignation.Text))
                    {
                        _numOrdre = itmDetSortie.Children.Count; _numOrdre += _isSupEnd ? 0 : 1;
                        string[] lesData = { _numOrdre.ToString(), "", "", "", "", "", "", "", "", "", "", "", "", "" };
                        AjoutLigneOperation(_numOrdre, lesData);
                    }
                }
                else { wpItem = itmDetSortie.Children[_numOrdre] as WrapPanel; cbDesignation = wpItem.Children[1] as ComboBox; cbDesignation.Focus(); }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat : Ajout ", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        /// <summary>
        /// In edit mode, sums every row's amount into the total; in browse mode it shows the total
        /// kept by LoadLigneSortie. It also writes the total in words.
        /// </summary>
        private void tbMontantMat_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!String.IsNullOrEmpty(codeModif))
                {
                    _montTotalHT = 0;
                    foreach (WrapPanel item in itmDetSortie.Children)
                    {
                        wpItem = item as WrapPanel;
                        tbMotant = wpItem.Children[8] as TextBox;
                        // Empty amounts count as 0; spaces are removed and the text is parsed with
                        // the current culture.
                        _montTotalHT += double.Parse(String.IsNullOrEmpty(tbMotant.Text) ? "0" : tbMotant.Text.Replace(" ", ""));
                    }
                }
                lbTotalHT.Content = _montTotalHT.ToString(_getFonct.format(_montTotalHT.ToString(), _decimal));
                // A total with decimals is split on the comma: 1250,5 gives "1250" and "5", each
                // spelled by MontantLettre with " virgule " between and the currency after.
                if (_decimal > 0 && _montTotalHT.ToString().Contains(","))
                {
                    String[] valdeci = _montTotalHT.ToString().Replace(" ", "").Split(',');
                    lbTotalHTLettre.Content = _getFonct.MontantLettre(valdeci[0]) + " virgule " + _getFonct.MontantLettre(valdeci[1]) + " " + _deviz;
                }
                else
                { lbTotalHTLettre.Content = _getFonct.MontantLettre(_montTotalHT.ToString()) + " " + _deviz; }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat ", MessageBoxButton.OK, MessageBoxImage.Error); }
        }
        #endregion

        #region  reference
        /// <summary>
        /// A read-only reference is skipped and focus goes straight to the quantity.
        /// </summary>
        private void tbReference_GotFocus(object sender, RoutedEventArgs e)
        {
            tbReference = sender as TextBox;
            if (tbReference.IsReadOnly)
            {
                wpItem = tbReference.Parent as WrapPanel;
                tbQuantite = wpItem.Children[4] as TextBox;
                tbQuantite.Focus();
            }
        }

        /// <summary>
        /// When a typed reference is left, finds the material whose RefMat or CodeMat equals it,
        /// ignoring case, and fills the row as cbMatiere_LostFocus does.
        /// </summary>
        private void tbReference_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                tbReference = sender as TextBox;
                if (!tbReference.IsReadOnly)
                {
                    wpItem = tbReference.Parent as WrapPanel;
                    if (!String.IsNullOrEmpty(tbReference.Text))
                    {
                        var rq = (from _item in mesMatDispo.AsEnumerable()
                                  where (_item.Field<string>("RefMat").ToUpper() == tbReference.Text.ToUpper() || _item.Field<string>("CodeMat").ToUpper() == tbReference.Text.ToUpper())
                                  select _item);
                        if (rq.Count() > 0)
                        {
                            cbDesignation = wpItem.Children[1] as ComboBox;
                            cbDesignation.Text = rq.ElementAt(0)["DescripMat"].ToString();

                            tbReference = wpItem.Children[2] as TextBox;
                            tbReference.Text = rq.ElementAt(0)["RefMat"].ToString();

                            tbPrixUnitaire = wpItem.Children[3] as TextBox;
                            tbPrixUnitaire.Text = rq.ElementAt(0)["ValVente"].ToString();

                            tbRemise = wpItem.Children[9] as TextBox; tbRemise.Text = "0";

                            tbCodeMat = wpItem.Children[11] as TextBox;
                            tbCodeMat.Text = rq.ElementAt(0)["CodeMat"].ToString();

                            tbTypeMat = wpItem.Children[12] as TextBox;
                            tbTypeMat.Text = rq.ElementAt(0)["NatureMat"].ToString();

                            tbNomDepot = wpItem.Children[13] as TextBox;
                            tbNomDepot.Text = rq.ElementAt(0)["DepotMat"].ToString();

                            var rqlot = (from _inf in mesLotMatiere.AsEnumerable() where _inf.Field<string>("CodeMat") == tbCodeMat.Text select _inf);
                            cbNumLot = wpItem.Children[5] as ComboBox; cbNumLot.Text = "";
                            dpDateFabriq = wpItem.Children[6] as DatePicker; dpDateFabriq.Text = "";
                            dpDatePeremp = wpItem.Children[7] as DatePicker; dpDatePeremp.Text = "";
                            String _qtDispo = rq.ElementAt(0)["StockTotalMat"].ToString().Replace(".", ",");
                            cbNumLot.ItemsSource = rqlot.AsDataView();
                            if (rqlot.Count() == 1)
                            {
                                cbNumLot.Text = rqlot.ElementAt(0)["NumLotMat"].ToString();
                                dpDateFabriq.Text = rqlot.ElementAt(0)["DateFabLotMat"].ToString();
                                dpDatePeremp.Text = rqlot.ElementAt(0)["DateExpLotMat"].ToString();
                                _qtDispo = rqlot.ElementAt(0)["StockDispoLotMat"].ToString(); _qtDispo = String.IsNullOrEmpty(_qtDispo) ? "0" : _qtDispo;
                            }
                            _qtMaxDispo = double.Parse(_qtDispo);

                            tbQuantite = wpItem.Children[4] as TextBox; tbQuantite.Tag = _qtMaxDispo.ToString();
                            if (String.IsNullOrEmpty(tbQuantite.Text))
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
            catch (Exception ex) { MessageBox.Show("Erreur 2 : " + ex.Message, "Compta Mat ", MessageBoxButton.OK, MessageBoxImage.Error); }
        }
        #endregion

        #region cbNumLot
        /// <summary>
        /// With at most one lot there is nothing to choose, so focus jumps to the manufacture date.
        /// </summary>
        private void cbNumLot_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                cbNumLot = sender as ComboBox;
                if (cbNumLot.Items.Count <= 1)
                {
                    wpItem = cbNumLot.Parent as WrapPanel;
                    dpDateFabriq = wpItem.Children[6] as DatePicker;
                    dpDateFabriq.Focus();
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat : Ajout ", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        #endregion        
        #endregion

        #region btn_CUD
        /// <summary>
        /// Starts a new exit: moves past the last record to empty the bound fields, generates a
        /// number when auto-numbering is on, leaves one empty row, disables the grid and sets
        /// codeModif to "I".
        /// </summary>
        private void btAjout_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                myNav.MoveCurrentToLast(); _drNum = "";
                myNav.MoveCurrentToNext();
                
                // Auto-numbering is on when the setting reads "true" in any case or "1"; otherwise
                // the number stays empty and must be typed.
                if (varsGlobe._isNumAuto.ToLower() == "true" || varsGlobe._isNumAuto == "1")
                { _drNum = _getFonct.NewNumAuto(mesNumSor, "NumSortie", varsGlobe._InitNumSortie); }
                
                itmDetSortie.Children.Clear();

                String[] lesData = { 1.ToString(), "", "", "", "", "", "", "", "", "", "", "", "", "" };
                AjoutLigneOperation(1, lesData);

                // A disabled grid keeps LoadLigneSortie from rebuilding the rows when the number
                // box changes.
                dgListe.IsEnabled = false;

                tbNumSortie.Text = _drNum;
                codeModif = "I";

                cbTypeOp.Text = "";
                // The exit date defaults to today, and the delivery date to today plus the
                // delivery delay, which starts at 0.
                dpDateSortie.Text = DateTime.Today.ToString();
                tbDureLivBenef.Text = "0";
                dpDateLivSortie.Text = DateTime.Today.AddDays(int.Parse(tbDureLivBenef.Text)).ToString();
                tbCondiPaieBenef.Text = ""; tbReclamBenef.Text = "0";

                lbTotalHT.Content = "0";

                // Placeholder remarks; tbObservationSortie_GotFocus and LostFocus clear and
                // restore them.
                tbObsOrdonnateur.Text = "Observations ordonnateur";
                tbObsGestionnaire.Text = "Observations gestionnaire";
                cbNomBenef.SelectedIndex =-1;

                // Saving is enabled only while credit remains.
                if (varsGlobe._NbrCredit > 0)
                {
                    btEnregistrer.IsEnabled = true;
                    btAnnuler.IsEnabled = true;
                }
                else { MessageBox.Show("Vous n'avez plus de crédit pour continuer!!!", "Compta Mat : Nouvelle opération ", MessageBoxButton.OK, MessageBoxImage.Warning); }

                // Focus goes to the number box when it still needs typing, else to the operation
                // type.
                if (String.IsNullOrEmpty(_drNum))
                { tbNumSortie.Focus(); }
                else { cbTypeOp.Focus(); }

            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat : Nouvelle opération ", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        /// <summary>
        /// Clears a placeholder on focus; the box is identified by its name containing "rdo" or
        /// "naire".
        /// </summary>
        private void tbObservationSortie_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tbObs =sender as TextBox;
            if (tbObs.Name.Contains("rdo")) { tbObs.Text = tbObs.Text == "Observations ordonnateur" ? "" : tbObs.Text; }
            if (tbObs.Name.Contains("naire")) { tbObs.Text = tbObs.Text == "Observations gestionnaire" ? "" : tbObs.Text; }
        }

        /// <summary>
        /// Puts the placeholder back when the box is left empty.
        /// </summary>
        private void tbObservationSortie_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tbObs = sender as TextBox;
            if (tbObs.Name.Contains("rdo")) { tbObs.Text = String.IsNullOrEmpty(tbObs.Text) ? "Observations ordonnateur" : tbObs.Text; }
            if (tbObs.Name.Contains("naire")) { tbObs.Text = String.IsNullOrEmpty(tbObs.Text) ? "Observations gestionnaire" : tbObs.Text; }
        }

        /// <summary>
        /// Allows a modify only when the exit's number is not among the movements already marked as
        /// encoded. Moving back and then to the same position refreshes the bound form, then
        /// codeModif becomes "U".
        /// </summary>
        private void btModif_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Boolean _isSortieExisteJrnl = false;
                // mesCodeJrnl reflects the last browse-mode load.
                foreach (DataRow rqJrnl in mesCodeJrnl.AsEnumerable())
                {
                    if (rqJrnl["NumMouv"].ToString() == tbNumSortie.Text)
                    {
                        _isSortieExisteJrnl = true;
                        break;
                    }
                }
                if (!_isSortieExisteJrnl)
                {
                    dgIndexBis = dgIndex;
                    myNav.MoveCurrentToPrevious();
                    myNav.MoveCurrentToPosition(dgIndexBis);

                    codeModif = "U";
                    if (varsGlobe._NbrCredit > 0)
                    { btEnregistrer.IsEnabled = true; }
                    else { MessageBox.Show("Vous n'avez plus de crédit pour continuer!!!", "Compta Mat : Modifiacation opération ", MessageBoxButton.OK, MessageBoxImage.Warning); }
                }
                else
                { MessageBox.Show("Impossible de modifier cette opération car elle est encodée dans le journal des mouvements", "Compta Mat : Modifiacation opération ", MessageBoxButton.OK, MessageBoxImage.Warning); }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat : Modifiacation opération ", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        /// <summary>
        /// Opens the beneficiary window without blocking this one; new beneficiaries appear here
        /// after the next browse-mode reload.
        /// </summary>
        private void btBeneficiaire_Click(object sender, RoutedEventArgs e)
        {
            Beneficiaire _ben = new Beneficiaire();
            _ben.Show();
        }

        private void btMatiere_Click(object sender, RoutedEventArgs e)
        {
            Matiere _mat = new Matiere();
            _mat.Show();
        }

        /// <summary>
        /// Each change of the exit number, from navigation or typing, rebuilds the line rows.
        /// </summary>
        private void tbNumSortie_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                LoadLigneSortie(tbNumSortie.Text);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// After confirmation, deletes the current exit unless its number is among the encoded
        /// movements. The result message is shown whether the delete worked or not.
        /// </summary>
        private void btSuppr_Click(object sender, RoutedEventArgs e)
        {
            String str = "Voulez vous supprimer l'enregistrement encours ?";
            MessageBoxResult result = MessageBox.Show(str, "Compta Mat : Suppression", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == System.Windows.MessageBoxResult.Yes)

            {
                Boolean _isSortieExisteJrnl = false;
                foreach (DataRow rqJrnl in mesCodeJrnl.AsEnumerable())
                {
                    if (rqJrnl["NumMouv"].ToString() == tbNumSortie.Text)
                    {
                        _isSortieExisteJrnl = true;
                        break;
                    }
                }

                if (!_isSortieExisteJrnl)
                {
                    ManipSortie("D"); codeModif = "";
                    // An error message starting with "Cela" is replaced by a fixed explanation
                    // about the link to the movement journal.
                    String _manip = msgManip.StartsWith("Cela") ? "Impossible de supprimer car il est lié dans le journal des entrées et sorties" : msgManip;
                    MessageBox.Show(_manip, "Compta Mat : Suppression", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                { MessageBox.Show("Impossible de supprimer cette opération car elle est encodée dans le journal des mouvements", "Compta Mat : Modifiacation opération ", MessageBoxButton.OK, MessageBoxImage.Warning); }

            }
        }

        /// <summary>
        /// Saves according to the mode. A failed save shows the error and keeps the form in edit
        /// mode so the entry is not lost.
        /// </summary>
        private void btEnregistrer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (codeModif != "")
                {
                    if (codeModif == "U")
                    {
                        String str = "Voulez vous porter les modifications ?";
                        MessageBoxResult result = MessageBox.Show(str, "Compta Mat : Modification", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == System.Windows.MessageBoxResult.Yes)
                        {
                            // A modify reselects the record that was being edited, kept in
                            // dgIndexBis.
                            ManipSortie("U"); if (!_manipOk) { MessageBox.Show(msgManip, "Compta Mat : Modification", MessageBoxButton.OK, MessageBoxImage.Error); return; } btEnregistrer.IsEnabled = false; dgListe.IsEnabled = true; codeModif = "";
                            myNav.MoveCurrentToPosition(dgIndexBis);
                            MessageBox.Show(msgManip, "Compta Mat : Modification", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                    if (codeModif == "I")
                    {
                        String str = "Voulez vous enregistrer ces données ?";
                        MessageBoxResult result = MessageBox.Show(str, "Compta Mat : Ajout", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == System.Windows.MessageBoxResult.Yes)
                        {
                                                       
                            // An add needs a number, a type, a beneficiary, a date and at least
                            // one row panel.
                            if (!String.IsNullOrEmpty(tbNumSortie.Text) && !String.IsNullOrEmpty(cbTypeOp.Text) && !String.IsNullOrEmpty(cbNomBenef.Text) && !String.IsNullOrEmpty(dpDateSortie.Text) && itmDetSortie.Children.Count > 0)
                            {
                                ManipSortie("I");
                                if (!_manipOk) { MessageBox.Show(msgManip, "Compta Mat : Ajout", MessageBoxButton.OK, MessageBoxImage.Error); return; }

                                // The newly added exit sorts last by number, so the last grid row
                                // is selected.
                                myNav.MoveCurrentToLast();
                                dgIndex = dgListe.Items.Count - 1; dgListe.SelectedIndex = dgIndex;
                                MessageBox.Show(msgManip, "Compta Mat : Ajout", MessageBoxButton.OK, MessageBoxImage.Information);
                                btEnregistrer.IsEnabled = false; dgListe.IsEnabled = true; codeModif = "";
                            }
                            else
                            { MessageBox.Show("Un numéro de sortie, une date, un type, un bénéficaire et au moins un article sont obligatoires", "Compta Mat : Ajout", MessageBoxButton.OK, MessageBoxImage.Warning); }
                        }
                    }
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat : Enregistrement données", MessageBoxButton.OK, MessageBoxImage.Error); }
        }
        #endregion
        #region btn_Navig
        /// <summary>
        /// Moving before the first record leaves the bound number empty, which snaps back to the
        /// first record.
        /// </summary>
        private void btPrecedent_Click(object sender, RoutedEventArgs e)
        {
            myNav.MoveCurrentToPrevious();
            if (tbNumSortie.Text == "") { myNav.MoveCurrentToFirst(); }
        }

        /// <summary>
        /// Moving past the last record leaves the number empty, which snaps back to the last
        /// record.
        /// </summary>
        private void btSuivant_Click(object sender, RoutedEventArgs e)
        {
            myNav.MoveCurrentToNext();
            if (tbNumSortie.Text == "") { myNav.MoveCurrentToLast(); }
        }

        /// <summary>
        /// Keeps myNav on the grid's selection; selecting another exit disables save, ending any
        /// pending save.
        /// </summary>
        private void dgListe_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                btEnregistrer.IsEnabled = false;
                dgIndex = dgListe.SelectedIndex;
                myNav.MoveCurrentToPosition(dgIndex);
            }
            catch (Exception) { }
        }
        #endregion

        #region autre binding
        /// <summary>
        /// Fills the operation types once, on first focus.
        /// </summary>
        private void cbTypeOp_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cbTypeOp.Items.Count <= 0)
                {
                    cbTypeOp.Items.Clear();

                    cbTypeOp.Items.Add("Sortie");
                    cbTypeOp.Items.Add("Affectation");
                    cbTypeOp.Items.Add("Tansfert");
                    cbTypeOp.Items.Add("Reforme");
                    cbTypeOp.Items.Add("Cotation");
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// In edit mode, selects the same beneficiary in the code combo by index and binds the
        /// reference panel to it. The delivery date becomes the exit date plus the delivery days,
        /// with 0 for a non-numeric value: 7 days gives the date a week after the exit.
        /// </summary>
        private void cbNomBenef_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!String.IsNullOrEmpty(codeModif))
                {
                    cbCodeBenef.SelectedIndex = cbNomBenef.SelectedIndex;

                    if (!String.IsNullOrEmpty(cbCodeBenef.Text))
                    {
                        var rq = (from _bn in mesBenef.AsEnumerable() where _bn.Field<string>("CodeBenef") == cbCodeBenef.Text select _bn);
                        brReference.DataContext = rq.AsDataView(); tbCondiPaieBenef.DataContext = rq.AsDataView();

                        if (!String.IsNullOrEmpty(dpDateSortie.Text))
                        {
                            int sent_NDD = _getFonct.IsNumeric(tbDureLivBenef.Text) ? int.Parse(tbDureLivBenef.Text) : 0;
                            dpDateLivSortie.SelectedDate = dpDateSortie.SelectedDate.Value.AddDays(sent_NDD);
                        }
                    }
                }
            }
            catch (Exception ex) { MessageBox.Show("Erreur : " + ex.Message); }
        }

        /// <summary>
        /// Shows the stamp image at the stored path; an invalid path leaves the previous image
        /// without an error.
        /// </summary>
        private void tbCachet1_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                imgCachet1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(tbCachet1.Text, UriKind.RelativeOrAbsolute));
            }
            catch (Exception) { }
        }

        private void tbCachet2_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                imgCachet2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(tbCachet2.Text, UriKind.RelativeOrAbsolute));
            }
            catch (Exception) { }
        }

        /// <summary>
        /// After confirmation, copies a chosen image into the hidden signature folder under a new
        /// GUID prefix ("N" format, 32 hex digits) plus "_" and the original name. A failed copy is
        /// ignored and the path is still set; a button name containing "1" fills the first stamp.
        /// </summary>
        private void btCachet_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                String str_Chargd = "Voulez vous charger une signature  ?";
                MessageBoxResult evenm_nChargd = MessageBox.Show(str_Chargd, "Compta Mat : signature", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (evenm_nChargd == MessageBoxResult.Yes)
                {
                    Microsoft.Win32.OpenFileDialog openFileDlg = new Microsoft.Win32.OpenFileDialog();
                    openFileDlg.Filter = "Image Files(*.png;*.jpg; *.jpeg; *.gif; *.bmp)|*.png;*.jpg; *.jpeg; *.gif; *.bmp";
                    if (openFileDlg.ShowDialog() == true)
                    {
                        Button btsource = sender as Button;
                        if (!Directory.Exists(_dossierFichier)) {
                            Directory.CreateDirectory(_dossierFichier);
                            File.SetAttributes(_dossierFichier, FileAttributes.Hidden);
                        }

                        String sourceFile = openFileDlg.FileName;
                        String destFile = System.IO.Path.Combine(_dossierFichier, Guid.NewGuid().ToString("N") + "_" + openFileDlg.SafeFileName);

                        try
                        {
                            System.IO.File.Copy(sourceFile, destFile, true);
                        }
                        catch (Exception) { }
                        if (btsource.Name.Contains("1")) { tbCachet1.Text = destFile; } else { tbCachet2.Text = destFile; }
                    }
                }
            }
            catch (Exception ex) { MessageBox.Show("Erreur survenue lors du chargement de la signature\n" + ex.Message, "Compta Mat : Chargement", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        /// <summary>
        /// Discards the current edit by reloading, which also clears codeModif; moving back and
        /// forward refreshes the bound form.
        /// </summary>
        private void btAnnuler_Click(object sender, RoutedEventArgs e)
        {
            ChargerSortie();
            dgListe.IsEnabled = true;
            btAnnuler.IsEnabled = false;
            myNav.MoveCurrentToPrevious(); myNav.MoveCurrentToNext();
        }

        /// <summary>
        /// Binds the beneficiary lists on first focus, but only in edit mode.
        /// </summary>
        private void cbNomBenef_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cbNomBenef.Items.Count <= 0 && !String.IsNullOrEmpty(codeModif))
                {
                    cbNomBenef.ItemsSource = mesBenef.AsDataView();
                    cbCodeBenef.ItemsSource = cbNomBenef.ItemsSource;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Clicking the grid during an edit reloads the data and drops the unsaved changes.
        /// </summary>
        private void dgListe_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(codeModif))
            { ChargerSortie(); }
        }

        /// <summary>
        /// Sets the global flag to "Out" before opening the movement journal window.
        /// </summary>
        private void btListing_Click(object sender, RoutedEventArgs e)
        {
            varsGlobe._InOrOut = "Out";
            JournalEntreeSortie _JrnlSortie = new JournalEntreeSortie();
            _JrnlSortie.Show();
        }
        #endregion

        #region filtres
        
        /// <summary>
        /// Fills the filter criteria once; "Matière" is not listed but is set directly by
        /// btRecherche_Click.
        /// </summary>
        private void cbVariableFiltre_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cbVariableFiltre.Items.Count <= 0)
                {
                    cbVariableFiltre.Items.Add("Tous");
                    cbVariableFiltre.Items.Add("Numéro");
                    cbVariableFiltre.Items.Add("Operation");
                    cbVariableFiltre.Items.Add("Date sortie");
                    cbVariableFiltre.Items.Add("Bénéficiaire");
                    cbVariableFiltre.Items.Add("Justicatif");
                    cbVariableFiltre.Items.Add("Emetteur");
                    cbVariableFiltre.Items.Add("Date livraison");
                    cbVariableFiltre.Items.Add("Conditions paie");
                    cbVariableFiltre.Items.Add("Délai paie");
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
        /// "Tous" sets _isTous so ChargerOut drops any clause; any other criterion builds a new
        /// one.
        /// </summary>
        private void btFiltrer_Click(object sender, RoutedEventArgs e)
        {
            if (cbVariableFiltre.Text != "Tous") { ChargerOut(true); } else { _isTous = true; ChargerOut(false); }
        }

        private void tbValeurFiltre_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) { btFiltrer_Click(sender, e); }
        }
        #endregion



        /// <summary>
        /// The search box filters by material through the "Matière" criterion.
        /// </summary>
        private void btRecherche_Click(object sender, RoutedEventArgs e)
        {
            cbVariableFiltre.Text = "Matière"; tbValeurFiltre.Text = tbRecherche.Text;
            btFiltrer_Click(sender, e);
        }

        /// <summary>
        /// Removes the placeholder text when the box gets focus.
        /// </summary>
        private void tbRecherche_GotFocus(object sender, RoutedEventArgs e)
        {
            if (tbRecherche.Text.Equals("Votre recherche ici !!!")) { tbRecherche.Text = ""; }
        }

        private void tbRecherche_LostFocus(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(tbRecherche.Text)) { tbRecherche.Text = "Votre recherche ici !!!"; }
        }

        private void tbRecherche_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) { btRecherche_Click(sender, e); }
        }


        /// <summary>
        /// Prints the exit: an order document and a delivery note, each repeated tbNbrFact times (1
        /// when not numeric). Beneficiary details come from mesBenef by code; ElementAt(0) throws
        /// when the code is not found, which shows the error box.
        /// </summary>
        private void btImprimer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Controls.PrintDialog printDialog = new System.Windows.Controls.PrintDialog();
                int _nbrFact = _getFonct.IsNumeric(tbNbrFact.Text) ? int.Parse(tbNbrFact.Text) : 1;

                String _numOP = tbNumSortie.Text;
                string[] _lesTot = { lbTotalHT.Content.ToString(), lbTotalHTLettre.Content.ToString(), tbObsOrdonnateur.Text, tbObsGestionnaire.Text, "", ""};

                var rqBen = (from _cl in mesBenef.AsEnumerable() where _cl.Field<string>("CodeBenef") == cbCodeBenef.Text select _cl);

                string[] lesClient = { _numOP, dpDateSortie.Text, dpDateLivSortie.Text,
                                         tbCondiPaieBenef.Text,tbDelaiPaie.Text, tbNumBonCMD.Text,
                                         tbEmetteurBonCMD.Text, tbAdresseLivBenef.Text, tbReclamBenef.Text,
                                         cbNomBenef.Text, cbCodeBenef.Text,
                                         rqBen.ElementAt(0)["BPBenef"].ToString(),
                                         rqBen.ElementAt(0)["VilleBenef"].ToString(),
                                         rqBen.ElementAt(0)["PaysBenef"].ToString(),
                                         rqBen.ElementAt(0)["AdresseFactBenef"].ToString(),
                                         rqBen.ElementAt(0)["Tel1Benef"].ToString(),
                                         rqBen.ElementAt(0)["Tel2Benef"].ToString(),
                                         rqBen.ElementAt(0)["FaxBenef"].ToString(),
                                         rqBen.ElementAt(0)["GSMBenef"].ToString(),
                                         rqBen.ElementAt(0)["EmailBenef"].ToString(), rqBen.ElementAt(0)["ReseauBenef"].ToString(),
                                         rqBen.ElementAt(0)["ContactRespBenef"].ToString()};

                // With automatic printing on, both documents go to the default printer with no
                // dialog or confirmation.
                if (varsGlobe._isImpAuto.ToLower() == "true" || varsGlobe._isImpAuto == "1")
                {
                    FlowDocument doc = _export.documentImpressionOrdre(imgLogoS, cbTypeOp.Text, lesClient, itmDetSortie, _lesTot, wpLesCachet); doc.Name = "ImprimeOrdre";
                    IDocumentPaginatorSource idpOrdre = doc;

                    FlowDocument docb = _export.documentImpressionBodro(imgLogoS, cbTypeOp.Text, lesClient, itmDetSortie, _lesTot, wpLesCachet); docb.Name = "ImprimeOrdre";
                    IDocumentPaginatorSource idpBor = docb;
                    // Each copy prints the order and then the delivery note, so with 2 copies the
                    // printer receives four jobs.
                    for (int i = 0; i < _nbrFact; i++)
                    {
                        printDialog.PrintDocument(idpOrdre.DocumentPaginator, "IMPORDRE_" + _numOP);
                        printDialog.PrintDocument(idpBor.DocumentPaginator, "IMPBRDRO_" + _numOP);
                    }
                }
                else
                {
                    String str = "Voulez vous imprimer ?";
                    MessageBoxResult result = MessageBox.Show(str, "Compta Mat : Impression", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    // Otherwise the user confirms, then chooses a printer in the dialog before the
                    // same copy loop runs.
                    if (result == MessageBoxResult.Yes)
                    {
                        if (printDialog.ShowDialog() == true)
                        {
                            FlowDocument doc = _export.documentImpressionOrdre(imgLogoS, cbTypeOp.Text, lesClient, itmDetSortie, _lesTot, wpLesCachet); doc.Name = "ImprimeOrdre";
                            IDocumentPaginatorSource idpOrdre = doc;

                            FlowDocument docb = _export.documentImpressionBodro(imgLogoS, cbTypeOp.Text, lesClient, itmDetSortie, _lesTot, wpLesCachet); docb.Name = "ImprimeOrdre";
                            IDocumentPaginatorSource idpBor = docb;
                            for (int i = 0; i < _nbrFact; i++)
                            {
                                printDialog.PrintDocument(idpOrdre.DocumentPaginator, "IMPORDRE_" + _numOP);
                                printDialog.PrintDocument(idpBor.DocumentPaginator, "IMPBRDRO_" + _numOP);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat : Impression", MessageBoxButton.OK, MessageBoxImage.Error); }
        }
    }
}
