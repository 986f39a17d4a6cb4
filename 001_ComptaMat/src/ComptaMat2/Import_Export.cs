/*
 * Builds a printable WPF FlowDocument from a ListBox whose items are WrapPanels of Labels, laying
 * the items out page by page as tables. A first pass over the items works out how many of them
 * each page may take, because designations longer than 50 characters print at double height. A
 * second loop then builds one four-row table per page: a header with logo or company lines and the
 * title band, the column titles and data rows, a closing marker, and a footer with page number,
 * print time and licence text. The first ListBox item supplies the column titles and is never
 * printed as data. Any exception is shown in a message box, and the document built up to that
 * point is returned.
 */
using System;
using System.Data.OleDb;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Collections.Generic;

namespace ComptaMat
{
    public partial class Import_Export
    {
        /// <summary>
        /// lesChoixCol lists the child indexes of each item's WrapPanel to print, in print order;
        /// _codeDesi is the child index of the designation Label, whose length drives row height
        /// and page breaks; lbBack only lends its Background to even-numbered rows.
        /// </summary>
        public FlowDocument documentImpressionListBox(System.Windows.Controls.Image imgLogoS, string _titre, System.Windows.Controls.ListBox leListBox, List<int> lesChoixCol, int _codeDesi, bool isPaysage, System.Windows.Controls.Label lbBack)
        {
                // Created before the try so that the catch path still returns a document, possibly
                // partly filled.
                FlowDocument _impfFlDoc = new FlowDocument();
                try
                {
            _impfFlDoc.Name = "flowDoc";
            _impfFlDoc.FontFamily = new FontFamily("Arial");
            _impfFlDoc.FontSize = 11;
            _impfFlDoc.ColumnWidth = 850;
            // largWU is the width of full-width bands (title, rule, footer); largWL is the width
            // shared by the number column and the chosen data columns.
            double largWU = 745, largWL = largWU - 5; // largeur des controls
            double largLOG = 500, largENT = 469; // largeur des controls
            int debutDoc = 34;  // nb de lignes par page
            
            // Landscape widens the controls and lowers the row budget from 34 to 20 per page;
            // portrait only sets a minimum page height.
            if (isPaysage)
            {
                _impfFlDoc.ColumnWidth = 1425;
                _impfFlDoc.PageWidth = 1130;
                largWU = 1045;
                largWL = largWU - 11;
                largLOG = 890; largENT = 760; // largeur des controls
                debutDoc = 20; // nb de lignes par page
            }
            else
            {
                _impfFlDoc.MinPageHeight = 1120;
            }

            _impfFlDoc.Foreground = Brushes.Black;
            _impfFlDoc.FontWeight = FontWeights.ExtraLight;
            // These two Labels are never placed in the document; they only hold the gray border
            // brush and the CadetBlue band brush reused below.
            Label bord = new Label();
            bord.Background = Brushes.Gray;
            Label colorEnTete = new Label();
            colorEnTete.Background = Brushes.CadetBlue;

            int nbDeci= int.Parse(varsGlobe._PrecisionDeci);


                // nbrOpp counts items still to consume, including item 0 and items with an empty
                // designation, and the page loop runs until it reaches zero. An empty ListBox
                // gives 0, so no page is built.
                int nbrOpp = leListBox.Items.Count; int opdeb2 = debutDoc;
                int ligne = 0, paged = 0;
                // decal[p] is how many items page p may consume. Page 0 starts with one extra
                // because item 0 is consumed as the title source without being printed. With 100
                // entries, a 101st page would index past the array and end in the catch.
                int[] decal = new int[100];
                int decaldeb = 0; int grostitre = 50;
                for (int i = 0; i < 100; i++)
                {
                    decal[i] = (i == 0) ? opdeb2 + 1 : opdeb2;
                }

                // Pre-pass over non-empty designations: each one longer than grostitre lowers the
                // current page's budget by one, since such rows are drawn twice as tall.
                foreach (WrapPanel ligneOp in leListBox.Items)
                {
                    System.Windows.Controls.Label lbD = ligneOp.Children[_codeDesi] as Label;

                    if (!string.IsNullOrEmpty(lbD.Content.ToString()))
                    {
                        ligne++;
                        // Trace in portrait: opdeb2 starts at 34, so the first long designation
                        // makes it 33 and stores decal[0] = 33, replacing the initial 35.
                        if (lbD.Content.ToString().Length > grostitre)
                        {
                            opdeb2--;
                            decal[decaldeb] = opdeb2;
                            // The budget moves to the next page once it drops to half of debutDoc
                            // (17 in portrait), or when the running count of non-empty
                            // designations is a multiple of debutDoc. Both are checked only when a
                            // long designation is met.
                            if (opdeb2 == debutDoc / 2 || ligne % debutDoc == 0) { opdeb2 = debutDoc; decaldeb++; }

                        }
                    }
                }
                // From here ligne is the index of the next ListBox item to consume, and paged is
                // the zero-based page being built.
                ligne = 0; paged = 0;
                Paragraph para;
                TextBox linenum, itNm, itCol;
                while (nbrOpp > 0)
                {
                    Table table = new Table();
                    table.Margin = (isPaysage) ? new Thickness(35, 300, 35, 300) : new Thickness(15, 0, 35, 0);
                    table.CellSpacing = 0;
                    _impfFlDoc.Blocks.Add(table);

                    // Every cell below spans all 40 columns, so each row is one full-width block.
                    for (int i = 0, co = 40; i < co; i++)
                    {
                        table.Columns.Add(new TableColumn());
                    }

                    var rowGroup = new TableRowGroup();
                    table.RowGroups.Add(rowGroup);

                    // Row 0 holds the header, row 1 the titles and data, row 2 a closing cell on
                    // the last page only, and row 3 the footer.
                    for (int i = 0, li = 4; i < li; i++)
                    {
                        rowGroup.Rows.Add(new TableRow());
                    }

                    // EnTete
                    TableCell enTet = new TableCell();
                    enTet.ColumnSpan = 40;
                    para = new Paragraph();
                    StackPanel infoEntet = new StackPanel();
                    para.Inlines.Add(infoEntet);

                    WrapPanel wplogo = new WrapPanel();
                    wplogo.Margin = new Thickness(0, 10, 0, 0);
                    infoEntet.Children.Add(wplogo);

                    Label lbEntet = new Label();
                    bool afficheLogo = false;
                    // The logo is shown only when its source string does not start with "pack" (a
                    // WPF pack URI to an application resource); otherwise the first header line is
                    // printed in large text in its place. A null source or one shorter than four
                    // characters throws and ends in the catch.
                    if (imgLogoS.Source.ToString().Substring(0, 4) != "pack")
                    {
                        Image imgLogo = new Image();
                        imgLogo.Height = 90;
                        imgLogo.Source = imgLogoS.Source;

                        WrapPanel wplogo2 = new WrapPanel();
                        wplogo2.Width = largLOG;
                        wplogo2.Children.Add(imgLogo);
                        wplogo.Children.Add(wplogo2);
                        afficheLogo = true;
                    }
                    else
                    {
                        lbEntet.FontSize = 18;
                        lbEntet.Width = largLOG;
                        lbEntet.Content = varsGlobe._impEntet1.ToUpper();
                        wplogo.Children.Add(lbEntet);
                        afficheLogo = false;
                    }

                    StackPanel infoEntetDate = new StackPanel();
                    lbEntet = new Label(); lbEntet.Content = "Date : " + DateTime.Today.ToShortDateString();
                    lbEntet.Width =(isPaysage)?140: 239; lbEntet.HorizontalContentAlignment = HorizontalAlignment.Right;
                    infoEntetDate.Children.Add(lbEntet);

                    TextBlock lbEntetVal1 = new TextBlock(); lbEntetVal1.Text = "--";
                    lbEntetVal1.Foreground = Brushes.Gray;
                    lbEntetVal1.TextWrapping = TextWrapping.Wrap;
                    lbEntetVal1.Width = lbEntet.Width;
                    lbEntetVal1.Padding = new Thickness(5, 25, 5, 1);
                    lbEntetVal1.TextAlignment = TextAlignment.Right; infoEntetDate.Children.Add(lbEntetVal1);
                    wplogo.Children.Add(infoEntetDate);
                    //------------------------------------------
                    WrapPanel wp00 = new WrapPanel();

                    infoEntet.Children.Add(wp00);

                    StackPanel infoEntetLigne1 = new StackPanel();
                    infoEntetLigne1.Width = largENT;
                    // The first header line is repeated here only when the logo took its place on
                    // top, so it appears exactly once.
                    if (afficheLogo)
                    {
                        lbEntet = new Label(); lbEntet.Content = varsGlobe._impEntet1.ToUpper();
                        lbEntet.Width = infoEntetLigne1.Width; lbEntet.Padding = new Thickness(1, 2, 1, 2);
                        infoEntetLigne1.Children.Add(lbEntet);
                    }

                    lbEntet = new Label(); lbEntet.Content = varsGlobe._impEntet2;
                    lbEntet.Width = infoEntetLigne1.Width; lbEntet.Padding = new Thickness(1, 2, 1, 2);
                    infoEntetLigne1.Children.Add(lbEntet);

                    lbEntet = new Label(); lbEntet.Content = varsGlobe._impEntet3;
                    lbEntet.Width = infoEntetLigne1.Width; lbEntet.Padding = new Thickness(1, 2, 1, 2);
                    lbEntet.HorizontalContentAlignment = HorizontalAlignment.Left;
                    infoEntetLigne1.Children.Add(lbEntet);

                    lbEntet = new Label(); lbEntet.Content = varsGlobe._impEntet4;
                    lbEntet.Width = infoEntetLigne1.Width; lbEntet.Padding = new Thickness(1, 2, 1, 2);
                    lbEntet.HorizontalContentAlignment = HorizontalAlignment.Left;
                    infoEntetLigne1.Children.Add(lbEntet);

                    lbEntet = new Label(); lbEntet.Content = varsGlobe._impEntet5;
                    lbEntet.Width = infoEntetLigne1.Width; lbEntet.Padding = new Thickness(1, 2, 1, 2);
                    lbEntet.HorizontalContentAlignment = HorizontalAlignment.Left;
                    infoEntetLigne1.Children.Add(lbEntet);

                    wp00.Children.Add(infoEntetLigne1);

                    // Title band in the header colour, spanning the full width.
                    WrapPanel infoEntetLigne2 = new WrapPanel();
                    infoEntetLigne2.Background = colorEnTete.Background;
                    infoEntetLigne2.Margin = new Thickness(0, 5, 0, 0);
                    lbEntet = new Label();
                    lbEntet.Width = largWU; lbEntet.HorizontalContentAlignment = HorizontalAlignment.Center;
                    lbEntet.FontSize = 20; lbEntet.Content = _titre.ToUpper();
                    lbEntet.Padding = new Thickness(2);
                    lbEntet.Foreground = Brushes.White;
                    infoEntetLigne2.Children.Add(lbEntet);
                    lbEntet = new Label(); lbEntet.Width = largWU;
                    lbEntet.HorizontalContentAlignment = HorizontalAlignment.Center;
                    lbEntet.Content = ""; lbEntet.Foreground = Brushes.White;
                    lbEntet.Padding = new Thickness(0);


                    infoEntetLigne2.Children.Add(lbEntet);
                    infoEntet.Children.Add(infoEntetLigne2);
                    enTet.Blocks.Add(para);

                    rowGroup.Rows[0].Cells.Add(enTet);

                    TableCell ligTitre = new TableCell();
                    ligTitre.ColumnSpan = 40;
                    ligTitre.Padding = new Thickness(0, 5, 0, 0);
                    ligTitre.BorderBrush = bord.Background;
                    ligTitre.BorderThickness = new Thickness(0);
                    para = new Paragraph();
                    para.Background = bord.Background;
                    lbEntet = new Label();
                    // The "N°" title's width, border and alignment are copied later by each row's
                    // number cell, so both columns line up.
                    lbEntet.Content = "N°";
                    lbEntet.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lbEntet.BorderBrush = bord.Background;
                    lbEntet.Foreground = Brushes.White;
                    lbEntet.BorderThickness = new Thickness(1, 0, 1, 0);
                    lbEntet.Width = 25;
                    para.Inlines.Add(lbEntet);



                    // variation de la largeur des colonnes
                    List<double> larCol = new List<double>();
                    // Item 0 supplies the column titles.
                    WrapPanel ligneOp = leListBox.Items[0] as WrapPanel;
                    double larOp = largWL;
                    // Columns share what is left after the number column. Example in portrait: 740
                    // - 25 = 715; source widths 100, 280 and 400 give 100, 280 and 335, and any
                    // later column gets 0.
                    larOp -= lbEntet.Width;
                    foreach (int numCol in lesChoixCol)
                    {
                        Label lbCol = new Label();
                        if (larOp > 0)
                        {
                            Label lbD = ligneOp.Children[numCol] as Label;
                            lbCol.Content = lbD.Content.ToString().ToUpper();
                            lbCol.HorizontalContentAlignment = lbD.HorizontalContentAlignment;
                            lbCol.BorderBrush = Brushes.LightGray;
                            lbCol.Foreground = lbEntet.Foreground;
                            lbCol.BorderThickness = new Thickness(0, 0, 1, 0);
                            // When _codeDesi is not 0, the designation column is set to 280. This
                            // writes the Width of the Label inside the ListBox item itself, so the
                            // change stays after printing.
                            lbD.Width = numCol == _codeDesi && _codeDesi != 0 ? 280 : lbD.Width;
                            lbCol.Width = (larOp > lbD.Width) ? lbD.Width : larOp; larOp -= lbCol.Width;
                            para.Inlines.Add(lbCol);
                        }
                        else  lbCol.Width = 0;
                        larCol.Add(lbCol.Width);
                    }


                    ligTitre.Blocks.Add(para);
                    // opdeb numbers printed rows on this page from 1; its parity picks the
                    // alternating background, and it also names the paragraphs.
                    int opdeb = 1;
                    // Each iteration consumes one item whether or not it is printed, so skipped
                    // items also use up the page budget.
                    for (int i = 0; i < decal[paged]; i++)
                    {
                        if (nbrOpp <= 0) break;
                        ligneOp = leListBox.Items[ligne] as WrapPanel;
                        Label lbD = ligneOp.Children[_codeDesi] as Label;
                        // Item 0 and items with an empty designation are consumed without output,
                        // but nbrOpp still drops so the outer loop ends.
                        if (ligne > 0 && !string.IsNullOrEmpty(lbD.Content.ToString()))
                        {
                            para = new Paragraph();
                            para.Name = "_ligneOp" + opdeb;
                            para.Background = (opdeb % 2 == 0) ? lbBack.Background : System.Windows.Media.Brushes.Transparent;
                            para.Margin = new Thickness(0, 0, 0.5, 0);
                            //------------------------------
                            itNm = new TextBox();
                            itNm.Text = lbD.Content.ToString();
                            itNm.BorderBrush = bord.Background;
                            itNm.BorderThickness = new Thickness(0, 0, 1, 0);
                            itNm.Background = Brushes.Transparent;
                            itNm.TextWrapping = (itNm.Text.Length > grostitre) ? TextWrapping.Wrap : TextWrapping.NoWrap;
                            // 42 against 21 is the double height that the pre-pass accounts for
                            // when it shrinks a page's budget.
                            itNm.Height = (itNm.Text.Length > grostitre) ? 42 : 21;
                            itNm.VerticalContentAlignment = VerticalAlignment.Center;
                            linenum = new TextBox();
                            // The printed number is the item index, so the first data row shows 1
                            // and skipped empty items leave gaps in the numbering.
                            linenum.Text = ligne.ToString();
                            linenum.Width = lbEntet.Width;
                            linenum.BorderBrush = lbEntet.BorderBrush;
                            linenum.BorderThickness = lbEntet.BorderThickness;
                            linenum.HorizontalContentAlignment = lbEntet.HorizontalContentAlignment;
                            linenum.Background = Brushes.Transparent;
                            linenum.Height = itNm.Height;
                            linenum.TextWrapping = itNm.TextWrapping;
                            linenum.VerticalContentAlignment = itNm.VerticalContentAlignment;
                            //-------------------------------
                            para.Inlines.Add(linenum);

                            int icol = 0;
                            foreach (int numCol in lesChoixCol)
                            {
                                lbD = ligneOp.Children[numCol] as Label;


                                itCol = new TextBox();
                                itCol.Text = lbD.Content.ToString();

                                // Columns that did not fit get a zero-width box.
                                itCol.Width = larCol[icol];
                                itCol.BorderBrush = bord.Background;
                                itCol.BorderThickness = itNm.BorderThickness;
                                itCol.HorizontalContentAlignment = lbD.HorizontalContentAlignment;
                                itCol.Background = itNm.Background;
                                itCol.Height = itNm.Height;
                                itCol.TextWrapping = itNm.TextWrapping;
                                itCol.VerticalContentAlignment = itNm.VerticalContentAlignment;
                                para.Inlines.Add(itCol);
                                icol++;
                            }

                            ligTitre.Blocks.Add(para);
                            opdeb++; nbrOpp--;
                    }
                        else nbrOpp--;
                        // ligne advances for every consumed item, so the next page resumes at the
                        // following item.
                        ligne++;
                    }
                    // A 1-pixel-high bordered label draws the rule that closes the data area.
                    para = new Paragraph();
                    para.Name = "_ligneOp" + opdeb;
                    Label lbfin = new Label(); lbfin.Width = largWU;
                    lbfin.Height = 1; lbfin.BorderBrush = bord.Background;
                    lbfin.BorderThickness = new Thickness (1);
                    para.Inlines.Add(lbfin);
                    TableCell LigPagination;
                    // On the last page the rule closes the data and row 2 gets a closing cell.
                    // Otherwise the same paragraph also carries a "continued" notice.
                    if (nbrOpp <= 0)
                    {
                        ligTitre.Blocks.Add(para);

                        rowGroup.Rows[1].Cells.Add(ligTitre);
                        opdeb++;
                        LigPagination = new TableCell();
                        LigPagination.ColumnSpan = 40;
                        LigPagination.Padding = new Thickness(0, 0, 0, 0);
                        LigPagination.BorderBrush = bord.Background;
                        LigPagination.BorderThickness = new Thickness(0);
                        para = new Paragraph();
                        para.Name = "_ligneOp" + opdeb;

                        WrapPanel wp = new WrapPanel();
                        para.Inlines.Add(wp);
                        LigPagination.Blocks.Add(para);
                        // Row 2 of the last page holds only an empty WrapPanel.
                        rowGroup.Rows[2].Cells.Add(LigPagination);

                    }
                    else
                    {
                        Label lbSuit = new Label();
                        lbSuit.Width = largWU;
                        lbSuit.FontSize = 15;
                        lbSuit.HorizontalContentAlignment = HorizontalAlignment.Right;
                        lbSuit.Foreground = colorEnTete.Background;
                        // paged is still zero-based here, so the first page announces page 2.
                        lbSuit.Content = "Suite à la page : " + (paged + 2);
                        lbSuit.BorderBrush = bord.Background;
                        lbSuit.BorderThickness = new Thickness(0);
                        lbSuit.Padding = new Thickness(5, 5, 15, 5);
                        para.Inlines.Add(lbSuit);
                        ligTitre.BorderBrush = bord.Background;
                        ligTitre.Blocks.Add(para);

                        rowGroup.Rows[1].Cells.Add(ligTitre);
                        opdeb++;
                    }

                    LigPagination = new TableCell();
                    LigPagination.ColumnSpan = 40;
                    LigPagination.Padding = new Thickness(0, 3, 0, 0);
                    LigPagination.BorderBrush = colorEnTete.Background;
                    LigPagination.BorderThickness = new Thickness(0, 0, 0, 1);
                    para = new Paragraph();
                    Label lbPaged = new Label();
                    // Incremented before display, so the footer shows a 1-based number, and paged
                    // now indexes decal for the next page.
                    paged++;
                    lbPaged.Content = "PAGE " + paged;
                    lbPaged.Padding = new Thickness(2);
                    lbPaged.Foreground = Brushes.White;
                    lbPaged.Background = colorEnTete.Background;
                    lbPaged.Width = 45;
                    lbPaged.FontSize = 10;
                    para.Inlines.Add(lbPaged);

                    Label lbdate = new Label();
                    // The footer uses the full current date and time, whereas the header shows
                    // only today's short date.
                    lbdate.Content = "Imprimé le " + DateTime.Now;
                    lbdate.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lbdate.Padding = new Thickness(0);
                    lbdate.Foreground = Brushes.LightBlue;
                    lbdate.FontSize = 10;
                    lbdate.Width = (194);
                    para.Inlines.Add(lbdate);

                    string _utilisateur = "";
                    if (varsGlobe._Licence.StartsWith("Licence"))
                    {
                        // The text after the first '|' is kept, so "Licence|ABC" gives "ABC".
                        // Without a '|', IndexOf returns -1 and Substring(0) keeps the whole
                        // string.
                        string _utilisat = varsGlobe._Licence.Substring(varsGlobe._Licence.IndexOf('|') + 1);
                        _utilisateur = "utilisation strictement réservée à" + _utilisat;
                    }
                    else
                    {
                        _utilisateur = varsGlobe._Licence;
                    }
                    Label lbdate2 = new Label();
                    lbdate2.Content = "Par le logiciel telsaVik matière 1.2 >>> " + _utilisateur;
                    lbdate2.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lbdate2.Padding = new Thickness(25,0,0,0);
                    lbdate2.Foreground = Brushes.LightGray;
                    lbdate2.FontSize = 10;
                    // Landscape gives the licence text more room, matching its wider page.
                    lbdate2.Width = (isPaysage) ? 790 : 500;
                    para.Inlines.Add(lbdate2);


                    LigPagination.Blocks.Add(para);
                    rowGroup.Rows[3].Cells.Add(LigPagination);
                }
                }
                catch (Exception _ex)
                {
                    // Any failure, such as an item child that is not a Label or a logo source that
                    // is too short, lands here. The pages built so far remain in the returned
                    // document.
                    MessageBox.Show("Erreur : " + _ex.Message, "Compta Mat : Impression", MessageBoxButton.OK, MessageBoxImage.Hand);
                }

            // The document is returned on both the normal and the error path.
            return _impfFlDoc;
        }

    }

}
