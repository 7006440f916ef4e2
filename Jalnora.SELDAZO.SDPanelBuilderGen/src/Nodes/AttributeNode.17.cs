/*
 * Binds one knowledge-base attribute to a field in a panel layout and produces that field's layout
 * XML. Each property is read and written through GetPropertyValue and SetPropertyValue.
 * GetDefaultValue fills Description, Class and DescriptionLayout from the referenced attribute or
 * the parent AttributesNode, and IsVisibleProperty hides InviteMessage when the description
 * already serves as the invite message. GetLayout deep-copies the template table named
 * FieldDefinitionTable and fills or removes its side text, field data and descriptive image cells.
 * It then trims columnsStyle to match the cells kept, using the same LeftText, RightText and
 * sibling-image tests, and renames the container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Storage;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Errors;
using Artech.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Of the control ids declared here, GetLayout resolves LeftText, RightText, DescriptiveImage
	/// and FieldContainer through GetControlNameFromId to name the controls it writes.
	/// </summary>
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Dynamic, "RightText_{InternalName}", false)]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(Icons))]
	[ControlDef("Attribute", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Dynamic, "Att_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Dynamic, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("FieldContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Dynamic, "FieldContainer_{InternalName}", false)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Dynamic, "LeftText_{InternalName}", false)]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			get
			{
				// The tree icon reflects only the Visible and NoSkip flags.
				return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
			}
		}

		public override string InternalCaption
		{

			get
			{
				// With no attribute reference set, the caption falls back to the base node's
				// caption.
				if (Attribute == null)
				{
					return base.InternalCaption;
				}
				return this.Attribute.GetName(base.FormDesignerPart.Model);
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get
			{
				return this.GetPropertyValue<KBObjectReference>("Attribute");
			}
			set
			{
				this.SetPropertyValue("Attribute", value);
			}
		}

		/// <summary>
		/// When no value is set, GetDefaultValue takes the default from the referenced attribute's
		/// contextual title.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		[NodePropertyDefinition]
		public string Description
		{
			get
			{
				return this.GetPropertyValue<string>("Description");
			}
			set
			{
				this.SetPropertyValue("Description", value);
			}
		}

		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[NodePropertyDefinition]
		public KBObjectReference DescriptiveImage
		{
			get
			{
				return this.GetPropertyValue<KBObjectReference>("DescriptiveImage");
			}
			set
			{
				this.SetPropertyValue("DescriptiveImage", value);
			}
		}

		[BaseDesignerNodeDefaultValueResolver(null)]
		[NodePropertyDefinition]
		[Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get
			{
				return this.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout");
			}
			set
			{
				this.SetPropertyValue("DescriptionLayout", value);
			}
		}

		/// <summary>
		/// Written to the field data together with InvisibleMode, which defaults to KeepSpace.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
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

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get
			{
				return this.GetPropertyValue<bool>("NoSkip");
			}
			set
			{
				this.SetPropertyValue("NoSkip", value);
			}
		}

		/// <summary>
		/// Whether this property is shown is decided by IsVisibleProperty, which depends on
		/// DescriptionLayout.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue("")]
		public string InviteMessage
		{
			get
			{
				return this.GetPropertyValue<string>("InviteMessage");
			}
			set
			{
				this.SetPropertyValue("InviteMessage", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Form")]
		public string LeftText
		{
			get
			{
				return this.GetPropertyValue<string>("LeftText");
			}
			set
			{
				this.SetPropertyValue("LeftText", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Form")]
		public string RightText
		{
			get
			{
				return this.GetPropertyValue<string>("RightText");
			}
			set
			{
				this.SetPropertyValue("RightText", value);
			}
		}

		/// <summary>
		/// UpdateFieldContent writes this to the layout only when it is not null.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public ClassType Class
		{
			get
			{
				return this.GetPropertyValue<ClassType>("Class");
			}
			set
			{
				this.SetPropertyValue("Class", value);
			}
		}

		[NodePropertyDefinition]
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
		/// Returns true only when a default was found, with value set. Otherwise value is null and
		/// the result is false, as for any unlisted property name. Class looks only at the direct
		/// parent, while DescriptionLayout uses the AttributesNode that GetParent returns.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Description")
			{
				Jalnora.Genexus.Common.Objects.Attribute attribute = GetAttribute();
				if (attribute != null)
				{
					// Fails when the reference is unset or resolves to something other than an
					// Attribute, as GetAttribute returns null in both cases.
					value = attribute.ContextualTitleProperty;
					return true;
				}
				value = null;
				return false;
			}
			if (propertyName == "Class")
			{
				value = null;
				if (base.Parent is AttributesNode)
				{
					value = ((AttributesNode)base.Parent).DefaultAttributeClass;
				}
				return value != null;
			}
			if (propertyName == "DescriptionLayout")
			{
				value = null;
				AttributesNode parent = this.GetParent<AttributesNode>();
				if (parent != null)
				{
					value = parent.DescriptionsLayout;
				}
				return value != null;
			}
			value = null;
			return false;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "InviteMessage")
			{
				// When the layout is InviteMessage, GetInviteMessage sends Description as the
				// invite text, so a separate InviteMessage value would not be used.
				return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}
			return true;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode fieldDefinitionTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (null == fieldDefinitionTable)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}
			// ImportNode with deep set to true copies the template into a new document, so the
			// removals below leave layoutRoot untouched for sibling nodes.
			XmlNode newTableNode = new XmlDocument().ImportNode(fieldDefinitionTable, true);
			this.UpdateSideTextContent(newTableNode, "LeftText", LeftText, this.GetControlNameFromId("LeftText"));
			this.UpdateSideTextContent(newTableNode, "RightText", RightText, this.GetControlNameFromId("RightText"));
			this.UpdateFieldContent(newTableNode);
			this.UpdateDescriptiveImage(newTableNode);
			// Column trimming uses the same conditions as the cell removals above. This keeps the
			// number of column styles equal to the number of cells left.
			this.UpdateColumnsProperty(newTableNode);
			SDLayoutHelper.SetProperty(newTableNode, "controlName", this.GetControlNameFromId("FieldContainer"));
			return newTableNode.OuterXml;
		}

		/// <summary>
		/// Expects columnsStyle to have at least four ';'-separated entries, in the order image,
		/// left text, field, right text. Example: "10%;20%;50%;20%" with no sibling image, empty
		/// LeftText and RightText "kg" becomes "50%;20%". The field column is always kept.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] != null)
			{
				string[] columns = tableNode.Attributes["columnsStyle"].Value.Split(new char[1] { ';' });
				List<string> columnsList = new List<string>();
				// The image column stays whenever any sibling has an image. This matches
				// UpdateDescriptiveImage, which keeps the emptied image cell in that case.
				if (AnySiblingContainsImage())
				{
					columnsList.Add(columns[0]);
				}
				if (!string.IsNullOrEmpty(LeftText))
				{
					columnsList.Add(columns[1]);
				}
				columnsList.Add(columns[2]);
				if (!string.IsNullOrEmpty(RightText))
				{
					columnsList.Add(columns[3]);
				}
				string newColumnsStyle = string.Join(";", columnsList.ToArray());
				tableNode.Attributes["columnsStyle"].Value = newColumnsStyle;
			}
		}

		/// <summary>
		/// With an image set, the template must contain the DescriptiveImage element or an
		/// exception is thrown. Without one, the element is removed, and its parent cell is removed
		/// too unless some sibling still shows an image.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			if (DescriptiveImage != null)
			{
				if (imageNode == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}
				SDLayoutHelper.SetProperty(imageNode, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(imageNode, "controlName", this.GetControlNameFromId("DescriptiveImage"));
				return;
			}
			if (imageNode != null)
			{
				XmlNode imageParentNode = imageNode.ParentNode;
				imageParentNode.RemoveChild(imageNode);
				if (!AnySiblingContainsImage())
				{
					imageParentNode.ParentNode.RemoveChild(imageParentNode);
				}
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// Copies the control info child's settings into the dictionary before the node's own
			// properties are added.
			ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				controlInfoNode.SetControlInfoProperties(props);
			}
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> attsProps = new Dictionary<string, object>();
			this.AddControlInfoToProperties(attsProps);
			// Attribute is declared NotNull. An unset reference fails here, because GetName is
			// called on it directly.
			SDLayoutHelper.SetProperty(ref attsProps, "attribute", Attribute.GetName(base.FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref attsProps, "labelPosition", this.GetLabelPosition());
			SDLayoutHelper.SetProperty(ref attsProps, "labelCaption", Description);
			SDLayoutHelper.SetProperty(ref attsProps, "readonly", true);
			if (Class != null)
			{
				SDLayoutHelper.SetProperty(ref attsProps, "class", Class);
			}
			SDLayoutHelper.SetProperty(ref attsProps, "visible", Visible);
			SDLayoutHelper.SetProperty(ref attsProps, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref attsProps, "inviteMessage", this.GetInviteMessage());
			// The data element whose attribute is "&Variable" is the template placeholder, and
			// every collected property is written onto it. Without it, layout generation fails
			// with an exception.
			XmlNode fieldDataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (fieldDataNode != null)
			{
				foreach (var pair in attsProps)
				{
					SDLayoutHelper.SetProperty(fieldDataNode, pair.Key, pair.Value);
				}
				return;
			}
			throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
		}

		/// <summary>
		/// A non-empty text needs the named textblock in the template and sets its caption and
		/// control name. An empty text removes the textblock and its parent cell without checking
		/// siblings. This matches UpdateColumnsProperty, which drops the side column only by this
		/// node's own text.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textblockNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			if (!string.IsNullOrEmpty(content))
			{
				if (textblockNode == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}
				SDLayoutHelper.SetProperty(textblockNode, "caption", content);
				SDLayoutHelper.SetProperty(textblockNode, "controlName", controlName);
				return;
			}
			if (textblockNode != null)
			{
				XmlNode parentNode = textblockNode.ParentNode;
				parentNode.RemoveChild(textblockNode);
				parentNode.ParentNode.RemoveChild(parentNode);
			}
		}

		private string GetInviteMessage()
		{
			// For any layout other than InviteMessage, the explicit InviteMessage is used, which
			// may be empty.
			if (DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
			{
				return InviteMessage;
			}
			return Description;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// An empty description gives no label whatever the layout, so the Top layout with
			// Description "" yields None.
			if (string.IsNullOrEmpty(Description))
			{
				return LabelPositionEnum.None;
			}
			DescriptionLayoutEnum layout = DescriptionLayout;
			switch (layout)
			{
			case DescriptionLayoutEnum.Top:
				return LabelPositionEnum.Top;
			// The InviteMessage layout shows the description inside the field through
			// GetInviteMessage, so no label is drawn.
			case DescriptionLayoutEnum.InviteMessage:
			case DescriptionLayoutEnum.None:
				return LabelPositionEnum.None;
			case DescriptionLayoutEnum.Bottom:
				return LabelPositionEnum.Bottom;
			case DescriptionLayoutEnum.Left:
				return LabelPositionEnum.Left;
			case DescriptionLayoutEnum.Right:
				return LabelPositionEnum.Right;
			case DescriptionLayoutEnum.PlatformDefault:
				return LabelPositionEnum.PlatformDefault;
			}
			// Reached only for a layout value not listed above. The message names both the value
			// and this node's InternalName.
			throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, base.InternalName));
		}

		private bool AnySiblingContainsImage()
		{
			// Parent.Children includes this node itself. Only nodes implementing
			// IDescriptiveImageNode are checked, and any single non-null DescriptiveImage makes
			// the result true.
			return base.Parent.Children.Where((BaseDesignerNode a) => a is IDescriptiveImageNode).Any((BaseDesignerNode a) => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		private Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
		{
			if (Attribute != null)
			{
				// Resolves the reference against the designer part's model. A result of another
				// object type is treated the same as no attribute.
				KBObject kb = Attribute.GetKBObject(base.FormDesignerPart.Model);
				if (kb != null && kb is Jalnora.Genexus.Common.Objects.Attribute)
				{
					return (Jalnora.Genexus.Common.Objects.Attribute)kb;
				}
			}
			return null;
		}

		public override int GetHelpPageId()
		{
			// Fixed help page id for this node type.
			return 19988;
		}
	}
}
