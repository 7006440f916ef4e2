using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Common.Collections;

using Artech.Architecture.Common.Objects;
using GarmeLin.SELDAZO.Common;
using Artech.Common.Diagnostics;

namespace GarmeLin.ValriRex
{
    public class ArgumentsElement : CommonArguments, IValriRexInstanceElement
    {
		#region Data members and properties

        protected string m_ElementName;
		private string m_Hidden;
		/// <summary>
		/// Follows the same rule as an argument's value: SaveTo writes "hidden" only after it has
		/// been assigned or loaded as non-default.
		/// </summary>
		private bool m_IsHiddenDefault;
		private Artech.Common.Collections.BaseCollection<ArgumentElement> m_Arguments;
		private IValriRexInstanceElement m_Parent;
		private string m_InternalPath;


		public void Initialize()
		{
            m_ElementName = "<Unknown>";
			m_Hidden = "";
			m_IsHiddenDefault = true;
			// A new collection replaces the old one, so re-initializing drops every argument. The
			// handler is attached to each new collection so that children added after LoadFrom are
			// still reparented.
			m_Arguments = new Artech.Common.Collections.BaseCollection<ArgumentElement>();
			m_Arguments.ItemAdded += new EventHandler<CollectionItemEventArgs<ArgumentElement>>(Arguments_ItemAdded);
		}

		#endregion



		public ValriRexInstance Instance
        {
            get
            {
				// Parent may be any IValriRexInstanceElement; with none assigned, this throws
				// NullReferenceException.
				return Parent.Instance;
            }
        }

        IK2BInstance IK2BInstanceElement.Instance { get { return ((IK2BInstanceElement)Parent)?.Instance; } }

        public TData GetInstance<TData>() where TData : class
        {
            return (TData)(object)Instance;
        }

        public IValriRexInstanceElement Parent
        {
            get { return m_Parent; }
            internal set { m_Parent = value; }
        }

        public ArgumentsElement()
        {
            Initialize();
        }

		IValriRexInstanceElement IValriRexInstanceElement.Parent { get { return Parent; } }

        IK2BInstanceElement IK2BInstanceElement.Parent { get { return Parent; } }

        IK2BInstanceElement IK2BInstanceElement.Clone()
        {
            return Clone();
        }

        #region Element Name

        internal string ElementName
        {
            get { return m_ElementName; }
        }

        #endregion


        #region Hidden

        public string Hidden
		{
			get
			{
				return m_Hidden;
			}
			set
			{
				m_Hidden = value;
				m_IsHiddenDefault = false;
			}
		}

		#endregion


        #region Arguments

        public IBaseCollection<ArgumentElement> Arguments
		{
			get
			{
				return m_Arguments;
			}
		}

		/// <summary>
		/// The new argument gets its Parent from the ItemAdded handler during Add, and the caller
		/// fills in Value afterwards.
		/// </summary>
		public ArgumentElement AddArgument()
		{
			ArgumentElement item = new ArgumentElement();
			m_Arguments.Add(item);
			return item;
		}

		void Arguments_ItemAdded(object sender, Artech.Common.Collections.CollectionItemEventArgs<ArgumentElement> e)
		{
			// Runs for each added item; without it the children could not resolve Instance through
			// their parent.
			e.Data.Parent = this;
		}

		#endregion


        #region InternalPath

        public string InternalPath 
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; } 
		}

		#endregion

        internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;

			if (element == null)
				throw new ArgumentNullException("element"); 
		
			if (element.Type != "Arguments")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Arguments")); 

			Initialize();

            m_ElementName = element.Name; 
			m_Hidden = element.Attributes.GetPropertyValue<String>("hidden"); 
			m_IsHiddenDefault = element.Attributes.IsPropertyDefault("hidden"); 

            foreach (PatternInstanceElement child in element.Children) 
			{
				// Children with any other name are skipped without error. Each entry is loaded
				// before Add, so it has no parent while loading, which LoadFrom does not need.
				if (child.Name == "argument") 
				{
					ArgumentElement entry = new ArgumentElement();
					entry.LoadFrom(child);
					this.Arguments.Add(entry);
				}
			}
		}


		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
		
			if (element.Type != "Arguments")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Arguments")); 

			element.Initialize();
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

            SaveAttribute(element, "hidden", m_Hidden, m_IsHiddenDefault); 


            if (m_Arguments != null)
            {
                foreach (var child in this.Arguments)
                {
                    // Arguments are written in list order as new "argument" children, so a reload
                    // keeps the same order and the same indexes that GetElement uses.
                    PatternInstanceElement SerializedElement = element.Children.AddNewElement("argument");
                    child.SaveTo(SerializedElement);
                }
            }
		

			
			InternalPath = element.InternalPath; 

			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault) 
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}


        public ArgumentsElement Clone()
        {
            ArgumentsElement cloned = new ArgumentsElement();
			// Hidden goes through the setter, so the copy treats it as explicit. Each argument is
			// cloned and then reparented to the copy by the Add handler.
			cloned.Hidden = this.Hidden; 

            foreach (var child in this.Arguments)
            {
                cloned.Arguments.Add(child.Clone());
            }

			return cloned;
        }

        IValriRexInstanceElement IValriRexInstanceElement.Clone()
        {
            return Clone();
        }

        internal object GetElement(List<string> path)
        {
            if (path.Count == 0)
                return this;

            string childName;
            int childNumber;
            // The first segment is split into a child name and an index and removed before
            // recursing, so the child sees only the rest of the path.
            ValriRexInstance.ParseChildPath(path.First(), out childName, out childNumber);
            path.RemoveAt(0);

			if (childName == "argument")
			{
				// An index out of range returns null rather than throwing; for example, index 3
				// with three arguments gives null. An unknown child name throws instead.
				if (this.Arguments != null && childNumber >= 0 && childNumber < this.Arguments.Count)
					return this.Arguments[childNumber].GetElement(path);
				else
					return null;
			}

            throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
        }

        public override string ToString()
        {
            return "Arguments";
        }

        #region Implementación IArguments

        public override IBaseCollection<Jalnora.SELDAZO.Common.CommonArgument> GetArguments()
        {
            // Each call builds a new BaseCollection over the arguments viewed as CommonArgument.
            return new BaseCollection<Jalnora.SELDAZO.Common.CommonArgument>(this.Arguments.ConvertEnumerable<CommonArgument>());
        }

        #endregion
    }
}
