/*
 * Represents one attribute field in a panel pattern designer tree and renders it as layout XML.
 * Its settings are stored through the base node's property bag via GetPropertyValue and
 * SetPropertyValue. GetDefaultValue fills Description from the referenced attribute, and Class and
 * DescriptionLayout from the parent AttributesNode. GetLayout copies the template table named
 * "FieldDefinitionTable" and then edits the copy. It fills or removes the left and right text
 * cells, writes the attribute's properties onto the data element, and fills or removes the
 * descriptive image. It then trims columnsStyle to match and renames the container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

using LanviRa.Resources;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Base;
using Jalnora.SELDAZO.ObjectDesigner.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef entries pair each control id used by GetLayout with a name pattern containing
	/// {InternalName}, such as "Att_{InternalName}" for "Attribute".
	/// </summary>
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(Icons))]
	[NodeDefinition("Attribute",
		false,
		"LanviRa.Resources.Icons, Attribute", typeof(Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "Attribute",
		ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[ControlDef("FieldContainer", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Hidden, "FieldContainer_{InternalName}")]
	[ControlDef("RightText", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Hidden, "RightText_{InternalName}")]
	[ControlDef("Attribute", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Hidden, "Att_{InternalName}")]
	[ControlDef("DescriptiveImage", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Hidden, "DescriptiveImage_{InternalName}")]
	[ControlDef("LeftText", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Hidden, "LeftText_{InternalName}")]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, Helpers.INoSkip, ISDLayoutGenerator, IGridAttributeNode, IDescriptiveImageNode
	{
		#region Model information

		/// <inheritdoc/>
		public override string ImageName
		{
			get
			{
				// The icon is recomputed on every read from Visible and NoSkip, so toggling either
				// property changes the tree icon.
				return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
			}
		}

		/// <inheritdoc/>
		public override string InternalCaption
		{
			get
			{
				// With no attribute reference set, the caption falls back to the base node's
				// caption.
				if (Attribute != null)
					return Attribute.GetName(FormDesignerPart.Model);
				else
					return base.InternalCaption;
			}
		}

		#endregion

		#region BaseModel properties
		/// <summary>
		/// Attribute
		/// </summary>
		/// <value>
		/// <para>Reference</para>
		/// </value>
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference Attribute
		{
			// The settings forbid None and missing objects, and UpdateFieldContent dereferences
			// this reference without a null check.
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// Description
		/// </summary>
		/// <value>
		/// <para>String</para>
		/// </value>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		public string Description
		{
			// When Description has no stored value, GetDefaultValue supplies the attribute's
			// ContextualTitleProperty.
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Descriptive Image
		/// </summary>
		/// <value>
		/// <para>Reference</para>
		/// </value>
		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

		/// <summary>
		/// Desription layout
		/// </summary>
		/// <value>
		/// <para>Enum(None;Bottom;Left;Right;Top)</para>
		/// </value>
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver((string)null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			// The default comes from GetDefaultValue, which copies the parent AttributesNode's
			// DescriptionsLayout.
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		/// <summary>
		/// Visible
		/// </summary>
		/// <value>
		/// <para>Boolean</para>
		/// </value>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Form")]
		public bool Visible
		{
			// Visible drives both the tree icon and the "visible" property written into the
			// layout.
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		/// <summary>
		/// No skip
		/// </summary>
		/// <value>
		/// <para>Boolean</para>
		/// </value>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Form")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// Invite message
		/// </summary>
		/// <value>
		/// <para>String</para>
		/// </value>
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		public string InviteMessage
		{
			// The value is ignored in the layout when DescriptionLayout is InviteMessage, because
			// GetInviteMessage then returns Description instead.
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		/// <summary>
		/// Left Text
		/// </summary>
		/// <value>
		/// <para>String</para>
		/// </value>
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LeftText
		{
			// When LeftText is empty, GetLayout removes the left text cell and its column entry;
			// the same holds for RightText.
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		/// <summary>
		/// Right Text
		/// </summary>
		/// <value>
		/// <para>String</para>
		/// </value>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Form")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		/// <summary>
		/// Class
		/// </summary>
		/// <value>
		/// <para>SDClassAttribute</para>
		/// </value>
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		public ClassType Class
		{
			// Class may be null, in which case UpdateFieldContent writes no "class" property.
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// Invisible mode
		/// </summary>
		/// <value>
		/// <para>Enum(KeepSpace;CollapseKeepRef;Collapse)</para>
		/// </value>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}
		#endregion

		#region INodeGetDefaultValue

		/// <inheritdoc/>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The out value starts as null, so every path that returns false leaves it null.
			value = null;
			if (propertyName == "Description")
			{
				Attribute att = GetAttribute();
				if (att != null)
				{
					value = att.ContextualTitleProperty;
					return true;
				}
			}
			else if (propertyName == "Class")
			{
				// Returns true only when the direct Parent is an AttributesNode whose
				// DefaultAttributeClass is not null.
				value = (this.Parent as AttributesNode)?.DefaultAttributeClass;
				return value != null;
			}
			else if (propertyName == "DescriptionLayout")
			{
				// Unlike Class, this lookup goes through GetParent<AttributesNode>() rather than a
				// cast of the direct Parent.
				AttributesNode parent = GetParent<AttributesNode>();
				if (parent != null)
					value = parent.DescriptionsLayout;
				return value != null;

			}
			// Reached for any other property name, and for Description when the reference does not
			// resolve to an Attribute.
			return false;
		}
		#endregion

		#region IIsVisibleProperty

		/// <inheritdoc/>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Hides InviteMessage only while DescriptionLayout is InviteMessage. For example, with
			// layout Top, InviteMessage is shown. All other properties are always visible.
			return propertyName != "InviteMessage" || DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
		}
		#endregion

		#region ISDLayoutGenerator Members

		/// <inheritdoc/>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The template must contain a table whose controlName is "FieldDefinitionTable";
			// otherwise layout generation fails with an exception.
			XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (tableNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// ImportNode with deep=true copies the table into a new document, so the edits below
			// never touch layoutRoot and each call starts from the unmodified template.
			XmlNode node = new XmlDocument().ImportNode(tableNode, true);

			// Each update step finds elements by the template's fixed control names and replaces
			// them with names derived from this node's control definitions.
			UpdateSideTextContent(node, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(node, "RightText", RightText, GetControlNameFromId("RightText"));

			UpdateFieldContent(node);

			UpdateDescriptiveImage(node);

			UpdateColumnsProperty(node);

			SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("FieldContainer"));

			return node.OuterXml;
		}

		/// <summary>
		/// Inserts the columns property into the tablenode given.
		/// </summary>
		/// <param name="tableNode">Table node.</param>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			// Tables without a columnsStyle attribute are left as they are.
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			// The template is expected to list at least four entries, in the order image, left
			// text, field, right text.
			string[] columns = tableNode.Attributes["columnsStyle"].Value.Split(new char[] { ';' });

			List<string> styles = new List<string>();

			// The image column is kept when any sibling has a descriptive image. This is the same
			// test UpdateDescriptiveImage uses to keep or remove the image cell.
			if (AnySiblingContainsImage())
				styles.Add(columns[0]);
			if (!string.IsNullOrEmpty(LeftText))
				styles.Add(columns[1]);
			// The field column is always kept. For example, "a;b;c;d" with no sibling images,
			// LeftText "Name:" and empty RightText becomes "b;c".
			styles.Add(columns[2]);
			if (!string.IsNullOrEmpty(RightText))
				styles.Add(columns[3]);

			string columnsStyle = string.Join(";", styles.ToArray());
			tableNode.Attributes["columnsStyle"].Value = columnsStyle;
		}

		/// <summary>
		/// Updates the descriptive image node.
		/// </summary>
		/// <param name="tableNode">Table node.</param>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			// Only the first image element with controlName "DescriptiveImage" is used.
			XmlNode node = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			if (DescriptiveImage != null)
			{
				// With an image set, the template must provide the image element, or an exception
				// is thrown.
				if (node == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

				SDLayoutHelper.SetProperty(node, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else if (node != null)
			{
				// Without an image, the image element is always removed. Its enclosing cell is
				// removed only when no sibling has an image, so the column stays in place for
				// siblings that do.
				XmlNode parentNode = node.ParentNode;

				parentNode.RemoveChild(node);

				if (!AnySiblingContainsImage())
				{
					// Remove descriptive image cell.
					parentNode.ParentNode.RemoveChild(parentNode);
				}
			}
		}

		/// <summary>
		/// Adds the default property 'ControlInfo' from the 'ControlInfo patten'
		/// </summary>
		/// <param name="props"></param>
		void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// Control info properties from a ControlInfoNode child, if there is one, are written
			// into the dictionary before the fixed field properties below.
			ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
				controlInfoNode.SetControlInfoProperties(props);
		}

		/// <summary>
		/// Update field content node.
		/// </summary>
		/// <param name="tableNode">Table node.</param>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> values = new Dictionary<string, object>();

			AddControlInfoToProperties(values);

			// The attribute name is resolved through the designer model; a null Attribute
			// reference would throw here.
			SDLayoutHelper.SetProperty(ref values, "attribute", Attribute.GetName(FormDesignerPart.Model));

			SDLayoutHelper.SetProperty(ref values, "labelPosition", GetLabelPosition());

			SDLayoutHelper.SetProperty(ref values, "labelCaption", Description);

			// The field is always emitted as read-only.
			SDLayoutHelper.SetProperty(ref values, "readonly", true);

			if (Class != null)
				SDLayoutHelper.SetProperty(ref values, "class", Class);

			SDLayoutHelper.SetProperty(ref values, "visible", Visible);

			SDLayoutHelper.SetProperty(ref values, "invisibleMode", InvisibleMode);

			SDLayoutHelper.SetProperty(ref values, "inviteMessage", GetInviteMessage());

			// The template's data element is located by its placeholder attribute value
			// "&Variable", which the loop below overwrites with the real attribute name.
			XmlNode node = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (node == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			// Every collected pair, including control info entries, is written onto the single
			// data element.
			foreach (KeyValuePair<string, object> pair in values)
			{
				SDLayoutHelper.SetProperty(node, pair.Key, pair.Value);
			}
		}

		/// <summary>
		/// Updates the side text content.
		/// </summary>
		/// <param name="tableNode">Table node.</param>
		/// <param name="textblockControlName">Textblock control name.</param>
		/// <param name="content">Content.</param>
		/// <param name="controlName">Control name.</param>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			// Unlike the image cell, the label cell is removed whenever its text is empty,
			// regardless of siblings.
			XmlNode node = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			if (!string.IsNullOrEmpty(content))
			{
				// Non-empty text requires the matching textblock in the template; otherwise an
				// exception is thrown.
				if (node == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

				SDLayoutHelper.SetProperty(node, "caption", content);
				SDLayoutHelper.SetProperty(node, "controlName", controlName);
			}
			else if (node != null)
			{
				XmlNode parentNode = node.ParentNode;

				parentNode.RemoveChild(node);

				// Remove label cell.
				parentNode.ParentNode.RemoveChild(parentNode);
			}
		}

		/// <summary>
		/// Returns the invite message depending on the setted description layout.
		/// </summary>
		/// <returns>The invite message.</returns>
		private string GetInviteMessage()
		{
			// With the InviteMessage layout, the description doubles as the invite message, and
			// GetLabelPosition returns None so the label is not shown twice.
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return Description;
			else
				return InviteMessage;
		}

		/// <summary>
		/// Returns the layout position of the label depending on the setted description layout.
		/// </summary>
		/// <returns>The label position.</returns>
		private LabelPositionEnum GetLabelPosition()
		{
			// An empty or null Description yields no label whatever the layout. For example, Left
			// with an empty Description gives None.
			if (!string.IsNullOrEmpty(Description))
			{
				switch (DescriptionLayout)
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
					default:
						// Any layout value not listed above throws, naming the value and this
						// node's internal name.
						throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
				}
			}
			return LabelPositionEnum.None;
		}

		/// <summary>
		/// Determines whether any of the Descriptive Image nodes belonging to the same parent contains an image
		/// </summary>
		/// <returns><c>true</c> if any sibling contains image assigned; otherwise, <c>false</c>.</returns>
		private bool AnySiblingContainsImage()
		{
			// Checks every child of Parent that implements IDescriptiveImageNode; Parent must not
			// be null.
			return Parent.Children.Where((a) => a is IDescriptiveImageNode).Any((a) => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		/// <summary>
		/// Returns attribute return.
		/// </summary>
		/// <returns>Attribute.</returns>
		private Attribute GetAttribute()
		{
			// Returns null when the reference is unset, does not resolve, or resolves to an object
			// that is not an Attribute.
			KBObject o = Attribute != null ? Attribute.GetKBObject(FormDesignerPart.Model) : null;
			if ((o == null) || (!(o is Attribute)))
				return null;
			return o as Attribute;
		}
		#endregion

		#region Implementation of IInstanceHelpNode
		/// <inheritdoc/>
		public override int GetHelpPageId()
		{
			// Fixed help page id for this node type.
			return 19988;
		}
		#endregion
	}
}
