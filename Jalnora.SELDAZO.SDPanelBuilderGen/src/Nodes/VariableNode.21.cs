/*
 * Turns one variable in a SD panel designer into layout XML, a form variable and grid load code.
 * GetLayout copies the "FieldDefinitionTable" template from the layout root and fills the copy
 * from the node's properties. It removes the side text and image cells that are not used and trims
 * the column styles to match. GetVariables declares the variable from the BasedOn domain or
 * attribute. InitializeGridVariable emits the assignment that fills it in a grid row. Defaults and
 * property visibility depend on the parent node: an AttributesNode, a grid node or neither.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using IVariable = Jalnora.SELDAZO.ObjectDesigner.Interop.IVariable;

using LanviRa.Resources;
using Artech.Common;

using System.ComponentModel;
using Artech.Common.Helpers.Language;
using System.Collections;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.Services.ObjectDesigner;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Common.Exceptions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef and VariableDef ids ("FieldContainer", "LeftText", "Variable", "RightText",
	/// "DescriptiveImage") are the ids that GetControlNameFromId and GetVariableNameFromId are
	/// called with below.
	/// </summary>
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVar", typeof(LanviRa.Resources.Icons))]
	[ControlDef("FieldContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Trackable, "FieldContainer_{InternalName}", false)]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[VariableDef("Variable", VariableVisibilityType_Enum.Trackable, "{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Trackable, "LeftText_{InternalName}", false)]
	[ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Trackable, "Var_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Trackable, "RightText_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Trackable, "DescriptiveImage_{InternalName}", false)]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		#region Public Properties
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
				// An explicit InternalName wins; the base caption is used only while the name is
				// empty.
				if (!string.IsNullOrEmpty(this.InternalName))
				{
					return this.InternalName;
				}
				return base.InternalCaption;
			}
		}

		public override string CandidateInternalName
		{
			get
			{
				// An explicit candidate name goes to the base. Without one, a node based on an
				// attribute proposes the attribute's own name, looked up by key in the model. A
				// domain-based node falls through to the base.
				if (string.IsNullOrEmpty(_candidateInternalName))
				{
					if ((this.BasedOn != null) && (this.BasedOn.BasedOn == BasedOnType.Attribute))
					{
						return KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey).Name;
					}
				}
				return base.CandidateInternalName;
			}
		}
		#endregion

		#region Node properties
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return this.GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { this.SetPropertyValue("BasedOn", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		[DefaultValue(true)]
		public bool LoadFromAttribute
		{
			get { return this.GetPropertyValue<bool>("LoadFromAttribute"); }
			set { this.SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public bool LoadFromDataProvider
		{
			get { return this.GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { this.SetPropertyValue("LoadFromDataProvider", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return this.GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return this.GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { this.SetPropertyValue("DescriptiveImage", value); }
		}

		// Layout properties
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return this.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { this.SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return this.GetPropertyValue<bool>("Visible"); }
			set { this.SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return this.GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Readonly
		{
			get { return this.GetPropertyValue<bool>("Readonly"); }
			set { this.SetPropertyValue("Readonly", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Enabled
		{
			get { return this.GetPropertyValue<bool>("Enabled"); }
			set { this.SetPropertyValue("Enabled", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		[Category("Form")]
		public string InviteMessage
		{
			get { return this.GetPropertyValue<string>("InviteMessage"); }
			set { this.SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string LeftText
		{
			get { return this.GetPropertyValue<string>("LeftText"); }
			set { this.SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string RightText
		{
			get { return this.GetPropertyValue<string>("RightText"); }
			set { this.SetPropertyValue("RightText", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Appearance")]
		public ClassType Class
		{
			get { return this.GetPropertyValue<ClassType>("Class"); }
			set { this.SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { this.SetPropertyValue("InvisibleMode", value); }
		}
		#endregion

		#region INodeIsVisibleProperty Members
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Null when the node is not inside a grid, which hides both load options.
			BaseGridNode parent = base.GetParent<BaseGridNode>();
			if (propertyName == "LoadFromAttribute")
			{
				// BasedOn is read from the property bag rather than from this node, so visibility
				// follows the value being edited.
				BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
				if ((basedOn != null) && (basedOn.BasedOn == BasedOnType.Attribute))
				{
					if (parent != null)
					{
						// Loading from the attribute is offered only for attribute-based variables
						// in a grid with no data provider, so at most one of the two load options
						// is visible at a time.
						return parent.DataProvider == null;
					}
				}
				return false;
			}
			else if (propertyName == "LoadFromDataProvider")
			{
				if (parent != null)
				{
					return parent.DataProvider != null;
				}
				return false;
			}
			else if (propertyName == "InviteMessage")
			{
				// Hidden when the layout is InviteMessage, because GetInviteMessage then uses
				// Description as the invite text.
				return (this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage);
			}
			return true;
		}
		#endregion

		#region INodeGetDefaultValue Members

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The boolean result tells the caller whether a default was supplied; value is only
			// meaningful when it is true.
			value = null;
			if (propertyName == "Class")
			{
				// Outside an AttributesNode no class default is supplied. The same happens when
				// the parent's DefaultAttributeClass is null.
				if (this.Parent is AttributesNode)
				{
					value = (this.Parent as AttributesNode).DefaultAttributeClass;
				}
				return value != null;
			}
			else if (propertyName == "Enabled")
			{
				if (this.Parent is AttributesNode)
				{
					value = (this.Parent as AttributesNode).GetDefaultAttributeEnabledValue();
				}
				else
				{
					// Nodes outside an AttributesNode default to enabled.
					value = true;
				}

				return true;
			}
			else if (propertyName == "Readonly")
			{
				if (this.Parent is AttributesNode)
				{
					value = (this.Parent as AttributesNode).GetDefaultAttributeReadonlyValue();
				}
				else
				{
					// Readonly defaults to true only when the grandparent is a grid node, e.g. a
					// variable in an attributes group inside a grid.
					value = (this.Parent.Parent != null) && (this.Parent.Parent is BaseGridNode);
				}
				return true;
			}
			else if (propertyName == "DescriptionLayout")
			{
				// Found with GetParent rather than by checking the direct parent as the cases
				// above do.
				AttributesNode attributes = base.GetParent<AttributesNode>();
				if (attributes != null)
				{
					value = attributes.DescriptionsLayout;
				}

				return value != null;
			}
			else if (propertyName == "Description")
			{
				BasedOnReference obj = properties.GetPropertyValue<BasedOnReference>("BasedOn");
				if (obj == null)
				{
					// Without a BasedOn reference the description defaults to an empty string, not
					// to "no default".
					value = "";
					return true;
				}

				if (obj.BasedOn == BasedOnType.Attribute)
				{
					// This is a direct cast, so the key is expected to resolve to an Attribute;
					// its contextual title becomes the label.
					Jalnora.Genexus.Common.Objects.Attribute attribute = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, obj.ObjKey);
					value = attribute.ContextualTitleProperty;
					return true;
				}
				else if (obj.BasedOn == BasedOnType.Domain)
				{
					// For a domain, the InternalName is passed through Pluralizer.ToSingular, then
					// a space is inserted before each uppercase letter that follows a lowercase
					// one. For example a singular "CustomerName" gives "Customer Name".
					value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
					return true;
				}

				value = null;
				return false;
			}

			value = null;
			return false;
		}

		#endregion

		#region ISDLayoutGenerator Members
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The template table must be in the layout root; without it layout generation fails
			// with an exception.
			XmlNode table = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (table == null)
			{
				throw new SDPanelDesignerException(String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}

			// ImportNode makes a deep copy in a new document, so the edits below never touch
			// layoutRoot. Each call starts from the unmodified template.
			XmlNode layoutNode = new XmlDocument().ImportNode(table, true);
			this.UpdateSideTextContent(layoutNode, "LeftText", this.LeftText, this.GetControlNameFromId("LeftText"));
			this.UpdateSideTextContent(layoutNode, "RightText", this.RightText, this.GetControlNameFromId("RightText"));
			this.UpdateFieldContent(layoutNode);
			this.UpdateDescriptiveImage(layoutNode);
			// Columns are trimmed after the cells are removed. The column choice reads the same
			// LeftText, RightText and image properties that decided the removals.
			this.UpdateColumnsProperty(layoutNode);
			// The container name is set last, on the table element itself.
			SDLayoutHelper.SetProperty(layoutNode, "controlName", this.GetControlNameFromId("FieldContainer"));

			return layoutNode.OuterXml;
		}
		#endregion

		#region Update Layout XML

		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] == null)
			{
				return;
			}

			// The style entries are read by position: 0 image, 1 left text, 2 field, 3 right text.
			// Only the field column is always kept. For example, with no image on any sibling, a
			// left text and no right text, the four entries become two: entry 1 and entry 2.
			string[] columns = tableNode.Attributes["columnsStyle"].Value.Split(new char[] { ';' });
			List<string> newColumns = new List<string>();
			// The image column is kept if any sibling has an image, even when this node has none,
			// so fields under one parent keep the same column layout.
			if (AnySiblingContainsImage())
			{
				newColumns.Add(columns[0]);
			}
			if (!String.IsNullOrEmpty(this.LeftText))
			{
				newColumns.Add(columns[1]);
			}
			newColumns.Add(columns[2]);
			if (!String.IsNullOrEmpty(this.RightText))
			{
				newColumns.Add(columns[3]);
			}

			string columnsStyle = String.Join(";", newColumns.ToArray());
			tableNode.Attributes["columnsStyle"].Value = columnsStyle;
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode descriptiveImageBox = tableNode.SelectSingleNode(String.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			// With an image set, the template must contain the placeholder image, which is renamed
			// and pointed at the image.
			if (DescriptiveImage != null)
			{
				if (descriptiveImageBox == null)
				{
					throw new SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}

				SDLayoutHelper.SetProperty(descriptiveImageBox, "image", this.DescriptiveImage);
				SDLayoutHelper.SetProperty(descriptiveImageBox, "controlName", this.GetControlNameFromId("DescriptiveImage"));
			}
			else
			{
				if (descriptiveImageBox != null)
				{
					XmlNode parent = descriptiveImageBox.ParentNode;
					// Without an image, the placeholder is removed. Its containing element goes
					// too, unless some sibling still has an image. AnySiblingContainsImage also
					// counts this node, but its DescriptiveImage is null here.
					parent.RemoveChild(descriptiveImageBox);
					if (!AnySiblingContainsImage())
					{
						parent.ParentNode.RemoveChild(parent);
					}
				}
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Scans every child of the parent, this node included, that exposes a descriptive
			// image.
			return this.Parent.Children.Where(node => node is IDescriptiveImageNode).Any(node => (node as IDescriptiveImageNode).DescriptiveImage != null);
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			// The properties are collected first and written to the data element in one pass at
			// the end. Control info from a ControlInfoNode child is added before the node's own
			// values, so keys set afterwards use the node's values.
			Dictionary<string, object> fieldContainerProperties = new Dictionary<string, object>();
			this.AddControlInfoToProperties(fieldContainerProperties);
			// The "&" prefix marks the value as a variable reference in the layout.
			SDLayoutHelper.SetProperty(ref fieldContainerProperties, "attribute", "&" + this.GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref fieldContainerProperties, "labelPosition", this.GetLabelPosition());
			SDLayoutHelper.SetProperty(ref fieldContainerProperties, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref fieldContainerProperties, "readonly", this.Readonly);
			// Class is written only when set, so the template's class stays otherwise.
			if (this.Class != null)
			{
				SDLayoutHelper.SetProperty(ref fieldContainerProperties, "class", this.Class);
			}
			SDLayoutHelper.SetProperty(ref fieldContainerProperties, "visible", this.Visible);
			SDLayoutHelper.SetProperty(ref fieldContainerProperties, "invisibleMode", this.InvisibleMode);
			SDLayoutHelper.SetProperty(ref fieldContainerProperties, "enabled", this.Enabled);
			SDLayoutHelper.SetProperty(ref fieldContainerProperties, "inviteMessage", this.GetInviteMessage());

			// The template's data element is located by its placeholder attribute "&Variable". It
			// is overwritten with the real variable name by the loop below.
			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (dataNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			foreach (KeyValuePair<string, object> pair in fieldContainerProperties)
			{
				SDLayoutHelper.SetProperty(dataNode, pair.Key, pair.Value);
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode ctrlInfoNode = base.GetChildByType<ControlInfoNode>();
			if (ctrlInfoNode != null)
			{
				ctrlInfoNode.SetControlInfoProperties(props);
			}
		}

		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			// update textblock
			XmlNode textBlock = tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			// Empty text removes the textblock together with its containing element, so no empty
			// cell stays in the layout. A template without that textblock is left as is.
			if (String.IsNullOrEmpty(content))
			{
				if (textBlock != null)
				{
					XmlNode parentNode = textBlock.ParentNode;
					// RightText or LeftText -> delete textblock from layout
					parentNode.RemoveChild(textBlock);
					parentNode.ParentNode.RemoveChild(parentNode);
				}
			}
			else
			{
				// Non-empty text requires the textblock in the template; its caption and control
				// name are then replaced.
				if (textBlock == null)
				{
					throw new SDPanelDesignerException(String.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));               
				}
				SDLayoutHelper.SetProperty(textBlock, "caption", content);
				SDLayoutHelper.SetProperty(textBlock, "controlName", controlName);
			}
		}
		#endregion

		#region Helpers
		private string GetInviteMessage()
		{
			// With the InviteMessage layout, the description itself becomes the invite message and
			// the separate InviteMessage property is ignored.
			return this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? this.Description : this.InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
        {
            // InviteMessage and None both yield no label, because the description is then shown as
            // the invite text or not at all. Any other layout value throws with the node's name.
            switch (this.DescriptionLayout)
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
                    throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
            }
        }

		public override int GetHelpPageId()
		{
			return 19986;
		}
		#endregion

		#region IVariablesGenerator Members
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Every variable built here is based on either a domain or an attribute; any BasedOn
			// type other than Domain takes the attribute branch.
			Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varPart);
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
			{
				// The "as" cast leaves DomainBasedOn null if the key resolves to another object
				// type.
				var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			}
			else
			{
				var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			// Yields exactly one variable, under the same "Variable" id used by the layout and the
			// grid code.
			yield return new FormVariable(var, "Variable");
		}
		#endregion

		#region IGridSourceGenerator Members

		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			// An empty string is returned when no case applies, e.g. a domain-based variable in a
			// base table grid.
			StringBuilder source = new StringBuilder();

			if (GridType == GridType_Enum.BaseTableGrid)
			{
				// In a base table grid, an attribute-based variable with LoadFromAttribute gets
				// the attribute's value. If the variable resolves to "Price" and the attribute is
				// named "ProductPrice", the line is "&Price = ProductPrice".
				if (this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
				{
					KBObjectReference basedOn = new KBObjectReference(this.BasedOn.ObjKey);
					source.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("Variable"), basedOn.GetName(this.FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
			{
				// In a data provider grid the variable is copied from the same-named member of the
				// grid's data provider item. If the item variable resolves to "Item", the line is
				// "&Price = &Item.Price".
				source.AppendLine(String.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}

			return source.ToString();
		}
		#endregion

		#region IGridVariableNode Members
		string IGridVariableNode.InternalName
		{
			// Explicit implementation that forwards to the node's own InternalName.
			get { return this.InternalName; }
		}
		#endregion
	}
}
