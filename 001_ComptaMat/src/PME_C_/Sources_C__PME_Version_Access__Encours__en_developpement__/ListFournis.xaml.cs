/*
 * Shows the rows of tb_Fournisseur in a grid. The user can filter them by a chosen field and a
 * typed value, join filters with and/or, and save, reload, export or print a chosen set of columns
 * as a named report. ChargerFourn is the one loader: the constructor calls it, and so do the
 * filter button and the reapplying of a saved report. It rebuilds the WHERE clause and refills the
 * grid and the saved-report combo. The clause lives in _where, _wher1 and _andor between calls.
 * The four arrays run parallel to the items of cbSavedSelect. Export, save and print all refer to
 * columns by their index in lstb_choix.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Data.OleDb;
using Microsoft.Windows.Controls;

namespace ComptaMat
{
    /// <summary>
    /// Interaction logic for ListFournis.xaml
    /// </summary>
    public partial class ListFournis : Window
    {
        /// <summary>
        /// _where holds the full " where ..." clause of the last load. _wher1 holds the previous
        /// clause, minus the word where, when a filter is chained. _leschpRap holds the dash-joined
        /// column indexes of a report. _andor holds the connector chosen with btMoins or btPlus,
        /// which the next filtered load uses up.
        /// </summary>
        private string _where = "", _wher1 = "", _leschpRap = "", _andor = "";
        /// <summary>
        /// When _isTous is true, an unfiltered load clears _where. _slechange is set by a selection
        /// change, so that losing focus applies a saved report only once.
        /// </summary>
        private bool filtre = false, _isTous = true, _slechange = false;
        // variable de connection
        private OleDbConnection Conn = new OleDbConnection();
        /// <summary>
        /// This command is reused by the insert and the update in btSaveSelect_Click.
        /// </summary>
        private OleDbCommand cd_manip;
        private OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
        /// <summary>
        /// One DataSet holds both the supplier table and the report table. It is cleared before
        /// each load.
        /// </summary>
        private DataSet dsFournisBis = new DataSet();
        private DataTable mesFournis = new DataTable(), mesRapport = new DataTable();
        /// <summary>
        /// These arrays are indexed like the items of cbSavedSelect and hold ChampsRapport,
        /// TitreRapport, Where1 and Where2 for each saved report.
        /// </summary>
        private string[] lesChamp, lesTitre, lesWere1, lesWere2;
        /// <summary>
        /// Starts at 2 and is replaced by the precision setting in LieParam.
        /// </summary>
        private int _decimal = 2;
        private string StrConn = ConnexionDATA._stringCon;
        private Import_Export _export = new Import_Export();
        private lesFonctions _getFonct = new lesFonctions();
        // l'index dans la combo à indiquer pour charger toutes les données
        private int _allindex = -1;
        // constructeur
        public ListFournis()
        {
            // InitializeComponent must run first, since LieParam and ChargerFourn touch controls.
            // _isTous starts true, so the first load has no filter.
            InitializeComponent();
            LieParam();
            ChargerFourn(false);
        }
        // methode de chargement
        private void ChargerFourn(bool _filtr)
        {
            try
            {
                filtre = _filtr;
                string vari = cbVariableFiltre.Text;
                bool isStr = ckbisStrict.IsChecked.Value;
                #region filtrage
                // An unfiltered load keeps _where only when _isTous is false, which is the case
                // right after a saved report is applied. Otherwise all rows are loaded.
                if (!_filtr)
                {
                    _where = _isTous ? "" : _where;
                    tbValeurFiltre.Text = "";
                }
                else
                {
                    // With a connector pending, the previous clause without its "where" becomes
                    // the prefix of the new condition. Otherwise nothing carries over.
                    _wher1 = string.IsNullOrEmpty(_andor) ? "" : _where.Replace("where", "");
                    _where = "";
                    // Maps the combo label to a column expression, falling back to CodeFournis for
                    // any other label. The value is uppercased and its single quotes are doubled
                    // for the SQL literal. filtrStrict keeps the raw text with its comparison
                    // signs.
                    string txtfiltre = tbValeurFiltre.Text.ToUpper().Replace("'", "''"), nomcolumn = vari == "Fournisseur" ? "CodeFournis" : vari == "Type" ? "TypeFournis" : vari == "Genre" ? "GenreFournis" : vari == "Statut" ? "StatutFournis" : vari == "Raison sociale" ? "RaisonSocialFournis" : vari == "Adresse" ? "AdresseLocalFournis" : vari == "Téléphone" ? "Tel1Fournis" : vari == "BP" ? "BPFournis" : vari == "Ville" ? "VilleFournis" : vari == "Pays" ? "PaysFournis" : vari == "Email" ? "EmailFournis" : vari == "Réseaux" ? "ReseauFournis" : vari == "Site web" ? "WebFournis" : vari == "Responsable" ? "ResponsableFournis" : vari == "Contact responsable" ? "ContactRespFournis" : vari == "Chargé vente" ? "VenteFournis" : vari == "Contact chargé vente" ? "ContactVenteFournis" : vari == "Transitaire" ? "TransitFournis" : vari == "Contact transitaire" ? "ContactTransitFournis" : vari == "Médiateur" ? "MediateurFournis" : vari == "Délai livraison" ? "DureLivFournis" : vari == "Banque" ? "BanqueFournis" : vari == "Observations" ? "ObserationsFournis" : vari == "Date création" ? "Format(DateCreaFournis, 'dd/mm/yyyy')" : vari == "Creé Par" ? "FrnAjouterPar" : vari == "Modifié Par" ? "FrnModifierPar" : "CodeFournis", filtrStrict = txtfiltre, typOper = "=";
                    // Strips the comparison signs from the value, so ">=10" becomes "10".
                    txtfiltre = filtrStrict.Replace("=", "").Replace("<", "").Replace(">", "");
                    // Only the "Date création" expression contains "Date". A value of one or two
                    // characters is taken as a month with day 01 in the current year, so "3" gives
                    // "#3/01/<year>#". Longer text is parsed with DateTime.Parse, and on failure
                    // dt stays today. Empty text gives the current month.
                    if (nomcolumn.Contains("Date"))
                    {
                        DateTime dt = DateTime.Today;
                        string mois = txtfiltre, jour = "01";
                        if (txtfiltre.Length > 2)
                        {
                            try { dt = DateTime.Parse(txtfiltre); }
                            catch (Exception) { }
                            mois = dt.Month.ToString(); jour = dt.Day.ToString();
                        }
                        mois = !string.IsNullOrEmpty(mois) ? mois : dt.Month.ToString();
                        txtfiltre = "#" + mois + "/" + jour + "/" + dt.Year + "#";
                    }
                    else if (nomcolumn.ToLower().Contains("remise") || nomcolumn.ToLower().Contains("dure") || nomcolumn.ToLower().Contains("delai") || nomcolumn.ToLower().Contains("reclam") || nomcolumn.ToLower().Contains("taxe"))
                    {
                        // Of the mapped columns only DureLivFournis matches these words. A comma
                        // becomes a dot, so "2,5" gives "2.5". Text that is not a number throws,
                        // and the outer catch shows the message without reloading the grid.
                        txtfiltre = double.Parse(txtfiltre.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);
                        typOper = "=";
                    }
                    else
                    {
                        // With strict mode the value must match exactly. Otherwise it is wrapped
                        // in % so that like matches any value containing it.
                        txtfiltre = isStr ? "'" + txtfiltre + "'" : "'%" + txtfiltre + "%'";
                        typOper = " like ";
                    }
                    // A sign typed in the value overrides the operator: "<10" gives "<", ">=10"
                    // gives ">=". When both < and > appear, > wins.
                    if (filtrStrict.Contains("<") || filtrStrict.Contains(">"))
                    {
                        typOper = filtrStrict.Contains("<") ? "<" : "";
                        typOper = filtrStrict.Contains(">") ? ">" : typOper;
                        typOper += filtrStrict.Contains("=") ? "=" : "";
                    }
                    // For example Délai livraison with ">=10" gives "DureLivFournis>=10".
                    _where = nomcolumn + typOper + txtfiltre;
                    // These three fields search several columns with like, whatever operator was
                    // chosen. For example "abc" on Fournisseur gives "(CodeFournis like '%ABC%' or
                    // NomFournis like '%ABC%' or DescripFournis like '%ABC%')".
                    _where = nomcolumn != "CodeFournis" ? _where : "(CodeFournis like " + txtfiltre + " or NomFournis like " + txtfiltre + " or DescripFournis like " + txtfiltre + ")";
                    _where = nomcolumn != "AdresseLocalFournis" ? _where : "(AdresseLocalFournis like " + txtfiltre + " or AdresseLivFournis like " + txtfiltre + " or AdresseFactFournis like " + txtfiltre + ")";
                    _where = nomcolumn != "Tel1Fournis" ? _where : "(Tel1Fournis like " + txtfiltre + " or Tel2Fournis like " + txtfiltre + " or FaxFournis like " + txtfiltre + " or GSMFournis like " + txtfiltre + ")";
                    // Chaining Pays after a Ville filter with and gives " where   Ville like '%A%'
                    // and PaysFournis like '%B%'".
                    _where = " where " + _wher1 + _andor + _where;
                    _where = _where.Replace("|", "where");
                }
                // The connector is used by one load only. The next filter starts fresh unless
                // btMoins or btPlus is clicked again.
                _andor = "";
                #endregion
                // requête de la recherche
                string selectString = "select CodeFournis as [Code], NomFournis as [Fournisseur], DescripFournis as [Description], TypeFournis as [Type], GenreFournis as Genre, StatutFournis as Statut, RaisonSocialFournis as [Raison sociale], BPFournis as BP, VilleFournis as Ville, PaysFournis as Pays, AdresseLocalFournis as Adresse, Tel1Fournis as [Téléphone 1], Tel2Fournis as [Téléphone 2], FaxFournis as Fax, GSMFournis as GSM, EmailFournis as Email, ReseauFournis as Réseaux, WebFournis as [Site web], ResponsableFournis as [Responsable], ContactRespFournis as [Contact responsable], VenteFournis as [Chargé vente], ContactVenteFournis as [Contact chargé vente], TransitFournis as Transitaire, ContactTransitFournis as [Contact transitaire], MediateurFournis as Médiateur, DureLivFournis as [Délai livraison], BanqueFournis as Banque, ObserationsFournis as Observations, Format(DateCreaFournis, 'dd/mm/yyyy') as [Date création], FrnAjouterPar as [Creé Par :], FrnModifierPar as [Modifié Par :] from tb_Fournisseur " + _where + " order by CodeFournis";
                // The connection opens for each load and is closed again both on success and in
                // the catch.
                Conn.ConnectionString = StrConn;
                Conn.Open();
                // Clearing first keeps Fill from adding these rows to those of the previous load.
                dsFournisBis.Clear();
                MyAdapter.SelectCommand = new OleDbCommand(selectString, Conn);
                // The column aliases become the grid headers, and also the names that
                // btRapport_Click lists and export and print refer to.
                MyAdapter.Fill(dsFournisBis, "tb_Fournis");
                mesFournis = dsFournisBis.Tables["tb_Fournis"];
                // chargement des rapports
                MyAdapter.SelectCommand = new OleDbCommand("select * from tb_Rapport where Where2 ='frn' order by NomRapport", Conn);
                // Only the report rows tagged 'frn' belong to this window.
                MyAdapter.Fill(dsFournisBis, "tb_Rapport");
                mesRapport = dsFournisBis.Tables["tb_Rapport"];
                Conn.Close();
                dgMouv.ItemsSource = mesFournis.AsDataView();
                int nr = mesRapport.Rows.Count, i = 0;
                lbNbrEnrg.Content = mesFournis.Rows.Count + " enregistrements";
                // The arrays are sized 100 beyond the stored reports, leaving room for reports
                // that SaveSucces adds before the next reload.
                lesChamp = new string[nr + 100]; lesTitre = new string[nr + 100]; lesWere1 = new string[nr + 100]; lesWere2 = new string[nr + 100];
                cbSavedSelect.Items.Clear();
                // The combo items and the array slots are filled in the same order, so a combo
                // index picks the matching report data.
                foreach (DataRow dr in mesRapport.AsEnumerable())
                {
                    cbSavedSelect.Items.Add(dr["NomRapport"].ToString());
                    lesChamp[i] = dr["ChampsRapport"].ToString(); lesTitre[i] = dr["TitreRapport"].ToString();
                    lesWere1[i] = dr["Where1"].ToString(); lesWere2[i] = dr["Where2"].ToString();
                    i++;
                }
                // Changing SelectedIndex raises SelectionChanged, which sets _slechange. Resetting
                // it next keeps the next LostFocus from applying the report again.
                cbSavedSelect.SelectedIndex = _allindex;
                _slechange = false;
            }
            catch (Exception erreur)
            {
                Conn.Close();
                MessageBox.Show(erreur.Message, "Compta Mat : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        /// <summary>
        /// Reads the display settings. If the precision setting fails to parse, the outer catch
        /// drops the error, _decimal stays 2 and the logo is not loaded.
        /// </summary>
        private void LieParam()
        {
            try
            {
                lbDateJour.Content = DateTime.Today;
                _decimal = int.Parse(varsGlobe._PrecisionDeci);
                try 
                {
                    // An empty logo path is replaced by the bundled default and written back to
                    // the global setting.
                    varsGlobe._LogoStruc = string.IsNullOrEmpty(varsGlobe._LogoStruc) ? @"Resources\logoToReplaceM.png" : varsGlobe._LogoStruc;
                    imgLogoS.Source = new BitmapImage(new Uri(varsGlobe._LogoStruc, UriKind.RelativeOrAbsolute)); 
                }
                catch (Exception)
                { 
                    // If the configured logo cannot be loaded, the bundled default is shown and
                    // the user is asked to set the new location.
                    imgLogoS.Source = new BitmapImage(new Uri(@"Resources\logoToReplaceM.png", UriKind.RelativeOrAbsolute));
                    MessageBox.Show("Votre logo a été deplacé, indiquez le nouvel emplacement dans les paramètres.", "Compta Mat : Sortie", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception) { }
        }

        #region filtrage
        /// <summary>
        /// Fills the combo on its first focus only; the count check prevents duplicates on later
        /// focus. The labels must match the strings that ChargerFourn tests.
        /// </summary>
        private void cbVariableFiltre_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cbVariableFiltre.Items.Count <= 0)
                {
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
        /// <summary>
        /// Any other text, including an empty one, runs a filtered load. "Tous" sets _isTous, so
        /// the load also drops a clause restored from a saved report.
        /// </summary>
        private void btFiltrer_Click(object sender, RoutedEventArgs e)
        {
            if (cbVariableFiltre.Text != "Tous")
                ChargerFourn(true);
            else
            {
                _isTous = true;
                ChargerFourn(false);
            }
        }
        private void tbValeurFiltre_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
                this.btFiltrer_Click(sender, e);
        }
        /// <summary>
        /// Arms an and connector only when a filter already exists. The green background marks it
        /// as pending.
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
        /// Same as btMoins_Click, but arms an or connector.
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
        #endregion
        #region Rapport
        /// <summary>
        /// Lists the current column aliases in table order. A list index therefore equals a column
        /// index of mesFournis, which is how export, save and print identify columns.
        /// </summary>
        private void btRapport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                lstb_choix.Items.Clear();
                int lgth = mesFournis.Columns.Count;
                for (int i = 0; i < lgth; i++)
                    lstb_choix.Items.Add(mesFournis.Columns[i].ColumnName);
                _blocListExport.Visibility = System.Windows.Visibility.Visible;
            }
            catch (Exception er)
            {
                MessageBox.Show(er.Message, "Compta Mat : Choix colonne rapport", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        private void btQuitChoixF_Click(object sender, RoutedEventArgs e)
        {
            _blocListExport.Visibility = System.Windows.Visibility.Collapsed;
        }
        /// <summary>
        /// Pressing F5 anywhere in the window enables btEnregistrer.
        /// </summary>
        private void Window_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.F5)
                btEnregistrer.IsEnabled = true;
        }
        /// <summary>
        /// When ckbTous is checked, all columns are exported. Otherwise the selected column indexes
        /// are passed as strings. A null check state makes bool.Parse throw, and the catch reports
        /// it.
        /// </summary>
        private void btValiderExport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!bool.Parse(ckbTous.IsChecked.ToString()))
                {
                    int nvar = lstb_choix.SelectedItems.Count;
                    if (nvar > 0)
                    {
                        string[] tousvar = new string[nvar];
                        int i = 0;
                        // recupre les items selectionné
                        foreach (object ob in lstb_choix.SelectedItems)
                        {
                            // Column names in a DataTable are unique, so IndexOf gives the
                            // column's position.
                            tousvar[i] = lstb_choix.Items.IndexOf(ob).ToString();
                            i++;
                        }
                        _export.Exporter_Exl(mesFournis, bool.Parse(ckbEntete.IsChecked.ToString()), tousvar);
                    }
                    else
                        MessageBox.Show("Vous devriez selectionner au moins une colonne ou cocher sur toutes !!! ", "Compta Mat : Exportation données", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                    _export.Exporter_Exl(mesFournis, bool.Parse(ckbEntete.IsChecked.ToString()));
            }
            catch (Exception erreur)
            {
                MessageBox.Show(erreur.Message);
            }
        }
        /// <summary>
        /// Selecting every item lets save and print see all columns as well.
        /// </summary>
        private void ckb_Checked(object sender, RoutedEventArgs e)
        {
            try { lstb_choix.SelectAll(); }
            catch (Exception erreur) { MessageBox.Show(erreur.Message); }
        }
        /// <summary>
        /// An insert appends the name and fills the matching array slot at the new combo index. An
        /// update only shows the message, and the arrays keep their old values until the next
        /// ChargerFourn.
        /// </summary>
        private void SaveSucces(bool isAjout)
        {
            if (isAjout)
            {
                cbSavedSelect.Items.Add(cbSavedSelect.Text);
                int ix = cbSavedSelect.Items.Count - 1;
                lesChamp[ix] = _leschpRap; lesTitre[ix] = tbTitreRapport.Text; lesWere1[ix] = _where; lesWere2[ix] = _wher1;
            }
            MessageBox.Show("Sauvegarde effectuée avec succès!!", "Compta Mat : Sauvegarde", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
        /// <summary>
        /// Needs a name typed in the combo and at least one selected column.
        /// </summary>
        private void btSaveSelect_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(cbSavedSelect.Text) && lstb_choix.SelectedIndex != -1)
            {
                string typsaly = "Voulez vous sauvegarder cette sélection de rapport ?";
                MessageBoxResult reponse = MessageBox.Show(typsaly, "Compta Mat : Sauvegarde", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (reponse == MessageBoxResult.Yes)
                {
                    // Joins the selected indexes in selection order. Columns 0, 3 and 5 give
                    // "0-3-5"; a single column gives "3" with no dash, which
                    // cbSavedSelect_LostFocus tells apart.
                    _leschpRap = ""; int nselect = lstb_choix.SelectedItems.Count; int tousvar = 0;
                    foreach (object ob in lstb_choix.SelectedItems)
                    {
                        _leschpRap += lstb_choix.Items.IndexOf(ob);
                        _leschpRap += tousvar == nselect - 1 ? "" : "-";
                        tousvar++;
                    }
                    Conn.ConnectionString = StrConn;
                    string sqlsave = "";
                    try
                    {
                        Conn.Open();
                        // OleDb binds ? placeholders by position and ignores the parameter names.
                        // The AddWithValue calls must therefore follow the column order of
                        // tb_Rapport, with Where2 fixed to 'frn'.
                        sqlsave = "insert into tb_Rapport values(?, ?, ?, ?, 'frn');";
                        cd_manip = new OleDbCommand(sqlsave, Conn);
                        cd_manip.Parameters.AddWithValue("@NomRapport", cbSavedSelect.Text.Replace("'", ""));
                        cd_manip.Parameters.AddWithValue("@TitreRapport", tbTitreRapport.Text);
                        cd_manip.Parameters.AddWithValue("@ChampsRapport", _leschpRap);
                        cd_manip.Parameters.AddWithValue("@Where1", _where);
                        cd_manip.ExecuteNonQuery(); Conn.Close();
                        SaveSucces(true);
                    }
                    catch (Exception erreur)
                    {
                        // A duplicate report name is detected by the word "doublon" in the error
                        // text. It turns the save into an update on the connection still open from
                        // the insert attempt. The parameters are added in the order of the ?
                        // marks.
                        if (erreur.Message.ToLower().Contains("doublon"))
                        {
                            try
                            {
                                sqlsave = "update tb_Rapport set ChampsRapport = ?, TitreRapport = ?, Where1 = ? where NomRapport = ? and Where2 ='frn'";
                                cd_manip = new OleDbCommand(sqlsave, Conn);
                                cd_manip.Parameters.AddWithValue("@ChampsRapport", _leschpRap);
                                cd_manip.Parameters.AddWithValue("@TitreRapport", tbTitreRapport.Text);
                                cd_manip.Parameters.AddWithValue("@Where1", _where);
                                cd_manip.Parameters.AddWithValue("@NomRapport", cbSavedSelect.Text.Replace("'", ""));
                                cd_manip.ExecuteNonQuery();
                                SaveSucces(false);
                            }
                            catch (Exception ers) { MessageBox.Show(ers.Message, "Compta Mat : Sauvegarde", MessageBoxButton.OK, MessageBoxImage.Hand); }
                        }
                        else
                            MessageBox.Show(erreur.Message, "Compta Mat : Sauvegarde", MessageBoxButton.OK, MessageBoxImage.Hand);
                        // Closes the connection after either error path; the success path already
                        // closed it.
                        Conn.Close();
                    }
                }
            }
            else
                MessageBox.Show("Une sélection de champs et un nom de sauvegarde est obligatoire avant de sauvegarder...", "Compta Mat : Sauvegarde", MessageBoxButton.OK, MessageBoxImage.Exclamation);

        }
        /// <summary>
        /// Applies a saved report only after a selection change, when the combo loses focus. It
        /// restores the title, the clause and the selected columns, then reloads with _isTous false
        /// so that ChargerFourn keeps the restored _where.
        /// </summary>
        private void cbSavedSelect_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_slechange && cbSavedSelect.SelectedIndex != -1)
                {
                    // Clears the selection before marking the saved columns.
                    lstb_choix.SelectedIndex = -1;
                    int selct = cbSavedSelect.SelectedIndex; string vhr = lesChamp[selct];
                    tbTitreRapport.Text = lesTitre[selct]; _where = lesWere1[selct]; _wher1 = lesWere2[selct];
                    // ChargerFourn re-selects this index after the reload.
                    _allindex = selct;
                    // "0-3-5" adds items 0, 3 and 5, and "3" sets index 3. If the column list has
                    // not been filled by btRapport_Click, GetItemAt throws and the catch shows the
                    // message.
                    if (vhr.Contains("-"))
                    {
                        var lgd = vhr.Split('-');
                        foreach (string str in lgd)
                        {
                            selct = int.Parse(str.ToString());
                            lstb_choix.SelectedItems.Add(lstb_choix.Items.GetItemAt(selct).ToString());
                        }
                    }
                    else
                    {
                        selct = int.Parse(vhr); lstb_choix.SelectedIndex = selct;
                    }
                    _slechange = false;
                    _isTous = false;
                    ChargerFourn(false);
                }
            }
            catch (Exception erreur)
            {
                MessageBox.Show(erreur.Message, "GRH-Salaire+ : Load Sauvegarde", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        /// <summary>
        /// Only sets the flag; the report is applied in cbSavedSelect_LostFocus.
        /// </summary>
        private void cbSavedSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _slechange = true;
        }
        /// <summary>
        /// Gathers the selected column indexes. toutchp becomes 1 when column 1, the Fournisseur
        /// alias, is among them.
        /// </summary>
        private void btImprimerSelect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PrintDialog pd = new PrintDialog();
                List<int> selc = new List<int>();
                int toutchp = 0, i = 0;
                foreach (object ob in lstb_choix.SelectedItems)
                {
                    i = lstb_choix.Items.IndexOf(ob);
                    selc.Add(i);
                    if (i == 1)
                        toutchp = 1;
                }
                if (selc.Count > 0)
                {
                    if (ckbPays.IsChecked.Value)
                        pd.PrintTicket.PageOrientation = System.Printing.PageOrientation.Landscape;//paysage
                    // impression
                    int nbCopie = 1;
                    // When the automatic-print setting is "true" or "1", printing goes to the
                    // dialog's default printer with no prompt. Otherwise the user confirms and
                    // then chooses in the print dialog. nbCopie is 1, so each loop runs once.
                    if (varsGlobe._isImpAuto.ToLower() == "true" || varsGlobe._isImpAuto == "1")
                    {
                        FlowDocument doc = _export.documentImpressionDataGrid(imgLogoS, tbTitreRapport.Text, mesFournis, selc, toutchp, ckbPays.IsChecked.Value, lbBack); doc.Name = "ImprimeIMP";
                        var paginatorSource = doc as IDocumentPaginatorSource;
                        for (int x = 0; x < nbCopie; x++)
                            pd.PrintDocument(paginatorSource.DocumentPaginator, "IMP_" + cbSavedSelect.Text);
                    }
                    else
                    {
                        string typimp = "Voulez vous imprimer ?";
                        MessageBoxResult reponse = MessageBox.Show(typimp, "Compta Mat : Impression", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (reponse == MessageBoxResult.Yes)
                        {
                            if (pd.ShowDialog() == true)
                            {
                                FlowDocument doc = _export.documentImpressionDataGrid(imgLogoS, tbTitreRapport.Text, mesFournis, selc, toutchp, ckbPays.IsChecked.Value, lbBack); doc.Name = "ImprimeIMP";
                                var paginatorSource = doc as IDocumentPaginatorSource;
                                for (int x = 0; x < nbCopie; x++)
                                    pd.PrintDocument(paginatorSource.DocumentPaginator, "IMP_" + cbSavedSelect.Text);
                            }
                        }
                    }
                }
                else
                    MessageBox.Show("Vous devriez selectionner au moins une colonne ou cocher sur toutes !!! ", "Compta Mat : Impression", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            catch (Exception erreur)
            {
                MessageBox.Show(erreur.Message, "Compta Mat : Impression", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        #endregion
    }
}
