/*
 * Represents one form variable as a designer node and turns its settings into generated artifacts.
 * Its properties live in the base node's property store; GetDefaultValue and IsVisibleProperty
 * tell the property editor which defaults to use and which fields to show, based on BasedOn and
 * the enclosing grid or AttributesNode. GetVariables declares the variable, and
 * InitializeGridVariable emits its grid-load statement. GetLayout copies a template table and
 * fills in or removes side texts, the data field and the descriptive image, then trims the table's
 * columnsStyle so the remaining columns match the cells that are left.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Artech.Common.Helpers.Language;
using System.Linq;
using System.Xml;
using System.Text.RegularExpressions; 

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[VariableDef("Variable", VariableVisibilityType_Enum.OnDemand, "{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.HardCoded, ControlVisibilityType_Enum.OnDemand, "Var_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.HardCoded, ControlVisibilityType_Enum.OnDemand, "LeftText_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.HardCoded, ControlVisibilityType_Enum.OnDemand, "RightText_{InternalName}", false)]
	[ControlDef("FieldContainer", ControlType_Enum.HardCoded, ControlVisibilityType_Enum.OnDemand, "FieldContainer_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.HardCoded, ControlVisibilityType_Enum.OnDemand, "DescriptiveImage_{InternalName}", false)]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, INoSkip, ISDLayoutGenerator, IGridVariableNode, IDescriptiveImageNode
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
				// Before a name is assigned, the base caption is shown instead.
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				return this.InternalName;
			}
		}

		public override string CandidateInternalName
		{
			get 
			{
				// An explicitly set candidate name wins; otherwise an attribute-based variable
				// proposes the attribute's own name from the model.
				if (string.IsNullOrEmpty(this._candidateInternalName))
				{
					if (this.BasedOn != null && this.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
					{
						return KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey).Name;
					}
				}
				return base.CandidateInternalName;
			}
		}

		#region Properties 

		/// <summary>
		/// GetVariables and InitializeGridVariable read BasedOn.BasedOn without a null check, so
		/// this property must be set before they run.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return base.GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { 
				SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Shown only for attribute-based variables in a grid without a data provider; see
		/// IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		[System.ComponentModel.DefaultValue(true)]
		public bool LoadFromAttribute
		{
			get { return base.GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.DefaultValue(true)]
		public bool LoadFromDataProvider
		{
			get { return base.GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		/// <summary>
		/// When not set explicitly, the value comes from GetDefaultValue and is recomputed when
		/// InternalName, the parent or BasedOn changes.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return base.GetPropertyValue<string>("Description"); }
			set { 
				SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// A non-null image keeps the image cell in the layout, and also keeps the image column in
		/// every sibling's layout through AnySiblingContainsImage.
		/// </summary>
		[NodePropertyDefinition()]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return base.GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

		/// <summary>
		/// The default is inherited from an enclosing AttributesNode's DescriptionsLayout, if there
		/// is one.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return base.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { 
				SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[System.ComponentModel.DefaultValue(true)]
		public bool Visible
		{
			get { return base.GetPropertyValue<bool>("Visible"); }
			set { 
				SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[System.ComponentModel.DefaultValue(false)]
		public bool NoSkip
		{
			get { return base.GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Readonly
		{
			get { return base.GetPropertyValue<bool>("Readonly"); }
			set {  
				SetPropertyValue("Readonly", value);
			}
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Enabled
		{
			get { return base.GetPropertyValue<bool>("Enabled"); }
			set {  
				SetPropertyValue("Enabled", value);
			}
		}

		/// <summary>
		/// Hidden when DescriptionLayout is InviteMessage, because Description is then used as the
		/// invite text; see GetInviteMessage.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[Category("Form")]
		[System.ComponentModel.DefaultValue("")]
		public string InviteMessage
		{
			get { return base.GetPropertyValue<string>("InviteMessage"); }
			set { 
				SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LeftText
		{
			get { return base.GetPropertyValue<string>("LeftText"); }
			set { 
				SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string RightText
		{
			get { return base.GetPropertyValue<string>("RightText"); }
			set { 
				SetPropertyValue("RightText", value); }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType Class
		{
			get { return base.GetPropertyValue<ClassType>("Class"); }
			set { 
				SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		[System.ComponentModel.DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { 
				SetPropertyValue("InvisibleMode", value); }
		}

		#endregion
	
		#region Interfaces implementation

		#region INodeIsVisibleProperty
		/// <summary>
		/// BasedOn is read from the property bag being edited, but InviteMessage visibility uses
		/// this node's own DescriptionLayout. LoadFromAttribute and LoadFromDataProvider can never
		/// both be visible, because one requires a null DataProvider on the enclosing grid and the
		/// other a non-null one. Both are hidden outside a grid.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			BaseGridNode parentNode = base.GetParent<BaseGridNode>();

			if (propertyName == "LoadFromAttribute")
			{
				BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
				return basedOn != null && basedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute && parentNode != null && parentNode.DataProvider == null;
			}

			if (propertyName == "LoadFromDataProvider")
			{
				return parentNode != null && parentNode.DataProvider != null;
			}
			
			if (propertyName == "InviteMessage")
			{
				return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;							
			}

			return true;
		}

		#endregion

		#region INodeGetDefaultValue

		/// <summary>
		/// Returning true means value holds the default; returning false leaves the property
		/// without a computed default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			value = null;

			if (propertyName == "Description")
			{
				BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
				// A variable with no basis yet gets an empty caption rather than no default.
				if (basedOn == null)
				{
					value = "";
					return true;
				}

				if (basedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
				{
					Jalnora.Genexus.Common.Objects.Attribute attribute = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
					value = attribute.ContextualTitleProperty;
					return true;
				}

				if (basedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.DomainPredefined)
				{
					// The default for the caption is the variable name plus spaces.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName").ToSingular(),"([a-z])([A-Z])", "$1 $2");

					return true;
				}

				// Any other basis yields no caption default.
				value = null;
				return false;
			}

			if (propertyName == "Readonly")
			{
				if (this.Parent is AttributesNode attributesNode)
				{
					value = attributesNode.GetDefaultAttributeReadonlyValue();
					return true;
				}

				// Outside an AttributesNode, a variable defaults to read-only only when its
				// grandparent is a grid, that is, when it sits in a container directly under a
				// grid.
				value = (this.Parent.Parent != null && this.Parent.Parent is BaseGridNode);

				return true;
			}

			if (propertyName == "Enabled")
			{
				if (this.Parent is AttributesNode attributesNode)
				{
					value = attributesNode.GetDefaultAttributeEnabledValue();
					return true;
				}
				else
				{
					value = true;

					return true;
				}
			}

			if (propertyName == "DescriptionLayout")
			{
				// Unlike Readonly, Enabled and Class, which check only the direct Parent, this
				// looks the AttributesNode up through base.GetParent.
				AttributesNode attributesParent = base.GetParent<AttributesNode>();
				if (attributesParent != null)
				{
					value = attributesParent.DescriptionsLayout;
				}

				// Reports no default when no AttributesNode is found, since value stays null.
				return value != null;
			}

			if (propertyName == "Class")
			{ 
				if (this.Parent is AttributesNode attributesNode)
				{
					value = attributesNode.DefaultAttributeClass;
				}
				// No default is given when the parent is not an AttributesNode or it has no
				// default class.
				return value != null;
			}

			value = null;

			return false;
		}
		
		#endregion INodeGetDefaultValue

		#region ISDLayoutGenerator Members

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The template must contain a table whose controlName is "FieldDefinitionTable";
			// otherwise generation fails with SDPanelDesignerException.
			XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));

			if (tableNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// Importing into a new XmlDocument makes a deep copy, so the edits below never change
			// layoutRoot, and each call starts again from the untouched template.
			tableNode = new XmlDocument().ImportNode(tableNode, true);

			UpdateSideTextContent(tableNode, "LeftText", this.LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(tableNode, "RightText", this.RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(tableNode);
			UpdateDescriptiveImage(tableNode);
			// Runs after the cells are edited, but it decides which columns to keep from the same
			// conditions the cell updates use, so both end up consistent.
			UpdateColumnsProperty(tableNode);

			var fieldcontainerControlName = GetControlNameFromId("FieldContainer");
			// The template table takes this node's FieldContainer control name, which makes each
			// variable's container unique.
			SDLayoutHelper.SetProperty(tableNode, "controlName", fieldcontainerControlName);
			return tableNode.OuterXml;
		}

		/// <summary>
		/// When the attribute is present it must hold at least four semicolon-separated entries, in
		/// the order image, left text, field and right text. The field column is always kept. For
		/// example, "10%;20%;50%;20%" with no sibling images, LeftText "Name" and an empty
		/// RightText becomes "20%;50%".
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			var nameAttribute = tableNode.Attributes["columnsStyle"];
			if (nameAttribute == null)
			{
				return;
			}

			var columnsStyle = nameAttribute.Value.Split(';');
			List<string> props = new List<string>();
			if(AnySiblingContainsImage()) props.Add(columnsStyle[0]);
			if(!String.IsNullOrEmpty(LeftText)) props.Add(columnsStyle[1]);
			props.Add(columnsStyle[2]);
			if(!String.IsNullOrEmpty(RightText)) props.Add(columnsStyle[3]);
			var value = String.Join(";", props.ToArray());
			tableNode.Attributes["columnsStyle"].Value = value;
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			var node = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			// A template without a DescriptiveImage image is accepted only when this node has no
			// image to show.
			if (node == null)
			{
				if (DescriptiveImage != null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}
				return;
			}

			if (DescriptiveImage == null)
			{
				var imageParent = node.ParentNode;
				imageParent.RemoveChild(node);
				// The image's parent cell is kept while any sibling has an image, which matches
				// UpdateColumnsProperty keeping the image column so that fields under the same
				// parent stay aligned.
				if (!AnySiblingContainsImage())
				{
					imageParent.ParentNode.RemoveChild(imageParent);
				}
			}
			else
			{
				SDLayoutHelper.SetProperty(node, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Every child of Parent is checked, including this node.
			return this.Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => ((IDescriptiveImageNode)a).DescriptiveImage != null);
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();

			// Add control info properties
			AddControlInfoToProperties(props);

			// The template field is found by its "&Variable" placeholder, and this entry then
			// replaces that placeholder with the real variable name.
			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", this.Readonly);

			// The class is written only when one is set, so otherwise the template's own value
			// stays.
			if (Class != null)
			{
				SDLayoutHelper.SetProperty(ref props, "class", this.Class);
			}

			SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", this.Enabled);

			// Update invite text
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

			// The properties are collected first and written only after the placeholder data
			// element has been found; if it is missing, none are written.
			var node = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (node == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			foreach (var property in props)
			{
				SDLayoutHelper.SetProperty(node, property.Key, property.Value);
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// The optional ControlInfoNode child adds its own properties; when there is no such
			// child, nothing is added.
			var controlInfoChild = base.GetChildByType<ControlInfoNode>();
			controlInfoChild?.SetControlInfoProperties(props);
		}

		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			var node = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			if (node == null)
			{
				// A template without the textblock is accepted only when there is no text to place
				// in it.
				if (!String.IsNullOrEmpty(content))
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}
				return;
			}

			if (String.IsNullOrEmpty(content))
			{
				// An empty text removes both the textblock and its enclosing cell, matching
				// UpdateColumnsProperty dropping that column.
				var textParent = node.ParentNode;
				textParent.RemoveChild(node);
				textParent.ParentNode.RemoveChild(textParent);
				return;
			}

			SDLayoutHelper.SetProperty(node, "caption", content);
			SDLayoutHelper.SetProperty(node, "controlName", controlName);
		}

		private string GetInviteMessage()
		{
			// With the InviteMessage layout, the description becomes the invite text and the
			// InviteMessage property is ignored.
			return DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? Description : InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			switch (DescriptionLayout)
			{
				// No label is placed for InviteMessage, because the description appears inside the
				// field as its invite text instead.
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
				// Any enum value not listed here stops generation with an error naming the layout
				// and the variable.
				default:
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
			}
		}

		#endregion

		#region IVariablesGenerator
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Every basis other than DomainPredefined is looked up as an attribute; the as casts
			// leave the basis null when the loaded object is of another type.
			Variable var = new Variable(varPart);
			if (this.BasedOn.BasedOn != Jalnora.SELDAZO.Common.Types.BasedOnType.DomainPredefined)
			{
				var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			else
			{
				var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
			}
			// Exactly one variable is produced, under the id "Variable".
			yield return new FormVariable(var, "Variable");
		}

		#endregion

		/// <summary>
		/// Returns the statement that loads this variable in a grid, or an empty string when
		/// nothing applies. In an invisible grid, an attribute-based variable with
		/// LoadFromAttribute is assigned from the attribute. In a data provider grid with
		/// LoadFromDataProvider it copies the same-named member of the grid's item variable, so
		/// variable "Price" with item "Item" gives "&amp;Price = &amp;Item.Price".
		/// </summary>
		public string InitializeGridVariable (GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder sb = new StringBuilder();

			if (GridType == GridType_Enum.InvisibleGrid)
			{
				if (this.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute && LoadFromAttribute)
				{
					sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("Variable"), new KBObjectReference(this.BasedOn.ObjKey).GetName(this.FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				sb.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19986;
		}

		/// <summary>
		/// Exposes this node's name to grid code through IGridVariableNode.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get
			{
				return this.InternalName;
			}
		}

		#endregion
		
	}
}
