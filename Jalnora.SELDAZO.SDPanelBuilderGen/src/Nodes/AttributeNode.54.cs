/*
 * Represents one attribute field in a panel designer and turns its settings into layout XML.
 * GetLayout copies a template table, fills in the field, removes the side texts and image the node
 * doesn't use, and trims the column styles to match. Property defaults come from the parent
 * AttributesNode or the referenced attribute through GetDefaultValue. Whether an image column is
 * kept depends on all sibling nodes, not just this one.
 */
using System; using System.Collections.Generic; using System.ComponentModel; using System.Xml; using Artech.Common.Properties; using Artech.Genexus.Common.Objects; using Jalnora.SELDAZO.ObjectDesigner.Interop; using Jalnora.SELDAZO.ObjectDesigner.UDM; using LanviRa.Resources; using Artech.Architecture.Common.Objects; using Jalnora.SELDAZO.ObjectDesigner.Types; using Jalnora.SELDAZO.SDPanelBuilderGen.Exception; using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers; using Jalnora.SELDAZO.ObjectDesigner.Generator; using System.Linq; 
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("DescriptiveImage", default(ControlType_Enum), ControlVisibilityType_Enum.Runtime, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("RightText", default(ControlType_Enum), ControlVisibilityType_Enum.Runtime, "RightText_{InternalName}", false)]
	[ControlDef("LeftText", default(ControlType_Enum), ControlVisibilityType_Enum.Runtime, "LeftText_{InternalName}", false)]
	[NodeDefinition("Attribute", visibleByDefault: false, imageResourcesName: "LanviRa.Resources.Icons, Attribute", imageResourcesAssembly: typeof (Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Attribute", ImageProperties = "NoSkip:Visible:Required")]
	[ControlDef("Attribute", default(ControlType_Enum), ControlVisibilityType_Enum.Runtime, "Att_{InternalName}", false)]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof (Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof (Icons))]
	[ControlDef("FieldContainer", default(ControlType_Enum), ControlVisibilityType_Enum.Runtime, "FieldContainer_{InternalName}", false)]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof (Icons))]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		/// <summary>
		/// The icon changes with the Visible and NoSkip settings, so the tree shows hidden and
		/// no-skip fields differently.
		/// </summary>
		public override string ImageName { get { return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false); } }
		public override string InternalCaption
		{
			get
			{
				// With no attribute chosen yet, falls back to the base caption instead of
				// resolving a name.
				if (Attribute == null)
					return base.InternalCaption;

				return Attribute.GetName(FormDesignerPart.Model);
			}
		}

		[NodePropertyDefinition(NotNull=true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute { get { return GetPropertyValue<KBObjectReference>("Attribute"); } set { SetPropertyValue("Attribute", value); } }

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		public string Description { get { return GetPropertyValue<string>("Description"); } set { SetPropertyValue("Description", value); } }
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference DescriptiveImage { get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); } set { SetPropertyValue("DescriptiveImage", value); } }
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout { get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); } set { SetPropertyValue("DescriptionLayout", value); } }
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible { get { return GetPropertyValue<bool>("Visible"); } set { SetPropertyValue("Visible", value); } }
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Form")]
		public bool NoSkip { get { return GetPropertyValue<bool>("NoSkip"); } set { SetPropertyValue("NoSkip", value); } }
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Form")]
		public string InviteMessage { get { return GetPropertyValue<string>("InviteMessage"); } set { SetPropertyValue("InviteMessage", value); } }
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string LeftText { get { return GetPropertyValue<string>("LeftText"); } set { SetPropertyValue("LeftText", value); } }
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string RightText { get { return GetPropertyValue<string>("RightText"); } set { SetPropertyValue("RightText", value); } }
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Appearance")]
		public ClassType Class { get { return GetPropertyValue<ClassType>("Class"); } set { SetPropertyValue("Class", value); } }
		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode { get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); } set { SetPropertyValue("InvisibleMode", value); } }

		/// <summary>
		/// Returns true only when it produced a value. Description comes from the attribute's
		/// contextual title; Class and DescriptionLayout come from the enclosing AttributesNode.
		/// Any other property name, or a missing source, gives null and false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if(propertyName == "Description")
				{
					Jalnora.Genexus.Common.Objects.Attribute attribute = GetAttribute();
					// With no attribute resolved, control falls through to the shared null and
					// false result at the end.
					if (attribute != null)
					{
						value = attribute.ContextualTitleProperty;
						return true;
					}
				}
				else if (propertyName == "Class")
				{
					value = null;
					// Class only looks at the direct parent, while DescriptionLayout below asks
					// GetParent for an AttributesNode.
					AttributesNode parent = Parent as AttributesNode;
					if (parent != null)
					{
						value = parent.DefaultAttributeClass;
					}
					return value != null;
				}
				else if (propertyName == "DescriptionLayout")
				{
					value = null;
					AttributesNode parent = GetParent<AttributesNode>();
					if (parent != null)
					{
						value = parent.DescriptionsLayout;
					}
					return value != null;
				}

				value = null;
				return false;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// InviteMessage is hidden when DescriptionLayout is InviteMessage, because in that
			// mode GetInviteMessage uses Description instead. Every other property stays visible.
			return propertyName != "InviteMessage" || this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The template table is looked up by its controlName. Without it no field can be
			// built, so a designer exception is raised.
			XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (tableNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}
			// ImportNode deep-copies the template into a new document, so the edits below never
			// change the shared layout root.
			XmlNode newNode = new XmlDocument().ImportNode(tableNode, true);

			// Side texts and the image are removed before the columns are trimmed.
			// UpdateColumnsProperty decides which column styles to keep using the same conditions,
			// so the cells and styles stay matched.
			UpdateSideTextContent(newNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(newNode, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(newNode);
			UpdateDescriptiveImage(newNode);
			UpdateColumnsProperty(newNode);
			// The outer table is renamed last, using the FieldContainer control id declared in the
			// ControlDef attributes.
			newNode.SetProperty("controlName", GetControlNameFromId("FieldContainer"));

			return newNode.OuterXml;
		}

		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			// Templates without a columnsStyle are left as they are.
			if (tableNode.Attributes["columnsStyle"] == null)
			{
				return;
			}

			// Expects four ';' separated entries in order: image, left text, field, right text.
			// For example, "10%;20%;50%;20%" with a left text, no right text and no image anywhere
			// among the siblings becomes "20%;50%".
			string[] parts = tableNode.Attributes["columnsStyle"].Value.Split(';');

			List<string> partList = new List<string>();

			// The image column is kept when any sibling has an image, not only this node, so
			// fields in the same group keep the same columns.
			if (AnySiblingContainsImage())
			{
				partList.Add(parts[0]);
			}

			if (!String.IsNullOrEmpty(LeftText))
			{
				partList.Add(parts[1]);
			}

			// The field column is always kept.
			partList.Add(parts[2]);

			if (!String.IsNullOrEmpty(RightText))
			{
				partList.Add(parts[3]);
			}

			string newColumnStyle = String.Join(";", partList.ToArray());

			tableNode.Attributes["columnsStyle"].Value = newColumnStyle;
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			// The image placeholder is found by its template name "DescriptiveImage" before being
			// renamed to this node's control id.
			XmlNode imageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			// A chosen image needs a placeholder in the template. Otherwise a designer exception
			// is raised rather than the image being dropped silently.
			if (DescriptiveImage != null)
			{
				if (imageNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				imageNode.SetProperty("image", DescriptiveImage);
				imageNode.SetProperty("controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else if (imageNode != null)
			{
				// With no image here, the image element is removed. Its enclosing element is
				// removed too only when no sibling has an image, which keeps the empty slot that
				// UpdateColumnsProperty keeps a style for.
				XmlNode parentTableNode = imageNode.ParentNode;
				parentTableNode.RemoveChild(imageNode);
				if (!AnySiblingContainsImage())
				{
					parentTableNode.ParentNode.RemoveChild(parentTableNode);
				}
			}
		}

		/// <summary>
		/// Lets an optional ControlInfoNode child add its own entries to the field properties. With
		/// no such child, the dictionary is left unchanged.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				controlInfoNode.SetControlInfoProperties(props);
			}

		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> fieldProperties = new Dictionary<string, object>();
			AddControlInfoToProperties(fieldProperties);
			// Attribute is used without a null check here, unlike in InternalCaption and
			// GetAttribute.
			SDLayoutHelper.SetProperty(ref fieldProperties, "attribute", Attribute.GetName(FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref fieldProperties, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref fieldProperties, "labelCaption", Description);
			// The generated field is always marked read-only.
			SDLayoutHelper.SetProperty(ref fieldProperties, "readonly", true);
			// A class is written only when one is set, so the template's own class stays when
			// Class is null.
			if (Class != null)
			{
				SDLayoutHelper.SetProperty(ref fieldProperties, "class", Class);
			}
			SDLayoutHelper.SetProperty(ref fieldProperties, "visible", Visible);
			SDLayoutHelper.SetProperty(ref fieldProperties, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref fieldProperties, "inviteMessage", GetInviteMessage());

			// The template marks the field slot with a data element whose attribute is
			// "&Variable". A template without it raises a designer exception.
			XmlNode fieldNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (fieldNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			foreach (KeyValuePair<string, object> fieldProperty in fieldProperties)
			{
				fieldNode.SetProperty(fieldProperty.Key, fieldProperty.Value);
			}

		}

		/// <summary>
		/// With empty content, the textblock and its enclosing element are both removed, matching
		/// the dropped left or right column style. With content, the template must have the
		/// textblock, which gets the caption and this node's control name.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			if (string.IsNullOrEmpty(content))
			{
				if (textNode != null)
				{
					XmlNode parentTableNode = textNode.ParentNode;
					parentTableNode.RemoveChild(textNode);
					parentTableNode.ParentNode.RemoveChild(parentTableNode);
				}
			}
			else
			{
				if (textNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

				textNode.SetProperty("caption", content);
				textNode.SetProperty("controlName", controlName);
			}
		}

		/// <summary>
		/// In InviteMessage layout, Description is shown as the invite message. Otherwise the
		/// separate InviteMessage value is used.
		/// </summary>
		private string GetInviteMessage()
		{
			if (this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return this.Description;

			return this.InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// An empty Description always gives no label, whatever the layout. For example, Top
			// with an empty Description gives None.
			if (string.IsNullOrEmpty(Description))
				return LabelPositionEnum.None;

			switch (DescriptionLayout)
			{
				// InviteMessage layout shows Description inside the field, so no separate label is
				// drawn.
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
				// Layout values not listed above raise a designer exception that names the value
				// and this node.
				default:
					throw new SDPanelDesignerException(
						string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Parent.Children includes this node, so its own DescriptiveImage counts as well. Only
			// nodes that implement IDescriptiveImageNode are checked.
			return 
				this.Parent.Children.Where(
					a => a is IDescriptiveImageNode
					).Any(
					a => ((IDescriptiveImageNode)a).DescriptiveImage != null
					);
		}

		/// <summary>
		/// Resolves the reference against the model and returns it only if it is an attribute. A
		/// missing reference, an unresolved reference or another object type gives null.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
		{
			KBObject attribute = null;

			if (Attribute != null)
			{
				attribute = Attribute.GetKBObject(FormDesignerPart.Model);
			}

			if (attribute != null && attribute is Jalnora.Genexus.Common.Objects.Attribute)
				return (Jalnora.Genexus.Common.Objects.Attribute)attribute;

			return null;
		}

		public override int GetHelpPageId()
		{
			return 19988;
		}
	}
}
