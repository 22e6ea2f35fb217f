/*
 * Holds serial-port settings as a mutable object and converts them to and from COMPortStruct, the
 * struct type brought in from LibraryCStruct, copying all six fields one-to-one in each direction.
 * The public constructor fills defaults: an empty port name, 115200 baud, no parity, 8 data bits,
 * one stop bit and no flow control. ToString joins the fields into one tagged line.
 */
using System;
using static Custom.CalriNo.LibraryCStruct;

namespace Custom.CalriNo
{
    public class COMPort
    {
        //功能描述:	返回串口名
        public string                          Port          { get; set; }            //返回串口名
        public Com_Settings_Baudrate           Baudrate      { get; set; }            //返回波特率
        public Com_Settings_Parity             Parity        { get; set; }            //返回校验位
        public Com_Settings_NBits              NBits         { get; set; }            //返回数据位
        public Com_Settings_StopBits           StopBits      { get; set; }            //返回停止位
        public Com_Settings_FlowControl        FlowControl   { get; set; }            //返回流控
        public COMPort()
        {
            Port          = "";
            Baudrate      = Com_Settings_Baudrate.COM_SETT_BAUDRATE_115200;
            Parity        = Com_Settings_Parity.COM_SETT_PARITY_NONE;
            NBits         = Com_Settings_NBits.COM_SETT_NBITS_8;
            StopBits      = Com_Settings_StopBits.COM_SETT_STOPBITS_1;
            FlowControl   = Com_Settings_FlowControl.COM_SETT_FLOW_CONTROL_NONE;
        }
        /// <summary>
        /// Copies every field straight from the struct with no range check, so an enum value
        /// outside the defined members is kept as it is.
        /// </summary>
        internal COMPort(COMPortStruct comPortStruct)
        {
            Port          = comPortStruct.cCOMPort ;
            Baudrate      = comPortStruct.cBaudrate;
            Parity        = comPortStruct.cParity;
            NBits         = comPortStruct.cNBits;
            StopBits      = comPortStruct.cStopBits;
            FlowControl   = comPortStruct.cFlowControl;
        }
        /// <summary>
        /// Mirrors the internal constructor field for field, so a struct built here and read back
        /// yields the same property values.
        /// </summary>
        internal COMPortStruct ToCOMPortStruct()
        {
            return new COMPortStruct()
            {
                cCOMPort        = this.Port,
                cBaudrate       = this.Baudrate,
                cParity         = this.Parity,
                cNBits          = this.NBits,
                cStopBits       = this.StopBits,
                cFlowControl    = this.FlowControl,
            };
        }
        public override string ToString()
        {
            string str = "";
            // Each tag runs straight into its value with no separator, for example
            // "<Port>:COM3<Baudrate>:COM_SETT_BAUDRATE_115200", and an undefined enum value prints
            // as its number.
            str = "<Port>:" + Port +
                  "<Baudrate>:" + Baudrate.ToString() +
                  "<Parity>:" + Parity.ToString() +
                  "<NBits>:" + NBits.ToString() +
                  "<StopBits>:" + StopBits.ToString() +
                  "<FlowControl>:" + FlowControl.ToString();
            return str;
        }

        /// <summary>
        /// Each member's value is the rate in bits per second, except AUTO, which is zero.
        /// </summary>
        public enum Com_Settings_Baudrate : UInt32
        {
            COM_SETT_BAUDRATE_AUTO = 0,
            COM_SETT_BAUDRATE_1200 = 1200,
            COM_SETT_BAUDRATE_2400 = 2400,
            COM_SETT_BAUDRATE_4800 = 4800,
            COM_SETT_BAUDRATE_9600 = 9600,
            COM_SETT_BAUDRATE_19200 = 19200,
            COM_SETT_BAUDRATE_38400 = 38400,
            COM_SETT_BAUDRATE_57600 = 57600,
            COM_SETT_BAUDRATE_115200 = 115200
        }

        public enum Com_Settings_Parity : byte
        {
            COM_SETT_PARITY_NONE = 0,
            COM_SETT_PARITY_ODD = 1,
            COM_SETT_PARITY_EVEN = 2
        }

        public enum Com_Settings_NBits : byte
        {
            /// <summary>
            /// Values equal the data-bit count.
            /// </summary>
            COM_SETT_NBITS_8 = 8,
            COM_SETT_NBITS_7 = 7
        }

        public enum Com_Settings_StopBits : byte
        {
            /// <summary>
            /// One stop bit is stored as 0 while two is stored as 2, so the numeric value is not
            /// the stop-bit count.
            /// </summary>
            COM_SETT_STOPBITS_1 = 0,
            COM_SETT_STOPBITS_2 = 2
        }

        public enum Com_Settings_FlowControl : byte
        {
            COM_SETT_FLOW_CONTROL_NONE = 0,
            COM_SETT_FLOW_CONTROL_HW = 1,
            COM_SETT_FLOW_CONTROL_XONXOFF = 2
        }
    }
}
