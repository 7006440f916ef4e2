/*
 * Models one variable on a panel design surface and produces three outputs from it: an XML layout
 * fragment, a variable declaration, and grid initialization code. Every property is read and
 * written by name through the base node's property bag. GetLayout copies a template table and then
 * fills or prunes its text blocks, data field, image and column styles, based on this node's
 * properties and its siblings. GetVariables and InitializeGridVariable both depend on the BasedOn
 * reference. IsVisibleProperty and GetDefaultValue answer per-property questions, and several of
 * the answers depend on whether the parent is a grid or an attributes node.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;

using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Language;
using Jalnora.Common.Helpers.Types;
using Jalnora.Common.Properties;
using Jalnora.Common.UI;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Udm.Framework;

using Jalnora.Core.UI.Wrappers;
using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Verification;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Framework;

using LanviRa.Utils;

using Attribute = Jalnora.Genexus.Common.Objects.Attribute;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The first argument of each ControlDef and VariableDef ("Variable", "LeftText", "RightText",
	/// "DescriptiveImage", "FieldContainer") is the id that GetControlNameFromId and
	/// GetVariableNameFromId are called with below.
	/// </summary>
	[ControlDef("RightText", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Required, "RightText_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Required, "LeftText_{InternalName}", false)]
	[VariableDef("Variable", VariableVisibilityType_Enum.Optional, "{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Data, ControlVisibilityType_Enum.Required, "Var_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Image, ControlVisibilityType_Enum.Required, "DescriptiveImage_{InternalName}", false)]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(LanviRa.Resources.Icons))]
	[ControlDef("FieldContainer", ControlType_Enum.Data, ControlVisibilityType_Enum.Required, "FieldContainer_{InternalName}", false)]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "NoSkip:Visible:Required")]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		/// <summary>
		/// The icon depends only on Visible and NoSkip; the other two arguments are fixed to false.
		/// </summary>
		public override string ImageName
		{
			get
			{
				return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false);
			}
		}

		/// <summary>
		/// Falls back to the base caption only while InternalName is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				return InternalName;
			}
		}

		/// <summary>
		/// When no candidate name is set and the variable is based on an attribute, the proposed
		/// name is that attribute's name, loaded from the model by key; otherwise the base rule
		/// applies.
		/// </summary>
		public override string CandidateInternalName
		{
			get
			{
				if (string.IsNullOrEmpty(_candidateInternalName) && BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
				{
					return KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey).Name;
				}

				return base.CandidateInternalName;
			}
		}

		/// <summary>
		/// GetVariables and InitializeGridVariable dereference BasedOn without a null check.
		/// IsVisibleProperty and GetDefaultValue do check the value they read from the property
		/// bag.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return (BasedOnReference)base.GetPropertyValue("BasedOn"); }
			set { this.SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Visibility is re-evaluated when the parent or BasedOn changes. IsVisibleProperty shows
		/// this only for an attribute-based variable whose grid has no data provider.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		public bool LoadFromAttribute
		{
			get { return (bool)base.GetPropertyValue("LoadFromAttribute"); }
			set { this.SetPropertyValue("LoadFromAttribute", (object)value); }
		}

		/// <summary>
		/// Shown only when the enclosing grid has a data provider, so at most one of the two Load
		/// flags is visible at a time.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool LoadFromDataProvider
		{
			get { return (bool)base.GetPropertyValue("LoadFromDataProvider"); }
			set { this.SetPropertyValue("LoadFromDataProvider", (object)value); }
		}

		/// <summary>
		/// The default is recomputed when InternalName, the parent or BasedOn changes, because
		/// GetDefaultValue derives it from those values.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return (string)base.GetPropertyValue("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return (KBObjectReference)base.GetPropertyValue("DescriptiveImage"); }
			set { this.SetPropertyValue("DescriptiveImage", value); }
		}

		/// <summary>
		/// No default is declared here; GetDefaultValue takes it from an enclosing AttributesNode,
		/// if there is one.
		/// </summary>
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return (DescriptionLayoutEnum)base.GetPropertyValue("DescriptionLayout"); }
			set { this.SetPropertyValue("DescriptionLayout", value); }
		}

		// IMPORTANT: if you modify this, remember to update the ImageName property.
		[Category("Form")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool Visible
		{
			get { return (bool)base.GetPropertyValue("Visible"); }
			set { this.SetPropertyValue("Visible", (object)value); }
		}

		[Category("Form")]
		[DefaultValue(false)]
		[NodePropertyDefinition]
		public bool NoSkip
		{
			get { return (bool)base.GetPropertyValue("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", (object)value); }
		}

		/// <summary>
		/// Defaults come from the parent in GetDefaultValue, so they are recomputed when the node
		/// is added or moved.
		/// </summary>
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Readonly
		{
			get { return (bool)base.GetPropertyValue("Readonly"); }
			set { this.SetPropertyValue("Readonly", (object)value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Enabled
		{
			get { return (bool)base.GetPropertyValue("Enabled"); }
			set { this.SetPropertyValue("Enabled", (object)value); }
		}

		/// <summary>
		/// Hidden while DescriptionLayout is InviteMessage, because GetInviteMessage then uses
		/// Description and ignores this value.
		/// </summary>
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[Category("Form")]
		[NodePropertyDefinition]
		public string InviteMessage
		{
			get { return (string)base.GetPropertyValue("InviteMessage"); }
			set { this.SetPropertyValue("InviteMessage", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		[NodePropertyDefinition]
		public string LeftText
		{
			get { return (string)base.GetPropertyValue("LeftText"); }
			set { this.SetPropertyValue("LeftText", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		[NodePropertyDefinition]
		public string RightText
		{
			get { return (string)base.GetPropertyValue("RightText"); }
			set { this.SetPropertyValue("RightText", value); }
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType Class
		{
			get { return (ClassType)base.GetPropertyValue("Class"); }
			set { this.SetPropertyValue("Class", value); }
		}

		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[NodePropertyDefinition]
		public InvisibleModeEnum InvisibleMode
		{
			get { return (InvisibleModeEnum)base.GetPropertyValue("InvisibleMode"); }
			set { this.SetPropertyValue("InvisibleMode", (object)value); }
		}

		/// <summary>
		/// BasedOn is read from the supplied property bag rather than from this node, so the answer
		/// reflects the values being edited. Any property not named here is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// When the grid has a data provider, attribute loading is replaced by
			// LoadFromDataProvider, so this flag is hidden.
			if (String.Compare(propertyName, "LoadFromAttribute") == 0)
			{
				BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
				if (basedOn == null)
					return false;

				if (basedOn.BasedOn != BasedOnType.Attribute)
					return false;

				BaseGridNode parent = this.GetParent<BaseGridNode>();
				if (parent == null)
					return false;

				return parent.DataProvider == null;
			}
			else if (String.Compare(propertyName, "LoadFromDataProvider") == 0)
			{
				BaseGridNode parent = this.GetParent<BaseGridNode>();
				if (parent == null)
					return false;

				return parent.DataProvider != null;
			}
			else if (String.Compare(propertyName, "InviteMessage") == 0)
			{
				return this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}

			return true;
		}

		/// <summary>
		/// Returns true only when a default was produced. For a Domain-based variable, the
		/// Description default is InternalName singularized and split before each
		/// lowercase-to-uppercase boundary. For example, if singularizing gives "CustomerAddress",
		/// the result is "Customer Address".
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			if (String.Compare(propertyName, "Description") == 0)
			{
				BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
				if (basedOn == null)
				{
					value = "";
					return true;
				}
				if (basedOn.BasedOn == BasedOnType.Attribute)
				{
					// The cast assumes the referenced key resolves to an Attribute; the value used
					// is the attribute's contextual title.
					Attribute attrib = (Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
					value = attrib.ContextualTitleProperty;
					return true;
				}
				if (basedOn.BasedOn == BasedOnType.Domain)
				{
					// The pattern matches only a lowercase ASCII letter followed directly by an
					// uppercase one. "URLValue" is therefore returned unchanged, since "L" and "V"
					// are both uppercase.
					value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), @"([a-z])([A-Z])", "$1 $2");
					return true;
				}
				value = null;
				return false;
			}

			if (string.Compare(propertyName, "Class") == 0)
			{
				// Only a direct AttributesNode parent supplies a class. A null class from that
				// parent, or any other parent, means no default is reported.
				if (this.Parent is AttributesNode)
				{
					value = (this.Parent as AttributesNode).DefaultAttributeClass;
				}
				return value != null;
			}

			if (string.Compare(propertyName, "Enabled") == 0)
			{
				if (this.Parent is AttributesNode)
				{
					value = (this.Parent as AttributesNode).GetDefaultAttributeEnabledValue();
					return true;
				}
				// Outside an attributes node, variables default to enabled.
				value = true;
				return true;
			}

			if (string.Compare(propertyName, "Readonly") == 0)
			{
				if (this.Parent is AttributesNode)
				{
					value = (this.Parent as AttributesNode).GetDefaultAttributeReadonlyValue();
					return true;
				}
				// Defaults to read-only only when the direct parent is a grid; any other parent,
				// or none, gives false.
				value = (object)(this.Parent != null && this.Parent is BaseGridNode);
				return true;
			}

			if (string.Compare(propertyName, "DescriptionLayout") == 0)
			{
				// Uses GetParent<AttributesNode>() rather than the direct Parent check used for
				// Class, Enabled and Readonly.
				AttributesNode attr = this.GetParent<AttributesNode>();
				if (attr != null)
				{
					value = attr.DescriptionsLayout;
				}
				return value != null;
			}

			value = null;
			return false;
		}

		/// <summary>
		/// Throws if the layout root holds no table whose controlName is "FieldDefinitionTable".
		/// The returned XML is the edited copy, with its root's controlName replaced by this node's
		/// FieldContainer name.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Clon del template de la tabla.
			// Popular las etiquetas.
			// Popular data.
			// Popular imagen.

			XmlNode tplNdTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));

			if (tplNdTable == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}

			XmlNode varNdTable = null;

			// ImportNode with deep=true copies the template into a new document, so the edits
			// below leave layoutRoot's template intact for other variables.
			varNdTable = new XmlDocument().ImportNode(tplNdTable, true);

			UpdateSideTextContent(varNdTable, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(varNdTable, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(varNdTable);
			UpdateDescriptiveImage(varNdTable);
			UpdateColumnsProperty(varNdTable);

			// Change the fieldContainer's control name
			SDLayoutHelper.SetProperty(varNdTable, "controlName", GetControlNameFromId("FieldContainer"));

			return varNdTable.OuterXml;
		}

		/// <summary>
		/// Expects columnsStyle to hold at least four semicolon-separated entries, in the order
		/// image, left text, field, right text. Example: "a;b;c;d" with no image among the
		/// siblings, LeftText "Name:" and an empty RightText becomes "b;c". The field column is
		/// always kept.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] != null)
			{
				String[] originalColumns = tableNode.Attributes["columnsStyle"].Value.Split(new char[] { ';' });
				List<string> originalList = new List<string>();

				// The image column is kept whenever any sibling has an image, even if this node
				// has none. This matches UpdateDescriptiveImage, which keeps the image's enclosing
				// element in that case.
				if (AnySiblingContainsImage())
					originalList.Add(originalColumns[0]);

				if (!String.IsNullOrEmpty(LeftText))
					originalList.Add(originalColumns[1]);

				originalList.Add(originalColumns[2]);

				if (!String.IsNullOrEmpty(RightText))
					originalList.Add(originalColumns[3]);

				var newColumns = string.Join(";", originalList.ToArray());
				tableNode.Attributes["columnsStyle"].Value = newColumns;
			}
		}

		/// <summary>
		/// Fills the image control when DescriptiveImage is set and throws if the template lacks
		/// one. Otherwise it removes the image element, and removes its parent element as well when
		/// no sibling shows an image.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imageNode = tableNode.SelectSingleNode(String.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			if (DescriptiveImage != null)
			{
				if (imageNode == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}

				SDLayoutHelper.SetProperty(imageNode, "image", this.DescriptiveImage);
				SDLayoutHelper.SetProperty(imageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else if (imageNode != null)
			{
				XmlNode parent = imageNode.ParentNode;
				parent.RemoveChild(imageNode);

				if (!AnySiblingContainsImage())
				{
					// This node's image is null in this branch, so whether the enclosing element
					// stays is decided by the siblings alone.
					parent.ParentNode.RemoveChild(parent);
				}
			}
		}

		/// <summary>
		/// Parent.Children includes this node itself. Parent must be non-null, or this throws.
		/// </summary>
		private bool AnySiblingContainsImage()
		{
			return this.Parent.Children.Where(a => (a is IDescriptiveImageNode)).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		/// <summary>
		/// Collects every field setting in a dictionary before touching the XML. The control-info
		/// child's settings are added first and this node's own values afterwards.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode fieldNode = null;
			Dictionary<string, object> props = null;

			props = new Dictionary<string, object>();

			AddControlInfoToProperties(props);
			// The written attribute is "&" plus the generated variable name, while the template
			// element is located by the literal "&Variable" further down.
			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", Readonly);

			// The class property is left out entirely when no class is set.
			if (Class != null)
				SDLayoutHelper.SetProperty(ref props, "class", Class);

			SDLayoutHelper.SetProperty(ref props, "visible", Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", Enabled);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

			fieldNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");

			if (fieldNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			foreach (KeyValuePair<string, object> pair in props)
			{
				SDLayoutHelper.SetProperty(fieldNode, pair.Key, pair.Value);
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				controlInfoNode.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// When content is non-empty, the text block must exist and gets the caption and the
		/// generated control name. When content is empty, the text block and its parent element are
		/// removed; if the block is absent, nothing happens.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textblockNode = tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			if (!string.IsNullOrEmpty(content))
			{
				if (textblockNode == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}
				SDLayoutHelper.SetProperty(textblockNode, "caption", content);
				SDLayoutHelper.SetProperty(textblockNode, "controlName", controlName);
				return;
			}
			if (textblockNode != null)
			{
				XmlNode parent = textblockNode.ParentNode;
				parent.RemoveChild(textblockNode);
				parent.ParentNode.RemoveChild(parent);
			}
		}

		private string GetInviteMessage()
		{
			// In InviteMessage layout, Description becomes the invite text instead of a label.
			if (this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return Description;

			return InviteMessage;
		}

		/// <summary>
		/// InviteMessage maps to no label because the description is shown as the invite text
		/// instead. Any layout not listed throws, naming the layout and the node.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
			switch (this.DescriptionLayout)
			{
				case DescriptionLayoutEnum.InviteMessage:
				case DescriptionLayoutEnum.None: return LabelPositionEnum.None;
				case DescriptionLayoutEnum.Bottom: return LabelPositionEnum.Bottom;
				case DescriptionLayoutEnum.Left: return LabelPositionEnum.Left;
				case DescriptionLayoutEnum.Right: return LabelPositionEnum.Right;
				case DescriptionLayoutEnum.Top: return LabelPositionEnum.Top;
				case DescriptionLayoutEnum.PlatformDefault: return LabelPositionEnum.PlatformDefault;
				default: throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
			}
		}

		/// <summary>
		/// Yields exactly one variable, under the id "Variable". Any BasedOn kind other than Domain
		/// is treated as an attribute. The "as" casts leave the base null if the key resolves to
		/// another object type.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable variable = new Variable(varPart);

			if (this.BasedOn.BasedOn == BasedOnType.Domain)
			{
				variable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
			}
			else
			{
				variable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
			}

			yield return new FormVariable(variable, "Variable");
		}

		/// <summary>
		/// Returns one assignment line or an empty string. Example: with variable name "Name" in an
		/// attribute grid based on attribute "CustomerName", the line is "&amp;Name =
		/// CustomerName". In a data-provider grid whose item variable is "Item", it is "&amp;Name =
		/// &amp;Item.Name". Other grid types produce nothing.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder sb = new StringBuilder();

			// For Grids
			if (GridType == GridType_Enum.AttributeGrid)
			{
				if (this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute == true)
				{
					KBObjectReference attributeReference = new KBObjectReference(BasedOn.ObjKey);
					sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("Variable"), attributeReference.GetName(this.FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (this.LoadFromDataProvider == true)
				{
					sb.AppendLine(String.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
			}

			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19986;
		}

		/// <summary>
		/// Explicit interface member that exposes the node's InternalName to grid code.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get { return InternalName; }
		}
	}
}
