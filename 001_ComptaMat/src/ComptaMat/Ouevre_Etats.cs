/*
 * Builds a printable material request as a WPF FlowDocument, and copies table or list rows into a
 * new Excel workbook through Office interop. documentImpressionDMDPF reads the product lines
 * straight from the on-screen StackPanel of WrapPanels in two passes. A counting pass works out
 * how many row slots each page may use. A page loop then emits one four-row table per page:
 * header, body, signatures on the last page only, and footer. Both passes share one cursor into
 * the panel and a count of rows still to consume. All three methods catch every exception and
 * report it in a message box instead of rethrowing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.DirectoryServices;
using Restauration;
using System.Data.SqlClient;
using Excel = Microsoft.Office.Interop.Excel;      
using System.Data.OleDb;
using System.Net.NetworkInformation;

namespace ComptaMat
{
    public partial class Import_Export
    {
        #region Etat

        #region Demande Matière

        #region DMDPF 

        
        /// <summary>
        /// Returns the document built so far even when a step fails, because the catch only shows a
        /// message. strInfoType is read by fixed index. spCorpsLigneType must contain only
        /// WrapPanels whose children sit at fixed positions: 1 designation ComboBox, 5, 6, 7 and 8
        /// TextBoxes, and 11 the product-id TextBox. wpLesCachet2 must follow the Children[1] →
        /// Children[1] Border → StackPanel → Image shape used for the stamp.
        /// </summary>
        public FlowDocument documentImpressionDMDPF(Image imgLogoS ,string strType, string[] strInfoType, StackPanel spCorpsLigneType, string[] strTotOberv, WrapPanel wpLesCachet, WrapPanel wpLesCachet2)
        {
            // Created outside the try so the return statement always has a document, possibly
            // empty or holding only the pages finished before an error.
            FlowDocument flowDoc = new FlowDocument();
            try
            {
                flowDoc.Name                = "flowDoc";                                                                                               //Nom du document
                flowDoc.FontFamily          = new FontFamily("Arial");                                                                                //Police du texte
                flowDoc.FontSize            = 11.5;                                                                                                    //Taille du texte
                // One 850-wide column leaves room for the 739-wide content rows plus the 15 and 35
                // table margins.
                flowDoc.ColumnWidth         = 850;                                                                                                     //Largeur du texte                            
                flowDoc.MinPageHeight       = 1120;                                                                                                    //Hauteur du texte
                flowDoc.Foreground          = (Brushes.Black);                                                                                         //Couleur du texte
                flowDoc.FontWeight          = FontWeights.ExtraLight;                                                                                  //             
                // These two labels are never shown. They only hold the gray border brush and the
                // CadetBlue title brush reused across the layout.
                Label lbBackGroundTable     = new Label(); lbBackGroundTable.Background = Brushes.Gray;                                                 //Gris pour les bordures
                Label lbBackGroundTable2    = new Label(); lbBackGroundTable2.Background = Brushes.CadetBlue;                                           //Bleu pour l'entête
                // Never displayed. Its Background is copied from a source row during the counting
                // pass and later paints every even printed line.
                Label lbCorpsFstLine        = new Label();                                          

                lesFonctions leFct  = new lesFonctions();
                // Decimal precision used when formatting quantities. A non-numeric setting throws
                // here, before any page is built, so an empty document is returned after the error
                // box.
                int idrcs           = int.Parse(varsGlobe._PrecisionDeci);

                // Starts as the number of panel rows. The counting pass subtracts rows that have a
                // product but a quantity of zero or less. What remains is the number of decrements
                // the page loop must make before it stops.
                int iLgnCorps       = spCorpsLigneType.Children.Count;                  //Les espaces entier sont atribuer dans la table

                // Row slots a page can hold. Long designations each take one slot away, since they
                // print at double height.
                int maxHght         = 20  ;                                            //Nb de row pour la bonne taille du tableau        
                int iNbPage         = 0   ;                                            //Total page 
                int iCptLot         = 0   ;                                            //compteur de ligne/page 
                // Per-page slot capacity, indexed by page number from 0 to 99. Pages never touched
                // by a long designation keep the default of 20.
                int[] ibtRw         = new int[100]  ;                                  //Compteur de row / page
                int qtPg            = 0   ;                                            //compt le nb de page
                int nbrCrc          = 70;                                              //Limite de caractère sur une ligne designation
                
                // Every page first gets the full capacity. The counting pass only overwrites pages
                // that contain long designations.
                for   (int i = 0; i < 100; i++) { ibtRw[i] = maxHght; }                                            //Init

                // Counting pass. It walks every row once, but only products with a positive
                // quantity and a designation longer than nbrCrc change page capacities.
                foreach (WrapPanel wp in spCorpsLigneType.Children)                                                          //pour chaque ligne du bdc ajoutée on compte le nb de caractere pour gerer les sauts de ligne
                {
                    TextBox tbdIdPdt                = wp.Children[11] as TextBox;
                    
                    // Runs before iCptLot is incremented. It therefore fires on the row reached
                    // after exactly one product has been counted, and takes that row's background
                    // as the shading for alternating lines.
                    if (iCptLot == 1)                                                //Correction grisé premiere ligne
                    {
                        lbCorpsFstLine.Background   = wp.Background;
                    }
                    // Rows without a product id are skipped here and not subtracted from
                    // iLgnCorps. The page loop subtracts them itself when it passes over them.
                    if (!string.IsNullOrEmpty(tbdIdPdt.Text))                                                     //Controle ajout produit selectionné
                    {
                        TextBox tbQte = wp.Children[7] as TextBox;

                        iCptLot++;

                        // double.Parse throws on an empty or non-numeric quantity, which ends the
                        // whole build in the catch.
                        if (double.Parse(tbQte.Text) > 0)
                        {
                            ComboBox cbb      = wp.Children[1] as ComboBox;                       
                            // A designation over 70 characters wraps to two lines in the body, 44
                            // high instead of 22, so the current page loses one slot.
                            if(cbb.Text.Length > nbrCrc)                                                          //Limite la quantitée de caratère par ligne
                            {                                                                                   
                                maxHght--;
                                ibtRw[qtPg]     = maxHght;
                                // The page changes once ten slots are lost, or when a long line is
                                // the 20th, 40th… counted product. For example, ten long
                                // designations on page 0 bring maxHght from 20 to 10, so ibtRw[0]
                                // becomes 10, maxHght resets to 20 and later long lines lower page
                                // 1.
                                if(maxHght==10 || iCptLot % 20==0)                                                //rajoutée des ligne fixes
                                {
                                    maxHght      = 20;
                                    qtPg++;
                                }
                            }
                        }
                        else
                        {
                            // A selected product with zero or negative quantity is never printed,
                            // so it is removed from the count of rows still to consume.
                            iLgnCorps--;                                                                            
                        }                        
                    }                           
                }

                // Running quantity total across all pages. It is not reset per page, so each
                // page's totals line shows the sum up to and including that page. With 12 on page
                // 1 and 8 on page 2, the lines show 12 and 20.
                double qty  = 0;                                                                                  //varible globale pour la quantitée totale
                // Printed in the collapsed QUANTITE total column and formatted like the other
                // quantities.
                double qtT  = 0;
                // Both counters are reused for the page loop. iCptLot becomes the cursor into
                // spCorpsLigneType and iNbPage the zero-based current page.
                iCptLot     = 0;
                iNbPage     = 0; 
                
                // One iteration per printed page. It ends when every remaining row has been
                // consumed by the inner loop; the document gets no table at all if nothing was
                // left to print.
                while (iLgnCorps > 0)                                                                             //Boucle par page
                {
                    Table tableImp  = new Table();                                                                //La table 
                    tableImp.Margin = new Thickness(15, 0, 35, 0);                                                //Les marge        
                    tableImp.CellSpacing = 0;                                                                     //Pas d'epace entre les lignes      
                    // Each page is its own Table appended in order to the same document, so page
                    // order equals iteration order.
                    flowDoc.Blocks.Add(tableImp);                                                                 //L'ajout au document 
                    // Forty equal columns. Every cell below spans all forty, so each table row is
                    // effectively a single full-width cell.
                    for   (int i = 0, iMax = 40; i < iMax; i++)                                                   //Nb de colone grand 40
                    {
                        tableImp.Columns.Add(new TableColumn());
                    }
                    
                    TableRowGroup trgHt = new TableRowGroup();                                                    //Groupe des lignes
                    tableImp.RowGroups.Add(trgHt);
                    
                    // Row 0 header, row 1 product body, row 2 signatures (filled on the last page
                    // only), row 3 page footer. All four must exist before cells are added by
                    // index.
                    for   (int i = 0, iMax = 4; i < iMax; i++)                                                    //Nb de ligne de 2 celules 
                    {
                        trgHt.Rows.Add(new TableRow());
                    }
                    TableCell cellEntet = new TableCell();                                                        //la premiere celule
                    cellEntet.ColumnSpan = 40;                                                                    //La largeur 
                    Paragraph paraEntet = new Paragraph();                                                        //Paragraphe pour début
                    StackPanel spEntet  = new StackPanel();                                                       //Un StackPanel contient                                                     
                    paraEntet.Inlines.Add(spEntet);                                                                  
                    WrapPanel wpEntet   = new WrapPanel();                                                        //WrapPanel
                    wpEntet.Margin      = new Thickness(0, 10, 0, 0);                                             //Uniquement un margin du haut
                    spEntet.Children.Add(wpEntet);  

                    #region LogoEntete
                    Label lb            = new Label();                                                            //Un label

                    bool blLogoEnt      = false;
                    // An image source whose string starts with "pack" (a WPF application-resource
                    // URI) is treated as no custom logo, and the company name is printed large in
                    // its place. Substring(0, 4) throws if the source string is shorter than four
                    // characters.
                    if (imgLogoS.Source.ToString().Substring(0, 4) != "pack")                                    //Si l'image n'est pas null
                    {
                        Image img1      = new Image();                                                            //Une image pour le logo
                        img1.Height     = 90;                                                                     //Taille de l'image
                        img1.Source     = imgLogoS.Source;
                        WrapPanel wpImg = new WrapPanel();                                                        //Un Wrapp pour contenir le logo
                        wpImg.Width     = 500;
                        wpImg.Children.Add(img1);
                        wpEntet.Children.Add(wpImg);                                                              //Ajout de l'image
                        blLogoEnt       = true;
                    }
                    else                                                                                          //Si l'image n'existe pas le nom de la sociéter est génér
                    {
                        lb.FontSize     = 18;                                                                     //Taille de la police
                        lb.Width        = 500;                                                                    //Largeur
                        // Upper-cased company name, 18 pt, in the same 500-wide slot the logo
                        // would use.
                        lb.Content      = varsGlobe._impEntet1.ToUpper();                                         //en majuscule
                        wpEntet.Children.Add(lb);
                        blLogoEnt       = false;
                    }                                                                                             //Ajout du nom soci
                    #endregion

                    #region Coordonnées
                    StackPanel spEntDte = new StackPanel();

                    lb                  = new Label();

                    // Parsed with the current culture. An unparseable value throws and aborts the
                    // document.
                    DateTime dtee       = DateTime.Parse(strInfoType[1]); 
                    lb.Content          = "Date : " + dtee.ToShortDateString();
                    lb.Width            = 239;
                    lb.HorizontalContentAlignment = HorizontalAlignment.Right;
                    spEntDte.Children.Add(lb);
                    // Gray placeholder text under the date, right-aligned to the same 239 width.
                    TextBlock tbb       = new TextBlock();                                                        //Un texblock textwrapping
                    tbb.Text            = "---";
                    tbb.Foreground      = Brushes.Gray;
                    tbb.TextWrapping    = System.Windows.TextWrapping.Wrap; 
                    tbb.Width           = lb.Width;
                    tbb.Padding         = new Thickness(5, 25, 5, 1);
                    tbb.TextAlignment = TextAlignment.Right;
                    spEntDte.Children.Add(tbb);

                    wpEntet.Children.Add(spEntDte);                                                               //Ajout du StackPanel avec la date
                    #endregion
                    
                    #region Entete
                    WrapPanel ligne2    = new WrapPanel();                                                        //Ligne qui contient le nom de la société + références
                    spEntet.Children.Add(ligne2);

                    StackPanel spTxtEntet           = new StackPanel();                                           //Un StackPanel pour contenir les noms et qui seras positionner à gauche
                    spTxtEntet.Width                = 469;

                    // With a logo shown, the company name is repeated in the text block so it
                    // still appears on the page. Without a logo it was already printed in the
                    // heading.
                    if (blLogoEnt)
                    {
                        lb                          = new Label();                                                //Les différentes ligne
                        lb.Content                  = varsGlobe._impEntet1.ToUpper();
                        lb.Width                    = spTxtEntet.Width;                            
                        lb.Padding                  = new Thickness(1,2,1,2);
                        spTxtEntet.Children.Add(lb);
                    }
                    lb                              = new Label();
                    lb.Content                      = varsGlobe._impEntet2;
                    lb.Width                        = spTxtEntet.Width;
                    lb.Padding                      = new Thickness(1, 2, 1, 2);
                    spTxtEntet.Children.Add(lb);

                    lb                              = new Label();
                    lb.Content                      = varsGlobe._impEntet3;
                    lb.Width                        = spTxtEntet.Width;
                    lb.Padding                      = new Thickness(1, 2, 1, 2);
                    lb.HorizontalContentAlignment   = HorizontalAlignment.Left;
                    spTxtEntet.Children.Add(lb);

                    lb                              = new Label();
                    lb.Content                      = varsGlobe._impEntet4;
                    lb.Width                        = spTxtEntet.Width;
                    lb.Padding                      = new Thickness(1, 2, 1, 2);
                    lb.HorizontalContentAlignment   = HorizontalAlignment.Left;
                    spTxtEntet.Children.Add(lb);

                    lb                              = new Label();
                    lb.Content                      = varsGlobe._impEntet5;
                    lb.Width                        = spTxtEntet.Width;
                    lb.Padding                      = new Thickness(1, 2, 1, 2);
                    lb.HorizontalContentAlignment   = HorizontalAlignment.Left;
                    spTxtEntet.Children.Add(lb);
                    ligne2.Children.Add(spTxtEntet);
                    #endregion

                    #region Reférences
                    // Reference box: a blue title bar over four labelled values taken from
                    // strInfoType[5], [2], [4] and [6], in that order.
                    Border REF                      = new Border();
                    REF.Width                       = 270;
                    REF.BorderBrush                 = lbBackGroundTable.Background;
                    REF.BorderThickness             = new Thickness(1);
                    StackPanel spref                = new StackPanel();
                    spref.Width                     = REF.Width;
                    spref.HorizontalAlignment       = HorizontalAlignment.Center;

                    lb                              = new Label();
                    lb.Content                      = "REFERENCE";
                    lb.Background                   = lbBackGroundTable2.Background; 
                    lb.BorderBrush                  = Brushes.LightGray;
                    lb.BorderThickness              = new Thickness(1);
                    lb.Margin                       = new Thickness(1);
                    lb.Foreground                   = Brushes.White;
                    // Four pixels narrower than the box so the 1-pixel margin and border on each
                    // side stay inside it.
                    lb.Width                        = spref.Width - 4;
                    lb.Padding                      = new Thickness(5, 1, 5, 1);
                    lb.HorizontalContentAlignment   = HorizontalAlignment.Center;
                    spref.Children.Add(lb);
                    
                    WrapPanel wpn                   = new WrapPanel();
                    lb                              = new Label();
                    lb.Content                      = "Ref. Bésoin :";
                    lb.Foreground                   = Brushes.Gray;
                    lb.Width                        = 100;
                    lb.Padding                      = new Thickness(5, 1, 5, 1);
                    lb.HorizontalContentAlignment   = HorizontalAlignment.Right;
                    wpn.Children.Add(lb);
                    lb                              = new Label();
                    // Each value label is 165 wide next to a 100-wide caption, keeping the pair
                    // within the 270-wide box.
                    lb.Content                      = strInfoType[5];
                    lb.Width                        = 165;
                    lb.Padding                      = new Thickness(1, 1, 5, 1);
                    lb.BorderBrush                  = Brushes.LightGray;
                    lb.Foreground                   = lbBackGroundTable2.Background;
                    lb.BorderThickness              = new Thickness(0, 0, 0, 1);
                    wpn.Children.Add(lb);
                    spref.Children.Add(wpn);

                    wpn                             = new WrapPanel();
                    lb                              = new Label();
                    lb.Content                      = "Marché :";
                    lb.Foreground                   = Brushes.Gray;
                    lb.Width                        = 100;
                    lb.Padding                      = new Thickness(5, 1, 5, 1);
                    lb.HorizontalContentAlignment   = HorizontalAlignment.Right;
                    wpn.Children.Add(lb);
                    lb                              = new Label();
                    lb.Content                      = strInfoType[2];
                    lb.Width                        = 165;
                    lb.Padding                      = new Thickness(1, 1, 5, 1);
                    lb.BorderBrush                  = Brushes.LightGray;
                    lb.Foreground                   = lbBackGroundTable2.Background;
                    lb.BorderThickness              = new Thickness(0, 0, 0, 1);
                    wpn.Children.Add(lb);
                    spref.Children.Add(wpn);

                    wpn                             = new WrapPanel();
                    lb                              = new Label();
                    lb.Content                      = "Financement :";
                    lb.Foreground                   = Brushes.Gray;
                    lb.Width                        = 100;
                    lb.Padding                      = new Thickness(5, 1, 5, 1);
                    lb.HorizontalContentAlignment   = HorizontalAlignment.Right;
                    wpn.Children.Add(lb);
                    lb                              = new Label();
                    lb.Content                      = strInfoType[4];
                    lb.Width                        = 165;
                    lb.Padding                      = new Thickness(1, 1, 5, 1);
                    lb.BorderBrush                  = Brushes.LightGray;
                    lb.Foreground                   = lbBackGroundTable2.Background;
                    lb.BorderThickness              = new Thickness(0, 0, 0, 1);
                    wpn.Children.Add(lb);
                    spref.Children.Add(wpn);
                    
                    wpn                             = new WrapPanel();
                    wpn.Margin                      = new Thickness(0, 0, 0, 2);
                    lb                              = new Label();
                    lb.Content                      = "Date limite :";
                    lb.Foreground                   = Brushes.Gray;
                    lb.Width                        = 100;
                    lb.Padding                      = new Thickness(5, 1, 5, 1);
                    lb.HorizontalContentAlignment   = HorizontalAlignment.Right;
                    wpn.Children.Add(lb);
                    lb                              = new Label();
                    lb.Content                      = strInfoType[6];
                    lb.Width                        = 165;
                    lb.Padding                      = new Thickness(1, 1, 5, 1);
                    lb.BorderBrush                  = Brushes.LightGray;
                    lb.Foreground                   = lbBackGroundTable2.Background;
                    lb.BorderThickness              = new Thickness(0, 0, 0, 1);
                    wpn.Children.Add(lb);
                    spref.Children.Add(wpn);

                    REF.Child                       = spref;
                    ligne2.Children.Add(REF);
                    #endregion

                    #region Type+N°
                    // Full-width blue banner with the upper-cased document type and its number,
                    // 739 wide to match the body rows.
                    WrapPanel wpLgn1                = new WrapPanel();
                    wpLgn1.Background               = lbBackGroundTable2.Background;
                    wpLgn1.Margin                   = new Thickness(0, 5, 0, 0);
                    lb                              = new Label();
                    lb.Width                        = 739;
                    lb.HorizontalContentAlignment   = HorizontalAlignment.Center;
                    lb.Content                      = strType.ToUpper();
                    lb.Padding                      = new Thickness(2);
                    lb.Foreground                   = Brushes.White;
                    lb.FontSize                     = 20;
                    wpLgn1.Children.Add(lb);
                    
                    lb                              = new Label();
                    lb.Width                        = 739;
                    lb.HorizontalContentAlignment   = HorizontalAlignment.Center;
                    // Every "EB" in the reference is removed before printing, so a value like
                    // "EB0042" prints as "N°0042".
                    String nTyppDoc                 = strInfoType[0].Replace("EB","");
                    lb.Content                      = "N°" + nTyppDoc;
                    lb.Foreground                   = Brushes.White;
                    lb.Padding                      = new Thickness(0);
                    wpLgn1.Children.Add(lb);

                    spEntet.Children.Add(wpLgn1);
                    #endregion                    

                    #region gauche-doite N°EB fournisseur
                    Paragraph paraLgn2  = new Paragraph();
                    paraLgn2.Margin     = new Thickness(0, 5, 0, 0);

                    WrapPanel wpLgn2    = new WrapPanel();
                    paraLgn2.Inlines.Add(wpLgn2);

                    // Left box of the second line. 365 wide plus a 4 margin, next to the 370-wide
                    // supplier box, fills the 739 width.
                    Border brdInst      = new Border();                                                           //Une bordure à gauche                    
                    brdInst.Width       = 365;
                    brdInst.Margin      = new Thickness(0, 0, 4, 0); 
                    brdInst.BorderBrush = lbBackGroundTable.Background;
                    brdInst.BorderThickness = new Thickness(1);
                    
                    
                    StackPanel spDmdent = new StackPanel();
                    spDmdent.Width      = brdInst.Width;
                    spDmdent.HorizontalAlignment = HorizontalAlignment.Center;
                    
                    lb                  = new Label();                                                           //Un label pour l'instruction
                    lb.Content          = "INSTRUCTION";
                    lb.Background       = Brushes.LightGray;
                    lb.BorderBrush      = lbBackGroundTable2.Background;
                    lb.BorderThickness  = new Thickness(1);
                    lb.Margin           = new Thickness(1);                    
                    lb.Width            = spDmdent.Width-4;
                    lb.Padding          = new Thickness(5,1,5,1);
                    spDmdent.Children.Add(lb);
                    
                    tbb                 = new TextBlock();
                    // Instruction text wraps inside the box, so a long instruction makes the
                    // header taller without changing page capacity.
                    tbb.Text     = strInfoType[3];
                    tbb.TextWrapping    = System.Windows.TextWrapping.Wrap;
                    tbb.Width           = spDmdent.Width;
                    tbb.Padding         = new Thickness(5,1,5,1);
                    spDmdent.Children.Add(tbb);
                    brdInst.Child       = spDmdent;

                    // Supplier box: name and reference on one line, then three lines whose
                    // contents shift when no address is known.
                    Border brdFrsri     = new Border();                                                           //Une bordure à droite
                    brdFrsri.Width      = 370;
                    brdFrsri.Margin     = new Thickness(0);                          
                    brdFrsri.BorderBrush = lbBackGroundTable.Background;                   
                    brdFrsri.BorderThickness = new Thickness(1);
                    StackPanel spFrsri  = new StackPanel();                   
                    spFrsri.Width       = brdFrsri.Width;
                    spFrsri.HorizontalAlignment = HorizontalAlignment.Center;
                    
                    lb                  = new Label();                                                      //Un label pour le titre fournisseur                                        
                    lb.Content          = "FOURNISSEUR";                                         
                    lb.Background       = Brushes.LightGray;      
                    lb.BorderBrush      = lbBackGroundTable2.Background;                    
                    lb.BorderThickness  = new Thickness(1);
                    lb.Margin           = new Thickness(1);                    
                    lb.Width            = spFrsri.Width - 4;
                    lb.Padding          = new Thickness(5,1,5,1);
                    spFrsri.Children.Add(lb);

                    lb                  = new Label();                                                      //Un label pour afficher NOM + reference rcs                                        
                    // Shows strInfoType[10] and strInfoType[9] separated by a bar.
                    lb.Content          = strInfoType[10] + " | " + strInfoType[9];
                    lb.Margin           = new Thickness(1);
                    lb.Width            = spFrsri.Width - 6;
                    lb.Padding          = new Thickness(5, 1, 5, 1);
                    lb.BorderBrush      = Brushes.LightGray;
                    lb.BorderThickness = new Thickness(0, 0 ,0 , 1);
                    lb.HorizontalContentAlignment = HorizontalAlignment.Left;
                    spFrsri.Children.Add(lb);

                    lb                  = new Label();                                                      //Un label pour afficher les adresse on check si l'adresse principale est vide
                    // Uses the main address [7] if present, else the other address [14]. If both
                    // are empty, the BP and email line moves up into this slot.
                    lb.Content          = string.IsNullOrEmpty(strInfoType[7]) ? string.IsNullOrEmpty(strInfoType[14]) ? "BP : " + strInfoType[11] + " " + strInfoType[12] + " | Email " + strInfoType[19] : strInfoType[14] : strInfoType[7];
                    lb.Margin           = new Thickness(1);
                    lb.Width            = spFrsri.Width - 6;
                    lb.Padding          = new Thickness(5, 1, 5, 1);
                    lb.BorderBrush      = Brushes.LightGray;
                    lb.BorderThickness = new Thickness(0, 0, 0, 1);
                    lb.HorizontalContentAlignment = HorizontalAlignment.Left;
                    lb.Foreground       = lbBackGroundTable.Background;
                    spFrsri.Children.Add(lb);

                    lb                  = new Label();                                                      //Un label pour les numero                                        
                    // With both addresses empty this line shows the four phone numbers. Otherwise
                    // it shows the BP and email line.
                    lb.Content          = string.IsNullOrEmpty(strInfoType[7]) && string.IsNullOrEmpty(strInfoType[14]) ? "TEL : " + strInfoType[15] + " | " + strInfoType[16] + " | " + strInfoType[17] + " | " + strInfoType[18] : "BP : " + strInfoType[11] + " " + strInfoType[12] + " | Email " + strInfoType[19];                    
                    lb.Margin           = new Thickness(1);
                    lb.Width            = spFrsri.Width - 6;
                    lb.Padding          = new Thickness(5, 1, 5, 1);
                    lb.BorderBrush      = Brushes.LightGray;
                    lb.BorderThickness = new Thickness(0, 0, 0, 1);
                    lb.HorizontalContentAlignment = HorizontalAlignment.Left;
                    lb.Foreground       = lbBackGroundTable.Background;
                    spFrsri.Children.Add(lb);

                    lb                  = new Label();                                                      //Un label pour les numero                                        
                    // With both addresses empty this line shows [20] and [22]. Otherwise it shows
                    // the phones, completing the one-line shift set by the address fallback.
                    lb.Content          = string.IsNullOrEmpty(strInfoType[7]) && string.IsNullOrEmpty(strInfoType[14]) ? strInfoType[20] + " " + strInfoType[22] : "TEL : " + strInfoType[15] + " | " + strInfoType[16] + " | " + strInfoType[17] + " | " + strInfoType[18]; 
                    lb.Margin           = new Thickness(1);
                    lb.Width            = spFrsri.Width - 6;
                    lb.Padding          = new Thickness(5, 1, 5, 1);
                    lb.BorderBrush      = Brushes.LightGray;
                    lb.BorderThickness = new Thickness(0, 0, 0, 1);
                    lb.HorizontalContentAlignment = HorizontalAlignment.Left;
                    lb.Foreground       = lbBackGroundTable.Background;
                    spFrsri.Children.Add(lb);
                    
                    brdFrsri.Child      = spFrsri;

                    wpLgn2.Children.Add(brdInst);
                    wpLgn2.Children.Add(brdFrsri);

                    // The heading panel and the instruction/supplier line are both blocks of the
                    // single header cell.
                    cellEntet.Blocks.Add(paraEntet);
                    cellEntet.Blocks.Add(paraLgn2);
                    #endregion                   

                    // Header is repeated in full on every page, since it is rebuilt on each loop
                    // iteration.
                    trgHt.Rows[0].Cells.Add(cellEntet);                                                           //On ajoute l'entete à la premiere colonne de la premiere ligne

                    #region Les lignes produits

                    // Body cell. Its gray background shows through the header labels and gives the
                    // column titles their dark band.
                    TableCell cellCorps             = new TableCell();                                            //La cellule du corps de la table                    
                    cellCorps.ColumnSpan            = 40;                                                         //Le nombre de printscreen
                    cellCorps.Padding               = new Thickness(0, 5, 0, 0);                                  //Un padding
                    cellCorps.BorderBrush           = lbBackGroundTable.Background;                               //Couleur du boder
                    cellCorps.BorderThickness       = new Thickness(0, 0, 0, 0);                                  //Pas de bordure
                    Paragraph paraCorps             = new Paragraph();                                            //INSrection des datagrid avec boder
                    paraCorps.Background            = lbBackGroundTable.Background;
                    
                    // Header labels set the widths copied by every data cell: 25 + 400 + 0 + 0 + 0
                    // + 70 + 244 = 739, matching the separator lines and the banner.
                    Label lbdNum                    = new Label();                                                //les labels du Datagrid
                    lbdNum.Content                  = "N°";
                    lbdNum.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lbdNum.BorderBrush              = lbBackGroundTable.Background;
                    lbdNum.Foreground               = Brushes.White;                     
                    lbdNum.BorderThickness          = new Thickness(1, 0, 1, 0);
                    lbdNum.Width                    = 25;
                    paraCorps.Inlines.Add(lbdNum);

                    Label lbdDesig                  = new Label();
                    lbdDesig.Content                = "DESIGNATION";
                    lbdDesig.BorderBrush            = Brushes.LightGray;                  
                    lbdDesig.Foreground             = lbdNum.Foreground;
                    lbdDesig.BorderThickness        = new Thickness(0, 0, 1, 0);
                    lbdDesig.Width                  = 400;
                    paraCorps.Inlines.Add(lbdDesig);
                    
                    Label lbdMotif                  = new Label();
                    lbdMotif.Content                = "MOTIF";
                    lbdMotif.BorderBrush            = Brushes.LightGray;                  
                    lbdMotif.Foreground             = lbdNum.Foreground;
                    lbdMotif.BorderThickness        = new Thickness(0, 0, 1, 0);
                    // Zero width, so this column takes no space. Its data cells copy the width and
                    // also print at zero width.
                    lbdMotif.Width                  = 0;
                    paraCorps.Inlines.Add(lbdMotif);

                    Label lbdQteDmd                 = new Label();
                    lbdQteDmd.Content               = "QUANTITE";                  
                    lbdQteDmd.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lbdQteDmd.BorderBrush           = Brushes.LightGray;                    
                    lbdQteDmd.Foreground            = lbdNum.Foreground;
                    lbdQteDmd.BorderThickness       = new Thickness(0, 0, 1, 0);
                    lbdQteDmd.Width                 = 0;
                    paraCorps.Inlines.Add(lbdQteDmd);

                    Label lbdBenef                  = new Label();
                    lbdBenef.Content                = "BENEF. FINAL";
                    lbdBenef.BorderBrush            = Brushes.LightGray;                   
                    lbdBenef.Foreground             = lbdNum.Foreground;
                    lbdBenef.BorderThickness        = new Thickness(0, 0, 1, 0);
                    lbdBenef.Width                  = 0;
                    paraCorps.Inlines.Add(lbdBenef);

                    Label lbdQte                    = new Label();
                    lbdQte.Content                  = "QUANTITE";
                    lbdQte.HorizontalContentAlignment = HorizontalAlignment.Right;                    
                    lbdQte.BorderBrush              = Brushes.LightGray;                  
                    lbdQte.Foreground               = lbdNum.Foreground;
                    lbdQte.BorderThickness          = new Thickness(0, 0, 1, 0);
                    // Only this visible quantity column is filled from the quantity TextBox (child
                    // 7) and summed into qty.
                    lbdQte.Width                    = 70;
                    paraCorps.Inlines.Add(lbdQte);

                    Label lbdObs                    = new Label();
                    lbdObs.Content                  = "OBSERVATIONS";                  
                    lbdObs.BorderBrush              = lbBackGroundTable.Background;                   
                    lbdObs.Foreground               = lbdNum.Foreground;
                    lbdObs.BorderThickness          = new Thickness(0, 0, 1, 0);
                    lbdObs.Width                    = 244;
                    paraCorps.Inlines.Add(lbdObs);

                    cellCorps.Blocks.Add(paraCorps);
                    // Counts paragraphs on the page. It numbers their names and picks the
                    // alternating background: even-numbered product lines are shaded, odd ones
                    // transparent.
                    int iCpt    = 1;                                                                              //Un compteur pour savoir au quels lignes on est arrivé (utile pour faire les total)

                    // Each pass consumes one source row and one slot of this page's capacity, even
                    // when the row is skipped. Skipped rows therefore shorten the page too.
                    for (int i = 0; i < ibtRw[iNbPage]; i++)                                                      //La ligne hauteur grand de 20 pour chaque page supp a maxHght
                    {
                        // Stops filling once every counted row is used, so the last page can hold
                        // fewer lines than its capacity.
                        if(iLgnCorps <= 0)
                        break;

                        // iCptLot continues from where the previous page stopped, so the pages
                        // together walk the panel exactly once in order.
                        WrapPanel wpLgsp    = spCorpsLigneType.Children[iCptLot] as WrapPanel;

                        TextBox tbdIdPdt    = wpLgsp.Children[11] as TextBox;
             
                        if (!string.IsNullOrEmpty(tbdIdPdt.Text))                                                    //Si le produit est selectionné
                        {
                            TextBox tbQte   = wpLgsp.Children[7] as TextBox;
                            // Parsed again rather than reused from the counting pass. This value
                            // is what is printed and summed.
                            double dCumulQt = double.Parse(tbQte.Text);                                              //A chaque ligne d'insertion la quantité est comptabilisé

                            // Zero or negative quantities print nothing and are not subtracted
                            // here; the counting pass already removed them from iLgnCorps.
                            if (dCumulQt > 0)             
                            {
                                 Paragraph para1 = new Paragraph();                                                  //les données d'une ligne produit écrit dans un paragraph
                                 para1.Name = "_ligneOp" + iCpt;                                                     //On donne un nom sur la ligne
                                 para1.Background = iCpt % 2 == 0 ? lbCorpsFstLine.Background : System.Windows.Media.Brushes.Transparent;
                                 para1.Margin = new Thickness(0, 0, (0.5), 0);                                       //Margin droite des lignes

                                 ComboBox cbb        = wpLgsp.Children[1] as ComboBox;                                          
                                 
                                TextBox lb1_tx          = new TextBox();
                                lb1_tx.Name             = "_entete2L" + iCpt;
                                lb1_tx.Text             = cbb.Text;
                                lb1_tx.Width            = lbdDesig.Width;
                                lb1_tx.BorderBrush      = lbBackGroundTable.Background;
                                lb1_tx.BorderThickness  = lbdDesig.BorderThickness;
                                lb1_tx.Background       = Brushes.Transparent;
                                // Uses the same 70-character rule as the counting pass. A long
                                // designation wraps at height 44 and uses the slot taken from the
                                // page; the other cells copy this height so the line stays level.
                                lb1_tx.TextWrapping     = lb1_tx.Text.Length > nbrCrc ? TextWrapping.Wrap : TextWrapping.NoWrap;
                                lb1_tx.Height           = (lb1_tx.Text.Length > nbrCrc) ? 44 : 22;
                                lb1_tx.VerticalContentAlignment     = VerticalAlignment.Center;

                                TextBox lb3_num         = new TextBox();
                                lb3_num.Name            = "_entete1L" + iCpt;
                                // Numbered from the row's position in the source panel, one-based,
                                // not from the printed line count. Skipped rows leave gaps in the
                                // numbering.
                                lb3_num.Text            = (iCptLot+1).ToString();
                                lb3_num.Width           = lbdNum.Width;
                                lb3_num.BorderBrush     = lbdNum.BorderBrush;
                                lb3_num.BorderThickness = lbdNum.BorderThickness;                                               
                                lb3_num.HorizontalContentAlignment = lbdNum.HorizontalContentAlignment;
                                lb3_num.Background      = Brushes.Transparent;
                                lb3_num.Height          = lb1_tx.Height;
                                lb3_num.TextWrapping    = lb1_tx.TextWrapping;
                                lb3_num.VerticalContentAlignment = lb1_tx.VerticalContentAlignment;
                                
                                para1.Inlines.Add(lb3_num);                                                                  //Les labels        
                                para1.Inlines.Add(lb1_tx);
                                  
                                // Child 5 goes under the zero-width MOTIF column.
                                tbQte                   = wpLgsp.Children[5] as TextBox;

                                TextBox lb4_tx          = new TextBox();
                                lb4_tx.Name             = "_entete3L" + iCpt;
                                lb4_tx.Text             = tbQte.Text;
                                lb4_tx.Width            = lbdMotif.Width;
                                lb4_tx.BorderBrush      = lbBackGroundTable.Background;
                                lb4_tx.BorderThickness  = lbdMotif.BorderThickness;
                                lb4_tx.HorizontalContentAlignment = lbdMotif.HorizontalContentAlignment;
                                lb4_tx.Background       = Brushes.Transparent;
                                lb4_tx.Height           = lb1_tx.Height;
                                lb4_tx.TextWrapping     = lb1_tx.TextWrapping;
                                lb4_tx.VerticalContentAlignment = lb1_tx.VerticalContentAlignment;
                                

                                 para1.Inlines.Add(lb4_tx);   

                                 TextBox lb5_tx         = new TextBox();
                                 lb5_tx.Name            = "_entete4L" + iCpt;
                                 // The demanded-quantity cell is always left empty.
                                 lb5_tx.Text            = "";
                                 lb5_tx.Width           = lbdQteDmd.Width;
                                 lb5_tx.BorderBrush     = lbBackGroundTable.Background;
                                 lb5_tx.BorderThickness = lbdQteDmd.BorderThickness;
                                 lb5_tx.HorizontalContentAlignment     = lbdQteDmd.HorizontalContentAlignment;
                                 lb5_tx.Background      = Brushes.Transparent;
                                 lb5_tx.Height          = lb1_tx.Height;
                                 lb5_tx.TextWrapping    = lb1_tx.TextWrapping;
                                 lb5_tx.VerticalContentAlignment       = lb1_tx.VerticalContentAlignment;

                                 para1.Inlines.Add(lb5_tx);

                                 // Child 6 goes under the zero-width BENEF. FINAL column.
                                 tbQte                  = wpLgsp.Children[6] as TextBox;

                                 TextBox lb6_tx         = new TextBox();
                                 lb6_tx.Name            = "_entete5L" + iCpt;
                                 lb6_tx.Text            = tbQte.Text;
                                 lb6_tx.Width           = lbdBenef.Width;
                                 lb6_tx.BorderBrush     = lbBackGroundTable.Background;
                                 lb6_tx.BorderThickness = lbdBenef.BorderThickness;
                                 lb6_tx.HorizontalContentAlignment = lbdBenef.HorizontalContentAlignment;
                                 lb6_tx.Background      = Brushes.Transparent;
                                 lb6_tx.Height          = lb1_tx.Height;
                                 lb6_tx.TextWrapping    = lb1_tx.TextWrapping;
                                 lb6_tx.VerticalContentAlignment = lb1_tx.VerticalContentAlignment;

                                 para1.Inlines.Add(lb6_tx);

                                 tbQte                  = wpLgsp.Children[7] as TextBox;

                                 TextBox lb7_tx         = new TextBox();
                                 lb7_tx.Name            = "_entete6" + iCpt;
                                 // lesFonctions.format builds a format string from the value and
                                 // the precision idrcs, and that string is applied back to the
                                 // same value.
                                 lb7_tx.Text            = dCumulQt.ToString(leFct.format(dCumulQt.ToString(),idrcs));
                                 // Added only for lines actually printed, so qty equals the sum of
                                 // the visible quantity column so far.
                                 qty += dCumulQt;
                                 lb7_tx.Width           = lbdQte.Width;
                                 lb7_tx.BorderBrush     = lbBackGroundTable.Background;
                                 lb7_tx.BorderThickness = lbdQte.BorderThickness;
                                 lb7_tx.HorizontalContentAlignment = lbdQte.HorizontalContentAlignment;
                                 lb7_tx.Background      = Brushes.Transparent;
                                 lb7_tx.Height          = lb1_tx.Height;
                                 lb7_tx.TextWrapping    = lb1_tx.TextWrapping;
                                 lb7_tx.VerticalContentAlignment = lb1_tx.VerticalContentAlignment;

                                 para1.Inlines.Add(lb7_tx); 

                                 // Child 8 holds the observations, printed in the 244-wide last
                                 // column.
                                 tbQte                  = wpLgsp.Children[8] as TextBox;

                                 TextBox lb8_tx         = new TextBox();
                                 lb8_tx.Name            = "_entete7" + iCpt;
                                 lb8_tx.Text            = tbQte.Text;
                                 lb8_tx.Width           = lbdObs.Width;
                                 lb8_tx.BorderBrush     = lbBackGroundTable.Background;
                                 lb8_tx.BorderThickness = lbdObs.BorderThickness;
                                 lb8_tx.HorizontalContentAlignment     = lbdObs.HorizontalContentAlignment;
                                 lb8_tx.Background      = Brushes.Transparent;
                                 lb8_tx.Height          = lb1_tx.Height;
                                 lb8_tx.TextWrapping    = lb1_tx.TextWrapping;
                                 lb8_tx.VerticalContentAlignment= lb1_tx.VerticalContentAlignment;

                                 para1.Inlines.Add(lb8_tx);

                                 // Printed lines are appended to the body cell below the column
                                 // titles in source order.
                                 cellCorps.Blocks.Add(para1);
                                iCpt += 1;
                                // Only a printed product counts toward the remaining rows,
                                // together with the empty rows handled in the else branch.
                                iLgnCorps--;
                            }
                        }
                        else
                        {
                            // Rows without a product id take a page slot and are consumed here
                            // without printing anything.
                            iLgnCorps--;
                        }
                         // The cursor moves for every row visited, printed or not, so the next
                         // page starts right after the last row scanned.
                         iCptLot++;
                    }                                                                                             //Fin du for de remplissage

                    // A 1-pixel, 739-wide rule closes the product lines before the totals.
                    Paragraph paraID1       = new Paragraph();
                    paraID1.Name            = "_ligneOp" + iCpt;
                    Label lbl               = new Label();                                                      //Ligne de séparation 
                    lbl.Width               = 739;
                    lbl.Height              = 1;                                              
                    lbl.BorderBrush         = lbBackGroundTable.Background;                    
                    lbl.BorderThickness     = new Thickness(1);
                    paraID1.Inlines.Add(lbl);                                                                                        
                    cellCorps.Blocks.Add(paraID1);
                    iCpt += 1;
                        
                    // Totals line. It repeats the column layout, with the label spanning
                    // DESIGNATION plus the zero-width MOTIF column.
                    Paragraph paraID4       = new Paragraph();                                                    //Dernière lignes avec les totaux
                    paraID4.Name            = "_ligneOp" + iCpt;
                    lbl                     = new Label();                                                      
                    lbl.BorderBrush         = lbBackGroundTable.Background;
                    lbl.Background          = lbBackGroundTable.Background;
                    lbl.BorderThickness     = new Thickness(1, 0, 0, 0);                
                    lbl.Width               = 25;
                    paraID4.Inlines.Add(lbl);
                    lbl                     = new Label();
                    lbl.Content             = "TOTAUX : ";
                    lbl.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lbl.BorderBrush         = lbBackGroundTable.Background;                                                       
                    lbl.BorderThickness     = new Thickness(0, 0, 1, 0);
                    // 400 + 0, so "TOTAUX : " ends where the designation column ends.
                    lbl.Width               = lbdDesig.Width + lbdMotif.Width;
                    paraID4.Inlines.Add(lbl);
                    lbl                         = new Label();
                    // Goes into the zero-width demanded-quantity column.
                    lbl.Content                 = qtT.ToString(leFct.format(qtT.ToString(), idrcs));
                    lbl.HorizontalContentAlignment = lbdQteDmd.HorizontalContentAlignment;
                    lbl.BorderBrush             = lbBackGroundTable.Background;                                                                
                    lbl.BorderThickness         = new Thickness(0, 0, 1, 0);
                    lbl.Width                   = lbdQteDmd.Width;
                    paraID4.Inlines.Add(lbl);
                    lbl                         = new Label();
                    lbl.Content                 = "--";
                    lbl.HorizontalContentAlignment = lbdBenef.HorizontalContentAlignment;
                    lbl.BorderBrush             = lbBackGroundTable.Background;                                                                
                    lbl.BorderThickness         = new Thickness(0, 0, 1, 0);
                    lbl.Width                   = lbdBenef.Width;
                    paraID4.Inlines.Add(lbl);
                    lbl                         = new Label();
                    // Cumulative quantity up to this page, in the visible QUANTITE column.
                    lbl.Content                 = qty.ToString(leFct.format(qty.ToString(), idrcs));
                    lbl.HorizontalContentAlignment = lbdQte.HorizontalContentAlignment;
                    lbl.BorderBrush             = lbBackGroundTable.Background;                                                                
                    lbl.BorderThickness         = new Thickness(0, 0, 1, 0);
                    lbl.Width                   = lbdQte.Width;
                    paraID4.Inlines.Add(lbl);
                    lbl                         = new Label();
                    lbl.Content                 = "--";
                    lbl.HorizontalContentAlignment = lbdObs.HorizontalContentAlignment;
                    lbl.BorderBrush             = lbBackGroundTable.Background;                                                                
                    lbl.BorderThickness         = new Thickness(0, 0, 1, 0);
                    lbl.Width                   = lbdObs.Width;
                    paraID4.Inlines.Add(lbl);                     
                    cellCorps.Blocks.Add(paraID4);
                    iCpt += 1; 
                    #endregion

                    #region Total et cachet

                    // Prepared before the branch. It becomes the closing rule on the last page, or
                    // carries the continuation label on other pages.
                    Paragraph paraID2       = new Paragraph();
                    paraID2.Name            = "_ligneOp" + iCpt;
                    lbl                     = new Label();                                                      //Ligne de séparation 
                    lbl.Width               = 739;
                    lbl.Height              = 1;
                    lbl.BorderBrush         = lbBackGroundTable.Background;                    
                    lbl.BorderThickness     = new Thickness(1);
                    paraID2.Inlines.Add(lbl);
                    // The last page is the one that has consumed every remaining row. Only it gets
                    // the signature row and the closing statement.
                    if (iLgnCorps <= 0)
                    {
                        cellCorps.Blocks.Add(paraID2);

                        // The body is attached only after the decision, because the branch still
                        // adds the closing paragraph to it.
                        trgHt.Rows[1].Cells.Add(cellCorps);                                                       //On ajoute le corps à la deuxième ligne
                        iCpt += 1;

                        TableCell cellPosCor    = new TableCell();                                                //La cellule des signatures                    
                        cellPosCor.ColumnSpan   = 40;                                                             //Le nombre de printscreen
                        cellPosCor.Padding      = new Thickness(0);                                               //Un padding
                        cellPosCor.BorderBrush  = lbBackGroundTable.Background;                                   //Couleur du boder
                        cellPosCor.BorderThickness = new Thickness(1,0,1,1);                                      //Les bordure à 1 fine sauf celle du haut à 0

                        // A new paragraph for the signature cell, so the closing rule already
                        // added to the body is not moved.
                        paraID2                 = new Paragraph();
                        paraID2.Name            = "_ligneOp" + iCpt;

                        WrapPanel wpPos              = new WrapPanel();
                        lb                      = new Label();
                        lb.HorizontalContentAlignment = HorizontalAlignment.Right;
                        lb.Width                = 160;
                        lb.Content              = "Arrêté la présente demande à :";
                        lb.Foreground           = Brushes.Gray;
                        lb.Padding              = new Thickness(1,10,3,1);
                        wpPos.Children.Add(lb);   

                        lb                      = new Label();
                        lb.Width                = 575;
                        // Closes the request with the grand total quantity, since qty by now
                        // covers every printed line.
                        lb.Content              = qty.ToString(leFct.format(qty.ToString(), idrcs)) + " articles";
                        lb.BorderBrush          = Brushes.LightGray;                    
                        lb.BorderThickness      = new Thickness(0,0,0,1);
                        lb.Padding              = new Thickness(1,10,1,1);
                        wpPos.Children.Add(lb);
                        
                        paraID2.Inlines.Add(wpPos);

                        wpPos = new WrapPanel();
                        wpPos.Margin = new Thickness(0, 10, 0, 0);
                        // Two side-by-side signature columns, each as wide as the instruction box,
                        // split into a text half and a stamp half, with a thin 1-wide vertical
                        // rule between them.
                        StackPanel spNC = new StackPanel();
                        WrapPanel wpNC          = new WrapPanel();
                        wpNC.Width              = spDmdent.Width;
                        StackPanel spN1         = new StackPanel();
                        spN1.Width              = wpNC.Width / 2;                        
                        lb                      = new Label();
                        lb.Width                = spN1.Width;
                        lb.Content              = "A " + varsGlobe._VilleStruc + " le ..................................";
                        lb.Foreground           = Brushes.Gray;
                        lb.HorizontalContentAlignment = HorizontalAlignment.Right;
                        spN1.Children.Add(lb);
                        lb                      = new Label();
                        lb.Width                = spN1.Width;
                        lb.Content              = "L'ordonnateur des matières";
                        lb.Foreground           = lbBackGroundTable2.Background;
                        lb.HorizontalContentAlignment = HorizontalAlignment.Right ;
                        spN1.Children.Add(lb);
                        lb                      = new Label();
                        lb.Width                = spN1.Width;
                        lb.Content              = varsGlobe._AprouvPar3 + " | " + varsGlobe._StAprouvPar3;
                        lb.Foreground           = lbBackGroundTable2.Background;
                        lb.HorizontalContentAlignment   = HorizontalAlignment.Right;
                        lb.Padding                      = new Thickness(0, 0, 5, 0);
                        spN1.Children.Add(lb);
                        wpNC.Children.Add(spN1);

                        Border brdCach4                 = new Border();
                        // Follows a fixed child path to find the stamp image. If any level has a
                        // different type, the next member access throws and the document ends at
                        // the error box.
                        WrapPanel wpC4                  = wpLesCachet2.Children[1] as WrapPanel;
                        Border brdC4                    = wpC4.Children[1] as Border;
                        StackPanel spC4                 = brdC4.Child as StackPanel;
                        Image imgC4                     = spC4.Children[0] as Image;
                        brdCach4.Margin                 = new Thickness(0, 1, 0, 1);
                        brdCach4.Width                  = wpNC.Width / 2;
                        brdCach4.Height                 = 90;

                        // The stamp is copied only when the image has a source that is not a
                        // "pack" application resource. Otherwise the 90-high box stays empty as
                        // room for a hand stamp.
                        if (imgC4.Source != null)
                            if (!imgC4.Source.ToString().StartsWith("pack"))                                                     //Si l'image n'est pas null
                            {
                                Image imgChp            = new Image();
                                imgChp.Height           = 75;                                                                     //Taille de l'image
                                imgChp.Source           = imgC4.Source;
                                brdCach4.Child          = imgChp;
                        }
                        wpNC.Children.Add(brdCach4);

                        spNC.Children.Add(wpNC);
                        
                        wpPos.Children.Add(spNC);

                        lb = new Label();
                        lb.Width = 1;
                        lb.BorderThickness = new Thickness(1);
                        lb.BorderBrush = Brushes.Gray;
                        lb.Margin = new Thickness(0, 10, 0, 10);
                        wpPos.Children.Add(lb);

                        spNC = new StackPanel();
                        wpNC                    = new WrapPanel();
                        wpNC.Width              = spDmdent.Width;
                        spN1                    = new StackPanel();
                        spN1.Width              = wpNC.Width/2;
                        lb                      = new Label();
                        lb.Width                = spN1.Width;
                        lb.Content              = "A " + varsGlobe._VilleStruc + " le ..................................";
                        lb.Foreground           = Brushes.Gray;
                        lb.HorizontalContentAlignment = HorizontalAlignment.Right;
                        spN1.Children.Add(lb);
                        lb                      = new Label();
                        lb.Width                = spN1.Width;
                        lb.Content              = "Le responsable achat";
                        lb.Foreground           = lbBackGroundTable2.Background;
                        lb.HorizontalContentAlignment = HorizontalAlignment.Right;
                        spN1.Children.Add(lb);
                        lb                      = new Label();
                        lb.Width                = spN1.Width;
                        lb.Content              = varsGlobe._AprouvPar1 + " | " + varsGlobe._StAprouvPar1;
                        lb.Foreground           = lbBackGroundTable2.Background;
                        lb.HorizontalContentAlignment   = HorizontalAlignment.Right;
                        lb.Padding                      = new Thickness(0, 0, 5, 0);
                        spN1.Children.Add(lb);
                        wpNC.Children.Add(spN1);

                        // The second signature column always gets an empty 90-high box, with no
                        // image lookup.
                        brdCach4 = new Border();                        
                        brdCach4.Margin = new Thickness(0, 1, 0, 1);
                        brdCach4.Width = wpNC.Width / 2;
                        brdCach4.Height = 90;
                        wpNC.Children.Add(brdCach4);

                        spNC.Children.Add(wpNC);
                        
                        wpPos.Children.Add(spNC);

                        paraID2.Inlines.Add(wpPos);

                        // Supplier acknowledgment area across the full 739 width, with dotted
                        // lines to fill by hand.
                        StackPanel spFrs            = new StackPanel();
                        spFrs.HorizontalAlignment   = HorizontalAlignment.Center;
                        spFrs.Width                 = 739;

                        lb                          = new Label();
                        lb.Height                   = 1;
                        lb.BorderThickness          = new Thickness(1);
                        lb.BorderBrush              = Brushes.Gray;
                        lb.Margin                   = new Thickness(10, 0, 10, 5);
                        spFrs.Children.Add(lb); 

                        lb                          = new Label();
                        lb.Width                    = 300;
                        lb.Content                  = "Le fournisseur";
                        lb.Foreground               = lbBackGroundTable2.Background;
                        spFrs.Children.Add(lb);                        

                        lb                          = new Label();
                        lb.Width                    = 300;
                        lb.Content                  = "Réceptionniste :...........................................................";
                        lb.Foreground               = lbBackGroundTable2.Background;
                        spFrs.Children.Add(lb);

                        lb                          = new Label();
                        lb.Width                    = 300;
                        lb.Content                  = "Observations   :...........................................................";
                        lb.Foreground               = lbBackGroundTable2.Background;
                        spFrs.Children.Add(lb);

                        lb                          = new Label();
                        lb.Width                    = 300;
                        lb.Content                  = "A ........................ le ....................................................";
                        lb.Foreground               = Brushes.Gray;
                        spFrs.Children.Add(lb);

                        paraID2.Inlines.Add(spFrs);

                        cellPosCor.Blocks.Add(paraID2);

                        // On pages other than the last, this row keeps no cell and adds no
                        // content.
                        trgHt.Rows[2].Cells.Add(cellPosCor);                                                       //On ajoute les signatures à la troisième ligne
                    }
                    else
                    {                       
                        // Non-last pages end the body with a right-aligned pointer to the next
                        // page instead of signatures.
                        lb                 = new Label();
                        lb.Width           = 739;
                        lb.FontSize        = 15;
                        lb.HorizontalContentAlignment = HorizontalAlignment.Right;
                        lb.Foreground      = lbBackGroundTable2.Background;
                        // iNbPage is still the zero-based index of this page here, so +2 gives the
                        // one-based number of the next page. On the first page it prints "Suite à
                        // la page : 2".
                        lb.Content         = "Suite à la page : " + (iNbPage + 2);
                        lb.BorderBrush     = lbBackGroundTable.Background;
                        lb.BorderThickness = new Thickness(1,0,1,1);
                        paraID2.Inlines.Add(lb);
                        cellCorps.BorderBrush = lbBackGroundTable.Background;
                        cellCorps.Blocks.Add(paraID2);

                        trgHt.Rows[1].Cells.Add(cellCorps);                                                           //On ajoute le corps à la deuxième ligne
                        iCpt += 1;
                    }

                    // Footer row on every page: page number, print time and the licence line.
                    TableCell cellPosPg         = new TableCell();                                                //La cellule du bas de la table pour le nombre de pages
                    cellPosPg.ColumnSpan        = 40;                                                             //Le nombre de printscreen
                    cellPosPg.Padding           = new Thickness(0, 3, 0, 0);                                      //Un padding
                    cellPosPg.BorderBrush       = lbBackGroundTable2.Background;                                  //Couleur du boder
                    cellPosPg.BorderThickness   = new Thickness(0,0,0,1);                                         //Seule la bordure du bas

                    Paragraph paraPosCor        = new Paragraph();
                    paraPosCor.TextAlignment = System.Windows.TextAlignment.Right;
                    // Incremented before display, so the label shows one-based page numbers. It
                    // also moves ibtRw to the next page's capacity.
                    iNbPage++;
                    Label lbPg = new Label();
                    lbPg.Content = "PAGE " + (iNbPage);
                    lbPg.Padding = new Thickness(2);
                    lbPg.Foreground = Brushes.White;
                    lbPg.Background = lbBackGroundTable2.Background;
                    lbPg.Width = 45;
                    lbPg.FontSize = (10);
                    paraPosCor.Inlines.Add(lbPg);                        

                    Label lbPgI = new Label();
                    // Print time in the current culture, fixed at the moment each footer is built.
                    lbPgI.Content = "Imprimé le " + DateTime.Now;
                    lbPgI.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lbPgI.Padding = new Thickness(0);
                    lbPgI.Foreground = Brushes.LightBlue;
                    lbPgI.FontSize = (10);
                    lbPgI.Width = 194;                       
                    paraPosCor.Inlines.Add(lbPgI);
                    String strTypeL = "";
                    // A licence value starting with "Licence" prints only the text after its first
                    // '|'. If there is no '|', IndexOf returns -1 and the whole value is kept.
                    // "Licence|ABC" prints as "utilisation strictement réservée àABC".
                    if (varsGlobe._Licence.StartsWith("Licence"))
                    {
                        String sspl = varsGlobe._Licence.Substring(varsGlobe._Licence.IndexOf('|')+1);
                        strTypeL = "utilisation strictement réservée à" + sspl;
                    }
                    else
                    {
                        strTypeL = varsGlobe._Licence;
                    }
                    Label lbPgIV = new Label();
                    // Licence text follows the program's signature string in small light-gray
                    // type.
                    lbPgIV.Content = "Par le logiciel skyCompta matière 1.2 >>> " + strTypeL;
                    lbPgIV.HorizontalContentAlignment = HorizontalAlignment.Right;
                    lbPgIV.Padding = new Thickness(25,0,0,0);
                    lbPgIV.Foreground = Brushes.LightGray;
                    lbPgIV.FontSize = (10);
                    lbPgIV.Width = 500;
                    paraPosCor.Inlines.Add(lbPgIV);

                    cellPosPg.Blocks.Add(paraPosCor);

                    // Completes the page. The loop then checks iLgnCorps to decide whether another
                    // page is needed.
                    trgHt.Rows[3].Cells.Add(cellPosPg);                                                            //On ajoute le pied de page à la quatrième ligne                 
                    #endregion
                }                                                                                                 //Fin de la boucle par page
                
            }
            catch (Exception er)
            {
                // Any exception stops building and is only shown to the user. Pages already
                // appended stay in the returned document.
                System.Windows.MessageBox.Show("Erreur : " + er.Message, "Compta Mat : Impression", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
            // The caller receives the document whether it is complete, partial or empty.
            return flowDoc;
        }
        #endregion




        #endregion


        #endregion

        


        #region Export Excel
        /// <summary>
        /// exporte les lignes de la table (les colonnes choisies, ou toutes) dans un nouveau classeur Excel
        /// </summary>
        public void Exporter_Exl(System.Data.DataTable mesData, bool avecEntete, string[] lesChoixCol = null)
        {
            // Any failure, including starting Excel, parsing a column index or reading a missing
            // column, is shown in a message box and not rethrown.
            try
            {
                // Chosen columns arrive as strings of zero-based DataTable indexes and are parsed,
                // so a non-numeric entry throws. With no choice given, an array sized to all
                // columns is made and filled just below.
                int[] lesCol = lesChoixCol != null ? Array.ConvertAll(lesChoixCol, int.Parse) : new int[mesData.Columns.Count];
                // Fills the default selection with 0, 1, 2…, so every column is exported in table
                // order.
                if (lesChoixCol == null) for (int c = 0; c < lesCol.Length; c++) lesCol[c] = c;
                // Starts a new Excel instance through COM, which needs Excel to be installed on
                // the machine.
                Excel.Application xlApp = new Excel.Application();
                Excel.Workbook xlClasseur = xlApp.Workbooks.Add(Type.Missing);
                // Writes to the first sheet of the new workbook. Excel collections and cells are
                // one-based.
                Excel.Worksheet xlFeuille = (Excel.Worksheet)xlClasseur.Worksheets.get_Item(1);
                int ligne = 1;
                // The optional header row takes the DataTable column names in the chosen order,
                // and data then starts on row 2 instead of row 1.
                if (avecEntete)
                {
                    // Output columns are packed by position in lesCol, not source index. Choosing
                    // {"3","0"} puts column 3 in A and column 0 in B.
                    for (int c = 0; c < lesCol.Length; c++) xlFeuille.Cells[ligne, c + 1] = mesData.Columns[lesCol[c]].ColumnName;
                    ligne++;
                }
                foreach (System.Data.DataRow dr in mesData.Rows)
                {
                    // Every value is written as its ToString text, so numbers and dates land in
                    // Excel as text formatted by the current culture, and DBNull becomes an empty
                    // string.
                    for (int c = 0; c < lesCol.Length; c++) xlFeuille.Cells[ligne, c + 1] = dr[lesCol[c]].ToString();
                    ligne++;
                }
                // Shown only after all cells are written. The workbook stays open and unsaved for
                // the user.
                xlApp.Visible = true;
            }
            catch (Exception er)
            {
                // Rows written before a failure stay in the workbook, but Excel is not made
                // visible after an error.
                System.Windows.MessageBox.Show("Erreur : " + er.Message, "Compta Mat : Exportation données", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// exporte le titre et les lignes groupées de la liste (les colonnes choisies, ou toutes) dans un nouveau classeur Excel
        /// </summary>
        public void Exporter_ListBox(ListBox leListBox, Label leTitre, string[] lesChoixCol = null)
        {
            try
            {
                Excel.Application xlApp = new Excel.Application();
                Excel.Workbook xlClasseur = xlApp.Workbooks.Add(Type.Missing);
                Excel.Worksheet xlFeuille = (Excel.Worksheet)xlClasseur.Worksheets.get_Item(1);
                // The title label's content goes in A1, or an empty string when it has none.
                xlFeuille.Cells[1, 1] = leTitre.Content == null ? "" : leTitre.Content.ToString();
                // Data rows start right under the title, one sheet row per list item.
                int ligne = 2;
                // Each list item must be a WrapPanel. Any other item type fails the cast and ends
                // the export in the catch.
                foreach (WrapPanel wpLigne in leListBox.Items)
                {
                    // The column choice is re-parsed for every item. With no choice given, it
                    // spans all children of that item, so items of different lengths export
                    // different widths.
                    int[] lesCol = lesChoixCol != null ? Array.ConvertAll(lesChoixCol, int.Parse) : new int[wpLigne.Children.Count];
                    if (lesChoixCol == null) for (int c = 0; c < lesCol.Length; c++) lesCol[c] = c;
                    // The loop stops at the first chosen index beyond this item's children, so
                    // later choices are dropped for that row. With {"0","5","2"} and four
                    // children, only child 0 is written.
                    for (int c = 0; c < lesCol.Length && lesCol[c] < wpLigne.Children.Count; c++)
                    {
                        // Children that are not Labels, or Labels without content, are written as
                        // empty cells rather than failing.
                        Label lbCellule = wpLigne.Children[lesCol[c]] as Label;
                        xlFeuille.Cells[ligne, c + 1] = lbCellule == null || lbCellule.Content == null ? "" : lbCellule.Content.ToString();
                    }
                    ligne++;
                }
                // Made visible only after the last row, leaving the new unsaved workbook open for
                // the user.
                xlApp.Visible = true;
            }
            catch (Exception er)
            {
                // Same reporting as the DataTable export. Partially filled workbooks stay hidden
                // in the running Excel process.
                System.Windows.MessageBox.Show("Erreur : " + er.Message, "Compta Mat : Exportation données", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }
        #endregion
    }
}
