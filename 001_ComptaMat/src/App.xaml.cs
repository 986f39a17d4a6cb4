/*
 * Starts the application by loading the connection settings from connexion_data.xml. When the
 * database file bdzsk is missing under the configured folder, it is created through ADOX and
 * filled by running bdzsk.sql one statement at a time. If creation fails, the error is shown, any
 * partial file is deleted and the application shuts down. Only after these steps does the
 * Connexion window open.
 */
using System;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Markup;

namespace ComptaMat
{
    /// <summary>
    /// Logique d'interaction pour App.xaml : lecture de la connexion, création de la base au premier démarrage, puis connexion de l'utilisateur
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // nombres et dates liés : lus et écrits selon les paramètres régionaux (sinon en-US)
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
            new ConnexionDATA().LoadDataFromXML();
            // With no settings file, SetDataToXML writes one and startup returns without opening
            // any window, so the database and the login are left to a later start.
            if (!File.Exists("connexion_data.xml"))
            {
                ConnexionDATA.SetDataToXML();
                return;
            }
            // The database is built only when the bdzsk file is absent under _dirPath. A failed
            // CreerBase has already called Shutdown, so startup stops here instead of opening the
            // login.
            if (!File.Exists(ConnexionDATA._dirPath + "\\bdzsk") && !CreerBase()) return;
            Connexion _form = new Connexion();
            _form.Show();
        }

        /// <summary>
        /// crée la base bdzsk avec la chaîne de connexion (ADOX) et y exécute bdzsk.sql : les tables et les lignes de départ
        /// </summary>
        private bool CreerBase()
        {
            try
            {
                // ADOX is reached through late-bound COM calls. The true argument makes a missing
                // ProgID throw, and that exception lands in the catch below.
                Type _typeCatalog = Type.GetTypeFromProgID("ADOX.Catalog", true);
                object _catalog = Activator.CreateInstance(_typeCatalog);
                // Create with the connection string makes the empty database file. The catalog's
                // open connection is then closed and both COM objects are released, so the file is
                // not held while the script runs.
                _typeCatalog.InvokeMember("Create", BindingFlags.InvokeMethod, null, _catalog, new object[] { ConnexionDATA._stringCon });
                object _connexion = _typeCatalog.InvokeMember("ActiveConnection", BindingFlags.GetProperty, null, _catalog, null);
                _connexion.GetType().InvokeMember("Close", BindingFlags.InvokeMethod, null, _connexion, null);
                Marshal.ReleaseComObject(_connexion); Marshal.ReleaseComObject(_catalog);

                string _script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bdzsk.sql"));
                using (OleDbConnection Conn = new OleDbConnection(ConnexionDATA._stringCon))
                {
                    Conn.Open();
                    // InstructionsScript receives the script text and the current year as text,
                    // and yields the statements. Each statement runs as its own command on one
                    // open connection, and the first failing statement sends control to the catch.
                    foreach (string _instruction in new lesFonctions().InstructionsScript(_script, DateTime.Today.Year.ToString()))
                        new OleDbCommand(_instruction, Conn).ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\nLa base de données " + ConnexionDATA._dirPath + "\\bdzsk n'a pas pu être créée.", "Compta Mat : Création de la base de données", MessageBoxButton.OK, MessageBoxImage.Hand);
                // Pooled OLE DB connections are released first so the half-built file can be
                // deleted. A deletion that still fails with IOException is ignored.
                OleDbConnection.ReleaseObjectPool();
                try { if (File.Exists(ConnexionDATA._dirPath + "\\bdzsk")) File.Delete(ConnexionDATA._dirPath + "\\bdzsk"); }
                catch (IOException) { }
                Shutdown();
                return false;
            }
        }
    }
}
