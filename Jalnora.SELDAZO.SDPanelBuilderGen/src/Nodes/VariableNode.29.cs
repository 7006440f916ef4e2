/*
 * Represents one variable field in a panel designer tree and keeps its settings in a property bag.
 * It works out which properties are shown and what their defaults are from where the node sits:
 * under an attributes node, or inside a grid with or without a data provider. It builds its layout
 * XML by copying a template table from the layout root, then filling in or removing the side
 * texts, field, descriptive image and column styles on that copy. It also declares the variable
 * that backs the field, based on a domain or an attribute, and emits the code that initializes
 * that variable inside grids.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Xml;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Common.Helpers.Language;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared here ("LeftText", "RightText", "Variable", "DescriptiveImage",
	/// "FieldContainer") are the ones passed to GetControlNameFromId and GetVariableNameFromId
	/// below.
	/// </summary>
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(LanviRa.Resources.Icons))]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "NoSkip:Visible:Required")]
	[ControlDef("RightText", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "RightText_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "LeftText_{InternalName}", false)]
	[VariableDef("Variable", VariableVisibilityType_Enum.Visible, "{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "Var_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("FieldContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Visible, "FieldContainer_{InternalName}", false)]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{

		/// <summary>
		/// The icon depends only on the Visible and NoSkip flags; the other two flags are always
		/// passed as false.
		/// </summary>
		public override string ImageName { get { return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false); } }

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption until the node has an internal name.
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				else
				{
					return this.InternalName;
				}
			}
		}

		public override string CandidateInternalName
		{
			get
			{
				// A candidate name that is already set takes priority and is left to the base
				// class.
				if (!string.IsNullOrEmpty(_candidateInternalName))
				{
					return base.CandidateInternalName;
				}

				if (BasedOn != null)
				{
					// For an object-based reference, the name of the KB object looked up by key in
					// the model becomes the suggested name.
					if (BasedOn.BasedOn == BasedOnType.Object)
						return KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey).Name;
					else return base.CandidateInternalName;
				}
				else
				{
					return base.CandidateInternalName;
				}
			}
		}

		#region NodeProperties

		/// <summary>
		/// GetVariables and InitializeGridVariable read BasedOn.BasedOn without a null check, so
		/// they expect this property to be set.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Whether this property is shown is decided in IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		[DefaultValue(true)]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		/// <summary>
		/// The default is computed in GetDefaultValue from BasedOn and InternalName.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Form")]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[DefaultValue(false)]
		[NodePropertyDefinition]
		[Category("Form")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		[Category("Form")]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}

		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public bool Enabled
		{
			get { return GetPropertyValue<bool>("Enabled"); }
			set { SetPropertyValue("Enabled", value); }
		}

		/// <summary>
		/// Hidden when DescriptionLayout is InviteMessage, because GetInviteMessage then uses
		/// Description instead of this value.
		/// </summary>
		[DefaultValue("")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[Category("Form")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}
		#endregion

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Resolved once for all cases; it is null when no grid ancestor exists, which hides
			// both load options.
			BaseGridNode parentGrid = GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "LoadFromAttribute":
					BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
					// Shown only for object-based variables inside a grid that has no data
					// provider.
					if (basedOn != null && basedOn.BasedOn == BasedOnType.Object)
						return parentGrid != null && parentGrid.DataProvider == null;
					else
						return false;
				case "LoadFromDataProvider":
					return parentGrid != null && parentGrid.DataProvider != null;
				case "InviteMessage":
					return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}
			// Any property not listed above is always visible.
			return true;
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Returns true only when a default was produced in value; returning false leaves the
			// property without a computed default.
			value = null;
			switch (propertyName)
			{
				case "Description":
					BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					// With no BasedOn the description defaults to an empty string.
					if (basedOn == null)
					{
						value = "";
						return true;
					}
					if (basedOn.BasedOn == BasedOnType.Object)
					{
						// An object-based reference is cast to Attribute, so another object kind
						// here would throw an invalid cast exception.
						Jalnora.Genexus.Common.Objects.Attribute attribute = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
						value = attribute.ContextualTitleProperty;
						return true;
					}
					if (basedOn.BasedOn == BasedOnType.Domain)
					{
						// Singularizes the internal name and then splits camel case. For example,
						// a singular form "CustomerName" becomes "Customer Name" once the regex
						// inserts a space between "r" and "N".
						value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
						return true;
					}
					// Any other BasedOn kind gets no computed description.
					return false;
				case "Class":
					if (Parent is AttributesNode)
					{
						value = (Parent as AttributesNode).DefaultAttributeClass;
					}
					// Outside an AttributesNode the value stays null, so false is returned.
					return value != null;
				case "Enabled":
					if (Parent is AttributesNode)
					{
						value = (Parent as AttributesNode).GetDefaultAttributeEnabledValue();
					}
					else
					{
						value = true;
					}
					return true;
				case "Readonly":
					if (Parent is AttributesNode)
					{
						value = (Parent as AttributesNode).GetDefaultAttributeReadonlyValue();
					}
					else
					{
						// Outside an attributes node, the field defaults to read-only when its
						// grandparent is a grid. This reads Parent without a null check.
						value = Parent.Parent != null && Parent.Parent is BaseGridNode;
					}
					return true;
				case "DescriptionLayout":
					// Uses the nearest AttributesNode ancestor, not only the direct parent.
					AttributesNode parent = base.GetParent<AttributesNode>();
					if (parent != null)
					{
						value = parent.DescriptionsLayout;
					}
					return value != null;
				default:
					break;
			}
			return false;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{	
			// The layout root must contain a table with controlName "FieldDefinitionTable";
			// otherwise a designer exception is raised.
			XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (tableNode == null)
			{
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}

			// Importing into a new XmlDocument gives a deep copy, so the removals below do not
			// alter the shared template and each call starts from a full table.
			XmlNode tablecopy = (XmlNode)new XmlDocument().ImportNode(tableNode, true);

			UpdateSideTextContent(tablecopy, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(tablecopy, "RightText", RightText, GetControlNameFromId("RightText"));

			UpdateFieldContent(tablecopy);
			UpdateDescriptiveImage(tablecopy);
			UpdateColumnsProperty(tablecopy);

			// The container is renamed last, after every lookup by its template control names has
			// been done.
			SDLayoutHelper.SetProperty(tablecopy, "controlName", GetControlNameFromId("FieldContainer"));
			return tablecopy.OuterXml;
		}

		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			// Without a columnsStyle attribute the column widths are left as they are.
			var con = tableNode.Attributes["columnsStyle"];
			if (con == null)
				return;

			// The style is expected to hold at least four entries, in this order: image, left
			// text, field, right text.
			var styles = con.Value.Split(';');
			var stuff = new List<string>();

			// The image column is kept if any sibling has an image, so columns stay aligned across
			// sibling fields. For example, "a;b;c;d" with no sibling image, LeftText set and
			// RightText empty becomes "b;c".
			if (AnySiblingContainsImage())
				stuff.Add(styles[0]);

			if (!string.IsNullOrEmpty(LeftText))
				stuff.Add(styles[1]);

			stuff.Add(styles[2]);

			if (!string.IsNullOrEmpty(RightText))
				stuff.Add(styles[3]);

			tableNode.Attributes["columnsStyle"].Value = string.Join(";", stuff.ToArray());
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode descriptiveImageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			// When no image is set, the image element is removed. Its enclosing cell is also
			// removed unless a sibling has an image, which matches the column that
			// UpdateColumnsProperty keeps or drops.
			if (DescriptiveImage == null)
			{
				if (descriptiveImageNode != null)
				{
					XmlNode parent = descriptiveImageNode.ParentNode;
					parent.RemoveChild(descriptiveImageNode);
					if (!AnySiblingContainsImage())
					{
						parent.ParentNode.RemoveChild(parent);
					}
				}
			}
			else
			{
				// When an image is set, the template must contain the image element.
				if (descriptiveImageNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

				SDLayoutHelper.SetProperty(descriptiveImageNode, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(descriptiveImageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Only the parent's children that implement IDescriptiveImageNode are examined.
			IEnumerable<BaseDesignerNode> siblings = Parent.Children;
			IEnumerable<BaseDesignerNode> siblingsHaveDescriptiveImage = siblings.Where(a => a is IDescriptiveImageNode);
			return siblingsHaveDescriptiveImage.Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();

			// Properties from the ControlInfoNode child are gathered first, before this node's own
			// properties are added.
			AddControlInfoToProperties(props);

			// The "&" prefix marks the value as a variable reference in the layout.
			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", Readonly);

			// The class property is written only when a class is set.
			if (Class != null)
			{
				SDLayoutHelper.SetProperty(ref props, "class", Class);
			}

			SDLayoutHelper.SetProperty(ref props, "visible", Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", Enabled);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

			// The template field is found by its placeholder attribute "&Variable". That attribute
			// is then overwritten by the real variable name taken from props.
			XmlNode variableNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");

			if (variableNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			foreach (var p in props)
			{
				SDLayoutHelper.SetProperty(variableNode, p.Key, p.Value);
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// Nothing is added when the node has no ControlInfoNode child.
			ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				controlInfoNode.SetControlInfoProperties(props);
			}
		}

		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textBlockNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			// Empty content removes the textblock and its parent, two levels in all. This matches
			// UpdateColumnsProperty, which drops that side's column style when the text is empty.
			if (string.IsNullOrEmpty(content))
			{
				if (textBlockNode != null)
				{
					XmlNode parent = textBlockNode.ParentNode;
					parent.RemoveChild(textBlockNode);
					parent.ParentNode.RemoveChild(parent);
				}
			}
			else
			{
				// Non-empty content requires the textblock to exist in the template.
				if (textBlockNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

				SDLayoutHelper.SetProperty(textBlockNode, "caption", content);
				SDLayoutHelper.SetProperty(textBlockNode, "controlName", controlName);
			}
		}

		private string GetInviteMessage()
		{
			// With the InviteMessage layout the description becomes the invite message, while
			// GetLabelPosition hides the label.
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
			{
				return Description;
			}
			return InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// InviteMessage and None both map to no label. Any value not listed here throws, and
			// the error names the layout and the node.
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
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
			}
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// The node yields exactly one variable, with the id "Variable".
			Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);
			if (BasedOn.BasedOn == BasedOnType.Domain)
			{
				// Domain references set DomainBasedOn; every other kind is treated as an
				// attribute. The "as" casts give null when the object found is of a different
				// type.
				variable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			}
			else
			{
				variable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			yield return new FormVariable(variable, "Variable");
		}

		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder sb = new StringBuilder();

			// Returns code only for attribute grids with an object-based, load-from-attribute
			// variable, or for data provider grids with LoadFromDataProvider set; otherwise it
			// returns an empty string.
			if (GridType == GridType_Enum.AttributesGrid)
			{
				if (BasedOn.BasedOn == BasedOnType.Object && LoadFromAttribute)
				{
					KBObjectReference attRef = new KBObjectReference(BasedOn.ObjKey);
					// Produces a line such as "&Var = AttName", assigning the attribute's value to
					// the variable.
					sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("Variable"), attRef.GetName(this.FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid && LoadFromDataProvider)
				sb.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));

			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19986;
		}
		/// <summary>
		/// Explicit implementation that exposes the node's InternalName through IGridVariableNode.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get { return InternalName; }
		}
	}
}
