/*
 * Times a named operation and writes elapsed seconds to SELDAZOOutput, but only while the IDE's
 * ShouldMeasureCommandTime flag is on. The constructor starts a stopwatch, and each Step call
 * reports the time since the previous step (or since the start) and moves the step mark forward.
 * End stops the clock, emits a closing step if any step was auto-numbered, then reports the total.
 * The other constructors only derive the reported name from a KB object, part, pattern instance or
 * instance object.
 */
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using System;
using System.Diagnostics;
using LanviRa.Utils.Services;

namespace LanviRa.Utils.Helpers
{
    public class PerformanceHelper
    {
        private readonly Stopwatch _stopWatch;
        private TimeSpan _step;
        private readonly string _objectName;
        private readonly string _method;
        /// <summary>
        /// Each read advances the counter, so it must be read once per step: null becomes "1", then
        /// "2", "3" and so on.
        /// </summary>
        private string StepName
        {
            get
            {
                if (m_stepName == null)
                {
                    m_stepName = "1";
                }
                else
                {
                    m_stepName = (int.Parse(m_stepName) + 1).ToString();
                }
                return m_stepName;
            }
        }

        private string m_stepName;

        public PerformanceHelper(string name, string method)
        {
            _objectName = name;
            _method = method;
            // Stays null when measuring is off at construction, which keeps Step and End silent
            // even if the flag is switched on later.
            _stopWatch = null;
            if (CommonServices.IDEUIService.ShouldMeasureCommandTime)
            {
                _stopWatch = new Stopwatch();
                _stopWatch.Start();
                _step = TimeSpan.Zero;
            }
        }

        public PerformanceHelper(KBObject objectToGenerate, KBObjectPart partToGenerate) :
            this(objectToGenerate.QualifiedNameString, partToGenerate.GetFullName())
        {

        }
        public PerformanceHelper(InstanceObject instanceObject, string method) :
            this(instanceObject?.Element?.Name ?? instanceObject.Name, method) //Need the ?? operator as multiple objects here are Null by design
        {

        }
        public PerformanceHelper(KBObject objectToGenerate, string method) :
            this(objectToGenerate.QualifiedNameString, method)
        {

        }
        public PerformanceHelper(PatternInstance instance, string method) :
            this(instance.QualifiedNameString, method)
        {

        }

        public void End()
        {
            if (CommonServices.IDEUIService.ShouldMeasureCommandTime && _stopWatch != null)
            {
                _stopWatch.Stop();
                // A closing step line is printed only if Step was earlier called without a name,
                // covering the time since the last mark.
                if (m_stepName != null)
                {
                    Step();
                }
                SELDAZOOutput.Message(string.Format("{0}-{1}: {2,12:N7}", _objectName, _method, _stopWatch.Elapsed.TotalSeconds));
            }
        }

        public void Step(string stepName = null)
        {
            if (CommonServices.IDEUIService.ShouldMeasureCommandTime && _stopWatch != null)
            {
                var total = _stopWatch.Elapsed;
                // e.g. a previous mark at 0.5 s and 1.2 s elapsed report a 0.7 s step.
                var span = total - _step;
                SELDAZOOutput.Message(string.Format("{0}-{1}: {2,12:N7} - {3}", _objectName, _method, span.TotalSeconds, stepName ?? StepName));
                _step = total;
            }
        }
    }
}
