// A stand-in for the Gpro device, not the device itself: it sits at the other end of a serial
// port, keeps the state below and answers every request of CommunicationProcess from it.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using Norremex.Communication;
using Norremex.Gpro.Struct;

namespace Norremex.Stubs
{
    public class GproDevice : IDisposable
    {
        public const ushort PacketSize = 128;

        /// <summary>
        /// Setting and parameter values by matrix address (matrix1 * 256 + matrix2).
        /// </summary>
        public readonly Dictionary<int, float> Settings = new Dictionary<int, float>();
        public readonly Dictionary<int, float> Parameters = new Dictionary<int, float>();
        public readonly ushort[] Radios = new ushort[Enum.GetValues(typeof(Radio)).Length];
        public readonly List<byte> Binary = new List<byte>();
        public BootState BootState = BootState.Application;
        public byte[] FwVersion = { 1, 0, 12 };
        public bool ValidImage = true;
        public int Page = -1;
        public int Pin = -1;
        public int BinarySize;
        /// <summary>
        /// While true the device reads requests and answers none.
        /// </summary>
        public bool Silent;

        private readonly SerialPort port;
        private readonly Thread thread;
        private volatile bool running = true;

        public GproDevice(string portName)
        {
            port = new SerialPort(portName, Communicator.BaudRate) { ReadTimeout = 100 };
            port.Open();
            thread = new Thread(run) { IsBackground = true };
            thread.Start();
        }

        public void SendDisconnect()
        {
            var frame = Communicator.BuildFrame(Command.Disconnect, new byte[0]);
            port.Write(frame, 0, frame.Length);
        }

        public void Dispose()
        {
            running = false;
            thread.Join();
            port.Close();
        }

        private void run()
        {
            while (running)
            {
                try
                {
                    Command command;
                    var request = Communicator.ReadFrame(port.ReadByte, out command);
                    var reply = answer(command, request);
                    if (reply != null && !Silent)
                    {
                        var frame = Communicator.BuildFrame(command, reply);
                        port.Write(frame, 0, frame.Length);
                    }
                }
                catch (TimeoutException)
                {
                }
            }
        }

        private byte[] answer(Command command, byte[] request)
        {
            switch (command)
            {
                case Command.AskBootState:
                    return new[] { (byte)BootState };
                case Command.Reset:
                    var target = (BootState)request[0];
                    if (target == BootState.Application && !ValidImage) return new byte[] { 0 };
                    BootState = target;
                    return new byte[] { 1 };
                case Command.AskVersion:
                    return FwVersion;
                case Command.AskSettings:
                    return read(Settings, request);
                case Command.AskParameters:
                    return read(Parameters, request);
                case Command.UpdateSetting:
                    return write(Settings, request);
                case Command.UpdateParameter:
                    return write(Parameters, request);
                case Command.AskRadios:
                    Page = request[0];
                    return Radios.SelectMany(BitConverter.GetBytes).ToArray();
                case Command.SetPassword:
                    Pin = BitConverter.ToInt32(request, 0);
                    return new byte[] { 1 };
                case Command.SetBinarySize:
                    if (BootState != BootState.BootLoader) return new byte[] { 0 };
                    BinarySize = BitConverter.ToInt32(request, 0);
                    Binary.Clear();
                    ValidImage = false;
                    return new byte[] { 1 };
                case Command.AskPacketSize:
                    return BitConverter.GetBytes(PacketSize);
                case Command.SendBinary:
                    if (BootState != BootState.BootLoader || Binary.Count + request.Length > BinarySize) return new byte[] { 0 };
                    Binary.AddRange(request);
                    ValidImage = Binary.Count == BinarySize;
                    return new byte[] { 1 };
            }
            return null;
        }

        /// <summary>
        /// One float an address asked; an address never written is refused with no values.
        /// </summary>
        private static byte[] read(Dictionary<int, float> values, byte[] addresses)
        {
            var reply = new List<byte>();
            for (var i = 0; i < addresses.Length; i += 2)
            {
                float value;
                if (!values.TryGetValue(addresses[i] * 256 + addresses[i + 1], out value)) return new byte[0];
                reply.AddRange(BitConverter.GetBytes(value));
            }
            return reply.ToArray();
        }

        private static byte[] write(Dictionary<int, float> values, byte[] records)
        {
            for (var i = 0; i < records.Length; i += 6)
            {
                values[records[i] * 256 + records[i + 1]] = BitConverter.ToSingle(records, i + 2);
            }
            return new byte[] { 1 };
        }
    }
}
