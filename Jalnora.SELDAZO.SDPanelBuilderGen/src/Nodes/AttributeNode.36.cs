/*
 * Builds the designer node for one attribute field: its properties live in the base node's
 * property bag, and some defaults come from the KB attribute or from a parent AttributesNode.
 * GetLayout copies the "FieldDefinitionTable" template from the layout root and edits the copy. It
 * adds or removes the side texts, fills the "&Variable" data element, adds or removes the
 * descriptive image, and narrows the column styles. Last, it renames the container. The column
 * step runs after the removals and tests the same conditions, so the column list matches the
 * elements still in the table.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.Collections.Generic;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{	
	/// <summary>
	/// The ControlDef ids declared here are the ids passed to GetControlNameFromId in GetLayout and
	/// its helpers.
	/// </summary>
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Attribute", ImageProperties = "NoSkip:Visible:Required")]
	[ControlDef("FieldContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.VisibleOrEmpty, "FieldContainer_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Container, ControlVisibilityType_Enum.VisibleOrEmpty, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Container, ControlVisibilityType_Enum.VisibleOrEmpty, "LeftText_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.Container, ControlVisibilityType_Enum.VisibleOrEmpty, "RightText_{InternalName}", false)]
	[ControlDef("Attribute", ControlType_Enum.Container, ControlVisibilityType_Enum.VisibleOrEmpty, "Att_{InternalName}", false)]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue,  Helpers.INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			// Only the Visible and NoSkip flags vary the icon; the other two arguments are fixed.
			get { return IconHelper.GetIconNameFromProperties(true, this.Visible, this.NoSkip, false); }
		}

		public override string InternalCaption
    	{
			get
			{
				// Without an attribute reference there is no name to resolve, so the base caption
				// is shown instead.
				if (Attribute == null)
				{
					return base.InternalCaption;
				}
				return Attribute.GetName(this.FormDesignerPart.Model);					
    		}
    	}

		#region Node Properties

		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference Attribute
		{
			get { return base.GetPropertyValue<KBObjectReference>("Attribute"); }
			set { base.SetPropertyValue("Attribute", value); }
		}
		
		/// <summary>
		/// The default comes from GetDefaultValue, which reads the referenced attribute's
		/// ContextualTitleProperty.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		public string Description
		{
			get { return base.GetPropertyValue<string>("Description"); }
			set { base.SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return base.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { base.SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return base.GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { base.SetPropertyValue("DescriptiveImage", value); }
		}		

		/// <summary>
		/// IsVisibleProperty hides this property when DescriptionLayout is InviteMessage, since
		/// Description is then used as the invite message.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		public string InviteMessage
		{
			get { return base.GetPropertyValue<string>("InviteMessage"); }
			set { base.SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return base.GetPropertyValue<bool>("Visible"); }
			set { base.SetPropertyValue("Visible", value); }
		}


		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return base.GetPropertyValue<bool>("NoSkip"); }
			set { base.SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// When empty, GetLayout removes the left textblock and its container, and
		/// UpdateColumnsProperty drops the second column style.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LeftText
		{
			get { return base.GetPropertyValue<string>("LeftText"); }
			set { base.SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string RightText
		{
			get { return base.GetPropertyValue<string>("RightText"); }
			set { base.SetPropertyValue("RightText", value); }
		}

		/// <summary>
		/// GetDefaultValue fills this from the direct parent's DefaultAttributeClass when the
		/// parent is an AttributesNode.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType Class
		{
			get { return base.GetPropertyValue<ClassType>("Class"); }
			set { base.SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]		
		[DefaultValue(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { base.SetPropertyValue("InvisibleMode", value); }
		}
		#endregion
		/// <summary>
		/// Returns true only when a default was found, and sets value to null whenever it returns
		/// false. Class uses only the direct parent, cast as AttributesNode, but DescriptionLayout
		/// asks GetParent&lt;AttributesNode&gt;. Any other property name gets no default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{			
			if (propertyName == "Description")
			{
				Jalnora.Genexus.Common.Objects.Attribute att = GetAttribute();
				if (att != null)
				{					
					value = att.ContextualTitleProperty;
					return true;
				}
				value = null;
				return false;
			}
			else if (propertyName == "Class")
			{
				if(this.Parent is AttributesNode)
				{
					value = ((AttributesNode)this.Parent).DefaultAttributeClass;
					return value != null;
				}
				value = null;
				return false;
			}
			else if (propertyName == "DescriptionLayout")
			{				
				var parent = GetParent<AttributesNode> ();
				if (parent != null)
				{					
					value = parent.DescriptionsLayout;
					return value != null;
				}
				value = null;
				return false;
			}
			value = null;
			return false;
		}

		/// <summary>
		/// Every property other than InviteMessage stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "InviteMessage")
			{
				return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}
			return true;
		}

		/// <summary>
		/// Throws when the layout has no "FieldDefinitionTable" table. The template is imported
		/// into a new XmlDocument, so the edits below change only the copy and never layoutRoot.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode fieldDefinitionTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable")) as XmlNode;
			XmlNode table;

			if (fieldDefinitionTable != null)
			{
				table = new XmlDocument().ImportNode(fieldDefinitionTable, true) as XmlNode;
			}
			else
			{
				throw new SDPanelDesignerException(String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}

			// Side texts and the image are removed before UpdateColumnsProperty runs, and that
			// method tests the same conditions when it picks which column styles to keep.
			UpdateSideTextContent(table, "LeftText", LeftText, this.GetControlNameFromId("LeftText"));
			UpdateSideTextContent(table, "RightText", RightText, this.GetControlNameFromId("RightText"));
			UpdateFieldContent(table);
			UpdateDescriptiveImage(table);
			UpdateColumnsProperty(table);

			// The template's table name is replaced with this node's FieldContainer name only
			// after all the lookups inside the table are done.
			SDLayoutHelper.SetProperty(table, "controlName", this.GetControlNameFromId("FieldContainer"));

			return table.OuterXml;
		}

		/// <summary>
		/// Assumes columnsStyle holds at least four ';'-separated entries, in the order image, left
		/// text, field, right text. Example: "a;b;c;d" with LeftText set, no sibling image and an
		/// empty RightText becomes "b;c".
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			// A template without columnsStyle keeps its columns unchanged.
			if(tableNode.Attributes["columnsStyle"] == null)
				return;

			var columnStyle = tableNode.Attributes["columnsStyle"].Value.Split(';');
			var columns = new List<string>();

			// The image column stays when any child of the parent has an image, even if this node
			// has none. This matches UpdateDescriptiveImage, which keeps the image container in
			// that case.
			if(this.AnySiblingContainsImage())		
				columns.Add(columnStyle[0]);
			if(!String.IsNullOrEmpty(this.LeftText))
				columns.Add(columnStyle[1]);
			// The field column is always kept.
			columns.Add(columnStyle[2]);
			if(!String.IsNullOrEmpty(this.RightText))
				columns.Add(columnStyle[3]);	

			var columnsPropertyString = string.Join(";", columns.ToArray());	
			
			tableNode.Attributes["columnsStyle"].Value = columnsPropertyString;
		}

		/// <summary>
		/// With an image set, the template must contain the "DescriptiveImage" image element, or an
		/// exception is thrown. Without an image set, the element is removed, and its container is
		/// removed only when no child of the parent has an image.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imageNode = tableNode.SelectSingleNode(String.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			if (this.DescriptiveImage != null)
			{
				if (imageNode == null)
				{
					throw new SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}

				//Update
				SDLayoutHelper.SetProperty(imageNode, "image", this.DescriptiveImage);
				// The control name is set after the lookup, which still uses the template name
				// "DescriptiveImage".
				SDLayoutHelper.SetProperty(imageNode, "controlName", this.GetControlNameFromId("DescriptiveImage"));
			}
			else
			{
				if (imageNode != null)
				{
					XmlNode containerNode = imageNode.ParentNode;

					//Delete
					containerNode.RemoveChild(imageNode);

					if (!this.AnySiblingContainsImage())
					{
						// The container itself is removed from its own parent, which is why it has
						// to be read before the image is deleted.
						containerNode.ParentNode.RemoveChild(containerNode);
					}
				}
			}
		}

		/// <summary>
		/// Properties from a ControlInfoNode child go into the dictionary before the fixed
		/// properties that UpdateFieldContent sets after this call.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfo = base.GetChildByType<ControlInfoNode>();

			if (controlInfo != null)
			{
				controlInfo.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// Builds the field properties in a dictionary and then copies each one onto the template's
		/// data element whose attribute is "&amp;Variable". It throws when that element is missing.
		/// readonly is always written as true.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{						
			Dictionary<string, object> props = new Dictionary<string, object>();

			AddControlInfoToProperties(props);
			// Attribute is declared NotNull, and its resolved name replaces the "&Variable"
			// placeholder on the data element.
			SDLayoutHelper.SetProperty(ref props, "attribute", this.Attribute.GetName(this.FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", this.GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", true);

			// When Class is null, no class is written, so the template's own value is left as it
			// was.
			if (this.Class != null)
			{
				SDLayoutHelper.SetProperty(ref props, "class", this.Class);
			}

			SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
			// Depending on DescriptionLayout, the invite message is either the InviteMessage
			// property or the Description.
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", this.GetInviteMessage());

			XmlNode variableInTable = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");

			if (variableInTable == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			foreach (KeyValuePair<string, object> e in props)
			{
				SDLayoutHelper.SetProperty(variableInTable, e.Key, e.Value);
			}
		}

		/// <summary>
		/// An empty content removes the textblock and its enclosing container, and it throws
		/// nothing when the textblock is already absent. A non-empty content requires the
		/// textblock; its caption is set and the template control name is replaced.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textblockNode = tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			if (string.IsNullOrEmpty(content))
			{
				if (textblockNode != null)
				{
					XmlNode container = textblockNode.ParentNode;
					//Delete
					container.RemoveChild(textblockNode);
					container.ParentNode.RemoveChild(container);
				}
			}
			else
			{
				if (textblockNode == null)
				{
					throw new SDPanelDesignerException(String.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}

				//Update
				SDLayoutHelper.SetProperty(textblockNode, "caption", content);
				SDLayoutHelper.SetProperty(textblockNode, "controlName", controlName);
			}
		}

		/// <summary>
		/// In InviteMessage layout the description shows inside the field, so Description is
		/// returned; otherwise InviteMessage is returned.
		/// </summary>
		private string GetInviteMessage()
		{
			return this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage ? this.InviteMessage : this.Description;
		}

		/// <summary>
		/// Maps DescriptionLayout to a label position. Example: Top with a non-empty Description
		/// gives Top, and Top with an empty Description gives None.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
			DescriptionLayoutEnum d = this.DescriptionLayout;

			// Neither an InviteMessage layout nor an empty description shows a separate label, so
			// both collapse to None before the switch.
			if ((d == DescriptionLayoutEnum.InviteMessage) || (string.IsNullOrEmpty(this.Description)))
			{
				d = DescriptionLayoutEnum.None;
			}
			
			switch (d)
			{
				case DescriptionLayoutEnum.None:
				case DescriptionLayoutEnum.InviteMessage:				
					return LabelPositionEnum.None;
				case DescriptionLayoutEnum.Top:
					return LabelPositionEnum.Top;
				case DescriptionLayoutEnum.Bottom:
					return LabelPositionEnum.Bottom;
				case DescriptionLayoutEnum.Left:
					return LabelPositionEnum.Left;
				case DescriptionLayoutEnum.Right:
					return LabelPositionEnum.Right;
				case DescriptionLayoutEnum.PlatformDefault:
					return LabelPositionEnum.PlatformDefault;
			}
			// An enum value with no case lands here and throws, naming the layout value and the
			// node's InternalName.
			throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
		}
		private bool AnySiblingContainsImage()
		{
			// Parent.Children includes this node too, so an image on this node counts as well.
			return this.Parent.Children.Where(a=> a is IDescriptiveImageNode)
		    					   	   .Any(a=> (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		/// <summary>
		/// Returns null when no reference is set or when the reference resolves to something other
		/// than an attribute. GetDefaultValue then reports no Description default.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
		{			
			if (Attribute != null)
			{
				KBObject kbObject = this.Attribute.GetKBObject(this.FormDesignerPart.Model);
				if(kbObject is Jalnora.Genexus.Common.Objects.Attribute)
				{
					return (Jalnora.Genexus.Common.Objects.Attribute)kbObject;
				}
			}
			return null;
		}		

		/// <summary>
		/// Returns a fixed help page id.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19988;
		}
	}	
}
