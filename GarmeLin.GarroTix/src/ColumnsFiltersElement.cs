/*
 * Models a row of filter columns: a container with control name, responsive sizes and theme class
 * attributes plus an ordered list of ColumnFilterElement children, each given this container as
 * parent on insertion. It is loaded from and saved to a PatternInstanceElement of type
 * ColumnsFilters, with every column stored as a child named Column. GetElement descends one path
 * step into an indexed column. Its Instance is taken from whatever parent it has, so the node must
 * be attached before Instance is read.
 */
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using System;
using System.Collections.Generic;

namespace GarmeLin.GarroTix
{
    public class ColumnsFiltersElement : CommonColumns, IGarroTixInstanceElement
    {
        #region Protected attributes
        /// <summary>
        /// Name of the pattern element this node was loaded from; it stays "&lt;Unknown&gt;" until
        /// LoadFrom runs.
        /// </summary>
        protected string m_ElementName;

        #endregion

        #region Generated members
        #region Fields

        /// <summary>
        /// Attribute fields follow the same scheme as in ColumnFilterElement: a setter clears the
        /// paired default flag, and only cleared flags are saved.
        /// </summary>
        private string m_ControlName;
        private bool m_IsControlNameDefault;
        private K2BESResponsiveSizes m_ResponsiveSizes;
        private bool m_IsResponsiveSizesDefault;
        private string  m_ThemeClass;
        private bool m_IsThemeClassDefault;
        /// <summary>
        /// Live column list whose ItemAdded handler makes each column point back here, which the
        /// column's GetUniqueName depends on.
        /// </summary>
        private BaseCollection<ColumnFilterElement> m_Columns;
        #endregion

        public ColumnsFiltersElement()
        {
            Initialize();
        }

        /// <summary>
        /// Also replaces the column list, so the ItemAdded subscription is renewed on every call,
        /// including the one made from LoadFrom.
        /// </summary>
        public void Initialize()
        {
            m_ElementName = "<Unknown>";
            m_ControlName = "";
            m_IsControlNameDefault = true;
            m_ResponsiveSizes = null;
            m_IsResponsiveSizesDefault = true;
            m_ThemeClass = "";
            m_IsThemeClassDefault = true;
            m_Columns = new BaseCollection<ColumnFilterElement>();
            m_Columns.ItemAdded += Columns_ItemAdded;
        }

        #region Instance

        /// <summary>
        /// Throws a null reference when no parent is set; the explicit interface version below
        /// returns null instead.
        /// </summary>
        public GarroTixInstance Instance => Parent.Instance;

        /// <inheritdoc />
        IK2BInstance IK2BInstanceElement.Instance => ((IK2BInstanceElement)Parent)?.Instance;

        /// <inheritdoc />
        public TData GetInstance<TData>() where TData : class
        {
            return (TData)(object)Instance;
        }

        #endregion

        #region Parent

        /// <summary>
        /// Typed as the general interface rather than a concrete owner; a ColumnFilterElement
        /// assigns itself here when this node is added among its items.
        /// </summary>
        private IGarroTixInstanceElement m_Parent;

        public IGarroTixInstanceElement Parent
        {
            get => m_Parent;

            internal set => m_Parent = value;
        }

        IGarroTixInstanceElement IGarroTixInstanceElement.Parent => Parent;

        IK2BInstanceElement IK2BInstanceElement.Parent => Parent;

        IK2BInstanceElement IK2BInstanceElement.Clone()
        {
            return Clone();
        }

        #endregion

        #region Properties

        internal string ElementName => m_ElementName;

        public string ControlName
        {
            get => m_ControlName;
            set { m_ControlName = value; m_IsControlNameDefault = false; }
        }

        public K2BESResponsiveSizes ResponsiveSizes
        {
            get => m_ResponsiveSizes;
            set { m_ResponsiveSizes = value; m_IsResponsiveSizesDefault = false; }
        }

        public string ThemeClass
        {
            get => m_ThemeClass;
            set { m_ThemeClass = value; m_IsThemeClassDefault = false; }
        }
        #endregion

        #region Children

        /// <summary>
        /// Returns the live list itself, unlike the typed views in ColumnFilterElement, so adding
        /// through it triggers parent assignment.
        /// </summary>
        public IBaseCollection<ColumnFilterElement> Columns => m_Columns;

        public ColumnFilterElement AddColumnFilter()
        {
            ColumnFilterElement newObj = new ColumnFilterElement();
            m_Columns.Add(newObj);
            return newObj;
        }

        /// <summary>
        /// Only ColumnFilterElement can enter this list, so no type check is needed.
        /// </summary>
        private void Columns_ItemAdded(object sender, CollectionItemEventArgs<ColumnFilterElement> e)
        {
            e.Data.Parent = this;
        }

        #endregion

        #endregion

        #region Serialization

        public string InternalPath { get;  internal set; }

