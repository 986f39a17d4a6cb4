/*
 * Login window that checks a user's credentials and, if they match, loads global settings and
 * opens the Accueil window. The click handler hashes the typed password, asks lesUsers to look the
 * user up, then calls ChargerParametres, which reads three tables into varsGlobe. Accueil opens
 * only when both steps succeed; otherwise the window stays open.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Security.Cryptography;
using System.Windows;

namespace ComptaMat
{
    /// <summary>
    /// Logique d'interaction pour Connexion.xaml
    /// </summary>
    public partial class Connexion : Window
    {
        public Connexion()
        {
            InitializeComponent();
            tbLoginUtilisateur.Focus();
        }

        private void btConnexion_Click(object sender, RoutedEventArgs e)
        {
            // le mot de passe tel que Parametrage l'enregistre
            string _thePasseWord = tbPasseWord.Password;
            // MD5 of the password bytes in the default encoding, written as hex with the dashes
            // removed, so 16 bytes become 32 uppercase hex characters; the lookup compares against
            // this form, not the plain text.
            _thePasseWord = BitConverter.ToString(new MD5CryptoServiceProvider().ComputeHash(System.Text.ASCIIEncoding.Default.GetBytes(_thePasseWord))).Replace("-", "");
            lesUsers _user = new lesUsers();
            _user.ChargerLeUser(tbLoginUtilisateur.Text, _thePasseWord);
            // The && short-circuits, so settings are read only for an existing user; a failed
            // login leaves the window open without any message from this method.
            if (_user._userExist > 0 && ChargerParametres())
            {
                Accueil _form = new Accueil();
                _form.Show();
                this.Close();
            }
        }

        /// <summary>
        /// charge la structure, l'exercice et le crédit dans varsGlobe
        /// </summary>
        bool ChargerParametres()
        {
            OleDbConnection Conn = new OleDbConnection(ConnexionDATA._stringCon);
            try
            {
                OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
                DataSet dsParam = new DataSet();
                Conn.Open();
                MyAdapter.SelectCommand = new OleDbCommand("select * from tb_Structure where NumControle = 'nyb'", Conn);
                MyAdapter.Fill(dsParam, "tb_Structure");
                MyAdapter.SelectCommand = new OleDbCommand("select * from tb_Config", Conn);
                MyAdapter.Fill(dsParam, "tb_Config");
                MyAdapter.SelectCommand = new OleDbCommand("select Credit from tb_galdevelLicence where NumControle = 'galdevel'", Conn);
                MyAdapter.Fill(dsParam, "tb_galdevelLicence");
                // The connection is closed before the rows are processed, because all three tables
                // are already held in dsParam.
                Conn.Close();
                foreach (DataRow _dr in dsParam.Tables["tb_Structure"].Rows) { varsGlobe.ChargerLigne(_dr); }
                // Today's year, such as 2024, is passed as the text "2024"; if no row matches, the
                // Config values are not loaded.
                DataRow _drConfig = varsGlobe.LigneExercice(dsParam.Tables["tb_Config"], DateTime.Today.Year.ToString());
                if (_drConfig != null) { varsGlobe.ChargerLigne(_drConfig); }
                // With several rows, the last one's Credit is the one kept.
                foreach (DataRow _dr in dsParam.Tables["tb_galdevelLicence"].Rows) { varsGlobe._NbrCredit = Convert.ToInt32(_dr["Credit"]); }
                return true;
            }
            catch (Exception ex)
            {
                // Also reached when Open fails; closing a connection that is not open does not
                // throw.
                Conn.Close();
                MessageBox.Show(ex.Message, "Compta Mat : Chargement des paramètres", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
        }

        private void btQuitter_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
