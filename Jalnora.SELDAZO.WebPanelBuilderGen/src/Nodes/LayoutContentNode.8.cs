/*
 * Supplies a layout-content node for the web panel builder: it gives default values for web panel
 * and data provider properties, produces form variables, builds the rule text for the grid/layout
 * view toggle, and reports grid-settings details for its child nodes. The class attributes declare
 * a method, a variable and a control whose names are templated on the node's internal name.
 * "SwitchToGridView" and "SDTVariable" in those attributes match the private method and the
 * variable key used in GetVariables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.Architecture.Common.Resources;
using Jalnora.Genexus.Common.Clients;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects.UI;
using Jalnora.SELDAZO.Common.Rules;
using LanviRa.Utils.KBObjectUtils;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Common.Properties.Rules;
using Jalnora.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutContent", false, "LayoutContent", InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.RuleMethod, MethodVisibilityType_Enum.DynamicSubroutine, "'ToggleContentView_{InternalName}'", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.MethodLocal, "{InternalName}_SDT", true)]
    [ControlDef("InvisibleControlsSection", ControlType_Enum.ControlDivSection, ControlVisibilityType_Enum.DynamicPartOfForeColumn, "{InternalName}_InvisibleControlsSection", true)]
    public class LayoutContentNode : BaseDesignerNode, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties, IGridElementContent
    {
        #region INodeGetDefaultValue Members

        /// <summary>
        /// Checks the property name against each known property in turn and returns the first
        /// match's default. Any other property gets DefaultValue.None.
        /// </summary>
        public DefaultValue GetDefaultValue(BasePropertyDescriptor property)
        {
            if (property.Name == Properties.WebPanel.TypeName)
            {
                return new DefaultValue(ptWebPanel.TypeName);
            }

            if (property.Name == Properties.WebPanel.ContentOnly.Name)
            {
                return new DefaultValue(false);
            }

            if (property.Name == Properties.WebPanel.AllowService.Name)
            {
                return new DefaultValue(false);
            }

            if (property.Name == Properties.DataProvider.BasedOnSDT.Name)
            {
                // This default follows HasDataAreaComponent as it stands when the default is
                // requested, so it is not fixed.
                return new DefaultValue(this.HasDataAreaComponent);
            }

            if (property.Name == Properties.WebPanel.IsMainForm.Name)
            {

                return new DefaultValue(true);
            }

            if (property.Name == Properties.DataProvider.IncludeDataProviderMethods.Name)
            {
                return new DefaultValue(false);
            }
            return DefaultValue.None;
        }

        #endregion

        #region Variables generation

        /// <summary>
        /// This is an iterator, so none of this runs until the caller enumerates it. The SDT
        /// variable comes first, and only when BasedOnSDT is set; the auxiliary variables of the
        /// dynamic layout follow.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.BasedOnSDT != null)
            {
                Variable sdtVar = new Variable(varPart);

                // Types the variable with a custom type built from the SDT object, so it holds
                // that structure.
                sdtVar.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(this.BasedOnSDTObject, this.BasedOnSDTObject.GetDbType(string.Empty)));
                yield return new FormVariable(sdtVar, "SDTVariable");
            }

            // Loads the DynamicLayout's KB object through this node's model and takes the root of
            // that object's own form designer part. The cast throws if that root is not a
            // LayoutDefinitionRootNode.
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)this.DynamicLayout.
                GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;

            foreach (Variable auxiliarVariable in rootNode.GetAuxiliarVariables())
            {
                // Clones each variable into varPart so the returned variable belongs to this part,
                // and keeps the source name as its key.
                yield return new FormVariable((Variable)auxiliarVariable.Clone(varPart), auxiliarVariable.Name);
            }
        }
        #endregion

        #region Methodimplementations

        /// <summary>
        /// Both identifiers pass through Identifier.AddUnderscore. The grid-view identifier ({0})
        /// goes into the leading segment, and the two later segments hold the pair in opposite
        /// orders.
        /// </summary>
        string SwitchToGridView()
        {
            return string.Format(
                  "%H\"{0}\" = \"True\"%/%H"
                + "%D{0}%d%D{1}%d%/%D"
                + "%D{1}%d%D{0}%d%/%D",
                Identifier.AddUnderscore(GridToggleView.GridView),
                Identifier.AddUnderscore(GridToggleView.LayoutView));
        }

        #endregion

        #region ILayoutContent Members

        CardinalityDescriptor ILayoutContent.Cardinality
        {
            get { return this.DynamicLayout.Cardinality; }
        }

        #endregion

        #region ICanDeleteChildNode Members

        /// <summary>
        /// Refuses deletion only for the DynamicLayout child, matched case-insensitively, so
        /// "dynamiclayout" is also kept. Any other name may be deleted.
        /// </summary>
        bool ICanDeleteChildNode.CanDeleteChildNode(string nodeInternalName)
        {
            if (string.Compare(nodeInternalName, "DynamicLayout", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region IGridElementContent Members

        /// <summary>
        /// Indicates if grid properties must be generated on load event or on the
        /// top of source for any grid that is into this content.
        /// </summary>
        bool IGridElementContent.ShouldGenerateGridSettings()
        {
            // Returns false when there are no grid children, and true as soon as one grid child
            // needs its settings generated.
            return this.GetChildNodes().OfType<BaseGridNode>().Any(node => node.ShouldGenerateGridSettings());
        }

        IEnumerable<string> IGridElementContent.SettingsControlContainerNames
        {
            get
            {
                // Counts every child node, not just grids. For example, three children yield
                // GetIndexedIdentifiers("gxLv", 3), while zero children return an empty sequence
                // without calling it.
                int totalLayouts = this.GetChildNodes().Count();
                if (totalLayouts == 0)
                {
                    return Enumerable.Empty<string>();
                }
                return Identifier.GetIndexedIdentifiers("gxLv", totalLayouts);
            }
        }

        bool IGridElementContent.AlwaysGenerateSettings
        {
            get
            {
                // True when at least one child grid is Fixed. It is false when there are no grid
                // children.
                return this.GetChildNodes().OfType<BaseGridNode>().Any(node => node.Fixed);
            }
        }

        IEnumerable<Type> IGridElementContent.AllowableChildrenTypes
        {
            get
            {
                // Only LayoutVariableNode is offered as an allowable child type.
                yield return typeof(LayoutVariableNode);
            }
        }

        bool IGridElementContent.CanDockSettings
        {
            // Docking of settings is always allowed for this content.
            get { return true; }
        }

        #endregion
    }
}
