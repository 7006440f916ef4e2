using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Architecture.BL.Framework.Services;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Themes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Utils.Helpers;
using Theme = Artech.Genexus.Common.Objects.Theme;
using TransactionAttribute = Artech.Genexus.Common.Parts.TransactionAttribute;

// ReSharper disable once CheckNamespace
namespace LanviRa.Utils
{
    /// <summary>
    /// Contains extension methods for KBObject and KBModel.
    /// </summary>
    public static class KBObjectUtils
    {
        #region Versions

        /// <summary>
        /// Version utility methods.
        /// </summary>
        public class Versions
        {
            /// <summary>
            /// Gets the model corresponding with the version named <see cref="versionName"/> in the current knowledge base.
            /// </summary>
            /// <param name="versionName">Version name.</param>
            public static KBModel GetVersionModel(string versionName) =>
                GetVersionModel(Context.ActiveKnowledgBase, versionName);

            /// <summary>
            /// Gets the model corresponding with the version named <see cref="versionName"/> in the knowledge base <see cref="kb"/>.
            /// </summary>
            /// <param name="kb">Knowledge base.</param>
            /// <param name="versionName">Version name.</param>
            public static KBModel GetVersionModel(Artech.Architecture.Common.Objects.KnowledgeBase kb, string versionName) =>
                KBVersion.Get(kb, versionName)?.Model;
        }

        #endregion
        #region enumerated values

        /// <summary>
        /// Gets the model for a property bag.
        /// </summary>
        /// <param name="me"></param>
        /// <returns></returns>
        public static KBModel GetModel(this IPropertyBag me)
        {
            return ResolverHelper.GetModel(me);
        }

        /// <summary>
        /// Enumerated values helper class.
        /// </summary>
        public class EnumeratedValues
        {
            private readonly Domain Domain;
            private readonly EnumValues m_enumvalues;
            public bool SortedValues = false;

            public EnumeratedValues(Domain domain)
            {
                this.Domain = domain;
                // ATT.GetEnumValues can return null for a domain with no enumerated values, so an
                // empty list is used and every method below can treat the values as a list without
                // null checks.
                m_enumvalues = ATT.GetEnumValues(Domain);
                if (m_enumvalues == null)
                {
                    m_enumvalues = new EnumValues();
                }
                // Dirty writes straight through to the domain's own Dirty flag, so building this
                // helper clears any pending dirty state on the domain itself.
                this.Dirty = false;
            }

            /// <summary>
            /// Clears all entries
            /// </summary>
            /// <returns>If any entry was removed</returns>
            public bool Clear()
            {
                // Clear only sets Dirty when something was removed, but it returns Dirty, which
                // may already be true from earlier edits, so a true result does not prove this
                // call removed anything.
                if (m_enumvalues.Values.Count > 0)
                {
                    Dirty = true;
                    m_enumvalues.Values.Clear();
                }
                return Dirty;
            }

            public bool Contains(string name)
            {
                return GetByName(name) != null;
            }

            public EnumValue GetByName(string name)
            {
                // Names match case-insensitively, but GetByDescription and GetByValue compare
                // exactly, so "Active" and "active" count as one name but as two values.
                return m_enumvalues.Values.Find(x => Helpers.Strings.EqualsIgnoreCase(x.Name, name));
            }

            public EnumValue GetByDescription(string Description)
            {
                return m_enumvalues.Values.Find(x => x.Description == Description);
            }

            public EnumValue GetByValue(string value)
            {
                return m_enumvalues.Values.Find(x => x.Value == value);
            }

            public void AddOrUpdate(EnumValue enumValue)
            {
                // An entry is matched by value first and by name only if no value matches, so an
                // entry with a new value and an existing name is updated in place rather than
                // added twice.
                var existingEv = GetByValue(enumValue.Value) ?? GetByName(enumValue.Name);

                if (existingEv == null)
                {
                    // A null description on a new entry is filled from the name split at case
                    // changes; an empty description is kept as it is.
                    if (enumValue.Description == null)
                    {
                        enumValue.Description = Helpers.Strings.SplitCamelCase(enumValue.Name);
                    }
                    Dirty = true;
                    m_enumvalues.Values.Add(enumValue);
                    return;
                }

                // A null description on an existing entry means "leave as is", so the stored
                // description is only overwritten by a non-null one.
                if (enumValue.Description != null && existingEv.Description != enumValue.Description)
                {
                    Dirty = true;
                    existingEv.Description = enumValue.Description;
                }

                // When the match was made by value, the existing entry takes the incoming name,
                // and when made by name it takes the incoming value; each field is compared so
                // Dirty is only set on a real change.
                if (existingEv.Name != enumValue.Name)
                {
                    Dirty = true;
                    existingEv.Name = enumValue.Name;
                }

                if (existingEv.Value != enumValue.Value)
                {
                    Dirty = true;
                    existingEv.Value = enumValue.Value;
                }
            }

            /// <summary>
            /// Removal tries the value first and falls back to the name, and removes at most one
            /// entry; the result is the shared Dirty flag, so it can be true even when nothing
            /// matched here.
            /// </summary>
            public bool Remove(EnumValue enumvalue)
            {
                var tempEnumValue = GetByValue(enumvalue.Value);
                if (tempEnumValue != null)
                {
                    Dirty = true;
                    m_enumvalues.Values.Remove(tempEnumValue);
                }
                else
                {
                    tempEnumValue = GetByName(enumvalue.Name);
                    if (tempEnumValue != null)
                    {
                        Dirty = true;
                        m_enumvalues.Values.Remove(tempEnumValue);
                    }
                }
                return Dirty;
            }

            public bool IsDuplicateValue(EnumValue enumvalue)
            {
                return (GetByValue(enumvalue.Value) != null);
            }

            public bool IsDuplicateName(EnumValue enumvalue)
            {
                return (GetByName(enumvalue.Name) != null);
            }

            /// <summary>
            /// A null description only matches entries whose description is also null.
            /// </summary>
            public bool IsDuplicateDescription(EnumValue enumvalue)
            {
                return (GetByDescription(enumvalue.Description) != null);
            }

            /// <summary>
            /// Dirty has no field of its own; reading or setting it reads or sets Domain.Dirty, so
            /// an edit made through this helper also marks the domain object changed.
            /// </summary>
            public bool Dirty
            {
                get => Domain.Dirty;
                private set => Domain.Dirty = value;
            }

            /// <summary>
            /// Writes data back into the model if any change was done by comparing the actual setting to the original one.
            /// </summary>
            /// <returns></returns>
            public bool Set()
            {
                return SetTo(Domain);
            }

            /// <summary>
            /// Writes data into a given domain if any change was done by comparing the actual setting to the original one of the existing domain.
            /// In principle the new domain should be the same ignore the Name.
            /// </summary>
            /// <param name="domain"></param>
            public bool SetTo(Domain domain)
            {
                // Nothing is written unless some edit marked the domain dirty, so calling Set on
                // an unchanged helper leaves the domain untouched and returns false.
                if (Dirty)
                {
                    // The values are read through the EnumValues property so any requested sort by
                    // description happens before they are stored.
                    ATT.SetEnumValues(domain, this.EnumValues);
                }
                return Dirty;
            }

            /// <summary>
            /// Returned values are the original ones not the ones modified by this class uness SetTo/Set was called.
            /// </summary>
            public EnumValues EnumValues
            {
                get
                {
                    // Sorting only happens once something changed, so an untouched domain keeps
                    // its stored order even when SortedValues is true.
                    if (Dirty)
                    {
                        if (SortedValues)
                        {
                            // The sort compares descriptions ordinally by CompareTo on string; an
                            // entry with a null description throws here when it is the left
                            // operand.
                            m_enumvalues.Values.Sort((EnumValue x, EnumValue y) => x.Description.CompareTo(y.Description));
                        }
                    }
                    return m_enumvalues;
                }
            }
        }

