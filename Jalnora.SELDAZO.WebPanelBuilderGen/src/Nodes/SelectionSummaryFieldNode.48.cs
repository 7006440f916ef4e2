/*
 * Binds one entry of a selection summary to a field of the enclosing grid, chosen by
 * GridFieldName, and optionally to a named slot of a dynamic layout, chosen by LayoutSlotName.
 * GetRelatedGridField resolves that name against the parent grid's variables, SDT variables and
 * attributes, and the caption, web form and layout members all start from its result. When a field
 * is found, its selection summary variable feeds the generated grid web form, the layout XML and
 * the variable name map. When none is found, a placeholder variable declared under the id
 * EmptyVariable takes its place in the layout. Nothing is cached, so every call resolves the field
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.ComponentModel;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Objects;
using System.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Text;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The EmptyVariable definition below is the id that GetVariables yields and that the
    /// transformation methods look up with GetVariableNameFromId when no grid field is bound.
    /// </summary>
    [NodeDefinition("SelectionSummaryField", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = false, CaptionProperties = "GridFieldName")]
    [VariableDef("EmptyVariable", VariableVisibilityType_Enum.Hidden, "EmptyVariable_{InternalName}", true)]
    public class SelectionSummaryFieldNode : BaseDesignerNode, INodeGetValues, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator
	{
		public override string InternalCaption
		{
			get
			{
				// Example: a field with InternalName Price and slot Main under a DynamicLayout
				// parent gives "SelectionSummary_Price (Main)". With an empty slot or another
				// render mode it gives "SelectionSummary_Price". With no field the slot is always
				// appended, so an empty slot yields the message followed by " ()".
				IGridItem field = this.GetRelatedGridField();
				if (field == null)
				{
                    return Messages.SelectionSummaryFieldNotSet + " (" + this.LayoutSlotName + ")";
                }
                else if (this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout && !string.IsNullOrEmpty(this.LayoutSlotName))
				{
                    return "SelectionSummary_" + field.InternalName + " (" + LayoutSlotName + ")";
				}
				return "SelectionSummary_" + field.InternalName;
			}
		}

		[BaseDesignerNodeValuesResolver]
		[NodePropertyDefinition]
		public string GridFieldName
		{
			get { return this.GetPropertyValue<string>("GridFieldName"); }
			set { this.SetPropertyValue("GridFieldName", value); }
		}

        [NodePropertyDefinition]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string LayoutSlotName
        {
            get { return this.GetPropertyValue<string>("LayoutSlotName"); }
            set { this.SetPropertyValue("LayoutSlotName", value); }
        }

        public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
            // Only GridFieldName gets values. Each grid item is offered under the same key
            // GetRelatedGridField compares: the attribute's model name, the variable's internal
            // name, or the SDT field. Items of other kinds add nothing.
            if (propertyName == "GridFieldName")
			{
				BaseGridNode parent = this.GetParent<BaseGridNode>();
				foreach (IGridItem item in parent.GridItems)
				{
					// The attribute test comes first in the if-else chain, so an item matching
					// several of these interfaces is listed by its attribute name.
					if (item is IGridAttributeNode)
					{
						string gridFieldName = (item as IGridAttributeNode).Attribute.GetName(this.FormDesignerPart.Model);
						yield return new ValuesItem(gridFieldName, gridFieldName);
					}
					else if (item is IGridVariableNode)
					{
						yield return new ValuesItem(item.InternalName, item.InternalName);
					}
					else if (item is IGridSDTVariableNode)
					{
						IGridSDTVariableNode var = item as IGridSDTVariableNode;
						yield return new ValuesItem(var.Field, var.Field);
					}
				}
			}
			yield break;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // LayoutSlotName is reported as not visible under every render mode except
            // DynamicLayout; all other properties stay visible.
            if (propertyName == "LayoutSlotName" && this.GetParent<SelectionSummaryNode>().GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
            {
                return false;
            }
            return true;
        }

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// A placeholder is produced only when no grid field is bound and the parent renders
			// through a dynamic layout; otherwise nothing is yielded.
			if (!this.IsRelatedToGridField() && this.GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
			{
                SelectionSummaryNode parent = this.GetParent<SelectionSummaryNode>();
                KBModel model = this.FormDesignerPart.Model;
                // The slot list comes from the root of the layout object's own form designer part,
                // loaded through the model, not from this node's form.
                BaseDesignerNode layoutRoot = (BaseDesignerNode)parent.DynamicLayout.GetKBObject(model).Parts.Get<FormDesignerPart>().RootElement;
                // FirstOrDefault returns null when no child has the slot name, and the cast keeps
                // it null, so an empty or unmatched slot name yields no variable.
                var attoslot = (LayoutDefinitionVariableNode)layoutRoot.GetChildByType<LayoutDefinitionUIElementsNode>().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                if (attoslot != null)
                {
                    // The slot's preferences are checked in order: description, then image, then
                    // domain. The first one set decides the placeholder type, and a slot with none
                    // set yields nothing.
                    if (attoslot.PreferDescriptionAttribute)
                    {
                        Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varPart);
                        var.Type = eDBType.VARCHAR;
                        yield return new FormVariable(var, "EmptyVariable");
                    }
                    else if (attoslot.PreferImageAttribute)
                    {
                        Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varPart);
                        var.Type = eDBType.BITMAP;
                        yield return new FormVariable(var, "EmptyVariable");
                    }
                    else if (attoslot.PreferAttributesBasedOnDomain != null)
                    {
                        Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varPart);
                        // The domain reference is resolved in the model so the placeholder
                        // variable is based on that domain.
                        var obj = ((attoslot.PreferAttributesBasedOnDomain as BasedOnReference).GetTypedObject(model));
                        var.DomainBasedOn = obj as Jalnora.Genexus.Common.Objects.Domain;
                        yield return new FormVariable(var, "EmptyVariable");
                    }
                }
			}
			
			yield break;
		}

		/// <summary>
		/// Searches plain variables first, then SDT variables by internal name or Field, then
		/// attributes by internal name or model attribute name, and returns the first match. A
		/// variable therefore wins over an attribute with the same name. Returns null when nothing
		/// matches.
		/// </summary>
		internal IGridItem GetRelatedGridField()
        {
            BaseGridNode parent = this.GetParent<BaseGridNode>();
            foreach (IGridVariableNode item in parent.GridVariables)
            {
                if (item.InternalName == this.GridFieldName)
                {
                    return item;
                }
            }
            using (IEnumerator<IGridSDTVariableNode> enumerator = parent.GridSDTVariables.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    IGridSDTVariableNode var = enumerator.Current;
                    if (var.InternalName == GridFieldName)
                    {
                        return var;
                    }
                    if (var.Field == this.GridFieldName)
                    {
                        return var;
                    }
                }
            }
            using (IEnumerator<IGridAttributeNode> enumerator2 = parent.GridAttributes.GetEnumerator())
            {
                while (enumerator2.MoveNext())
                {
                    IGridAttributeNode grAtt = enumerator2.Current;
                    if ((grAtt.InternalName == this.GridFieldName) || (grAtt.Attribute.GetName(this.FormDesignerPart.Model) == GridFieldName))
                    {
                        return grAtt;
                    }
                }
            }
            return null;
        }

        internal bool IsRelatedToGridField()
		{
			return this.GetRelatedGridField() != null;
		}

		/// <summary>
		/// Writes one grid variable line for the bound field to sb; with no bound field nothing is
		/// written.
		/// </summary>
		internal void AppendAbstractGridWebForm(StringBuilder sb, WebFormPart webFormPart)
		{
			IGridItem field = null;
			Dictionary<string, object> properties = null;

			field = this.GetRelatedGridField();
			if (field != null)
			{
				properties = field.GetPropertiesForGridControl();
				List<string> sizeProperties = WebLayoutHelper.GetResponsiveColumnClasses(false, field.ShowInExtraSmall, field.ShowInSmall, field.ShowInMedium, field.ShowInLarge);
                // The responsive classes are joined with spaces behind a leading space; for
                // example, classes a and b give " a b".
                properties["ColumnClass"] = " " + string.Join(" ", sizeProperties.ToArray());
				properties["ColVisible"] = field.Visible;
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(field.SelectionSummaryVariableName, field.Theme.ToString(), field.Description, null, properties));
			}
		}

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            IGridItem field = null;
            // With no slot name this node has no place in the layout, so the XML is left
            // untouched.
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                field = GetRelatedGridField();
                // As in GetVariables, a slot name with no matching child in this layoutNode is
                // skipped.
                LayoutDefinitionVariableNode varNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                if (varNode == null)
                    return;
                foreach (XmlNode controlXmlNode in xml.SelectNodes(varNode.VariableXpathSearchExpression))
                {
                    // labelCaption is created when absent so the assignments below always have an
                    // attribute to set.
                    if(controlXmlNode.Attributes["labelCaption"] == null)
                    {
                        XmlAttribute captionAtt = xml.OwnerDocument.CreateAttribute("labelCaption");
                        controlXmlNode.Attributes.Append(captionAtt);
                    }
                    // A bound field points the control at its selection summary variable and shows
                    // its description. Otherwise the control points at this node's EmptyVariable
                    // with a blank caption, whatever the render mode.
                    if (field != null)
                    {
                        controlXmlNode.Attributes["attribute"].Value = "&" + field.SelectionSummaryVariableName;
                        controlXmlNode.Attributes["labelCaption"].Value = field.Description;
                    }
                    else
                    {
                        controlXmlNode.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId("EmptyVariable");
                        controlXmlNode.Attributes["labelCaption"].Value = string.Empty;
                    }
                    WebLayoutHelper.SetProperty(controlXmlNode, "readonly", true.ToString());
                }
            }
        }

        /// <summary>
        /// Leaves the HTML form unchanged; this node's layout edits are made in ApplyTransformation
        /// and in the variable map.
        /// </summary>
        public void ApplyTransformationToHtmlForm(System.Xml.XmlNode htmlForm, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode)
        {
        }

        public void AddControlsToTransformationMap(Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            if (!string.IsNullOrEmpty(LayoutSlotName))
			{
                var gridField = this.GetRelatedGridField();
                LayoutDefinitionVariableNode varNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                if (varNode == null)
                    return;
                // Maps the slot's own Variable name to the variable that replaces it, both
                // prefixed with &. Dictionary.Add throws if that key is already present, so each
                // slot can be mapped by only one node.
                if (gridField != null)
                {
                    variableNameMap.Add("&" + varNode.GetVariableNameFromId("Variable"), "&" + gridField.SelectionSummaryVariableName);
                }
                else
                {
					// Without a bound field, the slot is remapped to EmptyVariable only under a
					// dynamic layout; in other render modes nothing is added.
					if (GetParent<SelectionSummaryNode>().GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                    {
                        variableNameMap.Add("&" + varNode.GetVariableNameFromId("Variable"), "&" + this.GetVariableNameFromId("EmptyVariable"));
                    }
                }
            }
        }

        /// <summary>
        /// Returns a fixed id that does not depend on the node's state.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21513;
        }
    }
}
