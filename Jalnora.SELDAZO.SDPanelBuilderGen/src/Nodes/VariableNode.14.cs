/*
 * Models one variable placed on a panel and turns it into layout XML, a variable declaration and
 * grid initialization code. Its editable values live in the base property bag. IsVisibleProperty
 * and GetDefaultValue answer, per property name, whether a property is shown and what its default
 * is, based on the BasedOn reference and on the parent node. GetLayout deep-copies a template
 * table from the layout and fills or removes its side text, field and image controls. It then
 * trims the column styles to match the cells that remain and renames the container. GetVariables
 * declares the variable, and InitializeGridVariable emits its assignment line when the node sits
 * inside a grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Text.RegularExpressions;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
   [IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
   [IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVar", typeof(LanviRa.Resources.Icons))]
   [IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
  
   [VariableDef("Variable", VariableVisibilityType_Enum.Always, "{InternalName}", true)]
   [ControlDef("Variable", ControlType_Enum.WhenVariableVisible, ControlVisibilityType_Enum.Always, "Var_{InternalName}" , false)]
   [ControlDef("LeftText", ControlType_Enum.WhenVariableVisible, ControlVisibilityType_Enum.Always, "LeftText_{InternalName}" , false)]
   [ControlDef("RightText", ControlType_Enum.WhenVariableVisible, ControlVisibilityType_Enum.Always, "RightText_{InternalName}" , false)]
   [ControlDef("FieldContainer", ControlType_Enum.WhenVariableVisible, ControlVisibilityType_Enum.Always, "FieldContainer_{InternalName}", false)]
   [ControlDef("DescriptiveImage", ControlType_Enum.WhenVariableVisible, ControlVisibilityType_Enum.Always, "DescriptiveImage_{InternalName}", false)]
   [NodeDefinition("Variable",
                false,
                 "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
                 InternalNameVisible = true,
                 InternalNameDescription = "Name",
                 CaptionProperties = "InternalName",
                 ImageProperties = "ElementRelativePosition:Visible:Required")]
   public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, INoSkip, ISDLayoutGenerator, IGridVariableNode, IDescriptiveImageNode
   {
     
      // The icon is picked only from Visible and NoSkip, because this node is never treated as an
      // attribute and is never reported as required.
      public override string ImageName => Helpers.IconHelper.GetIconNameFromProperties(isAttribute: false, visibleProperty: Visible, noSkipProperty: NoSkip, requiredProperty: false);

      // Falls back to the base caption while InternalName is null or empty.
      public override string InternalCaption => !string.IsNullOrEmpty(InternalName) ? InternalName : base.InternalCaption;

      // A candidate name set explicitly wins; otherwise a node based on an attribute proposes that
      // attribute's name as read from the model, and any other case, including a null BasedOn,
      // defers to the base.
      public override string CandidateInternalName
      {
         get
         {
            if (!string.IsNullOrEmpty(_candidateInternalName))
            {
               return base.CandidateInternalName;
            }
            if (BasedOn != null)
            {
               if (BasedOn.BasedOn == BasedOnType.Attribute)
               {
                  return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey).Name;
               }
            }
            return base.CandidateInternalName;
         }
      }

      #region Properties
      // Marked NotNull; GetVariables and InitializeGridVariable dereference BasedOn without a null
      // check and rely on this.
      [NodePropertyDefinition(NotNull = true)]
      public BasedOnReference BasedOn
      {
         get
         {
            return base.GetPropertyValue<BasedOnReference>("BasedOn");
         }
         set
         {
            base.SetPropertyValue("BasedOn", value);
         }
      }

      // Shown only under the conditions checked in IsVisibleProperty: based on an attribute,
      // inside a grid that has no data provider.
      [DefaultValue(true), NodePropertyDefinition]
      [BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
      public bool LoadFromAttribute
      {
         get
         {
            return base.GetPropertyValue<bool>("LoadFromAttribute");
         }
         set
         {
            base.SetPropertyValue("LoadFromAttribute", value);
         }
      }
      [BaseDesignerNodeVisibleResolver("OnParentChange")]
      [DefaultValue(true), NodePropertyDefinition]
      public bool LoadFromDataProvider
      {
         get
         {
            return base.GetPropertyValue<bool>("LoadFromDataProvider");
         }
         set
         {
            base.SetPropertyValue("LoadFromDataProvider", value);
         }
      }

      // When not set, the value comes from GetDefaultValue: the attribute's contextual title, or a
      // spaced form of InternalName for a domain.
      [NodePropertyDefinition]
      [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
      public string Description
      {
         get
         {
            return base.GetPropertyValue<string>("Description");
         }
         set
         {
            base.SetPropertyValue("Description", value);
         }
      }

      [NodePropertyDefinition]
      [KBObjectReferenceSettings(typeof(Image))]
      public KBObjectReference DescriptiveImage
      {
         get
         {
            return base.GetPropertyValue<KBObjectReference>("DescriptiveImage");
         }
         set
         {
            base.SetPropertyValue("DescriptiveImage", value);
         }
      }

      // When not set, the value is inherited from an enclosing AttributesNode through
      // GetDefaultValue; otherwise no default is supplied.
      [NodePropertyDefinition]
      [Category("Form")]
      [BaseDesignerNodeDefaultValueResolver(null)]
      public DescriptionLayoutEnum DescriptionLayout
      {
         get
         {
            return base.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout");
         }
         set
         {
            base.SetPropertyValue("DescriptionLayout", value);
         }
      }

      [Category("Form")]
      [DefaultValue(true), NodePropertyDefinition]
      public bool Visible
      {
         get
         {
            return base.GetPropertyValue<bool>("Visible");
         }
         set
         {
            base.SetPropertyValue("Visible", value);
         }
      }
      [Category("Form")]
      [DefaultValue(false), NodePropertyDefinition]
      public bool NoSkip
      {
         get
         {
            return base.GetPropertyValue<bool>("NoSkip");
         }
         set
         {
            base.SetPropertyValue("NoSkip", value);
         }
      }
      // Default depends on the parent, see GetDefaultValue: the AttributesNode setting, or true
      // when the direct parent is a grid.
      [NodePropertyDefinition]
      [Category("Form")]
      [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
      public bool Readonly
      {
         get
         {
            return base.GetPropertyValue<bool>("Readonly");
         }
         set
         {
            base.SetPropertyValue("Readonly", value);
         }
      }
      [NodePropertyDefinition]
      [Category("Form")]
      [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
      public bool Enabled
      {
         get
         {
            return base.GetPropertyValue<bool>("Enabled");
         }
         set
         {
            base.SetPropertyValue("Enabled", value);
         }
      }
      // Hidden while DescriptionLayout is InviteMessage, because in that mode GetInviteMessage
      // uses Description instead.
      [NodePropertyDefinition]
      [Category("Form")]
      [DefaultValue("")]
      [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
      public string InviteMessage
      {
         get
         {
            return base.GetPropertyValue<string>("InviteMessage");
         }
         set
         {
            base.SetPropertyValue("InviteMessage", value);
         }
      }

      [NodePropertyDefinition, Category("Form")]
      [BaseDesignerNodeVisibleResolver("OnParentChange")]
      public string LeftText
      {
         get
         {
            return base.GetPropertyValue<string>("LeftText");
         }
         set
         {
            base.SetPropertyValue("LeftText", value);
         }
      }

      [NodePropertyDefinition, Category("Form")]
      [BaseDesignerNodeVisibleResolver("OnParentChange")]
      public string RightText
      {
         get
         {
            return base.GetPropertyValue<string>("RightText");
         }
         set
         {
            base.SetPropertyValue("RightText", value);
         }
      }

      [NodePropertyDefinition, Category("Appearance")]
      [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
      public ClassType Class
      {
         get
         {
            return base.GetPropertyValue<ClassType>("Class");
         }
         set
         {
            base.SetPropertyValue("Class", value);
         }
      }

      [NodePropertyDefinition, Category("Appearance")]
      [DefaultValue(InvisibleModeEnum.KeepSpace)]
      public InvisibleModeEnum InvisibleMode
      {
         get
         {
            return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
         }
         set
         {
            base.SetPropertyValue("InvisibleMode", value);
         }
      }
      #endregion
      // Returns false to hide a property; every property name not handled below is visible.
      public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
      {
         if (propertyName == "InviteMessage")
         {
            return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
         }
         if (propertyName == "LoadFromAttribute")
         {
            // BasedOn is read from the supplied property bag, not from this node's own property.
            BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");

            if (basedOn == null)
            {
               return false;
            }

            // For a node based on an attribute, LoadFromAttribute matters only inside a grid
            // without a data provider; outside a grid it is hidden.
            if (basedOn.BasedOn == BasedOnType.Attribute)
            {
               if (GetParent<BaseGridNode>() != null)
               {
                  return GetParent<BaseGridNode>().DataProvider == null;
               }
               return false;
            }
            return false;
         }
         if (propertyName == "LoadFromDataProvider")
         {
            if (GetParent<BaseGridNode>() == null)
            {
               return false;
            }

            // LoadFromDataProvider is visible only inside a grid that has a data provider, so in a
            // grid it and LoadFromAttribute are never shown together.
            bool isBaseGridParent = (GetParent<BaseGridNode>().DataProvider != null);
            return isBaseGridParent;
         }
         return true;
      }

      // Returns true when a default was produced in value; false means no default, and value is
      // then null.
      public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
      {
         value = null;
         if (propertyName == "Description")
         {
            BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            if (basedOn == null)
            {
               value = "";
               return true;
            }
            else
            {
               if (basedOn.BasedOn == BasedOnType.Attribute)
               {
                  // The object behind ObjKey is cast to Attribute here, so a key that points to a
                  // different kind of object throws InvalidCastException.
                  Jalnora.Genexus.Common.Objects.Attribute attribute = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);

                  value = attribute.ContextualTitleProperty;
               }
               else if (basedOn.BasedOn == BasedOnType.Domain)
               {
                  // The singular form of InternalName gets a space between each lowercase letter
                  // and the uppercase letter that follows it, so "FirstName" becomes "First Name".
                  value = System.Text.RegularExpressions.Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
               }
               else
               {
                  value = null;
                  return false;
               }
               return true;
            }
         }
         if (propertyName == "Readonly")
         {
            // Only the direct parent is tested; a variable placed directly in a grid defaults to
            // read-only, and any other parent gives false.
            if ((this as BaseDesignerNode).Parent is AttributesNode)
            {
               value = ((this as BaseDesignerNode).Parent as AttributesNode).GetDefaultAttributeReadonlyValue();
               return true;
            }
            else
            {
               value = (this as BaseDesignerNode).Parent is BaseGridNode;
               return true;
            }

         }
         // The direct parent AttributesNode supplies the default; any other parent gives an
         // enabled control.
         if (propertyName == "Enabled")
         {
            if ((this as BaseDesignerNode).Parent is AttributesNode)
            {
               value = ((this as BaseDesignerNode).Parent as AttributesNode).GetDefaultAttributeEnabledValue();
               return true;
            }
            else
            {
               value = true;
               return true;
            }
         }
         // Reports a default only when the parent AttributesNode has a non-null class; otherwise
         // Class stays unset and UpdateFieldContent skips it.
         if (propertyName == "Class")
         {
            if ((this as BaseDesignerNode).Parent is AttributesNode)
            {
               value = ((this as BaseDesignerNode).Parent as AttributesNode).DefaultAttributeClass;
               return value != null;
            }
            else
            {
               value = null;
               return false;
            }
         }
         if (propertyName == "DescriptionLayout")
         {
            // Unlike Readonly, Enabled and Class, this looks up an AttributesNode through
            // GetParent rather than only the direct parent.
            AttributesNode attributesNode = GetParent<AttributesNode>();
            if (attributesNode != null)
            {
               value = attributesNode.DescriptionsLayout;
               return true;
            }
            else
            {
               value = null;
               return false;
            }
         }
         return false;
      }

      

      // The template table is looked up by controlName "FieldDefinitionTable"; ImportNode
      // deep-copies it into a fresh document, so the layout passed in is never modified. Each
      // update step finds its control by the template's fixed control name and renames it, so each
      // step must run once on the copy. The container is renamed last.
      public string GetLayout(LayoutSize s, XmlNode layoutRoot)
      {
         XmlNode templateTableNode = layoutRoot.SelectSingleNode(".//table[@controlName=\"FieldDefinitionTable\"]");
         if (templateTableNode == null)
         {
            throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
         }
         XmlNode fieldTable = new XmlDocument().ImportNode(templateTableNode, true);
         UpdateSideTextContent(fieldTable, "LeftText", LeftText, GetControlNameFromId("LeftText"));
         UpdateSideTextContent(fieldTable, "RightText", RightText, GetControlNameFromId("RightText"));
         UpdateFieldContent(fieldTable);
         UpdateDescriptiveImage(fieldTable);
         UpdateColumnsProperty(fieldTable);
         SDLayoutHelper.SetProperty(fieldTable, "controlName", GetControlNameFromId("FieldContainer"));
         return fieldTable.OuterXml;
      }

      // columnsStyle is read as semicolon-separated entries in the order image, left text, field,
      // right text. Example: "a;b;c;d" with no image on any sibling, LeftText set and RightText
      // empty gives "b;c". A template without columnsStyle is left alone.
      private void UpdateColumnsProperty(XmlNode tableNode)
      {
         if (tableNode.Attributes["columnsStyle"] == null)
         {
            return;
         }
         string[] columnStyles = tableNode.Attributes["columnsStyle"].Value.Split(';');
         var newColumnValues = new List<string>();
         // The image column is kept when any sibling, this node included, has an image, so the
         // columns line up across siblings. This is the same test UpdateDescriptiveImage uses to
         // decide whether the image cell is removed.
         if (AnySiblingContainsImage())
         {
            newColumnValues.Add(columnStyles[0]);
         }
         if (!string.IsNullOrEmpty(LeftText))
         {
            newColumnValues.Add(columnStyles[1]);
         }
         // The field column at index 2 is always kept, so columnsStyle needs at least three
         // entries, and four once RightText is set; fewer entries throw IndexOutOfRangeException.
         newColumnValues.Add(columnStyles[2]);
         if (!string.IsNullOrEmpty(RightText))
         {
            newColumnValues.Add(columnStyles[3]);
         }
         string newColumnsValue = string.Join(";", newColumnValues.ToArray());
         tableNode.Attributes["columnsStyle"].Value = newColumnsValue;
      }

      // With an image set, the template image control must exist and gets the image and its
      // per-variable control name; without one, the control is removed if present.
      private void UpdateDescriptiveImage(XmlNode tableNode)
      {
         var descriptiveImageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
         if (DescriptiveImage != null)
         {
            if (descriptiveImageNode == null)
            {
               throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
            }
            SDLayoutHelper.SetProperty(descriptiveImageNode, "image", DescriptiveImage);
            SDLayoutHelper.SetProperty(descriptiveImageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
         }
         else
         {
            if (descriptiveImageNode != null)
            {
               XmlNode parentTableNode = descriptiveImageNode.ParentNode;
               parentTableNode.RemoveChild(descriptiveImageNode);
               // The image's parent container is removed only when no sibling has an image;
               // otherwise the empty slot is kept to stay aligned with siblings, matching the
               // image column kept in UpdateColumnsProperty.
               if (!AnySiblingContainsImage())
               {
                  parentTableNode.ParentNode.RemoveChild(parentTableNode);
               }
            }
         }
      }

      // Parent.Children includes this node, so its own DescriptiveImage counts too.
      private bool AnySiblingContainsImage()
      {
         return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
      }

      private void UpdateFieldContent(XmlNode tableNode)
      {
         // The ControlInfoNode child's properties are collected first, and the node's own values
         // are written into the same dictionary afterwards.
         var properties = new Dictionary<string, object>();
         AddControlInfoToProperties(properties);
         // The template placeholder "&Variable" is replaced by an ampersand followed by the
         // generated variable name.
         SDLayoutHelper.SetProperty(ref properties, "attribute", "&" + GetVariableNameFromId("Variable"));
         SDLayoutHelper.SetProperty(ref properties, "labelPosition", GetLabelPosition());
         SDLayoutHelper.SetProperty(ref properties, "labelCaption", Description);
         SDLayoutHelper.SetProperty(ref properties, "readonly", Readonly);
         if (Class != null)
         {
            SDLayoutHelper.SetProperty(ref properties, "class", Class);
         }
         SDLayoutHelper.SetProperty(ref properties, "visible", Visible);
         SDLayoutHelper.SetProperty(ref properties, "invisibleMode", InvisibleMode);
         SDLayoutHelper.SetProperty(ref properties, "enabled", Enabled);
         SDLayoutHelper.SetProperty(ref properties, "inviteMessage", GetInviteMessage());


         // The data control is found by its template attribute value "&Variable"; all collected
         // properties, including the new attribute value, are then written onto it.
         XmlNode controlNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");

         if (controlNode == null)
         {
            throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
         }

         foreach(var kvp in properties)
         {
            SDLayoutHelper.SetProperty(controlNode, kvp.Key, kvp.Value);
         }
      }

      // Does nothing when the node has no ControlInfoNode child.
      private void AddControlInfoToProperties(Dictionary<string, object> props)
      {
         ControlInfoNode info = GetChildByType<ControlInfoNode>();
         if (info != null)
         {
            info.SetControlInfoProperties(props);
         }
      }

      // With content, the template textblock must exist and receives the caption and the
      // per-variable control name. With empty content, the textblock and its parent container are
      // removed from the grandparent; a missing textblock is then not an error.
      private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
      {
         if (!string.IsNullOrEmpty(content))
         {
            XmlNode textNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
            if (textNode == null)
            {
               throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
            }
            SDLayoutHelper.SetProperty(textNode, "caption", content);
            SDLayoutHelper.SetProperty(textNode, "controlName", controlName);
         }
         else
         {
            XmlNode textNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
            if (textNode != null)
            {
               XmlNode parentTableNode = textNode.ParentNode;
               parentTableNode.RemoveChild(textNode);
               parentTableNode.ParentNode.RemoveChild(parentTableNode);
            }
         }
         
      }

      // In InviteMessage layout the description is shown as the invite message; in every other
      // layout the InviteMessage property is used, which may be empty.
      private string GetInviteMessage()
      {
         if(DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
         {
            return InviteMessage;
         }
         return Description;
      }

      private LabelPositionEnum GetLabelPosition()
      {
         // InviteMessage maps to no label because the description already appears inside the
         // field, see GetInviteMessage; a layout value not listed here throws.
         switch (DescriptionLayout)
         {
            case DescriptionLayoutEnum.InviteMessage:
            case DescriptionLayoutEnum.None:
               return LabelPositionEnum.None;
            case DescriptionLayoutEnum.Bottom:
               return LabelPositionEnum.Bottom;
            case DescriptionLayoutEnum.Left:
               return LabelPositionEnum.Left;
            case DescriptionLayoutEnum.Right:
               return LabelPositionEnum.Right;
            case DescriptionLayoutEnum.Top:
               return LabelPositionEnum.Top;
            case DescriptionLayoutEnum.PlatformDefault:
               return LabelPositionEnum.PlatformDefault;
            
            default:
               throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
         }
      }


      #region IVariablesGenerator Members
      // Yields exactly one variable with id "Variable". A domain reference sets DomainBasedOn; any
      // other kind is treated as an attribute, and the `as` cast leaves AttributeBasedOn null if
      // the object is not an Attribute.
      public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
      {
         Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varPart);
         if (BasedOn.BasedOn == BasedOnType.Domain)
         {
            var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
         }
         else
         {
            var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
         }
         yield return new FormVariable(var, "Variable");
      }
      #endregion

      #region IGridVariableNode Members

      // Exposes the base InternalName through the IGridVariableNode interface.
      string IGridVariableNode.InternalName => InternalName;

      // Returns one line of assignment code followed by a newline, or an empty string. In a base
      // table grid, with a node based on an attribute and LoadFromAttribute set, a variable "Name"
      // based on attribute "CustName" gives "&Name = CustName". In a data provider grid with
      // LoadFromDataProvider set and item variable "Item", it gives "&Name = &Item.Name", so the
      // item member must have the same name as the variable. Any other grid type gives an empty
      // string.
      public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
      {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            switch (GridType)
            {
               case GridType_Enum.BaseTableGrid:
                  if (BasedOn.BasedOn == BasedOnType.Attribute)
                  {
                     if (LoadFromAttribute)
                     {
                        KBObjectReference basedOnRef = new KBObjectReference(BasedOn.ObjKey);
                        builder.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("Variable"), basedOnRef.GetName(FormDesignerPart.Model)));
                     }
                  }
                  break;
               case GridType_Enum.DataProviderGrid:
                  if (LoadFromDataProvider)
                  {
                  builder.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
                  }
                  break;
            }
         return builder.ToString();
      }
      #endregion
      // Returns a fixed help page id for this node type.
      public override int GetHelpPageId()
      {
         return 19986;
      }
   }
}
