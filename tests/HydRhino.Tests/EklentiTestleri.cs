/*
 * Tests the HydRhino plug-in as Ortam loaded it once. The tests cover the toolbar file copied to
 * app data and shown at load, its repair when a button script is missing, the report of the
 * toolbar command, and the help command.
 */
using System.IO;
using Rhino;
using Xunit;

namespace HydRhino.Tests
{
    public class EklentiTestleri
    {
        [Fact]
        public void YuklenirkenAracCubuguAcilirHesapPenceresiGelirEksikDugmeYenidenKopyalanir()
        {
            // Ortam's static constructor has already loaded the plug-in and run its first idle
            // moment.
            Assert.True(Ortam.Yuklendi);
            Assert.Contains("Toolbar shown: HydRhino", Ortam.IlkCikti);
            Ortam.Pencere();
            string kopya = Ortam.AppData("BOOL", "HydRhino", "HydRhino.rui");
            Assert.Equal(kopya, RhinoApp.ToolbarFiles.FindByName("hydrhino", true).Path);
            Assert.Equal("d384d1bb651e", HydRhinoPlugIn.Instance.Settings.GetString("AracCubuguSurumu", ""));

            // With an intact copy Hazirla(false) prints nothing; once one button script is
            // removed, it copies the file again and shows the toolbar.
            Assert.Equal("", Ortam.Cikti(() => AracCubugu.Hazirla(false)));
            File.WriteAllText(kopya, File.ReadAllText(kopya).Replace("<script>! _HydHelp</script>", ""));
            Assert.Contains("Toolbar shown: HydRhino", Ortam.Cikti(() => AracCubugu.Hazirla(false)));
            Assert.Contains("<script>! _HydHelp</script>", File.ReadAllText(kopya));
        }

        [Theory, InlineData("HydRhino"), InlineData("_HydRhinoAraclar")]
        public void HydRhinoAracCubugunuYenilerSurumuKomutlariKatmanlariYazar(string komut)
        {
            string kopya = Ortam.AppData("BOOL", "HydRhino", "HydRhino.rui");
            // An emptied copy must be rewritten by either spelling of the command.
            File.WriteAllText(kopya, "");
            string cikti = Ortam.Komut(komut, true);
            Assert.Contains("<script>! _HydHelp</script>", File.ReadAllText(kopya));
            Assert.Contains("HydRhino 6.0.0.0", cikti);
            Assert.Contains("HydRhinoGuncelle, HydHelp", cikti);
            Assert.Contains("Pro (Boolean): + HydStructure, HydReport", cikti);
            Assert.Contains("Bu bilgisayar: hesap bağlı değil (HydRhinoHesap)", cikti);
        }

        [Fact]
        public void HydHelpKilavuzAdresiniTarayiciyaVerir()
        {
            Assert.Contains("https://studio.example/araclar/hydrhino/kilavuz/", Ortam.Komut("HydHelp", true));
        }
    }
}
