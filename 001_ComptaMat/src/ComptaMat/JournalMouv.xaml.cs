using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Data;
using System.IO;
using Restauration;
using Excel = Microsoft.Office.Interop.Excel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Windows.Controls;

namespace ComptaMat
{
    public class Mouv_Map
    {
        public int IndexJournal { get; set; }
        public int AffCommande { get; set; }
        public DateTime DateMouv { get; set; }
        public int Cle_Mouv { get; set; }
        public int IndexMouv { get; set; }


        public override string ToString()
        {
            return "IndexJournal : " + IndexJournal + " AffCmd : " + AffCommande + " Date " + DateMouv.ToShortDateString() + " Cle : " + Cle_Mouv + " Index " + IndexMouv;
        }
    }

    public class stk_H_Map
    {
        public int IndexJournal { get; set; }
        public int AffCommande { get; set; }
        public DateTime DateMouv { get; set; }
        public int Cle_Mouv { get; set; }
        public int IndexMouv { get; set; }
        public int max_0001 { get; set; }
        public int max_20000101 { get; set; }



        public override string ToString()
        {
            return "IndexJournal : " + IndexJournal + " AffCmd : " + AffCommande + " Date " + DateMouv.ToShortDateString() + " Cle : " + Cle_Mouv + " Index " + IndexMouv
                + "Max 0001 : " + max_0001 + " Max 20000101 : " + max_20000101;

        }
    }

