using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Variables;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Rules;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Rules.SearchFilter;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.Parts;
using Jalnora.Elderen.Common.Objects.Panels;
using Jalnora.Elderen.Common.Parts.UIElements;
using Jalnora.Elderen.Common.Types;
using Jalnora.Elderen.Common.Commands.References;
using Jalnora.Elderen.Common.Helpers.LayoutHelpers;

using Jalnora.Elderen.Common.Objects;
using Jalnora.Architecture.Common.Objects;

using Jalnora.Udm.Framework;

using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
    [ControlDef("InvisibleControlsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "{InternalName}_InvisibleControlsSection", true)]
    [CustomCreationProcess(typeof(LayoutContentNodeCreationProcess))]
    partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator,
        IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty,
        IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
    {
        private Datasource_Enum GetSelectedSourceFromParent()
        {
            // A layout inside a grid takes its data source from the grid, not from its own
            // settings. Inside either branch the checks run in order: transaction, then data
            // provider, then SDT, falling back to transaction when none is set.
            if (Parent is BaseGridNode)
            {
                BaseGridNode baseGridNode = Parent as BaseGridNode;

                if (baseGridNode.BaseTrn != null)
                {
                    // Level is generated as Trn for normal panels and for master panels.
                    return Datasource_Enum.Trn;
                }
                else if (baseGridNode.DataProvider != null)
                {
                    return Datasource_Enum.DataProvider;
                }
                else if (baseGridNode.BasedOnSDT != null)
                {
                    return Datasource_Enum.BasedOnSDT;
                }
                return Datasource_Enum.Trn;

            }
            
            if (BaseTrn != null)
            {
                return Datasource_Enum.Trn;
            }
            else if (DataProvider != null)
            {
                return Datasource_Enum.DataProvider;
            }
            else if (BasedOnSDT != null)
            {
                return Datasource_Enum.BasedOnSDT;
            }
            return Datasource_Enum.Trn;
        }


        /// <summary>
        /// Removes any variable node from layoutElements node that has no envolved control.
        /// </summary>
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> toRemove;
            // Definition of how the variables look in the layout definition.
            IEnumerable<LayoutDefinitionVariableNode> varDefinitions;

            toRemove = new List<BaseDesignerNode>();

            varDefinitions = layoutElements.Children.Where(v => v is LayoutDefinitionVariableNode).
                Select(v => v as LayoutDefinitionVariableNode);

            foreach (LayoutVariableNode variable in GetChildrenByType<LayoutVariableNode>())
            {
                // Removable variables are kept here whatever the layout says; deleting them is
                // left to the user through CanDeleteChild.
                if (variable.IsRemovableFromUInode())
                {
                    continue;
                }

                // A variable survives only if the layout still defines a variable with its slot
                // name. This comparison is case-sensitive, unlike the one that creates the nodes.
                if (varDefinitions.Any(v => v.InternalName.Equals(variable.LayoutSlotName)))
                {
                    continue;
                }

                toRemove.Add(variable);
            }

            // Removal is collected first and applied after the loop so the children collection is
            // not changed while it is being enumerated.
            Children.RemoveAll(toRemove);
        }


        private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, 
            LayoutDefinitionUIElementsNode layoutElements, List<AbstractAttribute> pkAtts, 
            AbstractAttribute datt, AbstractAttribute iatt)
        {
            List<Jalnora.Udm.Framework.EntityKey> currentVariableBasedOn = GetChildrenByType<LayoutVariableNode>()
                .Where(v => v.BasedOn != null).Select(v => v.BasedOn.ObjKey).ToList();

            // Creamos los nodos asociados a los fields del layout según el layout.
            foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                // A layout slot gets a new variable node only when no existing child has that
                // name, compared case-insensitively, so regenerating never duplicates a slot and
                // keeps user edits on existing nodes. A null child makes All return false, so no
                // node is created for that slot.
                if (Children.All(v => v != null &&
                    !v.InternalName.Equals(varDefinition.InternalName, StringComparison.OrdinalIgnoreCase)))
                {
                    LayoutVariableNode node = new LayoutVariableNode(this, FormDesignerPart);

                    node.LayoutSlotName = varDefinition.InternalName;
                    node.Source = GetLayoutVariableSourceFromDataSource();

                    node.InferPropertiesFromDatasource(pkAtts, datt, iatt, candidateAttributes, varDefinition);

                    if (node.BasedOn != null)
                    {
                        // Keys already covered by a layout field are recorded here so the
                        // primary-key pass below skips them and each key attribute gets exactly
                        // one variable node.
                        currentVariableBasedOn.Add(node.BasedOn.ObjKey);
                    }
                    if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
                    {
                        // Se complementa el paso a la definición original de DB.CandidateInternalName para el caso del Variable de UI.
                        if (node.IsBasedOnAttribute())
                        {
                            // Este nombre sólo será utilizado en caso de que el usuario lo seleccione en el panel de UI.
                            // Además por la generación actual de las variables de UI a partir de los campos, sólo será considerado en el caso de las claves.
                            node.CandidateInternalName = new KBObjectReference(node.AttributeBasedOn()).GetName(Model);
                        }
                        else
                        {
                            // El InternalName de la variable puede no coincidir con el del field.
                            // Sin embargo, en este caso, requerimos el nombre para saber a priori como se nombrará la variable en el código.
                            node.CandidateInternalName = node.LayoutSlotName;
                        }
                    }
                    AddNewChild(node);
                }
            }

            // Los atributos de la PK se crean independiente de los fields del layout.
            foreach (AbstractAttribute att in pkAtts.Where(v => !currentVariableBasedOn.Contains(v.BasedOn.ObjKey)))
            {

                LayoutVariableNode node = new LayoutVariableNode(this, FormDesignerPart);

                node.Source = GetLayoutVariableSourceFromDataSource();
                node.BasedOn = att.BasedOn;
                node.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                node.SelectedKey = true;
                // Dejamos determinado el CandidateInternalName, que sólo será utilizado en el caso en que el usuario seleccione el código. 
                if (node.Source == DynamicLayoutVariableSourceEnum.Variable && node.IsBasedOnAttribute())
                {
                    node.CandidateInternalName = new KBObjectReference(node.AttributeBasedOn()).GetName(Model);
                }
                AddNewChild(node);
            }


        }
        #region Variables Generation
        /// <summary>
        /// Determines the source of information for the layout variable, as well as the way
        /// for autogenerating its BasedOn.
        /// </summary>
        private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
        {
            DynamicLayoutVariableSourceEnum result;
            // Transaction-based sources keep the node's configured DefaultSource. Data providers
            // and SelectThis always yield Variable, and SDT sources yield SDT.
            switch (GetSelectedSourceFromParent())
            {
                case Datasource_Enum.Trn:
                    result = DefaultSource;
                    break;

                case Datasource_Enum.DataProvider:
                case Datasource_Enum.SelectThis:
                    result = DynamicLayoutVariableSourceEnum.Variable;
                    break;

                case Datasource_Enum.BasedOnSDT:
                    result = DynamicLayoutVariableSourceEnum.SDT;
                    break;

                default:
                    result = DefaultSource;
                    break;

            }
            return result;
        }

        #endregion

        #region ILayoutContent Members

        /// <summary>
        /// Gets the abstract web form, in which the user-defined regions and the rest of the control's 
        /// abstract webform can be generated into the same method.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            return GetDetailAbstractWebForm(webFormPart);
        }

        public string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            // Assumes the parent is a BaseGridNode; with any other parent baseGridNode is null and
            // the property reads below throw.
            LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
            BaseGridNode baseGridNode = Parent as BaseGridNode;
            string gridClassName = null;
            bool subFileOnly = false;
            // Only SDT grids pass a grid class name; other grid types pass null.
            if (baseGridNode.GridDisplayType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                gridClassName = baseGridNode.GridClassName;
            }
            subFileOnly = baseGridNode.IsSubFileGenerationEnabled();

            // The map lets the layout's event code call the embedding panel's method names instead
            // of the names declared in the layout.
            Dictionary<string, string> metodNameTransformationMap = GetMethodNameTransformationMap(layoutDefinitionRootNode);
            return layoutDefinitionRootNode.GetGridAbstractWebForm(this, FormDesignerPart.RootElement as WebFormNode, orders, conditions, maxRows, gridClassName, subFileOnly, metodNameTransformationMap);
        }
    
    
        /// <summary>
        /// Obtains the detail abstract form, generating the Methods accordingly.
        /// </summary>
        internal string GetDetailAbstractWebForm(WebFormPart webFormPart)
        {
            LayoutDefinitionRootNode layoutDefinitionRootNode = 
                (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;

            Dictionary<string, string> methodNameTransformationMap = GetMethodNameTransformationMap(layoutDefinitionRootNode);

            return layoutDefinitionRootNode.GetDetailAbstractWebForm(methodNameTransformationMap, this, FormDesignerPart.RootElement as WebFormNode);


        }
        #endregion

        #region Method
        /// <summary>
        /// Return the mapping between the standard method name (our own definition in webpanelformbuilder) and the name declared in the Layout.
        /// </summary>
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            // Inside a grid, layout methods whose id the grid also defines are renamed to the
            // grid's event names. Dictionary.Add throws if two ids resolve to the same layout
            // event name.
            if (Parent is BaseGridNode)
            {
                IDictionary<string, MethodDefAttribute> baseGridMethodDefinitionDictionary = Parent.GetMethodDefinitionDictionary();

                foreach (MethodDefAttribute attr in layoutDefinitionRootNode.GetMethodDefinitionDictionary().Values)
                {
                    if (baseGridMethodDefinitionDictionary.ContainsKey(attr.InternalId))
                    {
                        result.Add(layoutDefinitionRootNode.GetEventNameFromId(attr.InternalId),
                                    Parent.GetEventNameFromId(attr.InternalId));
                    }
                }
            }

            // Every dynamic method must have a matching event node in the layout definition, since
            // layoutDefMethod is dereferenced without a check.
            foreach (MethodDefAttribute attr in GetDynamicMethods())
            {
                LayoutDefinitionEventNode layoutDefMethod = layoutDefinitionRootNode.GetLayoutDefinitionEventNode(attr.InternalId);
                result.Add(layoutDefMethod.GetEventNameFromId("Event"), GetEventNameFromId(attr.InternalId));
            }

            return result;
        }

        /// <summary>
        /// Gets the commands for the LayoutContent node
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Check GetSupporteChildsTypes for the list of Commands.
            foreach (Type childType in GetSupportChildsTypes())
            {
                yield return new AddChildDesignerNodesCommand(this, childType);
            }
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            foreach (SupportedChildType child in SupportedChildTypes.GetSupportedChildTypes(D22BC6A0_0F26_469A_AAFD_798C76E73D50.LayoutContentNode))
            {
                yield return child.SupportedType;
            }
        }


        /// <summary>
        /// Returns all the methods that are dynamically created.
        /// </summary>
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> methods = new BaseCollection<MethodDefAttribute>();

            LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)GetLayoutDefinitionUIElements().FormDesignerPart.RootElement;

            Dictionary<string, string> gridNameTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> controlNameTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameTransformationMap = new Dictionary<string, string>();

            // The three maps are filled by this call and then used to turn each event's name
            // pattern into the final generated event name.
            layoutRootNode.GetControlsAndVariablesTransformationMap(this, 
                gridNameTransformationMap, controlNameTransformationMap, variableNameTransformationMap);


            foreach (LayoutDefinitionEventNode eventNode in layoutRootNode.GetLayoutDefinitionEventNodes())
            {
                // Events flagged as needing selectable grid elements are generated only when the
                // parent grid includes row selection. The cast assumes such events appear only
                // when the parent is a BaseGridNode.
                if (!eventNode.IncludeOnlyIfGridElementsAreSelectable ||
                    ((Parent as BaseGridNode).ShouldIncludeRowSelection()))
                {
                    MethodDefAttribute metodInfo = new MethodDefAttribute(eventNode.MethodName, eventNode.MethodType,
                    eventNode.MethodVisibilityTypeEnum,
                    eventNode.GetFinalGenerationEventNamePattern(gridNameTransformationMap, 
                        controlNameTransformationMap, variableNameTransformationMap),
                    false);

                    methods.Add(metodInfo);
                }
            }
            return methods;
        }


        /// <summary>
        /// Gets the body of the region.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            string eventName = method.InternalId;
            LayoutDefinitionUIElementsNode ui = GetLayoutDefinitionUIElements();
            // The method InternalId is used as the event id for the lookup in the layout
            // definition.
            LayoutDefinitionEventNode eventNode = (ui.Parent as LayoutDefinitionRootNode).GetLayoutDefinitionEventNode(eventName);

            return (ui.Parent as LayoutDefinitionRootNode).GetEventBody(eventNode, this);
        }

        /// <summary>
        /// Obtains the source code for any method that has no specific definition in the user-defined region.
        /// These source codes will be independent from the WebPanel/WorkPanel to which the layout is embedded.
        /// </summary>
        public string GetStandardMethodSource(string eventId)
        {
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)GetLayoutDefinitionUIElements().FormDesignerPart.RootElement;

            LayoutDefinitionEventNode eventNode = rootNode.GetLayoutDefinitionEventNode(eventId);


            return rootNode.GetEventBody(eventNode, this);
        }


        public string GetMethodParameters(MethodDefAttribute method)
        {
            // Generated methods declare no parameters of their own.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            // Parameters edited by the user are not kept when the method is regenerated.
            return false;
        }
        #endregion Method

        #region Variable
        /// <summary>
        /// Obtains the variables required to use this User Control (if any).
        /// </summary>
        /// <returns>This user control bound variables. </returns>
        public System.Collections.Generic.ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            Collection<VariableDefAttribute> varDefs = new Collection<VariableDefAttribute>();


            // Each auxiliary variable declared in the layout becomes a private variable prefixed
            // with this node's internal name, so two embeddings of one layout do not collide. For
            // example, a layout variable Count in node Layout1 becomes Layout1_Count.
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;

            // Variables added through Layout.
            foreach (Variable att in rootNode.GetAuxiliarVariables())
            {
                // The doubled braces in the format string produce a literal "{InternalName}"
                // placeholder, which is resolved later, the same way as in the class-level
                // VariableDef.
                varDefs.Add(new VariableDefAttribute(att.Name, VariableVisibilityType_Enum.Private, string.Format("{{InternalName}}_{0}",att.Name), false));
            }

            return varDefs;
        }


        /// <summary>
        /// Obtains the variables that will be affected by the grid control behavior.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {

            // Variables added through Layout.
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;

            foreach (Variable att in rootNode.GetAuxiliarVariables())
            {
                // Yields the same definitions as GetDynamicVariables, so both paths name the
                // auxiliary variables identically.
                yield return new VariableDefAttribute(att.Name, VariableVisibilityType_Enum.Private, string.Format("{{InternalName}}_{0}", att.Name), false);
            }
        }
        #endregion Variables


        #region ICanDeleteChildNode Members

        public bool CanDeleteChild(BaseDesignerNode child)
        {
            // Only variable nodes that report themselves removable can be deleted; every other
            // child type is protected.
            return (child is LayoutVariableNode && ((LayoutVariableNode)child).IsRemovableFromUInode());
        }

        #endregion

        #region Custom Methods

        internal string GetSDTVariableName()
        {
            return this.GetControlName("SDTVariable");
        }

        /// <summary>
        /// Gets the Layout definition node.
        /// </summary>
        internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
        {
            return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
        }

        public string GetGridControlName()
        {
            // Assumes the parent is a BaseGridNode; with any other parent grid is null and this
            // throws.
            BaseGridNode grid = Parent as BaseGridNode;
            return grid.GetControlName("Grid");
        }

        /// <summary>
        /// returns the name of the generated variable as per WebPanelBuilder's convention.
        /// </summary>
        public string GetUserRegionControlName()
        {
            return this.GetLayoutName() + "_UserRegion";
        }

        public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
        {
            return this.GetControlName(id);
        }

        public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
        {
            // Inside a grid the grid's layout name is the prefix, so controls from the layout
            // share the grid's naming. For example, grid layout name G and layout control Btn give
            // "G_Btn".
            return ((Parent is BaseGridNode) ? ((BaseGridNode)Parent).GetLayoutName() : 
                this.GetLayoutName()) + "_" + layoutName;
        }


        #endregion

    }

}
