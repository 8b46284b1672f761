/*
 * Runs ClearData.exe under Mono in a fresh Sandbox and checks which task files, folders, shortcuts
 * and registry values it removes and which it keeps, and also calls two non-public static methods
 * of ClearData.Program in-process by reflection. Run seeds and verifies the clean-up expected
 * whatever the brand, and each test adds what its brand should remove. The brand comes from the
 * Brand value under HKLM MetaData or, where that names none, from the vendor the WMI stub reads
 * from the sandbox's dmi folder. Windows paths are combined onto Work, the program's working
 * folder, and the run is expected to resolve them there.
 */
namespace Tests
{
    using System;
    using System.IO;
    using System.Reflection;
    using ClearData;
    using Microsoft.Win32;
    using Xunit;

    public class ClearDataTests
    {
        private const string CareCenterGuid = "{AFB52E98-7597-4484-9202-58F0FD3512ED}";
        private const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        private const string UninstallWow = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\";
        private const string OldCareCenter = @"SOFTWARE\OEM\CareCenter";
        private const string MetaData = @"SOFTWARE\OEM\MetaData";
        /// <summary>
        /// These task files must be deleted from the sandbox's System32\Tasks, while the task named
        /// Other beside them must survive, so the test fails if the whole folder is cleared.
        /// </summary>
        private static readonly string[] OwnTasks = { "ACC", "ACCAgent", "ACC_SelfUpgrade", "Upgrade Alririo Care Center Application", "ACCBackgroundApplication", "ACC Feedback Enhance" };

        // Runs ClearData.exe over what every run cleans up, and checks that it went.
        private static string Run(Sandbox box)
        {
            foreach (string task in OwnTasks)
            {
                box.Write(Path.Combine(box.Tasks, task));
            }
            string otherTask = box.Write(Path.Combine(box.Tasks, "Other"));
            // This folder lies outside Root, in the Pictures folder of the run's HOME, which the
            // Sandbox constructor requires to be under the temp path.
            string screenShots = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "ACC FeedBack");
            box.Write(Path.Combine(screenShots, "shot.png"));
            // On a non-Windows host the backslashes are plain characters, so the whole Windows
            // path becomes one folder name inside Work. GetDirectoryName yields that folder, which
            // the run must remove with setup.exe in it.
            string upgrade = Path.GetDirectoryName(box.Write(Path.Combine(box.Work, @"C:\ProgramData\OEM\UpgradeTool\CareCenter_v4", "setup.exe")));

            // The exe path is resolved against RepoRoot, so the ClearData project must already be
            // built in Debug for net48.
            string output = box.Run(Path.Combine("ClearData", "bin", "Debug", "net48", "ClearData.exe"));

            foreach (string task in OwnTasks)
            {
                Assert.False(File.Exists(Path.Combine(box.Tasks, task)), task);
            }
            Assert.True(File.Exists(otherTask));
            Assert.False(Directory.Exists(screenShots));
            Assert.False(Directory.Exists(upgrade));
            return output;
        }

