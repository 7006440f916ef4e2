/*
 * Holds the insert-mode settings of a prompt: whether a standard Insert action is generated, the
 * condition for it, and what follows an insert. LoadFrom and SaveTo move these values between the
 * object and a pattern element of type "Modes". Each value has a default flag, so SaveTo writes
 * back only values that were set or loaded as non-default. The element sits under a PromptElement
 * parent and reaches the owning RaltaVioInstance through it. RaltaVioInstance.PrepareAll reads
 * Insert and InsertCondition from it to build the prompt's Insert action.
 */
using System;
using System.Globalization;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;

namespace GarmeLin.RaltaVio
{
    public class ModesElement : IRaltaVioInstanceElement, IK2BInstanceElement
    {
        /// <summary>
        /// Returns the insert condition only when asked for "Insert". Any other action name gets an
        /// empty string, which callers get as "no condition".
        /// </summary>
        public string Condition(string actionName)
        {
            if (actionName == "Insert")
                return InsertCondition;

            return string.Empty;
        }

        /// <summary>
        /// Sets Insert through its setter, so Insert is marked non-default either way and SaveTo
        /// will write it. Initialize is not called here. The string fields stay null and SaveTo
        /// skips null values, so InsertCondition and AfterInsert are not written.
        /// </summary>
        public ModesElement(bool allValues)
        {
            if (allValues)
            {
                Insert = true;
            }
            else
            {
                Insert = false;
            }
        }

        /// <summary>
        /// True only when the type is "Insert" and Insert is on. For example, ("Insert", Insert =
        /// true) gives true, and ("Update", anything) gives false.
        /// </summary>
        public bool GenerateStandardAction(string type)
        {
            return ((type == "Insert") && Insert);
        }
        public bool InvokeTrn
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The parameterless constructor used by Clone and LoadFrom. It starts from the defaults
        /// set in Initialize.
        /// </summary>
        public ModesElement()
        {
            Initialize();
        }

        /// <summary>
        /// Resets every value to its default and marks each one as default. LoadFrom calls this
        /// before reading, so values that are not present in the element do not carry over.
        /// </summary>
        public void Initialize()
        {
            m_ElementName = "<Unknown>";

            m_Insert = false;
            m_IsInsertDefault = true;

            m_InsertCondition = "";
            m_IsInsertConditionDefault = true;

            m_AfterInsert = ModesElement.AfterInsertValue.ReturnToTransaction;
            m_IsAfterInsertDefault = true;


        }


        /// <summary>
        /// Reaches the owning instance through the parent prompt. Parent must be set, because a
        /// null parent leads to a NullReferenceException here. The explicit interface version below
        /// returns null instead.
        /// </summary>
        public RaltaVioInstance Instance
        {
            get
            {
                return ((IRaltaVioInstanceElement)this.Parent).Instance;
            }
        }

        IK2BInstance IK2BInstanceElement.Instance
        {
            get
            {
                return ((IK2BInstanceElement)this.Parent)?.Instance;
            }
        }

        public T GetInstance<T>() where T : class
        {
            return this.Instance as T;
        }
        private PromptElement m_Parent;

        public PromptElement Parent
        {
            get
            {
                return m_Parent;
            }
            internal set
            {
                m_Parent = value;
            }
        }

        IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent
        {
            get
            {
                return this.Parent;
            }
        }

        IK2BInstanceElement IK2BInstanceElement.Parent
        {
            get
            {
                return this.Parent;
            }
        }

        /// <summary>
        /// Returns the same copy as the public Clone.
        /// </summary>
        IK2BInstanceElement IK2BInstanceElement.Clone()
        {
            return Clone();
        }

        protected string m_ElementName;

        internal string ElementName
        {
            get
            {
                return m_ElementName;
            }
        }
        private bool m_Insert;
        private bool m_IsInsertDefault;

        private string m_InsertCondition;
        private bool m_IsInsertConditionDefault;

        private string m_AfterInsert;
        private bool m_IsAfterInsertDefault;
        /// <summary>
        /// Setting any of these properties clears its default flag. From then on SaveTo writes the
        /// value even when it equals the default.
        /// </summary>
        public bool Insert
        {
            get
            {
                return m_Insert;
            }
            set
            {

                m_Insert = value;
                m_IsInsertDefault = false;
            }
        }

