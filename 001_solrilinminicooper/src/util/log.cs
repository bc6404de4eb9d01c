/*
 * Appends one line to mtl.log in the working directory, flushing and closing it each call. Write
 * errors are swallowed, but a failure to open the file propagates.
 */
using System.IO;

namespace solrilin.minicooper.util
{
	public class Log
	{
        public static void LogMessage(string s)
        {
            StreamWriter sw = File.AppendText("mtl.log");
            try
            {
                try
                {
                    sw.WriteLine(s);
                    sw.Flush();
                }
                catch { }
            }
            finally
            {
                sw.Close();
            }
        }
	}
}
