/*
 * Defines the plugin's general commands. HydRhino forces a toolbar reinstall and prints the
 * command list, the plan summary and this machine's tier; HydRhinoAraclar is a hidden alias that
 * inherits all of that. HydRhinoHesap, HydRhinoGuncelle and HydHelp each call Lisans.Baslat first,
 * which installs the product settings once and rereads the licence file, before opening the
 * account window, starting an update check or opening the guide in a browser.
 */
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;

namespace HydRhino
{
    [Guid("1F7E6C10-FF44-4F7B-A901-F74C157DFE44")]
    [CommandStyle(Style.ScriptRunner)]
    public class HydRhinoCommand : Command
    {
        public override string EnglishName { get { return "HydRhino"; } }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // true recopies and reopens the toolbar even when the stored marker matches.
            AracCubugu.Hazirla(true);
            RhinoApp.WriteLine("HydRhino {0} ({1}) — komutlar: HydHydrostatics, HydLines, HydResistance, HydStructure, HydSeakeeping, HydReport, HullWizard, DeckWizard, HydRhinoHesap, HydRhinoGuncelle, HydHelp", "6.0.0.0", "2026-10-28 04:05");
            RhinoApp.WriteLine("  Demo (ücretsiz üye): HydHydrostatics, HydLines tam; HullWizard ve DeckWizard temel · Basic (Bool): + HullWizard, DeckWizard tam, HydResistance, HydSeakeeping · Pro (Boolean): + HydStructure, HydReport");
            string katman = Lisans.Katman;
            // Katman is "" only when licensing is enforced and nobody is signed in; with
            // enforcement off it is "pro", so the developer-copy suffix is added.
            RhinoApp.WriteLine("  Bu bilgisayar: {0}", katman == ""
                ? "hesap bağlı değil (HydRhinoHesap)"
                : Lisans.KatmanAdi(katman) + (Lisans.Zorunlu ? "" : " (geliştirici kopyası — lisans denetimi kapalı)"));
            return Result.Success;
        }
    }

    [Guid("E7BC9892-1842-4F9C-869E-7E0E6DC1BB1E")]
    [CommandStyle(Style.Hidden | Style.ScriptRunner)]
    public class HydRhinoAraclarCommand : HydRhinoCommand
    {
        public override string EnglishName { get { return "HydRhinoAraclar"; } }
    }

    [Guid("38B9B489-EF27-411B-A09F-860B40B13BDF")]
    public class HydRhinoHesapCommand : Command
    {
        public override string EnglishName { get { return "HydRhinoHesap"; } }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Lisans.Baslat();
            Lisans.HesapPenceresi();
            return Result.Success;
        }
    }

    [Guid("5D2A8E61-37C4-4B9F-A0E2-9C6B1F4D7A38")]
    public class HydRhinoGuncelleCommand : Command
    {
        public override string EnglishName { get { return "HydRhinoGuncelle"; } }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Lisans.Baslat();
            RhinoApp.WriteLine("HydRhino {0}: güncelleme denetleniyor… (sonuç: komut satırı ve HydRhinoHesap penceresi)", PrilaVan.Guncelleme.Kisa("6.0.0.0"));
            // The first argument is true for an "rhi" install; the second is true here, whereas
            // the check started by the first Baslat passes false.
            PrilaVan.Guncelleme.DenetleAsync(PrilaVan.Guncelleme.KurulumTuru == "rhi", true);
            Lisans.HesapPenceresi();
            return Result.Success;
        }
    }

    [Guid("7C4E2B19-5A63-4D8E-9F17-B2D06A3C81E5")]
    public class HydHelpCommand : Command
    {
        public override string EnglishName { get { return "HydHelp"; } }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Lisans.Baslat();
            PrilaVan.Lisans.TarayiciAc("https://studio.example/araclar/hydrhino/kilavuz/");
            return Result.Success;
        }
    }
}