        #endregion

        /// <summary>
        /// Creates a theme style with a copy of the style passed by argument, but keeping the element,
        /// class or identifier type form the original style and the base class if any.
        /// It does not add the generated style to the theme, it must be done by the caller.
        /// </summary>
        /// <param name="baseStyle">Style to copy from.</param>
        /// <param name="theme">The theme containing the created style.</param>
        /// <returns></returns>
        public static ThemeStyle CreateThemeStyle(ThemeStyle baseStyle, Theme theme)
        {
            ThemeStyle parent = null;
            // The parent is looked up by name in the target theme, so the new style is attached to
            // that theme's own style of the same name, or gets no parent when the theme has none.
            if (baseStyle.Parent != null)
                parent = theme.ThemeStyles.GetStyle(baseStyle.Parent.Name);

            return CreateThemeStyle(baseStyle, parent, theme);
        }

        public static void DumpPropertiesObject(PropertiesObject obj)
        {
            foreach (var prop in obj.Properties)
            {
                // Only properties that differ from their defaults are written out, so a fresh
                // object prints nothing.
                if (!obj.IsPropertyDefault(prop.Name))
                {
                    var def = obj.GetPropertyDefinition(prop.Name);
                    var valueString = obj.GetPropertyValueString(def.Name);
                    SELDAZOOutput.Message($"\tProperty \"{def.DisplayName}\" ({def.Name}):{valueString}");
                }
            }

        }
        /// <summary>
        /// Creates a theme style with a copy of the style passed by argument, but keeping the element, 
        /// class or identifier type from the original style and the base class if any. It does not add 
        /// the generated style to the theme, it must be done by the caller.
        /// </summary>
        /// <param name="baseStyle">ThemeStyle containing properties and base class.</param>
        /// <param name="parent">Parent <see cref="ThemeStyle"/></param>
        /// <param name="theme"></param>
        /// <returns></returns>
        public static ThemeStyle CreateThemeStyle(ThemeStyle baseStyle, ThemeStyle parent, Theme theme)
        {
            ThemeStyle newStyle;
            // GxClassThemeStyle is tested before ClassThemeStyle; if it derives from it, reversing
            // the order would build a plain class style and lose the base class name.
            if (baseStyle is GxClassThemeStyle)
            {
                // Only the GeneXus class style keeps the base class name of the source; the other
                // kinds get just the style collection and the parent.
                newStyle = new GxClassThemeStyle(theme.ThemeStyles, parent, baseStyle.BaseClassName);
            }
            else if (baseStyle is ClassThemeStyle)
            {
                newStyle = new ClassThemeStyle(theme.ThemeStyles, parent);
            }
            else if (baseStyle is ElementThemeStyle)
            {
                newStyle = new ElementThemeStyle(theme.ThemeStyles, parent);
            }
            else if (baseStyle is IdThemeStyle)
            {
                newStyle = new IdThemeStyle(theme.ThemeStyles, parent);
            }
            else
            {
                // An unknown style kind is reported and null is returned, so callers must check
                // the result before adding it to the theme.
                SELDAZOOutput.Error($"Do not know how to create an empty class of type \"{baseStyle.GetType()}\" for \"{baseStyle.GetFullName()}\".");
                return null;
            }

            return newStyle;
        }

        /// <summary>
        /// Gets the qualified name of an object named <paramref name="name"/> placed in the module of <paramref name="parent"/>,
        /// or in <paramref name="parent"/> itself if it is a module.
        /// </summary>
        public static QualifiedName GetQualifiedObjectName(string name, KBObject parent = null)
        {
            // A module parent places the name inside that module; any other parent places it in
            // the parent's module; no parent gives an unqualified name.
            if (parent is Module module)
            {
                return new QualifiedName(module, name);
            }

            if (parent != null)
            {
                return new QualifiedName(parent.Module, name);
            }

            return new QualifiedName(name);
        }

        public static KBObject Clone(KBObject kbObject)
        {
            return BLServices.KnowledgeManager.Clone(kbObject);
        }

        /// <summary>
        /// Gets a procedure, creating it if it does not exist.
        /// </summary>
        public static Procedure GetProcedure(KBModel model, string procedureName, KBObject parent = null)
        {
            // For a module or no parent the procedure is not given a parent object; only a
            // non-module parent is passed on to be set as the parent.
            if (parent is Module || parent == null)
            {
                return Get<Procedure>(model, GetQualifiedObjectName(procedureName, parent), null);
            }

            return Get<Procedure>(model, new QualifiedName(parent.Module, procedureName), parent);
        }

        public static T Get<T>(KBModel model, ObjectDefinition objectDefinition, KBObject parent = null) where T : KBObject
        {
            return Get<T>(model, objectDefinition.QualifiedName, parent);
        }

        public static T Get<T>(KBModel model, string qualifiedNameString, KBObject parent = null) where T : KBObject
        {
            return Get<T>(model, new QualifiedName(qualifiedNameString), parent);
        }

        public static T Get<T>(KBModel model, QualifiedName qualifiedName, KBObject parent = null) where T : KBObject
        {
            // The class id is taken from the generic type's GUID, and the result is cast with as,
            // so a wrong type gives null rather than an exception.
            return Get(model, typeof(T).GUID, qualifiedName, parent) as T;
        }

        public static KBObject Get(KBModel model, Guid className, QualifiedName qualifiedName)
        {
            return Get(model, className, qualifiedName, null);
        }

        /// <summary>
        /// Gets an object, creating it if it does not exist. The parent is set when it is a saved object.
        /// </summary>
        public static KBObject Get(KBModel model, Guid className, QualifiedName qualifiedName, KBObject parent)
        {
            // A missing object is created in memory but not saved here; callers must save it for
            // it to persist.
            KBObject obj = KBObject.Get(model, className, qualifiedName);
            if (obj == null)
            {
                obj = New<KBObject>(model, qualifiedName, className);
            }

            // A parent with key id 0 has not been saved yet, so it is not linked to avoid pointing
            // at an object with no stored key.
            if (parent != null && parent.Key.Id != 0)
            {
                obj.Parent = parent;
            }

            return obj;
        }

        /// <summary>
        /// Creates a new object of the given type, null if the type is not supported.
        /// </summary>
        public static KBObject New(KBModel model, Guid objType)
        {
            // Unsupported class ids fall through every branch and return null, which New<T> turns
            // into an ArgumentException.
            KBObject obj = null;
            if (objType == ObjClass.Attribute)
            {
                obj = new Artech.Genexus.Common.Objects.Attribute(model);
            }
            else if (objType == ObjClass.DataView)
            {
                obj = new DataView(model);
            }
            else if (objType == ObjClass.DataViewIndex)
            {
                obj = new DataViewIndex(model);
            }
            else if (objType == ObjClass.Domain)
            {
                obj = new Domain(model);
            }
            else if (objType == ObjClass.Group)
            {
                obj = new Artech.Genexus.Common.Objects.Group(model);
            }
            else if (objType == ObjClass.Procedure)
            {
                obj = new Procedure(model);
            }
            else if (objType == ObjClass.WebPanel)
            {
                obj = new WebPanel(model);
            }
            else if (objType == ObjClass.Transaction)
            {
                obj = new Transaction(model);
            }
            else if (objType == ObjClass.SDT)
            {
                obj = new SDT(model);
            }
            else if (objType == ObjClass.Image)
            {
                obj = new Image(model);
            }
            else if (objType == typeof(Module).GUID)
            {
                obj = new Module(model);
            }
            else if (objType == ObjClass.DataProvider)
            {
                obj = new DataProvider(model);
            }
            else if (objType == ObjClass.Folder)
            {
                obj = new Folder(model);
            }

            return obj;
        }

