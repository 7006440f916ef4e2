/*
 * Declares the dynamic layout root node. Its class attributes register the subroutines, events,
 * controls and Selected variable that the layout contributes, each with a name pattern that may
 * include InternalName. It resolves the WebFormGenerator default from whether the model is
 * responsive and reports that property as hidden. Validation requires UI components, and only when
 * they are present does it also check that the object sits under the DesignerLayouts folder.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Collections;

using Artech.GXplorer.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.PanelBuilder;
using Jalnora.SELDAZO.ObjectDesigner.PropertiesDefinition;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils.UI;

using LanviRa.Utils;
using LanviRa.Resources;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Converters;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    // Each MethodDef pairs a member id with its generated name pattern; for example,
    // UserPagingFirst becomes 'U_PagingFirst(' plus InternalName plus ')'. GetMethod in another
    // part of the class supplies a stub body for most of these subroutines only when the layout
    // type is Grid.
    [MethodDef("UpdatePagingControls", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'UpdatePagingControls({InternalName})'", true)]
    [MethodDef("LoadGridState", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'LoadGridState({InternalName})'", true)]
    [MethodDef("SaveGridState", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'SaveGridState({InternalName})'", true)]
    [MethodDef("HideSingleActions", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'HideSingleActions({InternalName})'", true)]
    [MethodDef("DisplaySingleActions", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'DisplaySingleActions({InternalName})'", true)]
    [MethodDef("HideMultipleActions", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'HideMultipleActions({InternalName})'", true)]
    [MethodDef("DisplayPersistentActions", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'DisplayPersistentActions({InternalName})'", true)]
    [MethodDef("RefreshGridPanelActions", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'RefreshGridActions({InternalName})'", true)]
    [MethodDef("UserPagingFirst", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'U_PagingFirst({InternalName})'", true)]
    [MethodDef("UserPagingPrevious", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'U_PagingPrevious({InternalName})'", true)]
    [MethodDef("UserPagingNext", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'U_PagingNext({InternalName})'", true)]
    [MethodDef("UserPagingLast", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'U_PagingLast({InternalName})'", true)]
    [MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'ProcessSelection({InternalName})'", true)]
    [MethodDef("SubGridSearch", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'U_Search({InternalName})'", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", true)]
    [MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Load", true)]
    [ControlDef("UserRegion", ControlType_Enum.Control, ControlVisibilityType_Enum.Global, "UserRegion", true)]
    [ControlDef("UnusedItemsSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Global, "UnusedItemsSection", true)]
    [ControlDef("Grid", ControlType_Enum.Control, ControlVisibilityType_Enum.Global, "Grid", true)]
    [ControlDef("GridTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Global, "GridTable", true)]
    [ControlDef("MainTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "MainTable_{InternalName}", false)]
    [VariableDef("Selected", VariableVisibilityType_Enum.Private, "Selected_{InternalName}", true)]
    [NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(Icons),
    InternalNameVisible=false,
    CaptionProperties="Title")]
    public partial class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IVariablesGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue
    {
        // Uses Title when it is non-empty and otherwise falls back to the base caption, in line
        // with CaptionProperties set to Title on the node definition.
        public override string InternalCaption
        {
            get
            {
                if (String.IsNullOrEmpty(this.Title))
                    return base.InternalCaption;
                return this.Title;
            }
        }
        #region Properties

        // Kept in the node's property bag under the same name. IsVisibleProperty hides it, and
        // GetDefaultValue decides its default from the model.
        [Category("Web Form Generation")]
        [DefaultValue(WebFormGenerators_Enum.Distributed_Footer)]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public WebFormGenerators_Enum WebFormGenerator
        {
            get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
            set { SetPropertyValue("WebFormGenerator", value); }
        }
        #endregion Properties

        #region IWebFormGenerator Members

        // The base resolver gets the first try. Only if it declines is WebFormGenerator resolved
        // here: Distributed_Footer for a responsive model, Footer otherwise. Any other property
        // the base cannot resolve throws, naming the property and this node's path, so a new
        // property needing a default must get its own branch here.
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (!base.GetDefaultValue(propertyName, properties, out value))
            {
                if (propertyName == "WebFormGenerator")
                {
                    bool isResponsive = WebFormDefaultsProperty.IsResponsive(this.FormDesignerPart.Model);
                    value = isResponsive ? WebFormGenerators_Enum.Distributed_Footer : WebFormGenerators_Enum.Footer;
                    return true;
                }
                
                else
                {
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
                }
            }
            return true;
        }

        // Reports WebFormGenerator as not visible; every other property name is reported visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "WebFormGenerator")
            {
                return false;
            }
            return true;
        }

        #endregion IWebFormGenerator Members
        // The && short-circuits, so the folder check runs only when components are present.
        // ValidateObjectLocation returns true in every case, so a misplaced layout adds an error
        // message without making this method return false.
        protected override bool InternalValidateData(OutputMessages output)
        {
            return ValidateComponentsPresence(output) 
                   && ValidateObjectLocation(output);
        }

        // Walks up the object's parent chain, comparing keys with the DesignerLayouts folder. If
        // the model has no such folder the check is skipped. If the chain runs out without
        // reaching it, an error pointing at this node is added.
        private bool ValidateObjectLocation(OutputMessages output)
        {
            KBObject current = this.FormDesignerPart.KBObject;

            Folder designerFolder = Folder.Get(this.FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));

            if (designerFolder == null)
                return true;

            // Walk up the folder structure looking for the Designer Layouts folder
            while (current != null && current.Key != designerFolder.Key)
            {
                current = current.Parent;
            }

            // If this object is not in the Designer Layouts structure, add error 
            if (current == null)
            {
            	output.Add(new OutputError(String.Format(Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name), MessageLevel.Error,
                    new FormDesignerPosition(this)));
            }

            return true;
        }

        // Requires a UI elements child that has at least one child; otherwise it adds a warning
        // and fails validation.
        private bool ValidateComponentsPresence(OutputMessages output)
        {
            // If any component is missing
            LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();

            if (uiElementsNode == null || uiElementsNode.Children.Count == 0)
            {
                // Add invalidation info
                output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning,
                    new FormDesignerPosition(this)));

                return false;
            }

            return true;
        }
    }
}
