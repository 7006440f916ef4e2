/*
 * Connects a layout content element to a separately designed layout definition, a web panel whose
 * FormDesignerPart root is a LayoutDefinitionRootNode. The element's data source comes from the
 * enclosing grid when there is one, and otherwise from its own BaseTrn, DataProvider or
 * BasedOnSDT. That source sets the Source of the LayoutVariableNode children, which are matched
 * against the definition's variable slots. To generate web forms and event code, the node loads
 * the layout definition and builds a map from definition event names to this node's event names.
 * It then hands both the map and itself to the definition root.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Jalnora.Architecture.Common.Collections;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Architecture.Common.Services;
    using Jalnora.Common.Collections;
    using Jalnora.Common.Helpers;
    using Jalnora.GXplorer.Common;
    using Jalnora.Genexus.Common;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.Genexus.Common.Parts;
    using Jalnora.Genexus.Common.Parts.SDT;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Services;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.HTML;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.HTML;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.UDM.Nodes;
    using Jalnora.Udm.Framework;
    using Jalnora.Udm.Framework.Conditions;
    using Jalnora.Udm.Framework.Models;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text;

    [NodeDefinition("LayoutContent", false, "LayoutContent", InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
    [ControlDef("InvisibleControlsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Invisible, "{InternalName}_InvisibleControlsSection", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Private, MethodVisibilityType_Enum.NonModifiable, "'ToggleContentView_{InternalName}'", true)]
    [VariableDefAttribute("SDTVariable", VariableVisibilityType_Enum.NonModifiable, "{InternalName}_SDT", true)]
    public partial class LayoutContentNode : BaseDesignerNode, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties, IGridElementContent
    {
        /// <summary>
        /// When the parent is a BaseGridNode, only the grid's inner objects are checked and this
        /// node's own properties are ignored. Checks run in a fixed order, so a grid with both
        /// InnerTrn and InnerDataProvider set yields Transaction. An inner SDT counts as
        /// BusinessComponent when its type is Transaction. When nothing is set, the result falls
        /// back to Transaction.
        /// </summary>
        private Datasource_Enum GetSelectedSourceFromParent()
        {
            if (Parent is BaseGridNode)
            {
                // The preceding is-check means this cast cannot yield null.
                BaseGridNode grid = Parent as BaseGridNode;
                if (grid.InnerTrn != null)
                {
                    return Datasource_Enum.Transaction;
                }
                else if (grid.InnerDataProvider != null)
                {
                    return Datasource_Enum.DataProvider;
                }
                else if (grid.InnerSdt != null && grid.InnerSdt.Type == ObjClass.SDT)
                {
                    return Datasource_Enum.SDT;
                }
                else if (grid.InnerSdt != null && grid.InnerSdt.Type == ObjClass.Transaction)
                {
                    return Datasource_Enum.BusinessComponent;
                }
                else
                {
                    return Datasource_Enum.Transaction;
                }
            }
            else if (BaseTrn != null)
            {
                return Datasource_Enum.Transaction;
            }
            else if (DataProvider != null)
            {
                return Datasource_Enum.DataProvider;
            }
            else if (BasedOnSDT != null && BasedOnSDT.Type == ObjClass.SDT)
            {
                return Datasource_Enum.SDT;
            }
            else if (BasedOnSDT != null && BasedOnSDT.Type == ObjClass.Transaction)
            {
                return Datasource_Enum.BusinessComponent;
            }
            else
            {
                return Datasource_Enum.Transaction;
            }

        }
        /// <summary>
        /// Removes children whose non-empty LayoutSlotName names no LayoutDefinitionVariableNode in
        /// layoutElements. Children with an empty slot name are kept; these are also the only
        /// children CanDeleteChild allows to be deleted.
        /// </summary>
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> invalidVariables = new List<BaseDesignerNode>();
            // The query is lazy and runs again for each Any call below.
            var candidateVariables = layoutElements.Children.Where(v => v is LayoutDefinitionVariableNode).Select(v => v as LayoutDefinitionVariableNode);
            foreach (LayoutVariableNode layoutVariableNode in this.GetChildrenByType<LayoutVariableNode>())
            {
                if (string.IsNullOrEmpty(layoutVariableNode.LayoutSlotName))
                {
                    continue;
                }
                if (!candidateVariables.Any(v => v.InternalName == layoutVariableNode.LayoutSlotName))
                {
                    invalidVariables.Add(layoutVariableNode);
                }
            }
            // Removals are collected during the walk and applied in one call afterwards, so the
            // child collection does not change while it is being walked.
            this.Children.RemoveAll(invalidVariables);
        }
        /// <summary>
        /// Works in two passes. The first adds a LayoutVariableNode for each definition slot whose
        /// InternalName matches no existing child's InternalName, and records the object each new
        /// node ends up based on. The second adds a key variable for each primary-key attribute not
        /// recorded. For example, with pkAtts A and B and a new slot inferred onto A, only B gets
        /// an extra node, and it has SelectedKey set. Existing children are never recorded, so they
        /// do not suppress these key nodes.
        /// </summary>
        private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt)
        {
            List<EntityKey> basedOnObjects = new List<EntityKey>();
            foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (Children.All(v => v.InternalName != varDefinition.InternalName))
                {
                    LayoutVariableNode newVarNode = new LayoutVariableNode(this, this.FormDesignerPart);
                    newVarNode.LayoutSlotName = varDefinition.InternalName;
                    // Source is set before inference and before the Variable check below, which
                    // depends on it.
                    newVarNode.Source = GetLayoutVariableSourceFromDataSource();
                    newVarNode.InferPropertiesFromDatasource(pkAtts, datt, iatt, candidateAttributes, varDefinition);

                    if (newVarNode.BasedOn != null)
                    {
                        basedOnObjects.Add(newVarNode.BasedOn.ObjKey);
                    }
                    if (newVarNode.Source == DynamicLayoutVariableSourceEnum.Variable)
                    {
                        if (newVarNode.IsBasedOnAttribute())
                        {
                            // A variable-sourced node based on an attribute takes that attribute's
                            // name from the model as its candidate name; any other
                            // variable-sourced node uses its slot name.
                            newVarNode.CandidateInternalName = new KBObjectReference(newVarNode.AttributeBasedOn()).GetName(this.Model);
                        }
                        else
                        {
                            newVarNode.CandidateInternalName = newVarNode.LayoutSlotName;
                        }
                    }
                    AddNewChild(newVarNode);
                }
            }
            // Each primary-key attribute's BasedOn is dereferenced, so it must be non-null.
            // Objects are compared by EntityKey.Key.
            foreach (AbstractAttribute attribute in pkAtts.Where(v => basedOnObjects.All(b => b.Key != v.BasedOn.ObjKey.Key)))
            {
                LayoutVariableNode newVarNode = new LayoutVariableNode(this, this.FormDesignerPart);
                newVarNode.Source = GetLayoutVariableSourceFromDataSource();
                newVarNode.BasedOn = attribute.BasedOn;
                newVarNode.Attribute = new KBObjectReference(attribute.BasedOn.ObjKey);
                newVarNode.SelectedKey = true;

                // Unlike the first pass, a node that is not based on an attribute gets no fallback
                // candidate name here.
                if (newVarNode.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    if (newVarNode.IsBasedOnAttribute())
                    {
                        newVarNode.CandidateInternalName = new KBObjectReference(newVarNode.AttributeBasedOn()).GetName(this.Model);
                    }
                }

                AddNewChild(newVarNode);
            }
        }
        /// <summary>
        /// Method used to set the correct value for LayoutNodeVariables' source contained in this node.
        /// If the parent has an AD and this Layout is based in a SDT, each variable must be based
        /// in the attributes contained by that SDT.
        /// </summary>
        private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
        {
            DynamicLayoutVariableSourceEnum source = DefaultSource;
            switch (GetSelectedSourceFromParent())
            {
                case Datasource_Enum.DataProvider:
                case Datasource_Enum.CollectionDataProvider:
                    // Parent has a DataProvider
                    source = DynamicLayoutVariableSourceEnum.Variable;
                    break;
                case Datasource_Enum.SDT:
                case Datasource_Enum.BusinessComponent:
                    // Parent has a Sdt
                    source = DynamicLayoutVariableSourceEnum.SDT;
                    break;
                case Datasource_Enum.Transaction:
                // Transaction, and any value not listed, leaves DefaultSource in place.
                default:
                    break;
            }
            return source;
        }

        /// <summary>
        /// Delegates to the detail form, so a content node outside a grid uses the detail layout.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            return GetDetailAbstractWebForm(webFormPart);
        }

        public string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            // Resolves DynamicLayout to a KB object in this part's model. That object must be a
            // WebPanel whose designer root is a LayoutDefinitionRootNode, otherwise the casts
            // throw InvalidCastException.
            var layoutDefinition = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
            string sdtIdentifierName = null;
            var methodMap = GetMethodNameTransformationMap(layoutDefinition);
            // The grid is dereferenced without a null check, so this method requires a
            // BaseGridNode parent.
            BaseGridNode grid = Parent as BaseGridNode;
            // The SDT identifier is passed only for SDT grids; for other grid types it stays null.
            if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                sdtIdentifierName = grid.SDTIdentifierName;
            }
            var showContextMenus = grid.ShouldIncludeContextMenus;
            // The definition renders the grid form using this node and the root WebFormNode of
            // this node's own form.
            return layoutDefinition.GetGridAbstractWebForm(this, this.FormDesignerPart.RootElement as WebFormNode, orders, conditions, maxRows, sdtIdentifierName, showContextMenus, methodMap);
        }

        internal string GetDetailAbstractWebForm(WebFormPart webFormPart)
        {
            var layoutDefinition = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
            var methodMap = GetMethodNameTransformationMap(layoutDefinition);
            return layoutDefinition.GetDetailAbstractWebForm(methodMap, this, this.FormDesignerPart.RootElement as WebFormNode);
        }

        [BaseDesignerNodeMethodImplementer("SwitchToGridView")]
        public string GenerateSwitchGridViewCode()
        {
            // Returns null, meaning no code, when there is no ICollectionView ancestor or that
            // ancestor disallows switching views.
            ICollectionView parent = GetParentOfType<ICollectionView>(this);
            if (parent == null || !parent.AllowContentViewSwitch)
            {
                return null;
            }
            var code = new StringBuilder();
            // The generated code is written into the builder using this method's fully qualified
            // name and the views the parent offers.
            this.AddSwitchGridViewCode(this.FullyQualifiedMethodName, parent.GetAvailableContentViewOptions(), code);
            return code.ToString();
        }

        /// <summary>
        /// Keys are event names as they appear in the layout definition, and values are the names
        /// used on this form. Under a grid, a definition method whose InternalId is also defined on
        /// the grid maps to the grid's event name. Each dynamic method maps the definition event
        /// node's "Event" name to this node's event name for the same id. Dictionary.Add throws
        /// ArgumentException if two entries produce the same key.
        /// </summary>
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
        {
            var methodMap = new Dictionary<string, string>();

            //Agregar metodos standard del grid
            if (Parent is BaseGridNode)
            {
                var gridMethods = Parent.GetMethodDefinitionDictionary();
                var layoutMethods = layoutDefinitionRootNode.GetMethodDefinitionDictionary().Values;

                foreach (MethodDefAttribute layoutAttr in layoutMethods)
                {
                    if (gridMethods.ContainsKey(layoutAttr.InternalId))
                    {
                        methodMap.Add(layoutDefinitionRootNode.GetEventNameFromId(layoutAttr.InternalId), Parent.GetEventNameFromId(layoutAttr.InternalId));
                    }
                }
            }

            // Metodos dinámicos
            var dynamicMethods = GetDynamicMethods();
            foreach (var method in dynamicMethods)
            {
                // The result is not null-checked, so every dynamic method id must exist in the
                // layout definition.
                LayoutDefinitionEventNode layoutDefinitionEventNode = layoutDefinitionRootNode.GetLayoutDefinitionEventNode(method.InternalId);
                methodMap.Add(layoutDefinitionEventNode.GetEventNameFromId("Event"), this.GetEventNameFromId(method.InternalId));
            }

            return methodMap;
        }
        /// <summary>
        /// LayoutVariableNode is the only child type this node reports as supported.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            return new List<Type>() { typeof(LayoutVariableNode) };
        }

        /// <summary>
        /// Returns an empty collection when no layout UI elements are found. Otherwise the maps
        /// from GUIDs to real control and variable names are filled for this node first. That lets
        /// each event's generation name pattern refer to the actual names on this form.
        /// </summary>
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> methods = new BaseCollection<MethodDefAttribute>();
            LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();
            if (layoutElements != null)
            {
                LayoutDefinitionRootNode layoutDefinitionRoot = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
                //Map that relates GUIDs and real control names. 
                Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
                Dictionary<string, string> varNameMap = new Dictionary<string, string>();
                Dictionary<string, string> auxVarNameMap = new Dictionary<string, string>();
                layoutDefinitionRoot.GetControlsAndVariablesTransformationMap(this, controlNameMap, varNameMap, auxVarNameMap);

                foreach (LayoutDefinitionEventNode layoutEventChild in layoutDefinitionRoot.GetLayoutDefinitionEventNodes())
                {
                    // Events flagged IncludeOnlyIfGridElementsAreSelectable are kept only when the
                    // parent grid includes row selection. Short-circuiting means the parent cast
                    // is evaluated only for flagged events.
                    if (!layoutEventChild.IncludeOnlyIfGridElementsAreSelectable || (Parent as BaseGridNode).ShouldIncludeRowSelection())
                    {
                        MethodDefAttribute method = new MethodDefAttribute(layoutEventChild.MethodName, layoutEventChild.MethodType, layoutEventChild.MethodVisibilityTypeEnum, layoutEventChild.GetFinalGenerationEventNamePattern(controlNameMap, varNameMap, auxVarNameMap), false);
                        methods.Add(method);
                    }
                }
            }
            return methods;
        }

        public override string GetMethod(MethodDefAttribute method)
        {
            // ExtensionInfo must hold the layout's internal event id as a string; any other type
            // makes this cast throw.
            string internalEventId = (string)method.ExtensionInfo;
            LayoutDefinitionRootNode layoutDefinitionRoot = (LayoutDefinitionRootNode)GetLayoutDefinitionUIElements().FormDesignerPart.RootElement;
            LayoutDefinitionEventNode layoutEventChild = (LayoutDefinitionEventNode)layoutDefinitionRoot.GetLayoutDefinitionEvent(internalEventId);
            return layoutDefinitionRoot.GetFinalMethodSource(layoutEventChild.EventNode, this);
        }

        /// <summary>
        /// Same resolution as GetMethod, but looks up the event directly by id instead of through a
        /// MethodDefAttribute.
        /// </summary>
        public string GetStandardMethodSource(string eventId)
        {
            var layoutDefinition = (LayoutDefinitionRootNode)GetLayoutDefinitionUIElements().FormDesignerPart.RootElement;
            var eventNode = layoutDefinition.GetEventNode(eventId);
            return layoutDefinition.GetFinalMethodSource(eventNode, this);
        }

        /// <summary>
        /// Returns null for every method.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returns false for every method.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// Adds one non-modifiable variable per auxiliary variable of the layout. The doubled
        /// braces keep a literal placeholder, so an auxiliary variable named Count gets the pattern
        /// "{InternalName}_Count".
        /// </summary>
        public IEnumerable<VariableDefAttribute> GetDynamicVariables()
        {
            Collection<VariableDefAttribute> variables = new Collection<VariableDefAttribute>();
            LayoutDefinitionRootNode layoutDefinition = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
            foreach (Variable aux in layoutDefinition.GetAuxiliarVariables())
            {
                variables.Add(new VariableDefAttribute(aux.Name, VariableVisibilityType_Enum.NonModifiable, $"{{InternalName}}_{aux.Name}", false));
            }
            return variables;
        }

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Yields exactly one variable, named from the SDTVariable definition and typed by
            // BasedOnSDT.
            yield return new FormVariable(GetSDTVariableName(), BasedOnSDT, false);
        }

        public bool CanDeleteChild(BaseDesignerNode child)
        {
            // Only layout variables without a slot name can be deleted. Slot-bound variables come
            // from the layout definition.
            return child is LayoutVariableNode && string.IsNullOrEmpty(((LayoutVariableNode)child).LayoutSlotName);
        }

        internal string GetSDTVariableName()
        {
            // Resolves the name declared by the class-level SDTVariable definition, whose pattern
            // is "{InternalName}_SDT".
            return this.GetVariableNameFromId("SDTVariable");
        }
    }
}
