/*
 * Represents one form variable in the panel designer. Its values live in a property bag reached
 * through GetPropertyValue and SetPropertyValue. The node decides which properties are shown and
 * what their defaults are, based on what it is based on and on its enclosing AttributesNode or
 * BaseGridNode. For layout, it copies the template table named FieldDefinitionTable and fills it
 * in. It removes the side-text cells, the image cell and the matching columnsStyle entries when
 * they are not used. It also declares the backing variable and produces one assignment line for
 * loading it in a grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Xml;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Udm.Framework;
using LanviRa.Utils.ResourceManager;
using LanviRa.Utils.ResourceManager.Helpers;
using System.Text.RegularExpressions;
using Artech.Common.Helpers.Language;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Types;
using LanviRa.Utils.Logging;
using System.Collections;
using Jalnora.SELDAZO.Common;
using Artech.Common.Properties.PropertyMethodInfo;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	
    /// <summary>
    /// The ids declared here ("LeftText", "RightText", "Variable", "DescriptiveImage",
    /// "FieldContainer") are the strings passed to GetControlNameFromId and GetVariableNameFromId
    /// below. Renaming one here without renaming it there breaks the lookup.
    /// </summary>
    [ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.VisibleFormOnly, "RightText_{InternalName}", false)]
    [ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.VisibleFormOnly, "LeftText_{InternalName}", false)]
    [VariableDef("Variable", VariableVisibilityType_Enum.VisibleFormOnly, "{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.VisibleFormOnly, "Var_{InternalName}", false)]
    [ControlDef("DescriptiveImage", ControlType_Enum.Label, ControlVisibilityType_Enum.VisibleFormOnly, "DescriptiveImage_{InternalName}", false)]
    [IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    [IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(LanviRa.Resources.Icons))]
    [ControlDef("FieldContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.VisibleFormOnly, "FieldContainer_{InternalName}", false)]
    [IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
    [NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "NoSkip:Visible:Required")]
    public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
    {
        public override string ImageName
        {
            get
            {
                // The icon changes with Visible and NoSkip, so editing either property changes the
                // node's icon. The other two flags are always passed as false.
                return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false);
            }
        }

        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption only while InternalName is null or empty.
                return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
			}
        }

		public override string CandidateInternalName
		{
			get
			{
				// Proposes the attribute's own name only when no candidate name has been set yet
				// and the node is based on an attribute. Domain-based nodes, nodes with no BasedOn
				// and nodes with an explicit candidate all use the base rule. Example: an
				// attribute named CustomerName yields the candidate CustomerName.
				return !string.IsNullOrEmpty(_candidateInternalName) || BasedOn == null || BasedOn.BasedOn != BasedOnType.Attribute
                           ? base.CandidateInternalName
                           : (string) KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey).Name;
			}
		}

		// NotNull matters here: GetVariables and InitializeGridVariable read BasedOn.BasedOn
		// without checking for null.
		[NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn
        {
            get 
			{
                return GetPropertyValue<BasedOnReference>("BasedOn"); 
			}
			
            set
            {
                SetPropertyValue("BasedOn", value);
			}
        }

        // Shown only when IsVisibleProperty allows it: an attribute-based variable inside a grid
        // that has no data provider.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
        [DefaultValue(true)]
        public bool LoadFromAttribute
        {
            get 
			{
                return GetPropertyValue<bool>("LoadFromAttribute"); 
			}
			
            set 
			{ 
				SetPropertyValue("LoadFromAttribute", value); 
			}
        }

        // Shown only when the enclosing grid has a data provider; see IsVisibleProperty.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        public bool LoadFromDataProvider
        {
            get 
			{
                return GetPropertyValue<bool>("LoadFromDataProvider"); 
			}
			
            set 
			{ 
				SetPropertyValue("LoadFromDataProvider", value); 
			}
        }

        // Default text comes from GetDefaultValue: a spaced singular form of InternalName for
        // domains, or the attribute's contextual title.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        public string Description
        {
            get 
			{
                return GetPropertyValue<string>("Description"); 
			}
			
            set 
			{
                SetPropertyValue("Description", value); 
			}
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference DescriptiveImage
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("DescriptiveImage");
            }

            set
            {
                SetPropertyValue("DescriptiveImage", value);
            }
        }

        // Default is taken from the enclosing AttributesNode's DescriptionsLayout. With no such
        // ancestor there is no default.
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get 
			{
                return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); 
			}
			
            set 
			{ 
				SetPropertyValue("DescriptionLayout", value); 
			}
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Form")]
        public bool Visible
        {
            get 
			{ 
				return GetPropertyValue<bool>("Visible"); 
			}
			
            set 
			{ 
				SetPropertyValue("Visible", value); 
			}
        }

        [NodePropertyDefinition]
        [DefaultValue(false)]
        [Category("Form")]
        public bool NoSkip { get { return GetPropertyValue<bool>("NoSkip"); } set { SetPropertyValue("NoSkip", value); } }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public bool Readonly { get { return GetPropertyValue<bool>("Readonly"); } set { SetPropertyValue("Readonly", value); } }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public bool Enabled { get { return GetPropertyValue<bool>("Enabled"); } set { SetPropertyValue("Enabled", value); } }

        // Hidden when DescriptionLayout is InviteMessage, because GetInviteMessage then uses
        // Description as the invite text instead.
        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        public string InviteMessage { get { return GetPropertyValue<string>("InviteMessage"); } set { SetPropertyValue("InviteMessage", value); } }

        // An empty LeftText makes GetLayout remove the left textblock, its container and its
        // columnsStyle entry.
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string LeftText { get { return GetPropertyValue<string>("LeftText"); } set { SetPropertyValue("LeftText", value); } }

        // Same rule as LeftText, applied to the right side and the fourth columnsStyle entry.
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string RightText { get { return GetPropertyValue<string>("RightText"); } set { SetPropertyValue("RightText", value); } }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ClassType Class { get { return GetPropertyValue<ClassType>("Class"); } set { SetPropertyValue("Class", value); } }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode { get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); } set { SetPropertyValue("InvisibleMode", value); } }
        
        #region Overriden methods

        // BasedOn is read from the property bag passed in, while DescriptionLayout is read from
        // this node itself.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            BaseGridNode parent = GetParent<BaseGridNode>();

            if (propertyName == "LoadFromAttribute")
            {
				BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");

				// A domain-based variable, a variable with no BasedOn, or one outside any grid
				// never shows LoadFromAttribute.
				if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute || parent == null) 
				{
					return false;
				}

				// For an attribute-based variable in a grid, exactly one of LoadFromAttribute and
				// LoadFromDataProvider is visible, decided by whether the grid has a DataProvider.
				return parent.DataProvider == null;
            }

			if (propertyName == "LoadFromDataProvider") 
			{
				// Unlike LoadFromAttribute, this does not depend on BasedOn, so domain-based
				// variables in a data-provider grid also show it.
				return parent != null && parent.DataProvider != null;
            }

			if (propertyName == "InviteMessage")
			{
				return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}

            return true;
        }

        // Returns true when a default was produced. The Description case returns true even for an
        // empty string. Every other case returns true only when the value is not null.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Description":
                    // BasedOn comes from the supplied bag, so the default follows the value being
                    // edited.
                    BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                    if (basedOn != null)
                    {
                        switch (basedOn.BasedOn)
                        {
                            case BasedOnType.Domain:
                                // Singularizes InternalName, then puts a space between a lowercase
                                // letter and the uppercase letter that follows it. Example: if
                                // Pluralizer turns "CustomerNames" into "CustomerName", the result
                                // is "Customer Name". Runs of capitals are not split, so
                                // "URLValue" stays unchanged.
                                value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
                                break;

                            case BasedOnType.Attribute:
                                Jalnora.Genexus.Common.Objects.Attribute attribute = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);
                                // Returned with true even if the title is null, because this path
                                // exits through the return true below rather than the final null
                                // check.
                                value = attribute.ContextualTitleProperty;
                                break;

                            default:
                                value = null;
                                // Any other BasedOn type yields no default.
                                return false;
                        }
                    }
                    else
                    {
                        // With no BasedOn, the empty string still counts as a default.
                        value = "";
                    }

                    return true;

                case "Class":
                    if (Parent is AttributesNode)
                    {
                        // Inside an AttributesNode, the parent's default attribute class is used.
                        // Elsewhere, null means no default.
                        value = ((AttributesNode)Parent).DefaultAttributeClass;
                    }
                    else
                    {
                        value = null;
                    }
                    break;
                case "Enabled":
                    if (Parent is AttributesNode)
                    {
                        value = ((AttributesNode)Parent).GetDefaultAttributeEnabledValue();
                    }
                    else
                    {
                        // Outside an AttributesNode, variables default to enabled.
                        value = true;
                    }
                    break;
                case "Readonly":
                    if (Parent is AttributesNode)
                    {
                        value = ((AttributesNode)Parent).GetDefaultAttributeReadonlyValue();
                    }
                    else
                    {
                        // Outside an AttributesNode, the default is readonly only when the
                        // parent's parent is a BaseGridNode.
                        value = Parent.Parent != null && Parent.Parent is BaseGridNode;
                    }
                    break;
                case "DescriptionLayout":
                    AttributesNode attributesNode = GetParent<AttributesNode>();
                    // The cast to object lets the enum and null share one conditional expression.
                    // Null means no default.
                    value = attributesNode != null ? (object)attributesNode.DescriptionsLayout : null;
                    break;
                default:
                    value = null;
                    break;
            }
            // Unknown property names and a null Class both end up here as false.
            return value != null;
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode tableNode;
            // Searches the whole layout for the template table. Importing it into a new
            // XmlDocument makes a deep copy, so the edits below never change the template in
            // layoutRoot.
            XmlNode fieldDefinitionTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
            if (fieldDefinitionTable != null)
            {
                tableNode = new XmlDocument().ImportNode(fieldDefinitionTable, true);
            }
            else
            {
                throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
            }

            UpdateSideTextContent(tableNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
            UpdateSideTextContent(tableNode, "RightText", RightText, GetControlNameFromId("RightText"));
            UpdateFieldContent(tableNode);
            UpdateDescriptiveImage(tableNode);

            // Columns are recomputed from LeftText, RightText and sibling images. These are the
            // same conditions that decided which cells were removed above, so the cells and
            // columnsStyle stay in step.
            UpdateColumnsProperty(tableNode);
            SDLayoutHelper.SetProperty(tableNode, "controlName", GetControlNameFromId("FieldContainer"));

            // Returns the edited copy's markup, renamed to this node's FieldContainer control
            // name.
            return tableNode.OuterXml;
        }

        // columnsStyle must hold at least four semicolon-separated entries, in the order image,
        // left text, field, right text. Example: "10%;20%;50%;20%" with no images anywhere,
        // LeftText set and RightText empty becomes "20%;50%". A table without columnsStyle is left
        // unchanged.
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            XmlAttribute columnsStyle = tableNode.Attributes["columnsStyle"];
            if (columnsStyle != null)
            {
                string[] columnsStyles = tableNode.Attributes["columnsStyle"].Value.Split(';');
                var newColumns = new List<string>();

                if (AnySiblingContainsImage())
                    newColumns.Add(columnsStyles[0]);
                if (!string.IsNullOrEmpty(LeftText))
                    newColumns.Add(columnsStyles[1]);
                // The field column is always kept.
                newColumns.Add(columnsStyles[2]);
                if (!string.IsNullOrEmpty(RightText))
                    newColumns.Add(columnsStyles[3]);

                string newColumnsStyle = string.Join(";", newColumns.ToArray());
                tableNode.Attributes["columnsStyle"].Value = newColumnsStyle;
            }
        }

        // Parent.Children includes this node as well. The image column is kept for the whole group
        // when any one of these nodes has a DescriptiveImage.
        bool AnySiblingContainsImage()
        {
            return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
        }

        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            // When an image is set, the template must contain an image element with controlName
            // DescriptiveImage; otherwise an exception is thrown.
            XmlNode node = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

            if (DescriptiveImage != null)
            {
                if (node == null)
                {
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
                }

                SDLayoutHelper.SetProperty(node, "image", DescriptiveImage);
                SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("DescriptiveImage"));
            }
            else if (node != null)
            {
                XmlNode parent = node.ParentNode;
                // Without an image, only the image element itself is removed at first.
                parent.RemoveChild(node);

                // Its container is removed only when no node in the group has an image. This
                // matches dropping the first columnsStyle entry in UpdateColumnsProperty;
                // otherwise the empty cell stays so rows line up.
                if (!AnySiblingContainsImage())
                {
                    parent.ParentNode.RemoveChild(parent);
                }
            }
        }

        private void UpdateFieldContent(XmlNode tableNode)
        {
            // The template marks the field with the placeholder attribute "&Variable", which is
            // replaced at the next steps with this node's real variable name.
            XmlNode node = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");

            if (node == null)
            {
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
            }

            // this node will receive its current layout properties (XmlAttributes)
            Dictionary<string, object> props = new Dictionary<string, object>();
            // Control-info settings, if a ControlInfoNode child exists, go into the same
            // dictionary first. The node's own values are then added, and all entries are written
            // onto the data element together.
            AddControlInfoToProperties(props);
            // The "&" prefix makes the attribute refer to a variable.
            SDLayoutHelper.SetProperty(ref props, "attribute", "&" + GetVariableNameFromId("Variable"));
            SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
            SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
            SDLayoutHelper.SetProperty(ref props, "readonly", Readonly);
            // Class is written only when set, so otherwise the template's class value is left in
            // place.
            if (Class != null)
            {
                SDLayoutHelper.SetProperty(ref props, "class", Class);
            }
            SDLayoutHelper.SetProperty(ref props, "visible", Visible);
            SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
            SDLayoutHelper.SetProperty(ref props, "enabled", Enabled);
            // See GetInviteMessage for which text is used here.
            SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

            foreach (KeyValuePair<string, object> kvp in props)
            {
                SDLayoutHelper.SetProperty(node, kvp.Key, kvp.Value);
            }
        }

        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();

            if (controlInfo != null)
            {
                controlInfo.SetControlInfoProperties(props);
            }
        }

        // Used for both side texts. Empty content removes the textblock together with its parent
        // container, matching UpdateColumnsProperty dropping that column. Non-empty content
        // requires the textblock to exist in the template.
        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
        {
            XmlNode textblock = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

            if (string.IsNullOrEmpty(content))
            {
                if (textblock != null)
                {
                    XmlNode parent = textblock.ParentNode;
                    parent.RemoveChild(textblock);
                    parent.ParentNode.RemoveChild(parent);
                }

                return;
            }

            if (textblock == null)
            {
                throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
            }
            else
            {
                SDLayoutHelper.SetProperty(textblock, "caption", content);
            }

            // Replaces the template's generic controlName with the node-specific name, which also
            // makes it unique per variable.
            SDLayoutHelper.SetProperty(textblock, "controlName", controlName);
        }

        private string GetInviteMessage()
        {
            // When the description is shown as an invite message, Description supplies that text
            // and GetLabelPosition returns None, so no separate label appears.
            return DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? Description : InviteMessage;
        }

        private LabelPositionEnum GetLabelPosition()
        {
            // InviteMessage and None both give no label. Any value not listed throws, naming the
            // layout and the node.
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

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Yields a single variable, with the id "Variable" from the VariableDef above. Being
            // an iterator, none of this runs until the result is enumerated.
            VariableNode currVariable = this;

            Variable variable = new Variable(varPart);

            // Only Domain is treated as a domain; every other BasedOn type is looked up as an
            // attribute. The "as" casts leave the reference null if the object is of another type.
            if (currVariable.BasedOn.BasedOn == BasedOnType.Domain)
            {
                variable.DomainBasedOn = KBObject.Get(currVariable.FormDesignerPart.Model, currVariable.BasedOn.ObjKey) as Domain;
            }
            else
            {
                variable.AttributeBasedOn = KBObject.Get(currVariable.FormDesignerPart.Model, currVariable.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }

            yield return new FormVariable(variable, "Variable");
        }

        // Returns one assignment line followed by a newline, or an empty string when nothing
        // applies.
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder retVal = new StringBuilder();

            if (GridType == GridType_Enum.BaseTableGrid)
            {
                // Example: for a variable named CustName based on the attribute CustomerName, the
                // line is "&CustName = CustomerName".
                if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
                {
                    KBObjectReference reference = new KBObjectReference(BasedOn.ObjKey);
                    retVal.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("Variable"), reference.GetName(FormDesignerPart.Model)));
                }
            }
            else if (GridType == GridType_Enum.DataProviderGrid && LoadFromDataProvider)
            {
                // Example: for a data provider item variable named Item, the line is "&CustName =
                // &Item.CustName". The item must therefore have a member named exactly like this
                // variable. Grid types other than these two give an empty string.
                retVal.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
            }

            return retVal.ToString();
        }

        public override int GetHelpPageId()
        {
            return 19986;
        }

        string IGridVariableNode.InternalName
        {
            // Explicit interface implementation that passes the node's InternalName through
            // unchanged.
            get { return InternalName; }
        }
        #endregion
    }
}
