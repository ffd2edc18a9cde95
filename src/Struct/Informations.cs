/*
 * Keeps the program's picture of the device in one object: a table of settings and one of
 * parameters, the live radio values, the firmware version and five in-use flags. Each table entry
 * is a Property whose first two numbers form its matrix address: settings use 0x01 and parameters
 * 0x02, followed by the entry's index. Callers fetch entries by enum and change them in place,
 * because the tables hold references and hand those out. The flag and version setters raise
 * PropertyChanged for bindings.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Norremex.Gpro.Struct
{
    /// <summary>
    /// Everything the program knows of the device: each setting and parameter with its matrix
    /// address, limits and scale, the live radio values, the page shown and the versions.
    /// </summary>
    public class Informations : INotifyPropertyChanged
    {
        /// <summary>
        /// Property(matrix1, matrix2, min, max, default, [beginner,] zoom, offset), raw values.
        /// </summary>
        private readonly Dictionary<SettingName, Property> settings = new Dictionary<SettingName, Property>
        {
            { SettingName.Receiver_Type,      new Property(0x01, 0x00, 0, 4, 0, 1, 0) },
            { SettingName.Binding_Mode,       new Property(0x01, 0x01, 0, 2, 0, 1, 0) },
            { SettingName.Ch_Number_Ale,      new Property(0x01, 0x02, 1, 8, 1, 1, 0) },
            { SettingName.Ch_Number_Ele,      new Property(0x01, 0x03, 1, 8, 2, 1, 0) },
            { SettingName.Ch_Number_Pit,      new Property(0x01, 0x04, 1, 8, 6, 1, 0) },
            { SettingName.Ch_Number_Rud,      new Property(0x01, 0x05, 1, 8, 4, 1, 0) },
            { SettingName.Ch_Number_Thr,      new Property(0x01, 0x06, 1, 8, 3, 1, 0) },
            { SettingName.Ch_Number_Ger,      new Property(0x01, 0x07, 1, 8, 5, 1, 0) },
            { SettingName.Ch_Number_Aux1,     new Property(0x01, 0x08, 1, 8, 7, 1, 0) },
            { SettingName.Ch_Number_Aux2,     new Property(0x01, 0x09, 1, 8, 8, 1, 0) },
            { SettingName.Mount_Type,         new Property(0x01, 0x0A, 0, 3, 0, 1, 0) },
            { SettingName.Blade_Dir,          new Property(0x01, 0x0B, 0, 1, 0, 1, 0) },
            { SettingName.Collect_High_Scale, new Property(0x01, 0x0C, 50, 150, 100, 1, 0) },
            { SettingName.Ale_High_Trim,      new Property(0x01, 0x0D, 0, 100, 50, 1, 50) },
            { SettingName.Ele_High_Trim,      new Property(0x01, 0x0E, 0, 100, 50, 1, 50) },
            { SettingName.Collect_Low_Scale,  new Property(0x01, 0x0F, 50, 150, 100, 1, 0) },
            { SettingName.Ale_Low_Trim,       new Property(0x01, 0x10, 0, 100, 50, 1, 50) },
            { SettingName.Ele_Low_Trim,       new Property(0x01, 0x11, 0, 100, 50, 1, 50) },
            { SettingName.Cyclic_Scale,       new Property(0x01, 0x12, 50, 150, 100, 1, 0) },
            { SettingName.Half_Pwm_Serov,     new Property(0x01, 0x13, 0, 1, 0, 1, 0) },
            { SettingName.Servo_Rev_Rud,      new Property(0x01, 0x14, 0, 1, 0, 1, 0) },
            { SettingName.Rud_Zero_Col,       new Property(0x01, 0x15, 0, 100, 50, 1, 50) },
            // The left limit shows as a negative angle, so its zoom is -1.
            { SettingName.Rud_Llimit,         new Property(0x01, 0x16, 50, 150, 100, -1, 0) },
            { SettingName.Rud_Rlimit,         new Property(0x01, 0x17, 50, 150, 100, 1, 0) },
            { SettingName.Governor_Mode,      new Property(0x01, 0x18, 0, 1, 0, 1, 0) },
            { SettingName.Gear_Ratio,         new Property(0x01, 0x19, 50, 200, 85, 10, 0) },
            { SettingName.Min_Thr,            new Property(0x01, 0x1A, 0, 2048, 200, 1, 0) },
            { SettingName.Max_Thr,            new Property(0x01, 0x1B, 0, 2048, 1848, 1, 0) }
        };

        /// <summary>
        /// An entry with eight numbers has a beginner value after its default, and
        /// BeginnerParameters applies it: Swash_Agility defaults to 60, but a beginner gets 40. An
        /// entry with seven numbers has no separate beginner value in this table.
        /// </summary>
        private readonly Dictionary<Param, Property> parameters = new Dictionary<Param, Property>
        {
            { Param.Swash_Style,              new Property(0x02, 0x00, 0, 2, 1, 1, 0) },
            { Param.Swash_Agility,            new Property(0x02, 0x01, 0, 100, 60, 40, 1, 0) },
            { Param.Swash_Gain,               new Property(0x02, 0x02, 0, 100, 50, 40, 1, 0) },
            { Param.Swash_Expo,               new Property(0x02, 0x03, 0, 100, 20, 40, 1, 0) },
            { Param.Swash_DeadBand,           new Property(0x02, 0x04, 0, 10, 2, 1, 0) },
            { Param.Ele_Pre_Comp,             new Property(0x02, 0x05, 0, 100, 30, 1, 0) },
            { Param.Yaw_Rate,                 new Property(0x02, 0x06, 0, 100, 60, 40, 1, 0) },
            { Param.Rud_Gain,                 new Property(0x02, 0x07, 0, 100, 50, 45, 1, 0) },
            { Param.Rud_Expo,                 new Property(0x02, 0x08, 0, 100, 20, 40, 1, 0) },
            { Param.Rud_Deadband,             new Property(0x02, 0x09, 0, 10, 2, 1, 0) },
            { Param.Rud_Acc,                  new Property(0x02, 0x0A, 0, 100, 50, 1, 0) },
            { Param.Rud_Stop_Gain_A,          new Property(0x02, 0x0B, 0, 100, 50, 1, 0) },
            { Param.Rud_Stop_Gain_B,          new Property(0x02, 0x0C, 0, 100, 50, 1, 0) },
            { Param.Rud_P_Gain,               new Property(0x02, 0x0D, 0, 100, 50, 1, 0) },
            { Param.Rud_I_Gain,               new Property(0x02, 0x0E, 0, 100, 50, 1, 0) },
            { Param.Tail_Pit_Compensation,    new Property(0x02, 0x0F, 0, 100, 0, 1, 0) },
            { Param.Tail_Cyclic_Compensation, new Property(0x02, 0x10, 0, 100, 0, 1, 0) },
            { Param.Governor_Gain,            new Property(0x02, 0x11, 0, 100, 50, 1, 0) },
            { Param.Heli_Size,                new Property(0x02, 0x12, 0, 4, 2, 1, 0) }
        };

        /// <summary>
        /// RadioProperty(zoom, offset): channels run 0 to 2048 around 1024; the sensor is 0 or 1.
        /// </summary>
        private readonly Dictionary<Radio, RadioProperty> radios = new Dictionary<Radio, RadioProperty>();

        /// <summary>
        /// These start false. SettingPage3, 4 and 8 set all five to false on load, and each setter
        /// notifies on every set, even when the value is unchanged.
        /// </summary>
        private bool ale_isInUsed, ele_isInUsed, pit_isInUsed, rud_isInUsed, thr_isInUsed;
        /// <summary>
        /// Null until AskVersion stores the device's answer, and null again after Clear.
        /// </summary>
        private byte[] fwVersion;

        public event PropertyChangedEventHandler PropertyChanged;

        public Informations()
        {
            // Ch1 to Aux1 get zoom 10.24 and offset 1024, so raw 2048 shows 100 and raw 0 shows
            // -100. The loop stops before Magnet_Detect, so it relies on that member being last in
            // Radio; a radio added after it would get no entry.
            for (var radio = Radio.Ch1; radio < Radio.Magnet_Detect; radio++)
            {
                radios.Add(radio, new RadioProperty(10.24f, 1024));
            }
            // The sensor is shown raw: with zoom 1 and offset 0, UIValue equals Value.
            radios.Add(Radio.Magnet_Detect, new RadioProperty(1, 0));
        }

        /// <summary>
        /// The page being shown, sent to the device with each radio request (see GproPage).
        /// </summary>
        public int Page { get; set; }

        /// <summary>
        /// The device's USB vendor and product id, as Windows writes it in a PnP device id.
        /// </summary>
        public string UsbID
        {
            get { return "VID_0483&PID_5740"; }
        }

        /// <summary>
        /// The version of the firmware image this program carries ("G_pro 1.0.14.bin").
        /// </summary>
        public byte[] SwVersion
        {
            // Each call returns a new array, so compare its elements with FwVersion rather than
            // the references. Changing the returned array changes nothing stored.
            get { return new byte[] { 1, 0, 14 }; }
        }

        /// <summary>
        /// The connected device's firmware version; null while none is known.
        /// </summary>
        public byte[] FwVersion
        {
            get { return fwVersion; }
            // Notifies even when the same array is set again. Bindings see only this swap, not
            // later changes made inside the array.
            set { fwVersion = value; notify("FwVersion"); }
        }

        public bool ALE_isInUsed
        {
            get { return ale_isInUsed; }
            set { ale_isInUsed = value; notify("ALE_isInUsed"); }
        }

        public bool ELE_isInUsed
        {
            get { return ele_isInUsed; }
            set { ele_isInUsed = value; notify("ELE_isInUsed"); }
        }

        public bool PIT_isInUsed
        {
            get { return pit_isInUsed; }
            set { pit_isInUsed = value; notify("PIT_isInUsed"); }
        }

        public bool RUD_isInUsed
        {
            get { return rud_isInUsed; }
            set { rud_isInUsed = value; notify("RUD_isInUsed"); }
        }

        public bool THR_isInUsed
        {
            get { return thr_isInUsed; }
            set { thr_isInUsed = value; notify("THR_isInUsed"); }
        }

        /// <summary>
        /// Returns the stored Property itself, so changes reach the table. Every SettingName member
        /// has an entry, so only a value cast from outside the enum throws KeyNotFoundException.
        /// </summary>
        public Property GetSettingProperty(SettingName name)
        {
            return settings[name];
        }

        public Property GetParameterProperty(Param name)
        {
            return parameters[name];
        }

        /// <summary>
        /// Every setting or every parameter, in the order of its enum.
        /// </summary>
        public IEnumerable<Property> GetProperties(DataType type)
        {
            // Returns the tables' live Values views, so a caller's change to an entry's Value
            // lands in the table. The order is the initializers' insertion order, and nothing in
            // this class adds or removes entries after construction.
            return type == DataType.SettingData ? settings.Values : parameters.Values;
        }

        public RadioProperty GetRadioProperty(Radio name)
        {
            return radios[name];
        }

        public ushort GetRadioValue(Radio name)
        {
            // The raw device value, before offset and zoom are applied;
            // GetRadioProperty(name).UIValue gives the scaled value.
            return radios[name].Value;
        }

        /// <summary>
        /// Sets a setting's raw value, as the device stores it.
        /// </summary>
        public void SetSettingValue(SettingName name, float value)
        {
            // Raw means before zoom: Gear_Ratio has zoom 10, so raw 125 shows as 12.5.
            settings[name].Value = value;
        }

        public void ClearSettings()
        {
            foreach (var property in settings.Values)
            {
                // Puts each setting back to its default, as the device tests check; parameters are
                // left untouched.
                property.Clear();
            }
        }

        public void BeginnerParameters()
        {
            foreach (var property in parameters.Values)
            {
                // Each parameter takes its beginner value; settings are left as they are.
                property.Beginner();
            }
        }

        /// <summary>
        /// Forgets the device that was connected.
        /// </summary>
        public void Clear()
        {
            // Only the version is forgotten; values, flags and Page keep their state. Going
            // through the property raises PropertyChanged for FwVersion.
            FwVersion = null;
        }

        private void notify(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
