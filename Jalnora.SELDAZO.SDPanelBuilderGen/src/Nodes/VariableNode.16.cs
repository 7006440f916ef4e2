/*
 * Defines a designer node for one variable on a panel, with its settings kept in a property bag
 * through GetPropertyValue and SetPropertyValue. IsVisibleProperty and GetDefaultValue decide
 * which settings are shown and what they default to, based on BasedOn and the enclosing
 * AttributesNode or grid node. GetLayout copies the FieldDefinitionTable template from a layout
 * XML and fills it in. It removes the side-text and image cells that are not used, trims the
 * column styles to match and renames the controls. GetVariables declares the backing variable, and
 * InitializeGridVariable emits the assignment lines that load it inside a grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVar", typeof(LanviRa.Resources.Icons))]
	[ControlDef("FieldContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Conditional, "FieldContainer_{InternalName}", false)]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[VariableDef("Variable", VariableVisibilityType_Enum.Conditional, "{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Conditional, "LeftText_{InternalName}", false)]
	[ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.Conditional, "Var_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Conditional, "RightText_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Conditional, "DescriptiveImage_{InternalName}", false)]

	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		#region IDesignerNode
		/// <summary>
		/// Only Visible and NoSkip change the icon; the other two flags are always passed as false.
		/// </summary>
		public override string ImageName
		{
			get
			{
				return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false);
			}
		}

		public override string InternalCaption
		{
			get
			{
				// A null or empty InternalName falls back to the base caption.
				if (string.IsNullOrEmpty(this.InternalName))
				{
					return base.InternalCaption;
				}
				return InternalName;
			}
		}

		public override string CandidateInternalName
		{
			get
			{
				// When no candidate name is stored and BasedOn points at an attribute, the
				// attribute's KB object name becomes the candidate; every other case uses the base
				// value.
				bool isAttribute = (BasedOn != null) && (BasedOn.BasedOn == BasedOnType.Attribute);
				if (string.IsNullOrEmpty(_candidateInternalName) && isAttribute)
				{
					return KBObject.Get(this.FormDesignerPart.Model, (EntityKey)BasedOn.ObjKey).Name;
				}
				return base.CandidateInternalName;
			}
		}
		#endregion

		#region Properties

		/// <summary>
		/// Marked NotNull; GetVariables and InitializeGridVariable read BasedOn.BasedOn and ObjKey
		/// without checking for null.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get
			{
				return GetPropertyValue<BasedOnReference>("BasedOn");
			}
			set
			{
				SetPropertyValue("BasedOn", value);
			}
		}

		/// <summary>
		/// Defaults to true; IsVisibleProperty shows it only for attribute-based variables inside a
		/// grid that has no DataProvider.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		[DefaultValue(true)]
		public bool LoadFromAttribute
		{
			get
			{
				return GetPropertyValue<bool>("LoadFromAttribute");
			}
			set
			{
				SetPropertyValue("LoadFromAttribute", value);
			}
		}

		/// <summary>
		/// Defaults to true; IsVisibleProperty shows it only when the enclosing grid has a
		/// DataProvider.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool LoadFromDataProvider
		{
			get
			{
				return GetPropertyValue<bool>("LoadFromDataProvider");
			}
			set
			{
				SetPropertyValue("LoadFromDataProvider", value);
			}
		}

		/// <summary>
		/// Has no fixed default; GetDefaultValue derives it from BasedOn, or from InternalName for
		/// domains.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get
			{
				return GetPropertyValue<string>("Description");
			}
			set
			{
				SetPropertyValue("Description", value);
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
				SetPropertyValue("DescriptiveImage", value);
			}
		}

		/// <summary>
		/// Its default is copied from the enclosing AttributesNode's DescriptionsLayout, when there
		/// is one.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get
			{
				return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout");
			}
			set
			{
				SetPropertyValue("DescriptionLayout", value);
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
				SetPropertyValue("Visible", value);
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
				SetPropertyValue("NoSkip", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Readonly
		{
			get
			{
				return GetPropertyValue<bool>("Readonly");
			}
			set
			{
				SetPropertyValue("Readonly", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Enabled
		{
			get
			{
				return GetPropertyValue<bool>("Enabled");
			}
			set
			{
				SetPropertyValue("Enabled", value);
			}
		}

		/// <summary>
		/// Hidden when DescriptionLayout is InviteMessage, because GetInviteMessage then uses
		/// Description instead.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		public string InviteMessage
		{
			get
			{
				return GetPropertyValue<string>("InviteMessage");
			}
			set
			{
				SetPropertyValue("InviteMessage", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LeftText
		{
			get
			{
				return GetPropertyValue<string>("LeftText");
			}
			set
			{
				SetPropertyValue("LeftText", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string RightText
		{
			get
			{
				return GetPropertyValue<string>("RightText");
			}
			set
			{
				SetPropertyValue("RightText", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType Class
		{
			get
			{
				return GetPropertyValue<ClassType>("Class");
			}
			set
			{
				SetPropertyValue("Class", value);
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
				SetPropertyValue("InvisibleMode", value);
			}
		}
		#endregion

		#region Variables And Properties Visibility And Default Values

		/// <summary>
		/// BasedOn is read from the passed property bag, while the InviteMessage case reads
		/// DescriptionLayout from this node itself.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode parent = GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "LoadFromAttribute":
					{
						BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
						if ((basedOn != null) && (basedOn.BasedOn == BasedOnType.Attribute))
						{
							// True only when the variable sits in a grid node whose DataProvider
							// is null. Outside any grid, parent is null and the setting is hidden.
							bool hideForDataProviderGrid = (parent != null) && (parent.DataProvider == null);
							return hideForDataProviderGrid;
						}
						return false;
					}
				case "LoadFromDataProvider":
					{
						bool showForGrid = (parent != null) && (parent.DataProvider != null);
						return showForGrid;
					}
				case "InviteMessage":
					return (DescriptionLayout != DescriptionLayoutEnum.InviteMessage);
				default:
					return true;
			}
		}

		/// <summary>
		/// Returns true only when it has set value. A false return means no computed default, and
		/// value stays null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Description":
					{
						BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
						// A missing BasedOn gives an empty description rather than no default.
						if (basedOn == null)
						{
							value = "";
							return true;
						}
						if (basedOn.BasedOn == BasedOnType.Attribute)
						{
							// The direct cast assumes the key for an attribute-based reference
							// always resolves to an Attribute object.
							Attribute attribute = (Attribute)KBObject.Get(this.FormDesignerPart.Model, (EntityKey)basedOn.ObjKey);
							value = attribute.ContextualTitleProperty;
							return true;
						}
						if (basedOn.BasedOn == BasedOnType.Domain)
						{
							// The name is made singular, then a space is inserted between each
							// lowercase letter and the uppercase letter after it. For example,
							// "CustomerName" becomes "Customer Name".
							string internalName = properties.GetPropertyValue<string>("InternalName");
							internalName = Pluralizer.ToSingular(internalName);
							internalName = Regex.Replace(internalName, @"([a-z])([A-Z])", "$1 $2");
							value = internalName;
							return true;
						}
						// BasedOn kinds other than Attribute and Domain leave Description without
						// a default.
						return false;
					}
				case "Class":
					{
						// Outside an AttributesNode value stays null, so the method returns false
						// and Class gets no default.
						if (this.Parent is AttributesNode)
							value = ((AttributesNode)this.Parent).DefaultAttributeClass;
						return value != null;
					}
				case "Enabled":
					{
						if (this.Parent is AttributesNode)
							value = ((AttributesNode)this.Parent).GetDefaultAttributeEnabledValue();
						else
							value = true;
						return true;
					}
				case "Readonly":
					{
						// Only the direct parent is tested for AttributesNode. Otherwise the
						// default is true exactly when the grandparent is a BaseGridNode.
						if (this.Parent is AttributesNode)
							value = ((AttributesNode)this.Parent).GetDefaultAttributeReadonlyValue();
						else
							value = (this.Parent.Parent != null) && (this.Parent.Parent is BaseGridNode);
						return true;
					}
				case "DescriptionLayout":
					{
						// Uses GetParent rather than the direct Parent check used by the cases
						// above.
						AttributesNode attributesNode = GetParent<AttributesNode>();
						if (attributesNode != null)
							value = attributesNode.DescriptionsLayout;
						return value != null;
					}
				default:
					return false;
			}
		}

		/// <summary>
		/// The template is imported as a deep copy into a new XmlDocument, so the edits never
		/// change layoutRoot. A missing template table throws SDPanelDesignerException.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode originalTableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (originalTableNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			XmlNode tableNode = new XmlDocument().ImportNode(originalTableNode, true);
			UpdateSideTextContent(tableNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(tableNode, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(tableNode);
			UpdateDescriptiveImage(tableNode);
			UpdateColumnsProperty(tableNode);
			// The container is renamed last. The lookups above search with ".//", which matches
			// descendants of the table and not the table itself.
			SDLayoutHelper.SetProperty(tableNode, "controlName", GetControlNameFromId("FieldContainer"));
			return tableNode.OuterXml;
		}

		/// <summary>
		/// columnsStyle must hold at least four ';'-separated entries, in this order: image, left
		/// text, field, right text. For example, "10;20;50;20" with no images among the siblings,
		/// LeftText set and RightText empty becomes "20;50".
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			string[] columnsStyle = tableNode.Attributes["columnsStyle"].Value.Split(new char[] { ';' });
			List<string> columns = new List<string>();
			// The image column is kept whenever any sibling has an image, the same test
			// UpdateDescriptiveImage uses when deciding whether to keep the cell.
			if (AnySiblingContainsImage())
				columns.Add(columnsStyle[0]);
			if (!string.IsNullOrEmpty(LeftText))
				columns.Add(columnsStyle[1]);
			columns.Add(columnsStyle[2]);
			if (!string.IsNullOrEmpty(RightText))
				columns.Add(columnsStyle[3]);
			tableNode.Attributes["columnsStyle"].Value = string.Join(";", columns.ToArray());
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode containerControl = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			// With an image set, the template must contain the DescriptiveImage control; a missing
			// control throws.
			if (DescriptiveImage != null)
			{
				if (containerControl == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				SDLayoutHelper.SetProperty(containerControl, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(containerControl, "controlName", GetControlNameFromId("DescriptiveImage"));
				return;
			}

			if (containerControl == null)
				return;

			// The image control is always removed, but its cell is dropped only when no sibling
			// has an image. This keeps the cells consistent with the column styles kept by
			// UpdateColumnsProperty.
			XmlNode tdNode = containerControl.ParentNode;
			tdNode.RemoveChild(containerControl);
			if (!AnySiblingContainsImage())
				tdNode.ParentNode.RemoveChild(tdNode);
		}

		private bool AnySiblingContainsImage()
		{
			// Looks at every child of the parent that implements IDescriptiveImageNode and reports
			// whether any of them has an image set.
			bool contains = this.Parent.Children.Where(a => (a is IDescriptiveImageNode)).Any(a => ((IDescriptiveImageNode)a).DescriptiveImage != null);
			return contains;
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			// The values are first gathered into a dictionary, starting with those from the
			// ControlInfoNode child, and are then written to the template's data node in one pass.
			var props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);
			// The template's placeholder attribute "&Variable" is replaced by "&" plus the
			// generated variable name.
			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + this.GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", this.Readonly);
			// Class is written only when set, so a null class leaves the template's own class
			// attribute unchanged.
			if (this.Class != null)
				SDLayoutHelper.SetProperty(ref props, "class", this.Class);
			SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", this.Enabled);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

			// Locates the field by its placeholder value, so this lookup must run before the
			// attribute is overwritten in the loop below.
			XmlNode fieldNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (fieldNode == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (var kvp in props)
				SDLayoutHelper.SetProperty(fieldNode, kvp.Key, kvp.Value);
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// Only a ControlInfoNode child contributes; with none, the dictionary starts empty.
			var layoutProperty = GetChildByType<ControlInfoNode>() as ControlInfoNode;
			if (layoutProperty != null)
				layoutProperty.SetControlInfoProperties(props);
		}

		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode originalOuterTextblockNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			// Empty content removes the textblock and also its parent element, the cell, so no
			// empty column is left behind.
			if (string.IsNullOrEmpty(content))
			{
				if (originalOuterTextblockNode != null)
				{
					var outerNode = originalOuterTextblockNode.ParentNode;
					outerNode.RemoveChild(originalOuterTextblockNode);
					outerNode.ParentNode.RemoveChild(outerNode);
				}
				return;
			}

			// Non-empty content requires the textblock to exist in the template; otherwise this
			// throws.
			if (originalOuterTextblockNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

			SDLayoutHelper.SetProperty(originalOuterTextblockNode, "caption", content);
			SDLayoutHelper.SetProperty(originalOuterTextblockNode, "controlName", controlName);
		}

		private string GetInviteMessage()
		{
			// Only in InviteMessage layout does Description serve as the invite text; every other
			// layout uses the InviteMessage property.
			if (DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
				return InviteMessage;
			return Description;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			switch (DescriptionLayout)
			{
				// The InviteMessage layout shows no label, because the description already appears
				// as the invite text.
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
				// Any layout value not handled above throws, naming the layout and this node's
				// InternalName.
				default:
					throw new SDPanelDesignerException(
						String.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
			}
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Yields exactly one variable, using the id "Variable". Any BasedOn kind other than
			// Domain is treated as an attribute reference. The "as" casts leave the base null if
			// the resolved object is of another type.
			var variable = new Variable(varPart);
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
			{
				variable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, (EntityKey)this.BasedOn.ObjKey) as Domain;
			}
			else
			{
				variable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, (EntityKey)this.BasedOn.ObjKey) as Attribute;
			}
			var formVar = new FormVariable(variable, "Variable");
			yield return formVar;
		}

		/// <summary>
		/// Returns one assignment line or an empty string. Other grid types, a false Load flag or a
		/// non-attribute BasedOn in a default grid all produce "".
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder assignations = new StringBuilder();
			if (GridType == GridType_Enum.DefaultGrid)
			{
				if ((this.BasedOn.BasedOn == BasedOnType.Attribute) && this.LoadFromAttribute)
				{
					KBObjectReference attributeReference = new KBObjectReference((EntityKey)this.BasedOn.ObjKey);
					// For a variable named CustomerName based on attribute CustomerName, this
					// emits "&CustomerName = CustomerName".
					assignations.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("Variable"), attributeReference.GetName(this.FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (this.LoadFromDataProvider)
					assignations.AppendLine(string.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			return assignations.ToString();
		}

		#endregion

		#region GetHelpPageId
		public override int GetHelpPageId()
		{
			return 19986;
		}
		#endregion

		#region IGridVariableNode members
		/// <summary>
		/// Explicit interface member that returns the node's own InternalName.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get
			{
				return this.InternalName;
			}
		}
		#endregion
	}
}
