using System;
using System.IO;
using System.Runtime.InteropServices;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.IO;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using LanviRa.Resources;
using LanviRa.Utils;
using Messages = LanviRa.Resources.Messages;
using OutputError = Artech.Common.Diagnostics.OutputError;
using Context = LanviRa.Utils.Context;


namespace Jalnora.SELDAZO.ObjectDesigner
{
   /// <summary>
   /// Calls into the native licence protection library and reports licence problems in the output
   /// window.
   /// </summary>
   public static class HelperPol
   {
#if HELPERPOL_COPY // built once, as Jalnora.SELDAZO.Common.HelperPol (001), which every part reaches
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
#endif

      /// <summary>
      /// Prints a previous-version update message, or a generic licence error with links. Any extra
      /// message is added after either one.
      /// </summary>
      internal static void ShowNotAuthorizedToUseLanviRa(IGeneratorManager genManager, string message, byte protectionCode)
      {
         string licManagerPath = Path.GetFullPath(PathHelper.PackagesPath + @"\LanviRa\GxLMgr.exe");
         if(VersionUpdateHelper.HasLicenseOfPreviosVersion(protectionCode))
         {
            CommonServices.Output.Add(VersionUpdateHelper.LanviRaWebNeedsToBeUpdatedError());
         }
         else
         {
            OutputError error = new OutputError(Messages.ProblemFoundInLicenseValidation,
               new Artech.Common.Location.UrlPosition(licManagerPath, Messages.OpenLicenseManager),
               new Artech.Common.Location.UrlPosition("http://docs.example/wiki/servlet/hwikibypageid?20361",
               Messages.LanviRaLicenseDocumentationLink));
            CommonServices.Output.Add(error);
         }
         if (!string.IsNullOrEmpty(message))
         {
            CommonServices.Output.Add(new OutputError(message));
         }
      }
      
#if HELPERPOL_COPY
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
#endif
      
      /// <summary>
      /// Authorization defaults to true, so any generator guid other than the two handled here, or
      /// a run outside GeneXus, is always authorized. A cached authorization in StoreHandler skips
      /// the native check.
      /// </summary>
      public static bool CheckAuthorization(Guid guid, KBModel model, out int remainingDays, out string message, out byte protectionCode)
      {
         message = string.Empty;
         bool isAuthorized = true;
         remainingDays = -1;
         StoreHandler instance = StoreHandler.GetInstance();
         protectionCode = 0;
         if (guid == Constants.WebPanelDesignerGeneratorGUID)
         {
            protectionCode = 222;
            if (Context.IsRunningInGeneXus)
            {
               if (instance.IsAuthorizedWeb())
               {
                  isAuthorized = true;
               }
               else
               {
                  byte newProtectionHandler;
                  isAuthorized = Jalnora.SELDAZO.Common.HelperPol.CheckProtection(222, 24, 1, false, out remainingDays, out newProtectionHandler);
                  if (isAuthorized)
                  {
                     instance.SecurityHandlerWeb = newProtectionHandler;
                  }
                  else
                  {
                     // Fallback licence check, closed right away. It authorizes only while the
                     // counted designer objects are at most 20.
                     byte oldProtectionHandler;
                     isAuthorized = Jalnora.SELDAZO.Common.HelperPol.CheckProtection(228, 10, 1, true, out remainingDays, out oldProtectionHandler);
                     if (isAuthorized)
                     {
                        int count = 0;
                        IGeneratorManager generatorManager = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(guid);

                        foreach (KBObject kbObject in FormDesignerPart.GetObjects(guid, model))
                        {
                            if (!generatorManager.IgnoreForLicenseCount(kbObject))
                           {
                              count++;
                              if (count > 20)
                              {
                                 isAuthorized = false;
                              }
                           }
                        }
                        // The final decision rests on the total count, so setting the flag inside
                        // the loop has no lasting effect.
                        if (count <= 20)
                        {
                           isAuthorized = true;
                        }
                        else
                        {
                           isAuthorized = false;
                           message = string.Format(Messages.LicenseErrorTooManyPELRETECInstances, 20, count);
                        }
                     }
                  }
               }
            }
         }
         else if (guid == new Guid("a84e76c6-ccf5-4b03-a9d2-7c31c3d717e6"))
         {
            protectionCode = 233;
            if (Context.IsRunningInGeneXus)
            {
               if (instance.IsAuthorizedSD())
               {
                  isAuthorized = true;
               }
               else
               {
                  byte newProtectionHandler;
                  isAuthorized = Jalnora.SELDAZO.Common.HelperPol.CheckProtection(233, 24, 1, false, out remainingDays, out newProtectionHandler);
                  if (isAuthorized)
                  {
                     instance.SecurityHandlerSD = newProtectionHandler;
                  }
               }
            }
         }

         return isAuthorized;
      }
   }
}
