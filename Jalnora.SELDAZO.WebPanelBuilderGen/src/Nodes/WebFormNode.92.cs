/*
 * Defines the root designer node for a web panel's form. The class attributes declare the
 * controls, methods and variables the node contributes, and the node's settings are exposed as
 * properties stored through GetPropertyValue and SetPropertyValue. GetDefaultValue computes
 * defaults from the owning part, its object and its designer settings. IsVisibleProperty decides
 * when the layout and wizard properties appear. The properties that carry a default-value resolver
 * attribute with a non-empty argument, or an empty one, are exactly the cases in GetDefaultValue,
 * and those with a visible resolver are exactly the cases in IsVisibleProperty, so adding a
 * resolver attribute to a property requires a matching case in the switch.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Core;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.WebPanelBaseGenerators;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each declaration pairs a node-side name with the name given as the fourth argument. Several
	// of those names contain the literal text {InternalName}, and the method names such as
	// 'U_StartPage' keep their single quotes inside the string.
	[ControlDef("Section_CondConf_Dialog", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Base, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Base, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[ControlDef("TableConditionalConfirm", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Base, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Window", VariableVisibilityType_Enum.InternalPrivate, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.InternalPrivate, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.InternalPrivate, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.InternalPrivate, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.InternalPrivate, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.InternalPrivate, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.InternalPrivate, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.InternalPrivate, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.InternalPrivate, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.InternalPrivate, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.InternalPrivate, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.InternalPrivate, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.InternalPrivate, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.InternalPrivate, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.InternalPrivate, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.InternalPrivate, "GridColumnSelectedByDefault", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.InternalPrivate, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.Base, MethodVisibilityType_Enum.Protected, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.InternalPrivate, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("Start", MethodType_Enum.Base, MethodVisibilityType_Enum.Protected, "Start", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.InternalPrivate, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.InternalPrivate, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.InternalPrivate, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.InternalPrivate, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.InternalPrivate, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.InternalPrivate, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.InternalPrivate, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.InternalPrivate, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.InternalPrivate, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.InternalPrivate, "FoundColumn", true)]
	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
	{
		// Unlike every other property on this node, this is a plain auto-property and is never
		// read from or written to the node's property bag.
		internal string GridLayout { get; set; }

		public override string InternalCaption
		{
			// Falls back to the base caption whenever Title is null or empty, so a node whose
			// Title is "" shows the base caption rather than a blank one.
			get { return string.IsNullOrEmpty(Title) ? base.InternalCaption : Title; }
		}

		[DefaultValue("")]
		[NodePropertyDefinition]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		// The empty resolver argument sends the default to GetDefaultValue, which derives it from
		// the panel document; this value in turn decides which of the two layout properties
		// IsVisibleProperty shows.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public WebFormGenerators_Enum WebFormGenerator
		{
			get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
			set { SetPropertyValue("WebFormGenerator", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("ErrorViewer")]
		public bool NeedErrorView
		{
			get { return GetPropertyValue<bool>("NeedErrorView"); }
			set { SetPropertyValue("NeedErrorView", value); }
		}

		// Visible only while the part's form generator node uses WebFormGenerators_Enum.Default,
		// and defaulted from the ResponsiveLayout entry of the part's designer settings.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:WebFormGenerator")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof (WebPanel))]
		public KBObjectReference ResponsiveLayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
			set { SetPropertyValue("ResponsiveLayoutObject", value); }
		}

		// Has no computed default; IsVisibleProperty shows it only while this node already holds a
		// non-null reference, so a node without one never displays it.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof (WebPanel))]
		[DefaultValue((string) null)]
		public KBObjectReference WizardMainPanel
		{
			get { return GetPropertyValue<KBObjectReference>("WizardMainPanel"); }
			set { SetPropertyValue("WizardMainPanel", value); }
		}

		// The counterpart of ResponsiveLayoutObject: shown for any generator other than Default,
		// and defaulted from the DesignTimeLayout entry of the designer settings.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:WebFormGenerator")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof (WebPanel))]
		public KBObjectReference LayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
			set { SetPropertyValue("LayoutObject", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Security")]
		public string EntityName
		{
			get { return GetPropertyValue<string>("EntityName"); }
			set { SetPropertyValue("EntityName", value); }
		}

		// Defaults to the EntityName value of the property bag being resolved, so an unset
		// transaction name follows the entity name.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("EntityName")]
		[Category("Security")]
		public string TransactionName
		{
			get { return GetPropertyValue<string>("TransactionName"); }
			set { SetPropertyValue("TransactionName", value); }
		}

		// The Values string restricts the choice to six activity types, with "None" as the
		// default.
		[NodePropertyDefinition(Values = "{List;Display;Insert;Update;Delete;None}")]
		[DefaultValue("None")]
		[Category("Security")]
		public string StandardActivityType
		{
			get { return GetPropertyValue<string>("StandardActivityType"); }
			set { SetPropertyValue("StandardActivityType", value); }
		}

		[DefaultValue("")]
		[NodePropertyDefinition]
		[Description("User Activity")]
		[Category("Security")]
		public string ActivityName
		{
			get { return GetPropertyValue<string>("ActivityName"); }
			set { SetPropertyValue("ActivityName", value); }
		}

		// The default comes from GetDefaultValue and is true only when the web panel has no rule
		// signatures.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("IncludeInMenu")]
		[Category("Menu")]
		public bool IncludeInMenu
		{
			get { return GetPropertyValue<bool>("IncludeInMenu"); }
			set { SetPropertyValue("IncludeInMenu", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Advanced")]
		public bool UseDeprecatedMultirowLogic
		{
			get { return GetPropertyValue<bool>("UseDeprecatedMultirowLogic"); }
			set { SetPropertyValue("UseDeprecatedMultirowLogic", value); }
		}

		//--------
		// Methods
		//------------------------------------------------------------------------
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanel webPanel;

			switch (propertyName)
			{
				case "WebFormGenerator":
					// Requires the part's object to be a WebPanelKBDoc; a work-with-plus document
					// defaults to the Default generator and any other to Legacy.
					value = ( ((WebPanelKBDoc)this.Part.Object).IsWorkWithPlus ? WebFormGenerators_Enum.Default : WebFormGenerators_Enum.Legacy );
					return true;
				case "IncludeInMenu":
					webPanel = this.Part.Object as WebPanel;
					// The short-circuit order touches Signatures only when Rules is non-null and
					// counts only when Signatures is non-null. For example, a panel with one
					// signature yields false, while a panel with no Rules or an empty signature
					// list yields true.
					value = webPanel.Rules == null || webPanel.Rules.Signatures == null || webPanel.Rules.Signatures.Count == 0;
					return true;
				case "LayoutObject":
					// Requires the part to be a FormDesignerPart; the layout reference is read
					// from its WebPanelDesignerSettings at the time the default is requested.
					value = ((FormDesignerPart) this.Part).GetSettingsProperties<WebPanelDesignerSettings>().DesignTimeLayout;
					return true;
				case "ResponsiveLayoutObject":
					value = ((FormDesignerPart) this.Part).GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayout;
					return true;
				case "TransactionName":
					// Reads EntityName from the bag passed in rather than from this node's getter,
					// so the default reflects the bag under resolution.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
			}

			// The message is formatted with the unknown property name and this node's Name.
			throw new WebPanelDesignerException(string.Format(WebFormNodeResources.GetDefaultValueExceptionMessage, propertyName, this.Name));
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ResponsiveLayoutObject":
					// Reads the generator from the part's FormGenerator node rather than from this
					// instance. With that node set to Default, ResponsiveLayoutObject is shown and
					// LayoutObject hidden.
					return (((FormDesignerPart) this.Part).FormGenerator as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default;
				case "LayoutObject":
					// Uses the exact negation of the previous case, so for a given form generator
					// node exactly one of the two layout properties is visible. For example,
					// Legacy shows LayoutObject and hides ResponsiveLayoutObject.
					return (((FormDesignerPart) this.Part).FormGenerator as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Default;
				case "WizardMainPanel":
					// Checks this node's own stored reference, not the property bag passed in.
					return WizardMainPanel != null;
				default:
					throw new WebPanelDesignerException(string.Format(WebFormNodeResources.VisiblePropertyExceptionMessage, propertyName, this.Name));
			}
		}
	}
}