        /// <summary>
        /// Clears state with Initialize, reads each attribute together with its default flag, then
        /// rebuilds columns from children named Column and ignores any others. Once the columns
        /// exist, the element is passed through OnLoadedFrom to the base class's
        /// LoadPropertiesFromPatternElement.
        /// </summary>
        internal void LoadFrom(PatternInstanceElement element)
        {
            InternalPath = element.InternalPath;
            if (element == null)
                throw new ArgumentNullException(nameof(element));

            if (element.Type != "ColumnsFilters")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "ColumnsFilters"));

            Initialize();
            m_ElementName = element.Name;

#pragma warning disable 612, 618
            m_ControlName = element.Attributes.GetPropertyValue<string>("ControlName");
            m_IsControlNameDefault = element.Attributes.IsPropertyDefault("ControlName");
            m_ResponsiveSizes = element.Attributes.GetPropertyValue<K2BESResponsiveSizes>("responsiveSizes");
            m_IsResponsiveSizesDefault = element.Attributes.IsPropertyDefault("responsiveSizes");
            m_ThemeClass = element.Attributes.GetPropertyValue<string>("themeClass");
            m_IsThemeClassDefault = element.Attributes.IsPropertyDefault("themeClass");
#pragma warning restore 612, 618

            foreach (PatternInstanceElement childElement in element.Children)
            {
                if(childElement.Name == "Column")
                {
                    ColumnFilterElement collEle = new ColumnFilterElement();
                    collEle.LoadFrom(childElement);
                    Columns.Add(collEle);
                }
            }


            OnLoadedFrom(element);
        }

        private void OnLoadedFrom(PatternInstanceElement element)
        {
            LoadPropertiesFromPatternElement(element);
        }

        /// <summary>
        /// Mirror of LoadFrom. The target element is emptied, explicitly set non-null attributes
        /// are written while the serializing flag is set, and each column becomes a child named
        /// Column in list order.
        /// </summary>
        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));

            if (element.Type != "ColumnsFilters")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "ColumnsFilters"));

            element.Initialize();

            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
#pragma warning disable 612, 618
            SaveAttribute(element, "ControlName", m_ControlName, m_IsControlNameDefault);
            SaveAttribute(element, "responsiveSizes", m_ResponsiveSizes, m_IsResponsiveSizesDefault);
            SaveAttribute(element, "themeClass", m_ThemeClass, m_IsThemeClassDefault);
#pragma warning restore 612, 618

            if (m_Columns != null)
            {
                foreach (ColumnFilterElement columnFilterElement in Columns)
                {
                    PatternInstanceElement collEle = element.Children.AddNewElement("Column");
                    columnFilterElement.SaveTo(collEle);
                }

            }

            InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");

        }

        /// <summary>
        /// Only null and never-set values are skipped, so a ThemeClass explicitly set to "" is
        /// still written.
        /// </summary>
        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if (!isAttDefault && attValue != null)
                element.Attributes.SilentSetPropertyValue(attName, attValue);
        }

        #endregion

        #region Other Methods

        /// <summary>
        /// The setters mark every copied attribute as non-default; columns are cloned deeply and
        /// re-parented to the clone through its Columns list.
        /// </summary>
        public ColumnsFiltersElement Clone()
        {
            ColumnsFiltersElement clone = new ColumnsFiltersElement();
            // Attributes

            clone.ControlName = ControlName;
            clone.ResponsiveSizes = ResponsiveSizes;
            clone.ThemeClass = ThemeClass;

            // Children
            foreach (ColumnFilterElement columnFilterElement in   Columns)
            {
                clone.Columns.Add(columnFilterElement.Clone());
            }

            
            return clone;
        }

        IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Consumes the first path entry from the caller's list. Only Column is recognised, an
        /// index outside 0 to Count-1 returns null, and any other name throws; with three columns,
        /// index 3 returns null.
        /// </summary>
        internal object GetElement(List<string> path)
        {
            if (path.Count == 0)
                return this;

            int iter;
            string child;

            GarroTixInstance.ParseChildPath(path[0], out child, out iter);
            path.RemoveAt(0);

#pragma warning disable 219

            if (child == "Column")
            {
                if (Columns != null && iter >= 0 && iter < Columns.Count)
                    return Columns[iter].GetElement(path);
                return null;
            }

#pragma warning restore 219

            throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", child, GetType()));
        }

        #endregion

        public override string ToString()
        {
            return "Columns";
        }

        public override string GetControlName()
        {
            return ControlName;
        }

        public override string GetThemeClass()
        {
            return ThemeClass;
        }

        public override LanviRaResponsiveSizes GetLanviRaResponsiveSizes()
        {
            return ResponsiveSizes;
        }

        /// <summary>
        /// Wraps the live columns in a new collection typed as the common base.
        /// </summary>
        public override IBaseCollection<CommonColumn> GetColumns()
        {
            return new BaseCollection<CommonColumn>(Columns.ConvertEnumerable<CommonColumn>());
        }

        #region IItems Members

        /// <summary>
        /// Children here are only the columns, in list order, copied into a new collection on each
        /// access.
        /// </summary>
        public override IBaseCollection<IK2BInstanceElement> IItems
        {
            get
            {
                return new BaseCollection<IK2BInstanceElement>(Columns.ConvertEnumerable<IK2BInstanceElement>());
            }
        }
        #endregion
    }
}
