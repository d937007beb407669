/*
 * Bridges the plugin to the shared account module. Hazirla builds a UrunAyari with the product id,
 * names, public key, plan texts, feature lists and paths and passes it to PrilaVan.Lisans.Kur
 * once; every public member calls it first, so no call order is required. Katman turns the licence
 * state into "", "demo", "basic" or "pro", Sira ranks those, and Izin compares a command's
 * requirement with the current tier. The state read here is whatever the latest Baslat loaded from
 * the licence file.
 */
using System.IO;

namespace HydRhino
{
    /// <summary>Ortak hesap modülüne köprü: ürün ayarlarını bir kez kurar, çağrıları aktarır.</summary>
    public static class Lisans
    {
        private static bool kuruldu;

        private static void Hazirla()
        {
            if (kuruldu) return;
            // Set before the settings are built, so a nested call returns at once.
            kuruldu = true;
            var ayar = new PrilaVan.UrunAyari();
            ayar.Urun = "hydrhino";
            ayar.Ad = "HydRhino";
            ayar.Klasor = "HydRhino";
            ayar.Surum = "6.0.0.0";
            // PEM public key that the shared module uses to check the licence signature.
            ayar.AcikAnahtar = "-----BEGIN PUBLIC KEY-----\nMIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAtAJCSvgKnZ467E7SXTuT\nDvIF5928FpkrE010N17bp6kWxt4OsZ7B//vA/BkJKjf7/UTJLJTIZ23f4NI7cq5Q\nHEBaOmkYRt/5P0cTGtFcrAL3am1k0GxAc4Mk/HD6QSpvod0Khht2FeM/AVxYVfOj\nDOt1ru+3q11YZt1dn7uGhelmtBPC0/huB7keWvkNHAmWAOv1MBfOnKiSzPfL0UVI\n3NzE1ezV7VavSL7oPEEg3XRdtvLrmPuAj0gEH32nBUHpTeevt0kMRciz3zUKM1oL\nJd+MdFcNV5MEJJG3hYaoouUmExZSfL6zyxlLFzTBydNXwDvkZwqpn3BEzevv6OKX\njQIDAQAB\n-----END PUBLIC KEY-----";
            // With true, Katman depends on the licence; false would make Katman report "pro".
            ayar.Zorunlu = true;
            ayar.PlanUcretsiz = "Demo";
            ayar.PlanUcretli = "Basic · Pro";
            ayar.PlanUcretsizEn = "Demo";
            ayar.PlanUcretliEn = "Basic · Pro";
            // Ignores its argument and reads the current Katman: "basic" gives "HydRhino Basic",
            // anything else, including "" or "demo", gives "HydRhino Pro".
            ayar.UcretliPlanAdi = sv => "HydRhino " + (Katman == "basic" ? "Basic" : "Pro");
            ayar.UcretsizMetni = "HydRhino Demo (ücretsiz üye): Hidrostatik ve Endaze tam; HullWizard temel karina (ana ölçüler, deadrise, draft); DeckWizard temel (sınır eğrisi, düz paralel desen).";
            ayar.UcretliMetni = "HydRhino Basic (Bool üyelik): + HullWizard, DeckWizard, Direnç ve Denizcilik tam. HydRhino Pro (Boolean üyelik): her şey — + Yapısal ISO 12215 ve Karina raporu. Abonelik bitince Demo'ya döner.";
            ayar.UcretsizMetniEn = "HydRhino Demo (free member): full Hydrostatics and Lines plan; basic HullWizard hull (main dimensions, deadrise, draft); basic DeckWizard (boundary curve, straight parallel pattern).";
            ayar.UcretliMetniEn = "HydRhino Basic (Bool membership): + full HullWizard, DeckWizard, Resistance and Seakeeping. HydRhino Pro (Boolean membership): everything — + ISO 12215 structure and hull report. Returns to Demo when the subscription ends.";
            ayar.Aciklama = "Tekne tasarımı araçları — Northwind Labs";
            ayar.KilavuzUrl = "https://studio.example/araclar/hydrhino/kilavuz/";
            ayar.AciklamaEn = "Boat design tools — Northwind Labs";
            // Turkish and English lists are kept item for item in the same order.
            ayar.UcretsizListe = new string[]
            {
                "Hidrostatik: Δ, LCB, KM, katsayılar, eğriler",
                "Δ → draft çözümü, su altı gövdesi",
                "Endaze: posta, batok, su hattı (2B / 3B)",
                "HullWizard temel: ana ölçüler, deadrise, draft",
                "DeckWizard temel: sınır eğrisi, düz paralel desen"
            };
            ayar.UcretsizListeEn = new string[]
            {
                "Hydrostatics: Δ, LCB, KM, coefficients, curves",
                "Displacement → draft solver, underwater body",
                "Lines plan: sections, buttocks, waterlines (2D / 3D)",
                "Basic HullWizard: main dimensions, deadrise, draft",
                "Basic DeckWizard: boundary curve, straight parallel"
            };
            ayar.UcretliListe = new string[]
            {
                "Basic (Bool üyelik): Demo'daki her şey",
                "Basic: DeckWizard'ın tamamı (bütün desenler, kapak, boşluk)",
                "Basic: Direnç (Savitsky, Blount-Fox, Wyman …), Denizcilik",
                "Basic: HullWizard'ın tamamı (baş formu, bodoslama şeridi, basamak, sprey rayı, kontrol noktaları)",
                "Pro (Boolean üyelik): Basic'teki her şey",
                "Pro: Yapısal ISO 12215'in tamamı, 3B yapı, kesit paftası; Karina raporu"
            };
            ayar.UcretliListeEn = new string[]
            {
                "Basic (Bool membership): everything in Demo",
                "Basic: complete DeckWizard (all patterns, hatches, cut-outs)",
                "Basic: Resistance (Savitsky, Blount-Fox, Wyman …), Seakeeping",
                "Basic: complete HullWizard (bow form, stem strip, steps, spray rails, control points)",
                "Pro (Boolean membership): everything in Basic",
                "Pro: complete ISO 12215 structure, 3D structure, section sheet; hull report"
            };
            ayar.Sorumluluk = "HydRhino ön tasarım aracıdır: hesaplar ISO 12215-5/-6, ITTC ve yayımlanmış yöntemlere dayanır. Sonuçlar nitelikli bir tasarımcı tarafından doğrulanmalıdır; klas kuruluşu ya da onaylı kuruluş onayının yerini tutmaz.";
            ayar.SorumlulukEn = "HydRhino is a preliminary design tool: calculations are based on ISO 12215-5/-6, ITTC and published methods. Results must be verified by a qualified designer; they do not replace approval by a classification society or notified body.";
            ayar.LogoKlasoru = Path.Combine(HydRhinoPlugIn.Klasor, "logo");
            ayar.UrunLogo = "ikon_128.png";
            // Set explicitly; Kur derives it from the module's own assembly only when it is empty.
            ayar.EklentiKlasoru = HydRhinoPlugIn.Klasor;
            ayar.EklentiDosyasi = "HydRhino.rhp";
            PrilaVan.Lisans.Kur(ayar);
        }

