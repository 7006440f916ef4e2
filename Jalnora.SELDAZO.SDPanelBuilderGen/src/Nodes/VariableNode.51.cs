/*
 * Models a variable placed on a panel form in the designer. Its settings live as named entries in
 * a property bag, and the node decides which of them the designer shows and what defaults they
 * take from the enclosing attributes node or grid. From those settings it produces three outputs:
 * layout XML, a variable declaration, and grid initialization source. GetLayout copies a template
 * table from the layout root, fills or strips its side texts, data element and descriptive image,
 * then trims the table's column styles to match. GetVariables types the declared variable from the
 * domain or attribute in BasedOn, and InitializeGridVariable emits assignment lines that depend on
 * the grid type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Text.RegularExpressions;
using System.Text;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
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
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true,
		InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "NoSkip:Visible:Required")]
	[VariableDef("Variable", VariableVisibilityType_Enum.Protected, "{InternalName}", true)]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(Icons))]
	[ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.Protected, "Var_{InternalName}", false)]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(Icons))]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	[ControlDef("FieldContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Protected, "FieldContainer_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.Protected, "RightText_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.Protected, "LeftText_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Label, ControlVisibilityType_Enum.Protected, "DescriptiveImage_{InternalName}", false)]
	public class VariableNode : BaseDesignerNode,
		INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip,
		IGridVariableNode, IDescriptiveImageNode
	{
		/// <summary>
		/// The icon depends only on the Visible and NoSkip flags; the other two arguments are fixed
		/// at false.
		/// </summary>
		public override string ImageName { get { return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false); } }

		public override string InternalCaption
		{
			// Falls back to the base caption until an internal name has been given.
			get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
		}

		public override string CandidateInternalName
		{
			get
			{
				// When no candidate name was set, the name of the attribute the variable is based on is used.
				if (string.IsNullOrEmpty(_candidateInternalName) && BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
					return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey).Name;
				return base.CandidateInternalName;
			}
		}

		/// <summary>
		/// GetVariables and InitializeGridVariable read BasedOn.BasedOn with no null check, while
		/// CandidateInternalName and IsVisibleProperty test BasedOn for null first.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		#region Visible properties

		/// <summary>
		/// Visibility is evaluated again when the parent or BasedOn changes. InitializeGridVariable
		/// reads this flag only for regular grids.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		public bool LoadFromAttribute 
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		/// <summary>
		/// InviteMessage is hidden while DescriptionLayout is InviteMessage, because
		/// GetInviteMessage then returns Description instead. Any property name not tested here is
		/// always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// LoadFromDataProvider is shown only inside a grid with a data provider,
			// LoadFromAttribute only for attribute based variables inside a grid without one.
			const string LOADFROMATTRIBUTE = "LoadFromAttribute";
			const string LOADFROMDATAPROVIDER = "LoadFromDataProvider";
			const string INVITEMESSAGE = "InviteMessage";

			var parentGrid = GetParent<BaseGridNode>();
			if (propertyName == LOADFROMDATAPROVIDER)
				return parentGrid != null && parentGrid.DataProvider != null;

			if (propertyName == INVITEMESSAGE)
				return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;

			if (propertyName == LOADFROMATTRIBUTE)
			{
				// BasedOn is read from the property bag passed in, so the answer follows the
				// values being edited in that bag.
				var basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
				return ((basedOn != null) && (basedOn.BasedOn == BasedOnType.Attribute) &&
						(parentGrid != null) &&
						(parentGrid.DataProvider == null));
			}

			return true;
		}

		#endregion

		#region Default properties

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Form")]
		public bool NoSkip 
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Form")]
		public bool Visible 
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		/// <summary>
		/// The default comes from GetDefaultValue and is resolved again whenever nodes are added or
		/// removed.
		/// </summary>
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Enabled
		{
			get { return GetPropertyValue<bool>("Enabled"); }
			set { SetPropertyValue("Enabled", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}

		/// <summary>
		/// The default is the DescriptionsLayout of the AttributesNode returned by GetParent.
		/// GetLabelPosition throws for any value it does not map.
		/// </summary>
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver((string)null)]
		public DescriptionLayoutEnum DescriptionLayout 
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		/// <summary>
		/// Resolved again when InternalName, the parent or BasedOn changes. The value becomes the
		/// label caption and, under the InviteMessage layout, the invite message.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description 
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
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
		/// Null means no image. AnySiblingContainsImage tests this property on every sibling to
		/// decide whether the image column survives.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

		#endregion

		#region Complex properties

		/// <summary>
		/// Returning true means a default was supplied in value; returning false leaves the
		/// property without a default from this node.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case ("Class"):
					// A default class exists only under a direct AttributesNode parent. Elsewhere
					// the default is null, so UpdateFieldContent writes no class.
					value = (Parent as AttributesNode)?.DefaultAttributeClass;
					return value != null;
				case ("Enabled"):
					if (Parent is AttributesNode)
						value = ((AttributesNode)Parent).GetDefaultAttributeEnabledValue();
					else
						value = true;
					return true;
				case ("Readonly"):
					if (Parent is AttributesNode)
						value = ((AttributesNode)Parent).GetDefaultAttributeReadonlyValue();
					else
						value = (Parent.Parent != null && Parent.Parent is BaseGridNode);
					return true;
				case ("Description"):
					var basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					// A variable with no BasedOn gets an empty description rather than no default.
					if (basedOn == null)
					{
						value = "";
						return true;
					}

					if (basedOn.BasedOn == BasedOnType.Attribute)
					{
						var attribute = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
						value = attribute.ContextualTitleProperty;
						return true;
					}

					if (basedOn.BasedOn == BasedOnType.Domain)
					{
						string name = properties.GetPropertyValue<string>("InternalName");
						// Spaces are inserted between a lowercase letter and the uppercase letter
						// that follows it. For example, if ToSingular returns "OrderDate", the
						// description becomes "Order Date".
						value = Regex.Replace(Pluralizer.ToSingular(name), @"([a-z])([A-Z])", "$1 $2");
						return true;
					}

					// Any other BasedOn kind supplies no description default.
					value = null;
					return false;

				case ("DescriptionLayout"):
					// The layout default is available only when an AttributesNode ancestor is
					// found.
					AttributesNode parent = this.GetParent<AttributesNode>();
					value = (parent != null) ? (object)parent.DescriptionsLayout : null;
					return parent != null;

				default:
					value = null;
					return false;
			}
		}

		#endregion

		#region ISDLayoutGenerator implementation

		/// <summary>
		/// The template table is imported deep into a new XmlDocument, so every edit lands on the
		/// copy and layoutRoot stays as it was. The copy's controlName is replaced with this node's
		/// FieldContainer control name, and the copy is returned as XML text.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			var tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable")) as XmlNode;
			if (tableNode == null)
				throw new SDPanelDesignerException(String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// Create new table node.
			XmlNode newTableNode = new XmlDocument().ImportNode(tableNode, true);
			UpdateSideTextContent(newTableNode, "LeftText", LeftText, this.GetControlNameFromId("LeftText"));
			UpdateSideTextContent(newTableNode, "RightText", RightText, this.GetControlNameFromId("RightText"));
			UpdateFieldContent(newTableNode);
			UpdateDescriptiveImage(newTableNode);
			UpdateColumnsProperty(newTableNode);
			SDLayoutHelper.SetProperty(newTableNode, "controlName", this.GetControlNameFromId("FieldContainer"));
			return newTableNode.OuterXml;
		}

		/// <summary>
		/// Assumes columnsStyle holds at least four entries, in the order image, left text, field,
		/// right text. For example, with "10%;20%;50%;20%", an image on some sibling, LeftText
		/// "From" and an empty RightText, the result is "10%;20%;50%".
		/// </summary>
		private void UpdateColumnsProperty (XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			string[] columns = tableNode.Attributes["columnsStyle"].Value.Split(';');
			var list = new List<string>(); 
			// The image column is kept when any node under the same parent has an image, not only
			// when this node has one.
			if (AnySiblingContainsImage())
			{
				list.Add(columns[0]);
			}
			if (!string.IsNullOrEmpty(LeftText))
			{
				list.Add(columns[1]);
			}
			list.Add(columns[2]);
			if (!string.IsNullOrEmpty(RightText))
			{
				list.Add(columns[3]);
			}

			tableNode.Attributes["columnsStyle"].Value = string.Join(";", list.ToArray());
		}

		private void UpdateDescriptiveImage (XmlNode tableNode)
		{
			var img = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage")) as XmlNode;
			if (DescriptiveImage != null)
			{
				if (img == null)
				{
					throw new SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}
				SDLayoutHelper.SetProperty(img, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(img, "controlName", this.GetControlNameFromId("DescriptiveImage"));
			}
			else if (img != null)
			{
				// Mirrors UpdateColumnsProperty: the image's container is removed only when no
				// sibling keeps an image, which is the same case in which column 0 is dropped.
				var parent = img.ParentNode;
				parent.RemoveChild(img);
				if (!AnySiblingContainsImage())
				{
					parent.ParentNode.RemoveChild(parent);
				}
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Parent.Children includes this node, so its own DescriptiveImage counts.
			return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => ((IDescriptiveImageNode)a).DescriptiveImage != null);
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> props = null;
			props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);

			// The "&" prefix turns the generated variable name into a variable reference on the
			// data element.
			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + this.GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", this.GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", this.Readonly);
			if (this.Class != null)
			{
				// Only set the class property if it is overriden.
				SDLayoutHelper.SetProperty(ref props, "class", this.Class);
			}
			SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", this.Enabled);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", this.GetInviteMessage());

			// The template's data element is found by its placeholder attribute "&Variable". The
			// loop below then overwrites that attribute with the real variable name.
			var dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&" + "Variable" + "\"]") as XmlNode;
			if (dataNode == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			// Every collected property, including those copied from a ControlInfoNode child, is
			// written onto the data element.
			foreach (var property in props)
			{
				SDLayoutHelper.SetProperty(dataNode, property.Key, property.Value);
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();
			if (controlInfo != null) controlInfo.SetControlInfoProperties(props);
		}

		/// <summary>
		/// Non-empty text requires the template textblock, otherwise an exception is thrown. Empty
		/// text removes both the textblock and the element that contains it.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			var textNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName)) as XmlNode;

			if (!string.IsNullOrEmpty(content))
			{
				if (textNode == null)
					throw new SDPanelDesignerException(String.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

				SDLayoutHelper.SetProperty(textNode, "caption", content);
				SDLayoutHelper.SetProperty(textNode, "controlName", controlName);
			}
			else if (textNode != null)
			{
				// The text block and its container are deleted.
				var parent = textNode.ParentNode;
				parent.RemoveChild(textNode);
				parent.ParentNode.RemoveChild(parent);
			}
		}

		/// <summary>
		/// Under the InviteMessage layout the description is shown only as the invite message,
		/// since GetLabelPosition then returns None and no label is produced.
		/// </summary>
		private string GetInviteMessage()
		{
			if (this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
				return this.InviteMessage;
			else
				return this.Description;
		}

		/// <summary>
		/// Maps one to one, except that None and InviteMessage both produce no label.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
			switch (this.DescriptionLayout)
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

				default:
					throw new SDPanelDesignerException(String.Format(
						Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
			}
		}

		#endregion

		#region IVariablesGenerator implementation

		/// <summary>
		/// Yields exactly one variable, under the id "Variable". Any BasedOn kind other than Domain
		/// is treated as an attribute, and the "as" cast leaves the reference null if the fetched
		/// object is of another kind.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			var variable = new Variable(varPart);
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
				variable.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
			else
				variable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			yield return new FormVariable(variable, "Variable");
		}

		#endregion

		#region IGridVariableNode implementation

		/// <summary>
		/// Returns source lines, or an empty string when nothing applies. For a variable
		/// CustomerName based on attribute CustomerName, a regular grid yields "&amp;CustomerName =
		/// CustomerName". A data provider grid whose item variable is Item yields
		/// "&amp;CustomerName = &amp;Item.CustomerName".
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder initSrc = new StringBuilder();

			// Regular grid: init with the attribute the variable is based on
			if (GridType == GridType_Enum.RegularGrid)
			{
				if (this.LoadFromAttribute && this.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					KBObjectReference attRef = new KBObjectReference(this.BasedOn.ObjKey);
					initSrc.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("Variable"), attRef.GetName(this.FormDesignerPart.Model)));
				}                
			}

			// From dataprovider: init with the item column
			if (GridType == GridType_Enum.DataProviderGrid)
			{    
				if (this.LoadFromDataProvider)
				{
					initSrc.AppendLine(string.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
			}

			return initSrc.ToString();
		}

		/// <summary>
		/// Explicit interface implementation that exposes the node's own InternalName.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get { return this.InternalName; }
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 19986;
		}
	}
}
