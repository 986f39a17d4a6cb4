/*
 * Shows the journal of stock movements in a grid bound to bdmouv, with filtering, grouping
 * choices, running totals, printing, a text export and a spreadsheet export. The export handler
 * takes the grid's current rows and counts the distinct journal numbers. It then has DonneeCmdEnt,
 * DonneeCmdSor or DonneeCmd lay the rows out in a table whose columns are named by spreadsheet
 * letter, and passes that table to ExporterListe with a column code. The filter handlers pass the
 * grid rows to Filtrer and rebuild the totals through ActualCompta, which adds onto the total
 * boxes and so needs them cleared first. The text export shares the writer tw: btEnregistrer_Click
 * opens and closes it, and charger_txtFileList writes to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Data;

namespace ComptaMat
{
    // Seconde copie de JournalMouv, écrite pour un autre modèle de données (JournalMvtModel, ComptaMatCommun,
    // ExcelLibrairie, Filtrer, DonneeCmd, ExporterListe) qu'aucun fichier ne contient : hors de la compilation.
    public partial class JournalMouv : Window
    {
        /// <summary>
        /// Source of the grid; the export blocks also use it for the lookups FindDuClient and
        /// FindLigneSorti.
        /// </summary>
        JournalMvtModel bdmouv = new JournalMvtModel();
        /// <summary>
        /// Read only by NombreLigneAED.
        /// </summary>
        List<Journalmouv> ListeMouvement = new List<Journalmouv>();
        /// <summary>
        /// Writer that charger_txtFileList writes through. btEnregistrer_Click opens it before that
        /// call and closes it afterwards.
        /// </summary>
        System.IO.StreamWriter tw;
        System.IO.StreamWriter x;

        public JournalMouv()
        {
            InitializeComponent();

            // The wait cursor is shown while the field lists are built and bound, and restored at
            // the end of the constructor.
            this.Cursor = System.Windows.Input.Cursors.Wait;
            // The grid is bound directly to bdmouv, so the export, filter and print handlers all
            // read rows back through dgMouv.Items.
            dgMouv.ItemsSource = bdmouv;
            List<string> ListeChampFiltre = new List<string> { "N° journal", "Aff. Commande", "Reference", "Nom client", "Quantité", "Majeur",
                "Type Document", "Cle", "Operation", "Sens", "Date","Stk dispo","Valeur Dispo","Stk sortie","Valeur Sortie","Stk entrée","Valeur Entrée"};

            List<string> ListeChampGroupe = new List<string> { "N° journal", "Aff. Commande", "Reference", "Nom client", "Quantité", "Majeur",
                "Date", "Type Document", "Cle", "Operation", "Sens" };

            // The grouping list is sorted. The second combo gets a copy with an empty entry at
            // index 0, so a second grouping level can be left unset. The filter list is sorted on
            // its own.
            ListeChampGroupe.Sort();
            cbVariableGroupe1.ItemsSource = ListeChampGroupe;
            List<string> copy = new List<string>(ListeChampGroupe);
            copy.Insert(0, "");
            cbVariableGroupe2.ItemsSource = copy;
            
            ListeChampFiltre.Sort();
            cbVariableFiltre.ItemsSource = ListeChampFiltre;

            this.Cursor = System.Windows.Input.Cursors.Arrow;

         }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Escape hides the window before closing it.
            if (e.Key == Key.Escape)
            {
                this.Hide();
                this.Close();
            }
        }


        private void cbVariableGroupe1_GotFocus(object sender, RoutedEventArgs e)
        {
            // The report title is prefilled from the first grouping field only when the user has
            // not typed a title yet.
            if (string.IsNullOrEmpty(tbTitreRapport.Text) && cbVariableGroupe1.SelectedItem != null)
            {
                tbTitreRapport.Text = cbVariableGroupe1.SelectedItem.ToString();
            }
        }

        private void cbVariableGroupe2_GotFocus(object sender, RoutedEventArgs e)
        {
            string titre = tbTitreRapport.Text;
        
            if (tbTitreRapport.Text != null)
            {
                tbTitreRapport.Text = titre + " - " + cbVariableGroupe1.SelectedItem.ToString();
            }
           
        }
        private void cbVariableFiltre_GotFocus(object sender, RoutedEventArgs e)
        {
            // Choosing the filter field hands focus straight to the value box.
            tbValeurFiltre.Focus();
        }
        
        


        /*------- Contrôle d'Entree  et de Sortie pour Export ---------*/
        /* ---- Export de la liste ---- Tout Exporter
        */


        private void ckb_Checked(object sender, RoutedEventArgs e)
        {
            // Checking resets the report title to the default journal title, replacing any title
            // typed before.
            tbTitreRapport.Text = "Journal mouvement";
        }

        private void btValiderExport_Click(object sender, RoutedEventArgs e)
        {
            // The export stops until a target workbook path is set in ComptaMatCommun.FilePath.
            if (ComptaMatCommun.FilePath == null)
            {
                MessageBox.Show("Selectionner un fichier Excel!");
                return;
            }


            bdmouv.AjouteMouvAlasortie();
            bdmouv.OrdreExcel();
            System.Data.DataTable bdAED = new System.Data.DataTable();
            int nbrLigne = 0;

            // Rows come from the grid's current items, so a filter applied by btFiltrer_Click
            // narrows the export.
            var journauxFiltres = dgMouv.Items.Cast<Journalmouv>().ToList();

            // dernJournal starts at 0, and the count below rises at each change of journal number
            // in the sorted list: journals 3, 3, 5 give nbrLigne 2. A journal numbered 0 is not
            // counted.
            int? dernJournal = 0;
            string colonneCDE = "";
            // Tous, and the case where neither Entrée nor Sortie is checked, both export every row
            // through DonneeCmd with column code C and the true flag. When both Entrée and Sortie
            // are checked, Entrée wins because the else-if stops at the first match.
            if (ckbTous.IsChecked == true)
            {
                journauxFiltres = journauxFiltres.OrderBy(jour => jour.unjournal).ToList();
                colonneCDE = "C";
                foreach (Journalmouv jour in journauxFiltres)
                {
                    if (jour.unjournal != dernJournal)
                    {
                        nbrLigne++;
                        dernJournal = jour.unjournal;
                    }
                }


                bdAED = DonneeCmd(bdAED, nbrLigne);
                ExporterListe(bdAED, true, colonneCDE);
                return;
            }


            if (ckbEntete.IsChecked == false && ckbPays.IsChecked == false)
            {
                journauxFiltres = journauxFiltres.OrderBy(jour => jour.unjournal).ToList();
                colonneCDE = "C";
                foreach (Journalmouv jour in journauxFiltres)
                {
                    if (jour.unjournal != dernJournal)
                    {
                        nbrLigne++;
                        dernJournal = jour.unjournal;
                    }
                }

                bdAED = DonneeCmd(bdAED, nbrLigne);
                ExporterListe(bdAED, true, colonneCDE);
                return;
            }
            else if (ckbEntete.IsChecked == true)
            {
                // Only rows with a non-zero entry quantity are kept, ordered by journal.
                // DonneeCmdEnt filters the grid the same way itself, so this list only feeds the
                // count.
                var journauxFiltresEnt = journauxFiltres.Where(jour => jour.StkEntree != 0).OrderBy(jour => jour.unjournal).ToList();
                colonneCDE = "CS";

                dernJournal = 0;
                foreach (Journalmouv jour in journauxFiltresEnt)
                {
                    if (jour.unjournal != dernJournal)
                    {
                        nbrLigne++;
                        dernJournal = jour.unjournal;
                    }
                }

                bdAED = DonneeCmdEnt(bdAED, nbrLigne);
                ExporterListe(bdAED, false, colonneCDE);
            }
            else if (ckbPays.IsChecked == true)
            {

                // Rows with a non-zero exit quantity go to DonneeCmdSor, with column code CR.
                var journauxFiltresSor = journauxFiltres.Where(jour => jour.StkSortie != 0).OrderBy(jour => jour.unjournal).ToList();
                colonneCDE = "CR";
                nbrLigne = journauxFiltresSor.Count();
                foreach (Journalmouv jour in journauxFiltresSor)
                {
                    if (jour.unjournal != dernJournal)
                    {
                        nbrLigne++;
                        dernJournal = jour.unjournal;
                    }
                }

                bdAED = DonneeCmdSor(bdAED, nbrLigne);
                ExporterListe(bdAED, false, colonneCDE);

            }

        }

      



        /// <summary>
        /// Fills bdAED with one block per entry row. Each block has a header row with date, client
        /// number and order, a row of column titles, and a value row with reference, client name,
        /// quantity, unit price, total and, when a matching line is found, discount and amount.
        /// Rows are addressed by index i, and empty rows are padded in so each row exists before it
        /// is written. nbrLigneEnt only gates the fill, which runs when the table holds no more
        /// rows than that count.
        /// </summary>
        private System.Data.DataTable DonneeCmdEnt(System.Data.DataTable bdAED, int nbrLigneEnt)
        {

            var journauxFiltresEnt = dgMouv.Items.Cast<Journalmouv>().Where(jour => jour.StkEntree != 0).OrderBy(jour => jour.unjournal).ToList();
            // Columns are named A to U, 21 in all, so cells are set by spreadsheet letter. A table
            // that already has columns keeps its layout.
            if (bdAED.Columns.Count == 0)
                for (char col = 'A'; col <= 'U'; col++) bdAED.Columns.Add(col.ToString());

            int i = 0;
            int j = 0;

            int dernJournal = 0;


            if (bdAED.Rows.Count <= nbrLigneEnt)
            {
                foreach (Journalmouv jour in journauxFiltresEnt)
                {


                    // For the first row dernJournal is 0, so the number is recorded and the loop
                    // breaks without adding a row. Later, each pass adds one row labelled with the
                    // journal number and raises dernJournal by one until it equals this row's
                    // journal.
                    while (jour.unjournal != dernJournal)
                    {
                        DataRow row = bdAED.NewRow();
                        if (j == 0)
                        {

                            row[0] = "N° Journal";
                            row[1] = jour.unjournal;
                            j++;
                        }
                        else
                        {
                            row[0] = "N° Journal";
                            row[1] = jour.unjournal;
                        }
                        if (dernJournal == 0)
                        {
                            dernJournal = (int)jour.unjournal;

                            break;
                        }
                        else
                        {
                            dernJournal++;
                            bdAED.Rows.Add(row);
                        }


                    }

                    // Padding makes rows i and i+1 exist before the header and title cells are
                    // written.
                    if (bdAED.Rows.Count != i + 2)
                    {

                        for (int c = bdAED.Rows.Count; c < i + 2; c++)
                        {
                            DataRow row = bdAED.NewRow();
                            bdAED.Rows.Add(row);
                            dernJournal++;
                        }

                    }

                    //Entête
                    bdAED.Rows[i]["E"] = "Date";
                    // DateAff holds the date as eight digits (year, month, day) with no
                    // separators. Date must have a value here, or reading Value throws.
                    jour.DateAff = jour.Date.Value.ToString("yyyyMMdd");
                    bdAED.Rows[i]["F"] = jour.DateAff;
                    bdAED.Rows[i]["R"] = "N° Client";
                    var Client = bdmouv.FindDuClient(jour.AffCommande);
                    bdAED.Rows[i]["S"] = Client.clinumcli;
                    bdAED.Rows[i]["T"] = "Aff. Commande";
                    bdAED.Rows[i]["U"] = jour.AffCommande;
                    bdAED.Rows[i + 1]["I"] = "Identification";
                    bdAED.Rows[i + 1]["J"] = "Réference";
                    bdAED.Rows[i + 1]["K"] = "Quantité";
                    bdAED.Rows[i + 1]["L"] = "PU";
                    bdAED.Rows[i + 1]["M"] = "Total";
                    bdAED.Rows[i + 1]["R"] = "Remise";
                    bdAED.Rows[i + 1]["S"] = "Montant";
                    // One more row is ensured so that the value row, at the new i+1, exists after
                    // i moves past the header.
                    if (bdAED.Rows.Count < i + 3) bdAED.Rows.Add(bdAED.NewRow());
                    i++;


                    //ENTREE DES LIGNES DE VALEUR
                    bdAED.Rows[i + 1]["I"] = jour.Reference;
                    bdAED.Rows[i + 1]["J"] = jour.Nomclient;
                    bdAED.Rows[i + 1]["K"] = jour.StkEntree;
                    // The matching line is looked up by reference and transaction. Without a
                    // match, the discount and amount cells stay empty.
                    var entree = bdmouv.FindLigneSorti(jour.Reference, jour.Transaction);
                    double remise = 0d;

                    if (entree != null)
                    {

                        // With an extra discount, the two rates are chained rather than added: 10
                        // and 20 give (1 − 0.9 × 0.8) × 100 = 28. Otherwise the plain rate is
                        // used.
                        if (entree.tauxremisesupp != 0)
                        {
                            remise = (1 - ((1 - (entree.tauxremisesupp / 100)) * (1 - (entree.tauxremise / 100))))*100;
                        }
                        else
                        {
                            remise = (double)entree.tauxremise;
                        }
                        bdAED.Rows[i + 1]["R"] = remise;
                        bdAED.Rows[i + 1]["S"] = entree.mntht;
                    }


                    // Unit price is entry value over entry quantity: a value of 150 for 3 units
                    // gives 50.
                    bdAED.Rows[i + 1]["L"] = jour.ValeurEntree / jour.StkEntree;
                    bdAED.Rows[i + 1]["M"] = (jour.ValeurEntree / jour.StkEntree) * jour.StkEntree;


                    // dernJournal now holds this row's journal, so a following row from the same
                    // journal adds no label row. i then points at the value row, and the padding
                    // moves it on once more so the next block starts on the row after the values.
                    dernJournal = (int)jour.unjournal;
                    i++;

                    if (bdAED.Rows.Count != i + 2)
                    {

                        if (dernJournal == 0) i++;

                        for (int c = bdAED.Rows.Count; c < i + 2; c++)
                        {
                            DataRow row = bdAED.NewRow();
                            bdAED.Rows.Add(row);
                            dernJournal++;
                        }

                        i++;
                    }
                }
            }

            return bdAED;
        }

    /// <summary>
    /// Builds the same blocks as DonneeCmdEnt from rows with a non-zero exit quantity, without the
    /// discount column. The amount and the total are written with their sign flipped, so exits
    /// appear as negative figures.
    /// </summary>
    private System.Data.DataTable DonneeCmdSor(System.Data.DataTable bdAED, int nbrLigneEnt)
    {

        var journauxFiltresEnt = dgMouv.Items.Cast<Journalmouv>().Where(jour => jour.StkSortie != 0).OrderBy(jour => jour.unjournal).ToList();
        if (bdAED.Columns.Count == 0)
            for (char col = 'A'; col <= 'U'; col++) bdAED.Columns.Add(col.ToString());

        int i = 0;
        int j = 0;

        int dernJournal = 0;

        if (bdAED.Rows.Count <= nbrLigneEnt)
        {
            foreach (Journalmouv jour in journauxFiltresEnt)
            {


                while (jour.unjournal != dernJournal)
                {
                    DataRow row = bdAED.NewRow();
                    if (j == 0)
                    {

                        row[0] = "N° Journal";
                        row[1] = jour.unjournal;
                        j++;
                    }
                    else
                    {
                        row[0] = "N° Journal";
                        row[1] = jour.unjournal;
                    }
                    if (dernJournal == 0)
                    {
                        dernJournal = (int)jour.unjournal;

                        break;
                    }
                    else
                    {
                        dernJournal++;
                        bdAED.Rows.Add(row);
                    }


                }

                if (bdAED.Rows.Count != i + 2)
                {

                    for (int c = bdAED.Rows.Count; c < i + 2; c++)
                    {
                        DataRow row = bdAED.NewRow();
                        bdAED.Rows.Add(row);
                        dernJournal++;
                    }

                }

                //Entête
                bdAED.Rows[i]["E"] = "Date";
                jour.DateAff = jour.Date.Value.ToString("yyyyMMdd");
                bdAED.Rows[i]["F"] = jour.DateAff;
                bdAED.Rows[i]["R"] = "N° Client";
                var Client = bdmouv.FindDuClient(jour.AffCommande);
                bdAED.Rows[i]["S"] = Client.clinumcli;
                bdAED.Rows[i]["T"] = "Aff. Commande";
                bdAED.Rows[i]["U"] = jour.AffCommande;
                bdAED.Rows[i + 1]["I"] = "Identification";
                bdAED.Rows[i + 1]["J"] = "Réference";
                bdAED.Rows[i + 1]["K"] = "Quantité";
                bdAED.Rows[i + 1]["L"] = "PU";
                bdAED.Rows[i + 1]["M"] = "Total";
                bdAED.Rows[i + 1]["S"] = "Montant";
                if (bdAED.Rows.Count < i + 3) bdAED.Rows.Add(bdAED.NewRow());
                i++;

                //ENTREE DES LIGNES DE VALEUR
                bdAED.Rows[i + 1]["I"] = jour.Reference;
                bdAED.Rows[i + 1]["J"] = jour.Nomclient;
                bdAED.Rows[i + 1]["K"] = jour.StkSortie;
                var sortie = bdmouv.FindLigneSorti(jour.Reference, jour.Transaction);

                if (sortie != null)
                {
                    // The matched line's amount is negated to mark an exit.
                    bdAED.Rows[i + 1]["S"] = sortie.mntht*-1;
                }


                // Unit price is exit value over exit quantity. The total is that price times the
                // quantity, negated.
                bdAED.Rows[i + 1]["L"] = jour.ValSortie / jour.StkSortie;
                bdAED.Rows[i + 1]["M"] = (jour.ValSortie / jour.StkSortie) * jour.StkSortie*-1;


                dernJournal = (int)jour.unjournal;
                i++;

                if (bdAED.Rows.Count != i + 2)
                {

                    if (dernJournal == 0) i++;

                    for (int c = bdAED.Rows.Count; c < i + 2; c++)
                    {
                        DataRow row = bdAED.NewRow();
                        bdAED.Rows.Add(row);
                        dernJournal++;
                    }

                    i++;
                }
            }
        }






        return bdAED;
    }


         


        


        private void btEnregistrer_Click(object sender, RoutedEventArgs e)
        {

            // Both files are opened relative to the current working directory and overwritten. tw
            // must be open before charger_txtFileList writes through it, and closing it afterwards
            // flushes the lines to disk.
            tw = new System.IO.StreamWriter(@"..\Ressources\Journal_Mouvement.txt");
            x = new System.IO.StreamWriter(@"..\Ressources\x.txt");
            charger_txtFileList(@"..\Ressources\Journal_Mouvement.txt");

            MessageBox.Show("Fichier enregistré!!");

            tw.Close();
            x.Close();



        }

        /// <summary>
        /// On Enter, Filtrer picks at most one row that matches the chosen field and value, and the
        /// totals are rebuilt from that row alone. Unlike btFiltrer_Click, this leaves the grid's
        /// source unchanged. With no match, the total boxes stay empty.
        /// </summary>
        private void tbValeurFiltre_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Journalmouv mouv = new Journalmouv();
                List<Journalmouv> FiltreListe = new List<Journalmouv>();

                List<Journalmouv> relookListe = dgMouv.Items.OfType<Journalmouv>().ToList();

                if (cbVariableFiltre.SelectedItem != null)
                {
                    mouv = Filtrer(relookListe, cbVariableFiltre.SelectedItem.ToString() ?? "", tbValeurFiltre.Text);

                    if (mouv != null)
                    {
                        FiltreListe.Add(mouv);
                        dgMouv.IsReadOnly = true;
                        
                    }
                }
                else
                {
                    MessageBox.Show("Aucune variable de filtre selectionnée", "Attention", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                //actualiser les totaux de la table sélectionnée
                tbTotStkDispo.Clear();
                tbTotStkEntree.Clear();
                tbTotStkSortie.Clear();
                tbTotValDispo.Clear();
                tbTotValEntree.Clear();
                tbTotValSortie.Clear();
                ActualCompta(FiltreListe);

                dgMouv.IsReadOnly = true;


            }
        }

        private void btFiltrer_Click(object sender, RoutedEventArgs e)
        {
            // Totals are cleared first because ActualCompta adds onto whatever the boxes already
            // hold.
            tbTotStkDispo.Clear();
            tbTotStkEntree.Clear();
            tbTotStkSortie.Clear();
            tbTotValDispo.Clear();
            tbTotValEntree.Clear();
            tbTotValSortie.Clear();

            var ListeEnCours = dgMouv.Items.Cast<Journalmouv>().ToList();


            if (cbVariableFiltre.SelectedItem != null)
            {
                // The list starts with one blank movement, so an empty filter value gives zero
                // totals and a grid with one empty row. With a value, the list holds the Filtrer
                // match instead. When nothing matches the list is empty, and the grid and the
                // cleared totals stay as they are.
                Journalmouv mouv = new Journalmouv();
                List<Journalmouv> valeurJournalMouv = new List<Journalmouv>();

                valeurJournalMouv.Add(mouv);
                if (tbValeurFiltre.Text != "")
                {
                    List<Journalmouv> relookListe = dgMouv.Items.OfType<Journalmouv>().ToList();

                    mouv = Filtrer(relookListe, cbVariableFiltre.SelectedItem.ToString() ?? "", tbValeurFiltre.Text);
                    valeurJournalMouv.Clear();

                    if (mouv != null)
                    {
                        valeurJournalMouv.Add(mouv);
                    }
                }



                if (valeurJournalMouv.Count != 0)
                {
                    ActualCompta(valeurJournalMouv);
                    dgMouv.ItemsSource = valeurJournalMouv;
                    dgMouv.IsReadOnly = true;
                }

            }
            else
            {
                MessageBox.Show("Aucune variable de filtre selectionnée", "Attention", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void btImprimerSelect_Click(object sender, RoutedEventArgs e)
        {

            // A blank title is replaced by a default before printing.
            if (tbTitreRapport.Text == "") tbTitreRapport.Text = "Rapport compta Matière";

            var Journaux = dgMouv.Items.Cast<Journalmouv>().ToList();

            // Tous prints the whole journal. Otherwise Sortie and Entrée each print their own
            // report, and both reports run when both boxes are checked.
            if (ckbTous.IsChecked == true)
            {

                ExcelLibrairie.Journal_mouvement_Excel.impression_Journal_mvt(Journaux, tbTitreRapport.Text);


            }
            else if (ckbPays.IsChecked == true || ckbEntete.IsChecked == true)
            {

                if (ckbPays.IsChecked == true)

                {

                    ExcelLibrairie.Journal_mouvement_Excel.Journal_Mvt_Sortie(Journaux, tbTitreRapport.Text);


                }

                if (ckbEntete.IsChecked == true)
                {
                    ExcelLibrairie.Journal_mouvement_Excel.Journal_Mvt_Entree(Journaux, tbTitreRapport.Text);
                }
            }
            else
            {
                MessageBox.Show("Selectionner Tous ou Entrée ou Sortie");
            }


        }

        private void btSaveSelect_Click(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// Each grid row becomes a block that opens with a Nouveau line, followed by name;value
        /// lines. fileName is used only in the error message, and any exception while writing is
        /// caught and reported.
        /// </summary>
        private void charger_txtFileList(string fileName)
        {
            try
            {

                var dgView = dgMouv.Items.Cast<Journalmouv>().ToList();


                foreach (Journalmouv maboucle in dgView)
                {
                    tw.WriteLine("Nouveau");
                    tw.WriteLine("Unjournal;" + maboucle.unjournal);
                    tw.WriteLine("Affcommande;" + maboucle.AffCommande);
                    tw.WriteLine("Reference;" + maboucle.Reference);
                    tw.WriteLine("Nomclient;" + maboucle.Nomclient);
                    tw.WriteLine("Quantite;" + maboucle.Quantite);
                    tw.WriteLine("Majeur;" + maboucle.Majeur);
                    // Date is written in its default text form, so its format follows the current
                    // culture.
                    tw.WriteLine("Date;" + maboucle.Date);
                    tw.WriteLine("Transaction;" + maboucle.Transaction);

                }
            }
            catch
            {
                MessageBox.Show("Erreur pendant la lecture du fichier " + fileName,
                    "Erreur", MessageBoxButton.OK);
            }
        }


        /// <summary>
        /// Counts changes of journal number along ListeMouvement. This equals the number of
        /// distinct journals only when the list is ordered by journal: 3, 3, 5 give 2, but 3, 5, 3
        /// give 3. Each unjournal needs a value for the int cast.
        /// </summary>
        public int NombreLigneAED()
        {
            int i = 0;
            int dernJournal = 0;
            foreach (Journalmouv jour in ListeMouvement)
            {
                if (jour.unjournal != dernJournal)
                {
                    i++;

                    dernJournal = (int)jour.unjournal;
                }
            }
            return i;
        }







        /// <summary>
        /// Adds each movement's quantities and values onto the running totals held as text in six
        /// boxes. An empty box counts as 0, and so does a null field. Values are rounded to two
        /// decimals before adding and written with two decimals: a box at 12.50 plus a value of
        /// 3.456 becomes 15.96. Parsing and formatting both use the current culture, so a box's own
        /// text reads back on the next pass.
        /// </summary>
        private void ActualCompta(List<Journalmouv> journalMouvement)
        {

            int QtStkDispo_serie, QtSortie_serie, QtEntree_serie;
            double ValeurStkDispo_serie, ValeurSortie_serie, ValeurEnt_serie;
            foreach (var mvt in journalMouvement)
            {

                QtStkDispo_serie = mvt.StkDispo is null ? 0 : (int)mvt.StkDispo;
                QtSortie_serie = mvt.StkSortie is null ? 0 : (int)mvt.StkSortie;
                QtEntree_serie = mvt.StkEntree is null ? 0 : (int)mvt.StkEntree;

                ValeurStkDispo_serie = mvt.ValeurDispo is null ? 0 : (double)mvt.ValeurDispo;
                ValeurSortie_serie = mvt.ValSortie is null ? 0 : (double)mvt.ValSortie;
                ValeurEnt_serie = mvt.ValeurEntree is null ? 0 : (double)mvt.ValeurEntree;

                ///Total des totaux
                //Calcul des entrées dans la liste.              
                tbTotStkEntree.Text = ((int.Parse(tbTotStkEntree.Text != "" ? tbTotStkEntree.Text : "0")) + (QtEntree_serie)).ToString();
                tbTotValEntree.Text = ((Math.Round(double.Parse(tbTotValEntree.Text != "" ? tbTotValEntree.Text : "0"), 2)) + (Math.Round(ValeurEnt_serie, 2))).ToString("0.00");
                //Calcul du Stock Dispo dans la liste.
                tbTotStkDispo.Text = ((int.Parse(tbTotStkDispo.Text != "" ? tbTotStkDispo.Text : "0")) + QtStkDispo_serie).ToString();
                tbTotValDispo.Text = ((Math.Round(double.Parse(tbTotValDispo.Text != "" ? tbTotValDispo.Text : "0"), 2)) + (Math.Round(ValeurStkDispo_serie, 2))).ToString("0.00");
                //Calcul des sorties dans la liste.
                tbTotStkSortie.Text = ((int.Parse(tbTotStkSortie.Text != "" ? tbTotStkSortie.Text : "0")) + QtSortie_serie).ToString();
                tbTotValSortie.Text = ((Math.Round(double.Parse(tbTotValSortie.Text != "" ? tbTotValSortie.Text : "0"), 2)) + (Math.Round(ValeurSortie_serie, 2))).ToString("0.00");

            }

        }

        private void PopuperListe(string sender)
        {
            // Switches the printing pane by the name of the label passed in. lbImpr shows the
            // sheet button and hides the journal button, and lbImprimer does the reverse. Any
            // other non-empty name changes only the cursor, and an empty name only shows a
            // warning.
            if (sender == "")
            {
                MessageBox.Show("Console de filtrage par tableau!!!", "Accés limité", MessageBoxButton.OK);
                return;
            }
            this.Cursor = Cursors.Wait;
            switch (sender)
            {
                case "lbImpr":
                    lbNomForm.Content = "Impression";
                    btImpJournal.Visibility = Visibility.Hidden;
                    btImpFiche.Visibility = Visibility.Visible;
                    lbImpr.Visibility = Visibility.Visible;
                    lbImprimer.Visibility = Visibility.Hidden;
                    break;
                case "lbImprimer":
                    lbNomForm.Content = "Impression";
                    btImpJournal.Visibility = Visibility.Visible;
                    btImpFiche.Visibility = Visibility.Hidden;
                    lbImpr.Visibility = Visibility.Hidden;
                    lbImprimer.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
            this.Cursor = Cursors.Arrow;
        }

       

        private void btImpFiche_Click(object sender, RoutedEventArgs e)
        {
            PopuperListe(lbImpr.Name);
        }
        private void btImpJournal_Click(object sender, RoutedEventArgs e)
        {
            PopuperListe(lbImprimer.Name);
        }


        private void btPlus_Click(object sender, RoutedEventArgs e)
        {
            // Shows the grouping controls and preselects the third grouping field. In the second
            // list, where index 0 is the empty entry, it preselects the fifth real field.
            lbvideGroupe.Visibility = Visibility.Visible;
            cbVariableGroupe1.Visibility = Visibility.Visible;
            cbVariableGroupe2.Visibility = Visibility.Visible;
            btGroupe.Visibility = Visibility.Visible;

            cbVariableGroupe1.SelectedIndex = 2;
            cbVariableGroupe2.SelectedIndex = 5;
        }

        private void btMoins_Click(object sender, RoutedEventArgs e)
        {
            // Hiding the grouping controls leaves their selections as they were.
            lbvideGroupe.Visibility = Visibility.Hidden;
            cbVariableGroupe1.Visibility = Visibility.Hidden;
            cbVariableGroupe2.Visibility = Visibility.Hidden;
            btGroupe.Visibility = Visibility.Hidden;

        }

        private void btQuitChoixF_Click(object sender, RoutedEventArgs e)
        {
            _blocListExport.Visibility = Visibility.Hidden;
        }

    }
}
