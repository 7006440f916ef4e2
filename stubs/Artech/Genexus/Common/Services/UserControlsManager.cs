// Stand-in for the host IDE SDK: the user controls known to the IDE.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Services
{
    public class UserControlsManager
    {
        private readonly List<ControlDefinition> m_definitions = new List<ControlDefinition>();

        public void Register(ControlDefinition definition) => m_definitions.Add(definition);

        public ControlDefinition GetDefinition(KBModel model, string name) => m_definitions.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));

        public ControlDefinition GetControlInfoById(KBModel model, int id) => m_definitions.FirstOrDefault(d => d.ControlInfoId == id);
    }
}
