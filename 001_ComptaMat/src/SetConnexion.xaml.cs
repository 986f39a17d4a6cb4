/*
 * Lets the user choose a host machine and writes it, with database and login fields, to a hidden
 * XML configuration file. On construction, and again when the load button is clicked, it lists the
 * SQL Server instances visible on the network and the machines of a Windows domain or workgroup.
 * It then prefills the text boxes from ConnexionDATA's static fields. Validating requires a
 * selected host, then rewrites the file, tells the user to restart and shuts down the current
 * dispatcher. Unloading the window shuts it down too.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.DirectoryServices;
using System.Data;
using System.Data.Sql;
using System.IO;
using Restauration;
using System.Xml;


namespace ComptaMat
{
    /// <summary>
    /// Interaction logic for SetConnexion.xaml
    /// </summary>
    public partial class SetConnexion : Window
    {
        /// <summary>
        /// Relative path, so the existence check, the writer and the hidden-attribute step all
        /// resolve it against the process's current directory.
        /// </summary>
        string theFile = "connexion_data.xml";
        public SetConnexion()
        {
            InitializeComponent();
            // Both network scans run inside the constructor, so the window only shows once they
            // finish or fail.
            ChargerData();
        }

        void ChargerData()
        {
            // Default name used when the domain box is empty.
            ChargerData("WorkGroup");
        }
        void ChargerData(string Domaine)
        {        
            try
            {
                // GetDataSources queries the network and returns rows with ServerName and
                // InstanceName columns.
                SqlDataSourceEnumerator instance = SqlDataSourceEnumerator.Instance;
                DataTable dataTable = instance.GetDataSources();

                // Lists are cleared first so a reload through btCharger_Click does not append
                // duplicates.
                lbxHoteServeur.Items.Clear();
                lbxHote.Items.Clear();
                lbxServeur.Items.Clear();

                foreach (DataRow row in dataTable.Rows)
                {
                    // For a default instance InstanceName is DBNull, which concatenates as empty,
                    // so a server "SRV01" shows as "SRV01\".
                    lbxServeur.Items.Add(row["ServerName"] + "\\" + row["InstanceName"]);
                }

                DirectoryEntry domainEntry = new DirectoryEntry();
                domainEntry.Path = "WinNT://" + Domaine;

                foreach (DirectoryEntry childEntry in domainEntry.Children)
                {
                    // The WinNT container also exposes a "Schema" child that is not a machine, so
                    // it is skipped.
                    if (childEntry.Name != "Schema")
                    {
                        lbxHoteServeur.Items.Add(childEntry.Name);
                    }
                }

                // Reached only if both scans succeeded; any exception above jumps to the catch and
                // leaves these boxes unfilled.
                tbDatabase.Text = ConnexionDATA._database0;
                tbuserName.Text = ConnexionDATA._userName0;
                tbuserPass.Password = ConnexionDATA._userPass0;
                tbVersion.Text = ConnexionDATA._version0;
                tbdirPath.Text = ConnexionDATA._dirPath0;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Compta Mat : Configuration client pour serveur", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void btValider_Click(object sender, RoutedEventArgs e)
        {
            // Création du document XML
            try
            {
                // -1 means no host is selected, which leads to the warning branch instead.
                if (lbxHoteServeur.SelectedIndex != -1)
                {


                    int selection = lbxHoteServeur.SelectedIndex;
                    // Si le fichier existe déjà le supprimer
                    if (File.Exists(theFile))
                        File.Delete(theFile);
                    // The earlier delete matters because the file is left hidden after each save,
                    // and creating over a hidden file fails; a null encoding writes UTF-8.
                    XmlTextWriter writer = new XmlTextWriter(theFile, null);
                    writer.WriteStartDocument();
                    // Produces configuration/COMPTA-MAT/parametres, with three attributes on
                    // parametres and one child element per setting.
                    writer.WriteStartElement("configuration");
                    writer.WriteStartElement("COMPTA-MAT");
                    writer.WriteStartElement("parametres");
                    writer.WriteAttributeString("laversion", "1.9");
                    writer.WriteAttributeString("licence", "toload");
                    writer.WriteAttributeString("credit", "0");
                    writer.WriteStartElement("hotesvr");
                    writer.WriteString(lbxHoteServeur.Items[selection].ToString());
                    writer.WriteEndElement();
                    writer.WriteStartElement("server");
                    // Left empty; the selected host is stored in hotesvr instead.
                    writer.WriteString("");
                    writer.WriteEndElement();
                    writer.WriteStartElement("database");
                    writer.WriteString(tbDatabase.Text);
                    writer.WriteEndElement();
                    writer.WriteStartElement("username");
                    writer.WriteString(tbuserName.Text);
                    writer.WriteEndElement();
                    writer.WriteStartElement("userpass");
                    writer.WriteString(tbuserPass.Password.ToString());
                    writer.WriteEndElement();
                    writer.WriteStartElement("theversion");
                    writer.WriteString(tbVersion.Text);
                    writer.WriteEndElement();
                    writer.WriteStartElement("dirpath");
                    writer.WriteString(tbdirPath.Text);
                    writer.WriteEndElement();
                    // These three calls close parametres, COMPTA-MAT and configuration, innermost
                    // first.
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                    writer.Close();
                    FileInfo file = new FileInfo(theFile);
                    // Replaces all existing attributes with Hidden alone.
                    file.Attributes = FileAttributes.Hidden;

                    MessageBox.Show("Configuration créée avec succès!\nVous devez relancer le logiciel... ", "Compta Mat : Configuration client pour serveur",
                        MessageBoxButton.OK, MessageBoxImage.Information);

                    // Ends the calling UI thread's message loop, so the application stops and the
                    // new file is read on the next start.
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.InvokeShutdown();
                }
                else
                    MessageBox.Show("Sélectionnez le serveur de Fichier et des Données d'abord! ", "Compta Mat : Configuration client pour serveur",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Compta Mat : Configuration client pour serveur", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Closing the window without validating also ends the message loop.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.InvokeShutdown();
        }

        private void btCharger_Click(object sender, RoutedEventArgs e)
        {
            // An empty domain box falls back to the default workgroup name.
            if (String.IsNullOrEmpty(tbDomaine.Text))
                ChargerData();
            else
                ChargerData(tbDomaine.Text);
        }

    }
}
