/*
 * Binds one referenced attribute to a field in a panel layout, keeps its display settings as node
 * properties, and turns them into layout XML. Every property is read and written through
 * GetPropertyValue/SetPropertyValue. GetDefaultValue fills Description from the referenced
 * attribute and fills Class and DescriptionLayout from the enclosing AttributesNode. GetLayout
 * copies a template table and edits the copy in a fixed order: side texts, field data, descriptive
 * image, column styles and container name. The image cell and image column depend on the
 * DescriptiveImage values of the other children of the parent, so the output depends on more than
 * this node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Metadata;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Helpers;
using System.Linq.Expressions;
using System.Xml;

using LanviRa;
using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Entities;
using LanviRa.ObjectModel;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids passed to GetControlNameFromId in GetLayout ("LeftText", "RightText",
	/// "FieldContainer", "DescriptiveImage") match these ControlDef ids, and each name pattern is
	/// filled with the node's InternalName.
	/// </summary>
	[ControlDef("FieldContainer", ControlType_Enum.Plugin, ControlVisibilityType_Enum.Design, "FieldContainer_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Plugin, ControlVisibilityType_Enum.Design, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Plugin, ControlVisibilityType_Enum.Design, "LeftText_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.Plugin, ControlVisibilityType_Enum.Design, "RightText_{InternalName}", false)]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Attribute", ImageProperties = "NoSkip:Visible:Required")]
	[ControlDef("Attribute", ControlType_Enum.Plugin, ControlVisibilityType_Enum.Design, "Att_{InternalName}", false)]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		#region Instance Properties

		public override String ImageName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get 
			{ 
				// The icon is chosen from the Visible and NoSkip flags, so toggling either one
				// changes the tree icon.
				return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
			}
		}
		public override String InternalCaption
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// With no attribute reference set, the base caption is used instead of the
				// attribute's name.
				if (Attribute != null)
					return Attribute.GetName(FormDesignerPart.Model);
				else
					return base.InternalCaption;
			}
		}

		/// <summary>
		/// Marked NotNull with AllowNone = false, and UpdateFieldContent calls GetName on it
		/// without a check, so layout generation needs this reference to be set.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Attribute", value); }
        }

		/// <summary>
		/// When the node has no explicit value, the default comes from GetDefaultValue, which
		/// returns the referenced attribute's ContextualTitleProperty.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		public String Description
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Description"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Description", value); }
		}		
		/// <summary>
		/// When set, GetLayout fills the template's image control with it. Other nodes read it
		/// through IDescriptiveImageNode to decide whether the shared image column is kept.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference DescriptiveImage
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("DescriptiveImage", value); }
        }
		/// <summary>
		/// The default comes from the enclosing AttributesNode's DescriptionsLayout through
		/// GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("DescriptionLayout", value); }
        }
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Form")]
		public Boolean Visible
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("Visible"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Visible", value); }
		}		
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Form")]
		public Boolean NoSkip
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("NoSkip"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("NoSkip", value); }
		}		
		/// <summary>
		/// Hidden by IsVisibleProperty while DescriptionLayout is InviteMessage, because
		/// GetInviteMessage then uses Description instead of this value.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		[Category("Form")]
		public String InviteMessage
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("InviteMessage"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("InviteMessage", value); }
		}
		/// <summary>
		/// An empty value removes the left textblock and its cell from the layout and drops the
		/// left column from columnsStyle.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public String LeftText
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("LeftText"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("LeftText", value); }
		}		
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public String RightText
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("RightText"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("RightText", value); }
		}		
		/// <summary>
		/// The default is the parent AttributesNode's DefaultAttributeClass. The value is only
		/// written to the layout when it is non-null.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Appearance")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Class
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("Class"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Class", value); }
		}		
		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("InvisibleMode", value); }
		}
		#endregion
		#region INodeGetDefaultValue Members
		/// <summary>
		/// Returns true only when a default value was found; property names other than the three
		/// handled here end with value null and false.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out Object value)
		{
				if (propertyName == "Description")
				{
					Jalnora.Genexus.Common.Objects.Attribute att = GetAttribute();
					// GetAttribute yields null both when no reference is set and when the
					// reference does not resolve to an attribute object, so neither case gives a
					// default.
					if (att == null)
					{
						value = null;
						return false;
					}
					else
					{
						value = att.ContextualTitleProperty;
						return true;
					}
				}
				if (propertyName=="Class")
				{
					value = null;
					// Class only takes a default when the direct Parent is an AttributesNode.
					// Because value != null is returned, a null DefaultAttributeClass also counts
					// as no default.
					if (!(this.Parent is AttributesNode))
						return false;
					value = (this.Parent as AttributesNode).DefaultAttributeClass;
					return value != null;
				}
				if (propertyName == "DescriptionLayout")
				{
					value = null;
					// Unlike the Class branch, this looks up the AttributesNode through GetParent
					// rather than checking only the direct Parent, and any value it holds counts
					// as a default.
					var attrNode = this.GetParent<AttributesNode>();
					if (attrNode == null) return false;
					value = attrNode.DescriptionsLayout;
					
						return true;
					
				}

			
			value = null;

			return false;
		}

		#endregion
		#region INodeIsVisibleProperty Members
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// The result is false in one case only: propertyName is "InviteMessage" and
			// DescriptionLayout is InviteMessage. For example, ("InviteMessage", Left) gives true
			// and ("Visible", InviteMessage) gives true.
			return !(propertyName == "InviteMessage") || !(DescriptionLayout == DescriptionLayoutEnum.InviteMessage);
		}
		#endregion
		#region ISDLayoutGenerator Members
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
			// The layout root must contain a table whose controlName is FieldDefinitionTable,
			// otherwise generation stops with an SDPanelDesignerException.
			XmlNode table = layoutRoot.SelectSingleNode(String.Format(@".//table[@controlName=""{0}""]", "FieldDefinitionTable"));
			if (table == null)
				throw new SDPanelDesignerException(String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			// The deep copy is owned by a new XmlDocument. All edits below go to the copy, so the
			// template under layoutRoot stays unchanged for the next node that uses it.
			var fieldDefinitionTable = new XmlDocument().ImportNode(table, true);
			// The side texts are handled before the column styles because UpdateColumnsProperty
			// uses the same empty checks on LeftText and RightText as the cell removal here. That
			// keeps the column count equal to the remaining cells.
			UpdateSideTextContent(fieldDefinitionTable, "LeftText", LeftText, this.GetControlNameFromId("LeftText"));
			UpdateSideTextContent(fieldDefinitionTable, "RightText", RightText, this.GetControlNameFromId("RightText"));			
			UpdateFieldContent(fieldDefinitionTable);
			UpdateDescriptiveImage(fieldDefinitionTable);
			UpdateColumnsProperty(fieldDefinitionTable);
			// The container is renamed last, after every lookup inside the copied table is done.
			SDLayoutHelper.SetProperty(fieldDefinitionTable, "controlName", this.GetControlNameFromId("FieldContainer"));
			return fieldDefinitionTable.OuterXml;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			// Templates without a columnsStyle attribute are left as they are.
			if (tableNode.Attributes["columnsStyle"] == null)
				return;
			// columnsStyle is expected to hold at least four entries in the order image, left
			// text, field, right text. For example, "a;b;c;d" with no image among the siblings,
			// LeftText "Name" and an empty RightText becomes "b;c".
			string[] columns = tableNode.Attributes["columnsStyle"].Value.Split(';');
			var colsList = new List<string>();
			// The image column is kept whenever any sibling has an image. This matches
			// UpdateDescriptiveImage, which keeps the empty image cell in that same case.
			if (AnySiblingContainsImage())
				colsList.Add(columns[0]);
			if (!String.IsNullOrEmpty(LeftText))
				colsList.Add(columns[1]);
			// The field column is always kept.
			colsList.Add(columns[2]);
			if(!String.IsNullOrEmpty(RightText))
				colsList.Add(columns[3]);
			var colsStyle =  String.Join(";", colsList.ToArray());
			tableNode.Attributes["columnsStyle"].Value = colsStyle;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode image = tableNode.SelectSingleNode(String.Format(@".//image[@controlName=""{0}""]", "DescriptiveImage"));
			// A set DescriptiveImage requires the template to contain an image control named
			// DescriptiveImage, otherwise an exception is thrown.
			if (this.DescriptiveImage != null)
			{
				if (image == null)
					throw new SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				SDLayoutHelper.SetProperty(image, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(image, "controlName", this.GetControlNameFromId("DescriptiveImage"));
			}
			else if (image != null)
			{				
				// The image element is always removed, but its cell is removed only when no
				// sibling shows an image.
				XmlNode imageCell = image.ParentNode;
				imageCell.RemoveChild(image);
				if (!AnySiblingContainsImage())
					imageCell.ParentNode.RemoveChild(imageCell); //No sibling shows an image, so the image cell is not needed
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// Properties from an optional ControlInfoNode child are added before the node's own
			// settings are added below.
			ControlInfoNode ctrlInfoNode = this.GetChildByType<ControlInfoNode>();
			if (ctrlInfoNode != null)
			{
				ctrlInfoNode.SetControlInfoProperties(props);
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> sdProps = new Dictionary<string, object>();
			AddControlInfoToProperties(sdProps);
			// The name is resolved against the designer's model. This is the line that
			// dereferences Attribute.
			SDLayoutHelper.SetProperty(ref sdProps, "attribute", this.Attribute.GetName(FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref sdProps, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref sdProps, "labelCaption", Description);
			// The field is always emitted as read-only, whatever the other settings are.
			SDLayoutHelper.SetProperty(ref sdProps, "readonly", true);
			if (this.Class != null)
				SDLayoutHelper.SetProperty(ref sdProps, "class", Class);
			SDLayoutHelper.SetProperty(ref sdProps, "visible", Visible);
			SDLayoutHelper.SetProperty(ref sdProps, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref sdProps, "inviteMessage", GetInviteMessage());
			// The template's data element bound to "&Variable" is the placeholder for the field.
			// Every entry collected above is written onto it, and a template without it causes an
			// exception.
			XmlNode data = tableNode.SelectSingleNode(@".//data[@attribute=""&Variable""]");
			if (data == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			foreach (var properties in sdProps)
			{
				SDLayoutHelper.SetProperty(data, properties.Key, properties.Value);
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			// When content is non-empty, the template must contain the textblock, and it gets both
			// the caption and the generated control name.
			XmlNode textblockControl = tableNode.SelectSingleNode(String.Format(@".//textblock[@controlName=""{0}""]", textblockControlName));
			if (!String.IsNullOrEmpty(content))
			{
				if (textblockControl == null)
					throw new SDPanelDesignerException(String.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				SDLayoutHelper.SetProperty(textblockControl, "caption", content);
				SDLayoutHelper.SetProperty(textblockControl, "controlName", controlName);
			}
			else if (textblockControl != null)
			{
				// When the text is empty, both the textblock and its enclosing cell are removed.
				// Unlike the image cell, this cell is removed whatever the siblings contain.
				var textblockCell = textblockControl.ParentNode;
				textblockCell.RemoveChild(textblockControl);
				textblockCell.ParentNode.RemoveChild(textblockCell);
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetInviteMessage()
		{
			// In InviteMessage layout the description is shown as the field's invite message. For
			// that reason GetLabelPosition returns None for that layout.
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return Description;
			return InviteMessage;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private LabelPositionEnum GetLabelPosition()
		{
			// An empty or null Description means there is no label, whatever DescriptionLayout
			// holds.
			if(String.IsNullOrEmpty(this.Description))
				return LabelPositionEnum.None;
			var dsLayout = DescriptionLayout;
			switch (dsLayout) 
			{ 
				case DescriptionLayoutEnum.Bottom:
					return LabelPositionEnum.Bottom;
				case DescriptionLayoutEnum.InviteMessage:
					return LabelPositionEnum.None;
				case DescriptionLayoutEnum.Left:
					return LabelPositionEnum.Left;
				case DescriptionLayoutEnum.None:
					return LabelPositionEnum.None;
				case DescriptionLayoutEnum.Right:
					return LabelPositionEnum.Right;
				case DescriptionLayoutEnum.Top:
					return LabelPositionEnum.Top;
				case DescriptionLayoutEnum.PlatformDefault:
					return LabelPositionEnum.PlatformDefault;
				// Any DescriptionLayout value not listed above causes an exception that names the
				// value and the node's InternalName.
				default:
					throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool AnySiblingContainsImage()
		{
			// Children of the parent that do not implement IDescriptiveImageNode are ignored. The
			// result is true as soon as one child has a non-null DescriptiveImage. Parent must be
			// non-null here.
			var siblings = this.Parent.Children;
			return siblings.Where(a => (a as IDescriptiveImageNode) != null).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		#endregion
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
		{
			// Returns null when no reference is set, when the reference does not resolve in the
			// model, or when it resolves to an object that is not an attribute.
			KBObject obj = null;
			if (Attribute != null)
				obj = Attribute.GetKBObject(this.FormDesignerPart.Model);

			if ((obj != null) && (obj is Jalnora.Genexus.Common.Objects.Attribute))
				return (Jalnora.Genexus.Common.Objects.Attribute)obj;
			return null;
        }
		#region Help Methods
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 19988;
		}
		#endregion
	}
}
