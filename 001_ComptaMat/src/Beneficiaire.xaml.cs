/*
 * Manages beneficiary records in a WPF window backed by an OLE DB database. It loads
 * tb_Beneficiaire into a grid whose default collection view drives the detail panel, and loads
 * tb_Sortie rows to show each beneficiary's history and unsettled totals. Add, modify and delete
 * go through ManipBenef, which builds one SQL statement from the form fields, runs it in a
 * transaction on the shared connection, and then reloads the grid after inserts and deletes. The
 * Add or Modify button has to be clicked before Save, because they set the mode that Save reads.
 * Filtering rebuilds a WHERE clause from the chosen field and the typed value, can join it to the
 * previous clause with AND or OR, and requeries only the beneficiary table.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace ComptaMat
{
    /// <summary>
    /// Logique d'interaction pour Beneficiaire.xaml
    /// </summary>
    public partial class Beneficiaire : Window
    {
        /// <summary>
        /// One connection object is shared by every load and write. Each method sets the connection
        /// string, opens the connection and closes it again, so it must be closed before the next
        /// Open; otherwise setting the string or opening throws.
        /// </summary>
        OleDbConnection Conn = new OleDbConnection();
        /// <summary>
        /// Transaction of the latest ManipBenef call, kept as a field so the catch block can roll
        /// it back.
        /// </summary>
        OleDbTransaction _transact;
        /// <summary>
        /// Command of the latest write, bound to Conn and _transact.
        /// </summary>
        OleDbCommand cd_manip;
        /// <summary>
        /// A single adapter is reused for every query by replacing its SelectCommand before each
        /// Fill.
        /// </summary>
        OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
        /// <summary>
        /// Holds the "tb_Sortie" table (all exits) and the "tb_Creance" table (unsettled exits).
        /// Only ChargerBenef refills it.
        /// </summary>
        DataSet dsBenef = new DataSet();
        /// <summary>
        /// Holds only the beneficiary table, so a filter reload can clear and refill it without
        /// discarding the exit tables in dsBenef.
        /// </summary>
        DataSet dsBenefBis = new DataSet();
        /// <summary>
        /// Beneficiary rows bound to the grid and, through spCorps' DataContext, to the detail
        /// fields.
        /// </summary>
        DataTable mesBenef = new DataTable();
        /// <summary>
        /// Every exit row, ordered by date. LoadInfoSuvi filters it by beneficiary code for the
        /// history tab.
        /// </summary>
        DataTable mesSorti = new DataTable();
        /// <summary>
        /// Exit rows whose isSolde is false. LoadInfoSuvi filters it by beneficiary code for the
        /// receivables tab.
        /// </summary>
        DataTable mesCrean = new DataTable();
        /// <summary>
        /// Default collection view of the grid's source. Its current item is the record the panel
        /// shows, and the navigation buttons move it.
        /// </summary>
        System.ComponentModel.ICollectionView myNav;
        string StrConn = ConnexionDATA._stringCon;
        /// <summary>
        /// Folder that receives copies of chosen photos, under ConnexionDATA._dirPath.
        /// </summary>
        private string _dossierFichier = ConnexionDATA._dirPath + @"\dossierFichier";
        /// <summary>
        /// Grid position kept in step with the view. It is reset to 0 on a full load and set to the
        /// last row after an insert.
        /// </summary>
        private int dgIndex = -1;
        lesFonctions _getFonct = new lesFonctions();
        /// <summary>
        /// Pending save mode: "I" after Add, "U" after Modify. It stays empty until one of them is
        /// clicked, and while empty Save does nothing.
        /// </summary>
        string codeModif = "";
        /// <summary>
        /// Result text of the last ManipBenef call: the success sentence, or the exception message
        /// on failure.
        /// </summary>
        string msgManip = "";
        /// <summary>
        /// True only when the last ManipBenef statement committed. Save checks it to choose between
        /// the error box and the success box.
        /// </summary>
        bool _manipOk = false;
        /// <summary>
        /// Decimal places used to format totals. LieParam replaces the default 2 with the global
        /// precision setting.
        /// </summary>
        int _decimal = 2;
        /// <summary>
        /// Current WHERE clause, including the keyword, or empty when unfiltered. ChargerBen
        /// inserts it into its query.
        /// </summary>
        string _where = "";
        /// <summary>
        /// The previous condition without its "where" keyword, carried into the new clause when an
        /// AND/OR link is pending.
        /// </summary>
        string _wher1 = "";
        /// <summary>
        /// Pending link, " and " or " or ", set by btMoins or btPlus. The next ChargerBen call uses
        /// it and clears it.
        /// </summary>
        string _andor = "";
        /// <summary>
        /// Records whether the last ChargerBen call applied a filter.
        /// </summary>
        bool filtre = false;
        /// <summary>
        /// When true, an unfiltered reload drops any previous condition instead of keeping it.
        /// </summary>
        bool _isTous = true;

        /// <summary>
        /// Loads the tables before applying settings. A load failure shows a message, but LieParam
        /// still runs and the window still opens.
        /// </summary>
        public Beneficiaire()
        {
            InitializeComponent();

            ChargerBenef();

            //Liaison des parametres paramétrés
            LieParam();
        }

        /// <summary>
        /// Runs three queries on one opened connection: all beneficiaries by code, all exits by
        /// date, and the exits not yet settled. Both datasets are cleared first because Fill
        /// appends rows to an existing table of the same name, so each reload would otherwise
        /// duplicate every row.
        /// </summary>
        private void ChargerBenef()
        {
            try
            {
                string _Query = "select * from tb_Beneficiaire order by CodeBenef";
                string _Query1 = "select * from tb_Sortie order by DateSortie";
                string _Query2 = "select * from tb_Sortie where isSolde = false order by DateSortie";
                //connecte à la base de donnée
                Conn.ConnectionString = StrConn;
                Conn.Open();
                dsBenef.Clear();
                dsBenefBis.Clear();
                MyAdapter.SelectCommand = new OleDbCommand(_Query, Conn);
                MyAdapter.Fill(dsBenefBis, "tb_Benef");
                mesBenef = dsBenefBis.Tables["tb_Benef"];
                MyAdapter.SelectCommand = new OleDbCommand(_Query1, Conn);
                MyAdapter.Fill(dsBenef, "tb_Sortie");
                mesSorti = dsBenef.Tables["tb_Sortie"];
                MyAdapter.SelectCommand = new OleDbCommand(_Query2, Conn);
                MyAdapter.Fill(dsBenef, "tb_Creance");
                mesCrean = dsBenef.Tables["tb_Creance"];
                Conn.Close();

                //-----Lie les données au Grid
                dgListe.ItemsSource = mesBenef.AsDataView();
                // The detail panel shares the grid's view, so its bindings follow the view's
                // current item and therefore the grid selection.
                spCorps.DataContext = dgListe.ItemsSource;
                myNav = System.Windows.Data.CollectionViewSource.GetDefaultView(dgListe.ItemsSource);
                // Starts on the first record. With an empty table MoveCurrentToFirst finds no
                // item, although dgIndex is still set to 0.
                myNav.MoveCurrentToFirst();
                dgIndex = 0;
                lbNbrEnrg.Content = "Enregistrement : " + mesBenef.Rows.Count + " bénéficiaire(s)";
            }
            catch (System.Exception errMsg)
            {
                // Closing here lets the next load or write reopen the connection. Close on a
                // connection that is already closed does nothing.
                Conn.Close();
                MessageBox.Show(errMsg.Message, "Compta Mat : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Applies today's date, the decimal precision, button access taken from lesPrivlege, and
        /// the logo. The outer catch swallows every error. If the precision text is not an integer,
        /// Parse throws and every assignment after it is skipped, so the buttons keep their XAML
        /// state and no logo is loaded.
        /// </summary>
        private void LieParam()
        {
            try
            {
                //liaison des paramètres paramétrés
                lbDateJour.Content = DateTime.Today;
                _decimal = Int32.Parse(varsGlobe._PrecisionDeci);
                //Privilège d'accès
                btAjout.IsEnabled = lesPrivlege._isAccesAjout;
                btModif.IsEnabled = lesPrivlege._isAccesModif;
                // Delete has no right of its own and follows the add right.
                btSuppr.IsEnabled = btAjout.IsEnabled;
                btMatiere.IsEnabled = lesPrivlege._isAccesMatiere;
                btSortie.IsEnabled = lesPrivlege._isAccesSortie;
                // The receivables tab and the history tab both follow the history right.
                itCreance.IsEnabled = lesPrivlege._isAccesHistorique;
                itHisto.IsEnabled = lesPrivlege._isAccesHistorique;
                //Chargement logo
                try
                {
                    // An empty logo path is replaced by the bundled placeholder, and that
                    // placeholder is written back to the global setting.
                    varsGlobe._LogoStruc = string.IsNullOrEmpty(varsGlobe._LogoStruc) ? @"Resources\logoToReplaceM.png" : varsGlobe._LogoStruc;
                    imgLogoS.Source = new BitmapImage(new Uri(varsGlobe._LogoStruc, UriKind.RelativeOrAbsolute));
                }
                catch (System.Exception)
                {
                    // A logo path that cannot be loaded falls back to the placeholder and asks the
                    // user to set it again. The global setting keeps the unusable path.
                    imgLogoS.Source = new BitmapImage(new Uri(@"Resources\logoToReplaceM.png", UriKind.RelativeOrAbsolute));
                    MessageBox.Show("Votre logo a été deplacé, indiquez le nouvel emplacement dans les paramètres.", "Compta Mat : Paramètres", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Writes the record shown in the detail fields. "D" deletes by code, "I" inserts, and any
        /// other value updates by code. Text fields are wrapped in single quotes with inner quotes
        /// doubled, and numeric fields pass through SqlNombre so that valid numbers go in unquoted.
        /// Errors are caught, and the outcome is reported through _manipOk and msgManip, which
        /// callers read right after the call.
        /// </summary>
        public void ManipBenef(string laManip)
        {
            _manipOk = false;
            try
            {
                //Manip BDD
                Conn.ConnectionString = StrConn;
                Conn.Open();
                // The single statement below runs inside this transaction and is committed right
                // after ExecuteNonQuery. A failure before the commit is rolled back in the catch.
                _transact = Conn.BeginTransaction();
                string _sqlString = ""; //Requête SQL
                string _avar;
                //varaibles
                string _CodeBenef = "'" + tbCodeBenef.Text.Replace("'", "''") + "'";
                if (laManip == "D")
                {
                    _sqlString = "delete from tb_Beneficiaire where CodeBenef =" + _CodeBenef;
                    msgManip = "Suppression des données effectuée avec succès!!!";
                }
                else
                {
                    _avar = dpDateCreaBenef.Text;
                    // An empty date picker becomes an unquoted SQL null. Otherwise the picker's
                    // displayed text is sent as a quoted string, and the database converts it to a
                    // date.
                    var _DateCreaBenef = string.IsNullOrEmpty(_avar) ? "null" : "'" + _avar.Replace("'", "''") + "'";
                    var _NomBenef = "'" + tbNomBenef.Text.Replace("'", "''") + "'";
                    var _TypeBenef = "'" + cbTypeBenef.Text.Replace("'", "''") + "'";
                    var _GenreBenef = "'" + cbGenreBenef.Text.Replace("'", "''") + "'";
                    var _StatutBenef = "'" + cbStatutBenef.Text.Replace("'", "''") + "'";
                    var _RaisonSocialBenef = "'" + cbRaisonSocialBenef.Text.Replace("'", "''") + "'";
                    var _PhotoBenef = "'" + tbPhotoBenef.Text.Replace("'", "''") + "'";
                    var _DescripBenef = "'" + tbDescripBenef.Text.Replace("'", "''") + "'";
                    var _BPBenef = "'" + tbBPBenef.Text.Replace("'", "''") + "'";
                    var _VilleBenef = "'" + tbVilleBenef.Text.Replace("'", "''") + "'";
                    var _PaysBenef = "'" + tbPaysBenef.Text.Replace("'", "''") + "'";
                    var _AdresseLocalBenef = "'" + tbAdresseLocalBenef.Text.Replace("'", "''") + "'";
                    var _Tel1Benef = "'" + tbTel1Benef.Text.Replace("'", "''") + "'";
                    var _Tel2Benef = "'" + tbTel2Benef.Text.Replace("'", "''") + "'";
                    var _FaxBenef = "'" + tbFaxBenef.Text.Replace("'", "''") + "'";
                    var _GSMBenef = "'" + tbGSMBenef.Text.Replace("'", "''") + "'";
                    var _EmailBenef = "'" + tbEmailBenef.Text.Replace("'", "''") + "'";
                    var _ReseauBenef = "'" + tbReseauBenef.Text.Replace("'", "''") + "'";
                    var _AdresseLivBenef = "'" + tbAdresseLivBenef.Text.Replace("'", "''") + "'";
                    var _AdresseFactBenef = "'" + tbAdresseFactBenef.Text.Replace("'", "''") + "'";
                    var _ResponsableBenef = "'" + tbResponsableBenef.Text.Replace("'", "''") + "'";
                    var _ContactRespBenef = "'" + tbContactRespBenef.Text.Replace("'", "''") + "'";
                    var _AchatBenef = "'" + tbAchatBenef.Text.Replace("'", "''") + "'";
                    var _ContactAchatBenef = "'" + tbContactAchatBenef.Text.Replace("'", "''") + "'";
                    var _ReceptionBenef = "'" + tbReceptionBenef.Text.Replace("'", "''") + "'";
                    var _ContactRecepBenef = "'" + tbContactRecepBenef.Text.Replace("'", "''") + "'";
                    var _DelegueBenef = "'" + cbDelegueBenef.Text.Replace("'", "''") + "'";
                    // An empty duration becomes 0. Commas are not converted for this field or for
                    // the payment delay and claim fields, so "1,5" fails the invariant-culture
                    // check in SqlNombre and is sent quoted as '1,5'.
                    var _DureLivBenef = tbDureLivBenef.Text; _DureLivBenef = string.IsNullOrEmpty(_DureLivBenef) ? "0" : SqlNombre(_DureLivBenef);
                    var _ObserationsBenef = "'" + tbObserationsBenef.Text.Replace("'", "''") + "'";
                    // Empty payment conditions take the global default varsGlobe._CondiPaie.
                    // Quotes are added only after the default has been chosen.
                    var _CondiPaieBenef = tbCondiPaieBenef.Text.Replace("'", "''"); _CondiPaieBenef = string.IsNullOrEmpty(_CondiPaieBenef) ? varsGlobe._CondiPaie : _CondiPaieBenef; _CondiPaieBenef = "'" + _CondiPaieBenef + "'";
                    var _NIFBenef = "'" + tbNIFBenef.Text.Replace("'", "''") + "'";
                    // Commas become decimal points before the check, so "18,5" is sent as 18.5. An
                    // empty tax takes varsGlobe._ValeurTaxe exactly as stored, unquoted.
                    var _TaxeBenef = tbTaxeBenef.Text.Replace(",", "."); _TaxeBenef = string.IsNullOrEmpty(_TaxeBenef) ? varsGlobe._ValeurTaxe : SqlNombre(_TaxeBenef);
                    // Both discounts get the same comma-to-point conversion, and an empty box
                    // becomes 0.
                    var _RemiseFinBenef = tbRemiseFinBenef.Text.Replace(",", "."); _RemiseFinBenef = string.IsNullOrEmpty(_RemiseFinBenef) ? "0" : SqlNombre(_RemiseFinBenef);
                    var _RemiseComBenef = tbRemiseComBenef.Text.Replace(",", "."); _RemiseComBenef = string.IsNullOrEmpty(_RemiseComBenef) ? "0" : SqlNombre(_RemiseComBenef);
                    var _DelaiPaieBenef = tbDelaiPaieBenef.Text; _DelaiPaieBenef = string.IsNullOrEmpty(_DelaiPaieBenef) ? "0" : SqlNombre(_DelaiPaieBenef);
                    var _ReclamBenef = tbReclamBenef.Text; _ReclamBenef = string.IsNullOrEmpty(_ReclamBenef) ? "0" : SqlNombre(_ReclamBenef);
                    var _RemarquePaieBenef = "'" + tbRemarquePaieBenef.Text.Replace("'", "''") + "'";

                    // Audit stamp made of the user name, ", le " and the current local date and
                    // time. An insert stores it in BenAjouterPar and an update stores it in
                    // BenModifierPar.
                    var _MModif = lesPrivlege._nomUser + ", le " + DateTime.Now;
                    var _MModifPar = "'" + _MModif.Replace("'", "''") + "'";
                    var _BenAjouterPar = "'" + _MModif.Replace("'", "''") + "'";

                    // The insert lists 39 columns and 39 values in the same order. A new field
                    // must be added to both lists at the same position.
                    if (laManip == "I")
                    {
                        _sqlString = "insert into tb_Beneficiaire (" +
                                    "CodeBenef, " +
                                    "DateCreaBenef, " +
                                    "NomBenef, " +
                                    "TypeBenef, " +
                                    "GenreBenef, " +
                                    "StatutBenef, " +
                                    "RaisonSocialBenef, " +
                                    "PhotoBenef, " +
                                    "DescripBenef, " +
                                    "BPBenef, " +
                                    "VilleBenef, " +
                                    "PaysBenef, " +
                                    "AdresseLocalBenef, " +
                                    "Tel1Benef, " +
                                    "Tel2Benef, " +
                                    "FaxBenef, " +
                                    "GSMBenef, " +
                                    "EmailBenef, " +
                                    "ReseauBenef, " +
                                    "AdresseLivBenef, " +
                                    "AdresseFactBenef, " +
                                    "ResponsableBenef, " +
                                    "ContactRespBenef, " +
                                    "AchatBenef, " +
                                    "ContactAchatBenef, " +
                                    "ReceptionBenef, " +
                                    "ContactRecepBenef, " +
                                    "DelegueBenef, " +
                                    "DureLivBenef, " +
                                    "ObserationsBenef, " +
                                    "CondiPaieBenef, " +
                                    "NIFBenef, " +
                                    "TaxeBenef, " +
                                    "RemiseFinBenef, " +
                                    "RemiseComBenef, " +
                                    "DelaiPaieBenef, " +
                                    "ReclamBenef, " +
                                    "RemarquePaieBenef, " +
                                    "BenAjouterPar " +
                                    ") values (" +
                                    _CodeBenef + ", " +
                                    _DateCreaBenef + ", " +
                                    _NomBenef + ", " +
                                    _TypeBenef + ", " +
                                    _GenreBenef + ", " +
                                    _StatutBenef + ", " +
                                    _RaisonSocialBenef + ", " +
                                    _PhotoBenef + ", " +
                                    _DescripBenef + ", " +
                                    _BPBenef + ", " +
                                    _VilleBenef + ", " +
                                    _PaysBenef + ", " +
                                    _AdresseLocalBenef + ", " +
                                    _Tel1Benef + ", " +
                                    _Tel2Benef + ", " +
                                    _FaxBenef + ", " +
                                    _GSMBenef + ", " +
                                    _EmailBenef + ", " +
                                    _ReseauBenef + ", " +
                                    _AdresseLivBenef + ", " +
                                    _AdresseFactBenef + ", " +
                                    _ResponsableBenef + ", " +
                                    _ContactRespBenef + ", " +
                                    _AchatBenef + ", " +
                                    _ContactAchatBenef + ", " +
                                    _ReceptionBenef + ", " +
                                    _ContactRecepBenef + ", " +
                                    _DelegueBenef + ", " +
                                    _DureLivBenef + ", " +
                                    _ObserationsBenef + ", " +
                                    _CondiPaieBenef + ", " +
                                    _NIFBenef + ", " +
                                    _TaxeBenef + ", " +
                                    _RemiseFinBenef + ", " +
                                    _RemiseComBenef + ", " +
                                    _DelaiPaieBenef + ", " +
                                    _ReclamBenef + ", " +
                                    _RemarquePaieBenef + ", " +
                                    _BenAjouterPar + ") ";
                        msgManip = "Ajout des données effectué avec succès!!!";
                    }
                    else
                    {
                        // The update sets every column except the code, which selects the row, and
                        // the creator stamp, which keeps the value written at insert.
                        _sqlString = "update tb_Beneficiaire set " +
                                    "DateCreaBenef =" + _DateCreaBenef + ", " +
                                    "NomBenef =" + _NomBenef + ", " +
                                    "TypeBenef =" + _TypeBenef + ", " +
                                    "GenreBenef =" + _GenreBenef + ", " +
                                    "StatutBenef =" + _StatutBenef + ", " +
                                    "RaisonSocialBenef =" + _RaisonSocialBenef + ", " +
                                    "PhotoBenef =" + _PhotoBenef + ", " +
                                    "DescripBenef =" + _DescripBenef + ", " +
                                    "BPBenef =" + _BPBenef + ", " +
                                    "VilleBenef =" + _VilleBenef + ", " +
                                    "PaysBenef =" + _PaysBenef + ", " +
                                    "AdresseLocalBenef =" + _AdresseLocalBenef + ", " +
                                    "Tel1Benef =" + _Tel1Benef + ", " +
                                    "Tel2Benef =" + _Tel2Benef + ", " +
                                    "FaxBenef =" + _FaxBenef + ", " +
                                    "GSMBenef =" + _GSMBenef + ", " +
                                    "EmailBenef =" + _EmailBenef + ", " +
                                    "ReseauBenef =" + _ReseauBenef + ", " +
                                    "AdresseLivBenef =" + _AdresseLivBenef + ", " +
                                    "AdresseFactBenef =" + _AdresseFactBenef + ", " +
                                    "ResponsableBenef =" + _ResponsableBenef + ", " +
                                    "ContactRespBenef =" + _ContactRespBenef + ", " +
                                    "AchatBenef =" + _AchatBenef + ", " +
                                    "ContactAchatBenef =" + _ContactAchatBenef + ", " +
                                    "ReceptionBenef =" + _ReceptionBenef + ", " +
                                    "ContactRecepBenef =" + _ContactRecepBenef + ", " +
                                    "DelegueBenef =" + _DelegueBenef + ", " +
                                    "DureLivBenef =" + _DureLivBenef + ", " +
                                    "ObserationsBenef =" + _ObserationsBenef + ", " +
                                    "CondiPaieBenef =" + _CondiPaieBenef + ", " +
                                    "NIFBenef =" + _NIFBenef + ", " +
                                    "TaxeBenef =" + _TaxeBenef + ", " +
                                    "RemiseFinBenef =" + _RemiseFinBenef + ", " +
                                    "RemiseComBenef =" + _RemiseComBenef + ", " +
                                    "DelaiPaieBenef =" + _DelaiPaieBenef + ", " +
                                    "ReclamBenef =" + _ReclamBenef + ", " +
                                    "RemarquePaieBenef =" + _RemarquePaieBenef + ", " +
                                    "BenModifierPar =" + _MModifPar +
                                " where CodeBenef =" + _CodeBenef;
                        msgManip = "Mise à jour des données effectuée avec succès!!!";
                    }
                }
                // The command must carry the pending transaction, because OLE DB refuses to run a
                // command on a connection that has an open local transaction unless the command is
                // enlisted in it.
                cd_manip = new OleDbCommand(_sqlString, Conn, _transact);
                cd_manip.ExecuteNonQuery();
                _transact.Commit();
                // The flag is set before the reload, so a reload failure, which ChargerBenef
                // reports on its own, does not turn a committed write into a failure.
                _manipOk = true;
                Conn.Close();
                //rafraichissement des données au grid si ajout ou suppression
                if (laManip != "U")
                {
                    ChargerBenef();
                }
            }
            catch (System.Exception errMsg)
            {
                // After Commit or Rollback a transaction's Connection is null. This check
                // therefore skips finished transactions, for example an earlier one still held in
                // the field when Open itself failed.
                if (_transact != null && _transact.Connection != null) _transact.Rollback();
                Conn.Close();
                msgManip = errMsg.Message;
            }
        }

        //valeur numérique telle quelle, sinon chaîne SQL protégée
        private static string SqlNombre(string _valeur)
        {
            double _nombre;
            return string.IsNullOrEmpty(_valeur) || double.TryParse(_valeur, NumberStyles.Float, CultureInfo.InvariantCulture, out _nombre) ? _valeur : "'" + _valeur.Replace("'", "''") + "'";
        }

        /// <summary>
        /// Fills the history and receivables grids with the exit rows whose CodeBenef equals the
        /// given code, and totals TotalHT for each grid. TotalHT is parsed from text with the
        /// current culture, so an empty TotalHT makes Double.Parse throw, which ends the method and
        /// shows the error. Example: rows of 100 and 250.5 sum to 350.5. The sum is then formatted
        /// with the format string that _getFonct.format builds from it and _decimal.
        /// </summary>
        private void LoadInfoSuvi(string _codeBenef)
        {
            try
            {
                var _infoHisto = from _info in mesSorti.AsEnumerable() where _info.Field<string>("CodeBenef") == _codeBenef select _info;
                dgHistorique.ItemsSource = _infoHisto.AsDataView<DataRow>();
                var _sum = 0.0;
                foreach (DataRow _proHisto in _infoHisto.AsEnumerable<DataRow>())
                {
                    _sum = _sum + Double.Parse(_proHisto["TotalHT"].ToString());
                }
                tbQtTotalVal.Content = _sum.ToString(_getFonct.format(_sum.ToString(), _decimal));

                //charge Crean
                var _infoCrean = from _info in mesCrean.AsEnumerable() where _info.Field<string>("CodeBenef") == _codeBenef select _info;
                dgCreance.ItemsSource = _infoCrean.AsDataView<DataRow>();
                var _sum1 = 0.0;
                foreach (DataRow _proHisto in _infoCrean.AsEnumerable<DataRow>())
                {
                    _sum1 = _sum1 + Double.Parse(_proHisto["TotalHT"].ToString());
                }
                tbQtTotalVal2.Content = _sum1.ToString(_getFonct.format(_sum1.ToString(), _decimal));
            }
            catch (System.Exception errMsg)
            {
                MessageBox.Show(errMsg.Message, "Compta Mat : Info suivi", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Requeries only tb_Beneficiaire with a WHERE clause built from the filter box and the
        /// value box, then rebinds the grid, the panel and the view. With _filtr false, the value
        /// box is cleared and the clause is dropped when _isTous is set. With _filtr true, the
        /// field label maps to a column, the value is uppercased and typed as a date, a number or a
        /// text pattern, and the pending link can join it to the previous clause. It does not reset
        /// dgIndex or refresh the exit tables.
        /// </summary>
        private void ChargerBen(bool _filtr)
        {
            try
            {
                filtre = _filtr;
                var _filtre = cbVariableFiltre.Text;
                // If the strict checkbox is in its indeterminate (null) state, reading Value
                // throws, and the catch shows the message.
                bool _strict = ckbisStrict.IsChecked.Value;
                if (!_filtr)
                {
                    _where = _isTous ? "" : _where;
                    tbValeurFiltre.Text = "";
                    
                }
                else
                {
                    // Captures the old clause before it is reset. With a link pending, " where
                    // VilleBenef like '%PARIS%'" becomes "  VilleBenef like '%PARIS%'" for reuse;
                    // with no link the old clause is discarded.
                    _wher1 = string.IsNullOrEmpty(_andor) ? "" : _where.Replace("where", "");
                    _where = "";
                    var _variable = "";
                    var _critere = "=";
                    // The value is uppercased, so "paris" becomes "PARIS", and quotes are doubled
                    // for the SQL literal. Next, the label is mapped to a column. A label with no
                    // match, such as the "Matière" set by btRecherche, falls through to CodeBenef.
                    var _valeur = tbValeurFiltre.Text.ToUpper().Replace("'", "''");

                    //variables
                    _variable = _filtre == "Bénéficiaire" ? "CodeBenef" : 
                        _filtre == "Type" ? "TypeBenef" : 
                        _filtre == "Genre" ? "GenreBenef" : 
                        _filtre == "Statut" ? "StatutBenef" : 
                        _filtre == "Raison sociale" ? "RaisonSocialBenef" : 
                        _filtre == "Adresse" ? "AdresseLocalBenef" : 
                        _filtre == "Téléphone" ? "Tel1Benef" : 
                        _filtre == "BP" ? "BPBenef" : 
                        _filtre == "Ville" ? "VilleBenef" : 
                        _filtre == "Pays" ? "PaysBenef" : 
                        _filtre == "Email" ? "EmailBenef" : 
                        _filtre == "Réseaux" ? "ReseauBenef" : 
                        _filtre == "Responsable" ? "ResponsableBenef" : 
                        _filtre == "Contact responsable" ? "ContactRespBenef" :
                        _filtre == "Chargé achat" ? "AchatBenef" :
                        _filtre == "Contact chargé achat" ? "ContactAchatBenef" :
                        _filtre == "Réceptionniste" ? "ReceptionBenef" :
                        _filtre == "Contact receptioniste" ? "ContactRecepBenef" :
                        _filtre == "Délégué" ? "DelegueBenef" :
                        _filtre == "Délai livraison" ? "DureLivBenef" :
                        _filtre == "Observations" ? "ObserationsBenef" :
                        _filtre == "Conditions" ? "CondiPaieBenef" :
                        _filtre == "Identifiant fiscal" ? "NIFBenef" :
                        _filtre == "Taxe appliquée" ? "TaxeBenef" :
                        _filtre == "Remise financière" ? "RemiseFinBenef" :
                        _filtre == "Remise commerciale" ? "RemiseComBenef" :
                        _filtre == "Délai paie" ? "DelaiPaieBenef" :
                        _filtre == "Réclamation" ? "ReclamBenef" :
                        _filtre == "Remarques" ? "RemarquePaieBenef" :
                        _filtre == "Date création" ? "Format(DateCreaBenef, 'dd/mm/yyyy')" :
                        _filtre == "Creé Par" ? "BenAjouterPar" :
                        _filtre == "Modifié Par" ? "BenModifierPar" : "CodeBenef";

                    //traitement critère
                    var _verif = _variable;
                    // The raw entry stays in _saisie so its comparison signs can be read later,
                    // while _valeur loses every =, < and >. Example: ">=5" stays ">=5" in _saisie
                    // and becomes "5" in _valeur.
                    var _saisie = _valeur;
                    _valeur = _saisie.Replace("=", "").Replace("<", "").Replace(">", "");
                    
                    // Only the creation-date mapping contains "Date", and its column is wrapped in
                    // Format(..., 'dd/mm/yyyy').
                    if (_verif.Contains("Date"))
                    {
                        DateTime _newDate = DateTime.Today;
                        string _jourP = _valeur;
                        string _moisP = "01";
                        // An entry longer than two characters is parsed as a full date with the
                        // current culture, and today's date is used if parsing fails. The literal
                        // puts the month first and the day second, so "15/03/2024" under a
                        // day-first culture gives "#3/15/2024#". An entry of two characters or
                        // fewer, such as "15", stays in the first slot with "01" in the second
                        // slot and the current year.
                        if (_valeur.Length > 2)
                        {
                            try
                            {
                                _newDate = DateTime.Parse(_valeur);
                            }
                            catch (Exception)
                            {
                                
                            }
                            _jourP = _newDate.Month.ToString();
                            _moisP = _newDate.Day.ToString();
                        }
                        // An empty entry puts the current month in the first slot, so in March it
                        // gives "#3/01/<current year>#".
                        _jourP = string.IsNullOrEmpty(_jourP) ? _newDate.Month.ToString() : _jourP;
                        _valeur = "#" + _jourP + "/" + _moisP + "/" + _newDate.Year + "#";
                    }
                    else if (_verif.ToLower().Contains("remise") || _verif.ToLower().Contains("dure") || _verif.ToLower().Contains("delai") || _verif.ToLower().Contains("reclam") || _verif.ToLower().Contains("taxe"))
                    {
                        // The discount, duration, delay, claim and tax columns accept a comma
                        // decimal, so "18,5" is compared as 18.5 unquoted. An entry that is still
                        // not a number is quoted.
                        _valeur = SqlNombre(_valeur.Replace(",", "."));
                        _critere = "=";
                    }
                    else
                    {
                        // Text columns are compared with like. Strict mode matches the whole value
                        // ('PARIS'); otherwise '%PARIS%' matches the value anywhere in the column.
                        _valeur = _strict ? "'" + _valeur + "'" : "'%" + _valeur + "%'";
                        _critere = " like ";
                    }
                    // A < or > in the entry replaces the operator. ">=5" on the tax column gives
                    // TaxeBenef>=5, and "<3" gives <3. A lone "=" is only stripped, and the type's
                    // default operator is kept.
                    if (_saisie.Contains("<") || _saisie.Contains(">"))
                    {
                        _critere = _saisie.Contains("<") ? "<" : "";
                        _critere = _saisie.Contains(">") ? ">" : _critere;
                        _critere = _critere + (_saisie.Contains("=") ? "=" : "");
                    }
                    
                    //requete sql
                    _where = _variable + _critere + _valeur;
                    // The code, address and phone choices search several columns with like and the
                    // same value, ignoring the operator chosen above. Example: "Bénéficiaire" with
                    // "dup" gives (CodeBenef like '%DUP%' or NomBenef like '%DUP%' or DescripBenef
                    // like '%DUP%').
                    _where = _variable != "CodeBenef" ? _where : "(CodeBenef like " + _valeur + " or NomBenef like " + _valeur + " or DescripBenef like " + _valeur + ")";
                    _where = _variable != "AdresseLocalBenef" ? _where : "(AdresseLocalBenef like " + _valeur + " or AdresseLivBenef like " + _valeur + " or AdresseFactBenef like " + _valeur + ")";
                    _where = _variable != "Tel1Benef" ? _where : "(Tel1Benef like " + _valeur + " or Tel2Benef like " + _valeur + " or FaxBenef like " + _valeur + " or GSMBenef like " + _valeur + ")";
                    // Joins the old and new conditions. With " and " pending, the result is "
                    // where  VilleBenef like '%PARIS%' and PaysBenef like '%FR%'". No parentheses
                    // are added, so chains that mix and with or follow SQL precedence.
                    _where = " where " + _wher1 + _andor + _where;
                    _where = _where.Replace("|", "where");
                }
                // A link applies to one filter only. The next filter starts unlinked unless
                // btMoins or btPlus is clicked again.
                _andor = "";
                string _Query = "select * from tb_Beneficiaire " + _where + " order by CodeBenef";
                //connecte à la base de donnée
                Conn.ConnectionString = StrConn;
                Conn.Open();
                // Only the beneficiary dataset is cleared, so the history and receivables tables
                // stay as the last ChargerBenef loaded them.
                dsBenefBis.Clear();
                MyAdapter.SelectCommand = new OleDbCommand(_Query, Conn);
                MyAdapter.Fill(dsBenefBis, "tb_Benef");
                mesBenef = dsBenefBis.Tables["tb_Benef"];
                Conn.Close();

                //-----Lie les données au Grid
                dgListe.ItemsSource = mesBenef.AsDataView();
                spCorps.DataContext = dgListe.ItemsSource;
                myNav = System.Windows.Data.CollectionViewSource.GetDefaultView(dgListe.ItemsSource);
                lbNbrEnrg.Content = "Enregistrement : " + mesBenef.Rows.Count + " bénéficiaire(s)";
            }
            catch (System.Exception errMsg)
            {
                Conn.Close();
                MessageBox.Show(errMsg.Message, "Compta Mat : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #region Fonctions effet combobox
        /// <summary>
        /// Fills the list the first time the box gets focus; later focuses keep the existing items.
        /// </summary>
        private void cbTypeBenef_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cbTypeBenef.Items.Count <= 0)
                {
                    cbTypeBenef.Items.Clear();
                    cbTypeBenef.Items.Add("Personne morale");
                    cbTypeBenef.Items.Add("Personne physique");
                }
            }
            catch (Exception errMsg)
            {
                System.Windows.MessageBox.Show(errMsg.Message);
            }
        }

        /// <summary>
        /// Same fill-once pattern, with the two genders.
        /// </summary>
        private void cbGenreBenef_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cbGenreBenef.Items.Count <= 0)
                {
                    cbGenreBenef.Items.Clear();
                    cbGenreBenef.Items.Add("Féminin");
                    cbGenreBenef.Items.Add("Masculin");
                }
            }
            catch (Exception errMsg)
            {
                System.Windows.MessageBox.Show(errMsg.Message);
            }
        }

        /// <summary>
        /// Same fill-once pattern, with the five statuses.
        /// </summary>
        private void cbStatutBenef_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cbStatutBenef.Items.Count <= 0)
                {
                    cbStatutBenef.Items.Clear();
                    cbStatutBenef.Items.Add("Platinium");
                    cbStatutBenef.Items.Add("Or");
                    cbStatutBenef.Items.Add("Argent");
                    cbStatutBenef.Items.Add("Bronze");
                    cbStatutBenef.Items.Add("Black list");
                }
            }
            catch (Exception errMsg)
            {
                System.Windows.MessageBox.Show(errMsg.Message);
            }
        }

        /// <summary>
        /// Rebuilt on every focus because the choices depend on the type box. A type text
        /// containing "physi" offers only the private-person entry; any other text, including an
        /// empty one, offers the company forms.
        /// </summary>
        private void cbRaisonSocialBenef_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                cbRaisonSocialBenef.Items.Clear();
                if (cbTypeBenef.Text.Contains("physi"))
                {
                    cbRaisonSocialBenef.Items.Add("PR  : Particulier");
                }
                else
                {
                    cbRaisonSocialBenef.Items.Add("EI  : Entreprise Individuelle");
                    cbRaisonSocialBenef.Items.Add("EURL: Entreprise Unipersonnelle à Responsabilité Limitée");
                    cbRaisonSocialBenef.Items.Add("SARL: Société Anonyme à Responsabilité Limitée");
                    cbRaisonSocialBenef.Items.Add("SA  : Société Anonyme");
                    cbRaisonSocialBenef.Items.Add("GIE : Groupement d'Intérêt Economique");
                    cbRaisonSocialBenef.Items.Add("SEM : Société d'Economie Mixte");
                    cbRaisonSocialBenef.Items.Add("ONG : Organisation Non Gouvernementale");
                    cbRaisonSocialBenef.Items.Add("SCP : Société Civile Professionnelle");
                    cbRaisonSocialBenef.Items.Add("SAS : Société par Action Simplifiée");
                    cbRaisonSocialBenef.Items.Add("SCA : Société en Commandite par Action");
                    cbRaisonSocialBenef.Items.Add("SEL : Société d'Exercice Libéral");
                    cbRaisonSocialBenef.Items.Add("EPIC : ");
                    cbRaisonSocialBenef.Items.Add("OG : Organisation Gouvernementale");
                    cbRaisonSocialBenef.Items.Add("SG : Structure Gouvernementale");
                    cbRaisonSocialBenef.Items.Add("CT : Collectivité Territoriale");
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Effet Détaille Benef
        /// <summary>
        /// Outlines the selected tab. Indexes 0 to 4 map to itAdresse, itReglement, itCreance,
        /// itHisto and itAutres in that order, so reordering the tabs requires updating these
        /// lines.
        /// </summary>
        private void tabDetBenef_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                itAdresse.BorderBrush = tabDetBenef.SelectedIndex == 0 ? Brushes.LightGray : Brushes.Transparent;
                itReglement.BorderBrush = tabDetBenef.SelectedIndex == 1 ? Brushes.LightGray : Brushes.Transparent;
                itCreance.BorderBrush = tabDetBenef.SelectedIndex == 2 ? Brushes.LightGray : Brushes.Transparent;
                itHisto.BorderBrush = tabDetBenef.SelectedIndex == 3 ? Brushes.LightGray : Brushes.Transparent;
                itAutres.BorderBrush = tabDetBenef.SelectedIndex == 4 ? Brushes.LightGray : Brushes.Transparent;
            }
            catch (Exception errMsg)
            {
                System.Windows.MessageBox.Show(errMsg.Message);
            }
        }
        #endregion

        #region Navigations
        /// <summary>
        /// Opens a new, non-modal exits window on each click.
        /// </summary>
        private void btSortie_Click(object sender, RoutedEventArgs e)
        {
            Sortie _form = new Sortie();
            _form.Show();
        }

        /// <summary>
        /// Opens a new, non-modal materials window on each click.
        /// </summary>
        private void btMatiere_Click(object sender, RoutedEventArgs e)
        {
            Matiere _form = new Matiere();
            _form.Show();
        }
        #endregion

        #region Chargement Photo
        /// <summary>
        /// Copies a chosen image into _dossierFichier and stores the path of the copy in the photo
        /// box, which makes tbPhotoBenef_TextChanged display it. When a photo other than the
        /// placeholder is already set, the user confirms the change first. Both branches then run
        /// the same copy steps. The copy's name is a 32-digit GUID, an underscore and the original
        /// file name, so images with the same name do not overwrite each other. The earlier copy is
        /// left in the folder.
        /// </summary>
        private void btPhotoBenef_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //efface l'image
                if (tbPhotoBenef.Text != @"Resources\PhotoM.png")
                {
                    #region efface
                    var _tpM = "Voulez vous changer la photo  ?";
                    MessageBoxResult _rspM = System.Windows.MessageBox.Show(_tpM, "Compta Mat : Photo", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (_rspM == MessageBoxResult.Yes)
                    {
                        OpenFileDialog _openFD = new OpenFileDialog();
                        _openFD.Filter = "Image Files(*.png;*.jpg; *.jpeg; *.gif; *.bmp)|*.png;*.jpg; *.jpeg; *.gif; *.bmp";
                        // Cancelling the dialog leaves the current path unchanged.
                        if (_openFD.ShowDialog() == true)
                        {
                            //si le dossiers destinataires n'existe pas on le crée
                            if (!Directory.Exists(_dossierFichier))
                            {
                                Directory.CreateDirectory(_dossierFichier);
                            }
                            //copie et enregistre l'image dans le dossiers destinataires
                            var _file = _openFD.FileName;
                            var _dest = Path.Combine(_dossierFichier, Guid.NewGuid().ToString("N") + "_" + _openFD.SafeFileName);
                            File.Copy(_file, _dest, true);
                            tbPhotoBenef.Text = _dest;
                        }
                    }
                    #endregion
                }
                else
                {
                    #region charger photo
                    OpenFileDialog _openFD = new OpenFileDialog();
                    _openFD.Filter = "Image Files(*.png;*.jpg; *.jpeg; *.gif; *.bmp)|*.png;*.jpg; *.jpeg; *.gif; *.bmp";
                    if (_openFD.ShowDialog() == true)
                    {
                        //si le dossiers destinataires n'existe pas on le crée
                        if (!Directory.Exists(_dossierFichier))
                        {
                            Directory.CreateDirectory(_dossierFichier);
                        }
                        //copie et enregistre l'image dans le dossiers destinataires
                        var _file = _openFD.FileName;
                        var _dest = Path.Combine(_dossierFichier, Guid.NewGuid().ToString("N") + "_" + _openFD.SafeFileName);
                        File.Copy(_file, _dest, true);
                        tbPhotoBenef.Text = _dest;
                    }
                    #endregion
                }
            }
            catch (System.Exception errMsg)
            {
                MessageBox.Show("Erreur survenue lors du chargement de la photo\n" + errMsg.Message, "Compta Mat : Chargement photo", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Shows the image named by the box each time its text changes, including when the bound
        /// record changes. A path that cannot be loaded falls back to the placeholder image and
        /// shows a warning, but the box text is left as it was.
        /// </summary>
        private void tbPhotoBenef_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                //affiche image
                imgLoaderPhoto.Source = new BitmapImage(new Uri(tbPhotoBenef.Text, UriKind.RelativeOrAbsolute));
            }
            catch (System.Exception)
            {
                imgLoaderPhoto.Source = new BitmapImage(new Uri(@"Resources\PhotoM.png", UriKind.RelativeOrAbsolute));
                MessageBox.Show("La photo a été deplacée, vous devez indiquer le nouvel emplacement pour la liaison", "Compta Mat : Photo", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        #endregion

        //##################################################app bas##################################################

        #region CRUD
        private void btAjout_Click(object sender, RoutedEventArgs e)
        {
            // Moving to the last row puts the last code, in CodeBenef order, into tbCodeBenef, so
            // IncrementNum can derive the next code from it.
            myNav.MoveCurrentToLast();
            string _IncrementNum = _getFonct.IncrementNum(tbCodeBenef.Text);
            // Moving past the last row leaves the view with no current item before the new code is
            // written into the box.
            myNav.MoveCurrentToNext();
            tbCodeBenef.Text = _IncrementNum;
            // The placeholder path means no photo has been chosen yet, which btPhotoBenef_Click
            // checks to skip its confirmation.
            tbPhotoBenef.Text = @"Resources\PhotoM.png";
            dpDateCreaBenef.SelectedDate = DateTime.Today;
            tbNomBenef.Focus();
            // The record is written only when Save is clicked and confirmed, and Save reads this
            // mode to do it.
            codeModif = "I";
            btEnregistrer.IsEnabled = true;
        }

        /// <summary>
        /// Modify only arms Save in update mode. ManipBenef("U") writes the fields, using the code
        /// in tbCodeBenef as the key.
        /// </summary>
        private void btModif_Click(object sender, RoutedEventArgs e)
        {
            //Modif BDD
            codeModif = "U";
            btEnregistrer.IsEnabled = true;
        }

        /// <summary>
        /// Deletes the record whose code is in tbCodeBenef after confirmation. The result box uses
        /// the Information icon for every outcome.
        /// </summary>
        private void btSuppr_Click(object sender, RoutedEventArgs e)
        {
            #region suppression
            var _t = "Voulez vous supprimer l'enregistrement encours ?";
            MessageBoxResult _rsp = System.Windows.MessageBox.Show(_t, "Compta Mat : Suppression", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (_rsp == MessageBoxResult.Yes)
            {
                ManipBenef("D");
                // An error message starting with "Cela" is replaced by a sentence saying the
                // beneficiary is linked in the entries and exits journal. Other messages are shown
                // as they are.
                var _msg = msgManip.StartsWith("Cela") ? "Impossible de supprimer car il est lié dans le journal des entrées et sorties" : msgManip;
                MessageBox.Show(_msg, "Compta Mat : Suppression", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            #endregion
        }

        /// <summary>
        /// Acts on codeModif. "U" asks for confirmation and updates. "I" asks, requires a code and
        /// a name, inserts, and then selects the last row. On success only the Save button is
        /// disabled; codeModif keeps its value.
        /// </summary>
        private void btEnregistrer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (codeModif != "")
                {
                    if (codeModif == "U")
                    {
                        #region modification
                        var _t = "Voulez vous porter les modifications ?";
                        MessageBoxResult _rsp = System.Windows.MessageBox.Show(_t, "Compta Mat : Modification", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (_rsp == MessageBoxResult.Yes)
                        {
                            ManipBenef("U");
                            if (!_manipOk) { MessageBox.Show(msgManip, "Compta Mat : Modification", MessageBoxButton.OK, MessageBoxImage.Error); return; }
                            MessageBox.Show(msgManip, "Compta Mat : Modification", MessageBoxButton.OK, MessageBoxImage.Information);
                            btEnregistrer.IsEnabled = false;
                        }
                        #endregion
                    }
                    if (codeModif == "I")
                    {
                        #region Ajout
                        var _t = "Voulez vous enregistrer ces données ?";
                        MessageBoxResult _rsp = System.Windows.MessageBox.Show(_t, "Compta Mat : Ajout", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (_rsp == MessageBoxResult.Yes)
                        {
                            // Only the code and the name are required. Other fields may be empty
                            // and take the defaults chosen in ManipBenef.
                            if (!string.IsNullOrEmpty(tbCodeBenef.Text) && !string.IsNullOrEmpty(tbNomBenef.Text))
                            {
                                ManipBenef("I");
                                if (!_manipOk) { MessageBox.Show(msgManip, "Compta Mat : Ajout", MessageBoxButton.OK, MessageBoxImage.Error); return; }
                                // The insert's reload leaves the view on the first row, so this
                                // moves to the last row and selects it. That row is the new record
                                // when its code sorts last.
                                myNav.MoveCurrentToLast();
                                dgIndex = dgListe.Items.Count - 1;
                                dgListe.SelectedIndex = dgIndex;
                                MessageBox.Show(msgManip, "Compta Mat : Ajout", MessageBoxButton.OK, MessageBoxImage.Information);
                                btEnregistrer.IsEnabled = false;
                            }
                            else
                            {
                                MessageBox.Show("Le code et la référence sont obligatoires", "Compta Mat : Ajout", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            }
                        }
                        #endregion
                    }
                }
            }
            catch (System.Exception errMsg)
            {
                MessageBox.Show(errMsg.Message, "Compta Mat : Enregistrement données", MessageBoxButton.OK, MessageBoxImage.Error);                
            }
        }

        /// <summary>
        /// Moving back from the first record goes before the first item. The check treats an empty
        /// code or name as having left the list and snaps back to the first record. A current
        /// record with an empty name also triggers it.
        /// </summary>
        private void btPrecedent_Click(object sender, RoutedEventArgs e)
        {
            myNav.MoveCurrentToPrevious();
            if (tbCodeBenef.Text == "" || tbNomBenef.Text == "")
            {
                myNav.MoveCurrentToFirst();
            }
        }

        /// <summary>
        /// Mirror of the previous button: leaving past the end, or reaching a record with an empty
        /// code or name, snaps to the last record.
        /// </summary>
        private void btSuivant_Click(object sender, RoutedEventArgs e)
        {
            myNav.MoveCurrentToNext();
            if (tbCodeBenef.Text == "" || tbNomBenef.Text == "")
            {
                myNav.MoveCurrentToLast();
            }
        }

        /// <summary>
        /// Keeps dgIndex and the view in step with the clicked row. A cleared selection gives -1,
        /// which moves the view before the first item. Errors are ignored.
        /// </summary>
        private void dgListe_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                dgIndex = dgListe.SelectedIndex; myNav.MoveCurrentToPosition(dgIndex);
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Copies the main address into the delivery and billing boxes only when they are empty, so
        /// text already typed there is kept.
        /// </summary>
        private void tbAdresseLocalBenef_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                tbAdresseLivBenef.Text = string.IsNullOrEmpty(tbAdresseLivBenef.Text) ? tbAdresseLocalBenef.Text : tbAdresseLivBenef.Text;
                tbAdresseFactBenef.Text = string.IsNullOrEmpty(tbAdresseFactBenef.Text) ? tbAdresseLocalBenef.Text : tbAdresseFactBenef.Text;
            }
            catch (System.Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Every change of the code, whether from typing, navigation or Add, reloads the history
        /// and receivables for that code.
        /// </summary>
        private void tbCodeBenef_TextChanged(object sender, TextChangedEventArgs e)
        {
            LoadInfoSuvi(tbCodeBenef.Text);
        }

        /// <summary>
        /// Opens a new, non-modal listing window on each click.
        /// </summary>
        private void btListing_Click(object sender, RoutedEventArgs e)
        {
            ListBenef _form = new ListBenef();
            _form.Show();
        }

        #region Filtrer
        /// <summary>
        /// Arms an AND link between the current condition and the next filter. With no condition
        /// active it does nothing. The green background marks the pending link.
        /// </summary>
        private void btMoins_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(_where))
            {
                _andor = " and ";
                btMoins.Background = Brushes.Green;
                btPlus.Background = Brushes.LightGray;
            }
        }

        /// <summary>
        /// Arms an OR link in the same way, and also does nothing when no condition is active.
        /// </summary>
        private void btPlus_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(_where))
            {
                _andor = " or ";
                btPlus.Background = Brushes.Green;
                btMoins.Background = Brushes.LightGray;
            }
        }

        /// <summary>
        /// Fills the field list once. "Tous" comes first and clears the filter through
        /// btFiltrer_Click.
        /// </summary>
        private void cbVariableFiltre_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cbVariableFiltre.Items.Count <= 0)
                {
                    cbVariableFiltre.Items.Add("Tous");
                    cbVariableFiltre.Items.Add("Bénéficiaire");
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
                    cbVariableFiltre.Items.Add("Responsable");
                    cbVariableFiltre.Items.Add("Contact responsable");
                    cbVariableFiltre.Items.Add("Chargé achat");
                    cbVariableFiltre.Items.Add("Contact chargé achat");
                    cbVariableFiltre.Items.Add("Réceptionniste");
                    cbVariableFiltre.Items.Add("Contact receptioniste");
                    cbVariableFiltre.Items.Add("Délégué");
                    cbVariableFiltre.Items.Add("Délai livraison");
                    cbVariableFiltre.Items.Add("Conditions");
                    cbVariableFiltre.Items.Add("Identifiant fiscal");
                    cbVariableFiltre.Items.Add("Taxe appliquée");
                    cbVariableFiltre.Items.Add("Remise financière");
                    cbVariableFiltre.Items.Add("Remise commerciale");
                    cbVariableFiltre.Items.Add("Délai paie");
                    cbVariableFiltre.Items.Add("Réclamation");
                    cbVariableFiltre.Items.Add("Observations");
                    cbVariableFiltre.Items.Add("Remarques");
                    cbVariableFiltre.Items.Add("Date création");
                    cbVariableFiltre.Items.Add("Creé Par");
                    cbVariableFiltre.Items.Add("Modifié Par");
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// "Tous" sets _isTous, so the unfiltered reload drops the clause. Any other choice,
        /// including an empty one, filters, and empty text maps to the CodeBenef default.
        /// </summary>
        private void btFiltrer_Click(object sender, RoutedEventArgs e)
        {
            var _vFiltre = cbVariableFiltre.Text;
            if (_vFiltre != "Tous")
            {
                ChargerBen(true);
            }
            else
            {
                _isTous = true;
                ChargerBen(false);
            }
        }

        /// <summary>
        /// Pressing Enter in the value box runs the filter, the same as clicking the button.
        /// </summary>
        private void tbValeurFiltre_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            //---appel de la fonction onclic du bouton filtrer
            if (e.Key == System.Windows.Input.Key.Return)
            {
                btFiltrer_Click(sender, e);
            }
        }
        #endregion

        #region recherche
        /// <summary>
        /// Quick search: "Matière" matches no entry in ChargerBen's mapping, so it falls through to
        /// CodeBenef and searches the code, name and description for the text in the search box.
        /// That text replaces the value box.
        /// </summary>
        private void btRecherche_Click(object sender, RoutedEventArgs e)
        {
            cbVariableFiltre.Text = "Matière";
            tbValeurFiltre.Text = tbRecherche.Text;
            //---appel de la fonction onclic du bouton filtrer
            btFiltrer_Click(sender, e);
        }

        /// <summary>
        /// Removes the hint text when focus arrives, so typing starts in an empty box.
        /// </summary>
        private void tbRecherche_GotFocus(object sender, RoutedEventArgs e)
        {
            if (tbRecherche.Text.Equals("Votre recherche ici !!!"))
            {
                tbRecherche.Text = "";
            }
        }

        /// <summary>
        /// Puts the hint text back when the box is left empty.
        /// </summary>
        private void tbRecherche_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tbRecherche.Text))
            {
                tbRecherche.Text = "Votre recherche ici !!!";
            }
        }

        /// <summary>
        /// Pressing Enter in the search box runs the quick search.
        /// </summary>
        private void tbRecherche_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                btRecherche_Click(sender, e);
            }
        }

        #endregion
    }
}
