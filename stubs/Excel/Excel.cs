// Stand-in for Excel's interop assembly (Microsoft.Office.Interop.Excel): Excel is a host program
// and its interop package is not served. Only the members that Import_Export.Exporter_Exl and
// Exporter_ListBox call; what is written is kept in memory and nothing is shown.
// On Windows with Office, the real interop assembly takes this one's place.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public Workbooks Workbooks { get; } = new Workbooks();
        public bool Visible { get; set; }
    }

    public class Workbooks : List<Workbook>
    {
        public Workbook Add(object Template)
        {
            Workbook classeur = new Workbook();
            base.Add(classeur);
            return classeur;
        }
    }

    public class Workbook
    {
        public Sheets Worksheets { get; } = new Sheets();
    }

    public class Sheets : List<Worksheet>
    {
        public Sheets() { base.Add(new Worksheet()); }
        public object get_Item(object Index) { return this[(int)Index - 1]; }
    }

    public class Worksheet
    {
        public Range Cells { get; } = new Range();
    }

    public class Range
    {
        readonly Dictionary<string, object> valeurs = new Dictionary<string, object>();
        public object this[object RowIndex, object ColumnIndex]
        {
            get { object v; return valeurs.TryGetValue(RowIndex + "," + ColumnIndex, out v) ? v : null; }
            set { valeurs[RowIndex + "," + ColumnIndex] = value; }
        }
    }
}
