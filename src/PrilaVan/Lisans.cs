using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Rhino;

namespace PrilaVan
{
    /// <summary>
    /// Eklentilerin hesap altyapısına verdiği ürün ayarları. Eklentinin kendi namespace'indeki
    /// köprü sınıfı bu ayarları doldurup Lisans.Kur ile modülü başlatır.
    /// </summary>
    public class UrunAyari
    {
        public string Urun = "";                                    // "hydrhino"
        public string Ad = "";                                      // "HydRhino"
        public string Klasor = "";                                  // "HydRhino"
        public string Surum = "";                                   // "6.0.0.0"
        public string AcikAnahtar = "";                             // yayıncı RSA PUBLIC KEY (PEM)
        /// <summary>
        /// When false, HydRhino.Lisans.Katman reports "pro" without asking the account module, so
        /// every tier check passes.
        /// </summary>
        public bool Zorunlu = true;                                 // false → geliştirici kopyası: lisans denetimi kapalı
        public string UcretsizMetni = "";                           // ücretsiz planın tanıtım metni
        public string UcretliMetni = "";                            // ücretli planların tanıtım metni
        public string PlanUcretsiz = "";                            // ör. "Demo"
        public string PlanUcretli = "";                             // ör. "Basic · Pro"
        public string Aciklama = "";                                // kısa açıklama
        public string Sorumluluk = "";                              // sorumluluk reddi metni
        public string AciklamaEn = "", UcretsizMetniEn = "", UcretliMetniEn = "", SorumlulukEn = ""; // İngilizce
        public string[] UcretsizListe;                              // ücretsiz planın özellik listesi
        public string[] UcretliListe;                               // ücretli planların özellik listesi
        public string[] UcretsizListeEn;
        public string[] UcretliListeEn;

        public string PlanUcretsizEn = "";                          // örn. "Demo"
        public string PlanUcretliEn = "";                           // örn. "Basic · Pro"
        /// <summary>
        /// Called with the level string; the HydRhino bridge ignores its argument and reads Katman
        /// instead.
        /// </summary>
        public System.Func<string, string> UcretliPlanAdi;          // seviye → ücretli plan adı
        public string LogoKlasoru = "";                             // …\logo klasörünün tam yolu (UrunLogo'nun üst klasörü)
        public string UrunLogo = "";                                // logo dosyasının adı
        public string Yayinci = "Northwind Labs";
        public string YayinciUrl = "https://www.studio.example/";
        public string DestekEposta = "destek@studio.example";
        public int TelifYili = 2026;
        public bool GuncellemeAcik = true;                          // false → güncelleme denetlenmez
        /// <summary>
        /// Filled in by hosts whose assembly location does not point at the plug-in folder.
        /// </summary>
        public string EklentiKlasoru = "";                          // Assembly Location'dan türetilemeyen host'lar için
        public string EklentiDosyasi = "";                          // örn. "HydRhino.rhp"
        public string KilavuzUrl;                                   // Yardım butonunun açtığı kılavuz
        public string HesapKomutu = "";                             // hesap penceresini açan komutun adı
    }

    /// <summary>Eklentilerin arayüz dilini tek merkezden belirler.
    /// Seçim: kayıtlı dil dosyası → Rhino görsel dili (Türkçe 1055) → sistem/kültür → varsayılan İngilizce.</summary>
    public static class Dil
    {
        // Dil dosyası değişebilir: önbellek dosyanın zaman damgasıyla birlikte tutulur.
        private static readonly object Kilit = new object();
        /// <summary>
        /// okundu stays false until the first read, and again after Ayarla, so the next En read
        /// goes back to the file.
        /// </summary>
        private static bool okundu, ingilizce;
        private static DateTime dosyaAni = DateTime.MinValue;

        /// <summary>Arayüz dili değişince tetiklenir.</summary>
        public static event Action Degisti;