        /// <summary>
        /// Creates a new object of the given type and name, creating its modules if needed.
        /// </summary>
        public static T New<T>(KBModel model, QualifiedName qualifiedName, Guid objType) where T : KBObject
        {
            T obj = New(model, objType) as T;
            if (obj == null)
            {
                throw new ArgumentException($"Failed to create a '{qualifiedName}' of type {objType}.");
            }

            // Only objects whose module association is the default value get a module; for them
            // every missing module on the name's path is created and saved.
            if (obj.TypeDescriptor.ModuleAssociation == default(ModuleAssociation))
            {
                obj.Module = CreateModules(qualifiedName, model);
            }

            // Only the last part of the qualified name is kept as the object name; the module part
            // is carried by Module.
            obj.Name = qualifiedName.ObjectName;
            return obj;
        }

        public static Module CreateModules(QualifiedName name, KBModel model)
        {
            // An existing module is returned as is; only a missing one leads to creating the path
            // from its module name.
            Module module = name.GetModule(model);
            if (module != null)
            {
                return module;
            }

            return CreateModules(name.ModuleName, model);
        }

        /// <summary>
        /// Gets the module with the given qualified name, creating every missing module on its path.
        /// </summary>
        public static Module CreateModules(string qualifiedModuleName, KBModel model)
        {
            // The walk starts at the root module, so an empty or fully invalid name returns the
            // root.
            Module parent = Module.GetRoot(model);
            string prefix = string.Empty;
            Module current = parent;
            // For "A.B", module "A" is found or created under the root, then "A.B" under "A"; each
            // created module is saved at once so the next lookup by qualified name can find it.
            foreach (string moduleName in qualifiedModuleName.Split('.'))
            {
                // Parts that are not valid entity names are skipped, so "A..B" acts like "A.B" and
                // the path continues under the last valid module.
                if (Entity.MatchesNameRegEx(moduleName))
                {
                    current = Module.Get(model, new QualifiedName(prefix + moduleName));
                    if (current == null)
                    {
                        current = new Module(model)
                        {
                            Name = moduleName,
                            Module = parent
                        };
                        current.Save();
                    }

                    parent = current;
                    // The prefix is rebuilt from the module just reached so the next lookup uses
                    // its full qualified name.
                    prefix = parent.QualifiedNameString + ".";
                }
            }

            return current;
        }

        public static bool Delete(KBModel model, Guid GUID, string name)
        {
            return Delete(model, GUID, new QualifiedName(name));
        }

        public static bool Delete(KBModel model, Guid GUID, QualifiedName name)
        {
            // Any failure during lookup or deletion is swallowed and reported only as false.
            try
            {
                return Delete(KBObject.Get(model, GUID, name));
            }
            catch (Exception)
            {
            }

            return false;
        }

        public static bool Delete(KBModel model, ObjectDefinition definition)
        {
            return Delete(model, definition.TypeGuid, definition.QualifiedName);
        }

