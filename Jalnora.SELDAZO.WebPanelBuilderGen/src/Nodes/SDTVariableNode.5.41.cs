/*
 * Represents an SDT-typed variable placed in a web panel layout. Most properties read and write
 * named values on the node's layout item or on the web panel settings proxy. Many getters return
 * null, false or a fixed default when the web settings say a property does not apply. Placement,
 * deletion and property changes ask the enclosing `parts` node to refresh its SDT variables, which
 * keeps nested SDT nodes in step. The node also resolves its SDT item by matching InternalName
 * against the SDT level's children, derives its Type from a matching part, and yields extra form
 * variables during generation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Entities;
using Artech.Udm.Framework;

using DomainType = Artech.Genexus.Common.Objects.Domain;
using SDTItem = Artech.Genexus.Common.Parts.SDT.SDTItem;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Model;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.WebPanel;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.VarsGenerationBehaviors;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Properties.ATT;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef and VariableDefAttribute entries declare controls and variables whose
	// generated names come from the "{InternalName}" placeholder. GenerateVars tags its
	// FormVariable objects with the same keys, such as "GridKeySDT" or "RowSelectionVariable", so
	// those keys must stay in sync.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
					 InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("ContextHelpImage", ControlType_Enum.VariableControl, ControlVisibilityType_Enum.ControlDefined, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.VariableControl, ControlVisibilityType_Enum.ControlDefined, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.VariableControl, ControlVisibilityType_Enum.ControlDefined, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.VariableControl, ControlVisibilityType_Enum.ControlDefined, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.VariableControl, ControlVisibilityType_Enum.ControlDefined, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.VariableControl, ControlVisibilityType_Enum.ControlDefined, "{InternalName}_var_RightText", true)]
	[VariableDefAttribute("IsVisibleSDTVariable", VariableVisibilityType_Enum.ControlDefined, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.ControlDefined, "S_{InternalName}", true)]
	[VariableDefAttribute("GridKeySDT", VariableVisibilityType_Enum.ControlDefined, "GridKey_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.VariableControl, ControlVisibilityType_Enum.ControlDefined, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.VariableControl, ControlVisibilityType_Enum.ControlDefined, "{InternalName}_var_LeftText", true)]
	[VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.ControlDefined, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.VariableControl, ControlVisibilityType_Enum.ControlDefined, "SDTVar_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, 
									INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// The value is kept in the web panel settings under "SDT.TemplateFile", not on the layout
		// item. The getter returns null when the editor decides the template should be hidden for
		// this layout item, but the setter still writes.
		[DXCategory(DXCategoryAttribute.Action.SelectedActions, "Data")]
		[DXDisplayName("Template", "File to use as a template when generating the SDT variable.")]
		[DXEditor(typeof(TemplateFileNameEditor))]
		[DXAttributeRequiredLevel(AttributeRequiredLevel_Enum.ApplicationOptional)]
		public virtual string TemplateFile
		{
			get
			{
				if (TemplateFileNameEditor.TemplateFileShouldBeHidden(LayoutItem))
					return null;

				return WPSettingsProxy.GetPropertyValue<string>("SDT.TemplateFile");
			}
			set
			{
				WPSettingsProxy.SetPropertyValue("SDT.TemplateFile", value);
			}
		}

		[DXCategory(DXCategoryAttribute.Action.Appearance, "Picture")]
		[DXDisplayName("Image Background Color", "For background images in ContextHelp")]
		[DXEditor(typeof(TransparencyColorEditor))]
		public virtual string BackgroundColor
		{
			get
			{
				// Only a named control whose input type is Image exposes a background color. For
				// any other control the getter yields null, while the setter still stores
				// "Picture.BgColor".
				if (ControlInfo != null && ControlInfo.HasControlName && ControlInfo.InputType == InputType_Enum.Image)
					return GetTransparencyColorNameFromProperty("Picture.BgColor");
				return null;
			}
			set
			{
				SetColorProperty("Picture.BgColor", value);
			}
		}

		[DefaultValue(NotSetBooleanValueTypes.NotSet),
		DXCategory(DXCategoryAttribute.Action.Appearance, "Visibility"),
		DXDisplayName("Is Visible?", "When True, the code required to conditionally hide the variable at runtime will be generated."),
		DXEditor(typeof(NotSetBooleanValueTypesEditor))]
		[DXAttributeRequiredLevel(AttributeRequiredLevel_Enum.ApplicationOptional)]
		public virtual NotSetBooleanValueTypes IsVisible
		{
			get
			{
				// There are three cases. When the web settings show the Visible property, the
				// stored value is returned. Otherwise a node that is not self-visible reports
				// False, and any other node reports NotSet.
				if (Web.ShowVisible())
					return GetNotSetBooleanValueTypeFromProperty("Visible");
				if (!IsSelfVisible())
					return NotSetBooleanValueTypes.False;
				return NotSetBooleanValueTypes.NotSet;
			}
			set
			{
				SetBooleanProperty("Visible", value);
				// The null check skips the refresh while there is no enclosing parts node.
				// UpdateSDTsVariables itself also does nothing when parts is the direct parent.
				if (parts != null)
					UpdateSDTsVariables();
			}
		}

		[DXCategory(DXCategoryAttribute.Action.Behavior,DXCategoryAttribute.HelpersCategoryName),
		DXDisplayName("RTSelector Label","Text to be displayed near the RTSelector.")]
		[DXAttributeRequiredLevel(AttributeRequiredLevel_Enum.ApplicationOptional)]
		public string RTSelectorLabelText
		{
			get { return LayoutItem.GetPropertyValue<string>("RTSelector.LabelText"); }
			set { LayoutItem.SetPropertyValue("RTSelector.LabelText", value); }
		}

		[DXCategory(DXCategoryAttribute.Action.Behavior, DXCategoryAttribute.HelpersCategoryName),
		DXDisplayName("Show Left text?", "Text to be displayed in the Definition tab to the left of the variable."),
		DXAttribute(Id = "e713066f-a571-4e71-8de8-2eb049e3e246", Description = "Show Left text?", Name = "ShowLeftText")]
		[DXAttributeCollectionAttribute(new string[] { "HelpersShowText" }, CollectionWith.Any)]
		[DXIgnoreDefault()]
		[DefaultValue(false)]
		[DXAttributeRequiredLevel(AttributeRequiredLevel_Enum.ApplicationOptional)]
		public bool ShowLeftTextProperty
		{
			get
			{
				// The stored "HelpersShowText" flag only counts when the helper allows left text
				// for this node. Otherwise false is reported, whatever is stored.
				if (!WebFormHelper.ShowLeftText(this))
					return false;

				return LayoutItem.GetPropertyValue<bool>("HelpersShowText");
			}
			set
			{
				LayoutItem.SetPropertyValue("HelpersShowText", value);
				// For parm-rule variables the flag is mirrored as a string under
				// "ParmRuleShowLeftText", so both keys are written on every set.
				if (IsParmRule)
					LayoutItem.SetPropertyValue("ParmRuleShowLeftText", value.ToString());
			}
		}

		[DXCategory(DXCategoryAttribute.Action.Behavior, DXCategoryAttribute.HelpersCategoryName),
		DXDisplayName("Left text tooltip", "Tooltip shown on text to the left"),
		DXAttributeRequiredLevel(AttributeRequiredLevel_Enum.ApplicationOptional)]
		public string LeftTextTooltip
		{
			get { return LayoutItem.GetPropertyValue<string>("HelpersLeftTextTooltip"); }
			set { LayoutItem.SetPropertyValue("HelpersLeftTextTooltip", value); }
		}

		[DXCategory(DXCategoryAttribute.Action.Behavior, DXCategoryAttribute.HelpersCategoryName),
		DXDisplayName("Right text tooltip", "Tooltip shown on text to the right"),
		DXAttributeRequiredLevel(AttributeRequiredLevel_Enum.ApplicationOptional)]
		public string RightTextTooltip
		{
			get { return LayoutItem.GetPropertyValue<string>("HelpersRightTextTooltip"); }
			set { LayoutItem.SetPropertyValue("HelpersRightTextTooltip", value); }
		}

		[DXCategory(DXCategoryAttribute.Action.Behavior, DXCategoryAttribute.HelpersCategoryName),
		DXDisplayName("TextBlock tooltip", "Tooltip shown on the TextBlock"),
		DXAttributeRequiredLevel(AttributeRequiredLevel_Enum.ApplicationOptional)]
		public string VarNameTextBlockTooltip
		{
			get { return LayoutItem.GetPropertyValue<string>("VarNameTextBlockTooltip"); }
			set { LayoutItem.SetPropertyValue("VarNameTextBlockTooltip", value); }
		}

		[DXDisplayName("Required Level", "Indicates wether this variable is required or not at generator level."),
		DXCategory(DXCategoryAttribute.Action.Behavior, DXCategoryAttribute.HelpersCategoryName),
		DXAttributeRequiredLevel(AttributeRequiredLevel_Enum.ApplicationOptional)]
		public VarRequiredLevel RequiredLevel
		{
			get
			{
				// Required level applies only when the web settings generate required checks.
				// Otherwise reads give DoesNotApply and writes are dropped, so a value set while
				// the checks are off is not kept. When nothing is stored, defaultRequiredLevel is
				// returned.
				if (Web.IsRequiredGeneratedWeb())
					return LayoutItem.GetPropertyValueOrDefault<VarRequiredLevel>("RequiredLevel", defaultRequiredLevel);
				return VarRequiredLevel.DoesNotApply;
			}
			set
			{
				if (Web.IsRequiredGeneratedWeb())
					LayoutItem.SetPropertyValue<VarRequiredLevel>("RequiredLevel", value);
			}
		}

		[DXDisplayName("Required Symbol Text", "String which will be used between brackets on the variable's symbol to indicate it's a required variable."),
		DXCategory(DXCategoryAttribute.Action.Behavior, DXCategoryAttribute.HelpersCategoryName),
		ArrayPropertyName("{0} Variable"),
		DXAttributeRequiredLevel(AttributeRequiredLevel_Enum.ApplicationOptional)]
		public string RequiredSymbolText
		{
			get { return LayoutItem.GetPropertyValue<string>("RequiredSymbolText"); }
			set { LayoutItem.SetPropertyValue("RequiredSymbolText", value); }
		}

		[DXCategory(DXCategoryAttribute.Action.Behavior, DXCategoryAttribute.HelpersCategoryName),
		DXDisplayName("Required Symbol Theme Class", "Optional group of names separated by space which will be inserted as a class attribute inside the <SPAN class=\"{0}\"> replacing the generator's default ..."),
		ArrayCaption(new string[] { "RequiredSymbol" }),
		ArrayPropertyName("{0} Variable"),
		ThemeClassProperty("Edit")]
		[DXAttributeRequiredLevel(AttributeRequiredLevel_Enum.ApplicationOptional)]
		public string RequiredSymbolTheme
		{
			get
			{
				// All of these must hold: a named control, the required symbol shown, a required
				// level other than DoesNotApply, and a control type rendered as text. In any other
				// case the getter returns null, although set still stores the class.
				if (ControlInfo != null && ControlInfo.HasControlName && ShowRequired() && (RequiredLevel != VarRequiredLevel.DoesNotApply) && WebFormHelper.ShouldGenerateTextAsText(ControlInfo.ControlType))
					return LayoutItem.GetPropertyValue<string>("RequiredSymbolThemeClass");
				return null;
			}
			set { LayoutItem.SetPropertyValue("RequiredSymbolThemeClass", value); }
		}

		protected bool ShowRequired()
		{
			// True under the designer generator, or when the transaction settings ask for the
			// required symbol.
			return FormGenerator == WebFormGenerators_Enum.WebPanelDesigner || Web.Transactions.ShowRequiredSymbol;
		}

		[DXDisplayName("Description applet display mode", "Indicates how the description will be shown.")]
		[DXCategory(DXCategoryAttribute.Action.Behavior, DXCategoryAttribute.HelpersCategoryName)]
		[DXAttributeRequiredLevel(AttributeRequiredLevel_Enum.ApplicationOptional)]
		public DescriptionAppletDisplayModeType DescriptionAppletDisplayMode
		{
			// When nothing is stored, Label is returned.
			get { return LayoutItem.GetPropertyValueOrDefault<DescriptionAppletDisplayModeType>("DescriptionAppletDisplayMode", DescriptionAppletDisplayModeType.Label); }
			set
			{
				// Writing Disabled clears "EnableDescriptionApplet" and any other mode sets it,
				// which keeps the two keys consistent. The mode itself is then stored in every
				// case.
				if (DescriptionAppletDisplayModeType.Disabled == value)
				{
					LayoutItem.SetPropertyValue("EnableDescriptionApplet", false);
				}
				else
				{
					LayoutItem.SetPropertyValue("EnableDescriptionApplet", true);
				}
				LayoutItem.SetPropertyValue("DescriptionAppletDisplayMode", value);
			}
		}

		[DXCategory(DXCategoryAttribute.Action.Behavior, DXCategoryAttribute.HelpersCategoryName),
		DXDisplayName("Condition", "Condition to be met, in order for the variable to be shown, when using corresponding properties or themes (applied by the class names defined in the properties), in a table, group, cell or tab.")]
		[DXAttributeRequiredLevel(AttributeRequiredLevel_Enum.ApplicationOptional)]
		public string Condition
		{
			get
			{
				if (Web.ShowConditionalStyles())
					return GetStringProperty("Conditional.Condition");
				return null;
			}
			set
			{
				// The condition is always stored. ConditionalClasses is recomputed only when
				// conditional styles are shown: Empty when the condition, PropertyClass and
				// ThemeClass are all empty, Available otherwise. For example, clearing the
				// condition while ThemeClass is "x" still leaves Available.
				SetStringProperty("Conditional.Condition", value);
				if (Web.ShowConditionalStyles())
				{
					if (string.IsNullOrEmpty(value) && string.IsNullOrEmpty(PropertyClass) && string.IsNullOrEmpty(ThemeClass))
						ConditionalClasses = AvailableConditionalClassesBasedOnCondition.Empty;
					else
						ConditionalClasses = AvailableConditionalClassesBasedOnCondition.Available;
				}
			}
		}

		[DXCategory(DXCategoryAttribute.Action.Behavior,DXCategoryAttribute.HelpersCategoryName),
		DXDisplayName("Filter order","Order in which filters should be generated relative to other defined filters:"),
		DXAttributeRequiredLevel(AttributeRequiredLevel_Enum.ApplicationOptional)]
		public Filters_Enum FilterOrder
		{
			// An unset filter order reads as DoNotFilter.
			get { return LayoutItem.GetPropertyValueOrDefault<Filters_Enum>("FilterOrder", Filters_Enum.DoNotFilter); }
			set { LayoutItem.SetPropertyValue("FilterOrder", value); }
		}

		[DXCategory(DXCategoryAttribute.Action.Behavior,DXCategoryAttribute.HelpersCategoryName),
		DXDisplayName("Information column order","Order in which columns with variable information should be generated relative to other defined columns:"),
		DXAttributeRequiredLevel(AttributeRequiredLevel_Enum.ApplicationOptional)]
		public int VarInfoColumnsOrder
		{
			// An unset column order reads as 0.
			get { return LayoutItem.GetPropertyValueOrDefault("VarInfoColumnsOrder", 0); }
			set { LayoutItem.SetPropertyValue("VarInfoColumnsOrder", value); }
		}

		[DXCategory(DXCategoryAttribute.Action.Data)]
		[DXAttributeRequiredLevel(AttributeRequiredLevel_Enum.ApplicationOptional)]
		public string ModifyVariableTagRule
		{
			get { return LayoutItem.GetPropertyValue<string>("ModifyVariableTagRule"); }
			set { LayoutItem.SetPropertyValue("ModifyVariableTagRule", value); }
		}

		#region Node & Node Resolver & Relations

		public override string VisibleNodeResolverMethod
		{
			get
			{
				// Both resolver properties return a resource message string rather than the name
				// of a resolver method.
				return LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented;
			}
		}

		public override string DefaultNodeResolverMethod
		{
			get
			{
				return LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented;
			}
		}

		#endregion

		#region Responses to Changes

		// On reparenting, the SDT variable node above the old parent and the one above this node
		// now both refresh their SDT variables, so each side reflects the move. The settings are
		// then updated once.
		public override void OnParentChange(BaseDesignerNode oldParent)
		{
			base.OnParentChange(oldParent);

			// A null oldParent means the node had no previous position, so only the new side is
			// refreshed.
			if (oldParent != null)
			{
				SDTVariableNode oldParentSDTNode = oldParent.GetParent<SDTVariableNode>();
				if (oldParentSDTNode != null)
					oldParentSDTNode.UpdateSDTsVariables();
			}

			SDTVariableNode sdtVariableParent = GetParent<SDTVariableNode>();
			if (sdtVariableParent != null)
				sdtVariableParent.UpdateSDTsVariables();

			WPSettingsProxy.UpdateSettings();
		}

		public override void BeforeDeleteNode()
		{
			base.BeforeDeleteNode();

			SDTVariableNode parentGridSDT = GetParent<SDTVariableNode>();
			// The refresh is skipped when the parent SDT node is itself being deleted.
			if ((parentGridSDT != null) && !parentGridSDT.IsBeingDeleted())
				parentGridSDT.UpdateSDTsVariables();
			WPSettingsProxy.UpdateSettings();
		}

		#endregion

		#region Parts

		public override void OnPropertyChanged(string propertyName)
		{
			base.OnPropertyChanged(propertyName);

			// Only designed nodes trigger a refresh, and only when parts is an ancestor or the
			// direct parent of this node.
			if (DesignedNode && parts != null && (parts.IsAncestorOf(this) || (parts == this.Parent)))
				UpdateSDTsVariables();
		}

		public static KBObjectPart GetPartThatMatchesSDTItemKey(WebPanel webPanel, EntityKey sdtItemKey, KBObjectPart preferredPart)
		{
			// preferredPart must be an SDTStructurePart, because it is cast before its root is
			// searched. When that root holds a part matching the key, preferredPart is returned
			// directly. Null comes back when nothing matches.
			if ((preferredPart != null) && (((SDTStructurePart)preferredPart).Root.GetPartThatMatchesSDTItemKey(sdtItemKey) != null))
				return preferredPart;

			foreach (ExternalObjectPart part in webPanel.Parts.Get<ExternalObjectPart>())
			{
				if (((SDTStructurePart)preferredPart).Root.GetPartThatMatchesSDTItemKey(sdtItemKey) != null)
					return preferredPart;
			}
			return null;
		}

		public EntityKey GetSDTItemKey()
		{
			// Picks the SDT item of the first child of the SDT level whose name equals
			// InternalName, ignoring case. The result is null when there is no SDT level or no
			// child matches.
			if (SDTLevel != null)
		    	return SDTLevel.ChildrenForSDTItemNameGeneration.Where(item => IsSDTItemEqual(item.SdtItem)).Select(item => item.SdtItem).FirstOrDefault();
			else
				return null;
		}

		public bool IsSDTItemEqual(EntityKey sdtItemKey)
		{
		    // The comparison is ordinal and ignores case, so InternalName "Amount" matches an item
		    // named "AMOUNT". sdtItemKey must not be null.
		    return InternalName.Equals(sdtItemKey.Name, StringComparison.OrdinalIgnoreCase);
		}

		public string GetSDTName()
		{
			// Type is resolved lazily and kept in Type. When it is unset and a parts node exists,
			// the item key is found and the matching part is located with parts as the preferred
			// part. That part's object is then asked for the value item.
			if (Type == null && parts != null)
			{
				EntityKey sdtItemKey = GetSDTItemKey();
				if (sdtItemKey != null)
				{
					KBObjectPart part = GetPartThatMatchesSDTItemKey((WebPanel)Model, sdtItemKey, parts);
					if (part != null)
						Type = ((ISDItemRef)part.KBObject).GetValueItem(sdtItemKey);
				}
			}

			if (Type != null)
				return CommonHelpers.GetFullName(Type);
			// If Type is still unresolved, the not-defined resource message is returned instead of
			// a name.
			return LanviRa.Resources.Messages.SDTItemIsNotDefined;
		}

		public bool IsSDTCollection()
		{
			// Reports false when the node has no SDT level.
			return SDTLevel != null ? SDTLevel.IsCollection : false;
		}

		public int GetSDTLevel()
		{
			int level = 0;
			ISDTLevelNode parentSDTLevel = WebPanelDataProvider.GetSDTParent(this);
			if (parentSDTLevel != null)
				level = ((BaseDesignerNode)parentSDTLevel).Children.ToList().IndexOf(this);
			else
				level = 0; 
				
			return level;
		}

		public void UpdateSDTsVariables()
		{
			// Delegates to the enclosing parts node. It does nothing when there is no parts node
			// or when parts is this node's direct parent.
			if (parts != null && parts != Parent)
				parts.UpdateSDTsVariables();
		}

		#endregion

		#region Own properties

		public string FullyQualifiedName
		{
			get
			{
				if (hasCachedFullyQualifiedName)
						return cachedFullyQualifiedName;

				string variableName = this.InternalName;
				// The parent's qualified name is prefixed only when the parent is an ISDTNode that
				// itself has a parent. For example, parent "Order" and InternalName "Line" give
				// "Order.Line", while a node without such a parent yields just InternalName.
				var node = this.Parent as ISDTNode;
				if (node != null && node.Parent != null)
					variableName = node.FullyQualifiedName + "." + variableName;

				cachedFullyQualifiedName = variableName;
				hasCachedFullyQualifiedName = false;
				return variableName;
			}
		}

		public bool Visible
		{
			// Passes true as the second argument to DefaultBehavior.IsVisible.
			get { return DefaultBehavior.IsVisible(this,true); }
		}

		public bool ShowDescription
		{
			get
			{
				var layoutItem = (LayoutItemNode)LayoutItem;
				// For a form view with a master page, the master page's first layout is checked
				// instead of this node's own layout item.
				if (layoutItem.ViewType == LayoutViewType.Form && layoutItem.MasterPage != null)
					layoutItem = (LayoutItemNode)layoutItem.MasterPage.GetFirstLayout();
				// In grid view, the node that is the grid's description column shows no
				// description. Otherwise a description is shown whenever ControlInfo exists.
				if (layoutItem.ViewType == LayoutViewType.Grid && GetGridDescriptionColumn() == this)
					return false;
				return ControlInfo != null;
			}
		}		

		internal bool NeedShowGridKey
		{
			get
			{
				// A grid key needs a whole chain of conditions: an SDT level, a visible grid with
				// grid settings shown, and this node's name equal to the grid's LevelGridSDT. The
				// binding must not be explicitly False and the add-grid-key setting must be true.
				// The SDT part and SDT item must also resolve.
				if (SDTLevel != null && GridVisible && ShowGridSettings)
				{
					bool exactLevel = InternalName == this.GetParent<BaseGridNode>().LevelGridSDT;
					if (exactLevel)
					{
						BooleanValues binding = LayoutItem.GetPropertyValue<BooleanValues>("USING.Properties.Binding");
						if (binding == BooleanValues.False)
							return false;
						if (ValueByDefaultIsTrue(WebPanelGenConsts.AddGridKeyAttribute))
						{
							SDTStructurePart sdtDefinitionPart = GetSDTPart() as SDTStructurePart;
							if (sdtDefinitionPart != null)
							{
								SDTItem sdtItem = (SDTItem)KBObject.Get(Node.Model, SDTLevel.SdtItem);
								if (sdtItem != null)
								{
									SDTItem basedOnSdt = (SDTItem)KBObject.Get(Node.Model, sdtItem.BasedOn.ObjKey);
									// Walks the BasedOn chain of the SDT item. The first item
									// along it that has a transaction returns true, and the walk
									// ends when a lookup yields null.
									while ((basedOnSdt != null))
									{
										if (basedOnSdt.GetTransaction() != null)
											return true;
										else
											basedOnSdt = (SDTItem)KBObject.Get(Node.Model, basedOnSdt.BasedOn.ObjKey);
									}

									Level levelInDisplay = GetLevelInDisplay();
									bool isExternalObject = (levelInDisplay is ExternalObjectLevel);
									// A GUID-domain type in an external object level gets no grid
									// key.
									if (isExternalObject && Type != null && Type is DomainType && ((DomainType)Type).Type == eDBType.GUID)
										return false;

									// Otherwise the result is true in either of two cases. One is
									// a non-collection item whose structure has any security keys.
									// The other is any shared key between the structure's security
									// keys and those of the level's items.
									if ((!sdtItem.IsCollection && sdtDefinitionPart.GetSecurityKeysInStructure().Length > 0) || 
										sdtDefinitionPart.GetSecurityKeysInStructure().Intersect(SDTLevel.GetSecurityKeysForItems()).Any())
										return true;
								}
							}
						}
					}
				}
				return false;
			}
		}

		internal ISDTNode Node
		{
			// Views the same object as ISDTNode. As the `as` cast gives, the result is null if the
			// runtime type does not implement that interface.
			get { return this as ISDTNode; }
		}

		#region IVariablesGenerator Members

		IEnumerable<FormVariable> IVariablesGenerator.GenerateVars()
		{
			// This is an iterator, so each condition is evaluated only as enumeration reaches it.
			// Up to four variables are yielded, each keyed by a name declared in the class
			// attributes.
			if (Visible && NeedsIsVisibleVariable())
			{
				Variable variableIsVisibleSDTVariable = new Variable(varParts);
				// The visibility flag is a Boolean variable.
				DefineVariableType(variableIsVisibleSDTVariable, eDBType.Boolean);
				yield return new FormVariable(variableIsVisibleSDTVariable, "IsVisibleSDTVariable");
			}

			if (SelectedKey && NeedShowGridKey)
			{
				Variable gridKey = new Variable(varParts);
				// The grid key takes its type from the SDT item, like the row selection and
				// selection summary variables below.
				DefineVariableBasedOnSDTITem(gridKey);
				yield return new FormVariable(gridKey, "GridKeySDT");
			}

			if (GenerateRowSelectionVariable)
			{
				Variable rowSelectionVariable = new Variable(varParts);
				DefineVariableBasedOnSDTITem(rowSelectionVariable);
				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}

			// gridNode is null when the node is not inside a grid, and then no selection summary
			// variable is produced.
			var gridNode = this.GetParent<BaseGridNode>();
			if (gridNode != null && GridShowsSelectionSummary(gridNode, this))
			{
				Variable selectionSummaryVariable = new Variable(varParts);
				DefineVariableBasedOnSDTITem(selectionSummaryVariable);
				yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
			}
		}

		#endregion

		public bool UsingConditionalStyles
		{
			get
			{
				return IsConditionalStyleAvailable;
			}
		}

		public AvailableConditionalClassesBasedOnCondition ConditionalClasses
		{
			get
			{
				// When conditional styles are not available, reads give Available and writes are
				// dropped.
				if (UsingConditionalStyles)
					return LayoutItem.GetPropertyValue<AvailableConditionalClassesBasedOnCondition>("Conditional.UseCondition");
				return AvailableConditionalClassesBasedOnCondition.Available;
			}
			set
			{
				if (UsingConditionalStyles)
					LayoutItem.SetPropertyValue("Conditional.UseCondition", value);
			}
		}

		#region INodeIsVisibleProperty implementation

		public bool IsVisibleProperty
		{
			get
			{
				bool visible = IsVisNodeDependent();
				return (visible);
			}
		}

		bool IsVisNodeDependent()
		{
			SDTVariableNode parentSDT = Parent as SDTVariableNode;
			bool sdtVarIsInside = parentSDT != null;
			// Only nested nodes, whose parent is an SDTVariableNode, use and fill the cached
			// result. A top-level node recomputes on every call.
			if (sdtVarIsInside && cachedVisNodeDependent.Value != null)
				return cachedVisNodeDependent.Value;

			var result = false;
			// When the visible property is shown, web generation gives true only outside a grid
			// SDT, and any other device gives true. When it is not shown, the result is false.
			if (Web.ShowVisibleProperty())
			{
				GetForDeviceType wfGenFor = Web.GetForWhatDevice;
				switch (wfGenFor)
				{
					case GetForDeviceType.GeneratePropertyForWeb:
						result = !IsInAGridSDT;
						break;
					default:
						result =  true;
						break;
				}
			}

			if (sdtVarIsInside)
				cachedVisNodeDependent.Value = result;

			return result;
		}

		#endregion

		public GetForDeviceType GetForWhatDevice
		{
			get { return Web.GetForWhatDevice; }
		}

		#endregion

		#region Settings

		public WebPanelGenerationType GenerationType
		{
			get { return WPSettingsProxy.GetGenerationType(); }
		}

		#region INodeGetDefaultValue


		public string GetDefaultValue()
		{
			// Returns "0" only under the builder generator, with a selected key and the
			// work-with-for-web transaction type. In any other case it returns null.
			if (FormGenerator == WebFormGenerators_Enum.WebPanelBuilder && SelectedKey)
				if (Web.TransactionType == TransactionType_Enum.Work_With_for_Web)
					return "0";
			return null;
		}

		#endregion

		#endregion

		public IEnumerable<string> GetAvailableConditionalColumnClasses()
		{
			// Union removes duplicates, so a class found on both the left and the right text
			// appears once.
			return CommonHelpers.GetLeftTextClasses(this).Union(
					CommonHelpers.GetRightTextClasses(this));
		}
	}
}
