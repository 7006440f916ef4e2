// The UI side of the designer's command interfaces (icon names, IsAvailableForNode); their callers are the command
// classes and UI entry points of the generators' UI parts, and the two managers of this namespace.
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.Commands
{
	public interface IBaseDesignerNodeCommand
	{
		string Image { get; }
		string Text { get; }
		string Category { get; }
		void Exec(BaseDesignerNode node, CommandData cmdData);
		bool IsAvailableForNode(BaseDesignerNode node);
	}

	public interface IGenerateFromKBObjectImplementation
	{
		Guid ObjectFromType { get; }
		string Name { get; }
		string Image { get; }
		void Execute(KBObject obj);
	}
}
