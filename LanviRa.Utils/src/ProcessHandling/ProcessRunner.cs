/*
 * Runs an external program without a window and forwards each line of its standard output and
 * error to the SELDAZOOutput window named by OutputId, which Run selects and clears before
 * starting. Callers set OutputId and subscribe to Finished before calling Run. Afterwards they may
 * poll IsRunning or Success, or call Cancel. All three use the process object, which exists only
 * once Run has been called.
 */
using System.Diagnostics;

namespace LanviRa.Utils.ProcessHandling
{
    public class ProcessRunner
    {
        private Process Process;

        public string FileName { get; set; }
        public string Arguments { get; set; }
        public string OutputId { get; set; }
        public bool IsRunning
        {
            get { return !Process.HasExited; }
        }
        public bool Success
        {
            // False while the program still runs and for any nonzero exit code.
            get { return Process.HasExited && Process.ExitCode == 0; }
        }
        public bool Cancelled { get; set; }

        public event System.EventHandler Finished;

        public ProcessRunner(string fileName, string arguments)
        {
            FileName = fileName;
            Arguments = arguments;
            Cancelled = false;
        }

        public bool Run()
        {
            Process = new Process();
            Process.StartInfo.FileName = FileName;
            Process.StartInfo.Arguments = Arguments;

            Process.StartInfo.CreateNoWindow = true;
            Process.StartInfo.UseShellExecute = false;
            Process.StartInfo.RedirectStandardOutput = true;
            Process.StartInfo.RedirectStandardError = true;
            Process.StartInfo.RedirectStandardInput = true;

            Process.OutputDataReceived += new DataReceivedEventHandler(DataReceived);
            Process.ErrorDataReceived += new DataReceivedEventHandler(DataReceived);
            Process.EnableRaisingEvents = true;
            // Copies the Finished delegate as it is now, so handlers added after Run are not
            // called on exit.
            Process.Exited += Finished;
            
            SELDAZOOutput.CurrentWindow = OutputId;
            SELDAZOOutput.Clear(OutputId);

            bool started;
            // A missing program throws Win32Exception, which is turned into a false result instead
            // of propagating.
            try { started = Process.Start(); }
            catch (System.ComponentModel.Win32Exception) { started = false; } // the program is not found
            if (started)
            {
                // Asynchronous reading must begin only after a successful Start, and is needed for
                // DataReceived to fire at all.
                Process.BeginOutputReadLine();
                Process.BeginErrorReadLine();
                return true;
            }
            return false;
        }

        // The handler is also asynchronous. This means that we cannot say whether all comments have been received or not.
        private void DataReceived(object sender, DataReceivedEventArgs e)
        {
            // A null Data marks the end of that stream and is not forwarded as a message.
            if (e.Data == null) return;
            SELDAZOOutput.Message(e.Data, OutputId);
        }

        public void Cancel()
        {
            Cancelled = true;
            // Cancelled is set before Kill, so it is true even if Kill throws.
            Process.Kill();
        }
    }
}
