/*
 * Shows the product's account window as one top-down, scrolling panel of labels, text boxes and
 * button rows, all built by Olustur from Lisans.Ayar, the login state and Guncelleme.Sonuc.
 * Olustur clears the panel and builds everything again, so a login attempt, a logout or a language
 * change through Dil.Degisti just calls it once more. Yazi, Liste and Dugmeler append to the
 * panel, so the order of their calls is the order on screen.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PrilaVan
{
    /// <summary>
    /// Ürünün hesap penceresi: ürün, hesap durumu, giriş/çıkış, planlar, son güncelleme sonucu ve
    /// bağlantılar. Durum ya da dil değişince baştan kurulur.
    /// </summary>
    internal class HesapPenceresi : Form
    {
        /// <summary>
        /// Labels wrap at this width and button rows are capped to it; the client area is 40 pixels
        /// wider.
        /// </summary>
        private const int Genislik = 460;
        private readonly FlowLayoutPanel panel = new FlowLayoutPanel
        {
            Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true, Padding = new Padding(12)
        };
        /// <summary>
        /// Recreated on every logged-out rebuild; the Connect handler reads the fields at click
        /// time, so it gets the boxes currently shown.
        /// </summary>
        private TextBox eposta, sifre;
        /// <summary>
        /// Set by each Connect click and kept across rebuilds such as a language switch; a null
        /// from GirisYap or a logout clears it.
        /// </summary>
        private string hata = "";

        public HesapPenceresi()
        {
            ClientSize = new Size(Genislik + 40, 700);
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(panel);
            // Unsubscribing on close stops the static event from keeping a closed form alive and
            // rebuilding it.
            Dil.Degisti += Olustur;
            FormClosed += delegate { Dil.Degisti -= Olustur; };
            Olustur();
        }

        internal void Olustur()
        {
            UrunAyari a = Lisans.Ayar;
            bool en = Dil.En;
            panel.SuspendLayout();
            panel.Controls.Clear();
            Text = a.Ad + " " + Guncelleme.Kisa(a.Surum);
            Yazi(Text, true);
            string logo = Path.Combine(a.LogoKlasoru, a.UrunLogo);
            // The logo is optional; without the file the window is built without it.
            if (File.Exists(logo))
                panel.Controls.Add(new PictureBox { Image = Image.FromFile(logo), SizeMode = PictureBoxSizeMode.AutoSize });
            Yazi(en ? a.AciklamaEn : a.Aciklama);

            Yazi(Dil.T("Hesap", "Account"), true);
            if (!Lisans.Giris)
            {
                Yazi(Dil.T("Hesap bağlı değil.", "Not connected."));
                Yazi(Dil.T("E-posta", "E-mail"));
                panel.Controls.Add(eposta = new TextBox { Width = Genislik / 2 });
                Yazi(Dil.T("Şifre", "Password"));
                panel.Controls.Add(sifre = new TextBox { Width = Genislik / 2, UseSystemPasswordChar = true });
                // A null result from GirisYap becomes an empty error, so no red line appears; the
                // rebuild then shows the new state.
                Dugmeler(new Dugme(Dil.T("Bağlan", "Connect"), () => { hata = Lisans.GirisYap(eposta.Text, sifre.Text) ?? ""; Olustur(); }));
            }
            else
            {
                string bitis = Lisans.Alan("bitis");
                // Paid accounts show the plan name for their level, free ones the free plan name
                // in the current language; an empty end date leaves out the " — ends:" part.
                Yazi(Lisans.Alan("eposta") + " — " + (Lisans.Ucretli ? a.UcretliPlanAdi(Lisans.Seviye) : en ? a.PlanUcretsizEn : a.PlanUcretsiz)
                    + (bitis == "" ? "" : " — " + Dil.T("bitiş: ", "ends: ") + bitis));
                Dugmeler(new Dugme(Dil.T("Bağlantıyı kes", "Disconnect"), () => { Lisans.Cikis(); hata = ""; Olustur(); }));
            }
            if (hata != "")
                Yazi(hata).ForeColor = Color.Firebrick;

            Yazi(en ? a.PlanUcretsizEn : a.PlanUcretsiz, true);
            Yazi(en ? a.UcretsizMetniEn : a.UcretsizMetni);
            Liste(en ? a.UcretsizListeEn : a.UcretsizListe);
            Yazi(en ? a.PlanUcretliEn : a.PlanUcretli, true);
            Yazi(en ? a.UcretliMetniEn : a.UcretliMetni);
            Liste(en ? a.UcretliListeEn : a.UcretliListe);

            Yazi(Dil.T("Güncelleme", "Update"), true);
            Yazi(Guncelleme.Sonuc == "" ? Dil.T("Henüz denetlenmedi.", "Not checked yet.") : Guncelleme.Sonuc);
            // The language button names the other language and switches to it; the Dil.Degisti
            // subscription then rebuilds this window.
            Dugmeler(new Dugme(Dil.T("Kılavuz", "Guide"), () => Lisans.TarayiciAc(a.KilavuzUrl)),
                new Dugme(en ? "Türkçe" : "English", () => Dil.Ayarla(en ? "tr" : "en")),
                new Dugme(a.YayinciUrl, () => Lisans.TarayiciAc(a.YayinciUrl)),
                new Dugme(a.DestekEposta, () => Lisans.TarayiciAc("mailto:" + a.DestekEposta)));
            Yazi(en ? a.SorumlulukEn : a.Sorumluluk);
            Yazi("© " + a.TelifYili + " " + a.Yayinci);
            panel.ResumeLayout();
            panel.Invalidate(true);
        }

        private Label Yazi(string metin, bool baslik = false)
        {
            // MaximumSize with height 0 lets an AutoSize label wrap at Genislik and grow downward;
            // headings get a 10-pixel top margin instead of 2.
            var etiket = new Label { Text = metin, AutoSize = true, MaximumSize = new Size(Genislik, 0), Margin = new Padding(0, baslik ? 10 : 2, 0, 2) };
            if (baslik) etiket.Font = new Font(Font, FontStyle.Bold);
            panel.Controls.Add(etiket);
            return etiket;
        }

        private void Liste(string[] maddeler)
        {
            // A null list adds nothing.
            foreach (string madde in maddeler ?? new string[0])
                Yazi("• " + madde);
        }

        private void Dugmeler(params Dugme[] dugmeler)
        {
            // Buttons wrap to a new line within the row once they pass Genislik.
            var satir = new FlowLayoutPanel { AutoSize = true, MaximumSize = new Size(Genislik, 0) };
            satir.Controls.AddRange(dugmeler);
            panel.Controls.Add(satir);
        }

        /// <summary>
        /// Button that runs the given action on click, so a row can be written inline in Dugmeler
        /// calls.
        /// </summary>
        private class Dugme : Button
        {
            public Dugme(string metin, Action tiklaninca)
            {
                Text = metin;
                AutoSize = true;
                Click += delegate { tiklaninca(); };
            }
        }
    }
}
