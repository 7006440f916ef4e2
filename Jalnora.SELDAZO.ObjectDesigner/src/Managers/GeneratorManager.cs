/*
 * Adapts one generator entry point to the designer. Construction resolves the root node type and
 * walks ChildDefinitionAttribute links from it, building a BaseDesignerNodeTypeInfo for every node
 * type reachable from the root. CreateNode and CreateOrphanNode then invoke the cached
 * constructors. The class also owns one settings node, a dynamic layout cache and versioned
 * imports of XPZ resource files into a model. Most other members forward straight to the entry
 * point, so they can't be used after Dispose clears it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.BL.Framework.Services;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.LayoutExtraction;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Common.Helpers.IO;
using Messages = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.ObjectDesigner.Managers
{
    internal class GeneratorManager : IGeneratorManager, IDisposable
    {
        /// <summary>
        /// Not readonly because Dispose clears it.
        /// </summary>
        private IGeneratorEntryPoint _GenEntryPoint;
        private readonly BaseDesignerNodeTypeInfo _RootNodeInfo;
        /// <summary>
        /// Keyed by node type, with the root included; GetNodeInfo reads this map and nothing else.
        /// </summary>
        private readonly Dictionary<Type, BaseDesignerNodeTypeInfo> _NodesInfo;
        private readonly Assembly _Assembly;
        /// <summary>
        /// Null when the entry point declares no settings node type.
        /// </summary>
        private readonly BaseDesignerNodeSettings _settings;

        /// <summary>
        /// Stays null until RefreshDynamicLayoutCache or ClearDynamicLayoutCache runs.
        /// </summary>
        private IEnumerable<DynamicLayoutDefinition> m_layoutDefinitionCache;
        public IEnumerable<DynamicLayoutDefinition> LayoutDefinitionCache
        {
            get
            {
                return this.m_layoutDefinitionCache;
            }
        }

        internal Assembly Assembly
        {
            get { return _Assembly; }
        }

        internal Version GetPlugInVersion()
        {
            return _GenEntryPoint.GetInstanceVersion();
        }

        internal GeneratorManager(IGeneratorEntryPoint genEntryPoint)
        {
            _GenEntryPoint = genEntryPoint;
            Type rootType = _GenEntryPoint.GetMetadataTypes().GetRootNode();
            _Assembly = rootType.Assembly;

            Type nodeType = rootType;
            // The root is built from a one-argument (FormDesignerPart) constructor, unlike every
            // other node, which uses the parent-plus-part constructor found by GetConstructorInfo.
            _RootNodeInfo = new BaseDesignerNodeTypeInfo(nodeType,
                rootType.GetConstructor(new[] { typeof(FormDesignerPart) }),
                BaseDesignerNodeTypeInfo.GetNodeDefinitionAttribute(nodeType));

            _NodesInfo = new Dictionary<Type, BaseDesignerNodeTypeInfo>();
            // The root is registered first so that LoadNodesInfoCollections can skip it without a
            // duplicate-key Add.
            _NodesInfo.Add(rootType, _RootNodeInfo);

            _settings = CreateSettingsNode();
            LoadNodesInfoCollections();
        }

        private BaseDesignerNodeSettings CreateSettingsNode()
        {
            Type settingsNodeType = _GenEntryPoint.GetMetadataTypes().GetSettingsNode();
            if (settingsNodeType != null)
            {
                // Needs a public parameterless constructor; the as cast yields null if the created
                // object is not a BaseDesignerNodeSettings.
                return settingsNodeType.GetConstructor(new Type[0]).Invoke(new object[0]) as BaseDesignerNodeSettings;
            }
            return null;
        }

        private void LoadNodesInfoCollections()
        {
            List<Type> nodesType = new List<Type>();

            // The collected list starts with the root itself, which is why the loop below filters
            // it out.
            GetChildNodeTypes(_GenEntryPoint.GetMetadataTypes().GetRootNode(), nodesType);
            foreach (Type nodeType in nodesType)
            {
                if (nodeType != _GenEntryPoint.GetMetadataTypes().GetRootNode())
                {
                    ConstructorInfo constInfo = BaseDesignerNodeTypeInfo.GetConstructorInfo(nodeType);
                    NodeDefinitionAttribute nodeDefAtt = BaseDesignerNodeTypeInfo.GetNodeDefinitionAttribute(nodeType);

                    BaseDesignerNodeTypeInfo nodeTypeInfo = new BaseDesignerNodeTypeInfo(nodeType, constInfo, nodeDefAtt);
                    _NodesInfo.Add(nodeType, nodeTypeInfo);
                }
            }
        }

        /// <summary>
        /// Depth-first preorder collection of node types. The Contains check visits each type once,
        /// so shared children and cycles such as A→B→A end instead of recursing forever.
        /// </summary>
        private void GetChildNodeTypes(Type type, List<Type> result)
        {
            if (!result.Contains(type))
            {
                result.Add(type);
                foreach (ChildDefinitionAttribute att in type.GetCustomAttributes(typeof(ChildDefinitionAttribute), true).OfType<ChildDefinitionAttribute>())
                {
                    GetChildNodeTypes(att.Type, result);
                }
            }
        }
        #region IGeneratorManager Members

        public Guid Id
        {
            get
            {
                return _GenEntryPoint.Id;
            }
        }

        public ObjectDesignerGeneratorType GeneratorType
        {
            get
            {
                return _GenEntryPoint.GeneratorType;
            }
        }

        public string GeneratorLogo
        {
            get { return _GenEntryPoint.GeneratorLogo; }
        }

        public string GeneratorRulesSlotName
        {
            get
            {
                return _GenEntryPoint.GeneratorRulesSlotName;
            }
        }

        public BaseDesignerRootNode CreateRootNode(FormDesignerPart formDesignerPart)
        {
            // The root has no parent, hence the null passed to initialization.
            BaseDesignerRootNode ret = (BaseDesignerRootNode)_RootNodeInfo.ConstructorInfo.Invoke(new object[] { formDesignerPart });
            ret.InternalInitializeNewNode(null);
            return ret;
        }

        /// <summary>
        /// Overload that marks the part dirty by default.
        /// </summary>
        public BaseDesignerNode CreateNode(BaseDesignerNode parentNode, string fullTypeName, bool addRequiredChilds, out int index)
        {
            return CreateNode(parentNode, fullTypeName, addRequiredChilds, out index, true);
        }

        public BaseDesignerNode CreateNode(BaseDesignerNode parentNode, string fullTypeName, bool addRequiredChilds, out int index, bool setDirty)
        {
            // The name is resolved through GetNodeInfo(string), which accepts either a plain full
            // name or an assembly-qualified one.
            Type nodeType = GetNodeInfo(fullTypeName).Type;
            return CreateNode(parentNode, nodeType, addRequiredChilds, out index, setDirty);
        }

        public BaseDesignerNode CreateNode(BaseDesignerNode parentNode, Type nodeType, bool addRequiredChilds, out int index)
        {
            return CreateNode(parentNode, nodeType, addRequiredChilds, out index, true);
        }

        /// <summary>
        /// Builds a node with the cached constructor, attaches it to parentNode and returns the
        /// child index that AddNewChild reports. parentNode must be non-null because its
        /// FormDesignerPart is passed to the constructor.
        /// </summary>
        public BaseDesignerNode CreateNode(BaseDesignerNode parentNode, Type nodeType, bool addRequiredChilds, out int index, bool setDirty)
        {
            BaseDesignerNodeTypeInfo nodeInfo = GetNodeInfo(nodeType);
            BaseDesignerNode ret = (BaseDesignerNode)nodeInfo.ConstructorInfo.Invoke(new object[] { parentNode, parentNode.FormDesignerPart });
            index = parentNode.AddNewChild(ret, setDirty);

            if (addRequiredChilds)
            {
                // Required children are created recursively with the same flags, so each one gets
                // its own required children in turn; their indices are discarded.
                foreach (ChildDefinitionAttribute requiredChildAtt in ret.GetNoOptionalChilds())
                {
                    int requiredIndex;
                    CreateNode(ret, requiredChildAtt.Type, addRequiredChilds, out requiredIndex, setDirty);
                }
            }
            return ret;
        }

        /// <summary>
        /// Same construction as CreateNode, but the node is never added to candidateParentNode's
        /// children.
        /// </summary>
        public BaseDesignerNode CreateOrphanNode(Type nodeType, BaseDesignerNode candidateParentNode)
        {
            BaseDesignerNodeTypeInfo nodeInfo = GetNodeInfo(nodeType);
            return (BaseDesignerNode)nodeInfo.ConstructorInfo.Invoke(new object[] { candidateParentNode, candidateParentNode.FormDesignerPart });
        }

        public IEnumerable<Type> GetNodesTypes()
        {
            return _NodesInfo.Keys;
        }

        public KBObjectReference GetTheme(FormDesignerPart formDesignerPart)
        {
            return _GenEntryPoint.GetTheme(formDesignerPart);
        }

        public IEnumerable<ResourceDefAttribute> GetResourcesDefinitionAttributes()
        {
            // Only assembly-level resource definitions whose GeneratorId matches this generator
            // are kept.
            ResourceDefAttribute[] resources = _Assembly.GetCustomAttributes(typeof(ResourceDefAttribute), false).Where(
                res => (res as ResourceDefAttribute).GeneratorId == this.Id).OfType<ResourceDefAttribute>().ToArray();
            // Each resource is placed at its Order, so the Orders must be exactly 0 to n-1. For
            // three resources with Orders 2, 0 and 1, the result is indexed [0, 1, 2] whatever the
            // declaration order.
            ResourceDefAttribute[] result = new ResourceDefAttribute[resources.Count()];
            foreach (ResourceDefAttribute d in resources)
            {
                result[d.Order] = d;
            }
            return result;
        }

        public BaseDesignerNodeTypeInfo RootNodeInfo
        {
            get { return _RootNodeInfo; }
        }

        public BaseDesignerNodeTypeInfo GetNodeInfo(Type nodeType)
        {
            // Only types collected from the root's child graph are known here.
            if (_NodesInfo.ContainsKey(nodeType))
            {
                return _NodesInfo[nodeType];
            }
            else
            {
                throw new Exception.SELDAZOObjectDesignerException(string.Format(Messages.FormDesignerNodeTypeNotFound, nodeType.Name), @"C:\ProgramData\Jenkins\.jenkins\workspace\LanviRa 15.1.2- Nightbuild\LanviRa\Designer\Jalnora.SELDAZO.FormDesigner\Managers\GeneratorManager.cs", 197);
            }
        }

        /// <summary>
        /// First tries the name as a full type name inside the generator's assembly, such as
        /// "Ns.Node". If that fails, it compares it with each registered type's assembly-qualified
        /// name, such as "Ns.Node, Asm, Version=…".
        /// </summary>
        public BaseDesignerNodeTypeInfo GetNodeInfo(string nodeTypeName)
        {
            Type type = _Assembly.GetType(nodeTypeName);
            if (type != null)
            {
                return GetNodeInfo(type);
            }
            foreach (BaseDesignerNodeTypeInfo info in _NodesInfo.Values)
            {
                if (info.Type.AssemblyQualifiedName == nodeTypeName)
                {
                    return info;
                }
            }
            throw new SELDAZOObjectDesignerException("Could not load BaseDesignerNodeTypeInfo from " + nodeTypeName, @"C:\ProgramData\Jenkins\.jenkins\workspace\LanviRa 15.1.2- Nightbuild\LanviRa\Designer\Jalnora.SELDAZO.FormDesigner\Managers\GeneratorManager.cs", 214);
        }

        public void Dispose()
        {
            // This is done to release entry point before the object gets released 
            _GenEntryPoint = null;
        }

        public Guid GetGeneratedObjectGuid()
        {
            return _GenEntryPoint.GetGeneratedObjectGuid();
        }

        public String GeneratorDescription
        {
            get { return _GenEntryPoint.GeneratorDescription; }
        }

        public string GeneratorName
        {
            get { return _GenEntryPoint.GeneratorName; }
        }

        public string Icon
        {
            get { return _GenEntryPoint.Icon; }
        }

        internal IFormDesignerVersionAdapter GetDataVersionAdapter()
        {
            return _GenEntryPoint.GetDataVersionAdapter();
        }

        internal IFormDesignerSettingsVersionAdapter GetSettingsVersionAdapter()
        {
            return _GenEntryPoint.GetSettingsVersionAdapter();
        }

        public void BeforeImportGeneratorResources(FormDesignerPart part)
        {
            _GenEntryPoint.BeforeImportGeneratorResources(part);
        }

        public bool ValidatePart(FormDesignerPart formDesignerpart)
        {
            return _GenEntryPoint.ValidatePart(formDesignerpart);
        }

        /// <summary>
        /// Requires a settings node; HasSettings reports whether one exists.
        /// </summary>
        public void SetAttributes(BaseDesignerNodeSettingsAttributes attributes)
        {
            _settings.SetAttributes(attributes);
        }

        /// <summary>
        /// Returns the single shared settings instance when it is of type TData and rebinds it to
        /// this manager and model on every call. It returns null when there are no settings or the
        /// type differs.
        /// </summary>
        public TData GetSettingsProperties<TData>(KBModel model) where TData : BaseDesignerNodeSettings
        {
            var data = _settings as TData;
            BaseDesignerNodeSettings designerNode = data;
            if (designerNode != null)
            {
                designerNode.SetKBObject(this, model);
            }
            return data;
        }

        /// <summary>
        /// Same shared instance without binding it to a model.
        /// </summary>
        public TData GetSettingsProperties<TData>() where TData : BaseDesignerNodeSettings
        {
            var byPass = _settings as TData;
            return byPass;
        }

        public IGeneratorEntryPoint GeneratorEntryPoint
        {
            get { return _GenEntryPoint; }
        }

        public string GenerateSecurityProcPart(FormDesignerPart formDesignerPart)
        {
            return GeneratorEntryPoint.GenerateSecurityProcPart(formDesignerPart);
        }

        public void RefreshDynamicLayoutCache(KBModel model)
        {
            try
            {
                m_layoutDefinitionCache = DynamicLayoutFinderHelper.GetDynamicLayouts(model, _GenEntryPoint);
            }
            catch (System.Exception ue)
            {
                // The cache is emptied before the wrapped exception is thrown, so
                // LayoutDefinitionCache never keeps layouts from an earlier model after a failed
                // refresh.
                m_layoutDefinitionCache = Enumerable.Empty<DynamicLayoutDefinition>();
                throw new SELDAZOObjectDesignerException(Messages.ErrorCreatingDynamicLayoutCache, ue);
            }
        }

        public void ClearDynamicLayoutCache()
        {
            m_layoutDefinitionCache = Enumerable.Empty<DynamicLayoutDefinition>();
        }

        public void UpdatePanelRelatedToLayout(KBObject o)
        {
            this.GeneratorEntryPoint.UpdatePanelRelatedToLayout(o);
        }

        /// <summary>
        /// Compares the version stored in each resource's model property with the version the
        /// resource declares. With "1.2" stored and 1.3 declared, the resource counts as outdated.
        /// </summary>
        private List<ResourceDefAttribute> GetOutdatedResources(KBModel model)
        {
            List<ResourceDefAttribute> outdatedResources = new List<ResourceDefAttribute>();
            foreach (ResourceDefAttribute att in GetResourcesDefinitionAttributes().Where(r => r.GeneratorId == this.Id))
            {
                // The property must hold a parseable version string, since new Version throws on
                // null or malformed text.
                string xpzCurrentVersion = model.GetPropertyValue<string>(att.GetResourcePropertyName());
                if (new Version(xpzCurrentVersion) < att.Version)
                {
                    outdatedResources.Add(att);
                }
            }
            return outdatedResources;
        }

        public bool ContainsOutdatedResources(KBModel model)
        {
            return GetOutdatedResources(model).Count > 0;
        }

        /// <summary>
        /// Imports every outdated resource and returns true if at least one was imported.
        /// </summary>
        public bool UpdateOutdatedResourceObjects(KBModel model)
        {
            bool ret = false;
            foreach (ResourceDefAttribute att in GetOutdatedResources(model))
            {
                UpdateResourceObjects(model, att);
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Imports one resource's XPZ file into the model, then records the resource version in a
        /// model property and saves the model. That recorded version is what stops
        /// GetOutdatedResources from reporting the resource again.
        /// </summary>
        public void UpdateResourceObjects(KBModel model, ResourceDefAttribute res)
        {
            ImportOptions io = LanviRa.Utils.ImportExport.DoNotUpdateToolsImportOptions;
            // The resource's import type is mapped onto the import options; any other value keeps
            // the import type from DoNotUpdateToolsImportOptions.
            if (res.ImportType == ResourceDefAttribute.ImportTypeEnum.NewerObjects)
                io.ImportType = ImportType.NewerObjects;
            else if (res.ImportType == ResourceDefAttribute.ImportTypeEnum.AllObjects)
                io.ImportType = ImportType.AllObjects;
            else if (res.ImportType == ResourceDefAttribute.ImportTypeEnum.DifferentsObjects)
                io.ImportType = ImportType.DifferentObjects;
            else if (res.ImportType == ResourceDefAttribute.ImportTypeEnum.OnlyMissingObjects)
                io.ImportType = new ImportOnlyMissingObjects();
            io.ClassConflicts = res.ClassConflicts;
            io.AutomaticRollbackOnCancel = false;
            io.AutomaticBackup = false;
            io.FailIfCantDelete = true;
            io.OutputLevel = TraceLevel.Verbose;
            io.ThemeImportBehavior = res.ThemeImportBehavior;
            // The file is found under
            // PackagesPath\LanviRa\SELDAZOObjectDesigner\<GeneratorDescription>\Resources, so the
            // description must match the folder name.
            string resFilePath = string.Format(@"{0}\LanviRa\SELDAZOObjectDesigner\{1}\Resources", PathHelper.PackagesPath, this.GeneratorDescription);
            BLServices.KnowledgeManager.ImportFile(resFilePath + "\\" + res.XPZFileName, model, io);
            // The version is only stored after ImportFile returns, so an import that throws leaves
            // the resource outdated.
            model.SetPropertyValue(res.GetResourcePropertyName(), res.Version.ToString());
            model.Save();
        }

        public void UpdateDynamicLayoutSections(FormDesignerPart formDesignerPart)
        {
            _GenEntryPoint.UpdateDynamicLayoutSections(formDesignerPart);
        }

        public void SetDefaultWebGenerationProperties(KBModel model, string dsFamily, KBObjectReference themeRef, KBObjectReference masterPageReference, bool isResponsive)
        {
            _GenEntryPoint.SetDefaultWebGenerationProperties(model, dsFamily, themeRef, masterPageReference, isResponsive);
        }

        public bool HasSettings()
        {
            return _settings != null;
        }

        /// <summary>
        /// Plain stored value, not linked to the settings node created in the constructor.
        /// </summary>
        public object SettingsNode { get; set; }

        public bool IgnoreForLicenseCount(KBObject webPanelObject)
        {
            return _GenEntryPoint.IgnoreForLicenseCount(webPanelObject);
        }

        public void AddGeneratorPropertyDefinitionsToModel(PropertiesDefinition kbModelPropsDef)
        {
            _GenEntryPoint.AddGeneratorPropertyDefinitionsToModel(kbModelPropsDef);
        }       
        #endregion
    }
}
