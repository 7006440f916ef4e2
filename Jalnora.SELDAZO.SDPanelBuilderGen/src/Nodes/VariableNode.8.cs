/*
 * Models one variable inside a panel designer tree and turns it into generated layout and code.
 * Its values live in a property bag reached through GetPropertyValue and SetPropertyValue. The
 * designer asks IsVisibleProperty and GetDefaultValue for what to show and suggest, and both read
 * the enclosing AttributesNode or BaseGridNode. GetLayout deep-copies the "FieldDefinitionTable"
 * template table, then drops or fills the side texts, the data field and the descriptive image. It
 * then trims columnsStyle to the columns still in use and returns the XML. GetVariables yields one
 * Variable based on an attribute or a domain, and InitializeGridVariable emits an assignment line
 * that loads it inside a grid.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;
using System.Text.RegularExpressions;

using LanviRa.Resources;
using LanviRa.Resources.Utilities;

using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Language;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Layouts;
using Artech.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using LanviRa.Utils;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared here ("Variable", "LeftText", "RightText", "DescriptiveImage",
	/// "FieldContainer") are the ones this class passes to GetControlNameFromId and
	/// GetVariableNameFromId when it fills the layout.
	/// </summary>
	[VariableDef("Variable", VariableVisibilityType_Enum.IfUsed, "{InternalName}", true)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Unknown, ControlVisibilityType_Enum.IfUsed, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("FieldContainer", ControlType_Enum.Unknown, ControlVisibilityType_Enum.IfUsed, "FieldContainer_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Unknown, ControlVisibilityType_Enum.IfUsed, "LeftText_{InternalName}", false)]
	[ControlDef("Variable", ControlType_Enum.Unknown, ControlVisibilityType_Enum.IfUsed, "Var_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.Unknown, ControlVisibilityType_Enum.IfUsed, "RightText_{InternalName}", false)]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(Icons))]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVar", typeof(Icons))]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name",
		CaptionProperties = "InternalName",
		ImageProperties = "ElementRelativePosition:Visible:Required")]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, INoSkip, ISDLayoutGenerator, IGridVariableNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			get
			{
				// The icon depends only on Visible and NoSkip, because a variable is never an
				// attribute and is never marked required.
				return IconHelper.GetIconNameFromProperties(
						isAttribute: false,
						visibleProperty: this.Visible,
						noSkipProperty: this.NoSkip,
						requiredProperty: false);
			}
		}

		public override string InternalCaption
		{
			// Falls back to the base caption while InternalName is null or empty, so an unnamed
			// node still shows text in the tree.
			get { return String.IsNullOrEmpty((string)this.InternalName) ? base.InternalCaption : (string)this.InternalName; }
		}

		public override string CandidateInternalName
		{
			get
			{
				// An explicit candidate name wins; only when none is set does a variable based on
				// an attribute propose that attribute's name from the model.
				if(String.IsNullOrEmpty(this._candidateInternalName))
				{
					if(this.BasedOn != null)
					{
						if(this.BasedOn.BasedOn == BasedOnType.AttributeBasedOnAtt)
						{
							return KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey).Name;
						}
					}
				}
				return base.CandidateInternalName;
			}
		}

		#region Properties
		/// <summary>
		/// The other members read BasedOn without a null check (GetVariables,
		/// InitializeGridVariable), so they rely on this NotNull rule.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Shown only under the conditions checked in IsVisibleProperty; it is re-evaluated when
		/// the parent or BasedOn changes.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		[DefaultValue(true)]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		/// <summary>
		/// The default comes from GetDefaultValue and is recomputed when InternalName, the parent
		/// or BasedOn changes, so renaming a domain-based variable refreshes its caption.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

		/// <summary>
		/// The default is taken from the nearest AttributesNode's DescriptionsLayout in
		/// GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver(null)]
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

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Enabled
		{
			get { return GetPropertyValue<bool>("Enabled"); }
			set { SetPropertyValue("Enabled", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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
		
		/// <summary>
		/// Answers the property grid: false hides the property. LoadFromAttribute and
		/// LoadFromDataProvider are never both visible, since one needs a grid without a data
		/// provider and the other a grid with one. Any other property is always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if(propertyName == "LoadFromAttribute")
			{
				// Reads BasedOn from the bag being edited rather than this.BasedOn, so visibility
				// follows a pending, not yet applied change.
				BasedOnReference newBasedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
				if(newBasedOn == null || newBasedOn.BasedOn != BasedOnType.AttributeBasedOnAtt)
					return false;
				
				BaseGridNode parent = this.GetParent<BaseGridNode>();
				// Loading from the attribute only applies inside a grid that has no data provider
				// to supply values.
				return (parent != null) && (parent.DataProvider == null);
			}
			else if(propertyName == "InviteMessage")
			{
				return this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}
			else if(propertyName == "LoadFromDataProvider")
			{
				BaseGridNode parent = this.GetParent<BaseGridNode>();
				return (parent != null) && (parent.DataProvider != null);
			}
			
			return true;
		}
		
		/// <summary>
		/// Returns true when it supplies a default in value, and false to let the caller keep its
		/// own default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if(propertyName == "Enabled")
			{
				if(this.Parent is AttributesNode)
				{
					value = ((AttributesNode)this.Parent).GetDefaultAttributeEnabledValue();
					return true;
				}
				value = true;
				return true;
			}
			else if(propertyName == "Readonly")
			{
				if(this.Parent is AttributesNode)
				{
					value = ((AttributesNode)this.Parent).GetDefaultAttributeReadonlyValue();
					return true;
				}
				// Outside an AttributesNode, a variable whose grandparent is a grid defaults to
				// read-only.
				value = (this.Parent.Parent is BaseGridNode);
				return true;
			}
			else if(propertyName == "Class")
			{
				value = ((this.Parent is AttributesNode)? ((AttributesNode)this.Parent).DefaultAttributeClass : null);
				// Only an AttributesNode parent with a non-null DefaultAttributeClass supplies a
				// class; otherwise no default is given.
				return value != null;
			}
			else if(propertyName == "Description")
			{
				// As in IsVisibleProperty, uses the pending BasedOn from the bag.
				BasedOnReference newBasedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
				if(newBasedOn != null)
				{
					if(newBasedOn.BasedOn == BasedOnType.AttributeBasedOnAtt)
					{
						Jalnora.Genexus.Common.Objects.Attribute basedOnAttribute = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, newBasedOn.ObjKey);
						// An attribute-based variable takes the attribute's contextual title as
						// its caption.
						value = basedOnAttribute.ContextualTitleProperty;
						return true;
					}
					else if(newBasedOn.BasedOn == BasedOnType.Domain)
					{
						//Use Pluralizer.ToSingular(InternalName), in order to avoid variables named "SDTValed" that should be named "SDTVale"
						value = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));

						//Split words with uppercase letters, to get nice captions by default
						//Example: "SDTValesRegistradosCaixinha" to "SDTVales Registrados Caixinha"
						value = Regex.Replace(value.ToString(), @"([a-z])([A-Z])", @"$1 $2");
						return true;
					}
					else
					{
						// Other BasedOn kinds give no default.
						value = null;
						return false;
					}
				}
				else
				{
					// With no BasedOn at all, the caption defaults to an empty string.
					value = "";
					return true;
				}
			}
			else if (propertyName == "DescriptionLayout")
			{
				AttributesNode attributesNode = this.GetParent<AttributesNode>();
				// Without an AttributesNode ancestor this branch falls through and returns false.
				if (attributesNode != null)
				{
					value = attributesNode.DescriptionsLayout;
					return true;
				}
			}

			value = null;
			return false;
		}	

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The template must contain a table named FieldDefinitionTable; otherwise generation
			// stops with an exception.
			XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (tableNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// Importing into a new XmlDocument gives a deep copy, so the edits below never touch
			// the shared template in layoutRoot.
			XmlNode newNode = new XmlDocument().ImportNode(tableNode, true);
			UpdateSideTextContent(newNode, "LeftText", LeftText, this.GetControlNameFromId("LeftText"));
			UpdateSideTextContent(newNode, "RightText", RightText, this.GetControlNameFromId("RightText"));
			// The side texts and image are removed before the columns are trimmed.
			// UpdateColumnsProperty decides from this node's properties and its siblings, not from
			// what is left in the XML.
			UpdateFieldContent(newNode);
			UpdateDescriptiveImage(newNode);
			UpdateColumnsProperty(newNode);

			// The outer table is renamed last to this node's FieldContainer control name.
			SDLayoutHelper.SetProperty(newNode, "controlName", this.GetControlNameFromId("FieldContainer"));

			//return the layout as a string
			return newNode.OuterXml;
		}
		
		/// <summary>
		/// Expects columnsStyle to list at least four entries: image, left text, field and right
		/// text. The field column is always kept. Example: "10%;20%;50%;20%" with no image among
		/// the siblings, an empty LeftText and RightText "kg" becomes "50%;20%". A table without
		/// columnsStyle is left as it is.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			string[] columnsStyle = tableNode.Attributes["columnsStyle"].Value.Split(';');

			List<string> newColumnsStyle = new List<string>();
			// The image column stays whenever any sibling has an image, even if this node has
			// none. This matches UpdateDescriptiveImage, which keeps the image's cell in that
			// case.
			if (AnySiblingContainsImage())
				newColumnsStyle.Add(columnsStyle[0]);
			
			if (!String.IsNullOrEmpty(LeftText))
				newColumnsStyle.Add(columnsStyle[1]);
			
			newColumnsStyle.Add(columnsStyle[2]);

			if (!String.IsNullOrEmpty(RightText))
				newColumnsStyle.Add(columnsStyle[3]);

			tableNode.Attributes["columnsStyle"].Value = String.Join(";", newColumnsStyle.ToArray());
		}
		
		/// <summary>
		/// With no DescriptiveImage, the template image is removed. Its container is also removed
		/// when no sibling uses an image. With an image set, the template must contain the image
		/// node, which gets this node's control name and image reference.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			if (DescriptiveImage == null)
			{
				if (imageNode != null)
				{
					XmlNode parentNode = imageNode.ParentNode;
					parentNode.RemoveChild(imageNode);
					if (!AnySiblingContainsImage())
						parentNode.ParentNode.RemoveChild(parentNode);
				}
			}
			else if (imageNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
			}
			else
			{
				SDLayoutHelper.SetProperty(imageNode, "controlName", this.GetControlNameFromId("DescriptiveImage"));
				SDLayoutHelper.SetProperty(imageNode, "image", DescriptiveImage);				
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Parent.Children includes this node, so its own DescriptiveImage counts too.
			return this.Parent.Children
				.Where(a => a is IDescriptiveImageNode)
				.Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}
		
		private void UpdateFieldContent(XmlNode tableNode)
		{
			// Control info from a ControlInfoNode child is collected first, and the field's own
			// settings are written into the same dictionary after it.
			Dictionary<string, object> props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);
			// The "&" prefix makes the data field refer to the variable, matching the "&name" form
			// used in InitializeGridVariable.
			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + this.GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", this.GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", this.Readonly);
			if (this.Class != null)
				SDLayoutHelper.SetProperty(ref props, "class", this.Class);
			SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", this.Enabled);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", this.GetInviteMessage());

			// The template marks the field with the placeholder attribute "&Variable". The loop
			// below writes the real "attribute" value and the other properties onto that node.
			XmlNode node = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (node == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (System.Collections.Generic.KeyValuePair<string, object> pair in props)
			{
				SDLayoutHelper.SetProperty(node, pair.Key, pair.Value);
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				controlInfoNode.SetControlInfoProperties(props);
			}

		}

		/// <summary>
		/// An empty content removes the textblock together with its parent container. A non-empty
		/// content requires the textblock in the template, renames it to controlName and sets its
		/// caption.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode contentNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			if (String.IsNullOrEmpty(content))
			{
				//Remove the textblock and its container (LeftTextContainer or RightTextContainer)
				if (contentNode != null)
				{
					XmlNode containerNode = contentNode.ParentNode;
					containerNode.RemoveChild(contentNode);
					containerNode.ParentNode.RemoveChild(containerNode);
				}
			}
			else
			{
				if (contentNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

				//Set attributes
				SDLayoutHelper.SetProperty(contentNode, "controlName", controlName);
				SDLayoutHelper.SetProperty(contentNode, "caption", content);
			}
		}

		private string GetInviteMessage()
		{
			// In InviteMessage layout the description becomes the invite text, and
			// GetLabelPosition hides the label.
			return this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? this.Description : this.InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// Maps each description layout to a label position; InviteMessage and None both give
			// no label, and any other value throws with the node's name.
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
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
			}
		}

		/// <summary>
		/// An iterator, so nothing runs until the result is enumerated. It always yields exactly
		/// one FormVariable under the id "Variable".
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			VariableNode node = this;
			Variable var = new Variable(varPart);
			// Any BasedOn other than Domain is treated as an attribute. The "as" casts leave the
			// base unset (null) when the model object is of another type.
			if (node.BasedOn.BasedOn != BasedOnType.Domain)
			{
				var.AttributeBasedOn = KBObject.Get(node.FormDesignerPart.Model, node.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(var, "Variable");
			}
			else
			{
				var.DomainBasedOn = KBObject.Get(node.FormDesignerPart.Model, node.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
				yield return new FormVariable(var, "Variable");
			}
		}

		/// <summary>
		/// Explicit interface implementation that exposes the InternalName value as a string for
		/// grid code.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get { return (string)this.InternalName; }
		}

		/// <summary>
		/// Returns one line of assignment code, or an empty string when neither case applies.
		/// Example: a variable named Price based on attribute ProductPrice in a standard grid gives
		/// "&amp;Price = ProductPrice". In a data provider grid whose item variable is Item it
		/// gives "&amp;Price = &amp;Item.Price".
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder sb = new StringBuilder();
			
			if (GridType == GridType_Enum.Standard)
			{
				// Only attribute-based variables with LoadFromAttribute on are loaded in a
				// standard grid.
				if (this.BasedOn.BasedOn == BasedOnType.AttributeBasedOnAtt && this.LoadFromAttribute)
				{
					KBObjectReference attributeReference = new KBObjectReference(this.BasedOn.ObjKey);
					var attributeName = attributeReference.GetName(this.FormDesignerPart.Model);
					sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("Variable"), attributeName));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				sb.AppendLine(string.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));				
			}

			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19986;
		}
	}
}
