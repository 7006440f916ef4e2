/*
 * Represents a variable field in a smart-device panel designer. The node keeps its settings in the
 * base node's property bag and uses its BasedOn reference and its parent node to decide which
 * settings are shown and what their defaults are. GetLayout copies the "FieldDefinitionTable"
 * template from the layout, fills it in and trims it. GetVariables declares the form variable, and
 * InitializeGridVariable writes the assignment that loads the variable when it sits in a grid.
 * Sibling nodes under the same parent are consulted, so image columns line up across the fields of
 * one container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Framework.Refactoring.Commands;
using System.Xml.Serialization;
using Jalnora.SELDAZO.ObjectDesigner.Core.Framework.Refactoring.Commands;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Design;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Variable = Artech.Genexus.Common.Variable;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids in these ControlDef and VariableDef attributes ("FieldContainer", "Variable",
	/// "LeftText", "RightText", "DescriptiveImage") are the same strings this class passes to
	/// GetControlNameFromId and GetVariableNameFromId.
	/// </summary>
	[NodeDefinition("Variable", false,
		"LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameDescription = "Name",
		CaptionProperties = "InternalName", ImageProperties = "ElementRelativePosition:Visible:Required")]

	[VariableDef("Variable", VariableVisibilityType_Enum.WebForm, "{InternalName}", true)]

	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVar",
		typeof(LanviRa.Resources.Icons))]

	[IconDef("Variable", "LanviRa.Resources.Icons, Variable",
		typeof(LanviRa.Resources.Icons))]

	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar",
		typeof(LanviRa.Resources.Icons))]

	[ControlDef("FieldContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.WebForm, "FieldContainer_{InternalName}", false)]
	[ControlDef("Variable", ControlType_Enum.Table, ControlVisibilityType_Enum.WebForm, "Var_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Table, ControlVisibilityType_Enum.WebForm, "LeftText_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.Table, ControlVisibilityType_Enum.WebForm, "RightText_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Table, ControlVisibilityType_Enum.WebForm, "DescriptiveImage_{InternalName}", false)]

	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		#region Definition

		/// <summary>
		/// The icon depends only on Visible and NoSkip here; the first and last flags are always
		/// passed as false.
		/// </summary>
		public override string ImageName { get { return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false); } }
		/// <summary>
		/// Falls back to the base caption while InternalName is null or empty.
		/// </summary>
		public override string InternalCaption { get { return String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; } }

		private string _candidateInternalName;

		/// <summary>
		/// When no candidate name is stored and the node is based on an attribute, the attribute's
		/// own name is proposed; in every other case the base proposal is used.
		/// </summary>
		public override string CandidateInternalName
		{
			get
			{
				if (String.IsNullOrEmpty(_candidateInternalName))
				{
					if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
					{
						return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey).Name;
					}
				}
				return base.CandidateInternalName;
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// GetVariables and InitializeGridVariable read BasedOn.BasedOn without a null check, so
		/// they rely on this property being set.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}
		
		/// <summary>
		/// Visibility is recomputed when the parent or BasedOn changes; IsVisibleProperty holds the
		/// rule.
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
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}
		
		/// <summary>
		/// The default is recomputed when InternalName, the parent or BasedOn changes, and is
		/// computed in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

		/// <summary>
		/// The default comes from GetDefaultValue, which takes it from an enclosing AttributesNode.
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Form")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set
			{
				SetPropertyValue("DescriptionLayout", value);
			}
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }

		}

		/// <summary>
		/// Readonly, Enabled and Class get their defaults from GetDefaultValue when the node is
		/// added or removed, because those defaults depend on the parent.
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Form")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public bool Enabled
		{
			get { return GetPropertyValue<bool>("Enabled"); }
			set { SetPropertyValue("Enabled", value); }
		}

		/// <summary>
		/// Hidden when DescriptionLayout is InviteMessage, because Description then serves as the
		/// invite message (see GetInviteMessage).
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Form")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }

		}

		#endregion

		#region INodeIsVisibleProperty Members
		/// <summary>
		/// LoadFromAttribute shows only for an attribute-based node inside a grid with no data
		/// provider, and LoadFromDataProvider only inside a grid that has one, so at most one of
		/// the two is visible at a time. BasedOn is read from the bag being edited, but
		/// DescriptionLayout is read from this node.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode parentGrid = base.GetParent<BaseGridNode>();
			if (propertyName == "LoadFromAttribute")
			{
				BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
				if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute)
				{
					return false;
				}
				if (parentGrid == null)
				{
					return false;
				}
				return parentGrid.DataProvider == null;
			}
			if (propertyName == "LoadFromDataProvider")
			{
				if (parentGrid == null)
				{
					return false;
				}
				return parentGrid.DataProvider != null;
			}
			if (propertyName == "InviteMessage")
			{
				return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}
			return true;
		}
		#endregion

		#region INodeGetDefaultValue Members
		/// <summary>
		/// Returns true when it supplies a default in value; false leaves the caller to use its own
		/// default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Description")
			{
				// A null BasedOn gives an empty description. An attribute gives its contextual
				// title. A domain gives the singularized InternalName with a space put between
				// each lowercase letter and a following capital. Any other BasedOn type supplies
				// no default.
				var basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
				if (basedOn != null)
				{
					if (basedOn.BasedOn == BasedOnType.Attribute)
					{
						Attribute attr = (Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);
						value = attr.ContextualTitleProperty;
					}
					else if (basedOn.BasedOn == BasedOnType.Domain)
					{
						value = Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
						// Example of the regex: "FirstName" becomes "First Name". "HTMLCode" stays
						// unchanged, because no lowercase letter is directly followed by a
						// capital.
						value = System.Text.RegularExpressions.Regex.Replace((string)value, "([a-z])([A-Z])", "$1 $2");
					}
					else
					{
						return false;
					}
				}
				else
				{
					value = "";
				}
			}
			else if (propertyName == "Readonly")
			{
				// Inside an AttributesNode the parent decides. Otherwise the field defaults to
				// read-only only when its grandparent is a grid. This reads Parent.Parent, so the
				// node must have a parent.
				value = (this.Parent as AttributesNode) != null ? ((AttributesNode)(this.Parent)).GetDefaultAttributeReadonlyValue() : (this.Parent.Parent is BaseGridNode);
			}
			else  if (propertyName == "Enabled")
			{
				// Outside an AttributesNode the field defaults to enabled.
				value = (this.Parent as AttributesNode) != null ? ((AttributesNode)(this.Parent)).GetDefaultAttributeEnabledValue() : true;
			}
			else if (propertyName == "DescriptionLayout")
			{
				// Here the AttributesNode is found through GetParent, whereas Readonly, Enabled
				// and Class look only at the direct Parent.
				AttributesNode attGridNode = base.GetParent<AttributesNode>();
				if (attGridNode != null)
				{
					value = attGridNode.DescriptionsLayout;

				}
				else
				{
					return false;
				}
			}
			else  if (propertyName == "Class")
			{
				//Get Default values from parent only if it is an attribute grid
				if (this.Parent is AttributesNode)
				{
					// A parent with no default class supplies no default, so Class stays unset and
					// UpdateFieldContent then writes no "class" property.
					if (( this.Parent as AttributesNode ).DefaultAttributeClass == null)
					{
						return false;
					}
					value = ( this.Parent as AttributesNode ).DefaultAttributeClass;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
			return true;
		}
		#endregion

		#region ISDLayoutGenerator Members
		/// <summary>
		/// Fails unless the layout holds a table whose controlName is "FieldDefinitionTable". The
		/// table is deep-copied into a new XmlDocument so the template itself is never edited, and
		/// the copy is returned as XML text.
		/// </summary>
		public string GetLayout(ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode fieldDefinitionTable;

			fieldDefinitionTable = layoutRoot.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", "FieldDefinitionTable"));
			if (fieldDefinitionTable == null)
			{
				throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.SDNoTableWithControlNameExists,
					"FieldDefinitionTable"));
			}

			XmlNode layoutGenerated = new XmlDocument().ImportNode(fieldDefinitionTable, true);
			// The side texts and the image cell are pruned before the column styles are rebuilt.
			// The controlName on the copied root is set last, once the content is final.
			UpdateSideTextContent(layoutGenerated, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(layoutGenerated, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(layoutGenerated);
			UpdateDescriptiveImage(layoutGenerated);
			UpdateColumnsProperty(layoutGenerated);
			SDLayoutHelper.SetProperty(layoutGenerated, "controlName", GetControlNameFromId("FieldContainer"));

			return layoutGenerated.OuterXml;
		}

		/// <summary>
		/// Rebuilds columnsStyle so it lists only the columns still present, in the order image,
		/// left text, field, right text. For example, "a;b;c;d" with no sibling images, LeftText
		/// "Name:" and an empty RightText becomes "b;c". The template value needs at least three
		/// entries, or four once RightText is set.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			XmlAttributeCollection attributes = tableNode.Attributes;
			string[] colStyles;

			if (attributes["columnsStyle"] == null)
				return;

			// Read CSS Styles values from auxiliary table and create the column style attribute
			// "[DescriptiveImage];[LeftText];[Field];[RightText]"
			colStyles = (attributes["columnsStyle"].Value).Split(new Char[] { ';' });

			List<string> resultsCols = new List<string>();
			// The image column is kept when any sibling has an image, even if this node has none,
			// which matches the empty cell UpdateDescriptiveImage leaves behind.
			if (AnySiblingContainsImage())
			{
				resultsCols.Add(colStyles[0]);
			}

			if (!String.IsNullOrEmpty(LeftText))
			{
				resultsCols.Add(colStyles[1]);
			}

			resultsCols.Add(colStyles[2]);

			if (!String.IsNullOrEmpty(RightText))
			{
				resultsCols.Add(colStyles[3]);
			}

			string columnsStyle = String.Join(";", resultsCols.ToArray());

			attributes["columnsStyle"].Value = columnsStyle;
		}

		/// <summary>
		/// With an image set, the template must contain the "DescriptiveImage" image element, or an
		/// exception is thrown. Without an image, the element is removed, and its cell is removed
		/// too unless some sibling shows an image, so the columns stay aligned across fields.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode tableDescriptiveImage = tableNode.SelectSingleNode(string.Format(@".//image[@controlName=""{0}""]", "DescriptiveImage"));

			if (DescriptiveImage != null)
			{
				if (tableDescriptiveImage == null)
				{
					throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.SDNoImageWithControlNameExists,
															"DescriptiveImage"));
				}

				SDLayoutHelper.SetProperty(tableDescriptiveImage, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(tableDescriptiveImage, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else if (tableDescriptiveImage != null)
			{
				XmlNode imageCell = tableDescriptiveImage.ParentNode;
				imageCell.RemoveChild(tableDescriptiveImage);

				if (!AnySiblingContainsImage())
					imageCell.ParentNode.RemoveChild(imageCell);
			}
		}

		/// <summary>
		/// Checks every child of the parent that carries a descriptive image; this node itself
		/// implements that interface and is one of those children.
		/// </summary>
		private bool AnySiblingContainsImage()
		{
			return Parent.Children.Where(a => a is IDescriptiveImageNode)
				.Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		/// <summary>
		/// Collects all field properties into a dictionary first and then writes them onto the
		/// template's data element, whose placeholder attribute "&amp;Variable" is replaced with
		/// the real variable name.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode textBlockNode;
			Dictionary<string, object> props;

			props = new Dictionary<string, object>();
			// Control info from a ControlInfoNode child goes into the dictionary before the
			// field's own properties are set.
			AddControlInfoToProperties(props);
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

			// The lookup uses the literal placeholder, so it must run on a fresh template copy,
			// before "attribute" has been overwritten.
			textBlockNode = tableNode.SelectSingleNode(@".//data[@attribute=""&Variable""]");
			if (textBlockNode == null)
			{
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);
			}

			foreach (KeyValuePair<string, object> entry in props)
			{
				SDLayoutHelper.SetProperty(textBlockNode, entry.Key, entry.Value);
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
		/// Empty content removes the textblock and its enclosing cell, and a missing textblock is
		/// acceptable in that case. Non-empty content requires the textblock and sets its caption
		/// and controlName.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textBlockNode;

			textBlockNode = tableNode.SelectSingleNode(string.Format(@".//textblock[@controlName=""{0}""]", textblockControlName));

			//If the textblock contains no text we remove it and its cell from the structure
			if (String.IsNullOrEmpty(content))
			{
				if (textBlockNode == null)
				{
					return;
				}
				XmlNode parentNode = textBlockNode.ParentNode;
				parentNode.RemoveChild(textBlockNode);
				parentNode.ParentNode.RemoveChild(parentNode);
				return;
			}

			if (textBlockNode == null)
			{
				throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.SDNoTextblockWithControlNameExists, textblockControlName));
			}

			SDLayoutHelper.SetProperty(textBlockNode, "caption", content);
			SDLayoutHelper.SetProperty(textBlockNode, "controlName", controlName);
		}

		private string GetInviteMessage()
		{
			// In InviteMessage layout the description becomes the invite message while
			// GetLabelPosition hides the label, so the text shows only inside the field.
			return (DescriptionLayout == DescriptionLayoutEnum.InviteMessage) ? Description : InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// InviteMessage and None both map to no label. Any value outside the listed cases
			// throws, with the layout and the node name in the message.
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
					throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
			}
		}

		#endregion

		#region IVariablesGenerator Members
		/// <summary>
		/// The body runs only when the result is enumerated, and it yields exactly one variable
		/// under the id "Variable".
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			//Create default variable
			Variable v = new Variable(varPart);

			//Complete with attribute or domain information.
			if (BasedOn.BasedOn == BasedOnType.Domain)
			{
				v.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
			}
			else
			{
				v.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
			}

			yield return new FormVariable(v, "Variable");
		}
		#endregion

		#region IGridVariableNode Members

		/// <summary>
		/// Returns one assignment line, or an empty string when the grid type or flags do not
		/// apply. For an attribute grid it assigns the attribute to the variable. For a data
		/// provider grid with a variable CustomerName and an item variable Item, it yields
		/// "&amp;CustomerName = &amp;Item.CustomerName", because the variable name doubles as the
		/// item's member name.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder sb = new StringBuilder();

			if (GridType == GridType_Enum.AttributeGrid)
			{
				if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
				{
					var attr = new KBObjectReference(this.BasedOn.ObjKey);
					sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("Variable"), attr.GetName(FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (LoadFromDataProvider)
				{
					sb.AppendLine(String.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Exposes InternalName explicitly for the grid interface.
		/// </summary>
		string IGridVariableNode.InternalName => InternalName;

		#endregion

		#region HelpPage
		public override int GetHelpPageId()
		{
			return 19986;
		}
		#endregion
	}
}
