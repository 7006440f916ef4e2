/*
 * Represents one variable in a panel designer tree and turns it into layout XML and variable
 * declarations. Its properties live in the node's property bag, and their visibility and defaults
 * depend on the parent: an AttributesNode supplies layout, class, enabled and read-only defaults,
 * and a BaseGridNode decides which load options apply. GetLayout copies the FieldDefinitionTable
 * template and edits it in a fixed order: side texts, the variable's data element, the descriptive
 * image, then column styles, so the styles match the cells that remain. GetVariables declares the
 * variable from its domain or attribute, and InitializeGridVariable emits the assignment that
 * loads it inside a grid.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("RightText", ControlType_Enum.ItemsControl, ControlVisibilityType_Enum.Hide, "RightText_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.ItemsControl, ControlVisibilityType_Enum.Hide, "LeftText_{InternalName}", false)]
	[VariableDefAttribute("Variable", VariableVisibilityType_Enum.Hide, "{InternalName}", true)]
	[ControlDefAttribute("Variable", ControlType_Enum.ItemsControl, ControlVisibilityType_Enum.Hide, "Var_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.ItemsControl, ControlVisibilityType_Enum.Hide, "DescriptiveImage_{InternalName}", false)]
	[IconDefAttribute("InvisibleVar", @"LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDefAttribute("NoSkipVariable", @"LanviRa.Resources.Icons, NoSkipVariable", typeof(LanviRa.Resources.Icons))]
	[ControlDef("FieldContainer", ControlType_Enum.ItemsControl, ControlVisibilityType_Enum.Hide, "FieldContainer_{InternalName}", false)]
	[IconDefAttribute("Variable", @"LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
	[NodeDefinitionAttribute("Variable", false, @"LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), ImageProperties = "NoSkip:Visible:Required",
		InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		// The icon is chosen only from Visible and NoSkip; the other two flags passed are fixed at
		// false.
		public override string ImageName
		{
			get
			{
				return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false);
			}
		}

		public override string InternalCaption
		{
			get
			{
				return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
			}
		}

		public override string CandidateInternalName
		{
			get
			{
				// When no name has been proposed yet and the variable is based on an attribute,
				// the attribute's own name from the model is offered as the name.
				if (string.IsNullOrEmpty(_candidateInternalName) && BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
				{
					return KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey).Name;
				}
				return base.CandidateInternalName;
			}
		}

		// GetVariables and InitializeGridVariable read BasedOn.BasedOn directly, so this property
		// must be set before either runs.
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange:BasedOn")]
		[DefaultValue(true)]
		public bool LoadFromAttribute 
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[DefaultValue(true)]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolverAttribute("InternalName:OnParentChange:BasedOn")]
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
		[BaseDesignerNodeDefaultValueResolverAttribute((string)null)]
		[Category("Form")]
		[NodePropertyDefinition]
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
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}
		[BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
		[Category("Form")]
		[NodePropertyDefinition]
		public bool Enabled
		{
			get { return GetPropertyValue<bool>("Enabled"); }
			set { SetPropertyValue("Enabled", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("DescriptionLayout")]
		[DefaultValue("")]
		[Category("Form")]		
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[Category("Form")]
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
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Attribute loading is offered only to an attribute-based variable inside a grid with
			// no data provider; in a grid with a data provider, LoadFromDataProvider is shown
			// instead.
			if (propertyName == "LoadFromAttribute")
			{
				var gridDpProperty = GetParent<BaseGridNode>();
				// BasedOn is read from the property bag passed in, not from this node, so the
				// value being edited decides visibility.
				BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
				if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute)
				{
					return false;
				}
				if (gridDpProperty == null)
				{
					return false;
				}
				return gridDpProperty.DataProvider == null;
			}
			else if (propertyName == "LoadFromDataProvider")
			{
				var gridNode = GetParent<BaseGridNode>();
				if (gridNode == null)
				{
					return false;
				}
				return gridNode.DataProvider != null;
			}
			else if (propertyName == "InviteMessage")
			{
				// With the InviteMessage layout the Description becomes the invite text (see
				// GetInviteMessage), so a separate invite message would be ignored and is hidden.
				return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}
			return true;
		}
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{			
			// Returns true when a default is supplied in value; false means no default for that
			// property.
			if (propertyName == "DescriptionLayout")
			{
				// The layout comes from the AttributesNode that GetParent finds; without one there
				// is no default.
				AttributesNode parentAttrNode = GetParent<AttributesNode>();
				if (parentAttrNode != null)
				{
					value = parentAttrNode.DescriptionsLayout;
					return true;
				}

				value = null;
				return false;
			}
			else if (propertyName == "Class")
			{
				// Class, Enabled and Readonly look only at the direct Parent, unlike
				// DescriptionLayout, which uses GetParent.
				if (this.Parent is AttributesNode classParent)
				{
					value = classParent.DefaultAttributeClass;
				}
				else
				{
					value = null;
				}
				// A parent without a default class yields no default rather than a null class.
				return value != null;
			}
			else if (propertyName == "Description")
			{
				BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
				// With no basis the description defaults to an empty string.
				if (basedOn == null)
				{
					value = "";
					return true;
				}
				if (basedOn.BasedOn == BasedOnType.Attribute)
				{
					Jalnora.Genexus.Common.Objects.Attribute attr = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
					value = attr.ContextualTitleProperty;
					return true;
				}
				if (basedOn.BasedOn == BasedOnType.Domain)
				{
					// For a domain the name is singularized and then split before each capital
					// that follows a lowercase letter: a singular form of "CustomerName" gives
					// "Customer Name".
					string displayName = Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
					//Esto va a funcionar mal para strings tipo "ThisIsxIs"...
					displayName = Regex.Replace(displayName, "([a-z])([A-Z])", "$1 $2");
					value = displayName;
					return true;
				}
			}
			else if (propertyName == "Enabled")
			{
				if (this.Parent is AttributesNode parent)
				{
					value = parent.GetDefaultAttributeEnabledValue();
				}
				else
				{
					value = true;
				}
				return true;
			}
			else if (propertyName == "Readonly")
			{
				if (this.Parent is AttributesNode node)
				{
					value = node.GetDefaultAttributeReadonlyValue();
				}
				else
				{
					// Outside an AttributesNode the variable defaults to read-only only when its
					// grandparent is a grid; the null-conditional covers a node with no parent.
					value = (this.Parent?.Parent != null && this.Parent.Parent is BaseGridNode);
				}
				return true;
			}
			// Other properties, and Description for any basis other than attribute or domain, get
			// no default.
			value = null;
			return false;
		}
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{			
			// The template table must carry controlName FieldDefinitionTable; otherwise the layout
			// cannot be built and an SDPanelDesignerException is thrown.
			XmlNode tableNode = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (tableNode == null)
				throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// A deep copy into a new document, so the edits below leave layoutRoot unchanged and
			// each call starts from the same template.
			XmlNode retNode = (XmlNode)new XmlDocument().ImportNode(tableNode, true);

			//Updateo los textblocks de los costados por si el nombre cambio
			UpdateSideTextContent(retNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			// An empty side text removes its textblock and cell, which UpdateColumnsProperty
			// relies on when it drops the matching column style.
			UpdateSideTextContent(retNode, "RightText", RightText, GetControlNameFromId("RightText"));

			//Actualizo el variable
			UpdateFieldContent(retNode);

			// Actualizo imagen descriptiva
			UpdateDescriptiveImage(retNode);

			// Actualizo la propiedad columnStyle para ocultar la columna que no se necesita en caso de q no este el textblock correspondiente en el layout
			UpdateColumnsProperty(retNode);

			//Damos un Id a la celda que va a contener el variable y la descripcion.
			SDLayoutHelper.SetProperty(retNode, "controlName", GetControlNameFromId("FieldContainer"));
			
			// Only the edited table's XML is returned; the temporary document is not kept.
			return retNode.OuterXml;
		}

		// The template's columnsStyle holds four ';'-separated entries, in order: image, left
		// text, field, right text. For "10%;20%;50%;20%" with no image anywhere and only LeftText
		// set, the result is "20%;50%".
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] != null)
			{
				string[] cols =  tableNode.Attributes["columnsStyle"].Value.Split(new char[] { ';' });
				List<string> columnStyles = new List<string>();

				if (AnySiblingContainsImage())
					columnStyles.Add(cols[0]);

				if (!string.IsNullOrEmpty(LeftText))
				{
					columnStyles.Add(cols[1]);
				}

				// The field column is always kept.
				columnStyles.Add(cols[2]);

				if (!string.IsNullOrEmpty(RightText))
				{
					columnStyles.Add(cols[3]);
				}

				string colStyles = string.Join(";", columnStyles.ToArray());
				tableNode.Attributes["columnsStyle"].Value = colStyles;
			}
		}

		// A set image fills the template's image element and renames it. With no image, the
		// element is removed, but its cell is kept while a sibling shows an image, which keeps
		// this row's columns in step with UpdateColumnsProperty.
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode image = null;

			image = (XmlNode)tableNode.SelectSingleNode(String.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			if (DescriptiveImage != null)
			{
				if (image == null)
					throw new SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

				SDLayoutHelper.SetProperty(image, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(image, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else if (image != null)
			{
				XmlNode imageCell = image.ParentNode;
				imageCell.RemoveChild(image);
				if (!this.AnySiblingContainsImage())
					imageCell.ParentNode.RemoveChild(imageCell);
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Parent.Children includes this node; when called from the removal branch its own
			// DescriptiveImage is null, so only the siblings decide.
			return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}
		
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> props = null;
			XmlNode dataNode;

			props = new Dictionary<string, object>();
			// Control info properties go into the dictionary first; the field settings below are
			// written into the same dictionary after them.
			AddControlInfoToProperties(props);
			// Actualizo nombre del atributo
			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + GetVariableNameFromId("Variable"));			
			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", this.Readonly);
			// A class is written only when one is set, so the template's own class otherwise
			// stays.
			if (this.Class != null) SDLayoutHelper.SetProperty(ref props, "class", this.Class);
			SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);			
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", this.Enabled);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

			// The template marks the variable's data element with attribute "&Variable"; all
			// collected properties, including the new attribute name, are applied to it.
			dataNode = (XmlNode)tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (dataNode == null)
			{
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);
			}
			foreach (var entry in props)
			{
				SDLayoutHelper.SetProperty(dataNode, entry.Key, entry.Value);
			}			
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// A ControlInfoNode child is optional; without one no extra control properties are
			// added.
			var controlInfo = GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
			{
				controlInfo.SetControlInfoProperties(props);
			}
		}

		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textblock = null;

			textblock = (XmlNode)tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			// An empty text removes the textblock and its enclosing cell instead of leaving an
			// empty caption.
			if (string.IsNullOrEmpty(content))
			{
				if (textblock != null)
				{
					XmlNode textblockCell = textblock.ParentNode;
					textblockCell.RemoveChild(textblock);
					textblockCell.ParentNode.RemoveChild(textblockCell);
				}
				return;
			}

			// A non-empty text needs the textblock in the template, otherwise an
			// SDPanelDesignerException is thrown.
			if (textblock == null)
				throw new SDPanelDesignerException(String.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

			SDLayoutHelper.SetProperty(textblock, "caption", content);

			SDLayoutHelper.SetProperty(textblock, "controlName", controlName);
		}

		private string GetInviteMessage()
		{
			// With the InviteMessage layout the description is shown as the invite text, and
			// GetLabelPosition returns None so no separate label appears.
			if (this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
			{
				return this.Description;
			}

			return this.InviteMessage;
		}

		// Maps each description layout to the label position written on the data element;
		// InviteMessage and None both give no label.
		private LabelPositionEnum GetLabelPosition()
		{
			switch (this.DescriptionLayout)
			{
				case DescriptionLayoutEnum.Bottom:
					{
						return LabelPositionEnum.Bottom;
					}
				case DescriptionLayoutEnum.InviteMessage:
				case DescriptionLayoutEnum.None:
					{
						return LabelPositionEnum.None;
					}
				case DescriptionLayoutEnum.Left:
					{
						return LabelPositionEnum.Left;
					}
				case DescriptionLayoutEnum.Right:
					{
						return LabelPositionEnum.Right;
					}
				case DescriptionLayoutEnum.Top:
					{
						return LabelPositionEnum.Top;
					}
				case DescriptionLayoutEnum.PlatformDefault:
					{
						return LabelPositionEnum.PlatformDefault;
					}
				default:
					{
						// Any layout not listed is reported with the node's InternalName so the
						// node can be found.
						throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
					}
			}
		}
		// An iterator, so the model lookups run only when the result is enumerated, and it yields
		// exactly one variable named by the "Variable" id.
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			Jalnora.Genexus.Common.Variable varDef = new Jalnora.Genexus.Common.Variable(varPart);
			// Every basis other than Domain is treated as an attribute; the as-casts give null
			// when the key names an object of another type.
			if (BasedOn.BasedOn == BasedOnType.Domain)
			{
				Domain dom;
				dom = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
				varDef.DomainBasedOn = dom;
			}
			else
			{
				Jalnora.Genexus.Common.Objects.Attribute attr;
				attr = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				varDef.AttributeBasedOn = attr;
			}
			yield return new FormVariable(varDef, "Variable");
		}
		// Builds the lines that load this variable for each grid row, or an empty string when
		// nothing applies, including for grid types not listed.
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder ret = new StringBuilder();

			switch (GridType)
			{			
				case GridType_Enum.DataProviderGrid:
					{
						if (this.LoadFromDataProvider)
						{
							// The variable name is used twice, so the data provider item's member
							// must have the same name: variable "Price" with item "Item" gives
							// "&Price = &Item.Price".
							ret.AppendLine(String.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
						}
						break;
					}
				case GridType_Enum.BaseTableGrid:
					{
						if (BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
						{
							var domRef = new KBObjectReference(BasedOn.ObjKey);
							// A base table grid copies the attribute by name, e.g. "&Price =
							// ProductPrice", only for attribute-based variables with
							// LoadFromAttribute on.
							ret.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("Variable"), domRef.GetName(FormDesignerPart.Model)));
						}
						break;
					}
			}

			return ret.ToString();
		}	
		public override int GetHelpPageId()
		{
			return 19986;
		}
		// Exposes the node's InternalName through IGridVariableNode as a string.
		string IGridVariableNode.InternalName
		{
			get { return (string)InternalName; }
		}
	}
}
