/*
 * Main menu window shown after login. The constructor shows the user name and enables each button
 * from the matching lesPrivlege flag, and each button opens its own window. Every window is opened
 * with Show, so it is non-modal and the menu stays usable; clicking again opens another instance.
 * Parametrage, Restauration and server configuration all depend on the one _isAccesConf flag.
 */
using System.Data.OleDb;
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
            // InitializeComponent must run first, since it creates the named controls the next
            // lines set.
            InitializeComponent();
            lbNomUser.Content = lesPrivlege._nomUser;
            // lesPrivlege is read once here. A later change to its fields does not update the
            // buttons of a menu that is already open.
            btParametrage.IsEnabled = lesPrivlege._isAccesConf;
            btFournisseur.IsEnabled = lesPrivlege._isAccesFournisseur;
            btBeneficiaire.IsEnabled = lesPrivlege._isAccesBenef;
            btMatiere.IsEnabled = lesPrivlege._isAccesMatiere;
            btBesoin.IsEnabled = lesPrivlege._isAccesBesion;
            btCommande.IsEnabled = lesPrivlege._isAccesBCMD;
            btEntree.IsEnabled = lesPrivlege._isAccesEntre;
            btSortie.IsEnabled = lesPrivlege._isAccesSortie;
            btJournalMouv.IsEnabled = lesPrivlege._isAccesMouvement;
            btFacturation.IsEnabled = lesPrivlege._isAccesValeur;
            btRestauration.IsEnabled = lesPrivlege._isAccesConf;
            btConfigServeur.IsEnabled = lesPrivlege._isAccesConf;
        }

        private void btParametrage_Click(object sender, RoutedEventArgs e)
        {
            Parametrage _form = new Parametrage();
            // Show returns at once, without waiting for the window to close, and no reference to
            // it is kept.
            _form.Show();
        }

        private void btFournisseur_Click(object sender, RoutedEventArgs e)
        {
            Fournisseur _form = new Fournisseur();
            _form.Show();
        }

        private void btBeneficiaire_Click(object sender, RoutedEventArgs e)
        {
            Beneficiaire _form = new Beneficiaire();
            _form.Show();
        }

        private void btMatiere_Click(object sender, RoutedEventArgs e)
        {
            Matiere _form = new Matiere();
            _form.Show();
        }

        private void btBesoin_Click(object sender, RoutedEventArgs e)
        {
            Besoin _form = new Besoin();
            _form.Show();
        }

        private void btCommande_Click(object sender, RoutedEventArgs e)
        {
            Commande _form = new Commande();
            _form.Show();
        }

        private void btEntree_Click(object sender, RoutedEventArgs e)
        {
            Entree _form = new Entree();
            _form.Show();
        }

        private void btSortie_Click(object sender, RoutedEventArgs e)
        {
            Sortie _form = new Sortie();
            _form.Show();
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
            OleDbConnection.ReleaseObjectPool(); // le pool OleDb garde bdzsk ouverte : la libérer avant de la remplacer
            // The restore window receives the Backup folder under ConnexionDATA._dirPath, joined
            // with a backslash.
            Restauration.Window1 _form = new Restauration.Window1(ConnexionDATA._dirPath + "\\Backup");
            _form.Show();
        }

        private void btConfigServeur_Click(object sender, RoutedEventArgs e)
        {
            // No window opens here: the click runs ConnexionDATA.SetDataToXML directly.
            ConnexionDATA.SetDataToXML();
        }
    }
}
