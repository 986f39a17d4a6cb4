using System.Windows;

namespace Restauration
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        // lancé avec un dossier de backups en argument (<dirpath>\Backup) : Window1 liste ce dossier, sinon une liste vide
        protected override void OnStartup(StartupEventArgs e)
        {
            (e.Args.Length > 0 ? new Window1(e.Args[0]) : new Window1()).Show();
            base.OnStartup(e);
        }
    }
}
