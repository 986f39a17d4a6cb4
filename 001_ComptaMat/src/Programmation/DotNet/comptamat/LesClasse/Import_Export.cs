/*
 * Builds a printable WPF FlowDocument for an order form from on-screen controls: a logo image, a
 * type string, an array of header fields, a panel of line rows, observation texts and a panel
 * holding two stamp images. A first pass over the line rows counts the rows that will print and
 * works out how many source rows each page may take, lowering a page's capacity for each long
 * designation. A second loop then adds one four-row Table per page with a header block, the line
 * grid with running totals and a footer, and adds the closing summary and signature block only
 * once no rows are left. Totals and the source-row cursor are shared between pages, so pages must
 * be built in order. Any exception is shown in a message box and the document built so far is
 * returned.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace ComptaMat
{
    public partial class Import_Export
    {


        /// <summary>
        /// Reads the line rows by position: each child of spCorpsLigneType must be a WrapPanel
        /// whose child 1 is a ComboBox (DESIGNATION) and whose children 3 (PRIX UNIT), 4
        /// (QUANTITE), 8 (VALEUR), 11 and 12 (NATURE) are TextBoxes, with 3, 4 and 8 parseable as
        /// doubles. strInfoType[1] and [2] must parse as dates, strTotOberv needs indexes 2 and 3,
        /// and wpLesCachet needs two children of the nested shape read near the end.
        /// </summary>
        public FlowDocument documentImpressionOrdre( Image imgLogoS , string strType , string[] strInfoType , StackPanel spCorpsLigneType , string[] strTotOberv , WrapPanel wpLesCachet )
        {
            // The document is created before the try so that it can still be returned, possibly
            // half built, when the catch reports an error.
            FlowDocument document = new FlowDocument();
            try
            {
                document.Name = "flowDoc";
                document.FontFamily = new FontFamily("Arial");
                document.FontSize = 11.5;
                // ColumnWidth 850 and MinPageHeight 1120 set the page geometry; the content below
                // is laid out at fixed widths of up to 739 units inside the table margins.
                document.ColumnWidth = 850;
                document.MinPageHeight = 1120;
                document.Foreground = Brushes.Black;
                document.FontWeight = FontWeights.ExtraLight;

                // These three Labels only hold brushes: lblBord gives the gray border colour,
                // lblFond the accent colour and lblFondLigne the shading for alternate line rows;
                // their Background values are read throughout the method.
                Label lblBord = new Label();
                lblBord.Background = Brushes.Gray;
                Label lblFond = new Label();
                // The accent is green when strType starts with a lowercase "e" and orange
                // otherwise, since StartsWith is case-sensitive; for example "entrée" gives green
                // and "sortie" gives orange.
                lblFond.Background = strType.StartsWith( "e" ) ? Brushes.Green : Brushes.Orange ;
                Label lblFondLigne = new Label();
                // fonct supplies the format strings from format and the text from MontantLettre
                // used below; precDeci, parsed from varsGlobe._PrecisionDeci, goes with every
                // number, and a value that is not an integer throws and ends in the catch.
                lesFonctions fonct = new lesFonctions();
                // precision decimal
                int precDeci = Int32.Parse(varsGlobe._PrecisionDeci);

                // iNbLinesTot starts as the number of source rows. The first pass subtracts filled
                // rows whose quantity is not positive, and the page loop subtracts each printed
                // row and each row with an empty child 11, so it reaches zero once the last row
                // that prints or is empty has been visited; trailing rows with a non-positive
                // quantity are never reached.
                int iNbLinesTot = spCorpsLigneType.Children.Count;
                // boulce affichage page avant calcul nb ligne par page
                int iAffIndex = 20;
                // iAffIndex, set to 20 just above, is the capacity of the page being sized,
                // iAffIndexNbPage the page slot it belongs to and iAffLigneIndex the count of
                // filled rows; iNbPage is reset after the pass and reused as the page counter.
                int iAffIndexNbPage = 0;
                int iAffLigneIndex = 0;
                int iNbPage = 0;
                // iTabAffIndex holds one capacity per page in 100 slots, each preset to 20; the
                // page loop reads iTabAffIndex[iNbPage] as the number of source rows to visit on
                // that page.
                int[] iTabAffIndex = new int[100];
                for (int idx = 0; idx < 100; idx++)
                {
                    iTabAffIndex[idx] = iAffIndex;
                }
                // A designation longer than iMaxCarac characters is printed on two lines (height
                // 44 instead of 22), so each such row costs its page one row of capacity.
                int iMaxCarac = 50;
                // First pass, which builds nothing. Only rows whose child 11 has text are counted;
                // among those, rows with a positive quantity and a long designation lower the
                // current page's capacity, and rows with a zero or negative quantity are removed
                // from iNbLinesTot.
                foreach ( var item in spCorpsLigneType.Children )
                {
                    WrapPanel wp = item as WrapPanel;
                    TextBox txt6 = wp.Children[11] as TextBox;
                    // Checked before the counter is incremented, so the shading brush is copied
                    // from any row visited while exactly one filled row has been counted, that is
                    // from the row after the first filled row up to and including the second
                    // filled row; the last such row wins.
                    if (iAffLigneIndex == 1)
                    {
                        lblFondLigne.Background = wp.Background;
                    }
                    if (!string.IsNullOrEmpty(txt6.Text))
                    {
                        // txt6 is reused to read child 4, the quantity printed under QUANTITE;
                        // Double.Parse throws on empty or non-numeric text.
                        txt6 = wp.Children[4] as TextBox;
                        iAffLigneIndex++;
                        // boulce affichage page avant calcul nb ligne par page
                        if ( Double.Parse( txt6.Text ) > 0 )
                        {
                            // The text measured against iMaxCarac is the ComboBox text of child 1,
                            // the same text printed in the DESIGNATION column.
                            ComboBox cmb = wp.Children[1] as ComboBox;
                            if (cmb.Text.Length > iMaxCarac)
                            {
                                // Worked case: with three long designations on the first page the
                                // capacity goes 20, 19, 18, 17 and iTabAffIndex[0] ends at 17, so
                                // the page loop visits 17 source rows for page 1.
                                iAffIndex--;
                                iTabAffIndex[iAffIndexNbPage] = iAffIndex;

                                // A page slot closes when its capacity has dropped to 10 or when
                                // the filled-row count is a multiple of 20; the next slot starts
                                // again at 20 and the closed slot keeps its last value. Both
                                // checks run only on a long-designation row, so a page without
                                // long rows keeps the default 20.
                                if (iAffIndex == 10 ||  (iAffLigneIndex % 20 ) == 0 )
                                {
                                    iAffIndex = 20;
                                    iAffIndexNbPage++;
                                }

                            }
                        }
                        else
                        {
                            // Filled rows with a quantity of zero or less are never printed;
                            // removing them here lets the page loop stop when iNbLinesTot reaches
                            // zero, because that loop does not decrement for them.
                            iNbLinesTot--;
                        }
                        
                    }
                }
                // iAffLigneIndex now becomes the index of the next source row to read, carried
                // from one page to the next, and iNbPage the zero-based page being built.
                iAffLigneIndex = 0;
                iNbPage = 0;
                // The totals are declared outside the page loop, so they accumulate over all
                // pages: each page's TOTAUX row shows the running quantity and value up to that
                // page, and the last page shows the grand totals.
                double dblTotal = 0;
                double dblSousTotal = 0;
                // One pass per page: each adds a Table whose four rows hold the header (row 0),
                // the line grid with totals (row 1), the closing summary and signatures on the
                // last page only (row 2) and the footer (row 3).
                while (iNbLinesTot > 0)
                {
                    // The table is added to the document at once and filled afterwards; the 15
                    // left and 35 right margins with no cell spacing frame the 739-wide content.
                    Table table = new Table();
                    table.Margin = new Thickness(15 , 0 , 35 , 0 );
                    table.CellSpacing = 0;
                    document.Blocks.Add(table);
                    // Every cell below spans all 40 columns, so each table row is a single
                    // full-width cell and the columns only give the span something to cover.
                    for (int i = 0; i < 40; i++)
                    {
                        table.Columns.Add(new TableColumn());
                    }
                    TableRowGroup tableRowGroup = new TableRowGroup();
                    table.RowGroups.Add(tableRowGroup);

                    // All four rows are created up front because rows 0 to 3 are addressed by
                    // index below, even on pages where row 2 stays empty.
                    for (int i = 0; i < 4; i++)
                    {
                        tableRowGroup.Rows.Add(new TableRow());
                    }
                    // entete 1 ------------------------------------------
                    TableCell tableCell = new TableCell();
                    // Header cell: a StackPanel of controls inside a Paragraph with the logo or
                    // title, the date, the varsGlobe heading lines, the reference box and the
                    // coloured order title, followed by a second paragraph with the conditions and
                    // party boxes.
                    tableCell.ColumnSpan = 40;
                    Paragraph paragraphSsEntet1 = new Paragraph();
                    StackPanel spMain = new StackPanel();
                    paragraphSsEntet1.Inlines.Add(spMain);
                    WrapPanel wpRow = new WrapPanel();
                    wpRow.Margin = new Thickness(0, 10, 0, 0);
                    spMain.Children.Add(wpRow);
                    Label lblEntet = new Label();

                    bool flgLib = false;
                    // A logo whose Source URI does not start with the "pack" scheme is printed as
                    // a 90-high banner; otherwise the first heading line from varsGlobe._impEntet1
                    // is printed large in its place. flgLib records which case applied, so that
                    // heading line is added to the company block below only when the banner took
                    // its spot.
                    if (imgLogoS.Source.ToString().Substring(0,4) != "pack" )
                    {
                        Image imgBanner = new Image();
                        imgBanner.Height = 90;
                        imgBanner.Source = imgLogoS.Source;
                        WrapPanel wrpLogo = new WrapPanel();
                        wrpLogo.Width = 500;
                        wrpLogo.Children.Add(imgBanner);
                        wpRow.Children.Add(wrpLogo);
                        flgLib = true;
                    }
                    else
                    {
                        lblEntet.FontSize = 18;
                        lblEntet.Width = 500;
                        lblEntet.Content = varsGlobe._impEntet1.ToUpper();
                        wpRow.Children.Add(lblEntet);
                        flgLib = false;
                    }

                    // Right-hand header column: the date over a gray "---" text, both 239 wide and
                    // right aligned.
                    StackPanel spPeti4 = new StackPanel();
                    lblEntet = new Label();
                    // strInfoType[1] is printed top right and, for types not starting with "e", is
                    // also the base of the due date computed below; dtArriv is later reassigned to
                    // strInfoType[2].
                    DateTime dtArriv = DateTime.Parse(strInfoType[1]);
                    lblEntet.Content = "Date : " + dtArriv.ToShortDateString();
                    lblEntet.Width = 239;
                    lblEntet.HorizontalContentAlignment = HorizontalAlignment.Right;

                    spPeti4.Children.Add(lblEntet);
                    TextBlock lblEntet2 = new TextBlock();
                    lblEntet2.Text = "---";
                    lblEntet2.Foreground = Brushes.Gray;
                    lblEntet2.TextWrapping = TextWrapping.Wrap;
                    lblEntet2.Width = lblEntet.Width;
                    lblEntet2.Padding = new Thickness(5, 25, 5, 1);
                    lblEntet2.TextAlignment = TextAlignment.Right;
                    spPeti4.Children.Add(lblEntet2);
                    wpRow.Children.Add(spPeti4);
                    // A new WrapPanel starts the second header line: the company block on the left
                    // (469 wide) and the reference box on the right (270 wide).
                    wpRow = new WrapPanel();
                    spMain.Children.Add(wpRow);

                    StackPanel spPeti1 = new StackPanel();
                    spPeti1.Width = 469;
                    // Only when the banner replaced the heading is the _impEntet1 text repeated
                    // here, so it is printed once in either case.
                    if (flgLib)
                    { 
                        lblEntet = new Label();
                        lblEntet.Content = varsGlobe._impEntet1.ToUpper();
                        lblEntet.Width = spPeti1.Width;
                        lblEntet.Padding = new Thickness(1, 2, 1, 2);
                        spPeti1.Children.Add(lblEntet);
                    }

                    // entete lib Entreprise -------------- limit 40 char
                    lblEntet = new Label();
                    lblEntet.Content = varsGlobe._impEntet2;
                    lblEntet.Width = spPeti1.Width;
                    lblEntet.Padding = new Thickness(1, 2, 1, 2);
                    spPeti1.Children.Add(lblEntet);

                    // entete ville ------------------ limit 40 char
                    lblEntet = new Label();
                    lblEntet.Content = varsGlobe._impEntet3;
                    lblEntet.Width = spPeti1.Width;
                    lblEntet.Padding = new Thickness(1, 2, 1, 2);
                    lblEntet.HorizontalContentAlignment = HorizontalAlignment.Left;
                    spPeti1.Children.Add(lblEntet);
                    // entete Tel ------------------ limit 40 char
                    lblEntet = new Label();
                    lblEntet.Content = varsGlobe._impEntet4;
                    lblEntet.Width = spPeti1.Width;
                    lblEntet.Padding = new Thickness(1, 2, 1, 2);
                    lblEntet.HorizontalContentAlignment = HorizontalAlignment.Left;
                    spPeti1.Children.Add(lblEntet);

                    // entete Email ------------------ limit 40 char
                    lblEntet = new Label();
                    lblEntet.Content = varsGlobe._impEntet5;
                    lblEntet.Width = spPeti1.Width;
                    lblEntet.Padding = new Thickness(1, 2, 1, 2);
                    lblEntet.HorizontalContentAlignment = HorizontalAlignment.Left;
                    spPeti1.Children.Add(lblEntet);

                    wpRow.Children.Add(spPeti1);
                    // entete1 Left -----------------------------
                    Border brdEntet1 = new Border();
                    // The reference box: a header strip in the accent colour, then label/value
                    // pairs 100 and 165 wide for the reference number, the second reference or due
                    // date, the arrival or delivery date and the claim delay.
                    brdEntet1.Width = 270 ;
                    brdEntet1.BorderBrush = lblBord.Background ;
                    brdEntet1.BorderThickness = new Thickness(1,1,1,1);

                    StackPanel spEntet1 = new StackPanel();
                    spEntet1.Width = brdEntet1.Width ;
                    spEntet1.HorizontalAlignment = HorizontalAlignment.Center;
                    lblEntet = new Label();
                    lblEntet.Content = "REFERENCE";
                    lblEntet.Background = lblFond.Background;
                    lblEntet.BorderBrush = Brushes.LightGray;
                    lblEntet.BorderThickness = new Thickness(1);
                    lblEntet.Margin = new Thickness(1);
                    lblEntet.Foreground = Brushes.White;
                    lblEntet.Width = spEntet1.Width - 4;
                    lblEntet.Padding = new Thickness(5, 1, 5, 1);
                    lblEntet.HorizontalContentAlignment = HorizontalAlignment.Center;
                    spEntet1.Children.Add(lblEntet);

                    WrapPanel wpEntet1 = new WrapPanel();
                    lblEntet = new Label();
                    lblEntet.Content = "Numéro réf. :";
                    lblEntet.Foreground = Brushes.Gray;
                    lblEntet.Width = 100;
                    lblEntet.Padding = new Thickness(5, 1, 5, 1);
                    lblEntet.HorizontalContentAlignment = HorizontalAlignment.Right;
                    wpEntet1.Children.Add(lblEntet);
                    lblEntet = new Label();
                    // strInfoType[5] is printed as the reference number in the accent colour.
                    lblEntet.Content = strInfoType[5];
                    lblEntet.Width = 165;
                    lblEntet.Padding = new Thickness(1, 1, 5, 1);
                    lblEntet.BorderBrush = Brushes.LightGray;
                    lblEntet.Foreground = lblFond.Background;
                    lblEntet.BorderThickness = new Thickness(0, 0, 0, 1);
                    wpEntet1.Children.Add(lblEntet);

                    spEntet1.Children.Add(wpEntet1);
                    wpEntet1 = new WrapPanel();
                    lblEntet = new Label();
                    // Case chosen by strType: for a type starting with "e" this row shows the
                    // arrival reference held in strInfoType[4]; for any other type it shows a due
                    // date.
                    lblEntet.Content = strType.StartsWith("e") ? "Ref. arrivage" : "Echéance :";
                    lblEntet.Foreground = Brushes.Gray;
                    lblEntet.Width = 100;
                    lblEntet.Padding = new Thickness(5, 1, 5, 1);
                    lblEntet.HorizontalContentAlignment = HorizontalAlignment.Right;
                    wpEntet1.Children.Add(lblEntet);
                    lblEntet = new Label();
                    // For non-"e" types strInfoType[4] must parse as an integer number of days and
                    // the due date is the strInfoType[1] date plus that count, so "30" gives the
                    // date thirty days later; for "e" types nothing is parsed and the text is
                    // printed as it stands.
                    int iAdd = strType.StartsWith("e") ? 0 : Int32.Parse( strInfoType[4] );
                    lblEntet.Content =  !strType.StartsWith("e") ?  dtArriv.AddDays(iAdd).ToShortDateString() : strInfoType[4];
                    lblEntet.Width = 165;
                    lblEntet.Padding = new Thickness(1, 1, 5, 1);
                    lblEntet.BorderBrush = Brushes.LightGray;
                    lblEntet.Foreground = lblFond.Background;
                    lblEntet.BorderThickness = new Thickness(0, 0, 0, 1);
                    wpEntet1.Children.Add(lblEntet);
                    spEntet1.Children.Add(wpEntet1);
                    
                    wpEntet1 = new WrapPanel();
                    lblEntet = new Label();
                    lblEntet.Content = strType.StartsWith("e") ? "Date arrivage" : "Date livraison :";
                    lblEntet.Foreground = Brushes.Gray;
                    lblEntet.Width = 100;
                    lblEntet.Padding = new Thickness(5, 1, 5, 1);
                    lblEntet.HorizontalContentAlignment = HorizontalAlignment.Right;
                    wpEntet1.Children.Add(lblEntet);
                    lblEntet = new Label();
                    // dtArriv is reused from here on for strInfoType[2], which must also parse as
                    // a date.
                    dtArriv = DateTime.Parse(strInfoType[2]);
                    lblEntet.Content = dtArriv.ToShortDateString();
                    lblEntet.Width = 165;
                    lblEntet.Padding = new Thickness(1, 1, 5, 1);
                    lblEntet.BorderBrush = Brushes.LightGray;
                    lblEntet.Foreground = lblFond.Background;
                    lblEntet.BorderThickness = new Thickness(0, 0, 0, 1);
                    wpEntet1.Children.Add(lblEntet);
                    spEntet1.Children.Add(wpEntet1);
                    
                    // recla
                    wpEntet1 = new WrapPanel();
                    wpEntet1.Margin = new Thickness(0, 0, 0, 2);

                    lblEntet = new Label();
                    lblEntet.Content = "Reclamation :";
                    lblEntet.Foreground = Brushes.Gray;
                    lblEntet.Width = 100;
                    lblEntet.Padding = new Thickness(5, 1, 5, 1);
                    lblEntet.HorizontalContentAlignment = HorizontalAlignment.Right;
                    wpEntet1.Children.Add(lblEntet);
                    lblEntet = new Label();
                    // strInfoType[8] is printed followed by " Jrs" without being parsed.
                    lblEntet.Content = strInfoType[8] + " Jrs";
                    lblEntet.Width = 165;
                    lblEntet.Padding = new Thickness(1, 1, 5, 1);
                    lblEntet.BorderBrush = Brushes.LightGray;
                    lblEntet.Foreground = lblFond.Background;
                    lblEntet.BorderThickness = new Thickness(0, 0, 0, 1);
                    wpEntet1.Children.Add(lblEntet);
                    spEntet1.Children.Add(wpEntet1);

                    brdEntet1.Child = spEntet1;
                    wpRow.Children.Add(brdEntet1);

                    // Title band 739 wide in the accent colour, holding the order title and the
                    // order number.
                    WrapPanel wpPre_En = new WrapPanel();
                    wpPre_En.Background = lblFond.Background;
                    wpPre_En.Margin = new Thickness(0, 5, 0, 0);
                    lblEntet = new Label();
                    lblEntet.Width = 739;
                    lblEntet.HorizontalContentAlignment = HorizontalAlignment.Center;
                    lblEntet.FontSize = 20;
                    // The article becomes "D'" when strType starts with a, e, i, o, u or y and "DE
                    // " otherwise. Only lowercase letters match, so "entrée" gives "ORDRE
                    // D'ENTRÉE" while "Sortie" gives "ORDRE DE SORTIE"; an empty strType throws on
                    // Substring.
                    string strVoyel = "aeiouy";
                    bool flgVoyel = false;
                    string first = strType.Substring(0, 1);
                    foreach (Char chVoyel in strVoyel)
                    {
                        if (first == chVoyel.ToString())
                        {
                            flgVoyel = true;
                        }
                    }
                    lblEntet.Content = flgVoyel ? "ORDRE D'" + strType.ToUpper() : "ORDRE DE " + strType.ToUpper();
                    first = lblEntet.Content.ToString().ToLower();

                    lblEntet.Padding = new Thickness(2);
                    lblEntet.Foreground = Brushes.White;
                    wpPre_En.Children.Add(lblEntet);
                    lblEntet = new Label();
                    lblEntet.Width = 739;
                    lblEntet.HorizontalContentAlignment = HorizontalAlignment.Center;
                    // strNumber is kept because the gestionnaire observation on the last page
                    // replaces "#" with it.
                    string strNumber = strInfoType[0];
                    lblEntet.Content = "N°" + strNumber;
                    lblEntet.Foreground = Brushes.White;
                    lblEntet.Padding = new Thickness(0);
                    wpPre_En.Children.Add(lblEntet);
                    spMain.Children.Add(wpPre_En);

                    // Second header paragraph: two bordered boxes side by side, conditions (365
                    // wide with a 4-unit gap) and the other party (370 wide).
                    Paragraph paragraphPF = new Paragraph();
                    paragraphPF.Margin = new Thickness(0 , 5 , 0 , 0);
                    WrapPanel wpPF = new WrapPanel();
                    paragraphPF.Inlines.Add(wpPF);
                    Border brdEntet2 = new Border();
                    brdEntet2.Width = 365;
                    brdEntet2.Margin = new Thickness(0, 0, 4, 0);
                    brdEntet2.BorderBrush = lblBord.Background;
                    brdEntet2.BorderThickness = new Thickness(1, 1, 1, 1);
                    StackPanel spEntet2 = new StackPanel();
                    spEntet2.Width = brdEntet2.Width ;
                    spEntet2.HorizontalAlignment = HorizontalAlignment.Center;
                    lblEntet = new Label();
                    lblEntet.Content = "CONDITIONS";
                    lblEntet.Background = Brushes.LightGray; 
                    lblEntet.BorderBrush = lblFond.Background;
                    lblEntet.BorderThickness = new Thickness(1);
                    lblEntet.Margin = new Thickness(1);
                    lblEntet.Width = spEntet2.Width - 4;
                    lblEntet.Padding = new Thickness(5, 1, 5, 1);
                    spEntet2.Children.Add(lblEntet);
                    TextBlock lblEntet25 = new TextBlock();
                    // This choice tests an uppercase "S": a type starting with "S" takes
                    // varsGlobe._ObsSortie and any other type _ObsEntree.
                    lblEntet25.Text = strType.StartsWith("S") ? varsGlobe._ObsSortie : varsGlobe._ObsEntree;
                    lblEntet25.TextWrapping = TextWrapping.Wrap;
                    lblEntet25.Width = spEntet2.Width ;
                    lblEntet25.Padding = new Thickness(5, 1, 5, 1);
                    spEntet2.Children.Add(lblEntet25);
                    

                    Border brdEntet3 = new Border();
                    brdEntet3.Width = 370;
                    brdEntet3.Margin = new Thickness(0);
                    brdEntet3.BorderBrush = lblBord.Background;
                    brdEntet3.BorderThickness = new Thickness(1, 1, 1, 1);
                    StackPanel spEntet3 = new StackPanel();
                    spEntet3.Width = brdEntet3.Width ;
                    spEntet3.HorizontalAlignment = HorizontalAlignment.Center;
                    
                    lblEntet = new Label();
                    // The box title is BENEFICIAIRE for types starting with "S" or "Bé" and
                    // FOURNISSEUR for all others.
                    lblEntet.Content = strType.StartsWith("S") || strType.StartsWith("Bé") ? "BENEFICIAIRE" : "FOURNISSEUR" ;
                    lblEntet.Background = Brushes.LightGray ;
                    lblEntet.BorderBrush = lblFond.Background;
                    lblEntet.BorderThickness = new Thickness(1);
                    lblEntet.Margin = new Thickness(1);
                    lblEntet.Width = spEntet3.Width - 4;
                    lblEntet.Padding = new Thickness(5, 1, 5, 1);
                    spEntet3.Children.Add(lblEntet);
                    
                    lblEntet = new Label();
                    // strInfoType[10] and [9] are joined with " | " on the first line of the party
                    // box.
                    lblEntet.Content = strInfoType[10] + " | " + strInfoType[9];
                    lblEntet.Margin = new Thickness(1 );
                    lblEntet.Width = spEntet3.Width - 6;
                    lblEntet.Padding = new Thickness(5, 1, 5, 1);
                    lblEntet.BorderBrush = Brushes.LightGray; 
                    lblEntet.BorderThickness = new Thickness(0,0,0,1);
                    lblEntet.HorizontalContentAlignment = HorizontalAlignment.Left;
                    spEntet3.Children.Add(lblEntet);
                    
                    lblEntet = new Label();
                    // The next three lines shift on whether strInfoType[14] has text. Empty: the
                    // BP line ([11], [12], email [19]), then TEL ([15] to [18]), then [20] and
                    // [21]. Not empty: [14] itself, then the BP line, then TEL, so [20] and [21]
                    // are only read when [14] is empty.
                    lblEntet.Content = string.IsNullOrEmpty(strInfoType[14]) ? "BP : " + strInfoType[11] + " " + strInfoType[12] + " | Email " + strInfoType[19] : strInfoType[14];
                    lblEntet.Margin = new Thickness(1 );
                    lblEntet.Width = spEntet3.Width - 6;
                    lblEntet.Padding = new Thickness(5, 1, 5, 1);
                    lblEntet.BorderBrush = Brushes.LightGray; 
                    lblEntet.BorderThickness = new Thickness(0,0,0,1);
                    lblEntet.HorizontalContentAlignment = HorizontalAlignment.Left;
                    lblEntet.Foreground = lblBord.Background;
                    spEntet3.Children.Add(lblEntet);
                    
                    lblEntet = new Label();
                    // Second shifting line: TEL when strInfoType[14] is empty, otherwise the BP
                    // line.
                    lblEntet.Content = string.IsNullOrEmpty(strInfoType[14]) ? "TEL : " + strInfoType[15] + " | " + strInfoType[16] + " | " + strInfoType[17] + " | " + strInfoType[18] : "BP : " + strInfoType[11] + " "  + strInfoType[12] + " | Email " + strInfoType[19];
                    lblEntet.Margin = new Thickness(1 );
                    lblEntet.Width = spEntet3.Width - 6;
                    lblEntet.Padding = new Thickness(5, 1, 5, 1);
                    lblEntet.BorderBrush = Brushes.LightGray; 
                    lblEntet.BorderThickness = new Thickness(0,0,0,1);
                    lblEntet.HorizontalContentAlignment = HorizontalAlignment.Left;
                    lblEntet.Foreground = lblBord.Background;
                    spEntet3.Children.Add(lblEntet);
                    
                    lblEntet = new Label();
                    // Third shifting line: [20] and [21] when strInfoType[14] is empty, otherwise
                    // TEL.
                    lblEntet.Content = string.IsNullOrEmpty(strInfoType[14]) ? strInfoType[20] + " " + strInfoType[21] : "TEL : " + strInfoType[15] + " | " + strInfoType[16] + " | " + strInfoType[17] + " | " + strInfoType[18] ;
                    lblEntet.Margin = new Thickness(1 );
                    lblEntet.Width = spEntet3.Width - 6;
                    lblEntet.Padding = new Thickness(5, 1, 5, 1);
                    lblEntet.BorderBrush = Brushes.LightGray; 
                    lblEntet.BorderThickness = new Thickness(0,0,0,1);
                    lblEntet.HorizontalContentAlignment = HorizontalAlignment.Left;
                    lblEntet.Foreground = lblBord.Background;
                    spEntet3.Children.Add(lblEntet);

                    brdEntet2.Child = spEntet2;
                    brdEntet3.Child = spEntet3;
                    wpPF.Children.Add( brdEntet2 );
                    wpPF.Children.Add(brdEntet3);
                    // entete 1 ------------------------------------------
                    tableCell.Blocks.Add(paragraphSsEntet1);
                    tableCell.Blocks.Add(paragraphPF);
                    // Both header paragraphs sit in the single cell of row 0.
                    tableRowGroup.Rows[0].Cells.Add(tableCell);
                    // contenu -------------------------------------
                    TableCell tableCell2 = new TableCell();
                    // Line-grid cell: a gray column-header paragraph, one paragraph per printed
                    // row, a separator, the TOTAUX row and then either a closing separator or the
                    // page-continuation label.
                    tableCell2.ColumnSpan = 40;
                    tableCell2.Padding = new Thickness(0, 5, 0, 0);
                    tableCell2.BorderBrush = lblBord.Background;
                    tableCell2.BorderThickness = new Thickness(0, 0, 0, 0);
                    Paragraph paragraphSsCorp = new Paragraph();                    
                    paragraphSsCorp.Background = lblBord.Background;
                    // The column widths set here (25, 280, 80, 70, 80, 80 and 124, which add up to
                    // 739) are reused by every row's TextBoxes and by the totals row, which keeps
                    // the columns aligned when one is changed.
                    Label lblColNum = new Label();
                    lblColNum.Content = "N°";
                    lblColNum.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lblColNum.BorderBrush = lblBord.Background;
                    lblColNum.Foreground = Brushes.White;
                    lblColNum.BorderThickness = new Thickness(1, 0, 1, 0);
                    lblColNum.Width = 25;
                    paragraphSsCorp.Inlines.Add(lblColNum);

                    Label lblColDesig = new Label();
                    lblColDesig.Content = "DESIGNATION";
                    lblColDesig.BorderBrush = Brushes.LightGray; 
                    lblColDesig.Foreground = lblColNum.Foreground;
                    lblColDesig.BorderThickness = new Thickness(0, 0, 1, 0);
                    lblColDesig.Width = 280;
                    paragraphSsCorp.Inlines.Add(lblColDesig);

                    Label lblColNature = new Label();
                    lblColNature.Content = "NATURE";
                    lblColNature.BorderBrush = Brushes.LightGray; 
                    lblColNature.Foreground = lblColNum.Foreground;
                    lblColNature.BorderThickness = new Thickness(0, 0, 1, 0);
                    lblColNature.Width = 80;
                    paragraphSsCorp.Inlines.Add(lblColNature);

                    Label lblColQte = new Label();
                    lblColQte.Content = "QUANTITE";
                    lblColQte.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lblColQte.BorderBrush = Brushes.LightGray; 
                    lblColQte.Foreground = lblColNum.Foreground;
                    lblColQte.BorderThickness = new Thickness(0, 0, 1, 0);
                    lblColQte.Width = 70;
                    paragraphSsCorp.Inlines.Add(lblColQte);

                    Label lblColPrix = new Label();
                    lblColPrix.Content = "PRIX UNIT";
                    lblColPrix.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lblColPrix.BorderBrush = Brushes.LightGray; 
                    lblColPrix.Foreground = lblColNum.Foreground;
                    lblColPrix.BorderThickness = new Thickness(0, 0, 1, 0);
                    lblColPrix.Width = 80;
                    paragraphSsCorp.Inlines.Add(lblColPrix);

                    Label lblColValeur = new Label();
                    lblColValeur.Content = "VALEUR";
                    lblColValeur.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lblColValeur.BorderBrush = Brushes.LightGray; 
                    lblColValeur.Foreground = lblColNum.Foreground;
                    lblColValeur.BorderThickness = new Thickness(0, 0, 1, 0);
                    lblColValeur.Width = 80;
                    paragraphSsCorp.Inlines.Add(lblColValeur);

                    Label lblColObs = new Label();
                    lblColObs.Content = "OBSERVATIONS";
                    lblColObs.BorderBrush = lblBord.Background;
                    lblColObs.Foreground = lblColNum.Foreground;
                    lblColObs.BorderThickness = new Thickness(0, 0, 1, 0);
                    lblColObs.Width = 124;
                    paragraphSsCorp.Inlines.Add(lblColObs);

                    tableCell2.Blocks.Add(paragraphSsCorp);
                    // contenu -------------------------------------
                    // debut boucle 
                    int idx = 1;
                    // idx numbers this page's printed rows from 1, names their elements and drives
                    // the alternate shading; it keeps counting through the separator and totals
                    // paragraphs and restarts at 1 on each page.
                    double dblRefUnitValue = 0;
                    double dblRefValeur = 0;
                    // Visits iTabAffIndex[iNbPage] source rows starting at iAffLigneIndex; the
                    // count covers every visited row, including empty and zero-quantity ones, so
                    // fewer rows may print than the capacity.
                    for (int i = 0; i < iTabAffIndex[iNbPage]; i++)
                    {
                        // Stops early once every row that prints has been consumed, so the last
                        // page does not go past the rows counted in the first pass.
                        if (iNbLinesTot <= 0)
                        {
                            break;
                        }
                        // iAffLigneIndex persists across pages, so page 2 resumes at the first
                        // source row page 1 did not visit.
                        WrapPanel wp = spCorpsLigneType.Children[iAffLigneIndex] as WrapPanel;
                        TextBox txt6 = wp.Children[11] as TextBox;
                        // Same filter as the first pass: a row whose child 11 is empty is skipped
                        // but still decrements iNbLinesTot, since the first pass did not subtract
                        // it.
                        if (!string.IsNullOrEmpty(txt6.Text))
                        {
                            txt6 = wp.Children[4] as TextBox;
                            // Quantity from child 4; a row with zero or negative quantity is
                            // skipped without touching iNbLinesTot because the first pass already
                            // removed it.
                            dblRefUnitValue = Double.Parse(txt6.Text);
                            if (dblRefUnitValue > 0)
                            {
                                // Each printed row is one Paragraph of seven inline TextBoxes at
                                // the column widths above, all with transparent backgrounds so the
                                // paragraph's shading shows through.
                                Paragraph paragraphSsCorpsNLigne = new Paragraph();
                                paragraphSsCorpsNLigne.Name = "_ligneOp" + idx;
                                // Even idx rows take lblFondLigne's brush and odd rows stay
                                // transparent, which alternates the shading.
                                paragraphSsCorpsNLigne.Background = idx % 2 == 0 ? lblFondLigne.Background : Brushes.Transparent;
                                paragraphSsCorpsNLigne.Margin = new Thickness(0, 0, 0.5, 0);
                                ComboBox cmb = wp.Children[1] as ComboBox;
                                TextBox txt = new TextBox();
                                txt.Name = "_entete2L" + idx;
                                txt.Text = cmb.Text;
                                txt.Width = lblColDesig.Width;
                                txt.BorderBrush = lblBord.Background;
                                txt.BorderThickness = lblColDesig.BorderThickness;
                                txt.Background = Brushes.Transparent;
                                // Long designations wrap at height 44; every other cell in the row
                                // copies this height and wrapping so the row stays level. This is
                                // the case the first pass counted as costing one row of capacity.
                                txt.TextWrapping = txt.Text.Length > iMaxCarac ? TextWrapping.Wrap : TextWrapping.NoWrap ;
                                txt.Height = txt.Text.Length > iMaxCarac ? 44 : 22;
                                txt.VerticalContentAlignment = VerticalAlignment.Center;
                                TextBox txt2 = new TextBox();
                                txt2.Name = "_entete1L" + idx;
                                // The N° column prints the row's position in the source panel, not
                                // the printed counter, so skipped rows leave gaps: if source row 3
                                // is skipped the numbers read 1, 2, 4.
                                txt2.Text = (iAffLigneIndex + 1).ToString();
                                txt2.Width = lblColNum.Width;
                                txt2.BorderBrush = lblColNum.BorderBrush;
                                txt2.BorderThickness = lblColNum.BorderThickness;
                                txt2.HorizontalContentAlignment = lblColNum.HorizontalContentAlignment;
                                txt2.Background = Brushes.Transparent;
                                txt2.Height = txt.Height;
                                txt2.TextWrapping = txt.TextWrapping;
                                txt2.VerticalContentAlignment = txt.VerticalContentAlignment;
                                paragraphSsCorpsNLigne.Inlines.Add(txt2);
                                paragraphSsCorpsNLigne.Inlines.Add(txt);
                                
                                // txt2 is reused as a reference to the source row's child 12,
                                // whose text fills the NATURE column.
                                txt2 = wp.Children[12] as TextBox;
                                TextBox txt3 = new TextBox();
                                txt3.Name = "_entete3L" + idx;
                                txt3.Text = txt2.Text;
                                txt3.Width = lblColNature.Width;
                                txt3.BorderBrush = lblBord.Background;
                                txt3.BorderThickness = lblColNature.BorderThickness;
                                txt3.HorizontalContentAlignment = lblColNature.HorizontalContentAlignment;
                                txt3.Background = Brushes.Transparent;
                                txt3.Height = txt.Height;
                                txt3.TextWrapping = txt.TextWrapping;
                                txt3.VerticalContentAlignment = txt.VerticalContentAlignment;
                                paragraphSsCorpsNLigne.Inlines.Add(txt3);

                                TextBox txt4 = new TextBox();
                                txt4.Name = "_entete4L" + idx;
                                // Each number is printed with the format string that fonct.format
                                // returns for the value's text and precDeci, passed to
                                // double.ToString.
                                txt4.Text = dblRefUnitValue.ToString( fonct.format(dblRefUnitValue.ToString(), precDeci));
                                // The quantity feeds the running total shown in TOTAUX and in the
                                // closing "articles" line.
                                dblSousTotal += dblRefUnitValue;
                                txt4.Width = lblColQte.Width;
                                txt4.BorderBrush = lblBord.Background;
                                txt4.BorderThickness = lblColQte.BorderThickness;
                                txt4.HorizontalContentAlignment = lblColQte.HorizontalContentAlignment;
                                txt4.Background = Brushes.Transparent;
                                txt4.Height = txt.Height;
                                txt4.TextWrapping = txt.TextWrapping;
                                txt4.VerticalContentAlignment = txt.VerticalContentAlignment;
                                paragraphSsCorpsNLigne.Inlines.Add(txt4);

                                // dblRefUnitValue is reused for child 3, the unit price; it is
                                // printed but not totalled.
                                txt6 = wp.Children[3] as TextBox;
                                dblRefUnitValue = Double.Parse(txt6.Text);
                                TextBox txt5 = new TextBox();
                                txt5.Name = "_entete5L" + idx;
                                txt5.Text = dblRefUnitValue.ToString( fonct.format(dblRefUnitValue.ToString(), precDeci) );
                                txt5.Width = lblColPrix.Width;
                                txt5.BorderBrush = lblBord.Background;
                                txt5.BorderThickness = lblColPrix.BorderThickness;
                                txt5.HorizontalContentAlignment = lblColPrix.HorizontalContentAlignment;
                                txt5.Background = Brushes.Transparent;
                                txt5.Height = txt.Height;
                                txt5.TextWrapping = txt.TextWrapping;
                                txt5.VerticalContentAlignment = txt.VerticalContentAlignment;
                                paragraphSsCorpsNLigne.Inlines.Add(txt5);

                                // Child 8 is the row's value, read as entered rather than computed
                                // from quantity and price, and added to the running value total.
                                txt6 = wp.Children[8] as TextBox;
                                dblRefValeur = Double.Parse(txt6.Text);
                                TextBox txt6Ref = new TextBox();
                                txt6Ref.Name = "_entete6" + idx;
                                txt6Ref.Text = dblRefValeur.ToString(fonct.format(dblRefValeur.ToString(), precDeci));
                                dblTotal += dblRefValeur ;
                                txt6Ref.Width = lblColValeur.Width;
                                txt6Ref.BorderBrush = lblBord.Background;
                                txt6Ref.BorderThickness = lblColValeur.BorderThickness;
                                txt6Ref.HorizontalContentAlignment = lblColValeur.HorizontalContentAlignment;
                                txt6Ref.Background = Brushes.Transparent;
                                txt6Ref.Height = txt.Height;
                                txt6Ref.TextWrapping = txt.TextWrapping;
                                txt6Ref.VerticalContentAlignment = txt.VerticalContentAlignment;
                                paragraphSsCorpsNLigne.Inlines.Add(txt6Ref);

                                TextBox txt7 = new TextBox();
                                txt7.Name = "_entete7" + idx;
                                // The OBSERVATIONS column is printed empty on every row.
                                txt7.Text = "" ;
                                txt7.Width = lblColObs.Width;
                                txt7.BorderBrush = lblBord.Background;
                                txt7.BorderThickness = lblColObs.BorderThickness;
                                txt7.HorizontalContentAlignment = lblColObs.HorizontalContentAlignment;
                                txt7.Background = Brushes.Transparent;
                                txt7.Height = txt.Height;
                                txt7.TextWrapping = txt.TextWrapping;
                                txt7.VerticalContentAlignment = txt.VerticalContentAlignment;
                                paragraphSsCorpsNLigne.Inlines.Add(txt7);
                                tableCell2.Blocks.Add(paragraphSsCorpsNLigne);
                                idx++;
                                // A printed row consumes one unit of iNbLinesTot.
                                iNbLinesTot--;
                            }
                                
                        }
                        else
                        {
                            iNbLinesTot--;
                        }
                        // Advances the source cursor for every visited row, printed or not.
                        iAffLigneIndex++;
                    }
                    // boucle ---------------------------------- // ---------------------------------------- // -----------------------------------
                    Paragraph paragraphSsCorpsNLigne2 = new Paragraph();
                    // After the rows: a 1-high bordered label as separator, then the TOTAUX row,
                    // then a second separator that is used on the last page or carries the
                    // continuation label.
                    paragraphSsCorpsNLigne2.Name = "_ligneOp" + idx;
                    Label lblCorpsLine2 = new Label();
                    lblCorpsLine2.Width = 739;
                    lblCorpsLine2.Height = 1;
                    lblCorpsLine2.BorderBrush = lblBord.Background;
                    lblCorpsLine2.BorderThickness = new Thickness(1);
                    paragraphSsCorpsNLigne2.Inlines.Add(lblCorpsLine2);
                    tableCell2.Blocks.Add(paragraphSsCorpsNLigne2);
                    idx++;
                    paragraphSsCorpsNLigne2 = new Paragraph();
                    paragraphSsCorpsNLigne2.Name = "_ligneOp" + idx;
                    Label lblCorpsLine3 = new Label();
                    lblCorpsLine3.BorderBrush = lblBord.Background;
                    lblCorpsLine3.Background = lblBord.Background;
                    lblCorpsLine3.BorderThickness = new Thickness(1, 0, 0, 0);
                    lblCorpsLine3.Width = 25;
                    paragraphSsCorpsNLigne2.Inlines.Add(lblCorpsLine3);
                    lblCorpsLine3 = new Label();
                    lblCorpsLine3.Content = "TOTAUX : ";
                    lblCorpsLine3.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lblCorpsLine3.BorderBrush = lblBord.Background;
                    lblCorpsLine3.BorderThickness = new Thickness(0, 0, 1, 0);
                    // "TOTAUX : " spans the DESIGNATION and NATURE widths (280 + 80 = 360) so the
                    // figures sit under QUANTITE and VALEUR; the price and observation cells show
                    // "--".
                    lblCorpsLine3.Width = lblColDesig.Width + lblColNature.Width;
                    paragraphSsCorpsNLigne2.Inlines.Add(lblCorpsLine3);
                    lblCorpsLine3 = new Label();
                    // Running totals, not per-page sums: 5 units printed on page 1 and 3 on page 2
                    // show 5 on page 1 and 8 on page 2.
                    lblCorpsLine3.Content = dblSousTotal.ToString( fonct.format(dblSousTotal.ToString(), precDeci) );
                    lblCorpsLine3.HorizontalContentAlignment = lblColQte.HorizontalContentAlignment;
                    lblCorpsLine3.BorderBrush = lblBord.Background;
                    lblCorpsLine3.BorderThickness = new Thickness(0, 0, 1, 0);
                    lblCorpsLine3.Width = lblColQte.Width;
                    paragraphSsCorpsNLigne2.Inlines.Add(lblCorpsLine3);
                    lblCorpsLine3 = new Label();
                    lblCorpsLine3.Content = "--";
                    lblCorpsLine3.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lblCorpsLine3.BorderBrush = lblBord.Background;
                    lblCorpsLine3.BorderThickness = new Thickness(0, 0, 1, 0);
                    lblCorpsLine3.Width = lblColPrix.Width;
                    paragraphSsCorpsNLigne2.Inlines.Add(lblCorpsLine3);
                    lblCorpsLine3 = new Label();
                    lblCorpsLine3.Content = dblTotal.ToString( fonct.format(dblTotal.ToString(), precDeci));
                    lblCorpsLine3.HorizontalContentAlignment = lblColValeur.HorizontalContentAlignment;
                    lblCorpsLine3.BorderBrush = lblBord.Background;
                    lblCorpsLine3.BorderThickness = new Thickness(0, 0, 1, 0);
                    lblCorpsLine3.Width = lblColValeur.Width;
                    paragraphSsCorpsNLigne2.Inlines.Add(lblCorpsLine3);
                    lblCorpsLine3 = new Label();
                    lblCorpsLine3.Content = "--";
                    lblCorpsLine3.BorderBrush = lblBord.Background;
                    lblCorpsLine3.BorderThickness = new Thickness(0, 0, 1, 0);
                    lblCorpsLine3.Width = lblColObs.Width;
                    paragraphSsCorpsNLigne2.Inlines.Add(lblCorpsLine3);
                    tableCell2.Blocks.Add(paragraphSsCorpsNLigne2);
                    idx++;
                    paragraphSsCorpsNLigne2 = new Paragraph();
                    paragraphSsCorpsNLigne2.Name = "_ligneOp" + idx;
                    Label lblCorpsLine4 = new Label();
                    lblCorpsLine4.Width = 739;
                    lblCorpsLine4.Height = 1;
                    lblCorpsLine4.BorderBrush = lblBord.Background;
                    lblCorpsLine4.BorderThickness = new Thickness(1);
                    paragraphSsCorpsNLigne2.Inlines.Add(lblCorpsLine4);
                    // Chooses the page ending: when no rows remain this is the last page and the
                    // summary and signature block goes into row 2; otherwise the grid ends with a
                    // pointer to the next page.
                    if (iNbLinesTot <= 0)
                    {
                        tableCell2.Blocks.Add(paragraphSsCorpsNLigne2);
                        tableRowGroup.Rows[1].Cells.Add(tableCell2);
                        idx++;
                        // data utils -------------------
                        TableCell tableCell3 = new TableCell();
                        // Closing cell with side and bottom borders: the quantity total stated as
                        // articles, the text from fonct.MontantLettre, then two
                        // observation-and-signature blocks split by a thin vertical rule.
                        tableCell3.ColumnSpan = 40;
                        tableCell3.Padding = new Thickness(0);
                        tableCell3.BorderBrush = lblBord.Background;
                        tableCell3.BorderThickness = new Thickness(1, 0, 1, 1);
                        paragraphSsCorpsNLigne2 = new Paragraph();
                        paragraphSsCorpsNLigne2.Name = "_ligneOp" + idx;
                        
                        WrapPanel wrapPart1 = new WrapPanel();
                        lblEntet = new Label();
                        lblEntet.HorizontalContentAlignment = HorizontalAlignment.Right;
                        lblEntet.Width = 135;
                        lblEntet.Content = "Arrêté le présent ordre à :";
                        lblEntet.Foreground = Brushes.Gray;
                        lblEntet.Padding = new Thickness(1, 10, 3, 1);
                        wrapPart1.Children.Add(lblEntet);
                        lblEntet = new Label();
                        lblEntet.Width = 600;
                        // The "articles" figure is the grand quantity total dblSousTotal,
                        // formatted like the other numbers.
                        lblEntet.Content = dblSousTotal.ToString( fonct.format(dblSousTotal.ToString(), precDeci)) + " articles";
                        lblEntet.BorderBrush = Brushes.LightGray;
                        lblEntet.BorderThickness = new Thickness(0, 0, 0, 1);
                        lblEntet.Padding = new Thickness(1, 10, 1, 1);
                        wrapPart1.Children.Add(lblEntet);
                        paragraphSsCorpsNLigne2.Inlines.Add(wrapPart1);
                        wrapPart1 = new WrapPanel();
                        lblEntet = new Label();
                        lblEntet.HorizontalContentAlignment = HorizontalAlignment.Right;
                        lblEntet.Width = 135;
                        lblEntet.Content = "Articles évalués à :";
                        lblEntet.Foreground = Brushes.Gray;
                        lblEntet.Padding = new Thickness(1, 10, 3, 1);
                        wrapPart1.Children.Add(lblEntet);
                        lblEntet = new Label();
                        lblEntet.Width = 600;
                        // MontantLettre receives dblTotal's default ToString text, not the
                        // precDeci-formatted string.
                        lblEntet.Content = fonct.MontantLettre( dblTotal.ToString());
                        lblEntet.BorderBrush = Brushes.LightGray;
                        lblEntet.BorderThickness = new Thickness(0, 0, 0, 1);
                        lblEntet.Padding = new Thickness(1, 10, 1, 1);
                        wrapPart1.Children.Add(lblEntet);
                        paragraphSsCorpsNLigne2.Inlines.Add(wrapPart1);

                        WrapPanel wrapPart = new WrapPanel();
                        wrapPart.Margin = new Thickness(0, 10, 0, 0);

                        StackPanel wrap = new StackPanel();
                        TextBlock lblCorpsLine32 = new TextBlock();
                        // If strTotOberv[2] still holds the text "Observations ordonnateur", a
                        // default is used: varsGlobe._ObsOrdoSortie for types starting with "S",
                        // _ObsOrdoEntree otherwise; any other text is printed as given.
                        lblCorpsLine32.Text = strTotOberv[2] == "Observations ordonnateur" ? strType.StartsWith("S") ? varsGlobe._ObsOrdoSortie : varsGlobe._ObsOrdoEntree  : strTotOberv[2] ;
                        lblCorpsLine32.Height = 70;
                        lblCorpsLine32.TextWrapping = TextWrapping.Wrap;
                        lblCorpsLine32.Width = spEntet2.Width;
                        lblCorpsLine32.Padding = new Thickness(5, 10, 5, 1);
                        lblCorpsLine32.VerticalAlignment = VerticalAlignment.Center;
                        wrap.Children.Add(lblCorpsLine32);
                        WrapPanel wrap1 = new WrapPanel();
                        wrap1.Width = spEntet2.Width;
                        StackPanel spWrap1 = new StackPanel();
                        // The left block is 365 wide like the conditions box and splits into a
                        // 182.5-wide column of place, role and signer text and an equally wide
                        // 90-high box for a stamp image.
                        spWrap1.Width = wrap1.Width / 2 ;
                        lblCorpsLine3 = new Label();
                        lblCorpsLine3.Width = spWrap1.Width;
                        // The place comes from varsGlobe._VilleStruc; the date is left as a dotted
                        // line to be filled in on paper.
                        lblCorpsLine3.Content = "A " + varsGlobe._VilleStruc + " le ..................................";
                        lblCorpsLine3.Foreground = Brushes.Gray;
                        lblCorpsLine3.HorizontalContentAlignment = HorizontalAlignment.Right;
                        spWrap1.Children.Add(lblCorpsLine3);
                        
                        lblCorpsLine3 = new Label();
                        lblCorpsLine3.Width = spWrap1.Width;
                        lblCorpsLine3.Content = "L'ordonnateur des matières";
                        lblCorpsLine3.Foreground = lblFond.Background;
                        lblCorpsLine3.HorizontalContentAlignment = HorizontalAlignment.Right;
                        spWrap1.Children.Add(lblCorpsLine3);
                    
                        lblCorpsLine3 = new Label();
                        lblCorpsLine3.Width = spWrap1.Width;
                        lblCorpsLine3.Content = varsGlobe._AprouvPar3 + " | " + varsGlobe._StAprouvPar3;
                        lblCorpsLine3.Foreground = lblFond.Background;
                        lblCorpsLine3.HorizontalContentAlignment = HorizontalAlignment.Right;
                        lblCorpsLine3.Padding = new Thickness(0,0,5,0);
                        spWrap1.Children.Add(lblCorpsLine3);
                        wrap1.Children.Add(spWrap1);

                        Border brdSign = new Border();
                        brdSign.Margin = new Thickness(0,1,0,1);
                        brdSign.Width = wrap1.Width / 2;
                        brdSign.Height = 90;
                        // The stamp is found by position: wpLesCachet child 0 must be a WrapPanel
                        // whose child 1 is a Border holding a StackPanel whose first child is an
                        // Image; any other shape throws and ends in the catch.
                        WrapPanel wrBrd = wpLesCachet.Children[0] as WrapPanel;
                        Border wrImg = wrBrd.Children[1] as Border;
                        StackPanel spImg = wrImg.Child as StackPanel;
                        Image imgImp = spImg.Children[0] as Image;
                        // As with the logo, only an image whose URI does not start with "pack" is
                        // copied into the box at height 75; otherwise the box stays empty.
                        if (imgImp.Source != null)
                        {
                            if (!imgImp.Source.ToString().StartsWith("pack"))
                            {
                                Image imgBanner = new Image();
                                imgBanner.Height = 75;
                                imgBanner.Source = imgImp.Source;
                                brdSign.Child = imgBanner;
                            }
                        }
                        wrap1.Children.Add(brdSign);

                        wrap.Children.Add(wrap1);
                    
                        wrapPart.Children.Add(wrap);
                        // Width 1 with a full border and 10-unit top and bottom margins draws a
                        // thin vertical rule between the two blocks.
                        lblCorpsLine2 = new Label();
                        lblCorpsLine2.Width = 1;
                        lblCorpsLine2.BorderThickness = new Thickness(1);
                        lblCorpsLine2.BorderBrush = Brushes.Gray;
                        lblCorpsLine2.Margin = new Thickness(0, 10, 0, 10);
                        wrapPart.Children.Add(lblCorpsLine2);

                        wrap = new StackPanel();
                        TextBlock lblCorpsLine34 = new TextBlock();
                        // Same placeholder rule for strTotOberv[3] against "Observations
                        // gestionnaire"; for "S" types every "#" in varsGlobe._ObsGestSortie is
                        // replaced by strNumber, while _ObsGestEntree is used unchanged.
                        lblCorpsLine34.Text = strTotOberv[3] == "Observations gestionnaire" ? strType.StartsWith("S") ? varsGlobe._ObsGestSortie.Replace("#" , strNumber ) : varsGlobe._ObsGestEntree : strTotOberv[3];
                        lblCorpsLine34.Height = 70;
                        lblCorpsLine34.TextWrapping = TextWrapping.Wrap;
                        lblCorpsLine34.Width = spEntet3.Width;
                        lblCorpsLine34.Padding = new Thickness(5, 10, 5, 1);
                        lblCorpsLine34.VerticalAlignment = VerticalAlignment.Center;
                        wrap.Children.Add(lblCorpsLine34);
                        WrapPanel wrap2 = new WrapPanel();
                        wrap2.Width = spEntet3.Width;
                        StackPanel spWrap2 = new StackPanel();
                        spWrap2.Width = wrap2.Width / 2;
                        lblCorpsLine3 = new Label();
                        lblCorpsLine3.Width = spWrap2.Width;
                        lblCorpsLine3.Content = "A " + varsGlobe._VilleStruc + " le ..................................";
                        lblCorpsLine3.Foreground = Brushes.Gray;
                        lblCorpsLine3.HorizontalContentAlignment = HorizontalAlignment.Right;
                        spWrap2.Children.Add(lblCorpsLine3);
                        
                        lblCorpsLine3 = new Label();
                        lblCorpsLine3.Width = spWrap2.Width;
                        lblCorpsLine3.Content = "Le comptable gestionnaire";
                        lblCorpsLine3.Foreground = lblFond.Background;
                        lblCorpsLine3.HorizontalContentAlignment = HorizontalAlignment.Right;
                        spWrap2.Children.Add(lblCorpsLine3);
                    
                        lblCorpsLine3 = new Label();
                        lblCorpsLine3.Width = spWrap2.Width;
                        lblCorpsLine3.Content = varsGlobe._AprouvPar2 + " | " + varsGlobe._StAprouvPar2;
                        lblCorpsLine3.Foreground = lblFond.Background;
                        lblCorpsLine3.HorizontalContentAlignment = HorizontalAlignment.Right;
                        lblCorpsLine3.Padding = new Thickness(0,0,5,0);
                        spWrap2.Children.Add(lblCorpsLine3);
                        wrap2.Children.Add(spWrap2);

                        Border brdSign2 = new Border();
                        brdSign2.Margin = new Thickness(0,1,0,1);
                        brdSign2.Width = wrap2.Width / 2;
                        brdSign2.Height = 90;
                        // The right block reads its stamp from wpLesCachet child 1 with the same
                        // nested layout and the same pack test, inside a 370-wide block split 185
                        // and 185.
                        WrapPanel wrBrd2 = wpLesCachet.Children[1] as WrapPanel;
                        Border wrImg2 = wrBrd2.Children[1] as Border;
                        StackPanel spImg2 = wrImg2.Child as StackPanel;
                        Image imgImp2 = spImg2.Children[0] as Image;
                        if (imgImp2.Source != null)
                        {
                            if (!imgImp2.Source.ToString().StartsWith("pack"))
                            {
                                Image imgBanner = new Image();
                                imgBanner.Height = 75;
                                imgBanner.Source = imgImp2.Source;
                                brdSign2.Child = imgBanner;
                            }
                        }
                        wrap2.Children.Add(brdSign2);
                        wrap.Children.Add(wrap2);
                        wrapPart.Children.Add(wrap);

                        paragraphSsCorpsNLigne2.Inlines.Add(wrapPart);

                        tableCell3.Blocks.Add(paragraphSsCorpsNLigne2);

                        // Only the last page fills row 2; on other pages it stays empty.
                        tableRowGroup.Rows[2].Cells.Add(tableCell3);
                    }
                    else
                    {
                        // Not the last page: the continuation label joins the separator in the
                        // same paragraph, with side and bottom borders.
                        Label lblCorpsLine33 = new Label();
                        lblCorpsLine33.Width = 739;
                        lblCorpsLine33.FontSize = 15;
                        lblCorpsLine33.HorizontalContentAlignment = HorizontalAlignment.Right;
                        lblCorpsLine33.Foreground = lblFond.Background;
                        // iNbPage is still zero-based here and is incremented only in the footer,
                        // so +2 names the next page: on the first page (iNbPage 0) this reads
                        // "Suite à la page : 2".
                        lblCorpsLine33.Content = "Suite à la page : " + (iNbPage + 2)  ;
                        lblCorpsLine33.BorderBrush = lblBord.Background;
                        lblCorpsLine33.BorderThickness = new Thickness(1, 0, 1, 1);
                        paragraphSsCorpsNLigne2.Inlines.Add(lblCorpsLine33);
                        tableCell2.BorderBrush = lblBord.Background;
                        tableCell2.Blocks.Add(paragraphSsCorpsNLigne2);
                        tableRowGroup.Rows[1].Cells.Add(tableCell2);
                        idx++;
                    }
                    // Footer in row 3 of every page: the page badge, the print timestamp and the
                    // licence text, over a bottom border in the accent colour.
                    TableCell tableCell4 = new TableCell();
                    tableCell4.ColumnSpan = 40;
                    tableCell4.Padding = new Thickness(0, 3, 0, 0);
                    tableCell4.BorderBrush = lblFond.Background;
                    tableCell4.BorderThickness = new Thickness(0, 0, 0, 1);
                    Paragraph paragraphBottomPage = new Paragraph();
                    paragraphBottomPage.TextAlignment = TextAlignment.Right;
                    Label lblBottom = new Label();
                    // iNbPage becomes the one-based number printed on this page and also the index
                    // of the next page's capacity slot.
                    iNbPage += 1;
                    lblBottom.Content = "PAGE " + iNbPage;
                    lblBottom.Padding = new Thickness(2);
                    lblBottom.Foreground = Brushes.White;
                    lblBottom.Background = lblFond.Background;
                    lblBottom.Width = 45;
                    lblBottom.FontSize = 10;
                    paragraphBottomPage.Inlines.Add(lblBottom);
                    Label lblBottom2 = new Label();
                    // DateTime.Now is read per page, so pages built across a clock tick can show
                    // different times.
                    lblBottom2.Content = "Imprimé le " + DateTime.Now;
                    lblBottom2.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lblBottom2.Padding = new Thickness(0);
                    lblBottom2.Foreground = Brushes.LightBlue;
                    lblBottom2.FontSize = 10;
                    lblBottom2.Width = 194;
                    paragraphBottomPage.Inlines.Add(lblBottom2);

                    String strInfoLicence = "";
                    // When varsGlobe._Licence starts with "Licence", only the text after its first
                    // '|' is appended to the fixed phrase; with no '|', IndexOf returns -1 and the
                    // whole string is taken. Any other value is printed as it stands.
                    if ( varsGlobe._Licence.StartsWith( "Licence" ) )
                    {
                        string strInfoLicenceSeq = varsGlobe._Licence.Substring(varsGlobe._Licence.IndexOf('|') + 1);
                        strInfoLicence = "utilisation strictement réservée à" + strInfoLicenceSeq;
                    }
                    else
                    {
                        strInfoLicence = varsGlobe._Licence;
                    }

                    Label lblImp = new Label();
                    lblImp.Content = "Par le logiciel skyCompta matière 1.2 >>> " + strInfoLicence;
                    lblImp.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lblImp.Padding = new Thickness(25, 0, 0, 0);
                    lblImp.Foreground = Brushes.LightGray;
                    lblImp.FontSize = 10;
                    lblImp.Width = 500;
                    paragraphBottomPage.Inlines.Add(lblImp);
                    tableCell4.Blocks.Add(paragraphBottomPage);
                    tableRowGroup.Rows[3].Cells.Add(tableCell4);
                }

            }
            catch (Exception ex)
            {
                // Any exception in the build, such as a failed parse or a control of the wrong
                // type at an expected index, shows one message box; the loop stops and the partly
                // built document is still returned.
                System.Windows.MessageBox.Show("Erreur : " + ex.Message, "Compta Mat : Impression", MessageBoxButton.OK , MessageBoxImage.Hand);
            }
            // The caller always receives a document, never null, even after an error.
            return document;
        }
    }
}
