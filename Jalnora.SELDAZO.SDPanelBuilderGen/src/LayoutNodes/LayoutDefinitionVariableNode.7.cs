/*
 * Defines a layout designer node for a single variable. Its settings are read and written through
 * the node's property bag under string keys. It adds one variable to the generated variables part.
 * When a layout does not already reference that variable, it also emits a layout cell for it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using GarmeLin.WorkWithDevices;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Attributes;
using Artech.Common.Properties;
using LanviRa.Resources.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("Variable", VariableVisibilityType.AlwaysVisible, "Variable_{InternalName}", true), ControlDef("Variable", ControlType.LayoutVariable, ControlVisibilityType.AlwaysVisible, "Variable_{InternalName}", true)]
	class LayoutDefinitionVariableNode : BaseDesignerNode, IVariablesGenerator, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
    {
		public override string InternalCaption
		{
			get { return InternalName; }
		}

		[NodePropertyDefinition]
		[Category("Grid")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public bool UseInGridNavigation
		{
			// The string key must stay identical to the property name, because IsVisibleProperty
			// matches properties by that name.
			get { return GetPropertyValue<bool>("UseInGridNavigation"); }
			set { SetPropertyValue("UseInGridNavigation", value); }
		}

		[NodePropertyDefinition]
		public bool Optional
		{
			get { return GetPropertyValue<bool>("Optional"); }
			set { SetPropertyValue("Optional", value); }
		}

		[NodePropertyDefinition]
		[Category("Data Source Inference")]
		[DefaultValue(false)]
		public bool PreferPrimaryKey
		{
			get { return GetPropertyValue<bool>("PreferPrimaryKey"); }
			set { SetPropertyValue("PreferPrimaryKey", value); }
		}

		[NodePropertyDefinition]
		[Category("Data Source Inference")]
		[DefaultValue(false)]
		public bool PreferDescriptionAttribute
		{
			get { return GetPropertyValue<bool>("PreferDescriptionAttribute"); }
			set { SetPropertyValue("PreferDescriptionAttribute", value); }
		}

		[NodePropertyDefinition]
		[Category("Data Source Inference")]
		[DefaultValue(false)]
		public bool PreferImageAttribute
		{
			get { return GetPropertyValue<bool>("PreferImageAttribute"); }
			set { SetPropertyValue("PreferImageAttribute", value); }
		}

		[NodePropertyDefinition]
		[Category("Data Source Inference")]
		public BasedOnReference PreferAttributesBasedOnDomain
		{
			get { return GetPropertyValue<BasedOnReference>("PreferAttributesBasedOnDomain"); }
			set { SetPropertyValue("PreferAttributesBasedOnDomain", value); }
		}

		/// <summary>
		/// Only UseInGridNavigation depends on context; every other property is always shown.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "UseInGridNavigation":
					// The casts assume the node sits two levels below a designer node. A parent
					// that is not a BaseDesignerNode makes the cast throw.
					BaseDesignerNode node = (BaseDesignerNode)((BaseDesignerNode)Parent).Parent;
					LayoutDefinitionRootNode rootNode = node as LayoutDefinitionRootNode;
					// The property is visible only when the grandparent is the layout root and its
					// layout type is the enum's default value; any other grandparent hides it.
					return rootNode != null && rootNode.LayoutType == default(DynamicLayoutTypeEnum);
				default:
					return true;
			}
		}

		[NodeProcessor(NodeProcessorTypeEnum.VariablesGeneration)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable var = new Variable(varPart);
			// A chosen domain types the variable through DomainBasedOn, and without one it falls
			// back to VARCHAR. If the reference resolves to something that is not a Domain, the
			// as-cast assigns null.
			if (PreferAttributesBasedOnDomain != null)
				var.DomainBasedOn = PreferAttributesBasedOnDomain.GetKBObject(Model) as Domain;
			else
				var.Type = eDBType.VARCHAR;
			// Exactly one variable is produced, under the id "Variable", the same id
			// GetVariableNameFromId is given below.
			yield return new FormVariable(var, "Variable");
		}

		public string VariableXpathSearchExpression
		{
			// Matches any descendant data element whose attribute value is the variable name
			// prefixed with an ampersand; for a name N it yields .//data[@attribute="&N"].
			get { return string.Format(".//data[@attribute=\"&{0}\"]",GetVariableNameFromId("Variable")); }
		}

		public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
		{
			// A cell is appended when there is no content to search or no data element in it is
			// bound to this variable, so a variable already placed is not added twice.
			if (contentContainer == null || (contentContainer.SelectSingleNode(VariableXpathSearchExpression) == null))
			{
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(SDLayoutHelper.Variable(this.GetVariableNameFromId("Variable")));
				sb.Append(SDLayoutHelper.EndTableCell());
			}
		}

		public override int GetHelpPageId()
		{
			return 20791;
		}
	}
}
