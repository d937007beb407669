/*
 * Plugin entry point, loaded at startup: OnLoad clears old files in the plugin folder through the
 * update module and defers toolbar setup and the account check to Rhino's first idle event.
 */
using System;
using System.IO;
using Rhino;
using Rhino.PlugIns;

namespace HydRhino
{
    public class HydRhinoPlugIn : PlugIn
    {
        public static HydRhinoPlugIn Instance { get; private set; }

        public HydRhinoPlugIn()
        {
            Instance = this;
        }

        public override PlugInLoadTime LoadTime { get { return PlugInLoadTime.AtStartup; } }

        /// <summary>Eklenti dosyasının bulunduğu klasör.</summary>
        public static string Klasor
        {
            get { return Path.GetDirectoryName(typeof(HydRhinoPlugIn).Assembly.Location); }
        }

        protected override LoadReturnCode OnLoad(ref string errorMessage)
        {
            PrilaVan.Guncelleme.EskileriTemizle(Klasor);
            RhinoApp.Idle += IlkBosta;
            return LoadReturnCode.Success;
        }

        private static void IlkBosta(object sender, EventArgs e)
        {
            // Unsubscribes first so the handler runs only once; the two try blocks keep a toolbar
            // failure from skipping the licence check.
            RhinoApp.Idle -= IlkBosta;
            try
            {
                AracCubugu.Hazirla(false);
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine("HydRhino: araç çubuğu açılamadı: " + ex.Message);
            }
            try
            {
                Lisans.Baslat();
                // The account window opens only when licensing is enforced and no verified licence
                // was read.
                if (Lisans.Zorunlu && !Lisans.Giris)
                    Lisans.HesapPenceresi();
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine("HydRhino: hesap denetimi başlatılamadı: " + ex.Message);
            }
        }
    }
}
