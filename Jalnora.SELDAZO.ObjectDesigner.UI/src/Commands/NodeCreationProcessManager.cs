using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.Commands
{
	/// <summary>
	/// Custom creation processes of designer nodes, one per generator id and node name; a second
	/// registration for the same pair replaces the first.
	/// </summary>
	public static class NodeCreationProcessManager
	{
		private static readonly Dictionary<(Guid, string), ICustomNodeCreationProcess> m_Processes = new Dictionary<(Guid, string), ICustomNodeCreationProcess>();

		public static void AddCreationProcesManager(Guid generatorId, string nodeName, ICustomNodeCreationProcess creationProcess)
		{
			m_Processes[(generatorId, nodeName)] = creationProcess;
		}
	}
}
