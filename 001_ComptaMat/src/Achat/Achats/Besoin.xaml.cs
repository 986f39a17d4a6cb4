/*
 * Manages "besoin" (need) requests stored in an OleDb database through a window with a list, a
 * detail area and printable forms. ChargerBesoin fills in-memory DataTables: open headers, all
 * need lines, existing numbers, beneficiaries, materials and suppliers. It binds the header table
 * to dgListe and the collection view myNav. Each line of the selected need is shown as a WrapPanel
 * built in code inside itmDetBesoin, with twelve children at fixed positions that ManipBesoin
 * later reads back by index. The shared codeModif field selects the mode ("" browsing, "I" insert,
 * "U" update), and ManipBesoin runs every write for a save inside one transaction before
 * reloading.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Data;
using System.Data.OleDb;
using Microsoft.Win32;
using Restauration;

namespace ComptaMat
{
    /// <summary>
    /// Logique d'interaction pour Besoin.xaml
    /// </summary>
    public partial class Besoin : Window
    {
        //Déclaration de variable de conenction avec la base données
        OleDbConnection Conn = new OleDbConnection();
        /// <summary>
        /// MyAdapter fills the need tables (headers, lines, numbers); MyAdapter2 fills the
        /// reference tables kept in dsMatBen, so each adapter only ever targets its own DataSet.
        /// </summary>
        OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
        OleDbDataAdapter MyAdapter2 = new OleDbDataAdapter();
        /// <summary>
        /// Transaction opened by ManipBesoin for one save; its Connection is checked in the catch
        /// block before a rollback is attempted.
        /// </summary>
        OleDbTransaction _transact;
        OleDbCommand cd_manip;
        /// <summary>
        /// Holds the line table and the number table; ChargerBesoin clears it before refilling so
        /// Fill does not append a second copy of the rows.
        /// </summary>
        DataSet dsBesoin = new DataSet();
        /// <summary>
        /// Holds only the header table, so ChargerBes can refilter headers by clearing this set
        /// without discarding the lines kept in dsBesoin.
        /// </summary>
        DataSet dsBesoinBis = new DataSet();
        /// <summary>
        /// Reference data (beneficiaries, materials, suppliers), loaded only when codeModif is
        /// empty at the time ChargerBesoin runs.
        /// </summary>
        DataSet dsMatBen = new DataSet();
        DataTable mesBesoin = new DataTable();
        /// <summary>
        /// Every need number from tb_Besoin whatever its status; btAjout_Click passes it to
        /// NewNumAuto to derive the next number.
        /// </summary>
        DataTable mesNumBes = new DataTable();
        /// <summary>
        /// Lines of all needs; LoadLigneBesoin and the update branch of ManipBesoin filter it in
        /// memory by NumBesoin instead of querying again.
        /// </summary>
        DataTable mesLigneBesoin = new DataTable();
        DataTable mesBenef = new DataTable();
        DataTable mesMatiere = new DataTable();
        DataTable mesLotMatiere = new DataTable();
        DataTable mesFournis = new DataTable();
        /// <summary>
        /// Scratch references reassigned by each handler to the row it is working on. A row panel
        /// holds, by child index: 0 order number, 1 designation combo, 2 reference, 3 unit price, 4
        /// requested quantity, 5 motif, 6 line final beneficiary, 7 granted quantity, 8
        /// observation, 9 amount, 10 NumControle, 11 CodeMat.
        /// </summary>
        WrapPanel wpItem;
        TextBox tbNumOrdre;
        ComboBox cbDesignation;
        TextBox tbReference;
        TextBox tbPrixUnitaire;
        TextBox tbQuantite;
        TextBox tbMotif;
        TextBox tbBenefFinalLigne;
        TextBox tbQTAccord;
        TextBox tbObservMat;
        TextBox tbMotant;
        TextBox tbNumControle;
        TextBox tbCodeMat;
        /// <summary>
        /// Parsed requested quantity, used by tbPrixQuantRemizMat_LostFocus to cap the granted
        /// quantity in _QTAccord.
        /// </summary>
        double _Quantite = 0;
        /// <summary>
        /// One-based position of a row in itmDetBesoin, recomputed by each handler that navigates
        /// or colours rows.
        /// </summary>
        int _numOrdre = 0;
        /// <summary>
        /// Set by tbMontant_GotFocus when the row after the current one is the last row and has
        /// been collapsed to height zero.
        /// </summary>
        bool _isSupEnd = false;
        double _QTAccord = 0;
        //Code chargement d'images ou de fichiers
        string _dossierFichier = ConnexionDATA._dirPath + "\\dossierFichier\\SignFiles";
        string StrConn = ConnexionDATA._stringCon;
        /// <summary>
        /// Grid position saved by btModif_Click and restored after a successful update.
        /// </summary>
        int dgIndexBis;
        /// <summary>
        /// Selected grid index, kept in step with the grid by dgListe_SelectionChanged; -1 until a
        /// row is selected.
        /// </summary>
        int dgIndex = -1;
        /// <summary>
        /// Default view over the grid's source; moving its current item is how the buttons and save
        /// code choose which header the bound panels show.
        /// </summary>
        System.ComponentModel.ICollectionView myNav;
        /// <summary>
        /// codeModif is "I" while adding, "U" while editing and "" while browsing; several handlers
        /// only act when it is non-empty. msgManip carries the outcome text of the last ManipBesoin
        /// call.
        /// </summary>
        string codeModif = "", msgManip = "";
        /// <summary>
        /// Set to true only after the transaction commits, so callers can tell a failed save from a
        /// successful one.
        /// </summary>
        bool _manipOk = false;
        //Variable du moteur
        string _drNum = "";
        //variable pour les generation de documents
        int _decimal = 2;
        //variable pour l'appel des fonctions
        lesFonctions _getFonct = new lesFonctions();
        /// <summary>
        /// Builds the FlowDocuments printed by the two print handlers.
        /// </summary>
        Import_Export _export = new Import_Export();
        //Code filtre
        string _where = "", _wher1 = "", _andor = "";
        /// <summary>
        /// When true, an unfiltered reload in ChargerBes drops the current clause and lists every
        /// header.
        /// </summary>
        bool _isTous = true;
        bool filtre;
        //Debut variables contenant les champs pour ajout dans la base
        string _Designation = "";
        string _Reference = "";
        string _PrixUnitaire = "";
        string _QTDemad = "";
        string _Motif = "";
        string _BenefFinalLigne = "";
        string _QTAccordee = "";
        string _ObservMat = "";
        string _Motant = "";
        string _NumControle = "";
        string _CodeMat = "";
        //fin variables pour base de données

        public Besoin()
        {
            // Data must be loaded before LieParam runs, since the list and navigator it uses are
            // created by ChargerBesoin.
            InitializeComponent();
            ChargerBesoin();
            LieParam();
        }
        private void ChargerBesoin()
        {
            try
            {                
                // At start only headers whose status begins with "Encours" are listed, while the
                // query below loads lines for every need so any header can show its detail later.
                String sql = "select * from tb_Besoin where StatutBesoin like 'Encours%' order by NumBesoin";
                String sql2 = "select * from tb_LigneBesoin order by NumControle";
                String sqlU = "select * from tb_Beneficiaire order by NomBenef";
                String sqlB = "select * from tb_Matiere order by DescripMat";
                String sqlC = "select * from tb_Fournisseur order by NomFournis";
                // The single connection is opened and closed around each batch of fills rather
                // than kept open.
                Conn.ConnectionString = StrConn;                
                Conn.Open();
                // Both sets are emptied first; without this each reload would add the same rows
                // again to the existing tables.
                dsBesoin.Clear();
                dsBesoinBis.Clear();
                MyAdapter.SelectCommand = new OleDbCommand(sql, Conn);
                MyAdapter.Fill(dsBesoinBis, "tb_Besoin");
                mesBesoin = dsBesoinBis.Tables["tb_Besoin"];
                MyAdapter.SelectCommand = new OleDbCommand(sql2, Conn);
                MyAdapter.Fill(dsBesoin, "tb_LigneBesoin");
                mesLigneBesoin = dsBesoin.Tables["tb_LigneBesoin"];
                // Numbers come from every header, not just open ones, so a generated number does
                // not collide with a closed need.
                MyAdapter.SelectCommand = new OleDbCommand("select NumBesoin, NumControle from tb_Besoin", Conn);
                MyAdapter.Fill(dsBesoin, "tb_NumBes");
                mesNumBes = dsBesoin.Tables["tb_NumBes"];
                // After a save ManipBesoin calls this method while codeModif is still "I" or "U",
                // so the reference tables are not reloaded then; they refresh only on a browsing
                // reload.
                if (string.IsNullOrEmpty(codeModif))
                {
                    dsMatBen.Clear();
                    MyAdapter2.SelectCommand = new OleDbCommand(sqlU, Conn);
                    MyAdapter2.Fill(dsMatBen, "tb_Benef");
                    mesBenef = dsMatBen.Tables["tb_Benef"];
                    MyAdapter2.SelectCommand = new OleDbCommand(sqlB, Conn);
                    MyAdapter2.Fill(dsMatBen, "tb_Matiere");
                    mesMatiere = dsMatBen.Tables["tb_Matiere"];
                    MyAdapter2.SelectCommand = new OleDbCommand(sqlC, Conn);
                    MyAdapter2.Fill(dsMatBen, "tb_Fournis");
                    mesFournis = dsMatBen.Tables["tb_Fournis"];
                }
                // The connection is closed before the bindings are set, since everything below
                // reads only from memory.
                Conn.Close();
                // Returns the window to browsing mode; any code that reads codeModif after this
                // call sees an empty string.
                codeModif = "";
                // Beneficiary combos are emptied; cbNomBenef_GotFocus and the search box refill
                // them only in insert or update mode.
                cbNomBenef.ItemsSource = null;
                cbCodeBenef.ItemsSource = cbNomBenef.ItemsSource;
                dgListe.ItemsSource = mesBesoin.AsDataView();
                // The detail panel and the supplier request panel share the grid's view as
                // DataContext, so both follow the same current record.
                spCorps.DataContext = dgListe.ItemsSource;
                spDemandPF.DataContext = dgListe.ItemsSource;
                myNav = CollectionViewSource.GetDefaultView(dgListe.ItemsSource);
                // The filter boxes show the implicit "Encours" filter used by the first query
                // above.
                cbVariableFiltre.Text = "Statut";
                tbValeurFiltre.Text = "Encours...";
                lbNbrEnrg.Content = "Enregistrement : " + dgListe.Items.Count;
                // Starts on the last header, which is the highest NumBesoin because of the query's
                // ordering.
                myNav.MoveCurrentToLast();
            }
            catch (Exception er)//En cas d'erreur
            {
                // Closes the connection whatever step failed so the next Open does not meet an
                // already open connection.
                Conn.Close();
                MessageBox.Show(er.Message, "Compta Mat : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }//Fin chargerBesoin
        private void LieParam()
        {
            try
            {
                // int.Parse throws on a non-integer precision setting; the empty outer catch then
                // swallows it and every rights setting below is skipped.
                lbDateJour.Content = DateTime.Today;
                _decimal = int.Parse(varsGlobe._PrecisionDeci);
                tbNbrFact.Text = varsGlobe._NbrFact;
                //Droits de révision et d'approbation
                tbObsChefBeneficiare.IsReadOnly = !lesPrivlege._isRevizDoc;
                btCachet1.IsEnabled = lesPrivlege._isRevizDoc;
                tbObsGestionnaire.IsReadOnly = !lesPrivlege._isApprouv2Doc;
                btCachet2.IsEnabled = lesPrivlege._isApprouv2Doc;
                tbObsOrdonnateur.IsReadOnly = !lesPrivlege._isApprouv3Doc;
                btCachet3.IsEnabled = lesPrivlege._isApprouv3Doc;
                btCommande.IsEnabled = lesPrivlege._isAccesBCMD;
                btDemandePF.IsEnabled = lesPrivlege._isApprouv3Doc || lesPrivlege._isApprouv1Doc;
                //Droits d'accès
                btAjout.IsEnabled = lesPrivlege._isAccesAjout;
                btModif.IsEnabled = lesPrivlege._isAccesModif;
                btSuppr.IsEnabled = btAjout.IsEnabled;
                btAnnuler.IsEnabled = btAjout.IsEnabled;
                // These assignments come after the ones above, so they decide the final enabled
                // state of btCommande and btDemandePF.
                btCommande.IsEnabled = lesPrivlege._isAccesBCMD;
                btDemandePF.IsEnabled = lesPrivlege._isAccesFournisseur;
                // An empty cotation label falls back to "COTATION" and is written back to the
                // global, so the request title always has a word to show.
                varsGlobe._Cotation = string.IsNullOrEmpty(varsGlobe._Cotation) ? "COTATION" : varsGlobe._Cotation;
                lbTitDemandPF.Content = "DEMANDE DE " + varsGlobe._Cotation.ToUpper();
                try
                {
                    // An empty logo path uses the bundled image; if the configured file cannot be
                    // loaded, the catch shows the bundled image and asks the user to set the new
                    // location.
                    varsGlobe._LogoStruc = string.IsNullOrEmpty(varsGlobe._LogoStruc) ? "Resources\\logoToReplaceM.png" : varsGlobe._LogoStruc;
                    imgLogoS.Source = new BitmapImage(new Uri(varsGlobe._LogoStruc, UriKind.RelativeOrAbsolute));
                }
                catch (Exception)
                {
                    imgLogoS.Source = new BitmapImage(new Uri("Resources\\logoToReplaceM.png", UriKind.RelativeOrAbsolute));
                    MessageBox.Show("Votre logo a été deplacé, indiquez le nouvel emplacement dans les paramètres.", "Compta Mat : Besoin", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception) { }
        }
        //Contrôle qu'une valeur numérique peut être placée telle quelle dans une requête
        private string NombreSql(string valeur)
        {
            // Returns the text unchanged when it parses as an invariant-culture float, so "12.5"
            // or "-3" pass but "12,5", "abc" or an empty string throw. Callers strip spaces and
            // turn commas into dots first: "1 250,5" becomes "1250.5". NumberStyles.Float also
            // accepts an exponent such as "1e3", which is returned as typed.
            double nombre;
            if (!double.TryParse(valeur, NumberStyles.Float, CultureInfo.InvariantCulture, out nombre))
            {
                // Inside ManipBesoin this exception reaches the catch block, which rolls back
                // every statement already run for the save.
                throw new FormatException("Valeur numérique invalide : " + valeur);
            }
            return valeur;
        }
        /// <summary>
        /// fonction qui ajoute ou modifie les données dans la table Besoin ainsi que dans
        /// la table des lignes besoin
        /// </summary>
        /// <param name="laManip">I = insertion; U = modification; D = suppression</param>
        public void ManipBesoin(string laManip)
        {
            // Cleared first so a failure anywhere below leaves the flag false for
            // btEnregistrer_Click to test.
            _manipOk = false;
            try
            {
                Conn.ConnectionString = StrConn;
                Conn.Open();
                // Line and header statements all run inside this transaction, so a failure on any
                // line undoes the whole save.
                _transact = Conn.BeginTransaction();
                // The need number is quoted with apostrophes doubled, so a typed O'1 becomes
                // 'O''1' in the SQL text.
                string sql = "", _NumBesoin = "'" + tbNumBesoin.Text.Replace("'", "''") + "'";
                // For deletion the lines go first; the header delete is built here and run by the
                // shared command after the branches.
                if (laManip == "D")//Suppression d'enregistcrement
                {
                    sql = "delete from tb_LigneBesoin where NumBesoin =" + _NumBesoin;
                    cd_manip = new OleDbCommand(sql, Conn, _transact);
                    cd_manip.ExecuteNonQuery();
                    sql = "delete from tb_Besoin where NumBesoin =" + _NumBesoin;
                    msgManip = "Suppression des données effectuée avec succès!!!";
                }
                else
                {//Insertion ou modification d'enregistrement
                    //Debut préparation des données à enregistrer
                    //Champs de la table tb_Besoin
                    string _DateBesoin = dpDateBesoin.Text;
                    // An empty date picker gives SQL null, otherwise the displayed text is quoted
                    // as entered.
                    _DateBesoin = string.IsNullOrEmpty(_DateBesoin) ? "null" : "'" + _DateBesoin.Replace("'", "''") + "'";
                    // An empty emitter defaults to the logged-in user and is written back to the
                    // combo, so the form shows what was stored.
                    cbEmisPAR.Text = string.IsNullOrEmpty(cbEmisPAR.Text) ? lesPrivlege._nomUser : cbEmisPAR.Text;
                    string _EmisPAR = "'" + cbEmisPAR.Text.Replace("'", "''") + "'";
                    cbStatutBesoin.Text = string.IsNullOrEmpty(cbStatutBesoin.Text) ? "Encours..." : cbStatutBesoin.Text;
                    string _StatutBesoin = "'" + cbStatutBesoin.Text.Replace("'", "''") + "'";
                    string _ResulatBesoin = "'" + tbResulatBesoin.Text.Replace("'", "''") + "'";
                    string _NomBenef = "'" + cbNomBenef.Text.Replace("'", "''") + "'";
                    string _CodeBenef = "'" + cbCodeBenef.Text.Replace("'", "''") + "'";
                    string _BenefFinal = "'" + tbBenefFinal.Text.Replace("'", "''") + "'";
                    string _ObsChefBeneficiare = "'" + tbObsChefBeneficiare.Text.Replace("'", "''") + "'";
                    string _ObsGestionnaire = "'" + tbObsGestionnaire.Text.Replace("'", "''") + "'";
                    string _ObsOrdonnateur = "'" + tbObsOrdonnateur.Text.Replace("'", "''") + "'";
                    string _Cachet1 = "'" + tbCachet1.Text.Replace("'", "''") + "'";
                    string _Cachet2 = "'" + tbCachet2.Text.Replace("'", "''") + "'";
                    string _Cachet3 = "'" + tbCachet3.Text.Replace("'", "''") + "'";
                    string _Priorite = "''";
                    // SelectedDate.Value throws when no date is selected, so an empty picker
                    // aborts the save through the catch even though _DateBesoin allows null.
                    string _Exercice = "'" + dpDateBesoin.SelectedDate.Value.Year.ToString() + "'";
                    // Months 7 to 12 give S2, earlier months S1; the year is then prefixed, so
                    // month 8 yields "<year>-S2".
                    string _Semestre = dpDateBesoin.SelectedDate.Value.Month > 6 ? "S2" : "S1";
                    _Semestre = "'" + dpDateBesoin.SelectedDate.Value.Year.ToString() + "-" + _Semestre + "'";
                    // Quarter comes from the month thresholds 9, 6 and 3: month 8 is above 6 but
                    // not 9, so T3; month 3 is not above 3, so T1.
                    string _Trimestre = dpDateBesoin.SelectedDate.Value.Month > 9 ? "T4" : dpDateBesoin.SelectedDate.Value.Month > 6 ? "T3" : dpDateBesoin.SelectedDate.Value.Month > 3 ? "T2" : "T1";
                    _Trimestre = "'" + dpDateBesoin.SelectedDate.Value.Year.ToString() + "-" + _Trimestre + "'";
                    // Months are zero-padded to two digits: month 8 gives "<year>-08", month 11
                    // gives "<year>-11".
                    string _Periode = dpDateBesoin.SelectedDate.Value.Month > 9 ? dpDateBesoin.SelectedDate.Value.Month.ToString() : "0" + dpDateBesoin.SelectedDate.Value.Month;
                    _Periode = "'" + dpDateBesoin.SelectedDate.Value.Year.ToString() + "-" + _Periode + "'";
                    //champs supplémentaires dans le cas des expressions de besoins produit
                    string _SpMarche = "'" + tbMarche.Text.Replace("'", "''") + "'";
                    string _SpBudget = "'" + tbBudget.Text.Replace("'", "''") + "'";
                    string _SpFinancement = "'" + tbFinancement.Text.Replace("'", "''") + "'";
                    string _SpInstruction = "'" + tbInstruction.Text.Replace("'", "''") + "'";
                    string _SpDteLimite = dpDateLimite.Text;
                    _SpDteLimite = string.IsNullOrEmpty(_SpDteLimite) ? "null" : "'" + _SpDteLimite.Replace("'", "''") + "'";
                    //Champs de la table ligne besoin
                    string _codeDateMod = lesPrivlege._nomUser + ", le " + DateTime.Now;
                    string _BesAjouterPar = "'" + _codeDateMod.Replace("'", "''") + "'";
                    string _BesModifierPar = "'" + _codeDateMod.Replace("'", "''") + "'";
                    //Fin préparation des données à enregistrer

                    if (laManip == "I")
                    {
                        // Insert mode: each row with a designation and a non-zero height becomes
                        // one inserted line; rows collapsed with F5 are skipped.
                        foreach (object Child in itmDetBesoin.Children)
                        {
                            wpItem = Child as WrapPanel;
                            // Children are read by position, so this must match the order in which
                            // AjoutLigneOperation adds them.
                            cbDesignation = wpItem.Children[1] as ComboBox;
                            if (!string.IsNullOrEmpty(cbDesignation.Text) && wpItem.Height != 0)
                            {
                                tbReference = wpItem.Children[2] as TextBox;
                                tbPrixUnitaire = wpItem.Children[3] as TextBox;
                                tbQuantite = wpItem.Children[4] as TextBox;
                                tbMotif = wpItem.Children[5] as TextBox;
                                tbBenefFinalLigne = wpItem.Children[6] as TextBox;
                                tbQTAccord = wpItem.Children[7] as TextBox;
                                tbObservMat = wpItem.Children[8] as TextBox;
                                tbMotant = wpItem.Children[9] as TextBox;
                                tbNumControle = wpItem.Children[10] as TextBox;
                                tbCodeMat = wpItem.Children[11] as TextBox;
                                _NumControle = tbNumControle.Text;
                                _CodeMat = "'" + tbCodeMat.Text.Replace("'", "''") + "'";
                                string _RefMat = "'" + tbReference.Text.Replace("'", "''") + "'";
                                // Class, category and subcategory are looked up in the material
                                // table by CodeMat. ElementAt(0) throws when no material matches,
                                // for example when a typed designation never filled CodeMat, and
                                // that aborts the save.
                                var query1 = mesMatiere.AsEnumerable().Where(_inf => _inf.Field<string>("CodeMat") == tbCodeMat.Text);
                                string _ClasseMat = "'" + query1.ElementAt(0)["ClasseMat"].ToString().Replace("'", "''") + "'";
                                string _CatgMat = "'" + query1.ElementAt(0)["CatgMat"].ToString().Replace("'", "''") + "'";
                                string _SousCatgMat = "'" + query1.ElementAt(0)["SousCatgMat"].ToString().Replace("'", "''") + "'";
                                string _DescripMat = "'" + cbDesignation.Text.Replace("'", "''") + "'";
                                string _QTMinCmdMat = "0";
                                // Quantity text is normalised and checked before going into the
                                // SQL: "1 200,5" becomes 1200.5; an empty box throws.
                                string _QTACmdMat = NombreSql(tbQuantite.Text.Replace(" ", "").Replace(",", "."));
                                // Minimum is stored as 0 and maximum equals the requested
                                // quantity.
                                string _QTMaxCmdMat = _QTACmdMat;
                                string _MotifBesoin = "'" + tbMotif.Text.Replace("'", "''") + "'";
                                // A line's own final beneficiary wins; otherwise the header value
                                // is used for that line.
                                _BenefFinal = !string.IsNullOrEmpty(tbBenefFinalLigne.Text) ? tbBenefFinalLigne.Text : tbBenefFinal.Text;
                                _BenefFinal = "'" + _BenefFinal.Replace("'", "''") + "'";
                                _QTAccordee = NombreSql(tbQTAccord.Text.Replace(" ", "").Replace(",", "."));
                                string _DecisionLigne = "''";
                                string _ObservationLigne = "'" + tbObservMat.Text.Replace("'", "''") + "'";
                                //Insertion des données d'une ligne du besoin
                                sql = "insert into tb_LigneBesoin (NumBesoin, CodeBenef, CodeMat, RefMat, ClasseMat, CatgMat, SousCatgMat, DescripMat, QTMinCmdMat, QTACmdMat, QTMaxCmdMat, MotifBesoin, BenefFinal, QTAccordee, DecisionLigne, ObservationLigne) values (" 
                                    + _NumBesoin + ", " 
                                    + _CodeBenef + ", " 
                                    + _CodeMat + ", " 
                                    + _RefMat + ", " + _ClasseMat + ", " + _CatgMat + ", " + _SousCatgMat + ", " + _DescripMat + ", " 
                                    + _QTMinCmdMat + ", " + _QTACmdMat + ", " + _QTMaxCmdMat + ", " + _MotifBesoin + ", " + _BenefFinal + ", " 
                                    + _QTAccordee + ", " + _DecisionLigne + ", " + _ObservationLigne + ") ";
                                // Each line insert runs at once inside the transaction, and the
                                // header insert follows only after the loop.
                                cd_manip = new OleDbCommand(sql, Conn, _transact);
                                cd_manip.ExecuteNonQuery();
                            }
                        }
                        // The loop reused _BenefFinal for each line, so the header value is
                        // rebuilt before the header statement.
                        _BenefFinal = "'" + tbBenefFinal.Text.Replace("'", "''") + "'";
                        sql = "insert into tb_Besoin (NumBesoin, DateBesoin, EmisPAR, StatutBesoin, ResulatBesoin, NomBenef, CodeBenef, BenefFinal, " + 
                            "ObsChefBeneficiare, ObsGestionnaire, ObsOrdonnateur, Cachet1, Cachet2, Cachet3, Priorite, Exercice, Semestre, Trimestre, Periode, BesAjouterPar ) values (" 
                            + _NumBesoin + ", " + _DateBesoin + ", " + _EmisPAR + ", " + _StatutBesoin + ", " + _ResulatBesoin + ", " + _NomBenef + ", " + _CodeBenef + ", " + _BenefFinal + ", " 
                            + _ObsChefBeneficiare + ", " + _ObsGestionnaire + ", " + _ObsOrdonnateur + ", " + _Cachet1 + ", " + _Cachet2 + ", " + _Cachet3 + ", " + _Priorite + ", " 
                            + _Exercice + ", " + _Semestre + ", " + _Trimestre + ", " + _Periode + ", " + _BesAjouterPar + ") ";
                        msgManip = "Ajout des données effectué avec succès!!!";
                    }
                    else
                    {
                        // Existing lines of this need are taken from the in-memory table loaded at
                        // the last ChargerBesoin, and matched to rows by NumControle.
                        var query = mesLigneBesoin.AsEnumerable().Where(_li => _li.Field<string>("NumBesoin") == tbNumBesoin.Text);
                        bool _linenotExiste = false;
                        foreach (object Child in itmDetBesoin.Children)
                        {
                            wpItem = Child as WrapPanel;
                            cbDesignation = wpItem.Children[1] as ComboBox;
                            // Unlike insert mode, collapsed rows still go through here so a saved
                            // line hidden with F5 can be deleted.
                            if (!string.IsNullOrEmpty(cbDesignation.Text))
                            {
                                tbReference = wpItem.Children[2] as TextBox;
                                tbPrixUnitaire = wpItem.Children[3] as TextBox;
                                tbQuantite = wpItem.Children[4] as TextBox;
                                tbMotif = wpItem.Children[5] as TextBox;
                                tbBenefFinalLigne = wpItem.Children[6] as TextBox;
                                tbQTAccord = wpItem.Children[7] as TextBox;
                                tbObservMat = wpItem.Children[8] as TextBox;
                                tbMotant = wpItem.Children[9] as TextBox;
                                tbNumControle = wpItem.Children[10] as TextBox;
                                tbCodeMat = wpItem.Children[11] as TextBox;
                                _NumControle = tbNumControle.Text;
                                _CodeMat = "'" + tbCodeMat.Text.Replace("'", "''") + "'";
                                string _RefMat = "'" + tbReference.Text.Replace("'", "''") + "'";
                                var query1 = mesMatiere.AsEnumerable().Where(_inf => _inf.Field<string>("CodeMat") == tbCodeMat.Text);
                                string _ClasseMat = "'" + query1.ElementAt(0)["ClasseMat"].ToString().Replace("'", "''") + "'";
                                string _CatgMat = "'" + query1.ElementAt(0)["CatgMat"].ToString().Replace("'", "''") + "'";
                                string _SousCatgMat = "'" + query1.ElementAt(0)["SousCatgMat"].ToString().Replace("'", "''") + "'";
                                string _DescripMat = "'" + cbDesignation.Text.Replace("'", "''") + "'";
                                string _QTMinCmdMat = "0";
                                string _QTACmdMat = NombreSql(tbQuantite.Text.Replace(" ", "").Replace(",", "."));
                                string _QTMaxCmdMat = _QTACmdMat;
                                string _MotifBesoin = "'" + tbMotif.Text.Replace("'", "''") + "'";
                                _BenefFinal = !string.IsNullOrEmpty(tbBenefFinalLigne.Text) ? tbBenefFinalLigne.Text : tbBenefFinal.Text;
                                _BenefFinal = "'" + _BenefFinal.Replace("'", "''") + "'";
                                _QTAccordee = NombreSql(tbQTAccord.Text.Replace(" ", "").Replace(",", "."));
                                string _DecisionLigne = "''";
                                string _ObservationLigne = "'" + tbObservMat.Text.Replace("'", "''") + "'";
                                // Insertion ou Modification selon le cas de ligne besoin
                                _linenotExiste = false;
                                foreach (DataRow dRow in query.AsEnumerable().ToList())
                                {
									if (dRow["NumControle"].ToString() == tbNumControle.Text) {
										_linenotExiste = true;
										break;
									}
								}
                                // A new row that was collapsed before ever being saved produces no
                                // statement.
                                if (!_linenotExiste && wpItem.Height == 0) continue;
                                if (_linenotExiste)
                                {
                                    // The check compares text: exactly "0", which F5 sets, deletes
                                    // the saved line; any other value, even "0.00", updates it.
                                    if (_QTACmdMat != "0")
                                    {
                                        //Update
                                        sql = "update tb_LigneBesoin set " + 
                                            " CodeBenef =" + _CodeBenef + 
                                            ", CodeMat =" + _CodeMat + 
                                            ", RefMat =" + _RefMat + 
                                            ", ClasseMat =" + _ClasseMat + 
                                            ", CatgMat =" + _CatgMat + 
                                            ", SousCatgMat =" + _SousCatgMat + 
                                            ", DescripMat =" + _DescripMat + 
                                            ", QTMinCmdMat =" + _QTMinCmdMat +
                                            ", QTACmdMat =" + _QTACmdMat + 
                                            ", QTMaxCmdMat =" + _QTMaxCmdMat +
                                            ", MotifBesoin =" + _MotifBesoin + 
                                            ", BenefFinal =" + _BenefFinal + 
                                            ", QTAccordee =" + _QTAccordee + 
                                            ", DecisionLigne =" + _DecisionLigne +
                                            ", ObservationLigne =" + _ObservationLigne + 
                                            " where NumControle =" + NombreSql(_NumControle);
                                    }
                                    else
                                    {
                                        //quand la quantité est nulle ou vide alors la ligne est supprimée
                                        //Utile lors des modifications
                                        sql = "delete from tb_LigneBesoin where NumControle =" + NombreSql(_NumControle);
                                    }
                                }
                                else
                                {
                                    //New line
                                    sql = "insert into tb_LigneBesoin (NumBesoin, CodeBenef, CodeMat, RefMat, ClasseMat, CatgMat, SousCatgMat, DescripMat, " + 
                                        "QTMinCmdMat, QTACmdMat, QTMaxCmdMat, MotifBesoin, BenefFinal, QTAccordee, DecisionLigne, ObservationLigne) values (" 
                                        + _NumBesoin + ", " 
                                        + _CodeBenef + ", " 
                                        + _CodeMat + ", " + _RefMat + ", " + _ClasseMat + ", " 
                                        + _CatgMat + ", " + _SousCatgMat + ", " + _DescripMat + ", " + _QTMinCmdMat + ", " 
                                        + _QTACmdMat + ", " + _QTMaxCmdMat + ", " + _MotifBesoin + ", " + _BenefFinal + ", " 
                                        + _QTAccordee + ", " + _DecisionLigne + ", " + _ObservationLigne + ") ";
                                }
                                // Each line statement runs before the next row is read, all within
                                // the same transaction.
                                cd_manip = new OleDbCommand(sql, Conn, _transact);
                                cd_manip.ExecuteNonQuery();
                            }
                        }
                        // The header update restores the header final beneficiary and also writes
                        // the request fields and the modifier stamp.
                        _BenefFinal = "'" + tbBenefFinal.Text.Replace("'", "''") + "'";
                        sql = "update tb_Besoin set " + 
                            " DateBesoin =" + _DateBesoin + 
                            ", EmisPAR =" + _EmisPAR + 
                            ", StatutBesoin =" + _StatutBesoin + 
                            ", ResulatBesoin =" + _ResulatBesoin + 
                            ", NomBenef =" + _NomBenef + 
                            ", CodeBenef =" + _CodeBenef + 
                            ", BenefFinal =" + _BenefFinal + 
                            ", ObsChefBeneficiare =" + _ObsChefBeneficiare + 
                            ", ObsGestionnaire =" + _ObsGestionnaire + 
                            ", ObsOrdonnateur =" + _ObsOrdonnateur + 
                            ", Cachet1 =" + _Cachet1 + 
                            ", Cachet2 =" + _Cachet2 + 
                            ", Cachet3 =" + _Cachet3 + 
                            ", Priorite =" + _Priorite + 
                            ", Exercice =" + _Exercice + 
                            ", Semestre =" + _Semestre + 
                            ", Trimestre =" + _Trimestre +
                            ", Periode =" + _Periode +
                            ", Marche =" + _SpMarche +
                            ", Budget =" + _SpBudget +
                            ", Financement =" + _SpFinancement +
                            ", Instruction =" + _SpInstruction +
                            ", DateLimite =" + _SpDteLimite +
                            ", BesModifierPar =" + _BesModifierPar + 
                            " where NumBesoin =" + _NumBesoin;
                        msgManip = "Mise à jour des données effectuée avec succès!!!";
                    }
                }
                // Runs the header statement for all three modes: insert, update or delete.
                cd_manip = new OleDbCommand(sql, Conn, _transact);
                cd_manip.ExecuteNonQuery();
                _transact.Commit();//Validation transaction
                _manipOk = true;
                Conn.Close();
                // codeModif is still "I" here because ChargerBesoin has not yet reset it, so the
                // pre-fill lists used by btAjout_Click are cleared only after a successful insert.
                if (varsGlobe._TamponCode.Count() > 0 && codeModif == "I")
                {
                    varsGlobe._TamponCode.Clear();
                    varsGlobe._TamponRefe.Clear();
                    varsGlobe._TamponDesi.Clear();
                    varsGlobe._TamponPrix.Clear();
                    varsGlobe._TamponAppr.Clear();
                }
                // Reloading also sets codeModif back to "" and selects the last header.
                ChargerBesoin();//Actualisation de la liste
            }
            catch (Exception er)//En cas d'erreur
            {
                // After Commit or Rollback a transaction loses its Connection, so this test skips
                // a transaction left over from an earlier call when the failure came before
                // BeginTransaction.
                if (_transact != null && _transact.Connection != null) _transact.Rollback();//Annulation de la transaction
                Conn.Close();
                // The error text replaces the success message; callers see _manipOk false and show
                // msgManip.
                msgManip = er.Message;
            }
        }//Fin de la methode ManipBesoin
        private void LoadLigneBesoin(string _numBesoin)
        {
            try
            {
                // Rows are rebuilt only while the grid is enabled, i.e. while browsing; during an
                // insert the grid is disabled so setting the number does not wipe the rows being
                // typed.
                if (dgListe.IsEnabled)
                {                    
                    var query = mesLigneBesoin.AsEnumerable().Where(_li => _li.Field<string>("NumBesoin") == _numBesoin);
                    int _ordre = 1;
                    // Old rows are removed before the lines of the new need are added, numbered
                    // from 1.
                    itmDetBesoin.Children.Clear();
                    foreach (DataRow dRow in query.AsEnumerable().ToList())
                    {
                        _Designation = dRow["DescripMat"].ToString();
                        _Reference = dRow["RefMat"].ToString();
                        // Unit price and amount are not read from the line table; they are shown
                        // as "0".
                        _PrixUnitaire = "0";
                        _QTDemad = dRow["QTACmdMat"].ToString();
                        _Motif = dRow["MotifBesoin"].ToString();
                        _BenefFinalLigne = dRow["BenefFinal"].ToString();
                        _QTAccordee = dRow["QTAccordee"].ToString();
                        _ObservMat = dRow["ObservationLigne"].ToString();
                        _Motant = "0";
                        _NumControle = dRow["NumControle"].ToString();
                        _CodeMat = dRow["CodeMat"].ToString();
                        // Array order matches the child indexes used by AjoutLigneOperation.
                        string[] lesData = { _ordre.ToString(), _Designation, _Reference, _PrixUnitaire, _QTDemad, _Motif, _BenefFinalLigne, _QTAccordee, _ObservMat, _Motant, _NumControle, _CodeMat };
                        AjoutLigneOperation(_ordre, lesData);
                        _ordre++;
                    }
                }
            }
            catch (Exception er)//En cas d'erreur
            {
                MessageBox.Show(er.Message, "Compta Mat : Ligne Besoin", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //Debut methode pour ajouter une à la suite de la précédente
        private void AjoutLigneOperation(int _numOrdre, string[] lesData)
        {
            try
            {
                // The order number is zero-padded to three digits for the row and control names: 7
                // gives "007", 42 gives "042", 120 stays "120". lesData[0] is not used; the text
                // comes from _numOrdre.
                string nItm = _numOrdre > 99 ? _numOrdre.ToString() : _numOrdre > 9 ? "0" + _numOrdre : "00" + _numOrdre;
                // Visible cells take the widths of the header labels so columns line up;
                // reference, price, amount, NumControle and CodeMat get width 0 and stay hidden
                // but remain in the panel for ManipBesoin to read.
                Double w_FDesignation = lbDesignationMat.Width;
                Double w_FReference = 0;
                Double w_FPrixUnitaire = 0;
                Double w_FQuantite = lbQTCmdMat.Width;
                Double w_Motif = lbMtfBesiontMat.Width;
                Double w_BenefFinalLigne = lbBebefFinalMat.Width;
                Double w_QTAccord = lbQTAccorMat.Width;
                Double w_ObservMat = lbObsBesionMat.Width;
                Double w_Motant = 0;
                Double w_NumControle = 0;
                Double w_CodeMat = 0;
                wpItem = new WrapPanel();
                wpItem.Name = "itm" + nItm;
                // Even rows get the background of lbTotalHT and odd rows stay transparent;
                // wpItem_LostFocus restores the same parity.
                wpItem.Background = _numOrdre % 2 == 0 ? lbTotalHT.Background : Brushes.Transparent;
                // Panel-level handlers highlight the focused row and handle Up, Down, Return and
                // F5.
                wpItem.GotFocus += new RoutedEventHandler(wpItem_GotFocus);
                wpItem.LostFocus += new RoutedEventHandler(wpItem_LostFocus);
                wpItem.PreviewKeyUp += new System.Windows.Input.KeyEventHandler(wpItem_PreviewKeyUp);
                tbNumOrdre = new TextBox();
                tbNumOrdre.Name = "tbNumLigne" + nItm; tbNumOrdre.Width = 30;
                tbNumOrdre.BorderBrush = Brushes.LightGray;
                tbNumOrdre.HorizontalContentAlignment = HorizontalAlignment.Right; tbNumOrdre.VerticalContentAlignment = VerticalAlignment.Center;
                tbNumOrdre.Background = Brushes.Transparent; tbNumOrdre.BorderThickness = new Thickness(0, 0, 1, 1); tbNumOrdre.MaxHeight = 60;
                tbNumOrdre.IsReadOnly = true;
                tbNumOrdre.Text = nItm; wpItem.Children.Add(tbNumOrdre);
                cbDesignation = new ComboBox();
                cbDesignation.Name = "cbDesignationMat" + nItm; cbDesignation.Width = w_FDesignation;
                cbDesignation.BorderBrush = Brushes.LightGray; cbDesignation.VerticalContentAlignment = VerticalAlignment.Center;
                cbDesignation.IsEditable = true; cbDesignation.Background = Brushes.Transparent; cbDesignation.BorderThickness = new Thickness(0, 0, 1, 1);
                cbDesignation.MaxHeight = 60;
                cbDesignation.LostFocus += new RoutedEventHandler(cbMatiere_LostFocus);
                // The combo lists every material by DescripMat and is editable, so a name not in
                // the list can be typed; cbMatiere_LostFocus fills reference and code only for an
                // exact match.
                cbDesignation.Text = lesData[1]; cbDesignation.ItemsSource = mesMatiere.AsDataView(); cbDesignation.DisplayMemberPath = "DescripMat";
                wpItem.Children.Add(cbDesignation);
                tbReference = new TextBox();
                tbReference.Name = "tbReferenceMat" + nItm; tbReference.Width = w_FReference;
                tbReference.BorderBrush = Brushes.LightGray; tbReference.VerticalContentAlignment = VerticalAlignment.Center;
                tbReference.Background = Brushes.Transparent; tbReference.BorderThickness = new Thickness(0, 0, 1, 1); tbReference.MaxHeight = 60;
                // The reference box is read-only, and its focus handler forwards focus to the
                // quantity box.
                tbReference.GotFocus += new RoutedEventHandler(tbReference_GotFocus);
                tbReference.IsReadOnly = true;
                tbReference.Text = lesData[2]; wpItem.Children.Add(tbReference);
                tbPrixUnitaire = new TextBox();
                tbPrixUnitaire.Name = "tbPrixUnitaireMat" + nItm; tbPrixUnitaire.Width = w_FPrixUnitaire;
                tbPrixUnitaire.BorderBrush = Brushes.LightGray;
                tbPrixUnitaire.HorizontalContentAlignment = HorizontalAlignment.Right; tbPrixUnitaire.VerticalContentAlignment = VerticalAlignment.Center;
                tbPrixUnitaire.Background = Brushes.Transparent; tbPrixUnitaire.BorderThickness = new Thickness(0, 0, 1, 1); tbPrixUnitaire.MaxHeight = 60;
                tbPrixUnitaire.IsReadOnly = true;
                tbPrixUnitaire.Text = lesData[3]; wpItem.Children.Add(tbPrixUnitaire);
                tbQuantite = new TextBox();
                tbQuantite.Name = "tbQTCmdMat" + nItm; tbQuantite.Width = w_FQuantite;
                tbQuantite.BorderBrush = Brushes.LightGray;
                tbQuantite.HorizontalContentAlignment = HorizontalAlignment.Right; tbQuantite.VerticalContentAlignment = VerticalAlignment.Center;
                tbQuantite.Background = Brushes.Transparent; tbQuantite.BorderThickness = new Thickness(0, 0, 1, 1); tbQuantite.MaxHeight = 60;
                // Quantity, line beneficiary and granted quantity share one LostFocus handler that
                // normalises both quantities; Return in these boxes moves on to the next row.
                tbQuantite.LostFocus += new RoutedEventHandler(tbPrixQuantRemizMat_LostFocus);
                tbQuantite.PreviewKeyUp += new System.Windows.Input.KeyEventHandler(wpQtRemz_PreviewKeyUp);
                tbQuantite.Text = lesData[4]; wpItem.Children.Add(tbQuantite);
                tbMotif = new TextBox();
                tbMotif.Name = "tbMotif" + nItm; tbMotif.Width = w_Motif;
                tbMotif.BorderBrush = Brushes.LightGray; tbMotif.VerticalContentAlignment = VerticalAlignment.Center;
                tbMotif.Background = Brushes.Transparent; tbMotif.BorderThickness = new Thickness(0, 0, 1, 1); tbMotif.MaxHeight = 60;
                tbMotif.PreviewKeyUp += new System.Windows.Input.KeyEventHandler(wpQtRemz_PreviewKeyUp);
                tbMotif.TextWrapping = TextWrapping.Wrap;
                tbMotif.Text = lesData[5]; wpItem.Children.Add(tbMotif);
                tbBenefFinalLigne = new TextBox();
                tbBenefFinalLigne.Name = "tbBenefFinalLigne" + nItm; tbBenefFinalLigne.Width = w_BenefFinalLigne;
                tbBenefFinalLigne.BorderBrush = Brushes.LightGray; tbBenefFinalLigne.VerticalContentAlignment = VerticalAlignment.Center;
                tbBenefFinalLigne.Background = Brushes.Transparent; tbBenefFinalLigne.BorderThickness = new Thickness(0, 0, 1, 1); tbBenefFinalLigne.MaxHeight = 60;
                tbBenefFinalLigne.LostFocus += new RoutedEventHandler(tbPrixQuantRemizMat_LostFocus);
                tbBenefFinalLigne.PreviewKeyUp += new System.Windows.Input.KeyEventHandler(wpQtRemz_PreviewKeyUp);
                tbBenefFinalLigne.TextWrapping = TextWrapping.Wrap;
                tbBenefFinalLigne.Text = lesData[6]; wpItem.Children.Add(tbBenefFinalLigne);
                tbQTAccord = new TextBox();
                tbQTAccord.Name = "tbQTAccord" + nItm; tbQTAccord.Width = w_QTAccord;
                tbQTAccord.BorderBrush = Brushes.LightGray;
                tbQTAccord.HorizontalContentAlignment = HorizontalAlignment.Right; tbQTAccord.VerticalContentAlignment = VerticalAlignment.Center;
                tbQTAccord.Background = Brushes.Transparent; tbQTAccord.BorderThickness = new Thickness(0, 0, 1, 1); tbQTAccord.MaxHeight = 60;
                tbQTAccord.LostFocus += new RoutedEventHandler(tbPrixQuantRemizMat_LostFocus);
                tbQTAccord.PreviewKeyUp += new System.Windows.Input.KeyEventHandler(wpQtRemz_PreviewKeyUp);
                tbQTAccord.TextWrapping = TextWrapping.Wrap;
                tbQTAccord.Text = lesData[7]; wpItem.Children.Add(tbQTAccord);
                tbObservMat = new TextBox();
                tbObservMat.Name = "tbObservMat" + nItm; tbObservMat.Width = w_ObservMat;
                tbObservMat.BorderBrush = Brushes.LightGray; tbObservMat.VerticalContentAlignment = VerticalAlignment.Center;
                tbObservMat.Background = Brushes.Transparent; tbObservMat.BorderThickness = new Thickness(0, 0, 1, 1); tbObservMat.MaxHeight = 60;
                tbObservMat.PreviewKeyUp += new System.Windows.Input.KeyEventHandler(wpQtRemz_PreviewKeyUp);
                tbObservMat.TextWrapping = TextWrapping.Wrap;
                tbObservMat.Text = lesData[8]; wpItem.Children.Add(tbObservMat);
                tbMotant = new TextBox();
                tbMotant.Name = "tbMontantMat" + nItm; tbMotant.Width = w_Motant;
                tbMotant.BorderBrush = Brushes.LightGray;
                tbMotant.HorizontalContentAlignment = HorizontalAlignment.Right; tbMotant.VerticalContentAlignment = VerticalAlignment.Center;
                tbMotant.Background = Brushes.Transparent; tbMotant.BorderThickness = new Thickness(0, 0, 1, 1); tbMotant.MaxHeight = 60;
                // The hidden amount box acts as the end of a row: focusing it moves to the next
                // row or appends a new one.
                tbMotant.GotFocus += new RoutedEventHandler(tbMontant_GotFocus);
                tbMotant.IsReadOnly = true;
                tbMotant.Text = lesData[9]; wpItem.Children.Add(tbMotant);
                tbNumControle = new TextBox();
                tbNumControle.Name = "tbNumControleMat" + nItm; tbNumControle.Width = w_NumControle;
                // NumControle is empty for new rows and carries the saved key for loaded ones;
                // ManipBesoin uses it to choose between update and insert.
                tbNumControle.Text = lesData[10]; wpItem.Children.Add(tbNumControle);
                tbCodeMat = new TextBox();
                tbCodeMat.Name = "tbCodeMatMat" + nItm; tbCodeMat.Width = w_CodeMat;
                tbCodeMat.Text = lesData[11]; wpItem.Children.Add(tbCodeMat);
                itmDetBesoin.Children.Add(wpItem);
                // Focus goes to the new designation only in edit mode, so rebuilding rows while
                // browsing does not move focus.
                if (!string.IsNullOrEmpty(codeModif))
                {
                    cbDesignation.Focus();
                }
            }
            catch (Exception er)//En cas d'erreur
            {
                MessageBox.Show(er.Message, "Compta Mat : Ajout ligne", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }//Fin methode AjoutLigneOperation
        private void ChargerBes(bool _filtr)
        {
            try
            {
                // false reloads with the existing or no clause; true builds a new clause from the
                // filter boxes.
                filtre = _filtr;
                string _colone = cbVariableFiltre.Text;
                bool _SqlValeurNumerique = false;
                if (!_filtr)
                {
                    //Filtre automatique actualise la ligne du besoin encours de création (cela donne l'impression d'annulé modif)
                    _where = _isTous ? "" : _where;
                    tbValeurFiltre.Text = "";
                }
                else
                {
                    // With a connector set, the previous clause without its "where" becomes the
                    // left side of the new one.
                    _wher1 = string.IsNullOrEmpty(_andor) ? "" : _where.Replace("where", "");
                    _where = "";
                    // The value is uppercased and its apostrophes doubled before use in the
                    // clause.
                    string _valeur = tbValeurFiltre.Text.ToUpper().Replace("'", "''");
                    // Maps the label chosen in cbVariableFiltre to a column; unknown labels fall
                    // back to NumBesoin, and dates compare through DateValue so the time part does
                    // not matter.
                    string _NomColone = _colone == "Numéro" ? "NumBesoin"
                    : _colone == "Statut" ? "StatutBesoin"
                    : _colone == "Date Besoin" ? "DateValue(DateBesoin)"
                    : _colone == "Emis par" ? "EmisPAR"
                    : _colone == "Bénéficiaire" ? "CodeBenef"
                    : _colone == "Résultat" ? "ResulatBesoin"
                    : _colone == "Bénéf Final" ? "BenefFinal"
                    : _colone == "Mois" ? "Periode"
                    : _colone == "Trimestre" ? "Trimestre"
                    : _colone == "Semestre" ? "Semestre"
                    : _colone == "Exercice" ? "Exercice"
                    : _colone == "Creé Par" ? "BesAjouterPar"
                    : _colone == "Modifié Par" ? "BesModifierPar"
                    : "NumBesoin";
                    // _VT keeps the raw text to detect operators, while _valeur loses them: ">=12"
                    // leaves _valeur "12".
                    string _VT = _valeur, _OP = "=";
                    _valeur = _VT.Replace("=", "").Replace("<", "").Replace(">", "");
                    // A value longer than two characters is parsed as a date, falling back to
                    // today when parsing fails; a shorter value is a month of the current year on
                    // day 1. For example "3" gives #3/01/<year>#, and an empty value gives the
                    // current month.
                    if (_NomColone.Contains("Date"))
                    {
                        DateTime _jour = DateTime.Today;
                        string _mois = _valeur;
                        string _jourm = "01";
                        if (_valeur.Length > 2)
                        {
                            //extraction date precisé
                            try
                            {
                                _jour = DateTime.Parse(_valeur);
                            }
                            catch (Exception) { }
                            _mois = _jour.Month.ToString();
                            _jourm = _jour.Day.ToString();
                        }
                        _mois = !string.IsNullOrEmpty(_mois) ? _mois : _jour.Month.ToString(); 
                        _valeur = "#" + _mois + "/" + _jourm + "/" + _jour.Year + "#";
                    }
                    else if (_NomColone.ToLower().Contains("remise") || _NomColone.ToLower().Contains("dure") || _NomColone.ToLower().Contains("delai") || _NomColone.ToLower().Contains("reclam") || _NomColone.ToLower().Contains("taxe"))
                    {
                        _valeur = NombreSql(_valeur.Replace(",", "."));
                        _OP = "=";
                    }
                    else
                    {
                        // Text columns are matched with like and wildcards on both sides: "enc"
                        // becomes like '%ENC%'.
                        _valeur = _SqlValeurNumerique ? "'" + _valeur + "'" : "'%" + _valeur + "%'";
                        _OP = " like ";
                    }
                    // An operator typed in the value replaces the default: "<" or ">" picks the
                    // comparison and an "=" present adds it, so ">=5" gives ">=", "<5" gives "<".
                    if (_VT.Contains("<") || _VT.Contains(">"))
                    {
                        _OP = _VT.Contains("<") ? "<" : "";
                        _OP = _VT.Contains(">") ? ">" : _OP;
                        _OP += _VT.Contains("=") ? "=" : "";
                    }
                    _where = _NomColone + _OP + _valeur;
                    // The beneficiary filter matches either the code or the name with the same
                    // pattern.
                    _where = _NomColone != "CodeBenef" ? _where : "(CodeBenef like " + _valeur + " or NomBenef like " + _valeur + ")";
                    _where = " where " + _wher1 + _andor + _where;
                    // Any "|" left in the assembled clause is turned into the word "where".
                    _where = _where.Replace("|", "where");
                }
                _andor = "";
                // Unlike ChargerBesoin, this query has no default status filter; only _where
                // limits the headers.
                String sql = "select * from tb_Besoin " + _where + " order by NumBesoin";
                Conn.ConnectionString = StrConn;
                Conn.Open();
                dsBesoinBis.Clear();
                MyAdapter.SelectCommand = new OleDbCommand(sql, Conn);
                MyAdapter.Fill(dsBesoinBis, "tb_Besoin");
                mesBesoin = dsBesoinBis.Tables["tb_Besoin"];
                Conn.Close();
                dgListe.ItemsSource = mesBesoin.AsDataView();
                spCorps.DataContext = dgListe.ItemsSource;
                spDemandPF.DataContext = dgListe.ItemsSource;
                myNav = CollectionViewSource.GetDefaultView(dgListe.ItemsSource);
                // Only the header list is refreshed; lines and reference data stay as loaded.
                lbNbrEnrg.Content = "Enregistrement : " + dgListe.Items.Count;
            }
            catch (Exception er)//En cas d'erreur
            {
                Conn.Close();
                MessageBox.Show(er.Message, "Compta Mat : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void tbBeneficiaire_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Tab or Return in the search box moves on to the beneficiary name combo.
            if (e.Key == System.Windows.Input.Key.Tab || e.Key == System.Windows.Input.Key.Return)
            {
                cbNomBenef.Focus();
            }
        }
        private void tbBeneficiaire_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Filtering only happens in insert or update mode; an empty search lists every
                // beneficiary.
                if (!string.IsNullOrEmpty(codeModif))
                {
                    if (string.IsNullOrEmpty(tbBeneficiaire.Text))
                    {
                        cbNomBenef.ItemsSource = mesBenef.AsDataView();
                    }
                    else
                    {
                        // Case-insensitive substring match on code or name: "dup" matches a name
                        // containing "DUP".
                        var querry1 = from b in mesBenef.AsEnumerable()
                                      where (b.Field<string>("CodeBenef")).ToUpper().Contains(tbBeneficiaire.Text.ToUpper()) ||
                                      (b.Field<string>("NomBenef")).ToUpper().Contains(tbBeneficiaire.Text.ToUpper())
                                      select b;
                        cbNomBenef.ItemsSource = querry1.AsDataView();
                    }
                    // Both combos share one source, so the same index designates the same
                    // beneficiary in each; cbNomBenef_LostFocus relies on this.
                    cbCodeBenef.ItemsSource = cbNomBenef.ItemsSource;
                }
            }
            catch (Exception er)
            {
                MessageBox.Show(er.Message, "Compta Mat : Recherche", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void lbBeneficiaire_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus on the label is passed to the search box.
            tbBeneficiaire.Focus();
        }
        private void wpItem_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (wpItem.Background != Brushes.LightCyan)
                {
                    // Highlights the row panel that contains the newly focused control.
                    wpItem = sender as WrapPanel;
                    wpItem.Background = Brushes.LightCyan;
                }
            }
            catch (Exception er)//En cas d'erreur
            {
                MessageBox.Show(er.Message, "Compta Mat", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void wpItem_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                wpItem = sender as WrapPanel;
                // The row's 1-based position gives the same parity as AjoutLigneOperation, so it
                // gets back its alternating colour.
                _numOrdre = itmDetBesoin.Children.IndexOf(wpItem) + 1;
                wpItem.Background = _numOrdre % 2 == 0 ? lbTotalHT.Background : Brushes.Transparent;
            }
            catch (Exception er)//En cas d'erreur
            {
                MessageBox.Show(er.Message, "Compta Mat", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void cbMatiere_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                cbDesignation = sender as ComboBox;
                wpItem = cbDesignation.Parent as WrapPanel;
                // Looks up the typed designation exactly; with no match the reference and code
                // keep their previous values.
                var query = mesMatiere.AsEnumerable().Where(_item => _item.Field<string>("DescripMat") == cbDesignation.Text);
                if (query.Count() > 0)
                {
                    tbReference = wpItem.Children[2] as TextBox;
                    tbReference.Text = query.ElementAt(0)["RefMat"].ToString();
                    tbCodeMat = wpItem.Children[11] as TextBox;
                    tbCodeMat.Text = query.ElementAt(0)["CodeMat"].ToString();
                }
                // Price is reset to "0" and an empty quantity defaults to "1".
                tbPrixUnitaire = wpItem.Children[3] as TextBox;
                tbPrixUnitaire.Text = "0";
                tbQuantite = wpItem.Children[4] as TextBox;
                tbQuantite.Text = string.IsNullOrEmpty(tbQuantite.Text) ? "1" : tbQuantite.Text;
            }
            catch (Exception er)//En cas d'erreur
            {
                MessageBox.Show("Erreur 1 : " + er.Message, "Compta Mat ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void wpItem_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Down or Return moves to the next row's order box: in row index 2, _numOrdre is 3
                // and, if there are more than 3 rows, focus goes to Children[3]; the last row does
                // nothing.
                if (e.Key == System.Windows.Input.Key.Down || e.Key == System.Windows.Input.Key.Return)
                {
                    wpItem = sender as WrapPanel;
                    _numOrdre = itmDetBesoin.Children.IndexOf(wpItem) + 1;
                    if (_numOrdre != itmDetBesoin.Children.Count)
                    {
                        wpItem = itmDetBesoin.Children[_numOrdre] as WrapPanel;
                        tbNumOrdre = wpItem.Children[0] as TextBox;
                        tbNumOrdre.Focus();
                    }
                }
                // Up moves to the previous row; the first row stays.
                if (e.Key == System.Windows.Input.Key.Up)
                {
                    wpItem = sender as WrapPanel;
                    _numOrdre = itmDetBesoin.Children.IndexOf(wpItem);
                    if (_numOrdre != 0)
                    {
                        wpItem = itmDetBesoin.Children[_numOrdre - 1] as WrapPanel;
                        tbNumOrdre = wpItem.Children[0] as TextBox;
                        tbNumOrdre.Focus();
                    }
                }
                // F5 marks a row for removal: quantity "0" and height 0 hide it, and ManipBesoin
                // then skips it if new or deletes it if saved.
                if (e.Key == System.Windows.Input.Key.F5)
                {
                    wpItem = sender as WrapPanel;
                    tbQuantite = wpItem.Children[4] as TextBox;
                    tbQuantite.Text = "0";
                    wpItem.Height = 0;
                    btEnregistrer.Focus();
                }
            }
            catch (Exception er)//En cas d'erreur
            {
                MessageBox.Show(er.Message, "Compta Mat ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void wpQtRemz_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Return in these cells acts as reaching the hidden amount cell, which moves on or
            // appends a row.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                tbMontant_GotFocus(sender, e);
            }
        }
        private void tbPrixQuantRemizMat_LostFocus(object sender, RoutedEventArgs e)
        {            
            try
            {                
                tbQuantite = sender as TextBox;
                wpItem = tbQuantite.Parent as WrapPanel;
                //test si la quantite est vide
                tbQuantite = wpItem.Children[4] as TextBox;//quantite
                // The handler works on the row's own quantity and granted cells whichever cell
                // lost focus; an empty quantity becomes "1".
                tbQuantite.Text = string.IsNullOrEmpty(tbQuantite.Text) ? "1" : tbQuantite.Text;
                //test la quantite accordé
                _Quantite = double.Parse(tbQuantite.Text.Replace(" ", ""));
                tbQuantite.Text = _Quantite.ToString(_getFonct.format(_Quantite.ToString(), _decimal));
                tbQTAccord = wpItem.Children[7] as TextBox;//Quantité accordé
                // An empty granted quantity copies the requested one, and a larger one is capped:
                // requested 5 with 8 granted gives 5.
                tbQTAccord.Text = string.IsNullOrEmpty(tbQTAccord.Text) ? tbQuantite.Text : tbQTAccord.Text;
                _QTAccord = double.Parse(tbQTAccord.Text.Replace(" ", ""));
                _QTAccord = _QTAccord > _Quantite ? _Quantite : _QTAccord;
                tbQTAccord.Text = _QTAccord.ToString(_getFonct.format(_QTAccord.ToString(), _decimal));
                //Met un alert couleur si la quantité accordé est égale à 0
                if (_QTAccord == 0)
                {
                    tbQTAccord.Background = Brushes.Red;
                    tbQTAccord.Foreground = Brushes.White;
                }
                else
                {
                    tbQTAccord.Background = Brushes.Transparent;
                    tbQTAccord.Foreground = Brushes.Black;
                }

            }
            catch (Exception er)//En cas d'erreur
            {
                MessageBox.Show(er.Message, "Compta Mat ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }//Fin methode tbPrixQuantRemizMat_LostFocus
        private void tbMontant_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                tbMotant = sender as TextBox;
                wpItem = tbMotant.Parent as WrapPanel;
                // One-based position of the current row; equal to the row count when it is the
                // last row.
                _numOrdre = itmDetBesoin.Children.IndexOf(wpItem) + 1;
                _isSupEnd = false;
                // When the next row is the last one and collapsed, the current row is treated as
                // the end: with 3 rows and the third collapsed, focus in row 2 gives _numOrdre 2 =
                // 3 - 1.
                if (_numOrdre == itmDetBesoin.Children.Count - 1)
                {
                    WrapPanel wp = itmDetBesoin.Children[_numOrdre] as WrapPanel;
                    _isSupEnd = wp.Height == 0 ? true : false;
                }
                // At the end, a new row is appended only if the current row has a designation. The
                // new number is count + 1, or count when the last row is collapsed; for 3 rows the
                // new row is 004, or 003 in the collapsed case.
                if (_numOrdre >= itmDetBesoin.Children.Count || _isSupEnd)
                {
                    cbDesignation = wpItem.Children[1] as ComboBox;
                    if (!string.IsNullOrEmpty(cbDesignation.Text))
                    {
                        _numOrdre = itmDetBesoin.Children.Count;//  Auto-Crée une nouvelle ligne besoin
                        _numOrdre += _isSupEnd ? 0 : 1;
                        string[] lesData = { _numOrdre.ToString(), "", "", "", "", "", "", "", "", "", "", "" };
                        AjoutLigneOperation(_numOrdre, lesData);
                    }
                }
                else
                {
                    // Otherwise focus moves to the designation of the following row.
                    wpItem = itmDetBesoin.Children[_numOrdre] as WrapPanel;
                    cbDesignation = wpItem.Children[1] as ComboBox;
                    cbDesignation.Focus();
                }
            }
            catch (Exception er)//En cas d'erreur
            {
                MessageBox.Show(er.Message, "Compta Mat : Ajout ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }//Fin tbMontant_GotFocus
        private void tbMontantMat_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
        private void tbReference_GotFocus(object sender, RoutedEventArgs e)
        {
            tbReference = sender as TextBox;
            // Read-only reference cells pass focus on to the quantity.
            if (tbReference.IsReadOnly)
            {
                wpItem = tbReference.Parent as WrapPanel;
                tbQuantite = wpItem.Children[4] as TextBox;
                tbQuantite.Focus();
            }
        }
        private void tbReference_LostFocus(object sender, RoutedEventArgs e)
        {
        }
        private void btAjout_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Moving past the last item leaves the view with no current record before the form
                // is reset.
                myNav.MoveCurrentToLast();
                _drNum = "";
                myNav.MoveCurrentToNext();
                // Automatic numbering applies when the global setting is "true" (any case) or "1".
                if (varsGlobe._isNumAuto.ToLower() == "true" || varsGlobe._isNumAuto == "1")
                {
                    _drNum = _getFonct.NewNumAuto(mesNumBes, "NumBesoin", varsGlobe._InitExprB);
                }
                itmDetBesoin.Children.Clear();
                // Pre-fill lists from the global buffer become rows with motif "Approvisionnement"
                // and granted = requested; the lists are read in parallel by the same index as
                // _TamponCode.
                if (varsGlobe._TamponCode.Count() > 0)
                {
                    int i = 0;
                    foreach(string s in varsGlobe._TamponCode)
                    {
                        _Designation = varsGlobe._TamponDesi[i];
                        _Reference = varsGlobe._TamponRefe[i];
                        _PrixUnitaire = varsGlobe._TamponPrix[i];
                        _QTDemad = varsGlobe._TamponAppr[i];
                        _Motif = "Approvisionnement";
                        _BenefFinalLigne = "";
                        _QTAccordee = varsGlobe._TamponAppr[i];
                        _ObservMat = "";
                        _Motant = "0";
                        _NumControle = "";
                        _CodeMat = varsGlobe._TamponCode[i];
                        i++;
                        string[] lesData = { i.ToString(), _Designation, _Reference, _PrixUnitaire, _QTDemad, _Motif, _BenefFinalLigne, _QTAccordee, _ObservMat, _Motant, _NumControle, _CodeMat };
                        AjoutLigneOperation(i, lesData);
                    }
                }
                else
                {
                    // Without pre-fill the form starts with one empty row numbered 001.
                    string[] lesData = { "1", "", "", "", "", "", "", "", "", "", "", "" };
                    AjoutLigneOperation(1, lesData);
                }
                // The grid is disabled before the number is set, so tbNumBesoin_TextChanged does
                // not clear the rows just built.
                dgListe.IsEnabled = false;
                tbNumBesoin.Text = _drNum;
                // Insert mode is set after the rows are built, so AjoutLigneOperation did not move
                // focus into them.
                codeModif = "I";//Mode nouvelle insertion d'enregistrement dans la base
                cbEmisPAR.Text = "";
                dpDateBesoin.Text = DateTime.Today.ToString(); tbResulatBesoin.Text = "";
                // The observation boxes get placeholder texts, cleared on focus and restored when
                // left empty by the two handlers below.
                tbBenefFinal.Text = ""; tbObsOrdonnateur.Text = "Observations ordonnateur"; 
                tbObsChefBeneficiare.Text = "Observations responsable bénéficiaire";
                tbObsGestionnaire.Text = "Observations gestionnaire";
                cbNomBenef.SelectedIndex = -1;
                cbStatutBesoin.SelectedIndex = 0;
                btEnregistrer.IsEnabled = true;
                btAnnuler.IsEnabled = true;
                // Without an automatic number, the user is sent to type one.
                if (string.IsNullOrEmpty(_drNum))
                {
                    tbNumBesoin.Focus();
                }
                else
                {
                    cbEmisPAR.Focus();
                }
            }
            catch (Exception er)//En cas d'erreur
            {
                MessageBox.Show(er.Message, "Compta Mat : Ajout ", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }//Fin ajout
        private void tbObservationBesoin_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            // The box is identified by a fragment of its name ("rdo", "naire", "ficia"), and only
            // its own placeholder is cleared.
            if (tb.Name.Contains("rdo"))
            {
                tb.Text = tb.Text.Equals("Observations ordonnateur") ? "" : tb.Text;
            }
            if (tb.Name.Contains("naire"))
            {
                tb.Text = tb.Text.Equals("Observations gestionnaire") ? "" : tb.Text;
            }
            if (tb.Name.Contains("ficia"))
            {
                tb.Text = tb.Text.Equals("Observations responsable bénéficiaire") ? "" : tb.Text;
            }
        }
        private void tbObservationBesoin_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            // An emptied box gets its placeholder back, so a placeholder is saved when nothing was
            // typed.
            if (tb.Name.Contains("rdo"))
            {
                tb.Text = string.IsNullOrEmpty(tb.Text) ? "Observations ordonnateur" : tb.Text;
            }
            if (tb.Name.Contains("naire"))
            {
                tb.Text = string.IsNullOrEmpty(tb.Text) ? "Observations gestionnaire" : tb.Text;
            }
            if (tb.Name.Contains("ficia"))
            {
                tb.Text = string.IsNullOrEmpty(tb.Text) ? "Observations responsable bénéficiaire" : tb.Text;
            }
        }
        private void btModif_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The current index is kept in dgIndexBis and the view moves away and back to it
                // before update mode starts; the grid stays enabled, unlike insert mode.
                dgIndexBis = dgIndex;
                myNav.MoveCurrentToPrevious();
                myNav.MoveCurrentToPosition(dgIndexBis);
                codeModif = "U";//Mode nouvelle d'enregistrements existant dans la base
                btEnregistrer.IsEnabled = true;
            }
            catch (Exception er)//En cas d'erreur
            {
                MessageBox.Show(er.Message, "Compta Mat : Modifiacation", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void cbStatutBesoin_GotFocus(object sender, RoutedEventArgs e)
        {
            // Status choices are added on first focus only.
            if (cbStatutBesoin.Items.Count <= 0)
            {
                cbStatutBesoin.Items.Clear(); cbStatutBesoin.Items.Add("Encours..."); ;
                cbStatutBesoin.Items.Add("Validé"); cbStatutBesoin.Items.Add("Annulé");
                cbStatutBesoin.Items.Add("Accepté"); cbStatutBesoin.Items.Add("Refusé");
            }
        }
        private void btCommande_Click(object sender, RoutedEventArgs e)
        {
            // Opens the order window as a separate, non-modal window.
            Commande fc = new Commande();
            fc.Show();
        }
        private void tbNumBesoin_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Any change of the need number reloads the line rows; LoadLigneBesoin ignores it
                // while the grid is disabled.
                LoadLigneBesoin(tbNumBesoin.Text);
            }
            catch (Exception) { }
        }
        private void btSuppr_Click(object sender, RoutedEventArgs e)
        {
            string sms = "Voulez vous supprimer l'enregistrement encours ?";
            // Deletion asks first, then removes all lines and the header in one transaction.
            var x = MessageBox.Show(sms, "Compta Mat : Suppression", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (x == MessageBoxResult.Yes)
            {
                ManipBesoin("D");
                codeModif = "";
                // A failure message beginning with "Cela" is replaced by a notice that the record
                // is linked elsewhere.
                string sms1 = msgManip.StartsWith("Cela") ? "Impossible de supprimer car il est lié ailleurs" : msgManip;
                MessageBox.Show(sms1, "Compta Mat : Suppression", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
        private void btEnregistrer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //Cas enregistrement par modifcation
                if (codeModif != "")
                {
                    // Update asks for confirmation; on success it restores the previous grid
                    // position and re-enables the grid.
                    if (codeModif == "U")
                    {
                        string sms = "Voulez vous porter les modifications ?";
                        var x = MessageBox.Show(sms, "Compta Mat : Modification", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (x == MessageBoxResult.Yes)
                        {
                            ManipBesoin("U");
                            // On failure the form stays in edit mode so the user can correct and
                            // retry.
                            if (!_manipOk) { MessageBox.Show(msgManip, "Compta Mat : Modification", MessageBoxButton.OK, MessageBoxImage.Error); return; }
                            btEnregistrer.IsEnabled = false;
                            dgListe.IsEnabled = true;
                            codeModif = "";
                            myNav.MoveCurrentToPosition(dgIndexBis);
                            MessageBox.Show(msgManip, "Compta Mat : Modification", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                    }
                    //Cas enregistrement par Insertion d'un nouveau enregistrement
                    if (codeModif == "I")
                    {
                        string sms = "Voulez vous enregistrer ces données ?";
                        var x = MessageBox.Show(sms, "Compta Mat : Ajout", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (x == MessageBoxResult.Yes)
                        {
                            // An insert needs a number, a beneficiary, a date and at least one row
                            // panel.
                            if (!string.IsNullOrEmpty(tbNumBesoin.Text) && !string.IsNullOrEmpty(cbNomBenef.Text) && 
                                !string.IsNullOrEmpty(dpDateBesoin.Text) && itmDetBesoin.Children.Count > 0)
                            {
                                ManipBesoin("I");
                                if (!_manipOk) { MessageBox.Show(msgManip, "Compta Mat : Ajout", MessageBoxButton.OK, MessageBoxImage.Error); return; }
                                // After the reload, the last row of the refreshed list is
                                // selected.
                                myNav.MoveCurrentToLast();
                                dgIndex = dgListe.Items.Count - 1;
                                dgListe.SelectedIndex = dgIndex;
                                MessageBox.Show(msgManip, "Compta Mat : Ajout", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                btEnregistrer.IsEnabled = false;
                                dgListe.IsEnabled = true;
                                codeModif = "";
                            }
                            else
                            {
                                MessageBox.Show("Un numéro, une date, un bénéficaire et au moins un article sont obligatoires",
                                    "Compta Mat : Ajout", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }
                    }
                }
            }
            catch (Exception er)//En cas d'erreur
            {
                MessageBox.Show(er.Message, "Compta Mat : Enregistrement données", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void btPrecedent_Click(object sender, RoutedEventArgs e)
        {
            myNav.MoveCurrentToPrevious();
            // If the move leaves the number box empty, the view is moved to the first record; the
            // next button moves to the last one the same way.
            if (tbNumBesoin.Text == "")
            {
                myNav.MoveCurrentToFirst();
            }
        }
        private void btSuivant_Click(object sender, RoutedEventArgs e)
        {
            myNav.MoveCurrentToNext();
            if (tbNumBesoin.Text == "")
            {
                myNav.MoveCurrentToLast();
            }
        }
        private void dgListe_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                btEnregistrer.IsEnabled = false;
                // Keeps the navigator on the selected grid row and turns saving off until add or
                // edit is used.
                dgIndex = dgListe.SelectedIndex;  // Pour position du curseur dans la base
                myNav.MoveCurrentToPosition(dgIndex);
            }
            catch (Exception) { }
        }
        private void cbNomBenef_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(codeModif))
                {
                    // The code combo takes the name combo's index, which points to the same
                    // beneficiary because both share one source.
                    cbCodeBenef.SelectedIndex = cbNomBenef.SelectedIndex;
                    if (!string.IsNullOrEmpty(cbCodeBenef.Text))
                    {
                        var query1 = mesBenef.AsEnumerable().Where(_bn => _bn.Field<string>("CodeBenef") == cbCodeBenef.Text);
                    }
                }
            }
            catch (Exception er)
            {
                MessageBox.Show("Erreur : " + er.Message);
            }
        }
        private void cbNomBenef_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The list is filled on first focus, and only while adding or editing.
                if (cbNomBenef.Items.Count <= 0 && !string.IsNullOrEmpty(codeModif))
                {
                    cbNomBenef.ItemsSource = mesBenef.AsDataView();
                    cbCodeBenef.ItemsSource = cbNomBenef.ItemsSource;
                }
            }
            catch (Exception) { }
        }
        private void tbCachet1_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The stamp image follows the path in its box; a missing or invalid path leaves
                // the image unchanged.
                imgCachet1.Source = new BitmapImage(new Uri(tbCachet1.Text, UriKind.RelativeOrAbsolute));
            }
            catch (Exception) { }
        }
        private void tbCachet2_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                imgCachet2.Source = new BitmapImage(new Uri(tbCachet2.Text, UriKind.RelativeOrAbsolute));
            }
            catch (Exception) { }
        }
        private void tbCachet3_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                imgCachet3.Source = new BitmapImage(new Uri(tbCachet3.Text, UriKind.RelativeOrAbsolute));
            }
            catch (Exception) { }
        }
        private void btCachet_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string sms = "Voulez vous charger une signature  ?";
                var x = MessageBox.Show(sms, "Compta Mat : signature", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (x == MessageBoxResult.Yes)
                {
                    OpenFileDialog dlg = new OpenFileDialog();
                    dlg.Filter = "Image Files(*.png;*.jpg; *.jpeg; *.gif; *.bmp)|*.png;*.jpg; *.jpeg; *.gif; *.bmp";
                    // The cast throws if the dialog returns no result; the outer catch reports it.
                    if ((bool)dlg.ShowDialog() == true)
                    {
                        Button btCachet = sender as Button;
                        // The signature folder is created and hidden the first time a signature is
                        // loaded.
                        if (!Directory.Exists(_dossierFichier))
                        {
                            //Verification existence dossier
                            Directory.CreateDirectory(_dossierFichier);
                            File.SetAttributes(_dossierFichier, FileAttributes.Hidden); ;
                        }
                        string SourceFile = dlg.FileName; // Path Source
                        // A random prefix keeps two images with the same file name from replacing
                        // each other.
                        string DestFile = System.IO.Path.Combine(_dossierFichier, Guid.NewGuid().ToString("N") + "_" + dlg.SafeFileName); // Path destination

                        // To copy a file to another location and
                        // overwrite the destination file if it already exists.
                        try
                        {
                            // A failed copy is ignored, and the destination path is still written
                            // to the stamp box below.
                            File.Copy(SourceFile, DestFile, true);
                        }
                        catch (Exception) { }
                        // The button name picks the slot: names containing "1" or "2" fill those
                        // boxes, any other goes to the third.
                        if (btCachet.Name.Contains("1"))
                        {
                            tbCachet1.Text = DestFile;
                        }
                        else if (btCachet.Name.Contains("2"))
                        {
                            tbCachet2.Text = DestFile;
                        }
                        else
                        {
                            tbCachet3.Text = DestFile;
                        }
                    }
                }
            }
            catch (Exception er)
            {
                MessageBox.Show("Erreur survenue lors du chargement de la signature\n" + er.Message, "Compta Mat : Chargement", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void btAnnuler_Click(object sender, RoutedEventArgs e)
        {
            // Reloading discards unsaved edits and sets codeModif back to "", then the view moves
            // back and forth to settle on a record.
            ChargerBesoin();
            dgListe.IsEnabled = true;
            btAnnuler.IsEnabled = false;
            myNav.MoveCurrentToPrevious();
            myNav.MoveCurrentToNext();
        }
        private void dgListe_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clicking the grid while adding or editing reloads the data, which discards unsaved
            // edits and leaves edit mode.
            if (!string.IsNullOrEmpty(codeModif))
            {
                ChargerBesoin();
            }
        }
        private void cbVariableFiltre_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Filter choices are added on first focus; each label must match one of those
                // mapped in ChargerBes.
                if (cbVariableFiltre.Items.Count <= 0)
                {
                    cbVariableFiltre.Items.Add("Tous");
                    cbVariableFiltre.Items.Add("Numéro");
                    cbVariableFiltre.Items.Add("Statut");
                    cbVariableFiltre.Items.Add("Date Besoin");
                    cbVariableFiltre.Items.Add("Emis par");
                    cbVariableFiltre.Items.Add("Résultat");
                    cbVariableFiltre.Items.Add("Bénéficiaire");
                    cbVariableFiltre.Items.Add("Bénéf Final");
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
        private void btFiltrer_Click(object sender, RoutedEventArgs e)
        {
            // "Tous" reloads without a clause; any other field builds a new filter.
            if (cbVariableFiltre.Text != "Tous")
            {
                ChargerBes(true);
            }
            else
            {
                _isTous = true;
                ChargerBes(false);
            }
        }
        private void tbValeurFiltre_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                btFiltrer_Click(sender, e);
            }
        }
        private void btRecherche_Click(object sender, RoutedEventArgs e)
        {
            // Search is a number filter: the search text is copied into the filter value and
            // filtered on "Numéro".
            cbVariableFiltre.Text = "Numéro"; tbValeurFiltre.Text = tbRecherche.Text;
            btFiltrer_Click(sender, e);
        }
        private void tbRecherche_GotFocus(object sender, RoutedEventArgs e)
        {
            // Placeholder text is cleared on focus and restored when the box is left empty.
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
        private void tbRecherche_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                btRecherche_Click(sender, e);
            }
        }
        private void btDemandePF_Click(object sender, RoutedEventArgs e)
        {
            // The supplier list is filled once from the loaded supplier table.
            if (lstb_choix.Items.Count <= 0)
            {
                foreach (DataRow dRow in mesFournis.AsEnumerable().ToList())
                {
                    lstb_choix.Items.Add(dRow["NomFournis"].ToString());
                }
            }
            // A default instruction is offered only when the box is empty.
            tbInstruction.Text = !string.IsNullOrEmpty(tbInstruction.Text) ? tbInstruction.Text
                : "Veuillez nous faire parvenir votre offre sous pli fermé avec la mention xxxxxxxxx";
            brDemandPF.Visibility = Visibility.Visible;
        }
        private void btListing_Click(object sender, RoutedEventArgs e)
        {
            _isTous = true;
            ChargerBes(false);
        }
        private void btQDemandPF_Click(object sender, RoutedEventArgs e)
        {
            // Hides the supplier request panel without clearing its fields.
            brDemandPF.Visibility = Visibility.Collapsed;
        }
        private void btImprDemande_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lstb_choix.SelectedItems.Count > 0)
                {
                    //Debut impression
                    PrintDialog dlg = new PrintDialog();
                    // Number of copies from tbNbrFact when it is numeric, otherwise 1.
                    int _Ntraite = _getFonct.IsNumeric(tbNbrFact.Text) ? int.Parse(tbNbrFact.Text) : 1;
                    //Prise des valeurs
                    string _nBesoin = tbNumBesoin.Text;
                    // Observation texts and the final beneficiary feed the signature part of the
                    // printed form.
                    string[] _lesData = { "", "", tbObsChefBeneficiare.Text, tbObsGestionnaire.Text, tbObsOrdonnateur.Text,
                    tbBenefFinal.Text};
                    // One request is printed per selected supplier; each supplier is found by
                    // name, and ElementAt(0) throws when none matches.
                    foreach (Object _item in lstb_choix.SelectedItems)
                    {
                        var querry = mesFournis.AsEnumerable().Where(_cl => _cl.Field<string>("NomFournis") == _item.ToString());
                        string[] _lesInfoEnt = { _nBesoin, dpDateBesoin.Text, tbMarche.Text, tbInstruction.Text, tbFinancement.Text, _nBesoin,
                            dpDateLimite.Text, "", "", querry.ElementAt(0)["NomFournis"].ToString(), querry.ElementAt(0)["CodeFournis"].ToString(),
                            querry.ElementAt(0)["BPFournis"].ToString(), querry.ElementAt(0)["VilleFournis"].ToString(),
                            querry.ElementAt(0)["PaysFournis"].ToString(), querry.ElementAt(0)["AdresseLocalFournis"].ToString(),
                            querry.ElementAt(0)["Tel1Fournis"].ToString(), querry.ElementAt(0)["Tel2Fournis"].ToString(),
                            querry.ElementAt(0)["FaxFournis"].ToString(), querry.ElementAt(0)["GSMFournis"].ToString(),
                            querry.ElementAt(0)["EmailFournis"].ToString(), querry.ElementAt(0)["ReseauFournis"].ToString(),
                            querry.ElementAt(0)["ResponsableFournis"].ToString(), querry.ElementAt(0)["ContactRespFournis"].ToString()
                        };
                        // With automatic printing, pages go to the default printer without a
                        // dialog; otherwise the user confirms and picks a printer.
                        if (varsGlobe._isImpAuto.ToLower() == "true" || varsGlobe._isImpAuto == "1")
                        {
                            FlowDocument documentImp = _export.documentImpressionDMDPF(imgLogoS, lbTitDemandPF.Content.ToString(), _lesInfoEnt, 
                                itmDetBesoin, _lesData, wpLesCachet, wpLesCachet2);
                            documentImp.Name = "ImprimeOrdre";
                            IDocumentPaginatorSource idocument = documentImp as IDocumentPaginatorSource;
                            // The same document is printed _Ntraite times under a job name built
                            // from the need number.
                            for (int k = 0; k < _Ntraite; k++) dlg.PrintDocument(idocument.DocumentPaginator, "IMPDMDPF_" + _nBesoin);
                        }
                        else
                        {
                            string sms = "Voulez vous imprimer ?";
                            var x = MessageBox.Show(sms, "Compta Mat : Impression", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (x == MessageBoxResult.Yes)
                            {
                                if ((bool)dlg.ShowDialog().GetValueOrDefault())
                                {
                                    FlowDocument documentImp = _export.documentImpressionDMDPF(imgLogoS, lbTitDemandPF.Content.ToString(), 
                                        _lesInfoEnt, itmDetBesoin, _lesData, wpLesCachet, wpLesCachet2);
                                    documentImp.Name = "ImprimeOrdre";
                                    IDocumentPaginatorSource idocument = documentImp as IDocumentPaginatorSource;
                                    for (int k = 0; k < _Ntraite; k++) dlg.PrintDocument(idocument.DocumentPaginator, "IMPDMDPF_" + _nBesoin);
                                }
                            }
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Vous devez sélectionner au moins un fournisseur !", "Compta Mat : Impression",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception er)
            {
                MessageBox.Show(er.Message, "Compta Mat : Impression", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void btImprimer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //Debut impression
                PrintDialog dlg = new PrintDialog();
                // Copy count follows the same rule as the supplier request.
                int _Ntraite = _getFonct.IsNumeric(tbNbrFact.Text) ? int.Parse(tbNbrFact.Text) : 1;
                //Prise des valeurs
                string _nBesoin = tbNumBesoin.Text;
                string[] _lesData = { "", "", tbObsChefBeneficiare.Text, tbObsGestionnaire.Text, tbObsOrdonnateur.Text,
                    tbBenefFinal.Text};
                // The current beneficiary is looked up by code for its address and contacts;
                // ElementAt(0) throws when no beneficiary matches, which ends in the catch.
                var query = mesBenef.AsEnumerable().Where(_cl => _cl.Field<string>("CodeBenef") == cbCodeBenef.Text);
                string[] _lesInfoEnt = { _nBesoin, dpDateBesoin.Text, cbStatutBesoin.Text, tbResulatBesoin.Text, "", cbEmisPAR.Text, "",
                        "", "", cbNomBenef.Text, cbCodeBenef.Text, query.ElementAt(0)["BPBenef"].ToString(),
                        query.ElementAt(0)["VilleBenef"].ToString(), query.ElementAt(0)["PaysBenef"].ToString(),
                        query.ElementAt(0)["AdresseFactBenef"].ToString(), query.ElementAt(0)["Tel1Benef"].ToString(),
                        query.ElementAt(0)["Tel2Benef"].ToString(), query.ElementAt(0)["FaxBenef"].ToString(),
                        query.ElementAt(0)["GSMBenef"].ToString(), query.ElementAt(0)["EmailBenef"].ToString(),
                        query.ElementAt(0)["ReseauBenef"].ToString(), query.ElementAt(0)["ResponsableBenef"].ToString(),
                        query.ElementAt(0)["ContactRespBenef"].ToString()
                    };
                // Automatic printing skips the confirmation and printer dialog, as in
                // btImprDemande_Click.
                if (varsGlobe._isImpAuto.ToLower() == "true" || varsGlobe._isImpAuto == "1")
                {
                    FlowDocument documentImp = _export.documentImpressionEXPB(imgLogoS, "EXPRESSION DE BESOIN", _lesInfoEnt, 
                        itmDetBesoin, _lesData, wpLesCachet, wpLesCachet2);
                    documentImp.Name = "ImprimeOrdre";
                    IDocumentPaginatorSource idocument = documentImp as IDocumentPaginatorSource;
                    for (int k = 0; k < _Ntraite; k++) dlg.PrintDocument(idocument.DocumentPaginator, "IMPEXPB_" + _nBesoin);
                }
                else
                {
                    string sms = "Voulez vous imprimer ?";
                    var x = MessageBox.Show(sms, "Compta Mat : Impression", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (x == MessageBoxResult.Yes)
                    {
                        if ((bool)dlg.ShowDialog().GetValueOrDefault())
                        {
                            FlowDocument documentImp = _export.documentImpressionEXPB(imgLogoS, "EXPRESSION DE BESOIN", _lesInfoEnt, 
                                itmDetBesoin, _lesData, wpLesCachet, wpLesCachet2);
                            documentImp.Name = "ImprimeOrdre";
                            IDocumentPaginatorSource idocument = documentImp as IDocumentPaginatorSource;
                            for (int k = 0; k < _Ntraite; k++) dlg.PrintDocument(idocument.DocumentPaginator, "IMPEXPB_" + _nBesoin);
                        }
                    }
                }
            }
            catch (Exception er)
            {
                MessageBox.Show(er.Message, "Compta Mat : Impression", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }//Fin classe Besoin
}//Fin namespace
