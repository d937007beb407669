/*
 * Installs and shows the plugin's toolbar. Hazirla copies the shipped .rui file to a per-user
 * folder, closes open toolbar files of the same name, opens the copy, shows it by script and
 * stores a marker in the plugin settings. It does this only when forced, when the stored marker
 * differs from Surum, when no such file is open, or when DugmeEksik finds a shipped script absent
 * from the open file; otherwise it changes nothing and does not re-show the toolbar.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Rhino;
using Rhino.UI;

namespace HydRhino
{
    internal static class AracCubugu
    {
        private const string Ad = "HydRhino";
        private const string AyarAnahtari = "AracCubuguSurumu";
        /// <summary>
        /// Opaque marker written after each successful install; a stored value that differs from it
        /// forces a recopy.
        /// </summary>
        private const string Surum = "d384d1bb651e";

        /// <summary>Araç çubuğu dosyasını kullanıcı klasörüne kopyalayıp açar ve gösterir.</summary>
        public static void Hazirla(bool zorla)
        {
            string kaynak = Path.Combine(HydRhinoPlugIn.Klasor, "AracCubugu.rui");
            if (!File.Exists(kaynak))
            {
                RhinoApp.WriteLine("HydRhino: AracCubugu.rui bulunamadı.");
                return;
            }
            PersistentSettings ayarlar = HydRhinoPlugIn.Instance.Settings;
            bool yeniSurum = ayarlar.GetString(AyarAnahtari, "") != Surum;
            ToolbarFileCollection dosyalar = RhinoApp.ToolbarFiles;
            ToolbarFile acik = dosyalar.FindByName(Ad, true);
            bool eksik = acik != null && DugmeEksik(kaynak, acik.Path);
            if (!zorla && !yeniSurum && acik != null && !eksik)
                return;

            string klasor = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BOOL", Ad);
            Directory.CreateDirectory(klasor);
            string hedef = Path.Combine(klasor, "HydRhino.rui");
            if (zorla || yeniSurum || eksik || acik == null)
            {
                // Iterates a copied list because entries are closed inside the loop; names are
                // matched ignoring case.
                foreach (ToolbarFile dosya in dosyalar.ToList())
                {
                    if (string.Equals(dosya.Name, Ad, StringComparison.OrdinalIgnoreCase))
                        dosya.Close(false);
                }
                File.Copy(kaynak, hedef, true);
                acik = dosyalar.Open(hedef);
            }
            if (acik == null)
            {
                RhinoApp.WriteLine("HydRhino: araç çubuğu dosyası açılamadı: " + hedef);
                return;
            }
            RhinoApp.RunScript("_-ShowToolBar \"HydRhino\"", false);
            // Written only after the file opened, so a failed open is tried again on the next
            // startup.
            ayarlar.SetString(AyarAnahtari, Surum);
        }

        /// <summary>Kaynak dosyadaki betiklerden biri açık dosyada yoksa true döner.</summary>
        private static bool DugmeEksik(string kaynak, string acikYol)
        {
            try
            {
                if (string.IsNullOrEmpty(acikYol) || !File.Exists(acikYol))
                    return true;
                string acikMetin = File.ReadAllText(acikYol);
                // Example: a trimmed body "_HydLines" absent from the open file's text returns
                // true; empty bodies are skipped, and bodies spanning lines never match because
                // '.' excludes newlines without RegexOptions.Singleline.
                foreach (Match eslesme in Regex.Matches(File.ReadAllText(kaynak), "<script>(.*?)</script>"))
                {
                    string betik = eslesme.Groups[1].Value.Trim();
                    if (betik.Length > 0 && acikMetin.IndexOf(betik, StringComparison.Ordinal) < 0)
                        return true;
                }
            }
            catch { }
            return false;
        }
    }
}
