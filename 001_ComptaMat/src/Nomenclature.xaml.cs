/*
 * Shows the tb_Nomenclature entries of one kind, picked by the global code read when the window is
 * created, and lets the user add, rename or delete them. The constructor loads the rows into a
 * DataView that three parts share: the grid, the detail panel through its DataContext, and the
 * navigation view myNav. Moving myNav therefore changes the row the bound fields show. The Ajout,
 * Modif and Suppr buttons set the mode in codeModif, and Enregistrer and Suppr then call
 * ManipNomancla, which runs one statement in a transaction and reports back through manipOk and
 * msgManip.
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
    /// Logique d'interaction pour Nomenclature.xaml : les entrées d'une nomenclature (tb_Nomenclature)
    /// du genre choisi dans les paramètres (varsGlobe._CodeNomancla) : classes, catégories, sous-catégories ou dépôts
    /// </summary>
    public partial class Nomenclature : Window
    {
        #region Initialisation de toutes les variables
        /// <summary>
        /// Every load and change reuses this one connection. Each opens it and closes it on both
        /// success and failure, so the next Open does not find it already open.
        /// </summary>
        OleDbConnection Conn = new OleDbConnection();
        OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
        /// <summary>
        /// The transaction is kept across calls, so the catch in ManipNomancla can meet one left
        /// from an earlier call. That is why it checks Connection before rolling back.
        /// </summary>
        OleDbTransaction _transact;
        OleDbCommand cd_manip;
        /// <summary>
        /// Default view of the grid's DataView; its current item is the row the detail fields are
        /// bound to.
        /// </summary>
        ICollectionView myNav;
        DataSet dsNomancla = new DataSet();
        DataTable mesNomancla = new DataTable();
        string StrConn = ConnexionDATA._stringCon;

        // genre de la nomenclature : cls, ctg, scg ou dep
        string _codeNomancla = varsGlobe._CodeNomancla;

        // variables de manipulation
        string codeModif = "";
        /// <summary>
        /// Result of the last ManipNomancla: manipOk is true only after a commit, and msgManip
        /// holds either the success text or the exception message, which the callers display.
        /// </summary>
        string msgManip = "";
        bool manipOk = false;
        #endregion

        /// <summary>
        /// Constructeur de fenêtre.
        /// </summary>
        public Nomenclature()
        {
            InitializeComponent();

            // Any code other than cls, ctg or scg, including an empty one, is titled Dépôts.
            string _nom = _codeNomancla == "cls" ? "Classes" : _codeNomancla == "ctg" ? "Catégories" : _codeNomancla == "scg" ? "Sous-catégories" : "Dépôts";
            this.Title = "Compta Mat : " + _nom;
            lbNomForm.Content = _nom;

            ChargerNomancla();

            btAjout.IsEnabled = lesPrivlege._isAccesAjout;
            btModif.IsEnabled = lesPrivlege._isAccesModif;
            // Deleting is granted to whoever may add; there is no separate delete privilege.
            btSuppr.IsEnabled = btAjout.IsEnabled;
        }

        /// <summary>
        /// Chargement des entrées de la nomenclature dans le datagrid
        /// </summary>
        private void ChargerNomancla()
        {
            // Single quotes in the code are doubled so the value stays one SQL string literal.
            // Rows come in NumControle order, which the navigation and the move to the last row
            // after an insert rely on.
            string _req = "select * from tb_Nomenclature where CodeNomancla = '" + _codeNomancla.Replace("'", "''") + "' order by NumControle";
            try
            {
                Conn.ConnectionString = this.StrConn;
                Conn.Open();
                // Clearing the DataSet first keeps a reload from adding the same rows a second
                // time to the existing table.
                this.dsNomancla.Clear();
                this.MyAdapter.SelectCommand = new OleDbCommand(_req, Conn);
                this.MyAdapter.Fill(this.dsNomancla, "tb_Nomenclature");
                this.mesNomancla = this.dsNomancla.Tables["tb_Nomenclature"];
                Conn.Close();

                // The grid, the detail panel and myNav share this one view, so each reload
                // replaces the old view and resets the current position to the first row.
                dgListe.ItemsSource = mesNomancla.AsDataView();
                this.wpCorps.DataContext = this.dgListe.ItemsSource;
                myNav = CollectionViewSource.GetDefaultView(this.dgListe.ItemsSource);
                myNav.MoveCurrentToFirst();
                this.lbNbrEnrg.Content = "Enregistrement : " + this.mesNomancla.Rows.Count;
            }
            catch (Exception nerr)
            {
                // Close runs even when Open itself failed. The error goes to a message box rather
                // than to the caller.
                this.Conn.Close();
                MessageBox.Show(nerr.Message, "Compta Mat : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Ajout (I), mise à jour (U) ou suppression (D) de l'entrée en cours
        /// </summary>
        public void ManipNomancla(string laManip)
        {
            // Reset first so that a failure anywhere below leaves manipOk false for
            // btEnregistrer_Click.
            this.manipOk = false;
            string _req = "";
            // The libellé from the text box, quoted and with its single quotes doubled: l'outil
            // becomes 'l''outil'.
            string _LibelleNomancla = "'" + tbLibelleNomancla.Text.Replace("'", "''") + "'";
            try
            {
                Conn.ConnectionString = this.StrConn;
                Conn.Open();
                this._transact = Conn.BeginTransaction();

                if (laManip == "I")
                {
                    // The insert sets only the kind and the libellé; this statement supplies no
                    // NumControle.
                    _req = "insert into tb_Nomenclature (CodeNomancla, LibelleNomancla) values ('" + _codeNomancla.Replace("'", "''") + "', " + _LibelleNomancla + ")";
                    this.msgManip = "Ajout des données effectué avec succès!!!";
                }
                else
                {
                    // l'entrée en cours est désignée par son numéro de contrôle
                    int _numControle = int.Parse(tbNumControle.Text);
                    // NumControle comes from tbNumControle through int.Parse. Text that is not a
                    // whole number throws after the transaction has begun, so it ends in the
                    // catch, which rolls back and puts the parse message in msgManip.
                    _req = laManip == "D" ? "delete from tb_Nomenclature where NumControle =" + _numControle
                        : "update tb_Nomenclature set LibelleNomancla =" + _LibelleNomancla + " where NumControle =" + _numControle;
                    this.msgManip = laManip == "D" ? "Suppression des données effectuée avec succès!!!" : "Mise à jour des données effectuée avec succès!!!";
                }

                cd_manip = new OleDbCommand(_req, Conn, this._transact);
                cd_manip.ExecuteNonQuery();
                this._transact.Commit();
                this.manipOk = true;
                Conn.Close();

                // Insert and delete change the set of rows, so the grid is reloaded, which also
                // returns to the first row. After an update the loaded rows and the position are
                // kept.
                if (laManip != "U")
                {
                    ChargerNomancla();
                }
            }
            catch (Exception neyr)
            {
                // A committed or rolled-back transaction has a null Connection. This test skips
                // one that has already ended, such as one left from an earlier call when Open
                // fails.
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
            // Moving past the last row leaves no current item, so the bound fields stop showing an
            // existing entry before the libellé is cleared for the new one.
            myNav.MoveCurrentToLast();
            myNav.MoveCurrentToNext();
            tbLibelleNomancla.Text = "";
            tbLibelleNomancla.Focus();
            this.codeModif = "I";
            btEnregistrer.IsEnabled = true;
        }

        private void btModif_Click(object sender, RoutedEventArgs e)
        {
            // Modification edits the entry already shown, so only the mode is set.
            this.codeModif = "U";
            btEnregistrer.IsEnabled = true;
        }

        private void btSuppr_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult _resultBoxEnr = MessageBox.Show("Voulez vous supprimer l'enregistrement encours ?", "Compta Mat : Suppression",
                MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (_resultBoxEnr == MessageBoxResult.Yes)
            {
                ManipNomancla("D");
                // The message shows with the Information icon whether the delete succeeded or
                // msgManip holds an error.
                MessageBox.Show(msgManip, "Compta Mat : Suppression", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void btEnregistrer_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tbLibelleNomancla.Text))
            {
                MessageBox.Show("Le libellé est obligatoire", "Compta Mat : Nomenclatures", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            string _titre = codeModif == "I" ? "Compta Mat : Ajout" : "Compta Mat : Modification";
            string _question = codeModif == "I" ? "Voulez vous enregistrer ces données ?" : "Voulez vous porter les modifications ?";
            if (MessageBox.Show(_question, _titre, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                ManipNomancla(codeModif);
                if (!this.manipOk) { MessageBox.Show(msgManip, _titre, MessageBoxButton.OK, MessageBoxImage.Error); return; }
                // After an insert the grid was reloaded onto its first row. Moving to the last
                // shows the new entry when its NumControle is the highest.
                if (codeModif == "I") myNav.MoveCurrentToLast();
                MessageBox.Show(msgManip, _titre, MessageBoxButton.OK, MessageBoxImage.Information);
                btEnregistrer.IsEnabled = false;
            }
        }

        private void btPrecedent_Click(object sender, RoutedEventArgs e)
        {
            // Stepping back from the first row lands before it, so the position is brought back to
            // the first row; btSuivant_Click does the same past the end.
            myNav.MoveCurrentToPrevious();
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
                // SelectedIndex is -1 when nothing is selected, which puts the view before the
                // first row. Any exception, such as one raised while myNav is still null, is
                // ignored.
                myNav.MoveCurrentToPosition(dgListe.SelectedIndex);
            }
            catch (Exception) { }
        }
    }
}
