/*
 * Models one attribute field in a panel design and turns it into layout XML. Its properties are
 * stored through the base node's property bag. Defaults for Description, Class and
 * DescriptionLayout come from the referenced attribute or from an enclosing AttributesNode.
 * GetLayout deep-copies the template table named "FieldDefinitionTable" and fills it in. It sets
 * or removes the side textblocks, writes the field's data element, sets or removes the descriptive
 * image, trims the columnsStyle list to the columns kept, and finally renames the container. Image
 * handling looks at every sibling node, so rows under one parent keep the same image column.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.LayoutInstructions;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using LanviRa.Utils;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each ControlDef maps a logical id to a control name built from InternalName. GetLayout
	/// resolves the LeftText, RightText, DescriptiveImage and FieldContainer names through
	/// GetControlNameFromId.
	/// </summary>
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons),
		InternalNameVisible = true, InternalNameDescription = "Name",
		CaptionProperties = "Attribute", ImageProperties = "NoSkip:Visible:Required")]
	[ControlDef("FieldContainer", ControlType_Enum.Object, ControlVisibilityType_Enum.ControlName, "FieldContainer_{InternalName}")]
	[ControlDef("DescriptiveImage", ControlType_Enum.Object, ControlVisibilityType_Enum.ControlName, "DescriptiveImage_{InternalName}")]
	[ControlDef("LeftText", ControlType_Enum.Object, ControlVisibilityType_Enum.ControlName, "LeftText_{InternalName}")]
	[ControlDef("RightText", ControlType_Enum.Object, ControlVisibilityType_Enum.ControlName, "RightText_{InternalName}")]
	[ControlDef("Attribute", ControlType_Enum.Object, ControlVisibilityType_Enum.ControlName, "Att_{InternalName}")]
	// other attributes for the AttributeNode
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof(Icons))]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			get
			{
				// The icon depends only on Visible and NoSkip; the other two arguments are fixed.
				return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
			}
		}

		public override string InternalCaption
		{
			get
			{
				// With no attribute referenced, the caption falls back to the base caption.
				// Otherwise it is the attribute's name resolved against the designer model.
				if (Attribute == null)
				{
					return base.InternalCaption;
				}
				return Attribute.GetName(FormDesignerPart.Model);
			}
		}

		#region Properties
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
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

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[Category("Form")]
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

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		[Category("Form")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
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

		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Appearance")]
		[NodePropertyDefinition]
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

		#region Default Values
		/// <summary>
		/// Returns true only when a default was found, with the value in the out parameter.
		/// Description takes the resolved attribute's contextual title. Class takes
		/// DefaultAttributeClass from the immediate parent, but only when that parent is an
		/// AttributesNode. DescriptionLayout takes DescriptionsLayout from the AttributesNode found
		/// through GetParent. Any other property name gets null and false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Description")
			{

				var att = GetAttribute();
				if (att != null)
				{
					value = att.ContextualTitleProperty;
					return true;
				}
				value = null;
				return false;

			}
			if (propertyName == "Class")
			{
				value = null;
				if (Parent is AttributesNode)
				{
					value = ((AttributesNode)Parent).DefaultAttributeClass;
				}
				// False when the parent is not an AttributesNode or its default class is null.
				return value != null;
			}
			if (propertyName == "DescriptionLayout")
			{
				value = null;
				var grid = GetParent<AttributesNode>();
				if (grid != null)
				{
					value = grid.DescriptionsLayout;
				}
				return value != null;
			}
			value = null;

			return false;
		}

		#endregion
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only InviteMessage can be hidden. It is hidden while DescriptionLayout is
			// InviteMessage, because GetInviteMessage then uses Description instead.
			return !(propertyName == "InviteMessage") || (DescriptionLayout != DescriptionLayoutEnum.InviteMessage);
		}

		/// <summary>
		/// The template is looked up by controlName anywhere under layoutRoot, and a missing
		/// template throws. ImportNode with deep=true copies it into a new document, so the edits
		/// below never change layoutRoot.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			var table = (XmlNode)layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));

			if (table == null)
			{
				throw new SDPanelDesignerException(
					String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}

			var doc = new XmlDocument();
			var tableNode = (XmlNode)doc.ImportNode(table, true);

			UpdateSideTextContent(tableNode, "LeftText", LeftText, this.GetControlNameFromId("LeftText"));
			UpdateSideTextContent(tableNode, "RightText", RightText, this.GetControlNameFromId("RightText"));
			UpdateFieldContent(tableNode);
			UpdateDescriptiveImage(tableNode);
			UpdateColumnsProperty(tableNode);
			tableNode.SetProperty("controlName", this.GetControlNameFromId("FieldContainer"));

			return tableNode.OuterXml;
		}

		/// <summary>
		/// Expects columnsStyle to hold at least four ';'-separated entries in the order image,
		/// left, control, right. It keeps only the entries whose columns survive. For example,
		/// "10%;20%;50%;20%" with no image among siblings, empty LeftText and RightText "kg"
		/// becomes "50%;20%". Without a columnsStyle attribute the table is left unchanged.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			const int IMAGE = 0, LEFT = 1, CONTROL = 2, RIGHT = 3;
			if (tableNode.Attributes["columnsStyle"] == null)
			{
				return;
			}
			string[] previousValue = tableNode.Attributes["columnsStyle"].Value.Split(';');
			List<string> proposedValue = new List<string>();
			// The image column is kept when any sibling (this node included) has an image. This
			// matches UpdateDescriptiveImage, which keeps the image cell in that case.
			if (AnySiblingContainsImage())
			{
				proposedValue.Add(previousValue[IMAGE]);
			}

			if (!string.IsNullOrEmpty(LeftText))
			{
				proposedValue.Add(previousValue[LEFT]);
			}

			proposedValue.Add(previousValue[CONTROL]);

			if (!string.IsNullOrEmpty(RightText))
			{
				proposedValue.Add(previousValue[RIGHT]);
			}
			string updatedValue = string.Join(";", proposedValue.ToArray());
			tableNode.Attributes["columnsStyle"].Value = updatedValue;
		}

		/// <summary>
		/// When DescriptiveImage is set, the template must contain an image with controlName
		/// "DescriptiveImage", or the method throws. That image then gets the reference and this
		/// node's control name. When DescriptiveImage is not set, the image element is removed. Its
		/// parent element is also removed, but only if no sibling shows an image, so sibling rows
		/// stay aligned.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			var imageNode = (XmlNode)tableNode.SelectSingleNode(String.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			if (DescriptiveImage != null)
			{
				if (imageNode == null)
				{
					throw new SDPanelDesignerException(
					String.Format(Messages.SDNoImageWithControlNameExists,
					"DescriptiveImage"));
				}
				imageNode.SetProperty("image", this.DescriptiveImage);
				imageNode.SetProperty("controlName", this.GetControlNameFromId("DescriptiveImage"));
			}
			else if (imageNode != null)
			{
				var dataNode = imageNode.ParentNode;
				dataNode.RemoveChild(imageNode);
				if (!AnySiblingContainsImage())
				{
					dataNode.ParentNode.RemoveChild(dataNode);
				}
			}
		}

		/// <summary>
		/// Properties from a ControlInfoNode child, if any, go into the dictionary before the
		/// field's own properties are set.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode infoNode = GetChildByType<ControlInfoNode>();
			if (infoNode != null)
			{
				infoNode.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// Collects the field properties, then writes each one onto the template's data element
		/// whose attribute is "&amp;Variable". The "attribute" entry overwrites that placeholder
		/// value. The field is always marked readonly, and class is written only when set. A
		/// template without the placeholder throws.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			var properties = new Dictionary<string, object>();

			AddControlInfoToProperties(properties);

			SDLayoutHelper.SetProperty(ref properties, "attribute", Attribute.GetName(FormDesignerPart.Model));

			// The label position and invite message both depend on Description and
			// DescriptionLayout; see GetLabelPosition and GetInviteMessage.
			SDLayoutHelper.SetProperty(ref properties, "labelPosition", GetLabelPosition());

			SDLayoutHelper.SetProperty(ref properties, "labelCaption", Description);

			SDLayoutHelper.SetProperty(ref properties, "readonly", true);

			if (Class != null)
			{
				SDLayoutHelper.SetProperty(ref properties, "class", Class);
			}
			SDLayoutHelper.SetProperty(ref properties, "visible", Visible);

			SDLayoutHelper.SetProperty(ref properties, "invisibleMode", InvisibleMode);

			SDLayoutHelper.SetProperty(ref properties, "inviteMessage", GetInviteMessage());

			var dataNode = (XmlNode)tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");

			if (dataNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			foreach (KeyValuePair<string, object> prop in properties)
				dataNode.SetProperty(prop.Key, prop.Value);

		}


		/// <summary>
		/// Non-empty content requires the named textblock in the template, or the method throws.
		/// The textblock then gets the caption and the resolved control name. Empty or null content
		/// removes the textblock and its parent element. This drops the same column that
		/// UpdateColumnsProperty leaves out.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			var textblockNode = (XmlNode)tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			if (!string.IsNullOrEmpty(content))
			{
				if (textblockNode == null)
				{
					throw new SDPanelDesignerException(
					String.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}
				textblockNode.SetProperty("caption", content);
				textblockNode.SetProperty("controlName", controlName);

			}
			else if (textblockNode != null)
			{
				var dataNode = textblockNode.ParentNode;
				dataNode.RemoveChild(textblockNode);
				dataNode.ParentNode.RemoveChild(dataNode);
			}
		}

		private string GetInviteMessage()
		{
			// In InviteMessage layout the description is shown as the field's invite text instead
			// of a label.
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
			{
				return Description;
			}
			return InviteMessage;
		}

		/// <summary>
		/// An empty Description always means no label, whatever the layout. The InviteMessage
		/// layout also gives no label, because the text appears as the invite message. Any enum
		/// value not listed falls through to the exception.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
			if (string.IsNullOrEmpty(Description))
			{
				return LabelPositionEnum.None;
			}

			var layout = this.DescriptionLayout;
			switch (layout)
			{
				case DescriptionLayoutEnum.None:
				case DescriptionLayoutEnum.InviteMessage:
					return LabelPositionEnum.None;
				case DescriptionLayoutEnum.PlatformDefault:
					return LabelPositionEnum.PlatformDefault;
				case DescriptionLayoutEnum.Bottom:
					return LabelPositionEnum.Bottom;
				case DescriptionLayoutEnum.Left:
					return LabelPositionEnum.Left;
				case DescriptionLayoutEnum.Right:
					return LabelPositionEnum.Right;
				case DescriptionLayoutEnum.Top:
					return LabelPositionEnum.Top;
			}

			throw new SDPanelDesignerException(
						String.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
		}

		private bool AnySiblingContainsImage()
		{
			// Parent.Children includes this node, so its own image counts. A null Parent is not
			// handled here.
			return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		/// <summary>
		/// The loop body runs at most once. Null is returned when the reference is null, cannot be
		/// resolved, or resolves to something that is not an Attribute.
		/// </summary>
		private Attribute GetAttribute()
		{
			KBObject obj = null;
			while (obj == null && Attribute != null)
			{
				obj = Attribute.GetKBObject(FormDesignerPart.Model);
				if (!(obj is Attribute))
				{
					return null;
				}
			}
			return (Attribute)obj;
		}

		public override int GetHelpPageId()
		{
			return 19988;
		}
	}
}
