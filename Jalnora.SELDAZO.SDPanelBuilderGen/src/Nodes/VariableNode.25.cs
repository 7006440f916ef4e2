/*
 * Represents one variable field on a panel designer tree and turns it into a layout fragment, a
 * variable declaration and grid-load code. Its properties are kept in a property bag.
 * IsVisibleProperty and GetDefaultValue decide when each property is shown and what default it
 * takes, based on BasedOn and the enclosing AttributesNode or BaseGridNode. GetLayout copies the
 * FieldDefinitionTable template, fills or strips the side texts, the data field and the
 * descriptive image, then trims columnsStyle to match. GetVariables declares the backing variable,
 * and InitializeGridVariable emits the assignment that fills it for each grid row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;

using BaseDesignerNode = Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	#region Layout Controls
	// The ids given to GetControlNameFromId in GetLayout ("FieldContainer", "LeftText",
	// "RightText", "DescriptiveImage") match the names in these ControlDef attributes.
	[ControlDef("FieldContainer", ControlType_Enum.Data, ControlVisibilityType_Enum.ReadWrite, "FieldContainer_{InternalName}", false)]
	#endregion
	[IconDef("Variable", @"LanviRa.Resources.Icons, Variable", typeof(Icons))]
	#region Layout Controls
	[ControlDef("RightText", ControlType_Enum.Data, ControlVisibilityType_Enum.ReadWrite, "RightText_{InternalName}", false)]
	#endregion
	[IconDef("InvisibleVar", @"LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	[IconDef("NoSkipVariable", @"LanviRa.Resources.Icons, NoSkipVar", typeof(Icons))]
	#region Layout Controls
	[ControlDef("LeftText", ControlType_Enum.Data, ControlVisibilityType_Enum.ReadWrite, "LeftText_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Data, ControlVisibilityType_Enum.ReadWrite, "DescriptiveImage_{InternalName}", false)]
	#endregion
	[NodeDefinitionAttribute("Variable", false, @"LanviRa.Resources.Icons, Variable", typeof(Icons)
	, InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "NoSkip:Visible:Required")]
	[ControlDef("Variable", ControlType_Enum.Data, ControlVisibilityType_Enum.ReadWrite, "Var_{InternalName}", false)]
	[VariableDef("Variable", VariableVisibilityType_Enum.ReadWrite, "{InternalName}", true)]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		#region Node Properties
		public override string ImageName
		{
			// Only the Visible and NoSkip flags affect the icon; the other two arguments are fixed
			// to false.
			get { return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false); }
		}
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				else
					return InternalName;
			}
		}
		/// <summary>
		/// When no candidate name has been set and the node is based on an attribute, the
		/// attribute's own name, read from the model, is proposed; otherwise the base rule applies.
		/// </summary>
		public override string CandidateInternalName
		{
			get
			{
				if (string.IsNullOrEmpty(_candidateInternalName))
				{
					// BasedOn can still be null here, before a reference has been assigned, so it
					// is checked before BasedOn.BasedOn is read.
					if ((BasedOn != null) && (BasedOn.BasedOn == BasedOnType.Attribute))
					{
						return KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey).Name;
					}
					else
						return base.CandidateInternalName;
				}
				else
					return base.CandidateInternalName;
			}
		}

		#endregion

		#region Node Properties



		/// <summary>
		/// GetVariables and InitializeGridVariable read BasedOn.BasedOn with no null check, while
		/// IsVisibleProperty and GetDefaultValue do check for null.
		/// </summary>
		[NodePropertyDefinition(NotNull=true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { this.SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Shown only for an attribute-based variable inside a grid that has no DataProvider (see
		/// IsVisibleProperty); InitializeGridVariable reads it to decide whether to copy the
		/// attribute value.
		/// </summary>
		[NodePropertyDefinition, DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { this.SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// Shown only inside a grid whose DataProvider is set; InitializeGridVariable reads it for
		/// data-provider grids.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition, DefaultValue(true)]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { this.SetPropertyValue("LoadFromDataProvider", value); }
		}

		/// <summary>
		/// Its default comes from GetDefaultValue and is recomputed when InternalName, the parent
		/// or BasedOn changes; it becomes the label caption, or the invite message when
		/// DescriptionLayout is InviteMessage.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// A non-null image keeps this node's image cell, and it also keeps the image column for
		/// every sibling, through AnySiblingContainsImage.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[NodePropertyDefinition]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { this.SetPropertyValue("DescriptiveImage", value); }
		}

		[NodePropertyDefinition,BaseDesignerNodeDefaultValueResolver(null)]
		[Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { this.SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Form")]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { this.SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Form")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Form")]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { this.SetPropertyValue("Readonly", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Form")]
		public bool Enabled
		{
			get { return GetPropertyValue<bool>("Enabled"); }
			set { this.SetPropertyValue("Enabled", value); }
		}


		/// <summary>
		/// Hidden when DescriptionLayout is InviteMessage, because then GetInviteMessage uses
		/// Description instead of this text.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		[Category("Form")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { this.SetPropertyValue("InviteMessage", value); }
		}
		/// <summary>
		/// A non-empty value fills the "LeftText" textblock and keeps its column; an empty one
		/// removes the textblock, its container and the column.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { this.SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { this.SetPropertyValue("RightText", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Appearance")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { this.SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { this.SetPropertyValue("InvisibleMode", value); }
		}

		#endregion

		#region Implementation

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// BasedOn is read from the given property bag, but InviteMessage is judged from this
		/// node's own DescriptionLayout.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			BaseGridNode base_grid = GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "LoadFromAttribute":
					BasedOnReference based = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
					return (based != null) && (based.BasedOn == BasedOnType.Attribute) && (base_grid != null) && (base_grid.DataProvider == null);
				// Outside a grid there is no data provider to load from, so the property is
				// hidden.
				case "LoadFromDataProvider":
					if (base_grid != null)
						return (base_grid.DataProvider != null);
					return false;
				case "InviteMessage":
					return (this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage);

				default:
					return true;
			}
		}
		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Returns true with value set when a default applies, and false to leave the property
		/// without a computed default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Description":
					BasedOnReference based = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					if (based == null)
					{
						value = "";
						return true;
					}
					if (based.BasedOn == BasedOnType.Attribute)
					{
						Attribute attribute = (Attribute)KBObject.Get(FormDesignerPart.Model, based.ObjKey);
						value = attribute.ContextualTitleProperty;
					}
					else if (based.BasedOn == BasedOnType.Domain)
					{
						value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
					}
					else
					{
						value = null;
						return false;
					}
					return true;
				case "Class":
					// Outside an AttributesNode, value stays null and false is returned, so no
					// class default is given.
					if(this.Parent is AttributesNode)
						value = ((AttributesNode)this.Parent).DefaultAttributeClass;
					return (value != null);
				case "Enabled":
					if(this.Parent is AttributesNode)
						value = ((AttributesNode)this.Parent).GetDefaultAttributeEnabledValue();
					else
						value = true;
					return (value != null);
				// Outside an AttributesNode, the field defaults to read-only only when its
				// grandparent is a grid, so grid cells start read-only. This reads Parent.Parent,
				// so Parent must be set.
				case "Readonly":
					if(this.Parent is AttributesNode)
						value = ((AttributesNode)this.Parent).GetDefaultAttributeReadonlyValue();
					else
						value = this.Parent.Parent != null && this.Parent.Parent is BaseGridNode;
					return (value != null);
				case "DescriptionLayout":
					AttributesNode attributesNode = GetParent<AttributesNode>();
					if (attributesNode != null)
						value = attributesNode.DescriptionsLayout;
					return (value != null);
				default:
					value = null;
					return false;
			}
		}

		#endregion

		#region ISDLayoutGenerator Members

		/// <summary>
		/// ImportNode copies the template into a fresh document, so edits never touch layoutRoot
		/// and every call starts from the full template. Later steps remove cells and their
		/// containers, and UpdateColumnsProperty must drop the matching column entries, so the
		/// order of columns and cells must stay in step.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Search on Layout
			XmlNode layoutNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (layoutNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			// Create it
			XmlNode tableNode = new XmlDocument().ImportNode(layoutNode, true);

			UpdateSideTextContent(tableNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));

			UpdateSideTextContent(tableNode, "RightText", RightText, GetControlNameFromId("RightText"));

			UpdateFieldContent(tableNode);

			UpdateDescriptiveImage(tableNode);

			UpdateColumnsProperty(tableNode);

			// The copy still carries the template's "FieldDefinitionTable" name until it is
			// renamed here for this node.
			SDLayoutHelper.SetProperty(tableNode, "controlName", GetControlNameFromId("FieldContainer"));

			return tableNode.OuterXml;
		}

		/// <summary>
		/// Expects columnsStyle to hold at least four ';'-separated entries: image, left text, main
		/// and right text. The main entry is always kept. For example, "a;b;c;d" with no image
		/// among the siblings, LeftText "Qty" and an empty RightText becomes "b;c".
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			XmlAttribute att = tableNode.Attributes["columnsStyle"];
			if (att == null)
				return;
			string[] current = att.Value.Split(';');
			var l = new List<string>();
			// The image column depends on all siblings, not just this node, so fields under one
			// parent keep aligned columns even when only some have images.
			if (AnySiblingContainsImage())
				l.Add(current[0]); // DescriptiveImageColumn

			if (!string.IsNullOrEmpty(this.LeftText))
				l.Add(current[1]); // LeftTextColumn

			l.Add(current[2]); // RemainingColumn

			if (!string.IsNullOrEmpty(this.RightText))
				l.Add(current[3]); // RightTextColumn

			string str = string.Join(";", l.ToArray());
			att.Value = str;
		}

		/// <summary>
		/// With an image, the template cell gets the image and a control name. Without one, the
		/// cell is removed, and its container is removed too once no sibling has an image. This
		/// matches the rule UpdateColumnsProperty uses for the image column.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode row = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			if (DescriptiveImage != null)
			{
				if (row == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				SDLayoutHelper.SetProperty(row, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(row, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else if (row != null)
			{
				XmlNode parent = row.ParentNode;
				parent.RemoveChild(row);
				if (!AnySiblingContainsImage())
					parent.ParentNode.RemoveChild(parent);
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Parent.Children includes this node itself, so this node's own image counts.
			return this.Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		/// <summary>
		/// Properties are gathered into a dictionary first. ControlInfoNode child settings go in
		/// before the node's own values. Then they are all written to the template's data element.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			// CALCULATE PROPERTIES
			Dictionary<string, object> props = new Dictionary<string,object>();

			AddControlInfoToProperties(props);

			// Variable \ Field name
			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + GetVariableNameFromId("Variable"));

			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", Readonly);

			// When Class is null, the template's own class is left unchanged.
			if (Class != null)
				SDLayoutHelper.SetProperty(ref props, "class", Class);

			SDLayoutHelper.SetProperty(ref props, "visible", Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", Enabled);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

			// The data element is found by its placeholder attribute, so a template without it
			// throws instead of producing a field bound to nothing.
			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (dataNode == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			// SET PROPERTIES
			foreach (var kvp in props)
				SDLayoutHelper.SetProperty(dataNode, kvp.Key, kvp.Value);
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode control = GetChildByType<ControlInfoNode>();
			if (control != null)
				control.SetControlInfoProperties(props);
		}

		/// <summary>
		/// An empty content removes the textblock and its parent container unconditionally, unlike
		/// the image cell, whose container may be shared. Non-empty content requires the textblock
		/// to exist in the template.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode node = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			if (!string.IsNullOrEmpty(content))
			{
				if (node == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				SDLayoutHelper.SetProperty(node, "caption", content);
				SDLayoutHelper.SetProperty(node, "controlName", controlName);
			}
			else if (node != null)
			{
				XmlNode parent = node.ParentNode;
				parent.RemoveChild(node);
				parent.ParentNode.RemoveChild(parent);
			}
		}

		private string GetInviteMessage()
		{
			// With the InviteMessage layout, the description is shown inside the field, and
			// GetLabelPosition returns None so it is not shown twice as a label.
			return this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? this.Description : this.InviteMessage;
		}

		/// <summary>
		/// Maps the designer layout onto the generator's label positions. Any value not listed
		/// throws, naming the layout and the node.
		/// </summary>
		private Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum GetLabelPosition()
		{
			switch (DescriptionLayout)
			{
				case DescriptionLayoutEnum.Top:
					return Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum.Top;
				case DescriptionLayoutEnum.Bottom:
					return Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum.Bottom;
				case DescriptionLayoutEnum.Left:
					return Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum.Left;
				case DescriptionLayoutEnum.Right:
					return Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum.Right;
				case DescriptionLayoutEnum.None:
				case DescriptionLayoutEnum.InviteMessage:
					return Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum.None;
				case DescriptionLayoutEnum.PlatformDefault:
					return Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum.PlatformDefault;
				default:
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
			}
		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Declares exactly one variable, tagged "Variable". Domain-based nodes get a domain type,
		/// and every other BasedOn kind is typed from an attribute. The "as" casts leave the base
		/// unset if the key resolves to another object kind.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable var = new Variable(varPart);
			if (BasedOn.BasedOn == BasedOnType.Domain)
				var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
			else
				var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
			yield return new FormVariable(var, "Variable");
		}

		#endregion

		#region IGridVariableNode Members

		/// <summary>
		/// Returns an empty string when no load applies. For the default grid type, an
		/// attribute-based node with LoadFromAttribute set gives, for example, "&amp;CustomerName =
		/// CustomerName". For a data-provider grid it gives "&amp;CustomerName =
		/// &amp;Item.CustomerName", where Item is the grid's DataProviderSdtItem variable. {0} is
		/// reused there, so the SDT field name must equal the variable name.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder sb = new StringBuilder();

			if (GridType == default(GridType_Enum))
			{
				if ((this.BasedOn.BasedOn == BasedOnType.Attribute) && this.LoadFromAttribute)
				{
					KBObjectReference kbObjectRef = new KBObjectReference(this.BasedOn.ObjKey);
					sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("Variable"), kbObjectRef.GetName(FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (this.LoadFromDataProvider)
				{
					sb.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
			}
			return sb.ToString();

		}

		#endregion

		/// <summary>
		/// Gives the grid code the node's plain InternalName through the interface.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get { return base.InternalName; }
		}

		#region IHelpLink Members

		public override int GetHelpPageId()
		{
			return 19986;
		}

		#endregion
		#endregion
	}
}
