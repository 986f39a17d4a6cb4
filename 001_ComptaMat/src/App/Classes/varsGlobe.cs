/*
 * Keeps application-wide settings as public static fields: organisation details, document
 * signatories, printed texts, fiscal year and numbering options, account codes and shared buffers.
 * ChargerLigne fills the string fields from a database row by matching column names through
 * reflection. LigneExercice picks which tb_Config row to pass to it. Yes/no settings are held as
 * "1" or "0" strings so they fit the same string fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ComptaMat
{
    public class varsGlobe
    {
        /// <summary>
        /// Not a string, so ChargerLigne never sets it.
        /// </summary>
        public static int _NbrCredit = 0;
        public static string ForfaitSMS = "";

        public static string _CodeNomancla = "";
        public static string _Licence = "";
        public static string _InOrOut = "";
        
        /// <summary>
        /// Shared lists that start empty; as they are not strings, ChargerLigne skips them.
        /// </summary>
        public static List<string> _TamponCode = new List<string>();
        public static List<string> _TamponRefe = new List<string>();
        public static List<string> _TamponDesi = new List<string>();
        public static List<string> _TamponPrix = new List<string>();
        public static List<string> _TamponAppr = new List<string>();

        public static string _NomStruc = "";
        public static string _RaisonSociale = "";
        public static string _DomaineStruc = "";
        public static string _LogoStruc = "";
        public static string _DescripStruc = "";
        public static string _AdresseStruc = "";
        public static string _BPStruc = "";
        public static string _VilleStruc = "";
        public static string _PaysStruc = "";
        public static string _Tel1Struc = "";
        public static string _Tel2Struc = "";
        public static string _FaxStruc = "";
        public static string _GSMStruc = "";
        public static string _EmailStruc = "";
        public static string _SitewebStruc = "";
        public static string _RCCMStruc = "";
        public static string _NomRCCMStruc = "";
        public static string _NifStruc = "";
        public static string _NomNifStruc = "";
        public static string _NumTaxeStruc = "";
        public static string _NomTaxeStruc = "";
        public static string _SecuStruc = "";
        public static string _NomSecuStruc = "";
        public static string _NomBank1Struc = "";
        public static string _CodeBank1Struc = "";
        public static string _SwiftBank1Struc = "";
        public static string _CompteBank1Struc = "";
        public static string _CleCompteBank1Struc = "";

        /// <summary>
        /// Plain string fields, so a column of the same name without the underscore, e.g. RevuPar,
        /// fills _RevuPar.
        /// </summary>
        public static string _PreparePar = "";
        public static string _StPreparePar = "";
        public static string _SignPreparePar = "";
        public static string _RevuPar = "";
        public static string _StRevuPar = "";
        public static string _SignRevuPar = "";
        public static string _AprouvPar1 = "";
        public static string _StAprouvPar1 = "";
        public static string _SignAprouvPar1 = "";
        public static string _AprouvPar2 = "";
        public static string _StAprouvPar2 = "";
        public static string _SignAprouvPar2 = "";
        public static string _AprouvPar3 = "";
        public static string _StAprouvPar3 = "";
        public static string _SignAprouvPar3 = "";
        public static string _LastSysUsers = "";

        public static string _Ligne1 = "";
        public static string _Ligne2 = "";
        public static string _Ligne3 = "";
        public static string _Ligne4 = "";
        public static string _Ligne5 = "";
        public static string _Ligne6 = "";

        public static string _DecretPV = "";
        public static string _DecretInv1 = "";
        public static string _DecretInv2 = "";
        public static string _DecretInv3 = "";
        /// <summary>
        /// Default texts that stay in place until a loaded row has a column of the matching name.
        /// </summary>
        public static string _ObsSortie = "Seront portés en sortie dans les écritures du comptable gestionnaire les articles et objets ci-après dont la valeur sera imputée au bénéficiaire ci-contre pour le budget .....";
        public static string _ObsOrdoSortie = "Les articles désignés ci-dessus ont été livrés et portés en sortie. \nLe comptable gestionnaire prendra en charge les matières et objets désignés.";
        public static string _ObsGestSortie = "Je soussigné reconnais avoir reçu les articles désignés ci-dessus lesquels ont été pris en charge sous le n° # du livre journal des mouvements de stock.";
        public static string _ObsEntree = "Seront portés en entrée dans les écritures du comptable gestionnaire les articles et objets ci-après désignés provenant du fournisseur ci-contre.";
        public static string _ObsOrdoEntree = "Le comptable gestionnaire prendra en charge les matières et objets désignés.";
        public static string _ObsGestEntree = "Je déclare avoir reçu et pris en charge les matières et objets désignés ci-dessus.";

        public static string _impEntet1 = "";
        public static string _impEntet2 = "";
        public static string _impEntet3 = "";
        public static string _impEntet4 = "";
        public static string _impEntet5 = "";
        public static string _Exercice = "";
        public static string _DureeExo = "";
        public static string _DebutExo = "";
        public static string _FinExo = "";
        public static string _PaysExo = "";
        public static string _SystemeExo = "";
        public static string _Devise = "";
        public static string _PrecisionDeci = "";
        /// <summary>
        /// These defaults use the "1"/"0" form that ChargerLigne writes for boolean columns, so
        /// readers see the same form whether or not a row was loaded.
        /// </summary>
        public static string _isTaxeRepartie = "0";
        public static string _NomTaxe = "";
        public static string _ValeurTaxe = "";
        public static string _isTaxeApp = "1";
        public static string _NomBIC = "";
        public static string _ValeurBIC = "";
        public static string _isBICApp = "1";
        public static string _FormaNum = "";
        public static string _isNumAuto = "1";
        public static string _ModelFact = "";
        public static string _isImpAuto = "1";
        public static string _ModelBordero = "";
        public static string _isBorderoAuto = "1";
        public static string _InitNumSortie = "";
        public static string _InitNumAffec = "";
        public static string _InitNumBCMD = "";
        public static string _InitNumPV = "";
        public static string _InitExprB = "";
        public static string _NbrFact = "";
        public static string _Cotation = "";
        public static string _DureeValid = "";
        public static string _CondiPaie = "";
        public static string _GestErreur = "";
        public static string _GestionRetour = "";

        public static string _CmpteFournisseur = "";
        public static string _CmpteAchat = "";
        public static string _CmpteClient = "";
        public static string _CmpteVente = "";
        public static string _CmpteBenef = "";
        public static string _CmpteDonation = "";
        public static string _CmpteDetenteur = "";
        public static string _CmpteAffect = "";
        public static string _CmpteGerant = "";
        public static string _CmpteTransfert = "";

        /// <summary>
        /// charge une ligne de tb_Structure ou de tb_Config dans les champs de même nom précédés de '_' (oui/non en "1"/"0")
        /// </summary>
        public static void ChargerLigne(DataRow _dr)
        {
            foreach (DataColumn _col in _dr.Table.Columns)
            {
                // Looks up a public field named "_" plus the column name, with exact case, e.g.
                // column Devise maps to _Devise; columns with no such field are ignored.
                System.Reflection.FieldInfo _champ = typeof(varsGlobe).GetField("_" + _col.ColumnName);
                // Fields that are not strings, such as _NbrCredit or the lists, are skipped so
                // SetValue never receives a value of the wrong type.
                if (_champ == null || _champ.FieldType != typeof(string)) continue;
                object _val = _dr[_col];
                // A null target writes the static field. A bool becomes "1" or "0", a DateTime
                // becomes a short date in the current culture, and anything else uses ToString, so
                // DBNull gives an empty string; e.g. isTaxeApp false sets _isTaxeApp to "0".
                _champ.SetValue(null, _val is bool ? ((bool)_val ? "1" : "0") : _val is DateTime ? ((DateTime)_val).ToShortDateString() : _val.ToString());
            }
        }

        /// <summary>
        /// la ligne de tb_Config de l'exercice demandé, sinon la dernière
        /// </summary>
        public static DataRow LigneExercice(DataTable _config, string _exercice)
        {
            // Compares the Exercice column as text: with rows "A" and "B", a request for "B"
            // returns that row and a request for "C" returns row "B". An empty table gives null,
            // and a non-empty table without an Exercice column throws.
            return _config.AsEnumerable().FirstOrDefault(r => r["Exercice"].ToString() == _exercice) ?? _config.AsEnumerable().LastOrDefault();
        }
    }
}
