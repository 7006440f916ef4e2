/*
 * Models one attribute field of a panel designer tree and turns it into layout XML. Its properties
 * live in the base node's property bag, and GetDefaultValue fills gaps from the referenced
 * attribute or the parent AttributesNode. GetLayout deep-copies the "FieldDefinitionTable"
 * template table and then fills or removes the left and right texts, the data control and the
 * descriptive image. It then rebuilds columnsStyle so the columns match the cells kept, and
 * renames the table last. Each template element is found by its template controlName before it is
 * renamed.
 */
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Misc;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.ComponentModel;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids passed to GetControlNameFromId in GetLayout (LeftText, RightText, DescriptiveImage,
	/// FieldContainer) match the ControlDef ids declared here.
	/// </summary>
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))] //If Visible == false
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))] //If NoSkip == true	
	[ControlDef("RightText", default(ControlType_Enum), ControlVisibilityType_Enum.Always, "RightText_{InternalName}", false)]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(Icons))]
	[ControlDef("Attribute", default(ControlType_Enum), ControlVisibilityType_Enum.Always, "Att_{InternalName}", false)]
	[ControlDef("DescriptiveImage", default(ControlType_Enum), ControlVisibilityType_Enum.Always, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("FieldContainer", default(ControlType_Enum), ControlVisibilityType_Enum.Always, "FieldContainer_{InternalName}", false)]
	[NodeDefinition("Attribute", false,
		@"LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "Attribute",
		ImageProperties = "ElementRelativePosition:Visible:Required"
		)]
	[ControlDef("LeftText", default(ControlType_Enum), ControlVisibilityType_Enum.Always, "LeftText_{InternalName}", false)]
	public class AttributeNode :
		BaseDesignerNode,
		INodeIsVisibleProperty,
		ISDLayoutGenerator,
		INodeGetDefaultValue,
		INoSkip,
		IGridAttributeNode,
		IDescriptiveImageNode
	{
		public override string ImageName
		{
			// Only Visible and NoSkip vary; the other two flags are always true and false for this
			// node.
			get { return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false); }
		}

		public override string InternalCaption
		{
			get
			{
				// With no attribute reference set yet, the base caption is shown instead of the
				// attribute name.
				if (Attribute == null)
					return base.InternalCaption;

				return Attribute.GetName(FormDesignerPart.Model);
			}
		}

		/// <summary>
		/// The reference must name an existing Attribute object; None is not allowed.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// The default comes from GetDefaultValue, which uses the referenced attribute's
		/// ContextualTitleProperty.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		[NodePropertyDefinition]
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
		/// The default comes from GetDefaultValue, which copies DescriptionsLayout from the
		/// enclosing AttributesNode.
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
		[DefaultValue(true)]
		[Category("Form")]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Form")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// IsVisibleProperty hides this property while DescriptionLayout is InviteMessage, because
		/// GetInviteMessage then uses Description instead.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		/// <summary>
		/// The default is the DefaultAttributeClass of the immediate parent, when that parent is an
		/// AttributesNode.
		/// </summary>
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
		/// Returns true only when it produced a value; unknown property names leave value null and
		/// return false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			if (propertyName == "DescriptionLayout")
			{
				// Uses GetParent here, while the Class default only casts the direct Parent.
				AttributesNode container = GetParent<AttributesNode>();

				if (container != null)
					value = container.DescriptionsLayout;

				return value != null;
			}

			if (propertyName == "Description")
			{
				Attribute a = GetAttribute();
				if (a != null)
				{
					// Returns true once the attribute resolves; an unset or non-Attribute
					// reference falls through and returns false.
					value = a.ContextualTitleProperty;
					return true;
				}
			}
			else if (propertyName == "Class")
			{
				// The null-conditional gives null when the parent is not an AttributesNode, so the
				// method returns false.
				value = (this.Parent as AttributesNode)?.DefaultAttributeClass;
			}


			return value != null;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only InviteMessage can be hidden; every other property is always visible.
			return (propertyName != "InviteMessage" || DescriptionLayout != DescriptionLayoutEnum.InviteMessage);
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The template is searched in layoutRoot; a layout without this table cannot be
			// generated and throws.
			XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (tableNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// ImportNode into a new document makes a deep copy, so the edits below never touch the
			// template in layoutRoot.
			XmlNode generated = (new XmlDocument()).ImportNode(tableNode, true);

			UpdateSideTextContent(generated, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(generated, "RightText", RightText, GetControlNameFromId("RightText"));

			UpdateFieldContent(generated);
			UpdateDescriptiveImage(generated);

			// Runs after the cell removals but reads property values and siblings, not the
			// remaining XML.
			UpdateColumnsProperty(generated);

			// The table is renamed last; the inner lookups above search by template names, not by
			// this one.
			SDLayoutHelper.SetProperty(generated, "controlName", GetControlNameFromId("FieldContainer"));

			return generated.OuterXml;
		}

		/// <summary>
		/// Expects columnsStyle to hold four entries: image, left label, control and right label.
		/// Example: "a;b;c;d" with LeftText "Name", empty RightText and no sibling image gives
		/// "b;c". A value with fewer entries throws IndexOutOfRangeException once a missing index
		/// is read.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			string[] dscInfo = tableNode.Attributes["columnsStyle"].Value.Split(';');
			List<string> newStyle = new List<string>();

			//Image position
			if (AnySiblingContainsImage())
				newStyle.Add(dscInfo[0]);

			//Label
			if (!string.IsNullOrEmpty(LeftText))
				newStyle.Add(dscInfo[1]);

			// Control
			newStyle.Add(dscInfo[2]);

			//Label2
			if (!string.IsNullOrEmpty(RightText))
				newStyle.Add(dscInfo[3]);

			string newClass = string.Join(";", newStyle.ToArray());
			tableNode.Attributes["columnsStyle"].Value = newClass;
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			// The lookup happens before the branch, so the removal path below can use the same
			// node.
			XmlNode descriptiveImage = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			// A set image must have a template slot; it is filled and given this node's control
			// name.
			if (DescriptiveImage != null)
			{
				if (descriptiveImage == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

				SDLayoutHelper.SetProperty(descriptiveImage, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(descriptiveImage, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else
			{
				//Delete descriptiveImage
				if (descriptiveImage != null)
				{
					// The image is removed, but its cell stays while any sibling still has an
					// image. This matches the image column that UpdateColumnsProperty keeps.
					XmlNode fld = descriptiveImage.ParentNode;
					fld.RemoveChild(descriptiveImage);

					if (!AnySiblingContainsImage())
						fld.ParentNode.RemoveChild(fld);
				}
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// Control info properties go into the dictionary before the fixed properties below are
			// set.
			ControlInfoNode ciNode = base.GetChildByType<ControlInfoNode>();
			if (ciNode != null) ciNode.SetControlInfoProperties(props);
		}


		private void UpdateFieldContent(XmlNode tableNode)
		{

			Dictionary<string, object> props = new Dictionary<string, object>();

			AddControlInfoToProperties(props);

			SDLayoutHelper.SetProperty(ref props, "attribute", Attribute.GetName(FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
			// readonly is always true for this node.
			SDLayoutHelper.SetProperty(ref props, "readonly", true);

			if (Class != null)
				SDLayoutHelper.SetProperty(ref props, "class", Class);

			SDLayoutHelper.SetProperty(ref props, "visible", Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

			// The target is the template's data element whose attribute is "&Variable". It is
			// found before the loop writes the collected properties onto it.
			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (dataNode == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (KeyValuePair<string, object> prop in props)
			{
				SDLayoutHelper.SetProperty(dataNode, prop.Key, prop.Value);
			}
		}

		/// <summary>
		/// Empty or null content removes the textblock and its parent cell, so the cell needs a
		/// parent of its own.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode sideText = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			if (!string.IsNullOrEmpty(content))
			{
				if (sideText == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

				SDLayoutHelper.SetProperty(sideText, "caption", content);
				SDLayoutHelper.SetProperty(sideText, "controlName", controlName);
			}
			else
			{
				//Delete sideText
				if (sideText != null)
				{
					XmlNode lblText = sideText.ParentNode;
					lblText.RemoveChild(sideText);
					// The side-text cell is always removed, unlike the image cell, which may stay
					// for its siblings.
					lblText.ParentNode.RemoveChild(lblText);
				}
			}
		}

		private string GetInviteMessage()
		{
			// Example: with layout InviteMessage and Description "Email", the invite message is
			// "Email", and the InviteMessage property is ignored.
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return Description;

			return InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			DescriptionLayoutEnum layout = DescriptionLayoutEnum.None;
			// An empty Description forces None whatever the layout; for example, Left with no
			// description gives no label.
			if (!string.IsNullOrEmpty(Description))
			{
				layout = DescriptionLayout;
			}

			switch (layout)
			{
				// InviteMessage shows the description inside the control, so no label position is
				// used.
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
				// Any enum value not mapped above throws and names the stored DescriptionLayout
				// and this node.
				default:
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
			}

		}

		private bool AnySiblingContainsImage()
		{
			// Parent.Children includes this node, and only children that implement
			// IDescriptiveImageNode are checked.
			return this.Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		private Attribute GetAttribute()
		{
			//Attribute is not an ObjectReference, Attribute property of AttributeNode is. Using APIs for getting Attribute.
			if (Attribute != null)
			{
				// The reference is resolved against the model; null comes back when it is unset or
				// names something other than an Attribute.
				KBObject kbObject = Attribute.GetKBObject(FormDesignerPart.Model);
				if (kbObject != null && kbObject is Attribute)
					return (Attribute)kbObject;
			}

			return null;
		}

		public override int GetHelpPageId()
		{
			// A fixed help page id for this node type.
			return 19988;
		}
	}
}
