/*
 * Represents one form variable in the panel designer and turns it into layout XML, variable
 * declarations and grid initialization code. Its settings live in the base node's property bag,
 * and two resolvers set their defaults and visibility: IsVisibleProperty and GetDefaultValue. Both
 * look at the enclosing AttributesNode or grid node. GetLayout copies the "FieldDefinitionTable"
 * template and fills or prunes it in several steps: the side texts, the data field, the
 * descriptive image, then the column styles. The column step must agree with the image pruning on
 * whether the image column is kept. GetVariables declares the backing variable, and
 * InitializeGridVariable emits the line that loads it inside a grid.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Language;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.ComponentModel;
using System;
using LanviRa.Resources;
using Jalnora.Common.Properties;
using System.Linq;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The control ids declared here ("Variable", "FieldContainer", "DescriptiveImage", "LeftText",
	/// "RightText") are the ids passed to GetControlNameFromId and GetVariableNameFromId further
	/// down, so renaming one here means renaming it there too.
	/// </summary>
	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "NoSkip:Visible:Required")]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(Icons))]
	[VariableDef("Variable", VariableVisibilityType_Enum.Layout, "{InternalName}", true)]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(Icons))]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	[ControlDef("Variable", ControlType_Enum.Variable, ControlVisibilityType_Enum.Layout, "Var_{InternalName}", false)]
	[ControlDef("FieldContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.Layout, "FieldContainer_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Variable, ControlVisibilityType_Enum.Layout, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Variable, ControlVisibilityType_Enum.Layout, "LeftText_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.Variable, ControlVisibilityType_Enum.Layout, "RightText_{InternalName}", false)]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			// The icon depends only on Visible and NoSkip; the other two flags are passed as
			// false.
			get { return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false); }
		}

		public override string InternalCaption
		{
			get
			{
				// An empty or missing internal name falls back to the base caption, so the node
				// never shows a blank caption.
				if ( (string) ( InternalName ) == null || ((string)InternalName).Length == 0 )
				{
					return base.InternalCaption;
				}

				return (string) ( InternalName );
			}
		}

		public override string CandidateInternalName
		{
			get
			{
				// An attribute-based variable with no candidate name set proposes the attribute's
				// own name from the model; domain-based variables, and any explicit candidate, go
				// through the base implementation.
				if ( string.IsNullOrEmpty(_candidateInternalName) )
				{
					if ((object)BasedOn != null)
					{
						if ( BasedOn.BasedOn == BasedOnType.Attribute )
						{
							return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey).Name;
						}
					}
				}
				return base.CandidateInternalName;
			}
		}

		#region Properties 

		/// <summary>
		/// Gets or sets the attribute or domain the variable is based on
		/// </summary>
		[NodePropertyDefinition(NotNull=true)]
		public BasedOnReference BasedOn
		{
			// Every property reads and writes the base property bag under a string key equal to
			// its name; IsVisibleProperty and GetDefaultValue compare against these same strings,
			// so a key must change in both places at once.
			get { return (Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference)(base.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn")); }
			set { base.SetPropertyValue("BasedOn", value); }
		}


		/// <summary>
		/// Gets or sets if this variable will be loaded from its attribute (Based on Attribute only)
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool LoadFromAttribute
		{
			// Visible only for attribute-based variables inside a grid that has no data provider;
			// see IsVisibleProperty.
			get { return ((bool)(base.GetPropertyValue<bool>("LoadFromAttribute"))); }
			set { base.SetPropertyValue("LoadFromAttribute", value); }
		}
		/// <summary>
		/// Gets or sets a value indicating if the variable will be loaded from the data provider.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool LoadFromDataProvider
		{
			// Visible only when the enclosing grid has a data provider, the case in which
			// InitializeGridVariable reads it.
			get { return ((bool)(base.GetPropertyValue<bool>("LoadFromDataProvider"))); }
			set { base.SetPropertyValue("LoadFromDataProvider", value); }
		}

		/// <summary>
		/// Gets or sets the textual description of the field
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		[NodePropertyDefinition]
		public string Description
		{
			// When unset, GetDefaultValue derives this from the attribute's contextual title or,
			// for a domain, from the internal name.
			get { return (string)(base.GetPropertyValue<string>("Description")); }
			set { base.SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return ((Jalnora.Architecture.Common.Objects.KBObjectReference)(base.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DescriptiveImage"))); }
			set { base.SetPropertyValue("DescriptiveImage", value); }
		}

		/// <summary>
		/// Gets or sets the display layout of the description text
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(null)]
		[NodePropertyDefinition]
		[Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
		{
			// Defaults to the enclosing AttributesNode's DescriptionsLayout; it decides both the
			// label position and whether Description becomes the invite message.
			get { return (DescriptionLayoutEnum)(base.GetPropertyValue<Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.DescriptionLayoutEnum>("DescriptionLayout")); }
			set { base.SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Form")]
		public bool Visible
		{
			get { return ((bool)(base.GetPropertyValue<bool>("Visible"))); }
			set { base.SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Form")]
		public bool NoSkip
		{
			get { return ((bool)(base.GetPropertyValue<bool>("NoSkip"))); }
			set { base.SetPropertyValue("NoSkip", value); }
		}


		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Form")]
		public bool Readonly
		{
			// Defaults to the AttributesNode setting, or to true when the grandparent is a grid.
			get { return ((bool)(base.GetPropertyValue<bool>("Readonly"))); }
			set { base.SetPropertyValue("Readonly", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Form")]
		public bool Enabled
		{
			get { return ((bool)(base.GetPropertyValue<bool>("Enabled"))); }
			set { base.SetPropertyValue("Enabled", value); }
		}

		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue("")]
		public string InviteMessage
		{
			// Hidden when DescriptionLayout is InviteMessage, because Description then takes this
			// property's place in the output.
			get { return (string)(base.GetPropertyValue<string>("InviteMessage")); }
			set { base.SetPropertyValue("InviteMessage", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		[NodePropertyDefinition]
		public string LeftText
		{
			get { return (string)(base.GetPropertyValue<string>("LeftText")); }
			set { base.SetPropertyValue("LeftText", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		[NodePropertyDefinition]
		public string RightText
		{
			get { return (string)(base.GetPropertyValue<string>("RightText")); }
			set { base.SetPropertyValue("RightText", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Appearance")]
		public ClassType Class
		{
			get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)(base.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("Class")); }
			set { base.SetPropertyValue("Class", value); }
		}


		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			// Written to the data node as "invisibleMode" next to Visible.
			get { return (InvisibleModeEnum)(base.GetPropertyValue<Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.InvisibleModeEnum>("InvisibleMode")); }
			set { base.SetPropertyValue("InvisibleMode", value); }
		}

		#endregion 

		/// <summary>
		/// Returns false to hide a property in the editor; every name not handled here is shown.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if ( propertyName == "InviteMessage" )
			{
				return (DescriptionLayout != DescriptionLayoutEnum.InviteMessage);
			}

			BaseGridNode parent = base.GetParent<BaseGridNode>();
			if ( propertyName == "LoadFromAttribute" )
			{
				Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference basedOn = propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
				// Reads BasedOn from the passed bag, not from this node, so the answer follows the
				// value being edited.
				if ( basedOn != null && basedOn.BasedOn == BasedOnType.Attribute && parent != null )
				{
					// Inside a data-provider grid the attribute is never loaded directly, so this
					// option is hidden there.
					return parent.DataProvider == null;
				}
				return false;
			}
			if ( propertyName == "LoadFromDataProvider" )
			{
				if ( parent != null )
				{
					return parent.DataProvider != null;
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true only when it supplied a value; false leaves the default to the caller, with
		/// value set to null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if ( propertyName == "DescriptionLayout" )
			{
				AttributesNode attributesNode = base.GetParent<AttributesNode>();
				if ( attributesNode != null )
				{
					value = attributesNode.DescriptionsLayout;
				}
				// Without an enclosing AttributesNode no layout default exists and the call
				// reports false.
				return value != null;
			}

			if ( propertyName == "Readonly" )
			{
				if ( base.Parent is AttributesNode )
				{
					value = (base.Parent as AttributesNode).GetDefaultAttributeReadonlyValue();
				}
				else
				{
					// Outside an AttributesNode, a variable whose grandparent is a grid defaults
					// to read-only.
					value = base.Parent.Parent != null && base.Parent.Parent is BaseGridNode;
				}
				return true;
			}


			if ( propertyName == "Enabled" )
			{
				if ( base.Parent is AttributesNode )
				{
					value = (base.Parent as AttributesNode).GetDefaultAttributeEnabledValue();
				}
				else
				{
					value = true;
				}
				return true;
			}

			if ( ( propertyName == "Description" ) )
			{
				Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference basedOn = properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
				if ( basedOn == null )
				{
					// With no BasedOn the default is an empty description rather than none.
					value = "";
					return true;
				}
				if ( basedOn.BasedOn == BasedOnType.Attribute )
				{
					// The key is expected to resolve to an Attribute, since the cast is direct.
					Jalnora.Genexus.Common.Objects.Attribute attribute = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(base.FormDesignerPart.Model, basedOn.ObjKey);
					value = attribute.ContextualTitleProperty;
					return true;
				}
				if ( basedOn.BasedOn == BasedOnType.Domain )
				{
					// The regex puts a space between a lowercase letter and a following uppercase
					// one; if ToSingular returned "CustomerName", the result would be "Customer
					// Name".
					value = System.Text.RegularExpressions.Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
					return true;
				}
				// Any other BasedOn kind yields no Description default.
				return false;
			}

			if ( ( propertyName == "Class" ) )
			{
				if ( base.Parent is AttributesNode )
				{
					value = (base.Parent as AttributesNode).DefaultAttributeClass;
				}
				// Only a parent AttributesNode supplies a default class; otherwise value stays
				// null and false is returned.
				return value != null;
			}

			return false;
		}

		/// <summary>
		/// The template table must exist under layoutRoot with controlName "FieldDefinitionTable",
		/// or an SDPanelDesignerException is thrown.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if ( tableNode == null )
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}

			// Importing into a new document works on a deep copy, so the shared template under
			// layoutRoot is left unchanged between calls.
			XmlNode containerNode = new XmlDocument().ImportNode(tableNode, true);
			
			UpdateSideTextContent(containerNode, "LeftText", LeftText, this.GetControlNameFromId("LeftText"));
			UpdateSideTextContent(containerNode, "RightText", RightText, this.GetControlNameFromId("RightText"));
			UpdateFieldContent(containerNode);
			UpdateDescriptiveImage(containerNode);
			UpdateColumnsProperty(containerNode);
			// The template's controlName is replaced only after the inner lookups, which search by
			// the template names.
			containerNode.SetProperty("controlName", this.GetControlNameFromId("FieldContainer"));
			return containerNode.OuterXml;
		}

		/// <summary>
		/// Reads "columnsStyle" as four ';'-separated entries in the order image, left text, field,
		/// right text, and keeps only the columns in use. For example, "a;b;c;d" with LeftText set
		/// and no image or right text becomes "b;c".
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if ( tableNode.Attributes["columnsStyle"] == null )
			{
				return;
			}
			var columns = tableNode.Attributes["columnsStyle"].Value.Split(new char[] { ';' });
			List<string> parts = new List<string>();
			// The image column stays whenever any sibling has an image, so fields in the same
			// parent keep the same columns.
			if (AnySiblingContainsImage()) {
				parts.Add(columns[0]);
			}
			if (!String.IsNullOrEmpty(LeftText)) 
			{
				parts.Add(columns[1]);
			}
			parts.Add(columns[2]);
			if (!String.IsNullOrEmpty(RightText))
			{
				parts.Add(columns[3]);
			}

			string newColumns = String.Join(";", parts.ToArray());
			tableNode.Attributes["columnsStyle"].Value = newColumns;
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			// A set image requires the template image node; it then receives the image reference
			// and its own control name.
			if (DescriptiveImage != null)
			{
				if ( imageNode == null )
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}
				imageNode.SetProperty("image", DescriptiveImage);
				imageNode.SetProperty("controlName", this.GetControlNameFromId("DescriptiveImage"));
			}
			else if (imageNode != null)
			{
				// Removes the image, and its containing cell too unless a sibling has an image.
				// This matches the test UpdateColumnsProperty uses to keep column 0.
				XmlNode containerNode = imageNode.ParentNode;
				containerNode.RemoveChild(imageNode);
				if (!AnySiblingContainsImage())
				{
					containerNode.ParentNode.RemoveChild(containerNode);
				}
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Parent.Children includes this node; in the removal branch its own DescriptiveImage
			// is null, so only siblings can make this true.
			return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			// Settings are collected in a dictionary first, then copied onto the data node in one
			// pass. The control-info entries go in before the field's own properties.
			Dictionary<string, object> props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);
			// The "&" prefix makes the data node refer to the variable rather than to an
			// attribute.
			SDLayoutHelper.SetProperty(ref props, "attribute", "&" + GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", Readonly);
			if (Class != null)
			{
				// No "class" entry is added when Class is null.
				SDLayoutHelper.SetProperty(ref props, "class", Class);
			}
			SDLayoutHelper.SetProperty(ref props, "visible", Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "enabled", Enabled);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

			// The data node is found by its placeholder attribute "&Variable" in the template, and
			// that attribute is overwritten in the loop below.
			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if ( dataNode == null )
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			foreach ( var prop in props )
			{
				dataNode.SetProperty(prop.Key, prop.Value);
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				controlInfoNode.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// Empty content removes the textblock and its wrapping element; non-empty content requires
		/// the textblock to exist, or an exception is thrown.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textblockNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			XmlNode containerNode;
			if ( String.IsNullOrEmpty(content) )
			{
				if ( textblockNode != null )
				{
					containerNode = textblockNode.ParentNode;
					containerNode.RemoveChild(textblockNode);
					// Removing the wrapper as well keeps an empty cell out of the table, which
					// matches UpdateColumnsProperty dropping that column.
					containerNode.ParentNode.RemoveChild(containerNode);
				}
			}
			else
			{
				if ( textblockNode == null )
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}
				textblockNode.SetProperty("caption", content);
				textblockNode.SetProperty("controlName", controlName);
			}
		}

		private string GetInviteMessage()
		{
			// In InviteMessage layout the Description becomes the placeholder text, and
			// GetLabelPosition returns None so no label repeats it.
			return DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? Description : InviteMessage;
		}

		private Helpers.LabelPositionEnum GetLabelPosition()
		{
			// InviteMessage and None both produce no label; each other layout maps to the label
			// position of the same name.
			switch (DescriptionLayout)
			{
				case DescriptionLayoutEnum.InviteMessage:
				case DescriptionLayoutEnum.None:
					return Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum.None;
				case DescriptionLayoutEnum.Bottom:
					return Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum.Bottom;
				case DescriptionLayoutEnum.Left:
					return Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum.Left;
				case DescriptionLayoutEnum.Right:
					return Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum.Right;
				case DescriptionLayoutEnum.Top:
					return Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum.Top;
				case DescriptionLayoutEnum.PlatformDefault:
					return Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum.PlatformDefault;
			}
			// A layout value without a case here throws, naming the value and the variable.
			throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
		}

		/// <summary>
		/// Yields exactly one variable under the id "Variable". Domain-based references set
		/// DomainBasedOn, and every other kind is treated as an attribute; the "as" casts leave the
		/// reference null if the object has another type.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			Variable attrVariable = new Variable(varPart);
			if (BasedOn.BasedOn == BasedOnType.Domain)
			{
				attrVariable.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
			}
			else
			{
				attrVariable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}

			yield return new FormVariable(attrVariable, "Variable");
		}
		/// <summary>
		/// Returns code lines that load the variable in a grid, or an empty string for other grid
		/// types and when loading is turned off.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder builder = new StringBuilder();
			if (GridType == GridType_Enum.SingleLineGrid)
			{
				if ( BasedOn.BasedOn == BasedOnType.Attribute)
				{
					if (this.LoadFromAttribute)
					{
						var attribute = new KBObjectReference(BasedOn.ObjKey);
						// For an attribute-based variable in a single-line grid, the output line
						// has the form "&Name = AttributeName".
						builder.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("Variable"), attribute.GetName(this.FormDesignerPart.Model)));
					}
				}
			}
			else if(GridType == GridType_Enum.DataProviderGrid)
			{
				if (this.LoadFromDataProvider)
				{
					// The variable name fills {0} twice, so the data provider item must have a
					// member with the same name: "&Name = &Item.Name".
					builder.AppendLine(string.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
			}

			return builder.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19986;
		}

		#region IGridVariableNode Members


		/// <summary>
		/// The explicit interface member forwards to the node's InternalName.
		/// </summary>
		string IGridVariableNode.InternalName => this.InternalName;

		#endregion

	}
}
