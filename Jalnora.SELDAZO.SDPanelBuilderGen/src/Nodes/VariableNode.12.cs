/*
 * Models one panel variable bound to an attribute or a domain and turns it into three outputs: a
 * layout fragment, a variable definition, and a line of code that loads the variable in a grid.
 * Property values live in the node's property bag through GetPropertyValue and SetPropertyValue.
 * The designer calls IsVisibleProperty and GetDefaultValue to hide properties and fill in
 * defaults, based on BasedOn and on the parent node (AttributesNode or BaseGridNode). GetLayout
 * copies the "FieldDefinitionTable" template into a new document. It then fills or prunes the side
 * texts, the data control, the descriptive image and the column styles, and returns the table's
 * markup. GetVariables and InitializeGridVariable use BasedOn to type and load the variable named
 * "Variable".
 */
using Artech.Architecture.BL.Framework;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Composite;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Sections;
using Jalnora.SELDAZO.SDPanelBuilderGen.Services;
using Jalnora.SELDAZO.Utils;
using Jalnora.SELDAZO.Utils.IntegratedSecurity;
using Artech.Packages.Patterns;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using SELDAZOObjectDesigner = Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Variable Node for SDPanel Form - It represents an SDPanel Variable
	/// Based on:
	///     - GX Attribute
	///     - GX Domain
	/// </summary>

	[SELDAZOObjectDesigner.Generator.ControlDef("LeftText", SELDAZOObjectDesigner.Generator.ControlType_Enum.TextBlock, SELDAZOObjectDesigner.Generator.ControlVisibilityType_Enum.Visible, "LeftText_{InternalName}", false)]
	[SELDAZOObjectDesigner.Generator.ControlDef("RightText", SELDAZOObjectDesigner.Generator.ControlType_Enum.TextBlock, SELDAZOObjectDesigner.Generator.ControlVisibilityType_Enum.Visible, "RightText_{InternalName}", false)]
	[SELDAZOObjectDesigner.Generator.ControlDef("FieldContainer", SELDAZOObjectDesigner.Generator.ControlType_Enum.Table, SELDAZOObjectDesigner.Generator.ControlVisibilityType_Enum.Visible, "FieldContainer_{InternalName}", false)]
	[SELDAZOObjectDesigner.Generator.ControlDef("DescriptiveImage", SELDAZOObjectDesigner.Generator.ControlType_Enum.Image, SELDAZOObjectDesigner.Generator.ControlVisibilityType_Enum.Visible, "DescriptiveImage_{InternalName}", false)]
	[SELDAZOObjectDesigner.Generator.VariableDef("Variable", SELDAZOObjectDesigner.Generator.VariableVisibilityType_Enum.Visible, "{InternalName}", true)]
	[SELDAZOObjectDesigner.Generator.ControlDef("Variable", SELDAZOObjectDesigner.Generator.ControlType_Enum.Data, SELDAZOObjectDesigner.Generator.ControlVisibilityType_Enum.Visible, "Var_{InternalName}", false)]
	[SELDAZOObjectDesigner.Interop.NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[SELDAZOObjectDesigner.Generator.IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
	[SELDAZOObjectDesigner.Generator.IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVar", typeof(LanviRa.Resources.Icons))]
	[SELDAZOObjectDesigner.Generator.IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, INoSkip, ISDLayoutGenerator, IGridVariableNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			// The icon depends only on the Visible and NoSkip flags; the first and last arguments
			// are always passed as false.
			get { return IconHelper.GetIconNameFromProperties(false, this.Visible, this.NoSkip, false); }
		}

		public override string InternalCaption
		{
			// Falls back to the base caption until an internal name has been assigned.
			get { return String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
		}

		public override string CandidateInternalName
		{
			get
			{
				// A candidate name that was set explicitly takes priority over one derived from
				// BasedOn.
				if (!String.IsNullOrEmpty(_candidateInternalName))
					return base.CandidateInternalName;

				if (this.BasedOn == null)
					return base.CandidateInternalName;

				switch (this.BasedOn.BasedOn)
				{
					// Only attribute-based variables propose a name of their own, the attribute's
					// name. Domain-based and unbound nodes use the base candidate.
					case BasedOnType.Attribute:
						return KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey).Name;
					default:
						return base.CandidateInternalName;
				}
			}
		}

		// The attribute or domain that types the variable. GetVariables and InitializeGridVariable
		// read its BasedOn kind directly, so they depend on this being set.
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		// Its visibility is re-resolved when the parent or BasedOn changes. IsVisibleProperty
		// shows it only for attribute-based variables in a grid without a data provider, and
		// InitializeGridVariable reads it for data grids.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		[DefaultValue(true)]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		// Shown only inside a grid that has a data provider; InitializeGridVariable reads it for
		// data-provider grids.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		// The default is recomputed when InternalName, the parent or BasedOn changes. The value
		// becomes the label caption, and it also becomes the invite text when DescriptionLayout is
		// InviteMessage.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		// When this is null, GetLayout removes the image control from the template, and also
		// removes its cell unless a sibling still has an image.
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[NodePropertyDefinition]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

		// Defaults to the DescriptionsLayout of an AttributesNode found by GetParent.
		// GetLabelPosition and GetInviteMessage both branch on it.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver((string)null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		[DefaultValue(true)]
		[Category("Form")]
		[NodePropertyDefinition]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		// Readonly and Enabled get their defaults again when nodes are added or removed, because
		// the defaults depend on the parent type.
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Enabled
		{
			get { return GetPropertyValue<bool>("Enabled"); }
			set { SetPropertyValue("Enabled", value); }
		}

		// Hidden when DescriptionLayout is InviteMessage, because the Description is then used as
		// the invite text instead.
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}


		// When empty, the textblock and its cell are removed from the layout and its column is
		// dropped from columnsStyle; RightText behaves the same way.
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		// Defaults to the parent AttributesNode's DefaultAttributeClass and is written to the
		// layout only when it is non-null.
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Class
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("Class"); }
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

		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// The grid is looked up in the node tree, while BasedOn comes from the bag passed in,
			// so a pending BasedOn value is taken into account.
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();

			if (propertyName == "LoadFromAttribute")
			{
				BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
				// For example, an attribute-based variable in a grid with no data provider shows
				// LoadFromAttribute and hides LoadFromDataProvider, and a grid with a data
				// provider does the reverse. Outside any grid, both are hidden.
				return basedOn != null && basedOn.BasedOn == BasedOnType.Attribute && gridNode != null && gridNode.DataProvider == null;
			}

			if (propertyName == "LoadFromDataProvider")
			{
				return gridNode != null && gridNode.DataProvider != null;
			}
			if (propertyName == "InviteMessage")
			{
				return this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}
			// Any property not handled above stays visible.
			return true;
		}

		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			// A return of true means value holds a default; false means no default is supplied.
			value = null;
			if (propertyName == "Description")
			{
				BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
				// With no BasedOn yet, the description defaults to an empty string rather than
				// having no default.
				if (basedOn == null)
				{
					value = "";
					return true;
				}
				if (basedOn.BasedOn == BasedOnType.Attribute)
				{
					Jalnora.Genexus.Common.Objects.Attribute attr = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
					// An attribute-based variable takes the attribute's contextual title as its
					// description.
					value = attr.ContextualTitleProperty;
					return true;
				}
				if (basedOn.BasedOn == BasedOnType.Domain)
				{
					// A domain-based variable derives its description from its own name:
					// singularize it, then insert a space at each lowercase-to-uppercase boundary.
					// For example, if the pluralizer yields "CustomerName", the regex produces
					// "Customer Name".
					value = Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
					return true;
				}
				// Any other BasedOn kind gets no description default.
				value = null;
				return false;
			}
			if (propertyName == "Class")
			{
				// Only a direct AttributesNode parent supplies a class; otherwise value stays null
				// and false is returned.
				if (this.Parent is AttributesNode)
				{
					value = (this.Parent as AttributesNode).DefaultAttributeClass;
				}
				return value != null;
			}
			if (propertyName == "Enabled")
			{
				if (this.Parent is AttributesNode)
				{
					value = (this.Parent as AttributesNode).GetDefaultAttributeEnabledValue();
				}
				else
				{
					// Outside an AttributesNode, Enabled defaults to true.
					value = true;
				}
				return true;
			}
			if (propertyName == "Readonly")
			{
				if (this.Parent is AttributesNode)
				{
					value = (this.Parent as AttributesNode).GetDefaultAttributeReadonlyValue();
				}
				else
				{
					// Outside an AttributesNode, Readonly defaults to true only when the direct
					// parent is a grid, and to false otherwise, including when there is no parent.
					value = this.Parent != null && this.Parent is BaseGridNode;
				}
				return true;
			}
			if (propertyName == "DescriptionLayout")
			{
				// Uses GetParent<AttributesNode>() rather than the direct-parent type test used
				// for Class, Enabled and Readonly.
				AttributesNode parent = this.GetParent<AttributesNode>();
				if (parent != null)
				{
					value = parent.DescriptionsLayout;
				}
				return value != null;
			}

			value = null;
			return false;
		}

		#region Layout Generation

		public string GetLayout(SELDAZOObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
			// The template table is matched by its controlName anywhere under layoutRoot, and a
			// missing template is reported as a designer exception.
			XmlNode originalTable = layoutRoot.SelectSingleNode(String.Format(@".//table[@controlName=""{0}""]", "FieldDefinitionTable"));

			if (originalTable == null)
			{
				throw new SDPanelDesignerException(String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}

			XmlDocument doc = new XmlDocument();
			// ImportNode deep-copies the template into a separate document, so the removals and
			// renames below never alter layoutRoot, and the same template can serve every variable
			// node.
			XmlNode tableNode = doc.ImportNode(originalTable, true);

			// Each side text is either filled in and renamed, or removed together with its cell,
			// depending on whether LeftText and RightText are empty.
			UpdateSideTextContent(tableNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(tableNode, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(tableNode);
			UpdateDescriptiveImage(tableNode);
			// Trims columnsStyle using the same conditions that decided which cells were kept
			// above, so the column count matches the remaining cells.
			UpdateColumnsProperty(tableNode);
			// Renames the table to this instance's name for the "FieldContainer" control, which
			// the class attributes declare as "FieldContainer_{InternalName}".
			Helpers.SDLayoutHelper.SetProperty(tableNode, "controlName", GetControlNameFromId("FieldContainer"));

			// Returns only the table's markup, not a whole document.
			return tableNode.OuterXml;
		}

		/// <summary>
		/// Takes care of setting the columnsStyle="" property if necessary.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			// Positions in the template's columnsStyle list: image, left text, field and right
			// text, in that order.
			const int DESCRIPTIVIEIMAGE = 0x00;
			const int LEFTTEXT = 0x01;
			const int FIELDCONTAINER = 0x02;
			const int RIGHTTEXT = 0x03;

			//def to use the platform default: do not set columns
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			// The template must list at least four semicolon-separated styles, or the index
			// lookups below throw.
			string[] columsArray = tableNode.Attributes["columnsStyle"].Value.Split(';');

			List<string> columns = new List<string>();

			// The image column is kept when any child of the parent has a descriptive image,
			// matching the rule UpdateDescriptiveImage uses to keep the image cell.
			if (AnySiblingContainsImage())
			{
				columns.Add(columsArray[DESCRIPTIVIEIMAGE]);
			}

			if (!String.IsNullOrEmpty(this.LeftText))
			{
				columns.Add(columsArray[LEFTTEXT]);
			}

			// The field column is always kept. For example, "10%;20%;50%;20%" with a left text, no
			// right text and no images becomes "20%;50%".
			columns.Add(columsArray[FIELDCONTAINER]);

			if (!String.IsNullOrEmpty(this.RightText))
			{
				columns.Add(columsArray[RIGHTTEXT]);
			}

			// Writes the reduced list back with the same separator.
			tableNode.Attributes["columnsStyle"].Value = String.Join(";", columns.ToArray());
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode node = tableNode.SelectSingleNode(String.Format(@".//image[@controlName=""{0}""]", "DescriptiveImage"));

			if (DescriptiveImage != null)
			{
				// A configured image requires the template to contain the "DescriptiveImage"
				// control.
				if (node == null)
				{
					throw new SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}

				Helpers.SDLayoutHelper.SetProperty(node, "image", this.DescriptiveImage);
				Helpers.SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else if (node != null)
			{
				XmlNode parent = node.ParentNode;
				// Without an image, the control is removed. Its cell stays when a sibling has an
				// image, so this variable keeps the image column.
				parent.RemoveChild(node);

				//Remove the imageTD if there's not another control with image
				if (!this.AnySiblingContainsImage())
				{
					// The cell is removed from its own parent, which is the row that holds it.
					parent.ParentNode.RemoveChild(parent);
				}
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Reads the parent's children, so the node must be attached to a parent. Every child
			// that implements IDescriptiveImageNode and has a non-null image counts, including
			// this node.
			return this.Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		/// <summary>
		/// This Variable represents a Visual Variable, so it generates/modifies
		/// the layout XML.
		/// </summary>
		/// <param name="tableNode">XmlNode this class can access and modify (Table)</param>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();

			// Properties from an optional ControlInfoNode child are collected first, into the same
			// dictionary the settings below are added to.
			AddControlInfoToProperties(props);

			// Binds the data control to this node's generated variable name, with the "&" prefix
			// that marks a variable.
			Helpers.SDLayoutHelper.SetProperty(ref props, "attribute", "&" + this.GetVariableNameFromId("Variable"));
			Helpers.SDLayoutHelper.SetProperty(ref props, "labelPosition", this.GetLabelPosition());
			Helpers.SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			Helpers.SDLayoutHelper.SetProperty(ref props, "readonly", this.Readonly);

			if (this.Class != null)
			{
				Helpers.SDLayoutHelper.SetProperty(ref props, "class", this.Class);
			}

			Helpers.SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
			Helpers.SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
			Helpers.SDLayoutHelper.SetProperty(ref props, "enabled", this.Enabled);
			Helpers.SDLayoutHelper.SetProperty(ref props, "inviteMessage", this.GetInviteMessage());

			// The template's data control is found by its placeholder attribute value "&Variable".
			// The loop below then overwrites that attribute with the real variable name.
			XmlNode dataNode = tableNode.SelectSingleNode(@".//data[@attribute=""&Variable""]");

			if (dataNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			foreach (var p in props)
			{
				// Each collected property is written onto the data control in turn.
				SDLayoutHelper.SetProperty(dataNode, p.Key, p.Value);
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// The ControlInfoNode child is optional; without it no extra properties are added.
			ControlInfoNode info = base.GetChildByType<ControlInfoNode>();

			if (info != null)
			{
				info.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// Sets the caption of a side text, or removes its cell when there is no text.
		/// </summary>
		/// <param name="tableNode">FieldContainer node running from layout's root node based</param>
		/// <param name="textblockControlName">Control name of the textblock in the layout</param>
		/// <param name="content">Text to show</param>
		/// <param name="controlName">Instance name for the textblock</param>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			// The template's textblock is named by the plain id, such as "LeftText", and the
			// control name passed in is the instance name given to it.
			XmlNode textBlockNode = tableNode.SelectSingleNode(String.Format(@".//textblock[@controlName=""{0}""]", textblockControlName));

			if (!String.IsNullOrEmpty(content))
			{
				// Non-empty text requires the textblock to exist in the template.
				if (textBlockNode == null)
				{
					throw new SDPanelDesignerException(String.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}

				SDLayoutHelper.SetProperty(textBlockNode, "caption", content);
				SDLayoutHelper.SetProperty(textBlockNode, "controlName", controlName);
			}
			else if (textBlockNode != null)
			{
				XmlNode parent = textBlockNode.ParentNode;
				parent.RemoveChild(textBlockNode);
				// The textblock's parent cell is removed as well, so no empty cell remains in the
				// row.
				parent.ParentNode.RemoveChild(parent);
			}
		}

		private string GetInviteMessage()
		{

			// In InviteMessage layout the description is shown as the invite text; in any other
			// layout the InviteMessage property is used, which may be empty.
			return this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage ? this.InviteMessage : this.Description;
		}


		private LabelPositionEnum GetLabelPosition()
		{
			switch (this.DescriptionLayout)
			{
				case DescriptionLayoutEnum.InviteMessage:
				case DescriptionLayoutEnum.None:
					// InviteMessage and None both suppress the label; in InviteMessage layout the
					// description appears inside the field instead.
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
					// Any layout value not listed here stops generation with a message naming the
					// value and the node.
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
			}
		}
		#endregion Layout Generation

		#region IVariablesGenerator Interface

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Produces a single variable that is bound to the variables part passed in.
			Jalnora.Genexus.Common.Variable varr = new Jalnora.Genexus.Common.Variable(varPart);

			// Only Domain is handled separately; every other BasedOn kind is treated as an
			// attribute. The "as" casts give null when the key resolves to an object of another
			// type.
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
			{
				varr.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			}
			else
			{
				varr.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}

			// The id "Variable" matches the VariableDef declared on the class, so
			// GetVariableNameFromId("Variable") refers to this variable.
			yield return new FormVariable(varr, "Variable");
		}

		#endregion IVariablesGenerator Interface

		#region Help

		/// <summary>
		/// Returns the help subject ID pointing into the proper help page
		/// </summary>
		/// <returns>Help page subject ID</returns>
		public override int GetHelpPageId()
		{
			return 19986;
		}

		#endregion Help

		#region IGridVariableNode Implementation

		// Forwards the interface member to the node's own InternalName.
		string IGridVariableNode.InternalName => this.InternalName;

		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder sb = new StringBuilder();

			// Returns at most one assignment line, or an empty string when the grid type or the
			// load flags call for none.
			if (GridType == GridType_Enum.DataGrid)
			{
				if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
				{
					KBObjectReference obj = new KBObjectReference(BasedOn.ObjKey);
					// For an attribute-based variable named CustomerName, this emits
					// "&CustomerName = CustomerName", loading the variable from the attribute for
					// each row.
					sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("Variable"), obj.GetName(this.FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				// The same name fills both placeholders, so the data provider's item must have a
				// member with the variable's name. For example, with an item variable named Item
				// this emits "&CustomerName = &Item.CustomerName".
				sb.AppendLine(string.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			return sb.ToString();
		}

		#endregion IGridVariableNode Implementation
	}
}
