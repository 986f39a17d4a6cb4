/*
 * Manages the material catalogue. Rows of tb_Matiere are loaded into a grid and a detail panel
 * that share one collection view, and tb_Nomenclature fills the class, category, sub-category and
 * depot combo boxes. One connection object is reused, opened and closed around each load or write.
 * The add and modify buttons set codeModif, and the save button reads it to run ManipMatiere,
 * which builds one insert, update or delete statement from the form and commits it in its own
 * transaction. The besoin button copies the selected rows into the shared buffers in varsGlobe
 * before opening the Besoin window.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace ComptaMat
{
    /// <summary>
    /// Logique d'interaction pour Matiere.xaml : le catalogue des matières (tb_Matiere)
    /// </summary>
    public partial class Matiere : Window
    {
        #region Initialisation de toutes les variables
        // Objets de connexion et de manipulation de la base
        OleDbConnection Conn = new OleDbConnection();
        /// <summary>
        /// Reused for both loads; its SelectCommand is replaced before each Fill.
        /// </summary>
        OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
        /// <summary>
        /// Kept from the last ManipMatiere call. The catch rolls it back only while it is still
        /// tied to a connection.
        /// </summary>
        OleDbTransaction _transact;
        OleDbCommand cd_manip;

        // Objet qui va nous permettre de ce deplacer sur la liste
        ICollectionView myNav;

        // Données chargées sur le poste
        DataSet dsMatiere = new DataSet();
        /// <summary>
        /// Both tables point into dsMatiere once Fill has created them there.
        /// </summary>
        DataTable mesMatiere = new DataTable();
        DataTable mesNomancla = new DataTable();

        // variable qui detient la chaine de connexion à la Base
        string StrConn = ConnexionDATA._stringCon;

        // variable qui detient le dg position
        int dgIndex = -1;

        // variable qui detient la procedure
        lesFonctions _getFonct = new lesFonctions();

        // variables de manipulation
        string codeModif = "";
        string msgManip = "";
        bool manipOk = false;
        #endregion

        #region Section initialiation composanses et charegement des données
        /// <summary>
        /// Constructeur de fenêtre.
        /// </summary>
        public Matiere()
        {
            // Both loads run before LieParam. ChargerMatiere must succeed before any navigation
            // handler runs, since it creates myNav.
            InitializeComponent();

            // Chargement les données
            ChargerMatiere();
            ChargerNomancla();

            // liaison aux parametres
            LieParam();
        }

        /// <summary>
        /// Chargement des matières dans le datagrid
        /// </summary>
        private void ChargerMatiere()
        {
            string _req = "select * from tb_Matiere order by CodeMat";
            try
            {
                // The shared connection is given its string again and opened only for the Fill,
                // then closed.
                Conn.ConnectionString = this.StrConn;
                Conn.Open();
                // Clear empties every table of the DataSet, tb_Nomenclature included, before
                // tb_Matiere is refilled. The combo boxes keep their items because those were
                // copied out earlier.
                this.dsMatiere.Clear();
                this.MyAdapter.SelectCommand = new OleDbCommand(_req, Conn);
                this.MyAdapter.Fill(this.dsMatiere, "tb_Matiere");
                this.mesMatiere = this.dsMatiere.Tables["tb_Matiere"];
                Conn.Close();

                // liaison des données avec les widgets
                dgListe.ItemsSource = mesMatiere.AsDataView();
                this.spCorps.DataContext = this.dgListe.ItemsSource;
                myNav = CollectionViewSource.GetDefaultView(this.dgListe.ItemsSource);
                myNav.MoveCurrentToFirst();
                this.dgIndex = 0;
                this.lbNbrEnrg.Content = "Enregistrement : " + this.mesMatiere.Rows.Count + " matière(s)";
            }
            catch (Exception nerr)
            {
                // Close also runs when Open itself failed; closing a connection that is not open
                // does nothing.
                this.Conn.Close();
                MessageBox.Show(nerr.Message, "Compta Mat : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Chargement des classes, catégories, sous-catégories et dépôts (tb_Nomenclature)
        /// </summary>
        private void ChargerNomancla()
        {
            try
            {
                Conn.ConnectionString = this.StrConn;
                Conn.Open();
                this.MyAdapter.SelectCommand = new OleDbCommand("select * from tb_Nomenclature order by LibelleNomancla", Conn);
                this.MyAdapter.Fill(this.dsMatiere, "tb_Nomenclature");
                this.mesNomancla = this.dsMatiere.Tables["tb_Nomenclature"];
                Conn.Close();

                // Each nomenclature row goes to one combo by its code: cls to cbClasseMat, ctg to
                // cbCatgMat, scg to cbSousCatgMat and dep to cbDepotMat. Other codes are skipped.
                // Items arrive sorted by label and are only ever added, so a second call would
                // duplicate them.
                foreach (DataRow _dr in mesNomancla.Rows)
                {
                    string _code = _dr["CodeNomancla"].ToString();
                    ComboBox _liste = _code == "cls" ? cbClasseMat : _code == "ctg" ? cbCatgMat : _code == "scg" ? cbSousCatgMat : _code == "dep" ? cbDepotMat : null;
                    if (_liste != null) _liste.Items.Add(_dr["LibelleNomancla"].ToString());
                }
            }
            catch (Exception nerr)
            {
                this.Conn.Close();
                MessageBox.Show(nerr.Message, "Compta Mat : Nomenclatures", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// liaison aux parametres et aux droits de l'utilisateur
        /// </summary>
        private void LieParam()
        {
            lbDateJour.Content = DateTime.Today;
            btAjout.IsEnabled = lesPrivlege._isAccesAjout;
            btModif.IsEnabled = lesPrivlege._isAccesModif;
            // Delete shares the add right.
            btSuppr.IsEnabled = btAjout.IsEnabled;
            btBesoin.IsEnabled = lesPrivlege._isAccesBesion;
            try
            {
                // An empty stored logo path falls back to the default image. The default is also
                // used when building the image from the stored path throws.
                varsGlobe._LogoStruc = string.IsNullOrEmpty(varsGlobe._LogoStruc) ? @"Resources\logoToReplaceM.png" : varsGlobe._LogoStruc;
                imgLogoS.Source = new BitmapImage(new Uri(varsGlobe._LogoStruc, UriKind.RelativeOrAbsolute));
            }
            catch (Exception)
            {
                imgLogoS.Source = new BitmapImage(new Uri(@"Resources\logoToReplaceM.png", UriKind.RelativeOrAbsolute));
            }
        }
        #endregion

        #region Ajout modification et suppression des données sur la BSD
        /// <summary>
        /// valeur numérique écrite telle quelle dans la requête (0 si vide ou invalide)
        /// </summary>
        private string NombreSql(string _valeur)
        {
            double _nombre;
            // Spaces are dropped and a comma becomes a point before an invariant parse, and the
            // number is written back with a point. So "1 234,5" gives 1234.5, while "1.234,5"
            // turns into "1.234.5", fails to parse and gives 0. The result goes into the SQL
            // without quotes.
            return double.TryParse(_valeur.Replace(" ", "").Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out _nombre) ? _nombre.ToString(CultureInfo.InvariantCulture) : "0";
        }

        /// <summary>
        /// Ajout (I), mise à jour (U) ou suppression (D) de la matière en cours
        /// </summary>
        public void ManipMatiere(string laManip)
        {
            string _req = "";
            this.manipOk = false;
            // The code is wrapped in quotes with embedded apostrophes doubled, as are all text
            // fields below, so a value like l'eau stays inside its literal.
            string _codeEncours = "'" + tbCodeMat.Text.Replace("'", "''") + "'";
            try
            {
                Conn.ConnectionString = this.StrConn;
                Conn.Open();
                // Each call runs one statement in its own transaction on the shared connection.
                this._transact = Conn.BeginTransaction();

                if (laManip == "D")
                {
                    // Delete and update find the row by CodeMat alone.
                    _req = "delete from tb_Matiere where CodeMat =" + _codeEncours;
                    this.msgManip = "Suppression des données effectuée avec succès!!!";
                }
                else
                {
                    string _RefMat = "'" + tbRefMat.Text.Replace("'", "''") + "'";
                    string _DescripMat = "'" + tbDescripMat.Text.Replace("'", "''") + "'";
                    string _ClasseMat = "'" + cbClasseMat.Text.Replace("'", "''") + "'";
                    string _CatgMat = "'" + cbCatgMat.Text.Replace("'", "''") + "'";
                    string _SousCatgMat = "'" + cbSousCatgMat.Text.Replace("'", "''") + "'";
                    string _DepotMat = "'" + cbDepotMat.Text.Replace("'", "''") + "'";
                    string _NatureMat = "'" + tbNatureMat.Text.Replace("'", "''") + "'";
                    string _TypeMat = "'" + cbTypeMat.Text.Replace("'", "''") + "'";
                    string _FormeMat = "'" + tbFormeMat.Text.Replace("'", "''") + "'";
                    string _CondiMat = "'" + tbCondiMat.Text.Replace("'", "''") + "'";
                    string _PositionMat = "'" + tbPositionMat.Text.Replace("'", "''") + "'";
                    string _EtatSortie = "'" + cbEtatSortie.Text.Replace("'", "''") + "'";
                    // Prices go through NombreSql, so an unreadable price is stored as 0.
                    string _ValAchatMarche = NombreSql(tbValAchatMarche.Text);
                    string _ValVente = NombreSql(tbValVente.Text);

                    if (laManip == "I")
                    {
                        // le stock et la rotation partent de zéro : les entrées et sorties les tiennent
                        _req = "insert into tb_Matiere (CodeMat, RefMat, DescripMat, ClasseMat, CatgMat, SousCatgMat, DepotMat, NatureMat, TypeMat, FormeMat, CondiMat, PositionMat, EtatSortie, ValAchatMarche, ValVente, StockTotalMat, Rotation) values (" +
                            _codeEncours + ", " + _RefMat + ", " + _DescripMat + ", " + _ClasseMat + ", " + _CatgMat + ", " + _SousCatgMat + ", " + _DepotMat + ", " +
                            _NatureMat + ", " + _TypeMat + ", " + _FormeMat + ", " + _CondiMat + ", " + _PositionMat + ", " + _EtatSortie + ", " +
                            _ValAchatMarche + ", " + _ValVente + ", 0, 0) ";
                        this.msgManip = "Ajout des données effectué avec succès!!!";
                    }
                    else
                    {
                        _req = "update tb_Matiere set RefMat =" + _RefMat + ", DescripMat =" + _DescripMat + ", ClasseMat =" + _ClasseMat + ", CatgMat =" + _CatgMat +
                            ", SousCatgMat =" + _SousCatgMat + ", DepotMat =" + _DepotMat + ", NatureMat =" + _NatureMat + ", TypeMat =" + _TypeMat +
                            ", FormeMat =" + _FormeMat + ", CondiMat =" + _CondiMat + ", PositionMat =" + _PositionMat + ", EtatSortie =" + _EtatSortie +
                            ", ValAchatMarche =" + _ValAchatMarche + ", ValVente =" + _ValVente + " where CodeMat =" + _codeEncours;
                        this.msgManip = "Mise à jour des données effectuée avec succès!!!";
                    }
                }

                cd_manip = new OleDbCommand(_req, Conn, this._transact);
                cd_manip.ExecuteNonQuery();
                this._transact.Commit();
                this.manipOk = true;
                // The connection is closed before ChargerMatiere because that method opens the
                // same connection object again, and opening an open connection throws.
                Conn.Close();

                // recharger le datagrid si c'est pas une mise à jour simple
                if (laManip != "U")
                {
                    ChargerMatiere();
                }
            }
            catch (Exception neyr)
            {
                // Rollback only happens while the transaction is still bound to a connection. The
                // error text replaces msgManip and manipOk stays false, which the callers check.
                if (this._transact != null && this._transact.Connection != null)
                {
                    this._transact.Rollback();
                }
                Conn.Close();
                this.msgManip = neyr.Message;
            }
        }
        #endregion

        #region Section d'evenement sur le formulaire
        private void btAjout_Click(object sender, RoutedEventArgs e)
        {
            // generation du code auto
            myNav.MoveCurrentToLast();
            // The new code is derived from the last record's code, read from tbCodeMat after
            // moving to the last row. The view is then moved past the last row, so no existing
            // record is current while the new one is typed.
            var _code = _getFonct.IncrementNum(tbCodeMat.Text);
            myNav.MoveCurrentToNext();
            this.tbCodeMat.Text = _code;
            this.tbCodeMat.IsReadOnly = false;
            this.cbEtatSortie.Text = "Valide";
            // Stock starts at 0, matching the insert, which writes 0 whatever this box shows.
            this.tbStockTotalMat.Text = "0";
            this.tbRefMat.Focus();

            this.codeModif = "I";
            btEnregistrer.IsEnabled = true;
        }

        private void btModif_Click(object sender, RoutedEventArgs e)
        {
            // The code stays read-only on update because it is the key in the where clause.
            this.tbCodeMat.IsReadOnly = true;
            this.codeModif = "U";
            btEnregistrer.IsEnabled = true;
        }

        private void btSuppr_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult _resultBoxEnr = MessageBox.Show("Voulez vous supprimer l'enregistrement encours ?", "Compta Mat : Suppression",
                MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (_resultBoxEnr == MessageBoxResult.Yes)
            {
                ManipMatiere("D");
                // The result text is shown with the information icon even when it holds an error.
                MessageBox.Show(msgManip, "Compta Mat : Suppression", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void btEnregistrer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (codeModif == "U")
                {
                    MessageBoxResult result = MessageBox.Show("Voulez vous porter les modifications ?", "Compta Mat : Modification",
                        MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        ManipMatiere("U");
                        // On failure the error is shown and the save button stays enabled, so the
                        // update can be tried again.
                        if (!this.manipOk) { MessageBox.Show(msgManip, "Compta Mat : Modification", MessageBoxButton.OK, MessageBoxImage.Error); return; }
                        MessageBox.Show(msgManip, "Compta Mat : Modification", MessageBoxButton.OK, MessageBoxImage.Information);
                        btEnregistrer.IsEnabled = false;
                    }
                }

                if (codeModif == "I")
                {
                    MessageBoxResult result = MessageBox.Show("Voulez vous enregistrer ces données ?", "Compta Mat : Ajout",
                        MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        // verification sur designation et code
                        if (!string.IsNullOrEmpty(tbCodeMat.Text) && !string.IsNullOrEmpty(tbDescripMat.Text))
                        {
                            ManipMatiere("I");
                            if (!this.manipOk)
                            {
                                MessageBox.Show(msgManip, "Compta Mat : Ajout", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }
                            this.tbCodeMat.IsReadOnly = true;
                            // ChargerMatiere has reloaded the grid and moved to its first row, so
                            // the view and the grid selection are set to the last row of the list,
                            // which is sorted by CodeMat.
                            myNav.MoveCurrentToLast();
                            this.dgIndex = dgListe.Items.Count - 1;
                            dgListe.SelectedIndex = dgIndex;
                            MessageBox.Show(msgManip, "Compta Mat : Ajout", MessageBoxButton.OK, MessageBoxImage.Information);
                            // Disabling save keeps a second click from repeating the insert.
                            btEnregistrer.IsEnabled = false;
                        }
                        else
                        {
                            MessageBox.Show("Le code et la désignation sont obligatoires",
                                "Compta Mat : Ajout", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                }
            }
            catch (Exception nerr)
            {
                MessageBox.Show(nerr.Message, "Compta Mat : Enregistrement données", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// les matières choisies dans la liste vont dans le tampon que lit l'expression de besoin, puis celle-ci s'ouvre
        /// </summary>
        private void btBesoin_Click(object sender, RoutedEventArgs e)
        {
            // Needs at least one selected row and a quantity that IsFloat accepts.
            if (dgListe.SelectedItems.Count == 0 || !_getFonct.IsFloat(tbQTAppro.Text))
            {
                MessageBox.Show("Choisissez les matières dans la liste et indiquez la quantité à approvisionner",
                    "Compta Mat : Besoin", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // The five buffers are cleared, then filled in step: one entry per selected row, at
            // the same index in each buffer, all with the same quantity. Besoin opens only after
            // they are full.
            varsGlobe._TamponCode.Clear();
            varsGlobe._TamponRefe.Clear();
            varsGlobe._TamponDesi.Clear();
            varsGlobe._TamponPrix.Clear();
            varsGlobe._TamponAppr.Clear();
            foreach (DataRowView _dr in dgListe.SelectedItems)
            {
                varsGlobe._TamponCode.Add(_dr["CodeMat"].ToString());
                varsGlobe._TamponRefe.Add(_dr["RefMat"].ToString());
                varsGlobe._TamponDesi.Add(_dr["DescripMat"].ToString());
                varsGlobe._TamponPrix.Add(_dr["ValAchatMarche"].ToString());
                varsGlobe._TamponAppr.Add(tbQTAppro.Text);
            }
            Besoin _form = new Besoin();
            _form.Show();
        }

        private void btPrecedent_Click(object sender, RoutedEventArgs e)
        {
            myNav.MoveCurrentToPrevious();
            // A step before the first row is undone, so the panel never sits on an empty position.
            // btSuivant_Click does the same at the end of the list.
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
                // Keeps the shared view on the grid's selected row so the panel follows the grid.
                // Any exception from the move is ignored.
                this.dgIndex = dgListe.SelectedIndex;
                myNav.MoveCurrentToPosition(this.dgIndex);
            }
            catch (Exception) { }
        }

        private void cbTypeMat_GotFocus(object sender, RoutedEventArgs e)
        {
            // les types en « ...rissable » sont suivis en stock par les entrées et les sorties
            if (cbTypeMat.Items.Count <= 0)
            {
                // Items are added only on the first focus, so the list is built once.
                cbTypeMat.Items.Add("Périssable");
                cbTypeMat.Items.Add("Non périssable");
            }
        }

        private void cbEtatSortie_GotFocus(object sender, RoutedEventArgs e)
        {
            // les sorties ne proposent que les matières dont l'état contient un 'v'
            if (cbEtatSortie.Items.Count <= 0)
            {
                cbEtatSortie.Items.Add("Valide");
                cbEtatSortie.Items.Add("Bloqué");
            }
        }
        #endregion
    }
}
