// Stand-in for Rhino (the CAD program) and its RhinoCommon SDK, so that HydRhino builds and runs
// where Rhino is absent. It holds only the members that HydRhino calls, plus the host's part:
// loading a plug-in and running command macros. It does no geometry and runs no Python.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Rhino.Commands;

namespace Rhino
{
    public class RhinoDoc { }

    public static class RhinoApp
    {
        public static event EventHandler Idle;
        private static UI.ToolbarFileCollection araccubuklari;
        internal static readonly List<Command> Komutlar = new List<Command>();

        /// <summary>Açık araç çubuğu dosyaları; liste uygulama verisinde saklanır.</summary>
        public static UI.ToolbarFileCollection ToolbarFiles
        {
            get { return araccubuklari ?? (araccubuklari = new UI.ToolbarFileCollection(Ayarlar.Yol("araccubuklari.txt"))); }
        }

        /// <summary>
        /// Writes to standard output, whereas Rhino writes to its command-line window.
        /// </summary>
        public static void WriteLine(string message) { Console.WriteLine(message); }
        public static void WriteLine(string format, object arg0) { Console.WriteLine(format, arg0); }
        public static void WriteLine(string format, object arg0, object arg1) { Console.WriteLine(format, arg0, arg1); }

        internal static void BostaTetikle()
        {
            EventHandler h = Idle;
            if (h != null) h(null, EventArgs.Empty);
        }

        /// <summary>Tek bir komut makrosu çalıştırır: "_-Ad argüman".</summary>
        public static bool RunScript(string script, bool echo)
        {
            if (echo) Console.WriteLine("Command: " + script);
            string s = script.Trim().TrimStart('_', '-', '!', ' ');
            int bosluk = s.IndexOf(' ');
            string ad = bosluk < 0 ? s : s.Substring(0, bosluk);
            string arguman = bosluk < 0 ? "" : s.Substring(bosluk + 1).Trim().Trim('"');
            // Only a command name and one argument are read, and only ShowToolBar, RunPythonScript
            // and the loaded plug-in's commands are known, whereas Rhino runs whole macros with
            // all its commands; ShowToolBar here only prints.
            if (ad.Equals("ShowToolBar", StringComparison.OrdinalIgnoreCase))
            {
                Console.WriteLine("Toolbar shown: " + arguman);
                return true;
            }
            if (ad.Equals("RunPythonScript", StringComparison.OrdinalIgnoreCase))
            {
                // Runs nothing and only reports whether the file exists, while Rhino runs the
                // script.
                Console.WriteLine("This Rhino stand-in runs no Python: " + arguman);
                return File.Exists(arguman);
            }
            Command komut = Komutlar.FirstOrDefault(k => k.EnglishName.Equals(ad, StringComparison.OrdinalIgnoreCase));
            if (komut == null)
            {
                Console.WriteLine("Unknown command: " + ad);
                return false;
            }
            return komut.RunCommand(new RhinoDoc(), RunMode.Interactive) == Result.Success;
        }
    }

    /// <summary>Anahtar=değer satırlarından oluşan küçük bir dosyada kalıcı ayarlar.</summary>
    public class PersistentSettings
    {
        private readonly string yol;
        private readonly Dictionary<string, string> degerler = new Dictionary<string, string>();

        internal PersistentSettings(string yol)
        {
            this.yol = yol;
            if (File.Exists(yol))
                foreach (string satir in File.ReadAllLines(yol))
                {
                    int i = satir.IndexOf('=');
                    if (i > 0) degerler[satir.Substring(0, i)] = satir.Substring(i + 1);
                }
        }

        public string GetString(string key, string defaultValue)
        {
            string deger;
            return degerler.TryGetValue(key, out deger) ? deger : defaultValue;
        }

        public void SetString(string key, string value)
        {
            degerler[key] = value;
            File.WriteAllLines(yol, degerler.Select(p => p.Key + "=" + p.Value));
        }
    }

    internal static class Ayarlar
    {
        /// <summary>Kullanıcının uygulama verisi altındaki Rhino klasöründe bir dosya yolu.</summary>
        internal static string Yol(string dosya)
        {
            string klasor = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Rhino");
            Directory.CreateDirectory(klasor);
            return Path.Combine(klasor, dosya);
        }
    }
}

namespace Rhino.ApplicationSettings
{
    public static class AppearanceSettings
    {
        /// <summary>
        /// Always 1033 here, whatever the user has chosen, while Rhino reports its current
        /// interface language.
        /// </summary>
        public static int LanguageIdentifier { get { return 1033; } }
    }
}

