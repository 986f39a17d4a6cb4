/*
 * Builds a printable journal of stock movements as a WPF FlowDocument from the rows of mesMouv,
 * with one Table per printed page. A first pass over the rows works out how many rows each page
 * may hold, because a designation longer than 50 characters is drawn at double height. A second
 * pass walks the rows in order and fills each page until its budget or the rows run out, carrying
 * four running totals from page to page. Each page table has four rows: a header with the logo or
 * company lines and the report title; the column headings with data lines and totals; a closing
 * cell on the last page only; and a footer with the page number, print time and licence text.
 * Display settings come from fields of the window and from varsGlobe, and numbers are formatted
 * through _getFonct.format with _decimal.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace ComptaMat
{
    /// <summary>
    /// Logique d'interaction pour JournalMouv.xaml
    /// </summary>
    public partial class JournalMouv : Window
    {
        /// <summary>
        /// Returns the document even when building fails: the exception is reported in a message
        /// box and any pages built before it stay in the returned document. When mesMouv has no
        /// rows, the page loop never runs and the document holds no blocks.
        /// </summary>
        public FlowDocument documentImpressionJournal()
        {
            // Created outside the try so the catch path can still return it.
            FlowDocument doc = new FlowDocument();

            try
            {
                doc.Name = "flowDoc";
                doc.FontFamily = new FontFamily("Arial");
                doc.FontSize = 10.5;
                // ColumnWidth 1425 is wider than the 1130 page width, so the content flows in a
                // single column. The page width leaves room for the 1035-wide content plus the
                // table's 35 left and right margins (1035 + 70 = 1105).
                doc.ColumnWidth = 1425;
                doc.PageWidth = 1130f;
                doc.Foreground = Brushes.Black;
                doc.FontWeight = System.Windows.FontWeights.ExtraLight;

                // Neither label is ever shown. They only hold the gray and green brushes that
                // borders, banners and the footer reuse below.
                Label entBleu = new Label() { Background = Brushes.Gray };
                Label entVert = new Label() { Background = Brushes.Green };

                // nbrLigne counts the rows still to consume, and the page loop runs until it
                // reaches zero. It drops for every row taken, including rows skipped for an empty
                // designation.
                int nbrLigne = mesMouv.Rows.Count;
                // passe is the row budget of the page being measured. It starts at 20 and loses
                // one for each long designation, and it is reset before it can go below 10.
                int passe = 20;// 10 lorsque > nx char
                int i = 0;
                int nbPage = 0;
                // nbLigne holds the row budget of each page, indexed by page. Its length is at
                // least 100 and at least one more than the row count. Each page takes between 10
                // and 20 rows, so neither passePage nor nbPage can run past its end.
                int[] nbLigne = new int[Math.Max(100, nbrLigne + 1)];
                int passePage = 0;
                // nx is the designation length above which a line wraps onto two text lines
                // (height 42 instead of 21), so that line costs an extra slot on its page.
                int nx = 50;

                // Every page starts with the full budget of 20. Only pages that receive long
                // designations in the pass below are lowered.
                for (int i1 = 0; i1 < nbLigne.Length; i1++) nbLigne[i1] = passe;
                string val = "";

                // Measuring pass: i counts every row in table order, and passePage indexes the
                // page whose budget is being lowered.
                foreach (DataRow dr in mesMouv.AsEnumerable())
                {
                    val = dr["Désignation"].ToString();
                    i++;
                    // Only the designation length matters here; short designations leave passe
                    // unchanged.
                    if (val.Length > nx)
                    {
                        // Each long row removes one slot from the current page, and the lowered
                        // value is stored at once, so the page keeps the last value reached.
                        // Example: five long rows on the first page leave nbLigne[0] at 15.
                        passe--;
                        nbLigne[passePage] = passe;
                        // The measured page closes when long rows have lowered the budget to 10,
                        // or when a long row falls on a multiple of 20 in the overall count; the
                        // next page starts again at 20. Example: twelve long rows from the start
                        // give nbLigne[0] = 10 and nbLigne[1] = 18.
                        if (passe == 10 || (i % 20 == 0))
                        {
                            passe = 20;
                            passePage++;
                        }
                    }
                }

                // From here on, i indexes the next row to print across all pages, and nbPage
                // indexes the page being built. Both restart at zero after the measuring pass.
                i = 0;
                nbPage = 0;
                // Declared outside the page loop, so the totals carry across pages: each page's
                // TOTAUX line shows the sum of every row printed so far, not only that page's
                // rows. tot and tot2 add the entry and exit quantities; tot1 and tot3 add the
                // entry and exit values.
                double tot = 0f, tot1 = 0f, tot2 = 0f, tot3 = 0f;
                // Each pass builds one page as its own Table appended to the document, and
                // consumes rows until its budget is spent.
                while (nbrLigne > 0)
                {
                    Table tbl = new Table();
                    // The 300 top and bottom margins space successive page tables apart in the
                    // flow.
                    tbl.Margin = new Thickness(35, 300, 35, 300);

                    tbl.CellSpacing = 0;

                    // Adding table to flow document
                    doc.Blocks.Add(tbl);

                    // The 40 grid columns exist only to be spanned: every cell below spans all of
                    // them and lays out its content with fixed-width labels and text boxes.
                    int nbrCol = 40;
                    for (int column = 0; column < nbrCol; column++)
                        tbl.Columns.Add(new TableColumn());

                    // Row Group Instance creation
                    TableRowGroup rowGroup = new TableRowGroup();
                    tbl.RowGroups.Add(rowGroup);

                    // 4 Rows for Rows Group
                    int nbrRow = 4;
                    // Row 0 takes the header; row 1 the headings, data and totals; row 2 the
                    // closing cell of the last page; row 3 the footer.
                    for (int row = 0; row < nbrRow; row++)
                        rowGroup.Rows.Add(new TableRow());

                    // Cell(0, 0) :
                    TableCell c00 = new TableCell();
                    c00.ColumnSpan = nbrCol;
                    Paragraph p00 = new Paragraph();

                    // Header layout: unStack3 stacks three wrap panels. The first holds the logo
                    // or name line with the date, the second the entity lines, and the third the
                    // title banner.
                    StackPanel unStack3 = new StackPanel();
                    // Adding a UIElement to Inlines wraps it in an InlineUIContainer. This is how
                    // every label, panel and text box in this method enters the flow document.
                    p00.Inlines.Add(unStack3);
                    WrapPanel unWrap1 = new WrapPanel() { Margin = new Thickness(0, 10, 0, 0) };
                    unStack3.Children.Add(unWrap1);
                    Label unLabel32 = new Label();

                    bool logoTexte = false;
                    // A logo source whose text does not start with "pack" is printed as an image;
                    // otherwise the upper-cased _impEntet1 takes the logo's place. logoTexte
                    // records which branch ran, so _impEntet1 appears once, either here or in the
                    // entity block below.
                    if (imgLogoS.Source.ToString().Substring(0, 4) != "pack")
                    {
                        Image imgLogoEnt = new Image()
                        {
                            Height = 90,
                            Source = imgLogoS.Source
                        };
                        // The 890 width of the logo area plus the 140 of the date column keeps the
                        // first header line at 1030, within the 1035 content width.
                        WrapPanel wpImgLogo = new WrapPanel() { Width = 890 };
                        wpImgLogo.Children.Add(imgLogoEnt);
                        unWrap1.Children.Add(wpImgLogo);
                        logoTexte = true;
                    }
                    else
                    {
                        // The text used in place of a logo is set larger (18) and given the same
                        // 890 width as the logo area, so the date column stays in the same place.
                        unLabel32.FontSize = 18;
                        unLabel32.Width = 890;
                        unLabel32.Content = varsGlobe._impEntet1.ToUpper();
                        unWrap1.Children.Add(unLabel32);
                        logoTexte = false;
                    }

                    StackPanel unStack4 = new StackPanel();
                    unLabel32 = new Label();
                    // The header date uses today's date in the current culture's short format.
                    unLabel32.Content = "Date : " + DateTime.Today.ToShortDateString();
                    unLabel32.Width = 140;
                    unLabel32.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                    unStack4.Children.Add(unLabel32);

                    // An empty gray text block under the date pads the date column, with
                    // right-aligned text and the date label's width.
                    TextBlock textBlock = new TextBlock();
                    textBlock.Text = "";
                    textBlock.Foreground = Brushes.Gray;
                    textBlock.TextWrapping = TextWrapping.Wrap;
                    // The width is read from the date label before the next line sets that label
                    // to 140 again, so both stay equal at 140.
                    textBlock.Width = unLabel32.Width;
                    unLabel32.Width = 140;
                    textBlock.Padding = new Thickness(5, 15, 5, 1);
                    textBlock.TextAlignment = TextAlignment.Right;
                    unStack4.Children.Add(textBlock);
                    unWrap1.Children.Add(unStack4);

                    // Second header line: the entity text block, 760 wide.
                    WrapPanel unWrap2 = new WrapPanel();
                    unStack3.Children.Add(unWrap2);

                    StackPanel unStack4E = new StackPanel();
                    unStack4E.Width = 760;
                    // When the logo image took the first line, the upper-cased _impEntet1 heads
                    // this block. In the text case it is left out here because it already appears
                    // above.
                    if (logoTexte)
                    {
                        unLabel32 = new Label();
                        unLabel32.Content = varsGlobe._impEntet1.ToUpper();
                        unLabel32.Width = unStack4E.Width;
                        unLabel32.Padding = new Thickness(1, 2, 1, 2);
                        unStack4E.Children.Add(unLabel32);
                    }

                    // _impEntet2 to _impEntet5 follow as they are, each in a label as wide as the
                    // block with tight padding.
                    unLabel32 = new Label();
                    unLabel32.Content = varsGlobe._impEntet2;
                    unLabel32.Width = unStack4E.Width;
                    unLabel32.Padding = new Thickness(1, 2, 1, 2);
                    unStack4E.Children.Add(unLabel32);

                    unLabel32 = new Label();
                    unLabel32.Content = varsGlobe._impEntet3;
                    unLabel32.Width = unStack4E.Width;
                    unLabel32.Padding = new Thickness(1, 2, 1, 2);
                    unLabel32.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                    unStack4E.Children.Add(unLabel32);

                    unLabel32 = new Label();
                    unLabel32.Content = varsGlobe._impEntet4;
                    unLabel32.Width = unStack4E.Width;
                    unLabel32.Padding = new Thickness(1, 2, 1, 2);
                    unLabel32.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                    unStack4E.Children.Add(unLabel32);

                    unLabel32 = new Label();
                    unLabel32.Content = varsGlobe._impEntet5;
                    unLabel32.Width = unStack4E.Width;
                    unLabel32.Padding = new Thickness(1, 2, 1, 2);
                    unLabel32.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                    unStack4E.Children.Add(unLabel32);

                    unWrap2.Children.Add(unStack4E);

                    // Title banner on a green background, centred under the entity lines.
                    WrapPanel unWrap3 = new WrapPanel()
                    {
                        Background = entVert.Background,
                        Margin = new Thickness(0, 5, 0, 0),
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Center
                    };
                    unLabel32 = new Label();
                    // 1035 matches the sum of the column widths below, so the banner spans exactly
                    // the width of the table content.
                    unLabel32.Width = 1035;
                    unLabel32.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                    unLabel32.FontSize = 20;
                    // The user's title replaces the default only when _blocListExport is visible
                    // and tbTitreRapport holds text. It is upper-cased like the default.
                    if (_blocListExport.Visibility == Visibility.Visible && !string.IsNullOrEmpty(tbTitreRapport.Text))
                    {
                        unLabel32.Content = tbTitreRapport.Text.ToUpper();
                    }
                    else unLabel32.Content = "JOURNAL DES ENTREES ET DES SORTIES";

                    unLabel32.Padding = new Thickness(2);
                    unLabel32.Foreground = Brushes.White;
                    unWrap3.Children.Add(unLabel32);
                    unStack3.Children.Add(unWrap3);

                    // Associating cell to its Row
                    c00.Blocks.Add(p00);
                    rowGroup.Rows[0].Cells.Add(c00);

                    // Cell(1, 0)
                    TableCell c10 = new TableCell();
                    c10.ColumnSpan = nbrCol;
                    c10.Padding = new Thickness(0, 5, 0, 0);
                    c10.BorderBrush = entBleu.Background;
                    c10.BorderThickness = new Thickness(0);
                    Paragraph p10 = new Paragraph();
                    p10.Background = entBleu.Background;
                    // The first heading line groups the columns. Its widths 147, 450, 120, 120 and
                    // 198 add up to 1035, and each group width equals the sum of the second-line
                    // columns beneath it.
                    Label unLabel = new Label();
                    unLabel.Content = "MOUVEMENT";
                    unLabel.BorderBrush = entBleu.Background;
                    unLabel.Background = Brushes.LightGray;
                    unLabel.Foreground = Brushes.Green;
                    unLabel.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                    // The open bottom border lets each group label join the heading line beneath
                    // it.
                    unLabel.BorderThickness = new Thickness(1, 1, 1, 0);
                    unLabel.Width = 147;
                    unLabel.Padding = new Thickness(1);
                    p10.Inlines.Add(unLabel);
                    Label unLabel1 = new Label();
                    unLabel1.Content = "MATIERES & MATERIELS";
                    unLabel1.BorderBrush = entBleu.Background;
                    unLabel1.Background = Brushes.LightGray;
                    unLabel1.Foreground = Brushes.Green;
                    unLabel1.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                    unLabel1.BorderThickness = new Thickness(1, 1, 1, 0);
                    unLabel1.Width = 450;
                    unLabel1.Padding = new Thickness(1);
                    p10.Inlines.Add(unLabel1);
                    Label unLabel2 = new Label();
                    unLabel2.Content = "ENTREE";
                    unLabel2.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                    unLabel2.BorderBrush = entBleu.Background;
                    unLabel2.Foreground = unLabel1.Foreground;
                    unLabel2.Background = unLabel1.Background;
                    unLabel2.BorderThickness = new Thickness(1, 1, 1, 0);
                    unLabel2.Width = 120;
                    unLabel2.Padding = unLabel1.Padding;
                    p10.Inlines.Add(unLabel2);
                    Label unLabel3 = new Label();
                    unLabel3.Content = "SORTIE";
                    unLabel3.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                    unLabel3.BorderBrush = entBleu.Background;
                    unLabel3.Foreground = unLabel1.Foreground;
                    unLabel3.Background = unLabel1.Background;
                    unLabel3.BorderThickness = new Thickness(1, 1, 1, 0);
                    unLabel3.Width = 120;
                    unLabel3.Padding = unLabel1.Padding;
                    p10.Inlines.Add(unLabel3);

                    Label unLabel5 = new Label();
                    unLabel5.Content = "ORIGINE / DESTI. & JUSTIF.";
                    unLabel5.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                    unLabel5.BorderBrush = entBleu.Background;
                    unLabel5.Foreground = unLabel1.Foreground;
                    unLabel5.Background = unLabel1.Background;
                    unLabel5.BorderThickness = new Thickness(1, 1, 1, 0);
                    unLabel5.Width = 198;
                    unLabel5.Padding = unLabel1.Padding;
                    p10.Inlines.Add(unLabel5);

                    c10.Blocks.Add(p10);

                    // Second heading line. N° 25 + NUMERO 60 + DATE 62 = 147; CATG. 50 +
                    // DESIGNATION 280 + UNITE 60 + PRIX UNIT. 60 = 450; each QUANTITE/VALEUR pair
                    // 60 + 60 = 120; ORIG./DEST. 100 + JUSTIF./OBSERV. 98 = 198. Data cells copy
                    // these widths, so changing one means changing its group label as well.
                    p10 = new Paragraph();
                    p10.Background = entBleu.Background;
                    Label unlabel11 = new Label();
                    unlabel11.Content = "N°";
                    unlabel11.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                    unlabel11.BorderBrush = entBleu.Background;
                    unlabel11.Foreground = Brushes.White;
                    unlabel11.BorderThickness = new Thickness(1, 0, 1, 0);
                    unlabel11.Width = 25;
                    p10.Inlines.Add(unlabel11);
                    Label unlabel12 = new Label();
                    unlabel12.Content = "NUMERO";
                    unlabel12.BorderBrush = Brushes.LightGray;
                    unlabel12.Foreground = unlabel11.Foreground;
                    unlabel12.BorderThickness = new Thickness(0, 0, 1, 0);
                    unlabel12.Width = 60;
                    p10.Inlines.Add(unlabel12);
                    Label unlabel13 = new Label();
                    unlabel13.Content = "DATE";
                    unlabel13.BorderBrush = Brushes.LightGray;
                    unlabel13.Foreground = unlabel11.Foreground;
                    unlabel13.BorderThickness = new Thickness(0, 0, 1, 0);
                    unlabel13.Width = 62;
                    p10.Inlines.Add(unlabel13);
                    Label unlabel14 = new Label();
                    unlabel14.Content = "CATG.";
                    unlabel14.BorderBrush = Brushes.LightGray;
                    unlabel14.Foreground = unlabel11.Foreground;
                    unlabel14.BorderThickness = new Thickness(0, 0, 1, 0);
                    unlabel14.Width = 50;
                    p10.Inlines.Add(unlabel14);
                    Label unlabel15 = new Label();
                    unlabel15.Content = "DESIGNATION";
                    unlabel15.BorderBrush = Brushes.LightGray;
                    unlabel15.Foreground = unlabel11.Foreground;
                    unlabel15.BorderThickness = new Thickness(0, 0, 1, 0);
                    unlabel15.Width = 280;
                    p10.Inlines.Add(unlabel15);
                    Label unlabel16 = new Label();
                    unlabel16.Content = "UNITE";
                    unlabel16.BorderBrush = Brushes.LightGray;
                    unlabel16.Foreground = unlabel11.Foreground;
                    unlabel16.BorderThickness = new Thickness(0, 0, 1, 0);
                    unlabel16.Width = 60;
                    p10.Inlines.Add(unlabel16);
                    Label unlabel17 = new Label();
                    unlabel17.Content = "PRIX UNIT.";
                    unlabel17.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                    unlabel17.BorderBrush = Brushes.LightGray;
                    unlabel17.Foreground = unlabel11.Foreground;
                    unlabel17.BorderThickness = new Thickness(0, 0, 1, 0);
                    unlabel17.Width = 60;
                    p10.Inlines.Add(unlabel17);
                    Label unlabel18 = new Label();
                    unlabel18.Content = "QUANTITE";
                    unlabel18.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                    unlabel18.BorderBrush = Brushes.LightGray;
                    unlabel18.Foreground = unlabel11.Foreground;
                    unlabel18.BorderThickness = new Thickness(0, 0, 1, 0);
                    unlabel18.Width = 60;
                    p10.Inlines.Add(unlabel18);
                    Label unlabel19 = new Label();
                    unlabel19.Content = "VALEUR";
                    unlabel19.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                    unlabel19.BorderBrush = Brushes.LightGray;
                    unlabel19.Foreground = unlabel11.Foreground;
                    unlabel19.BorderThickness = new Thickness(0, 0, 1, 0);
                    unlabel19.Width = 60;
                    p10.Inlines.Add(unlabel19);
                    Label unlabel20 = new Label();
                    unlabel20.Content = "QUANTITE";
                    unlabel20.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                    unlabel20.BorderBrush = Brushes.LightGray;
                    unlabel20.Foreground = unlabel11.Foreground;
                    unlabel20.BorderThickness = new Thickness(0, 0, 1, 0);
                    unlabel20.Width = 60;
                    p10.Inlines.Add(unlabel20);
                    Label unlabel21 = new Label();
                    unlabel21.Content = "VALEUR";
                    unlabel21.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                    unlabel21.BorderBrush = Brushes.LightGray;
                    unlabel21.Foreground = unlabel11.Foreground;
                    unlabel21.BorderThickness = new Thickness(0, 0, 1, 0);
                    unlabel21.Width = 60;
                    p10.Inlines.Add(unlabel21);
                    Label unlabel22 = new Label();
                    unlabel22.Content = "ORIG./DEST.";
                    unlabel22.BorderBrush = Brushes.LightGray;
                    unlabel22.Foreground = unlabel11.Foreground;
                    unlabel22.BorderThickness = new Thickness(0, 0, 1, 0);
                    unlabel22.Width = 100;
                    p10.Inlines.Add(unlabel22);
                    Label unlabel23 = new Label();
                    unlabel23.Content = "JUSTIF./OBSERV.";
                    unlabel23.BorderBrush = entBleu.Background;
                    unlabel23.Foreground = unlabel11.Foreground;
                    unlabel23.BorderThickness = new Thickness(0, 0, 1, 0);
                    unlabel23.Width = 98;
                    p10.Inlines.Add(unlabel23);
                    c10.Blocks.Add(p10);

                    // j numbers the paragraphs of this page and picks the shading of alternate
                    // data lines. The prix variables hold the current row's numbers only.
                    int j = 1;
                    double prix = 0f, prix1 = 0f, prix2 = 0f, prix3 = 0f;

                    // Takes up to the page's measured budget of rows. Every turn consumes a row,
                    // even one skipped for an empty designation, so skipped rows still use page
                    // slots.
                    for (int i2 = 0; i2 < nbLigne[nbPage]; i2++)
                    {
                        // Stops early on the last page when the rows run out before the budget is
                        // spent.
                        if (nbrLigne <= 0) break;
                        // i is the absolute row index and continues from the previous page.
                        DataRow dr = mesMouv.Rows[i];

                        val = dr["Désignation"].ToString();
                        // A row with an empty designation prints nothing and is only counted off.
                        if (!string.IsNullOrEmpty(val))
                        {
                            p10 = new Paragraph();
                            p10.Name = "_ligneOp" + j;
                            // Even j lines take lbBack's background and odd lines stay
                            // transparent, which gives alternating bands.
                            p10.Background = (j % 2) == 0 ? lbBack.Background : Brushes.Transparent;
                            p10.Margin = new Thickness(0, 0, 0.5, 0);

                            // The designation box is built first because its height and wrapping
                            // set those of every other box in the line. It is 42 high with
                            // wrapping when the text exceeds nx characters, otherwise 21 without
                            // wrapping, so all cells of a line share one height.
                            TextBox unEnt2L = new TextBox()
                            {
                                Name = "_entete2L" + j,
                                Text = val,
                                Width = unlabel15.Width,
                                BorderBrush = entBleu.Background,
                                BorderThickness = unlabel15.BorderThickness,
                                Background = Brushes.Transparent,
                                TextWrapping = val.Length > nx ? TextWrapping.Wrap : TextWrapping.NoWrap,
                                Height = val.Length > nx ? 42 : 21,
                                VerticalContentAlignment = System.Windows.VerticalAlignment.Center
                            };
                            // Shows i + 1, the 1-based position of the row in mesMouv rather than
                            // j. It therefore keeps counting rows skipped for an empty
                            // designation, and numbering continues across pages.
                            TextBox unEnt1L = new TextBox()
                            {
                                Name = "_entete1L" + j,
                                Text = (i + 1).ToString(),
                                Width = unlabel11.Width,
                                BorderBrush = unlabel11.BorderBrush,
                                BorderThickness = unlabel11.BorderThickness,
                                HorizontalContentAlignment = unlabel11.HorizontalContentAlignment,
                                Background = Brushes.Transparent,
                                Height = unEnt2L.Height,
                                TextWrapping = unEnt2L.TextWrapping,
                                VerticalContentAlignment = unEnt2L.VerticalContentAlignment
                            };
                            p10.Inlines.Add(unEnt1L);

                            // The remaining cells read their columns by name. A column missing
                            // from mesMouv throws, which ends in the catch.
                            val = dr["Numéro"].ToString();
                            TextBox unEnt21L = new TextBox()
                            {
                                Name = "_entete21L" + j,
                                Text = val,
                                Width = unlabel12.Width,
                                BorderBrush = entBleu.Background,
                                BorderThickness = unlabel12.BorderThickness,
                                HorizontalContentAlignment = unlabel12.HorizontalContentAlignment,
                                Background = Brushes.Transparent,
                                Height = unEnt2L.Height,
                                TextWrapping = unEnt2L.TextWrapping,
                                VerticalContentAlignment = unEnt2L.VerticalContentAlignment
                            };
                            p10.Inlines.Add(unEnt21L);

                            // Date
                            val = dr["Date"].ToString();
                            TextBox unEnt22L = new TextBox()
                            {
                                Name = "_entete22L" + j,
                                Text = val,
                                Width = unlabel13.Width,
                                BorderBrush = entBleu.Background,
                                BorderThickness = unlabel13.BorderThickness,
                                HorizontalContentAlignment = unlabel13.HorizontalContentAlignment,
                                Background = Brushes.Transparent,
                                Height = unEnt2L.Height,
                                TextWrapping = unEnt2L.TextWrapping,
                                VerticalContentAlignment = unEnt2L.VerticalContentAlignment
                            };
                            p10.Inlines.Add(unEnt22L);

                            // Catg
                            val = dr["Catégorie"].ToString();
                            TextBox unEnt23L = new TextBox()
                            {
                                Name = "_entete23L" + j,
                                Text = val,
                                Width = unlabel14.Width,
                                BorderBrush = entBleu.Background,
                                BorderThickness = unlabel14.BorderThickness,
                                HorizontalContentAlignment = unlabel14.HorizontalContentAlignment,
                                Background = Brushes.Transparent,
                                Height = unEnt2L.Height,
                                TextWrapping = unEnt2L.TextWrapping,
                                VerticalContentAlignment = unEnt2L.VerticalContentAlignment
                            };
                            p10.Inlines.Add(unEnt23L);

                            //Designation
                            p10.Inlines.Add(unEnt2L);

                            //Unité
                            val = dr["Conditionnement"].ToString();
                            TextBox unEnt3L = new TextBox()
                            {
                                Name = "_entete3L" + j,
                                Text = val,
                                Width = unlabel16.Width,
                                BorderBrush = entBleu.Background,
                                BorderThickness = unlabel16.BorderThickness,
                                HorizontalContentAlignment = unlabel16.HorizontalContentAlignment,
                                Background = Brushes.Transparent,
                                Height = unEnt2L.Height,
                                TextWrapping = unEnt2L.TextWrapping,
                                VerticalContentAlignment = unEnt2L.VerticalContentAlignment
                            };
                            p10.Inlines.Add(unEnt3L);

                            // Prix
                            val = dr["Prix Unit"].ToString();
                            prix = Convert.ToDouble(val);
                            // The format string comes from _getFonct.format, given the value's own
                            // text and _decimal, and is then applied to the number. The same
                            // pattern formats every amount and total below.
                            TextBox unEnt4L = new TextBox()
                            {
                                Name = "_entete4L" + j,
                                Text = prix.ToString(_getFonct.format(prix.ToString(), _decimal)),
                                Width = unlabel17.Width,
                                BorderBrush = entBleu.Background,
                                BorderThickness = unlabel17.BorderThickness,
                                HorizontalContentAlignment = unlabel17.HorizontalContentAlignment,
                                Background = Brushes.Transparent,
                                Height = unEnt2L.Height,
                                TextWrapping = unEnt2L.TextWrapping,
                                VerticalContentAlignment = unEnt2L.VerticalContentAlignment
                            };
                            p10.Inlines.Add(unEnt4L);

                            val = dr["QT Entrée"].ToString();
                            prix1 = Convert.ToDouble(val);
                            TextBox unEnt5L = new TextBox()
                            {
                                Name = "_entete5L" + j,
                                Text = prix1.ToString(_getFonct.format(prix1.ToString(), _decimal)),
                                Width = unlabel18.Width,
                                BorderBrush = entBleu.Background,
                                BorderThickness = unlabel18.BorderThickness,
                                HorizontalContentAlignment = unlabel18.HorizontalContentAlignment,
                                Background = Brushes.Transparent,
                                Height = unEnt2L.Height,
                                TextWrapping = unEnt2L.TextWrapping,
                                VerticalContentAlignment = unEnt2L.VerticalContentAlignment
                            };
                            p10.Inlines.Add(unEnt5L);

                            // The entry quantity is added to the running total shown in the
                            // QUANTITE column under ENTREE.
                            tot += prix1;

                            val = dr["Valeur Entrée"].ToString();
                            // prix is reused here for the entry value after holding the unit
                            // price; the unit price is not totalled.
                            prix = Convert.ToDouble(val);
                            TextBox unEnt6 = new TextBox()
                            {
                                Name = "_entete6" + j,
                                Text = prix.ToString(_getFonct.format(prix.ToString(), _decimal)),
                                Width = unlabel19.Width,
                                BorderBrush = entBleu.Background,
                                BorderThickness = unlabel19.BorderThickness,
                                HorizontalContentAlignment = unlabel19.HorizontalContentAlignment,
                                Background = Brushes.Transparent,
                                Height = unEnt2L.Height,
                                TextWrapping = unEnt2L.TextWrapping,
                                VerticalContentAlignment = unEnt2L.VerticalContentAlignment
                            };
                            p10.Inlines.Add(unEnt6);

                            // The entry value is added to the running total.
                            tot1 += prix;

                            val = dr["QT Sortie"].ToString();
                            prix2 = Convert.ToDouble(val);
                            TextBox unEnt61 = new TextBox()
                            {
                                Name = "_entete61" + j,
                                Text = prix2.ToString(_getFonct.format(prix2.ToString(), _decimal)),
                                Width = unlabel20.Width,
                                BorderBrush = entBleu.Background,
                                BorderThickness = unlabel20.BorderThickness,
                                HorizontalContentAlignment = unlabel20.HorizontalContentAlignment,
                                Background = Brushes.Transparent,
                                Height = unEnt2L.Height,
                                TextWrapping = unEnt2L.TextWrapping,
                                VerticalContentAlignment = unEnt2L.VerticalContentAlignment
                            };
                            p10.Inlines.Add(unEnt61);

                            // The exit quantity is added to the running total.
                            tot2 += prix2;

                            // The exit value is parsed directly from the cell text, with the same
                            // culture rules as above.
                            prix3 = Convert.ToDouble(dr["Valeur Sortie"].ToString());
                            TextBox unEnt62 = new TextBox()
                            {
                                Name = "_entete62" + j,
                                Text = prix3.ToString(_getFonct.format(prix3.ToString(), _decimal)),
                                Width = unlabel21.Width,
                                BorderBrush = entBleu.Background,
                                BorderThickness = unlabel21.BorderThickness,
                                HorizontalContentAlignment = unlabel21.HorizontalContentAlignment,
                                Background = Brushes.Transparent,
                                Height = unEnt2L.Height,
                                TextWrapping = unEnt2L.TextWrapping,
                                VerticalContentAlignment = unEnt2L.VerticalContentAlignment
                            };
                            p10.Inlines.Add(unEnt62);

                            // The exit value is added to the running total.
                            tot3 += prix3;

                            val = dr["Type mouvement"].ToString();
                            // A movement type whose lower-cased text contains "entre" shows the
                            // Fournisseur column; any other type shows Bénéficiaire.
                            val = val.ToLower().Contains("entre") ? dr["Fournisseur"].ToString() : dr["Bénéficiaire"].ToString();
                            TextBox unEnt63 = new TextBox()
                            {
                                Name = "_entete63" + j,
                                Text = val,
                                Width = unlabel22.Width,
                                BorderBrush = entBleu.Background,
                                BorderThickness = unlabel22.BorderThickness,
                                HorizontalContentAlignment = unlabel22.HorizontalContentAlignment,
                                Background = Brushes.Transparent,
                                Height = unEnt2L.Height,
                                TextWrapping = unEnt2L.TextWrapping,
                                VerticalContentAlignment = unEnt2L.VerticalContentAlignment
                            };
                            p10.Inlines.Add(unEnt63);

                            val = dr["Observations"].ToString();
                            // The justification column shows Justificatif alone when Observations
                            // is empty, and otherwise "Justificatif / Observations".
                            val = string.IsNullOrEmpty(val) ? dr["Justificatif"].ToString() : dr["Justificatif"].ToString() + " / " + val;
                            TextBox unEnt7 = new TextBox()
                            {
                                Name = "_entete7" + j,
                                Text = val,
                                Width = unlabel23.Width,
                                BorderBrush = entBleu.Background,
                                BorderThickness = unlabel23.BorderThickness,
                                HorizontalContentAlignment = unlabel23.HorizontalContentAlignment,
                                Background = Brushes.Transparent,
                                Height = unEnt2L.Height,
                                TextWrapping = unEnt2L.TextWrapping,
                                VerticalContentAlignment = unEnt2L.VerticalContentAlignment
                            };
                            p10.Inlines.Add(unEnt7);

                            c10.Blocks.Add(p10);
                            j += 1;
                            // Only a printed line advances j; both branches count a row off
                            // nbrLigne.
                            nbrLigne--;
                        }
                        else nbrLigne--;
                        // Moves to the next table row on every turn, printed or skipped.
                        i++;
                    } // i2

                    // Closing block of the page: a 1-high, 1035-wide rule, the totals line, then a
                    // second rule.
                    p10 = new Paragraph();
                    p10.Name = "_ligneOp" + j;
                    Label l24 = new Label()
                    {
                        Width = 1035,
                        Height = 1,
                        BorderBrush = entBleu.Background,
                        BorderThickness = new Thickness(1)
                    };
                    p10.Inlines.Add(l24);
                    c10.Blocks.Add(p10);
                    j += 1;
                    p10 = new Paragraph();
                    p10.Name = "_ligneOp" + j;
                    Label lab1 = new Label();
                    lab1.BorderBrush = entBleu.Background;
                    lab1.Background = entBleu.Background;
                    lab1.BorderThickness = new Thickness(1, 0, 0, 0);
                    lab1.Width = unlabel11.Width;
                    p10.Inlines.Add(lab1);
                    lab1 = new Label();
                    lab1.Content = "TOTAUX : ";
                    lab1.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                    lab1.BorderBrush = entBleu.Background;
                    lab1.BorderThickness = new Thickness(0, 0, 1, 0);
                    // TOTAUX spans the N° to PRIX UNIT. columns minus the blank 25-wide first
                    // cell: 147 + 450 - 25 = 572. With that first cell, 25 + 572 = 597 lines the
                    // totals up with the entry QUANTITE column.
                    lab1.Width = unLabel.Width + unLabel1.Width - unlabel11.Width;
                    p10.Inlines.Add(lab1);

                    lab1 = new Label();
                    // These are the cumulative totals since the first page, formatted like the
                    // data cells.
                    lab1.Content = tot.ToString(_getFonct.format(tot.ToString(), _decimal));
                    lab1.HorizontalContentAlignment = unlabel18.HorizontalContentAlignment;
                    lab1.BorderBrush = entBleu.Background;
                    lab1.BorderThickness = new Thickness(0, 0, 1, 0);
                    lab1.Width = unlabel18.Width;
                    p10.Inlines.Add(lab1);

                    lab1 = new Label();
                    lab1.Content = tot1.ToString(_getFonct.format(tot1.ToString(), _decimal));
                    lab1.HorizontalContentAlignment = unlabel19.HorizontalContentAlignment;
                    lab1.BorderBrush = entBleu.Background;
                    lab1.BorderThickness = new Thickness(0, 0, 1, 0);
                    lab1.Width = unlabel19.Width;
                    p10.Inlines.Add(lab1);

                    lab1 = new Label();
                    lab1.Content = tot2.ToString(_getFonct.format(tot2.ToString(), _decimal));
                    lab1.HorizontalContentAlignment = unlabel20.HorizontalContentAlignment;
                    lab1.BorderBrush = entBleu.Background;
                    lab1.BorderThickness = new Thickness(0, 0, 1, 0);
                    lab1.Width = unlabel20.Width;
                    p10.Inlines.Add(lab1);

                    lab1 = new Label();
                    lab1.Content = tot3.ToString(_getFonct.format(tot3.ToString(), _decimal));
                    lab1.HorizontalContentAlignment = unlabel21.HorizontalContentAlignment;
                    lab1.BorderBrush = entBleu.Background;
                    lab1.BorderThickness = new Thickness(0, 0, 1, 0);
                    lab1.Width = unlabel21.Width;
                    p10.Inlines.Add(lab1);

                    lab1 = new Label();
                    // The origin and justification columns have no total and show a placeholder.
                    lab1.Content = "--";
                    lab1.HorizontalContentAlignment = unlabel22.HorizontalContentAlignment;
                    lab1.BorderBrush = entBleu.Background;
                    lab1.BorderThickness = new Thickness(0, 0, 1, 0);
                    lab1.Width = unlabel22.Width;
                    p10.Inlines.Add(lab1);

                    lab1 = new Label();
                    lab1.Content = "--";
                    lab1.BorderBrush = entBleu.Background;
                    lab1.BorderThickness = new Thickness(0, 0, 1, 0);
                    lab1.Width = unlabel23.Width;
                    p10.Inlines.Add(lab1);

                    c10.Blocks.Add(p10);
                    j += 1;
                    p10 = new Paragraph();
                    p10.Name = "_ligneOp" + j;
                    Label ll24 = new Label()
                    {
                        Width = 1035,
                        Height = 1,
                        BorderBrush = entBleu.Background,
                        BorderThickness = new Thickness(1)
                    };
                    p10.Inlines.Add(ll24);
                    // After the last row, the rule closes the data cell, and row 2 gets a cell
                    // holding an empty wrap panel. That cell is added only on this final page.
                    if (nbrLigne <= 0)
                    {
                        c10.Blocks.Add(p10);
                        rowGroup.Rows[1].Cells.Add(c10);
                        j++;
                        TableCell c20 = new TableCell();
                        c20.ColumnSpan = nbrCol;
                        c20.Padding = new Thickness(0);
                        c20.BorderBrush = entBleu.Background;
                        c20.BorderThickness = new Thickness(0);
                        p10 = new Paragraph();
                        p10.Name = "_ligneOp" + j;
                        WrapPanel unWrap5 = new WrapPanel();
                        p10.Inlines.Add(unWrap5);
                        c20.Blocks.Add(p10);
                        rowGroup.Rows[2].Cells.Add(c20);
                    }
                    else
                    {
                        // More rows remain, so a note in the same paragraph as the rule points to
                        // the next page. nbPage is still 0-based here, so the first page (nbPage
                        // 0) reads "Suite à la page : 2".
                        l24 = new Label()
                        {
                            Width = 1035,
                            FontSize = 15,
                            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                            Foreground = entVert.Background,
                            Content = "Suite à la page : " + (nbPage + 2),
                            BorderBrush = entBleu.Background,
                            BorderThickness = new Thickness(1, 0, 1, 1)
                        };
                        p10.Inlines.Add(l24);
                        c10.BorderBrush = entBleu.Background;
                        c10.Blocks.Add(p10);
                        rowGroup.Rows[1].Cells.Add(c10);
                        j += 1;
                    }

                    TableCell c30 = new TableCell();
                    c30.ColumnSpan = nbrCol;
                    c30.Padding = new Thickness(0, 3, 0, 0);
                    c30.BorderBrush = entVert.Background;
                    c30.BorderThickness = new Thickness(0, 0, 0, 1);
                    Paragraph p11 = new Paragraph();

                    Label unlab33 = new Label();
                    // Incremented before use, so the footer shows 1-based numbers. The next pass
                    // then reads the next page's budget from nbLigne[nbPage].
                    nbPage += 1;
                    unlab33.Content = "PAGE " + nbPage;
                    unlab33.Padding = new Thickness(2);
                    unlab33.Foreground = Brushes.White;
                    unlab33.Background = entVert.Background;
                    unlab33.Width = 45;
                    unlab33.FontSize = 10;
                    p11.Inlines.Add(unlab33);
                    Label unlab34 = new Label();
                    // The print timestamp uses DateTime.Now with default formatting, while the
                    // header shows only today's short date.
                    unlab34.Content = "Imprimé le " + DateTime.Now;
                    unlab34.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                    unlab34.Padding = new Thickness(0);
                    unlab34.Foreground = Brushes.LightBlue;
                    unlab34.FontSize = 10;
                    unlab34.Width = 195;
                    p11.Inlines.Add(unlab34);
                    string titre1 = "";
                    // When the licence text starts with "Licence", only what follows its first '|'
                    // is kept and appended directly to the phrase. With no '|', IndexOf returns -1
                    // and Substring(0) keeps the whole text. Any other licence text is shown as it
                    // is.
                    if (varsGlobe._Licence.StartsWith("Licence"))
                    {
                        string signVenteC = varsGlobe._Licence.Substring(varsGlobe._Licence.IndexOf('|') + 1);
                        titre1 = "utilisation strictement réservée à" + signVenteC;
                    }
                    else titre1 = varsGlobe._Licence;

                    Label unlabCeder = new Label();
                    unlabCeder.Content = "Par le logiciel skyCompta matière 1.2 >>> " + titre1;
                    unlabCeder.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                    unlabCeder.Padding = new Thickness(25, 0, 0, 0);
                    unlabCeder.Foreground = Brushes.LightGray;
                    unlabCeder.FontSize = 10;
                    // 45 + 195 + 790 = 1030 keeps the footer line within the 1035 content width.
                    unlabCeder.Width = 790;
                    p11.Inlines.Add(unlabCeder);

                    c30.Blocks.Add(p11);
                    // The footer goes in row 3 on every page, after the optional closing cell of
                    // row 2.
                    rowGroup.Rows[3].Cells.Add(c30);
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a cell that does not parse or a missing column, is shown in
                // an error message box. The page loop is abandoned, and the partly built document
                // is still returned below.
                MessageBox.Show("Erreur : " + e.Message, "Compta Mat : Impression", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return doc;
        }
    }
}
