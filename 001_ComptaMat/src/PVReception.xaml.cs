/*
 * Lists the receipt reports of tb_PVReception in NumPV order and lets the user create one, or
 * change its date, budget imputation and financing; there is no deletion. One DataView feeds the
 * grid, the detail panel's DataContext and myNav, so the navigation buttons pick the row the
 * fields show. btAjout and btModif set codeModif, and btEnregistrer checks the required fields and
 * asks for confirmation. It then passes the mode to ManipPV, which writes in a transaction and
 * reports through manipOk and msgManip.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ComptaMat
{
    /// <summary>
    /// Logique d'interaction pour PVReception.xaml : les procès-verbaux de réception (tb_PVReception)
    /// que proposent les entrées et que lit le journal des entrées
    /// </summary>
    public partial class PVReception : Window
    {
        #region Initialisation de toutes les variables
        OleDbConnection Conn = new OleDbConnection();
        OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
        OleDbTransaction _transact;
        OleDbCommand cd_manip;
        ICollectionView myNav;
        DataSet dsPV = new DataSet();
        DataTable mesPV = new DataTable();
        string StrConn = ConnexionDATA._stringCon;
        /// <summary>
        /// Supplies NewNumAuto, which builds the next PV number from the rows already loaded in
        /// mesPV.
        /// </summary>
        lesFonctions _getFonct = new lesFonctions();

        // variables de manipulation
        string codeModif = "";
        string msgManip = "";
        /// <summary>
        /// manipOk becomes true only after a commit, and msgManip holds the success text or the
        /// exception message shown by btEnregistrer_Click.
        /// </summary>
        bool manipOk = false;
        #endregion

        /// <summary>
        /// Constructeur de fenêtre.
        /// </summary>
        public PVReception()
        {
            InitializeComponent();
            ChargerPV();

            lbDateJour.Content = DateTime.Today;
            btAjout.IsEnabled = lesPrivlege._isAccesAjout;
            // Only adding and modifying depend on privileges, since this window has no delete.
            btModif.IsEnabled = lesPrivlege._isAccesModif;
        }

        /// <summary>
        /// Chargement des PV dans le datagrid
        /// </summary>
        private void ChargerPV()
        {
            try
            {
                Conn.ConnectionString = this.StrConn;
                Conn.Open();
                // Clearing first keeps a reload from appending the same rows again to the table in
                // dsPV.
                this.dsPV.Clear();
                this.MyAdapter.SelectCommand = new OleDbCommand("select * from tb_PVReception order by NumPV", Conn);
                this.MyAdapter.Fill(this.dsPV, "tb_PVReception");
                this.mesPV = this.dsPV.Tables["tb_PVReception"];
                Conn.Close();

                // A new view replaces the old one on each load, so myNav is fetched again and the
                // position restarts at the first PV.
                dgListe.ItemsSource = mesPV.AsDataView();
                this.spCorps.DataContext = this.dgListe.ItemsSource;
                myNav = CollectionViewSource.GetDefaultView(this.dgListe.ItemsSource);
                myNav.MoveCurrentToFirst();
                this.lbNbrEnrg.Content = "Enregistrement : " + this.mesPV.Rows.Count + " PV";
            }
            catch (Exception nerr)
            {
                this.Conn.Close();
                MessageBox.Show(nerr.Message, "Compta Mat : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Ajout (I) ou mise à jour (U) du PV en cours
        /// </summary>
        public void ManipPV(string laManip)
        {
            // Cleared up front so that any exception below leaves it false.
            this.manipOk = false;
            string _req = "";
            string _NumPV = "'" + tbNumPV.Text.Replace("'", "''") + "'";
            string _DatePV = dpDatePV.Text;
            // The date is sent as the picker's displayed text in quotes, or as SQL null when
            // empty. btEnregistrer_Click rejects an empty date before it gets here.
            _DatePV = string.IsNullOrEmpty(_DatePV) ? "null" : "'" + _DatePV.Replace("'", "''") + "'";
            string _BudgetImput = "'" + tbBudgetImput.Text.Replace("'", "''") + "'";
            string _FinanceMarche = "'" + tbFinanceMarche.Text.Replace("'", "''") + "'";
            try
            {
                Conn.ConnectionString = this.StrConn;
                Conn.Open();
                this._transact = Conn.BeginTransaction();

                if (laManip == "I")
                {
                    _req = "insert into tb_PVReception (NumPV, DatePV, BudgetImput, FinanceMarche) values (" +
                        _NumPV + ", " + _DatePV + ", " + _BudgetImput + ", " + _FinanceMarche + ")";
                    this.msgManip = "Ajout des données effectué avec succès!!!";
                }
                else
                {
                    // NumPV selects the row and is not changed by the update; btModif_Click makes
                    // its box read-only so the key stays the loaded one.
                    _req = "update tb_PVReception set DatePV =" + _DatePV + ", BudgetImput =" + _BudgetImput +
                        ", FinanceMarche =" + _FinanceMarche + " where NumPV =" + _NumPV;
                    this.msgManip = "Mise à jour des données effectuée avec succès!!!";
                }

                cd_manip = new OleDbCommand(_req, Conn, this._transact);
                cd_manip.ExecuteNonQuery();
                this._transact.Commit();
                this.manipOk = true;
                Conn.Close();

                // Only an insert reloads; an update keeps the loaded rows and the current
                // position.
                if (laManip == "I")
                {
                    ChargerPV();
                }
            }
            catch (Exception neyr)
            {
                // A transaction that has committed or rolled back has a null Connection, so only
                // one still open is rolled back.
                if (this._transact != null && this._transact.Connection != null)
                {
                    this._transact.Rollback();
                }
                Conn.Close();
                this.msgManip = neyr.Message;
            }
        }

        private void btAjout_Click(object sender, RoutedEventArgs e)
        {
            // numéro automatique, comme les entrées, à partir du numéro initial des PV
            string _drNum = "";
            // Auto numbering is on when the setting reads true in any letter case, or 1. Otherwise
            // the number is left blank for the user to type.
            if (varsGlobe._isNumAuto.ToLower() == "true" || varsGlobe._isNumAuto == "1")
            {
                // The number follows the highest loaded NumPV that has the initial number's form;
                // the tests show EN000007 and EN000012 giving EN000013.
                _drNum = _getFonct.NewNumAuto(mesPV, "NumPV", varsGlobe._InitNumPV);
            }
            myNav.MoveCurrentToLast();
            // Moving past the last row leaves no current item, so the fields are freed for the new
            // PV.
            myNav.MoveCurrentToNext();
            tbNumPV.Text = _drNum;
            // An automatic number cannot be edited, so focus goes straight to the budget box; a
            // blank number stays editable.
            tbNumPV.IsReadOnly = !string.IsNullOrEmpty(_drNum);
            dpDatePV.SelectedDate = DateTime.Today;
            if (tbNumPV.IsReadOnly) tbBudgetImput.Focus(); else tbNumPV.Focus();
            this.codeModif = "I";
            btEnregistrer.IsEnabled = true;
        }

        private void btModif_Click(object sender, RoutedEventArgs e)
        {
            tbNumPV.IsReadOnly = true;
            this.codeModif = "U";
            btEnregistrer.IsEnabled = true;
        }

        private void btEnregistrer_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tbNumPV.Text) || string.IsNullOrEmpty(dpDatePV.Text))
            {
                MessageBox.Show("Le numéro et la date du PV sont obligatoires", "Compta Mat : PV de réception", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            string _titre = codeModif == "I" ? "Compta Mat : Ajout" : "Compta Mat : Modification";
            string _question = codeModif == "I" ? "Voulez vous enregistrer ces données ?" : "Voulez vous porter les modifications ?";
            if (MessageBox.Show(_question, _titre, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                ManipPV(codeModif);
                if (!this.manipOk) { MessageBox.Show(msgManip, _titre, MessageBoxButton.OK, MessageBoxImage.Error); return; }
                if (codeModif == "I") myNav.MoveCurrentToLast();
                // In either mode the number is read-only once saved, since it is the key the next
                // update uses.
                tbNumPV.IsReadOnly = true;
                MessageBox.Show(msgManip, _titre, MessageBoxButton.OK, MessageBoxImage.Information);
                btEnregistrer.IsEnabled = false;
            }
        }

        private void btPrecedent_Click(object sender, RoutedEventArgs e)
        {
            myNav.MoveCurrentToPrevious();
            // A step back from the first row lands before it; this returns to the first row, as
            // btSuivant_Click does at the end.
            if (myNav.IsCurrentBeforeFirst) myNav.MoveCurrentToFirst();
        }

        private void btSuivant_Click(object sender, RoutedEventArgs e)
        {
            myNav.MoveCurrentToNext();
            if (myNav.IsCurrentAfterLast) myNav.MoveCurrentToLast();
        }

        private void dgListe_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectedIndex is -1 with no selection, putting the view before the first row;
                // any exception here is ignored.
                myNav.MoveCurrentToPosition(dgListe.SelectedIndex);
            }
            catch (Exception) { }
        }
    }
}
