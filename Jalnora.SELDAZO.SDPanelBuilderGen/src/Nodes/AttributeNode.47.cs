/*
 * Represents one attribute field of an SD panel as a designer node and turns its settings into
 * layout XML. GetLayout copies the "FieldDefinitionTable" template from the given layout root. It
 * then fills or removes the left text, right text, data field and descriptive image cells, and
 * trims columnsStyle so it matches the cells that remain. GetDefaultValue fills Description,
 * DescriptionLayout and Class from the referenced attribute or the parent AttributesNode. Whether
 * the image cell and column are kept depends on every image-bearing node under the same parent, so
 * the outcome is decided by the whole group, not by this node alone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDPanel;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The first argument of each ControlDef matches an id that GetLayout passes to
	/// GetControlNameFromId when it renames template controls.
	/// </summary>
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Attribute", ImageProperties = "NoSkip:Visible:Required")]
	[ControlDef("FieldContainer", ControlType_Enum.Attribute, ControlVisibilityType_Enum.TabularWhenChildSelected, "FieldContainer_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Attribute, ControlVisibilityType_Enum.TabularWhenChildSelected, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Attribute, ControlVisibilityType_Enum.TabularWhenChildSelected, "LeftText_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.Attribute, ControlVisibilityType_Enum.TabularWhenChildSelected, "RightText_{InternalName}", false)]
	[ControlDef("Attribute", ControlType_Enum.Attribute, ControlVisibilityType_Enum.TabularWhenChildSelected, "Att_{InternalName}", false)]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof(Icons))]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		#region Overrides of BaseDesignerNode

		public override string ImageName
		{
			// The icon varies only with Visible and NoSkip; the other two arguments are fixed.
			get { return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false); }
		}
		
		public override string InternalCaption
		{
			get
			{
				// With no referenced attribute the base caption is used; otherwise the caption is
				// the attribute's name, resolved against the designer part's model.
				if (this.Attribute == null)
					return base.InternalCaption;
				return this.Attribute.GetName(this.FormDesignerPart.Model);
			}
		}	

		#endregion

		#region Properties
		/// <summary>
		/// This reference is declared required, and UpdateFieldContent reads its name without a
		/// null check.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference Attribute
		{
			get
			{
				return (KBObjectReference)GetPropertyValue("Attribute");
			}

			set
			{
				SetPropertyValue("Attribute", value);
			}
		}

		/// <summary>
		/// When unset, GetDefaultValue supplies the referenced attribute's contextual title.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		public string Description
		{
			get
			{
				return (string)GetPropertyValue("Description");
			}

			set
			{
				SetPropertyValue("Description", value);
			}
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DescriptiveImage
		{
			get
			{
				return (KBObjectReference)GetPropertyValue("DescriptiveImage");
			}

			set
			{
				SetPropertyValue("DescriptiveImage", value);
			}
		}
		
		/// <summary>
		/// When unset, this is taken from the parent AttributesNode's DescriptionsLayout. The
		/// InviteMessage value makes Description serve as the invite text, with no label shown.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get
			{
				return (DescriptionLayoutEnum)GetPropertyValue("DescriptionLayout");
			}

			set
			{
				SetPropertyValue("DescriptionLayout", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return (bool)GetPropertyValue("Visible");
			}

			set
			{
				SetPropertyValue("Visible", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get
			{
				return (bool)GetPropertyValue("NoSkip");
			}

			set
			{
				SetPropertyValue("NoSkip", value);
			}
		}

		/// <summary>
		/// IsVisibleProperty hides this property while DescriptionLayout is InviteMessage, because
		/// GetInviteMessage then uses Description instead.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[Category("Form")]
		public string InviteMessage
		{
			get
			{
				return (string)GetPropertyValue("InviteMessage");
			}

			set
			{
				SetPropertyValue("InviteMessage", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string LeftText
		{
			get
			{
				return (string)GetPropertyValue("LeftText");
			}

			set
			{
				SetPropertyValue("LeftText", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string RightText
		{
			get
			{
				return (string)GetPropertyValue("RightText");
			}

			set
			{
				SetPropertyValue("RightText", value);
			}
		}

		/// <summary>
		/// When unset, this comes from the direct parent's DefaultAttributeClass.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Appearance")]
		public ClassType Class
		{
			get
			{
				return (ClassType)GetPropertyValue("Class");
			}

			set
			{
				SetPropertyValue("Class", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get
			{
				return (InvisibleModeEnum)GetPropertyValue("InvisibleMode");
			}

			set
			{
				SetPropertyValue("InvisibleMode", value);
			}
		}

		#endregion		
		#region Events and Methods

		/// <summary>
		/// Returns true only when a default was found. Unknown property names, or a missing
		/// attribute or parent, give null and false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Description":
					Genexus.Common.Objects.Attribute attr = GetAttribute();
					if (attr != null)
					{
						value = attr.ContextualTitleProperty;
						return true;
					}
					break;
				case "DescriptionLayout":
					// This case uses GetParent<AttributesNode>(), while the Class case below only
					// checks the direct Parent.
					AttributesNode anParent = GetParent<AttributesNode>();
					// The cast to object gives both branches of the conditional a common type with
					// null.
					value = anParent != null ? (object)anParent.DescriptionsLayout : null;
					return value != null;
				case "Class":
					AttributesNode an = this.Parent as AttributesNode;
					value = an != null ? an.DefaultAttributeClass : null;
					return value != null;
			}
			value = null;
			return false;
		}
		
		/// <summary>
		/// Every property except InviteMessage is visible. For example, InviteMessage is hidden
		/// when the layout is InviteMessage and shown when it is Left.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return propertyName != "InviteMessage" || this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
		}
		
		/// <summary>
		/// Works on a deep copy of the template table and returns its XML. The steps fill the side
		/// texts, the data field and the image, then fix the column list and finally rename the
		/// container. A missing template table raises SDPanelDesignerException.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode tableNode = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (tableNode == null)
			{
				throw new SDPanelDesignerException(String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}
			// ImportNode into a fresh XmlDocument makes a copy, so later edits and removals leave
			// layoutRoot's template untouched.
			XmlNode wLayout = new XmlDocument().ImportNode(tableNode, true);

			UpdateSideTextContent(wLayout, "LeftText", this.LeftText, Convert.ToString(GetControlNameFromId("LeftText")));
			UpdateSideTextContent(wLayout, "RightText", this.RightText, Convert.ToString(GetControlNameFromId("RightText")));
			UpdateFieldContent(wLayout);
			UpdateDescriptiveImage(wLayout);
			UpdateColumnsProperty(wLayout);
			SDLayoutHelper.SetProperty(wLayout, "controlName", GetControlNameFromId("FieldContainer"));

			return wLayout.OuterXml;
		}

		/// <summary>
		/// columnsStyle is expected to hold four ';'-separated entries, in the order image, left
		/// text, field and right text. Only the entries whose cells are kept stay. For example,
		/// "a;b;c;d" with no images in the group, LeftText "Name" and RightText empty becomes
		/// "b;c".
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] != null)
			{
				string[] columnsGridDef = tableNode.Attributes["columnsStyle"].Value.Split(';');
				List<string> columnsStyle = new List<string>();
				// The image column is kept when any node under the same parent has an image,
				// matching the rule that UpdateDescriptiveImage uses to remove the image cell.
				if (AnySiblingContainsImage())
				{
					columnsStyle.Add(columnsGridDef[0]);
				}

				if (!String.IsNullOrEmpty(LeftText))
					columnsStyle.Add(columnsGridDef[1]);

				// The field column is kept in every case.
				columnsStyle.Add(columnsGridDef[2]);

				if (!String.IsNullOrEmpty(RightText))
					columnsStyle.Add(columnsGridDef[3]);

				string columnsStyleString = String.Join(";", columnsStyle.ToArray());

				tableNode.Attributes["columnsStyle"].Value = columnsStyleString;
			}
		}

		/// <summary>
		/// A template without the image control is an error only when this node has an image. With
		/// no image, the image element is removed, and its container is removed too unless some
		/// node in the group has an image, so the cells match the columns.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imageNode = tableNode.SelectSingleNode(String.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			XmlNode imageControlNode;
			if (imageNode == null)
			{
				if (DescriptiveImage != null)
				{
					throw new SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}
				return;
			}
			imageControlNode = imageNode.ParentNode;

			if (DescriptiveImage != null)
			{
				SDLayoutHelper.SetProperty(imageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
				SDLayoutHelper.SetProperty(imageNode, "image", DescriptiveImage);
			}
			else
			{
				imageControlNode.RemoveChild(imageNode);
				if (!AnySiblingContainsImage())
					imageControlNode.ParentNode.RemoveChild(imageControlNode);
			}
		}
		/// <summary>
		/// An optional ControlInfoNode child adds its properties first, before the field's own
		/// properties are added.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode ctrInfo = GetChildByType<ControlInfoNode>();
			if (ctrInfo != null)
				ctrInfo.SetControlInfoProperties(props);
		}

		/// <summary>
		/// Gathers the field's properties into a dictionary and then writes each one onto the
		/// template's data element bound to "&amp;Variable". The field is marked read-only, and
		/// class is written only when a Class is set.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> props;

			props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);
			SDLayoutHelper.SetProperty(ref props, "attribute", this.Attribute.GetName(this.FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", true);

			if (this.Class != null)
				SDLayoutHelper.SetProperty(ref props, "class", this.Class);

			SDLayoutHelper.SetProperty(ref props, "visible", Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

			// The placeholder is looked up after the dictionary is built. A template without it
			// raises SDPanelDesignerException.
			XmlNode fieldNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (fieldNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}
			foreach (var prop in props)
			{
				SDLayoutHelper.SetProperty(fieldNode, prop.Key, prop.Value);
			}
		}

		/// <summary>
		/// A missing textblock is an error only when there is text to show. Empty or null content
		/// removes the textblock and its enclosing cell, which matches the column that
		/// UpdateColumnsProperty drops for empty text. Otherwise the textblock is renamed and given
		/// the text as its caption.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textLeftNode = tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			XmlNode textLeftControlNode;
			if (textLeftNode == null)
			{
				if (!String.IsNullOrEmpty(content))
				{
					throw new SDPanelDesignerException(String.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}
			}
			else
			{
				textLeftControlNode = textLeftNode.ParentNode;
				if (string.IsNullOrEmpty(content))
				{
					textLeftControlNode.RemoveChild(textLeftNode);
					// The cell is removed through its own parent, after its child textblock has
					// been removed.
					textLeftControlNode.ParentNode.RemoveChild(textLeftControlNode);
				}
				else
				{
					SDLayoutHelper.SetProperty(textLeftNode, "controlName", controlName);
					SDLayoutHelper.SetProperty(textLeftNode, "caption", content);
				}
			}
		}

		/// <summary>
		/// With the InviteMessage layout, Description becomes the invite text; otherwise the
		/// InviteMessage property is used.
		/// </summary>
		private string GetInviteMessage()
		{
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return this.Description;
			return this.InviteMessage;
		}

		/// <summary>
		/// An empty Description gives None whatever the layout. Otherwise each layout maps to the
		/// matching position. InviteMessage also gives None, because its text appears as the invite
		/// message. Unlisted values raise an exception naming the layout and this node.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
			if (string.IsNullOrEmpty(Description))
			{
				return LabelPositionEnum.None;
			}
			DescriptionLayoutEnum layout = DescriptionLayout;

			switch (layout)
			{
				case DescriptionLayoutEnum.None:
				case DescriptionLayoutEnum.InviteMessage:
					return LabelPositionEnum.None;
				case DescriptionLayoutEnum.Left:
					return LabelPositionEnum.Left;
				case DescriptionLayoutEnum.Top:
					return LabelPositionEnum.Top;
				case DescriptionLayoutEnum.Right:
					return LabelPositionEnum.Right;
				case DescriptionLayoutEnum.Bottom:
					return LabelPositionEnum.Bottom;
				case DescriptionLayoutEnum.PlatformDefault:
					return LabelPositionEnum.PlatformDefault;
				default:
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
			}
		}
		
		/// <summary>
		/// True when any child of Parent that implements IDescriptiveImageNode has a non-null
		/// DescriptiveImage.
		/// </summary>
		private bool AnySiblingContainsImage()
		{
			return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}
		
		/// <summary>
		/// Resolves the reference in the model. Returns null when there is no reference, when it
		/// does not resolve, or when the resolved object is not an Attribute.
		/// </summary>
		private Genexus.Common.Objects.Attribute GetAttribute()
		{
			KBObject attrOb = null;
			if (Attribute != null)
				attrOb = this.Attribute.GetKBObject(this.FormDesignerPart.Model);
			if (attrOb != null && attrOb is Genexus.Common.Objects.Attribute)
				return attrOb as Genexus.Common.Objects.Attribute;
			return null;
		}
		
		public override int GetHelpPageId()
		{
			return 19988;
		}
		#endregion
	}
}
