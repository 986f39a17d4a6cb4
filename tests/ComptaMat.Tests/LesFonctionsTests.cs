/*
 * xUnit checks of the lesFonctions helpers: amounts written out in French words, the format string
 * that groups digits by three, the next automatic and incremented numbers, the numeric tests and
 * rounding to an integer. Each theory row pairs one input with its expected output, run through
 * one shared instance.
 */
using System.Data;
using System.Globalization;
using ComptaMat;
using Xunit;

public class LesFonctionsTests
{
    readonly lesFonctions _fct = new lesFonctions();

    /// <summary>
    /// French spelling rules appear here. Et joins un and onze after vingt to soixante.
    /// Quatre-vingts and cents take s only when nothing follows them, or before millions, and mille
    /// never does. Only the whole part of 1234,56 is written.
    /// </summary>
    [Theory]
    [InlineData("0", "zéro")]
    [InlineData("16", "seize")]
    [InlineData("17", "dix-sept")]
    [InlineData("21", "vingt et un")]
    [InlineData("71", "soixante et onze")]
    [InlineData("77", "soixante-dix-sept")]
    [InlineData("80", "quatre-vingts")]
    [InlineData("81", "quatre-vingt-un")]
    [InlineData("91", "quatre-vingt-onze")]
    [InlineData("100", "cent")]
    [InlineData("200", "deux cents")]
    [InlineData("201", "deux cent un")]
    [InlineData("1000", "mille")]
    [InlineData("2080", "deux mille quatre-vingts")]
    [InlineData("80000", "quatre-vingt mille")]
    [InlineData("200000", "deux cent mille")]
    [InlineData("1000000", "un million")]
    [InlineData("200000000", "deux cents millions")]
    [InlineData("3001001", "trois millions mille un")]
    [InlineData("1234,56", "mille deux cent trente-quatre")]
    [InlineData("-5", "moins cinq")]
    public void MontantLettre_ecrit_le_montant_en_francais(string montant, string attendu)
    {
        Assert.Equal(attendu, _fct.MontantLettre(montant));
    }

    [Theory]
    [InlineData(1234567.891, 2, "1 234 567,89")]
    [InlineData(-1234.5, 2, "-1 234,50")]
    [InlineData(0.0, 2, "0,00")]
    [InlineData(1234.5, 0, "1 235")]
    public void format_groupe_les_chiffres_par_trois_avec_les_decimales(double valeur, int decimales, string attendu)
    {
        // The value becomes fr-FR text, and the returned format is applied in fr-FR, so the comma
        // is the decimal separator and 1234.5 with no decimals rounds to 1 235.
        CultureInfo fr = CultureInfo.GetCultureInfo("fr-FR");
        Assert.Equal(attendu, valeur.ToString(_fct.format(valeur.ToString(fr), decimales), fr));
    }

    [Fact]
    public void NewNumAuto_suit_le_plus_grand_numero_de_la_forme_initiale()
    {
        DataTable mesNum = new DataTable();
        mesNum.Columns.Add("NumEntree");
        // An empty table gives the initial number plus one.
        Assert.Equal("EN000001", _fct.NewNumAuto(mesNum, "NumEntree", "EN000000"));
        // ST000099 has another prefix and EN00000X no numeric tail, so neither counts; the highest
        // is EN000012, giving EN000013.
        foreach (string num in new[] { "EN000007", "EN000012", "ST000099", "EN00000X" }) mesNum.Rows.Add(num);
        Assert.Equal("EN000013", _fct.NewNumAuto(mesNum, "NumEntree", "EN000000"));
    }

    /// <summary>
    /// The digit part keeps its width and grows when it overflows, B99 to B100; an empty code
    /// starts at 000001.
    /// </summary>
    [Theory]
    [InlineData("FR0009", "FR0010")]
    [InlineData("B99", "B100")]
    [InlineData("", "000001")]
    public void IncrementNum_donne_le_code_suivant(string code, string attendu)
    {
        Assert.Equal(attendu, _fct.IncrementNum(code));
    }

    [Fact]
    public void IsFloat_et_IsNumeric_refusent_ce_qui_n_est_pas_un_nombre()
    {
        Assert.True(_fct.IsFloat("12"));
        Assert.False(_fct.IsFloat("12a"));
        Assert.False(_fct.IsFloat(""));
        // IsNumeric accepts whole numbers only, so 3.5 and null are refused.
        Assert.True(_fct.IsNumeric("3"));
        Assert.False(_fct.IsNumeric("3.5"));
        Assert.False(_fct.IsNumeric(null));
    }

    [Fact]
    public void double_to_int_arrondit_au_plus_proche()
    {
        // 2.5 gives 3, so halves go up here, where Math.Round's default rounding to even would
        // give 2.
        Assert.Equal(3, _fct.double_to_int(2.5));
        Assert.Equal(2, _fct.double_to_int(2.4));
    }
}
