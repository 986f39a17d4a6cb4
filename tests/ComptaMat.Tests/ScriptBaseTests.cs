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
        Assert.Equal(Regex.Matches(_script, @"^(CREATE TABLE|INSERT INTO) ", RegexOptions.Multiline).Count, _instructions.Count);
        Assert.All(_instructions, _i => Assert.Matches(@"^(CREATE TABLE|INSERT INTO) [^;]+\)$", _i));
        Assert.DoesNotContain(_instructions, _i => _i.Contains("{EXERCICE}"));
        Assert.Contains(_instructions, _i => _i.StartsWith("INSERT INTO tb_Config") && _i.Contains("'2031'") && _i.Contains("#2031-12-31#"));
    }

    [Fact]
    public void Chaque_table_nommee_dans_le_SQL_du_code_est_creee_par_le_script()
    {
        IEnumerable<string> _creees = Regex.Matches(Script(), @"CREATE TABLE (tb_\w+)").Select(_m => _m.Groups[1].Value);
        IEnumerable<string> _nommees = Directory.GetFiles(Path.Combine(Racine(), "src"), "*.cs", SearchOption.AllDirectories)
            .SelectMany(_f => Regex.Matches(File.ReadAllText(_f), @"\b(?:from|into|update|join)\s+(tb_\w+)", RegexOptions.IgnoreCase))
            .Select(_m => _m.Groups[1].Value);
        Assert.Empty(_nommees.Distinct().Except(_creees));
    }
}
