/*
 * Checks a login and password against tb_Users, using the connection string that
 * ConnexionDATA.LoadDataFromXML builds. On a match it copies the user's names to this instance,
 * and the access flags and display names to the static lesPrivlege fields. No match shows a
 * warning. Any failure, including a missing column or an unparsable flag, shows an error box;
 * neither case throws.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.OleDb;

namespace ComptaMat
{
    public class lesUsers
    {
        public string _nomUser { get; set; }
        public string _prenomUser { get; set; }
        public string _pseudo { get; set; }
        public string _motPass { get; set; }
        /// <summary>
        /// Number of rows matched by the last ChargerLeUser call; 0 means the login was refused.
        /// </summary>
        public int _userExist { get; set; }
        
        public void ChargerLeUser(string _login, string _pass)
        {
            OleDbConnection con1 = new OleDbConnection();
            try
            {
                // Stays unset until LoadDataFromXML has found the configuration file; the
                // connection then cannot open and the catch reports it.
                string our_constr = ConnexionDATA._stringCon;
                OleDbDataAdapter da1 = new OleDbDataAdapter();
                DataSet ds = new DataSet();
                string sql1 = "select * from tb_Users where LoginUtilisateur = ? and thePasseWord = ?; ";
                con1.ConnectionString = our_constr;

                con1.Open();
                ds.Clear();
                da1.SelectCommand = new OleDbCommand(sql1, con1);
                // OLE DB binds ? placeholders by position, not by name, so the login must be added
                // before the password; null inputs are sent as empty strings.
                da1.SelectCommand.Parameters.AddWithValue("?", _login ?? "");
                da1.SelectCommand.Parameters.AddWithValue("?", _pass ?? "");
                da1.Fill(ds, "tb_user");
                // Counts the matched rows, e.g. one matching user gives 1.
                _userExist = ds.Tables["tb_user"].AsEnumerable().Select(r => r.Field<string>("LoginUtilisateur")).Count();
                if (_userExist > 0)
                {
                    // If several rows match, each one overwrites the fields, so the last row wins.
                    foreach (DataRow _dr in ds.Tables["tb_user"].AsEnumerable())
                    {
                        _nomUser = _dr["NomUtilisateur"].ToString();
                        _prenomUser = _dr["PrenomUtilisateur"].ToString();
                        _pseudo = _dr["LoginUtilisateur"].ToString();
                        _motPass = _dr["thePasseWord"].ToString();
                        // Each flag column's text is parsed with bool.Parse, which accepts "True"
                        // or "False" in any case. A null column gives an empty string, which makes
                        // bool.Parse throw; the catch then reports it, possibly after some flags
                        // were already set.
                        lesPrivlege._isAccesConf = bool.Parse(_dr["isAccesConf"].ToString());
                        lesPrivlege._isAccesPriv = bool.Parse(_dr["isAccesPriv"].ToString());
                        lesPrivlege._isAccesAjout = bool.Parse(_dr["isAccesAjout"].ToString());
                        lesPrivlege._isAccesModif = bool.Parse(_dr["isAccesModif"].ToString());
                        lesPrivlege._isAccesEntre = bool.Parse(_dr["isAccesEntre"].ToString());
                        lesPrivlege._isAccesSortie = bool.Parse(_dr["isAccesSortie"].ToString());
                        lesPrivlege._isAccesMatiere = bool.Parse(_dr["isAccesMatiere"].ToString());
                        lesPrivlege._isAccesMouvement = bool.Parse(_dr["isAccesMouvement"].ToString());
                        lesPrivlege._isAccesBenef = bool.Parse(_dr["isAccesBenef"].ToString());
                        lesPrivlege._isAccesFournisseur = bool.Parse(_dr["isAccesFournisseur"].ToString());
                        lesPrivlege._isAccesBCMD = bool.Parse(_dr["isAccesBCMD"].ToString());
                        lesPrivlege._isAccesBesion = bool.Parse(_dr["isAccesBesion"].ToString());
                        lesPrivlege._isAccesPV = bool.Parse(_dr["isAccesPV"].ToString());
                        lesPrivlege._isAccesDepouillement = bool.Parse(_dr["isAccesDepouillement"].ToString());
                        lesPrivlege._isAccesValeur = bool.Parse(_dr["isAccesValeur"].ToString());
                        lesPrivlege._isAccesLocal = bool.Parse(_dr["isAccesLocal"].ToString());
                        lesPrivlege._isAccesStock = bool.Parse(_dr["isAccesStock"].ToString());
                        lesPrivlege._isAccesHistorique = bool.Parse(_dr["isAccesHistorique"].ToString());
                        lesPrivlege._isRevizDoc = bool.Parse(_dr["isRevizDoc"].ToString());
                        lesPrivlege._isApprouv1Doc = bool.Parse(_dr["isApprouv1Doc"].ToString());
                        lesPrivlege._isApprouv2Doc = bool.Parse(_dr["isApprouv2Doc"].ToString());
                        lesPrivlege._isApprouv3Doc = bool.Parse(_dr["isApprouv3Doc"].ToString());
                    }
                    lesPrivlege.l_nomUser = _nomUser;
                    lesPrivlege.l_preUser = _prenomUser;
                    // Built after the loop from the last row, e.g. login "abc", surname "Nom" and
                    // first name "Prenom" give "abc : Nom Prenom".
                    lesPrivlege._nomUser = _pseudo + " : " + _nomUser + " " + _prenomUser;
                }
                else
                {
                    System.Windows.MessageBox.Show("Aucun utilisateur ne correspond à votre nom d'utilisateur \n et à votre mot de passe : Réessayez...", "Compta Mat : Connexion utilisateur", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                }

                con1.Close();
            }
            catch (Exception x)
            {
                // The connection is closed on both paths; Close on a connection that never opened
                // does not throw.
                con1.Close();
                System.Windows.MessageBox.Show(x.Message + "\nUn problème lié à votre licence d'exploitation ou à la base de données", "Compta Mat : Connexion utilisateur", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

    }
}
