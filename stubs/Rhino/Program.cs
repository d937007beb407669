// Stand-in for the Rhino program: loads one plug-in, runs a Windows Forms message loop, raises
// RhinoApp.Idle when the loop is idle, and runs the commands typed on standard input, one a line,
// on the UI thread. It exits at the end of input.
using System;
using System.Threading;
using System.Windows.Forms;
using Rhino.PlugIns;

namespace Rhino
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: mono RhinoCommon.exe <plug-in .rhp>");
                return 2;
            }
            var arayuz = new WindowsFormsSynchronizationContext();
            Application.Idle += delegate { RhinoApp.BostaTetikle(); };
            if (!PlugIn.LoadPlugIn(args[0]))
                return 1;
            new Thread(() =>
            {
                string satir;
                while ((satir = Console.ReadLine()) != null)
                {
                    string komut = satir.Trim();
                    if (komut != "")
                        arayuz.Send(_ => RhinoApp.RunScript(komut, true), null);
                }
                arayuz.Post(_ => Application.Exit(), null);
            }) { IsBackground = true }.Start();
            Application.Run();
            return 0;
        }
    }
}
