/*
 * Wraps one open printer, named by a numeric device ID, and passes each request on to a LibraryC
 * instance that makes the native call. Every operation except Terminate uses a per-instance
 * integer spin lock, so threads that share one instance take turns on its native calls. Instances
 * do not lock each other. Each native call returns a UInt32 code, and any code that
 * CalriNoWrapException.IsSuccess rejects is thrown as a CalriNoWrapException after the lock is
 * released. Terminate closes the device and sets the ID to zero. The finalizer calls Terminate as
 * well, and a zero ID makes any later close a no-op.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Drawing;
using System.IO;

namespace Custom.CalriNo
{
    /// <summary>
    /// Per-device handle over LibraryC. Each public operation follows the same steps: validate the
    /// arguments, log them, take the spin lock, make one native call, release the lock, then turn a
    /// non-success code into a CalriNoWrapException.
    /// </summary>
    public class FendaTecWndDevice
    {
        /// <summary>
        /// Comm Port type
        /// </summary>
        public enum CommunicationPortType : byte
        {
            /// <summary>
            /// The byte backing keeps each member one byte wide. GetCapCommPortType starts its
            /// result at COMMTYPE_OTHER before LibraryC fills it in by reference.
            /// </summary>
            COMMTYPE_USB = 0x01,
            COMMTYPE_COM = 0x02,
            COMMTYPE_NET = 0x03,
            /// <summary>
            /// This is also the value GetCapCommPortType passes in, so a caller sees it if the
            /// native call succeeds without changing the field.
            /// </summary>
            COMMTYPE_OTHER = 0xFF,
        }

        /// <summary>
        /// Cut type
        /// </summary>
        public enum CutType : byte
        {
            /// <summary>
            /// Cut passes the chosen member to LibraryC.Cut unchanged; zero selects the total cut.
            /// </summary>
            CUT_TOTAL = 0x0,    // Total paper cut
            CUT_PARTIAL = 0x1   // A simple partial cut is performed with a sheet of paper connecting the finished receipt to the succeeding one.
        }

        /// <summary>
        /// Eject type
        /// </summary>
        public enum EjectType : byte
        {
            /// <summary>
            /// Eject passes this member through unchanged. EjectWithTimeout does the same and adds
            /// a timeout in milliseconds.
            /// </summary>
            EJ_EJECT = 0x0,     // Eject paper up to the printer gap max length. It's a bezel head type (non automatic cut) eject
            EJ_RETRACT = 0x1,   // Paper in the printer gap is pulled-back. It's an automatic-cut head type.
        }

        /// <summary>
        /// Align type
        /// </summary>
        public enum PaperAlignType : byte
        {
            /// <summary>
            /// Align passes the chosen member to LibraryC.Align without translating it.
            /// </summary>
            PALIGN_PRINT = 0x0, // Align the last printed line in the gap present in the printer.
            PALIGN_CUT = 0x1,   // Align the paper cut edge in the gap present in the printer.
        }

        /// <summary>
        /// Transaction Print mode. Only 800ix series supports.
        /// </summary>
        public enum TrPrintMode : byte
        {
            /// <summary>
            /// TransactionPrint casts the member to a byte before the native call, so the numbers 0
            /// to 3 are what reach LibraryC.
            /// </summary>
            TP_TRANSACTION_REC = 0x0,   // Receipts held in working space are started for printing. If MCR is connected or user's writing is inserted, document processing will be discontinued.
            TP_TRANSACTION_STOP = 0x1,  // Delete all print image in Working Space.
            TP_TRANSACTION_PRINT = 0x2, // Same as setting 0, but the only the printable data (no sensor or MCR data) is considered in the operation.
            TP_TRANSACTION_CLEAN = 0x3, // Receipts held in working space are started for printing. When MCR has received inserted documents, they are discharged backwards and processing will be continued.
        }

        /// <summary>
        /// Device Counter type
        /// </summary>
        public enum DevCounterType : byte
        {
            /// <summary>
            /// Counter codes start at 0x10 and run without gaps to 0x17. GetCounter passes the
            /// member on and returns the counter as an int, whatever its unit.
            /// </summary>
            HEAD_TEMPERATURE = 0x10,    // Temperature Counter. Unit Centigrades.
            NUM_POWERON = 0x11,         // Power ON Counter. Unit count number.
            POWER_VOLTAGE = 0x12,       // Voltage Counter. Initial/Current Unit VAC.
            NUM_CUTS = 0x13,            // Number of Total Cuts. Unit count number.
            NUM_RETRACT = 0x14,         // Number of Retracts. Unit count number.
            TOTAL_PAPER_REM = 0x15,     // Total factory length Coil-remaining. Unit Km.
            PAPER_PRINTED = 0x16,       // Paper printed counter. Unit count number.
            NUM_COVER_OPEN = 0x17,      // Number of Cover open operations. Unit count number.
        }

        /// <summary>
        /// CashDrawer type
        /// </summary>
        public enum CashDrawerType : byte
        {
            /// <summary>
            /// OpenCashDrawer passes the drawer choice on together with its on and off times.
            /// </summary>
            CASH_DRAWER_1 = 0x0,        // Cash Drawer 1
            CASH_DRAWER_2 = 0x1,        // Cash Drawer 2
        }

        /// <summary>
        /// The two values of the spin-lock flag: 1 while a thread holds the device, 0 while it is
        /// free.
        /// </summary>
        private const int LOCK = 1, UNLOCK = 0;
        /// <summary>
        /// Only Interlocked touches this field. A thread enters by swapping 0 for 1 with
        /// CompareExchange and leaves by writing 0 with Exchange. The lock is not reentrant: a
        /// method that holds it must not call another method of this class that also takes it, or
        /// the thread would spin forever.
        /// </summary>
        private int usingResourceDevice;                        // Lock device shared resource in X thread for avoiding same device corruption
        /// <summary>
        /// Names this device in every LibraryC call. Zero marks the instance as closed, and
        /// Terminate checks for zero before it calls CloseDevice.
        /// </summary>
        internal UInt32 deviceID;                               // Device instance ID
        /// <summary>
        /// Every native call goes through this reference. It is set once in the constructor, and no
        /// code here replaces it.
        /// </summary>
        private LibraryC llLibrary;                             // To call low level functions

        /// <summary>
        /// Device instance constructor
        /// </summary>
        /// <param name="_deviceID">Device ID</param>
        /// <param name="_llLibrary">LibraryC</param>
        internal FendaTecWndDevice(UInt32 _deviceID, LibraryC _llLibrary)
        {
            // The constructor only stores its arguments. It opens nothing and makes no native
            // call, so the ID it receives is used as given by every later method.
            deviceID = _deviceID;
            llLibrary = _llLibrary;
        }
        /// <summary>
        /// Device instance destructor
        /// </summary>
        ~FendaTecWndDevice()
        {
            // Runs when the garbage collector finalizes the instance, whether or not Terminate was
            // called first. After a successful Terminate, the zero ID makes the inner call return
            // at once with an "already closed" log line.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");
            // An exception thrown on the finalizer thread would end the process, so a failed close
            // is only logged here.
            try
            {
                // Only CalriNoWrapException is caught here, the type Terminate itself throws when
                // a close fails.
                Terminate();
            }
            catch (CalriNoWrapException ex)
            {
                // The error description goes to the log at info level, and finalization carries
                // on.
                Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"Close failed:{ex.ErrorDescription}");
            }
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }
        /// <summary>
        /// Terminate FendaTecWndDevice instance.
        /// Calling implicitly to LibraryC.CloseDevice function
        /// </summary>
        public void Terminate()
        {
            // Closes the native device once. A successful close sets deviceID to zero, so any
            // repeat call, the finalizer's included, ends at the early return below.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            // Zero means closed, either by an earlier Terminate or because the instance was built
            // with a zero ID.
            if (deviceID == 0)
            {
                Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"Device already closed");
                return;
            }

            // NOTE! We don't check if device is locked to avoid LOCK overlapping between methods in the same thread.

            // Call CloseDevice
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"Closing device with ID:{deviceID:X8}");
            // The close is sent without taking usingResourceDevice, so it never waits on the spin
            // lock.
            UInt32 result = llLibrary.CloseDevice(deviceID);
            if (CalriNoWrapException.IsSuccess(result))
            {
                // The ID is cleared only after a successful close. If the close fails, the ID is
                // kept, so a later Terminate or the finalizer tries the close again.
                deviceID = 0;
            }
            else
            {
                // The ID is still set at this point, so the instance still counts as open.
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Returns printer PrinterId
        /// </summary>
        /// <returns>Printer id</returns>
        public short GetInfoPrinterId()
        {
            // Reads the printer ID into a 16-bit local that LibraryC fills by reference. The log
            // shows it as four hex digits, e.g. 0x0123 is written as 0123.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            Int16 PrinterId = 0;

            // Acquire the lock. CompareExchange stores LOCK only when the flag holds UNLOCK and
            // returns the old value, so the predicate is true for just one contender while the
            // others keep spinning. SpinWait.SpinUntil has no timeout here, so it waits as long as
            // it takes.
            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.GetInfoPrinterId(deviceID, ref PrinterId);
            // Released right after the native call and before the result check, so the exception
            // thrown below never leaves the device locked for other threads.
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            // A non-success code becomes an exception that carries the code, so a caller never
            // gets the starting value 0 when the call fails.
            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            // The value is logged only once the call has succeeded.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"PrinterId:{PrinterId:X4}");
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
            return PrinterId;
        }

        /// <summary>
        /// Returns printer FirmwareVersion
        /// </summary>
        /// <returns>Firmware version</returns>
        public string GetInfoFirmwareVersion()
        {
            // The firmware version comes back as a string out parameter. The out call replaces the
            // empty starting value whatever code it returns.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            String FirmwareVersion = "";

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            // Because this is an out argument, LibraryC has to assign FirmwareVersion before it
            // returns.
            UInt32 result = llLibrary.GetInfoFirmwareVersion(deviceID, out FirmwareVersion);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"Firmware Version:{FirmwareVersion}");
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
            return FirmwareVersion;
        }

        /// <summary>
        /// Returns printer Device Model
        /// </summary>
        /// <returns>Device Model string</returns>
        public string GetInfoDeviceModel()
        {
            // Works the same way as the firmware query: the model string arrives through an out
            // parameter and is returned after logging.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            String DeviceModel = "";

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.GetInfoDeviceModel(deviceID, out DeviceModel);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"Device Model:{DeviceModel}");
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
            return DeviceModel;
        }

        /// <summary>
        /// Returns printer Comm Port type
        /// </summary>
        /// <returns>Comm Port type</returns>
        public CommunicationPortType GetCapCommPortType()
        {
            // Returns the port kind that LibraryC writes into the ref argument, which starts at
            // COMMTYPE_OTHER.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            CommunicationPortType ptConnType = CommunicationPortType.COMMTYPE_OTHER;

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.GetCapCommPortType(deviceID, ref ptConnType);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            // The enum is logged by its member name, e.g. COMMTYPE_USB, or as a bare number when
            // the byte matches no member.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"Cap Communication Port Type:{ptConnType}");
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
            return ptConnType;
        }

        /// <summary>
        /// Returns Print availability
        /// </summary>
        /// <returns>Print available</returns>
        public bool GetCapPrintAvailable()
        {
            // Asks LibraryC whether printing is available. The flag starts at false and is passed
            // by reference.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            bool Available = false;

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.GetCapPrintAvailable(deviceID, ref Available);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"Cap Print Available:{Available}");
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
            return Available;
        }

        /// <summary>
        /// Returns printer native resolution in DPI
        /// </summary>
        /// <returns>Printer resolution in DPI</returns>
        public UInt32 GetCapPrinterResolution()
        {
            // Reads the native resolution as an unsigned dots-per-inch count. Together with
            // GetCapPrintWidth it gives a physical width, e.g. 576 dots at 203 dpi is 576 / 203 ≈
            // 2.84 in, about 72 mm.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            UInt32 Value = 0;

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.GetCapPrinterResolution(deviceID, ref Value);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"Cap Printer Resolution:{Value}");
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
            return Value;
        }

        /// <summary>
        /// Returns printer Printable width in dots
        /// </summary>
        /// <returns>Printer printable width</returns>
        public UInt32 GetCapPrintWidth()
        {
            // Reads the printable width in dots. SetCapPrintWidth is the matching setter.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            UInt32 Value = 0;

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.GetCapPrintWidth(deviceID, ref Value);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"Cap Print Width:{Value}");
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
            return Value;
        }

        /// <summary>
        /// Sets printer Printable width in dots
        /// </summary>
        /// <param name="uiNewPrintWidth">New Printable width</param>
        public void SetCapPrintWidth(UInt32 uiNewPrintWidth)
        {
            // Zero is rejected before the value is logged or the lock is taken, so that width
            // never reaches the native layer. Any other value, up to UInt32.MaxValue, is passed
            // on.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            if (uiNewPrintWidth == 0)
            {
                throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<New Print Width> must be > 0");
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"New Print Width:{uiNewPrintWidth}");

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            // The new width goes to the native layer as the unsigned value the caller gave.
            UInt32 result = llLibrary.SetCapPrintWidth(deviceID, uiNewPrintWidth);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Returns codepages list
        /// </summary>
        /// <returns>String array with codepages list</returns>
        public string[] GetCapCodepagesList()
        {
            // LibraryC returns both a parsed array and the raw list text. Only the array goes back
            // to the caller; the raw text is used for the log line.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            string[] Codepages = null;
            string RawList = "";

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            // Both outputs are out parameters, so LibraryC assigns them before this line finishes,
            // whatever the result code.
            UInt32 result = llLibrary.GetCapCodepagesList(deviceID, out Codepages, out RawList);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            // The raw text is logged rather than the array, so the log shows the list exactly as
            // the native layer gave it.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"Cap Codepages List:{RawList}");
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
            return Codepages;
        }

        /// <summary>
        /// Set VirtualPaperEnd Limit
        /// </summary>
        /// <param name="uiVirtualPaperEndLimitCm">Limit in centimeters</param>
        public void SetVirtualPaperEndLimit(UInt32 uiVirtualPaperEndLimitCm)
        {
            // Accepts 0 to 65535 centimetres. The 0xFFFF bound keeps the value within 16 bits,
            // e.g. 70000 is rejected here while 65535 is passed on.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            if(uiVirtualPaperEndLimitCm > 0xFFFF)
            {
                throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "Limit value is over the max");
            }

            // The value is logged only after it has passed the range check.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"VirtualPaperEnd Limit:{uiVirtualPaperEndLimitCm}");

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.SetVirtualPaperEndLimit(deviceID, uiVirtualPaperEndLimitCm);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Returns if printer is ready or not
        /// </summary>
        /// <returns>printer is ready</returns>
        public bool PrinterIsReady()
        {
            // A failed query throws rather than returning false, so a false return means the call
            // succeeded and the flag came back false.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            bool PrinterReady = false;

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.PrinterIsReady(deviceID, ref PrinterReady);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"Printer Is Ready:{PrinterReady}");
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
            return PrinterReady;
        }

        /// <summary>
        /// Returns printer full status
        /// </summary>
        /// <returns>PrinterStatus info</returns>
        public PrinterStatus GetPrinterFullStatus()
        {
            // Fetches the status in two forms, a raw 32-bit word and a PrinterStatusStruct, both
            // filled by reference. They are wrapped in a PrinterStatus only once the call has
            // succeeded.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            UInt32 StatusT1byte = 0;
            // A fresh default struct is passed, so the native call writes into a zeroed value.
            LibraryCStruct.PrinterStatusStruct partstatus = new LibraryCStruct.PrinterStatusStruct();

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.GetPrinterFullStatus(deviceID, ref StatusT1byte, ref partstatus);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            // Built after the success check, so a PrinterStatus is never made from a failed call's
            // data.
            PrinterStatus PrStatus = new PrinterStatus(partstatus, StatusT1byte);

            // The raw word is logged as eight hex digits, then the decoded form.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"Printer Full Status:{StatusT1byte:X8}");
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"Printer Full Status:{PrStatus.ToString()}");

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
            return PrStatus;
        }

        /// <summary>
        /// Function to print a string with default printing parameters
        /// </summary>
        /// <param name="strText">Buffer to print</param>
        /// <param name="bAddLF">If system must add device's newline at the end of string</param>
        public void PrintText(String strText, bool bAddLF = false)
        {
            // Prints with the device's default text settings through LibraryC.PrintText. The
            // overload below takes explicit font settings and uses PrintTextEx instead.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            // Both null and empty text are refused, so a zero-length print request never reaches
            // the device.
            if (String.IsNullOrEmpty(strText))
            {
                throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<String> null or empty");
            }
            // The whole text goes to the log at info level before anything is printed.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"<Text to Print>:{strText}");
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"<Add LF>:{bAddLF}");

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            // bAddLF is passed through, so the line feed, when asked for, is added below this
            // class rather than appended to strText here.
            UInt32 result = llLibrary.PrintText(deviceID, strText, bAddLF);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Function to print a string with PrintFontSettings
        /// </summary>
        /// <param name="strText">Buffer to print</param>
        /// <param name="printFont">PrintFontSettings</param>
        /// <param name="bAddLF">If system must add device's newline at the end of string</param>
        public void PrintText(string strText, PrintFontSettings printFont, bool bAddLF = false)
        {
            // Takes explicit font settings and sends the text through PrintTextEx instead of
            // PrintText.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            if (String.IsNullOrEmpty(strText))
            {
                throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<String> null or empty");
            }
            // Checked after the text, so when both arguments are invalid, the text error is the
            // one reported.
            if (printFont == null)
            {
                throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<PrintFontSettings> null");
            }
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"<Text to Print>:{strText}");
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"<PrintFontSettings>:{printFont}");
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"<Add LF>:{bAddLF}");

            // Converted before the lock is taken, so only the native call runs while the device is
            // held.
            LibraryCStruct.PrintFontStruct printFontS = printFont.ToPrintFontStruct();

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.PrintTextEx(deviceID, strText, printFontS, bAddLF);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Print image with PrintImageSettings
        /// </summary>
        /// <param name="strImageFilePath">Image file path</param>
        /// <param name="printImage">PrintImageSettings</param>
        public void PrintImageFromPath(string strImageFilePath, PrintImageSettings printImage)
        {
            // Checks the path in order before converting the settings: it must be non-empty, then
            // exist on disk, then the settings must be present. The file is not opened here; only
            // its path is passed on.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            if (String.IsNullOrEmpty(strImageFilePath))
            {
                throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<Image File Path> null or empty");
            }
            // File.Exists also returns false for a directory or for a path the process may not
            // access, and those cases end in this same error.
            if (!File.Exists(strImageFilePath))
            {
                throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<Image File Path> doesn't exist");
            }
            if (printImage == null)
            {
                throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<PrintImageSettings> null");
            }
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"<Image File Path>:{strImageFilePath}");
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"<PrintImageSettings>:{printImage.ToString()}");

            // Converting outside the lock keeps the locked section down to the one native call.
            LibraryCStruct.PrintImageStruct printImageS = printImage.ToPrintImageStruct();

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.PrintImageFromPath(deviceID, strImageFilePath, printImageS);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Print image with RAW data from buffer
        /// </summary>
        /// <param name="bits">RAW data type bit depth</param>
        /// <param name="pRawBuffer">Image data</param>
        /// <param name="dwWidth">Image width</param>
        /// <param name="dwHeight">Image height</param>
        /// <param name="printImage">PrintImageSettings</param>
        public void PrintRawImage(PrintImageSettings.RAWBitDepth bits, byte[] pRawBuffer, int dwWidth, int dwHeight, PrintImageSettings printImage)
        {
            // Takes pixel data already laid out in the given bit depth, with its width and height,
            // and passes them to LibraryC.PrintRawImage. Only a null or empty buffer is rejected
            // here.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            if (pRawBuffer == null || pRawBuffer.Length == 0)
            {
                throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<RawBuffer> null or empty");
            }
            // Width and height are checked as signed ints and must be at least 1, so the later
            // UInt32 casts are exact, e.g. 384 stays 384. A negative value would otherwise wrap to
            // a huge unsigned one.
            if (dwWidth <= 0)
            {
                throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<Width> The value must be > 0");
            }
            if (dwHeight <= 0)
            {
                throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<Height> The value must be > 0");
            }
            if (printImage == null)
            {
                throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<PrintImageSettings> null");
            }
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"<RAWBitDepth>:{bits}");
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"<Width>:{dwWidth}");
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"<Height>:{dwHeight}");
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"<PrintImageSettings>:{printImage.ToString()}");
            // The verbosity test skips the hex-dump call altogether unless data-level logging is
            // on, so large buffers cost nothing at lower levels.
            if (Log.BLogVerbosity >= Log.VERBOSITY_DATA)
            {
                Log.WriteBuffer(Log.MFNAMECLASS(), Log.VERBOSITY_DATA, $"<RawBuffer>:", pRawBuffer, 0, pRawBuffer.Length);
            }

            LibraryCStruct.PrintImageStruct printImageS = printImage.ToPrintImageStruct();

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            // The signed sizes are cast to UInt32 here, which the checks above allow.
            UInt32 result = llLibrary.PrintRawImage(deviceID, bits, pRawBuffer, (UInt32)dwWidth, (UInt32)dwHeight, printImageS);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Print image with Bitmap
        /// </summary>
        /// <param name="bmpImage">Bitmap as image data</param>
        /// <param name="printImage">PrintImageSettings</param>
        public void PrintBitmapImage(Bitmap bmpImage, PrintImageSettings printImage)
        {
            // Turns the Bitmap into a 24-bit RAW buffer and prints it through the same native call
            // as PrintRawImage, with the bit depth fixed.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            if (bmpImage == null)
            {
                throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<Bitmap> null");
            }
            // The Bitmap's size is checked first, before any RAW conversion work is done.
            if (bmpImage.Width <= 0)
            {
                throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<Width> The value must be > 0");
            }
            if (bmpImage.Height <= 0)
            {
                throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<Height> The value must be > 0");
            }
            if (printImage == null)
            {
                throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<PrintImageSettings> null");
            }

            UInt32 width = 0, height = 0;
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"Extracting 24bit RAW buffer from Bitmap...");
            // The width and height used from here on are the ones GetRaw24FromBitmap reports
            // through its ref parameters, not read again from the Bitmap.
            byte[] imageBuffer = GenericFunctions.GetRaw24FromBitmap(bmpImage, ref width, ref height);
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"<Width>:{width}");
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"<Height>:{height}");
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"<PrintImageSettings>:{printImage.ToString()}");
            if (Log.BLogVerbosity >= Log.VERBOSITY_DATA)
            {
                // The dump covers the whole converted buffer, not the Bitmap it came from.
                Log.WriteBuffer(Log.MFNAMECLASS(), Log.VERBOSITY_DATA, $"<RawBuffer>:", imageBuffer, 0, imageBuffer.Length);
            }

            LibraryCStruct.PrintImageStruct printImageS = printImage.ToPrintImageStruct();

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            // The bit depth is fixed to RGB_24BIT to go with the 24-bit buffer extracted above.
            UInt32 result = llLibrary.PrintRawImage(deviceID, PrintImageSettings.RAWBitDepth.RGB_24BIT, imageBuffer, width, height, printImageS);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Print a barcode (with PrintBarcodeSettings)
        /// </summary>
        /// <param name="strBrcText">String to encode in barcode</param>
        /// <param name="printBarcode">PrintBarcodeSettings</param>
        public void PrintBarcode(string strBrcText, PrintBarcodeSettings printBarcode)
        {
            // Encodes text as a barcode through LibraryC.PrintBarcodeString. The byte[] overload
            // below uses PrintBarcodeBuffer for data held as bytes.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            if (String.IsNullOrEmpty(strBrcText))
            {
                throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<Brc Text> null or empty");
            }
            if (printBarcode == null)
            {
                throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<PrintBarcodeSettings> null");
            }
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"<Brc Text>:{strBrcText}");
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"<PrintBarcodeSettings>:{printBarcode}");

            // The settings become a native struct before the lock, as with the image and font
            // settings.
            LibraryCStruct.PrintBarcodeStruct brcStruct = printBarcode.ToPrintBarcodeStruct();

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.PrintBarcodeString(deviceID, strBrcText, brcStruct);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Print a barcode (with PrintBarcodeSettings)
        /// </summary>
        /// <param name="bBrcBuffer">Byte buffer to encode in barcode</param>
        /// <param name="printBarcode">PrintBarcodeSettings</param>
        public void PrintBarcode(byte[] bBrcBuffer, PrintBarcodeSettings printBarcode)
        {
            // The byte-buffer form logs its content only as a hex dump at data verbosity, while
            // the string overload always logs its text at info level.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            if (bBrcBuffer == null || bBrcBuffer.Length == 0)
            {
                throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<Brc Buffer> null or empty");
            }
            if (printBarcode == null)
            {
                throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<PrintBarcodeSettings> null");
            }
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"<PrintBarcodeSettings>:{printBarcode}");
            if (Log.BLogVerbosity >= Log.VERBOSITY_DATA)
            {
                Log.WriteBuffer(Log.MFNAMECLASS(), Log.VERBOSITY_DATA, $"<Brc Buffer>:", bBrcBuffer, 0, bBrcBuffer.Length);
            }

            LibraryCStruct.PrintBarcodeStruct brcStruct = printBarcode.ToPrintBarcodeStruct();

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            // The buffer is passed as is. No text encoding takes place in this class.
            UInt32 result = llLibrary.PrintBarcodeBuffer(deviceID, bBrcBuffer, brcStruct);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Set image print mode ignoring white pixels
        /// </summary>
        /// <param name="bIgnore">If ignore</param>
        public void SetIgnoreWhiteImages(bool bIgnore)
        {
            // Sends the flag without checking it, since both true and false are valid.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"<Ignore>:{bIgnore}");

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.SetIgnoreWhiteImages(deviceID, bIgnore);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Set grayscale mode (black&white) for input images
        /// </summary>
        /// <param name="imgGrModeType">ImageGRMode</param>
        /// <param name="bThreshold">Threshold value 0-255</param>
        public void SetGrModeToBlackWhite(PrintImageSettings.ImageGRMode imgGrModeType, byte bThreshold)
        {
            // The threshold is a byte, so its type already holds it to 0 to 255 and no check is
            // needed here.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"<ImageGRMode>:{imgGrModeType}");
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"<Threshold>:{bThreshold}");

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.SetGrModeToBlackWhite(deviceID, imgGrModeType, bThreshold);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Set Page mode to Roll/Label
        /// </summary>
        /// <param name="bRollMode">true = Roll (Continuous)/ false = Label</param>
        public void SetPageModeToRoll(bool bRollMode)
        {
            // true selects continuous roll and false selects label mode. The flag is passed on
            // unchanged.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"<Roll Mode>:{bRollMode}");

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.SetPageModeToRoll(deviceID, bRollMode);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Set Images top margin
        /// </summary>
        /// <param name="uiTopMargin">Top margin in dots</param>
        public void SetGraphicsTopMargin(UInt32 uiTopMargin)
        {
            // No range check is made here; any UInt32, 0 included, is passed on as the margin in
            // dots.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"<Top Margin>:{uiTopMargin}");

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.SetGraphicsTopMargin(deviceID, uiTopMargin);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Get Images top margin
        /// </summary>
        /// <returns>Top margin in dots</returns>
        public UInt32 GetGraphicsTopMargin()
        {
            // The getter that pairs with SetGraphicsTopMargin. The margin comes back in dots
            // through a ref parameter that starts at 0.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            UInt32 value = 0;

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.GetGraphicsTopMargin(deviceID, ref value);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"<Top Margin>:{value}");
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
            return value;
        }

        /// <summary>
        /// Get Communication read timeout in milliseconds
        /// </summary>
        /// <returns>Timeout in milliseconds</returns>
        public UInt32 CommGetReadTimeout()
        {
            // Reads the current read timeout through a ref parameter. CommSetReadTimeout changes
            // it.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            UInt32 RTimeout = 0;

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.CommGetReadTimeout(deviceID, ref RTimeout);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"Read Timeout:{RTimeout}");
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
            return RTimeout;
        }

        /// <summary>
        /// Set Communication read timeout in milliseconds
        /// </summary>
        /// <param name="uiRTimeout">Read timeout in milliseconds</param>
        public void CommSetReadTimeout(UInt32 uiRTimeout)
        {
            // Any value, 0 included, is passed on unchecked as the new read timeout in
            // milliseconds.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"New Read Timeout:{uiRTimeout}");

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.CommSetReadTimeout(deviceID, uiRTimeout);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Get Communication write timeout in milliseconds
        /// </summary>
        /// <returns>Timeout in milliseconds</returns>
        public UInt32 CommGetWriteTimeout()
        {
            // Reads the current write timeout through a ref parameter. CommSetWriteTimeout changes
            // it.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            UInt32 WTimeout = 0;

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.CommGetWriteTimeout(deviceID, ref WTimeout);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"Write Timeout:{WTimeout}");
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
            return WTimeout;
        }

        /// <summary>
        /// Set Communication write timeout in milliseconds
        /// </summary>
        /// <param name="uiWTimeout">Write timeout in milliseconds</param>
        public void CommSetWriteTimeout(UInt32 uiWTimeout)
        {
            // Any value, 0 included, is passed on unchecked as the new write timeout in
            // milliseconds.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"New Write Timeout:{uiWTimeout}");

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.CommSetWriteTimeout(deviceID, uiWTimeout);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Clear Read buffer
        /// </summary>
        public void CommClearReadBuffer()
        {
            // Drops pending input on the device's channel. The device ID is its only argument to
            // LibraryC.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.CommClearReadBuffer(deviceID);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Clear Write buffer
        /// </summary>
        public void CommClearWriteBuffer()
        {
            // Drops pending output on the device's channel. The device ID is its only argument to
            // LibraryC.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.CommClearWriteBuffer(deviceID);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Reads data from printer according to current communication configuration
        /// </summary>
        /// <returns>Data read in byte buffer</returns>
        public byte[] CommRead()
        {
            // Returns whatever the read yields under the current timeout settings. The result may
            // be an empty array, or null if LibraryC sets it so, and callers must allow for both.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            // Starts as an empty array rather than null, so the ref argument holds a valid array
            // going in.
            Byte[] dataRead = new Byte[0];

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.CommRead(deviceID, ref dataRead);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }
            // Non-empty data is dumped only at data verbosity. The else branch always calls
            // Log.Write for a null or empty result, at data level. Non-empty data at lower
            // verbosity logs nothing here.
            if (Log.BLogVerbosity >= Log.VERBOSITY_DATA && dataRead != null && dataRead.Length > 0)
            {
                Log.WriteBuffer(Log.MFNAMECLASS(), Log.VERBOSITY_DATA, $"<Read Buffer>:", dataRead, 0, dataRead.Length);
            }
            else if(dataRead == null || dataRead.Length <= 0)
            {
                Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_DATA, $"<Read Buffer>: Null or Empty");
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
            return dataRead;
        }

        /// <summary>
        /// Writes data to printer according to current communication configuration
        /// </summary>
        /// <param name="bDataToWrite">Data to write in byte buffer</param>
        /// <returns>Number of bytes written</returns>
        public int CommWrite(Byte[] bDataToWrite)
        {
            // Writes a byte buffer and returns the count LibraryC reports as written. The log
            // compares it with the buffer length, e.g. "Written 12 bytes of 16" for a short write.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            // An empty write is refused before the lock, so a zero-length send never reaches the
            // device.
            if (bDataToWrite == null || bDataToWrite.Length == 0)
            {
                throw new CalriNoWrapException(CalriNoWrapException.CalriNoWrapError.RESULT_INVALIDPARAMETER, "<Write Buffer> null or empty");
            }
            if (Log.BLogVerbosity >= Log.VERBOSITY_DATA)
            {
                Log.WriteBuffer(Log.MFNAMECLASS(), Log.VERBOSITY_DATA, $"<Write Buffer>:", bDataToWrite, 0, bDataToWrite.Length);
            }

            UInt32 uiWrittenBytes = 0;

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.CommWrite(deviceID, bDataToWrite, ref uiWrittenBytes);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"Written {uiWrittenBytes} bytes of {bDataToWrite.Length}");
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
            // The unsigned count is cast to int for the return value.
            return (int)uiWrittenBytes;
        }

        /// <summary>
        /// Transaction Print
        /// </summary>
        /// <param name="tpMode"></param>
        public void TransactionPrint(TrPrintMode tpMode)
        {
            // Sends one of the four TrPrintMode values as its underlying byte.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"TrPrintMode:{tpMode}");

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.TransactionPrint(deviceID, (byte)tpMode);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Feed paper
        /// </summary>
        /// <param name="nFeeds"></param>
        public void Feed(UInt32 nFeeds)
        {
            // nFeeds is passed on with no range check; 0 is passed on too.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"NFeeds:{nFeeds}");

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.Feed(deviceID, nFeeds);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Cut paper
        /// </summary>
        /// <param name="cuttype"></param>
        public void Cut(CutType cuttype)
        {
            // The cut type is logged by member name, e.g. CUT_PARTIAL, and passed on unchanged.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"CutType:{cuttype}");

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.Cut(deviceID, cuttype);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Eject paper (without timeout)
        /// </summary>
        /// <param name="ejtype"></param>
        public void Eject(EjectType ejtype)
        {
            // Returns once LibraryC.Eject returns. EjectWithTimeout is the variant with an
            // explicit limit in milliseconds.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"EjectType:{ejtype}");

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.Eject(deviceID, ejtype);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Eject paper and wait for commands to finish in the specified timeout
        /// </summary>
        /// <param name="ejtype"></param>
        /// <param name="timeOutms"></param>
        public void EjectWithTimeout(EjectType ejtype, UInt32 timeOutms)
        {
            // The spin lock is held for the whole native call, so other threads using this
            // instance spin for as long as that call takes.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            // Only the timeout is logged here, not the eject type.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"Eject timeout(ms):{timeOutms}");

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.EjectWithTimeout(deviceID, ejtype, timeOutms);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Eject a print length using minimum print feed quantity
        /// </summary>
        /// <param name="presentMM"></param>
        public void Present(UInt32 presentMM)
        {
            // The length in millimetres is passed on unchanged, with no range check.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"Present(mm):{presentMM}");

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.Present(deviceID, presentMM);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Align paper
        /// </summary>
        /// <param name="aligntype"></param>
        public void Align(PaperAlignType aligntype)
        {
            // The align type is logged by member name and passed on unchanged.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"PaperAlignType:{aligntype}");

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.Align(deviceID, aligntype);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Open Cash Drawer
        /// </summary>
        /// <param name="cashDrawertype"></param>
        /// <param name="timeOn"></param>
        /// <param name="timeOff"></param>
        public void OpenCashDrawer(CashDrawerType cashDrawertype, UInt32 timeOn, UInt32 timeOff)
        {
            // timeOn and timeOff are passed on as given. Only the drawer type is logged, not the
            // two times.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"CashDrawerType:{cashDrawertype}");

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.OpenCashDrawer(deviceID, cashDrawertype, timeOn, timeOff);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }
        }

        /// <summary>
        /// Reset device
        /// </summary>
        /// <param name="bWaitReset"></param>
        public void ResetDevice(bool bWaitReset)
        {
            // bWaitReset goes to LibraryC.ResetDevice. The lock is held for the full native call,
            // so when waiting is asked for, other threads on this instance spin until the reset
            // call returns.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, "Wait Reset:" + bWaitReset.ToString());

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.ResetDevice(deviceID, bWaitReset);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Delete Printer Internal Queue
        /// </summary>
        public void DeletePrinterInternalQueue()
        {
            // Clears the printer's internal queue. The device ID is the only argument.
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.DeletePrinterInternalQueue(deviceID);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
        }

        /// <summary>
        /// Returns a particular device counter 
        /// </summary>
        /// <param name="devCounter"></param>
        /// <returns></returns>
        public int GetCounter(DevCounterType devCounter)
        {
            // The counter comes back as a signed int through a ref parameter that starts at 0. Its
            // unit depends on the counter type chosen.
            int value=0;

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"Begin");

            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, "Counter Type:"+devCounter.ToString());

            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceDevice, LOCK, UNLOCK) == UNLOCK);
            UInt32 result = llLibrary.GetCounter(deviceID, devCounter, ref value);
            Interlocked.Exchange(ref usingResourceDevice, UNLOCK);

            if (!CalriNoWrapException.IsSuccess(result))
            {
                throw new CalriNoWrapException(result);
            }

            // The line logs the counter's member name and its value, e.g. "Counter NUM_CUTS
            // Value:42".
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_INFO, $"Counter {devCounter} Value:{value}");
            Log.Write(Log.MFNAMECLASS(), Log.VERBOSITY_FUNCTIONS, $"End");
            return value;
        }

        /// <summary>
        /// Writes the device ID as eight upper-case hex digits with leading zeros, e.g. ID 26
        /// becomes "&lt;deviceID&gt;:0000001A". After a successful Terminate it shows 00000000.
        /// </summary>
        public override string ToString()
        {
            return "<deviceID>:" + String.Format("{0:X8}", deviceID);
        }
    }
}
