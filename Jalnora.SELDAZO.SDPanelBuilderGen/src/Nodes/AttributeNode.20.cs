/*
 * Provides a designer node for one attribute field. It keeps its settings in a property bag, takes
 * default values from its attribute and from a parent AttributesNode, and renders itself as SD
 * layout XML. GetLayout finds a template table in the given layout, deep-copies it, then edits the
 * copy in a fixed order: container name, left and right side texts, the field's data node, the
 * descriptive image, and the columnsStyle list. The edited copy's outer XML is returned, and the
 * template in the layout root is left untouched.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using System.Xml;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Validation;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Properties.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Common.Helpers.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Properties.Definition;
using Jalnora.Packages.Patterns;
using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Properties.Controls.BrowseInformation;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Utils;
using VisibleResolverAttribute = Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids passed to GetControlNameFromId in GetLayout and its helpers (FieldContainer,
	/// LeftText, RightText, DescriptiveImage) match the first argument of these control
	/// definitions.
	/// </summary>
	[ControlDef("FieldContainer", ControlType_Enum.Default, ControlVisibilityType_Enum.Visible, "FieldContainer_{InternalName}", false)]
	[ControlDef("Attribute", ControlType_Enum.Default, ControlVisibilityType_Enum.Visible, "Att_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Default, ControlVisibilityType_Enum.Visible, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.Default, ControlVisibilityType_Enum.Visible, "RightText_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Default, ControlVisibilityType_Enum.Visible, "LeftText_{InternalName}", false)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "Attribute",
		ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons))]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			get
			{
				// The icon depends only on the Visible and NoSkip flags; the other two arguments
				// are fixed.
				return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
			}
		}

		public override string InternalCaption
		{
			get
			{
				// With no attribute referenced, the caption falls back to the base one; otherwise
				// it is the attribute's name resolved against the designer model.
				if (Attribute == null)
				{
					return base.InternalCaption;
				}
				else
				{
					return Attribute.GetName(FormDesignerPart.Model);
				}
			}
		}

		/// <summary>
		/// Required, with no None option; UpdateFieldContent dereferences it without a null check,
		/// so layout generation expects it to be set.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// The default comes from GetDefaultValue, which uses the referenced attribute's contextual
		/// title.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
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

		/// <summary>
		/// The default comes from GetDefaultValue, which reads DescriptionsLayout from the
		/// AttributesNode parent.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver()]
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

		/// <summary>
		/// Visibility is decided by IsVisibleProperty, which hides this property while
		/// DescriptionLayout is InviteMessage, because Description is then used as the invite
		/// message.
		/// </summary>
		[NodePropertyDefinition]
		[VisibleResolver("DescriptionLayout")]
		[Category("Form")]
		[DefaultValue("")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition]
		[VisibleResolver("OnParentChange")]
		[Category("Form")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinition]
		[VisibleResolver("OnParentChange")]
		[Category("Form")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		/// <summary>
		/// The default comes from the immediate parent's DefaultAttributeClass, and only when that
		/// parent is an AttributesNode.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Appearance")]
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
		/// Returns true only when a default was produced; unknown property names yield null and
		/// false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if(propertyName == "Description")
			{
				Jalnora.Genexus.Common.Objects.Attribute att = GetAttribute();
				if (att != null)
				{
					// When Attribute is unset or does not resolve to an Attribute object, there is
					// no default description.
					value = att.ContextualTitleProperty;
					return true;
				}
				value = null;
				return false;
			}
			else if (propertyName == "DescriptionLayout")
			{
				value = null;

				// This branch uses GetParent<AttributesNode>(), while the Class branch below only
				// checks the immediate Parent.
				AttributesNode att = GetParent<AttributesNode>();
				if (att == null)
				{
					value = null;
				}
				else
				{
					value = att.DescriptionsLayout;
				}
				// Success is reported only when a non-null value was obtained.
				return value != null;
			}
			else if (propertyName == "Class")
			{
				value = null;

				AttributesNode att = Parent as AttributesNode;
				if (att == null)
				{
					value = null;
				}
				else
				{
					value = att.DefaultAttributeClass;
				}
				return value != null;
			}

			value = null;
			return false;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property except InviteMessage is visible. For example, InviteMessage with
			// DescriptionLayout Top is visible, but with DescriptionLayout InviteMessage it is
			// hidden.
			return (propertyName != "InviteMessage") || (this.DescriptionLayout != Helpers.DescriptionLayoutEnum.InviteMessage);
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Takes the first descendant table whose controlName is FieldDefinitionTable; a layout
			// without one cannot be generated.
			XmlNode tableNode = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));

			if (tableNode == null)
			{
				throw new SDPanelDesignerException(String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}

			// Importing with deep set to true yields a full copy, so the removals and property
			// edits below never reach layoutRoot's document.
			XmlNode tableNodeNew = (XmlNode)new XmlDocument().ImportNode(tableNode, true);

			//Update controlName parameter to FieldContainer table node
			SDLayoutHelper.SetProperty(tableNodeNew as XmlElement, "controlName", GetControlNameFromId("FieldContainer"));
			
			// An empty side text removes its textblock and the cell holding it; a non-empty one
			// fills the caption and renames the control.
			UpdateSideTextContent(tableNodeNew, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(tableNodeNew, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(tableNodeNew);
			UpdateDescriptiveImage(tableNodeNew);
			// Runs last; it decides which columns to keep from LeftText, RightText and the
			// siblings' images, independently of the cell removals above.
			UpdateColumnsProperty(tableNodeNew);

			//Replace xml
			return tableNodeNew.OuterXml;
		}

		/// <summary>
		/// Updates "columnsStyle" attribute in "Attribute" node.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			XmlAttribute columnsStyle = tableNode.Attributes["columnsStyle"];
			if (columnsStyle == null)
			{
				// Without a columnsStyle attribute, the table's columns are left as in the
				// template.
				return;
			}

			// The list is read by position as image, left text, field, right text, so it must hold
			// at least as many entries as the indexes reached. For example, "a;b;c;d" with no
			// sibling image, LeftText "Name" and an empty RightText becomes "b;c".
			string[] columns = columnsStyle.Value.Split(';');
			List<string> newcolumnsStyle = new List<string>();

			//Image
			if (AnySiblingContainsImage())
			{
				// The image column is kept when any child of the parent has an image, even if this
				// node has none.
				newcolumnsStyle.Add(columns[0]);
			}

			//LeftText
			if (!string.IsNullOrEmpty(LeftText))
			{
				newcolumnsStyle.Add(columns[1]);
			}

			//Field (always present)
			newcolumnsStyle.Add(columns[2]);

			//RightText
			if (!string.IsNullOrEmpty(RightText))
			{
				newcolumnsStyle.Add(columns[3]);
			}

			string columnsStyleNewValue = string.Join(";", newcolumnsStyle.ToArray());
			tableNode.Attributes["columnsStyle"].Value = columnsStyleNewValue;
		}

		/// <summary>
		/// Updates the <code>Image</code> node with a new descriptive image
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			// The template's image control is looked up by the fixed control name
			// DescriptiveImage.
			XmlNode imgNode = tableNode.SelectSingleNode(String.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			// No image selected
			if (DescriptiveImage == null)
			{
				if (imgNode != null)
				{
					// Remove the image control
					XmlNode parent = imgNode.ParentNode;
					parent.RemoveChild(imgNode);

					// Remove the whole parent (Cell) node when no sibling shows an image
					if (!AnySiblingContainsImage())
					{
						XmlNode grandpa = parent.ParentNode;
						grandpa.RemoveChild(parent);
					}
				}
			}
			else
			{
				if (imgNode == null)
				{
					// With an image selected, the template must provide the image control.
					throw new SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}

				// Update reference and control name
				SDLayoutHelper.SetProperty(imgNode as XmlElement, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(imgNode as XmlElement, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
		}

		/// <summary>
		/// Updates FieldContent Node (to include variable).
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			// Properties are gathered first, control-info ones before the fixed defaults, and then
			// written onto the data node in one pass.
			Dictionary<string, object> props = new Dictionary<string, object>();

			AddControlInfoToProperties(props);

			//Add default properties
			SDLayoutHelper.SetProperty(ref props, "attribute", Attribute.GetName(FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
			// The field is always emitted as read-only.
			SDLayoutHelper.SetProperty(ref props, "readonly", true);

			//Add if class is set
			if (Class != null)
			{
				SDLayoutHelper.SetProperty(ref props, "class", Class);
			}

			SDLayoutHelper.SetProperty(ref props, "visible", Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

			// The field's data node is the one whose attribute is "&Variable" in the template;
			// each gathered property is then set on it.
			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (dataNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			foreach (KeyValuePair<string, object> entry in props)
			{
				SDLayoutHelper.SetProperty(dataNode as XmlElement, entry.Key, entry.Value);
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
			// The ControlInfoNode child is optional; when it is absent, no extra properties are
			// added.
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				controlInfoNode.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// Gets the InviteMessage, depending on the layout.
		/// </summary>
		private string GetInviteMessage()
		{
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
			{
				// In this layout the description itself becomes the invite message, and the
				// InviteMessage property is ignored.
				return Description;
			}
			return InviteMessage;
		}

		/// <summary>
		/// Returns the appropiate LabelPosition based on the DescriptionLayout
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
			// An empty description gives no label whatever the layout. For example, Description ""
			// with layout Top gives None.
			if (String.IsNullOrEmpty(Description))
				return LabelPositionEnum.None;

			DescriptionLayoutEnum layout = DescriptionLayout;

			switch (layout)
			{
				// No label is produced here, because the description is shown through the invite
				// message instead.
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
					// Any other layout value throws, naming the layout and this node's
					// InternalName.
					throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
			}
		}

		/// <summary>
		/// Determines whether any child of the parent node contains a descriptive image.
		/// </summary>
		private bool AnySiblingContainsImage()
		{
			// Parent is used without a null check, so the node must be attached to a parent. Only
			// children implementing IDescriptiveImageNode are considered.
			return Parent.Children.Where(a => (a is IDescriptiveImageNode)).Any(a => ((a as IDescriptiveImageNode).DescriptiveImage != null));
		}

		private Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
		{
			if (Attribute != null)
			{
				KBObject obj = Attribute.GetKBObject(FormDesignerPart.Model);
				// The reference is resolved against the designer model; an object that is not an
				// Attribute yields null.
				return obj as Jalnora.Genexus.Common.Objects.Attribute;
			}
			return null;
		}

		public override int GetHelpPageId()
		{
			return 19988;
		}

		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			// Only the first textblock with the given control name is affected.
			XmlNode textblockNode = tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]",textblockControlName));

			if (String.IsNullOrEmpty(content))
			{
				// Remove the textblock together with its cell
				if (textblockNode != null)
				{
					XmlNode parent = textblockNode.ParentNode;
					parent.RemoveChild(textblockNode);
					// The textblock's parent cell is removed from its own parent; a template
					// without the textblock is left unchanged.
					parent.ParentNode.RemoveChild(parent);
				}
			}
			else
			{
				if (textblockNode == null)
				{
					// Non-empty content requires the template to provide the textblock.
					throw new SDPanelDesignerException(String.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}

				// Update textblock control with content
				SDLayoutHelper.SetProperty(textblockNode as XmlElement, "caption", content);

				// Update control name
				SDLayoutHelper.SetProperty(textblockNode as XmlElement, "controlName", controlName);
			}
		}
	}
}
