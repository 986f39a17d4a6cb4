// Stand-in for the WPF Toolkit (assembly WPFToolkit), which NuGet does not serve.
// Each control derives from the framework's control of the same name, which does the work.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/wpf/2008/toolkit", "Microsoft.Windows.Controls")]

namespace Microsoft.Windows.Controls
{
    public class DataGrid : System.Windows.Controls.DataGrid { }
    public class DataGridTextColumn : System.Windows.Controls.DataGridTextColumn { }
    public class DatePicker : System.Windows.Controls.DatePicker { }
}
