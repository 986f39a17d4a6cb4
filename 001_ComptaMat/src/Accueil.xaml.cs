using System.Windows;

namespace ComptaMat
{
    /// <summary>
    /// Logique d'interaction pour Accueil.xaml : le menu, selon les droits de l'utilisateur
    /// </summary>
    public partial class Accueil : Window
    {
        public Accueil()
        {
            InitializeComponent();
            lbNomUser.Content = lesPrivlege._nomUser;
            btJournalMouv.IsEnabled = lesPrivlege._isAccesMouvement;
            btFacturation.IsEnabled = lesPrivlege._isAccesValeur;
            btRestauration.IsEnabled = lesPrivlege._isAccesConf;
            btConfigServeur.IsEnabled = lesPrivlege._isAccesConf;
        }

        private void btJournalMouv_Click(object sender, RoutedEventArgs e)
        {
            JournalMouv _form = new JournalMouv();
            _form.Show();
        }

        private void btFacturation_Click(object sender, RoutedEventArgs e)
        {
            Facturation _form = new Facturation();
            _form.Show();
        }

        private void btRestauration_Click(object sender, RoutedEventArgs e)
        {
            Restauration.Window1 _form = new Restauration.Window1(ConnexionDATA._dirPath + "\\Backup");
            _form.Show();
        }

        private void btConfigServeur_Click(object sender, RoutedEventArgs e)
        {
            ConnexionDATA.SetDataToXML();
        }
    }
}
