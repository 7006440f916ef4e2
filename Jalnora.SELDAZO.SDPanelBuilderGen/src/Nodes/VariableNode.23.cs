/*
 * Represents one panel variable as a designer node, stores all of its settings in the node's
 * property bag, and turns them into layout XML, a variable definition and grid initialization
 * code. IsVisibleProperty and GetDefaultValue let the designer hide properties and fill in
 * defaults, reading the parent AttributesNode or the enclosing BaseGridNode. GetLayout deep-copies
 * the "FieldDefinitionTable" template and passes that copy through the side-text, field, image and
 * column-style updates before renaming the outer table. The image cell and image column depend on
 * whether any sibling under the same parent has a DescriptiveImage, not only on this node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.ComponentModel;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Gexp;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Objects.Properties;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Common.Helpers.Language;
using Jalnora.SELDAZO.ObjectDesigner.Providers;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Designer;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared here ("Variable", "FieldContainer", "DescriptiveImage", "LeftText",
	/// "RightText") are the ones later passed to GetVariableNameFromId and GetControlNameFromId
	/// when building layout and code.
	/// </summary>
	[VariableDef("Variable", VariableVisibilityType_Enum.DoesNotGenerate, "{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Pattern, ControlVisibilityType_Enum.Always, "Var_{InternalName}", false)]
	[ControlDef("FieldContainer", ControlType_Enum.Pattern, ControlVisibilityType_Enum.Always, "FieldContainer_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Pattern, ControlVisibilityType_Enum.Always, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.Pattern, ControlVisibilityType_Enum.Always, "RightText_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Pattern, ControlVisibilityType_Enum.Always, "LeftText_{InternalName}", false)]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVar", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), CaptionProperties = "InternalName", InternalNameDescription = "Name", InternalNameVisible = true, ImageProperties = "NoSkip:Visible:Required")]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		#region Properties
		public override string ImageName
		{
			get
			{
				// Only Visible and NoSkip affect the icon; the other two flags are always passed
				// as false.
				return IconHelper.GetIconNameFromProperties(false, this.Visible, this.NoSkip, false);
			}
		}
		public override string InternalCaption
		{
			// Falls back to the base caption while InternalName is null or empty.
			get { return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName; }
		}

		public override string CandidateInternalName
		{
			get
			{
				// A candidate name that was already set wins; only when none is set and the node
				// is based on an attribute is the attribute's own name proposed.
				if(string.IsNullOrEmpty(this._candidateInternalName))
				{
					if (this.BasedOn!=null)
					{
						if(this.BasedOn.BasedOn == BasedOnType.Attribute)
						{
							return KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey).Name;
						}
					}
				}
				return base.CandidateInternalName;
			}
		}

		/// <summary>
		/// Marked NotNull; GetVariables and InitializeGridVariable dereference BasedOn without
		/// checking it.
		/// </summary>
		[NodePropertyDefinitionAttribute(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return (BasedOnReference)this.GetPropertyValue("BasedOn"); }
			set { this.SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Re-evaluated when the parent or BasedOn changes, because IsVisibleProperty shows it only
		/// for attribute-based variables in a grid without a data provider.
		/// </summary>
		[DefaultValue(true)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		public bool LoadFromAttribute
		{
			get { return (bool)this.GetPropertyValue("LoadFromAttribute"); }
			set { this.SetPropertyValue("LoadFromAttribute", value); }
		}

		[DefaultValue(true)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool LoadFromDataProvider
		{
			get { return (bool)this.GetPropertyValue("LoadFromDataProvider"); }
			set { this.SetPropertyValue("LoadFromDataProvider", value); }
		}

		/// <summary>
		/// The default comes from GetDefaultValue and is recomputed when InternalName, the parent
		/// or BasedOn changes.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return (string)this.GetPropertyValue("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}
		
		[NodePropertyDefinition]
		[KBObjectReferenceSettingsAttribute(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return (KBObjectReference)this.GetPropertyValue("DescriptiveImage"); }
			set { this.SetPropertyValue("DescriptiveImage", value); }
		}

		/// <summary>
		/// Its default comes from the DescriptionsLayout of an AttributesNode found through
		/// GetParent, in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver()]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return (DescriptionLayoutEnum)this.GetPropertyValue("DescriptionLayout"); }
			set { this.SetPropertyValue("DescriptionLayout", value); }
		}

		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Form")]
		public bool Visible
		{
			get { return (bool)this.GetPropertyValue("Visible"); }
			set { this.SetPropertyValue("Visible", value); }
		}

		[DefaultValue(false)]
		[NodePropertyDefinition]
		[Category("Form")]
		public bool NoSkip
		{
			get { return (bool)this.GetPropertyValue("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// The default is resolved when the node is added or removed, so moving the node between an
		/// AttributesNode and a grid can change it.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Readonly
		{
			get { return (bool)this.GetPropertyValue("Readonly"); }
			set { this.SetPropertyValue("Readonly", value); }
		}
		
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Enabled
		{
			get { return (bool)this.GetPropertyValue("Enabled"); }
			set { this.SetPropertyValue("Enabled", value); }
		}

		/// <summary>
		/// Re-evaluated when DescriptionLayout changes, since the InviteMessage layout hides this
		/// property.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		public string InviteMessage
		{
			get { return (string)this.GetPropertyValue("InviteMessage"); }
			set { this.SetPropertyValue("InviteMessage", value); }
		}
		
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LeftText
		{
			get { return (string)this.GetPropertyValue("LeftText"); }
			set { this.SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string RightText
		{
			get { return (string)this.GetPropertyValue("RightText"); }
			set { this.SetPropertyValue("RightText", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType Class
		{
			get { return (ClassType)this.GetPropertyValue("Class"); }
			set { this.SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return (InvisibleModeEnum)this.GetPropertyValue("InvisibleMode"); }
			set { this.SetPropertyValue("InvisibleMode", value); }
		}
		#endregion

		#region Visible properties
		/// <summary>
		/// Pregunta acerca de los post-condicionamientos para mostrar una propiedad.
		/// </summary>
		/// <param name="propertyName">Nombre de la propiedad.</param>
		/// <param name="propertyBag">Valores de las propiedades del nodo.</param>
		/// <returns>Si se debe mostrar o no una propiedad.</returns>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Shown only for attribute-based variables inside a BaseGridNode that has no
			// DataProvider; outside any grid it is hidden.
			if (propertyName == "LoadFromAttribute")
			{
				var basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
				if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
				{
					var gridNode = this.GetParent<BaseGridNode>();
					if (gridNode != null)
						return gridNode.DataProvider == null;
				}
				return false;
			}
			else if (propertyName == "LoadFromDataProvider")
			{
				// Shown only inside a grid that has a DataProvider, so at most one of
				// LoadFromAttribute and LoadFromDataProvider is visible at a time for an
				// attribute-based variable.
				var dataProvider = this.GetParent<BaseGridNode>();
				if (dataProvider != null)
					return dataProvider.DataProvider != null;
				return false;
			}
			else if (propertyName == "InviteMessage")
			{
				// Reads the node's current DescriptionLayout, not the bag; with the InviteMessage
				// layout the Description text itself is used as the invite (see GetInviteMessage).
				return this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}
			return true;
		}

		/// <summary>
		/// Preugnta al nodo si debe dar un valor por defecto a una propiedad determinada.
		/// Esto sucede cuando se crea/modifica un nodo nuevo.
		/// </summary>
		/// <param name="propertyName">Nombre de la propiedad.</param>
		/// <param name="properties">Valores de las propiedades del nodo.</param>
		/// <param name="value">Valor de la propiedad por defecto.</param>
		/// <returns>True si quiere fijar un valor por defecto, false si no.</returns>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Returning false means no default is applied; value stays null in that case.
			value = null;
			if (propertyName == "Class")
			{
				// Checks only the direct parent here, while DescriptionLayout below uses
				// GetParent.
				if (this.Parent is AttributesNode)
					value = (this.Parent as AttributesNode).DefaultAttributeClass;
				return value != null;
			}
			else if (propertyName == "DescriptionLayout")
			{
				AttributesNode attribute = this.GetParent<AttributesNode>();
				if (attribute != null)
					value = attribute.DescriptionsLayout;
				return value != null;
			}
			else if (propertyName == "Description")
			{
				BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
				if (basedOn != null)
				{
					if (basedOn.BasedOn == BasedOnType.Attribute)
					{
						// Attribute-based variables take the attribute's contextual title as their
						// description.
						Jalnora.Genexus.Common.Objects.Attribute attribute = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
						value = attribute.ContextualTitleProperty;
					}
					else if (basedOn.BasedOn == BasedOnType.Domain)
						value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
					else
						return false;
				}
				else
					value = "";
				return true;
			}
			else if (propertyName == "Readonly")
			{
				if (this.Parent is AttributesNode)
					value = (this.Parent as AttributesNode).GetDefaultAttributeReadonlyValue();
				else
					value = (this.Parent.Parent != null) && (this.Parent.Parent is BaseGridNode);
				return true;
			}
			else if (propertyName == "Enabled")
			{
				if (this.Parent is AttributesNode)
					value = (this.Parent as AttributesNode).GetDefaultAttributeEnabledValue();
				else
					value = true;
				return true;
			}
			return false;
		}
		#endregion

		#region layout
		/// <summary>
		/// Obtiene el layout de la columna generada por este nodo.
		/// </summary>
		public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
			// The template table is located by its controlName; without it no layout can be built
			// and an exception is thrown.
			XmlNode fieldTable = layoutRoot.SelectSingleNode(String.Format(@".//table[@controlName=""{0}""]", "FieldDefinitionTable"));
			XmlNode tableNode;
			if (fieldTable == null)
			{
				throw new SDPanelDesignerException(String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}
			else
			{
				// ImportNode with deep set to true copies the template into a new document, so the
				// edits below never alter layoutRoot and each call starts from the same template.
				tableNode = tableNode = new XmlDocument().ImportNode(fieldTable, true);
			}
			// Empty side texts remove their textblock and its container; non-empty ones require
			// the textblock to exist.
			this.UpdateSideTextContent(tableNode, "LeftText", this.LeftText, this.GetControlNameFromId("LeftText"));
			this.UpdateSideTextContent(tableNode, "RightText", this.RightText, this.GetControlNameFromId("RightText"));
			this.UpdateFieldContent(tableNode);
			this.UpdateDescriptiveImage(tableNode);
			this.UpdateColumnsProperty(tableNode);
			// The outer table is renamed last, after every lookup by the template's own control
			// names inside it.
			SDLayoutHelper.SetProperty(tableNode, "controlName", this.GetControlNameFromId("FieldContainer"));
			return tableNode.OuterXml;
		}

		/// <summary>
		/// Seteo la propiedad columnsStyle en la definicion de layout de esta columna para la forma de la trasacion
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			// Templates without columnsStyle are left unchanged.
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			//Lugares: 0)Image 1)SideTextLeft 2)Contenido 3)SideTextRight
			string[] columnsInfo = tableNode.Attributes["columnsStyle"].Value.Split(";".ToCharArray());
			List<string> newContent = new List<string>();

			// The image column is kept whenever any sibling has an image, matching
			// UpdateDescriptiveImage, which keeps the empty image cell in that case.
			if (this.AnySiblingContainsImage())
				newContent.Add(columnsInfo[0]);
			if (!String.IsNullOrEmpty(this.LeftText))
				newContent.Add(columnsInfo[1]);
			newContent.Add(columnsInfo[2]);
			if (!String.IsNullOrEmpty(this.RightText))
				newContent.Add(columnsInfo[3]);

			string joinedStyle = String.Join(";", newContent.ToArray());

			tableNode.Attributes["columnsStyle"].Value = joinedStyle;
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			// Looked up by the template name "DescriptiveImage", before the controlName is
			// replaced further down.
			XmlNode imageNode = tableNode.SelectSingleNode(String.Format(@".//image[@controlName=""{0}""]", "DescriptiveImage"));
			if (this.DescriptiveImage != null)
			{
				if(imageNode == null)
				{
					// An image was chosen but the template has no slot for it.
					throw new SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}
				SDLayoutHelper.SetProperty(imageNode, "image", this.DescriptiveImage);
			}
			else
			{
				if (imageNode == null)
				{
					return;
				}
				XmlNode imageParent = imageNode.ParentNode;
				imageParent.RemoveChild(imageNode);
				// The node's own image is null at this point, so this asks about the other
				// siblings; the image's container is removed only if none of them has an image,
				// keeping the columns consistent with UpdateColumnsProperty.
				if (this.AnySiblingContainsImage()==false)
				{
					imageParent.ParentNode.RemoveChild(imageParent);
				}
				return;
			}
			// Reached only when an image is set; both removal paths return earlier.
			SDLayoutHelper.SetProperty(imageNode, "controlName", this.GetControlNameFromId("DescriptiveImage"));
		}

		private bool AnySiblingContainsImage()
		{
			// Parent.Children includes this node itself; only children implementing
			// IDescriptiveImageNode are checked.
			return this.Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		/// <summary>
		/// Actualiza las propiedades de la instancia del objeto Field definida en el nodo.
		/// </summary>
		/// <param name="tableNode">Atributo que contiene las propiedades del Field.</param>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			// Properties are collected first and written to the field element only once it has
			// been found.
			Dictionary<string, Object> props = new Dictionary<string, object>();

			// Control-info properties from a ControlInfoNode child, if any, are added before the
			// fixed field properties below.
			AddControlInfoToProperties(props);

			// The field is bound to the generated variable name, prefixed with "&".
			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + this.GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", this.GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", this.Readonly);
			if (this.Class != null)
			{
				SDLayoutHelper.SetProperty(ref props, "class", this.Class);
			}
			SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", this.Enabled);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", this.GetInviteMessage());

			// "&Variable" is the placeholder in the template; it is replaced by the real variable
			// reference when props are applied.
			XmlNode fieldNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (fieldNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}
			foreach (KeyValuePair<string, object> p in props)
			{
				SDLayoutHelper.SetProperty(fieldNode, p.Key, p.Value);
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
		/// Actualiza los Textos al lado de una variable
		/// </summary>
		/// <param name="tableNode">Nodo con el layout a modificar</param>
		/// <param name="textblockControlName">Control Name del NodeEntryDef</param>
		/// <param name="content">Texto a localizar</param>
		/// <param name="controlName">ControlName W del textblock</param> 
		private void UpdateSideTextContent(XmlNode tableNode, String textblockControlName, String content, String controlName)
		{
			XmlNode textNode = tableNode.SelectSingleNode(String.Format(@".//textblock[@controlName=""{0}""]", textblockControlName));
			// Removing the textblock also removes its parent element; an already missing textblock
			// is accepted when there is no text.
			if (String.IsNullOrEmpty(content))
			{
				if(textNode != null)
				{
					XmlNode parent = textNode.ParentNode;
					parent.RemoveChild(textNode);
					parent.ParentNode.RemoveChild(parent);
				}
				return;
			}
			
			// Non-empty text with no matching textblock in the template is an error.
			if (textNode == null)
			{
				throw new SDPanelDesignerException(String.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
			}
			else
			{
				SDLayoutHelper.SetProperty(textNode, "caption", content);
				SDLayoutHelper.SetProperty(textNode, "controlName", controlName);
				return;
			}
		}

		private String GetInviteMessage()
		{
			// With the InviteMessage layout the description doubles as the invite and the label is
			// hidden (GetLabelPosition returns None).
			if (this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return this.Description;
			else
				return this.InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// InviteMessage and None both produce no label; any value not listed throws, naming
			// the layout and the node.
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
					throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
			}
		}
		#endregion

		#region IVariablesGenerator Members
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Yields exactly one variable, registered under the id "Variable".
			var variable = new Variable(varPart);
			// Anything other than Domain is treated as an attribute; if the key does not resolve
			// to an Attribute, the "as" cast leaves AttributeBasedOn null.
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
				variable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
			else
				variable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			yield return new FormVariable(variable, "Variable");
		}
		#endregion

		#region IGridVariableNode
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder result = new StringBuilder();

			// Free-style grids copy the attribute into the variable only when the variable is
			// attribute-based and LoadFromAttribute is true; e.g. variable X and attribute Y give
			// the line "&X = Y".
			if (GridType == GridType_Enum.FreeStyleGrid &&
				this.BasedOn.BasedOn == BasedOnType.Attribute &&
				this.LoadFromAttribute == true)
			{
				KBObjectReference objRef = new KBObjectReference(this.BasedOn.ObjKey);
				result.AppendLine(
					string.Format(
						"&{0} = {1}",
						GetVariableNameFromId("Variable"),
						objRef.GetName(this.FormDesignerPart.Model)));
			}
			else if (GridType == GridType_Enum.DataProviderGrid && LoadFromDataProvider == true)
			{
				// Data-provider grids copy the member with the same name from the grid's item
				// variable; e.g. variable X and item variable Item give "&X = &Item.X".
				result.AppendLine(
					string.Format(
						"&{0} = &{1}.{0}",
						GetVariableNameFromId("Variable"),
						baseGridNode.GetVariableNameFromId("DataProviderSdtItem"))
					);
			}
			// Empty when neither case applies, e.g. a domain-based variable in a free-style grid.
			return result.ToString();
		}

		string IGridVariableNode.InternalName
		{
			// Exposes the node's InternalName through the explicit interface member.
			get { return this.InternalName; }
		}
		#endregion

		#region Help

		public override int GetHelpPageId()
		{
			return 19986;
		}
		#endregion
	}
}
