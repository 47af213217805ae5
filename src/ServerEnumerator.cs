/*
 * Lists the names of machines visible on the network by calling the Windows NetServerEnum function
 * at information level 101. Each SERVER_INFO_101 record's name is copied into an ArrayList. Each
 * call fills an unmanaged buffer that GetServerList walks record by record, then releases with
 * NetApiBufferFree before asking again with the resume handle. The flag enums select which machine
 * roles are listed; failures are logged when server logging is on and rethrown to the caller.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Collections;
using BELMEVEL.Analytics.Logging;

namespace BELMEVEL.Analytics.BusinessObjects
{
    internal class ServerEnumerator
    {
        #region Constructor
        internal ServerEnumerator()
        {
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// ServerType flags can be combined with bitwise OR, for example SV_TYPE_SERVER |
        /// SV_TYPE_SQLSERVER. The null server and domain passed below leave those choices to
        /// NetServerEnum's defaults.
        /// </summary>
        public ArrayList GetServerList(SV_101_TYPES ServerType)
        {
            DateTime pdteStartTime = DateTime.Now;
            string pstrMethodName = "SelectAll";

            if (LogClass.ServerLogRequired) pdteStartTime = LogClass.WriteMethodStart(ClassName, pstrMethodName);

            try
            {
                int entriesread;
                int totalentries;
                int iReturn;
                IntPtr buf;
                string server = null;
                string domain = null;
                ArrayList serverNames;
                // resumehandle starts at zero for a fresh enumeration and is updated by each call,
                // so a repeat call continues where the last one stopped.
                int resumehandle = 0;
                
                serverNames = new ArrayList();
                entriesread = 0;
                totalentries = 0;

                do
                {
                    // Level 101 must match the SERVER_INFO_101 layout used to read the buffer. A
                    // prefmaxlen of -1 asks for as much data as the function will return in one
                    // buffer.
                    iReturn = NetServerEnum(server, 101, out buf, -1, ref entriesread, ref totalentries, ServerType, domain, ref resumehandle);
                    // ERROR_MORE_DATA still delivers usable entries, so both codes are read. Any
                    // other code skips reading but still reaches the free below.
                    if (iReturn == ERROR_SUCCESS || iReturn == ERROR_MORE_DATA)
                    {

                        // If so, enumerate the results.
                        if (entriesread > 0)
                        {
                            // The address is carried as a 64-bit integer so the pointer arithmetic
                            // works in both 32-bit and 64-bit processes.
                            long offset = buf.ToInt64();
                            var siInfo = new SERVER_INFO_101();

                            for (int i = 0; i < entriesread; i++)
                            {
                                siInfo = (SERVER_INFO_101)Marshal.PtrToStructure(new IntPtr(offset), typeof(SERVER_INFO_101));
                                // Records sit back to back, so each step advances by the marshaled
                                // struct size. That size depends on pointer width because the two
                                // strings are pointers.
                                offset = offset + Marshal.SizeOf(siInfo);
                                // PtrToStructure copies the string into managed memory, which is
                                // why the name stays valid after the buffer is freed.
                                serverNames.Add(siInfo.lpszServerName);
                            }
                        }
                    }

                    // Freed on every pass, since each NetServerEnum call hands back its own
                    // buffer.
                    NetApiBufferFree(buf);
                }
                while (entriesread < totalentries && entriesread != 0);

                // The loop ends once a call reads every remaining entry or reads none. For
                // example, 5 read of 5 stops after one pass, while 3 read of 10 asks again.
                return serverNames;
            }
            catch (Exception e)
            {
                if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, pstrMethodName, e.Message, pdteStartTime);
                // Rethrown after logging, so unlike the MasterDb classes the caller must handle
                // the exception.
                throw e;
            }
            finally
            {
                if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, pstrMethodName, pdteStartTime);
            }
        }
        #endregion

        #region Private class

        /// <summary>
        /// Field order and marshaling must mirror the native SERVER_INFO_101 record exactly, or
        /// every field after a mismatch would be read from the wrong offset.
        /// </summary>
        private struct SERVER_INFO_101
        {
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint dwPlatformId;
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string lpszServerName;
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public int dwVersionMajor;
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public int dwVersionMinor;
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public int dwType;
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string lpszComment;

        }

        public enum PLATFORM_ID : int
        {
            PLATFORM_ID_DOS = 300,
            PLATFORM_ID_OS2 = 400,
            PLATFORM_ID_NT = 500,
            PLATFORM_ID_OSF = 600,
            PLATFORM_ID_VMS = 700,
        }

        /// <summary>
        /// Bit flags passed straight to NetServerEnum as its server type filter.
        /// SV_TYPE_SERVER_UNIX is an alias of SV_TYPE_XENIX_SERVER, and SV_TYPE_ALL sets every bit.
        /// </summary>
        public enum SV_101_TYPES : uint
        {
            SV_TYPE_WORKSTATION = 0x00000001,
            SV_TYPE_SERVER = 0x00000002,
            SV_TYPE_SQLSERVER = 0x00000004,
            SV_TYPE_DOMAIN_CTRL = 0x00000008,
            SV_TYPE_DOMAIN_BAKCTRL = 0x00000010,
            SV_TYPE_TIME_SOURCE = 0x00000020,
            SV_TYPE_AFP = 0x00000040,
            SV_TYPE_NOVELL = 0x00000080,
            SV_TYPE_DOMAIN_MEMBER = 0x00000100,
            SV_TYPE_PRINTQ_SERVER = 0x00000200,
            SV_TYPE_DIALIN_SERVER = 0x00000400,
            SV_TYPE_XENIX_SERVER = 0x00000800,
            SV_TYPE_SERVER_UNIX = SV_TYPE_XENIX_SERVER,
            SV_TYPE_NT = 0x00001000,
            SV_TYPE_WFW = 0x00002000,
            SV_TYPE_SERVER_MFPN = 0x00004000,
            SV_TYPE_SERVER_NT = 0x00008000,
            SV_TYPE_POTENTIAL_BROWSER = 0x00010000,
            SV_TYPE_BACKUP_BROWSER = 0x00020000,
            SV_TYPE_MASTER_BROWSER = 0x00040000,
            SV_TYPE_DOMAIN_MASTER = 0x00080000,
            SV_TYPE_SERVER_OSF = 0x00100000,
            SV_TYPE_SERVER_VMS = 0x00200000,
            SV_TYPE_WINDOWS = 0x00400000,
            //win95 and WinNT
            SV_TYPE_DFS = 0x00800000,
            //Root of a DFS tree

            SV_TYPE_CLUSTER_NT = 0x01000000,
            //NT Cluster    

			SV_TYPE_TERMINALSERVER = 0x02000000,
			//NT TermSrv    

			SV_TYPE_CLUSTER_VS_NT = 0x04000000,
			//NT Cluster Virtual Server Name    

			SV_TYPE_DCE = 0x10000000,
			//IBM DSS (Directory and Secrity Services) or equivalent

			SV_TYPE_ALTERNATE_XPORT = 0x20000000,
			//return list for alternate transport

			SV_TYPE_LOCAL_LIST_ONLY = 0x40000000,
			//Return local list only

			SV_TYPE_DOMAIN_ENUM = 0x80000000,
			//Enumerate Domains
			
			SV_TYPE_ALL = 0xFFFFFFFF //handy for NetServerEnum2

		}

        /// <summary>
        /// A smaller set whose values equal SV_TYPE_SERVER, SV_TYPE_SQLSERVER,
        /// SV_TYPE_DOMAIN_MEMBER and SV_TYPE_WORKSTATION, so a cast to SV_101_TYPES keeps its
        /// meaning.
        /// </summary>
        public enum ServerTypes : uint
        {

            ALL_SERVERS = 0x00000002,
            SQL_SERVERS = 0x00000004,
            ALL_DOMAINMEMBERS = 0x00000100,
            ALL_WORKSTATIONS = 0x00000001
        }

		#endregion

		private const short ERROR_SUCCESS = 0;
		private const short ERROR_MORE_DATA = 234;
		private const uint SIZE_SI_101 = 24;
		
		#region Dll Imports
		[DllImport("netapi32.dll", EntryPoint = "NetServerEnum")]
		[SuppressUnmanagedCodeSecurity]
		static extern int NetServerEnum(
		   [MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string servername,
		   int Level,
		   out IntPtr bufPtr,
		   int prefmaxlen,
		   ref int entriesread,
		   ref int totalentries,
		   SV_101_TYPES ServerType,
		   [MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string domain,
		   ref int resumehandle);


		[DllImport("netapi32.dll", EntryPoint = "NetApiBufferFree")]
		[SuppressUnmanagedCodeSecurity]
		static extern int NetApiBufferFree(
			IntPtr buffer);

		#endregion

		#region Private Variables
		/// <summary>
		/// Log label held per instance rather than statically, set from a fixed string.
		/// </summary>
		private string ClassName = "BELMEVEL.Analytics.BusinessObjects.ServerEnmerator";
		#endregion


	}

}
