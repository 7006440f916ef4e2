/*
 * Represents one variable field in a panel designer and turns it into layout XML and generated
 * code. Its properties live in the node's property bag. IsVisibleProperty and GetDefaultValue
 * decide which properties show and what they default to, based on the BasedOn reference and the
 * parent or grid node. GetLayout deep-copies the "FieldDefinitionTable" template, then fills or
 * removes the side texts, the field data element and the descriptive image, trims the column
 * styles, and finally renames the container. GetVariables declares the backing variable from a
 * domain or attribute, and InitializeGridVariable emits the assignment that loads it inside a
 * grid.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using System;
using System.Text;
using System.Linq;
using System.Text.RegularExpressions;
using Artech.Common.Helpers.Language;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Utils;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{

        /// <summary>
        /// Declares the controls, the variable, the icons and the node itself; each name pattern
        /// carries an {InternalName} placeholder, so every generated control and variable is
        /// specific to this node.
        /// </summary>
        [ControlDef("RightText", ControlType_Enum.Container, ControlVisibilityType_Enum.PublicAndDummy, "RightText_{InternalName}", false)]
        [ControlDef("LeftText", ControlType_Enum.Container, ControlVisibilityType_Enum.PublicAndDummy, "LeftText_{InternalName}", false)]
        [VariableDef("Variable", VariableVisibilityType_Enum.Dummy, "{InternalName}", true)]
        [ControlDef("Variable", ControlType_Enum.Container, ControlVisibilityType_Enum.PublicAndDummy, "Var_{InternalName}", false)]
        [ControlDef("DescriptiveImage", ControlType_Enum.Container, ControlVisibilityType_Enum.PublicAndDummy, "DescriptiveImage_{InternalName}", false)]
        [IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar",  typeof(Icons))]
		[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(Icons))]
        [ControlDef("FieldContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.PublicAndDummy, "FieldContainer_{InternalName}", false)]
        [IconDef("Variable", "LanviRa.Resources.Icons, Variable",  typeof(Icons))]
        [NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable",  typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "NoSkip:Visible:Required")]
  
        public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, Helpers.INoSkip, IGridVariableNode, IDescriptiveImageNode
         {
        // The icon depends only on Visible and NoSkip; the other two flags are always passed as
        // false.
        public override string ImageName => IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false);
        // Falls back to the base caption while no internal name has been set.
        public override string InternalCaption => string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;

        // An explicitly set candidate name wins; otherwise an attribute-based node suggests the
        // attribute's own name; any other case uses the base rule.
        public override string CandidateInternalName
        {
            get
            {
                if (!string.IsNullOrEmpty(_candidateInternalName))
                {
                    return base.CandidateInternalName;
                }

                // If based on attribute.
                if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    // Loads the referenced KB object by key just to read its name.
                    return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey).Name;
                }

                return base.CandidateInternalName;
            }
        }


        #region Properties

        // Declared not null because GetVariables and InitializeGridVariable dereference BasedOn
        // without checking it.
        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { SetPropertyValue("BasedOn", value); }
        }

        // Visibility is re-evaluated when the parent or BasedOn changes; IsVisibleProperty shows
        // it only for attribute-based nodes in a grid without a data provider.
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
        public bool LoadFromAttribute
        {
            get { return GetPropertyValue<bool>("LoadFromAttribute"); }
            set { SetPropertyValue("LoadFromAttribute", value); }
        }

        // Shown only when the enclosing grid has a data provider; see IsVisibleProperty.
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool LoadFromDataProvider
        {
            get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { SetPropertyValue("LoadFromDataProvider", value); }
        }

        // The default is recomputed whenever InternalName, the parent or BasedOn changes,
        // following the rules in GetDefaultValue.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }


		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

        // The default comes from GetDefaultValue, which copies it from the enclosing
        // AttributesNode.
        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
            set { SetPropertyValue("DescriptionLayout", value);}
        }


	    [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(true)]
	    public bool Visible
	    {
		    get { return GetPropertyValue<bool>("Visible"); }
            set { SetPropertyValue("Visible", value);}
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

		// Readonly, Enabled and Class get their defaults recomputed when the node is added or
		// removed, because those defaults depend on the parent.
		[NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [Category("Form")]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}

	    [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
	    public bool Enabled
	    {
		    get { return GetPropertyValue<bool>("Enabled"); }
		    set { SetPropertyValue("Enabled", value); }
	    }

        // Visibility is tied to DescriptionLayout: when the layout is InviteMessage, the
        // Description is used as the invite text and this property is hidden.
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue("")]
        public string InviteMessage
        {
            get { return GetPropertyValue<string>("InviteMessage"); }
            set { SetPropertyValue("InviteMessage", value);}
        }



        [NodePropertyDefinition]
        [Category("Form")]
	    [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string LeftText
        {
            get { return GetPropertyValue<string>("LeftText"); }
            set { SetPropertyValue("LeftText", value);}
        }

        [NodePropertyDefinition]
        [Category("Form")]
	    [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string RightText
        {
            get { return GetPropertyValue<string>("RightText"); }
            set { SetPropertyValue("RightText", value);}
        }

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }
        #endregion


        // BasedOn is read from the supplied property bag so pending edits count, while
        // DescriptionLayout is read from the node itself; the grid is found through GetParent.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            var dataProvider = GetParent<BaseGridNode>();

            if (propertyName == "LoadFromAttribute")
            {
                var basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute)
                    return false;

                // Attribute loading applies only inside a grid that has no data provider; outside
                // any grid the property is hidden.
                return dataProvider != null && dataProvider.DataProvider == null;
            }

            if (propertyName == "LoadFromDataProvider")
            {
                return dataProvider != null && dataProvider.DataProvider != null;
            }

            if (propertyName == "InviteMessage")
            {
                return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
            }

            // Every property not named above is always visible.
            return true;
        }

        // Returns true when a default was produced in value; false leaves the property without a
        // computed default.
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

                if (basedOn.BasedOn == BasedOnType.Attribute)
                {
                    // The key must refer to an attribute, since the direct cast throws otherwise;
                    // the attribute's contextual title becomes the description.
                    Attribute att = (Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);
                    value = att.ContextualTitleProperty;
                    return true;
                }

                if (basedOn.BasedOn == BasedOnType.Domain)
                {
                    string internalName = properties.GetPropertyValue<string>("InternalName");
                    // Inserts a space at each lower-to-upper case boundary of the singular name,
                    // so a singular form "CustomerName" becomes "Customer Name"; runs of capitals
                    // such as "ABCDef" split only after a lowercase letter.
                    value = Regex.Replace(Pluralizer.ToSingular(internalName), "([a-z])([A-Z])", "$1 $2");
                    return true;
                }

                // Any other BasedOn kind yields no default description.
                value = null;
                return false;
            }

            if (propertyName == "Class")
            {
                // Only a direct AttributesNode parent supplies a class; a null class from it also
                // reports no default.
                if (this.Parent is AttributesNode)
                    value = (this.Parent as AttributesNode).DefaultAttributeClass;
                return value != null;
            }

            if (propertyName == "Enabled")
            {
                // Nodes outside an AttributesNode default to enabled.
                value = (this.Parent is AttributesNode) ? (this.Parent as AttributesNode).GetDefaultAttributeEnabledValue() : true;
                return true;
            }

            if (propertyName == "Readonly")
            {
                // Outside an AttributesNode, the field defaults to read-only only when its
                // grandparent is a grid; this assumes Parent is not null.
                value = (this.Parent is AttributesNode) ? (this.Parent as AttributesNode).GetDefaultAttributeReadonlyValue() : (this.Parent.Parent != null && this.Parent.Parent is BaseGridNode);
                return true;
            }

            if (propertyName == "DescriptionLayout")
            {
                // Unlike the checks above, this one uses GetParent rather than testing the direct
                // parent; with no such node, no default is given.
                AttributesNode attributesNode = GetParent<AttributesNode>();
                if (attributesNode != null)
                    value = attributesNode.DescriptionsLayout;
                return value != null;
            }

            return false;
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
			// The layout must contain a table whose controlName is "FieldDefinitionTable"; it
			// serves as the template for every field.
			XmlNode existingRoot = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));

            XmlNode tableNode;

            if (existingRoot != null)
            {
                // Deep-importing into a new document lets the edits below change only this copy,
                // leaving the template in layoutRoot intact for other fields.
                tableNode = new XmlDocument().ImportNode(existingRoot, true);
            }
            else
            {
                throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
            }
            // Each step below edits the copy in place; empty side texts remove their cells, and
            // non-empty ones fill them.
            UpdateSideTextContent(tableNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
            UpdateSideTextContent(tableNode, "RightText", RightText, GetControlNameFromId("RightText"));
            UpdateFieldContent(tableNode);
            UpdateDescriptiveImage(tableNode);
            UpdateColumnsProperty(tableNode);

            // The template table name is replaced by this node's container name only after the
            // inner elements have been found and updated.
            SDLayoutHelper.SetProperty(tableNode, "controlName", GetControlNameFromId("FieldContainer"));

            // Only the XML text is returned; the copied node belongs to a throwaway document.
            return tableNode.OuterXml;
        }

        // Expects columnsStyle to hold at least four entries, in the order image, left text,
        // field, right text; fewer entries throw an index error. For example, "10%;15%;60%;15%"
        // with no sibling image, LeftText "Kg" and empty RightText becomes "15%;60%".
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            if (tableNode.Attributes["columnsStyle"] == null)
                return;
            string[] strArray = tableNode.Attributes["columnsStyle"].Value.Split(';');
            List<string> list = new List<string>();
            // The image column stays when any sibling has an image, matching
            // UpdateDescriptiveImage, which keeps the image cell in that case.
            if (AnySiblingContainsImage())
                list.Add(strArray[0]);
            if (!string.IsNullOrEmpty(LeftText))
                list.Add(strArray[1]);
            // The field column is always kept.
            list.Add(strArray[2]);
            if (!string.IsNullOrEmpty(RightText))
                list.Add(strArray[3]);
            tableNode.Attributes["columnsStyle"].Value = string.Join(";", list.ToArray());
        }

        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            // The template image element is looked up by its fixed name "DescriptiveImage".
            XmlNode node1 = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
            if (DescriptiveImage != null)
            {
                // A configured image needs a matching image element in the template, or the layout
                // is rejected.
                if (node1 == null)
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
                SDLayoutHelper.SetProperty(node1, "image", DescriptiveImage);
                SDLayoutHelper.SetProperty(node1, "controlName", GetControlNameFromId("DescriptiveImage"));
            }
            else if (node1 != null)
            {
                // Without an image, the element is removed; its parent cell is removed only if no
                // sibling has an image, so the column stays aligned with the trimmed columnsStyle.
                XmlNode node2 = node1.ParentNode;
                node2.RemoveChild(node1);
                if (!AnySiblingContainsImage())
                    node2.ParentNode.RemoveChild(node2);
            }
        }

        // Checks every child of the parent that implements IDescriptiveImageNode for a non-null
        // image.
        private bool AnySiblingContainsImage() => this.Parent.Children.Where<BaseDesignerNode>(a => a is IDescriptiveImageNode).Any<BaseDesignerNode>(a => (a as IDescriptiveImageNode).DescriptiveImage != null);

        private void UpdateFieldContent(XmlNode tableNode)
        {
            // Properties from an optional ControlInfo child go in first; the field's own values
            // are then set on the same dictionary.
            Dictionary<string, object> singleInstanceFieldControlProps = new Dictionary<string, object>();
            this.AddControlInfoToProperties(singleInstanceFieldControlProps);
            // The data element's attribute is rebound from the template placeholder to this node's
            // variable, written with the '&' prefix.
            SDLayoutHelper.SetProperty(ref singleInstanceFieldControlProps, "attribute", "&" + this.GetVariableNameFromId("Variable"));
            SDLayoutHelper.SetProperty(ref singleInstanceFieldControlProps, "labelPosition", this.GetLabelPosition());
            SDLayoutHelper.SetProperty(ref singleInstanceFieldControlProps, "labelCaption", this.Description);
            SDLayoutHelper.SetProperty(ref singleInstanceFieldControlProps, "readonly", this.Readonly);
            // Class is written only when one is set.
            if (this.Class != null)
                SDLayoutHelper.SetProperty(ref singleInstanceFieldControlProps, "class", this.Class);
            SDLayoutHelper.SetProperty(ref singleInstanceFieldControlProps, "visible", this.Visible);
            SDLayoutHelper.SetProperty(ref singleInstanceFieldControlProps, "invisibleMode", this.InvisibleMode);
            SDLayoutHelper.SetProperty(ref singleInstanceFieldControlProps, "enabled", this.Enabled);
            SDLayoutHelper.SetProperty(ref singleInstanceFieldControlProps, "inviteMessage", this.GetInviteMessage());
            // The template's data element is found by its placeholder "&Variable"; missing it
            // aborts the layout.
            XmlNode data = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
            if (data == null)
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
            foreach (KeyValuePair<string, object> keyValuePair in singleInstanceFieldControlProps)
                SDLayoutHelper.SetProperty(data, keyValuePair.Key, keyValuePair.Value);
        }

        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            // The ControlInfo child is optional; without it no extra properties are added.
            ControlInfoNode childByType = this.GetChildByType<ControlInfoNode>();
            if (childByType == null)
                return;
            childByType.SetControlInfoProperties(props);
        }

        private void UpdateSideTextContent(
            XmlNode tableNode,
            string textblockControlName,
            string content,
            string controlName)
        {
            // Side texts are located by fixed template names "LeftText" and "RightText".
            XmlNode xmlNode1 = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
            if (string.IsNullOrEmpty(content))
            {
                if (xmlNode1 == null)
                    return;
                // An empty text removes the textblock together with its enclosing cell, which must
                // therefore have a parent.
                XmlNode parentNode = xmlNode1.ParentNode;
                parentNode.RemoveChild(xmlNode1);
                parentNode.ParentNode.RemoveChild(parentNode);
            }
            else
            {
                // A non-empty text requires the template textblock; it receives the caption and
                // this node's control name.
                if (xmlNode1 == null)
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
                SDLayoutHelper.SetProperty(xmlNode1, "caption", content);
                SDLayoutHelper.SetProperty(xmlNode1, "controlName", controlName);
            }
        }

        // With the InviteMessage layout, the Description doubles as the invite text; otherwise the
        // InviteMessage property is used.
        private string GetInviteMessage()
        {
            if (this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
                return this.Description;
            return this.InviteMessage;
        }
        

        // Maps the description layout to a label position; None and InviteMessage both give no
        // label, since the InviteMessage layout shows the description inside the field.
        private LabelPositionEnum GetLabelPosition()
        {
            switch (this.DescriptionLayout)
            {
                case DescriptionLayoutEnum.Left:
                    return LabelPositionEnum.Left;
                case DescriptionLayoutEnum.Right:
                    return LabelPositionEnum.Right;
                case DescriptionLayoutEnum.Top:
                    return LabelPositionEnum.Top;
                case DescriptionLayoutEnum.Bottom:
                    return LabelPositionEnum.Bottom;
                case DescriptionLayoutEnum.None:
                case DescriptionLayoutEnum.InviteMessage:
                    return LabelPositionEnum.None;
                case DescriptionLayoutEnum.PlatformDefault:
                    return LabelPositionEnum.PlatformDefault;
                default:
                    // Any other layout value is rejected with the layout and the node name.
                    throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
            }
        }

        // Yields exactly one variable under the "Variable" id; any BasedOn kind other than Domain
        // is treated as an attribute, and a mismatched object makes the 'as' cast give null.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable var = new Variable(varPart);
            if (this.BasedOn.BasedOn == BasedOnType.Domain)
            {
                var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
            }
            else
            {
                var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
            }
            yield return new FormVariable(var, "Variable");
        }

        string IGridVariableNode.InternalName
        {
            get { return this.InternalName; }
        }

        // Returns one line of assignment code or an empty string. In a regular grid, an
        // attribute-based node with LoadFromAttribute gives, for example, "&Customer =
        // CustomerName". In a data provider grid it gives "&Customer = &Item.Customer"; the {0}
        // placeholder is reused, so the item field must share the variable's name.
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (GridType == GridType_Enum.RegularGrid)
            {
                if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
                {
                    KBObjectReference attRef = new KBObjectReference(BasedOn.ObjKey);
                    stringBuilder.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("Variable"), attRef.GetName(FormDesignerPart.Model)));
                }
            }
            else if (GridType == GridType_Enum.DataProviderGrid && LoadFromDataProvider)
            {
                stringBuilder.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
            }

            return stringBuilder.ToString();
        }

        // Returns a fixed help page identifier for this node type.
        public override int GetHelpPageId()
        {
            return 19986;
        }

    }
}
