/*
 * Builds a paginated, printable stock card for one material as a WPF FlowDocument, taking its rows
 * from the WrapPanel items already shown in ltbGroupage. documentImpressionFicheStock walks those
 * items in order and, for each printed page, appends a 40-column Table. The table's four rows hold
 * the company header and title, the movement lines, a closing block on the last page only, and a
 * footer with the page number and licence text. Entry, exit and stock figures are read from fixed
 * child-label positions of each item, parsed to double, shown in TextBoxes and summed into a
 * totals line under each page's lines. Layout text comes from shared settings in varsGlobe, and
 * any exception is reported in a message box while the partly built document is still returned.
 */
using System;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Microsoft.Win32;
using Excel = Microsoft.Office.Interop.Excel;

namespace ComptaMat
{
    public partial class JournalMouv : System.Windows.Window
    {
        /// <summary>
        /// Returns the stock card for _matiere, which appears only as the upper-cased second line
        /// of the title band; all row data comes from ltbGroupage.Items. Each item must be a
        /// WrapPanel with Labels at child indices 0, 5, 15, 19, 23, 25, 33, 37 and 38, and the
        /// numeric ones must parse as double once spaces are removed. With an empty list the page
        /// loop never runs and a document with no blocks is returned.
        /// </summary>
        public FlowDocument documentImpressionFicheStock(string _matiere)
        {
            // Created outside the try so that whatever pages were added before an exception are
            // still returned to the caller.
            FlowDocument document = new FlowDocument();

            try
            {
                document.Name = "flowDoc";
                // Arial 11 and the extra-light weight are inherited by every block and control
                // below unless one sets its own FontSize, as the logo fallback, title band and
                // footer labels do.
                document.FontFamily = new FontFamily("Arial"); document.FontSize = 11;
                // A column width of 850 with a minimum page height of 1120 gives one wide column.
                // The rows built below are about 740 units wide plus 50 of table margin, so they
                // fit inside it.
                document.ColumnWidth = 850; document.MinPageHeight = 1120;
                document.Foreground = System.Windows.Media.Brushes.Black;
                document.FontWeight = FontWeights.ExtraLight;
                
                // separateur and separateurEntete are never placed in the document. They only hold
                // the gray and cadet-blue brushes reused below as borders, backgrounds and text
                // colors, so changing either Background recolors all of those places at once.
                Label separateur = new Label();
                separateur.Background = Brushes.Gray;

                Label separateurEntete = new Label();
                separateurEntete.Background = Brushes.CadetBlue;


                // Decimal count used when formatting the totals. int.Parse throws on a non-numeric
                // setting, which the catch turns into a message box and an empty document.
                int _nbDeci = int.Parse(varsGlobe._PrecisionDeci);
                // nbElements counts items still to consume, including ones that will be skipped;
                // the page loop ends when it reaches zero.
                int nbElements = ltbGroupage.Items.Count;
                // Slots per page: 35, with one extra added for the first page in nbLignes below.
                int _lignesPages = 35;
                // nbPage is the zero-based index of the page being built. _page is the index of
                // the next ltbGroupage item to read, and it is never reset between pages.
                int nbPage = 0, _page = 0;

                // One slot count per page. Every page consumes at least one item, so there are at
                // most nbElements pages and nbElements + 1 entries always cover nbLignes[nbPage];
                // the minimum of 100 only adds spare entries.
                int[] nbLignes = new int[Math.Max(100, nbElements + 1)];
                // A text-length threshold, not a record count: a date cell longer than 50
                // characters makes the whole printed line wrap and doubles its height from 21 to
                // 42.
                int _nbEnregistrements = 50;

                for (int i = 0; i < nbLignes.Length; i++)
                {
                    // Example with 80 items: page 0 reads items 0 to 35, page 1 reads items 36 to
                    // 70, and page 2 reads items 71 to 79 and ends early when the list runs out.
                    if (i == 0)
                    {
                        // The first page gets one extra slot, 36 instead of 35.
                        nbLignes[i] = _lignesPages + 1;
                    }
                    else
                    {
                        nbLignes[i] = _lignesPages;
                    }

                }

                int nbEnregLigne = 0;
                nbPage = 0;

                // Running figures for the totals line. _ramPage, _sorPage, _cumuRam and _cumuSor
                // are added to and never reset between pages, so each page's totals include all
                // earlier pages. _stoPage and _cumuSto are overwritten on every printed line, so
                // they hold the stock quantity and value of the last printed line.
                double _ramPage = 0, _sorPage = 0, _stoPage = 0, _cumuRam = 0, _cumuSor = 0, _cumuSto = 0;

                // Each pass builds one printed page as its own Table and appends it to the
                // document in page order.
                while (nbElements > 0)
                {
                    Table tableau = new Table();
                    tableau.Margin = new Thickness(15, 0, 35, 0);
                    tableau.CellSpacing = 0;
                    // The table is added before it is filled. The rows and cells attached later
                    // still show, because the document holds this same Table object.
                    document.Blocks.Add(tableau);

                    //Create 40 columns and add them to the table's Columns collection.
                    int numberOfColumns = 40;
                    // Forty equal columns; every cell below spans all 40, so in practice each row
                    // of the table is one full-width cell.
                    for (int x = 0; x < numberOfColumns; x++)
                    {
                        tableau.Columns.Add(new TableColumn());
                    }

                    //Create and add an empty TableRowGroup to hold the table's content.
                    TableRowGroup tableRowGroup = new TableRowGroup();
                    tableau.RowGroups.Add(tableRowGroup);

                    //add and initilize 4 rows for entete, ligne, total and bottom.
                    int numberOfRows = 4;
                    // Row 0 holds the header, row 1 the column titles and movement lines, row 2
                    // the closing block on the last page only, and row 3 the footer. Later code
                    // addresses them by these indexes, so all four must exist before cells are
                    // attached.
                    for (int x = 0; x < numberOfRows; x++)
                    {
                        tableRowGroup.Rows.Add(new TableRow());
                    }
                    // cell holds the whole page header as WPF layout panels inside a single
                    // paragraph.
                    TableCell cell = new TableCell();
                    cell.ColumnSpan = 40;
                    Paragraph paragraphe = new Paragraph();


                    //Entete
                    StackPanel enteteRapport = new StackPanel();
                    // Adding a StackPanel to Inlines wraps it in an inline UI container, which
                    // lets ordinary layout panels and labels be used inside the flow document.
                    paragraphe.Inlines.Add(enteteRapport);

                    // Top strip: the logo or company name on the left, 500 wide, and the date
                    // block, 239 wide, on the right.
                    WrapPanel piedTechnique = new WrapPanel();
                    piedTechnique.Margin = new Thickness(0, 10, 0, 0);
                    enteteRapport.Children.Add(piedTechnique);

                    //Entreprise
                    Label entetEnt1 = new Label();
                    // enable records whether a logo was shown, so that the company name can be
                    // repeated as text in the details column below.
                    bool enable = false;
                    // The logo is printed only when the image source's string form does not start
                    // with "pack", so it is not a WPF pack URI. Otherwise the first header line
                    // takes its place.
                    if (imgLogoS.Source.ToString().Substring(0, 4) != "pack")
                    {
                        Image logo2 = new Image();
                        // Only the height is fixed at 90; with the default uniform stretch the
                        // width follows the image's aspect ratio.
                        logo2.Height = 90;
                        logo2.Source = imgLogoS.Source;
                        WrapPanel logoReceipt = new WrapPanel();
                        logoReceipt.Width = 500;
                        logoReceipt.Children.Add(logo2);

                        piedTechnique.Children.Add(logoReceipt);
                        enable = true;
                    }
                    else
                    {
                        // Without a logo, the first header line is printed here in 18-point
                        // capitals as the page's main heading.
                        entetEnt1.FontSize = 18;

                        entetEnt1.Width = 500;
                        entetEnt1.Content = varsGlobe._impEntet1.ToUpper();

                        piedTechnique.Children.Add(entetEnt1);
                        enable = false; 
                    }

                    // Date block: today's short date in the current culture, then a gray "--"
                    // placeholder padded 25 units down so that it sits below the date.
                    StackPanel date = new StackPanel();

                    Label celDate = new Label();
                    celDate.Content = "Date : " + DateTime.Today.ToShortDateString();
                    celDate.Width = 239;
                    celDate.HorizontalContentAlignment = HorizontalAlignment.Right;
                    date.Children.Add(celDate);
                    TextBlock celCloture = new System.Windows.Controls.TextBlock();
                    celCloture.Text = "--";
                    celCloture.Foreground = Brushes.Gray;
                    // Same width as the date label, so both texts right-align to the same edge.
                    celCloture.TextWrapping = System.Windows.TextWrapping.Wrap; celCloture.Width = celDate.Width;
                    celCloture.Padding = new Thickness(5, 25, 5, 1);
                    celCloture.TextAlignment = System.Windows.TextAlignment.Right;
                    date.Children.Add(celCloture);

                    piedTechnique.Children.Add(date);


                    //Detail
                    WrapPanel detailEntreprise = new WrapPanel();
                    enteteRapport.Children.Add(detailEntreprise);

                    // Company details column, 469 wide. It holds header lines _impEntet2 to
                    // _impEntet5, preceded by _impEntet1 only when the logo took that line's place
                    // at the top.
                    StackPanel wpEntreDetails = new StackPanel();
                    wpEntreDetails.Width = 469;
                    if (enable)
                    {
                        //Entreprise
                        entetEnt1 = new Label();
                        // With a logo, the upper-cased first header line moves into the details
                        // column instead of the top strip.
                        entetEnt1.Content = varsGlobe._impEntet1.ToUpper();
                        entetEnt1.Width = wpEntreDetails.Width;
                        entetEnt1.Padding = new Thickness(1, 2, 1, 2);
                        wpEntreDetails.Children.Add(entetEnt1);    
                    }
                    // entetEnt1 is reused as a scratch variable; each assignment creates a new
                    // Label, so the labels already added keep their own settings.
                    entetEnt1 = new Label();
                    entetEnt1.Content = varsGlobe._impEntet2;
                    entetEnt1.Width = wpEntreDetails.Width;
                    entetEnt1.Padding = new Thickness(1, 2, 1, 2);

                    wpEntreDetails.Children.Add(entetEnt1);

                    entetEnt1 = new Label();
                    entetEnt1.Content = varsGlobe._impEntet3;
                    entetEnt1.Width = wpEntreDetails.Width;
                    entetEnt1.Padding = new Thickness(1, 2, 1, 2);
                    entetEnt1.HorizontalContentAlignment = HorizontalAlignment.Left;
                    wpEntreDetails.Children.Add(entetEnt1);
                    entetEnt1 = new Label();
                    entetEnt1.Content = varsGlobe._impEntet4;
                    entetEnt1.Width = wpEntreDetails.Width;
                    entetEnt1.Padding = new Thickness(1, 2, 1, 2);
                    entetEnt1.HorizontalContentAlignment = HorizontalAlignment.Left;
                    wpEntreDetails.Children.Add(entetEnt1);
                    entetEnt1 = new Label();
                    entetEnt1.Content = varsGlobe._impEntet5;
                    entetEnt1.Width = wpEntreDetails.Width;
                    entetEnt1.Padding = new Thickness(1, 2, 1, 2);
                    entetEnt1.HorizontalContentAlignment = HorizontalAlignment.Left;
                    wpEntreDetails.Children.Add(entetEnt1);
                    detailEntreprise.Children.Add(wpEntreDetails);

                    //bande - titre
                    WrapPanel receipt = new WrapPanel();
                    receipt.Background = separateurEntete.Background;
                    receipt.Margin = new Thickness(0, 5, 0, 0);

                    entetEnt1 = new Label();
                    entetEnt1.Width = 745;
                    entetEnt1.HorizontalContentAlignment = HorizontalAlignment.Center;
                    entetEnt1.FontSize = 20;
                    // A custom title is used only when the export block is visible and its title
                    // box is not empty; it is upper-cased like the other header lines.
                    if (_blocListExport.Visibility==Visibility.Visible && !string.IsNullOrEmpty(tbTitreRapport.Text))
                    {
                        entetEnt1.Content = tbTitreRapport.Text.ToUpper();

                    }
                    else
                    {
                        // Default title when no custom title applies.
                        entetEnt1.Content = "FICHE DE STOCK";
                    }
                    entetEnt1.Padding = new Thickness(2);
                    entetEnt1.Foreground = Brushes.White;
                    receipt.Children.Add(entetEnt1);

                    entetEnt1 = new Label();
                    entetEnt1.Width = 745;
                    entetEnt1.HorizontalContentAlignment = HorizontalAlignment.Center;
                    // _matiere is upper-cased here; a null argument throws, and the catch returns
                    // the pages built so far.
                    entetEnt1.Content = _matiere.ToUpper();
                    entetEnt1.Foreground = Brushes.White;
                    entetEnt1.Padding = new Thickness(0);
                    receipt.Children.Add(entetEnt1);
                

                    enteteRapport.Children.Add(receipt);

                    cell.Blocks.Add(paragraphe);
                    // The finished header goes into row 0 of this page's table.
                    tableRowGroup.Rows[0].Cells.Add(cell);


                    //------------------------
                    //enteteListe
                    //---------------
                    TableCell cel = new TableCell();
                    // cel carries the two column-title lines, every movement line, the totals line
                    // and the closing rule or continuation notice, and goes into row 1.
                    cel.ColumnSpan = 40;
                    cel.Padding = new Thickness(0, 5, 0, 0);
                    cel.BorderBrush = separateur.Background;
                    cel.BorderThickness = new Thickness(0);
                    paragraphe = new Paragraph();

                    // The gray paragraph background shows around the title labels and frames the
                    // two column-title lines.
                    paragraphe.Background = separateur.Background;

                    // The first title line groups the columns: a blank 95-wide cell over N° (25)
                    // and DATE (70), then ENTREES, SORTIES and STOCK, each 215 wide over their
                    // QUANTITE (70), PRIX UNIT (70) and VALEUR (75) columns.
                    Label categog = new Label();
                    categog.Content = "";
                    categog.BorderBrush = separateur.Background;
                    categog.Background = Brushes.LightGray;
                    categog.Foreground = Brushes.Green;
                    categog.HorizontalContentAlignment = HorizontalAlignment.Center;
                    categog.BorderThickness = new Thickness(1, 1, 1, 0);
                    categog.Width = 95;
                    categog.Padding = new Thickness(1);
                    paragraphe.Inlines.Add(categog);
                    Label enteteEnt = new Label();
                    enteteEnt.Content = "ENTREES";
                    enteteEnt.BorderBrush = separateur.Background;
                    enteteEnt.Background = Brushes.LightGray;
                    enteteEnt.Foreground = Brushes.Green;
                    enteteEnt.HorizontalContentAlignment = HorizontalAlignment.Center;
                    enteteEnt.BorderThickness = new Thickness(1, 1, 1, 0);
                    enteteEnt.Width = 215;
                    enteteEnt.Padding = new Thickness(1);
                    paragraphe.Inlines.Add(enteteEnt);
                    Label enteteSor = new Label();
                    enteteSor.Content = "SORTIES";
                    enteteSor.HorizontalContentAlignment = HorizontalAlignment.Center;
                    enteteSor.BorderBrush = separateur.Background;
                    enteteSor.Foreground = enteteEnt.Foreground;
                    enteteSor.Background = enteteEnt.Background;
                    enteteSor.BorderThickness = new Thickness(1, 1, 1, 0);
                    enteteSor.Width = 215;
                    enteteSor.Padding = enteteEnt.Padding;
                    paragraphe.Inlines.Add(enteteSor);
                    Label enteteSto = new Label();
                    enteteSto.Content = "STOCK";
                    enteteSto.HorizontalContentAlignment = HorizontalAlignment.Center;
                    enteteSto.BorderBrush = separateur.Background;
                    enteteSto.Foreground = enteteEnt.Foreground;
                    enteteSto.Background = enteteEnt.Background;
                    enteteSto.BorderThickness = new Thickness(1, 1, 1, 0);
                    enteteSto.Width = 215;
                    enteteSto.Padding = enteteEnt.Padding;
                    paragraphe.Inlines.Add(enteteSto);
                    cel.Blocks.Add(paragraphe);

                    paragraphe = new Paragraph();

                    paragraphe.Background = separateur.Background;

                    // Second title line. The data TextBoxes copy their widths, border thickness
                    // and alignment from these labels, so a width changed here moves the whole
                    // column. The total width is 25 + 70 + 3 × 215 = 740.
                    Label count = new Label();
                    count.Content = "N°";
                    count.HorizontalContentAlignment = HorizontalAlignment.Right;
                    count.BorderBrush = separateur.Background;
                    count.Foreground = Brushes.White;
                    count.BorderThickness = new Thickness(1, 0, 1, 0);
                    count.Width = 25;
                    paragraphe.Inlines.Add(count);
                    Label enteteEntDate = new Label();
                    enteteEntDate.Content = "DATE";
                    enteteEntDate.BorderBrush = Brushes.LightGray;
                    enteteEntDate.Foreground = count.Foreground;
                    enteteEntDate.BorderThickness = new Thickness(0, 0, 1, 0);
                    enteteEntDate.Width = 70;
                    paragraphe.Inlines.Add(enteteEntDate);
                    Label enteteEntQte = new Label();
                    enteteEntQte.Content = "QUANTITE";
                    enteteEntQte.HorizontalContentAlignment = HorizontalAlignment.Right;
                    enteteEntQte.BorderBrush = Brushes.LightGray;
                    enteteEntQte.Foreground = count.Foreground;
                    enteteEntQte.BorderThickness = new Thickness(0, 0, 1, 0);
                    enteteEntQte.Width = 70;
                    paragraphe.Inlines.Add(enteteEntQte);
                    Label enteteEntPu = new Label();
                    enteteEntPu.Content = "PRIX UNIT";
                    enteteEntPu.HorizontalContentAlignment = HorizontalAlignment.Right;
                    enteteEntPu.BorderBrush = Brushes.LightGray;
                    enteteEntPu.Foreground = count.Foreground;
                    enteteEntPu.BorderThickness = new Thickness(0, 0, 1, 0);
                    enteteEntPu.Width = 70;
                    paragraphe.Inlines.Add(enteteEntPu);
                    Label enteteEntMont = new Label();
                    enteteEntMont.Content = "VALEUR";
                    enteteEntMont.HorizontalContentAlignment = HorizontalAlignment.Right;
                    enteteEntMont.BorderBrush = Brushes.LightGray;
                    enteteEntMont.Foreground = count.Foreground;
                    enteteEntMont.BorderThickness = new Thickness(0, 0, 1, 0);
                    enteteEntMont.Width = 75;
                    paragraphe.Inlines.Add(enteteEntMont);


                    Label enteteSorQte = new Label();
                    enteteSorQte.Content = "QUANTITE";
                    enteteSorQte.HorizontalContentAlignment = HorizontalAlignment.Right;
                    enteteSorQte.BorderBrush = Brushes.LightGray;
                    enteteSorQte.Foreground = count.Foreground;
                    enteteSorQte.BorderThickness = new Thickness(0, 0, 1, 0);
                    enteteSorQte.Width = 70;
                    paragraphe.Inlines.Add(enteteSorQte);
                    Label enteteSorPu = new Label();
                    enteteSorPu.Content = "PRIX UNIT";
                    enteteSorPu.HorizontalContentAlignment = HorizontalAlignment.Right;
                    enteteSorPu.BorderBrush = Brushes.LightGray;
                    enteteSorPu.Foreground = count.Foreground;
                    enteteSorPu.BorderThickness = new Thickness(0, 0, 1, 0);
                    enteteSorPu.Width = 70;
                    paragraphe.Inlines.Add(enteteSorPu);
                    Label enteteSorMont = new Label();
                    enteteSorMont.Content = "VALEUR";
                    enteteSorMont.HorizontalContentAlignment = HorizontalAlignment.Right;
                    enteteSorMont.BorderBrush = Brushes.LightGray;
                    enteteSorMont.Foreground = count.Foreground;
                    enteteSorMont.BorderThickness = new Thickness(0, 0, 1, 0);
                    enteteSorMont.Width = 75;
                    paragraphe.Inlines.Add(enteteSorMont);


                    Label enteteStoQte = new Label();
                    enteteStoQte.Content = "QUANTITE";
                    enteteStoQte.HorizontalContentAlignment = HorizontalAlignment.Right;
                    enteteStoQte.BorderBrush = Brushes.LightGray;
                    enteteStoQte.Foreground = count.Foreground;
                    enteteStoQte.BorderThickness = new Thickness(0, 0, 1, 0);
                    enteteStoQte.Width = 70;
                    paragraphe.Inlines.Add(enteteStoQte);
                    Label enteteStoPu = new Label();
                    enteteStoPu.Content = "PRIX UNIT";
                    enteteStoPu.HorizontalContentAlignment = HorizontalAlignment.Right;
                    enteteStoPu.BorderBrush = Brushes.LightGray;
                    enteteStoPu.Foreground = count.Foreground;
                    enteteStoPu.BorderThickness = new Thickness(0, 0, 1, 0);
                    enteteStoPu.Width = 70;
                    paragraphe.Inlines.Add(enteteStoPu);
                    Label enteteStoMont = new Label();
                    enteteStoMont.Content = "VALEUR";
                    enteteStoMont.HorizontalContentAlignment = HorizontalAlignment.Right;
                    enteteStoMont.BorderBrush = separateur.Background;
                    enteteStoMont.Foreground = count.Foreground;
                    enteteStoMont.BorderThickness = new Thickness(0, 0, 1, 0);
                    enteteStoMont.Width = 75;
                    paragraphe.Inlines.Add(enteteStoMont);
                    cel.Blocks.Add(paragraphe);
                    //------
                    TextBox _entete1l = new TextBox(), _entete2l = new TextBox(), _entete3l = new TextBox(), _entete4l = new TextBox(), _entete5l = new TextBox(), _entete6l = new TextBox(), _entete7l = new TextBox(), _entete8l = new TextBox(), _entete9l = new TextBox(), _entete10l = new TextBox(), _entete11l = new TextBox();

                    //***********************************************************************************
                    //ligne*****************************************************************************
                    //***********************************************************************************
                    int _enregNumero = 1;
                    // conv_double receives each parsed quantity and montVal each parsed value
                    // before they go into the totals.
                    double conv_double = 0;
                    double montVal = 0;
                    // Walks up to nbLignes[nbPage] items for this page. Every slot consumes one
                    // item whether it prints or not, so skipped items reduce the number of lines
                    // on the page.
                    for (int _enreg = 0; _enreg < nbLignes[nbPage]; _enreg++)
                    {
                        // The list ran out before this page's slots did, so this page becomes the
                        // last one.
                        if (nbElements<=0)
                        {
                            break;
                        }
                        // Items are read by the running index _page, which carries over from the
                        // previous page, not by the slot number _enreg.
                        WrapPanel chps = ltbGroupage.Items[_page] as WrapPanel;
                            
                        Label _obj = chps.Children[5] as Label;
                        // An item prints only when it is not the first item in the list, since
                        // index 0 is always skipped, and its child label 5 has non-empty content.
                        // Otherwise it is dropped but still uses up a slot and an element.
                        if (_page>0 && !string.IsNullOrEmpty(_obj.Content.ToString()))
                        {
                           
                            paragraphe = new Paragraph();
                            
                                // Paragraph names are _ligneOp followed by a per-page counter that
                                // starts at 1 and also advances for the rule, totals and notice
                                // lines, so the same names recur on every page.
                                paragraphe.Name = "_ligneOp" + _enregNumero;
                            

                            // Alternate shading: even-numbered printed lines take lbBack's
                            // background and odd ones stay transparent. Only printed lines advance
                            // _enregNumero, so skipped items do not break the alternation.
                            if (_enregNumero % 2 == 0)
                                paragraphe.Background = lbBack.Background;
                            else
                                paragraphe.Background = Brushes.Transparent;

                            paragraphe.Margin = new Thickness(0, 0, .5, 0);

                            // Child 0 supplies the DATE column text.
                            _obj = chps.Children[0] as Label;
                            _entete2l = new TextBox(); _entete2l.Name = "_entete2L" + _enregNumero;
                            _entete2l.Text = _obj.Content.ToString();
                            // Each data cell takes its width and border thickness from the
                            // matching title label, which keeps the lines aligned under the
                            // titles.
                            _entete2l.Width = enteteEntDate.Width;

                            _entete2l.BorderBrush = separateur.Background;
                            _entete2l.BorderThickness = enteteEntDate.BorderThickness;

                            _entete2l.Background = Brushes.Transparent;
                            // The date text decides the height for all eleven cells of the line.
                            // Over 50 characters it wraps at 42 units high; otherwise it is a
                            // single 21-unit line. The other cells copy Height, TextWrapping and
                            // vertical alignment from this one, which is why it is set up before
                            // the N° cell.
                            _entete2l.TextWrapping = _entete2l.Text.Length > _nbEnregistrements ? TextWrapping.Wrap : TextWrapping.NoWrap;
                            _entete2l.Height = _entete2l.Text.Length > _nbEnregistrements ? 42 : 21;
                            _entete2l.VerticalContentAlignment = VerticalAlignment.Center;

                            _entete1l = new TextBox(); _entete1l.Name = "_entete1L" + _enregNumero;
                            // The N° column shows the item's index in ltbGroupage, not its
                            // position on the page, so numbering starts at 1 and jumps wherever
                            // items were skipped.
                            _entete1l.Text = _page.ToString();
                            _entete1l.Width = count.Width;

                            _entete1l.BorderBrush = count.BorderBrush;
                            _entete1l.BorderThickness = count.BorderThickness;
                            _entete1l.HorizontalContentAlignment = count.HorizontalContentAlignment;
                            _entete1l.Background = Brushes.Transparent;
                            // N° copies the height and wrapping already decided for the date cell.
                            _entete1l.Height = _entete2l.Height;
                            _entete1l.TextWrapping = _entete2l.TextWrapping;
                            _entete1l.VerticalContentAlignment = _entete2l.VerticalContentAlignment;
                            

                            // The N° cell is added before the DATE cell even though DATE was
                            // configured first, which keeps the on-page column order.
                            paragraphe.Inlines.Add(_entete1l);
                            paragraphe.Inlines.Add(_entete2l);


                            // Entry quantity from child 15. Spaces such as digit-group separators
                            // are removed first, so "1 250" parses as 1250; double.Parse then uses
                            // the current culture, and the label's original text is what is
                            // displayed.
                            _obj = chps.Children[15] as Label;
                            conv_double = double.Parse(_obj.Content.ToString().Replace(" ", ""));

                            
                            _entete3l = new TextBox(); _entete3l.Name = "_entete3L" + _enregNumero;
                            _entete3l.Text = _obj.Content.ToString();
                            // The entry quantity is added to the running entries total.
                            _ramPage += conv_double;
                            _entete3l.Width = enteteEntQte.Width;

                            _entete3l.BorderBrush = separateur.Background;
                            _entete3l.BorderThickness = enteteEntQte.BorderThickness;
                            _entete3l.HorizontalContentAlignment = enteteEntQte.HorizontalContentAlignment;
                            _entete3l.Background = Brushes.Transparent;
                            _entete3l.Height = _entete2l.Height;
                            _entete3l.TextWrapping = _entete2l.TextWrapping;
                            _entete3l.VerticalContentAlignment = _entete2l.VerticalContentAlignment;

                            paragraphe.Inlines.Add(_entete3l);

                            
                            // Child 25 is the unit price. It is shown unchanged and is reused for
                            // the exits and stock price columns as well.
                            _obj = chps.Children[25] as Label;
                            _entete4l = new TextBox(); _entete4l.Name = "_entete4L" + _enregNumero;
                            _entete4l.Text = _obj.Content.ToString();
                            _entete4l.Width = enteteEntPu.Width;

                            _entete4l.BorderBrush = separateur.Background;
                            _entete4l.BorderThickness = enteteEntPu.BorderThickness;
                            _entete4l.HorizontalContentAlignment = enteteEntPu.HorizontalContentAlignment;
                            _entete4l.Background = Brushes.Transparent;
                            _entete4l.Height = _entete2l.Height;
                            _entete4l.TextWrapping = _entete2l.TextWrapping;
                            _entete4l.VerticalContentAlignment = _entete2l.VerticalContentAlignment;

                            paragraphe.Inlines.Add(_entete4l);


                            // Entry value from child 33, added to _cumuRam.
                            _obj = chps.Children[33] as Label;
                            montVal = double.Parse(_obj.Content.ToString().Replace (" ",""));
                            _entete5l = new TextBox(); _entete5l.Name = "_entete5L" + _enregNumero;
                            _entete5l.Text = _obj.Content.ToString();
                            _cumuRam += montVal;
                            _entete5l.Width = enteteEntMont.Width;

                            _entete5l.BorderBrush = separateur.Background;
                            _entete5l.BorderThickness = enteteEntMont.BorderThickness;
                            _entete5l.HorizontalContentAlignment = enteteEntMont.HorizontalContentAlignment;
                            _entete5l.Background = Brushes.Transparent;
                            _entete5l.Height = _entete2l.Height;
                            _entete5l.TextWrapping = _entete2l.TextWrapping;
                            _entete5l.VerticalContentAlignment = _entete2l.VerticalContentAlignment;

                            paragraphe.Inlines.Add(_entete5l);


                            // Exit quantity from child 19, added to _sorPage.
                            _obj = chps.Children[19] as Label;
                            conv_double = double.Parse(_obj.Content.ToString().Replace(" ", ""));
                            _entete6l = new TextBox(); _entete6l.Name = "_entete6L" + _enregNumero;
                            _entete6l.Text = _obj.Content.ToString();
                            _sorPage += conv_double;
                            _entete6l.Width = enteteSorQte.Width;

                            _entete6l.BorderBrush = separateur.Background;
                            _entete6l.BorderThickness = enteteSorQte.BorderThickness;
                            _entete6l.HorizontalContentAlignment = enteteSorQte.HorizontalContentAlignment;
                            _entete6l.Background = Brushes.Transparent;
                            _entete6l.Height = _entete2l.Height;
                            _entete6l.TextWrapping = _entete2l.TextWrapping;
                            _entete6l.VerticalContentAlignment = _entete2l.VerticalContentAlignment;

                            paragraphe.Inlines.Add(_entete6l);


                            // Same child 25 price as in the ENTREES columns.
                            _obj = chps.Children[25] as Label;
                            _entete7l = new TextBox(); _entete7l.Name = "_entete7L" + _enregNumero;
                            _entete7l.Text = _obj.Content.ToString();
                            _entete7l.Width = enteteSorPu.Width;

                            _entete7l.BorderBrush = separateur.Background;
                            _entete7l.BorderThickness = enteteSorPu.BorderThickness;
                            _entete7l.HorizontalContentAlignment = enteteSorPu.HorizontalContentAlignment;
                            _entete7l.Background = Brushes.Transparent;
                            _entete7l.Height = _entete2l.Height;
                            _entete7l.TextWrapping = _entete2l.TextWrapping;
                            _entete7l.VerticalContentAlignment = _entete2l.VerticalContentAlignment;

                            paragraphe.Inlines.Add(_entete7l);


                            // Exit value from child 37, added to _cumuSor.
                            _obj = chps.Children[37] as Label;
                            montVal = double.Parse(_obj.Content.ToString().Replace(" ", ""));
                            _entete8l = new TextBox(); _entete8l.Name = "_entete8L" + _enregNumero;
                            _entete8l.Text = _obj.Content.ToString();
                            _cumuSor += montVal;
                            _entete8l.Width = enteteSorMont.Width;

                            _entete8l.BorderBrush = separateur.Background;
                            _entete8l.BorderThickness = enteteSorMont.BorderThickness;
                            _entete8l.HorizontalContentAlignment = enteteSorMont.HorizontalContentAlignment;
                            _entete8l.Background = Brushes.Transparent;
                            _entete8l.Height = _entete2l.Height;
                            _entete8l.TextWrapping = _entete2l.TextWrapping;
                            _entete8l.VerticalContentAlignment = _entete2l.VerticalContentAlignment;

                            paragraphe.Inlines.Add(_entete8l);

                            // Stock quantity from child 23. It is assigned, not added, so the
                            // totals line shows the balance of the last printed line rather than a
                            // sum.
                            _obj = chps.Children[23] as Label;
                            conv_double = double.Parse(_obj.Content.ToString().Replace(" ", ""));
                            _entete9l = new TextBox(); _entete9l.Name = "_entete9L" + _enregNumero;
                            _entete9l.Text = _obj.Content.ToString();
                            _stoPage = conv_double;
                            _entete9l.Width = enteteStoQte.Width;

                            _entete9l.BorderBrush = separateur.Background;
                            _entete9l.BorderThickness = enteteStoQte.BorderThickness;
                            _entete9l.HorizontalContentAlignment = enteteStoQte.HorizontalContentAlignment;
                            _entete9l.Background = Brushes.Transparent;
                            _entete9l.Height = _entete2l.Height;
                            _entete9l.TextWrapping = _entete2l.TextWrapping;
                            _entete9l.VerticalContentAlignment = _entete2l.VerticalContentAlignment;

                            paragraphe.Inlines.Add(_entete9l);


                            _obj = chps.Children[25] as Label;
                            _entete10l = new TextBox(); _entete10l.Name = "_entete10L" + _enregNumero;
                            _entete10l.Text = _obj.Content.ToString();
                            _entete10l.Width = enteteStoPu.Width;

                            _entete10l.BorderBrush = separateur.Background;
                            _entete10l.BorderThickness = enteteStoPu.BorderThickness;
                            _entete10l.HorizontalContentAlignment = enteteStoPu.HorizontalContentAlignment;
                            _entete10l.Background = Brushes.Transparent;
                            _entete10l.Height = _entete2l.Height;
                            _entete10l.TextWrapping = _entete2l.TextWrapping;
                            _entete10l.VerticalContentAlignment = _entete2l.VerticalContentAlignment;

                            paragraphe.Inlines.Add(_entete10l);


                            // Stock value from child 38, also assigned: if the last two printed
                            // lines show 400 and 350, the STOCK VALEUR total reads 350.
                            _obj = chps.Children[38] as Label;
                            montVal = double.Parse(_obj.Content.ToString().Replace(" ", ""));
                            _entete11l = new TextBox(); _entete11l.Name = "_entete11L" + _enregNumero;
                            _entete11l.Text = _obj.Content.ToString();
                            _cumuSto = montVal;
                            _entete11l.Width = enteteStoMont.Width;

                            _entete11l.BorderBrush = separateur.Background;
                            _entete11l.BorderThickness = enteteStoMont.BorderThickness;
                            _entete11l.HorizontalContentAlignment = enteteStoMont.HorizontalContentAlignment;
                            _entete11l.Background = Brushes.Transparent;
                            _entete11l.Height = _entete2l.Height;
                            _entete11l.TextWrapping = _entete2l.TextWrapping;
                            _entete11l.VerticalContentAlignment = _entete2l.VerticalContentAlignment;

                            paragraphe.Inlines.Add(_entete11l);



                            // All eleven cells form one paragraph, so each printed line is a
                            // single block inside cel.
                            cel.Blocks.Add(paragraphe);

                            _enregNumero++;

                            --nbElements;
                        }
                        else
                        {
                            // Both branches consume one element, so nbElements counts the
                            // remaining items whether or not they print.
                            --nbElements;
                        }
                        // _page advances for every slot, which keeps the item index in step with
                        // nbElements across pages.
                        ++_page;
                    }

                    // After the lines comes a bordered label 739 wide and 1 unit high, drawn as a
                    // horizontal rule under the last line.
                    paragraphe = new Paragraph();
                    paragraphe.Name = "_ligneOp" + _enregNumero;
                    Label _lignecel = new Label();
                    _lignecel.Width = 739; _lignecel.Height = 1;
                    _lignecel.BorderBrush = separateur.Background;
                    _lignecel.BorderThickness = new Thickness(1);
                    paragraphe.Inlines.Add(_lignecel);
                    cel.Blocks.Add(paragraphe);
                    _enregNumero++;
                    paragraphe = new Paragraph();
                    paragraphe.Name = "_ligneOp" + _enregNumero;

                    // Totals line laid out on the same widths as the column titles; the PRIX UNIT
                    // columns show "--" because prices are not summed.
                    Label count2 = new Label();
                        count2.BorderBrush = separateur.Background;
                        count2.Background = separateur.Background;
                    count2.BorderThickness = new Thickness(1, 0, 0, 0);
                    count2.Width = 25;
                    paragraphe.Inlines.Add(count2);
                       Label entetEntDate = new Label();
                        entetEntDate.Content = "TOTAUX : ";
                        entetEntDate.HorizontalContentAlignment = HorizontalAlignment.Right;
                        entetEntDate.BorderBrush = separateur.Background;
                        entetEntDate.BorderThickness = new Thickness(0, 0, 1, 0);
                        entetEntDate.Width = enteteEntDate.Width;
                        paragraphe.Inlines.Add(entetEntDate);
                        Label entetEntQte = new Label();
                        // Each total is formatted with the format string that _getFonct.format
                        // returns from the value's own text and _nbDeci, the decimal count read
                        // from settings.
                        entetEntQte.Content = _ramPage.ToString(_getFonct.format(_ramPage.ToString(), _nbDeci));
                        entetEntQte.HorizontalContentAlignment = enteteEntQte.HorizontalContentAlignment;
                        entetEntQte.BorderBrush = separateur.Background;
                        entetEntQte.BorderThickness = new Thickness(0, 0, 1, 0);
                        entetEntQte.Width = enteteEntQte.Width;
                        paragraphe.Inlines.Add(entetEntQte);
                        Label entetEntPu = new Label();
                        entetEntPu.Content = "--";
                        entetEntPu.HorizontalContentAlignment = enteteEntPu.HorizontalContentAlignment;
                        entetEntPu.BorderBrush = separateur.Background;
                        entetEntPu.BorderThickness = new Thickness(0, 0, 1, 0);
                        entetEntPu.Width = enteteEntPu.Width;
                        paragraphe.Inlines.Add(entetEntPu);
                        Label entetEntMont = new Label();
                        entetEntMont.Content = _cumuRam.ToString(_getFonct.format(_cumuRam.ToString(), _nbDeci));
                        entetEntMont.HorizontalContentAlignment = enteteEntMont.HorizontalContentAlignment;
                        entetEntMont.BorderBrush = separateur.Background;
                        entetEntMont.BorderThickness = new Thickness(0, 0, 1, 0);
                        entetEntMont.Width = enteteEntMont.Width;
                        paragraphe.Inlines.Add(entetEntMont);

                        Label entetSorQte = new Label();
                        entetSorQte.Content = _sorPage.ToString(_getFonct.format(_sorPage.ToString(), _nbDeci));
                        entetSorQte.HorizontalContentAlignment = enteteSorQte.HorizontalContentAlignment;
                        entetSorQte.BorderBrush = separateur.Background;
                        entetSorQte.BorderThickness = new Thickness(0, 0, 1, 0);
                        entetSorQte.Width = enteteSorQte.Width;
                        paragraphe.Inlines.Add(entetSorQte);
                        Label entetSorPu = new Label();
                        entetSorPu.Content = "--";
                        entetSorPu.HorizontalContentAlignment = enteteSorPu.HorizontalContentAlignment;
                        entetSorPu.BorderBrush = separateur.Background;
                        entetSorPu.BorderThickness = new Thickness(0, 0, 1, 0);
                        entetSorPu.Width = enteteSorPu.Width;
                        paragraphe.Inlines.Add(entetSorPu);
                        Label entetSorMont = new Label();
                        entetSorMont.Content = _cumuSor.ToString(_getFonct.format(_cumuSor.ToString(), _nbDeci));
                        entetSorMont.HorizontalContentAlignment = enteteSorMont.HorizontalContentAlignment;
                        entetSorMont.BorderBrush = separateur.Background;
                        entetSorMont.BorderThickness = new Thickness(0, 0, 1, 0);
                        entetSorMont.Width = enteteSorMont.Width;
                        paragraphe.Inlines.Add(entetSorMont);


                        Label entetStoQte = new Label();
                        entetStoQte.Content = _stoPage.ToString(_getFonct.format(_stoPage.ToString(), _nbDeci));
                        entetStoQte.HorizontalContentAlignment = enteteStoQte.HorizontalContentAlignment;
                        entetStoQte.BorderBrush = separateur.Background;
                        entetStoQte.BorderThickness = new Thickness(0, 0, 1, 0);
                        entetStoQte.Width = enteteStoQte.Width;
                        paragraphe.Inlines.Add(entetStoQte);
                        Label entetStoPu = new Label();
                        entetStoPu.Content = "--";
                        entetStoPu.HorizontalContentAlignment = enteteStoPu.HorizontalContentAlignment;
                        entetStoPu.BorderBrush = separateur.Background;
                        entetStoPu.BorderThickness = new Thickness(0, 0, 1, 0);
                        entetStoPu.Width = enteteStoPu.Width;
                        paragraphe.Inlines.Add(entetStoPu);
                        Label entetStoMont = new Label();
                        entetStoMont.Content = _cumuSto.ToString(_getFonct.format(_cumuSto.ToString(), _nbDeci));
                        entetStoMont.HorizontalContentAlignment = enteteStoMont.HorizontalContentAlignment;
                        entetStoMont.BorderBrush = separateur.Background;
                        entetStoMont.BorderThickness = new Thickness(0, 0, 1, 0);
                        entetStoMont.Width = enteteStoMont.Width;
                        paragraphe.Inlines.Add(entetStoMont);

                        cel.Blocks.Add(paragraphe);
                        _enregNumero++;
                        // A second rule closes the totals line; whichever branch below runs
                        // attaches it to cel.
                        paragraphe = new Paragraph();
                    paragraphe.Name = "_ligneOp" + _enregNumero;
                    _lignecel = new Label();
                        _lignecel.Width = 739; _lignecel.Height = 1;
                        _lignecel.BorderBrush = separateur.Background;
                        _lignecel.BorderThickness = new Thickness(1);
                        paragraphe.Inlines.Add(_lignecel);
                        // Last page: the rule closes the list cell in row 1, and row 2 gets a cell
                        // holding an empty WrapPanel. Earlier pages leave row 2 without cells.
                        if (nbElements <= 0)
                        {
                            cel.Blocks.Add(paragraphe);
                            tableRowGroup.Rows[1].Cells.Add(cel);
                        _enregNumero++;
                            TableCell cell2 = new TableCell();
                            cell2.ColumnSpan = 40;
                            cell2.Padding = new Thickness(0);
                            cell2.BorderBrush = separateur.Background;
                            cell2.BorderThickness = new Thickness(0);
                            paragraphe = new Paragraph();
                            paragraphe.Name = "_ligneOp" + _enregNumero;
                            WrapPanel _detailTotalCel = new WrapPanel();
                        paragraphe.Inlines.Add(_detailTotalCel);

                            cell2.Blocks.Add(paragraphe);
                            tableRowGroup.Rows[2].Cells.Add(cell2);

                        }
                        else
                        {
                            // The list continues on another page, so a right-aligned notice is
                            // appended after the rule in the same paragraph, bordered left, right
                            // and bottom. nbPage is still zero-based here, so adding 2 names the
                            // next page: after the first page (nbPage 0) it reads "Suite à la page
                            // : 2".
                            Label _suiteCel = new Label();
                            _suiteCel.Width = 739;
                            _suiteCel.FontSize = 15;
                            _suiteCel.HorizontalContentAlignment = HorizontalAlignment.Right;
                            _suiteCel.Foreground = separateurEntete.Background;
                            _suiteCel.Content = "Suite à la page : " + (nbPage + 2);
                        _suiteCel.BorderBrush = separateur.Background;
                        _suiteCel.BorderThickness = new Thickness(1, 0, 1, 1);
                        paragraphe.Inlines.Add(_suiteCel);
                        cel.BorderBrush = separateur.Background;
                        cel.Blocks.Add(paragraphe);
                        tableRowGroup.Rows[1].Cells.Add(cel);
                        
                        _enregNumero++;
                        }

                        //bottom
                        TableCell cellBottom = new TableCell();
                        // Footer cell for row 3, drawn with a cadet-blue bottom border.
                        cellBottom.ColumnSpan = 40;
                        cellBottom.Padding = new Thickness(0, 3, 0, 0);
                        cellBottom.BorderBrush = separateurEntete.Background;
                        cellBottom.BorderThickness = new Thickness(0, 0, 0, 1);

                        paragraphe = new Paragraph();

                    Label _egal = new Label();
                    // The pre-increment prints the one-based page number and also moves nbPage on,
                    // so the next pass reads nbLignes for the following page, which has 35 slots.
                    _egal.Content = "PAGE " + (++nbPage);
                    _egal.Padding = new Thickness(2);
                    _egal.Foreground = Brushes.White;
                    _egal.Background = separateurEntete.Background;
                    _egal.Width = 45;
                    _egal.FontSize = 10;
                    paragraphe.Inlines.Add(_egal);

                    Label _date = new Label();
                    // The print time is taken separately on each page, in the current culture's
                    // default date-and-time format.
                    _date.Content = "Imprimé le " + DateTime.Now;
                    _date.HorizontalContentAlignment = HorizontalAlignment.Right;
                    _date.Padding = new Thickness(0);
                    _date.Foreground = Brushes.LightBlue;
                    
                    _date.FontSize = 10;
                    _date.Width = 194;
                    paragraphe.Inlines.Add(_date);

                    //Trace écrite
                    string copiedString = "";
                    // When the licence text starts with "Licence", only the part after the first
                    // '|' is appended to the reserved-use phrase. If there is no '|', IndexOf
                    // gives -1 and the whole string is appended. Any other licence text is shown
                    // as it stands.
                    if (varsGlobe._Licence.StartsWith("Licence"))
                    {
                        string _copieFrom = varsGlobe._Licence.Substring(varsGlobe._Licence.IndexOf('|') + 1);
                        copiedString = "utilisation strictement réservée à" + _copieFrom;
                    }
                    else
                    {
                        copiedString = varsGlobe._Licence;
                    }
                    Label _copie = new Label();
                    _copie.Content = "Par le logiciel telsaVik matière 1.2 >>> " + copiedString;
                    _copie.HorizontalContentAlignment = HorizontalAlignment.Right;
                    _copie.Padding = new Thickness(25, 0, 0, 0);
                    _copie.Foreground = Brushes.LightGray;
                    _copie.FontSize = 10;
                    _copie.Width = 500;
                    paragraphe.Inlines.Add(_copie);

                    cellBottom.Blocks.Add(paragraphe);
                    // Row 3 is filled on every page, so each page ends with its page number, print
                    // time and licence line.
                    tableRowGroup.Rows[3].Cells.Add(cellBottom);


                }
            }
            catch (Exception ex)
            {
                // Any failure, such as an unparsable number, a missing child label or a bad
                // setting, stops the build here. The message box is shown and the document built
                // so far, possibly ending in a half-built page, is returned.
                MessageBox.Show("Erreur : " + ex.Message, "Compta Mat : Impression", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // The caller always receives a document and never null, even after an error.
            return document;
        }
        
    }
}