        public static bool Delete(KBObject obj)
        {
            try
            {
                // A null object counts as nothing deleted and returns false rather than throwing.
                if (obj != null)
                {
                    obj.Delete();
                    return true;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Definition of the type of a structure item.
        /// </summary>
        /// <remarks>
        /// Type is the data type and DomainBasedOn is the domain based on. AttributeBasedOn is the attribute it is based on. If both domain and
        /// attribute are null the type is based on is the Data Type.
        /// </remarks>
        public class TypeDefinition : IAttributeTypedObject
        {
            /// <summary>
            /// Without a based-on attribute or domain a new definition reads as numeric, length 10,
            /// 2 decimals, unsigned.
            /// </summary>
            bool _signed;
            int _length = 10;
            int _decimals = 2;
            eDBType _type = eDBType.NUMERIC;

            public TypeDefinition()
            {

            }

            public TypeDefinition(KBModel model)
                : this()
            {
                Model = model;
            }

            public KBModel Model { get; }
            public string Name { get; set; }
            /// <summary>
            /// Id is always 0, so these definitions carry no stored object identity.
            /// </summary>
            public int Id => 0;

            public Artech.Genexus.Common.Objects.Attribute AttributeBasedOn { get; set; }
            public Domain DomainBasedOn { get; set; }

            public eDBType Type
            {
                // A based-on attribute wins over a based-on domain, and either hides the values
                // set here; setters only change the fallback values.
                get => (AttributeBasedOn != null) ? AttributeBasedOn.Type : (DomainBasedOn != null) ? DomainBasedOn.Type : _type;
                set => _type = value;
            }

            public int Length
            {
                get => (AttributeBasedOn != null) ? AttributeBasedOn.Length : (DomainBasedOn != null) ? DomainBasedOn.Length : _length;
                set => _length = value;
            }

            public int Decimals
            {
                get => (AttributeBasedOn != null) ? AttributeBasedOn.Decimals : (DomainBasedOn != null) ? DomainBasedOn.Decimals : _decimals;
                set => _decimals = value;
            }

            public bool Signed
            {
                get => (AttributeBasedOn != null) ? AttributeBasedOn.Signed : (DomainBasedOn != null) ? DomainBasedOn.Signed : _signed;
                set => _signed = value;
            }

            public bool IsCollection { get; set; }
        }


        public class StructureObject
        {
            public class Level : Item
            {
                /// <summary>
                /// Only root levels are built from outside; child levels come from AddLevel so
                /// their parent is always set.
                /// </summary>
                public Level(string name) : this(name, null) { }

                public bool IsCollection;

                //Collection item name if any.
                public string CollectionName;
                public readonly List<Item> Children = new List<Item>();

                private Level(string name, Level parent) : base(name, parent) { }

                public Level AddLevel(string name)
                {
                    var l = new Level(name, this);
                    Children.Add(l);
                    return l;
                }

                public Field AddField(string name)
                {
                    var f = new Field(name, this);
                    Children.Add(f);
                    return f;
                }
            }

            public abstract class Item
            {
                public readonly Level Parent;
                public readonly string Name;

                public Item(string name, Level parent)
                {
                    Name = name;
                    Parent = parent;
                }

                public override string ToString() => Name;

            }

            public class Field : Item
            {
                public TypeDefinition TypeDefinition;

                internal Field(string name, Level parent) : base(name, parent)
                {
                }
            }

            public StructureObject(KBObject kbObject) : this(kbObject, null) { }

            public StructureObject(KBObject kbObject, string qualifiedLevelName)
            {
                // Only transactions and SDTs are accepted; anything else fails at construction
                // rather than when Root is first read.
                if ((kbObject is Transaction) || (kbObject is SDT))
                {
                    m_kbObject = kbObject;
                    m_qualifiedLevelName = qualifiedLevelName;
                }
                else
                {
                    throw new ArgumentOutOfRangeException($"{nameof(StructureObject)} supports SDTs or Transactions only. Value {kbObject} not supported.");
                }
            }

            private readonly KBObject m_kbObject;
            private readonly string m_qualifiedLevelName;

            private Level m_root = null;
            public Level Root
            {
                get
                {
                    // The tree is built on first access and cached, so later changes to the
                    // object's structure are not seen by this instance.
                    if (m_root == null)
                    {
                        IStructureItem structureRoot = null;
                        bool isCollection = false;
                        string collectionName = null;
                        switch (m_kbObject)
                        {
                            case SDT sdt:
                                var structurePart = m_kbObject.Parts.Get<SDTStructurePart>();
                                structureRoot = structurePart.Root;
                                // For an SDT the collection flag and item name come from its root
                                // level; a transaction root is never a collection.
                                isCollection = structurePart.Root.IsCollection;
                                if (isCollection)
                                {
                                    collectionName = structurePart.Root.CollectionItemName;
                                }

                                break;
                            case Transaction trn:
                                // This level is replaced below once the starting level is known,
                                // so only the one built after the switch is kept.
                                m_root = new Level(trn.Structure.Root.Name);
                                structureRoot = trn.Structure.Root;
                                isCollection = false;
                                break;
                        }

                        if (m_qualifiedLevelName != null)
                        {
                            // Each name part descends one direct child by case-insensitive name; a
                            // missing part leaves structureRoot null and the next step throws.
                            foreach(var item in m_qualifiedLevelName.Split('.'))
                            {
                                structureRoot = structureRoot
                                    .GetAllItems<IStructureItem>().Where(x => x.Parent?.Equals(structureRoot) ?? false) //Level direct children
                                    .FirstOrDefault(x => x.Name.EqualsIgnoreCase(item));
                            }

                        }

                        m_root = new Level(structureRoot.Name)
                        {
                            IsCollection = isCollection,
                            CollectionName = collectionName
                        };

                        // Levels are processed from a stack, so siblings of a level come out in
                        // order but deeper levels are visited depth-first, later levels first.
                        Stack<(IStructureItem, Level)> Stack = new Stack<(IStructureItem, Level)>();

                        Stack.Push((structureRoot, m_root));

                        do
                        {
                            (IStructureItem structLevel, Level currentLevel) = Stack.Pop();
                            // GetAllItems returns more than direct children, so only items whose
                            // parent is the current level are taken to keep each item at its own
                            // depth.
                            foreach (IStructureItem structItem in structLevel.GetAllItems<IStructureItem>().Where(x => x.Parent?.Equals(structLevel) ?? false))
                            {
                                //for SDTs a level or an item are SDT containers
                                if (structItem.IsLeafItem)
                                {
                                    TypeDefinition type = new TypeDefinition(m_kbObject.Model);
                                    switch (structItem)
                                    {
                                        case SDTItem sdtI:
                                            type.Name = sdtI.Name;
                                            // An attribute base wins over a domain base; only an
                                            // item with neither has its type copied into the
                                            // fallback values.
                                            if (sdtI.AttributeBasedOn != null)
                                            {
                                                type.AttributeBasedOn = sdtI.AttributeBasedOn;
                                            }
                                            else if (sdtI.DomainBasedOn != null)
                                            {
                                                type.DomainBasedOn = sdtI.DomainBasedOn;
                                            }
                                            else
                                            {
                                                CopyTypeData(sdtI, type);
                                            }

                                            break;
                                        case TransactionAttribute trnAtt:
                                            type.Name = trnAtt.Name;
                                            // Transaction attributes never set AttributeBasedOn,
                                            // so a field based on no domain gets a copy of the
                                            // attribute's own type.
                                            if (trnAtt.Attribute.DomainBasedOn != null)
                                            {
                                                type.DomainBasedOn = trnAtt.Attribute.DomainBasedOn;
                                            }
                                            else
                                            {
                                                CopyTypeData(trnAtt.Attribute, type);
                                            }

                                            break;
                                        default:
                                            break;
                                    }

                                    currentLevel.AddField(structItem.Name).TypeDefinition = type;
                                }
                                else if (!structItem.Equals(structLevel))
                                {
                                    Level lvl = currentLevel.AddLevel(structItem.Name);
                                    switch (structItem)
                                    {
                                        case SDTLevel sdtLvl:
                                            lvl.IsCollection = sdtLvl.IsCollection;
                                            lvl.CollectionName = sdtLvl.CollectionItemName;
                                            break;
                                        case TransactionLevel trnLvl:
                                            // Every transaction sublevel is treated as a
                                            // collection named after the level itself.
                                            lvl.IsCollection = true;
                                            lvl.CollectionName = trnLvl.Name;
                                            break;
                                        default:
                                            break;
                                    }

                                    Stack.Push((structItem, lvl));
                                }
                            }
                        } while (Stack.Count > 0);
                    }

                    return m_root;
                }
            }

            /// <summary>
            /// Gets the collection of fields of a level.
            /// </summary>
            /// <param name="qualifiedLevel"><see cref="string"/> representation of the level. Null to get fields at root level.</param>
            /// <returns><see cref="Field"/> collection of fields in the level.</returns>
            public IEnumerable<Field> GetFields(string qualifiedLevel)
            {
                Level lvl = GetLevel(qualifiedLevel);

                if (lvl != null)
                {
                    // Only fields are returned; child levels of the same level are left out.
                    foreach (Field f in lvl.Children.Where(x => x is Field))
                    {
                        yield return f;
                    }
                }
            }

            /// <summary>
            /// Gets the level identified by a qualified name.
            /// </summary>
            /// <param name="qualifiedLevel"><see cref="string"/> representation of the level. Null to get root level.</param>
            /// <returns><see cref="Level"/>, null if not found.</returns>
            public Level GetLevel(string qualifiedLevel)
            {
                Level lvl = Root;

                // A null or empty name yields the root; a missing part yields null rather than the
                // last level found.
                if (!string.IsNullOrEmpty(qualifiedLevel))
                {
                    foreach (string levelName in qualifiedLevel.Split('.'))
                    {
                        // A part that names a field rather than a level also yields null because
                        // of the as cast.
                        lvl = lvl.Children.FirstOrDefault(x => levelName.EqualsIgnoreCase(x.Name)) as Level;
                        if (lvl == null)
                            break;
                    }
                }

                return lvl;
            }

            /// <summary>
            /// Gets a field by its qualified name.
            /// </summary>
            /// <param name="qualifiedFieldName">Qualified name of the field to get. Ej: "Level1.Level2.Field".</param>
            /// <returns><see cref="Field"/> if found, null if not.</returns>
            public Field GetField(string qualifiedFieldName)
            {
                string[] qfl = qualifiedFieldName.Split('.');
                string fieldName = qfl[qfl.Length - 1];
                // For "L1.L2.F" the level is "L1.L2" and the field "F"; a name without dots looks
                // at root level.
                string lvlName = (qfl.Length > 1) ? string.Join(".", qfl.Take(qfl.Length - 1)) : null;
                return GetFields(lvlName).FirstOrDefault(x => x.Name.EqualsIgnoreCase(fieldName));
            }

            /// <summary>
            /// Gets the type definition of a given field, null if not found.
            /// </summary>
            /// <param name="qualifiedFieldName">Qualified name of the field to get its type of.</param>
            /// <returns> <see cref="TypeDefinition"/> if found. null if field not found.</returns>
            public TypeDefinition GetFieldType(string qualifiedFieldName)
            {
                var f = GetField(qualifiedFieldName);
                return f?.TypeDefinition;
            }

            /// <summary>
            /// Gets the type definition of a given field of a KBObject, null if not found.
            /// </summary>
            /// <param name="kbObject"><see cref="KBObject"/> containing the field.</param>
            /// <param name="qualifiedFieldName">Qualified name of the field to get its type of.</param>
            /// <returns> <see cref="TypeDefinition"/> if found. null if field not found.</returns>
            public static TypeDefinition GetFieldType(KBObject kbObject, string qualifiedFieldName)
            {
                return kbObject == null ? null : new StructureObject(kbObject).GetFieldType(qualifiedFieldName);
            }

            /// <summary>
            /// Gets the Attribute/Domain on which a field is based on.
            /// </summary>
            /// <param name="qualifiedFieldName">Qualified name of the <see cref="Item"/>.</param>
            /// <returns>Attribute/Domain on which the field is based on.</returns>
            public KBObject GetBasedOn(string qualifiedFieldName)
            {
                TypeDefinition type = GetField(qualifiedFieldName)?.TypeDefinition;
                // An attribute base is returned first; a field with neither gives null.
                return type?.AttributeBasedOn ?? (KBObject)type?.DomainBasedOn;
            }

            /// <summary>
            /// Gets the data type of the structure: SDT for SDTs, business component or business component level for transactions.
            /// </summary>
            /// <param name="qualifiedFieldName">Qualified name of the field.</param>
            /// <returns><see cref="eDBType"/> value.</returns>
            public eDBType GetDbType(string qualifiedFieldName)
            {
                switch (m_kbObject)
                {
                    case SDT _:
                        return eDBType.GX_SDT;
                    default:
                        // For a transaction, an empty name means the whole business component and
                        // anything else a business component level.
                        return string.IsNullOrEmpty(qualifiedFieldName) ? eDBType.GX_BUSCOMP : eDBType.GX_BUSCOMP_LEVEL;
                }
            }


            /// <summary>
            /// Gets the data type of the structure of a given object.
            /// </summary>
            /// <param name="kbObject">KBObject with the field.</param>
            /// <param name="qualifiedFieldName">Qualified name of the field.</param>
            /// <returns><see cref="eDBType"/> value.</returns>
            public static eDBType GetDbType(KBObject kbObject, string qualifiedFieldName)
            {
                // A null object is reported as an SDT type.
                return kbObject == null ? eDBType.GX_SDT : new StructureObject(kbObject).GetDbType(qualifiedFieldName);
            }

            /// <summary>
            /// Returns the syntax field specifier of the given field. i.E: Level1.Item(0).Level2.Field
            /// </summary>
            /// <param name="qualifiedFieldName">Qualified name of the field.</param>
            /// <returns></returns>
            public string GetFieldSpecifier(string qualifiedFieldName)
            {
                var f = GetField(qualifiedFieldName);
                if (f == null)
                {
                    return null;
                }

                StringBuilder sb = new StringBuilder();

                Stack<Level> parents = new Stack<Level>();
                Level lvl = f.Parent;
                // Parents are collected up to, not including, the root, so the root level name
                // never appears in the specifier.
                while (lvl != Root)
                {
                    parents.Push(lvl);
                    lvl = lvl.Parent;
                }

                while (parents.Count > 0)
                {
                    lvl = parents.Pop();
                    sb.Append(lvl.Name);
                    sb.Append(".");

                    // For L1 a collection and L2 not: "L1.Item(0).L2.F"; each collection level
                    // adds its first item as "Item(0)".
                    if (lvl.IsCollection)
                    {
                        sb.Append("Item(0).");
                    }
                }

                sb.Append(f.Name);

                return sb.ToString();
            }

            /// <summary>
            /// Returns the syntax field specifier of the given field. i.E: Level1.Item(0).Level2.Field
            /// </summary>
            /// <param name="kbObject">KBObject with the field.</param>
            /// <param name="qualifiedFieldName">Qualified name of the field.</param>
            /// <returns></returns>
            public static string GetFieldSpecifier(KBObject kbObject, string qualifiedFieldName)
            {

                return kbObject == null ? null : new StructureObject(kbObject).GetFieldSpecifier(qualifiedFieldName);
            }

            public override string ToString()
            {
                // With no level name this still ends in a dot, as "Name.".
                return m_kbObject.Name + "." + m_qualifiedLevelName;
            }

            private static void CopyTypeData(ITypedObject from, TypeDefinition to)
            {
                to.Type = from.Type;
                to.Length = from.Length;
                to.Decimals = from.Decimals;
                to.IsCollection = from.IsCollection;
                to.Signed = from.Signed;
            }
        }

        public static KBObject GetKBObjectFromGUID(KBModel model, Guid guid)
        {
            // A null key means the GUID is not known in this model, and null is returned.
            var KBKey = KBObject.GetKey(model, guid);
            if (KBKey != null)
            {
                return KBObject.Get(model, KBKey);
            }
            return null;
        }

        public static bool ObjectExists(KBModel model, Guid objectClass, QualifiedName name, bool warn)
        {
            KBObject kbObj = KBObject.Get(model, objectClass, name);
            // The warning is only written when asked for; the return value is the same either way.
            if (warn && kbObj == null)
            {
                SELDAZOOutput.Warning($"Object '{name}' type {PackageManager.Manager.GetKBObjectDescriptor(objectClass).Name} does not exist.");
            }

            return (kbObj != null);
        }

        /// <summary>
        /// Gets the theme style whose RuleId is equal to <paramref name="ruleId"/>
        /// </summary>
        /// <param name="styles">Theme styles to search on for.</param>
        /// <param name="ruleId">Rule ID to search for.</param>
        /// <returns>Returns a theme style if found, null if no match.</returns>
        public static ThemeStyle GetStyleForRule(ThemeStyleCollection styles, string ruleId)
        {
            return styles.FirstOrDefault(x => BaseCSSClassThemeStyle.GetResponsiveRuleId(x) == ruleId);
        }

        public static readonly KBObjectReference EmptyImage = KBObjectReference.None;

        public static string GetCurrenInVersionNames(Entity obj)
        {
            return GetCurrenInVersionNames(Context.ActiveKnowledgBase, obj);
        }

        public static string GetCurrenInVersionNames(Artech.Architecture.Common.Objects.KnowledgeBase kb, Entity obj)
        {
            List<string> versionNames = new List<string>();

            foreach (var model in kb.GetModelsByEntityVersion(obj.Type, obj.Id, obj.VersionId))
            {
                // Only design models are counted, so each version is listed once even when it also
                // has other models holding the object.
                if (model == model.GetDesignModel())
                {
                    var versionModel = model.KBVersion;
                    if (versionModel!=null)
                    {
                        versionNames.Add(versionModel.Name);
                    }
                }
            }

            // Null, not an empty string, tells the caller the object is in no version.
            if (versionNames.Count == 0)
                return null;

            return string.Join(", ", versionNames);
        }

        /// <summary>
        /// Find the model where the version of an object resides, null if is not in a version.
        /// </summary>
        /// <param name="obj">Object to find model for its version.</param>
        public static KBModel GetModelForObjectVersion(KBObject obj)
        {
            // With no model holding this entity version, the object's own model is returned, so
            // the result is never null for a valid object.
            return obj.Model.KB.GetModelsByEntityVersion(obj.Type, obj.Id, obj.VersionId).FirstOrDefault() ?? obj.Model;
        }

        /// <summary>
        /// Removes every character not allowed in an object name and any leading digit or underscore.
        /// </summary>
        /// <param name="name">Name to clean.</param>
        public static string CleanObjectName(string name)
        {
            if (name == null)
                return null;

            // "12_ab-c!" becomes "12_abc" here, and the loop below strips leading digits and
            // underscores to give "abc"; a name of only such characters becomes empty.
            name = new Regex("[^a-zA-Z0-9_]").Replace(name, string.Empty);
            while (Regex.IsMatch(name, "^[0-9_]"))
                name = name.Substring(1);

            return name;
        }

        /// <summary>
        /// Removes all applications of patterns in the object.
        /// </summary>
        /// <param name="kbobject"></param>
        public static void RemovePatternReferences(KBObject kbobject)
        {
            foreach (PropDefinition propDef in kbobject.GetPropertiesDefinition())
                if (propDef.Name.StartsWith("Apply:"))
                    kbobject.ResetProperty(propDef.Name);
        }

        public static bool IsAttributeReferencedByTable(Artech.Genexus.Common.Objects.Attribute att)
        {
            return att.GetReferencesTo().Any<EntityReference>(er => er.From.Type == Artech.Genexus.Common.ObjClass.Table);
        }

        public static bool UpdateSDT(KBModel model, ObjectDefinition sdtInfo, IEnumerable<VariableDefinition> elements)
        {
            var retval = true;
            // Get creates the SDT in memory when missing, so the final save can create it.
            var sdt = Get<SDT>(model, sdtInfo);
            var structure = new SdtStructure(sdt.SDTStructure);

            // Every element is still processed after a failure, so one bad data type does not stop
            // the rest; the result is only true when all succeeded and the save passed.
            foreach (var element in elements)
            {
                var sdtItem = structure.GetOrAddItem(element.NameNoAmp);
                if (sdtItem != null)
                {
                    if (!DataType.ParseInto(model, element.Datatype, sdtItem))
                    {
                        retval = false;
                    }
                }
                else
                {
                    retval = false;
                }
            }

            try
            {
                sdt.Save();
            }
            catch (ValidationException ex)
            {
                SELDAZOOutput.Error(ex);
                retval = false;
            }

            return retval;
        }

        public static IEnumerable<EnumValue> GetEnumeratedDomainValues(Domain domain)
        {
            // A null domain yields an empty sequence.
            if (domain == null)
                yield break;

            var values = ATT.GetEnumValues(domain);
            if (values == null)
                yield break;
            foreach (var item in values.Values)
                yield return item;
        }

        public class SdtStructure
        {
            readonly SDTStructurePart m_structurePart;
            private static readonly char[] levelDelimiters = new[] { '.' };
            public bool Dirty;
            private SDTLevel RootItem => m_structurePart.Root;

            public SdtStructure(SDTStructurePart structurePart)
            {
                m_structurePart = structurePart;
            }

            /// <summary>
            /// Gets the item named <paramref name="itemName"/> at root level, adding it if not found.
            /// </summary>
            /// <param name="itemName"></param>
            /// <returns></returns>
            public SDTItem GetOrAddItem(string itemName)
            {
                // Items are found by full name from the root, so only a root-level item with this
                // name is reused.
                var item = FindItem(RootItem.Name + "." + itemName);
                if (item != null)
                {
                    return item;
                }

                item = new SDTItem(m_structurePart) { Name = itemName };
                RootItem.AddItem(item);

                Dirty = true;
                return item;
            }

            public static SDTItem GetOrAddItem(SDTLevel sdtLevel, string itemName)
            {
                // Only direct items of the given level are searched, case-insensitively.
                var item = sdtLevel.Items.FirstOrDefault(x => x.Name.EqualsIgnoreCase(itemName)) as SDTItem;

                if (item != null)
                {
                    return item;
                }

                item = new SDTItem(sdtLevel.SDTStructure) { Name = itemName };
                sdtLevel.AddItem(item);
                // The structure part is marked dirty so the new item is kept when its SDT is
                // saved.
                sdtLevel.SDTStructure.Dirty = true;
                return item;
            }

            /// <summary>
            /// Gets all the leaf items of the SDT.
            /// </summary>
            public IEnumerable<SDTItem> AllItems
            {
                get
                {
                    Stack<IStructureItem> Stack = new Stack<IStructureItem>();
                    Stack.Push(RootItem);
                    do
                    {
                        IStructureItem currentLevel = Stack.Pop();
                        // Every item reached from a level is yielded; sublevels are pushed again,
                        // so a leaf can come out more than once when GetAllItems already reaches
                        // deeper items.
                        foreach (IStructureItem sdtCtx in currentLevel.GetAllItems<IStructureItem>())
                        {
                            //for SDTs a level or an item are SDT containers
                            if (sdtCtx is SDTItem sdtItem)
                            {
                                yield return sdtItem;
                            }
                            else if (sdtCtx is SDTLevel && (sdtCtx != currentLevel))
                            {
                                Stack.Push(sdtCtx);
                            }
                        }
                    } while (Stack.Count > 0);
                }
            }

            public void RemoveItem(SDTItem item)
            {
                ((SDTLevel)item.Parent).Items.Remove(item);
            }

            public SDTItem FindItem(string itemFullName)
            {
                return AllItems.FirstOrDefault(x => x.FullName.EqualsIgnoreCase(itemFullName));
            }

            public SDTLevel GetLevel(string levelIdentifier)
            {
                return GetLevel(m_structurePart?.Root, levelIdentifier);
            }

            public static SDTLevel GetLevel(SDT sdt, string levelIdentifier)
            {
                return GetLevel(sdt?.SDTStructure?.Root, levelIdentifier);
            }

            public static SDTLevel GetLevel(SDTLevel sdtLevel, string levelIdentifier)
            {
                if (sdtLevel == null)
                {
                    return null;
                }

                SDTLevel level = sdtLevel;
                // A null identifier gives the starting level; a missing or non-level part gives
                // null.
                if (levelIdentifier != null)
                {
                    foreach (string field in levelIdentifier.Split(levelDelimiters))
                    {
                        level = level.Items.FirstOrDefault(it => it.Name.EqualsIgnoreCase(field)) as SDTLevel;
                        if (level == null)
                        {
                            break;
                        }
                    }
                }

                return level;
            }

            public SDTLevel CreateLevel(string levelIdentifier)
            {
                return CreateLevel(m_structurePart?.Root, levelIdentifier);
            }

            public static SDTLevel CreateLevel(SDTLevel sdtLevel, string levelIdentifier)
            {
                // Unlike GetLevel, a null identifier gives null rather than the starting level.
                if (sdtLevel == null || levelIdentifier == null)
                {
                    return null;
                }

                SDTLevel level = sdtLevel;
                // The first part is skipped as the name of the starting level, so "Root.A.B"
                // creates A then B under it.
                foreach (string field in levelIdentifier.Split(levelDelimiters).Skip(1).ToArray())
                {
                    if (!(level.Items.FirstOrDefault(it => it.Name.EqualsIgnoreCase(field)) is SDTLevel next))
                    {
                        // Each new level is created with the structure of the starting level and
                        // attached to the current level.
                        next = new SDTLevel(sdtLevel.SDTStructure) { Name = field };
                        level.AddLevel(next);
                    }

                    level = next;
                }

                return level;
            }

            /// <summary>
            /// Gets an SDT item given a field specifier.
            /// </summary>
            /// <param name="sdt">SDT containing the field.</param>
            /// <param name="fieldSpecifier">SDT Context specifier i.E "Level1.Item(0).Level2.Field".</param>
            /// <returns></returns>
            public static SDTItem GetSDTItem(SDT sdt, string fieldSpecifier)
            {
                if (sdt == null || fieldSpecifier == null)
                {
                    return null;
                }

                SDTStructurePart structure = sdt.Parts.Get<SDTStructurePart>();
                string[] elements = fieldSpecifier.Split('.');
                ISDTStructureItem f = structure.Root;

                foreach (var element in elements)
                {
                    // Parts such as "Item(0)" match nothing and are skipped, leaving the current
                    // item unchanged, so "L1.Item(0).F" resolves to F inside L1.
                    if (f is SDTLevel lvl)
                    {
                        if (lvl.Items.FirstOrDefault(it => it.Name.ToLowerInvariant() == element.ToLowerInvariant()) is ISDTStructureItem sdtContext)
                        {
                            f = sdtContext;
                        }
                    }
                }

                // A specifier ending on a level, or on a part that matched nothing while at a
                // level, gives null.
                return (f as SDTItem);
            }
        }

        /// <summary>
        /// Helpers for items of SDT or transaction structures.
        /// </summary>
        public static class StructureItem
        {
            /// <summary>
            /// Gets the the expected string representation of the type definition
            /// </summary>
            /// <param name="kbObject"></param>
            /// <param name="qualifiedLevelName"></param>
            /// <returns></returns>
            public static string GetTypeText(KBObject kbObject, string qualifiedLevelName)
            {
                var name = string.Empty;
                if (kbObject != null)
                {
                    name += kbObject.QualifiedName;
                }

                if (qualifiedLevelName != null)
                {
                    // A null object with a level name gives ".Level".
                    name += "."+ qualifiedLevelName;
                }

                return name;
            }
            /// <summary>
            /// Gets the qualified name of an item in an SDT in the format Level1.Level2.Field, or an attribute in a transaction, given a field specifier.
            /// </summary>
            /// <param name="kbObject">SDT or Transaction to get the item from</param>
            /// <param name="fieldSpecifier">Level specifier i.E "Lev1.Item(0).Lev2.Field".</param>
            /// <returns></returns>
            public static string GetQualifiedName(KBObject kbObject, string fieldSpecifier)
            {
                switch (kbObject)
                {
                    case SDT sdt:
                        SDTItem sdtitem = SdtStructure.GetSDTItem(sdt, fieldSpecifier);
                        return sdtitem?.FullName;
                    case Transaction transaction:
                        return TransactionStructure.GetAttribute(transaction, fieldSpecifier)?.Name;
                    default:
                        return null;
                }
            }
        }

        public static class TransactionStructure
        {
            /// <summary>
            /// Gets the level identified by a qualified name.
            /// </summary>
            /// <param name="transaction">Transaction to find the level</param>
            /// <param name="levelName"><see cref="string"/> representation of the level. null to get root level.</param>
            /// <returns><see cref="TransactionLevel"/>, null if not found.</returns>
            public static TransactionLevel GetLevel(Transaction transaction, string levelName)
            {
                if (transaction == null)
                {
                    return null;
                }

                TransactionLevel lvl = transaction.Structure.Root;
                // A blank name gives the root; a part that names no level gives null.
                if (!string.IsNullOrWhiteSpace(levelName))
                {
                    foreach (string item in levelName.Split('.'))
                    {
                        lvl = lvl.GetItems<TransactionLevel>().FirstOrDefault(x => x.Name.EqualsIgnoreCase(item));
                        if (lvl == null)
                            break;
                    }
                }

                return lvl;
            }

            /// <summary>
            /// Gets an attribute given a field specifier.
            /// </summary>
            /// <param name="transaction">Transaction containing the attribute.</param>
            /// <param name="fieldSpecifier">Attribute specifier i.E "Level1.Level2.Attribute".</param>
            /// <returns></returns>
            public static TransactionAttribute GetAttribute(Transaction transaction, string fieldSpecifier)
            {
                if (transaction == null || fieldSpecifier == null)
                {
                    return null;
                }

                string[] elements = fieldSpecifier.Split('.');
                // For "L1.L2.Att" the level "L1.L2" is searched for "Att"; a single name searches
                // the root.
                return GetLevel(transaction, String.Join(".", elements.Take(elements.Length - 1)))?.GetAttribute(elements[elements.Length - 1]);
            }
        }

        /// <summary>
        /// The caller's file and line are filled in by the compiler so logged save errors point at
        /// the call site.
        /// </summary>
        public static bool Save(KBObject obj, [CallerFilePath] string sourceFile = "", [CallerLineNumber] int lineNumber = 0)
        {
            try
            {
                obj.Save();
            }
            catch (ValidationException ex)
            {
                SELDAZOOutput.InternalError($"Validation exception while saving {obj.QualifiedNameString}", ex, sourceFile, lineNumber);
                // Only validation failures raise the event; other exceptions are just logged.
                ValidationExceptionOnSave?.Invoke(obj);
                return false;
            }
            catch (Exception other)
            {
                SELDAZOOutput.InternalError($"Exception while saving {obj.QualifiedNameString}", other, sourceFile, lineNumber);
                return false;
            }
            return true;
        }

        public static KBObjectReference KBObjectReferenceFromString(string StoredKBObjectReference, KBModel Model)
        {
            var konv = new KBObjectReferenceConverter();
            // The model is supplied through the context so the converter can resolve the stored
            // reference in it.
            var context = new TypeDescriptorContext(null, Model);
            return konv.ConvertFrom(context, CultureInfo.InvariantCulture, new StringStorage(StoredKBObjectReference)) as KBObjectReference;
        }

        /// <summary>
        /// Returns the references entities for this theme style property.
        /// </summary>
        /// <param name="theme">Theme owning the style.</param>
        /// <param name="style">Style to get the references for.</param>
        /// <returns></returns>
        public static IEnumerable<EntityReference> ThemeStyleReferences(Theme theme, ThemeStyle style)
        {
            return KBObject.GetPropertiesReferences(theme.Model, theme.Key, style);
        }

        public static bool RemoveUnreferencedTranslations(KBModel model)
        {
            System.Collections.Generic.List<TranslationMessage> translationsToDelete = new List<TranslationMessage>();
            // Candidates are gathered first and deleted after, so the messages are not deleted
            // while the list is still being read.
            foreach (var translation in ToolsTranslationMessages(model))
            {
                if (!model.GetReferencesTo(translation).Any())
                {
                    translationsToDelete.Add(translation);
                }
            }

            foreach (var toDelete in translationsToDelete)
            {
                toDelete.Delete();
            }

            // The result is always true; a failing delete throws instead.
            return true;
        }

        public static bool ExportToolsTranslations(KBModel model)
        {
            var filename = Path.Combine(FileUtils.GetTemporaryDirectory(""), "LanviRaMessages.xml");

            // Only ids of tool messages that are still referenced are exported.
            HashSet<int> msgids = new HashSet<int>(ToolsReferencedTranslationMessages(model).Select(y => y.Id));
            var languages = new List<Artech.Genexus.Common.Objects.Language>();
            foreach (string lang in Language.Versioning.SupportedLanguages)
            {
                var orig = Artech.Genexus.Common.Objects.Language.Get(model, lang);
                if (orig != null)
                {
                    // A new language object with only the selected translations is exported; it is
                    // not saved to the model.
                    var newlang = new Artech.Genexus.Common.Objects.Language(model) { Name = lang };
                    foreach (Translation trx in orig.LNGStructure.Translations)
                    {
                        if (msgids.Contains(trx.MessageId))
                        {
                            // The message type is reset on the original translation objects before
                            // they are added, so this changes them in the source language too.
                            trx.MsgType = default(Translation.MessageType);
                            newlang.LNGStructure.Translations.Add(trx);
                        }
                    }

                    languages.Add(newlang);
                }
            }

            var exportOptions = new ExportOptions
            {
                IncludeGeneXusMessages = false,
                IncludeUntranslatedMessages = false,
            };

            return BLServices.KnowledgeManager.Export(model, languages, filename, exportOptions);
        }

        /// <summary>
        /// Tool messages are the ones named with the "K2BT_" prefix, case-sensitive.
        /// </summary>
        private static IEnumerable<TranslationMessage> ToolsTranslationMessages(KBModel model) => TranslationMessage.GetAll(model.KB).Where(x => x.Name.StartsWith("K2BT_"));

        private static IEnumerable<TranslationMessage> ToolsReferencedTranslationMessages(KBModel model) => ToolsTranslationMessages(model).Where(x => model.GetReferencesTo(x).Any());

        /// <summary>
        /// Checks if a KBObject has any kind of reference to another KBObject.
        /// </summary>
        /// <param name="referrer"></param>
        /// <param name="referenced"></param>
        /// <returns></returns>
        public static bool HasAReferenceTo(KBObject referrer, KBObject referenced)
        {
            foreach (EntityReference r in referrer.GetReferences())
            {
                if (r.To == referenced.Key)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// An empty type list means every object type is accepted.
        /// </summary>
        private static readonly Guid[] AnyObjectClasses = new Guid[0];

        /// <summary>
        /// Gets all KBObjects recursively referenced by the KBobject, 0 max depth
        /// </summary>
        /// <param name="kbObject"></param>
        /// <returns></returns>
        public static IEnumerable<KBObject> ReferencedObjects(this KBObject kbObject)
        {
            return kbObject.ReferencedObjects(AnyObjectClasses, 0);
        }

        /// <summary>
        /// Gets all KBObjects recursively any of the desired types referenced by the KBObject.
        /// </summary>
        /// <param name="kbObject"></param>
        /// <param name="validObjectTypes">Objecy types to thake into account.</param>
        /// <returns></returns>
        public static IEnumerable<KBObject> ReferencedObjects(this KBObject kbObject, Guid[] validObjectTypes)
        {
            return kbObject.ReferencedObjects(validObjectTypes, 0);
        }

        /// <summary>
        /// Gets all KBObjects recursively referenced by the KBObject.
        /// </summary>
        /// <param name="kbObject"></param>
        /// <param name="validObjectTypes">List of types to consider. Empty for all types</param>
        /// <param name="maxDepth">Maximum depth to recurse. -1 one level recursion, 0 no recursion, n>0 to n recursions level.</param>
        /// <returns>All KBObjects recursively referenced by the KBobject.</returns>
        public static IEnumerable<KBObject> ReferencedObjects(this KBObject kbObject, Guid[] validObjectTypes, short maxDepth)
        {
            // This is a queue, so objects are visited breadth-first, nearest references first.
            Queue<(KBObject, short)> stack = new Queue<(KBObject, short)>();
            stack.Enqueue((kbObject, 0));
            while (stack.Count > 0)
            {
                (KBObject entity, short currentDepth) = stack.Dequeue();
                // Depth is raised before references are read, so with maxDepth 0 only direct
                // references are returned and nothing is queued.
                currentDepth++;
                // Only references going out from this entity are followed.
                foreach (EntityReference entityRef in entity.GetReferences().Where(x => x.From == entity.Key))
                {
                    if ((validObjectTypes.Length == 0) || validObjectTypes.Contains(entityRef.To.Type))
                    {
                        var referencedEntity = KBObject.Get(kbObject.Model, entityRef.To);
                        if (referencedEntity != null)
                        {
                            yield return referencedEntity;
                            // An object already waiting in the queue is not queued again, but one
                            // already processed can be; the same object can be yielded more than
                            // once.
                            if ((currentDepth <= maxDepth) && !stack.Select(x=>x.Item1).Any(y=>y==referencedEntity))
                            {
                                stack.Enqueue((referencedEntity, currentDepth));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks if the KBObject, or any referenced object from the current one (recursively), is more recent than it.
        /// </summary>
        /// <param name="kbObject"></param>
        /// <returns>true if updated.</returns>
        public static bool ReferencedObjectsUpdated(this KBObject kbObject)
        {
            // True means no referenced object has a later timestamp than this one.
            return !kbObject.ReferencedObjects().Any(x => x.Timestamp > kbObject.Timestamp);
        }

        /// <summary>
        /// Checks if any KBObject with a type enlisted in <paramref name="validObjectTypes"/>, or the KBObject itself, is more recent than it.
        /// </summary>
        /// <param name="kbObject"></param>
        /// <param name="validObjectTypes">List of types to consider. Empty for all types</param>
        /// <returns>true if updated.</returns>
        public static bool ReferencedObjectsUpdated(this KBObject kbObject, Guid[] validObjectTypes)
        {
            return !kbObject.ReferencedObjects(validObjectTypes).Any(x => x.Timestamp > kbObject.Timestamp);
        }

        /// <summary>
        /// Gets all KBObjects recursively referencing the KBObject.
        /// </summary>
        /// <param name="kbObject"></param>
        /// <returns>All KBObjects recursively referencing the KBObject.</returns>
        public static IEnumerable<KBObject> ReferencingObjects(this KBObject kbObject)
        {
            return kbObject.ReferencingObjects(AnyObjectClasses, 0);
        }

        /// <summary>
        /// Gets all KBObjects recursively any of the desired types referencing the KBObject.
        /// </summary>
        /// <param name="kbObject"></param>
        /// <param name="validObjectTypes">Objecy types to thake into account.</param>
        /// <returns>All KBObjects recursively referencing the KBObject.</returns>
        public static IEnumerable<KBObject> ReferencingObjects(this KBObject kbObject, Guid[] validObjectTypes)
        {
            return kbObject.ReferencingObjects(validObjectTypes, 0);
        }

        /// <summary>
        /// Gets all KBObjects recursively referencing the KBObject.
        /// </summary>
        /// <param name="kbObject"></param>
        /// <param name="validObjectTypes">List of types to consider. Empty for all types</param>
        /// <param name="maxDepth">Maximum depth to recurse. -1 one level recursion, 0 no recursion, n>0 to n recursions level.</param>
        /// <returns>All KBObjects recursively referencing the KBObject.</returns>
        public static IEnumerable<KBObject> ReferencingObjects(this KBObject kbObject, Guid[] validObjectTypes, short maxDepth)
        {
            Queue<(KBObject, short)> stack = new Queue<(KBObject, short)>();
            stack.Enqueue((kbObject, 0));
            while (stack.Count > 0)
            {
                (var entity, var currentDepth) = stack.Dequeue();
                currentDepth++;
                // References coming into this entity are followed, and the referring object is
                // what gets returned.
                foreach (EntityReference entityRef in entity.GetReferencesTo())
                {
                    if ((validObjectTypes.Length == 0) || validObjectTypes.Contains(entityRef.From.Type))
                    {
                        var referencedEntity = KBObject.Get(kbObject.Model, entityRef.From);
                        if (referencedEntity != null)
                        {
                            yield return referencedEntity;
                            // Duplicates are only checked against objects still queued, so an
                            // object can be yielded more than once.
                            if ((currentDepth <= maxDepth) && !stack.Select(x => x.Item1).Any(y => y == referencedEntity))
                            {
                                stack.Enqueue((referencedEntity, currentDepth));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the data provider output SDT reference property.
        /// </summary>
        /// <param name="dp"></param>
        /// <returns></returns>
        public static KBObjectReference OutputSdtReference(this DataProvider dp)
        {
            // The output SDT is read from the "OutputSDT" property of the data provider.
            return dp.GetPropertyValue<KBObjectReference>("OutputSDT");
        }

        /// <summary>
        /// Gets the data provider output SDT.
        /// </summary>
        /// <param name="dp"></param>
        /// <returns></returns>
        public static SDT OutputSdt(this DataProvider dp)
        {
            // Null is returned when the property is unset or points to an object that is not an
            // SDT.
            return dp.OutputSdtReference()?.GetKBObject(dp.Model) as SDT;
        }

        /// <summary>
        /// Event called when the structure is updated but the save fails for any reason.
        /// </summary>
        public static event ValidationExceptionOnSaveHandler ValidationExceptionOnSave;

        public delegate void ValidationExceptionOnSaveHandler(KBObject obj);
    }
}
