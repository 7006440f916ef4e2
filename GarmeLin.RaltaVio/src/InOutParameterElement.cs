/*
 * Represents one parameter of a parameter list and turns its name and direction into text
 * fragments. It is read from and written to a pattern instance element of type "InOutParameter". A
 * name that Variables.IsVariableName rejects counts as an attribute, and its parameter variable is
 * built from "p" plus the name; a variable name is used as it is. Each stored value keeps a
 * default flag, so SaveTo writes only values that were loaded as non-default or set through a
 * property. The model and the instance are reached through Parent.
 */
namespace GarmeLin.RaltaVio
{
    using Artech.Architecture.Common.Objects;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Helpers;
    using Artech.Packages.Patterns;
    using Artech.Packages.Patterns.Objects;
    using GarmeLin.SELDAZO.Common;
    using GarmeLin.RaltaVio;
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    public class InOutParameterElement : IRaltaVioInstanceElement
    {
        #region Atributtes

        /// <summary>
        /// Direction strings stored in Type, compared by exact string equality. The collection's
        /// generators test only "not Out" and "not In", so a Type other than In or Out passes both
        /// tests, just as InOut does.
        /// </summary>
        public static class TypeValue
        {
            public const string In = "In";
            public const string Out = "Out";
            public const string InOut = "InOut";
        }

        #endregion
        #region Additional properties.

        public bool IsAttribute
        {
            // Attributes get a separate parameter variable and a filter condition, while variable
            // parameters are passed directly; an empty name from Initialize is classed by this
            // same call.
            get { return !Variables.IsVariableName(Name); }
        }

        public string ParameterVariable
        {
            // For an attribute named CustomerId the variable is built from "pCustomerId"; for a
            // variable name, the name itself is handed to Variables.VariableName.
            get { return IsAttribute ? Variables.VariableName($"p{Name}") : Variables.VariableName(Name); }
        }

        public string ParameterEnterLine
        {
            // Assigns the attribute to its parameter variable, with every '&' removed from the
            // right-hand side. The collection emits this only for attribute parameters whose Type
            // is not In.
            get { return $"{ParameterVariable} = {Name.Replace("&", String.Empty)}"; }
        }

        public string ParameterCondition
        {
            get
            {
                // Only attributes have a condition, and asking a variable parameter for one
                // throws. Callers therefore test IsAttribute first, as the collection does.
                if (!IsAttribute)
                {
                    throw new PatternApplicationException($"Parameter '{Name}' does not have an associated condition since it corresponds to a variable.");
                }
                // Yields "Name = var;" with a trailing semicolon; WhereCondition strips it and
                // DefineConditions keeps it.
                return String.Format(CultureInfo.InvariantCulture, "{0} = {1};", Name, ParameterVariable);
            }
        }

        public string ParmField
        {
            // One entry of the generated parameter list, e.g. "InOut: " followed by the
            // ParameterVariable value.
            get { return $"{Type}: {ParameterVariable}"; }
        }

        #endregion
        #region Construction

        /// <summary>
        /// Parent stays null until the element is added to an InOutParametersElement collection,
        /// whose handler sets it.
        /// </summary>
        public InOutParameterElement()
        {
            Initialize();
        }

        public InOutParameterElement(string name)
        {
            Initialize();
            // Set through the property, so the name is marked non-default and will be saved.
            Name = name;
        }

        /// <summary>
        /// Initializes the object.
        /// </summary>
        public void Initialize()
        {
            // Initialize attributes.
            m_ElementName = "<Unknown>";
            // Every default flag starts true, so a fresh element saves nothing until its
            // properties are set.
            m_Name = "";
            m_IsNameDefault = true;
            m_BasedOn = null;
            m_BasedOnReference = null;
            m_IsBasedOnDefault = true;
            // New parameters are output parameters unless Type is set or loaded.
            m_Type = InOutParameterElement.TypeValue.Out;
            m_IsTypeDefault = true;
        }

        #endregion // Construction

        #region Implementation of IRaltaVioInstanceElement

        public RaltaVioInstance Instance
        {
            // Throws when Parent is null, whereas the explicit IK2B implementation below uses a
            // null-conditional and returns null.
            get { return ((IRaltaVioInstanceElement)Parent).Instance; }
        }
        IK2BInstance IK2BInstanceElement.Instance
        {
            get { return ((IK2BInstanceElement)Parent)?.Instance; }
        }

        public TData GetInstance<TData>() where TData : class
        {
            // Casts through object so any class type compiles; the cast fails at run time unless
            // TData matches the instance's type.
            return (TData)(object)Instance;
        }

        public InOutParametersElement Parent
        {
            get { return m_Parent; }
            // Assigned by the owning collection's ItemAdded handler.
            internal set { m_Parent = value; }
        }

        IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent
        {
            get { return Parent; }
        }
        IK2BInstanceElement IK2BInstanceElement.Parent
        {
            get { return Parent; }
        }

        IK2BInstanceElement IK2BInstanceElement.Clone()
        {
            return Clone();
        }
        #endregion

        #region Properties

        internal string ElementName
        {
            get { return m_ElementName; }
        }

        /// <summary>
        /// Name.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set
            {
                m_Name = value;
                m_IsNameDefault = false;
            }
        }

