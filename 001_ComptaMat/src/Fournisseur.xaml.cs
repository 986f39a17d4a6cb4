/*
 * Runs the supplier window: it reads tb_Fournisseur and tb_Entree through one OleDbConnection,
 * which each operation opens and closes again. It binds the supplier rows to the grid and, through
 * the same default collection view, to the detail panel, and shows the entries and summed TotalHT
 * for the current supplier code. Ajout and Modif store a mode in codeModif ("I" or "U"), and the
 * save button passes it to ManipFournis, which builds one insert, update or delete statement from
 * the form fields and runs it in a transaction. Filtering builds a SQL WHERE clause kept in
 * _where, _wher1 and _andor, so successive filters can be joined with and/or.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ComptaMat
{
    /// <summary>
    /// Logique d'interaction pour Fournisseur.xaml
    /// </summary>
    public partial class Fournisseur : Window
    {
        #region Initialisation de toutes les variables
        //**************************************************
        // Initialisation des variables
        //*************************************************
        // Objet permettant de ce connecter à la base
        OleDbConnection Conn = new OleDbConnection();

        // Objet permettant de traiter les données sur la BSD
        OleDbDataAdapter MyAdapter = new OleDbDataAdapter();

        // Objet permettant d'enregistrer les manipulations d'une manière Connectée
        OleDbTransaction _transact;

        // Objet permettant de realiser des edition d'une manière Connectée
        OleDbCommand cd_manip;

        // Objet qui va nous permettre de ce deplacer à sur le tableau passé en paramètre
        ICollectionView myNav;

        // Objet permettant de stocker les données temporairemnt dans le poste de travail
        DataSet dsFournis = new DataSet();
        /// <summary>
        /// Receives the supplier query under the table name "tb_Fournis". It is kept apart from
        /// dsFournis so ChargerFourn can clear and refill suppliers without discarding the entry
        /// rows loaded by ChargerFournis.
        /// </summary>
        DataSet dsFournisBis = new DataSet();
        /// <summary>
        /// Supplier rows currently shown; it is replaced after each reload or filter, and the grid,
        /// detail panel and row count are rebound to it each time.
        /// </summary>
        DataTable mesFournis = new DataTable();
        /// <summary>
        /// Entry rows of every supplier, read by ChargerFournis; LoadInfoSuvi filters them in
        /// memory by code, so new entries appear here only after ChargerFournis runs again (at
        /// startup, or after an insert or delete in this window).
        /// </summary>
        DataTable mesEntree = new DataTable();

        // variable qui detient la chaine de connexion à la Base
        string StrConn = ConnexionDATA._stringCon;

        // varaible qui detien le dossier pour l'enregistrement des fichiers
        string _dossierFichier = ConnexionDATA._dirPath + "\\dossierFichier";

        // variable qui detient le dg position
        int dgIndex = -1;

        // variable qui detient la procedure
        lesFonctions _getFonct = new lesFonctions();

        // variable qui detient la manipulation
        string codeModif = "";

        // variable concerna message de manipulation
        string msgManip = "";
        /// <summary>
        /// Set to false at the start of ManipFournis and to true only after Commit;
        /// btEnregistrer_Click reads it to choose between the error and success box, both of which
        /// show msgManip.
        /// </summary>
        bool _manipOk = false;

        // variable pour la précision decimal
        int _decimal = 2;

        // variable pour detienir la clause de recherche
        string _where = "";
        /// <summary>
        /// The previous WHERE condition without its keyword, carried into the next filter only when
        /// a joiner is pending.
        /// </summary>
        string _wher1 = "";
        /// <summary>
        /// Joiner " and " or " or " set by btMoins or btPlus; every ChargerFourn call consumes it
        /// and resets it to empty.
        /// </summary>
        string _andor = "";
        /// <summary>
        /// When true, an unfiltered reload in ChargerFourn empties _where; btFiltrer_Click sets it
        /// before each "Tous" reload.
        /// </summary>
        bool _isTous = true;

        // variable de condition
        bool filtre;
        #endregion

        #region Section initialiation composanses et charegement des données
        /* *************************************************************************
         * ************************************************************************** 
         * Initialisation interface et chargement de données
         * **************************************************************************
        * ************************************************************************* */

        /// <summary>
        /// Constructeur de fenêtre.
        /// </summary>
        public Fournisseur()
        {
            //voici la méthode se trouvant dans le fichier généré par XAML
            InitializeComponent();

            // Chargement les données
            ChargerFournis();

            // liaison aux parametres
            LieParam();
        }

        /// <summary>
        /// Methode appelée au démarrage de cette fenetre.
        /// Elle se charge d'effectuer la connexion à la Base de données
        /// et réaliser le chargement dans le datagrid
        /// </summary>
        private void ChargerFournis()
        {
            // Affection des requetes SQL
            // Ici il s'agit de requêtes select sur les tables tb_Fournisseur et tb_Entree
            string _req = "select * from tb_Fournisseur order by CodeFournis";
            string _reqEnt = "select * from tb_Entree order by DateEntree";

            // A failure while opening, reading or binding lands in the catch, which closes the
            // connection and shows the message; the grid then keeps whatever it was bound to
            // before.
            try
            {
                // Affectaion de la chaine de connexion
                Conn.ConnectionString = this.StrConn;

                // ouverture de la connexion
                Conn.Open();

                // Mise à blanc du dataset
                this.dsFournis.Clear();
                // DataSet.Clear removes the rows of the tables already present, so the Fill calls
                // below refill the same named tables instead of appending to the old rows.
                this.dsFournisBis.Clear();

                // Remplissage du DataSet en passant par la DataTable qui sert d'intermediaire entre la BDS et le DataSet
                this.MyAdapter.SelectCommand = new OleDbCommand(_req, Conn);
                // The connection is already open, so Fill leaves it open; the rows go under the
                // table name that the next line and ChargerFourn look up.
                this.MyAdapter.Fill(this.dsFournisBis, "tb_Fournis");

                // affecytion de la table intermediaire mesDonnees
                this.mesFournis = this.dsFournisBis.Tables["tb_Fournis"];

                // idem pour les entrées
                this.MyAdapter.SelectCommand = new OleDbCommand(_reqEnt, Conn);
                // The same adapter is reused by swapping its SelectCommand; each Fill runs
                // whichever command is set at that moment.
                this.MyAdapter.Fill(this.dsFournis, "tb_Entree");

                // affecation dans la table hors table globale
                this.mesEntree = this.dsFournis.Tables["tb_Entree"];

                // fermerture de la connexion
                Conn.Close();

                // Lalaison des données désiré avec les widgets qui les representes
                dgListe.ItemsSource = mesFournis.AsDataView();
                // The detail panel gets the same DataView as the grid; a WPF binding with a path
                // on a collection resolves against the current item of its default view, so the
                // detail fields follow myNav.
                this.spCorps.DataContext = this.dgListe.ItemsSource;

                // chargement du composant pour le datagrid
                myNav = CollectionViewSource.GetDefaultView(this.dgListe.ItemsSource);
                // myNav is that shared default view, so moving it here or in the navigation
                // buttons changes both the grid's current row and the detail fields.
                myNav.MoveCurrentToFirst();

                // option pour definir la position du  curseur
                this.dgIndex = 0;

                // affichage du nombre d'enregistrement
                this.lbNbrEnrg.Content = "Enregistrement : " + this.mesFournis.Rows.Count + " fournisseur(s)";
            }
            catch (Exception nerr)
            {
                // affichage d'un message dans le cas d'erreur
                this.Conn.Close();
                // The connection is closed before the message so it is not left open when Open
                // succeeded but a later step failed; Close on an already closed connection does
                // nothing.
                MessageBox.Show(nerr.Message, "Compta Mat : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// liaison aux parametres
        /// </summary>
        private void LieParam()
        {
            // One outer catch swallows every failure, so if int.Parse on the precision setting
            // throws, the privilege assignments below are skipped and the buttons keep their XAML
            // state.
            try
            {
                // affectation des composants
                lbDateJour.Content = DateTime.Today;

                // Affectation des variables
                this._decimal = int.Parse(varsGlobe._PrecisionDeci);
                
                // affectation d'acces
                btAjout.IsEnabled = lesPrivlege._isAccesAjout;
                btModif.IsEnabled = lesPrivlege._isAccesModif;
                // Delete is gated by the add privilege, not by a privilege of its own.
                btSuppr.IsEnabled = btAjout.IsEnabled;
                btMatiere.IsEnabled = lesPrivlege._isAccesMatiere;
                btEntree.IsEnabled = lesPrivlege._isAccesEntre;
                // Without the history privilege the whole history tab is disabled.
                itHisto.IsEnabled = lesPrivlege._isAccesHistorique;

                // logo
                try
                {
                    // An empty logo setting is replaced by the bundled image path and written back
                    // to varsGlobe._LogoStruc, so later readers of that setting also get the
                    // default.
                    varsGlobe._LogoStruc = string.IsNullOrEmpty(varsGlobe._LogoStruc) ? @"Resources\logoToReplaceM.png" : varsGlobe._LogoStruc;
                    // A relative path resolves against the application; when loading the logo
                    // throws, the inner catch shows the bundled logo and asks the user to set the
                    // new location.
                    imgLogoS.Source = new BitmapImage(new Uri(varsGlobe._LogoStruc, UriKind.RelativeOrAbsolute));
                }
                catch (Exception)
                {
                    // initialisation d'image
                    imgLogoS.Source = new BitmapImage(new Uri(@"Resources\logoToReplaceM.png", UriKind.RelativeOrAbsolute));
                    MessageBox.Show("Votre logo a été deplacé, indiquez le nouvel emplacement dans les paramètres.",
                    "Compta Mat : Paramètres", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception) { }
        }
        #endregion

        #region Section d'evenement sur le formulaire
        /* *************************************************************************
         * ************************************************************************** 
         * Bouton evenements et Precedent ou suivant && 
         * Ajout modification et suppression des données sur la BSD
         * **************************************************************************
         * *************************************************************************/

        /// <summary>
        /// Methode appelée au clique sur un bouton d'effectuer une manipulation.
        /// Ajout de données dans la base de données ou mise à jour selon le boutton de manipulationl
        /// </summary>
        /// <param name="laManip"></param>
        public void ManipFournis(string laManip)
        {
            // Reset first so a failure at any step, including Open, leaves the flag false for the
            // caller.
            _manipOk = false;
            // variable contenant la chaine de requete
            string _req = "";

            // defninir le code encours
            string _codeEncours = "'" + tbCodeFournis.Text.Replace("'", "''") + "'";

            // Open, transaction, statement and commit share this try; any exception rolls back
            // when possible, closes the connection and puts the exception text in msgManip instead
            // of a success message.
            try
            {
                // Affectation de la chaine de connexion
                Conn.ConnectionString = this.StrConn;

                // Ouverture de la connexion
                Conn.Open();

                // Demarage de la transaction
                this._transact = Conn.BeginTransaction();

                // Only "D" deletes and only "I" inserts; every other code, in practice "U", takes
                // the update branch.
                if (laManip == "D")
                {
                    // la requete pour suppression
                    _req = "delete from tb_Fournisseur where CodeFournis =" + _codeEncours;

                    //message de manipulation
                    this.msgManip = "Suppression des données effectuée avec succès!!!";

                }
                else
                {
                    // affectation des variables

                    string _DateCreaFournis = dpDateCreaFournis.Text;
                    // An empty date picker becomes the SQL literal null; otherwise the text shown
                    // by the picker is quoted as it is, in the picker's display format.
                    _DateCreaFournis = string.IsNullOrEmpty(_DateCreaFournis) ? "null" : "'" + _DateCreaFournis.Replace("'", "''") + "'";
                    // Every text value is wrapped in single quotes with embedded quotes doubled,
                    // so l'atelier becomes 'l''atelier' and stays one string literal in the
                    // statement.
                    string _NomFournis = "'" + tbNomFournis.Text.Replace("'", "''") + "'";
                    string _TypeFournis = "'" + cbTypeFournis.Text.Replace("'", "''") + "'";
                    string _GenreFournis = "'" + cbGenreFournis.Text.Replace("'", "''") + "'";
                    string _StatutFournis = "'" + cbStatutFournis.Text.Replace("'", "''") + "'";
                    string _RaisonSocialFournis = "'" + cbRaisonSocialFournis.Text.Replace("'", "''") + "'";
                    string _PhotoFournis = "'" + tbPhotoFournis.Text.Replace("'", "''") + "'";
                    string _DescripFournis = "'" + tbDescripFournis.Text.Replace("'", "''") + "'";
                    string _BPFournis = "'" + tbBPFournis.Text.Replace("'", "''") + "'";
                    string _VilleFournis = "'" + tbVilleFournis.Text.Replace("'", "''") + "'";
                    string _PaysFournis = "'" + tbPaysFournis.Text.Replace("'", "''") + "'";
                    string _AdresseLocalFournis = "'" + tbAdresseLocalFournis.Text.Replace("'", "''") + "'";
                    string _Tel1Fournis = "'" + tbTel1Fournis.Text.Replace("'", "''") + "'";
                    string _Tel2Fournis = "'" + tbTel2Fournis.Text.Replace("'", "''") + "'";
                    string _FaxFournis = "'" + tbFaxFournis.Text.Replace("'", "''") + "'";
                    string _GSMFournis = "'" + tbGSMFournis.Text.Replace("'", "''") + "'";
                    string _EmailFournis = "'" + tbEmailFournis.Text.Replace("'", "''") + "'";
                    string _ReseauFournis = "'" + tbReseauFournis.Text.Replace("'", "''") + "'";
                    string _WebFournis = "'" + tbWebFournis.Text.Replace("'", "''") + "'";
                    string _ResponsableFournis = "'" + tbResponsableFournis.Text.Replace("'", "''") + "'";
                    string _ContactRespFournis = "'" + tbContactRespFournis.Text.Replace("'", "''") + "'";
                    string _VenteFournis = "'" + tbVenteFournis.Text.Replace("'", "''") + "'";
                    string _ContactVenteFournis = "'" + tbContactVenteFournis.Text.Replace("'", "''") + "'";
                    string _TransitFournis = "'" + tbTransitFournis.Text.Replace("'", "''") + "'";
                    string _ContactTransitFournis = "'" + tbContactTransitFournis.Text.Replace("'", "''") + "'";
                    string _MediateurFournis = "'" + cbMediateurFournis.Text.Replace("'", "''") + "'";
                    string _DureLivFournis = tbDureLivFournis.Text;
                    // An empty delay counts as 0.
                    _DureLivFournis = string.IsNullOrEmpty(_DureLivFournis) ? "0" : _DureLivFournis;
                    double _dureLiv;
                    // The delay goes into the statement unquoted as a number: a comma is read as
                    // the decimal point and the value is parsed with the invariant culture, so
                    // "2,5" gives 2.5; text that does not parse becomes 0 instead of raising an
                    // error.
                    _DureLivFournis = double.TryParse(_DureLivFournis.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out _dureLiv) ? _dureLiv.ToString(CultureInfo.InvariantCulture) : "0";
                    string _BanqueFournis = "'" + tbBanqueFournis.Text.Replace("'", "''") + "'";
                    string _ObserationsFournis = "'" + tbObserationsFournis.Text.Replace("'", "''") + "'";
                    // Audit stamps: FrnAjouterPar is written only by the insert and FrnModifierPar
                    // only by the update; DateTime.Now is formatted with the current culture.
                    var _FrnAjouterPar = lesPrivlege._nomUser + ", le " + DateTime.Now;
                    _FrnAjouterPar = "'" + _FrnAjouterPar.Replace("'", "''") + "'";
                    var _FrnModifierPar = lesPrivlege._nomUser + ", le " + DateTime.Now;
                    _FrnModifierPar = "'" + _FrnModifierPar.Replace("'", "''") + "'";

                    // The insert lists columns and values in the same order; a new field has to go
                    // at the same position in both lists.
                    if (laManip == "I")
                    {
                        //else c'est un ajout
                        _req = "insert into tb_Fournisseur (" +
                                                            "CodeFournis, " +
                                                            "DateCreaFournis, " +
                                                            "NomFournis, " +
                                                            "TypeFournis, " +
                                                            "GenreFournis, " +
                                                            "StatutFournis, " +
                                                            "RaisonSocialFournis, " +
                                                            "PhotoFournis, " +
                                                            "DescripFournis, " +
                                                            "BPFournis, " +
                                                            "VilleFournis, " +
                                                            "PaysFournis, " +
                                                            "AdresseLocalFournis, " +
                                                            "Tel1Fournis, " +
                                                            "Tel2Fournis, " +
                                                            "FaxFournis, " +
                                                            "GSMFournis, " +
                                                            "EmailFournis, " +
                                                            "ReseauFournis, " +
                                                            "WebFournis, " +
                                                            "ResponsableFournis, " +
                                                            "ContactRespFournis, " +
                                                            "VenteFournis, " +
                                                            "ContactVenteFournis, " +
                                                            "TransitFournis, " +
                                                            "ContactTransitFournis, " +
                                                            "MediateurFournis, " +
                                                            "DureLivFournis, " +
                                                            "BanqueFournis, " +
                                                            "ObserationsFournis, " +
                                                            "FrnAjouterPar " +
                                                            " ) values (" + 
                                                            _codeEncours + ", " +
                                                            _DateCreaFournis + ", " +
                                                            _NomFournis + ", " +
                                                            _TypeFournis + ", " +
                                                            _GenreFournis + ", " +
                                                            _StatutFournis + ", " +
                                                            _RaisonSocialFournis + ", " +
                                                            _PhotoFournis + ", " +
                                                            _DescripFournis + ", " +
                                                            _BPFournis + ", " +
                                                            _VilleFournis + ", " +
                                                            _PaysFournis + ", " +
                                                            _AdresseLocalFournis + ", " +
                                                            _Tel1Fournis + ", " +
                                                            _Tel2Fournis + ", " +
                                                            _FaxFournis + ", " +
                                                            _GSMFournis + ", " +
                                                            _EmailFournis + ", " +
                                                            _ReseauFournis + ", " +
                                                            _WebFournis + ", " +
                                                            _ResponsableFournis + ", " +
                                                            _ContactRespFournis + ", " +
                                                            _VenteFournis + ", " +
                                                            _ContactVenteFournis + ", " +
                                                            _TransitFournis + ", " +
                                                            _ContactTransitFournis + ", " +
                                                            _MediateurFournis + ", " +
                                                            _DureLivFournis + ", " +
                                                            _BanqueFournis + ", " +
                                                            _ObserationsFournis + ", " +
                                                            _FrnAjouterPar + ") ";

                        //affectation de message de manipulation
                        this.msgManip = "Ajout des données effectué avec succès!!!";
                    }
                    else
                    {
                        //else c'est une mise à jour
                        _req = "update tb_Fournisseur set " + "DateCreaFournis =" + _DateCreaFournis 
                                                        + ", NomFournis =" + _NomFournis 
                                                        + ", TypeFournis =" + _TypeFournis 
                                                        + ", GenreFournis =" + _GenreFournis
                                                        + ", StatutFournis =" + _StatutFournis
                                                        + ", RaisonSocialFournis =" + _RaisonSocialFournis
                                                        + ", PhotoFournis =" + _PhotoFournis
                                                        + ", DescripFournis =" + _DescripFournis
                                                        + ", BPFournis =" + _BPFournis
                                                        + ", VilleFournis =" + _VilleFournis
                                                        + ", PaysFournis =" + _PaysFournis
                                                        + ", AdresseLocalFournis =" + _AdresseLocalFournis
                                                        + ", Tel1Fournis =" + _Tel1Fournis
                                                        + ", Tel2Fournis =" + _Tel2Fournis
                                                        + ", FaxFournis =" + _FaxFournis
                                                        + ", GSMFournis =" + _GSMFournis
                                                        + ", EmailFournis =" + _EmailFournis
                                                        + ", ReseauFournis =" + _ReseauFournis
                                                        + ", WebFournis =" + _WebFournis
                                                        + ", ResponsableFournis =" + _ResponsableFournis
                                                        + ", ContactRespFournis =" + _ContactRespFournis
                                                        + ", VenteFournis =" + _VenteFournis
                                                        + ", ContactVenteFournis =" + _ContactVenteFournis
                                                        + ", TransitFournis =" + _TransitFournis
                                                        + ", ContactTransitFournis =" + _ContactTransitFournis
                                                        + ", MediateurFournis =" + _MediateurFournis
                                                        + ", DureLivFournis =" + _DureLivFournis
                                                        + ", BanqueFournis =" + _BanqueFournis
                                                        + ", ObserationsFournis =" + _ObserationsFournis
                                                        + ", FrnModifierPar =" + _FrnModifierPar
                                                        + " where CodeFournis ="
                                                        + _codeEncours;

                        //affectation de message de manipulation
                        this.msgManip = "Mise à jour des données effectuée avec succès!!!";
                    }
                }

                // Creation de l'objet Command pour l'execution de la requete
                cd_manip = new OleDbCommand(_req, Conn, this._transact);
                // The command is given the pending transaction, because OLE DB rejects a command
                // on a connection with an open local transaction unless it carries that
                // transaction.
                cd_manip.ExecuteNonQuery();

                // Faire appliquer la modification  *** Engagement de la transaction
                this._transact.Commit();
                // The flag is set right after Commit and before the reload, so a reload failure,
                // reported by ChargerFournis's own message box, does not turn a committed change
                // into an error.
                _manipOk = true;

                // fermer just la connexion
                Conn.Close();

                // recharger le datagrid si c'est pas une mise à jour simple
                if (laManip != "U")
                {
                    // Insert and delete change the set of rows, so suppliers and entries are read
                    // again and the view returns to the first row; after an update the grid and
                    // current position stay as they are.
                    ChargerFournis();
                }
                

            }
            catch (Exception neyr)
            {
                // Annuller les manipulations   *** Annulation de la transaction
                if (this._transact != null && this._transact.Connection != null)
                {
                    // A committed OleDbTransaction reports a null Connection. This check therefore
                    // skips Rollback for a transaction that already completed, including one left
                    // in the field by an earlier call when Open or BeginTransaction fails this
                    // time.
                    this._transact.Rollback();
                }

                // Fermer la connection car une erreure est survenue
                Conn.Close();
                // affectation de message
                this.msgManip = neyr.Message;
            }
        }

        /// <summary>
        /// Charge les informations suivi du fournisseur
        /// </summary>
        /// <param name="_codeFournis"></param>
        private void LoadInfoSuvi(string _codeFournis)
        {
            // Runs on every change of the code box, so it is also reached for a partly typed or
            // empty code; such a code matches no entries and the total becomes 0.
            try
            {
                // initialisation des variables
                EnumerableRowCollection<System.Data.DataRow> _req;
                // Field<string> is compared exactly, so an entry counts only when its CodeFournis
                // is identical to the code box text, case included.
                double _qtTotal = 0;

                // affectation de la requete à la variable _req
                _req = from _info in mesEntree.AsEnumerable()
                       where _info.Field<string>("CodeFournis") == _codeFournis
                       select _info;

                // chargement des information dans le datagrid
                this.dgHistorique.ItemsSource = _req.AsDataView();

                // trie sur les données
                foreach (DataRow mny in _req.AsEnumerable())
                {
                    // TotalHT is parsed from its text with the current culture; an empty or
                    // non-numeric value throws, and the catch shows the message while the grid is
                    // already filled but the total label is unchanged.
                    _qtTotal += double.Parse(mny["TotalHT"].ToString());
                }

                // affection des variables globales
                tbQtTotalVal.Content = _qtTotal.ToString(_getFonct.format(_qtTotal.ToString(), this._decimal));
            }
            catch (Exception _err)
            {
                MessageBox.Show(_err.Message, "Compta Mat : Info suivi", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Cette methode permettra de filtrer les données suivant varaible de filtre
        /// </summary>
        private void ChargerFourn(bool _filtr)
        {
            // Reruns the supplier query with a WHERE clause built from the filter column combo,
            // the value box and the strict box; with _filtr false it reads all suppliers again.
            try
            {
                // affection de la varible de filtre
                this.filtre = _filtr;

                // recuperation de la condtion de filtrage
                string _varFiltre = this.cbVariableFiltre.Text;
                // IsChecked is a nullable bool, so the cast throws for an indeterminate box, which
                // lands in the catch below.
                bool _strickt = (bool)this.ckbisStrict.IsChecked;

                // recuperation de la requete
                if (!_filtr)
                {
                    // With _isTous true the stored clause is dropped and all suppliers are loaded;
                    // otherwise the last clause is reused as it stands.
                    _where = _isTous ? "" : _where;
                    this.tbValeurFiltre.Text = "";
                }
                else
                {
                    // reinitialise la clause where si && ou OU
                    _wher1 = string.IsNullOrEmpty(_andor) ? "" : this._where.Replace("where", "");
                    // _wher1 keeps the previous condition only when a joiner is pending. For
                    // example, after a Ville filter on "par" and a click on btPlus, the old _where
                    // " where VilleFournis like '%PAR%'" becomes _wher1 "  VilleFournis like
                    // '%PAR%'". Without a joiner each filter replaces the last one.
                    this._where = "";

                    // requete sql
                    string _value = this.tbValeurFiltre.Text.ToUpper().Replace("'", "''");
                    // Display labels map to columns by exact text; any label not listed, including
                    // an empty one, falls back to CodeFournis. The value above was upper-cased and
                    // its quotes doubled.
                    string _var = _varFiltre == "Fournisseur" ? "CodeFournis" :
                                  _varFiltre == "Type" ? "TypeFournis" :
                                  _varFiltre == "Genre" ? "GenreFournis" :
                                  _varFiltre == "Statut" ? "StatutFournis" :
                                  _varFiltre == "Raison sociale" ? "RaisonSocialFournis" :
                                  _varFiltre == "Adresse" ? "AdresseLocalFournis" :
                                  _varFiltre == "Téléphone" ? "Tel1Fournis" :
                                  _varFiltre == "BP" ? "BPFournis" :
                                  _varFiltre == "Ville" ? "VilleFournis" :
                                  _varFiltre == "Pays" ? "PaysFournis" :
                                  _varFiltre == "Email" ? "EmailFournis" :
                                  _varFiltre == "Réseaux" ? "ReseauFournis" :
                                  _varFiltre == "Site web" ? "WebFournis" :
                                  _varFiltre == "Responsable" ? "ResponsableFournis" :
                                  _varFiltre == "Contact responsable" ? "ContactRespFournis" :
                                  _varFiltre == "Chargé vente" ? "VenteFournis" :
                                  _varFiltre == "Contact chargé vente" ? "ContactVenteFournis" :
                                  _varFiltre == "Transitaire" ? "TransitFournis" :
                                  _varFiltre == "Contact transitaire" ? "ContactTransitFournis" :
                                  _varFiltre == "Médiateur" ? "MediateurFournis" :
                                  _varFiltre == "Délai livraison" ? "DureLivFournis" :
                                  _varFiltre == "Banque" ? "BanqueFournis" :
                                  _varFiltre == "Observations" ? "ObserationsFournis" :
                                  _varFiltre == "Date création" ? "Format(DateCreaFournis, 'dd/mm/yyyy')" :
                                  _varFiltre == "Creé Par" ? "FrnAjouterPar" :
                                  _varFiltre == "Modifié Par" ? "FrnModifierPar" :
                                  "CodeFournis";

                    // _valWhere keeps the raw input with its <, > and = signs, which choose the
                    // operator below, while _value has them stripped.
                    string _valWhere = _value;
                    string _ope = "=";

                    //verification de type de variable si c'est date
                    _value = _valWhere.Replace("=", "").Replace("<", "").Replace(">", "");
                    // Only the date column contains "Date", inside its Format(...) expression, so
                    // this branch serves Date création alone.
                    if (_var.Contains("Date"))
                    {
                        DateTime _toDay = DateTime.Today;
                        string _mois = _value, _jour = "01";
                        // Input of at most two characters is taken as a month of the current year
                        // with day 01, so "3" gives #3/01/<this year>#. Longer input is parsed as
                        // a date with the current culture, and when parsing fails today's month
                        // and day are used.
                        if (_value.Length > 2)
                        {
                            try { _toDay = DateTime.Parse(_value); }
                            catch (Exception) { }
                            _mois = _toDay.Month.ToString();
                            _jour = _toDay.Day.ToString();
                        }
                        // Empty input gives the current month.
                        _mois = string.IsNullOrEmpty(_mois) ? _toDay.Month.ToString() : _mois;
                        // The value becomes an unquoted #month/day/year# literal.
                        _value = "#" + _mois + "/" + _jour + "/" + _toDay.Year + "#";
                    }
                    else if (_var.ToLower().Contains("remise") ||
                        _var.ToLower().Contains("dure") ||
                        _var.ToLower().Contains("delai") ||
                        _var.ToLower().Contains("reclam") ||
                        _var.ToLower().Contains("taxe"))
                    {
                        // verification des variables numeriques.
                        _value = _value.Replace(",", ".");
                        double _nombre;
                        // Numeric columns, here the delivery delay matched by "dure", compare as
                        // unquoted numbers; a comma is read as the decimal point and unparsable
                        // text becomes 0.
                        _value = double.TryParse(_value, NumberStyles.Float, CultureInfo.InvariantCulture, out _nombre) ? _nombre.ToString(CultureInfo.InvariantCulture) : "0";
                        _ope = "=";

                    }
                    else
                    {
                        // Text columns use like: strict mode matches the whole value, otherwise %
                        // on both sides finds it anywhere, so "par" on Ville gives VilleFournis
                        // like '%PAR%'.
                        _value = _strickt == true ? "'" + _value + "'" : "'%" + _value + "%'";
                        _ope = " like ";
                    }

                    // condition >> <
                    if (_valWhere.Contains("<") || _valWhere.Contains(">"))
                    {
                        // A < or > in the raw input replaces the operator, with > winning when
                        // both occur, and any = appends "=", so ">=5" on the delay gives
                        // DureLivFournis>=5. A lone = with no < or > is only stripped.
                        _ope = _valWhere.Contains("<") ? "<" : "";
                        _ope = _valWhere.Contains(">") ? ">" : _ope;
                        _ope += _valWhere.Contains("=") ? "=" : "";
                    }
                    // affectation de la variable where
                    _where = _var + _ope + _value;

                    // where pour la variable code, nom et description
                    _where = _var == "CodeFournis" ? "(CodeFournis like " + _value + " or NomFournis like " + _value + " or DescripFournis like " + _value + ")" : _where;

                    // where pour la variable adresse
                    _where = _var == "AdresseLocalFournis" ? "(AdresseLocalFournis like " + _value + " or AdresseLivFournis like " + _value + " or AdresseFactFournis like " + _value + ")" : _where;
                    // where pour la variable telephone
                    _where = _var == "Tel1Fournis" ? "(Tel1Fournis like " + _value + " or Tel2Fournis like " + _value + " or FaxFournis like " + _value + " or GSMFournis like " + _value + ")" : _where;

                    // Code, address and telephone searches ignore the chosen operator and always
                    // use like over several columns: code, name and description; three address
                    // columns; four phone columns. Continuing the earlier example with Pays "fr",
                    // the clause becomes " where   VilleFournis like '%PAR%' or PaysFournis like
                    // '%FR%'".
                    _where = " where " + _wher1 + _andor + _where;
                    _where = _where.Replace("|", "where");
                }
                // vider la variable _and _or
                _andor = "";

                //requête
                string _req = "select * from tb_Fournisseur " + _where + " order by CodeFournis";

                // Affectaion de la chaine de connexion
                Conn.ConnectionString = this.StrConn;

                //ouvrir la connexion
                Conn.Open();

                // Mise à blanc du dataset
                this.dsFournisBis.Clear();

                // Remplissage du DataSet en passant par la DataTable qui sert d'intermediaire entre la BDS et le DataSet
                this.MyAdapter.SelectCommand = new OleDbCommand(_req, Conn);
                // Only the supplier DataSet is cleared and refilled; the entry table loaded by
                // ChargerFournis is untouched.
                this.MyAdapter.Fill(this.dsFournisBis, "tb_Fournis");

                // affectation de la table intermediaire à la table globale
                this.mesFournis = this.dsFournisBis.Tables["tb_Fournis"];

                // fermerture de la connexion
                Conn.Close();

                // Lalaison des données désiré avec les widgets qui les representes
                dgListe.ItemsSource = mesFournis.AsDataView();
                this.spCorps.DataContext = this.dgListe.ItemsSource;
                // The grid, detail panel and navigator are rebound to the new view; unlike
                // ChargerFournis there is no MoveCurrentToFirst, so the view starts at its own
                // initial position and dgIndex is not updated.
                myNav = CollectionViewSource.GetDefaultView(this.dgListe.ItemsSource);

                // affichage du nombre d'enregistrement
                this.lbNbrEnrg.Content = "Enregistrement : " + this.mesFournis.Rows.Count + " fournisseur(s)";
            }
            catch (Exception nerr)
            {
                // affichage d'un message dans le cas d'erreur
                this.Conn.Close();
                // The connection is closed first so it is not left open when the query or binding
                // failed.
                MessageBox.Show(nerr.Message, "Compta Mat : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        #endregion

        /* *************************************************************************
         * ************************************************************************** 
         * Evenements composants
         * **************************************************************************
         * *************************************************************************/

        private void cbTypeFournis_GotFocus(object sender, RoutedEventArgs e)
        {
            // The two items are added only while the list is empty, so focusing again does not
            // duplicate them.
            try
            {
                // initialisation des items
                if (cbTypeFournis.Items.Count <= 0)
                {
                    cbTypeFournis.Items.Clear();
                    cbTypeFournis.Items.Add("Personne morale");
                    cbTypeFournis.Items.Add("Personne physique");
                }
            }
            catch (Exception nerr)
            {
                MessageBox.Show(nerr.Message);
            }
        }

        private void cbGenreFournis_GotFocus(object sender, RoutedEventArgs e)
        {
            // Same fill-once pattern as the type combo.
            try
            {
                // initialisation des items
                if (cbGenreFournis.Items.Count <= 0)
                {
                    cbGenreFournis.Items.Clear();
                    cbGenreFournis.Items.Add("Féminin");
                    cbGenreFournis.Items.Add("Masculin");
                }
            }
            catch (Exception nerr)
            {
                MessageBox.Show(nerr.Message);
            }
        }

        private void cbStatutFournis_GotFocus(object sender, RoutedEventArgs e)
        {
            // Fill-once list of status levels.
            try
            {
                // initialisation des items
                if (cbStatutFournis.Items.Count <= 0)
                {
                    cbStatutFournis.Items.Clear();
                    cbStatutFournis.Items.Add("Platinium");
                    cbStatutFournis.Items.Add("Or");
                    cbStatutFournis.Items.Add("Argent");
                    cbStatutFournis.Items.Add("Bronze");
                    cbStatutFournis.Items.Add("Black list");
                }
            }
            catch (Exception nerr)
            {
                MessageBox.Show(nerr.Message);
            }
        }

        private void cbRaisonSocialFournis_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // initialisation des items
                cbRaisonSocialFournis.Items.Clear();
                // Unlike the other combos, this list is rebuilt on every focus because it depends
                // on the type. A type containing "physi" offers only the private-person entry; any
                // other type, including none, offers the company forms.
                if (cbTypeFournis.Text.Contains("physi"))
                {
                    cbRaisonSocialFournis.Items.Add("PR  : Particulier");
                    
                }else
                {
                    cbRaisonSocialFournis.Items.Add("EI  : Entreprise Individuelle");
                    cbRaisonSocialFournis.Items.Add("EURL: Entreprise Unipersonnelle à Responsabilité Limitée");
                    cbRaisonSocialFournis.Items.Add("SARL: Société Anonyme à Responsabilité Limitée");
                    cbRaisonSocialFournis.Items.Add("SA  : Société Anonyme");
                    cbRaisonSocialFournis.Items.Add("GIE : Groupement d'Intérêt Economique");
                    cbRaisonSocialFournis.Items.Add("SEM : Société d'Economie Mixte");
                    cbRaisonSocialFournis.Items.Add("ONG : Organisation Non Gouvernementale");
                    cbRaisonSocialFournis.Items.Add("SCP : Société Civile Professionnelle");
                    cbRaisonSocialFournis.Items.Add("SAS : Société par Action Simplifiée");
                    cbRaisonSocialFournis.Items.Add("SCA : Société en Commandite par Action");
                    cbRaisonSocialFournis.Items.Add("SEL : Société d'Exercice Libéral");
                    cbRaisonSocialFournis.Items.Add("EPIC : ");
                    cbRaisonSocialFournis.Items.Add("OG : Organisation Gouvernementale");
                    cbRaisonSocialFournis.Items.Add("SG : Structure Gouvernementale");
                    cbRaisonSocialFournis.Items.Add("CT : Collectivité Territoriale");
                }
                
            }
            catch (Exception) { }
        }

        private void tabDetFournis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Tabs 0, 1 and 2 are matched to the address, history and other headers; only the
            // selected one gets a light grey border.
            try
            {
                // controller la couleur en fonction des onglet actifs
                itAdresse.BorderBrush = tabDetFournis.SelectedIndex == 0 ? Brushes.LightGray : Brushes.Transparent;
                itHisto.BorderBrush = tabDetFournis.SelectedIndex == 1 ? Brushes.LightGray : Brushes.Transparent;
                itAutres.BorderBrush = tabDetFournis.SelectedIndex == 2 ? Brushes.LightGray : Brushes.Transparent;
            }
            catch (Exception nerr) { MessageBox.Show(nerr.Message); }
            
        }

        /// <summary>
        /// Opens a new modeless entry window per click; this window's entry table is not refreshed
        /// by what is done there.
        /// </summary>
        private void btEntree_Click(object sender, RoutedEventArgs e)
        {
            // ouvrir l'interface de l'entrée
            Entree _entreFournis = new Entree();
            _entreFournis.Show();
        }

        /// <summary>
        /// Opens a new modeless material window per click.
        /// </summary>
        private void btMatiere_Click(object sender, RoutedEventArgs e)
        {
            // ouvrir l'interface de du catalogue
            Matiere _catalFournis = new Matiere();
            _catalFournis.Show();
        }

        private void btPhotoFournis_Click(object sender, RoutedEventArgs e)
        {
            // Both branches pick an image and copy it into _dossierFichier, which is created on
            // first use. The copy's full path is stored in the photo box. The only difference is a
            // confirmation when a photo other than the placeholder is already set.
            try
            {
                // Une variable pour detenir lecode à saisir
                if (tbPhotoFournis.Text != @"Resources\PhotoM.png")
                {
                    // demander la confirmation dans le cas où le fournisseur a deja une photo
                    string _messageBoxText = "Voulez vous changer la photo  ?";

                    MessageBoxResult _resultBoxPhoto = MessageBox.Show(_messageBoxText, "Compta Mat : Photo", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    // Answering No keeps the current photo; cancelling the file dialog also
                    // changes nothing.
                    if (_resultBoxPhoto == MessageBoxResult.Yes)
                    {
                        // Configure open file dialog box
                        Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                        dlg.Filter = "Image Files(*.png;*.jpg; *.jpeg; *.gif; *.bmp)|*.png;*.jpg; *.jpeg; *.gif; *.bmp"; ;

                        // Show open file dialog box
                        bool? result = dlg.ShowDialog();

                        // Process open file dialog box results
                        string filename;
                        if (result == true)
                        {
                            // Open document, inthis case le nom de fournis
                            if (!Directory.Exists(_dossierFichier))
                            {
                                Directory.CreateDirectory(_dossierFichier);
                            }

                            filename = dlg.FileName;
                            // The GUID prefix gives each copy its own name: logo.png becomes 32
                            // hex digits, an underscore, then logo.png.
                            var _newfilename = Path.Combine(_dossierFichier, Guid.NewGuid().ToString("N") + "_" + dlg.SafeFileName);

                            File.Copy(filename, _newfilename, true);
                            // Setting the text fires tbPhotoFournis_TextChanged, which loads the
                            // image; the path reaches the database only on the next save.
                            tbPhotoFournis.Text = _newfilename;
                        }
                    }else
                    {
                        return;
                    }
                }
                else
                {
                    // Configure open file dialog box
                    Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                    dlg.Filter = "Image Files(*.png;*.jpg; *.jpeg; *.gif; *.bmp)|*.png;*.jpg; *.jpeg; *.gif; *.bmp"; ;

                    // Show open file dialog box
                    bool? result = dlg.ShowDialog();

                    // Process open file dialog box results
                    string filename;
                    if (result == true)
                    {
                        // Open document, inthis case le nom de fournis
                        if (!Directory.Exists(_dossierFichier))
                        {
                            Directory.CreateDirectory(_dossierFichier);
                        }

                        filename = dlg.FileName;
                        var _newfilename = Path.Combine(_dossierFichier, Guid.NewGuid().ToString("N") + "_" + dlg.SafeFileName);

                        File.Copy(filename, _newfilename, true);
                        tbPhotoFournis.Text = _newfilename;
                    }
                }
                
            }
            catch (Exception nerr)
            {
                MessageBox.Show("Erreur survenue lors du chargement de la photo\n" + nerr.Message,
                    "Compta Mat : Chargement photo", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void tbPhotoFournis_TextChanged(object sender, TextChangedEventArgs e)
        {
            // affichage de la photo sur l'image
            try
            {
                // When the path cannot be loaded, the catch shows the placeholder and warns the
                // user; this also happens while moving through rows whose stored photo file is
                // gone.
                imgLoaderPhoto.Source = new BitmapImage(new Uri(tbPhotoFournis.Text, UriKind.RelativeOrAbsolute));
            }
            catch (Exception)
            {
                // affichage d'un logo
                imgLoaderPhoto.Source = new BitmapImage(new Uri(@"Resources\PhotoM.png", UriKind.RelativeOrAbsolute));
                MessageBox.Show("La photo a été deplacée, vous devez indiquer le nouvel emplacement pour la liaison",
                    "Compta Mat : Photo", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

        }

        /// <summary>
        /// evenement du clique sur le boutton d'ajout
        /// </summary>
        private void btAjout_Click(object sender, RoutedEventArgs e)
        {
            // generation du code auto
            myNav.MoveCurrentToLast();
            // The view first moves to the last row so the bound code box shows the highest code,
            // since rows are ordered by CodeFournis; IncrementNum derives the new code from that
            // text.
            var _code = _getFonct.IncrementNum(tbCodeFournis.Text);
            // Moving past the last row leaves no current item, so no existing row is current while
            // the new supplier is typed.
            myNav.MoveCurrentToNext();
            // optention du code auto 
            this.tbCodeFournis.Text = _code;

            // image de photo
            tbPhotoFournis.Text = @"Resources\PhotoM.png";
            // Defaults for a new supplier: placeholder photo and today's creation date.
            dpDateCreaFournis.SelectedDate = DateTime.Today;

            // focus sur retour
            this.tbNomFournis.Focus();

            // affectation se traitemnt
            this.codeModif = "I";
            // The mode is only recorded here; nothing is written until btEnregistrer_Click.
            btEnregistrer.IsEnabled = true;
        }

        private void btModif_Click(object sender, RoutedEventArgs e)
        {
            // affectation se traitemnt
            this.codeModif = "U";
            // An update writes the fields under the code shown in the code box, which is the key
            // in the WHERE, so editing that box changes which row is updated.
            btEnregistrer.IsEnabled = true;
        }

        private void btSuppr_Click(object sender, RoutedEventArgs e)
        {
            // Messagebox
            string _messageBoxText = "Voulez vous supprimer l'enregistrement encours ?";

            MessageBoxResult _resultBoxEnr = MessageBox.Show(_messageBoxText, "Compta Mat : Suppression",
                MessageBoxButton.YesNo, MessageBoxImage.Question);
            // On Yes the row whose code is in the code box is deleted. An error text beginning
            // with "Cela" is replaced by a message about links to the entry and exit journal; any
            // other text, success or error, is shown unchanged with the information icon.
            if (_resultBoxEnr == MessageBoxResult.Yes)
            {
                //appelle du sous programme
                ManipFournis("D");

                //Condition message contenant un code(cela signifie un message d'erreur système)
                string _msg = msgManip.StartsWith("Cela") ? "Impossible de supprimer car il est lié dans le journal des entrées et sorties" : msgManip;

                // affichage d'un message en cas de modification effectué
                MessageBox.Show(_msg, "Compta Mat : Suppression", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void btEnregistrer_Click(object sender, RoutedEventArgs e)
        {
            // condition siun message est affecté à la variable
            try
            {
                // Nothing happens until Ajout or Modif has set codeModif; after a save the mode
                // stays set and only the save button is disabled.
                if (codeModif != "")
                {

                    //Condition pour afficher le message de modification si c'est enregistrement
                    if (codeModif == "U")
                    {
                        //Messagebox
                        string _messageBoxText = "Voulez vous porter les modifications ?";

                        MessageBoxResult result = MessageBox.Show(_messageBoxText, "Compta Mat : Modification",
                            MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            //appelle du sous programme
                            ManipFournis("U");
                            // On failure msgManip holds the exception text, and return leaves the
                            // save button enabled so the user can correct and retry.
                            if (!_manipOk) { MessageBox.Show(msgManip, "Compta Mat : Modification", MessageBoxButton.OK, MessageBoxImage.Error); return; }
                            // affichage d'un message en cas de modification effectué
                            MessageBox.Show(msgManip, "Compta Mat : Modification", MessageBoxButton.OK, MessageBoxImage.Information);

                            btEnregistrer.IsEnabled = false;
                        }
                    }

                    //Condition pour afficher le message d'ajout si c'est enregistrement
                    if (codeModif == "I")
                    {
                        //Messagebox
                        string _messageBoxText = "Voulez vous enregistrer ces données ?";

                        MessageBoxResult result = MessageBox.Show(_messageBoxText, "Compta Mat : Ajout",
                            MessageBoxButton.YesNo, MessageBoxImage.Question);
                        // Code and name are both required, and they are checked only after the
                        // user confirms.
                        if (result == MessageBoxResult.Yes)
                        {
                            // verification sur designation et code
                            if (!string.IsNullOrEmpty(tbCodeFournis.Text) && !string.IsNullOrEmpty(tbNomFournis.Text))
                            {
                                //appelle du sous programme
                                ManipFournis("I");
                                // On failure the exception text is shown and the button stays
                                // enabled.
                                if (!_manipOk) { MessageBox.Show(msgManip, "Compta Mat : Ajout", MessageBoxButton.OK, MessageBoxImage.Error); return; }

                                // deplacement du compteur
                                myNav.MoveCurrentToLast();
                                // ChargerFournis has reloaded and gone to the first row; the last
                                // index holds the highest code, which is the new supplier when its
                                // code sorts last, and the grid selection is set to match myNav.
                                this.dgIndex = dgListe.Items.Count - 1;
                                dgListe.SelectedIndex = dgIndex;

                                // affichage d'un message en cas d'ajout effectué
                                MessageBox.Show(msgManip, "Compta Mat : Ajout", MessageBoxButton.OK, MessageBoxImage.Information);

                                btEnregistrer.IsEnabled = false;
                            }else
                            {
                                // affichage d'un message pour verification designation et code
                                MessageBox.Show("Le code et la référence sont obligatoires", 
                                    "Compta Mat : Ajout", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }
                    }
                }
            }
            catch (Exception nerr)
            {
                MessageBox.Show(nerr.Message, "Compta Mat : Enregistrement données", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btPrecedent_Click(object sender, RoutedEventArgs e)
        {
            // Stepping before the first row leaves no current item, so the bound code or name box
            // turns empty, which sends the view back to the first row; a real row with an empty
            // code or name triggers the same jump.
            myNav.MoveCurrentToPrevious();
            if (tbCodeFournis.Text == "" || tbNomFournis.Text == "")
            {
                myNav.MoveCurrentToFirst();
            }
        }

        private void btSuivant_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of btPrecedent: stepping past the end empties the bound boxes and returns the
            // view to the last row.
            myNav.MoveCurrentToNext();
            if (tbCodeFournis.Text == "" || tbNomFournis.Text == "")
            {
                myNav.MoveCurrentToLast();
            }
        }

        private void dgListe_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectedIndex is -1 when nothing is selected, and MoveCurrentToPosition(-1) puts
                // the view before the first item; any failure is ignored.
                this.dgIndex = dgListe.SelectedIndex;
                myNav.MoveCurrentToPosition(this.dgIndex);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Every keystroke in the code box and every navigation that changes it filters the history
        /// again.
        /// </summary>
        private void tbCodeFournis_TextChanged(object sender, TextChangedEventArgs e)
        {
            // chargement de l'histo
            LoadInfoSuvi(this.tbCodeFournis.Text);
        }

        private void btListing_Click(object sender, RoutedEventArgs e)
        {
            // render view for listing fournisseur
            ListFournis _ObjListFournis = new ListFournis();
            // Opens a new modeless listing window per click.
            _ObjListFournis.Show();
        }

        private void btMoins_Click(object sender, RoutedEventArgs e)
        {
            // A joiner is offered only once a clause exists; the green button marks the joiner the
            // next filter will use with the current clause, and with btMoins it is "and".
            if (!string.IsNullOrEmpty(_where))
            {
                _andor = " and ";
                btMoins.Background = Brushes.Green;
                btPlus.Background = Brushes.LightGray;
            }
        }

        private void btPlus_Click(object sender, RoutedEventArgs e)
        {
            // Same as btMoins, with "or".
            if (!string.IsNullOrEmpty(_where))
            {
                _andor = " or ";
                btPlus.Background = Brushes.Green;
                btMoins.Background = Brushes.LightGray;
            }
        }

        private void cbVariableFiltre_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // initialisation des items
                if (cbVariableFiltre.Items.Count <= 0)
                {
                    // Labels must match the text tested in ChargerFourn exactly, accents and case
                    // included; "Tous" is handled by btFiltrer_Click as an unfiltered reload.
                    cbVariableFiltre.Items.Add("Tous"); 
                    cbVariableFiltre.Items.Add("Fournisseur");
                    cbVariableFiltre.Items.Add("Type");
                    cbVariableFiltre.Items.Add("Genre");
                    cbVariableFiltre.Items.Add("Statut");
                    cbVariableFiltre.Items.Add("Raison sociale");
                    cbVariableFiltre.Items.Add("Adresse");
                    cbVariableFiltre.Items.Add("Téléphone");
                    cbVariableFiltre.Items.Add("BP");
                    cbVariableFiltre.Items.Add("Ville");
                    cbVariableFiltre.Items.Add("Pays");
                    cbVariableFiltre.Items.Add("Email");
                    cbVariableFiltre.Items.Add("Réseaux");
                    cbVariableFiltre.Items.Add("Site web");
                    cbVariableFiltre.Items.Add("Responsable");
                    cbVariableFiltre.Items.Add("Contact responsable");
                    cbVariableFiltre.Items.Add("Chargé vente");
                    cbVariableFiltre.Items.Add("Contact chargé vente");
                    cbVariableFiltre.Items.Add("Transitaire");
                    cbVariableFiltre.Items.Add("Contact transitaire");
                    cbVariableFiltre.Items.Add("Médiateur");
                    cbVariableFiltre.Items.Add("Délai livraison");
                    cbVariableFiltre.Items.Add("Banque");
                    cbVariableFiltre.Items.Add("Date création");
                    cbVariableFiltre.Items.Add("Creé Par");
                    cbVariableFiltre.Items.Add("Modifié Par");
                }
            }
            catch (Exception) { }
        }

        private void btFiltrer_Click(object sender, RoutedEventArgs e)
        {
            // Any text other than "Tous", including an empty combo, runs a filtered query, and an
            // empty combo then filters on CodeFournis.
            if (cbVariableFiltre.Text != "Tous")
            {
                ChargerFourn(true);
            }else
            {
                // _isTous makes ChargerFourn(false) drop the stored clause, so the full list comes
                // back and the value box is emptied.
                _isTous = true;
                ChargerFourn(false);
            }
        }

        /// <summary>
        /// Enter in the value box runs the same path as the filter button.
        /// </summary>
        private void tbValeurFiltre_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // filtrage des données à l'appui de la touche entrée
            if (e.Key == Key.Return)
                btFiltrer_Click(sender, e);
        }

        private void btRecherche_Click(object sender, RoutedEventArgs e)
        {
            // "Matière" is not among the labels mapped in ChargerFourn, so when the combo reads it
            // back the column falls back to CodeFournis, whose clause searches code, name and
            // description with like.
            cbVariableFiltre.Text = "Matière";
            this.tbValeurFiltre.Text = tbRecherche.Text;
            btFiltrer_Click(sender, e);
        }

        private void tbRecherche_GotFocus(object sender, RoutedEventArgs e)
        {
            // The hint text is removed on focus, and tbRecherche_LostFocus puts it back when the
            // box is left empty.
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
            // Enter runs the quick search.
            if (e.Key == Key.Return)
                btRecherche_Click(sender, e);
        }
    }
}
