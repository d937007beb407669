/*
 * Tests the update check against a local folder used as the server, whose file URI Ortam puts in
 * PRILAVAN_SUNUCU. Each test writes guncelleme/hydrhino.json, runs HydRhinoGuncelle without echo
 * and waits for Guncelleme.Sonuc to be filled before reading the captured output.
 */
using System;
using System.IO;
using System.IO.Compression;
using PrilaVan;
using Xunit;

namespace HydRhino.Tests
{
    public class GuncellemeTestleri
    {
        private static string Guncelle(string surum, string paket)
        {
            Directory.CreateDirectory(Path.Combine(Ortam.Sunucu, "guncelleme"));
            File.WriteAllText(Path.Combine(Ortam.Sunucu, "guncelleme", "hydrhino.json"),
                "{\"surum\": \"" + surum + "\", \"adres\": \"" + paket + "\"}");
            // Sonuc is cleared first so that the wait ends on this run's result and not on an
            // earlier one; Bekle gives up after 20 seconds.
            Guncelleme.Sonuc = "";
            return Ortam.Cikti(() =>
            {
                Assert.True(Rhino.RhinoApp.RunScript("HydRhinoGuncelle", false));
                Ortam.Bekle(() => Guncelleme.Sonuc != "");
            });
        }

        [Fact]
        public void AyniSurumGunceldir()
        {
            string cikti = Guncelle("6.0.0.0", "hydrhino.rhi");
            Assert.Contains("HydRhino 6.0: güncelleme denetleniyor", cikti);
            Assert.Contains("HydRhino 6.0 güncel.", cikti);
        }

        [Fact]
        public void YeniPaketKurulurYerindekilerEskiOlurSonraSilinir()
        {
            // A file already in place must end up as its .eski copy beside the unpacked one.
            string hedef = Path.Combine(HydRhinoPlugIn.Klasor, "deneme", "Deneme.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(hedef));
            File.WriteAllText(hedef, "eski");
            string paket = Path.Combine(Ortam.Sunucu, "guncelleme", "deneme.rhi");
            Directory.CreateDirectory(Path.GetDirectoryName(paket));
            File.Delete(paket);
            // The package holds one entry under deneme/, so unpacking also has to create and write
            // into a subfolder.
            using (ZipArchive zip = ZipFile.Open(paket, ZipArchiveMode.Create))
            using (var yazici = new StreamWriter(zip.CreateEntry("deneme/Deneme.txt").Open()))
                yazici.Write("yeni");

            Assert.Contains("HydRhino 6.1 kuruldu; Rhino'yu yeniden başlatın.", Guncelle("6.1.0.0", "deneme.rhi"));
            Assert.Equal("yeni", File.ReadAllText(hedef));
            Assert.Equal("eski", File.ReadAllText(hedef + ".eski"));
            Guncelleme.EskileriTemizle(HydRhinoPlugIn.Klasor);
            Assert.False(File.Exists(hedef + ".eski"));
            Directory.Delete(Path.GetDirectoryName(hedef), true);
        }

        [Fact]
        public void UlasilamayanSunucuHataVerir()
        {
            string onceki = Environment.GetEnvironmentVariable("PRILAVAN_SUNUCU");
            // A port just found free has no listener, so the request fails and the error text
            // lands in Sonuc; the old address is restored afterwards.
            Environment.SetEnvironmentVariable("PRILAVAN_SUNUCU", "http://127.0.0.1:" + Ortam.BosPort() + "/");
            try { Assert.Contains("Güncelleme denetlenemedi: ", Guncelle("6.0.0.0", "")); }
            finally { Environment.SetEnvironmentVariable("PRILAVAN_SUNUCU", onceki); }
        }

        /// <summary>
        /// "7" shows that a version with two parts or fewer is returned unchanged.
        /// </summary>
        [Theory, InlineData("6.0.0.0", "6.0"), InlineData("6.1.2.0", "6.1.2"), InlineData("7", "7")]
        public void KisaSurum(string surum, string kisa)
        {
            Assert.Equal(kisa, Guncelleme.Kisa(surum));
        }
    }
}
