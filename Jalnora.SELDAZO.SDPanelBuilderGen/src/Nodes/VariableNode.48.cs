/*
 * Represents one variable on a panel designer surface and turns it into layout XML, a variable
 * declaration and grid setup code. Its settings live in the node's property bag. IsVisibleProperty
 * and GetDefaultValue depend on the parent or ancestor node (an AttributesNode or a BaseGridNode)
 * and on the BasedOn reference. GetLayout deep-copies a template table named FieldDefinitionTable,
 * then fills or prunes its side texts, data element, image and column widths. GetVariables
 * declares the variable from its domain or attribute, and InitializeGridVariable emits assignment
 * lines when the node sits in a grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Artech.Genexus.Common.Parts;
using Resources = LanviRa.Resources;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// GetLayout and GetVariables look up names by the ids declared in these attributes: LeftText,
	/// RightText, Variable, DescriptiveImage and FieldContainer.
	/// </summary>
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "NoSkip:Visible:Required")]
	[ControlDef("RightText", ControlType_Enum.Static, ControlVisibilityType_Enum.Optional, "RightText_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Static, ControlVisibilityType_Enum.Optional, "LeftText_{InternalName}", false)]
	[VariableDef("Variable", VariableVisibilityType_Enum.Mandatory, "{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Static, ControlVisibilityType_Enum.Optional, "Var_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Static, ControlVisibilityType_Enum.Optional, "DescriptiveImage_{InternalName}", false)]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(Resources.Icons))]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(Resources.Icons))]
	[ControlDef("FieldContainer", ControlType_Enum.Static, ControlVisibilityType_Enum.Optional, "FieldContainer_{InternalName}", false)]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(Resources.Icons))]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			get
			{
				// Only Visible and NoSkip affect the icon; the other two flags are always passed
				// as false.
				return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false);
			}
		}

		public override string InternalCaption
		{
			get
			{
				// Until an internal name is assigned, the caption falls back to the base caption.
				if (string.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;
				return this.InternalName;
			}
		}

		public override string CandidateInternalName
		{
			get
			{
				// A candidate name that was set explicitly wins. Otherwise a node based on an
				// attribute proposes that attribute's name, and other BasedOn kinds fall through
				// to the base candidate.
				if (!string.IsNullOrEmpty(this._candidateInternalName))
					return base.CandidateInternalName;
				if (BasedOn != null && (BasedOn.BasedOn == BasedOnType.Attribute))
				{
					return KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey).Name;
				}
				return base.CandidateInternalName;
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		public Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver]
		[NodePropertyDefinition]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Form")]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[DefaultValue(false)]
		[NodePropertyDefinition]
		[Category("Form")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Form")]
		[NodePropertyDefinition]
		public bool Enabled
		{
			get { return GetPropertyValue<bool>("Enabled"); }
			set { SetPropertyValue("Enabled", value); }
		}

		[DefaultValue("")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[Category("Form")]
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

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		[NodePropertyDefinition]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set
			{ SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>
		/// Reads BasedOn from the supplied property bag rather than from this node, so the answer
		/// reflects the values being edited. LoadFromAttribute and LoadFromDataProvider are never
		/// both visible: the first needs a grid without a data provider, the second a grid with
		/// one.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode baseGridNode = GetParent<BaseGridNode>();

			if (propertyName == "LoadFromAttribute")
			{
				BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
				if (basedOn == null)
					return false;

				if (basedOn.BasedOn != BasedOnType.Attribute)
					return false;

				if (baseGridNode == null)
					return false;

				// The DataProvider value is cast with as, so a value that is not a
				// KBObjectReference counts as no data provider.
				return baseGridNode.DataProvider as KBObjectReference == null;
			}
			else if (propertyName == "LoadFromDataProvider")
			{
				if (baseGridNode == null)
					return false;
				return (baseGridNode.DataProvider as KBObjectReference != null);
			}
			else if (propertyName == "InviteMessage")
			{
				// In InviteMessage layout, GetInviteMessage shows Description instead, so this
				// separate text is hidden.
				return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}
			return true;
		}

		/// <summary>
		/// Returning true means value holds the default for propertyName. Returning false means
		/// this node supplies none, so the caller keeps its own default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Enabled")
			{
				if (Parent is AttributesNode)
				{
					value = ((AttributesNode)Parent).GetDefaultAttributeEnabledValue();
					return true;
				}
				else
				{
					value = true;
					return true;
				}
			}
			if (propertyName == "Readonly")
			{
				if (Parent is AttributesNode)
				{
					value = ((AttributesNode)Parent).GetDefaultAttributeReadonlyValue();
					return true;
				}
				else
				{
					// When the parent is not an AttributesNode, the variable defaults to read-only
					// only if its grandparent is a grid node.
					value = (this.Parent.Parent != null && this.Parent.Parent is BaseGridNode);
					return true;
				}
			}
			if (propertyName == "DescriptionLayout")
			{
				// With no AttributesNode found, value stays null and false is returned.
				AttributesNode attributesNode = GetParent<AttributesNode>();
				if (attributesNode != null)
				{
					value = attributesNode.DescriptionsLayout;
				}
				return value != null;
			}
			else if (propertyName == "Description")
			{
				// Without a BasedOn reference the default description is an empty string.
				BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
				if (basedOn == null)
				{
					value = string.Empty;
					return true;
				}
				if (basedOn.BasedOn == BasedOnType.Attribute)
				{
					Attribute attribute = (Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
					// Attribute-based variables take the attribute's contextual title.
					value = attribute.ContextualTitleProperty;
					return true;
				}
				if (basedOn.BasedOn == BasedOnType.Domain)
				{
					// Domain-based variables derive a caption from InternalName: it is made
					// singular, then a space is inserted wherever a lowercase letter meets an
					// uppercase one. For example, if the singular form is CustomerName, the result
					// is Customer Name.
					value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
					return true;
				}
				// Any other BasedOn kind supplies no default description.
				return false;
			}
			else if (propertyName == "Class")
			{
				if (Parent is AttributesNode)
				{
					// Only an immediate AttributesNode parent supplies a class; a null class
					// yields false.
					value = ((AttributesNode)Parent).DefaultAttributeClass;
				}
				return value != null;
			}
			return false;
		}

		/// <summary>
		/// The template is copied, so layoutRoot is never modified, and each call starts from an
		/// untouched table. An exception is thrown when the template is missing. Side texts and the
		/// image are pruned before UpdateColumnsProperty, which must drop the widths of exactly the
		/// columns removed here.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode fieldTableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (fieldTableNode != null)
			{
				// The deep import into a fresh document gives a detached copy whose inner cells
				// can be removed freely.
				XmlNode field = new XmlDocument().ImportNode(fieldTableNode, true);
				UpdateSideTextContent(field, "LeftText", LeftText, GetControlNameFromId("LeftText"));
				UpdateSideTextContent(field, "RightText", RightText, GetControlNameFromId("RightText"));
				UpdateFieldContent(field);
				UpdateDescriptiveImage(field);
				UpdateColumnsProperty(field);

				SDLayoutHelper.SetProperty(field, "controlName", GetControlNameFromId("FieldContainer"));

				return field.OuterXml;
			}
			throw new SDPanelDesignerException(string.Format(Resources.Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
		}

		/// <summary>
		/// The columnsStyle attribute is read as semicolon-separated widths in the order image,
		/// left text, field, right text, so entries 0 to 3 are expected. Only the widths of columns
		/// that survive are kept. For example, "10%;20%;50%;20%" with no image anywhere, LeftText
		/// "Name" and an empty RightText becomes "20%;50%". The field width is always kept.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			XmlNode columnsStyleNode = tableNode.Attributes["columnsStyle"];

			if (columnsStyleNode != null)
			{
				string[] tdPercents = columnsStyleNode.Value.Split(new char[] { ';' });

				List<string> tdPercentsList = new List<string>();

				// This uses the same sibling rule as UpdateDescriptiveImage, so the image width
				// stays whenever the image column stays.
				if (AnySiblingContainsImage())
				{
					tdPercentsList.Add(tdPercents[0]);
				}
				if (!string.IsNullOrEmpty(LeftText))
				{
					tdPercentsList.Add(tdPercents[1]);
				}
				tdPercentsList.Add(tdPercents[2]);

				if (!string.IsNullOrEmpty(RightText))
				{
					tdPercentsList.Add(tdPercents[3]);
				}

				columnsStyleNode.Value = string.Join(";", tdPercentsList.ToArray());
			}
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode descriptiveImageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			if (this.DescriptiveImage == null)
			{
				// No image has been set, remove the image
				if (descriptiveImageNode != null)
				{
					XmlNode discriptiveImageParentNode = descriptiveImageNode.ParentNode;
					discriptiveImageParentNode.RemoveChild(descriptiveImageNode);
					// Remove the image column too when no sibling shows an image
					if (!AnySiblingContainsImage())
						discriptiveImageParentNode.ParentNode.RemoveChild(discriptiveImageParentNode);
				}
				return;
			}

			// A descriptive image is set but the template has no image element to receive it.
			if (descriptiveImageNode == null)
				throw new SDPanelDesignerException(string.Format(Resources.Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

			SDLayoutHelper.SetProperty(descriptiveImageNode, "image", this.DescriptiveImage);
			SDLayoutHelper.SetProperty(descriptiveImageNode, "controlName", this.GetControlNameFromId("DescriptiveImage"));
		}

		private bool AnySiblingContainsImage()
		{
			// Counts children of the parent that implement IDescriptiveImageNode and have a
			// non-null DescriptiveImage.
			return this.Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		/// <summary>
		/// Properties are gathered first, starting with any ControlInfoNode child's settings and
		/// followed by this node's layout settings. They are then written onto the template's data
		/// element. The class is written only when one is set.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();

			this.AddControlInfoToProperties(props);

			// This replaces the template's &Variable placeholder with the real variable name.
			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + this.GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", this.GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", this.Readonly);
			if (this.Class != null)
			{
				SDLayoutHelper.SetProperty(ref props, "class", this.Class);
			}
			SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", this.Enabled);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", this.GetInviteMessage());

			// The lookup is by the placeholder value, which the loop below overwrites. It works on
			// each call because GetLayout always passes a fresh copy.
			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (dataNode == null)
				throw new SDPanelDesignerException(Resources.Messages.SDVariableNotFoundInLayout);

			foreach (KeyValuePair<string, object> kvp in props)
			{
				SDLayoutHelper.SetProperty(dataNode, kvp.Key, kvp.Value);
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
				controlInfoNode.SetControlInfoProperties(props);
		}

		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textblockNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			// An empty text removes the textblock and also its containing cell, unlike the image,
			// whose cell may stay. A non-empty text requires the textblock to exist in the
			// template.
			if (string.IsNullOrEmpty(content))
			{
				if (textblockNode != null)
				{
					XmlNode textblockParentNode = textblockNode.ParentNode;
					textblockParentNode.RemoveChild(textblockNode);
					textblockParentNode.ParentNode.RemoveChild(textblockParentNode);
				}
				return;
			}
			if (textblockNode == null)
				throw new SDPanelDesignerException(string.Format(Resources.Messages.SDNoTextblockWithControlNameExists, textblockControlName));

			SDLayoutHelper.SetProperty(textblockNode, "caption", content);
			SDLayoutHelper.SetProperty(textblockNode, "controlName", controlName);
		}

		private string GetInviteMessage()
		{
			// In InviteMessage layout, the description doubles as the invite message, and
			// GetLabelPosition returns None so it is not also shown as a label.
			if (this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
				return this.InviteMessage;

			return this.Description;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// InviteMessage and None both suppress the label. Any other unmapped value throws,
			// naming the layout and the node.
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
					throw new SDPanelDesignerException(string.Format(Resources.Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
			}
		}

		/// <summary>
		/// Yields exactly one variable, under the id "Variable". It is typed by the domain when
		/// domain-based and by the attribute otherwise. The as casts leave the type unset if the
		/// referenced object is of another kind.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varPart);
			if (BasedOn.BasedOn == BasedOnType.Domain)
			{
				var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			}
			else
			{
				var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
			}
			yield return new FormVariable(var, "Variable");
		}

		/// <summary>
		/// Method that initializes the grid bounded variables.
		/// </summary>
		/// <param name="GridType"> Parent grid type: Usercontrol grid grid or DataProvider grid.</param>
		/// <param name="baseGridNode">Parent</param>
		/// <returns></returns>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder code = new StringBuilder();

			// For a user-control grid, an attribute-based variable with LoadFromAttribute gets a
			// line such as "&V = A", where V is the variable name and A the attribute name. For a
			// data provider grid with LoadFromDataProvider, it gets "&V = &Item.V", where Item is
			// the grid's DataProviderSdtItem variable, so the item needs a member named like the
			// variable. Other cases return an empty string.
			switch (GridType)
			{
				case GridType_Enum.UsercontrolGrid:
					if (this.BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
					{
						KBObjectReference attributeReference = new KBObjectReference(BasedOn.ObjKey);
						code.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("Variable"), attributeReference.GetName(this.FormDesignerPart.Model)));
					}
					break;
				case GridType_Enum.DataProviderGrid:
					//If the Node belongs to a DataProvider, get the datasource (set &GridVariable = &Datasource.Name).
					if (LoadFromDataProvider)
					{
						code.AppendLine(string.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
					}
					break;
				default:
					break;
			}
			return code.ToString();
		}

		#region IGridVariableNode Members
		/// <summary>
		/// The explicit interface member exposes the node's InternalName to grid code.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get { return (string)this.InternalName; }
		}
		#endregion

		/// <summary>
		/// Returns a fixed help page id.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19986;
		}

	}
}
