/*
 * UI tests that start minoLia, open the ToolKit through the Tools menu and check both what it
 * shows and what it writes to Tools.ini. Tools.ini starts with a version line. Each "*" line
 * starts a section, and each tool is a four-line entry. The server's copy sits under Remote, and
 * the local copy under the program's Tools folder. Window titles find each tool, and a sampled
 * pixel colour gives its state.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class MinoLiaTests
    {
        /// <summary>
        /// Colours as the pixel sample prints them: green marks a tool shown as installed, red one
        /// shown as not installed.
        /// </summary>
        const string Green = "srgb(144,238,144)", Red = "srgb(205,92,92)";

        /// <summary>
        /// Tool("Notes", true) gives "+Notes\nNotes.exe\ntrue\ninstall_Notes.exe\n", so Replace can
        /// swap a whole entry.
        /// </summary>
        static string Tool(string name, bool installed) { return "+" + name + "\n" + name + ".exe\n" + (installed ? "true" : "false") + "\ninstall_" + name + ".exe\n"; }

        // Starts minoLia from its program folder and opens the ToolKit with a click on &Tools.
        static string OpenToolKit(Site site, out string main)
        {
            site.Start("minoLia.exe", "");
            main = X.Window("minoLia");
            // Button 1 at (10,10) falls inside the Tools item, which sits at the window's top left
            // and measures 48 by 20.
            X.Click(main, 1);
            return X.Window("ToolKit");
        }

        [Fact]
        public void ToolsShowsTheServersToolsAndClosingRecordsTheInstalledOnes()
        {
            using (Site site = new Site("minoLia"))
            {
                string ini = "1.0\n*Office\n" + Tool("Notes", true) + Tool("Calc", false) + "*Network\n" + Tool("Ping", false);
                site.Write(Path.Combine(site.Remote, "remote", "Tools", "Tools.ini"), ini);
                // Calc.exe exists on disk while its entry says false, and Notes says true with no
                // exe, so display and disk disagree on purpose.
                site.Write(Path.Combine(site.Program, "Tools", "Calc", "Calc.exe"), "");
                string main;
                string toolKit = OpenToolKit(site, out main);

                X.Window("Please wait...");
                // With no local Tools.ini yet, opening copies the server's file byte for byte.
                Assert.Equal(ini, File.ReadAllText(Path.Combine(site.Program, "Tools", "Tools.ini")));
                // The colours follow the ini flags, not the disk: Notes is green with no exe, and
                // Calc is red with one.
                X.AssertColour(Green, X.Window("Notes"));
                X.AssertColour(Red, X.Window("Calc"));
                // ctrl+Tab moves from the Office section to the next one, Network, where Ping is
                // listed.
                X.Key(X.Window("Office"), "ctrl+Tab");
                X.AssertColour(Red, X.Window("Ping"));

                X.Close(toolKit);
                Assert.True(X.Gone("ToolKit"));
                // On close the flags are rewritten from disk: Notes true becomes false, Calc false
                // becomes true, and Ping stays false. "\r" is stripped because the rewrite may use
                // CRLF.
                Assert.Equal(ini.Replace(Tool("Notes", true), Tool("Notes", false)).Replace(Tool("Calc", false), Tool("Calc", true)), File.ReadAllText(Path.Combine(site.Program, "Tools", "Tools.ini")).Replace("\r", ""));
                // A second click must open a new ToolKit after the first one closed.
                X.Click(main, 1);
                X.Window("ToolKit");
            }
        }

        [Fact]
        public void ANewerToolsIniReplacesTheLocalOneAndUpdateToolsFetchesItAgain()
        {
            using (Site site = new Site("minoLia"))
            {
                string local = Path.Combine(site.Program, "Tools", "Tools.ini"), remote = Path.Combine(site.Remote, "remote", "Tools", "Tools.ini");
                site.Write(local, "1.0\n*Office\n" + Tool("Notes", false));
                site.Write(remote, "1.0\n*Office\n" + Tool("Calc", false));
                string main;
                string toolKit = OpenToolKit(site, out main);

                X.Window("Notes");
                // Both copies are version 1.0, so the local file is kept and Notes, not Calc, is
                // shown.
                Assert.Equal("1.0\n*Office\n" + Tool("Notes", false), File.ReadAllText(local).Replace("\r", ""));

                X.Close(toolKit);
                Assert.True(X.Gone("ToolKit"));
                // Raising the server copy to 2.0 makes the next opening replace the local file.
                site.Write(remote, "2.0\n*Office\n" + Tool("Calc", false));
                X.Click(main, 1);
                toolKit = X.Window("ToolKit");
                X.Window("Calc");
                Assert.Equal(File.ReadAllText(remote), File.ReadAllText(local).Replace("\r", ""));

                site.Write(remote, "2.0\n*Office\n" + Tool("Ping", false));
                // A click at (10,10) of the ToolKit fetches the server file even though its
                // version is still 2.0.
                X.Click(toolKit, 1);
                X.Window("Ping");
                Assert.Equal(File.ReadAllText(remote), File.ReadAllText(local).Replace("\r", ""));

                string ini = File.ReadAllText(remote);
                // With the server file gone the fetch fails, and the local copy must come through
                // unchanged.
                File.Delete(remote);
                X.Click(toolKit, 1);
                X.Close(toolKit);
                Assert.True(X.Gone("ToolKit"));
                Assert.Equal(ini, File.ReadAllText(local).Replace("\r", ""));
            }
        }

        [Fact]
        public void LeftClickLaunchesAnInstalledToolOrForgetsAMissingOne()
        {
            using (Site site = new Site("minoLia"))
            {
                site.Write(Path.Combine(site.Remote, "remote", "Tools", "Tools.ini"), "1.0\n*Office\n" + Tool("Notes", true) + Tool("Calc", true));
                site.Script(Path.Combine(site.Program, "Tools", "Notes", "Notes.exe"), "echo started > \"$(dirname \"$0\")/started.log\"");
                // The Calc folder exists but holds no Calc.exe, only a placeholder file.
                site.Write(Path.Combine(site.Program, "Tools", "Calc", "left.txt"), "");
                string main;
                OpenToolKit(site, out main);

                X.Click(X.Window("Notes"), 1);
                // The launch is asynchronous, so the test polls for the log the script writes.
                Site.WaitFor(() => File.Exists(Path.Combine(site.Program, "Tools", "Notes", "started.log")));
                Assert.True(File.Exists(Path.Combine(site.Program, "Tools", "Notes", "started.log")));

                X.Click(X.Window("Calc"), 1);
                X.Key(X.Window("Application not found"), "Return");
                Assert.True(X.Gone("Application not found"));
                // Confirming the not-found message deletes the tool's whole folder, and Calc turns
                // red.
                Assert.False(Directory.Exists(Path.Combine(site.Program, "Tools", "Calc")));
                X.AssertColour(Red, X.Window("Calc"));
            }
        }

        [Fact]
        public void RightClickAnsweredYesRemovesATool()
        {
            using (Site site = new Site("minoLia"))
            {
                site.Write(Path.Combine(site.Remote, "remote", "Tools", "Tools.ini"), "1.0\n*Office\n" + Tool("Notes", true));
                site.Write(Path.Combine(site.Program, "Tools", "Notes", "Notes.exe"), "");
                string main;
                OpenToolKit(site, out main);

                // Button 3 opens the confirmation, and Return accepts it.
                X.Click(X.Window("Notes"), 3);
                X.Key(X.Window("Remove?"), "Return");
                Assert.True(X.Gone("Remove?"));
                Assert.False(Directory.Exists(Path.Combine(site.Program, "Tools", "Notes")));
                X.AssertColour(Red, X.Window("Notes"));
            }
        }
    }
}
