/*
 * A designer node for a single variable on a panel form. It stores its settings as named node
 * properties, decides which of them the property grid shows and what their defaults are, and
 * builds the variable's layout XML. The layout is built from a "FieldDefinitionTable" template:
 * GetLayout copies it, fills or removes the side text, field and image cells, and trims the column
 * styles to match. The node also declares the backing variable, based on a domain or an attribute,
 * and emits the assignment that loads that variable inside a grid.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using System.Collections.Generic;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Text.RegularExpressions;
using Artech.Common.Helpers.Language;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared here (LeftText, RightText, FieldContainer, DescriptiveImage, Variable) are
	/// the same string literals passed to GetControlNameFromId and GetVariableNameFromId further
	/// down. Renaming an id here means changing those calls as well.
	/// </summary>
	[ControlDef("LeftText", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Visible, "LeftText_{InternalName}")]
	[ControlDef("RightText", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Visible, "RightText_{InternalName}")]
	[ControlDef("FieldContainer", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Visible, "FieldContainer_{InternalName}")]
	[ControlDef("DescriptiveImage", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Visible, "DescriptiveImage_{InternalName}")]
	[VariableDef("Variable", VariableVisibilityType_Enum.Visible, "{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Visible, "Var_{InternalName}")]
	[NodeDefinition("Variable", isRootNode: false, imageResource: "LanviRa.Resources.Icons, Variable", resourcesType: typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(Icons))]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVar", typeof(Icons))]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, INoSkip, ISDLayoutGenerator, IGridVariableNode, IDescriptiveImageNode
	{
		/// <summary>
		/// The icon depends only on the Visible and NoSkip flags. isAttribute is fixed to false
		/// because this node is a variable.
		/// </summary>
		public override string ImageName => IconHelper.GetIconNameFromProperties(isAttribute: false, Visible, NoSkip, false);
		public override string InternalCaption
		{
			get
			{
				// Until an internal name is set, the caption falls back to the base caption rather
				// than showing an empty string.
				if (string.IsNullOrEmpty(base.InternalName))
				{
					return base.InternalCaption;
				}
				return base.InternalName;
			}
		}

		public override string CandidateInternalName
		{
			get
			{
				// An explicitly set candidate name always wins. Otherwise an attribute-based
				// variable proposes the attribute's own name, so a variable based on attribute
				// CustomerId proposes "CustomerId". Domain-based variables and unset BasedOn fall
				// back to the base rule.
				if (!string.IsNullOrEmpty(_candidateInternalName))
				{
					return base.CandidateInternalName;
				}
				if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
				{
					return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey).Name;
				}
				return base.CandidateInternalName;
			}
		}

		/// <summary>
		/// GetVariables and InitializeGridVariable read BasedOn.BasedOn and BasedOn.ObjKey without
		/// checking for null, so they depend on this property holding a value.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get
			{
				return GetPropertyValue<BasedOnReference>("BasedOn");
			}
			set
			{
				SetPropertyValue("BasedOn", value);
			}
		}

		/// <summary>
		/// Visibility is recomputed when the parent or BasedOn changes. IsVisibleProperty shows
		/// this only for attribute-based variables inside a grid that has no data provider.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		[DefaultValue(true)]
		public bool LoadFromAttribute
		{
			get
			{
				return GetPropertyValue<bool>("LoadFromAttribute");
			}
			set
			{
				SetPropertyValue("LoadFromAttribute", value);
			}
		}

		[NodePropertyDefinition(), BaseDesignerNodeVisibleResolver("OnParentChange"), DefaultValue(true)]
		public bool LoadFromDataProvider
		{
			get
			{
				return GetPropertyValue<bool>("LoadFromDataProvider");
			}
			set
			{
				SetPropertyValue("LoadFromDataProvider", value);
			}
		}

		/// <summary>
		/// The default comes from GetDefaultValue and is recomputed when InternalName, the parent
		/// or BasedOn changes.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get
			{
				return GetPropertyValue<string>("Description");
			}
			set
			{
				SetPropertyValue("Description", value);
			}
		}

		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[NodePropertyDefinition]
		public KBObjectReference DescriptiveImage
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("DescriptiveImage");
			}
			set
			{
				SetPropertyValue("DescriptiveImage", value);
			}
		}

		/// <summary>
		/// Its default is taken from the enclosing AttributesNode's DescriptionsLayout, so a group
		/// of fields shares one label layout unless it is overridden here.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get
			{
				return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout");
			}
			set
			{
				SetPropertyValue("DescriptionLayout", value);
			}
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return GetPropertyValue<bool>("Visible");
			}
			set
			{
				SetPropertyValue("Visible", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get
			{
				return GetPropertyValue<bool>("NoSkip");
			}
			set
			{
				SetPropertyValue("NoSkip", value);
			}
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Readonly
		{
			get
			{
				return GetPropertyValue<bool>("Readonly");
			}
			set
			{
				SetPropertyValue("Readonly", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Enabled
		{
			get
			{
				return GetPropertyValue<bool>("Enabled");
			}
			set
			{
				SetPropertyValue("Enabled", value);
			}
		}

		/// <summary>
		/// Hidden when DescriptionLayout is InviteMessage, because GetInviteMessage then uses
		/// Description as the invite text and ignores this value.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue("")]
		public string InviteMessage
		{
			get
			{
				return GetPropertyValue<string>("InviteMessage");
			}
			set
			{
				SetPropertyValue("InviteMessage", value);
			}
		}

		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string LeftText
		{
			get
			{
				return GetPropertyValue<string>("LeftText");
			}
			set
			{
				SetPropertyValue("LeftText", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Form")]
		public string RightText
		{
			get
			{
				return GetPropertyValue<string>("RightText");
			}
			set
			{
				SetPropertyValue("RightText", value);
			}
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType Class
		{
			get
			{
				return GetPropertyValue<ClassType>("Class");
			}
			set
			{
				SetPropertyValue("Class", value);
			}
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get
			{
				return GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}
			set
			{
				SetPropertyValue("InvisibleMode", value);
			}
		}

		/// <summary>
		/// The BaseGridNode returned by GetParent drives both Load* flags. LoadFromAttribute
		/// appears only without a data provider and LoadFromDataProvider only with one, so at most
		/// one of them shows. Any property not listed here is always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode parent = base.GetParent<BaseGridNode>();
			if (propertyName == "LoadFromAttribute")
			{
				// BasedOn is read from the supplied property bag, not from this node's property,
				// so the answer reflects the values in the bag being evaluated.
				BasedOnReference propertyValue = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
				if (propertyValue == null)
				{
					return false;
				}
				if (propertyValue.BasedOn != BasedOnType.Attribute)
				{
					return false;
				}
				if (parent == null)
				{
					return false;
				}
				return parent.DataProvider == null;
			}
			if (propertyName == "LoadFromDataProvider")
			{
				if (parent == null)
				{
					return false;
				}
				return parent.DataProvider != null;
			}
			if (propertyName == "InviteMessage")
			{
				return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}
			return true;
		}

		/// <summary>
		/// Returns true only when it produced a default in value. Returning false means the
		/// framework gets no default for that property from this node.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Description":
					{
						BasedOnReference propertyValue = properties.GetPropertyValue<BasedOnReference>("BasedOn");
						if (propertyValue == null)
						{
							// With no BasedOn yet, the label defaults to empty text instead of
							// reporting no default.
							value = "";
							return true;
						}
						if (propertyValue.BasedOn == BasedOnType.Attribute)
						{
							Jalnora.Genexus.Common.Objects.Attribute attribute = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, propertyValue.ObjKey);
							value = attribute.ContextualTitleProperty;
							return true;
						}
						if (propertyValue.BasedOn == BasedOnType.Domain)
						{
							// The internal name is singularized and then split at each
							// lower-to-upper case boundary. For example, if ToSingular turns
							// "OrderLines" into "OrderLine", the regex yields "Order Line".
							value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
							return true;
						}
						// Any other BasedOn kind provides no default description.
						value = null;
						return false;
					}
				case "Class":
					value = null;
					// A default class exists only under an AttributesNode whose
					// DefaultAttributeClass is non-null. Everywhere else false is returned.
					if (Parent is AttributesNode)
					{
						value = (Parent as AttributesNode).DefaultAttributeClass;
					}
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
						// Outside an AttributesNode, the field defaults to read-only exactly when
						// its grandparent is a grid. This dereferences Parent.Parent, so it
						// expects the node to have a parent.
						value = Parent.Parent is BaseGridNode;
					}
					return true;
				case "DescriptionLayout":
					{
						value = null;
						// Unlike the Class, Enabled and Readonly cases, which test the direct
						// Parent, this uses GetParent<AttributesNode>() to find the
						// AttributesNode.
						AttributesNode attributesNode = base.GetParent<AttributesNode>();
						if (attributesNode != null)
						{
							value = attributesNode.DescriptionsLayout;
						}
						return value != null;
					}
				default:
					value = null;
					return false;
			}
		}

		/// <summary>
		/// Throws if the layout has no table named FieldDefinitionTable. The parameter s is not
		/// read.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode xmlNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (xmlNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}
			// The template is deep-copied into a fresh document, so the edits below never change
			// layoutRoot. Calling this for several variables therefore starts from the same
			// template each time.
			XmlNode xmlNode4 = new XmlDocument().ImportNode(xmlNode, deep: true);
			UpdateSideTextContent(xmlNode4, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(xmlNode4, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(xmlNode4);
			UpdateDescriptiveImage(xmlNode4);
			// Runs after the cells are pruned but uses the same conditions (sibling image,
			// LeftText, RightText) that decided which cells to keep, so the column styles stay in
			// step with the remaining cells.
			UpdateColumnsProperty(xmlNode4);
			// The container is renamed last, and only the returned copy is affected.
			SDLayoutHelper.SetProperty(xmlNode4, "controlName", GetControlNameFromId("FieldContainer"));
			return xmlNode4.OuterXml;
		}

		/// <summary>
		/// The semicolon-separated columnsStyle is read positionally: 0 image, 1 left text, 2
		/// field, 3 right text. Given "a;b;c;d" with LeftText set, no RightText and no image among
		/// siblings, the result is "b;c". The field column is always kept.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] != null)
			{
				string[] array = tableNode.Attributes["columnsStyle"].Value.Split(new char[1]
				{
					';'
				});
				List<string> list = new List<string>();
				if (AnySiblingContainsImage())
				{
					list.Add(array[0]);
				}
				if (!string.IsNullOrEmpty(LeftText))
				{
					list.Add(array[1]);
				}
				list.Add(array[2]);
				if (!string.IsNullOrEmpty(RightText))
				{
					list.Add(array[3]);
				}
				string value = string.Join(";", list.ToArray());
				tableNode.Attributes["columnsStyle"].Value = value;
			}
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			// When an image is set, the template image is filled and renamed. Otherwise the image
			// element is removed, and its container is removed too only when no sibling has an
			// image. That way the image column stays in every row if any row uses it.
			XmlNode xmlNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			if (DescriptiveImage != null)
			{
				if (xmlNode == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}
				SDLayoutHelper.SetProperty(xmlNode, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(xmlNode, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else if (xmlNode != null)
			{
				XmlNode parentNode = xmlNode.ParentNode;
				parentNode.RemoveChild(xmlNode);
				if (!AnySiblingContainsImage())
				{
					parentNode.ParentNode.RemoveChild(parentNode);
				}
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Scans every child of Parent, including this node itself, that implements
			// IDescriptiveImageNode.
			return Parent.Children.Where((BaseDesignerNode a) => a is IDescriptiveImageNode).Any((BaseDesignerNode a) => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			// Control info from a ControlInfoNode child is added first, then this node's own
			// settings, and everything is written onto the data element in one pass at the end.
			Dictionary<string, object> props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);
			// The field is bound by a leading "&" plus the generated variable name, which is how
			// variables are referenced in the generated layout.
			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", Readonly);
			if (Class != null)
			{
				SDLayoutHelper.SetProperty(ref props, "class", Class);
			}
			SDLayoutHelper.SetProperty(ref props, "visible", Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", Enabled);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());
			// The template must contain a data element bound to the placeholder "&Variable". The
			// "attribute" entry in props rebinds it to the real variable name in the loop below.
			XmlNode item = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (item == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}
			foreach (KeyValuePair<string, object> item2 in props)
			{
				SDLayoutHelper.SetProperty(item, item2.Key, item2.Value);
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode childByType = GetChildByType<ControlInfoNode>();
			if (childByType != null)
			{
				childByType.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// When the text is empty, the textblock and its containing element are both removed, so no
		/// empty cell remains. Unlike the image, this removal does not depend on siblings. When the
		/// text is set but no matching textblock exists, an exception is thrown.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode xmlNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			if (!string.IsNullOrEmpty(content))
			{
				if (xmlNode == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}
				SDLayoutHelper.SetProperty(xmlNode, "caption", content);
				SDLayoutHelper.SetProperty(xmlNode, "controlName", controlName);
			}
			else if (xmlNode != null)
			{
				XmlNode parentNode = xmlNode.ParentNode;
				parentNode.RemoveChild(xmlNode);
				parentNode.ParentNode.RemoveChild(parentNode);
			}
		}

		private string GetInviteMessage()
		{
			// In InviteMessage layout, the description text becomes the invite message instead of
			// a label.
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
			{
				return Description;
			}
			return InviteMessage;
		}

		/// <summary>
		/// InviteMessage and None both map to no label, since the description is then either shown
		/// inside the field or not shown at all. Any value outside this list throws, naming the
		/// layout and the node.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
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
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, base.InternalName));
			}
		}

		/// <summary>
		/// An iterator that yields exactly one variable, with id "Variable". Any BasedOn kind other
		/// than Domain is treated as an attribute. The "as" cast leaves the reference null if the
		/// fetched object is of another type. Nothing runs until the result is enumerated.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable variable = new Variable(varPart);
			if (BasedOn.BasedOn == BasedOnType.Domain)
			{
				variable.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			}
			else
			{
				variable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			yield return new FormVariable(variable, "Variable");
		}

		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// The default GridType value selects the attribute-loaded case. If
			// GetVariableNameFromId gives "Price" and the attribute is named Price, the line
			// emitted is "&Price = Price".
			if (GridType == default(GridType_Enum))
			{
				if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
				{
					KBObjectReference basedOnObjectReference = new KBObjectReference(BasedOn.ObjKey);
					stringBuilder.AppendLine($"&{GetVariableNameFromId("Variable")} = {basedOnObjectReference.GetName(FormDesignerPart.Model)}");
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				// For a data-provider grid, the value is copied from the same-named member of the
				// grid's item variable. With item "Item" and variable "Price", this gives "&Price
				// = &Item.Price". Any other combination returns an empty string.
				stringBuilder.AppendLine($"&{GetVariableNameFromId("Variable")} = &{baseGridNode.GetVariableNameFromId("DataProviderSdtItem")}.{GetVariableNameFromId("Variable")}");
			}
			return stringBuilder.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19986;
		}

		/// <summary>
		/// The explicit interface implementation exposes the base InternalName to grid code through
		/// IGridVariableNode.
		/// </summary>
		string IGridVariableNode.InternalName => base.InternalName;
	}
}
