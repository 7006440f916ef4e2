/*
 * Represents one variable field on a panel designer and turns it into layout XML, a variable
 * declaration and grid initialization code. Its settings live in the node's property bag.
 * IsVisibleProperty and GetDefaultValue decide which settings are shown and what they start as,
 * based on the parent node (AttributesNode or BaseGridNode) and on BasedOn. GetLayout copies the
 * "FieldDefinitionTable" template, fills the copy from those settings, drops the side-text and
 * image cells that are not needed, and trims columnsStyle to match. GetVariables declares the
 * variable from BasedOn's domain or attribute, and InitializeGridVariable emits its assignment
 * line for grids.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared here ("FieldContainer", "LeftText", "Variable", "RightText",
	/// "DescriptiveImage") are the same ids later passed to GetControlNameFromId and
	/// GetVariableNameFromId.
	/// </summary>
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVar", typeof(Icons))]
	[ControlDef("FieldContainer", ControlType_Enum.Others, ControlVisibilityType_Enum.PerformAndReload, "FieldContainer_{InternalName}", false)]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(Icons))]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	[VariableDef("Variable", VariableVisibilityType_Enum.PerformAndReload, "{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Others, ControlVisibilityType_Enum.PerformAndReload, "LeftText_{InternalName}", false)]
	[ControlDef("Variable", ControlType_Enum.Others, ControlVisibilityType_Enum.PerformAndReload, "Var_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.Others, ControlVisibilityType_Enum.PerformAndReload, "RightText_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Others, ControlVisibilityType_Enum.PerformAndReload, "DescriptiveImage_{InternalName}", false)]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator,
		INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		/// <summary>
		/// The icon depends only on Visible and NoSkip; the other two flags are always passed as
		/// false.
		/// </summary>
		public override string ImageName { get { return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false); } }

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption while no internal name has been set, whether it
				// is null or empty.
				if (String.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				return InternalName;
			}
		}

		public override string CandidateInternalName
		{
			get
			{
				// An explicitly set candidate name takes priority. Otherwise an attribute-based
				// node proposes the referenced attribute's name, and every other case falls back
				// to the base.
				if (!String.IsNullOrEmpty(_candidateInternalName))
					return base.CandidateInternalName;

				if (BasedOn == null)
					return base.CandidateInternalName;

				if (BasedOn.BasedOn == BasedOnType.Attribute)
					return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey).Name;

				return base.CandidateInternalName;
			}
		}

		/// <summary>
		/// GetVariables and InitializeGridVariable read BasedOn.BasedOn directly, so this property
		/// must be set before they run.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { this.SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Defaults to true. IsVisibleProperty shows it only for an attribute-based variable inside
		/// a grid that has no DataProvider.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		[System.ComponentModel.DefaultValue(true)]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { this.SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// Defaults to true. It is shown only inside a grid that has a DataProvider, so it is never
		/// visible together with LoadFromAttribute.
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { this.SetPropertyValue("LoadFromDataProvider", value); }
		}

		/// <summary>
		/// Gets or sets the label caption of the field.
		/// </summary>
		/// <value>
		/// The description.
		/// </value>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			// When unset, the Description case of GetDefaultValue supplies a value derived from
			// BasedOn and InternalName.
			get { return GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Gets or sets an optional descriptive image.
		/// </summary>
		/// <value>
		/// The descriptive image.
		/// </value>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Image))]
		public KBObjectReference DescriptiveImage
		{
			// A non-null image makes GetLayout fill the template's image cell. It also makes every
			// sibling keep its image column, because AnySiblingContainsImage checks all children
			// of the parent.
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { this.SetPropertyValue("DescriptiveImage", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Form")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			// The default comes from an enclosing AttributesNode's DescriptionsLayout. The value
			// decides the label position and whether Description is used as the invite message.
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { this.SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Form")]
		[System.ComponentModel.DefaultValue(true)]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { this.SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Form")]
		[System.ComponentModel.DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { this.SetPropertyValue("Readonly", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Enabled
		{
			get { return GetPropertyValue<bool>("Enabled"); }
			set { this.SetPropertyValue("Enabled", value); }
		}

		/// <summary>
		/// Hidden when DescriptionLayout is InviteMessage, because in that mode GetInviteMessage
		/// uses Description instead.
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Form")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[System.ComponentModel.DefaultValue("")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { this.SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LeftText
		{
			// When empty, GetLayout removes the left text cell and its column.
			get { return GetPropertyValue<string>("LeftText"); }
			set { this.SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string RightText
		{
			// When empty, GetLayout removes the right text cell and its column.
			get { return GetPropertyValue<string>("RightText"); }
			set { this.SetPropertyValue("RightText", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { this.SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { this.SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>
		/// BasedOn is read from the supplied property bag, not from this node's own property. Any
		/// property not listed here is always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode parentGrid;
			BasedOnReference basedOn;

			switch (propertyName)
			{
				case "InviteMessage":
					return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
				case "LoadFromAttribute":
					basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
					
					if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
					{
						// Only attribute-based variables inside a grid with no DataProvider can
						// load from the attribute. An attribute-based variable outside any grid
						// therefore hides this setting.
						parentGrid = GetParent<BaseGridNode>();
						return parentGrid != null && parentGrid.DataProvider == null;
					}

					return false;

				case "LoadFromDataProvider":
					parentGrid = GetParent<BaseGridNode>();
					return parentGrid != null && parentGrid.DataProvider != null;

				default:
					return true;
			}
		}

		/// <summary>
		/// Returns true when it supplies a value and false when the caller should use its own
		/// default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			BasedOnReference basedOn;
			AttributesNode attributesNode;
			Jalnora.Genexus.Common.Objects.Attribute attribute;

			value = null;

			switch (propertyName)
			{
				case "Class":
					// Only a direct AttributesNode parent supplies a class; a null class reports
					// no default.
					if (this.Parent is AttributesNode)
						value = (this.Parent as AttributesNode).DefaultAttributeClass;

					return (value != null);

				// Always reports a default: the parent's setting under an AttributesNode,
				// otherwise true.
				case "Enabled":
					if (this.Parent is AttributesNode)
						value = (this.Parent as AttributesNode).GetDefaultAttributeEnabledValue();
					else
						value = true;

					return true;

				case "DescriptionLayout":
					// Uses GetParent rather than the direct Parent, unlike the Class, Enabled and
					// Readonly cases.
					attributesNode = base.GetParent<AttributesNode>();

					if (attributesNode != null)
						value = attributesNode.DescriptionsLayout;

					return (value != null);

				case "Readonly":
					if (this.Parent is AttributesNode)
						value = (this.Parent as AttributesNode).GetDefaultAttributeReadonlyValue();
					else
						value = this.Parent.Parent != null && this.Parent.Parent is BaseGridNode;

					return true;

				case "Description":
					basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");

					if (basedOn == null)
						value = "";
					else if (basedOn.BasedOn == BasedOnType.Attribute)
					{
						// For an attribute, the default label is the attribute's contextual title.
						attribute = KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

						value = attribute.ContextualTitleProperty;
					}
					else if (basedOn.BasedOn == BasedOnType.Domain)
					{
						// Inserts a space wherever a lowercase letter is followed by an uppercase
						// one. If ToSingular returns "CustomerName" the label becomes "Customer
						// Name", while "URLValue" stays unchanged because it has no
						// lowercase-to-uppercase pair.
						value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
					}
					else
						return false;

					return true;

				default:
					return false;
			}
		}

		/// <summary>
		/// Searches the whole layout for the template table by controlName and throws if it is
		/// absent. The template's controls are located by their template names before the container
		/// itself is renamed, which happens last. The s argument is not read.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode tableNode;
			tableNode = layoutRoot.SelectSingleNode(
										String.Format(".//table[@controlName=\"{0}\"]",
										"FieldDefinitionTable"));

			if (tableNode == null)
				throw new SDPanelDesignerException(
											String.Format(Messages.SDNoTableWithControlNameExists,
											"FieldDefinitionTable"));

			XmlDocument doc = new XmlDocument();
			// A deep import into a new document, so all of the edits below change only the copy
			// and leave the template in layoutRoot intact.
			tableNode = doc.ImportNode(tableNode, true);

			UpdateSideTextContent(tableNode, "LeftText",
							LeftText, GetControlNameFromId("LeftText"));

			UpdateSideTextContent(tableNode, "RightText",
							RightText, GetControlNameFromId("RightText"));

			UpdateFieldContent(tableNode);

			UpdateDescriptiveImage(tableNode);

			UpdateColumnsProperty(tableNode);

			SDLayoutHelper.SetProperty(tableNode, "controlName", GetControlNameFromId("FieldContainer"));

			return tableNode.OuterXml;
		}

		/// <summary>
		/// Expects columnsStyle to hold four ';'-separated entries, in the order image, left text,
		/// field, right text, and keeps only those whose cell remains. For example, "a;b;c;d" with
		/// no image among the siblings, LeftText "Qty" and an empty RightText becomes "b;c". Fewer
		/// than four entries would index out of range.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			string[] columns;
			List<string> columnList;
			string columnStyle;

			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			columns = tableNode.Attributes["columnsStyle"].Value.Split(new char[] { ';' });

			columnList = new List<string>();
			// The image column is kept if any sibling, this node included, has an image. This
			// matches UpdateDescriptiveImage, which keeps the empty cell in that case.
			if (AnySiblingContainsImage())
				columnList.Add(columns[0]);

			if (!String.IsNullOrEmpty(LeftText))
				columnList.Add(columns[1]);

			columnList.Add(columns[2]);

			if (!String.IsNullOrEmpty(RightText))
				columnList.Add(columns[3]);

			columnStyle = String.Join(";", columnList.ToArray());

			tableNode.Attributes["columnsStyle"].Value = columnStyle;
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode childNode;
			XmlNode parentNode;

			childNode = tableNode.SelectSingleNode(
				String.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			// With an image set, the template must contain the image control; otherwise an
			// exception is thrown.
			if (DescriptiveImage != null)
			{
				if (childNode == null)
					throw new SDPanelDesignerException(
						String.Format(Messages.SDNoImageWithControlNameExists,
						"DescriptiveImage"));

				SDLayoutHelper.SetProperty(childNode, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(childNode, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else if (childNode != null)
			{
				// remove the image, and its cell when no sibling shows an image
				parentNode = childNode.ParentNode;
				// The image is always removed, but its cell is removed only when no sibling has an
				// image.
				parentNode.RemoveChild(childNode);

				if (!AnySiblingContainsImage())
					parentNode.ParentNode.RemoveChild(parentNode);
			}
		}

		private bool AnySiblingContainsImage()
		{
			// this.Parent.Children includes this node itself, so the result is true whenever this
			// node has an image.
			return (from BaseDesignerNode a in this.Parent.Children
					where (a is IDescriptiveImageNode &&
					(((a as IDescriptiveImageNode).DescriptiveImage) != null))
					select a).Any();
		}

		/// <summary>
		/// Collects the field's properties in a dictionary, starting with those from an optional
		/// ControlInfoNode child, and then writes each one onto the template's data element.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> props;
			XmlNode dataNode;

			props = new Dictionary<string, object>();

			AddControlInfoToProperties(props);

			// Replaces the template's "&Variable" placeholder attribute with this node's real
			// variable name.
			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);

			SDLayoutHelper.SetProperty(ref props, "readonly", Readonly);

			if (Class != null)
				SDLayoutHelper.SetProperty(ref props, "class", Class);

			SDLayoutHelper.SetProperty(ref props, "visible", Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);

			SDLayoutHelper.SetProperty(ref props, "enabled", Enabled);

			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

			// The data element is found by the placeholder attribute value, so the template must
			// contain exactly that text; otherwise an exception is thrown.
			dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (dataNode == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (KeyValuePair<string, object> kvp in props)
			{
				SDLayoutHelper.SetProperty(dataNode, kvp.Key, kvp.Value);
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode node;
			// The ControlInfoNode child is optional, and nothing is added when it is missing.
			node = base.GetChildByType<ControlInfoNode>();
			if (node != null)
				node.SetControlInfoProperties(props);
		}

		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName,
													string content, string controlName)
		{
			XmlNode textblockNode;
			XmlNode parentNode;

			textblockNode = tableNode.SelectSingleNode(
			String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			// An empty side text removes both the textblock and its parent cell. If the template
			// lacks the textblock, nothing happens.
			if (String.IsNullOrEmpty(content))
			{
				if (textblockNode != null)
				{
					parentNode = textblockNode.ParentNode;
					parentNode.RemoveChild(textblockNode);
					parentNode.ParentNode.RemoveChild(parentNode);
				}
			}
			else
			{
				// Non-empty content requires the textblock to exist in the template.
				if (textblockNode == null)
					throw new SDPanelDesignerException(
						String.Format(Messages.SDNoTextblockWithControlNameExists,
						textblockControlName));

				SDLayoutHelper.SetProperty(textblockNode, "caption", content);
				SDLayoutHelper.SetProperty(textblockNode, "controlName", controlName);
			}
		}

		private string GetInviteMessage()
		{
			// In InviteMessage mode the description is shown inside the field, and
			// GetLabelPosition returns None so no separate label appears.
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return this.Description;

			return this.InviteMessage;
		}
	/// <summary>
	/// Both InviteMessage and None map to no label. Any other value outside the listed cases throws
	/// an exception naming the layout and the node.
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
					throw new SDPanelDesignerException(
						String.Format(Messages.SDUnsupportedDescriptionLayout,
						DescriptionLayout, this.InternalName));
			}
		}

		#region IVariablesGenerator Members

		/// <summary>
		/// Declares exactly one variable under the id "Variable". Because the method is an
		/// iterator, the KB lookups run only when the result is enumerated.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable generatingVar;

			generatingVar = new Variable(varPart);
			// Every non-domain BasedOn type is looked up as an attribute, and the "as" cast yields
			// null if the object is not one.
			if (BasedOn.BasedOn == BasedOnType.Domain)
				generatingVar.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Genexus.Common.Objects.Domain;
			else
				generatingVar.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Genexus.Common.Objects.Attribute;

			yield return new FormVariable(generatingVar, "Variable");
		}

		#endregion

		#region IGridVariableNode Members

		string IGridVariableNode.InternalName
		{
			get { return this.InternalName; }
		}

		/// <summary>
		/// Returns the variable's assignment code for the given grid type, or an empty string when
		/// no line applies, including for any other grid type.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder variableInitialization = new StringBuilder();

			switch (GridType)
			{
				case GridType_Enum.DataProviderGrid:

					if (this.LoadFromDataProvider)
					{
						// Copies the same-named member from the grid's data provider item. For
						// example, a variable named Price and an item variable named Item give
						// "&Price = &Item.Price".
						variableInitialization.AppendLine(
							String.Format("&{0} = &{1}.{0}",
							GetVariableNameFromId("Variable"),
							baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
					}
					break;

				case GridType_Enum.ListGrid:
					// List grids only initialize attribute-based variables, and only when
					// LoadFromAttribute is set.
					if (BasedOn.BasedOn != BasedOnType.Attribute)
						break;

					if (this.LoadFromAttribute)
					{
						KBObjectReference basedOn;

						basedOn = new KBObjectReference(this.BasedOn.ObjKey);

						// Assigns the attribute's value by name, so an attribute named Price gives
						// "&Price = Price".
						variableInitialization.AppendLine(
							String.Format("&{0} = {1}",
							GetVariableNameFromId("Variable"), 
							basedOn.GetName(FormDesignerPart.Model)));
					}

					break;
			}

			return variableInitialization.ToString();
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 19986;
		}

	}
}
