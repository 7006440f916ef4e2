/*
 * Represents one attribute field in a panel designer tree and turns it into a layout fragment.
 * Property values live in the node's property bag. GetDefaultValue fills gaps from the referenced
 * knowledge-base attribute or from an enclosing AttributesNode. GetLayout deep-copies the
 * "FieldDefinitionTable" table found under a layout root and fills or prunes that copy in a fixed
 * order: side texts, the data cell, the descriptive image, then the column styles. The column and
 * image-cell decisions both read sibling nodes under Parent, so the two stay in step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.SDPanelBuilderGen.Components;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.ObjectType;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The ControlDef ids "FieldContainer", "DescriptiveImage", "LeftText" and "RightText" are the
	// ids that GetLayout and its helpers pass to GetControlNameFromId.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Attribute", ImageProperties = "NoSkip:Visible:Required")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("FieldContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Data, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Visible, "FieldContainer_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("DescriptiveImage", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Data, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Visible, "DescriptiveImage_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LeftText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Data, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Visible, "LeftText_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("RightText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Data, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Visible, "RightText_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Attribute", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Data, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Visible, "Att_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		// The icon is derived from Visible and NoSkip, so changing either property changes the
		// node's image; the last argument is fixed at false.
		public override string ImageName => IconHelper.GetIconNameFromProperties(isAttribute: true, Visible, NoSkip, false);
		// Falls back to the base caption when no attribute is referenced; otherwise uses the
		// attribute's name resolved against the designer model.
		public override string InternalCaption => (Attribute == null) ? base.InternalCaption : Attribute.GetName(FormDesignerPart.Model);

		// The reference must name an existing attribute; neither "none" nor a missing object is
		// allowed.
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(NotNull = true)]
		public KBObjectReference Attribute
		{
			get
			{
				// Each accessor reads and writes the property bag under a string key equal to the
				// property name, so renaming a property means changing both strings.
				return GetPropertyValue<KBObjectReference>("Attribute");
			}
			set
			{
				this.SetPropertyValue("Attribute", value);
			}
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		public string Description
		{
			get
			{
				return GetPropertyValue<string>("Description");
			}
			set
			{
				this.SetPropertyValue("Description", value);
			}
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference DescriptiveImage
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("DescriptiveImage");
			}
			set
			{
				this.SetPropertyValue("DescriptiveImage", value);
			}
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get
			{
				return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout");
			}
			set
			{
				this.SetPropertyValue("DescriptionLayout", value);
			}
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return GetPropertyValue<bool>("Visible");
			}
			set
			{
				this.SetPropertyValue("Visible", value);
			}
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get
			{
				return GetPropertyValue<bool>("NoSkip");
			}
			set
			{
				this.SetPropertyValue("NoSkip", value);
			}
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		[Category("Form")]
		public string InviteMessage
		{
			get
			{
				return GetPropertyValue<string>("InviteMessage");
			}
			set
			{
				this.SetPropertyValue("InviteMessage", value);
			}
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string LeftText
		{
			get
			{
				return GetPropertyValue<string>("LeftText");
			}
			set
			{
				this.SetPropertyValue("LeftText", value);
			}
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string RightText
		{
			get
			{
				return GetPropertyValue<string>("RightText");
			}
			set
			{
				this.SetPropertyValue("RightText", value);
			}
		}

		// The default comes from GetDefaultValue, which copies DefaultAttributeClass from a parent
		// AttributesNode.
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Appearance")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		public ClassType Class
		{
			get
			{
				return GetPropertyValue<ClassType>("Class");
			}
			set
			{
				this.SetPropertyValue("Class", value);
			}
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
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

		// Returns true only when a value was produced. For example, "Description" with a
		// resolvable attribute yields its ContextualTitleProperty and true. Without an attribute
		// it falls through to the end and yields null and false, as does any other name.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			Jalnora.Genexus.Common.Objects.Attribute att;

			if (propertyName == "Description")
			{
				if ((att = GetAttribute()) != null)
				{
					value = att.ContextualTitleProperty;
					return true;
				}
			}
			else if (propertyName == "Class")
			{
				value = null;
				// Only the direct parent is checked here, whereas DescriptionLayout below uses
				// GetParent<AttributesNode>().
				if (Parent is AttributesNode)
				{
					value = ((AttributesNode)Parent).DefaultAttributeClass;
				}
				return value != null;
			}
			else if (propertyName == "DescriptionLayout")
			{
				value = null;
				AttributesNode a = base.GetParent<AttributesNode>();
				if (null == a)
				{
					// value is still null at this point, so this returns false.
					return value != null;
				}
				value = a.DescriptionsLayout;
				return value != null;
			}
			value = null;
			return false;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only "InviteMessage" can ever be hidden; every other property name is reported
			// visible.
			return !(propertyName == "InviteMessage") || DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			const string FIELD_DEFINITION_TABLE_NAME = "FieldDefinitionTable";

			// Takes the first table with that controlName anywhere below layoutRoot.
			XmlNode node = layoutRoot.SelectSingleNode($".//table[@controlName=\"{FIELD_DEFINITION_TABLE_NAME}\"]");

			if (node != null)
			{
				// ImportNode into a new document makes a deep copy without a parent, so the edits
				// below leave layoutRoot untouched.
				node = (XmlNode)(new XmlDocument()).ImportNode(node, true);

				// Empty side texts remove their cells here, before UpdateColumnsProperty drops the
				// matching column styles.
				UpdateSideTextContent(node, "LeftText", LeftText, GetControlNameFromId("LeftText"));

				UpdateSideTextContent(node, "RightText", RightText, GetControlNameFromId("RightText"));

				UpdateFieldContent(node);

				UpdateDescriptiveImage(node);

				UpdateColumnsProperty(node);

				node.SetProperty("controlName", GetControlNameFromId("FieldContainer"));

				return node.OuterXml;
			}
			else
			{
				// Without the source table no fragment can be produced, so the table name is
				// reported in the exception.
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTableWithControlNameExists, FIELD_DEFINITION_TABLE_NAME));
			}
		}

		// Splits columnsStyle on ';' and reads positions 0 to 3 as image, left text, field and
		// right text. The field column is always kept. For example, "a;b;c;d" with no sibling
		// images, LeftText "x" and an empty RightText becomes "b;c". At least three entries are
		// needed, and four when RightText is set.
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			string columnsStyleBaseValue = tableNode.Attributes["columnsStyle"]?.Value;

			if (columnsStyleBaseValue != null)
			{
				string[] columns = columnsStyleBaseValue.Split(';');
				List<string> columnsList = new List<string>();

				// The image column is decided by every sibling's image, not just this node's,
				// which matches the cell kept in UpdateDescriptiveImage.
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

				tableNode.Attributes["columnsStyle"].Value = string.Join(";", columnsList.ToArray());
			}
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			const string DESCRIPTIVE_IMAGE_FIELD_NAME = "DescriptiveImage";

			XmlNode imageNode = tableNode.SelectSingleNode($".//image[@controlName=\"{DESCRIPTIVE_IMAGE_FIELD_NAME}\"]");

			// When an image is set, the image control must exist in the copy; otherwise an
			// exception is thrown.
			if (DescriptiveImage != null)
			{
				if (imageNode != null)
				{
					imageNode.SetProperty("image", DescriptiveImage);
					imageNode.SetProperty("controlName", GetControlNameFromId(DESCRIPTIVE_IMAGE_FIELD_NAME));
				}
				else
				{
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoImageWithControlNameExists, DESCRIPTIVE_IMAGE_FIELD_NAME));
				}
			}
			else if (imageNode != null)
			{
				// Without an image the control is removed. Its cell is also removed unless a
				// sibling has an image, in which case the empty cell keeps the column that
				// UpdateColumnsProperty retains.
				XmlNode imageCell = imageNode.ParentNode;
				imageCell.RemoveChild(imageNode);

				if (!AnySiblingContainsImage())
				{
					imageCell.ParentNode.RemoveChild(imageCell);
				}
			}
		}

		// When the node has no ControlInfoNode child, props is left unchanged.
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
			{
				controlInfo.SetControlInfoProperties(props);
			}
		}

		// Attribute is dereferenced without a null check, so a reference must be set, as its
		// NotNull definition requires. The collected values are written onto the data element
		// whose attribute is "&Variable", so "attribute" replaces that placeholder value.
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			AddControlInfoToProperties(properties);
			SDLayoutHelper.SetProperty(ref properties, "attribute", Attribute.GetName(FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref properties, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref properties, "labelCaption", Description);
			// The field is always emitted as read-only.
			SDLayoutHelper.SetProperty(ref properties, "readonly", true);
			if (Class != null)
			{
				SDLayoutHelper.SetProperty(ref properties, "class", Class);
			}
			SDLayoutHelper.SetProperty(ref properties, "visible", Visible);
			SDLayoutHelper.SetProperty(ref properties, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref properties, "inviteMessage", GetInviteMessage());
			// The lookup happens after the dictionary is built; if the element is missing, the
			// exception is thrown before anything is written.
			XmlNode varCell = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");

			if (varCell == null)
			{
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);
			}

			foreach (KeyValuePair<string, object> prop in properties)
			{
				varCell.SetProperty(prop.Key, prop.Value);
			}
		}

		// Null or empty content removes the textblock and its parent cell, and no error is raised
		// even if the textblock is absent. Non-empty content requires the textblock, which then
		// receives the caption and the generated control name.
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode node = tableNode.SelectSingleNode($".//textblock[@controlName=\"{textblockControlName}\"]");

			if (string.IsNullOrEmpty(content))
			{
				if (node != null)
				{
					XmlNode data = node.ParentNode;
					data.RemoveChild(node);
					// The enclosing cell goes too, so no empty cell is left; UpdateColumnsProperty
					// then drops the matching column style.
					data.ParentNode.RemoveChild(data);
				}
				return;
			}

			if (node != null)
			{
				node.SetProperty("caption", content);
				node.SetProperty("controlName", controlName);
			}
			else
			{
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTextblockWithControlNameExists, textblockControlName));
			}
		}

		// With the InviteMessage layout, Description doubles as the invite message; otherwise the
		// InviteMessage property is used.
		private string GetInviteMessage()
		{
			return DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? Description : InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// An empty Description always gives no label, whatever the layout.
			if (string.IsNullOrEmpty(Description))
			{
				return LabelPositionEnum.None;
			}

			switch (DescriptionLayout)
			{
				// With the InviteMessage layout the description is shown as the invite message
				// instead, so no label is placed.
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
					// Any enum value not listed above is reported together with this node's
					// InternalName.
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Requires a non-null Parent, and considers only children that implement
			// IDescriptiveImageNode.
			return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		private Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
		{
			// Returns null when the reference is empty or resolves to something other than an
			// attribute; GetKBObject is called once to test and once more to cast.
			return (Attribute != null && Attribute.GetKBObject(FormDesignerPart.Model) is Jalnora.Genexus.Common.Objects.Attribute) ? (Jalnora.Genexus.Common.Objects.Attribute)Attribute.GetKBObject(FormDesignerPart.Model) : null;
		}

		public override int GetHelpPageId()
		{
			return 19988;
		}
	}
}
