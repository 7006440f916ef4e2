using System;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.ValriRex.Custom;
using GarmeLin.ValriRex.Editor;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Definition;
using Artech.Packages.Patterns.Objects;
using Microsoft.Practices.CompositeUI.EventBroker;
using GarmeLin.SELDAZO.Common;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Artech.Common.Helpers.IO;

namespace GarmeLin.ValriRex
{
#if HELPERPOL_COPY // built once, as Jalnora.SELDAZO.Common.HelperPol (001), which the validator calls
   /// <summary>
   /// Thin wrapper over the native ProtRun.dll entry points; every member is static and no state is
   /// kept here.
   /// </summary>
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
      [DllImport("ProtRun.dll")]
      static extern int EndProt(int intProd, int intVer);


      /// <summary>
      /// The six-argument start returns a run handle through nRunHandler; later calls that take a
      /// handle expect this value.
      /// </summary>
      [DllImport("ProtRun.dll", EntryPoint = "StartProtBatch6")]
      static extern int StartProt(byte nProd, byte nVer, byte nRunLevel, out byte nRunHandler);

      [DllImport("ProtRun.dll", EntryPoint = "EndProt4")]
      static extern int EndProt(byte nRunHandler);

      [DllImport("ProtRun.dll")]
      static extern void GetStartDate2(byte nRunHandler, out byte nDay, out byte nMonth, out int nYear);

      [DllImport("ProtRun.dll")]
      static extern int GetTotalDays2(byte nRunHandler);

      [DllImport("ProtRun.dll")]
      static extern int GetLastErrorCode();
      [DllImport("ProtRun.dll")]
      static extern IntPtr GetLastErrorText();
      [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
      static extern IntPtr LoadLibrary(string lpFileName);
      /// <summary>
      /// Loads ProtRun.dll from the packages folder by full path so the DllImport calls below bind
      /// to that copy rather than one found on the default search path. Call this before any other
      /// member.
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

      public static int StartProtBatch(byte prod, byte version, byte runLevel, out byte runHandler)
      {
         return StartProt(prod, version, runLevel, out runHandler);
      }
      public static int CloseProtBatch(byte nRunHandler)
      {
         return EndProt(nRunHandler);
      }
      /// <summary>
      /// Days left = start date + total days - now, truncated toward zero. Example: start on day 1
      /// of a month, 30 total days, now day 21 at noon gives 9 whole days. Past expiry gives a
      /// negative count.
      /// </summary>
      public static int GetRemaindDaysBatch(byte nRunHandler)
      {
         byte day;
         byte month;
         int year;
         GetStartDate2(nRunHandler, out day, out month, out year);
         // Throws ArgumentOutOfRangeException if the native call returns a day, month or year that
         // is not a valid date.
         DateTime dateStart = new DateTime(year, month, day);
         int totalDays = GetTotalDays2(nRunHandler);
         DateTime dateExpiration = dateStart.AddDays(totalDays);
         // The current time is taken in UTC while the start date has no time part, so the result
         // can shift by one near midnight depending on the local offset.
         DateTime hoy = DateTime.UtcNow;
         return dateExpiration.Subtract(hoy).Days;
      }
   }
#endif
   /// <summary>
   /// Registers the form pattern with the environment and hands out its build, validation,
   /// versioning, editor and custom-type services.
   /// </summary>
   public class ValriRexPattern : PatternImplementation
   {
      public static Guid Id
      {
         get
         {
            return LanviRa.Utils.Constants.ValriRexGUID;
         }
      }

      /// <summary>
      /// Registers the editor for the responsive-sizes type and subscribes this object to the
      /// environment's events, so OnBeforeSaveDocument is wired only after Initialize runs.
      /// </summary>
      public override void Initialize()
      {
         base.Initialize();

         DescriptionProvider.AddUITypeEditor<ValriRexResponsiveSizes, ValriRexResponsiveSizesUITypeEditor>();

         EventsService.Events.Participate(this);
      }

      #region Synchronization

      /// <summary>
      /// Keeps a generated form in step with its record definition before the definition is saved.
      /// </summary>
      [EventSubscription("event://UI/BeforeSaveKBObject")]
      void OnBeforeSaveDocument(object sender, KBObjectCancelEventArgs e)
      {
         // Leaves the save untouched when the pattern definition is not loaded.
         if (K2BPattern.TrnForm.Instance.Definition == null)
            return;

         Transaction trx = e.KBObject as Transaction;

         // Only structure edits matter here; other saves of the same object leave the instance as
         // it is.
         if (trx != null && trx.Structure.Dirty)
         {
            PatternInstance instance = K2BPattern.TrnForm.Instance.GetInstance(trx);

            if (instance != null)
            {
               // The parent is reset to the object being saved before the updater runs, so the
               // updater sees the edited structure.
               instance.Parent = trx;

               ValriRexTransactionUpdater.ApplyAfterStructureChange(instance, trx);
            }
         }
      }

      #endregion

      public static PatternDefinition Definition
      {
         get
         {
            return PatternEngine.GetPatternDefinition(ValriRexPattern.Id);
         }
      }

      public override IPatternBuildProcess GetBuildProcess()
      {
         return new ValriRexBuildProcess();
      }

      public override IDefaultInstanceGenerator GetInstanceGenerator()
      {
         return new ValriRexInstanceGenerator();
      }

      public override IPatternValidator GetInstanceValidator()
      {
         return new ValriRexInstanceValidator();
      }

      public override IPatternVersionAdapter GetInstanceVersionAdapter()
      {
         return new ValriRexVersionAdapter();
      }

      public override IPatternVersionAdapter GetSettingsVersionAdapter()
      {
         return new ValriRexSettingsVersionAdapter();
      }

      public override IPatternCustomTypeSupport GetCustomTypeSupport()
      {
         return new ValriRexPatternCustomTypeSupport();
      }

      public override IPatternEditorHelper GetInstanceEditorHelper()
      {
         return new ValriRexEditorHelper();
      }

      public override IPatternCustomProperties GetCustomProperties()
      {
         return new ValriRexCustomProperties();
      }
   }
}
