/*
 * AttributeNode is a designer node that binds one knowledge-base attribute to a form field and
 * produces that field's panel layout XML. Its properties are stored through GetPropertyValue and
 * SetPropertyValue. GetDefaultValue fills unset Class, Description and DescriptionLayout from the
 * parent AttributesNode or from the referenced attribute. GetLayout deep-copies the
 * "FieldDefinitionTable" template and fills or removes its parts: side texts first, then the data
 * field, then the image, then column styles. The column step comes last because it must match the
 * cells the earlier steps kept.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRa.Resources;
using Artech.Common.Properties;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.FormDesigner;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Engine;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Engine.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Controls;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef ids ("FieldContainer", "DescriptiveImage", "LeftText", "RightText",
	/// "Attribute") are the ids this class passes to GetControlNameFromId when renaming controls in
	/// the generated layout.
	/// </summary>
	[NodeDefinition("Attribute",
					false,
					"LanviRa.Resources.Icons, Attribute",
					typeof(LanviRa.Resources.Icons),
					InternalNameVisible = true,
					InternalNameDescription = "Name",
					CaptionProperties = "Attribute",
					ImageProperties = "NoSkip:Visible:Required")]
	[ControlDef("FieldContainer", ControlType_Enum.TABLE, ControlVisibilityType_Enum.Conditional,
				"FieldContainer_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.TABLE, ControlVisibilityType_Enum.Conditional,
				"DescriptiveImage_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.TABLE, ControlVisibilityType_Enum.Conditional,
				"LeftText_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.TABLE, ControlVisibilityType_Enum.Conditional,
				"RightText_{InternalName}", false)]
	[ControlDef("Attribute", ControlType_Enum.TABLE, ControlVisibilityType_Enum.Conditional,
				"Att_{InternalName}", false)]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]

	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			get
			{
				return IconHelper.GetIconNameFromProperties(true, this.Visible, this.NoSkip, false);
			}
		}

		public override string InternalCaption
		{
			get
			{
				// Until an attribute is referenced, the base caption is shown; after that, the
				// caption is the attribute's name resolved through the form designer part's model.
				if (this.Attribute == null)
				{
					return base.InternalCaption;
				}
				else
				{
					return Attribute.GetName(this.FormDesignerPart.Model);
				}
			}
		}
		/// <summary>
		/// Required reference (NotNull, AllowNone = false); UpdateFieldContent calls GetName on it
		/// without a null check, so layout generation needs it set.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { this.SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// Its default comes from GetDefaultValue("Description"), which returns the referenced
		/// attribute's ContextualTitleProperty.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { this.SetPropertyValue("DescriptiveImage", value); }
		}

		/// <summary>
		/// Its default comes from GetDefaultValue, which reads DescriptionsLayout from an
		/// AttributesNode parent.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { this.SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { this.SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// IsVisibleProperty hides this property when DescriptionLayout is InviteMessage, because
		/// GetInviteMessage then uses Description instead.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		[Category("Form")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { this.SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { this.SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { this.SetPropertyValue("RightText", value); }
		}

		/// <summary>
		/// Its default comes from GetDefaultValue, which reads DefaultAttributeClass from a direct
		/// AttributesNode parent.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Appearance")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { this.SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get
			{
				return GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}
			set
			{
				this.SetPropertyValue("InvisibleMode", value);
			}
		}


		/// <summary>
		/// Returns true only when a default was found, leaving it in value; every other path sets
		/// value to null and returns false, including any property name other than Class,
		/// Description and DescriptionLayout.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			Jalnora.Genexus.Common.Objects.Attribute attribute;

			if (propertyName == "Class")
			{
				value = null;

				if (this.Parent is AttributesNode)
				{
					AttributesNode attributesNode = this.Parent as AttributesNode;
					value = attributesNode.DefaultAttributeClass;
				}
				// False when the direct parent is not an AttributesNode or its
				// DefaultAttributeClass is null.
				return value != null;
			}
			else if (propertyName == "Description")
			{
				attribute = this.GetAttribute();

				if (attribute != null)
				{
					value = attribute.ContextualTitleProperty;
					return true;
				}
				else
				{
					value = null;
					return false;
				}
			}
			else if (propertyName == "DescriptionLayout")
			{
				value = null;

				// Unlike the Class branch, this uses GetParent<AttributesNode>() rather than
				// checking Parent directly.
				AttributesNode attributesNode = this.GetParent<AttributesNode>();
				if (attributesNode != null)
				{
					value = attributesNode.DescriptionsLayout;
				}
				return value != null;
			}

			value = null;
			return false;
		}

		/// <summary>
		/// Every property is visible except InviteMessage while DescriptionLayout is InviteMessage.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return propertyName != "InviteMessage" || DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (tableNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}

			// ImportNode into a fresh XmlDocument makes a deep copy, so the edits below never
			// alter the template under layoutRoot.
			XmlNode table = new XmlDocument().ImportNode(tableNode, true);

			this.UpdateSideTextContent(table, "LeftText", this.LeftText, this.GetControlNameFromId("LeftText"));
			this.UpdateSideTextContent(table, "RightText", this.RightText, this.GetControlNameFromId("RightText"));
			this.UpdateFieldContent(table);
			this.UpdateDescriptiveImage(table);
			// Runs after the side-text and image steps so the remaining column styles match the
			// cells that are left.
			this.UpdateColumnsProperty(table);

			table.SetProperty("controlName", this.GetControlNameFromId("FieldContainer"));

			return table.OuterXml;
		}

		/// <summary>
		/// The template's columnsStyle is expected to hold at least four entries: image, left text,
		/// field, right text. For example, "a;b;c;d" with no sibling image, LeftText "Name" and
		/// empty RightText becomes "b;c". The field style is always kept.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			string[] styles;
			List<string> columnStyles;
			string columnStylesString;

			/* The columns property has the following format:
			 * columnStyle1; columnStyle2; columnStyle3; columnStyle4 */

			if (tableNode.Attributes["columnsStyle"] == null)
			{
				return;
			}

			styles = tableNode.Attributes["columnsStyle"].Value.Split(new char[] { (';') });

			columnStyles = new List<string>();

			// The image column depends on any sibling having an image, not just this node. This
			// matches UpdateDescriptiveImage, which keeps the empty image cell in that case.
			if (this.AnySiblingContainsImage())
			{
				columnStyles.Add(styles[0]);
			}

			if (!string.IsNullOrEmpty(LeftText))
			{
				columnStyles.Add(styles[1]);
			}

			columnStyles.Add(styles[2]);

			if (!string.IsNullOrEmpty(RightText))
			{
				columnStyles.Add(styles[3]);
			}

			columnStylesString = string.Join(";", columnStyles.ToArray());

			tableNode.Attributes["columnsStyle"].Value = columnStylesString;
		}

		/// <summary>
		/// With an image set, the template must contain an image named "DescriptiveImage", or an
		/// exception is thrown. Without one, the image element is removed, and so is its parent
		/// cell unless a sibling has an image.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode descriptiveImageNode;

			descriptiveImageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			if (this.DescriptiveImage != null)
			{
				if (descriptiveImageNode == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}

				descriptiveImageNode.SetProperty("image", DescriptiveImage);
				descriptiveImageNode.SetProperty("controlName", this.GetControlNameFromId("DescriptiveImage"));
			}
			else if (descriptiveImageNode != null)
			{
				XmlNode imageParentNode = descriptiveImageNode.ParentNode;
				imageParentNode.RemoveChild(descriptiveImageNode);

				if (!this.AnySiblingContainsImage())
				{
					imageParentNode.ParentNode.RemoveChild(imageParentNode);
				}
			}
		}

		/// <summary>
		/// If no ControlInfoNode child exists, props is left unchanged.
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
		/// Collects the field's properties in a dictionary and writes all of them onto the
		/// template's placeholder data element. "readonly" is always true, and "class" is only
		/// written when Class is set.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode fieldContainerNode;
			Dictionary<string, object> propsDic = new Dictionary<string, object>();

			AddControlInfoToProperties(propsDic);
			SDLayoutHelper.SetProperty(ref propsDic, "attribute", Attribute.GetName(this.FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref propsDic, "labelPosition", this.GetLabelPosition());
			SDLayoutHelper.SetProperty(ref propsDic, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref propsDic, "readonly", true);
			if (this.Class != null)
			{
				SDLayoutHelper.SetProperty(ref propsDic, "class", this.Class);
			}
			SDLayoutHelper.SetProperty(ref propsDic, "visible", this.Visible);
			SDLayoutHelper.SetProperty(ref propsDic, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref propsDic, "inviteMessage", this.GetInviteMessage());

			// The template marks the field slot with a data element whose attribute is
			// "&Variable"; it gets the real attribute name from propsDic.
			fieldContainerNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");

			if (fieldContainerNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			foreach (KeyValuePair<string, object> propValue in propsDic)
			{
				fieldContainerNode.SetProperty(propValue.Key, propValue.Value);
			}
		}

		/// <summary>
		/// Empty content removes the textblock and its parent cell, mirroring
		/// UpdateColumnsProperty, which drops that side's column. A missing textblock is only an
		/// error when content is non-empty.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textBlockNode;

			textBlockNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			if (string.IsNullOrEmpty(content))
			{
				if (textBlockNode != null)
				{
					XmlNode parentNode = textBlockNode.ParentNode;
					parentNode.RemoveChild(textBlockNode);
					// Removing the parent as well keeps an empty cell from holding a column whose
					// style was dropped.
					parentNode.ParentNode.RemoveChild(parentNode);
				}
				return;
			}

			if (textBlockNode != null)
			{
				textBlockNode.SetProperty("caption", content);
			}
			else
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
			}

			textBlockNode.SetProperty("controlName", controlName);
		}

		/// <summary>
		/// With the InviteMessage layout, the Description is shown as the invite message; otherwise
		/// the separate InviteMessage property is used.
		/// </summary>
		private string GetInviteMessage()
		{
			return (this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
				? this.InviteMessage
				: this.Description;
		}

		/// <summary>
		/// An empty Description gives None whatever the layout. InviteMessage also maps to None
		/// because the description is shown inside the field. Any enum value without a case reaches
		/// the exception naming the layout and node.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
			DescriptionLayoutEnum description;

			if (string.IsNullOrEmpty(this.Description))
				return LabelPositionEnum.None;

			description = this.DescriptionLayout;

			switch (description)
			{
				case DescriptionLayoutEnum.None:
				case DescriptionLayoutEnum.InviteMessage:
					return LabelPositionEnum.None;
				case DescriptionLayoutEnum.Top:
					return LabelPositionEnum.Top;
				case DescriptionLayoutEnum.Right:
					return LabelPositionEnum.Right;
				case DescriptionLayoutEnum.Bottom:
					return LabelPositionEnum.Bottom;
				case DescriptionLayoutEnum.Left:
					return LabelPositionEnum.Left;
				case DescriptionLayoutEnum.PlatformDefault:
					return LabelPositionEnum.PlatformDefault;
			}
			throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
		}

		/// <summary>
		/// True if any child of Parent that implements IDescriptiveImageNode has a non-null
		/// DescriptiveImage; Parent must be set.
		/// </summary>
		private bool AnySiblingContainsImage()
		{
			return this.Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		/// <summary>
		/// Returns null when the reference is unset or resolves to an object that is not an
		/// Attribute.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
		{
			KBObject parentKBObject;

			if (this.Attribute == null)
				return null;

			parentKBObject = this.Attribute.GetKBObject(this.FormDesignerPart.Model);

			if (parentKBObject is Jalnora.Genexus.Common.Objects.Attribute)
			{
				return parentKBObject as Jalnora.Genexus.Common.Objects.Attribute;
			}
			return null;
		}

		/// <summary>
		/// Returns a constant help page identifier; no node state is involved.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19988; //pagina de atributo.
		}
	}
}