    public class Journalmouv : INotifyPropertyChanged
    {
        private int? _unjournal;
        public int? unjournal
        {
            get
            {
                return this._unjournal;
            }

            set
            {
                if (this._unjournal != value)
                {
                    this._unjournal = value;

                    NotifyPropertyChanged();
                }
            }
        }
        private int? _Affcommande;
        public int? AffCommande
        {
            get
            {
                return this._Affcommande;
            }

            set
            {
                if (this._Affcommande != value)
                {
                    this._Affcommande = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private string _Reference;
        public string Reference
        {
            get
            {
                return this._Reference;
            }

            set
            {
                if (this._Reference != value)
                {
                    this._Reference = value;
                    NotifyPropertyChanged();

                }
            }
        }

        private string _Nom;
        public string Nomclient
        {
            get
            {
                return this._Nom;
            }

            set
            {
                if (this._Nom != value)
                {
                    this._Nom = value;
                    NotifyPropertyChanged();

                }
            }
        }
        private int? _Quantite;
        public int? Quantite
        {
            get
            {
                return this._Quantite;
            }

            set
            {
                if (this._Quantite != value)
                {
                    this._Quantite = value;
                    NotifyPropertyChanged();

                }
            }
        }

        private string _Majeur;
        public string Majeur
        {
            get
            {
                return this._Majeur;
            }

            set
            {
                if (this._Majeur != value)
                {
                    this._Majeur = value;
                    NotifyPropertyChanged();

                }
            }
        }
        private DateTime _Date;
        public DateTime? Date
        {
            get
            {
                return this._Date;
            }

            set
            {
                if (this._Date != value)
                {
                    this._Date = (DateTime)value;
                    NotifyPropertyChanged();

                }
            }
        }
        private string _dateAff;
        public string DateAff
        {
            get
            {
                return this._dateAff;
            }

            set
            {
                if (this._dateAff != value)
                {
                    this._dateAff = value;
                    NotifyPropertyChanged();

                }
            }
        }
        private DateTime? _Transaction;
        public DateTime? Transaction
        {
            get
            {
                return this._Transaction;
            }

            set
            {
                if (this._Transaction != value)
                {
                    this._Transaction = value;
                    NotifyPropertyChanged();

                }
            }
        }
        private int? _Cle_mouv;
        public int? Cle_mouv
        {
            get
            {
                return this._Cle_mouv;
            }

            set
            {
                if (this._Cle_mouv != value)
                {
                    this._Cle_mouv = value;
                    NotifyPropertyChanged();

                }
            }
        }
        private string _opMvt;
        public string OpMvt
        {
            get
            {
                return this._opMvt;
            }

            set
            {
                if (this._opMvt != value)
                {
                    this._opMvt = value;
                    NotifyPropertyChanged();

                }
            }
        }
        private string _Sens;
        public string Sens
        {
            get
            {
                return this._Sens;
            }

            set
            {
                if (this._Sens != value)
                {
                    this._Sens = value;
                    NotifyPropertyChanged();

                }
            }
        }
        private int? _StkDispo;
        public int? StkDispo
        {
            get
            {
                return this._StkDispo;
            }

            set
            {
                if (this._StkDispo != value)
                {
                    this._StkDispo = value;
                    NotifyPropertyChanged();

                }
            }
        }

        private double? _valeurDispo;
        public double? ValeurDispo
        {
            get
            {
                return this._valeurDispo;
            }

            set
            {
                if (this._valeurDispo != value)
                {
                    this._valeurDispo = value;
                    NotifyPropertyChanged();

                }
            }
        }
        private int? _StkSortie;
        public int? StkSortie
        {
            get
            {
                return this._StkSortie;
            }

            set
            {
                if (this._StkSortie != value)
                {
                    this._StkSortie = value;
                    NotifyPropertyChanged();

                }
            }
        }

        private double? _valSortie;
        public double? ValSortie
        {
            get
            {
                return this._valSortie;
            }

            set
            {
                if (this._valSortie != value)
                {
                    this._valSortie = value;
                    NotifyPropertyChanged();

                }
            }
        }
        private int? _Stkentree;
        public int? StkEntree
        {
            get
            {
                return this._Stkentree;
            }

            set
            {
                if (this._Stkentree != value)
                {
                    this._Stkentree = value;
                    NotifyPropertyChanged();

                }
            }
        }

        private double? _valeurEntree;
        public double? ValeurEntree
        {
            get
            {
                return this._valeurEntree;
            }

            set
            {
                if (this._valeurEntree != value)
                {
                    this._valeurEntree = value;
                    NotifyPropertyChanged();

                }
            }
        }
        private DateTime? _lastModif;
        public DateTime? LastModif
        {
            get
            {
                return this._lastModif;
            }

            set
            {
                if (this._lastModif != value)
                {
                    this._lastModif = value;
                    NotifyPropertyChanged();

                }
            }
        }

        public override string ToString()
        {
            return _unjournal + " " + _Affcommande + " " + _Reference + " " + _Nom + " " + _Quantite + " " + _Majeur
                + " " + _Date + " " + _Transaction + " " + _Cle_mouv + " " + _opMvt + " " + _Sens + " "
                + _StkDispo + " " + _valeurDispo + " " + _StkSortie + " " + _valSortie + " "
                + _Stkentree + " " + _valeurEntree + " " + _lastModif;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Interaction logic for JournalMouv.xaml
    /// </summary>
    public partial class JournalMouv : Window
    {


        JournalMvtModel bdmouv = new JournalMvtModel();
        List<Journalmouv> ListeMouvement = new List<Journalmouv>();
        System.IO.StreamWriter tw = new System.IO.StreamWriter(@"..\Ressources\Journal_Mouvement.txt");
        System.IO.StreamWriter x = new System.IO.StreamWriter(@"..\Ressources\x.txt");

        public JournalMouv()
        {
            InitializeComponent();

            this.Cursor = System.Windows.Input.Cursors.Wait;
            dgMouv.ItemsSource = bdmouv;
            List<string> ListeChampFiltre = new List<string> { "N° journal", "Aff. Commande", "Reference", "Nom client", "Quantité", "Majeur",
                "Type Document", "Cle", "Operation", "Sens", "Date","Stk dispo","Valeur Dispo","Stk sortie","Valeur Sortie","Stk entrée","Valeur Entrée"};

            List<string> ListeChampGroupe = new List<string> { "N° journal", "Aff. Commande", "Reference", "Nom client", "Quantité", "Majeur",
                "Date", "Type Document", "Cle", "Operation", "Sens" };

            ListeChampGroupe.Sort();
            cbVariableGroupe1.ItemsSource = ListeChampGroupe;
            List<string> copy = new List<string>(ListeChampGroupe);
            copy.Insert(0, "");
            cbVariableGroupe2.ItemsSource = copy;
            
            ListeChampFiltre.Sort();
            cbVariableFiltre.ItemsSource = ListeChampFiltre;

            this.Cursor = System.Windows.Input.Cursors.Arrow;

         }

        public void InitializeComponent()
        {
            spMain = new StackPanel { Name = "spMain" };
            imgLogoS = new Image { Name = "imgLogoS" };
            wpHeader = new WrapPanel { Name = "wpHeader" };
            wpNomForm = new StackPanel { Name = "wpNomForm" };
            lbDateJour = new Label { Name = "lbDateJour" };
            lbNomForm = new Label { Name = "lbNomForm" };
            wpBoutonH = new WrapPanel { Name = "wpBoutonH" };
            wpCorpsRech = new WrapPanel { Name = "wpCorpsRech" };
            dgMouv = new Microsoft.Windows.Controls.DataGrid { Name = "dgMouv" };
            dgMouv.PreviewKeyUp += Window_PreviewKeyUp;

            wpTotDispo = new WrapPanel { Name = "wpTotDispo" };
            lbTotStkDispo = new Label { Name = "lbTotStkDispo" };
            tbTotStkDispo = new TextBox { Name = "tbTotStkDispo" };
            lbTotValDispo = new Label { Name = "lbTotValDispo" };
            tbTotValDispo = new TextBox { Name = "tbTotValDispo" };

            wpTotSortie = new WrapPanel { Name = "wpTotSortie" };
            lbTotStkSortie = new Label { Name = "lbTotStkSortie" };
            tbTotStkSortie = new TextBox { Name = "tbTotStkSortie" };
            lbTotValSortie = new Label { Name = "lbTotValSortie" };
            tbTotValSortie = new TextBox { Name = "tbTotValSortie" };

            wpTotEntree = new WrapPanel { Name = "wpTotEntree" };
            lbTotStkEntree = new Label { Name = "lbTotStkEntree" };
            tbTotStkEntree = new TextBox { Name = "tbTotStkEntree" };
            lbTotValEntree = new Label { Name = "lbTotValEntree" };
            tbTotValEntree = new TextBox { Name = "tbTotValEntree" };

            wpAutre = new StackPanel { Name = "wpAutre" };
            lbNbrEnrg = new Label { Name = "lbNbrEnrg" };
            btChkEncode = new Button { Name = "btChkEncode" };
            btChkEncode.Click += btChkEncode_Click;
            ckbChkEncode = new CheckBox { Name = "ckbChkEncode" };

            wpImpression = new StackPanel { Name = "wpImpression" };
            btImpJournal = new Button { Name = "btImpJournal" };
            btImpJournal.Click += btImpJournal_Click;
            lbImprimer = new Label { Name = "lbImprimer" };
            btImpFiche = new Button { Name = "btImpFiche" };
            btImpFiche.Click += btImpFiche_Click;
            lbImpr = new Label { Name = "lbImpr" };

            wpFooter = new WrapPanel { Name = "wpFooter" };
            wpFiltre = new WrapPanel { Name = "wpFiltre" };
            lbFiltre = new Label { Name = "lbFiltre" };
            cbVariableFiltre = new ComboBox { Name = "cbVariableFiltre" };
            cbVariableFiltre.GotFocus += cbVariableFiltre_GotFocus;
            tbValeurFiltre = new TextBox { Name = "tbValeurFiltre" };
            tbValeurFiltre.PreviewKeyUp += tbValeurFiltre_PreviewKeyUp;
            ckbisStrict = new CheckBox { Name = "ckbisStrict" };
            btFiltrer = new Button { Name = "btFiltrer" };
            btFiltrer.Click += btFiltrer_Click;
            btMoins = new Button { Name = "btMoins" };
            btMoins.Click += btMoins_Click;
            btPlus = new Button { Name = "btPlus" };
            btPlus.Click += btPlus_Click;
            lbvideGroupe = new Label { Name = "lbvideGroupe" };
            lbGroupe = new Label { Name = "lbGroupe" };
            cbVariableGroupe1 = new ComboBox { Name = "cbVariableGroupe1" };
            cbVariableGroupe1.GotFocus += cbVariableGroupe1_GotFocus;
            cbVariableGroupe2 = new ComboBox { Name = "cbVariableGroupe2" };
            cbVariableGroupe2.GotFocus += cbVariableGroupe2_GotFocus;
            btGroupe = new Button { Name = "btGroupe" };
            btGroupe.Click += btGroupe_Click;

            wpBoutonB = new WrapPanel { Name = "wpBoutonB" };
            btEnregistrer = new Button { Name = "btEnregistrer" };
            btEnregistrer.Click += btEnregistrer_Click;
            btRapport = new Button { Name = "btRapport" };
            btRapport.Click += btRapport_Click;

            gGroupage = new Grid { Name = "gGroupage" };
            lbGroupage = new Label { Name = "lbGroupage" };
            btExpGroupage = new Button { Name = "btExpGroupage" };
            btExpGroupage.Click += btExpGroupage_Click;
            lbBack = new Label { Name = "lbBack" };
            btQuitGroupage = new Button { Name = "btQuitGroupage" };
            btQuitGroupage.Click += btQuitGroupage_Click;
            ltbGroupage = new ListBox { Name = "ltbGroupage" };

            _blocListExport = new Border { Name = "_blocListExport" };
            wpChoixExport = new WrapPanel { Name = "wpChoixExport" };
            lbxTitre = new Label { Name = "lbxTitre" };
            btQuitChoixF = new Button { Name = "btQuitChoixF" };
            btQuitChoixF.Click += btQuitChoixF_Click;
            ckbTous = new CheckBox { Name = "ckbTous" };
            ckbTous.Checked += ckb_Checked;
            ckbEntete = new CheckBox { Name = "ckbEntete" };
            ckbPays = new CheckBox { Name = "ckbPays" };
            lstb_choix = new ListBox { Name = "lstb_choix" };
            cbSavedSelect = new ComboBox { Name = "cbSavedSelect" };
            cbSavedSelect.LostFocus += cbSavedSelect_LostFocus;
            cbSavedSelect.SelectionChanged += cbSavedSelect_SelectionChanged;
            tbTitreRapport = new TextBox { Name = "tbTitreRapport" };
            btSaveSelect = new Button { Name = "btSaveSelect" };
            btSaveSelect.Click += btSaveSelect_Click;
            btImprimerSelect = new Button { Name = "btImprimerSelect" };
            btImprimerSelect.Click += btImprimerSelect_Click;
            lbVideXS = new Button { Name = "lbVideXS" };
            btValiderExport = new Button { Name = "btValiderExport" };
            btValiderExport.Click += btValiderExport_Click;

            wpNomForm.Children.Add(lbDateJour);
            wpNomForm.Children.Add(lbNomForm);
            wpHeader.Children.Add(wpNomForm);
            wpHeader.Children.Add(wpBoutonH);

            wpTotDispo.Children.Add(lbTotStkDispo);
            wpTotDispo.Children.Add(tbTotStkDispo);
            wpTotDispo.Children.Add(lbTotValDispo);
            wpTotDispo.Children.Add(tbTotValDispo);

            wpTotSortie.Children.Add(lbTotStkSortie);
            wpTotSortie.Children.Add(tbTotStkSortie);
            wpTotSortie.Children.Add(lbTotValSortie);
            wpTotSortie.Children.Add(tbTotValSortie);

            wpTotEntree.Children.Add(lbTotStkEntree);
            wpTotEntree.Children.Add(tbTotStkEntree);
            wpTotEntree.Children.Add(lbTotValEntree);
            wpTotEntree.Children.Add(tbTotValEntree);

            wpAutre.Children.Add(lbNbrEnrg);
            wpAutre.Children.Add(btChkEncode);
            wpAutre.Children.Add(ckbChkEncode);

            wpImpression.Children.Add(btImpJournal);
            wpImpression.Children.Add(lbImprimer);
            wpImpression.Children.Add(btImpFiche);
            wpImpression.Children.Add(lbImpr);

            wpCorpsRech.Children.Add(dgMouv);
            wpCorpsRech.Children.Add(wpTotDispo);
            wpCorpsRech.Children.Add(wpTotSortie);
            wpCorpsRech.Children.Add(wpTotEntree);
            wpCorpsRech.Children.Add(wpAutre);
            wpCorpsRech.Children.Add(wpImpression);

            wpFiltre.Children.Add(lbFiltre);
            wpFiltre.Children.Add(cbVariableFiltre);
            wpFiltre.Children.Add(tbValeurFiltre);
            wpFiltre.Children.Add(ckbisStrict);
            wpFiltre.Children.Add(btFiltrer);
            wpFiltre.Children.Add(btMoins);
            wpFiltre.Children.Add(btPlus);
            wpFiltre.Children.Add(lbvideGroupe);
            wpFiltre.Children.Add(lbGroupe);
            wpFiltre.Children.Add(cbVariableGroupe1);
            wpFiltre.Children.Add(cbVariableGroupe2);
            wpFiltre.Children.Add(btGroupe);

            wpBoutonB.Children.Add(btEnregistrer);
            wpBoutonB.Children.Add(btRapport);

            wpFooter.Children.Add(wpFiltre);
            wpFooter.Children.Add(wpBoutonB);

            gGroupage.Children.Add(lbGroupage);
            gGroupage.Children.Add(btExpGroupage);
            gGroupage.Children.Add(lbBack);
            gGroupage.Children.Add(btQuitGroupage);
            gGroupage.Children.Add(ltbGroupage);

            wpChoixExport.Children.Add(lbxTitre);
            wpChoixExport.Children.Add(btQuitChoixF);
            wpChoixExport.Children.Add(ckbTous);
            wpChoixExport.Children.Add(ckbEntete);
            wpChoixExport.Children.Add(ckbPays);
            wpChoixExport.Children.Add(lstb_choix);
            wpChoixExport.Children.Add(cbSavedSelect);
            wpChoixExport.Children.Add(tbTitreRapport);
            wpChoixExport.Children.Add(btSaveSelect);
            wpChoixExport.Children.Add(btImprimerSelect);
            wpChoixExport.Children.Add(lbVideXS);
            wpChoixExport.Children.Add(btValiderExport);
            _blocListExport.Child = wpChoixExport;

            spMain.Children.Add(imgLogoS);
            spMain.Children.Add(wpHeader);
            spMain.Children.Add(wpCorpsRech);
            spMain.Children.Add(wpFooter);
            spMain.Children.Add(gGroupage);
            spMain.Children.Add(_blocListExport);

            this.Content = spMain;
        }
        
        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Hide();
                this.Close();
            }
        }


        private void cbVariableGroupe1_GotFocus(object sender, RoutedEventArgs e)
        {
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
            tbValeurFiltre.Focus();
        }
        
        


        /*------- Contrôle d'Entree  et de Sortie pour Export ---------*/
        /* ---- Export de la liste ---- Tout Exporter
        */


        private void ckb_Checked(object sender, RoutedEventArgs e)
        {
            tbTitreRapport.Text = "Journal mouvement";
        }

        private void btValiderExport_Click(object sender, RoutedEventArgs e)
        {
            if (ComptaMatCommun.FilePath == null)
            {
                MessageBox.Show("Selectionner un fichier Excel!");
                return;
            }


            bdmouv.AjouteMouvAlasortie();
            bdmouv.OrdreExcel();
            System.Data.DataTable bdAED = new System.Data.DataTable();
            int nbrLigne = 0;

            var journauxFiltres = dgMouv.Items.Cast<Journalmouv>().ToList();

            int? dernJournal = 0;
            string colonneCDE = "";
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

      



        private System.Data.DataTable DonneeCmdEnt(System.Data.DataTable bdAED, int nbrLigneEnt)
        {

            var journauxFiltresEnt = dgMouv.Items.Cast<Journalmouv>().Where(jour => jour.StkEntree != 0).OrderBy(jour => jour.unjournal).ToList();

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
                    bdAED.Rows[i + 1]["R"] = "Remise";
                    bdAED.Rows[i + 1]["S"] = "Montant";


                    //ENTREE DES LIGNES DE VALEUR
                    bdAED.Rows[i + 1]["I"] = jour.Reference;
                    bdAED.Rows[i + 1]["J"] = jour.Nomclient;
                    bdAED.Rows[i + 1]["K"] = jour.StkEntree;
                    var entree = bdmouv.FindLigneSorti(jour.Reference, jour.Transaction);
                    double remise = 0d;

                    if (entree != null)
                    {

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


                    bdAED.Rows[i + 1]["L"] = jour.ValeurEntree / jour.StkEntree;
                    bdAED.Rows[i + 1]["M"] = (jour.ValeurEntree / jour.StkEntree) * jour.StkEntree;


                    dernJournal = (int)jour.unjournal;
                    i++;

                    if (bdAED.Rows.Count != i + 2)
                    {

                        if (dernJournal == 0) i++;

                        for (int c = bdAED.Rows.Count; c != i + 2; c++)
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

    private System.Data.DataTable DonneeCmdSor(System.Data.DataTable bdAED, int nbrLigneEnt)
    {

        var journauxFiltresEnt = dgMouv.Items.Cast<Journalmouv>().Where(jour => jour.StkSortie != 0).OrderBy(jour => jour.unjournal).ToList();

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

                //ENTREE DES LIGNES DE VALEUR
                bdAED.Rows[i + 1]["I"] = jour.Reference;
                bdAED.Rows[i + 1]["J"] = jour.Nomclient;
                bdAED.Rows[i + 1]["K"] = jour.StkSortie;
                var sortie = bdmouv.FindLigneSorti(jour.Reference, jour.Transaction);

                if (sortie != null)
                {
                    bdAED.Rows[i + 1]["S"] = sortie.mntht*-1;
                }


                bdAED.Rows[i + 1]["L"] = jour.ValSortie / jour.StkSortie;
                bdAED.Rows[i + 1]["M"] = (jour.ValSortie / jour.StkSortie) * jour.StkSortie*-1;


                dernJournal = (int)jour.unjournal;
                i++;

                if (bdAED.Rows.Count != i + 2)
                {

                    if (dernJournal == 0) i++;

                    for (int c = bdAED.Rows.Count; c != i + 2; c++)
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

            charger_txtFileList(@"..\Ressources\Journal_Mouvement.txt");

            MessageBox.Show("Fichier enregistré!!");

            tw.Close();
            x.Close();



        }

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
                ActualCompta(FiltreListe);

                dgMouv.IsReadOnly = true;


            }
        }

        private void btFiltrer_Click(object sender, RoutedEventArgs e)
        {
            tbTotStkDispo.Clear();
            tbTotStkEntree.Clear();
            tbTotStkSortie.Clear();
            tbTotValDispo.Clear();
            tbTotValEntree.Clear();
            tbTotValSortie.Clear();

            var ListeEnCours = dgMouv.Items.Cast<Journalmouv>().ToList();


            if (cbVariableFiltre.SelectedItem != null)
            {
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

            if (tbTitreRapport.Text == "") tbTitreRapport.Text = "Rapport compta Matière";

            var Journaux = dgMouv.Items.Cast<Journalmouv>().ToList();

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
            lbvideGroupe.Visibility = Visibility.Visible;
            cbVariableGroupe1.Visibility = Visibility.Visible;
            cbVariableGroupe2.Visibility = Visibility.Visible;
            btGroupe.Visibility = Visibility.Visible;

            cbVariableGroupe1.SelectedIndex = 2;
            cbVariableGroupe2.SelectedIndex = 5;
        }

        private void btMoins_Click(object sender, RoutedEventArgs e)
        {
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
