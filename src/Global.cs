using System;
using System.Collections.Generic;
using System.Linq;
using Norremex.Communication;
using Norremex.Gpro.Struct;

namespace Norremex
{
    /// <summary>
    /// State shared by every window and page. This half holds no WPF type, so the tests compile it.
    /// </summary>
    static partial class Global
    {
        public static Informations Informations = new Informations();

        /// <summary>
        /// Null until a device's port is open.
        /// </summary>
        public static CommunicationProcess commProcess;

        /// <summary>
        /// Settings and parameter files: the DataType byte, the program's SwVersion (3 bytes),
        /// then the value record of each property, as the device is sent them (matrix1, matrix2
        /// and the raw Value as a BitConverter float).
        /// </summary>
        private const int HeaderSize = 4;
        private const int RecordSize = 6;

        public static byte[] BackupDatas(DataType type)
        {
            var header = new byte[] { (byte)type }.Concat(Informations.SwVersion);
            return header.Concat(CommunicationProcess.Records(Informations.GetProperties(type))).ToArray();
        }

        /// <summary>
        /// Changes no value unless the whole file is of this type and version and every record
        /// names a different property of it.
        /// </summary>
        public static FileRecoveryState RecoverDatas(DataType type, byte[] data)
        {
            var properties = Informations.GetProperties(type).ToArray();
            var state = FileRecoveryState.Success;
            if (data.Length > 1 && data[1] != Informations.SwVersion[0])
            {
                state |= FileRecoveryState.UnSupportedVersion;
            }
            if (data.Length != HeaderSize + RecordSize * properties.Length || data[0] != (byte)type)
            {
                return state | FileRecoveryState.FileFormatFailed;
            }
            var values = new Dictionary<Property, float>();
            for (var offset = HeaderSize; offset < data.Length; offset += RecordSize)
            {
                var property = properties.FirstOrDefault(p => p.matrix[0] == data[offset] && p.matrix[1] == data[offset + 1]);
                if (property == null || values.ContainsKey(property))
                {
                    return state | FileRecoveryState.FileFormatFailed;
                }
                values.Add(property, BitConverter.ToSingle(data, offset + 2));
            }
            if (state != FileRecoveryState.Success)
            {
                return state;
            }
            foreach (var pair in values)
            {
                pair.Key.Value = pair.Value;
            }
            return state;
        }
    }
}