        private static string Yol
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "BOOL", "prilavan", "dil.txt");
            }
        }

        /// <summary>
        /// Every read compares the file's write time with the cached one, so edits to the file are
        /// picked up without restarting.
        /// </summary>
        public static bool En
        {
            get
            {
                var yol = Yol;
                DateTime an;
                // If the file is missing or unreadable, MinValue is used, which makes Oku skip the
                // file and fall through to the host and culture checks.
                try { an = File.Exists(yol) ? File.GetLastWriteTimeUtc(yol) : DateTime.MinValue; }
                catch { an = DateTime.MinValue; }
                // The timestamp is taken outside the lock, and the comparison and refresh happen
                // inside it, so two threads never cache a mismatched pair.
                lock (Kilit)
                {
                    if (okundu && an == dosyaAni) return ingilizce;
                    ingilizce = Oku(yol, an);
                    dosyaAni = an; okundu = true;
                    return ingilizce;
                }
            }
        }

        private static bool Oku(string yol, DateTime an)
        {
            // Only an explicit "en" or "tr" prefix decides from the file; any other content falls
            // through to the checks below.
            if (an != DateTime.MinValue)
                try
                {
                    string s = File.ReadAllText(yol).Trim().ToLowerInvariant();
                    // Example: "english" is cut to "en" and "tr-TR" to "tr"; a one-letter file
                    // matches neither.
                    if (s.Length > 2) s = s.Substring(0, 2); // "en …" gibi içerikler de tanınır
                    if (s == "en") return true;
                    if (s == "tr") return false;
                }
                catch { }
            // Each probe has its own catch so that a failure in one, such as the host settings
            // being unavailable, still lets the culture checks run.
            try { if (Rhino.ApplicationSettings.AppearanceSettings.LanguageIdentifier == 1055) return false; }
            catch { }
            try { if (CultureInfo.InstalledUICulture.TwoLetterISOLanguageName == "tr") return false; }
            catch { }
            try { if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "tr") return false; }
            catch { }
            // Reached when no source names Turkish, so any non-Turkish system ends up in English.
            return true; // varsayılan İngilizce
        }

        /// <summary>Ufak yardımcı: satır içi çift dil.</summary>
        public static string T(string tr, string en) { return En ? en : tr; }

        /// <summary>HTML özniteliği için kod: "en"/"tr".</summary>
        public static string Kod { get { return En ? "en" : "tr"; } }

        /// <summary>Dil seçimini dil dosyasına yazarak kalıcılaştırır.</summary>
        public static void Ayarla(string kod)
        {
            // Anything not starting with "en", including null or empty, is stored as "tr".
            string k = (kod ?? "").Trim().ToLowerInvariant().StartsWith("en") ? "en" : "tr";
            try
            {
                string yol = Yol;
                Directory.CreateDirectory(Path.GetDirectoryName(yol));
                File.WriteAllText(yol, k);
            }
            catch (Exception ex) { RhinoApp.WriteLine(T("Dil ayarı kaydedilemedi: {0}", "Could not save the language setting: {0}"), ex.Message); }
            // The cache is invalidated even when the write failed, so En re-reads the file and
            // falls back to the detected language.
            lock (Kilit) { okundu = false; }
            // Exceptions from subscribers are swallowed so one failing handler cannot break the
            // language switch.
            try { if (Degisti != null) Degisti(); } catch { }
        }
    }

    /// <summary>
    /// Ortak hesap modülü: ürünün lisans dosyasını okuyup yayıncı anahtarıyla doğrular, giriş ve
    /// çıkışı yapar, durumu eklentiye ve betiklere bildirir.
    /// </summary>
    public static class Lisans
    {
        internal static readonly JavaScriptSerializer Json = new JavaScriptSerializer();
        internal static UrunAyari Ayar = new UrunAyari();
        private static bool baslatildi;
        private static Dictionary<string, object> lisans;   // doğrulanmış lisans içeriği; yoksa null
        private static HesapPenceresi pencere;

        public static void Kur(UrunAyari ayar)
        {
            if (string.IsNullOrEmpty(ayar.EklentiKlasoru))
                ayar.EklentiKlasoru = Path.GetDirectoryName(typeof(Lisans).Assembly.Location);
            Ayar = ayar;
        }

        /// <summary>Lisans dosyasını yeniden okur; ilk çağrı sessiz güncelleme denetimini de başlatır.</summary>
        public static void Baslat()
        {
            lisans = Dogrula(File.Exists(Dosya) ? File.ReadAllText(Dosya) : "");
            if (baslatildi) return;
            baslatildi = true;
            Guncelleme.DenetleAsync(Guncelleme.KurulumTuru == "rhi", false);
        }

        public static bool Zorunlu { get { return Ayar.Zorunlu; } }

        public static bool Giris { get { return lisans != null; } }

        /// <summary>Abonelik bitince Demo'ya döner.</summary>
        public static bool Ucretli
        {
            get
            {
                DateTime bitis;
                return Alan("ucretli") == bool.TrueString && (Alan("bitis") == ""
                    || DateTime.TryParseExact(Alan("bitis"), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out bitis)
                    && bitis >= DateTime.Today);
            }
        }

        public static string Kademe { get { return Ucretli ? Alan("kademe").ToLowerInvariant() : ""; } }

        public static string Seviye { get { return Ucretli ? Alan("seviye") : ""; } }

        internal static string Alan(string ad)
        {
            object deger;
            return lisans != null && lisans.TryGetValue(ad, out deger) && deger != null ? deger.ToString() : "";
        }

        private static string Dosya
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "BOOL", "prilavan", Ayar.Urun + ".lisans");
            }
        }

        /// <summary>Yayıncı adresi; PRILAVAN_SUNUCU ortam değişkeni başka bir adres verebilir.</summary>
        internal static string Sunucu
        {
            get
            {
                string adres = Environment.GetEnvironmentVariable("PRILAVAN_SUNUCU");
                if (string.IsNullOrEmpty(adres)) adres = Ayar.YayinciUrl;
                return adres.EndsWith("/") ? adres : adres + "/";
            }
        }

        /// <summary>
        /// Giriş cevabı {"lisans", "imza"}: imza, lisans içeriğinin SHA256withRSA imzasıdır. İmza,
        /// ürün ve bu bilgisayar tutmazsa null döner.
        /// </summary>
        internal static Dictionary<string, object> Dogrula(string metin)
        {
            try
            {
                var cevap = Json.Deserialize<Dictionary<string, object>>(metin);
                byte[] icerik = Convert.FromBase64String((string)cevap["lisans"]);
                byte[] imza = Convert.FromBase64String((string)cevap["imza"]);
                var anahtar = (AsymmetricKeyParameter)new PemReader(new StringReader(Ayar.AcikAnahtar)).ReadObject();
                ISigner dogrulayici = SignerUtilities.GetSigner("SHA256withRSA");
                dogrulayici.Init(false, anahtar);
                dogrulayici.BlockUpdate(icerik, 0, icerik.Length);
                if (!dogrulayici.VerifySignature(imza)) return null;
                var yuk = Json.Deserialize<Dictionary<string, object>>(Encoding.UTF8.GetString(icerik));
                if ((string)yuk["urun"] != Ayar.Urun || (string)yuk["makine"] != Environment.MachineName) return null;
                return yuk;
            }
            catch { return null; }
        }

        /// <summary>Sunucuya giriş yapar; başarıda null, değilse gösterilecek hata metnini döner.</summary>
        internal static string GirisYap(string eposta, string sifre)
        {
            if (eposta.Trim() == "" || sifre == "")
                return Dil.T("E-posta ve şifre gerekli.", "E-mail and password are required.");
            string hata;
            try
            {
                using (var istemci = new WebClient())
                {
                    byte[] cevap = istemci.UploadValues(Sunucu + "api/giris", new NameValueCollection
                    {
                        { "urun", Ayar.Urun }, { "eposta", eposta.Trim() }, { "sifre", sifre }, { "makine", Environment.MachineName }
                    });
                    string metin = Encoding.UTF8.GetString(cevap);
                    if (Dogrula(metin) != null)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(Dosya));
                        File.WriteAllText(Dosya, metin);
                        Baslat();
                        return null;
                    }
                    hata = Dil.T("Sunucunun verdiği lisans doğrulanamadı.", "The licence from the server could not be verified.");
                }
            }
            catch (WebException ex)
            {
                hata = ex.Message;
                if (ex.Response != null)
                    try
                    {
                        using (var okuyucu = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                            hata = (string)Json.Deserialize<Dictionary<string, object>>(okuyucu.ReadToEnd())["hata"];
                    }
                    catch { }
            }
            RhinoApp.WriteLine(Ayar.Ad + ": " + Dil.T("giriş yapılamadı: ", "sign-in failed: ") + hata);
            return hata;
        }

        internal static void Cikis()
        {
            if (File.Exists(Dosya)) File.Delete(Dosya);
            Baslat();
        }

        /// <summary>Betiklerin okuduğu durum: tek bir JSON nesnesi.</summary>
        public static string DurumJson()
        {
            return Json.Serialize(new Dictionary<string, object>
            {
                { "urun", Ayar.Urun }, { "ad", Ayar.Ad }, { "surum", Ayar.Surum }, { "zorunlu", Zorunlu },
                { "giris", Giris }, { "ucretli", Ucretli }, { "kademe", Kademe }, { "seviye", Seviye },
                { "eposta", Alan("eposta") }, { "bitis", Alan("bitis") }, { "dil", Dil.Kod }, { "guncelleme", Guncelleme.Sonuc }
            });
        }

        /// <summary>Hesap penceresini açar; açıksa öne getirir.</summary>
        public static void HesapPenceresi()
        {
            if (pencere == null || pencere.IsDisposed)
                pencere = new HesapPenceresi();
            pencere.Show();
            pencere.Activate();
        }

        /// <summary>Açık pencereyi, durumu değiştiren bir olaydan sonra yeniden kurar.</summary>
        internal static void PencereyiYenile()
        {
            HesapPenceresi p = pencere;
            if (p != null && !p.IsDisposed && p.IsHandleCreated)
                p.BeginInvoke(new Action(p.Olustur));
        }

        /// <summary>Adresi tarayıcıda açar; açamazsa komut satırına yazar.</summary>
        public static void TarayiciAc(string url)
        {
            try { Process.Start(url); }
            catch { RhinoApp.WriteLine(Dil.T("Tarayıcı açılamadı; adres: {0}", "Could not open a browser; address: {0}"), url); }
        }
    }
}
