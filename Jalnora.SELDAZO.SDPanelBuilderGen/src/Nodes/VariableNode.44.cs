/*
 * Models one variable field in a designer tree and turns it into layout XML, variable definitions
 * and grid load code. Each property is read from and written to the node's property bag by name.
 * The designer asks IsVisibleProperty which properties to show and GetDefaultValue for values the
 * user has not set. GetLayout copies the "FieldDefinitionTable" template and fills it with the
 * text, field and image settings. GetVariables and InitializeGridVariable use BasedOn to type the
 * backing variable and to write the statement that loads it in a grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.ComponentModel;
using LanviRa.Utils.ExtensionMethod;
using System.Text.RegularExpressions;
using Artech.Common.Helpers.Language;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids in these ControlDef and VariableDef entries are the ones passed below to
	/// GetControlNameFromId and GetVariableNameFromId. Each name pattern is built from
	/// {InternalName}.
	/// </summary>
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true,
			InternalNameDescription = "Name", CaptionProperties = "InternalName",
			ImageProperties = "NoSkip:Visible:Required")]
	[ControlDef("LeftText", ControlType_Enum.Table, ControlVisibilityType_Enum.Optional, "LeftText_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.Table, ControlVisibilityType_Enum.Optional, "RightText_{InternalName}", false)]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
	[ControlDef("Variable", ControlType_Enum.Table, ControlVisibilityType_Enum.Optional, "Var_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Table, ControlVisibilityType_Enum.Optional, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("FieldContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Optional, "FieldContainer_{InternalName}", false)]
	[VariableDef("Variable", VariableVisibilityType_Enum.Optional, "{InternalName}", true)]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			get
			{
				// The icon depends only on Visible and NoSkip here. The other two flags are passed
				// as fixed false values.
				return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false);
			}
		}

		public override string InternalCaption
		{
			get
			{
                // Falls back to the base caption while the node still has no internal name.
                if (String.IsNullOrEmpty(base.InternalName))
                    return base.InternalCaption;
                return this.InternalName;
			}
		}

		public override string CandidateInternalName
		{
			get
			{
				// A candidate name that has already been set wins. Otherwise an attribute-based
				// variable takes its attribute's name. Domain-based or unset references use the
				// base candidate.
				if (!String.IsNullOrEmpty(_candidateInternalName))
					return base.CandidateInternalName;

				if (BasedOn != null && BasedOn.BasedOn == BasedOnType.AttributeBasedOn)
					return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey).Name;
				return base.CandidateInternalName;
			}
		}

		/// <summary>
		/// Marked NotNull because GetVariables and InitializeGridVariable read BasedOn.BasedOn
		/// without checking it first.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}


		/// <summary>
		/// Visibility is checked again when the parent changes or BasedOn changes.
		/// IsVisibleProperty shows it only for attribute-based variables in a grid that has no data
		/// provider.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		/// <summary>
		/// The default is resolved again when InternalName, the parent or BasedOn changes.
		/// GetDefaultValue computes it.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}


		/// <summary>
		/// The default comes from the enclosing AttributesNode, as computed in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// Resolved again when nodes are added or removed, because the default depends on the
		/// parent and grandparent.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Form")]
		public bool Enabled
		{
			get { return GetPropertyValue<bool>("Enabled"); }
			set { SetPropertyValue("Enabled", value); }
		}

		/// <summary>
		/// Hidden while DescriptionLayout is InviteMessage, because in that case Description is
		/// used as the invite message.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[Category("Form")]
		[DefaultValue("")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		[NodePropertyDefinition]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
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

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // This is the grid the node sits in, or null outside a grid. Each grid-related rule
            // below depends on it.
            BaseGridNode grid = GetParent<BaseGridNode>();
            switch (propertyName)
            {
                case "LoadFromDataProvider":
                    // Shown only when the node is inside a grid that has a data provider.
                    if (grid != null)
                        return grid.DataProvider != null;
                    return false;
                case "LoadFromAttribute":
                    // Reads BasedOn from the bag being edited rather than from this node, so the
                    // answer reflects the pending value.
                    BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                    if (basedOn != null && basedOn.BasedOn == BasedOnType.AttributeBasedOn)
                        return grid != null && grid.DataProvider == null;
                    return false;
                case "InviteMessage":
                    return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
                default:
                    return true;
            }

        }

		/// <summary>
		/// Returns true when it supplies a default in value. Returns false to say this node has no
		/// default for that property.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Description":
					{
						BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
						if (basedOnRef == null)
						{
							// With nothing to base on, the description defaults to an empty string
							// instead of having no default.
							value = "";
							return true;
						}
						if (basedOnRef.BasedOn == BasedOnType.AttributeBasedOn)
						{
							Jalnora.Genexus.Common.Objects.Attribute basedOnObj = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, basedOnRef.ObjKey);
							// An attribute-based variable takes the attribute's contextual title
							// as its label.
							value = basedOnObj.ContextualTitleProperty;
							return true;
						}
						if (basedOnRef.BasedOn == BasedOnType.DomainBasedOn)
						{
							// The regex puts a space only where a lowercase letter is followed by
							// an uppercase one. If singularizing gives "CustomerAddress", the
							// result is "Customer Address". "HTTPCode" has no
							// lowercase-then-uppercase pair, so it stays unchanged.
							value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
							return true;
						}
					}
					// Any other BasedOn kind gives no default description.
					return false;
				case "DescriptionLayout":
                    {
                        AttributesNode attributesNode = this.GetParent<AttributesNode>();
                        // When no AttributesNode is found, value stays null and the method reports
                        // no default.
                        if (attributesNode != null)
                            value = attributesNode.DescriptionsLayout;
                    }
                    return value != null;
				case "Readonly":
					// A direct AttributesNode parent decides. Otherwise the variable is read-only
					// when its grandparent is a grid.
					if (Parent is AttributesNode)
					{
						value = ((AttributesNode)Parent).GetDefaultAttributeReadonlyValue();
						return true;
					}
					else
					{
						value = Parent.Parent is BaseGridNode;
						return true;
					}
				case "Enabled":
					if (Parent is AttributesNode)
					{
						// Only a direct AttributesNode parent overrides Enabled. Every other
						// placement defaults to enabled.
						value = (bool)((AttributesNode)Parent).GetDefaultAttributeEnabledValue();
						return true;
					}
					else
					{
						value = true;
						return true;
					}
				case "Class":
					if (Parent is AttributesNode)
					{
						// The default is taken only from a direct AttributesNode parent, and a
						// null class means no default.
						value = ((AttributesNode)Parent).DefaultAttributeClass;
					}
					return value != null;
                default:
					value = null;
					return false;
			}

		}

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The template table must exist in the layout, or generation stops with a designer
            // exception.
            XmlNode node = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
            if(node == null){
                throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
            }
            // Importing into a new document edits a copy, so layoutRoot keeps the template for
            // later calls.
            XmlNode tableNode = new XmlDocument().ImportNode(node, true);
            // Side texts and the image are trimmed before columnsStyle is rewritten. The columns
            // must line up with the cells that are left.
            UpdateSideTextContent(tableNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
            UpdateSideTextContent(tableNode, "RightText", RightText, GetControlNameFromId("RightText"));
            UpdateFieldContent(tableNode);
            UpdateDescriptiveImage(tableNode);
            UpdateColumnsProperty(tableNode);
            // The root table is renamed last, after its inner controls have been filled in.
            SDLayoutHelper.SetProperty(tableNode, "controlName", GetControlNameFromId("FieldContainer"));
            return tableNode.OuterXml;
        }

		private void UpdateColumnsProperty(XmlNode tableNode)
		{
            // columnsStyle is read as four entries in this order: image, left text, field, right
            // text. Each optional entry is kept only when its cell survives. For example,
            // "10%;20%;50%;20%" with no image on any sibling, an empty LeftText and a RightText of
            // "kg" becomes "50%;20%".
            if(tableNode.Attributes["columnsStyle"] != null)
            {
                string[] columnsStyle = tableNode.Attributes["columnsStyle"].Value.Split(';');
                List<string> newPropertyValues = new List<string>();
                // The image column is kept on the same condition that UpdateDescriptiveImage uses
                // to keep the image cell.
                if (AnySiblingContainsImage())
                    newPropertyValues.Add(columnsStyle[0]);

                if (!string.IsNullOrEmpty(LeftText))
                    newPropertyValues.Add(columnsStyle[1]);

                newPropertyValues.Add(columnsStyle[2]);

                if (!string.IsNullOrEmpty(RightText))
                    newPropertyValues.Add(columnsStyle[3]);

                string newPropertyValue = string.Join(";", newPropertyValues.ToArray());
                tableNode.Attributes["columnsStyle"].Value = newPropertyValue;
            }
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
            // The template's image element is found by its fixed control name "DescriptiveImage".
            XmlNode imgNode = tableNode.SelectSingleNode(String.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
            // Existing image, remove it.
            if (DescriptiveImage == null)
            {
                if (imgNode != null)
                {
                    XmlNode parentCell = imgNode.ParentNode;
                    parentCell.RemoveChild(imgNode);
                    // The now-empty cell stays while any sibling shows an image, so the field
                    // lines up with siblings that have one. This node has no image at this point,
                    // so only siblings decide.
                    if (!AnySiblingContainsImage())
                        parentCell.ParentNode.RemoveChild(parentCell);
                }
                return;
            }
            // Once an image is set, the template must contain the image element.
            if (imgNode == null)
            {
                throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
            }
            SDLayoutHelper.SetProperty(imgNode, "image", DescriptiveImage);
            SDLayoutHelper.SetProperty(imgNode, "controlName", GetControlNameFromId("DescriptiveImage"));
        }

        private bool AnySiblingContainsImage()
        {
            // Parent.Children also includes this node itself. Only children that implement
            // IDescriptiveImageNode are considered.
            return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
        }


        private void UpdateFieldContent(XmlNode tableNode)
        {
            // The template marks the field with a data element whose attribute is "&Variable".
            // That element is found and rewritten for this variable.
            XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
            if (dataNode == null)
            {
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);
            }

            Dictionary<string, object> dataProperties = new Dictionary<string, object>();
            // Entries from the ControlInfoNode child, if there is one, go into the dictionary
            // first. The node's own values are set after them.
            AddControlInfoToProperties(dataProperties);
            // The data element is bound to this node's variable, with the "&" prefix used for
            // variable references.
            SDLayoutHelper.SetProperty(ref dataProperties, "attribute", "&" + GetVariableNameFromId("Variable"));
            // A null Class leaves any class already in the template unchanged.
            if (Class != null)
                SDLayoutHelper.SetProperty(ref dataProperties, "class", Class);
            SDLayoutHelper.SetProperty(ref dataProperties, "inviteMessage", GetInviteMessage());
            SDLayoutHelper.SetProperty(ref dataProperties, "labelCaption", Description);
            SDLayoutHelper.SetProperty(ref dataProperties, "labelPosition", GetLabelPosition());
            SDLayoutHelper.SetProperty(ref dataProperties, "readonly", Readonly);
            SDLayoutHelper.SetProperty(ref dataProperties, "enabled", Enabled);
            SDLayoutHelper.SetProperty(ref dataProperties, "visible", Visible);
            SDLayoutHelper.SetProperty(ref dataProperties, "invisibleMode", InvisibleMode);

            // All collected properties are written to the data element in one pass.
            foreach (KeyValuePair<string, object> pair in dataProperties)
            {
                SDLayoutHelper.SetProperty(dataNode, pair.Key, pair.Value);
            }
        }

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode node = this.GetChildByType<ControlInfoNode>();
			if (node != null)
				node.SetControlInfoProperties(props);
		}

        /// <summary>
        /// Updates a specific text block node inside a layout table (<control type="table">). The text
        /// will be updated with {content}, but if no content is specified, the node and its cell are
        /// removed from the tableNode's XML.
        /// </summary>
        /// <param name="tableNode">A layout XML's node of type table</param>
        /// <param name="textblockControlName">The text block to be updated. For instance, "LeftText",
        /// "RightText", etc.</param>
        /// <param name="content">The text to be set on the block</param>
        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
        {
            XmlNode node = tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

            // When the content is empty the whole cell is removed. This matches
            // UpdateColumnsProperty dropping that column's entry.
            if (string.IsNullOrEmpty(content))
            {
                if (node != null)
                {
                    XmlNode parentCell = node.ParentNode;
                    parentCell.RemoveChild(node);
                    parentCell.ParentNode.RemoveChild(parentCell);
                }
            }
            else
            {
                if (node == null)
                {
                    throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTextblockWithControlNameExists, textblockControlName));
                }
                // controlName renames the text block to this node's own control name.
                SDLayoutHelper.SetProperty(node, "caption", content);
                SDLayoutHelper.SetProperty(node, "controlName", controlName);
            }
        }

		private string GetInviteMessage()
		{
			// With the InviteMessage layout, the description becomes the placeholder text and the
			// InviteMessage property is ignored.
			return (this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage) ? Description : InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// InviteMessage maps to no label because the description is already shown inside the
			// field. An unmapped value raises a designer exception.
			switch(DescriptionLayout)
			{
				case DescriptionLayoutEnum.Bottom:
					return LabelPositionEnum.Bottom;
				case DescriptionLayoutEnum.Left:
					return LabelPositionEnum.Left;
				case DescriptionLayoutEnum.Right:
					return LabelPositionEnum.Right;
				case DescriptionLayoutEnum.Top:
					return LabelPositionEnum.Top;
				case DescriptionLayoutEnum.InviteMessage:
				case DescriptionLayoutEnum.None:
					return LabelPositionEnum.None;
				case DescriptionLayoutEnum.PlatformDefault:
					return LabelPositionEnum.PlatformDefault;
				default:
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));

			}
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			{
				// Being an iterator, this body runs only when the result is enumerated. It always
				// yields exactly one variable.
				Variable variable = new Variable(varPart);

				// Any reference that is not domain-based is treated as attribute-based. The "as"
				// casts leave the base unset when the object has another type.
				if (BasedOn.BasedOn == BasedOnType.DomainBasedOn)
				{
					variable.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Genexus.Common.Objects.Domain;
				}
				else
				{
					variable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Genexus.Common.Objects.Attribute;
				}
				yield return new FormVariable(variable, "Variable");
			}
		}

		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder sb = new StringBuilder();
			// Only these two grid kinds produce code. For any other kind the result is an empty
			// string.
			if (GridType == GridType_Enum.AutoNumberGrid)
			{
				if (BasedOn.BasedOn == BasedOnType.AttributeBasedOn && LoadFromAttribute == true)
				{
					KBObjectReference kbRef = new KBObjectReference(BasedOn.ObjKey);
					// If the variable is named CustomerName and is based on attribute
					// CustomerName, this appends "&CustomerName = CustomerName".
					sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("Variable"), kbRef.GetName(FormDesignerPart.Model))); 
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid && LoadFromDataProvider == true)
			{
				// The variable is loaded from the matching member of the grid's data provider
				// item. If the item variable is named Item, the line is "&CustomerName =
				// &Item.CustomerName".
				sb.AppendLine(String.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem"))); 
			}
			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19986;
		}

		string IGridVariableNode.InternalName
		{
			// The grid interface reads the base internal name directly.
			get { return base.InternalName; }
		}
	}
}
