/*
 * Represents one variable field of a panel designer and stores every setting in the node's
 * property bag through typed get/set wrappers. IsVisibleProperty and GetDefaultValue tell the
 * property grid which settings to show and what to fill in, based on the BasedOn reference and the
 * enclosing grid or AttributesNode. GetLayout clones the layout's FieldDefinitionTable template,
 * then fills in or prunes its side-text, image and data-bound cells and trims its column styles to
 * match. GetVariables declares the backing variable from a domain or attribute, and
 * InitializeGridVariable writes the assignment that loads it inside a grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Language;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.PredefinedActionNodeTypes;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Artech.Common.Properties;
using LanviRa.Resources;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids in these ControlDef and VariableDef entries match the ones passed to
	/// GetControlNameFromId and GetVariableNameFromId below, and each name pattern embeds
	/// InternalName.
	/// </summary>
	[ControlDef("RightText", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.AlwaysVisible, "RightText_{InternalName}")]
	[ControlDef("LeftText", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.AlwaysVisible, "LeftText_{InternalName}")]
	[VariableDef("Variable", VariableVisibilityType_Enum.AlwaysVisible, "{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.AlwaysVisible, "Var_{InternalName}")]
	[ControlDef("DescriptiveImage", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.AlwaysVisible, "DescriptiveImage_{InternalName}")]
	[IconDef("InvisibleVar", @"LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipVariable", @"LanviRa.Resources.Icons, NoSkipVariable", typeof(LanviRa.Resources.Icons))]
    [ControlDef("FieldContainer", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.AlwaysVisible, "FieldContainer_{InternalName}")]
	[IconDef("Variable", @"LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
    [NodeDefinition("Variable", false, @"LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "NoSkip:Visible:Required")]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		/// <summary>
		/// The icon reflects only the Visible and NoSkip flags.
		/// </summary>
		public override string ImageName => IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false);

		/// <summary>
		/// Falls back to the base caption while no internal name has been typed.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				return InternalName;
			}
		}

		public override string CandidateInternalName
		{
			get
			{
				// When no candidate name has been set and the field is based on an attribute, the
				// attribute's name is proposed, so an attribute-based node starts out named after
				// it.
				return string.IsNullOrEmpty(_candidateInternalName) && BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute
					? KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey).Name
					: base.CandidateInternalName;
			}
		}

		/// <summary>
		/// GetVariables and InitializeGridVariable dereference BasedOn without a null check, so the
		/// NotNull rule is relied on there.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this only for attribute-based fields inside a grid that has no
		/// DataProvider.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		[System.ComponentModel.DefaultValue(true)]
		[NodePropertyDefinition]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this only when the parent grid has a DataProvider.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.DefaultValue(true)]
		[NodePropertyDefinition]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		/// <summary>
		/// GetDefaultValue fills this from the attribute title or from the domain-based
		/// InternalName.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		[NodePropertyDefinition]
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

		/// <summary>
		/// GetDefaultValue inherits this from the enclosing AttributesNode's DescriptionsLayout,
		/// when one exists.
		/// </summary>
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver((string)null)]
		[NodePropertyDefinition]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		[System.ComponentModel.DefaultValue(true)]
		[Category("Form")]
		[NodePropertyDefinition]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[System.ComponentModel.DefaultValue(false)]
		[Category("Form")]
		[NodePropertyDefinition]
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

		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public bool Enabled
		{
			get { return GetPropertyValue<bool>("Enabled"); }
			set { SetPropertyValue("Enabled", value); }
		}

		/// <summary>
		/// Hidden when DescriptionLayout is InviteMessage, because GetInviteMessage then uses
		/// Description instead.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[Category("Form")]
		[System.ComponentModel.DefaultValue("")]
		[NodePropertyDefinition]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Form")]
        [NodePropertyDefinition]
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

        [Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		[Category("Appearance")]
		[System.ComponentModel.DefaultValue(InvisibleModeEnum.KeepSpace)]
		[NodePropertyDefinition]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>
		/// LoadFromAttribute reads BasedOn from the passed property bag, so it reacts to pending
		/// edits. InviteMessage reads this node's own DescriptionLayout. Any other property is
		/// always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			var parent = GetParent<BaseGridNode>();
			if(propertyName == "LoadFromAttribute")
			{
				var basedOnType = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
				return basedOnType != null && basedOnType.BasedOn == BasedOnType.Attribute && parent != null && parent.DataProvider == null;
			}
			if(propertyName == "LoadFromDataProvider")
			{
				return parent != null && parent.DataProvider != null;
			}
			if(propertyName == "InviteMessage")
			{
				return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}
			return true;
		}

		/// <summary>
		/// Returning true means value holds a default; returning false leaves the property without
		/// one. Class and DescriptionLayout report false when no value could be found.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if(propertyName == "Description")
			{
				var basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
				// A missing BasedOn yields an empty description rather than no default.
				if(basedOn == null)
				{
					value = "";
					return true;
				}
				if(basedOn.BasedOn == BasedOnType.Attribute)
				{
					// The direct cast throws if the referenced key is not an Attribute.
					var attribute = (Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);
					value = attribute.ContextualTitleProperty;
					return true;
				}
				if(basedOn.BasedOn == BasedOnType.Domain)
				{
					// If ToSingular returns "CustomerName", the regex puts a space between each
					// lowercase-uppercase pair, giving "Customer Name".
					value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
					return true;
				}
				return false;
			}
			if(propertyName == "Class")
			{
				// Only a direct AttributesNode parent supplies a class. Otherwise no default is
				// reported.
				if(this.Parent is AttributesNode)
					value = (this.Parent as AttributesNode).DefaultAttributeClass;
				return value != null;
			}
			if(propertyName == "Enabled")
			{
				value = this.Parent is AttributesNode ? (this.Parent as AttributesNode).GetDefaultAttributeEnabledValue() : true;
				return true;
			}
			if(propertyName == "Readonly")
			{
				// Outside an AttributesNode, the field defaults to read-only when its grandparent
				// is a grid. This also assumes Parent is non-null.
				value = this.Parent is AttributesNode
					? (this.Parent as AttributesNode).GetDefaultAttributeReadonlyValue()
					: this.Parent.Parent != null && this.Parent.Parent is BaseGridNode;
				return true;
			}
			if(propertyName == "DescriptionLayout")
			{
				// Unlike Class, this uses GetParent rather than the direct Parent.
				var parentNodeWithDescriptionLayout = this.GetParent<AttributesNode>();
				if(parentNodeWithDescriptionLayout != null)
					value = parentNodeWithDescriptionLayout.DescriptionsLayout;

				return value != null;
			}
			return false;
		}

		/// <summary>
		/// Throws SDPanelDesignerException when the layout has no FieldDefinitionTable. Each Update
		/// step edits the same copy, and the container gets its control name last.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode fieldDefinitionTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]",
				"FieldDefinitionTable"));
			if(fieldDefinitionTable == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists,
					"FieldDefinitionTable"));
			// ImportNode deep-copies the template into a new document, so pruning leaves
			// layoutRoot's template intact.
			XmlNode field = new XmlDocument().ImportNode(fieldDefinitionTable, true);

            UpdateSideTextContent(field, "LeftText", LeftText, GetControlNameFromId("LeftText"));
            UpdateSideTextContent(field, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(field);
			UpdateDescriptiveImage(field);
			UpdateColumnsProperty(field);
			SDLayoutHelper.SetProperty(field, "controlName", GetControlNameFromId("FieldContainer"));
			return field.OuterXml;
		}

		/// <summary>
		/// The template's columnsStyle must hold at least four entries: image, left text, field and
		/// right text. For "a;b;c;d" with no image anywhere among the siblings, LeftText set and
		/// RightText empty, the result is "b;c". If the attribute is absent, the columns are left
		/// alone.
		/// </summary>
		void UpdateColumnsProperty(XmlNode tableNode)
		{
			if(tableNode.Attributes["columnsStyle"] == null)
				return;

			string[] column = tableNode.Attributes["columnsStyle"].Value.Split(';');

			List<string> columnsStyle = new List<string>();

	        // The image column is kept whenever any sibling has an image. UpdateDescriptiveImage
	        // keeps the image cell under the same condition, so the column styles stay in step
	        // with the cells.
	        if (AnySiblingContainsImage())
		        columnsStyle.Add(column[0]);
	        if (!string.IsNullOrEmpty(LeftText))
		        columnsStyle.Add(column[1]);
	        columnsStyle.Add(column[2]);
	        if (!string.IsNullOrEmpty(RightText))
		        columnsStyle.Add(column[3]);
			string columnsStyleString = string.Join(";", columnsStyle.ToArray());
			tableNode.Attributes["columnsStyle"].Value = columnsStyleString;
		}

		/// <summary>
		/// With an image set, the template must contain the DescriptiveImage control, which gets
		/// the image and a control name. Without one, the control is removed, and its parent cell
		/// is removed too unless a sibling still needs the column.
		/// </summary>
		void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode controlNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]",
				"DescriptiveImage"));
			XmlNode node;
			if(DescriptiveImage != null)
			{
				if(controlNode == null)
					throw new SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists,
						"DescriptiveImage"));
				SDLayoutHelper.SetProperty(controlNode, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(controlNode, "controlName", GetControlNameFromId("DescriptiveImage"));
				return;
			}

			if(controlNode == null)
				return;
			node = controlNode.ParentNode;
			node.RemoveChild(controlNode);
			if(AnySiblingContainsImage())
				return;
			node.ParentNode.RemoveChild(node);
		}

		/// <summary>
		/// Only children implementing IDescriptiveImageNode count, and only when their
		/// DescriptiveImage is set.
		/// </summary>
		bool AnySiblingContainsImage()
		{
			return Parent.Children
				.Where(a => a is IDescriptiveImageNode)
				.Any(a => (a as IDescriptiveImageNode)?.DescriptiveImage != null);
		}

		/// <summary>
		/// Builds all data-binding properties first and then copies them onto the template's data
		/// element. That element is bound to the placeholder "&amp;Variable", and its attribute is
		/// rewritten to this node's real variable name.
		/// </summary>
		void UpdateFieldContent(XmlNode tableNode)
		{
			var props = new Dictionary<string, object>();

			// Control info properties go into the dictionary before the field's own settings are
			// written.
			AddControlInfoToProperties(props);
			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", Readonly);
			// A null Class writes nothing, so the template's class value is left unchanged.
			if(Class != null)
			{
				SDLayoutHelper.SetProperty(ref props, "class", Class);
			}
			SDLayoutHelper.SetProperty(ref props, "visible", Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", Enabled);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

			// The template must contain a data element bound to "&Variable". Otherwise the whole
			// layout generation fails.
			XmlNode dataBind = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if(dataBind == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			foreach(var pair in props)
			{
				SDLayoutHelper.SetProperty(dataBind, pair.Key, pair.Value);
			}
		}

		void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			var controlInfoNode = GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				controlInfoNode.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// Empty content removes the textblock and its enclosing cell, in step with
		/// UpdateColumnsProperty dropping that column. Non-empty content requires the textblock to
		/// exist, then sets its caption and control name.
		/// </summary>
		void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode controlNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]",
				textblockControlName));
			XmlNode node;
			if(string.IsNullOrEmpty(content))
			{
				if(controlNode != null)
				{
					node = controlNode.ParentNode;
					node.RemoveChild(controlNode);
					node.ParentNode.RemoveChild(node);
				}
				return;
			}

			if(controlNode == null)
				throw new SDPanelDesignerException(String.Format(Messages.SDNoTextblockWithControlNameExists,
					textblockControlName));
			SDLayoutHelper.SetProperty(controlNode, "caption", content);
			SDLayoutHelper.SetProperty(controlNode, "controlName", controlName);
		}

		string GetInviteMessage()
		{
			// In InviteMessage layout the description itself becomes the invite message.
			return DescriptionLayout != DescriptionLayoutEnum.InviteMessage ? this.InviteMessage : Description;
		}

		LabelPositionEnum GetLabelPosition()
		{
			// InviteMessage maps to no label, since the description is shown inside the field
			// instead.
			switch(DescriptionLayout)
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
					// Any layout value not listed above stops generation, naming the layout and
					// this node.
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout,
						DescriptionLayout, InternalName));
			}
		}

		/// <summary>
		/// Runs lazily and yields exactly one variable. Any BasedOn other than Domain is treated as
		/// an attribute, and the "as" casts leave the base unset if the key has another type.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			var variable = new Variable(varPart);
			if(BasedOn.BasedOn == BasedOnType.Domain)
				variable.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
			else
				variable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
			yield return new FormVariable(variable, "Variable");
		}

		/// <summary>
		/// For a DataProvider grid with a variable named Price and an item variable named Item,
		/// this emits "&amp;Price = &amp;Item.Price". In a scan grid it emits "&amp;Price = "
		/// followed by the attribute name. In every other case it returns an empty string.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder initialization = new StringBuilder();
			if(GridType == GridType_Enum.DataProviderGrid && LoadFromDataProvider)
				initialization.AppendLine(string.Format("&{0} = &{1}.{0}",
					GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			else if(GridType == GridType_Enum.ScanGrid && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
			{
				var attribute = new KBObjectReference(BasedOn.ObjKey);
				initialization.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("Variable"), attribute.GetName(FormDesignerPart.Model)));
			}
			return initialization.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19986;
		}

		/// <summary>
		/// Exposes the node's InternalName through the grid-variable interface.
		/// </summary>
		string IGridVariableNode.InternalName => InternalName;
	}
}
