/*
 * Describes one attribute field in a panel designer tree, keeps its settings in the base property
 * bag, and turns them into layout XML. GetLayout copies the template table whose controlName is
 * FieldDefinitionTable. It then fills or removes the side texts, fills the data control, keeps or
 * drops the descriptive image, and trims the column list before renaming the container.
 * GetDefaultValue supplies defaults for Description, DescriptionLayout and Class from the
 * referenced attribute or the parent AttributesNode. Sibling nodes affect the output: if any of
 * them has a descriptive image, the image column is kept so the rows stay aligned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using GarmeLin.WorkWithDevices;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameDescription="Name", CaptionProperties="Attribute", ImageProperties="NoSkip:Visible:Required")]
	[ControlDef("FieldContainer", ControlType_Enum.Generic, ControlVisibilityType_Enum.WhenParentHasChildren, "FieldContainer_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Generic, ControlVisibilityType_Enum.WhenParentHasChildren, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Generic, ControlVisibilityType_Enum.WhenParentHasChildren, "LeftText_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.Generic, ControlVisibilityType_Enum.WhenParentHasChildren, "RightText_{InternalName}", false)]
	[ControlDef("Attribute", ControlType_Enum.Generic, ControlVisibilityType_Enum.WhenParentHasChildren, "Att_{InternalName}", false)]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof(Icons))]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{		
		/// <summary>
		/// The icon reflects the Visible and NoSkip flags, so toggling either one changes the tree
		/// image.
		/// </summary>
		public override string ImageName => IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);

		/// <summary>
		/// When no attribute is referenced yet, the caption falls back to the base caption instead
		/// of failing on a null reference.
		/// </summary>
		public override string InternalCaption => Attribute == null ? base.InternalCaption : Attribute.GetName(FormDesignerPart.Model);

		#region Properties

		/// <summary>
		/// The reference is mandatory and must resolve to an existing attribute; UpdateFieldContent
		/// and GetAttribute depend on it.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[NodePropertyDefinition(NotNull=true)]
		public KBObjectReference Attribute
		{
			get
			{
				return base.GetPropertyValue<KBObjectReference>("Attribute");
			}
			set
			{
				base.SetPropertyValue("Attribute", value);
			}
		}

		/// <summary>
		/// The default comes from the "Description" branch of GetDefaultValue, which reads the
		/// title of the referenced attribute.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange:Attribute")]
		[NodePropertyDefinition]
		public string Description
		{
			get
			{
				return base.GetPropertyValue<string>("Description");
			}
			set
			{
				base.SetPropertyValue("Description", value);
			}
		}

		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[NodePropertyDefinition]
		public KBObjectReference DescriptiveImage
		{
			get
			{
				return base.GetPropertyValue<KBObjectReference>("DescriptiveImage");
			}
			set
			{
				base.SetPropertyValue("DescriptiveImage", value);
			}
		}

		/// <summary>
		/// With no explicit value, the "DescriptionLayout" branch of GetDefaultValue takes the
		/// parent's DescriptionsLayout.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolverAttribute((string)null)]
		[NodePropertyDefinition]
		[Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get
			{
				return base.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout");
			}
			set
			{
				base.SetPropertyValue("DescriptionLayout", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Form")]
		public bool Visible
		{
			get
			{
				return base.GetPropertyValue<bool>("Visible");
			}
			set
			{
				base.SetPropertyValue("Visible", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Form")]
		public bool NoSkip
		{
			get
			{
				return base.GetPropertyValue<bool>("NoSkip");
			}
			set
			{
				base.SetPropertyValue("NoSkip", value);
			}
		}

		/// <summary>
		/// IsVisibleProperty hides this property when DescriptionLayout is InviteMessage, because
		/// GetInviteMessage then uses Description instead.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolverAttribute("DescriptionLayout")]
		public string InviteMessage
		{
			get
			{
				return base.GetPropertyValue<string>("InviteMessage");
			}
			set
			{
				base.SetPropertyValue("InviteMessage", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Form")]		
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public string LeftText
		{
			get
			{
				return base.GetPropertyValue<string>("LeftText");
			}
			set
			{
				base.SetPropertyValue("LeftText", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public string RightText
		{
			get
			{
				return base.GetPropertyValue<string>("RightText");
			}
			set
			{
				base.SetPropertyValue("RightText", value);
			}
		}

		/// <summary>
		/// The default is the parent AttributesNode's DefaultAttributeClass, taken from the "Class"
		/// branch of GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public ClassType Class
		{
			get
			{
				return base.GetPropertyValue<ClassType>("Class");
			}
			set
			{
				base.SetPropertyValue("Class", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get
			{
				return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}
			set
			{
				base.SetPropertyValue("InvisibleMode", value);
			}
		}
		#endregion

		#region Interfaces Methods
		/// <summary>
		/// Returns true only when a non-null default was found; otherwise value is null and the
		/// caller keeps its own default. DescriptionLayout is looked up through GetParent, while
		/// Class only checks the direct Parent.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			Jalnora.Genexus.Common.Objects.Attribute att;
			AttributesNode attNode;
			if(propertyName == "Description")
			{
				att = GetAttribute();
				if(att!=null)
				{
					value = att.ContextualTitleProperty;
					return true;
				}
				value = null;
				return false;
			}
			else if(propertyName == "DescriptionLayout")
			{
				value = null;
				attNode = GetParent<AttributesNode>();
				if(attNode!=null)
				{
					value = attNode.DescriptionsLayout;
				}
				// If the parent's layout is null or no AttributesNode is found, this returns
				// false.
				return value != null;
			}
			else if(propertyName == "Class")
			{
				value = null;
				attNode = Parent as AttributesNode;
				if(attNode!=null)
				{
					value = attNode.DefaultAttributeClass;
				}
				return value != null;
			}
			value = null;
			return false;
		}

		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// Every property is visible except InviteMessage, and that one is hidden only while
			// DescriptionLayout is InviteMessage.
			return !(propertyName == "InviteMessage" && DescriptionLayout == DescriptionLayoutEnum.InviteMessage);
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode tableNode = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if(tableNode == null)
			{
				throw new SDPanelDesignerException(String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}
			// ImportNode makes a deep copy in a new document, so the edits below never change the
			// shared template under layoutRoot.
			XmlNode newNode = new XmlDocument().ImportNode(tableNode, true);

			// Empty side texts have their textblock and its enclosing cell removed; non-empty ones
			// get a caption and a per-node control name.
			UpdateSideTextContent(newNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(newNode, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(newNode);
			UpdateDescriptiveImage(newNode);
			// This reads only the properties and siblings, not the edited XML, so its position
			// among these updates does not matter.
			UpdateColumnsProperty(newNode);

			// The container is renamed last because the template name FieldDefinitionTable was
			// only needed to locate the table.
			SDLayoutHelper.SetProperty(newNode, "controlName", GetControlNameFromId("FieldContainer"));
			return newNode.OuterXml;
		}

		/// <summary>
		/// columnsStyle must have at least four entries, in the order image, left text, field,
		/// right text. Example: "10%;20%;50%;20%" with no sibling image, an empty LeftText and
		/// RightText "kg" becomes "50%;20%". The field column is always kept.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			XmlNode columnsStyle = tableNode.Attributes["columnsStyle"];
			if(columnsStyle != null)
			{
				string[] cols = columnsStyle.Value.Split(new char[]{';'});
				List<string> newCols = new List<string>();
				if(AnySiblingContainsImage())
				{
					newCols.Add(cols[0]);
				}
				if(!String.IsNullOrEmpty(LeftText))
				{
					newCols.Add(cols[1]);
				}
				newCols.Add(cols[2]);
				if(!String.IsNullOrEmpty(RightText))
				{
					newCols.Add(cols[3]);
				}
				string newColumnsStyle = String.Join(";", newCols.ToArray());
				columnsStyle.Value = newColumnsStyle;
			}
		}

		/// <summary>
		/// When an image is set, the template must contain the DescriptiveImage control. Otherwise
		/// the image is removed, but its cell is kept if any sibling has an image, which matches
		/// the column that UpdateColumnsProperty keeps.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imageNode = tableNode.SelectSingleNode(String.Format(".//image[@controlName=\"{0}\"]",
				"DescriptiveImage"));

			if (DescriptiveImage != null)
			{
				if(imageNode == null)
				{
					throw new SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists, 
						"DescriptiveImage"));
				}
				SDLayoutHelper.SetProperty(imageNode, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(imageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else if (imageNode != null)
			{
				XmlNode parentNode = imageNode.ParentNode;
				parentNode.RemoveChild(imageNode);
				if (!AnySiblingContainsImage())
				{
					parentNode.ParentNode.RemoveChild(parentNode);
				}
			}
		}

		/// <summary>
		/// Properties from an optional ControlInfoNode child are added before the fixed field
		/// properties in UpdateFieldContent.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			var controlInfo = GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
			{
				controlInfo.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// Collects the field settings in a dictionary, then writes each of them onto the template
		/// data element bound to the "&amp;Variable" placeholder. readonly is always true.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			var dataProps = new Dictionary<string, object>();

			AddControlInfoToProperties(dataProps);

			SDLayoutHelper.SetProperty(ref dataProps, "attribute", Attribute.GetName(FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref dataProps, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref dataProps, "labelCaption", Description);
			SDLayoutHelper.SetProperty(ref dataProps, "readonly", true);

			// If Class is null, the template's own class attribute is left as it is.
			if (Class != null)
			{
				SDLayoutHelper.SetProperty(ref dataProps, "class", Class);
			}

			SDLayoutHelper.SetProperty(ref dataProps, "visible", Visible);
			SDLayoutHelper.SetProperty(ref dataProps, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref dataProps, "inviteMessage", GetInviteMessage());

			// Update the controls contained in the field container
			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			// The template must contain the placeholder data element; without it no field can be
			// generated.
			if (dataNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			foreach (KeyValuePair<string, object> pair in dataProps)
			{
				SDLayoutHelper.SetProperty(dataNode, pair.Key, pair.Value);
			}
		}

		/// <summary>
		/// Unlike the image cell, the side text cell is removed without checking siblings, because
		/// UpdateColumnsProperty drops this column based on this node's own text.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textblockNode = tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			if(!String.IsNullOrEmpty(content))
			{
				if(textblockNode == null)
				{
					throw new SDPanelDesignerException(String.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}
				SDLayoutHelper.SetProperty(textblockNode, "caption", content);
				SDLayoutHelper.SetProperty(textblockNode, "controlName", controlName);
			}
			else if(textblockNode != null)
			{
				XmlNode parentNode = textblockNode.ParentNode;
				parentNode.RemoveChild(textblockNode);
				parentNode.ParentNode.RemoveChild(parentNode);
			}
		}

		/// <summary>
		/// In InviteMessage layout the Description becomes the invite message, and GetLabelPosition
		/// returns None so the text is not shown twice.
		/// </summary>
		private string GetInviteMessage()
		{
			if(DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
			{
				return InviteMessage;
			}
			return Description;
		}

		/// <summary>
		/// An empty Description always gives no label, whatever the layout. Otherwise each layout
		/// maps to the label position of the same name.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
			if(String.IsNullOrEmpty(Description))
			{
				return LabelPositionEnum.None;
			}

			DescriptionLayoutEnum descLayout = DescriptionLayout;

			switch(descLayout)
			{
#pragma warning disable 612
				case DescriptionLayoutEnum.InviteMessage:
#pragma warning restore 612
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
			// Any layout value not listed above stops generation with an error that names the
			// node.
			throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
		}
		#endregion

		/// <summary>
		/// The check includes this node too, since it is one of its parent's children; one image
		/// anywhere in the group keeps the image column for all of them.
		/// </summary>
		private bool AnySiblingContainsImage()	
		{			
			return this.Parent.Children.Where(a => a is IDescriptiveImageNode)
			.Any(a => ((IDescriptiveImageNode)a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		/// <summary>
		/// Returns null when no reference is set or when the referenced object is not an attribute.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
		{
			KBObject att = null;
			if(Attribute != null)
			{
				att = Attribute.GetKBObject(FormDesignerPart.Model);
			}
			if(att is Jalnora.Genexus.Common.Objects.Attribute)
			{
				return (Jalnora.Genexus.Common.Objects.Attribute) att;
			}
			return null;
		}

		// Help requirement
		public override int GetHelpPageId()
		{
			return 19988;
		}
	}
}
