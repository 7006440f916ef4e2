/*
 * Edits a web panel's XML form and supplies the variables and variable definitions that the
 * generated panel needs, as one part of the WebFormNode class. The static helpers find the first
 * node that matches an XPath in the web panel document. They then fill it with an imported
 * fragment, swap it for another node, or detach it. A missing target throws a designer exception,
 * except when the path names the runtime columns manager container; then the form designer helper
 * is called and nothing changes. GetVariables lazily yields form variables chosen from this node's
 * properties, object type and child elements, and stops early for non-native forms and for layout
 * user controls. GetDynamicVariables adds one variable definition per qualifying grid, but only
 * inside a wizard. The small predicates at the end decide which groups of variables are emitted.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Localization;
using Artech.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Storage;
using Artech.Common.Framework.Selection;
using Artech.Common.Framework.Navigation;
using Artech.Common.Framework.Services;
using Artech.Common.Framework.Language;
using Artech.Common.Framework.Toolbox;
using Artech.Common.Collections;
using Artech.Core.UI;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Commands;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Models;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework.Commands;
using Artech.Udm.Framework.UI.Explorer;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Commands;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Parts;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.Processor;
using Jalnora.SELDAZO.Common.Reader;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Basic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using ARCSys = Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Some variable patterns, such as "SELDAZOFilterValuesSDT_{InternalName}", hold a brace
	// placeholder, so their final names differ per node. The others are fixed names.
	[NodeDefinitionAttribute("WebForm", false, @"LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false,CaptionProperties ="Title")]
	[VariableDef("Message", VariableVisibilityType_Enum.Local, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Local, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Local, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Local, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Local, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Local, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Local, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Local, "HttpRequest", false)]

    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Local, "ConfirmationRequired", true)] 
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    

    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)] 

	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Local, "LineSeparatorControlsListItem", true)]

	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Local, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Local, "ConfirmMessage", true)] 
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)] 

    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Local, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Local, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Local, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Local, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Local, "FoundColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Local, "ColumnTitle", true)]

    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Local, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Local, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Local, "GridColumn", true)]

    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Local, "ServerNowVariable", true)]
 
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Local, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Local, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Local, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Local, "WizardStepCompleted", true)]

    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Local, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Local, "PopOverControlsItem", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Local, "WizardItemIndex", true)]
    [VariableDef("ActivityLogProperties")]

    [ControlDef("ContextHelpUserControl", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Local, "ContextHelpUserControl", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Local, "I_ButtonConfirmYes", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Local, "LineSeparatorUserControl", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Local, "TableConditionalConfirm", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Local, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Local, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Local, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Local, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Local, "Section_CondConf_Dialog", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Local, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Local, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Local, "PopOver_Section", true)]

    [MethodDef("StartPage", MethodType_Enum.CustomMethodForClient, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.CustomMethodForClient, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.CustomMethodForClient, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.BuiltinMethodForClient, MethodVisibilityType_Enum.Public, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.BuiltinMethodForClient, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.CustomMethodForClient, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.BuiltinMethodForClient, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.BuiltinMethodForClient, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.BuiltinMethodForClient, MethodVisibilityType_Enum.Local, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.BuiltinMethodForClient, MethodVisibilityType_Enum.Local, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.BuiltinMethodForClient, MethodVisibilityType_Enum.Local, "'ConfirmYes'", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		// The arguments are typed object and cast inside, so webPanelDocument and newNodeDocument
		// must be XmlDocument instances and the path must be a string, or a cast fails. The
		// target's existing children are all replaced by a deep import of newNodeDocument's root
		// element. The import is needed because a node owned by another XmlDocument cannot be
		// appended directly.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddNode(object parentXPathExprssion, object newNodeDocument, object webPanelDocument, bool removeIdAttribute)
		{
			XmlNode xmlNode = ((XmlNode)webPanelDocument).SelectSingleNode((string)parentXPathExprssion);
			if (xmlNode == null)
			{
				// A missing target is an error for every path except one that mentions the runtime
				// columns manager container, where absence is tolerated.
				if (!((string)parentXPathExprssion).Contains("SELDAZOSectionRuntimeColumnsManagerContainer"))
				{
					throw new WebPanelDesignerException(PELRETECExceptionTypes.NoDesignWindow.GetMessage((string)parentXPathExprssion));
				}
				// In the tolerated case the form designer helper is called with "General", and the
				// method returns without inserting anything.
				HTMLFormDesignerHelper.TryLoadValidXml("General");
				HTMLFormDesignerHelper.BeginWriteValidRefreshXmlFile();
				HTMLFormDesignerHelper.SetValidRefreshXML(HTMLFormDesignerHelper.IsValidRefreshXML());
				return;
			}
			XmlNode xmlNode2 = ((XmlDocument)webPanelDocument).ImportNode(((XmlDocument)newNodeDocument).DocumentElement, true);
			// ToList takes a snapshot first, because removing children while walking the live
			// ChildNodes list would shift it and skip every other child.
			foreach (XmlNode xmlNode3 in xmlNode.ChildNodes.Cast<XmlNode>().ToList())
			{
				xmlNode.RemoveChild(xmlNode3);
			}
			xmlNode.AppendChild(xmlNode2);
			// The id attribute is removed from the target parent, not from the inserted fragment.
			// For example, <div id="x"><a/></div> becomes <div><new/></div> when removeIdAttribute
			// is true.
			if (removeIdAttribute && xmlNode.Attributes["id"] != null)
			{
				xmlNode.Attributes.Remove(xmlNode.Attributes["id"]);
			}
		}
		
		// Swaps the first node matching the XPath for newNode in the same position. No import is
		// done, so newNode must already belong to webPanelDocument; XmlNode.ReplaceChild rejects
		// nodes created by another document.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XmlNode xmlNode = ((XmlNode)webPanelDocument).SelectSingleNode((string)nodeToReplaceXPathExpresison);
			xmlNode.ParentNode.ReplaceChild((XmlNode)newNode, xmlNode);
		}
		
		// Detaches the first node matching the XPath. A missing match follows the same rule as
		// AddNode: an exception, or the helper calls for the container path.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RemoveNode(object xPathExprssion, object webPanelDocument)
		{
			XmlNode xmlNode = ((XmlNode)webPanelDocument).SelectSingleNode((string)xPathExprssion);
			if (xmlNode == null)
			{
				if (!((string)xPathExprssion).Contains("SELDAZOSectionRuntimeColumnsManagerContainer"))
				{
					throw new WebPanelDesignerException(PELRETECExceptionTypes.NoDesignWindow.GetMessage((string)xPathExprssion));
				}
				HTMLFormDesignerHelper.TryLoadValidXml("General");
				HTMLFormDesignerHelper.BeginWriteValidRefreshXmlFile();
				HTMLFormDesignerHelper.SetValidRefreshXML(HTMLFormDesignerHelper.IsValidRefreshXML());
				return;
			}
			// A matched node can only be removed through its parent, so a match with no parent
			// raises the same designer exception as a missing match.
			XmlNode xmlNode2 = xmlNode.ParentNode;
			if (xmlNode2 == null && !((string)xPathExprssion).Contains("SELDAZOSectionRuntimeColumnsManagerContainer"))
			{
				throw new WebPanelDesignerException(PELRETECExceptionTypes.NoDesignWindow.GetMessage((string)xPathExprssion));
			}
			xmlNode2.RemoveChild(xmlNode);
		}
		
		// Removes each node matched by the expression's text that has no child nodes at all. Text
		// and comment children count, so <td> </td> with whitespace text is kept. Attributes do
		// not count, so <div id="a"/> is removed.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveXmlNodesIfEmpty(System.Xml.XPath.XPathExpression xPathExpression, System.Xml.XmlNode webPanelDocument)
		{
			foreach (XmlNode xmlNode in webPanelDocument.SelectNodes(xPathExpression.Expression))
			{
				// Matches that have children are left untouched. Only fully empty elements are
				// candidates.
				if (xmlNode == null || xmlNode.ChildNodes.Count != 0)
				{
					continue;
				}
				XmlNode parentNode = xmlNode.ParentNode;
				// The document node has no parent; if the expression selects it, this throws
				// instead of removing it.
				if (parentNode == null)
				{
					throw new WebPanelDesignerException(PELRETECExceptionTypes.NoDesignWindow.GetMessage(xPathExpression.Expression));
				}
				parentNode.RemoveChild(xmlNode);
			}
		}
		
		#region IVariablesGenerator Members
			    
		// A lazy iterator, so every property and child lookup runs only while the caller
		// enumerates. The order is fixed: the values field, the parameters, HasParmRule and a few
		// environment-dependent variables always come first. Non-native forms stop there. Layout
		// user controls also get action, data provider and web component variables, and stop
		// before the confirmation group.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			// The ValuesField property supplies a variable name, not a value. That variable is
			// emitted empty for every object type except user controls.
			string valueField = this.GetPropertyValue<string>("ValuesField");
			if (!WebPanelObject.IsUserControl(Object.Type))
			{
				yield return new FormVariable(valueField, EmptyString, null);
			}
			foreach (DisplayableParmNode parm in SelectParms())
			{
				yield return parm.GetAsFormVariable();
			}
			// The HasParmRule variable holds "0" only when the property is
			// HasRuleGenerator_Enum.No, and "1" for any other value.
			yield return new FormVariable(WebFormProperty.HasParmRule, HasRuleGenerator_Enum.No == this.GetPropertyValue<HasRuleGenerator_Enum>("HasParmRule") ? "0" : "1", null);
			if (GeneratorUtilities.IsOldDevelopmentEnvironment && !this.IsInsideWizard())
			{
				yield return new FormVariable(WebFormProperty.INCode, EmptyString, null);
			}
			if (LayoutFrame.IsCompactSmart(Object.Framework))
			{
				yield return new FormVariable(WebFormProperty.TitleBarLink, EmptyString, null);
			}
			if (this.GetPropertyValue<bool>(WebFormProperty.IncludeContextualHelp))
			{
				yield return new FormVariable(WebFormProperty.PopOverControls, this.GetAbstractPopOverControls(), null);
			}
			// Everything after this point is produced only for native forms.
			if (!varsPart.IsNativeForm)
			{
				yield break;
			}
			if (ExistsGridStateParm())
			{
				yield return new FormVariable("GridState", EmptyString, null);
			}
			// Contextual help seeds ControlsListItem with "VALIDSTATUS". If confirmation is also
			// on, ConfirmMessage, ControlsList and ControlsListItem are yielded again below with
			// other initial values; nothing here removes the repeats.
			if (this.GetPropertyValue<bool>(WebFormProperty.IncludeContextualHelp))
			{
				yield return new FormVariable(WebFormProperty.ControlsListItem, "VALIDSTATUS", null);
				yield return new FormVariable(WebFormProperty.ConfirmMessage, EmptyString, null);
				yield return new FormVariable(WebFormProperty.ControlsList,new SDTItem(WebFormProperty.ControlsList,WebFormProperty.ControlsListItem),null);
			}
			// Each verified action contributes its exec-result variable and keeps the action's own
			// visibility, unlike the other variables, which pass null.
			foreach (var action in this.GetActionNodes())
			{
				yield return new FormVariable(action.ExecResultVar.VariableName, EmptyString, action.ExecResultVar.VisibilityType);
			}
			foreach (DataProviderNode dataProvider in System.Linq.Enumerable.OfType<DataProviderNode>(this.SelectChildren()))
			{
				yield return dataProvider.GetAsFormVariable();
			}
			foreach (var componentedSDT in this.SelectWebComponents())
			{
				// A web component with a null or empty VarValue falls back to EmptyString, so
				// every variable yielded here has a non-null initial value.
				yield return new FormVariable(componentedSDT.VarName, string.IsNullOrEmpty(componentedSDT.VarValue) ? EmptyString : componentedSDT.VarValue, null);
			}
			if (WebPanelObject.IsLayoutUserControl(Object.Type))
			{
				yield break;
			}
			// Either ShowConfirm or at least one action with Confirm="Conditional" turns on the
			// whole confirmation group of five variables.
			if (this.GetPropertyValue<bool>(WebFormProperty.ShowConfirm) || this.HasConditionalConfirm())
			{
				yield return new FormVariable(WebFormProperty.ConfirmationRequired, EmptyString, null);
				yield return new FormVariable( WebFormProperty.ConfirmationSubId, EmptyString, null);
				yield return new FormVariable( WebFormProperty.ConfirmMessage, EmptyString, null);
				yield return new FormVariable( WebFormProperty.ControlsList, new SDTItem(WebFormProperty.ControlsList, WebFormProperty.ControlsListItem), null);
				yield return new FormVariable(WebFormProperty.ControlsListItem, new SDT("Structures.iControlsItem"), null);
			}
			// Pretab activation and popovers share the activity list pair. The list is an SDT
			// collection of ActivityListItem.
			if (this.PretabActivationIsIncluded || this.HasPopOver)
			{
				yield return new FormVariable(WebFormProperty.ActivityList, new SDTItem(WebFormProperty.ActivityList, WebFormProperty.ActivityListItem), null);
				yield return new FormVariable(WebFormProperty.ActivityListItem, EmptyString, null);
			}

			if (this.ShouldGenerateLineSeparatorUserControl())
			{
				yield return new FormVariable(WebFormProperty.LineSeparatorControlsListItem, EmptyString, null);
				yield return new FormVariable(WebFormProperty.LineSeparatorControlsList,new SDTItem(WebFormProperty.LineSeparatorControlsList,WebFormProperty.LineSeparatorControlsListItem),null);
			}

			// These five empty variables are emitted once, however many grids keep their selection
			// from the application.
			if (FoundGridWithRuntimeSelection())
			{
				yield return new FormVariable(WebFormProperty.CurrentColumn, EmptyString, null);
				yield return new FormVariable(WebFormProperty.ColumnTitle, EmptyString, null);
				yield return new FormVariable(WebFormProperty.FoundColumn, EmptyString, null);
				yield return new FormVariable(WebFormProperty.GridColumns, EmptyString, null);
				yield return new FormVariable(WebFormProperty.AttributeName, EmptyString, null);
			}

			if (this.IncludesSemanticDateRangeFilter())
			{
				yield return new FormVariable(WebFormProperty.ServerNowVariable, EmptyString, null);
			}
				
			// WizardItemIndex starts at "0". It is emitted only when the old environment and the
			// SMOOTH web UX hold together.
			if (GeneratorUtilities.IsOldDevelopmentEnvironment && this.HasSmoothUX())
			{
				yield return new FormVariable(WebFormProperty.WizardItemIndex, "0", null);
			}
			yield break;
		}

		// The query is fully run into an array before the first yield, so later changes to the
		// tree do not affect this enumeration. The //Action search selects actions anywhere in the
		// tree, and the typed range variable casts each element to ActionNode. Actions with
		// SkipVerification set are left out.
		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerable<ActionNode> GetActionNodes()
		{
			ActionNode[] actions = (from ActionNode action in base.SelectElements("//Action")
						  where action.SkipVerification == false
						  select action).ToArray();

			foreach (ActionNode action in actions)
			{
				yield return action;
			}

			yield break;
		}

		// Builds the popover controls string from this node and the form returned by
		// AbstractWebFormGenerator.GetForm. GetVariables uses it as the initial value of
		// PopOverControls when contextual help is on.
		[MethodImpl(MethodImplOptions.NoInlining)]
		string GetAbstractPopOverControls()
		{
			return WebFormNode.abstractPopOverControls(this, AbstractWebFormGenerator.GetForm(this));
		}

		#endregion

		// Returns an empty collection outside a wizard. Inside one, each grid that passes
		// ShouldGenerateSelectionInitialization gets a local variable definition named from the
		// grid's internal name.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			Collection<VariableDefAttribute> result = new Collection<VariableDefAttribute>();
			if (this.IsInsideWizard())
			{
				BaseCollection<string> wizardSDTFields;
				BaseCollection<string> wizardSDTFieldsSelectableInGrid;
				wizardSDTFields = new BaseCollection<string>();
				wizardSDTFieldsSelectableInGrid = new BaseCollection<string>();

				// Both collections are filled, but only the grid-selectable field list is used by
				// the check below.
				this.GetWizardSDTFields(wizardSDTFields, wizardSDTFieldsSelectableInGrid);

				foreach (BaseGridNode grid in this.SelectGrids())
				{
					if (this.ShouldGenerateSelectionInitialization(grid, wizardSDTFieldsSelectableInGrid))
					{
						string wizardSDTItemName;
						string wizardSDTItemPatternName;
						VariableDefAttribute variableDefAttribute;

						// For a grid named Grid1, the internal name and the pattern name are both
						// "WizardSDT_Grid1", and the definition is local with its flag set to
						// true.
						wizardSDTItemName = this.GetWizardSDTItemInternalName(grid.InternalName);
						wizardSDTItemPatternName = this.GetWizardSDTItemPatternName(grid.InternalName);
						variableDefAttribute = new VariableDefAttribute(wizardSDTItemName, VariableVisibilityType_Enum.Local, wizardSDTItemPatternName, true);
						result.Add(variableDefAttribute);
					}
				}
			}

			return result;
		}

		// Prefixes the name with "WizardSDT_". For example, "Orders" becomes "WizardSDT_Orders". A
		// null name gives just "WizardSDT_".
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWizardSDTItemInternalName(string sdtItemName)
		{
			return "WizardSDT_" + sdtItemName;
		}

		// Produces the same text as GetWizardSDTItemInternalName, so a definition's internal name
		// and its pattern name match.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWizardSDTItemPatternName(string sdtItemName)
		{
			return "WizardSDT_" + sdtItemName;
		}

		// True when any Action element in the tree has its Confirm attribute equal to
		// "Conditional". The match is exact and case-sensitive.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool HasConditionalConfirm()
		{
			return this.SelectElement("//Action[@Confirm = \"Conditional\"]") != null;
		}

		// A grid counts only when IncludeSemanticFilters is true and OpenQueryView or OpenQuery is
		// also true; semantic filters on a plain grid do not qualify.
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool IncludesSemanticDateRangeFilter()
		{
			return this.SelectGrids().Any(g => g.GetPropertyValue<bool>("IncludeSemanticFilters") == true && (g.OpenQueryView == true || g.OpenQuery == true));
		}

		// Needs both the HTML generator and at least one LineSeparator element anywhere in the
		// tree. With other generators, separators add no variables.
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool ShouldGenerateLineSeparatorUserControl()
		{
			return (this.WebFormGenerator == WebFormGenerators_Enum.HTML && this.SelectElements("//LineSeparator").Count() > 0);
		}

		// Uses the relative ".//Grid" path, unlike the "//" searches elsewhere, and casts each
		// match to GridNode. A grid qualifies only when KeepSelectionAcrossPages is FROM_THE_APP.
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool FoundGridWithRuntimeSelection()
		{
			return this.SelectElements(".//Grid").Any(grid => ((GridNode)grid).GetPropertyValue<KeepSelectionAcrossPages_Enum>(WebUtilities.KeepSelectionAcrossPages) == KeepSelectionAcrossPages_Enum.FROM_THE_APP);
		}

		// Reads WebUX from the owning object, not from this node. Only the exact, case-sensitive
		// string "SMOOTH" gives true; a missing value gives false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool HasSmoothUX()
		{
			return this.Object.GetPropertyValue<string>("WebUX") == "SMOOTH";
		}
	}
}
