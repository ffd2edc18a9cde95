/*
 * Runs each device job of CommunicationProcess over a real serial link. socat joins two
 * pseudo-terminals in a temporary directory; the GproDevice stub serves one end and a Communicator
 * opens the other. Each test gets a fresh link from the constructor, and Dispose tears it down.
 * Global.Informations and Global.commProcess are static, so tests set the values they check, drive
 * the program side and then read the stub's public fields.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Norremex.Communication;
using Norremex.Gpro.Struct;
using Norremex.Stubs;
using Xunit;

namespace Norremex.Gpro.Tests
{
    /// <summary>
    /// Each device job through the real Communicator and CommunicationProcess, joined as
    /// MainWindow.comPortExist joins them, with the stand-in device on the other end of a socat
    /// pty pair.
    /// </summary>
    public sealed class DeviceTests : IDisposable
    {
        private readonly Process socat;
        private readonly string programPort;
        private readonly GproDevice device;
        private Communicator comm;
        private int disconnects;

        public DeviceTests()
        {
            var dir = Directory.CreateTempSubdirectory("gpro").FullName;
            var devicePort = Path.Combine(dir, "device");
            programPort = Path.Combine(dir, "program");
            socat = Process.Start("socat", $"pty,raw,echo=0,link={devicePort} pty,raw,echo=0,link={programPort}");
            // Polls up to 50 times at 100 ms, about 5 s, for socat to create both links.
            // Construction goes on after that even if they are still missing.
            for (var i = 0; i < 50 && !(File.Exists(devicePort) && File.Exists(programPort)); i++) Thread.Sleep(100);
            device = new GproDevice(devicePort);
            connect();
        }

        public void Dispose()
        {
            comm.Close();
            device.Dispose();
            socat.Kill();
            socat.WaitForExit();
        }

        private void connect()
        {
            // The lambda counts disconnects for the disconnect test. Open must succeed, and the
            // new CommunicationProcess replaces the shared one; the firmware test calls this again
            // after resetting into the boot loader.
            comm = new Communicator(programPort, () => disconnects++, null);
            Assert.True(comm.Open());
            Global.commProcess = new CommunicationProcess(comm);
        }

        private static int address(Property property)
        {
            // Matches the stub's key, for example Gear_Ratio (0x01, 0x19) gives 256 + 25 = 281.
            return property.matrix[0] * 256 + property.matrix[1];
        }

        [Fact]
        public void Connect_and_verify_reads_the_device()
        {
            // The program's own values are set apart from the device's, so each must be read.
            foreach (var p in Global.Informations.GetProperties(DataType.SettingData))
            {
                device.Settings[address(p)] = p.maxValue;
                p.Value = -1;
            }
            foreach (var p in Global.Informations.GetProperties(DataType.ParameterData))
            {
                device.Parameters[address(p)] = p.minValue;
                p.Value = -1;
            }
            // Clearing FwVersion here means the next check can pass only if AskVersion reads the
            // version from the device.
            Global.Informations.Clear();

            Assert.Equal(BootState.Application, Global.commProcess.AskBootState());
            Assert.True(Global.commProcess.AskVersion());
            Assert.Equal(device.FwVersion, Global.Informations.FwVersion);
            Assert.True(Global.commProcess.AskSettings());
            Assert.True(Global.commProcess.AskParameters());
            Assert.All(Global.Informations.GetProperties(DataType.SettingData), p => Assert.Equal(p.maxValue, p.Value));
            Assert.All(Global.Informations.GetProperties(DataType.ParameterData), p => Assert.Equal(p.minValue, p.Value));
        }

        [Fact]
        public void Reading_values_the_device_lacks_fails()
        {
            // A fresh stub has empty Settings, so it answers the read with no values and
            // AskSettings reports failure.
            Assert.False(Global.commProcess.AskSettings());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void A_device_in_its_boot_loader_is_reset_only_with_a_valid_image(bool validImage)
        {
            device.BootState = BootState.BootLoader;
            device.ValidImage = validImage;

            Assert.Equal(BootState.BootLoader, Global.commProcess.AskBootState());
            Assert.Equal(validImage, Global.commProcess.SendReset(BootState.Application));
            Assert.Equal(validImage ? BootState.Application : BootState.BootLoader, device.BootState);
            // After an accepted reset the port is closed until the device is found again.
            Assert.Equal(validImage ? BootState.Unknown : BootState.BootLoader, Global.commProcess.AskBootState());
        }

        [Fact]
        public void A_silent_device_gives_Unknown_and_no_reset_answer()
        {
            device.Silent = true;

            // The stub reads requests but sends no reply, so the ask times out to Unknown.
            // SendReset then gives null rather than false.
            Assert.Equal(BootState.Unknown, Global.commProcess.AskBootState());
            Assert.Null(Global.commProcess.SendReset(BootState.Application));
        }

        [Fact]
        public void Live_radios_arrive_scaled_and_the_device_learns_the_page()
        {
            // These are the channel range's ends: (2048 - 1024) / 10.24 = 100 and (0 - 1024) /
            // 10.24 = -100.
            device.Radios[(int)Radio.Ch3] = 2048;
            device.Radios[(int)Radio.Pit] = 0;
            Global.Informations.Page = (int)GproPage.Setting5;

            Assert.True(Global.commProcess.AskRadios());
            Assert.Equal(2048, Global.Informations.GetRadioValue(Radio.Ch3));
            Assert.Equal(100, Global.Informations.GetRadioProperty(Radio.Ch3).UIValue);
            Assert.Equal(-100, Global.Informations.GetRadioProperty(Radio.Pit).UIValue);
            // Setting5 is 10; the stub keeps the page byte sent with the radio request.
            Assert.Equal(10, device.Page);
        }

        [Fact]
        public void Sent_settings_and_parameters_change_the_device()
        {
            var gearRatio = Global.Informations.GetSettingProperty(SettingName.Gear_Ratio);
            // Gear_Ratio has zoom 10, so 12.5 reaches the device as raw 125. Heli_Size has zoom 1,
            // so 4 stays 4.
            gearRatio.UIValue = 12.5f;
            Assert.True(Global.commProcess.UpdateSetting(SettingName.Gear_Ratio));
            Assert.Equal(125, device.Settings[address(gearRatio)]);

            var heliSize = Global.Informations.GetParameterProperty(Param.Heli_Size);
            heliSize.UIValue = 4;
            Assert.True(Global.commProcess.UpdateParameter(Param.Heli_Size));
            Assert.Equal(4, device.Parameters[address(heliSize)]);

            // After this reset the bulk update must send every entry for the device's values to
            // match the defaults.
            Global.Informations.ClearSettings();
            Assert.True(Global.commProcess.UpdateSettings());
            Assert.All(Global.Informations.GetProperties(DataType.SettingData), p => Assert.Equal(p.defaultValue, device.Settings[address(p)]));

            Global.Informations.BeginnerParameters();
            Assert.True(Global.commProcess.UpdateParameters());
            Assert.All(Global.Informations.GetProperties(DataType.ParameterData), p => Assert.Equal(p.beginner, device.Parameters[address(p)]));
        }

        [Fact]
        public void SettingPage5_measure_payload_reaches_the_device()
        {
            // Two address bytes followed by a 4-byte float, the record layout the stub's write
            // reads. The stub keys it as 0x0B * 256 + 0x01.
            var measure = new byte[] { 0x0B, 0x01 }.Concat(BitConverter.GetBytes(1.0f)).ToArray();

            Assert.True(Global.commProcess.Update(Command.UpdateSetting, measure));
            Assert.Equal(1.0f, device.Settings[0x0B01]);
        }

        [Fact]
        public void SetPassword_reaches_the_device()
        {
            Assert.True(Global.commProcess.SetPassword(1234));
            Assert.Equal(1234, device.Pin);
        }

        /// <summary>
        /// The steps of MainWindow.UpdatingThread, with the bundled image.
        /// </summary>
        [Fact]
        public void Firmware_update_leaves_the_device_running_the_whole_image()
        {
            var image = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "G_pro 1.0.14.bin"));

            Assert.True(Global.commProcess.SendReset(BootState.BootLoader));
            // After an accepted reset into the boot loader the port is closed, so a new
            // Communicator must be opened before sending.
            connect();
            Assert.True(Global.commProcess.SetBinarySize(image.Length));
            var packetSize = Global.commProcess.AskPacketSize();
            Assert.Equal(GproDevice.PacketSize, packetSize);
            var stream = new MemoryStream(image);
            var buffer = new byte[packetSize];
            int read;
            // Chunks are 128 bytes here, and the last one sends only the bytes read; a 300-byte
            // image goes as 128, 128 and 44. The total then equals BinarySize, which the stub
            // requires before it marks the image valid.
            while ((read = stream.Read(buffer, 0, packetSize)) > 0)
            {
                Assert.True(Global.commProcess.SendBinary(buffer, 0, read));
            }
            // Accepted only because the complete image made the stub's ValidImage true.
            Assert.True(Global.commProcess.SendReset(BootState.Application));

            Assert.Equal(BootState.Application, device.BootState);
            Assert.Equal(image, device.Binary);
        }

        [Fact]
        public void A_Disconnect_from_the_device_calls_the_callback()
        {
            // The stub sends a Disconnect frame unprompted. The next ask gives Unknown, and the
            // callback has run exactly once.
            device.SendDisconnect();

            Assert.Equal(BootState.Unknown, Global.commProcess.AskBootState());
            Assert.Equal(1, disconnects);
        }
    }
}
