/*
 * Describes one variable field on a panel and turns it into layout XML, declared variables and
 * grid loading code. Its settings live as named values that the base node's GetPropertyValue and
 * SetPropertyValue read and write. IsVisibleProperty and GetDefaultValue decide which settings
 * show in the editor and what they start as, and several defaults come from an enclosing
 * AttributesNode. GetLayout copies the template table whose controlName is FieldDefinitionTable,
 * fills or removes its side texts, data element and image, trims columnsStyle to match, and
 * returns the XML. GetVariables declares the variable from an attribute or domain, and
 * InitializeGridVariable writes assignment lines that load it inside a grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Objects;
using System.ComponentModel;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Properties;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Versioning;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Common.Helpers.Language;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The first argument of each ControlDef and VariableDef is the id this class passes to
	/// GetControlNameFromId or GetVariableNameFromId, such as "LeftText" or "Variable". Each name
	/// pattern contains {InternalName}, so the generated names follow the node's name.
	/// </summary>
	[ControlDef("RightText", ControlType_Enum.Container, ControlVisibilityType_Enum.Auto, "RightText_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Container, ControlVisibilityType_Enum.Auto, "LeftText_{InternalName}", false)]
	[VariableDef("Variable", VariableVisibilityType_Enum.Auto, "{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Container, ControlVisibilityType_Enum.Auto, "Var_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Container, ControlVisibilityType_Enum.Auto, "DescriptiveImage_{InternalName}", false)]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(LanviRa.Resources.Icons))]
	[ControlDef("FieldContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.Auto, "FieldContainer_{InternalName}", false)]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Variable", false,
		"LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "NoSkip:Visible:Required")]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			// Only Visible and NoSkip choose the icon; the other two flags are always passed as
			// false.
			get { return IconHelper.GetIconNameFromProperties(false, this.Visible, this.NoSkip, false); }
		}

		public override string InternalCaption
		{
			// A null or empty InternalName falls back to the base caption.
			get { return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName; }
		}

		public override string CandidateInternalName
		{
			get
			{
				// When no candidate name has been set and the node is based on an attribute, the
				// attribute's own name is offered; every other case uses the base rule.
				if (string.IsNullOrEmpty(this._candidateInternalName) && this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					return KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey).Name;
				}

				return base.CandidateInternalName;
			}
		}

		/// <summary>
		/// BasedOn property
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			// GetVariables and InitializeGridVariable read BasedOn.BasedOn without a null check,
			// so they expect this reference to be set.
			get { return base.GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { this.SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// LoadFromAttribute property.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[DefaultValue(true)]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		public Boolean LoadFromAttribute
		{
			// Read by InitializeGridVariable for row code grids only. IsVisibleProperty shows it
			// only for attribute-based fields inside a grid that has no data provider.
			get { return base.GetPropertyValue<bool>("LoadFromAttribute"); }
			set { this.SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// LoadFromDataProvider property.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		public Boolean LoadFromDataProvider
		{
			// Read by InitializeGridVariable for data provider grids, and shown only when the
			// enclosing grid has a data provider.
			get { return base.GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { this.SetPropertyValue("LoadFromDataProvider", value); }
		}

		/// <summary>
		/// Description
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public String Description
		{
			// The default comes from GetDefaultValue. The value becomes the label caption, and it
			// also becomes the invite message when DescriptionLayout is InviteMessage.
			get { return base.GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Descriptive image.
		/// </summary>
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[NodePropertyDefinition()]
		public Jalnora.Architecture.Common.Objects.KBObjectReference DescriptiveImage
		{
			// A null image removes the image element from the generated layout. A non-null image
			// requires the template to contain that element, or UpdateDescriptiveImage throws.
			get { return base.GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { this.SetPropertyValue("DescriptiveImage", value); }
		}

		/// <summary>
		/// Layout of Description.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver()]
		public Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.DescriptionLayoutEnum DescriptionLayout
		{
			// GetLabelPosition maps this value to the data element's labelPosition, and
			// GetInviteMessage also reads it.
			get { return base.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { this.SetPropertyValue("DescriptionLayout", value); }
		}

		/// <summary>
		/// Visible property.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[Category("Form")]
		[DefaultValue(true)]
		public Boolean Visible
		{
			get { return base.GetPropertyValue<bool>("Visible"); }
			set { this.SetPropertyValue("Visible", value); }
		}
		
		/// <summary>
		/// NoSkip property.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[Category("Form")]
		[DefaultValue(false)]
		public Boolean NoSkip
		{
			get { return base.GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// Readonly property.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[Category("Form")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public Boolean Readonly
		{
			// The default comes from an AttributesNode parent, or from whether the grandparent is
			// a grid; see GetDefaultValue.
			get { return base.GetPropertyValue<bool>("Readonly"); }
			set { this.SetPropertyValue("Readonly", value); }
		}

		/// <summary>
		/// Enabled property.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[Category("Form")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public Boolean Enabled
		{
			get { return base.GetPropertyValue<bool>("Enabled"); }
			set { this.SetPropertyValue("Enabled", value); }
		}

		/// <summary>
		/// InviteMessage property.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[System.ComponentModel.DefaultValue("")]
		[Category("Form")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		public String InviteMessage
		{
			// Ignored in the output while DescriptionLayout is InviteMessage, because
			// GetInviteMessage then returns Description.
			get { return base.GetPropertyValue<string>("InviteMessage"); }
			set { this.SetPropertyValue("InviteMessage", value); }
		}

		/// <summary>
		/// Text content to show in left side.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[Category("Form")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LeftText
		{
			// An empty value removes the left textblock and its cell from the layout and drops the
			// matching column style.
			get { return base.GetPropertyValue<string>("LeftText"); }
			set { this.SetPropertyValue("LeftText", value); }
		}

		/// <summary>
		/// Text content to show in right side.
		/// </summary>
		[Category("Form")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string RightText
		{
			get { return base.GetPropertyValue<string>("RightText"); }
			set { this.SetPropertyValue("RightText", value); }
		}

		/// <summary>
		/// Class property.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[Category("Appearance")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType Class
		{
			// Written to the data element only when it is not null.
			get { return base.GetPropertyValue<ClassType>("Class"); }
			set { this.SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// InvisibleMode property.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			// The default KeepSpace is copied to the data element's invisibleMode like the other
			// values.
			set { this.SetPropertyValue("InvisibleMode", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Looked up once and shared by both grid-loading cases below.
			BaseGridNode gridParent = this.GetParent<BaseGridNode>();

			switch (propertyName)
			{
				case "LoadFromAttribute":
					// BasedOn is read from the bag being edited rather than from this node, so
					// visibility follows the value currently held there.
					BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
					if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute)
					{
						return false;
					}

					// Example: an attribute-based field inside a grid whose DataProvider is null
					// shows this setting, and the same field outside any grid hides it.
					return (gridParent != null) && (gridParent.DataProvider == null);
				case "LoadFromDataProvider":
					if (gridParent != null)
					{
						return gridParent.DataProvider != null;
					}

					return false;
				case "InviteMessage":
					// Hidden when the layout is InviteMessage, since Description supplies the
					// invite message then.
					return this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
				default:
					// Every other property is always visible.
					return true;
			}
		}

		/// <summary>
		/// Returns true when it put a default into value, and false when it has none for that
		/// property.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				case "Description":
					BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					if (basedOn == null)
					{
						// With no BasedOn the default description is an empty string.
						value = "";
						return true;
					}

					if (basedOn.BasedOn == BasedOnType.Attribute)
					{
						Jalnora.Genexus.Common.Objects.Attribute baseAttribute =
							(Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model,
							basedOn.ObjKey);
						// An attribute-based field takes the attribute's contextual title.
						value = baseAttribute.ContextualTitleProperty;
						return true;
					}
					else if (basedOn.BasedOn == BasedOnType.Domain)
					{
						value = properties.GetPropertyValue<string>("InternalName");
						value = Pluralizer.ToSingular((string)value);
						// The regex puts a space between each lowercase letter and the uppercase
						// letter after it: "CustomerName" becomes "Customer Name", while
						// "HTTPCode" stays unchanged because no lowercase letter comes before an
						// uppercase one.
						value = System.Text.RegularExpressions.Regex.Replace((string)value, @"([a-z])([A-Z])", "$1 $2");
						return true;
					}

					// Any other BasedOn kind yields no default description.
					value = null;
					return false;

				case "Readonly":
					if (this.Parent is AttributesNode)
					{
						AttributesNode attributesNode = (this.Parent as AttributesNode);
						// Inside an AttributesNode the parent decides the default.
						value = (attributesNode.GetDefaultAttributeReadonlyValue());
					}
					else
					{
						// Elsewhere the field defaults to read-only only when its grandparent is a
						// BaseGridNode.
						value = this.Parent.Parent != null && this.Parent.Parent is BaseGridNode;
					}
					return true;

				case "Enabled":
					if (this.Parent is AttributesNode)
					{
						AttributesNode attributesNode = (this.Parent as AttributesNode);
						value = (attributesNode.GetDefaultAttributeEnabledValue());
					}
					else
					{
						// Outside an AttributesNode a field defaults to enabled.
						value = true;
					}
					return true;

				case "Class":
					if (this.Parent is AttributesNode)
					{
						AttributesNode attributesNode = (this.Parent as AttributesNode);
						value = (attributesNode.DefaultAttributeClass);
					}
					// A default exists only when an AttributesNode parent supplies a non-null
					// class.
					return (value != null);

				case "DescriptionLayout":
					AttributesNode attributesNodeParent = this.GetParent<AttributesNode>();
					if (attributesNodeParent != null)
					{
						value = attributesNodeParent.DescriptionsLayout;
					}
					// Returns false when no AttributesNode is found or it gives null.
					return (value != null);
			}

			value = null;
			return false;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Look for selected field table
			XmlNode templateTable = layoutRoot.SelectSingleNode(
				string.Format(".//table[@controlName=\"{0}\"]",
				"FieldDefinitionTable")) as XmlNode;

			if (templateTable == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// ImportNode with deep set to true copies the table into a new document, so the edits
			// below never change the template in layoutRoot.
			XmlNode table = new XmlDocument().ImportNode(templateTable, true);

			// Each side text is either filled with this node's text and its generated control
			// name, or removed together with its cell when the text is empty.
			UpdateSideTextContent(table, "LeftText", this.LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(table, "RightText", this.RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(table);
			UpdateDescriptiveImage(table);
			// Column styles are trimmed from this node's properties to match the cells that the
			// steps above keep.
			UpdateColumnsProperty(table);

			// Set Generated Control Names
			SDLayoutHelper.SetProperty(table, "controlName", GetControlNameFromId("FieldContainer"));

			// The returned XML is the copied table, renamed to this node's FieldContainer control
			// name.
			return table.OuterXml;
		}

		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			// The attribute must hold at least four segments, in this order: image, left text,
			// field, right text.
			var columns = tableNode.Attributes["columnsStyle"].Value.Split(';');
			List<string> columnsStyle = new List<string>();
			// Example: "10%;20%;50%;20%" with no sibling image, empty LeftText and RightText "kg"
			// gives "50%;20%". The field column is always kept.
			if (this.AnySiblingContainsImage()) columnsStyle.Add(columns[0]);
			if (!string.IsNullOrEmpty(LeftText)) columnsStyle.Add(columns[1]);
			columnsStyle.Add(columns[2]);
			if (!string.IsNullOrEmpty(RightText)) columnsStyle.Add(columns[3]);

			tableNode.Attributes["columnsStyle"].Value = string.Join(";", columnsStyle.ToArray());
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			// Throws only when an image is wanted but the template has no image element.
			if (imageNode == null && this.DescriptiveImage != null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
			}

			if (this.DescriptiveImage == null)
			{
				// Remove the imageNode
				if (imageNode != null)
				{
					XmlNode imageCell = imageNode.ParentNode;
					imageCell.RemoveChild(imageNode);
					// The cell is removed only when no sibling has an image, the same test
					// UpdateColumnsProperty uses to drop the first column. This node's own image
					// is null here, so it never counts.
					if (!this.AnySiblingContainsImage())
					{
						imageCell.ParentNode.RemoveChild(imageCell);
					}
				}
			}
			else
			{
				// The image reference and the generated control name are written onto the
				// template's image element.
				SDLayoutHelper.SetProperty(imageNode, "image", this.DescriptiveImage);
				SDLayoutHelper.SetProperty(imageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Checks every child of the parent, this node included; it is false when no child
			// implements IDescriptiveImageNode.
			return this.Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			// fieldContent
			XmlNode fieldNode = tableNode.SelectSingleNode(
				".//data[@attribute=\"&Variable\"]") as XmlNode;
			// The template must contain a data element bound to "&Variable", which this node
			// rebinds to its own variable.
			if (fieldNode == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			Dictionary<string, object> props = new Dictionary<string, object>();

			// Values from a ControlInfoNode child go into the dictionary first, when such a child
			// exists.
			this.AddControlInfoToProperties(props);

			// Replaces the "&Variable" binding with "&" plus this node's generated variable name.
			SDLayoutHelper.SetProperty(ref props, "attribute",
				"&" + this.GetVariableNameFromId("Variable"));

			SDLayoutHelper.SetProperty(ref props, "labelPosition", this.GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", this.Readonly);
			if (this.Class != null)
				SDLayoutHelper.SetProperty(ref props, "class", this.Class);
			SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", this.Enabled);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", this.GetInviteMessage());

			// Every collected value, including the control info ones, is written onto the data
			// element.
			foreach (KeyValuePair<String, Object> prop in props)
				SDLayoutHelper.SetProperty(fieldNode, prop.Key, prop.Value);
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();

			if (controlInfo != null)
				controlInfo.SetControlInfoProperties(props);
		}

		private void UpdateSideTextContent(XmlNode tableNode, String textblockControlName, string content, String controlName)
		{
			XmlNode textNode = tableNode.SelectSingleNode(
				string.Format(".//textblock[@controlName=\"{0}\"]",
				textblockControlName)) as XmlNode;

			// Non-empty text requires the textblock to exist, or this throws. Empty text removes
			// the textblock if there is one, or does nothing if there is none.
			if (!String.IsNullOrEmpty(content))
			{
				if (textNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

				SDLayoutHelper.SetProperty(textNode, "caption", content);

				//Set Control Id
				SDLayoutHelper.SetProperty(textNode, "controlName", controlName);
			}
			else if (textNode != null)
			{
				XmlNode textCell = textNode.ParentNode;
				textCell.RemoveChild(textNode);
				// The enclosing cell goes too, matching the column that UpdateColumnsProperty
				// drops for empty text.
				textCell.ParentNode.RemoveChild(textCell);
			}
		}

		private string GetInviteMessage()
		{
			// In the InviteMessage layout the description becomes the invite message instead of a
			// label.
			if (this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return this.Description;
			else
				return this.InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			switch (this.DescriptionLayout)
			{
				// Both layouts give no label: InviteMessage shows the description inside the field
				// instead.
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
					// Any value not listed throws, naming the layout and this node.
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
			}
		}

		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			// Any BasedOn kind other than Domain is declared from an attribute. Each call yields
			// exactly one FormVariable under the id "Variable".
			if (this.BasedOn.BasedOn != BasedOnType.Domain)
			{
				Variable v = new Variable(varPart);
				v.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(v, "Variable");
			}
			else
			{
				Variable v = new Variable(varPart);
				v.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
				yield return new FormVariable(v, "Variable");
			}
		}

		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			var variablesStringBuilder = new StringBuilder();

			// Returns the assignment lines as one string, or an empty string when the grid type or
			// the load flags call for none.
			if (GridType == GridType_Enum.RowCodeGrid)
			{
				if (this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
				{
					var baseKBObject = new KBObjectReference(this.BasedOn.ObjKey);
					// Example: an attribute named CustomerId and a generated variable name V give
					// the line "&V = CustomerId".
					variablesStringBuilder.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("Variable"), baseKBObject.GetName(this.FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (this.LoadFromDataProvider)
				{
					// Example: variable name V and a data provider item variable named Item give
					// "&V = &Item.V", so the item member must share the variable's name.
					variablesStringBuilder.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
			}

			return variablesStringBuilder.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19986;
		}

		string IGridVariableNode.InternalName
		{
			// Exposes the node's InternalName through IGridVariableNode.
			get { return this.InternalName; }
		}
	}
}
