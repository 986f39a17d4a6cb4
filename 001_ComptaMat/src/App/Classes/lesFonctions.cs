/*
 * Shared helpers whose only state is two word tables. They build a number display pattern, check
 * parses, round, write amounts in French words, make the next document code and split an SQL
 * script into statements. MontantLettre cuts an amount into billions, millions, thousands and
 * units, and passes each group below a thousand to MoinsDeMille, which hands the last two digits
 * to MoinsDeCent. NewNumAuto and IncrementNum both read a code as a prefix followed by trailing
 * digits, and keep the digit width when they increase it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ComptaMat
{
    public class lesFonctions
    {
        static string[] _unites = { "zéro", "un", "deux", "trois", "quatre", "cinq", "six", "sept", "huit", "neuf", "dix",
            "onze", "douze", "treize", "quatorze", "quinze", "seize" };
        /// <summary>
        /// The index is the tens digit. Slots 7 and 9 repeat the previous word because 70–79 and
        /// 90–99 are written as 60 or 80 plus ten to nineteen.
        /// </summary>
        static string[] _dizaines = { "", "dix", "vingt", "trente", "quarante", "cinquante", "soixante", "soixante", "quatre-vingt", "quatre-vingt" };

        /// <summary>
        /// format d'affichage d'un nombre : chiffres groupés par trois, séparés d'un espace, et les décimales
        /// </summary>
        public string format(string _valeur, int _decimal)
        {
            // Only the digits before the first comma or point count. For example, "1234567,5"
            // gives 7 digits, and with 2 decimals the pattern "# ### ##0.00".
            string _entier = new string((_valeur ?? "").Split(',', '.')[0].Where(char.IsDigit).ToArray());
            int _nbChif = Math.Max(_entier.Length, 1);
            string _format = "";
            // Walking from the highest position down puts a space before every third digit from
            // the right and a 0 on the last, so at least one digit always shows.
            for (int i = _nbChif - 1; i >= 0; i--)
            {
                _format += i == 0 ? "0" : "#";
                if (i > 0 && i % 3 == 0) _format += " ";
            }
            return _decimal > 0 ? _format + "." + new string('0', _decimal) : _format;
        }

        public bool IsFloat(string _valeur)
        {
            double _nbr;
            return double.TryParse(_valeur, out _nbr);
        }

        public bool IsNumeric(string _valeur)
        {
            int _nbr;
            return int.TryParse(_valeur, out _nbr);
        }

        public int double_to_int(double _valeur)
        {
            // Halves go away from zero: 2.5 gives 3 and -2.5 gives -3, where plain Math.Round
            // would give 2 and -2.
            return (int)Math.Round(_valeur, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// montant écrit en toutes lettres (partie entière)
        /// </summary>
        public string MontantLettre(string _montant)
        {
            long _nbr;
            // Only the integer part is read, with spaces removed, so "1 250,75" reads as 1250.
            // Text that does not parse gives an empty string.
            if (!long.TryParse((_montant ?? "").Split(',', '.')[0].Replace(" ", ""), out _nbr)) return "";
            if (_nbr < 0) return "moins " + MontantLettre((-_nbr).ToString());
            if (_nbr == 0) return _unites[0];
            string _lettre = "";
            // For example, 2080301 splits into 0 billions, 2 millions, 80 thousands and 301,
            // giving "deux millions quatre-vingt mille trois cent un".
            long _milliards = _nbr / 1000000000, _millions = _nbr / 1000000 % 1000, _milliers = _nbr / 1000 % 1000, _reste = _nbr % 1000;
            if (_milliards > 0) _lettre += MontantLettre(_milliards.ToString()) + (_milliards > 1 ? " milliards " : " milliard ");
            if (_millions > 0) _lettre += MoinsDeMille((int)_millions, true) + (_millions > 1 ? " millions " : " million ");
            // One thousand is written "mille" with no "un". Thousands are passed with _pluriel
            // false, so 80000 gives "quatre-vingt mille" with no s.
            if (_milliers > 0) _lettre += (_milliers == 1 ? "" : MoinsDeMille((int)_milliers, false) + " ") + "mille ";
            if (_reste > 0) _lettre += MoinsDeMille((int)_reste, true);
            return _lettre.Trim();
        }

        string MoinsDeMille(int _nbr, bool _pluriel)
        {
            int _centaines = _nbr / 100, _reste = _nbr % 100;
            // cent takes an s only when it is multiplied, nothing follows and _pluriel is set: 200
            // gives "deux cents", while 201 gives "deux cent un".
            string _lettre = _centaines == 0 ? "" : (_centaines > 1 ? _unites[_centaines] + " " : "") + "cent" + (_centaines > 1 && _reste == 0 && _pluriel ? "s" : "");
            if (_reste > 0) _lettre += (_centaines > 0 ? " " : "") + MoinsDeCent(_reste, _pluriel);
            return _lettre;
        }

        string MoinsDeCent(int _nbr, bool _pluriel)
        {
            if (_nbr < 17) return _unites[_nbr];
            if (_nbr < 20) return "dix-" + _unites[_nbr - 10];
            int _diz = _nbr / 10, _unit = _nbr % 10;
            // For the 70s and 90s the units move into the range 10–19, so 71 becomes soixante plus
            // 11, and 95 becomes quatre-vingt plus 15.
            if (_diz == 7 || _diz == 9) _unit += 10;
            if (_unit == 0) return _dizaines[_diz] + (_diz == 8 && _pluriel ? "s" : "");
            // "et" is used only for 1 and 11 below 80: 21 gives "vingt et un" and 71 "soixante et
            // onze", while 81 gives "quatre-vingt-un".
            if ((_unit == 1 || _unit == 11) && _diz < 8) return _dizaines[_diz] + " et " + _unites[_unit];
            return _dizaines[_diz] + "-" + MoinsDeCent(_unit, _pluriel);
        }

        /// <summary>
        /// numéro suivant ceux de la table, sous la forme du numéro initial (ex : EN000000)
        /// </summary>
        public string NewNumAuto(DataTable _table, string _colonne, string _initial)
        {
            // Example: initial EN000000 with rows EN000004 and EN000012 gives prefix EN, width 6,
            // highest 12 and result EN000013. An empty table gives EN000001.
            string _prefixe = (_initial ?? "").TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
            int _largeur = (_initial ?? "").Length - _prefixe.Length;
            long _dernier = _largeur > 0 ? long.Parse(_initial.Substring(_prefixe.Length)) : 0, _num;
            foreach (DataRow _dr in _table.Rows)
            {
                string _valeur = _dr[_colonne].ToString();
                // Rows with another prefix or a non-numeric tail are skipped, and the initial's
                // own number is the floor.
                if (_valeur.StartsWith(_prefixe) && long.TryParse(_valeur.Substring(_prefixe.Length), out _num) && _num > _dernier) _dernier = _num;
            }
            // The zero format only pads, so past the width the number grows: EN999999 is followed
            // by EN1000000.
            return _prefixe + (_dernier + 1).ToString(new string('0', Math.Max(_largeur, 1)));
        }

        /// <summary>
        /// code suivant : la partie numérique finale est incrémentée en gardant sa largeur (six chiffres pour le premier code, comme EN000000)
        /// </summary>
        public string IncrementNum(string _code)
        {
            _code = _code ?? "";
            // BC0099 gives BC0100, ABC gives ABC000001, and null or empty gives 000001.
            string _prefixe = _code.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
            string _chiffres = _code.Substring(_prefixe.Length);
            long _num = _chiffres.Length > 0 ? long.Parse(_chiffres) : 0;
            return _prefixe + (_num + 1).ToString(new string('0', _chiffres.Length > 0 ? _chiffres.Length : 6));
        }

        /// <summary>
        /// instructions d'un script SQL (bdzsk.sql) : chacune finit par ';' en fin de ligne, les lignes vides et '--' sont ignorées, {EXERCICE} devient l'exercice
        /// </summary>
        public List<string> InstructionsScript(string _script, string _exercice)
        {
            List<string> _instructions = new List<string>();
            string _encours = "";
            // {EXERCICE} is replaced before splitting, and the Trim below removes the \r of
            // Windows line ends.
            foreach (string _ligne in (_script ?? "").Replace("{EXERCICE}", _exercice).Split('\n'))
            {
                string _texte = _ligne.Trim();
                // "--" is skipped only at the start of a line; dashes later in a line are kept.
                if (_texte == "" || _texte.StartsWith("--")) continue;
                _encours += (_encours == "" ? "" : " ") + _texte;
                // A statement ends only at a line that ends with ';', so text after the last ';'
                // is dropped. Lines are joined with one space, so "CREATE TABLE t (", "a INT",
                // ");" gives "CREATE TABLE t ( a INT )".
                if (_texte.EndsWith(";")) { _instructions.Add(_encours.TrimEnd(';')); _encours = ""; }
            }
            return _instructions;
        }
    }
}
