/*
 * Decides which designer properties of an SDT model's variable node are shown for a given property
 * bag, and whether the grid key applies. IsVisibleProperty switches on the property name. Some
 * cases read values from the bag, and others read this node's own flags (Visible, Readonly,
 * Required, DatePicker), its parent chain (grid columns node, then grid node) or the generator
 * setting of the root web form. Any name without a case throws. NeedShowGridKey supplies the
 * answer for the SelectedKey case.
 */
using System;
using System.Text;
using Artech.Common.Framework.SolutionExplorer;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Library.CoreServices;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilder.Models;
using Artech.Common.Helpers.Structures;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Common.Helpers.IO;
using Jalnora.SELDAZO.ObjectDesigner.PartWrappers.IO.SDT;
using Jalnora.SELDAZO.ObjectDesigner.PartWrappers.IO;
using Jalnora.SELDAZO.ObjectDesigner.PartWrappers;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilder.HtmlGenerators;
using Jalnora.SELDAZO.WebPanelBuilder.Extensibility.ToolboxGroups;
using Artech.Common.Library.Helpers;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.GeneratorModification;
using Jalnora.SELDAZO.ObjectDesigner.GeneratorModification.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Services.DesignerTracking;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilder.HtmlGenerators.Extensions.GridColumnClasses;
using Jalnora.SELDAZO.ObjectDesigner.GeneratorModification.Rules;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.GeneratorModification.Rules.Evaluators;
using Artech.Architecture.Common.Objects.Exporters;
using Artech.Common.Library.Extensibility;
using Jalnora.SELDAZO.ObjectDesigner.GeneratorModification.Rules.Items;
using Jalnora.SELDAZO.ObjectDesigner.PartWrappers.UDM;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts.SDT;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Core;
using Artech.Common.Store;
using Artech.Common.IO;
using Artech.Architecture.Common.Services;
using Artech.Common.Clients;
using Artech.Common.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Represents an SDT Model's variable.
    /// </summary>
    [ControlDef("RequiredTextBlock",ControlType_Enum.FieldControl, ControlVisibilityType_Enum.InSpecialNode, "TextBlock_var_Required_{InternalName}", programName:true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.FieldControl, ControlVisibilityType_Enum.InSpecialNode,"RunTimeSelector_TextBlock_{InternalName}", programName: true)]
    [ControlDef("TableContainer", ControlType_Enum.FieldControl, ControlVisibilityType_Enum.InSpecialNode, "Table_Container_{InternalName}", programName: true)]
    [ControlDef("Label", ControlType_Enum.FieldControl, ControlVisibilityType_Enum.InSpecialNode, "TextBlock_var_{InternalName}", programName: true)]
    [ControlDef("Variable", ControlType_Enum.FieldControl, ControlVisibilityType_Enum.InSpecialNode, "SDTVar_{InternalName}", programName: true)]
    [ControlDef("LeftText", ControlType_Enum.FieldControl, ControlVisibilityType_Enum.InSpecialNode, "{InternalName}_var_LeftText", programName: true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.FieldControl, ControlVisibilityType_Enum.InSpecialNode, "{InternalName}_var_ContextHelpImage", programName: true)]
    [ControlDef("RightText", ControlType_Enum.FieldControl, ControlVisibilityType_Enum.InSpecialNode, "{InternalName}_var_RightText", programName: true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.InSpecialNode, "S_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.InSpecialNode, "IsVisibleSDTVar_{InternalName}", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("GridSettingsContainer", ControlType_Enum.FieldControl, ControlVisibilityType_Enum.InSpecialNode, "{InternalName}_GridSettingsContainer", programName: true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.InSpecialNode, "SelectionSummary_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.InSpecialNode, "GridKey_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.FieldControl, ControlVisibilityType_Enum.InSpecialNode, "{InternalName}_ColumnsFilterSection", programName: true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn
    {
        // Returns whether the property called propertyName is shown. Each answer comes either from
        // the bag's current values or from this node's own properties, so the two sources can
        // differ while an edit is in progress. Every property the designer asks about must have a
        // case here, or the call throws.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Shared by the two cases that need the SDT item behind the bag, so it is only
            // resolved when one of them is asked.
            SDTItem sdtItem;

            switch (propertyName)
            {
                case "AlternateText":
                    // The bag is mapped to its SDT item, whose attribute type decides whether the
                    // value is an image. A bag with no matching item hides AlternateText.
                    sdtItem = PropertyToSDTITem(propertyBag);
                    return sdtItem != null && this.IsImageVariable((BasedOnReference)sdtItem.AttributeType, (KBModel)this.KBObject.KBModel);
                case "DatePicker":
                    sdtItem = PropertyToSDTITem(propertyBag);
                    // As with AlternateText, a bag that maps to no SDT item hides the property.
                    return !this.Readonly && sdtItem != null && this.IsDateVariable((BasedOnReference)sdtItem.AttributeType, (KBModel)this.KBObject.KBModel);
                case "DisplayFlat":
                    // Reuses the DatePicker case, so DisplayFlat also needs the node to be
                    // editable and date-typed. For example, with DatePicker true and Readonly
                    // true, the inner call returns false, and so DisplayFlat is hidden.
                    return this.DatePicker && this.IsVisibleProperty("DatePicker", propertyBag);
                case "SelectedKey":
                    // Depends only on the enclosing grid, not on the bag.
                    return this.NeedShowGridKey;
                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");
                case "AllowRuntimeColumnSelection":
                    // Only a column directly under a grid columns node qualifies, and the grid two
                    // levels up must allow runtime column selection.
                    return this.ParentNode is GridColumnsNode && (this.ParentNode.ParentNode as GridNode).AllowRuntimeColumnSelection;
                case "SelectedByDefault":
                    // Adds the column's own AllowRuntimeColumnSelection to the conditions for
                    // AllowRuntimeColumnSelection, so a default selection is only offered for
                    // columns the user can toggle.
                    return this.ParentNode is GridColumnsNode && (this.ParentNode.ParentNode as GridNode).AllowRuntimeColumnSelection && this.AllowRuntimeColumnSelection;
                case "LeftTextTheme":
                    // A theme for the left text is pointless without text, so an empty or null
                    // LeftText hides it.
                    return this.Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
                case "RightTextTheme":
                    return this.Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
                case "DescriptionTheme":
                    // IsSubclassOf is false when the parent's type is exactly GridColumnsNode, so
                    // only parents of a derived type qualify here. The "is" checks used in other
                    // cases accept both.
                    return !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.ParentNode.GetType().IsSubclassOf(typeof(GridColumnsNode));
                case "ContextualHelpValue":
                    return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");
                case "InviteMessage":
                    // Reads the bag's Readonly value, not this node's Readonly property.
                    return !propertyBag.GetPropertyValue<bool>("Readonly");
                case "LeftText":
                case "RightText":
                    // Side texts need a visible node whose parent derives from GridColumnsNode.
                    return this.Visible && this.ParentNode.GetType().IsSubclassOf(typeof(GridColumnsNode));
                case "Required":
                    return this.Visible && !propertyBag.GetPropertyValue<bool>("Readonly");
                case "RequiredSymbol":
                case "RequiredSymbolTheme":
                    // The symbol and its theme appear only for a required, editable field when the
                    // root web form uses a generator other than None.
                    return this.Required && !this.Readonly && (this.KBObject.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.None;
                case "ReturnOnClick":
                    return this.Readonly;
                case "NoSkip":
                    return this.ParentNode.GetType().IsSubclassOf(typeof(GridColumnsNode));
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                case "ShowInExtraSmall":
                    // This is the reverse of the generator condition used for RequiredSymbol: the
                    // per-screen-size flags appear only for grid columns when the root form's
                    // generator is None.
                    return this.ParentNode is GridColumnsNode && (this.KBObject.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.None;
                case "ConditionalCellClasses":
                    return this.ParentNode is GridColumnsNode;
                case "Width":
                case "Height":
                    // While AutoResize is on in the bag, the size is computed, so explicit Width
                    // and Height are hidden.
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");
                case "MaxNumbersOfLines":
                    // Never shown, whatever the bag holds.
                    return false;
                default:
                    // The message is formatted with the unknown property name and this node's
                    // runtime type name.
                    throw new WebPanelDesignerException(String.Format(MessageClass.GetString("MSG_NOT_REGISTERED_PROP"), propertyName, this.GetType().Name));
            }
        }

        // True only when the node sits inside a grid and that grid reports conditional creation.
        // Outside any grid, the lookup returns null and the result is false.
        internal bool NeedShowGridKey
        {
            get
            {
				var baseGridNode = GetBaseGridNodeIfInsideGrid();
                return (baseGridNode != null && baseGridNode.HasConditionalCreation());
            }
        }
    }
}