        public static void Baslat()
        {
            // Settings must be installed before the shared Baslat, which builds the licence file
            // path from the product id and rereads that file on every call.
            Hazirla();
            PrilaVan.Lisans.Baslat();
        }

        public static bool Zorunlu { get { Hazirla(); return PrilaVan.Lisans.Zorunlu; } }

        public static bool Giris { get { Hazirla(); return PrilaVan.Lisans.Giris; } }

        public static bool Ucretli { get { Hazirla(); return PrilaVan.Lisans.Ucretli; } }

        /// <summary>Seviye adının baştaki harf/rakam kısmı "bool" ise "basic", değilse "pro".</summary>
        public static string SeviyeKatmani(string seviye)
        {
            // Example: " Bool-2 " becomes "bool-2", the letter/digit run stops at '-', giving
            // "bool" and so "basic"; "Boolean" gives "boolean" and "pro"; null or any other prefix
            // also gives "pro".
            string s = (seviye ?? "").Trim().ToLowerInvariant();
            int i = 0;
            while (i < s.Length && char.IsLetterOrDigit(s[i])) i++;
            return s.Substring(0, i) == "bool" ? "basic" : "pro";
        }

        /// <summary>Bu bilgisayardaki katman: "", "demo", "basic" ya da "pro".</summary>
        public static string Katman
        {
            get
            {
                Hazirla();
                // Checks run in this order: enforcement off gives "pro"; no verified licence gives
                // ""; a paid kademe of "bool" or "boolean" decides directly; Kademe is "" when
                // unpaid, so an expired or free licence gives "demo"; a paid licence with another
                // kademe falls back to the seviye prefix.
                if (!PrilaVan.Lisans.Zorunlu) return "pro";
                if (!PrilaVan.Lisans.Giris) return "";
                string kademe = PrilaVan.Lisans.Kademe;
                if (kademe == "bool") return "basic";
                if (kademe == "boolean") return "pro";
                if (!PrilaVan.Lisans.Ucretli) return "demo";
                return SeviyeKatmani(PrilaVan.Lisans.Seviye);
            }
        }

        /// <summary>
        /// Ranks tiers pro 2, basic 1, demo 0; "" and unknown names rank -1.
        /// </summary>
        private static int Sira(string k)
        {
            switch (k)
            {
                case "pro": return 2;
                case "basic": return 1;
                case "demo": return 0;
                default: return -1;
            }
        }

        public static bool Izin(string gereken)
        {
            // Example: Katman "" (-1) against "demo" (0) is refused; "basic" against "basic"
            // passes. A requirement with an unknown name ranks -1, which every tier meets.
            return Sira(Katman) >= Sira(gereken);
        }

        public static string KatmanAdi(string k)
        {
            switch (k)
            {
                case "pro": return "HydRhino Pro";
                case "basic": return "HydRhino Basic";
                case "demo": return "HydRhino Demo";
                // Empty for "" and unknown names, so messages then show no tier name.
                default: return "";
            }
        }

        public static string DurumJson()
        {
            Hazirla();
            return PrilaVan.Lisans.DurumJson();
        }

        public static void HesapPenceresi()
        {
            Hazirla();
            PrilaVan.Lisans.HesapPenceresi();
        }
    }
}
