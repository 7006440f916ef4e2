/*
 * Attaches the web form node's design metadata to the WebFormNode class and adds its activity log
 * properties. Groups of ControlDef, MethodDef and VariableDef attributes, together with
 * NodeDefinition, all decorate the single WebFormNode declaration, so any code that reads
 * attributes from that type sees every group together. Three of the four properties keep their
 * values in the node's keyed property store through GetPropertyValue and SetPropertyValue, each
 * under a string key equal to its own name. ActivityLogClass instead reads and writes through the
 * LanviRaOverlayClassProperty helper. The property attributes carry the category, description and
 * resolver strings that belong with each property.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Design;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

using Jalnora.Common.Framework.IO;
using Jalnora.Common.Framework.Messages;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers.Reflection;
using Jalnora.Common.Helpers.IO;
using Jalnora.Common.Helpers.Activity;

using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Structure;
using Jalnora.Udm.Framework.References;
using Jalnora.Udm.Framework.Validations;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.Visual;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Expressions;
using Jalnora.Genexus.Common.Expressions.Data;
using Jalnora.Genexus.Common.Expressions.Data.Named;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Media;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Collections;

using Jalnora.Common.Framework.Organization;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Attributes;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Reflection;
using Jalnora.SELDAZO.Common.Launcher;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Parts;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.UIControls;
using Jalnora.SELDAZO.Common.Type.Editor;
using Jalnora.SELDAZO.Common.Objects.ActionDesigner.ObjectTree;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Configuration;
using Jalnora.SELDAZO.ObjectDesigner.Configuration.UI;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Bases;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Bases;
using Jalnora.SELDAZO.ObjectDesigner.Preview;

using Jalnora.SELDAZO.ObjectDesigner.Preview.Default;
using Jalnora.SELDAZO.ObjectDesigner.Preview.Screens;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Languages.Cs;

using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.Extensions;
using System.Linq.Expressions;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Windows.Forms.Layout;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region ControlDef attributes
		// The #region lines are preprocessor directives, not code, so they do not separate these
		// attributes from the class; every ControlDef, MethodDef and VariableDef below applies to
		// the WebFormNode declaration after them. Each ControlDef pairs a first name with a fourth
		// string, for example PopOverUserControlName with PopOver_UC. The enum arguments are
		// written as casts of numbers. MethodVisibilityType_Enum is given sometimes by name
		// (Public, Private) and sometimes by cast. Some VariableDef entries, such as OutFile and
		// Session, give only a name. Entries whose third string holds {InternalName} differ from
		// the rest in that their text is not fixed.
		[ControlDef("Table_LineSeparator_ContextHelp_Container", (ControlType_Enum)0, (ControlVisibilityType_Enum)0, "Table_LineSeparator_ContextHelp_Container", true)]
		[ControlDef("PopOverUserControlName", (ControlType_Enum)0, (ControlVisibilityType_Enum)0, "PopOver_UC", true)]
		[ControlDef("PopOverSection", (ControlType_Enum)0, (ControlVisibilityType_Enum)0, "PopOver_Section", true)]
		[ControlDef("ModalWebComponent", (ControlType_Enum)0, (ControlVisibilityType_Enum)0, "K2BT_ModalWindowComponent", true)]
		[ControlDef("LineSeparatorUserControl", (ControlType_Enum)0, (ControlVisibilityType_Enum)0, "LineSeparatorUserControl", true)]
		[ControlDef("ContextHelpUserControl", (ControlType_Enum)0, (ControlVisibilityType_Enum)0, "ContextHelpUserControl", true)]
		[ControlDef("ModalWindow", (ControlType_Enum)0, (ControlVisibilityType_Enum)0, "K2BT_ModalWindow", true)]
		[ControlDef("PopOverWebComponent", (ControlType_Enum)0, (ControlVisibilityType_Enum)0, "PopOver_WC", true)]
		[ControlDef("ConditionalConfirmDialog", (ControlType_Enum)0, (ControlVisibilityType_Enum)0, "K2BT_ConfirmDialog", true)]
	#endregion

	#region MethodDef attributes
		[MethodDef("ConfirmYes", (MethodType_Enum)0, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
		[MethodDef("GlobalWizardConfirm", (MethodType_Enum)0, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
		[MethodDef("UserWizardConfirm", (MethodType_Enum)1, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
		[MethodDef("ConfirmNo", (MethodType_Enum)0, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
		[MethodDef("ConfirmDialogOK", (MethodType_Enum)0, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
		[MethodDef("ConfirmDialogCancel", (MethodType_Enum)0, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
		[MethodDef("ModalWindowCloseEvent", (MethodType_Enum)0, (MethodVisibilityType_Enum)3, "K2BT_ModalWindow.OnClose", true)]
		[MethodDef("ModalCancelledGlobalEvent", (MethodType_Enum)0, (MethodVisibilityType_Enum)3, "GlobalEvents.K2BT_ModalCancelled", true)]
		[MethodDef("PopOverActivateComponent", (MethodType_Enum)0, (MethodVisibilityType_Enum)3, "PopOver_UC.ActivateComponent", true)]
		[MethodDef("PopOverClearComponent", (MethodType_Enum)0, (MethodVisibilityType_Enum)3, "PopOver_UC.ClearComponent", true)]
		[MethodDef("TransactionConfirmedGlobalEvent", (MethodType_Enum)0, (MethodVisibilityType_Enum)3, "GlobalEvents.K2BT_ModalConfirmed", true)]
		[MethodDef("Start", (MethodType_Enum)0, (MethodVisibilityType_Enum)3, "Start", false)]
		[MethodDef("Refresh", (MethodType_Enum)0, (MethodVisibilityType_Enum)3, "Refresh", false)]
		[MethodDef("OpenPage", (MethodType_Enum)1, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
		[MethodDef("StartPage", (MethodType_Enum)1, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
		[MethodDef("RefreshPage", (MethodType_Enum)1, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	#endregion

	#region VariableDef attributes
		[VariableDef("LineSeparatorControlsList", (VariableVisibilityType_Enum)0, "LineSeparatorControlsList", true)]
		[VariableDef("ContextualHelpControlsListItem", (VariableVisibilityType_Enum)2, "ControlsListItem", true)]
		[VariableDef("InCollection", (VariableVisibilityType_Enum)0, "InCollection", true)]
		[VariableDef("ContextualHelpControlsList", (VariableVisibilityType_Enum)0, "ControlsList", true)]
		[VariableDef("MultiRowCurrentIndex", (VariableVisibilityType_Enum)0, "MultiRowCurrentIndex", true)]
		[VariableDef("HttpRequest", (VariableVisibilityType_Enum)2, "HttpRequest", false)]
		[VariableDef("LineSeparatorControlsListItem", (VariableVisibilityType_Enum)2, "LineSeparatorControlsListItem", true)]
		[VariableDef("Message", (VariableVisibilityType_Enum)2, "Message", false)]
		[VariableDef("TrnContext", (VariableVisibilityType_Enum)2, "TrnContext", false)]
		[VariableDef("TrnContextAtt", (VariableVisibilityType_Enum)2, "TrnContextAtt", false)]
		[VariableDef("Window", (VariableVisibilityType_Enum)2, "Window", false)]
		[VariableDef("ConfirmMessage", (VariableVisibilityType_Enum)2, "ConfirmMessage", true)]
		[VariableDef("ConfirmationSubId", (VariableVisibilityType_Enum)0, "ConfirmationSubId", true)]
		[VariableDef("SELDAZOFilterValuesSDT", (VariableVisibilityType_Enum)2, "SELDAZOFilterValuesSDT_{InternalName}", true)]
		[VariableDef("ActivityList", (VariableVisibilityType_Enum)0, "ActivityList", true)]
		[VariableDef("SELDAZOFilterValuesSDTItem", (VariableVisibilityType_Enum)2, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
		[VariableDef("ColumnTitle", (VariableVisibilityType_Enum)2, "ColumnTitle", true)]
		[VariableDef("SelectedByDefault", (VariableVisibilityType_Enum)2, "GridColumnSelectedByDefault", true)]
		[VariableDef("GridColumn", (VariableVisibilityType_Enum)2, "GridColumn", true)]
		[VariableDef("MultipleFilterItem", (VariableVisibilityType_Enum)2, "MultipleFilterItem_{InternalName}", true)]
		[VariableDef("ModalWindowOrigin", (VariableVisibilityType_Enum)2, "ModalWindowOrigin", true)]
		[VariableDef("ModalEventReturnValues", (VariableVisibilityType_Enum)2, "ModalEventReturnValues", true)]
		[VariableDef("ModalEventProgramName", (VariableVisibilityType_Enum)2, "ModalEventProgramName", true)]
		[VariableDef("OutFile")]
		[VariableDef("Session")]
		[VariableDef("PopOverControlsSDT", (VariableVisibilityType_Enum)2, "PopOverControls", true)]
		[VariableDef("ActivityLogProperties")]
		[VariableDef("ActivityLogProperty")]
		[VariableDef("Guid")]
		[VariableDef("PopOverControlsSDTItem", (VariableVisibilityType_Enum)2, "PopOverControlsItem", true)]
		[VariableDef("GridConfiguration", (VariableVisibilityType_Enum)2, "GridConfiguration", true)]
		[VariableDef("CurrentColumn", (VariableVisibilityType_Enum)2, "CurrentColumn", true)]
		[VariableDef("AttributeName", (VariableVisibilityType_Enum)2, "AttributeName", true)]
		[VariableDef("PopOverSelectedUrl", (VariableVisibilityType_Enum)2, "PopOverSelectedUrl", true)]
		[VariableDef("FoundColumn", (VariableVisibilityType_Enum)2, "FoundColumn", true)]
		[VariableDef("GridColumns", (VariableVisibilityType_Enum)2, "GridColumns", true)]
		[VariableDef("SavedGridView", (VariableVisibilityType_Enum)2, "SavedGridView", true)]
		[VariableDef("GridStateKey", (VariableVisibilityType_Enum)2, "GridStateKey", true)]
		[VariableDef("WizardItemIndex", (VariableVisibilityType_Enum)2, "WizardItemIndex", true)]
		[VariableDef("WizardItemInCollection", (VariableVisibilityType_Enum)2, "WizardItemInCollection", true)]
		[VariableDef("ConfirmationRequired", (VariableVisibilityType_Enum)2, "ConfirmationRequired", true)]
		[VariableDef("ServerNowVariable", (VariableVisibilityType_Enum)2, "ServerNowVariable", true)]
		[VariableDef("ServerDateVariable", (VariableVisibilityType_Enum)2, "ServerDateVariable", true)]
		[VariableDef("GridStateFilterValue", (VariableVisibilityType_Enum)2, "GridStateFilterValue", true)]
		[VariableDef("WizardMainSDT", (VariableVisibilityType_Enum)2, "WizardMainSDT", true)]
		[VariableDef("GridState", (VariableVisibilityType_Enum)0, "GridState", true)]
		[VariableDef("WizardData", (VariableVisibilityType_Enum)2, "WizardData", true)]
		[VariableDef("ActivityListItem", (VariableVisibilityType_Enum)0, "ActivityListItem", true)]
		[VariableDef("StepCompleted", (VariableVisibilityType_Enum)2, "WizardStepCompleted", true)]
	#endregion

	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible=false, CaptionProperties = "Title")]
	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		#region Properties

		// Both resolver attributes receive an empty string here. ActivityLogDefaultItems and
		// ActivityLogItems instead pass the text ActivityLogValue to their visibility resolver,
		// which is this property's own name. If this property is renamed, those strings must be
		// edited to match.
		[Category("SELDAZO Activity Log")]
		[Description("Activity log")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("")]
		public LanviRa.Utils.ActivityLogValue ActivityLogValue
		{
			// Reads from the node's property store under the key ActivityLogValue. The getter and
			// setter use the same literal key; if the two texts drifted apart, a written value
			// would not read back.
			get { return this.GetPropertyValue<LanviRa.Utils.ActivityLogValue>("ActivityLogValue"); }
			set { this.SetPropertyValue<LanviRa.Utils.ActivityLogValue>("ActivityLogValue", value); }
		}

		// The visibility resolver names ActivityLogValue rather than passing an empty string as
		// the property above does. This links the entry to that other property by its name.
		[Category("SELDAZO Activity Log")]
		[Description("Activity log default items")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		public LanviRa.Utils.ActivityLogDefaultItems ActivityLogDefaultItems
		{
			// Uses the same keyed storage as ActivityLogValue, but under its own key,
			// ActivityLogDefaultItems. Because the keys differ, setting one of these properties
			// leaves the other's stored value untouched.
			get { return this.GetPropertyValue<LanviRa.Utils.ActivityLogDefaultItems>("ActivityLogDefaultItems"); }
			set { this.SetPropertyValue<LanviRa.Utils.ActivityLogDefaultItems>("ActivityLogDefaultItems", value); }
		}

		// Unlike its neighbours, this property carries no Category, Description or resolver
		// attributes here. The only definition information given is the
		// WebFormNodeActivityLogClassProperty type passed as Definition. Its value does not go
		// through the keyed store the other three properties share.
		[NodePropertyDefinition(Definition = typeof(WebFormNodeActivityLogClassProperty))]
		public string ActivityLogClass
		{
			// The value is read and written through LanviRaOverlayClassProperty, not through
			// GetPropertyValue with an "ActivityLogClass" key. Storage therefore follows that
			// helper's rules, and the getter and setter must keep using the same helper so a
			// written value reads back.
			get { return LanviRaOverlayClassProperty.GetValue(this); }
			set { LanviRaOverlayClassProperty.SetValue(this, value); }
		}

		// This property omits BaseDesignerNodeDefaultValueResolver, which ActivityLogValue and
		// ActivityLogDefaultItems both carry with an empty string. Like ActivityLogDefaultItems,
		// it ties its visibility resolver to the ActivityLogValue name.
		[Category("SELDAZO Activity Log")]
		[Description("Activity log items")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		public LanviRa.Utils.ActivityLogItemsCollection ActivityLogItems
		{
			// The getter returns whatever the store holds under ActivityLogItems. It adds no
			// copying or null handling of its own, so the result is exactly what GetPropertyValue
			// yields for that key, including when nothing was set.
			get { return this.GetPropertyValue<LanviRa.Utils.ActivityLogItemsCollection >("ActivityLogItems"); }
			// Writes the collection under the same ActivityLogItems key the getter reads.
			// Replacing the collection here replaces the stored value as a whole; it does not
			// merge items into any collection already stored.
			set { this.SetPropertyValue<LanviRa.Utils.ActivityLogItemsCollection >("ActivityLogItems", value); }
		}
		#endregion
	}
}
