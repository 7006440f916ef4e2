/*
 * Describes one knowledge-base attribute as a read-only field of a generated SD panel and builds
 * that field's layout XML. Property values are stored and read through GetPropertyValue and
 * SetPropertyValue. GetDefaultValue fills in Description from the referenced attribute, and
 * DescriptionLayout and Class from the parent AttributesNode. GetLayout deep-copies the
 * "FieldDefinitionTable" template table and edits the copy in a fixed order: side texts, data
 * field, descriptive image, column widths, then container name. The column trimming decides from
 * LeftText, RightText and sibling images, so it has to agree with which elements the earlier steps
 * removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Validation;
using Artech.Common.Properties;
using Artech.Core.CustomTypes.V2;
using Artech.Corext;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Patterns;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Designer;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Library;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Converters;
using Jalnora.SELDAZO.SDPanelBuilderGen.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.UI.Forms;
using Jalnora.SELDAZO.SDPanelBuilderGen.Validation;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The ControlDef ids "FieldContainer", "LeftText", "RightText" and "DescriptiveImage" are the
	// ids GetLayout passes to GetControlNameFromId. Each pattern embeds {InternalName}.
	[NodeDefinition("Attribute",
					false,
					"LanviRa.Resources.Icons, Attribute",
					typeof(Icons),
					InternalNameVisible = true,
					InternalNameDescription = "Name",
					CaptionProperties = "Attribute",
					ImageProperties = "NoSkip:Visible:Required")]
	[ControlDef("FieldContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Default, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.None, "FieldContainer_{InternalName}", false)]
	[ControlDef("DescriptiveImage", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Default, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.None, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("LeftText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Default, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.None, "LeftText_{InternalName}", false)]
	[ControlDef("RightText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Default, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.None, "RightText_{InternalName}", false)]
	[ControlDef("Attribute", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Default, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.None, "Att_{InternalName}", false)]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof(Icons))]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		// The tree icon depends only on the Visible and NoSkip flags.
		public override string ImageName => IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);

		// Shows the attribute's name as resolved against the designer model, or the base caption
		// while no attribute is referenced.
		public override string InternalCaption
		{
			get
			{
				if (Attribute == null)
					return base.InternalCaption;

				return Attribute.GetName(FormDesignerPart.Model);
			}
		}

		// Required reference: the settings allow neither None nor a missing object, and
		// UpdateFieldContent calls GetName on it without a null check.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get => GetPropertyValue<KBObjectReference>(nameof(Attribute));
			set => SetPropertyValue(nameof(Attribute), value);
		}

		// When no value is stored, GetDefaultValue supplies the referenced attribute's
		// ContextualTitleProperty.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		public string Description
		{
			get => GetPropertyValue<string>(nameof(Description));
			set => SetPropertyValue(nameof(Description), value);
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference DescriptiveImage
		{
			get => GetPropertyValue<KBObjectReference>(nameof(DescriptiveImage));
			set => SetPropertyValue(nameof(DescriptiveImage), value);
		}

		// Defaults to the parent AttributesNode's DescriptionsLayout through GetDefaultValue.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get => GetPropertyValue<DescriptionLayoutEnum>(nameof(DescriptionLayout));
			set => SetPropertyValue(nameof(DescriptionLayout), value);
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get => GetPropertyValue<bool>(nameof(Visible));
			set => SetPropertyValue(nameof(Visible), value);
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get => GetPropertyValue<bool>(nameof(NoSkip));
			set => SetPropertyValue(nameof(NoSkip), value);
		}

		// Hidden by IsVisibleProperty while DescriptionLayout is InviteMessage, because in that
		// mode Description is used as the invite message instead.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		public string InviteMessage
		{
			get => GetPropertyValue<string>(nameof(InviteMessage));
			set => SetPropertyValue(nameof(InviteMessage), value);
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LeftText
		{
			get => GetPropertyValue<string>(nameof(LeftText));
			set => SetPropertyValue(nameof(LeftText), value);
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string RightText
		{
			get => GetPropertyValue<string>(nameof(RightText));
			set => SetPropertyValue(nameof(RightText), value);
		}
		
		// Defaults to the parent's DefaultAttributeClass when the parent is an AttributesNode.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Appearance")]
		public ClassType Class
		{
			get => GetPropertyValue<ClassType>(nameof(Class));
			set => SetPropertyValue(nameof(Class), value);
		}

		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get => GetPropertyValue<InvisibleModeEnum>(nameof(InvisibleMode));
			set => SetPropertyValue(nameof(InvisibleMode), value);
		}

		// Returns true only when a default was found; any other property name, or a lookup that
		// finds nothing, leaves value null and returns false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == nameof(Description))
			{
				// Yields null when the reference is unset or does not resolve to an Attribute, so
				// Description then gets no default.
				Attribute attribute = GetAttribute();

				if (attribute != null)
				{
					value = attribute.ContextualTitleProperty;
					return true;
				}
				value = null;
				return false;
			}
			
			if(propertyName == nameof(DescriptionLayout))
			{
				value = null;
				// Looked up through GetParent, whereas the Class branch below accepts only the
				// direct Parent.
				AttributesNode parentNode = GetParent<AttributesNode>();
				if (parentNode != null)
					value = parentNode.DescriptionsLayout;
				return value != null;
			}

			if (propertyName == nameof(Class))
			{
				value = null;
				if (this.Parent is AttributesNode parentNode)
					value = parentNode.DefaultAttributeClass;
				return value != null;
			}
			
			value = null;
			return false;
		}

		// Every property except InviteMessage is always visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if(propertyName == nameof(InviteMessage))
				return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			
			return true;
		}

		// ImportNode makes a deep copy owned by a new document, so the edits below never touch
		// layoutRoot. The copy is never appended, but OuterXml still serializes it.
		public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			System.Xml.XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (tableNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			XmlDocument doc = new XmlDocument();
			XmlNode layoutNode = doc.ImportNode(tableNode, true);

			// Empty side texts are removed together with their wrapping element. Non-empty ones
			// must exist in the template, or an exception is thrown.
			UpdateSideTextContent(layoutNode, "LeftText", LeftText,
								  GetControlNameFromId(nameof(LeftText)));

			UpdateSideTextContent(layoutNode, "RightText", RightText,
								  GetControlNameFromId(nameof(RightText)));

			UpdateFieldContent(layoutNode);

			UpdateDescriptiveImage(layoutNode);

			// Runs after the removals, but it reads the property values rather than the XML.
			UpdateColumnsProperty(layoutNode);

			SDLayoutHelper.SetProperty(layoutNode, "controlName",
									   GetControlNameFromId("FieldContainer"));

			return layoutNode.OuterXml;
		}

		// Reads the semicolon-separated columnsStyle entries as image;left text;field;right text
		// and keeps only the columns in use. Example: "10%;20%;50%;20%" with an image on some
		// sibling, empty LeftText and a RightText gives "10%;50%;20%". Without the attribute
		// nothing changes.
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			string[] decomposed = tableNode.Attributes["columnsStyle"].Value.Split(new char[] { ';' });

			List<string> cols = new List<string>();

			// The image column stays whenever any sibling has an image, even if this node has
			// none, matching UpdateDescriptiveImage, which keeps the empty container in that case.
			if (AnySiblingContainsImage())
				cols.Add(decomposed[0]);

			if (!string.IsNullOrEmpty(LeftText))
				cols.Add(decomposed[1]);

			// The field column is kept unconditionally.
			cols.Add(decomposed[2]);

			if (!string.IsNullOrEmpty(RightText))
				cols.Add(decomposed[3]);

			string colsStr = string.Join(";", cols.ToArray());
			tableNode.Attributes["columnsStyle"].Value = colsStr;
		}

		// With an image set, the template must contain the "DescriptiveImage" image element, which
		// gets the image and the generated control name. Without one, that element is removed. Its
		// parent is removed too, but only when no sibling has an image.
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			if (DescriptiveImage != null)
			{
				if (imageNode == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}
				else
				{
					SDLayoutHelper.SetProperty(imageNode, "image", DescriptiveImage);
					SDLayoutHelper.SetProperty(imageNode, "controlName", GetControlNameFromId(nameof(DescriptiveImage)));
				}
			}
			else
			{
				if (imageNode != null)
				{
					XmlNode parentTable = imageNode.ParentNode;
					parentTable.RemoveChild(imageNode);

					// This node's own DescriptiveImage is null here, so the check effectively
					// tests the other children of the parent.
					if (!AnySiblingContainsImage())
						parentTable.ParentNode.RemoveChild(parentTable);
				}
			}
		}

		// When no ControlInfoNode child exists, nothing is added.
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode childControlInfoNode = GetChildByType<ControlInfoNode>();
			childControlInfoNode?.SetControlInfoProperties(props);
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			var props = new Dictionary<string, object>();

			// Control info is collected before the fixed properties below are set into the same
			// dictionary.
			AddControlInfoToProperties(props);
			SDLayoutHelper.SetProperty(ref props, "attribute", Attribute.GetName(FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
			// Fields built by this node are always read-only.
			SDLayoutHelper.SetProperty(ref props, "readonly", true);
			if (Class != null)
				SDLayoutHelper.SetProperty(ref props, "class", Class);
			SDLayoutHelper.SetProperty(ref props, "visible", Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

			// The template field is found by its data attribute "&Variable". Every collected
			// property is copied onto that element; a missing element throws.
			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (dataNode == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (KeyValuePair<string, object> prop in props)
				SDLayoutHelper.SetProperty(dataNode, prop.Key, prop.Value);
		}

		// textblockControlName finds the template element by its control name, and controlName is
		// the generated name written back onto it. Removing the block's parent assumes that parent
		// has a parent of its own.
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textBlockNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			if (string.IsNullOrEmpty(content))
			{
				if (textBlockNode != null)
				{
					XmlNode parentTable = textBlockNode.ParentNode;
					parentTable.RemoveChild(textBlockNode);
					parentTable.ParentNode.RemoveChild(parentTable);
				}
			}
			else
			{
				if (textBlockNode == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}
				else
				{
					SDLayoutHelper.SetProperty(textBlockNode, "caption", content);
					SDLayoutHelper.SetProperty(textBlockNode, "controlName", controlName);
				}
			}
		}

		// In InviteMessage layout the description becomes the invite text. Otherwise the explicit
		// InviteMessage property is used.
		private string GetInviteMessage()
		{
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return Description;
			else
				return InviteMessage;
		}

		// An empty Description always gives None, whatever the layout. The InviteMessage layout
		// also gives None, since the text appears inside the field instead. Any enum value not
		// listed throws, naming the value and the node.
		private LabelPositionEnum GetLabelPosition()
		{
			if (string.IsNullOrEmpty(Description))
				return LabelPositionEnum.None;

			DescriptionLayoutEnum descriptionLayout = DescriptionLayout;
			switch (descriptionLayout)
			{
				case DescriptionLayoutEnum.None:
				case DescriptionLayoutEnum.InviteMessage:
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
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
			}
		}

		// Parent.Children includes this node, and Parent must be non-null.
		private bool AnySiblingContainsImage()
		{
			return 
				this.Parent.Children
					.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		// Returns null when the reference is unset or resolves to a KB object that is not an
		// Attribute.
		private Attribute GetAttribute()
		{
			if(Attribute != null)
			{
				KBObject att =  Attribute.GetKBObject(FormDesignerPart.Model);

				if (att is Attribute)
					return att as Attribute;
			}
			return null;
		}

		// Fixed help page id for this node type.
		public override int GetHelpPageId()
		{
			return 19988;
		}
	}
}
