using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32.SafeHandles;
namespace Custom.CalriNo
{
	/// <summary>
	/// Managed front end over LibraryC. Almost every public method requires InitLibrary first, and
	/// every non-success result code becomes a CalriNoWrapException.
	/// </summary>
	public class CalriNoWrap
	{
		private LibraryC llLibrary;
		private bool libraryInitialized;
		private RegistryKeys regKeys;
		private uint uiSettings;
		private string lfolder;
		private CcwLogVerbosity lverbosity;
		/// <summary>
		/// The version is read once from this assembly's metadata and shared by all instances.
		/// </summary>
		private static string apiVersion = Assembly.GetExecutingAssembly().
			GetName().Version.ToString();
		public enum CcwLogVerbosity : byte
		{
			CCW_LOG_DISABLED = 0,				/// <summary>Expression:DISABLED (0).</summary>
			CCW_LOG_FATAL = 0x01,				/// <summary>Expression:FATAL (1).</summary>
			CCW_LOG_ERROR = 0x02,				/// <summary>Message Type:ERROR (2).</summary>
			CCW_LOG_WARNING = 0x03,				/// <summary>Message Type:WARNING (3).</summary>
			CCW_LOG_INFO = 0x04,				/// <summary>Message Type:INFO (4).</summary>
			CCW_LOG_FUNCTIONS = 0x05,			/// <summary>Message Type:FUNCTIONS (5).</summary>
			CCW_LOG_DEBUG = 0x06,				/// <summary>Message Type:DEBUG (6).</summary>
			CCW_LOG_DEEP_DEBUG = 0x07			/// <summary>Message Type:DEEP-DEBUG (7).</summary>
		};
		public enum OpenDeviceMode : byte
		{
			TXRX = 0x01,                                    /// <summary>Device Opened for Transmission and Reception (0x01)</summary>
			STS = 0x02,                                     /// <summary>Device Opened for Status only (0x02)</summary>
			TXRX_STS = 0x03                                 /// <summary>Device Opened for both Transmission/Reception and Status (0x03)</summary>
		};
        /// <summary> The class constructor.</summary>
        public CalriNoWrap()
        {
	        this.llLibrary = new LibraryC();
	        // Logging starts disabled unless the registry sets a verbosity, and no log folder is
	        // set unless the registry gives one.
	        this.InitVerbosity(CcwLogVerbosity.CCW_LOG_DISABLED, null);
        }
        /// <summary> The class constructor.</summary>
        /// <param name="logVerbosity"> The verbosity level for the library log.</param>
        /// <param name="strLogFolderPath"> The folder path to the library log.</param>
        public CalriNoWrap(CcwLogVerbosity logVerbosity, string strLogFolderPath)
		{
			this.llLibrary = new LibraryC();
			// Verbosity and folder are set after LibraryC is created, so a LibraryC failure leaves
			// logging unconfigured.
			this.InitVerbosity(logVerbosity, strLogFolderPath);
		}
		/// <summary>The class destructor.</summary>
		~CalriNoWrap()
		{
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "Begin");
			// se la libreria non è stata ancora de-inizializzata, è necessario richiamare DeInitLibrary
			if (this.libraryInitialized)
			{
				uint idresult = this.llLibrary.DeInitLibrary();
				// An exception thrown on the finalizer thread would end the process, so a failed
				// de-initialization is only logged here.
				if (!CalriNoWrapException.IsSuccess(idresult))
				{
					Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("DeInitLibrary failed:{0:X8}", idresult));
				}
				this.libraryInitialized = false;
			}
			else
			{
				Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, "Library not initialized");
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "End");
		}
		private void InitVerbosity(CcwLogVerbosity logverb, string strLogFolder)
		{
			this.lverbosity = logverb;
			this.lfolder = strLogFolder;
			// This local starts from the constructor's level and may be replaced by the registry.
			// Only Log.BLogVerbosity gets the result. this.lverbosity keeps the caller's value,
			// and that is what InitLibrary later passes to the C library.
			int lverbosity = (byte)this.lverbosity;
			// vediamo se riusciamo a leggere il registro
            this.regKeys = new RegistryKeys();
            // Registry values override the constructor arguments. Each key is applied only when it
            // was actually read (not null), so a partly filled registry overrides only those
            // settings.
            this.regKeys.RegistryKeysRead();
            if (this.regKeys.ReadSomething)
            {
                if (this.regKeys.RegKeySettings != null)
                {
	                this.uiSettings = (uint)this.regKeys.RegKeySettings;
                }
                if (this.regKeys.RegKeyVerbosity != null)
                {
                    lverbosity = (int)this.regKeys.RegKeyVerbosity;
                }
                if (this.regKeys.RegKeyLogPath != null)
                {
                    // The registry log path replaces this.lfolder itself, so it also reaches the C
                    // library through InitLibrary, not just the managed log.
                    this.lfolder = this.regKeys.RegKeyLogPath;
                }
            }
			// la verbosity della libreria è su 4 bit
			int newverbosity = lverbosity & 0x0F;
			if (newverbosity < 0)
			{
				// non dovrebbe mai succedere
				newverbosity = Log.VERBOSITY_OFF;
			}
			if (newverbosity > Log.VERBOSITY_MAX)
			{
				// non dovrebbe mai succedere
				newverbosity = Log.VERBOSITY_MAX;
			}
			Log.BLogVerbosity = (byte) newverbosity;
			// proviamo a settare il percorso della cartella log se il path non è vuoto
			if (!string.IsNullOrEmpty(this.lfolder) )
			{
				Log.LogFolder = this.lfolder;
			}
		}
		/// <summary>Initialize library.
		/// This routine should be called first by any application.</summary>
		public void InitLibrary() // all'inizio di ogni applicazione questa funzione va chiamata almeno una volta
		{
			uint idresult = 0;
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "Begin");
			// se la libreria è già stata inizializzata, non c'e nulla da fare
			if (this.libraryInitialized)
			{
				// A second call returns here without reaching the C library and without writing
				// the "End" log line.
				return;
			}
			idresult = this.llLibrary.InitLibrary(this.lverbosity, this.lfolder);
			// Only a result of exactly 0 marks the library as initialized. A non-zero code that
			// IsSuccess still accepts neither throws nor sets the flag, so a later InitLibrary
			// call will try again.
			if (idresult == 0)
			{
				object signatureValue = new uint();
				// The signature read from the C library must equal the one this wrapper was built
				// for. On a mismatch the C library is de-initialized again and the exception leaves
				// libraryInitialized false, so every later call fails with ERR_LIBRARY_NOTINIZIALIZED.
				this.llLibrary.GetVariable(0u, "library_signature_id", ref signatureValue);
				uint sessionLibrarySignID = (uint)signatureValue;
				// X8 pads to eight hex digits, so a signature of 0x1A2B is logged as 00001A2B.
				Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("Library SignID:{0:X8}", sessionLibrarySignID));
				Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("Current SignID:{0:X8}", LibrarySignID.CURRENT_LIBRARY_SIGNATURE_ID));
				if (sessionLibrarySignID != LibrarySignID.CURRENT_LIBRARY_SIGNATURE_ID)
				{
					this.llLibrary.DeInitLibrary();
					throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.ERR_LIBRARY_INCOMPATIBLE_DLL);
				}
				// inizializzazione avvenuta
				this.libraryInitialized = true;
			}
			else
			{
				if (!CalriNoWrapException.IsSuccess(idresult))
				{
					throw new CalriNoWrapException(idresult);
				}
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "End");
		}
        /// <summary>De-Initialize library.
        /// This routine should be called last by any application.</summary>
        public void DeInitLibrary()
		{
			uint idresult = 0;
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "Begin");
			// se la libreria non è stata inizializzata, non c'e nulla da fare
			if (!this.libraryInitialized)
			{
				// Calling this when not initialized, or calling it twice, does nothing.
				return;
			}
			idresult = this.llLibrary.DeInitLibrary();
			// As in InitLibrary, only exactly 0 clears the flag. Other success codes keep the
			// wrapper treating the library as initialized.
			if (idresult == 0)
			{
				this.libraryInitialized = false;
			}
			else
			{
				if (!CalriNoWrapException.IsSuccess(idresult))
				{
					throw new CalriNoWrapException(idresult);
				}
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "End");
		}
        /// <summary> Get the APIWrap version.</summary>
        /// <returns> The APIWrap version (string).</returns>
        public string GetAPIVersion()
        {
	        Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "Begin");
	        Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("API rel {0}", apiVersion));
	        Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "End");
	        return apiVersion;
        }
        /// <summary> Get the API version of the C-library (the library must be inizialized first).</summary>
        /// <returns> The API version of the C-library (string).</returns>
        public string GetAPIVersionHwLibrary()
		{
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "Begin");
			// Every method that reaches the C library checks this flag first.
			if (!this.libraryInitialized)
			{
				// Needs an initialized library. The version string is logged and returned only
				// when the call succeeds.
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.ERR_LIBRARY_NOTINIZIALIZED);
			}
			String strmin_hw = "";
			uint outresult = this.llLibrary.GetAPIVersion(out strmin_hw);
			if (!CalriNoWrapException.IsSuccess(outresult))
			{
				Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, "Impossible to get C library release");
				throw new CalriNoWrapException(outresult);
			}
			else
			{
				Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("Down level library (C-library) release: {0}", strmin_hw));
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("API rel for hardware library (C-library) {0}", strmin_hw));
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "End");
			return strmin_hw;
		}
		/// <summary>Read the library variable <paramref name="var"/> from device <paramref name="device"/>.</summary>
		/// <param name="device">
		/// <para>Must be:</para>
		/// <list type="bullet">
		/// <item>null for general library variables:
		/// <para><see cref="LibraryVariables"/></para>
		/// </item>
		/// <item>end device reference for device variables.</item>
		/// </list>
		/// </param>
		/// <param name="var">Variable name (string).</param>
		/// <returns>The value of the variable.</returns>
		public object GetVariable(FendaTecWndDevice device, String var)
		{
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "Begin");
			if (!this.libraryInitialized)
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.ERR_LIBRARY_NOTINIZIALIZED);
			}
			// A null device reads the general library variables (ID 0), as in InitLibrary.
			uint deviceID = 0;
			if (device != null)
			{
				try
				{
					deviceID = device.deviceID;
				}
				// NB: device non nullo ma oggetto C# non inizializzato, posso avere un exception
				catch (Exception)
				{
					throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.ERR_LIBRARY_NOTINIZIALIZED);
				}
			}
			object value = null;
			uint outresult = this.llLibrary.GetVariable(deviceID, var, ref value);
			if (!CalriNoWrapException.IsSuccess(outresult))
			{
				throw new CalriNoWrapException(outresult);
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "End");
			return value;
		}
		/// <summary>Write the value <paramref name="value"/> to the library variable
		/// <paramref name="var"/> in device <paramref name="device"/>.</summary>
		/// <param name="device">
		/// <para>Must be:</para>
		/// <list type="bullet">
		/// <item>null for general library variables:
		/// <para><see cref="LibraryVariables"/></para>
		/// </item>
		/// <item>end device reference for device variables.</item>
		/// </list>
		/// </param>
		/// <param name="var">Variable name (string).</param>
		/// <param name="value">Value of the variable.</param>
		public void SetVariable(object device, String var, object value)
		{
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "Begin");
			if (!this.libraryInitialized)
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.ERR_LIBRARY_NOTINIZIALIZED);
			}
			uint deviceID = 0;
			if (device == null)
			{
				// A null device maps to ID 0, which selects the general library variables instead
				// of a device.
				deviceID = 0;
			}
			else
			{
				try
				{
					// An argument that is not a FendaTecWndDevice fails this cast. The catch below
					// reports it as not initialized, not as a wrong type.
					deviceID = ((FendaTecWndDevice)device).deviceID;
				}
				// NB: device non nullo ma oggetto C# non inizializzato, posso avere un exception
				catch (Exception)
				{
					throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.ERR_LIBRARY_NOTINIZIALIZED);
				}
			}
			uint outresult = this.llLibrary.SetVariable(deviceID, var, value);
			if (!CalriNoWrapException.IsSuccess(outresult))
			{
				throw new CalriNoWrapException(outresult);
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "End");
		}
		/// <summary>Tell to the library how to open the device.</summary>
		/// <param name="ode">The opening mode of the device.</param>
		public void SetOpenDeviceMode(OpenDeviceMode ode)
		{
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "Begin");
			if (!this.libraryInitialized)
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.ERR_LIBRARY_NOTINIZIALIZED);
			}
			// The enum values 1 to 3 are passed straight to the C library as the raw byte.
			uint outresult = this.llLibrary.SetOpenDeviceMode((byte)ode);
			if (!CalriNoWrapException.IsSuccess(outresult))
			{
				throw new CalriNoWrapException(outresult);
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "End");
		}
		/// <summary>Reads the mode used by the library when opening devices.</summary>
		/// <returns>The opening mode of the device.</returns>
		public OpenDeviceMode GetOpenDeviceMode()
		{
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "Begin");
			if (!this.libraryInitialized)
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.ERR_LIBRARY_NOTINIZIALIZED);
			}
			byte bOD = 0;
			uint outresult = this.llLibrary.GetOpenDeviceMode(ref bOD);
			if (!CalriNoWrapException.IsSuccess(outresult))
			{
				throw new CalriNoWrapException(outresult);
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("OpenDeviceMode {0}", bOD));
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "End");
			// The byte from the library is cast without a check. A value outside 1 to 3 comes back
			// as an unnamed OpenDeviceMode value rather than an error.
			return (OpenDeviceMode)bOD;
		}
		/// <summary> Print file <paramref name="strFilePath"/> (*.bin) through local spooler
		/// to printer..</summary>
		/// <param name="strPrinterName">Installed printer name (string).</param>
		/// <param name="strFilePath">Path to the file (string).</param>
		/// <param name="strDocName">Name of the document (string).</param>
		public void BinFileToPrintSpooler(String strPrinterName, String strFilePath, String strDocName)
		{
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "Begin");
			if (!this.libraryInitialized)
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.ERR_LIBRARY_NOTINIZIALIZED);
			}
			if (string.IsNullOrEmpty(strPrinterName))
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<Printer name> null or empty");
			}
			if (string.IsNullOrEmpty(strFilePath))
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<File path> null or empty");
			}
			// The file must exist when this call runs. Its content and the .bin format are not
			// checked.
			if (!File.Exists(strFilePath))
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<File path> doesn't exist");
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("<Printer Name>:{0}", strPrinterName));
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("<File path>:{0}", strFilePath));
			// strDocName is not validated, so null or empty reaches the spooler call as it is.
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("<Doc name>:{0}", strDocName));
			uint outresult = this.llLibrary.BinFileToPrintSpooler(strPrinterName, strFilePath, strDocName);
			if (!CalriNoWrapException.IsSuccess(outresult))
			{
				throw new CalriNoWrapException(outresult);
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "End");
		}
		/// <summary>Enumerate all "local installed" printers of the operating system. It is necessary
		/// to install the printer everytime the printer connection type is changed.</summary>
		/// <returns>An array of PrinterInfo.</returns>
		public PrinterInfo[] EnumInstalledPrinters()
        {
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "Begin");
            if (!this.libraryInitialized)
            {
                throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.ERR_LIBRARY_NOTINIZIALIZED);
            }
            // The empty array is only a starting value. The library replaces it through ref, and
            // when nothing is found an empty PrinterInfo array is returned.
            LibraryCStruct.PrinterStruct[] lprintersArrayStruct = new LibraryCStruct.PrinterStruct[0];
            uint outresult = this.llLibrary.EnumInstalledPrinters(ref lprintersArrayStruct);
            if (!CalriNoWrapException.IsSuccess(outresult))
            {
                throw new CalriNoWrapException(outresult);
            }
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("Found {0} printers", lprintersArrayStruct.Length));
            // Each native struct is converted one to one, so the result has the same length and
            // order as the library's list.
            PrinterInfo[] printersArray = new PrinterInfo[lprintersArrayStruct.Length];
            for (int i = 0; i < printersArray.Length; ++i)
            {
                printersArray[i] = new PrinterInfo(lprintersArrayStruct[i]);
                Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_DATA, String.Format(" {0}", printersArray[i].ToString()));
            }
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "End");
            return printersArray;
        }
        /// <summary>Open the installed printer <paramref name="strPrinterName"/>.</summary>
        /// <param name="strPrinterName">Printer name array (from the enumeration methods).</param>
        /// <returns>The object used for reference in later API calls.</returns>
        public FendaTecWndDevice OpenInstalledPrinter(String strPrinterName)
		{
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "Begin");
			if (!this.libraryInitialized)
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.ERR_LIBRARY_NOTINIZIALIZED);
			}
			if (string.IsNullOrEmpty(strPrinterName))
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<Printer name> null or empty");
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("<Printer Name>:{0}", strPrinterName));
			uint deviceID = 0;
			uint outresult = this.llLibrary.OpenInstalledPrinter(strPrinterName, ref deviceID);
			if (!CalriNoWrapException.IsSuccess(outresult))
			{
				throw new CalriNoWrapException(outresult);
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("New device ID:{0:X8}", deviceID));
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "End");
			// The returned device holds the same LibraryC instance as this wrapper, and later
			// device calls go through it using deviceID.
			return new FendaTecWndDevice(deviceID, this.llLibrary);
		}
		/// <summary>Enumerate all printers connected via USB.</summary>
		/// <returns>The array of USB printers.</returns>
		public USBDevice[] EnumUSBDevices()
		{
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "Begin");
			if (!this.libraryInitialized)
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.ERR_LIBRARY_NOTINIZIALIZED);
			}
			// Same pattern as the printer enumeration. Zero USB devices gives an empty array, not
			// null.
			LibraryCStruct.USBDeviceStruct[] lUSBDevicesArrayStruct = new LibraryCStruct.USBDeviceStruct[0];
			uint outresult = this.llLibrary.EnumUSBDevices(ref lUSBDevicesArrayStruct);
			if (!CalriNoWrapException.IsSuccess(outresult))
			{
				throw new CalriNoWrapException(outresult);
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("Found {0} USB Devices", lUSBDevicesArrayStruct.Length));
			USBDevice[] lUSBDevicesArray = new USBDevice[lUSBDevicesArrayStruct.Length];
			for (int i = 0; i < lUSBDevicesArray.Length; ++i)
			{
				lUSBDevicesArray[i] = new USBDevice(lUSBDevicesArrayStruct[i]);
				Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_DATA, String.Format(" {0}", lUSBDevicesArray[i].ToString()));
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "End");
			return lUSBDevicesArray;
		}
		/// <summary>Open the printer connected via USB from USB enumeration.</summary>
		/// <param name="udevice">USB device from USB enumeration.</param>
		/// <returns>The object used for reference in later API calls.</returns>
		public FendaTecWndDevice OpenPrinterUSB(USBDevice udevice)
		{
			uint deviceID = 0;
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "Begin");
			if (!this.libraryInitialized)
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.ERR_LIBRARY_NOTINIZIALIZED);
			}
			if (udevice == null)
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<USBDevice> null");
			}
			// VID and PID of 0 are treated as unset, so a default-constructed USBDevice is
			// rejected before it reaches the library.
			if (udevice.VID == 0)
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<VID> not set");
			}
			if (udevice.PID == 0)
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<PID> not set");
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("<USBDevice>:{0}", udevice));

            // The managed device is turned back into the native struct, and the Ex entry point
            // takes the whole struct instead of separate fields.
            LibraryCStruct.USBDeviceStruct lUSBDeviceStruct = udevice.ToUSBDeviceStruct();

			uint outresult = this.llLibrary.OpenPrinterUSBEx(lUSBDeviceStruct, ref deviceID);
			if (!CalriNoWrapException.IsSuccess(outresult))
			{
				throw new CalriNoWrapException(outresult);
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("New device ID:{0:X8}", deviceID));
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "End");
			return new FendaTecWndDevice(deviceID, this.llLibrary);
		}
		/// <summary>Enumerate all printers connected via ETH in the LAN with a timeout.</summary>
		/// <param name="dwSearchTimeout">Search timeout.</param>
		/// <returns>The array of ETH printers.</returns>
		public ETHDevice[] EnumETHDevices(uint dwSearchTimeout)
		{
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "Begin");
			if (!this.libraryInitialized)
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.ERR_LIBRARY_NOTINIZIALIZED);
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("<Search Timeout>:{0}", dwSearchTimeout));
			LibraryCStruct.ETHDeviceStruct[] lETHDevicesArrayStruct = new LibraryCStruct.ETHDeviceStruct[0];
			// The timeout is passed on unchanged. Its unit and handling are up to the C library.
			uint outresult = this.llLibrary.EnumETHDevices(ref lETHDevicesArrayStruct, dwSearchTimeout);
			if (!CalriNoWrapException.IsSuccess(outresult))
			{
				throw new CalriNoWrapException(outresult);
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("Found {0} ETH Devices", lETHDevicesArrayStruct.Length));
			ETHDevice[] lETHDevicesArray = new ETHDevice[lETHDevicesArrayStruct.Length];
			for (int i = 0; i < lETHDevicesArray.Length; ++i)
			{
				lETHDevicesArray[i] = new ETHDevice(lETHDevicesArrayStruct[i]);
				Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_DATA, String.Format(" {0}", lETHDevicesArray[i].ToString()));
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "End");
			return lETHDevicesArray;
		}
		/// <summary>Open the printer connected via ETH using IP Address and IP port.<para>Warning: this methos
		/// try to connect to the printer via TCP, which means you should consider the
		/// connection timeout.</para></summary>
		/// <param name="strPrinterIPAddress">Printer IP Address as string.</param>
		/// <param name="dwPrinterIPPort">Printer IP Port as DWORD (optional).</param>
		/// <returns>The object used for reference in later API calls.</returns>
		public FendaTecWndDevice OpenPrinterETH(String strPrinterIPAddress, uint dwPrinterIPPort = 9100)
		{
			uint deviceID = 0;
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "Begin");
			if (!this.libraryInitialized)
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.ERR_LIBRARY_NOTINIZIALIZED);
			}
			// Only an empty address is rejected here. The address format is checked by the library
			// when it connects.
			if (string.IsNullOrEmpty(strPrinterIPAddress))
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<IPAddress> null or empty");
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("<IPAddress>:{0}", strPrinterIPAddress));
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("<IPPort>:{0}", dwPrinterIPPort));
			uint outresult = this.llLibrary.OpenPrinterETH(strPrinterIPAddress, dwPrinterIPPort, ref deviceID);
			if (!CalriNoWrapException.IsSuccess(outresult))
			{
				throw new CalriNoWrapException(outresult);
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("New device ID:{0:X8}", deviceID));
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "End");
			return new FendaTecWndDevice(deviceID, this.llLibrary);
		}
		/// <summary>Open the printer connected via ETH from ETH enumeration.<para>Warning: this methos
		/// try to connect to the printer via TCP, which means you should consider the
		/// connection timeout.</para></summary>
		/// <param name="ethdevice">ETH device from ETH enumeration.</param>
		/// <returns>The object used for reference in later API calls.</returns>
		public FendaTecWndDevice OpenPrinterETH(ETHDevice ethdevice)
		{
			uint deviceID = 0;
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "Begin");
			if (!this.libraryInitialized)
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.ERR_LIBRARY_NOTINIZIALIZED);
			}
			if (ethdevice == null)
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<ETHDevice> null");
			}
			if (string.IsNullOrEmpty(ethdevice.IPAddress))
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<IPAddress> null or empty");
			}
			// Port 0 is rejected. Any other value is passed through.
			if (ethdevice.IPPort == 0)
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<IPPort> wrong value");
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("<ETHDevice>:{0}", ethdevice));

            LibraryCStruct.ETHDeviceStruct lETHDeviceStruct = ethdevice.ToETHDeviceStruct();
            
			uint outresult = this.llLibrary.OpenPrinterETHEx(lETHDeviceStruct, ref deviceID);
			if (!CalriNoWrapException.IsSuccess(outresult))
			{
				throw new CalriNoWrapException(outresult);
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("New device ID:{0:X8}", deviceID));
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "End");
			return new FendaTecWndDevice(deviceID, this.llLibrary);
		}
		/// <summary>Enumerate all COM ports installed in the operating system local machine.</summary>
		/// <returns>The array of system COM Ports.</returns>
		public COMPort[] EnumCOMPorts()
		{
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "Begin");
			if (!this.libraryInitialized)
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.ERR_LIBRARY_NOTINIZIALIZED);
			}
			LibraryCStruct.COMPortStruct[] lCOMPortsArrayStruct = new LibraryCStruct.COMPortStruct[0];
			uint outresult = this.llLibrary.EnumCOMPorts(ref lCOMPortsArrayStruct);
			if (!CalriNoWrapException.IsSuccess(outresult))
			{
				throw new CalriNoWrapException(outresult);
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("Found {0} COM Ports", lCOMPortsArrayStruct.Length));
			COMPort[] lCOMPortsArray = new COMPort[lCOMPortsArrayStruct.Length];
			for (int i = 0; i < lCOMPortsArray.Length; ++i)
			{
				lCOMPortsArray[i] = new COMPort(lCOMPortsArrayStruct[i]);
				Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_DATA, String.Format(" {0}", lCOMPortsArray[i].ToString()));
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "End");
			return lCOMPortsArray;
		}
		/// <summary>Open the printer connected via COM from COM enumeration.</summary>
		/// <param name="cport">COM port from COM enumeration.</param>
		/// <returns>The object used for reference in later API calls.</returns>
		public FendaTecWndDevice OpenPrinterCOM(COMPort cport)
		{
			uint deviceID = 0;
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "Begin");
			if (!this.libraryInitialized)
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.ERR_LIBRARY_NOTINIZIALIZED);
			}
			if (cport == null)
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<COMPort> null");
			}
			// A COMPort needs a non-empty port name. Other fields travel in the struct unchecked.
			if (string.IsNullOrEmpty(cport.Port))
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<Port> null or empty");
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("<COMPort>:{0}", cport));

            LibraryCStruct.COMPortStruct lCOMPortStruct = cport.ToCOMPortStruct();

			uint outresult = this.llLibrary.OpenPrinterCOMEx(lCOMPortStruct, ref deviceID);
			if (!CalriNoWrapException.IsSuccess(outresult))
			{
				throw new CalriNoWrapException(outresult);
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("New device ID:{0:X8}", deviceID));
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "End");
			return new FendaTecWndDevice(deviceID, this.llLibrary);
		}
		/// <summary>Open the printer connected via COM connection type manually.</summary>
		/// <param name="strcport">Serial port connection parameters.</param>
		/// <returns>The object used for reference in later API calls.</returns>
		public FendaTecWndDevice OpenPrinterCOM(string strcport)
		{
			uint deviceID = 0;
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "Begin");
			if (!this.libraryInitialized)
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.ERR_LIBRARY_NOTINIZIALIZED);
			}
			// The whole connection string goes to the C library unparsed. Only an empty string is
			// rejected here.
			if (string.IsNullOrEmpty(strcport))
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<String> null or empty");
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("<strcport>:{0}", strcport));
			uint outresult = this.llLibrary.OpenPrinterCOM(strcport, ref deviceID);
			if (!CalriNoWrapException.IsSuccess(outresult))
			{
				throw new CalriNoWrapException(outresult);
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("New device ID:{0:X8}", deviceID));
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "End");
			return new FendaTecWndDevice(deviceID, this.llLibrary);
		}
		/// <summary>Reads the printer <paramref name="strPrinterName"/> (an installed "local" printer) full
		/// status</summary>
		/// <param name="strPrinterName">Printer name array (from the enumeration methods).</param>
		/// <returns>The printer full status.</returns>
		public PrinterStatus GetInstalledPrinterFullStatus(String strPrinterName)
		{
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "Begin");
			if (!this.libraryInitialized)
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.ERR_LIBRARY_NOTINIZIALIZED);
			}
			if (string.IsNullOrEmpty(strPrinterName))
			{
				throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<Printer name> null or empty");
			}
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("<Printer Name>:{0}", strPrinterName));
			// The ID and struct are filled by the library only on success. Otherwise the exception
			// above ends the call.
			uint printerFullStatusID = 0;
			LibraryCStruct.PrinterStatusStruct printerFullStatusStruct = new LibraryCStruct.PrinterStatusStruct();
			uint outresult = this.llLibrary.GetInstalledPrinterFullStatus(strPrinterName, ref printerFullStatusID, ref printerFullStatusStruct);
			if (!CalriNoWrapException.IsSuccess(outresult))
			{
				throw new CalriNoWrapException(outresult);
			}
			// The returned status combines the decoded struct with the raw status ID from the same
			// call. The ID is also logged in hex for comparison.
			PrinterStatus printerFullStatus = new PrinterStatus(printerFullStatusStruct, printerFullStatusID);
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("Printer Full Status:{0:X8}", printerFullStatusID));
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, String.Format("Printer Full Status:{0}", printerFullStatus));
			Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, "End");
			return printerFullStatus;
		}
	}
}
