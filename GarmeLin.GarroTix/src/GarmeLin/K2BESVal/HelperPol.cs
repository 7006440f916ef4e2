using System;
using System.Runtime.InteropServices;

namespace GarmeLin.K2BESVal
{
    public class HelperPol
    {

        [DllImport("ProtRun.dll", EntryPoint = "StartProtBatch")]
        private static extern int StartProt(int intProd, int intVer);

        [DllImport("ProtRun.dll", EntryPoint = "GetCurrentCopies")]
        private static extern int GetCurrentCopies();

        [DllImport("ProtRun.dll", EntryPoint = "GetRemainDays")] 
        private static extern int GetRemainDays();

        [DllImport("ProtRun.dll", EntryPoint = "EndProt")]
        private static extern int EndProt();


        /// <summary>
        /// Same native entry point as the parameterless EndProt, declared with product and version
        /// arguments.
        /// </summary>
        [DllImport("ProtRun.dll", EntryPoint = "EndProt")]
        private static extern int EndProt(int intProd, int intVer);

#if HELPERPOL_COPY // built once, as Jalnora.SELDAZO.Common.HelperPol (001), which the validator calls
        [DllImport("ProtRun.dll", EntryPoint = "StartProtBatch6")]
        private static extern int StartProt(byte nProd, byte nVer, byte nRunLevel, out byte nRunHandler);
        [DllImport("ProtRun.dll", EntryPoint = "EndProt4")]
        private static extern int EndProt(byte nRunHandler);
        [DllImport("ProtRun.dll", EntryPoint = "GetStartDate2")]
        private static extern void GetStartDate2(byte nRunHandler, out byte nDay, out byte nMonth, out Int32 nYear);
        [DllImport("ProtRun.dll", EntryPoint = "GetTotalDays2")]
        private static extern int GetTotalDays2(byte nRunHandler);

        [DllImport("ProtRun.dll", EntryPoint = "GetLastErrorCode")]
        private static extern int GetLastErrorCode();

        [DllImport("ProtRun.dll", EntryPoint = "GetLastErrorText")]
        private static extern IntPtr GetLastErrorText();

        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", CharSet = CharSet.Auto)]
        static extern IntPtr LoadLibrary(string lpFileName);


        public static void InicializeHelperPol()
        {
            // Loading the library by full path up front lets the later DllImport calls, which name
            // only the file, resolve to this copy; the returned handle is not kept.
            IntPtr hModule = LoadLibrary(Artech.Common.Helpers.IO.PathHelper.PackagesPath + "\\LanviRa\\ProtRun.dll");
        }

#endif

        public static int StartProtection(int ProductId, int VersionId)
        {
            return StartProt(ProductId, VersionId);
        }

        public static int GetCopies()
        {
            return GetCurrentCopies();
        }

        public static int GetRemainingDays()
        {
            return GetRemainDays();
        }

        public static int CloseProtection()
        {
            return EndProt();
        }


        public static int CloseProtection(int ProductId, int VersionId)
        {
            return EndProt(ProductId, VersionId);
        }

#if HELPERPOL_COPY
        public static int GetErrorCode()
        {
            return GetLastErrorCode();
        }

        public static string GetErrorDescription()
        {
            return System.Runtime.InteropServices.Marshal.PtrToStringAnsi(GetLastErrorText());
        }

        public static int StartProtBatch(byte prod, byte version, byte runLevel, out byte runHandler)
        {
            return StartProt(prod, version, runLevel, out runHandler);
        }
        public static int CloseProtBatch(byte nRunHandler)
        {
            return EndProt(nRunHandler);
        }

        public static int GetRemaindDaysBatch(byte nRunHandler)
        {
            byte nDay;
            byte nMonth;
            Int32 nYear;
            GetStartDate2(nRunHandler, out nDay, out nMonth, out nYear);
            // The year is a full Int32 while day and month are single bytes; the DateTime
            // constructor throws if the library returns an impossible date.
            DateTime startDate = new DateTime(nYear, nMonth, nDay);

            int nTotalDays;
            nTotalDays = GetTotalDays2(nRunHandler);

            // Example: a start date of the 1st of a month plus 30 total days gives an end date on
            // the 31st; the remaining count is that end minus the current moment.
            DateTime endDate = startDate.AddDays(nTotalDays);
            // The current moment is taken in UTC while the start date is built with no time zone,
            // so the result can be off by the local offset near midnight.
            DateTime currentDate = DateTime.UtcNow;
            // TimeSpan.Days truncates toward zero, so a partial last day counts as 0, and the
            // result goes negative once the end date has passed.
            return endDate.Subtract(currentDate).Days;
        }

#endif

    }
}
