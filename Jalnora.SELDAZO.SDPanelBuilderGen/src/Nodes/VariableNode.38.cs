/*
 * Models one variable on a panel in the form designer. The node keeps its form settings in a
 * property bag and picks defaults and property visibility from its parent (an attributes node or a
 * grid) and from what the variable is based on. It declares the backing variable, writes the code
 * that fills it inside a grid, and renders its layout as XML. GetLayout deep-copies the
 * FieldDefinitionTable template and then edits the copy in order: it fills or removes the side
 * texts, writes the data cell's properties, sets or removes the descriptive image, and rebuilds
 * columnsStyle so it lists only the cells that remain. Image handling looks at the sibling nodes
 * so that fields under the same parent keep the same columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Language;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Udm.Framework;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared here ("Variable", "FieldContainer", "LeftText", "RightText",
	/// "DescriptiveImage") are the ones passed to GetVariableNameFromId and GetControlNameFromId
	/// below.
	/// </summary>
	[VariableDef("Variable", VariableVisibilityType_Enum.Any, "{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Any, "Var_{InternalName}", false)]
	[ControlDef("FieldContainer", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Any, "FieldContainer_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Any, "LeftText_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Any, "RightText_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Any, "DescriptiveImage_{InternalName}", false)]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(LanviRa.Resources.Icons))]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true,
		ImageProperties = "NoSkip:Visible:Required", CaptionProperties = "InternalName",
		InternalNameDescription = "Name")]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			// The icon depends only on Visible and NoSkip; the other two flags are always passed
			// as false.
			get { return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false); }
		}

		public override string InternalCaption
		{
			get
			{
				// With no internal name yet, the base caption is shown instead of an empty string.
				return String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
			}
		}

		public override string CandidateInternalName
		{
			get
			{
				// When no candidate name has been set and the variable is based on an attribute,
				// the attribute's name is suggested. Domain-based variables fall through to the
				// base suggestion.
				if (String.IsNullOrEmpty(this._candidateInternalName) && this.BasedOn != null)
				{
					if (this.BasedOn.BasedOn == BasedOnType.Attribute)
						return KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey).Name;
				}

				return base.CandidateInternalName;
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			// Marked NotNull; GetVariables and InitializeGridVariable read BasedOn.BasedOn and
			// BasedOn.ObjKey with no null check.
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		public bool LoadFromAttribute
		{
			// Whether this is shown comes from IsVisibleProperty: only for an attribute-based
			// variable inside a grid that has no data provider.
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool LoadFromDataProvider
		{
			// Shown only inside a grid that has a data provider (see IsVisibleProperty), so within
			// a grid this and LoadFromAttribute are never visible together.
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			// The default comes from GetDefaultValue: the attribute's contextual title, or a
			// spaced-out singular form of InternalName for a domain.
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition()]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

		[BaseDesignerNodeDefaultValueResolver()]
		[NodePropertyDefinition()]
		[Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition()]
		[Category("Form")]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition()]
		[Category("Form")]
		public bool Enabled
		{
			get { return GetPropertyValue<bool>("Enabled"); }
			set { SetPropertyValue("Enabled", value); }
		}

		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[NodePropertyDefinition()]
		[Category("Form")]
		[DefaultValue("")]
		public string InviteMessage
		{
			// Hidden while DescriptionLayout is InviteMessage, because in that layout Description
			// is used as the invite text (see GetInviteMessage).
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[Category("Form")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[Category("Form")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}


		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Null when the node is not inside any grid; each grid-dependent branch below then
			// returns false.
			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
			if (propertyName == "LoadFromAttribute")
			{
				// BasedOn is read from the bag being edited, not through this node's BasedOn
				// property.
				BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");

				if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
				{
					if (parentGrid != null)
						return parentGrid.DataProvider == (KBObjectReference)null;
					else
						return false;
				}
				return false;
			}
			if (propertyName == "LoadFromDataProvider")
			{
				if (parentGrid != null)
					return parentGrid.DataProvider != (KBObjectReference)null;
				return false;
			}
			if (propertyName == "InviteMessage")
				return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;

			return true;
		}

		/// <summary>
		/// Returns true only when it supplied a default in value. Unknown property names and
		/// unresolvable cases return false with value null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Description")
			{
				BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
				if (basedOn == null)
				{
					value = "";
					return true;
				}
				if (basedOn.BasedOn == BasedOnType.Attribute)
				{
					// Attribute-based variables take the attribute's contextual title as their
					// label.
					Attribute attr = (Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
					value = attr.ContextualTitleProperty;
					return true;
				}
				else if (basedOn.BasedOn == BasedOnType.Domain)
				{
					// The regex inserts a space only between a lowercase letter and the next
					// uppercase one. If ToSingular yields "CustomerName", the result is "Customer
					// Name"; "HTTPCode" stays unchanged because no lowercase letter comes before
					// an uppercase one.
					value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
					return true;
				}
				value = null;
				return false;
			}
			else if (propertyName == "DescriptionLayout")
			{
				// GetParent looks for an AttributesNode ancestor, whereas Class, Enabled and
				// Readonly below check only the direct Parent.
				AttributesNode attributesNode = this.GetParent<AttributesNode>();
				if (attributesNode != null)
				{
					value = attributesNode.DescriptionsLayout;
					return true;
				}
				value = null;
				return false;
			}
			else if (propertyName == "Class")
			{
				if (this.Parent is AttributesNode)
				{
					AttributesNode attributesNode = Parent as AttributesNode;
					value = attributesNode.DefaultAttributeClass;
					// A parent with no default class gives no default, and the class is later left
					// out of the layout (UpdateFieldContent skips a null Class).
					return value != null;
				}
				value = null;
				return false;
			}
			else if (propertyName == "Enabled")
			{
				if (this.Parent is AttributesNode)
				{
					AttributesNode parentAtt = this.Parent as AttributesNode;
					value = parentAtt.GetDefaultAttributeEnabledValue();
				}
				else
					value = true;
				return true;
			}
			else if (propertyName == "Readonly")
			{
				if (this.Parent is AttributesNode)
				{
					AttributesNode parentAtt = this.Parent as AttributesNode;
					value = parentAtt.GetDefaultAttributeReadonlyValue();
				}
				else
					value = this.Parent is BaseGridNode;
				return true;
			}
			value = null;
			return false;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The template layout must contain a table named FieldDefinitionTable; otherwise an
			// SDPanelDesignerException is thrown.
			XmlNode fieldDefinitionTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (fieldDefinitionTable != null)
			{
				// ImportNode with deep=true copies the table into a new document, so the edits
				// below leave layoutRoot untouched and each call starts from the template again.
				XmlNode tableNode = new XmlDocument().ImportNode(fieldDefinitionTable, true);
				UpdateSideTextContent(tableNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
				UpdateSideTextContent(tableNode, "RightText", RightText, GetControlNameFromId("RightText"));
				UpdateFieldContent(tableNode);
				UpdateDescriptiveImage(tableNode);
				UpdateColumnsProperty(tableNode);
				// The container is renamed only after the inner cells have been found by their
				// template control names.
				SDLayoutHelper.SetProperty(tableNode, "controlName", GetControlNameFromId("FieldContainer"));
				return tableNode.OuterXml;
			}
			throw new SDPanelDesignerException(String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
		}

		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] == null)
				return;
			// Entries are read by position: 0 image, 1 left text, 2 field, 3 right text. Example:
			// "10%;20%;50%;20%" with no image anywhere among the siblings, an empty LeftText and a
			// RightText set gives "50%;20%". Index 2 is always read, so the attribute needs at
			// least three entries, and four whenever RightText is set.
			string[] columnswidth = tableNode.Attributes["columnsStyle"].Value.Split(new char[] { ';' });
			List<string> columnsProp = new List<string>();
			// The image column is kept whenever any sibling has an image, even if this node has
			// none, so fields under the same parent line up.
			if (AnySiblingContainsImage())
				columnsProp.Add(columnswidth[0]);
			if (!String.IsNullOrEmpty(LeftText))
				columnsProp.Add(columnswidth[1]);
			columnsProp.Add(columnswidth[2]);
			if (!String.IsNullOrEmpty(RightText))
				columnsProp.Add(columnswidth[3]);
			string columnsStyleValue = string.Join(";", columnsProp.ToArray());
			tableNode.Attributes["columnsStyle"].Value = columnsStyleValue;
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode img = tableNode.SelectSingleNode(String.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			if (DescriptiveImage == null)
			{
				if (img != null)
				{
					XmlNode imageCell = img.ParentNode;
					imageCell.RemoveChild(img);
					// The now-empty image cell is dropped only when no sibling has an image,
					// matching the column kept by UpdateColumnsProperty.
					if (!AnySiblingContainsImage())
						imageCell.ParentNode.RemoveChild(imageCell);
				}
			}
			else
			{
				if (img == null)
				{
					// A node with an image needs a DescriptiveImage image control in the template.
					throw new SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}
				SDLayoutHelper.SetProperty(img, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(img, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Parent must be non-null. The list includes this node itself if it is among
			// Parent.Children.
			return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			// Control info properties are collected first, before the field settings below are
			// added to the same dictionary.
			AddControlInfoToProperties(props);
			// The data cell refers to the generated variable, written with the '&' prefix.
			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", Readonly);
			if (Class != null)
				SDLayoutHelper.SetProperty(ref props, "class", Class);
			SDLayoutHelper.SetProperty(ref props, "visible", Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", Enabled);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());
			// The cell is found by its template value "&Variable"; the loop below then writes the
			// real variable name into that same attribute.
			XmlNode cell = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (cell == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}
			foreach (KeyValuePair<string, object> keyValue in props)
			{
				SDLayoutHelper.SetProperty(cell, keyValue.Key, keyValue.Value);
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode infoNode = GetChildByType<ControlInfoNode>();
			if (infoNode != null)
			{
				infoNode.SetControlInfoProperties(props);
			}
		}

		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textblockNode = tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			// Non-empty text requires the textblock in the template. Empty text removes both the
			// textblock and its enclosing cell, so no blank column is left.
			if (!String.IsNullOrEmpty(content))
			{
				if (textblockNode == null)
				{
					throw new SDPanelDesignerException(String.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}
				SDLayoutHelper.SetProperty(textblockNode, "caption", content);
				SDLayoutHelper.SetProperty(textblockNode, "controlName", controlName);
			}
			else
			{
				if (textblockNode != null)
				{
					XmlNode cellNode = textblockNode.ParentNode;
					cellNode.RemoveChild(textblockNode);
					// remove cell node
					cellNode.ParentNode.RemoveChild(cellNode);
				}
			}
		}

		private string GetInviteMessage()
		{
			// In the InviteMessage layout the description becomes the invite text; otherwise the
			// separate InviteMessage property is used.
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return Description;
			else
				return InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			switch (this.DescriptionLayout)
			{
				// No label is drawn in the InviteMessage layout, because the description already
				// appears as the invite text.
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
				// Any other layout value is reported together with the node's internal name.
				default:
					throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout,
						DescriptionLayout, InternalName));
			}
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable variable = new Variable(varPart);
			// Anything not based on a domain is treated as an attribute. The 'as' casts leave the
			// reference null if the object has a different type.
			if (BasedOn.BasedOn == BasedOnType.Domain)
			{
				variable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
			}
			else
			{
				variable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
			}
			// Exactly one variable is produced, under the id "Variable" that GetVariableNameFromId
			// resolves.
			yield return new FormVariable(variable, "Variable");
		}

		public string InitializeGridVariable(Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.GridType_Enum GridType, Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.BaseGridNode baseGridNode)
		{
			StringBuilder initCode = new StringBuilder();
			if (GridType == GridType_Enum.SdtGrid)
			{
				// In an SDT grid the variable is copied from its attribute. For example, a
				// variable named CustomerName based on attribute CustomerName gives "&CustomerName
				// = CustomerName".
				if (this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
				{
					KBObjectReference attributeReference = new KBObjectReference(this.BasedOn.ObjKey);
					initCode.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("Variable"), attributeReference.GetName(this.FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (this.LoadFromDataProvider)
					initCode.AppendLine(String.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			// Returns an empty string for other grid types, or when the relevant Load flag is off.
			return initCode.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19986;
		}

		string IGridVariableNode.InternalName
		{
			get
			{
				// Exposes the node's InternalName through the grid-variable interface.
				return InternalName;
			}
		}
	}
}
