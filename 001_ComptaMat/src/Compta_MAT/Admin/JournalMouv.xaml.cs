/*
 * Drives the stock-movement journal window. A filter variable and value go to ChargerJournal, and
 * one or two grouping variables go to GroupPar. Export, report column choice and printing then
 * work on the ltbGroupage list box when the grouping panel gGroupage is visible, and on the
 * mesMouv table otherwise. Report selections are stored in tb_Rapport and mirrored in the parallel
 * arrays lesChamp, lesTitre, lesWere1 and lesWere2, indexed by position in cbSavedSelect; picking
 * one reloads the journal when the combo box loses focus. Printing goes straight to the default
 * printer when varsGlobe._isImpAuto is "true" or "1", and otherwise only after a confirmation and
 * a print dialog.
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

using System.Data.OleDb;
using System.Data;
using System.Windows.Controls.Primitives;
using System.Printing;

namespace ComptaMat
{
    /// <summary>
    /// Logique d'interaction pour JournalMouv.xaml
    /// </summary>
    public partial class JournalMouv : Window
    {
        #region Méthode privée

        /// <summary>
        /// Sets up the header, the decimal precision, the rights-dependent button and the logo. The
        /// outer catch swallows any failure, so an exception at one step silently skips every step
        /// after it.
        /// </summary>
        private void LieParam()
        {
            try 
	        {
                lbDateJour.Content = DateTime.Today;
                // int.Parse throws on non-numeric text, and the outer catch then absorbs it; in
                // that case the button enablement and the logo below are never set.
                _decimal = int.Parse(varsGlobe._PrecisionDeci);

                // The select-all encoded button works only for users whose privileges allow
                // modification.
                btChkEncode.IsEnabled = lesPrivlege._isAccesModif;       


                try
                {
                    // An empty logo path is replaced by the bundled placeholder and written back
                    // to varsGlobe._LogoStruc, so later readers of the setting also get the
                    // placeholder.
                    varsGlobe._LogoStruc = string.IsNullOrEmpty(varsGlobe._LogoStruc) ? @"Resources\logoToReplaceM.png" : varsGlobe._LogoStruc;
                    // RelativeOrAbsolute accepts both the bundled relative resource path and an
                    // absolute file path chosen in the settings.
                    imgLogoS.Source = new BitmapImage(new Uri(varsGlobe._LogoStruc, UriKind.RelativeOrAbsolute));
                }
                catch (Exception) 
                {
                    // If loading the configured image throws, the placeholder is shown instead and
                    // the user is asked to point the settings at the logo's new location.
                    imgLogoS.Source = new BitmapImage(new Uri(@"Resources\logoToReplaceM.png", UriKind.RelativeOrAbsolute));
                    MessageBox.Show("Votre logo a été deplacé, indiquez le nouvel emplacement dans les paramètres.", "Compta Mat : Sortie",MessageBoxButton.OK, MessageBoxImage.Information);
                }

                 

	        }
	        catch (Exception)
	        {
	 
	        }
        }
        #endregion

        #region Evenements des controles

        /// <summary>
        /// Remplissage de la liste des variables de filtrage
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbVariableFiltre_GotFocus(object sender, RoutedEventArgs e)
        {
            try 
	        {
                // The list is filled lazily on the first focus, and the Count check stops later
                // focus events from adding the entries again. "Tous" comes first because
                // btFiltrer_Click treats it as "no filter".
                if (cbVariableFiltre.Items.Count <= 0)
                {
                    cbVariableFiltre.Items.Add("Tous");
                    cbVariableFiltre.Items.Add("Exercice");
                    cbVariableFiltre.Items.Add("Semestre");
                    cbVariableFiltre.Items.Add("Trimestre");
                    cbVariableFiltre.Items.Add("Mois");
                    cbVariableFiltre.Items.Add("Date");
                    cbVariableFiltre.Items.Add("Type mouvement");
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
                    cbVariableFiltre.Items.Add("Bénéficiaire");
                    cbVariableFiltre.Items.Add("Fournisseur");
                    cbVariableFiltre.Items.Add("Intermediaire");
                    cbVariableFiltre.Items.Add("Quantité avant");
                    cbVariableFiltre.Items.Add("Quantité entrée");
                    cbVariableFiltre.Items.Add("Quantité sortie");
                    cbVariableFiltre.Items.Add("Quantité après");
                    cbVariableFiltre.Items.Add("Prix unitaire");
                    cbVariableFiltre.Items.Add("Remise");
                    cbVariableFiltre.Items.Add("Valeur entrée");
                    cbVariableFiltre.Items.Add("valeur sortie");
                    cbVariableFiltre.Items.Add("Fait Par");
                }
	        }
	        catch (Exception)
	        {
	 
	        }
        }
        /// <summary>
        /// Evenement de clic sur le bouton filtrée
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btFiltrer_Click(object sender, RoutedEventArgs e)
        {
            
            // Any text other than "Tous", including an empty one, takes the filtered path
            // ChargerJournal(true). "Tous" sets _isTous before calling ChargerJournal(false); the
            // filtered path leaves _isTous as it was.
            if (cbVariableFiltre.Text != "Tous")
            {
                ChargerJournal(true);
            }
            else
            {
                _isTous = true;
                ChargerJournal(false);
            }
        }
        
        /// <summary>
        /// Evenement de relaché de touche dans la textBox de valeur à filtrer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbValeurFiltre_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Pressing Enter in the value box runs the same path as the filter button;
            // KeyEventArgs is passed on as the RoutedEventArgs that the handler expects.
            if (e.Key == Key.Return)
            {
                btFiltrer_Click(sender, e);
            }
        }
        /// <summary>
        /// Evenement lors de la réception de focus de le combobox du premier variable du groupage
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbVariableGroupe1_GotFocus(object sender, RoutedEventArgs e)
        {
            try 
	        {
                // This list is filled lazily like the filter list but holds only 19 entries. It
                // has "Type" where the filter list has "Type mouvement", and it leaves out form,
                // packaging, material type, the quantity, price, discount and value entries, and
                // "Fait Par".
                if (cbVariableGroupe1.Items.Count <= 0 )
                {
                    cbVariableGroupe1.Items.Add("Exercice");
                    cbVariableGroupe1.Items.Add("Semestre");
                    cbVariableGroupe1.Items.Add("Trimestre");
                    cbVariableGroupe1.Items.Add("Mois");
                    cbVariableGroupe1.Items.Add("Date");
                    cbVariableGroupe1.Items.Add("Type");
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
                    cbVariableGroupe1.Items.Add("Bénéficiaire");
                    cbVariableGroupe1.Items.Add("Fournisseur");
                    cbVariableGroupe1.Items.Add("Intermediaire");
                }
	        }
	        catch (Exception)
	        {
	 
	        }
        }
        /// <summary>
        /// Evenement lors de la réception de focus de le combobox du deuxième variable du groupage
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbVariableGroupe2_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The list is rebuilt on every focus so that it always excludes whatever the first
                // grouping variable currently shows. For example, with "Mois" as the first choice,
                // the second list gets the other 18 entries. If the first box was never focused,
                // it has no items and this list stays empty.
                cbVariableGroupe2.Items.Clear();
                foreach (object le in cbVariableGroupe1.Items)
                {
                    if (le.ToString() != cbVariableGroupe1.Text)
                    {
                        cbVariableGroupe2.Items.Add(le.ToString());
                    }
                }

            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Evenement donnant l'ordre de grouper les données
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btGroupe_Click(object sender, RoutedEventArgs e)
        {
            // The displayed texts are passed as they are, so a second variable that was never
            // chosen arrives as an empty string.
            GroupPar(cbVariableGroupe1.Text, cbVariableGroupe2.Text);
        }
        /// <summary>
        /// Evenement de clic sur le butoin ET
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btMoins_Click(object sender, RoutedEventArgs e)
        {
            // The AND connector can be chosen only once _where holds a condition; before that, the
            // click does nothing. The green background marks the active connector and the other
            // button goes back to grey.
            if (!string.IsNullOrEmpty(_where))
            {
                _andor = " and ";
                btMoins.Background = Brushes.Green;
                btPlus.Background = Brushes.LightGray; 
            }
        }
        /// <summary>
        /// Evenement de clic sur le bouton OU
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btPlus_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(_where))
            {
                // Mirror of the AND button: it stores " or " as the connector and swaps the
                // colours.
                _andor = " or ";
                btPlus.Background = Brushes.Green;
                btMoins.Background = Brushes.LightGray;
            }
        }
        /// <summary>
        /// Evenement fermant la fenetre du groupage
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btQuitGroupage_Click(object sender, RoutedEventArgs e)
        {
            // Hiding the grouping panel also closes the column-choice panel. Because export and
            // print test gGroupage.Visibility, they switch back to mesMouv afterwards.
            gGroupage.Visibility = Visibility.Hidden;
            btQuitChoixF_Click(sender,e);
        }
        /// <summary>
        /// Evenement exportant les groupes produits 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btExpGroupage_Click(object sender, RoutedEventArgs e)
        {
            // Exports the whole grouped list with no column restriction.
            _export.Exporter_ListBox(ltbGroupage, lbGroupage);
        }
        /// <summary>
        /// Evenement ajoutant la liste de choix de champ pour le rapport
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btRapport_Click(object sender, RoutedEventArgs e)
        {
            try 
	        {
                // The list is cleared first so columns from the other mode don't linger. The
                // position of each entry becomes the column index used by export, save and print.
                lstb_choix.Items.Clear();
                if (gGroupage.Visibility == Visibility.Visible)
                {
                    // The first item of ltbGroupage is read as the header row: a WrapPanel whose
                    // Label contents are the column titles. An empty grouped list makes Items[0]
                    // throw, and the catch shows the message.
                    WrapPanel lst = ltbGroupage.Items[0] as WrapPanel;
                    foreach (object le in lst.Children)
                    {
                        Label lb = le as Label;
                        lstb_choix.Items.Add(lb.Content.ToString());
                    }
                }
                else
                {
                    // Without grouping, the entries are the column names of mesMouv in table
                    // order, so a list position equals a column index in mesMouv.
                    for (int dc = 0, l = mesMouv.Columns.Count;dc < l; dc++)
                    {
                        lstb_choix.Items.Add(mesMouv.Columns[dc].ColumnName);
                    }
                }
                
                // The panel is shown only after the list is filled; a failure above leaves it
                // closed.
                _blocListExport.Visibility = Visibility.Visible;
               
	        }
	        catch (Exception ss)
	        {
                MessageBox.Show(ss.Message, "Compta Mat : Choix colonne rapport", MessageBoxButton.OK, MessageBoxImage.Error);
	        }
        }
        /// <summary>
        /// Evrenement fermant le blocLstExport
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btQuitChoixF_Click(object sender, RoutedEventArgs e)
        {
            _blocListExport.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Evenement de relachement de touche dans la fenetre de tout genre
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // F5 anywhere in the window unlocks the save button, which is the only route to
            // UpdateEncodage in this window.
            if (e.Key == Key.F5)
            {
                btEnregistrer.IsEnabled = true;
            }
        }
        /// <summary>
        /// Evenement de clic sur le bouton d'enregistrement
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btEnregistrer_Click(object sender, RoutedEventArgs e)
        {
            string msg = "Voulez vous valider les encodages ?";
            MessageBoxResult dr = MessageBox.Show(msg, "Compta Mat : Mise à jour encodage", MessageBoxButton.YesNo, MessageBoxImage.Question);
            // UpdateEncodage runs only on an explicit Yes; No leaves the ticks only in the grid.
            if (dr == MessageBoxResult.Yes)
            {
                UpdateEncodage();
            }
        }
        /// <summary>
        /// Evenement de clic sur le check Tous du check encodage
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btChkEncode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string strColName = "Encodé";
                // The checkbox state is copied to the "Encodé" column of every row that the grid
                // currently lists. The values stay in the rows and are not written to the database
                // here.
                bool lecheck = ckbChkEncode.IsChecked.Value;
                dgMouv.Items.Refresh();

                // The cast assumes the grid is bound to a DataView. Any other kind of item makes
                // the loop throw, and the catch shows the message.
                foreach (DataRowView dr in dgMouv.ItemsSource)
                {
                    dr[strColName] = lecheck;
                }
            }
            catch (Exception ss)
            {

                MessageBox.Show(ss.Message);
            }
        }
        /// <summary>
        /// Evenement d'export des colonnes choisies
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btValiderExport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // bool.Parse reads the nullable checkbox state as text. When "Tous" is unchecked,
                // only the selected columns are exported.
                if (!bool.Parse(ckbTous.IsChecked.ToString()))
                {
                    int lgth = lstb_choix.SelectedItems.Count;
                    if (lgth > 0)
	                {
                        // Each selected entry is turned into its position in lstb_choix as a
                        // string; for example, the 1st and 4th entries give "0" and "3". IndexOf
                        // returns the first equal entry, so two columns with the same name both
                        // map to the first one's index.
                        string[] lestindex = new string[lgth];
                        int i = 0;
                        foreach (object lstitm in lstb_choix.SelectedItems)
                        {
                            lestindex[i] = (lstb_choix.Items.IndexOf(lstitm)).ToString();
                            
                            i++;
                        }
                        // While the grouping panel is visible, the grouped list is exported;
                        // otherwise the mesMouv table is exported, with the header option taken
                        // from ckbEntete.
                        if (gGroupage.Visibility == Visibility.Visible)
                        {
                            _export.Exporter_ListBox(ltbGroupage, lbGroupage, lestindex);
                        }
                        else
                        {
                            _export.Exporter_Exl(mesMouv, bool.Parse(ckbEntete.IsChecked.ToString()), lestindex);
                        }
	                }
                    else
                    {
                        MessageBox.Show("Vous devriez selectionner au moins une colonne ou cocher sur toutes !!! ", "Compta Mat : Exportation données", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                else
                {
                    // Same source choice as above, but with every column.
                    if (gGroupage.Visibility == Visibility.Visible)
                    {
                        _export.Exporter_ListBox(ltbGroupage, lbGroupage);
                    }
                    else
                    {
                        _export.Exporter_Exl(mesMouv, bool.Parse(ckbEntete.IsChecked.ToString()));
                    }
                }
                
            }
            catch (Exception ss)
            {

                MessageBox.Show(ss.Message);
            }
        }
        /// <summary>
        /// Evenement appliquant le tout lors du choix de CheckBox tous
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ckb_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Selecting everything matters mainly for printing, which reads SelectedItems;
                // export with "Tous" checked ignores the selection.
                lstb_choix.SelectAll();
            }
            catch (Exception ss)
            {

                MessageBox.Show(ss.Message);
            }
        }
        /// <summary>
        /// Methode appelée ver la fin de l'enregistrement d'une sauvegarde
        /// </summary>
        /// <param name="isAjout"></param>
        private void SaveSucces(bool isAjout)
        {
            // After a fresh insert, the name is appended to cbSavedSelect and the parallel arrays
            // are filled at the new last position, so a combo index and an array index point to
            // the same save. After an update, the arrays keep the values they already had.
            if (isAjout)
            {
                cbSavedSelect.Items.Add(cbSavedSelect.Text);
                // For example, with 3 saved entries the new one lands at index 3. The arrays must
                // already be larger than that index, or the assignment throws.
                int newCapa = cbSavedSelect.Items.Count - 1;

                lesChamp[newCapa] = _leschpRap;
                lesTitre[newCapa] = tbTitreRapport.Text;
                lesWere1[newCapa] = _where;
                // lesWere2 receives _wher1, while the database row stores the constant 'mouv' in
                // its last column.
                lesWere2[newCapa] = _wher1;
            }

            
            MessageBox.Show("Sauvegarde effectuée avec succès!!", "Compta Mat : Sauvegarde", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        /// <summary>
        /// Evenement de sauvegarde des champs choisis par l'utilisateur
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btSaveSelect_Click(object sender, RoutedEventArgs e)
        {
            // Saving needs both a name in cbSavedSelect and at least one selected column;
            // otherwise the warning below is shown.
            if (!string.IsNullOrEmpty(cbSavedSelect.Text) && lstb_choix.SelectedIndex != -1)
            {
                string msg = "Voulez vous sauvegarder cette sélection de rapport ?";
                MessageBoxResult dr = MessageBox.Show(msg, "Compta Mat : Sauvegarde", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (dr == MessageBoxResult.Yes)
                {
                    // The selected positions are joined with dashes. For example, entries 2, 5 and
                    // 7 give "2-5-7", and a single column gives just "2", a case that
                    // cbSavedSelect_LostFocus handles separately.
                    _leschpRap = "";
                    int i = 0, l = lstb_choix.SelectedItems.Count;
                    foreach (object chps in lstb_choix.SelectedItems)
                    {
                        _leschpRap += lstb_choix.Items.IndexOf(chps);
                        _leschpRap += i == (l - 1) ? "" : "-";
                        i++;
                    }

                    Conn.ConnectionString = StrConn;
                    string str = "";
                    
                    try
                    {
                        Conn.Open();
                        // OLE DB matches ? placeholders by position and ignores parameter names,
                        // so the Add order must be name, title, fields, then _where, with 'mouv'
                        // fixed as the fifth value. Quotes are removed from the name before it is
                        // stored.
                        str = "insert into tb_Rapport values(?, ?, ?, ?, 'mouv');";
                        cd_manip = new OleDbCommand(str, Conn);
                        cd_manip.Parameters.AddWithValue("@nom", cbSavedSelect.Text.Replace("'", ""));
                        cd_manip.Parameters.AddWithValue("@titre", tbTitreRapport.Text);
                        cd_manip.Parameters.AddWithValue("@champs", _leschpRap);
                        cd_manip.Parameters.AddWithValue("@where1", _where);
                        cd_manip.ExecuteNonQuery();
                        Conn.Close();
                        SaveSucces(true);
                    }
                    catch (Exception ss)
                    {
                        // A failure message containing "doublon" is taken to mean the name already
                        // exists, and that name's 'mouv' row is updated instead. The connection
                        // has not been closed yet on this path, so the update runs on the
                        // still-open Conn.
                        if (ss.Message.ToLower().Contains("doublon"))
                        {
                            try
                            {
                                // The parameters follow the placeholder order: fields, title,
                                // where, name.
                                str = "update tb_Rapport set ChampsRapport = ?, TitreRapport = ?, Where1 = ? where NomRapport = ? and Where2 ='mouv'";
                                cd_manip = new OleDbCommand(str, Conn);
                                cd_manip.Parameters.AddWithValue("@champs", _leschpRap);
                                cd_manip.Parameters.AddWithValue("@titre", tbTitreRapport.Text);
                                cd_manip.Parameters.AddWithValue("@where1", _where);
                                cd_manip.Parameters.AddWithValue("@nom", cbSavedSelect.Text);
                                cd_manip.ExecuteNonQuery();
                                SaveSucces(false);
                            }
                            catch (Exception sn)
                            {
                                MessageBox.Show(sn.Message, "Compta Mat : Sauvegarde", MessageBoxButton.OK, MessageBoxImage.Error);
                            }                            
                        }
                        else
                        {
                            MessageBox.Show(ss.Message, "Compta Mat : Sauvegarde", MessageBoxButton.OK, MessageBoxImage.Error); 
                        }
                        // The connection is closed after every failure branch; the success branch
                        // closes it before SaveSucces.
                        Conn.Close();
                    }
                }
            }
            else
            {
                MessageBox.Show("Une sélection de champs et un nom de sauvegarde est obligatoire avant de sauvegarder...", "Compta Mat : Sauvegarde", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        /// <summary>
        /// Evenement quittant le lst des sauvegardes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbSavedSelect_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The load runs only if a new selection was made since the last load, as flagged
                // by SelectionChanged. Simply leaving the box does not reload the journal again.
                if (_slechange && cbSavedSelect.SelectedIndex != -1)
                {
                    // Clears the current column choice before the saved columns are re-selected.
                    lstb_choix.SelectedIndex = -1;

                    int curIndex = cbSavedSelect.SelectedIndex;

                    // The arrays are indexed by combo position, the same layout that SaveSucces
                    // writes.
                    string lchp = lesChamp[curIndex];
                    tbTitreRapport.Text = lesTitre[curIndex];
                    _where = lesWere1[curIndex];
                    _wher1 = lesWere2[curIndex];
                    _allindex = curIndex;

                    // Dash-joined indexes are re-selected one by one through their item values;
                    // for example, "2-5-7" selects entries 2, 5 and 7. A single index such as "4"
                    // is set through SelectedIndex. The indexes refer to the current contents of
                    // lstb_choix, and an index out of range throws into the catch.
                    if (lchp.Contains("-"))
                    {
                        string[] items = lchp.Split('-');
                        foreach (string index in items)
                        {
                            curIndex = int.Parse(index.ToString());
                            lstb_choix.SelectedItems.Add(lstb_choix.Items.GetItemAt(curIndex).ToString());
                        }
                    }
                    else
                    {
                        curIndex = int.Parse(lchp);
                        lstb_choix.SelectedIndex = curIndex;
                    }

                    // The flags are reset first so the reload is not repeated on the next loss of
                    // focus. The restored _where and _wher1 are in place before
                    // ChargerJournal(false) runs.
                    _slechange = false;
                    _isTous = false;
                    ChargerJournal(false);
                }
            }
            catch (Exception ss)
            {
                MessageBox.Show(ss.Message, "GRH-Salaire+ : Load Sauvegarde", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Evenement de choix de rapport sauvegardé.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbSavedSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This only marks that a choice was made; the actual load waits for LostFocus.
            _slechange = true;
        }
        /// <summary>
        /// Evenement d'impression du journal
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btImpJournal_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PrintDialog pd = new PrintDialog();
                // The journal always prints in landscape.
                pd.PrintTicket.PageOrientation = PageOrientation.Landscape;

                // With ndoc at 1, each print loop runs exactly once.
                int ndoc = 1;
                // Automatic mode accepts "true" in any letter case or "1". It skips both the
                // question and the print dialog and prints to the default queue.
                if (varsGlobe._isImpAuto.ToLower() == "true" || varsGlobe._isImpAuto == "1")
                {
                    FlowDocument docF = documentImpressionJournal();
                    docF.Name = "ImprimeJournal";
                    IDocumentPaginatorSource idpSource = docF;
                    for (int i = 0; i < ndoc; i++)
                    {
                        // The job name ends with today's date in the current culture's short
                        // format.
                        pd.PrintDocument(idpSource.DocumentPaginator, "IMPJournal_ES_" + DateTime.Today.ToShortDateString());
                    }                    
                }
                else
                {
                    string msg = "Voulez vous imprimer ?";
                    MessageBoxResult dr = MessageBox.Show(msg, "Compta Mat : Impression", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (dr == MessageBoxResult.Yes)
                    {
                        // The document is built only after the print dialog is confirmed, so
                        // cancelling builds nothing.
                        if (pd.ShowDialog() == true)
                        {
                            FlowDocument docF = documentImpressionJournal();
                            docF.Name = "ImprimeJournal";
                            IDocumentPaginatorSource idpSource = docF;
                            for (int i = 0; i < ndoc; i++)
                            {
                                pd.PrintDocument(idpSource.DocumentPaginator, "IMPJournal_ES_" + DateTime.Today.ToShortDateString());
                            }
                        }
                    }
                }
            }
            catch (Exception ss)
            {

                MessageBox.Show(ss.Message, "Compta Mat : Impression", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Evenement d'impression des fiches : lance l'évènement de filtrage par matière et de groupage par date
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btImpFiche_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Prints one stock sheet for each distinct material code in mesMouv.
                string leCode = "", laRef = "";
                List<string> lstCode = new List<string>();
                List<string> lstRef = new List<string>();

                PrintDialog pd = new PrintDialog();

                // Groups the rows of mesMouv by "Code" in sorted order and takes Code and
                // Référence from the first row of each group. For example, rows with codes B, A, B
                // give A and then B, each with its first row's reference.
                var _rmatgpby = from mat in mesMouv.AsEnumerable() orderby mat.Field<String>("Code")
                                group mat by mat.Field<String>("Code") into _rsul
                                select new { LeCode = _rsul.ElementAt(0)["Code"], LeNom = _rsul.ElementAt(0)["Référence"] };

                // The codes and references are copied into lists before the loop, so the loop
                // works from a fixed set whatever the filtering inside it does to the window.
                foreach (var le in _rmatgpby.AsEnumerable())
                {
                    lstCode.Add(le.LeCode.ToString());
                    lstRef.Add(le.LeNom.ToString());
                }

                int ind = 0;

                // Each pass drives the window's own handlers: it filters on "Matière" with the
                // code, groups by "Date", then prints a sheet titled "code | reference". The
                // filter and grouping of the last code stay on screen afterwards.
                foreach (string Cd in lstCode)
                {
                    leCode = Cd;
                    laRef = lstRef[ind];
                    ind++;

                    cbVariableFiltre.Text = "Matière";
                    tbValeurFiltre.Text = leCode;
                    btFiltrer_Click(sender, e);

                    cbVariableGroupe1.Text = "Date";
                    btGroupe_Click(sender, e);

                    // A new print dialog is created for each sheet. In confirm mode, the user is
                    // asked once per code.
                    pd = new PrintDialog();

                    int ndoc = 1;
                    if (varsGlobe._isImpAuto.ToLower() == "true" || varsGlobe._isImpAuto == "1")
                    {
                        FlowDocument docF = documentImpressionFicheStock(leCode + " | " + laRef);
                        docF.Name = "ImprimeFiche";
                        IDocumentPaginatorSource idpSource = docF;
                        for (int i = 0; i < ndoc; i++)
                        {
                            pd.PrintDocument(idpSource.DocumentPaginator, "IMPFICHE_" + leCode);
                        }
                    }
                    else
                    {
                        string msg = "Voulez vous imprimer ?";
                        MessageBoxResult dr = MessageBox.Show(msg, "Compta Mat : Impression", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (dr == MessageBoxResult.Yes)
                        {
                            if (pd.ShowDialog() == true)
                            {
                                FlowDocument docF = documentImpressionFicheStock(leCode + " | " + laRef);
                                docF.Name = "ImprimeFiche";
                                IDocumentPaginatorSource idpSource = docF;
                                for (int i = 0; i < ndoc; i++)
                                {
                                    pd.PrintDocument(idpSource.DocumentPaginator, "IMPFICHE_" + leCode);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ss)
            {
                MessageBox.Show(ss.Message, "Compta Mat : Impression", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Evenement d'impression des colonnes sélectionnées
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btImprimerSelect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // l_ind collects the list positions of the selected columns, which are passed as
                // column indexes to the document builders.
                List<int> l_ind = new List<int>();
                int allocat = 0, indic = 0;

                foreach (object colSel in  lstb_choix.SelectedItems)
                {
                    indic = lstb_choix.Items.IndexOf(colSel);
                    l_ind.Add(indic);
                    // If any selected position is 26 or 44, allocat becomes 44 while the grouping
                    // panel is visible and 26 otherwise; if not, it stays 0. The value is passed
                    // to the document builder as it is.
                    if (indic == 26 || indic == 44)
                    {
                        allocat = gGroupage.Visibility == Visibility.Visible ? 44 : 26;
                    } 
                }               
                
                if (l_ind.Count > 0)
                {
                    PrintDialog pd = new PrintDialog();

                    // Landscape is used only when ckbPays is checked, and the same flag is also
                    // passed to the builder.
                    if (ckbPays.IsChecked.Value)
                    {
                        pd.PrintTicket.PageOrientation = PageOrientation.Landscape; 
                    }

                    int ndoc = 1;
                    if (varsGlobe._isImpAuto.ToLower() == "true" || varsGlobe._isImpAuto == "1")
                    {
                        // While the grouping panel is visible, the list-box builder renders
                        // ltbGroupage; otherwise the DataGrid builder renders mesMouv. Both take
                        // the same logo, title, indexes and flags.
                        FlowDocument docF = gGroupage.Visibility == Visibility.Visible ? _export.documentImpressionListBox(imgLogoS, tbTitreRapport.Text, ltbGroupage, l_ind, allocat, ckbPays.IsChecked.Value, lbBack) :
                            _export.documentImpressionDataGrid(imgLogoS, tbTitreRapport.Text, mesMouv, l_ind, allocat, ckbPays.IsChecked.Value, lbBack);
                        docF.Name = "ImprimeIMP";
                        IDocumentPaginatorSource idpSource = docF;
                        for (int i = 0; i < ndoc; i++)
                        {
                            // The job name uses the name of the saved selection, which is empty
                            // when none is chosen.
                            pd.PrintDocument(idpSource.DocumentPaginator, "IMP_" + cbSavedSelect.Text);
                        };
                    }
                    else
                    {
                        string msg = "Voulez vous imprimer ?";
                        MessageBoxResult dr = MessageBox.Show(msg, "Compta Mat : Impression", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (dr == MessageBoxResult.Yes)
                        {
                            if (pd.ShowDialog() == true)
                            {
                                // Same source choice as in automatic mode, built only after the
                                // dialog is confirmed.
                                FlowDocument docF = gGroupage.Visibility == Visibility.Visible ? _export.documentImpressionListBox(imgLogoS, tbTitreRapport.Text, ltbGroupage, l_ind, allocat, ckbPays.IsChecked.Value, lbBack) :
                                     _export.documentImpressionDataGrid(imgLogoS, tbTitreRapport.Text, mesMouv, l_ind, allocat, ckbPays.IsChecked.Value, lbBack);
                                docF.Name = "ImprimeIMP";
                                IDocumentPaginatorSource idpSource = docF;
                                for (int i = 0; i < ndoc; i++)
                                {
                                    pd.PrintDocument(idpSource.DocumentPaginator, "IMP_" + cbSavedSelect.Text);
                                }
                            }
                        }
                    }

                }
                else
                {
                    MessageBox.Show("Vous devriez selectionner au moins une colonne ou cocher sur toutes !!! ", "Compta Mat : Impression", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                
            }
            catch (Exception ss)
            {
                MessageBox.Show(ss.Message, "Compta Mat : Impression", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

    }
}
