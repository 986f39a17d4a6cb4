/*
 * Builds the journal-of-movements window entirely in code and defines the row types it works with.
 * Mouv_Map and stk_H_Map are plain records of movement keys and dates, with ToString output for
 * text display. Journalmouv is a bindable row: each property setter raises PropertyChanged only
 * when the value actually changes, so a grid bound to it refreshes per cell. InitializeComponent
 * creates every control, hooks its events to the window's handler methods, nests the panels, and
 * sets the DockPanel as the window content.
 */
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
    /// <summary>
    /// Five-field record for a movement's journal index, order, date, key and index. ToString
    /// formats the date with ToShortDateString, which follows the current culture.
    /// </summary>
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

    /// <summary>
    /// Same five fields as Mouv_Map plus two integer max_ fields, and ToString appends those two
    /// after the shared text.
    /// </summary>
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

    /// <summary>
    /// Each property uses the same pattern: compare with the backing field, assign, then raise
    /// PropertyChanged. An equal value raises nothing, so rebinding the same data causes no extra
    /// UI updates. Most numeric and date values are nullable, so an empty database cell can stay
    /// null instead of becoming 0.
    /// </summary>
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
        /// <summary>
        /// The backing field is a non-nullable DateTime, so the getter never returns null.
        /// Assigning null stores DateTime.MinValue through GetValueOrDefault. Because a DateTime
        /// compared with null is never equal, every null assignment passes the check and raises the
        /// event.
        /// </summary>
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
                    this._Date = value.GetValueOrDefault();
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

        /// <summary>
        /// Nulls concatenate as empty strings, so missing values leave consecutive spaces. For
        /// example, a row with only unjournal = 5 set starts "5  " and continues with bare
        /// separators. _Date is printed with both date and time.
        /// </summary>
        public override string ToString()
        {
            return _unjournal + " " + _Affcommande + " " + _Reference + " " + _Nom + " " + _Quantite + " " + _Majeur
                + " " + _Date + " " + _Transaction + " " + _Cle_mouv + " " + _opMvt + " " + _Sens + " "
                + _StkDispo + " " + _valeurDispo + " " + _StkSortie + " " + _valSortie + " "
                + _Stkentree + " " + _valeurEntree + " " + _lastModif;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this with no
        /// argument and the event name always matches the property. The handler is copied to a
        /// local first, so a subscriber removed between the null check and the call cannot cause a
        /// null reference.
        /// </summary>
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
        /// <summary>
        /// These control fields are assigned only in InitializeComponent. They stay null until it
        /// runs, so any handler that touches them needs InitializeComponent to have been called
        /// first.
        /// </summary>
        private StackPanel spMain, wpNomForm, wpAutre, wpImpression;
        private WrapPanel wpHeader, wpBoutonH, wpCorpsRech, wpTotDispo, wpTotSortie, wpTotEntree, wpFooter, wpFiltre, wpBoutonB, wpChoixExport;
        private Image imgLogoS;
        /// <summary>
        /// Fully qualified so the field resolves to the toolkit DataGrid from
        /// Microsoft.Windows.Controls and not to any DataGrid in System.Windows.Controls, since
        /// both namespaces are imported.
        /// </summary>
        private Microsoft.Windows.Controls.DataGrid dgMouv;
        private Label lbDateJour, lbNomForm, lbTotStkDispo, lbTotValDispo, lbTotStkSortie, lbTotValSortie, lbTotStkEntree, lbTotValEntree, lbNbrEnrg,
            lbImprimer, lbImpr, lbFiltre, lbvideGroupe, lbGroupe, lbGroupage, lbBack, lbxTitre;
        private TextBox tbTotStkDispo, tbTotValDispo, tbTotStkSortie, tbTotValSortie, tbTotStkEntree, tbTotValEntree, tbValeurFiltre, tbTitreRapport;
        private Button btChkEncode, btImpJournal, btImpFiche, btFiltrer, btMoins, btPlus, btGroupe, btEnregistrer, btRapport, btExpGroupage, btQuitGroupage,
            btQuitChoixF, btSaveSelect, btImprimerSelect, lbVideXS, btValiderExport;
        private CheckBox ckbChkEncode, ckbisStrict, ckbTous, ckbEntete, ckbPays;
        private ComboBox cbVariableFiltre, cbVariableGroupe1, cbVariableGroupe2, cbSavedSelect;
        private ListBox ltbGroupage, lstb_choix;
        /// <summary>
        /// Overlay for grouping results that starts collapsed. Row 0 is auto-sized and holds the
        /// title, export button, spacer and close button, all aligned within that one row. Row 1
        /// takes the remaining height for ltbGroupage. btExpGroupage's right margin of 85 is the
        /// 80-wide close button plus 5, so the two right-aligned buttons sit side by side instead
        /// of overlapping.
        /// </summary>
        private Grid gGroupage;
        /// <summary>
        /// Collapsed column-choice panel, 320 wide, holding a 310-wide WrapPanel. The widths decide
        /// the rows. Title 270 + close 30 = 300 fits on one line. The list, saved-selection combo
        /// and title box are each 300 wide and get their own lines. Save 100 + print 100 + spacer
        /// 10 + export 90 = 300 shares the last line.
        /// </summary>
        private Border _blocListExport;

        /// <summary>
        /// Builds the whole visual tree in code. Order matters in two places. First, gCorps is a
        /// single-cell Grid, so spMain, gGroupage and _blocListExport share one cell and the later
        /// children draw on top; showing an overlay hides the main view beneath it. Second, in the
        /// final DockPanel, wpFooter is docked to the bottom and gCorps, as the last child, fills
        /// the rest because LastChildFill defaults to true. The DockPanel.SetDock call before the
        /// footer is added still takes effect, since it sets an attached property on the element
        /// itself.
        /// </summary>
        public void InitializeComponent()
        {
            Title = "Compta Mat : Journal des mouvements"; Width = 1100; Height = 760; WindowStartupLocation = WindowStartupLocation.CenterScreen;
            spMain = new StackPanel { Name = "spMain" };
            imgLogoS = new Image { Name = "imgLogoS", Height = 60, Width = 120, HorizontalAlignment = HorizontalAlignment.Left };
            wpHeader = new WrapPanel { Name = "wpHeader" };
            wpNomForm = new StackPanel { Name = "wpNomForm", Width = 760 };
            lbDateJour = new Label { Name = "lbDateJour", HorizontalContentAlignment = HorizontalAlignment.Right };
            lbNomForm = new Label { Name = "lbNomForm", Content = "JOURNAL DES MOUVEMENTS", FontSize = 20, HorizontalContentAlignment = HorizontalAlignment.Center };
            wpBoutonH = new WrapPanel { Name = "wpBoutonH" };
            wpCorpsRech = new WrapPanel { Name = "wpCorpsRech" };
            dgMouv = new Microsoft.Windows.Controls.DataGrid { Name = "dgMouv", Height = 360, Width = 1070 };
            dgMouv.PreviewKeyUp += Window_PreviewKeyUp;

            wpTotDispo = new WrapPanel { Name = "wpTotDispo" };
            lbTotStkDispo = new Label { Name = "lbTotStkDispo", Content = "Total quantité disponible :" };
            tbTotStkDispo = new TextBox { Name = "tbTotStkDispo", Width = 120, IsReadOnly = true, HorizontalContentAlignment = HorizontalAlignment.Right };
            lbTotValDispo = new Label { Name = "lbTotValDispo", Content = "Total valeur disponible :" };
            tbTotValDispo = new TextBox { Name = "tbTotValDispo", Width = 120, IsReadOnly = true, HorizontalContentAlignment = HorizontalAlignment.Right };

            wpTotSortie = new WrapPanel { Name = "wpTotSortie" };
            lbTotStkSortie = new Label { Name = "lbTotStkSortie", Content = "Total quantité sortie :" };
            tbTotStkSortie = new TextBox { Name = "tbTotStkSortie", Width = 120, IsReadOnly = true, HorizontalContentAlignment = HorizontalAlignment.Right };
            lbTotValSortie = new Label { Name = "lbTotValSortie", Content = "Total valeur sortie :" };
            tbTotValSortie = new TextBox { Name = "tbTotValSortie", Width = 120, IsReadOnly = true, HorizontalContentAlignment = HorizontalAlignment.Right };

            wpTotEntree = new WrapPanel { Name = "wpTotEntree" };
            lbTotStkEntree = new Label { Name = "lbTotStkEntree", Content = "Total quantité entrée :" };
            tbTotStkEntree = new TextBox { Name = "tbTotStkEntree", Width = 120, IsReadOnly = true, HorizontalContentAlignment = HorizontalAlignment.Right };
            lbTotValEntree = new Label { Name = "lbTotValEntree", Content = "Total valeur entrée :" };
            tbTotValEntree = new TextBox { Name = "tbTotValEntree", Width = 120, IsReadOnly = true, HorizontalContentAlignment = HorizontalAlignment.Right };

            wpAutre = new StackPanel { Name = "wpAutre" };
            lbNbrEnrg = new Label { Name = "lbNbrEnrg", Width = 200 };
            btChkEncode = new Button { Name = "btChkEncode", Content = "Tous", Width = 90 };
            btChkEncode.Click += btChkEncode_Click;
            ckbChkEncode = new CheckBox { Name = "ckbChkEncode", Content = "Encodé" };

            wpImpression = new StackPanel { Name = "wpImpression" };
            btImpJournal = new Button { Name = "btImpJournal", Content = "Imprimer", Width = 90 };
            btImpJournal.Click += btImpJournal_Click;
            lbImprimer = new Label { Name = "lbImprimer", Content = "Journal", HorizontalContentAlignment = HorizontalAlignment.Center };
            btImpFiche = new Button { Name = "btImpFiche", Content = "Imprimer", Width = 90 };
            btImpFiche.Click += btImpFiche_Click;
            lbImpr = new Label { Name = "lbImpr", Content = "Fiches de stock", HorizontalContentAlignment = HorizontalAlignment.Center };

            wpFooter = new WrapPanel { Name = "wpFooter" };
            wpFiltre = new WrapPanel { Name = "wpFiltre" };
            lbFiltre = new Label { Name = "lbFiltre", Content = "Filtrer par :" };
            cbVariableFiltre = new ComboBox { Name = "cbVariableFiltre", Width = 130 };
            cbVariableFiltre.GotFocus += cbVariableFiltre_GotFocus;
            tbValeurFiltre = new TextBox { Name = "tbValeurFiltre", Width = 150 };
            tbValeurFiltre.PreviewKeyUp += tbValeurFiltre_PreviewKeyUp;
            ckbisStrict = new CheckBox { Name = "ckbisStrict", Content = "Strict", VerticalAlignment = VerticalAlignment.Center };
            btFiltrer = new Button { Name = "btFiltrer", Content = "Filtrer", Width = 60 };
            btFiltrer.Click += btFiltrer_Click;
            btMoins = new Button { Name = "btMoins", Content = "ET", Width = 30, Background = System.Windows.Media.Brushes.LightGray };
            btMoins.Click += btMoins_Click;
            btPlus = new Button { Name = "btPlus", Content = "OU", Width = 30, Background = System.Windows.Media.Brushes.LightGray };
            btPlus.Click += btPlus_Click;
            lbvideGroupe = new Label { Name = "lbvideGroupe", Width = 20 };
            lbGroupe = new Label { Name = "lbGroupe", Content = "Grouper par :" };
            cbVariableGroupe1 = new ComboBox { Name = "cbVariableGroupe1", Width = 120 };
            cbVariableGroupe1.GotFocus += cbVariableGroupe1_GotFocus;
            cbVariableGroupe2 = new ComboBox { Name = "cbVariableGroupe2", Width = 120 };
            cbVariableGroupe2.GotFocus += cbVariableGroupe2_GotFocus;
            btGroupe = new Button { Name = "btGroupe", Content = "Grouper", Width = 70 };
            btGroupe.Click += btGroupe_Click;

            wpBoutonB = new WrapPanel { Name = "wpBoutonB" };
            btEnregistrer = new Button { Name = "btEnregistrer", Content = "Enregistrer", Width = 80 };
            btEnregistrer.Click += btEnregistrer_Click;
            btRapport = new Button { Name = "btRapport", Content = "Rapport", Width = 80 };
            btRapport.Click += btRapport_Click;

            gGroupage = new Grid { Name = "gGroupage", Visibility = Visibility.Collapsed, Background = System.Windows.Media.Brushes.White };
            lbGroupage = new Label { Name = "lbGroupage", FontSize = 14, HorizontalAlignment = HorizontalAlignment.Left };
            btExpGroupage = new Button { Name = "btExpGroupage", Content = "Exporter", Width = 80, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 0, 85, 0) };
            btExpGroupage.Click += btExpGroupage_Click;
            lbBack = new Label { Name = "lbBack", Width = 0, Background = System.Windows.Media.Brushes.WhiteSmoke };
            btQuitGroupage = new Button { Name = "btQuitGroupage", Content = "Fermer", Width = 80, HorizontalAlignment = HorizontalAlignment.Right };
            btQuitGroupage.Click += btQuitGroupage_Click;
            ltbGroupage = new ListBox { Name = "ltbGroupage" };
            gGroupage.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gGroupage.RowDefinitions.Add(new RowDefinition());
            Grid.SetRow(ltbGroupage, 1);

            _blocListExport = new Border { Name = "_blocListExport", Visibility = Visibility.Collapsed, Width = 320, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top,
                Background = System.Windows.Media.Brushes.White, BorderBrush = System.Windows.Media.Brushes.Gray, BorderThickness = new Thickness(1) };
            wpChoixExport = new WrapPanel { Name = "wpChoixExport", Width = 310 };
            lbxTitre = new Label { Name = "lbxTitre", Content = "Choix des colonnes", Width = 270 };
            btQuitChoixF = new Button { Name = "btQuitChoixF", Content = "X", Width = 30 };
            btQuitChoixF.Click += btQuitChoixF_Click;
            ckbTous = new CheckBox { Name = "ckbTous", Content = "Toutes", Margin = new Thickness(3) };
            ckbTous.Checked += ckb_Checked;
            ckbEntete = new CheckBox { Name = "ckbEntete", Content = "En-tête", Margin = new Thickness(3), IsChecked = true };
            ckbPays = new CheckBox { Name = "ckbPays", Content = "Paysage", Margin = new Thickness(3) };
            lstb_choix = new ListBox { Name = "lstb_choix", Width = 300, Height = 250, SelectionMode = SelectionMode.Extended };
            cbSavedSelect = new ComboBox { Name = "cbSavedSelect", Width = 300, IsEditable = true };
            cbSavedSelect.LostFocus += cbSavedSelect_LostFocus;
            cbSavedSelect.SelectionChanged += cbSavedSelect_SelectionChanged;
            tbTitreRapport = new TextBox { Name = "tbTitreRapport", Width = 300 };
            btSaveSelect = new Button { Name = "btSaveSelect", Content = "Sauvegarder", Width = 100 };
            btSaveSelect.Click += btSaveSelect_Click;
            btImprimerSelect = new Button { Name = "btImprimerSelect", Content = "Imprimer", Width = 100 };
            btImprimerSelect.Click += btImprimerSelect_Click;
            lbVideXS = new Button { Name = "lbVideXS", Width = 10 };
            btValiderExport = new Button { Name = "btValiderExport", Content = "Exporter", Width = 90 };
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
            DockPanel.SetDock(wpFooter, Dock.Bottom);
            Grid gCorps = new Grid();
            gCorps.Children.Add(spMain);
            gCorps.Children.Add(gGroupage);
            gCorps.Children.Add(_blocListExport);

            this.Content = new DockPanel { Children = { wpFooter, gCorps } };
        }
    }
}