        public string InsertCondition
        {
            get
            {
                return m_InsertCondition;
            }
            set
            {

                m_InsertCondition = value;
                m_IsInsertConditionDefault = false;
            }
        }

        /// <summary>
        /// Holds one of the AfterInsertValue constants. Initialize sets it to ReturnToTransaction.
        /// </summary>
        public string AfterInsert
        {
            get
            {
                return m_AfterInsert;
            }
            set
            {

                m_AfterInsert = value;
                m_IsAfterInsertDefault = false;
            }
        }



        private string m_InternalPath;

        public string InternalPath
        {
            get
            {
                return m_InternalPath;
            }
            internal set
            {
                m_InternalPath = value;
            }
        }

        /// <summary>
        /// Reads the values from an element of type "Modes" and keeps, for each one, whether the
        /// element reports it as default. A later SaveTo then writes back the same set of explicit
        /// values.
        /// </summary>
        internal void LoadFrom(PatternInstanceElement element)
        {
            this.InternalPath = element.InternalPath;
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            if (element.Type != "Modes")
            {
                throw new PatternInstanceException(
                    string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
                                  this.GetType().FullName, "Modes"));
            }
            this.Initialize();
            this.m_ElementName = element.Name;
            this.m_Insert = element.Attributes.GetPropertyValue<bool>("Insert");

            this.m_IsInsertDefault = element.Attributes.IsPropertyDefault("Insert");
            this.m_InsertCondition = element.Attributes.GetPropertyValue<string>("InsertCondition");
            this.m_IsInsertConditionDefault = element.Attributes.IsPropertyDefault("InsertCondition");
            this.m_AfterInsert = element.Attributes.GetPropertyValue<string>("AfterInsert");
            this.m_IsAfterInsertDefault = element.Attributes.IsPropertyDefault("AfterInsert");
        }

        /// <summary>
        /// Clears the target element and writes only the values that are non-default and non-null.
        /// The serializing flag is set silently around the writes and reset at the end. The bool
        /// Insert is boxed, so it is never null and is written whenever it is non-default.
        /// </summary>
        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            if (element.Type != "Modes")
            {
                throw new PatternInstanceException(
                    string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
                                  this.GetType().FullName, "Modes"));
            }

            element.Initialize();
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
            this.SaveAttribute(element, "Insert", this.m_Insert, this.m_IsInsertDefault);
            this.SaveAttribute(element, "InsertCondition", this.m_InsertCondition, this.m_IsInsertConditionDefault);
            this.SaveAttribute(element, "AfterInsert", this.m_AfterInsert, this.m_IsAfterInsertDefault);

            this.InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        /// <summary>
        /// Skips a value when it is still default or is null. Such a value is left out of the
        /// element, so on the next LoadFrom it reads as default.
        /// </summary>
        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if ((!isAttDefault) && (attValue != null))
            {
                element.Attributes.SilentSetPropertyValue(attName, attValue);
            }
        }

        /// <summary>
        /// Copies the three values through their setters, so every value in the clone is marked
        /// non-default. Parent, InternalPath and the element name are not copied.
        /// </summary>
        public ModesElement Clone()
        {
            ModesElement clone = new ModesElement();
            {
                clone.Insert = this.Insert;
                clone.InsertCondition = this.InsertCondition;
                clone.AfterInsert = this.AfterInsert;
            }
            return clone;
        }

        IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone()
        {
            return Clone();
        }

        public static class AfterInsertValue
        {
            public const string ReturnToTransaction = "ReturnToTransaction";
            public const string ReturnToPrompt = "ReturnToPrompt";
        }

        /// <summary>
        /// A leaf in the path lookup. An empty path resolves to this element. Any remaining segment
        /// throws, naming the first segment.
        /// </summary>
        internal object GetElement(System.Collections.Generic.List<string> path)
        {
            if (path.Count == 0)
            {
                return this;
            }

            string childName = path[0];
            throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.",
                childName, this.GetType()));

        }

        /// <summary>
        /// For example, with Insert on this gives "Standard actions-&gt;Ins: True".
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "Standard actions->Ins: {0}", this.Insert);
        }

    }


}
