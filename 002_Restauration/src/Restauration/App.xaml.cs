using System.Windows;

namespace Restauration
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        // lancé avec un dossier de backups en argument : Window1 liste ce dossier
        protected override void OnStartup(StartupEventArgs e)
        {
            if (e.Args.Length > 0) { StartupUri = null; new Window1(e.Args[0]).Show(); }
            base.OnStartup(e);
        }
    }
}
