/*
 * Holds the settings of one EntitySummary pattern instance element under a transaction element: a
 * summary web panel, kept as a reference that is resolved lazily against the instance's model, and
 * a flag that records whether the panel is still at its default. LoadFrom reads the reference and
 * the flag from a PatternInstanceElement of type "EntitySummary". SaveTo writes the reference back
 * only when it was set explicitly and is non-null. Parent must be set before SummaryPanel is read
 * while only a reference is held, because resolving goes through Parent's Instance. A static
 * helper also builds parm rule text that lists a transaction's primary key attributes as inputs.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using Artech.Common.Properties;

namespace GarmeLin.GarroTix
{
    public class EntitySummaryElement : IGarroTixInstanceElement, IK2BInstanceElement
    {
        protected string m_ElementName;
        private WebPanel m_SummaryPanel;
        private KBObjectReference m_SummaryPanelReference;
        /// <summary>
        /// True until a panel is assigned through SummaryPanel's setter; while true, SaveTo writes
        /// no panel reference.
        /// </summary>
        private bool m_IsSummaryPanelDefault;
        private TransactionElement m_Parent;
        private string m_InternalPath;
        public EntitySummaryElement()
        {
            Initialize();
        }
        public void Initialize()
        {
            // Placeholder name until LoadFrom copies the element's name.
            m_ElementName = "<Unknown>";
            m_SummaryPanel = null;
            m_SummaryPanelReference = null;
            m_IsSummaryPanelDefault = true;
        }
        public GarroTixInstance Instance
        {
            // Unlike the IK2BInstanceElement version below, this does not check for a null Parent.
            get { return ((IGarroTixInstanceElement)Parent).Instance; }
        }
        IK2BInstance IK2BInstanceElement.Instance
        {
            get { return Parent != null ? ((IK2BInstanceElement)Parent).Instance : null; }
        }
        public TData GetInstance<TData>()
            where TData : class
        {
            // Casting through object lets any reference type compile; a non-null instance that is
            // not a TData throws InvalidCastException.
            return (TData)(object)Instance;
        }
        public TransactionElement Parent
        {
            get { return m_Parent; }
            internal set { m_Parent = value; }
        }
        IGarroTixInstanceElement IGarroTixInstanceElement.Parent { get { return Parent; } }
        IK2BInstanceElement IK2BInstanceElement.Parent { get { return Parent; } }

        IK2BInstanceElement IK2BInstanceElement.Clone()
        {
            return Clone();
        }

        internal string ElementName
        {
            get { return m_ElementName; }
        }

        public WebPanel SummaryPanel
        {
            get
            {
                // Resolves the stored reference once against the instance's model and caches the
                // panel, so later reads return the cached object.
                if (m_SummaryPanel == null && m_SummaryPanelReference != null)
                    m_SummaryPanel = (WebPanel)m_SummaryPanelReference.GetKBObject(Instance.Model);
                return m_SummaryPanel;
            }
            set
            {
                m_SummaryPanel = value;
                // Any assignment, null included, marks the panel as non-default; assigning null
                // drops the reference, so SaveTo then writes nothing.
                m_SummaryPanelReference = m_SummaryPanel != null ? new KBObjectReference(m_SummaryPanel) : null;
                m_IsSummaryPanelDefault = false;
            }
        }

        public string SummaryPanelName
        {
            get
            {
                if (SummaryPanel != null)
                    return SummaryPanel.Name;
                return null;
            }
        }

        public string InternalPath
        {
            get { return m_InternalPath; }
            internal set { m_InternalPath = value; }
        }
        internal void LoadFrom(PatternInstanceElement element)
        {
            InternalPath = element.InternalPath;
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Type != "EntitySummary")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "EntitySummary"));

            // Clears the cached panel, so the next SummaryPanel read resolves the newly loaded
            // reference; m_InternalPath is not touched by Initialize.
            Initialize();

            m_ElementName = element.Name;
            m_SummaryPanelReference = element.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference");
            // The default flag is read from "summaryPanel", while the value comes from
            // "summaryPanelReference".
            m_IsSummaryPanelDefault = element.Attributes.IsPropertyDefault("summaryPanel");   
        }

        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Type != "EntitySummary")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "EntitySummary"));

            element.Initialize();

            // Temporarily skip validation of the attributes being set.
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);  

            SaveAttribute(element, "summaryPanelReference", m_SummaryPanelReference, m_IsSummaryPanelDefault);

            InternalPath = element.InternalPath;        

            // Restore default validation
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            // Only explicitly set, non-null values are written; a panel loaded with its default
            // flag true is never written back.
            if (isAttDefault == false && attValue != null)
                element.Attributes.SilentSetPropertyValue(attName, attValue);
        }

        public EntitySummaryElement Clone()
        {
            // Only the panel is copied, and because it goes through the setter, the clone's
            // default flag is false even when the source's is true. Its Parent, name and internal
            // path stay unset, and reading this.SummaryPanel may resolve the reference through
            // Parent.
            return new EntitySummaryElement
            {
                SummaryPanel = this.SummaryPanel,
            };
        }

        IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
        {
            return Clone();
        }

        internal object GetElement(List<string> path)
        {
            // An empty path addresses this element itself; it has no children, so any non-empty
            // path throws with the first segment in the message.
            if (path.Count == 0)
                return this;
            string childType = path[0];           
            throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childType, GetType()));
        }

        public override string ToString()
        {
            return "Entity Summary";
        }

        public static string CreateSummaryPanelParmRule(Transaction trn)
        {
            System.Text.StringBuilder strBuild = new System.Text.StringBuilder();
            strBuild.Append("parm(");
            // For a primary key of CustomerId and BranchId, this yields
            // "parm(In:CustomerId,In:BranchId);".
            strBuild.Append(string.Join(",", trn.Structure.Root.PrimaryKey.ConvertAll(trnAtt => "In:" + trnAtt.Name)));
            strBuild.Append(");");
            return strBuild.ToString();
        }
    }    
}
