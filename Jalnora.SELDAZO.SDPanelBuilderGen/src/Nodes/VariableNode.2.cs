/*
 * Defines a form-designer node for a single variable: its attributes declare the controls and
 * icons it owns, and its properties sit in a property bag. IsVisibleProperty and GetDefaultValue
 * decide which properties show and what they default to, using the enclosing grid or
 * AttributesNode. GetVariables declares one variable based on a domain or an attribute, and
 * InitializeGridVariable emits the code line that loads it. GetLayout copies a template table from
 * the layout, edits the copy in a fixed order (side texts, data element, image, column styles,
 * container name) and returns its XML. Removing side texts or the image and trimming columnsStyle
 * must agree, so both use the same conditions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Variable",
		   false,
		   "Variable",
		   InternalNameVisible = true,
		   InternalNameDescription = "Name",
		   CaptionProperties = "InternalName",
		   ImageProperties = "ElementRelativePosition:Visible:Required")]
	[VariableDef("Variable", VariableVisibilityType_Enum.LayoutAndVariable, "{InternalName}", true)]
	[IconDef("Variable")]
	[ControlDef(name: "LeftText", type: ControlType_Enum.TextBlock, visibility: ControlVisibilityType_Enum.LayoutAndVariable, controlIdFormat: "LeftText_{InternalName}")]
	[ControlDef(name: "DescriptiveImage", type: ControlType_Enum.TextBlock, visibility: ControlVisibilityType_Enum.LayoutAndVariable, controlIdFormat: "DescriptiveImage_{InternalName}")]
	[ControlDef(name: "Variable", type: ControlType_Enum.TextBlock, visibility: ControlVisibilityType_Enum.LayoutAndVariable, controlIdFormat: "Var_{InternalName}")]
	[ControlDef(name: "RightText", type: ControlType_Enum.TextBlock, visibility: ControlVisibilityType_Enum.LayoutAndVariable, controlIdFormat: "RightText_{InternalName}")]
	[IconDef("NoSkipVar")]
	[ControlDef(name: "FieldContainer", type: ControlType_Enum.TextBlock, visibility: ControlVisibilityType_Enum.LayoutAndVariable, controlIdFormat: "FieldContainer_{InternalName}")]
	[IconDef("InvisibleVar")]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, INoSkip, ISDLayoutGenerator, IGridVariableNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			// Only Visible and NoSkip affect the icon; the attribute and required flags are fixed
			// to false.
			get { return IconHelper.GetIconNameFromProperties(isAttribute: false, visibleProperty: this.Visible, noSkipProperty: this.NoSkip, requiredProperty: false); }
		}

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption until an internal name is assigned.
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
				// Until a name is set explicitly, an attribute-based variable proposes the
				// attribute's own name, looked up in the model by its key.
				if (!this.IsCandidateInternalNameSet && this.BasedOn != null && (this.BasedOn.BasedOn == BasedOnType.Attribute))
				{
					return this.FormDesignerPart.Model.Get(BasedOn.ObjKey).Name;
				}
				else
				{
					return base.CandidateInternalName;
				}
			}
		}

		/// <summary>
		/// Marked NotNull because GetVariables and InitializeGridVariable dereference BasedOn
		/// without checking it.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Shown only when IsVisibleProperty allows it, which depends on BasedOn and on the
		/// enclosing grid's data provider.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		[DefaultValue(true)]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { this.SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { this.SetPropertyValue("LoadFromDataProvider", value); }
		}

		/// <summary>
		/// When unset, the value comes from GetDefaultValue: the attribute title, or a spaced form
		/// of the internal name for domains.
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

		/// <summary>
		/// The default is taken from the nearest AttributesNode's DescriptionsLayout; with no such
		/// ancestor there is no default.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { this.SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { this.SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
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
		/// Hidden when DescriptionLayout is InviteMessage, because GetInviteMessage then uses
		/// Description instead.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[Category("Form")]
		[DefaultValue("")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { this.SetPropertyValue("InviteMessage", value); }
		}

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
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { this.SetPropertyValue("InvisibleMode", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Null when the node is not inside a grid, which hides both Load options below.
			BaseGridNode grid = this.GetParent<BaseGridNode>();

			if (propertyName == "LoadFromAttribute")
			{
				// BasedOn is read from the bag rather than from this node, so visibility follows
				// the value currently being edited.
				BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
				// Loading from the attribute applies only to attribute-based variables in a grid
				// that has no data provider; with a provider, LoadFromDataProvider is shown
				// instead.
				return (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute && grid != null && grid.DataProvider == null);
			}
			if (propertyName == "LoadFromDataProvider")
			{
				return (grid != null && grid.DataProvider != null);
			}
			if (propertyName == "InviteMessage")
			{
				return (this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage);
			}
			// Every other property is visible.
			return true;
		}

		/// <summary>
		/// Reports a default only when the computed value is non-null. Class and Enabled use the
		/// direct parent as AttributesNode, while DescriptionLayout searches with GetParent.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			AttributesNode node = this.Parent as AttributesNode;
			if (propertyName == "Description")
			{
				BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
				if (basedOn == null)
				{
					// An empty string is non-null, so a node without BasedOn still reports an
					// empty Description default.
					value = string.Empty;
				}
				else if (basedOn.BasedOn == BasedOnType.Attribute)
				{
					// The cast assumes the object behind an attribute key is an Attribute.
					Attribute att = (Attribute)this.FormDesignerPart.Model.Get(basedOn.ObjKey);
					value = att.ContextualTitleProperty;
					return true;
				}
				else if (basedOn.BasedOn == BasedOnType.Domain)
				{
					value = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
					// Inserts a space at each lower-to-upper case boundary: if the singular form
					// is "CustomerName", the result is "Customer Name".
					value = System.Text.RegularExpressions.Regex.Replace((string)value, @"([a-z])([A-Z])", "$1 $2");
				}
				else
				{
					value = null;
				}
			}
			else if (propertyName == "Class")
			{
				if (node != null)
				{
					value = node.DefaultAttributeClass;
				}
				else
				{
					value = null;
				}
			}
			else if (propertyName == "Enabled")
			{
				if (node != null)
				{
					value = node.GetDefaultAttributeEnabledValue();
				}
				else
				{
					// Outside an AttributesNode, a variable is enabled by default.
					value = true;
				}
			}
			else if (propertyName == "Readonly")
			{
				if (node != null)
				{
					value = node.GetDefaultAttributeReadonlyValue();
				}
				else
				{
					// Outside an AttributesNode, a variable is read-only by default only when its
					// grandparent is a grid.
					value = (this.Parent.Parent is BaseGridNode);
				}
			}
			else if (propertyName == "DescriptionLayout")
			{
				AttributesNode an = this.GetParent<AttributesNode>();
				if (an != null)
				{
					value = an.DescriptionsLayout;
				}
				else
				{
					value = null;
				}
			}
			else
			{
				value = null;
			}

			// Null defaults, including a Class or DescriptionLayout missing from the parent,
			// report false.
			return value != null;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The template must contain a table named FieldDefinitionTable; otherwise the layout
			// cannot be built and an exception is thrown.
			XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));

			if (tableNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}

			// A deep copy imported into a fresh document, so the edits below leave the shared
			// template unchanged.
			XmlNode result = new XmlDocument().ImportNode(tableNode, true);

			UpdateSideTextContent(result, "LeftText", this.LeftText, this.GetControlNameFromId("LeftText"));
			UpdateSideTextContent(result, "RightText", this.RightText, this.GetControlNameFromId("RightText"));
			// Fills the data element before the image and columns are adjusted; the column
			// trimming reads node properties, not the edited XML.
			UpdateFieldContent(result);
			UpdateDescriptiveImage(result);
			UpdateColumnsProperty(result);
			// Renames the copied table last, after the inner lookups by the template's control
			// names are done.
			SDLayoutHelper.SetProperty(result, "controlName", this.GetControlNameFromId("FieldContainer"));

			return result.OuterXml;
		}

		/// <summary>
		/// Keeps only the column styles whose cells survive. The template's columnsStyle lists
		/// image, left text, field and right text in that order, and entries 0 to 3 are indexed
		/// directly, so it needs at least four entries. Example: "10%;20%;50%;20%" with no image on
		/// any sibling, a left text and no right text becomes "20%;50%".
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			// A template without column styles needs no trimming.
			if (tableNode.Attributes["columnsStyle"] == null)
			{
				return;
			}

			string[] columns = tableNode.Attributes["columnsStyle"].Value.Split(';');
			List<string> values = new System.Collections.Generic.List<string>();

			if (AnySiblingContainsImage())
			{
				// The image column stays whenever any sibling has an image, matching
				// UpdateDescriptiveImage, which keeps the cell in that case.
				values.Add(columns[0]);
			}

			if (!string.IsNullOrEmpty(LeftText))
			{
				values.Add(columns[1]);
			}

			// The field column is kept in every layout.
			values.Add(columns[2]);

			if (!string.IsNullOrEmpty(RightText))
			{
				values.Add(columns[3]);
			}

			string newColumnProperty = string.Join(";", values.ToArray());

			tableNode.Attributes["columnsStyle"].Value = newColumnProperty;
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imgNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			// When an image is set, the template must contain the image placeholder so it can be
			// filled.
			if (this.DescriptiveImage != null)
			{
				if (imgNode == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}

				SDLayoutHelper.SetProperty(imgNode, "image", this.DescriptiveImage);
				SDLayoutHelper.SetProperty(imgNode, "controlName", this.GetControlNameFromId("DescriptiveImage"));
			}
			else if (imgNode != null)
			{
				XmlNode cellNode = imgNode.ParentNode;
				cellNode.RemoveChild(imgNode);

				// The empty cell is kept while a sibling still shows an image, so fields in the
				// same container keep the same columns. This node has no image in this branch, so
				// only other children can keep it.
				if (!AnySiblingContainsImage())
				{
					cellNode.ParentNode.RemoveChild(cellNode);
				}
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Parent.Children includes this node, so its own image counts as well.
			return this.Parent.Children.Where(a => { return a is IDescriptiveImageNode; }).Any(a => { return (a as IDescriptiveImageNode).DescriptiveImage != null; });
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();

			// Control info properties go into the dictionary first; the node's own values are set
			// after them.
			AddControlInfoToProperties(props);

			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", this.GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", this.Readonly);

			// The class is written only when one is set.
			if (this.Class != null)
			{
				SDLayoutHelper.SetProperty(ref props, "class", this.Class);
			}

			SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", this.Enabled);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", this.GetInviteMessage());

			// The template marks the field with the placeholder attribute "&Variable", which the
			// "attribute" entry set above replaces with this node's variable name.
			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");

			if (dataNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			// Every collected entry, including the control info, is written onto the data element.
			foreach (KeyValuePair<string, object> kv in props)
			{
				SDLayoutHelper.SetProperty(dataNode, kv.Key, kv.Value);
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// The ControlInfoNode child is optional; without one, no extra properties are added.
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				controlInfoNode.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// Fills or removes one side text. With content, the template must have the textblock, and
		/// it gets the caption and this node's control name. Without content, the textblock and its
		/// cell are both removed; unlike the image cell, no sibling check applies. This matches
		/// UpdateColumnsProperty, which drops that column whenever the text is empty.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textblockNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			if (!string.IsNullOrEmpty(content))
			{
				if (textblockNode == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}

				SDLayoutHelper.SetProperty(textblockNode, "caption", content);
				SDLayoutHelper.SetProperty(textblockNode, "controlName", controlName);
			}
			else if (textblockNode != null)
			{
				XmlNode cellNode = textblockNode.ParentNode;
				cellNode.RemoveChild(textblockNode);
				cellNode.ParentNode.RemoveChild(cellNode);
			}
		}

		private string GetInviteMessage()
		{
			// In the InviteMessage layout, the description is shown as the invite message and the
			// separate InviteMessage property is ignored.
			if (this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
			{
				return Description;
			}
			else
			{
				return InviteMessage;
			}
		}

		private LabelPositionEnum GetLabelPosition()
		{
			switch (this.DescriptionLayout)
			{
				// An invite message replaces the label, so it maps to no label position.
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

				// Any other layout value fails with the layout and the node name in the message.
				default:
					throw new SDPanelDesignerException(
						string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout.ToString(), this.InternalName));
			}
		}

		/// <summary>
		/// Yields exactly one variable, registered under the "Variable" control id that GetLayout
		/// and InitializeGridVariable use for its name.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable variable = new Variable(varPart);
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
			{
				variable.DomainBasedOn = this.FormDesignerPart.Model.Get(this.BasedOn.ObjKey) as Domain;
			}
			else
			{
				// Every non-domain BasedOn is treated as an attribute; "as" leaves the base unset
				// if the model object is of another type.
				variable.AttributeBasedOn = this.FormDesignerPart.Model.Get(this.BasedOn.ObjKey) as Attribute;
			}
			yield return new FormVariable(variable, "Variable");
		}

		/// <summary>
		/// Returns one assignment line, or an empty string when nothing should be loaded.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder result = null;

			if ((GridType == GridType_Enum.DataProviderGrid) && this.LoadFromDataProvider)
			{
				result = new StringBuilder();
				// The variable name serves as both the target and the member of the grid item.
				// Example: a variable named CustomerName in a grid whose item variable is Item
				// gives "&CustomerName = &Item.CustomerName".
				result.AppendLine(string.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			else if (GridType == GridType_Enum.None)
			{
				if (this.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					if (this.LoadFromAttribute)
					{
						var objRef = new KBObjectReference(this.BasedOn.ObjKey);
						result = new StringBuilder();
						// Assigns the attribute by its model name, for example "&CustomerName =
						// CustomerName".
						result.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("Variable"), objRef.GetName(this.FormDesignerPart.Model)));
					}
				}
			}

			return (result == null) ? string.Empty : result.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19986;
		}

		/// <summary>
		/// Explicit interface implementation that returns the node's own InternalName.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get { return this.InternalName; }
		}
	}
}
