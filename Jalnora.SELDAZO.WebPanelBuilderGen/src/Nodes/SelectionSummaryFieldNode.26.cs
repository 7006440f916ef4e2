/*
 * Represents one field of a grid's selection summary and ties it to a grid column chosen by
 * GridFieldName. When the parent SelectionSummaryNode renders through a dynamic layout,
 * LayoutSlotName picks a slot in that layout; the slot is pointed at the column's
 * SelectionSummaryVariableName, or at a generated "EmptyVariable" when no column matches.
 * GetRelatedGridField is the shared lookup that the caption, variable generation, web form output
 * and layout transformations all rely on. GetVariables declares the empty variable, and
 * ApplyTransformation and AddControlsToTransformationMap then refer to it by its id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Artech.Architecture.UI.Framework.AttributeDefinitions;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Nodes;
using System.Drawing.Design;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{    
    [NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons),
        InternalNameVisible = false, CaptionProperties = "GridFieldName")]
    [VariableDef("EmptyVariable", VariableVisibilityType_Enum.Public, "EmptyVariable_{InternalName}", true)]
    
    public class SelectionSummaryFieldNode : BaseDesignerNode, 
        INodeGetValues, 
        IDynamicLayoutContentNode, 
        INodeIsVisibleProperty, 
        IVariablesGenerator
	{
		#region Public Overriden Methods

        /// <summary>
        /// Built from the resolved column's InternalName, so a column named CustomerName in slot
        /// Title shows as "SelectionSummary_CustomerName (Title)". The slot suffix is added for a
        /// resolved column only in dynamic layout mode with a non-empty slot name. An unresolved
        /// field always gets the slot name in parentheses.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                IGridItem gridItem = GetRelatedGridField();
                if (gridItem != null)
                {
                    if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !String.IsNullOrEmpty(LayoutSlotName))
                        return "SelectionSummary_" + gridItem.InternalName + " (" + LayoutSlotName + ")";

                    return "SelectionSummary_" + gridItem.InternalName;
                }
                else
                    return Messages.SelectionSummaryFieldNotSet + " (" + LayoutSlotName + ")";

            }
        }
        
        #endregion Public Overriden Methods

        #region Public Properties

        /// <summary>
        /// The allowed values come from GetValues. GetRelatedGridField matches the stored text
        /// against internal names, attribute names or SDT fields.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeValuesResolver]
        public string GridFieldName
        {
            get => GetPropertyValue<string>(nameof(GridFieldName));
            set => SetPropertyValue(nameof(GridFieldName), value);
        }

        /// <summary>
        /// Shown only in dynamic layout mode, through IsVisibleProperty. The name is compared with
        /// InternalName of the children of the layout's UI elements node.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.DefaultValue("")]
        public string LayoutSlotName
        {
            get => GetPropertyValue<string>(nameof(LayoutSlotName));
            set => SetPropertyValue(nameof(LayoutSlotName), value);
        }
        #endregion Public Properties

        #region Public Methods
		/// <summary>
		/// Attributes are offered by attribute name, variables by InternalName and SDT variables by
		/// Field. Other grid item kinds and other property names yield nothing.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
            if (propertyName == nameof(GridFieldName))
            {
                
                foreach (IGridItem gridItem in GetParent<BaseGridNode>().GridItems)
                {
                    if (gridItem is IGridAttributeNode)
                    {
                        string attributeName = ((IGridAttributeNode)gridItem).Attribute.GetName(FormDesignerPart.Model);
                        yield return new ValuesItem(attributeName, attributeName);
                    }
                    else if (gridItem is IGridVariableNode)
                        yield return new ValuesItem(((IGridVariableNode)gridItem).InternalName, ((IGridVariableNode)gridItem).InternalName);
                    else if (gridItem is IGridSDTVariableNode)
                        yield return new ValuesItem(((IGridSDTVariableNode)gridItem).Field, ((IGridSDTVariableNode)gridItem).Field);
                }
            }
		}

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == nameof(LayoutSlotName) && GetParent<SelectionSummaryNode>().GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                return false;
            
            return true;
        }

        /// <summary>
        /// Yields at most one variable, and only when no grid column matches and the parent renders
        /// through a dynamic layout. The VariableDef attribute gives it the id "EmptyVariable".
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable variable;

            if (IsRelatedToGridField())
                yield break;

            if (GetParent<SelectionSummaryNode>().GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                yield break;

            // Opens the dynamic layout object's designer part and finds the slot by name. The cast
            // expects that child to be a LayoutDefinitionVariableNode.
            LayoutDefinitionVariableNode layoutVar = (LayoutDefinitionVariableNode)GetParent<SelectionSummaryNode>().DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement.GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault((n) => n.InternalName == LayoutSlotName);

            if (layoutVar == null)
            {
                yield break;
            }

            // The type follows the slot's preference in this order: description gives VARCHAR,
            // image gives BITMAP, a domain makes the variable based on it. If the slot sets none
            // of these, no variable is produced.
            if (layoutVar.PreferDescriptionAttribute)
            {
                variable = new Variable(varPart);
                variable.Type = eDBType.VARCHAR;

                yield return new FormVariable(variable, "EmptyVariable");
            }
            else if (layoutVar.PreferImageAttribute)
            {
                variable = new Variable(varPart);
                variable.Type = eDBType.BITMAP;

                yield return new FormVariable(variable, "EmptyVariable");
            }
            else if (layoutVar.PreferAttributesBasedOnDomain != null)
            {
                variable = new Variable(varPart);
                // The "as" cast leaves DomainBasedOn null if the resolved object is not a Domain.
                variable.DomainBasedOn = layoutVar.PreferAttributesBasedOnDomain.GetTypedObject(FormDesignerPart.Model) as Domain;

                yield return new FormVariable(variable, "EmptyVariable");
            }
        }

		#endregion Public Methods

		#region Internals Methods
        /// <summary>
        /// Checks variables by InternalName first, then SDT variables by InternalName or Field,
        /// then attributes by InternalName or attribute name. The first match wins, so a variable
        /// shadows an attribute that has the same name. Returns null when nothing matches, for
        /// example when GridFieldName is empty or the column was removed.
        /// </summary>
        internal IGridItem GetRelatedGridField()
		{
            BaseGridNode grid = GetParent<BaseGridNode>();

            foreach (IGridVariableNode gridVariable in grid.GridVariables)
            {
                if (gridVariable.InternalName == this.GridFieldName)
                {
                    return gridVariable;
                }
            }

            foreach (IGridSDTVariableNode gridSDTVariable in grid.GridSDTVariables)
            {
                if (gridSDTVariable.InternalName == this.GridFieldName ||
                    (gridSDTVariable.Field == this.GridFieldName))
                        return gridSDTVariable;
            }

            foreach (IGridAttributeNode gridAttribute in grid.GridAttributes)
            {
                    if (gridAttribute.InternalName == this.GridFieldName || 
                        (gridAttribute.Attribute.GetName(FormDesignerPart.Model) == this.GridFieldName ))
                        return gridAttribute;
            }

            return null;
		}

        internal bool IsRelatedToGridField()
		{
			return GetRelatedGridField() != null;
		}

		/// <summary>
		/// Writes the grid-variable markup for the summary column and writes nothing when the field
		/// is unresolved.
		/// </summary>
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
        {
            IGridItem gridItem = GetRelatedGridField();

            if (gridItem == null)
                return;

            Dictionary<string, object> properties = gridItem.GetPropertiesForGridControl();
            // The responsive flags are joined with spaces into a single class string that
            // overrides any ColumnClass returned by the item.
            properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, gridItem.ShowInExtraSmall, gridItem.ShowInSmall, gridItem.ShowInMedium, gridItem.ShowInLarge).ToArray());
            properties["ColVisible"] = gridItem.Visible;

            sb.AppendLine(WebLayoutHelper.SimpleGridVariable(gridItem.SelectionSummaryVariableName, gridItem.Theme.ToString(), gridItem.Description, null, properties));
        }
		#endregion Internals Methods

        /// <summary>
        /// Rewrites the layout XML. Every node that the slot's XPath selects is bound read-only to
        /// the summary variable, or to the empty variable. Nothing changes when the slot name is
        /// empty or the slot isn't found.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (String.IsNullOrEmpty(LayoutSlotName))
                return;

            LayoutDefinitionVariableNode defNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((n) => n.InternalName == this.LayoutSlotName);
            if (defNode == null)
                return;

            foreach (XmlNode node in xml.SelectNodes(defNode.VariableXpathSearchExpression))
            {
                IGridItem gridItem = GetRelatedGridField();

                // The label attribute is created first, so the later Value assignment always has
                // an attribute to write to.
                if (node.Attributes["labelCaption"] == null)
                {
                    XmlAttribute attr = xml.OwnerDocument.CreateAttribute("labelCaption");
                    node.Attributes.Append(attr);
                }

                if (gridItem == null)
                {
                    // Uses the variable declared by GetVariables, with a blank label.
                    node.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId("EmptyVariable");
                    node.Attributes["labelCaption"].Value = string.Empty;
                }
                else
                {
                    node.Attributes["attribute"].Value = "&" + gridItem.SelectionSummaryVariableName;
                    node.Attributes["labelCaption"].Value = gridItem.Description;
                }

                WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
            }
        }

        /// <summary>
        /// Always throws, so this node supports only the XML layout path.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Maps the slot's own "Variable" onto the summary variable. Dictionary.Add throws if
        /// another node already mapped the same key.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            if (!String.IsNullOrEmpty(LayoutSlotName))
            {
                IGridItem gridItem = GetRelatedGridField();
                LayoutDefinitionVariableNode defNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((n) => n.InternalName == this.LayoutSlotName);
                if (defNode == null)
                    return;
                if (gridItem != null)
                {
                    variableNameMap.Add("&" + defNode.GetVariableNameFromId("Variable"), "&" + gridItem.SelectionSummaryVariableName);
                }
                else
                {
                    // The empty variable is declared only in dynamic layout mode, so it is mapped
                    // only in that mode.
                    if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                    {
                        variableNameMap.Add("&"+defNode.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));
                    }
                }
            }
        }

        public override int GetHelpPageId()
        {
            return 21513;
        }
    }
}
