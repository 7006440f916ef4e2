/*
 * Describes a designer node for a variable bound to a field of an SDT and generates the source
 * lines that set it up in a web form. GetVariableSDT and GetParentSDTAndLevel climb the ParentPart
 * chain to find the SDT or base table that gives the variable its type. The Append methods write
 * generated statements into a shared StringBuilder, either hiding the control or registering its
 * contextual help. Whether help is registered depends on the WebFormNode root's generator type and
 * on the ancestor types. IsControlInfo and IsDynamicControlInfo read the control type from a
 * ControlInfoNode child when one exists, otherwise from the attribute or domain that the SDT item
 * is based on.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef and VariableDef pairs a logical key with a name template built around
    // {InternalName}; this class resolves the keys "Variable" and "ContextHelpImage" through
    // GetControlName.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("ContextHelpImage", ControlType_Enum.ASPControl, ControlVisibilityType_Enum.Child, "{InternalName}_var_ContextHelpImage", true)] //Each variable can have a ContextHelp control.
    [ControlDef("TableContainer", ControlType_Enum.ASPControl, ControlVisibilityType_Enum.Child, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.ASPControl, ControlVisibilityType_Enum.Child, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.ASPControl, ControlVisibilityType_Enum.Child, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.ASPControl, ControlVisibilityType_Enum.Child, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.ASPControl, ControlVisibilityType_Enum.Child, "{InternalName}_var_RightText", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Child, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Child, "S_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Child, "GridKey_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.ASPControl, ControlVisibilityType_Enum.Child, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.ASPControl, ControlVisibilityType_Enum.Child, "{InternalName}_var_LeftText", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Child, "SelectionSummary_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.ASPControl, ControlVisibilityType_Enum.Child, "SDTVar_{InternalName}", true)]
    public class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {

        //Returns the SDT type of the variable, needed to generate the web form.	
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {

            // Recursion ends at any node that is not a grid or attributes node, including a null
            // parent, since "is" fails on null. Such a node yields string.Empty, as does a layout
            // without a base table.
            if (baseDesignerNode is BaseGridNode)
            {
                BaseGridNode grid = baseDesignerNode as BaseGridNode;
                if (!grid.HasSDTReference) 
                {
					//In case we don't have an SDT reference we cannot generate a SDT type for the variable. We pass the values of the grid as it may come
					//from a SDT
					return GetVariableSDT(grid.ParentPart);
                }
                // A grid with an SDT reference types the variable by its rows SDT name.
                return grid.RowsSDTName;
            }		
			else if (baseDesignerNode is AttributesNode)
			{
				AttributesNode attribute=baseDesignerNode as AttributesNode;
				// The check is on ReferencedSDT but the value returned is ReferencedSDTName;
				// without a reference the search continues from the attributes node's parent.
				if (!string.IsNullOrEmpty(attribute.ReferencedSDT))
				{
					return attribute.ReferencedSDTName;
				}
				return GetVariableSDT(baseDesignerNode.ParentPart);
			}
            else if (baseDesignerNode is LayoutContentNode)
            {
                LayoutContentNode layout = baseDesignerNode as LayoutContentNode;
                // A layout without BaseTable does not climb further and falls through to
                // string.Empty.
                if (layout.BaseTable != null)
                {
                   return layout.BaseTableName;
                }
            }

            return string.Empty;
		}

		// Returns the enclosing SDT or base table reference and reports the level name through
		// levelSDT. For example, a node whose parent is GridColumnsNode under a grid gets that
		// grid's CollectionSDTName and CollectionSDT. Reaching the root gives null with an empty
		// level.
		internal Architecture.Common.Objects.KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.ParentPart != null)
			{
				if (node.ParentPart is GridColumnsNode)
				{
					BaseGridNode grid = node.ParentPart.ParentPart as BaseGridNode;
					levelSDT = grid.CollectionSDTName;
					return grid.CollectionSDT;
				}
				else if (node.ParentPart is AttributesNode)
				{
					AttributesNode attribute = node.ParentPart as AttributesNode;
					// An explicit SDT reference on the attributes node takes precedence over any
					// grid above it.
					if (attribute.ReferencedSDTReference != null)
					{
						levelSDT = attribute.ReferencedSDT;
						return attribute.ReferencedSDTReference;
					}
					else if (node.ParentPart.ParentPart is FreeStyleSectionNode)
					{
						BaseGridNode grid1 = node.ParentPart.ParentPart.ParentPart as BaseGridNode;
						levelSDT = grid1.CollectionSDTName;
						return grid1.CollectionSDT;
					}
					else if (node.ParentPart.ParentPart is LayoutContentNode)
					{
						LayoutContentNode parent = node.ParentPart.ParentPart as LayoutContentNode;
						// A layout without its own base table defers to the grid above it.
						if (parent.BaseTable == null)
						{
							BaseGridNode grid2 = node.ParentPart.ParentPart.ParentPart as BaseGridNode;
							levelSDT = grid2.CollectionSDTName;
							return grid2.CollectionSDT;
						}
						// A base table has no SDT level, so the level name is left empty.
						levelSDT = string.Empty;
						return parent.BaseTable;
					}
					else
					{
						// For any other grandparent, the search restarts from the attributes node
						// itself.
						return GetParentSDTAndLevel(node.ParentPart, out levelSDT);
					}
				}
				else
				{
					return GetParentSDTAndLevel(node.ParentPart, out levelSDT);
				}
			}
			else
			{
				levelSDT = string.Empty;
				return null;
			}
		}

        // Only contextual help is emitted for the load event; the grid type and grid node are not
        // consulted.
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            AppendContextualHelpLoadEventInitializationCode(sb);
        }


        private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
            //We need to initialize ContextHelpControls when WebPanel not when UC is rendered because if we do doing it in UC initialization,
            //If the UC isn't rendered due to the visible property, it is not added to the ContextHelpControlsList.
            if (!String.IsNullOrEmpty(ContextualHelpValue))
            {
                WebFormNode webFormNode = Part.RootNode as WebFormNode;
                if (webFormNode.WebFormGeneratorType == WebFormGenerators_Enum.WebPanel)
                {
                    AppendContextHelpUserControlLoadCode(sb);
                }
            }        
        }

        internal void AppendInitializationCode(StringBuilder sb)
        {
			// Visibility lines are written before help lines, so a hidden variable's statements
			// appear in that order.
			AppendVisibilityInitializationCode(sb);
            AppendContextualHelpInitializationCode(sb);
        }

		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Hidden variables in grid columns are skipped here.
			if (!this.Visible && !(this.ParentPart is GridColumnsNode))
			{
				WebFormNode webFormNode = Part.RootNode as WebFormNode;
				if (webFormNode.WebFormGeneratorType == WebFormGenerators_Enum.Abstract)
				{
					// In the abstract generator, a variable outside a grid hides its table
					// container rather than only the variable control.
					if (this.IsInsideGrid)
					{
						sb.AppendLine(GetControlName("Variable") + ".Visible = False");
					}
					else
					{
						sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
					}
				}
				else
				{
					sb.AppendLine(GetControlName("Variable") + ".Visible = False");
				}
			}
		}

        private bool ContextHelpIsInitializedInLoadEvent()
        {
            // Decides which path registers WebPanel help: nodes under grid columns or a free-style
            // section are left out of the initialization path.
            return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
        }

        internal void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            // Without help text, or when the node is hidden, nothing is written.
            if (String.IsNullOrEmpty(ContextualHelpValue) || !this.Visible)
                return;

            WebFormNode webFormNode = Part.RootNode as WebFormNode;
            WebFormGenerators_Enum webFormGenerator = webFormNode.WebFormGeneratorType;

            switch (webFormGenerator)
            {
                case WebFormGenerators_Enum.Abstract:
                    {
                        // In grid columns the help becomes part of the column title HTML.
                        // ContextualHelpValue is inserted unquoted, so it is emitted as an
                        // expression that is encoded for an HTML attribute when the generated code
                        // runs.
                        if (this.ParentPart is GridColumnsNode)
                        {
                            sb.AppendLine(GetControlName("Variable") + ".TitleFormat = 3");
                            sb.AppendLine(GetControlName("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + Description + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
                        }
                        else
                        {
                            // Outside grid columns the help is set as the tooltip of the node's
                            // ContextHelpImage control.
                            sb.AppendLine(GetControlName("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
                        }
                    }
                    break;
                // Generator types other than Abstract and WebPanel produce no help code, since the
                // switch has no default.
                case WebFormGenerators_Enum.WebPanel:
                    {
                        if (!this.ContextHelpIsInitializedInLoadEvent())
                        {
                            AppendContextHelpUserControlLoadCode(sb);
                        }
                    }
                    break;
            }
            
        }

        // Variable names come from the web form, so every node reuses the same item variable. Each
        // call creates a fresh item, fills it, and adds it to the list last, so the list receives
        // the finished item.
        private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
        {
            WebFormNode webFormNode = Part.RootNode as WebFormNode;

            string existentContextHelpControl = (string)webFormNode.GetVariableName("ContextualHelpControlsListItem");

            sb.AppendLine("&" + existentContextHelpControl + " = new SELDAZOControlsList.ControlsListItem()");
            sb.AppendLine("&" + existentContextHelpControl + ".AttachedControl = " + GetControlName("Variable") + ".InternalName");

            // Dynamic controls, Edit controls showing descriptions, and Submit controls get their
            // help positioned "up".
            if (this.IsDynamicControlInfo || this.IsControlInfo(LanviRaControlType_Enum.Submit))
            {
                sb.AppendLine("&" + existentContextHelpControl + ".Position = \"up\"");
            }
            sb.AppendLine("&" + existentContextHelpControl + ".Html = " + ContextualHelpValue);

            string contextHelpUserControl = (string)webFormNode.GetVariableName("ContextualHelpControlsList");
            sb.AppendLine("&" + contextHelpUserControl + ".Add(&" + existentContextHelpControl + ")");
        }

        internal bool IsDynamicControlInfo
        {
            get
            {
				// Declared here because it is used only on the Edit path below.
				Jalnora.Genexus.Common.Parts.SDT.SDTItem att; 
				// Dynamic controls and dynamic images count directly.
				if (this.IsControlInfo(LanviRaControlType_Enum.DynamicControl) || this.IsControlInfo(LanviRaControlType_Enum.DynamicImage))
				{
					return true;
				}
				if (this.IsControlInfo(LanviRaControlType_Enum.Edit))
				{
					// For an Edit control, an explicit ControlInfoNode decides by its InputType;
					// otherwise the InputType property of the object the SDT item is based on is
					// compared with Descriptions.
					ControlInfoNode ControlInfo = base.GetChildByType<ControlInfoNode>();
					if (ControlInfo == null)
					{
						att = SDTHelper.GetItem(this.GetSDTFromReference(SDT), FieldSpecifier) as Jalnora.Genexus.Common.Parts.SDT.SDTItem;
						if (att != null && ((PropertiesObject)Jalnora.Architecture.Common.Objects.KBObject.Get(Part.Model, att.BasedOn.Key)).GetPropertyValue<int>("InputType") == (int)Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions) 
						{
							return true;
						}
					}
					else
					{
						return ControlInfo.InputType == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;	
					}
				}
                return false;
            }
        }

        internal bool IsControlInfo(LanviRaControlType_Enum controlType)
        {
            // A ControlInfoNode child overrides the type inherited from the SDT field.
            ControlInfoNode ControlInfo = base.GetChildByType<ControlInfoNode>();
            Jalnora.Architecture.Common.Objects.KBObject kbObject; 
			Jalnora.Genexus.Common.Parts.SDT.SDTItem att;                
            if (ControlInfo != null)
			{
				return ControlInfo.ControlType == controlType;
			}
			else 
			{
				// The SDT item is looked up by FieldSpecifier in the SDT taken from this node's
				// reference.
				att = SDTHelper.GetItem(this.GetSDTFromReference(SDT), FieldSpecifier) as Jalnora.Genexus.Common.Parts.SDT.SDTItem;
				// A missing item, a missing BasedOn, or an object that is neither an attribute nor
				// a domain leads to false.
				if (att != null && att.BasedOn != null)
				{
					kbObject = Jalnora.Architecture.Common.Objects.KBObject.Get(Part.Model, att.BasedOn.Key);
					if (kbObject != null)
					{
						if (kbObject is Jalnora.Genexus.Common.Objects.Attribute)
						{
							// The stored ControlType property is an int and is compared with the
							// enum's numeric value.
							return ((PropertiesObject)(kbObject as Jalnora.Genexus.Common.Objects.Attribute)).GetPropertyValue<int>("ControlType") == (int)controlType;
						}
						else if (kbObject is Jalnora.Genexus.Common.Objects.Domain)
						{
							return ((PropertiesObject)(kbObject as Jalnora.Genexus.Common.Objects.Domain)).GetPropertyValue<int>("ControlType") == (int)controlType;
						}
					}
				}
			}
            return false;
        }
    }
}
