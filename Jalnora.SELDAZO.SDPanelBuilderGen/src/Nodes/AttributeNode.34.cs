using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true,
	 InternalNameDescription = "Name", CaptionProperties = "Attribute",
	 ImageProperties = "NoSkip:Visible:Required")]
	[ControlDef("FieldContainer", ControlType_Enum.Android_Block, ControlVisibilityType_Enum.Always, "FieldContainer_{InternalName}")]
	[ControlDef("DescriptiveImage", ControlType_Enum.Android_Block, ControlVisibilityType_Enum.Always, "DescriptiveImage_{InternalName}")]
	[ControlDef("LeftText", ControlType_Enum.Android_Block, ControlVisibilityType_Enum.Always, "LeftText_{InternalName}")]
	[ControlDef("RightText", ControlType_Enum.Android_Block, ControlVisibilityType_Enum.Always, "RightText_{InternalName}")]
	[ControlDef("Attribute", ControlType_Enum.Android_Block, ControlVisibilityType_Enum.Always, "Att_{InternalName}")]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof(Icons))]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		#region Properties

		#region GetSetProperties

		/// <summary>
		/// Gets the node image name
		/// </summary>
		public override string ImageName
		{
			get
			{
				// The icon reflects Visible and NoSkip, so it changes in the tree when either
				// property changes.
				return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
			}
		}

		/// <summary>
		/// Caption property. Set the node Internal name as the node internal property is not null, in opposite case will be shown Name
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				// The Attribute property should be NOT NULL but during loading process in object designer the property changes are notified before the 
				// constructor execution, that means first time is called this property getter the property Attribute is always null
				if (this.Attribute == null)
					return base.InternalCaption;
				return Attribute.GetName(FormDesignerPart.Model);
			}
		}

		/// <summary>
		/// GetSetProperty Attribute
		/// </summary>
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// GetSetProperty Description
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// GetSetProperty DescriptiveImage
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

		/// <summary>
		/// GetSetProperty DescriptionLayout
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		/// <summary>
		/// GetSetProperty Visible
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		/// <summary>
		/// GetSetProperty NoSkip
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// GetSetProperty InviteMessage
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		[Category("Form")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		/// <summary>
		/// GetSetProperty LeftText
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		/// <summary>
		/// GetSetProperty RightText
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		/// <summary>
		/// GetSetProperty ControlClass
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Appearance")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// GetSetProperty InvisibleMode
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		#endregion

		#endregion

		#region Methods

		/// <summary>
		/// Get the attribute definition title and description and apply description layout if is needed (Label, Description, Label + Description) [Seteo el título y descripción 
		/// de las propiedades del atributo y además aplico el formato de los textos. Puede ser rotulo, description o rotulo + description]
		/// </summary>
		/// <param name="propertyName">Name of the property</param>
		/// <param name="properties">List of properties of the element</param>
		/// <param name="value">Out value</param>
		/// <returns>True when value has been assigned and non-changed default value should be assigned by caller</returns>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The default description is the attribute's contextual title. If the attribute cannot
			// be resolved, this falls through and returns false with a null value.
			if (propertyName == "Description")
			{
				Attribute currAttribute = GetAttribute();

				if (currAttribute != null)
				{
					value = currAttribute.ContextualTitleProperty;
					return true;
				}
			}
			else if (propertyName == "DescriptionLayout")
			{
				value = null;
				// Searches ancestors for the group, whereas Class below only uses the direct
				// parent.
				AttributesNode attributesNode = GetParent<AttributesNode>();
				if (attributesNode != null)
				{
					DescriptionLayoutEnum descriptionsLayout = attributesNode.DescriptionsLayout;
					value = descriptionsLayout;
				}
				// False when no group is found, so the caller keeps its own default.
				return value != null;
			}
			else if (propertyName == "Class")
			{
				value = null;
				// Obtengo la clase por defecto de los atributos, si es que existe
				if (Parent is AttributesNode)
				{
					AttributesNode attributesNode = (AttributesNode)Parent;
					value = attributesNode.DefaultAttributeClass;
				}
				return value != null;
			}

			value = null;
			return false;
		}

		/// <summary>
		/// Implement IsVisibleProperty
		/// </summary>
		/// <param name="propertyName"></param>
		/// <param name="propertyBag"></param>
		/// <returns></returns>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Hidden because GetInviteMessage ignores this property when the description layout is
			// InviteMessage.
			if (propertyName == "InviteMessage" && DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return false;

			return true;
		}

		/// <summary>
		/// Returns XML layout that represents this node
		/// </summary>
		/// <param name="s">Layout copy mode</param>
		/// <param name="layoutRoot">Layout root node</param>
		/// <returns>Node XML</returns>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable")), tnClone;
			if (tableNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// Import into a fresh document so edits never touch the shared template; each call
			// starts from an unmodified copy.
			tnClone = (XmlNode)new XmlDocument().ImportNode(tableNode, true);

			// Side texts and the image are removed before the columns are resized, and
			// UpdateColumnsProperty drops the same columns by the same tests (empty text, no image
			// on any sibling), so cell count and column sizes stay in step.
			UpdateSideTextContent(tnClone, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(tnClone, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(tnClone);
			UpdateDescriptiveImage(tnClone);
			UpdateColumnsProperty(tnClone);
			// The container is renamed last; the lookups above find controls by their template
			// names, which this rename would hide if done first.
			SDLayoutHelper.SetProperty(tnClone, "controlName", GetControlNameFromId("FieldContainer"));

			return tnClone.OuterXml;
		}

		/// <summary>
		/// Update columnsStyle from field container table if needed
		/// </summary>
		/// <param name="tableNode">Field container table</param>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			// The template lists four sizes in a fixed order: image, left text, attribute, right
			// text. Only the columns that survive are kept, so a template "20%;30%;100%;25%" with
			// no image anywhere and no left text becomes "100%;25%". The template must hold at
			// least four sizes, or indexing fails.
			string[] columnSizes = tableNode.Attributes["columnsStyle"].Value.Split(';');

			List<string> colsStyle = new List<string>();

			// The image column depends on the siblings, not on this node, so fields in the same
			// group line up even when only one of them shows an image.
			if (AnySiblingContainsImage())
				colsStyle.Add(columnSizes[0]);
			if (!string.IsNullOrEmpty(LeftText))
				colsStyle.Add(columnSizes[1]);
			// The attribute column is always kept.
			colsStyle.Add(columnSizes[2]);
			if (!string.IsNullOrEmpty(RightText))
				colsStyle.Add(columnSizes[3]);

			tableNode.Attributes["columnsStyle"].Value = string.Join(";", colsStyle.ToArray());
		}

		/// <summary>
		/// Update image if exists, or remove the image control if there is no image
		/// </summary>
		/// <param name="tableNode">table node to update</param>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			if (DescriptiveImage != null)
			{
				// A chosen image with no image control in the template is an error, as with side
				// texts.
				if (imageNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

				SDLayoutHelper.SetProperty(imageNode, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(imageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else if (imageNode != null)
			{
				// There is no image, remove the image control
				XmlNode parent = (XmlNode)imageNode.ParentNode;
				parent.RemoveChild(imageNode);

				// When no sibling shows an image, the image space is removed too
				if (!AnySiblingContainsImage())
					((XmlNode)parent.ParentNode).RemoveChild(parent);
			}
		}

		/// <summary>
		/// Add control info to build the layout properties
		/// </summary>
		/// <param name="props"></param>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
				controlInfo.SetControlInfoProperties(props);
		}

		/// <summary>
		/// Build the attribute XML to be inserted into the dataview tree, update HTML with the attribute value
		/// </summary>
		/// <param name="tableNode">Field container node for current attribute</param>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> controlProperties = new Dictionary<string, object>();

			// Add control info for valuesource list
			AddControlInfoToProperties(controlProperties);

			// Attribute is assumed set here; only the load-time getters guard against null.
			SDLayoutHelper.SetProperty(ref controlProperties, "attribute", Attribute.GetName(FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref controlProperties, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref controlProperties, "labelCaption", Description);
			// Fields built here are always read-only.
			SDLayoutHelper.SetProperty(ref controlProperties, "readonly", true);
			// Set only when a class resolves, so the template's own class stays in place
			// otherwise.
			if (Class != null)
				SDLayoutHelper.SetProperty(ref controlProperties, "class", Class);
			SDLayoutHelper.SetProperty(ref controlProperties, "visible", Visible);
			SDLayoutHelper.SetProperty(ref controlProperties, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref controlProperties, "inviteMessage", GetInviteMessage());

			// The template marks the field's data slot with the placeholder attribute "&Variable";
			// its properties are overwritten below.
			XmlNode node = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (node == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (KeyValuePair<string, object> prop in controlProperties)
			{
				SDLayoutHelper.SetProperty(node, prop.Key, prop.Value);
			}
		}

		/// <summary>
		/// Replace the left and right text with the user selected value, if not has been written on the properties section
		/// the textblock and its container are removed, so textblock will not be shown
		/// </summary>
		/// <param name="tableNode">File container node for current attribute</param>
		/// <param name="textblockControlName">Textblock control name in xml</param>
		/// <param name="content">Content to set into xml</param>
		/// <param name="controlName">Name of the control previously in memory that was used as data source for the controles collection</param>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode node = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			if (string.IsNullOrEmpty(content))
			{
				// Remove from field container node since there's no content
				if (node != null)
				{
					XmlNode pnode = (XmlNode)node.ParentNode;
					// Both the textblock and its enclosing cell are removed, so no empty cell is
					// left where the column size is also dropped.
					pnode.RemoveChild(node);
					((XmlNode)pnode.ParentNode).RemoveChild(pnode);
				}
				// Empty content with no textblock in the template is not an error; there is
				// nothing to remove.
				return;
			}

			// A text is set but the template has no place for it, which cannot be shown, so this
			// fails instead of dropping the text.
			if (node == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

			SDLayoutHelper.SetProperty(node, "caption", content);
			SDLayoutHelper.SetProperty(node, "controlName", controlName);

			return;
		}

		/// <summary>
		/// Helper method, get the invite message according the description layout, if needed
		/// </summary>
		/// <returns></returns>
		private string GetInviteMessage()
		{
			// In InviteMessage layout the description takes the place of the InviteMessage
			// property, which is hidden from the property grid in that mode.
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return Description;

			return InviteMessage;
		}

		/// <summary>
		/// Helper method, get the label position according the description layout, if needed
		/// </summary>
		/// <returns></returns>
		private LabelPositionEnum GetLabelPosition()
		{
			DescriptionLayoutEnum descPosition;

			// Without a description there is nothing to label, so the layout is treated as None
			// whatever it is set to.
			if (this.Description != null && this.Description != string.Empty)
				descPosition = this.DescriptionLayout;
			else
				descPosition = DescriptionLayoutEnum.None;

			switch (descPosition)
			{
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
				// With InviteMessage the description is shown inside the field by
				// GetInviteMessage, so no label is drawn.
				case DescriptionLayoutEnum.InviteMessage:
				case DescriptionLayoutEnum.None:
					return LabelPositionEnum.None;
				default:
					// Any layout value added to the enum later must be mapped here, or building
					// the layout fails.
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
			}
		}

		/// <summary>
		/// There is any sibling that containes an image, avoid columns structure as the design shows.
		/// </summary>
		/// <returns></returns>
		private bool AnySiblingContainsImage()
		{
			// Includes this node itself, since it is one of its parent's children.
			return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		/// <summary>
		/// Get the current attribute
		/// </summary>
		/// <returns></returns>
		private Attribute GetAttribute()
		{
			// The Attribute property should be NOT NULL but during loading process in object designer the property changes are notified before the 
			// constructor execution, that means first time is called this property getter the property Attribute is always null
			if (this.Attribute == null)
				return null;

			// A reference that no longer resolves, or points at something other than an attribute,
			// yields null, and callers fall back to no default.
			Jalnora.Architecture.Common.Objects.KBObject o = Attribute.GetKBObject(FormDesignerPart.Model);

			if (o == null)
				return null;

			if (!(o is Jalnora.Genexus.Common.Objects.Attribute))
				return null;

			return (Jalnora.Genexus.Common.Objects.Attribute)o;
		}

		public override int GetHelpPageId()
		{
			return 19988;
		}

		#endregion
	}
}
