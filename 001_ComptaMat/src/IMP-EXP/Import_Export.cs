/*
 * Builds a WPF FlowDocument for a voucher from form controls. Item rows are read by child position
 * from the WrapPanels in spCorpsLigneType, header fields from strInfoType, observations from
 * strTotOberv, signature images from wpLesCachet, and headings and signatories from varsGlobe. A
 * first pass plans each page's row capacity, lowering it for designations that wrap to two lines.
 * A second pass appends one four-row Table per page, holding the repeated header, the item body
 * with running totals, and the footer. Only the last page gets the closing block with totals,
 * observations and signatures, while the others end with a continuation label. Any error shows a
 * message box and returns the partial document.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace ComptaMat
{
    public partial class Import_Export
    {
        // impression BON BUDGETAIRE
        public FlowDocument documentImpressionBB(Image imgLogoS, string strType, string[] strInfoType, StackPanel spCorpsLigneType, string[] strTotOberv, WrapPanel wpLesCachet)
        {
            // Created before the try block so that, when building fails, the caller still receives
            // every block appended up to the error.
            FlowDocument flowDoc = new FlowDocument();
            try
            {
                flowDoc.Name = "flowDoc";
                flowDoc.FontFamily = new System.Windows.Media.FontFamily("Arial");
                flowDoc.FontSize = 11.5;
                // The 739-wide full-width lines used below, plus the table margins of 15 and 35,
                // total 789, which fits inside this 850 column width.
                flowDoc.ColumnWidth = 850;
                flowDoc.MinPageHeight = 1120;
                flowDoc.Foreground = System.Windows.Media.Brushes.Black;
                flowDoc.FontWeight = FontWeights.ExtraLight;

                // lblTs, lblCoul and lblAF are never placed in the document. They only hold
                // brushes reused throughout: gray for borders and column titles, CadetBlue for the
                // band and accents, and the shading of alternate item lines copied from a source
                // row.
                Label lblTs = new Label();
                lblTs.Background = System.Windows.Media.Brushes.Gray;

                Label lblCoul = new Label();
                lblCoul.Background = System.Windows.Media.Brushes.CadetBlue;

                Label lblAF = new Label();


                lesFonctions lesFcts = new lesFonctions();
                // Decim is the decimal count passed to lesFcts.format for every quantity, price,
                // discount and total. int.Parse throws if _PrecisionDeci is not an integer, which
                // ends the build in the catch block.
                int Decim = int.Parse(varsGlobe._PrecisionDeci);


                ////// DEBUT calcul des lignes sur plusieurs pages  //////


                int nbLigne = spCorpsLigneType.Children.Count;
                // Row capacity of the page being planned: 20 by default, minus one per long
                // designation. nbLigne starts as the number of all source rows and is decremented
                // exactly once per row across both passes. The print loop runs until it reaches
                // zero.
                int nbLigneFeuPres = 20;
                // In the first pass i counts rows with a non-empty field 11. In the second pass it
                // is reused as the index of the next source row to visit.
                int i = 0;
                int nbPage = 0;
                // One capacity per page, indexed by page number, so up to 100 pages can be
                // planned. Every entry starts at 20, and only pages that receive long designations
                // get a lower value.
                int[] nbLigneFeuPreced = new int[100];
                int nbFeuCourant = 0;
                // Designations longer than 50 characters are printed wrapped at double height (44
                // instead of 22), so each one costs one extra slot of page capacity.
                int nbCarToFirstLine = 50;

                WrapPanel wpLigneT;
                ComboBox cmbT;
                TextBox txtT;

                for (int j = 0; j < 100; j++)
                {
                    nbLigneFeuPreced[j] = nbLigneFeuPres;
                }

                ///}chaque compteur indique le nombre de ligne déjà afféctées sur une page///
                ///minimum n=20 et si nDesig>nbCarToOneLine alors n=n-1///
                ///ainsi:nblignn=0 => nouvelle page +n=20///


                foreach (var obj in spCorpsLigneType.Children)
                {
                    // Each child is cast to a WrapPanel whose children follow a fixed layout read
                    // here and in the print loop: 1 designation combo, 2 reference, 3 unit price,
                    // 4 quantity, 5 discount, 6 amount, 11 the field tested for emptiness.
                    wpLigneT = obj as WrapPanel;
                    txtT = wpLigneT.Children[11] as TextBox; // montant HT


                    // This test runs before i is incremented. While exactly one non-empty row has
                    // been counted, each visited row's background overwrites lblAF, so the last
                    // row visited before the second non-empty one sets the shading. If no row is
                    // visited at that point, lblAF keeps its default background.
                    if (i == 1)
                    {
                        lblAF.Background = wpLigneT.Background;    // lire la couleur de la prochaine
                    }                   

                    // Rows whose field 11 is empty are not counted here. The print loop subtracts
                    // them from nbLigne instead.
                    if (!string.IsNullOrEmpty(txtT.Text))
                    {
                        txtT = wpLigneT.Children[4] as TextBox; // quantite

                        // i is incremented before the quantity test, so zero-quantity rows still
                        // advance i and therefore the i % 20 check below.
                        i += 1;

                        // double.Parse uses the current culture and throws on an empty or
                        // malformed quantity. Rows with zero or negative quantity are never
                        // printed, so the else branch removes them from nbLigne at once.
                        if (double.Parse(txtT.Text) > 0)
                        {
                            cmbT = wpLigneT.Children[1] as ComboBox;//combobox

                            if (cmbT.Text.Length > nbCarToFirstLine)
                            {
                                // A long designation lowers the current page's capacity by one and
                                // records it. Example: three long designations before the page
                                // closes leave nbLigneFeuPreced[0] at 17.
                                nbLigneFeuPres -= 1;
                                nbLigneFeuPreced[nbFeuCourant] = nbLigneFeuPres;

                                // The planned page closes when ten long designations have brought
                                // it to 10, or when i reaches a multiple of 20. This test is only
                                // reached on long-designation rows. The next page index then
                                // starts again from 20.
                                if (nbLigneFeuPres == 10 || i % 20 == 0)
                                {
                                    nbLigneFeuPres = 20;
                                    nbFeuCourant += 1;
                                }
                            }
                        }
                        else
                        {
                            // The zero-quantity row leaves the count here, because the print loop
                            // skips such rows without decrementing. Without this, nbLigne would
                            // never reach zero.
                            nbLigne -= 1;
                        }
                    }
                }

                ////// FIN calcul des lignes sur plusieurs pages //////

                ////// DEBUT impression plusieurs pages //////

                i = 0;
                // nbPage is the zero-based index of the page being printed and selects its
                // capacity in nbLigneFeuPreced. It is incremented only when the footer is built.
                nbPage = 0;

                // qteTot and TOTqteTot are declared outside the page loop, so each page's TOTAUX
                // line is cumulative from the first page and the last page shows the grand totals.
                // qte, pU and remise hold the current row's parsed values.
                double qteTot = 0;
                double TOTqteTot = 0;
                double qte = 0;
                double pU = 0;
                double remise = 0;

                
                // Each pass produces one page table and the loop ends once every source row has
                // been taken out of nbLigne. With no rows, no table is added and an empty document
                // is returned.
                while (nbLigne > 0) // booleen Ouverture page
                {
                    ////// DEBUT création des tables com =des calques d'impression  //////

                    Table tabl = new Table();
                    tabl.Margin = new Thickness(15, 0, 35, 0);
                    tabl.CellSpacing = 0;

                    // The table is attached to the document before it is filled, so a failure
                    // mid-page leaves the partly built table in flowDoc.
                    flowDoc.Blocks.Add(tabl);


                    // 40 columns are created, but every cell below spans all 40, so each row holds
                    // a single full-width cell.
                    for (int c = 0, cellMax = 40; c < cellMax; c++)
                    {
                        tabl.Columns.Add(new TableColumn());
                    }

                    TableRowGroup trg = new TableRowGroup();

                    tabl.RowGroups.Add(trg);


                    // Row 0 holds the header, row 1 the item body, row 2 the closing block (last
                    // page only), and row 3 the footer.
                    for (int r = 0, rowMax = 4; r < rowMax; r++)
                    {
                        trg.Rows.Add(new TableRow());
                    }

                    ////// FIN création des tables//////


                    TableCell tc;
                    Paragraph pg;

                    StackPanel recto, corpsT;
                    WrapPanel wp, wp2;

                    string ch;

                    Paragraph pg2;

                    WrapPanel wDetail;
                    Border bDetail;
                    StackPanel sDetail;
                    Border bDetail2;
                    StackPanel sDetail2;
                    TableCell tc2;
                    Paragraph pg3;

                    Label lbl1, lbl2, lbl3, lbl4, lbl5, lbl6, lbl7, lbl8;
                    Paragraph pg4;

                    TextBox txtb1, txtb2, txtb3, txtb4, txtb5, txtb6, txtb7;
                    // nbLA numbers the paragraphs added to the body cell of the current page (item
                    // lines, rules, totals). It builds their names and decides the alternating
                    // shading.
                    int nbLA;


                    ////// DEBUT ligne en-tete resté constante //////


                    ////// DEBUT partie haute-gauche  //////


                    tc = new TableCell();
                    tc.ColumnSpan = 40;
                    pg = new Paragraph();
                    // recto stacks the logo row, the identity and reference blocks, and the title
                    // band. The whole stack sits inside a single paragraph as an inline UI
                    // element.
                    recto = new StackPanel();
                    pg.Inlines.Add(recto);
                    
                    wp = new WrapPanel();
                    wp.Margin = new Thickness(0, 10, 0, 0);
                    recto.Children.Add(wp);

                    lbl1 = new Label();
                    
                    // A logo whose source is not a pack URI is printed as a 90-high image in a
                    // 500-wide area. Otherwise the first heading text, in capitals at size 18,
                    // takes the same 500-wide place.
                    if (imgLogoS.Source.ToString().Substring(0, 4) != "pack")
                    {
                        Image imgL = new Image();
                        imgL.Height = 90;
                        imgL.Source = imgLogoS.Source;

                        WrapPanel Wimg = new WrapPanel();
                        Wimg.Width = 500;
                        Wimg.Children.Add(imgL);
                        wp.Children.Add(Wimg);
                    }
                    else
                    {
                        lbl1.FontSize = 18;
                        lbl1.Width = 500;
                            lbl1.Content = varsGlobe._impEntet1.ToUpper();

                        wp.Children.Add(lbl1);
                    }                    

                    StackPanel Slogo = new StackPanel();                   

                    lbl1 = new Label();
                   

                    // strInfoType[1] must parse as a date in the current culture. It is shown in
                    // short date format, right-aligned in a 239-wide column; 239 plus the 500 of
                    // the logo area makes 739.
                    lbl1.Content = "Date : " + DateTime.Parse(strInfoType[1]).ToShortDateString();
                    lbl1.Width = 239;
                    lbl1.HorizontalContentAlignment = HorizontalAlignment.Right;
                    Slogo.Children.Add(lbl1);

                    TextBlock txtBlock = new TextBlock();
                    txtBlock.Text = "---";
                    txtBlock.Foreground = System.Windows.Media.Brushes.Gray;
                    txtBlock.TextWrapping = TextWrapping.Wrap;
                    txtBlock.Width = lbl1.Width;
                    txtBlock.Padding = new Thickness(5, 25, 5, 1);
                    txtBlock.TextAlignment = TextAlignment.Right;

                    Slogo.Children.Add(txtBlock);
                    wp.Children.Add(Slogo);                    

                    ////// FIN partie haute-gauche  //////

                    ////// DEBUT partie bas-gauche  //////

                    wp = new WrapPanel();
                    recto.Children.Add(wp);

                    corpsT = new StackPanel();                   
                    // 469 plus the 270 of the REFERENCE box equals the 739 full line width.
                    corpsT.Width = 469;

                    // This is the same test as the logo row. The first heading is added here only
                    // when the image took its place above, so it appears once per page.
                    if (imgLogoS.Source.ToString().Substring(0, 4) != "pack")
                    {
                        lbl1 = new Label();
                        lbl1.Content = varsGlobe._impEntet1.ToUpper();
                        lbl1.Width = corpsT.Width;
                        lbl1.Padding = new Thickness(1, 2, 1, 2);
                        corpsT.Children.Add(lbl1);                       
                    }

                    lbl1 = new Label();
                    lbl1.Content = varsGlobe._impEntet2;
                    lbl1.Width = corpsT.Width;
                    lbl1.Padding = new Thickness(1, 2, 1, 2);
                    corpsT.Children.Add(lbl1);                    

                    lbl1 = new Label();
                    lbl1.Content = varsGlobe._impEntet3;
                    lbl1.Width = corpsT.Width;
                    lbl1.Padding = new Thickness(1, 2, 1, 2);
                    lbl1.HorizontalContentAlignment = HorizontalAlignment.Left;
                    corpsT.Children.Add(lbl1);                    

                    lbl1 = new Label();
                    lbl1.Content = varsGlobe._impEntet4;
                    lbl1.Width = corpsT.Width;
                    lbl1.Padding = new Thickness(1, 2, 1, 2);
                    lbl1.HorizontalContentAlignment = HorizontalAlignment.Left;
                    corpsT.Children.Add(lbl1);                    

                    lbl1 = new Label();
                    lbl1.Content = varsGlobe._impEntet5;
                    lbl1.Width = corpsT.Width;
                    lbl1.Padding = new Thickness(1, 2, 1, 2);
                    lbl1.HorizontalContentAlignment = HorizontalAlignment.Left;
                    corpsT.Children.Add(lbl1);
                    
                    wp.Children.Add(corpsT);
                    ////// FIN partie bas-gauche  //////
                    ////// DEBUT partie bas-droit //////

                    Border bLecac = new Border();
                    // The REFERENCE box shows strInfoType[5] as the reference number and
                    // strInfoType[4] as the quotation reference. Two Info+ rows follow with empty
                    // values.
                    bLecac.Width = 270;
                    bLecac.BorderBrush = lblTs.Background;
                    bLecac.BorderThickness = new Thickness(1);

                    StackPanel spLecac = new StackPanel();
                    spLecac.Width = bLecac.Width;
                    spLecac.HorizontalAlignment = HorizontalAlignment.Center;
                    lbl1 = new Label();

                    lbl1.Content = "REFERENCE";
                    lbl1.Background = lblCoul.Background;
                    lbl1.BorderBrush = System.Windows.Media.Brushes.LightGray;
                    lbl1.BorderThickness = new Thickness(1);
                    lbl1.Margin = new Thickness(1);
                    lbl1.Foreground = System.Windows.Media.Brushes.White;
                    // The width minus 4 leaves room for the 1-pixel margin and 1-pixel border on
                    // each side.
                    lbl1.Width = spLecac.Width - 4;
                    lbl1.Padding = new Thickness(5, 1, 5, 1);
                    lbl1.HorizontalContentAlignment = HorizontalAlignment.Center;
                    spLecac.Children.Add(lbl1);

                    WrapPanel wLecac = new WrapPanel();

                    lbl1 = new Label();
                    lbl1.Content = "Numéro réf. :";
                    lbl1.Foreground = System.Windows.Media.Brushes.Gray;
                    lbl1.Width = 100;
                    lbl1.Padding = new Thickness(5, 1, 5, 1);
                    lbl1.HorizontalContentAlignment = HorizontalAlignment.Right;
                    wLecac.Children.Add(lbl1);

                    lbl1 = new Label();
                    lbl1.Content = strInfoType[5];
                    lbl1.Width = 165;
                    lbl1.Padding = new Thickness(1, 1, 5, 1);
                    lbl1.BorderBrush = System.Windows.Media.Brushes.LightGray;
                    lbl1.Foreground = lblCoul.Background;
                    lbl1.BorderThickness = new Thickness(0, 0, 0, 1);
                    wLecac.Children.Add(lbl1);

                    spLecac.Children.Add(wLecac);

                    wLecac = new WrapPanel();

                    lbl1 = new Label();
                    lbl1.Content = "Ref. cotation :";
                    lbl1.Foreground = System.Windows.Media.Brushes.Gray;
                    lbl1.Width = 100;
                    lbl1.Padding = new Thickness(5, 1, 5, 1);
                    lbl1.HorizontalContentAlignment = HorizontalAlignment.Right;
                    wLecac.Children.Add(lbl1);

                    lbl1 = new Label();
                    lbl1.Content = strInfoType[4];
                    lbl1.Width = 165;
                    lbl1.Padding = new Thickness(1, 1, 5, 1);
                    lbl1.BorderBrush = System.Windows.Media.Brushes.LightGray;
                    lbl1.Foreground = lblCoul.Background;
                    lbl1.BorderThickness = new Thickness(0, 0, 0, 1);
                    wLecac.Children.Add(lbl1);

                    spLecac.Children.Add(wLecac);

                    wLecac = new WrapPanel();

                    lbl1 = new Label();
                    lbl1.Content = "Info+";
                    lbl1.Foreground = System.Windows.Media.Brushes.Gray;
                    lbl1.Width = 100;
                    lbl1.Padding = new Thickness(5, 1, 5, 1);
                    lbl1.HorizontalContentAlignment = HorizontalAlignment.Right;
                    wLecac.Children.Add(lbl1);

                    lbl1 = new Label();
                    lbl1.Content = "";
                    lbl1.Width = 165;
                    lbl1.Padding = new Thickness(1, 1, 5, 1);
                    lbl1.BorderBrush = System.Windows.Media.Brushes.LightGray;
                    lbl1.Foreground = lblCoul.Background;
                    lbl1.BorderThickness = new Thickness(0, 0, 0, 1);
                    wLecac.Children.Add(lbl1);

                    spLecac.Children.Add(wLecac);

                    wLecac = new WrapPanel();
                    wLecac.Margin = new Thickness(0, 0, 0, 2);

                    lbl1 = new Label();
                    lbl1.Content = "Info+";
                    lbl1.Foreground = System.Windows.Media.Brushes.Gray;
                    lbl1.Width = 100;
                    lbl1.Padding = new Thickness(5, 1, 5, 1);
                    lbl1.HorizontalContentAlignment = HorizontalAlignment.Right;
                    wLecac.Children.Add(lbl1);

                    lbl1 = new Label();
                    lbl1.Content = "";
                    lbl1.Width = 165;
                    lbl1.Padding = new Thickness(1, 1, 5, 1);
                    lbl1.BorderBrush = System.Windows.Media.Brushes.LightGray;
                    lbl1.Foreground = lblCoul.Background;
                    lbl1.BorderThickness = new Thickness(0, 0, 0, 1);
                    wLecac.Children.Add(lbl1);

                    spLecac.Children.Add(wLecac);
                    bLecac.Child = spLecac;

                    wp.Children.Add(bLecac);

                    ////// FIN partie bas-droit //////

                    ////// DEBUT bande bleue et nature_doc //////

                    wp2 = new WrapPanel();
                    // Full-width band in the accent color. It shows the upper-cased strType as the
                    // title and strInfoType[0] after N° on the line below.
                    wp2.Background = lblCoul.Background;
                    wp2.Margin = new Thickness(0, 5, 0, 0);

                    lbl1 = new Label();

                    lbl1.Width = 739;
                    lbl1.HorizontalContentAlignment = HorizontalAlignment.Center;
                    lbl1.FontSize = 20;
                   
                        lbl1.Content = strType.ToUpper();

                    lbl1.Padding = new Thickness(2);
                    lbl1.Foreground = System.Windows.Media.Brushes.White;

                    wp2.Children.Add(lbl1);

                    lbl1 = new Label();
                    lbl1.Width = 739;
                    lbl1.HorizontalContentAlignment = HorizontalAlignment.Center;
                    ch = strInfoType[0];
                        lbl1.Content = "N°" + ch;                        

                    lbl1.Foreground = System.Windows.Media.Brushes.White;
                    lbl1.Padding = new Thickness(0);

                    wp2.Children.Add(lbl1);
                    recto.Children.Add(wp2);

                    ////// FIN bande bleue et nature_doc  //////

                    ////// DEBUT informations fournisieur et client //////

                    pg2 = new Paragraph();
                    // The second paragraph of the header cell places the conditions box (365 wide
                    // plus a 4 right margin) beside the supplier box (370), together 739.
                    pg2.Margin = new Thickness(0, 5, 0, 0);                                  

                    wDetail = new WrapPanel();
                    pg2.Inlines.Add(wDetail);

                    bDetail = new Border();
                    bDetail.Width = 365;
                    bDetail.Margin = new Thickness(0, 0, 4, 0);
                    bDetail.BorderBrush = lblTs.Background;
                    bDetail.BorderThickness = new Thickness(1);

                    sDetail = new StackPanel();
                    sDetail.Width = bDetail.Width;
                    sDetail.HorizontalAlignment = HorizontalAlignment.Center;

                    lbl1 = new Label();
                    lbl1.Content = "CONDITIONS";
                    lbl1.Background = System.Windows.Media.Brushes.LightGray;
                    lbl1.BorderBrush = lblCoul.Background;
                    lbl1.BorderThickness = new Thickness(1);
                    lbl1.Margin = new Thickness(1);
                    lbl1.Width = sDetail.Width - 4;
                    lbl1.Padding = new Thickness(5, 1, 5, 1);
                    sDetail.Children.Add(lbl1);

                    txtBlock = new TextBlock();
                    // strInfoType[3] is printed as wrapping free text under CONDITIONS.
                    txtBlock.Text = strInfoType[3];
                    txtBlock.TextWrapping = TextWrapping.Wrap;
                    txtBlock.Width = sDetail.Width;
                    txtBlock.Padding = new Thickness(5, 1, 5, 1);

                    sDetail.Children.Add(txtBlock);

                    bDetail2 = new Border();
                    bDetail2.Width = 370;
                    bDetail2.Margin = new Thickness(0);
                    bDetail2.BorderBrush = lblTs.Background;
                    bDetail2.BorderThickness = new Thickness(1);

                    sDetail2 = new StackPanel();
                    sDetail2.Width = bDetail2.Width;
                    sDetail2.HorizontalAlignment = HorizontalAlignment.Center;

                    lbl1 = new Label();
                    lbl1.Content = "FOURNISSEUR";
                    lbl1.Background = System.Windows.Media.Brushes.LightGray;
                    lbl1.BorderBrush = lblCoul.Background;
                    lbl1.BorderThickness = new Thickness(1);
                    lbl1.Margin = new Thickness(1);
                    lbl1.Width = sDetail2.Width - 4;
                    lbl1.Padding = new Thickness(5, 1, 5, 1);

                    sDetail2.Children.Add(lbl1);

                    lbl1 = new Label();
                    // The first supplier line joins strInfoType[10] and strInfoType[9] with a bar.
                    lbl1.Content = strInfoType[10] + " | " + strInfoType[9];
                    lbl1.Margin = new Thickness(1);
                    lbl1.Width = sDetail2.Width - 6;
                    lbl1.Padding = new Thickness(5, 1, 5, 1);
                    lbl1.BorderBrush = System.Windows.Media.Brushes.LightGray;
                    lbl1.BorderThickness = new Thickness(0, 0, 0, 1);
                    lbl1.HorizontalContentAlignment = HorizontalAlignment.Left;

                    sDetail2.Children.Add(lbl1);

                    lbl1 = new Label();
                        // Lines two to four shift with the address fields. If strInfoType[7] is
                        // set it fills line two, else strInfoType[14] does, and lines three and
                        // four are BP/email then phone. When both are empty, BP/email moves up to
                        // line two, phone to three, and [20] with [21] fill line four. Example:
                        // [7] empty and [14] set gives [14], BP, TEL.
                        lbl1.Content = string.IsNullOrEmpty(strInfoType[7]) ? (string.IsNullOrEmpty(strInfoType[14]) ? "BP : " + strInfoType[11] + " " + strInfoType[12] + " | Email " + strInfoType[19] : strInfoType[14]) : strInfoType[7];
                    lbl1.Margin = new Thickness(1);
                    lbl1.Width = sDetail2.Width - 6;
                    lbl1.Padding = new Thickness(5, 1, 5, 1);
                    lbl1.BorderBrush = System.Windows.Media.Brushes.LightGray;
                    lbl1.BorderThickness = new Thickness(0, 0, 0, 1);
                    lbl1.HorizontalContentAlignment = HorizontalAlignment.Left;
                    lbl1.Foreground = lblTs.Background;

                    sDetail2.Children.Add(lbl1);

                    lbl1 = new Label();
                        // The same emptiness test on both fields decides whether this line shows
                        // the phones or the BP/email text.
                        lbl1.Content = string.IsNullOrEmpty(strInfoType[7]) && string.IsNullOrEmpty(strInfoType[14]) ? "TEL : " + strInfoType[15] + " | " + strInfoType[16] + " | " + strInfoType[17] + " | " + strInfoType[18] : "BP : " + strInfoType[11] + " " + strInfoType[12] + " | Email " + strInfoType[19];
                    lbl1.Margin = new Thickness(1);
                    lbl1.Width = sDetail2.Width - 6;
                    lbl1.Padding = new Thickness(5, 1, 5, 1);
                    lbl1.BorderBrush = System.Windows.Media.Brushes.LightGray;
                    lbl1.BorderThickness = new Thickness(0, 0, 0, 1);
                    lbl1.HorizontalContentAlignment = HorizontalAlignment.Left;
                    lbl1.Foreground = lblTs.Background;

                    sDetail2.Children.Add(lbl1);

                    lbl1 = new Label();
                        lbl1.Content = string.IsNullOrEmpty(strInfoType[7]) && string.IsNullOrEmpty(strInfoType[14]) ? strInfoType[20] + " " + strInfoType[21] : "TEL : " + strInfoType[15] + " | " + strInfoType[16] + " | " + strInfoType[17] + " | " +strInfoType[18] ;
                    lbl1.Margin = new Thickness(1);
                    lbl1.Width = sDetail2.Width - 6;
                    lbl1.Padding = new Thickness(5, 1, 5, 1);
                    lbl1.BorderBrush = System.Windows.Media.Brushes.LightGray;
                    lbl1.BorderThickness = new Thickness(0, 0, 0, 1);
                    lbl1.HorizontalContentAlignment = HorizontalAlignment.Left;
                    lbl1.Foreground = lblTs.Background;

                    sDetail2.Children.Add(lbl1);

                    bDetail.Child = sDetail;
                    bDetail2.Child = sDetail2;

                    wDetail.Children.Add(bDetail);
                    wDetail.Children.Add(bDetail2);
                    

                    ////// FIN informations fournisieur et client //////


                    tc.Blocks.Add(pg);
                    tc.Blocks.Add(pg2);
                    // The header is rebuilt on every page, not shared, because a WPF element can
                    // belong to only one parent.
                    trg.Rows[0].Cells.Add(tc);

                    ////// FIN ligne en-tete resté constante //////

                    ////// DEBUT partie corps  //////

                    tc2 = new TableCell();
                    tc2.ColumnSpan = 40;
                    // Top padding of 5 separates the item body from the header cell above.
                    tc2.Padding = new Thickness(0, 5, 0, 0);
                    tc2.BorderBrush = lblTs.Background;
                    tc2.BorderThickness = new Thickness(0);


                    pg3 = new Paragraph();
                    //'ligne de titre colonnes
                    pg3.Background = lblTs.Background;

                    // Column titles are 25, 280, 140, 70, 70, 70 and 84 wide, which sum to 739.
                    // The item cells below copy these widths and border thicknesses so values line
                    // up under their titles.
                    lbl2 = new Label();
                    lbl2.Content = "N°";
                    lbl2.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lbl2.BorderBrush = lblTs.Background;
                    lbl2.Foreground = System.Windows.Media.Brushes.White;
                    lbl2.BorderThickness = new Thickness(1, 0, 1, 0);
                    lbl2.Width = 25;
                    pg3.Inlines.Add(lbl2);

                    lbl3 = new Label();
                    lbl3.Content = "DESIGNATION";
                    lbl3.BorderBrush = System.Windows.Media.Brushes.LightGray;
                    lbl3.Foreground = lbl2.Foreground;
                    lbl3.BorderThickness = new Thickness(0, 0, 1, 0);
                    lbl3.Width = 280;
                    pg3.Inlines.Add(lbl3);

                    lbl4 = new Label();
                    lbl4.Content = "REFERENCE";
                    lbl4.BorderBrush = System.Windows.Media.Brushes.LightGray;
                    lbl4.Foreground = lbl2.Foreground;
                    lbl4.BorderThickness = new Thickness(0, 0, 1, 0);
                    lbl4.Width = 140;
                    pg3.Inlines.Add(lbl4);

                    lbl5 = new Label();
                    lbl5.Content = "QUANTITE";
                    lbl5.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lbl5.BorderBrush = System.Windows.Media.Brushes.LightGray;
                    lbl5.Foreground = lbl2.Foreground;
                    lbl5.BorderThickness = new Thickness(0, 0, 1, 0);
                    lbl5.Width = 70;
                    pg3.Inlines.Add(lbl5);

                    lbl6 = new Label();
                    lbl6.Content = "PRIX UNIT";
                    lbl6.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lbl6.BorderBrush = System.Windows.Media.Brushes.LightGray;
                    lbl6.Foreground = lbl2.Foreground;
                    lbl6.BorderThickness = new Thickness(0, 0, 1, 0);
                    lbl6.Width = 70;
                    pg3.Inlines.Add(lbl6);

                    lbl7 = new Label();
                    lbl7.Content = "REMISE %";
                    lbl7.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lbl7.BorderBrush = System.Windows.Media.Brushes.LightGray;
                    lbl7.Foreground = lbl2.Foreground;
                    lbl7.BorderThickness = new Thickness(0, 0, 1, 0);
                    lbl7.Width = 70;
                    pg3.Inlines.Add(lbl7);

                    lbl8 = new Label();
                    lbl8.Content = "MONTANT HT";
                    lbl8.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lbl8.BorderBrush = lblTs.Background;
                    lbl8.Foreground = lbl2.Foreground;
                    lbl8.BorderThickness = new Thickness(0, 0, 1, 0);
                    lbl8.Width = 84;
                    pg3.Inlines.Add(lbl8);

                    tc2.Blocks.Add(pg3);

                    // Reset per page, so each page's first item line is unshaded and body names
                    // restart at 1.
                    nbLA = 1;
                    qte = 0; pU = 0; remise = 0;

                   

                    // Runs for this page's planned capacity, but each pass visits one source row
                    // whether it is printed or skipped, so skipped rows use slots too. The break
                    // stops once nbLigne is zero, before i can pass the last child.
                    for (int l = 0; l < nbLigneFeuPreced[nbPage]; l++)
                    {
                        if (nbLigne <= 0) break;
                        // i carries over from the previous page, so each page resumes at the first
                        // row not yet visited.
                        wp2 = spCorpsLigneType.Children[i] as WrapPanel;
                        txtT = wp2.Children[11] as TextBox;


                        // An empty field 11 prints nothing and the row is subtracted in the else
                        // branch. A non-empty row with zero or negative quantity was already
                        // subtracted in the first pass, so it only advances i.
                        if (!string.IsNullOrEmpty(txtT.Text))
                        {

                            txtT = wp2.Children[4] as TextBox;
                            qte = double.Parse(txtT.Text);


                            if (qte > 0)
                            {

                                pg4 = new Paragraph();
                                // Paragraph and TextBox names are built from nbLA, so the same
                                // names recur on every page.
                                pg4.Name = "_ligneOp" + nbLA;

                                // Lines with even nbLA take the background captured in the first
                                // pass and odd ones stay transparent, so shading starts on the
                                // second printed line.
                                pg4.Background = nbLA % 2 == 0 ? lblAF.Background : System.Windows.Media.Brushes.Transparent;
                                pg4.Margin = new Thickness(0, 0, 0.5, 0);


                                cmbT = wp2.Children[1] as ComboBox;

                                txtb3 = new TextBox();
                                txtb3.Name = "_entete2L" + nbLA;
                                txtb3.Text = cmbT.Text;
                                txtb3.Width = lbl3.Width;
                                txtb3.BorderBrush = lblTs.Background;
                                txtb3.BorderThickness = lbl3.BorderThickness;
                                txtb3.Background = System.Windows.Media.Brushes.Transparent;
                                // Text over 50 characters wraps in a 44-high cell. Every other
                                // cell of the line copies this height and wrapping so the row
                                // stays level; this matches the capacity cost counted in the first
                                // pass.
                                txtb3.TextWrapping = txtb3.Text.Length > nbCarToFirstLine ? TextWrapping.Wrap : TextWrapping.NoWrap;
                                txtb3.Height = txtb3.Text.Length > nbCarToFirstLine ? 44 : 22;
                                txtb3.VerticalContentAlignment = VerticalAlignment.Center;

                                txtb2 = new TextBox();
                                txtb2.Name = "_entete1L" + nbLA;
                                // The number shown is the source row position i+1, not a count of
                                // printed lines, so skipped rows leave gaps in the numbering.
                                txtb2.Text = (i + 1).ToString();
                                txtb2.Width = lbl2.Width;
                                txtb2.BorderBrush = lbl2.BorderBrush;
                                txtb2.BorderThickness = lbl2.BorderThickness;
                                txtb2.HorizontalContentAlignment = lbl2.HorizontalContentAlignment;
                                txtb2.Background = System.Windows.Media.Brushes.Transparent;
                                txtb2.Height = txtb3.Height;
                                txtb2.TextWrapping = txtb3.TextWrapping;
                                txtb2.VerticalContentAlignment = txtb3.VerticalContentAlignment;

                                pg4.Inlines.Add(txtb2);
                                pg4.Inlines.Add(txtb3);

                                txtT = wp2.Children[2] as TextBox;

                                txtb4 = new TextBox();
                                txtb4.Name = "_entete3L" + nbLA;
                                txtb4.Text = txtT.Text;
                                txtb4.Width = lbl4.Width;
                                txtb4.BorderBrush = lblTs.Background;
                                txtb4.BorderThickness = lbl4.BorderThickness;
                                txtb4.HorizontalContentAlignment = lbl4.HorizontalContentAlignment;
                                txtb4.Background = System.Windows.Media.Brushes.Transparent;
                                txtb4.Height = txtb3.Height;
                                txtb4.TextWrapping = txtb3.TextWrapping;
                                txtb4.VerticalContentAlignment = txtb3.VerticalContentAlignment;

                                pg4.Inlines.Add(txtb4);

                                txtb5 = new TextBox();
                                txtb5.Name = "_entete4L" + nbLA;
                                    // lesFcts.format builds the .NET format string from the
                                    // value's text and Decim. qteTot adds the raw quantity, not
                                    // the formatted one.
                                    txtb5.Text = qte.ToString(lesFcts.format(qte.ToString(), Decim));
                                        qteTot += qte;

                                txtb5.Width = lbl5.Width;
                                txtb5.BorderBrush = lblTs.Background;
                                txtb5.BorderThickness = lbl5.BorderThickness;
                                txtb5.HorizontalContentAlignment = lbl5.HorizontalContentAlignment;
                                txtb5.Background = System.Windows.Media.Brushes.Transparent;
                                txtb5.Height = txtb3.Height;
                                txtb5.TextWrapping = txtb3.TextWrapping;
                                txtb5.VerticalContentAlignment = txtb3.VerticalContentAlignment;

                                pg4.Inlines.Add(txtb5);

                                txtT = wp2.Children[3] as TextBox;
                                // Unit price (field 3) and discount (field 5) must parse as
                                // numbers in the current culture, or the catch block ends the
                                // build.
                                pU = double.Parse(txtT.Text);

                                txtb6 = new TextBox();
                                txtb6.Name = "_entete5L" + nbLA;
                                    txtb6.Text = pU.ToString(lesFcts.format(pU.ToString(), Decim));
                                txtb6.Width = lbl6.Width;
                                txtb6.BorderBrush = lblTs.Background;
                                txtb6.BorderThickness = lbl6.BorderThickness;
                                txtb6.HorizontalContentAlignment = lbl6.HorizontalContentAlignment;
                                txtb6.Background = System.Windows.Media.Brushes.Transparent;
                                txtb6.Height = txtb3.Height;
                                txtb6.TextWrapping = txtb3.TextWrapping;
                                txtb6.VerticalContentAlignment = txtb3.VerticalContentAlignment;

                                pg4.Inlines.Add(txtb6);

                                txtT = wp2.Children[5] as TextBox;
                                remise = double.Parse(txtT.Text);

                                txtb7 = new TextBox();
                                txtb7.Name = "_entete6" + nbLA;
                                    txtb7.Text = remise.ToString(lesFcts.format(remise.ToString(), Decim));
                                txtb7.Width = lbl7.Width;
                                txtb7.BorderBrush = lblTs.Background;
                                txtb7.BorderThickness = lbl7.BorderThickness;
                                txtb7.HorizontalContentAlignment = lbl7.HorizontalContentAlignment;
                                txtb7.Background = System.Windows.Media.Brushes.Transparent;
                                txtb7.Height = txtb3.Height;
                                txtb7.TextWrapping = txtb3.TextWrapping;
                                txtb7.VerticalContentAlignment = txtb3.VerticalContentAlignment;

                                pg4.Inlines.Add(txtb7);

                                txtT = wp2.Children[6] as TextBox;
                                // Field 6 is read into remise again and printed under MONTANT HT.
                                // This field value, not a figure recomputed from quantity, price
                                // and discount, is what TOTqteTot sums.
                                remise = double.Parse(txtT.Text);

                                txtb1 = new TextBox();
                                txtb1.Name = "_entete7" + nbLA;
                                    txtb1.Text = remise.ToString(lesFcts.format(remise.ToString(), Decim));
                                        TOTqteTot += remise;

                                txtb1.Width = lbl8.Width;
                                txtb1.BorderBrush = lblTs.Background;
                                txtb1.BorderThickness = lbl8.BorderThickness;
                                txtb1.HorizontalContentAlignment = lbl8.HorizontalContentAlignment;
                                txtb1.Background = System.Windows.Media.Brushes.Transparent;
                                txtb1.Height = txtb3.Height;
                                txtb1.TextWrapping = txtb3.TextWrapping;
                                txtb1.VerticalContentAlignment = txtb3.VerticalContentAlignment;

                                pg4.Inlines.Add(txtb1);
                                tc2.Blocks.Add(pg4);

                                nbLA += 1;

                                // On a printed row nbLigne drops here. Zero-quantity rows were
                                // subtracted in the first pass and empty ones in the else branch.
                                nbLigne -= 1;
                            }
                        }
                        else
                        {
                            nbLigne -= 1;
                        }
                        

                        // i advances on every visited row, printed or not.
                        i += 1;
                    }

                    // A 1-high, 739-wide bordered label draws a horizontal rule under the item
                    // lines.
                    pg4 = new Paragraph();
                    pg4.Name = "_ligneOp" + nbLA;

                    lbl1 = new Label();
                    lbl1.Width = 739;
                    lbl1.Height = 1;
                    lbl1.BorderBrush = lblTs.Background;
                    lbl1.BorderThickness = new Thickness(1);
                    pg4.Inlines.Add(lbl1);
                    tc2.Blocks.Add(pg4);

                    nbLA += 1;

                    pg4 = new Paragraph();
                    pg4.Name = "_ligneOp" + nbLA;

                    lbl1 = new Label();
                    lbl1.BorderBrush = lblTs.Background;
                    lbl1.Background = lblTs.Background;
                    lbl1.BorderThickness = new Thickness(1, 0, 0, 0);
                    lbl1.Width = 25;
                    pg4.Inlines.Add(lbl1);

                    lbl1 = new Label();
                    lbl1.Content = "TOTAUX : ";
                    lbl1.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lbl1.BorderBrush = lblTs.Background;
                    lbl1.BorderThickness = new Thickness(0, 0, 1, 0);
                    // TOTAUX spans the designation and reference widths (280 + 140 = 420) after a
                    // 25-wide blank, so the totals sit under QUANTITE and MONTANT HT.
                    lbl1.Width = lbl3.Width + lbl4.Width;
                    pg4.Inlines.Add(lbl1);

                    lbl1 = new Label();
                        // Running quantity total from the first page through this one.
                        lbl1.Content = qteTot.ToString(lesFcts.format(qteTot.ToString(), Decim));
                        lbl1.HorizontalContentAlignment = lbl5.HorizontalContentAlignment;
                    lbl1.BorderBrush = lblTs.Background;
                    lbl1.BorderThickness = new Thickness(0, 0, 1, 0);
                    lbl1.Width = lbl5.Width;
                    pg4.Inlines.Add(lbl1);

                    lbl1 = new Label();
                    lbl1.Content = "--";
                    lbl1.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lbl1.BorderBrush = lblTs.Background;
                    lbl1.BorderThickness = new Thickness(0, 0, 1, 0);
                    lbl1.Width = lbl6.Width;
                    pg4.Inlines.Add(lbl1);

                    lbl1 = new Label();
                    lbl1.Content = "--";
                    lbl1.HorizontalContentAlignment = lbl7.HorizontalContentAlignment;
                    lbl1.BorderBrush = lblTs.Background;
                    lbl1.BorderThickness = new Thickness(0, 0, 1, 0);
                    lbl1.Width = lbl7.Width;
                    pg4.Inlines.Add(lbl1);

                    lbl1 = new Label();
                        // Running sum of the field 6 values, shown under MONTANT HT.
                        lbl1.Content = TOTqteTot.ToString(lesFcts.format(TOTqteTot.ToString(), Decim));
                        lbl1.HorizontalContentAlignment = lbl8.HorizontalContentAlignment;
                    
                    lbl1.BorderBrush = lblTs.Background;
                    lbl1.BorderThickness = new Thickness(0, 0, 1, 0);
                    lbl1.Width = lbl8.Width;
                    pg4.Inlines.Add(lbl1);


                    tc2.Blocks.Add(pg4);

                    nbLA += 1;

                    pg4 = new Paragraph();
                    // This rule closes the body on the last page. On other pages the continuation
                    // label is appended to the same paragraph.
                    pg4.Name = "_ligneOp" + nbLA;

                    lbl1 = new Label();
                    lbl1.Width = 739;
                    lbl1.Height = 1;
                    lbl1.BorderBrush = lblTs.Background;
                    lbl1.BorderThickness = new Thickness(1);
                    pg4.Inlines.Add(lbl1);

                    // nbLigne at zero means every row is accounted for, so this is the last page
                    // and row 2 gets the closing block.
                    if (nbLigne <= 0)
                    {
                        //   boucle sous corps T ok '
                        tc2.Blocks.Add(pg4);
                        trg.Rows[1].Cells.Add(tc2);
                        nbLA += 1;


                        tc = new TableCell();
                        tc.ColumnSpan = 40;
                        tc.Padding = new Thickness(0);
                        tc.BorderBrush = lblTs.Background;
                        // Only left, right and bottom borders are drawn, so the closing block
                        // joins the body above into one frame.
                        tc.BorderThickness = new Thickness(1, 0, 1, 1);

                        pg4 = new Paragraph();
                        pg4.Name = "_ligneOp" + nbLA;

                        wp = new WrapPanel();


                        lbl1 = new Label();
                        lbl1.HorizontalContentAlignment = HorizontalAlignment.Right;
                        lbl1.Width = 135;
                        lbl1.Content = "Arrêté le présent bon à :";
                        lbl1.Foreground = System.Windows.Media.Brushes.Gray;
                        lbl1.Padding = new Thickness(1, 10, 3, 1);
                        wp.Children.Add(lbl1);

                            lbl1 = new Label();
                            lbl1.Width = 600;
                            // The article figure is the summed quantities formatted with Decim
                            // decimals.
                            lbl1.Content = (qteTot.ToString(lesFcts.format(qteTot.ToString(), Decim)) + " articles");
                            lbl1.BorderBrush = System.Windows.Media.Brushes.LightGray;
                            lbl1.BorderThickness = new Thickness(0, 0, 0, 1);
                            lbl1.Padding = new Thickness(1, 10, 1, 1);
                            wp.Children.Add(lbl1);

                        pg4.Inlines.Add(wp);

                        wp = new WrapPanel();

                        lbl1 = new Label();
                        lbl1.HorizontalContentAlignment = HorizontalAlignment.Right;
                        lbl1.Width = 135;
                        lbl1.Content = "Articles évalués à :";
                        lbl1.Foreground = System.Windows.Media.Brushes.Gray;
                        lbl1.Padding = new Thickness(1, 10, 3, 1);
                        wp.Children.Add(lbl1);

                            lbl1 = new Label();
                            lbl1.Width = 600;
                                // lesFcts.MontantLettre receives the grand total of field 6 in its
                                // default string form.
                                lbl1.Content = lesFcts.MontantLettre(TOTqteTot.ToString());
                            lbl1.BorderBrush = System.Windows.Media.Brushes.LightGray;
                            lbl1.BorderThickness = new Thickness(0, 0, 0, 1);
                            lbl1.Padding = new Thickness(1, 10, 1, 1);
                            wp.Children.Add(lbl1);

                        pg4.Inlines.Add(wp);

                        wp = new WrapPanel();
                        wp.Margin = new Thickness(0, 10, 0, 0);

                        StackPanel sLeft = new StackPanel();
                        txtBlock = new TextBlock();
                        // An observation equal to its prompt text is printed blank. The right side
                        // does the same with its own prompt.
                        txtBlock.Text = strTotOberv[2] == "Observations ordonnateur" ? "" : strTotOberv[2];
                        txtBlock.Height = 70;
                        txtBlock.TextWrapping = TextWrapping.Wrap;
                        // The left half takes the conditions box width (365) and the right half
                        // the supplier box width (370), so the closing block lines up with the
                        // header.
                        txtBlock.Width = sDetail.Width;
                        txtBlock.Padding = new Thickness(5, 10, 5, 1);
                        txtBlock.VerticalAlignment = VerticalAlignment.Center;

                        sLeft.Children.Add(txtBlock);

                        WrapPanel wSign = new WrapPanel();
                        wSign.Width = sDetail.Width;

                        StackPanel sL = new StackPanel();
                        // Each half is split again: place, title and signatory on one side, the
                        // signature image on the other (182.5 wide on the left, 185 on the right).
                        sL.Width = wSign.Width / 2;

                        lbl1 = new Label();
                        lbl1.Width = sL.Width;
                        lbl1.Content = "A " + varsGlobe._VilleStruc + " le ..................................";
                        lbl1.Foreground = System.Windows.Media.Brushes.Gray;
                        lbl1.HorizontalContentAlignment = HorizontalAlignment.Right;

                        sL.Children.Add(lbl1);

                        lbl1 = new Label();
                        lbl1.Width = sL.Width;
                        lbl1.Content = "L'ordonnateur des matières";
                        lbl1.Foreground = lblCoul.Background;
                        lbl1.HorizontalContentAlignment = HorizontalAlignment.Right;

                        sL.Children.Add(lbl1);

                        lbl1 = new Label();
                        lbl1.Width = sL.Width;
                        // _AprouvPar3 and _StAprouvPar3 print under the left title. _AprouvPar1
                        // and _StAprouvPar1 print under the right one.
                        lbl1.Content = varsGlobe._AprouvPar3 + " | " + varsGlobe._StAprouvPar3;
                        lbl1.Foreground = lblCoul.Background;
                        lbl1.HorizontalContentAlignment = HorizontalAlignment.Right;
                        lbl1.Padding = new Thickness(0, 0, 5, 0);

                        sL.Children.Add(lbl1);
                        wSign.Children.Add(sL);

                        ////////////
                        Border sL2 = new Border();

                        // The signature image is reached by a fixed path: the first child of
                        // wpLesCachet, its second child as a Border, and that Border's
                        // StackPanel's first child as an Image. The right side reads the second
                        // child of wpLesCachet the same way.
                        wp2 = wpLesCachet.Children[0] as WrapPanel;
                        Border b = wp2.Children[1] as Border;
                        StackPanel spTemp = b.Child as StackPanel;

                        Image imgsourceSign = spTemp.Children[0] as Image;

                        sL2.Margin = new Thickness(0, 1, 0, 1);
                        sL2.Width = wSign.Width / 2;
                        sL2.Height = 90;

                        // A null or pack URI source leaves the 90-high border empty. Otherwise the
                        // image is copied at height 75.
                        if (imgsourceSign.Source != null)
                        {
                            if (!imgsourceSign.Source.ToString().StartsWith("pack"))
                            {
                                Image img = new Image();
                                img.Height = 75;
                                img.Source = imgsourceSign.Source;
                                sL2.Child = img;
                            }
                        }

                        wSign.Children.Add(sL2);

                        ///////////

                        sLeft.Children.Add(wSign);
                        wp.Children.Add(sLeft);


                        // A 1-wide bordered label draws the vertical rule between the two halves,
                        // with 10 of margin above and below.
                        lbl1 = new Label();
                        lbl1.Width = 1;
                        lbl1.BorderThickness = new Thickness(1);
                        lbl1.BorderBrush = System.Windows.Media.Brushes.Gray;

                        lbl1.Margin = new Thickness(0, 10, 0, 10);
                        wp.Children.Add(lbl1);

                        StackPanel sRight = new StackPanel();
                        txtBlock = new TextBlock();
                        txtBlock.Text = strTotOberv[3] == "Observations responsable achat" ? "" : strTotOberv[3];
                        txtBlock.Height = 70;
                        txtBlock.TextWrapping = TextWrapping.Wrap;
                        txtBlock.Width = sDetail2.Width;
                        txtBlock.Padding = new Thickness(5, 10, 5, 1);
                        txtBlock.VerticalAlignment = VerticalAlignment.Center;

                        sRight.Children.Add(txtBlock);

                        WrapPanel wpSign = new WrapPanel();
                        wpSign.Width = sDetail2.Width;

                        StackPanel spR = new StackPanel();
                        spR.Width = wpSign.Width / 2;

                        lbl1 = new Label();
                        lbl1.Width = spR.Width;
                        lbl1.Content = "A " + varsGlobe._VilleStruc + " le ..................................";
                        lbl1.Foreground = System.Windows.Media.Brushes.Gray;
                        lbl1.HorizontalContentAlignment = HorizontalAlignment.Right;

                        spR.Children.Add(lbl1);

                        lbl1 = new Label();
                        lbl1.Width = spR.Width;
                        lbl1.Content = "Le responsable achat";
                        lbl1.Foreground = lblCoul.Background;
                        lbl1.HorizontalContentAlignment = HorizontalAlignment.Right;

                        spR.Children.Add(lbl1);

                        lbl1 = new Label();
                        lbl1.Width = spR.Width;
                        lbl1.Content = varsGlobe._AprouvPar1 + " | " + varsGlobe._StAprouvPar1;
                        lbl1.Foreground = lblCoul.Background;
                        lbl1.HorizontalContentAlignment = HorizontalAlignment.Right;
                        lbl1.Padding = new Thickness(0, 0, 5, 0);

                        spR.Children.Add(lbl1);
                        wpSign.Children.Add(spR);

                        ////////////
                        Border sL3 = new Border();
                        sL3.Margin = new Thickness(0, 1, 0, 1);
                        sL3.Width = wpSign.Width / 2;
                        sL3.Height = 90;

                        wp2 = wpLesCachet.Children[1] as WrapPanel;
                        Border b2 = wp2.Children[1] as Border;
                        StackPanel spTemp2 = b2.Child as StackPanel;
                        Image imgsourceSign2 = spTemp2.Children[0] as Image;

                        // Same rule as the left signature: only a non-null source that is not a
                        // pack URI is printed.
                        if (imgsourceSign2.Source != null)
                        {
                            if (!imgsourceSign2.Source.ToString().StartsWith("pack"))
                            {
                                Image img2 = new Image();
                                img2.Height = 75;
                                img2.Source = imgsourceSign2.Source;
                                sL3.Child = img2;
                            }
                        }


                        wpSign.Children.Add(sL3);
                        //////////

                        sRight.Children.Add(wpSign);
                        wp.Children.Add(sRight);
                        pg4.Inlines.Add(wp);
                        tc.Blocks.Add(pg4);
                        // Row 2 is filled only on the last page. On earlier pages it stays empty.
                        trg.Rows[2].Cells.Add(tc);
                    }
                    else
                    {
                        lbl1 = new Label();
                        lbl1.Width = 739;
                        lbl1.FontSize = 15;
                        lbl1.HorizontalContentAlignment = HorizontalAlignment.Right;
                        lbl1.Foreground = lblCoul.Background;

                        // nbPage is still zero-based here, so the first page (nbPage 0) announces
                        // page 2.
                        lbl1.Content = "Suite à la page : " + (nbPage + 2);

                        lbl1.BorderBrush = lblTs.Background;
                        lbl1.BorderThickness = new Thickness(1, 0, 1, 1);
                        pg4.Inlines.Add(lbl1);
                        tc2.BorderBrush = lblTs.Background;
                        tc2.Blocks.Add(pg4);
                        // On a continued page the body cell ends with the rule and the
                        // continuation label, and no closing block follows.
                        trg.Rows[1].Cells.Add(tc2);
                        //' boucle sous corps   avec suite ok'
                        nbLA += 1;

                    }

                    tc = new TableCell();
                    tc.ColumnSpan = 40;
                    tc.Padding = new Thickness(0, 3, 0, 0);
                    // The footer goes in row 3 on every page and has only a bottom border in the
                    // accent color.
                    tc.BorderBrush = lblCoul.Background;
                    tc.BorderThickness = new Thickness(0, 0, 0, 1);
                    ////////////////
                    // partie imprimatur logiciel //

                    Paragraph pgF = new Paragraph();
                    pgF.TextAlignment = TextAlignment.Right;

                    Label lbl0 = new Label();

                    // Incremented before display, so the footer shows a one-based page number and
                    // the next pass reads the next capacity from nbLigneFeuPreced.
                    nbPage += 1;
                    lbl0.Content = "PAGE " + nbPage;
                    lbl0.Padding = new Thickness(2);
                    lbl0.Foreground = System.Windows.Media.Brushes.White;
                    lbl0.Background = lblCoul.Background;
                    lbl0.Width = 45;
                    lbl0.FontSize = 10;
                    pgF.Inlines.Add(lbl0);

                    Label lbl01 = new Label();
                    // DateTime.Now is formatted with the current culture's default pattern, so
                    // each page carries the moment it was built.
                    lbl01.Content = "Imprimé le " + DateTime.Now;
                    lbl01.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lbl01.Padding = new Thickness(0);
                    lbl01.Foreground = System.Windows.Media.Brushes.LightBlue;
                    lbl01.FontSize = 10;
                    lbl01.Width = 194;
                    pgF.Inlines.Add(lbl01);

                    string strLicence = "";
                    // A licence text starting with Licence keeps only what follows the first bar.
                    // Example: 'Licence|Nom' gives IndexOf 7 and Substring(8) = 'Nom'. With no
                    // bar, IndexOf gives -1 and the whole text is kept.
                    if (varsGlobe._Licence.StartsWith("Licence"))
                    {
                        strLicence = "utilisation strictement réservée à" + varsGlobe._Licence.Substring(varsGlobe._Licence.IndexOf('|') + 1);
                    }
                    else
                    {
                        strLicence = varsGlobe._Licence;
                    }

                    Label lbl02 = new Label();
                    lbl02.Content = "Par le logiciel skyCompta matière 1.2 >>> " + strLicence;
                    lbl02.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lbl02.Padding = new Thickness(25, 0, 0, 0);
                    lbl02.Foreground = System.Windows.Media.Brushes.LightGray;
                    lbl02.FontSize = 10;
                    lbl02.Width = 500;
                    pgF.Inlines.Add(lbl02);

                    tc.Blocks.Add(pgF);
                    trg.Rows[3].Cells.Add(tc);
                }
            }
            catch (Exception ex)
            {
                // Any failure (parse errors, missing children, failed casts) is shown here and not
                // rethrown. Completed pages and the partly built current table stay in flowDoc.
                System.Windows.MessageBox.Show("Erreur : " + ex.Message, "Compta Mat : Impression", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // The caller receives the document in both cases and cannot tell from it alone whether
            // building finished.
            return flowDoc;
        }
    }
}
