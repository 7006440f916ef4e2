// Licence helper called by this assembly (Package, EventsHandlers, VersionUpdateHelper) and by other parts as
// Jalnora.SELDAZO.Common.HelperPol. Its text is that of the fullest copy (002 Jalnora.SELDAZO.ObjectDesigner.HelperPol),
// less the members that need the designer part's own types (ShowNotAuthorizedToUseLanviRa, CheckAuthorization).
using System;
using System.Runtime.InteropServices;
using Artech.Common.Helpers.IO;

namespace Jalnora.SELDAZO.Common
{
   /// <summary>
   /// Calls into the native licence protection library and reports licence problems in the output
   /// window.
   /// </summary>
   public static class HelperPol
   {
      #region Externals

      [DllImport("ProtRun.dll", EntryPoint = "StartProtBatch")]
      extern static int StartProt(int intProd, int intVer);

      [DllImport("ProtRun.dll", EntryPoint = "GetCurrentCopies")]
      extern static int GetCurrentCopies();

      [DllImport("ProtRun.dll", EntryPoint = "GetRemainDays")]
      extern static int GetRemainDays();

      [DllImport("ProtRun.dll", EntryPoint = "EndProt")]
      extern static int EndProt();

      [DllImport("ProtRun.dll", EntryPoint = "EndProt")]
      extern static int EndProt(int intProd, int intVer);

      [DllImport("ProtRun.dll", EntryPoint = "StartProtBatch6")]
      extern static int StartProt(byte nProd, byte nVer, byte nRunLevel, out byte nRunHandler);

      [DllImport("ProtRun.dll", EntryPoint = "EndProt4")]
      extern static int EndProt(byte nRunHandler);

      [DllImport("ProtRun.dll", EntryPoint = "GetStartDate2")]
      extern static void GetStartDate2(byte nRunHandler, out byte nDay, out byte nMonth, out int nYear);

      [DllImport("ProtRun.dll", EntryPoint = "GetTotalDays2")]
      extern static int GetTotalDays2(byte nRunHandler);

      [DllImport("ProtRun.dll", EntryPoint = "GetLastErrorCode")]
      extern static int GetLastErrorCode();

      [DllImport("ProtRun.dll", EntryPoint = "GetLastErrorText")]
      extern static IntPtr GetLastErrorText();

      [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
      static extern IntPtr LoadLibrary(string lpFileName);


        /// <summary>
        /// Loads the native library from the packages folder before any DllImport call, so the
        /// calls resolve to that copy.
        /// </summary>
        public static void InicializeHelperPol()
        {
            LoadLibrary(PathHelper.PackagesPath + @"\LanviRa\ProtRun.dll");
        }


        public static int GetErrorCode()
        {
            return GetLastErrorCode();
        }

        public static string GetErrorDescription()
        {
            return Marshal.PtrToStringAnsi(GetLastErrorText());
        }

      /// <summary>
      /// Checks the protection levels.
      /// </summary>
      /// <param name="prod">The product id.</param>
      /// <param name="version">The version id.</param>
      /// <param name="runLevel">The run level.</param>
      /// <param name="runHandler">The run handler that is used when calling to close the protection</param>
      /// <returns>if it has license</returns>
      public static int StartProtBatch(byte prod, byte version, byte runLevel, out byte runHandler)
      {
         return StartProt(prod, version, runLevel, out runHandler);
      }

      /// <summary>
      /// Ends the batch protection.
      /// </summary>
      /// <param name="nRunHandler">The run handler.</param>
      /// <returns></returns>
      public static int CloseProtBatch(byte nRunHandler)
      {
         return EndProt(nRunHandler);
      }


      /// <summary>
      /// Remaining days are the start date plus the total days, minus the current UTC time, in
      /// whole days. For example, a start of 1 March plus 30 days, checked at noon on 20 March,
      /// leaves 10 days. The result is negative once the period has run out.
      /// </summary>
      public static int GetRemaindDaysBatch(byte nRunHandler)
      {
         byte day, month;
         int year;
         int remainingDays;

         GetStartDate2(nRunHandler,out day, out month, out year);            
         DateTime startDate = new DateTime(year, month, day);

         int totalDays = GetTotalDays2(nRunHandler);

         TimeSpan remainingTime = startDate.AddDays(totalDays) - DateTime.UtcNow;

         remainingDays = remainingTime.Days;                                 

         return remainingDays;
      }           


      #endregion

      /// <summary>
      /// Any nonzero result from the native start call counts as authorized. The handler stays open
      /// unless closeProtection is set; open handlers are kept by the caller. remainingDays stays
      /// -1 when the check fails.
      /// </summary>
      public static bool CheckProtection(byte productId, byte versionId, int runlevel, bool closeProtection, out int remainingDays, out byte handler)
      {
         bool result = false;
         remainingDays = -1;

         InicializeHelperPol();

         if (StartProtBatch(productId, versionId, (byte)runlevel, out handler) != 0) // 1 is an OK result
         {
            remainingDays = GetRemaindDaysBatch(handler);
            result = true;

            if (closeProtection)
               CloseProtBatch(handler);
         }

         return result;
      }
   }
}
