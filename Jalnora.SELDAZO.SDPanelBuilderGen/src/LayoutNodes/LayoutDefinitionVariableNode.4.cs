/*
 * A variable node of a dynamic layout definition keeps its settings in the node's property bag,
 * read and written through GetPropertyValue and SetPropertyValue. For the variables part it yields
 * one form variable, based on a domain when PreferAttributesBasedOnDomain is set and VARCHAR
 * otherwise. UseInGridNavigation is shown only when the nearest LayoutDefinitionRootNode ancestor
 * has TABLE layout type. When building abstract layout content, a table cell for the variable is
 * appended only if the content does not already reference it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Genexus.Common.Parts;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("Variable", ControlType_Enum.BasicControl, ControlVisibilityType_Enum.VisibleEvaluator, "Variable_{InternalName}", true)]
	[VariableDef("Variable", VariableVisibilityType_Enum.NoVisible, "Variable_{InternalName}", true)]
	class LayoutDefinitionVariableNode : BaseDesignerNode, IVariablesGenerator, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
	{
		public override string InternalCaption
		{
			get { return this.InternalName; } //Para que me aparezca en el navigator.
		}

		/// <summary>
		/// The new modifier hides the base member of the same name, and whether the property is
		/// shown is decided by IsVisibleProperty below.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue(true)]
		[System.ComponentModel.Category("Grid")]
		public new Boolean UseInGridNavigation
        {
			// The key passed to the property bag must match the property name exactly, or the
			// getter and setter use different entries.
			get { return GetPropertyValue<Boolean>("UseInGridNavigation"); }
			set { base.SetPropertyValue("UseInGridNavigation", value); }
        }

		[NodePropertyDefinition]
		public Boolean Optional
		{
			get { return GetPropertyValue<Boolean>("Optional"); }
			set { base.SetPropertyValue("Optional", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Data Source Inference")]
		public Boolean PreferPrimaryKey
        {
			get { return GetPropertyValue<Boolean>("PreferPrimaryKey"); }
			set { base.SetPropertyValue("PreferPrimaryKey", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Data Source Inference")]
		public Boolean PreferDescriptionAttribute
        {
			get { return GetPropertyValue<Boolean>("PreferDescriptionAttribute"); }
			set { base.SetPropertyValue("PreferDescriptionAttribute", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Data Source Inference")]
		public Boolean PreferImageAttribute
		{
			get { return GetPropertyValue<Boolean>("PreferImageAttribute"); }
			set { base.SetPropertyValue("PreferImageAttribute", value); }
		}

		/// <summary>
		/// This property has no DefaultValue, and GetVariables treats a null value as meaning no
		/// domain preference.
		/// </summary>
		[NodePropertyDefinition]		
		[Category("Data Source Inference")]
		public BasedOnReference PreferAttributesBasedOnDomain
		{
			get { return GetPropertyValue<BasedOnReference>("PreferAttributesBasedOnDomain"); }
			set { base.SetPropertyValue("PreferAttributesBasedOnDomain", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
			// Every other property is always visible. For this one, a variable inside a group
			// inside a TABLE root is visible, and a variable with no root ancestor is hidden.
			if (propertyName == "UseInGridNavigation")
			{
				BaseDesignerNode layout = this.Parent;
				// The loop stops at the first root ancestor, so a nested root decides instead of
				// any outer one.
				while (layout != null && !(layout is LayoutDefinitionRootNode))
				{
					layout = layout.Parent;
				}
				return layout != null && (layout as LayoutDefinitionRootNode).LayoutType == DynamicLayoutTypeEnum.TABLE;
			}
			else
			{
				return true;
			}
        }
		
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			LayoutDefinitionVariableNode theNode = this;
			Variable localVariable = new Variable(varPart);
			// If the reference does not resolve to a Domain, the as cast yields null, so
			// DomainBasedOn becomes null and the VARCHAR branch is not taken.
			if (theNode.PreferAttributesBasedOnDomain != null)
				localVariable.DomainBasedOn = theNode.PreferAttributesBasedOnDomain.GetKBObject(theNode.Model) as Domain;
			else
				localVariable.Type = eDBType.VARCHAR;

			// The id "Variable" matches the id used in the class attributes and in
			// GetVariableNameFromId.
			yield return new FormVariable(localVariable, "Variable");
		}

		public string VariableXpathSearchExpression
        {
			// For a variable named X this gives .//data[@attribute="&X"], which matches a data
			// element at any depth below the context node.
			get { return string.Format(".//data[@attribute=\"&{0}\"]", GetVariableNameFromId("Variable")); }
		}

		public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
        {
			// A null container means nothing has been placed yet, so the cell is always added.
			// Otherwise it is added only when no data element already refers to the variable,
			// which avoids a duplicate.
			if(contentContainer == null || contentContainer.SelectSingleNode(VariableXpathSearchExpression) == null)
            {
				// BeginTableCell and EndTableCell must surround the variable markup, or the cell
				// is left unbalanced.
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(SDLayoutHelper.Variable(GetVariableNameFromId("Variable")));
				sb.Append(SDLayoutHelper.EndTableCell());
			}
        }

		public override int GetHelpPageId()
        {
			return 20791;
        }
	}
}
