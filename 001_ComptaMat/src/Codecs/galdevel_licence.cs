/*
 * Issues and checks codes for a serial-number, top-up and licence scheme whose characters come
 * from one 29-character alphabet held in code_element. generer_entete1Serie builds a 32-character
 * serial. galdevel_hacher turns a serial into 32 hex digits. galdevel_recharge wraps that hash
 * around a 4-character amount from codeMontant and two counter markers, and galdevel_credit later
 * unwraps it into a credit value. generer_CodeLicence encodes an expiry date, company name, module
 * and level into a licence string, and decoder_CodeLicence turns that string back into
 * "|"-separated text. Every random draw goes through aleatoire over one shared generator, and each
 * public method except aleatoire reports an exception in a message box and returns a default
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Data.OleDb;
using System.Data;

namespace ComptaMat
{
    public class galdevel_licence
    {
        #region propriètés
        string hashed_code { get; set; }
        int iteration { get; set; }
        bool firsttime { get; set; }
        string user_email { get; set; }
        string recharge { get; set; }
        #endregion

        /// <summary>
        /// Returns the MD5 of the input as 32 uppercase hex digits with no separators, so that
        /// galdevel_recharge and galdevel_credit can slice it at fixed positions.
        /// </summary>
        public string galdevel_hacher(string galdevel_entete1Serie)
        {
            string user = "";
            try
            {
                byte[] code, hash;
                System.Security.Cryptography.MD5CryptoServiceProvider mD5Hasher = new System.Security.Cryptography.MD5CryptoServiceProvider();
                // Bytes come from Encoding.Default, so the side that issues a code and the side
                // that checks it must use the same encoding for the hashes to match.
                code = System.Text.Encoding.Default.GetBytes(galdevel_entete1Serie);
                hash = mD5Hasher.ComputeHash(code);
                string hashString = BitConverter.ToString(hash);
                char[] _char = new char[] { '-' };
                string[] hashOrgdString = hashString.Split(_char);
                // BitConverter.ToString gives 16 two-digit pairs joined by '-', and concatenating
                // the 16 pieces removes the dashes.
                for (int i = 0; i < 16; i++) user = user + hashOrgdString[i];
                return user;
            }
            catch (Exception ex)
            {
                // On failure the text built so far is returned, which is empty unless the loop was
                // reached.
                MessageBox.Show("Contacter le centre technique de quatetor : " + ex.Message, "Compta Mat : Cryptographie", MessageBoxButton.OK, MessageBoxImage.Error);
                return user;
            }
        }
        #region auth
        private string code { get; set; }
        #endregion
        #region MyRegion


        /// <summary>
        /// calcul du credit en fonction du code de recharge
        /// </summary>
        /// <param name="num_recharge">code recharge entrer par le client</param>
        /// <param name="_thehachNumSerie">code md5 du numèro de serie hashé</param>
        /// <param name="_theiteration">imcrement utilisé pour crypto le code recharge</param>
        public int galdevel_credit(string num_recharge, string _thehachNumSerie, int _theiteration)
        {
            int credit = 0;
            try
            {

                #region recherche position code client

                // Codes of any other length, including those built for an unknown amount, fall
                // straight through to 0.
                if (num_recharge.Length == 32)
                {
                    int iteration = 0;
                    // iteration ends as the 1-based position of the first character in
                    // code_element. For example, '8' is at index 5, so the loop breaks with
                    // iteration 6. A character not in the table leaves it at 29, the same as 'L'.
                    for (int i = 0; i < 29; i++)
                    {
                        iteration = iteration + 1;
                        if (num_recharge.Substring(0, 1) == code_element[i].ToString()) { break; }
                    }
                    string chaine1;

                    string hachNumSerie;
                    // Keeps characters 1..iteration and iteration+5..30, 26 characters in all, and
                    // drops the leading marker, the four amount characters and the last marker.
                    // With iteration 6 that is indices 1-6 and 11-30.
                    chaine1 = num_recharge.Substring(1, iteration) + num_recharge.Substring(iteration + 5, 31 - (5 + iteration));
                    int theiteration = _theiteration;
                    hachNumSerie = _thehachNumSerie;
                    string chaine2;

                    // Slices the hash the same way, so chaine1 equals chaine2 only for a code
                    // built from this serial's hash. A hash shorter than 31 characters throws and
                    // yields 0.
                    chaine2 = hachNumSerie.Substring(1, iteration) + hachNumSerie.Substring(iteration + 5, 31 - (5 + iteration));

                    string cypt_montant = ""; ;

                    #endregion
                    #region montant credit

                    // The counter wraps, so after 29 the next accepted code carries counter 1, and
                    // 29 is treated as 0 here.
                    if (iteration == 1 && theiteration == 29) { theiteration = 0; }
                    // A code is accepted only if its counter is exactly one above _theiteration.
                    // For example, counter 6 needs _theiteration 5, so an earlier code or one that
                    // skips ahead gives 0.
                    if (iteration == theiteration + 1 && chaine1 == chaine2)
                    {
                        string cry = num_recharge.Substring(iteration + 1, 4);
                        string a1 = cry.Substring(0, 1), a2 = cry.Substring(1, 1), a3 = cry.Substring(2, 1), a4 = cry.Substring(3, 1);
                        // codeMontant always emits four distinct characters, so any repeated
                        // character rejects the code.
                        if (!(a1 == a2 || a1 == a3 || a1 == a4 || a2 == a3 || a2 == a4 || a3 == a4))
                        {
                            // Each character maps to its group's letter, and a character outside
                            // every group adds nothing, which leaves fewer than four letters and a
                            // credit of 0. Example: "V2D7" gives "DDDD" and 500.
                            foreach (char _char in cry.ToUpper())
                            {
                                if (_char == '0' || _char == '9' || _char == 'X' || _char == 'A') { cypt_montant = cypt_montant + 'A'; }
                                if (_char == '1' || _char == '8' || _char == 'W' || _char == 'B') { cypt_montant = cypt_montant + 'B'; }
                                if (_char == '2' || _char == '7' || _char == 'V' || _char == 'D') { cypt_montant = cypt_montant + 'D'; }
                                if (_char == '5' || _char == '6' || _char == 'T' || _char == 'E') { cypt_montant = cypt_montant + 'E'; }
                                if (_char == '4' || _char == '3' || _char == 'S' || _char == 'F') { cypt_montant = cypt_montant + 'F'; }
                                if (_char == 'Q' || _char == 'R' || _char == 'I' || _char == 'G') { cypt_montant = cypt_montant + 'G'; }
                                if (_char == 'M' || _char == 'K' || _char == 'P' || _char == 'J') { cypt_montant = cypt_montant + 'J'; }
                            }
                            if (cypt_montant.Length == 4)
                            {
                                // Mixed groups such as "AABB" fall through to 0.
                                credit = cypt_montant == "AAAA" ? 100 : cypt_montant == "BBBB" ? 200 : cypt_montant == "DDDD" ? 500 : cypt_montant == "EEEE" ? 1000 : cypt_montant == "FFFF" ? 10000 : cypt_montant == "GGGG" ? 2000 : cypt_montant == "JJJJ" ? 5000 : 0;
                            }
                        }
                    }

                    #endregion

                }
                return credit;
            }
            catch (Exception ex)
            {
                // Any exception, such as one from a null code, shows a message and returns 0.
                MessageBox.Show("Contacter le centre technique de quatetor : " + ex.Message, "Compta Mat : Recharge crédit", MessageBoxButton.OK, MessageBoxImage.Error);
                return credit;
            }
        }
        #endregion
        #region licence recharge
        /// <summary>
        /// génèration du numero de serie
        /// </summary>
        /// <param name="_distrib"> code corespondant au construteur, pays et identifiant du premier controle </param>
        public string generer_entete1Serie(string _distrib)
        {
            // If _distrib is null or too short, or has no digit at index 3, the exception comes
            // after the loop, and the 28 random characters are returned as they stand.
            string id_entete = "";
            try
            {
                int i, cptr;
                for (i = 0; i < 28; i++)
                {
                    cptr = aleatoire(29);
                    id_entete = id_entete + code_element[cptr];
                }
                // p ranges from 0 to 19 and the digit from 0 to 9, so p plus the digit never
                // exceeds the 28 random characters.
                int position_id_distrib = aleatoire(20);

                int position_right = int.Parse(_distrib.Substring(3, 1));

                // Inserts the first three characters of _distrib at offset p and its fifth
                // character d places later, where d is the digit at index 3, giving 32 characters.
                // Example with p 5 and d 3: 5 random characters, the three characters, 3 random
                // characters, the fifth character, then 20 random characters.
                id_entete = id_entete.Substring(0, position_id_distrib) + _distrib.Substring(0, 3) + id_entete.Substring(position_id_distrib, position_right) + _distrib.Substring(4, 1) + id_entete.Substring(position_id_distrib + position_right, 28 - (position_id_distrib + position_right));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Contacter le centre technique de quatetor : " + ex.Message, "Compta Mat : Numéro de série", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return id_entete;
        }
        /// <summary>
        /// code montant en fonction du code élément interne
        /// </summary>
        /// <param name="_lmnt">montant désiré</param>
        public string codeMontant(int _lmnt)
        {
            // Returns a random ordering of the four characters for the amount. For example, 500
            // can give "V2D7" or "2DV7", and any amount other than the seven below leaves the
            // result empty. Each group is four consecutive entries of code_element.
            string code_montant = "";
            try
            {
                // check holds the characters already placed, stored as their char codes, so that
                // the loops below can reject repeats.
                int[] check = new int[4];
                if (_lmnt == 100)
                {
                    char[] _theclassement = new char[4] { 'A', '9', 'X', '0' };
                    int lim = 0;
                    while (lim < 4)
                    {
                        // Draws positions until an unused character appears, and lim advances only
                        // on a new one, so each loop ends with all four characters used once.
                        int hasard = aleatoire(4);
                        bool doublon = false;
                        for (int l = 0; l < lim; l++) if (_theclassement[hasard] == check[l]) doublon = true;
                        if (doublon) continue;
                        code_montant = code_montant + _theclassement[hasard];
                        check[lim] = _theclassement[hasard];
                        lim++;
                    }
                }
                if (_lmnt == 200)
                {
                    char[] _theclassement = new char[4] { 'B', '8', 'W', '1' };
                    int lim = 0;
                    while (lim < 4)
                    {
                        int hasard = aleatoire(4);
                        bool doublon = false;
                        for (int l = 0; l < lim; l++) if (_theclassement[hasard] == check[l]) doublon = true;
                        if (doublon) continue;
                        code_montant = code_montant + _theclassement[hasard];
                        check[lim] = _theclassement[hasard];
                        lim++;
                    }
                }
                if (_lmnt == 500)
                {
                    char[] _theclassement = new char[4] { 'D', '7', 'V', '2' };
                    int lim = 0;
                    while (lim < 4)
                    {
                        int hasard = aleatoire(4);
                        bool doublon = false;
                        for (int l = 0; l < lim; l++) if (_theclassement[hasard] == check[l]) doublon = true;
                        if (doublon) continue;
                        code_montant = code_montant + _theclassement[hasard];
                        check[lim] = _theclassement[hasard];
                        lim++;
                    }
                }
                if (_lmnt == 1000)
                {
                    char[] _theclassement = new char[4] { 'E', '6', 'T', '5' };
                    int lim = 0;
                    while (lim < 4)
                    {
                        int hasard = aleatoire(4);
                        bool doublon = false;
                        for (int l = 0; l < lim; l++) if (_theclassement[hasard] == check[l]) doublon = true;
                        if (doublon) continue;
                        code_montant = code_montant + _theclassement[hasard];
                        check[lim] = _theclassement[hasard];
                        lim++;
                    }
                }
                // 10000 uses code_element indices 16-19 and 2000 uses 20-23, which is why
                // galdevel_credit maps them to 'F' and 'G' respectively.
                if (_lmnt == 10000)
                {
                    char[] _theclassement = new char[4] { 'F', '3', 'S', '4' };
                    int lim = 0;
                    while (lim < 4)
                    {
                        int hasard = aleatoire(4);
                        bool doublon = false;
                        for (int l = 0; l < lim; l++) if (_theclassement[hasard] == check[l]) doublon = true;
                        if (doublon) continue;
                        code_montant = code_montant + _theclassement[hasard];
                        check[lim] = _theclassement[hasard];
                        lim++;
                    }
                }
                if (_lmnt == 2000)
                {
                    char[] _theclassement = new char[4] { 'G', 'R', 'I', 'Q' };
                    int lim = 0;
                    while (lim < 4)
                    {
                        int hasard = aleatoire(4);
                        bool doublon = false;
                        for (int l = 0; l < lim; l++) if (_theclassement[hasard] == check[l]) doublon = true;
                        if (doublon) continue;
                        code_montant = code_montant + _theclassement[hasard];
                        check[lim] = _theclassement[hasard];
                        lim++;
                    }
                }
                if (_lmnt == 5000)
                {
                    char[] _theclassement = new char[4] { 'J', 'P', 'K', 'M' };
                    int lim = 0;
                    while (lim < 4)
                    {
                        int hasard = aleatoire(4);
                        bool doublon = false;
                        for (int l = 0; l < lim; l++) if (_theclassement[hasard] == check[l]) doublon = true;
                        if (doublon) continue;
                        code_montant = code_montant + _theclassement[hasard];
                        check[lim] = _theclassement[hasard];
                        lim++;
                    }
                }
                return code_montant;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Contacter le centre technique de quatetor : " + ex.Message, "Compta Mat : Cryptage montant", MessageBoxButton.OK, MessageBoxImage.Error);
                return code_montant;
            }
        }
        /// <summary>
        /// code de recharge à fournir au client
        /// </summary>
        /// <param name="numSerie">numero de serie du controlleur du client</param>
        /// <param name="mntRecharge">montant du code</param>
        /// <param name="iteration">entre 1 et 29</param>
        public string galdevel_recharge(string numSerie, int mntRecharge, int iteration)
        {
            // Builds the 32-character code that galdevel_credit checks: code_element[iteration-1],
            // hash characters 1..iteration, the amount, hash characters iteration+5..30, then
            // code_element[29-iteration]. With iteration 6 and 500 that is '8', six hash
            // characters, e.g. "V2D7", twenty hash characters, then 'Q'.
            string code_recharge = "";
            try
            {
                // The four subtractions bring 30..145 back into 1..29, so 35 becomes 6. Zero or
                // less makes code_element[iteration-1] throw, values above 145 make the slicing
                // throw, and either case returns "".
                iteration = iteration > 29 ? iteration - 29 : iteration;
                iteration = iteration > 29 ? iteration - 29 : iteration;
                iteration = iteration > 29 ? iteration - 29 : iteration;
                iteration = iteration > 29 ? iteration - 29 : iteration;
                string hachage = galdevel_hacher(numSerie);
                // An amount that codeMontant does not know yields "", which makes a 28-character
                // code that galdevel_credit rejects for its length.
                string montant = codeMontant(mntRecharge);
                code_recharge = code_element[iteration - 1].ToString() + hachage.Substring(1, iteration) + montant + hachage.Substring(iteration + 5, 31 - (5 + iteration)) + code_element[29 - iteration].ToString();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Contacter le centre technique de quatetor : " + ex.Message, "Compta Mat : Code recharge", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return code_recharge;
        }
        #endregion
        private string[] distribution_type = { "ZNT3I", "USB4Q", "YDR7F" };
        /// <summary>
        /// The positions in this alphabet carry meaning: counter markers, amount groups of four,
        /// date digits 0-9 and company-name letters. generer_CodeLicence and decoder_CodeLicence
        /// each hold their own copy, so all three copies must stay identical.
        /// </summary>
        private char[] code_element = new char[] { 'A', '9', 'X', '0', 'B', '8', 'W', '1', 'D', '7', 'V', '2', 'E', '6', 'T', '5', 'F', '3', 'S', '4', 'G', 'R', 'I', 'Q', 'J', 'P', 'K', 'M', 'L' };
        #region code de gestion licence
        /// <summary>
        /// Reads four random bytes as an unsigned integer and takes the remainder by _chifMax,
        /// giving 0 to _chifMax-1. A zero or negative _chifMax gives 0.
        /// </summary>
        public int aleatoire(int _chifMax)
        {
            byte[] octets = new byte[4];
            _aleat.GetBytes(octets);
            int _val = _chifMax > 0 ? (int)(BitConverter.ToUInt32(octets, 0) % (uint)_chifMax) : 0;
            return _val;

        }
        private System.Security.Cryptography.RandomNumberGenerator _aleat = new System.Security.Cryptography.RNGCryptoServiceProvider();
        /// <summary>
        /// généreration code licence
        /// </summary>
        /// <param name="_NomSociete">Nom de la société</param>
        /// <param name="_CodeModule">code du module</param>
        /// <param name="Permanente">Licence permanente</param>
        /// <param name="_dateEcheance">Date à laquelle la licence expire</param>
        /// <param name="_nivo">nivo du client, plus le nivo que le client a est bas plus il a de fonctionnalité(le distributeur ayant comme nivo = 0(zro))</param>
        public string generer_CodeLicence(string _NomSociete, int _CodeModule, bool Permanente, DateTime _dateEcheance, int _nivo)
        {
            // Result is id_date, 'U', code_licence, then 'Y'. With a one-digit module and a name
            // of at most 25 characters it is 44 characters long. On failure the parts built so far
            // are still joined and returned.
            string code_licence = "";
            string id_date = "";
            try
            {
                char[] code_element = new char[] { 'A', '9', 'X', '0', 'B', '8', 'W', '1', 'D', '7', 'V', '2', 'E', '6', 'T', '5', 'F', '3', 'S', '4', 'G', 'R', 'I', 'Q', 'J', 'P', 'K', 'M', 'L' };
                // A permanent licence gets a fixed eight-character marker instead of a date, and
                // decoder_CodeLicence recognises it.
                if (!Permanente)
                {
                    // Day and month are padded to two digits, and each digit d becomes
                    // code_element[d]. For 5 March 2025 the digits are 0,5,0,3,2,0,2,5, so id_date
                    // is "A8A0XAX8".
                    string _day = _dateEcheance.Day.ToString();
                    _day = _day.Length > 1 ? _day : "0" + _day;

                    string _month = _dateEcheance.Month.ToString();
                    _month = _month.Length > 1 ? _month : "0" + _month;

                    string _year = _dateEcheance.Year.ToString();

                    int _chiff;

                    for (int i = 0; i < 2; i++)
                    {
                        _chiff = int.Parse(_day.Substring(i, 1));
                        id_date = id_date + code_element[_chiff];
                    }

                    for (int i = 0; i < 2; i++)
                    {
                        _chiff = int.Parse(_month.Substring(i, 1));
                        id_date = id_date + code_element[_chiff];
                    }

                    for (int i = 0; i < 4; i++)
                    {
                        _chiff = int.Parse(_year.Substring(i, 1));
                        id_date = id_date + code_element[_chiff];
                    }
                }
                else id_date = "ISYLDYRE";

                int cptr;
                for (int i = 0; i < 5; i++)
                {
                    cptr = aleatoire(29);
                    code_licence = code_licence + code_element[cptr];
                }
                int longNom = _NomSociete.Length;
                string alpha = "ABCDEFGHIJKLMNOPQRSTUVWXYZ123";
                // A letter's position in alpha (A-Z, then 1, 2, 3) selects the code_element entry
                // at that position, so "ACME" becomes "AXEB". Spaces and hyphens both become 'Y',
                // and any other character gives index -1 and throws.
                for (int i = 0; i < longNom; i++)
                {
                    string lattre = _NomSociete.Substring(i, 1).ToUpper();
                    if (lattre != " " && lattre != "-")
                    {
                        int num = alpha.IndexOf(lattre);
                        code_licence = code_licence + code_element[num];
                    }
                    else code_licence = code_licence + 'Y';//cela signifie espace ou trait
                }


                // code_element holds no 'Z', so this is the first 'Z' in the licence, and
                // decoder_CodeLicence finds the module and level from it.
                code_licence = code_licence + 'Z';
                code_licence = code_licence + 'F';
                // The module is appended in decimal. The filler loop calls char.Parse on it, which
                // throws for anything but a single digit.
                code_licence = code_licence + _CodeModule;

                // _nivo must be 0-28 to index code_element.
                code_licence = code_licence + code_element[_nivo]; ;

                int _cptr;
                // The loop adds 25-longNom filler characters, e.g. 21 for a four-letter name, and
                // none for names over 25 characters. The filler never contains 'F' or the module
                // digit.
                for (int i = 0; i < 42 - (17 + longNom); i++)
                {
                    _cptr = aleatoire(29);
                    while (code_element[_cptr] == 'F' || code_element[_cptr] == char.Parse(_CodeModule.ToString()))
                    {
                        _cptr = aleatoire(29);
                    };
                    code_licence = code_licence + code_element[_cptr];
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("Contacter le centre technique de quatetor : " + ex.Message, "Compta Mat : Ajout Licence", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return id_date + 'U' + code_licence + 'Y';
        }

        /// <summary>
        /// utilitaire permettant de controler, extraire les informations contenues dans le code licence
        /// </summary>
        /// <param name="_CodeLicence">code licence</param>
        public string decoder_CodeLicence(string _CodeLicence)
        {
            // Returns the name, "|F" plus the module, "|" plus 0, 1 or 2 for the date kind,
            // "|dd/mm/yyyy" when there is a date, and "|" plus the level. Example:
            // "ACME|F3|2|05/03/2025|2". Text with no 'Z' makes Substring throw, and only "|" comes
            // back.
            string _permanent = "|", code = "", nivo = "", societe = "", retour = "", _date = "";
            try
            {
                string alpha = "ABCDEFGHIJKLMNOPQRSTUVWXYZ123"; //pour la recuperation du nom de la société
                string code_element = "A9X0B8W1D7V2E6T5F3S4GRIQJPKML";//pour la recuperation des codes; (index assure de la correspondance)
                // The first 'Z' starts three characters, "ZF" plus the module digit, and the
                // character after them is the level.
                code = _CodeLicence.Substring(_CodeLicence.IndexOf('Z'), 3);
                nivo = _CodeLicence.Substring(_CodeLicence.IndexOf('Z') + 3, 1);
                // Cutting at that marker leaves the 8-character date, 'U', 5 random characters and
                // the encoded name, so the name starts at index 14, and the filler and the final
                // 'Y' are dropped.
                _CodeLicence = _CodeLicence.Remove(_CodeLicence.IndexOf(code));
                societe = _CodeLicence.Substring(14);
                _date = _CodeLicence.Substring(0, 8);
                code = code.Replace('Z', '|');

                #region code module + code nivo
                string _separateur = "|";
                int _indexCode = code_element.IndexOf(nivo);
                // The level's position in code_element is its number, so 'X' gives "|2".
                nivo = _separateur + _indexCode.ToString();
                #endregion

                #region date licence
                // The marker generer_CodeLicence writes gives "|1", the other fixed marker gives
                // "|0", and any other eight characters give "|2" followed by a decoded date.
                if (_date == "ISYLDYRE" || _date == "ISULDURE")
                {
                    _permanent = _permanent + (_date == "ISYLDYRE" ? "1" : "0");
                    _date = "";
                }
                else
                {
                    _permanent = _permanent + "2";
                    char[] date = _date.ToCharArray();
                    _date = "|";
                    // Each character's index in code_element is the digit, so "A8A0XAX8" becomes
                    // "|05/03/2025". A character outside the table appears as -1.
                    for (int i = 0; i < 8; i++)
                    {
                        if (i == 2 || i == 4) _date = _date + "/";
                        _date = _date + code_element.IndexOf(date[i]);
                    }
                }
                #endregion

                #region nom société

                char[] societe_table = societe.ToCharArray();
                char[] alpha_table = alpha.ToCharArray();

                societe = "";
                // Inverts the name mapping. 'Y' becomes '-', so spaces in the original name come
                // back as hyphens, and a character outside code_element makes IndexOf return -1
                // and throws.
                for (int index = 0; index < societe_table.Length; index++)
                {
                    if (societe_table[index] != 'Y') { societe = societe + alpha_table[code_element.IndexOf(societe_table[index])]; }
                    else societe = societe + "-";
                }
                #endregion
            }
            catch (Exception ex)
            {
                MessageBox.Show("Contacter le centre technique de quatetor : " + ex.Message, "Compta Mat : Ajout Licence", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return societe + code + _permanent + _date + nivo;
        }
        #endregion
    }
}
