/*
 * Prepares one shared test environment: a new temp folder holding app data and the update server,
 * with the plug-in loaded once as the host program does. Helpers capture console output, run
 * commands, wait for a condition, find a free port and reach the account window's controls.
 * Everything is set up in the static constructor, before any test touches the plug-in.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Rhino;
using Rhino.PlugIns;
using Xunit;

// Modüller statik: testler tek koleksiyonda, sırayla çalışır.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HydRhino.Tests
{
    /// <summary>
    /// Eklentiyi Rhino yerine geçen programın yaptığı gibi bir kez yükler ve ilk boşta anını
    /// çalıştırır; uygulama verisi ve sunucu adresi geçici bir klasöre yönlenir.
    /// </summary>
    internal static class Ortam
    {
        /// <summary>
        /// A new GUID per run keeps files from earlier runs out.
        /// </summary>
        public static readonly string Veri = Directory.CreateDirectory(
            Path.Combine(Path.GetTempPath(), "hydrhino-test-" + Guid.NewGuid().ToString("N"))).FullName;
        public static readonly string Sunucu = Path.Combine(Veri, "sunucu");
        public static readonly bool Yuklendi;
        public static readonly string IlkCikti;

        static Ortam()
        {
            // Set before anything reads ApplicationData, so app data lands under Veri/ayar on
            // Mono, which takes that folder from XDG_CONFIG_HOME.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Veri, "ayar"));
            // The server is the sunucu folder as a file URI with a trailing slash, so relative
            // paths like guncelleme/hydrhino.json resolve inside it.
            Environment.SetEnvironmentVariable("PRILAVAN_SUNUCU", new Uri(Sunucu + "/").AbsoluteUri);
            PrilaVan.Dil.Ayarla("tr");
            // The test's own reference loads the plug-in assembly first, so that the host takes
            // the same copy instead of loading a second one.
            string rhp = Path.Combine(HydRhinoPlugIn.Klasor, "HydRhino.rhp");
            bool yuklendi = false;
            IlkCikti = Cikti(() =>
            {
                yuklendi = PlugIn.LoadPlugIn(rhp);
                // No message loop runs here, so one idle tick is raised by hand; the wait lets the
                // update check finish so that IlkCikti holds its output.
                RhinoApp.BostaTetikle();
                Bekle(() => PrilaVan.Guncelleme.Sonuc != "");
            });
            Yuklendi = yuklendi;
        }

        public static string AppData(params string[] parcalar)
        {
            return Path.Combine(new[] { Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) }.Concat(parcalar).ToArray());
        }

        /// <summary>Eylemin komut satırına yazdıklarını döner.</summary>
        public static string Cikti(Action eylem)
        {
            // Console.Out is restored even when the action throws, so a failed assert leaves no
            // output captured.
            TextWriter onceki = Console.Out;
            var yazici = new StringWriter();
            Console.SetOut(yazici);
            try { eylem(); }
            finally { Console.SetOut(onceki); }
            return yazici.ToString();
        }

        public static string Komut(string ad, bool basarili)
        {
            // Echo is off so that only the command's own output is captured, and its success must
            // match basarili.
            return Cikti(() => Assert.Equal(basarili, RhinoApp.RunScript(ad, false)));
        }

        public static void Bekle(Func<bool> kosul)
        {
            var sure = Stopwatch.StartNew();
            // Polls every 50 ms for up to 20 seconds and returns quietly on timeout, leaving the
            // caller's next assert to fail.
            while (!kosul() && sure.Elapsed.TotalSeconds < 20)
                Thread.Sleep(50);
        }

        public static int BosPort()
        {
            // Port 0 lets the system pick a free port; it is released at once, so it stays free
            // only until something else takes it.
            var dinleyici = new TcpListener(IPAddress.Loopback, 0);
            dinleyici.Start();
            int port = ((IPEndPoint)dinleyici.LocalEndpoint).Port;
            dinleyici.Stop();
            return port;
        }

        public static PrilaVan.HesapPenceresi Pencere()
        {
            // Single throws unless exactly one account window is open.
            return Application.OpenForms.OfType<PrilaVan.HesapPenceresi>().Single();
        }

        public static IEnumerable<Control> Denetimler(Control ust)
        {
            // Depth-first with each parent before its children, so controls come in the order they
            // were added.
            return ust.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Denetimler(c)));
        }

        public static void Tikla(Control pencere, string metin)
        {
            // First throws when no button has exactly this text.
            Denetimler(pencere).OfType<Button>().First(b => b.Text == metin).PerformClick();
        }
    }
}
