/*
 * Holds the settings of one layout variable of a pattern instance and moves them to and from a
 * PatternInstanceElement of type "LayoutVariable". Each setting pairs a value field with a flag
 * saying whether it is still at its default. Public setters clear that flag, LoadFrom copies the
 * flags from the element, and SaveTo writes only settings whose flag is cleared. BasedOn and
 * Attribute are kept as KBObjectReference values and resolved lazily against the model of the
 * instance reached through Parent, so resolving them needs Parent to be set. Clone builds a fresh
 * element through the public setters.
 */
namespace GarmeLin.GarroTix
{
	using System;
	using System.Collections.Generic;
	using Artech.Architecture.Common;
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Properties;
	using Artech.Packages.Patterns;
	using Artech.Packages.Patterns.Objects;
    using Artech.Genexus.Common.Objects;
	using Jalnora.SELDAZO.Common;
	using GarmeLin.SELDAZO.Common;
    
	using GarmeLin.SELDAZO.Common.CommonElements;
	using GarmeLin.SELDAZO.Common.Item;
    using Jalnora.SELDAZO.Common.Helpers;
    using System.Linq;
    using Artech.Genexus.Common;

    using Attribute = Artech.Genexus.Common.Objects.Attribute;

    public partial class LayoutVariableElement : IGarroTixInstanceElement
    {
        #region Fields

        /// <summary>
        /// Name of the backing pattern element; it stays "&lt;Unknown&gt;" until LoadFrom copies
        /// element.Name into it.
        /// </summary>
        protected string m_ElementName = "<Unknown>";

        private string          m_Name;
        /// <summary>
        /// Each m_Is...Default flag belongs to the value field just above it. True means the value
        /// was neither set through a setter nor loaded as non-default, and SaveTo then skips
        /// writing it.
        /// </summary>
        private bool            m_IsNameDefault                 = true;

        private string          m_LayoutSlotName;
        private bool            m_IsLayoutSlotNameDefault       = true;

        private bool            m_Include;
        private bool            m_IsIncludeDefault              = true;

        private string          m_Description;
        private bool            m_IsDescriptionDefault          = true;

        private string          m_Source;
        private bool            m_IsSourceDefault               = true;

        private bool            m_SelectedKey;
        private bool            m_IsSelectedKeyDefault          = true;

        /// <summary>
        /// The cached object and its reference are kept as a pair. The setter fills both, LoadFrom
        /// fills only the reference, and the getter resolves the object from the reference on first
        /// read.
        /// </summary>
        private KBObject        m_BasedOn                       = null;
        private KBObjectReference m_BasedOnReference             = null;
        private bool            m_IsBasedOnDefault              = true;

        private bool            m_LoadFromAttribute;
        private bool            m_IsLoadFromAttributeDefault    = true;

        /// <summary>
        /// Works like the BasedOn pair, except that the resolved object is cast to Attribute.
        /// </summary>
        private Attribute       m_Attribute                     = null;
        private KBObjectReference m_AttributeReference           = null;
        private bool            m_IsAttributeDefault            = true;

        /// <summary>
        /// Instance, BasedOn and Attribute all reach the model through this field; it is assigned
        /// only through the internal Parent setter.
        /// </summary>
        private LayoutContentElement m_Parent;

        /// <summary>
        /// Copied from the pattern element by both LoadFrom and SaveTo, so it reflects the element
        /// this object was last loaded from or saved to.
        /// </summary>
        private string m_InternalPath;
        #endregion

        #region Constructors

        public LayoutVariableElement() { Initialize(); }
        /// <summary>
        /// Restores the defaults: empty strings, Source "Attribute", Include and LoadFromAttribute
        /// true, SelectedKey false, no objects or references, and every default flag true.
        /// </summary>
        public void Initialize()
        {
            m_ElementName = "<Unknown>";

            m_Name                      = "";
            m_IsNameDefault             = true;

            m_LayoutSlotName            = "";
            m_IsLayoutSlotNameDefault   = true;

            m_Include                   = true;
            m_IsIncludeDefault          = true;

            m_Description               = "";
            m_IsDescriptionDefault      = true;

            m_Source                    = "Attribute";
            m_IsSourceDefault           = true;

            m_SelectedKey               = false;
            m_IsSelectedKeyDefault      = true;

            m_BasedOn                   = null;
            m_BasedOnReference          = null;
            m_IsBasedOnDefault          = true;

            m_LoadFromAttribute         = true;
            m_IsLoadFromAttributeDefault = true;

            m_Attribute                 = null;
            m_AttributeReference        = null;
            m_IsAttributeDefault        = true;
        }
        #endregion

