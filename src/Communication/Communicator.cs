/*
 * Owns the device's serial port behind one lock: Open creates the port at 115200 baud and, on
 * Windows, a WMI watcher for removed serial ports, and Close disposes both. Request writes a frame
 * from BuildFrame, then reads frames through ReadFrame until one carries its command, a Disconnect
 * arrives, or its deadline passes. portLock is held across the write and the reads, so concurrent
 * requests cannot take each other's replies. Before a successful Open, Request returns null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Management;
using Norremex.Handler;

namespace Norremex.Communication
{
    /// <summary>
    /// A serial port found for the device.
    /// </summary>
    public class SerialDevice
    {
        public SerialDevice(string portName)
        {
            PortName = portName;
        }

        public string PortName { get; private set; }
    }

    /// <summary>
    /// The device's serial port: it sends a request frame and waits for the reply frame (the frame
    /// layout is at the top of CommunicationProcess.cs).
    /// </summary>
    public class Communicator
    {
        public const int BaudRate = 115200;
        /// <summary>
        /// How long a request waits for its reply, in milliseconds.
        /// </summary>
        public const int Timeout = 500;
        private const byte Sync = 0xA5;

        private readonly object portLock = new object();
        private readonly string portName;
        private readonly DisconnectHandler onDeviceDisconnect;
        /// <summary>
        /// Called on the WMI watcher's thread, not under portLock, when this port's
        /// Win32_SerialPort instance is deleted.
        /// </summary>
        private readonly EventArrivedEventHandler onDeviceRemoved;
        private SerialPort port;
        private ManagementEventWatcher watcher;

        public Communicator(string portName, DisconnectHandler onDeviceDisconnect, EventArrivedEventHandler onDeviceRemoved)
        {
            this.portName = portName;
            this.onDeviceDisconnect = onDeviceDisconnect;
            this.onDeviceRemoved = onDeviceRemoved;
        }

        /// <summary>
        /// The serial ports whose PnP device id holds usbId, through WMI; none where WMI is missing.
        /// </summary>
        public static SerialDevice[] findSerialDevices(string usbId)
        {
            // WMI exists only on Windows, so elsewhere no port is reported instead of the query
            // failing.
            if (!OperatingSystem.IsWindows())
            {
                return new SerialDevice[0];
            }
            var devices = new List<SerialDevice>();
            using (var searcher = new ManagementObjectSearcher("SELECT DeviceID, PNPDeviceID FROM Win32_SerialPort"))
            {
                foreach (var port in searcher.Get())
                {
                    // A containment test in any letter case; the result keeps DeviceID, the port
                    // name later passed to Open.
                    if (Convert.ToString(port["PNPDeviceID"]).IndexOf(usbId, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        devices.Add(new SerialDevice(Convert.ToString(port["DeviceID"])));
                    }
                }
            }
            return devices.ToArray();
        }

        public bool Open()
        {
            lock (portLock)
            {
                try
                {
                    // A new port on every Open; these timeouts bound each single write and
                    // ReadByte, apart from Request's own deadline.
                    port = new SerialPort(portName, BaudRate) { ReadTimeout = Timeout, WriteTimeout = Timeout };
                    port.Open();
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is InvalidOperationException)
                {
                    port = null;
                    return false;
                }
                if (OperatingSystem.IsWindows())
                {
                    // WMI is polled every second for deleted serial ports; portRemoved keeps only
                    // this port's removal.
                    watcher = new ManagementEventWatcher(new WqlEventQuery("__InstanceDeletionEvent",
                        TimeSpan.FromSeconds(1), "TargetInstance ISA 'Win32_SerialPort'"));
                    watcher.EventArrived += portRemoved;
                    watcher.Start();
                }
                return true;
            }
        }

        public void Close()
        {
            lock (portLock)
            {
                if (watcher != null && OperatingSystem.IsWindows())
                {
                    watcher.Stop();
                    watcher.Dispose();
                }
                // Fields go null even when nothing was open, so Close can run twice, and a later
                // Request returns null until Open.
                watcher = null;
                if (port != null)
                {
                    port.Close();
                }
                port = null;
            }
        }

        /// <summary>
        /// Sends one request and returns the payload of its reply, or null when no valid reply
        /// comes in time. A Disconnect frame read meanwhile calls onDeviceDisconnect.
        /// </summary>
        public byte[] Request(Command command, byte[] payload)
        {
            lock (portLock)
            {
                if (port == null)
                {
                    return null;
                }
                // One deadline for the whole request: started at tick 10000, a byte read after
                // 10500 throws TimeoutException even while bytes keep arriving. A read begun just
                // before then may still block for the 500 ms ReadTimeout.
                var deadline = Environment.TickCount64 + Timeout;
                try
                {
                    var frame = BuildFrame(command, payload);
                    port.Write(frame, 0, frame.Length);
                    while (true)
                    {
                        Command replyCommand;
                        var reply = ReadFrame(() =>
                        {
                            if (Environment.TickCount64 > deadline) throw new TimeoutException();
                            return port.ReadByte();
                        }, out replyCommand);
                        // A Disconnect frame ends the request at once; the callback runs on this
                        // thread with portLock still held.
                        if (replyCommand == Command.Disconnect)
                        {
                            onDeviceDisconnect();
                            return null;
                        }
                        // Valid frames with another command, such as a late reply to an earlier
                        // timed-out request, are skipped until the deadline.
                        if (replyCommand == command)
                        {
                            return reply;
                        }
                    }
                }
                catch (Exception e) when (e is TimeoutException || e is IOException || e is InvalidOperationException)
                {
                    // Timeouts and a lost or closed port all give null, the same as no reply.
                    return null;
                }
            }
        }

        internal static byte[] BuildFrame(Command command, byte[] payload)
        {
            // Four bytes wrap the payload; e.g. Reset with payload {1} becomes A5 02 01 01 04, the
            // checksum being 2 + 1 + 1.
            var frame = new byte[payload.Length + 4];
            frame[0] = Sync;
            frame[1] = (byte)command;
            frame[2] = (byte)payload.Length;
            payload.CopyTo(frame, 3);
            frame[frame.Length - 1] = checksum((byte)command, payload);
            return frame;
        }

        /// <summary>
        /// Reads bytes until a whole frame with a right checksum has come, and returns its payload.
        /// </summary>
        internal static byte[] ReadFrame(Func<int> readByte, out Command command)
        {
            while (true)
            {
                // Bytes before a sync byte are dropped, so stray noise is passed over.
                if (readByte() != Sync) continue;
                var commandByte = (byte)readByte();
                var payload = new byte[readByte()];
                for (var i = 0; i < payload.Length; i++)
                {
                    payload[i] = (byte)readByte();
                }
                // A bad checksum drops the whole frame and the scan restarts at the next sync
                // byte; only an exception from readByte ends the loop without a frame.
                if (readByte() == checksum(commandByte, payload))
                {
                    command = (Command)commandByte;
                    return payload;
                }
            }
        }

        private static byte checksum(byte command, byte[] payload)
        {
            // The sum runs in int and only its low byte is kept: command 0x10 with payload {0xFF,
            // 0x02} gives 16 + 2 + 255 + 2 = 275, sent as 19.
            var sum = command + payload.Length;
            foreach (var b in payload) sum += b;
            return (byte)sum;
        }

        private void portRemoved(object sender, EventArrivedEventArgs e)
        {
            if (!OperatingSystem.IsWindows()) return;
            var target = (ManagementBaseObject)e.NewEvent["TargetInstance"];
            if (portName.Equals(Convert.ToString(target["DeviceID"]), StringComparison.OrdinalIgnoreCase))
            {
                onDeviceRemoved(sender, e);
            }
        }
    }
}
