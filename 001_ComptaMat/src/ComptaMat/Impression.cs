/*
 * Builds a printable FlowDocument from WPF controls that are already on screen: a logo image, a
 * type title, an array of header strings, a StackPanel of row WrapPanels, and two panels that hold
 * stamp images. A first pass over the rows counts what will be printed and sets, for each page,
 * how many source rows it may read, lowering that budget for each designation long enough to wrap.
 * A second pass then builds one four-row Table per page: a header block, a line table with running
 * totals, then either the signature block (last page) or a continuation note, and finally a footer
 * with the page number, print time and licence text. Header wording, signatory names and decimal
 * precision come from the global settings in varsGlobe, and number formats come from lesFonctions.
 * If anything throws, the error is shown in a message box and the partly built document is still
 * returned.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Controls;

namespace ComptaMat
{
    public partial class Import_Export
    {
        /// <summary>
        /// créer un document avec pagination auto
        /// </summary>
        /// <returns></returns>
        public System.Windows.Documents.FlowDocument documentImpressionEXPB(Image imgLogoS, string strType, string[] strInfoType, StackPanel spCorpsLigneType, string[] strTotOberv
            ,WrapPanel wpLesCachet,WrapPanel wpLesCachet2)
        {
            //principal document
            System.Windows.Documents.FlowDocument flwDocument = new System.Windows.Documents.FlowDocument();

            // All the building happens inside one try block, so a parse failure or an unexpected
            // control layout stops building at that point. Each page Table is attached to
            // flwDocument before its cells are filled, so after such a failure the returned
            // document still holds the finished pages and a partly built last page.
            try
            {
                flwDocument.Name = "flowDoc";
                flwDocument.FontFamily = new System.Windows.Media.FontFamily("Arial");
                flwDocument.FontSize = 11.5;
                // A column width wider than the 739-unit content keeps each page table in a single
                // column. Without it, the FlowDocument's automatic column width, which depends on
                // the font size, could split a page into narrow side-by-side columns.
                flwDocument.ColumnWidth = 850;
                flwDocument.MinPageHeight = 1120;
                flwDocument.Foreground = Brushes.Black;
                flwDocument.FontWeight = FontWeights.ExtraLight;

                //couleurs
                Label lblCouleHead = new Label { Background = Brushes.Gray };
                // None of these three labels is ever placed in the document. They only carry
                // brushes that are read later: gray for borders and header bands, CadetBlue for
                // title bands and signatory text, and lblCouleL1 for shading alternate line rows.
                // The first pass copies that shading from a row of the input panel.
                Label lblCouleHead2 = new Label { Background = Brushes.CadetBlue };
                Label lblCouleL1 = new Label();

                // lesF is used only through lesF.format. It receives a value's text and decim and
                // returns the format string passed to double.ToString for every quantity, accorded
                // amount and total printed below.
                lesFonctions lesF = new lesFonctions();
                // decim is parsed with int.Parse from a global setting. If that text is not an
                // integer, the method throws before any page exists, the catch reports it, and an
                // empty document comes back.
                int decim = int.Parse(varsGlobe._PrecisionDeci);

                // compt starts as the total number of row panels. The first pass subtracts each
                // filled row whose quantity is zero or negative, which leaves the number of rows
                // the second pass still has to consume: every row with an empty marker box and
                // every row with a positive quantity. Example: 5 rows, one with an empty marker,
                // one with quantity 0 and three positive gives compt = 4. The second pass then
                // subtracts 1 for the empty row and 3 for the printed ones, which ends the page
                // loop.
                int compt = spCorpsLigneType.Children.Count;
                // A page reads at most 20 source rows by default. The first pass lowers this
                // number while it meets long designations, because those print at double height.
                int cLigneMax = 20;
                // cLigneI serves two roles. In the first pass it counts rows whose marker box is
                // filled. After the reset it becomes the index of the next row panel to read, and
                // it carries over from one page to the next.
                int cLigneI = 0;
                int nPage = 0;

                //détermine la ligne du tableau sur la quelle il faut mettre successivement les
                //montant total et la pagination
                int[] p_i = new int[100];
                // itT is the index of the page budget the first pass is currently lowering. It
                // moves to the next entry whenever a budget reaches its floor or a 20-row boundary
                // is crossed.
                int itT = 0;

                //nb max
                int maxchar = 35;

                //nombre de lignes tableau
                for (int iT = 0; iT < 100; iT++)
                {
                    // Every page starts with a budget of 20 rows. Only entries the first pass
                    // touches end up lower, so pages after the last adjusted one read 20 rows
                    // each.
                    p_i[iT] = cLigneMax;
                }

                // The first pass renders nothing. It only works out the alternate row shading, how
                // many rows will be consumed (compt), and each page's row budget (p_i), which the
                // second pass reads by page number.
                foreach (Object mytxbxObjet in spCorpsLigneType.Children)
                {
                    WrapPanel wpLigneOperation = mytxbxObjet as WrapPanel;
                    // The row layout is fixed by position: Children[11] is a marker box whose text
                    // decides whether the row is filled, Children[1] is the article ComboBox and
                    // Children[4] is the quantity box. Each cast throws if a row panel is built
                    // differently, and the catch then ends the whole document.
                    TextBox txbxFin = (TextBox)wpLigneOperation.Children[11];

                    // This runs on every row visited while exactly one filled row has been
                    // counted, before the current row is counted. The last such row is the second
                    // filled row, so its background becomes the even-row shading. If only one row
                    // is filled, the last row in the panel supplies the shading. If none is
                    // filled, lblCouleL1 keeps no background.
                    if (cLigneI == 1)
                    {
                        lblCouleL1.Background = wpLigneOperation.Background;
                    }

                    if (!string.IsNullOrEmpty(txbxFin.Text))
                    {
                        txbxFin = (TextBox)wpLigneOperation.Children[4];
                        cLigneI++;
                        // double.Parse throws on empty or non-numeric quantity text. The message
                        // box is then shown before any page is built.
                        if (double.Parse(txbxFin.Text) > 0)
                        {
                            ComboBox cmbxArticle1 = (ComboBox)wpLigneOperation.Children[1];
                            if (cmbxArticle1.Text.Length > maxchar)
                            {
                                // A designation longer than 35 characters wraps to a 44-unit row
                                // instead of 22, so each one takes one row away from the current
                                // page's budget. Example: three long designations among the first
                                // 20 filled rows lower the budget 20 to 19, 18, 17, so p_i[0] = 17
                                // and page 1 reads 17 source rows.
                                cLigneMax--;
                                p_i[itT] = cLigneMax;

                                // The stored budget keeps its lowered value, and counting restarts
                                // at 20 for the next page. This happens when the budget has
                                // dropped to 10 (ten long rows on one page), or when the row just
                                // counted is the 20th, 40th and so on filled row, since a new page
                                // begins there anyway.
                                if (cLigneMax == 10 || cLigneI%20==0)
                                {
                                    cLigneMax = 20;
                                    itT++;
                                }
                            }
                        }
                        else
                        {
                            // A filled row with a quantity of zero or less is never printed. It is
                            // taken out of compt here, and the second pass skips it without
                            // touching compt again.
                            compt--;
                        }
                    }
                }

                //---------- !!
                #region

                cLigneI = 0;
                // Together with the reset of cLigneI just above, this restarts the walk from the
                // first row panel and the first page budget for the building pass.
                nPage = 0;

                // Both totals are declared outside the page loop. Each page's TOTAUX row therefore
                // shows running totals up to and including that page, not sums for that page
                // alone. Example: quantities 3 and 5 on page 1 print 8, and a quantity of 2 on
                // page 2 prints 10 there.
                double montTotalAccord = 0;
                double montTotal = 0;
                // Each iteration builds one printed page as its own Table. The loop ends once
                // compt shows that every printable row has been consumed. If no row is printable,
                // compt is already 0 and the document has no pages.
                while (compt > 0)
                {
                    Table lePageTable = new Table();
                    lePageTable.Margin = new Thickness(15, 0, 35, 0);

                    lePageTable.CellSpacing = 0;
                    // The table is added to the document before it is filled. Whatever has been
                    // built is therefore already part of the returned document if a later step
                    // throws.
                    flwDocument.Blocks.Add(lePageTable);

                    // The table gets 40 columns, and every cell added later spans all 40. Each of
                    // the four rows is thus a single full-width cell.
                    for (int iC = 0, j = 40; iC < j; iC++)
                    {
                        lePageTable.Columns.Add(new TableColumn());
                    }

                    TableRowGroup trg = new TableRowGroup();
                    lePageTable.RowGroups.Add(trg);

                    // The four rows have fixed roles: row 0 holds the header block, row 1 the line
                    // table with totals, row 2 the signature block (filled only on the last page),
                    // and row 3 the footer with the page number.
                    for (int iR = 0, j = 4; iR < j; iR++)
                    {
                        trg.Rows.Add(new TableRow());
                    }

                    //1-2  182                    
                    TableCell lignGlob = new TableCell();
                    // The header cell and its paragraphs are rebuilt on every page, so the logo,
                    // references, title and beneficiary block repeat at the top of each page.
                    lignGlob.ColumnSpan = 40;

                    //ligne info structure et code barre
                    Paragraph pParagraphe1 = new Paragraph();

                    //1
                    StackPanel stckInfo1Global = new StackPanel();
                    pParagraphe1.Inlines.Add(stckInfo1Global);

                    //1-1
                    WrapPanel wpInfos1 = new WrapPanel();
                    wpInfos1.Margin = new Thickness(0, 10, 0, 0);
                    stckInfo1Global.Children.Add(wpInfos1);

                    //entete structure
                    Label lblText = new Label();
                    bool QisEnteteS = false;

                    // A Source whose text starts with "pack" is a WPF application resource URI,
                    // not an image the user supplied. In that case heading text is printed at 18
                    // points in place of a logo. Both branches use a 500-wide element, which
                    // leaves 239 for the date column, for a total of 739.
                    if (imgLogoS.Source.ToString().Substring(0,4) != "pack")
                    {
                        //image
                        Image imgLogo = new Image();
                        imgLogo.Height = 90;
                        imgLogo.Source = imgLogoS.Source;

                        WrapPanel wpEntite2 = new WrapPanel();
                        wpEntite2.Width = 500;
                        wpEntite2.Children.Add(imgLogo);

                        //entete
                        wpInfos1.Children.Add(wpEntite2);

                        // The flag records that the logo took the heading's place. The block below
                        // then prints the uppercase _impEntet1 line above the other heading lines,
                        // so the heading text appears in both cases.
                        QisEnteteS = true;
                    }
                    else
                    {
                        lblText.FontSize = 18;
                        lblText.Width = 500;

                        //entete
                        lblText.Content = varsGlobe._impEntet1.ToUpper();
                        //entete
                        wpInfos1.Children.Add(lblText);

                        QisEnteteS = false;
                    }

                    //date
                    StackPanel stckInfo1 = new StackPanel();
                    lblText = new Label();
                    // strInfoType[1] is parsed as a date with the current culture and printed in
                    // short date form. Text that cannot be parsed throws and ends the document
                    // through the catch.
                    DateTime dt = DateTime.Parse(strInfoType[1]);
                    lblText.Content = "Date : " + dt.ToShortDateString();
                    lblText.Width = 239;
                    lblText.HorizontalContentAlignment = HorizontalAlignment.Right;
                    stckInfo1.Children.Add(lblText);

                    TextBlock lblTextB = new TextBlock();
                    lblTextB.Text = "---";
                    lblTextB.Foreground = Brushes.Gray;
                    lblTextB.TextWrapping = TextWrapping.Wrap;
                    lblTextB.Width = lblText.Width;
                    lblTextB.Padding = new Thickness(5, 25, 5, 1);
                    lblTextB.TextAlignment = TextAlignment.Right;
                    stckInfo1.Children.Add(lblTextB);

                    wpInfos1.Children.Add(stckInfo1);

                    //2
                    WrapPanel wpInfos2 = new WrapPanel();
                    stckInfo1Global.Children.Add(wpInfos2);

                    //2-1
                    StackPanel stckInfo1b = new StackPanel();
                    // The 469-wide heading column and the 270-wide reference box below add up to
                    // the same 739 width as the title band and the line table.
                    stckInfo1b.Width = 469;
                    
                    if(QisEnteteS == true){
                        lblText = new Label();
                        lblText.Content = varsGlobe._impEntet1.ToUpper();
                        lblText.Width = stckInfo1b.Width;
                        lblText.Padding = new Thickness(1, 2, 1, 2);
                        stckInfo1b.Children.Add(lblText);
                    }

                    //entete
                    lblText = new Label();
                    lblText.Content = varsGlobe._impEntet2;
                    lblText.Width = stckInfo1b.Width;
                    lblText.Padding = new Thickness(1, 2, 1, 2);
                    stckInfo1b.Children.Add(lblText);
                    //entete
                    lblText = new Label();
                    lblText.Content = varsGlobe._impEntet3;
                    lblText.Width = stckInfo1b.Width;
                    lblText.Padding = new Thickness(1, 2, 1, 2);
                    lblText.HorizontalContentAlignment = HorizontalAlignment.Left;
                    
                    stckInfo1b.Children.Add(lblText);
                    //entete
                    lblText = new Label();
                    lblText.Content = varsGlobe._impEntet4;
                    lblText.Width = stckInfo1b.Width;
                    lblText.Padding = new Thickness(1, 2, 1, 2);
                    lblText.HorizontalContentAlignment = HorizontalAlignment.Left;
                    
                    stckInfo1b.Children.Add(lblText);
                    //entete
                    lblText = new Label();
                    lblText.Content = varsGlobe._impEntet5;
                    lblText.Width = stckInfo1b.Width;
                    lblText.Padding = new Thickness(1, 2, 1, 2);
                    lblText.HorizontalContentAlignment = HorizontalAlignment.Left;
                    stckInfo1b.Children.Add(lblText);

                    wpInfos2.Children.Add(stckInfo1b);

                    //2-2
                    Border brdTotal = new Border();
                    brdTotal.Width = 270;
                    brdTotal.BorderBrush = lblCouleHead.Background;
                    brdTotal.BorderThickness = new Thickness(1);

                    StackPanel stckInfo2 = new StackPanel();
                    stckInfo2.Width=brdTotal.Width;
                    stckInfo2.HorizontalAlignment = HorizontalAlignment.Center;

                        //entete
                    lblText = new Label();
                    lblText.Content = "REFERENCE";
                    lblText.Background = lblCouleHead2.Background;
                    lblText.BorderBrush = Brushes.LightGray;
                    lblText.BorderThickness = new Thickness(1);
                    lblText.Margin = new Thickness(1);
                    lblText.Foreground = Brushes.White;
                    lblText.Width = stckInfo2.Width - 4;
                    lblText.Padding = new Thickness(5, 1, 5, 1);
                    lblText.HorizontalContentAlignment = HorizontalAlignment.Center;
                    stckInfo2.Children.Add(lblText);
                        
                        //1
                    WrapPanel wpTabRef = new WrapPanel();
                        //lbl
                    lblText = new Label();
                    lblText.Content = "Emis par :";
                    lblText.Foreground = Brushes.Gray;
                    lblText.Width = 80;
                    lblText.Padding = new Thickness(5, 1, 5, 1);
                    lblText.HorizontalContentAlignment = HorizontalAlignment.Right;
                    wpTabRef.Children.Add(lblText);
                        //txbx
                    lblText = new Label();
                    // The "Emis par" value comes from strInfoType[5], and the "Statut" value below
                    // comes from strInfoType[2]. Both are shown in the CadetBlue of the title
                    // band.
                    lblText.Content = strInfoType[5];
                    lblText.Width = 185;
                    lblText.Padding = new Thickness(1, 1, 5, 1);
                    lblText.BorderBrush = Brushes.LightGray;
                    lblText.Foreground = lblCouleHead2.Background;
                    lblText.BorderThickness = new Thickness(0,0,0,1);
                    wpTabRef.Children.Add(lblText);
                    stckInfo2.Children.Add(wpTabRef);

                        //2
                    wpTabRef = new WrapPanel();
                        //lbl
                    lblText = new Label();
                    lblText.Content = "Statut :";
                    lblText.Foreground = Brushes.Gray;
                    lblText.Width = 80;
                    lblText.Padding = new Thickness(5, 1, 5, 1);
                    lblText.HorizontalContentAlignment = HorizontalAlignment.Right;
                    wpTabRef.Children.Add(lblText);
                        //txbx
                    lblText = new Label();
                    lblText.Content = strInfoType[2];
                    lblText.Width = 185;
                    lblText.Padding = new Thickness(1, 1, 5, 1);
                    lblText.BorderBrush = Brushes.LightGray;
                    lblText.Foreground = lblCouleHead2.Background;
                    lblText.BorderThickness = new Thickness(0, 0, 0, 1);
                    wpTabRef.Children.Add(lblText);
                    stckInfo2.Children.Add(wpTabRef);

                        //3
                    wpTabRef = new WrapPanel();
                    //lbl
                    lblText = new Label();
                    lblText.Content = "Info+";
                    lblText.Foreground = Brushes.Gray;
                    lblText.Width = 80;
                    lblText.Padding = new Thickness(5, 1, 5, 1);
                    lblText.HorizontalContentAlignment = HorizontalAlignment.Right;
                    wpTabRef.Children.Add(lblText);
                    //txbx
                    lblText = new Label();
                    // Both "Info+" lines are always printed with empty values. They only keep the
                    // reference box at a fixed height.
                    lblText.Content = "";
                    lblText.Width = 185;
                    lblText.Padding = new Thickness(1, 1, 5, 1);
                    lblText.BorderBrush = Brushes.LightGray;
                    lblText.Foreground = lblCouleHead2.Background;
                    lblText.BorderThickness = new Thickness(0, 0, 0, 1);
                    wpTabRef.Children.Add(lblText);
                    stckInfo2.Children.Add(wpTabRef);

                        //4
                    wpTabRef = new WrapPanel();
                    wpTabRef.Margin = new Thickness(0, 0, 0, 2);
                    //lbl
                    lblText = new Label();
                    lblText.Content = "Info+";
                    lblText.Foreground = Brushes.Gray;
                    lblText.Width = 80;
                    lblText.Padding = new Thickness(5, 1, 5, 1);
                    lblText.HorizontalContentAlignment = HorizontalAlignment.Right;
                    wpTabRef.Children.Add(lblText);
                    //txbx
                    lblText = new Label();
                    lblText.Content = "";
                    lblText.Width = 185;
                    lblText.Padding = new Thickness(1, 1, 5, 1);
                    lblText.BorderBrush = Brushes.LightGray;
                    lblText.Foreground = lblCouleHead2.Background;
                    lblText.BorderThickness = new Thickness(0, 0, 0, 1);
                    wpTabRef.Children.Add(lblText);
                    stckInfo2.Children.Add(wpTabRef);


                    brdTotal.Child = stckInfo2;

                    wpInfos2.Children.Add(brdTotal);

                    //3
                    WrapPanel wpInfos3 = new WrapPanel();
                    wpInfos3.Background = lblCouleHead2.Background;
                    wpInfos3.Margin = new Thickness(0, 5, 0, 0);
                    lblText = new Label();
                    // The title band prints strType in uppercase and, below it, "N°" followed by
                    // strInfoType[0], each 739 wide on a CadetBlue background.
                    lblText.Width = 739;
                    lblText.HorizontalContentAlignment = HorizontalAlignment.Center;
                    lblText.FontSize = 20;

                    lblText.Content = strType.ToUpper();

                    lblText.Padding = new Thickness(2);
                    lblText.Foreground = Brushes.White;
                    wpInfos3.Children.Add(lblText);
                    lblText = new Label();
                    lblText.Width = 739;
                    lblText.HorizontalContentAlignment = HorizontalAlignment.Center;
                    string strId = strInfoType[0];
                    lblText.Content = "N°" + strId;
                    lblText.Foreground = Brushes.White;
                    lblText.Padding = new Thickness(0);
                    wpInfos3.Children.Add(lblText);

                    stckInfo1Global.Children.Add(wpInfos3);

                    //infos beneficiaire
                    Paragraph pParagraphe2 = new Paragraph();
                    pParagraphe2.Margin = new Thickness(0, 5, 0, 0);

                    WrapPanel wpInfos4 = new WrapPanel();
                    
                    pParagraphe2.Inlines.Add(wpInfos4);

                    //1
                    Border brdInfo1 = new Border();

                    // The result box (365), its 4-unit right margin and the beneficiary box (370)
                    // together fill the 739 width.
                    brdInfo1.Width = 365;
                    brdInfo1.Margin = new Thickness(0, 0, 4, 0);
                    brdInfo1.BorderBrush = lblCouleHead.Background;
                    brdInfo1.BorderThickness = new Thickness(1);

                    StackPanel stckInfo3 = new StackPanel();
                    stckInfo3.Width=brdInfo1.Width;
                    stckInfo3.HorizontalAlignment = HorizontalAlignment.Center;

                    //entete
                    lblText = new Label();
                    lblText.Content = "RESULTAT";
                    lblText.Background = Brushes.LightGray;
                    lblText.BorderBrush = lblCouleHead2.Background;
                    lblText.BorderThickness = new Thickness(1);
                    lblText.Margin = new Thickness(1);
                    lblText.Width = stckInfo3.Width - 4;
                    lblText.Padding = new Thickness(5, 1, 5, 1);
                    stckInfo3.Children.Add(lblText);

                    lblTextB = new TextBlock();
                    // The RESULTAT box shows strInfoType[3] as wrapping text, so a long value
                    // makes this header block taller on every page.
                    lblTextB.Text = strInfoType[3];
                    lblTextB.TextWrapping = TextWrapping.Wrap;
                    lblTextB.Width = stckInfo3.Width;
                    lblTextB.Padding = new Thickness(5, 1, 5, 1);
                    stckInfo3.Children.Add(lblTextB);

                    //2
                    Border brdInfo2 = new Border();

                    brdInfo2.Width =370;
                    brdInfo2.Margin = new Thickness(0);
                    brdInfo2.BorderBrush = lblCouleHead.Background;
                    brdInfo2.BorderThickness = new Thickness(1);

                    StackPanel stckInfo4 = new StackPanel();
                    stckInfo4.Width=brdInfo2.Width;
                    stckInfo4.HorizontalAlignment = HorizontalAlignment.Center;

                    //entete
                    lblText = new Label();
                    lblText.Content = "BENEFICIAIRE";
                    lblText.Background = Brushes.LightGray;
                    lblText.BorderBrush = lblCouleHead2.Background;
                    lblText.BorderThickness = new Thickness(1);
                    lblText.Margin = new Thickness(1);
                    lblText.Width = stckInfo4.Width - 4;
                    lblText.Padding = new Thickness(5, 1, 5, 1);
                    stckInfo4.Children.Add(lblText);

                    lblText = new Label();
                    // The beneficiary's first line joins strInfoType[10] and strInfoType[9] with a
                    // bar.
                    lblText.Content = strInfoType[10]+" | "+ strInfoType[9];
                    lblText.Margin = new Thickness(1);
                    lblText.Width = stckInfo4.Width -6;
                    lblText.Padding = new Thickness(5, 1, 5, 1);
                    lblText.BorderBrush = Brushes.LightGray;
                    lblText.BorderThickness = new Thickness(0, 0, 0, 1);
                    lblText.HorizontalContentAlignment = HorizontalAlignment.Left;
                    stckInfo4.Children.Add(lblText);

                    lblText = new Label();
                    // The next three lines depend on strInfoType[7] and strInfoType[14]. If [7] is
                    // set, they are [7], then the BP/Email line, then the TEL line. If only [14]
                    // is set, [14] takes the first place and the other two stay the same. If both
                    // are empty, the BP/Email line moves up to first place, TEL to second, and
                    // [20] with [22] fill the third.
                    lblText.Content = string.IsNullOrEmpty(strInfoType[7]) ? 
                        string.IsNullOrEmpty(strInfoType[14])
                        ? "BP : " + strInfoType[11] + " " + strInfoType[12] +" | Email "+strInfoType[19]
                        : strInfoType[14]
                        : strInfoType[7];
                    lblText.Margin = new Thickness(1);
                    lblText.Width = stckInfo4.Width - 6;
                    lblText.Padding = new Thickness(5, 1, 5, 1);
                    lblText.BorderBrush = Brushes.LightGray;
                    lblText.BorderThickness = new Thickness(0, 0, 0, 1);
                    lblText.HorizontalContentAlignment = HorizontalAlignment.Left;
                    lblText.Foreground = lblCouleHead.Background;
                    stckInfo4.Children.Add(lblText);

                    lblText = new Label();

                    // This line shows the TEL line only when both [7] and [14] are empty, matching
                    // the case where the line above already holds BP/Email. Otherwise it shows
                    // BP/Email.
                    lblText.Content = string.IsNullOrEmpty(strInfoType[7]) 
                        && string.IsNullOrEmpty(strInfoType[14])
                        ? "TEL : " + strInfoType[15] + " | " + strInfoType[16] + " | " + strInfoType[17] + " | " + strInfoType[18]
                        : "BP : " + strInfoType[11] + " " + strInfoType[12] +" | Email "+strInfoType[19]
                        ;
                    lblText.Margin = new Thickness(1);
                    lblText.Width = stckInfo4.Width - 6;
                    lblText.Padding = new Thickness(5, 1, 5, 1);
                    lblText.BorderBrush = Brushes.LightGray;
                    lblText.BorderThickness = new Thickness(0, 0, 0, 1);
                    lblText.HorizontalContentAlignment = HorizontalAlignment.Left;
                    lblText.Foreground = lblCouleHead.Background;
                    stckInfo4.Children.Add(lblText);

                    lblText = new Label();
                    // The third contact line shows [20] and [22] when both [7] and [14] are empty,
                    // and the TEL line otherwise. Each case thus prints the BP/Email and TEL lines
                    // exactly once.
                    lblText.Content = string.IsNullOrEmpty(strInfoType[7])
                        && string.IsNullOrEmpty(strInfoType[14])
                        ? strInfoType[20] +" "+ strInfoType[22]
                        : "TEL : " + strInfoType[15] + " | " + strInfoType[16] + " | " + strInfoType[17] + " | " + strInfoType[18];

                    lblText.Margin = new Thickness(1);
                    lblText.Width = stckInfo4.Width - 6;
                    lblText.Padding = new Thickness(5, 1, 5, 1);
                    lblText.BorderBrush = Brushes.LightGray;
                    lblText.BorderThickness = new Thickness(0, 0, 0, 1);
                    lblText.HorizontalContentAlignment = HorizontalAlignment.Left;
                    lblText.Foreground = lblCouleHead.Background;
                    
                    stckInfo4.Children.Add(lblText);

                    brdInfo1.Child = stckInfo3;
                    brdInfo2.Child = stckInfo4;

                    wpInfos4.Children.Add(brdInfo1);
                    wpInfos4.Children.Add(brdInfo2);

                    //titre colonne
                    lignGlob.Blocks.Add(pParagraphe1);
                    lignGlob.Blocks.Add(pParagraphe2);

                    //ajout Ligne dans le tableau
                    trg.Rows[0].Cells.Add(lignGlob);

                    #endregion  ///

                    //3
                    TableCell lignGlob2 = new TableCell();
                    lignGlob2.ColumnSpan = 40;
                    lignGlob2.Padding = new Thickness(0,5,0,0);
                    lignGlob2.BorderBrush = lblCouleHead.Background;
                    lignGlob2.BorderThickness = new Thickness(0);

                    Paragraph pParagraphe3 = new Paragraph();
                    pParagraphe3.Background = lblCouleHead.Background;

                    // The seven header widths are 25, 200, 110, 70, 130, 70 and 134, which sum to
                    // 739. Each data cell and each totals cell copies its width from these labels,
                    // so the columns line up down the page.
                    Label lblEntete1 = new Label();
                    lblEntete1.Content = "N°";
                    lblEntete1.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lblEntete1.BorderBrush = lblCouleHead.Background;
                    lblEntete1.Foreground = Brushes.White;
                    lblEntete1.BorderThickness = new Thickness(1, 0, 1, 0);
                    lblEntete1.Width = 25;
                    pParagraphe3.Inlines.Add(lblEntete1);

                    Label lblEntete2 = new Label();
                    lblEntete2.Content = "DESIGNATION";
                    lblEntete2.BorderBrush = Brushes.LightGray;
                    lblEntete2.Foreground = lblEntete1.Foreground;
                    lblEntete2.BorderThickness = new Thickness(0, 0, 1, 0);
                    lblEntete2.Width = 200;
                    pParagraphe3.Inlines.Add(lblEntete2);

                    Label lblEntete3 = new Label();
                    lblEntete3.Content = "MOTIF";
                    lblEntete3.BorderBrush = Brushes.LightGray;
                    lblEntete3.Foreground = lblEntete1.Foreground;
                    lblEntete3.BorderThickness = new Thickness(0, 0, 1, 0);
                    lblEntete3.Width = 110;
                    pParagraphe3.Inlines.Add(lblEntete3);

                    Label lblEntete4 = new Label();
                    lblEntete4.Content = "QUANTITE";
                    lblEntete4.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lblEntete4.BorderBrush = Brushes.LightGray;
                    lblEntete4.Foreground = lblEntete1.Foreground;
                    lblEntete4.BorderThickness = new Thickness(0, 0, 1, 0);
                    lblEntete4.Width = 70;
                    pParagraphe3.Inlines.Add(lblEntete4);

                    Label lblEntete5 = new Label();
                    lblEntete5.Content = "BENEF. FINAL";
                    lblEntete5.BorderBrush = Brushes.LightGray;
                    lblEntete5.Foreground = lblEntete1.Foreground;
                    lblEntete5.BorderThickness = new Thickness(0, 0, 1, 0);
                    lblEntete5.Width = 130;
                    pParagraphe3.Inlines.Add(lblEntete5);

                    Label lblEntete6 = new Label();
                    lblEntete6.Content = "ACCORD.";
                    lblEntete6.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lblEntete6.BorderBrush = Brushes.LightGray;
                    lblEntete6.Foreground = lblEntete1.Foreground;
                    lblEntete6.BorderThickness = new Thickness(0, 0, 1, 0);
                    lblEntete6.Width = 70;
                    pParagraphe3.Inlines.Add(lblEntete6);

                    Label lblEntete7 = new Label();
                    lblEntete7.Content = "OBSERVATIONS";
                    lblEntete7.BorderBrush = lblCouleHead.Background;
                    lblEntete7.Foreground = lblEntete1.Foreground;
                    lblEntete7.BorderThickness = new Thickness(0, 0, 1, 0);
                    lblEntete7.Width = 134;
                    pParagraphe3.Inlines.Add(lblEntete7);

                    lignGlob2.Blocks.Add(pParagraphe3);
                    
                    // numberligne counts the paragraphs placed on this page, starting at 1. It
                    // drives the alternate shading and the element names, and it restarts on every
                    // page.
                    int numberligne = 1;
                    double montLigne = 0;
                    double montUnit = 0;

                    #region

                    // The loop reads up to this page's budget of source rows. Empty-marker rows
                    // and zero-quantity rows also use up an iteration, so a page can print fewer
                    // lines than its budget.
                    for (int i = 0; i < p_i[nPage]; i++)
                    {
                        // The loop stops early once every printable row has been consumed, so a
                        // budget larger than the rows left never reads past the last needed row.
                        if (compt <= 0)
                        {
                            break;
                        }
                        // Rows are read by position from cLigneI. That index continues from where
                        // the previous page stopped, so no row is read twice.
                        WrapPanel wpLigneOperation = spCorpsLigneType.Children[cLigneI] as WrapPanel;
                        TextBox txbxFin = (TextBox)wpLigneOperation.Children[11];

                        if (!string.IsNullOrEmpty(txbxFin.Text))
                        {
                            txbxFin = (TextBox)wpLigneOperation.Children[4];

                            montLigne = double.Parse(txbxFin.Text);

                            // Rows with zero or negative quantity are skipped here without
                            // touching compt, because the first pass has already subtracted them.
                            if (montLigne > 0)
                            {
                                Paragraph pLigneO = new Paragraph();
                                pLigneO.Name = "_ligneOp" + numberligne;

                                //couleur de la ligne selon la couleur du fond
                                pLigneO.Background = (numberligne % 2 == 0) ? lblCouleL1.Background : Brushes.Transparent;
                                pLigneO.Margin = new Thickness(0, 0, 0.5, 0);

                                ComboBox cmbxArticle1 = (ComboBox)wpLigneOperation.Children[1];

                                TextBox txbx = new TextBox();
                                txbx.Name = "_entete2L" + numberligne;
                                txbx.Text = cmbxArticle1.Text;
                                txbx.Width = lblEntete2.Width;
                                txbx.BorderBrush = lblCouleHead.Background;
                                txbx.BorderThickness = lblEntete2.BorderThickness;
                                txbx.Background = Brushes.Transparent;
                                // The 35-character test is the same one the first pass used to
                                // lower page budgets. A long designation makes the row 44 high and
                                // wrapping, and every other cell in the row copies that height so
                                // the row stays level.
                                txbx.TextWrapping = txbx.Text.Length > maxchar ? TextWrapping.Wrap : TextWrapping.NoWrap;
                                
                                txbx.Height = txbx.Text.Length > maxchar ? 44 : 22;
                                
                                txbx.VerticalContentAlignment = VerticalAlignment.Center;

                                TextBox txbxL = new TextBox();
                                txbxL.Name = "_entete1L" + numberligne;
                                // The N° column prints the row's 1-based position in the input
                                // panel, not the printed line count. Skipped rows therefore leave
                                // gaps in the numbering.
                                txbxL.Text = (cLigneI + 1).ToString();
                                txbxL.Width = lblEntete1.Width;
                                txbxL.BorderBrush = lblEntete1.BorderBrush;
                                txbxL.BorderThickness = lblEntete1.BorderThickness;
                                txbxL.HorizontalContentAlignment = lblEntete1.HorizontalContentAlignment;
                                txbxL.Background = Brushes.Transparent;
                                txbxL.Height = txbx.Height;
                                txbxL.TextWrapping = txbx.TextWrapping;
                                txbxL.VerticalContentAlignment = txbx.VerticalContentAlignment;

                                pLigneO.Inlines.Add(txbxL);
                                pLigneO.Inlines.Add(txbx);

                                txbxFin = (TextBox)wpLigneOperation.Children[5];

                                TextBox lblText1 = new TextBox();
                                lblText1.Name = "_entete3L" + numberligne;
                                lblText1.Text = txbxFin.Text;
                                lblText1.Width = lblEntete3.Width;
                                lblText1.BorderBrush = lblCouleHead.Background;
                                lblText1.BorderThickness = lblEntete3.BorderThickness;
                                lblText1.HorizontalContentAlignment = lblEntete3.HorizontalContentAlignment;
                                lblText1.Background = Brushes.Transparent;
                                lblText1.Height = txbx.Height;
                                lblText1.TextWrapping = txbx.TextWrapping;
                                lblText1.VerticalContentAlignment = txbx.VerticalContentAlignment;
                                pLigneO.Inlines.Add(lblText1);

                                TextBox lblText2 = new TextBox();
                                lblText2.Name = "_entete4L" + numberligne;

                                // The QUANTITE cell shows Children[4] formatted through
                                // lesF.format with decim. The same value is added to the running
                                // quantity total.
                                lblText2.Text = montLigne.ToString(lesF.format(montLigne.ToString(), decim));

                                montTotal += montLigne;
                                lblText2.Width = lblEntete4.Width;
                                lblText2.BorderBrush = lblCouleHead.Background;
                                lblText2.BorderThickness = lblEntete4.BorderThickness;
                                lblText2.HorizontalContentAlignment = lblEntete4.HorizontalContentAlignment;
                                lblText2.Background = Brushes.Transparent;
                                lblText2.Height = txbx.Height;
                                lblText2.TextWrapping = txbx.TextWrapping;
                                lblText2.VerticalContentAlignment = txbx.VerticalContentAlignment;
                                pLigneO.Inlines.Add(lblText2);

                                txbxFin = (TextBox)wpLigneOperation.Children[6];

                                TextBox lblText3 = new TextBox();
                                lblText3.Name = "_entete5L" + numberligne;
                                lblText3.Text = txbxFin.Text;
                                lblText3.Width = lblEntete5.Width;
                                lblText3.BorderBrush = lblCouleHead.Background;
                                lblText3.BorderThickness = lblEntete5.BorderThickness;
                                lblText3.HorizontalContentAlignment = lblEntete5.HorizontalContentAlignment;
                                lblText3.Background = Brushes.Transparent;
                                lblText3.Height = txbx.Height;
                                lblText3.TextWrapping = txbx.TextWrapping;
                                lblText3.VerticalContentAlignment = txbx.VerticalContentAlignment;
                                pLigneO.Inlines.Add(lblText3);

                                txbxFin = (TextBox)wpLigneOperation.Children[7];
                                // The ACCORD value comes from Children[7] and is parsed with
                                // double.Parse. Non-numeric text there throws, even though the
                                // first pass never checked this box.
                                montUnit = double.Parse(txbxFin.Text);

                                TextBox lblText4 = new TextBox();
                                lblText4.Name = "_entete6" + numberligne;
                                lblText4.Text = montUnit.ToString(lesF.format(montUnit.ToString(), decim));
                                // Accorded amounts build up across pages in montTotalAccord. The
                                // last page prints that sum again in the closing sentence of the
                                // signature block.
                                montTotalAccord += montUnit;
                                lblText4.Width = lblEntete6.Width;
                                lblText4.BorderBrush = lblCouleHead.Background;
                                lblText4.BorderThickness = lblEntete6.BorderThickness;
                                lblText4.HorizontalContentAlignment = lblEntete6.HorizontalContentAlignment;
                                lblText4.Background = Brushes.Transparent;
                                lblText4.Height = txbx.Height;
                                lblText4.TextWrapping = txbx.TextWrapping;
                                lblText4.VerticalContentAlignment = txbx.VerticalContentAlignment;
                                pLigneO.Inlines.Add(lblText4);

                                txbxFin = (TextBox)wpLigneOperation.Children[8];

                                TextBox lblText5 = new TextBox();
                                lblText5.Name = "_entete7" + numberligne;
                                lblText5.Text = txbxFin.Text;
                                lblText5.Width = lblEntete7.Width;
                                lblText5.BorderBrush = lblCouleHead.Background;
                                lblText5.BorderThickness = lblEntete7.BorderThickness;
                                lblText5.HorizontalContentAlignment = lblEntete7.HorizontalContentAlignment;
                                lblText5.Background = Brushes.Transparent;
                                lblText5.Height = txbx.Height;
                                lblText5.TextWrapping = txbx.TextWrapping;
                                lblText5.VerticalContentAlignment = txbx.VerticalContentAlignment;
                                pLigneO.Inlines.Add(lblText5);

                                lignGlob2.Blocks.Add(pLigneO);

                                numberligne++;
                                // Only printed rows and empty-marker rows reduce compt. This keeps
                                // compt in step with the count made by the first pass.
                                compt--;
                            }
                        }
                        else
                        {
                            compt--;
                        }

                        // The index always moves forward, whether the row was printed, skipped or
                        // empty. Each source row is read exactly once across all pages.
                        cLigneI++;
                    }

                    #endregion

                    Paragraph pLigneO2 = new Paragraph();
                    pLigneO2.Name = "_ligneOp" + numberligne;

                    lblText = new Label();
                    // This 1-unit-high label with a border serves as a horizontal rule across the
                    // full 739 width, between the last line and the totals.
                    lblText.Width = 739;
                    lblText.Height = 1;
                    lblText.BorderBrush = lblCouleHead.Background;
                    lblText.BorderThickness = new Thickness(1);

                    pLigneO2.Inlines.Add(lblText);
                    lignGlob2.Blocks.Add(pLigneO2);

                    numberligne += 1;

                    Paragraph pLigneO3 = new Paragraph();
                    pLigneO3.Name = "_ligneOp" + numberligne;

                    lblText = new Label();
                    lblText.BorderBrush = lblCouleHead.Background;
                    lblText.Background = lblCouleHead.Background;
                    lblText.BorderThickness = new Thickness(1, 0, 0, 0);
                    lblText.Width = 25;
                    pLigneO3.Inlines.Add(lblText);

                    lblText = new Label();
                    lblText.Content = "TOTAUX : ";
                    lblText.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lblText.BorderBrush = lblCouleHead.Background;
                    lblText.BorderThickness = new Thickness(0, 0, 1, 0);
                    // The "TOTAUX :" caption spans the DESIGNATION and MOTIF widths (200 + 110 =
                    // 310). After the 25-wide blank cell, the totals land under QUANTITE and
                    // ACCORD.
                    lblText.Width = lblEntete2.Width + lblEntete3.Width;
                    pLigneO3.Inlines.Add(lblText);

                    lblText = new Label();
                    // Both totals printed here are running sums, so on the last page they equal
                    // the grand totals.
                    lblText.Content = montTotal.ToString(lesF.format(montTotal.ToString(), decim));
                    lblText.HorizontalContentAlignment = lblEntete4.HorizontalContentAlignment;
                    lblText.BorderBrush = lblCouleHead.Background;
                    lblText.BorderThickness = new Thickness(0, 0, 1, 0);
                    lblText.Width = lblEntete4.Width;
                    pLigneO3.Inlines.Add(lblText);

                    lblText = new Label();
                    lblText.Content = "--";
                    lblText.HorizontalContentAlignment = lblEntete5.HorizontalContentAlignment;
                    lblText.BorderBrush = lblCouleHead.Background;
                    lblText.BorderThickness = new Thickness(0, 0, 1, 0);
                    lblText.Width = lblEntete5.Width;
                    pLigneO3.Inlines.Add(lblText);

                    lblText = new Label();
                    lblText.Content = montTotalAccord.ToString(lesF.format(montTotalAccord.ToString(), decim));
                    lblText.HorizontalContentAlignment = lblEntete6.HorizontalContentAlignment;
                    lblText.BorderBrush = lblCouleHead.Background;
                    lblText.BorderThickness = new Thickness(0, 0, 1, 0);
                    lblText.Width = lblEntete6.Width;
                    pLigneO3.Inlines.Add(lblText);

                    lblText = new Label();
                    lblText.Content = "--";
                    lblText.HorizontalContentAlignment = lblEntete7.HorizontalContentAlignment;
                    lblText.BorderBrush = lblCouleHead.Background;
                    lblText.BorderThickness = new Thickness(0, 0, 1, 0);
                    lblText.Width = lblEntete7.Width;
                    pLigneO3.Inlines.Add(lblText);

                    lignGlob2.Blocks.Add(pLigneO3);

                    numberligne++;
                    Paragraph pLigneO4 = new Paragraph();
                    pLigneO4.Name = "_ligneOp" + numberligne;

                    lblText = new Label();
                    lblText.Width = 739;
                    lblText.Height = 1;
                    lblText.BorderBrush = lblCouleHead.Background;
                    lblText.BorderThickness = new Thickness(1);

                    pLigneO4.Inlines.Add(lblText);


                    // compt reaching zero means this page holds the last printable row. Only then
                    // is the signature block built into row 2. Every earlier page leaves row 2
                    // empty and ends with a continuation note.
                    if (compt <= 0)
                    {
                        lignGlob2.Blocks.Add(pLigneO4);

                        //nouveau tableau2 avec titre en bas
                        trg.Rows[1].Cells.Add(lignGlob2);
                        // The line table goes into row 1 first, so the signature block below
                        // follows the last totals row directly.
                        numberligne++;

                        #region sans-le-bas

                        TableCell EpHeadLigneGrpNewRCell = new TableCell();
                        EpHeadLigneGrpNewRCell.ColumnSpan = 40;
                        EpHeadLigneGrpNewRCell.Padding = new Thickness(0, 0, 0, 0);

                        EpHeadLigneGrpNewRCell.BorderBrush = lblCouleHead.Background;
                        // The signature cell has borders on the left, right and bottom only, which
                        // closes the frame under the line table.
                        EpHeadLigneGrpNewRCell.BorderThickness = new Thickness(1, 0, 1, 1);

                        Paragraph pLigneO5 = new Paragraph();
                        pLigneO5.Name = "_ligneOp" + numberligne;

                        //arrêté
                        WrapPanel wpListaVerfi = new WrapPanel();

                        lblText = new Label();
                        lblText.HorizontalContentAlignment = HorizontalAlignment.Right;
                        lblText.Width = 145;
                        lblText.Content = "Arrêté le présent besoin à :";
                        lblText.Foreground = Brushes.Gray;
                        lblText.Padding = new Thickness(1, 10, 3, 1);
                        wpListaVerfi.Children.Add(lblText);

                        lblText = new Label();
                        lblText.Width = 590;
                        // The closing sentence repeats the final accorded total, formatted like
                        // the other amounts, followed by the word "articles".
                        lblText.Content = montTotalAccord.ToString(lesF.format(montTotalAccord.ToString(), decim)) + " articles";
                        lblText.BorderBrush = Brushes.LightGray;
                        lblText.BorderThickness = new Thickness(0, 0, 0, 1);
                        lblText.Padding = new Thickness(1, 10, 1, 1);
                        wpListaVerfi.Children.Add(lblText);

                        pLigneO5.Inlines.Add(wpListaVerfi);

                        //signatures
                        WrapPanel wpList1a = new WrapPanel();
                        wpList1a.Margin = new Thickness(0, 10, 0, 0);

                        StackPanel stck1a = new StackPanel();

                        //signature 1
                        WrapPanel wpList1aAA = new WrapPanel();
                        // Each signature slot is as wide as one of the boxes above (365 or 370),
                        // split equally between the text column and a 90-high stamp box.
                        wpList1aAA.Width = stckInfo3.Width;

                        StackPanel stck1aAA = new StackPanel();
                        stck1aAA.Width = wpList1aAA.Width / 2;

                        lblText = new Label();
                        lblText.Width = stck1aAA.Width;
                        lblText.Content = "A " + varsGlobe._VilleStruc + " le ..................................";
                        lblText.Foreground = Brushes.Gray;
                        lblText.HorizontalContentAlignment = HorizontalAlignment.Right;
                        stck1aAA.Children.Add(lblText);

                        lblText = new Label();
                        lblText.Width = stck1aAA.Width;
                        lblText.Content = "Le responsable bénéficiaire";
                        lblText.Foreground = lblCouleHead2.Background;
                        lblText.HorizontalContentAlignment = HorizontalAlignment.Right;
                        stck1aAA.Children.Add(lblText);

                        lblText = new Label();
                        lblText.Width = stck1aAA.Width;
                        // The first signatory's name comes from strInfoType[21]. When it is empty,
                        // a dotted "Nom :" line is printed so the name can be filled in by hand.
                        lblText.Content = string.IsNullOrEmpty(strInfoType[21]) ? "Nom : ..........................................." : strInfoType[21];
                        lblText.Foreground = lblCouleHead2.Background;
                        lblText.HorizontalContentAlignment = HorizontalAlignment.Right;
                        lblText.Padding = new Thickness(0, 0, 5, 0);
                        stck1aAA.Children.Add(lblText);

                        wpList1aAA.Children.Add(stck1aAA);

                        Border brdBis1 = new Border();
                        // The stamp is found by position: a WrapPanel child of the stamp panel,
                        // its second child (a Border), that Border's StackPanel, and the first
                        // child of that StackPanel (an Image). If any step does not match this
                        // shape, a null dereference throws and the catch ends the document.
                        WrapPanel wpCachet = wpLesCachet.Children[0] as WrapPanel;
                        Border brdCachet = wpCachet.Children[1] as Border;
                        StackPanel stckCachet = brdCachet.Child as StackPanel;
                        Image imgCachet = stckCachet.Children[0] as Image;

                        brdBis1.Margin = new Thickness(0, 1, 0, 1);
                        brdBis1.Width = wpList1aAA.Width / 2;
                        brdBis1.Height = 90;
                        // The stamp is copied only when its Source is set and is not an
                        // application pack resource. Otherwise the 90-high box stays empty,
                        // leaving room for a handwritten signature or stamp.
                        if (imgCachet.Source != null && !imgCachet.Source.ToString().StartsWith("pack"))
                        {
                            Image imgLogo = new Image();
                            imgLogo.Height = 75;
                            imgLogo.Source = imgCachet.Source;
                            brdBis1.Child = imgLogo;
                        }

                        wpList1aAA.Children.Add(brdBis1);
                        stck1a.Children.Add(wpList1aAA);

                        //minin séparateur
                        lblText = new Label();
                        lblText.Height = 1;
                        lblText.BorderThickness = new Thickness(1);
                        lblText.BorderBrush = Brushes.Gray;
                        lblText.Margin = new Thickness(10, 0, 10, 0);
                        stck1a.Children.Add(lblText);

                        //signature 2
                        WrapPanel wpList2aAA = new WrapPanel();
                        wpList2aAA.Width = stckInfo3.Width;

                        StackPanel stck2aAA = new StackPanel();
                        stck2aAA.Width = wpList2aAA.Width / 2;

                        lblText = new Label();
                        lblText.Width = stck2aAA.Width;
                        lblText.Content = "A " + varsGlobe._VilleStruc + " le ..................................";
                        lblText.Foreground = Brushes.Gray;
                        lblText.HorizontalContentAlignment = HorizontalAlignment.Right;
                        stck2aAA.Children.Add(lblText);

                        lblText = new Label();
                        lblText.Width = stck2aAA.Width;
                        lblText.Content = "L'ordonnateur des matières";
                        lblText.Foreground = lblCouleHead2.Background;
                        lblText.HorizontalContentAlignment = HorizontalAlignment.Right;
                        stck2aAA.Children.Add(lblText);

                        lblText = new Label();
                        lblText.Width = stck2aAA.Width;
                        // The second and fourth signatories show the names and titles held in the
                        // global approver settings, joined by a bar.
                        lblText.Content = varsGlobe._AprouvPar3 + " | "+ varsGlobe._StAprouvPar3;
                        lblText.Foreground = lblCouleHead2.Background;
                        lblText.HorizontalContentAlignment = HorizontalAlignment.Right;
                        lblText.Padding = new Thickness(0, 0, 5, 0);
                        stck2aAA.Children.Add(lblText);

                        wpList2aAA.Children.Add(stck2aAA);

                        Border brdBis2 = new Border();
                        wpCachet = wpLesCachet2.Children[1] as WrapPanel;
                        brdCachet = wpCachet.Children[1] as Border;
                        stckCachet = brdCachet.Child as StackPanel;
                        imgCachet = stckCachet.Children[0] as Image;

                        brdBis2.Margin = new Thickness(0, 1, 0, 1);
                        brdBis2.Width = wpList2aAA.Width / 2;
                        brdBis2.Height = 90;
                        if (imgCachet.Source != null && !imgCachet.Source.ToString().StartsWith("pack"))
                        {
                            Image imgLogo = new Image();
                            imgLogo.Height = 75;
                            imgLogo.Source = imgCachet.Source;
                            brdBis2.Child = imgLogo;
                        }

                        wpList2aAA.Children.Add(brdBis2);
                        stck1a.Children.Add(wpList2aAA);

                        wpList1a.Children.Add(stck1a);

                        //séparateur vertical
                        lblText = new Label();
                        lblText.Width = 1;
                        lblText.BorderThickness = new Thickness(1);
                        lblText.BorderBrush = Brushes.Gray;
                        lblText.Margin = new Thickness(0, 10, 0, 10);
                        wpList1a.Children.Add(lblText);

                        StackPanel stck2a = new StackPanel();

                        //signature 3
                        WrapPanel wpList3aAA = new WrapPanel();
                        wpList3aAA.Width = stckInfo4.Width;

                        StackPanel stck3aAA = new StackPanel();
                        stck3aAA.Width = wpList3aAA.Width / 2;

                        lblText = new Label();
                        lblText.Width = stck3aAA.Width;
                        lblText.Content = "A " + varsGlobe._VilleStruc + " le ..................................";
                        lblText.Foreground = Brushes.Gray;
                        lblText.HorizontalContentAlignment = HorizontalAlignment.Right;
                        stck3aAA.Children.Add(lblText);

                        lblText = new Label();
                        lblText.Width = stck3aAA.Width;
                        lblText.Content = "Le bénéficiaire";
                        lblText.Foreground = lblCouleHead2.Background;
                        lblText.HorizontalContentAlignment = HorizontalAlignment.Right;
                        stck3aAA.Children.Add(lblText);

                        lblText = new Label();
                        lblText.Width = stck3aAA.Width;
                        // The third signatory's name comes from strTotOberv[5], with the same
                        // dotted fallback when it is empty.
                        lblText.Content = string.IsNullOrEmpty(strTotOberv[5]) ? "Nom : ..........................................." : strTotOberv[5];
                        lblText.Foreground = lblCouleHead2.Background;
                        lblText.HorizontalContentAlignment = HorizontalAlignment.Right;
                        lblText.Padding = new Thickness(0, 0, 5, 0);
                        stck3aAA.Children.Add(lblText);

                        wpList3aAA.Children.Add(stck3aAA);

                        Border brdBis3 = new Border();
                        brdBis3.Margin = new Thickness(0, 1, 0, 1);
                        brdBis3.Width = wpList3aAA.Width / 2;
                        brdBis3.Height = 90;

                        // Unlike the other three slots, this stamp box never receives an image. It
                        // is always printed blank.
                        wpList3aAA.Children.Add(brdBis3);
                        stck2a.Children.Add(wpList3aAA);

                        //minin séparateur
                        lblText = new Label();
                        lblText.Height = 1;
                        lblText.BorderThickness = new Thickness(1);
                        lblText.BorderBrush = Brushes.Gray;
                        lblText.Margin = new Thickness(10, 0, 10, 0);
                        stck2a.Children.Add(lblText);

                        //signature 4
                        WrapPanel wpList4aAA = new WrapPanel();
                        wpList4aAA.Width = stckInfo3.Width;

                        StackPanel stck4aAA = new StackPanel();
                        stck4aAA.Width = wpList4aAA.Width / 2;

                        lblText = new Label();
                        lblText.Width = stck4aAA.Width;
                        lblText.Content = "A " + varsGlobe._VilleStruc + " le ..................................";
                        lblText.Foreground = Brushes.Gray;
                        lblText.HorizontalContentAlignment = HorizontalAlignment.Right;
                        stck4aAA.Children.Add(lblText);

                        lblText = new Label();
                        lblText.Width = stck4aAA.Width;
                        lblText.Content = "Le comptable gestionnaire";
                        lblText.Foreground = lblCouleHead2.Background;
                        lblText.HorizontalContentAlignment = HorizontalAlignment.Right;
                        stck4aAA.Children.Add(lblText);

                        lblText = new Label();
                        lblText.Width = stck4aAA.Width;
                        lblText.Content = varsGlobe._AprouvPar2 + " | " + varsGlobe._StAprouvPar2;
                        lblText.Foreground = lblCouleHead2.Background;
                        lblText.HorizontalContentAlignment = HorizontalAlignment.Right;
                        lblText.Padding = new Thickness(0, 0, 5, 0);
                        stck4aAA.Children.Add(lblText);

                        wpList4aAA.Children.Add(stck4aAA);

                        Border brdBis4 = new Border();
                        // The fourth slot uses the second child of the first stamp panel. The
                        // first slot used its first child, and the second slot used the second
                        // child of wpLesCachet2.
                        wpCachet = wpLesCachet.Children[1] as WrapPanel;
                        brdCachet = wpCachet.Children[1] as Border;
                        stckCachet = brdCachet.Child as StackPanel;
                        imgCachet = stckCachet.Children[0] as Image;

                        brdBis4.Margin = new Thickness(0, 1, 0, 1);
                        brdBis4.Width = wpList4aAA.Width / 2;
                        brdBis4.Height = 90;
                        if (imgCachet.Source != null && !imgCachet.Source.ToString().StartsWith("pack"))
                        {
                            Image imgLogo = new Image();
                            imgLogo.Height = 75;
                            imgLogo.Source = imgCachet.Source;
                            brdBis4.Child = imgLogo;
                        }

                        wpList4aAA.Children.Add(brdBis4);
                        stck2a.Children.Add(wpList4aAA);

                        wpList1a.Children.Add(stck2a);

                        #endregion

                        pLigneO5.Inlines.Add(wpList1a);

                        //ajout
                        EpHeadLigneGrpNewRCell.Blocks.Add(pLigneO5);

                        //bas
                        trg.Rows[2].Cells.Add(EpHeadLigneGrpNewRCell);
                    }
                    else
                    {
                        //au final
                        lblText = new Label();
                        lblText.Width = 739;
                        lblText.FontSize = 15;
                        lblText.HorizontalContentAlignment = HorizontalAlignment.Right;
                        lblText.Foreground = lblCouleHead2.Background;
                        // nPage is still zero-based at this point, because it is only incremented
                        // in the footer below. Adding 2 gives the next page's 1-based number, so
                        // page 1 shows "Suite à la page : 2".
                        lblText.Content = "Suite à la page : " + (nPage + 2);
                        lblText.BorderBrush = lblCouleHead.Background;
                        lblText.BorderThickness = new Thickness(1, 0, 1, 1);

                        pLigneO4.Inlines.Add(lblText);

                        lignGlob2.BorderBrush = lblCouleHead.Background;
                        lignGlob2.Blocks.Add(pLigneO4);

                        //nouveau tableau2
                        trg.Rows[1].Cells.Add(lignGlob2);
                        numberligne++;
                    }

                    //pagination
                    TableCell lignGlob3 = new TableCell();
                    lignGlob3.ColumnSpan = 40;
                    lignGlob3.Padding = new Thickness(0, 3, 0, 0);
                    lignGlob3.BorderBrush = lblCouleHead2.Background;
                    lignGlob3.BorderThickness = new Thickness(0, 0, 0, 1);

                    Paragraph pParagraphe4 = new Paragraph();
                    pParagraphe4.TextAlignment = TextAlignment.Right;

                    lblText = new Label();
                    // The counter is incremented before it is printed, so the first page reads
                    // "PAGE 1". The same counter also selects the next page's budget from p_i on
                    // the next pass through the loop.
                    nPage++;
                    lblText.Content = "PAGE " + nPage;
                    lblText.Padding = new Thickness(2);
                    lblText.Foreground = Brushes.White;
                    lblText.Background = lblCouleHead2.Background;
                    lblText.Width = 45;
                    lblText.FontSize = 10;
                    pParagraphe4.Inlines.Add(lblText);

                    lblText = new Label();
                    // The print time is formatted with the current culture's default date and time
                    // pattern.
                    lblText.Content = "Imprimé le " + DateTime.Now;
                    lblText.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lblText.Padding = new Thickness(0);
                    lblText.Foreground = Brushes.LightBlue;
                    lblText.FontSize = 10;
                    lblText.Width = 194;
                    pParagraphe4.Inlines.Add(lblText);

                    string vrify = "";
                    // A licence string starting with "Licence" prints only the text after its
                    // first '|', appended to the reservation phrase. If there is no '|', IndexOf
                    // returns -1 and the whole string is kept. Any other licence string is printed
                    // unchanged.
                    if (varsGlobe._Licence.StartsWith("Licence"))
                    {
                        string lones2 = varsGlobe._Licence.Substring(varsGlobe._Licence.IndexOf('|') + 1);
                        vrify = "utilisation strictement réservée à" + lones2;
                    }
                    else
                    {
                        vrify = varsGlobe._Licence;
                    }

                    lblText = new Label();
                    lblText.Content = "Par le logiciel skyCompta matière 1.2 >>> "+vrify;
                    lblText.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lblText.Padding = new Thickness(25, 0, 0, 0);
                    lblText.Foreground = Brushes.LightGray;
                    lblText.FontSize = 10;
                    lblText.Width = 500;
                    pParagraphe4.Inlines.Add(lblText);

                    lignGlob3.Blocks.Add(pParagraphe4);
                    trg.Rows[3].Cells.Add(lignGlob3);
                }
            }
            catch (Exception ex)
            {
                // Any exception, whether from parsing, casting or a missing child control, is
                // shown once in this message box, and no page is built after it.
                MessageBox.Show("Erreur : " + ex.Message, "Compta Mat : Impression",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // The document is returned whether or not an exception occurred. After a failure it
            // holds only the pages built up to that point.
            return flwDocument;
        }
    }
}