        #region Properties

        /// <summary>
        /// The server side instance associated with this element. 
        /// An instance always has a specific pattern knowledge version and a corresponding model
        /// (specified in its "Model" property ) to resolve object references.
        /// </summary>
        public GarroTixInstance Instance
        {
            // Throws NullReferenceException when Parent is null, while the explicit interface
            // version below returns null in that case.
            get { return this.Parent.Instance; }
        }

        /// <summary>
        /// The server side instance associated with this element. 
        /// An instance always has a specific pattern knowledge version and a corresponding model
        /// (specified in its "Model" property ) to resolve object references.
        /// </summary>
        IK2BInstance IK2BInstanceElement.Instance
        {
            // The null-conditional makes an element with no parent report a null instance instead
            // of throwing.
            get { return this.Parent?.Instance; }
        }

        /// <summary>
        /// The server side instance associated with this element. 
        /// An instance always has a specific pattern knowledge version and a corresponding model
        /// (specified in its "Model" property ) to resolve object references.
        /// </summary>
        public TData GetInstance<TData>() where TData : class
        {
            // The cast goes through object so that the generic cast compiles. A null instance
            // comes back as null, and an instance that is not a TData throws InvalidCastException.
            return (TData)(object)Instance;
        }

        /// <summary>
        /// The parent element in this element's tree.
        /// May be null if this is the root element.
        /// </summary>
        public LayoutContentElement Parent
        {
            get
            {
                return m_Parent;
            }
            // Only code inside the assembly attaches the element to a parent.
            internal set
            {
                m_Parent = value;
            }
        }

        /// <summary>
        /// The parent element in this element's tree.
        /// May be null if this is the root element.
        /// </summary>
        IGarroTixInstanceElement IGarroTixInstanceElement.Parent
        {
            get
            {
                return this.Parent;
            }
        }

        /// <summary>
        /// The parent element in this element's tree.
        /// May be null if this is the root element.
        /// </summary>
        IK2BInstanceElement IK2BInstanceElement.Parent
        {
            get
            {
                return this.Parent;
            }
        }

        /// <summary>
        /// Clones this element and all its children.
        /// </summary>
        IK2BInstanceElement IK2BInstanceElement.Clone()
        {
            // Returns the typed clone below, widened to the interface type.
            return this.Clone();
        }

        internal string ElementName
        {
            get
            {
                // Holds the loaded element name, or "<Unknown>" for an element that was never
                // loaded.
                return m_ElementName;
            }
        }

        /// <summary>
        /// The Name of the variable.
        /// </summary>        
        public string Name
        {
            get { return m_Name; }
            set
            {
                m_Name = value;
                // Clearing the flag makes SaveTo write the value even when it equals the default.
                // For example, setting Include to true still saves "include".
                m_IsNameDefault = false;
            }
        }

        /// <summary>
        /// The LayoutSlotName of the variable.
        /// </summary>        
        public string LayoutSlotName
        {
            get { return m_LayoutSlotName; }
            set
            {
                m_LayoutSlotName = value;
                m_IsLayoutSlotNameDefault = false;
            }
        }

        /// <summary>
        /// The Include of the variable.
        /// </summary>        
        public bool Include
        {
            get { return m_Include; }
            set
            {
                m_Include = value;
                m_IsIncludeDefault = false;
            }
        }

        /// <summary>
        /// The Description of the variable.
        /// </summary>        
        public string Description
        {
            get { return m_Description; }
            set
            {
                m_Description = value;
                m_IsDescriptionDefault = false;
            }
        }

        /// <summary>
        /// The Source of the variable.
        /// </summary>        
        public string Source
        {
            get { return m_Source; }
            set
            {
                m_Source = value;
                m_IsSourceDefault = false;
            }
        }

        /// <summary>
        /// The SelectedKey of the variable.
        /// </summary>        
        public bool SelectedKey
        {
            get { return m_SelectedKey; }
            set
            {
                m_SelectedKey = value;
                m_IsSelectedKeyDefault = false;
            }
        }

