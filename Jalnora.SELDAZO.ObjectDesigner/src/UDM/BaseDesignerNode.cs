/*
 * Represents one node of a designer tree: a parent link, an ordered child list, and a property bag
 * whose definitions are built by reflection over the node class's own properties and cached per
 * type. Insert, move and remove operations raise this node's events, and most of them report a
 * command to the owning FormDesignerPart. That part also hears most property changes through
 * Attributes_PropertyValueChanged. Declared variable, control and method patterns become names
 * either from live InternalName values or from the ...UsedInGenerator snapshots written by
 * UpdatePropertiesUsedInGenerator, which lets code from an earlier generation be matched after a
 * rename.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Strings;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.XPathNavegators;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using Messages = LanviRa.Resources.Messages;
using MethodCode = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodCode;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;
using CodeFragment = Jalnora.SELDAZO.ObjectDesigner.Generator.CodeFragment;
using GlobalEventsHelper = Artech.Architecture.Common.Objects.GlobalEventsHelper;
using AttributeReferenceList = Jalnora.SELDAZO.ObjectDesigner.Types.AttributeReferenceList;


namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	/// <summary>
	/// Subclasses describe themselves through attributes: NodeDefinitionAttribute and
	/// ChildDefinitionAttribute on the class, NodePropertyDefinitionAttribute and related
	/// attributes on properties, and BaseDesignerNodeMethodImplementerAttribute on methods.
	/// Category reads the class's NodeDefinitionAttribute by array position 0, so a class with a
	/// categorized property but without that attribute fails while its definitions are built.
	/// </summary>
	public abstract class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, IMethodNode
	{
        /// <summary>
        /// OnAddNode is raised by InsertNode and AddNewChild, and OnRemoveNode by RemoveChild, both
        /// on the parent whose children changed. OnIndexChange is raised by MoveToIndex and the two
        /// parent-change events by MoveToParent, on the node that moved. These are instance events,
        /// so watching a whole tree means subscribing on each node.
        /// </summary>
        public event OnAddNodeHandler OnAddNode;
        public event OnRemoveNodeHandler OnRemoveNode;
        public event OnIndexChangeHandler OnIndexChange;
        public event OnParentChangeHandler BeforeParentChange;
        public event OnParentChangeHandler AfterParentChange;

        #region Declarations

        /// <summary>
        /// Shared cache of property definitions keyed by namespace plus class name, so all
        /// instances of one node type receive the same PropDefinitionCollection, built by whichever
        /// instance asked first. Definitions that depend on instance state, such as the
        /// generated-GUID entries from AddObjectGeneratorProperties, therefore reflect that first
        /// instance.
        /// </summary>
        static readonly ConcurrentDictionary<string, PropDefinitionCollection> propertiesDefinitions =
            new ConcurrentDictionary<string, PropDefinitionCollection>();
            
        /// <summary>
        /// Fixed at construction; KBObject, Model, GeneratorManager lookups and change reports all
        /// go through it.
        /// </summary>
        private readonly FormDesignerPart _FormDesignerPart;
        private BaseDesignerNodeChildren _Children;
		private BaseDesignerNodeAttributes _Attributes;
		private BaseDesignerNode _ParentNode;
        /// <summary>
        /// Maps a method internal id to a public method tagged with
        /// BaseDesignerNodeMethodImplementerAttribute. InitializeMethodGenerator fills it once, and
        /// GetMethodSource invokes the mapped method with no arguments and casts its result to
        /// string, so such methods must take no parameters and return a string.
        /// </summary>
        private Dictionary<string, MethodInfo> methodImplementers;
        /// <summary>
        /// Created on the first read of DummyVariable and reused afterwards.
        /// </summary>
        private Variable m_dummyVariable;
        /// <summary>
        /// Cache behind MethodDefinitionChain; null until that property is first read.
        /// </summary>
        private IDictionary<string, MethodDefAttribute> m_methodDefinitionChain;
        /// <summary>
        /// True only while ToXml or FromXml is running on this node; exposed through Serializing
        /// and Deserializing.
        /// </summary>
        private bool m_Serializing;
        private bool m_Deserializing;
        /// <summary>
        /// Stays null until CandidateInternalName is set; blank or whitespace values count as
        /// unset.
        /// </summary>
        private string _candidateInternalName = null;

        /// <summary>
        /// Names of hidden bookkeeping properties created by AddStandardProperties. Changes to
        /// OnAddOrRemoveNode and OnParentChange are ignored by Attributes_PropertyValueChanged,
        /// while a change to InternalName also updates Id.
        /// </summary>
        public static class DependencyProperties
        {
            public const string OnAddOrRemoveNode = "OnAddOrRemoveNode";
            public const string OnParentChange = "OnParentChange";
            public const string InternalName = "InternalName";
        }
        #endregion

        #region Constructor & Initialization

        /// <summary>
        /// Order matters: _FormDesignerPart must be assigned before Initialize, because building
        /// property definitions asks FormDesignerPart.GeneratorManager for node info. SetParent
        /// only stores the link and does not add this node to the parent's Children; InsertNode or
        /// AddNewChild does that. Initialize calls the virtual GeneratePropertiesDefinitions from
        /// this base constructor, so overrides run before any subclass constructor body.
        /// </summary>
        protected BaseDesignerNode(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart)
		{
			SetParent(parentNode);

			_FormDesignerPart = formDesignerPart;

			Initialize();
		}

        public KBObject KBObject
        {
            get { return _FormDesignerPart.KBObject; }
        }

        /// <summary>
        /// Looked up on the KBObject at each access; nothing is cached here.
        /// </summary>
        public Artech.Genexus.Common.Parts.VariablesPart VariablesPart
        {
            get { return KBObject.Parts.Get<Artech.Genexus.Common.Parts.VariablesPart>(); }
        }

        /// <summary>
        /// Bound to the VariablesPart current at the first access, then reused even if the part is
        /// later looked up again.
        /// </summary>
        public Variable DummyVariable
        {
            get
            {
                if (m_dummyVariable == null)
                {
                    m_dummyVariable = new Variable(VariablesPart);
                }
                return m_dummyVariable;
            }
        }

        public KBModel Model
        {
            get { return _FormDesignerPart.Model; }
        }

        /// <summary>
        /// GetPropertiesDefinitions is evaluated before _Attributes is assigned, so any property
        /// getter reached while definitions are generated sees Attributes as null, and
        /// GetPropertyValue returns default in that case. The unsubscribe step only acts when
        /// Attributes is already set.
        /// </summary>
        private void Initialize()
		{
			if (_Attributes != null)
			{
				_Attributes.PropertyValueChanged -= Attributes_PropertyValueChanged;
			}

			_Children = new BaseDesignerNodeChildren(this);
			_Attributes = new BaseDesignerNodeAttributes(this, GetPropertiesDefinitions());
			Attributes.PropertyValueChanged += Attributes_PropertyValueChanged;

            InitializeMethodGenerator();
		}

        /// <summary>
        /// Only IMethodsGenerator nodes register implementers. GetMethods returns public methods,
        /// inherited ones included, and the attribute lookup inherits too. When two methods claim
        /// the same MethodInternalId, the first in reflection order is kept and later ones are
        /// skipped rather than throwing.
        /// </summary>
        private void InitializeMethodGenerator()
        {
            methodImplementers = new Dictionary<string, MethodInfo>();
            if (this is IMethodsGenerator)
            {
                foreach (MethodInfo method in GetType().GetMethods())
                {
                    foreach (BaseDesignerNodeMethodImplementerAttribute methodImplementer in (BaseDesignerNodeMethodImplementerAttribute[])method.GetCustomAttributes(typeof(BaseDesignerNodeMethodImplementerAttribute), true))
                    {
                        if (!methodImplementers.ContainsKey(methodImplementer.MethodInternalId))
                        {
                            methodImplementers.Add(methodImplementer.MethodInternalId, method);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Changes to the three bookkeeping properties are ignored here. As a result, resetting
        /// OnParentChange on descendants below is not reported as a change, and it starts no
        /// further cascade when a descendant's own handler receives it.
        /// </summary>
        private void Attributes_PropertyValueChanged(object sender, Artech.Common.Properties.PropertyValueChangedArgs e)
        {
            if (e.Name != DependencyProperties.OnAddOrRemoveNode &&
                e.Name != DependencyProperties.OnParentChange &&
                e.Name != "InternalNameUsedInGenerator")
            {
                // A rename copies the new InternalName into Id; a value that is not a string
                // leaves Id null because of the as cast.
                if (e.Name == (DependencyProperties.InternalName))
                {
                    Id = e.Value as string;
                }

                // Se le informa al FormDesignerPart que algo fue cambiado
                FormDesignerPart.OnMetadataChanged(new ChangeAttributeValueCommand(this, e.Name, e.OldValue, e.Value));

                // Set the OnParentChange property to the Sub-nodes to update the InternalNameUsedInGenerator property
                foreach (BaseDesignerNode child in Children)
                {
                    // Only children and grandchildren are reset: for a change on node R, R's
                    // children and their children are reset, while a great-grandchild of R keeps
                    // its value.
                    child.Attributes.ResetProperty(DependencyProperties.OnParentChange);

                    foreach (BaseDesignerNode grandchild in child.Children)
                    {
                        grandchild.Attributes.ResetProperty(DependencyProperties.OnParentChange);
                    }
                }
            }
        }
        #endregion

        #region Attributes

        /// <summary>
        /// Internal mirror of InternalName, written by Attributes_PropertyValueChanged when
        /// InternalName changes.
        /// </summary>
        internal string Id
        {
            get; set;
        }

        /// <summary>
        /// Display name of the node type, taken from its NodeDefinitionAttribute through the
        /// GeneratorManager. It is the element step in Path, and the same attribute's Name is the
        /// prefix used by Category.
        /// </summary>
        public string Name
        {
            get { return FormDesignerPart.GeneratorManager.GetNodeInfo(GetType()).NodeDefinitionAttribute.Name; }
        }

	    /// <summary>
	    /// Counted by walking up the parents: the root is 0, its children 1, their children 2.
	    /// </summary>
	    public int Depth
		{
			get
			{
				if (Parent == null)
					return 0;
				return (Parent.Depth + 1);
			}
		}

		public BaseDesignerNodeChildren Children
		{
			get { return _Children; }
		}

		public BaseDesignerNodeAttributes Attributes
		{
			get { return _Attributes; }
		}

		public FormDesignerPart FormDesignerPart
		{
			get { return _FormDesignerPart; }
		}

		public BaseDesignerNode Parent
		{
			get { return _ParentNode; }
		}

        public BaseDesignerRootNode RootElement => FormDesignerPart.RootElement;

        public IBaseDesignerNode IParent
        {
            get { return _ParentNode; }
        }

        /// <summary>
        /// Name of the hidden string property holding the GUID of an object generated for this
        /// node: identifier Report gives Report_GeneratedGUID. AddObjectGeneratorProperties defines
        /// one such property per object generator id.
        /// </summary>
        public static string GeneratedObjectGUIDProperty(string Identifier)
        {
            return Identifier + "_GeneratedGUID";
        }

        public string GetGeneratedObjectGUIDFromId(string Identifier)
        {
            return Attributes.GetPropertyValue<string>(GeneratedObjectGUIDProperty(Identifier));
        }

        public void SetGeneratedObjectGUIDFromId(string Identifier, object guidValue)
        {
            Attributes.SetPropertyValue(GeneratedObjectGUIDProperty(Identifier), guidValue);
        }

        public void ResetGeneratedObjectGUIDFromId(string Identifier)
        {
            Attributes.ResetProperty(GeneratedObjectGUIDProperty(Identifier));
        }

        public string InternalName
		{
			get { return Attributes.GetPropertyValue<string>(DependencyProperties.InternalName); }
			set { Attributes.SetPropertyValue(DependencyProperties.InternalName, value); }
		}

        /// <summary>
        /// Stores the link only; AddChild also writes _ParentNode directly.
        /// </summary>
        private void SetParent(BaseDesignerNode parent)
        {
            _ParentNode = parent;
        }

        /// <summary>
        /// Snapshot of InternalName as of the last UpdatePropertiesUsedInGenerator;
        /// InternalInitializeNewNode sets it to an empty string for new nodes. The name resolvers
        /// that end in UsedInGeneration read this instead of InternalName.
        /// </summary>
        public string InternalNameUsedInGenerator
        {
            get { return Attributes.GetPropertyValue<string>("InternalNameUsedInGenerator"); }
            set { Attributes.SetPropertyValue("InternalNameUsedInGenerator", value); }
        }

        /// <summary>
        /// Copies the current InternalName, and the value of each property carrying exactly one
        /// NodePropertyDefinitionAttribute with PersistValueUsedInGenerator set, into the matching
        /// ...UsedInGenerator property, so Title goes into TitleUsedInGenerator. Properties with
        /// zero or several such attributes are skipped. Writes use SilentSetPropertyValue rather
        /// than the SetPropertyValue used elsewhere.
        /// </summary>
        internal void UpdatePropertiesUsedInGenerator()
        {
            Attributes.SilentSetPropertyValue("InternalNameUsedInGenerator", InternalName);

            PropertyInfo[] propsInfo = GetType().GetProperties();
            foreach (PropertyInfo propInfo in propsInfo)
            {
                object[] objs = propInfo.GetCustomAttributes(typeof(NodePropertyDefinitionAttribute), true);
                if (objs.Length == 1 && (objs[0] as NodePropertyDefinitionAttribute).PersistValueUsedInGenerator)
                {
                    Attributes.SilentSetPropertyValue(GetUsedInGeneratorPropertyName(propInfo.Name), propInfo.GetValue(this, null));
                }
            }
        }

        /// <summary>
        /// Title gives TitleUsedInGenerator; GeneratePersistedInGeneratorPropertyIfNecessary
        /// defines properties under this same name.
        /// </summary>
        public static string GetUsedInGeneratorPropertyName(string name)
        {
            return name + "UsedInGenerator";
        }

        /// <summary>
        /// Returns the per-type cached collection and builds it on first use. Two threads may both
        /// miss the cache and both build; TryAdd keeps the first stored result, but the other
        /// caller still returns the collection it built itself.
        /// </summary>
        public PropDefinitionCollection GetPropertiesDefinitions()
        {
            string fullName = GetType().Namespace + "." + GetType().Name;
            if (!propertiesDefinitions.TryGetValue(fullName, out var properties))
            {
                properties = GeneratePropertiesDefinitions();
                propertiesDefinitions.TryAdd(fullName, properties);
            }

            return properties;
        }

        /// <summary>
        /// Adds one hidden string property per object generator of an IGenerateObject node, named
        /// through GeneratedObjectGUIDProperty. It runs while definitions are built, before
        /// Attributes exists, so property getters consulted by GetObjectGenerators at that point
        /// return default values.
        /// </summary>
        public virtual void AddObjectGeneratorProperties(PropDefinitionCollection properties)
        {
            if (this is IGenerateObject)
            {
                foreach (IObjectGenerator og in (this as IGenerateObject).GetObjectGenerators())
                {
                    PropDefinition def = new PropDefinition(GeneratedObjectGUIDProperty(og.Id), typeof(string));
                    def.Resolvers.Add(new VisibleResolver(false));
                    properties.Add(def);
                }
            }
        }

        /// <summary>
        /// Builds definitions in a fixed order. Standard properties come first, with InternalName
        /// first unless ShowInternalNamePropertyAfter names another property. Generated-GUID
        /// entries follow, then one entry per public property carrying exactly one
        /// NodePropertyDefinitionAttribute, in reflection order, each possibly followed by
        /// InternalName and by its hidden ...UsedInGenerator companion. If
        /// ShowInternalNamePropertyAfter names a property that produces no entry, InternalName is
        /// not added at all.
        /// </summary>
        public virtual PropDefinitionCollection GeneratePropertiesDefinitions()
		{
			var result = new PropDefinitionCollection();

			var nodeDefinition = FormDesignerPart.GeneratorManager.GetNodeInfo(GetType()).NodeDefinitionAttribute;

			AddStandardProperties(result, nodeDefinition);
            AddObjectGeneratorProperties(result);

			PropertyInfo[] propinfos = GetType().GetProperties();
			foreach (PropertyInfo propinfo in propinfos)
			{
				object[] objs = propinfo.GetCustomAttributes(typeof(NodePropertyDefinitionAttribute), true);

				var nodePropertyDefinitionAttribute = objs?.Length == 1 ? objs[0] as NodePropertyDefinitionAttribute : null;
				if (nodePropertyDefinitionAttribute == null)
					continue;


				PropDefinition propDef;
                // A Definition type supplies a ready-made PropDefinition, read from its static
                // Instance property or field through that object's Definition property; none of
                // the Set... steps below apply to it. Both members are found by name, and a
                // missing one throws ApplicationException.
                if (nodePropertyDefinitionAttribute.Definition != null)
				{
					var propDefinition = nodePropertyDefinitionAttribute.Definition.GetProperty("Instance")?.GetValue(null)
					                     ?? nodePropertyDefinitionAttribute.Definition.GetField("Instance")?.GetValue(null);

					if (propDefinition == null)
					{
						throw new ApplicationException("Property "+nodePropertyDefinitionAttribute.Definition.FullName+" MUST have a static property or field named 'Instance'.");
					}

					var definitionProperty = propDefinition.GetType()?.GetProperty("Definition");
					if (definitionProperty == null)
					{
						throw new ApplicationException("Property "+nodePropertyDefinitionAttribute.Definition.FullName+".Instance MUST have a property named Definition.");
					}

					propDef = definitionProperty.GetValue(propDefinition) as PropDefinition;
				}
				else
				{
					// Otherwise the definition is assembled from the property's other attributes,
					// and the order matters where two steps write the same field.
					// SetTypeConverters runs after AddFixedValuesIfPresent, so an explicit
					// TypeConverterAttribute replaces the standard values converter.
					// SetDescriptionHelper runs after SetDescription but writes Description, not
					// DisplayName.
					propDef = new PropDefinition(propinfo.Name, propinfo.PropertyType);
                    
					AddFixedValuesIfPresent(propinfo, nodePropertyDefinitionAttribute, propDef);
					SetCategory(propinfo, propDef);
					SetDescription(propinfo, propDef);
					SetDescriptionHelper(propinfo, propDef);
					SetReadOnly(propinfo, propDef);
					SetVisibility(propinfo, propDef);
					SetValidResolvers(propinfo, nodePropertyDefinitionAttribute, propDef);
					SetDefaultValue(propinfo, propDef, nodePropertyDefinitionAttribute);
					SetTypeConverters(propinfo, propDef);
					AddOptionalProperties(propinfo, propDef);
					SetPropertyEditor(propinfo, propDef);
				}

				result.Add(propDef);

				// Places InternalName right after the named property. The comparison uses
				// propDef.Name, so for a Definition-based entry the ready-made definition's name
				// is what has to match.
				if (nodeDefinition.ShowInternalNamePropertyAfter == propDef.Name)
				{
					AddKeyProperty(result, nodeDefinition);
				}

				GeneratePersistedInGeneratorPropertyIfNecessary(result, propinfo, nodePropertyDefinitionAttribute);
			}
			return result;
		}

		/// <summary>
		/// Adds the hidden string slot &lt;Property&gt;UsedInGenerator that
		/// UpdatePropertiesUsedInGenerator fills and GetEventNameUsedInGenerationFromId reads.
		/// </summary>
		private static void GeneratePersistedInGeneratorPropertyIfNecessary(PropDefinitionCollection result,
			PropertyInfo propinfo, NodePropertyDefinitionAttribute nodePropDefAtt)
		{
			if (nodePropDefAtt.PersistValueUsedInGenerator)
			{
				PropDefinition prop = new PropDefinition(GetUsedInGeneratorPropertyName(propinfo.Name), typeof(string));
				prop.DisplayName = GetUsedInGeneratorPropertyName(propinfo.Name);
				prop.Resolvers.Add(new VisibleResolver(false));

				result.Add(prop);
			}
		}

        /// <summary>
        /// BrowsableAttribute wins: when present, its fixed visibility is used and any
        /// BaseDesignerNodeVisibleResolverAttribute is ignored. Only the resolver attribute gives
        /// visibility computed from the properties it lists as dependencies.
        /// </summary>
        private static void SetVisibility(PropertyInfo propinfo, PropDefinition propDef)
        {
            object[] objs = propinfo.GetCustomAttributes(typeof(BrowsableAttribute), true);
            if (objs.Length == 1)
            {
                BrowsableAttribute browsableAttribute = objs[0] as BrowsableAttribute;
                propDef.Resolvers.Add(new VisibleResolver(browsableAttribute.Browsable));
            }
            else
            {
            objs = propinfo.GetCustomAttributes(typeof(BaseDesignerNodeVisibleResolverAttribute), true);
            if (objs.Length == 1)
            {
                BaseDesignerNodeVisibleResolverAttribute visibleResolversAttribute = objs[0] as BaseDesignerNodeVisibleResolverAttribute;
                propDef.Resolvers.Add(new BaseDesignerNodeVisibleResolver(propinfo.Name, visibleResolversAttribute.PropertiesDependencies));
            }
        }
        }

		/// <summary>
		/// Chooses a UI editor by type name, and the first match wins, so a ResponsiveSizes
		/// property gets its own editor even if it also carries EnableTextEditorAttribute.
		/// Properties matching no branch leave EditorTypeName unchanged.
		/// </summary>
		private static void SetPropertyEditor(PropertyInfo propinfo, PropDefinition propDef)
		{
			if (propinfo.PropertyType == typeof(ResponsiveSizes))
			{
				propDef.EditorTypeName = "Jalnora.SELDAZO.ObjectDesigner.UI.Editors.ResponsiveSizesUITypeEditor";
			}
			else if (propinfo.GetCustomAttributes(typeof(EnableTextEditorAttribute), true).Length == 1)
			{
				propDef.EditorTypeName = "Jalnora.SELDAZO.ObjectDesigner.UI.UITypeEditors.K2BTextExpressionEditor";
			}
			else if (propinfo.PropertyType == typeof(AttributeReferenceList))
			{
				propDef.EditorTypeName = "Jalnora.SELDAZO.ObjectDesigner.UI.Editors.AttributeReferenceListEditor";
			}
			else if (propinfo.PropertyType == typeof(FilterSemanticDateSet))
			{
				propDef.EditorTypeName = "Jalnora.SELDAZO.ObjectDesigner.UI.Editors.FilterSemanticDateSetEditor";
			}
            else if (propinfo.PropertyType == typeof(ConditionalThemeClasses))
            {
                propDef.EditorTypeName = "Jalnora.SELDAZO.ObjectDesigner.UI.Editors.ConditionalThemeClassesEditor";
            }
            else if (propinfo.PropertyType == typeof(ActivityLogItemsCollection))
            {
                propDef.EditorTypeName = "LanviRa.Utils.UI.ActivityLogEditor";
            }
        }

		/// <summary>
		/// Replaces propDef.Attributes with the KBObjectReferenceSettingsAttribute, when exactly
		/// one is present, followed by every attribute implementing IOptionAttribute, in reflection
		/// order.
		/// </summary>
		private static void AddOptionalProperties(PropertyInfo propinfo, PropDefinition propDef)
		{
			var attributes = new List<Attribute>();

			object[] objs;

			objs = propinfo.GetCustomAttributes(typeof(KBObjectReferenceSettingsAttribute), true);
			if (objs.Length == 1)
			{
				KBObjectReferenceSettingsAttribute tempAttr = objs[0] as KBObjectReferenceSettingsAttribute;
				attributes.Add(tempAttr);
			}

			foreach(var attr in propinfo.GetCustomAttributes(true))
			{
				if(attr is IOptionAttribute)
				{
					attributes.Add((Attribute)attr);
				}
			}

			propDef.Attributes = attributes.ToArray();
		}

		/// <summary>
		/// Copies the converter's type name as a string; the converter type itself is not loaded
		/// here.
		/// </summary>
		private static void SetTypeConverters(PropertyInfo propinfo, PropDefinition propDef)
		{
			object[] objs = propinfo.GetCustomAttributes(typeof(TypeConverterAttribute), true);
			if (objs.Length == 1)
			{
				TypeConverterAttribute tempAttr = objs[0] as TypeConverterAttribute;
				propDef.ConverterTypeName = tempAttr.ConverterTypeName;
			}
		}

		/// <summary>
		/// Description text comes from the helper's GetPropertyDescription call, made once while
		/// the cached definitions are built.
		/// </summary>
		private static void SetDescriptionHelper(PropertyInfo propinfo, PropDefinition propDef)
		{
			object[] objs = propinfo.GetCustomAttributes(typeof(DescriptionHelperAttribute), true);
			if (objs.Length == 1)
			{
				DescriptionHelperAttribute descHelperAttribute = objs[0] as DescriptionHelperAttribute;
				propDef.Description = descHelperAttribute.GetPropertyDescription();
			}
		}

		/// <summary>
		/// DescriptionAttribute supplies the grid label (DisplayName), not the description. Without
		/// it, the property name is split at each lower-to-upper boundary: MaxRowsPerPage becomes
		/// "Max Rows Per Page", while URLText stays one word because no lowercase letter precedes a
		/// capital.
		/// </summary>
		private static void SetDescription(PropertyInfo propinfo, PropDefinition propDef)
		{
			object[] objs = propinfo.GetCustomAttributes(typeof(DescriptionAttribute), true);
			if (objs.Length == 1)
			{
				DescriptionAttribute descAttr = objs[0] as DescriptionAttribute;
				propDef.DisplayName = descAttr.Description;
			}
			else
			{
				propDef.DisplayName = Regex.Replace(propinfo.Name, @"([a-z])([A-Z])", "$1 $2");
			}
		}

		/// <summary>
		/// Default sources are tried in order and the first one present wins: DefaultValueAttribute
		/// gives a constant, BaseDesignerNodeDefaultValueResolverAttribute gives a default computed
		/// from its listed dependencies, and NodePropertyDefinitionAttribute.DefaultResolverType is
		/// instantiated. With none of them, no default resolver is added.
		/// </summary>
		private static void SetDefaultValue(PropertyInfo propinfo, PropDefinition propDef, NodePropertyDefinitionAttribute nodePropDefAtt)
		{
			object[] objs = propinfo.GetCustomAttributes(typeof(DefaultValueAttribute), true);
			if (objs.Length == 1)
			{
				DefaultValueAttribute defValAttri = objs[0] as DefaultValueAttribute;
				propDef.Resolvers.Add(new Jalnora.SELDAZO.ObjectDesigner.Resolvers.DefaultResolver(defValAttri.Value));
			}
			else
			{
				objs = propinfo.GetCustomAttributes(typeof(BaseDesignerNodeDefaultValueResolverAttribute), true);
				if (objs.Length == 1)
				{
					BaseDesignerNodeDefaultValueResolverAttribute defValAttri = objs[0] as BaseDesignerNodeDefaultValueResolverAttribute;
					propDef.Resolvers.Add(new BaseDesignerNodeDefaultResolver(propinfo.Name, defValAttri.PropertiesDependencies));
				}
				else if (nodePropDefAtt.DefaultResolverType != null)
				{
					// Activator.CreateInstance needs a public parameterless constructor and throws
					// without one; the object must also implement IDefaultResolver, or a
					// SELDAZOObjectDesignerException names the type.
					object defaultResolver = Activator.CreateInstance(nodePropDefAtt.DefaultResolverType) ??
											 throw new SELDAZOObjectDesignerException(
												 "Default resolver type could not be instantiated");
					if (!(defaultResolver is IDefaultResolver))
					{
						throw new SELDAZOObjectDesignerException("Type " +
															 nodePropDefAtt.DefaultResolverType.AssemblyQualifiedName +
															 " is not a IDefaultResolver");
					}

					propDef.Resolvers.Add(defaultResolver as IDefaultResolver);
				}
			}
		}

		/// <summary>
		/// Unlike the default and read-only steps, these sources add up: one property may get the
		/// dependency-based resolver, a custom IValidResolver and a ValidValueResolver together,
		/// plus a UI validator flag.
		/// </summary>
		private static void SetValidResolvers(PropertyInfo propinfo, NodePropertyDefinitionAttribute nodePropDefAtt, PropDefinition propDef)
		{
			object[] objs = propinfo.GetCustomAttributes(typeof(BaseDesignerNodeValidResolverAttribute), true);
			if (objs.Length == 1)
			{
				BaseDesignerNodeValidResolverAttribute validValResolver = objs[0] as BaseDesignerNodeValidResolverAttribute;
				propDef.Resolvers.Add(new BaseDesignerNodeValidResolver(propinfo.Name, validValResolver.PropertiesDependencies));
			}

			if (nodePropDefAtt.ValidResolverType != null)
			{
				object validResolver = Activator.CreateInstance(nodePropDefAtt.ValidResolverType) ??
									   throw new SELDAZOObjectDesignerException(
										   $"{nodePropDefAtt.ValidResolverType} could not be instantiated");
				if (!(validResolver is IValidResolver))
				{
					throw new SELDAZOObjectDesignerException($"{nodePropDefAtt.ValidResolverType} is not IValidResolver");
				}

				propDef.Resolvers.Add(validResolver as IValidResolver);
			}

			// UniqueKeyType reaches a resolver only through this branch, so it takes effect only
			// on properties marked NotNull.
			if (nodePropDefAtt.NotNull)
			{
				propDef.Resolvers.Add(new ValidValueResolver(nodePropDefAtt.NotNull, nodePropDefAtt.UniqueKeyType));
			}

			// The UI validator is registered as a flag holding the validator's assembly-qualified
			// type name, not as a resolver instance.
			if (propinfo.GetCustomAttributes(typeof(BaseDesignerNodeUIValidatorAttribute), true).Length == 1)
			{
				propDef.AddFlag("UIValidResolver", typeof(BaseDesignerNodeUIValidator).AssemblyQualifiedName);
			}
		}

		/// <summary>
		/// ReadOnlyAttribute takes precedence even when false: ReadOnly(false) adds no resolver and
		/// also skips the BaseDesignerNodeReadonlyResolverAttribute lookup, so such a property
		/// never becomes read-only through dependencies.
		/// </summary>
		private static void SetReadOnly(PropertyInfo propinfo, PropDefinition propDef)
		{
			object[] objs = propinfo.GetCustomAttributes(typeof(ReadOnlyAttribute), true);
			if (objs.Length == 1)
			{
				var readOnlyAttribute = objs[0] as ReadOnlyAttribute;
				if (readOnlyAttribute.IsReadOnly)
				{
					propDef.Resolvers.Add(new Artech.Common.Properties.Resolvers.ReadOnlyResolver(true));
				}
			}
			else
			{
				objs = propinfo.GetCustomAttributes(typeof(BaseDesignerNodeReadonlyResolverAttribute), true);
				if (objs.Length == 1)
				{
					var readOnlyAttribute = objs[0] as BaseDesignerNodeReadonlyResolverAttribute;
					propDef.Resolvers.Add(new BaseDesignerNodeReadonlyResolver(propinfo.Name, readOnlyAttribute.PropertiesDependencies));
				}
			}
		}

		/// <summary>
		/// Instance method because Category needs this node's class; the result has the form
		/// &lt;node name&gt;\&lt;category&gt;.
		/// </summary>
		private void SetCategory(PropertyInfo propinfo, PropDefinition propDef)
		{
			object[] objs = propinfo.GetCustomAttributes(typeof(CategoryAttribute), true);
			if (objs.Length == 1)
			{
				CategoryAttribute catAttr = objs[0] as CategoryAttribute;
				propDef.Category = Category(catAttr.Category);
			}
		}

		/// <summary>
		/// Values is a delimited list: its first and last characters are dropped and the rest is
		/// split on ';'. An item key:text gives a stored key and a shown text, a bare item uses
		/// itself for both, and * sets unique to false. Example: [0:None;1:Single;*] on an int
		/// property gives (0, None) and (1, Single) with unique false. A non-numeric key on an int
		/// property makes int.Parse throw FormatException.
		/// </summary>
		private static void AddFixedValuesIfPresent(PropertyInfo propinfo, NodePropertyDefinitionAttribute nodePropDefAtt, PropDefinition propDef)
		{
			if (!String.IsNullOrEmpty(nodePropDefAtt.Values))
			{
				List<ValuesItem> valueItems = new List<ValuesItem>(10);
				string values = nodePropDefAtt.Values.Substring(1, nodePropDefAtt.Values.Length - 2);
				bool unique = true;
				foreach (string value in values.Split(new char[] { ';' }))
				{
					if (value == "*")
						unique = false;
					else
						if (value.Contains(':'))
					{
						var s = value.Split(new char[] { ':' });
						// The type is compared by full name, so only properties of exactly
						// System.Int32 get parsed int keys; long or enum properties keep string
						// keys.
						if (propinfo.PropertyType.FullName != "System.Int32")
							valueItems.Add(new ValuesItem(s[0], s[1]));
						else
							valueItems.Add(new ValuesItem(int.Parse(s[0]), s[1]));
					}
					else
						valueItems.Add(new ValuesItem(value, value));
				}

				propDef.ConverterTypeName = typeof(Artech.Common.Properties.StandardValuesConverter).AssemblyQualifiedName;
				propDef.Resolvers.Add(new ValuesResolver(valueItems, unique));
			}
			else
			{
				// Without fixed values, a BaseDesignerNodeValuesResolverAttribute supplies the
				// list: its own Resolver when one is given, otherwise a
				// BaseDesignerNodeValuesResolver keyed by the property name.
				object[] objs = propinfo.GetCustomAttributes(typeof(BaseDesignerNodeValuesResolverAttribute),
					true);
				if (objs.Length == 1)
				{
					propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
					BaseDesignerNodeValuesResolverAttribute defValAttri = objs[0] as BaseDesignerNodeValuesResolverAttribute;
					if (defValAttri.Resolver == null)
					{
						propDef.Resolvers.Add(new BaseDesignerNodeValuesResolver(propinfo.Name));
					}
					else
					{
						propDef.Resolvers.Add(defValAttri.Resolver);
					}
				}
			}
		}

		/// <summary>
		/// Adds InternalName here unless its position is deferred, then three hidden properties:
		/// the string InternalNameUsedInGenerator, and the int properties OnAddOrRemoveNode and
		/// OnParentChange, both defaulting to 0.
		/// </summary>
		private void AddStandardProperties(PropDefinitionCollection propertiesDefinition, NodeDefinitionAttribute nodeDefinition)
		{
			if (nodeDefinition.ShowInternalNamePropertyAfter == null)
			{
				AddKeyProperty(propertiesDefinition, nodeDefinition);
			}

			PropDefinition internalNamePropDef = new PropDefinition("InternalNameUsedInGenerator", typeof(string));
			internalNamePropDef.DisplayName = "InternalNameUsedInGenerator";
			internalNamePropDef.Resolvers.Add(new VisibleResolver(false));
			propertiesDefinition.Add(internalNamePropDef);

			PropDefinition addDelOnStructPropDef = new PropDefinition(DependencyProperties.OnAddOrRemoveNode, typeof(System.Int32));
			addDelOnStructPropDef.Resolvers.Add(new DefaultResolver(0));
			addDelOnStructPropDef.Resolvers.Add(new VisibleResolver(false));
			propertiesDefinition.Add(addDelOnStructPropDef);

			PropDefinition parentAsignationPropDef = new PropDefinition("OnParentChange", typeof(System.Int32));
			parentAsignationPropDef.Resolvers.Add(new DefaultResolver(0));
			parentAsignationPropDef.Resolvers.Add(new VisibleResolver(false));
			propertiesDefinition.Add(parentAsignationPropDef);
		}

		/// <summary>
		/// The display name is the node definition's InternalNameDescription with " (Id)" appended
		/// unless it is exactly Id, so Name becomes "Name (Id)". ValidKeyResolver is always
		/// attached; visibility and read-only state come from the node definition's flags.
		/// </summary>
		private PropDefinition AddKeyProperty(PropDefinitionCollection result, NodeDefinitionAttribute nodeDefinition)
		{
			PropDefinition keyPropDef = new PropDefinition(DependencyProperties.InternalName, typeof(string));
			keyPropDef.DisplayName = nodeDefinition.InternalNameDescription;
			if (keyPropDef.DisplayName != "Id")
			{
				keyPropDef.DisplayName += " (Id)";
			}
			keyPropDef.Resolvers.Add(new ValidKeyResolver());
			if (!nodeDefinition.InternalNameVisible)
			{
				keyPropDef.Resolvers.Add(new VisibleResolver(false));
			}

			if (nodeDefinition.InternalNameReadonly)
			{
				keyPropDef.Resolvers.Add(new Artech.Common.Properties.Resolvers.ReadOnlyResolver(true));
			}

			result.Add(keyPropDef);
			return keyPropDef;
		}

		#endregion

		#region Get References

		/// <summary>
		/// Gathers KB object references from this node's own property values, relative to the
		/// owning object's key; child nodes are not visited.
		/// </summary>
		public IEnumerable<EntityReference> GetKBObjectReferences()
		{
			return Artech.Architecture.Common.Helpers.PropertyReferences.GetReferences(FormDesignerPart.Model, FormDesignerPart.KBObject.Key, Attributes);
		}

		#endregion

		#region Childs management utility methods

		/// <summary>
		/// Child types come from ChildDefinitionAttribute on the node class, inherited ones
		/// included; overrides change which types the support checks below consider.
		/// </summary>
		protected internal virtual IEnumerable<Type> GetChildTypes()
		{
			foreach (ChildDefinitionAttribute childDefinition in GetType().GetCustomAttributes(typeof(ChildDefinitionAttribute), true))
			{
				yield return childDefinition.Type;
			}
		}

		/// <summary>
		/// Each type must also be registered in the GeneratorManager's node info for this class, or
		/// the dictionary indexer throws KeyNotFoundException.
		/// </summary>
		internal IEnumerable<ChildDefinitionAttribute> GetChildDefinitionAttributes()
		{
			foreach (Type type in GetChildTypes())
			{
				yield return FormDesignerPart.GeneratorManager.GetNodeInfo(GetType()).ChildDefinitionAttributes[type];
			}
		}

		/// <summary>
		/// Yields required child definitions (Optional false) whose exact type has no child yet,
		/// that is, the children still missing from this node.
		/// </summary>
		internal IEnumerable<ChildDefinitionAttribute> GetNoOptionalChilds()
		{
			foreach (Type type in GetChildTypes())
			{
				ChildDefinitionAttribute att = FormDesignerPart.GeneratorManager.GetNodeInfo(GetType()).ChildDefinitionAttributes[type];
				if (!att.Optional && !HasChildNodeType(type))
				{
					yield return att;
				}
			}
		}

		/// <summary>
		/// Exact type match; a child whose class derives from data does not count.
		/// </summary>
		protected bool HasChildNodeType(Type data)
		{
			foreach (BaseDesignerNode child in Children)
			{
				if (child.GetType() == data)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when type is among GetSupportChildsTypes: declared, and either Multiple or not yet
		/// present.
		/// </summary>
		public bool SupportChildType(Type type)
		{
			foreach (Type allowedType in GetSupportChildsTypes())
			{
				if (allowedType == type)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// For parents with ChildrenOrdered, suggestIndex must also fall inside CurrentChildBounds;
		/// null bounds, for a single-instance type already present in an unordered case, give
		/// false.
		/// </summary>
		public bool SupportChildType(Type type, int suggestIndex)
		{
			if (_FormDesignerPart.GeneratorManager.GetNodeInfo(GetType()).NodeDefinitionAttribute.ChildrenOrdered)
			{
				// For ordered children the index must fall within the type's current bounds.
				var bounds = CurrentChildBounds(type);
				// Bounds are inclusive at both ends; CurrentChildBounds explains how they are
				// derived.
				return bounds?.BetweenRange(suggestIndex) ?? false;
			}

			return SupportChildType(type);
		}

		/// <summary>
		/// Inclusive index range: Bounds(1, 3) accepts 1, 2 and 3. MIN may be -1 and MAX may equal
		/// the child count.
		/// </summary>
		internal struct Bounds
		{
			readonly int _min;
			readonly int _max;

			internal int MIN { get { return _min; } }

			internal int MAX { get { return _max; } }

			internal Bounds(int min, int max)
			{
				_min = min;
				_max = max;
			}

			internal bool BetweenRange(int index)
			{
				return index >= MIN && index <= MAX;
			}
		}

		/// <summary>
		/// Unordered parents: a single-instance type already present gives null, otherwise the full
		/// range -1..Count. Ordered parents: MIN is the position of the last child whose type ranks
		/// below the given type, and MAX the position of the first child ranking above it. Example:
		/// child ranks [0, 0, 1, 2] and a rank-1 type give MIN 1 after the second child and MAX 3
		/// at the fourth, so Bounds(1, 3).
		/// </summary>
		internal Bounds? CurrentChildBounds(Type type)
		{
			BaseDesignerNodeTypeInfo typeInfo = FormDesignerPart.GeneratorManager.GetNodeInfo(GetType());
			bool onlyOne = !typeInfo.ChildDefinitionAttributes[type].Multiple;
			if (!typeInfo.NodeDefinitionAttribute.ChildrenOrdered)
			{
				if (onlyOne)
				{
					// If an only-one child type is not present yet, it can go anywhere.
					if (GetChildByType(type) != null)
						return null;
					return new Bounds(-1, Children.Count);
				}
				else
				{
					if (SupportChildType(type))
					{
						return new Bounds(-1, Children.Count);
					}
				}
				throw new SELDAZOObjectDesignerException(Messages.FormDesignerDoNotSupportChildType);
			}

			int childTypeIndex = typeInfo.GetChildTypeIndex(type);
			int min = -1;
			int max = Children.Count;
			for (int i = 0; i < Children.Count; i++)
			{
				int child = typeInfo.GetChildTypeIndex(Children[i].GetType());
				if (child < childTypeIndex)
				{
					min = i;
				}
				else if (child > childTypeIndex)
				{
					max = i;
					break;
				}
			}

			return new Bounds(min, max);
		}

		public bool SupportChilds(BaseDesignerNodeCollection elements)
		{
			return true;
		}

		/// <summary>
		/// Declared child types that can still be added: Multiple types always, single-instance
		/// types only while absent.
		/// </summary>
		protected internal virtual IEnumerable<Type> GetSupportChildsTypes()
		{
			foreach (ChildDefinitionAttribute childDefinition in GetChildDefinitionAttributes())
			{
				if (childDefinition.Multiple || !HasChildNodeType(childDefinition.Type))
				{
					yield return childDefinition.Type;
				}
			}
		}

		public IEnumerable<ChildDefinitionAttribute> GetSupportChildDefinitionAttributes()
		{
			foreach (Type type in GetSupportChildsTypes())
			{
				yield return FormDesignerPart.GeneratorManager.GetNodeInfo(GetType()).ChildDefinitionAttributes[type];
			}
		}
		#endregion

		#region Index related methods

		/// <summary>
		/// Position inside the parent's Children, found by IndexOf on each read. The root reports
		/// 0, and a parentless node that is not the root throws.
		/// </summary>
		public int Index
		{
			get
			{
				if (Parent != null)
					return Parent.Children.IndexOf(this);
                if (this is BaseDesignerRootNode)
                    return 0; // ROOT element index is 0.

				throw new SELDAZOObjectDesignerException("Node index could not be found because the node is not inside the tree");
			}
		}

		#endregion

		#region Node Initialization

		/// <summary>
		/// When no InternalName exists, FormDesignerPart.SetNewInternalName assigns one and
		/// InternalNameUsedInGenerator is set to empty, so this node starts without a
		/// generation-time name. The virtual InitializeNewNode then runs; its return value is
		/// discarded and this method returns true.
		/// </summary>
		public bool InternalInitializeNewNode(IDictionary<string, object> values)
		{
			if (string.IsNullOrEmpty(InternalName))
			{
                
                FormDesignerPart.SetNewInternalName(this);
				Attributes.SetPropertyValue("InternalNameUsedInGenerator", string.Empty);
			}
			InitializeNewNode(values);

			return true;
		}

		/// <summary>
		/// Returns true whatever InitializeExistingNode reports.
		/// </summary>
		internal bool InternalInitializeExistingNode(IDictionary<string, object> values)
		{
			InitializeExistingNode(values);

			return true;
		}


		/// <summary>
		/// Subclass hooks; values may be null, as AddNewChild passes null.
		/// </summary>
		protected internal virtual bool InitializeNewNode(IDictionary<string, object> values)
		{
			return false;
		}

		protected virtual bool InitializeExistingNode(IDictionary<string, object> values)
		{
			return false;
		}

		#endregion

		#region Move/ Add And Delete Nodes Functions

		/// <summary>
		/// Reparents this node. The root or a detached node throws, and moving to the current
		/// parent changes nothing and returns the current Index. BeforeParentChange fires while the
		/// node is still under the old parent. The node is then removed, linked to the new parent
		/// and inserted at that parent's suggested index, and AfterParentChange receives the new
		/// and old parents. This method reports no command and raises neither OnAddNode nor
		/// OnRemoveNode.
		/// </summary>
		public int MoveToParent(BaseDesignerNode parentNode)
		{
			if (Parent == null)
				throw new SELDAZOObjectDesignerException("Parent cannot be null");

			if (Parent != parentNode)
			{
				BeforeParentChange?.Invoke(this, new OnParentChangeArgs(this, parentNode, Parent));
				var oldParent = Parent;
				Parent.Children.Remove(this);
				SetParent(parentNode);
				int newIndex = Parent.AddChild(this);
				AfterParentChange?.Invoke(this, new OnParentChangeArgs(this, Parent, oldParent));
				return newIndex;
			}

			return Index;
        }

		/// <summary>
		/// The index counts positions after the node is taken out: in [A, B, C], moving A to 2
		/// removes it, leaving [B, C], then inserts at 2, giving [B, C, A]. A negative index trips
		/// the Trace assertion and is then ignored; an index equal to the current one or not below
		/// the child count does nothing. formerIndex is read before removal so the event and
		/// ChangeNodeIndexCommand carry both positions.
		/// </summary>
		public void MoveToIndex(int index)
		{
			Trace.Assert(index >= 0, "The element to move is not present in the collection.");

			if (index >= 0 && Parent != null)
			{
				if (Index != index && index < Parent.Children.Count)
				{
					int formerIndex = this.Index;
					Parent.Children.Remove(this);
					Parent.Children.Insert(index, this);
					if (OnIndexChange != null)
					{
						OnIndexChange(this, new OnIndexChangeArgs(this, index, formerIndex));
					}
					FormDesignerPart.OnMetadataChanged(new ChangeNodeIndexCommand(Parent, this, formerIndex, index));
				}
			}
		}

		/// <summary>
		/// Inserts the node at the suggested index, raises OnAddNode on this parent and reports an
		/// InsertNodeCommand. Unlike AddNewChild, it does not call InternalInitializeNewNode.
		/// </summary>
		public int InsertNode(BaseDesignerNode node)
		{
			int addIndex = AddChild(node);
			OnAddNode?.Invoke(this, new OnAddNodeArgs(addIndex, node, this));

			FormDesignerPart.OnMetadataChanged(new InsertNodeCommand(this, node, addIndex));
			return addIndex;
		}

		/// <summary>
		/// index must lie in 0..Children.Count; otherwise AddChild throws before any event or
		/// command.
		/// </summary>
		public void InsertNode(BaseDesignerNode node, int index)
		{
			AddChild(node, index);
			OnAddNode?.Invoke(this, new OnAddNodeArgs(index, node, this));
			FormDesignerPart.OnMetadataChanged(new InsertNodeCommand(this, node, index));
		}

		/// <summary>
		/// The child is initialized first, so it already has an InternalName when it joins the
		/// tree; it is then inserted and OnAddNode is raised, and an AddNodeCommand is reported
		/// only when setDirty is true.
		/// </summary>
		public void AddNewChild(BaseDesignerNode childNode, int index, bool setDirty)
		{
			childNode.InternalInitializeNewNode(null);
			AddChild(childNode, index);

			OnAddNode?.Invoke(this, new OnAddNodeArgs(index, childNode, this));

			if (setDirty)
			{
				FormDesignerPart.OnMetadataChanged(new AddNodeCommand(this, childNode));
			}
		}

		private void InitializeChildNodes()
		{
			foreach (var n in Children)
			{
				n.InternalInitializeNewNode(null);
				n.InitializeChildNodes();
			}
		}

		/// <summary>
		/// Public entry point: suggested index, reported as a change.
		/// </summary>
		public int AddNewChild(BaseDesignerNode childNode)
		{
			return AddNewChild(childNode, true);
		}

		/// <summary>
		/// The index is computed before insertion with GetSuggestIndexForChild, the same position
		/// AddChild(node) would pick, so the returned value is where the child lands.
		/// </summary>
		internal int AddNewChild(BaseDesignerNode childNode, bool setDirty)
		{
			int index = GetSuggestIndexForChild(childNode.GetType());
			AddNewChild(childNode, index, setDirty);
			return index;
		}

		/// <summary>
		/// childNode must be a child of this node, since its index is read through its own Parent.
		/// That index is taken before removal so OnRemoveNode and RemoveNodeCommand can record
		/// where the child was.
		/// </summary>
		public void RemoveChild(BaseDesignerNode childNode)
		{
			int index = childNode.Index;
			Children.Remove(childNode);
			OnRemoveNode?.Invoke(this, new OnRemoveNodeArgs(index, childNode, this));

			FormDesignerPart.OnMetadataChanged(new RemoveNodeCommand(this, childNode, index));
		}

		#endregion

		#region Design Time

		/// <summary>
		/// Gets the node description.
		/// </summary>
		/// <value>The node description.</value>
		public virtual string InternalCaption
		{
			get { return Name; }
		}

		/// <summary>
		/// Gets the name of the image to use.
		/// </summary>
		/// <value>The name of the image.</value>
		public virtual string ImageName
		{
			get { return FormDesignerPart.GeneratorManager.GetNodeInfo(GetType()).NodeDefinitionAttribute.IconName; }
		}

		#endregion

		#region IBaseDesignerNode Implementation

		/// <summary>
		/// Gets all the children nodes of the current node.
		/// </summary>
		/// <param name="nodeCollection">The node collection.</param>
		/// <param name="recursive">If true the function returns childen and successors</param>
		/// <returns></returns>
		public void NodesCollection(ref BaseDesignerNodeCollection nodeCollection, bool recursive)
		{
			// Pre-order walk: each child is appended before its descendants, so children [A, B]
			// where A has child A1 give A, A1, B. nodeCollection must not be null, and this node
			// itself is not added.
			foreach (BaseDesignerNode child in Children)
			{
				nodeCollection.Add(child);
				if (recursive)
				{
					child.NodesCollection(ref nodeCollection, recursive);
				}
			}
		}

		public string Path
		{
			get
			{
				if (Parent == null)
				{
					return "/" + Name + "[@InternalName=\"" + InternalName + "\"]";
				}

				return Parent.Path + "/" + Name + "[@InternalName=\"" + InternalName + "\"]";
			}
		}

		/// <summary>
		/// The root is never deletable. A type missing from the parent's child definitions counts
		/// as optional. A required type is deletable only while another child of the same exact
		/// type remains, so with two instances the result is true and with one it is false. When
		/// the parent's node info has ManagesChildrenSet and the parent implements
		/// ICanDeleteChildNode, CanDeleteChild must agree as well.
		/// </summary>
		public bool CanBeDeleted()
		{
			if (Parent == null)
			{
				return false;
			}
			else
			{
				Dictionary<Type, ChildDefinitionAttribute> childAttrs = FormDesignerPart.GeneratorManager.GetNodeInfo(Parent.GetType()).ChildDefinitionAttributes;
				bool optional = childAttrs.ContainsKey(this.GetType()) ? childAttrs[this.GetType()].Optional : true;

				if (FormDesignerPart.GeneratorManager.GetNodeInfo(Parent.GetType()).ManagesChildrenSet && Parent is ICanDeleteChildNode)
				{
					return (Parent as ICanDeleteChildNode).CanDeleteChild(this) && (optional || (Parent.GetChildrenByType(new Type[] { this.GetType() }).Count() > 1));
				}

				return (optional || (Parent.GetChildrenByType(new Type[] { GetType() }).Count()> 1));
			}
		}

		/// <summary>
		/// Selects the elements.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="xpath">The xpath.</param>
		/// <returns></returns>
		public IEnumerable<T> SelectElements<T>(string xpath)
		{
			// Cast is lazy, so a match that is not a T throws InvalidCastException during
			// enumeration, not at this call.
			return SelectElements(xpath).Cast<T>();
		}

		/// <summary>
		/// Selects the elements.
		/// </summary>
		/// <param name="xpath">The xpath.</param>
		/// <returns></returns>
		public IEnumerable<BaseDesignerNode> SelectElements(string xpath)
		{
			// Evaluates the expression over the designer tree through FormDesignerXPathNavigator,
			// with this node as the context.
			return FormDesignerXPathNavigator.SelectElements(this, xpath);
		}

		/// <summary>
		/// Selects the single element.
		/// </summary>
		/// <param name="xpath">The xpath.</param>
		/// <returns></returns>
		public BaseDesignerNode SelectSingleElement(string xpath)
		{
			return FormDesignerXPathNavigator.SelectSingleElement(this, xpath);
		}

		/// <summary>
		/// Implements IXPathNavigable, so standard System.Xml.XPath APIs can walk the designer tree
		/// as if it were XML.
		/// </summary>
		public XPathNavigator CreateNavigator()
		{
			return new FormDesignerXPathNavigator(this);
		}

		/// <summary>
		/// Gets the variable definitions of this node, including the dynamic ones.
		/// </summary>
		private IDictionary<string, VariableDefAttribute> GetVariableDefAttributes()
		{
			// Copies the static definitions so dynamic ones can be added without touching the
			// shared node info. A dynamic id that repeats a static or another dynamic id makes
			// Dictionary.Add throw ArgumentException.
			Dictionary<string, VariableDefAttribute> variablesAttributes = new Dictionary<string, VariableDefAttribute>(FormDesignerPart.GeneratorManager.GetNodeInfo(GetType()).VariableDefAttributes);
			if (this is IDynamicVariablesGenerator)
			{
				foreach (var variable in (this as IDynamicVariablesGenerator).GetDynamicVariables())
				{
					variablesAttributes.Add(variable.InternalId, variable);
				}
			}
			return variablesAttributes;
		}

        /// <summary>
        /// Static definitions win over dynamic ones with the same id; null when neither has it.
        /// </summary>
        private VariableDefAttribute GetVariableDefAttribute(string internalId)
        {
            var variablesAttributes = FormDesignerPart.GeneratorManager.GetNodeInfo(GetType()).VariableDefAttributes;
            if (variablesAttributes.ContainsKey(internalId))
            {
                return variablesAttributes[internalId];
            }
            else
            {
                var dynamicVariables = this as IDynamicVariablesGenerator;
                if (this is IDynamicVariablesGenerator)
                {
                    return dynamicVariables.GetDynamicVariables().FirstOrDefault(v => v.InternalId == internalId);
                }
                return null;
            }
        }

        /// <summary>
        /// Expands the variable pattern from live values. The regex captures a word in braces:
        /// ParentInternalName becomes the parent's InternalName, which needs a parent, and any
        /// other name becomes that property's value in this node's bag, with a null value leaving
        /// the placeholder in place. Example: {ParentInternalName}Page under parent Orders gives
        /// OrdersPage. A node that is not IVariablesGenerator, or an unknown id, throws.
        /// </summary>
        public string GetVariableNameFromId(string internalId)
        {
            if (this is IVariablesGenerator)
            {
                VariableDefAttribute variableDef = GetVariableDefAttribute(internalId);
                if (variableDef != null)
                {
                    string varNamePattern = variableDef.PatternName;
                    foreach (Capture capt in Regex.Match(varNamePattern, "{?(\\w+)}").Groups[1].Captures)
                    {
                        if (capt.Value.Equals("ParentInternalName", StringComparison.InvariantCultureIgnoreCase))
                        {
                            varNamePattern = varNamePattern.Replace("{" + capt.Value + "}", Parent.InternalName);
                        }
                        else if (Attributes.GetPropertyValue<string>(capt.Value) != null)
                        {
                            varNamePattern = varNamePattern.Replace("{" + capt.Value + "}", Attributes.GetPropertyValue(capt.Value).ToString());
                        }
                    }
                    return varNamePattern;
                }
                else
                {
                    throw new SELDAZOObjectDesignerException(string.Format(Messages.FormDesignerDoesNotIncludeVariableDefinition, Name, internalId));
                }
            }
            else
            {
                throw new SELDAZOObjectDesignerException(string.Format(Messages.FormDesignerDoesNotImplementVariablesGenerator, Name));
            }
        }

		/// <summary>
		/// Works like GetVariableNameFromId but over MethodDefinitionChain, so a node also resolves
		/// method ids declared by its ancestors. A missing parent turns ParentInternalName into an
		/// empty string, and other placeholders take this node's property value through ToString.
		/// </summary>
		public string GetEventNameFromId(string internalId)
		{
			if (this is IMethodsGenerator)
			{
				IDictionary<string, MethodDefAttribute> methods = MethodDefinitionChain;
				if (methods.ContainsKey(internalId))
				{
					string varNamePattern = GetMethodNamePatternFromInternalId(internalId, methods);
					foreach (Capture capt in Regex.Match(varNamePattern, "{?(\\w+)}").Groups[1].Captures)
					{
						if (capt.Value.Equals("ParentInternalName", StringComparison.InvariantCultureIgnoreCase))
						{
							varNamePattern = varNamePattern.Replace("{" + capt.Value + "}", Parent?.InternalName ?? String.Empty);
						}
						else
						{
							varNamePattern = varNamePattern.Replace("{" + capt.Value + "}", Attributes.GetPropertyValue(capt.Value).ToString());
						}
					}
					return varNamePattern;
				}
				else
				{
					throw new SELDAZOObjectDesignerException("Could not find method definition for method with internal id '" + internalId + "'.");
				}
			}
			else
			{
				throw new SELDAZOObjectDesignerException("Node with internal id '" + internalId + "' and type '" + GetType().FullName + "' does not implement " + typeof(IMethodsGenerator).FullName + ".");
			}
		}
		/// <summary>
		/// A pattern starting with "GlobalEvents." gets that text replaced by the model's qualified
		/// global events name from GlobalEventsHelper; string.Replace acts on every occurrence, not
		/// only the prefix.
		/// </summary>
		private string GetMethodNamePatternFromInternalId(string internalId, IDictionary<string, MethodDefAttribute> methods)
		{
			string varNamePattern = methods[internalId].PatternName;
			if (varNamePattern.StartsWith("GlobalEvents."))
			{
				varNamePattern = varNamePattern.Replace("GlobalEvents.", GlobalEventsHelper.GetGlobalEventsQualifiedName(this.Model).ToString() + ".");
			}
			return varNamePattern;
		}

		/// <summary>
		/// Merges method definitions from this node up to the root, and the first id seen wins, so
		/// a node's own definition hides an ancestor's with the same id. The static part is built
		/// on the first read and kept for this instance, even if the node later moves. Each read
		/// then adds dynamic methods from IDynamicMethodsGenerator nodes on the current ancestor
		/// path whose ids are still absent.
		/// </summary>
		private IDictionary<string, MethodDefAttribute> MethodDefinitionChain
		{
			get
			{
				if (m_methodDefinitionChain == null)
				{
					m_methodDefinitionChain = new Dictionary<string, MethodDefAttribute>();

					// Get defined events and controls for parents and add them to the list.
					for (BaseDesignerNode node = this; node != null; node = node.Parent)
					{
						foreach (var kBoth in node.FormDesignerPart.GeneratorManager.GetNodeInfo(node.GetType()).MethodDefAttributes)
						{
							if (!m_methodDefinitionChain.ContainsKey(kBoth.Key))
							{
								m_methodDefinitionChain.Add(kBoth);
							}
						}
					}
				}

				for (BaseDesignerNode node = this; node != null; node = node.Parent)
				{
					IDynamicMethodsGenerator iDynamic = node as IDynamicMethodsGenerator;
					if (iDynamic != null)
					{
						foreach (MethodDefAttribute dynamicMethod in iDynamic.GetDynamicMethods())
						{
							if (!m_methodDefinitionChain.ContainsKey(dynamicMethod.InternalId))
							{
								m_methodDefinitionChain.Add(dynamicMethod.InternalId, dynamicMethod);
							}
						}
					}
				}
				return m_methodDefinitionChain;
			}

		}

        /// <summary>
		/// Gets the variable name from id.
		/// </summary>
		/// <remarks>
		/// We are using only the internalname of the direct parent in the node heirarchy
		/// while processing the variable name pattern if the variable name contains
		/// ParentInternalName keyword.
		/// </remarks>
        /// <param name="internalId">The internal id.</param>
        /// <returns></returns>
        public string GetControlNameFromId(string internalId)
        {
            // Builds two names from the control pattern: one from live internal names, which is
            // returned, and one from the ...UsedInGenerator snapshots. ParentInternalName maps to
            // the parent's values, which needs a parent, and other placeholders map to this node's
            // names rather than property values. Both go to
            // FormDesignerPart.BeforeReturnGetControlNameFromId, then again once per
            // OldPatternNames entry, with that older pattern filled from this node's
            // generation-time name. Unknown ids throw.
            IDictionary<string, ControlDefAttribute> controls = GetControlDefAttributes();
            if (controls.ContainsKey(internalId))
            {
                ControlDefAttribute controlAttribute = controls[internalId];
                string control = controlAttribute.PatternName;
                Match match = Regex.Match(control, "{?(\\w+)}");
                string controlInGenerator = control;
                string controlInGeneratorUsingOldNames = control;
                foreach (Capture capt in match.Groups[1].Captures)
                {
                    if (capt.Value.Equals("ParentInternalName", StringComparison.InvariantCultureIgnoreCase))
                    {
                        controlInGenerator = control.Replace("{" + capt.Value + "}", Parent.InternalName);
                        controlInGeneratorUsingOldNames = control.Replace("{" + capt.Value + "}", Parent.InternalNameUsedInGenerator);
                    }
                    else
                    {
                        controlInGenerator = control.Replace("{" + capt.Value + "}", this.InternalName);
                        controlInGeneratorUsingOldNames = control.Replace("{" + capt.Value + "}", this.InternalNameUsedInGenerator);
                    }
                }

                FormDesignerPart.BeforeReturnGetControlNameFromId(this, controlAttribute, controlInGenerator, controlInGeneratorUsingOldNames);

                if (controlAttribute.OldPatternNames != null && controlAttribute.OldPatternNames.Any())
                {
                    foreach (string oldPatternName in controlAttribute.OldPatternNames)
                    {
                        Match oldMatch = Regex.Match(oldPatternName, "{?(\\w+)}");
                        string controlInGeneratorUsingOldNamesObsolete = oldPatternName;
                        foreach (Capture capt in oldMatch.Groups[1].Captures)
                        {
                            controlInGeneratorUsingOldNamesObsolete = oldPatternName.Replace("{" + capt.Value + "}", this.InternalNameUsedInGenerator);
                        }
                        FormDesignerPart.BeforeReturnGetControlNameFromId(this, controlAttribute, controlInGenerator, controlInGeneratorUsingOldNamesObsolete);
                    }
                }


                return controlInGenerator;
            }
            throw new SELDAZOObjectDesignerException(string.Format(Messages.FormDesignerGetControlNameFromIdFailed, internalId));
        }

        /// <summary>
        /// Copy-then-add like GetVariableDefAttributes; a dynamic control reusing an existing id
        /// throws ArgumentException.
        /// </summary>
        private IDictionary<string, ControlDefAttribute> GetControlDefAttributes()
        {
            Dictionary<string, ControlDefAttribute> controlDefAttributes = new Dictionary<string, ControlDefAttribute>(FormDesignerPart.GeneratorManager.GetNodeInfo(GetType()).ControlDefAttributes);
            if (this is IDynamicControlsGenerator)
            {
                IEnumerable<ControlDefAttribute> controls = ((IDynamicControlsGenerator)this).GetDynamicControls();
                foreach (var control in controls)
                {
                    controlDefAttributes.Add(control.InternalId, control);
                }
            }
            return controlDefAttributes;
        }

        /// <summary>
        /// Same expansion as GetControlNameFromId, but from the ...UsedInGenerator snapshots only.
        /// After a node is renamed from A to B and before the next UpdatePropertiesUsedInGenerator,
        /// the pattern {InternalName}Grid gives AGrid here and BGrid from GetControlNameFromId.
        /// </summary>
        public string GetControlNameUsedInGenerationFromId(string internalId)
        {
            IDictionary<string, ControlDefAttribute> controlsAttributes = GetControlDefAttributes();
            if (controlsAttributes.ContainsKey(internalId))
            {
                string control = controlsAttributes[internalId].PatternName;
                Match match = Regex.Match(control, "{?(\\w+)}");
                string controlInGenerator = control;
                foreach (Capture capt in match.Groups[1].Captures)
                {
                    // ParentInternalName takes the parent's generated name. Every other
                    // placeholder takes this node's generated name.
                    controlInGenerator = control.Replace("{" + capt.Value + "}", capt.Value.Equals("ParentInternalName", StringComparison.InvariantCultureIgnoreCase) ? Parent.InternalNameUsedInGenerator : InternalNameUsedInGenerator);
                }
                return controlInGenerator;
            }
            throw new SELDAZOObjectDesignerException(string.Format(Messages.FormDesignerGetControlNameFromIdFailed, internalId));
        }

        /// <summary>
        /// Generation-time counterpart of GetVariableNameFromId: every placeholder other than
        /// ParentInternalName becomes this node's InternalNameUsedInGenerator, not a property
        /// value. An unknown id throws the same exception as a node that is not
        /// IVariablesGenerator.
        /// </summary>
        public string GetVariableNameUsedInGenerationFromId(string internalId)
        {
            if (this is IVariablesGenerator)
            {
                VariableDefAttribute variableDef = GetVariableDefAttribute(internalId);
                if (variableDef != null)
                {
                    string varNamePattern = variableDef.PatternName;
                    foreach (Capture capt in Regex.Match(varNamePattern, "{?(\\w+)}").Groups[1].Captures)
                    {
                        if (capt.Value.Equals("ParentInternalName", StringComparison.InvariantCultureIgnoreCase))
                        {
                            varNamePattern = varNamePattern.Replace("{" + capt.Value + "}", Parent.InternalNameUsedInGenerator);
                        }
                        else
                        {
                            varNamePattern = varNamePattern.Replace("{" + capt.Value + "}", InternalNameUsedInGenerator);
                        }
                    }
                    return varNamePattern;
                }
            }
            throw new SELDAZOObjectDesignerException("Node is not IVariablesGenerator");
        }

        /// <summary>
        /// Uses only this node's own method definitions from GetMethodDefinitionDictionary, not the
        /// ancestor chain.
        /// </summary>
        public string GetGeneratedEventNameFromId(string internalId)
        {
            return GetGeneratedEventNameFromId(internalId, GetMethodDefinitionDictionary());
        }

        /// <summary>
        /// Builds the call signature: the generation-time name plus (params) when
        /// GetMethodParameters returns text, else () when HasParentheses is set, else the bare
        /// name, so parameters x on Refresh give Refresh(x). internalId must be a key of methods,
        /// and the node must be IMethodsGenerator for the cast.
        /// </summary>
        public string GetGeneratedEventNameFromId(string internalId, IDictionary<string, MethodDefAttribute> methods)
        {
            string eventName = GetEventNameUsedInGenerationFromId(internalId, methods);
            string methodParameters = (this as IMethodsGenerator).GetMethodParameters(methods[internalId]);
            if (methodParameters != null)
            {
                return eventName + "(" + methodParameters + ")";
            }
            else
            {
                if (methods[internalId].HasParentheses)
                    return eventName + "()";
                return eventName;
            }
        }

        /// <summary>
        /// Turns the null result for an unknown id into an exception, with the same message as for
        /// a node that is not a generator.
        /// </summary>
        public string GetEventNameUsedInGenerationFromId(string internalId)
        {
            if (this is IMethodsGenerator)
            {
                string methodName = GetEventNameUsedInGenerationFromId(internalId, GetMethodDefinitionDictionary());
                if (methodName != null)
                {
                    return methodName;
                }
            }
            throw new SELDAZOObjectDesignerException("Node is not IMethodsGenerator");
        }

        /// <summary>
        /// Returns null when the id is absent. ParentInternalName takes the parent's snapshot.
        /// Another placeholder X takes the XUsedInGenerator property when the bag defines it,
        /// otherwise this node's InternalNameUsedInGenerator. Example: {Title}Click with
        /// TitleUsedInGenerator set to Save gives SaveClick.
        /// </summary>
        public string GetEventNameUsedInGenerationFromId(string internalId, IDictionary<string, MethodDefAttribute> methods)
        {
            string eventNameUsedInGenerationFromId = null;
            if (methods.ContainsKey(internalId))
            {
                string varNamePattern = GetMethodNamePatternFromInternalId(internalId, methods);
                foreach (Capture capt in Regex.Match(varNamePattern, "{?(\\w+)}").Groups[1].Captures)
                {
                    if (capt.Value.Equals("ParentInternalName", StringComparison.InvariantCultureIgnoreCase))
                    {
                        varNamePattern = varNamePattern.Replace("{" + capt.Value + "}", Parent.InternalNameUsedInGenerator);
                    }
                    else
                    {
                        string prop = GetUsedInGeneratorPropertyName(capt.Value);
                        if (Attributes.ContainsPropertyDefinition(prop))
                        {
                            varNamePattern = varNamePattern.Replace("{" + capt.Value + "}", Attributes.GetPropertyValue<string>(prop));
                        }
                        else
                        {
                            varNamePattern = varNamePattern.Replace("{" + capt.Value + "}", InternalNameUsedInGenerator);
                        }
                    }
                }

                eventNameUsedInGenerationFromId = varNamePattern;
            }
            return eventNameUsedInGenerationFromId;
        }

        /// <summary>
        /// Pairs each variable definition with its variable in varParts, but only when the
        /// generation-time name is listed in the root's LastGeneratedVariables and the variable
        /// still exists. Definitions whose variable was not generated last time, or has since been
        /// deleted, are left out.
        /// </summary>
        internal Dictionary<VariableDefAttribute, FormVariable> GetVariablePartGeneratedVariables(Artech.Genexus.Common.Parts.VariablesPart varParts)
        {
            List<string> generatedVariables = RootElement.LastGeneratedVariables();
            Dictionary<VariableDefAttribute, FormVariable> variables = new Dictionary<VariableDefAttribute, FormVariable>();

            foreach (VariableDefAttribute variable in GetVariableDefAttributes().Values)
            {
                string variableName = this.GetVariableNameUsedInGenerationFromId(variable.InternalId);
                if (generatedVariables.Contains(variableName))
                {
                    var originalVariable = varParts.GetVariable(variableName);
                    if (originalVariable != null)
                    {
                        FormVariable theVariable = new FormVariable(originalVariable, variable.InternalId);
                        variables.Add(variable, theVariable);
                    }
                }
            }

            return variables;
        }

        /// <summary>
        /// Using the specified List of CodeFragment, get a dictionary containing the methods that exist with a method definition attribute.
        /// The list of code fragments must come from a parser.
        /// </summary>
        /// <param name="eventBlocks">The List of CodeFragment.</param>
        /// <returns>A dictionary containing the methods that exist with a method definition attribute.</returns>
        public Dictionary<MethodDefAttribute, MethodCode> GetEventsPartGeneratedEvents(List<CodeFragment> eventBlocks)
        {
            Dictionary<MethodDefAttribute, MethodCode> events = new Dictionary<MethodDefAttribute, MethodCode>();

            foreach (MethodDefAttribute methodDefAttribute in GetMethodDefinitionDictionary().Values)
            {
                string oldMethodName = GetEventNameUsedInGenerationFromId(methodDefAttribute.InternalId);

                // Skipped are methods the user may define, for which the generator now gives no
                // source, and which were not among the last generated events. The check calls
                // GetMethodSource, which runs the generator and rethrows its errors.
                if (methodDefAttribute.MayBeDefinedByUser &&
                    string.IsNullOrEmpty(GetMethodSource(methodDefAttribute)) &&
                    !RootElement.LastGeneratedEvents().Contains(oldMethodName))
                {
                    continue; // No agrego el método
                }

                // The first parsed block with the generation-time name and the same method type is
                // taken, so a node renamed since the last generation still finds its old block.
                // The matched block is modified in place: its Node and MethodDefAttribute are set
                // to this node and definition.
                var @event = eventBlocks.FirstOrDefault(codeFragment => codeFragment is MethodCode &&
                                                                        ((MethodCode)codeFragment).Name == oldMethodName &&
                                                                        ((MethodCode)codeFragment).Type == methodDefAttribute.MethodType) as MethodCode;

                if (@event != null)
                {
                    @event.Node = this;
                    @event.MethodDefAttribute = methodDefAttribute;
                    events.Add(methodDefAttribute, @event);
                }
            }

            return events;
        }

        /// <summary>
        /// A null source skips the method, while an empty source still produces a MethodCode with
        /// an empty body.
        /// </summary>
        internal Dictionary<MethodDefAttribute, MethodCode> GetGeneratedMethods()
        {
            IMethodsGenerator methodsGenerator = this as IMethodsGenerator;
            if (methodsGenerator != null)
            {
                Dictionary<MethodDefAttribute, MethodCode> methods = new Dictionary<MethodDefAttribute, MethodCode>();
                foreach (MethodDefAttribute method in GetMethodDefinitionDictionary().Values)
                {
                    string methodBody = GetMethodSource(method);
                    if (methodBody != null)
                    {
                        methodBody = EventCodeIndenter.IndentEventCode(methodBody);
                    }
                    string methodParameters = methodsGenerator.GetMethodParameters(method);
                    bool keepUserParameters = methodsGenerator.KeepUserParameters(method);
                    if (methodBody != null)
                    {
                        // Protected methods get a fixed marker comment line first, with a line
                        // break before the body unless the body is empty or already starts with
                        // \r\n. Other bodies lose one leading \r\n, so "\r\nx = 1" becomes "x =
                        // 1".
                        if (method.MethodVisibilityType == MethodVisibilityType_Enum.Protected)
                        {
                            methodBody = String.Format("// ---- LanviRa - To Be Completed By User ----{0}{1}",
                                (String.IsNullOrEmpty(methodBody) || methodBody.StartsWith("\r\n") ? string.Empty : "\r\n"),
                                methodBody);

                        }
                        else if (methodBody.StartsWith("\r\n"))
                        {
                            methodBody = methodBody.Remove(0, 2); // Remove first empty line
                        }

                        // Non-empty bodies are indented one level; a protected method with an
                        // empty body still holds the marker and is indented too.
                        if (!methodBody.Equals(string.Empty))
                        {
                            methodBody = methodBody.Indent(1);
                        }

                        // The method name comes from live names through GetEventNameFromId,
                        // whereas GetEventsPartGeneratedEvents matches existing code by
                        // generation-time names.
                        methods.Add(method, new MethodCode(GetEventNameFromId(method.InternalId), methodBody, method.MethodType,
                            method, this, string.Empty, string.Empty, methodParameters, keepUserParameters, method.HasParentheses));
                    }
                }
                return methods;
            }
            else
            {
                throw new SELDAZOObjectDesignerException("Node is not IMethodsGenerator");
            }
        }

        /// <summary>
        /// Source comes from the implementer method registered in methodImplementers for the id
        /// when there is one, otherwise from IMethodsGenerator.GetMethod. Errors are logged with
        /// the method id and the node Path, then rethrown. A node that is not IMethodsGenerator
        /// fails on the cast inside the try and is logged the same way. Exceptions thrown inside a
        /// reflected implementer arrive wrapped in TargetInvocationException.
        /// </summary>
        private string GetMethodSource(MethodDefAttribute methodDef)
        {
            try
            {
                IMethodsGenerator methodsGenerator = (IMethodsGenerator)this;

                string methodBody = null;
                if (methodImplementers.ContainsKey(methodDef.InternalId))
                {
                    // Call the alternative GetMethodSource method for more flexibility
                    methodBody = (string)methodImplementers[methodDef.InternalId].Invoke(this, null);
                }
                else
                {
                    methodBody = methodsGenerator.GetMethod(methodDef);
                }
                return methodBody;
            }
            catch(System.Exception e)
            {
                ErrorHandler.ExceptionToAllLogs("Error getting method source for method: " + methodDef?.InternalId + " in node " + Path, e, Model);
                throw e;
            }
        }

		/// <summary>
		/// Only this node's definitions plus its dynamic ones, copied so the shared node info stays
		/// unchanged; a dynamic id equal to an existing one throws ArgumentException.
		/// </summary>
		public IDictionary<string, MethodDefAttribute> GetMethodDefinitionDictionary()
		{
			Dictionary<string, MethodDefAttribute> methodDefAttributes = new Dictionary<string, MethodDefAttribute>(FormDesignerPart.GeneratorManager.GetNodeInfo(GetType()).MethodDefAttributes);
			if (this is IDynamicMethodsGenerator)
			{
				foreach (var method in ((IDynamicMethodsGenerator)this).GetDynamicMethods())
				{
					methodDefAttributes.Add(method.InternalId, method);
				}
			}
			return methodDefAttributes;
		}

		/// <summary>
		/// Returns the first occurrence of a child with a data pattern, or null if there is not a child with this pattern.
		/// </summary>
		/// <param name="type">The pattern child data.</param>
		/// <returns>The first child with a data pattern, or null if there is not a child with this pattern.</returns>
		public BaseDesignerNode GetChildByType(Type type)
		{
			// Exact type match, so subclasses do not count, unlike GetChildByType<TData>.
			foreach (BaseDesignerNode child in Children)
			{
				if (type == child.GetType())
				{
					return child;
				}
			}
			return null;
		}

        /// <summary>
        /// Returns the first occurrence of a child with a data pattern, or null if there is not a child with this pattern.
        /// It also works for derived classes of T
        /// </summary>
        /// <typeparam name="TData">The pattern child data.</typeparam>
        /// <returns>The first child with a data pattern, or null if there is not a child with this pattern.</returns>
        public TData GetChildByType<TData>() where TData : BaseDesignerNode
        {
            foreach (BaseDesignerNode child in Children)
            {
                if (typeof(TData) == child.GetType() || child.GetType().IsSubclassOf(typeof(TData)))
                {
                    return child as TData;
                }
            }
            return null;
        }

		/// <summary>
		/// Returns a list of childs for an specific pattern.
		/// </summary>
		/// <typeparam name="TData">The pattern of child data that must be found.</typeparam>
		/// <returns>A list of childs for an specified child data type.</returns>
		public IEnumerable<TData> GetChildrenByType<TData>() where TData : BaseDesignerNode
		{
			// Exact type only, so unlike GetChildByType<TData> this skips children whose class
			// derives from TData.
			foreach (BaseDesignerNode child in Children)
			{
				if (typeof(TData) == child.GetType())
				{
					yield return (TData)child;
				}
			}
		}

        /// <summary>
        /// Returns all nodes in the actual node tree for an specific pattern.
        /// </summary>
        /// <typeparam name="TData">The pattern of child data that must be found.</typeparam>
        /// <returns>All nodes in the actual node tree for an specific pattern.</returns>
        public IEnumerable<TData> GetNodesByType<TData>() where TData : BaseDesignerNode
        {
            // Lazy depth-first search with an explicit stack that excludes this node and matches
            // exact types. Siblings are tested in order as they are pushed but popped in reverse,
            // so for children [A, B] both are yielded before B's subtree, which in turn comes
            // before A's.
            Stack<BaseDesignerNode> childs = new Stack<BaseDesignerNode>();
            childs.Push(this);
            while (childs.Count > 0)
            {
                BaseDesignerNode child = childs.Pop();
                foreach (BaseDesignerNode ch in child.Children)
                {
                    childs.Push(ch);
                    if (typeof(TData) == ch.GetType())
                    {
                        yield return (TData)ch;
                    }
                }
            }
        }

		/// <summary>
		/// Returns a list of childs for an specific child data type.
		/// </summary>
		/// <param name="childTypes">The child data types that must be filter.</param>
		/// <returns>A list of childs for an specified child data type.</returns>
		public IEnumerable<BaseDesignerNode> GetChildrenByType(Type[] childTypes)
		{
			foreach (BaseDesignerNode child in Children)
			{
				if (childTypes.Contains(child.GetType()))
				{
					yield return child;
				}
			}
		}

        /// <summary>
        /// Obtains the first parent up the stack that is of a certain type
        /// </summary>
        /// <typeparam name="T">Type to look for</typeparam>
        /// <param name="node">The node to search up the stack</param>
        /// <returns>null if it couldn't be found, else the node that matches the type</returns>
        public static T GetParentOfType<T>(BaseDesignerNode node) where T : class
        {
            // Starts at the parent, so the node itself never matches; a null node, or one with no
            // matching ancestor, gives null. Matching uses is, so subclasses of T count.
            for (; node?.Parent != null; node = node.Parent)
            {
                if (node.Parent is T)
                    return node.Parent as T;
            }
            return null;
        }

        /// <summary>
        /// Same traversal as GetNodesByType without the node constraint; the cast through object
        /// allows any TData, and only exact type matches are yielded.
        /// </summary>
        public static IEnumerable<TData> GetSuccesorsOfType<TData>(BaseDesignerNode node)
        {
            Stack<BaseDesignerNode> remaining = new Stack<BaseDesignerNode>();
            remaining.Push(node);
            while (remaining.Count > 0)
            {
                var child = remaining.Pop();
                foreach (var succesor in child.Children)
                {
                    remaining.Push(succesor);
                    if (typeof(TData) == succesor.GetType())
                        yield return (TData)(object)succesor;
                }
            }
        }

        /// <summary>
        /// Obtains the first parent up the stack that is of a certain type. For this node.
        /// </summary>
        /// <typeparam name="TData"></typeparam>
        /// <returns></returns>
        public TData GetParent<TData>() where TData : BaseDesignerNode
        {
            return GetParentOfType<TData>(this);
        }

        /// <summary>
        /// Indicates whether this node is inside a specified type
        /// </summary>
        /// <returns></returns>
        public bool IsInsideParentType<TData>() where TData : BaseDesignerNode
        {
            return GetParentOfType<TData>(this) != null;
        }

        /// <summary>
        /// Indicates whether this node is inside a specified type. Return parent if present.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <returns></returns>
        public bool IsChildOf<T>(out T parent) where T : BaseDesignerNode
        {
            // Searches all ancestors, not only the direct parent.
            parent = this.GetParent<T>();
            return parent != null;
        }

        /// <summary>
        /// Valid indexes run from 0 to Children.Count inclusive, where Count appends; anything else
        /// throws with the ArgumentOutOfRangeException as inner exception. The parent link is
        /// written before insertion, and no events or commands are raised here; InsertNode,
        /// AddNewChild and MoveToParent raise their own.
        /// </summary>
        private void AddChild(BaseDesignerNode childNode, int index)
		{
			if (index > Children.Count || index < 0)
                throw new SELDAZOObjectDesignerException("", new ArgumentOutOfRangeException("index", index, String.Empty));
            childNode._ParentNode = this;
			Children.Insert(index, childNode);
		}

		private int AddChild(BaseDesignerNode childNode)
		{
			var index = GetSuggestIndexForChild(childNode.GetType());
			AddChild(childNode, index);
			return index;
		}

		#endregion

		#region Auxiliary Methods

		/// <summary>
		/// Reads NodeDefinitionAttribute directly from the class rather than through
		/// GeneratorManager: node Grid and category Appearance give Grid\Appearance. A class
		/// without the attribute throws IndexOutOfRangeException.
		/// </summary>
		private string Category(string category)
		{
			return string.Format("{0}\\{1}",
				((NodeDefinitionAttribute) GetType().GetCustomAttributes(typeof (NodeDefinitionAttribute), true)[0]).Name, category);
		}

        /// <summary>
        /// Unordered parents append at the end. Ordered parents insert before the first child whose
        /// type ranks strictly higher, that is, after all children of equal or lower rank. With
        /// child ranks [0, 0, 2], a rank-1 type gets index 2 and a rank-2 type gets index 3.
        /// </summary>
        private int GetSuggestIndexForChild(Type childType)
        {
            int suggestIndex = Children.Count;
            var typeInfo = FormDesignerPart.GeneratorManager.GetNodeInfo(GetType());
            if (typeInfo.NodeDefinitionAttribute.ChildrenOrdered)
            {
                suggestIndex = 0;
                int childTypeIndex = typeInfo.GetChildTypeIndex(childType);
                foreach (var child in Children)
                {
                    if (typeInfo.GetChildTypeIndex(child.GetType()) > childTypeIndex)
                    {
                        return suggestIndex;
                    }
                    suggestIndex++;
                }
                return suggestIndex;
            }
            else
            {
                return suggestIndex;
            }
        }

        /// <summary>
        /// Attribute validation runs first, and InternalValidateData runs only when it passes,
        /// because &amp;&amp; short-circuits.
        /// </summary>
        internal bool ValidateData(OutputMessages output)
        {
            return Attributes.K2BValidateState(output) && InternalValidateData(output);
        }

        internal bool Serializing => m_Serializing;
        internal bool Deserializing => m_Deserializing;

        /// <summary>
        /// The format must be listed in FormDesignerPart.FORMATS_TO_XML. Attributes are written
        /// before children, and the Serializing flag is cleared in finally even when writing
        /// throws.
        /// </summary>
        internal void ToXml(XmlElement element, FormDesignerPart.SerializationFormat format)
        {
            if (Array.IndexOf(FormDesignerPart.FORMATS_TO_XML, format) == -1)
                throw new SELDAZOObjectDesignerException(Resources.FormatInvalidSerializationFormat);
            m_Serializing = true;
            try
            {
                Attributes.ToXml(element, format);
                Children.ToXml(element, format);
            }
            finally
            {
                m_Serializing = false;
            }
        }

        /// <summary>
        /// The element name must equal this node's full type name, so a node of class X.Y.Grid
        /// reads only from an element named X.Y.Grid. Attributes load before children, and both
        /// share the disregardNames and namesUsedInGenerator lists, so entries added while reading
        /// attributes are visible when the children are read.
        /// </summary>
        internal void FromXml(XmlElement element, FormDesignerPart.SerializationFormat format,
            ref List<string> disregardNames, ref List<string> namesUsedInGenerator, bool setDirty)
        {
            if (Array.IndexOf(FormDesignerPart.FORMATS_FROM_XML, format) == -1)
                throw new SELDAZOObjectDesignerException(Resources.FormatDeserializationElementMismatch);
            if (element.Name != GetType().FullName)
                throw new SELDAZOObjectDesignerException(Resources.FormatDeserializationElementMismatch);
            m_Deserializing = true;
            try
            {
                Attributes.FromXml(element, format, ref disregardNames, ref namesUsedInGenerator, setDirty);
                Children.FromXml(element, format, ref disregardNames, ref namesUsedInGenerator, setDirty);
            }
            finally
            {
                m_Deserializing = false;
            }
        }

        protected ClassType GetClassType(string themeProperty)
        {
            return GetClassType(this, themeProperty);
        }

        /// <summary>
        /// Accepts a property holding either a ClassType or a plain class-name string; a missing
        /// value becomes a ClassType with an empty name.
        /// </summary>
        protected static ClassType GetClassType(BaseDesignerNode node, string themeProperty)
        {
            var classType = node.GetPropertyValue<ClassType>(themeProperty);
            if (classType == null)
            {
                var className = node.GetPropertyValue<string>(themeProperty) ?? string.Empty;                
                return new ClassType(node.FormDesignerPart.Model, className);
            }
            return classType;
        }

        /// <summary>
        /// Runs only InternalValidateData, with a message list that is discarded; the attribute
        /// validation done by ValidateData is skipped.
        /// </summary>
        public bool IsValid()
        {
            return InternalValidateData(new OutputMessages());
        }

        /// <summary>
        /// Validates the data.
        /// </summary>
        /// <returns>True if it is valid, false otherwise.</returns>
        protected virtual bool InternalValidateData(OutputMessages output)
        {
            return true;
        }

        /// <summary>
        /// Without a name, the property named after the calling member (a node property's getter) is read.
        /// </summary>
        protected T GetPropertyValue<T>([CallerMemberName] string propertyName = null)
        {
            // Attributes is still null while property definitions are generated in the
            // constructor, so getters reached then return default(T).
            if (Attributes == null)
            {
                return default(T);
            }

            return Attributes.GetPropertyValue<T>(propertyName);
        }

        protected void SetPropertyValue(string propertyName, object value)
        {
            Attributes.SetPropertyValue(propertyName, value);
        }

        protected bool IsCandidateInternalNameSet
        {
            get { return !string.IsNullOrWhiteSpace(this._candidateInternalName); }
        }

        /// <summary>
        /// Gets or sets the candidate internal name.
        /// </summary>
        /// <value>The candidate internal name.</value>
        /// <remarks>
        /// If you are creating a node programmatically, setting this property before is birth
        /// ( aka initializing it) will help you choose your internal names for your nodes.
        /// </remarks>
        public virtual string CandidateInternalName
        {
            // With no candidate set, meaning null or whitespace, the node definition's
            // InternalNameStrPattern is returned instead.
            get
            {
                if (!this.IsCandidateInternalNameSet)
                {
                    var node = FormDesignerPart.GeneratorManager.GetNodeInfo(GetType()).NodeDefinitionAttribute;

                    return node.InternalNameStrPattern;
                }
                else
                {
                    return _candidateInternalName;
                }
            }
            set { _candidateInternalName = value; }
        }

        /// <summary>
        /// Return true, if the parent collection and the current node allows modifying node index
        /// </summary>
        /// <param name="suggestIndex">Proposed index value</param>
        /// <returns></returns>
        public bool CanChangeNodeIndex(int suggestIndex)
        {
            // Requires a parent, since Parent is dereferenced. Targets outside 0..Count-1 are
            // rejected; unlike MoveToIndex, a target equal to the current index passes the checks
            // below.
            if (suggestIndex < 0 || suggestIndex > Parent.Children.Count - 1)
            {
                return false;
            }
            var parentInfo = FormDesignerPart.GeneratorManager.GetNodeInfo(Parent.GetType());
            if (!parentInfo.NodeDefinitionAttribute.ChildrenOrdered)
            {
                return true;
            }

            // In an ordered parent, a single-instance type has no run of siblings to move within,
            // so every move is refused.
            if (!parentInfo.ChildDefinitionAttributes[GetType()].Multiple)
            {
                return false;
            }

            // Every slot between the current and the target index must hold the same type. A node
            // can move only within its own run of siblings. For example, at index 2 with target 4,
            // slots 2 to 4 are checked.
            int min = Index;
            int max = Math.Min(suggestIndex + 1, Parent.Children.Count);
            // When moving up, the slots from the target to just before the current index are
            // checked: current 4 and target 1 check slots 1, 2 and 3.
            if (suggestIndex < this.Index)
            {
                min = Math.Max(0, suggestIndex);
                max = this.Index;
            }
            for (int i = min; i < max; i++)
            {
                if (Parent.Children[i].GetType() != this.GetType())
                {
                    return false;
                }
            }

            return true;
        }

        public virtual int GetHelpPageId()
        {
            return -1;
        }

        /// <summary>
        /// Collects security code through the children depth-first, carrying a running index. Each
        /// child starts from the index left by the last child that produced code, and children
        /// returning false add no text and do not move the index. Example: from 0, the first child
        /// returns 2, the second returns false, and the third starts at 2 and returns 3, so
        /// afterIndex is 3 and the result is true. Load fragments are joined line by line,
        /// permission fragments concatenated.
        /// </summary>
        public virtual bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            StringBuilder loadSDTCode = new StringBuilder();
            StringBuilder checkPermissionCode = new StringBuilder();
            afterIndex = beforeIndex;
            foreach (BaseDesignerNode node in Children)
            {
                string codeLoadSDT, codeCheckPermission;
                int resultingIndex;
                if (node.GetSecurityCode(afterIndex, out codeLoadSDT, out codeCheckPermission, out resultingIndex))
                {
                    loadSDTCode.AppendLine(codeLoadSDT);
                    checkPermissionCode.Append(codeCheckPermission);
                    afterIndex = resultingIndex;
                }
            }
            loadSDT = loadSDTCode.ToString();
            checkPermission = checkPermissionCode.ToString();

            return afterIndex != beforeIndex;
        }

        /// <summary>
        /// Falls back to InternalName when the caption is null or empty.
        /// </summary>
        public string GetDescription()
        {
            return string.IsNullOrEmpty(InternalCaption) ? InternalName : InternalCaption;
        }

        /// <summary>
        /// Generates/Gets the source for the given method.
        /// Called by the generator whenever a method needs source code for a node.
        /// </summary>
        /// <param name="method">The definition of the method that will be generated.</param>
        /// <returns>The source code of the method base.</returns>
        public virtual string GetMethod(MethodDefAttribute method)
        {
            // Reached only when a subclass does not override it; the message names the method id,
            // InternalName and node Name.
            throw new SELDAZOObjectDesignerException(
                string.Format(Messages.FormDesignerMethodNotImplementedInNode, method.InternalId, InternalName, Name));
        }

        /// <summary>
        /// Falls back to object.ToString, the type's full name, when InternalName is null.
        /// </summary>
        public override string ToString()
        {
            return InternalName ?? base.ToString();
        }

        #endregion
    }
}
