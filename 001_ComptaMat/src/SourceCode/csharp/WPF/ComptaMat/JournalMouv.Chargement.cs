/*
 * Loads stock movement rows from an OLE DB database into the dgMouv grid, with an optional filter
 * built from a chosen variable and a typed value, then shows quantity and value totals and fills
 * the saved-report list. It also writes each row's encoded flag back in one transaction. Both
 * methods share the single Conn, opening and closing it themselves, and the filter text carries
 * over between loads through _where, _wher1 and _andor. The constructor calls LieParam and then
 * ChargerJournal(false), so the first load shows only the current year's movements.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data.OleDb;
using System.Data;
using System.Globalization;

namespace ComptaMat
{
    /// <summary>
    /// Logique d'interaction pour JournalMouv.xaml
    /// </summary>
    public partial class JournalMouv : Window
    {
        /// <summary>
        /// Shared by every load and update; each method sets the connection string and opens and
        /// closes it, so two calls must not run at the same time.
        /// </summary>
        private OleDbConnection Conn = new OleDbConnection();
        private OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
        /// <summary>
        /// Holds both the tb_Mouv and tb_Rapport tables; it is cleared at the start of each load.
        /// </summary>
        private DataSet dsJournal = new DataSet();
        private DataTable mesMouv = new DataTable();
        private DataTable mesRapport = new DataTable();

        private string StrConn = ConnexionDATA._stringCon;
        private int _decimal = 2;
        /// <summary>
        /// Full WHERE text, including its leading " where ", from the last load. It is kept between
        /// calls so that an unfiltered reload with _isTous false reuses it.
        /// </summary>
        private string _where = "";
        /// <summary>
        /// Previous condition without its where keyword, set only when _andor is not empty.
        /// </summary>
        private string _wher1 = "";
        /// <summary>
        /// Connector that joins the previous condition to the new one; ChargerJournal empties it
        /// after each load.
        /// </summary>
        private string _andor = "";
        private OleDbTransaction _transact;
        private OleDbCommand cd_manip;
        private bool _isTous = true;
        /// <summary>
        /// Running totals recomputed on every load from the rows shown in the grid.
        /// </summary>
        private double _stkTotIn;
        private double _valTotIn;
        private double _stkTotOut;
        private double _valTotOut;
        private double _stkTotDis;
        private double _valTotDis;
        private bool filtre;
        private string _leschpRap = "";
        /// <summary>
        /// Four parallel arrays, where index i matches item i in cbSavedSelect.
        /// </summary>
        private string[] lesChamp;
        private string[] lesTitre;
        private string[] lesWere1;
        private string[] lesWere2;
        private bool _slechange = false;
        /// <summary>
        /// Index given to cbSavedSelect after each load; -1 leaves nothing selected.
        /// </summary>
        private int _allindex = -1;
        private lesFonctions _getFonct = new lesFonctions();
        private Import_Export _export = new Import_Export();

        public JournalMouv()
        {
            InitializeComponent();     
            LieParam();
            ChargerJournal(false);
        }

        //Execution de la clause d'update d'encodage des mouvements
        private void UpdateEncodage()
        {
            try
            {
                Conn.ConnectionString = StrConn;
                Conn.Open();
                // All row updates share this transaction and are committed together after the
                // loop, so a failure on any row leaves every row unchanged.
                _transact = Conn.BeginTransaction();
                string _sqlupdt = "update tb_JournalMouvement set ";
                string _stvlup = "";
                string _numcontrol = "";
                // Walks the grid's current view, so only the rows on display, as filtered, are
                // written.
                foreach (DataRowView p in dgMouv.ItemsSource)
                {
                    // bool.Parse accepts only True or False text; any other value throws, which
                    // leads to the rollback in the catch block.
                    _stvlup = bool.Parse(p["Encodé"].ToString()) ? "1" : "0";
                    _numcontrol = p["Encode ID"].ToString();
                    _sqlupdt = "update tb_JournalMouvement set isMouvEncode =" + _stvlup + " where NumControle =" + _numcontrol;
                    cd_manip = new OleDbCommand(_sqlupdt, Conn, _transact);
                    cd_manip.ExecuteNonQuery();
                }

                _transact.Commit();
                Conn.Close();
                string _mess = "Données validées avec succès !!!";
                MessageBox.Show(_mess, "Compta Mat : Mise à jour encodage", MessageBoxButton.OK, MessageBoxImage.Information);
                btEnregistrer.IsEnabled = false;
            }
            catch (Exception t)
            {
                // After Commit the transaction's Connection is null, so this check skips a
                // rollback for a transaction that has already ended.
                if (_transact != null && _transact.Connection != null) _transact.Rollback();
                Conn.Close();
                MessageBox.Show(t.Message, "Compta Mat : Mise à jour encodage", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        //Chargement des mouvements
        private void ChargerJournal(bool _filtr)
        {
            try
            {
                // Kept so the later row selection knows whether to limit the rows to the current
                // year.
                filtre = _filtr;
                #region FILTRAGE
                string _variable = cbVariableFiltre.Text;
                bool _isstrict = ckbisStrict.IsChecked.Value;
                if (!_filtr)
                {
                    // Without a filter, the previous clause is dropped when _isTous is true and
                    // kept otherwise.
                    _where = _isTous ? "" : _where; //S'il ne s'agit pas d'un filtre 
                    tbValeurFiltre.Text = "";
                }
                else
                {
                    // Turns the previous clause into a prefix by removing every occurrence of the
                    // text where. For example, " where TypeMouv like '%E%'" with _andor " and "
                    // gives " TypeMouv like '%E%' and ".
                    _wher1 = string.IsNullOrEmpty(_andor) ? "" : _where.Replace("where", "");
                    _where = ""; //Sinon on reinitialise le where de selction
                    // The value is made upper case and each single quote is doubled, so it can sit
                    // inside a SQL string literal.
                    string _val = tbValeurFiltre.Text.ToUpper().Replace("'", "''");
                    // Maps the combo label to a column or expression with exact, case-sensitive
                    // matches. Any label not listed falls back to Exercice.
                    string _valvar = _variable == "Exercice" ? "Exercice" :
                        _variable == "Semestre" ? "Semestre" :
                        _variable == "Trimestre" ? "Trimestre" :
                        _variable == "Mois" ? "Periode" :
                        _variable == "Date" ? "DateValue(DateMouv)" :
                        _variable == "Type mouvement" ? "TypeMouv" :
                        _variable == "Numéro" ? "NumMouv" :
                        _variable == "Justificatif" ? "NumPieceJustif" :
                        _variable == "Classe" ? "ClasseMat" :
                        _variable == "Catégorie" ? "CatgMat" :
                        _variable == "Sous ctg" ? "SousCatgMat" :
                        _variable == "Matière" ? "CodeMat" :
                        _variable == "Forme" ? "FormeMat" :
                        _variable == "Conditionnement" ? "CondiMat" :
                        _variable == "Num Lot" ? "NumLotMat" :
                        _variable == "Dépôt" ? "NomDepot" :
                        _variable == "Nature" ? "NatureMat" :
                        _variable == "Position" ? "PositionMat" :
                        _variable == "Type matière" ? "TypeMat" :
                        _variable == "Bénéficiaire" ? "CodeBenef" :
                        _variable == "Fournisseur" ? "CodeFournis" :
                        _variable == "Intermediaire" ? "Intermediaire" :
                        _variable == "Quantité avant" ? "QTDispoMat" :
                        _variable == "Quantité entrée" ? "QTCmdEntreeMat" :
                        _variable == "Quantité sortie" ? "QTCmdSortieMat" :
                        _variable == "Quantité après" ? "(QTDispoMat + QTCmdEntreeMat - QTCmdSortieMat)" :
                        _variable == "Prix unitaire" ? "PrixUnitaireMat" :
                        _variable == "Remise" ? "RemiseMat" :
                        _variable == "Valeur entrée" ? "TotalHTEntreeMat" :
                        _variable == "valeur sortie" ? "TotalHTSortieMat" :
                        _variable == "Fait Par" ? "MvjAjouterPar" : "Exercice";
                    // Short period values get the current year as a prefix. For Trimestre, "2"
                    // becomes "T2" and then "<year>-T2". For Mois, "3" becomes "<year>-03". A
                    // two-character value gets only the year prefix, and three or more characters
                    // stay as typed.
                    if (_variable == "Semestre" || _variable == "Trimestre" || _variable == "Mois")
                    {
                        if (_val.Length < 3)
                        {
                            if (_val.Length < 2)
                            {
                                _val = _variable.StartsWith("S") ? "S" + _val : (_variable.StartsWith("T") ? "T" + _val : "0" + _val);
                            }
                            _val = DateTime.Today.Year + "-" + _val;
                        }
                    }

                    // _varwher keeps the typed text with its comparison signs, while _val has
                    // every =, < and > removed.
                    string _varwher = _val;
                    string _operator = "=";

                    _val = _varwher.Replace("=", "").Replace("<", "").Replace(">", "");


                    // Builds an Access #month/day/year# literal. A value of one or two characters
                    // is taken as the month with day 01, so "7" gives "#7/01/<current year>#". A
                    // longer value is parsed with the current culture, and if parsing fails,
                    // today's date is used. An empty value gives the current month.
                    if (_valvar.Contains("Date"))
                    {
                        DateTime _dte = DateTime.Today;
                        string _strjr = _val, _jr = "01";
                        if (_val.Length > 2)
                        {
                            try
                            {
                                _dte = DateTime.Parse(_val);
                            }
                            catch (Exception) { }
                            _strjr = _dte.Month.ToString();
                            _jr = _dte.Day.ToString();
                        }
                        _strjr = string.IsNullOrEmpty(_strjr) ? _dte.Month.ToString() : _strjr;
                        _val = "#" + _strjr + "/" + _jr + "/" + _dte.Year + "#";
                    }
                    else if (_valvar.ToLower().Contains("sortie") || _valvar.ToLower().Contains("entre") || _valvar.ToLower().Contains("dispo")
                        || _valvar.ToLower().Contains("prix") || _valvar.ToLower().Contains("remise"))
                    {
                        // Numeric columns accept a comma or a dot as the decimal mark. For
                        // example, "1,5" becomes 1.5, and text that does not parse becomes 0.
                        _val = _val.Replace(",", ".");
                        double _num;
                        _val = double.TryParse(_val, NumberStyles.Float, CultureInfo.InvariantCulture, out _num) ? _num.ToString(CultureInfo.InvariantCulture) : "0";
                        _operator = "=";
                    }
                    else
                    {
                        // Text columns use like. In strict mode the value must match exactly;
                        // otherwise % on each side makes it a substring search.
                        _val = _isstrict ? "'" + _val + "'" : "'%" + _val + "%'";
                        _operator = " like ";
                    }

                    // Signs in the typed text replace the operator. For example, ">=10" on
                    // Quantité entrée gives QTCmdEntreeMat>=10. A lone "=" does not enter this
                    // block.
                    if (_varwher.Contains("<") || _varwher.Contains(">"))
                    {
                        _operator = _varwher.Contains("<") ? "<" : "";
                        _operator = _varwher.Contains(">") ? ">" : _operator;
                        _operator += _varwher.Contains("=") ? "=" : "";
                    }

                    _where = _valvar + _operator + _val;
                    // Material, beneficiary and supplier filters search the code column together
                    // with its reference, name or description columns, always using like, whatever
                    // the operator.
                    _where = _valvar != "CodeMat" ? _where : "(CodeMat like " + _val + " or RefMat like " + _val + " or DescripMat like " + _val + ")";
                    _where = _valvar != "CodeBenef" ? _where : "(CodeBenef like " + _val + " or NomBenef like " + _val + ")";
                    _where = _valvar != "CodeFournis" ? _where : "(CodeFournis like " + _val + " or NomFournis like " + _val + ")";
                    // Adds the previous condition and its connector before the new one, then turns
                    // any "|" in the result into where.
                    _where = " where " + _wher1 + _andor + _where;
                    _where = _where.Replace("|", "where");
                }
                // Cleared so the next load starts a fresh filter unless a connector is set again.
                _andor = "";
                #endregion FILTRAGE
                // The aliases in this query are the names that the grid, the totals and
                // UpdateEncodage read, for example "QT Entrée", "Code", "Encodé" and "Encode ID".
                string _strChargement = "select DateMouv as [Date mouvement], TypeMouv as [Type mouvement], NumMouv as Numéro, NumPieceJustif as Justificatif, ClasseMat as Classe, CatgMat as Catégorie, SousCatgMat as [Sous ctg], CodeMat as [Code], RefMat as Référence, FormeMat as Forme, CondiMat as Conditionnement, NumLotMat as [Num Lot], NomDepot as Dépôt, QTDispoMat as [QT Avant], QTCmdEntreeMat as [QT Entrée], QTCmdSortieMat as [QT Sortie], (QTDispoMat + QTCmdEntreeMat - QTCmdSortieMat) as [QT Après], PrixUnitaireMat as [Prix Unit], RemiseMat as [Remise(%)], TotalHTEntreeMat as [Valeur Entrée], TotalHTSortieMat as [Valeur Sortie], CodeBenef as [Code Bénéf], NomBenef as Bénéficiaire, CodeFournis as [Code Fournis], NomFournis as Fournisseur, Intermediaire, DescripMat as [Désignation], NatureMat as Nature, PositionMat as [Position], TypeMat as [Type matière], ObsLigneMouvMat as Observations, isMouvEncode as Encodé, Exercice, Semestre, Trimestre, Periode as Mois, Format(DateMouv, 'dd/mm/yyyy') as [Date], MvjAjouterPar as [Fait Par], NumControle as [Encode ID] from tb_JournalMouvement " + _where + " order by DateMouv";
                Conn.ConnectionString = StrConn;
                Conn.Open();
                // Empties the tables before Fill, so rows from earlier loads do not build up.
                dsJournal.Clear();
                MyAdapter.SelectCommand = new OleDbCommand(_strChargement, Conn);
                MyAdapter.Fill(dsJournal, "tb_Mouv");
                mesMouv = dsJournal.Tables["tb_Mouv"];

                //Chargement des rapports
                MyAdapter.SelectCommand = new OleDbCommand("select * from tb_Rapport where Where2 ='mouv' order by NomRapport", Conn);
                MyAdapter.Fill(dsJournal, "tb_Rapport");
                mesRapport = dsJournal.Tables["tb_Rapport"];
                Conn.Close();

                // An unfiltered load shows only rows whose Exercice text equals the current year.
                // A filtered load shows every row that the query returned.
                var mesperso = filtre ?
                    from _mv in mesMouv.AsEnumerable() select _mv
                    : from _mv in mesMouv.AsEnumerable() where _mv.Field<string>("Exercice") == DateTime.Today.Year.ToString() select _mv;
                // The grid is bound to a view over the selected rows, and UpdateEncodage later
                // reads this same view.
                dgMouv.ItemsSource = mesperso.AsDataView();
                lbNbrEnrg.Content = mesperso.Count() + " enregistrements";
                #region MontantTotaux
                _stkTotIn = 0;
                _valTotIn = 0;
                _stkTotOut = 0;
                _valTotOut = 0;
                // Each cell is read through ToString and double.Parse with the current culture. A
                // null cell turns into empty text, which throws and ends up in the catch block.
                foreach (DataRow rdr in mesperso.AsEnumerable())
                {
                    _stkTotIn += double.Parse(rdr["QT Entrée"].ToString());
                    _valTotIn += double.Parse(rdr["Valeur Entrée"].ToString());
                    _stkTotOut += double.Parse(rdr["QT Sortie"].ToString());
                    _valTotOut += double.Parse(rdr["Valeur Sortie"].ToString());
                }
                tbTotStkEntree.Text = _stkTotIn.ToString(_getFonct.format(_stkTotIn.ToString(), _decimal));
                tbTotValEntree.Text = _valTotIn.ToString(_getFonct.format(_valTotIn.ToString(), _decimal));
                tbTotStkSortie.Text = _stkTotOut.ToString(_getFonct.format(_stkTotOut.ToString(), _decimal));
                tbTotValSortie.Text = _valTotOut.ToString(_getFonct.format(_valTotOut.ToString(), _decimal));
                // The available quantity is simply total entries minus total exits.
                _stkTotDis = _stkTotIn - _stkTotOut;
                _valTotDis = 0;
                // The available value is worked out per material code as the average unit price
                // times the net quantity. For example, one code with rows (entry 10, exit 0, price
                // 2) and (entry 0, exit 4, price 3) gives 2.5 × 6 = 15. Field<double> requires
                // these columns to be non-null doubles.
                var dtSTST = from _agr in mesperso.AsEnumerable().OrderBy(_agr => _agr.Field<string>("Code")) 
                                 group _agr by _agr.Field<string>("Code") into _grp 
                                 select new
                                 {
                                     sumEtr = _grp.Sum(_x => _x.Field<double>("QT Entrée")), 
                                     sumSor = _grp.Sum(_x => _x.Field<double>("QT Sortie")),
                                     PrixMoy = _grp.Average(_x => _x.Field<double>("Prix Unit"))
                                 };
                foreach (var dst in dtSTST.AsEnumerable())
                {
                    _valTotDis += dst.PrixMoy * (dst.sumEtr - dst.sumSor);
                }
                tbTotStkDispo.Text = _stkTotDis.ToString(_getFonct.format(_stkTotDis.ToString(), _decimal));
                tbTotValDispo.Text = _valTotDis.ToString(_getFonct.format(_valTotDis.ToString(), _decimal));
                #endregion

                // The arrays are sized to the report count plus 100, and each report's fields are
                // stored at the same index as its combo item.
                int _ix = mesRapport.Rows.Count;
                lesChamp = new string[_ix + 100];
                lesTitre = new string[_ix + 100];
                lesWere1 = new string[_ix + 100];
                lesWere2 = new string[_ix + 100];
                cbSavedSelect.Items.Clear();
                _ix = 0;
                foreach (DataRow r in mesRapport.AsEnumerable())
                {
                    cbSavedSelect.Items.Add(r["NomRapport"].ToString());
                    lesChamp[_ix] = r["ChampsRapport"].ToString();
                    lesTitre[_ix] = r["TitreRapport"].ToString();
                    lesWere1[_ix] = r["Where1"].ToString();
                    lesWere2[_ix] = r["Where2"].ToString();
                    _ix++;
                }
                // The selection is restored first, and only then is _slechange reset to false.
                cbSavedSelect.SelectedIndex = _allindex;
                _slechange = false;
            }
            catch (Exception t)
            {
                // On any failure the connection is closed and the error message is shown.
                Conn.Close();
                MessageBox.Show(t.Message, "Compta Mat : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
