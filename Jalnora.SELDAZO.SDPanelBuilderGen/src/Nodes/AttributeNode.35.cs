/*
 * Builds one attribute field of a panel layout and supplies defaults for its designer properties,
 * which are kept in the node's property bag. GetDefaultValue fills Description from the referenced
 * attribute, and Class and DescriptionLayout from the enclosing AttributesNode. GetLayout
 * deep-copies the "FieldDefinitionTable" template table out of the layout root. It then fills or
 * strips the left text, right text, data field and descriptive image of that copy, trims its
 * columnsStyle to match, and renames the container. The column trimming reads the node's
 * properties and sibling images rather than the edited XML, so the two must stay in agreement.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Core;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Common.Properties;
using LanviRa.Resources;
using System.Linq;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// GetLayout passes the ids FieldContainer, LeftText, RightText and DescriptiveImage to
	/// GetControlNameFromId to rename the copied template controls.
	/// </summary>
	[ControlDef("FieldContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "FieldContainer_{InternalName}")]
	[ControlDef("DescriptiveImage", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "DescriptiveImage_{InternalName}")]
	[ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "LeftText_{InternalName}")]
	[ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "RightText_{InternalName}")]
	[ControlDef("Attribute", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "Att_{InternalName}")]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Attribute", ImageProperties = "NoSkip:Visible:Required")]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	public class AttributeNode: BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			get
			{
				// Recomputed from Visible and NoSkip on each read, so changing either property
				// changes the tree icon.
				return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip);
			}
		}

		public override string InternalCaption
		{
			get
			{
				// Shows the referenced attribute's name from the model, falling back to the base
				// caption while no reference is set.
				if(Attribute != null)
				{
					return Attribute.GetName(FormDesignerPart.Model);
				}
				else
				{
					return base.InternalCaption;
				}
			}
		}

		/// <summary>
		/// UpdateFieldContent calls GetName on this reference without a null check, so it must be
		/// set before GetLayout runs.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference Attribute
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("Attribute");
			}
			set
			{
				this.SetPropertyValue("Attribute", value);
			}
		}

		/// <summary>
		/// Defaults to the attribute's ContextualTitleProperty through GetDefaultValue; an empty
		/// value makes GetLabelPosition return None.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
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

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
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

		/// <summary>
		/// Defaults to the enclosing AttributesNode's DescriptionsLayout; the InviteMessage value
		/// sends Description into the invite message instead of the label.
		/// </summary>
		[NodePropertyDefinition]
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

		[NodePropertyDefinition]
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

		[NodePropertyDefinition]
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

		/// <summary>
		/// IsVisibleProperty hides this property while DescriptionLayout is InviteMessage, because
		/// GetInviteMessage then returns Description instead.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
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

		/// <summary>
		/// When empty, GetLayout removes the LeftText textblock with its container and drops the
		/// second columnsStyle entry.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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

		/// <summary>
		/// Defaults to the direct parent's DefaultAttributeClass; UpdateFieldContent writes it only
		/// when non-null.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Appearance")]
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
		/// Returns true with a value only when its source exists: a resolvable attribute for
		/// Description, an AttributesNode parent for DescriptionLayout, or a non-null parent class
		/// for Class.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if(propertyName == "Description")
			{
				Attribute attribute = GetAttribute();

				if(attribute != null)
				{
					value = attribute.ContextualTitleProperty;

					return true;
				}
			}
			else if (propertyName == "Class")
			{
				value = null;

				// Only the direct Parent is tried here, while DescriptionLayout below goes through
				// GetParent.
				AttributesNode parentNode = Parent as AttributesNode;

				if (parentNode != null)
				{
					value = parentNode.DefaultAttributeClass;
				}

				// A parent whose DefaultAttributeClass is null still reports no default.
				return value != null;
			}
			else if(propertyName == "DescriptionLayout")
			{										
				AttributesNode parent = GetParent<AttributesNode>();
				
				if (parent != null)
				{
					value = parent.DescriptionsLayout;

					return true;
				}
			}

			// Reached for other property names and when a Description or DescriptionLayout source
			// is missing.
			value = null;
			return false;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if(propertyName == "InviteMessage")
			{
				return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}

			return true;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode tableNode;

			// Searches the whole subtree of layoutRoot for the template table and throws when it
			// is absent.
			XmlNode layoutFieldContainerNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));

			if (layoutFieldContainerNode != null)
			{
				// Importing into a new document makes a deep, detached copy, so the edits below
				// never touch layoutRoot and each call starts from the untouched template.
				tableNode = new XmlDocument().ImportNode(layoutFieldContainerNode, true);
			}
			else
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}

			UpdateSideTextContent(tableNode, "LeftText", this.LeftText, this.GetControlNameFromId("LeftText"));

			UpdateSideTextContent(tableNode, "RightText", this.RightText, this.GetControlNameFromId("RightText"));

			UpdateFieldContent(tableNode);

			UpdateDescriptiveImage(tableNode);

			// Runs last among the updates because it trims columns by the same rules the earlier
			// steps used to remove cells.
			UpdateColumnsProperty(tableNode);

			SDLayoutHelper.SetProperty(tableNode, "controlName", GetControlNameFromId("FieldContainer"));

			return tableNode.OuterXml;
		}

		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			// Templates without a columnsStyle keep their layout as is.
			if (tableNode.Attributes["columnsStyle"] == null)
			{
				return;
			}

			// Expects at least four entries: image, left text, field, right text. With "a;b;c;d",
			// LeftText set, RightText empty and no image in the group, the result is "b;c".
			string[] tableStyle = tableNode.Attributes["columnsStyle"].Value.Split(';');

			List<string> tableStyleList = new List<string>();

			// The image column stays while any node in the group, this one included, has an image,
			// so fields in the group keep aligned columns.
			if(AnySiblingContainsImage())
			{
				tableStyleList.Add(tableStyle[0]);
			}

			if (!string.IsNullOrEmpty(this.LeftText))
			{				
				tableStyleList.Add(tableStyle[1]);
			}

			tableStyleList.Add(tableStyle[2]);

			if (!string.IsNullOrEmpty(this.RightText))
			{				
				tableStyleList.Add(tableStyle[3]);
			}

			string newValue = string.Join(";", tableStyleList.ToArray());

			tableNode.Attributes["columnsStyle"].Value = newValue;
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			// A set image requires the template to contain the DescriptiveImage control, otherwise
			// the layout fails.
			if (this.DescriptiveImage != null)
			{
				if (imageNode == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}
				else
				{
					SDLayoutHelper.SetProperty(imageNode, "image", DescriptiveImage);
					SDLayoutHelper.SetProperty(imageNode, "controlName", this.GetControlNameFromId("DescriptiveImage"));
				}
			}
			else
			{
				if (imageNode != null)
				{
					XmlNode parentNode = imageNode.ParentNode;
					parentNode.RemoveChild(imageNode);

					// The image's container is kept empty while a sibling has an image, matching
					// the column UpdateColumnsProperty keeps.
					if (!AnySiblingContainsImage())
					{
						parentNode.ParentNode.RemoveChild(parentNode);
					}
				}
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// Without a ControlInfoNode child nothing is added and only the field settings below
			// are written.
			ControlInfoNode ctrInfo = GetChildByType<ControlInfoNode>();

			if (ctrInfo != null)
			{
				ctrInfo.SetControlInfoProperties(props);
			}
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			var newProps = new Dictionary<string, object>();
			// Control info goes in first, and the field settings are added to the same dictionary
			// after it.
			AddControlInfoToProperties(newProps);

			SDLayoutHelper.SetProperty(ref newProps, "attribute", this.Attribute.GetName(this.FormDesignerPart.Model));

			SDLayoutHelper.SetProperty(ref newProps, "labelPosition", GetLabelPosition());

			SDLayoutHelper.SetProperty(ref newProps, "labelCaption", this.Description);

			// The generated field is always read-only.
			SDLayoutHelper.SetProperty(ref newProps, "readonly", true);

			if (Class != null)
			{
				SDLayoutHelper.SetProperty(ref newProps, "class", Class);
			}

			SDLayoutHelper.SetProperty(ref newProps, "visible", Visible);
			SDLayoutHelper.SetProperty(ref newProps, "invisibleMode", InvisibleMode);

			SDLayoutHelper.SetProperty(ref newProps, "inviteMessage", GetInviteMessage());			

			// The template marks the field slot with attribute "&Variable"; that attribute is
			// among the values overwritten below.
			XmlNode attribTextBlockNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");

			if (attribTextBlockNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);	
			}

			// Enumerates by hand with Dispose in finally, which a foreach over the dictionary
			// would do the same way.
			Dictionary<string, object>.Enumerator props = newProps.GetEnumerator();

			try
			{
				while (props.MoveNext())
				{
					var item = props.Current;
					SDLayoutHelper.SetProperty(attribTextBlockNode, item.Key, item.Value);
				}
			}
			finally
			{
				props.Dispose();
			}
		}

		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textblockNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			// Non-empty content needs the template textblock, which gets the caption and this
			// node's control name.
			if (!string.IsNullOrEmpty(content))
			{
				if (textblockNode == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}

				SDLayoutHelper.SetProperty(textblockNode, "caption", content);
				SDLayoutHelper.SetProperty(textblockNode, "controlName", controlName);
			}
			else
			{
				// Empty content removes both the textblock and its enclosing element, matching the
				// column dropped in UpdateColumnsProperty.
				if (textblockNode != null)
				{
					XmlNode parentNode = textblockNode.ParentNode;
					parentNode.RemoveChild(textblockNode);
					parentNode.ParentNode.RemoveChild(parentNode);
				}
			}
		}

		private string GetInviteMessage()
		{
			// With the InviteMessage layout, Description serves as the hint text and the
			// InviteMessage property is ignored.
			if(this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
			{
				return this.Description;
			}

			return this.InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			DescriptionLayoutEnum positionToWrite = this.DescriptionLayout;

			// An empty Description gives no label regardless of layout.
			if (string.IsNullOrEmpty(this.Description))
			{
				return LabelPositionEnum.None;
			}

		  switch (positionToWrite)
		  {
                        case DescriptionLayoutEnum.Left:
                                return LabelPositionEnum.Left;
                        case DescriptionLayoutEnum.Bottom:
                                return LabelPositionEnum.Bottom;
                        case DescriptionLayoutEnum.Right:
                                return LabelPositionEnum.Right;
                        case DescriptionLayoutEnum.Top:
                                return LabelPositionEnum.Top;
                        // InviteMessage gives no label because GetInviteMessage already places the
                        // description inside the field.
                        case DescriptionLayoutEnum.InviteMessage:
                        case DescriptionLayoutEnum.None:
                                return LabelPositionEnum.None;
                        case DescriptionLayoutEnum.PlatformDefault:
                                return LabelPositionEnum.PlatformDefault;
                }

		  // Reached only for an enum value not listed above.
		  throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
		}

		private bool AnySiblingContainsImage()
		{
			// Parent.Children includes this node, so its own image counts too.
			return this.Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		private Attribute GetAttribute()
		{
			KBObject attObj = null;

			// Returns null both when no reference is set and when it resolves to something that is
			// not an Attribute.
			if(Attribute != null)
			{
				attObj = Attribute.GetKBObject(FormDesignerPart.Model);
			}
			
			if(attObj != null && attObj is Attribute)
			{
				return attObj as Attribute;
			}

			return null;
		}

		public override int GetHelpPageId()
		{
			return 19988;
		}
	}
}
