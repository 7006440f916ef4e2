/*
 * Implements the abstract event contract as a settable element whose four string fields back
 * public properties, and each overridden getter returns the matching property. The constructor and
 * the public Initialize method share one reset path, so Initialize can also be called later to
 * return an element to its starting values.
 */
using GarmeLin.SELDAZO.Common.CommonElements;
using Jalnora.SELDAZO.Common.CommonElements;

namespace GarmeLin.SELDAZO.Common.Helpers.ObjectLayout
{
    public class SELDAZOEventElement : CommonEvent
    {
        private string m_Name;
        private string m_Type;
        private string m_BeginCode;
        private string m_EndCode;

        public SELDAZOEventElement()
        {
            this.Initialize();
        }

        /// <summary>
        /// Calling this after properties are set discards them, and Name goes back to null, so
        /// GetName yields null until a name is assigned.
        /// </summary>
        public void Initialize()
        {
            this.m_Name = null;
            this.m_Type = "Event";
            this.m_BeginCode = "";
            this.m_EndCode = "";
        }

        public string Name
        {
            get
            {
                return this.m_Name;
            }
            set
            {
                this.m_Name = value;
            }
        }

        public string Type
        {
            get
            {
                return this.m_Type;
            }
            set
            {
                this.m_Type = value;
            }
        }

        public string BeginCode
        {
            get
            {
                return this.m_BeginCode;
            }
            set
            {
                this.m_BeginCode = value;
            }
        }

        public string EndCode
        {
            get
            {
                return this.m_EndCode;
            }
            set
            {
                this.m_EndCode = value;
            }
        }

        public override string GetName()
        {
            return this.Name;
        }

        public override string GetEventType()
        {
            return this.Type;
        }

        public override string GetBeginCode()
        {
            return this.BeginCode;
        }

        public override string GetEndCode()
        {
            return this.EndCode;
        }

        /// <summary>
        /// Fixed at true for every instance; unlike the other getters, it has no backing field or
        /// setter.
        /// </summary>
        public override bool GetUseInWorkWith()
        {
            return true;
        }

    }
}
