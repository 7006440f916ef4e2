/*
 * Describes one variable field of a panel to the designer and turns it into a variable
 * declaration, grid initialization code and layout XML. Every setting lives in the node's property
 * bag through GetPropertyValue and SetPropertyValue. IsVisibleProperty and GetDefaultValue decide
 * which settings are shown and what they default to, using the parent node (an AttributesNode or a
 * grid) and the BasedOn reference. GetLayout copies the "FieldDefinitionTable" template and edits
 * the copy in a fixed order. Side texts and the image are removed before UpdateColumnsProperty
 * trims the matching column styles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Parts;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Language;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// These declare the control ids "DescriptiveImage", "FieldContainer", "LeftText", "RightText"
	/// and "Variable" that the layout and code methods below resolve through GetControlNameFromId
	/// and GetVariableNameFromId.
	/// </summary>
	[ControlDef("DescriptiveImage", ControlType_Enum.Definition, ControlVisibilityType_Enum.InLayoutMasterPage, "DescriptiveImage_{InternalName}")]
	[ControlDef("FieldContainer", ControlType_Enum.Definition, ControlVisibilityType_Enum.InLayoutMasterPage, "FieldContainer_{InternalName}")]
	[ControlDef("LeftText", ControlType_Enum.Definition, ControlVisibilityType_Enum.InLayoutMasterPage, "LeftText_{InternalName}")]
	[ControlDef("RightText", ControlType_Enum.Definition, ControlVisibilityType_Enum.InLayoutMasterPage, "RightText_{InternalName}")]
	[ControlDef("Variable", ControlType_Enum.Definition, ControlVisibilityType_Enum.InLayoutMasterPage, "Var_{InternalName}")]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(LanviRa.Resources.Icons))]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("Variable", false, @"LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "NoSkip:Visible:Required")]
	[VariableDef("Variable", VariableVisibilityType_Enum.InLayoutMasterPage, "{InternalName}", true)]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, ISDLayoutGenerator, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			get
			{
				// The icon depends only on the Visible and NoSkip flags; the other two arguments
				// are fixed to false.
				return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false);
			}
		}
		public override string InternalCaption
		{
			get
			{
				// Until a name is set, the caption falls back to the base caption.
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				return InternalName;
			}
		}

		public override string CandidateInternalName
		{
			get
			{
				// When loading from an attribute and no candidate name is stored, the attribute's
				// own name is proposed instead. For example, BasedOn an attribute named
				// CustomerName yields "CustomerName"; every other case defers to the base class.
				if(LoadFromAttribute)
				{
					if(string.IsNullOrEmpty(_candidateInternalName))
					{
						if(this.BasedOn !=null && this.BasedOn.BasedOn == BasedOnType.ByAttribute)
						{
							string attributeName = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey).Name;
							return attributeName;
						}
					}
				}

				return base.CandidateInternalName;
			}
        }

		// Marked NotNull because GetVariables and InitializeGridVariable read BasedOn.BasedOn and
		// BasedOn.ObjKey without a null check.
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		// Its visibility is recomputed when the parent or BasedOn changes; the rule itself is in
		// IsVisibleProperty.
		[NodePropertyDefinition, DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition, DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		// The default is recomputed when InternalName, the parent or BasedOn changes; the value
		// comes from the "Description" case of GetDefaultValue.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition, KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

		// No fixed default: GetDefaultValue copies the enclosing AttributesNode's
		// DescriptionsLayout.
		[NodePropertyDefinition, Category("Form"), BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition, Category("Form"), DefaultValue(true)]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition, Category("Form"), DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		// Readonly, Enabled and Class re-evaluate their defaults whenever nodes are added or
		// removed, because those defaults depend on the parent.
		[NodePropertyDefinition, Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}

		[NodePropertyDefinition, Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Enabled
		{
			get { return GetPropertyValue<bool>("Enabled"); }
			set { SetPropertyValue("Enabled", value); }
		}

		// Hidden when DescriptionLayout is InviteMessage, since GetInviteMessage then uses
		// Description instead.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		[Category("Form")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		// A non-empty LeftText keeps the left textblock and its column in the layout; an empty one
		// removes both.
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

		[NodePropertyDefinition, Category("Appearance"), DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		// BasedOn is read from the supplied property bag, not from this node's own value.
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "InviteMessage":
					// InviteMessage is shown for every layout except InviteMessage.
					return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
				// LoadFromAttribute is shown only for attribute-based variables inside a grid
				// without a data provider. LoadFromDataProvider is shown only inside a grid with
				// one, so the two are never visible together.
				case "LoadFromAttribute":
					BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
					if (basedOn == null)
						return false;

					if (basedOn.BasedOn == BasedOnType.ByAttribute)
					{
						var grid = GetParent<BaseGridNode>();

						if (grid != null) return grid.DataProvider == null;
						else return false;
					}
					return false;
				case "LoadFromDataProvider":
					var germ = GetParent<BaseGridNode>();
					if (germ != null) return germ.DataProvider != null;
					else return false;
			}
			// Every other property is always visible.
			return true;
		}

		// Returns true with a value when this node supplies a default for the property, and false
		// with null otherwise.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// Copies the layout of the AttributesNode found by GetParent; with no such node
				// there is no default.
				case "DescriptionLayout":
					AttributesNode attrNode = GetParent<AttributesNode>();
					if (attrNode != null)
						value = attrNode.DescriptionsLayout;
					else
						value = null;
					return value != null;

				case "Description":
					// With no BasedOn the default is an empty string. An attribute gives its
					// contextual title. A domain gives the singular of InternalName with a space
					// at each lower-to-upper case change: if ToSingular returns "CustomerName",
					// the result is "Customer Name".
					BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					if (basedOnRef == null)
					{
						value = "";
						return true;
					}
					if (basedOnRef.BasedOn == BasedOnType.ByAttribute)
					{
						Attribute att = (Attribute)KBObject.Get(FormDesignerPart.Model, basedOnRef.ObjKey);
						value = att.ContextualTitleProperty;
					}
					else if (basedOnRef.BasedOn == BasedOnType.ByDomain)
						value = System.Text.RegularExpressions.Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
					else
					{
						// Other BasedOn kinds supply no default.
						value = null;
						return false;
					}
					return true;

				case "Readonly":
					// The default comes from the direct parent AttributesNode. Otherwise the field
					// defaults to read-only only when its grandparent is a grid.
					if (Parent as AttributesNode != null)
					{
						value = (Parent as AttributesNode).GetDefaultAttributeReadonlyValue();
						return true;
					}
					else
					{
						value = Parent.Parent != null && Parent.Parent is BaseGridNode;
					}
					return true;


				case "Enabled":
					// The default comes from the direct parent AttributesNode; otherwise the field
					// is enabled.
					if (Parent as AttributesNode != null)
					{
						value = (Parent as AttributesNode).GetDefaultAttributeEnabledValue();
						return true;
					}
					else
					{
						value = true;
					}
					return true;

				case "Class":
					// Only a direct AttributesNode parent supplies a class; a null class is
					// reported as no default.
					if (Parent as AttributesNode != null)
					{
						value = (Parent as AttributesNode).DefaultAttributeClass;
					}
					else
						value = null;
					return value != null;
			}

			value = null;
			return false;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode tableNode;
			
			// The template table is found by its controlName anywhere under layoutRoot. It is
			// imported into a fresh XmlDocument, so the edits below never touch layoutRoot.
			XmlNode fieldTableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			
			if (fieldTableNode != null)
			{
				tableNode = new XmlDocument().ImportNode(fieldTableNode, true);
			}
			else
			{
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}
			
			// Side texts and the image are removed first, because UpdateColumnsProperty drops the
			// column styles for exactly those removed cells.
			UpdateSideTextContent(tableNode, "LeftText", LeftText, (string)this.GetControlNameFromId("LeftText"));
			UpdateSideTextContent(tableNode, "RightText", RightText, (string)this.GetControlNameFromId("RightText"));
			UpdateFieldContent(tableNode);
			UpdateDescriptiveImage(tableNode);
			UpdateColumnsProperty(tableNode);

			// The copied container is renamed last, to this node's FieldContainer control name.
			SDLayoutHelper.SetProperty(tableNode, "controlName", this.GetControlNameFromId("FieldContainer"));

			return tableNode.OuterXml;
		}

		// Expects columnsStyle to hold at least four semicolon-separated entries, in the order
		// image, left text, field, right text. The field entry is always kept. For example, with
		// no sibling image, LeftText set and RightText empty, "a;b;c;d" becomes "b;c".
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] != null)
			{
				string[] columnsStyleValues = tableNode.Attributes["columnsStyle"].Value.Split(';');

				List<string> newColumnsProperty = new List<string>();

				// The image column is kept whenever any sibling has an image, matching
				// UpdateDescriptiveImage, which keeps the image cell in that same case.
				if (this.AnySiblingContainsImage())
					newColumnsProperty.Add(columnsStyleValues[0]);

				if (!string.IsNullOrEmpty(LeftText))
					newColumnsProperty.Add(columnsStyleValues[1]);

				newColumnsProperty.Add(columnsStyleValues[2]);

				if (!string.IsNullOrEmpty(RightText))
					newColumnsProperty.Add(columnsStyleValues[3]);

				var columnsWithoutLabels = newColumnsProperty.ToArray();

				string newValue = string.Join(";", columnsWithoutLabels);

				tableNode.Attributes["columnsStyle"].Value = newValue;
			}
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode descriptiveImageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			// With an image, the template image element gets the image and this node's control
			// name; a template without that element throws.
			if (this.DescriptiveImage != null)
			{
				if (descriptiveImageNode != null)
				{
					SDLayoutHelper.SetProperty(descriptiveImageNode, "image", this.DescriptiveImage);
					SDLayoutHelper.SetProperty(descriptiveImageNode, "controlName", this.GetControlNameFromId("DescriptiveImage"));
				}
				else
				{
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}
			}
			else
			{
				if (descriptiveImageNode != null)
				{
					// Without an image, the element is removed. Its cell is removed as well unless
					// a sibling has an image, in which case UpdateColumnsProperty also keeps that
					// column.
					XmlNode descriptiveImageColumnNode = descriptiveImageNode.ParentNode;
					descriptiveImageColumnNode.RemoveChild(descriptiveImageNode);
					if (!this.AnySiblingContainsImage())
					{
						descriptiveImageColumnNode.ParentNode.RemoveChild(descriptiveImageColumnNode);
					}
				}
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Checks every child of the parent, this node included, that implements
			// IDescriptiveImageNode and has a non-null image.
			return this.Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			// Properties are collected first and applied together. ControlInfoNode entries are
			// added first, then the fixed keys below are set after them.
			Dictionary<string, object> props = new Dictionary<string, object>();
			this.AddControlInfoToProperties(props);
			// The real variable name replaces the template's "&Variable" placeholder, which the
			// query below uses to find the element.
			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + this.GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", this.GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", this.Readonly);
			// The class is written only when set, so a null Class leaves the template's own class
			// in place.
			if (Class != null)
				SDLayoutHelper.SetProperty(ref props, "class", Class);
			SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", this.Enabled);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", this.GetInviteMessage());

			// Finds the template data element that still carries the placeholder; without it the
			// layout cannot be built and an exception is thrown.
			XmlNode field = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (field != null)
			{
				foreach (var kv in props)
				{
					SDLayoutHelper.SetProperty(field, kv.Key, kv.Value);
				}
				return;
			}
			throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);
		}

		private void AddControlInfoToProperties(System.Collections.Generic.Dictionary<string, Object> props)
		{
			// Only a ControlInfoNode child contributes extra properties; without one, the
			// dictionary starts empty.
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			if(controlInfoNode != null)
			{
				controlInfoNode.SetControlInfoProperties(props);
			}
		}

		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			// An empty text removes the textblock and also its enclosing container from the
			// container's parent. A non-empty text sets the caption and control name, and a
			// template without the textblock throws.
			XmlNode sideText = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			if (string.IsNullOrEmpty(content))
			{
				if (sideText != null)
				{
					XmlNode container = sideText.ParentNode;
					container.RemoveChild(sideText);
					container.ParentNode.RemoveChild(container);
				}
			}
			else
			{
				if (sideText != null)
				{
					SDLayoutHelper.SetProperty(sideText, "caption", content);
				}
				else
				{
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}
				SDLayoutHelper.SetProperty(sideText, "controlName", controlName);
			}
		}

		private string GetInviteMessage()
		{
			// Under the InviteMessage layout, the description is shown as the invite message.
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return Description;
			return InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			switch (DescriptionLayout)
			{
				// None and InviteMessage both show no label. Any layout value not listed throws,
				// naming the layout and this node.
				case DescriptionLayoutEnum.None:
				case DescriptionLayoutEnum.InviteMessage:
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
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
			}
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Declares exactly one variable, registered under the "Variable" id. It is typed from
			// the domain when BasedOn is ByDomain and from the attribute otherwise; the "as" casts
			// give null if the object is of another kind.
			Variable var = new Jalnora.Genexus.Common.Variable(varPart);
			if (BasedOn.BasedOn == BasedOnType.ByDomain)
			{
				var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
			}
			else
			{
				var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
			}
			yield return new FormVariable(var, "Variable");
		}

		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder code = new StringBuilder();
			// For a data provider grid, emits one assignment from the item variable's member of
			// the same name. For example, variable Price and item variable Item give "&Price =
			// &Item.Price".
			if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (LoadFromDataProvider)
				{
					code.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
			}
			else if (GridType == GridType_Enum.AttributesGrid)
			{
				// For an attributes grid, emits an assignment from the based-on attribute, for
				// example "&Price = Price". Other grid types, or cleared Load flags, yield an
				// empty string.
				if (this.LoadFromAttribute)
				{
					if (BasedOn.BasedOn == BasedOnType.ByAttribute)
					{
						var att = new Jalnora.Architecture.Common.Objects.KBObjectReference(this.BasedOn.ObjKey);
						code.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("Variable"), att.GetName(FormDesignerPart.Model)));
					}
				}
			}
			return code.ToString();
		}

		string IGridVariableNode.InternalName
		{
			// The explicit interface member returns the base InternalName.
			get { return base.InternalName; }
		}
		public override int GetHelpPageId()
		{
			return 19986;
		}
	}
}
