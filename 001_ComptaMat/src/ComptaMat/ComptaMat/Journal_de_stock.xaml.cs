/*
 * Builds a grouped summary of stock movements and shows it as a grid of labels in a list box. Rows
 * come from mesMouv, either all of them or only those of the current year, depending on filtre.
 * The grouping choices shown to the user are mapped to column names, then the rows are sorted and
 * grouped by up to two keys. Each group yields its first row's descriptive fields plus min,
 * average, max and sum figures. A header row of 55 labels and then one row per group are added to
 * ltbGroupage, and a running stock balance and its value are carried from group to group in
 * display order.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Data;
using Restauration;

namespace ComptaMat
{
    /// <summary>
    /// Logique d'interaction pour Journal_de_stock.xaml
    /// </summary>
    public partial class JournalMouv : Window
    {
        /// <summary>
        /// Both arguments are the grouping choices as the user sees them, such as "Matière", "Type"
        /// or "Date", and either may be null or empty. The header loop and the data loop use the
        /// same 55 column indexes, so a column added or moved in one switch must be changed in the
        /// other as well.
        /// </summary>
        void GroupPar(string _agrega1, string _agrega2)
        {
            // Any failure, from mapping a column name to formatting a value, ends up in the single
            // catch below, and the grid is left only partly rebuilt.
            try
            {
                // The Where applies only to the second operand of the conditional. When filtre is
                // true, every row of mesMouv is kept. When it is false, only rows whose "Exercice"
                // string equals the current year, such as "2024" compared with the text of
                // DateTime.Today.Year, are kept.
                var mesMouvDispo =
                    (from _mv in filtre ? mesMouv.AsEnumerable() : mesMouv.AsEnumerable()
                         .Where(_mv => _mv.Field<string>("Exercice") == DateTime.Today.Year.ToString())
                         select _mv);
                // With no first choice, grouping falls back to material. The label shows the
                // user's wording in upper case before that wording is turned into a column name.
                _agrega1 = string.IsNullOrEmpty(_agrega1) ? "matière" : _agrega1;
                lbGroupage.Content = "DONNEES GROUPEES SELON  : " + _agrega1.ToUpper();
                // Only the "matière" test ignores case. "Type" must match exactly, and "énéf" and
                // "ournis" are case-sensitive substrings, so "Bénéficiaire" becomes "Code Bénéf".
                // Any other text, such as "Date", passes through unchanged as a column name.
                _agrega1 = _agrega1.ToLower().Contains("matière") ? "Code" : _agrega1;
                _agrega1 = _agrega1 == "Type" ? "Type mouvement" : _agrega1;
                _agrega1 = _agrega1.Contains("énéf") ? "Code Bénéf" : _agrega1;
                _agrega1 = _agrega1.Contains("ournis") ? "Code Fournis" : _agrega1;
                // The second key goes through the same mapping. When it is empty it copies the
                // first key, so grouping by (Code, Code) gives the same groups as grouping by Code
                // alone.
                _agrega2 = string.IsNullOrEmpty(_agrega2) ? _agrega1 : _agrega2.ToLower().Contains("matière") ? "Code" : _agrega2 == "Type" ? "Type mouvement"
                    : _agrega2.Contains("énéf") ? "Code Bénéf" : _agrega2.Contains("ournis") ? "Code Fournis" : _agrega2;
                // Sorting swaps "Date" for the "Date mouvement" column, but the group key reads
                // the "Date" column itself. GroupBy keeps groups in the order of their first row,
                // so the groups come out in the sorted order, and the running totals below depend
                // on that order.
                var orderQuery = from _agr in mesMouvDispo.AsEnumerable().OrderBy(_agr => _agr.Field<object>(_agrega1 == "Date" ? "Date mouvement" : _agrega1))
                                     .ThenBy(_agr => _agr.Field<object>(_agrega2 == "Date" ? "Date mouvement" : _agrega2))
                                 group _agr by new { v1 = _agr.Field<object>(_agrega1), v2 = _agr.Field<object>(_agrega2) } into _rsul
                                 select new
                                 {
                                     // Descriptive columns are taken from the first row of each
                                     // group and stand for the whole group. Every statistic below
                                     // reads its column with Field<double>, except Remise(%),
                                     // which is read as float. A DBNull in any of these cells
                                     // throws an InvalidCastException when the query is
                                     // enumerated.
                                     Exercice = _rsul.ElementAt(0)["Exercice"],
                                     Semestre = _rsul.ElementAt(0)["Semestre"],
                                     Trimestre = _rsul.ElementAt(0)["Trimestre"],
                                     Mois = _rsul.ElementAt(0)["Mois"],
                                     Date = _rsul.ElementAt(0)["Date"],
                                     TypeOp = _rsul.ElementAt(0)["Type mouvement"],
                                     Numero = _rsul.ElementAt(0)["Numéro"],
                                     Justif = _rsul.ElementAt(0)["Justificatif"],
                                     Classe = _rsul.ElementAt(0)["Classe"],
                                     Categorie = _rsul.ElementAt(0)["Catégorie"],
                                     SousCtg = _rsul.ElementAt(0)["Sous ctg"],
                                     Code = _rsul.ElementAt(0)["Code"],
                                     Reference = _rsul.ElementAt(0)["Référence"],
                                     Descrip = _rsul.ElementAt(0)["Désignation"],
                                     Forme = _rsul.ElementAt(0)["Forme"],
                                     Condi = _rsul.ElementAt(0)["Conditionnement"],
                                     Nature = _rsul.ElementAt(0)["Nature"],
                                     Position = _rsul.ElementAt(0)["Position"],
                                     NumLot = _rsul.ElementAt(0)["Num Lot"],
                                     Depot = _rsul.ElementAt(0)["Dépôt"],
                                     CodeBenef = _rsul.ElementAt(0)["Code Bénéf"],
                                     Beneficiaire = _rsul.ElementAt(0)["Bénéficiaire"],
                                     CodeFournis = _rsul.ElementAt(0)["Code Fournis"],
                                     Fournisseur = _rsul.ElementAt(0)["Fournisseur"],
                                     Intermediaire = _rsul.ElementAt(0)["Intermediaire"],
                                     QTAvant = _rsul.ElementAt(0)["QT Avant"],
                                     QTEntree = _rsul.ElementAt(0)["QT Entrée"],
                                     QTSortie = _rsul.ElementAt(0)["QT Sortie"],
                                     QTApres = _rsul.ElementAt(0)["QT Après"],
                                     PrixUnit = _rsul.ElementAt(0)["Prix Unit"],
                                     Remise = _rsul.ElementAt(0)["Remise(%)"],
                                     ValEntree = _rsul.ElementAt(0)["Valeur Entrée"],
                                     ValSortie = _rsul.ElementAt(0)["Valeur Sortie"],
                                     MinQTAvnt = _rsul.Min(x => x.Field<double>("QT Avant")),
                                     MoyQTAvnt = _rsul.Average(x => x.Field<double>("QT Avant")),
                                     MaxQTAvnt = _rsul.Max(x => x.Field<double>("QT Avant")),
                                     MinEntree = _rsul.Min(x => x.Field<double>("QT Entrée")),
                                     MoyEntree = _rsul.Average(x => x.Field<double>("QT Entrée")),
                                     MaxEntree = _rsul.Max(x => x.Field<double>("QT Entrée")),
                                     SomEntree = _rsul.Sum(x => x.Field<double>("QT Entrée")),
                                     MinSortie = _rsul.Min(x => x.Field<double>("QT Sortie")),
                                     MoySortie = _rsul.Average(x => x.Field<double>("QT Sortie")),
                                     MaxSortie = _rsul.Max(x => x.Field<double>("QT Sortie")),
                                     SomSortie = _rsul.Sum(x => x.Field<double>("QT Sortie")),
                                     MinQTAprs = _rsul.Min(x => x.Field<double>("QT Après")),
                                     MoyQTAprs = _rsul.Average(x => x.Field<double>("QT Après")),
                                     MaxQTAprs = _rsul.Max(x => x.Field<double>("QT Après")),
                                     MinPrxUnt = _rsul.Min(x => x.Field<double>("Prix Unit")),
                                     MoyPrxUnt = _rsul.Average(x => x.Field<double>("Prix Unit")),
                                     MaxPrxUnt = _rsul.Max(x => x.Field<double>("Prix Unit")),
                                     MinRemise = _rsul.Min(x => x.Field<float>("Remise(%)")),
                                     MoyRemise = _rsul.Average(x => x.Field<float>("Remise(%)")),
                                     MaxRemise = _rsul.Max(x => x.Field<float>("Remise(%)")),
                                     MinValEnt = _rsul.Min(x => x.Field<double>("Valeur Entrée")),
                                     MoyValEnt = _rsul.Average(x => x.Field<double>("Valeur Entrée")),
                                     MaxValEnt = _rsul.Max(x => x.Field<double>("Valeur Entrée")),
                                     SomValEnt = _rsul.Sum(x => x.Field<double>("Valeur Entrée")),
                                     MinValSor = _rsul.Min(x => x.Field<double>("Valeur Sortie")),
                                     MoyValSor = _rsul.Average(x => x.Field<double>("Valeur Sortie")),
                                     MaxValSor = _rsul.Max(x => x.Field<double>("Valeur Sortie")),
                                     SomValSor = _rsul.Sum(x => x.Field<double>("Valeur Sortie"))
                                 };
                // The list is rebuilt from scratch on each call: the header first, then one
                // WrapPanel per group.
                ltbGroupage.Items.Clear();
                WrapPanel Titres = new WrapPanel();
                Label _item;
                string _expr = "";
                // These are the wider column widths: width1 for Référence, width2 for Désignation
                // and width3 for the partner names. Every other column is 70 wide.
                Double width1 = 175, width2 = 400, width3 = 120;
                for (int i = 0; i < 55; i++)
                {
                    _item = new Label();
                    _item.BorderBrush = Brushes.LightGray;
                    // Every cell gets a top and left border. Column 51 also gets a right border.
                    _item.BorderThickness = i == 51 ? new Thickness(1, 1, 1, 0) : new Thickness(1, 1, 0, 0);
                    _item.Background = Brushes.Orange;
                    _item.Foreground = Brushes.Gray;
                    _item.Width = 70;
                    // Columns 9 to 38 hold numbers and are right-aligned. The text columns on
                    // either side are left-aligned.
                    _item.HorizontalContentAlignment = i < 9 || i > 38 ? HorizontalAlignment.Left : HorizontalAlignment.Right;
                    switch (i)
                    {
                        case 0: _expr = "Date"; break;
                        case 1: _expr = "Type"; break;
                        case 2: _expr = "Numéro"; break;
                        case 3: _expr = "Justificatif"; break;
                        case 4: _expr = "Classe"; break;
                        case 5: _expr = "Catégorie"; break;
                        case 6: _expr = "Sous Catg"; break;
                        case 7: _expr = "Code"; break;
                        case 8: _item.Width = width1; _expr = "Référence"; break;
                        case 9: _expr = "Min Avant"; break;
                        case 10: _expr = "Moy Avant"; break;
                        case 11: _expr = "Max Avant"; break;
                        case 12: _expr = "Min Entree"; break;
                        case 13: _expr = "Moy Entree"; break;
                        case 14: _expr = "Max Entree"; break;
                        case 15: _expr = "Som Entree"; break;
                        case 16: _expr = "Min Sortie"; break;
                        case 17: _expr = "Moy Sortie"; break;
                        case 18: _expr = "Max Sortie"; break;
                        case 19: _expr = "Som Sortie"; break;
                        case 20: _expr = "Min Après"; break;
                        case 21: _expr = "Moy Après"; break;
                        case 22: _expr = "Max Après"; break;
                        // Columns 23 and 38 hold the running stock and its value. They are set to
                        // zero width, so they are computed but not visible.
                        case 23: _expr = "Disponible"; _item.Width = 0; break;
                        case 24: _expr = "Min Prix"; break;
                        case 25: _expr = "Moy Prix"; break;
                        case 26: _expr = "Max Prix"; break;
                        case 27: _expr = "Min Remise"; break;
                        case 28: _expr = "Moy Remise"; break;
                        case 29: _expr = "Max Remise"; break;
                        case 30: _expr = "MinVal Entrée"; break;
                        case 31: _expr = "MoyVal Entrée"; break;
                        case 32: _expr = "MaxVal Entrée"; break;
                        case 33: _expr = "SomVal Entrée"; break;
                        case 34: _expr = "MinVal Sortie"; break;
                        case 35: _expr = "MoyVal Sortie"; break;
                        case 36: _expr = "MaxVal Sortie"; break;
                        case 37: _expr = "SomVal Sortie"; break;
                        case 38: _expr = "Val Dispo"; _item.Width = 0; break;
                        case 39: _expr = "Code Benef"; break;
                        case 40: _item.Width = width3; _expr = "Bénéficiaire"; break;
                        case 41: _expr = "Code Fournis"; break;
                        case 42: _item.Width = width3; _expr = "Fournisseur"; break;
                        case 43: _item.Width = width3; _expr = "Intermediaire"; break;
                        case 44: _item.Width = width2; _expr = "Désignation"; break;
                        case 45: _expr = "Forme"; break;
                        case 46: _expr = "Conditionnement"; break;
                        case 47: _expr = "Nature"; break;
                        case 48: _expr = "Position"; break;
                        case 49: _expr = "Numéro Lot"; break;
                        case 50: _expr = "Dépôt"; break;
                        case 51: _expr = "Mois"; break;
                        case 52: _expr = "Trimestre"; break;
                        case 53: _expr = "Semestre"; break;
                        case 54: _expr = "Exercice"; break;
                    }
                    // _expr is shared by all cases. Each index sets it before this line reads it.
                    _item.Content = _expr;
                    Titres.Children.Add(_item);
                }
                ltbGroupage.Items.Add(Titres);
                // orderQuery is deferred, so Count runs the whole grouping once here, and the
                // foreach below runs it again.
                int count = orderQuery.Count();
                int compt = 0;
                // This appends to the label text already set from the first grouping choice, for
                // example "DONNEES GROUPEES SELON  : MATIÈRE ( 12 enregistrement(s) )".
                lbGroupage.Content = lbGroupage.Content + " ( " + count + " enregistrement(s) )";
                // These running totals live across all groups. They are filled inside the column
                // loop, so the order of the cases matters: 15 comes before 23, and 23 comes before
                // 38.
                double TotEntre = 0;
                double TotStock = 0;
                double TotValeur = 0;
                foreach (var mouv in orderQuery.AsEnumerable())
                {
                    // compt counts groups from 1, so the row where compt equals count is the last
                    // one.
                    WrapPanel panelStci = new WrapPanel();
                    compt = compt + 1;
                    for (int i = 0; i < 55; i++)
                    {
                        _item = new Label();
                        _item.BorderBrush = Brushes.LightGray;
                        // Only the last data row closes the grid with a bottom border. Other rows
                        // leave it open for the next row's top border.
                        if (compt == count) _item.BorderThickness = i == 51 ? new Thickness(1) : new Thickness(1, 1, 0, 1);
                        else _item.BorderThickness = i == 51 ? new Thickness(1, 1, 1, 0) : new Thickness(1, 1, 0, 0);
                        _item.Background = Brushes.Transparent;
                        _item.Width = 70;
                        _item.HorizontalContentAlignment = i < 9 || i > 38 ? HorizontalAlignment.Left : HorizontalAlignment.Right;
                        switch (i)
                        {
                            case 0: _expr = mouv.Date.ToString(); break;
                            case 1: _expr = mouv.TypeOp.ToString(); break;
                            case 2: _expr = mouv.Numero.ToString(); break;
                            case 3: _expr = mouv.Justif.ToString(); break;
                            case 4: _expr = mouv.Classe.ToString(); break;
                            case 5: _expr = mouv.Categorie.ToString(); break;
                            case 6: _expr = mouv.SousCtg.ToString(); break;
                            case 7: _expr = mouv.Code.ToString(); break;
                            case 8: _item.Width = width1; _expr = mouv.Reference.ToString(); break;
                            // Each number is formatted with a format string that _getFonct.format
                            // builds from the value's own text and _decimal.
                            case 9: _expr = (mouv.MinQTAvnt).ToString(_getFonct.format((mouv.MinQTAvnt).ToString(), _decimal)); break;
                            case 10: _expr = (mouv.MoyQTAvnt).ToString(_getFonct.format((mouv.MoyQTAvnt).ToString(), _decimal)); break;
                            case 11: _expr = (mouv.MaxQTAvnt).ToString(_getFonct.format((mouv.MaxQTAvnt).ToString(), _decimal)); break;
                            case 12: _expr = (mouv.MinEntree).ToString(_getFonct.format((mouv.MinEntree).ToString(), _decimal)); break;
                            case 13: _expr = (mouv.MoyEntree).ToString(_getFonct.format((mouv.MoyEntree).ToString(), _decimal)); break;
                            case 14: _expr = (mouv.MaxEntree).ToString(_getFonct.format((mouv.MaxEntree).ToString(), _decimal)); break;
                            // The sum of this group's entries is added to TotEntre. After case 23,
                            // TotEntre holds the balance carried over from the groups before.
                            case 15: _expr = (mouv.SomEntree).ToString(_getFonct.format((mouv.SomEntree).ToString(), _decimal)); TotEntre = TotEntre + mouv.SomEntree; break;
                            case 16: _expr = (mouv.MinSortie).ToString(_getFonct.format((mouv.MinSortie).ToString(), _decimal)); break;
                            case 17: _expr = (mouv.MoySortie).ToString(_getFonct.format((mouv.MoySortie).ToString(), _decimal)); break;
                            case 18: _expr = (mouv.MaxSortie).ToString(_getFonct.format((mouv.MaxSortie).ToString(), _decimal)); break;
                            case 19: _expr = (mouv.SomSortie).ToString(_getFonct.format((mouv.SomSortie).ToString(), _decimal)); break;
                            case 20: _expr = (mouv.MinQTAprs).ToString(_getFonct.format((mouv.MinQTAprs).ToString(), _decimal)); break;
                            case 21: _expr = (mouv.MoyQTAprs).ToString(_getFonct.format((mouv.MoyQTAprs).ToString(), _decimal)); break;
                            case 22: _expr = (mouv.MaxQTAprs).ToString(_getFonct.format((mouv.MaxQTAprs).ToString(), _decimal)); break;
                            // The balance is the carried balance plus this group's entries, minus
                            // this group's exits, and it is stored back as the starting point for
                            // the next group. Example: group A has entries 10 and exits 4, so
                            // TotEntre is 10, TotStock is 6 and TotEntre becomes 6. Group B has
                            // entries 5 and exits 2, so TotEntre is 11 and TotStock is 9.
                            case 23: TotStock = TotEntre - mouv.SomSortie; _expr = (TotStock).ToString(_getFonct.format((TotStock).ToString(), _decimal)); TotEntre = TotStock; _item.Width = 0; break;
                            case 24: _expr = (mouv.MinPrxUnt).ToString(_getFonct.format((mouv.MinPrxUnt).ToString(), _decimal)); break;
                            case 25: _expr = (mouv.MoyPrxUnt).ToString(_getFonct.format((mouv.MoyPrxUnt).ToString(), _decimal)); break;
                            case 26: _expr = (mouv.MaxPrxUnt).ToString(_getFonct.format((mouv.MaxPrxUnt).ToString(), _decimal)); break;
                            // The discount figures are float, because Average over float returns
                            // float. They go through the same formatting path as the double
                            // columns.
                            case 27: _expr = (mouv.MinRemise).ToString(_getFonct.format(((mouv.MinRemise).ToString()), _decimal)); break;
                            case 28: _expr = (mouv.MoyRemise).ToString(_getFonct.format(((mouv.MoyRemise).ToString()), _decimal)); break;
                            case 29: _expr = (mouv.MaxRemise).ToString(_getFonct.format(((mouv.MaxRemise).ToString()), _decimal)); break;
                            case 30: _expr = (mouv.MinValEnt).ToString(_getFonct.format((mouv.MinValEnt).ToString(), _decimal)); break;
                            case 31: _expr = (mouv.MoyValEnt).ToString(_getFonct.format((mouv.MoyValEnt).ToString(), _decimal)); break;
                            case 32: _expr = (mouv.MaxValEnt).ToString(_getFonct.format((mouv.MaxValEnt).ToString(), _decimal)); break;
                            case 33: _expr = (mouv.SomValEnt).ToString(_getFonct.format((mouv.SomValEnt).ToString(), _decimal)); break;
                            case 34: _expr = (mouv.MinValSor).ToString(_getFonct.format((mouv.MinValSor).ToString(), _decimal)); break;
                            case 35: _expr = (mouv.MoyValSor).ToString(_getFonct.format((mouv.MoyValSor).ToString(), _decimal)); break;
                            case 36: _expr = (mouv.MaxValSor).ToString(_getFonct.format((mouv.MaxValSor).ToString(), _decimal)); break;
                            case 37: _expr = (mouv.SomValSor).ToString(_getFonct.format((mouv.SomValSor).ToString(), _decimal)); break;
                            // The stock value is the running balance from case 23 times this
                            // group's average unit price, not a running sum of values. With a
                            // balance of 9 and an average price of 2.5, it is 22.5.
                            case 38: TotValeur = TotStock * mouv.MoyPrxUnt; _expr = (TotValeur).ToString(_getFonct.format((TotValeur).ToString(), _decimal)); _item.Width = 0; break;
                            // Text columns use object.ToString, so a DBNull cell shows as an empty
                            // string.
                            case 39: _expr = mouv.CodeBenef.ToString(); break;
                            case 40: _item.Width = width3; _expr = mouv.Beneficiaire.ToString(); break;
                            case 41: _expr = mouv.CodeFournis.ToString(); break;
                            case 42: _item.Width = width3; _expr = mouv.Fournisseur.ToString(); break;
                            case 43: _item.Width = width3; _expr = mouv.Intermediaire.ToString(); break;
                            case 44: _item.Width = width2; _expr = mouv.Descrip.ToString(); break;
                            case 45: _expr = mouv.Forme.ToString(); break;
                            case 46: _expr = mouv.Condi.ToString(); break;
                            case 47: _expr = mouv.Nature.ToString(); break;
                            case 48: _expr = mouv.Position.ToString(); break;
                            case 49: _expr = mouv.NumLot.ToString(); break;
                            case 50: _expr = mouv.Depot.ToString(); break;
                            case 51: _expr = mouv.Mois.ToString(); break;
                            case 52: _expr = mouv.Trimestre.ToString(); break;
                            case 53: _expr = mouv.Semestre.ToString(); break;
                            case 54: _expr = mouv.Exercice.ToString(); break;
                        }
                        _item.Content = _expr;
                        panelStci.Children.Add(_item);
                    }
                    ltbGroupage.Items.Add(panelStci);
                }
                // The result panel is made visible only when every group has been rendered without
                // an exception.
                gGroupage.Visibility = Visibility.Visible;
            }
            catch (Exception e)
            {
                // Only the exception message is shown. The panel visibility is left as it was, and
                // the list may hold a header and some rows from this call.
                MessageBox.Show(e.Message);
            }
        }
    }
}
