/*
 * Describes one variable field for a panel designer and turns it into layout XML, declared
 * variables and grid loading code. Its settings live in a property bag; IsVisibleProperty and
 * GetDefaultValue decide which settings are shown and what they default to, often by looking at
 * the parent node. GetLayout deep-copies a template table and edits the copy in a fixed order:
 * side texts, the field data element, the descriptive image, then column styles, then the
 * container name. Column trimming must match the cells removed earlier, so LeftText, RightText and
 * the sibling image check drive both steps.
 */
using Artech.Architecture.Common.Objects;
using Artech.Core.UI.Presentation;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Strategies;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Builders;
using Artech.Common.Helpers.Language;
using System.Linq;
using Artech.Udm.Framework;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Objects.WorkWithDevices;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each id declared here ("Variable", "LeftText", "RightText", "FieldContainer",
	/// "DescriptiveImage") is the id that GetControlNameFromId and GetVariableNameFromId look up
	/// further down.
	/// </summary>
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "NoSkip:Visible:Required")]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(Icons))]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(Icons))]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	[ControlDef("Variable", ControlType_Enum.Generic, ControlVisibilityType_Enum.Invisible, "Var_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Generic, ControlVisibilityType_Enum.Invisible, "LeftText_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.Generic, ControlVisibilityType_Enum.Invisible, "RightText_{InternalName}", false)]
	[ControlDef("FieldContainer", ControlType_Enum.Generic, ControlVisibilityType_Enum.Invisible, "FieldContainer_{InternalName}", false)]
	[VariableDef("Variable", VariableVisibilityType_Enum.Invisible, "{InternalName}", true)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Generic, ControlVisibilityType_Enum.Invisible, "DescriptiveImage_{InternalName}", false)]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			// Only Visible and NoSkip change the icon; the other two flags are fixed to false.
			get { return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false); }
		}

		public override string InternalCaption
		{
			get
			{
				// An unnamed node falls back to the base caption, so the tree never shows an empty
				// label.
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				return InternalName;
			}
		}

		public override string CandidateInternalName
		{
			get
			{
				// A stored candidate name wins; without one, an attribute-based node proposes the
				// attribute's own name.
				if (string.IsNullOrEmpty(_candidateInternalName))
				{
					if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
					{
						return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey).Name;
					}
				}
				return base.CandidateInternalName;
			}
		}

		/// <summary>
		/// GetVariables and InitializeGridVariable read BasedOn.BasedOn with no null check, so they
		/// rely on this property holding a value.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// IsVisibleProperty decides whether this is shown: only for attribute-based nodes inside a
		/// grid without a data provider.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}
		/// <summary>
		/// When unset, GetDefaultValue derives the default from BasedOn and InternalName.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// A null reference makes GetLayout remove the image control from the layout copy.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[NodePropertyDefinition]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

		/// <summary>
		/// The default is copied from the nearest AttributesNode ancestor in GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(null)]
		[NodePropertyDefinition]
		[Category("Form")]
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
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		[Category("Form")]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		[Category("Form")]
		public bool Enabled
		{
			get { return GetPropertyValue<bool>("Enabled"); }
			set { SetPropertyValue("Enabled", value); }
		}

		/// <summary>
		/// Hidden under the InviteMessage layout, because that layout uses Description as the
		/// invite text (see GetInviteMessage).
		/// </summary>
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Form")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		/// <summary>
		/// An empty value removes the textblock and its column from the generated layout.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Form")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Form")]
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
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[NodePropertyDefinition]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>
		/// BasedOn is read from the passed bag, not from this node's own property, so the answer
		/// follows the values held in that bag.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "LoadFromAttribute")
			{
				BasedOnReference bo = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
				if (bo == null || (bo.BasedOn != BasedOnType.Attribute))
				{
					return false;
				}
				// LoadFromAttribute and LoadFromDataProvider show under opposite DataProvider
				// conditions, so at most one of them is visible at a time.
				var parentGrid = base.GetParent<BaseGridNode>();
				if (parentGrid == null)
					return false;
				return parentGrid.DataProvider == null;
			}
			else if (propertyName == "LoadFromDataProvider")
			{
				var parentGrid = base.GetParent<BaseGridNode>();
				if (parentGrid == null)
					return false;
				return parentGrid.DataProvider != null;
			}
			else if (propertyName == "InviteMessage")
			{
				return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}
			// Any other property is always visible.
			return true;
		}

		/// <summary>
		/// Returns true only when a default was produced; value stays null when false is returned.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Description")
			{
				var bo = properties.GetPropertyValue<BasedOnReference>("BasedOn");
				if (bo == null)
				{
					value = "";
					return true;
				}
				if (bo.BasedOn == BasedOnType.Attribute)
				{
					var attr = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, bo.ObjKey);
					value = attr.ContextualTitleProperty;
					return true;
				}
				if (bo.BasedOn == BasedOnType.Variable)
				{
					string temp = properties.GetPropertyValue<string>("InternalName");
					// The regex inserts a space where a lowercase letter meets an uppercase one,
					// so a singular name "CustomerName" becomes "Customer Name".
					temp = Regex.Replace(Pluralizer.ToSingular(temp), "([a-z])([A-Z])", "$1 $2");
					value = temp;
					return true;
				}
				// Other BasedOn kinds give no description default.
				return false;
			}
			else if (propertyName == "Readonly")
			{
				// Outside an AttributesNode, Readonly defaults to true only when the grandparent
				// is a BaseGridNode.
				if (!(Parent is AttributesNode))
				{
					value = (Parent.Parent != null && Parent.Parent is BaseGridNode);
					return true;
				}
				value = (Parent as AttributesNode).GetDefaultAttributeReadonlyValue();
				return true;
			}
			else if (propertyName == "Enabled")
			{
				if (!(Parent is AttributesNode))
				{
					value = true;
					return true;
				}
				value = (Parent as AttributesNode).GetDefaultAttributeEnabledValue();
				return true;
			}
			else if (propertyName == "Class")
			{
				// A default class comes only from a direct AttributesNode parent; a null class
				// reports no default.
				if (Parent is AttributesNode)
					value = (Parent as AttributesNode).DefaultAttributeClass;
				return value != null;
			}
			else if (propertyName == "DescriptionLayout")
			{
				// Unlike the direct-parent checks above, this searches through GetParent, so an
				// AttributesNode higher up still supplies the layout.
				AttributesNode anode = this.GetParent<AttributesNode>();
				if (anode != null)
					value = anode.DescriptionsLayout;
				return value != null;
			}
			return false;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The template must contain a table whose controlName is "FieldDefinitionTable";
			// otherwise generation stops with an exception.
			XmlNode fdn = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (fdn == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			// The copy is imported into a fresh XmlDocument, so the edits below never change
			// layoutRoot.
			XmlNode result = new XmlDocument().ImportNode(fdn, true);
			UpdateSideTextContent(result, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(result, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(result);
			UpdateDescriptiveImage(result);
			// This runs after the image and side-text removals so that the column list matches the
			// cells that remain.
			UpdateColumnsProperty(result);
			// The container name is set last; the lookups above search only child elements, so the
			// table's own name does not affect them.
			SDLayoutHelper.SetProperty(result, "controlName", GetControlNameFromId("FieldContainer"));
			return result.OuterXml;
		}

		/// <summary>
		/// columnsStyle holds semicolon-separated entries in the order image, left text, field,
		/// right text. For example "10%;20%;50%;20%" with no images, LeftText "Qty" and an empty
		/// RightText becomes "20%;50%". Entry 2 is always read, and entry 3 only when RightText is
		/// set.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{			
			if (tableNode.Attributes["columnsStyle"] != null)
			{
				string[] columnsStyle = tableNode.Attributes["columnsStyle"].Value.Split(';');
				var columnsList = new List<string>();
				// The image column stays when any child of the parent has an image, so sibling
				// fields keep the same columns.
				if (AnySiblingContainsImage())
					columnsList.Add(columnsStyle[0]);
				if (!string.IsNullOrEmpty(LeftText))
					columnsList.Add(columnsStyle[1]);
				columnsList.Add(columnsStyle[2]);
				if (!string.IsNullOrEmpty(RightText))
					columnsList.Add(columnsStyle[3]);
				string columnsValue = string.Join(";", columnsList.ToArray());
				tableNode.Attributes["columnsStyle"].Value = columnsValue;
			}
		}

		/// <summary>
		/// With an image set, the template image element is required. Without one, the element is
		/// removed, and so is its containing cell unless a sibling still needs the image column.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{			
			var imgnode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			if (DescriptiveImage != null)
			{
				if (imgnode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				SDLayoutHelper.SetProperty(imgnode, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(imgnode, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else if (imgnode != null)
			{
				var parent = imgnode.ParentNode;
				parent.RemoveChild(imgnode);
				// If a sibling has an image, the now-empty cell is kept so the columns line up
				// with UpdateColumnsProperty.
				if (!AnySiblingContainsImage())
				{
					parent.ParentNode.RemoveChild(parent);
				}
			}
		}

        private bool AnySiblingContainsImage()
        {
			// This checks every child of Parent, including this node. In the removal branch this
			// node's image is null, so only siblings count there.
			return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
        }

        private void UpdateFieldContent(XmlNode tableNode)
		{
			// Values are collected first and written only after the data element is found, so a
			// missing element leaves the copy unchanged by this method.
			var properties = new Dictionary<string, object>();
			AddControlInfoToProperties(properties);
			// The field binds to the variable's real name with an ampersand prefix, for example
			// "&CustomerName".
			SDLayoutHelper.SetProperty(ref properties, "attribute", "&" + GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref properties, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref properties, "labelCaption", Description);
			SDLayoutHelper.SetProperty(ref properties, "readonly", Readonly);
			if (Class != null)
				SDLayoutHelper.SetProperty(ref properties, "class", Class);
			SDLayoutHelper.SetProperty(ref properties, "visible", Visible);
			SDLayoutHelper.SetProperty(ref properties, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref properties, "enabled", Enabled);
			SDLayoutHelper.SetProperty(ref properties, "inviteMessage", GetInviteMessage());
			// The template's placeholder data element is found by the literal "&Variable". Its
			// attribute value is then overwritten with the real name from the dictionary.
			var dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (dataNode == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			foreach(var p in properties)
			{
				SDLayoutHelper.SetProperty(dataNode, p.Key, p.Value);
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// The ControlInfoNode child is optional; without it no control-info properties are
			// added.
			var control = base.GetChildByType<ControlInfoNode>();
			if (control != null)
			{
				control.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// Empty content removes the textblock and its containing element without error, even when
		/// the template lacks the textblock. Non-empty content requires the textblock to exist.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			var txtNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			if (string.IsNullOrEmpty(content))
			{
				if (txtNode != null)
				{
					var parent = txtNode.ParentNode;
					parent.RemoveChild(txtNode);
					parent.ParentNode.RemoveChild(parent);
				}
				return;
			}
			if (txtNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
			SDLayoutHelper.SetProperty(txtNode, "caption", content);
			SDLayoutHelper.SetProperty(txtNode, "controlName", controlName);
		}

		/// <summary>
		/// Under the InviteMessage layout, Description becomes the invite text and GetLabelPosition
		/// returns None, so the text is not shown twice.
		/// </summary>
		private string GetInviteMessage()
		{
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return Description;
			else
				return InviteMessage;
		}

		/// <summary>
		/// Maps each description layout to a label position. InviteMessage and None both give no
		/// label, and any unlisted value throws with the layout and the node name.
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
						string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName)
					);
			}
		}

		/// <summary>
		/// Declares exactly one variable, with id "Variable". A Variable BasedOn types it by a
		/// Domain and any other kind by an Attribute; the "as" casts give null if the object has
		/// another type.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			var v = new Variable(varPart);
			if (BasedOn.BasedOn == BasedOnType.Variable)
				v.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
			else
				v.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			yield return new FormVariable(v, "Variable");
		}

		/// <summary>
		/// Builds one assignment line or returns an empty string. The default grid type copies from
		/// the attribute, for example "&amp;Total = Total". A DataProviderGrid copies from the
		/// grid's item variable, for example "&amp;Total = &amp;Item.Total". Other grid types
		/// produce nothing.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder sb = new StringBuilder();
			if (GridType == default(GridType_Enum))
			{
				if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
				{
					var boRef = new KBObjectReference(BasedOn.ObjKey);
					sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("Variable"), boRef.GetName(FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (LoadFromDataProvider)
				{
					sb.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
			}
			return sb.ToString();
		}

		#region overrides

		public override int GetHelpPageId()
		{
			return 19986;
		}

		#endregion

		/// <summary>
		/// Exposes the node's InternalName through the grid interface unchanged.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get
			{
				return this.InternalName;
			}
		}
	}
}
