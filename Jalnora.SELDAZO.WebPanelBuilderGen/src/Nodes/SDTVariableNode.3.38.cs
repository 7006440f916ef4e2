/*
 * Defines part of a designer node for a variable bound to a field of an SDT. It finds which SDT
 * the node belongs to by walking up its parent nodes, and it appends generated statements for
 * visibility and contextual help to a caller's StringBuilder. The form is chosen by the generator
 * type of the nearest WebFormNode ancestor, which defaults to ASP when there is none. Control-type
 * checks read a child ControlInfoNode first. Without one, they read the attribute or domain that
 * the bound SDT item refers to.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;

using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;

using Artech.Architecture.Common.Objects;

using Jalnora.SELDAZO.Common;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The "Variable" and "ContextHelpImage" keys declared here are the ones this file passes to
	// GetControlName. Each name pattern embeds {InternalName}.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, InternalNameDescription="Name", CaptionProperties="SDT:Field")]
	[ControlDef("ContextHelpImage", ControlType_Enum.FormControl, ControlVisibilityType_Enum.HiddenOnDesigner, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.FormControl, ControlVisibilityType_Enum.HiddenOnDesigner, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.FormControl, ControlVisibilityType_Enum.HiddenOnDesigner, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.FormControl, ControlVisibilityType_Enum.HiddenOnDesigner, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.FormControl, ControlVisibilityType_Enum.HiddenOnDesigner, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.FormControl, ControlVisibilityType_Enum.HiddenOnDesigner, "{InternalName}_var_RightText", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.HiddenOnDesigner, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.HiddenOnDesigner, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.HiddenOnDesigner, "GridKey_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.FormControl, ControlVisibilityType_Enum.HiddenOnDesigner, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.FormControl, ControlVisibilityType_Enum.HiddenOnDesigner, "{InternalName}_var_LeftText", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.HiddenOnDesigner, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.FormControl, ControlVisibilityType_Enum.HiddenOnDesigner, "SDTVar_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		#region Public methods
		/// <summary>
		/// Returns the SDT referenced by objref.
		/// When the reference is null or is not a SDT, null is returned.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			// Starting from null lets a null reference fall through to the cast below and return
			// null without a lookup.
			KBObject kbobject = null;
			if (objref != null)
				kbobject = objref.GetObject(this.KnowledgeBase);

			return (kbobject as SDT);
		}

		// Starts the search at the parent, so the node itself is never inspected. With no parent
		// it throws, using Field in the message.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetVariableSDT()
		{
			BaseDesignerNode baseDesignerNode = (BaseDesignerNode)(base.ParentNode);
			if (baseDesignerNode == null)
			{
				throw new WebPanelDesignerException(string.Format(DesignerMessages.Webpanel_CanNotGetSDT, Field));
			}

			return GetVariableSDT(baseDesignerNode);
		}

		// Recursive walk up the tree. The first grid, attributes node or layout content node that
		// carries an SDT ends the walk. A node of any other type ends it with an empty string, and
		// so does a null from the `as` casts, because `null is T` is false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
			{
				BaseGridNode baseGridNode = (BaseGridNode)baseDesignerNode;

				// A grid that is not an SDT grid does not own the SDT, so the search continues
				// above it.
				if (baseGridNode.IsSDTGrid)
					return baseGridNode.SDT;

				return GetVariableSDT(baseGridNode.ParentNode as BaseDesignerNode);
			}
			else if (baseDesignerNode is AttributesNode)
			{
				AttributesNode attrNode = (AttributesNode)baseDesignerNode;

				// The attributes node's own AttSdt is used only when it has no level. When a level
				// is set, the owning SDT is looked up higher in the tree.
				if (string.IsNullOrWhiteSpace(attrNode.LevelSdt))
					return attrNode.AttSdt;

				return GetVariableSDT(baseDesignerNode.ParentNode as BaseDesignerNode);
			}
			else if (baseDesignerNode is LayoutContentNode)
			{
				LayoutContentNode layoutContentNode = baseDesignerNode as LayoutContentNode;

				if (layoutContentNode.SdtRef != null)
					return layoutContentNode.ContainerSDT;

				return GetVariableSDT(baseDesignerNode.ParentNode as BaseDesignerNode);
			}

			return string.Empty;
		}

        // Finds the SDT reference and level that apply to node. A GridColumnsNode parent means the
        // grid sits two levels up. An AttributesNode parent uses its own AttrSdtRef if set;
        // otherwise it uses a grid above a FreeStyleSectionNode, or a LayoutContentNode's
        // reference. Any other parent, or an attributes parent matching none of these cases, moves
        // the search one level higher.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
			if (node.ParentNode == null)
			{
				// The tree root was reached without finding an SDT, so the caller gets a null
				// reference and an empty level.
				levelSDT = string.Empty;
				return null;
			}
			else if (node.ParentNode is GridColumnsNode)
			{
				BaseGridNode gridNode = node.ParentNode.ParentNode as BaseGridNode;
				levelSDT = gridNode.LevelSDT;
				return gridNode.SdtRef;
			}
			else if (node.ParentNode is AttributesNode)
            {
                AttributesNode attrNode = node.ParentNode as AttributesNode;
                if (attrNode.AttrSdtRef != null)
                {
                    levelSDT = attrNode.LevelSdt;
                    return attrNode.AttrSdtRef;
                }
                else if (node.ParentNode.ParentNode is FreeStyleSectionNode)
                {
                    BaseGridNode gridNode = node.ParentNode.ParentNode.ParentNode as BaseGridNode;
                    levelSDT = gridNode.LevelSDT;
                    return gridNode.SdtRef;
                }
                else if (node.ParentNode.ParentNode is LayoutContentNode)
                {
                    LayoutContentNode layoutContentNode = node.ParentNode.ParentNode as LayoutContentNode;
                    if (layoutContentNode.SdtRef != null)
                    {
                        // A layout content node's SDT reference carries no level, unlike the grid
                        // references.
                        levelSDT = string.Empty;
                        return layoutContentNode.SdtRef;
                    }

                    BaseGridNode gridNode = node.ParentNode.ParentNode.ParentNode as BaseGridNode;
                    levelSDT = gridNode.LevelSDT;
                    return gridNode.SdtRef;
                }
            }

            return GetParentSDTAndLevel(node.ParentNode as BaseDesignerNode, out levelSDT);
        }

        // grid_type and gridNode are not used; only contextual help is emitted at load time.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            AppendContextualHelpLoadEventInitializationCode(sb);
        }

        // Emits code only when help text is set and the form's generator is Abstract. An ASP form,
        // including the fallback when no WebFormNode exists, gets nothing here.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
            if (!string.IsNullOrWhiteSpace(ContextualHelpValue))
            {
				WebFormGenerators_Enum language = ((WebFormNode)base.FirstParentNodeOfBaseType(typeof(WebFormNode)))?.GetWebFormGeneratorType() ?? WebFormGenerators_Enum.ASP;

				if (language.Equals(WebFormGenerators_Enum.Abstract))
				{
					AppendContextHelpUserControlLoadCode(sb);
				}
			}
		}
        #endregion

        // Visibility statements are appended before contextual help, into the same builder.
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
		}

		// Emits code only for an invisible variable, and not when the parent is a grid columns
		// node. ASP forms hide the table container, unless the variable is a free-style one. Every
		// other case hides the variable control itself.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			if (!Visible)
			{
				if (base.ParentNode is GridColumnsNode)
					return;

				WebFormGenerators_Enum language = ((WebFormNode)base.FirstParentNodeOfBaseType(typeof(WebFormNode)))?.GetWebFormGeneratorType() ?? WebFormGenerators_Enum.ASP;

				if (language.Equals(WebFormGenerators_Enum.ASP) && !FreeStyleVariableHelper.IsFreeStyleVariable(this))
				{
					sb.Append(GetTableContainerControlName() + ".Visible = False");
				}
				else
				{
					sb.Append(GetControlName("Variable") + ".Visible = False");
				}
			}
		}

		// When this is true, the Abstract help code comes from AppendLoadEventInitializationCode
		// rather than from AppendContextualHelpInitializationCode.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ContextHelpIsInitializedInLoadEvent()
		{
			return base.IsInsideParentType<GridColumnsNode>()
				|| base.IsInsideParentType<FreeStyleSectionNode>();
		}

		// Invisible variables, and variables with blank help text, get nothing. ASP emits either a
		// grid column title or an image tooltip. Abstract emits the user-control list code unless
		// the variable is inside grid columns or a free-style section. Other generator types emit
		// nothing.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			if (!string.IsNullOrWhiteSpace(ContextualHelpValue))
			{
				if (Visible)
				{
					WebFormGenerators_Enum language = ((WebFormNode)base.FirstParentNodeOfBaseType(typeof(WebFormNode)))?.GetWebFormGeneratorType() ?? WebFormGenerators_Enum.ASP;

					if (language.Equals(WebFormGenerators_Enum.ASP))
					{
						if (base.ParentNode is GridColumnsNode)
						{
							sb.Append(GetControlName("Variable") + ".TitleFormat = 3");
							// TitleFormat 3 makes the column title render as HTML. The help text
							// is encoded with LanviRaEncodeForHtmlAttribute because it is
							// placed inside a title attribute.
							sb.Append(GetControlName("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + Description + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
						}
						else
						{
							// Outside a grid column, the help text becomes the tooltip of the
							// separate context help image control.
							sb.Append(GetControlName("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
						}
					}
					else if (!ContextHelpIsInitializedInLoadEvent())
					{
						if (language.Equals(WebFormGenerators_Enum.Abstract))
						{
							AppendContextHelpUserControlLoadCode(sb);
						}
					}
				}
			}
		}

		// Builds one list item per call: it is created, attached to this variable's control by its
		// InternalName, given the help HTML and added to the form's list. The item and list
		// variable names come from the WebFormNode, so every node appends to the same list
		// variable.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			WebFormNode webFormNode = FirstParentNodeOfBaseType(typeof(WebFormNode)) as WebFormNode;
			string contextualHelpControlsListItemName = webFormNode.GetVariableName("ContextualHelpControlsListItem");

			sb.Append("&" + contextualHelpControlsListItemName + " = new SELDAZOControlsList.ControlsListItem()");
			sb.Append("&" + contextualHelpControlsListItemName + ".AttachedControl = " + GetControlName("Variable") + ".InternalName");

			// Combos, images, data selectors that show descriptions, and tables get the "up"
			// position; other controls leave Position unset.
			if (IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.Table))
			{
				sb.Append("&" + contextualHelpControlsListItemName + ".Position = \"up\"");
			}

            sb.Append("&" + contextualHelpControlsListItemName + ".Html = " + ContextualHelpValue);
			string contextualHelpControlsListName = webFormNode.GetVariableName("ContextualHelpControlsList");
			sb.Append("&" + contextualHelpControlsListName + ".Add(&" + contextualHelpControlsListItemName + ")");
        }

        // True for Combo and Image controls. A DataSelector counts only when its input type is
        // descriptions. Every other control type gives false.
        internal bool IsDynamicControlInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (IsControlInfo(LanviRaControlType_Enum.Combo))
                {
                    return true;
                }
                else if (IsControlInfo(LanviRaControlType_Enum.Image))
                {
                    return true;
                }
                else if (IsControlInfo(LanviRaControlType_Enum.DataSelector))
                {
                    var controlInfoNode = GetChildByType<ControlInfoNode>();
					if (controlInfoNode == null)
					{
						// With no ControlInfoNode, the SDT item named by FieldSpecifier is looked
						// up. Its attribute's raw InputType property is compared with 1.
						var sdtItem = (SDTItem)GetSDTFromReference(SDT).GetItem(FieldSpecifier);
						return this.KnowledgeBase.GetObject(sdtItem.AttrRef).GetPropertyValue<int>("InputType") == 1;
					}
					return controlInfoNode.InputType == ATT.InputType_Enum.Descriptions;
                }
                return false;
            }
        }

        // A child ControlInfoNode takes precedence. Otherwise the SDT item's attribute or domain
        // supplies ControlType, compared as an int with the enum value. The result is false when
        // the item has no AttrRef or refers to another kind of object.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsControlInfo(LanviRaControlType_Enum controlType)
        {
            var controlInfoNode = base.GetChildByType<ControlInfoNode>();
            if (controlInfoNode == null)
            {
                SDTItem item = (SDTItem)GetSDTFromReference(this.SDT).GetItem(FieldSpecifier);
                if (item.AttrRef != null)
                {
                    KBObject attrObject = this.KnowledgeBase.GetObject(item.AttrRef);
                    // Attribute and Domain are tested separately, and each reads its "ControlType"
                    // property by name.
                    if (attrObject is Jalnora.Genexus.Common.Objects.Attribute)
                    {
                        return ((Jalnora.Genexus.Common.Objects.Attribute)attrObject).GetPropertyValue<int>("ControlType") == (int)controlType;
                    }
                    else if (attrObject is Domain)
                    {
                        return ((Domain)attrObject).GetPropertyValue<int>("ControlType") == (int)controlType;
                    }
                }
            }
            else
            {
                return controlInfoNode.Type == controlType;
            }
            return false;
        }
	}
}
