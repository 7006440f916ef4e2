/*
 * Times a unit of work and writes the elapsed seconds to the output, but only when
 * CommandManager.MeasureTime is set. Each constructor records an object name and a method label,
 * then starts the stopwatch; the caller later calls End, which stops it and prints "name : method
 * : seconds". When measuring is off at construction, no stopwatch exists and End does nothing.
 */
namespace Jalnora.SELDAZO.Common
{
	using System.Diagnostics;
	using Artech.Architecture.Common.Objects;
	using Artech.Packages.Patterns.Objects;
	using Artech.Packages.Patterns.Engine;
	using Artech.Udm.Framework;
	using Artech.Architecture.Common.Services;
	using Artech.FrameworkDE.Commands;

	public class PerformanceHelper
	{
		private readonly Stopwatch _stopWatch;
		private readonly string _objectName;
		private readonly string _method;

		public PerformanceHelper(KBObject objectToGenerate, KBObjectPart partToGenerate)
		{
			if (CommandManager.MeasureTime)
			{
				this._stopWatch = new Stopwatch();
				this._objectName = objectToGenerate.Name;
				this._method = partToGenerate.GetFullName();
				this._stopWatch.Start();
			}
			else
				this._stopWatch = null;
		}

		public PerformanceHelper(string name, string method)
		{
			if (CommandManager.MeasureTime)
			{
				this._stopWatch = new Stopwatch();
				this._objectName = name;
				this._method = method;
				this._stopWatch.Start();
			}
			else
				this._stopWatch = null;
		}

		public PerformanceHelper(InstanceObject instanceObject, string method)
		{
			if (CommandManager.MeasureTime)
			{
				this._stopWatch = new Stopwatch();
				// Prefers the element's name and falls back to the instance name when the element
				// or its name is null.
				if (instanceObject.Element != null && instanceObject.Element.Name != null)
					this._objectName = instanceObject.Element.Name;
				else
					this._objectName = instanceObject.Name;
				this._method = method;
				this._stopWatch.Start();
			}
			else
				this._stopWatch = null;
		}

		public PerformanceHelper(KBObject objectToGenerate, string method)
		{
			if (CommandManager.MeasureTime)
			{
				this._stopWatch = new Stopwatch();
				this._objectName = objectToGenerate.Name;
				this._method = method;
				this._stopWatch.Start();
			}
			else
				this._stopWatch = null;
		}

		public PerformanceHelper(PatternInstance instance, string method)
		{
			if (CommandManager.MeasureTime)
			{
				this._stopWatch = new Stopwatch();
				this._objectName = instance.Name;
				this._method = method;
				this._stopWatch.Start();
			}
			else
				this._stopWatch = null;
		}

		public void End()
		{
			// Checks both the flag and the stopwatch, since the flag may have been turned on after
			// construction, leaving no stopwatch to stop.
			if (CommandManager.MeasureTime && this._stopWatch != null)
			{
				this._stopWatch.Stop();
				CommonServices.Output.AddLine(string.Format("{0} : {1} : {2}", this._objectName, this._method, this._stopWatch.Elapsed.TotalSeconds.ToString()));
			}
		}
	}
}
