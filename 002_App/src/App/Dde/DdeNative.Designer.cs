using System;
using System.Runtime.InteropServices;
using System.Text;

namespace App.Dde
{
    public class DdeNative
    {
        public delegate System.IntPtr DdeCallback(uint uType, uint uFmt, System.IntPtr
            hConv, System.IntPtr hsz1, System.IntPtr hsz2, System.IntPtr
            hData, System.IntPtr dwData1, System.IntPtr dwData2);

        public const uint DNS_REGISTER = 0x00000001;

        public const uint DNS_UNREGISTER = 0x00000002;

        public const uint DNS_FILTERON = 0x00000004;

        public const uint DNS_FILTEROFF = 0x00000008;

        public const uint XTYPF_NOBLOCK = 0x00000002;

        public const uint XTYPF_NODATA = 0x00000004;

        public const uint XTYPF_ACKREQ = 0x00000008;

        public const uint XCLASS_MASK = 0x0000FC00;

        public const uint XCLASS_BOOL = 0x00001000;

        public const uint XCLASS_DATA = 0x00002000;

        public const uint XCLASS_FLAGS = 0x00004000;

        public const uint XCLASS_NOTIFICATION = 0x00008000;

        public const uint XTYP_ERROR = 0x00008000 | 0x00000002;

        public const uint XTYP_ADVDATA = 0x00004000 | 0x00000010;

        public const uint XTYP_ADVREQ = 0x00002000 | 0x00000020 | 0x00000002;

        public const uint XTYP_ADVSTART = 0x00001000 | 0x00000030;

        public const uint XTYP_ADVSTOP = 0x00008000 | 0x00000040;

        public const uint XTYP_EXECUTE = 0x00004000 | 0x00000050;

        public const uint XTYP_CONNECT = 0x00001000 | 0x00000060 | 0x00000002;

        public const uint XTYP_CONNECT_CONFIRM = 0x00008000 | 0x00000070 | 0x00000002;

        public const uint XTYP_XACT_COMPLETE = 0x00008000 | 0x00000080;

        public const uint XTYP_POKE = 0x00004000 | 0x00000090;

        public const uint XTYP_REGISTER = 0x00008000 | 0x000000A0 | 0x00000002;

        public const uint XTYP_REQUEST = 0x00002000 | 0x000000B0;

        public const uint XTYP_DISCONNECT = 0x00008000 | 0x000000C0 | 0x00000002;

        public const uint XTYP_UNREGISTER = 0x00008000 | 0x000000D0 | 0x00000002;

        public const uint XTYP_WILDCONNECT = 0x00002000 | 0x000000E0 | 0x00000002;

        public const uint CBR_BLOCK = 0xFFFFFFFF;

        public const uint CF_TEXT = 0x00000001;

        public const System.Int32 CP_WINANSI = 1004;

        public const System.Int32 CP_WINUNICODE = 1200;

        public const System.Int32 DDE_FACK = unchecked((int) 0x00008000);

        public const System.Int32 DDE_FNOTPROCESSED = 0x00000000;

        public const uint DMLERR_NO_ERROR = 0x0000;

        public const uint DMLERR_FIRST = 0x4000;

        public const uint DMLERR_ADVACKTIMEOUT = 0x4000;

        public const uint DMLERR_BUSY = 16385;

        public const uint DMLERR_DATAACKTIMEOUT = 16386;

        public const uint DMLERR_DLL_NOT_INITIALIZED = 16387;

        public const uint DMLERR_DLL_USAGE = 16388;

        public const uint DMLERR_EXECACKTIMEOUT = 16389;

        public const uint DMLERR_INVALIDPARAMETER = 16390;

        public const uint DMLERR_LOW_MEMORY = 16391;

        public const uint DMLERR_MEMORY_ERROR = 16392;

        public const uint DMLERR_NOTPROCESSED = 16393;

        public const uint DMLERR_NO_CONV_ESTABLISHED = 16394;

        public const uint DMLERR_POKEACKTIMEOUT = 16395;

        public const uint DMLERR_POSTMSG_FAILED = 16396;

        public const uint DMLERR_REENTRANCY = 16397;

        public const uint DMLERR_SERVER_DIED = 16398;

