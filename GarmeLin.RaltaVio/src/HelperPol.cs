/*
 * Wraps a native protection library loaded from the packages folder. A batch session is opened
 * with a product, version and run level, and it yields a byte run handle that the close and
 * remaining-days calls take back. The library's last error code and text can be read after a
 * failing call. InicializeHelperPol should run first, so that the imports, which name only
 * ProtRun.dll, bind to the copy already loaded from that folder.
 */
using System;
using System.Runtime.InteropServices;
using Jalnora.Common.Helpers.IO;

namespace GarmeLin.RaltaVio
{
    public class HelperPol
    {
        [DllImport("ProtRun.dll", EntryPoint = "StartProtBatch")]
        static extern int StartProt(int intProd, int intVer);
        [DllImport("ProtRun.dll")]
        static extern int GetCurrentCopies();
        [DllImport("ProtRun.dll")]
        static extern int GetRemainDays();
        [DllImport("ProtRun.dll")]
        static extern int EndProt();

        /*Batch*/
        [DllImport("ProtRun.dll", EntryPoint = "EndProt")]
        static extern int EndProt(int intProd, int intVer);

        /// <summary>
        /// Writes the run handle that identifies the session for the EndProt4, GetStartDate2 and
        /// GetTotalDays2 calls.
        /// </summary>
        [DllImport("ProtRun.dll", EntryPoint = "StartProtBatch6")]
        static extern int StartProt(Byte nProd, Byte nVer, Byte nRunLevel, out Byte nRunHandler);

        [DllImport("ProtRun.dll", EntryPoint = "EndProt4")]
        static extern int EndProt(Byte nRunHandler);

        [DllImport("ProtRun.dll")]
        static extern void GetStartDate2(Byte nRunHandler, out Byte nDay, out Byte nMonth, out int nYear);

        [DllImport("ProtRun.dll")]
        static extern int GetTotalDays2(Byte nRunHandler);

       

        [DllImport("ProtRun.dll")]
        static extern int GetLastErrorCode();

        [DllImport("ProtRun.dll")]
        static extern IntPtr GetLastErrorText();

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr LoadLibrary(string lpFileName);

        

        public static void InicializeHelperPol()
        {
            // The returned module handle is discarded; the call only loads the library into the
            // process.
            LoadLibrary(PathHelper.PackagesPath + "\\LanviRa\\ProtRun.dll");
        }

        #region Public Members

        public static int GetErrorCode()
        {
            return GetLastErrorCode();
        }

        public static string GetErrorDescription()
        {
            // Copies the native ANSI text, up to its terminating null, into a managed string.
            return Marshal.PtrToStringAnsi(GetLastErrorText());
        }
        #endregion

        public static int StartProtBatch(Byte prod, Byte version, Byte runLevel, out Byte runHandler)
        {
            return StartProt(prod, version, runLevel, out runHandler);
        }

        public static int CloseProtBatch(Byte nRunHandler)
        {
            return EndProt(nRunHandler);
        }

        public static int GetRemaindDaysBatch(Byte nRunHandler)
        {
            Byte nDay, nMonth;
            int nYear;
            int nTotalDays;
            GetStartDate2(nRunHandler, out nDay, out nMonth, out nYear);
            // Throws ArgumentOutOfRangeException if the library reports an impossible date, such
            // as month zero.
            DateTime startDate = new DateTime(nYear, nMonth, nDay);
            nTotalDays = GetTotalDays2(nRunHandler);
            DateTime endDate = startDate.AddDays(nTotalDays);
            DateTime now = DateTime.UtcNow;

            // Days truncates toward zero: an end ten days and six hours ahead gives 10, twelve
            // hours past gives 0, and only a full day past gives a negative count. The end date is
            // a midnight built with no time zone and is compared with UTC now.
            return endDate.Subtract(now).Days;
        }
    }
}
