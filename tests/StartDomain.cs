using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Tests
{
    // Runs the start (genexus.exe) in this process, in an application domain of its own based in the start's folder, so
    // the parts are those the start loads (the web panel designer 006 and its UI 007 among them, which this test assembly
    // does not reference). The domain is named as the start's process (genexus.exe), so the code sees itself inside the IDE
    // and its licence checks run and refuse as in the start. The modal dialogs the start shows are answered once each by
    // the answers type named.
    public class StartDomain : MarshalByRefObject
    {
        public static readonly string HostDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/Host/bin/Debug/net48"));

        /// <summary>
        /// Runs the start with the arguments on a copy of the sample, with the objects given added at its end; returns its
        /// output and the written file.
        /// </summary>
        public static string Run(Type answers, string addedObjects, out string kb, params string[] arguments) => Run(answers, addedObjects, null, out kb, arguments);

        /// <summary>
        /// As Run; then, in the start's domain, the afterStart type's static Run() runs and its text is added to the output
        /// (its static BeforeStart(), where it has one, runs there before the start).
        /// </summary>
        public static string Run(Type answers, string addedObjects, Type afterStart, out string kb, params string[] arguments) => RunIn("genexus.exe", answers, addedObjects, afterStart, out kb, arguments);

        /// <summary>
        /// As Run, in a domain of the name given: in one not named as the IDE (as "Start"), the jobs run just behind the
        /// licence checks that refuse them in the start.
        /// </summary>
        public static string RunIn(string domainName, Type answers, string addedObjects, Type afterStart, out string kb, params string[] arguments)
        {
            kb = Path.Combine(Path.GetTempPath(), $"StartDomain_{Guid.NewGuid():N}.kb.xml");
            File.WriteAllText(kb, File.ReadAllText(Path.Combine(HostDir, "sample.kb.xml")).Replace("</KnowledgeBase>", addedObjects + "</KnowledgeBase>"));
            AppDomain domain = AppDomain.CreateDomain(domainName, null, new AppDomainSetup { ApplicationBase = HostDir });
            // Mono shares an assembly file's image, and the references resolved in it, between the domains that load it:
            // the start's domain loads this assembly from a copy of its own, so its references there (to the parts in the
            // start's folder) do not stand in for this domain's.
            var start = (StartDomain)domain.CreateInstanceFromAndUnwrap(CopyOfTests(), typeof(StartDomain).FullName);
            string output = start.RunHere(answers?.AssemblyQualifiedName, afterStart?.AssemblyQualifiedName, new[] { kb }.Concat(arguments).ToArray());
            kb = File.ReadAllText(kb);
            return output;
        }

        /// <summary>A copy of this test assembly, for a domain of the start's folder to load.</summary>
        public static string CopyOfTests()
        {
            string copy = Path.Combine(Path.GetTempPath(), $"StartDomain_{Guid.NewGuid():N}.dll");
            File.Copy(typeof(StartDomain).Assembly.Location, copy);
            return copy;
        }

        public string RunHere(string answersType, string afterStartType, string[] arguments)
        {
            Action<Form> answers = answersType == null ? (Action<Form>)(f => { }) : (Action<Form>)Delegate.CreateDelegate(typeof(Action<Form>), Type.GetType(answersType, true).GetMethod("Answer"));
            var answered = new HashSet<Form>();
            EventHandler idle = (s, e) =>
            {
                foreach (Form dialog in Application.OpenForms.OfType<Form>().Where(f => f.Visible && f.Modal && answered.Add(f)).ToList())
                    answers(dialog);
            };
            var output = new StringWriter();
            Console.SetOut(output);
            Application.Idle += idle;
            try
            {
                Type afterStart = afterStartType == null ? null : Type.GetType(afterStartType, true);
                afterStart?.GetMethod("BeforeStart")?.Invoke(null, null);
                int exitCode = AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "genexus.exe"), arguments);
                string after = (string)afterStart?.GetMethod("Run").Invoke(null, null);
                return $"{output}exit code {exitCode}\n{after}";
            }
            catch (Exception e) { return $"{output}{e}"; }
            finally { Application.Idle -= idle; }
        }
    }
}
