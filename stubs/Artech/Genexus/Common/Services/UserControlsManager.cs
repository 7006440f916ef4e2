// Stand-in for the host IDE SDK: the user controls known to the IDE: those registered with it and the user control
// objects of the model (such a control's id is its object's id).
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;

namespace Artech.Genexus.Common.Services
{
    public class UserControlsManager
    {
        private readonly List<ControlDefinition> m_definitions = new List<ControlDefinition>();

        public void Register(ControlDefinition definition) => m_definitions.Add(definition);

        public ControlDefinition GetDefinition(KBModel model, string name) => m_definitions.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase)) ?? Of(UserControl.Get(model, name));

        public ControlDefinition GetControlInfoById(KBModel model, int id) => m_definitions.FirstOrDefault(d => d.ControlInfoId == id) ?? Of(UserControl.Get(model, id));

        private static ControlDefinition Of(UserControl control) => control == null ? null : new ControlDefinition(control.QualifiedNameString, control.Id, null);
    }
}
