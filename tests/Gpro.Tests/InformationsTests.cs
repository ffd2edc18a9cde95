/*
 * Checks that Informations properties convert between raw and UI values through a zoom and an
 * offset, that resetting restores table values, and that the table's defaults and addresses are
 * consistent. Each test gets a new Informations from the field, because xUnit creates a new class
 * instance for every test.
 */
using System.Linq;
using Norremex.Gpro.Struct;
using Xunit;

namespace Norremex.Gpro.Tests
{
    public class InformationsTests
    {
        private readonly Informations informations = new Informations();

        [Fact]
        public void Property_converts_raw_and_UI_values_both_ways()
        {
            // Raw 70 minus offset 50 gives UI 20, and UI -10 plus 50 gives raw 40.
            var trim = informations.GetSettingProperty(SettingName.Ale_High_Trim);   // zoom 1, offset 50
            trim.Value = 70;
            Assert.Equal(20, trim.UIValue);
            trim.UIValue = -10;
            Assert.Equal(40, trim.Value);

            var gearRatio = informations.GetSettingProperty(SettingName.Gear_Ratio);  // zoom 10
            // UI 12.5 times zoom 10 gives raw 125.
            gearRatio.UIValue = 12.5f;
            Assert.Equal(125, gearRatio.Value);
            Assert.Equal(new[] { 5f, 20f }, new[] { gearRatio.UIMinValue, gearRatio.UIMaxValue });
        }

        [Fact]
        public void Property_with_a_negative_zoom_reverses_its_UI_range()
        {
            // A negative zoom flips the sign, so raw maximum 150 becomes UI minimum -150 and raw
            // minimum 50 becomes UI maximum -50.
            var leftLimit = informations.GetSettingProperty(SettingName.Rud_Llimit);  // raw 50..150, zoom -1
            Assert.Equal(-150, leftLimit.UIMinValue);
            Assert.Equal(-50, leftLimit.UIMaxValue);
            leftLimit.UIValue = -120;
            Assert.Equal(120, leftLimit.Value);
            Assert.Equal(-120, leftLimit.UIValue);
        }

        [Fact]
        public void ClearSettings_and_BeginnerParameters_bring_back_the_table_values()
        {
            var settings = informations.GetProperties(DataType.SettingData).ToArray();
            var parameters = informations.GetProperties(DataType.ParameterData).ToArray();
            // Putting every value one past maxValue means no property still holds a table value
            // before the resets.
            foreach (var property in settings.Concat(parameters)) property.Value = property.maxValue + 1;

            informations.ClearSettings();
            Assert.All(settings, p => Assert.Equal(p.defaultValue, p.Value));
            // ClearSettings must leave parameter data alone.
            Assert.All(parameters, p => Assert.Equal(p.maxValue + 1, p.Value));

            informations.BeginnerParameters();
            Assert.All(parameters, p => Assert.Equal(p.beginner, p.Value));
            // Shows that BeginnerParameters is more than a reset to defaults.
            Assert.Contains(parameters, p => p.beginner != p.defaultValue);
        }

        [Fact]
        public void Table_defaults_are_valid_and_addresses_unique()
        {
            var all = informations.GetProperties(DataType.SettingData).Concat(informations.GetProperties(DataType.ParameterData)).ToArray();
            Assert.All(all, p => Assert.InRange(p.defaultValue, p.minValue, p.maxValue));
            // Each address is keyed as first matrix byte times 256 plus the second, so no two
            // properties may share a pair.
            Assert.Equal(all.Length, all.Select(p => p.matrix[0] * 256 + p.matrix[1]).Distinct().Count());
            var channels = new[] { SettingName.Ch_Number_Ale, SettingName.Ch_Number_Ele, SettingName.Ch_Number_Pit,
                SettingName.Ch_Number_Rud, SettingName.Ch_Number_Thr, SettingName.Ch_Number_Ger,
                SettingName.Ch_Number_Aux1, SettingName.Ch_Number_Aux2 };
            // The eight channel numbers must be exactly 1 to 8, each used once.
            Assert.Equal(Enumerable.Range(1, 8).Select(n => (float)n),
                channels.Select(c => informations.GetSettingProperty(c).UIValue).OrderBy(v => v));
        }
    }
}
