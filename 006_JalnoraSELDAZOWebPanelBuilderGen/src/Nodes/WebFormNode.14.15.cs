#pragma warning disable 1591

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Xml;
	using System.Xml.XPath;
	using LanviRa.Resources;
	using Artech.Common.Collections;
	using Artech.Common.Helpers;
	using Artech.Common.Properties;
	using Artech.Udm.Framework;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Literal, ControlVisibilityType_Enum.Constant, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Literal, ControlVisibilityType_Enum.Constant, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Literal, ControlVisibilityType_Enum.Constant, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Literal, ControlVisibilityType_Enum.Constant, "I_ButtonConfirmNo", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Literal, ControlVisibilityType_Enum.Constant, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Literal, ControlVisibilityType_Enum.Constant, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Literal, ControlVisibilityType_Enum.Constant, "ContextHelpUserControl", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Literal, MethodVisibilityType_Enum.Constant, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Literal, MethodVisibilityType_Enum.Constant, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Pattern, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Pattern, "'U_RefreshPage'", false)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Literal, ControlVisibilityType_Enum.Constant, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Literal, ControlVisibilityType_Enum.Constant, "LineSeparatorUserControl", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Literal, MethodVisibilityType_Enum.Constant, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Pattern, "'U_WizardConfirm'", true)]    
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("Window", VariableVisibilityType_Enum.Pattern, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Pattern, "Message", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Constant, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Constant, "InCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Pattern, "TrnContext", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Constant, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Pattern, "GridStateFilterValue", true)]             
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Pattern, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Pattern, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Pattern, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Pattern, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Constant, "ActivityListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Pattern, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Constant, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Constant, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Constant, "LineSeparatorControlsList", true)] 
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Pattern, "LineSeparatorControlsListItem", true)] 
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Constant, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Pattern, "ControlsListItem", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Pattern, "ServerDateVariable", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Pattern, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Pattern, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Pattern, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Pattern, "GridColumnSelectedByDefault", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Pattern, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.Literal, MethodVisibilityType_Enum.Standard, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Pattern, "'U_OpenPage'", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Pattern, "MultipleFilterItem_{InternalName}", true)]
    [MethodDef("Start", MethodType_Enum.Literal, MethodVisibilityType_Enum.Standard, "Start", false)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Pattern, "AttributeName", true)]   
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Pattern, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Pattern, "WizardMainSDT", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Pattern, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Pattern, "WizardData", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Pattern, "WizardItemInCollection", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Pattern, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Pattern, "CurrentColumn", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Pattern, "WizardItemIndex", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Pattern, "FoundColumn", true)]
	public partial class WebFormNode :    BaseDesignerRootNode,
	                              IVariablesGenerator,
	                              IMethodsGenerator,
	                              IWebFormGenerator,
	                              IRulesGenerator,
								  IGetCommands,
								  INodeGetDefaultValue,
		                          IAbstractWebFormGenerator,
		                          ISelectWebFormGenerator,
								  INodeIsVisibleProperty,
						          ILanviRaPreview,
						          IHTMLFormProcessor, 
								  IDynamicVariablesGenerator
	{
		#region Instance Methods

		#region WebPanel Design

		#region Control position

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddNode(object parentXPathExprssion, object newNodeDocument, object webPanelDocument, bool removeIdAttribute)
        {
            XmlNode parentNode = ((XmlNode)webPanelDocument).SelectSingleNode(parentXPathExprssion.ToString());
			if (parentNode == null)
			{
                // Only this one container may be absent; any other missing parent is an error.
                if (parentXPathExprssion.ToString() == "SELDAZOSectionRuntimeColumnsManagerContainer")
                {
                    return; //it is intended not to exist in GXUI
                }

				throw new WebPanelDesignerException(string.Format(StringTable2.CannotFindElementWithXPathExpression, parentXPathExprssion.ToString()));
			}

			// The new root must be imported into the page document before it can be appended
			// there; the import is deep, so the whole subtree is copied.
			XmlNode nodeToAdd = ((XmlDocument)webPanelDocument).ImportNode(((XmlDocument)newNodeDocument).DocumentElement, true);

			// Snapshot the children with ToList before removing them, because removing from a live
			// ChildNodes list while enumerating it would skip nodes or throw.
			foreach (XmlNode node in parentNode.ChildNodes.Cast<XmlNode>().ToList())
			{
				parentNode.RemoveChild(node);
			}

			// Whatever the parent held before is discarded, so the imported node ends up as its
			// only child.
			parentNode.AppendChild(nodeToAdd);

			// The id is dropped after the append, and the cast assumes the imported root is an
			// element.
			if (removeIdAttribute)
			{
				((XmlElement)nodeToAdd).RemoveAttribute("id");
			}
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			// Throws if the expression matches nothing or the match has no parent, since neither
			// case is checked. The new node must already belong to the page document for
			// ReplaceChild to accept it.
			XmlNode nodeToReplace = ((XmlNode)webPanelDocument).SelectSingleNode(nodeToReplaceXPathExpresison.ToString());
			nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RemoveNode(object xPathExprssion, object webPanelDocument)
		{
            // Only the first match is removed; further matches of the same expression are left in
            // place.
            XmlNode node = ((XmlNode)webPanelDocument).SelectSingleNode(xPathExprssion.ToString());
            if (node == null)
            {
                // A missing container is skipped without error, matching AddNode.
                if (xPathExprssion.ToString() == "SELDAZOSectionRuntimeColumnsManagerContainer")
                {
                    return; //it is intended not to exist in GXUI
                }

                throw new WebPanelDesignerException(string.Format(StringTable2.CannotFindElementWithXPathExpression, xPathExprssion.ToString()));
            }

            XmlNode parentNode = node.ParentNode;
			// The container name is excluded here too, but a node it matches that has no parent
			// still reaches RemoveChild below.
			if (parentNode == null && (xPathExprssion.ToString() != "SELDAZOSectionRuntimeColumnsManagerContainer"))
			{
				throw new WebPanelDesignerException(string.Format(StringTable2.CannotFindElementWithXPathExpression, xPathExprssion.ToString()));
			}

			parentNode.RemoveChild(node);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveXmlNodesIfEmpty(XPathExpression xPathExpression, XmlNode webPanelDocument)
		{
			XmlNodeList nodes = webPanelDocument.SelectNodes(xPathExpression.ToString());
			// Removal runs while iterating SelectNodes results. A matched node is removed only
			// when it has no children at all, so one holding only whitespace or text is kept.
			foreach (XmlNode node in nodes)
			{
				if (node != null && node.ChildNodes.Count == 0)
				{
					XmlNode parentNode = node.ParentNode;
					if (parentNode == null)
					{
						// A matched node with no parent is the document itself, which cannot be
						// removed this way.
						throw new WebPanelDesignerException(string.Format(StringTable2.CannotFindElementWithXPathExpression, xPathExpression.ToString()));
					}
					parentNode.RemoveChild(node);
				}
			}
		}
		#endregion

		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			Collection<VariableDefAttribute> variables = new Collection<VariableDefAttribute>();
			// Wizard SDT item variables are declared only when the page is inside a wizard;
			// otherwise an empty collection is returned, never null.
			if (IsInsideWizard())
			{
				BaseCollection<string> wizardSDTFields = new BaseCollection<string>();
				BaseCollection<string> wizardSDTCollections = new BaseCollection<string>();
				// Both collections are filled by this call and then read when testing each grid.
				GetWizardSDTFields(wizardSDTFields, wizardSDTCollections);
				foreach (BaseGridNode grid in SelectGrids())
				{
					if (ShouldGenerateSelectionInitialization(grid, wizardSDTCollections))
					{
						// One variable is added per grid needing selection initialization. For a
						// grid named "Grid1", both names are "WizardSDT_Grid1".
						string internalName = GetWizardSDTItemInternalName(grid.InternalName);
						string patternName = GetWizardSDTItemPatternName(grid.InternalName);
						VariableDefAttribute variable = new VariableDefAttribute(internalName, VariableVisibilityType_Enum.Pattern, patternName, true);
						variables.Add(variable);
					}
				}
			}
			return variables;
		}

		// Shares its format with GetWizardSDTItemPatternName; both must change together or the
		// internal and pattern names of the variable will differ.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWizardSDTItemInternalName(string sdtItemName)
		{
			return "WizardSDT_" + sdtItemName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWizardSDTItemPatternName(string sdtItemName)
		{
			return "WizardSDT_" + sdtItemName;
		}

        internal bool HasConditionalConfirm()
        {
            // Looks anywhere in the node tree for an action whose Confirm attribute is exactly
            // "Conditional".
            return (this.SelectNode("//Action[@Confirm = \"Conditional\"]") != null);
        }

        /// <summary>
        /// Returns true if a well-known filter that uses date range operators found in at least one grid configuration
        /// </summary>
        private bool IncludesSemanticDateRangeFilter()
        {
            foreach (var grid in SelectGrids())
            {
                if (grid.HasSemanticDateRangeFilter())
                {
                    return true;
                }
            }
            
            return false;
        }

        private bool ShouldGenerateLineSeparatorUserControl()
        {
            // The line separator control is needed only for the Smartphone generator and only when
            // at least one LineSeparator element exists.
            return WebFormGenerator == WebFormGenerators_Enum.Smartphone &&  base.SelectElements("//LineSeparator").Count > 0;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool FoundGridWithRuntimeSelection()
		{
			foreach (var grid in base.SelectElements(".//Grid"))
			{
				// Only GridNode instances can carry runtime selection columns; other elements
				// matched by ".//Grid" are skipped.
				if (grid is GridNode && ((GridNode)grid).HasRuntimeSelectionColumns())
				{
					return true;
				}
			}

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool HasSmoothUX()
		{
			// The comparison is case sensitive, and a null property value would throw here.
			return ((PropertiesObject)((ObjectNode)this).Object).GetPropertyValue<string>("WebUX").Equals("SMOOTH");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool HasAutomaticRefresh()
		{
			// Automatic refresh counts as on only when the property is exactly "VARS_CHANGE"; a
			// null value would throw.
			return ((PropertiesObject)((ObjectNode)this).Object).GetPropertyValue<string>("AUTO_REFRESH").Equals("VARS_CHANGE"); 
		}

        private IEnumerable<BaseGridNode> SelectGrids()
        {
            // Collects all three grid kinds, so callers treat them through the BaseGridNode
            // interface.
            return this.SelectElements(".//Grid | .//FreeStyleGrid | .//LayoutGrid").ConvertEnumerable<BaseGridNode>();
        }
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal LayoutObject GetLayoutObject()
		{ 
		   // Smartphone pages read their layout name from the responsive layout property, while
		   // all other generators use the standard layout property.
		   return GetLayoutObject(((PropertiesObject)((ObjectNode)this).Object).GetPropertyValue<string>(WebFormGenerator == WebFormGenerators_Enum.Smartphone 
		      ? ResponsiveLayoutObject : LayoutObject)); 
		}
		#endregion
	}
}

#pragma warning restore 1591
