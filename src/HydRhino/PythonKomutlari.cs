/*
 * Runs Python scripts shipped with the plugin as Rhino commands, gated by membership tier.
 * PythonKomutu.RunCommand requires a verified licence, then checks Lisans.Izin against the
 * subclass's Gereken, then builds the script path from the plugin folder and runs it with
 * _-RunPythonScript. Each subclass only supplies the command name, script folder and file, an
 * optional required tier and a display name. The licence state comes from the latest
 * Lisans.Baslat; this method does not reread the file.
 */
using System.IO;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;

namespace HydRhino
{
    /// <summary>Eklentiyle gelen bir Python betiğini, üyelik katmanı yetiyorsa çalıştıran komut.</summary>
    public abstract class PythonKomutu : Command
    {
        protected abstract string Klasor { get; }
        protected abstract string Betik { get; }

        /// <summary>Komut için gereken en düşük katman: "demo", "basic" ya da "pro".</summary>
        protected virtual string Gereken { get { return "demo"; } }

        /// <summary>
        /// Display name used only in the tier message; defaults to the command's English name.
        /// </summary>
        protected virtual string OzellikAdi { get { return EnglishName; } }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Checked before the tier, so a user who is not signed in gets the sign-in prompt
            // rather than the tier message.
            if (!Lisans.Giris)
            {
                RhinoApp.WriteLine("HydRhino: kullanmak için studio.example hesabınızı bağlayın (HydRhinoHesap).");
                Lisans.HesapPenceresi();
                return Result.Cancel;
            }
            if (!Lisans.Izin(Gereken))
            {
                // Example: HydStructure needs "pro"; at "basic" Sira gives 1 < 2, so the message
                // names Yapısal (ISO 12215), HydRhino Pro, Boolean membership and the current
                // HydRhino Basic. For a "basic" requirement the third slot names both memberships.
                RhinoApp.WriteLine(string.Format("HydRhino: {0} {1} sürümünde açık ({2}). Şu an: {3}.",
                    OzellikAdi, Lisans.KatmanAdi(Gereken),
                    Gereken == "pro" ? "Boolean üyelik" : "Bool ya da Boolean üyelik",
                    Lisans.KatmanAdi(Lisans.Katman)));
                Lisans.HesapPenceresi();
                return Result.Cancel;
            }
            // Resolves to <plugin folder>\python\hydrhino\HydResistance.py for HydResistance; a
            // missing file fails before anything runs.
            string yol = Path.Combine(HydRhinoPlugIn.Klasor, "python", Klasor, Betik);
            if (!File.Exists(yol))
            {
                RhinoApp.WriteLine("HydRhino: betik bulunamadı: " + yol);
                return Result.Failure;
            }
            // The path is quoted so spaces survive the script parser; a false return from
            // RunScript becomes Failure.
            if (!RhinoApp.RunScript("_-RunPythonScript \"" + yol + "\"", false))
                return Result.Failure;
            return Result.Success;
        }
    }

    /// <summary>
    /// Tiers in this file: HydHydrostatics, HydLines, DeckWizard and HullWizard keep the default
    /// "demo"; HydResistance and HydSeakeeping need "basic"; HydStructure and HydReport need "pro".
    /// Each command has its own Guid.
    /// </summary>
    [Guid("41D2076C-F867-4C72-96CB-E69A9F2BD143")]
    [CommandStyle(Style.ScriptRunner)]
    public class HydHydrostaticsCommand : PythonKomutu
    {
        public override string EnglishName { get { return "HydHydrostatics"; } }
        protected override string Klasor { get { return "hydrhino"; } }
        protected override string Betik { get { return "HydHydrostatics.py"; } }
        protected override string OzellikAdi { get { return "Hidrostatik"; } }
    }

    [Guid("86C92EC7-FAD2-4755-9EC2-4C63192232B0")]
    [CommandStyle(Style.ScriptRunner)]
    public class HydLinesCommand : PythonKomutu
    {
        public override string EnglishName { get { return "HydLines"; } }
        protected override string Klasor { get { return "hydrhino"; } }
        protected override string Betik { get { return "HydLines.py"; } }
        protected override string OzellikAdi { get { return "Endaze"; } }
    }

    [Guid("3BBD81A6-0A9A-496A-8790-59646AACCC86")]
    [CommandStyle(Style.ScriptRunner)]
    public class HydResistanceCommand : PythonKomutu
    {
        public override string EnglishName { get { return "HydResistance"; } }
        protected override string Klasor { get { return "hydrhino"; } }
        protected override string Betik { get { return "HydResistance.py"; } }
        /// <summary>
        /// Refused for "", "demo" or unknown tiers; allowed for basic and pro.
        /// </summary>
        protected override string Gereken { get { return "basic"; } }
        protected override string OzellikAdi { get { return "Direnç"; } }
    }

    [Guid("A9ACD14B-6989-4778-B8CA-042D7DF8BED5")]
    [CommandStyle(Style.ScriptRunner)]
    public class HydStructureCommand : PythonKomutu
    {
        public override string EnglishName { get { return "HydStructure"; } }
        protected override string Klasor { get { return "hydrhino"; } }
        protected override string Betik { get { return "HydStructure.py"; } }
        /// <summary>
        /// Only a "pro" Katman passes, which includes a copy with licensing off.
        /// </summary>
        protected override string Gereken { get { return "pro"; } }
        protected override string OzellikAdi { get { return "Yapısal (ISO 12215)"; } }
    }

    [Guid("F6767090-7703-45CF-856F-CD97F676DB15")]
    [CommandStyle(Style.ScriptRunner)]
    public class HydSeakeepingCommand : PythonKomutu
    {
        public override string EnglishName { get { return "HydSeakeeping"; } }
        protected override string Klasor { get { return "hydrhino"; } }
        protected override string Betik { get { return "HydSeakeeping.py"; } }
        protected override string Gereken { get { return "basic"; } }
        protected override string OzellikAdi { get { return "Denizcilik"; } }
    }

    [Guid("EC95DB77-7D42-4808-BEDF-639F6FD47BFE")]
    [CommandStyle(Style.ScriptRunner)]
    public class HydReportCommand : PythonKomutu
    {
        public override string EnglishName { get { return "HydReport"; } }
        protected override string Klasor { get { return "hydrhino"; } }
        protected override string Betik { get { return "HydReport.py"; } }
        protected override string Gereken { get { return "pro"; } }
        protected override string OzellikAdi { get { return "Karina raporu"; } }
    }

    [Guid("24FADE5A-C6FE-4E8B-81E5-00A5B1A56E21")]
    [CommandStyle(Style.ScriptRunner)]
    public class DeckWizardCommand : PythonKomutu
    {
        public override string EnglishName { get { return "DeckWizard"; } }
        protected override string Klasor { get { return "hydrhino"; } }
        protected override string Betik { get { return "DeckWizard.py"; } }
        protected override string OzellikAdi { get { return "DeckWizard (güverte tiki)"; } }
    }

    [Guid("15FAB390-090A-40C8-9063-D4AAF98217F9")]
    [CommandStyle(Style.ScriptRunner)]
    public class HullWizardCommand : PythonKomutu
    {
        public override string EnglishName { get { return "HullWizard"; } }
        protected override string Klasor { get { return "hydrhino"; } }
        protected override string Betik { get { return "HullWizard.py"; } }
        protected override string OzellikAdi { get { return "HullWizard (karina tasarımı)"; } }
    }

    /// <summary>
    /// Hidden alias: inherits DeckWizard's script, folder, tier and display name, changing only the
    /// command name.
    /// </summary>
    [Guid("8E4B2D71-6C3A-4F95-B1D0-3A7E5C9F2B46")]
    [CommandStyle(Style.Hidden | Style.ScriptRunner)]
    public class HydTikCommand : DeckWizardCommand
    {
        public override string EnglishName { get { return "HydTik"; } }
    }
}
