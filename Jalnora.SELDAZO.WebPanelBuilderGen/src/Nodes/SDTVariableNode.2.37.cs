/*
 * Supplies default property values for an SDT variable node in the web panel designer, all through
 * GetDefaultValue, which switches on the property name. Each default comes from one source: where
 * the node sits in the designer tree, the generator set on the form's root WebFormNode, the
 * designer's WebPanelDesignerSettings, the SDT item named by the node's SDT and FieldSpecifier, or
 * the KB object referenced by BasedOn. Some visibility defaults chain from one another, so
 * ShowInSmall follows ShowInMedium, which follows ShowInLarge. The helper PropertyToSDTITem
 * resolves the SDT item from a property bag, and any unrecognised property name raises a
 * WebPanelDesignerException.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Interop;
using Genexus = Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Resources;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Design;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Style;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.DesignTime;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef and VariableDef attributes declare this node's runtime controls and
	// variables, each with a name template built around {InternalName}.
	[NodeDefinition("SDTVariable",false, "LanviRa.Resources.Icons, SDT", typeof(Icons), 
	      InternalNameVisible = false, 
	      InternalNameDescription = "Name",
	      CaptionProperties="SDT:Field")]
	[ControlDef("Variable", ControlType_Enum.WebElement, ControlVisibilityType_Enum.RunTime, "SDTVar_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.WebElement, ControlVisibilityType_Enum.RunTime, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.WebElement, ControlVisibilityType_Enum.RunTime ,"{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.WebElement, ControlVisibilityType_Enum.RunTime, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.WebElement, ControlVisibilityType_Enum.RunTime, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.WebElement, ControlVisibilityType_Enum.RunTime, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.WebElement, ControlVisibilityType_Enum.RunTime, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.WebElement, ControlVisibilityType_Enum.RunTime, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("TableContainer", ControlType_Enum.WebElement, ControlVisibilityType_Enum.RunTime, "Table_Container_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.RunTime, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.RunTime, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.RunTime, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.RunTime, "IsVisibleSDTVar_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        // The return value tells the caller whether value holds a usable default. Several cases
        // return true even when value is an empty string, while AlternateText, Description and the
        // settings-based cases return false when nothing was found.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                // Only image items get an alternate text default, copied from the Description
                // property; for any other item, or when the item cannot be resolved, value stays
                // null and the method returns false.
                case "AlternateText":
                    value = null;
                    Jalnora.Genexus.Common.Parts.SDT.SDTItem imageItem = PropertyToSDTITem(properties);
                    if (imageItem != null && IsImageVariable(imageItem.BasedOn, Model))
                    {
                        value = properties.GetPropertyValue<string>("Description");
                    }
                    return value != null;
                case "DescriptionTheme":
                    value = GetDefaultDescriptionThemeValue();
                    return true;
                case "Theme":
                    // This is an exact type comparison, so a subclass of GridColumnsNode takes the
                    // else branch. This branch also reads the node's own SDT and FieldSpecifier
                    // rather than the properties argument.
                    if (this.GetParent().GetType() == typeof(GridColumnsNode))
                    {
                        Genexus.Objects.SDT gridSDT = GetSDTFromReference(SDT);
                        Jalnora.Genexus.Common.Parts.SDT.SDTItem gridItem = gridSDT != null ? gridSDT.FindSDTItem(FieldSpecifier) : null;
                        // A BITMAP item in a grid column gets the image grid class; every other
                        // grid column gets Attribute_Grid.
                        if (gridItem != null && gridItem.GetBaseType() == eDBType.BITMAP)
                        {
                            value = new ClassType(Model, "Attribute_Image_Grid");
                        }
                        else
                        {
                            value = new ClassType(Model, "Attribute_Grid");
                        }
                    }
                    else
                    {
                        AttributesNode attributesNode = this.GetParent<AttributesNode>();
                        // Attributes whose AttributesNode sits directly under a grid or a multiple
                        // selection node get the boxed attribute class.
                        if (attributesNode != null && (attributesNode.GetParent() is BaseGridNode || attributesNode.GetParent() is MultipleSelectionNode))
                        {
                            value = new ClassType(Model, "Attribute_Box");
                        }
                        else
                        {
                            // For all other placements, GetDefaultThemeForItem chooses among these
                            // four candidate class names.
                            value = GetDefaultThemeForItem(Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
                        }
                    }

                    return true;
                case "RightTextTheme":
                    // Any generator other than Default gives the right-hand text its own TextBlock
                    // class, and Default falls back to SideLabel; since value is always assigned
                    // here, the case returns true.
                    WebFormNode rightWebForm = ((FormDesignerPart)this.Model).RootNode as WebFormNode;
                    if (rightWebForm.WebFormGenerator != WebFormGenerators_Enum.Default)
                    {
                        value = new ClassType(Model, "TextBlock_RightText");
                    }
                    else
                    {
                        value = new ClassType(Model, "SideLabel");
                    }
                    return value != null;
                case "LeftTextTheme":
                    // Mirrors the RightTextTheme case, using TextBlock_LeftText for generators
                    // other than Default.
                    WebFormNode leftWebForm = ((FormDesignerPart)this.Model).RootNode as WebFormNode;
                    if (leftWebForm.WebFormGenerator != WebFormGenerators_Enum.Default)
                    {
                        value = new ClassType(Model, "TextBlock_LeftText");
                    }
                    else
                    {
                        value = new ClassType(Model, "SideLabel");
                    }
                    return value != null;
                case "RequiredSymbolTheme":
                    // Both required-symbol defaults come straight from the designer settings and
                    // report false when the setting is null.
                    WebPanelDesignerSettings webSettings = ((FormDesignerPart)this.Model).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = webSettings.RequiredSymbolTheme;
                    return value != null;
                case "RequiredSymbol":
                    WebPanelDesignerSettings setting = ((FormDesignerPart)this.Model).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = setting.RequiredSymbol;
                    return value != null;
                case "Description":
                    // Starts from an empty string, so when the SDT or FieldSpecifier is missing
                    // the final check returns false.
                    value = "";
                    Genexus.Objects.SDT descriptionSDT = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
                    if (descriptionSDT != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
                    {
                        try
                        {
                            Jalnora.Genexus.Common.Parts.SDT.SDTItem SDTSItem = descriptionSDT.FindSDTItem(properties.GetPropertyValue<string>("FieldSpecifier"));
                            if (SDTSItem != null)
                            {
                                value = SDTSItem._Description;
                            }
                        }
                        catch (System.Exception)
                        {
                            // A failed item lookup is treated as having no default rather than
                            // being passed on to the caller.
                            value = null;
                            return false;
                        }
                    }
                    // Returns true only when the SDT item has a non-empty description.
                    return !String.IsNullOrEmpty((string)value);
                case "SDT":
                    string sdtLevel;
                    // The SDT default is the SDT of the nearest parent found by
                    // GetParentSDTAndLevel; the level output is not used here.
                    value = GetParentSDTAndLevel(this, out sdtLevel);
                    return value != null;
                case "FieldSpecifier":
                    string parentLevel = string.Empty;
                    // Only the level output is used here. For example, level "Customer.Addresses"
                    // with Field "Street" yields "Customer.Addresses.Street", while an empty level
                    // yields just "Street".
                    GetParentSDTAndLevel(this, out parentLevel);
                    if (!String.IsNullOrEmpty(parentLevel))
                    {
                        value = parentLevel + "." + properties.GetPropertyValue<string>("Field");
                    }
                    else
                    {
                        value = properties.GetPropertyValue<string>("Field");
                    }
                    // Returns false only when there is no level and the Field property is null.
                    return value != null;
                case "Height":
                case "Width":
                    BasedOnReference basedonUDMRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                    // Under grid columns, and when there is no BasedOn reference, both dimensions
                    // default to an empty string; otherwise GxWidth or GxHeight is read from the
                    // referenced KB object. The case always returns true.
                    if (basedonUDMRef != null && !(this.GetParent() is GridColumnsNode))
                    {
                        KBObject basedonKBObject = (KBObject)Model.KnowledgeBase.GetObjectFromPartReference(basedonUDMRef);
                        value = basedonKBObject.GetPropertyValue<string>((propertyName == "Width") ? "GxWidth" : "GxHeight");

                    }
                    else
                    {
                        value = (string)"";
                    }
                    
                    return true;
                case "AutoResize":
                    // AutoResize is inherited from the BasedOn object when one is referenced and
                    // defaults to true otherwise.
                    BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                    if (basedOnRef != null)
                    {
                        KBObject basedOn = (KBObject)Model.KnowledgeBase.GetObjectFromPartReference(basedOnRef);
                        value = basedOn.GetPropertyValue<bool>("AutoResize");
                    }
                    else
                    {
                        value = (object)true;
                    }
                    return true;
                case "ShowInSmall":
                    // ShowInSmall defaults to whatever ShowInMedium resolves to, so the breakpoint
                    // defaults chain downward from ShowInLarge.
                    value = (object)properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "ShowInExtraSmall":
                    // Compares references so that only the first SDTVariableNode among its
                    // parent's children is visible on extra-small screens by default.
                    if ((BaseDesignerNode)this.GetParent().GetChildrenOfType<SDTVariableNode>().First() == this)
                    {
                        value = (object)true;  //First Field is visible
                    }
                    else
                    {
                        value = (object)false;
                    }
                    return true;
                case "ShowInMedium":
                    // ShowInMedium copies ShowInLarge, which completes the Large to Medium to
                    // Small chain.
                    value = (object)properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;
                case "Readonly":
                    // SDT variable nodes default to read-only.
                    value = (object)true;
                    return true;
                default:
                    // Any property name without a case here is reported as an error, with the
                    // property name and the node's InternalName in the message.
                    throw new WebPanelDesignerException(MessagesProvider.GetMessageText(SDTVariableNodeMessages.SDT_NODE_NO_DEFAULT_PROPERTY_VALUE_FOR, propertyName, this.InternalName));
            }
        }

        // Resolves the SDT item named by the bag's SDT and FieldSpecifier properties, returning
        // null when either cannot be resolved.
        private Jalnora.Genexus.Common.Parts.SDT.SDTItem PropertyToSDTITem(IPropertyBag properties)
        {
            Genexus.Objects.SDT SDT = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
            if (SDT != null)
            {
                string FieldSpecifier = properties.GetPropertyValue<string>("FieldSpecifier");
                if (FieldSpecifier != null)
                {
                    // Looks up FieldSpecifier again from the bag rather than using the local it
                    // just checked.
                    return SDT.FindSDTItem(properties.GetPropertyValue<string>("FieldSpecifier"));
                }
            }
            return null;
        }
    }
}
