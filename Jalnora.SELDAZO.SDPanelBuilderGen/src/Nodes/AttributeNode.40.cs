/*
 * Represents one attribute field of a panel and turns it into layout XML. Its node properties live
 * in a property bag read and written through GetPropertyValue and SetPropertyValue.
 * GetDefaultValue fills Description, DescriptionLayout and Class from the referenced attribute or
 * the parent AttributesNode, and IsVisibleProperty hides InviteMessage when the description
 * already serves as the invite message. GetLayout deep-copies the template table named
 * FieldDefinitionTable from a layout root and fills in or prunes its side texts, data control,
 * descriptive image and column styles. It then names the table and returns its XML.
 */
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Properties;
using Jalnora.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The first argument of each ControlDef is the id that GetControlNameFromId receives below,
	/// and each name pattern embeds {InternalName}.
	/// </summary>
	[ControlDef("FieldContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.ValueProperty, "FieldContainer_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Container, ControlVisibilityType_Enum.ValueProperty, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Container, ControlVisibilityType_Enum.ValueProperty, "LeftText_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.Container, ControlVisibilityType_Enum.ValueProperty, "RightText_{InternalName}", false)]
	[ControlDef("Attribute", ControlType_Enum.Container, ControlVisibilityType_Enum.ValueProperty, "Att_{InternalName}", false)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Attribute", ImageProperties = "NoSkip:Visible:Required")]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof(Icons))]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]

	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		/// <summary>
		/// The icon follows the Visible and NoSkip values, so changing either changes the node's
		/// image.
		/// </summary>
		public override string ImageName { get { return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false); } }
		/// <summary>
		/// Falls back to the base caption while no attribute is referenced.
		/// </summary>
		public override string InternalCaption { get { return (Attribute == null) ? base.InternalCaption : Attribute.GetName(FormDesignerPart.Model); } }

		#region Node Properties

		/// <summary>
		/// Declared not-null with AllowNone off, and UpdateFieldContent calls Attribute.GetName
		/// without checking for null.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute { get { return GetPropertyValue<KBObjectReference>("Attribute"); } set { this.SetPropertyValue("Attribute", value); } }

		/// <summary>
		/// The default is the attribute's ContextualTitleProperty, resolved in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		public string Description { get { return GetPropertyValue<string>("Description"); } set { this.SetPropertyValue("Description", value); } }
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Image))]
		public KBObjectReference DescriptiveImage { get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); } set { this.SetPropertyValue("DescriptiveImage", value); } }
		/// <summary>
		/// The default comes from the DescriptionsLayout of the parent AttributesNode, resolved in
		/// GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver()]
		[Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout { get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); } set { this.SetPropertyValue("DescriptionLayout", value); } }
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible { get { return GetPropertyValue<bool>("Visible"); } set { this.SetPropertyValue("Visible", value); } }
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip { get { return GetPropertyValue<bool>("NoSkip"); } set { this.SetPropertyValue("NoSkip", value); } }
		/// <summary>
		/// IsVisibleProperty hides this property when DescriptionLayout is InviteMessage, because
		/// GetInviteMessage then uses Description instead.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[Category("Form")]
		[DefaultValue("")]
		public string InviteMessage { get { return GetPropertyValue<string>("InviteMessage"); } set { this.SetPropertyValue("InviteMessage", value); } }
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string LeftText { get { return GetPropertyValue<string>("LeftText"); } set { this.SetPropertyValue("LeftText", value); } }
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string RightText { get { return GetPropertyValue<string>("RightText"); } set { this.SetPropertyValue("RightText", value); } }

		#endregion
		/// <summary>
		/// The default is the DefaultAttributeClass of the immediate parent AttributesNode,
		/// resolved in GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		public ObjectDesigner.Types.ClassType Class { get { return GetPropertyValue<ObjectDesigner.Types.ClassType>("Class"); } set { this.SetPropertyValue("Class", value); } }

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode { get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); } set { this.SetPropertyValue("InvisibleMode", value); } }

		#region IProperytBagPresentation
		/// <summary>
		/// Returns true only when a non-null default was found. An unknown property name yields
		/// false with value null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Common.Properties.IPropertyBag properties, out object value)
		{
			if (propertyName == "Description")
			{
				Genexus.Common.Objects.Attribute attribute = GetAttribute();
				// A missing reference, or one that does not resolve to an Attribute, gives no
				// default.
				if (attribute == null)
				{
					value = null;
					return false;
				}

				value = attribute.ContextualTitleProperty;
				return true;
			}
			else if (propertyName == "DescriptionLayout")
			{
				value = null;
				// With no AttributesNode ancestor, value stays null and the method returns false.
				AttributesNode p = GetParent<AttributesNode>();
				if (p != null)
					value = p.DescriptionsLayout;
			}
			else if (propertyName == "Class")
			{
				value = null;
				// Only the immediate Parent is checked here, unlike the GetParent lookup used for
				// DescriptionLayout.
				if (this.Parent is AttributesNode)
					value = (this.Parent as AttributesNode).DefaultAttributeClass;
			}
			else
			{
				value = null;
				return false;
			}

			return value != null;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property except InviteMessage is always visible. InviteMessage is hidden only
			// while DescriptionLayout equals InviteMessage.
			return !(propertyName == "InviteMessage" && DescriptionLayout == DescriptionLayoutEnum.InviteMessage);
		}
		#endregion

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// A template without a table whose controlName is FieldDefinitionTable stops
			// generation with an exception.
			XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (tableNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// ImportNode into a fresh XmlDocument makes a deep copy, so the removals below never
			// alter the template under layoutRoot.
			XmlNode fieldTableNode = new XmlDocument().ImportNode(tableNode, true);
			UpdateSideTextContent(fieldTableNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(fieldTableNode, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(fieldTableNode);
			UpdateDescriptiveImage(fieldTableNode);
			// UpdateColumnsProperty reads only property values, not the pruned tree. It therefore
			// drops exactly the columns whose cells the calls above removed.
			UpdateColumnsProperty(fieldTableNode);

			// The outer table is named last, after its content has been filled.
			SDLayoutHelper.SetProperty(fieldTableNode, "controlName", GetControlNameFromId("FieldContainer"));
			return fieldTableNode.OuterXml;
		}

		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			// Expects at least four semicolon-separated entries in the order image, left text,
			// field, right text. For example, "10%;20%;50%;20%" with no sibling image, an empty
			// LeftText and a RightText of "kg" becomes "50%;20%".
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			string[] columnsStyle = tableNode.Attributes["columnsStyle"].Value.Split(';');
			List<string> newStyleTable = new List<string>();

			// The image column is kept when any sibling has an image, the same condition under
			// which UpdateDescriptiveImage keeps the image cell.
			if (AnySiblingContainsImage())
				newStyleTable.Add(columnsStyle[0]);

			if (!string.IsNullOrEmpty(LeftText))
				newStyleTable.Add(columnsStyle[1]);

			// The field column is always kept.
			newStyleTable.Add(columnsStyle[2]);

			if (!string.IsNullOrEmpty(RightText))
				newStyleTable.Add(columnsStyle[3]);

			string newStyle = string.Join(";", newStyleTable.ToArray());
			tableNode.Attributes["columnsStyle"].Value = newStyle;
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode image = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			// With an image set, the template must hold an image control named DescriptiveImage,
			// otherwise an exception is thrown.
			if (this.DescriptiveImage != null)
			{
				if (image == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

				SDLayoutHelper.SetProperty(image, "image", this.DescriptiveImage);
				SDLayoutHelper.SetProperty(image, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else
			{
				// Without an image, the image element is removed. Its cell is removed too unless a
				// sibling shows an image, in which case an empty cell keeps the column.
				if (image != null)
				{
					XmlNode cellNode = ((XmlNode)image.ParentNode);
					cellNode.RemoveChild(image);

					if (!AnySiblingContainsImage())
						cellNode.ParentNode.RemoveChild(cellNode);
				}
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// Control info from a ControlInfoNode child, when one exists, enters the dictionary
			// before the field's own settings.
			ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();

			if (controlInfoNode != null)
				controlInfoNode.SetControlInfoProperties(props);
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			AddControlInfoToProperties(properties);

			SDLayoutHelper.SetProperty(ref properties, "attribute", Attribute.GetName(this.FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref properties, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref properties, "labelCaption", Description);
			// The generated field is always read-only.
			SDLayoutHelper.SetProperty(ref properties, "readonly", true);
			// The class is written only when one is set, whether directly or through the parent
			// default.
			if (this.Class != null)
				SDLayoutHelper.SetProperty(ref properties, "class", Class);
			SDLayoutHelper.SetProperty(ref properties, "visible", Visible);
			SDLayoutHelper.SetProperty(ref properties, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref properties, "inviteMessage", GetInviteMessage());

			// The template must contain a data element whose attribute is literally "&Variable".
			// Every collected setting is then written onto that element.
			XmlNode formControlNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (formControlNode == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (KeyValuePair<string, object> pair in properties)
				SDLayoutHelper.SetProperty(formControlNode, pair.Key, pair.Value);
		}

		/// <summary>
		/// Serves both side texts despite the leftTextNode name. Empty content removes the
		/// textblock and its enclosing cell, while non-empty content requires the textblock to
		/// exist.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode leftTextNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			if (string.IsNullOrEmpty(content))
			{
				if (leftTextNode != null)
				{
					XmlNode cellNode = ((XmlNode)leftTextNode.ParentNode);
					cellNode.RemoveChild(leftTextNode);
					cellNode.ParentNode.RemoveChild(cellNode);
				}
				return;
			}

			if (leftTextNode == null)
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTextblockWithControlNameExists, textblockControlName));

			SDLayoutHelper.SetProperty(leftTextNode, "caption", content);
			SDLayoutHelper.SetProperty(leftTextNode, "controlName", controlName);
		}

		private string GetInviteMessage()
		{
			// For example, with DescriptionLayout InviteMessage and Description "Name", the invite
			// message is "Name" and GetLabelPosition returns None, so the description shows only
			// inside the field.
			if (this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return this.Description;

			return this.InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// An empty Description gives no label, whatever DescriptionLayout says.
			if (string.IsNullOrEmpty(this.Description))
			{
				return LabelPositionEnum.None;
			}

			DescriptionLayoutEnum descriptionLayout = this.DescriptionLayout;
			switch (descriptionLayout)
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
				// A layout value without a mapping here raises an error naming the value and the
				// node's InternalName.
				default:
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Looks at every child of Parent that implements IDescriptiveImageNode, and is true as
			// soon as one has a DescriptiveImage.
			return (this.Parent.Children.Where(a=>a is IDescriptiveImageNode)).Any(a=>(a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		private Genexus.Common.Objects.Attribute GetAttribute()
		{
			// Resolves the reference against the designer model and returns null when it is unset
			// or resolves to something other than an Attribute.
			KBObject attribute = null;
			if (Attribute != null)
				attribute = Attribute.GetKBObject(FormDesignerPart.Model);
			if (attribute is Genexus.Common.Objects.Attribute)
				return (Genexus.Common.Objects.Attribute)attribute;
			
			return null;
		}

		public override int GetHelpPageId()
		{
			return 19988;
		}
	}
}
