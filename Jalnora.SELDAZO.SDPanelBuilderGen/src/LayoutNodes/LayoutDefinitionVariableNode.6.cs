/*
 * Defines a designer node for one variable in a dynamic layout definition. Its settings are read
 * and written by name through the base node's property store. GetVariables turns the domain
 * preference into a single form variable and falls back to a character type when no domain is set.
 * The XPath expression and the unused-controls method both use the name derived from the
 * "Variable" id. Together they decide whether a table cell holding that variable must still be
 * written into the abstract layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
    [NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name",
        CaptionProperties = "InternalName")]
    [ControlDef("Variable", staticControlName: ControlType_Enum.Variable,
        visibility: ControlVisibilityType_Enum.Visible, internalNameMask: "Variable_{InternalName}", isAbstract: true)]
    [VariableDef("Variable", varVisibility: VariableVisibilityType_Enum.Extended,
        internalNameMask: "Variable_{InternalName}", mergeable: true)]
    class LayoutDefinitionVariableNode : BaseDesignerNode, IVariablesGenerator, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
    {
        /// <summary>
        /// Provides a caption for design-time nodes. This is used and shown in the design tree in Genexus. 
        /// </summary>
        public override string InternalCaption => InternalName;

        /// <summary>
        /// IsVisibleProperty below shows this setting only when the node's grandparent is a root
        /// node whose layout type is the enum's default value.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        [Category("Grid")]
        public bool UseInGridNavigation
        {
            get { return GetPropertyValue<bool>("UseInGridNavigation"); }
            set { SetPropertyValue("UseInGridNavigation", value); }
        }

        [NodePropertyDefinition()]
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
            get
            {
                return GetPropertyValue<bool>("PreferPrimaryKey");
            }
            set
            {
                SetPropertyValue("PreferPrimaryKey", value);
            }
        }

        [NodePropertyDefinition]
        [Category("Data Source Inference")]
        [DefaultValue(false)]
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
        [NodePropertyDefinition]
        [Category("Data Source Inference")]
        [DefaultValue(false)]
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
        /// When this stays null, GetVariables gives the variable no domain and types it as
        /// character instead.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Data Source Inference")]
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

        /// <summary>
        /// Only UseInGridNavigation is conditional, and every other property name returns true. For
        /// that name, a grandparent that is not a LayoutDefinitionRootNode hides the property.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "UseInGridNavigation")
            {
                // The check looks two levels up, at the grandparent, not at the direct parent.
                var parentNode = this.Parent.Parent;

                if (parentNode is LayoutDefinitionRootNode)
                    return (parentNode as LayoutDefinitionRootNode).LayoutType == default(DynamicLayoutTypeEnum);

                return false;
            }
            return true;
        }

        /// <summary>
        /// Exactly one variable is yielded, created against the given part. Because this is an
        /// iterator, nothing is built until the caller enumerates the result.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            var newVar = new Variable(varPart);

            if (PreferAttributesBasedOnDomain != null)
            {
                // The resolved object is cast with as, so a reference that resolves to something
                // other than a Domain leaves DomainBasedOn null.
                newVar.DomainBasedOn = PreferAttributesBasedOnDomain.GetKBObject(this.Model) as Domain;
            }
            else
            {
                newVar.Type = eDBType.CHARACTER;
            }

            // The "Variable" id matches the name in the VariableDef attribute and the id passed to
            // GetVariableNameFromId elsewhere in this class.
            yield return new FormVariable(newVar, "Variable");

        }

        public string VariableXpathSearchExpression
        {
            get
            {
                // If the variable name resolves to X, this gives .//data[@attribute="&X"], which
                // matches any descendant data element bound to &X.
                return string.Format(".//data[@attribute=\"&{0}\"]", GetVariableNameFromId("Variable"));
            }
        }
        /// <summary>
        /// With a null container, the cell is always written. If the container already holds a
        /// matching data element, nothing is written. Otherwise, a cell containing the variable is
        /// appended.
        /// </summary>
        public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
        {
            if (contentContainer == null)
            {
                sb.Append(SDLayoutHelper.BeginTableCell());
            }
            else if (contentContainer.SelectSingleNode(VariableXpathSearchExpression) != null)
            {
                // Returning here skips the opening, the variable and the closing cell alike, so
                // the builder never receives an unbalanced cell.
                return;
            }
            else
            {
                sb.Append(SDLayoutHelper.BeginTableCell());
            }

            sb.Append(SDLayoutHelper.Variable(GetVariableNameFromId("Variable")));
            sb.Append(SDLayoutHelper.EndTableCell());
        }

        public override int GetHelpPageId()
        {
            return 20791;
        }
    }
}
