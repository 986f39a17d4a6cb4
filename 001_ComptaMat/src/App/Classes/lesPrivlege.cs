/*
 * Holds the signed-in user's names and access flags as static fields shared by the whole
 * application. lesUsers.ChargerLeUser fills them after a successful login, and a failed login
 * leaves earlier values in place.
 */
namespace ComptaMat
{
    public class lesPrivlege
    {
        public static string _logUser = "";
        /// <summary>
        /// Display label in the form "login : surname first name", e.g. "abc : Nom Prenom";
        /// l_nomUser and l_preUser keep surname and first name separately.
        /// </summary>
        public static string _nomUser = "";
        public static string l_nomUser = "";
        public static string l_preUser = "";
        /// <summary>
        /// Every flag starts false until it is copied from the tb_Users column of the same name
        /// without the underscore.
        /// </summary>
        public static bool _isAccesConf = false;
        public static bool _isAccesPriv = false;
        public static bool _isAccesAjout = false;
        public static bool _isAccesModif = false;
        public static bool _isAccesEntre = false;
        public static bool _isAccesSortie = false;
        public static bool _isAccesMatiere = false;
        public static bool _isAccesMouvement = false;
        public static bool _isAccesBenef = false;
        public static bool _isAccesFournisseur = false;
        public static bool _isAccesBCMD = false;
        public static bool _isAccesBesion = false;
        public static bool _isAccesPV = false;
        public static bool _isAccesDepouillement = false;
        public static bool _isAccesValeur = false;
        public static bool _isAccesLocal = false;
        public static bool _isAccesStock = false;
        public static bool _isAccesHistorique = false;
        public static bool _isRevizDoc = false;
        public static bool _isApprouv1Doc = false;
        public static bool _isApprouv2Doc = false;
        public static bool _isApprouv3Doc = false;
    }
}
