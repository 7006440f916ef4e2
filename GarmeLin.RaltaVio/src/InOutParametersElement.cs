/*
 * Holds the ordered parameter list of a prompt element and turns it into code fragments. These are
 * variable definitions, Where lines and conditions for incoming attribute parameters, assignment
 * lines for outgoing attribute parameters, the parameter list text and a grid state key
 * expression. Parameters receive this collection as Parent through the ItemAdded handler, whether
 * added by the Add methods, LoadFrom or Clone, and they reach the instance model through it.
 * LoadFrom rebuilds the list from "parameter" children, and SaveTo writes one such child per
 * parameter in list order.
 */
namespace GarmeLin.RaltaVio
{
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Collections;
    using Artech.Common.Helpers;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Helpers;
    using Artech.Packages.Patterns;
    using Artech.Packages.Patterns.Objects;
    using GarmeLin.SELDAZO.Common;
    using GarmeLin.RaltaVio;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Linq;

    public class InOutParametersElement : IRaltaVioInstanceElement
    {
        #region Additional properties

        public void DefineVariables(IDictionary<string, string> varDefinitions)
        {
            foreach (var parameter in Parameters)
            {
                // Every '&' is removed from both names, so the dictionary key and the definition
                // use bare names, while the type is looked up from the parameter name.
                string parameterVariable = parameter.ParameterVariable.Replace("&", String.Empty);
                string parameterName = parameter.Name.Replace("&", String.Empty);
                // Type information combines the parameter name with BasedOn when it is an
                // ITypedObject, otherwise null. Reaching Instance.Model needs the parameter's
                // Parent chain to lead to an instance.
                Helper.AddVariable(varDefinitions, parameterVariable, Helper.ItemHelper.DefineVariable(parameterVariable, Helper.TypeInfo(parameterName, parameter.BasedOn as ITypedObject, parameter.Instance.Model)));
            }
        }

        public virtual string WhereCondition()
        {
            StringBuilder builder = new StringBuilder();
            foreach (var parameter in Parameters)
            {
                // Passes attributes whose Type is not Out, so In, InOut and any other string pass.
                // Variable parameters never reach ParameterCondition, which would throw for them.
                if (parameter.IsAttribute && (parameter.Type != InOutParameterElement.TypeValue.Out))
                {
                    // Every semicolon is removed, so "CustomerId = v;" becomes the line "Where
                    // CustomerId = v", where v is the parameter variable.
                    builder.AppendLine($"Where {parameter.ParameterCondition.Replace(";", string.Empty)}");
                }
            }
            // Returns an empty string when no parameter qualifies.
            return builder.ToString();
        }

        public void DefineConditions(IBaseCollection<string> conditions)
        {
            foreach (var parameter in Parameters)
            {
                // Uses the same filter as WhereCondition, but each condition keeps its trailing
                // semicolon.
                if (parameter.IsAttribute && (parameter.Type != InOutParameterElement.TypeValue.Out))
                {
                    conditions.Add(parameter.ParameterCondition);
                }
            }
        }

        public string GenerateEventEnter()
        {
            StringBuilder builder = new StringBuilder();
            foreach (var parameter in Parameters)
            {
                // Uses the opposite filter: attributes whose Type is not In (Out, InOut or any
                // other string) get an assignment line.
                if (parameter.IsAttribute && (parameter.Type != InOutParameterElement.TypeValue.In))
                {
                    builder.AppendLine(parameter.ParameterEnterLine);
                }
            }
            return builder.ToString();
        }