        public const uint DMLERR_SYS_ERROR = 16399;

        public const uint DMLERR_UNADVACKTIMEOUT = 0x4000 + 0x10;

        public const uint DMLERR_UNFOUND_QUEUE_ID = 0x4000 + 0x11;

        public const uint DMLERR_LAST = 0x4000 + 0x11;

        public const uint CBF_FAIL_SELFCONNECTIONS = 0x00001000;

        public const uint CBF_FAIL_CONNECTIONS = 0x00002000;

        public const uint CBF_FAIL_ADVISES = 0x00004000;

        public const uint CBF_FAIL_EXECUTES = 0x00008000;

        public const uint CBF_FAIL_POKES = 0x00010000;

        public const uint CBF_FAIL_REQUESTS = 0x00020000;

        public const uint CBF_FAIL_ALLSVRXACTIONS = 0x0003F000;

        public const uint CBF_SKIP_CONNECT_CONFIRMS = 0x00040000;

        public const uint CBF_SKIP_REGISTRATIONS = 0x00080000;

        public const uint CBF_SKIP_UNREGISTRATIONS = 0x00100000;

        public const uint CBF_SKIP_DISCONNECTS = 0x00200000;

        public const uint CBF_SKIP_ALLNOTIFICATIONS = 0x003C0000;

        public const uint APPCMD_CLIENTONLY = 0x00000010;

        public const uint APPCMD_FILTERINITS = 0x00000020;

        public const uint APPCMD_MASK = 0x0FF0;

        public const uint APPCLASS_STANDARD = 0x0000;

        public const uint APPCLASS_MASK = 0x000F;

        [DllImport ("user32.dll")]
        public static extern uint DdeInitialize (ref uint pidInst, DdeCallback pfnCallback, uint afCmd, uint ulRes);

        [DllImport ("user32.dll")]
        public static extern bool DdeUninitialize (uint idInst);

        [DllImport ("user32.dll")]
        public static extern IntPtr DdeConnect (uint idInst, IntPtr hszService, IntPtr hszTopic, IntPtr pCC);

        [DllImport ("user32.dll")]
        public static extern bool DdeDisconnect (IntPtr hConv);

        [DllImport ("user32.dll")]
        public static extern IntPtr DdeCreateStringHandle (uint idInst, string psz, int iCodePage);

        [DllImport ("user32.dll")]
        public static extern bool DdeFreeStringHandle (uint idInst, IntPtr hsz);

        [DllImport ("user32.dll")]
        public static extern uint DdeQueryString (uint idInst, IntPtr hsz, System.Text.StringBuilder psz, uint cchMax, System.Int32 iCodePage);

        [DllImport ("user32.dll")]
        public static extern uint DdeGetData (IntPtr hData, [Out]byte[] pDst, uint cbMax, uint cbOff);

        [DllImport ("user32.dll")]
        public static extern IntPtr DdeClientTransaction (byte[] pData, uint cbData, IntPtr hConv,
            IntPtr hszItem, uint wFmt, uint wType, uint dwTimeout, IntPtr pdwResult);

        [DllImport ("user32.dll")]
        public static extern bool DdeAbandonTransaction (uint idInst, IntPtr hConv, uint idTransaction);

        [DllImport ("user32.dll")]
        public static extern IntPtr DdeAccessData (IntPtr hData, IntPtr pcbDataSize);

        [DllImport ("user32.dll")]
        public static extern bool DdeUnaccessData (IntPtr hData);

        [DllImport ("user32.dll")]
        public static extern bool DdeFreeDataHandle (IntPtr hData);

        [DllImport ("user32.dll")]
        public static extern IntPtr DdeNameService (uint idInst, IntPtr hsz1, IntPtr hsz2, uint afCmd);

        [DllImport ("user32.dll")]
        public static extern bool DdePostAdvise (uint idInst, IntPtr hszTopic, IntPtr hszItem);

        [DllImport ("user32.dll")]
        public static extern IntPtr DdeCreateDataHandle (uint idInst, byte[] pSrc, uint cb,
            uint cbOff, IntPtr hszItem, uint wFmt, uint afCmd);

        [DllImport ("user32.dll")]
        public static extern uint DdeGetLastError (uint idInst);
    }
}
