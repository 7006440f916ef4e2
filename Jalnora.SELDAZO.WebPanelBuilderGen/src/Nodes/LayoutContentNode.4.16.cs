/*
 * Represents a designer node that points at a dynamic layout object and feeds web-form generation.
 * It offers layout commands that depend on whether the parent is a grid. It returns fixed
 * generator values: no master page, an empty method list and only the SDT variable. Its main work
 * is building the parameter list. That list starts from layout-specific references, then prunes
 * entries that child variable, action and textblock nodes override, then adds the variables the
 * layout still needs. It also keeps an append-only list of internal controls and clears child slot
 * selections when a linked node is deleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.WinForms;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Dialogs;
using Artech.Genexus.Common;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons),
    InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Auto_API, "{InternalName}_SDT", true)]
    [ControlDef("InvisibleControlsSection", ControlType_Enum.SectionBaseControl, ControlVisibilityType_Enum.Auto_API, "{InternalName}_InvisibleControlsSection", true)]
    internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
    {
        string IAbstractWebFormGenerator.ControllerClass => controllerClass;

        /// <summary>
        /// The generated form never uses a master page, so MasterPage below is empty to match.
        /// </summary>
        bool IAbstractWebFormGenerator.UseMasterPage => false;

        string IAbstractWebFormGenerator.MasterPage => string.Empty;

        Jalnora.SELDAZO.ObjectDesigner.Generator.WebForm.IPageD IAbstractWebFormGenerator.WebFormDesign => webformDesign;

        /// <summary>
        /// Each read builds a new PanelForm, so callers never share an instance.
        /// </summary>
        PanelForm IAbstractWebFormGenerator.WebFormFacets => new PanelForm();

        /// <summary>
        /// The node contributes no dynamic methods; an empty array is returned on every read.
        /// </summary>
        ControlDef[] IDynamicMethodsGenerator.Methods => new ControlDef[] { };


        /// <summary>
        /// The getter returns the default reference when Definition is null, but the setter writes
        /// through Definition without a check, so setting requires Definition to exist.
        /// </summary>
        public KBObjectReference DynamicLayout
        {
            get
            {
                if (Definition == null) return default(KBObjectReference);

                return Definition.Layout;
            }
            set { Definition.Layout = value; }
        }
        /// <summary>
        /// For any property id, pushes the current layout up to the grandparent when that
        /// grandparent is a LayoutDefinitionNode.
        /// </summary>
        public override void OnPropertyChanged(int propertyId)
        {
            LayoutDefinitionNode def = Parent.Parent as LayoutDefinitionNode;
            if (def != null)
            {
                // When the definition is driven by an expression and has no fixed layout, the
                // layout is left alone so the expression is not replaced.
                if (def.Layout == null && def.LayoutExpression != null)
                    return;

                def.Layout = DynamicLayout;
            }
        }
        protected override void OnChildInserted(BaseDesignerNode child)
        {
            base.OnChildInserted(child);
        }
        /// <summary>
        /// Under a grid only the change-layout command type is offered; anywhere else only the
        /// open-layout type is offered.
        /// </summary>
        IEnumerable<System.Type> IGetCommands.Commands
        {
            get
            {
                LayoutContentNode dg = this;
                if (dg.Parent is BaseGridNode)
                    yield return typeof(CommandChangeLayout);
                else
                    yield return typeof(CommandOpenLayout);
            }
        }
        /// <summary>
        /// The opposite pattern from Commands: outside a grid both change and open instances are
        /// returned, while inside a grid only open is returned.
        /// </summary>
        IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> IGetCommands.SpecificCommands
        {
            get
            {
                LayoutContentNode dg = this;
                if (!(dg.Parent is BaseGridNode))
                    yield return new CommandChangeLayout();
                yield return new CommandOpenLayout();
            }
        }
        #region IDynamicVariablesGenerator

        ParmInfo[] IDynamicVariablesGenerator.GetReferencedVariables(TransactionInfo transactionInfo, out bool referencedInCondition)
        {
            // This method never reports a reference inside a condition.
            referencedInCondition = false;
            List<ParmInfo> parms = new List<ParmInfo>();

            // When the layout-specific helper finds references, it has already filled parms, and
            // that list is returned without the pruning below.
            bool refsInLayoutSpecific = ReferenceUtils.GetGeneratedVariablesInDynamicLayoutSpecific(this, transactionInfo, parms);

            if (refsInLayoutSpecific)
                return parms.ToArray();

            // With no fixed layout, both the expression case and the plain case return whatever
            // the helper placed in parms.
            if (Layout == null)
            {
                if (LayoutExpression != null)
                    return parms.ToArray();

                return parms.ToArray();
            }

            // Layout is never null here; both the expression case and the no-layout case have
            // already returned.
            KBObject obj = KBObject.Get(Layout.KBVersion, Layout.EntityKey);
            // If the layout object cannot be found in the knowledge base, parms is returned as the
            // helper left it.
            if (obj != null)
            {
                // These content variables serve only for name matching below; they are never added
                // to parms here, so removing one only affects an equal entry the helper already
                // added.
                ParmInfo[] dynParms = new LayoutDataProvider(obj, transactionInfo).GetContentVariables();

                // Loop through all the designer variable definitions in the DV
                foreach (LayoutVariableNode lv in GetDescendantsOfType<LayoutVariableNode>())
                {
                    // If variable is not attribute
                    if (lv.Attribute != null && lv.Attribute.EntityKey.Type != Genexus.Common.ObjClass.Attribute)
                        continue;

                    // If variable based on variable, remove it from parms.
                    if (lv.Source == DynamicLayoutVariableSourceEnum.Variable)
                    {
                        // A variable-sourced slot names its backing variable through the
                        // "Variable" property; that name is used to find and drop the matching
                        // transaction parameter.
                        string id = lv.GetVariableNameFromId("Variable");

                        if (!String.IsNullOrEmpty(id))
                        {
                            ParmInfo parm = transactionInfo.TransactionDefinition.Parms.GetParmFromValue(id);

                            parms.Remove(parm);
                        }
                    }

                    // Loop through all the parms defined in the KBDoc
                    foreach (ParmInfo dynParm in dynParms)
                    {
                        // Get variable name defined in the developer menu
                        string layoutContentVariableName = lv.LayoutSlotName;

                        // Get variable name defined in the KBDoc
                        string dynVariableName = dynParm.VariableName;

                        // Both names must be non-empty. A slot name equal to a layout variable
                        // name means the slot overrides it, so that layout variable leaves the
                        // list.
                        if ((!string.IsNullOrEmpty(dynVariableName)) && (!string.IsNullOrEmpty(layoutContentVariableName)))
                        {
                            // Find an overriden variable.
                            // Exclude from the parms those which were overriden.
                            if (layoutContentVariableName == dynVariableName)
                                parms.Remove(dynParm);
                        }
                    }
                }

                // Loop through all the designer actions in the DV
                foreach (BaseDesignerNode layoutNode in GetDescendantsOfType<BaseDesignerNode>())
                {
                    // Get control name from layout
                    if (layoutNode is DynamicLayoutActionNode)
                    {
                        // Get control name from layout
                        string layoutActionControl = (layoutNode as DynamicLayoutActionNode).LayoutSlotName;
                        // This direct cast assumes every action node's parent is a
                        // LayoutDefinitionActionNode; any other parent throws
                        // InvalidCastException.
                        string actionDefinition = ((LayoutDefinitionActionNode)layoutNode.Parent).ActionValue;

                        // Example: slot "Btn1" with action value "Confirm" differ, so every parm
                        // whose Variable is "Confirm" is removed. Actions and textblocks match on
                        // Variable, while the variable loop below matches on VariableName.
                        if (layoutActionControl != actionDefinition)
                            parms.RemoveAll(v => v.Variable == actionDefinition);
                    }

                    // Get control name from layout (Add)
                    if (layoutNode is TextBlockNode)
                    {
                        // Get control name from layout
                        string layoutContentControl = (layoutNode as TextBlockNode).LayoutSlotName;
                        // Same rule as actions, but the parent must be a
                        // LayoutDefinitionTextblockNode and its Txt is compared.
                        string actionDefinition = ((LayoutDefinitionTextblockNode)layoutNode.Parent).Txt;

                        if (layoutContentControl != actionDefinition)
                            parms.RemoveAll(v => v.Variable == actionDefinition);
                    }
                }
                // Loop through all the designer variable definitions in the DV
                foreach (BaseDesignerNode tv in GetDescendantsOfType<BaseDesignerNode>())
                {
                    // If node is a Dynamic Variable
                    if (tv is LayoutVariableNode)
                    {
                        // Get variable name from layout
                        string layoutVar = (tv as LayoutVariableNode).LayoutSlotName;
                        // The parent must be a LayoutDefinitionVariableNode. When the slot name
                        // differs from the parent's internal name, parms with that VariableName
                        // are dropped.
                        string varDefinition = ((LayoutDefinitionVariableNode)tv.Parent).InternalName;

                        if (layoutVar != varDefinition)
                            parms.RemoveAll(v => v.VariableName == varDefinition);
                    }
                }
                // Each variable the layout needs is appended as a parm named by its dictionary
                // key. No duplicate check is made, so a name already present stays twice.
                Dictionary<string, AbstractAttribute> layoutVariables = GetAllLayoutVariablesNeeded();

                foreach (KeyValuePair<string, AbstractAttribute> variable in layoutVariables)
                    parms.Add(new ParmInfo(variable.Value, transactionInfo.TransactionDefinition, layoutVariables.Keys.ToString(), variable.Key));

                // These are the attribute keys already bound by variable nodes, used to avoid
                // adding their base attributes again.
                List<EntityKey> usedAttsKeys = GetDescendantsOfType<LayoutVariableNode>().Where(lv => lv.Attribute != null).Select(lv => lv.Attribute.EntityKey).ToList();

                // The filter lets through variables with no base or with a base no variable node
                // uses. Of these, only non-domain ones with a base add a parm for that base.
                // Null-based ones pass the filter but are skipped by the check.
                foreach (AbstractAttribute att in layoutVariables.Values.Where(att => att.BasedOn == null || !usedAttsKeys.Contains(att.BasedOn.ObjKey)))
                {
                    if (!att.IsDomain && att.BasedOn != null)
                        parms.Add(new ParmInfo(att.BasedOn, transactionInfo.TransactionDefinition, layoutVariables.Keys.ToString(), att.BasedOn.Name));
                }
            }
            return parms.ToArray();
        }
        #endregion
        /// <summary>
        /// Only the SDT variable is declared for generation.
        /// </summary>
        public VariableDef[] GetVariables()
        {
            return new VariableDef[] { SDTVariable };
        }

        #region Internals
        /// <summary>
        /// Append-only list with no duplicate check. GetInternalControls returns a copied array, so
        /// changes to the result do not affect the node.
        /// </summary>
        private List<ControlInfo> internalControls = new List<ControlInfo>();
        public ControlInfo[] GetInternalControls()
        {
            return internalControls.ToArray();
        }

        public void InsertInternalControl(ControlInfo control)
        {
            internalControls.Add(control);
        }
        #endregion

        /// <summary>
        /// Always visible, and hidden from the property grid by Browsable(false).
        /// </summary>
        [Browsable(false)]
        public bool IsVisible
        {
            get
            {
                return true;
            }
        }


        void INodeGetDefaultValue.GetPropertyDefaultValue(ref Jalnora.SELDAZO.ObjectDesigner.ObjectDescriptor.PropertyDescriptor pd)
        {
            // Only the DynamicLayout property on an Actual-lineage node suppresses the set-default
            // event; every other property keeps its normal default handling.
            if (pd.Id == PropertyId.DynamicLayout && this.Lineage == NodeLineage.Actual && pd.Equals(PropertyId.DynamicLayout))
            {
                pd.AvoidSetDefaultEvent = true;
            }
        }

        /// <summary>
        /// Clears slot selections that point at the deleted node. Example: deleting "Btn1" finds
        /// the action definition whose ActionValue is "Btn1", say named "Slot2". Then it finds the
        /// action slot whose LayoutSlotName is "Slot2" and resets its selected action to an empty
        /// string.
        /// </summary>
        void ICanDeleteChildNode.PerformDeleteChildNode(BaseDesignerNode lastSelectedNode)
        {
            LayoutDefinitionActionNode contentPageActionsNode = DesignerChildNodes.GetDesignerChild<LayoutDefinitionActionNode>(x => x.ActionValue == lastSelectedNode.InternalName);
            if (contentPageActionsNode != null)
            {
                DynamicLayoutActionNode dynamicLayoutActions = DesignerChildNodes.GetDesignerChild<DynamicLayoutActionNode>(x => x.LayoutSlotName.Equals((contentPageActionsNode as BaseDesignerNode).InternalName));
                if (dynamicLayoutActions != null)
                    dynamicLayoutActions.SelectedActionValue = "";
            }
            // Same two-step lookup for textblocks: the definition is matched by Txt, then the slot
            // by the definition's internal name, and its selected textblock is cleared.
            LayoutDefinitionTextblockNode contentPageTextblockNode = DesignerChildNodes.GetDesignerChild<LayoutDefinitionTextblockNode>(x => x.Txt == lastSelectedNode.InternalName);
            if (contentPageTextblockNode != null)
            {
                TextBlockNode dynamicLayoutTextBlock = DesignerChildNodes.GetDesignerChild<TextBlockNode>(x => x.LayoutSlotName.Equals((contentPageTextblockNode as BaseDesignerNode).InternalName));
                if (dynamicLayoutTextBlock != null)
                    dynamicLayoutTextBlock.SelectedTextBlockValue = "";
            }
        }
    }
}
