/*
 * Implements a designer node that holds the content of a dynamic layout inside a web panel, either
 * on its own or under a grid node. The layout definition is read from the root element of the
 * FormDesignerPart of the web panel's dynamic layout object. From that definition the node builds
 * child variable nodes, dynamic methods, auxiliary variables and the abstract web form text. Event
 * names are translated through a map from layout-definition names to this node's generated names,
 * which both the grid and detail form paths build before delegating to the layout root. The
 * grid-related helpers cast the parent to BaseGridNode and expect it to be a grid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.JsonParser;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Patterns;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Packages.Editors.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutContent",
        false,
        "LanviRa.Resources.Icons, LayoutContent", typeof(Icons),
        InternalNameVisible = false,
        CaptionProperties = "DynamicLayout",
        ManagesChildrenSet = true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Internal, "{InternalName}_SDT", true)]
    [ControlDef("InvisibleControlsSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Internal, "{InternalName}_InvisibleControlsSection", true)]
    internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator,
        INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
    {
        /// <summary>
        /// Adds variable children in two passes. The first pass adds one per layout slot definition
        /// that no existing LayoutVariableNode child already fills, inferring its properties from
        /// pkAtts, datt, iatt and the candidates. The second pass adds one key-selected variable
        /// for each primary key attribute whose BasedOn key no slot variable from the first pass
        /// picked up. For example, with key attributes A and B and one slot that infers A, the
        /// second pass adds only a variable for B.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes,
            LayoutDefinitionUIElementsNode layoutElements, List<AbstractAttribute> pkAtts,
            AbstractAttribute datt, AbstractAttribute iatt)
        {
            // Holds the BasedOn keys of slot variables created in this call only, because existing
            // children are never added to it; the second loop filters key attributes against this
            // list.
            List<EntityKey> referencedVariables = new List<EntityKey>();
            // A slot counts as filled when some LayoutVariableNode child has a LayoutSlotName
            // equal to the slot definition's InternalName; children of other types never block a
            // slot.
            foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                // Si no hay otra Variable con mismo Slot indicado:
                if (Children.All(child => !(child is LayoutVariableNode) ||
                (child as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName))
                {
                    LayoutVariableNode lv = new LayoutVariableNode(this, this.FormDesignerPart);
                    lv.LayoutSlotName = varDefinition.InternalName;
                    // The source follows the datasource selected on the parent, as mapped by
                    // GetLayoutVariableSourceFromDataSource.
                    lv.Source = GetLayoutVariableSourceFromDataSource();
                    lv.InferPropertiesFromDatasource(pkAtts,
                        datt,
                        iatt,
                        candidateAttributes,
                        varDefinition);
                    // Inference can leave BasedOn null; the slot variable is still added, but it
                    // does not cover any key attribute in the second pass.
                    if (lv.BasedOn != null)
                    {
                        referencedVariables.Add(lv.BasedOn.ObjKey);
                    }
                    AddNewChild(lv);
                }
            }
            // Key attributes are compared by the ObjKey of their BasedOn, so a key already
            // inferred into a new slot variable gets no second variable in this call.
            foreach (AbstractAttribute keyAtt in pkAtts.Where(att => !referencedVariables.Contains(att.BasedOn.ObjKey)))
            {
                LayoutVariableNode lv = new LayoutVariableNode(this, this.FormDesignerPart);
                lv.Source = GetLayoutVariableSourceFromDataSource();
                lv.BasedOn = keyAtt.BasedOn;
                lv.Attribute = new KBObjectReference(keyAtt.BasedOn.ObjKey);
                // Unlike slot variables, this one is marked as a selected key and is given no
                // LayoutSlotName.
                lv.SelectedKey = true;
                AddNewChild(lv);
            }
        }

        /// <summary>
        /// Maps the parent's selected datasource to a variable source. Attribute and Variable both
        /// give Variable, SDT gives SDT, and None or any other value falls back to DefaultSource.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
        {
            DynamicLayoutVariableSourceEnum source;
            switch (GetSelectedSourceFromParent())
            {
                case Datasource_Enum.None:
                    source = this.DefaultSource;
                    break;
                case Datasource_Enum.Attribute:
                case Datasource_Enum.Variable:
                    source = DynamicLayoutVariableSourceEnum.Variable;
                    break;
                case Datasource_Enum.SDT:
                    source = DynamicLayoutVariableSourceEnum.SDT;
                    break;
                default:
                    source = DefaultSource;
                    break;
            }
            return source;
        }

        /// <summary>
        /// <see cref="IAbstractWebFormGenerator.GetAbstractWebForm(WebFormPart)"/>.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // The interface entry point always builds the detail form; the grid form is only built
            // through GetGridAbstractWebForm.
            return this.GetDetailAbstractWebForm(webFormPart);
        }

        /// <summary>
        /// Builds the grid form text by delegating to the layout definition root. It passes this
        /// node, the owning WebFormNode, the orders, conditions and row limit, the grid control
        /// name, the multi-access flag and the event name map.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            // The as cast yields null if the dynamic layout's root element is not a
            // LayoutDefinitionRootNode.
            LayoutDefinitionRootNode rootLayoutNodeDefinition = WebPanel.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
            BaseGridNode baseGrid = this.Parent as BaseGridNode;
            // Stays null for SDT grids, so in that case the root builds the form without a grid
            // control name.
            string gridControlName = null;
            if (baseGrid.Type != BaseGridNode.GridType_Enum.SDTGrid) //Only BC grids are retrieved by abstract form
            {
                gridControlName = GetGridControlName();
            }

            bool isMultiAccess = baseGrid.IsMultiAccess;

            Dictionary<string, string> methodNameTransformationDictionary = GetMethodNameTransformationMap(rootLayoutNodeDefinition);

            return rootLayoutNodeDefinition.GetGridAbstractWebForm(this, (webFormPart.Parent as WebFormNode), orders, conditions, maxRows, gridControlName, isMultiAccess, methodNameTransformationDictionary);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetDetailAbstractWebForm(WebFormPart webFormPart)
        {
            LayoutDefinitionRootNode rootLayoutNodeDefinition = WebPanel.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
            Dictionary<string, string> methodNameTransformationDictionary = GetMethodNameTransformationMap(rootLayoutNodeDefinition);
            return rootLayoutNodeDefinition.GetDetailAbstractWebForm(methodNameTransformationDictionary, this, webFormPart.Parent as WebFormNode);
        }

        /// <summary>
        /// Builds a map from event names as written in the layout definition to the names generated
        /// for this instance. Under a grid, each root method whose InternalId the grid also defines
        /// maps the root's event name to the grid's event name. Then each dynamic method of this
        /// node maps its event node's "Event" name to this node's generated name. Dictionary.Add
        /// throws if two entries share a layout-side name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
        {
            Dictionary<string, string> methodNameTransformationTable = new Dictionary<string, string>();
            if (Parent is BaseGridNode)
            {
                IDictionary<string, MethodDefAttribute> grdMethodDefDictionary = Parent.GetMethodDefinitionDictionary();
                foreach (MethodDefAttribute grdLayoutDefinitionUiElementMethodDef in layoutRootNode.GetMethodDefinitionDictionary().Values)
                {
                    if (grdMethodDefDictionary.ContainsKey(grdLayoutDefinitionUiElementMethodDef.InternalId))
                    {
                        methodNameTransformationTable.Add(layoutRootNode.GetEventNameFromId(grdLayoutDefinitionUiElementMethodDef.InternalId), Parent.GetEventNameFromId(grdLayoutDefinitionUiElementMethodDef.InternalId));
                    }
                }
            }
            foreach (MethodDefAttribute layoutDefinitionElementMethodDef in GetDynamicMethods())
            {
                // Dynamic methods are built from event nodes, so the method's InternalId is used
                // to find the same event node again in the root.
                LayoutDefinitionEventNode layoutDefinitionEventNode = layoutRootNode.GetLayoutDefinitionEventNode(layoutDefinitionElementMethodDef.InternalId);
                methodNameTransformationTable.Add(layoutDefinitionEventNode.GetEventNameFromId("Event"), GetEventNameFromId(layoutDefinitionElementMethodDef.InternalId));
            }
            return methodNameTransformationTable;
        }


        /// <summary>
        /// Offers a single add-child command. Variable and data provider children are offered only
        /// when the form has no layout, while hidden attributes are always offered. Because this is
        /// an iterator, the layout check runs at enumeration time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            BaseCollection<Type> addChildrenNodeType = new BaseCollection<Type>();
            if (this.FormDesignerPart.FormNode.Layout == Form_Layout_Enum.NoLayout)
            {
                addChildrenNodeType.Add(typeof(LayoutVariableNode));
                addChildrenNodeType.Add(typeof(LayoutDataProviderNode));
            }
            addChildrenNodeType.Add(typeof(HiddenAttributesNode));
            yield return new AddDesignerNodeCommand(this, addChildrenNodeType);
        }

        /// <summary>
        /// Kept in step with GetCommands so the designer accepts exactly the child types it offers
        /// to add.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            List<Type> childTypes = new List<Type>();
            if (this.FormDesignerPart.FormNode.Layout == Form_Layout_Enum.NoLayout)
            {
                childTypes.Add(typeof(LayoutVariableNode));
                childTypes.Add(typeof(LayoutDataProviderNode));
            }
            childTypes.Add(typeof(HiddenAttributesNode));
            return childTypes;
        }

        /// <summary>
        /// Produces one method definition per layout definition event node, after building the
        /// three transformation maps that the name patterns need. Events flagged
        /// IncludeOnlyIfGridElementsAreSelectable are kept only when the parent grid includes row
        /// selection. Unflagged events short-circuit the || and never consult the grid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> methodDefAttributes = new BaseCollection<MethodDefAttribute>();
            //In order to get the method name, we have to create and complete all the variables the user has defined, and also "Disable" and "Visible" to be used in the event
            //We create the maps for these objects
            LayoutDefinitionRootNode rootNode = this.GetLayoutDefinitionUIElements().FormDesignerPart.RootElement as LayoutDefinitionRootNode;
            Dictionary<string, string> controlTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> variableCodeTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNodeValueTransformationMap = new Dictionary<string, string>();

            // Fills the three maps in place from this node; they must be complete before any event
            // name pattern is resolved below.
            rootNode.GetControlsAndVariablesTransformationMap(this, controlTransformationMap, variableCodeTransformationMap,
                                                              variableNodeValueTransformationMap);
            BaseGridNode baseGridNode = Parent as BaseGridNode;
            foreach (LayoutDefinitionEventNode layoutDefinitionEventNode in rootNode.GetLayoutDefinitionEventNodes())
            {
                if (!layoutDefinitionEventNode.IncludeOnlyIfGridElementsAreSelectable ||
                    baseGridNode.ShouldIncludeRowSelection()) //If the event only should be included if there are grid related elements selecteable, Check that there is a grid node
                {
                    // Each method's name comes from the event's final generation pattern, resolved
                    // through the control map and the two variable maps.
                    var methodDefAttribute = new MethodDefAttribute(layoutDefinitionEventNode.MethodName, layoutDefinitionEventNode.MethodType,
                                                                    layoutDefinitionEventNode.MethodVisibilityTypeEnum, layoutDefinitionEventNode.GetFinalGenerationEventNamePattern(controlTransformationMap, variableCodeTransformationMap, variableNodeValueTransformationMap), false);
                    methodDefAttributes.Add(methodDefAttribute);
                }
            }
            return methodDefAttributes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetMethod(MethodDefAttribute method)
        {
            //Find Event that Generated the method;
            string methodId = GetMethodIdFromName(method.Name);
            // The method id is recovered from the generated name, and that id locates the event
            // node in the layout root. The event's Code is then passed through GetFinalCode with
            // this node, which adapts it to this instance.
            LayoutDefinitionUIElementsNode layoutDefinitionUiElementsNode = this.GetLayoutDefinitionUIElements();
            //Get the layout node
            LayoutDefinitionEventNode layoutDefinitionEventNode = (layoutDefinitionUiElementsNode.FormDesignerPart.RootElement as LayoutDefinitionRootNode).GetLayoutDefinitionEventNode(methodId);
            //Get the code of the node, and transform them with the GetFinalCode code before passing it to the layout document
            return (string)(layoutDefinitionUiElementsNode.FormDesignerPart.RootElement as LayoutDefinitionRootNode).GetFinalCode(layoutDefinitionEventNode.Code, this);
        }

        /// <summary>
        ///     This method is used to overwrite a standard method for this Layout in global events.
        /// </summary>
        /// <param name="eventId">An event standardId</param>
        /// <returns>The complete code of the method</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetStandardMethodSource(string eventId)
        {
            // The direct cast throws if the root is not a LayoutDefinitionRootNode. Unlike
            // GetMethod, the event node itself rather than its Code is handed to GetFinalCode.
            var rootNode = (LayoutDefinitionRootNode)this.GetLayoutDefinitionUIElements().FormDesignerPart.RootElement;
            object parsedEvent = rootNode.GetLayoutDefinitionEventNode(eventId);
            return (string)(rootNode.GetFinalCode(parsedEvent, this));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            // Generated methods declare no parameters.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            // Returns false for every method, so user parameters are never kept.
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            var result = new Collection<VariableDefAttribute>();

            // Auxiliary variables come from the same layout definition root that the other methods
            // read.
            var variablesPart = (WebPanel.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode).GetAuxiliarVariables();
            foreach (Variable auxiliaryVariable in variablesPart)
            {
                // Each auxiliary variable gets an internal name pattern; the doubled braces
                // produce literal braces, so an auxiliary variable named Count gives
                // "{InternalName}_Count".
                result.Add(new VariableDefAttribute(auxiliaryVariable.Name,
                      VariableVisibilityType_Enum.Internal, string.Format("{{InternalName}}_{0}", auxiliaryVariable.Name), false));
            }

            return result;
        }

        /// <summary>
        /// Yields form variables only while this node's form designer part is the layout being
        /// generated; otherwise the sequence is empty. Each LayoutVariableNode that has a Variable
        /// and ShouldExportVariable yields one variable, unless it is hidden for the generated
        /// slot. An internal SDT variable named GXV1 may then follow. Nothing runs until the result
        /// is enumerated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (FormDesignerPart.IsCurrentGeneratedLayout())
            {
                //Hidden attributes should be excluded from variable generation
                var currentGeneratedHiddenAttributes = GetChildByType<HiddenAttributesNode>().GetInvisibleVariables(new[] { this.FormDesignerPart.GeneratedSlotName });
                //Add the variables to be defined
                foreach (LayoutVariableNode lvn in GetChildrenByType<LayoutVariableNode>().Where(lv => lv.Variable != null && lv.ShouldExportVariable))
                {
                    // The hidden-attribute list is computed only for the generated slot name, so
                    // variables hidden in other slots are still exported.
                    if (currentGeneratedHiddenAttributes.Contains(lvn.Name))
                        continue;
                    FormVariable var = new FormVariable();
                    // When GenerateType is set, data types are expanded through the variables part
                    // and other types are kept as they are. When it is not set, the variable is
                    // typed as Character.
                    var.VariableType = lvn.Variable.GenerateType ? lvn.Variable.Type.IsDataType() ? varPart.GetExpandedType(lvn.Variable.Type) : lvn.Variable.Type : VariableType.Parse(VariableType_Enum.Character);
                    var.VariableName = lvn.Variable.Name;
                    var.HasInitialValue = lvn.Variable.GenerateInitialValue;
                    var.InitialValue = lvn.Variable.InitialValue;
                    var.IsMandatory = lvn.Variable.IsMandatory;

                    yield return var;
                }
                //Add Grid SDT if we are in the current generated layout
                WebPanelGXpertObject webPanel = WebPanel.DynamicLayout.GetKBObject(this.Model);
                // GXV1 is considered only if the web panel does not already define a variable with
                // that name, and only when there is no grid parent or the grid is NoBaseTable or
                // WithBaseTable. SDT grids are left out.
                if (!webPanel.Variables.Any(v => v.Name == "GXV1") && ((Parent as BaseGridNode) == null ||
                                                                       ((Parent as BaseGridNode) != null && ((Parent as BaseGridNode).Type == BaseGridNode.GridType_Enum.NoBaseTable || (Parent as BaseGridNode).Type == BaseGridNode.GridType_Enum.WithBaseTable))))
                {
                    //The SDT variable is only required if the datasource is an SDT
                    //if the current generated layout is the layout that contains the grid
                    //and if there are actions and the grid is an NBT Grid (SDT Grid SDT is already generated)
                    if (IsGridSDTRequired())
                    {
                        // The SDT type name is "SDT" followed by the record name that
                        // TableName_Core.GetRecordName gives for the form table's long name.
                        yield return new FormVariable
                             {
                                 VariableType = new SDTType(new SDTName(string.Format("SDT{0}",TableName_Core.GetRecordName(WebPanel.GetFormNode().Table.LongTableName)))),
                                 IsSDT = true,
                                 HasInitialValue = false,
                                 IsInternal = true,
                                 VariableName = "GXV1"
                             };
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            // Only variable children with a BasedOn value can be deleted; slot variables whose
            // inference left BasedOn null, and every other child type, are kept.
            return child is LayoutVariableNode && (child as LayoutVariableNode).BasedOn != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetSDTVariableName()
        {
            // Resolves the name generated for the SDTVariable definition declared on the class,
            // whose pattern is {InternalName}_SDT.
            return GetGeneratedVariableName("SDTVariable");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
        {
            // Uses a direct cast, so a root that is not a LayoutDefinitionRootNode throws here
            // rather than yielding null.
            return ((LayoutDefinitionRootNode)WebPanel.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetGridControlName()
        {
            return GetGeneratedControlName("Grid");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetUserRegionControlName()
        {
            return GetGeneratedControlName("_UserRegion");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
        {
            return GetGeneratedVariableName(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
        {
            // The prefix is the grid's control name under a grid and this node's user region
            // control name otherwise; prefix X with layout name Title gives X_Title.
            var prefix = this.Parent is BaseGridNode ? (this.Parent as BaseGridNode).GetGridControlName() : this.GetUserRegionControlName();
            return prefix + "_" + layoutName;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
        {
            // Keeps only content children whose ShouldContinueExportingChildren is false.
            return this.Children.Where(c => c is IDynamicLayoutContentNode && !(c as IDynamicLayoutContentNode).ShouldContinueExportingChildren).Cast<IDynamicLayoutContentNode>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMultirowIsSelectedVariableName()
        {
            return GetGeneratedVariableName("ItemSelected");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ImplementsGrid()
        {
            return Parent is BaseGridNode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetInvisibleControlsSectionName()
        {
            return GetGeneratedControlName("InvisibleControlsSection");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
        {
            // Takes attribute-sourced variables and keeps those the KB service reports visible,
            // along with those that have no BasedOn object, which skip the check. It then drops
            // names found in slotsInWebForm; a null list drops none.
            return GetChildrenByType<LayoutVariableNode>().Where(lv => lv.Source == DynamicLayoutVariableSourceEnum.Attribute).Where(lv =>
            {
                Guid? id = null;
                object basedOn = lv.BasedOn?.Object;
                if (basedOn != null)
                {
                    // The BasedOn object is cast to IEntityKey, and its item Guid drives the
                    // visibility check.
                    id = ((IEntityKey)basedOn).ObjKey.ItemGuid;
                }
                else
                {
                    return true;
                }

                return Services.Base.Get<IKBService>().IsVisible(id.Value, ObjClass.Attribute, this.Model);
            }).Select(lv => lv.Name).Where(n => (slotsInWebForm == null) ? true : !slotsInWebForm.Contains(n));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
        {
            // Returns the names of Variable and MultiSelection sourced children, minus any listed
            // in slotsInWebForm; a null list means no filtering.
            return GetChildrenByType<LayoutVariableNode>()
                .Where(lv => lv.Source == DynamicLayoutVariableSourceEnum.Variable || lv.Source == DynamicLayoutVariableSourceEnum.MultiSelection)
                .Select(lv => lv.Name).Where(n => (slotsInWebForm == null) ? true : !slotsInWebForm.Contains(n));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasRowSelection()
        {
            // Requires a BaseGridNode parent, since the as cast result is used directly.
            return (this.Parent as BaseGridNode).ShouldIncludeRowSelection();
        }

        #region ActionPattern

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasActions()
        {
            // True when the parent grid reports at least one action.
            return !(this.Parent as BaseGridNode).GetAllActions().IsEmpty();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetColumnsExtraSmall()
        {
            // These four getters expose the ColumnsExtraSmall to ColumnsLarge values through the
            // interface without changing them.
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
        #endregion

        #region Attributes Selector
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSelector GetDataSelector()
        {
            // This node supplies no data selector, and its parameters below are null as well.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldSetUniqueInGridControl()
        {
            // Requires both a Unique value and a WithBaseTable grid. Outside a grid GetUnique
            // returns null, so the grid cast on the right is never reached.
            return GetUnique() != null && (this.Parent as BaseGridNode).Type == BaseGridNode.GridType_Enum.WithBaseTable;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Jalnora.Genexus.Common.CustomTypes.UniqueType GetUnique()
        {
            // Reads the grid's UNIQUE property; the as cast yields null when the value is not a
            // UniqueType.
            return ImplementsGrid() ? ((Parent as BaseGridNode).GetProperty(GridNode.PropertiesAsString.UNIQUE).GetValue() as Jalnora.Genexus.Common.CustomTypes.UniqueType) : null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[] GetDataSelectorParameters()
        {
            return null;
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 20896; //Layout node
        }
        #region IContentPageProperties members

        /// <summary>
        /// Explicit implementation that exposes the inherited FormDesignerPart through
        /// IContentPageProperties.
        /// </summary>
        FormDesignerPart IContentPageProperties.FormDesignerPart => this.FormDesignerPart;

        #endregion

    }
}
