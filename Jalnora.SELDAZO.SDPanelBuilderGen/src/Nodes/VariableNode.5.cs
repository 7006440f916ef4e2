/*
 * Represents a variable on a designer panel and turns it into generated layout XML, variable
 * declarations and grid load code. Its declared properties live in the node's property bag.
 * IsVisibleProperty and GetDefaultValue decide which of them are shown and what their defaults
 * are, based on the parent AttributesNode, an enclosing BaseGridNode and what BasedOn points to.
 * GetLayout copies the "FieldDefinitionTable" template and fills in or strips the side texts, the
 * data field and the descriptive image, then trims the column style to match. GetVariables and
 * InitializeGridVariable use BasedOn to declare the variable and to assign it when a grid loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.Node;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helper;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using LanviRa.Resources;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.ComponentModel;
using Artech.Common.Helpers.Language;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Helper;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids used with GetControlNameFromId and GetVariableNameFromId in this class ("Variable",
	/// "DescriptiveImage", "FieldContainer", "LeftText", "RightText") are the ones declared in
	/// these attributes.
	/// </summary>
	[VariableDef("Variable", VariableVisibilityType_Enum.Always, "{InternalName}", true)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Single, ControlVisibilityType_Enum.Always, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("FieldContainer", ControlType_Enum.Single, ControlVisibilityType_Enum.Always, "FieldContainer_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Single, ControlVisibilityType_Enum.Always, "LeftText_{InternalName}", false)]
	[ControlDef("Variable", ControlType_Enum.Single, ControlVisibilityType_Enum.Always, "Var_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.Single, ControlVisibilityType_Enum.Always, "RightText_{InternalName}", false)]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "ElementRelativePosition:Visible:Required")]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, Helpers.INoSkip, ISDLayoutGenerator, IGridVariableNode, IDescriptiveImageNode
	{
		/// <summary>
		/// Gets the name of the image associated with the node.
		/// </summary>
		/// <value>The name of the image.</value>
		public override string ImageName
		{
			get
			{
				// The icon is derived from Visible and NoSkip, so changing either property changes
				// the icon shown for the node.
				return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false);
			}
		}

		public override string InternalCaption
		{
			get 
			{
				// Falls back to the base caption while the node has no internal name yet.
				if (string.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;
				else
					return this.InternalName;
			}
		}

		public override string CandidateInternalName	
		{
			get
			{
				// When no candidate name is stored and the variable is based on an attribute, the
				// attribute's own name is proposed, so the variable takes its name by default.
				if (string.IsNullOrEmpty(_candidateInternalName) && this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					return KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey).Name;
				}
				else
					return base.CandidateInternalName;
			}
		}

		#region Declared Node Properties

		/// <summary>
		/// Gets/sets attribute or domain that this variable is based on.
		/// </summary>
		/// <value>The based on.</value>
		[NodePropertyDefinition(NotNull = true)]
		public Jalnora.SELDAZO.Common.Types.BasedOnReference BasedOn
		{
			// Read without a null check by GetVariables and InitializeGridVariable, which rely on
			// the NotNull setting.
			get { return GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}
		/// <summary>
		/// Gets/sets whether the variable is loaded from the attribute it is based on.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool LoadFromAttribute
		{
			// IsVisibleProperty shows this only when BasedOn is an attribute and the node is
			// inside a grid with no data provider; InitializeGridVariable reads it only for
			// base-table grids.
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}
		/// <summary>
		/// Gets/sets whether the variable is loaded from the grid's data provider item.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public bool LoadFromDataProvider
		{
			// Shown only inside a grid that has a data provider, and read only for data-provider
			// grids in InitializeGridVariable.
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}
		/// <summary>
		/// Gets/sets the Description
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			// Used as the label caption, and as the invite message when DescriptionLayout is
			// InviteMessage; its default comes from GetDefaultValue.
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}
		/// <summary>
		/// Gets/sets the information required for the designer description image.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public Jalnora.Architecture.Common.Objects.KBObjectReference DescriptiveImage
		{
			// When set, GetLayout writes it into the template image; when null, the image is
			// removed from the layout.
			get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}
		/// <summary>
		/// Gets/sets how the control's description (invite message or caption) will be displayed.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(null)]
		[NodePropertyDefinition]
		[Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
		{
			// Defaults to the DescriptionsLayout of the nearest AttributesNode ancestor;
			// GetLabelPosition maps it to the label position.
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}
		/// <summary>
		/// Gets/sets whether a control with specified data is visible or not.
		/// </summary>
		/// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Form")]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}
		/// <summary>
		/// Gets/sets if the control will not be auto skipped via enter key when filled.
		/// </summary>
		[DefaultValue(false)]
		[NodePropertyDefinition]
		[Category("Form")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}
		/// <summary>
		/// Gets/sets whether the control is read only.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Form")]
		public bool Readonly
		{
			// Defaults to the parent AttributesNode's value, or otherwise to true when the
			// grandparent is a grid.
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}
		/// <summary>
		/// Gets/sets whether a control will be enabled or disabled
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		[Category("Form")]
		public bool Enabled
		{
			// Defaults to the parent AttributesNode's value, or otherwise to true.
			get { return GetPropertyValue<bool>("Enabled"); }
			set { SetPropertyValue("Enabled", value); }
		}
		/// <summary>
		/// Gets/sets the message to be displayed as a grey invite-message inside the 
		/// control when the user has not yet entered any value.
		/// </summary>
		/// <value>The invite message.</value>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		[Category("Form")]
		public string InviteMessage
		{
			// Hidden while DescriptionLayout is InviteMessage, because Description is then used as
			// the invite message.
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}
		/// <summary>
		/// Gets/sets the text that will appear to the left of the data control
		/// </summary>
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LeftText
		{
			// An empty value removes the left textblock and its container from the layout, and
			// drops its column.
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}
		/// <summary>
		/// Gets/sets the text that will appear to the right of the data control
		/// </summary>
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		/// <summary>
		/// Gets/sets the class type associated with the field
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public ClassType Class
		{
			// Has a default only under an AttributesNode; it is written to the layout only when
			// non-null.
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}
		/// <summary>
		/// Gets/sets the InvisibleMode
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		#endregion

		#region Is Visible Property
		/// <summary>
		/// Only LoadFromDataProvider, LoadFromAttribute and InviteMessage can be hidden. The grid
		/// is looked up among the ancestors, so a variable nested inside a grid's containers still
		/// counts as being in that grid.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode baseGrid = base.GetParent<BaseGridNode>();

			if (propertyName == "LoadFromDataProvider")
			{
				if (baseGrid != null)
					return baseGrid.DataProvider != null;
				else
					return false;
			}
			else if (propertyName == "LoadFromAttribute")
			{
				// BasedOn is read from the supplied bag, while InviteMessage below uses this
				// node's own DescriptionLayout.
				BasedOnReference basedOn = propertyBag.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("BasedOn");
				if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute && baseGrid != null)
					return baseGrid.DataProvider == null;
				else
					return false;
			}
			else if (propertyName == "InviteMessage")
			{
				// For example, with DescriptionLayout Top the invite message is editable; with
				// InviteMessage it is hidden.
				return DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? false : true;
			}
			return true;
		}
		#endregion

		#region Get Default Value Property
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Returns true when a default was produced in value; false means no default for that
			// property.
			value = null;
			if (propertyName == "Description")
			{
				BasedOnReference basedOn = properties.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("BasedOn");
				if (basedOn == null)
				{
					value = "";
					return true;
				}
				else if (basedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
				{
					// The attribute's contextual title becomes the description.
					Jalnora.Genexus.Common.Objects.Attribute rCammo = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
					value = rCammo.ContextualTitleProperty;
					return true;
				}
				else if (basedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Domain)
				{
					// Splits camel case after singularizing the name. For example, if the singular
					// of "CustomerNames" is "CustomerName", the regex yields "Customer Name". A
					// run of capitals such as "HTTPCode" has no lowercase-uppercase pair and stays
					// as it is.
					value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), @"([a-z])([A-Z])", "$1 $2");
					return true;
				}

				// Other BasedOn kinds produce no description default.
				return false;
			}
			else if (propertyName == "Class")
			{
				if (this.Parent is AttributesNode)
				{
					value = ((AttributesNode)this.Parent).DefaultAttributeClass;
				}
				// Reports a default only when the parent AttributesNode supplied a non-null class.
				return value != null;
			}
			else if (propertyName == "Enabled")
			{
				if (this.Parent is AttributesNode)
				{
					AttributesNode parentNode = this.Parent as AttributesNode;
					value = parentNode.GetDefaultAttributeEnabledValue();
				}
				else
				{
					value = true;
				}
				return true;
			}
			else if (propertyName == "Readonly")
			{
				if (this.Parent is AttributesNode)
				{
					AttributesNode parentNode = this.Parent as AttributesNode;
					value = parentNode.GetDefaultAttributeReadonlyValue();
				}
				else
				{
					// For example, a variable whose parent is a container placed directly under a
					// grid defaults to read-only; elsewhere it is editable.
					value = this.Parent.Parent != null && this.Parent.Parent is BaseGridNode;
				}
				return true;
			}
			else if (propertyName == "DescriptionLayout")
			{
				AttributesNode parentNode = base.GetParent<AttributesNode>();
				if (parentNode != null)
				{
					value = parentNode.DescriptionsLayout;
				}
				// The enum value is boxed, so any AttributesNode ancestor yields a default;
				// without one there is none.
				return value != null;
			}

			return false;
		}

		#endregion

		#region Layout Generation

		/// <summary>
		/// Works on a deep copy imported into a new XmlDocument, so the template under layoutRoot
		/// stays unchanged. Returns the edited copy as XML text.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode table = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			XmlNode newTable;
			if (table == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}

			newTable = new XmlDocument().ImportNode(table, true);
			UpdateSideTextContent(newTable, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(newTable, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(newTable);
			UpdateDescriptiveImage(newTable);
			// The column style is trimmed from the node's properties and the siblings' images,
			// independent of the element removals done above.
			UpdateColumnsProperty(newTable);
			SDLayoutHelper.SetProperty(newTable, "controlName", GetControlNameFromId("FieldContainer"));

			return newTable.OuterXml;
		}

		/// <summary>
		/// Expects four semicolon-separated entries in the order image, left text, field, right
		/// text, and keeps only those for parts that are present. For example, "10%;20%;50%;20%"
		/// with no image on any sibling, LeftText set and RightText empty becomes "20%;50%". If the
		/// template has fewer entries, indexing it fails.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			string currentColumnStyle = tableNode.Attributes["columnsStyle"].Value;
			string[] currentColumns = currentColumnStyle.Split(new char[] { ';' });
			List<string> newColumns = new List<string>();
			// The image column is kept whenever any sibling has an image, matching the way
			// UpdateDescriptiveImage keeps the image's container.
			if (this.AnySiblingContainsImage())
				newColumns.Add(currentColumns[0]);
			if (!String.IsNullOrEmpty(LeftText))
				newColumns.Add(currentColumns[1]);
			newColumns.Add(currentColumns[2]);
			if (!String.IsNullOrEmpty(RightText))
				newColumns.Add(currentColumns[3]);
			string newColumnsStyle = string.Join(";", newColumns.ToArray());

			tableNode.Attributes["columnsStyle"].Value = newColumnsStyle;
		}

		/// <summary>
		/// With an image set, the template must contain the image element, or an exception is
		/// thrown. Without one, the element is removed, and so is its enclosing element unless some
		/// sibling still shows an image.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			if (this.DescriptiveImage != null)
			{

				if (imageNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

				SDLayoutHelper.SetProperty(imageNode, "image", this.DescriptiveImage);
				SDLayoutHelper.SetProperty(imageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else
			{
				if (imageNode != null)
				{
					XmlNode parentNode = imageNode.ParentNode;
					parentNode.RemoveChild(imageNode);
					if (!this.AnySiblingContainsImage())
						parentNode.ParentNode.RemoveChild(parentNode);
				}
			}
		}

		/// <summary>
		/// Includes this node itself, because it is one of Parent.Children.
		/// </summary>
		private bool AnySiblingContainsImage()
		{
			return (
				this.Parent.Children.Where(a => a is IDescriptiveImageNode)
				.Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null)
				);
		}

		/// <summary>
		/// Control info from a ControlInfoNode child is gathered first, then the field settings.
		/// All of them are written onto the template's data element.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();

			this.AddControlInfoToProperties(props);

			// The template's placeholder "&Variable" is overwritten here with the generated
			// variable name.
			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", this.Readonly);

			if (this.Class != null)
			{
				SDLayoutHelper.SetProperty(ref props, "class", this.Class);
			}
			SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", this.Enabled);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

			// The placeholder is found before any property is written, so the search still matches
			// the template's original attribute value.
			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (dataNode == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (var pair in props)
			{
				SDLayoutHelper.SetProperty(dataNode, pair.Key, pair.Value);
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// Does nothing when the node has no ControlInfoNode child.
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				controlInfoNode.SetControlInfoProperties(props);
			}
		}
		
		/// <summary>
		/// Handles both sides; leftLabelNode holds whichever textblock was found. Empty content
		/// removes the textblock and its enclosing element. Non-empty content requires the
		/// textblock to exist in the template, or an exception is thrown.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode leftLabelNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			if (String.IsNullOrEmpty(content))
			{
				if (leftLabelNode != null)
				{
					XmlNode parentNode = leftLabelNode.ParentNode;
					parentNode.RemoveChild(leftLabelNode);
					parentNode.ParentNode.RemoveChild(parentNode);
				}
				return;
			}

			if (leftLabelNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
			}

			SDLayoutHelper.SetProperty(leftLabelNode, "caption", content);
			SDLayoutHelper.SetProperty(leftLabelNode, "controlName", controlName);
		}

		private string GetInviteMessage()
		{
			// For example, with DescriptionLayout InviteMessage and Description "Customer Name",
			// the field shows "Customer Name" as its invite message and no label.
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
			{
				return Description;
			}
			return InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			switch (DescriptionLayout)
			{
				// Both None and InviteMessage give no label; with InviteMessage the description
				// appears inside the field instead.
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
					// Any value not listed above throws, naming the layout and the node.
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
			}
		}

		#endregion

		#region IVariableGenerator Members

		/// <summary>
		/// Yields exactly one variable, registered under the "Variable" id declared on the class.
		/// Any BasedOn kind other than Domain is treated as an attribute; the "as" casts give null
		/// when the stored object is of another type.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);
			switch (BasedOn.BasedOn)
			{
				case BasedOnType.Domain:
					{
						variable.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
						break;
					}
				default:
					{
						variable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
						break;
					}
			}
			yield return new FormVariable(variable, "Variable");
		}

		#endregion

		#region Grid Variable Initialization Code for Start/LoadData events

		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder returnString = new StringBuilder();

			// Returns either one assignment line or an empty string. For example, if the variable
			// is named "Price" and the grid's item variable is "Item", the line is "&Price =
			// &Item.Price".
			if (GridType == GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				returnString.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			else if (GridType == GridType_Enum.BaseTableGrid && this.LoadFromAttribute && this.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				KBObjectReference attributeReference = new KBObjectReference(this.BasedOn.ObjKey);
				returnString.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("Variable"), attributeReference.GetName(this.FormDesignerPart.Model)));
			}
			return returnString.ToString();
		}

		#endregion

		#region Help Support

		public override int GetHelpPageId()
		{
			return 19986;
		}

		#endregion

		/// <summary>
		/// The explicit implementation exposes the node's InternalName to callers that see it only
		/// as IGridVariableNode.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get { return this.InternalName; }
		}

	}


}
