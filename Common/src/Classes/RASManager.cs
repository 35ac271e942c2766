/*
 * Wraps the Windows CE remote access functions in coredll.dll for dial-up connections.
 * CreateRasEntry writes a phonebook entry and a matching registry record, the Get methods
 * enumerate entries, devices and active connections, and DialUp, GetStatus and HangUp manage one
 * session. The enumeration methods share a pattern: allocate an unmanaged buffer whose first four
 * bytes hold the struct size, call the API, and copy the results out with CreateArrayOfType. The
 * session handle lives in the static field m_pRasSession, which DialUp fills and HangUp clears, so
 * dialing, polling and hanging up all act on that one process-wide session.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using Microsoft.Win32;
using System.Threading;

namespace Common.Classes
{
    public class RASManager
    {
        /// <summary>
        /// Managed mirror of the native connection status struct, so field order and sizes must
        /// match it; GetStatus sets dwSize before the call so the API can check which layout it
        /// received.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct RASCONNSTATUS
        {
            public uint dwSize;
            public int rasconnstate;
            public uint dwError;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
            public string szDeviceType;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
            public string szDeviceName;
        }

        #region Flags

        /// <summary>
        /// Base values for the paused and done groups of RASCONNSTATE, so those members start at
        /// 0x1000 and 0x2000.
        /// </summary>
        private const int RASCS_PAUSED = 0x1000;
        private const int RASCS_DONE = 0x2000;
        private const int NETBIOS_NAME_LEN = 16;
        private const int UNLEN = 256;
        private const int PWLEN = 256;
        private const int DNLEN = 15;
        /// <summary>
        /// Bytes per character in the Unicode layout that ToBytes writes; each string slot there is
        /// (max length + 1) × 2 bytes.
        /// </summary>
        private const int RAS_CHAR_SIZE = 2;
        private const int MAX_PATH = 260;
        /// <summary>
        /// These maximum lengths are used twice: each marshalled string gets a SizeConst of max + 1
        /// to leave room for the terminating null, and ToBytes computes the same slot widths, so
        /// changing one moves every later field in both places.
        /// </summary>
        private const int RAS_MaxEntryName = 20;
        private const int RAS_MaxDeviceName = 128;
        private const int RAS_MaxPhoneNumber = 128;
        private const int RAS_MaxCallbackNumber = 48;
        private const int RAS_MaxDeviceType = 16;
        private const int RAS_MaxIpAddress = 15;
        private const int RAS_MaxIpxAddress = 21;
        private const int RAS_MaxAreaCode = 10;
        private const int RAS_MaxPadType = 32;
        private const int RAS_MaxX25Address = 200;
        private const int RAS_MaxFacilities = 200;
        private const int RAS_MaxUserData = 200;
        private const int RAS_MaxReplyMessage = 1024;
        private const int RAS_MaxDnsSuffix = 256;

        /// <summary>
        /// Public, unlike the other imports; CreateRasEntry calls it to read any existing entry
        /// into the struct and the device-info buffer before setting fields.
        /// </summary>
        [DllImport("coredll.dll")]
        public static extern int RasGetEntryProperties(string lpszPhoneBook, string szEntry, ref RASENTRY lpEntry, ref int dwsize, byte[] lpb, ref int lpdwSize);
        [DllImport("Coredll.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern int RasSetEntryProperties(string lpszPhonebook, string lpszEntry, ref RASENTRY lpRasEntry,
                                                        int dwEntryInfoSize, byte[] lpb, int dwDeviceInfoSize);
        [DllImport("Coredll.dll", SetLastError = true)]
        private static extern int RasValidateEntryName(string lpszPhonebook, string lpszEntry);

        [StructLayout(LayoutKind.Sequential)]
        public struct RASIPADDR
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] addr;
        }
        /// <summary>
        /// Native phonebook entry layout, read and written in declaration order, so no field may be
        /// reordered; CreateRasEntry sets dwSize from Marshal.SizeOf before use.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct RASENTRY
        {
            public int dwSize;
            public uint dwfOptions;
            public int dwCountryID;
            public int dwCountryCode;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxAreaCode + 1)]
            public string szAreaCode;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxPhoneNumber + 1)]
            public string szLocalPhoneNumber;
            public int dwAlternateOffset;
            public RASIPADDR ipaddr;
            public RASIPADDR ipaddrDns;
            public RASIPADDR ipaddrDnsAlt;
            public RASIPADDR ipaddrWins;
            public RASIPADDR ipaddrWinsAlt;
            public int dwFrameSize;
            public int dwfNetProtocols;
            public int dwFramingProtocol;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string szScript;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string szAutodialDll;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string szAutodialFunc;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxDeviceType + 1)]
            public string szDeviceType;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxDeviceName + 1)]
            public string szDeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxPadType + 1)]
            public string szX25PadType;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxX25Address + 1)]
            public string szX25Address;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxFacilities + 1)]
            public string szX25Facilities;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxUserData + 1)]
            public string szX25UserData;
            public int dwChannels;
            public int dwReserved1;
            public int dwReserved2;
            public int dwCustomAuthKey;
        }
        /// <summary>
        /// Dial parameters with a Unicode layout; DialUp hands them to RasDial as a byte array
        /// built by ToBytes instead of marshalling the struct directly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct RASDIALPARAMS
        {
            public int size;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxEntryName + 1)]
            public string entryName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxPhoneNumber + 1)]
            public string phoneNumber;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxCallbackNumber + 1)]
            public string callbackNumber;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = UNLEN + 1)]
            public string userName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PWLEN + 1)]
            public string password;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = DNLEN + 1)]
            public string domain;
            public byte dwSubEntry;
            public byte dwCallbackId;

            /// <summary>
            /// Serializes the struct by hand into value.size bytes: the size as a 4-byte int, then
            /// six fixed-width UTF-16 slots and two trailing bytes. Slot starts are entry name 4,
            /// phone 46, callback 304, user 402, password 916 and domain 1430; the sub-entry byte
            /// lands at 1462 and the callback id at 1463, for 1464 bytes in all, which matches
            /// Marshal.SizeOf of this struct as DialUp computes it.
            /// </summary>
            public static byte[] ToBytes(RASDIALPARAMS value)
            {
                // A new array is zero-filled, so text shorter than its slot is followed by zeros
                // that end it, and a null string leaves its slot all zero. The MemoryStream wraps
                // this fixed array and cannot grow, so a write past value.size throws.
                var buffer = new byte[value.size];
                using (MemoryStream ms = new MemoryStream(buffer))
                {
                    int offset = 0;
                    // Strings go in as byte arrays from Encoding.Unicode.GetBytes, which
                    // BinaryWriter copies raw; writing a string directly would add a length prefix
                    // and shift the fixed layout.
                    BinaryWriter bw = new BinaryWriter(ms, System.Text.Encoding.Unicode);
                    bw.Write(value.size);
                    offset += 4;
                    //Entry Name
                    if (value.entryName != null)
                    {
                        bw.Write(Encoding.Unicode.GetBytes(value.entryName));
                    }
                    // The offset always advances by the full slot width, whatever the string's
                    // length and even when it is null, and Seek jumps there, so each field starts
                    // at its fixed position.
                    offset += (RAS_MaxEntryName + 1) * RAS_CHAR_SIZE;
                    bw.Seek(offset, SeekOrigin.Begin);
                    //Phone Number
                    if (value.phoneNumber != null)
                    {
                        bw.Write(Encoding.Unicode.GetBytes(value.phoneNumber));
                    }
                    offset += (RAS_MaxPhoneNumber + 1) * RAS_CHAR_SIZE;
                    bw.Seek(offset, SeekOrigin.Begin);
                    //Callback Number
                    if (value.callbackNumber != null)
                    {
                        bw.Write(Encoding.Unicode.GetBytes(value.callbackNumber));
                    }
                    offset += (RAS_MaxCallbackNumber + 1) * RAS_CHAR_SIZE;
                    bw.Seek(offset, SeekOrigin.Begin);

                    //User Name
                    if (value.userName != null)
                    {
                        bw.Write(Encoding.Unicode.GetBytes(value.userName));
                    }
                    offset += (UNLEN + 1) * RAS_CHAR_SIZE;
                    bw.Seek(offset, SeekOrigin.Begin);
                    //Password
                    if (value.password != null)
                    {
                        bw.Write(Encoding.Unicode.GetBytes(value.password));
                    }
                    offset += (PWLEN + 1) * RAS_CHAR_SIZE;
                    bw.Seek(offset, SeekOrigin.Begin);
                    //Domain
                    if (value.domain != null)
                    {
                        bw.Write(Encoding.Unicode.GetBytes(value.domain));
                    }
                    offset += (DNLEN + 1) * RAS_CHAR_SIZE;
                    bw.Seek(offset, SeekOrigin.Begin);

                    //The remaining values
                    bw.Write(value.dwSubEntry);
                    bw.Write(value.dwCallbackId);

                    // The returned buffer is the array the stream wrapped, so it still holds the
                    // written bytes after the writer and stream are closed.
                    bw.Flush();
                    bw.Close();
                }
                return buffer;
            }
        }
        /// <summary>
        /// One phonebook entry name; GetRASEntries reads an array of these from unmanaged memory at
        /// a stride of Marshal.SizeOf.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct RASENTRYNAME
        {
            public int dwSize;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxEntryName + 1)]
            public string szEntryName;
        }
        /// <summary>
        /// One active connection, a handle plus its entry name, read by GetRASConnections with the
        /// same stride rule.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct RASCONN
        {
            public int dwSize;
            public IntPtr hRasConnHandle;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxEntryName + 1)]
            public string entryName;
        }
        /// <summary>
        /// lpcb carries the buffer size in bytes going in and, when the buffer is too small, the
        /// size needed coming out; lpcEntries returns how many entries were written.
        /// </summary>
        [DllImport("Coredll.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint RasEnumEntries(
          IntPtr reserved, IntPtr lpszPhonebook,
          [In, Out]IntPtr lprasentryname,
          ref Int32 lpcb,
          ref Int32 lpcEntries);
        [DllImport("coredll.dll", CharSet = CharSet.Unicode)]
        private static extern int RasEnumConnections(
          [In, Out]IntPtr lpRasConn,
          ref int lpCb,
          ref int lpcConnections);
        [DllImport("coredll.dll", CharSet = CharSet.Auto)]
        private static extern int RasDial(
          IntPtr pDialExtensions,
          IntPtr pPhonebook,
          byte[] pRasDialParam,
          uint pNotifierType,
          IntPtr pHwnd,
          ref IntPtr pRasConn
          );
        [DllImport("coredll.dll", CharSet = CharSet.Auto)]
        private static extern int RasGetEntryDialParams(
          string lpszPhoneBook,
          string[] lpRasDialParams,
          ref uint lpfPassword
          );
        [DllImport("coredll.dll", CharSet = CharSet.Auto)]
        private static extern int RasSetEntryDialParams(
          string lpszPhoneBook,
          ref RASDIALPARAMS lpRasDialParams,
          bool lpfPassword
          );
        [DllImport("coredll.dll", CharSet = CharSet.Auto)]
        private static extern int RasHangUp(IntPtr pSession);

        //RAS error codes
        public enum RasError : uint
        {
            ERROR_SUCCESS = 0,
            RASBASE = 600,
            ERROR_ACCESS_DENIED = 5,
            ERROR_BUFFER_INVALID = 6,
            /// <summary>
            /// RASBASE + 21, that is 621.
            /// </summary>
            ERROR_CANNOT_OPEN_PHONEBOOK = RASBASE + 21,
            ERROR_INVALID_PARAMETER = 87,
            /// <summary>
            /// The code on which GetRASDevices and GetRASConnections retry with the size the API
            /// reported.
            /// </summary>
            ERROR_BUFFER_TOO_SMALL = 603,
        };

        //RAS connection states
        public enum RASCONNSTATE
        {
            RASCS_OpenPort = 0,
            RASCS_PortOpened,
            RASCS_ConnectDevice,
            RASCS_DeviceConnected,
            RASCS_AllDevicesConnected,
            RASCS_Authenticate,
            RASCS_AuthNotify,
            RASCS_AuthRetry,
            RASCS_AuthCallback,
            RASCS_AuthChangePassword,
            RASCS_AuthProject,
            RASCS_AuthLinkSpeed,
            RASCS_AuthAck,
            RASCS_ReAuthenticate,
            RASCS_Authenticated,
            RASCS_PrepareForCallback,
            RASCS_WaitForModemReset,
            RASCS_WaitForCallback,
            RASCS_Projected,
            /// <summary>
            /// Paused states start here and count on: RetryAuthentication 0x1001,
            /// CallbackSetByCaller 0x1002, PasswordExpired 0x1003.
            /// </summary>
            RASCS_Interactive = RASCS_PAUSED,
            RASCS_RetryAuthentication,
            RASCS_CallbackSetByCaller,
            RASCS_PasswordExpired,
            /// <summary>
            /// Done states: Connected is 0x2000 and Disconnected 0x2001.
            /// </summary>
            RASCS_Connected = RASCS_DONE,
            RASCS_Disconnected
        }

        //Enumerates available devices
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct RASDEVINFO
        {
            public int size;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxDeviceType + 1)]
            public string type;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RAS_MaxDeviceName + 1)]
            public string name;
        }

        [DllImport("coredll.dll", CharSet = CharSet.Auto)]
        private static extern int RasEnumDevices(
          IntPtr lpRasDevinfo, ref int lpcb, ref int lpcDevices);
        /// <summary>
        /// Fills the GUID struct that NewGUID formats; a zero return means success.
        /// </summary>
        [DllImport("Ole32.dll")]
        private static extern int CoCreateGuid(ref ConnectionManager.GUID pguid);
        #endregion

        /// <summary>
        /// Creates or updates the phonebook entry entryName as a modem entry with apn as its phone
        /// number, then records it under the Connections key of a fixed ConnMgr provider path in
        /// the registry. Registry errors are not caught and propagate to the caller.
        /// </summary>
        public static bool CreateRasEntry(string entryName, string apn)
        {

            RASENTRY rasEntry = new RASENTRY();
            int entrySize = Marshal.SizeOf(rasEntry);
            // bufSize starts at 436 and goes to RasGetEntryProperties by reference; whatever value
            // it holds afterwards is passed to RasSetEntryProperties.
            byte[] rasinfo = new byte[436];
            int bufSize = rasinfo.Length;
            int result = -1;
            rasEntry.dwSize = entrySize;
            // The result of this read is replaced by the next call's, so the fields below are set
            // whether or not an entry already existed.
            result = RasGetEntryProperties(null, entryName, ref rasEntry,
                                                  ref entrySize, rasinfo, ref bufSize);
            rasEntry.szDeviceName = "Cellular Line";
            rasEntry.szDeviceType = "modem";
            rasEntry.szLocalPhoneNumber = apn;
            rasEntry.dwfOptions = 0x400000;
            rasEntry.dwfNetProtocols = 0x4;
            rasEntry.dwFramingProtocol = 1;

            // Device-info bytes are set at fixed offsets; every byte not assigned here keeps its
            // zero or the value the read left in the array.
            rasinfo[0] = 0xB4;
            rasinfo[1] = 1;
            rasinfo[4] = 0xB4;
            rasinfo[5] = 1;
            rasinfo[8] = 0xB4;
            rasinfo[9] = 1;
            rasinfo[12] = 1;
            rasinfo[16] = 15;
            rasinfo[20] = 1;
            rasinfo[24] = 2;

            rasinfo[76] = 1;
            rasinfo[80] = 2;
            rasinfo[84] = 2;

            // Copies apn from offset 88 in UTF-16 positions, each character cast to its low byte
            // with the odd byte left as is: "ab" puts 0x61 at 88 and 0x62 at 90. An apn of n
            // characters reaches 88 + 2(n − 1), so up to 128 characters stay below offset 344.
            for (int i = 0, ii = 0; i < apn.Length; i++, ii += 2)
            {
                rasinfo[88 + ii] = (byte)apn[i];
            }

            rasinfo[344] = 1;
            rasinfo[348] = 1;

            // A failure returns false before any registry key is touched.
            result = RasSetEntryProperties(null, entryName, ref rasEntry, rasEntry.dwSize, rasinfo, bufSize);
            if (result != (int)RasError.ERROR_SUCCESS)
            {
                return false;
            }
            // Builds the key path down to Connections\entryName step by step; CreateSubKey opens a
            // key that already exists, so rerunning for the same name overwrites its values. Each
            // opened key is closed once the values are written.
            RegistryKey key = null, tempConn = null, providerKey = null, connectionsKey = null;
            key = Registry.LocalMachine;
            providerKey = key = key.CreateSubKey(@"Comm\ConnMgr\Providers\{7C4B7A38-5FF7-4bc1-80F6-5DA7870BB1AA}");
            connectionsKey = key = key.CreateSubKey("Connections");
            tempConn = key.CreateSubKey(entryName);
            key = key.CreateSubKey(entryName);
            tempConn.Close();
            key.SetValue("EntryType", 2, RegistryValueKind.DWord);
            key.SetValue("Enabled", 1, RegistryValueKind.DWord);
            key.SetValue("RequirePW", 0, RegistryValueKind.DWord);
            key.SetValue("DestId", "{ADB0B001-10B5-3F39-27C6-9742E785FCD4}", RegistryValueKind.String);
            // A fresh GUID string on each call, so re-creating an entry replaces its
            // ConnectionGUID.
            key.SetValue("ConnectionGUID", NewGUID(), RegistryValueKind.String);
            key.Close();
            connectionsKey.Close();
            providerKey.Close();
            return true;
        }

        /// <summary>
        /// Returns the phonebook entry names, or null when there are none, and throws with the API
        /// code when enumeration fails; the finally block frees the buffer on every path.
        /// </summary>
        public static RASENTRYNAME[] GetRASEntries()
        {
            int rasEntryNameStSize = Marshal.SizeOf(typeof(RASENTRYNAME));
            int size = rasEntryNameStSize;
            int entriesReturned = 0;
            IntPtr ptrToRasEntryName = IntPtr.Zero;
            try
            {
                ptrToRasEntryName = Marshal.AllocHGlobal(size);
                // The first four bytes carry the struct size as dwSize, in BitConverter's platform
                // byte order, so the API can check the layout.
                Marshal.Copy(BitConverter.GetBytes(rasEntryNameStSize), 0, ptrToRasEntryName, 4);
                uint result = RasEnumEntries(IntPtr.Zero, IntPtr.Zero, ptrToRasEntryName, ref size, ref entriesReturned);
                // On any failure the buffer is replaced by one of the byte count the API left in
                // size.
                if (result != (int)RasError.ERROR_SUCCESS)
                {
                    if (ptrToRasEntryName != IntPtr.Zero)
                        Marshal.FreeHGlobal(ptrToRasEntryName);

                    ptrToRasEntryName = Marshal.AllocHGlobal(size);
                    Marshal.Copy(BitConverter.GetBytes(rasEntryNameStSize), 0, ptrToRasEntryName, 4);
                }
                // This second call runs in every case, into whichever buffer is current; only its
                // result decides between the array and the exception.
                result = RasEnumEntries(IntPtr.Zero, IntPtr.Zero, ptrToRasEntryName, ref size, ref entriesReturned);

                RASENTRYNAME[] rasEntries = null;

                if (result == (int)RasError.ERROR_SUCCESS)
                {
                    if (entriesReturned > 0)
                    {
                        rasEntries = CreateArrayOfType<RASENTRYNAME>(ptrToRasEntryName, rasEntryNameStSize, entriesReturned);
                    }
                }
                else
                {
                    throw new Exception($"RasEnumEntries failed: Error {result}");
                }
                return rasEntries;
            }
            finally
            {
                if (ptrToRasEntryName != IntPtr.Zero)
                    Marshal.FreeHGlobal(ptrToRasEntryName);
            }
        }

        /// <summary>
        /// Returns every RAS device, looping while the API reports 603 and retrying with the byte
        /// count it asked for. On success the array is built even for zero devices, so the result
        /// is then empty rather than null; any other code throws.
        /// </summary>
        public static RASDEVINFO[] GetRASDevices()
        {
            RASDEVINFO[] rasDevInfo = null;

            //Get buffer size
            int size = Marshal.SizeOf(typeof(RASDEVINFO));
            int devicesReturned = 0;

            bool retry;
            do
            {
                // Each pass starts with no buffer and allocates size bytes, and the finally block
                // frees it before the loop retries or exits.
                IntPtr ptrToRasDevInfo = IntPtr.Zero;
                try
                {
                    if (ptrToRasDevInfo != IntPtr.Zero)
                        Marshal.FreeHGlobal(ptrToRasDevInfo);
                    //Allocate memory for buffer
                    ptrToRasDevInfo = Marshal.AllocHGlobal(size);

                    //Set dwSize for check by unmanaged code
                    Marshal.Copy(BitConverter.GetBytes(Marshal.SizeOf(typeof(RASDEVINFO))), 0, ptrToRasDevInfo, 4);

                    //Call api 
                    int result = RasEnumDevices(ptrToRasDevInfo, ref size, ref devicesReturned);

                    if (result == (int)RasError.ERROR_BUFFER_TOO_SMALL)
                    {
                        //the buffer was too small: size now holds what the API asked for
                        retry = true;
                    }
                    else if (result == (int)RasError.ERROR_SUCCESS)
                    {
                        //Everything went well.  We have our buffer size and
                        //how many devices returend.
                        retry = false;

                        //Now create an array of RASDEVINFO and return it
                        rasDevInfo = CreateArrayOfType<RASDEVINFO>(ptrToRasDevInfo, Marshal.SizeOf(typeof(RASDEVINFO)), devicesReturned);
                    }
                    else
                    {
                        throw new Exception($"RasEnumDevices failed: Error {result}");
                    }
                }
                finally
                {
                    //Free requested bytes
                    if (ptrToRasDevInfo != IntPtr.Zero)
                        Marshal.FreeHGlobal(ptrToRasDevInfo);
                }
            } while (retry);

            return rasDevInfo;
        }
        /// <summary>
        /// Returns the active connections, or null when there are none, with the same retry-on-603
        /// loop as GetRASDevices; other codes throw.
        /// </summary>
        public static RASCONN[] GetRASConnections()
        {
            RASCONN[] rasConnInfo = null;

            int size = Marshal.SizeOf(typeof(RASCONN));
            int entriesReturned = 0;

            IntPtr ptrToRasConn = IntPtr.Zero;
            bool retry = false;

            do
            {
                try
                {
                    if (ptrToRasConn != IntPtr.Zero)
                        Marshal.FreeHGlobal(ptrToRasConn);

                    ptrToRasConn = Marshal.AllocHGlobal(size);
                    Marshal.Copy(BitConverter.GetBytes(Marshal.SizeOf(typeof(RASCONN))), 0, ptrToRasConn, 4);

                    int result = RasEnumConnections(ptrToRasConn, ref size, ref entriesReturned);

                    if (result == (int)RasError.ERROR_BUFFER_TOO_SMALL)
                    {
                        //try again with the size the API asked for
                        retry = true;
                    }
                    else if (result == (int)RasError.ERROR_SUCCESS)
                    {
                        retry = false;
                        if (entriesReturned > 0)
                        {
                            rasConnInfo = CreateArrayOfType<RASCONN>(ptrToRasConn, Marshal.SizeOf(typeof(RASCONN)), entriesReturned);
                        }
                    }
                    else
                    {
                        throw new Exception($"RasEnumConnections failed: Error {result}");
                    }
                }
                finally
                {
                    if (ptrToRasConn != IntPtr.Zero)
                        Marshal.FreeHGlobal(ptrToRasConn);
                    // Clearing the pointer after freeing keeps the free at the top of the next
                    // pass from running on the released buffer.
                    ptrToRasConn = IntPtr.Zero;
                }
            } while (retry);

            return rasConnInfo;
        }


        /// <summary>
        /// Handle of the one session this class tracks, zero meaning none; DialUp stores RasDial's
        /// handle here, GetStatus queries it, and HangUp clears it whichever handle it was given.
        /// </summary>
        private static IntPtr m_pRasSession = IntPtr.Zero;

        /// <summary>
        /// Dials pEntryName with pPassword unless the tracked session is already connected or
        /// mid-connection. A failing status query on a stored handle throws out of here before any
        /// dial.
        /// </summary>
        public static void DialUp(string pEntryName, string pUserName, string pPassword)
        {
            if (IntPtr.Zero != m_pRasSession)
            {
                RASCONNSTATE status = (RASCONNSTATE)GetStatus();
                // These states count as a live or progressing session, so dialing is skipped; any
                // other state, such as Disconnected, falls through to a new RasDial.
                if (
                    RASCONNSTATE.RASCS_Connected == status ||
                    RASCONNSTATE.RASCS_PortOpened == status ||
                    RASCONNSTATE.RASCS_DeviceConnected == status ||
                    RASCONNSTATE.RASCS_AllDevicesConnected == status ||
                    RASCONNSTATE.RASCS_Authenticate == status ||
                    RASCONNSTATE.RASCS_AuthAck == status ||
                    RASCONNSTATE.RASCS_Authenticated == status)
                {
                    return;
                }
            }
            RASDIALPARAMS dialParams = new RASDIALPARAMS();
            // size comes to 1464 for this layout, and ToBytes uses it as the buffer length.
            dialParams.size = Marshal.SizeOf(dialParams);
            dialParams.entryName = pEntryName;
            dialParams.password = pPassword;
            byte[] dialParamsBytes = RASDIALPARAMS.ToBytes(dialParams);
            // RasDial writes the new session handle into m_pRasSession through the ref argument.
            int result = RasDial(IntPtr.Zero, IntPtr.Zero, dialParamsBytes, uint.MaxValue, IntPtr.Zero, ref m_pRasSession);

            // On failure a returned handle is hung up first, which clears m_pRasSession and waits
            // three seconds before the exception with the API code is thrown; if that hang-up
            // itself fails, its exception replaces this one.
            if (result != (int)RasError.ERROR_SUCCESS)
            {
                //Make sure to hang up if we have a session
                if (IntPtr.Zero != m_pRasSession)
                {
                    HangUp();
                }
                throw new Exception($"RasDial failed: Error {result}");
            }

        }
        /// <summary>
        /// Returns the tracked session's native state as an int, which DialUp casts to
        /// RASCONNSTATE; throws with the API code on failure.
        /// </summary>
        public static int GetStatus()
        {
            RASCONNSTATUS status = new RASCONNSTATUS();
            status.dwSize = (uint)Marshal.SizeOf(status);

            uint result = RasGetConnectStatus(m_pRasSession, ref status);

            if (result == (uint)RasError.ERROR_SUCCESS)
            {
                return status.rasconnstate;
            }
            throw new Exception($"RasGetConnectStatus failed: Error {result}");

        }
        [DllImport("coredll.dll", CharSet = CharSet.Auto)]
        private static extern uint RasGetConnectStatus(IntPtr pSession, ref RASCONNSTATUS lpRasConnStatus);
        /// <summary>
        /// Hangs up the session stored in m_pRasSession.
        /// </summary>
        public static void HangUp()
        {
            HangUp(m_pRasSession);
        }
        /// <summary>
        /// Hangs up hSession and clears m_pRasSession before checking the result, so the tracked
        /// handle is zero even when the call fails and throws. On success the calling thread then
        /// blocks for 3000 ms.
        /// </summary>
        public static void HangUp(IntPtr hSession)
        {
            int result = RasHangUp(hSession);
            m_pRasSession = IntPtr.Zero;

            if (result != (int)RasError.ERROR_SUCCESS)
            {
                throw new Exception($"RasHangUp failed: Error {result}");
            }
            Thread.Sleep(3000);
        }

        /// <summary>
        /// Copies count structs of type T out of unmanaged memory from ptr, stepping size bytes
        /// each: with a stride of 48, item 2 is read 96 bytes in. Address math goes through Int64
        /// so it cannot overflow an int, and a count of 0 gives an empty array.
        /// </summary>
        private static T[] CreateArrayOfType<T>(IntPtr ptr, int size, int count)
        {
            T[] arr = new T[count];

            for (int i = 0; i < count; i++)
            {
                IntPtr itemPtr = new IntPtr(ptr.ToInt64() + (i * size));
                arr[i] = (T)Marshal.PtrToStructure(itemPtr, typeof(T));
            }
            return arr;
        }


        /// <summary>
        /// Formats a new GUID as uppercase hex in braces with 8-4-4-4-12 digits, so Data1 0x1A
        /// prints as 0000001A. When CoCreateGuid returns nonzero the result is an empty string,
        /// which CreateRasEntry stores as ConnectionGUID.
        /// </summary>
        private static string NewGUID()
        {
            ConnectionManager.GUID guid = new ConnectionManager.GUID();
            string guidstring = string.Empty;
            if (0 == CoCreateGuid(ref guid))
            {
                guidstring = string.Format("{{{0:X8}-{1:X4}-{2:X4}-{3:X2}{4:X2}-{5:X2}{6:X2}{7:X2}{8:X2}{9:X2}{10:X2}}}",
                      guid.Data1, guid.Data2, guid.Data3,
                      guid.Data4[0], guid.Data4[1],
                      guid.Data4[2], guid.Data4[3],
                      guid.Data4[4], guid.Data4[5],
                      guid.Data4[6], guid.Data4[7]);
            }
            return guidstring;
        }
    }
}
