// Frame, both ways: 0xA5, command byte (Command), payload length (0-255), payload, checksum (the
// low byte of command + length + every payload byte). A reply carries its request's command.
// Numbers are BitConverter's (little-endian); a value record is matrix1, matrix2, float (6 bytes).
// Requests and their reply payloads:
//   AskBootState    -                      -> BootState byte
//   Reset           target BootState byte  -> 1 accepted, 0 refused
//   AskVersion      -                      -> 3 version bytes
//   AskSettings     matrix pairs           -> one float a pair, in order (AskParameters the same)
//   UpdateSetting   value records          -> 1 stored, 0 refused (UpdateParameter the same)
//   AskRadios       page byte              -> one ushort a Radio, in enum order
//   SetPassword     int PIN                -> 1 / 0
//   SetBinarySize   int size               -> 1 / 0
//   AskPacketSize   -                      -> ushort packet size
//   SendBinary      image bytes            -> 1 / 0
//   Disconnect      sent by the device, unasked, with no payload
using System;
using System.Collections.Generic;
using System.Linq;
using Norremex.Gpro.Struct;

namespace Norremex.Communication
{
    /// <summary>
    /// The device's requests, one request and its reply a call. A call gives false, null or
    /// Unknown when no valid reply comes in time.
    /// </summary>
    public class CommunicationProcess
    {
        private readonly Communicator comm;

        public CommunicationProcess(Communicator comm)
        {
            this.comm = comm;
        }

        public BootState AskBootState()
        {
            var reply = comm.Request(Command.AskBootState, new byte[0]);
            if (reply == null || reply.Length != 1 || reply[0] > (byte)BootState.Application)
            {
                return BootState.Unknown;
            }
            return (BootState)reply[0];
        }

        /// <summary>
        /// True when the device accepts the reset; it then restarts, so the port is closed.
        /// </summary>
        public bool? SendReset(BootState target)
        {
            var reply = comm.Request(Command.Reset, new byte[] { (byte)target });
            if (reply == null || reply.Length != 1)
            {
                return null;
            }
            if (reply[0] != 1)
            {
                return false;
            }
            comm.Close();
            return true;
        }

        public bool AskVersion()
        {
            var reply = comm.Request(Command.AskVersion, new byte[0]);
            if (reply == null || reply.Length != 3)
            {
                return false;
            }
            Global.Informations.FwVersion = reply;
            return true;
        }

        public bool AskSettings()
        {
            return askValues(Command.AskSettings, Global.Informations.GetProperties(DataType.SettingData).ToArray());
        }

        public bool AskParameters()
        {
            return askValues(Command.AskParameters, Global.Informations.GetProperties(DataType.ParameterData).ToArray());
        }

        public bool UpdateSetting(SettingName name)
        {
            return Update(Command.UpdateSetting, Records(new[] { Global.Informations.GetSettingProperty(name) }));
        }

        public bool UpdateParameter(Param name)
        {
            return Update(Command.UpdateParameter, Records(new[] { Global.Informations.GetParameterProperty(name) }));
        }

        public bool UpdateSettings()
        {
            return Update(Command.UpdateSetting, Records(Global.Informations.GetProperties(DataType.SettingData)));
        }

        public bool UpdateParameters()
        {
            return Update(Command.UpdateParameter, Records(Global.Informations.GetProperties(DataType.ParameterData)));
        }

        /// <summary>
        /// Sends a raw request whose reply is 1 when the device takes it.
        /// </summary>
        public bool Update(Command command, byte[] payload)
        {
            var reply = comm.Request(command, payload);
            return reply != null && reply.Length == 1 && reply[0] == 1;
        }

        /// <summary>
        /// Sends the page being shown and reads every radio value.
        /// </summary>
        public bool AskRadios()
        {
            var radios = (Radio[])Enum.GetValues(typeof(Radio));
            var reply = comm.Request(Command.AskRadios, new byte[] { (byte)Global.Informations.Page });
            if (reply == null || reply.Length != 2 * radios.Length)
            {
                return false;
            }
            foreach (var radio in radios)
            {
                Global.Informations.GetRadioProperty(radio).Value = BitConverter.ToUInt16(reply, 2 * (int)radio);
            }
            return true;
        }

        public bool SetPassword(int pin)
        {
            return Update(Command.SetPassword, BitConverter.GetBytes(pin));
        }

        public bool SetBinarySize(int size)
        {
            return Update(Command.SetBinarySize, BitConverter.GetBytes(size));
        }

        /// <summary>
        /// The most image bytes the device takes in one SendBinary; 0 without a reply.
        /// </summary>
        public int AskPacketSize()
        {
            var reply = comm.Request(Command.AskPacketSize, new byte[0]);
            if (reply == null || reply.Length != 2)
            {
                return 0;
            }
            return BitConverter.ToUInt16(reply, 0);
        }

        public bool SendBinary(byte[] data, int offset, int count)
        {
            var payload = new byte[count];
            Array.Copy(data, offset, payload, 0, count);
            return Update(Command.SendBinary, payload);
        }

        private bool askValues(Command command, Property[] properties)
        {
            var reply = comm.Request(command, properties.SelectMany(p => p.matrix).ToArray());
            if (reply == null || reply.Length != 4 * properties.Length)
            {
                return false;
            }
            for (var i = 0; i < properties.Length; i++)
            {
                properties[i].Value = BitConverter.ToSingle(reply, 4 * i);
            }
            return true;
        }

        /// <summary>
        /// One value record a property: matrix1, matrix2 and the raw Value as a float.
        /// </summary>
        internal static byte[] Records(IEnumerable<Property> properties)
        {
            var payload = new List<byte>();
            foreach (var property in properties)
            {
                payload.AddRange(property.matrix);
                payload.AddRange(BitConverter.GetBytes(property.Value));
            }
            return payload.ToArray();
        }
    }
}