        internal string GenerateParameters()
        {
            StringBuilder builder = new StringBuilder();
            // Puts ", " before every entry but the first, so three parameters give "a, b, c" and
            // none gives an empty string.
            bool first = true;
            foreach (var parameter in Parameters)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    builder.Append(", ");
                }
                builder.Append(parameter.ParmField);
            }
            return builder.ToString();
        }

        internal string GridStateKey()
        {
            BaseCollection<string> parametersName = new BaseCollection<string>();
            // Uses ParameterVariable for every parameter, attribute or variable, in list order.
            Parameters.ForEach(parameter => parametersName.Add(parameter.ParameterVariable));
            // Builds expression text: for variables A and B the join gives "A.ToString() + B", and
            // the return adds the final ".ToString()".
            string key = string.Join(".ToString() + ", parametersName.ToArray());

            // With no parameters the join is empty, and the fixed text !"" is returned instead.
            if (string.IsNullOrEmpty(key))
            {
                return "!\"\"";
            }

            return key + ".ToString()";
        }



        #endregion // Additional properties.

        #region Construction

        public InOutParametersElement()
        {
            Initialize();
        }

        /// <summary>
        /// Initializes the object.
        /// </summary>
        public void Initialize()
        {
            // Initialize attributes.
            m_ElementName = "<Unknown>";
            // Hidden starts at 0 and is marked default, so it is not saved until it is set or
            // loaded as non-default.
            m_Hidden = 0;
            m_IsHiddenDefault = true;

            // Initialize children
            m_Parameters = new BaseCollection<InOutParameterElement>();
            // Every added parameter gets this element as Parent, which its Instance and BasedOn
            // rely on.
            m_Parameters.ItemAdded += new EventHandler<CollectionItemEventArgs<InOutParameterElement>>(Parameters_ItemAdded);
        }

        #endregion // Construction

        #region Implementation of IRaltaVioInstanceElement

        public RaltaVioInstance Instance
        {
            // Same cast as in the parameter class: it throws when Parent is null, while the
            // explicit IK2B version returns null.
            get { return ((IRaltaVioInstanceElement)Parent).Instance; }
        }
        IK2BInstance IK2BInstanceElement.Instance
        {
            get { return ((IK2BInstanceElement)Parent)?.Instance; }
        }

        public TData GetInstance<TData>() where TData : class
        {
            return (TData)(object)Instance;
        }

        public PromptElement Parent
        {
            get { return m_Parent; }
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
        /// Hidden.
        /// </summary>
        public int Hidden
        {
            get { return m_Hidden; }
            set
            {
                m_Hidden = value;
                m_IsHiddenDefault = false;
            }
        }

        /// <summary>
        /// Parameters.
        /// </summary>
        public IBaseCollection<InOutParameterElement> Parameters
        {
            get { return m_Parameters; }
        }

        /// <summary>
        /// Adds a new Parm and adds it to Parms child collection.
        /// </summary>
        /// <returns>The added Parm.</returns>
        public InOutParameterElement AddInOutParameter()
        {
            InOutParameterElement inOutParameter = new InOutParameterElement();
            // Adding raises ItemAdded, so the new parameter already has its Parent when returned;
            // its Type is the Out default.
            m_Parameters.Add(inOutParameter);
            return inOutParameter;
        }

        /// <summary>
        /// Add a new Parm named 'name'.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public InOutParameterElement AddInOutParameter(string name)
        {
            InOutParameterElement inOutParameter = new InOutParameterElement(name);
            // The name goes through the property setter, so it is marked non-default and will be
            // saved.
            m_Parameters.Add(inOutParameter);
            return inOutParameter;
        }

        /// <summary>
        /// Returns the first Parm with the specified name.
        /// </summary>
        /// <param name="name">The name of the Parm.</param>
        /// <returns>The Parm found; otherwise, null</returns>
        public InOutParameterElement FindInOutParameter(string name)
        {

            // Matches Name exactly and case-sensitively, returning the first match in list order,
            // or null.
            return Parameters.Find(inOutParameterElement => inOutParameterElement.Name == name);
        }

        private void Parameters_ItemAdded(object sender, CollectionItemEventArgs<InOutParameterElement> e)
        {
            // e.Data is the parameter just added.
            e.Data.Parent = this;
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

        private int m_Hidden;
        private bool m_IsHiddenDefault;

        private BaseCollection<InOutParameterElement> m_Parameters;

        private PromptElement m_Parent;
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
            if (element.Type != "InOutParameters")
            {
                throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "InOutParameters"));
            }
            // Rebuilds the collection, so loading twice does not duplicate parameters.
            Initialize();
            m_ElementName = element.Name;

            // Load the object' attributes.
            m_Hidden = element.Attributes.GetPropertyValue<int>("hidden");
            m_IsHiddenDefault = element.Attributes.IsPropertyDefault("hidden");

            // Load the children.
            foreach (PatternInstanceElement child in element.Children)
            {
                // Children with any other name are ignored, so list indexes count only "parameter"
                // children.
                if (child.Name == "parameter")
                {
                    InOutParameterElement inOutElement = new InOutParameterElement();
                    // The child is loaded before it is added. Its LoadFrom reads only the element,
                    // so it does not need the Parent that Add then sets.
                    inOutElement.LoadFrom(child);
                    Parameters.Add(inOutElement);
                }
            }
        }

        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            if (element.Type != "InOutParameters")
            {
                throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "InOutParameters"));
            }
            element.Initialize();
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

            // Save attributes.
            SaveAttribute(element, "hidden", m_Hidden, m_IsHiddenDefault);

            // Save children.
            if (m_Parameters != null)
            {
                foreach (InOutParameterElement parameter in Parameters)
                {
                    // Adds one new "parameter" child per entry in list order, so a later LoadFrom
                    // restores the same order.
                    PatternInstanceElement parameterElement = element.Children.AddNewElement("parameter");
                    parameter.SaveTo(parameterElement);
                }
            }
            InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if (!isAttDefault && attValue != null)
            {
                element.Attributes.SilentSetPropertyValue(attName, attValue);
            }
        }

        public InOutParametersElement Clone()
        {
            InOutParametersElement objClone = new InOutParametersElement();
            // Assigned through the property, so the clone's Hidden is always marked non-default.
            objClone.Hidden = Hidden;

            // Clone the children.
            foreach (InOutParameterElement clickEvent in Parameters)
            {
                // Each copy is added to the clone's collection, whose handler sets the clone as
                // its Parent. Cloning a parameter reads BasedOn, which may resolve through this
                // element's instance.
                objClone.Parameters.Add(clickEvent.Clone());
            }

            return objClone;
        }
        IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone()
        {
            return Clone();
        }

        internal object GetElement(List<string> path)
        {
            if (path.Count == 0)
            {
                return this;
            }
            string childPath = path[0];
            string childElement;
            int childIndex;
            // Splits the first segment into a child name and an index. The segment is then removed
            // from the caller's list, so the list is consumed as the lookup descends.
            RaltaVioInstance.ParseChildPath(childPath, out childElement, out childIndex);
            path.RemoveAt(0);

            // Children.
            if (childElement == "parameter")
            {
                // An index outside the list returns null instead of throwing, while an unknown
                // child name throws below.
                if (Parameters != null && childIndex >= 0 && childIndex < Parameters.Count)
                {
                    // The parameter returns itself when no segments remain and throws on any
                    // further one.
                    return Parameters[childIndex].GetElement(path);
                }
                return null;
            }

            // No more children.
            throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", childElement, GetType()));
        }

        /// <summary>
        /// Instance's string representation.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns a fixed label whatever the contents.
            return String.Format("Parameters");
        }

        #endregion // Serialization
    }
}