        /// <summary>
        /// The BasedOn of the variable.
        /// </summary>        
        public KBObject BasedOn
        {
            get
            {
                // Resolves the object once from the reference through the instance model and
                // caches it. With no reference, BasedOn stays null. Resolving goes through
                // Instance and so needs Parent.
                if (m_BasedOn == null && m_BasedOnReference != null)
                {
                    m_BasedOn = m_BasedOnReference.GetKBObject(this.Instance.Model);
                }
                return m_BasedOn;
            }
            set
            {
                m_BasedOn = value;
                // Keeps the reference in step with the object, so SaveTo, which writes only the
                // reference, persists the new value. Assigning null clears both.
                m_BasedOnReference = value != null ? new KBObjectReference(value) : null;
                m_IsBasedOnDefault = false;
            }
        }

        /// <summary>
        /// The Name of the BasedOn of the variable.
        /// </summary>        
        public string BasedOnName
        {
            get
            {
                // Reading BasedOn here can trigger the lazy resolution above.
                if (BasedOn != null)
                {
                    return BasedOn.Name;
                }
                return null;
            }
        }

        /// <summary>
        /// The LoadFromAttribute of the variable.
        /// </summary>        
        public bool LoadFromAttribute
        {
            get { return m_LoadFromAttribute; }
            set
            {
                m_LoadFromAttribute = value;
                m_IsLoadFromAttributeDefault = false;
            }
        }

        /// <summary>
        /// The Attribute of the variable.
        /// </summary>        
        public Attribute Attribute
        {
            get
            {
                if (m_Attribute == null && m_AttributeReference != null)
                {
                    // The direct cast throws InvalidCastException if the reference resolves to
                    // something that is not an Attribute.
                    m_Attribute = (Attribute)m_AttributeReference.GetKBObject(this.Instance.Model);
                }
                return m_Attribute;
            }
            set
            {
                m_Attribute = value;
                m_AttributeReference = value != null ? new KBObjectReference(value) : null;
                m_IsAttributeDefault = false;
            }
        }

        /// <summary>
        /// The Name of the Attribute of the variable.
        /// </summary>        
        public string AttributeName
        {
            get
            {
                // Reading Attribute here can trigger its lazy resolution.
                if (Attribute != null)
                {
                    return Attribute.Name;
                }
                return null;
            }
        }

        /// <summary>
        /// The internal path of this element in the original pattern instance tree.
        /// </summary>
        /// <example><c>CategoryWithSubcategories/Properties</c></example>
        public string InternalPath
        {
            get { return m_InternalPath; }
            // Set by LoadFrom and SaveTo, never by callers outside the assembly.
            internal set { m_InternalPath = value; } 
        }

        #endregion

        #region Internal load/save

        /// <summary>
        /// Replaces every setting with the values and default flags stored in a "LayoutVariable"
        /// element. Any other element type throws PatternInstanceException.
        /// </summary>
        internal void LoadFrom(PatternInstanceElement element)
        {
            this.InternalPath = element.InternalPath;

            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            else if (element.Type != "LayoutVariable")
            {
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "LayoutVariable"));
            }
            // Resetting first also drops the cached BasedOn and Attribute objects, so they are
            // resolved again from the newly loaded references.
            Initialize();

            m_ElementName = element.Name;

            m_Name                      = element.Attributes.GetPropertyValue<string>("name");
            m_IsNameDefault             = element.Attributes.IsPropertyDefault("name");

            m_LayoutSlotName            = element.Attributes.GetPropertyValue<string>("layoutSlotName");
            m_IsLayoutSlotNameDefault   = element.Attributes.IsPropertyDefault("layoutSlotName");

            m_Include                   = element.Attributes.GetPropertyValue<bool>("include");
            m_IsIncludeDefault          = element.Attributes.IsPropertyDefault("include");

            m_Description               = element.Attributes.GetPropertyValue<string>("description");
            m_IsDescriptionDefault      = element.Attributes.IsPropertyDefault("description");

            m_Source                    = element.Attributes.GetPropertyValue<string>("source");
            m_IsSourceDefault           = element.Attributes.IsPropertyDefault("source");

            m_SelectedKey               = element.Attributes.GetPropertyValue<bool>("selectedKey");
            m_IsSelectedKeyDefault      = element.Attributes.IsPropertyDefault("selectedKey");

