/*
 * Runs StartupAppRestore.exe under Mono in a Sandbox against INI configs in the common alririo
 * folder and in users' AppData\Local. It then checks which Run registry values and Startup
 * shortcuts were restored, which CareCenter data and task folders were deleted, and what was kept.
 * The last test reads MUI strings under several UI cultures. Entry builds one INI section per
 * startup item. The folders lie outside Sandbox.Root, so each test deletes them in a finally
 * block. Run keys and the Startup folder are created before each run, and key handles are disposed
 * at once.
 */
namespace Tests
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using Microsoft.Win32;
    using StartupAppRestore;
    using Xunit;

    public class StartupAppRestoreTests
    {
        /// <summary>
        /// This Run key is checked under HKLM, HKCU or a user's hive in HKU, depending on the
        /// entry's StartupType and its owner.
        /// </summary>
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        /// <summary>
        /// The SID of the second user's ProfileList entry and of its hive under HKU.
        /// </summary>
        private const string Sid = "S-1-5-21-1001";
        private static readonly string Exe = Path.Combine("StartupAppRestore", "bin", "Debug", "net48", "StartupAppRestore.exe");
        /// <summary>
        /// This folder is outside Sandbox.Root, so Dispose does not remove it and the tests delete
        /// it themselves.
        /// </summary>
        private static readonly string CommonFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "alririo");

        /// <summary>
        /// Builds one section, closed by a blank line. The command is the last argument but fills
        /// CommandData, and it defaults to empty. Entry("Backup", app, "Reg_HKLMRun", "Delay",
        /// "backup.exe") gives [Backup], AliasName=Backup, RegValueType=String, FilePath=app,
        /// CommandData=backup.exe, StartupType=Reg_HKLMRun, Action=Delay.
        /// </summary>
        private static string Entry(string alias, string filePath, string startupType, string action, string command = "")
        {
            return string.Format("[{0}]\nAliasName={0}\nRegValueType=String\nFilePath={1}\nCommandData={2}\nStartupType={3}\nAction={4}\n\n", alias, filePath, command, startupType, action);
        }

        [Fact]
        public void CommonConfigIsRestoredAndItsFoldersGo()
        {
            using (var box = new Sandbox())
            {
                try
                {
                    string app = box.Write("app.exe");
                    string config = Path.Combine(CommonFolder, "CareCenter", "TuneUp", "Config");
                    // There are four items. Updater (Disable) and Backup (Delay) must come back as
                    // HKLM Run values holding their CommandData. Notes.lnk must reappear in the
                    // Startup folder. Missing, whose FilePath names no file, must not be restored.
                    box.Write(Path.Combine(config, "CommonConfig.ini"), Entry("Updater", app, "Reg_HKLMRun", "Disable", app + " /silent")
                        + Entry("Notes.lnk", app, "FolderAppdata", "Disable")
                        + Entry("Backup", app, "Reg_HKLMRun", "Delay", "backup.exe")
                        + Entry("Missing", app + ".gone", "Reg_HKLMRun", "Disable", "missing.exe"));
                    // The shortcut that Notes.lnk names sits beside the config and is expected in
                    // Startup afterwards.
                    box.Write(Path.Combine(config, "Notes.lnk"));
                    box.Write(Path.Combine(config, "Backup.xml"));
                    // The run must delete this CareCenter task folder whole.
                    box.Write(Path.Combine(box.Tasks, "CareCenter", "Backup"));
                    // This file is in alririo but outside CareCenter, because only the CareCenter
                    // subfolder may go.
                    string kept = box.Write(Path.Combine(CommonFolder, "keep.txt"));
                    // The Startup folder is under the roaming application data of the run's HOME,
                    // and it must exist before the run.
                    string startup = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft\Windows\Start Menu\Programs\Startup");
                    Directory.CreateDirectory(startup);
                    // Disposed at once, so the key is not held open across the run.
                    Registry.LocalMachine.CreateSubKey(RunKey).Dispose();

                    box.Run(Exe);

                    Assert.Equal(app + " /silent", Sandbox.GetValue(Registry.LocalMachine, RunKey, "Updater"));
                    Assert.Equal("backup.exe", Sandbox.GetValue(Registry.LocalMachine, RunKey, "Backup"));
                    Assert.Null(Sandbox.GetValue(Registry.LocalMachine, RunKey, "Missing"));
                    Assert.True(File.Exists(Path.Combine(startup, "Notes.lnk")));
                    Assert.False(Directory.Exists(Path.Combine(box.Tasks, "CareCenter")));
                    Assert.False(Directory.Exists(Path.Combine(CommonFolder, "CareCenter")));
                    Assert.True(File.Exists(kept));
                }
                finally
                {
                    Directory.Delete(CommonFolder, true);
                }
            }
        }

        [Fact]
        public void EachUsersConfigIsRestoredIntoItsOwnHive()
        {
            using (var box = new Sandbox())
            {
                // The current profile is the user whose items go to HKCU. The profile named other
                // sits beside it and is reached only through ProfileList.
                string me = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                string other = Path.Combine(Path.GetDirectoryName(me), "other");
                string[] users = { me, other };
                string[] aliases = { "Mine", "Theirs" };
                try
                {
                    string app = box.Write("app.exe");
                    // Maps Sid to the other profile, so that profile's LocalConfig.ini is expected
                    // to restore into HKU\Sid.
                    Sandbox.SetValue(Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList\" + Sid, "ProfileImagePath", other);
                    Registry.CurrentUser.CreateSubKey(RunKey).Dispose();
                    Registry.Users.CreateSubKey(Sid + @"\" + RunKey).Dispose();
                    for (int i = 0; i < users.Length; i++)
                    {
                        // Each profile gets one Reg_HKCURun item named after it, with CommandData
                        // Mine.exe or Theirs.exe.
                        box.Write(Path.Combine(users[i], "AppData", "Local", "CareCenter", "TuneUp", "Config", "LocalConfig.ini"), Entry(aliases[i], app, "Reg_HKCURun", "Disable", aliases[i] + ".exe"));
                        // This Roaming CareCenter data must go, while the Local keep.txt beside it
                        // must stay.
                        box.Write(Path.Combine(users[i], "AppData", "Roaming", "CareCenter", "settings.xml"));
                        box.Write(Path.Combine(users[i], "AppData", "Local", "keep.txt"));
                    }

                    box.Run(Exe);

                    Assert.Equal("Mine.exe", Sandbox.GetValue(Registry.CurrentUser, RunKey, "Mine"));
                    Assert.Equal("Theirs.exe", Sandbox.GetValue(Registry.Users, Sid + @"\" + RunKey, "Theirs"));
                    // Theirs must land only in its own hive and not also in HKCU.
                    Assert.Null(Sandbox.GetValue(Registry.CurrentUser, RunKey, "Theirs"));
                    foreach (string user in users)
                    {
                        Assert.False(Directory.Exists(Path.Combine(user, "AppData", "Local", "CareCenter")));
                        Assert.False(Directory.Exists(Path.Combine(user, "AppData", "Roaming", "CareCenter")));
                        Assert.True(File.Exists(Path.Combine(user, "AppData", "Local", "keep.txt")));
                    }
                }
                finally
                {
                    foreach (string user in users)
                    {
                        Directory.Delete(Path.Combine(user, "AppData"), true);
                    }
                }
            }
        }

        // A user's config restores no machine-wide entry, and one that finds no hive for its user
        // writes nowhere else and is kept.
        [Fact]
        public void UsersConfigRestoresOnlyIntoItsOwnUser()
        {
            using (var box = new Sandbox())
            {
                // The folder that holds user profiles, which is the parent of the current profile.
                string users = Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
                string[] names = { "other", "stranger", "away" };
                // By index: other is mapped to Sid but asks for HKLM, stranger has no ProfileList
                // entry, and away has one, S-1-5-21-1002, but gets no hive under HKU.
                string[] types = { "Reg_HKLMRun", "Reg_HKCURun", "Reg_HKCURun" };
                string[] configs = new string[names.Length];
                try
                {
                    string app = box.Write("app.exe");
                    Sandbox.SetValue(Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList\" + Sid, "ProfileImagePath", Path.Combine(users, "other"));
                    Sandbox.SetValue(Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList\S-1-5-21-1002", "ProfileImagePath", Path.Combine(users, "away"));
                    Registry.CurrentUser.CreateSubKey(RunKey).Dispose();
                    Registry.LocalMachine.CreateSubKey(RunKey).Dispose();
                    // Only Sid gets a hive. The HKLM and HKCU Run keys exist so that a write to
                    // the wrong place would show.
                    Registry.Users.CreateSubKey(Sid + @"\" + RunKey).Dispose();
                    for (int i = 0; i < names.Length; i++)
                    {
                        configs[i] = box.Write(Path.Combine(users, names[i], "AppData", "Local", "CareCenter", "TuneUp", "Config", "LocalConfig.ini"), Entry(names[i], app, types[i], "Disable", names[i] + ".exe"));
                    }

                    box.Run(Exe);

                    // The HKLM item from other's config must not reach HKLM.
                    Assert.Null(Sandbox.GetValue(Registry.LocalMachine, RunKey, "other"));
                    // stranger, with no profile mapping, must not fall back to HKCU. Its config
                    // must remain, and so must away's, which has no hive.
                    Assert.Null(Sandbox.GetValue(Registry.CurrentUser, RunKey, "stranger"));
                    Assert.True(File.Exists(configs[1]));
                    Assert.True(File.Exists(configs[2]));
                }
                finally
                {
                    foreach (string name in names)
                    {
                        Directory.Delete(Path.Combine(users, name), true);
                    }
                }
            }
        }

        [Theory]
        [InlineData("pt-BR", "Aplicativos de inicialização")]
        [InlineData("nb-NO", "Oppstartsapplikasjoner")]
        [InlineData("fr-FR", "Applications de démarrage")]
        [InlineData("sw-KE", "Startup applications")]
        public void MUIPicksItsStringsByUICulture(string culture, string startupApps)
        {
            // The UI culture belongs to the thread and outlives the test, so it is saved and then
            // restored in finally.
            CultureInfo before = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            try
            {
                // MUI is built after the culture change. sw-KE is expected to get the English
                // text.
                Assert.Equal(startupApps, new MUI().MUI_StartupApps);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = before;
            }
        }
    }
}
