/*
 * Defines the designer node for one form variable, with its settings stored through
 * GetPropertyValue and SetPropertyValue. IsVisibleProperty and GetDefaultValue decide which
 * settings the property grid shows and what defaults they take, based on BasedOn and on the
 * enclosing AttributesNode or BaseGridNode. GetLayout copies the "FieldDefinitionTable" template
 * out of the layout XML and edits the copy in this order: side texts, the data field, the
 * descriptive image, then the columnsStyle list, before renaming the table itself. GetVariables
 * declares the single backing variable from a domain or attribute, and InitializeGridVariable
 * writes the assignment line that loads it when the node sits in a grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SD;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Properties;

using LanviRa.Resources;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.UserControl;
using Artech.Common.Helpers.Language;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared here ("LeftText", "RightText", "Variable", "DescriptiveImage",
	/// "FieldContainer") are the ones the layout and grid code below passes to GetControlNameFromId
	/// and GetVariableNameFromId.
	/// </summary>
	[ControlDef("RightText", ControlType_Enum.PlatformDefault, ControlVisibilityType_Enum.Visible, "RightText_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.PlatformDefault, ControlVisibilityType_Enum.Visible, "LeftText_{InternalName}", false)]
	[VariableDef("Variable", VariableVisibilityType_Enum.Visible, "{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.PlatformDefault, ControlVisibilityType_Enum.Visible, "Var_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.PlatformDefault, ControlVisibilityType_Enum.Visible, "DescriptiveImage_{InternalName}", false)]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(LanviRa.Resources.Icons))]
	[ControlDef("FieldContainer", ControlType_Enum.PlatformDefault, ControlVisibilityType_Enum.Visible, "FieldContainer_{InternalName}", false)]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "NoSkip:Visible:Required")]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			get
			{
				// Only Visible and NoSkip affect the icon; the first and last flags are always
				// passed as false.
				return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false);
			}
		}

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption while the node has no InternalName yet.
				return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
			}
		}

		public override string CandidateInternalName
		{
			get
			{
				// An explicitly set candidate name takes priority over anything derived from
				// BasedOn.
				if (!string.IsNullOrEmpty(_candidateInternalName))
				{
					return base.CandidateInternalName;
				}

				if (BasedOn != null)
				{
					// Only attribute-based variables borrow a name, the attribute's own;
					// domain-based or unset BasedOn falls through to the base candidate.
					switch (BasedOn.BasedOn)
					{
						case BasedOnType.Attribute:
							return KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey).Name;
					}
				}
				return base.CandidateInternalName;
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange:BasedOn")]
		[DefaultValue(true)]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[DefaultValue(true)]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolverAttribute("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver]
		[Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Enabled
		{
			get { return GetPropertyValue<bool>("Enabled"); }
			set { SetPropertyValue("Enabled", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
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

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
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

		/// <summary>
		/// LoadFromDataProvider shows only inside a grid that has a DataProvider, and
		/// LoadFromAttribute only for attribute-based variables inside a grid without one, so the
		/// grid never shows both. Any other property name is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if(propertyName == "LoadFromDataProvider")
			{
				BaseGridNode parent = this.GetParent<BaseGridNode>();
				if (parent != null)
				{
					return parent.DataProvider != null;
				}
				else
				{
					return false;
				}
			}
			else if (propertyName == "LoadFromAttribute")
			{
				// Reads BasedOn from the property bag rather than from this node, so the value
				// being edited is the one checked.
				BasedOnReference value = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");

				if (value == null || value.BasedOn != BasedOnType.Attribute)
				{
					return false;
				}

				BaseGridNode parent = this.GetParent<BaseGridNode>();
				if(parent != null)
				{
					return parent.DataProvider == null;
				}

				return false;
			}
			else if(propertyName == "InviteMessage")
			{
				// With the InviteMessage layout, GetInviteMessage uses Description instead, so a
				// separate invite message would have no effect.
				return this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}

			return true;
		}

		/// <summary>
		/// Returns true only when a default was produced. The Description branches return directly;
		/// the other branches fall to the final check, so a null from a missing AttributesNode
		/// means no default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			if (propertyName == "Description")
			{
				BasedOnReference reference = properties.GetPropertyValue<BasedOnReference>("BasedOn");

				if (reference == null)
				{
					// With no BasedOn the description defaults to an empty string, not to "no
					// default".
					value = "";
					return true;
				}

				if (reference.BasedOn == BasedOnType.Attribute)
				{
					Jalnora.Genexus.Common.Objects.Attribute refAttribute = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, reference.ObjKey);
					value = refAttribute.ContextualTitleProperty;
					return true;
				}
				else if (reference.BasedOn == BasedOnType.Domain)
				{
					// Domain-based variables turn the singular of InternalName into words by
					// putting a space between a lowercase letter and the uppercase letter after
					// it; for example a singular "CustomerName" becomes "Customer Name".
					value = Regex.Replace(
						Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")),
						"([a-z])([A-Z])",
						"$1 $2");
					return true;
				}

				// Any other BasedOn kind leaves Description without a default.
				return false;
			}
			else if (propertyName == "Class")
			{
				value = (this.Parent as AttributesNode)?.DefaultAttributeClass;
			}
			else if (propertyName == "Enabled")
			{
				// Outside an AttributesNode, variables default to enabled.
				value = (this.Parent as AttributesNode)?.GetDefaultAttributeEnabledValue() ?? true;
			}
			else if (propertyName == "Readonly")
			{
				// Outside an AttributesNode, the default is read-only exactly when the grandparent
				// is a BaseGridNode.
				value = (this.Parent as AttributesNode)?.GetDefaultAttributeReadonlyValue() ?? (this.Parent.Parent is BaseGridNode);
			}
			else if (propertyName == "DescriptionLayout")
			{
				value = this.GetParent<AttributesNode>()?.DescriptionsLayout;
			}
			else
			{
				return false;
			}

			return value != null;
		}

		/// <summary>
		/// Throws SDPanelDesignerException when the layout has no table named
		/// "FieldDefinitionTable". The returned string is the edited copy's XML.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode sourceNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (sourceNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}

			// Importing into a new document deep-copies the template, so edits below never change
			// layoutRoot.
			XmlNode targetNode = new XmlDocument().ImportNode(sourceNode, true);

			UpdateSideTextContent(targetNode, "LeftText", this.LeftText, this.GetControlNameFromId("LeftText"));

			UpdateSideTextContent(targetNode, "RightText", this.RightText, this.GetControlNameFromId("RightText"));

			UpdateFieldContent(targetNode);

			UpdateDescriptiveImage(targetNode);

			UpdateColumnsProperty(targetNode);

			SDLayoutHelper.SetProperty(targetNode, "controlName", this.GetControlNameFromId("FieldContainer"));

			return targetNode.OuterXml;
		}

		/// <summary>
		/// Assumes columnsStyle holds at least four ';'-separated entries in the order image, left
		/// text, field, right text. For example "10%;20%;50%;20%", with no image on any sibling, an
		/// empty LeftText and a RightText of "kg", becomes "50%;20%".
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] == null) { return; }

			string[] splitAttrValue = tableNode.Attributes["columnsStyle"].Value.Split(new char[] { ';' });
			List<string> validColumns = new List<string>();

			// The image column stays when any sibling has an image, even if this node has none;
			// UpdateDescriptiveImage keeps the image cell in the same case.
			if (this.AnySiblingContainsImage())
				validColumns.Add(splitAttrValue[0]);

			if (!string.IsNullOrEmpty(this.LeftText))
				validColumns.Add(splitAttrValue[1]);

			// The field column is kept unconditionally.
			validColumns.Add(splitAttrValue[2]);

			if (!string.IsNullOrEmpty(this.RightText))
				validColumns.Add(splitAttrValue[3]);

			string newcolumnsStyle = string.Join(";", validColumns.ToArray());

			tableNode.Attributes["columnsStyle"].Value = newcolumnsStyle;
		}

		/// <summary>
		/// Without an image, removes the image element, plus its container unless a sibling has an
		/// image. With one, the template must contain the "DescriptiveImage" element or an
		/// exception is thrown.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			if (this.DescriptiveImage == null)
			{
				if (imageNode == null)
				{
					return;
				}

				XmlNode imageContainerNode = imageNode.ParentNode;
				imageContainerNode.RemoveChild(imageNode);

				if (!this.AnySiblingContainsImage())
				{
					imageContainerNode.ParentNode.RemoveChild(imageContainerNode);
				}
				return;
			}

			if (imageNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
			}

			SDLayoutHelper.SetProperty(imageNode, "image", this.DescriptiveImage);
			SDLayoutHelper.SetProperty(imageNode, "controlName", this.GetControlNameFromId("DescriptiveImage"));
		}

		private bool AnySiblingContainsImage()
		{
			return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			// Settings from a ControlInfoNode child are collected first, then the node's own
			// values, and all are written together onto the data element.
			Dictionary<string, object> props = new Dictionary<string,object>();

			AddControlInfoToProperties(props);

			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + this.GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", this.GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", this.Readonly);
			// Class is written only when set, leaving the template's own class otherwise.
			if (this.Class != null)
			{
				SDLayoutHelper.SetProperty(ref props, "class", this.Class);
			}
			SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", this.Enabled);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", this.GetInviteMessage());

			// The template's data element must be bound to "&Variable"; its attribute is
			// overwritten with "&" plus this node's variable name.
			XmlNode xmlNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");

			if(xmlNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			foreach (KeyValuePair<string, object> prop in props)
			{
				SDLayoutHelper.SetProperty(xmlNode, prop.Key, prop.Value);
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode ctrlInfoNode = this.GetChildByType<ControlInfoNode>();
			if (ctrlInfoNode != null)
			{
				ctrlInfoNode.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// Empty content removes the textblock and its enclosing cell, matching the column
		/// UpdateColumnsProperty drops. Non-empty content requires the textblock to exist, or an
		/// exception is thrown.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textContainerNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			if (string.IsNullOrEmpty(content))
			{
				if (textContainerNode == null)
				{
					return;
				}

				XmlNode tabeCellNode = textContainerNode.ParentNode;
				tabeCellNode.RemoveChild(textContainerNode);
				tabeCellNode.ParentNode.RemoveChild(tabeCellNode);
			}
			else
			{
				if (textContainerNode == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}

				SDLayoutHelper.SetProperty(textContainerNode, "caption", content);
				SDLayoutHelper.SetProperty(textContainerNode, "controlName", controlName);
			}
		}

		private string GetInviteMessage()
		{
			// For the InviteMessage layout the Description becomes the invite message, and
			// GetLabelPosition returns None so it is not also shown as a label.
			if(this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
			{
				return this.InviteMessage;
			}
			return this.Description;
		}

		/// <summary>
		/// Maps DescriptionLayout one to one onto label positions, except that InviteMessage and
		/// None both mean no label; unknown values throw with the node's name.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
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
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
			}
		}

		/// <summary>
		/// Yields one FormVariable under the "Variable" id. Any BasedOn other than Domain is
		/// treated as an attribute, and the "as" casts give null when the looked-up object is not
		/// of the expected type. As an iterator, this body runs only when the result is enumerated.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			VariableNode node = this;

			Variable variable = new Variable(varPart);

			if (node.BasedOn.BasedOn == BasedOnType.Domain)
			{
				variable.DomainBasedOn = KBObject.Get(node.FormDesignerPart.Model, node.BasedOn.ObjKey) as Domain;
			}
			else
			{
				variable.AttributeBasedOn = KBObject.Get(node.FormDesignerPart.Model, node.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}

			yield return new FormVariable(variable, "Variable");
		}

		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder sb = new StringBuilder();

			// The do/while(false) serves only as a block that break can leave once the base-table
			// case is handled.
			do
			{
				if (GridType == GridType_Enum.BaseTableGrid)
				{
					// Base-table grids load the variable straight from its attribute, e.g. "&Price
					// = ProductPrice", but only for attribute-based variables with
					// LoadFromAttribute set.
					if (BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
					{
						KBObjectReference attributeReference = new KBObjectReference(this.BasedOn.ObjKey);
						sb.AppendLine(string.Format("&{0} = {1}",
													this.GetVariableNameFromId("Variable"),
													attributeReference.GetName(this.FormDesignerPart.Model)));
					}
					break;
				}

				if (GridType == GridType_Enum.DataProviderGrid)
				{
					if (this.LoadFromDataProvider)
					{
						// Data-provider grids copy from the member of the same name on the item
						// variable, e.g. "&Price = &Item.Price"; {0} is used twice, so the item
						// member must share the variable's name. Other grid types give an empty
						// string.
						sb.AppendLine(string.Format("&{0} = &{1}.{0}",
														this.GetVariableNameFromId("Variable"),
														baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
					}
				}
			} while (false);

			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19986;
		}

		/// <summary>
		/// Exposes the node's own InternalName through the grid interface.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get { return this.InternalName; }
		}
	}
}
