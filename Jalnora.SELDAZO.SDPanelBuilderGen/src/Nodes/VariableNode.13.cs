/*
 * Represents one variable field in a panel designer. It keeps its settings in a named property
 * bag, tells the designer which properties to show and what their defaults are, and turns the
 * field into layout XML, a variable declaration and grid loading code. GetLayout copies a template
 * table, then fills in or removes the side texts, fills the data node, handles the descriptive
 * image, trims the column styles to the cells that remain and renames the container. Several steps
 * read the parent node's children or ancestors, so the results depend on where the node sits in
 * the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Common.Helpers.Language;
using PropertyDefinition = Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute;
using PropertyVisibleResolver = Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute;
using PropertyValueResolver = Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids in these ControlDef and VariableDef attributes ("LeftText", "RightText",
	/// "FieldContainer", "DescriptiveImage", "Variable") are the ids passed below to
	/// GetControlNameFromId and GetVariableNameFromId.
	/// </summary>
	[ControlDef("LeftText", ControlType_Enum.Content, ControlVisibilityType_Enum.Invisible, "LeftText_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.Content, ControlVisibilityType_Enum.Invisible, "RightText_{InternalName}", false)]
	[ControlDef("FieldContainer", ControlType_Enum.Content, ControlVisibilityType_Enum.Invisible, "FieldContainer_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Content, ControlVisibilityType_Enum.Invisible, "DescriptiveImage_{InternalName}", false)]
	[VariableDef("Variable", VariableVisibilityType_Enum.Invisible, "{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Content, ControlVisibilityType_Enum.Invisible, "Var_{InternalName}", false)]

	[NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue,
		IVariablesGenerator, INoSkip, ISDLayoutGenerator, IGridVariableNode, IDescriptiveImageNode
	{
		#region Overrides		

		public override string ImageName
		{
            // The tree icon depends only on the Visible and NoSkip flags.
            get { return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false); }
		}

		public override string InternalCaption
		{
			// Until the node is named, the base caption is shown.
			get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
        }

		public override string CandidateInternalName
		{
			get
			{
				// When no candidate name is set and the variable is based on an attribute, the
				// attribute's name is suggested. Domain-based variables fall through to the base
				// suggestion.
				if (string.IsNullOrEmpty(_candidateInternalName) && BasedOn != null)
				{
					if (BasedOn.BasedOn == BasedOnType.Attribute)
						return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey).Name;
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
		[PropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Whether this is shown is decided in IsVisibleProperty: only for attribute-based
		/// variables inside a grid that has no data provider.
		/// </summary>
		[PropertyDefinition]
		[PropertyVisibleResolver("OnParentChange:BasedOn")]
		[System.ComponentModel.DefaultValue(true)]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[PropertyDefinition]
		[System.ComponentModel.DefaultValue(true)]
		[PropertyVisibleResolver("OnParentChange")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		/// <summary>
		/// The default comes from GetDefaultValue and depends on what BasedOn refers to.
		/// </summary>
		[PropertyDefinition]
		[PropertyValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[KBObjectReferenceSettings(typeof(Image))]
		[PropertyDefinition]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

		/// <summary>
		/// The default is copied from an enclosing AttributesNode, if there is one (see
		/// GetDefaultValue).
		/// </summary>
		[PropertyDefinition]
		[PropertyValueResolver((string)null)]
		[System.ComponentModel.Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		[System.ComponentModel.Category("Form")]
		[PropertyDefinition]
		[System.ComponentModel.DefaultValue(true)]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[PropertyDefinition]
		[System.ComponentModel.Category("Form")]
		[System.ComponentModel.DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[System.ComponentModel.Category("Form")]
		[PropertyDefinition]
		[PropertyValueResolver("OnAddOrRemoveNode")]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}

		[PropertyDefinition]
		[System.ComponentModel.Category("Form")]
		[PropertyValueResolver("OnAddOrRemoveNode")]
		public bool Enabled
		{
			get { return GetPropertyValue<bool>("Enabled"); }
			set { SetPropertyValue("Enabled", value); }
		}

		/// <summary>
		/// This is hidden when DescriptionLayout is InviteMessage, because GetInviteMessage then
		/// uses Description in its place.
		/// </summary>
		[PropertyVisibleResolver("DescriptionLayout")]
		[PropertyDefinition]
		[System.ComponentModel.Category("Form")]
		[System.ComponentModel.DefaultValue("")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[PropertyVisibleResolver("OnParentChange")]
		[PropertyDefinition]
		[System.ComponentModel.Category("Form")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}
        
		[System.ComponentModel.Category("Form")]
		[PropertyVisibleResolver("OnParentChange")]
		[PropertyDefinition]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		[PropertyDefinition]
		[PropertyValueResolver("OnAddOrRemoveNode")]
		[System.ComponentModel.Category("Appearance")]
		public ObjectDesigner.Types.ClassType Class
		{
			get { return GetPropertyValue<ObjectDesigner.Types.ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		[PropertyDefinition]
		[System.ComponentModel.DefaultValue(InvisibleModeEnum.KeepSpace)]
		[System.ComponentModel.Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}
		#endregion


		/// <summary>
		/// The designer asks this for each property name. LoadFromAttribute and
		/// LoadFromDataProvider are never shown at the same time, because the first needs
		/// grid.DataProvider to be null and the second needs it to be non-null.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{           
			var grid = base.GetParent<BaseGridNode>();

			if (propertyName == "LoadFromAttribute")
			{
				// BasedOn is read from the bag passed in rather than from this node, so a value
				// that is still being edited is taken into account.
				var basedon = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
				if (basedon == null || basedon.BasedOn != BasedOnType.Attribute)
					return false;

				return grid != null && grid.DataProvider == null;
			}

			if (propertyName == "LoadFromDataProvider")
				return grid != null && grid.DataProvider != null;

			if (propertyName == "InviteMessage")
				return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;

			return true;
		}

		/// <summary>
		/// Returns true when it supplies a default. Returning false, with value set to null, leaves
		/// the property without a computed default. Unknown names end at the final return false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			if (propertyName == "Readonly")
			{
				// Outside an AttributesNode, Readonly defaults to true only when the grandparent
				// is a grid. For example, a variable under a node whose parent is a BaseGridNode
				// gets true.
				if (!(this.Parent is AttributesNode))
				{
					value = (Parent.Parent != null && Parent.Parent is BaseGridNode);
					return true;
				}

				value = ((AttributesNode)this.Parent).GetDefaultAttributeReadonlyValue();
				return true;
			}

			if (propertyName == "Enabled")
			{
				if (Parent is AttributesNode)
				{
					value = (((AttributesNode)Parent)).GetDefaultAttributeEnabledValue();
					return true;
				}
				value = true;
				return true;
			}

			// Class has a default only when the parent is an AttributesNode and its
			// DefaultAttributeClass is non-null.
			if (propertyName == "Class")
			{
				if (Parent is AttributesNode)
				{						
					value = ((AttributesNode)Parent).DefaultAttributeClass;
				}

				return value != null;
			}

			if (propertyName == "Description")
			{
				// With no BasedOn the description is empty. An attribute supplies its contextual
				// title, and a domain derives text from the name. Any other BasedOn kind gives no
				// default.
				BasedOnReference basedon = properties.GetPropertyValue<BasedOnReference>("BasedOn");
				if (basedon == null)
				{
					value = string.Empty;
					return true;
				}
				else if (basedon.BasedOn == BasedOnType.Attribute)
				{
					Jalnora.Genexus.Common.Objects.Attribute attribute = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, basedon.ObjKey);
					value = attribute.ContextualTitleProperty;
					return true;
				}
				else if (basedon.BasedOn == BasedOnType.Domain)
				{
					// A space is inserted wherever a lowercase letter is followed by an uppercase
					// one. If ToSingular yields "OrderLine", the result is "Order Line". "URLText"
					// stays unchanged, because none of its lowercase letters is followed by an
					// uppercase one.
					value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), @"([a-z])([A-Z])", "$1 $2");
					return true;
				}
				else
				{
					value = null;
					return false;
				}
			}

			if (propertyName == "DescriptionLayout")
			{
				// This looks for an AttributesNode among the ancestors, not only the direct parent
				// as the Readonly, Enabled and Class branches do.
				AttributesNode parent = base.GetParent<AttributesNode>();
				if (parent != null)
				{
					value = parent.DescriptionsLayout;
				}

				return value != null;
			}

			value = null;
			return false;
		}

		/// <summary>
		/// The template must contain a table whose controlName is "FieldDefinitionTable"; otherwise
		/// an SDPanelDesignerException is thrown.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
            XmlNode tableNode =layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (tableNode == null)
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// Importing the node into a new XmlDocument makes a deep copy, so the edits below
			// leave layoutRoot untouched.
			XmlNode updatedTableNode=(XmlNode)new XmlDocument().ImportNode(tableNode, true);

			// Both side texts, the field and the image are handled before UpdateColumnsProperty.
			// That step keeps only the column formats for the cells these steps left in place.
			UpdateSideTextContent(updatedTableNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(updatedTableNode, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(updatedTableNode);
			UpdateDescriptiveImage(updatedTableNode);
			UpdateColumnsProperty(updatedTableNode);

			// The container is renamed last. The inner lookups search by the template's own
			// controlName values, which this call does not touch.
			SDLayoutHelper.SetProperty(updatedTableNode, "controlName", GetControlNameFromId("FieldContainer"));

			return updatedTableNode.OuterXml;
		}

		/// <summary>
		/// columnsStyle must hold at least four ";"-separated formats, in the order image, left
		/// text, field, right text. For example, "10%;20%;50%;20%" with no image anywhere among the
		/// siblings, a LeftText and no RightText becomes "20%;50%".
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			string[] originalWithFormat = tableNode.Attributes["columnsStyle"].Value.Split(';');
			List<string> columnsFormat = new List<string>();

			// The image column is kept whenever any sibling has an image. This matches
			// UpdateDescriptiveImage, which keeps the image cell in that case.
			if (AnySiblingContainsImage())
				columnsFormat.Add(originalWithFormat[0]); //Format of descriptive image

			if (!string.IsNullOrEmpty(LeftText))
				columnsFormat.Add(originalWithFormat[1]); //Format of left text

			columnsFormat.Add(originalWithFormat[2]); //Format of Field Container

			if (!string.IsNullOrEmpty(RightText))
				columnsFormat.Add(originalWithFormat[3]); //Format of right text

			tableNode.Attributes["columnsStyle"].Value = string.Join(";", columnsFormat.ToArray());
		}

		/// <summary>
		/// With an image set, the template's "DescriptiveImage" node is filled in and renamed, and
		/// it must exist. Without one, the image node is removed.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			if (DescriptiveImage != null)
			{
				if (imageNode == null)
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

				SDLayoutHelper.SetProperty(imageNode, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(imageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else if (imageNode != null)
			{
				XmlNode imageContainer = imageNode.ParentNode;
				imageContainer.RemoveChild(imageNode);

				// The now-empty cell is removed only when no sibling has an image.
				// AnySiblingContainsImage also looks at this node, whose DescriptiveImage is null
				// in this branch.
				if (!AnySiblingContainsImage())
					imageContainer.ParentNode.RemoveChild(imageContainer);
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Parent.Children includes this node. Children that do not implement
			// IDescriptiveImageNode are ignored.
			return Parent.Children.Where(delegate(BaseDesignerNode a) { return a is IDescriptiveImageNode; }).Any(delegate(BaseDesignerNode a) { return (a as IDescriptiveImageNode).DescriptiveImage != null; });
		}

		#region Helper Methods
		/// <summary>
		/// Control info properties go into the dictionary first, followed by the field's own
		/// settings. All entries are then written onto the template's data node.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();

			AddControlInfoToProperties(properties);

			// The field is bound by its generated variable name with a leading "&", which replaces
			// the template's "&Variable" placeholder.
			SDLayoutHelper.SetProperty(ref properties, "attribute", "&" + GetVariableNameFromId("Variable"));
			SDLayoutHelper.SetProperty(ref properties, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref properties, "labelCaption", Description);
			SDLayoutHelper.SetProperty(ref properties, "readonly", Readonly);
		
			if (Class != null)
				SDLayoutHelper.SetProperty(ref properties, "class", Class);

			SDLayoutHelper.SetProperty(ref properties, "visible", Visible);
			SDLayoutHelper.SetProperty(ref properties, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref properties, "enabled", Enabled);
			SDLayoutHelper.SetProperty(ref properties, "inviteMessage", GetInviteMessage());

			// The lookup uses the placeholder from the template, and nothing has rewritten that
			// attribute yet.
			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (dataNode == null)
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);

			foreach (var item in properties)
			{
				SDLayoutHelper.SetProperty(dataNode, item.Key, item.Value);
			}
		}

		void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// The ControlInfoNode child is optional; without one, nothing is added.
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null) {
				controlInfoNode.SetControlInfoProperties(props);
            }
		}

		/// <summary>
		/// With text present, the textblock is filled in and renamed, and it must exist. With empty
		/// or null text, the textblock and its enclosing container are both removed. Unlike the
		/// image cell, this does not depend on the siblings.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textblockNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			if (!string.IsNullOrEmpty(content))
			{
				if (textblockNode == null)
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTextblockWithControlNameExists, textblockControlName));

				SDLayoutHelper.SetProperty(textblockNode, "caption", content);
				SDLayoutHelper.SetProperty(textblockNode, "controlName", controlName);
			}
			else if (textblockNode != null)
			{
				XmlNode textblockContainer = textblockNode.ParentNode;
				textblockContainer.RemoveChild(textblockNode);
				textblockContainer.ParentNode.RemoveChild(textblockContainer);
			}
		}

		private string GetInviteMessage()
		{
			// With the InviteMessage layout, the description is shown as the invite text instead
			// of as a label.
			return (DescriptionLayout == DescriptionLayoutEnum.InviteMessage) ? Description : InviteMessage;
		}

		/// <summary>
		/// Both InviteMessage and None give no label, because in the first case the description is
		/// already shown as the invite message. Any layout value not listed here throws an
		/// SDPanelDesignerException.
		/// </summary>
		LabelPositionEnum GetLabelPosition()
		{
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
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
			}
		}
		#endregion
		#region IVariablesGenerator Members
		/// <summary>
		/// Get the variables to add on the parent, in case is a grid
		/// </summary>
		/// <param name="varPart">Variables part of the parent (grid or form)</param>
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
		{
			// Exactly one variable is produced. A Domain base sets DomainBasedOn, and every other
			// base kind is looked up as an Attribute; the "as" cast gives null if the object is
			// not one.
			Variable var = new Variable(varPart);			
			if (BasedOn.BasedOn == BasedOnType.Domain)
				var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			else
				var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			// "Variable" is the VariableDef id, so the declared variable's name follows that
			// attribute's pattern.
			yield return new FormVariable(var, "Variable");		
		}
		#endregion	

        /// <summary>
        /// Returns one assignment line, or an empty string when neither case applies. For example,
        /// a variable named CustomerName based on the attribute CustomerName in a plain grid gives
        /// "&amp;CustomerName = CustomerName". In a data provider grid it gives "&amp;CustomerName
        /// = &amp;" followed by the grid's "DataProviderSdtItem" variable name and ".CustomerName".
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
			StringBuilder initializeGridVar = new StringBuilder();
            if (GridType == GridType_Enum.Grid && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
				initializeGridVar.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("Variable"), new KBObjectReference(BasedOn.ObjKey).GetName(FormDesignerPart.Model)));
            else if (GridType == GridType_Enum.DataProviderGrid && LoadFromDataProvider)
				initializeGridVar.AppendLine(String.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			return initializeGridVar.ToString();
        }

		#region IGridVariableNode Members

        /// <summary>
        /// The interface member forwards to the node's own InternalName.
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
