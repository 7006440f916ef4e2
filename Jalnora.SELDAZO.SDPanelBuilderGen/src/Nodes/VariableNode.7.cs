/*
 * Describes a variable placed on a panel or grid and turns it into generated output. The node's
 * settings live in a property bag, and this class decides which of them are shown and what
 * defaults they take, based on the parent node (an AttributesNode or a BaseGridNode) and on what
 * the variable is based on. GetLayout copies the "FieldDefinitionTable" template table from the
 * layout. It fills in the side texts, the data field and the descriptive image, and drops the
 * parts that are not used. It then trims the template's columnsStyle so it matches what remains.
 * Separately, GetVariables declares the backing variable, and InitializeGridVariable emits its
 * assignment line for the grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Common.Helpers.Language;
using LanviRa.Resources;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids in the ControlDef and VariableDef attributes ("LeftText", "Variable",
	/// "FieldContainer", "DescriptiveImage", "RightText") are the ids this class later passes to
	/// GetControlNameFromId and GetVariableNameFromId.
	/// </summary>
	[NodeDefinition(
		"Variable",
		false,
		"LanviRa.Resources.Icons, Variable",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, 
		InternalNameDescription = "Name", 
		CaptionProperties = "InternalName", 
		ImageProperties = "ElementRelativePosition:Visible:Required")]
    [ VariableDef("Variable", VariableVisibilityType_Enum.GridOnly, "{InternalName}", true)]
	[ ControlDef("DescriptiveImage", ControlType_Enum.GridItem, ControlVisibilityType_Enum.GridOnly, "DescriptiveImage_{InternalName}", false)]
	[ ControlDef("FieldContainer", ControlType_Enum.GridItem, ControlVisibilityType_Enum.GridOnly, "FieldContainer_{InternalName}", false)]
	[ ControlDef("LeftText", ControlType_Enum.GridItem, ControlVisibilityType_Enum.GridOnly,"LeftText_{InternalName}", false)]
	[ ControlDef("Variable", ControlType_Enum.GridItem, ControlVisibilityType_Enum.GridOnly,"Var_{InternalName}", false)]
	[ ControlDef("RightText", ControlType_Enum.GridItem, ControlVisibilityType_Enum.GridOnly, "RightText_{InternalName}", false)]

	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, INoSkip, ISDLayoutGenerator, IGridVariableNode, IDescriptiveImageNode
	{
		// Only Visible and NoSkip affect the icon chosen here; the other two flags are always
		// passed as false.
		public override string ImageName
		{
			get 
			{
				return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false);
			}
		}

		// Falls back to the base caption when InternalName is null or empty, so a new node still
		// has a caption before it is named.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				else
					return InternalName;
			}
		}

		public override string CandidateInternalName
		{
			get
			{
				// When no candidate name has been set and the variable is based on an attribute,
				// the attribute's own name is offered. In every other case the base rule applies.
				if (_candidateInternalName == null
					|| string.IsNullOrEmpty(_candidateInternalName))
				{
					if (BasedOn != null
						&& BasedOn.BasedOn == BasedOnType.Attribute)
					{
						return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey).Name;
					}
				}

				return base.CandidateInternalName;
			}
		}

		#region Properties

		#region NodePropertyDefinitionAttributes

		// GetVariables and InitializeGridVariable read BasedOn.BasedOn without a null check, so
		// this must be set before either is called.
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get
			{
				return base.GetPropertyValue<BasedOnReference>("BasedOn");
			}
			set
			{
				this.SetPropertyValue("BasedOn", value);
			}
		}

		// Whether this appears in the property grid is decided by IsVisibleProperty, which needs a
		// grid parent with no data provider and an attribute-based BasedOn.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange:BasedOn")]
		[DefaultValue(true)]
        public bool LoadFromAttribute
		{
			get
			{
				return base.GetPropertyValue<bool>("LoadFromAttribute");
			}
			set
			{
				this.SetPropertyValue("LoadFromAttribute", value);
			}
		}

		// Shown only when the parent grid has a data provider (see IsVisibleProperty);
		// InitializeGridVariable reads it for DataProviderGrid grids.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[DefaultValue(true)]
        public bool LoadFromDataProvider
		{
			get
			{
				return base.GetPropertyValue<bool>("LoadFromDataProvider");
			}
			set
			{
				this.SetPropertyValue("LoadFromDataProvider", value);
			}
		}


		// The default comes from GetDefaultValue: the attribute's contextual title, or a spaced
		// singular form of InternalName for domains.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]

		public string Description
		{
			get
			{
				return base.GetPropertyValue<string>("Description");
			}
			set
			{
				this.SetPropertyValue("Description", value);
			}
		}
		
		// Null means no image. UpdateDescriptiveImage then strips the image element from the
		// layout copy instead of filling it.
		[NodePropertyDefinition]
		[KBObjectReferenceSettingsAttribute(typeof(Image))]
		public KBObjectReference DescriptiveImage
		{
			get
			{
				return base.GetPropertyValue<KBObjectReference>("DescriptiveImage");
			}
			set
			{
				this.SetPropertyValue("DescriptiveImage", value);
			}
		}

		// The default is taken from the nearest AttributesNode ancestor's DescriptionsLayout; with
		// no such ancestor there is no default.
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get
			{
				return base.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout");
			}
			set
			{
				this.SetPropertyValue("DescriptionLayout", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return base.GetPropertyValue<bool>("Visible");
			}
			set
			{
				this.SetPropertyValue("Visible", value);
			}
		}
		
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get
			{
				return base.GetPropertyValue<bool>("NoSkip");
			}
			set
			{
				this.SetPropertyValue("NoSkip", value);
			}
		}
		
		// Default from GetDefaultValue: the AttributesNode parent's value, or else true only when
		// the grandparent is a BaseGridNode.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Form")]
		public bool Readonly
		{
			get
			{
				return base.GetPropertyValue<bool>("Readonly");
			}
			set
			{
				this.SetPropertyValue("Readonly", value);
			}
		}

		// Default from GetDefaultValue: the AttributesNode parent's value, or else true.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Form")]
		public bool Enabled
		{
			get
			{
				return base.GetPropertyValue<bool>("Enabled");
			}
			set
			{
				this.SetPropertyValue("Enabled", value);
			}
		}

		// Hidden when DescriptionLayout is InviteMessage, because in that layout GetInviteMessage
		// uses Description in place of this text.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("DescriptionLayout")]
		[DefaultValue("")]
		[Category("Form")]
		public string InviteMessage
		{
			get
			{
				return base.GetPropertyValue<string>("InviteMessage");
			}
			set
			{
				this.SetPropertyValue("InviteMessage", value);
			}
		}
		
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[Category("Form")]
		public string LeftText
		{
			get
			{
				return base.GetPropertyValue<string>("LeftText");
			}
			set
			{
				this.SetPropertyValue("LeftText", value);
			}
		}
		
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[Category("Form")]
		public string RightText
		{
			get
			{
				return base.GetPropertyValue<string>("RightText");
			}
			set
			{
				this.SetPropertyValue("RightText", value);
			}
		}

		// Default from GetDefaultValue: the AttributesNode parent's DefaultAttributeClass, and no
		// default when that is null or the parent is something else.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Appearance")]
		public ClassType Class
		{
			get
			{
				return base.GetPropertyValue<ClassType>("Class");
			}
			set
			{
				this.SetPropertyValue("Class", value);
			}
		}
		
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get
			{
				return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}
			set
			{
				this.SetPropertyValue("InvisibleMode", value);
			}
		}

		#endregion
		#endregion

		// Returns whether a property should be shown in the editor. Properties not named here are
		// always visible. The BasedOn value is read from the passed property bag, not from this
		// node, so a value still being edited is taken into account.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
            if (propertyName == "LoadFromDataProvider")
            {
                BaseGridNode baseGridNode = base.GetParent<BaseGridNode>();
                if (baseGridNode != null)
                    return baseGridNode.DataProvider != null;
                else
                    return false;
            }
            else if (propertyName == "LoadFromAttribute")
            {
                BaseGridNode baseGridNode = base.GetParent<BaseGridNode>();
                if (baseGridNode != null)
                {
                    BasedOnReference basedOnRef = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");

                    // Loading from the attribute is offered only when the grid has no data
                    // provider; with a data provider, LoadFromDataProvider is offered instead.
                    if (basedOnRef != null && basedOnRef.BasedOn == BasedOnType.Attribute)
                        return baseGridNode.DataProvider == null;
                    else
                        return false;
                }
                else
                    return false;
            }
            else if (propertyName == "InviteMessage")
            {
                return (this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage);
            }
            return true;
		}
		
		// Returns true when value holds a usable default. Branches that assign value without
		// returning fall through to the final return true.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Readonly")
			{
				if (this.Parent is AttributesNode)
				{
					// An AttributesNode parent supplies the default directly; otherwise the value
					// is true only when the grandparent is a grid.
					value = (this.Parent as AttributesNode).GetDefaultAttributeReadonlyValue();
					return true;
				}
				else
					value = this.Parent.Parent != null && this.Parent.Parent is BaseGridNode;
			}
			else if (propertyName == "Class")
			{
				if (this.Parent is AttributesNode)
				{
					value = (this.Parent as AttributesNode).DefaultAttributeClass;
					// A null class from the parent is reported as "no default" rather than as a
					// null default.
					return value != null;
				}
				value = null;
				return false;
			}
            else if (propertyName == "Enabled")
            {
                if (this.Parent is AttributesNode)
                {
                    value = (this.Parent as AttributesNode).GetDefaultAttributeEnabledValue();
                    return true;
                }
                else
                    value = true;
            }
            else if (propertyName == "Description")
            {
				BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
				if (basedOnRef != null)
				{
					if (basedOnRef.BasedOn == BasedOnType.Attribute)
					{
						// The cast assumes an attribute-based reference always resolves to an
						// Attribute object in the model.
						Attribute attri = (Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOnRef.ObjKey);

						value = attri.ContextualTitleProperty;

						return true;
					}
					else if (basedOnRef.BasedOn == BasedOnType.Domain)
					{
						// Example: an InternalName that singularizes to "CustomerName" has "rN"
						// matched by the regex and becomes "Customer Name". Runs of capitals such
						// as "ID" are not split, since the regex needs a lowercase letter before
						// each capital.
						String temp = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
						value = Regex.Replace(temp, "([a-z])([A-Z])", "$1 $2");
					}
					else
					{
						// A BasedOn of any other kind gives no default, while a null BasedOn falls
						// through with an empty-string default.
						value = null;
						return false;
					}

					return true;
				}
				else
					value = "";
			}
			else if (propertyName == "DescriptionLayout")
			{
				AttributesNode attrNode = base.GetParent<AttributesNode>();
				if (attrNode != null)
				{
					value = attrNode.DescriptionsLayout;
					return value != null;
				}
				else
				{
					value = null;
					return false;
				}
			}
			else
			{
				value = null;
				return false;
			}
			return true;
		}
		
		// The template table is found anywhere under layoutRoot and imported as a deep copy into a
		// fresh document. Only the copy is edited, so layoutRoot stays unchanged for other nodes
		// using the same template. A missing template throws.
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode newNode = null, tableNode = null;
			
			newNode = (XmlNode)layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			
			if (newNode == null)
				throw new SDPanelDesignerException(String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			
			tableNode = new XmlDocument().ImportNode(newNode, true);
			UpdateSideTextContent(tableNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(tableNode, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(tableNode);
			UpdateDescriptiveImage(tableNode);
			// The column list depends only on property values, not on the pruned XML, so it stays
			// in step with the removals made by the calls above.
			UpdateColumnsProperty(tableNode);
			// Renamed last; the earlier steps find the template's inner elements by their own
			// control names, not by the table's name.
			SDLayoutHelper.SetProperty(tableNode, "controlName", GetControlNameFromId("FieldContainer"));

			return tableNode.OuterXml;
		}

		// The template's columnsStyle must list at least four entries: image, left text, field and
		// right text. Example: "10%;20%;50%;20%" with no image anywhere, an empty LeftText and a
		// RightText set becomes "50%;20%". The field column is always kept.
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] != null)
			{
				string[] columnsSize = tableNode.Attributes["columnsStyle"].Value.Split(';');

				List<string> list = new List<string>();

				// The image column is kept whenever any sibling has an image, not only this node.
				// This matches UpdateDescriptiveImage keeping the empty image cell in that case.
				if (AnySiblingContainsImage())
				{
					list.Add(columnsSize[0]);
				}

				if (!String.IsNullOrEmpty(LeftText))
				{
					list.Add(columnsSize[1]);
				}

				list.Add(columnsSize[2]);

				if (!String.IsNullOrEmpty(RightText))
				{
					list.Add(columnsSize[3]);
				}

				string updatedStyle = String.Join(";", list.ToArray());

				tableNode.Attributes["columnsStyle"].Value = updatedStyle;
			}
		}

		// With no image, the image element is removed. Its parent is removed as well unless some
		// sibling has an image. With an image set, the template must contain the element or an
		// exception is thrown.
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode descImgNode = (XmlNode)tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			if (DescriptiveImage == null)
			{
				if (descImgNode != null)
				{
					XmlNode parentNode = (XmlNode)descImgNode.ParentNode;
					parentNode.RemoveChild(descImgNode);

					if (!AnySiblingContainsImage())
						parentNode.ParentNode.RemoveChild(parentNode);
				}
			}
			else
			{
				if (descImgNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

				SDLayoutHelper.SetProperty(descImgNode, "image", DescriptiveImage);

				SDLayoutHelper.SetProperty(descImgNode, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
		}

		// Checks every child of Parent, this node included, that implements IDescriptiveImageNode.
		private bool AnySiblingContainsImage()
		{
			return (from a in this.Parent.Children
					where a as IDescriptiveImageNode != null
					&& (a as IDescriptiveImageNode).DescriptiveImage != null
					select a).Any();
		}

		// All field settings are gathered into a dictionary first, starting with any
		// ControlInfoNode child's settings, and then written to the template's data element in one
		// pass. The element is found by its template value "&Variable", which is then replaced
		// with the real variable name.
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> props;
			XmlNode varNode;
			
			props = new Dictionary<string, object>();
			
			AddControlInfoToProperties(props);
			
			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", this.Readonly);
			
			// Class is written only when set, so a null class leaves whatever the template or
			// control info supplied.
			if (this.Class != null)
				SDLayoutHelper.SetProperty(ref props, "class", this.Class);
			
			SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", this.Enabled);
			// Uses GetInviteMessage, so in the InviteMessage layout the description appears as
			// invite text, while GetLabelPosition hides the label.
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());
			
			varNode = (XmlNode)tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			
			if (varNode == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			
			foreach (KeyValuePair<string, object> prop in props)
			{
				SDLayoutHelper.SetProperty(varNode, prop.Key, prop.Value);
			}
		}

		// The ControlInfoNode child is optional; without it the dictionary starts empty.
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode info = base.GetChildByType<ControlInfoNode>();
			if (info != null)
				info.SetControlInfoProperties(props);
		}

		// Empty content removes the text block together with its parent, the enclosing cell, and
		// UpdateColumnsProperty drops the matching column. Non-empty content needs the text block
		// in the template, or an exception is thrown.
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textblockNode = (XmlNode)tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			if (string.IsNullOrEmpty(content))
			{
				//Remove textblock node from layout
				if (textblockNode != null)
				{
					XmlNode parentNode = (XmlNode)textblockNode.ParentNode;
					parentNode.RemoveChild(textblockNode);
					parentNode.ParentNode.RemoveChild(parentNode);
				}
			}
			else
			{
				if (textblockNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

				SDLayoutHelper.SetProperty(textblockNode, "caption", content);
				SDLayoutHelper.SetProperty(textblockNode, "controlName", controlName);
			}
		}

		private string GetInviteMessage()
		{
			return this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? this.Description : this.InviteMessage;
		}

		// Maps the description layout to the field's label position. Any enum value not listed
		// throws and names the node in the message.
		private LabelPositionEnum GetLabelPosition()
		{
			switch (this.DescriptionLayout)
			{
				case DescriptionLayoutEnum.InviteMessage:
				case DescriptionLayoutEnum.None:
					//The description is handled by the variable control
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
		
		// Declared as an iterator, so the variable is only built when the result is enumerated.
		// Any BasedOn kind other than Domain takes the attribute branch, and the "as" casts leave
		// the reference null when the object is of another type.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable variable = new Variable(varPart);
			
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
			{
				variable.DomainBasedOn = KBObject.Get( FormDesignerPart.Model, this.BasedOn.ObjKey ) as Domain;
			}
			else
			{
				variable.AttributeBasedOn = KBObject.Get( FormDesignerPart.Model, this.BasedOn.ObjKey ) as Attribute;
			}
			
			yield return new FormVariable(variable, "Variable");
		}
		
		// Returns the assignment lines for this variable, or an empty string when none apply.
		// Example: with variable name V and attribute A, a DataProviderCollection grid gets "&V =
		// A". With grid item variable S, a DataProviderGrid gets "&V = &S.V", since {0} is used
		// for both the target and the member name.
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder strBuilder = new StringBuilder();
			if (GridType == GridType_Enum.DataProviderCollection)
			{
				if (this.BasedOn.BasedOn == BasedOnType.Attribute)
				{
                    if (this.LoadFromAttribute)
                    { 
						KBObjectReference model = new KBObjectReference(this.BasedOn.ObjKey);
						strBuilder.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("Variable"), model.GetName(this.FormDesignerPart.Model)) );
                    }
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				strBuilder.AppendLine(string.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			
			return strBuilder.ToString();
		}
		
		public override int GetHelpPageId()
		{
			return 19986;
		}

		// Explicit interface member that forwards to the node's own InternalName.
		string IGridVariableNode.InternalName
		{
			get { return InternalName; }
		}
	}
}
