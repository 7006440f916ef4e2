/*
 * Defines a panel designer node for a single variable field. It turns the node's settings into
 * layout XML, a variable definition and grid initialization lines. Property values live in the
 * node's property bag. GetDefaultValue fills unset values from the BasedOn reference or from the
 * parent AttributesNode or grid, and IsVisibleProperty hides the load options that don't fit the
 * enclosing grid. GetLayout deep-copies the "FieldDefinitionTable" template and edits it in a
 * fixed order: side texts, the data field, the descriptive image, then the column styles. It then
 * renames the container and returns the XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Artech.Common.Helpers.Language;
using Artech.Udm.Framework;
using System.Collections;
using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The first argument of each ControlDef and VariableDef is the id that GetControlNameFromId
	/// and GetVariableNameFromId receive later: "LeftText", "RightText", "DescriptiveImage",
	/// "FieldContainer" and "Variable".
	/// </summary>
	[ControlDef("RightText", default(ControlType_Enum), ControlVisibilityType_Enum.VisibilityResolver, 
		"RightText_{InternalName}", false)]
	[ControlDef("LeftText", default(ControlType_Enum), ControlVisibilityType_Enum.VisibilityResolver, 
		"LeftText_{InternalName}", false)]
    [VariableDef("Variable", VariableVisibilityType_Enum.VisibilityResolver, "{InternalName}", true)]
	[ControlDef("Variable", default(ControlType_Enum), ControlVisibilityType_Enum.VisibilityResolver, 
		"Var_{InternalName}", false)]
	[ControlDef("DescriptiveImage", default(ControlType_Enum), ControlVisibilityType_Enum.VisibilityResolver, 
		"DescriptiveImage_{InternalName}", false)]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(LanviRa.Resources.Icons))]
	[ControlDef("FieldContainer", default(ControlType_Enum), ControlVisibilityType_Enum.VisibilityResolver, 
		"FieldContainer_{InternalName}", false)]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
    [NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName",
		ImageProperties = "NoSkip:Visible:Required")]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		#region INode overrides

		public override string ImageName
		{
			get
			{
				// The icon depends only on Visible and NoSkip; the first and last flags are always
				// passed as false here.
				return IconHelper.GetIconNameFromProperties(false, this.Visible, this.NoSkip, false);
			}
		}

		public override string InternalCaption
		{
			// Nodes that have no name yet fall back to the base caption.
			get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
		}

		#endregion

		#region BaseDesignerNode overrides

		public override string CandidateInternalName
		{
			get
			{
				// When no candidate name was set and the node is based on an attribute, the
				// attribute object's own name is proposed.
				if (string.IsNullOrEmpty(_candidateInternalName) && BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
				{
					return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey).Name;
				}
				return base.CandidateInternalName;
			}
		}

		#endregion

		#region Properties

		// GetVariables and InitializeGridVariable read BasedOn.BasedOn without a null check. Only
		// GetDefaultValue and IsVisibleProperty handle a null BasedOn read from the property bag.
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		// Visibility is re-evaluated when the parent or BasedOn changes; see IsVisibleProperty for
		// the rule.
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

		// The default is recomputed from InternalName, the parent and BasedOn; see the
		// "Description" branch of GetDefaultValue.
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

		// The default comes from the nearest AttributesNode in GetDefaultValue. With no such
		// ancestor, no default is supplied.
		[BaseDesignerNodeDefaultValueResolver(null)]
		[Category("Form")]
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

		// Hidden when DescriptionLayout is InviteMessage, because GetInviteMessage then uses
		// Description instead of this value.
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
		public ClassType Class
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
			set { SetPropertyValue("InvisibleMode", value); }
		}

		#endregion

		#region INodeIsVisibleProperty Members

		// BasedOn is read from the passed property bag rather than from this.BasedOn, so the
		// result reflects the values being edited. The grid ancestor decides which load option
		// applies.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			if (propertyName == "LoadFromAttribute")
			{
				BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
				// LoadFromAttribute is shown only for attribute-based variables inside a grid
				// without a data provider. LoadFromDataProvider is shown only inside a grid that
				// has one. Outside any grid, both are hidden.
				if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
					return gridNode != null && gridNode.DataProvider == null;
				return false;
			}
			if (propertyName == "LoadFromDataProvider")
				return gridNode != null && gridNode.DataProvider != null;
			if (propertyName == "InviteMessage")
				return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			return true;
		}

		#endregion

		#region INodeGetDefaultValue Members

		// Returns true when a default was produced in value; false means no default is available
		// for that property.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Description")
			{
				BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
				// With no BasedOn, the description defaults to an empty string.
				if (basedOn == null)
				{
					value = "";
					return true;
				}
				if (basedOn.BasedOn == BasedOnType.Attribute)
				{
					Jalnora.Genexus.Common.Objects.Attribute attribute = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);
					// An attribute-based variable takes the attribute's contextual title as its
					// description.
					value = attribute.ContextualTitleProperty;
					return true;
				}
				if (basedOn.BasedOn == BasedOnType.Domain)
				{
					// The InternalName is singularized, then a space is inserted wherever a
					// lowercase letter is directly followed by an uppercase one. For example
					// "FirstName" becomes "First Name", while "HTMLText" has no such pair and
					// stays unchanged.
					value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
					return true;
				}
				// Any other BasedOn kind yields no description default.
				value = null;
				return false;
			}
			if (propertyName == "Class")
			{
				// Only a direct AttributesNode parent supplies a class. Otherwise value stays null
				// and false is returned.
				if (Parent is AttributesNode)
					value = (Parent as AttributesNode).DefaultAttributeClass;
				return value != null;
			}
			if (propertyName == "Enabled")
			{
				if (Parent is AttributesNode)
					value = (Parent as AttributesNode).GetDefaultAttributeEnabledValue();
				else
					value = true;
				return true;
			}
			if (propertyName == "Readonly")
			{
				if (Parent is AttributesNode)
					value = (Parent as AttributesNode).GetDefaultAttributeReadonlyValue();
				else
					value = Parent.Parent != null && Parent.Parent is BaseGridNode;
				return true;
			}
			if (propertyName == "DescriptionLayout")
			{
				// Unlike Class, Enabled and Readonly, which test the direct Parent, this looks the
				// AttributesNode up through GetParent.
				AttributesNode attributesNode = GetParent<AttributesNode>();
				if (attributesNode != null)
					value = attributesNode.DescriptionsLayout;
				return value != null;
			}
			value = null;
			return false;
		}

		#endregion

		#region ISDLayoutGenerator Members

		/// <summary>
		/// Returns the corresponding layout node for the current designer node.
		/// </summary>
		/// <returns>The layout string.</returns>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The template table must exist in the supplied layout; otherwise an
			// SDPanelDesignerException names the missing control.
			XmlNode layoutNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (layoutNode == null)
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// ImportNode with deep=true copies the template into a fresh document. The removals
			// and edits below therefore leave layoutRoot itself untouched.
			XmlNode tableNode = new XmlDocument().ImportNode(layoutNode, true);
			UpdateSideTextContent(tableNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(tableNode, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(tableNode);
			UpdateDescriptiveImage(tableNode);
			UpdateColumnsProperty(tableNode);
			// The container is renamed last; the earlier lookups search only for child controls by
			// their template names.
			SDLayoutHelper.SetProperty(tableNode, "controlName", GetControlNameFromId("FieldContainer"));
			
			return tableNode.OuterXml;
		}

		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			// columnsStyle must hold at least four ';'-separated parts, in order: image, left
			// text, field, right text. Example: "10%;20%;50%;20%" with no sibling image, LeftText
			// set and RightText empty becomes "20%;50%".
			string[] columnsInfoParts = tableNode.Attributes["columnsStyle"].Value.Split(new char[] { ';' });
			List<string> newColumnsInfo = new List<string>();

			// The image column is kept whenever any sibling has an image, even if this node has
			// none. This matches UpdateDescriptiveImage, which keeps the image container in that
			// case.
			if (AnySiblingContainsImage())
				newColumnsInfo.Add(columnsInfoParts[0]);
			if (!string.IsNullOrEmpty(LeftText))
				newColumnsInfo.Add(columnsInfoParts[1]);
			newColumnsInfo.Add(columnsInfoParts[2]);
			if (!string.IsNullOrEmpty(RightText))
				newColumnsInfo.Add(columnsInfoParts[3]);

			string str = string.Join(";", newColumnsInfo.ToArray());
			tableNode.Attributes["columnsStyle"].Value = str;
		}

		/// <summary>
		/// Updates the descriptive image based on the designer node properties
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			// The template image is looked up by its template name "DescriptiveImage" before it is
			// renamed below.
			XmlNode layoutImageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			if (this.DescriptiveImage != null)
			{
				if (layoutImageNode == null)
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

				// Update the node content
				SDLayoutHelper.SetProperty(layoutImageNode, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(layoutImageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else if (layoutImageNode != null)
			{
				//remove the image node
				XmlNode parentNode = layoutImageNode.ParentNode;
				// Only the image element is removed at first. Its container is also removed only
				// when no sibling shows an image, so the empty cell stays when some sibling does.
				parentNode.RemoveChild(layoutImageNode);
				if (!AnySiblingContainsImage())
				{
					parentNode.ParentNode.RemoveChild(parentNode);
				}
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Parent.Children includes this node itself, so its own DescriptiveImage counts too.
			return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			// Values are gathered in a dictionary first and written to the XML node only after it
			// is found. Control info from a child ControlInfoNode is added before the node's own
			// settings.
			Dictionary<string, object> props = new Dictionary<string, object>();

			AddControlInfoToProperties(props);

			// The template field is found by the placeholder "&Variable". This works because the
			// real variable name is written into the XML only in the loop below, after the lookup.
			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + this.GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", this.GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", this.Readonly);
			// When Class is null, the template's class setting is left as it is.
			if (this.Class != null)
				SDLayoutHelper.SetProperty(ref props, "class", this.Class);
			SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", this.Enabled);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", this.GetInviteMessage());

			// Without a data element for "&Variable" in the template, the layout cannot be filled
			// and an exception is thrown.
			XmlNode node = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");

			if (node == null)
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);

			foreach (var pair in props)
			{
				SDLayoutHelper.SetProperty(node, pair.Key, pair.Value);
			}

		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// A missing ControlInfoNode child simply contributes no properties.
			ControlInfoNode child = GetChildByType<ControlInfoNode>();
			if (child != null)
			{
				child.SetControlInfoProperties(props);
			}
		}

		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode layoutNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			// An empty or null side text removes both the textblock and its enclosing element from
			// the copied table.
			if (string.IsNullOrEmpty(content))
			{
				// if empty remove the textblock
				if (layoutNode != null)
				{
					XmlNode sidetextContainer = layoutNode.ParentNode;
					sidetextContainer.RemoveChild(layoutNode);
					sidetextContainer.ParentNode.RemoveChild(sidetextContainer);
				}
				return;
			}

			// Non-empty text requires the template textblock; otherwise an
			// SDPanelDesignerException names it.
			if (layoutNode == null)
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTextblockWithControlNameExists, textblockControlName));

			// Update the node content
			SDLayoutHelper.SetProperty(layoutNode, "caption", content);

			// Set the control name
			SDLayoutHelper.SetProperty(layoutNode, "controlName", controlName);
		}

		private string GetInviteMessage()
		{
			// In InviteMessage layout the description is shown as the invite message, and
			// GetLabelPosition hides the label.
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return Description;
			return InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// Both InviteMessage and None give no label. Any DescriptionLayout value not listed
			// throws an exception naming the value and this node.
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

		#endregion

		#region IVariablesGenerator Members

		// This is an iterator, so the KB lookups run only when the result is enumerated. Exactly
		// one variable is produced, under the "Variable" id.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			var v = new Variable(varPart);
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
			{
				// A Domain reference sets DomainBasedOn. Every other kind is treated as an
				// attribute reference, and the "as" cast leaves the property null if the object is
				// of another type.
				v.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			}
			else
			{
				v.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			yield return new FormVariable(v, "Variable");
		}

		#endregion

		/// <summary>
		/// Returns a string containing the input that must be added to the grid
		/// to initialize this variable.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			// The result is an empty string when neither branch applies. Otherwise it is one
			// assignment line ending in a newline.
			StringBuilder sb = new StringBuilder();
			if (GridType == GridType_Enum.BaseTableGrid)
			{
				if (this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
				{
					KBObjectReference reference = new KBObjectReference(BasedOn.ObjKey);
					// Example: a variable named CustomerName based on attribute CustomerName
					// yields "&CustomerName = CustomerName".
					sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("Variable"), reference.GetName(FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
			{
				// The variable name is used twice, so the data provider item must have a member of
				// the same name. Example: "&CustomerName = &Item.CustomerName", where Item is the
				// grid's "DataProviderSdtItem" variable name.
				sb.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"),
				  baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19986;
		}

		#region IGridVariableNode Members

		// The explicit interface implementation simply exposes the node's InternalName to
		// IGridVariableNode callers.
		string IGridVariableNode.InternalName
		{
			get { return InternalName; }
		}

		#endregion
	}
}
