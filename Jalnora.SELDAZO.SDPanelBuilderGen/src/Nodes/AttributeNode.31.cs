/*
 * Defines a panel designer node for one knowledge base attribute shown as a field. It stores its
 * settings as node properties and turns them into layout XML. GetDefaultValue supplies defaults
 * for the description, description layout and class, taken from the referenced attribute's
 * contextual title or from the parent AttributesNode's settings. GetLayout copies the
 * FieldDefinitionTable template and edits the copy in a fixed order: side texts, data field,
 * descriptive image, column styles, then the container's control name. Cells for unused side texts
 * and images are removed, and the column styles are trimmed to match, with images checked across
 * sibling nodes.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Four of these control ids, FieldContainer, DescriptiveImage, LeftText and RightText, are the
	/// ids GetLayout passes to GetControlNameFromId when naming the generated controls.
	/// </summary>
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = @"Attribute", ImageProperties = "NoSkip:Visible:Required")]
	[IconDef(nameof(Icons.Attribute), @"LanviRa.Resources.Icons, Attribute", typeof(Icons))]
	[IconDef(nameof(Icons.NoSkipAttribute), @"LanviRa.Resources.Icons, NoSkipAttribute", typeof(Icons))]
	[IconDef(nameof(Icons.InvisibleAtt), @"LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[ControlDef("FieldContainer", ControlType_Enum.NONE, ControlVisibilityType_Enum.Visible, "FieldContainer_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.NONE, ControlVisibilityType_Enum.Visible, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.NONE, ControlVisibilityType_Enum.Visible, "LeftText_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.NONE, ControlVisibilityType_Enum.Visible, "RightText_{InternalName}", false)]
	[ControlDef("Attribute", ControlType_Enum.NONE, ControlVisibilityType_Enum.Visible, "Att_{InternalName}", false)]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		/// <summary>
		/// The icon is picked from the current Visible and NoSkip values.
		/// </summary>
		public override string ImageName => IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);

		public override string InternalCaption
		{
			get
			{
				// Without a reference, the node's internal name serves as the caption.
				if (Attribute == null)
				{
					return InternalName;
				}
				return Attribute.GetName(FormDesignerPart.Model);
			}
		}

		/// <summary>
		/// The reference is required, with AllowNone false and NotNull. UpdateFieldContent calls
		/// GetName on it without a null check.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Attribute)
			, AllowNone = false
			, AllowMissingObject = false
		)]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference Attribute
		{
			get
			{
				return GetPropertyValue<KBObjectReference>();
			}
			set
			{
				SetPropertyValue(value);
			}
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		public string Description
		{
			get
			{
				return GetPropertyValue<string>();
			}
			set
			{
				SetPropertyValue(value);
			}
		}

		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference DescriptiveImage
		{
			get
			{
				return GetPropertyValue<KBObjectReference>();
			}
			set
			{
				SetPropertyValue(value);
			}
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get
			{
				return GetPropertyValue<DescriptionLayoutEnum>();
			}
			set
			{
				SetPropertyValue(value);
			}
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return GetPropertyValue<bool>();
			}
			set
			{
				SetPropertyValue(value);
			}
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get
			{
				return GetPropertyValue<bool>();
			}
			set
			{
				SetPropertyValue(value);
			}
		}

		/// <summary>
		/// Whether this property is shown is decided by IsVisibleProperty, keyed to
		/// DescriptionLayout.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Form")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver(nameof(DescriptionLayout))]
		public string InviteMessage
		{
			get
			{
				return GetPropertyValue<string>();
			}
			set
			{
				SetPropertyValue(value);
			}
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver(nameof(IAttributeNodeParent.OnParentChange))]
		public string LeftText
		{
			get
			{
				return GetPropertyValue<string>();
			}
			set
			{
				SetPropertyValue(value);
			}
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver(nameof(IAttributeNodeParent.OnParentChange))]
		public string RightText
		{
			get
			{
				return GetPropertyValue<string>();
			}
			set
			{
				SetPropertyValue(value);
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver(nameof(AttributesNode.OnAddOrRemoveNode))]
		public ClassType Class
		{
			get
			{
				return GetPropertyValue<ClassType>();
			}
			set
			{
				SetPropertyValue(value);
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get
			{
				return GetPropertyValue<InvisibleModeEnum>();
			}
			set
			{
				SetPropertyValue(value);
			}
		}

		/// <summary>
		/// Returns true only when a default was found, and value stays null otherwise. Description
		/// falls back to the referenced attribute's contextual title, DescriptionLayout to the
		/// parent AttributesNode's DescriptionsLayout, and Class to that parent's
		/// DefaultAttributeClass.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == nameof(Description))
			{
				Attribute attribute = GetAttribute();
				if (attribute != null)
				{
					value = attribute.ContextualTitleProperty;
					return true;
				}
			}
			else if (propertyName == nameof(DescriptionLayout))
			{
				value = null;
				AttributesNode parent = GetParent<AttributesNode>();
				if (parent != null)
				{
					value = parent.DescriptionsLayout;
					return true;
				}
			}
			else if (propertyName == nameof(Class))
			{
				value = null;
				if (Parent is AttributesNode)
				{
					value = ((AttributesNode)Parent).DefaultAttributeClass;
				}
			}

			// The Class branch never returns early, so its outcome is decided here. A parent that
			// is not an AttributesNode, or a null default class, yields false.
			return value != null;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is visible except InviteMessage while DescriptionLayout is
			// InviteMessage, because the description is then used as the invite message. With
			// layout Top, for example, InviteMessage shows.
			return
				propertyName != nameof(InviteMessage) || DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The template table must carry controlName FieldDefinitionTable, and the method
			// throws when it is absent.
			XmlNode tableNode = layoutRoot.SelectSingleNode($@".//table[@controlName=""{"FieldDefinitionTable"}""]");
			if (tableNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}
			// Working on a deep copy in a fresh document keeps the template in layoutRoot
			// untouched, since the following steps remove and rename elements.
			tableNode = (XmlNode)new XmlDocument().ImportNode(tableNode, true);
			UpdateSideTextContent(tableNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(tableNode, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(tableNode);
			UpdateDescriptiveImage(tableNode);
			// Column choice reads LeftText, RightText and the siblings' images directly, so it
			// matches the cells kept or removed by the steps above.
			UpdateColumnsProperty(tableNode);
			tableNode.SetProperty("controlName", GetControlNameFromId("FieldContainer"));
			return tableNode.OuterXml;
		}

		/// <summary>
		/// columnsStyle is read as ';'-separated entries in the order image, left text, field,
		/// right text, so at least four entries are expected. The field entry is always kept, and
		/// each other entry is kept only when its column is used. For example, "i;l;f;r" with no
		/// sibling image, LeftText "Name" and empty RightText becomes "l;f". Without the attribute
		/// nothing changes.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			var columnsStyleAttr = tableNode.Attributes["columnsStyle"];

			if (columnsStyleAttr != null)
			{
				string[] columnsStyleArray = columnsStyleAttr.Value.Split(';');
				List<string> columnStyleList = new List<string>();

				// The image column stays whenever any sibling has an image, even if this node has
				// none, so fields under the same parent keep the same columns.
				if (AnySiblingContainsImage())
				{
					columnStyleList.Add(columnsStyleArray[0]);
				}
				if (!string.IsNullOrEmpty(LeftText))
				{
					columnStyleList.Add(columnsStyleArray[1]);
				}
				columnStyleList.Add(columnsStyleArray[2]);

				if (!string.IsNullOrEmpty(RightText))
				{
					columnStyleList.Add(columnsStyleArray[3]);
				}

				string columnStyle = string.Join(";", columnStyleList.ToArray());

				columnsStyleAttr.Value = columnStyle;
			}
		}

		/// <summary>
		/// With an image set, the template must contain the DescriptiveImage control, which then
		/// receives the image reference and its generated name. Without an image, the control is
		/// removed. Its enclosing element is removed too unless a sibling has an image, matching
		/// the column kept or dropped in UpdateColumnsProperty.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode controlNode = tableNode.SelectSingleNode($@".//image[@controlName=""{"DescriptiveImage"}""]");
			if (DescriptiveImage != null)
			{
				if (controlNode == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}
				SDLayoutHelper.SetProperty(controlNode, @"image", DescriptiveImage);
				SDLayoutHelper.SetProperty(controlNode, @"controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else if (controlNode != null)
			{
				XmlNode controlParent = controlNode.ParentNode;
				controlParent.RemoveChild(controlNode);
				if (!AnySiblingContainsImage())
				{
					controlParent.ParentNode.RemoveChild(controlParent);
				}
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// With no ControlInfoNode child, props is left as it was.
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			controlInfoNode?.SetControlInfoProperties(props);
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			// Control info is collected first, before the fixed field properties below.
			AddControlInfoToProperties(properties);
			SDLayoutHelper.SetProperty(ref properties, "attribute", Attribute.GetName(FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref properties, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref properties, "labelCaption", Description);
			// The field is always emitted read-only.
			SDLayoutHelper.SetProperty(ref properties, "readonly", true);
			// class is written only when a class is set; otherwise the template's own class value
			// is left as it is.
			if (this.Class != null)
			{
				SDLayoutHelper.SetProperty(ref properties, "class", this.Class);
			}
			SDLayoutHelper.SetProperty(ref properties, "visible", Visible);
			SDLayoutHelper.SetProperty(ref properties, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref properties, "inviteMessage", GetInviteMessage());

			// The template marks the field slot with a data element whose attribute is &Variable.
			// Every collected property, including the real attribute name, is written onto that
			// element.
			XmlNode node = tableNode.SelectSingleNode(@".//data[@attribute=""&Variable""]");
			if (node == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}
			foreach (var prop in properties)
			{
				node.SetProperty(prop.Key, prop.Value);
			}
		}

		/// <summary>
		/// An empty text removes the textblock together with its enclosing element, dropping the
		/// whole cell. A non-empty text requires the textblock to exist, and sets its caption and
		/// generated control name.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			var textblock = tableNode.SelectSingleNode($@".//textblock[@controlName=""{textblockControlName}""]");
			if (string.IsNullOrEmpty(content))
			{
				if (textblock != null)
				{
					var textblockParent = (XmlNode)textblock.ParentNode;
					textblockParent.RemoveChild(textblock);
					textblockParent.ParentNode.RemoveChild(textblockParent);
				}
			}
			else
			{
				if (textblock == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}
				textblock.SetProperty("caption", content);
				textblock.SetProperty("controlName", controlName);
			}
		}

		private string GetInviteMessage()
		{
			// With the InviteMessage layout the description itself becomes the invite message, and
			// the InviteMessage property is ignored.
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return Description;
			else
				return InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			DescriptionLayoutEnum descriptionLayout;
			// An empty description forces no label whatever layout is chosen. For example, layout
			// Left with an empty description gives None.
			if (string.IsNullOrEmpty(this.Description))
				descriptionLayout = DescriptionLayoutEnum.None;
			else
				descriptionLayout = this.DescriptionLayout;
			switch (descriptionLayout)
			{
				// The InviteMessage layout shows no label, because the description appears as the
				// invite message instead.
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
					// The message reports the stored DescriptionLayout, not the effective one
					// computed above.
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Checks every child of the parent that can hold a descriptive image, and is true as
			// soon as one has DescriptiveImage set.
			return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		private Attribute GetAttribute()
		{
			if (Attribute == null)
			{
				return null;
			}
			// A reference that resolves to an object other than an attribute also yields null
			// through the as cast.
			KBObject result = Attribute.GetKBObject(FormDesignerPart.Model);
			return result as Attribute;
		}

		public override int GetHelpPageId()
		{
			return 19988;
		}
	}
}
