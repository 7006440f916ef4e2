/*
 * Represents a variable placed in a dynamic layout. It declares one variable and one control with
 * the same id, and GetVariables creates that variable as VARCHAR or based on the chosen domain.
 * When the root builds the unused-items section, this node adds a variable cell only if the user
 * region has no data element bound to it. The root also uses this node's variable name from the
 * last generation to rebind edited layouts. UseInGridNavigation is shown only when the enclosing
 * root node uses the Grid layout type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Text;

using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.WorkWithDevices.Objects;

using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using BasedOnReference = Jalnora.SELDAZO.Common.Types.BasedOnReference;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
    #region NodeDefinition
    // The VariableDef and the ControlDef share the id "Variable" and the same name pattern, so the
    // variable and its control are generated with matching names.
    [VariableDef(LayoutDefinitionVariableNode.VariablesId.Variable, VariableVisibilityType_Enum.GenerateAndClean, "Variable_{InternalName}", true)]
    [ControlDef(LayoutDefinitionVariableNode.ControlsId.Variable, ControlType_Enum.Any, ControlVisibilityType_Enum.GenerateAndClean, "Variable_{InternalName}", true)]
    [NodeDefinition("LayoutDefinitionVariableNode", false, "Variable", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", Description = "Variable")]
    #endregion
    public class LayoutDefinitionVariableNode : BaseDesignerNode, IVariablesGenerator, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
    {
        /// <summary>
        /// Id for the control, resolved through GetControlNameFromId.
        /// </summary>
        public static class ControlsId
        {
            public const string Variable = "Variable";
        }
        /// <summary>
        /// Id for the variable; GetVariables tags the FormVariable with it, and the root's rename
        /// step reads both the current and the previously generated variable name through it.
        /// </summary>
        public static class VariablesId
        {
            public const string Variable = "Variable";
        }
        public LayoutDefinitionVariableNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }
        
        public override string InternalCaption { get { return this.InternalName; } }

        #region Properties
        /// <summary>
        /// Defaults to true; whether it is shown is decided by IsVisibleProperty, which checks the
        /// layout type of the grandparent root node.
        /// </summary>
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Grid")]
        [NodePropertyDefinition]
        public bool UseInGridNavigation
        {
            get
            {
                return GetPropertyValue<bool>("UseInGridNavigation");
            }
            set
            {
                SetPropertyValue("UseInGridNavigation", value);
            }
        }

        /// <summary>
        /// Has no DefaultValue attribute, unlike the other flags of this node.
        /// </summary>
        [NodePropertyDefinition]
        public bool Optional
        {
            get
            {
                return GetPropertyValue<bool>("Optional");
            }
            set
            {
                SetPropertyValue("Optional", value);
            }
        }


        /// <summary>
        /// The three Prefer flags default to false and are grouped under data source inference.
        /// </summary>
        [DefaultValue(false)]
        [Category("Data Source Inference")]
        [NodePropertyDefinition]
        public bool PreferPrimaryKey
        {
            get
            {
                return GetPropertyValue<bool>("PreferPrimaryKey");
            }
            set
            {
                SetPropertyValue("PreferPrimaryKey", value);
            }
        }

        [DefaultValue(false)]
        [Category("Data Source Inference")]
        [NodePropertyDefinition]
        public bool PreferDescriptionAttribute
        {
            get
            {
                return GetPropertyValue<bool>("PreferDescriptionAttribute");
            }
            set
            {
                SetPropertyValue("PreferDescriptionAttribute", value);
            }
        }

        [DefaultValue(false)]
        [Category("Data Source Inference")]
        [NodePropertyDefinition]
        public bool PreferImageAttribute
        {
            get
            {
                return GetPropertyValue<bool>("PreferImageAttribute");
            }
            set
            {
                SetPropertyValue("PreferImageAttribute", value);
            }
        }

        /// <summary>
        /// Left null, the variable is generated as VARCHAR; when set, the variable is based on the
        /// referenced domain.
        /// </summary>
        [Category("Data Source Inference")]
        [NodePropertyDefinition]
        public BasedOnReference PreferAttributesBasedOnDomain
        {
            get
            {
                return GetPropertyValue<BasedOnReference>("PreferAttributesBasedOnDomain");
            }
            set
            {
                SetPropertyValue("PreferAttributesBasedOnDomain", value);
            }
        }

        #endregion

        /// <summary>
        /// Only UseInGridNavigation depends on context. The parent is expected to be the UI
        /// elements node, so Parent.Parent is the root, and the property shows only when that
        /// root's LayoutType is Grid.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "UseInGridNavigation":
                    BaseDesignerNode parent = this.Parent.Parent;
                    return (parent != null && parent is LayoutDefinitionRootNode &&
                        (parent as LayoutDefinitionRootNode).LayoutType == DynamicLayoutTypeEnum.Grid);
            }
            return true;
        }


        #region IVariablesGenerator Members

        /// <summary>
        /// Iterator: it yields exactly one FormVariable, built only when enumerated. If the domain
        /// reference does not resolve to a Domain, the `as` cast leaves DomainBasedOn null.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Artech.Genexus.Common.Variable variable = new Artech.Genexus.Common.Variable(varPart);

            if (this.PreferAttributesBasedOnDomain == null)
            {
                variable.Type = eDBType.VARCHAR;
            }
            else
            {
                variable.DomainBasedOn = this.PreferAttributesBasedOnDomain.GetKBObject(Model) as Domain;
            }

            yield return new FormVariable(variable, LayoutDefinitionVariableNode.VariablesId.Variable);
        }

        #endregion

        public String VariableXpathSearchExpression
        {
            get
            {
                return String.Format(".//data[@attribute=\"&{0}\"]", GetVariableNameFromId(LayoutDefinitionVariableNode.VariablesId.Variable));
            }
        }

        #region IDynamicLayoutDefinitionNode Members

        /// <summary>
        /// Adds a cell for the variable unless a data element in the user region already binds it;
        /// a null container means no user region, so the cell is always added.
        /// </summary>
        public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
        {
            if (contentContainer == null || contentContainer.SelectSingleNode(VariableXpathSearchExpression) == null)
            {
                sb.Append(SDLayoutHelper.BeginTableCell());
                sb.Append(SDLayoutHelper.Variable(GetVariableNameFromId(LayoutDefinitionVariableNode.VariablesId.Variable)));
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
