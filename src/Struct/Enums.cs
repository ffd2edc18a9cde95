using System;

namespace Norremex.Gpro.Struct
{
    /// <summary>
    /// The device's settings. The setting pages parse their controls' x:Name into this enum, so
    /// each member is spelled exactly like its control.
    /// </summary>
    public enum SettingName
    {
        Receiver_Type, Binding_Mode,
        Ch_Number_Ale, Ch_Number_Ele, Ch_Number_Pit, Ch_Number_Rud, Ch_Number_Thr, Ch_Number_Ger,
        Ch_Number_Aux1, Ch_Number_Aux2,
        Mount_Type, Blade_Dir,
        Collect_High_Scale, Ale_High_Trim, Ele_High_Trim, Collect_Low_Scale, Ale_Low_Trim, Ele_Low_Trim,
        Cyclic_Scale,
        Half_Pwm_Serov, Servo_Rev_Rud, Rud_Zero_Col, Rud_Llimit, Rud_Rlimit,
        Governor_Mode, Gear_Ratio, Min_Thr, Max_Thr
    }

    /// <summary>
    /// The flight parameters; ParameterPage parses its sliders' names into this enum.
    /// </summary>
    public enum Param
    {
        Swash_Style, Swash_Agility, Swash_Gain, Swash_Expo, Swash_DeadBand, Ele_Pre_Comp,
        Yaw_Rate, Rud_Gain, Rud_Expo, Rud_Deadband, Rud_Acc, Rud_Stop_Gain_A, Rud_Stop_Gain_B,
        Rud_P_Gain, Rud_I_Gain, Tail_Pit_Compensation, Tail_Cyclic_Compensation,
        Governor_Gain, Heli_Size
    }

    /// <summary>
    /// Live receiver values, in the order the device reports them: the raw channels 1 to 8, the
    /// functions they are mapped to, and the governor's magnet sensor.
    /// </summary>
    public enum Radio
    {
        Ch1, Ch2, Ch3, Ch4, Ch5, Ch6, Ch7, Ch8,
        Pit, Rud, Thr, Aux1, Magnet_Detect
    }

    /// <summary>
    /// The page number sent to the device with every radio request. Setup step N is 2 * N.
    /// </summary>
    public enum GproPage
    {
        Setting0 = 0, Setting1 = 2, Setting2 = 4, Setting3 = 6, Setting4 = 8,
        Setting5 = 10, Setting6 = 12, Setting7 = 14, Setting8 = 16,
        Param = 18
    }

    public enum DataType
    {
        SettingData, ParameterData
    }

    [Flags]
    public enum FileRecoveryState
    {
        Success = 0,
        FileFormatFailed = 1,
        UnSupportedVersion = 2
    }
}