        /// <summary>
        /// BasedOn.
        /// </summary>
        public KBObject BasedOn
        {
            get
            {
                // A loaded element holds only the reference. On the first read it is resolved
                // through the instance model and cached, which needs Parent to be set.
                if (m_BasedOn == null && m_BasedOnReference != null)
                {
                    m_BasedOn = m_BasedOnReference.GetKBObject(Instance.Model);
                }
                return m_BasedOn;
            }
            set
            {
                m_BasedOn = value;
                // Keeps the reference in step with the object, since only the reference is
                // serialized; null clears both.
                m_BasedOnReference = value != null ? new KBObjectReference(value) : null;
                m_IsBasedOnDefault = false;
            }
        }

        /// <summary>
        /// BasedOn name.
        /// </summary>
        public string BasedOnName
        {
            // Null when no object is set or the reference resolves to none.
            get { return BasedOn != null ? BasedOn.Name : null; }
        }

        /// <summary>
        /// Type
        /// </summary>
        public string Type
        {
            get { return m_Type; }
            set
            {
                m_Type = value;
                m_IsTypeDefault = false;
            }
        }

        /// <summary>
        /// Path within parent.
        /// </summary>
        public string InternalPath
        {
            get { return m_InternalPath; }
            internal set { m_InternalPath = value; }
        }

        protected string m_ElementName;

        private string m_Name;
        private bool m_IsNameDefault;
        private KBObject m_BasedOn;
        private KBObjectReference m_BasedOnReference;
        private bool m_IsBasedOnDefault;
        private string m_Type;
        private bool m_IsTypeDefault;
        private InOutParametersElement m_Parent;
        private string m_InternalPath;

        #endregion

        #region Serialization

        internal void LoadFrom(PatternInstanceElement element)
        {
            InternalPath = element.InternalPath;
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            if (element.Type != "InOutParameter")
            {
                throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "InOutParameter"));
            }
            // Resets every field first, which also drops any cached BasedOn object, so BasedOn is
            // resolved again from the loaded reference.
            Initialize();
            m_ElementName = element.Name;

            // Load the object' attributes.
            m_Name = element.Attributes.GetPropertyValue<string>("name");
            // Default flags come from the element, so values left default there stay unsaved on
            // the next SaveTo.
            m_IsNameDefault = element.Attributes.IsPropertyDefault("name");
            m_BasedOnReference = element.Attributes.GetPropertyValue<KBObjectReference>("basedOnReference");
            m_IsBasedOnDefault = element.Attributes.IsPropertyDefault("basedOn");
            m_Type = element.Attributes.GetPropertyValue<string>("type");
            m_IsTypeDefault = element.Attributes.IsPropertyDefault("type");
        }

        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            // The type is checked before anything is written, so an element of the wrong type is
            // left unchanged.
            if (element.Type != "InOutParameter")
            {
                throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "InOutParameter"));
            }
            element.Initialize();
            // This flag is set before the first attribute is written and removed only after
            // InternalPath has been read back.
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

            // Save attributes.
            SaveAttribute(element, "name", m_Name, m_IsNameDefault);
            SaveAttribute(element, "basedOnReference", m_BasedOnReference, m_IsBasedOnDefault);
            SaveAttribute(element, "type", m_Type, m_IsTypeDefault);
            // The path is taken from the target element after saving, so it reflects where the
            // element now sits.
            InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            // Skips values still at their default as well as null values; for example, a parameter
            // with no BasedOn writes no basedOnReference.
            if (!isAttDefault && attValue != null)
            {
                element.Attributes.SilentSetPropertyValue(attName, attValue);
            }
        }

        public InOutParameterElement Clone()
        {
            // Copies through the property setters, so every flag on the clone is false and all
            // non-null values will be saved. Reading BasedOn may resolve the reference through
            // this element's Parent. The clone has no Parent until it is added to a collection.
            return new InOutParameterElement()
            {
                Name = Name,              
                BasedOn = BasedOn,
                Type = Type
            };
        }

        IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone()
        {
            return Clone();
        }

        internal object GetElement(List<string> path)
        {
            // Parameters are leaves: an empty path returns this element, and any further segment
            // throws.
            if (path.Count == 0)
            {
                return this;
            }
            string childPath = path[0];

            // No more children.
            throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", childPath, GetType()));
        }

        /// <summary>
        /// Instance's string representation.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Gives e.g. "Out: CustomerId", formatted with the current culture, unlike
            // ParameterCondition.
            return String.Format(CultureInfo.CurrentCulture, "{0}: {1}", Type, Name);
        }

        #endregion // Serialization
    }
}
