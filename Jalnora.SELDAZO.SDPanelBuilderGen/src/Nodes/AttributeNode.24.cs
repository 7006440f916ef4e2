/*
 * Binds a knowledge-base attribute to a smart-device panel field and renders it as layout XML.
 * GetLayout copies the template table named FieldDefinitionTable out of the supplied layout root.
 * It then fills or prunes the copy's left text, right text, data field and descriptive image, and
 * finally trims its columnsStyle to match. Defaults for Description, Class and DescriptionLayout
 * come through GetDefaultValue, from the referenced attribute or the parent AttributesNode. Image
 * and column pruning both consult sibling nodes, so fields under one parent keep an image column
 * when any of them has an image.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Xml;

	using Artech.Architecture.Common.Properties;
	using Artech.Architecture.Common.Helpers;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Entities;
	using Artech.Architecture.BL.Framework.Helpers.Qualification;
	using Artech.Packages.Patterns.Visualization.Forms;
	using Artech.Packages.Patterns.Industries.EventGroups;
	using Artech.Packages.Patterns.DataAccess;
	using Artech.Packages.Patterns.Resources;
	using Artech.Packages.Patterns.Structures;
	using Artech.Packages.Patterns.Structures.IDBTypes;
	using Artech.Packages.Patterns.WorkWithWeb;
	using Artech.Packages.Patterns.WorkWithDevices.Layout;

	using Jalnora.SELDAZO.ObjectDesigner.Attributes;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Generator.Executers;
	using Jalnora.SELDAZO.ObjectDesigner.Generator.Layout;
	using Jalnora.SELDAZO.ObjectDesigner.Generator.Output;
	using Jalnora.SELDAZO.ObjectDesigner.Generator.Output.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner.Generator.Properties;
	using Jalnora.SELDAZO.ObjectDesigner.Haggle;
	using Jalnora.SELDAZO.ObjectDesigner.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using LanviRa.Resources;

	using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Cells;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
	using Artech.Common.Properties;

	/// <summary>
	/// Each ControlDef id declared here (FieldContainer, DescriptiveImage, LeftText, RightText) is
	/// the id later passed to GetControlNameFromId, so renaming one means changing both places;
	/// each template embeds InternalName in the generated control name.
	/// </summary>
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]

	[ControlDef("FieldContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Cell, ControlVisibilityType_Enum.PlatformSpecific, "FieldContainer_{InternalName}", false)]
	[ControlDef("DescriptiveImage", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Cell, ControlVisibilityType_Enum.PlatformSpecific, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("LeftText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Cell, ControlVisibilityType_Enum.PlatformSpecific, "LeftText_{InternalName}", false)]
	[ControlDef("RightText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Cell, ControlVisibilityType_Enum.PlatformSpecific, "RightText_{InternalName}", false)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
		CaptionProperties = "Attribute", ImageProperties = "NoSkip:Visible:Required",
		InternalNameVisible = true, InternalNameDescription = "Name")]
	[ControlDef("Attribute", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Cell, ControlVisibilityType_Enum.PlatformSpecific, "Att_{InternalName}", false)]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, Helpers.INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			// The icon varies only with Visible and NoSkip; the other two flags are passed as
			// fixed values.
			get { return IconHelper.GetIconNameFromProperties(true, this.Visible, this.NoSkip, false); }
		}
        public override string InternalCaption
        {
            get
            {
                // Until an attribute is chosen the base caption is shown; after that, the
                // attribute's name in the current model is shown.
                if (this.Attribute == null)
                {
                    return base.InternalCaption;
                }
                return this.Attribute.GetName(this.FormDesignerPart.Model);
            }
        }

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return this.GetPropertyValue<KBObjectReference>("Attribute"); }
			set { this.SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// When no value is stored, GetDefaultValue supplies the referenced attribute's contextual
		/// title.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		public string Description
		{
			get { return this.GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return this.GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { this.SetPropertyValue("DescriptiveImage", value); }
		}

		/// <summary>
		/// The default comes from the enclosing AttributesNode's DescriptionsLayout; together with
		/// Description it decides the label position and the invite message written to the field.
		/// </summary>
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return this.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { this.SetPropertyValue("DescriptionLayout", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
        [DefaultValue(true)]
		public bool Visible
		{
			get { return this.GetPropertyValue<bool>("Visible"); }
			set { this.SetPropertyValue("Visible", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
        [DefaultValue(false)]
		public bool NoSkip
		{
			get { return this.GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// IsVisibleProperty hides this property only while DescriptionLayout is InviteMessage,
		/// because in that layout Description is used as the invite message instead.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [DefaultValue("")]
		public string InviteMessage
		{
			get { return this.GetPropertyValue<string>("InviteMessage"); }
			set { this.SetPropertyValue("InviteMessage", value); }
		}

		/// <summary>
		/// An empty value removes the left text block and its containing element from the layout,
		/// and drops the matching column style.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LeftText
		{
			get { return this.GetPropertyValue<string>("LeftText"); }
			set { this.SetPropertyValue("LeftText", value); }
		}


		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string RightText
		{
			get { return this.GetPropertyValue<string>("RightText"); }
			set { this.SetPropertyValue("RightText", value); }
		}

		/// <summary>
		/// The default is the parent AttributesNode's DefaultAttributeClass; while it stays null,
		/// no class is written to the field.
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType Class
		{
			get { return this.GetPropertyValue<ClassType>("Class"); }
			set { this.SetPropertyValue("Class", value); }
		}
		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { this.SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>
		/// Returns true only when a default was found. For Class under a parent whose
		/// DefaultAttributeClass is null, value is null and false is returned. Description with an
		/// unresolvable attribute also returns false, as does any other property name.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Description")
			{
				Jalnora.Genexus.Common.Objects.Attribute att = this.GetAttribute();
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
				// Class needs the direct parent to be an AttributesNode, whereas DescriptionLayout
				// below looks the node up through GetParent.
				var attributesNode = this.Parent as AttributesNode;
				if (attributesNode != null)
				{
					value = attributesNode.DefaultAttributeClass;
					return value != null;
				}
				value = null;
				return false;
			}
			else if (propertyName == "DescriptionLayout")
			{
				AttributesNode attributesNode = base.GetParent<AttributesNode>();
				if (attributesNode != null)
				{
					value = attributesNode.DescriptionsLayout;
					return true;
				}
				value = null;
				return false;
			}
			value = null;
			return false;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property stays visible except InviteMessage under the InviteMessage layout.
			return propertyName != "InviteMessage" || this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage; 
		}		

		public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
			// The template table must exist in the supplied layout; if it is absent, a designer
			// exception naming the expected control is thrown.
			XmlNode table = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (table == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}

			// The deep copy goes into a fresh document, so the pruning and property edits below
			// never touch the template the caller passed in.
			XmlNode fieldTable = new XmlDocument().ImportNode(table, true);

			// Side texts, field and image are edited before the columns so that the kept column
			// styles describe the cells left in the copy; the container's control name is set
			// last.
			this.UpdateSideTextContent(fieldTable, "LeftText", this.LeftText, this.GetControlNameFromId("LeftText"));
			this.UpdateSideTextContent(fieldTable, "RightText", this.RightText, this.GetControlNameFromId("RightText"));
			this.UpdateFieldContent(fieldTable);
			this.UpdateDescriptiveImage(fieldTable);
			this.UpdateColumnsProperty(fieldTable);
			fieldTable.SetProperty("controlName", this.GetControlNameFromId("FieldContainer"));

			return fieldTable.OuterXml;
		}

		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			// Entries are read by position: 0 image, 1 left text, 2 field, 3 right text. Take
			// '10%;20%;50%;20%' with no sibling image, an empty LeftText and a non-empty
			// RightText: the result is '50%;20%'. Without a columnsStyle attribute nothing
			// changes.
			if (tableNode.Attributes["columnsStyle"] != null)
			{
				string[] vals = tableNode.Attributes["columnsStyle"].Value.Split(new char[] { ';' });
				List<String> newVals = new List<string>(); 

				// The image column is kept when any sibling has an image, so all fields under one
				// parent stay aligned even when this one has none.
				if (AnySiblingContainsImage())
				{
					newVals.Add(vals[0]);
				}
				if (!String.IsNullOrEmpty(this.LeftText))
				{
					newVals.Add(vals[1]);
				}
				newVals.Add(vals[2]);
				if (!String.IsNullOrEmpty(this.RightText))
				{
					newVals.Add(vals[3]);
				}

				string finalString = string.Join(";",newVals.ToArray()); 

                tableNode.Attributes["columnsStyle"].Value = finalString;
			}
		}
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			XmlNode placehodlerParent;
			// A set image requires the template to contain the DescriptiveImage control, which
			// then receives the image and this node's control name.
			if (this.DescriptiveImage != null)
			{
				if (imageNode == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}
				else
				{
					imageNode.SetProperty("image", this.DescriptiveImage);
					imageNode.SetProperty("controlName", this.GetControlNameFromId("DescriptiveImage"));
				}
			}
			else
			{
				if (imageNode != null)
				{
					placehodlerParent = imageNode.ParentNode;
					placehodlerParent.RemoveChild(imageNode);
					// The emptied container is removed only when no sibling has an image,
					// mirroring the image column kept in UpdateColumnsProperty.
					if (!AnySiblingContainsImage())
					{
						placehodlerParent.ParentNode.RemoveChild(placehodlerParent);
					}
				}
			}
		}
		private void AddControlInfoToProperties(Dictionary<String, Object> props)
		{
			// Properties from an optional ControlInfoNode child go first into the same dictionary
			// that the field settings are then added to.
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				controlInfoNode.SetControlInfoProperties(props);
			}
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<String, Object> props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);
			// The template marks the field slot with a data element whose attribute is &Variable;
			// that element is rebound to this node's attribute name.
			XmlNode node = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");

			if (node == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			SDLayoutHelper.SetProperty(ref props, "attribute", this.Attribute.GetName(this.FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);

			// The field is always written as read-only, whatever the node's other settings.
			SDLayoutHelper.SetProperty(ref props, "readonly", true);

			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", this.GetInviteMessage());
			SDLayoutHelper.SetProperty(ref props, "labelPosition", this.GetLabelPosition());

			if (this.Class != null)
			{
				SDLayoutHelper.SetProperty(ref props, "class", this.Class);
			}
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
			// Values are copied onto the data element only after the whole dictionary is built.
			foreach (KeyValuePair<String, Object> pair in props)
			{
				node.SetProperty(pair.Key, pair.Value);
			}
		}

		private void UpdateSideTextContent(XmlNode tableNode, String textblockControlName, String content, String controlName)
		{
			XmlNode textblock = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			XmlNode tableGrandParent;

			// Null or empty content removes the text block and its parent; non-empty content
			// requires the text block to exist in the template.
			if (String.IsNullOrEmpty(content))
			{
				if (textblock != null)
				{
					tableGrandParent = textblock.ParentNode;
					tableGrandParent.RemoveChild(textblock);
					tableGrandParent.ParentNode.RemoveChild(tableGrandParent);
				}
			}
			else
			{
				if (textblock == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}
				else
				{
					textblock.SetProperty("caption", content);
					textblock.SetProperty("controlName", controlName);
				}
			}
		}

		private string GetInviteMessage()
		{
			// Under the InviteMessage layout, Description becomes the invite message, and
			// GetLabelPosition returns None so the same text is not also shown as a label.
			if (this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
			{
				return this.Description;
			}
			else
			{
				return this.InviteMessage;
			}
		}

		private LabelPositionEnum GetLabelPosition()
		{
			DescriptionLayoutEnum curValue = this.DescriptionLayout;

			// With no description there is nothing to label, so the layout is ignored. An empty
			// Description with layout Left gives None, while a non-empty Description with Left
			// gives Left.
			if (String.IsNullOrEmpty(this.Description))
			{
				return LabelPositionEnum.None;
			}

			switch (curValue)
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
				// Any layout value not listed above is reported as unsupported, naming this node.
				default:
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
			}
		}

		private Boolean AnySiblingContainsImage()
		{
			// Parent.Children includes this node itself, so its own image also counts.
			return this.Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		private Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
		{
			KBObject att;
			// Returns null when the reference is unset, does not resolve in the model, or resolves
			// to something other than an attribute; GetDefaultValue relies on that null to report
			// no Description default.
			if (this.Attribute != null)
			{
				att = this.Attribute.GetKBObject(this.FormDesignerPart.Model);
			}
            else
            {
                att = null;
            }

			if (att == null || !(att is Jalnora.Genexus.Common.Objects.Attribute))
			{
				return null;
			}
			return (Jalnora.Genexus.Common.Objects.Attribute)att;
		}
		public override int GetHelpPageId()
		{
			return 19988;
		}
	}
}
