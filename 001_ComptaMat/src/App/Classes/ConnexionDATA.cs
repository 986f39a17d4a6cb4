/*
 * Reads server and database settings from connexion_data.xml in the working directory into
 * instance and static properties. Missing values are filled with defaults derived from the host
 * name, and the OLE DB connection string is built and kept in the static _stringCon.
 * LoadDataFromXML must run before any code reads _stringCon or _dirPath; if the file is absent it
 * does nothing and those stay unset. Errors are reported in message boxes and not thrown.
 * ExecuteCommand runs a shell command and echoes its output to the console.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace ComptaMat
{
    public class ConnexionDATA
    {
        System.Xml.Linq.XDocument XML_File = new System.Xml.Linq.XDocument();
        IEnumerable<System.Xml.Linq.XElement> myXML_DATA;

        /// <summary>
        /// Static members are shared by every instance and read elsewhere without an object.
        /// _server, _database, _userName, _userPass and _version belong to each instance and are
        /// only set on the instance that ran LoadDataFromXML.
        /// </summary>
        public static string _hoteSvr { get; set; }
        public string _server { get; set; }
        public string _database { get; set; }
        public string _userName { get; set; }
        public string _userPass { get; set; }
        public string _version { get; set; }
        public static string _dirPath { get; set; }
        public static string _database0 { get; set; }
        public static string _userName0 { get; set; }
        public static string _userPass0 { get; set; }
        public static string _version0 { get; set; }
        public static string _dirPath0 { get; set; }
        public static string _stringCon { get; set; }

        public void LoadDataFromXML()
        {
            try
            { 
                if (File.Exists("connexion_data.xml"))
                {
                    XML_File = System.Xml.Linq.XDocument.Load("connexion_data.xml");
                    // Each parametres element under COMPTA-MAT is read in turn, so when several
                    // exist the last one's values win. A missing child element makes Element
                    // return null and .Value throw, which lands in the generic catch branch.
                    myXML_DATA = XML_File.Descendants("COMPTA-MAT").Descendants("parametres").Select(_data => _data);
                    foreach (XElement _element in myXML_DATA)
                    {
                        _hoteSvr = _element.Element("hotesvr").Value.ToString();
                        _server = _element.Element("server").Value.ToString();
                        _database0 = _element.Element("database").Value.ToString();
                        _userName0 = _element.Element("username").Value.ToString();
                        _userPass0 = _element.Element("userpass").Value.ToString();
                        _version0 = _element.Element("theversion").Value.ToString();
                        _dirPath0 = _element.Element("dirpath").Value.ToString();
                    } 
                    // Empty values fall back to defaults; the server defaults to the SQL Express
                    // instance on the host, e.g. hotesvr "PC01" gives "PC01\SQLEXPRESS".
                    _server = !string.IsNullOrEmpty(_server) ? _server : _hoteSvr + @"\SQLEXPRESS";
                    _database = !string.IsNullOrEmpty(_database0) ? _database0 : "bdzsk";
                    _userName = !string.IsNullOrEmpty(_userName0) ? _userName0 : "SVR_COMPTA-MAT";
                    _userPass = !string.IsNullOrEmpty(_userPass0) ? _userPass0 : "CHANGE_ME_SERVER_PASSWORD";
                    _version = !string.IsNullOrEmpty(_version0) ? _version0 : "1.2";
                    // The default share path is built from host and version, e.g. hotesvr "PC01"
                    // with an empty theversion gives a path starting "\\PC01\" and ending
                    // "ComptaMat1.2".
                    _dirPath = !string.IsNullOrEmpty(_dirPath0) ? _dirPath0 : @"\\" + _hoteSvr + @"\Skyterre\ComptaMat" + _version;
                    // Must come after the _dirPath assignment because connexion_string reads
                    // _dirPath.
                    _stringCon = connexion_string();
                }
            }
            catch (Exception x)
            {
                // Errors are told apart by the text of the exception message, so these branches
                // depend on French-language framework messages; any other error is shown with its
                // own text.
                if (x.Message.StartsWith("Impossible de trouver le fichier"))
                {
                    MessageBox.Show("Le fichier de configuration de la connexion du client au serveur est introuvable", "Compta Mat : Connexion serveur", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else if (x.Message.ToUpper().Contains("RACINE MANQUANT"))
                {
                    MessageBox.Show("Le fichier de connexion est incorrect", "Salaire+ : Connexion serveur", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else { MessageBox.Show(x.Message, "Compta Mat : Connexion serveur", MessageBoxButton.OK, MessageBoxImage.Hand); }
            }
        }

        public static void SetDataToXML()
        {
            try {
                SetConnexion _setVar = new SetConnexion();
                // Errors raised while creating or showing SetConnexion are shown in a message box
                // and not rethrown.
                _setVar.Show();
            }
            catch (Exception x) { MessageBox.Show(x.Message, "Compta Mat : Configuration client pour serveur", MessageBoxButton.OK, MessageBoxImage.Hand); }
        }

        public string connexion_string()
        {
            string connectionString;
            // The database file is bdzsk inside _dirPath, e.g. "\\PC01\...\ComptaMat1.2\bdzsk",
            // opened through the ACE OLE DB provider with a database password.
            connectionString = @"Provider=Microsoft.ACE.OLEDB.12.0;Data source=" + _dirPath +"\\bdzsk; Jet OLEDB:Database Password=CHANGE_ME_DB_PASSWORD;" ;
            return connectionString;
        }

        public static void ExecuteCommand(string command)
        {
            try
            {
                // /C makes cmd exit once the command finishes; UseShellExecute must be false for
                // standard output to be redirected.
                var processInfo = new System.Diagnostics.ProcessStartInfo("CMD", "/C " + command);
                processInfo.RedirectStandardOutput = true;
                processInfo.UseShellExecute = false;
                processInfo.CreateNoWindow = true;

                var process = new System.Diagnostics.Process();
                process.StartInfo = processInfo;
                process.Start();
                // ReadToEnd blocks until the command closes its output, so the call waits for the
                // command to finish.
                var result = process.StandardOutput.ReadToEnd();
                Console.WriteLine(result);
            }
            catch (Exception x) { MessageBox.Show("Connexion Serveur : " + x.Message, "Compta Mat : Connexion Serveur", MessageBoxButton.OK, MessageBoxImage.Hand); }
        }
    }
}
