/*
 * Models one variable on a panel designer and turns it into layout XML, variable declarations and
 * grid-loading code. Its settings live in a property bag reached through GetPropertyValue and
 * SetPropertyValue. IsVisibleProperty and GetDefaultValue answer property-editor queries from
 * BasedOn and the AttributesNode or grid above the node. GetLayout copies the
 * "FieldDefinitionTable" template and fills the side texts, the data field, the descriptive image,
 * the columns and the container name. GetVariables declares one variable typed from a domain or
 * attribute, and InitializeGridVariable writes the assignment that loads it in a grid.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Core.FrameworkElements;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.UI.Panels;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Artech.Genexus.Common.Parts;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using XmlNode = System.Xml.XmlNode;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// INodeIsVisibleProperty + INodeGetDefaultValue
	/// </summary>	
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "RightText_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "LeftText_{InternalName}", false)]
	[VariableDef("Variable", VariableVisibilityType_Enum.Always, "{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Field, ControlVisibilityType_Enum.Always, "Var_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Image, ControlVisibilityType_Enum.Always, "DescriptiveImage_{InternalName}", false)]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(LanviRa.Resources.Icons))]
	[ControlDef("FieldContainer", ControlType_Enum.TableCell, ControlVisibilityType_Enum.Always, "FieldContainer_{InternalName}", false)]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "NoSkip:Visible:Required")]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		/// <summary>
		/// The icon is picked from Visible and NoSkip, so changing either property changes the tree
		/// image.
		/// </summary>
		public override string ImageName
		{
			get { return IconHelper.GetIconNameFromProperties(false, this.Visible, this.NoSkip, false); }
		}

		//if the InternalName is empty, display the default caption
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.InternalName))
				{
					return base.InternalCaption;
				}
				return this.InternalName;
			}
		}

		/// <summary>
		/// A candidate already stored in _candidateInternalName goes to the base implementation.
		/// Only an attribute-based variable without one takes the name of the referenced KB object;
		/// every other case uses the base default.
		/// </summary>
		public override string CandidateInternalName
		{
			get
			{
				if (!string.IsNullOrEmpty(this._candidateInternalName))
				{
					return base.CandidateInternalName;
				}
				//If based on is null return the default candidate name
				if (this.BasedOn == null)
				{
					return base.CandidateInternalName;
				}
				//If is based on an attribute return the attribute name
				if (this.BasedOn.BasedOn == BasedOnType.ForDefineVariables)
				{
					return KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey).Name;
				}
				//Return the default candidate name
				return base.CandidateInternalName;
			}
		}

		/// <summary>
		/// GetVariables and InitializeGridVariable read BasedOn.BasedOn without a null check, so
		/// they expect this NotNull property to be set.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return this.GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { this.SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Visibility is recomputed when the parent or BasedOn changes. IsVisibleProperty shows it
		/// only for attribute-based variables under a grid without a DataProvider, and only the
		/// Grid branch of InitializeGridVariable reads it.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange:BasedOn")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// Shown only under a grid with a DataProvider; read by the DataProviderGrid branch of
		/// InitializeGridVariable.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		/// <summary>
		/// The default comes from GetDefaultValue and is re-resolved when InternalName, the parent
		/// or BasedOn changes. The value is used as the field's label caption, and as the invite
		/// message when DescriptionLayout is InviteMessage.
		/// </summary>
		[NodePropertyDefinition]
		//Depends the property BasedOn
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Restricted to Image objects. When it is set, UpdateDescriptiveImage fills the template's
		/// image control; when it is null, that control is removed.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition]
		public KBObjectReference DescriptiveImage
		{
			get { return this.GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { this.SetPropertyValue("DescriptiveImage", value); }
		}

		/// <summary>
		/// No resolver trigger is given. The default is copied from the DescriptionsLayout of the
		/// AttributesNode that GetParent finds.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolverAttribute(null)]
		[Category("Form")]
		[NodePropertyDefinition]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return this.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { this.SetPropertyValue("DescriptionLayout", value); }
		}


		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Form")]
		public bool Visible
		{
			get { return this.GetPropertyValue<bool>("Visible"); }
			set { this.SetPropertyValue("Visible", value); }
		}

		[Category("Form")]
		[DefaultValue(false)]
		[NodePropertyDefinition]
		public bool NoSkip
		{
			get { return this.GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// The default follows the parent AttributesNode; otherwise it is true when the grandparent
		/// is a BaseGridNode.
		/// </summary>
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public bool Readonly
		{
			get { return this.GetPropertyValue<bool>("Readonly"); }
			set { this.SetPropertyValue("Readonly", value); }
		}


		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public bool Enabled
		{
			get { return this.GetPropertyValue<bool>("Enabled"); }
			set { this.SetPropertyValue("Enabled", value); }
		}


		/// <summary>
		/// Hidden when DescriptionLayout is InviteMessage, because GetInviteMessage then uses
		/// Description instead.
		/// </summary>
		[Category("Form")]
		[DefaultValue("")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		/// <summary>
		/// When empty, the LeftText text block, its cell and its width entry in columnsStyle are
		/// dropped from the generated layout.
		/// </summary>
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LeftText
		{
			get { return this.GetPropertyValue<string>("LeftText"); }
			set { this.SetPropertyValue("LeftText", value); }
		}


		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string RightText
		{
			get { return this.GetPropertyValue<string>("RightText"); }
			set { this.SetPropertyValue("RightText", value); }
		}


		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { this.SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// Written to the field's invisibleMode layout property; the default keeps the space of a
		/// hidden field.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}



		/// <summary>
		/// BasedOn is read from the property bag being edited, while the grid parent and
		/// DescriptionLayout come from this node. Property names not listed here are always
		/// visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			//LoadFromDataProvider is visible only if the parent grid has a DataProvider defined
			//LoadFromAttribute is visible only if it is based on an attribute and the parent grid has no DataProvider
			BaseGridNode parent = GetParent<BaseGridNode>();
			if (propertyName == "LoadFromAttribute")
			{
				BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
				// A variable not based on an attribute cannot load from one, so the option is
				// hidden.
				if (basedOn == null || basedOn.BasedOn != BasedOnType.ForDefineVariables) return false;

				if (parent == null) return false;
				return parent.DataProvider == null;
			}
			if (propertyName == "LoadFromDataProvider")
			{
				return parent != null && parent.DataProvider != null;
			}
			if (propertyName == "InviteMessage")
			{
				return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}
			return true;
		}

		/// <summary>
		/// Returns true when value holds a default for propertyName and false when there is none. A
		/// null BasedOn gives an empty Description, and any BasedOn type other than attribute or
		/// domain gives no Description default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Description")
			{
				BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
				if (basedOn == null)
				{
					value = "";
					return true;
				}
				if (basedOn.BasedOn == BasedOnType.ForDefineVariables)
				{
					// An attribute-based reference is cast straight to Attribute, and its
					// ContextualTitleProperty becomes the label text.
					Attribute attribute = (Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);
					value = attribute.ContextualTitleProperty;
					return true;
				}
				else if (basedOn.BasedOn == BasedOnType.Domain)
				{
					// The singular of InternalName is split at each lowercase-to-uppercase
					// boundary. For example, if ToSingular yields "OrderLineTotal", the result is
					// "Order Line Total".
					value = Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
					return true;
				}

				value = null;
				return false;
			}

			if (propertyName == "Class")
			{
				// Only an AttributesNode parent supplies a class. Any other parent leaves value
				// null, so false is returned.
				if (this.Parent is AttributesNode)
				{
					value = (this.Parent as AttributesNode).DefaultAttributeClass;
				}
				return value != null;
			}

			if (propertyName == "Enabled")
			{
				if (this.Parent is AttributesNode)
				{
					value = (this.Parent as AttributesNode).GetDefaultAttributeEnabledValue();
					return true;
				}
				value = true;
				return true;
			}

			if (propertyName == "Readonly")
			{
				if (this.Parent is AttributesNode)
				{
					value = (this.Parent as AttributesNode).GetDefaultAttributeReadonlyValue();
					return true;
				}
				// True when the variable sits directly inside a node whose parent is a
				// BaseGridNode.
				value = this.Parent.Parent is BaseGridNode;
				return true;
			}

			if (propertyName == "DescriptionLayout") {
				// With no AttributesNode above, value stays null and no default is reported.
				AttributesNode attributesNode = GetParent<AttributesNode>();
				if (attributesNode != null)
				{
					value = attributesNode.DescriptionsLayout;
				}
				return value != null;
			}

			value = null;
			return false;
		}

		/// <summary>
		/// A missing template table raises SDPanelDesignerException. The rest of the work edits a
		/// deep copy, so the template in layoutRoot is never changed.
		/// </summary>
		public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode dataNode = layoutRoot.SelectSingleNode(
				string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (dataNode == null)
			{
				throw new SDPanelDesignerException(
					String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}

			// ImportNode gives a copy owned by a new XmlDocument; the copy is never attached but
			// can still be edited and serialized through OuterXml.
			XmlNode xmlOutputNode = new XmlDocument().ImportNode(dataNode, true);

			//Update first the righttext and lefttext blocks
			UpdateSideTextContent(xmlOutputNode, "LeftText", this.LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(xmlOutputNode, "RightText", this.RightText, GetControlNameFromId("RightText"));

			UpdateFieldContent(xmlOutputNode);

			UpdateDescriptiveImage(xmlOutputNode);

			UpdateColumnsProperty(xmlOutputNode);

			// Only the outer table is renamed here, from the template name to this node's
			// FieldContainer control name.
			SDLayoutHelper.SetProperty(xmlOutputNode, "controlName", GetControlNameFromId("FieldContainer"));

			return xmlOutputNode.OuterXml;
		}

		/// <summary>
		/// The template's columnsStyle must hold at least four ';'-separated widths, in the order
		/// image, left text, field, right text. Only the columns whose content is present are kept.
		/// For example, "10%;20%;50%;20%" with no image anywhere among the siblings and only
		/// RightText set becomes "50%;20%".
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] != null)
			{
				string[] columns = tableNode.Attributes["columnsStyle"].Value.Split(new char[] { ';' });
				List<string> columnsList = new List<string>();

				// The image column depends on the siblings, not on this node alone, which matches
				// UpdateDescriptiveImage keeping an empty image cell in the same case.
				if (AnySiblingContainsImage())
				{
					columnsList.Add(columns[0]);	//DescriptiveImage column size
				}

				if (!string.IsNullOrEmpty(this.LeftText))
				{
					columnsList.Add(columns[1]);
				}
				
                columnsList.Add(columns[2]);

				if (!string.IsNullOrEmpty(this.RightText))
                {
                    columnsList.Add(columns[3]);
                }
				
				string newColumns = string.Join(";", columnsList.ToArray());	//There're 4 columns in max
				tableNode.Attributes["columnsStyle"].Value = newColumns;
            }
        }
		/// <summary>
		/// When an image is set, the template must contain the "DescriptiveImage" control, or an
		/// exception is thrown. That control gets the image reference and this node's control name.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imageNode = tableNode.SelectSingleNode(
				string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			if (this.DescriptiveImage != null)
			{
				if (imageNode == null)
				{
					throw new SDPanelDesignerException(
						String.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}
				SDLayoutHelper.SetProperty(imageNode, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(imageNode, "controlName", this.GetControlNameFromId("DescriptiveImage"));
			}
			else if (imageNode != null)
			{
				// The image is removed, but its cell stays when a sibling shows an image, so the
				// columns kept by UpdateColumnsProperty still have a cell.
				XmlNode xmlNode = imageNode.ParentNode;
				xmlNode.RemoveChild(imageNode);

				//Remove the image cell if no sibling contains an image:
				if (!AnySiblingContainsImage())
				{
					xmlNode.ParentNode.RemoveChild(xmlNode);
				}
			}
		}

		/// <summary>
		/// Parent.Children includes this node itself. Only children that implement
		/// IDescriptiveImageNode are checked.
		/// </summary>
		private bool AnySiblingContainsImage()
		{
			return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		/// <summary>
		/// Properties are first gathered in a dictionary, starting with those from a
		/// ControlInfoNode child, then copied onto the template's data element. Class is written
		/// only when it is not null.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);
			// The template's placeholder "&Variable" is replaced by this node's variable name,
			// with the leading '&' kept.
			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + GetVariableNameFromId("Variable"));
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
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

			// The lookup uses the template placeholder, which is the value still in the attribute
			// at this point, since the dictionary has not yet been written.
			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (dataNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			foreach (KeyValuePair<string, object> p in props)
			{
				SDLayoutHelper.SetProperty(dataNode, p.Key, p.Value);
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
		/// Empty content removes the text block and its parent cell from the grandparent. Non-empty
		/// content requires the block to exist, then sets its caption and control name.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode rightTextNode = tableNode.SelectSingleNode(
				string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			XmlNode parentTableNode;
			if (string.IsNullOrEmpty(content))
			{
				if (rightTextNode != null)
				{
					parentTableNode = rightTextNode.ParentNode;
					parentTableNode.RemoveChild(rightTextNode);
					parentTableNode.ParentNode.RemoveChild(parentTableNode);
				}
			}
			else
			{
				if (rightTextNode == null)
				{
					throw new SDPanelDesignerException(
						String.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}
				SDLayoutHelper.SetProperty(rightTextNode, "caption", content);
				SDLayoutHelper.SetProperty(rightTextNode, "controlName", controlName);
			}
		}

		/// <summary>
		/// In InviteMessage layout, Description becomes the invite text and GetLabelPosition
		/// returns None, so the description is shown inside the field instead of beside it.
		/// </summary>
		private string GetInviteMessage()
		{
			switch(DescriptionLayout)
			{
				case DescriptionLayoutEnum.InviteMessage:
					return Description; //its default
				default:
					return InviteMessage;
			}
		}

		/// <summary>
		/// Maps the description layout one-to-one onto the label position, with InviteMessage
		/// treated as None. Any other value throws, and the message names the layout and
		/// InternalName.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
			switch (DescriptionLayout)
			{
				case DescriptionLayoutEnum.None:
				case DescriptionLayoutEnum.InviteMessage:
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
			throw new SDPanelDesignerException(
					String.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
		}

		/// <summary>
		/// Yields a single FormVariable with id "Variable", the id declared by VariableDef on the
		/// class. Domain references set DomainBasedOn; any other type is resolved with "as
		/// Attribute", which yields null when the object is not an attribute. Being an iterator,
		/// the method does this work only when the result is enumerated.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			BasedOnReference basedOnReference = this.BasedOn;
			Variable v = new Variable(varPart);

			if (basedOnReference.BasedOn == BasedOnType.Domain)
			{
				v.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, basedOnReference.ObjKey) as Domain;
			}
			else
			{
				v.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, basedOnReference.ObjKey) as Attribute;
			}
			yield return new FormVariable(v, "Variable");
		}

		/// <summary>
		/// Returns generated source lines, or an empty string for other grid types or when the
		/// matching Load flag is off. For example, a variable named Qty gives "&amp;Qty = OrderQty"
		/// in a Grid when based on attribute OrderQty, or "&amp;Qty = &amp;Item.Qty" in a
		/// DataProviderGrid whose item variable is Item.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder retValue = new StringBuilder();
			switch (GridType)
			{
				case GridType_Enum.Grid:
					//Verify if is based on an attribute and it is a LoadFromAttribute variable
					if (this.BasedOn.BasedOn == BasedOnType.ForDefineVariables && this.LoadFromAttribute)
					{
						KBObjectReference reference = new KBObjectReference(this.BasedOn.ObjKey);
						retValue.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("Variable"), reference.GetName(this.FormDesignerPart.Model)));
					}
					break;
				case GridType_Enum.DataProviderGrid:
					//Verify if it is a LoadFromDataProvider variable
					if (this.LoadFromDataProvider)
					{
						retValue.AppendLine(String.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
					}
					break;
			}
			return retValue.ToString();
		}

		#region IGridVariable
		/// <summary>
		/// The explicit interface member returns the same InternalName that the node exposes.
		/// </summary>
		string IGridVariableNode.InternalName
		{ get { return this.InternalName; } }
		#endregion

        /// <summary>
        /// Fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19986;
        }
    }
}
