using System.IO;
using Xunit;

namespace Tests
{
    public class MinoLiaTests
    {
        const string Green = "srgb(144,238,144)", Red = "srgb(205,92,92)";

        static string Tool(string name, bool installed) { return "+" + name + "\n" + name + ".exe\n" + (installed ? "true" : "false") + "\ninstall_" + name + ".exe\n"; }

        // Starts minoLia from its program folder and opens the ToolKit with a click on &Tools.
        static string OpenToolKit(Site site, out string main)
        {
            site.Start("minoLia.exe", "");
            main = X.Window("minoLia");
            X.Click(main, 1);
            return X.Window("ToolKit");
        }

        [Fact]
        public void ToolsShowsTheServersToolsAndClosingRecordsTheInstalledOnes()
        {
            using (Site site = new Site("001_minoLia"))
            {
                string ini = "1.0\n*Office\n" + Tool("Notes", true) + Tool("Calc", false) + "*Network\n" + Tool("Ping", false);
                site.Write(Path.Combine(site.Remote, "remote", "Tools", "Tools.ini"), ini);
                site.Write(Path.Combine(site.Program, "Tools", "Calc", "Calc.exe"), "");
                string main;
                string toolKit = OpenToolKit(site, out main);

                X.Window("Please wait...");
                Assert.Equal(ini, File.ReadAllText(Path.Combine(site.Program, "Tools", "Tools.ini")));
                Assert.Equal(Green, X.Colour(X.Window("Notes")));
                Assert.Equal(Red, X.Colour(X.Window("Calc")));
                X.Key(X.Window("Office"), "ctrl+Tab");
                Assert.Equal(Red, X.Colour(X.Window("Ping")));

                X.Close(toolKit);
                Assert.True(X.Gone("ToolKit"));
                Assert.Equal(ini.Replace(Tool("Calc", false), Tool("Calc", true)), File.ReadAllText(Path.Combine(site.Program, "Tools", "Tools.ini")).Replace("\r", ""));
                X.Click(main, 1);
                X.Window("ToolKit");
            }
        }
    }
}
