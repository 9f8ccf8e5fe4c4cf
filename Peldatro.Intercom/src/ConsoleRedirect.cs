/*
 * Redirects Console output into a file writer and back, writing a timestamped line at each switch.
 * The original writer is captured only when no file writer is open, so repeated ToFile calls close
 * the previous file and still restore the first writer. ToStdout must follow a ToFile call, since
 * it closes the current file writer.
 */
using System;

namespace Peldatro.Intercom {
    public class ConsoleRedirect {
        static System.IO.TextWriter _stdout;
        static FileStreamWriter _writer;

        public static void ToFile(string filePath) {
            if (_writer == null) {
                _stdout = Console.Out;
            }
            if (_writer != null) {
                _writer.Close();
                _writer = null;
            }
            _writer = new FileStreamWriter(filePath);
            Console.SetOut(_writer);
            Console.WriteLine(string.Format("Поток стандартного вывода Peldatro.Intercom перенаправлен в этот файл ({0}) >>>", DateTime.Now.ToString()));
        }

        public static void ToStdout() {
            Console.WriteLine(string.Format("<<< Поток стандартного вывода Peldatro.Intercom перенаправлен обратно в stdout ({0})", DateTime.Now.ToString()));
            
            _writer.Close();
            _writer = null;
            Console.SetOut(_stdout);
        }
    }
}