        [Fact]
        public void BrandFromRegistryRemovesItsDataAndKeepsTheRest()
        {
            using (var box = new Sandbox())
            {
                // A Brand containing Gateway selects the Gateway clean-up. No sys_vendor file is
                // written here, so the WMI stub returns no machine.
                Sandbox.SetValue(Registry.LocalMachine, MetaData, "Brand", "Gateway Inc.");
                Sandbox.SetValue(Registry.CurrentUser, @"SOFTWARE\OEM\CareCenter\Settings", "Theme", "Dark");
                Sandbox.SetValue(Registry.CurrentUser, @"SOFTWARE\Wow6432Node\OEM\CareCenter\Log", "CareCenterLog", 1);
                Sandbox.SetValue(Registry.LocalMachine, Uninstall + CareCenterGuid, "DisplayName", "Care Center");
                Sandbox.SetValue(Registry.LocalMachine, UninstallWow + CareCenterGuid, "DisplayName", "Care Center");
                // This second uninstall entry must survive, so only the Care Center GUID entry is
                // removed.
                Sandbox.SetValue(Registry.LocalMachine, Uninstall + "Other", "DisplayName", "Other");
                Sandbox.SetValue(Registry.LocalMachine, @"SOFTWARE\Classes\Applications\CareCenter.exe", "FriendlyAppName", "Care Center");
                // Model and Version share a key: the run must delete Model yet keep Version, so
                // removal goes by value, not by the whole key.
                Sandbox.SetValue(Registry.LocalMachine, OldCareCenter, "Model", "GT-1");
                Sandbox.SetValue(Registry.LocalMachine, OldCareCenter, "Version", "4.0");
                // The mixed separators make \Programs\Gateway one folder under Work holding the
                // shortcut. Sandbox.Run removes USERPROFILE, so the last path is expected exactly
                // as written.
                string[] goneFiles = { @"\Programs\Gateway/Gateway Care Center.lnk", @"C:\Users\Public\Desktop\Gateway Care Center.lnk", @"%USERPROFILE%\Desktop\Gateway Care Center.lnk" };
                string[] goneFolders = { @"C:\OEM\CareCenter", @"C:\ProgramData\OEM\Alririo Registration", @"C:\ProgramData\OEM\Packard Bell Registration", @"C:\ProgramData\OEM\Gateway Registration", "Gateway/Care Center" };
                foreach (string file in goneFiles)
                {
                    box.Write(Path.Combine(box.Work, file));
                }
                foreach (string folder in goneFolders)
                {
                    box.Write(Path.Combine(box.Work, folder, "data"));
                }
                // This file sits beside the shortcut in the brand's start-menu folder and must
                // outlive the run, even though the shortcut goes.
                string keptFile = box.Write(Path.Combine(box.Work, @"\Programs\Gateway", "Readme.txt"));

                string output = Run(box);
                // Run returns the program's standard output. This line records the unpin request
                // for the start-menu shortcut, with the same relative path the test wrote.
                Assert.Contains(@"ShellExecute taskbarunpin \Programs\Gateway/Gateway Care Center.lnk", output);
                foreach (string file in goneFiles)
                {
                    Assert.False(File.Exists(Path.Combine(box.Work, file)), file);
                }
                foreach (string folder in goneFolders)
                {
                    Assert.False(Directory.Exists(Path.Combine(box.Work, folder)), folder);
                }
                Assert.True(File.Exists(keptFile));
                Assert.Null(Sandbox.GetValue(Registry.CurrentUser, @"SOFTWARE\OEM\CareCenter\Settings", "Theme"));
                Assert.Null(Sandbox.GetValue(Registry.LocalMachine, Uninstall + CareCenterGuid, "DisplayName"));
                Assert.Null(Sandbox.GetValue(Registry.LocalMachine, UninstallWow + CareCenterGuid, "DisplayName"));
                Assert.Null(Sandbox.GetValue(Registry.LocalMachine, @"SOFTWARE\Classes\Applications\CareCenter.exe", "FriendlyAppName"));
                Assert.Null(Sandbox.GetValue(Registry.LocalMachine, OldCareCenter, "Model"));
                Assert.Equal("Other", Sandbox.GetValue(Registry.LocalMachine, Uninstall + "Other", "DisplayName"));
                Assert.Equal("4.0", Sandbox.GetValue(Registry.LocalMachine, OldCareCenter, "Version"));
                // On this host the search pattern is taken as one file name, and it must match
                // exactly one log file that the run wrote into Work.
                string log = Assert.Single(Directory.GetFiles(box.Work, @"C:\OEM\ClearData_*.txt"));
                string installed = Path.Combine(box.Work, "Gateway", "Care Center");
                // The log must hold exactly these lines in this order. The second line is the full
                // path of the installed Gateway/Care Center folder, which was seeded through
                // goneFolders.
                Assert.Equal(new[] { "DeleteInstalledFolder start", installed, "installedFolder Exists", "Start to installedFolder.Delete", "installedFolder.Delete finish" }, File.ReadAllLines(log));
            }
        }

