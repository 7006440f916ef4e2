/*
 * Represents one form variable in a panel designer, and turns it into a layout fragment and
 * generated code. Its settings are kept in the node's property store through GetPropertyValue and
 * SetPropertyValue. IsVisibleProperty and GetDefaultValue decide which settings are shown and what
 * they default to, based on the BasedOn reference and the surrounding parent nodes. GetLayout
 * copies the FieldDefinitionTable template from the layout and fills or strips its side texts,
 * data field and image, then trims columnsStyle to match. GetVariables declares the backing
 * variable, and InitializeGridVariable emits its assignment line when the node sits in a grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language.Common.Descriptors;
using Artech.Common.Helpers.Language;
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
using Artech.Udm.Framework;
using LanviRa.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using LanviRa.Utils;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids used with GetControlNameFromId and GetVariableNameFromId below (FieldContainer,
	/// LeftText, RightText, Variable, DescriptiveImage) are the names declared in these attributes.
	/// </summary>
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = @"NoSkip:Visible:Required")]
	[VariableDef("Variable", VariableVisibilityType_Enum.Form, "{InternalName}", true)]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(Icons))]
	[ControlDef("FieldContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "FieldContainer_{InternalName}", false)]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(Icons))]
	[ControlDef("RightText", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "RightText_{InternalName}", false)]
	[ControlDef("Variable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "Var_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "LeftText_{InternalName}", false)]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			get
			{
				// The icon depends only on Visible and NoSkip; the other two flags are passed as
				// false.
				return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false);
			}
		}


		public override string InternalCaption
		{
			get
			{
				// Before the node has an internal name, the caption falls back to the base
				// caption.
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;

				return InternalName;
			}
		}

		public override string CandidateInternalName
		{
			get
			{
				// An explicitly set candidate, or a missing BasedOn, defers to the base. Otherwise
				// an attribute-based variable proposes the attribute's own name, so a variable
				// based on attribute CustomerId is suggested as CustomerId.
				if(!string.IsNullOrEmpty(_candidateInternalName) || BasedOn == null)
					return base.CandidateInternalName;

				if (BasedOn.BasedOn == BasedOnType.Attribute)
				{
					KBObject attribute = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey);

					return attribute.Name;
				}

				return base.CandidateInternalName;
			}
		}

		/// <summary>
		/// GetVariables and InitializeGridVariable read BasedOn.BasedOn directly, so they depend on
		/// this property being set.
		/// </summary>
		[NodePropertyDefinition(NotNull=true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// IsVisibleProperty decides whether this is shown; the resolver names the parent and
		/// BasedOn as the triggers for rechecking it.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		[System.ComponentModel.DefaultValue(true)]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.DefaultValue(true)]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		/// <summary>
		/// The default comes from the Description case of GetDefaultValue: an attribute title, or a
		/// caption derived from InternalName.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

		/// <summary>
		/// When the node is under an AttributesNode, the default is taken from that node's
		/// DescriptionsLayout (see GetDefaultValue).
		/// </summary>
		[NodePropertyDefinition()]
		[System.ComponentModel.Category("Form")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition()]
		[System.ComponentModel.DefaultValue(true)]		
		[System.ComponentModel.Category("Form")]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition()]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("Form")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition()]
		[System.ComponentModel.Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}

		[NodePropertyDefinition()]
		[System.ComponentModel.Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Enabled
		{
			get { return GetPropertyValue<bool>("Enabled"); }
			set { SetPropertyValue("Enabled", value); }
		}
		
		/// <summary>
		/// Hidden when DescriptionLayout is InviteMessage, because in that mode GetInviteMessage
		/// uses Description as the invite text.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[System.ComponentModel.DefaultValue(@"")]
		[System.ComponentModel.Category("Form")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.Category("Form")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.Category("Form")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[System.ComponentModel.Category("Appearance")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition()]
		[System.ComponentModel.DefaultValue(InvisibleModeEnum.KeepSpace)]
		[System.ComponentModel.Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>
		/// The parent grid comes from GetParent and can be null; in that case both load options
		/// below are hidden.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			var parent = GetParent<BaseGridNode>();

			// Shown only for an attribute-based variable inside a grid without a data provider,
			// which is the same condition InitializeGridVariable uses for its attribute branch.
			if (propertyName == "LoadFromAttribute")
			{
				// BasedOn is read from the supplied property bag, not from this node's own BasedOn
				// property.
				var basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");

				return (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute && parent != null && parent.DataProvider == null);
			}

			// The two load options have exclusive conditions on DataProvider, so a grid shows at
			// most one of them.
			if (propertyName == "LoadFromDataProvider")
			{
				return parent != null && parent.DataProvider != null;
			}

			if (propertyName == "InviteMessage")
				return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;

			// Every other property is always visible.
			return true;
		}

		/// <summary>
		/// Returns true when a default was produced. For Description the return value is explicit;
		/// for the other properties it is whether value ended up non-null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			if (propertyName == "Description")
			{
				var basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");

				// A variable with no BasedOn gets an empty caption rather than no default.
				if (basedOn == null)
				{
					value = "";
					return true;
				}

				if (basedOn.BasedOn == BasedOnType.Attribute)
				{
					var attribute = (Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);

					value = attribute.ContextualTitleProperty;
					return true;
				}

				// InternalName is singularized and a space is inserted between each
				// lowercase-uppercase pair. For example, if the singular form is OrderLine, the
				// caption becomes "Order Line".
				if (basedOn.BasedOn == BasedOnType.Domain)
				{
					var variableInternalName = properties.GetPropertyValue<string>("InternalName");

					value = Regex.Replace(Pluralizer.ToSingular(variableInternalName), "([a-z])([A-Z])", "$1 $2");
					return true;
				}

				// Any other BasedOn kind yields no Description default.
				return false;
			}
			else if (propertyName == "Class")
			{
				// Outside an AttributesNode, Class keeps value null, so no default is reported.
				if (Parent is AttributesNode)
					value = (Parent as AttributesNode).DefaultAttributeClass;
			}
			else if (propertyName == "Enabled")
			{
				if (Parent is AttributesNode)
					value = (Parent as AttributesNode).GetDefaultAttributeEnabledValue();
				else
					value = true;
			}
			else if (propertyName == "Readonly")
			{
				if (Parent is AttributesNode)
					value = (Parent as AttributesNode).GetDefaultAttributeReadonlyValue();
				else
					value = (Parent.Parent != null && Parent.Parent is BaseGridNode);
			}
			else if (propertyName == "DescriptionLayout")
			{
				// Unlike the cases above, this looks for an AttributesNode ancestor through
				// GetParent rather than testing the direct Parent.
				var attributesNode = GetParent<AttributesNode>();

				if (attributesNode != null)
					value = attributesNode.DescriptionsLayout;
			}
			
			// Enabled and Readonly always store a boxed bool, so they always report a default,
			// even when the value is false.
			return value != null;
		}

		/// <summary>
		/// Builds this node's layout XML from the shared template found in layoutRoot and returns
		/// it as a string.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlDocument xmlDoc = new XmlDocument();

			// The template table is looked up anywhere under layoutRoot. If it is missing, a
			// designer exception is thrown before anything is changed.
			XmlNode xmlField = (XmlNode)layoutRoot.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", "FieldDefinitionTable"));

			if (xmlField == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// A deep import into a new document means the edits below change a copy, not the
			// template in layoutRoot.
			XmlNode tableNode = xmlDoc.ImportNode((XmlNode)xmlField, true);

			// Each side text is either filled in and renamed, or removed together with its
			// container when the text is empty.
			UpdateSideTextContent(tableNode, "LeftText", LeftText, (string)GetControlNameFromId("LeftText"));

			UpdateSideTextContent(tableNode, "RightText", RightText, (string)GetControlNameFromId("RightText"));

			UpdateFieldContent(tableNode);
			UpdateDescriptiveImage(tableNode);

			UpdateColumnsProperty(tableNode);

			// The copied table is renamed last, to this node's FieldContainer control name.
			SDLayoutHelper.SetProperty(tableNode, "controlName", GetControlNameFromId("FieldContainer"));

			return tableNode.OuterXml;
		}

		/// <summary>
		/// Expects columnsStyle to hold at least four entries, in the order image, left text,
		/// field, right text. It keeps only those in use. For example, "a;b;c;d" with no image
		/// anywhere, LeftText set and RightText empty becomes "b;c".
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			string[] columnsStyle = tableNode.Attributes["columnsStyle"].Value.Split(';');
			List<string> arrayColumnsStyle = new List<string>();
			
			// The image column is kept whenever any sibling has an image, even if this node has
			// none. This matches the rule UpdateDescriptiveImage uses to keep the image's
			// container.
			if (AnySiblingContainsImage())				
				arrayColumnsStyle.Add(columnsStyle[0]);			

			if (!string.IsNullOrEmpty(LeftText))
				arrayColumnsStyle.Add(columnsStyle[1]);

			// The field column is always kept.
			arrayColumnsStyle.Add(columnsStyle[2]);

			if (!string.IsNullOrEmpty(RightText))
				arrayColumnsStyle.Add(columnsStyle[3]);
			
			string updatedColumnsStyle = string.Join(";", arrayColumnsStyle.ToArray());
			tableNode.Attributes["columnsStyle"].Value = updatedColumnsStyle;
		}

		/// <summary>
		/// With an image set, the template must contain the DescriptiveImage element, which gets
		/// the image and a renamed control. Without one, the element is removed.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imageNode = (XmlNode)tableNode.SelectSingleNode(string.Format(@".//image[@controlName=""{0}""]", "DescriptiveImage"));

			if (DescriptiveImage != null)
			{
				if (imageNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

				SDLayoutHelper.SetProperty(imageNode, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(imageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
				return;
			}

			if (imageNode == null)
				return;

			XmlNode thisNode = (XmlNode)imageNode.ParentNode;
			thisNode.RemoveChild(imageNode);

			// The now-empty container of the image is dropped only when no sibling shows an image,
			// so its column stays consistent with UpdateColumnsProperty.
			if (!AnySiblingContainsImage())
			{
				thisNode.ParentNode.RemoveChild(thisNode);
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Checks every child of this node's parent that implements IDescriptiveImageNode for a
			// non-null DescriptiveImage.
			return this.Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => ((IDescriptiveImageNode)a).DescriptiveImage != null);
		}

		/// <summary>
		/// Gathers the field's properties into a dictionary, then writes them onto the template's
		/// data element.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();

			// Properties from an optional ControlInfoNode child are placed into the dictionary
			// before the fixed settings below.
			AddControlInfoToProperties(props);

			// The & prefix refers to the declared variable. Writing this attribute replaces the
			// "&Variable" placeholder found below.
			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + this.GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", this.GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", this.Readonly);
			
			// The class is written only when one is set.
			if (this.Class != null)
				SDLayoutHelper.SetProperty(ref props, "class", this.Class);
			
			SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", this.Enabled);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", this.GetInviteMessage());

			// The template's data element must be bound to exactly "&Variable"; otherwise layout
			// generation fails with an exception.
			XmlNode xmlVar = (XmlNode)tableNode.SelectSingleNode(@".//data[@attribute=""&Variable""]");

			if (xmlVar == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (KeyValuePair<string, object> prop in props)
				xmlVar.SetProperty(prop.Key, prop.Value);
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfo = base.GetChildByType<ControlInfoNode>();

			if (controlInfo != null)
				controlInfo.SetControlInfoProperties(props);
		}

		/// <summary>
		/// With content, the textblock must exist and receives the caption and a control name. With
		/// empty content, the textblock and its parent element are removed. If there is no content
		/// and no textblock, nothing changes.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textNode = (XmlNode)tableNode.SelectSingleNode(string.Format(@".//textblock[@controlName=""{0}""]", textblockControlName));
			
			if (!string.IsNullOrEmpty(content))
			{
				if (textNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

				textNode.SetProperty("caption", content);
				textNode.SetProperty("controlName", controlName);
			}
			else
			{
				if (textNode != null)
				{
					XmlNode thisNode = (XmlNode)textNode.ParentNode;
					thisNode.RemoveChild(textNode);
					thisNode.ParentNode.RemoveChild(thisNode);
				}
			}
			return;
		}

		/// <summary>
		/// In InviteMessage layout the Description doubles as the invite message; otherwise the
		/// separate InviteMessage property is used.
		/// </summary>
		private string GetInviteMessage()
		{
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return Description;

			return InviteMessage;
		}

		/// <summary>
		/// InviteMessage and None both produce no label, since the description is then shown as the
		/// invite text or not at all. Any other unmapped layout throws, naming the layout and
		/// InternalName.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
			if(DescriptionLayout == DescriptionLayoutEnum.InviteMessage || DescriptionLayout == DescriptionLayoutEnum.None)
				return LabelPositionEnum.None;
			else if(DescriptionLayout == DescriptionLayoutEnum.Bottom)
				return LabelPositionEnum.Bottom;
			else if(DescriptionLayout == DescriptionLayoutEnum.Left)
				return LabelPositionEnum.Left;
			else if(DescriptionLayout == DescriptionLayoutEnum.Right)
				return LabelPositionEnum.Right;
			else if(DescriptionLayout == DescriptionLayoutEnum.Top)
				return LabelPositionEnum.Top;
			else if(DescriptionLayout == DescriptionLayoutEnum.PlatformDefault)
				return LabelPositionEnum.PlatformDefault;

			throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
		}

		/// <summary>
		/// Yields a single variable under the id "Variable". A Domain reference types it by that
		/// domain; every other BasedOn kind is treated as an attribute.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			var variable = new Variable(varPart);

			if (BasedOn.BasedOn == BasedOnType.Domain)
			{
				variable.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
			}
			else
			{
				variable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
			}

			yield return new FormVariable(variable, "Variable");
		}

		/// <summary>
		/// Returns one line of assignment code, or an empty string for other grid types or when the
		/// matching Load flag is off. For example, a variable Price based on attribute Price gives
		/// "&amp;Price = Price". In a data provider grid with item variable Item, it gives
		/// "&amp;Price = &amp;Item.Price", because {0} is reused as the member name.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder sbCode = new StringBuilder();

			if (GridType == GridType_Enum.AttributesGrid)
			{
				if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
				{
					KBObjectReference attributeReference = new KBObjectReference(BasedOn.ObjKey);
					sbCode.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("Variable"), attributeReference.GetName(FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (LoadFromDataProvider)
				{
					sbCode.AppendLine(string.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
			}

			return sbCode.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19986;
		}

		/// <summary>
		/// Exposes the base InternalName through the IGridVariableNode interface.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get { return InternalName; }
		}
	}
}
