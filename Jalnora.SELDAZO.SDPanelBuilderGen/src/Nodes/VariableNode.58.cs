/*
 * Models one panel variable whose settings live in a property bag, with attributes declaring
 * defaults, visibility resolvers, icons and generated control ids. GetLayout copies the
 * "FieldDefinitionTable" template from a layout XML and fills that copy from the node's
 * properties: side texts, the data field, the descriptive image and column styles. It then returns
 * the copy's XML. GetVariables declares the backing variable from BasedOn, and
 * InitializeGridVariable emits assignment lines that load it inside a grid. IsVisibleProperty and
 * GetDefaultValue answer the designer per property name, partly by inspecting the enclosing grid
 * or AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Designer;
using Jalnora.Common.Helpers.Language;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Udm.Framework;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids later passed to GetControlNameFromId and GetVariableNameFromId ("FieldContainer",
	/// "Variable", "LeftText", "RightText", "DescriptiveImage") match the first argument of these
	/// ControlDef and VariableDef entries.
	/// </summary>
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "NoSkip:Visible:Required")]
	[VariableDef("Variable", VariableVisibilityType_Enum.NationalvariablePart, "{InternalName}", true)]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons) )]
	[ControlDef("FieldContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.WebForm, "FieldContainer_{InternalName}", false)]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons) )]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(LanviRa.Resources.Icons) )]
	[ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.WebForm, "RightText_{InternalName}", false)]
	[ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.WebForm, "Var_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Label, ControlVisibilityType_Enum.WebForm, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.WebForm, "LeftText_{InternalName}", false)]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			// The icon depends only on Visible and NoSkip; the first and last arguments are fixed
			// at false.
			get { return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false); }
		}
		public override string InternalCaption
		{
			get
			{
				// Until a name is assigned, the base caption is shown instead of an empty string.
				if (string.IsNullOrEmpty(InternalName)) return base.InternalCaption;
				return InternalName;
			}
		}
		
		public override string CandidateInternalName
		{
			get
			{
				// An explicitly stored candidate takes precedence over the BasedOn lookup below.
				if (!string.IsNullOrEmpty(_candidateInternalName)) return base.CandidateInternalName;
				// When based on a KB object, the suggested name is that object's name; domains and
				// other kinds fall through to the base suggestion.
				if (BasedOn != null && BasedOn.BasedOn == BasedOnType.KBObject)
					return KBObject.Get(FormDesignerPart.Model, (EntityKey)BasedOn.ObjKey).Name;
				return base.CandidateInternalName;
			}
		}
		/// <summary>
		/// Marked NotNull because GetVariables and InitializeGridVariable dereference BasedOn
		/// without a null check.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn { get { return GetPropertyValue<BasedOnReference>("BasedOn"); } set { SetPropertyValue("BasedOn", value); } }
		/// <summary>
		/// Load variable value from BasedOn attribute
		/// </summary>
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		[NodePropertyDefinition]
		public bool LoadFromAttribute { get { return GetPropertyValue<bool>("LoadFromAttribute"); } set { SetPropertyValue("LoadFromAttribute", value); } }

		/// <summary>
		/// Load variable datafrom selected data provider
		/// </summary>
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public bool LoadFromDataProvider { get { return GetPropertyValue<bool>("LoadFromDataProvider"); } set { SetPropertyValue("LoadFromDataProvider", value); } }

		/// <summary>
		/// Default comes from GetDefaultValue and is recomputed when InternalName, the parent or
		/// BasedOn changes.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		[NodePropertyDefinition]
		public string Description { get { return GetPropertyValue<string>("Description"); } set { SetPropertyValue("Description", value); } }

		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition]
		public KBObjectReference DescriptiveImage { get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); } set { SetPropertyValue("DescriptiveImage", value); } }

		/// <summary>
		/// Default is taken from an enclosing AttributesNode through GetDefaultValue, if there is
		/// one.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(null)]
		[NodePropertyDefinition]
		[Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout { get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); } set { SetPropertyValue("DescriptionLayout", value); } }

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Form")]
		public bool Visible { get { return GetPropertyValue<bool>("Visible"); } set { SetPropertyValue("Visible", value); } }
		
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Form")]
		public bool NoSkip { get { return GetPropertyValue<bool>("NoSkip"); } set { SetPropertyValue("NoSkip", value); } }

		/// <summary>
		/// Default depends on the direct parent (see GetDefaultValue), so it is re-resolved when
		/// nodes are added or removed.
		/// </summary>
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public bool Readonly { get { return GetPropertyValue<bool>("Readonly"); } set { SetPropertyValue("Readonly", value); } }

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Form")]
		public bool Enabled { get { return GetPropertyValue<bool>("Enabled"); } set { SetPropertyValue("Enabled", value); } }
		
		/// <summary>
		/// Shown only while DescriptionLayout is not InviteMessage; in that layout GetInviteMessage
		/// uses Description instead.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue("")]
		public string InviteMessage { get { return GetPropertyValue<string>("InviteMessage"); } set { SetPropertyValue("InviteMessage", value); } }
		
		/// <summary>
		/// An empty value makes GetLayout delete the left textblock and drop its column from
		/// columnsStyle.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		[NodePropertyDefinition]
		public string LeftText { get { return GetPropertyValue<string>("LeftText"); } set { SetPropertyValue("LeftText", value); } }
		
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		[NodePropertyDefinition]
		public string RightText { get { return GetPropertyValue<string>("RightText"); } set { SetPropertyValue("RightText", value); } }
		
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public ClassType Class { get { return GetPropertyValue<ClassType>("Class"); } set { SetPropertyValue("Class", value); } }
		
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode { get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); } set { SetPropertyValue("InvisibleMode", value); } }

		/// <summary>
		/// LoadFromAttribute and LoadFromDataProvider are both tied to the enclosing grid's
		/// DataProvider, so at most one of them is visible at a time.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode gridParent = GetParent<BaseGridNode>();

			// BasedOn is read from the property bag being edited, while the grid is taken from the
			// node tree.
			if (propertyName == "LoadFromAttribute")
			{
				BasedOnReference basedOnProperty = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");

				if (basedOnProperty == null)
					return false;

				if (basedOnProperty.BasedOn != BasedOnType.KBObject)
					return false;

				// Outside a grid, or in a grid with a data provider, the attribute option is
				// hidden.
				if (gridParent != null)
					return (gridParent.DataProvider == null);
				else
					return false;
			}

			if (propertyName == "LoadFromDataProvider")
			{
				if (gridParent != null)
					return (gridParent.DataProvider != null);
				else
					return false;
			}

			if (propertyName == "InviteMessage")
				return (DescriptionLayout != DescriptionLayoutEnum.InviteMessage);

			return true;
		}

		/// <summary>
		/// Returns true when value holds a default for the named property; false means this node
		/// supplies none, and value is then meaningless.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Description")
			{
				BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
				if (basedOn != null)
				{
					if (basedOn.BasedOn == BasedOnType.KBObject)
					{
						// The cast assumes a KB-object BasedOn refers to an attribute; its
						// contextual title becomes the description.
						Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, (EntityKey)basedOn.ObjKey);
						value = att.ContextualTitleProperty;
					}
					else if (basedOn.BasedOn == BasedOnType.Domain)
					{
						// The regex inserts a space at each lowercase-to-uppercase boundary, e.g.
						// a singular name "OrderDate" becomes "Order Date".
						value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
					}
					else
					{
						// Other BasedOn kinds report no default at all, unlike a missing BasedOn.
						return false;
					}
				}
				else
					value = "";
				return true;
			}
			else if(propertyName == "DescriptionLayout")
			{
				// GetParent locates an AttributesNode through GetParent, whereas Enabled, Readonly
				// and Class only check the direct parent.
				AttributesNode attributesParent = GetParent<AttributesNode>();
				if (attributesParent != null)
					value = attributesParent.DescriptionsLayout;
				else
					value = null;
				// A null layout means no default, leaving the property's own fallback in effect.
				return (value != null);
			}
			else if (propertyName == "Enabled")
			{
				if (this.Parent is AttributesNode)
					value = ((AttributesNode)this.Parent).GetDefaultAttributeEnabledValue();
				else
					value = true;

				return true;
			}
			else if (propertyName == "Readonly")
			{
				// Under an AttributesNode, the parent's rule decides; otherwise a variable whose
				// grandparent is a grid defaults to read-only, and any other variable to editable.
				if (this.Parent is AttributesNode)
					value = ((AttributesNode)this.Parent).GetDefaultAttributeReadonlyValue();
				else
					value = (this.Parent.Parent != null && this.Parent.Parent is BaseGridNode);
				return true;
			}
			else if (propertyName == "Class")
			{
				if (this.Parent is AttributesNode)
					value = ((AttributesNode)this.Parent).DefaultAttributeClass;
				else
					value = null;
				
				// Class has no default outside an AttributesNode, and UpdateFieldContent then
				// omits it.
				return (value != null);
			}
			
			
			return false;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The template table must carry controlName "FieldDefinitionTable"; without it no
			// layout can be built.
			XmlNode variableNodeInUI = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (variableNodeInUI == null)
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// A deep import into a fresh document gives a private copy, so the removals and
			// renames below leave layoutRoot's template intact for other nodes.
			XmlNode node = new XmlDocument().ImportNode(variableNodeInUI, true);

			// Each helper finds its element by the template's control name before renaming it, and
			// the outer table is renamed last.
			UpdateSideTextContent(node, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(node, "RightText", RightText, GetControlNameFromId("RightText"));

			UpdateFieldContent(node);

			UpdateDescriptiveImage(node);

			UpdateColumnsProperty(node);

			SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("FieldContainer"));

			return node.OuterXml;
		}

		/// <summary>
		/// The four semicolon-separated segments belong to the image, left text, field and right
		/// text columns; the field column is always kept. Indexing up to position 3 requires at
		/// least four segments. Example: "a;b;c;d", no sibling image, LeftText set, RightText empty
		/// gives "b;c".
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			string[] columnsStyleSplit = (tableNode.Attributes["columnsStyle"].Value).Split(';');
			List<string> columnsStyleList = new List<string>();

			// The image column is kept whenever any sibling has an image, matching
			// UpdateDescriptiveImage, which keeps the image container in that case.
			if (AnySiblingContainsImage())
			{
				columnsStyleList.Add(columnsStyleSplit[0]);
			}
			
			if (!string.IsNullOrEmpty(LeftText))
			{
				columnsStyleList.Add(columnsStyleSplit[1]);
			}

			columnsStyleList.Add(columnsStyleSplit[2]);

			if (!string.IsNullOrEmpty(RightText))
			{
				columnsStyleList.Add(columnsStyleSplit[3]);
			}

			tableNode.Attributes["columnsStyle"].Value = string.Join(";", columnsStyleList.ToArray());
		}

		/// <summary>
		/// With an image set, the template must contain the "DescriptiveImage" image element or an
		/// exception is thrown; without one, the element is removed.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			if (DescriptiveImage != null)
			{
				if (imageNode != null)
				{
					SDLayoutHelper.SetProperty(imageNode, "image", DescriptiveImage);
					SDLayoutHelper.SetProperty(imageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
				}
				else
				{
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}
			}
			else
			{
				if (imageNode != null)
				{
					XmlNode imageContainer = imageNode.ParentNode;
					imageContainer.RemoveChild(imageNode);

					// The emptied container survives if a sibling uses an image, so its column
					// still exists in columnsStyle.
					if (!AnySiblingContainsImage())
					{
						imageContainer.ParentNode.RemoveChild(imageContainer);
					}
				}
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Parent.Children includes this node, so its own DescriptiveImage counts too.
			return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			// Properties are gathered in a dictionary and then applied to the data element in one
			// pass; ControlInfo entries are added before the fixed ones.
			Dictionary<string, object> props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);

			// The "&" prefix writes the binding in the same form as the template's "&Variable"
			// placeholder, which this call replaces with the generated variable name.
			SDLayoutHelper.SetProperty(ref props, "attribute", string.Concat("&", GetVariableNameFromId("Variable")));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", Readonly);
			if (Class != null)
			{
				SDLayoutHelper.SetProperty(ref props, "class", Class);
			}
			SDLayoutHelper.SetProperty(ref props, "visible", Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", Enabled);
			// In InviteMessage layout this is Description; otherwise it is the InviteMessage
			// property.
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

			// The template's data element is found by its placeholder binding, which the loop
			// below then overwrites.
			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (dataNode == null)
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);

			foreach (KeyValuePair<string, object> prop in props)
			{
				SDLayoutHelper.SetProperty(dataNode, prop.Key, prop.Value);
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// With no ControlInfoNode child, props is left unchanged.
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				controlInfoNode.SetControlInfoProperties(props);
			}
		}

		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			// Empty content with no matching textblock does nothing; nonempty content requires the
			// textblock to exist.
			XmlNode nodeControlName = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			
			if (string.IsNullOrEmpty(content))
			{
				if (nodeControlName != null)
				{
					XmlNode parentTable = nodeControlName.ParentNode;
					parentTable.RemoveChild(nodeControlName);
					// The textblock's parent element is removed from its own parent as well, not
					// just emptied.
					parentTable.ParentNode.RemoveChild(parentTable);
				}
			}
			else
			{
				if (nodeControlName == null)
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTextblockWithControlNameExists, textblockControlName));

				SDLayoutHelper.SetProperty(nodeControlName, "caption", content);
				
				SDLayoutHelper.SetProperty(nodeControlName, "controlName", controlName);
			}
		}
		
		private string GetInviteMessage()
		{
			// Paired with GetLabelPosition returning None for this layout, the description shows
			// as invite text rather than as a label.
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return Description;
			
			return InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// InviteMessage and None both yield no label; any unlisted layout throws with the
			// layout value and InternalName.
			switch(DescriptionLayout)
			{
				case DescriptionLayoutEnum.InviteMessage: 
				case DescriptionLayoutEnum.None : return LabelPositionEnum.None;
				case DescriptionLayoutEnum.Bottom : return LabelPositionEnum.Bottom;
				case DescriptionLayoutEnum.Left: return LabelPositionEnum.Left;
				case DescriptionLayoutEnum.Right: return LabelPositionEnum.Right;
				case DescriptionLayoutEnum.Top: return LabelPositionEnum.Top;
				case DescriptionLayoutEnum.PlatformDefault: return LabelPositionEnum.PlatformDefault;
				default: throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
			}
		}

		/// <summary>
		/// Yields exactly one variable, registered under the id "Variable". A Domain BasedOn sets
		/// the domain; any other kind is loaded as an attribute, and the "as" casts leave it null
		/// when the object is of another type.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable var = new Variable(varPart);
			if (BasedOn.BasedOn == BasedOnType.Domain)
			{
				var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, (EntityKey)BasedOn.ObjKey) as Domain;
			}
			else
			{
				var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, (EntityKey)BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			yield return new FormVariable(var, "Variable");
		}
		
		/// <summary>
		/// Returns GeneXus-style assignment lines, or an empty string when nothing applies. With
		/// variable name V and attribute name A, a default-type grid yields "&amp;V = A". A
		/// DataProviderGrid with item variable S yields "&amp;V = &amp;S.V", because {0} is reused
		/// as the field name. Other grid types produce nothing.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder stringBuilder = new StringBuilder();

			// The enum's default value marks a grid without a data provider, loaded from the
			// BasedOn attribute when LoadFromAttribute is set.
			if (GridType == default(GridType_Enum))
			{
				if (BasedOn.BasedOn == BasedOnType.KBObject && LoadFromAttribute)
				{
					KBObjectReference attribute = new KBObjectReference((EntityKey)BasedOn.ObjKey);
					stringBuilder.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("Variable"), attribute.GetName(FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid) 
			{	
				if (LoadFromDataProvider)
				{
					stringBuilder.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
			}
			
			return stringBuilder.ToString();
		}
		public override int GetHelpPageId() { return 19986; }
		/// <summary>
		/// Exposes the inherited InternalName under IGridVariableNode's explicit member.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get { return InternalName; }
		}
	}
}
