/*
 * Checks that the bytes from Global.BackupDatas, fed to Global.RecoverDatas, restore every setting
 * or parameter value. It also checks that a malformed file is refused with its FileRecoveryState
 * flags while the current values stay as they were. Global.Informations is static and shared, so
 * each test first forces the values it compares.
 */
using System;
using System.Linq;
using Norremex.Gpro.Struct;
using Xunit;

namespace Norremex.Gpro.Tests
{
    /// <summary>
    /// Saving and loading settings and parameter files, as MainWindow's save and load buttons do.
    /// </summary>
    public class DataFileTests
    {
        private static float[] values(DataType type)
        {
            return Global.Informations.GetProperties(type).Select(p => p.Value).ToArray();
        }

        private static void changeAll(DataType type)
        {
            // minValue + 1 lies inside every range. Some entries, such as Ch_Number_Ele with
            // default 2, end up equal to their default, but the arrays still differ as a whole.
            foreach (var property in Global.Informations.GetProperties(type)) property.Value = property.minValue + 1;
        }

        [Theory]
        [InlineData(DataType.SettingData)]
        [InlineData(DataType.ParameterData)]
        public void A_saved_file_loads_back_every_value(DataType type)
        {
            changeAll(type);
            var saved = values(type);
            var file = Global.BackupDatas(type);
            Global.Informations.ClearSettings();
            Global.Informations.BeginnerParameters();
            // Without this check, a load that changed nothing would still pass the final
            // assertion.
            Assert.NotEqual(saved, values(type));

            Assert.Equal(FileRecoveryState.Success, Global.RecoverDatas(type, file));
            Assert.Equal(saved, values(type));
        }

        [Theory]
        [InlineData("parameter file", FileRecoveryState.FileFormatFailed)]
        [InlineData("truncated", FileRecoveryState.FileFormatFailed)]
        [InlineData("unknown address", FileRecoveryState.FileFormatFailed)]
        [InlineData("repeated address", FileRecoveryState.FileFormatFailed)]
        [InlineData("major version 2", FileRecoveryState.UnSupportedVersion)]
        [InlineData("parameter file of version 2", FileRecoveryState.FileFormatFailed | FileRecoveryState.UnSupportedVersion)]
        [InlineData("empty", FileRecoveryState.FileFormatFailed)]
        public void A_wrong_file_gives_its_state_and_changes_nothing(string fault, FileRecoveryState expected)
        {
            Global.Informations.ClearSettings();
            var file = Global.BackupDatas(DataType.SettingData);
            switch (fault)
            {
                case "parameter file": file = Global.BackupDatas(DataType.ParameterData); break;
                case "truncated": Array.Resize(ref file, file.Length - 1); break;
                // The cases treat byte 1 as the major version, and bytes 4-5 and 10-11 as the
                // addresses of the first two records, six bytes apart. Settings use 0x01 as their
                // first address byte, so 0x7E names no setting.
                case "unknown address": file[4] = 0x7E; break;
                case "repeated address": file[10] = file[4]; file[11] = file[5]; break;
                case "major version 2": file[1] = 2; break;
                // With [Flags] the two faults combine: 1 | 2 gives 3.
                case "parameter file of version 2": file = Global.BackupDatas(DataType.ParameterData); file[1] = 2; break;
                case "empty": file = new byte[0]; break;
            }
            // Changed after the file is made, so any partial load would alter the array compared
            // below.
            changeAll(DataType.SettingData);
            var before = values(DataType.SettingData);

            Assert.Equal(expected, Global.RecoverDatas(DataType.SettingData, file));
            Assert.Equal(before, values(DataType.SettingData));
        }
    }
}
