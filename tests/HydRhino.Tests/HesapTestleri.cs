/*
 * Exercises the account and language rules of PrilaVan with no account connected. It checks that
 * commands are refused, that license files which are badly signed, for another product or machine,
 * or malformed never count as a login, and how tier names resolve. It also checks that the login
 * form validates locally before calling a local HTTP listener, and how the language file is read
 * and written. State is static and shared, so each test leaves the login and language as it found
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using PrilaVan;
using Xunit;

namespace HydRhino.Tests
{
    public class HesapTestleri
    {
        [Theory]
        [InlineData("HydHydrostatics"), InlineData("HydLines"), InlineData("HydResistance"), InlineData("HydStructure"), InlineData("HydSeakeeping")]
        [InlineData("HydReport"), InlineData("HullWizard"), InlineData("DeckWizard"), InlineData("HydTik")]
        public void BetikKomutuHesapYokkenIptalEdilir(string komut)
        {
            // Run without echo and expected to fail, each command must print the message asking to
            // connect an account.
            Assert.Contains("kullanmak için studio.example hesabınızı bağlayın (HydRhinoHesap).", Ortam.Komut(komut, false));
        }

        [Fact]
        public void GecersizLisansDosyasiGirisSaymaz()
        {
            string dosya = Ortam.AppData("BOOL", "prilavan", "hydrhino.lisans");
            // The signature bytes are not made from the payload, so every case built here, even
            // the matching product and machine, must be refused.
            Func<string, string, string> imzali = (urun, makine) => new JavaScriptSerializer().Serialize(new
            {
                lisans = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"urun\":\"" + urun + "\",\"makine\":\"" + makine
                    + "\",\"eposta\":\"a@b.c\",\"kademe\":\"boolean\",\"seviye\":\"Boolean\",\"ucretli\":true,\"bitis\":\"\"}")),
                imza = Convert.ToBase64String(new byte[256])
            });
            Directory.CreateDirectory(Path.GetDirectoryName(dosya));
            // The last two cases are a license that is not Base64 with an imza of the wrong type,
            // and text that is not JSON at all.
            foreach (string metin in new[] { imzali("hydrhino", Environment.MachineName), imzali("baska", Environment.MachineName),
                imzali("hydrhino", "baska-bilgisayar"), "{\"lisans\": \"%%\", \"imza\": 1}", "bozuk" })
            {
                File.WriteAllText(dosya, metin);
                Lisans.Baslat();
                Assert.False(Lisans.Giris);
                Assert.Equal("", Lisans.Katman);
            }
            // Deleting the file and starting Lisans again leaves later tests with no license.
            File.Delete(dosya);
            Lisans.Baslat();
        }

        [Fact]
        public void KatmanKurallariKenarlarda()
        {
            // Padded text, a plain level name and empty text each still resolve to a tier, while
            // only known tier keys get a display name.
            Assert.Equal("basic", Lisans.SeviyeKatmani(" Bool-2 "));
            Assert.Equal("pro", Lisans.SeviyeKatmani("Boolean"));
            Assert.Equal("pro", Lisans.SeviyeKatmani(""));
            Assert.Equal("HydRhino Basic", Lisans.KatmanAdi("basic"));
            Assert.Equal("", Lisans.KatmanAdi("gold"));
            Assert.Equal("", Lisans.KatmanAdi(""));
            // No account ranks below the free tier.
            Assert.False(Lisans.Izin("demo"));
        }

        [Fact]
        public void PenceredenGirisBosAlanlaGitmezReddiGosterir()
        {
            // The listener answers one request with 403 and an error body and counts requests,
            // which shows the empty-field check runs before any network call.
            int port = Ortam.BosPort(), istek = 0;
            var dinleyici = new HttpListener();
            dinleyici.Prefixes.Add("http://127.0.0.1:" + port + "/");
            dinleyici.Start();
            Task.Run(() =>
            {
                HttpListenerContext baglam = dinleyici.GetContext();
                istek++;
                byte[] govde = Encoding.UTF8.GetBytes("{\"hata\": \"Şifre yanlış.\"}");
                baglam.Response.StatusCode = 403;
                baglam.Response.OutputStream.Write(govde, 0, govde.Length);
                baglam.Response.Close();
            });
            string onceki = Environment.GetEnvironmentVariable("PRILAVAN_SUNUCU");
            Environment.SetEnvironmentVariable("PRILAVAN_SUNUCU", "http://127.0.0.1:" + port);
            try
            {
                Lisans.HesapPenceresi();
                Form pencere = Ortam.Pencere();
                Ortam.Tikla(pencere, "Bağlan");
                Assert.Contains("E-posta ve şifre gerekli.", Ortam.Denetimler(pencere).Select(c => c.Text));
                Assert.Equal(0, istek);

                // The first two text boxes in control order are e-mail then password, the order
                // Olustur adds them.
                TextBox[] kutular = Ortam.Denetimler(pencere).OfType<TextBox>().ToArray();
                kutular[0].Text = "a@b.c";
                kutular[1].Text = "gizli";
                // The server's error text reaches both the command line and the rebuilt window,
                // and the account stays disconnected.
                Assert.Contains("giriş yapılamadı: Şifre yanlış.", Ortam.Cikti(() => Ortam.Tikla(pencere, "Bağlan")));
                Assert.Contains("Şifre yanlış.", Ortam.Denetimler(pencere).Select(c => c.Text));
                Assert.Equal(1, istek);
                Assert.False(Lisans.Giris);
            }
            finally
            {
                // Restoring the address and closing the listener sends later tests back to the
                // folder server.
                Environment.SetEnvironmentVariable("PRILAVAN_SUNUCU", onceki);
                dinleyici.Close();
            }
        }

        [Fact]
        public void DurumJsonGirisYokDilVar()
        {
            // With no account, the status reports giris as false and the language Ortam set.
            var durum = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(Lisans.DurumJson());
            Assert.Equal(false, durum["giris"]);
            Assert.Equal("tr", durum["dil"]);
        }

        [Fact]
        public void HesapPenceresiTekAcilirDilDugmesiMetinleriDegistirir()
        {
            // Running the command twice must still leave exactly one window, since Pencere uses
            // Single.
            Ortam.Komut("HydRhinoHesap", true);
            Ortam.Komut("HydRhinoHesap", true);
            Form pencere = Ortam.Pencere();
            Assert.Equal("HydRhino 6.0", pencere.Text);
            // After the switch the window rebuilds in English, and its language button becomes
            // "Türkçe", which switches back.
            Ortam.Tikla(pencere, "English");
            Assert.Contains("Not connected.", Ortam.Denetimler(pencere).Select(c => c.Text));
            Assert.Contains("Connect", Ortam.Denetimler(pencere).Select(c => c.Text));
            Ortam.Tikla(pencere, "Türkçe");
            Assert.Contains("Hesap bağlı değil.", Ortam.Denetimler(pencere).Select(c => c.Text));
        }

        [Fact]
        public void DilDosyasiKurallari()
        {
            string yol = Ortam.AppData("BOOL", "prilavan", "dil.txt");
            Func<string, bool> oku = metin =>
            {
                File.WriteAllText(yol, metin);
                // Every write gets its own time, since the language is cached by the file's time.
                File.SetLastWriteTimeUtc(yol, DateTime.UtcNow.AddSeconds(Environment.TickCount % 100000));
                return Dil.En;
            };
            File.Delete(yol);
            // With no file, Dil.En follows the system; an unknown value such as "x" must give the
            // same answer.
            bool sistem = Dil.En;
            Assert.True(oku("english"));
            Assert.False(oku("tr-TR"));
            Assert.Equal(sistem, oku("x"));
            Dil.Ayarla(null);
            Assert.Equal("tr", File.ReadAllText(yol));
        }
    }
}
