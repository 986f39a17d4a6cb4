/*
 * Exercises varsGlobe's static loading of a configuration row, whose results are read back from
 * its static fields.
 */
using System;
using System.Data;
using ComptaMat;
using Xunit;

public class VarsGlobeTests
{
    [Fact]
    public void ChargerLigne_remplit_les_champs_de_meme_nom_oui_non_en_1_0()
    {
        // ColonneInconnue has no matching field and must be ignored. Booleans become "1" or "0",
        // and the double 2.0 becomes "2".
        DataTable tbConfig = new DataTable();
        tbConfig.Columns.Add("Devise");
        tbConfig.Columns.Add("isNumAuto", typeof(bool));
        tbConfig.Columns.Add("isImpAuto", typeof(bool));
        tbConfig.Columns.Add("PrecisionDeci", typeof(double));
        tbConfig.Columns.Add("ColonneInconnue");
        tbConfig.Rows.Add("EUR", false, true, 2.0, "x");
        varsGlobe.ChargerLigne(tbConfig.Rows[0]);
        Assert.Equal("EUR", varsGlobe._Devise);
        Assert.Equal("0", varsGlobe._isNumAuto);
        Assert.Equal("1", varsGlobe._isImpAuto);
        Assert.Equal("2", varsGlobe._PrecisionDeci);
    }

    [Fact]
    public void LigneExercice_prend_l_exercice_demande_sinon_le_dernier()
    {
        DataTable tbConfig = new DataTable();
        tbConfig.Columns.Add("Exercice");
        tbConfig.Rows.Add("2025"); tbConfig.Rows.Add("2026"); tbConfig.Rows.Add("2024");
        Assert.Equal("2026", varsGlobe.LigneExercice(tbConfig, "2026")["Exercice"]);
        // 2030 is not present, so the last row (2024) is expected rather than the highest year
        // (2026).
        Assert.Equal("2024", varsGlobe.LigneExercice(tbConfig, "2030")["Exercice"]);
        // A table with no rows yields null.
        Assert.Null(varsGlobe.LigneExercice(new DataTable { Columns = { "Exercice" } }, "2026"));
    }
}
