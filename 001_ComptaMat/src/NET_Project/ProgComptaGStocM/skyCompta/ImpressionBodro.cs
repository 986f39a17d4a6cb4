/*
 * Builds a printable WPF FlowDocument for a stock slip from an on-screen form. The header shows a
 * logo or company lines, the dates and reference, the conditions and the party block. The body is
 * a table of item rows read from spCorpsLigneType, and the last page adds a closing section with
 * totals and two stamp areas. A first pass over the row panels works out how many rows each page
 * may hold: a page loses one slot for each designation over 50 characters, because such rows print
 * at double height. A second loop emits one 40-column, four-row Table per page, moving a shared
 * row cursor and a remaining-row counter until every printable row is placed. Quantity totals run
 * across pages, and any exception is shown in a message box while the document built so far is
 * still returned.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Windows.Xps.Packaging;

namespace ComptaMat
{
  public partial class Import_Export
  {
    /// <summary>
    /// Expects strInfoType to hold at least 22 entries, since indexes 0 to 5, 7 to 12 and 14 to 21
    /// are read. Each child of spCorpsLigneType must be a WrapPanel with at least 12 children laid
    /// out as follows: ComboBox at 1, TextBoxes at 2, 4, 8 and 11, ComboBox at 5, and DatePickers
    /// at 6 and 7. wpLesCachet must hold two WrapPanels, each with a Border at child 1 wrapping a
    /// StackPanel whose first child is an Image.
    /// </summary>
    public FlowDocument documentImpressionBodro(Image imgLogoS, string  strType,string[] strInfoType, StackPanel spCorpsLigneType, string[] strTotOberv, WrapPanel wpLesCachet)
        {
            // Created outside the try so the caller always gets a document back; if building fails
            // partway, the pages finished before the failure stay in it.
            FlowDocument flowDoc = new FlowDocument();
            
            try
            {
            // ColumnWidth 850 is wider than each page table, which is 739 units of content plus 15
            // and 35 of margin (789 in all), so the tables stay in a single column. MinPageHeight
            // sets the page height the per-page row capacity is sized against.
            flowDoc.Name="flowDoc";
            flowDoc.FontFamily = new FontFamily("Arial");
            flowDoc.FontSize = 11.5;
            flowDoc.ColumnWidth = 850;
            flowDoc.MinPageHeight =1120;
            flowDoc.Foreground = Brushes.Black;
            flowDoc.FontWeight = FontWeights.ExtraLight;

            // lblGray and lblOrg are never displayed; they only carry the gray and orange brushes
            // reused for borders, fills and text below. lblWitSmoke likewise only stores a
            // background brush taken from one of the form rows and used to shade alternate printed
            // rows.
            Label lblGray = new Label();
            lblGray.Background = Brushes.Gray;
            Label lblOrg = new Label();
            lblOrg.Background = Brushes.Orange;
            Label lblWitSmoke = new Label();
            lesFonctions lesFonction = new lesFonctions();
            // The decimal precision comes from a global setting as text; if it is not an integer,
            // int.Parse throws and the catch block ends the build before any page is added.
            int preDecim = int.Parse(varsGlobe._PrecisionDeci);

            //--Nombre de lignes à afficher
            int nbreEnre = spCorpsLigneType.Children.Count;
            // nbreEnre starts as the number of all row panels and is lowered to the number of rows
            // still to print. nbreLabel is the capacity of the page being measured: it starts at
            // 20, drops by one per long designation, and is reset to 20 when the measuring moves
            // to the next page.
            int nbreLabel = 20;
            // In the first pass nbreEntete counts rows with a non-empty name; it is reset later
            // and reused as the cursor into spCorpsLigneType.Children for the printing loop.
            int nbreEntete = 0;
            int pgeActuel = 0;
            // One capacity slot per page for up to 100 pages; printing a 101st page would index
            // past the array, and the resulting exception lands in the catch block.
            int[] nbreLignePage = new int[100];
            int nextPage = 0;
            // Threshold in characters above which a designation wraps onto two lines. The same
            // value drives both the page-capacity count here and the 44 versus 22 row height
            // below, so the two stay consistent.
            int nbreCount = 50;

            // Every page defaults to 20 rows. Only pages that contain long designations get a
            // lower value written by the measuring loop.
            for (int i = 0; i < 100; i++)
            {
                nbreLignePage[i] = nbreLabel;
            }

            //--Compter le nbre de ligne à afficher sur chaqu page
            foreach (var itemsx in spCorpsLigneType.Children)
            {
                // Each form row is cast to WrapPanel and its children are read by fixed position.
                // A child of another type, or a shorter panel, throws, and the catch block handles
                // it.
                WrapPanel wPanelx = itemsx as WrapPanel;
                TextBox tbxName = wPanelx.Children[11] as TextBox;
                // When exactly one named row has been counted, the background of the row now being
                // visited is kept as the shading brush for even-numbered printed rows. If this
                // point is never reached, the brush stays unset and even rows print without fill.
                if (nbreEntete == 1)
                {
                    lblWitSmoke.Background = wPanelx.Background;
                }
                // Rows with an empty name are left in nbreEnre here; the printing loop subtracts
                // them when its cursor passes over them, so each such row is removed exactly once.
                if (tbxName.Text != "")
                {
                    TextBox tboxx = wPanelx.Children[4] as TextBox;
                    nbreEntete++;
                    // The quantity text is parsed with double.Parse, so a blank or non-numeric
                    // quantity on a named row throws and ends the build through the catch block.
                    if (double.Parse(tboxx.Text) > 0)
                    {
                        ComboBox cBx = wPanelx.Children[1] as ComboBox;
                        // Only printable rows with a designation longer than 50 characters shrink
                        // the current page. Example: three such rows on the first page lower
                        // nbreLabel from 20 to 17, and 17 is stored in nbreLignePage[0].
                        if (cBx.Text.Length > nbreCount)
                        {
                            nbreLabel--;
                            nbreLignePage[nextPage] = nbreLabel;
                            // Measuring moves to the next page slot once ten long rows have shrunk
                            // the page (capacity 10), or when the named-row count reaches a
                            // multiple of 20 on a long row. The next slot keeps its default of 20
                            // unless later long rows lower it.
                            if (nbreLabel == 10 || nbreEntete % 20 == 0)
                            {
                                nbreLabel = 20;
                                nextPage++;
                            }
                        }
                    }
                    else 
                    {
                        // A named row with a zero or negative quantity is never printed. It is
                        // removed from nbreEnre here, and the printing loop skips it without
                        // subtracting again.
                        nbreEnre--;
                    }
                }
            }

            // Both counters are reused by the printing pass: nbreEntete becomes the index of the
            // next form row to read, and pgeActuel the zero-based index of the page being built.
            nbreEntete = 0;
            pgeActuel = 0;

            //**********-- Parcours tous les enregistrements à afficher
            double totQte = 0;
            // totQte adds the printed quantities from column 4; totQteProg adds the values in
            // column 8 of the same rows. Both are declared outside the page loop, so they
            // accumulate over all pages rather than per page.
            double totQteProg = 0;
            // Each iteration builds one complete page table. The loop ends when nbreEnre reaches
            // zero, which the inner row loop also checks so that it stops midway through a page.
            while (nbreEnre > 0)
            {
                // Each page is its own Table added straight to the document. The 15 and 35 unit
                // side margins surround the 739-unit-wide content.
                Table tbl = new Table();
                tbl.Margin = new Thickness(15, 0, 35, 0);
                tbl.CellSpacing = 0;
                flowDoc.Blocks.Add(tbl);

                // Forty columns are created only so that every cell below can span all of them
                // (ColumnSpan 40) and take the full table width.
                for (int i = 0, j = 40; i < j; i++)
                {
                    tbl.Columns.Add(new TableColumn());
                }

                TableRowGroup trgp = new TableRowGroup();
                tbl.RowGroups.Add(trgp);

                // The four rows are: 0 for the header, 1 for the column titles and item lines, 2
                // for the closing and stamp section (filled only on the last page), and 3 for the
                // page footer.
                for (int k = 0, l = 4; k < l; k++)
                {
                    trgp.Rows.Add(new TableRow());
                }

                //**********--Paragraphe Entête
                TableCell tblSubtitle = new TableCell();
                // The header cell spans all 40 columns and holds two blocks: para2 with the logo
                // or title, the dates, the legend lines and the reference box, then parasInfos
                // with the conditions and the party box.
                tblSubtitle.ColumnSpan = 40;
                Paragraph para2 = new Paragraph();

                StackPanel stPane = new StackPanel();
                para2.Inlines.Add(stPane);

                WrapPanel wrapPanel = new WrapPanel();
                wrapPanel.Margin = new Thickness(0, 10, 0, 0);
                stPane.Children.Add(wrapPanel);

                Label lblTitre = new Label();
                // imgOuOui records whether the logo image was printed. When it was, the first
                // header text line (_impEntet1) is shown further down in the legend block instead
                // of as the large title.
                Boolean imgOuOui = false;
                // A source URI starting with "pack" refers to an application resource and is
                // treated as "no logo chosen", so the title text is printed instead. Substring(0,
                // 4) requires a source string of at least four characters, and a null Source
                // throws; either failure goes to the catch.
                if ((imgLogoS.Source.ToString()).Substring(0, 4) != "pack")
                {
                    Image _img = new Image();
                    _img.Height = 90;
                    _img.Source = imgLogoS.Source;

                    WrapPanel wpImg = new WrapPanel();
                    wpImg.Width = 500;
                    wpImg.Children.Add(_img);
                    wrapPanel.Children.Add(wpImg);
                    imgOuOui = true;
                }
                else
                {
                    lblTitre.FontSize = 18;
                    lblTitre.Width = 500;
                    lblTitre.Content = (varsGlobe._impEntet1).ToUpper();
                    wrapPanel.Children.Add(lblTitre);
                    imgOuOui = false;
                }
                StackPanel stPaneEntete = new StackPanel();
               
                //-------------Lbl Date et cls Echéance
                lblTitre = new Label();
               
                // strInfoType[1] holds the document date. It is parsed once and kept in dTmp
                // because the due date further down is computed from it.
                DateTime dTmp = DateTime.Parse(strInfoType[1]);
                lblTitre.Content = "Date : " + (dTmp).ToShortDateString();
                lblTitre.Width = 239;
                lblTitre.HorizontalContentAlignment = HorizontalAlignment.Right;
                stPaneEntete.Children.Add(lblTitre);

                TextBlock txtBlock = new TextBlock();
                // A gray "---" line printed under the date in a 239-wide, right-aligned block,
                // with 25 units of top padding.
                txtBlock.Text = "---";
                txtBlock.Foreground = Brushes.Gray;
                txtBlock.TextWrapping = TextWrapping.Wrap;
                txtBlock.Width = lblTitre.Width;
                txtBlock.Padding = new Thickness(5, 25, 5, 1);
                txtBlock.TextAlignment = TextAlignment.Right;
                stPaneEntete.Children.Add(txtBlock);
                
                wrapPanel.Children.Add(stPaneEntete);
                //----------Fin lbl Date et cls Echéance

                WrapPanel wrapPanel2 = new WrapPanel();
                stPane.Children.Add(wrapPanel2);

                StackPanel stPaneLgd = new StackPanel();
                stPaneLgd.Width = 469;
                if (imgOuOui)
                {
                    lblTitre = new Label();
                    lblTitre.Content = varsGlobe._impEntet1.ToUpper();
                    lblTitre.Width = stPaneLgd.Width;
                    lblTitre.Padding = new Thickness(1, 2, 1, 2);
                    stPaneLgd.Children.Add(lblTitre);
                }
              
                lblTitre = new Label();
                lblTitre.Content =  varsGlobe._impEntet2;
                lblTitre.Width = stPaneLgd.Width;
                lblTitre.Padding = new Thickness(1, 2, 1, 2);
                stPaneLgd.Children.Add(lblTitre);

                lblTitre = new Label();
                lblTitre.Content = varsGlobe._impEntet3;
                lblTitre.Width = stPaneLgd.Width;
                lblTitre.Padding = new Thickness(1, 2, 1, 2);
                lblTitre.HorizontalContentAlignment = HorizontalAlignment.Left;
                stPaneLgd.Children.Add(lblTitre);

                lblTitre = new Label();
                lblTitre.Content = varsGlobe._impEntet4;
                lblTitre.Width = stPaneLgd.Width;
                lblTitre.Padding = new Thickness(1, 2, 1, 2);
                lblTitre.HorizontalContentAlignment = HorizontalAlignment.Left;
                stPaneLgd.Children.Add(lblTitre);

                lblTitre = new Label();
                lblTitre.Content = varsGlobe._impEntet5;
                lblTitre.Width = stPaneLgd.Width;
                lblTitre.Padding = new Thickness(1, 2, 1, 2);
                lblTitre.HorizontalContentAlignment = HorizontalAlignment.Left;
                stPaneLgd.Children.Add(lblTitre);
               
                wrapPanel2.Children.Add(stPaneLgd);

                Border bdrDocRif = new Border();
                // The reference box is 270 wide. Its orange caption is 4 units narrower (266) so
                // that the 1-unit border and 1-unit margin fit on each side.
                bdrDocRif.Width = double.Parse("270");
                bdrDocRif.BorderBrush = lblGray.Background;
                bdrDocRif.BorderThickness = new Thickness(1);

                StackPanel stPaneBon = new StackPanel();
                stPaneBon.Width = bdrDocRif.Width;
                stPaneBon.HorizontalAlignment = HorizontalAlignment.Center;

                lblTitre = new Label();
                lblTitre.Content = "REFERENCE";
                lblTitre.Background = lblOrg.Background;
                lblTitre.BorderBrush = Brushes.LightGray;
                lblTitre.BorderThickness = new Thickness(1);
                lblTitre.Margin = new Thickness(1);
                lblTitre.Foreground = Brushes.White;
                lblTitre.Width = stPaneBon.Width - 4;
                lblTitre.Padding = new Thickness(5, 1, 5, 1);
                lblTitre.HorizontalContentAlignment = HorizontalAlignment.Center;
                stPaneBon.Children.Add(lblTitre);

                WrapPanel wPane = new WrapPanel();

                lblTitre = new Label();
                lblTitre.Content = "Numéro réf. :";
                lblTitre.Foreground = Brushes.Gray;
                lblTitre.Width = double.Parse("100"); ;
                lblTitre.Padding = new Thickness(5, 1, 5, 1);
                lblTitre.HorizontalContentAlignment = HorizontalAlignment.Right;
                wPane.Children.Add(lblTitre);

                lblTitre = new Label();
                // strInfoType[5] supplies the reference number shown next to "Numéro réf. :". The
                // label widths 100 and 165 fit inside the 270-wide box.
                lblTitre.Content = strInfoType[5];
                lblTitre.Width = double.Parse("165");
                lblTitre.Padding = new Thickness(1, 1, 5, 1);
                lblTitre.BorderBrush = Brushes.LightGray;
                lblTitre.Foreground = lblOrg.Background;
                lblTitre.BorderThickness = new Thickness(0, 0, 0, 1);
                wPane.Children.Add(lblTitre);
                stPaneBon.Children.Add(wPane);

                wPane = new WrapPanel();

                lblTitre = new Label();
                lblTitre.Content = "Echéance :";
                lblTitre.Foreground = Brushes.Gray;
                lblTitre.Width = double.Parse("100"); ;
                lblTitre.Padding = new Thickness(5, 1, 5, 1);
                lblTitre.HorizontalContentAlignment = HorizontalAlignment.Right;
                wPane.Children.Add(lblTitre);

                lblTitre = new Label();
                // The due date is the document date plus the whole number of days in
                // strInfoType[4]. For example, a value of 30 prints the date thirty days after the
                // one shown under "Date". A non-integer value throws.
                int nbEch = int.Parse(strInfoType[4]);
                lblTitre.Content = (dTmp).AddDays(nbEch).ToShortDateString();
                lblTitre.Width = double.Parse("165");
                lblTitre.Padding = new Thickness(1, 1, 5, 1);
                lblTitre.BorderBrush = Brushes.LightGray;
                lblTitre.Foreground = lblOrg.Background;
                lblTitre.BorderThickness = new Thickness(0, 0, 0, 1);
                wPane.Children.Add(lblTitre);
                stPaneBon.Children.Add(wPane);

                wPane = new WrapPanel();

                lblTitre = new Label();
                lblTitre.Content = "Date livraison :";
                lblTitre.Foreground = Brushes.Gray;
                lblTitre.Width = double.Parse("100");
                lblTitre.Padding = new Thickness(5, 1, 5, 1);
                lblTitre.HorizontalContentAlignment = HorizontalAlignment.Right;
                wPane.Children.Add(lblTitre);

                lblTitre = new Label();
                // dTmp is reassigned to the delivery date from strInfoType[2] only after the due
                // date has been computed from the document date.
                dTmp = DateTime.Parse(strInfoType[2]);
                lblTitre.Content = (dTmp).ToShortDateString();
                lblTitre.Width = double.Parse("165");
                lblTitre.Padding = new Thickness(1, 1, 5, 1);
                lblTitre.BorderBrush = Brushes.LightGray;
                lblTitre.Foreground = lblOrg.Background;
                lblTitre.BorderThickness = new Thickness(0, 0, 0, 1);
                wPane.Children.Add(lblTitre);
                stPaneBon.Children.Add(wPane);

                wPane = new WrapPanel();
                wPane.Margin = new Thickness(0, 0, 0, 2);
                lblTitre = new Label();
                lblTitre.Content = "Reclamation :";
                lblTitre.Foreground = Brushes.Gray;
                lblTitre.Width = double.Parse("100");
                lblTitre.Padding = new Thickness(5, 1, 5, 1);
                lblTitre.HorizontalContentAlignment = HorizontalAlignment.Right;
                wPane.Children.Add(lblTitre);

                lblTitre = new Label();
                // strInfoType[8] is printed as a number of days ("Jrs") without being parsed, so
                // any text is accepted here.
                lblTitre.Content = strInfoType[8] + " " + "Jrs";
                lblTitre.Width = double.Parse("165");
                lblTitre.Padding = new Thickness(1, 1, 5, 1);
                lblTitre.BorderBrush = Brushes.LightGray;
                
                lblTitre.Foreground = lblOrg.Background;
                lblTitre.BorderThickness = new Thickness(0, 0, 0, 1);
                wPane.Children.Add(lblTitre);
                stPaneBon.Children.Add(wPane);

                bdrDocRif.Child = stPaneBon;
                wrapPanel2.Children.Add(bdrDocRif);

                //-------Type et Num
                WrapPanel wrapPanel3 = new WrapPanel();
                wrapPanel3.Background = lblOrg.Background;
                wrapPanel3.Margin = new Thickness(0, 5, 0, 0);
                lblTitre = new Label();
                lblTitre.Width = double.Parse("739");
                lblTitre.HorizontalContentAlignment =HorizontalAlignment.Center;
                lblTitre.FontSize =20;
                string vowel = strType.Substring(0,1);
                // A type starting with "S" prints the fixed title "BON DE LIVRAISON"; any other
                // type prints its own name in upper case. The same "S" test later decides the
                // party caption and which closing lines and stamps appear.
                lblTitre.Content = strType.StartsWith("S")?"BON DE LIVRAISON":strType.ToUpper();
                vowel = lblTitre.Content.ToString().ToLower();
                lblTitre.Padding = new Thickness(2);
                lblTitre.Foreground = Brushes.White;
                wrapPanel3.Children.Add(lblTitre);

                lblTitre = new Label();
                lblTitre.Width = double.Parse("739");
                lblTitre.HorizontalContentAlignment = HorizontalAlignment.Center;
                string strNumD = strInfoType[0];
                // strInfoType[0] is the document number, printed as "N°" followed by the value on
                // a second white line of the orange band.
                lblTitre.Content = ("N°" + strNumD ).ToString();
                lblTitre.Foreground = Brushes.White;
                lblTitre.Padding = new Thickness(0);
                wrapPanel3.Children.Add(lblTitre);
                stPane.Children.Add(wrapPanel3);
                //-------Fin Type et Num

                Paragraph parasInfos = new Paragraph();
                parasInfos.Margin = new Thickness(0, 5, 0, 0);
                WrapPanel wrapPanelInfoBen = new WrapPanel();
                parasInfos.Inlines.Add(wrapPanelInfoBen);

                Border bdr = new Border();
                // The conditions box (365 wide, plus a 4-unit right margin) and the party box (370
                // wide) add up to 739. That matches the width of the item table and of its
                // separator lines.
                bdr.Width = double.Parse("365"); 
                bdr.Margin = new Thickness(0, 0, 4, 0);
                bdr.BorderBrush = lblGray.Background;
                bdr.BorderThickness = new Thickness(1);

                StackPanel itemStack = new StackPanel();
                itemStack.Width = bdr.Width;
                itemStack.HorizontalAlignment = HorizontalAlignment.Center;

                lblTitre = new Label();
                lblTitre.Content = "CONDITIONS";
                lblTitre.Background = Brushes.LightGray;
                lblTitre.BorderBrush = lblOrg.Background;
                lblTitre.BorderThickness = new Thickness(1);
                lblTitre.Margin = new Thickness(1);
                lblTitre.Width = itemStack.Width - 4;
                lblTitre.Padding = new Thickness(5, 1, 5, 1);
                itemStack.Children.Add(lblTitre);

                TextBlock txtBlock2 = new TextBlock();
                // strInfoType[3] is the conditions text. It wraps within the 365-wide box, so long
                // text grows the header's height.
                txtBlock2.Text = strInfoType[3];
                txtBlock2.TextWrapping = TextWrapping.Wrap;
                txtBlock2.Width = itemStack.Width;
                txtBlock2.Padding = new Thickness(5, 1, 5, 1);
                itemStack.Children.Add(txtBlock2);

                Border bdr2 = new Border();
                bdr2.Width = double.Parse("370");
                bdr2.Margin = new Thickness(0);
                bdr2.BorderBrush = lblGray.Background;
                bdr2.BorderThickness = new Thickness(1);

                StackPanel itemStack2 = new StackPanel();
                itemStack2.Width = bdr2.Width;
                itemStack2.HorizontalAlignment = HorizontalAlignment.Center;

                lblTitre = new Label();
                // Types starting with "S" or "Bé" caption the party box "BENEFICIAIRE"; every
                // other type gets "FOURNISSEUR".
                lblTitre.Content = (strType.StartsWith("S") || strType.StartsWith("Bé"))? "BENEFICIAIRE" : "FOURNISSEUR";
                lblTitre.Background = Brushes.LightGray;
                lblTitre.BorderBrush = lblOrg.Background;
                lblTitre.BorderThickness = new Thickness(1);
                lblTitre.Margin = new Thickness(1);
                lblTitre.Width = itemStack2.Width - 4;
                lblTitre.Padding = new Thickness(5, 1, 5, 1);
                itemStack2.Children.Add(lblTitre);

                lblTitre = new Label();
                // The first party line joins strInfoType[10] and strInfoType[9] with a vertical
                // bar.
                lblTitre.Content = strInfoType[10] + " | " + strInfoType[9];
                lblTitre.Margin = new Thickness(1);
                lblTitre.Width = itemStack2.Width - 6;
                lblTitre.Padding = new Thickness(5, 1, 5, 1);
                lblTitre.BorderBrush = Brushes.LightGray;
                lblTitre.BorderThickness = new Thickness(0, 0, 0, 1);
                lblTitre.HorizontalContentAlignment = HorizontalAlignment.Left;
                itemStack2.Children.Add(lblTitre);

                lblTitre = new Label();
                // The second party line prefers strInfoType[7], then strInfoType[14]. Only when
                // both are empty does it show the BP and Email line built from indexes 11, 12 and
                // 19. The next two lines shift to match, so no field is printed twice.
                lblTitre.Content = string.IsNullOrEmpty(strInfoType[7])? (string.IsNullOrEmpty(strInfoType[14])? "BP : " + strInfoType[11] +" " + strInfoType[12]+ " | Email " + strInfoType[19] : strInfoType[14]) : strInfoType[7];
                lblTitre.Margin = new Thickness(1);
                lblTitre.Width = itemStack2.Width - 6;
                lblTitre.Padding = new Thickness(5, 1, 5, 1);
                lblTitre.BorderBrush = Brushes.LightGray;
                lblTitre.BorderThickness = new Thickness(0, 0, 0, 1);
                lblTitre.HorizontalContentAlignment = HorizontalAlignment.Left;
                lblTitre.Foreground = lblGray.Background;
                itemStack2.Children.Add(lblTitre);

                lblTitre = new Label();
                // When indexes 7 and 14 are both empty, the BP line already sits above, so this
                // line shows the four phone fields (15 to 18). Otherwise the BP and Email line
                // moves down to this position.
                lblTitre.Content = string.IsNullOrEmpty(strInfoType[7]) && string.IsNullOrEmpty(strInfoType[14]) ? "TEL : " + strInfoType[15] + " | " + strInfoType[16] + " | " + strInfoType[17] + " | " + strInfoType[18] : "BP : " + strInfoType[11] + " " + strInfoType[12] + " | Email " + strInfoType[19];
                lblTitre.Margin = new Thickness(1);
                lblTitre.Width = itemStack2.Width - 6;
                lblTitre.Padding = new Thickness(5, 1, 5, 1);
                lblTitre.BorderBrush = Brushes.LightGray;
                lblTitre.BorderThickness = new Thickness(0, 0, 0, 1);
                lblTitre.HorizontalContentAlignment = HorizontalAlignment.Left;
                lblTitre.Foreground = lblGray.Background;
                itemStack2.Children.Add(lblTitre);

                lblTitre = new Label();
                // Both of 7 and 14 empty: the last line shows strInfoType[20] and [21]. Otherwise
                // it carries the phone line that was pushed down by one.
                lblTitre.Content = string.IsNullOrEmpty(strInfoType[7]) && string.IsNullOrEmpty(strInfoType[14]) ? strInfoType[20] + " " + strInfoType[21] : "TEL : " + strInfoType[15] + " | " + strInfoType[16] + " | " + strInfoType[17] + " | " + strInfoType[18];
                lblTitre.Margin = new Thickness(1);
                lblTitre.Width = itemStack2.Width - 6;
                lblTitre.Padding = new Thickness(5, 1, 5, 1);
                lblTitre.BorderBrush = Brushes.LightGray;
                lblTitre.BorderThickness = new Thickness(0, 0, 0, 1);
                lblTitre.HorizontalContentAlignment = HorizontalAlignment.Left;
                lblTitre.Foreground = lblGray.Background;
                itemStack2.Children.Add(lblTitre);

                bdr.Child = itemStack;
                bdr2.Child = itemStack2;

                wrapPanelInfoBen.Children.Add(bdr);
                wrapPanelInfoBen.Children.Add(bdr2);
                
                tblSubtitle.Blocks.Add(para2);
                tblSubtitle.Blocks.Add(parasInfos);
                // The filled header cell goes into row 0. The same header is rebuilt for every
                // page, so each printed page repeats the full heading.
                trgp.Rows[0].Cells.Add(tblSubtitle);
                //***************--Fin Paragraphe Titre et Entête Lignes Detail

                //***************--Paragraphe Objet Section
                TableCell tblObjet = new TableCell();
                // This cell gets the column titles, the item lines, the separators and the totals
                // line. It is placed in row 1 only after the page loop decides whether this is the
                // last page.
                tblObjet.ColumnSpan = 40;
                tblObjet.Padding = new Thickness(0, 5, 0, 0);
                tblObjet.BorderBrush = lblGray.Background;
                tblObjet.BorderThickness = new Thickness(0, 0, 0, 0);
                Paragraph paraObjet = new Paragraph();
                paraObjet.Background = lblGray.Background;
                Label lblEntete1 = new Label();
                lblEntete1.Content = ("N°");
                lblEntete1.HorizontalContentAlignment = HorizontalAlignment.Right;
                lblEntete1.BorderBrush = lblGray.Background;
                lblEntete1.Foreground = Brushes.White;
                lblEntete1.BorderThickness = new Thickness(1, 0, 1, 0);
                lblEntete1.Width = double.Parse("25");
                // The column widths 25 + 280 + 150 + 70 + 70 + 70 + 74 add up to 739. Each item
                // cell copies its column title's width, so changing a width here moves the
                // matching data cell as well.
                paraObjet.Inlines.Add(lblEntete1);

                Label lblEntete2 = new Label();
                lblEntete2.Content = ("DESIGNATION");
                lblEntete2.BorderBrush = Brushes.LightGray;
                lblEntete2.Foreground = lblEntete1.Foreground;
                lblEntete2.BorderThickness = new Thickness(0, 0, 1, 0);
                lblEntete2.Width = double.Parse("280"); 
                paraObjet.Inlines.Add(lblEntete2);

                Label lblEntete3 = new Label();
                lblEntete3.Content = ("REFERENCE");
                lblEntete3.BorderBrush = Brushes.LightGray;
                lblEntete3.Foreground = lblEntete1.Foreground;
                lblEntete3.BorderThickness = new Thickness(0, 0, 1, 0);
                lblEntete3.Width = double.Parse("150");
                paraObjet.Inlines.Add(lblEntete3);

                Label lblEntete4 = new Label();
                lblEntete4.Content = ("QUANTITE");
                lblEntete4.HorizontalContentAlignment = HorizontalAlignment.Right;
                lblEntete4.BorderBrush = Brushes.LightGray;
                lblEntete4.Foreground = lblEntete1.Foreground;
                lblEntete4.BorderThickness = new Thickness(0, 0, 1, 0);
                lblEntete4.Width = double.Parse("70");
                paraObjet.Inlines.Add(lblEntete4);

                Label lblEntete5 = new Label();
                lblEntete5.Content = ("NUM LOT");
                lblEntete5.HorizontalContentAlignment = HorizontalAlignment.Right;
                lblEntete5.BorderBrush = Brushes.LightGray;
                lblEntete5.Foreground = lblEntete1.Foreground;
                lblEntete5.BorderThickness = new Thickness(0, 0, 1, 0);
                lblEntete5.Width = double.Parse("70");
                paraObjet.Inlines.Add(lblEntete5);

                Label lblEntete6 = new Label();
                lblEntete6.Content = ("FABRIQ.");
                lblEntete6.HorizontalContentAlignment = HorizontalAlignment.Right;
                lblEntete6.BorderBrush = Brushes.LightGray;
                lblEntete6.Foreground = lblEntete1.Foreground;
                lblEntete6.BorderThickness = new Thickness(0, 0, 1, 0);
                lblEntete6.Width = double.Parse("70");
                paraObjet.Inlines.Add(lblEntete6);

                Label lblEntete7 = new Label();
                lblEntete7.Content = ("EXPIRAT°");
                lblEntete7.HorizontalContentAlignment = HorizontalAlignment.Right;
                lblEntete7.BorderBrush = lblGray.Background;
                lblEntete7.Foreground = lblEntete1.Foreground;
                lblEntete7.BorderThickness = new Thickness(0, 0, 1, 0);
                lblEntete7.Width = double.Parse("74");
                paraObjet.Inlines.Add(lblEntete7);
                tblObjet.Blocks.Add(paraObjet);
                //***************-Fin Paragraphe Objet Section

                //***************--Paragraphe lignes Operations
                int z = 1;
                // z numbers the paragraphs on the current page, starting at 1, and decides their
                // shading. sumTot holds the current row's quantity, not a sum.
                double sumTot = 0;

                // The page takes at most the capacity measured for it. Every form row the cursor
                // visits uses one iteration, including rows that print nothing, so skipped rows
                // also use up slots.
                for (int i = 0; i < nbreLignePage[pgeActuel]; i++)
                {
                    if (nbreEnre <= 0)
                        break;

                    // The cursor continues from where the previous page stopped because nbreEntete
                    // is not reset between pages.
                    WrapPanel wPanel = spCorpsLigneType.Children[nbreEntete] as WrapPanel;
                    TextBox tbxName = wPanel.Children[11] as TextBox;

                    if (tbxName.Text != "")
                    {
                        TextBox tbox = wPanel.Children[4] as TextBox;
                        sumTot = double.Parse(tbox.Text);
                        if (sumTot > 0)
                        {
                            Paragraph paraObjet2 = new Paragraph();
                            paraObjet2.Name = "_ligneOp" + z;
                            // Even z values get the shading brush taken from the form, and odd
                            // values stay transparent. Because z counts only printed rows on this
                            // page, shading alternates from the first printed line of each page.
                            paraObjet2.Background = z % 2 == 0 ? lblWitSmoke.Background : System.Windows.Media.Brushes.Transparent;
                            paraObjet2.Margin = new Thickness(0, 0, 0.5, 0);
                            ComboBox cBx = wPanel.Children[1] as ComboBox;

                            TextBox tBx = new TextBox();
                            tBx.Name = "_entete2L" + z;
                            tBx.Text = cBx.Text;
                            tBx.Width = lblEntete2.Width;
                            tBx.BorderBrush = lblGray.Background;
                            tBx.BorderThickness = lblEntete2.BorderThickness;
                            tBx.Background = Brushes.Transparent;
                            // Designations over 50 characters wrap at 44 units tall; others stay
                            // on one line at 22. Every other cell in the row copies this height
                            // and wrapping so the columns line up.
                            tBx.TextWrapping = tBx.Text.Length > nbreCount ? TextWrapping.Wrap : TextWrapping.NoWrap;
                            tBx.Height = tBx.Text.Length > nbreCount ? 44 : 22;
                            tBx.VerticalContentAlignment = VerticalAlignment.Center;

                            TextBox tBx1 = new TextBox();
                            tBx1.Name = "_entete1L" + z;
                            // The row number is the form row's position plus one, not z. Numbering
                            // therefore follows the source panel and continues across pages.
                            tBx1.Text = (nbreEntete + 1).ToString();
                            tBx1.Width = lblEntete1.Width;
                            tBx1.BorderBrush = lblEntete1.BorderBrush;
                            tBx1.BorderThickness = lblEntete1.BorderThickness;
                            tBx1.HorizontalContentAlignment = lblEntete1.HorizontalContentAlignment;
                            tBx1.Background = Brushes.Transparent;
                            tBx1.Height = tBx.Height;
                            tBx1.TextWrapping = tBx.TextWrapping;
                            tBx1.VerticalContentAlignment = tBx.VerticalContentAlignment;

                            paraObjet2.Inlines.Add(tBx1);
                            paraObjet2.Inlines.Add(tBx);

                            TextBox tBx2 = wPanel.Children[2] as TextBox;
                            TextBox tBx3 = new TextBox();
                            tBx3.Name = "_entete3L" + z;
                            tBx3.Text = tBx2.Text;
                            tBx3.Width = lblEntete3.Width;
                            tBx3.BorderBrush = lblGray.Background;
                            tBx3.BorderThickness = lblEntete3.BorderThickness;
                            tBx3.HorizontalContentAlignment = lblEntete3.HorizontalContentAlignment;
                            tBx3.Background = Brushes.Transparent;
                            tBx3.Height = tBx.Height;
                            tBx3.TextWrapping = tBx.TextWrapping;
                            tBx3.VerticalContentAlignment = tBx.VerticalContentAlignment;
                            paraObjet2.Inlines.Add(tBx3);

                            //----------Total Qte
                            TextBox tBx5 = new TextBox();
                            tBx5.Name = "_entete4L" + z;
                            // The quantity is printed with the format string that
                            // lesFonctions.format returns for the value and the configured
                            // precision. The totals line and the closing "articles" line use the
                            // same format.
                            tBx5.Text = sumTot.ToString(lesFonction.format(sumTot.ToString(), preDecim));
                            totQte = totQte + sumTot;
                            // Column 8 of the form row is parsed and added to totQteProg. That
                            // total is later written out through MontantLettre on the closing
                            // section for non-"S" types.
                            totQteProg = totQteProg + double.Parse((wPanel.Children[8] as TextBox).Text);
                            
                            tBx5.Width = lblEntete4.Width;
                            tBx5.BorderBrush = lblGray.Background;
                            tBx5.BorderThickness = lblEntete4.BorderThickness;
                            tBx5.HorizontalContentAlignment = lblEntete4.HorizontalContentAlignment;
                            tBx5.Background = Brushes.Transparent;
                            tBx5.Height = tBx.Height;
                            tBx5.TextWrapping = tBx.TextWrapping;
                            tBx5.VerticalContentAlignment = tBx.VerticalContentAlignment;
                            paraObjet2.Inlines.Add(tBx5);

                            ComboBox cBx1 = wPanel.Children[5] as ComboBox;
                            TextBox tBx6 = new TextBox();
                            tBx6.Name = "_entete5L" + z;
                            tBx6.Text = cBx1.Text;
                            tBx6.Width = lblEntete5.Width;
                            tBx6.BorderBrush = lblGray.Background;
                            tBx6.BorderThickness = lblEntete5.BorderThickness;
                            tBx6.HorizontalContentAlignment = lblEntete5.HorizontalContentAlignment;
                            tBx6.Background = Brushes.Transparent;
                            tBx6.Height = tBx.Height;
                            tBx6.TextWrapping = tBx.TextWrapping;
                            tBx6.VerticalContentAlignment = tBx.VerticalContentAlignment;
                            paraObjet2.Inlines.Add(tBx6);

                            Microsoft.Windows.Controls.DatePicker dtp = wPanel.Children[6] as Microsoft.Windows.Controls.DatePicker;
                            TextBox tBx7 = new TextBox();
                            tBx7.Name = "_entete6" + z;
                            // The fabrication and expiry cells copy each DatePicker's displayed
                            // text, not a parsed date, so whatever the picker shows is printed as
                            // is.
                            tBx7.Text = dtp.Text;
                            tBx7.Width = lblEntete6.Width;
                            tBx7.BorderBrush = lblGray.Background;
                            tBx7.BorderThickness = lblEntete6.BorderThickness;
                            tBx7.HorizontalContentAlignment = lblEntete6.HorizontalContentAlignment;
                            tBx7.Background = Brushes.Transparent;
                            tBx7.Height = tBx.Height;
                            tBx7.TextWrapping = tBx.TextWrapping;
                            tBx7.VerticalContentAlignment = tBx.VerticalContentAlignment;
                            paraObjet2.Inlines.Add(tBx7);

                            dtp = wPanel.Children[7] as Microsoft.Windows.Controls.DatePicker;
                            TextBox tBx8 = new TextBox();
                            tBx8.Name = "_entete7" + z;
                            tBx8.Text = dtp.Text;
                            tBx8.Width = lblEntete7.Width;
                            tBx8.BorderBrush = lblGray.Background;
                            tBx8.BorderThickness = lblEntete7.BorderThickness;
                            tBx8.HorizontalContentAlignment = lblEntete7.HorizontalContentAlignment;
                            tBx8.Background = Brushes.Transparent;
                            tBx8.Height = tBx.Height;
                            tBx8.TextWrapping = tBx.TextWrapping;
                            tBx8.VerticalContentAlignment = tBx.VerticalContentAlignment;
                            paraObjet2.Inlines.Add(tBx8);
                            tblObjet.Blocks.Add(paraObjet2);
                            z++;
                            // nbreEnre drops only when a row is actually printed; the matching
                            // drop for empty-name rows is in the else branch. A named
                            // zero-quantity row was already taken off in the first pass.
                            nbreEnre--;
                        }
                    }
                    else
                    {
                        nbreEnre--;
                    }
                    // The cursor moves after every visited row, printed or not, so the next page
                    // begins at the first row not yet examined.
                    nbreEntete++;
                }

                //---------------
                Paragraph paraObjet3 = new Paragraph();
                paraObjet3.Name = "_ligneOp" + z;
                Label lblPtiligne = new Label();
                // A 1-unit-high, 739-wide bordered label draws a horizontal rule as wide as the
                // seven columns.
                lblPtiligne.Width = double.Parse("739");
                lblPtiligne.Height = double.Parse("1");
                lblPtiligne.BorderBrush = lblGray.Background;
                lblPtiligne.BorderThickness = new Thickness(1);
                paraObjet3.Inlines.Add(lblPtiligne);
                tblObjet.Blocks.Add(paraObjet3);
                z++;

                //-------S/Total-----
                Paragraph paraObjetTot = new Paragraph();
                paraObjetTot.Name = "_ligneOp" + z;
                lblTitre = new Label();
                
                lblTitre.BorderBrush = lblGray.Background;
                lblTitre.Background = lblGray.Background;
                lblTitre.BorderThickness = new Thickness(1, 0, 0, 0);
                lblTitre.Width = double.Parse("25");
                paraObjetTot.Inlines.Add(lblTitre);

                lblTitre = new Label();
                lblTitre.Content = ("TOTAUX : ");
                lblTitre.HorizontalContentAlignment = HorizontalAlignment.Right;
                lblTitre.BorderBrush = lblGray.Background;
                lblTitre.BorderThickness = new Thickness(0, 0, 1, 0);
                // The "TOTAUX" label spans the designation and reference columns (280 + 150 =
                // 430). This keeps the total under the quantity column after the 25-unit spacer.
                lblTitre.Width = lblEntete2.Width + lblEntete3.Width;
                paraObjetTot.Inlines.Add(lblTitre);

                lblTitre = new Label();
                // totQte is a running total, so each page's totals line shows the quantity of
                // every row printed so far, including earlier pages.
                lblTitre.Content = totQte.ToString(lesFonction.format(totQte.ToString(), preDecim)); 
                lblTitre.HorizontalContentAlignment = lblEntete4.HorizontalContentAlignment;
                lblTitre.BorderBrush = lblGray.Background;
                lblTitre.BorderThickness = new Thickness(0, 0, 1, 0);
                lblTitre.Width = lblEntete4.Width;
                paraObjetTot.Inlines.Add(lblTitre);

                lblTitre = new Label();
                lblTitre.Content = ("--");
                lblTitre.HorizontalContentAlignment = HorizontalAlignment.Right;
                lblTitre.BorderBrush = lblGray.Background;
                lblTitre.BorderThickness = new Thickness(0, 0, 1, 0);
                lblTitre.Width = lblEntete5.Width;
                paraObjetTot.Inlines.Add(lblTitre);

                lblTitre = new Label();
                lblTitre.Content = ("--");
                lblTitre.HorizontalContentAlignment = lblEntete6.HorizontalContentAlignment;
                lblTitre.BorderBrush = lblGray.Background;
                lblTitre.BorderThickness = new Thickness(0, 0, 1, 0);
                lblTitre.Width = lblEntete6.Width;
                paraObjetTot.Inlines.Add(lblTitre);

                lblTitre = new Label();
                lblTitre.Content = ("--");
                lblTitre.BorderBrush = lblGray.Background;
                lblTitre.BorderThickness = new Thickness(0, 0, 1, 0);
                lblTitre.Width = lblEntete7.Width;
                paraObjetTot.Inlines.Add(lblTitre);

                tblObjet.Blocks.Add(paraObjetTot);
                z++;
                //-------Fin S/Total-----

                paraObjet3 = new Paragraph();
                paraObjet3.Name = "_ligneOp" + z;
                lblPtiligne = new Label();
                lblPtiligne.Width = double.Parse("739");
                lblPtiligne.Height = double.Parse("1");
                lblPtiligne.BorderBrush = lblGray.Background; 
                lblPtiligne.BorderThickness = new Thickness(1);
                paraObjet3.Inlines.Add(lblPtiligne);

                //*****************-- Page suivante
                if (nbreEnre <= 0)
                {
                    // nbreEnre at zero means this page holds the final row. The rule and item cell
                    // go to row 1, and the closing section is built into row 2.
                    tblObjet.Blocks.Add(paraObjet3);
                    trgp.Rows[1].Cells.Add(tblObjet);
                    z++;

                //*****************--Arrétée Section
                    TableCell tblCachet = new TableCell();
                    // The closing cell has side and bottom borders only; it continues the frame of
                    // the item area above.
                    tblCachet.ColumnSpan = 40;
                    tblCachet.Padding = new Thickness(0);
                    tblCachet.BorderBrush = lblGray.Background;
                    tblCachet.BorderThickness = new Thickness(1,0,1,1);
                    paraObjet3 = new Paragraph();
                    paraObjet3.Name = "_ligneOp" + z;

                    WrapPanel wPanelCachet = new WrapPanel();

                    lblTitre = new Label();
                    lblTitre.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lblTitre.Width = double.Parse("135");
                    lblTitre.Content = ("Arrêté le présent bon à :");
                    lblTitre.Foreground = Brushes.Gray;
                    lblTitre.Padding = new Thickness(1, 10, 3, 1);
                    wPanelCachet.Children.Add(lblTitre);

                    lblTitre = new Label();
                    lblTitre.Width = double.Parse("600");
                    // The closing statement repeats the cumulative quantity total, formatted as in
                    // the totals line, followed by " articles".
                    lblTitre.Content =totQte.ToString(lesFonction.format(totQte.ToString(), preDecim))+ " articles";
                    lblTitre.BorderBrush = Brushes.LightGray;
                    lblTitre.BorderThickness = new Thickness(0, 0, 0, 1);
                    lblTitre.Padding = new Thickness(1, 10, 1, 1);
                    wPanelCachet.Children.Add(lblTitre);
                    paraObjet3.Inlines.Add(wPanelCachet);

                    // Only types not starting with "S" get the valuation line. It shows the text
                    // lesFonctions.MontantLettre produces from the column-8 total.
                    if (!strType.StartsWith("S"))
                    {
                        wPanelCachet = new WrapPanel();

                        lblTitre = new Label();
                        lblTitre.HorizontalContentAlignment = HorizontalAlignment.Right;
                        lblTitre.Width = double.Parse("135");
                        lblTitre.Content = ("Articles évalués à :");
                        lblTitre.Foreground = Brushes.Gray;
                        lblTitre.Padding = new Thickness(1, 10, 3, 1);
                        wPanelCachet.Children.Add(lblTitre);

                        lblTitre = new Label();
                        lblTitre.Width = double.Parse("600");
                        lblTitre.Content =(lesFonction.MontantLettre(totQteProg.ToString()));
                        lblTitre.BorderBrush = Brushes.LightGray;
                        lblTitre.BorderThickness = new Thickness(0, 0, 0, 1);
                        lblTitre.Padding = new Thickness(1, 10, 1, 1);
                        wPanelCachet.Children.Add(lblTitre);
                        paraObjet3.Inlines.Add(wPanelCachet);
                    }
                    

                    wPanelCachet = new WrapPanel();
                    wPanelCachet.Margin = new Thickness(0, 10, 0, 0);

                    StackPanel itemStack3 = new StackPanel();

                    //----Gauche---
                    txtBlock = new TextBlock();
                    txtBlock.Text = "";
                    txtBlock.Height = double.Parse("70"); 
                    txtBlock.TextWrapping = TextWrapping.Wrap;
                    // The left signature area reuses the conditions box width (365), and its text
                    // stack takes half of it (182.5). This keeps the left stamp under the
                    // conditions box.
                    txtBlock.Width = itemStack.Width;
                    txtBlock.Padding = new Thickness(5, 10, 5, 1);
                    txtBlock.VerticalAlignment = VerticalAlignment.Center;
                    itemStack3.Children.Add(txtBlock);

                    WrapPanel wPanelCsgGAuch = new WrapPanel();
                    wPanelCsgGAuch.Width = itemStack.Width;
                    StackPanel itemStackVide = new StackPanel();
                    itemStackVide.Width = wPanelCsgGAuch.Width / 2;
                    
                    lblTitre = new Label();
                    lblTitre.Width = itemStackVide.Width;
                    lblTitre.Content = "A ............... le ..................................";
                    lblTitre.Foreground = Brushes.Gray;
                    lblTitre.HorizontalContentAlignment = HorizontalAlignment.Right;
                    itemStackVide.Children.Add(lblTitre);

                    lblTitre = new Label();
                    lblTitre.Width = itemStackVide.Width;
                    lblTitre.Content = "Le bénéficiaire";
                    lblTitre.Foreground = lblOrg.Background;
                    lblTitre.HorizontalContentAlignment = HorizontalAlignment.Right;
                    itemStackVide.Children.Add(lblTitre);

                    lblTitre = new Label();
                    lblTitre.Width = itemStackVide.Width;
                    lblTitre.Content = "";
                    lblTitre.Foreground = lblOrg.Background;
                    lblTitre.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lblTitre.Padding = new Thickness(0, 0, 5, 0);
                    itemStackVide.Children.Add(lblTitre);

                    wPanelCsgGAuch.Children.Add(itemStackVide);

                    Border bdrCachetG = new Border();

                    // The left stamp image is reached through a fixed chain: wpLesCachet child 0,
                    // then its child 1 Border, then the Border's StackPanel, then that panel's
                    // first child. Any other layout makes a cast return null and throw.
                    WrapPanel wPanelCachet1 = wpLesCachet.Children[0] as WrapPanel;
                    Border brdCachet1 = wPanelCachet1.Children[1] as Border;
                    StackPanel stPanelCachet1 = brdCachet1.Child as StackPanel;
                    Image imgCachet1 = stPanelCachet1.Children[0] as Image;

                    // The left stamp area, 90 high and half the width, appears only for types not
                    // starting with "S".
                    if (!strType.StartsWith("S"))
                    {
                        bdrCachetG.Margin = new Thickness(0, 1, 0, 1);
                        bdrCachetG.Width = wPanelCsgGAuch.Width / 2;
                        bdrCachetG.Height = double.Parse("90");
                        // An image is copied into the stamp area only when its source is set and
                        // is not a pack resource URI. Otherwise the bordered area stays empty for
                        // a handwritten stamp.
                        if ((imgCachet1.Source != null) && !(imgCachet1.Source.ToString()).StartsWith("pack"))
                        {
                            Image _img = new Image();
                            _img.Height = double.Parse("75");
                            _img.Source = imgCachet1.Source;
                            bdrCachetG.Child = _img;
                        }
                        wPanelCsgGAuch.Children.Add(bdrCachetG);
                    }

                    itemStack3.Children.Add(wPanelCsgGAuch);
                    wPanelCachet.Children.Add(itemStack3);

                    lblTitre = new Label();
                    // A 1-unit-wide bordered label, with 10 units of margin top and bottom, draws
                    // the vertical divider between the two signature halves.
                    lblTitre.Width = double.Parse("1");
                    lblTitre.BorderThickness = new Thickness(1);
                    lblTitre.BorderBrush = Brushes.Gray;
                    lblTitre.Margin = new Thickness(0, 10, 0, 10);
                    wPanelCachet.Children.Add(lblTitre);

                    //----Droite---
                    itemStack3 = new StackPanel();

                    txtBlock = new TextBlock();
                    txtBlock.Text = "";
                    txtBlock.Height = double.Parse("70"); 
                    txtBlock.TextWrapping = TextWrapping.Wrap;
                    // The right signature area reuses the party box width (370), half of it (185)
                    // for the text. The place name comes from the global _VilleStruc.
                    txtBlock.Width = itemStack2.Width;
                    txtBlock.Padding = new Thickness(5, 10, 5, 1);
                    txtBlock.VerticalAlignment = VerticalAlignment.Center;
                    itemStack3.Children.Add(txtBlock);

                    WrapPanel wPanelCsgDroit = new WrapPanel();
                    wPanelCsgDroit.Width = itemStack2.Width;

                    StackPanel itemStackVide1 = new StackPanel();
                    itemStackVide1.Width = wPanelCsgDroit.Width / 2;

                    lblTitre = new Label();
                    lblTitre.Width = itemStackVide1.Width;
                    lblTitre.Content = "A " + varsGlobe._VilleStruc +" le ..................................";
                    lblTitre.Foreground = Brushes.Gray;
                    lblTitre.HorizontalContentAlignment = HorizontalAlignment.Right;
                    itemStackVide1.Children.Add(lblTitre);

                    lblTitre = new Label();
                    lblTitre.Width = itemStackVide1.Width;
                    lblTitre.Content = "Le comptable gestionnaire";
                    lblTitre.Foreground = lblOrg.Background;
                    lblTitre.HorizontalContentAlignment = HorizontalAlignment.Right;
                    itemStackVide1.Children.Add(lblTitre);

                    lblTitre = new Label();
                    lblTitre.Width = itemStackVide1.Width;
                    // The third line names the approver from the globals _AprouvPar2 and
                    // _StAprouvPar2, joined by a vertical bar.
                    lblTitre.Content = varsGlobe._AprouvPar2 + " | " + varsGlobe._StAprouvPar2;
                    
                    lblTitre.Foreground = lblOrg.Background;
                    lblTitre.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lblTitre.Padding = new Thickness(0, 0, 5, 0);
                    itemStackVide1.Children.Add(lblTitre);

                    wPanelCsgDroit.Children.Add(itemStackVide1);

                    Border bdrCachetD = new Border();
                    bdrCachetD.Margin = new Thickness(0, 1, 0, 1);
                    bdrCachetD.Width = wPanelCsgDroit.Width / 2;
                    bdrCachetD.Height = double.Parse("90");

                    // The right stamp follows the same child path but from wpLesCachet child 1.
                    // Unlike the left stamp, it is shown for every document type.
                    wPanelCachet1 = wpLesCachet.Children[1] as WrapPanel;
                    brdCachet1 = wPanelCachet1.Children[1] as Border;
                    stPanelCachet1 = brdCachet1.Child as StackPanel;
                    imgCachet1 = stPanelCachet1.Children[0] as Image;
                    if ((imgCachet1.Source != null) && !(imgCachet1.Source.ToString()).StartsWith("pack"))
                    {
                        Image _img = new Image();
                        _img.Height = double.Parse("75");
                        _img.Source = imgCachet1.Source;
                        bdrCachetD.Child = _img;
                    }
                    wPanelCsgDroit.Children.Add(bdrCachetD);

                    itemStack3.Children.Add(wPanelCsgDroit);
                    wPanelCachet.Children.Add(itemStack3);
                    
                    paraObjet3.Inlines.Add(wPanelCachet);
                    tblCachet.Blocks.Add(paraObjet3);
                    trgp.Rows[2].Cells.Add(tblCachet);
                }
                else
                {
                    lblTitre = new Label();
                    lblTitre.Width = double.Parse("739");
                    lblTitre.FontSize = double.Parse("15");
                    lblTitre.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lblTitre.Foreground = lblOrg.Background;
                    // pgeActuel is still zero-based here, so the page after the current one is
                    // pgeActuel + 2. On the first page (pgeActuel 0) this prints "Suite à la page
                    // : 2". The label goes into the same paragraph as the rule built above.
                    lblTitre.Content = ("Suite à la page : " + (pgeActuel + 2));
                    lblTitre.BorderBrush = lblGray.Background;
                    lblTitre.BorderThickness = new Thickness(1,0,1,1);
                    paraObjet3.Inlines.Add(lblTitre);
                    tblObjet.BorderBrush = lblGray.Background;
                    tblObjet.Blocks.Add(paraObjet3);
                    trgp.Rows[1].Cells.Add(tblObjet);
                    z++;
                }
                //*****************--Fin Arrétée Section

                //*****************--Paragraphe Pied de page
                TableCell tblSubtitle2 = new TableCell();
                // The footer cell in row 3 has an orange bottom border and right-aligned contents:
                // the page badge, the print time, and the usage line.
                tblSubtitle2.ColumnSpan = 40;
                tblSubtitle2.Padding = new Thickness(0,3,0,0);
                tblSubtitle2.BorderBrush = lblOrg.Background;
                tblSubtitle2.BorderThickness = new Thickness(0, 0, 0, 1);
                Paragraph para4 = new Paragraph();
                para4.TextAlignment = TextAlignment.Right;
                // The page index moves forward here, after the body is built, so the badge shows a
                // one-based number ("PAGE 1" for the first page). The next loop iteration then
                // reads the next capacity slot.
                pgeActuel++;
                    lblTitre = new Label();
                    lblTitre.Content = ("PAGE " + pgeActuel );
                    lblTitre.Padding = new Thickness(2);
                    lblTitre.Foreground = Brushes.White;
                    lblTitre.Background = lblOrg.Background;
                    lblTitre.Width = double.Parse("45");
                    lblTitre.FontSize = double.Parse("10");
                    para4.Inlines.Add(lblTitre);

                    lblTitre = new Label();
                    // The print timestamp is taken from the clock at the moment each page is
                    // built, so pages of one document can show slightly different times.
                    lblTitre.Content = "Imprimé le " + DateTime.Now;
                    lblTitre.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lblTitre.Padding = new Thickness(0);
                    lblTitre.Foreground = Brushes.LightBlue;
                    lblTitre.FontSize = double.Parse("10");
                    lblTitre.Width = double.Parse("194");
                    para4.Inlines.Add(lblTitre);

                    string strMean = "";
                    // For a licence value starting with "Licence", only the text after the first
                    // '|' is shown. For example, "Licence|X" gives "X". If there is no '|',
                    // IndexOf returns -1, so the whole value is kept; any other licence value is
                    // printed unchanged.
                    if (varsGlobe._Licence.StartsWith("Licence"))
                    {
                    string vTmp = (varsGlobe._Licence).Substring(varsGlobe._Licence.IndexOf('|') + 1);
                        strMean = "utilisation strictement réservée à" + vTmp;
                    }
                    else
                    {
                        strMean = (varsGlobe._Licence);
                    }
                    lblTitre = new Label();
                    lblTitre.Content = "Par le logiciel skyCompta matière 1.2 >>> " + strMean;
                    lblTitre.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lblTitre.Padding = new Thickness(25,0,0,0);
                    lblTitre.Foreground = Brushes.LightGray;
                    lblTitre.FontSize = double.Parse("10");
                    lblTitre.Width = double.Parse("500");
                    para4.Inlines.Add(lblTitre);
                    tblSubtitle2.Blocks.Add(para4);
                    trgp.Rows[3].Cells.Add(tblSubtitle2);

                //***************-END Paragraphe Pied de page
                }
            }
            catch (Exception exc)
            {
                // Any failure, such as a bad date, number or form layout, is reported in an error
                // box instead of being thrown. Execution then falls through to return the document
                // with the pages finished so far.
                MessageBox.Show("Erreur : " + exc.Message, "Compta Mat : Impression", MessageBoxButton.OK, MessageBoxImage.Error);

            }
            // The document is returned unpaginated. Page breaks come from the viewer or printer
            // applying MinPageHeight to the sequence of per-page tables.
            return flowDoc;
        }

    }
}
