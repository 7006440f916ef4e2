/*
 * A designer node that describes one variable field on a panel. Its settings live as named
 * properties. Defaults and visibility for those properties come from its parent, which may be an
 * attributes node or a grid. GetLayout deep-copies the "FieldDefinitionTable" template table and
 * fills it in: it sets or removes the left and right text blocks, the data control and the
 * descriptive image, then trims columnsStyle to match the cells that remain. GetVariables declares
 * the backing variable from a domain or an attribute. InitializeGridVariable emits assignment code
 * that loads that variable from an attribute or from a data provider item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Layout;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	#region Variable Node

	/// <summary>
	/// The ids in these VariableDef and ControlDef attributes ("Variable", "FieldContainer",
	/// "LeftText", "RightText", "DescriptiveImage") are the same ids later passed to
	/// GetVariableNameFromId and GetControlNameFromId when the layout is built.
	/// </summary>
	[VariableDef("Variable", VariableVisibilityType_Enum.Private, "{InternalName}", true)]
	[ControlDef("Variable", default(ControlType_Enum), ControlVisibilityType_Enum.Private, "Var_{InternalName}", false)]
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "NoSkip:Visible:Required")]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
	[ControlDef("FieldContainer", default(ControlType_Enum), ControlVisibilityType_Enum.Private, "FieldContainer_{InternalName}", false)]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[ControlDef("RightText", default(ControlType_Enum), ControlVisibilityType_Enum.Private, "RightText_{InternalName}", false)]
	[ControlDef("DescriptiveImage", default(ControlType_Enum), ControlVisibilityType_Enum.Private, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("LeftText", default(ControlType_Enum), ControlVisibilityType_Enum.Private, "LeftText_{InternalName}", false)]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			get
			{
				// The icon depends only on Visible and NoSkip; the other two flags are always
				// passed as false.
				return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false);
			}
		}

		public override string InternalCaption
		{
			get
			{
				// Before a name has been set, the base caption is shown instead of an empty one.
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				return InternalName;
			}
		}

		public override string CandidateInternalName
		{
			get
			{
				// Each do/while(false) block is a breakable block. A non-empty
				// _candidateInternalName keeps the base value.
				do
				{
					if (string.IsNullOrEmpty(_candidateInternalName))
						break;
					return base.CandidateInternalName;
				} while (false);

				do
				{
					// With no explicit candidate, a structure-based node proposes the name of the
					// referenced KB object as its internal name.
					if (BasedOn == null || BasedOn.BasedOn != BasedOnType.Structure)
						break;
					return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey).Name;
				} while (false);

				return base.CandidateInternalName;
			}
		}

		/// <summary>
		/// GetVariables and InitializeGridVariable read BasedOn.BasedOn without a null check, so
		/// they depend on this NotNull rule.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Visibility is re-evaluated when the parent or BasedOn changes, because IsVisibleProperty
		/// depends on both.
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
		/// The default is recomputed when InternalName, the parent or BasedOn changes, since
		/// GetDefaultValue derives it from BasedOn and InternalName.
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

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[Category("Form")]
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

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Form")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Form")]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Form")]
		public bool Enabled
		{
			get { return GetPropertyValue<bool>("Enabled"); }
			set { SetPropertyValue("Enabled", value); }
		}

		/// <summary>
		/// Hidden while DescriptionLayout is InviteMessage, because in that mode GetInviteMessage
		/// uses Description as the invite text.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[Category("Form")]
		[DefaultValue("")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Appearance")]

		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// BasedOn is read from the supplied property bag, while the grid parent and
		/// DescriptionLayout come from the node itself.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode gridParent = GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "LoadFromAttribute":
					BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
					// Shown only for a structure-based variable inside a grid that has no data
					// provider. Inside a data-provider grid, LoadFromDataProvider is shown
					// instead, so the two flags are never visible together.
					return basedOn != null && basedOn.BasedOn == BasedOnType.Structure && (gridParent != null && gridParent.DataProvider == null);
				case "LoadFromDataProvider":
					return gridParent != null ? gridParent.DataProvider != null : false;
				case "InviteMessage":
					return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}
			// Any property not listed here is always visible.
			return true;
		}

		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Returns true only when a non-null default was produced; every unhandled name yields null
		/// and therefore false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Enabled":
					// Enabled defaults to true unless the direct parent is an AttributesNode, in
					// which case that node decides.
					if (!(this.Parent is AttributesNode))
					{
						value = true;
						break;
					}
					value = ((AttributesNode)Parent).GetDefaultAttributeEnabledValue();
					break;

				case "Readonly":
					if (!(this.Parent is AttributesNode))
					{
						// Outside an AttributesNode, Readonly defaults to true directly under a
						// grid and to false elsewhere, including when there is no parent.
						value = Parent != null && (this.Parent is BaseGridNode);
						break;
					}
					value = ((AttributesNode)Parent).GetDefaultAttributeReadonlyValue();
					break;

				case "Description":
					BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					if (basedOn == null)
					{
						value = "";
						break;
					}
					if (basedOn.BasedOn == BasedOnType.Structure)
					{
						// A structure-based variable takes the contextual title of the referenced
						// attribute as its description.
						Jalnora.Genexus.Common.Objects.Attribute attribute = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);
						value = attribute.ContextualTitleProperty;
						break;
					}
					if (basedOn.BasedOn == BasedOnType.Variable)
					{
						// Splits camel case after singularizing. For example, if ToSingular
						// returns "CustomerName", the regex puts a space in each
						// lowercase-uppercase pair, giving "Customer Name".
						value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
						break;
					}
					value = null;
					break;

				case "DescriptionLayout":
					// Uses GetParent rather than checking only the direct Parent, as Enabled,
					// Readonly and Class do. With no AttributesNode found, there is no default.
					AttributesNode parent = GetParent<AttributesNode>();
					if (parent != null)
					{
						value = parent.DescriptionsLayout;
						break;
					}
					value = null;
					break;

				case "Class":
					if (this.Parent is AttributesNode)
					{
						value = ((AttributesNode)Parent).DefaultAttributeClass;
						break;
					}
					value = null;
					break;

				default:
					value = null;
					break;
			}
			return value != null;
		}

		#endregion

		#region ISDLayoutGenerator Members

		/// <summary>
		/// Step order matters. UpdateColumnsProperty runs after the cells are removed, and it tests
		/// the same conditions (empty LeftText or RightText, AnySiblingContainsImage), so the
		/// column list matches the cells that are left.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode tableNode, fieldTableNode;
			// The template must contain a table whose controlName is "FieldDefinitionTable";
			// otherwise the layout cannot be built.
			if ((fieldTableNode = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"))) == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// ImportNode with deep=true copies the table into a fresh document, so the edits below
			// never touch the shared layoutRoot.
			tableNode = new XmlDocument().ImportNode(fieldTableNode, true);

			UpdateSideTextContent(tableNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(tableNode, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(tableNode);
			UpdateDescriptiveImage(tableNode);
			UpdateColumnsProperty(tableNode);
			// The container is renamed last, after every inner lookup by template control name has
			// finished.
			SDLayoutHelper.SetProperty(tableNode, "controlName", GetControlNameFromId("FieldContainer"));

			return tableNode.OuterXml;
		}

		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			// Without a columnsStyle attribute, the column widths are left as they are.
			if (tableNode.Attributes["columnsStyle"] == null)
				return;
			// columnsStyle needs four entries: image, left text, field, right text. For example,
			// "10%;20%;50%;20%" with no sibling image, an empty LeftText and a set RightText
			// becomes "50%;20%".
			string[] columnsProperty = tableNode.Attributes["columnsStyle"].Value.Split(new char[]{';'});
			List<string> columns = new List<string>();
			// The image column is kept when any sibling has an image, even if this node has none,
			// so the rows line up.
			if (AnySiblingContainsImage())
				columns.Add(columnsProperty[0]);
			if (!string.IsNullOrEmpty(LeftText))
				columns.Add(columnsProperty[1]);
			columns.Add(columnsProperty[2]);
			if (!string.IsNullOrEmpty(RightText))
				columns.Add(columnsProperty[3]);
			tableNode.Attributes["columnsStyle"].Value = string.Join(";", columns.ToArray());
		}


		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imageNode = tableNode.SelectSingleNode(String.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			// With no image, the image control is removed. Its enclosing cell is also removed
			// unless a sibling needs the image column, which mirrors UpdateColumnsProperty.
			if (DescriptiveImage == null)
			{
				if (imageNode == null)
					return;
				XmlNode parentImageNode = imageNode.ParentNode;
				parentImageNode.RemoveChild(imageNode);
				if (!AnySiblingContainsImage())
					parentImageNode.ParentNode.RemoveChild(parentImageNode);
				return;
			}

			// An image is set but the template has no DescriptiveImage control to receive it.
			if (imageNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

			SDLayoutHelper.SetProperty(imageNode, "image", DescriptiveImage);
			SDLayoutHelper.SetProperty(imageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
		}

		private bool AnySiblingContainsImage()
		{
			// Checks every child of Parent that implements IDescriptiveImageNode; this needs a
			// non-null Parent.
			return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> props;
			XmlNode inputNode;
			// Properties are gathered into a dictionary first, starting with any ControlInfoNode
			// settings, and are then written onto the data element in one pass.
			props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);
			// The data element is bound to the generated variable name, prefixed with "&" as a
			// variable reference.
			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", this.Readonly);
			// Class is written only when set, so a null class adds no property.
			if (Class != null)
				SDLayoutHelper.SetProperty(ref props, "class", this.Class);
			SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", this.Enabled);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

			// The template marks the input with the placeholder attribute "&Variable"; the loop
			// below overwrites it with the real variable name.
			if ((inputNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]")) == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (KeyValuePair<string, object> item in props)
			{
				SDLayoutHelper.SetProperty(inputNode, item.Key, item.Value);
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
				controlInfoNode.SetControlInfoProperties(props);
		}

		/// <summary>
		/// When content is empty, both the textblock and the cell that holds it are removed. When
		/// content is present, the textblock must exist, and it gets the caption and its generated
		/// control name.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode labelNode;
			XmlNode labelParentNode;
			labelNode = tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			if (string.IsNullOrEmpty(content))
			{
				if (labelNode == null)
					return;
				labelParentNode = labelNode.ParentNode;
				labelParentNode.RemoveChild(labelNode);
				labelParentNode.ParentNode.RemoveChild(labelParentNode);
				return;
			}

			if (labelNode == null)
				throw new SDPanelDesignerException(String.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

			SDLayoutHelper.SetProperty(labelNode, "caption", content);
			SDLayoutHelper.SetProperty(labelNode, "controlName", controlName);
		}

		private string GetInviteMessage()
		{
			// In InviteMessage layout, the description is shown as the invite text instead of as a
			// label.
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return Description;
			return InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			switch (this.DescriptionLayout)
			{
				// InviteMessage maps to no label, like None, because the description already
				// appears inside the field.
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
			}
			// A layout value not handled above is reported with the node's internal name.
			throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, InternalName));
		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// A BasedOn of type Variable resolves to a domain; any other type resolves to an
		/// attribute. If the object is of the other kind, the `as` cast leaves the property null.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			Variable variable = new Variable(varPart);
			if (BasedOn.BasedOn == BasedOnType.Variable)
				variable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			else
				variable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

			// Exactly one variable is produced, under the id "Variable" that GetVariableNameFromId
			// uses in the layout and the init code.
			yield return new FormVariable(variable, "Variable");
		}

		#endregion

		#region IGridVariableNode Members

		/// <summary>
		/// Explicit implementation that gives the grid interface the node's InternalName.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get { return InternalName; }
		}

		/// <summary>
		/// With the default grid type, a structure-based variable with LoadFromAttribute gives a
		/// line like "&amp;CustomerName = CustomerName". In a data-provider grid with
		/// LoadFromDataProvider, it gives "&amp;CustomerName = &amp;Item.CustomerName", reusing the
		/// variable name as the item field name. Any other case returns an empty string.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder initVariable = new StringBuilder();
			if (GridType == default(GridType_Enum))
			{
				if (BasedOn.BasedOn == BasedOnType.Structure && LoadFromAttribute)
				{
					KBObjectReference objectReference = new KBObjectReference(BasedOn.ObjKey);
					initVariable.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("Variable"), objectReference.GetName(FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (LoadFromDataProvider)
				{
					initVariable.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
			}
			return initVariable.ToString();
		}

		#endregion

		/// <summary>
		/// A fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19986;
		}
	}
	#endregion
}
