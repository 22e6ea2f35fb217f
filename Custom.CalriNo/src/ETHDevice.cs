/*
 * Holds one network device's IP address, port, MAC address and name, and converts it to and from
 * LibraryCStruct.ETHDeviceStruct field for field.
 */
namespace Custom.CalriNo
{
    public class ETHDevice
    {
        public string IPAddress { get; set; }
        public uint IPPort { get; set; }
        /// <summary>
        /// Internal setters mean code outside this assembly gets these values only through the
        /// struct-based constructor.
        /// </summary>
        public string MACAddress { get; internal set; }
        public string DeviceName { get; internal set; }

        public ETHDevice()
        {
            this.IPAddress = "";
            // Fields start as empty strings rather than null, and the port defaults to 9100.
            this.IPPort = 9100;
            this.MACAddress = "";
            this.DeviceName = "";
        }

        internal ETHDevice(LibraryCStruct.ETHDeviceStruct ethDeviceStruct)
        {
            this.IPAddress = ethDeviceStruct.cIPAddress;
            this.IPPort = ethDeviceStruct.dwIPPort;
            this.MACAddress = ethDeviceStruct.cMACAddress;
            this.DeviceName = ethDeviceStruct.cDeviceName;
        }

        internal LibraryCStruct.ETHDeviceStruct ToETHDeviceStruct()
        {
            // Mirrors the struct constructor, so a round trip keeps all four values.
            return new LibraryCStruct.ETHDeviceStruct() { cIPAddress = this.IPAddress, dwIPPort = this.IPPort, cMACAddress = this.MACAddress, cDeviceName = this.DeviceName };
        }

        public override string ToString()
        {
            return $"<IPAddress>:{this.IPAddress}<IPPort>:{this.IPPort.ToString()}<MACAddress>:{this.MACAddress}<DeviceName>:{this.DeviceName}";
        }
    }
}
