using System.IO;
using System.Windows;

namespace ComptaMat
{
    /// <summary>
    /// Logique d'interaction pour App.xaml : lecture de la connexion, puis connexion de l'utilisateur
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            new ConnexionDATA().LoadDataFromXML();
            if (!File.Exists("connexion_data.xml"))
            {
                ConnexionDATA.SetDataToXML();
                return;
            }
            Connexion _form = new Connexion();
            _form.Show();
        }
    }
}
