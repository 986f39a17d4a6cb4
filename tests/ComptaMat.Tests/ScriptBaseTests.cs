/*
 * Checks that the delivered SQL script agrees with the application code that depends on it. Racine
 * climbs from the test binary's directory to the first ancestor that contains the 001_ComptaMat
 * folder, and Script reads bdzsk.sql from that folder. The first test checks how the script is
 * split into statements for a given fiscal year. The others scan every .cs file under src for
 * table names, filtered columns and the administrator's approval flags, and compare them with what
 * the script creates and inserts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ComptaMat;
using Xunit;

public class ScriptBaseTests
{
    static string Racine()
    {
        DirectoryInfo _dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(_dir.FullName, "001_ComptaMat"))) _dir = _dir.Parent;
        return Path.Combine(_dir.FullName, "001_ComptaMat");
    }

    static string Script() => File.ReadAllText(Path.Combine(Racine(), "bdzsk.sql"));

    [Fact]
    public void InstructionsScript_donne_une_instruction_par_CREATE_et_INSERT_du_script_livre()
    {
        string _script = Script();
        List<string> _instructions = new lesFonctions().InstructionsScript(_script, "2031");
        // One instruction is expected per line that begins with CREATE TABLE or INSERT INTO, so a
        // statement spread over several such lines, or two statements on one line, would break the
        // count.
        Assert.Equal(Regex.Matches(_script, @"^(CREATE TABLE|INSERT INTO) ", RegexOptions.Multiline).Count, _instructions.Count);
        // Each instruction must end with ")" and contain no ";", so the statement terminator is
        // expected to be stripped.
        Assert.All(_instructions, _i => Assert.Matches(@"^(CREATE TABLE|INSERT INTO) [^;]+\)$", _i));
        Assert.DoesNotContain(_instructions, _i => _i.Contains("{EXERCICE}"));
        // Passing "2031" must replace {EXERCICE} in the tb_Config insert with both the year
        // literal and its #2031-12-31# closing date.
        Assert.Contains(_instructions, _i => _i.StartsWith("INSERT INTO tb_Config") && _i.Contains("'2031'") && _i.Contains("#2031-12-31#"));
    }

    [Fact]
    public void Chaque_table_nommee_dans_le_SQL_du_code_est_creee_par_le_script()
    {
        IEnumerable<string> _creees = Regex.Matches(Script(), @"CREATE TABLE (tb_\w+)").Select(_m => _m.Groups[1].Value);
        // Collects names following from, into, update or join, in any case; for example, "select *
        // FROM tb_X" needs a CREATE TABLE tb_X.
        IEnumerable<string> _nommees = Directory.GetFiles(Path.Combine(Racine(), "src"), "*.cs", SearchOption.AllDirectories)
            .SelectMany(_f => Regex.Matches(File.ReadAllText(_f), @"\b(?:from|into|update|join)\s+(tb_\w+)", RegexOptions.IgnoreCase))
            .Select(_m => _m.Groups[1].Value);
        Assert.Empty(_nommees.Distinct().Except(_creees));
    }

    [Fact]
    public void Les_colonnes_des_filtres_fournisseur_et_beneficiaire_sont_creees_dans_leur_table()
    {
        string _script = Script();
        IEnumerable<Match> _filtrees = Directory.GetFiles(Path.Combine(Racine(), "src"), "*.cs", SearchOption.AllDirectories)
            .SelectMany(_f => Regex.Matches(File.ReadAllText(_f), @"\b(\w+(Fournis|Benef)) like "));
        // Guards against Assert.All passing vacuously when the pattern finds nothing.
        Assert.NotEmpty(_filtrees);
        Assert.All(_filtrees, _m => Assert.Matches(@"CREATE TABLE tb_" + (_m.Groups[2].Value == "Fournis" ? "Fournisseur" : "Beneficiaire")
            + @" \([^;]*\b" + _m.Groups[1].Value + " ", _script));
    }

    [Fact]
    public void L_administrateur_n_a_qu_une_des_approbations_2_et_3_comme_Parametrage_l_enregistre()
    {
        Match _insert = Regex.Match(Script(), @"INSERT INTO tb_Users \(([^)]*)\)\s*VALUES \(([^)]*)\)");
        // Columns and values are paired by position, and the comparison is against the raw literal
        // text "True".
        string[] _colonnes = Regex.Split(_insert.Groups[1].Value, @",\s*"), _valeurs = Regex.Split(_insert.Groups[2].Value, @",\s*");
        Assert.False(_valeurs[Array.IndexOf(_colonnes, "isApprouv2Doc")] == "True" && _valeurs[Array.IndexOf(_colonnes, "isApprouv3Doc")] == "True");
    }
}
