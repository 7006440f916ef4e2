/*
 * Models one attribute field of a designer panel and turns it into an XML layout fragment. Its
 * settings live in the node's property bag under their own names, and missing values fall back
 * through GetDefaultValue to the referenced attribute or to an AttributesNode parent. GetLayout
 * deep-copies the "FieldDefinitionTable" template into a new document, then fills or deletes the
 * side-text and image cells and writes the node's settings onto the "&Variable" data element.
 * UpdateColumnsProperty then trims columnsStyle using the same conditions that decided which cells
 * were removed, so the column list and the remaining cells stay in step.
 */
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.UI.Framework.Utils;
using Jalnora.SELDAZO.SDPanelBuilderGen.Layouts;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Architecture.BL.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Actions;
using Jalnora.Architecture.UI.Framework.Finders;
using Jalnora.Architecture.UI.Framework.Actions;
using Jalnora.Architecture.UI.Framework.Extensions;
using LanviRa.Resources;
using Jalnora.Architecture.Common.Objects;
using System.Xml;
using System.ComponentModel;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(Icons))]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[ControlDef("FieldContainer", ControlType_Enum.Panel, ControlVisibilityType_Enum.VisibleWithoutData, "FieldContainer_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.GroupBox, ControlVisibilityType_Enum.VisibleWithoutData, "RightText_{InternalName}", false)]
	[ControlDef("Attribute", ControlType_Enum.Variable, ControlVisibilityType_Enum.VisibleWithoutData, "Att_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Image, ControlVisibilityType_Enum.VisibleWithoutData, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.GroupBox, ControlVisibilityType_Enum.VisibleWithoutData, "LeftText_{InternalName}", false)]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, INoSkip, ISDLayoutGenerator, IGridAttributeNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			get
			{
				// The icon depends only on the Visible and NoSkip flags, because the first and
				// last arguments are constants.
				return IconHelper.GetIconNameFromProperties(true, this.Visible, this.NoSkip, false);
			}
		}
		
		public override string InternalCaption
		{
			get
			{
				// Shows the referenced attribute's name once one is set and falls back to the base
				// caption otherwise.
				if (this.Attribute != null)
                {
					return this.Attribute.GetName(this.FormDesignerPart.Model);
				}
				return base.InternalCaption;
			}
		}

		/// <summary>
		/// UpdateFieldContent calls GetName on this reference without a null check, so GetLayout
		/// needs it to be set.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference Attribute
		{
			get
			{
				return base.GetPropertyValue<KBObjectReference>("Attribute");
			}
			set
			{
				base.SetPropertyValue("Attribute", value);
			}
		}

		/// <summary>
		/// When no value is stored, GetDefaultValue supplies the referenced attribute's contextual
		/// title.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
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

		/// <summary>
		/// When this is null, GetLayout removes the image control. Sibling nodes read this value
		/// through IDescriptiveImageNode to decide whether the image column is kept.
		/// </summary>
		[NodePropertyDefinition()]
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

		/// <summary>
		/// The default comes from the DescriptionsLayout of the AttributesNode found by GetParent.
		/// </summary>
		[NodePropertyDefinition()]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver()]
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

		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[Category("Form")]
		public bool Visible
		{
			get
			{
				return this.GetPropertyValue<bool>("Visible");
			}
			set
			{
				this.SetPropertyValue("Visible", value);
			}
		}
		
		[NodePropertyDefinition()]
		[DefaultValue(false)]
		[Category("Form")]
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

		/// <summary>
		/// IsVisibleProperty hides this property in the InviteMessage layout, because
		/// GetInviteMessage then uses Description instead.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver ("DescriptionLayout")]
		[DefaultValue("")]
		[Category("Form")]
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

		/// <summary>
		/// A null or empty value removes the left textblock, its cell and its column from the
		/// generated layout.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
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

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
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

		/// <summary>
		/// The default is the direct parent's DefaultAttributeClass, and no default is given when
		/// that class is null.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType Class
		{
			get
			{
				return base.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("Class");
			}
			set
			{
				this.SetPropertyValue("Class", value);
			}
		}
	
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get
			{
				return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}
			set
			{
				this.SetPropertyValue("InvisibleMode", value);
			}
		}

		/// <summary>
		/// Returns true only when a non-null value was produced. Class looks only at the direct
		/// Parent, while DescriptionLayout asks GetParent for an AttributesNode.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			AttributesNode attParent;
			switch (propertyName)
			{
				case "Description":
					// This is null when no reference is set or when the referenced object is not
					// an Attribute, and in that case no default is given.
					Attribute att = GetAttribute();
					if (att != null)
					{
						value = att.ContextualTitleProperty;
						return true;
					}
					value = null;
					break;
				case "Class":
					attParent = this.Parent as AttributesNode;
					if (attParent != null)
					{
						value = attParent.DefaultAttributeClass;
						return value != null;
					}
					value = null;
					break;
				case "DescriptionLayout":
					attParent = base.GetParent<AttributesNode>();
					if (attParent != null)
					{
						value = attParent.DescriptionsLayout;
						return true;
					}
					value = null;
					break;
				default:
					value = null;
					break;
			}
			// Property names without a case end up here with a null value and return false.
			return value != null;
		}

		//Visibility
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every other property, and InviteMessage under any other layout, stays visible.
			if (propertyName == "InviteMessage")
            {
				if (this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
					return false;
			}
			return true;

		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// A layout root without the template table cannot produce a field, so this throws
			// instead of returning partial XML.
			XmlNode templateTable = layoutRoot.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", "FieldDefinitionTable"));
			if (templateTable == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}
			// ImportNode makes a deep copy owned by a new document, so the removals and edits
			// below leave the template in layoutRoot unchanged for later calls.
			XmlDocument doc = new XmlDocument();
			XmlNode fieldTable = doc.ImportNode(templateTable, true);
			
			// Each side cell is deleted when its text is empty, and it must exist in the template
			// when its text is set.
			UpdateSideTextContent(fieldTable, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(fieldTable, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(fieldTable);
			UpdateDescriptiveImage(fieldTable);
			// Runs after the cell edits but decides the columns from the same properties, not by
			// inspecting the XML.
			UpdateColumnsProperty(fieldTable);
			SDLayoutHelper.SetProperty(fieldTable, "controlName", GetControlNameFromId("FieldContainer"));
						
			return fieldTable.OuterXml;
		}

        /// <summary>
        /// Assumes columnsStyle lists at least four entries in the order image, left text, data,
        /// right text. For "a;b;c;d" with LeftText "Name", an empty RightText and no images, the
        /// result is "b;c".
        /// </summary>
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
			if (tableNode.Attributes["columnsStyle"] == null)
			{
				return;
			}
			string[] columns = tableNode.Attributes["columnsStyle"].Value.Split(';');
			var list = new List<string>();

			// The image column stays when any sibling has an image, because UpdateDescriptiveImage
			// then keeps this node's image cell, even if that cell is empty.
			if (AnySiblingContainsImage())
            {
				list.Add(columns[0]);
			}
			if (!string.IsNullOrEmpty(LeftText))
			{
				list.Add(columns[1]); //LeftTextContent
			}
			list.Add(columns[2]); //Data
			if (!string.IsNullOrEmpty(RightText))
            {
				list.Add(columns[3]); //RightTextContent
			}
			string newColumns = string.Join(";", list.ToArray());
			tableNode.Attributes["columnsStyle"].Value = newColumns;
        }

        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
			// A set image requires the template control, while an unset image removes the control
			// if it exists.
			XmlNode controlNode = tableNode.SelectSingleNode(string.Format(@".//image[@controlName=""{0}""]", "DescriptiveImage"));
			if (DescriptiveImage != null)
            {
				if (controlNode == null)
                {
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}
				SDLayoutHelper.SetProperty(controlNode, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(controlNode, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else 
			{
				if (controlNode != null)
				{
					XmlNode parentNode = controlNode.ParentNode;
					parentNode.RemoveChild(controlNode);
					// The enclosing cell is removed only when no sibling shows an image, which
					// mirrors the image-column rule in UpdateColumnsProperty.
					if (!AnySiblingContainsImage())
					{
						parentNode.ParentNode.RemoveChild(parentNode);
					}
				}
			}
        }

		private void AddControlInfoToProperties(Dictionary<string,object> props)
        {
			// Control settings from an optional ControlInfoNode child go into the same dictionary
			// before the node's own settings are added.
			ControlInfoNode ciNode = base.GetChildByType<ControlInfoNode>();
			if (ciNode != null)
            {
				ciNode.SetControlInfoProperties(props);
            }
        }

		/// <summary>
		/// Collects the field settings into a dictionary and then writes every entry onto the
		/// template's data element. The field is always marked read-only, and class is written only
		/// when one is set.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string,object> properties;
			
			properties = new Dictionary<string, object>();	
			AddControlInfoToProperties(properties);

			SDLayoutHelper.SetProperty(ref properties, "attribute", Attribute.GetName(FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref properties, "labelPosition", this.GetLabelPosition());
            SDLayoutHelper.SetProperty(ref properties, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref properties, "readonly", true);
			if (this.Class != null)
				SDLayoutHelper.SetProperty(ref properties, "class", this.Class);
			SDLayoutHelper.SetProperty(ref properties, "visible", this.Visible);
            SDLayoutHelper.SetProperty(ref properties, "invisibleMode", this.InvisibleMode);
			SDLayoutHelper.SetProperty(ref properties, "inviteMessage", this.GetInviteMessage());
			
			// The template marks its field with the placeholder attribute "&Variable". The loop
			// below overwrites that placeholder with the real attribute name.
			XmlNode templateNode = tableNode.SelectSingleNode(@".//data[@attribute=""&Variable""]");
			if (templateNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}
			foreach (KeyValuePair<string, object> current in properties)
			{
				SDLayoutHelper.SetProperty(templateNode, current.Key, current.Value);
			}
		}

		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
        {
			XmlNode controlNode = tableNode.SelectSingleNode(string.Format(@".//textblock[@controlName=""{0}""]", textblockControlName));
			if (string.IsNullOrEmpty(content))
			{
				if (controlNode != null)
				{
					// Removes both the textblock and its enclosing cell (the textblock's parent),
					// so the row keeps no empty left or right cell.
					XmlNode parentNode = controlNode.ParentNode;
					parentNode.RemoveChild(controlNode);
					parentNode.ParentNode.RemoveChild(parentNode);
				}
			}
			else
			{
				if (controlNode == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}
				SDLayoutHelper.SetProperty(controlNode, "caption", content);	
				SDLayoutHelper.SetProperty(controlNode, "controlName", controlName);
			}
		}

		/// <summary>
		/// In the InviteMessage layout the description becomes the invite text, and
		/// GetLabelPosition returns None, so the description is not shown a second time as a label.
		/// </summary>
		private string GetInviteMessage()
        {
            if (this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
                return this.Description;
			else
				return this.InviteMessage;
        }

		/// <summary>
		/// Maps DescriptionLayout to a label position. An empty Description always gives None, and
		/// a layout value without a case throws with the node's internal name.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
			if (string.IsNullOrEmpty(Description))
				return LabelPositionEnum.None;
			DescriptionLayoutEnum layout = this.DescriptionLayout;
			switch (layout)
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
			}
			throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
		}

		/// <summary>
		/// Parent.Children includes this node, so the node's own image counts as well. Children
		/// that do not implement IDescriptiveImageNode are ignored.
		/// </summary>
		private bool AnySiblingContainsImage()
        {
			return this.Parent.Children.Where(a =>a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		/// <summary>
		/// Resolves the reference against the designer part's model and returns null when the
		/// resolved object is not an Attribute.
		/// </summary>
		private Attribute GetAttribute()
		{
			if (this.Attribute != null)
			{
				KBObject att = this.Attribute.GetKBObject(this.FormDesignerPart.Model);
				return att as Attribute;
			}
			return null;
		}

		public override int GetHelpPageId()
		{
			return 19988;
		}
	}
}
