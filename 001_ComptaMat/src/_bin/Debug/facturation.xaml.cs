/*
 * Drives an invoice window for materials. It loads the tb_Matiere table once at construction,
 * builds invoice rows as WrapPanels of ten controls inside itmDetSortie, and recomputes line and
 * invoice totals from focus and key events. Handlers reach each row's children by position (0
 * number, 1 designation, 2 reference, 3 unit price, 4 quantity, 5 line discount, 6 amount, 7 lot,
 * 8 and 9 dates), so they all depend on that order. Choosing a material by designation or
 * reference fills price, stock limit and defaults, and leaving a price, quantity or discount box
 * recomputes the line. Every change to a line amount triggers a full recomputation of tax, general
 * discount, BIC, total and balance.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Windows.Controls;
using System.Printing;
using DatePicker = Microsoft.Windows.Controls.DatePicker;

namespace ComptaMat
{
    public partial class Facturation : Window
    {
        /// <summary>
        /// Database objects used only in the constructor to fill mesMatiere. That in-memory
        /// material list is read by both lookup handlers and by every designation combo box.
        /// </summary>
        OleDbConnection Conn = new OleDbConnection();
        OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
        DataSet dsMatiere = new DataSet();
        DataTable mesMatiere = new DataTable();

       //============ Variables Generales ============
        private string _nomTVA = "TVA";
        /// <summary>
        /// Defaults kept when the global settings cannot be parsed in the constructor. _TVA and
        /// _BIC are percentages, and _decimal is the display precision; a precision of 0 routes
        /// every computed amount through _getFonct.double_to_int.
        /// </summary>
        private double _TVA = 19;
        private string _nomBIC = "BIC";        
        private double _BIC = 2;
        private int _decimal = 2;
        /// <summary>
        /// Stock ceiling used for a quantity box whose Tag has not been set by a material lookup.
        /// Each lookup overwrites it with the matched StockTotalMat.
        /// </summary>
        private double _qtMaxDispo = 5;
        private string _deviz = "F CFA";

       //============ Variables calcul Facture    Mat  ==================
        private  WrapPanel  wpItem ;
        /// <summary>
        /// Scratch references to the controls of whichever row the current handler is working on.
        /// They are reassigned on every event and do not stay bound to one row.
        /// </summary>
        private  TextBox tbPrixUnitaire, tbQuantite, tbRemise, tbMotant ;
        private  ComboBox cbDesignation ;
        private  TextBox tbReference, tbNumOrdre, tbNumLot ;
        private DatePicker dpDateFabriq, dpDatePeremp ;
        /// <summary>
        /// Running invoice figures shared by all handlers. _Rmz is the general discount rate in
        /// percent, _RmzItm is the current line discount rate, and the _mont fields hold the
        /// amounts the totals code recomputes and displays.
        /// </summary>
        private  double  _montTVA = 0, _montBIC = 0, _Rmz = 0,_RmzItm = 0, _montRmz = 0, _montTotalHT = 0, _montItemHT = 0, _montTotalTTC = 0, _montAcompte = 0, _montResteApayer = 0, _Quantite = 0, _PrixUnitaire = 0;
        /// <summary>
        /// Holds either a 1-based row position or a new row number, depending on the handler. Its
        /// value only means something inside the handler that just set it.
        /// </summary>
        private int _numOrdre = 0;
        /// <summary>
        /// Set by tbMontant_GotFocus when the row after the current one is the last row and has
        /// been collapsed to zero height.
        /// </summary>
        private bool _isSupEnd = false;
        /// <summary>
        /// When true, line discounts are ignored and forced to 0. Both lookup handlers reset it to
        /// false.
        /// </summary>
        private bool isRmizNonApp = false;
        private lesFonctions _getFonct = new lesFonctions();
        /// <summary>
        /// Both lookup handlers set this to true before reading it, which leaves the unit price box
        /// editable after a material is chosen.
        /// </summary>
        private bool isPrixReviz = true;

        /// <summary>
        /// Reads tax, BIC, precision and currency from varsGlobe, then loads the whole material
        /// table sorted by description.
        /// </summary>
        public Facturation()
        {
            InitializeComponent();
            try
            {
                // Parse failures are swallowed. Assignments made before the failing parse stay,
                // later fields keep their declared defaults, and the two labels are not updated.
                _nomTVA = varsGlobe._NomTaxe; _TVA = double.Parse(varsGlobe._ValeurTaxe);
                _nomBIC = varsGlobe._NomBIC; _BIC = double.Parse(varsGlobe._ValeurBIC);
                _decimal = int.Parse(varsGlobe._PrecisionDeci); _deviz = varsGlobe._Devise;
                // The rate is shown with the format string that _getFonct.format builds from the
                // value and the precision.
                lbTVA.Content = _nomTVA + " (" + _TVA.ToString(_getFonct.format(_TVA.ToString(), _decimal)) + "%) :";
                lbBIC.Content = _nomBIC + " (" + _BIC.ToString(_getFonct.format(_BIC.ToString(), _decimal)) + "%) :";
            }
            catch (Exception) { }
            try
            {
                // The connection is opened only for the fill and closed right after. On failure it
                // is closed in the handler, and mesMatiere stays the empty table created with the
                // field.
                Conn.ConnectionString = ConnexionDATA._stringCon;
                Conn.Open();
                MyAdapter.SelectCommand = new OleDbCommand("select * from tb_Matiere order by DescripMat", Conn);
                MyAdapter.Fill(dsMatiere, "tb_Matiere");
                mesMatiere = dsMatiere.Tables["tb_Matiere"];
                Conn.Close();
            }
            catch (Exception ex) { Conn.Close(); MessageBox.Show(ex.Message, "Compta Mat : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        /// <summary>
        /// Appends one invoice row to itmDetSortie and focuses its designation box. lesData must
        /// hold at least ten strings: indexes 1 to 9 fill designation, reference, price, quantity,
        /// discount, amount, lot and the two dates. The row number comes from the _numOrdre
        /// parameter, which shadows the field of the same name.
        /// </summary>
        private void AjoutLigneOperation(int _numOrdre, string[] lesData)
        {
            try
            {
                // Pads the row number to three digits for display and control names: 5 gives
                // "005", 42 gives "042", and 120 stays "120".
                string numOp = _numOrdre > 99 ? _numOrdre.ToString() : _numOrdre > 9 ? "0" + _numOrdre : "00" + _numOrdre;
                wpItem = new WrapPanel();
                wpItem.Name = "itm" + numOp;
                // Even rows borrow the background of lbTotalHT and odd rows are transparent,
                // giving alternating stripes. wpItem_LostFocus applies the same rule again after a
                // row has been highlighted.
                wpItem.Background = _numOrdre % 2 == 0 ? lbTotalHT.Background : Brushes.Transparent;
                // GotFocus, LostFocus and PreviewKeyUp are routed events, so these handlers run
                // whenever any child control of the row gains or loses focus or receives a key.
                wpItem.GotFocus += new RoutedEventHandler(wpItem_GotFocus);
                wpItem.LostFocus += new RoutedEventHandler(wpItem_LostFocus);
                wpItem.PreviewKeyUp += new KeyEventHandler(wpItem_PreviewKeyUp);

                // Child 0 is the read-only row number. It is also the focus target when moving
                // between rows with the arrow keys.
                tbNumOrdre = new TextBox(); tbNumOrdre.Name = "tbNumLigne" + numOp; tbNumOrdre.Width = 30; tbNumOrdre.BorderBrush = Brushes.LightGray;
                tbNumOrdre.HorizontalContentAlignment = HorizontalAlignment.Right; tbNumOrdre.Background = Brushes.Transparent;
                tbNumOrdre.BorderThickness = new Thickness(0, 0, 1, 1);
                tbNumOrdre.MaxHeight = 60; tbNumOrdre.IsReadOnly = true;
                tbNumOrdre.Text = numOp;
                wpItem.Children.Add(tbNumOrdre);

                // Child 1 is the editable designation, bound to the material list. Leaving it runs
                // the lookup by description in cbMatiere_LostFocus.
                cbDesignation = new ComboBox(); cbDesignation.Name = "cbDesignationMat" + numOp; cbDesignation.Width = 203; cbDesignation.BorderBrush = Brushes.LightGray;
                cbDesignation.IsEditable = true; cbDesignation.Background = Brushes.Transparent;
                cbDesignation.BorderThickness = new Thickness(0, 0, 1, 1);
                cbDesignation.MaxHeight = 60;
                cbDesignation.LostFocus += new RoutedEventHandler(cbMatiere_LostFocus);
                cbDesignation.Text = lesData[1];
                cbDesignation.ItemsSource = mesMatiere.AsDataView(); cbDesignation.DisplayMemberPath = "DescripMat";
                wpItem.Children.Add(cbDesignation);

                // Child 2 is the reference, read-only until the designation is left empty. Its
                // GotFocus handler skips a read-only reference and goes straight to the quantity.
                tbReference = new TextBox(); tbReference.Name = "tbReferenceMat" + numOp; tbReference.Width = 110; tbReference.BorderBrush = Brushes.LightGray;
                tbReference.Background = Brushes.Transparent;
                tbReference.BorderThickness = new Thickness(0, 0, 1, 1);
                tbReference.MaxHeight = 60; tbReference.GotFocus += new RoutedEventHandler(tbReference_GotFocus); tbReference.LostFocus += new RoutedEventHandler(tbReference_LostFocus);
                tbReference.IsReadOnly = true; tbReference.TextWrapping = TextWrapping.Wrap;
                tbReference.Text = lesData[2];
                wpItem.Children.Add(tbReference);

                // Child 3 is the unit price, read-only until a lookup makes it editable. Leaving
                // it recomputes the line.
                tbPrixUnitaire = new TextBox(); tbPrixUnitaire.Name = "tbPrixUnitaireMat" + numOp; tbPrixUnitaire.Width = 100; tbPrixUnitaire.BorderBrush = Brushes.LightGray;
                tbPrixUnitaire.HorizontalContentAlignment = HorizontalAlignment.Right; tbPrixUnitaire.Background = Brushes.Transparent;
                tbPrixUnitaire.BorderThickness = new Thickness(0, 0, 1, 1);
                tbPrixUnitaire.MaxHeight = 60; tbPrixUnitaire.LostFocus += new RoutedEventHandler(tbPrixQuantRemizMat_LostFocus);
                tbPrixUnitaire.IsReadOnly = true;
                tbPrixUnitaire.Text = lesData[3];
                wpItem.Children.Add(tbPrixUnitaire);

                // Child 4 is the quantity. Its Tag receives the available stock on lookup, and
                // Enter here moves on through the amount handling.
                tbQuantite = new TextBox(); tbQuantite.Name = "tbQTCmdMat" + numOp; tbQuantite.Width = 70; tbQuantite.BorderBrush = Brushes.LightGray;
                tbQuantite.HorizontalContentAlignment = HorizontalAlignment.Right; tbQuantite.Background = Brushes.Transparent;
                tbQuantite.BorderThickness = new Thickness(0, 0, 1, 1);
                tbQuantite.MaxHeight = 60; tbQuantite.LostFocus += new RoutedEventHandler(tbPrixQuantRemizMat_LostFocus);
                tbQuantite.PreviewKeyUp += new KeyEventHandler(wpQtRemz_PreviewKeyUp);
                tbQuantite.Text = lesData[4];
                wpItem.Children.Add(tbQuantite);

                // Child 5 is the line discount in percent. Enter or Tab here moves on through
                // tbMontant_GotFocus.
                tbRemise = new TextBox(); tbRemise.Name = "tbRemiseMat" + numOp; tbRemise.Width = 50; tbRemise.BorderBrush = Brushes.LightGray;
                tbRemise.HorizontalContentAlignment = HorizontalAlignment.Right; tbRemise.Background = Brushes.Transparent;
                tbRemise.BorderThickness = new Thickness(0, 0, 1, 1);
                tbRemise.MaxHeight = 60; tbRemise.LostFocus += new RoutedEventHandler(tbPrixQuantRemizMat_LostFocus);
                tbRemise.PreviewKeyUp += new KeyEventHandler(wpQtRemz_PreviewKeyUp);
                tbRemise.Text = lesData[5];
                wpItem.Children.Add(tbRemise);

                // Child 6 is the read-only line amount. Any change to its text recomputes the
                // invoice totals, and focusing it either adds a row or moves to the next one.
                tbMotant = new TextBox(); tbMotant.Name = "tbMontantMat" + numOp; tbMotant.Width = 120; tbMotant.BorderBrush = Brushes.LightGray;
                tbMotant.HorizontalContentAlignment = HorizontalAlignment.Right; tbMotant.Background = Brushes.Transparent;
                tbMotant.BorderThickness = new Thickness(0, 0, 1, 1);
                tbMotant.MaxHeight = 60; tbMotant.TextChanged += new TextChangedEventHandler(tbMontantMat_TextChanged);
                tbMotant.GotFocus += new RoutedEventHandler(tbMontant_GotFocus);
                tbMotant.IsReadOnly = true;
                tbMotant.Text = lesData[6];
                wpItem.Children.Add(tbMotant);

                // Children 7 to 9 have zero width, so the lot number and the two dates travel with
                // the row without taking space. Both lookups clear them.
                tbNumLot = new TextBox(); tbNumLot.Name = "tbNumLotMat" + numOp; tbNumLot.Width = 0; tbNumLot.BorderBrush = Brushes.LightGray;
                tbNumLot.HorizontalContentAlignment = HorizontalAlignment.Right; tbNumLot.Background = Brushes.Transparent;
                tbNumLot.BorderThickness = new Thickness(0, 0, 1, 1);
                tbNumLot.MaxHeight = 78;
                tbNumLot.Text = lesData[7];
                wpItem.Children.Add(tbNumLot);

                dpDateFabriq = new DatePicker(); dpDateFabriq.Name = "dpDateFabriqMat" + numOp; dpDateFabriq.Width = 0; dpDateFabriq.BorderBrush = Brushes.LightGray;
                dpDateFabriq.Background = Brushes.Transparent;
                dpDateFabriq.BorderThickness = new Thickness(0, 0, 1, 1);
                dpDateFabriq.MaxHeight = 95;
                dpDateFabriq.Text = lesData[8];
                wpItem.Children.Add(dpDateFabriq);

                dpDatePeremp = new DatePicker(); dpDatePeremp.Name = "dpDatePerempMat" + numOp; dpDatePeremp.Width = 0; dpDatePeremp.BorderBrush = Brushes.LightGray;
                dpDatePeremp.Background = Brushes.Transparent;
                dpDatePeremp.BorderThickness = new Thickness(0, 0, 1, 1);
                dpDatePeremp.MaxHeight = 95;
                dpDatePeremp.Text = lesData[9];
                wpItem.Children.Add(dpDatePeremp);

                // The row joins the list only after all ten children are in place. Every handler
                // that indexes Children[0] to Children[9] relies on this exact order.
                itmDetSortie.Children.Add(wpItem);
                cbDesignation.Focus();
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        private void tbClient_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Enter or Tab in the client box moves focus to the client combo box.
            if (e.Key == Key.Tab || e.Key == Key.Enter) cbClient.Focus();
        }

        private void tbClient_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void lbClient_GotFocus(object sender, RoutedEventArgs e)
        {
            // Forwards focus from the label to the client text box.
            tbClient.Focus();
        }

        private void btQReference_Click(object sender, RoutedEventArgs e)
        {
            // Hides the reference panel that btRefClient_Click shows.
            brReference.Visibility = Visibility.Collapsed;
        }

        private void tbDureLivClient_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void btRefClient_Click(object sender, RoutedEventArgs e)
        {
            brReference.Visibility = Visibility.Visible;
        }


        #region Calcul Facture Matiere
        //=============calcul au pasage de couleur ==============
        private void wpItem_GotFocus(object sender, RoutedEventArgs e)
        {
            // Highlights the row in light cyan. The test reads the shared wpItem field, so the
            // sender is only adopted and painted when that field's row is not already highlighted.
            try
            {
                if (wpItem.Background != Brushes.LightCyan)
                {
                    wpItem = (WrapPanel)sender;
                    wpItem.Background = Brushes.LightCyan;
                }//Couleur ligne operation
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        private void wpItem_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                wpItem = (WrapPanel)sender;
                // Recomputes the row's 1-based position so the stripe stays correct after rows are
                // added. For example, the row at index 2 gets position 3 and a transparent
                // background.
                _numOrdre = itmDetSortie.Children.IndexOf(wpItem) + 1;
                wpItem.Background = _numOrdre % 2 == 0 ? lbTotalHT.Background : Brushes.Transparent;
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        //============ calcul lors de la saisie des montants ===============
        private void tbMontantMat_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Rebuilds the untaxed total from scratch by summing child 6 of every row,
                // collapsed rows included. Spaces are stripped because displayed amounts are
                // parsed back after formatting, and an empty amount counts as 0.
                _montTotalHT = 0;
                foreach (WrapPanel wp in itmDetSortie.Children)
                {
                    wpItem = (WrapPanel)wp;
                    tbMotant = (TextBox)wpItem.Children[6];
                    _montTotalHT += double.Parse(string.IsNullOrEmpty(tbMotant.Text) ? "0" : tbMotant.Text.Replace(" ", ""));
                }
                // Tax, general discount and BIC are each percentages of the untaxed total. With
                // precision 0, each one is passed through _getFonct.double_to_int.
                _montTVA = _montTotalHT * _TVA / 100;
                _montTVA = _decimal > 0 ? _montTVA : _getFonct.double_to_int(_montTVA);

                _montRmz = _montTotalHT * _Rmz / 100;
                _montRmz = _decimal > 0 ? _montRmz : _getFonct.double_to_int(_montRmz);

                _montBIC = _montTotalHT * _BIC / 100;
                _montBIC = _decimal > 0 ? _montBIC : _getFonct.double_to_int(_montBIC);

                // Example: a total of 10000 with TVA 19, no general discount and BIC 2 gives 10000
                // + 1900 - 0 - 200 = 11700. With no advance, the balance is also 11700.
                _montTotalTTC = _montTotalHT + _montTVA - _montRmz - _montBIC;
                _montResteApayer = _montTotalTTC - _montAcompte;

                tbTotalHT.Text = _montTotalHT.ToString(_getFonct.format(_montTotalHT.ToString(), _decimal));
                tbTVA.Text = _montTVA.ToString(_getFonct.format(_montTVA.ToString(), _decimal));
                tbRemiseGen.Text = _montRmz.ToString(_getFonct.format(_montRmz.ToString(), _decimal));
                tbTotaTTC.Text = _montTotalTTC.ToString(_getFonct.format(_montTotalTTC.ToString(), _decimal));
                tbBIC.Text = _montBIC.ToString(_getFonct.format(_montBIC.ToString(), _decimal));
                tbAcompte.Text = _montAcompte.ToString(_getFonct.format(_montAcompte.ToString(), _decimal));
                tbResteApayer.Text = _montResteApayer.ToString(_getFonct.format(_montResteApayer.ToString(), _decimal));

                // Applies when decimals are enabled and the current culture writes a comma
                // separator. The displayed balance is split on the comma, and the integer and
                // fractional parts go to _getFonct.MontantLettre separately, joined by "virgule".
                // For example, "11 700,50" becomes "11700" and "50".
                if (_decimal > 0 && _montResteApayer.ToString().Contains(","))
                {
                    char[] sep = new char[] { ',' };
                    string[] montT = tbResteApayer.Text.Replace(" ", "").Split(sep);
                    tbMontantLettre.Text = "Arrêtée la présente facture à " + _getFonct.MontantLettre(montT[0]) + " virgule " + _getFonct.MontantLettre(montT[1]) + " " + _deviz + " TTC";
                }
                else
                {
                    // Otherwise the raw balance string, not the formatted text, is passed whole.
                    tbMontantLettre.Text = "Arrêtée la présente facture à " + _getFonct.MontantLettre(_montResteApayer.ToString()) + " " + _deviz + " TTC";
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat : Recherche", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        //============ Selection  en quittant Nom matiere ===============
        private void cbMatiere_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Finds the row through the combo box's parent, so the handler works for any row
                // whatever the shared fields held before.
                cbDesignation = (ComboBox)sender;
                wpItem = (WrapPanel)cbDesignation.Parent;

                // An empty designation unlocks the reference box, so the material can be found by
                // reference or code in tbReference_LostFocus instead.
                if (string.IsNullOrEmpty(cbDesignation.Text))
                {
                    tbReference = (TextBox)wpItem.Children[2];
                    tbReference.IsReadOnly = false;
                }
                else
                {
                    // Exact, case-sensitive match on DescripMat. Only the first matching row is
                    // used, and with no match the row is left unchanged.
                    var rq = (from _item in mesMatiere.AsEnumerable() where _item["DescripMat"].ToString() == cbDesignation.Text select _item);
                    bool isItmExist = rq.Count() > 0;

                    if (isItmExist)
                    {
                        tbReference = (TextBox)wpItem.Children[2];
                        // This comparison runs before the reference is overwritten, so leaving the
                        // same material again keeps a price the user already revised.
                        bool isMemeMat = tbReference.Text == rq.ElementAt(0)["RefMat"].ToString();
                        tbReference.Text = rq.ElementAt(0)["RefMat"].ToString();
                        tbReference.IsReadOnly = true;

                        // A newly chosen material invalidates the previous lot and dates.
                        tbNumLot = (TextBox)wpItem.Children[7];
                        tbNumLot.Text = "";
                        dpDateFabriq = (DatePicker)wpItem.Children[8];
                        dpDateFabriq.Text = "";
                        dpDatePeremp = (DatePicker)wpItem.Children[9];
                        dpDatePeremp.Text = "";
                        //-------------
                        isPrixReviz = true;
                        isRmizNonApp = false;
                        tbPrixUnitaire = (TextBox)wpItem.Children[3];
                        // isPrixReviz was just set to true, so the existing price survives only
                        // when the material is unchanged and the price box is not empty. Otherwise
                        // ValVente from the database is used.
                        tbPrixUnitaire.Text = (isPrixReviz && isMemeMat && !string.IsNullOrEmpty(tbPrixUnitaire.Text)) ? tbPrixUnitaire.Text : rq.ElementAt(0)["ValVente"].ToString();
                        tbPrixUnitaire.IsReadOnly = isPrixReviz ? false : true;
                        // The stock is stored in the quantity box's Tag so that
                        // tbPrixQuantRemizMat_LostFocus caps each row's quantity with its own
                        // material's stock.
                        _qtMaxDispo = double.Parse(rq.ElementAt(0)["StockTotalMat"].ToString());//max dispo
                        //-------------
                        tbQuantite = (TextBox)wpItem.Children[4]; tbQuantite.Tag = _qtMaxDispo;
                        // Defaults are filled only for a fresh row. A row that already has a
                        // quantity keeps its values and amount until a price, quantity or discount
                        // box is left.
                        if (string.IsNullOrEmpty(tbQuantite.Text))
                        {
                            tbQuantite.Text = "1";
                            tbRemise = (TextBox)wpItem.Children[5];
                            tbRemise.Text = "0";
                            tbMotant = (TextBox)wpItem.Children[6];
                            _PrixUnitaire = double.Parse(tbPrixUnitaire.Text.Replace(" ", ""));
                            _Quantite = double.Parse(tbQuantite.Text.Replace(" ", ""));
                            _RmzItm = double.Parse(tbRemise.Text.Replace(" ", "").Replace("%", ""));
                            // Example: price 2500, quantity 1 and discount 0 give 2500 * 1 * 100 /
                            // 100 = 2500. Writing the amount then fires the totals recomputation.
                            _montItemHT = _PrixUnitaire * _Quantite * (100 - _RmzItm) / 100;
                            _montItemHT = _decimal > 0 ? _montItemHT : _getFonct.double_to_int(_montItemHT);
                            tbMotant.Text = _montItemHT.ToString(_getFonct.format(_montItemHT.ToString(), _decimal));
                            tbPrixUnitaire.Text = _PrixUnitaire.ToString(_getFonct.format(_PrixUnitaire.ToString(), _decimal));
                            tbQuantite.Text = _Quantite.ToString(_getFonct.format(_Quantite.ToString(), _decimal));
                            tbRemise.Text = _RmzItm.ToString(_getFonct.format(_RmzItm.ToString(), _decimal));
                        }
                    }
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat : Recherche", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        //============ calcul au Changement de Prix Unitait ou Quantie de Mat===============
        private void tbPrixQuantRemizMat_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The sender can be the price, quantity or discount box. It is used only to reach
                // the row, and then all three boxes are re-read by position.
                tbPrixUnitaire = (TextBox)sender;
                wpItem = (WrapPanel)tbPrixUnitaire.Parent;
                tbPrixUnitaire = (TextBox)wpItem.Children[3];
                // Empty inputs default to price 0, quantity 1 and discount 0, and these defaults
                // are written back into the boxes.
                tbPrixUnitaire.Text = string.IsNullOrEmpty(tbPrixUnitaire.Text) ? "0" : tbPrixUnitaire.Text;
                tbQuantite = (TextBox)wpItem.Children[4];
                tbQuantite.Text = string.IsNullOrEmpty(tbQuantite.Text) ? "1" : tbQuantite.Text;
                tbRemise = (TextBox)wpItem.Children[5];
                tbRemise.Text = string.IsNullOrEmpty(tbRemise.Text) ? "0" : tbRemise.Text;
                tbMotant = (TextBox)wpItem.Children[6];
                _PrixUnitaire = double.Parse(tbPrixUnitaire.Text.Replace(" ", ""));
                _Quantite = double.Parse(tbQuantite.Text.Replace(" ", ""));
                // The Tag holds a boxed double set by a lookup. A row that was never looked up
                // falls back to the shared _qtMaxDispo, meaning the last looked-up stock or the
                // initial 5.
                _qtMaxDispo = tbQuantite.Tag == null ? _qtMaxDispo : (double)tbQuantite.Tag;
                // Quantities at or above the stock are clamped to it and the box turns red, so
                // reaching exactly the stock is also flagged. For example, stock 5 and input 8
                // give 5 in red.
                if (_Quantite >= _qtMaxDispo)
                {
                    _Quantite = _qtMaxDispo;
                    tbQuantite.Background = Brushes.Red;
                    tbQuantite.Foreground = Brushes.White;
                }
                else
                {
                    tbQuantite.Background = Brushes.Transparent;
                    tbQuantite.Foreground = Brushes.Black;
                }

                _RmzItm = isRmizNonApp ? 0 : double.Parse(tbRemise.Text.Replace(" ", "").Replace("%", ""));
                // Discounts of 100 or more are clamped to 100 and flagged red, which makes the
                // line amount 0.
                if (_RmzItm >= 100)
                {
                    _RmzItm = 100;
                    tbRemise.Background = Brushes.Red;
                    tbRemise.Foreground = Brushes.White;
                }
                else
                {
                    tbRemise.Background = Brushes.Transparent;
                    tbRemise.Foreground = Brushes.Black;
                }

                // Example: price 2500, quantity 4 and discount 10 give 2500 * 4 * 90 / 100 = 9000.
                // Setting the amount text refreshes the invoice totals, and the three inputs are
                // rewritten in the display format.
                _montItemHT = _PrixUnitaire * _Quantite * (100 - _RmzItm) / 100;
                _montItemHT = _decimal > 0 ? _montItemHT : _getFonct.double_to_int(_montItemHT);
                tbMotant.Text = _montItemHT.ToString(_getFonct.format(_montItemHT.ToString(), _decimal));
                tbPrixUnitaire.Text = _PrixUnitaire.ToString(_getFonct.format(_PrixUnitaire.ToString(), _decimal));
                tbQuantite.Text = _Quantite.ToString(_getFonct.format(_Quantite.ToString(), _decimal));
                tbRemise.Text = _RmzItm.ToString(_getFonct.format(_RmzItm.ToString(), _decimal));
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat ", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        //============ deplacement entre les lignes intervention de Mat ===============
        private void wpItem_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Down or Enter move to the next row's number box. The current row's 1-based
                // position equals the next row's index, and the last row has no next row.
                if (e.Key == Key.Down || e.Key == Key.Enter)
                {
                    wpItem = (WrapPanel)sender;
                    _numOrdre = itmDetSortie.Children.IndexOf(wpItem) + 1;
                    if (_numOrdre != itmDetSortie.Children.Count)
                    {
                        wpItem = (WrapPanel)itmDetSortie.Children[_numOrdre];
                        tbNumOrdre = (TextBox)wpItem.Children[0];
                        tbNumOrdre.Focus();
                    }
                }
                // Up uses the 0-based index directly, so the first row stays where it is.
                if (e.Key == Key.Up)
                {
                    wpItem = (WrapPanel)sender;
                    _numOrdre = itmDetSortie.Children.IndexOf(wpItem);
                    if (_numOrdre != 0)
                    {
                        wpItem = (WrapPanel)itmDetSortie.Children[_numOrdre - 1];
                        tbNumOrdre = (TextBox)wpItem.Children[0];
                        tbNumOrdre.Focus();
                    }
                }
                // F5 sets the row's quantity to 0 and collapses the row to zero height instead of
                // removing it, then focuses the save button. tbMontant_GotFocus recognises such a
                // collapsed last row by its Height.
                if (e.Key == Key.F5)
                {
                    wpItem = (WrapPanel)sender;
                    tbQuantite = (TextBox)wpItem.Children[4];
                    tbQuantite.Text = "0";
                    wpItem.Height = 0;

                    btEnregistrer.Focus();
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat ", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        /// <summary>
        /// Lets Enter in the quantity or discount box, and Tab only in the discount box, behave as
        /// if the amount box were focused. tbMontant_GotFocus accepts these senders because it only
        /// needs their parent row.
        /// </summary>
        private void wpQtRemz_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                tbMontant_GotFocus(sender, e);
            }
            if (e.Key == Key.Tab)
            {
                tbRemise = (TextBox)sender;
                // Only discount box names, built from "tbRemiseMat", contain this text; quantity
                // boxes are named from "tbQTCmdMat".
                if (tbRemise.Name.Contains("emise"))
                {
                    tbMontant_GotFocus(sender, e);
                }
            }

        }
        //============ click dans Montant Mat pour Ajouter des lignes ===============
        private void tbMontant_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Decides between appending a row and moving focus to the next row's designation,
                // based on the 1-based position of the sender's row.
                tbMotant = (TextBox)sender;
                wpItem = (WrapPanel)tbMotant.Parent;
                _numOrdre = itmDetSortie.Children.IndexOf(wpItem) + 1;
                _isSupEnd = false;
                // When exactly one row follows and it has been collapsed by F5, the current row
                // counts as the effective last row.
                if (_numOrdre == itmDetSortie.Children.Count - 1)
                {
                    WrapPanel lastItm = (WrapPanel)itmDetSortie.Children[_numOrdre]; _isSupEnd = lastItm.Height == 0 ? true : false;
                }

                // A new row is appended only if the current designation is filled. With three
                // rows, position 3 in row 3 reaches the count, so row 4 is added. If row 3 was
                // collapsed, row 2 is treated as last, and the new row is numbered 3 (the count
                // without increment).
                if (_numOrdre >= itmDetSortie.Children.Count || _isSupEnd)
                {
                    cbDesignation = (ComboBox)wpItem.Children[1];
                    if (!string.IsNullOrEmpty(cbDesignation.Text))
                    {
                        _numOrdre = itmDetSortie.Children.Count;
                        _numOrdre += _isSupEnd ? 0 : 1;

                        // Ten entries are needed because AjoutLigneOperation reads indexes up to
                        // 9. All entries except the number are blank.
                        string[] lesItemLusDB = new string[] { _numOrdre.ToString(), "", "", "", "", "", "", "", "", "" };
                        AjoutLigneOperation(_numOrdre, lesItemLusDB);
                    }
                }
                else
                {
                    // Otherwise focus jumps to the next row's designation.
                    wpItem = (WrapPanel)itmDetSortie.Children[_numOrdre];
                    cbDesignation = (ComboBox)wpItem.Children[1];
                    cbDesignation.Focus();
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat : Ajout ", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        //============ Passage à la quantité si la Reference n'est pas modifiable ================
        private void tbReference_GotFocus(object sender, RoutedEventArgs e)
        {
            // A read-only reference means the material was already found by designation, so focus
            // skips ahead to the quantity.
            tbReference = (TextBox)sender;
            if (tbReference.IsReadOnly)
            {
                wpItem = (WrapPanel)tbReference.Parent;
                tbQuantite = (TextBox)wpItem.Children[4];
                tbQuantite.Focus();
            }
        }

        //============ Selection  en quittant Reference matiere ===============
        private void tbReference_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                tbReference = (TextBox)sender;
                // Searches only when the reference is editable and not empty. The match is
                // case-insensitive against either RefMat or CodeMat, and the first hit wins.
                if (!tbReference.IsReadOnly)
                {
                    wpItem = (WrapPanel)tbReference.Parent;
                    if (!string.IsNullOrEmpty(tbReference.Text))
                    {
                        var rq = (from _item in mesMatiere.AsEnumerable()
                                  where (_item["RefMat"].ToString().ToUpper() == tbReference.Text.ToUpper() || _item["CodeMat"].ToString().ToUpper() == tbReference.Text.ToUpper())
                                  select _item);
                        bool isItmExist = rq.Count() > 0;

                        if (isItmExist)
                        {
                            cbDesignation = (ComboBox)wpItem.Children[1];
                            // Setting the designation text here does not run cbMatiere_LostFocus,
                            // which fires only when the combo box loses focus. The reference box
                            // stays editable.
                            cbDesignation.Text = rq.ElementAt(0)["DescripMat"].ToString();
                            tbNumLot = (TextBox)wpItem.Children[7];
                            tbNumLot.Text = "";
                            dpDateFabriq = (DatePicker)wpItem.Children[8];
                            dpDateFabriq.Text = "";
                            dpDatePeremp = (DatePicker)wpItem.Children[9];
                            dpDatePeremp.Text = "";

                            //======
                            isPrixReviz = true;
                            isRmizNonApp = false;
                            tbPrixUnitaire = (TextBox)wpItem.Children[3];
                            // Unlike the designation lookup, this always resets the price to
                            // ValVente. An empty database value becomes 0 so the parse below
                            // succeeds.
                            tbPrixUnitaire.Text = rq.ElementAt(0)["ValVente"].ToString();
                            tbPrixUnitaire.IsReadOnly = isPrixReviz ? false : true;
                            tbPrixUnitaire.Text = string.IsNullOrEmpty(tbPrixUnitaire.Text) ? "0" : tbPrixUnitaire.Text;
                            // Stock is stored in the quantity Tag for the clamp in
                            // tbPrixQuantRemizMat_LostFocus.
                            _qtMaxDispo = double.Parse(rq.ElementAt(0)["StockTotalMat"].ToString());//max dispo
                            //======
                            tbQuantite = (TextBox)wpItem.Children[4]; tbQuantite.Tag = _qtMaxDispo;
                            // As in the designation lookup, defaults and a line amount are
                            // produced only when the quantity is still empty.
                            if (string.IsNullOrEmpty(tbQuantite.Text))
                            {
                                tbQuantite.Text = "1";
                                tbRemise = (TextBox)wpItem.Children[5];
                                tbRemise.Text = "0";
                                tbMotant = (TextBox)wpItem.Children[6];
                                _PrixUnitaire = double.Parse(tbPrixUnitaire.Text.Replace(" ", ""));
                                _Quantite = double.Parse(tbQuantite.Text.Replace(" ", ""));
                                _RmzItm = double.Parse(tbRemise.Text.Replace(" ", "").Replace("%", ""));
                                _montItemHT = _PrixUnitaire * _Quantite * (100 - _RmzItm) / 100;
                                _montItemHT = _decimal > 0 ? _montItemHT : _getFonct.double_to_int(_montItemHT);                                
                                tbMotant.Text = _montItemHT.ToString(_getFonct.format(_montItemHT.ToString(), _decimal));
                                tbPrixUnitaire.Text = _PrixUnitaire.ToString(_getFonct.format(_PrixUnitaire.ToString(), _decimal));
                                tbQuantite.Text = _Quantite.ToString(_getFonct.format(_Quantite.ToString(), _decimal));
                                tbRemise.Text = _RmzItm.ToString(_getFonct.format(_RmzItm.ToString(), _decimal));
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat : Recherche", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        //============ Saisi d'un calcul Remise General ================
        private void tbRemiseGen_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Accepts either a rate containing "%" or a plain amount. The text is validated
                // with spaces and "%" removed, and invalid text only shows a warning without
                // changing anything.
                if (_getFonct.IsFloat(tbRemiseGen.Text.Replace(" ", "").Replace("%", "")))
                {
                    if (tbRemiseGen.Text.Contains("%"))
                    {
                        _Rmz = double.Parse(tbRemiseGen.Text.Replace(" ", "").Replace("%", ""));
                    }
                    else
                    {
                        // A plain amount is turned into a rate of the untaxed total: entering 500
                        // on a total of 10000 gives 5%. With a zero total, the previous rate is
                        // kept.
                        _Rmz = _montTotalHT != 0 ? double.Parse(tbRemiseGen.Text.Replace(" ", "")) * 100 / _montTotalHT : _Rmz;
                    }
                    // Rates over 100 are capped at 100 before the label shows the rate.
                    _Rmz = _Rmz > 100 ? 100 : _Rmz;
                    lbRemiseGen.Content = "Remise (" + _Rmz.ToString(_getFonct.format(_Rmz.ToString(), _decimal)) + "%) :";


                    // Tax is not recomputed here; the stored _montTVA from the last amount change
                    // is reused.
                    _montRmz = _montTotalHT * _Rmz / 100;
                    _montRmz = _decimal > 0 ? _montRmz : _getFonct.double_to_int(_montRmz);

                    _montBIC = _montTotalHT * _BIC / 100;
                    _montBIC = _decimal > 0 ? _montBIC : _getFonct.double_to_int(_montBIC);

                    _montTotalTTC = _montTotalHT + _montTVA - _montRmz - _montBIC;
                    _montResteApayer = _montTotalTTC - _montAcompte;

                    tbTotalHT.Text = _montTotalHT.ToString(_getFonct.format(_montTotalHT.ToString(), _decimal));
                    tbTVA.Text = _montTVA.ToString(_getFonct.format(_montTVA.ToString(), _decimal));
                    // The box is rewritten with the discount amount, not the rate. Leaving it
                    // again unchanged reads it as an amount and yields the same rate.
                    tbRemiseGen.Text = _montRmz.ToString(_getFonct.format(_montRmz.ToString(), _decimal));
                    tbTotaTTC.Text = _montTotalTTC.ToString(_getFonct.format(_montTotalTTC.ToString(), _decimal));
                    tbBIC.Text = _montBIC.ToString(_getFonct.format(_montBIC.ToString(), _decimal));
                    tbAcompte.Text = _montAcompte.ToString(_getFonct.format(_montAcompte.ToString(), _decimal));
                    tbResteApayer.Text = _montResteApayer.ToString(_getFonct.format(_montResteApayer.ToString(), _decimal));
                    if (_decimal > 0 && _montResteApayer.ToString().Contains(","))
                    {
                        char[] sep = new char[] { ',' };
                        string[] montT = tbResteApayer.Text.Replace(" ", "").Split(sep);
                        tbMontantLettre.Text = "Arrêtée la présente facture à " + _getFonct.MontantLettre(montT[0]) + " virgule " + _getFonct.MontantLettre(montT[1]) + " " + _deviz + " TTC";
                    }
                    else
                    {
                        tbMontantLettre.Text = "Arrêtée la présente facture à " + _getFonct.MontantLettre(_montResteApayer.ToString()) + " " + _deviz + " TTC";
                    }
                }
                else
                {
                    MessageBox.Show("La valeur doit être numérique ou un pourcentage !!!", "Compta Mat : Remise ", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat : Remise ", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        //============ click sur Button Ajout ===============
        private void btAjout_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Starts a new invoice: removes all rows, adds an empty row 1, and resets header
                // and client fields to fixed defaults.
                itmDetSortie.Children.Clear();
                

                string[] lesItemLusDB = new string[] { "1", "", "", "", "", "", "", "", "", "" };
                AjoutLigneOperation(1, lesItemLusDB);

                // The invoice number is reset to the fixed value 00000001.
                tbNumSortie.Text = "00000001";
                cbTypeOp.Text = "";
                dpDateSortie.Text = (DateTime.Today).ToString();

                tbDureLivClient.Text = "0";
                // The delivery date is today plus the delivery delay just set to 0, so it equals
                // today.
                dpDateLivSortie.Text = DateTime.Today.AddDays(int.Parse(tbDureLivClient.Text)).ToString();
                tbCondiPaieClient.Text = "";
                tbTaxeClient.Text = _TVA.ToString();
                tbRemiseFinClient.Text = "0";
                tbRemiseComClient.Text = "0";
                tbDelaiPaieClient.Text = "0";
                tbDelaiPaie.Text = tbDelaiPaieClient.Text;
                tbReclamClient.Text = "0";


                // The list grid is disabled while a new invoice is being entered, and focus goes
                // to the operation type.
                dgListe.IsEnabled = false;
                cbTypeOp.Focus();
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat : Nouvelle facture ", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        //============ Saisi d'un calcul BIC ================
        private void tbBIC_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same input rules as the general discount. "3%" sets the rate to 3, and a plain
                // amount such as 300 on a total of 10000 also gives 3%.
                if (_getFonct.IsFloat(tbBIC.Text.Replace(" ", "").Replace("%", "")))
                {
                    if (tbBIC.Text.Contains("%"))
                    {
                        _BIC = double.Parse(tbBIC.Text.Replace(" ", "").Replace("%", ""));
                    }
                    else
                    {
                        _BIC = _montTotalHT != 0 ? double.Parse(tbBIC.Text.Replace(" ", "")) * 100 / _montTotalHT : _BIC;
                    }
                    // Capped at 100. The label then shows the new rate, and discount and BIC
                    // amounts are recomputed from the untaxed total using the stored tax amount.
                    _BIC = _BIC > 100 ? 100 : _BIC;

                    lbBIC.Content = _nomBIC + " (" + _BIC.ToString(_getFonct.format(_BIC.ToString(), _decimal)) + "%) :";

                    _montRmz = _montTotalHT * _Rmz / 100;
                    _montRmz = _decimal > 0 ? _montRmz : _getFonct.double_to_int(_montRmz);

                    _montBIC = _montTotalHT * _BIC / 100;
                    _montBIC = _decimal > 0 ? _montBIC : _getFonct.double_to_int(_montBIC);

                    _montTotalTTC = _montTotalHT + _montTVA - _montRmz - _montBIC;
                    _montResteApayer = _montTotalTTC - _montAcompte;

                    tbTotalHT.Text = _montTotalHT.ToString(_getFonct.format(_montTotalHT.ToString(), _decimal));
                    tbTVA.Text = _montTVA.ToString(_getFonct.format(_montTVA.ToString(), _decimal));
                    tbRemiseGen.Text = _montRmz.ToString(_getFonct.format(_montRmz.ToString(), _decimal));
                    tbTotaTTC.Text = _montTotalTTC.ToString(_getFonct.format(_montTotalTTC.ToString(), _decimal));
                    // Like the discount box, this is rewritten as an amount, so leaving it again
                    // reproduces the same rate.
                    tbBIC.Text = _montBIC.ToString(_getFonct.format(_montBIC.ToString(), _decimal));
                    tbAcompte.Text = _montAcompte.ToString(_getFonct.format(_montAcompte.ToString(), _decimal));
                    tbResteApayer.Text = _montResteApayer.ToString(_getFonct.format(_montResteApayer.ToString(), _decimal));
                    if (_decimal > 0 && _montResteApayer.ToString().Contains(","))
                    {
                        char[] sep = new char[] { ',' };
                        string[] montT = tbResteApayer.Text.Replace(" ", "").Split(sep);
                        tbMontantLettre.Text = "Arrêtée la présente facture à " + _getFonct.MontantLettre(montT[0]) + " virgule " + _getFonct.MontantLettre(montT[1]) + " " + _deviz + " TTC";
                    }
                    else
                    {
                        tbMontantLettre.Text = "Arrêtée la présente facture à " + _getFonct.MontantLettre(_montResteApayer.ToString()) + " " + _deviz + " TTC";
                    }
                }
                else
                {
                    MessageBox.Show("La valeur doit être un pourcentage valide !!!", "Compta Mat : BIC ", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat : BIC ", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

         #endregion 

        private void btModif_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Modifying an invoice disables the list grid, as creating one does.
                dgListe.IsEnabled = false;

            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat : Modifiacation Facture ", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        //============ click sur Button Imprimer : la facture affichée ===============
        private void btImprimer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PrintDialog printDlg = new PrintDialog();
                // Prints the spCorps panel as it appears on screen, but only when the dialog
                // returns true. The job description is "IMPFACT_" followed by the invoice number.
                if (printDlg.ShowDialog() == true) printDlg.PrintVisual(spCorps, "IMPFACT_" + tbNumSortie.Text);
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Compta Mat : Impression facture ", MessageBoxButton.OK, MessageBoxImage.Error); }
        }
   
    }


}
