/*
 * Declares the web panel designer node's generated controls, methods and variables as attributes,
 * and adds a set of static helpers that take and return plain object values. Each helper casts its
 * arguments to one concrete XML, layout, form, settings or output type and forwards to a single
 * call, so a caller holding untyped references can reach these APIs. The helpers keep no state and
 * call none of each other, so they may be called in any order. A nested resolver maps activity-log
 * type values to display names and back for a property bag.
 */
#region Using directives
using System;
using System.Xml;
using System.Collections.Generic;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Properties = Artech.Common.Properties;
using GxWebForm = Artech.Genexus.Common.Helpers.WebForm;

using SELDAZO.Packages.Editors.UI;
using LanviRa.Utils.Preview;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region WebPanel

	// The ControlDef, MethodDef and VariableDef attributes list the controls, methods and
	// variables this node declares; the fourth ControlDef or MethodDef argument and the third
	// VariableDef argument give the generated name, which may differ from the first
	// (ButtonConfirmYes maps to I_ButtonConfirmYes), and quoted names such as 'U_StartPage' keep
	// their quotes. Three VariableDef names embed an {InternalName} token, and the two ActivityLog
	// variables pass only a name.
	[ControlDef("ContextHelpUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.WebMethod, "ContextHelpUserControl", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.WebControl, ControlVisibilityType_Enum.WebMethod, "I_ButtonConfirmYes", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.WebMethod, "LineSeparatorUserControl", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Static, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.WebControl, ControlVisibilityType_Enum.WebMethod, "TableConditionalConfirm", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.WebControl, ControlVisibilityType_Enum.WebMethod, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebControl, ControlVisibilityType_Enum.WebMethod, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.WebControl, ControlVisibilityType_Enum.WebMethod, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.WebControl, ControlVisibilityType_Enum.WebMethod, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.WebControl, ControlVisibilityType_Enum.WebMethod, "Section_CondConf_Dialog", true)]
	[MethodDef("StartPage", MethodType_Enum.DisableMethodCallWebProtected, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.DisableMethodCallWebProtected, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.DisableMethodCallWebProtected, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Static, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Static, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.DisableMethodCallWebProtected, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Static, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Static, MethodVisibilityType_Enum.WebMethod, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Static, MethodVisibilityType_Enum.WebMethod, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Static, MethodVisibilityType_Enum.WebMethod, "'ConfirmYes'", true)]
	[ControlDef("PopOverSection", ControlType_Enum.WebControl, ControlVisibilityType_Enum.WebMethod, "PopOver_Section", true)]
	[NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.WebControl, ControlVisibilityType_Enum.WebMethod, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.WebMethod, "PopOver_WC", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Static, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Static, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Static, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.MarkedAsControl, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.MarkedAsControl, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Static, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Static, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.MarkedAsControl, "GridState", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Static, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Static, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Static, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Static, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.MarkedAsControl, "ConfirmationSubId", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.MarkedAsControl, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.MarkedAsControl, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.MarkedAsControl, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Static, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Static, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Static, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.MarkedAsControl, "ControlsList", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Static, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Static, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Static, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Static, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Static, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Static, "ColumnTitle", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Static, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Static, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Static, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Static, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Static, "GridColumn", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Static, "ServerNowVariable", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Static, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Static, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Static, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Static, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Static, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Static, "PopOverControlsItem", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Static, "WizardItemIndex", true)]
	[VariableDef("ActivityLogProperties")]
	public partial class WebFormNode :  BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator,
		IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
		ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		#region Form helpers

		// Casts to IAbstractWebFormGenerator and WebFormPart, so any other runtime type throws
		// InvalidCastException before the call; a null generator passes the cast and then throws
		// NullReferenceException.
		internal static object CallGetAbstractWebForm(object generator, object wfPart)
		{
			return ((IAbstractWebFormGenerator)generator).GetAbstractWebForm((WebFormPart)wfPart);
		}

		// Like every Layout helper here, this forwards to WebLayoutHelper, while the Form helpers
		// forward to the GxWebForm alias and the Helper ones to WebFormHelper; the three builders
		// are distinct and not interchangeable.
		internal static object LayoutEndTableCell()
		{
			return WebLayoutHelper.EndTableCell();
		}

		internal static object LayoutEndTableRow()
		{
			return WebLayoutHelper.EndTableRow();
		}

		// Setting InnerXml parses the string and replaces all existing children of the node, so
		// malformed markup throws XmlException and the old content is gone only when parsing
		// succeeds.
		internal static void SetInnerXml(object node, object xml)
		{
			((XmlNode)node).InnerXml = (string)xml;
		}

		// Name and CSS class are cast to string, so null values pass through to WebLayoutHelper
		// unchanged.
		internal static object LayoutBeginTable(object name, object cssClass)
		{
			return WebLayoutHelper.BeginTable((string)name, (string)cssClass);
		}

		// The four confirm getters read the caption and CSS class of the OK and Cancel buttons
		// from WebPanelDesignerSettings; a settings object of another type throws
		// InvalidCastException.
		internal static object GetConfirmOKClass(object settings)
		{
			return ((WebPanelDesignerSettings)settings).ConfirmOKClass;
		}

		internal static object GetConfirmOK(object settings)
		{
			return ((WebPanelDesignerSettings)settings).ConfirmOK;
		}

		// Arguments run name, caption, CSS class, event name; FormButton below takes the same
		// order but builds through GxWebForm.
		internal static object LayoutButton(object name, object caption, object cssClass, object eventName)
		{
			return WebLayoutHelper.Button((string)name, (string)caption, (string)cssClass, (string)eventName);
		}

		internal static object GetConfirmCancelClass(object settings)
		{
			return ((WebPanelDesignerSettings)settings).ConfirmCancelClass;
		}

		internal static object GetConfirmCancel(object settings)
		{
			return ((WebPanelDesignerSettings)settings).ConfirmCancel;
		}

		internal static object LayoutEndTable()
		{
			return WebLayoutHelper.EndTable();
		}

		internal static object LayoutBeginSectionItem()
		{
			return WebLayoutHelper.BeginSectionItem();
		}

		internal static object LayoutEndSectionItem()
		{
			return WebLayoutHelper.EndSectionItem();
		}

		// The message getters return resource strings from Messages as object, letting untyped
		// callers pass them on to output helpers such as AddOutputWarningLine.
		internal static object GetNotContainConditionalConfirmMessage()
		{
			return Messages.PELRETECLayoutNotContainConditionalConfirm;
		}

		// LoadXml discards whatever the document held before and parses the string as its new
		// content; invalid XML throws XmlException.
		internal static void LoadXmlDocument(object document, object xml)
		{
			((XmlDocument)document).LoadXml((string)xml);
		}

		// DocumentElement is null when the document has no root element yet, for example before
		// LoadXmlDocument has run.
		internal static object GetDocumentElement(object document)
		{
			return ((XmlDocument)document).DocumentElement;
		}

		// ImportNode copies the node into the target document, including its whole subtree when
		// deep is true, but the copy stays detached until AppendXmlChild adds it to a parent.
		internal static object ImportXmlNode(object document, object node, bool deep)
		{
			return ((XmlDocument)document).ImportNode((XmlNode)node, deep);
		}

		internal static object GetNotContainHiddenItemsMessage()
		{
			return Messages.PELRETECLayoutNotContainHiddenItems;
		}

		internal static object LayoutBeginSection(object name, object cssClass)
		{
			return WebLayoutHelper.BeginSection((string)name, (string)cssClass);
		}

		internal static object LayoutEndSection()
		{
			return WebLayoutHelper.EndSection();
		}

		// AppendChild rejects a node created by another XmlDocument with an ArgumentException,
		// which is why nodes from foreign documents go through ImportXmlNode first; it returns the
		// appended node.
		internal static object AppendXmlChild(object parent, object child)
		{
			return ((XmlNode)parent).AppendChild((XmlNode)child);
		}

		internal static object GetAbstractFormMessage()
		{
			return Messages.PELRETECLayoutObjectContainsAbstractForm;
		}

		internal static object FormTextBlock(object name, object caption, object cssClass)
		{
			return GxWebForm.TextBlock((string)name, (string)caption, (string)cssClass);
		}

		// Passes all four arguments straight to AddNode without casting; only removeIdAttribute is
		// already typed as bool.
		internal static void CallAddNode(object node, object textNode, object key, bool removeIdAttribute)
		{
			AddNode(node, textNode, key, removeIdAttribute);
		}

		internal static object FormErrorViewer(object name, object value)
		{
			return GxWebForm.ErrorViewer((string)name, (string)value);
		}

		internal static object FormBeginTable(object name, object cssClass)
		{
			return GxWebForm.BeginTable((string)name, (string)cssClass);
		}

		internal static object HelperBeginSection(object name, object cssClass)
		{
			return WebFormHelper.BeginSection((string)name, (string)cssClass);
		}

		internal static object FormButton(object name, object caption, object cssClass, object eventName)
		{
			return GxWebForm.Button((string)name, (string)caption, (string)cssClass, (string)eventName);
		}

		internal static object HelperEndSection()
		{
			return WebFormHelper.EndSection();
		}

		internal static object FormEndTable()
		{
			return GxWebForm.EndTable();
		}

		internal static object GetNotContainSectionAllGridContainerMessage()
		{
			return Messages.PELRETECLayoutNotContainK2BSection_AllGridContainer;
		}

		// The parameterless overload of WebFormHelper.BeginSection, as opposed to
		// HelperBeginSection, which supplies a name and CSS class.
		internal static object HelperBeginSectionDefault()
		{
			return WebFormHelper.BeginSection();
		}

		internal static object CallGetWebForm(object generator, object wfPart)
		{
			return ((IWebFormGenerator)generator).GetWebForm((WebFormPart)wfPart);
		}

		// The controls list travels as a single string, not a collection.
		internal static object HelperContextualHelpUserControl(object name, object controlsList)
		{
			return WebFormHelper.ContextualHelpUserControl((string)name, (string)controlsList);
		}

		// string.Contains compares ordinally and case-sensitively; a null text throws
		// NullReferenceException and a null value throws ArgumentNullException.
		internal static bool StringContains(object text, object value)
		{
			return ((string)text).Contains((string)value);
		}

		// Returns the shared output service; SelectOutput casts its argument to IOutputService,
		// while ShowOutput and AddOutputWarningLine cast to IOutputTarget, so each needs an object
		// of the matching type.
		internal static object GetOutputService()
		{
			return CommonServices.Output;
		}

		internal static void SelectOutput(object output, object name)
		{
			((IOutputService)output).SelectOutput((string)name);
		}

		internal static void ShowOutput(object target)
		{
			((IOutputTarget)target).Show();
		}

		internal static object GetColumnsManagerNotFoundMessage()
		{
			return Messages.LayoutWarningRuntimeColumnsManagerNotFound;
		}

		internal static void AddOutputWarningLine(object target, object line)
		{
			((IOutputTarget)target).AddWarningLine((string)line);
		}

		internal static object GetElementNotFoundMessage()
		{
			return Messages.LayoutPELRETECErrorElementNotFound;
		}

		// ChildNodes is a live XmlNodeList, so removing or appending children while iterating the
		// returned list changes what the loop sees.
		internal static object GetChildNodes(object node)
		{
			return ((XmlNode)node).ChildNodes;
		}

		// XmlAttributeCollection.Remove returns the removed attribute, or null when the attribute
		// is not in this collection.
		internal static object RemoveXmlAttribute(object attributes, object attribute)
		{
			return ((XmlAttributeCollection)attributes).Remove((XmlAttribute)attribute);
		}

		// The generator is cast to IPopOverGenerator, which WebFormNode itself implements, and the
		// model to KBModel before the work goes to PopOverHelper.
		internal static object CallGetAbstractPopOverControls(object generator, object model)
		{
			return PopOverHelper.GetAbstractPopOverControls((IPopOverGenerator)generator, (KBModel)model);
		}

		// Reads the SDT of a WizardMainNode; other node types throw InvalidCastException.
		internal static object GetWizardSDT(object wizardMain)
		{
			return ((WizardMainNode)wizardMain).SDT;
		}

		internal static object GetPreviewWindow(object provider)
		{
			return LanviRaPreviewWindow.GetPreviewWindow((LanviRaPreviewProvider)provider);
		}

		#endregion

		#region IVariablesGenerator

		// Lets a property editor list activity-log types and convert between a stored value and
		// its name; GetNameFromValue and GetValueFromName both go through
		// ActivityLogTypeMapper.Map, picked by argument type.
		public class ActivityLogDefaultItemsResolver : Properties.IValuesResolver, Properties.IResolver
		{
			#region IValuesResolver Members
			/// <summary>
			/// Returning true reports that non-exclusive values are supported, so more than one
			/// activity-log type may be chosen at once.
			/// </summary>
			public bool GetNonExclusiveValuesSupported() { return (true); }

			/// <summary>
			/// The value must be a boxed ActivityLogType; any other boxed type throws
			/// InvalidCastException, and the mapped result is cast to string.
			/// </summary>
			public string GetNameFromValue(object value)
			{
				return (string)LanviRa.Utils.ActivityLog.ActivityLogTypeMapper.Map((LanviRa.Utils.ActivityLog.ActivityLogType)value);
			}

			/// <summary>
			/// The reverse of GetNameFromValue, so a name produced there and passed back here goes
			/// through the same mapper.
			/// </summary>
			public object GetValueFromName(string name)
			{
				return (object)LanviRa.Utils.ActivityLog.ActivityLogTypeMapper.Map(name);
			}

			/// <summary>
			/// The available items come from LanviRa.Utils.ActivityLog.GetValues for the given
			/// property bag, always requested with the DesignTime owner.
			/// </summary>
			public IEnumerable<Properties.ValuesItem> GetValues(Properties.IPropertyBag properties)
			{
				return LanviRa.Utils.ActivityLog.GetValues(properties, LanviRa.Utils.PropertiesOwner.DesignTime);
			}

			#endregion
		}

		#endregion
	}
	#endregion
}
