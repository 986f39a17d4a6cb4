/*
 * Builds a printable WPF FlowDocument that lays out chosen columns of a DataTable as a report
 * split into pages, in portrait or landscape. A first pass over the rows works out how many rows
 * each page may hold, and lowers that count when designation texts are long. The main loop then
 * emits one 40-column Table per page with four rows: a letterhead with a logo or company name, the
 * date, address lines and the title; the column headers and data rows; an end or continuation
 * marker; and a footer with page number, print time and licence text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Media;

namespace ComptaMat
{
    public partial class Import_Export
    {
        /// <summary>
        /// imgLogoS's Source decides between a logo and a text heading. _codeDesi is the
        /// designation column index, used both to skip empty rows and to size that column.
        /// lesChoixCol lists the printed column indexes in order. lbBack supplies the background of
        /// alternate rows.
        /// </summary>
        public System.Windows.Documents.FlowDocument documentImpressionDataGrid(Image imgLogoS, string _titre, System.Data.DataTable mesData, List<int> lesChoixCol, int _codeDesi, bool isPaysage, Label lbBack)
        {
            // Declared outside the try so that the catch path can still return it.
            FlowDocument doc1 = new FlowDocument();
            try
            {
                doc1.Name = "flowDoc";
                doc1.FontFamily = new FontFamily("Arial");
                doc1.FontSize = 11;
                doc1.ColumnWidth = 850;
                // Portrait defaults: largeur is the width of full-width labels (title, closing
                // line, continuation), dbBorderL is the width shared among data columns, largLogo
                // is the logo or company-name area, hautBlock1Titre is the width of the address
                // block, and LimiteSaut is the base number of rows per page.
                double largeur = 745;
                double dbBorderL = largeur - 5;
                double largLogo = 500;
                double hautBlock1Titre = 469; int LimiteSaut = 34;
                // Landscape widens the page and every width and lowers the base rows per page from
                // 34 to 20; portrait only fixes a minimum page height.
                if (isPaysage)
                {
                    doc1.ColumnWidth = 1425;
                    doc1.PageWidth = 1130;
                    largeur = 1045; dbBorderL = largeur-11;
                    largLogo = 890;
                    hautBlock1Titre = 760; LimiteSaut = 20;
                }
                else { doc1.MinPageHeight = 1120; }
                doc1.Foreground = System.Windows.Media.Brushes.Black;
                doc1.FontWeight = System.Windows.FontWeights.ExtraLight;
                // These two labels are never added to the document; their gray and cadet blue
                // backgrounds are read throughout as the shared colours for borders, the header
                // band, the title box and the footer.
                System.Windows.Controls.Label lblEntet = new System.Windows.Controls.Label();
                lblEntet.Background = System.Windows.Media.Brushes.Gray;
                System.Windows.Controls.Label lblTitre = new System.Windows.Controls.Label();
                lblTitre.Background = System.Windows.Media.Brushes.CadetBlue;
                // Int32.Parse throws on a non-numeric setting, which lands in the catch and
                // returns an empty document.
                int _precDecim = Int32.Parse(varsGlobe._PrecisionDeci);
                // _ctlogn counts source rows still to consume; the page loop runs until it reaches
                // zero, so an empty table gives a document with no pages.
                int _ctlogn = mesData.Rows.Count;
                int _i = 0;
                int _j = 0;
                // limiteSaut[p] is the row count allowed on page p. It has at least 100 entries
                // and one more than the row count; each page consumes at least one row, so page
                // index _j stays in range.
                int[] limiteSaut = new int[Math.Max(100, _ctlogn + 1)];
                int NbreDesig = 0;
                // Designations longer than this many characters print on two lines (height 42
                // instead of 21), which is why they lower a page's row count.
                int _limite = 50;  //en fonction de la taille des caractere
                int ctrAdapte = LimiteSaut;
                // Every page starts with the base count; the pass below only lowers entries.
                for (int ctrI = 0; ctrI < limiteSaut.Length; ctrI++) { limiteSaut[ctrI] = ctrAdapte; }
                // Pre-pass: _i counts non-empty designations, ctrAdapte is the running count of
                // the page being filled, and NbreDesig is that page's index.
                foreach (System.Data.DataRow ligne1 in mesData.AsEnumerable())
                {
                    String ctrDesi = ligne1[_codeDesi].ToString();
                    if (!String.IsNullOrEmpty(ctrDesi))
                    {
                        _i++;
                        // Each long designation lowers the current page's count by one. The page
                        // index moves on when the count falls to half the base or when the
                        // non-empty row count reaches a multiple of the base; that second test is
                        // only made on long rows. Example, portrait: three long designations among
                        // the first 33 non-empty rows give limiteSaut[0] = 34 - 3 = 31, and the
                        // count never drops below 17.
                        if (ctrDesi.Length > _limite) { ctrAdapte--; limiteSaut[NbreDesig] = ctrAdapte; if (ctrAdapte == LimiteSaut / 2 | _i % LimiteSaut == 0) { ctrAdapte = LimiteSaut; NbreDesig++; } }
                    }
                }

                // The counters are reused for the output pass: _i becomes the DataTable row cursor
                // and _j the zero-based page index.
                _i = 0; _j = 0;
                while (_ctlogn > 0)
                {
                    Table myTable = new Table();
                    // Landscape tables get 300-unit top and bottom margins; portrait ones only
                    // side margins.
                    myTable.Margin = isPaysage ? new Thickness(35, 300, 35, 300) : new Thickness(15, 0, 35, 0);
                    myTable.CellSpacing = 0;
                    doc1.Blocks.Add(myTable);
                    // The 40 equal columns exist so that each cell can span all of them with
                    // ColumnSpan = 40; the real column layout is done with fixed-width controls
                    // inside paragraphs.
                    for (int x = 40; x > 0; x--)
                    { myTable.Columns.Add(new TableColumn()); }
                    TableRowGroup grpTeteP = new TableRowGroup();
                    myTable.RowGroups.Add(grpTeteP);  //entetes
                    // Row 0 is the letterhead, row 1 the headers and data, row 2 the end marker on
                    // the last page, and row 3 the footer.
                    for (int i = 4; i > 0; i--)
                    { grpTeteP.Rows.Add(new TableRow()); }
                    TableCell cell4 = new TableCell();     //1ere ligne
                    cell4.ColumnSpan = 40;
                    Paragraph para1 = new Paragraph();
                    // affiche logo
                    StackPanel stkPanEntet = new StackPanel();
                    para1.Inlines.Add(stkPanEntet);
                    WrapPanel stkPanEnt = new WrapPanel();
                    stkPanEnt.Margin = new Thickness(0, 10, 0, 0);
                    stkPanEntet.Children.Add(stkPanEnt);
                    System.Windows.Controls.Label lbEntet = new System.Windows.Controls.Label();
                    bool logoEstEntet = false;
                    // A Source whose text starts with "pack" counts as no logo, and the
                    // upper-cased _impEntet1 takes the logo's place; otherwise the image is shown
                    // at height 90. A null Source, or a text shorter than four characters, throws
                    // and ends in the catch.
                    if (imgLogoS.Source.ToString().Substring(0, 4) != "pack")
                    {  //si il y a un logo
                        System.Windows.Controls.Image imgLogo = new Image();
                        imgLogo.Height = 90;
                        imgLogo.Source = imgLogoS.Source;
                        WrapPanel stkPanLogo = new WrapPanel();
                        stkPanLogo.Width = largLogo;
                        stkPanLogo.Children.Add(imgLogo);
                        stkPanEnt.Children.Add(stkPanLogo);
                        logoEstEntet = true;
                    }
                    else
                    {
                        //pas de imagelogo
                        lbEntet.FontSize = 18;
                        lbEntet.Width = largLogo;
                        lbEntet.Content = varsGlobe._impEntet1.ToUpper();
                        stkPanEnt.Children.Add(lbEntet);
                        logoEstEntet = false;
                    }
                    //fi logo

                    StackPanel stkPanEntDat = new StackPanel();
                    // Right column of the letterhead: today's date above a grey "--" text block of
                    // the same width.
                    lbEntet = new System.Windows.Controls.Label();
                    lbEntet.Content = "Date : " + DateTime.Today.ToShortDateString();
                    lbEntet.Width = isPaysage ? 140 : 239 ;
                    lbEntet.HorizontalContentAlignment = HorizontalAlignment.Right;
                    stkPanEntDat.Children.Add(lbEntet);
                    TextBlock tbEntet = new TextBlock();
                    tbEntet.Text = "--";
                    tbEntet.Foreground = Brushes.Gray;
                    tbEntet.TextWrapping = TextWrapping.Wrap;
                    tbEntet.Width = lbEntet.Width;
                    tbEntet.Padding = new Thickness(5, 25, 5, 1);
                    tbEntet.TextAlignment = TextAlignment.Right;
                    stkPanEntDat.Children.Add(tbEntet);
                    stkPanEnt.Children.Add(stkPanEntDat);
    // fi logo et eatel
                    WrapPanel wrpEntet = new WrapPanel();      //il contient les label de l entet
                    stkPanEntet.Children.Add(wrpEntet);
                    StackPanel stkPanEntAdr = new StackPanel();
                    stkPanEntAdr.Width = hautBlock1Titre;
                    // When the logo holds the top-left corner, the company name moves here as the
                    // first address line, so it appears exactly once either way.
                    if (logoEstEntet)
                    {
                        lbEntet = new System.Windows.Controls.Label();
                        lbEntet.Content = varsGlobe._impEntet1.ToUpper();
                        lbEntet.Width = stkPanEntAdr.Width;
                        lbEntet.Padding = new Thickness(1, 2, 1, 2);
                        stkPanEntAdr.Children.Add(lbEntet);
                    }
                    
                    // _impEntet2 to _impEntet5 follow as further address lines, each as wide as
                    // the block.
                    lbEntet = new System.Windows.Controls.Label();
                    lbEntet.Content = varsGlobe._impEntet2;
                    lbEntet.Width = stkPanEntAdr.Width;
                    lbEntet.Padding = new Thickness(1, 2, 1, 2);
                    stkPanEntAdr.Children.Add(lbEntet);
                    lbEntet = new System.Windows.Controls.Label();
                    lbEntet.Content = varsGlobe._impEntet3;
                    lbEntet.Width = stkPanEntAdr.Width;
                    lbEntet.Padding = new Thickness(1, 2, 1, 2);
                    lbEntet.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                    stkPanEntAdr.Children.Add(lbEntet);
                    lbEntet = new System.Windows.Controls.Label();
                    lbEntet.Content = varsGlobe._impEntet4;
                    lbEntet.Width = stkPanEntAdr.Width;
                    lbEntet.Padding = new Thickness(1, 2, 1, 2);
                    lbEntet.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                    stkPanEntAdr.Children.Add(lbEntet);
                    lbEntet = new System.Windows.Controls.Label();
                    lbEntet.Content = varsGlobe._impEntet5;
                    lbEntet.Width = stkPanEntAdr.Width;
                    lbEntet.Padding = new Thickness(1, 2, 1, 2);
                    lbEntet.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                    stkPanEntAdr.Children.Add(lbEntet);
                    wrpEntet.Children.Add(stkPanEntAdr);


                    //boite titre
                    WrapPanel wrpBTitre = new WrapPanel();
                    wrpBTitre.Background = lblTitre.Background;
                    wrpBTitre.Margin = new Thickness(0, 5, 0, 0);
                    lbEntet = new System.Windows.Controls.Label();
                    lbEntet.Width = largeur;
                    lbEntet.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                    lbEntet.FontSize = 20;
                    lbEntet.Content = _titre.ToUpper();
                    lbEntet.Padding = new Thickness(2);
                    lbEntet.Foreground = Brushes.White;
                    wrpBTitre.Children.Add(lbEntet);
                    lbEntet = new System.Windows.Controls.Label();
                    lbEntet.Width = largeur;
                    lbEntet.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                    lbEntet.Content = "";
                    lbEntet.Foreground = Brushes.White;
                    lbEntet.Padding = new Thickness(0);
                    wrpBTitre.Children.Add(lbEntet);
                    stkPanEntet.Children.Add(wrpBTitre);
                    cell4.Blocks.Add(para1);
                    // The whole letterhead goes into row 0 as one cell spanning all 40 columns.
                    grpTeteP.Rows[0].Cells.Add(cell4);

                    // ajoute le tableau

                    TableCell cell5 = new TableCell();     //2eme ligne
                    cell5.ColumnSpan = 40;
                    cell5.Padding = new Thickness(0, 5, 0, 0);
                    cell5.BorderBrush = lblEntet.Background;
                    cell5.BorderThickness = new Thickness(0);
                    Paragraph para2 = new Paragraph();
                    para2.Background = lblEntet.Background;
                    // Fixed 25-wide "N°" column; the row-number boxes copy its width, border and
                    // alignment.
                    Label lblTitCol = new System.Windows.Controls.Label();
                    lblTitCol.Content = "N°";
                    lblTitCol.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                    lblTitCol.BorderBrush = lblEntet.Background;
                    lblTitCol.Foreground = Brushes.White;
                    lblTitCol.BorderThickness = new Thickness(1, 0, 1, 0);
                    lblTitCol.Width = 25;
                    para2.Inlines.Add(lblTitCol);
                    // chLargColM and chColAliM store the width and alignment of each lesChoixCol
                    // entry by position, so the data cell at index s lines up with its header.
                    List<double> chLargColM = new List<double>();
                    List<HorizontalAlignment> chColAliM = new List<HorizontalAlignment>();
                    double _Lcol = 70;
                    // Width to share: 740 - 25 = 715 in portrait, 1034 - 25 = 1009 in landscape.
                    double _Largr = dbBorderL;
                    _Largr -= lblTitCol.Width;
                    foreach (int ctrColAffi in lesChoixCol)
                    {
                        Label lblColM = new System.Windows.Controls.Label();
                        if (_Largr > 0)
                        {
                            String chCol1 = mesData.Columns[ctrColAffi].ToString();
                            lblColM.Content = chCol1.ToUpper();
                            // Headers containing any of these upper-case fragments are right
                            // aligned, and so are their data cells; all others are left aligned.
                            lblColM.HorizontalContentAlignment = (chCol1.ToUpper().Contains("QT") | chCol1.ToUpper().Contains("PRIX") | chCol1.ToUpper().Contains("VALEUR") | chCol1.ToUpper().Contains("DISPO") | chCol1.ToUpper().Contains("VENTE") | chCol1.ToUpper().Contains("ACHAT") | chCol1.ToUpper().Contains("QUANTIT") | chCol1.ToUpper().Contains("REMISE") | chCol1.ToUpper().Contains("STOCK ")) ? System.Windows.HorizontalAlignment.Right : System.Windows.HorizontalAlignment.Left;
                            lblColM.BorderBrush = Brushes.LightGray;
                            lblColM.Foreground = lblTitCol.Foreground;
                            lblColM.BorderThickness = new Thickness(0, 0, 1, 0);
                            // The width rules apply in order and the last match wins: 70 by
                            // default, 280 for the designation column when _codeDesi is not 0, 175
                            // if the name contains "RENCE", and 120 for the four fragments on the
                            // next line.
                            _Lcol = 70;
                            _Lcol = ctrColAffi==_codeDesi && _codeDesi != 0 ? 280 : _Lcol;   //colone designation
                            _Lcol = chCol1.ToUpper().Contains("RENCE") ? 175 : _Lcol;           //colone reference
                            _Lcol = (chCol1.ToUpper().Contains("FICIARE") | chCol1.ToUpper().Contains("NISSEUR") | chCol1.ToUpper().Contains("INTERMED") | chCol1.ToUpper().Contains("DELEGUE")) ? 120 : _Lcol;                     //colone benef contir interm deleg
                            // A column takes its rule width or whatever width remains. Portrait
                            // example: designation 280 leaves 435, a reference 175 leaves 260,
                            // three default columns leave 50, the next column gets 50, and any
                            // later ones fall into the else branch.
                            lblColM.Width = _Largr > _Lcol ? _Lcol : _Largr;
                            _Largr -= lblColM.Width;
                            para2.Inlines.Add(lblColM);
                        }
                        else
                        {
                            // Columns past the limit get width 0 and no header, but still get a
                            // list entry and a zero-width cell in every row, which keeps index s
                            // aligned.
                            lblColM.Width = 0;
                        }
                        chLargColM.Add(lblColM.Width);
                        chColAliM.Add(lblColM.HorizontalContentAlignment);
                    }
                    cell5.Blocks.Add(para2);
                    int cptLigne = 1;
                    // Fills up to limiteSaut[_j] slots. Each slot consumes one source row whether
                    // it is printed or not, and the loop stops early when rows run out.
                    for (int i = 0; i < limiteSaut[_j]; i++)
                    {
                        if (_ctlogn <= 0) { break; };
                        //colone1           
                        String chCol1 = mesData.Rows[_i][_codeDesi].ToString();
                        // Rows with an empty designation are not printed but still use a slot and
                        // decrement _ctlogn.
                        if (!String.IsNullOrEmpty(chCol1))
                        {        //affiche cellule if il y en a/else pas de cellule

                            para2 = new Paragraph();
                            para2.Name = "_ligneOp" + cptLigne;
                            // cptLigne starts at 1, so the first printed row is transparent and
                            // every second row takes lbBack's background.
                            para2.Background = cptLigne % 2 == 0 ? lbBack.Background : Brushes.Transparent;
                            para2.Margin = new Thickness(0, 0, 0.5, 0);
                            TextBox txtNoligne = new System.Windows.Controls.TextBox();
                            TextBox txtAffich;
                            txtAffich = new System.Windows.Controls.TextBox();
                            txtAffich.Text = chCol1;
                            txtAffich.BorderBrush = lblEntet.Background;
                            txtAffich.BorderThickness = new Thickness(0, 0, 1, 0);
                            txtAffich.Background = Brushes.Transparent;
                            // txtAffich is not added to the paragraph. Its designation-driven
                            // wrap, height and borders serve as a template that every cell of the
                            // row copies, so all cells in a row share one height.
                            txtAffich.TextWrapping = txtAffich.Text.Length > _limite ? System.Windows.TextWrapping.Wrap : System.Windows.TextWrapping.NoWrap;
                            txtAffich.Height = txtAffich.Text.Length > _limite ? 42 : 21;
                            txtAffich.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                            // The number shown is the 1-based DataTable position, so skipped empty
                            // rows leave gaps in the numbering.
                            txtNoligne.Text = (_i + 1).ToString();
                            txtNoligne.Width = lblTitCol.Width;
                            txtNoligne.BorderBrush = lblTitCol.BorderBrush;
                            txtNoligne.BorderThickness = lblTitCol.BorderThickness;
                            txtNoligne.HorizontalContentAlignment = lblTitCol.HorizontalContentAlignment;
                            txtNoligne.Background = Brushes.Transparent;
                            txtNoligne.Height = txtAffich.Height;
                            txtNoligne.TextWrapping = txtAffich.TextWrapping;
                            txtNoligne.VerticalContentAlignment = txtAffich.VerticalContentAlignment;
                            para2.Inlines.Add(txtNoligne);
                            int s = 0;
                            foreach (int ctrColAffi in lesChoixCol)
                            {
                                // Reads each chosen column of the current row as text; width and
                                // alignment come from the header lists by position.
                                chCol1 = mesData.Rows[_i][ctrColAffi].ToString();
                                TextBox txtColAffi = new System.Windows.Controls.TextBox();
                                txtColAffi.Text = chCol1;
                                txtColAffi.Width = chLargColM[s];
                                txtColAffi.BorderBrush = lblEntet.Background;
                                txtColAffi.BorderThickness = txtAffich.BorderThickness;
                                txtColAffi.HorizontalContentAlignment = chColAliM[s];
                                txtColAffi.Background = txtAffich.Background;
                                txtColAffi.Height = txtAffich.Height;
                                txtColAffi.TextWrapping = txtAffich.TextWrapping;
                                txtColAffi.VerticalContentAlignment = txtAffich.VerticalContentAlignment;
                                para2.Inlines.Add(txtColAffi);
                                s++;
                            }
                            cell5.Blocks.Add(para2);
                            cptLigne++;
                            _ctlogn--;
                        }
                        else { _ctlogn--; }
                        _i++;
                    }
                    
                    ////cadre final
                    para2 = new Paragraph();
                    para2.Name = "_ligneOp" + cptLigne;
                    Label lblfin = new System.Windows.Controls.Label();
                    lblfin.Width = largeur;
                    lblfin.Height = 1;

                    lblfin.BorderBrush = lblEntet.Background;
                    lblfin.BorderThickness = new Thickness(1);
                    para2.Inlines.Add(lblfin);
                    // Last page: the closing line ends row 1, and row 2 gets a cell holding an
                    // empty WrapPanel.
                    if (_ctlogn <= 0)
                    {
                        cell5.Blocks.Add(para2);
                        grpTeteP.Rows[1].Cells.Add(cell5);
                        cptLigne++;
                        TableCell cell7 = new TableCell();
                        cell7.ColumnSpan = 40;
                        cell7.Padding = new Thickness(0);
                        cell7.BorderBrush = lblEntet.Background;
                        cell7.BorderThickness = new Thickness(0);
                        para2 = new Paragraph();
                        para2.Name = "_ligneOp" + cptLigne;
                        //affiche suite ou pas
                        WrapPanel wrpSuite = new WrapPanel();
                        para2.Inlines.Add(wrpSuite);
                        cell7.Blocks.Add(para2);
                        grpTeteP.Rows[2].Cells.Add(cell7);
                    }
                    else
                    {
                        //affiche suite ou pas
                        Label lblSuite = new System.Windows.Controls.Label();
                        lblSuite.Width = largeur;
                        lblSuite.FontSize = 15;
                        lblSuite.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                        lblSuite.Foreground = lblTitre.Background;
                        lblSuite.Content = "Suite à la page : " + (_j + 2);
                        lblSuite.BorderBrush = lblEntet.Background;
                        lblSuite.BorderThickness = new Thickness(0);
                        lblSuite.Padding = new Thickness(5, 5, 15, 5);
                        para2.Inlines.Add(lblSuite);
                        cell5.BorderBrush = lblEntet.Background;
                        cell5.Blocks.Add(para2);
                        grpTeteP.Rows[1].Cells.Add(cell5);
                        cptLigne++;
                    }
                    // pied de page
                    TableCell cell8 = new TableCell();     //3eme ligne pied de page
                    cell8.ColumnSpan = 40;
                    cell8.Padding = new Thickness(0,3,0,0);
                    cell8.BorderBrush = lblTitre.Background;
                    cell8.BorderThickness = new Thickness(0,0,0,1);
                    Paragraph para3 = new Paragraph();
                    Label lbPiedPage = new System.Windows.Controls.Label();
                    // The pre-increment makes page numbers 1-based and moves _j to the next page's
                    // entry in limiteSaut.
                    lbPiedPage.Content = "PAGE " + ++_j;
                    lbPiedPage.Padding = new Thickness(2);
                    lbPiedPage.Foreground = Brushes.White;
                    lbPiedPage.Background = lblTitre.Background;
                    lbPiedPage.Width = 45;
                    lbPiedPage.FontSize = 10;
                    para3.Inlines.Add(lbPiedPage);
                    lbPiedPage = new System.Windows.Controls.Label();
                    // DateTime.Now is turned to text with the current culture's format.
                    lbPiedPage.Content = "Imprimé le " + DateTime.Now;
                    lbPiedPage.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lbPiedPage.Padding = new Thickness(0);
                    lbPiedPage.Foreground = Brushes.LightBlue;
                    lbPiedPage.FontSize = 10;
                    lbPiedPage.Width = 194;
                    para3.Inlines.Add(lbPiedPage);
                    String lienLicence = "";
                    // For a value starting with "Licence", the text after the first '|' follows
                    // the fixed phrase. Without a '|', IndexOf returns -1 and the whole value is
                    // appended. Any other value is shown as it is.
                    if (varsGlobe._Licence.StartsWith("Licence"))
                    {
                        String chLi = varsGlobe._Licence.Substring(varsGlobe._Licence.IndexOf('|') + 1);
                        lienLicence = "utilisation strictement réservée à" + chLi;
                    }
                    else
                    {
                        lienLicence = varsGlobe._Licence;
                    }
                    lbPiedPage = new System.Windows.Controls.Label();
                    lbPiedPage.Content = "Par le logiciel skyCompta matière 1.2 >>> " + lienLicence;
                    lbPiedPage.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lbPiedPage.Padding = new Thickness(25, 0, 0, 0);
                    lbPiedPage.Foreground = Brushes.LightGray;
                    lbPiedPage.FontSize = 10;
                    // Footer widths total 45 + 194 + 500 in portrait and 45 + 194 + 790 in
                    // landscape.
                    lbPiedPage.Width = isPaysage ? 790 : 500;
                    para3.Inlines.Add(lbPiedPage);
                    cell8.Blocks.Add(para3);
                    // The footer fills row 3 on every page, including the last.
                    grpTeteP.Rows[3].Cells.Add(cell8);
                }
            }
            catch (Exception exp)
            {
                // Any failure stops the build and shows the message; the pages finished so far are
                // still returned.
                MessageBox.Show("Erreur : " + exp.Message, "Compta Mat : Impression", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Never null: on both the normal and the error path the caller gets the document,
            // possibly with fewer pages than the data needs.
            return doc1;
        }
    }
}
