/*
 * Models a combo action inside a pattern instance: a named, captioned entry with a layout and an
 * ordered list of contained action elements. LoadFrom reads name, caption and the "actionInCombo"
 * children from a PatternInstanceElement, and reads layout last. SaveTo writes them back, skipping
 * attributes still marked as default. Each child added to the collection gets this object as its
 * Parent through the ItemAdded handler, and the owning instance is reached by walking up through
 * the parent ActionsElement. GetElement follows a path of child segments down into those children,
 * and GetHelper wraps the element in a ComboAction for the common action code.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Collections;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers.Actions;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Feeds the common combo base through the overridden getters for name, caption, layout and
    /// children.
    /// </summary>
    public class ComboActionElement : CommonComboAction, IGetHelper<IActionImplementation>, IGarroTixInstanceElement, GarmeLin.SELDAZO.Common.IK2BInstanceElement
    {
        #region Fields

        private string m_Layout;
        protected string m_ElementName;
        private string m_Name;
        /// <summary>
        /// Stays true until Name is assigned or a load reports the attribute as non-default; while
        /// true, SaveTo writes no "name" attribute.
        /// </summary>
        private bool m_IsNameDefault;
        private string m_Caption;
        private bool m_IsCaptionDefault;
        /// <summary>
        /// Children in load and save order; the ItemAdded handler subscribed in Initialize sets
        /// each added item's Parent.
        /// </summary>
        private Artech.Common.Collections.BaseCollection<ActionInComboElement> m_ActionInComboes;
        /// <summary>
        /// Set by the owning ActionsElement through the internal setter; both Instance properties
        /// depend on it.
        /// </summary>
        private ActionsElement m_Parent;
        private string m_InternalPath;

        #endregion Fields

        #region Constructors

        public ComboActionElement()
        {
       
            // Initialize must run first, otherwise the children collection is null and the handler
            // that sets child parents is not attached.
            this.Initialize();
        }

        public ComboActionElement(string name)
        {
       
            this.Initialize();
            // Assigning through the property clears m_IsNameDefault, so a name given here is
            // written by SaveTo.
            this.Name = name;
        }

        #endregion Constructors

        #region Methods

        #region Public Methods

        public override string GetName()
        {
            return this.Name;
        }

        public override string GetCaption()
        {
            return this.Caption;
        }

        public override string GetLayout()
        {
            return this.Layout;
        }

        public override IBaseCollection<CommonActionInCombo> GetActionsInCombo()
        {
            // Converts each child to CommonActionInCombo and wraps them in a new collection on
            // every call.
            return new BaseCollection<CommonActionInCombo>(this.ActionInComboes.ConvertEnumerable<CommonActionInCombo>());
        }

        public IActionImplementation GetHelper()
        {
            // Creates a new helper on every call, bound to this element.
            return new ComboAction(this);
        }

        public string Layout
        {
            get
            {
                return m_Layout;
            }
            set
            {
                m_Layout = value;
            }
        }

        /// <summary>
        /// Resets name, caption, their default flags and the element name, and replaces the
        /// children with a new empty collection that has the ItemAdded handler subscribed. Calling
        /// it again drops existing children. Layout, Parent and InternalPath are left as they are.
        /// </summary>
        public void Initialize()
        {
          
            m_ElementName = "<Unknown>";
            m_Name = "";
            m_IsNameDefault = true;
            m_Caption = "";
            m_IsCaptionDefault = true;
            m_ActionInComboes = new Artech.Common.Collections.BaseCollection<ActionInComboElement>();
            m_ActionInComboes.ItemAdded += new EventHandler<Artech.Common.Collections.CollectionItemEventArgs<ActionInComboElement>>(ActionInComboes_ItemAdded);
        }

        public GarroTixInstance Instance
        {
            get
            {
           
                // With no null check, reading this before Parent is set throws
                // NullReferenceException, unlike the explicit IK2BInstanceElement version below.
                return Parent.Instance;
            }
        }

        #region IK2BInstanceElement Members


        GarmeLin.SELDAZO.Common.IK2BInstance GarmeLin.SELDAZO.Common.IK2BInstanceElement.Instance
        {
            get
            {
           
                ActionsElement parent = this.Parent;
                // Returns null for an element not yet attached to a parent.
                return (parent == null) ? null : ((GarmeLin.SELDAZO.Common.IK2BInstanceElement)parent).Instance;
            }
        }

        public TData GetInstance<TData>() where TData : class
        {
         
            // Casts the GarroTixInstance to TData; a TData the instance does not derive from or
            // implement raises InvalidCastException.
            return (TData)(object)this.Instance;
        }

        public ActionsElement Parent
        {
            get
            {
           
                return m_Parent;
            }
            // Only code in this assembly can attach the element to a parent.
            internal set
            {
           
                m_Parent = value;
            }
        }

        IGarroTixInstanceElement IGarroTixInstanceElement.Parent
        {
            get
            {
           
                return this.Parent;
            }
        }
        GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Parent
        {
            get
            {
           
                return this.Parent;
            }
        }

        IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
        {
       
            // Both explicit Clone implementations forward to the public Clone.
            return this.Clone();
        }

        GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Clone()
        {
         
            return this.Clone();
        }

        #endregion

        internal string ElementName
        {
            get
            {
           
                return m_ElementName;
            }
        }

        public string Name
        {
            get
            {
           
                return m_Name;
            }
            set
            {
           
                m_Name = value;
                // Any assignment, even an empty string, marks the name as non-default, so SaveTo
                // will write it.
                m_IsNameDefault = false;
            }
        }

        public string Caption
        {
            get
            {
           
                return m_Caption;
            }
            set
            {
           
                m_Caption = value;
                // Same rule as Name: after any assignment the caption is saved unless it is null.
                m_IsCaptionDefault = false;
            }
        }

        public IBaseCollection<ActionInComboElement> ActionInComboes
        {
            get
            {
                return m_ActionInComboes;
            }
        }

        public ActionInComboElement AddActionInCombo()
        {
     
            ActionInComboElement actionInComboElement = new ActionInComboElement();
            // Add raises ItemAdded, so the returned element already has this as its Parent.
            m_ActionInComboes.Add(actionInComboElement);
            return actionInComboElement;
        }

        public ActionInComboElement AddActionInCombo(string name)
        {
     
            ActionInComboElement actionInComboElement = new ActionInComboElement(name);
            m_ActionInComboes.Add(actionInComboElement);
            return actionInComboElement;
        }

        public ActionInComboElement FindActionInCombo(string name)
        {
         
            // Matches with case-sensitive string equality on the child's Name.
            return this.ActionInComboes.Find(actionInComboElement => actionInComboElement.Name == name);
        }

        #endregion Public Methods

        #region Private Methods

        private void ActionInComboes_ItemAdded(object sender, Artech.Common.Collections.CollectionItemEventArgs<ActionInComboElement> e)
        {
          
            // Runs for every Add on the collection, including those made by LoadFrom and Clone.
            e.Data.Parent = this;
        }

        #endregion Private Methods

        #region Internal Methods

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

        internal void LoadFrom(PatternInstanceElement element)
        {
            this.InternalPath = element.InternalPath;
            if (element == null)
                throw new ArgumentNullException("element");

            // Only elements whose Type is exactly "ComboAction" are accepted.
            if (element.Type != "ComboAction")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "ComboAction"));

            // Clears any previous children, so loading twice does not duplicate them.
            this.Initialize();
            this.m_ElementName = element.Name;
            this.m_Name = element.Attributes.GetPropertyValue<string>("name");
            // The default flags are taken from the source element, so a later SaveTo again leaves
            // defaulted attributes unwritten.
            this.m_IsNameDefault = element.Attributes.IsPropertyDefault("name");
            this.m_Caption = element.Attributes.GetPropertyValue<string>("caption");
            this.m_IsCaptionDefault = element.Attributes.IsPropertyDefault("caption");

            foreach (PatternInstanceElement patternInstanceElement in element.Children)
            {
                switch (patternInstanceElement.Name)
                {
                    // Children with any other name are ignored.
                    case "actionInCombo":
                        ActionInComboElement inCombo = new ActionInComboElement();
                        inCombo.LoadFrom(patternInstanceElement);
                        // Adding through the collection sets the child's Parent via the ItemAdded
                        // handler.
                        ActionInComboes.Add(inCombo);
                        break;
                }
            }

            // Layout is read after the children, and through the property, which has no default
            // flag.
            this.OnLoadedFrom(element);
        }

        private void OnLoadedFrom(PatternInstanceElement element)
        {
          
            this.Layout = element.Attributes.GetPropertyValue<string>("layout");
        }

        internal void SaveTo(PatternInstanceElement element)
        {
           
            if (element == null)
                throw new ArgumentNullException("element");
       
            if (element.Type != "ComboAction")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "ComboAction"));
            element.Initialize();
        
            // The flag stays set while attributes and children are written and is reset at the
            // end.
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

            this.SaveAttribute(element, "name", m_Name, this.m_IsNameDefault);
            this.SaveAttribute(element, "caption", m_Caption, this.m_IsCaptionDefault);
            // Layout is passed as non-default, so it is written whenever it is not null.
            this.SaveAttribute(element, "layout", m_Layout, false);
       
            if (this.m_ActionInComboes != null)
            {
                foreach (ActionInComboElement inCombo in (IEnumerable<ActionInComboElement>)this.ActionInComboes)
                {
                    // One child element per item, in collection order, which is the order LoadFrom
                    // reads back.
                    Artech.Packages.Patterns.Objects.PatternInstanceElement actionInComboElement = element.Children.AddNewElement("actionInCombo");
                    inCombo.SaveTo(actionInComboElement);
                }
            }
           
            this.InternalPath = element.InternalPath;
           
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
      
            // For example, a caption never assigned keeps its default flag and is not written; a
            // caption assigned null is also skipped by the next check.
            if (isAttDefault)
                return;

            if (attValue == null)
                return;
      
            element.Attributes.SilentSetPropertyValue(attName, attValue);
       
        }

    
        #endregion

        #region Clone


        public ComboActionElement Clone()
        {
            // Name and Caption go through the properties, so both are marked non-default on the
            // copy. Layout and Parent are not copied. Each cloned child is added through the
            // collection, which sets its Parent to the copy.
            ComboActionElement comboAction = new ComboActionElement();
            comboAction.Name = this.Name;
            comboAction.Caption = this.Caption;

            foreach (ActionInComboElement element in this.ActionInComboes)
            {
                comboAction.ActionInComboes.Add(element.Clone());
            }

            return comboAction;
        }
        #endregion Clone


        #region IGarroTixInstanceElement Members


        internal object GetElement(List<string> path)
        {
            // An empty path means this element is the target.
            if (path.Count == 0)
                return this;

            string nodeName;
            int  index;
            // Splits the first segment into a node name and index, then removes it so the child
            // sees only the rest; the caller's list is changed.
            GarmeLin.GarroTix.GarroTixInstance.ParseChildPath(path[0], out nodeName, out index);
            path.RemoveAt(0);

            if (nodeName == "actionInCombo")
            {
                // An index outside 0 to Count-1 returns null, while an unknown node name throws
                // below.
                if (this.ActionInComboes != null && index >= 0 && index < ActionInComboes.Count)
                {
                    return ((IList<ActionInComboElement>)this.ActionInComboes)[index].GetElement(path);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                throw new Artech.Packages.Patterns.PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", nodeName, this.GetType()));
            }

        }

        #endregion

        #endregion Methods


        #region Object members

        public override string ToString()
        {
         
            // Formats Name with the current culture; a null Name yields an empty string.
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}", new object[] { this.Name });
        }

        #endregion
    }
}
