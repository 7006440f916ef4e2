/*
 * Defines a designer node for one panel variable: the properties a user edits, the defaults and
 * property visibility it takes from its parent nodes, and how the node turns into layout XML, a
 * variable definition and grid loading code. GetLayout copies the template table
 * "FieldDefinitionTable", removes or fills its side text blocks and descriptive image, writes the
 * variable's settings onto the template's data element, and trims "columnsStyle" to match.
 * GetVariables builds the variable from the domain or attribute in BasedOn. InitializeGridVariable
 * emits assignment lines that depend on the grid type and the two Load flags.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.ComponentModel;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared here ("FieldContainer", "LeftText", "RightText", "DescriptiveImage",
	/// "Variable") are the ones passed to GetControlNameFromId and GetVariableNameFromId further
	/// down.
	/// </summary>
	[ControlDef("FieldContainer", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.Always, "FieldContainer_{InternalName}", false)]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(Icons))]
	[ControlDef("RightText", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.Always, "RightText_{InternalName}", false)]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVar", typeof(Icons))]
	[ControlDef("LeftText", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.Always, "LeftText_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.Always, "DescriptiveImage_{InternalName}", false)]
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "NoSkip:Visible:Required")]
	[ControlDef("Variable", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.Always, "Var_{InternalName}", false)]
	[VariableDef("Variable", VariableVisibilityType_Enum.Always, "{InternalName}", true)]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			// The icon reflects only Visible and NoSkip. The other two flags are passed as false.
			get { return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false);}
		}

		public override string InternalCaption
		{
			// Falls back to the base caption while the node has no InternalName yet.
			get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
		}

		public override string CandidateInternalName
		{
			get
			{
				// Only when no candidate name is stored and the variable is based on an attribute
				// does it suggest that attribute's name. Domain-based or unset nodes use the base
				// candidate.
				if (string.IsNullOrEmpty(_candidateInternalName))
				{
					if (BasedOn != null)
					{
						if (BasedOn.BasedOn == BasedOnType.Attribute)
						{
							return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey).Name;
						}
					}
				}
				return base.CandidateInternalName;
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			// Declared NotNull, and GetVariables and InitializeGridVariable read BasedOn.BasedOn
			// with no null check.
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Visibility is recomputed when the parent or BasedOn changes. IsVisibleProperty shows
		/// this flag only for attribute-based variables in a grid that has no data provider.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange:BasedOn")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		/// <summary>
		/// The default is re-resolved whenever InternalName, the parent or BasedOn changes.
		/// GetDefaultValue derives it from the attribute title or the domain-based name.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolverAttribute("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Form")]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Form")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// Readonly, Enabled and Class re-resolve their defaults when nodes are added or removed,
		/// because those defaults come from an AttributesNode parent.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
		public bool Enabled
		{
			get { return GetPropertyValue<bool>("Enabled"); }
			set { SetPropertyValue("Enabled", value); }
		}

		/// <summary>
		/// Hidden when DescriptionLayout is InviteMessage, because in that case GetInviteMessage
		/// uses Description instead of this text.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[Category("Form")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>
		/// Any property not tested below is always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{		
			if (propertyName == "LoadFromDataProvider")
			{
				// Shown only inside a grid whose DataProvider is set. Outside a grid it is hidden.
				BaseGridNode gridNode = GetParent<BaseGridNode>();
				if (gridNode != null)
					return gridNode.DataProvider != default(KBObjectReference);
				return false;
			}
			if (propertyName == "LoadFromAttribute")
			{
				// Reads BasedOn from the bag being edited, so the answer tracks unsaved edits.
				// Together with the check above, LoadFromAttribute and LoadFromDataProvider are
				// never both visible for the same grid.
				BasedOnReference bo = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
				if (bo != null && bo.BasedOn == BasedOnType.Attribute)
				{
					BaseGridNode gridNode = GetParent<BaseGridNode>();
					if (gridNode != null)
						return gridNode.DataProvider == default(KBObjectReference);
				}
				return false;
			}
			if (propertyName == "InviteMessage")
			{
				return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}
			return true;
		}

		/// <summary>
		/// Returns true only when a non-null default was produced. Unknown property names return
		/// false with value null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Description")
			{
				BasedOnReference bo = properties.GetPropertyValue<BasedOnReference>("BasedOn");
				if (bo != null)
				{
					if (bo.BasedOn == BasedOnType.Attribute)
					{
						// An attribute-based Description defaults to the attribute's contextual
						// title.
						Jalnora.Genexus.Common.Objects.Attribute attribute = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, bo.ObjKey);
						value = attribute.ContextualTitleProperty;
						return true;
					}
					else if (bo.BasedOn == BasedOnType.Domain)
					{
						string name = properties.GetPropertyValue<string>("InternalName");
						// The domain-based default singularizes InternalName and then puts a space
						// between each lowercase letter and the following uppercase one. If
						// ToSingular turns "CustomerNames" into "CustomerName", the result is
						// "Customer Name".
						value = Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(name), "([a-z])([A-Z])", "$1 $2");
						return true;
					}
				}
				else
				{
					// With no BasedOn the default is "", which is non-null, so the method returns
					// true. A BasedOn that is neither attribute nor domain leaves value null, and
					// the method returns false.
					value = "";
				}
			}
			else if (propertyName == "Class")
			{
				// Inside an AttributesNode the parent's default class is used. Elsewhere the
				// default ClassType is used.
				if (Parent is AttributesNode)
				{
					value = ((AttributesNode) Parent).DefaultAttributeClass;
				}
				else
				{
					value = default(ClassType);
				}
			}
			else if (propertyName == "Enabled")
			{
				if (Parent is AttributesNode)
				{
					value = ((AttributesNode)Parent).GetDefaultAttributeEnabledValue();
				}
				else
				{
					value = true;
				}
			}
			else if (propertyName == "Readonly")
			{
				if (Parent is AttributesNode)
				{
					value = ((AttributesNode)Parent).GetDefaultAttributeReadonlyValue();
				}
				else
				{
					// Outside an AttributesNode, a variable defaults to read-only when its
					// grandparent is a grid.
					value = Parent.Parent is BaseGridNode;
				}
			}
			else if (propertyName == "DescriptionLayout")
			{
				// With no AttributesNode ancestor, value stays null, so no default is reported.
				AttributesNode attributesNode = GetParent<AttributesNode>();
				if (attributesNode != null)
				{
					value = attributesNode.DescriptionsLayout;
				}
			}
			else
			{
				return false;
			}
			return value != null;
		}

		#region GetLayout

		/// <summary>
		/// Throws if the layout has no "FieldDefinitionTable". ImportNode makes a deep copy owned
		/// by a new document, so the edits below never touch layoutRoot, and the copy's OuterXml is
		/// returned.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (tableNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			XmlNode fieldNode = new XmlDocument().ImportNode(tableNode, true);

			UpdateSideTextContent(fieldNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(fieldNode, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(fieldNode);
			UpdateDescriptiveImage(fieldNode);
			UpdateColumnsProperty(fieldNode);
			SDLayoutHelper.SetProperty(fieldNode, "controlName", GetControlNameFromId("FieldContainer"));

			return fieldNode.OuterXml;
		}

		/// <summary>
		/// "columnsStyle" is read as four entries in a fixed order: image, left text, field, right
		/// text. With "10%;20%;50%;20%", no image on any sibling, LeftText set and RightText empty,
		/// the result is "20%;50%". The field column is always kept. If the attribute is absent,
		/// nothing is changed.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			string[] attColumns = tableNode.Attributes["columnsStyle"].Value.Split(';');
			List<string> columns = new List<string>();

			// The image column depends on all siblings, not only this node, so fields under one
			// parent keep the same column layout.
			if (AnySiblingContainsImage())
				columns.Add(attColumns[0]);

			if (!string.IsNullOrEmpty(LeftText))
				columns.Add(attColumns[1]);

			columns.Add(attColumns[2]);

			if (!string.IsNullOrEmpty(RightText))
				columns.Add(attColumns[3]);

			string value = string.Join(";", columns.ToArray());
			tableNode.Attributes["columnsStyle"].Value = value;
		}

		/// <summary>
		/// When an image is set, the template must contain an image element named
		/// "DescriptiveImage", or this throws. When no image is set, that element is removed. Its
		/// container is removed too unless a sibling shows an image, in which case the empty cell
		/// keeps the columns aligned.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode node, parent;
			node = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			if (DescriptiveImage != default(KBObjectReference))
			{
				if (node == null)
					throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				SDLayoutHelper.SetProperty(node, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else
			{
				if (node != null)
				{
					parent = node.ParentNode;
					parent.RemoveChild(node);
					if (!AnySiblingContainsImage())
						parent.ParentNode.RemoveChild(parent);
				}
			}
		}

		private bool AnySiblingContainsImage()
		{
			// This node counts as its own sibling here. In the removal branch its own image is
			// unset, so only other nodes decide.
			return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != default(KBObjectReference));
		}

		/// <summary>
		/// Settings from a child ControlInfoNode are added to the dictionary before the node's own
		/// settings. The template must contain a data element whose attribute is "&amp;Variable",
		/// and that attribute is set to "&amp;" plus the generated variable name.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);

			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", Readonly);
			// The class is written only when one is set, so an unset Class leaves the template's
			// value untouched.
			if (Class != null)
				SDLayoutHelper.SetProperty(ref props, "class", Class);
			SDLayoutHelper.SetProperty(ref props, "visible", Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", Enabled);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (dataNode == null)
				throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (KeyValuePair<string, object> entry in props)
				SDLayoutHelper.SetProperty(dataNode, entry.Key, entry.Value);
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode cin = GetChildByType<ControlInfoNode>();
			if(cin != null)
				cin.SetControlInfoProperties(props);
		}

		/// <summary>
		/// Empty content removes the textblock together with its parent element. Non-empty content
		/// requires the textblock to exist, then sets its caption and renames it to this node's
		/// control name.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode node = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			if (string.IsNullOrEmpty(content))
			{
				XmlNode parent;
				if (node != null)
				{
					parent = node.ParentNode;
					parent.RemoveChild(node);
					parent.ParentNode.RemoveChild(parent);
				}
			}
			else
			{
				if (node == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				SDLayoutHelper.SetProperty(node, "caption", content);
				SDLayoutHelper.SetProperty(node, "controlName", controlName);
			}
		}

		/// <summary>
		/// In the InviteMessage layout the Description becomes the invite text. Otherwise the
		/// separate InviteMessage property is used.
		/// </summary>
		private string GetInviteMessage()
		{
			return DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? Description : InviteMessage;
		}

		/// <summary>
		/// InviteMessage and None both hide the label. Any layout value not listed falls through to
		/// the exception, which names the value and the node.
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
			}
			throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
		}
		#endregion

		/// <summary>
		/// Yields exactly one variable, under the id "Variable". Any BasedOn kind other than Domain
		/// is treated as an attribute, and the "as" casts give null when the object is of another
		/// type.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);
			if (BasedOn.BasedOn == BasedOnType.Domain)
			{
				variable.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			}
			else
			{
				variable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			yield return new FormVariable(variable, "Variable");
		}

		/// <summary>
		/// Returns zero or one line, because the two grid types exclude each other. For a variable
		/// named Price in a data-provider grid whose item variable is Item, the line is "&amp;Price
		/// = &amp;Item.Price". In a base-table grid based on attribute Price, the line is
		/// "&amp;Price = Price".
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder sb = new StringBuilder();
			if (GridType == GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				sb.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			if (GridType == GridType_Enum.BaseTableGrid && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
			{
				KBObjectReference attr = new KBObjectReference(BasedOn.ObjKey);
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("Variable"), attr.GetName(FormDesignerPart.Model)));
			}
			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19986;
		}

		/// <summary>
		/// Implements the grid interface's InternalName by returning this node's own InternalName.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get { return InternalName; }
		}
	}
}
