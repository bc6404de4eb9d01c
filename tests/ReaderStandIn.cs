using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace MobileTrakLite.Tests
{
    /// <summary>
    /// Runs stubs/reader.py on a free port of 127.0.0.1 with a tag file of its own.
    /// </summary>
    public class ReaderStandIn : IDisposable
    {
        public readonly int Port;
        public readonly string TagFile;
        private Process _process;
        private System.Collections.Generic.List<string> _commands = new System.Collections.Generic.List<string>();

        public ReaderStandIn(params string[] lines)
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            Port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            TagFile = Path.GetTempFileName();
            hear(lines);
            string script = Path.Combine(Path.GetDirectoryName(typeof(ReaderStandIn).Assembly.Location), "..", "..", "..", "..", "stubs", "reader.py");
            ProcessStartInfo psi = new ProcessStartInfo("python3", "\"" + script + "\" " + Port + " \"" + TagFile + "\"");
            psi.UseShellExecute = false;
            psi.RedirectStandardError = true;
            _process = Process.Start(psi);
            // The stand-in says it listens on its first line.
            _process.StandardError.ReadLine();
            new Thread(() => {
                string line;
                while ((line = _process.StandardError.ReadLine()) != null)
                    lock (_commands)
                        _commands.Add(line.Substring("reader: ".Length));
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Replaces what the reader hears; it reads the file anew every second.
        /// </summary>
        public void hear(params string[] lines)
        {
            File.WriteAllLines(TagFile, lines);
        }

        /// <summary>
        /// True once the reader has received this command.
        /// </summary>
        public bool received(string command)
        {
            lock (_commands)
                return _commands.Contains(command);
        }

        public void Dispose()
        {
            _process.Kill();
            _process.WaitForExit();
            File.Delete(TagFile);
        }
    }
}
