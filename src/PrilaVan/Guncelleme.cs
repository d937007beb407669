/*
 * Checks the update server for a newer plug-in version in the background and, when asked, installs
 * it by unpacking a zip package over the plug-in folder. DenetleAsync reads guncelleme/<Urun>.json
 * under Lisans.Sunucu and compares its surum with the installed version. It stores a one-line
 * result in Sonuc, which the account window reads when it rebuilds. Ac renames each file it would
 * overwrite to a .eski name, and EskileriTemizle deletes those leftovers on a later run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Rhino;

namespace PrilaVan
{
    /// <summary>Eklentinin güncelleme denetimi: sunucudaki sürümü okur, "rhi" kurulumunda yenisini kurar.</summary>
    public static class Guncelleme
    {
        /// <summary>Son denetimin sonucu; hesap penceresi ve DurumJson gösterir.</summary>
        internal static string Sonuc = "";

        /// <summary>"yak": Rhino'nun paket yöneticisi kurmuş (o günceller); değilse "rhi".</summary>
        public static string KurulumTuru
        {
            get { return File.Exists(Path.Combine(Lisans.Ayar.EklentiKlasoru, "manifest.yml")) ? "yak" : "rhi"; }
        }

        /// <summary>İkinci parçadan sonraki sondaki ".0"ları atar: "6.0.0.0" → "6.0".</summary>
        public static string Kisa(string surum)
        {
            List<string> parcalar = surum.Split('.').ToList();
            while (parcalar.Count > 2 && parcalar[parcalar.Count - 1] == "0")
                parcalar.RemoveAt(parcalar.Count - 1);
            return string.Join(".", parcalar);
        }

        /// <summary>Bir güncellemenin bıraktığı *.eski dosyalarını siler; silinemeyen sonraki açılışa kalır.</summary>
        public static void EskileriTemizle(string klasor)
        {
            // Subfolders are searched because Ac can unpack into them, and a locked file is
            // skipped so the rest are still deleted.
            foreach (string dosya in Directory.GetFiles(klasor, "*.eski", SearchOption.AllDirectories))
                try { File.Delete(dosya); }
                catch { }
        }

        /// <summary>
        /// Arka planda sunucudaki guncelleme/&lt;Urun&gt;.json dosyasını okur. kur true ise yeni
        /// sürümün .rhi paketini eklenti klasörüne açar; elle false ise yalnız yeni sürüm yazılır.
        /// </summary>
        public static Task DenetleAsync(bool kur, bool elle)
        {
            UrunAyari ayar = Lisans.Ayar;
            // With updates off, a finished task is returned and Sonuc is left as it was.
            if (!ayar.GuncellemeAcik) return Task.FromResult(0);
            return Task.Run(() =>
            {
                string sonuc;
                // A silent check prints only when a newer version is found or installed; a
                // hand-started check also prints "up to date" and error results.
                bool yaz = elle;
                try
                {
                    using (var istemci = new WebClient())
                    {
                        var adres = new Uri(Lisans.Sunucu + "guncelleme/" + ayar.Urun + ".json");
                        var bilgi = Lisans.Json.Deserialize<Dictionary<string, object>>(istemci.DownloadString(adres));
                        string surum = (string)bilgi["surum"];
                        // The package address is resolved against the JSON address, so a bare name
                        // such as "hydrhino.rhi" points into the same guncelleme folder.
                        var paket = new Uri(adres, (string)bilgi["adres"]);
                        string yeni = ayar.Ad + " " + Kisa(surum);
                        if (new Version(surum) <= new Version(ayar.Surum))
                            sonuc = string.Format(Dil.T("{0} güncel.", "{0} is up to date."), ayar.Ad + " " + Kisa(ayar.Surum));
                        else if (!kur)
                        {
                            sonuc = string.Format(Dil.T("Yeni sürüm {0}: {1}", "New version {0}: {1}"), yeni, paket);
                            yaz = true;
                        }
                        else
                        {
                            string gecici = Path.GetTempFileName();
                            istemci.DownloadFile(paket, gecici);
                            Ac(gecici, ayar.EklentiKlasoru);
                            File.Delete(gecici);
                            sonuc = string.Format(Dil.T("{0} kuruldu; Rhino'yu yeniden başlatın.", "{0} installed; restart Rhino."), yeni);
                            yaz = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, whether network, a missing key, unparsable version text or a
                    // file that cannot be moved, becomes the text in Sonuc.
                    sonuc = Dil.T("Güncelleme denetlenemedi: ", "Could not check for updates: ") + ex.Message;
                }
                // Sonuc is set before the window refresh so that the rebuilt window shows the new
                // text.
                Sonuc = sonuc;
                if (yaz) RhinoApp.WriteLine(sonuc);
                Lisans.PencereyiYenile();
            });
        }

        /// <summary>Paketi açar; yerinde duran her dosya önce &lt;ad&gt;.eski olur (çalışan eklenti dosyası silinemez).</summary>
        private static void Ac(string zip, string klasor)
        {
            using (ZipArchive paket = ZipFile.OpenRead(zip))
                foreach (ZipArchiveEntry girdi in paket.Entries.Where(g => g.Name != ""))
                {
                    string hedef = Path.Combine(klasor, girdi.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(hedef));
                    if (File.Exists(hedef))
                    {
                        // An older .eski is removed first because File.Move fails when its target
                        // already exists.
                        File.Delete(hedef + ".eski");
                        File.Move(hedef, hedef + ".eski");
                    }
                    // ExtractToFile without overwrite fails on an existing file, which the rename
                    // above rules out.
                    girdi.ExtractToFile(hedef);
                }
        }
    }
}
