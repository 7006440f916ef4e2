/*
 * Models one form variable in a panel designer: its settings live in a property bag behind typed
 * properties, and the node derives their visibility and defaults from the node it sits under (an
 * attributes node or a grid). From those settings it produces three outputs. GetLayout clones a
 * template table from the layout XML, removes the optional side texts and image, fills in the
 * field and trims the column styles to match. GetVariables declares the backing variable typed
 * from a domain or an attribute. InitializeGridVariable emits the assignment that loads the
 * variable for each grid row. The ids later passed to GetControlNameFromId and
 * GetVariableNameFromId are the first arguments of the ControlDef and VariableDef attributes
 * below.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.EditorComponents;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.UIRenderer;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Common;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition(nameof(Variable), false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDef(nameof(Variable), "LanviRa.Resources.Icons, Variable", typeof(Icons))]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVar", typeof(Icons))]
	[ControlDef("FieldContainer", ControlType_Enum.Property, ControlVisibilityType_Enum.NeverVisible, "FieldContainer_{InternalName}", false)]
	[ControlDef(nameof(Variable), ControlType_Enum.Property, ControlVisibilityType_Enum.NeverVisible, "Var_{InternalName}", false)]
	[ControlDef(nameof(LeftText), ControlType_Enum.Property, ControlVisibilityType_Enum.NeverVisible, "LeftText_{InternalName}", false)]
	[ControlDef(nameof(RightText), ControlType_Enum.Property, ControlVisibilityType_Enum.NeverVisible, "RightText_{InternalName}", false)]
	[ControlDef(nameof(DescriptiveImage), ControlType_Enum.Property, ControlVisibilityType_Enum.NeverVisible, "DescriptiveImage_{InternalName}", false)]
	[VariableDef(nameof(Variable), VariableVisibilityType_Enum.NeverVisible, "{InternalName}", true)]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	public class VariableNode: BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			// The icon depends only on the Visible and NoSkip settings.
			get { return IconHelper.GetIconNameFromProperties(false, Visible, this.NoSkip, false); }
		}

		public override string InternalCaption
		{
			get
			{
				// An empty internal name falls back to the base caption, so the tree never shows a
				// blank label.
				if (!string.IsNullOrEmpty(this.InternalName))
					return InternalName;
				return base.InternalCaption;
			}
		}

		public override string CandidateInternalName
		{
			get
			{
				// A name already set as candidate wins; otherwise a variable based on an attribute
				// takes the attribute's name, and any other case defers to the base.
				if (!string.IsNullOrEmpty(_candidateInternalName))
					return base.CandidateInternalName;
				if ((BasedOn != null) && (BasedOn.BasedOn == BasedOnType.Attribute))
				{
					return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey).Name;
				}
				return base.CandidateInternalName;
			}
		}


		/// <summary>
		/// Declared non-null; GetVariables and InitializeGridVariable read BasedOn.BasedOn without
		/// checking it.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn { get { return GetPropertyValue<BasedOnReference>("BasedOn"); } set { SetPropertyValue("BasedOn", value); } }

		/// <summary>
		/// Shown only under the conditions checked in IsVisibleProperty, and re-evaluated when the
		/// parent or BasedOn changes.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		[NodePropertyDefinition()]
		[DefaultValue(true)]
		public bool LoadFromAttribute { get { return GetPropertyValue<bool>("LoadFromAttribute"); } set { SetPropertyValue("LoadFromAttribute", value); } }

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public bool LoadFromDataProvider { get { return GetPropertyValue<bool>("LoadFromDataProvider"); } set { SetPropertyValue("LoadFromDataProvider", value); } }

		/// <summary>
		/// When not set explicitly, GetDefaultValue supplies it from the attribute's contextual
		/// title or from the internal name.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description { get { return GetPropertyValue<string>("Description"); } set { SetPropertyValue("Description", value); } }

		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference DescriptiveImage { get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); } set { SetPropertyValue("DescriptiveImage", value); } }

		/// <summary>
		/// Default comes from the parent attributes node's DescriptionsLayout, via GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout { get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); } set { SetPropertyValue("DescriptionLayout", value); } }

		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[Category("Form")]
		public bool Visible { get { return GetPropertyValue<bool>("Visible"); } set { SetPropertyValue("Visible", value); } }

		[NodePropertyDefinition()]
		[DefaultValue(false)]
		[Category("Form")]
		public bool NoSkip { get { return GetPropertyValue<bool>("NoSkip"); } set { SetPropertyValue("NoSkip", value); } }

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Form")]
		public bool Readonly { get { return GetPropertyValue<bool>("Readonly"); } set { SetPropertyValue("Readonly", value); } }

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Form")]
		public bool Enabled { get { return GetPropertyValue<bool>("Enabled"); } set { SetPropertyValue("Enabled", value); } }

		/// <summary>
		/// Hidden when DescriptionLayout is InviteMessage, because GetInviteMessage then uses
		/// Description instead of this value.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		[Category("Form")]
		public string InviteMessage { get { return GetPropertyValue<string>("InviteMessage"); } set { SetPropertyValue("InviteMessage", value); } }

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string LeftText { get { return GetPropertyValue<string>("LeftText"); } set { SetPropertyValue("LeftText", value); } }

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string RightText { get { return GetPropertyValue<string>("RightText"); } set { SetPropertyValue("RightText", value); } }

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Appearance")]
		public ClassType Class { get { return GetPropertyValue<ClassType>("Class"); } set { SetPropertyValue("Class", value); } }

		[NodePropertyDefinition()]
		[DefaultValue(typeof(InvisibleModeEnum), "KeepSpace")]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode { get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); } set { SetPropertyValue("InvisibleMode", value); } }

		#region Overrides

		/// <summary>
		/// BasedOn is read from the supplied property bag, so pending edits count.
		/// LoadFromAttribute shows only for attribute-based variables inside a grid with no data
		/// provider, and LoadFromDataProvider only inside a grid that has one. Every other property
		/// is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode baseGridNode = GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "LoadFromAttribute":
					BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
					return (
						basedOn != null &&
						basedOn.BasedOn == BasedOnType.Attribute &&
						baseGridNode != null &&
						baseGridNode.DataProvider == null
					);
				case "LoadFromDataProvider":
					return (
						baseGridNode != null &&
						baseGridNode.DataProvider != null
					);
				case "InviteMessage":
					return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
				default:
					return true;
			}
		}

		/// <summary>
		/// Returns true when a default was produced. Enabled and Readonly always produce one.
		/// DescriptionLayout and Class reach the final check and succeed only if the parent
		/// supplied a non-null value. Unknown properties and unsupported BasedOn kinds return
		/// false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			AttributesNode parentNode;

			switch (propertyName)
			{
				case "DescriptionLayout":
					parentNode = GetParent<AttributesNode>();
					if (parentNode != null)
					{
						value = parentNode.DescriptionsLayout;
					}
					break;
				case "Enabled":
					parentNode = Parent as AttributesNode;
					if (parentNode != null)
					{
						value = parentNode.GetDefaultAttributeEnabledValue();
					}
					else
						value = true;
					return true;
				case "Readonly":
					parentNode = Parent as AttributesNode;
					if (parentNode != null)
					{
						value = parentNode.GetDefaultAttributeReadonlyValue();
					}
					else
						value = Parent.Parent != null && Parent.Parent is BaseGridNode;
					return true;
				case "Description":
					BasedOnReference attributeBasedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					if (attributeBasedOn == null)
					{
						value = "";
						return true;
					}
					switch (attributeBasedOn.BasedOn)
					{
						case BasedOnType.Attribute:
							Jalnora.Genexus.Common.Objects.Attribute attribute = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, attributeBasedOn.ObjKey);
							value = attribute.ContextualTitleProperty;
							return true;
						case BasedOnType.Domain:
							// Singularises the internal name, then inserts a space at each
							// lowercase-to-uppercase boundary; if singularising gives
							// "CustomerName", the result is "Customer Name".
							value = Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
							return true;
					}
					value = null;
					return false;
				case "Class":
					if (Parent is AttributesNode)
						value = ((AttributesNode)Parent).DefaultAttributeClass;
					break;
				default:
					value = null;
					return false;
			}
			return (value != null);
		}

		#endregion

		#region SD Layout

		/// <summary>
		/// Works on a copy of the template table. Side texts, field, image and column styles are
		/// updated in that order, and the container is renamed last. The result is returned as an
		/// XML string.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode variableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (variableNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// Deep-importing into a new document leaves layoutRoot untouched, so the same template
			// can be reused for every variable node.
			XmlNode returnedNode = new XmlDocument().ImportNode(variableNode, true);

			UpdateSideTextContent(returnedNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(returnedNode, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(returnedNode);
			UpdateDescriptiveImage(returnedNode);
			UpdateColumnsProperty(returnedNode);

			SDLayoutHelper.SetProperty(returnedNode, "controlName", GetControlNameFromId("FieldContainer"));

			return returnedNode.OuterXml;
		}

		/// <summary>
		/// Finds the template textblock by its placeholder control name. Empty content removes the
		/// textblock together with the element wrapping it, so no empty slot stays in the table.
		/// Non-empty content requires the textblock to exist, then sets its caption and final
		/// control name.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode oldNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			if (string.IsNullOrEmpty(content))
			{
				if (oldNode != null)
				{
					XmlNode parent = oldNode.ParentNode;
					parent.RemoveChild(oldNode);
					parent.ParentNode.RemoveChild(parent);
				}
			}
			else
			{
				if (oldNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

				SDLayoutHelper.SetProperty(oldNode, "caption", content);
				SDLayoutHelper.SetProperty(oldNode, "controlName", controlName);
			}
		}

		/// <summary>
		/// Expects columnsStyle to hold four semicolon-separated entries: image, left text, field,
		/// right text. Only the entries for present parts are kept. With "a;b;c;d", no sibling
		/// image, LeftText set and RightText empty, the result is "b;c".
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			string[] columnStyleArray = tableNode.Attributes["columnsStyle"].Value.Split(';');
			List<string> cols = new List<string>();

			// The image column depends on the siblings rather than on this node alone, so
			// variables under the same parent keep the same column layout even when only some of
			// them have an image.
			if (this.AnySiblingContainsImage())
			{
				cols.Add(columnStyleArray[0]);
			}
			if (!string.IsNullOrEmpty(LeftText))
			{
				cols.Add(columnStyleArray[1]);
			}
			cols.Add(columnStyleArray[2]);
			if (!string.IsNullOrEmpty(RightText))
			{
				cols.Add(columnStyleArray[3]);
			}

			string columnsStyleValue = string.Join(";", cols.ToArray());
			tableNode.Attributes["columnsStyle"].Value = columnsStyleValue;
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode oldNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			// With no image, the image element is removed, but its wrapper stays while any sibling
			// has an image; this matches the column that UpdateColumnsProperty keeps.
			if (DescriptiveImage == null)
			{
				if (oldNode != null)
				{
					XmlNode parent = oldNode.ParentNode;
					parent.RemoveChild(oldNode);
					if (!this.AnySiblingContainsImage())
						parent.ParentNode.RemoveChild(parent);
				}
			}
			else
			{
				if (oldNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

				SDLayoutHelper.SetProperty(oldNode, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(oldNode, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Parent.Children includes this node itself, so its own DescriptiveImage also counts.
			return this.Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		/// <summary>
		/// Collects the textbox settings in a dictionary, control-info properties first and then
		/// the node's own values. It then applies them to the template data element bound to
		/// "&amp;Variable", whose attribute is replaced by the real variable name. Class is written
		/// only when set.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> textBoxProperties = new Dictionary<string, object>();

			AddControlInfoToProperties(textBoxProperties);
			SDLayoutHelper.SetProperty(ref textBoxProperties, "attribute", "&" + GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref textBoxProperties, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref textBoxProperties, "labelCaption", Description);
			SDLayoutHelper.SetProperty(ref textBoxProperties, "readonly", Readonly);
			if (Class != null)
			{
				SDLayoutHelper.SetProperty(ref textBoxProperties, "class", Class);
			}
			SDLayoutHelper.SetProperty(ref textBoxProperties, "visible", Visible);
			SDLayoutHelper.SetProperty(ref textBoxProperties, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref textBoxProperties, "enabled", Enabled);
			SDLayoutHelper.SetProperty(ref textBoxProperties, "inviteMessage", GetInviteMessage());

			// The lookup uses the template placeholder "&Variable"; once the properties are
			// applied, the attribute holds the generated name instead.
			XmlNode variableNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (variableNode == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (var pair in textBoxProperties)
			{
				SDLayoutHelper.SetProperty(variableNode, pair.Key, pair.Value);
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// let the controlInfo node write its properties here
			var controlInfoNode = base.GetChildByType<ControlInfoNode>();

			// Without a control-info child, only the node's own properties are written.
			if (controlInfoNode != null)
			{
				controlInfoNode.SetControlInfoProperties(props);
			}
		}

		/// <summary>Get invite message from a pattern instance (attribute)</summary>
		private string GetInviteMessage()
		{
			// In InviteMessage layout the description is shown as the invite text, and
			// GetLabelPosition drops the label.
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return Description;
			return InviteMessage;
		}

		/// <summary>Get Formatted label position from a pattern instance (attribute)</summary>
		private LabelPositionEnum GetLabelPosition()
		{
			// Maps the description layout to a label position one to one. InviteMessage and None
			// both mean no label, and any other value throws, naming the node.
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

		#endregion

		#region Variables

		/// <summary>
		/// Yields exactly one variable under the "Variable" id. A domain-based reference types it
		/// by the domain; any other kind is looked up as an attribute, and the "as" cast leaves it
		/// null when the object is not an attribute.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable variable = new Variable(varPart);
			if (BasedOn.BasedOn == BasedOnType.Domain)
				variable.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			else
				variable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			yield return new FormVariable(variable, nameof(Variable));
		}

		#endregion

		#region GX19 Grid Extra Properties

		/// <summary>
		/// Exposes the node's internal name through the grid-variable interface.
		/// </summary>
		string IGridVariableNode.InternalName { get { return InternalName; } }

		/// <summary>
		/// Returns the code that loads this variable for a grid row, or an empty string when
		/// nothing applies. A free-style grid assigns the attribute directly, for example
		/// "&amp;Price = Price", when the variable is attribute-based and LoadFromAttribute is on.
		/// A data-provider grid copies the same-named member from the grid's item variable, as in
		/// "&amp;Price = &amp;Item.Price", when LoadFromDataProvider is on. Other grid types
		/// produce nothing.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder sb = new StringBuilder();

			switch (GridType)
			{
				case GridType_Enum.FreeStyleGrid:
					if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
					{
						KBObjectReference attributeReference = new KBObjectReference(BasedOn.ObjKey);
						sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("Variable"), attributeReference.GetName(FormDesignerPart.Model)));
					}
					break;

				case GridType_Enum.DataProviderGrid:
					if (LoadFromDataProvider)
						sb.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
					break;
			}

			return sb.ToString();
		}
		#endregion

		#region Help

		/// <summary>
		/// Returns a fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19986;
		}

		#endregion
	}
}
