namespace Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using Microsoft.Win32;
    using Xunit;

    // A throw-away folder for one run of a program: its working folder, SystemRoot and DMI data.
    // HOME and the registry are the throw-away ones that the test command gives the whole run;
    // the registry is emptied here.
    public sealed class Sandbox : IDisposable
    {
        public static readonly string RepoRoot = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));
        public readonly string Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public Sandbox()
        {
            foreach (string name in new[] { "HOME", "MONO_REGISTRY_PATH" })
            {
                Assert.StartsWith(Path.GetTempPath(), Environment.GetEnvironmentVariable(name) ?? "");
            }
            foreach (RegistryKey hive in new[] { Registry.LocalMachine, Registry.CurrentUser, Registry.Users })
            {
                foreach (string name in hive.GetSubKeyNames())
                {
                    hive.DeleteSubKeyTree(name);
                }
            }
            Directory.CreateDirectory(Work);
        }

        public string Work
        {
            get { return Path.Combine(Root, "work"); }
        }

        public string Tasks
        {
            get { return Path.Combine(Root, "SystemRoot", "System32", "Tasks"); }
        }

        // Writes a file under Root, or at an absolute path, with its folders.
        public string Write(string path, string text = "")
        {
            path = Path.Combine(Root, path);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        // Registry.SetValue and GetValue leave their keys open, and Mono then keeps their values
        // from before a run: these close them.
        public static void SetValue(RegistryKey hive, string key, string name, object value)
        {
            using (RegistryKey subKey = hive.CreateSubKey(key))
            {
                subKey.SetValue(name, value);
            }
        }

        public static object GetValue(RegistryKey hive, string key, string name)
        {
            using (RegistryKey subKey = hive.OpenSubKey(key))
            {
                return subKey == null ? null : subKey.GetValue(name);
            }
        }

        // Starts a program as its users do, with stubs/ first on PATH, and returns what it printed.
        public string Run(string exe)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(RepoRoot, exe) + "\"")
            {
                WorkingDirectory = Work,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            start.Environment["SystemRoot"] = Path.Combine(Root, "SystemRoot");
            start.Environment["DMI_ID_DIR"] = Path.Combine(Root, "dmi");
            start.Environment["PATH"] = Path.Combine(RepoRoot, "stubs") + Path.PathSeparator + start.Environment["PATH"];
            start.Environment.Remove("USERPROFILE");
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
