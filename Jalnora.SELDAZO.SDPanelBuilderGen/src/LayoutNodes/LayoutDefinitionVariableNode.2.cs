/*
 * Defines a layout node that stands for one output variable and supplies what the panel generator
 * asks of it. Its options are stored in the base node's property bag by string key, so each key
 * must match its property name. GetVariables builds the variable's type from
 * PreferAttributesBasedOnDomain. VariableXpathSearchExpression finds that variable in generated
 * layout XML. AppendUnusedControlsAbtractLayoutContent uses that expression to add a cell for the
 * variable only when the content does not hold it yet.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	[NodeDefinition("LayoutDefinitionVariableNode", false, "Variable", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = nameof(InternalName), Description = "Variable")]
	[ControlDef("Variable", ControlType_Enum.OUTPUT, ControlVisibilityType_Enum.ALWAYS, "Variable_{InternalName}", true), VariableDef("Variable", VariableVisibilityType_Enum.OUTPUT, "Variable_{InternalName}", true)]
	public class LayoutDefinitionVariableNode : BaseDesignerNode, IVariablesGenerator, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
	{
		public override string InternalCaption => InternalName;
        [Category("Grid")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        [DefaultValue(true)]
		public bool UseInGridNavigation 
		{
			get { return GetPropertyValue<bool>("UseInGridNavigation"); }
			set { SetPropertyValue("UseInGridNavigation", value); }
		}

        #region IVariablesGenerator
        [NodePropertyDefinition()]
        public bool Optional
        {
            get { return GetPropertyValue<bool>("Optional"); }
            set { SetPropertyValue("Optional", value); }
        }


        #endregion

        #region Dynamic Construction Properties
        [Category("Data Source Inference")]
        [NodePropertyDefinition()]
        [DefaultValue(false)]
        public bool PreferPrimaryKey
        {
            get { return GetPropertyValue<bool>("PreferPrimaryKey"); }
            set { SetPropertyValue("PreferPrimaryKey", value); }
        }

        [NodePropertyDefinition()]
        [Category("Data Source Inference")]
        [DefaultValue(false)]
        public bool PreferDescriptionAttribute
        {
            get { return GetPropertyValue<bool>("PreferDescriptionAttribute"); }
            set { SetPropertyValue("PreferDescriptionAttribute", value); }
        }

        [DefaultValue(false)]
        [Category("Data Source Inference")]
        [NodePropertyDefinition()]        
        public bool PreferImageAttribute
        {
            get { return GetPropertyValue<bool>("PreferImageAttribute"); }
            set { SetPropertyValue("PreferImageAttribute", value); }
        }

        [Category("Data Source Inference")]
        [NodePropertyDefinition()]        
        public BasedOnReference PreferAttributesBasedOnDomain
        {
            get { return GetPropertyValue<BasedOnReference>("PreferAttributesBasedOnDomain"); }
            set { SetPropertyValue("PreferAttributesBasedOnDomain", value); }
        }

        #endregion

        #region INodeIsVisibleProperty Members

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only UseInGridNavigation depends on where the node sits; every other property is
			// always visible.
			if (propertyName == "UseInGridNavigation")
			{
				// Reads the grandparent node, which assumes the direct parent is a
				// BaseDesignerNode. The option shows only when the grandparent is a root whose
				// layout type is Grid, and any other grandparent hides it.
				BaseDesignerNode node = (BaseDesignerNode)((BaseDesignerNode)Parent).Parent;
				if (node is LayoutDefinitionRootNode)
					return (node as LayoutDefinitionRootNode).LayoutType == DynamicLayoutTypeEnum.Grid;
				return false;
			}
			return true;
		}


        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// Yields exactly one variable, registered under the id "Variable" that the other members
        /// also use to look up its name. Being an iterator, it builds nothing until the result is
        /// enumerated.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable var = new Variable(varPart);
            // When a domain is chosen, the variable is based on it, and the as cast leaves
            // DomainBasedOn null if the reference resolves to something other than a Domain.
            // Without a domain, the variable falls back to a bit type.
            if (PreferAttributesBasedOnDomain != null) 
                var.DomainBasedOn = PreferAttributesBasedOnDomain.GetKBObject(this.Model) as Domain;
            else
                var.Type = eDBType.GX_BIT;
            yield return new FormVariable(var, "Variable");
        }

        #endregion
        public string VariableXpathSearchExpression { get => string.Format(".//data[@attribute=\"&{0}\"]", GetVariableNameFromId("Variable")); }

		public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
		{
			// A null container counts as empty, so the cell is always added in that case.
			// Otherwise the cell is skipped when the variable is already placed, which keeps it
			// from appearing twice.
			if (contentContainer == null || contentContainer.SelectSingleNode(VariableXpathSearchExpression) == null)
			{
				// These three appends must stay in this order so that the variable sits inside a
				// complete table cell.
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
