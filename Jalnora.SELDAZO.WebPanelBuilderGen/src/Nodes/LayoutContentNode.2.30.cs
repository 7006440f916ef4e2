/*
 * Links a dynamic layout definition to the grid node that is this node's parent, and generates the
 * matching parts of a web panel. UpdateVariableContents creates child variable nodes from the
 * layout's variable slots and from the primary key attributes. The web form, method and variable
 * generators each resolve the DynamicLayout object in the current model and read the root of its
 * form designer part as a LayoutDefinitionRootNode. They then transform its templates using names
 * that this node and its parent grid produce. Grid settings, such as SDT reference, row selection
 * and actions, come from the parent through BaseGridNode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Extensions;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutContent",
        false,
        "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false, CaptionProperties = "DynamicLayout",
        ManagesChildrenSet = true)]
    [ControlDef("InvisibleControlsSection", ControlType_Enum.PlaceHolder,
                ControlVisibilityType_Enum.Private, "{InternalName}_InvisibleControlsSection", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
    internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IVariablesGenerator, INodeIsVisibleProperty, ILayoutContent, IDynamicVariablesGenerator, IMethodsGenerator, IDynamicMethodsGenerator, IAbstractWebFormGenerator, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
    {
        #region Variables related methods
        /// <summary>
        /// Runs in two passes over the children. The first pass fills each layout variable slot
        /// that has no node yet. The second pass adds a node for each primary key attribute that no
        /// child references yet. Running it again adds nothing for slots or keys that are already
        /// covered.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements,
            List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt)
        {
            List<EntityKey> addedAttributesByContent = new List<EntityKey>();

            foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                //Only if there isn't a variable related with this variable definition
                if (Children.All(c => !(c is LayoutVariableNode && (c as LayoutVariableNode).LayoutSlotName == varDefinition.InternalName)))
                {
                    LayoutVariableNode var = new LayoutVariableNode(this, FormDesignerPart);
                    var.LayoutSlotName = varDefinition.InternalName;

                    // The datasource type chosen on the parent decides how the new variable is
                    // fed. See GetLayoutVariableSourceFromDataSource for the mapping.
                    DynamicLayoutVariableSourceEnum defaultSourceValue = GetLayoutVariableSourceFromDataSource();
                    var.Source = defaultSourceValue;
                    
                    // The primary keys, the other attributes and the candidate list are passed
                    // along with the slot definition, so the node fills in its own properties,
                    // including BasedOn.
                    var.InferPropertiesFromDatasource(pkAtts, datt, iatt, candidateAttributes, varDefinition);

                    if (var.BasedOn != null)
                        addedAttributesByContent.Add(var.BasedOn.ObjKey);

                    this.AddNewChild(var);
                }
            }

            //add new attributes candidates
            foreach (AbstractAttribute pk in pkAtts.Where(pk => !this.GetChildrenByType<LayoutVariableNode>().Where(lv => lv.Attribute != null).Select(lv => lv.Attribute.Key).Contains(pk.BasedOn.ObjKey)))
            {
                LayoutVariableNode var = new LayoutVariableNode(this, FormDesignerPart);
                var.Source = GetLayoutVariableSourceFromDataSource();
                var.BasedOn = pk.BasedOn;
                var.Attribute = new KBObjectReference(pk.BasedOn.ObjKey);
                // Marking the node as a selected key makes CanDeleteChild refuse to delete it.
                // GetContentNodes also skips children that report themselves as selected keys.
                var.SelectedKey = true;
                this.AddNewChild(var);
            }
        }
        #endregion

        #region Private methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
        {
            // DefaultSource stays the result for Command and for any datasource type that has no
            // case below.
            DynamicLayoutVariableSourceEnum varSource = DefaultSource;
            Datasource_Enum dataSourceType = GetSelectedSourceFromParent();

            ///Algorithm is
            ///- Get selected datasource type from parent structure
            ///- Depending on Datasource type, get layout variable source
            switch (dataSourceType)
            {
                case Datasource_Enum.Command:
                    varSource = DefaultSource;
                    break;
                case Datasource_Enum.Structure:
                    varSource = DynamicLayoutVariableSourceEnum.Variable;
                    break;
                case Datasource_Enum.PopUp:
                    varSource = DynamicLayoutVariableSourceEnum.Variable;
                    break;
                case Datasource_Enum.SDT:
                    varSource = DynamicLayoutVariableSourceEnum.SDT;
                    break;
            }
            return varSource;
        }
        #endregion

        #region ILayoutContent Members
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // The grid variant takes orders, conditions and a row limit. This overload builds the
            // detail form only.
            return GetDetailAbstractWebForm(webFormPart);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            // The layout root is found through the DynamicLayout object in this node's model, not
            // through this node's own form designer part, which holds the generated web form.
            LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
            string tableName = null;
            BaseGridNode gridNode = (this.Parent as BaseGridNode);
            // The table name is passed only for SDT grids. Other grid types send null to the
            // layout root.
            if (gridNode.GetGridType() == BaseGridNode.GridType_Enum.SDTGrid)
            {
                tableName = gridNode.GetSDTReference();
            }
            bool hasRowSelection = gridNode.HasRowSelection();

            Dictionary<string, string> transformationMap = GetMethodNameTransformationMap(layoutRootNode);

            // The layout root builds the text from this node, the panel's root WebFormNode, the
            // grid query settings and the map of renamed events.
            return layoutRootNode.GetGridAbstractWebForm(this, this.FormDesignerPart.RootElement as WebFormNode, orders, conditions, maxRows, tableName, hasRowSelection, transformationMap);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetDetailAbstractWebForm(WebFormPart webFormPart)
        {
            LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
            Dictionary<string, string> transformationMap = GetMethodNameTransformationMap(layoutRootNode);

            return layoutRootNode.GetDetailAbstractWebForm(transformationMap, this, this.FormDesignerPart.RootElement as WebFormNode);
        }

        /// <summary>
        /// Builds a map from each event name in the layout definition to the event name it takes in
        /// the generated panel. First, when the parent is a grid, each layout method that the
        /// parent also defines (matched by InternalId) is mapped to the parent's event name. Then
        /// each dynamic method's layout event is mapped to this node's event name. Dictionary.Add
        /// throws ArgumentException if both steps produce the same key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
        {
            Dictionary<string, string> methodTransformationMap = new Dictionary<string, string>() {};

            if (this.Parent is BaseGridNode)
            {
                IDictionary<string, MethodDefAttribute> parentMethods = this.Parent.GetMethodDefinitionDictionary();
                foreach (MethodDefAttribute layoutMethod in layoutRootNode.GetMethodDefinitionDictionary().Values)
                {
                    if (parentMethods.ContainsKey(layoutMethod.InternalId))
                        methodTransformationMap.Add(layoutRootNode.GetEventNameFromId(layoutMethod.InternalId), this.Parent.GetEventNameFromId(layoutMethod.InternalId));
                }
            }

            foreach (MethodDefAttribute dynamicMethod in GetDynamicMethods())
            {
                LayoutDefinitionEventNode eventNode = layoutRootNode.GetLayoutDefinitionEventNode(dynamicMethod.InternalId);
                // Each layout event node names its own event under the id "Event". This node names
                // the same method by the method's InternalId.
                methodTransformationMap.Add(eventNode.GetEventNameFromId("Event"), this.GetEventNameFromId(dynamicMethod.InternalId));
            }

            return methodTransformationMap;
        }
        #endregion
        #region IGetCommands
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // AddCommands is always offered first. The iterator is lazy, so the layout lookup
            // below happens only when the caller asks for a second command.
            yield return this.GetCommand(Commands.DesignerNodeCommandsEnum.AddCommands);

            LayoutDefinitionUIElementsNode generatedElements = this.GetLayoutDefinitionUIElements();
            // AddGrid is offered only while the layout's UI elements contain no
            // LayoutDefinitionGridNode.
            if (! generatedElements.GetChildrenByType<LayoutDefinitionGridNode>().Any())
                yield return this.GetCommand(Commands.DesignerNodeCommandsEnum.AddGrid);

        }
        #endregion

        #region IVariablesGenerator
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Only layout variables and grids may be added under this node.
            yield return typeof(LayoutVariableNode);
            yield return typeof(GridNode);
        }

        /// <summary>
        /// Turns each event node of the layout definition into a MethodDefAttribute. Its name
        /// pattern has the layout's control, data and variable names replaced by the names
        /// generated for this node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> methods = new BaseCollection<MethodDefAttribute>();

            // Here the layout root is reached through the UI elements node's own form designer
            // part, which gives the same root that GetLayoutDefinitionUIElements starts from.
            LayoutDefinitionRootNode layoutRootNode = (this.GetLayoutDefinitionUIElements().FormDesignerPart.RootElement) as LayoutDefinitionRootNode;

            Dictionary<String, String> controlTransformationMap = new Dictionary<string, string>();
            Dictionary<String, String> datatransformationMap = new Dictionary<string, string>();
            Dictionary<String, String> variablesTransformationMap = new Dictionary<string, string>();

            // The three maps start empty and are filled by the layout root for this node. They are
            // then used for every event's name pattern.
            layoutRootNode.GetControlsAndVariablesTransformationMap(this, controlTransformationMap, datatransformationMap, variablesTransformationMap);

            foreach (LayoutDefinitionEventNode evtLayout in layoutRootNode.GetLayoutDefinitionEventNodes())
            {
                // Events without the flag are always included. Flagged events are included only
                // when the parent grid should include row selection, and because of
                // short-circuiting the parent is cast only for those events.
                if (!evtLayout.IncludeOnlyIfGridElementsAreSelectable || (this.Parent as BaseGridNode).ShouldIncludeRowSelection())
                {
                    MethodDefAttribute mda = new MethodDefAttribute(evtLayout.MethodName, evtLayout.MethodType, evtLayout.MethodVisibilityTypeEnum,
                    evtLayout.GetFinalGenerationEventNamePattern(controlTransformationMap, datatransformationMap, variablesTransformationMap), false);
                    methods.Add(mda);
                }
            }

            return methods;
        }

        /// <summary>
        /// Finds the layout event behind the method through its event id and returns the event's
        /// method template. The template is transformed against the layout definition part, with
        /// this node as the parameter source.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetMethod(MethodDefAttribute method)
        {
            string eventId = this.GetEventId(method);
            LayoutDefinitionEventNode layoutEvent = this.GetLayoutDefinitionUIElements().GetLayoutDefinitionRootNodeChild().GetLayoutDefinitionEventNode(eventId);
            String methodStringValue = layoutEvent.PlaceHolders[MethodDefAttribute.PropMethod].GetValueOrDummy<String>();
            LayoutDefinitionRootNode layoutRootNode = this.GetLayoutDefinitionUIElements().GetLayoutDefinitionRootNodeChild();

            return methodStringValue.Transform(layoutRootNode.LayoutDefinitionPart, new TransformationParameters(this));
        }
                
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetStandardMethodSource(string eventId)
        {
            LayoutDefinitionRootNode layoutRootNode = this.GetLayoutDefinitionUIElements().GetLayoutDefinitionRootNodeChild();
            LayoutDefinitionEventNode layoutEvent = layoutRootNode.GetLayoutDefinitionEventNode(eventId);
            String methodStringValue = layoutEvent.PlaceHolders[MethodDefAttribute.PropMethod].GetValueOrDummy<String>();
           
            return methodStringValue.Transform(layoutRootNode.LayoutDefinitionPart, new TransformationParameters(this));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            //No parameters for ILayoutContent content node
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        /// <summary>
        /// Each auxiliary variable of the layout becomes a private variable definition that is
        /// scoped by the node's internal name. The doubled braces in the format string produce
        /// literal braces, so an auxiliary variable named Count gives the pattern
        /// {InternalName}_Count.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            Collection<VariableDefAttribute> variables = new Collection<VariableDefAttribute>();

            IEnumerable<Variable> layoutVariables = ((LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetAuxiliarVariables();

            foreach(Variable lv in layoutVariables)
            {
                variables.Add(new VariableDefAttribute(lv.Name, VariableVisibilityType_Enum.Private, String.Format("{{InternalName}}_{0}",lv.Name), false));
            }

            return variables;
        }

        /// <summary>
        /// Builds form variables only when the source is SDT. Other sources return null, and a grid
        /// without an SDT reference gives an empty list. The variable either holds the SDT itself
        /// or, for table grids, a collection whose items use the SDT's first level. The list then
        /// gets visibility entries for the variable, for its ItemSelected member, for each
        /// candidate column and for the ItemSelected SDT's own variables.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
            {
                List<FormVariable> localVariables = new List<FormVariable>();

                BaseGridNode gridNode = (this.Parent as BaseGridNode);

                string variableName = gridNode.GetSDTReference();
                IDesignerSDT sdtToApply = null;

                if (variableName != null)
                {
                    Variable sdtVariable = new Variable(varPart);
                    // Variable names carry the ampersand prefix, so a grid reference Orders
                    // becomes &Orders.
                    sdtVariable.Name = String.Format("&{0}", variableName);
                    sdtToApply = gridNode.GetSDT();
                    if (sdtToApply != null)
                    {
                        if (gridNode.GridIsTable())
                        {
                            sdtVariable.IsCollection = false;
                            // For table grids the variable becomes a collection and is not itself
                            // flagged IsCollection. Its items take the structure level name of the
                            // SDT's first level.
                            sdtVariable.DataType = eDBType.COLLECTION;
                            //Add internal SDT level
                            sdtVariable.CollectionItemName = ((SDTLevelDesigner)sdtToApply.Levels.First()).StructureLevelName;
                        }
                        else
                        {
                            sdtVariable.SDT = sdtToApply.Reference;
                        }
                    }
                    else
                    {
                        // When the SDT cannot be found, a warning naming the grid is added to the
                        // variables part. The variable keeps no SDT or collection type, so the
                        // non-collection branch below handles it.
                        varPart.Warnings.Add(String.Format(StructureLayoutDesignerMessages.LayoutContentNode_SDTNotFoundErrorGenerator, gridNode.Name));
                    }

                    if (sdtVariable.DataType != eDBType.COLLECTION)
                    {
                        var sdtVariableVisibility = new CollectionItemVariablesVisibility(sdtVariable) { IsInternal = true };
                        localVariables.Add(sdtVariableVisibility);
                        var ItemSelectedVariableVisibility = new CollectionItemVariablesVisibility(sdtVariable, "ItemSelected") { IsInternal = true };
                        localVariables.Add(ItemSelectedVariableVisibility);

                        foreach (Variable att in ((IDesignerSDT)sdtVariableVisibility.BasedOn)
                           .GetLayoutGridColumnCandidateAttributes(true)
                           .OrderByDescending(v => v.IsPrimaryKey))
                        {
                            localVariables.Add(new CollectionItemVariablesVisibility(sdtVariableVisibility)
                            {
                                AttTypeName = att.DataTypeDescriptor.TypeName,
                                Lenght = att.Length,
                                BasedOn = att,
                                Description = att.Description,
                                Name = att.Name,
                                Decimals = att.Decimals,
                                EditFormat = att.EditFormat,
                                Signed = att.HasSignedEditFormat
                            });
                        }
                        localVariables.AddRange(((IDesignerSDT)ItemSelectedVariableVisibility.BasedOn).GetVariables(varPart));
                    }
                    else
                    {
                        // Collection variables are wrapped in a condition visibility entry. Their
                        // column entries hang off an internal item entry built on that wrapper,
                        // not directly off the variable.
                        ConditionVariablesVisibility cv = new ConditionVariablesVisibility(sdtVariable);
                        localVariables.Add(cv);
                        CollectionItemVariablesVisibility civ = new CollectionItemVariablesVisibility(cv) { IsInternal = true };
                        localVariables.Add(civ);

                        // Columns here come from the collection's candidate attributes, with no
                        // primary key ordering, unlike the non-collection branch.
                        foreach (Variable att in ((ConditionVariablesVisibility)cv).GetCollection().GetCandidateAttributes())
                        {
                            localVariables.Add(new CollectionItemVariablesVisibility(civ)
                            {
                                AttTypeName = att.DataTypeDescriptor.TypeName,
                                Lenght = att.Length,
                                BasedOn = att,
                                Description = att.Description,
                                Name = att.Name,
                                Decimals = att.Decimals,
                                EditFormat = att.EditFormat,
                                Signed = att.HasSignedEditFormat
                            });
                        }

                        var ItemSelectedVariableVisibility = new CollectionItemVariablesVisibility(sdtVariable, "ItemSelected") { IsInternal = true };
                        localVariables.Add(ItemSelectedVariableVisibility);
                        localVariables.AddRange(((IDesignerSDT)ItemSelectedVariableVisibility.BasedOn).GetVariables(varPart));
                    }
                }
                return localVariables;
            }

            return null;

        }
        #endregion

        #region ICanDeleteChildNode
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            // Only layout variable nodes that are not selected keys can be deleted. Grid children
            // and the key nodes added by UpdateVariableContents are refused.
            return child is LayoutVariableNode && !(child as LayoutVariableNode).SelectedKey;
        }
        #endregion

        #region SDT variable

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetSDTVariableName()
        {
            // The name comes from the SDTVariable definition on the class, whose pattern gives
            // {InternalName}_SDT.
            return base.GetControlIdValue("SDTVariable");
        }

        #endregion

        #region ILayoutContent Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
        {
            
            // The UI elements node is the first child of that type under the DynamicLayout
            // object's layout root. Many generators start from it.
            return ((DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement) as LayoutDefinitionRootNode).GetChildByType<LayoutDefinitionUIElementsNode>();

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetGridControlName()
        {
            return(this.GetGridNode().GetControlIdValue("Grid"));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetUserRegionControlName()
        {
            // The suffix is appended to the control id of the content node's user region. For
            // example, an id Detail gives Detail_UserRegion.
            return (this.GetContentNode().GetUserRegionNode().GetControlIdValue() + "_UserRegion");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
        {
           return (this.GetControlIdValue(id));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
        {
            // The generated control name joins the grid's SDT reference and the layout name with
            // an underscore. For example, Orders and Title give Orders_Title.
            return (this.GetGridNode().GetSDTReference() + "_" + layoutName);
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
        {
            // Children that report themselves as selected keys are left out, along with any child
            // that is not a dynamic layout content node.
            return this.Children.Where(c => c is IDynamicLayoutContentNode && !(c as IDynamicLayoutContentNode).IsSelectedKey()).Cast<IDynamicLayoutContentNode>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMultirowIsSelectedVariableName()
        {
            // The grid node resolves the id of the multi-row ItemSelected member to its generated
            // control name.
            return this.GetGridNode().GetControlIdValue(WebPanelGenUtils.GetMultiRowTypeDesignerSDT_IDs().ItemSelected);
        }

        #region INodeIsVisibleProperty implementation
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ImplementsGrid()
        {
            return (this.Parent is BaseGridNode);
        }
        #endregion
        #region IAbstractWebFormGenerator implementation
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetInvisibleControlsSectionName()
        {
            // Resolves the placeholder declared on the class, whose pattern is
            // {InternalName}_InvisibleControlsSection.
            return GetControlIdValue("InvisibleControlsSection");
        }

        /// <summary>
        /// Returns the names of attributes bound to variable nodes whose slot does not appear in
        /// the web form. Only references of the Attribute object type are kept, and names
        /// containing a dot are dropped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
        {
            return this.GetChildrenByType<LayoutVariableNode>().Where(lv => !slotsInWebForm.Any(sl => sl == lv.LayoutSlotName))
                                                         .Where(lv => lv.Attribute != null && lv.Attribute.ObjectType == Jalnora.Genexus.Common.ObjClass.Attribute).Select(lv => lv.Attribute.Name)
                                                         .Where(n => !n.Contains("."));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
        {
            // Works the same way for variable-sourced nodes, using each node's parameter variable
            // name. Names with a dot are dropped here too.
            return this.GetChildrenByType<LayoutVariableNode>().Where(lv => !slotsInWebForm.Any(sl => sl == lv.LayoutSlotName))
                                                         .Where(v => v.Source == DynamicLayoutVariableSourceEnum.Variable).Select(lv => lv.GetParamVarName())
                                                         .Where(n => !n.Contains("."));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasRowSelection()
        {
            // Row selection and actions are read from the parent grid through BaseGridNode.
            return (this.Parent as BaseGridNode).HasRowSelection();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasActions()
        {
            // An action counts only if the grid's full action list is not empty.
            return !(this.Parent as BaseGridNode).GetAllActions().IsEmpty();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetColumnsExtraSmall()
        {
            // The four column getters pass on the node's responsive column counts as stored, from
            // extra small to large.
            return ColumnsExtraSmall;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetColumnsSmall()
        {
            return ColumnsSmall;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetColumnsMedium()
        {
            return ColumnsMedium;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetColumnsLarge()
        {
            return ColumnsLarge;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSelector GetDataSelector()
        {
            // This node supplies no data selector and no data selector parameters, so both getters
            // return null.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[] GetDataSelectorParameters()
        {
            return null;
        }
        #endregion

        #region IGetHelpContext implementation

        public override int GetHelpPageId()
        {
            return 20896;
        }

        #endregion
        #region IContentPageProperties
        /// <summary>
        /// The interface member passes on the inherited FormDesignerPart.
        /// </summary>
        FormDesignerPart IContentPageProperties.FormDesignerPart => FormDesignerPart;
        #endregion
    }
}