namespace Rhino.PlugIns
{
    public enum PlugInLoadTime { Disabled, AtStartup, WhenNeeded }

    public enum LoadReturnCode { Success, ErrorShowDialog, ErrorNoDialog }

    public abstract class PlugIn
    {
        private PersistentSettings ayarlar;

        public PersistentSettings Settings
        {
            get { return ayarlar ?? (ayarlar = new PersistentSettings(Ayarlar.Yol(GetType().Assembly.GetName().Name + ".ayarlar"))); }
        }

        public virtual PlugInLoadTime LoadTime { get { return PlugInLoadTime.WhenNeeded; } }

        protected internal virtual LoadReturnCode OnLoad(ref string errorMessage) { return LoadReturnCode.Success; }

        /// <summary>
        /// The host's part: loads the assembly (or takes it when already loaded), creates its
        /// plug-in and one instance of each command, and calls OnLoad.
        /// </summary>
        public static bool LoadPlugIn(string path)
        {
            string tamYol = Path.GetFullPath(path);
            string ad = AssemblyName.GetAssemblyName(tamYol).FullName;
            Assembly derleme = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.FullName == ad)
                ?? Assembly.LoadFrom(tamYol);
            PlugIn eklenti = null;
            foreach (Type tur in derleme.GetExportedTypes().Where(t => !t.IsAbstract))
            {
                if (typeof(PlugIn).IsAssignableFrom(tur)) eklenti = (PlugIn)Activator.CreateInstance(tur);
                else if (typeof(Command).IsAssignableFrom(tur)) RhinoApp.Komutlar.Add((Command)Activator.CreateInstance(tur));
            }
            string hata = "no PlugIn class";
            bool tamam = eklenti != null && eklenti.OnLoad(ref hata) == LoadReturnCode.Success;
            Console.WriteLine(tamam ? "Plug-in loaded: {0}" : "Plug-in failed to load: {0}: " + hata, tamYol);
            return tamam;
        }
    }
}

namespace Rhino.Commands
{
    public enum Result { Success, Cancel, Nothing, Failure }

    public enum RunMode { Interactive, Scripted }

    [Flags]
    public enum Style { None = 0, Hidden = 1, ScriptRunner = 2 }

    [AttributeUsage(AttributeTargets.Class)]
    public class CommandStyleAttribute : Attribute
    {
        /// <summary>
        /// The styles are dropped here; Rhino keeps them on the attribute.
        /// </summary>
        public CommandStyleAttribute(Style styles) { }
    }

    public abstract class Command
    {
        public abstract string EnglishName { get; }
        protected internal abstract Result RunCommand(RhinoDoc doc, RunMode mode);
    }
}

namespace Rhino.UI
{
    public class ToolbarFileCollection : IEnumerable<ToolbarFile>
    {
        private readonly string listeYolu;
        private readonly List<ToolbarFile> dosyalar = new List<ToolbarFile>();

        internal ToolbarFileCollection(string listeYolu)
        {
            this.listeYolu = listeYolu;
            if (File.Exists(listeYolu))
                foreach (string yol in File.ReadAllLines(listeYolu).Where(File.Exists))
                    dosyalar.Add(new ToolbarFile(this, yol));
        }

        public ToolbarFile FindByName(string name, bool ignoreCase)
        {
            return dosyalar.FirstOrDefault(d => string.Equals(d.Name, name,
                ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
        }

        /// <summary>Dosya yoksa null döner.</summary>
        public ToolbarFile Open(string path)
        {
            if (!File.Exists(path)) return null;
            var dosya = new ToolbarFile(this, Path.GetFullPath(path));
            dosyalar.Add(dosya);
            Kaydet();
            return dosya;
        }

        internal void Kapat(ToolbarFile dosya)
        {
            dosyalar.Remove(dosya);
            Kaydet();
        }

        private void Kaydet() { File.WriteAllLines(listeYolu, dosyalar.Select(d => d.Path)); }

        public IEnumerator<ToolbarFile> GetEnumerator() { return dosyalar.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ToolbarFile
    {
        private readonly ToolbarFileCollection sahip;

        internal ToolbarFile(ToolbarFileCollection sahip, string path)
        {
            this.sahip = sahip;
            Path = path;
        }

        public string Path { get; private set; }
        public string Name { get { return System.IO.Path.GetFileNameWithoutExtension(Path); } }

        public bool Close(bool prompt)
        {
            // The prompt argument is ignored and closing always succeeds, whereas Rhino may ask to
            // save changes when prompt is true.
            sahip.Kapat(this);
            return true;
        }
    }
}
