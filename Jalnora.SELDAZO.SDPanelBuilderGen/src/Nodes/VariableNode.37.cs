/*
 * Represents one form variable in the panel designer, stores its settings as named property
 * values, and produces the layout XML, variable declaration and grid initialization code for that
 * variable. GetLayout deep-copies the template table named FieldDefinitionTable and removes or
 * fills the left and right text cells, the data field and the descriptive image. It then trims the
 * columnsStyle list so it matches the cells that were kept. Defaults for Enabled, Readonly, Class
 * and DescriptionLayout come from an enclosing AttributesNode when one exists, and Description is
 * derived from the attribute or domain the variable is based on.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared in these attributes (LeftText, RightText, Variable, DescriptiveImage,
	/// FieldContainer) are the same ones later passed to GetControlNameFromId and
	/// GetVariableNameFromId in this class.
	/// </summary>
	[ControlDef("RightText", ControlType_Enum.DesignerOnly, ControlVisibilityType_Enum.Hidden, "RightText_{InternalName}")]
	[ControlDef("LeftText", ControlType_Enum.DesignerOnly, ControlVisibilityType_Enum.Hidden, "LeftText_{InternalName}")]
	[VariableDef("Variable", VariableVisibilityType_Enum.Hidden, "{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.DesignerOnly, ControlVisibilityType_Enum.Hidden, "Var_{InternalName}")]
	[ControlDef("DescriptiveImage", ControlType_Enum.DesignerOnly, ControlVisibilityType_Enum.Hidden, "DescriptiveImage_{InternalName}")]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(LanviRa.Resources.Icons))]
	[ControlDef("FieldContainer", ControlType_Enum.DesignerOnly, ControlVisibilityType_Enum.Hidden, "FieldContainer_{InternalName}")]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "NoSkip:Visible:Required")]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		/// <summary>
		/// Overrides the ImageName property
		/// </summary>
		public override string ImageName
		{
			get
			{
				// The icon depends only on Visible and NoSkip; the other two flags are passed as
				// fixed false values.
				return IconHelper.GetIconNameFromProperties(false, this.Visible, this.NoSkip, false);
			}
		}

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption while the node has no internal name yet.
				if (string.IsNullOrEmpty(this.InternalName))
				{
					return base.InternalCaption;
				}
				else
				{
					return this.InternalName;
				}
			}
		}

		/// <summary>
		/// Return value of candidate internal name.
		/// </summary>
		public override string CandidateInternalName
		{
			get
			{
				// An explicitly set candidate name wins. Otherwise an attribute-based variable
				// proposes the attribute's own name, and domain-based or unset variables fall back
				// to the base value.
				if (!string.IsNullOrEmpty(this._candidateInternalName))
					return base.CandidateInternalName;
				if (this.BasedOn != null)
				{
					if (BasedOn.BasedOn == BasedOnType.Attribute)
						return KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey).Name;
				}
				return base.CandidateInternalName;
			}
		}

		/// <summary>
		/// GetVariables and InitializeGridVariable read BasedOn.BasedOn without a null check.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this only for attribute-based variables inside a grid that has
		/// no data provider.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this only inside a grid whose DataProvider is set.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		/// <summary>
		/// When no value is stored, the default comes from the "Description" case in
		/// GetDefaultValue.
		/// </summary>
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

		[BaseDesignerNodeDefaultValueResolver]
		[Category("Form")]
		[NodePropertyDefinition]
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

		[DefaultValue(false)]
		[Category("Form")]
		[NodePropertyDefinition]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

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

		[Category("Form")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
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
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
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
		/// The two Load flags are mutually exclusive in the grid: LoadFromAttribute needs an
		/// attribute-based BasedOn and a grid without a data provider, and LoadFromDataProvider
		/// needs a grid with one. Outside a grid, neither flag is shown.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode grid = this.GetParent<BaseGridNode>();

			if (propertyName == "LoadFromAttribute")
			{
				// BasedOn is read from the supplied bag rather than from this node's own property.
				BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
				if (basedOn == null)
					return false;

				if (basedOn.BasedOn != BasedOnType.Attribute)
					return false;

				if (grid != null)
					return (grid.DataProvider == null);
				return false;
			}

			if (propertyName == "LoadFromDataProvider")
			{
				if (grid != null)
					return (grid.DataProvider != null);
				return false;
			}

			// Under the InviteMessage layout, the Description is used as the invite text (see
			// GetInviteMessage), so the separate field is hidden.
			if (propertyName == "InviteMessage")
				return (this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage);

			return true;
		}

		/// <summary>
		/// Returns true only when a default was produced. Class and DescriptionLayout return false
		/// when no AttributesNode supplies a value, and unknown property names always return false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			BasedOnReference basedOn;
			value = null;
			switch (propertyName)
			{
				case "Enabled":
					if (this.Parent is AttributesNode)
						value = ((AttributesNode)this.Parent).GetDefaultAttributeEnabledValue();
					else
						value = true;
					break;
				case "Readonly":
					if (this.Parent is AttributesNode)
						value = ((AttributesNode)this.Parent).GetDefaultAttributeReadonlyValue();
					else
						value = this.Parent.Parent != null && this.Parent.Parent is BaseGridNode;
					break;
				case "Class":
					if (this.Parent is AttributesNode)
						value = ((AttributesNode)this.Parent).DefaultAttributeClass;
					return value != null;
				case "DescriptionLayout":
					// Unlike the Class case, this uses GetParent instead of testing the direct
					// Parent.
					AttributesNode attributesNode = this.GetParent<AttributesNode>();
					if (attributesNode != null)
						value = attributesNode.DescriptionsLayout;
					return value != null;
				case "Description":
					basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					string internalName = properties.GetPropertyValue<string>("InternalName");
					if (basedOn == null)
						value = "";
					else if (basedOn.BasedOn == BasedOnType.Attribute)
					{
						// The cast assumes the key resolves to an Attribute; the default is that
						// attribute's contextual title.
						Jalnora.Genexus.Common.Objects.Attribute attribute =
							(Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
						value = attribute.ContextualTitleProperty;
					}
					else if (basedOn.BasedOn == BasedOnType.Domain)
						value = Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(internalName), "([a-z])([A-Z])", "$1 $2");
					else
						return false;
					break;
				default:
					value = null;
					return false;
			}

			return true;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (tableNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// ImportNode into a fresh XmlDocument gives a deep copy, so the removals below never
			// alter the shared template and each call starts from the full table.
			XmlNode tableNodeForVariable = new XmlDocument().ImportNode(tableNode, true);

			// Side texts and the image must be handled before UpdateColumnsProperty, which trims
			// the column list to match whichever cells these steps keep.
			UpdateSideTextContent(tableNodeForVariable, "LeftText", this.LeftText, this.GetControlNameFromId("LeftText"));
			UpdateSideTextContent(tableNodeForVariable, "RightText", this.RightText, this.GetControlNameFromId("RightText"));

			this.UpdateFieldContent(tableNodeForVariable);
			this.UpdateDescriptiveImage(tableNodeForVariable);
			this.UpdateColumnsProperty(tableNodeForVariable);

			SDLayoutHelper.SetProperty(tableNodeForVariable, "controlName", this.GetControlNameFromId("FieldContainer"));

			return tableNodeForVariable.OuterXml;
		}

		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			// The template's columnsStyle is read as four ';'-separated entries in the order
			// image, left caption, field, right caption. Take "10%;20%;50%;20%" with no image
			// anywhere among the siblings, a LeftText and no RightText: the result is "20%;50%".
			if (tableNode.Attributes["columnsStyle"] != null)
			{
				const int IMAGE = 0;
				const int LEFTCAPTION = 1;
				const int FIELD = 2;
				const int RIGHTCAPTION = 3;

				//Sets the Image column size
				var columnsStyle = tableNode.Attributes["columnsStyle"].Value.Split(';');
				var columns = new List<string>();
				// The image column is kept whenever any sibling has an image, which matches
				// UpdateDescriptiveImage leaving the empty image cell in place in that case.
				if (this.AnySiblingContainsImage())
					columns.Add(columnsStyle[IMAGE]);
				if (!string.IsNullOrEmpty(this.LeftText))
					columns.Add(columnsStyle[LEFTCAPTION]);
				columns.Add(columnsStyle[FIELD]);
				if (!string.IsNullOrEmpty(this.RightText))
					columns.Add(columnsStyle[RIGHTCAPTION]);

				var newColumsStyle = string.Join(";", columns.ToArray());
				tableNode.Attributes["columnsStyle"].Value = newColumsStyle;
			}
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imgNode = tableNode.SelectSingleNode(
					string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			// A set image requires the template to contain the DescriptiveImage control; otherwise
			// the method throws.
			if (this.DescriptiveImage != null)
			{
				if (imgNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				SDLayoutHelper.SetProperty(imgNode, "image", this.DescriptiveImage);
				SDLayoutHelper.SetProperty(imgNode, "controlName", this.GetControlNameFromId("DescriptiveImage"));
			}
			else if (imgNode != null)
			{
				// The image element is always removed when no image is set, but its cell is
				// removed only when no sibling shows an image either.
				XmlNode parent = imgNode.ParentNode;
				parent.RemoveChild(imgNode);
				//Erase the image cell to recover the layout when no sibling shows an image
				if (!this.AnySiblingContainsImage())
					parent.ParentNode.RemoveChild(parent);
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Only children implementing IDescriptiveImageNode are inspected.
			return this.Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => ((IDescriptiveImageNode)a).DescriptiveImage != null);
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			// Properties from a ControlInfoNode child are added first, and then the node's own
			// values are set on the same dictionary.
			Dictionary<string, object> props = new Dictionary<string, object>();

			this.AddControlInfoToProperties(props);

			// The field refers to the generated variable name prefixed with '&'.
			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + this.GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", this.GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", this.Readonly);

			if (this.Class != null)
				SDLayoutHelper.SetProperty(ref props, "class", this.Class);

			SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", this.Enabled);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", this.GetInviteMessage());

			// The template field must be a data element with attribute "&Variable". Every
			// collected property is then written onto it.
			XmlNode node = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (node == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (KeyValuePair<string, object> keyValue in props)
			{
				SDLayoutHelper.SetProperty(node, keyValue.Key, keyValue.Value);
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode control = base.GetChildByType<ControlInfoNode>();
			if (control != null)
			{
				control.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// Empty content removes the textblock and also its containing cell, so the table loses
		/// that column's cell. Non-empty content requires the textblock to exist, and it receives
		/// the caption and the generated control name.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode contentNode = tableNode.SelectSingleNode(
				string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			//Only if content is empty, we remove the text cell completely
			if (string.IsNullOrEmpty(content))
			{
				if (contentNode != null)
				{
					XmlNode parent = contentNode.ParentNode;
					//Erase the unnecesary textblock 
					parent.RemoveChild(contentNode);
					parent.ParentNode.RemoveChild(parent);
				}
				return;
			}

			if (contentNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
			SDLayoutHelper.SetProperty(contentNode, "caption", content);
			SDLayoutHelper.SetProperty(contentNode, "controlName", controlName);
		}

		private string GetInviteMessage()
		{
			// Under the InviteMessage layout, the Description doubles as the invite text while
			// GetLabelPosition hides the label.
			if (this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
				return this.InviteMessage;
			return this.Description;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// InviteMessage and None both map to no label, the other layouts map one-to-one, and
			// any other value throws with the node's internal name.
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
		/// Declares exactly one variable with id "Variable". A Domain key sets DomainBasedOn, and
		/// any other kind is tried as an Attribute; the 'as' cast leaves it null if the object is
		/// not one.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varPart);
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
				var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
			else
				var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			yield return new FormVariable(var, "Variable");
		}

		#region IGridVariableNode Members

		/// <summary>
		/// Builds one assignment line or an empty string. In a DataProviderGrid, a variable named
		/// Name with an item variable named Item gives "&amp;Name = &amp;Item.Name". In other
		/// grids, an attribute-based variable with LoadFromAttribute set is assigned from the
		/// attribute, as in "&amp;Name = CustomerName".
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder builder = new StringBuilder();
			if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (LoadFromDataProvider)
					builder.AppendLine(string.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			else if (this.BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
			{
				KBObjectReference objRef = new KBObjectReference(this.BasedOn.ObjKey);
				builder.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("Variable"), objRef.GetName(this.FormDesignerPart.Model)));
			}
			return builder.ToString();
		}

		/// <summary>
		/// Forwards the interface member to the node's own InternalName.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get { return this.InternalName; }
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 19986;
		}
	}
}
