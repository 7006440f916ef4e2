/*
 * Models one variable field of a panel designer and turns it into layout XML and generated code.
 * Its properties are stored by name through GetPropertyValue and SetPropertyValue.
 * IsVisibleProperty and GetDefaultValue decide what the property grid shows and which defaults
 * apply, based on the parent node and the BasedOn reference. GetLayout copies the
 * "FieldDefinitionTable" template table from a layout root and edits the copy in this order: side
 * texts, the data element, the descriptive image, then the columnsStyle attribute. It returns the
 * copy's XML. GetVariables and InitializeGridVariable produce the variable definition and the
 * assignment line used when the field belongs to a grid.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Language;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Core.UI.Designer;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Env;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	#region [VariableNode]

	/// <summary>
	/// The ids declared by these attributes (Variable, FieldContainer, LeftText, RightText,
	/// DescriptiveImage) are the ones this class later passes to GetControlNameFromId and
	/// GetVariableNameFromId.
	/// </summary>
	[VariableDef("Variable", VariableVisibilityType_Enum.NeverStored, "{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.None, ControlVisibilityType_Enum.NeverStored, "Var_{InternalName}")]
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "NoSkip:Visible:Required")]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
	[ControlDef("FieldContainer", ControlType_Enum.None, ControlVisibilityType_Enum.NeverStored, "FieldContainer_{InternalName}")]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[ControlDef("RightText", ControlType_Enum.None, ControlVisibilityType_Enum.NeverStored, "RightText_{InternalName}")]
	[ControlDef("DescriptiveImage", ControlType_Enum.None, ControlVisibilityType_Enum.NeverStored, "DescriptiveImage_{InternalName}")]
	[ControlDef("LeftText", ControlType_Enum.None, ControlVisibilityType_Enum.NeverStored, "LeftText_{InternalName}")]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		/// <summary>
		/// Returns the name of the icon for representing the node in the object model type
		/// </summary>
		/// <value>
		/// The <see cref="System.String"/>.
		/// </value>
		public override string ImageName
		{
			// Only Visible and NoSkip vary the icon; the other two flags are passed as false.
			get { return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false); }
		}

		public override string InternalCaption
		{
			// Falls back to the base caption while no InternalName has been entered.
			get => (string.IsNullOrEmpty(InternalName)) ? base.InternalCaption : InternalName;
		}

		public override string CandidateInternalName
		{
			get
			{
				// When no candidate name is stored and BasedOn points to an attribute, the
				// attribute's KB object name is proposed. Every other case defers to the base
				// implementation.
				var name = _candidateInternalName;
				if (String.IsNullOrEmpty(name) && BasedOn != null)
				{
					if (BasedOn.BasedOn == BasedOnType.Attribute)
						return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey).Name;
				}

				return base.CandidateInternalName;
			}
		}

		/// <summary>
		/// Marked NotNull because GetVariables and InitializeGridVariable read BasedOn.BasedOn and
		/// BasedOn.ObjKey directly.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference BasedOn
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Whether this is shown is computed in IsVisibleProperty and re-evaluated when the parent
		/// or BasedOn changes.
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
		/// The default comes from GetDefaultValue, which reads InternalName, the parent and
		/// BasedOn: the same inputs the resolver string names.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Restricted to Image objects. When set, GetLayout fills the template's DescriptiveImage
		/// control; when empty, that control is removed.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

		/// <summary>
		/// The default is taken from an AttributesNode parent's DescriptionsLayout. The value
		/// drives both GetLabelPosition and GetInviteMessage.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver]
		[Category("Form")]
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

		#region [NoSkip]

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Form")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		#endregion [NoSkip]

		#region [Readonly]

		/// <summary>
		/// The default depends on the parent; see the Readonly case of GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Form")]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}

		#endregion [Readonly]

		#region [Enable]

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Form")]
		public bool Enabled
		{
			get { return GetPropertyValue<bool>("Enabled"); }
			set { SetPropertyValue("Enabled", value); }
		}

		#endregion [Enable]

		/// <summary>
		/// Hidden when DescriptionLayout is InviteMessage, because in that layout the Description
		/// text is emitted as the invite message instead.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[Category("Form")]
		[DefaultValue("")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		/// <summary>
		/// An empty value makes GetLayout drop the left textblock and its column from the generated
		/// table.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		/// <summary>
		/// The default is the parent AttributesNode's DefaultAttributeClass. With any other parent
		/// there is no default, and UpdateFieldContent then leaves the template's class untouched.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Appearance")]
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
		/// Indicates whether the property of the node is visible or not
		/// </summary>
		/// <param name="propertyName"></param>
		/// <param name="propertyBag"></param>
		/// <returns></returns>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Both Load* properties depend on the grid ancestor found here; without one, both stay
			// hidden.
			var gridNode = base.GetParent<BaseGridNode>();

			switch (propertyName)
			{
				case "LoadFromAttribute":
					// BasedOn is read from the bag being edited rather than from this node, so the
					// answer follows unsaved changes.
					var basedOn = (BasedOnReference)propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
					if (basedOn == null)
						return false;
					if (basedOn.BasedOn != BasedOnType.Attribute)
						return false;
					if (gridNode == null)
						return false;
					// Example: an attribute-based variable in a grid without a DataProvider shows
					// LoadFromAttribute. Once the grid gets a DataProvider, LoadFromDataProvider
					// is shown instead, so the two are never visible together.
					return (gridNode.DataProvider == null);
				case "LoadFromDataProvider":
					if (gridNode == null)
						return false;
					return (gridNode.DataProvider != null);
				case "InviteMessage":
					return (DescriptionLayout != DescriptionLayoutEnum.InviteMessage);
			}
			//properties always visible
			return true;

		}

		#region [GetDefaultValue]

		/// <summary>
		/// Returns true only when a default is supplied. For cases that break out of the switch,
		/// that means a non-null value.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Readonly":
					// Outside an AttributesNode, Readonly defaults to true only when the direct
					// parent is a grid.
					if (this.Parent is AttributesNode)
						value = ((AttributesNode)this.Parent).GetDefaultAttributeReadonlyValue();
					else
						value = (Parent is BaseGridNode);
					break;
				case "Enabled":
					if (this.Parent is AttributesNode)
						value = ((AttributesNode)this.Parent).GetDefaultAttributeEnabledValue();
					else
						value = true;
					break;
				// A non-AttributesNode parent yields null here, so the method reports no default
				// for Class.
				case "Class":
					if (this.Parent is AttributesNode)
						value = ((AttributesNode)this.Parent).DefaultAttributeClass;
					else
						value = null;
					break;
				case "DescriptionLayout":
					// Unlike the cases above, this looks the AttributesNode up through GetParent
					// instead of testing the direct Parent. If none is found, value stays null and
					// false is returned.
					var attNode = base.GetParent<AttributesNode>();
					if (attNode != null)
						value = attNode.DescriptionsLayout;
					break;
				case "Description":
					// With no BasedOn the default is an empty string, and true is returned so the
					// empty text is applied.
					var basedOn = (BasedOnReference)properties.GetPropertyValue<BasedOnReference>("BasedOn");
					if (basedOn == null)
					{
						value = "";
						return true;
					}
					else if (basedOn.BasedOn == BasedOnType.Attribute)
					{
						// Attribute-based variables inherit the attribute's contextual title as
						// their description.
						Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);
						value = att.ContextualTitleProperty;
						return true;
					}
					else if (basedOn.BasedOn == BasedOnType.Domain)
					{
						// The regex puts a space between a lowercase letter and the uppercase
						// letter that follows it, so a singular form "CustomerName" becomes
						// "Customer Name".
						value = Regex.Replace( Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
						return true;
					}
					// Other BasedOn kinds give no default description.
					return false;
				default:
					value = null;
					return false;
			}
			return (value != null);
		}

		#endregion [GetDefaultValue]

		#region [SDLayoutGeneration]

		/// <summary>
		/// The layout root must contain a table whose controlName is "FieldDefinitionTable";
		/// otherwise this throws. ImportNode with deep set to true works on a copy, so the template
		/// in layoutRoot is not edited.
		/// </summary>
		public String GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode dataNode = null;

			var dataTableNode = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (dataTableNode == null)
				throw new SDPanelDesignerException(String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			dataNode = new XmlDocument().ImportNode(dataTableNode, true);

			// Side texts and the image are handled before UpdateColumnsProperty, which rebuilds
			// columnsStyle from the same conditions that decide which columns survive.
			UpdateSideTextContent(dataNode, "LeftText", this.LeftText, this.GetControlNameFromId("LeftText"));
			UpdateSideTextContent(dataNode, "RightText", this.RightText, this.GetControlNameFromId("RightText"));
			UpdateFieldContent(dataNode);
			UpdateDescriptiveImage(dataNode);
			UpdateColumnsProperty(dataNode);
			// The copied table's controlName is replaced by this node's FieldContainer name, so
			// each field's container gets its own name.
			dataNode.SetProperty("controlName", GetControlNameFromId("FieldContainer"));
			return dataNode.OuterXml;
		}

		#region [UpdateColumnsProperty]

		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			// Tables without a columnsStyle attribute are left as they are.
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			// The template must list four column styles, in the order image, left text, field,
			// right text. Example: "a;b;c;d" with no image anywhere among the siblings, LeftText
			// "Qty" and no RightText becomes "b;c".
			string[] columns = tableNode.Attributes["columnsStyle"].Value.Split(';');
			List<string> newColumns = new List<string>();

			// The image column is kept whenever any sibling has an image. This matches
			// UpdateDescriptiveImage, which keeps the empty column in that case.
			if (AnySiblingContainsImage())
				newColumns.Add(columns[0]);

			if (!String.IsNullOrEmpty(LeftText))
				newColumns.Add(columns[1]);

			newColumns.Add(columns[2]);

			if (!String.IsNullOrEmpty(RightText))
				newColumns.Add(columns[3]);

			string res = String.Join(";", newColumns.ToArray());
			tableNode.Attributes["columnsStyle"].Value = res;
		}
		#endregion [UpdateColumnsProperty]

		#region [UpdateDescriptiveImage]
		
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imageNode = tableNode.SelectSingleNode(String.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			// A set image requires the template to hold an image control named "DescriptiveImage";
			// otherwise this throws.
			if(DescriptiveImage != null)
			{
				if (imageNode == null)
					throw new SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				imageNode.SetProperty("image", DescriptiveImage);
				imageNode.SetProperty("controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else if(imageNode != null)
			{
				// The image's column is removed only when no sibling has a descriptive image.
				// Otherwise the empty column stays, keeping this field aligned with siblings that
				// do show one.
				XmlNode col = imageNode.ParentNode;
				col.RemoveChild(imageNode);
				if (!AnySiblingContainsImage())
					col.ParentNode.RemoveChild(col);
			}
		}
		
		private bool AnySiblingContainsImage()
		{
			// Looks at every child of the parent that implements IDescriptiveImageNode and checks
			// whether any of them has an image reference.
			return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}
		
		#endregion [UpdateDescriptiveImage]

		#region [UpdateFieldContent]

		private void UpdateFieldContent(XmlNode tableNode)
		{
			// Values are collected into a dictionary first and then written onto the data element
			// in one pass. ControlInfoNode values are added before the node's own values.
			Dictionary<string, object> props = new Dictionary<string, object>();

			AddControlInfoToProperties(props);
			// The template's data element is found by its "&Variable" attribute. This entry
			// renames it to the node's real variable.
			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", Readonly);
			if (Class != null)
				SDLayoutHelper.SetProperty(ref props, "class", Class);
			SDLayoutHelper.SetProperty(ref props, "visible", Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", Enabled);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

			//find data element and update it
			var dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			// The template must contain a data element bound to "&Variable"; otherwise this
			// throws.
			if (dataNode == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (var item in props)
			{
				dataNode.SetProperty(item.Key, item.Value);
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// The ControlInfoNode child is optional; without one, no control-info properties are
			// added.
			var cinode = base.GetChildByType<ControlInfoNode>();
			if (cinode != null)
				cinode.SetControlInfoProperties(props);
		}

		#endregion [UpdateFieldContent]

		#region [UpdateSideTextContent]
		/// <summary>
		/// Used to update the LeftText and RightText labels, which are in different columns depending on the item label position.
		/// </summary>
		/// <param name="tableNode"></param>
		/// <param name="textblockControlName"></param>
		/// <param name="content"></param>
		/// <param name="controlName">The new control's name</param>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			// An empty content removes the textblock together with the column that holds it.
			// Non-empty content requires the textblock to exist, else an exception is thrown.
			// Example: LeftText "" drops the LeftText column, while "Qty" sets the caption to
			// "Qty".
			var tbNode = tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			if (String.IsNullOrEmpty(content))
			{
				if (tbNode != null)
				{
					var emptyCol = tbNode.ParentNode;
					emptyCol.RemoveChild(tbNode);
					emptyCol.ParentNode.RemoveChild(emptyCol);
				}
			}
			else
			{
				if (tbNode == null)
					throw new SDPanelDesignerException(String.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

				tbNode.SetProperty("caption", content);
				//update the control name so it is unique, since we may have a copy of the textblock if just moved.
				tbNode.SetProperty("controlName", controlName);
			}
		}

		#endregion [UpdateSideTextContent]
		
		#region [GetInviteMessage]
		/// <summary>
		/// Depending on the DescriptionLayout property we must update the InviteMessage
		/// </summary>
		/// <returns></returns>
		private string GetInviteMessage()
		{
			// With the InviteMessage layout, Description is used as the invite text; any other
			// layout uses the InviteMessage property.
			switch (DescriptionLayout)
			{
				case DescriptionLayoutEnum.InviteMessage:
					return this.Description;
				default:
					return this.InviteMessage;
			}
		}

		#endregion [GetInviteMessage]

		#region [GetLabelPosition]
		/// <summary>
		/// Depending on the DescriptionLayout property we must update the LabelPosition
		/// </summary>
		/// <returns></returns>
		private LabelPositionEnum GetLabelPosition()
		{
			// InviteMessage maps to no label, since the description is already shown as the invite
			// message. Layout values not listed here throw, naming the value and the node.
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
				default:
					throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
			}
		}
		#endregion [GetLabelPosition]

		#endregion [SDLayoutGeneration]

		#region INodeVariableGenerator Members

		/// <summary>
		/// The loop runs once: it yields a single variable with the "Variable" id and then breaks.
		/// A Domain BasedOn sets DomainBasedOn; any other kind is looked up with "as Attribute", so
		/// a key that is not an attribute yields a null AttributeBasedOn.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			VariableNode node = this;
			while (true)
			{
				Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varPart);

				if (node.BasedOn.BasedOn == BasedOnType.Domain)
				{
					var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, node.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
				}
				else
				{
					var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, node.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}

				yield return new FormVariable(var, "Variable");
				break;
			}
		}

		/// <summary>
		/// Explicit implementation that exposes the inherited InternalName through
		/// IGridVariableNode.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get { return this.InternalName; }
		}

		/// <summary>
		/// Returns one assignment line, or an empty string. Example: in a standard grid, an
		/// attribute-based variable "CustName" on attribute "CustomerName" with LoadFromAttribute
		/// set gives "&amp;CustName = CustomerName". In a data provider grid with
		/// LoadFromDataProvider set, it gives "&amp;CustName = &amp;Item.CustName", where "Item" is
		/// the grid's DataProviderSdtItem variable. Other grid types give nothing.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder sb = new StringBuilder();

			if (GridType == GridType_Enum.StandardGrid)
			{
				if (BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
				{
					var dependBoRef = new KBObjectReference(BasedOn.ObjKey);
					sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("Variable"), dependBoRef.GetName(FormDesignerPart.Model)));
				}
			}
			else
			{
				if (GridType == GridType_Enum.DataProviderGrid && LoadFromDataProvider == true)
					sb.AppendLine(String.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			return sb.ToString();
		}

		#endregion

		public override int GetHelpPageId()
		{
			// A fixed id that does not depend on node state.
			return 19986;
		}
	}
	#endregion [VariableNode]
}
