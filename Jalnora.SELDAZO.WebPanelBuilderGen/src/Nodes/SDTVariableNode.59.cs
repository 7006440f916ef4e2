using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
#if EVOLUTION3
using Artech.Common.Collections;
#else
using Jalnora.SELDAZO.ObjectDesigner.Collections;
#endif
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.CodeGeneratorBase;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts.SDT;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Artech.En.LanviRa.Resources.Properties;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.Properties.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.Common.Components.Interop;
using Jalnora.SELDAZO.Common.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Collections.Appearance;
using Jalnora.SELDAZO.Common.Components.Generator;
using Artech.Common.Helpers.Text;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.BusinessLogic.Analyzers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators.GridControlCodeGeneratorBase;
using Jalnora.SELDAZO.WebPanelBuilderGen.GeneratorBase;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Resources;
using static Jalnora.SELDAZO.WebPanelBuilderGen.Generators.SDTVariableGenerator;
using Jalnora.SELDAZO.WebPanelBuilderGen.QualityChecks;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Interop;
using Artech.Genexus.Common.Interop;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Types.Icons;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Options;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Node definition
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Default, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Default, "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Default, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Default, "SelectionSummary_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "{InternalName}_var_RightText", true)]
    [ControlDef("TableContainer", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "Table_Container_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "SDTVar_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "TextBlock_var_Required_{InternalName}", true)]
    #endregion
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses
    {
        #region  Node properties
        #region Appearance
        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.TextBlock)]
        [Description("Right Text Class")]
        [BaseDesignerNodeVisibleResolver("RightText")]
        public ClassType RightTextTheme
        {
            get { return GetPropertyValue<ClassType>("RightTextTheme"); }
            set { SetPropertyValue("RightTextTheme", value); }
        }
        #endregion

        #region Control Appearance
        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public bool AutoResize
        {
            get { return GetPropertyValue<bool>("AutoResize"); }
            set { SetPropertyValue("AutoResize", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }
        #endregion

        #region Responsive Design
        [Category("Responsive Design")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool ShowInExtraSmall
        {
            get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { SetPropertyValue("ShowInExtraSmall", value); }
        }

        [Category("Responsive Design")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            set { SetPropertyValue("ShowInSmall", value); }
        }

        [Category("Responsive Design")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        public bool ShowInMedium
        {
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set { SetPropertyValue("ShowInMedium", value); }
        }

        [Category("Responsive Design")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInLarge
        {
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            set { SetPropertyValue("ShowInLarge", value); }
        }
        #endregion
        #endregion

        #region INodeIsVisibleProperty
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Height":
                case "Width":
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");

                case "ShowInExtraSmall":
                case "ShowInMedium":
                case "ShowInSmall":
                case "ShowInLarge":
                    //only display on grid columns
                    return this is GridColumnsNode && (Instance.Root as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
                case "AlternateText":
                    SDTItem sdtItem = PropertyToSDTITem(propertyBag);
                    return sdtItem != null && IsImageVariable(sdtItem.BasedOn, Instance.Model);
                case "RequiredSymbol":
                case "RequiredSymbolTheme":
                    return Required && !Readonly && (Instance.Root as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive;
                case "RightText":
                case "LeftText":
                    return Visible && GetType() == typeof(GridColumnsNode);

                case "ReturnOnClick":
                    return Readonly;

                case "DescriptionTheme":
                    return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && GetType() == typeof(GridColumnsNode);
                case "LeftTextTheme":
                    return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
                case "RightTextTheme":
                    return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));

                case "InviteMessage":
                    return !propertyBag.GetPropertyValue<bool>("Readonly");

                case "Required":
                    return Visible && !propertyBag.GetPropertyValue<bool>("Readonly");

                case "NoSkip":
                    return GetType() == typeof(GridColumnsNode);

                case "AllowRuntimeColumnSelection":
                    return this is GridColumnsNode && (Parent as GridNode).AllowRuntimeColumnSelection;
                case "SelectedByDefault":
                    return this is GridColumnsNode && (Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;
                case "ConditionalCellClasses":
                    return this is GridColumnsNode;

                case "SelectedKey":
                    return NeedShowGridKey;

                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");
                case "ContextualHelpValue":
                    return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");
                case "MaxNumbersOfLines":
                    return false;
                default:
                    throw new WebPanelDesignerException(string.Format(GetText.GetString("Property with code {0} does not exist in node {1}"),
                        propertyName, InternalName));
            }
        }
        #endregion

        #region Private methods
        internal bool NeedShowGridKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseGridNode parentGrid = GetBaseGridNodeIfInsideGrid();
                return parentGrid != null && parentGrid.HasConditionalRowClasses;
            }
        }

        #endregion

    }

}
