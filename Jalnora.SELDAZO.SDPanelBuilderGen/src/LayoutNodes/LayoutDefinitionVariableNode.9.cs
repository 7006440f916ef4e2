/*
 * Describes a layout designer node for one variable. Its settings are stored in the node's
 * property bag through GetPropertyValue and SetPropertyValue. IsVisibleProperty shows the grid
 * navigation setting only under a tabular root layout. GetVariables yields a single variable,
 * typed from the chosen domain or as character. VariableXpathSearchExpression finds that variable
 * in existing content, so AppendUnusedControlsAbtractLayoutContent adds a table cell for it only
 * where it is missing.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Xml;
using System.Collections.Generic;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

using Jalnora.SELDAZO.UI.Framework;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

using Artech.Common.Properties;
using Artech.Genexus.Common.Parts.SDT;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Properties.Types;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(Icons)
		, InternalNameVisible = true, InternalNameDescription = "Name"
		, CaptionProperties = "InternalName")]

	[ControlDef("Variable", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.Always, "Variable_{InternalName}", true)]
	[VariableDef("Variable", VariableVisibilityType_Enum.AlwaysGenerated, "Variable_{InternalName}", true)]

	class LayoutDefinitionVariableNode : BaseDesignerNode, IVariablesGenerator, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
	{
		public override string InternalCaption
		{
			// The caption shown for the node is simply its InternalName.
			get { return this.InternalName; }
		}

		/// <summary>
		/// Whether this property is shown in the designer is decided by IsVisibleProperty below.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Grid")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool UseInGridNavigation
		{
			get { return this.GetPropertyValue<bool>("UseInGridNavigation"); }
			set { this.SetPropertyValue("UseInGridNavigation", value); }
		}

		[NodePropertyDefinition]
		public bool Optional
		{
			get { return this.GetPropertyValue<bool>("Optional"); }
			set { this.SetPropertyValue("Optional", value); }
		}

		[DefaultValue(false)]
		[NodePropertyDefinition]
		[Category("Data Source Inference")]
		public bool PreferPrimaryKey
		{
			get { return this.GetPropertyValue<bool>("PreferPrimaryKey"); }
			set { this.SetPropertyValue("PreferPrimaryKey", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Data Source Inference")]
		public bool PreferDescriptionAttribute
		{
			get { return this.GetPropertyValue<bool>("PreferDescriptionAttribute"); }
			set { this.SetPropertyValue("PreferDescriptionAttribute", value); }
		}

		[NodePropertyDefinition]
		[Category("Data Source Inference")]
		[DefaultValue(false)]
		public bool PreferImageAttribute
		{
			get { return this.GetPropertyValue<bool>("PreferImageAttribute"); }
			set { this.SetPropertyValue("PreferImageAttribute", value); }
		}

		/// <summary>
		/// Unlike the other settings, this one has no DefaultValue, so an unset reference reads as
		/// null and GetVariables then falls back to a character variable.
		/// </summary>
		[Category("Data Source Inference")]
		[NodePropertyDefinition]
		public BasedOnReference PreferAttributesBasedOnDomain
		{
			get { return this.GetPropertyValue<BasedOnReference>("PreferAttributesBasedOnDomain"); }
			set { this.SetPropertyValue("PreferAttributesBasedOnDomain", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch(propertyName)
			{
				case "UseInGridNavigation":
					// Only the grandparent is examined; for any other node type there, the grid
					// navigation option is hidden.
					BaseDesignerNode parent = this.Parent.Parent;
					if (parent is LayoutDefinitionRootNode)
					{
						LayoutDefinitionRootNode rootNode = parent as LayoutDefinitionRootNode;
						return rootNode.LayoutType == DynamicLayoutTypeEnum.Tabular;
					}
					return false;
				default:
					return true;
			}
		}

		#region IVariablesGenerator Members

		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			// A fresh variable is built for the given variables part on every enumeration.
			Variable newVar = new Variable(varParts);

			if (this.PreferAttributesBasedOnDomain != null)
			{
				// The `as` cast gives a null DomainBasedOn when the referenced object is not a
				// Domain.
				newVar.DomainBasedOn = this.PreferAttributesBasedOnDomain.GetKBObject(this.Model) as Domain;
			}
			else
			{
				newVar.Type = eDBType.CHARACTER;
			}

			// The "Variable" id passed here is the same id that GetVariableNameFromId resolves for
			// the XPath search and the layout cell.
			yield return new FormVariable(newVar, "Variable");
		}

		public string VariableXpathSearchExpression
		{
			get
			{
				// For example, if GetVariableNameFromId returns Customer, the expression is
				// .//data[@attribute="&Customer"], matching a data element bound to that variable
				// at any depth.
				return string.Format(".//data[@attribute=\"&{0}\"]", this.GetVariableNameFromId("Variable"));
			}
		}

		public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
		{
			// A null container counts as "not yet placed", so the cell is always appended in that
			// case.
			if (contentContainer == null || contentContainer.SelectSingleNode(this.VariableXpathSearchExpression) == null)
			{
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(SDLayoutHelper.Variable(this.GetVariableNameFromId("Variable")));
				sb.Append(SDLayoutHelper.EndTableCell());
			}
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 20791;
		}
	}
}
