/*
 * Shows a journal of stock entries or exits and lets the user filter, group, export, save and
 * print it. LieParam first chooses, from a global setting, the header and line tables and the
 * column names for the mode. ChargerJourInOut then builds a WHERE clause from the chosen field and
 * value, joins the two tables through OleDb, and fills the grid, the totals and the saved-report
 * list. GroupPar regroups the same rows by one or two keys into label rows with statistics, and
 * documentImpressionJournal lays the rows out as a paginated FlowDocument. The handlers share
 * state through fields such as _where, _andor, filtre, _allindex and the parallel report arrays,
 * so the order of calls matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.OleDb;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;

namespace ComptaMat
{
    /// <summary>
    /// Logique d'interaction pour JournalEntreeSortie.xaml
    /// </summary>
    public partial class JournalEntreeSortie : Window
    {
        /// <summary>
        /// One connection object is reused by every query and command here. Each method sets the
        /// connection string, opens it, runs its commands and closes it, so two operations must
        /// never run on it at the same time.
        /// </summary>
        OleDbConnection Conn = new OleDbConnection();
        /// <summary>
        /// The adapter's SelectCommand is replaced before each Fill in ChargerJourInOut, so the
        /// three loads run one after another on the same open connection.
        /// </summary>
        OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
        OleDbTransaction _transact;
        OleDbCommand cd_manip;
        /// <summary>
        /// Holds the tables "tb_Mouv", "tb_Rapport" and, in entry mode, "tb_PV". It is cleared at
        /// the start of every load so the tables are refilled instead of growing with duplicate
        /// rows.
        /// </summary>
        DataSet dsJourInOut = new DataSet();
        /// <summary>
        /// Joined movement rows from the last load. The grid, the grouping, the column chooser,
        /// export and printing all read it, and its column names are the aliases given in the
        /// select query.
        /// </summary>
        DataTable mesMouv = new DataTable();
        DataTable mesRapport = new DataTable();
        /// <summary>
        /// PV rows, filled only in entry mode. The journal printout looks up each row's
        /// justificatif number in this table to get the budget, financing and PV date.
        /// </summary>
        DataTable mesPV= new DataTable();
        string StrConn = ConnexionDATA._stringCon;
        /// <summary>
        /// Header table (aliased m in the query) and line table (aliased f) for the current mode.
        /// Both are set by LieParam and joined on the movement number column.
        /// </summary>
        string tb_Mere = "";
        string tb_Fille = ""; 
        /// <summary>
        /// Set by LieParam for the mode. _QtInOut and _ValInOut are the column aliases and labels
        /// for quantity and value. _NumInOut, _DateInOut and _JustifInOut are header-table column
        /// names. _sing is "+" or "-" and gives the quantity after the movement.
        /// </summary>
        string _QtInOut = "", _ValInOut = "", _NumInOut="", _DateInOut = "", _JustifInOut = "", _sing ="";
        /// <summary>
        /// The underscored names hold display aliases such as "Code Bénéf", and the plain names
        /// hold the matching database column names such as "CodeBenef". The query aliases one to
        /// the other, so each pair must describe the same column.
        /// </summary>
        string _CodeBenFourn = "", _NomBenFourn = "", CodeBenFourn ="", NomBenFourn ="";
        /// <summary>
        /// Database column names for the user who added and the user who last modified the
        /// movement. They appear in the query as "Fait Par" and "Modifié Par".
        /// </summary>
        string  _InOutAjouterPar ="" , _InOutModifPar = "";
        /// <summary>
        /// Holds "Entrée" or "Sortie". It is used in labels, as the Where2 key of saved reports
        /// and, through Contains("ntr"), to tell entry mode apart, since only "entrée" contains
        /// "ntr".
        /// </summary>
        string _LeType = "";
        /// <summary>
        /// Display label and database column for the intermediary (delegate for exits, mediator for
        /// entries).
        /// </summary>
        string _NomItermed="", NomItermed="";
        /// <summary>
        /// _where is the whole current WHERE clause including the keyword, or empty. _wher1 keeps
        /// the previous clause without its "where" when filters are chained. _andor is " and ", "
        /// or " or empty, and only the next filtered load uses it.
        /// </summary>
        string _where = "", _wher1="", _andor= "";
        /// <summary>
        /// Sums of quantity and value over the rows shown in the grid, rebuilt from zero on every
        /// load.
        /// </summary>
        double _stkTotInOut = 0, _valTotInOut = 0;
        /// <summary>
        /// Number of decimals used for display. LieParam replaces the 2 with the global precision
        /// setting.
        /// </summary>
        int _decimal = 2;
        /// <summary>
        /// When _isTous is true, an unfiltered load clears _where. When it is false (a saved report
        /// was just applied), the restored clause is kept. filtre records whether the last load was
        /// filtered, so GroupPar can select the same rows as the grid.
        /// </summary>
        bool _isTous = true, filtre = false;
        /// <summary>
        /// Index of the saved report to reselect in cbSavedSelect after each reload; -1 selects
        /// nothing.
        /// </summary>
        int _allindex = -1;
        lesFonctions _getFonct = new lesFonctions();
        Import_Export _export = new Import_Export();
        
        /// <summary>
        /// Selected column positions joined with "-", for example "0-3-7", as written to
        /// ChampsRapport.
        /// </summary>
        string _leschpRap = "";
        /// <summary>
        /// These four arrays run parallel to the items of cbSavedSelect: column positions, title,
        /// Where1 and Where2 of each saved report, all at the same index as the report name.
        /// </summary>
        string[] lesChamp;
        string[] lesTitre;
        string[] lesWere1;
        string[] lesWere2;
        /// <summary>
        /// Set by SelectionChanged and checked on LostFocus, so a saved report is applied only
        /// after the user actually picked one.
        /// </summary>
        bool _slechange = false;
        public JournalEntreeSortie()
        {
            // LieParam must run before the first load because the query is assembled from the
            // table and column names it sets. The first load is unfiltered and shows the current
            // year.
            InitializeComponent();
            LieParam();
            ChargerJourInOut(false);
        }
        /// <summary>
        /// Builds the WHERE clause (when _filtr is true) and runs the journal query, the
        /// saved-report query and, in entry mode, the PV query. It then shows the rows, computes
        /// the totals and refills the saved-report combo and its parallel arrays. Any error closes
        /// the connection and shows the message.
        /// </summary>
        private void ChargerJourInOut(bool _filtr)
        {
            try
            {
                // Remembered so that GroupPar works on the same set of rows as the grid.
                filtre = _filtr;
                string _conf = cbVariableFiltre.Text;
                bool _isstrict = (bool)ckbisStrict.IsChecked;
                // Unfiltered load: _where is kept only when a saved report has just been applied
                // (_isTous false), otherwise it is cleared. The value box is emptied in both
                // cases.
                if (!_filtr) { _where = _isTous ? "" : _where; tbValeurFiltre.Text = ""; }
                else
                {
                    // If and/or was chosen, the previous clause without its "where" word is kept
                    // in _wher1 so the new condition can be appended to it. Otherwise nothing is
                    // kept, and the new condition replaces the old one.
                    _wher1 = string.IsNullOrEmpty(_andor) ? "" : _where.Replace("where", ""); _where = "";
                    // The value is upper-cased and single quotes are doubled so it can sit inside
                    // a quoted SQL text literal.
                    string _val = tbValeurFiltre.Text.ToUpper().Replace("'", "''");
                    // Maps the chosen filter label to a SQL expression on m (header) or f (lines).
                    // Mode-dependent labels (beneficiary or supplier, intermediary, quantity,
                    // value) are compared with the display names set by LieParam, and an unknown
                    // label falls back to m.Exercice. "Quantité après" becomes the same dispo ±
                    // ordered expression as the QT Après column.
                    string _pmtr = _conf == "Exercice" ? "m.Exercice" : _conf == "Semestre" ? "m.Semestre" : _conf == "Trimestre" ? "m.Trimestre" : _conf == "Mois" ? "m.Periode" : _conf == "Date" ? "DateValue(m." + _DateInOut + ")" : _conf == "Numéro" ? "m." + _NumInOut : _conf == "Justificatif" ? "m." + _JustifInOut : _conf == "Classe" ? "f.ClasseMat" : _conf == "Catégorie" ? "f.CatgMat" : _conf == "Sous ctg" ? "f.SousCatgMat" : _conf == "Matière" ? "f.CodeMat" : _conf == "Forme" ? "f.FormeMat" : _conf == "Conditionnement" ? "f.CondiMat" : _conf == "Num Lot" ? "f.NumLotMat" : _conf == "Dépôt" ? "f.NomDepot" : _conf == "Nature" ? "f.NatureMat" : _conf == "Position" ? "f.PositionMat" : _conf == "Type matière" ? "f.TypeMat" : _conf == _NomBenFourn ? "m." + CodeBenFourn : _conf == _NomItermed ? "m." + NomItermed : _conf == "Quantité avant" ? "f.QTDispoMat" : _conf == _QtInOut ? "f.QTCmdMat" : _conf == "Quantité après" ? "(f.QTDispoMat " + _sing + " f.QTCmdMat)" : _conf == "Prix unitaire" ? "f.PrixUnitaireMat" : _conf == "Remise" ? "f.RemiseMat" : _conf == _ValInOut ? "f.TotalHTMat" : _conf == "Fait Par" ? "m." + _InOutAjouterPar : _conf == "Modifié Par" ? "m." + _InOutModifPar : "m.Exercice";
                    // Period columns hold a year prefix, so short input is completed. For
                    // Trimestre, "2" becomes "T2" and then "YYYY-T2" with the current year. For
                    // Mois, "3" becomes "03" and then "YYYY-03". Input of three characters or more
                    // is used as typed.
                    if (_conf == "Semestre" || _conf == "Trimestre" || _conf == "Mois")
                    {
                        if (_val.Length < 3)
                        {
                            if (_val.Length < 2) { _val = _conf.StartsWith("S") ? "S" + _val : _conf.StartsWith("T") ? "T" + _val : "0" + _val; }
                            _val = DateTime.Today.Year + "-" + _val;
                        }
                    }
                    // _sgn keeps the raw input with its comparison signs; _critr starts as "=" and
                    // is changed below for text columns and typed signs.
                    string _sgn = _val, _critr = "=";
                    // After the signs are stripped, numeric columns get an invariant-culture
                    // number compared with "=", so "12,5" becomes 12.5. Text columns get a quoted
                    // pattern compared with like: '%value%' normally, or just 'value' when strict
                    // is checked, so the whole text must match.
                    _val = _sgn.Replace("=", "").Replace("<", "").Replace(">", "");
                    // Date filter: the literal is built as #month/day/year#. Input longer than two
                    // characters is parsed as a date, and today is used if parsing fails. Shorter
                    // input is taken as the month, with day 01 and the current year, so "5" gives
                    // #5/01/YYYY#. Empty input uses the current month.
                    if (_pmtr.Contains("Date"))
                    {
                        DateTime _dt = DateTime.Today; string _y = _val, _m = "01";
                        if (_val.Length > 2)
                        {
                            try { _dt = DateTime.Parse(_val); }
                            catch (Exception) { }
                            // After a successful parse, the month goes into the first slot of the
                            // literal and the day into the second.
                            _y = _dt.Month.ToString(); _m = _dt.Day.ToString();
                        }
                        _y = !string.IsNullOrEmpty(_y) ? _y : _dt.Month.ToString();
                        _val = "#" + _y + "/" + _m + "/" + _dt.Year + "#";
                    }
                    else if (_pmtr.Contains("QTCmdMat") || _pmtr.Contains("TotalHTMat") || _pmtr.ToLower().Contains("dispo") || _pmtr.ToLower().Contains("prix") || _pmtr.ToLower().Contains("remise")) { _val = double.Parse(_val.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture).ToString("R", System.Globalization.CultureInfo.InvariantCulture); _critr = "="; }
                    else { _val = _isstrict ? "'" + _val + "'" : "'%" + _val + "%'"; _critr = " like "; }
                    // Comparison signs typed in the value override the operator. "<" or ">" is
                    // used (">" wins if both appear), followed by "=" when one was typed. Example
                    // on Prix unitaire: "<=10" gives f.PrixUnitaireMat<=10. Input with only "="
                    // keeps the operator chosen above.
                    if (_sgn.Contains("<") || _sgn.Contains(">")) { _critr = _sgn.Contains("<") ? "<" : ""; _critr = _sgn.Contains(">") ? ">" : _critr; _critr += _sgn.Contains("=") ? "=" : ""; }
                    _where = _pmtr + _critr + _val;
                    // Matière searches code, reference and description with the same pattern. The
                    // beneficiary or supplier filter (next line) searches both its code and name
                    // columns. Both replace the single comparison built above.
                    _where = _pmtr == "f.CodeMat" ? "(f.CodeMat like " + _val + " or f.RefMat like " + _val + " or f.DescripMat like " + _val + ")" : _where;
                    _where = _pmtr == "m." + CodeBenFourn ? "(m." + CodeBenFourn + " like " + _val + " or m." + NomBenFourn + " like " + _val + ")" : _where;
                    // The condition is appended to the kept clause with the chosen connector. With
                    // a previous " where X" and " or ", the result is " where  X or Y". Any "|"
                    // left in the text is then turned into "where".
                    _where = " where " + _wher1 + _andor + _where; _where = _where.Replace("|", "where");
                }
                // The connector is used up here, so the next filter starts a fresh clause unless
                // and/or is pressed again.
                _andor = "";
                // Joins header and line tables on the movement number and aliases every column to
                // its display name. QT Après is dispo plus or minus the ordered quantity by _sing:
                // 50 and 10 give 40 for exits and 60 for entries. Rows are sorted by date. This
                // column order sets the positions used by the column chooser, exports and saved
                // reports.
                string _reqt = "select Format(m." + _DateInOut + ", 'dd/mm/yyyy') as [Date], m." + _NumInOut + " as Numéro, m." + _JustifInOut + " as Justificatif, f.ClasseMat as Classe, f.CatgMat as Catégorie, f.SousCatgMat as [Sous ctg], f.CodeMat as [Code], f.RefMat as Référence, f.FormeMat as Forme, f.CondiMat as Conditionnement, f.NumLotMat as [Num Lot], f.NomDepot as Dépôt, f.QTDispoMat as [QT Avant], f.QTCmdMat as [" + _QtInOut + "], (f.QTDispoMat " + _sing + " f.QTCmdMat) as [QT Après], f.PrixUnitaireMat as [Prix Unit], f.RemiseMat as [Remise(%)], f.TotalHTMat as [" + _ValInOut + "], m." + CodeBenFourn + " as [" + _CodeBenFourn + "], m." + NomBenFourn + " as " + _NomBenFourn + ", m." + NomItermed + " as [" + _NomItermed + "], f.DescripMat as [Désignation], f.NatureMat as Nature, f.PositionMat as [Position], f.TypeMat as [Type matière], m.Exercice, m.Semestre, m.Trimestre, m.Periode as Mois, m." + _InOutAjouterPar + " as [Fait Par], m." + _InOutModifPar + " as [Modifié Par] from " + tb_Mere + " as m inner join " + tb_Fille + " as f on m." + _NumInOut + " = f." + _NumInOut + " " + _where + " order by m." + _DateInOut;
                Conn.ConnectionString = StrConn;
                Conn.Open();
                // tables
                dsJourInOut.Clear();
                // The journal query fills "tb_Mouv"; the next two commands reuse the same adapter
                // and open connection.
                MyAdapter.SelectCommand = new OleDbCommand(_reqt, Conn);
                MyAdapter.Fill(dsJourInOut, "tb_Mouv");
                mesMouv = dsJourInOut.Tables["tb_Mouv"];
                // Loads only the saved reports of the current mode (Where2 equals _LeType), sorted
                // by name. This order is the order of the combo items and of the parallel arrays.
                MyAdapter.SelectCommand = new OleDbCommand("select * from tb_Rapport where Where2 ='" + _LeType + "' order by NomRapport", Conn);
                MyAdapter.Fill(dsJourInOut, "tb_Rapport");
                mesRapport = dsJourInOut.Tables["tb_Rapport"];
                // Entry mode only ("entrée" contains "ntr"). The PV table is needed later by the
                // journal printout.
                if (_LeType.ToLower().Contains("ntr"))
                {
                    MyAdapter.SelectCommand = new OleDbCommand("select * from tb_PVReception", Conn);
                    MyAdapter.Fill(dsJourInOut, "tb_PV");
                    mesPV = dsJourInOut.Tables["tb_PV"];
                }
                Conn.Close();
                // Unfiltered loads show only rows whose Exercice text equals the current year.
                // Filtered loads show everything the WHERE clause returned.
                EnumerableRowCollection<DataRow> _rsul = _filtr ? mesMouv.AsEnumerable().Select(_mv => _mv) : mesMouv.AsEnumerable().Where(_mv => _mv.Field<string>("Exercice") == DateTime.Today.Year.ToString());
                dgMouv.ItemsSource = _rsul.AsDataView();
                lbNbrEnrg.Content = _rsul.Count() + " enregistrements";
                _stkTotInOut = 0; _valTotInOut = 0;
                foreach (DataRow _drul in _rsul.AsEnumerable())
                {
                    // The totals parse each shown row's quantity and value text. An empty or
                    // non-numeric cell throws, which ends the load in the catch with the error
                    // box.
                    _stkTotInOut += double.Parse(_drul[_QtInOut].ToString()); _valTotInOut += double.Parse(_drul[_ValInOut].ToString());
                }
                // The format string comes from _getFonct.format, given the value's text and the
                // decimal count.
                tbTotStkEntree.Text = _stkTotInOut.ToString(_getFonct.format(_stkTotInOut.ToString(), _decimal));
                tbTotValEntree.Text = _valTotInOut.ToString(_getFonct.format(_valTotInOut.ToString(), _decimal));
                // Both total boxes receive the same text. LieParam has already hidden the panel
                // that does not belong to the current mode.
                tbTotStkSortie.Text = tbTotStkEntree.Text; tbTotValSortie.Text = tbTotValEntree.Text;
                int _ligne = mesRapport.Rows.Count;
                // Each array gets 100 spare slots beyond the loaded reports, so SaveSucces can
                // append new reports until the next reload rebuilds the arrays.
                lesChamp = new string[_ligne + 100]; lesTitre = new string[_ligne + 100]; lesWere1 = new string[_ligne + 100]; lesWere2 = new string[_ligne + 100];
                cbSavedSelect.Items.Clear();
                _ligne = 0;
                foreach (DataRow _drrap in mesRapport.AsEnumerable())
                {
                    // The combo item, title, column list and both where texts are written at the
                    // same index _ligne, which keeps the arrays aligned with the combo.
                    cbSavedSelect.Items.Add(_drrap["NomRapport"].ToString());
                    lesChamp[_ligne] = _drrap["ChampsRapport"].ToString(); lesTitre[_ligne] = _drrap["TitreRapport"].ToString();
                    lesWere1[_ligne] = _drrap["Where1"].ToString(); lesWere2[_ligne] = _drrap["Where2"].ToString();
                    _ligne++;
                }
                // Reselects the report applied last. Setting SelectedIndex raises
                // SelectionChanged, which sets _slechange. The flag is reset right after so this
                // programmatic selection is not taken as a user choice on the next LostFocus.
                cbSavedSelect.SelectedIndex = _allindex; _slechange = false;
            }
            catch (Exception ex) { Conn.Close(); MessageBox.Show(ex.Message, "Compta Mat : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Error); }
        }
        /// <summary>
        /// Groups the rows currently shown by one or two keys. For each group it builds one row of
        /// labels: descriptive fields come from the group's first row, and the figures are min,
        /// average, max and sum. The rows go into ltbGroupage under a 44-label header, and the
        /// grouped panel is then shown. Errors are shown in a message box.
        /// </summary>
        private void GroupPar(string _agrega1, string _agrega2)
        {
            // Uses the same row selection as the grid, based on the filtre flag from the last
            // load.
            EnumerableRowCollection<DataRow> _mouvs = filtre ? mesMouv.AsEnumerable().Select(_mv => _mv) : mesMouv.AsEnumerable().Where(_mv => _mv.Field<string>("Exercice") == DateTime.Today.Year.ToString());
            // With no first key chosen, the grouping is by material.
            _agrega1 = string.IsNullOrEmpty(_agrega1) ? "matière" : _agrega1;
            try
            {
                // The heading uses the label as chosen, before it is mapped to a column alias
                // below.
                lbGroupage.Content = "DONNEES GROUPEES SELON  : " + _agrega1.ToUpper();
                // Maps labels to column aliases. "Matière" becomes "Code". Labels containing
                // "énéf" (Bénéficiaire) or "ournis" (Fournisseur) become the beneficiary or
                // supplier code column. The other labels offered in the grouping combo already
                // equal column aliases.
                _agrega1 = _agrega1.ToLower().Contains("matière") ? "Code" : _agrega1;
                _agrega1 = _agrega1.Contains("énéf") ? _CodeBenFourn : _agrega1;
                _agrega1 = _agrega1.Contains("ournis") ? _CodeBenFourn : _agrega1;
                // The second key defaults to the first, so choosing only one key groups on that
                // key alone. Otherwise it is mapped like the first.
                _agrega2 = string.IsNullOrEmpty(_agrega2) ? _agrega1 : _agrega2.ToLower().Contains("matière") ? "Code" : _agrega2.Contains("énéf") || _agrega2.Contains("ournis") ? _CodeBenFourn : _agrega2;
                // Rows are sorted by both keys and grouped by the pair of values. Field<double>
                // and Field<float> require those exact column types, and another type throws into
                // the catch. ValDispo is the minimum quantity before times the average unit price:
                // 40 × 2.5 gives 100.
                var result = _mouvs.AsEnumerable().OrderBy(_agr => _agr.Field<object>(_agrega1)).ThenBy(_agr => _agr.Field<object>(_agrega2)).GroupBy(_agr => new { v1 = _agr.Field<object>(_agrega1), v2 = _agr.Field<object>(_agrega2) }).Select(_rsul => new
                {
                    Exercice = _rsul.ElementAt(0)["Exercice"],
                    Semestre = _rsul.ElementAt(0)["Semestre"],
                    Trimestre = _rsul.ElementAt(0)["Trimestre"],
                    Mois = _rsul.ElementAt(0)["Mois"],
                    Date = _rsul.ElementAt(0)["Date"],
                    Numero = _rsul.ElementAt(0)["Numéro"],
                    Justif = _rsul.ElementAt(0)["Justificatif"],
                    Classe = _rsul.ElementAt(0)["Classe"],
                    Categorie = _rsul.ElementAt(0)["Catégorie"],
                    SousCtg = _rsul.ElementAt(0)["Sous ctg"],
                    Code = _rsul.ElementAt(0)["Code"],
                    Reference = _rsul.ElementAt(0)["Référence"],
                    Descrip = _rsul.ElementAt(0)["Désignation"],
                    Forme = _rsul.ElementAt(0)["Forme"],
                    Condi = _rsul.ElementAt(0)["Conditionnement"],
                    Nature = _rsul.ElementAt(0)["Nature"],
                    Position = _rsul.ElementAt(0)["Position"],
                    NumLot = _rsul.ElementAt(0)["Num Lot"],
                    Depot = _rsul.ElementAt(0)["Dépôt"],
                    CodeBF = _rsul.ElementAt(0)[_CodeBenFourn],
                    NomBF = _rsul.ElementAt(0)[_NomBenFourn],
                    NomIntermed = _rsul.ElementAt(0)[_NomItermed],
                    QTAvnt = _rsul.ElementAt(0)["QT Avant"],
                    QTEntSor = _rsul.ElementAt(0)[_QtInOut],
                    MinQTAvnt = _rsul.Min(x => x.Field<double>("QT Avant")),
                    PrxUnt = _rsul.ElementAt(0)["Prix Unit"],
                    Remise = _rsul.ElementAt(0)["Remise(%)"],
                    ValEntSor = _rsul.ElementAt(0)[_ValInOut],
                    QTAprs = _rsul.Min(x => x.Field<double>("QT Avant")),
                    MoyQTAvnt = _rsul.Average(x => x.Field<double>("QT Avant")),
                    MaxQTAvnt = _rsul.Max(x => x.Field<double>("QT Avant")),
                    MinEntSor = _rsul.Min(x => x.Field<double>(_QtInOut)),
                    MoyEntSor = _rsul.Average(x => x.Field<double>(_QtInOut)),
                    MaxEntSor = _rsul.Max(x => x.Field<double>(_QtInOut)),
                    SomEntSor = _rsul.Sum(x => x.Field<double>(_QtInOut)),
                    MinQTAprs = _rsul.Min(x => x.Field<double>("QT Après")),
                    MoyQTAprs = _rsul.Average(x => x.Field<double>("QT Après")),
                    MaxQTAprs = _rsul.Max(x => x.Field<double>("QT Après")),
                    MinPrxUnt = _rsul.Min(x => x.Field<double>("Prix Unit")),
                    MoyPrxUnt = _rsul.Average(x => x.Field<double>("Prix Unit")),
                    MaxPrxUnt = _rsul.Max(x => x.Field<double>("Prix Unit")),
                    MinRemise = _rsul.Min(x => x.Field<float>("Remise(%)")),
                    MoyRemise = _rsul.Average(x => x.Field<float>("Remise(%)")),
                    MaxRemise = _rsul.Max(x => x.Field<float>("Remise(%)")),
                    MinVEnSor = _rsul.Min(x => x.Field<double>(_ValInOut)),
                    MoyVEnSor = _rsul.Average(x => x.Field<double>(_ValInOut)),
                    MaxVEnSor = _rsul.Max(x => x.Field<double>(_ValInOut)),
                    SomVEnSor = _rsul.Sum(x => x.Field<double>(_ValInOut)),
                    ValDispo = _rsul.Min(x => x.Field<double>("QT Avant")) * _rsul.Average(x => x.Field<double>("Prix Unit"))
                });
                ltbGroupage.Items.Clear();
                // The header row has 44 labels whose positions match the switch used for each data
                // row below. btRapport_Click lists these labels as selectable columns and exports
                // use their positions, so header and rows must stay aligned.
                WrapPanel _entete = new WrapPanel();
                // Widths: 175 for reference, 400 for designation, 120 for the name columns; every
                // other label is 70 wide.
                string _lb = ""; double _ld1 = 175, _ld2 = 400, _ld3 = 120;
                for (int _i = 0; _i < 44; _i++)
                {
                    Label _lblt = new Label();
                    _lblt.BorderBrush = Brushes.LightGray;
                    _lblt.BorderThickness = _i == 51 ? new Thickness(1, 1, 1, 0) : new Thickness(1, 1, 0, 0);
                    _lblt.Background = Brushes.Orange;
                    _lblt.Foreground = Brushes.Gray;
                    _lblt.Width = 70;
                    // Positions 8 to 29 hold numbers and are right-aligned.
                    _lblt.HorizontalContentAlignment = _i >= 8 && _i <= 29 ? System.Windows.HorizontalAlignment.Right : System.Windows.HorizontalAlignment.Left;
                    switch (_i)
                    {
                        case 0: _lb = "Date"; break;
                        case 1: _lb = "Numéro"; break;
                        case 2: _lb = "Justificatif"; break;
                        case 3: _lb = "Classe"; break;
                        case 4: _lb = "Catégorie"; break;
                        case 5: _lb = "Sous Catg"; break;
                        case 6: _lb = "Code"; break;
                        case 7: _lblt.Width = _ld1; _lb = "Référence"; break;
                        case 8: _lb = "Min Avant"; break;
                        case 9: _lb = "Moy Avant"; break;
                        case 10: _lb = "Max Avant"; break;
                        case 11: _lb = "Min " + _LeType; break;
                        case 12: _lb = "Moy " + _LeType; break;
                        case 13: _lb = "Max " + _LeType; break;
                        case 14: _lb = "Som " + _LeType; break;
                        // A width of zero hides the label but keeps its position, so every later
                        // column index is unchanged. The same applies to position 29.
                        case 15: _lb = "Disponible"; _lblt.Width = 0; break;
                        case 16: _lb = "Min Après"; break;
                        case 17: _lb = "Moy Après"; break;
                        case 18: _lb = "Max Après"; break;
                        case 19: _lb = "Min Prix"; break;
                        case 20: _lb = "Moy Prix"; break;
                        case 21: _lb = "Max Prix"; break;
                        case 22: _lb = "Min Remise"; break;
                        case 23: _lb = "Moy Remise"; break;
                        case 24: _lb = "Max Remise"; break;
                        case 25: _lb = "MinVal " + _LeType; break;
                        case 26: _lb = "MoyVal " + _LeType; break;
                        case 27: _lb = "MaxVal " + _LeType; break;
                        case 28: _lb = "SomVal " + _LeType; break;
                        case 29: _lb = "Val Dispo"; _lblt.Width = 0; break;
                        case 30: _lb = _CodeBenFourn; break;
                        case 31: _lblt.Width = _ld3; _lb = _NomBenFourn; break;
                        case 32: _lblt.Width = _ld3; _lb = _NomItermed; break;
                        case 33: _lblt.Width = _ld2; _lb = "Désignation"; break;
                        case 34: _lb = "Forme"; break;
                        case 35: _lb = "Conditionnement"; break;
                        case 36: _lb = "Nature"; break;
                        case 37: _lb = "Position"; break;
                        case 38: _lb = "Numéro Lot"; break;
                        case 39: _lb = "Dépôt"; break;
                        case 40: _lb = "Mois"; break;
                        case 41: _lb = "Trimestre"; break;
                        case 42: _lb = "Semestre"; break;
                        case 43: _lb = "Exercice"; break;
                    }
                    _lblt.Content = _lb;
                    _entete.Children.Add(_lblt);
                }
                ltbGroupage.Items.Add(_entete);
                // result is a deferred query. Count() and the loop below each enumerate it, so the
                // grouping runs again for each.
                int _count = result.Count(), _i2 = 0;
                lbGroupage.Content = lbGroupage.Content + " ( " + _count + " enregistrement(s) )";
                double _d = 0;
                foreach (var _res in result.AsEnumerable())
                {
                    _entete = new WrapPanel();
                    _i2++;
                    for (int _j = 0; _j < 44; _j++)
                    {
                        Label _lblt = new Label();
                        _lblt.BorderBrush = Brushes.LightGray;
                        // The last data row gets a bottom border so the table is closed at the
                        // end.
                        _lblt.BorderThickness = _i2 == _count ? _j == 51 ? new Thickness(1) : new Thickness(1, 1, 0, 1) : _j == 51 ? new Thickness(1, 1, 1, 0) : new Thickness(1, 1, 0, 0);
                        _lblt.Background = Brushes.Transparent;
                        _lblt.Width = 70;
                        _lblt.HorizontalContentAlignment = _j >= 8 && _j <= 29 ? System.Windows.HorizontalAlignment.Right : System.Windows.HorizontalAlignment.Left;
                        switch (_j)
                        {
                            case 0: _lb = _res.Date.ToString(); break;
                            case 1: _lb = _res.Numero.ToString(); break;
                            case 2: _lb = _res.Justif.ToString(); break;
                            case 3: _lb = _res.Classe.ToString(); break;
                            case 4: _lb = _res.Categorie.ToString(); break;
                            case 5: _lb = _res.SousCtg.ToString(); break;
                            case 6: _lb = _res.Code.ToString(); break;
                            case 7: _lblt.Width = _ld1; _lb = _res.Reference.ToString(); break;
                            case 8: _lb = _res.MinQTAvnt.ToString(_getFonct.format(_res.MinQTAvnt.ToString(), _decimal)); break;
                            case 9: _lb = _res.MoyQTAvnt.ToString(_getFonct.format(_res.MoyQTAvnt.ToString(), _decimal)); break;
                            case 10: _lb = _res.MaxQTAvnt.ToString(_getFonct.format(_res.MaxQTAvnt.ToString(), _decimal)); break;
                            case 11: _lb = _res.MinEntSor.ToString(_getFonct.format(_res.MinEntSor.ToString(), _decimal)); break;
                            case 12: _lb = _res.MoyEntSor.ToString(_getFonct.format(_res.MoyEntSor.ToString(), _decimal)); break;
                            case 13: _lb = _res.MaxEntSor.ToString(_getFonct.format(_res.MaxEntSor.ToString(), _decimal)); break;
                            case 14: _lb = _res.SomEntSor.ToString(_getFonct.format(_res.SomEntSor.ToString(), _decimal)); break;
                            // QTAprs is an object-typed field of the anonymous row, so it is
                            // parsed through its text before formatting.
                            case 15: _d = double.Parse(_res.QTAprs.ToString()); _lb = _d.ToString(_getFonct.format(_d.ToString(), _decimal)); _lblt.Width = 0; break;
                            case 16: _lb = _res.MinQTAprs.ToString(_getFonct.format(_res.MinQTAprs.ToString(), _decimal)); break;
                            case 17: _lb = _res.MoyQTAprs.ToString(_getFonct.format(_res.MoyQTAprs.ToString(), _decimal)); break;
                            case 18: _lb = _res.MaxQTAprs.ToString(_getFonct.format(_res.MaxQTAprs.ToString(), _decimal)); break;
                            case 19: _lb = _res.MinPrxUnt.ToString(_getFonct.format(_res.MinPrxUnt.ToString(), _decimal)); break;
                            case 20: _lb = _res.MoyPrxUnt.ToString(_getFonct.format(_res.MoyPrxUnt.ToString(), _decimal)); break;
                            case 21: _lb = _res.MaxPrxUnt.ToString(_getFonct.format(_res.MaxPrxUnt.ToString(), _decimal)); break;
                            case 22: _lb = _res.MinRemise.ToString(_getFonct.format(_res.MinRemise.ToString(), _decimal)); break;
                            case 23: _lb = _res.MoyRemise.ToString(_getFonct.format(_res.MoyRemise.ToString(), _decimal)); break;
                            case 24: _lb = _res.MaxRemise.ToString(_getFonct.format(_res.MaxRemise.ToString(), _decimal)); break;
                            case 25: _lb = _res.MinVEnSor.ToString(_getFonct.format(_res.MinVEnSor.ToString(), _decimal)); break;
                            case 26: _lb = _res.MoyVEnSor.ToString(_getFonct.format(_res.MoyVEnSor.ToString(), _decimal)); break;
                            case 27: _lb = _res.MaxVEnSor.ToString(_getFonct.format(_res.MaxVEnSor.ToString(), _decimal)); break;
                            case 28: _lb = _res.SomVEnSor.ToString(_getFonct.format(_res.SomVEnSor.ToString(), _decimal)); break;
                            case 29: _lb = _res.ValDispo.ToString(_getFonct.format(_res.ValDispo.ToString(), _decimal)); _lblt.Width = 0; break;
                            case 30: _lb = _res.CodeBF.ToString(); break;
                            case 31: _lblt.Width = _ld3; _lb = _res.NomBF.ToString(); break;
                            case 32: _lblt.Width = _ld3; _lb = _res.NomIntermed.ToString(); break;
                            case 33: _lblt.Width = _ld2; _lb = _res.Descrip.ToString(); break;
                            case 34: _lb = _res.Forme.ToString(); break;
                            case 35: _lb = _res.Condi.ToString(); break;
                            case 36: _lb = _res.Nature.ToString(); break;
                            case 37: _lb = _res.Position.ToString(); break;
                            case 38: _lb = _res.NumLot.ToString(); break;
                            case 39: _lb = _res.Depot.ToString(); break;
                            case 40: _lb = _res.Mois.ToString(); break;
                            case 41: _lb = _res.Trimestre.ToString(); break;
                            case 42: _lb = _res.Semestre.ToString(); break;
                            case 43: _lb = _res.Exercice.ToString(); break;
                        }
                        _lblt.Content = _lb;
                        _entete.Children.Add(_lblt);
                    }
                    ltbGroupage.Items.Add(_entete);
                }
                // The grouped panel is shown over the grid. Export, the column chooser and both
                // print handlers test its visibility to decide which data to use.
                gGroupage.Visibility = Visibility.Visible;
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }
        /// <summary>
        /// Configures the window for entries or exits. It sets the title, tables, column names,
        /// display labels, the quantity sign and which totals panel is hidden, then the display
        /// precision and the logo. Errors in the outer part are ignored.
        /// </summary>
        private void LieParam()
        {
            try
            {
                // "Out" selects exits; any other value of the global setting selects entries.
                if (varsGlobe._InOrOut == "Out")
                {
                    lbNomForm.Content = "JOURNAL DES SORTIES";
                    tb_Mere = "tb_Sortie"; tb_Fille = "tb_LigneSortie";
                    _QtInOut = "QT Sortie"; _ValInOut = "Valeur Sortie"; _NumInOut = "NumSortie";
                    _DateInOut = "DateSortie"; _JustifInOut = "NumBonCMD"; CodeBenFourn = "CodeBenef"; NomBenFourn = "NomBenef";
                    _CodeBenFourn = "Code Bénéf"; _NomBenFourn = "Bénéficiaire";
                    _InOutAjouterPar = "SrtAjouterPar"; _InOutModifPar = "SrtModifierPar";
                    _LeType = "Sortie"; _sing = "-";
                    _NomItermed = "Délégué"; NomItermed = "DelegueBenef";
                    // Exits: the entry totals panel is hidden, leaving only the exit totals
                    // visible.
                    wpTotEntree.Visibility = Visibility.Collapsed;
                }
                else
                {
                    lbNomForm.Content = "JOURNAL DES ENTREES";
                    tb_Mere = "tb_Entree"; tb_Fille = "tb_LigneEntree";
                    _QtInOut = "QT Entrée"; _ValInOut = "Valeur Entrée"; _NumInOut = "NumEntree";
                    _DateInOut = "DateEntree"; _JustifInOut = "NumPV"; CodeBenFourn = "CodeFournis"; NomBenFourn = "NomFournis";
                    _CodeBenFourn = "Code Fournis"; _NomBenFourn = "Fournisseur";
                    _InOutAjouterPar = "EntAjouterPar"; _InOutModifPar = "EntModifierPar";
                    _LeType = "Entrée"; _sing = "+";
                    _NomItermed = "Médiateur"; NomItermed = "MediateurFournis";
                    // Entries: the exit totals panel is hidden.
                    wpTotSortie.Visibility = Visibility.Collapsed;
                }
                lbDateJour.Content = DateTime.Today;
                // The display precision comes from the global setting. If it is not an integer,
                // the exception reaches the empty outer catch and the logo step is skipped. The
                // mode settings above are already in place by then.
                _decimal = int.Parse(varsGlobe._PrecisionDeci);
                try
                {
                    // An empty logo setting is replaced by the bundled image path and written back
                    // to the global setting.
                    varsGlobe._LogoStruc = string.IsNullOrEmpty(varsGlobe._LogoStruc) ? "Resources\\logoToReplaceM.png" : varsGlobe._LogoStruc;
                    // If the image cannot be loaded, the bundled image is shown instead and the
                    // user is told to give the new location in the settings.
                    imgLogoS.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(varsGlobe._LogoStruc, UriKind.RelativeOrAbsolute));
                }
                catch (Exception) { imgLogoS.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Resources\\logoToReplaceM.png", UriKind.RelativeOrAbsolute)); MessageBox.Show("Votre logo a été deplacé, indiquez le nouvel emplacement dans les paramètres.", "Compta Mat : Sortie", MessageBoxButton.OK, MessageBoxImage.Asterisk); }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Fills the filter field list on first focus only. Each label must match one of the labels
        /// tested in ChargerJourInOut, and the mode-dependent ones come from LieParam.
        /// </summary>
        private void cbVariableFiltre_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cbVariableFiltre.Items.Count <= 0)
                {
                    // "Tous" is not a column: btFiltrer_Click treats it as "remove the filter".
                    cbVariableFiltre.Items.Add("Tous");
                    cbVariableFiltre.Items.Add("Exercice");
                    cbVariableFiltre.Items.Add("Semestre");
                    cbVariableFiltre.Items.Add("Trimestre");
                    cbVariableFiltre.Items.Add("Mois");
                    cbVariableFiltre.Items.Add("Date");
                    cbVariableFiltre.Items.Add("Numéro");
                    cbVariableFiltre.Items.Add("Justificatif");
                    cbVariableFiltre.Items.Add("Classe");
                    cbVariableFiltre.Items.Add("Catégorie");
                    cbVariableFiltre.Items.Add("Sous ctg");
                    cbVariableFiltre.Items.Add("Matière");
                    cbVariableFiltre.Items.Add("Forme");
                    cbVariableFiltre.Items.Add("Conditionnement");
                    cbVariableFiltre.Items.Add("Num Lot");
                    cbVariableFiltre.Items.Add("Dépôt");
                    cbVariableFiltre.Items.Add("Nature");
                    cbVariableFiltre.Items.Add("Position");
                    cbVariableFiltre.Items.Add("Type matière");
                    cbVariableFiltre.Items.Add(_NomBenFourn);
                    cbVariableFiltre.Items.Add(_NomItermed);
                    cbVariableFiltre.Items.Add("Quantité avant");
                    cbVariableFiltre.Items.Add(_QtInOut);
                    cbVariableFiltre.Items.Add("Quantité après");
                    cbVariableFiltre.Items.Add("Prix unitaire");
                    cbVariableFiltre.Items.Add("Remise");
                    cbVariableFiltre.Items.Add(_ValInOut);
                    cbVariableFiltre.Items.Add("Fait Par");
                    cbVariableFiltre.Items.Add("Modifié Par");
                }
            }
            catch (Exception) { }
        }
        private void btFiltrer_Click(object sender, RoutedEventArgs e)
        {
            // Any field other than "Tous" applies a filter. "Tous" sets _isTous, so the unfiltered
            // reload clears _where and shows the current year again.
            if (cbVariableFiltre.Text != "Tous")
                ChargerJourInOut(true);
            else
            {
                _isTous = true;
                ChargerJourInOut(false);
            }
        }
        private void tbValeurFiltre_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Pressing Enter in the value box applies the filter, as the button does.
            if (e.Key == Key.Return) { btFiltrer_Click(sender, e); }
        }
        /// <summary>
        /// Fills the first grouping key list on first focus. Labels are either column aliases or
        /// names that GroupPar maps to aliases (Matière, beneficiary or supplier).
        /// </summary>
        private void cbVariableGroupe1_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cbVariableGroupe1.Items.Count <= 0)
                {
                    cbVariableGroupe1.Items.Add("Exercice");
                    cbVariableGroupe1.Items.Add("Semestre");
                    cbVariableGroupe1.Items.Add("Trimestre");
                    cbVariableGroupe1.Items.Add("Mois");
                    cbVariableGroupe1.Items.Add("Date");
                    cbVariableGroupe1.Items.Add("Numéro");
                    cbVariableGroupe1.Items.Add("Justificatif");
                    cbVariableGroupe1.Items.Add("Classe");
                    cbVariableGroupe1.Items.Add("Catégorie");
                    cbVariableGroupe1.Items.Add("Sous ctg");
                    cbVariableGroupe1.Items.Add("Matière");
                    cbVariableGroupe1.Items.Add("Num Lot");
                    cbVariableGroupe1.Items.Add("Dépôt");
                    cbVariableGroupe1.Items.Add("Nature");
                    cbVariableGroupe1.Items.Add("Position");
                    cbVariableGroupe1.Items.Add(_NomBenFourn);
                    cbVariableGroupe1.Items.Add(_NomItermed);
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Rebuilt on every focus from the first list, without the label currently chosen there, so
        /// the second key is never the same as the first.
        /// </summary>
        private void cbVariableGroupe2_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                cbVariableGroupe2.Items.Clear();
                foreach (var _cbv in cbVariableGroupe1.Items)
                {
                    if (_cbv.ToString() != cbVariableGroupe1.Text) { cbVariableGroupe2.Items.Add(_cbv.ToString()); }
                }
            }
            catch (Exception) { }
        }
        private void btGroupe_Click(object sender, RoutedEventArgs e)
        {
            GroupPar(cbVariableGroupe1.Text, cbVariableGroupe2.Text);
        }
        /// <summary>
        /// Sets " and " as the connector for the next filter. It has effect only when a filter is
        /// already in place, and the button colors show the active connector.
        /// </summary>
        private void btMoins_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(_where)) { _andor = " and "; btMoins.Background = Brushes.Green; btPlus.Background = Brushes.LightGray; }
        }
        /// <summary>
        /// Sets " or " for the next filter, under the same condition, and swaps the button colors.
        /// </summary>
        private void btPlus_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(_where)) { _andor = " or "; btPlus.Background = Brushes.Green; btMoins.Background = Brushes.LightGray; }
        }
        /// <summary>
        /// Closing the grouped view also hides the column chooser, whose list was built from the
        /// grouped header.
        /// </summary>
        private void btQuitGroupage_Click(object sender, RoutedEventArgs e)
        {
            gGroupage.Visibility = Visibility.Collapsed; btQuitChoixF_Click(sender, e);
        }
        /// <summary>
        /// Exports the grouped rows with their heading label.
        /// </summary>
        private void btExpGroupage_Click(object sender, RoutedEventArgs e)
        {
            _export.Exporter_ListBox(ltbGroupage, lbGroupage);
        }
        /// <summary>
        /// Lists the columns in display order, so each item's index equals the column position used
        /// by export, printing and saved reports. In the grouped view, the labels come from the
        /// header WrapPanel (item 0); otherwise they are the columns of mesMouv.
        /// </summary>
        private void btRapport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                lstb_choix.Items.Clear();
                if (gGroupage.Visibility == Visibility.Visible) { var _lbrech = ltbGroupage.Items[0] as WrapPanel; foreach (var _lchoix in _lbrech.Children) { Label _lbc = _lchoix as Label; lstb_choix.Items.Add(_lbc.Content.ToString()); } }
                else
                {
                    int _lc = mesMouv.Columns.Count;
                    for (int _i = 0; _i < _lc; _i++) { lstb_choix.Items.Add(mesMouv.Columns[_i].ColumnName); }
                }
                _blocListExport.Visibility = Visibility.Visible;
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat : Choix colonne rapport", MessageBoxButton.OK, MessageBoxImage.Error); }
        }
        private void btQuitChoixF_Click(object sender, RoutedEventArgs e)
        {
            _blocListExport.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Exports the grouped view or the journal table, either whole or limited to the selected
        /// column positions. The header option is passed for the table export.
        /// </summary>
        private void btValiderExport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // "All columns" unchecked: only the selected positions are exported, and at least
                // one is required.
                if (!bool.Parse(ckbTous.IsChecked.ToString()))
                {
                    int _nb = lstb_choix.SelectedItems.Count;
                    if (_nb > 0)
                    {
                        string[] _choix = new string[_nb];
                        int _inc = 0;
                        // Each selected item's position in the list is sent as text.
                        foreach (var _tmChoix in lstb_choix.SelectedItems) { _choix[_inc] = lstb_choix.Items.IndexOf(_tmChoix).ToString(); _inc++; }
                        if (gGroupage.Visibility == Visibility.Visible) { _export.Exporter_ListBox(ltbGroupage, lbGroupage, _choix); }
                        else { _export.Exporter_Exl(mesMouv, bool.Parse(ckbEntete.IsChecked.ToString()), _choix); }
                    }
                    else { MessageBox.Show("Vous devriez selectionner au moins une colonne ou cocher sur toutes !!! ", "Compta Mat : Exportation données", MessageBoxButton.OK, MessageBoxImage.Exclamation); }
                }
                else
                {
                    if (gGroupage.Visibility == Visibility.Visible) { _export.Exporter_ListBox(ltbGroupage, lbGroupage); }
                    else { _export.Exporter_Exl(mesMouv, bool.Parse(ckbEntete.IsChecked.ToString())); }
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }
        private void ckb_Checked(object sender, RoutedEventArgs e)
        {
            // Checking the "all" box selects every listed column.
            try { lstb_choix.SelectAll(); }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }
        /// <summary>
        /// After a save, an insert appends the report name to the combo and stores its data at the
        /// combo's last index, matching the arrays' layout. An update changes nothing locally. A
        /// confirmation message is shown in both cases.
        /// </summary>
        private void SaveSucces(bool isAjout)
        {
            if (isAjout)
            {
                cbSavedSelect.Items.Add(cbSavedSelect.Text);
                int _ligne = cbSavedSelect.Items.Count - 1;
                lesChamp[_ligne] = _leschpRap; lesTitre[_ligne] = tbTitreRapport.Text;
                lesWere1[_ligne] = _where; lesWere2[_ligne] = _wher1;
            }
            MessageBox.Show("Sauvegarde effectuée avec succès!!", "Compta Mat : Sauvegarde", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        private void btSaveSelect_Click(object sender, RoutedEventArgs e)
        {
            // Needs both a report name and at least one selected column.
            if (!string.IsNullOrEmpty(cbSavedSelect.Text) && lstb_choix.SelectedIndex != -1)
            {
                string msg = "Voulez vous sauvegarder cette sélection de rapport ?";
                MessageBoxResult result = MessageBox.Show(msg, "Compta Mat : Sauvegarde", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    _leschpRap = "";
                    int _lmx = lstb_choix.SelectedItems.Count;
                    int _ic = 0;
                    // Builds the column list such as "3-7-12": a dash after every index except the
                    // last.
                    foreach (var _lchoix in lstb_choix.SelectedItems) { _leschpRap += lstb_choix.Items.IndexOf(_lchoix); _leschpRap += _ic == (_lmx - 1) ? "" : "-"; _ic++; }
                    Conn.ConnectionString = StrConn;
                    string _cmd = "";
                    try
                    {
                        Conn.Open();
                        // The insert has no column list, so values go in the table's column order.
                        // OleDb binds "?" markers by position and ignores parameter names, so the
                        // AddWithValue calls must follow that order.
                        _cmd = "insert into tb_Rapport values(?, ?, ?, ?, ?);";
                        cd_manip = new OleDbCommand(_cmd, Conn);
                        // Quote characters are removed from the report name.
                        cd_manip.Parameters.AddWithValue("@NomRapport", cbSavedSelect.Text.Replace("'", ""));
                        cd_manip.Parameters.AddWithValue("@TitreRapport", tbTitreRapport.Text);
                        cd_manip.Parameters.AddWithValue("@ChampsRapport", _leschpRap);
                        cd_manip.Parameters.AddWithValue("@Where1", _where);
                        // The mode is stored as Where2, which is how the load filters reports per
                        // mode.
                        cd_manip.Parameters.AddWithValue("@Where2", _LeType);
                        cd_manip.ExecuteNonQuery();
                        Conn.Close();
                        SaveSucces(true);
                    }
                    catch (Exception ex)
                    {
                        // An insert rejected with a message containing "doublon" (duplicate) means
                        // a report with this key already exists, so it is updated instead. The
                        // connection is still open from the failed insert.
                        if (ex.Message.ToLower().Contains("doublon"))
                        {
                            try
                            {
                                // Parameters follow the order of the "?" markers: columns, title,
                                // Where1, then name and mode in the where clause.
                                _cmd = "update tb_Rapport set ChampsRapport = ?, TitreRapport = ?, Where1 = ? where NomRapport = ? and Where2 = ?";
                                cd_manip = new OleDbCommand(_cmd, Conn);
                                cd_manip.Parameters.AddWithValue("@ChampsRapport", _leschpRap);
                                cd_manip.Parameters.AddWithValue("@TitreRapport", tbTitreRapport.Text);
                                cd_manip.Parameters.AddWithValue("@Where1", _where);
                                cd_manip.Parameters.AddWithValue("@NomRapport", cbSavedSelect.Text.Replace("'", ""));
                                cd_manip.Parameters.AddWithValue("@Where2", _LeType);
                                cd_manip.ExecuteNonQuery();
                                SaveSucces(false);
                            }
                            catch (Exception exq) { MessageBox.Show(exq.Message, "Compta Mat : Sauvegarde", MessageBoxButton.OK, MessageBoxImage.Error); }
                        }
                        else { MessageBox.Show(ex.Message, "Compta Mat : Sauvegarde", MessageBoxButton.OK, MessageBoxImage.Error); }
                        // Closes the connection once, after either the update or the error
                        // message.
                        Conn.Close();
                    }
                }
            }
            else { MessageBox.Show("Une sélection de champs et un nom de sauvegarde est obligatoire avant de sauvegarder...", "Compta Mat : Sauvegarde", MessageBoxButton.OK, MessageBoxImage.Warning); }
        }
        /// <summary>
        /// Applies a saved report when the combo loses focus after the user picked one. It restores
        /// the title, the WHERE clause and the selected columns, then reloads the journal with that
        /// clause.
        /// </summary>
        private void cbSavedSelect_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Acts only after a user selection change, and only when a report is selected.
                if (_slechange && cbSavedSelect.SelectedIndex != -1)
                {
                    lstb_choix.SelectedIndex = -1;
                    int _ls = cbSavedSelect.SelectedIndex;
                    string _chp = lesChamp[_ls];
                    // _allindex remembers the report so the reload reselects it in the combo.
                    tbTitreRapport.Text = lesTitre[_ls]; _where = lesWere1[_ls]; _wher1 = lesWere2[_ls]; _allindex = _ls;
                    // A list such as "3-7-12" selects each listed position; a single number sets
                    // SelectedIndex. Positions are looked up in lstb_choix, so it must already
                    // hold the column list (btRapport_Click). Otherwise GetItemAt throws and the
                    // error box is shown.
                    if (_chp.Contains("-"))
                    {
                        string[] _chps = _chp.Split('-'); foreach (string _c in _chps) { _ls = int.Parse(_c.ToString()); lstb_choix.SelectedItems.Add(lstb_choix.Items.GetItemAt(_ls).ToString()); }
                    }
                    else { _ls = int.Parse(_chp); lstb_choix.SelectedIndex = _ls; }
                    // _isTous false keeps the restored _where through the unfiltered reload, which
                    // applies it to the query.
                    _slechange = false; _isTous = false; ChargerJourInOut(false);
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "GRH-Salaire+ : Load Sauvegarde", MessageBoxButton.OK, MessageBoxImage.Error); }
        }
        private void cbSavedSelect_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Marks a selection change so the next LostFocus applies the chosen report.
            _slechange = true;
        }
        /// <summary>
        /// Prints the journal document in landscape, either directly or after confirmation and the
        /// print dialog.
        /// </summary>
        private void btImpJournal_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Controls.PrintDialog printDialog = new System.Windows.Controls.PrintDialog();
                printDialog.PrintTicket.PageOrientation = System.Printing.PageOrientation.Landscape;
                int _nbrePage = 1;
                // The first letter of the mode ("E" or "S") is used in the print job name.
                string _type = _LeType.Substring(0, 1).ToUpper();
                // When the global flag is "true" or "1", printing starts at once with the dialog's
                // default settings and no question.
                if (varsGlobe._isImpAuto.ToLower() == "true" || varsGlobe._isImpAuto == "1")
                {
                    FlowDocument _doc = documentImpressionJournal();
                    _doc.Name = "ImprimeJournal";
                    IDocumentPaginatorSource Idoc = _doc;
                    // _nbrePage is the number of copies sent; it is 1.
                    for (int _i = 0; _i < _nbrePage; _i++) { printDialog.PrintDocument(Idoc.DocumentPaginator, "IMPJournal_" + _type + "_" + DateTime.Today.ToShortDateString()); }
                }
                else
                {
                    string msg = "Voulez vous imprimer ?";
                    MessageBoxResult result = MessageBox.Show(msg, "Compta Mat : Impression", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        // In the asked path, nothing is printed unless the user confirms the print
                        // dialog.
                        if (printDialog.ShowDialog() == true)
                        {
                            FlowDocument _doc = documentImpressionJournal();
                            _doc.Name = "ImprimeJournal";
                            IDocumentPaginatorSource Idoc = _doc;
                            for (int _i = 0; _i < _nbrePage; _i++) { printDialog.PrintDocument(Idoc.DocumentPaginator, "IMPJournal_" + _type + "_" + DateTime.Today.ToShortDateString()); }
                        }
                    }
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat : Impression", MessageBoxButton.OK, MessageBoxImage.Error); }
        }
        /// <summary>
        /// Prints only the selected columns, from the grouped view when it is visible, otherwise
        /// from mesMouv. It follows the same automatic-or-confirmed flow as the journal print.
        /// </summary>
        private void btImprimerSelect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<int> ColumnIndexList = new List<int>();
                int _isfounirref = 0; int _cheki = 0;
                // Collects the selected column positions. _isfounirref is 33 when position 33 is
                // selected and 0 otherwise, and it is passed to the document builders. In the
                // grouped header, position 33 is the designation column.
                foreach (var chechchk in lstb_choix.SelectedItems) { _cheki = lstb_choix.Items.IndexOf(chechchk); ColumnIndexList.Add(_cheki); if (_cheki == 33) { _isfounirref = 33; } }
                if (ColumnIndexList.Count > 0)
                {
                    System.Windows.Controls.PrintDialog printDialog = new System.Windows.Controls.PrintDialog();
                    // Landscape only when the box is checked; the same flag is passed to the
                    // document builders.
                    if (ckbPays.IsChecked.Value) { printDialog.PrintTicket.PageOrientation = System.Printing.PageOrientation.Landscape; }
                    int _nbrePage = 1;
                    if (varsGlobe._isImpAuto.ToLower() == "true" || varsGlobe._isImpAuto == "1")
                    {
                        // The grouped view is printed from its ListBox; otherwise the journal
                        // table is used with the same columns, title, logo and shading brush.
                        FlowDocument _doc = gGroupage.Visibility == Visibility.Visible ? _export.documentImpressionListBox(imgLogoS, tbTitreRapport.Text, ltbGroupage, ColumnIndexList, _isfounirref, ckbPays.IsChecked.Value, lbBack) : _export.documentImpressionDataGrid(imgLogoS, tbTitreRapport.Text, mesMouv, ColumnIndexList, _isfounirref, ckbPays.IsChecked.Value, lbBack);
                        _doc.Name = "ImprimeIMP"; IDocumentPaginatorSource Idoc = _doc;
                        for (int _i = 0; _i < _nbrePage; _i++) { printDialog.PrintDocument(Idoc.DocumentPaginator, "IMP_" + cbSavedSelect.Text); }
                    }
                    else
                    {
                        string msg = "Voulez vous imprimer ?";
                        MessageBoxResult result = MessageBox.Show(msg, "Compta Mat : Impression", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            if (printDialog.ShowDialog() == true)
                            {
                                FlowDocument _doc = gGroupage.Visibility == Visibility.Visible ? _export.documentImpressionListBox(imgLogoS, tbTitreRapport.Text, ltbGroupage, ColumnIndexList, _isfounirref, ckbPays.IsChecked.Value, lbBack) : _export.documentImpressionDataGrid(imgLogoS, tbTitreRapport.Text, mesMouv, ColumnIndexList, _isfounirref, ckbPays.IsChecked.Value, lbBack);
                                _doc.Name = "ImprimeIMP"; IDocumentPaginatorSource Idoc = _doc;
                                for (int _i = 0; _i < _nbrePage; _i++) { printDialog.PrintDocument(Idoc.DocumentPaginator, "IMP_" + cbSavedSelect.Text); }
                            }
                        }
                    }
                }
                else { MessageBox.Show("Vous devriez selectionner au moins une colonne ou cocher sur toutes !!! ", "Compta Mat : Impression", MessageBoxButton.OK, MessageBoxImage.Exclamation); }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat : Impression", MessageBoxButton.OK, MessageBoxImage.Error); }
        }
        /// <summary>
        /// Lays out every row of mesMouv as a paginated FlowDocument. Each page is a Table with a
        /// letterhead, column headings, the rows, a running totals line and a footer. Page sizes
        /// are planned first from long designations. Errors show a message, and the document built
        /// so far is still returned.
        /// </summary>
        public FlowDocument documentImpressionJournal()
        {
            FlowDocument doc = new FlowDocument();
            try
            {
                doc.Name = "flowDoc";
                doc.FontFamily = new System.Windows.Media.FontFamily("Arial");
                doc.FontSize = 10.5;
                // A column width larger than the page width keeps the document in one text column.
                doc.ColumnWidth = 1425;
                doc.PageWidth = 1130;
                doc.Foreground = Brushes.Black;
                doc.FontWeight = System.Windows.FontWeights.ExtraLight;
                // These two labels only carry colors: grey for borders, and green for entries or
                // orange for exits in the title band and footer.
                Label _entLine1 = new Label(); _entLine1.Background = System.Windows.Media.Brushes.Gray;
                Label _entLine2 = new Label(); _entLine2.Background = _LeType.ToLower().Contains("ntr") ? System.Windows.Media.Brushes.Green : Brushes.Orange;
                int _sizedt = mesMouv.Rows.Count;
                int _sizePg = 20, _indexDg = 0, _indexPage = 0;
                // Per-page row capacities, 20 by default. The array has rows + 100 slots, so
                // indexing by page number stays inside it.
                int[] _sizePgArray = new int[_sizedt + 100];
                int _ncmin = 50;
                for (int _i = 0; _i < _sizePgArray.Length; _i++) { _sizePgArray[_i] = _sizePg; }
                string _criTitre = "";
                // Pre-pass over the rows. A designation longer than 50 characters prints on two
                // lines, so each such row lowers the current page's capacity by one. The page
                // number advances when the capacity reaches 10 or the row count is a multiple of
                // 20, both checked only on long rows. If rows 3 and 7 are long, page 0 holds 18.
                foreach (DataRow _drdg in mesMouv.AsEnumerable())
                {
                    _criTitre = _drdg["Désignation"].ToString();
                    _indexDg += 1;
                    if (_criTitre.Length > _ncmin)
                    {
                        _sizePg--; _sizePgArray[_indexPage] = _sizePg;
                        if (_sizePg == 10 || _indexDg % 20 == 0) { _sizePg = 20; _indexPage++; }
                    }
                } _indexDg = 0; _indexPage = 0;
                // The totals are declared outside the page loop, so each page's totals line shows
                // the running sum of all rows printed so far.
                double _qtTot = 0, _vlTot = 0;
                // One table per page until every row is used; _sizedt counts the rows left.
                while (_sizedt > 0)
                { //pour chaque page
                    // Each page table has 40 columns and 4 rows: letterhead, body, closing (last
                    // page only) and footer.
                    Table _table = new Table(); doc.Blocks.Add(_table); _table.Margin = new Thickness(35, 300, 35, 300); _table.CellSpacing = 0;
                    for (int _i2 = 0, _nbre = 40; _i2 < _nbre; _i2++) { _table.Columns.Add(new TableColumn()); }
                    TableRowGroup _groupTable = new TableRowGroup(); _table.RowGroups.Add(_groupTable);
                    for (int _i2 = 0, _nbre = 4; _i2 < _nbre; _i2++) { _groupTable.Rows.Add(new TableRow()); }
                    //entete
                    TableCell _ecell0 = new TableCell();
                    _ecell0.ColumnSpan = 40; Paragraph _epara0 = new Paragraph();
                    StackPanel _stckLgLogo = new StackPanel(); _epara0.Inlines.Add(_stckLgLogo);
                    WrapPanel _wpLgLogoChp = new WrapPanel(); _wpLgLogoChp.Margin = new Thickness(0, 10, 0, 0); _stckLgLogo.Children.Add(_wpLgLogoChp);
                    Label _lbLgLogo = new Label();
                    bool _islglogo = false;
                    // When the image source's text does not start with "pack", the logo image is
                    // placed. Otherwise the first heading line _impEntet1 is printed large in its
                    // place.
                    if (imgLogoS.Source.ToString().Substring(0, 4) != "pack")
                    {
                        System.Windows.Controls.Image _imglg = new System.Windows.Controls.Image(); _imglg.Height = 90; _imglg.Source = imgLogoS.Source;
                        WrapPanel _wpLgLogoImg = new WrapPanel(); _wpLgLogoImg.Width = 890; _wpLgLogoImg.Children.Add(_imglg); _wpLgLogoChp.Children.Add(_wpLgLogoImg);
                        _islglogo = true;
                    }
                    else { _lbLgLogo.FontSize = 18; _lbLgLogo.Width = 890; _lbLgLogo.Content = varsGlobe._impEntet1.ToUpper(); _wpLgLogoChp.Children.Add(_lbLgLogo); _islglogo = false; }
                    StackPanel _stckLgChp = new StackPanel();
                    _lbLgLogo = new Label(); _lbLgLogo.Content = "Date : " + DateTime.Today.ToShortDateString(); _lbLgLogo.Width = 140;
                    _lbLgLogo.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right; _stckLgChp.Children.Add(_lbLgLogo);
                    TextBlock _tblg = new TextBlock(); _tblg.Text = ""; _tblg.Foreground = System.Windows.Media.Brushes.Gray;
                    // The gray text block is as wide as the 140-wide date label above it.
                    _tblg.TextWrapping = TextWrapping.Wrap; _tblg.Width = _lbLgLogo.Width; _lbLgLogo.Width = 140;
                    _tblg.Padding = new Thickness(5, 15, 5, 1); _tblg.TextAlignment = TextAlignment.Right; _stckLgChp.Children.Add(_tblg);
                    _wpLgLogoChp.Children.Add(_stckLgChp);
                    WrapPanel _wpEnt0 = new WrapPanel(); _stckLgLogo.Children.Add(_wpEnt0);
                    StackPanel _stckLgEnt = new StackPanel(); _stckLgEnt.Width = 760;
                    // With a logo, _impEntet1 goes under it; without one, it was already printed
                    // in the logo's place.
                    if (_islglogo) { _lbLgLogo = new Label(); _lbLgLogo.Content = varsGlobe._impEntet1.ToUpper(); _lbLgLogo.Width = _stckLgEnt.Width; _lbLgLogo.Padding = new Thickness(1, 2, 1, 2); _stckLgEnt.Children.Add(_lbLgLogo); }
                    _lbLgLogo = new Label(); _lbLgLogo.Content = varsGlobe._impEntet2; _lbLgLogo.Width = _stckLgEnt.Width; _lbLgLogo.Padding = new Thickness(1, 2, 1, 2); _stckLgEnt.Children.Add(_lbLgLogo);
                    _lbLgLogo = new Label(); _lbLgLogo.Content = varsGlobe._impEntet3; _lbLgLogo.Width = _stckLgEnt.Width; _lbLgLogo.Padding = new Thickness(1, 2, 1, 2);
                    _lbLgLogo.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left; _stckLgEnt.Children.Add(_lbLgLogo);
                    _lbLgLogo = new Label(); _lbLgLogo.Content = varsGlobe._impEntet4; _lbLgLogo.Width = _stckLgEnt.Width; _lbLgLogo.Padding = new Thickness(1, 2, 1, 2);
                    _lbLgLogo.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left; _stckLgEnt.Children.Add(_lbLgLogo);
                    _lbLgLogo = new Label(); _lbLgLogo.Content = varsGlobe._impEntet5; _lbLgLogo.Width = _stckLgEnt.Width; _lbLgLogo.Padding = new Thickness(1, 2, 1, 2);
                    _lbLgLogo.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left; _stckLgEnt.Children.Add(_lbLgLogo);
                    _wpEnt0.Children.Add(_stckLgEnt);
                    WrapPanel _wpChpI = new WrapPanel(); _wpChpI.Background = _entLine2.Background;
                    _wpChpI.Margin = new Thickness(0, 5, 0, 0); _wpChpI.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    _lbLgLogo = new Label(); _lbLgLogo.Width = 1035; _lbLgLogo.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center; _lbLgLogo.FontSize = 20;
                    // The title is the report title when the column chooser is open and a title is
                    // typed. Otherwise it is "JOURNAL DES " plus the upper-cased mode plus "S".
                    _lbLgLogo.Content = _blocListExport.Visibility == Visibility.Visible && !string.IsNullOrEmpty(tbTitreRapport.Text) ? tbTitreRapport.Text.ToUpper() : "JOURNAL DES " + _LeType.ToUpper() + "S"; _lbLgLogo.Padding = new Thickness(2); _lbLgLogo.Foreground = Brushes.White;
                    _wpChpI.Children.Add(_lbLgLogo); _stckLgLogo.Children.Add(_wpChpI);
                    //fin entete1
                    _ecell0.Blocks.Add(_epara0); _groupTable.Rows[0].Cells.Add(_ecell0);
                    //entete2   
                    TableCell _ecell1 = new TableCell(); _ecell1.ColumnSpan = 40; _ecell1.Padding = new Thickness(0, 5, 0, 0);
                    _ecell1.BorderBrush = _entLine1.Background; _ecell1.BorderThickness = new Thickness(0, 0, 0, 0);
                    Paragraph _epara1 = new Paragraph(); _epara1.Background = _entLine1.Background;
                    // Group headings span the column widths below them: 147 = 25 + 60 + 62 (N°,
                    // number, date), 450 = 50 + 280 + 60 + 60, 120 = quantity + value, 120 =
                    // nature + delegate, 198 = 100 + 98. They total 1035, the width of the rule
                    // lines.
                    Label _hMouv = new Label(); _hMouv.Content = "MOUVEMENT"; _hMouv.BorderBrush = _entLine1.Background; _hMouv.Background = Brushes.LightGray;
                    _hMouv.Foreground = System.Windows.Media.Brushes.Green; _hMouv.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                    _hMouv.BorderThickness = new Thickness(1, 1, 1, 0); _hMouv.Width = 147; _hMouv.Padding = new Thickness(1); _epara1.Inlines.Add(_hMouv);
                    Label _hMatiere = new Label(); _hMatiere.Content = "MATIERES & MATERIELS"; _hMatiere.BorderBrush = _entLine1.Background; _hMatiere.Background = Brushes.LightGray;
                    _hMatiere.Foreground = System.Windows.Media.Brushes.Green; _hMatiere.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                    _hMatiere.BorderThickness = new Thickness(1, 1, 1, 0); _hMatiere.Width = 450; _hMatiere.Padding = new Thickness(1); _epara1.Inlines.Add(_hMatiere);
                    Label _hType = new Label(); _hType.Content = _LeType.ToUpper(); _hType.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                    _hType.BorderBrush = _entLine1.Background;
                    _hType.Foreground = _hMatiere.Foreground; _hType.Background = _hMatiere.Background;
                    _hType.BorderThickness = new Thickness(1, 1, 1, 0); _hType.Width = 120; _hType.Padding = _hMatiere.Padding; _epara1.Inlines.Add(_hType);
                    Label _hSuivi = new Label(); _hSuivi.Content = _LeType.ToLower().Contains("ntr") ? "PRISE EN CHARGE" : "SUIVI"; _hSuivi.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                    _hSuivi.BorderBrush = _entLine1.Background;
                    _hSuivi.Foreground = _hMatiere.Foreground; _hSuivi.Background = _hMatiere.Background;
                    _hSuivi.BorderThickness = new Thickness(1, 1, 1, 0); _hSuivi.Width = 120; _hSuivi.Padding = _hMatiere.Padding; _epara1.Inlines.Add(_hSuivi);
                    // Entries head the columns origin, budget and financing; exits use
                    // destination, nature and delegate.
                    Label _hOrigine = new Label(); string _lbntrc = _LeType.ToLower().Contains("ntr") ? "ORIGINE" : "DESTINATION";
                    _hOrigine.Content = _lbntrc + " & JUSTIF."; _hOrigine.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                    _hOrigine.BorderBrush = _entLine1.Background;
                    _hOrigine.Foreground = _hMatiere.Foreground; _hOrigine.Background = _hMatiere.Background;
                    _hOrigine.BorderThickness = new Thickness(1, 1, 1, 0); _hOrigine.Width = 198; _hOrigine.Padding = _hMatiere.Padding; _epara1.Inlines.Add(_hOrigine);
                    _ecell1.Blocks.Add(_epara1);
                    _epara1 = new Paragraph(); _epara1.Background = _entLine1.Background;

                    Label _hNo = new Label(); _hNo.Content = "N°";
                    _hNo.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right; _hNo.BorderBrush = _entLine1.Background;
                    _hNo.Foreground = Brushes.White; _hNo.BorderThickness = new Thickness(1, 0, 1, 0); _hNo.Width = 25; _epara1.Inlines.Add(_hNo);
                    Label _hNumero = new Label(); _hNumero.Content = "NUMERO";
                    _hNumero.BorderBrush = Brushes.LightGray; _hNumero.Foreground = _hNo.Foreground;
                    _hNumero.BorderThickness = new Thickness(0, 0, 1, 0); _hNumero.Width = 60; _epara1.Inlines.Add(_hNumero);
                    Label _hDate = new Label(); _hDate.Content = "DATE";
                    _hDate.BorderBrush = Brushes.LightGray; _hDate.Foreground = _hNo.Foreground;
                    _hDate.BorderThickness = new Thickness(0, 0, 1, 0); _hDate.Width = 62; _epara1.Inlines.Add(_hDate);
                    Label _hCatg = new Label(); _hCatg.Content = "CATG.";
                    _hCatg.BorderBrush = Brushes.LightGray; _hCatg.Foreground = _hNo.Foreground;
                    _hCatg.BorderThickness = new Thickness(0, 0, 1, 0);
                    _hCatg.Width = 50; _epara1.Inlines.Add(_hCatg);
                    Label _hDesign = new Label(); _hDesign.Content = "DESIGNATION";
                    _hDesign.BorderBrush = Brushes.LightGray; _hDesign.Foreground = _hNo.Foreground;
                    _hDesign.BorderThickness = new Thickness(0, 0, 1, 0); _hDesign.Width = 280; _epara1.Inlines.Add(_hDesign);
                    Label _hUnite = new Label(); _hUnite.Content = "UNITE";
                    _hUnite.BorderBrush = Brushes.LightGray; _hUnite.Foreground = _hNo.Foreground;
                    _hUnite.BorderThickness = new Thickness(0, 0, 1, 0); _hUnite.Width = 60; _epara1.Inlines.Add(_hUnite);
                    Label _hPrix = new Label(); _hPrix.Content = "PRIX UNIT.";
                    _hPrix.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                    _hPrix.BorderBrush = Brushes.LightGray; _hPrix.Foreground = _hNo.Foreground;
                    _hPrix.BorderThickness = new Thickness(0, 0, 1, 0); _hPrix.Width = 60; _epara1.Inlines.Add(_hPrix);
                    Label _hQte = new Label(); _hQte.Content = "QUANTITE";
                    _hQte.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                    _hQte.BorderBrush = Brushes.LightGray; _hQte.Foreground = _hNo.Foreground;
                    _hQte.BorderThickness = new Thickness(0, 0, 1, 0); _hQte.Width = 60; _epara1.Inlines.Add(_hQte);
                    Label _hValeur = new Label(); _hValeur.Content = "VALEUR";
                    _hValeur.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                    _hValeur.BorderBrush = Brushes.LightGray; _hValeur.Foreground = _hNo.Foreground;
                    _hValeur.BorderThickness = new Thickness(0, 0, 1, 0); _hValeur.Width = 60; _epara1.Inlines.Add(_hValeur);
                    Label _hNature = new Label(); _hNature.Content = _LeType.ToLower().Contains("ntr") ? "BUDGET" : "NATURE";
                    _hNature.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                    _hNature.BorderBrush = Brushes.LightGray; _hNature.Foreground = _hNo.Foreground;
                    _hNature.BorderThickness = new Thickness(0, 0, 1, 0); _hNature.Width = 60; _epara1.Inlines.Add(_hNature);
                    Label _hDelegue = new Label(); _hDelegue.Content = _LeType.ToLower().Contains("ntr") ? "FINANC." : "DELEGUE";
                    _hDelegue.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                    _hDelegue.BorderBrush = Brushes.LightGray; _hDelegue.Foreground = _hNo.Foreground;
                    _hDelegue.BorderThickness = new Thickness(0, 0, 1, 0); _hDelegue.Width = 60; _epara1.Inlines.Add(_hDelegue);
                    Label _hDest = new Label(); _hDest.Content = _lbntrc;
                    _hDest.BorderBrush = Brushes.LightGray; _hDest.Foreground = _hNo.Foreground;
                    _hDest.BorderThickness = new Thickness(0, 0, 1, 0); _hDest.Width = 100; _epara1.Inlines.Add(_hDest);
                    Label _hJustif = new Label(); _hJustif.Content = "JUSTIF./OBSERV.";
                    _hJustif.BorderBrush = _entLine1.Background; _hJustif.Foreground = _hNo.Foreground;
                    _hJustif.BorderThickness = new Thickness(0, 0, 1, 0); _hJustif.Width = 98; _epara1.Inlines.Add(_hJustif);
                    _ecell1.Blocks.Add(_epara1);
                    //fin entête2
                    int _cmpt = 1; double _prxp = 0, _qtp = 0, _vlp = 0; string _justif = "";
                    // The loop counts slots, so rows skipped for an empty designation still use up
                    // the page's capacity.
                    for (int _i = 0; _i < _sizePgArray[_indexPage]; _i++)
                    {
                        if (_sizedt <= 0) { break; }
                        // _indexDg is the position in mesMouv across all pages. Every row of
                        // mesMouv is printed, not only the current-year rows the grid shows after
                        // an unfiltered load.
                        DataRow _drdgc = mesMouv.Rows[_indexDg];
                        string _ed = _drdgc["Désignation"].ToString();
                        // A row without a designation produces no line but still counts as used.
                        if (!string.IsNullOrEmpty(_ed))
                        {
                            Paragraph _ecellp = new Paragraph();
                            _ecellp.Name = "_ligneOp" + _cmpt;
                            // Even-numbered lines take the shading of lbBack; odd lines stay
                            // transparent.
                            _ecellp.Background = (_cmpt % 2 == 0) ? lbBack.Background : System.Windows.Media.Brushes.Transparent;
                            _ecellp.Margin = new Thickness(0, 0, 0.5, 0);
                            TextBox _entete2 = new TextBox();
                            _entete2.Name = "_entete2L" + _cmpt; _entete2.Text = _ed; _entete2.Width = _hDesign.Width;
                            _entete2.BorderBrush = _entLine1.Background;
                            _entete2.BorderThickness = _hDesign.BorderThickness;
                            _entete2.Background = System.Windows.Media.Brushes.Transparent;
                            // A designation over 50 characters wraps to two lines (height 42
                            // instead of 21). Every other cell copies this height and wrapping so
                            // the line stays aligned.
                            _entete2.TextWrapping = _entete2.Text.Length > _ncmin ? TextWrapping.Wrap : TextWrapping.NoWrap;
                            _entete2.Height = _entete2.Text.Length > _ncmin ? (21 * 2) : 21;
                            _entete2.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                            TextBox _entete1 = new TextBox();
                            // N° shows the row's position in mesMouv plus one, so skipped rows
                            // leave gaps in the numbering.
                            _entete1.Name = "_entete1L" + _cmpt; _entete1.Text = (_indexDg + 1).ToString(); _entete1.Width = _hNo.Width;
                            _entete1.BorderBrush = _hNo.BorderBrush; _entete1.BorderThickness = _hNo.BorderThickness;
                            _entete1.HorizontalContentAlignment = _hNo.HorizontalContentAlignment;
                            _entete1.Background = System.Windows.Media.Brushes.Transparent;
                            _entete1.Height = _entete2.Height; _entete1.TextWrapping = _entete2.TextWrapping;
                            _entete1.VerticalContentAlignment = _entete2.VerticalContentAlignment;
                            _ecellp.Inlines.Add(_entete1);
                            _entete1 = new TextBox();
                            _entete1.Name = "_entete21L" + _cmpt; _entete1.Text = _drdgc["Numéro"].ToString(); _entete1.Width = _hNumero.Width;
                            _entete1.BorderBrush = _entLine1.Background; _entete1.BorderThickness = _hNumero.BorderThickness;
                            _entete1.HorizontalContentAlignment = _hNumero.HorizontalContentAlignment;
                            _entete1.Background = System.Windows.Media.Brushes.Transparent;
                            _entete1.Height = _entete2.Height; _entete1.TextWrapping = _entete2.TextWrapping;
                            _entete1.VerticalContentAlignment = _entete2.VerticalContentAlignment;
                            _ecellp.Inlines.Add(_entete1);
                            _entete1 = new TextBox();
                            _entete1.Name = "_entete22L" + _cmpt; _entete1.Text = _drdgc["Date"].ToString(); _entete1.Width = _hDate.Width;
                            _entete1.BorderBrush = _entLine1.Background; _entete1.BorderThickness = _hDate.BorderThickness;
                            _entete1.HorizontalContentAlignment = _hDate.HorizontalContentAlignment;
                            _entete1.Background = System.Windows.Media.Brushes.Transparent;
                            _entete1.Height = _entete2.Height; _entete1.TextWrapping = _entete2.TextWrapping;
                            _entete1.VerticalContentAlignment = _entete2.VerticalContentAlignment;
                            _ecellp.Inlines.Add(_entete1);
                            _entete1 = new TextBox();
                            _entete1.Name = "_entete23L" + _cmpt; _entete1.Text = _drdgc["Catégorie"].ToString(); _entete1.Width = _hCatg.Width;
                            _entete1.BorderBrush = _entLine1.Background; _entete1.BorderThickness = _hCatg.BorderThickness;
                            _entete1.HorizontalContentAlignment = _hCatg.HorizontalContentAlignment;
                            _entete1.Background = System.Windows.Media.Brushes.Transparent;
                            _entete1.Height = _entete2.Height; _entete1.TextWrapping = _entete2.TextWrapping;
                            _entete1.VerticalContentAlignment = _entete2.VerticalContentAlignment;
                            _ecellp.Inlines.Add(_entete1);
                            _ecellp.Inlines.Add(_entete2);
                            _entete1 = new TextBox();
                            _entete1.Name = "_entete3L" + _cmpt; _entete1.Text = _drdgc["Conditionnement"].ToString(); _entete1.Width = _hUnite.Width;
                            _entete1.BorderBrush = _entLine1.Background; _entete1.BorderThickness = _hUnite.BorderThickness;
                            _entete1.HorizontalContentAlignment = _hUnite.HorizontalContentAlignment;
                            _entete1.Background = System.Windows.Media.Brushes.Transparent;
                            _entete1.Height = _entete2.Height; _entete1.TextWrapping = _entete2.TextWrapping;
                            _entete1.VerticalContentAlignment = _entete2.VerticalContentAlignment;
                            _ecellp.Inlines.Add(_entete1);
                            // Price, quantity and value are parsed from the row's text. An empty
                            // cell throws, which ends the document in the catch.
                            _prxp = double.Parse(_drdgc["Prix Unit"].ToString());
                            _entete1 = new TextBox();
                            _entete1.Name = "_entete4L" + _cmpt; _entete1.Text = _prxp.ToString(_getFonct.format(_prxp.ToString(), _decimal)); _entete1.Width = _hPrix.Width;
                            _entete1.BorderBrush = _entLine1.Background; _entete1.BorderThickness = _hPrix.BorderThickness;
                            _entete1.HorizontalContentAlignment = _hPrix.HorizontalContentAlignment;
                            _entete1.Background = System.Windows.Media.Brushes.Transparent;
                            _entete1.Height = _entete2.Height; _entete1.TextWrapping = _entete2.TextWrapping;
                            _entete1.VerticalContentAlignment = _entete2.VerticalContentAlignment;
                            _ecellp.Inlines.Add(_entete1);
                            _qtp = double.Parse(_drdgc[_QtInOut].ToString());
                            _entete1 = new TextBox();
                            // Each printed quantity and value is added to the running totals.
                            _entete1.Name = "_entete5L" + _cmpt; _entete1.Text = _qtp.ToString(_getFonct.format(_qtp.ToString(), _decimal)); _qtTot += _qtp;
                            _entete1.Width = _hQte.Width; _entete1.BorderBrush = _entLine1.Background;
                            _entete1.BorderThickness = _hQte.BorderThickness;
                            _entete1.HorizontalContentAlignment = _hQte.HorizontalContentAlignment;
                            _entete1.Background = System.Windows.Media.Brushes.Transparent;
                            _entete1.Height = _entete2.Height; _entete1.TextWrapping = _entete2.TextWrapping;
                            _entete1.VerticalContentAlignment = _entete2.VerticalContentAlignment;
                            _ecellp.Inlines.Add(_entete1);
                            _vlp = double.Parse(_drdgc[_ValInOut].ToString());
                            _entete1 = new TextBox();
                            _entete1.Name = "_entete6" + _cmpt; _entete1.Text = _vlp.ToString(_getFonct.format(_vlp.ToString(), _decimal)); _vlTot += _vlp;
                            _entete1.Width = _hValeur.Width; _entete1.BorderBrush = _entLine1.Background;
                            _entete1.BorderThickness = _hValeur.BorderThickness;
                            _entete1.HorizontalContentAlignment = _hValeur.HorizontalContentAlignment;
                            _entete1.Background = System.Windows.Media.Brushes.Transparent;
                            _entete1.Height = _entete2.Height; _entete1.TextWrapping = _entete2.TextWrapping;
                            _entete1.VerticalContentAlignment = _entete2.VerticalContentAlignment;
                            _ecellp.Inlines.Add(_entete1);
                            string _nat = "", _dlgt = "", _pvdate = "";
                            _justif = _drdgc["Justificatif"].ToString();
                            // Entry mode: the justificatif is a PV number, and the first PV with
                            // that number gives the budget, financing and PV date. No matching PV
                            // throws at ElementAt(0), which ends the document with the error box.
                            if (_LeType.ToLower().Contains("ntr"))
                            {
                                var _rspv = mesPV.AsEnumerable().Where(_pv => _pv.Field<string>("NumPV") == _justif);
                                _nat = _rspv.ElementAt(0)["BudgetImput"].ToString();
                                _dlgt = _rspv.ElementAt(0)["FinanceMarche"].ToString();
                                _pvdate = DateTime.Parse(_rspv.ElementAt(0)["DatePV"].ToString()).ToShortDateString();
                            }
                            else { _nat = _drdgc["Nature"].ToString(); _dlgt = _drdgc[_NomItermed].ToString(); }
                            TextBox _entete61 = new TextBox();
                            _entete61.Name = "_entete61" + _cmpt; _entete61.Text = _nat; _entete61.Width = _hNature.Width;
                            _entete61.BorderBrush = _entLine1.Background; _entete61.BorderThickness = _hNature.BorderThickness;
                            _entete61.HorizontalContentAlignment = _hNature.HorizontalContentAlignment;
                            _entete61.Background = System.Windows.Media.Brushes.Transparent;
                            _entete61.Height = _entete2.Height; _entete61.TextWrapping = _entete2.TextWrapping;
                            _entete61.VerticalContentAlignment = _entete2.VerticalContentAlignment;
                            _ecellp.Inlines.Add(_entete61);
                            TextBox _entete62 = new TextBox();
                            _entete62.Name = "_entete62" + _cmpt; _entete62.Text = _dlgt; _entete62.Width = _hDelegue.Width;
                            _entete62.BorderBrush = _entLine1.Background; _entete62.BorderThickness = _hDelegue.BorderThickness;
                            _entete62.HorizontalContentAlignment = _hDelegue.HorizontalContentAlignment;
                            _entete62.Background = System.Windows.Media.Brushes.Transparent;
                            _entete62.Height = _entete2.Height; _entete62.TextWrapping = _entete2.TextWrapping;
                            _entete62.VerticalContentAlignment = _entete2.VerticalContentAlignment;
                            _ecellp.Inlines.Add(_entete62);
                            TextBox _entete63 = new TextBox();
                            _entete63.Name = "_entete63" + _cmpt; _entete63.Text = _drdgc[_NomBenFourn].ToString(); _entete63.Width = _hDest.Width;
                            _entete63.BorderBrush = _entLine1.Background; _entete63.BorderThickness = _hDest.BorderThickness;
                            _entete63.HorizontalContentAlignment = _hDest.HorizontalContentAlignment;
                            _entete63.Background = System.Windows.Media.Brushes.Transparent;
                            _entete63.Height = _entete2.Height; _entete63.TextWrapping = _entete2.TextWrapping;
                            _entete63.VerticalContentAlignment = _entete2.VerticalContentAlignment;
                            _ecellp.Inlines.Add(_entete63);
                            TextBox _entete7 = new TextBox();
                            _entete7.Name = "_entete7" + _cmpt;
                            // The justificatif cell shows "number du date" when a PV date was
                            // found, otherwise just the number.
                            _ed = string.IsNullOrEmpty(_pvdate) ? _justif : _justif + " du " + _pvdate;
                            _entete7.Text = _ed; _entete7.Width = _hJustif.Width;
                            _entete7.BorderBrush = _entLine1.Background; _entete7.BorderThickness = _hJustif.BorderThickness;
                            _entete7.HorizontalContentAlignment = _hJustif.HorizontalContentAlignment;
                            _entete7.Background = System.Windows.Media.Brushes.Transparent;
                            _entete7.Height = _entete2.Height; _entete7.TextWrapping = _entete2.TextWrapping;
                            _entete7.VerticalContentAlignment = _entete2.VerticalContentAlignment;
                            _ecellp.Inlines.Add(_entete7);
                            _ecell1.Blocks.Add(_ecellp);
                            _cmpt++;
                            _sizedt--;
                        }
                        else { _sizedt--; }
                        _indexDg++;
                    }
                    //inscription ligne de calcul
                    Paragraph _ecellp2 = new Paragraph();
                    _ecellp2.Name = "_ligneOp" + _cmpt;
                    // A 1 px high, 1035-wide bordered label draws a rule under the page's rows.
                    Label _lbT = new Label(); _lbT.Width = 1035; _lbT.Height = 1;
                    _lbT.BorderBrush = _entLine1.Background; _lbT.BorderThickness = new Thickness(1);
                    _ecellp2.Inlines.Add(_lbT);
                    _ecell1.Blocks.Add(_ecellp2);
                    _cmpt++;
                    Paragraph _ecellp0 = new Paragraph(); _ecellp0.Name = "_ligneOp" + _cmpt;
                    Label _lb = new Label();
                    _lb.BorderBrush = _entLine1.Background; _lb.Background = _entLine1.Background; _lb.BorderThickness = new Thickness(1, 0, 0, 0);
                    _lb.Width = _hNo.Width; _ecellp0.Inlines.Add(_lb);
                    _lb = new Label(); _lb.Content = "TOTAUX : "; _lb.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                    _lb.BorderBrush = _entLine1.Background; _lb.BorderThickness = new Thickness(0, 0, 1, 0);
                    // 572 = 147 + 450 − 25. After the 25-wide blank, this places the two totals
                    // under the quantity and value columns.
                    _lb.Width = _hMouv.Width + _hMatiere.Width - _hNo.Width; _ecellp0.Inlines.Add(_lb);
                    _lb = new Label(); _lb.Content = _qtTot.ToString(_getFonct.format(_qtTot.ToString(), _decimal)); _lb.HorizontalContentAlignment = _hQte.HorizontalContentAlignment;
                    _lb.BorderBrush = _entLine1.Background; _lb.BorderThickness = new Thickness(0, 0, 1, 0);
                    _lb.Width = _hQte.Width; _ecellp0.Inlines.Add(_lb);
                    _lb = new Label();
                    _lb.Content = _vlTot.ToString(_getFonct.format(_vlTot.ToString(), _decimal)); _lb.HorizontalContentAlignment = _hValeur.HorizontalContentAlignment;
                    _lb.BorderBrush = _entLine1.Background; _lb.BorderThickness = new Thickness(0, 0, 1, 0);
                    _lb.Width = _hValeur.Width; _ecellp0.Inlines.Add(_lb);
                    _lb = new Label(); _lb.Content = "--"; _lb.HorizontalContentAlignment = _hNature.HorizontalContentAlignment;
                    _lb.BorderBrush = _entLine1.Background; _lb.BorderThickness = new Thickness(0, 0, 1, 0);
                    _lb.Width = _hNature.Width; _ecellp0.Inlines.Add(_lb);
                    _lb = new Label(); _lb.Content = "--"; _lb.HorizontalContentAlignment = _hDelegue.HorizontalContentAlignment;
                    _lb.BorderBrush = _entLine1.Background; _lb.BorderThickness = new Thickness(0, 0, 1, 0);
                    _lb.Width = _hDelegue.Width; _ecellp0.Inlines.Add(_lb);
                    _lb = new Label(); _lb.Content = "--"; _lb.HorizontalContentAlignment = _hDest.HorizontalContentAlignment;
                    _lb.BorderBrush = _entLine1.Background; _lb.BorderThickness = new Thickness(0, 0, 1, 0);
                    _lb.Width = _hDest.Width; _ecellp0.Inlines.Add(_lb);
                    _lb = new Label(); _lb.Content = "--";
                    _lb.BorderBrush = _entLine1.Background; _lb.BorderThickness = new Thickness(0, 0, 1, 0);
                    _lb.Width = _hJustif.Width; _ecellp0.Inlines.Add(_lb);

                    _ecell1.Blocks.Add(_ecellp0);
                    _cmpt++;
                    Paragraph _ecellp1 = new Paragraph(); _ecellp1.Name = "_ligneOp" + _cmpt;
                    Label _bs = new Label(); _bs.Width = 1035; _bs.Height = 1;
                    _bs.BorderBrush = _entLine1.Background; _bs.BorderThickness = new Thickness(1);
                    _ecellp1.Inlines.Add(_bs);
                    // On the last page, an extra table row with an empty panel closes the
                    // document. Otherwise a "Suite à la page" note gives the next page number.
                    // _indexPage is still zero-based here, so +2 gives page 2 while page 1 is
                    // printed.
                    if (_sizedt <= 0)
                    {
                        _ecell1.Blocks.Add(_ecellp1);
                        _groupTable.Rows[1].Cells.Add(_ecell1);
                        _cmpt++;
                        TableCell _ecell2 = new TableCell(); _ecell2.ColumnSpan = 40;
                        _ecell2.Padding = new Thickness(0);
                        _ecell2.BorderBrush = _entLine1.Background; _ecell2.BorderThickness = new Thickness(0);
                        Paragraph _ecellp4 = new Paragraph(); _ecellp4.Name = "_ligneOp" + _cmpt;
                        WrapPanel _sbws = new WrapPanel(); _ecellp4.Inlines.Add(_sbws);
                        _ecell2.Blocks.Add(_ecellp4);
                        _groupTable.Rows[2].Cells.Add(_ecell2);
                    }
                    else
                    {
                        _lb = new Label();
                        _lb.Width = 1035; _lb.FontSize = 15; _lb.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right; _lb.Foreground = _entLine2.Background;
                        _lb.Content = "Suite à la page : " + (_indexPage + 2);
                        _lb.BorderBrush = _entLine1.Background; _lb.BorderThickness = new Thickness(1, 0, 1, 1);
                        _ecellp1.Inlines.Add(_lb);
                        _ecell1.BorderBrush = _entLine1.Background;
                        _ecell1.Blocks.Add(_ecellp1);
                        _groupTable.Rows[1].Cells.Add(_ecell1);
                        _cmpt++;
                    }
                    TableCell _ecell3 = new TableCell(); _ecell3.ColumnSpan = 40;
                    _ecell3.Padding = new Thickness(0, 3, 0, 0);
                    _ecell3.BorderBrush = _entLine2.Background; _ecell3.BorderThickness = new Thickness(0, 0, 0, 1);
                    Paragraph _ecellp3 = new Paragraph(); _ecell3.Blocks.Add(_ecellp3);
                    // The page index is advanced first, so the footer shows a one-based page
                    // number, and it also moves the capacity lookup to the next page.
                    Label _lgnala = new Label(); _indexPage++; _lgnala.Content = "PAGE " + _indexPage;
                    _lgnala.Padding = new Thickness(2);
                    _lgnala.Foreground = System.Windows.Media.Brushes.White; _lgnala.Background = _entLine2.Background;
                    _lgnala.Width = 45; _lgnala.FontSize = 10; _ecellp3.Inlines.Add(_lgnala);

                    _lgnala = new Label(); _lgnala.Content = "Imprimé le " + DateTime.Now;
                    _lgnala.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                    _lgnala.Padding = new Thickness(0);
                    _lgnala.Foreground = System.Windows.Media.Brushes.LightBlue;
                    _lgnala.FontSize = 10; _lgnala.Width = (45 * 3) + 60; _ecellp3.Inlines.Add(_lgnala);
                    string _slog = "";
                    // A licence text starting with "Licence" prints only its part after the first
                    // '|'; any other text is printed whole.
                    if (varsGlobe._Licence.StartsWith("Licence")) { string _dlog = varsGlobe._Licence.Substring(varsGlobe._Licence.IndexOf('|') + 1); _slog = "utilisation strictement réservée à" + _dlog; }
                    else { _slog = varsGlobe._Licence; }
                    _lgnala = new Label(); _lgnala.Content = "Par le logiciel telsaVik matière 1.2 >>> " + _slog;
                    _lgnala.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                    _lgnala.Padding = new Thickness(25, 0, 0, 0);
                    _lgnala.Foreground = System.Windows.Media.Brushes.LightGray;
                    _lgnala.FontSize = 10; _lgnala.Width = 790; _ecellp3.Inlines.Add(_lgnala);
                    _groupTable.Rows[3].Cells.Add(_ecell3);
                }
            }
            catch (Exception ex) { MessageBox.Show("Erreur : " + ex.Message, "Compta Mat : Impression", MessageBoxButton.OK, MessageBoxImage.Error); }
            // The document is returned even after an error, possibly with fewer pages than rows
            // require.
            return doc;
        }
    }
}
