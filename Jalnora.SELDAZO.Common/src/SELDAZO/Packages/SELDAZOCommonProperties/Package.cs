/*
 * Registers the LanviRaCommon package with the host. Initialization adds the general-settings
 * object type, post-initialization attaches extended property definitions for several object
 * kinds, and the package declares a derived web panel descriptor that marks layout objects. On
 * each knowledge base open it subscribes a shared event handler. When running inside GeneXus, it
 * also warns in the output about a licence that is close to expiring.
 */
using Artech.Architecture.BL.Framework.Packages;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common;
using Artech.Genexus.Common.Objects;
using Context = LanviRa.Utils.Context;

namespace SELDAZO.Packages.SELDAZOCommonProperties
{
	[Guid("5784e5e1-c909-4e20-a4b6-c2186e7989d5")]
	public class Package : AbstractPackage, IGxPackageBL
	{
		EventsHandlers _eventHandlers;

		public override string Name
		{
			get
			{
				return "LanviRaCommon";
			}
		}

		/// <summary>
		/// Stays null until the first knowledge base opens, since the handler is created only in
		/// OnAfterOpenKB.
		/// </summary>
		public EventsHandlers EventHandlers => _eventHandlers;

		public override void Initialize(IGxServiceProvider services)
		{
			base.Initialize(services);
			LoadObjectTypes();
		}

		/// <summary>
		/// A single handler instance is created on the first knowledge base open and joins the global
		/// event stream once; it joins each opened knowledge base's event stream.
		/// </summary>
		public override void OnAfterOpenKB(object sender, KBEventArgs e)
		{
			base.OnAfterOpenKB(sender, e);
			if (_eventHandlers == null)
			{
				_eventHandlers = new EventsHandlers();
				EventsService.Events.Participate(_eventHandlers);
			}
			e.KB.Events.Participate(_eventHandlers);

			// The licence check runs on every knowledge base open, after the handler is attached.
			CheckRemainingLanviRaLicences();

		}

		void LoadObjectTypes()
		{
			AddObjectType<SELDAZOGeneralSettings>();
		}

		/// <summary>
		/// Outside GeneXus, the check returns before touching the protection helper. A warning
		/// appears only when the remaining days are between 0 and 5. From 2 to 5 days, the N-days
		/// message is printed with the count. At 1 day, the tomorrow message is printed. At 0,
		/// nothing is printed. For example, daysLeft 3 prints the N-days message with 3.
		/// </summary>
		void CheckRemainingLanviRaLicences()
		{
			if (!Context.IsRunningInGeneXus)
				return;

			HelperPol.InicializeHelperPol();
			byte hBatch;
			// The remaining days are read from hBatch only after a nonzero return from
			// StartProtBatch.
			if (HelperPol.StartProtBatch(222, 24, (byte)1, out hBatch) != 0)
			{
				int daysLeft = HelperPol.GetRemaindDaysBatch(hBatch);
				if (daysLeft >= 0 && daysLeft <= 5)
				{
					if (daysLeft > 1)
						CommonServices.Output.AddWarningLine(String.Format(LanviRa.Resources.Messages.LicenseWarningNDays, daysLeft));

					if (daysLeft == 1)
						CommonServices.Output.AddWarningLine(LanviRa.Resources.Messages.LicenseWarningTomorrow);

				}
			}
			HelperPol.CloseProtBatch(hBatch);
		}

		/// <summary>
		/// Each of the six objects supplies a property definition key and its extra properties, and
		/// PostInitialize registers them in this order.
		/// </summary>
		IEnumerable<ExtendPropertiesBase> GetAllExtendedObjects()
		{
			yield return new ExtendTransactionAttribute();
			yield return new ExtendTransaction();
			yield return new ExtendWebPanel();
			yield return new ExtendModel();
			yield return new ExtendProcedure();
			yield return new ExtendDomain();
		}

		public override void  PostInitialize()
		{
			foreach (var extendObjects in GetAllExtendedObjects())
			{
				AddPropertiesDefinition(extendObjects.PropertyDefinitionKey, extendObjects.ExtendProperties());
			}
		}

		/// <summary>
		/// Declares one derived web panel kind named BasicLayoutWeb, flagged with IsLayout and
		/// given the business component module interface type. LayoutObjectCache looks up layout
		/// objects by this same name, so the two strings must stay equal.
		/// </summary>
		public override IEnumerable<KBObjectDerivedDescriptor> GetKBObjectDerivedDescriptors()
		{
			List<KBObjectDerivedDescriptor> descriptors = new List<KBObjectDerivedDescriptor>();

			KBObjectDerivedDescriptor layoutDescriptor = new KBObjectDerivedDescriptor(KBObjectDescriptor.Get<WebPanel>(), "BasicLayoutWeb", "WWLayout");
			layoutDescriptor.Properties[PropertiesConstants.IsLayout] = true;
			layoutDescriptor.ModuleInterfaceType = ModuleInterfaceType.BusinessComponent;
			descriptors.Add(layoutDescriptor);
			return descriptors;
		}
	}

	/// <summary>
	/// Property names shared by the package's property extensions and the code that reads them.
	/// Changing a value changes the name used wherever that constant is read.
	/// </summary>
	public static class PropertiesConstants
	{
		public const string AutoLinkPropertyInTransactionAttribute = "AutoLink";
		public const string AutoLinkWebPanelPropertyInTransactionAttribute = "LinkTo";
		public const string AutoLinkWebPanelParametersPropertyInTransactionAttribute = "LinkToParameters";
		public const string AfterInsertInTransaction = "LanviRa_AfterInsert";
		public const string AfterUpdateInTransaction = "LanviRa_AfterUpdate";
		public const string AfterDeleteInTransaction = "LanviRa_AfterDelete";
		public const string NavigationConverted = "LanviRa_NavigationConverted";
		public const string EditMode = "LanviRa_EditMode";
		public const string InsertTitle = "LanviRa_InsertTitle";
		public const string UpdateTitle = "LanviRa_UpdateTitle";
		public const string DeleteTitle = "LanviRa_DeleteTitle";
		public const string DisplayTitle = "LanviRa_DisplayTitle";
		public const string PopUpAutoresize = "LanviRa_PopUpAutoresize";
		public const string PopUpWidth = "LanviRa_PopUpWidth";
		public const string PopUpHeight = "LanviRa_PopUpHeight";
		public const string LayoutHasEventsCode = "LanviRa_LayoutTypeHasEventsCode";
		public const string LayoutHasVariables = "LanviRa_LayoutTypeHasVariables";
		public const string LayoutTabbedViewObject = "LanviRa_TabbedViewObject";
		public const string LayoutSelectionDynamicLayoutObject = "LayoutSelectionDynamicLayoutObject";
		public const string LayoutSelectionSummaryPositionImage = "LayoutSelectionSummaryPositionImage";
		public const string GridSettingsLayoutObject = "GridSettingsLayoutObject";
		public const string CSVImportLayoutObject = "CSVImportLayoutObject";
		public const string BaseTrn = "BaseTrn";

		/// <summary>
		/// Set to true on the layout descriptor in GetKBObjectDerivedDescriptors.
		/// </summary>
		public static readonly string IsLayout = "LanviRa_IsLayout";
	}
}