        [Fact]
        public void BrandFromWmiAloneRunsItsCleanUp()
        {
            using (var box = new Sandbox())
            {
                // The registry was emptied and no Brand is set, so the Packard Bell vendor that
                // the WMI stub reads picks the brand on its own. The stub trims the trailing
                // newline.
                box.Write(Path.Combine("dmi", "sys_vendor"), "Packard Bell BV\n");
                // GetDirectoryName keeps the folders, not the files, for the asserts, because the
                // run must remove both whole folders.
                string startMenu = Path.GetDirectoryName(box.Write(Path.Combine(box.Work, @"\Programs\Packard Bell", "Packard Bell Care Center.lnk")));
                string installed = Path.GetDirectoryName(box.Write(Path.Combine(box.Work, @"Packard Bell\Care Center", "CareCenter.exe")));

                Run(box);

                Assert.False(Directory.Exists(startMenu));
                Assert.False(Directory.Exists(installed));
            }
        }

        /// <summary>
        /// An empty Brand counts as no brand, so a Gateway vendor still runs the Gateway clean-up
        /// and removes the CareCenter data. With no Brand value and the unknown vendor Contoso Ltd,
        /// that data stays.
        /// </summary>
        [Theory]
        [InlineData("", "Gateway", true)]
        [InlineData(null, "Contoso Ltd", false)]
        public void WmiDecidesWhenTheRegistryNamesNoBrand(string brand, string vendor, bool brandCleanUp)
        {
            using (var box = new Sandbox())
            {
                if (brand != null)
                {
                    Sandbox.SetValue(Registry.LocalMachine, MetaData, "Brand", brand);
                }
                box.Write(Path.Combine("dmi", "sys_vendor"), vendor);
                string database = Path.GetDirectoryName(box.Write(Path.Combine(box.Work, @"C:\OEM\CareCenter", "data")));

                Run(box);

                Assert.Equal(brandCleanUp, !Directory.Exists(database));
            }
        }

        /// <summary>
        /// Finds a non-public static method of ClearData.Program by name and runs it in this
        /// process, not under Mono, so it sees the test's registry and current folder. An exception
        /// it throws arrives wrapped in TargetInvocationException.
        /// </summary>
        private static object Call(string method, params object[] args)
        {
            return typeof(Brand).Assembly.GetType("ClearData.Program").GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        /// <summary>
        /// The Sandbox here only checks the environment and empties the registry. With Model set,
        /// an absent OSFlag or 99 must give true, and 100 must give false.
        /// </summary>
        [Theory]
        [InlineData(null, true)]
        [InlineData(99, true)]
        [InlineData(100, false)]
        public void CheckUpgradeFollowsOSFlag(int? osFlag, bool upgraded)
        {
            using (new Sandbox())
            {
                Sandbox.SetValue(Registry.LocalMachine, OldCareCenter, "Model", "GT-1");
                if (osFlag != null)
                {
                    // An int is stored as a DWORD value.
                    Sandbox.SetValue(Registry.LocalMachine, OldCareCenter, "OSFlag", osFlag.Value);
                }
                // Call returns the bool boxed, and Assert.Equal compares it by value.
                Assert.Equal(upgraded, Call("CheckUpgrade"));
            }
        }

        [Fact]
        public void RecoveryShortcutOfTheBrandGoes()
        {
            using (var box = new Sandbox())
            {
                string link = box.Write(Path.Combine(box.Work, @"Programs\Gateway\Gateway Recovery Management.lnk"));
                string before = Environment.CurrentDirectory;
                // The method runs in this process, and the test expects it to find
                // Programs\Gateway relative to the current folder. That folder is process-wide, so
                // the finally block restores it for other tests.
                Environment.CurrentDirectory = box.Work;
                try
                {
                    Call("DeleteRecoveryShortcut4Win10", Brand.Gateway);
                }
                finally
                {
                    Environment.CurrentDirectory = before;
                }
                Assert.False(File.Exists(link));
            }
        }
    }
}
