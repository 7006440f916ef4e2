/*
 * Represents one variable field on a panel, from design time to generated output. It stores its
 * settings in the base node's property bag and tells the designer which properties to show and
 * what their defaults are, both taken from the BasedOn reference and the enclosing nodes. It
 * declares one form variable typed by a domain or an attribute. It builds its layout XML from a
 * cloned "FieldDefinitionTable" template, removing or filling cells. It also writes initialization
 * code lines for grid loading. GetLayout relies on its helpers running in a fixed order, because
 * the column pruning must match the cells already removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Jalnora.SELDAZO.ObjectDesigner.Interop.UDM;
using System.ComponentModel;
using Artech.Architecture.Common.Objects.Properties;
using LanviRa.Resources;
using Artech.Common.Helpers;
using System.Text.RegularExpressions;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids given as the first argument of ControlDef and VariableDef ("LeftText", "RightText",
	/// "Variable", "DescriptiveImage", "FieldContainer") are the ones passed below to
	/// GetControlNameFromId and GetVariableNameFromId.
	/// </summary>
	[ControlDef("RightText", ControlType_Enum.Text, ControlVisibilityType_Enum.OnlyIfExists, "RightText_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Text, ControlVisibilityType_Enum.OnlyIfExists, "LeftText_{InternalName}", false)]
	[VariableDef("Variable", VariableVisibilityType_Enum.OnlyIfExists, "{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Text, ControlVisibilityType_Enum.OnlyIfExists, "Var_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Text, ControlVisibilityType_Enum.OnlyIfExists, "DescriptiveImage_{InternalName}", false)]
	[IconDef("InvisibleVar", typeof(Icons), "InvisibleVar")]
	[IconDef("NoSkipVariable", typeof(Icons), "NoSkipVariable")]
	[ControlDef("FieldContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.OnlyIfExists, "FieldContainer_{InternalName}", false)]
	[IconDef("Variable", typeof(Icons), "Variable")]
	[NodeDefinition("Variable", false, typeof(Icons), "Variable", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "NoSkip:Visible:Required")]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			get
			{
				// Only Visible and NoSkip change the icon here; the first and last flags are
				// always passed as false.
				return IconHelper.GetIconNameFromProperties(false, this.Visible, this.NoSkip, false);
			}
		}

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption while the node has no internal name yet, so an
				// unnamed node still shows something.
				if (string.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;
				return this.InternalName;
			}
		}

		public override string CandidateInternalName
		{
			get
			{
				// Only when no candidate name is stored and the variable is based on a KB object
				// does it propose that object's name, for example the referenced attribute's name;
				// every other case uses the base rule.
				if (string.IsNullOrEmpty(this._candidateInternalName))
				{
					if (this.BasedOn == null || this.BasedOn.BasedOn != BasedOnType.Object)
						return base.CandidateInternalName;
					return KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey).Name;
				}
				else
					return base.CandidateInternalName;
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			// GetVariables and InitializeGridVariable read BasedOn.BasedOn directly, so they
			// depend on this NotNull property being set.
			get { return base.GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { base.SetPropertyValue("BasedOn", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		public bool LoadFromAttribute
		{
			// The designer shows this only when IsVisibleProperty allows it: the variable is
			// object-based and sits inside a grid that has no DataProvider.
			get { return base.GetPropertyValue<bool>("LoadFromAttribute"); }
			set { base.SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool LoadFromDataProvider
		{
			// Shown only inside a grid with a DataProvider; InitializeGridVariable reads it for
			// DataProviderGrid.
			get { return base.GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { base.SetPropertyValue("LoadFromDataProvider", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			// When not set explicitly, GetDefaultValue derives it from BasedOn; it also becomes
			// the invite message when DescriptionLayout is InviteMessage.
			get { return base.GetPropertyValue<string>("Description"); }
			set { base.SetPropertyValue("Description", value); }
		}

		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition()]
		public KBObjectReference DescriptiveImage
		{
			// A null reference means no image; because of AnySiblingContainsImage, it also changes
			// the layout of sibling nodes.
			get { return base.GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { base.SetPropertyValue("DescriptiveImage", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			// Defaults to the DescriptionsLayout of the nearest AttributesNode ancestor, as
			// supplied by GetDefaultValue.
			get { return base.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { base.SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return base.GetPropertyValue<bool>("Visible"); }
			set { base.SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return base.GetPropertyValue<bool>("NoSkip"); }
			set { base.SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Readonly
		{
			// Defaults come from the parent AttributesNode, or from whether the grandparent is a
			// grid (see GetDefaultValue).
			get { return base.GetPropertyValue<bool>("Readonly"); }
			set { base.SetPropertyValue("Readonly", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Enabled
		{
			get { return base.GetPropertyValue<bool>("Enabled"); }
			set { base.SetPropertyValue("Enabled", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		public string InviteMessage
		{
			// Hidden while DescriptionLayout is InviteMessage, because GetInviteMessage then uses
			// Description instead.
			get { return base.GetPropertyValue<string>("InviteMessage"); }
			set { base.SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LeftText
		{
			get { return base.GetPropertyValue<string>("LeftText"); }
			set { base.SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string RightText
		{
			get { return base.GetPropertyValue<string>("RightText"); }
			set { base.SetPropertyValue("RightText", value); }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType Class
		{
			get { return base.GetPropertyValue<ClassType>("Class"); }
			set { base.SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { base.SetPropertyValue("InvisibleMode", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Finds the nearest BaseGridNode ancestor, not only the direct parent; it is null when
			// the node is not in a grid.
			BaseGridNode gridNode = base.GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "LoadFromAttribute":
					// BasedOn is read from the passed bag, but the InviteMessage case reads this
					// node's own DescriptionLayout.
					BasedOnReference basedOnObj = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
					// Example: for an attribute-based variable in a grid whose DataProvider is
					// null, this returns true; for a domain-based one it returns false.
					if (basedOnObj != null && basedOnObj.BasedOn == BasedOnType.Object && gridNode != null)
						return gridNode.DataProvider == null;
					return false;

				case "LoadFromDataProvider":
					if (gridNode != null)
						return gridNode.DataProvider != null;
					return false;

				case "InviteMessage":
					return this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}
			// Any property not listed is always visible.
			return true;
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Returning true means this method supplied the default in value; returning false
			// means it produced none.
			value = null;
			switch (propertyName)
			{
				case "Description":
					BasedOnReference basedOnObj = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					if (basedOnObj == null)
					{
						// A missing BasedOn gives an empty description rather than no default.
						value = "";
						return true;
					}
					if (basedOnObj.BasedOn == BasedOnType.Object)
					{
						// An object-based reference is cast to Attribute, and that attribute's
						// contextual title becomes the description.
						Attribute att = (Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOnObj.ObjKey);
						value = att.ContextualTitleProperty;
						return true;
					}
					if (basedOnObj.BasedOn == BasedOnType.Domain)
					{
						// Splits camel case only where a lowercase letter is followed by an
						// uppercase one: if ToSingular yields "CustomerName", the result is
						// "Customer Name", while "URLValue" stays unchanged.
						value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
						return true;
					}
					// Any other BasedOn type drops through to the false result below.
					break;

				case "Class":
					if (this.Parent is AttributesNode)
						value = (this.Parent as AttributesNode).DefaultAttributeClass;
					// Outside an AttributesNode, value stays null and no Class default is given.
					return value != null;

				case "Enabled":
					if (this.Parent is AttributesNode)
						value = (this.Parent as AttributesNode).GetDefaultAttributeEnabledValue();
					else
						value = true;
					return true;

				case "Readonly":
					if (this.Parent is AttributesNode)
						value = (this.Parent as AttributesNode).GetDefaultAttributeReadonlyValue();
					else
						value = this.Parent.Parent != null && this.Parent.Parent is BaseGridNode;
					return true;

				case "DescriptionLayout":
					// Unlike the cases above, this looks up the nearest AttributesNode ancestor,
					// not just the direct parent.
					AttributesNode attributesNode = base.GetParent<AttributesNode>();
					if (attributesNode != null)
						value = attributesNode.DescriptionsLayout;
					return value != null;
			}

			value = null;
			return false;
		}


		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The template is found by its controlName anywhere under layoutRoot; a layout without
			// it cannot produce this field.
			XmlNode template = layoutRoot.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", "FieldDefinitionTable"));
			if (template == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// A deep import into a new XmlDocument gives an independent copy, so the removals
			// below never change layoutRoot and each call starts from the full template.
			XmlNode table = (XmlNode)new XmlDocument().ImportNode(template, true);
			UpdateSideTextContent(table, "LeftText", this.LeftText, this.GetControlNameFromId("LeftText"));
			UpdateSideTextContent(table, "RightText", this.RightText, this.GetControlNameFromId("RightText"));
			UpdateFieldContent(table);
			UpdateDescriptiveImage(table);

			// AFTER DescriptiveImage columns property must be updated
			UpdateColumnsProperty(table);
			// Renamed last, after every lookup inside the table is done.
			SDLayoutHelper.SetProperty(table, "controlName", this.GetControlNameFromId("FieldContainer"));

			return table.OuterXml;
		}

		/// <summary>
		/// columnsStyle holds ';'-separated entries: [0] image column, [1] left text, [2] field,
		/// and [3] right text. Index 2 is always read, so at least three entries are needed, and
		/// four when RightText is set. Example: "10%;20%;50%;20%" with no sibling image, empty
		/// LeftText and RightText "kg" becomes "50%;20%".
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			string[] columnsDefinition = tableNode.Attributes["columnsStyle"].Value.Split(';');
			List<string> columnsDefinitionList = new List<string>();
			// Kept when any node under the same parent has an image, including this one. This
			// matches UpdateDescriptiveImage, which keeps the empty image cell in the same case.
			if (AnySiblingContainsImage())
				columnsDefinitionList.Add(columnsDefinition[0]);
			if (!string.IsNullOrEmpty(LeftText))
				columnsDefinitionList.Add(columnsDefinition[1]);
			columnsDefinitionList.Add(columnsDefinition[2]);
			if (!string.IsNullOrEmpty(RightText))
				columnsDefinitionList.Add(columnsDefinition[3]);

			string columnsStyle = string.Join(";", columnsDefinitionList.ToArray());
			tableNode.Attributes["columnsStyle"].Value = columnsStyle;
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode descriptiveImage = tableNode.SelectSingleNode(string.Format(@".//image[@controlName=""{0}""]", "DescriptiveImage"));
			// With no image set, the image element is always removed.
			if (DescriptiveImage == null)
			{
				if (descriptiveImage != null)
				{
					// Image should not be visible
					XmlNode imageCell = descriptiveImage.ParentNode;
					imageCell.RemoveChild(descriptiveImage);
					// The empty cell stays when a sibling has an image, so this table's cell count
					// still matches the image column kept by UpdateColumnsProperty.
					if (!AnySiblingContainsImage())
						imageCell.ParentNode.RemoveChild(imageCell);
				}
				return;
			}

			// here, DescriptiveImage is not null
			if (descriptiveImage == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

			// Fills the template's image element with the chosen image and this node's control
			// name.
			SDLayoutHelper.SetProperty(descriptiveImage, "image", this.DescriptiveImage);
			SDLayoutHelper.SetProperty(descriptiveImage, "controlName", this.GetControlNameFromId("DescriptiveImage"));
		}

		private bool AnySiblingContainsImage()
		{
			// Parent.Children includes this node, so a node with its own image always gets true.
			return this.Parent.Children
				.Where(a => a is IDescriptiveImageNode)
				.Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			// Values are gathered first and written to the XML element only after the placeholder
			// is found, so a missing placeholder throws before anything is written.
			Dictionary<string, object> props = new Dictionary<string, object>();

			AddControlInfoToProperties(props);

			// Replaces the template's "&Variable" placeholder with the real variable name,
			// prefixed by '&' like the placeholder.
			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + this.GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", this.GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", this.Readonly);
			// A null Class is left out, so the template's own class value stays.
			if (this.Class != null)
				SDLayoutHelper.SetProperty(ref props, "class", this.Class);
			SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", this.Enabled);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", this.GetInviteMessage());

			// The template must contain a data element bound to the literal "&Variable"; it is
			// matched before the attribute value is replaced.
			XmlNode nodeItem = tableNode.SelectSingleNode(@".//data[@attribute=""&Variable""]");
			if (nodeItem == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (KeyValuePair<string, object> item in props)
				SDLayoutHelper.SetProperty(nodeItem, item.Key, item.Value);

		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// The ControlInfoNode child is optional; when it exists, its settings are added to the
			// same dictionary ahead of the field's own values.
			var node = GetChildByType<ControlInfoNode>();
			if (node != null)
				node.SetControlInfoProperties(props);
		}

		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textblock = tableNode.SelectSingleNode(string.Format(@".//textblock[@controlName=""{0}""]", textblockControlName));

			// Empty content removes both the textblock and its cell, so UpdateColumnsProperty's
			// removal of column 1 or 3 matches the remaining cells.
			if (string.IsNullOrEmpty(content))
			{
				// textblock shouldn't show
				if (textblock != null)
				{
					XmlNode textblockCell = textblock.ParentNode;
					textblockCell.RemoveChild(textblock);
					textblockCell.ParentNode.RemoveChild(textblockCell);
				}
				return;
			}

			// Non-empty content with no matching textblock in the template throws instead of being
			// silently lost.
			if (textblock == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

			SDLayoutHelper.SetProperty(textblock, "caption", content);
			SDLayoutHelper.SetProperty(textblock, "controlName", controlName);
		}

		private string GetInviteMessage()
		{
			// Example: with layout InviteMessage and Description "Email", the invite message is
			// "Email" and GetLabelPosition returns None, so the text appears only inside the
			// field.
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return this.Description;

			return this.InviteMessage;
		}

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
			}

			// Any layout value not mapped above throws, and the message names the layout and the
			// node's InternalName.
			throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
		}

		#region IVariablesGenerator Members

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Exactly one variable is produced, under the id "Variable" that the layout and grid
			// code also use.
			var def = new Variable(varPart);
			// A Domain reference types the variable by that domain; every other BasedOn type is
			// looked up as an Attribute, and the 'as' cast leaves it null when the object is of
			// another type.
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
				def.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
			else
				def.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
			yield return new FormVariable(def, "Variable");
		}
		#endregion


		#region IGridVariableNode Members

		/// <summary>
		/// Exposes the node's InternalName through the grid interface.
		/// </summary>
		string IGridVariableNode.InternalName { get { return this.InternalName; } }

		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder code = new StringBuilder();
			switch (GridType)
			{
				case GridType_Enum.DataProviderGrid:
					if (this.LoadFromDataProvider)
						code.AppendLine(string.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
					break;

				case GridType_Enum.NotSpecified:
					// Only an attribute-based variable with LoadFromAttribute set gets code, such
					// as "&Price = ProductPrice"; other grid types produce an empty string.
					if (this.BasedOn.BasedOn == BasedOnType.Object && this.LoadFromAttribute)
					{
						KBObjectReference attrRef = new KBObjectReference(this.BasedOn.ObjKey);
						code.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("Variable"), attrRef.GetName(this.FormDesignerPart.Model)));
					}
					break;
			}

			return code.ToString();
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 19986;
		}
	}
}
