/*
 * Defines a layout designer node for one variable in a dynamic layout definition. Its property bag
 * holds data source inference preferences, which GetVariables turns into one form variable typed
 * by a chosen domain or else as VARCHAR. When abstract layout content is built, the node emits a
 * table cell holding that variable unless the given XML content already references it. Both the
 * lookup and the cell use the variable name resolved from the "Variable" id. UseInGridNavigation
 * is shown only when the grandparent root node has a grid layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	/// <summary>
	/// The control and variable definitions both use the id "Variable", which the methods below
	/// pass to GetVariableNameFromId to get the generated variable name.
	/// </summary>
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("Variable", ControlType_Enum.Edit, ControlVisibilityType_Enum.None, "Variable_{InternalName}", true)]
	[VariableDef("Variable", VariableVisibilityType_Enum.VisibleChildOfParentNode, "Variable_{InternalName}", true)]
	internal class LayoutDefinitionVariableNode : BaseDesignerNode, IVariablesGenerator, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
	{
		#region Exposed members

		[NodePropertyDefinition, Category("Grid"), BaseDesignerNodeVisibleResolver("OnParentChange"), DefaultValue(true)]
		public bool UseInGridNavigation
		{
			get { return GetPropertyValue<bool>("UseInGridNavigation"); }
			set { SetPropertyValue("UseInGridNavigation", value); }
		}

		[NodePropertyDefinition]
		public bool Optional
		{
			get { return GetPropertyValue<bool>("Optional"); }
			set { SetPropertyValue("Optional", value); }
		}

		[NodePropertyDefinition, Category("Data Source Inference"), DefaultValue(false)]
		public bool PreferPrimaryKey
		{
			get { return GetPropertyValue<bool>("PreferPrimaryKey"); }
			set { SetPropertyValue("PreferPrimaryKey", value); }
		}

		[NodePropertyDefinition, Category("Data Source Inference"), DefaultValue(false)]
		public bool PreferDescriptionAttribute
		{
			get { return GetPropertyValue<bool>("PreferDescriptionAttribute"); }
			set { SetPropertyValue("PreferDescriptionAttribute", value); }
		}

		[NodePropertyDefinition, Category("Data Source Inference"), DefaultValue(false)]
		public bool PreferImageAttribute
		{
			get { return GetPropertyValue<bool>("PreferImageAttribute"); }
			set { SetPropertyValue("PreferImageAttribute", value); }
		}

		[NodePropertyDefinition, Category("Data Source Inference")]
		public BasedOnReference PreferAttributesBasedOnDomain
		{
			get { return GetPropertyValue<BasedOnReference>("PreferAttributesBasedOnDomain"); }
			set { SetPropertyValue("PreferAttributesBasedOnDomain", value); }
		}

		/// <summary>
		/// UseInGridNavigation is visible only when the grandparent is a LayoutDefinitionRootNode
		/// whose LayoutType is Grid. Every other property is always visible. Reading Parent.Parent
		/// needs both levels of parent to exist.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "UseInGridNavigation")
			{
				BaseDesignerNode parent = Parent.Parent;
				if (parent is LayoutDefinitionRootNode)
				{
					return ((LayoutDefinitionRootNode)parent).LayoutType == DynamicLayoutTypeEnum.Grid;
				}

				return false;
			}

			return true;
		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Yields exactly one variable, with id "Variable". When a domain reference is set, the
		/// variable takes that domain; the "as" cast leaves it null if the object is not a Domain.
		/// With no reference set, the type falls back to VARCHAR.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable variable = new Variable(varPart);

			if (PreferAttributesBasedOnDomain != null)
			{
				variable.DomainBasedOn = PreferAttributesBasedOnDomain.GetKBObject(Model) as Domain;
			}
			else
			{
				variable.Type = eDBType.VARCHAR;
			}

			yield return new FormVariable(variable, "Variable");
		}

		public string VariableXpathSearchExpression
		{
			// Matches any descendant data element whose attribute is "&" plus the variable name;
			// for example, a name Foo gives .//data[@attribute="&Foo"].
			get { return string.Format(".//data[@attribute=\"&{0}\"]", this.GetVariableNameFromId("Variable")); }
		}

		/// <summary>
		/// Writes a cell when no container is given, or when the container has no matching data
		/// element. Otherwise it returns without writing, so a variable already placed in the
		/// content is not laid out twice.
		/// </summary>
		public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
		{
			if (contentContainer == null)
			{
				sb.Append(SDLayoutHelper.BeginTableCell());
			}
			else if (contentContainer.SelectSingleNode(VariableXpathSearchExpression) == null)
			{
				sb.Append(SDLayoutHelper.BeginTableCell());
			}
			else
			{
				return;
			}

			sb.Append(SDLayoutHelper.Variable(this.GetVariableNameFromId("Variable")));
			sb.Append(SDLayoutHelper.EndTableCell());
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 20791;
		}

		public override string InternalCaption
		{
			// Shows the internal name as the caption, in line with CaptionProperties in the
			// NodeDefinition attribute.
			get
			{
				return this.InternalName;
			}
		}
	}
}
