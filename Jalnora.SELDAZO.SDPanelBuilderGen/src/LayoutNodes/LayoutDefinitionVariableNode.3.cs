/*
 * Defines a layout node that stands for one variable. It keeps its settings in the node's property
 * bag, declares one form variable typed from an optional domain reference, and writes that
 * variable into generated layout text as a table cell. VariableXpathSearchExpression links the
 * last two steps: AppendUnusedControlsAbtractLayoutContent uses it to find a data element already
 * rendered for the variable before appending.
 */
#region Artech Usings

using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Contracts;
using Artech.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using System.Text;
using System.Xml;

#endregion

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{

    [NodeDefinition("LayoutDefinitionVariableNode",
    false, "Variable",
    InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", Description = "Variable")]
    //Show the node on the property window when selecting a navigable item and simulate a variable being declared in the code editor.
    [ControlDef("Variable", ControlType_Enum.Variable, ControlVisibilityType_Enum.FromGrid, "Variable_{InternalName}", true)]
    [VariableDef("Variable", VariableVisibilityType_Enum.Public, "Variable_{InternalName}", true)]
    public class LayoutDefinitionVariableNode : BaseDesignerNode, IVariablesGenerator, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
    {
        #region Node Properties
        /// <summary>
        /// Defaults to true, but IsVisibleProperty hides it unless the node sits under a grid
        /// layout.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Grid")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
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

        /// <summary>
        /// Of the data source inference settings, only PreferAttributesBasedOnDomain is read in
        /// this class, by GetVariables.
        /// </summary>
        [Category("Data Source Inference")]
        [DefaultValue(false)]
        [NodePropertyDefinition]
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

        #endregion

        public override string InternalCaption
        {
            get { return this.InternalName; }
        }

        /// <summary>
        /// Only UseInGridNavigation is ever hidden. It is shown only when the grandparent is a
        /// LayoutDefinitionRootNode whose LayoutType is Grid. A grandparent of any other type hides
        /// it.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "UseInGridNavigation")
            {
                BaseDesignerNode rootNode = this.Parent.Parent as BaseDesignerNode;
                if (rootNode != null && rootNode is LayoutDefinitionRootNode)
                {
                    return (rootNode as LayoutDefinitionRootNode).LayoutType == DynamicLayoutTypeEnum.Grid;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Yields exactly one FormVariable, under the same id "Variable" that the ControlDef and
        /// VariableDef attributes use.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable variable = new Variable(varPart);
            // With a domain reference set, the variable is based on that domain; the as cast
            // leaves DomainBasedOn null if the resolved object is not a Domain. Without a
            // reference the type falls back to VARCHAR.
            if (this.PreferAttributesBasedOnDomain != null)
            {
                variable.DomainBasedOn = this.PreferAttributesBasedOnDomain.GetKBObject(this.Model) as Domain;
            }
            else
            {
                variable.Type = eDBType.VARCHAR;
            }
            yield return new FormVariable(variable, "Variable");
        }

        public string VariableXpathSearchExpression
        {
            get { return string.Format(@".//data[@attribute=""&{0}""]", this.GetVariableNameFromId("Variable")); }
        }

        /// <summary>
        /// A null container counts as nothing rendered, so the cell is appended. Otherwise the cell
        /// is appended only when the search finds no match, which avoids emitting the variable
        /// twice.
        /// </summary>
        public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
        {
            //If the variable is already rendered inside the container, don't export it.
            if (contentContainer == null || contentContainer.SelectSingleNode(this.VariableXpathSearchExpression) == null)
            {
                // Begin, content and end are appended in this order so that each cell is closed.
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
