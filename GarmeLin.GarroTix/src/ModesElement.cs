/*
 * Holds the standard-action settings of one pattern instance element and decides which of those
 * actions get generated for the grid that owns it. These cover insert, update, delete, multiple
 * delete, display, export, CSV import and export, reports, pop-ups and two-pane options. Each
 * persisted setting pairs a value field with an is-default flag. Initialize sets every flag to
 * true, each public setter clears its flag, LoadFrom reads value and flag from a
 * PatternInstanceElement, and SaveTo writes back only values whose flag is false.
 * GenerateStandardAction and Condition dispatch on an action-name string, and several of their
 * branches read Parent as an IGridElement and reach instance settings through it.
 */
using System;
using System.Linq;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Exceptions;
using Artech.Common.Helpers;
using System.Collections.Generic;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Language.Parser;
using GarmeLin.SELDAZO.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Services;
using System.Globalization;
using LanviRa.Utils;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Architecture.Common;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Implements both element interfaces, so Parent, Instance and Clone are each exposed once
	/// publicly and again explicitly per interface; all of them resolve through the same m_Parent.
	/// </summary>
	public class ModesElement : IGarroTixInstanceElement, IK2BInstanceElement
	{
		/// <summary>
		/// Initialize sets this to "&lt;Unknown&gt;" and LoadFrom replaces it with the element's
		/// Name; the ElementName property exposes it read-only.
		/// </summary>
		protected string m_ElementName;
		/// <summary>
		/// Each private value field below has a matching m_Is...Default flag. True means the value
		/// was never set explicitly or came back as default from the loaded element, and SaveTo
		/// skips any property whose flag is true.
		/// </summary>
		private bool m_Insert;
		private bool m_IsInsertDefault;
		private string m_InsertCondition;
		private bool m_IsInsertConditionDefault;
		private string m_AfterInsert;
		private bool m_IsAfterInsertDefault;
		/// <summary>
		/// These public CSV and reporting fields have no is-default flags. OnLoadedFrom fills them
		/// from property definitions, and neither SaveTo nor Clone touches them.
		/// </summary>
		public bool ExportToCsv;
		public Jalnora.SELDAZO.Common.Code ExportToCsvCondition;
		public Procedure ExportToCsvLayoutObject;
		public bool ImportFromCsv;
		public ImportErrorManagementPolicyOptions ImportErrorManagementPolicy;
		public Procedure ImportFromCsvLayoutObject;
		public bool ReportEnabled;
		/// <summary>
		/// Holds the StrCode text of the loaded condition code, or null when the property returns
		/// no code; Condition("Report") returns it as is.
		/// </summary>
		public string ReportCondition;
		public Procedure ReportLayout;
		public RPT_LAYOUT.PaperSize_Enum PaperSize;
		public RPT_LAYOUT.PaperOrientation_Enum PrintOrientation;
		public int FilterColumnsByRow;

		/// <summary>
		/// These are the string values the code expects in AfterInsert, and Initialize starts from
		/// None. The setter does not check assigned values against these constants.
		/// </summary>
		public static class AfterInsertValue
		{
			public const string None = "None";
			public const string ReturnToCaller = "Return to Caller";
			public const string EntityManager = "EntityManager";
		}

		private bool m_Update;
		private bool m_IsUpdateDefault;
		private string m_UpdateCondition;
		private bool m_IsUpdateConditionDefault;
		private string m_AfterUpdate;
		private bool m_IsAfterUpdateDefault;

		public static class AfterUpdateValue
		{
			public const string None = "None";
			public const string ReturnToCaller = "Return to Caller";
			public const string EntityManager = "EntityManager";
		}

		private bool m_Delete;
		private bool m_IsDeleteDefault;
		private string m_DeleteCondition;
		private bool m_IsDeleteConditionDefault;
		private string m_AfterDelete;
		private bool m_IsAfterDeleteDefault;

		/// <summary>
		/// Delete offers only two follow-up values, while insert and update also offer
		/// EntityManager.
		/// </summary>
		public static class AfterDeleteValue
		{
			public const string None = "None";
			public const string ReturnToCaller = "Return to Caller";
		}

		/// <summary>
		/// The multiple-delete switch and its four message texts share the same value/flag scheme
		/// and are saved under their own property names.
		/// </summary>
		private bool m_MultipleDelete;
		private bool m_IsMultipleDeleteDefault;
		private string m_MultipleDeleteErrorMessage;
		private bool m_IsMultipleDeleteErrorMessageDefault;
		private string m_MultipleDeleteConfirmationMessage;
		private bool m_IsMultipleDeleteConfirmationMessageDefault;
		private string m_MultipleDeleteSuccessMessage;
		private bool m_IsMultipleDeleteSuccessMessageDefault;
		private string m_MultipleDeleteRollbackMessage;
		private bool m_IsMultipleDeleteRollbackMessageDefault;

		/// <summary>
		/// Maps an action name to the condition expression text for that action, using exact,
		/// case-sensitive string comparison. Display and LanviRa_Reserved_DisplayDA share
		/// DisplayCondition, while Refresh and both two-pane names return an empty string. Any
		/// other name, including null, falls through to an ArgumentException that carries no
		/// message.
		/// </summary>
		public string Condition(string actionName)
		{
			if (actionName == "Insert")
			{
				return this.InsertCondition;
			}
			if (actionName == "Delete")
			{
				return this.DeleteCondition;
			}
			if (actionName == "MultipleDelete")
			{
				// Multiple delete ignores DeleteCondition and uses this fixed expression instead,
				// which holds when more than one row is selected by either of the two counters.
				return "&SelectedRows.Count > 1 or &SelectedRowsAmount > 1";
			}
			if (actionName == "Display")
			{
				return this.DisplayCondition;
			}
			if (actionName == "LanviRa_Reserved_DisplayDA")
			{
				return this.DisplayCondition;
			}
			if (actionName == "Update")
			{
				return this.UpdateCondition;
			}
			if (actionName == "Refresh")
			{
				return string.Empty;
			}
			if (actionName == "Export")
			{
				return this.ExportCondition;
			}
			if (actionName == "Report")
			{
				return this.ReportCondition;
			}
			if (actionName == "LanviRa_TwoPaneUpdate" || actionName == "LanviRa_TwoPaneDelete")
			{
				return string.Empty;
			}
			throw new ArgumentException();
		}

		#region Constructors

		/// <summary>
		/// Assigns the six switches through their setters, so each of those ends up with its
		/// is-default flag false and will be saved. Initialize is not run here, so every other
		/// field keeps its type default: null strings, false flags and zero sizes.
		/// </summary>
		public ModesElement(bool allValues)
		{
			bool val;
			// The branch only copies allValues into val; for example, true turns on Delete,
			// Update, Insert, ReportEnabled, Display and Export.
			if (allValues)
			{
				val = true;
			}
			else
			{
				val = false;
			}
			this.Delete = val;
			this.Update = val;
			this.Insert = val;
			this.ReportEnabled = val;
			this.Display = val;
			this.Export = val;
		}

		/// <summary>
		/// Returns true only when the related transaction's root level has a description attribute
		/// and the grid's attribute list contains that attribute with IsControlInfoLinkeable false.
		/// Parent is expected to be an IGridElement; with any other parent, containerElement is
		/// null and the first member access throws. When the grid has no attribute list, the result
		/// is false.
		/// </summary>
		public bool DAHasNoEditControlInfo()
		{
			IGridElement containerElement = Parent as IGridElement;
			if (containerElement.RelatedTransaction != null &&
				containerElement.RelatedTransaction.Structure.Root.DescriptionAttribute != null)
			{
				if (containerElement.Attributes != null &&
					containerElement.Attributes.Attributes.Any(att => att.AttributeName == containerElement.RelatedTransaction.Structure.Root.DescriptionAttribute.Name &&
					!att.IsControlInfoLinkeable()))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Checks whether the transaction's description attribute is shown in a form that can link
		/// control info. When the grid has an attribute list, that list alone decides, and the
		/// layout content is consulted only when Attributes is null. For example, a visible,
		/// linkable description attribute in the list with UseInWorkWith false gives false, even if
		/// the layout would qualify.
		/// </summary>
		public bool HasDisplayDARequirements()
		{
			IGridElement containerElement = Parent as IGridElement;
			if (containerElement.RelatedTransaction != null &&
				containerElement.RelatedTransaction.Structure.Root.DescriptionAttribute != null)
			{
				if (containerElement.Attributes != null)
				{
					return
						containerElement.Attributes.Attributes.Any(att => att.AttributeName == containerElement.RelatedTransaction.Structure.Root.DescriptionAttribute.Name &&
							att.Visible &&
							att.UseInWorkWith &&
							att.IsControlInfoLinkeable());
				}
				else if (containerElement.LayoutContentElement != null)
				{
					// In the layout branch, a match here needs a variable sourced from "Attribute"
					// with the description attribute's name and a non-empty LayoutSlotName.
					bool hasAttributeVariable =
						containerElement.LayoutContentElement
							.LayoutVariables.Any(att => att.Source == "Attribute" &&
							att.AttributeName == containerElement.RelatedTransaction.Structure.Root.DescriptionAttribute.Name &&
							!String.IsNullOrEmpty(att.LayoutSlotName));

					// Looks across every layout attribute group for a visible, linkable attribute
					// with the description name. Unlike the attribute-list branch, UseInWorkWith
					// is not required here.
					bool hasAttributeInLayoutAttributes =
						containerElement.LayoutContentElement
							.LayoutAttributes.Any(atts => atts.Attributes.Any(att => att.AttributeName == containerElement.RelatedTransaction.Structure.Root.DescriptionAttribute.Name &&
								att.Visible &&
								att.IsControlInfoLinkeable()));

					return hasAttributeVariable || hasAttributeInLayoutAttributes;
				}
			}

			return false;
		}

		/// <summary>
		/// Decides whether the named standard action is generated, again by exact string match. The
		/// instance settings are read before the dispatch, so every call, not just Refresh, needs
		/// Parent and its Instance to resolve. Simple actions return their switch, while multiple
		/// delete, the export family, DisplayDA and the two-pane actions add further conditions on
		/// the parent grid.
		/// </summary>
		public bool GenerateStandardAction(string type)
		{
			SettingsStandardActionsElement standardActions = this.Instance.Settings.StandardActions;
			if (type == "Insert")
			{
				return Insert;
			}
			else if (type == "Update")
			{
				return Update;
			}
			else if (type == "Delete")
			{
				return Delete;
			}
			else if (type == "MultipleDelete")
			{
				// This is a direct cast, so a parent that is not an IGridElement throws
				// InvalidCastException here rather than failing later on a null.
				IGridElement dataAreaContainer = (IGridElement)Parent;
				Transaction transaction = dataAreaContainer.RelatedTransaction;
				bool allRelatedTransactionKeysFound = false;
				if (dataAreaContainer.Attributes != null)
				{
					// Every primary-key attribute of the transaction root must appear among the
					// grid attributes, compared by Key. For example, with a key of (OrderId,
					// LineId) and a grid showing only OrderId, the result is false. An empty key
					// makes All return true.
					allRelatedTransactionKeysFound = transaction.Structure.Root.PrimaryKey.All(tAtt =>
						dataAreaContainer.Attributes.Attributes.Any(att => att.Attribute?.Key == tAtt.Key));
				}
				else if (dataAreaContainer.LayoutContentElement != null)
				{
					// For layout-based grids, each key attribute can be found either as an
					// attribute-sourced layout variable or in any layout attribute group.
					allRelatedTransactionKeysFound = transaction.Structure.Root.PrimaryKey.All(tAtt =>
						dataAreaContainer.LayoutContentElement
							.LayoutVariables.Any(att => att.Source == "Attribute" && att.Attribute?.Key == tAtt.Key) ||
						dataAreaContainer.LayoutContentElement.LayoutAttributes.SelectMany(atts => atts.Attributes).Any(att => att.Attribute?.Key == tAtt.Key)
					);
				}

				// All five conditions must hold: all keys present, Delete and MultipleDelete both
				// on, the transaction is a business component, and the instance's WebFormDefaults
				// equals this exact string.
				return allRelatedTransactionKeysFound && Delete && MultipleDelete && transaction.IsBusinessComponent &&
					   Instance.WebFormDefaults == "Responsive Web Design";
			}
			else if (type == "Display")
			{
				return Display;
			}
			else if (type == "Export")
			{
				// Export, CSV export, CSV import and report all need the grid's attribute list to
				// be non-null, so a grid that only has layout content never generates them.
				return Export && ((Parent as IGridElement).Attributes != null);
			}
			else if (type == "ExportToCsv")
			{
				return ExportToCsv && ((Parent as IGridElement).Attributes != null);
			}
			else if (type == "ImportFromCsv")
			{
				return ImportFromCsv && ((Parent as IGridElement).Attributes != null);
			}
			else if (type == "Report")
			{
				return ReportEnabled && ((Parent as IGridElement).Attributes != null);
			}
			else if (type == "Refresh")
			{				
				// Refresh ignores this element's own switches and takes the instance-wide default
				// from the standard-actions settings.
				return standardActions.Refresh.DefaultMode;
			}
			else if (type == "LanviRa_Reserved_DisplayDA")
			{
				// The DisplayDA switch alone is not enough; the description attribute must also
				// meet HasDisplayDARequirements.
				return DisplayDA && HasDisplayDARequirements();
			}
			else if (type == "LanviRa_TwoPaneUpdate")
			{
				// Both two-pane actions require the grid's EditMode to be exactly "Master Detail"
				// together with their own switch.
				if ((Parent as IGridElement).EditMode == "Master Detail" && this.MasterDetailUpdate)
					return true;
				return false;
			}
			else if (type == "LanviRa_TwoPaneDelete")
			{
				if ((Parent as IGridElement).EditMode == "Master Detail" && this.MasterDetailDelete)
					return true;
				return false;
			}
			else
			{
				// Unknown action types end here with a PatternApplicationException, whereas
				// Condition throws ArgumentException for unknown names.
				throw new PatternApplicationException("Invoque Argument Error");
			}
		}

		/// <summary>
		/// True when any action that opens the transaction would be generated. The checks run in
		/// this order and stop at the first true one. Export, CSV, report, refresh and multiple
		/// delete do not count here.
		/// </summary>
		public bool InvokeTrn
		{
			get
			{
				return GenerateStandardAction("Insert") ||
					GenerateStandardAction("Update") ||
					GenerateStandardAction("Delete") ||
					GenerateStandardAction("Display") ||
					GenerateStandardAction("LanviRa_Reserved_DisplayDA") ||
					GenerateStandardAction("LanviRa_TwoPaneUpdate") ||
					GenerateStandardAction("LanviRa_TwoPaneDelete")
					;
			}
		}


		#endregion

		#region Initialization

		/// <summary>
		/// Runs Initialize so that every property starts at its default with its flag set; Clone
		/// relies on this starting state.
		/// </summary>
		public ModesElement()
		{
			Initialize();
		}

		/// <summary>
		/// Resets every persisted field to its default and marks it as default. It also clears the
		/// cached export layout object and its reference. The public CSV and reporting fields are
		/// left untouched.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Insert = false;
			m_IsInsertDefault = true;
			m_InsertCondition = "";
			m_IsInsertConditionDefault = true;
			m_AfterInsert = AfterInsertValue.None;
			m_IsAfterInsertDefault = true;
			m_Update = false;
			m_IsUpdateDefault = true;
			m_UpdateCondition = "";
			m_IsUpdateConditionDefault = true;
			m_AfterUpdate = AfterUpdateValue.None;
			m_IsAfterUpdateDefault = true;
			m_Delete = false;
			m_IsDeleteDefault = true;
			m_DeleteCondition = "";
			m_IsDeleteConditionDefault = true;
			m_AfterDelete = AfterDeleteValue.None;
			m_IsAfterDeleteDefault = true;
			m_MultipleDelete = false;
			m_IsMultipleDeleteDefault = true;
			m_MultipleDeleteErrorMessage = "";
			m_IsMultipleDeleteErrorMessageDefault = true;
			m_MultipleDeleteConfirmationMessage = "";
			m_IsMultipleDeleteConfirmationMessageDefault = true;
			m_MultipleDeleteSuccessMessage = "";
			m_IsMultipleDeleteSuccessMessageDefault = true;
			m_MultipleDeleteRollbackMessage = "";
			m_IsMultipleDeleteRollbackMessageDefault = true;
			m_Display = false;
			m_IsDisplayDefault = true;
			m_DisplayCondition = "";
			m_IsDisplayConditionDefault = true;
			m_DisplayDA = false;
			m_IsDisplayDADefault = true;
			m_Export = false;
			m_IsExportDefault = true;
			m_ExportCondition = "";
			m_IsExportConditionDefault = true;
			// The object and the reference are cleared together so the ExportLayout getter has
			// nothing stale to return or resolve.
			m_ExportLayout = null;
			m_ExportLayoutReference = null;
			m_IsExportLayoutDefault = true;
			m_PopUpAutoresize = false;
			m_IsPopUpAutoresizeDefault = true;
			m_PopUpWidth = 0;
			m_IsPopUpWidthDefault = true;
			m_PopUpHeight = 0;
			m_IsPopUpHeightDefault = true;
			m_UsePopUpInDisplayMode = false;
			m_IsUsePopUpInDisplayModeDefault = true;
			m_ShowDisplayModeInComponent = false;
			m_IsShowDisplayModeInComponentDefault = true;
			m_MasterDetailUpdate = false;
			m_IsMasterDetailUpdateDefault = true;
			m_MasterDetailDelete = false;
			m_IsMasterDetailDeleteDefault = true;
			m_NoItemSelectedCaption = "";
			m_IsNoItemSelectedCaptionDefault = true;
			m_IncludeMoreInformationAction = false;
			m_IsIncludeMoreInformationActionDefault = true;
		}
		#endregion

		#region IGarroTixInstanceElement Members

		/// <summary>
		/// The instance is taken from Parent, so a null Parent throws here and in everything that
		/// reads Instance.
		/// </summary>
		public GarroTixInstance Instance
		{
			get
			{
				return this.Parent.Instance;
			}
		}

		/// <summary>
		/// The null-conditional operator makes a missing parent yield null instead of throwing. A
		/// non-null parent that does not implement IK2BInstanceElement fails the cast.
		/// </summary>
		IK2BInstance IK2BInstanceElement.Instance
		{
			get
			{
				return ((IK2BInstanceElement)this.Parent)?.Instance;
			}
		}

		/// <summary>
		/// Casts through object so the instance can be requested as any reference type. A
		/// mismatched TData throws InvalidCastException, and a null instance returns null.
		/// </summary>
		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)this.Instance;
		}

		private IGarroTixInstanceElement m_Parent;

		/// <summary>
		/// The setter is internal, so only code in this assembly attaches the element to its owner;
		/// Clone does not copy it.
		/// </summary>
		public IGarroTixInstanceElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Parent
		{
			get
			{
				return this.Parent;
			}
		}

		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get
			{
				return this.Parent;
			}
		}

        /// <summary>
        /// Returns the same ModesElement copy as the public Clone, typed for the
        /// IK2BInstanceElement interface.
        /// </summary>
        IK2BInstanceElement IK2BInstanceElement.Clone()
        {
            return this.Clone();
        }

		internal string ElementName
		{
			get
			{
				return m_ElementName;
			}
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Every setter clears its is-default flag even when the value does not change. For
		/// example, assigning Insert = false on a fresh element still makes SaveTo write "Insert"
		/// as false.
		/// </summary>
		public bool Insert
		{
			get
			{
				return m_Insert;
			}
			set
			{
				m_Insert = value;
				m_IsInsertDefault = false;
			}
		}

		public string InsertCondition
		{
			get
			{
				return m_InsertCondition;
			}
			set
			{
				m_InsertCondition = value;
				m_IsInsertConditionDefault = false;
			}
		}

		public string AfterInsert
		{
			get
			{
				return m_AfterInsert;
			}
			set
			{
				m_AfterInsert = value;
				m_IsAfterInsertDefault = false;
			}
		}

		public bool Update
		{
			get
			{
				return m_Update;
			}
			set
			{
				m_Update = value;
				m_IsUpdateDefault = false;
			}
		}

		public string UpdateCondition
		{
			get
			{
				return m_UpdateCondition;
			}
			set
			{
				m_UpdateCondition = value;
				m_IsUpdateConditionDefault = false;
			}
		}

		public string AfterUpdate
		{
			get
			{
				return m_AfterUpdate;
			}
			set
			{
				m_AfterUpdate = value;
				m_IsAfterUpdateDefault = false;
			}
		}

		public bool Delete
		{
			get
			{
				return m_Delete;
			}
			set
			{
				m_Delete = value;
				m_IsDeleteDefault = false;
			}
		}

		public string DeleteCondition
		{
			get
			{
				return m_DeleteCondition;
			}
			set
			{
				m_DeleteCondition = value;
				m_IsDeleteConditionDefault = false;
			}
		}

		public string AfterDelete
		{
			get
			{
				return m_AfterDelete;
			}
			set
			{
				m_AfterDelete = value;
				m_IsAfterDeleteDefault = false;
			}
		}

		public bool MultipleDelete
		{
			get
			{
				return m_MultipleDelete;
			}
			set
			{
				m_MultipleDelete = value;
				m_IsMultipleDeleteDefault = false;
			}
		}

		public string MultipleDeleteErrorMessage
		{
			get
			{
				return m_MultipleDeleteErrorMessage;
			}
			set
			{
				m_MultipleDeleteErrorMessage = value;
				m_IsMultipleDeleteErrorMessageDefault = false;
			}
		}

		public string MultipleDeleteConfirmationMessage
		{
			get
			{
				return m_MultipleDeleteConfirmationMessage;
			}
			set
			{
				m_MultipleDeleteConfirmationMessage = value;
				m_IsMultipleDeleteConfirmationMessageDefault = false;
			}
		}

		public string MultipleDeleteSuccessMessage
		{
			get
			{
				return m_MultipleDeleteSuccessMessage;
			}
			set
			{
				m_MultipleDeleteSuccessMessage = value;
				m_IsMultipleDeleteSuccessMessageDefault = false;
			}
		}

		public string MultipleDeleteRollbackMessage
		{
			get
			{
				return m_MultipleDeleteRollbackMessage;
			}
			set
			{
				m_MultipleDeleteRollbackMessage = value;
				m_IsMultipleDeleteRollbackMessageDefault = false;
			}
		}
		private bool m_Display;
		private bool m_IsDisplayDefault;

		public bool Display
		{
			get
			{
				return m_Display;
			}
			set
			{
				m_Display = value;
				m_IsDisplayDefault = false;
			}
		}
		private string m_DisplayCondition;
		private bool m_IsDisplayConditionDefault;

		public string DisplayCondition
		{
			get
			{
				return m_DisplayCondition;
			}
			set
			{
				m_DisplayCondition = value;
				m_IsDisplayConditionDefault = false;
			}
		}
		private bool m_DisplayDA;
		private bool m_IsDisplayDADefault;

		public bool DisplayDA
		{
			get
			{
				return m_DisplayDA;
			}
			set
			{
				m_DisplayDA = value;
				m_IsDisplayDADefault = false;
			}
		}
		private bool m_Export;
		private bool m_IsExportDefault;

		public bool Export
		{
			get
			{
				return m_Export;
			}
			set
			{
				m_Export = value;
				m_IsExportDefault = false;
			}
		}
		private string m_ExportCondition;
		private bool m_IsExportConditionDefault;

		public string ExportCondition
		{
			get
			{
				return m_ExportCondition;
			}
			set
			{
				m_ExportCondition = value;
				m_IsExportConditionDefault = false;
			}
		}
		private Artech.Genexus.Common.Objects.Procedure m_ExportLayout;
		private KBObjectReference m_ExportLayoutReference;
		private bool m_IsExportLayoutDefault;

		/// <summary>
		/// Loads lazily. After LoadFrom only the reference is known, so the first read resolves it
		/// against Instance.Model and caches the object. The setter keeps the object and the
		/// reference in step.
		/// </summary>
		public Artech.Genexus.Common.Objects.Procedure ExportLayout
		{
			get
			{
				if (m_ExportLayout == null && m_ExportLayoutReference != null)
				{
					// Resolving needs the Parent chain to reach an Instance, and the direct cast
					// throws if the referenced object is not a Procedure.
					m_ExportLayout = (Artech.Genexus.Common.Objects.Procedure)m_ExportLayoutReference.GetKBObject(this.Instance.Model);
				}
				return m_ExportLayout;
			}
			set
			{
				m_ExportLayout = value;
				// Assigning null also drops the reference, and SaveAttribute then skips it because
				// the value is null.
				m_ExportLayoutReference = value != null ? new KBObjectReference(value) : null;
				m_IsExportLayoutDefault = false;
			}
		}
		/// <summary>
		/// Reading this property can trigger the lazy resolution above; it returns null when there
		/// is no layout.
		/// </summary>
		public string ExportLayoutName
		{
			get
			{
				return ExportLayout != null ? ExportLayout.Name : default(string);
			}
		}
		private bool m_PopUpAutoresize;
		private bool m_IsPopUpAutoresizeDefault;

		public bool PopUpAutoresize
		{
			get
			{
				return m_PopUpAutoresize;
			}
			set
			{
				m_PopUpAutoresize = value;
				m_IsPopUpAutoresizeDefault = false;
			}
		}
		/// <summary>
		/// A width or height of 0 is the value Initialize uses as the default for pop-up sizes.
		/// </summary>
		private int m_PopUpWidth;
		private bool m_IsPopUpWidthDefault;

		public int PopUpWidth
		{
			get
			{
				return m_PopUpWidth;
			}
			set
			{
				m_PopUpWidth = value;
				m_IsPopUpWidthDefault = false;
			}
		}
		private int m_PopUpHeight;
		private bool m_IsPopUpHeightDefault;

		public int PopUpHeight
		{
			get
			{
				return m_PopUpHeight;
			}
			set
			{
				m_PopUpHeight = value;
				m_IsPopUpHeightDefault = false;
			}
		}
		private bool m_UsePopUpInDisplayMode;
		private bool m_IsUsePopUpInDisplayModeDefault;

		public bool UsePopUpInDisplayMode
		{
			get
			{
				return m_UsePopUpInDisplayMode;
			}
			set
			{
				m_UsePopUpInDisplayMode = value;
				m_IsUsePopUpInDisplayModeDefault = false;
			}
		}
		private bool m_ShowDisplayModeInComponent;
		private bool m_IsShowDisplayModeInComponentDefault;

		public bool ShowDisplayModeInComponent
		{
			get
			{
				return m_ShowDisplayModeInComponent;
			}
			set
			{
				m_ShowDisplayModeInComponent = value;
				m_IsShowDisplayModeInComponentDefault = false;
			}
		}
		private bool m_MasterDetailUpdate;
		private bool m_IsMasterDetailUpdateDefault;

		public bool MasterDetailUpdate
		{
			get
			{
				return m_MasterDetailUpdate;
			}
			set
			{
				m_MasterDetailUpdate = value;
				m_IsMasterDetailUpdateDefault = false;
			}
		}
		private bool m_MasterDetailDelete;
		private bool m_IsMasterDetailDeleteDefault;

		public bool MasterDetailDelete
		{
			get
			{
				return m_MasterDetailDelete;
			}
			set
			{
				m_MasterDetailDelete = value;
				m_IsMasterDetailDeleteDefault = false;
			}
		}
		private string m_NoItemSelectedCaption;
		private bool m_IsNoItemSelectedCaptionDefault;

		public string NoItemSelectedCaption
		{
			get
			{
				return m_NoItemSelectedCaption;
			}
			set
			{
				m_NoItemSelectedCaption = value;
				m_IsNoItemSelectedCaptionDefault = false;
			}
		}
		private bool m_IncludeMoreInformationAction;
		private bool m_IsIncludeMoreInformationActionDefault;

		public bool IncludeMoreInformationAction
		{
			get
			{
				return m_IncludeMoreInformationAction;
			}
			set
			{
				m_IncludeMoreInformationAction = value;
				m_IsIncludeMoreInformationActionDefault = false;
			}
		}
		#endregion
		/// <summary>
		/// Copied from the element on both load and save, so it tracks the element this object was
		/// last synced with.
		/// </summary>
		private string m_InternalPath;
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}

		#region Load

		/// <summary>
		/// Rebuilds this object from a "Modes" element. After the type check and Initialize, it
		/// reads each property's value together with whether the element reports that property as
		/// default, so a later SaveTo round-trips the same set of explicit values. The CSV and
		/// reporting fields are read last by OnLoadedFrom.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			#region Check element type
			if (element == null)
				throw new ArgumentNullException("element");
			// The element type must match "Modes" exactly; any other type throws before any field
			// is changed.
			if (element.Type != "Modes")
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "Modes"));
			#endregion
			#region Set defaults
			// Initialize runs before reading, which also drops the cached export layout object so
			// the getter resolves the newly loaded reference.
			Initialize();
			#endregion

			m_ElementName = element.Name;

			#region reading from 'insert' xml element

			m_Insert = element.Attributes.GetPropertyValue<bool>("Insert");
			m_IsInsertDefault = element.Attributes.IsPropertyDefault("Insert");
			m_InsertCondition = element.Attributes.GetPropertyValue<string>("InsertCondition");
			m_IsInsertConditionDefault = element.Attributes.IsPropertyDefault("InsertCondition");
			// The property keys are case-sensitive and mixed in style (for example "Insert" beside
			// "afterInsert"), and SaveTo must use the same keys for values to round-trip.
			m_AfterInsert = element.Attributes.GetPropertyValue<string>("afterInsert");
			m_IsAfterInsertDefault = element.Attributes.IsPropertyDefault("afterInsert");

			#endregion
			#region reading from 'update' xml element

			m_Update = element.Attributes.GetPropertyValue<bool>("Update");
			m_IsUpdateDefault = element.Attributes.IsPropertyDefault("Update");
			m_UpdateCondition = element.Attributes.GetPropertyValue<string>("UpdateCondition");
			m_IsUpdateConditionDefault = element.Attributes.IsPropertyDefault("UpdateCondition");
			m_AfterUpdate = element.Attributes.GetPropertyValue<string>("afterUpdate");
			m_IsAfterUpdateDefault = element.Attributes.IsPropertyDefault("afterUpdate");

			#endregion
			#region reading from 'delete' xml element

			m_Delete = element.Attributes.GetPropertyValue<bool>("Delete");
			m_IsDeleteDefault = element.Attributes.IsPropertyDefault("Delete");
			m_DeleteCondition = element.Attributes.GetPropertyValue<string>("DeleteCondition");
			m_IsDeleteConditionDefault = element.Attributes.IsPropertyDefault("DeleteCondition");
			m_AfterDelete = element.Attributes.GetPropertyValue<string>("afterDelete");
			m_IsAfterDeleteDefault = element.Attributes.IsPropertyDefault("afterDelete");
			m_MultipleDelete = element.Attributes.GetPropertyValue<bool>("MultipleDelete");
			m_IsMultipleDeleteDefault = element.Attributes.IsPropertyDefault("MultipleDelete");
			m_MultipleDeleteErrorMessage = element.Attributes.GetPropertyValue<string>("MultipleDeleteErrorMessage");
			m_IsMultipleDeleteErrorMessageDefault = element.Attributes.IsPropertyDefault("MultipleDeleteErrorMessage");
			m_MultipleDeleteConfirmationMessage = element.Attributes.GetPropertyValue<string>("MultipleDeleteConfirmationMessage");
			m_IsMultipleDeleteConfirmationMessageDefault = element.Attributes.IsPropertyDefault("MultipleDeleteConfirmationMessage");
			m_MultipleDeleteSuccessMessage = element.Attributes.GetPropertyValue<string>("MultipleDeleteSuccessMessage");
			m_IsMultipleDeleteSuccessMessageDefault = element.Attributes.IsPropertyDefault("MultipleDeleteSuccessMessage");
			m_MultipleDeleteRollbackMessage = element.Attributes.GetPropertyValue<string>("MultipleDeleteRollbackMessage");
			m_IsMultipleDeleteRollbackMessageDefault = element.Attributes.IsPropertyDefault("MultipleDeleteRollbackMessage");

			#endregion
			#region reading from 'display' xml element

			m_Display = element.Attributes.GetPropertyValue<bool>("Display");
			m_IsDisplayDefault = element.Attributes.IsPropertyDefault("Display");
			m_DisplayCondition = element.Attributes.GetPropertyValue<string>("DisplayCondition");
			m_IsDisplayConditionDefault = element.Attributes.IsPropertyDefault("DisplayCondition");
			m_DisplayDA = element.Attributes.GetPropertyValue<bool>("DisplayDA");
			m_IsDisplayDADefault = element.Attributes.IsPropertyDefault("DisplayDA");

			#endregion
			#region reading from 'export' xml element

			m_Export = element.Attributes.GetPropertyValue<bool>("Export");
			m_IsExportDefault = element.Attributes.IsPropertyDefault("Export");
			m_ExportCondition = element.Attributes.GetPropertyValue<string>("ExportCondition");
			m_IsExportConditionDefault = element.Attributes.IsPropertyDefault("ExportCondition");
			// Only the reference is loaded here; the Procedure object is resolved on first access
			// to ExportLayout.
			m_ExportLayoutReference = element.Attributes.GetPropertyValue<KBObjectReference>("ExportLayoutReference");
			m_IsExportLayoutDefault = element.Attributes.IsPropertyDefault("ExportLayout");

			#endregion
			#region reading from 'popup' xml element

			m_PopUpAutoresize = element.Attributes.GetPropertyValue<bool>("popUpAutoresize");
			m_IsPopUpAutoresizeDefault = element.Attributes.IsPropertyDefault("popUpAutoresize");
			m_PopUpWidth = element.Attributes.GetPropertyValue<int>("popUpWidth");
			m_IsPopUpWidthDefault = element.Attributes.IsPropertyDefault("popUpWidth");
			m_PopUpHeight = element.Attributes.GetPropertyValue<int>("popUpHeight");
			m_IsPopUpHeightDefault = element.Attributes.IsPropertyDefault("popUpHeight");

			#endregion
			#region reading from 'display_update' xml element

			m_UsePopUpInDisplayMode = element.Attributes.GetPropertyValue<bool>("usePopUpInDisplayMode");
			m_IsUsePopUpInDisplayModeDefault = element.Attributes.IsPropertyDefault("usePopUpInDisplayMode");

			#endregion
			#region reading from 'displayandupdatemode_opentabindisplaymode' xml element

			m_ShowDisplayModeInComponent = element.Attributes.GetPropertyValue<bool>("showDisplayModeInComponent");
			m_IsShowDisplayModeInComponentDefault = element.Attributes.IsPropertyDefault("showDisplayModeInComponent");

			#endregion
			#region reading from 'MasterDetailUpdate' xml element

			m_MasterDetailUpdate = element.Attributes.GetPropertyValue<bool>("masterDetailUpdate");
			m_IsMasterDetailUpdateDefault = element.Attributes.IsPropertyDefault("masterDetailUpdate");

			#endregion
			#region readgin from 'MasterDetailDelete' xml element

			m_MasterDetailDelete = element.Attributes.GetPropertyValue<bool>("masterDetailDelete");
			m_IsMasterDetailDeleteDefault = element.Attributes.IsPropertyDefault("masterDetailDelete");
			m_NoItemSelectedCaption = element.Attributes.GetPropertyValue<string>("noItemSelectedCaption");
			m_IsNoItemSelectedCaptionDefault = element.Attributes.IsPropertyDefault("noItemSelectedCaption");
			
			#endregion
			#region reading from 'standardActions_moreInformation' xml element

			m_IncludeMoreInformationAction = element.Attributes.GetPropertyValue<bool>("IncludeMoreInformationAction");
			m_IsIncludeMoreInformationActionDefault = element.Attributes.IsPropertyDefault("IncludeMoreInformationAction");

			#endregion

			#region Additional properties

			// Runs after the flagged properties so that the CSV and reporting fields are filled
			// from the same element.
			OnLoadedFrom(element);

			#endregion
		}

		/// <summary>
		/// Reads the CSV and reporting settings through singleton property definitions. The layout
		/// references are resolved right away against the element's model. A missing reference
		/// yields null through ?., and an object that is not a Procedure yields null through as.
		/// </summary>
		private void OnLoadedFrom(PatternInstanceElement element)
		{
			ExportToCsv = ExportToCsvProperty.Instance.GetValue(element.Attributes);
			ExportToCsvCondition = ExportToCsvConditionProperty.Instance.GetValue(element.Attributes);
			ExportToCsvLayoutObject = ExportToCsvLayoutObjectProperty.Instance.GetValue(element.Attributes)?.GetKBObject(element.Instance.Model) as Procedure;

			ImportFromCsv = ImportFromCsvProperty.Instance.GetValue(element.Attributes);
			ImportErrorManagementPolicy = ImportErrorManagementPolicyProperty.Instance.GetValue(element.Attributes);
			ImportFromCsvLayoutObject = ImportFromCsvLayoutObjectProperty.Instance.GetValue(element.Attributes)?.GetKBObject(element.Instance.Model) as Procedure;

			ReportEnabled = Jalnora.SELDAZO.Common.ReportingProperties.ReportEnabledProperty.Instance.GetValue(element.Attributes);
			// Only the condition's text is kept; a null code gives a null ReportCondition.
			ReportCondition = Jalnora.SELDAZO.Common.ReportingProperties.ReportConditionProperty.Instance.GetValue(element.Attributes)?.StrCode;
			ReportLayout = Jalnora.SELDAZO.Common.ReportingProperties.ReportLayoutProperty.Instance.GetProcedure(element.Attributes);
			PaperSize = Jalnora.SELDAZO.Common.ReportingProperties.PaperSizeProperty.Instance.GetValue(element.Attributes);
			PrintOrientation = Jalnora.SELDAZO.Common.ReportingProperties.PaperOrientationProperty.Instance.GetValue(element.Attributes);
			FilterColumnsByRow = Jalnora.SELDAZO.Common.ReportingProperties.FilterColumnsByRowProperty.Instance.GetValue(element.Attributes);
		}
		#endregion

		#region Save
		/// <summary>
		/// Writes this object back into a "Modes" element. The element is cleared first and then
		/// only explicitly set, non-null values are written, all inside a serializing marker that
		/// is set at the start and reset at the end.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			#region Check element type
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Modes")
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "Modes"));
			#endregion

			#region Init
			// Clearing first means properties still at default end up absent from the element. For
			// example, if only Insert was set, the element then holds just "Insert", and a later
			// LoadFrom reports every other property as default.
			element.Initialize();
			// The marker is set silently before the writes and reset silently after them,
			// bracketing the whole save.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			#endregion

			#region saving to 'insert' xml element

			SaveAttribute(element, "Insert", m_Insert, m_IsInsertDefault);
			SaveAttribute(element, "InsertCondition", m_InsertCondition, m_IsInsertConditionDefault);
			SaveAttribute(element, "afterInsert", m_AfterInsert, m_IsAfterInsertDefault);
			#endregion

			#region saving to 'update' xml element

			SaveAttribute(element, "Update", m_Update, m_IsUpdateDefault);
			SaveAttribute(element, "UpdateCondition", m_UpdateCondition, m_IsUpdateConditionDefault);
			SaveAttribute(element, "afterUpdate", m_AfterUpdate, m_IsAfterUpdateDefault);
			#endregion

			#region saving to 'delete' xml element

			SaveAttribute(element, "Delete", m_Delete, m_IsDeleteDefault);
			SaveAttribute(element, "DeleteCondition", m_DeleteCondition, m_IsDeleteConditionDefault);
			SaveAttribute(element, "afterDelete", m_AfterDelete, m_IsAfterDeleteDefault);
			SaveAttribute(element, "MultipleDelete", m_MultipleDelete, m_IsMultipleDeleteDefault);
			SaveAttribute(element, "MultipleDeleteErrorMessage", m_MultipleDeleteErrorMessage, m_IsMultipleDeleteErrorMessageDefault);
			SaveAttribute(element, "MultipleDeleteConfirmationMessage", m_MultipleDeleteConfirmationMessage, m_IsMultipleDeleteConfirmationMessageDefault);
			SaveAttribute(element, "MultipleDeleteSuccessMessage", m_MultipleDeleteSuccessMessage, m_IsMultipleDeleteSuccessMessageDefault);
			SaveAttribute(element, "MultipleDeleteRollbackMessage", m_MultipleDeleteRollbackMessage, m_IsMultipleDeleteRollbackMessageDefault);

			#endregion
			#region saving to 'display' xml element

			SaveAttribute(element, "Display", m_Display, m_IsDisplayDefault);
			SaveAttribute(element, "DisplayCondition", m_DisplayCondition, m_IsDisplayConditionDefault);
			SaveAttribute(element, "DisplayDA", m_DisplayDA, m_IsDisplayDADefault);

			#endregion
			#region saving to 'export' xml element

			SaveAttribute(element, "Export", m_Export, m_IsExportDefault);
			SaveAttribute(element, "ExportCondition", m_ExportCondition, m_IsExportConditionDefault);
			// The export layout is persisted by reference under "ExportLayoutReference", guarded
			// by the same flag the ExportLayout setter clears.
			SaveAttribute(element, "ExportLayoutReference", m_ExportLayoutReference, m_IsExportLayoutDefault);

			#endregion
			#region saving to 'popup' xml element

			SaveAttribute(element, "popUpAutoresize", m_PopUpAutoresize, m_IsPopUpAutoresizeDefault);
			SaveAttribute(element, "popUpWidth", m_PopUpWidth, m_IsPopUpWidthDefault);
			SaveAttribute(element, "popUpHeight", m_PopUpHeight, m_IsPopUpHeightDefault);

			#endregion
			#region saving to 'display_update' xml element

			SaveAttribute(element, "usePopUpInDisplayMode", m_UsePopUpInDisplayMode, m_IsUsePopUpInDisplayModeDefault);

			#endregion
			#region saving to 'displayandupdatemode_opentabindisplaymode' xml element

			SaveAttribute(element, "showDisplayModeInComponent", m_ShowDisplayModeInComponent, m_IsShowDisplayModeInComponentDefault);

			#endregion
			#region saving to 'MasterDetailUpdate' xml element

			SaveAttribute(element, "masterDetailUpdate", m_MasterDetailUpdate, m_IsMasterDetailUpdateDefault);

			#endregion
			#region saving to 'MasterDetailDelete' xml element

			SaveAttribute(element, "masterDetailDelete", m_MasterDetailDelete, m_IsMasterDetailDeleteDefault);
			SaveAttribute(element, "noItemSelectedCaption", m_NoItemSelectedCaption, m_IsNoItemSelectedCaptionDefault);

			#endregion
			#region saving to 'standardActions_moreInformation' xml element

			SaveAttribute(element, "IncludeMoreInformationAction", m_IncludeMoreInformationAction, m_IsIncludeMoreInformationActionDefault);

			#endregion
			// Records the path of the element just written, mirroring what LoadFrom does.
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Writes a property only when it was set explicitly and its value is non-null. For
		/// example, an explicit Insert of false is written, while an explicit InsertCondition of
		/// null is skipped. Values arrive boxed as object and are set without raising change
		/// notifications.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}
		#endregion

		#region Clone
		/// <summary>
		/// Builds the copy through the public setters, so every copied property in the clone has
		/// its flag false and will be saved unless it is null. Parent, InternalPath and the CSV and
		/// reporting fields are not copied, and the element name stays "&lt;Unknown&gt;".
		/// </summary>
		public ModesElement Clone()
		{
			ModesElement clon = new ModesElement();
			#region   Element Properties

			clon.Insert = this.Insert;
			clon.InsertCondition = this.InsertCondition;
			clon.AfterInsert = this.AfterInsert;
			clon.Update = this.Update;
			clon.UpdateCondition = this.UpdateCondition;
			clon.AfterUpdate = this.AfterUpdate;
			clon.Delete = this.Delete;
			clon.DeleteCondition = this.DeleteCondition;
			clon.AfterDelete = this.AfterDelete;
			clon.MultipleDelete = this.MultipleDelete;
			clon.MultipleDeleteErrorMessage = this.MultipleDeleteErrorMessage;
			clon.MultipleDeleteConfirmationMessage = this.MultipleDeleteConfirmationMessage;
			clon.MultipleDeleteSuccessMessage = this.MultipleDeleteSuccessMessage;
			clon.MultipleDeleteRollbackMessage = this.MultipleDeleteRollbackMessage;
			clon.Display = this.Display;
			clon.DisplayCondition = this.DisplayCondition;
			clon.DisplayDA = this.DisplayDA;
			clon.Export = this.Export;
			clon.ExportCondition = this.ExportCondition;
			// Reading ExportLayout may resolve the reference through this element's Instance, so
			// Parent must be set when cloning with an unresolved layout. The clone then receives
			// both the object and a new reference.
			clon.ExportLayout = this.ExportLayout;
			clon.PopUpAutoresize = this.PopUpAutoresize;
			clon.PopUpWidth = this.PopUpWidth;
			clon.PopUpHeight = this.PopUpHeight;
			clon.UsePopUpInDisplayMode = this.UsePopUpInDisplayMode;
			clon.ShowDisplayModeInComponent = this.ShowDisplayModeInComponent;
			clon.MasterDetailUpdate = this.MasterDetailUpdate;
			clon.MasterDetailDelete = this.MasterDetailDelete;
			clon.NoItemSelectedCaption = this.NoItemSelectedCaption;
			clon.IncludeMoreInformationAction = this.IncludeMoreInformationAction;
			#endregion
			return clon;
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return this.Clone();
		}
		#endregion 

		#region GetElement

		/// <summary>
		/// This element has no children. An empty path returns this element, and any other path
		/// throws with its first segment named in the message.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			// Current level
			if (path.Count == 0)
				return this;

			// Child not found!
			string name = path[0];
			throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.",
															 name,
															 GetType()));
		}
		#endregion

		#region ToString
		/// <summary>
		/// Formats the four main switches using the current culture, for example "Standard
		/// actions-&gt;Ins: True, Upd: False, Del: True, Exp: False".
		/// </summary>
		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, "Standard actions->Ins: {0}, Upd: {1}, Del: {2}, Exp: {3}",
											Insert,
											Update,
											Delete,
											Export);
		}
		#endregion   
	}
}
