/*
 * Models a layout-content node in the object designer and turns it into web form output, method
 * controls, variables and dependency destinations. The node's behaviour changes with its parent:
 * inside a grid node it offers an open-layout command and limits deletion, and elsewhere it offers
 * a change-layout command. GenerateForm, GenerateFormEventsCode and GetImports all hand off to the
 * LayoutTypeDescriptor picked by LayoutType, which reads the methods layout of the object's last
 * built web form. The IAbstractWebFormGenerator.Generate method combines these results into one
 * WebForm. GetMethodControls and GetDynamicVariables scan the node's layout variable and
 * definition nodes to decide which controls and condition variables the generated code needs.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.SolutionExplorer;
using Artech.Common;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Core.UI.Items;
using Artech.GeneXus.Common.Destinations;
using Artech.GeneXus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parts.WebForm;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules;
using Jalnora.SELDAZO.WebPanelBuilderGen.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator.CommandsBuilder;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Icons = LanviRa.Resources.Icons;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The control definition names the HTML section "{InternalName}_InvisibleControlsSection", and
    /// Generate fills it under the key "InvisibleControlsSection"; the variable definition adds a
    /// protected "{InternalName}_SDT" variable, which matches the Name + ".SDT" form variable
    /// written by GenerateVariables.
    /// </summary>
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof (Icons), InternalNameVisible = false,
        CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
    [ControlDef("InvisibleControlsSection", ControlType_Enum.HtmlFileWithSource,
        ControlVisibilityType_Enum.Restricted, "{InternalName}_InvisibleControlsSection", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Protected, "{InternalName}_SDT", true)]
    [CustomCreationProcess(typeof(LayoutContentNodeCreationProcess))]
    internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
    {
        /// <summary>
        /// Nothing in this class assigns the field after it is initialised, so IsVerticalLayout
        /// returns true here.
        /// </summary>
        private bool isVerticalLayout = true;

        /// <summary>
        /// Yields exactly one command: open-layout when the parent is a grid node, and
        /// change-layout otherwise.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (Parent is BaseGridNode)
            {
                yield return new CommandOpenLayout();
            }
            else
            {
                yield return new CommandChangeLayout();
            }
        }

        public string VariablePrefix
        {
            get
            {
                return "GX_C";
            }
        }

        public bool Visible
        {
            get
            {
                // Visibility follows the first layout control node; with no control node the
                // content counts as visible.
                LayoutControlNode controlNode = LayoutControlNodes.First;
                return controlNode != null ? controlNode.Visible : true;
            }
            set
            {
            }
        }

        public bool IsVerticalLayout()
        {
            return isVerticalLayout;
        }

        public int GxClass
        {
            get
            {
                return (int)this.GetPropertyValue<GxClasses>(PredefinedProperties.GX_CLASS, false);
            }
        }

        public bool ChangePanelDynamicLayoutCalculation { get; private set; }

        public LayoutType LayoutType
        {
            get
            {
                // Falls back to Web when there is no last built web form, no layout owner list, or
                // no entry for the Methods owner.
                LayoutType methodsLayoutType = LayoutType.Web;
                WebForm lastBuiltWebForm = WebPanelHelper.GetLastBuiltWebForm(this.KBDO);
                Dictionary<LayoutOwner, GxLayout> layoutOwnerList = WebPanelHelper.GetLastBuiltLayoutOwnerList(this.KBDO);
                if (lastBuiltWebForm != null && layoutOwnerList != null && layoutOwnerList.ContainsKey(LayoutOwner.Methods))
                {
                    methodsLayoutType = layoutOwnerList[LayoutOwner.Methods].LayoutType;
                }

                return methodsLayoutType;
            }
        }

        public bool IsEnabled()
        {
            return true;
        }

        public string UserInterfaceFramework
        {
            get
            {
                return "gxui";
            }
        }

        public void GenerateVariables(WriterBuffer w)
        {
            // The SDT form variable is named after this node with a ".SDT" suffix and the "GX_C"
            // prefix, and its type is StructSdtType.
            w.WriteVariable(new FormVariable(Name + ".SDT", VariablePrefix, typeof(StructSdtType).FullName, Name));
        }

        public IEnumerable<WebDestination> GetDependentDestinations(DependencyParams dependencyParams)
        {
            // Keeps only dependent parts whose names mark them as layout extensions, sorted by
            // name; the query is lazy, so it runs again for each hidden grid checked below.
            var selectedDestinations = from d in this.KBDO.GetDependentDestinations(typeof(PartBase).GUID, dependencyParams.GetDestinations()).OfType<PartBase>() where LayoutExtensionScript.IsLayoutExtension(d.Name) orderby d.Name select d;
            // A hidden block slot name, for example "Orders", becomes a new
            // WebDestination("Orders") only when no selected part ends with ".Orders_ext" or has
            // the description "Orders", and no SOAP destination is named "Orders". All of these
            // comparisons ignore case.
            IEnumerable<WebDestination> destinationsOfHiddenGrids = from hiddenGridName in (from o in GetOptions() where o.HiddenBlock != null select o.HiddenBlock.LayoutSlotName) where !string.IsNullOrEmpty(hiddenGridName) let soapDestinations = dependencyParams.GetDestinations().OfType<SoapDestination>() where !(from s in selectedDestinations where s != null && (s.Name.EndsWith("." + hiddenGridName + "_ext", StringComparison.OrdinalIgnoreCase) || (hiddenGridName.Equals(s.Description, StringComparison.OrdinalIgnoreCase))) select s).Any() && !(from s in soapDestinations where s.Name.Equals(hiddenGridName, StringComparison.OrdinalIgnoreCase) select s).Any() select new WebDestination(hiddenGridName);
            IEnumerable<WebDestination> destinationsEnumerable = selectedDestinations.OfType<WebDestination>().Concat(destinationsOfHiddenGrids);
            return destinationsEnumerable;
        }

        public IEnumerable<Type> GetControlsDefinition()
        {
            yield return typeof(LayoutVariableNode);
        }

        /// <summary>
        /// Replaces every character that is invalid in a file name with '-', so "a/b" becomes
        /// "a-b"; a null name throws on IndexOf.
        /// </summary>
        private static string normalizeName(string name)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                if (name.IndexOf(c) != -1)
                {
                    name = name.Replace(c, '-');
                }
            }
            return name;
        }

        /// <summary>
        /// Deletion is refused only when the node sits inside a grid node whose layout type is not
        /// Smart.
        /// </summary>
        public bool CanDeleteNode()
        {
            if (Parent is BaseGridNode)
            {
                var gridParent = Parent as BaseGridNode;
                if (gridParent.LayoutType != LayoutType.Smart)
                {
                    return false;
                }
            }
            return true;
        }

        public string GenerateForm()
        {
            // Controls and images are matched to this node by comparing normalised slot names with
            // the normalised node name, so slot names that differ only in invalid file-name
            // characters still match.
            var currentDefinitionName = normalizeName(Name);
            List<LayoutVariableNode> scopedControlsDefinition = GetLayoutNodes().OfType<LayoutVariableNode>().Where(v => normalizeName(v.LayoutSlotName) == currentDefinitionName).ToList();
            List<ImageNode> scopedImages = GetImageNodes().Where(i => normalizeName(i.LayoutSlotName) == currentDefinitionName).ToList();
            LayoutTypeDescriptor layoutDescriptor = LayoutTypeDescriptor.GetInstance(LayoutType);
            return layoutDescriptor.Generate(this, scopedControlsDefinition, scopedImages, KBDO);
        }

        public string GenerateFormEventsCode()
        {
            return LayoutTypeDescriptor.GetInstance(LayoutType).GenerateFormEventsCode(GetLayoutNodes());
        }

        public List<string> GetImports()
        {
            var layoutDescriptor = LayoutTypeDescriptor.GetInstance(LayoutType);
            return layoutDescriptor.GetImports();
        }

        public string GetEmptyTagContent()
        {
            return LayoutDefinitionVariable.EMPTY_VAR_CONTENT;
        }
        public string Decoration { get; set; }
        public string ControlsStyleClass { get; set; }
        public string ControlsWidth { get; set; }
        public bool? ControlsStretch { get; set; }

        /// <summary>
        /// Writes the invisible-controls HTML, the form event code and the condition variables,
        /// then adds an app-initialise block only when the descriptor reports at least one import.
        /// </summary>
        void IAbstractWebFormGenerator.Generate(WebForm form)
        {
            form.WriteHtmlFile("InvisibleControlsSection", GenerateForm());

            form.WriteAppRoot(GenerateFormEventsCode());
            // fill your form with variables that it will use:
            foreach (WebFormVariable i in GetConditionVariables())
            {
                form.WriteWebFormVariable(i, true);                                
            }
            
            var imports = GetImports();                       

            if(imports != null && imports.Count > 0)
                form.WriteAppInitialize( s => {                                        
                    // Each import becomes its own line of the form "import 'path';".
                    imports.ForEach(imp => s.Append($"import '{imp}';\n"));
                    return s.ToString();
                });
            
        }

        public override string VisualDesignerEditor
        {
            get { return typeof (LayoutContentUserControl).FullName; }
        }

        public string LayoutDefinition
        {
            get
            {
                return LayoutName;
            }
            set
            {
                LayoutName = value;
            }
        }

        /// <summary>
        /// Drops the delete, delete-inside and cut commands from the base list; because this method
        /// hides the base one with new, callers that go through the base type still get the
        /// unfiltered list.
        /// </summary>
        public new IEnumerable<IBaseDesignerNodeCommand> GetSpecificCommands()
        {
            return base.GetSpecificCommands().Where(cmd => !(cmd is CommandDelete || cmd is CommandDeleteInside || cmd is CommandCut));
        }

        public bool AutomaticDependencies { get { return false; } }

        public void NodeGetDefaultValue(ArchitectureServices services, PropertyDescriptor prop)
        {
        }

        IEnumerable<BaseDesignerNode> IMethodsGenerator.GetMethodControls()
        {
            // In a web panel or master, the method controls come from the layout variable nodes;
            // otherwise the parent is the method control unless the parent is a grid node.
            if (WebPanelHelper.IsWebPanelOrMaster(KBDO))
            {
                // Keys of attributes this node already uses, so that attributes a control adds can
                // be skipped when they are based on one of them.
                HashSet<EntityKey> usedAttsKeys = new HashSet<EntityKey>((from att in GetAllUsedAttributes()
                                                                          select att.Key).ToArray());
                foreach (LayoutVariableNode v in GetLayoutNodes().OfType<LayoutVariableNode>())
                {
                    // A section layout owned by this node means the control is in this grid, and a
                    // section owned by a different node means it is in another grid.
                    bool inTheGrid = v.ParentLayout != null && v.ParentLayout is SectionLayoutNode && this == v.ParentLayout.Parent;
                    bool inAnotherGrid = v.ParentLayout != null && (v.ParentLayout is SectionLayoutNode) && !(this == v.ParentLayout.Parent);
                    bool hasCompatibleRule = inTheGrid && this.GetRules().Any(r => v is IMetaControl && r.IsCompatible((IMetaControl)v));

                    // The control needs its attributes in the methods when it is in another grid,
                    // when it matches one of this node's rules inside this grid, when it is under
                    // a dynamic layout, or when the layout name equals the user-defined layout
                    // constant (case-insensitive).
                    bool needsAttributesInMethods = inAnotherGrid || hasCompatibleRule || (v.ParentLayout is DynamicLayoutNode) ||
                            (this.LayoutName != null &&
                            this.LayoutName.Equals(Jalnora.Genexus.Common.Constants.LAYOUTNAME_USERDEFINED, StringComparison.OrdinalIgnoreCase));
                    if (needsAttributesInMethods)
                    {
                        // With smart refresh and a matching free-style rule, the control's own
                        // attributes are yielded in place of the control, keeping those that have
                        // no BasedOn or whose BasedOn is not already used.
                        if (WebForm.SmartRefresh && v is IMetaControl && this.GetRules().OfType<FreeStyleRule>().Any(r => r.IsCompatible((IMetaControl)v)))
                        {
                            var controlAttributes = ((IMetaControl)v).GetAllUsedAttributes();
                            if (controlAttributes != null)
                            {
                                var nodeAttAtts = controlAttributes.Where(att => att.BasedOn == null || !usedAttsKeys.Contains(att.BasedOn.ObjKey)).ToList();
                                int i = 0;
                                while (i < nodeAttAtts.Count)
                                {
                                    // The control's type descriptor is invalidated before each
                                    // attribute is yielded.
                                    v.DesignModel.InvalidateModelTypeDescriptor();
                                    yield return nodeAttAtts[i++];
                                }
                            }
                        }
                        else
                        {
                            yield return v;
                        }
                    }

                    // Definition variable nodes also add every control they render recursively,
                    // whether or not the checks above included the node itself.
                    if (v is LayoutDefinitionVariableNode)
                    {
                        foreach (BaseDesignerNode childNode in GetControlsToRenderRecursively(v))
                        {
                            TryReferenceNodeAttribute(v, childNode);
                            yield return childNode;
                        }
                    }
                }
            }
            else
            {
                if (!(Parent is BaseGridNode))
                {
                    yield return Parent;
                }
            }
        }

        /// <summary>
        /// Fills the related-attribute property of a grid column rendered by a definition variable
        /// when that property is still AttributeKey.Null.
        /// </summary>
        private static void TryReferenceNodeAttribute(LayoutVariableNode v, BaseDesignerNode childNode)
        {
            if (!(childNode is GridBaseColumnNode))
            {
                return;
            }

            // The last entry in AllParents is treated as the root, which must be the first item of
            // the variable's definition content.
            var rootParent = childNode.AllParents.LastOrDefault();
            if (rootParent == null)
            {
                return;
            }

            PropertyDescriptor prop = TypeDescriptor.GetProperties(childNode)[TableNode.RelatedAttribute];
            if (prop.PropertyType != typeof(AttributeKey))
            {
                return;
            }               

            if (Equals(childNode.GetPropertyValue<AttributeKey>(prop, null), AttributeKey.Null) && rootParent.Equals(v.DefinitionContent.First()))
            {
                EntityKey levelKey = null;

                // The level comes from the table link when there is one, and otherwise from the
                // primary table of a base-table node.
                if (v is ITableLink)
                {
                    levelKey = (v as ITableLink).Level;
                }

                if (levelKey == null &&
                    v is IBaseTableNode)
                {
                    levelKey = (v as IBaseTableNode).GetPrimaryTable().Level;
                }

                if (levelKey != null)
                {
                    // Every attribute in that level whose BasedOn matches the column's BasedOn is
                    // written, so when several match, the last one written stays.
                    foreach (var basedOnAttribute in childNode.BasedOn.KBDO.Design.Levels.Get(levelKey).GetAttributes())
                    {
                        if (basedOnAttribute.BasedOn.ObjKey == childNode.BasedOn.ObjKey)
                        {
                            PropertyDescriptor relatedProp = TypeDescriptor.GetProperties(childNode)[TableNode.RelatedAttribute];
                            childNode.SetPropertyValue<AttributeKey>(relatedProp, new AttributeKey(KBModel.GetObject(basedOnAttribute.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute), true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gathers the nodes whose internal name plus "V" equals the requested name in upper case.
        /// </summary>
        List<BaseDesignerNode> tryGetChildBaseDesignerNodeByInternalName(string internalName, List<BaseDesignerNode> allNodes)
        {

            string temporalInternalName = internalName.ToUpper();
            string vA = "";
            List<BaseDesignerNode> returnNodeList = new List<BaseDesignerNode>();
            foreach (BaseDesignerNode n in allNodes)
            {
                string vB = "";
                if (n.InternalName != null)
                {
                    vB = n.InternalName + "V";
                }

                if (temporalInternalName.Equals(vA) || temporalInternalName.Equals(vB))
                {
                    returnNodeList.Add(n);
                }
            }

            return returnNodeList;
        }

        IEnumerable<IVariable> IVariablesGenerator.GetVariables()
        {
            // Every attribute the node uses is exposed as a variable through
            // DataAttributeVariableUtil.
            foreach (DataAttributeVariableUtil att in GetAllUsedAttributes().Select(xi => new DataAttributeVariableUtil(xi)))
            {
                yield return att;
            }
        }

        public IEnumerable<IVariable> GetDynamicVariables()
        {
            // Maps each layout definition node to the condition variables whose names come from
            // its internal name and the visible id, keeping only those whose ToBoolean is true;
            // Dictionary.Add throws if the same node appears twice.
            var decisionVarsPerDefinitionName = new Dictionary<LayoutDefinitionVariableNode, List<DataAttributeConditionUtil>>();
            foreach (var nodeDef in this.GetLayoutNodes().OfType<LayoutDefinitionVariableNode>()) {
                decisionVarsPerDefinitionName.Add(nodeDef, tryGetChildBaseDesignerNodeByInternalName(nodeDef.InternalName + "." + LayoutDefinitionVariableNode.VISIBLE_ID, this.GetAllChilds())
                                    .Select(variable => new DataAttributeConditionUtil(variable as MetaVariable))
                                    .Where(v => v.ToBoolean())
                                    .ToList());
            }
            foreach (var def in GetLayoutNodes().OfType<LayoutDefinitionVariableNode>()) {
                // The condition flag is true when any definition has at least one true condition
                // variable, and it is the same for every definition in this loop.
                bool isCondition = decisionVarsPerDefinitionName.Values.Count(v => v.Where(a => a.ToBoolean()).Count() > 0) > 0;
                if (isCondition && !decisionVarsPerDefinitionName.Keys.Any(d => d.GetPropertyValue<BooleanValue>(PredefinedProperties.INTERNAL_NAME) == def.GetPropertyValue<BooleanValue>(PredefinedProperties.INTERNAL_NAME))) {
                    // Definitions added here get empty lists, so they add no variables to the
                    // flattened result.
                    decisionVarsPerDefinitionName.Add(def, new List<DataAttributeConditionUtil>()); //this list is empty for precaution
                }
            }
            // Flattens the lists of all definitions into one sequence of condition variables.
            return decisionVarsPerDefinitionName.Values.SelectMany(lAttsVars => lAttsVars);
        }

        public ICollection<Jalnora.SELDAZO.Common.Types.BasedOnReference> GetReferencesForITS()
        {
            var result = new List<Jalnora.SELDAZO.Common.Types.BasedOnReference>();

            // Only layout variable children that have a custom filter rule add references.
            var lvNodes = this.EnumerateChildren(false, true).OfType<LayoutVariableNode>().Where(p => p.hasCustomFilterRule());
            foreach (var node in lvNodes)
            {
                var x = node.GetFilterAttribute();
                // A filter attribute that has a BasedOn is added through AddBasedOn; otherwise the
                // reference is built from the attribute's string form and the descriptor looked up
                // by that same string.
                if (x.BasedOn != null)
                {
                    this.AddBasedOn(result, x.BasedOn);
                }
                else
                {
                    result.Add(new Jalnora.SELDAZO.Common.Types.BasedOnReference(x.ToString(), KBObject.GetKBObjectDescriptor(x.ToString())));
                }
            }

            return result;
        }
    }
}
