/*
 * Shows beneficiary records from an OLE DB database in a grid and lets the user filter them, save
 * and reload report selections, export them to Excel and print them. ChargerBen builds a SELECT
 * from the shared filter state (_where, _wher1, _andor, _isTous). It fills one DataSet with the
 * beneficiaries and with the saved reports tagged 'ben', binds the grid and rebuilds the parallel
 * arrays behind the saved-report combo. The AND and OR buttons set _andor so that the next filter
 * is joined to the current condition. A saved report restores a column selection and a
 * where-clause into the same fields before the grid is reloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Data;
using System.Data.OleDb;
using System.Windows.Controls.Primitives;


namespace ComptaMat
{
    #region listbenef 
    /// <summary>
    /// Logique d'interaction pour ListBenef.xaml
    /// </summary>
    public partial class ListBenef : Window
    {
        /// <summary>
        /// Shared by every load and save; each operation sets ConnectionString, opens the
        /// connection and closes it again.
        /// </summary>
        OleDbConnection Conn = new OleDbConnection();
        OleDbCommand cd_manip;
        OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
        /// <summary>
        /// Holds two tables, "tb_Benef" and "tb_Rapport", refilled by every ChargerBen call.
        /// </summary>
        DataSet dsBenefBis = new DataSet();
        DataTable mesBenef = new DataTable();
        DataTable mesRapport = new DataTable();
        string StrConn = ConnexionDATA._stringCon;
        /// <summary>
        /// Set in LieParam from the global decimal precision setting.
        /// </summary>
        private int _decimal = 2;
        private bool filtre;
        /// <summary>
        /// Current WHERE text, including its leading " where " keyword, or empty for no filter;
        /// stored as Where1 when a report is saved.
        /// </summary>
        private string _where = "";
        /// <summary>
        /// Previous condition with the word "where" removed, kept when a new filter is chained with
        /// and/or; stored in lesWere2 for a newly saved report.
        /// </summary>
        private string _wher1 = "";
        /// <summary>
        /// " and " or " or " from btMoins/btPlus; used by the next filtered load only, because
        /// ChargerBen resets it to empty every time.
        /// </summary>
        private string _andor = "";
        /// <summary>
        /// When true, an unfiltered load drops _where; set false after a saved report is loaded so
        /// its stored filter survives the reload.
        /// </summary>
        private bool _isTous = true;
        /// <summary>
        /// Parallel arrays indexed like cbSavedSelect items: the column-index list, title, Where1
        /// and Where2 of each saved report.
        /// </summary>
        private string[] lesChamp,lesTitre,lesWere1,lesWere2;
        private string _leschpRap = "";
        /// <summary>
        /// Index of the last saved report loaded; ChargerBen reselects it in the combo after each
        /// reload, -1 meaning none.
        /// </summary>
        private int _allindex = -1;
        /// <summary>
        /// Set by SelectionChanged so LostFocus applies a saved report only after the user really
        /// changed the choice.
        /// </summary>
        private bool _slechange = false;
        //fonctions
        lesFonctions _getFonct = new lesFonctions();
        Import_Export _export = new Import_Export();

        public ListBenef()
        {
            InitializeComponent();
            LieParam();
            // Initial load with no filter; _isTous is still true here, so the whole table is
            // shown.
            ChargerBen(false);
        }

        //Gere filtre et rapport,..
        /// <summary>
        /// Chargement des données en dataTable pour la liste des beneficiaires
        /// </summary>
        private void ChargerBen(bool _filtr)
        {
            try
            {
                // Records whether the current grid content is filtered.
                filtre = _filtr;
                //variables
                string _2type = cbVariableFiltre.Text;
                bool _strict = ckbisStrict.IsChecked.Value;
                string _champ, _value, _operS, _valeurSaisie;

                // Unfiltered load: _where is cleared unless a saved report has just set _isTous to
                // false, and the value box is emptied.
                if (!_filtr)
                {
                    _where = _isTous ? "" : _where;
                    tbValeurFiltre.Text = "";
                }
                else 
                {
                    // When chaining, the previous clause loses every "where" and becomes the left
                    // side, e.g. " where Ville like '%A%'" becomes "  Ville like '%A%'"; with no
                    // and/or chosen it is dropped.
                    _wher1 = string.IsNullOrEmpty(_andor) ? "" : _where.Replace("where", "");
                    _where = "";
                    // Uppercases the value and doubles single quotes inside the quoted literal;
                    // the label is then mapped to its column, unknown or empty labels falling back
                    // to CodeBenef and "Date création" mapping to a Format() expression.
                    _value = tbValeurFiltre.Text.ToUpper().Replace("'", "''");

                    //filtrage par une variable
                    _champ = _2type == "Bénéficiaire" ? "CodeBenef" : _2type == "Type" ? "TypeBenef" :
                        _2type == "Genre" ? "GenreBenef" : _2type == "Statut" ? "StatutBenef" :
                        _2type == "Raison sociale" ? "RaisonSocialBenef" : _2type == "Adresse" ? "AdresseLocalBenef" :
                        _2type == "Téléphone" ? "Tel1Benef" : _2type == "BP" ? "BPBenef" :
                        _2type == "Ville" ? "VilleBenef" : _2type == "Pays" ? "PaysBenef" : _2type == "Email" ? "EmailBenef" :
                        _2type == "Réseaux" ? "ReseauBenef" : _2type == "Responsable" ? "ResponsableBenef" :
                        _2type == "Contact responsable" ? "ContactRespBenef" : _2type == "Chargé achat" ? "AchatBenef" :
                        _2type == "Contact chargé achat" ? "ContactAchatBenef" : _2type == "Réceptionniste" ? "ReceptionBenef" :
                        _2type == "Contact receptioniste" ? "ContactRecepBenef" : _2type == "Délégué" ? "DelegueBenef" :
                        _2type == "Délai livraison" ? "DureLivBenef" : _2type == "Observations" ? "ObserationsBenef" :
                        _2type == "Conditions" ? "CondiPaieBenef" : _2type == "Identifiant fiscal" ? "NIFBenef" :
                        _2type == "Taxe appliquée" ? "TaxeBenef" : _2type == "Remise financière" ? "RemiseFinBenef" :
                        _2type == "Remise commerciale" ? "RemiseComBenef" : _2type == "Délai paie" ? "DelaiPaieBenef" :
                        _2type == "Réclamation" ? "ReclamBenef" : _2type == "Remarques" ? "RemarquePaieBenef" :
                        _2type == "Date création" ? "Format(DateCreaBenef, 'dd/mm/yyyy')" : _2type == "Creé Par" ? "BenAjouterPar" :
                        _2type == "Modifié Par" ? "BenModifierPar" : "CodeBenef";
                    // The raw input keeps any comparison signs for the operator check below, while
                    // _value has =, < and > removed.
                    _valeurSaisie = _value;
                    _operS = "=";
                    _value = _valeurSaisie.Replace("=", "").Replace("<", "").Replace(">", "");

                    // Only the Date création expression contains "Date". Up to two characters are
                    // read as a month, so "3" gives #3/01/<current year>#; longer text is parsed
                    // as a date, today's values being kept when parsing fails; empty input uses
                    // today's month and day 01.
                    if (_champ.Contains("Date"))
                    {
                        DateTime _toDay = DateTime.Today;
                        string _mois = _value, _jour = "01";
                        if (_value.Length > 2)
                        {
                            try
                            {
                                _toDay = DateTime.Parse(_value);
                            }
                            catch (Exception) { }
                            _mois = _toDay.Month.ToString();
                            _jour = _toDay.Day.ToString();
                        }
                        _mois = _mois == "" ? _toDay.Month.ToString() : _mois;
                        // Jet date literals are written between # signs in month/day/year order.
                        _value = "#" + _mois + "/" + _jour + "/" + _toDay.Year + "#";

                    }
                    else if (_champ.ToLower().Contains("remise") || _champ.ToLower().Contains("dure") 
                        || _champ.ToLower().Contains("delai") || _champ.ToLower().Contains("reclam")
                        || _champ.ToLower().Contains("taxe"))
                    {
                        _value = _value.Replace(",", ".");
                        _value = new string(_value.Where(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
                        _operS = "=";
                    }
                    else
                    {
                        // Text columns use like; strict mode matches the whole value, otherwise %
                        // on both sides matches it anywhere, e.g. abc gives '%ABC%'.
                        _value = _strict ? "'" + _value + "'" : "'%" + _value + "%'";
                        _operS = " like ";
                    }

                    // Signs typed in the raw input override the operator: "<" gives <, ">" takes
                    // precedence over "<", and any "=" is appended, so ">=5" gives >=. This also
                    // replaces like on text columns.
                    if (_valeurSaisie.Contains("<") || _valeurSaisie.Contains(">"))
                    {
                        _operS = _valeurSaisie.Contains("<") ? "<" : "";
                        _operS = _valeurSaisie.Contains(">") ? ">" : _operS;
                        _operS += _valeurSaisie.Contains("=") ? "=" : "";
                    }

                    _where = _champ + _operS + _value;
                    // Code, address and phone searches always use like across several related
                    // columns, whatever operator was chosen above.
                    _where = _champ != "CodeBenef" ? _where : "(CodeBenef like " + _value + " or NomBenef like " + _value + " or DescripBenef like " + _value + ")";
                    _where = _champ != "AdresseLocalBenef" ? _where : "(" + "AdresseLocalBenef like " + _value + " or AdresseLivBenef like " + _value + " or AdresseFactBenef like " + _value + ")";
                    _where = _champ != "Tel1Benef" ? _where : "(" + "Tel1Benef like " + _value + " or Tel2Benef like " + _value + " or FaxBenef like " + _value + " or GSMBenef like " + _value + ")";
                    // Example: previous " where Ville like '%A%'", _andor " and ", new "Pays like
                    // '%B%'" gives " where   Ville like '%A%' and Pays like '%B%'".
                    _where = " where " + _wher1 + _andor + _where;
                    _where = _where.Replace("|", "where");
                }
                // Reset after every load, so a later filter replaces the condition unless AND or
                // OR is clicked again first.
                _andor = "";

                // The aliases become grid headers and the column names offered for export and
                // reports; saved reports store positions in this column order, so reordering the
                // select changes what saved reports show.
                string _req = "select CodeBenef as [Code], NomBenef as [Bénéficiaire], DescripBenef as [Description], TypeBenef as [Type], GenreBenef as Genre, StatutBenef as Statut, RaisonSocialBenef as [Raison sociale], BPBenef as BP, VilleBenef as Ville, PaysBenef as Pays, AdresseLocalBenef as Adresse, Tel1Benef as [Téléphone 1], Tel2Benef as [Téléphone 2], FaxBenef as Fax, GSMBenef as GSM, EmailBenef as Email, ReseauBenef as Réseaux, AdresseLivBenef as [Adresse livraison], AdresseFactBenef as [Adresse facturation], ResponsableBenef as [Responsable], ContactRespBenef as [Contact responsable], AchatBenef as [Chargé achat],  ContactAchatBenef as [Contact chargé achat], ReceptionBenef as Réceptionniste, ContactRecepBenef as [Contact receptioniste], DelegueBenef as Délégué, DureLivBenef as [Délai livraison], CondiPaieBenef as [Conditions], NIFBenef as [Identifiant fiscal], TaxeBenef as [Taxe appliquée], RemiseFinBenef as [Remise financière], RemiseComBenef as [Remise commerciale], DelaiPaieBenef as [Délai paie], ReclamBenef as Réclamation, RemarquePaieBenef as [Remarques], ObserationsBenef as Observations, Format(DateCreaBenef, 'dd/mm/yyyy') as [Date création], BenAjouterPar as [Creé Par :], BenModifierPar as [Modifié Par :] from tb_Beneficiaire " + _where + " order by CodeBenef";
                Conn.ConnectionString = StrConn;
                Conn.Open();
                // Clear removes the rows of both tables so the refill does not append to the
                // previous result.
                dsBenefBis.Clear(); 
                //chargement des bénéficiaires
                MyAdapter.SelectCommand = new OleDbCommand(_req, Conn);
                MyAdapter.Fill(dsBenefBis, "tb_Benef");
                mesBenef = dsBenefBis.Tables["tb_Benef"];
                //chargement des rapports déja crées
                MyAdapter.SelectCommand = new OleDbCommand("select * from tb_Rapport where Where2 ='ben' order by NomRapport", Conn);
                MyAdapter.Fill(dsBenefBis, "tb_Rapport");
                mesRapport = dsBenefBis.Tables["tb_Rapport"];
                // Closed before binding; the catch below also closes it if any step fails.
                Conn.Close();

                dgMouv.ItemsSource = mesBenef.AsDataView();
                // Shows the row count of the current result.
                lbNbrEnrg.Content = mesBenef.Rows.Count + " enregistrements";

                //chargement des rapports
                int _incrt = mesRapport.Rows.Count;
                // Sized to the report count plus 100, leaving room for reports that SaveSucces
                // appends before the next reload.
                lesChamp = new string[_incrt + 100];
                lesTitre = new string[_incrt + 100];
                lesWere1 = new string[_incrt + 100];
                lesWere2 = new string[_incrt + 100];
                cbSavedSelect.Items.Clear();
                _incrt = 0;

                // Filled in the same order as the combo items, so a combo index addresses the
                // matching array entries.
                foreach (DataRow _lgn in mesRapport.AsEnumerable())
                {
                    cbSavedSelect.Items.Add(_lgn["NomRapport"].ToString());
                    lesChamp[_incrt] = _lgn["ChampsRapport"].ToString();
                    lesTitre[_incrt] = _lgn["TitreRapport"].ToString();
                    lesWere1[_incrt] = _lgn["Where1"].ToString();
                    lesWere2[_incrt] = _lgn["Where2"].ToString();
                    _incrt++;
                }
                // Reselecting raises SelectionChanged and sets _slechange, so it is reset on the
                // next line to stop LostFocus from reapplying the report.
                cbSavedSelect.SelectedIndex = _allindex;
                _slechange = false;//par securite
            }
            catch (Exception ex)
            {
                // Closing an already closed OleDbConnection does nothing, so this is valid
                // wherever the failure happened.
                Conn.Close();
                MessageBox.Show(ex.Message, "Compta Mat : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }


        /// <summary>
        /// chargement des paramètres systeme
        /// </summary>
        private void LieParam()
        {
            try
            {
                //mise à jour de la date du jour
                lbDateJour.Content = DateTime.Today;

                //mise à jour des parametres
                _decimal = int.Parse(varsGlobe._PrecisionDeci);
                //chargement du logo
                try
                {
                    // An empty logo path is replaced by the bundled image and written back to the
                    // global setting.
                    varsGlobe._LogoStruc = string.IsNullOrEmpty(varsGlobe._LogoStruc) ? "Resources\\logoToReplaceM.png" : varsGlobe._LogoStruc;
                    imgLogoS.Source = new BitmapImage(new Uri(varsGlobe._LogoStruc, UriKind.RelativeOrAbsolute));
                }
                catch (Exception)
                {
                    // Falls back to the bundled image when the configured logo cannot be loaded.
                    imgLogoS.Source = new BitmapImage(new Uri("Resources\\logoToReplaceM.png", UriKind.RelativeOrAbsolute));
                    MessageBox.Show("Votre logo a été deplacé, indiquez le nouvel emplacement dans les paramètres.", "Compta Mat : Sortie", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception)
            {
            }
        }

        //les actions:liées au filtre 
        private void cbVariableFiltre_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Filled only on first focus; each label must match a string in ChargerBen's
                // mapping, and "Tous" is handled by btFiltrer_Click.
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
            catch (Exception)
            {}
        }

        
        private void btFiltrer_Click(object sender, RoutedEventArgs e)
        {
            // "Tous" sets _isTous so any restored report filter is dropped and the full list is
            // reloaded; every other label runs a filtered load.
            if (cbVariableFiltre.Text != "Tous")
            {
                ChargerBen(true);
            }
            else
            {
                _isTous = true;
                ChargerBen(false);
            }
        }

        private void tbValeurFiltre_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Enter in the value box runs the same filter as the button.
            if (e.Key == Key.Return)
            {
                btFiltrer_Click(sender, e);
            }
        }

        private void btMoins_Click(object sender, RoutedEventArgs e)
        {
            // AND can only be chosen once a condition exists; the green button shows the active
            // choice, used by the next filter.
            if (!string.IsNullOrEmpty(_where))
            {
                _andor = " and ";
                btMoins.Background = Brushes.Green;
                btPlus.Background = Brushes.LightGray;
            }
        }

        private void btPlus_Click(object sender, RoutedEventArgs e)
        {
            // Same as btMoins_Click but joins the next filter with OR.
            if (!string.IsNullOrEmpty(_where))
            {
                _andor = " or ";
                btPlus.Background = Brushes.Green;
                btMoins.Background = Brushes.LightGray;
            }
        }

        #region Export et rapports 
        private void btRapport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Rebuilt from the current column names so list positions equal mesBenef column
                // indexes.
                lstb_choix.Items.Clear();
                int _nbChmp = mesBenef.Columns.Count;
                for (int i = 0; i < _nbChmp; i++)
                {
                    lstb_choix.Items.Add(mesBenef.Columns[i].ColumnName);
                }
                _blocListExport.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Compta Mat : Choix colonne rapport", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void btQuitChoixF_Click(object sender, RoutedEventArgs e)
        {
            _blocListExport.Visibility = Visibility.Hidden;
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F5)
            {
                // F5 anywhere in the window enables the save button.
                btEnregistrer.IsEnabled = true;
            }
        }

        private void btValiderExport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unless "all columns" is checked, only the selected list entries are exported.
                if(!(bool.Parse(ckbTous.IsChecked.ToString())))
                {
                    int _nbrlistSelc = lstb_choix.SelectedItems.Count;
                    if (_nbrlistSelc > 0)
                    {
                        string[] _tbIndx = new string[_nbrlistSelc];
                        int _idx = 0;

                        foreach (object item in lstb_choix.SelectedItems)
                        {
                            // Indexes are gathered in selection order and passed as strings.
                            _tbIndx[_idx] = (lstb_choix.Items.IndexOf(item)).ToString();
                            _idx++;
                        }

                        _export.Exporter_Exl(mesBenef, bool.Parse(ckbEntete.IsChecked.ToString()), _tbIndx);
                    }
                    else
                    {
                        MessageBox.Show("Vous devriez selectionner au moins une colonne ou cocher sur toutes !!! ", "Compta Mat : Exportation données", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                else
                {
                    // No index array means all columns of mesBenef.
                    _export.Exporter_Exl(mesBenef, bool.Parse(ckbEntete.IsChecked.ToString()));
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void ckb_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checking "all" selects every column entry in the list.
                lstb_choix.SelectAll();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Sauvegarde de la selection pour export
        /// </summary>
        private void SaveSucces(bool isAjout)
        {
            // Only a new insert adds an entry; index Count-1 lines up with the arrays because they
            // were filled in combo order.
            if (isAjout)
            {
                //ajout des variables dans le combox
                cbSavedSelect.Items.Add(cbSavedSelect.Text);
                int _idx = cbSavedSelect.Items.Count - 1;

                lesChamp[_idx] = _leschpRap;
                lesTitre[_idx] = tbTitreRapport.Text;
                lesWere1[_idx] = _where;
                lesWere2[_idx] = _wher1;
            }
            MessageBox.Show("Sauvegarde effectuée avec succès!!", "Compta Mat : Sauvegarde", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void btSaveSelect_Click(object sender, RoutedEventArgs e)
        {
            // Needs a report name typed in the combo and at least one chosen column.
            if (!(string.IsNullOrEmpty(cbSavedSelect.Text)) && lstb_choix.SelectedIndex != -1)
            {
                string _reponse = "Voulez vous sauvegarder cette sélection de rapport ?";
                MessageBoxResult mBR = MessageBox.Show(_reponse, "Compta Mat : Sauvegarde", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (mBR == MessageBoxResult.Yes)
                {
                    //recuperationd des index des elements à sauvegarder
                    _leschpRap = "";
                    int _nbLstSel = lstb_choix.SelectedItems.Count;
                    int _idx = 0;
                    foreach (object item in lstb_choix.SelectedItems)
                    {
                        // Builds the column list in selection order, e.g. indexes 0, 3 and 7 give
                        // "0-3-7"; one column gives "4" with no dash, a case that
                        // cbSavedSelect_LostFocus handles.
                        _leschpRap += lstb_choix.Items.IndexOf(item);
                        _leschpRap += _idx == _nbLstSel - 1 ? "" : "-";
                        _idx++;
                    }

                    Conn.ConnectionString = StrConn;
                    {
                        string msg = "";

                        try
                        {
                            Conn.Open();
                            // OLE DB binds ? placeholders by position, so the AddWithValue calls
                            // must stay in placeholder order; their names are not used for
                            // binding.
                            msg = "insert into tb_Rapport values(?, ?, ?, ?, 'ben');";
                            cd_manip = new OleDbCommand(msg, Conn);
                            // Single quotes are removed from the report name both here and in the
                            // update.
                            cd_manip.Parameters.AddWithValue("@NomRapport", cbSavedSelect.Text.Replace("'", ""));
                            cd_manip.Parameters.AddWithValue("@TitreRapport", tbTitreRapport.Text);
                            cd_manip.Parameters.AddWithValue("@ChampsRapport", _leschpRap);
                            cd_manip.Parameters.AddWithValue("@Where1", _where);
                            cd_manip.ExecuteNonQuery();
                            Conn.Close();
                            //confimer la validation
                            SaveSucces(true);
                        }
                        catch (Exception ex)
                        {
                            // An insert error whose message mentions "doublon" is taken to mean
                            // the name already exists, and the row with that name and tag 'ben' is
                            // updated instead.
                            if (ex.Message.ToLower().Contains("doublon"))
                            {
                                try
                                {
                                    //update
                                    msg = "update tb_Rapport set ChampsRapport = ?, " +
                        "TitreRapport = ?, " +
                        "Where1 = ? where NomRapport = ? and Where2 ='" + "ben'";
                                    // Runs on the connection still open from the failed insert;
                                    // parameter order matches the four placeholders.
                                    cd_manip = new OleDbCommand(msg, Conn);
                                    cd_manip.Parameters.AddWithValue("@ChampsRapport", _leschpRap);
                                    cd_manip.Parameters.AddWithValue("@TitreRapport", tbTitreRapport.Text);
                                    cd_manip.Parameters.AddWithValue("@Where1", _where);
                                    cd_manip.Parameters.AddWithValue("@NomRapport", cbSavedSelect.Text.Replace("'", ""));
                                    cd_manip.ExecuteNonQuery();
                                    // The combo already holds this name, so only the confirmation
                                    // is shown.
                                    SaveSucces(false);
                                }
                                catch (Exception exm)
                                {
                                    MessageBox.Show(exm.Message, "Compta Mat : Sauvegarde", MessageBoxButton.OK, MessageBoxImage.Hand);
                                }
                            }
                            else
                            {
                                MessageBox.Show(ex.Message, "Compta Mat : Sauvegarde", MessageBoxButton.OK, MessageBoxImage.Hand);
                            }
                            // Closes the connection after the update or error path.
                            Conn.Close();
                        }
                    }
                }
            }
            else 
            {
                MessageBox.Show("Une sélection de champs et un nom de sauvegarde est obligatoire avant de sauvegarder...", "Compta Mat : Sauvegarde", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void cbSavedSelect_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Acts only after a real selection change: it restores the title and both where
                // strings and remembers the index for later reloads.
                if (_slechange && cbSavedSelect.SelectedIndex != -1)
                {
                    // Clears the previous column selection before the saved one is applied.
                    lstb_choix.SelectedIndex = -1;
                    int _x = cbSavedSelect.SelectedIndex;
                    string _affch = lesChamp[_x];
                    tbTitreRapport.Text = lesTitre[_x];
                    _where = lesWere1[_x];
                    _wher1 = lesWere2[_x];
                    _allindex = _x;

                    // "0-3-7" adds the entries at 0, 3 and 7 to the selection; a single number
                    // selects that one entry.
                    if (_affch.Contains("-"))
                    {
                        var _2affh = _affch.Split('-');
                        foreach (string item in _2affh)
                        {
                            _x = int.Parse(item.ToString());
                            lstb_choix.SelectedItems.Add(lstb_choix.Items.GetItemAt(_x).ToString());
                        }
                    }
                    else
                    {
                        _x = int.Parse(_affch);
                        lstb_choix.SelectedIndex = _x;
                    }
                    _slechange = false;
                    // Keeps the restored _where during this unfiltered reload, so the grid shows
                    // the saved report's rows.
                    _isTous = false;
                    ChargerBen(false);
                }
            }
            catch (Exception ex)
            {
                // A non-numeric or out-of-range stored index ends up here.
                MessageBox.Show(ex.Message, "GRH-Salaire+ : Load Sauvegarde", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void cbSavedSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _slechange = true;
        }

        /// <summary>
        /// Impression du rapport
        /// </summary>
        private void btImprimerSelect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<int> _indexImp = new List<int>();
                int _ptdress = 0;
                int _idxI = 0;
                foreach (object item in lstb_choix.SelectedItems)
                {
                    // Collects the position of each selected column; position 1, the Bénéficiaire
                    // column, also sets the flag passed to the print builder.
                    _idxI = lstb_choix.Items.IndexOf(item);
                    _indexImp.Add(_idxI);
                    if (_idxI == 1)
                        _ptdress = 1;
                }
                if (_indexImp.Count > 0)
                {
                    PrintDialog dial = new PrintDialog();
                    // The checkbox switches the print ticket to landscape.
                    if (ckbPays.IsChecked.Value)
                        dial.PrintTicket.PageOrientation = System.Printing.PageOrientation.Landscape;

                    // One copy is printed per request.
                    int _nbCpY = 1;
                    // With automatic printing set to "true" or "1", the document goes straight to
                    // the dialog's default printer with no dialog; otherwise the user confirms and
                    // then picks a printer.
                    if (varsGlobe._isImpAuto.ToLower() == "true" || varsGlobe._isImpAuto == "1")
                    {
                        FlowDocument f1 = _export.documentImpressionDataGrid(imgLogoS, tbTitreRapport.Text, mesBenef, _indexImp, _ptdress, ckbPays.IsChecked.Value, lbBack);
                        f1.Name = "ImprimeIMP";
                        IDocumentPaginatorSource idps0 = f1;
                        for (int i = 0; i < _nbCpY; i++)
                        {
                            // The job name is "IMP_" followed by the saved report name from the
                            // combo.
                            dial.PrintDocument(idps0.DocumentPaginator, "IMP_" + cbSavedSelect.Text);
                        }
                    }
                    else
                    {
                        string _reponse = "Voulez vous imprimer ?";
                        MessageBoxResult mBR = MessageBox.Show(_reponse, "Compta Mat : Impression", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (mBR == MessageBoxResult.Yes)
                        {
                            if (dial.ShowDialog() == true)
                            {
                                FlowDocument f1 = _export.documentImpressionDataGrid(imgLogoS, tbTitreRapport.Text, mesBenef, _indexImp, _ptdress, ckbPays.IsChecked.Value, lbBack);
                                f1.Name = "ImprimeIMP";
                                IDocumentPaginatorSource idps0 = f1;
                                for (int i = 0; i < _nbCpY; i++)
                                {
                                    dial.PrintDocument(idps0.DocumentPaginator, "IMP_" + cbSavedSelect.Text);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Printing needs at least one selected column.
                    MessageBox.Show("Vous devriez selectionner au moins une colonne ou cocher sur toutes !!! ", "Compta Mat : Impression", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Compta Mat : Impression", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        #endregion
    }

    #endregion
}
