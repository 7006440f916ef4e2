/*
 * Binds one knowledge-base attribute into a panel layout and renders it as an XML field table. The
 * node's values live in its property bag. GetDefaultValue fills Description from the referenced
 * attribute, and Class and DescriptionLayout from an AttributesNode parent. IsVisibleProperty
 * hides InviteMessage when the description serves as the invite message. GetLayout copies a
 * template table and fills or strips its side-text, field and image cells. It then trims
 * columnsStyle to match, so the result depends on sibling nodes as well as this node.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using LanviRa.Resources;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("FieldContainer", ControlType_Enum.Frame, ControlVisibilityType_Enum.Always, "FieldContainer_{InternalName}", false)]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("DescriptiveImage", ControlType_Enum.Frame, ControlVisibilityType_Enum.Always, "DescriptiveImage_{InternalName}", false)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("Attribute", ControlType_Enum.Frame, ControlVisibilityType_Enum.Always, "Att_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Frame, ControlVisibilityType_Enum.Always, "LeftText_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.Frame, ControlVisibilityType_Enum.Always, "RightText_{InternalName}", false)]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, INoSkip, ISDLayoutGenerator, IGridAttributeNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			get
			{
				// The icon is picked from the current Visible and NoSkip values, so toggling
				// either flag changes the icon shown for the node.
				return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
			}
		}

		public override string InternalCaption
		{
			get
			{
				// With no attribute chosen yet, the caption falls back to the base node's caption.
				if (Attribute != null)
					return Attribute.GetName(FormDesignerPart.Model);

				return base.InternalCaption;
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		[NodePropertyDefinition]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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

		/// <summary>
		/// Get default value for the specified property.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="properties">Property bag.</param>
		/// <param name="value">The default value requested.</param>
		/// <returns>True if it has a default value. False otherwise.</returns>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Description comes from the resolved attribute's ContextualTitleProperty. If the
			// reference does not resolve to an Attribute, control falls through to the end and
			// returns false with a null value.
			if (propertyName == "Description")
			{
				Jalnora.Genexus.Common.Objects.Attribute a = GetAttribute();
				if (a != null)
				{
					value = a.ContextualTitleProperty;
					return true;
				}
			}
			else if (propertyName == "Class")
			{
				// Class reads only the immediate Parent. DescriptionLayout below asks GetParent
				// for an AttributesNode instead.
				value = null;
				if (Parent is AttributesNode)
				{
					value = (Parent as AttributesNode).DefaultAttributeClass;
				}
				return value != null;
			}
			else if (propertyName == "DescriptionLayout")
			{
				value = null;
				AttributesNode p = base.GetParent<AttributesNode>();
				if (p != null)
				{
					value = p.DescriptionsLayout;
				}
				return value != null;
			}
			value = null;
			return false;
		}

		/// <summary>
		/// Get the visibility of the specified property
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// When the layout is InviteMessage, the Description text is used as the invite message
			// (see GetInviteMessage), so the separate InviteMessage property is hidden.
			if (propertyName == "InviteMessage")
				return (DescriptionLayout != DescriptionLayoutEnum.InviteMessage);

			return true;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The template must contain a table whose controlName is FieldDefinitionTable; without
			// it layout generation stops with a designer exception.
			XmlNode chunk = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));

			if (chunk == null)
				throw new Exception.SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// Importing into a fresh XmlDocument makes a deep copy, so the removals and edits
			// below never alter the shared layoutRoot template.
			XmlNode result = new XmlDocument().ImportNode(chunk, true);

			// Side-text and image cells are removed before UpdateColumnsProperty runs. That method
			// drops the matching columnsStyle entries under the same conditions, keeping cells and
			// column styles in step.
			UpdateSideTextContent(result, "LeftText", LeftText, GetControlNameFromId("LeftText"));

			UpdateSideTextContent(result, "RightText", RightText, GetControlNameFromId("RightText"));

			UpdateFieldContent(result);

			UpdateDescriptiveImage(result);

			UpdateColumnsProperty(result);

			// The copied table is renamed last, giving each node's container its own control name.
			SDLayoutHelper.SetProperty(result, "controlName", GetControlNameFromId("FieldContainer"));

			return result.OuterXml;
		}

		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			string[] values;
			List<string> outputs;
			if (tableNode.Attributes["columnsStyle"] != null)
			{
				// columnsStyle needs at least four semicolon-separated entries, in the order
				// image, left text, field, right text. For example, "10%;20%;50%;20%" with no
				// image anywhere, LeftText set and RightText empty becomes "20%;50%".
				values = tableNode.Attributes["columnsStyle"].Value.Split(';');
				outputs = new List<string>();

				// The image column stays if any sibling, this node included, has a descriptive
				// image. This keeps attribute rows aligned even when this node shows no image.
				if (AnySiblingContainsImage())
					outputs.Add(values[0]);

				if (!String.IsNullOrEmpty(LeftText))
					outputs.Add(values[1]);

				// The field column is always kept.
				outputs.Add(values[2]);

				if (!String.IsNullOrEmpty(RightText))
					outputs.Add(values[3]);

				string result = String.Join(";", outputs.ToArray());

				tableNode.Attributes["columnsStyle"].Value = result;
			}
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode node = tableNode.SelectSingleNode(String.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			// With no image, only the image element is removed. Its enclosing cell is also dropped
			// only when no sibling uses an image, mirroring the column rule in
			// UpdateColumnsProperty.
			if (this.DescriptiveImage == null)
			{
				if (node != null)
				{
					XmlNode parent = node.ParentNode;
					parent.RemoveChild(node);

					if (!AnySiblingContainsImage())
						parent.ParentNode.RemoveChild(parent);
				}
			}
			else
			{
				// An image is configured but the template lacks the DescriptiveImage element, so
				// generation cannot continue.
				if (node == null)
					throw new Exception.SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

				SDLayoutHelper.SetProperty(node, "image", DescriptiveImage);

				SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			// Properties are collected first and then written in one pass onto the template's
			// placeholder data element.
			Dictionary<String, object> props = new Dictionary<string, object>();

			// Properties from a ControlInfoNode child, when one exists, go into the dictionary
			// before the attribute-derived ones.
			AddControlInfoToProperties(props);

			// Attribute is declared NotNull, so its name is read here without a null check.
			SDLayoutHelper.SetProperty(ref props, "attribute", Attribute.GetName(FormDesignerPart.Model));

			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());

			SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);

			// The generated field is always marked read-only.
			SDLayoutHelper.SetProperty(ref props, "readonly", true);

			// The class is written only when one is set or was defaulted from the parent, leaving
			// the template's value otherwise.
			if (Class != null)
			{
				SDLayoutHelper.SetProperty(ref props, "class", Class);
			}
			SDLayoutHelper.SetProperty(ref props, "visible", Visible);

			SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);

			SDLayoutHelper.SetProperty(ref props, "inviteMessage", this.GetInviteMessage());

			// The template marks the field with the placeholder attribute "&Variable". The loop
			// below overwrites its attribute with the real name.
			XmlNode node = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");

			if (node == null)
				throw new Exception.SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (KeyValuePair<String, object> kvp in props)
			{
				SDLayoutHelper.SetProperty(node, kvp.Key, kvp.Value);
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode innerNode = GetChildByType<ControlInfoNode>();

			if (innerNode != null)
				innerNode.SetControlInfoProperties(props);
		}

		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			var slide = tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			// Empty side text removes both the textblock and its enclosing cell. Leaving the empty
			// cell would keep a column that UpdateColumnsProperty has already dropped from
			// columnsStyle.
			if (String.IsNullOrEmpty(content))
			{
				if (slide != null)
				{
					XmlNode parent = slide.ParentNode;
					parent.RemoveChild(slide);

					XmlNode grandPa = parent.ParentNode;
					grandPa.RemoveChild(parent);
				}
			}
			else
			{
				// Non-empty text needs a matching textblock in the template, otherwise a designer
				// exception is thrown.
				if (slide == null)
				{
					throw new Exception.SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}

				SDLayoutHelper.SetProperty(slide, "caption", content);
				SDLayoutHelper.SetProperty(slide, "controlName", controlName);
			}
		}

		private string GetInviteMessage()
		{
			// In InviteMessage layout the description doubles as the invite message, and
			// GetLabelPosition suppresses the label.
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return this.Description;

			return this.InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// An empty description yields no label whatever the layout. For example, Description
			// "Name" with layout Left gives Left, but with layout InviteMessage gives None, and
			// "Name" appears as the invite message instead.
			if (String.IsNullOrEmpty(Description))
				return LabelPositionEnum.None;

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
					// Any layout value not mapped above stops generation, and the message names
					// the layout and this node's internal name.
					throw new Exception.SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));

			}
		}

		private bool AnySiblingContainsImage()
		{
			// Parent.Children includes this node itself, and the method needs a non-null Parent.
			return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		private Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
		{
			if (this.Attribute != null)
			{
				// Returns null both when the reference does not resolve and when it resolves to
				// something other than an Attribute.
				KBObject o = Attribute.GetKBObject(FormDesignerPart.Model);
				if (o != null && o is Jalnora.Genexus.Common.Objects.Attribute)
					return (Jalnora.Genexus.Common.Objects.Attribute)o;
			}
			return null;
		}

		public override int GetHelpPageId()
		{
			return 19988;
		}
	}
}
