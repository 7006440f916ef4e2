/*
 * Builds the layout XML for one attribute field in a panel designer and supplies the default
 * values, property visibility and icon for that node. GetLayout takes a deep copy of the table
 * named FieldDefinitionTable from the layout root and edits only the copy. It fills or removes the
 * left and right text blocks and the descriptive image. It then writes the field's properties onto
 * the data element marked &Variable. Last, it trims columnsStyle so the columns match the parts
 * that remain. The parent node's children also count: if any of them has a descriptive image, the
 * image column is kept even in rows without one.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Attribute", ImageProperties = "NoSkip:Visible:Required")]
	[ControlDef("DescriptiveImage", ControlType_Enum.Text, ControlVisibilityType_Enum.Internal, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.Text, ControlVisibilityType_Enum.Internal, "RightText_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Text, ControlVisibilityType_Enum.Internal, "LeftText_{InternalName}", false)]
	[ControlDef("Attribute", ControlType_Enum.Text, ControlVisibilityType_Enum.Internal, "Att_{InternalName}", false)]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof(Icons))]
	[ControlDef("FieldContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Internal, "FieldContainer_{InternalName}", false)]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(Icons))]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			// The icon name depends on the Visible and NoSkip values, so the tree icon changes
			// when either property changes.
			get { return IconHelper.GetIconNameFromProperties((true), Visible, NoSkip, false); }
		}

		public override string InternalCaption
		{
			get
			{
				// With no attribute chosen, the node falls back to the base caption; otherwise it
				// shows the attribute's name as resolved in the designer's model.
				if (Attribute == null)
					return base.InternalCaption;
				else
					return Attribute.GetName(this.FormDesignerPart.Model);
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return base.GetPropertyValue<KBObjectReference>("Attribute"); }
			set { base.SetPropertyValue("Attribute", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		public string Description
		{ 
            get { return base.GetPropertyValue<string>("Description"); }
            set { base.SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return base.GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { base.SetPropertyValue("DescriptiveImage", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[System.ComponentModel.Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return base.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { base.SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue((true))]
		[System.ComponentModel.Category("Form")]
		public bool Visible
		{
			get { return base.GetPropertyValue<bool>("Visible"); }
			set { base.SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue((false))]
		[System.ComponentModel.Category("Form")]
		public bool NoSkip
		{
			get { return base.GetPropertyValue<bool>("NoSkip"); }
			set { base.SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[System.ComponentModel.DefaultValue(("")), System.ComponentModel.Category("Form")]
		public string InviteMessage
		{ 
            get { return base.GetPropertyValue<string>("InviteMessage"); }
            set { base.SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.Category("Form")]
		public string LeftText
		{ 
            get { return base.GetPropertyValue<string>("LeftText"); }
            set { base.SetPropertyValue("LeftText", value); }
		}
		
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.Category("Form")]
		public string RightText
		{ 
           get { return base.GetPropertyValue<string>("RightText"); }
           set { base.SetPropertyValue("RightText", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType Class
		{
			get { return base.GetPropertyValue<ClassType>("Class"); }
			set { base.SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValue((InvisibleModeEnum.KeepSpace))]
		public InvisibleModeEnum InvisibleMode
		{
			get { return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { base.SetPropertyValue("InvisibleMode", value); }
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Returns true only when a default was actually found; every branch sets value to null
			// before it can return false.
			if (propertyName == "Description")
			{
				// The Description default is the resolved attribute's contextual title; if the
				// reference is missing or doesn't resolve to an attribute, no default is given.
				Jalnora.Genexus.Common.Objects.Attribute attribute = GetAttribute();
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
                // DescriptionLayout is inherited from the AttributesNode returned by GetParent;
                // with none found the method returns false.
                AttributesNode tableNode = base.GetParent<AttributesNode>();
                if (tableNode != null)
                    value = tableNode.DescriptionsLayout;
                return value != null;
            }
			else if (propertyName == "Class")
			{
				value = null;
				// Unlike DescriptionLayout, the Class default is taken only from the direct
				// parent, and only when that parent is an AttributesNode.
				if (this.Parent is AttributesNode)
					value = ((AttributesNode)this.Parent).DefaultAttributeClass;
				return value != null;
			}

			value = null;
			return false;
		}
		
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Hides InviteMessage only while DescriptionLayout is InviteMessage, because the
			// Description then serves as the invite text (see GetInviteMessage); every other
			// property stays visible.
			return propertyName != "InviteMessage" || this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
		}
		
		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			// The template table must exist in the supplied layout; otherwise a designer exception
			// is thrown naming FieldDefinitionTable.
			XmlNode tableNode = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (tableNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			else
			{
				// Importing into a fresh XmlDocument makes a deep copy, so the removals and edits
				// below never touch the shared template in layoutRoot.
				XmlNode table = new XmlDocument().ImportNode(tableNode, true);
				UpdateSideTextContent(table, "LeftText", this.LeftText, base.GetControlNameFromId("LeftText"));
				UpdateSideTextContent(table, "RightText", this.RightText, base.GetControlNameFromId("RightText"));
				UpdateFieldContent(table);
				UpdateDescriptiveImage(table);
				// UpdateColumnsProperty reads the node's properties and its siblings rather than
				// the edited XML. It drops the same columns whose text blocks or image container
				// were removed above, so cells and column styles stay in step.
				this.UpdateColumnsProperty(table);
				SDLayoutHelper.SetProperty(table, "controlName", base.GetControlNameFromId("FieldContainer"));
				return table.OuterXml;
			}
		}

		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] != null)
			{
				// Entries are positional: 0 image, 1 left text, 2 field, 3 right text. Index 2 is
				// always read, so the template needs at least three entries, and a fourth when
				// RightText is set.
				string[] columnsDefs = tableNode.Attributes["columnsStyle"].Value.Split(';');

				List<string> newColumnDefs = new List<string>();

				// Keeps the image column when any node under the same parent has an image,
				// including this node itself. Example: "a;b;c;d" with no images anywhere, LeftText
				// "x" and empty RightText becomes "b;c".
				if (AnySiblingContainsImage())
				{
					newColumnDefs.Add(columnsDefs[0]);
				}

				if (!string.IsNullOrEmpty(this.LeftText))
				{
					newColumnDefs.Add(columnsDefs[1]);
				}

				newColumnDefs.Add(columnsDefs[2]);

				if (!string.IsNullOrEmpty(this.RightText))
				{
					newColumnDefs.Add(columnsDefs[3]);
				}

				tableNode.Attributes["columnsStyle"].Value = string.Join(";", newColumnDefs.ToArray());
			}
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imageNode = tableNode.SelectSingleNode(String.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			// A set image requires the template to hold the DescriptiveImage element, which is
			// then renamed to this node's own control name.
			if (DescriptiveImage != null)
			{
				if (imageNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

				SDLayoutHelper.SetProperty(imageNode, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(imageNode, "controlName", this.GetControlNameFromId("DescriptiveImage"));
			}
			else if (imageNode != null)
			{
				// The image's container is removed only when no sibling has an image. This matches
				// UpdateColumnsProperty, which keeps column 0 in that case, so a row without an
				// image still holds an empty image cell.
				XmlNode planchaNode = imageNode.ParentNode;
				planchaNode.RemoveChild(imageNode);
				if (!AnySiblingContainsImage())
				{
					planchaNode.ParentNode.RemoveChild(planchaNode);
				}
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// Control info comes from a ControlInfoNode child if one exists; with none, the
			// dictionary starts empty.
			ControlInfoNode infoNode = base.GetChildByType<ControlInfoNode>();
			if (infoNode != null)
			{
				infoNode.SetControlInfoProperties(props);
			}
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> props = null;

			props = new Dictionary<string, object>();

			// Control-info properties go into the dictionary before the node's own values are set
			// below.
			AddControlInfoToProperties(props);

			SDLayoutHelper.SetProperty(ref props, "attribute", this.Attribute.GetName(this.FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			// The field is always emitted as read-only.
			SDLayoutHelper.SetProperty(ref props, "readonly", true);

			// class is written only when a class is set, so the template's own class stays when
			// Class is null.
			if (this.Class != null)
				SDLayoutHelper.SetProperty(ref props, "class", this.Class);

			SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
            SDLayoutHelper.SetProperty(ref props, "inviteMessage", this.GetInviteMessage());

			// The template marks the field's data element with the placeholder attribute
			// &Variable. Without it a designer exception is thrown, and the attribute key in props
			// replaces that placeholder.
			XmlNode dataNode = (XmlNode)tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (dataNode == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (KeyValuePair<string, object> pr in props)
				SDLayoutHelper.SetProperty(dataNode, pr.Key, pr.Value);
		}
		
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textBlockNode = tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			// Non-empty text needs the matching text block; empty text removes both the block and
			// its parent container, so its grandparent must exist.
			if (!string.IsNullOrEmpty(content))
			{
				if (textBlockNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

				SDLayoutHelper.SetProperty(textBlockNode, "caption", content);
				SDLayoutHelper.SetProperty(textBlockNode, "controlName", controlName);
			}
			else if (textBlockNode != null)
			{
				XmlNode planchaNode = textBlockNode.ParentNode;
				planchaNode.RemoveChild(textBlockNode);
				planchaNode.ParentNode.RemoveChild(planchaNode);
			}
		}

		private string GetInviteMessage()
		{
			// In InviteMessage layout the Description is used as the invite text; in all other
			// layouts the InviteMessage property is used.
			if (this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
				return this.InviteMessage;
			else
				return this.Description;

		}

		private LabelPositionEnum GetLabelPosition()
		{
			DescriptionLayoutEnum variable;
			// An empty Description gives no label, whatever DescriptionLayout says.
			if (!string.IsNullOrEmpty(this.Description))
			{
                variable = DescriptionLayout;
			}
			else
			{
				return LabelPositionEnum.None;
			}
            switch (variable)
            {
                case DescriptionLayoutEnum.Bottom:
                    return LabelPositionEnum.Bottom;
                case DescriptionLayoutEnum.Left:
                    return LabelPositionEnum.Left;
                case DescriptionLayoutEnum.Right:
                    return LabelPositionEnum.Right;
                case DescriptionLayoutEnum.Top:
                    return LabelPositionEnum.Top;
                // InviteMessage layout shows no label because the Description appears inside the
                // field as its invite text instead.
                case DescriptionLayoutEnum.InviteMessage:
                case DescriptionLayoutEnum.None:
                    return LabelPositionEnum.None;
                case DescriptionLayoutEnum.PlatformDefault:
                    return LabelPositionEnum.PlatformDefault;
                default:
                    // Any layout value not listed above raises a designer exception that names the
                    // value and this node.
                    throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, InternalName));
            }
		}

		private bool AnySiblingContainsImage()
		{
			// Parent.Children includes this node, so the result is also true when only this node
			// has an image; nodes that don't implement IDescriptiveImageNode are ignored.
			return this.Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => ((IDescriptiveImageNode)a).DescriptiveImage != null);
		}

		private Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
		{
			if (Attribute == null)
				return null;

			// The reference is resolved against the designer's model; any object that isn't an
			// attribute yields null, and GetDefaultValue then gives no Description default.
			KBObject o = Attribute.GetKBObject(this.FormDesignerPart.Model);

			if (!(o is Jalnora.Genexus.Common.Objects.Attribute))
				return null;

			return (Jalnora.Genexus.Common.Objects.Attribute)o;
		}

		public override int GetHelpPageId()
		{
			return 19988;
		}
	}
	
}
