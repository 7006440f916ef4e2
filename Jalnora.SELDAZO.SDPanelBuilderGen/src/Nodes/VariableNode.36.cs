/*
 * A designer node for a single variable field in a panel design. Its settings live in a property
 * bag read and written by name through GetPropertyValue and SetPropertyValue, and
 * IsVisibleProperty and GetDefaultValue decide which settings are shown and what their defaults
 * are, based on the node's parents and its BasedOn reference. GetLayout deep-copies a
 * "FieldDefinitionTable" template from the layout XML. It then fills in or removes the side texts,
 * the data element and the descriptive image, and trims the column styles to match. GetVariables
 * declares the backing variable from a domain or an attribute, and InitializeGridVariable writes
 * the assignment line that loads it inside a grid.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System.Xml;
using System.Linq;
using System;
using System.Text;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared here (LeftText, RightText, Variable, DescriptiveImage, FieldContainer) are
	/// the same strings passed to GetControlNameFromId and GetVariableNameFromId below, so renaming
	/// an id on one side only breaks that pairing.
	/// </summary>
	[ControlDef("RightText",default(ControlType_Enum),ControlVisibilityType_Enum.AlwaysIfNotEmpty,"RightText_{InternalName}")] 
	[ControlDef("LeftText",default(ControlType_Enum),ControlVisibilityType_Enum.AlwaysIfNotEmpty,"LeftText_{InternalName}")] 
	[VariableDef("Variable",VariableVisibilityType_Enum.Internal,"{InternalName}",true)] 
	[ControlDef("Variable", default(ControlType_Enum),ControlVisibilityType_Enum.AlwaysIfNotEmpty, "Var_{InternalName}")]
	[ControlDef("DescriptiveImage", default(ControlType_Enum),ControlVisibilityType_Enum.AlwaysIfNotEmpty, "DescriptiveImage_{InternalName}")]
	[IconDef("InvisibleVar","LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(Icons))]
	[ControlDef("FieldContainer", default(ControlType_Enum), ControlVisibilityType_Enum.AlwaysIfNotEmpty, "FieldContainer_{InternalName}", false)]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(Icons))]
	[NodeDefinitionAttribute("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "NoSkip:Visible:Required")]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		#region Public Members
		/// <summary>
		/// Only Visible and NoSkip choose the icon; the other two flags are always passed as false.
		/// </summary>
		public override string ImageName
		{
			get
			{
				return IconHelper.GetIconNameFromProperties(false, this.Visible, this.NoSkip, false);
			}
		}

		/// <summary>
		/// A node with no InternalName yet falls back to the base caption instead of showing an
		/// empty label.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				else
				{
					return InternalName;
				}
			}
		}

        /// <summary>
        /// Until a candidate name has been stored, a node based on an attribute proposes that
        /// attribute's name; for example, a node based on an attribute named CustomerName proposes
        /// "CustomerName". All other cases defer to the base class.
        /// </summary>
        public override string CandidateInternalName
        {
            get
            {
                if (String.IsNullOrEmpty(_candidateInternalName) && BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    KBObject attributeObject = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey);
                    return attributeObject.Name;
                }
                else
                {
                    return base.CandidateInternalName;
                }
            }
        }

        #region Properties
        /// <summary>
        /// Marked NotNull because GetVariables and InitializeGridVariable read BasedOn.BasedOn
        /// without checking it for null.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { this.SetPropertyValue("BasedOn", value); }
        }

        /// <summary>
        /// IsVisibleProperty shows this setting only when BasedOn is an attribute and the node is
        /// inside a grid that has no data provider.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
        public bool LoadFromAttribute
        {
            get { return this.GetPropertyValue<bool>("LoadFromAttribute"); }
			set { this.SetPropertyValue("LoadFromAttribute", value); }
        }

        /// <summary>
        /// IsVisibleProperty shows this setting only when an ancestor grid has a data provider;
        /// InitializeGridVariable reads it only for data provider grids.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool LoadFromDataProvider
        {
            get { return this.GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { this.SetPropertyValue("LoadFromDataProvider", value); }
        }

        /// <summary>
        /// The default comes from the "Description" branch of GetDefaultValue: the attribute's
        /// contextual title, a spaced form of InternalName for domains, or "" when there is no
        /// BasedOn.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        public string Description
        {
            get { return this.GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// When this is set, GetLayout fills the template's image element; when it is null, the
        /// element is removed and its cell may be removed too.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference DescriptiveImage
        {
            get { return this.GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
            set { this.SetPropertyValue("DescriptiveImage", value); }
        }

        /// <summary>
        /// The default is taken from the nearest AttributesNode ancestor. This value drives both
        /// GetLabelPosition and GetInviteMessage.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get { return this.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { this.SetPropertyValue("DescriptionLayout", value); }
        }

        /// <summary>
        /// Feeds both the node icon and the "visible" property written to the layout's data
        /// element.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(true)]
        public bool Visible
        {
            get { return this.GetPropertyValue<bool>("Visible"); }
			set { this.SetPropertyValue("Visible", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get { return this.GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
        }

        /// <summary>
        /// Outside an AttributesNode, the default is true only when the grandparent is a grid.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public bool Readonly
        {
            get { return this.GetPropertyValue<bool>("Readonly"); }
			set { this.SetPropertyValue("Readonly", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [Category("Form")]
        public bool Enabled
        {
            get { return this.GetPropertyValue<bool>("Enabled"); }
			set { this.SetPropertyValue("Enabled", value); }
        }

        /// <summary>
        /// Hidden when DescriptionLayout is InviteMessage, because in that mode GetInviteMessage
        /// uses Description instead of this value.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [DefaultValue("")]
        public string InviteMessage
        {
            get { return this.GetPropertyValue<string>("InviteMessage"); }
			set { this.SetPropertyValue("InviteMessage", value); }
        }

        /// <summary>
        /// An empty value removes the LeftText textblock together with its parent element, and also
        /// drops the left text column from columnsStyle.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string LeftText
        {
            get { return this.GetPropertyValue<string>("LeftText"); }
			set { this.SetPropertyValue("LeftText", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string RightText
        {
            get { return this.GetPropertyValue<string>("RightText"); }
			set { this.SetPropertyValue("RightText", value); }
        }

        /// <summary>
        /// Written to the layout only when it is non-null, so a null Class leaves the template's
        /// class as it is.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ClassType Class
        {
            get { return this.GetPropertyValue<ClassType>("Class"); }
			set { this.SetPropertyValue("Class", value); }
        }

        /// <summary>
        /// Copied unchanged into the data element's "invisibleMode" property.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get { return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { this.SetPropertyValue("InvisibleMode", value); }
        }
        #endregion

		#region IGridVariableNode Members
		/// <summary>
		/// Explicit implementation that exposes InternalName to grid code through
		/// IGridVariableNode.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get
			{
				return (string)InternalName;
			}
		}
		#endregion

		#endregion

		#region Node Events Handlers
        /// <summary>
        /// Returns whether the designer should show the named property; any property not handled
        /// here is visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
            if (string.Equals(propertyName, "LoadFromDataProvider"))
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
                return (grid == null) ? false : grid.DataProvider != null;
			}
            else if (string.Equals(propertyName, "LoadFromAttribute"))
            {
                // BasedOn is read from the bag being edited rather than from this.BasedOn, so the
                // answer follows the pending value.
                BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute)
                {
                    return false;
                }
                BaseGridNode grid = GetParent<BaseGridNode>();
                return (grid == null) ? false : grid.DataProvider == null;
            }
			else if (String.Equals(propertyName, "InviteMessage"))
			{
				return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}

			return true;
		}

        /// <summary>
        /// Returns true and sets value when a default applies. It returns false, with value null,
        /// when the property has no default here and other resolvers are left to decide.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            if (String.Equals(propertyName, "Description"))
            {
                var basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");

                if (basedOn != null)
                {
                    if (basedOn.BasedOn == BasedOnType.Attribute)
                    {
                        // The object is assumed to be an Attribute; a key pointing at any other
                        // object type makes this cast throw.
                        Attribute attribute = (Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);
                        value = attribute.ContextualTitleProperty;
                        return true;
                    }
                    else if (basedOn.BasedOn == BasedOnType.Domain)
                    {
                        // The regex adds a space only between a lowercase letter and a following
                        // uppercase one, so "CustomerName" becomes "Customer Name" while
                        // "HTTPServer" stays unsplit.
                        value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), @"([a-z])([A-Z])", "$1 $2");
                        return true;
                    }

                    // BasedOn types other than attribute and domain give no Description default.
                    value = null;
                    return false;
                }
                else
                {
                    // With no BasedOn at all, the default is an empty string and is reported as
                    // found.
                    value = "";
                    return true;
                }
            }
            else if (string.Equals(propertyName, "Class"))
            {
                // Only a direct AttributesNode parent supplies a class default; elsewhere value
                // stays null and false is returned.
                if (this.Parent is AttributesNode)
                {
                    value = ((AttributesNode)this.Parent).DefaultAttributeClass;
                }
                return value != null;
            }
            else if (String.Equals(propertyName, "Enabled"))
			{
                if (this.Parent is AttributesNode)
                {
                    value = ((AttributesNode)this.Parent).GetDefaultAttributeEnabledValue();
                }
                else
                {
                    // Outside an AttributesNode, fields default to enabled.
                    value = true;
                }
				return true;
			}
            else if (String.Equals(propertyName, "Readonly"))
            {
                if (this.Parent is AttributesNode)
                {
                    value = ((AttributesNode)this.Parent).GetDefaultAttributeReadonlyValue();
                }
                else
                {
                    // Assumes the parent is a BaseDesignerNode; a variable whose parent sits
                    // directly in a grid defaults to read-only.
                    value = ((BaseDesignerNode)this.Parent).Parent is BaseGridNode;
                }
                return true;
            }
            else if (string.Equals(propertyName, "DescriptionLayout"))
            {
                // Unlike Class, Enabled and Readonly, which check only the direct parent, this
                // looks for an AttributesNode through GetParent.
                AttributesNode attributesNode = GetParent<AttributesNode>();
                if (attributesNode != null)
                {
                    value = attributesNode.DescriptionsLayout;
                }
                return value != null;
            }

            value = null;
            return false;
        }
		#endregion

		#region Public Methods
		/// <summary>
		/// Builds this field's layout XML from the "FieldDefinitionTable" template found anywhere
		/// under layoutRoot. It throws when that template is missing.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
            XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
            if (tableNode == null)
                throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

            // Importing with deep set to true copies the whole subtree into a new document, so the
            // edits below never change the template inside layoutRoot.
            XmlNode layout = new XmlDocument().ImportNode(tableNode, true);

            UpdateSideTextContent(layout, "LeftText", this.LeftText, GetControlNameFromId("LeftText"));
            UpdateSideTextContent(layout, "RightText", this.RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(layout);
            UpdateDescriptiveImage(layout);
            UpdateColumnsProperty(layout);
            // The copy is renamed last, so the returned table carries this node's FieldContainer
            // control name instead of the template's name.
            SDLayoutHelper.SetProperty(layout, "controlName", GetControlNameFromId("FieldContainer"));

            return layout.OuterXml;
		}
		#endregion

		#region Private Methods
        /// <summary>
        /// Keeps only the columnsStyle entries for the columns actually used. The template's
        /// entries are expected in the order image, left text, control, right text, so at least
        /// four are needed whenever the attribute exists. For example, with "a;b;c;d", no image on
        /// any sibling, an empty LeftText and RightText "kg", the result is "c;d".
        /// </summary>
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            const int leftImageColumn = 0;
            const int leftTextColumn = 1;
            const int controlColumn = 2;
            const int rightTextColumn = 3;

            if (tableNode.Attributes["columnsStyle"] == null)
            {
                return;
            }

            string columns = tableNode.Attributes["columnsStyle"].Value;
            string[] columnsSplitted = columns.Split(new[] { ';' });

            List<string> columnsStyleListWithChangesIncluded = new List<string>();

            // Left Image
            if (this.AnySiblingContainsImage())
            {
                columnsStyleListWithChangesIncluded.Add(columnsSplitted[leftImageColumn]);
            }

            // Add left text part of control.
            if (!string.IsNullOrEmpty(this.LeftText))
            {
                columnsStyleListWithChangesIncluded.Add(columnsSplitted[leftTextColumn]);
            }

            columnsStyleListWithChangesIncluded.Add(columnsSplitted[controlColumn]);

            // Add right text part of control.
            if (!string.IsNullOrEmpty(this.RightText))
            {
                columnsStyleListWithChangesIncluded.Add(columnsSplitted[rightTextColumn]);
            }

            string columnStyleUpdated = string.Join(";", columnsStyleListWithChangesIncluded.ToArray<string>());
            tableNode.Attributes["columnsStyle"].Value = columnStyleUpdated;
        }

        /// <summary>
        /// With an image set, the template must contain the DescriptiveImage element or an
        /// exception is thrown. Without one, the element is removed, and its parent is removed as
        /// well unless some sibling has an image, which keeps the empty cell and matches the column
        /// logic in UpdateColumnsProperty.
        /// </summary>
        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            XmlNode descriptiveImageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

            if (DescriptiveImage != null)
            {
                if (descriptiveImageNode == null)
                {
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
                }
                SDLayoutHelper.SetProperty(descriptiveImageNode, "image", this.DescriptiveImage);
                SDLayoutHelper.SetProperty(descriptiveImageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
            }
            else if (descriptiveImageNode != null)
            {
                XmlNode descriptiveImageParentNode = descriptiveImageNode.ParentNode;
                descriptiveImageParentNode.RemoveChild(descriptiveImageNode);

                if (this.AnySiblingContainsImage())
                {
                    return;
                }

                descriptiveImageParentNode.ParentNode.RemoveChild(descriptiveImageParentNode);
            }
        }

		/// <summary>
		/// Checks every child of the parent that implements IDescriptiveImageNode, so sibling
		/// variables and other image-capable nodes all count.
		/// </summary>
		private bool AnySiblingContainsImage()
		{
			return ((BaseDesignerNode)this.Parent).Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		/// <summary>
		/// Collects every data property into a dictionary first and then applies them. The
		/// template's data element is found by its placeholder "&amp;Variable", and the "attribute"
		/// entry replaces that placeholder with the real variable name.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();

            // Control info properties are gathered before the field's own properties are added to
            // the same dictionary.
            this.AddControlInfoToProperties(props);

			// ATTRIBUTE/VARIABLE NAME
			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + GetVariableNameFromId("Variable"));

			// LABEL POSITION
			SDLayoutHelper.SetProperty(ref props, "labelPosition", this.GetLabelPosition());

			// The caption is always Description; whether it is shown, and where, is decided by
			// labelPosition.
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);

			// READONLY
			SDLayoutHelper.SetProperty(ref props, "readonly", this.Readonly);

			// CLASS
            if (this.Class != null)
            {
                SDLayoutHelper.SetProperty(ref props, "class", this.Class);
            }

            // VISIBLE
            SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);

            // INVISIBLE MODE
            SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);

			// ENABLE
			SDLayoutHelper.SetProperty(ref props, "enabled", this.Enabled);

            // INVITE MESSAGE.
            SDLayoutHelper.SetProperty(ref props, "inviteMessage", this.GetInviteMessage());

			// The lookup matches the template's placeholder value, so a template without a
			// "&Variable" data element makes the whole layout fail.
			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (dataNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			foreach (KeyValuePair<string, object> prop in props)
			{
				SDLayoutHelper.SetProperty(dataNode, prop.Key, prop.Value);
			}	
		}

        /// <summary>
        /// A ControlInfoNode child is optional; without one, no control info properties are added.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
            if (controlInfoNode != null)
            {
                controlInfoNode.SetControlInfoProperties(props);
            }
        }

        /// <summary>
        /// Fills or removes one side textblock. Empty content removes the textblock together with
        /// its parent element if the textblock is present. Non-empty content requires the textblock
        /// to exist, otherwise an exception is thrown.
        /// </summary>
        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]",textblockControlName));

			if (string.IsNullOrEmpty(content))
			{
				if (textNode != null)
				{
					XmlNode parentNode = textNode.ParentNode;
					parentNode.RemoveChild(textNode);
					parentNode.ParentNode.RemoveChild(parentNode);
				}
			}
			else
			{
				if (textNode == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}
				SDLayoutHelper.SetProperty(textNode, "caption", content);
                SDLayoutHelper.SetProperty(textNode, "controlName", controlName);
			}
		}

        /// <summary>
        /// In InviteMessage layout, the description itself becomes the invite text and the
        /// InviteMessage property is ignored.
        /// </summary>
        private string GetInviteMessage()
        {
            return this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? this.Description : this.InviteMessage;
        }

        private LabelPositionEnum GetLabelPosition()
        {
            switch (this.DescriptionLayout)
            {
                // InviteMessage maps to no label because the description is already shown as the
                // field's invite text.
                case DescriptionLayoutEnum.None:
                case DescriptionLayoutEnum.InviteMessage:
                    {
                        return LabelPositionEnum.None;
                    }
                case DescriptionLayoutEnum.Bottom:
                    {
                        return LabelPositionEnum.Bottom;
                    }
                case DescriptionLayoutEnum.Left:
                    {
                        return LabelPositionEnum.Left;
                    }
                case DescriptionLayoutEnum.Right:
                    {
                        return LabelPositionEnum.Right;
                    }
                case DescriptionLayoutEnum.Top:
                    {
                        return LabelPositionEnum.Top;
                    }
                case DescriptionLayoutEnum.PlatformDefault:
                    {
                        return LabelPositionEnum.PlatformDefault;
                    }
                // Any layout value outside the listed ones is reported with the node's
                // InternalName instead of being mapped silently.
                default:
                    {
                        throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
                    }
            }
        }
        #endregion

        #region IVariablesGeneratorGenerator
        /// <summary>
        /// Yields exactly one variable for the "Variable" id. Any BasedOn type other than Domain is
        /// treated as an attribute, and the "as" casts leave the base reference null when the
        /// object has a different type.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable variable = new Variable(varPart);
            if (this.BasedOn.BasedOn == BasedOnType.Domain)
            {
                variable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
            }
            else
            {
                variable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
            }
            yield return new FormVariable(variable,"Variable");
        }
        #endregion

        #region VariableNode Grid Initialization
        /// <summary>
        /// Returns the assignment lines that load this variable in a grid, or an empty string when
        /// none apply. In the default grid type with variable Price based on attribute
        /// ProductPrice, it writes "&amp;Price = ProductPrice". In a data provider grid with item
        /// variable Item, it writes "&amp;Price = &amp;Item.Price", because {0} is used as both the
        /// variable name and the member name.
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();

            if (GridType == default(GridType_Enum))
            {
                if ((this.BasedOn.BasedOn == BasedOnType.Attribute) && this.LoadFromAttribute)
                {
					KBObjectReference attributeReference = new KBObjectReference(this.BasedOn.ObjKey);
					builder.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("Variable"), attributeReference.GetName(FormDesignerPart.Model)));
                }
            }
            else if (GridType == GridType_Enum.DataProviderGrid)
            {
                if (this.LoadFromDataProvider)
                {
                    builder.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
                }
            }
            return builder.ToString();
        }
        #endregion

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19986;
        }
	}
}
