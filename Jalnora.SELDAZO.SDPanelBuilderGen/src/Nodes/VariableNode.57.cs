/*
 * Defines a designer node for one panel variable that is based on either an attribute or a domain.
 * Its settings live in the node's property bag through GetPropertyValue and SetPropertyValue. The
 * designer asks IsVisibleProperty and GetDefaultValue about them, and both answers depend on the
 * nearest grid or AttributesNode above the node. GetLayout copies the "FieldDefinitionTable"
 * template from the layout and fills it from those settings. GetVariables declares the single
 * backing variable, and InitializeGridVariable emits the assignment that loads it inside a grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Udm.Framework;
using Jalnora.Common.Helpers.Language;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared by these ControlDef and VariableDef attributes ("FieldContainer",
	/// "LeftText", "RightText", "Variable", "DescriptiveImage") are the keys that GetLayout,
	/// GetVariables and InitializeGridVariable pass to GetControlNameFromId and
	/// GetVariableNameFromId.
	/// </summary>
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "NoSkip:Visible:Required")]
	[VariableDef("Variable", VariableVisibilityType_Enum.Private, "{InternalName}", true)]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(Icons))]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(Icons))]
	[ControlDef("FieldContainer", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "FieldContainer_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "LeftText_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "RightText_{InternalName}", false)]
	[ControlDef("Variable", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "Var_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "DescriptiveImage_{InternalName}", false)]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		/// <summary>
		/// GetVariables and InitializeGridVariable read BasedOn.BasedOn without a null check, so
		/// they depend on this property being set.
		/// </summary>
		[NodePropertyDefinition(NotNull=true)]
		public BasedOnReference BasedOn
		{
			get {  return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set {  SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this only for attribute-based variables inside a grid without a
		/// data provider. InitializeGridVariable reads it only for free-style grids.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		[DefaultValue(true)]
		public bool LoadFromAttribute 
		{
			get {  return GetPropertyValue<bool>("LoadFromAttribute"); }
			set {  SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// Shown only when the enclosing grid has a DataProvider, and read only for data-provider
		/// grids.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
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

		/// <summary>
		/// When this is null, GetLayout strips the image from the template. AnySiblingContainsImage
		/// also reads this value on every sibling.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

		/// <summary>
		/// The default comes from the nearest AttributesNode. The value decides both the label
		/// position and whether Description doubles as the invite message.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver(null)]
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

		/// <summary>
		/// Hidden when DescriptionLayout is InviteMessage, because GetInviteMessage then uses
		/// Description instead.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		/// <summary>
		/// When empty, GetLayout removes this text's cell and drops its column from columnsStyle.
		/// </summary>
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

		[NodePropertyDefinition]
		[Category("Appearance")]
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

		[NodePropertyDefinition]
		[Category("Appearance")]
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

		public override string ImageName
		{
			// Only Visible and NoSkip affect the icon; the other two flags are fixed to false.
			get { return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false); }
		}

		public override string InternalCaption
		{
			get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
		}

		public override string CandidateInternalName
		{
			get
			{
				// An explicitly stored candidate wins. Otherwise an attribute-based variable
				// proposes the attribute's own name, and every other case falls back to the base
				// rule.
				if (!string.IsNullOrEmpty(_candidateInternalName))
					return base.CandidateInternalName;
				if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
					return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey).Name;
				return base.CandidateInternalName;
			}
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// This is null when the node is not inside a grid, and then both Load properties are
			// hidden. Every property not listed below is visible.
			BaseGridNode baseGridNode = GetParent<BaseGridNode>();

			switch (propertyName)
			{
				case "LoadFromAttribute":
					{
						BasedOnReference basedOnReference = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");

						if (basedOnReference == null)
							return false;

						// Inside a grid, at most one of the two Load properties is visible.
						// LoadFromAttribute is shown only when the grid has no data provider, and
						// LoadFromDataProvider only when it has one.
						if (basedOnReference.BasedOn == BasedOnType.Attribute)
							return baseGridNode != null ? baseGridNode.DataProvider == null : false;
                        
						return false;
					}
				case "LoadFromDataProvider":
					return baseGridNode != null ? baseGridNode.DataProvider != null : false;
				case "InviteMessage":
					return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}

			return true;
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Returning true means value holds the default. Returning false leaves the property
			// without a computed default.
			value = null;

			switch (propertyName)
			{
				case "Description":
					BasedOnReference basedOn1 = properties.GetPropertyValue<BasedOnReference>("BasedOn");

					if (basedOn1 == null)
					{
						value = String.Empty;
						return true;
					}

					if (basedOn1.BasedOn == BasedOnType.Attribute)
					{
						Genexus.Common.Objects.Attribute attribute = (Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, basedOn1.ObjKey);

						value = attribute.ContextualTitleProperty;
						return true;
					}

					if (basedOn1.BasedOn == BasedOnType.Domain)
					{
						// The name is made singular, then a space is put at each
						// lowercase-to-uppercase boundary. If ToSingular returns "CustomerName",
						// the result is "Customer Name". "HTTPCode" is unchanged, because no
						// lowercase letter precedes an uppercase one.
						value = System.Text.RegularExpressions.Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
						return true;
					}

					// Any BasedOn kind other than Attribute or Domain gets no Description default.
					value = null;
					return false;
				case "Class":
					// Only a direct AttributesNode parent supplies a class. A null class from it
					// also means no default.
					if (Parent is AttributesNode)
						value = ((AttributesNode)Parent).DefaultAttributeClass;

					return value != null;
				case "Enabled":
					if (Parent is AttributesNode)
						value = ((AttributesNode)Parent).GetDefaultAttributeEnabledValue();
					else
						value = true;

					return true;
				case "Readonly":
					// Outside an AttributesNode, the variable defaults to readonly when its
					// grandparent is a grid. This reads Parent.Parent, so it expects the node to
					// have a parent.
					if (Parent is AttributesNode)
						value = ((AttributesNode)Parent).GetDefaultAttributeReadonlyValue();
					else
						value = Parent.Parent != null && Parent.Parent is BaseGridNode;

					return true;
				case "DescriptionLayout":
					// Unlike the cases above, this searches ancestors with GetParent rather than
					// testing only the direct Parent.
					AttributesNode attributesNode = GetParent<AttributesNode>();

					if (attributesNode != null)
						value = attributesNode.DescriptionsLayout;

					return value != null;
			}

			return false;
		}

		/// <summary>
		/// The template table must exist, or an SDPanelDesignerException is thrown. It is
		/// deep-copied into a new XmlDocument, so the edits below never touch layoutRoot. The copy
		/// is then filled, and the copy's XML is returned.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode fieldNode = layoutRoot.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", "FieldDefinitionTable"));

			if (fieldNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			XmlNode tableNode = new XmlDocument().ImportNode(fieldNode, true);

			UpdateSideTextContent(tableNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(tableNode, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(tableNode);
			UpdateDescriptiveImage(tableNode);
			UpdateColumnsProperty(tableNode);
			SDLayoutHelper.SetProperty(tableNode, "controlName", GetControlNameFromId("FieldContainer"));

			return tableNode.OuterXml;
		}

		/// <summary>
		/// columnsStyle is expected to hold at least four ';'-separated entries: image, left text,
		/// field and right text. For example, "10%;20%;50%;20%" with no sibling image, LeftText
		/// "Qty" and no RightText becomes "20%;50%".
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			string[] currentProp = tableNode.Attributes["columnsStyle"].Value.Split(';');

			List<string> listProps = new List<string>();
			
			// The image column stays whenever any sibling has an image. This keeps the columns
			// aligned across sibling fields.
			if (AnySiblingContainsImage())
				listProps.Add(currentProp[0]);

			if (!string.IsNullOrEmpty(LeftText))
				listProps.Add(currentProp[1]);

			listProps.Add(currentProp[2]);

			if (!string.IsNullOrEmpty(RightText))
				listProps.Add(currentProp[3]);

			string prop = string.Join(";", listProps.ToArray());
			tableNode.Attributes["columnsStyle"].Value = prop;
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			// A set image requires the template cell, and a missing cell throws. Without an image,
			// only the image element is removed. Its cell goes too, but only when no sibling has
			// an image, which mirrors the column rule in UpdateColumnsProperty.
			XmlNode descriptiveImageCell = tableNode.SelectSingleNode(string.Format(@".//image[@controlName=""{0}""]", "DescriptiveImage"));

			if (DescriptiveImage != null)
			{
				if (descriptiveImageCell == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

				SDLayoutHelper.SetProperty(descriptiveImageCell, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(descriptiveImageCell, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else
			{
				if (descriptiveImageCell != null)
				{
					XmlNode parentNode = descriptiveImageCell.ParentNode;
					parentNode.RemoveChild(descriptiveImageCell);

					if (!AnySiblingContainsImage())
						parentNode.ParentNode.RemoveChild(parentNode);
				}
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Parent.Children includes this node itself, so its own image counts.
			return (Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => ((IDescriptiveImageNode)a).DescriptiveImage != null));
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			// Properties from a child ControlInfoNode are gathered first, then the field's own
			// settings. All of them are copied onto the template's data element.
			Dictionary<string, object> props = new Dictionary<string, object>();

			AddControlInfoToProperties(props);

			// The "&" prefix marks a variable reference, the same form InitializeGridVariable
			// emits.
			SDLayoutHelper.SetProperty(ref props, "attribute", string.Concat("&", GetVariableNameFromId("Variable")));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", Readonly);

			if (Class != null)
				SDLayoutHelper.SetProperty(ref props, "class", Class);

			SDLayoutHelper.SetProperty(ref props, "visible", Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", Enabled);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

			// The template marks the field with the placeholder "&Variable". The loop below
			// overwrites that attribute with the real variable name.
			XmlNode dataNode = tableNode.SelectSingleNode(@".//data[@attribute=""&Variable""]");

			if (dataNode == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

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

		/// <summary>
		/// With content, the named textblock must exist, and a missing one throws. Without content,
		/// the textblock and its enclosing cell are both removed, because UpdateColumnsProperty
		/// always drops that column when the text is empty.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode currentNode = tableNode.SelectSingleNode(string.Format(@".//textblock[@controlName=""{0}""]", textblockControlName));

			if (!string.IsNullOrEmpty(content))
			{
				if (currentNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

				SDLayoutHelper.SetProperty(currentNode, "caption", content);
				SDLayoutHelper.SetProperty(currentNode, "controlName", controlName);
			}
			else
			{
				if (currentNode != null)
				{
					XmlNode parentNode = currentNode.ParentNode;
					parentNode.RemoveChild(currentNode);
					parentNode.ParentNode.RemoveChild(parentNode);
				}
			}
		}

		private string GetInviteMessage()
		{
			// In InviteMessage layout, the label is hidden by GetLabelPosition and Description is
			// shown as the hint instead.
			return DescriptionLayout != DescriptionLayoutEnum.InviteMessage ? InviteMessage : Description;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// InviteMessage and None both hide the label. Any unlisted value throws, and the
			// message carries the layout and the node name.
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
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
			}
		}

		/// <summary>
		/// Yields exactly one variable with id "Variable". A domain base sets DomainBasedOn, and
		/// anything else sets AttributeBasedOn. The "as" casts leave the property null when the key
		/// resolves to another object type.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Genexus.Common.Variable formVar = new Jalnora.Genexus.Common.Variable(varPart);

			if (BasedOn.BasedOn == BasedOnType.Domain)
				formVar.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
			else
				formVar.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

			yield return new FormVariable(formVar, "Variable");
		}

		/// <summary>
		/// Returns source lines that load the variable in a grid. With variable "Amount" based on
		/// attribute "InvoiceAmount" in a free-style grid, it yields "&amp;Amount = InvoiceAmount".
		/// In a data-provider grid whose item variable is "Item", it yields "&amp;Amount =
		/// &amp;Item.Amount", because the item member is assumed to share the variable's name.
		/// Other grid types, or a cleared Load flag, give an empty string.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder str = new StringBuilder();

			if (GridType == GridType_Enum.FreeStyleGrid)
			{
				if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
				{
					Jalnora.Architecture.Common.Objects.KBObjectReference reference = new KBObjectReference(BasedOn.ObjKey);

					str.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("Variable"), reference.GetName(FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid && LoadFromDataProvider)
				str.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));

			return str.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19986;
		}

		/// <summary>
		/// Explicit interface member that forwards the node's own InternalName.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get { return InternalName; }
		}
	}
}
