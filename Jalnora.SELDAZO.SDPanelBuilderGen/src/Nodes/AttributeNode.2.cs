/*
 * Describes one attribute field of a designer tree and renders it as layout XML. Its settings live
 * in the node's property bag through GetPropertyValue and SetPropertyValue, and GetDefaultValue
 * fills unset values from the referenced attribute or the parent AttributesNode. GetLayout
 * deep-copies the table named "FieldDefinitionTable" from the given layout root. It then fills or
 * removes the side texts, fills the field data element and fills or removes the descriptive image.
 * Last, it trims the columnsStyle slots to match, using LeftText, RightText and the sibling images
 * rather than the edited XML.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.Base;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Managers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Properties;
using Artech.Common.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids passed to GetControlNameFromId in GetLayout ("LeftText", "RightText",
	/// "FieldContainer", "DescriptiveImage") are among the ids declared here.
	/// </summary>
	[IconDef("Attribute")]
	[IconDef("NoSkipAtt")]
	[IconDef("InvisibleAtt")]
	[ControlDef("Attribute", ControlType_Enum.Input, ControlVisibilityType_Enum.Visible, "Att_{InternalName}", false)]
	[ControlDef("FieldContainer", ControlType_Enum.Input, ControlVisibilityType_Enum.Visible, "FieldContainer_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Input, ControlVisibilityType_Enum.Visible, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Input, ControlVisibilityType_Enum.Visible, "LeftText_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.Input, ControlVisibilityType_Enum.Visible, "RightText_{InternalName}", false)]
	[NodeDefinition("Attribute", false, "Attribute", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition:Visible:Required")]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, INoSkip, ISDLayoutGenerator, IGridAttributeNode, IDescriptiveImageNode
	{
		#region Overrides

		/// <summary>
		/// Recomputed on each read, so changing Visible or NoSkip changes the tree icon.
		/// </summary>
		public override string ImageName => IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
		/// <summary>
		/// Falls back to the base caption until an attribute is referenced.
		/// </summary>
		public override string InternalCaption => Attribute == null ? base.InternalCaption : Attribute.GetName(FormDesignerPart.Model);

		#endregion

		#region Properties

		/// <summary>
		/// Required: UpdateFieldContent calls GetName on this reference, so layout generation
		/// expects it to be set.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>(nameof(Attribute)); }
			set { SetPropertyValue(nameof(Attribute), value); }
		}

		/// <summary>
		/// When unset, GetDefaultValue supplies the referenced attribute's ContextualTitleProperty.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		public string Description
		{
			get { return GetPropertyValue<string>(nameof(Description)); }
			set { SetPropertyValue(nameof(Description), value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>(nameof(DescriptiveImage)); }
			set { SetPropertyValue(nameof(DescriptiveImage), value); }
		}

		/// <summary>
		/// When unset, GetDefaultValue takes the DescriptionsLayout of the AttributesNode found by
		/// GetParent.
		/// </summary>
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>(nameof(DescriptionLayout)); }
			set { SetPropertyValue(nameof(DescriptionLayout), value); }
		}

		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Form")]
		public bool Visible
		{
			get { return GetPropertyValue<bool>(nameof(Visible)); }
			set { SetPropertyValue(nameof(Visible), value); }
		}

		[DefaultValue(false)]
		[NodePropertyDefinition]
		[Category("Form")]
		public bool NoSkip                                                                                            
		{
			get { return GetPropertyValue<bool>(nameof(NoSkip)); }
			set { SetPropertyValue(nameof(NoSkip), value); }
		}

		/// <summary>
		/// IsVisibleProperty hides this while DescriptionLayout is InviteMessage, because
		/// GetInviteMessage then uses Description instead.
		/// </summary>
		[Category("Form")]
		[NodePropertyDefinition]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>(nameof(InviteMessage)); }
			set { SetPropertyValue(nameof(InviteMessage), value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LeftText
		{
			get { return GetPropertyValue<string>(nameof(LeftText)); }
			set { SetPropertyValue(nameof(LeftText), value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string RightText
		{
			get { return GetPropertyValue<string>(nameof(RightText)); }
			set { SetPropertyValue(nameof(RightText), value); }
		}

		/// <summary>
		/// When unset, GetDefaultValue takes DefaultAttributeClass, but only from the direct Parent
		/// cast to AttributesNode.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>(nameof(Class)); }
			set { SetPropertyValue(nameof(Class), value); }
		}

		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>(nameof(InvisibleMode)); }
			set { SetPropertyValue(nameof(InvisibleMode), value); }
		}

		#endregion

		#region INodeGetDefaultValue

		/// <summary>
		/// Returns true when it supplies a value. The Description case breaks to the final return
		/// true even if ContextualTitleProperty is null; it returns false only when no Attribute
		/// object resolves. The other two cases return false whenever their value is null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case nameof(Description):
				{
						Jalnora.Genexus.Common.Objects.Attribute att = GetAttribute();
						if (att == null)
						{
							value = null;
							return false;
						}
						value = att.ContextualTitleProperty;
				break;
				}
				case nameof(DescriptionLayout):
				{
						AttributesNode parent = GetParent<AttributesNode>();
						value = parent != null ? parent.DescriptionsLayout : (object) null;
						return value != null;
				}
				case nameof(Class):
				{
						AttributesNode parent = Parent as AttributesNode;
						value = parent != null ? parent.DefaultAttributeClass : (object) null;
						return value != null;
				}
				default:
					value = null;
					return false;
			}

			return true;
		}

		#endregion

		#region INodeIsVisibleProperty

		/// <summary>
		/// Reports false only for InviteMessage while DescriptionLayout is InviteMessage; every
		/// other property, and InviteMessage under any other layout, is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return propertyName != nameof(InviteMessage) || DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
		}

		#endregion

		#region ISDLayoutGenerator

		/// <summary>
		/// ImportNode into a fresh XmlDocument makes a deep, detached copy, so the edits below
		/// never touch layoutRoot. A missing template table throws SDPanelDesignerException.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (tableNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			XmlNode fieldTemplate = (new XmlDocument()).ImportNode(tableNode, true);
			UpdateSideTextContent(fieldTemplate, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(fieldTemplate, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(fieldTemplate);
			UpdateDescriptiveImage(fieldTemplate);
			// Runs after the element updates, but it reads property values, not what is left in
			// the copy.
			UpdateColumnsProperty(fieldTemplate);

			fieldTemplate.SetProperty("controlName", GetControlNameFromId("FieldContainer")); 
			return fieldTemplate.OuterXml;
		}

		/// <summary>
		/// Reads columnsStyle as four semicolon-separated slots: image, left text, field and right
		/// text. It keeps only the slots whose element is kept. Example: "20%;10%;60%;10%" with no
		/// images, LeftText "Qty" and RightText empty becomes "10%;60%". The indexing assumes at
		/// least three slots, and a fourth when RightText is set.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			XmlAttribute columnsStyle = tableNode.Attributes["columnsStyle"];
			if (columnsStyle == null)
				return;

			var columnsValues = columnsStyle.Value.Split(';');
			List<string> newColumns = new List<string>();

			// The image slot is kept when any node under the same parent has an image, even if
			// this node has none. This matches UpdateDescriptiveImage keeping the image's
			// container in that case.
			if (AnySiblingContainsImage())
				newColumns.Add(columnsValues[0]);

			if (!string.IsNullOrEmpty(LeftText))
				newColumns.Add(columnsValues[1]);

			newColumns.Add(columnsValues[2]);

			if (!string.IsNullOrEmpty(RightText))
				newColumns.Add(columnsValues[3]);

			var newValue = string.Join(";", newColumns.ToArray());
			columnsStyle.Value = newValue;
		}

		/// <summary>
		/// With an image set, the template must contain the "DescriptiveImage" image element, or an
		/// exception is thrown. Without one, that element is removed. Its parent is removed too
		/// unless a sibling has an image, and then the parent's own parent must exist.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode leftImage = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			if (DescriptiveImage != null)
			{
				if (leftImage == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

				leftImage.SetProperty("image", DescriptiveImage);
				leftImage.SetProperty("controlName", GetControlNameFromId("DescriptiveImage")); 
			}
			else if (leftImage != null)
			{
				var parentNode = leftImage.ParentNode;
				parentNode.RemoveChild(leftImage);
				if (!AnySiblingContainsImage())
					parentNode.ParentNode.RemoveChild(parentNode);
			}
		}

		/// <summary>
		/// Lets a child ControlInfoNode add its properties into the dictionary before
		/// UpdateFieldContent sets its fixed keys.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode node = GetChildByType<ControlInfoNode>();
			if (node != null)
				node.SetControlInfoProperties(props);
		}

		/// <summary>
		/// Builds the property set for the template's data element bound to the "&amp;Variable"
		/// placeholder, then writes every entry onto that element. Its attribute becomes the
		/// referenced attribute's name, and readonly is always true.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> @params;
			@params = new Dictionary<string, object>();
			AddControlInfoToProperties(@params);
			SDLayoutHelper.SetProperty(ref @params, "attribute", Attribute.GetName(FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref @params, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref @params, "labelCaption", Description);
			SDLayoutHelper.SetProperty(ref @params, "readonly", true);
			// class is written only when a Class is set, so the template's own value stays
			// otherwise.
			if (Class != null)
				SDLayoutHelper.SetProperty(ref @params, "class", Class);
			SDLayoutHelper.SetProperty(ref @params, "visible", Visible);
			SDLayoutHelper.SetProperty(ref @params, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref @params, "inviteMessage", GetInviteMessage());

			// The lookup happens after the dictionary is built; a template without the placeholder
			// throws.
			XmlNode node = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (node == null)
				throw new 
					SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (KeyValuePair<string, object> kvp in @params)
			{
				node.SetProperty(kvp.Key, kvp.Value);
			}
		}

		/// <summary>
		/// Empty or null content removes the named textblock and also its parent element, which
		/// must itself have a parent. Non-empty content requires the textblock, sets its caption
		/// and renames it to controlName.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textBlockNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			if (string.IsNullOrEmpty(content))
			{
				if (textBlockNode != null)
				{
					var parentNode = textBlockNode.ParentNode;
					parentNode.RemoveChild(textBlockNode);
					parentNode.ParentNode.RemoveChild(parentNode);
				}
				return;
			}

			if (textBlockNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
			textBlockNode.SetProperty("caption", content);
			textBlockNode.SetProperty("controlName", controlName); 
		}

		/// <summary>
		/// Example: with DescriptionLayout InviteMessage and Description "Customer", the invite
		/// text is "Customer" and InviteMessage is ignored. Under any other layout, InviteMessage
		/// is returned as is.
		/// </summary>
		private string GetInviteMessage()
		{
			return this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage
				? this.Description
				: this.InviteMessage;
		}

		/// <summary>
		/// An empty Description yields None under any layout. Otherwise each layout maps to the
		/// label position of the same name, with InviteMessage mapped to None because the text goes
		/// into the invite message.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
			if (string.IsNullOrEmpty(this.Description))
			{
				return LabelPositionEnum.None;
			}

			DescriptionLayoutEnum layout = this.DescriptionLayout;

			switch (layout)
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
			}

			// Reached only for a DescriptionLayout value not listed above.
			throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
		}

		/// <summary>
		/// Requires a non-null Parent. Only children implementing IDescriptiveImageNode are
		/// checked.
		/// </summary>
		private bool AnySiblingContainsImage()
		{
			return
			Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}


		/// <summary>
		/// Returns null when no reference is set or when the resolved object is not an Attribute.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
		{
			KBObject att = Attribute?.GetKBObject(FormDesignerPart.Model);
			return att as Jalnora.Genexus.Common.Objects.Attribute;
		}

		public override int GetHelpPageId()
		{
			return 19988;
		}
		#endregion
	}
}
