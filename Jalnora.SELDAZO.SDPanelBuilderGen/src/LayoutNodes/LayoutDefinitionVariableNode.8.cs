/*
 * Defines a layout designer node that stands for one screen variable. Its data-source preferences
 * and grid-navigation flag are stored in the node's property bag under their own names. The grid
 * flag is shown only when the node's grandparent is a structured root layout. The node yields one
 * variable, typed by the chosen domain or as character. It also writes a table cell for that
 * variable into generated layout markup unless the content already binds it.
 */
using System;
using System.Collections.Generic;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Text;
using System.Xml;
using System.ComponentModel;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	[VariableDef("Variable", VariableVisibilityType_Enum.DoesNotGenerate, "Variable_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.DoesNotGenerate, "Variable_{InternalName}", true)]
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	internal class LayoutDefinitionVariableNode : BaseDesignerNode, IVariablesGenerator, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
	{
		public override string InternalCaption
		{
			get { return InternalName; }
		}

		[Category("Grid")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinitionAttribute]
		[DefaultValue(true)]
		public bool UseInGridNavigation
		{
			// Each property reads and writes the base property bag with a string key, so the key
			// must stay equal to the property name.
			get { return base.GetPropertyValue<bool>("UseInGridNavigation"); }
			set { SetPropertyValue("UseInGridNavigation", value); }
		}

		[NodePropertyDefinitionAttribute]
		public bool Optional
		{
			get { return base.GetPropertyValue<bool>("Optional"); }
			set { SetPropertyValue("Optional", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Data Source Inference")]
		public bool PreferPrimaryKey
		{
			get { return base.GetPropertyValue<bool>("PreferPrimaryKey"); }
			set { SetPropertyValue("PreferPrimaryKey", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Data Source Inference")]
		public bool PreferDescriptionAttribute
		{
			get { return base.GetPropertyValue<bool>("PreferDescriptionAttribute"); }
			set { SetPropertyValue("PreferDescriptionAttribute", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Data Source Inference")]
		public bool PreferImageAttribute
		{
			get { return base.GetPropertyValue<bool>("PreferImageAttribute"); }
			set { SetPropertyValue("PreferImageAttribute", value); }
		}

		[NodePropertyDefinition]
		[Category("Data Source Inference")]
		public Jalnora.SELDAZO.Common.Types.BasedOnReference PreferAttributesBasedOnDomain
		{
			get { return base.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("PreferAttributesBasedOnDomain"); }
			set { SetPropertyValue("PreferAttributesBasedOnDomain", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "UseInGridNavigation")
			{
				// Visibility depends on the grandparent, not the parent, so a parent is required
				// here. A grandparent that is not a root node hides the flag.
				BaseDesignerNode node = (BaseDesignerNode)((BaseDesignerNode)Parent).Parent;
				if (node is LayoutDefinitionRootNode)
					return ((LayoutDefinitionRootNode) node).LayoutType == DynamicLayoutTypeEnum.Structured;
				return false;
			}
			// Every property other than the grid flag is always visible.
			return true;
		}

		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			var node = this;
			var variable = new Variable(varPart);
			if (node.PreferAttributesBasedOnDomain != null)
			{
				// The `as` cast yields null when the referenced object is not a domain. The
				// variable then has neither a domain nor the character type.
				variable.DomainBasedOn = node.PreferAttributesBasedOnDomain.GetKBObject(node.Model) as Domain;
			}
			else
			{
				variable.Type = eDBType.CHARACTER;
			}
            // Exactly one variable per node, tagged with the id "Variable" that
            // GetVariableNameFromId uses later to resolve its name.
            yield return new FormVariable(variable, "Variable");
		}

        public string VariableXpathSearchExpression
        {
            // Matches any descendant data element bound to the variable. For a name Customer the
            // expression is .//data[@attribute="&Customer"].
            get { return String.Format(".//data[@attribute=\"&{0}\"]", ((BaseDesignerNode)this).GetVariableNameFromId("Variable")); }
        }

		public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
        {
			// A null container never matches, so the cell is always appended in that case.
			if (contentContainer != null && contentContainer.SelectSingleNode(VariableXpathSearchExpression) != null)
            {
				return;
			}
			// Begin cell, variable, end cell must stay in this order to keep the table markup well
			// formed.
			sb.Append(SDLayoutHelper.BeginTableCell());
            sb.Append(SDLayoutHelper.Variable(((BaseDesignerNode)this).GetVariableNameFromId("Variable")));
			sb.Append(SDLayoutHelper.EndTableCell());
		}

        public override int GetHelpPageId()
        {
            return 20791;
        }
	}
}
