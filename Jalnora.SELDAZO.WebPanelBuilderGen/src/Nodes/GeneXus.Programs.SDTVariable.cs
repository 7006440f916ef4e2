/*
 * Supplies default property values for a designer node that shows one field of an SDT variable on
 * a web panel form. GetDefaultValue switches on the property name, reads sibling values from the
 * property bag, and looks up knowledge-base objects through Part.Model. The private helpers
 * PropertyToSDTITem and IsImageVariable resolve the selected SDT item and test whether its BasedOn
 * reference is a bitmap. Some defaults depend on other properties or on where the node sits in the
 * tree: its parent, its nearest AttributesNode, and the root form's generator. The class
 * attributes declare the controls and variables generated for each node, each named from a
 * template around {InternalName}.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   using Artech.Architecture.Common.Objects;
   using Artech.Common.Properties;
   using Artech.Genexus.Common;
   using Artech.Genexus.Common.Objects;
   using Artech.Genexus.Common.Parts.SDT;
   using Jalnora.SELDAZO.ObjectDesigner;
   using Jalnora.SELDAZO.ObjectDesigner.Generator;
   using Jalnora.SELDAZO.ObjectDesigner.Interop;
   using Jalnora.SELDAZO.ObjectDesigner.Types;
   using Jalnora.SELDAZO.ObjectDesigner.UDM;
   using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
   using LanviRa.Resources;
   using System;
   using System.Linq;
   
   // The node type is registered as "SDTVariable" with its internal name hidden and its caption
   // taken from the "SDT:Field" property. Each ControlDef and VariableDef attribute after it
   // declares one generated control or variable: a key, a control type, a visibility, and a name
   // template built around the {InternalName} placeholder.
   [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
   [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ContextHelpImage", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBlock, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Editable, "{InternalName}_var_ContextHelpImage", true)]
   [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TableContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBlock, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Editable, "Table_Container_{InternalName}", true)]
   [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RequiredTextBlock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBlock, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Editable, "TextBlock_var_Required_{InternalName}", true)]
   [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ColumnsFilterSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBlock, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Editable, "{InternalName}_ColumnsFilterSection", true)]
   [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RunTimeSelectorTextBlock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBlock, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Editable, "RunTimeSelector_TextBlock_{InternalName}", true)]
   [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RightText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBlock, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Editable, "{InternalName}_var_RightText", true)]
   [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("IsVisibleSDTVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Editable, "IsVisibleSDTVar_{InternalName}", true)]
   [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("RowSelectionVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Editable, "S_{InternalName}", true)]
   [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridKeySDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Editable, "GridKey_{InternalName}", true)]
   [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Label", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBlock, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Editable, "TextBlock_var_{InternalName}", true)]
   [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("LeftText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBlock, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Editable, "{InternalName}_var_LeftText", true)]
   [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectionSummaryVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Editable, "SelectionSummary_{InternalName}", true)]
   [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Variable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBlock, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Editable, "SDTVar_{InternalName}", true)]
   public partial class SDTVariableNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.INoSkip, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.IGridSDTVariableNode, Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.IGridItem, Jalnora.SELDAZO.ObjectDesigner.Interop.IGetAvailableConditionalColumnClasses
   {
      // Returns true when it produced a usable default in value. Some cases return true
      // unconditionally, and others only when the computed value is non-null or non-empty. Any
      // property name not listed here throws a WebPanelDesignerException naming both the property
      // and this node.
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public bool GetDefaultValue(string propertyName, Artech.Common.Properties.IPropertyBag properties, out object value)
      {
         switch (propertyName)
         {
            // AlternateText has a default only for image fields, and then reuses the node's
            // Description text. For any other field value stays null and the method returns false.
            case "AlternateText":
               value = null;
               
               Artech.Genexus.Common.Parts.SDT.SDTItem  sDTItemUP0 = PropertyToSDTITem(properties);
               
               // The BasedOn of the SDT item is cast to the Artech BasedOnReference type that
               // IsImageVariable expects, and the model used is this part's model.
               if (sDTItemUP0 != null && IsImageVariable((Artech.Genexus.Common.CustomTypes.BasedOnReference)sDTItemUP0.BasedOn, Part.Model))
               {
                  value = properties.GetPropertyValue<string>("Description");
               }
               
               return value != null;
            
            // With no BasedOn reference, AutoResize defaults to true.
            case "AutoResize":
               if (properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn") == null)
               {
                  value = true;
                  
               }
               
               else
               {
                  Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference  bORef = properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
                  
                  // The referenced object's own AutoResize setting becomes the default. If the key
                  // does not resolve to an object, the default falls back to true.
                  Artech.Architecture.Common.Objects.KBObject  sDTObj = Part.Model.Objects.Get(bORef.ObjectKey);
                  
                  value = sDTObj != null ? sDTObj.GetPropertyValue<bool>("AutoResize") : true;
               }
               
               return true;
            
            // Description starts as an empty string, so when no SDT or FieldSpecifier is set the
            // final check returns false and the caller gets no default.
            case "Description":
               value = "";
               
               Artech.Genexus.Common.Objects.SDT  sdtObject = GetSDTFromReference(properties.GetPropertyValue<Artech.Architecture.Common.Objects.KBObjectReference>("SDT"));
               
               if (sdtObject != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
               {
                  // Any exception thrown while resolving the field, including a failed cast to
                  // SDTItem, turns into a null value and a false result. The designer is not
                  // interrupted.
                  try
                  {
                     Artech.Genexus.Common.Parts.SDT.SDTItem  sDTITemUP0 = (Artech.Genexus.Common.Parts.SDT.SDTItem)sdtObject.GetChild(properties.GetPropertyValue<string>("FieldSpecifier"));
                     
                     if (sDTITemUP0 != null)
                     {
                        value = sDTITemUP0.Description;
                     }
                     
                  }
                  
                  catch (System.Exception)
                  {
                     value = null;
                     
                     return false;
                  }
               }
               
               // A field whose Description is "Total" yields true with "Total". A field with an
               // empty description leaves an empty value and yields false.
               return !String.IsNullOrEmpty((string)value);
            
            case "DescriptionTheme":
               value = GetDefaultDescriptionThemeValue();
               
               return true;
            
            // FieldSpecifier is the dotted path from the enclosing SDT level down to this field.
            // Only the out path from GetParentSDTAndLevel is used here, and its return value is
            // ignored.
            case "FieldSpecifier":
               string  parentSDTPath = string.Empty;
               
               GetParentSDTAndLevel(this, out parentSDTPath);
               
               if (!String.IsNullOrEmpty(parentSDTPath))
               {
                  // With parent path "Items" and Field "Price", the default is "Items.Price". At
                  // the top level, where the path is empty, it is just "Price".
                  value = String.Concat(parentSDTPath, ".", properties.GetPropertyValue<string>("Field"));
               }
               
               else
               {
                  value = properties.GetPropertyValue<string>("Field");
               }
               
               return value != null;
            
            // Width and Height share one branch. They are left empty when the field has no BasedOn
            // or when the node is a grid column, since Parent is GridColumnsNode also matches
            // derived types.
            case "Width":
            case "Height":
               if (properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn") == null || Parent is GridColumnsNode)
               {
                  value = "";
                  
               }
               
               else
               {
                  Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference  basedOnRef = properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
                  
                  Artech.Architecture.Common.Objects.KBObject  sdtKBObject = Part.Model.Objects.Get(basedOnRef.ObjectKey);
                  
                  // Otherwise the size is copied from the referenced object, using "GxWidth" for
                  // Width and "GxHeight" for Height. This case always returns true, even if the
                  // copied value is null.
                  string  autoResizeSettingName = (propertyName == "Width") ? "GxWidth" : "GxHeight";
                  
                  value = sdtKBObject.GetPropertyValue<string>(autoResizeSettingName);
               }
               
               return true;
            
            // Non-HTML generators get the dedicated "TextBlock_LeftText" class, and the Html
            // generator gets "SideLabel". The generator is read from the part's root WebFormNode.
            case "LeftTextTheme":
               if ((Part.RootNode as WebFormNode).WebFormGenerator != Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Html)
               {
                  value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(Part.Model, "TextBlock_LeftText");
                 }
                 else
               {
                  value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(Part.Model, "SideLabel");
                  
               }
               
               return value != null;
            
            // Readonly always defaults to true.
            case "Readonly":
               value = true;
               
               return true;
            
            // The required symbol comes from the web panel designer settings of the owning
            // FormDesignerPart. When the setting is null, no default is reported.
            case "RequiredSymbol":
               WebPanelDesignerSettings  requiredSymbolSettings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
               
               value = requiredSymbolSettings.RequiredSymbol;
               
               return value != null;
            
            // The required symbol's theme is read from the same designer settings, and a null
            // setting likewise yields false.
            case "RequiredSymbolTheme":
               WebPanelDesignerSettings  requiredSymbolThemeSettings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
               
               value = requiredSymbolThemeSettings.RequiredSymbolTheme;
               
               return value != null;
            
            // This mirrors LeftTextTheme, with "TextBlock_RightText" for non-HTML generators and
            // "SideLabel" for Html.
            case "RightTextTheme":
               if ((Part.RootNode as WebFormNode).WebFormGenerator != Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Html)
               {
                  value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(Part.Model, "TextBlock_RightText");
                 }
                 else
               {
                  value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(Part.Model, "SideLabel");
                  
               }
               
               return value != null;
            
            // The SDT default is the return value of GetParentSDTAndLevel, and its out path is
            // discarded. This is the reverse of the FieldSpecifier case, which keeps the path and
            // ignores the returned SDT.
            case "SDT":
               string  parentBCAttribute;
               
               value = GetParentSDTAndLevel(this, out parentBCAttribute);
               
               return value != null;
            
            case "ShowInExtraSmall":
               // Only the first child of the parent is shown in extra-small layouts by default.
               // Any later sibling gets false.
               value = ReferenceEquals(Parent.Children.First(), this);
               
               return true;
            
            // These defaults chain: ShowInSmall follows ShowInMedium, which follows ShowInLarge.
            // So when neither is set explicitly, one ShowInLarge value decides all three sizes.
            case "ShowInSmall":
               value = properties.GetPropertyValue<bool>("ShowInMedium");
               
               return true;
            
            case "ShowInMedium":
               value = properties.GetPropertyValue<bool>("ShowInLarge");
               
               return true;
            
            case "Theme":
               // This check compares the exact type, so a class derived from GridColumnsNode falls
               // to the else branch, unlike the Width/Height case, which uses "is".
               if (Parent.GetType() == typeof(GridColumnsNode))
               {
                  // In a grid column the item is resolved from this node's own SDT and
                  // FieldSpecifier properties rather than from the passed bag. A bitmap field gets
                  // the image grid class, and every other field gets "Attribute_Grid".
                  Artech.Genexus.Common.Parts.SDT.SDTItem  gridSDTItem = (Artech.Genexus.Common.Parts.SDT.SDTItem)GetSDTFromReference(SDT).GetChild(FieldSpecifier);
                  
                  if (gridSDTItem != null && gridSDTItem.Type == Artech.Genexus.Common.eDBType.BITMAP)
                  {
                     value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(Part.Model, "Attribute_Image_Grid");
                   }
                   else
                  {
                     value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(Part.Model, "Attribute_Grid");
                  }
                  
               }
               
               else
               {
                  // Outside grid columns, the nearest AttributesNode ancestor decides the theme.
                  // When that ancestor sits directly inside a grid or a multiple-selection node,
                  // the field is drawn as "Attribute_Box".
                  AttributesNode  attributesNodeUP0 = base.GetParent<AttributesNode>();
                  
                  if (attributesNodeUP0 != null && (attributesNodeUP0.Parent is BaseGridNode || attributesNodeUP0.Parent is MultipleSelectionNode))
                  {
                     value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(Part.Model, "Attribute_Box");
                    }
                    else
                  {
                     // Otherwise the theme is chosen by the item's type from four candidates:
                     // plain, date, date-time, and check box classes.
                     value = GetDefaultThemeForItem(Part.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
                  }
               }
               
               return true;
            
            default:
               throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(String.Format(Messages.PropertyDefaultValueUndefined, propertyName, Name));
         }
      }

      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      private Artech.Genexus.Common.Parts.SDT.SDTItem PropertyToSDTITem(Artech.Common.Properties.IPropertyBag properties)
      {
         Artech.Genexus.Common.Objects.SDT  sdtObject = GetSDTFromReference(properties.GetPropertyValue<Artech.Architecture.Common.Objects.KBObjectReference>("SDT"));
         
         if (sdtObject != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
         {
            return (Artech.Genexus.Common.Parts.SDT.SDTItem)sdtObject.GetChild(properties.GetPropertyValue<string>("FieldSpecifier"));
         }
         
         return null;
      }

      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      private bool IsImageVariable(Artech.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, Artech.Architecture.Common.Objects.KBModel model)
      {
         if (basedOnRef == null)
         {
            return false;
         }
         
         Artech.Architecture.Common.Objects.KBObject  basedOnObject = model.Objects.Get(basedOnRef.ObjKey);
         
         if (basedOnObject == null)
         {
            return false;
         }
         
         // The Domain check comes first and the Attribute check second. Any other kind of object,
         // such as an SDT, is never treated as an image.
         if (basedOnObject is Artech.Genexus.Common.Objects.Domain && (basedOnObject as Artech.Genexus.Common.Objects.Domain).Type == Artech.Genexus.Common.eDBType.BITMAP)
         {
            return true;
         }
         
         return basedOnObject is Artech.Genexus.Common.Objects.Attribute && (basedOnObject as Artech.Genexus.Common.Objects.Attribute).Type == Artech.Genexus.Common.eDBType.BITMAP;
      }

   }

}