            // Only the reference is read here. The BasedOn getter turns it into an object when it
            // is first read.
            m_BasedOnReference          = element.Attributes.GetPropertyValue<KBObjectReference>("basedOnReference");
            m_IsBasedOnDefault          = element.Attributes.IsPropertyDefault("basedOn");

            m_LoadFromAttribute         = element.Attributes.GetPropertyValue<bool>("loadFromAttribute");
            m_IsLoadFromAttributeDefault = element.Attributes.IsPropertyDefault("loadFromAttribute");

            m_AttributeReference        = element.Attributes.GetPropertyValue<KBObjectReference>("attributeReference");
            m_IsAttributeDefault        = element.Attributes.IsPropertyDefault("attribute");
        }

        /// <summary>
        /// Writes this object's non-default settings into the element after resetting it. The
        /// element type is checked in the same way as in LoadFrom.
        /// </summary>
        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            else if (element.Type != "LayoutVariable")
            {
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "LayoutVariable"));
            }

            // Called before any value is written, so the writes below apply to the reset element.
            element.Initialize();

            // This flag is raised for the duration of the writes and removed at the end through
            // SilentResetProperty.
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

            SaveAttribute(element, "name",                  m_Name,                 m_IsNameDefault);

            SaveAttribute(element, "layoutSlotName",        m_LayoutSlotName,       m_IsLayoutSlotNameDefault);

            SaveAttribute(element, "include",               m_Include,              m_IsIncludeDefault);

            SaveAttribute(element, "description",           m_Description,          m_IsDescriptionDefault);

            SaveAttribute(element, "source",                m_Source,               m_IsSourceDefault);

            SaveAttribute(element, "selectedKey",           m_SelectedKey,          m_IsSelectedKeyDefault);

            // Only the reference is persisted; the resolved object is rebuilt from it on the next
            // load.
            SaveAttribute(element, "basedOnReference",      m_BasedOnReference,     m_IsBasedOnDefault);

            SaveAttribute(element, "loadFromAttribute",     m_LoadFromAttribute,    m_IsLoadFromAttributeDefault);

            SaveAttribute(element, "attributeReference",    m_AttributeReference,   m_IsAttributeDefault);

            // The path is taken from the element after the writes, matching what LoadFrom records.
            this.InternalPath = element.InternalPath;

            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        /// <summary>
        /// Writes nothing when the value is at its default or is null. For example, a BasedOn set
        /// to null clears its reference and writes nothing, even though its flag is false.
        /// </summary>
        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if (!isAttDefault && attValue != null)
            {
                element.Attributes.SilentSetPropertyValue(attName, attValue);
            }
        }

        #endregion

        #region Cloning

        /// <summary>
        /// Returns a new copy of this element and all its children.
        /// </summary>
        public LayoutVariableElement Clone()
        {
            // Copies through the public setters, so every default flag of the copy is false and
            // saving the copy writes every non-null value. Parent, InternalPath and ElementName
            // are not carried over. Reading BasedOn and Attribute here resolves them through this
            // element's Parent.
            return new LayoutVariableElement
            {
                Name				= this.Name,
                LayoutSlotName		= this.LayoutSlotName,
                Include				= this.Include,
                Description			= this.Description,
                Source				= this.Source,
                SelectedKey			= this.SelectedKey,
                BasedOn				= this.BasedOn,
                LoadFromAttribute	= this.LoadFromAttribute,
                Attribute			= this.Attribute,
            };
        }

        /// <summary>
        /// Returns a new copy of this element and all its children.
        /// </summary>
        IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region Navigation

        /// <summary>
        /// This element has no children. An empty path returns the element itself, and any other
        /// path throws, naming its first segment.
        /// </summary>
        internal object GetElement(List<string> path)
        {
            if (path.Count == 0)
                return this;
            string name = path[0];

            throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", name, this.GetType()));
        }
        #endregion

        #region Misc

        public override string ToString()
        {
            // Shows the layout slot name, which is empty for a new element.
            return string.Format("{0}", this.LayoutSlotName);
        }
        #endregion

        /// <summary>
        /// The string values Source is compared against in GetAttributeValue and the getters in the
        /// other part of the class. Initialize sets Source to Attribute.
        /// </summary>
        public static class SourceValue
        {
            public const string Attribute = "Attribute";
            public const string Variable = "Variable";
        }

    }
}
