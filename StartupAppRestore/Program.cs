/*
 * Re-enables startup entries recorded in INI config files, then removes the tool's working data
 * and scheduled tasks. Main calls RestoreAllSetting, which first processes the machine-wide
 * CommonConfig.ini and deletes the common work folder. It then runs RestoreSettingOtherUsers over
 * every folder beside the current profile, deletes the CareCenter folder under common application
 * data, and finally deletes the CareCenter task folder. Each INI section describes one entry:
 * RestoreINIFileSetting re-creates it through EnableConfig as a Run registry value or as a file
 * copied back into a Startup folder, and RemoveTask deletes its delay task. Config files are read
 * before their folders are deleted, so that order must be kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;//DialogResult

namespace StartupAppRestore
{
    class Program
    {       
        #region Constants definition
        /// <summary>
        /// Relative path appended to each profile's AppData\Local in RestoreSettingOtherUsers,
        /// giving for example &lt;profile&gt;\AppData\Local\CareCenter\TuneUp.
        /// </summary>
        private static readonly string str_WorkingFolder = Path.Combine("CareCenter", "TuneUp");

        /// <summary>
        /// Key names read inside each INI section. A section name identifies one startup entry and
        /// also names its scheduled task and task XML file.
        /// </summary>
        public static class ConfigSectionName
        {
            public const string AliasName = "AliasName";
            public const string RegValueType = "RegValueType";
            public const string FilePath = "FilePath";
            public const string CommandData = "CommandData";
            public const string StartupType = "StartupType";
            public const string Action = "Action";
            public const string DelayTime = "DelayTime";
        }
        /// <summary>
        /// Registry paths are relative to a hive (HKCU, HKLM or a user SID under HKEY_USERS);
        /// str_StartupFolder is relative to ApplicationData or CommonApplicationData.
        /// </summary>
        public static class Constants
        {
            public const string str_RegRun = @"Software\Microsoft\Windows\CurrentVersion\Run";
            public const string str_RegRunOnce = @"Software\Microsoft\Windows\CurrentVersion\RunOnce";
            public const string str_RegWow6432Run = @"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Run";
            public const string str_RegWow6432RunOnce = @"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\RunOnce";
            public const string str_RegProfileList = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList";
            public const string str_StartupFolder = @"Microsoft\Windows\Start Menu\Programs\Startup";
        }
        #endregion 

        #region Native Win32API functions imports for INI setting operations
        /// <summary>
        /// String overload used only to list section names. With a null section and key, the API
        /// writes every name into the buffer, each followed by a NUL, and the list ends with an
        /// extra NUL.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileStringW", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, string lpReturnString, int nSize, string lpFilename);

        /// <summary>
        /// Used for single values. It copies at most size minus one characters plus a NUL, so
        /// longer values arrive truncated, and with a null default a missing key yields an empty
        /// string.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Called with a null key to delete a whole section from the file.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        #endregion

        #region Native Win32API for get login user token and load/unload user profile
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct ProfileInfo
        {
            public int dwSize;
            public int dwFlags;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpUserName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpProfilePath;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpDefaultPath;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpServerName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpPolicyPath;
            public IntPtr hProfile;
        }

        [DllImport("userenv.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool LoadUserProfile(
            IntPtr hToken,
            ref ProfileInfo lpProfileInfo);

        [DllImport("userenv.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool UnloadUserProfile(
                IntPtr hToken,
                IntPtr lpProfileInfo);
        #endregion


        /// <summary>
        /// Parsed case-insensitively from each section's Action key; only Delay leads to task
        /// removal.
        /// </summary>
        public enum OperationTypes
        {
            Enable,
            Delay,
            Disable
        }

        /// <summary>
        /// Parsed case-insensitively from each section's StartupType key, so the INI text must
        /// match a member name. EnableConfig has cases only for HKCU Run, HKLM Run, the Wow6432Node
        /// Run key and the two Startup folders; every other member returns false.
        /// </summary>
        private enum StartupType
        {
            Reg_HKCURun,
            Reg_HKCURunOnce,
            Reg_HKLMRun,
            Reg_HKLMRunOnce,
            Reg_HKLMWow6432Run,
            Reg_HKLMWow6432RunOnce,
            FolderAppdata,
            FolderCommonAppdata,
            removed,
            other
        }

        /// <summary>
        /// Chooses how DeleteFilesFolders finds its target: Common always uses the common work
        /// folder, and Users uses the path passed in.
        /// </summary>
        public enum FolderType
        {
            Common,
            Users
        }

        public static void Main(string[] args)
        {
           
            // Passes true, so every section whose FilePath still exists is re-enabled as well as
            // having its task cleaned up.
            RestoreAllSetting(true);
        }
 
        #region Check startup MSI process
        
        /// <summary>
        /// Builds the reset prompt and shows it as a Yes/No box. The box is owned by a visible
        /// msiexec window when exactly one exists, and otherwise by a new topmost form.
        /// </summary>
        private static DialogResult ShowMessageInfo()
        {
            string str_Title = "Care Center";
            string str_appName = MUI.Instance.MUI_StartupApps;
            string str_Content = MUI.Instance.MUI_CheckContent;

            DialogResult _result = DialogResult.None;
            NativeWindow window=new NativeWindow();
            try
            {
                var msiProcesses = Process.GetProcessesByName("msiexec");

                // Writes to the console the name of each msiexec process that has no main window;
                // this loop does not affect the choice of owner below.
                for (int i = 0; i < msiProcesses.Count(); i++)
			    {
                    if (msiProcesses[i].MainWindowHandle == IntPtr.Zero)
                    {
                        Console.WriteLine(msiProcesses[i].ProcessName);
                    }
			    }

                // Picks the handle of the single msiexec process that has a window. With none this
                // yields IntPtr.Zero; with more than one, SingleOrDefault throws, the catch
                // swallows it, and the method returns DialogResult.None.
                var msiWindow = Process.GetProcessesByName("msiexec")
                    .Where(p => p.MainWindowHandle != IntPtr.Zero)
                    .Select(p => p.MainWindowHandle)
                    .SingleOrDefault();

                if (msiWindow == IntPtr.Zero)
                {
                    // With no installer window, a new TopMost form is the owner so the box appears
                    // above other windows.
                    _result = MessageBox.Show(new Form() { TopMost = true }, string.Format(str_Content, str_appName), str_Title, MessageBoxButtons.YesNo);
                }
                else
                {
                    // Wraps the installer's window handle so it can act as the owner, keeping the
                    // box in front of that window.
                    window.AssignHandle(msiWindow);
               
                    _result = MessageBox.Show(window, string.Format(str_Content, str_appName), str_Title, MessageBoxButtons.YesNo);
                }
            }
            catch { }
            finally
            {
                // Detaches the wrapper from the handle without destroying the installer's window;
                // this also runs when no handle was assigned.
                window.ReleaseHandle();
            }

            return _result;
        }
        #endregion

        /// <summary>
        /// Restore all setting to default
        /// </summary>
        /// <param name="isReset"></param>
        private static void RestoreAllSetting(bool isReset = true)
        {
            //
            //Restore common setting
            //
            string folderPath = GetTuneUpCommonConfigFolder();
            // Machine-wide entries live in CommonConfig.ini under the common config folder. If the
            // file is missing, RestoreINIFileSetting returns false and nothing is restored from
            // it.
            string configIniPath = Path.Combine(folderPath, "CommonConfig.ini");
            RestoreINIFileSetting(configIniPath, isReset); //common use "commonconfig.ini"
         
            //Remove Common folder
            DeleteFilesFolders(FolderType.Common, "");
            //
            //Restore user setting(other users)
            //            
            RestoreSettingOtherUsers(isReset);
            
            //
            //Remove 'CareCenter' folder
            //
            string delPath = string.Empty;
            try
            {
                // The work folder's parent is the CareCenter folder under common application data.
                // It is deleted recursively, including anything the earlier steps left behind, and
                // failures are ignored.
                delPath = Path.GetDirectoryName(GetTuneUpCommonWorkFolder());
                if (Directory.Exists(delPath))
                    Directory.Delete(delPath, true);
            }
            catch { }


            //
            //Remove tast under Task scheduler
            //
            RemoveCareCenterTaskFolder();
        }

        /// <summary>
        /// Walks every section of one INI file. A section is skipped without affecting the result
        /// if its FilePath no longer exists or its Action does not parse. Otherwise it is
        /// re-enabled when isReset is set, and its task is removed when the action is Delay.
        /// Returns false if the file is missing or any EnableConfig call failed.
        /// </summary>
        private static bool RestoreINIFileSetting(string strConfigFullPath, bool isReset = true, string strUserProfilePath = "", string strUserSID = "")
        {
            if (!File.Exists(strConfigFullPath))
                return false;

            //
            //load INI file
            //

            List<string> str_sectionNames = GetAllINISectionEnumerate(strConfigFullPath);
            bool isRestored = true;
            
            for (int i = 0; i < str_sectionNames.Count(); i++)
            {
                try
                {
                    //
                    //Check file exist
                    //
                    StringBuilder str_filePath = new StringBuilder(1024);
                    // With a null default, a missing key gives an empty path, which File.Exists
                    // reports as absent, so the section is skipped.
                    GetPrivateProfileString(str_sectionNames[i], ConfigSectionName.FilePath, null, str_filePath, 1024, strConfigFullPath);

                    if (!File.Exists(str_filePath.ToString())) continue; 

                    //
                    //Check action type
                    //
                    StringBuilder str_action = new StringBuilder(255);
                    GetPrivateProfileString(str_sectionNames[i], ConfigSectionName.Action, null, str_action, 255, strConfigFullPath);
                    // An empty or unknown action throws here, and the catch moves on to the next
                    // section.
                    OperationTypes action = (OperationTypes)Enum.Parse(typeof(OperationTypes), str_action.ToString(), true);

                    if (isReset)
                    {
                        // Using &= keeps a failure sticky: once the result is false, later
                        // successes cannot set it back to true.
                        isRestored &= EnableConfig(str_sectionNames[i], strConfigFullPath, strUserProfilePath, strUserSID);
                    }

                    //
                    //2.Delete task
                    //
                    if (action == OperationTypes.Delay)
                    {
                        // The action was read before EnableConfig deleted the section, and
                        // RemoveTask needs only the section name and the config path, so this
                        // still works after a successful restore.
                        RemoveTask(str_sectionNames[i], strConfigFullPath);
                    }
                }
                catch (Exception) { continue; }
            }
            return isRestored;
        }

        #region INI setting operations
        /// <summary>
        /// Reads the section list into a 32000-character buffer and splits it on NUL. For sections
        /// A and B the split gives A, B, an empty string from the closing NUL, and the unused rest
        /// of the buffer, so the last two items are dropped.
        /// </summary>
        private static List<string> GetAllINISectionEnumerate(string str_ConfigPath)
        {
            string str_sectionNames = new string(' ', 32000);
            GetPrivateProfileString(null, null, null, str_sectionNames, 32000, str_ConfigPath);
            var list = new List<string>(str_sectionNames.Split('\0'));
            list.RemoveRange(list.Count - 2, 2);
            return list;
        }
        #endregion
        
        #region Enable configs
        /// <summary>
        /// Re-creates one entry from its section. Every failure after the two parses returns false
        /// and leaves the section in the file. The section is deleted only after the entry is
        /// written and, for registry entries, read back and matched.
        /// </summary>
        private static bool EnableConfig(string str_sectionName, string str_configPath, string strUserProfilePath = "", string strUserSID = "")
        {
            //
            //Get all attribute via section header name 
            //
            StringBuilder str_aliasName = new StringBuilder(255);
            GetPrivateProfileString(str_sectionName, ConfigSectionName.AliasName, null, str_aliasName, 255, str_configPath);

            StringBuilder str_commandData = new StringBuilder(1024);
            GetPrivateProfileString(str_sectionName, ConfigSectionName.CommandData, null, str_commandData, 1024, str_configPath);

            StringBuilder str_regValueType = new StringBuilder(255);
            GetPrivateProfileString(str_sectionName, ConfigSectionName.RegValueType, null, str_regValueType, 255, str_configPath);


            StringBuilder str_startupType = new StringBuilder(255);
            GetPrivateProfileString(str_sectionName, ConfigSectionName.StartupType, null, str_startupType, 255, str_configPath);
            // Both parses sit outside the try below, so an unparsable StartupType or RegValueType
            // reaches RestoreINIFileSetting's catch, which skips the section without changing its
            // result.
            StartupType enum_StartupType = (StartupType)Enum.Parse(typeof(StartupType), str_startupType.ToString(), true);

            //convert to type RegistryValueKind via string
            RegistryValueKind enum_RegValueType = (RegistryValueKind)Enum.Parse(typeof(RegistryValueKind), str_regValueType.ToString(), true);

            //A user's own config restores only that user's entries, never machine-wide ones
            if (strUserProfilePath != "" && enum_StartupType != StartupType.Reg_HKCURun && enum_StartupType != StartupType.FolderAppdata)
                return false;

            
            // Declared outside the switch so that finally can close the key when the HKCU branch
            // exits early through a failed check or an exception.
            RegistryKey _regSub = null;

            try
            {
                switch (enum_StartupType)
                {
                    #region Write to registry
                    case StartupType.Reg_HKCURun:

                        _regSub = null;
                        // Without a SID the current user's hive is used. Otherwise the key is
                        // opened under HKEY_USERS\<SID>, which returns null if that hive is not
                        // present; SetValue then throws and the catch returns false.
                        if (strUserSID == "")
                            _regSub = Registry.CurrentUser.OpenSubKey(Constants.str_RegRun, true);
                        else
                            _regSub = Microsoft.Win32.Registry.Users.OpenSubKey(string.Format("{0}\\{1}", strUserSID, Constants.str_RegRun), true);

                        _regSub.SetValue(str_aliasName.ToString(), str_commandData.ToString(), enum_RegValueType);


                        // Verify setting
                        Object objHKCUgetValue = _regSub.GetValue(str_aliasName.ToString(), null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                        // The value is read back unexpanded, so an ExpandString containing %VAR%
                        // is compared with the INI text as written; the comparison ignores case.
                        if (objHKCUgetValue.ToString().Equals(str_commandData.ToString(), StringComparison.CurrentCultureIgnoreCase) == false) return false;

                        _regSub.Close();
                        _regSub.Dispose();
                        // Cleared so that finally does not close the key a second time.
                        _regSub = null;

                        break;

                    case StartupType.Reg_HKLMRun:

                        // Opens the 64-bit registry view explicitly, so the native Run key is
                        // written even when the process runs as 32-bit on 64-bit Windows.
                        using (RegistryKey HKLMReg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(Constants.str_RegRun, true))
                        {
                            HKLMReg.SetValue(str_aliasName.ToString(), str_commandData.ToString(), enum_RegValueType);

                            // Verify setting
                            Object objHKLMgetValue = HKLMReg.GetValue(str_aliasName.ToString(), null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                            if (objHKLMgetValue.ToString().Equals(str_commandData.ToString(), StringComparison.CurrentCultureIgnoreCase) == false) return false;
                        }
                        break;

                    case StartupType.Reg_HKLMWow6432Run:

                        // Opens the Wow6432Node path directly through the default view instead of
                        // relying on registry redirection.
                        using (RegistryKey HKLMWow6432Reg = Registry.LocalMachine.OpenSubKey(Constants.str_RegWow6432Run, true))
                        {
                            HKLMWow6432Reg.SetValue(str_aliasName.ToString(), str_commandData.ToString(), enum_RegValueType);

                            // Verify setting
                            Object objHKLMgetValue = HKLMWow6432Reg.GetValue(str_aliasName.ToString(), null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                            if (objHKLMgetValue.ToString().Equals(str_commandData.ToString(), StringComparison.CurrentCultureIgnoreCase) == false) return false;
                        }
                        break;
                    #endregion

                    #region Move file to startup folder
                    case StartupType.FolderAppdata:
                        //startup folder (under app data folder)
                        string _startupFolder = string.Empty;
                        // The current user's Startup folder comes from ApplicationData, and
                        // another user's is built from their profile folder. Without a profile
                        // path the entry cannot be placed, so the method returns false.
                        if (strUserSID == "")
                            _startupFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Constants.str_StartupFolder);
                        else
                        {
                            if (strUserProfilePath != "")
                            {
                                _startupFolder = Path.Combine(strUserProfilePath, @"AppData\Roaming\Microsoft\Windows\Start Menu\Programs\Startup");
                            }
                            else
                                return false;
                        }
                            

                        // Rejects aliases that contain separators or other path parts, so the
                        // destination and source paths stay inside their folders.
                        if (!IsPlainFileName(str_aliasName.ToString()))
                            return false;

                        string destPath = Path.Combine(_startupFolder, str_aliasName.ToString());
                        // The file to restore sits beside the config file, under the same name as
                        // the alias.
                        string srcPath = Path.Combine(System.IO.Path.GetDirectoryName(str_configPath), str_aliasName.ToString());

                        if (File.Exists(srcPath))
                        {
                            try
                            {
                                // Copying with overwrite replaces a same-named file already in the
                                // Startup folder. The source is deleted only after the destination
                                // is confirmed, so a failed copy keeps the source.
                                File.Copy(srcPath, destPath, true);
                            }
                            catch { return false; }

                            if (File.Exists(destPath))
                            {
                                File.Delete(srcPath);
                            }
                            else
                            {
                                return false; //Copy Error
                            }
                        }
                        else
                        {
                            return false;
                        }
                        break;

                    // Same steps as FolderAppdata, but the target is the all-users Startup folder
                    // under CommonApplicationData.
                    case StartupType.FolderCommonAppdata:
                        try
                        {
                            if (!IsPlainFileName(str_aliasName.ToString()))
                                return false;

                            string commonAppFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Constants.str_StartupFolder);

                            //
                            //startup shortcut path(under common app data folder)
                            //

                            destPath = Path.Combine(commonAppFolderPath, str_aliasName.ToString());

                            //
                            //disabled startup shortcut full path
                            //
                            srcPath = Path.Combine(System.IO.Path.GetDirectoryName(str_configPath), str_aliasName.ToString());

                            //
                            //move file from disable to startup folder
                            //
                            if (File.Exists(srcPath))
                            {
                                try
                                {
                                    File.Copy(srcPath, destPath, true);
                                }
                                catch { return false; }
                                if (File.Exists(destPath))
                                {
                                    File.Delete(srcPath);
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        catch { return false; }
                        break;
                    #endregion
                    default:
                        return false;
                }
            }
            catch { return false; }
            finally
            {
                // The key is non-null here only when the HKCU branch left early; a successful pass
                // has already closed and cleared it.
                if (_regSub != null)
                    _regSub.Close();
            }
            
            //
            //Remove user profile informaiton from config ini file
            //
            WritePrivateProfileString(str_sectionName, null, null, str_configPath);
                                   
            // Reached only after the entry was written and checked. The section has just been
            // deleted, so the restored entry is not applied again from this file.
            return true; 
        }
        #endregion

        #region Delete Task Scheduler
        /// <summary>
        /// Deletes the CareCenter task folder, with /F suppressing the confirmation prompt. A true
        /// result means only that schtasks started and exited, since its exit code is not read.
        /// </summary>
        private static bool RemoveCareCenterTaskFolder()
        {
            try
            {
                Process proc = new Process();
                proc.StartInfo.FileName = "SCHTASKS.exe";
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                proc.StartInfo.Arguments = "/Delete /TN \"CareCenter\" /F";
                proc.Start();
                proc.WaitForExit();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Deletes the scheduled task CareCenter\&lt;section&gt; and the &lt;section&gt;.xml file
        /// next to the config. The second step runs even if the first fails, and either failure
        /// makes the result false.
        /// </summary>
        private static bool RemoveTask(string str_taskName, string str_configPath)
        {
            bool _result = true;

            //1.remove task via schtasks
            try
            {
                Process proc = new Process();
                proc.StartInfo.FileName = "SCHTASKS.exe";
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // Quotes are stripped from the name so it cannot close the quoted /TN argument
                // early; for section Foo the arguments become /Delete /TN "CareCenter\Foo" /F.
                proc.StartInfo.Arguments = "/Delete /TN \"" + Path.Combine("CareCenter", str_taskName.Replace("\"", "")) + "\" /F";

                proc.StartInfo.Arguments.Remove(22,1);
                proc.Start();
                proc.WaitForExit();
            }
            catch
            {
                _result = false;
            }

            //2.delete temp. task xml file
            try
            {
                // The same name check used for aliases keeps the XML path inside the config
                // folder; File.Delete does not throw when the file is already gone.
                if (IsPlainFileName(str_taskName + ".xml"))
                {
                    string task_folderPath = System.IO.Path.GetDirectoryName(str_configPath);
                    string task_xmlPath = System.IO.Path.Combine(task_folderPath, str_taskName + ".xml");
                    File.Delete(task_xmlPath);
                }
                else
                {
                    _result = false;
                }
            }
            catch
            {
                _result = false;
            }
            return _result;
        }
        #endregion

        #region Get special ebox path
        /// <summary>
        /// Root of the machine-wide work area. Its Config subfolder holds CommonConfig.ini, and its
        /// parent CareCenter folder is what RestoreAllSetting deletes near the end.
        /// </summary>
        private static string GetTuneUpCommonWorkFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "alririo", "CareCenter", "TuneUp");
        }

        private static string GetTuneUpCommonConfigFolder()
        {
            return Path.Combine(GetTuneUpCommonWorkFolder(), "Config");
        }

        /// <summary>
        /// Per-user config folder of the user running this code. RestoreSettingOtherUsers builds
        /// the same layout by hand for each profile folder, because this call resolves only for the
        /// current user.
        /// </summary>
        private static string GetTuneUpUserConfigFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"CareCenter\TuneUp\Config");
        }

        /// <summary>
        /// Roaming CareCenter folder of the current user; RestoreSettingOtherUsers deletes the same
        /// folder for every profile folder it visits.
        /// </summary>
        private static string GetRoamingCareCenterFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"CareCenter");
        }
        #endregion

        /// <summary>
        /// Treats the parent of the current profile folder as the folder holding all profiles and
        /// visits each subfolder. A LocalConfig.ini found there is restored for that user. The
        /// user's Local CareCenter folder is deleted only when that restore succeeded or no config
        /// existed, while the Roaming CareCenter folder is deleted in every case. Returns false if
        /// anything outside the inner handlers throws.
        /// </summary>
        public static bool RestoreSettingOtherUsers(bool isReset = true)
        {
            try
            {
                string currUserProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                // For a profile at C:\Users\<name>, this gives C:\Users.
                string currUsersPath = Path.GetDirectoryName(currUserProfilePath);
                if (!Directory.Exists(currUsersPath))
                    return false;
                DirectoryInfo UsersInfo = new DirectoryInfo(currUsersPath);
                DirectoryInfo[] userFolders = UsersInfo.GetDirectories();

                RegistryKey reg = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Constants.str_RegProfileList, false);

                foreach (DirectoryInfo userFolder in userFolders)
                {
                    string userWorkFolder = Path.Combine(userFolder.FullName, "AppData", "Local", str_WorkingFolder);
                    string configPath = Path.Combine(userWorkFolder, "Config", "LocalConfig.ini");
                    bool isRestored = true;
                    if (File.Exists(configPath))
                    {
                        // The current user passes no SID, so EnableConfig writes through
                        // HKEY_CURRENT_USER rather than HKEY_USERS.
                        if (!userFolder.FullName.Equals(currUserProfilePath))
                        {
                            //A user with no profile list entry has no hive to restore into
                            string strSID = GetSID(userFolder.FullName, reg);
                            // The short-circuit skips the restore when no SID was found, which
                            // leaves isRestored false and keeps that user's config.
                            isRestored = strSID != "" && RestoreINIFileSetting(configPath, isReset, userFolder.FullName, strSID);
                        }
                        else
                        {
                            // A non-empty profile path still limits this user to HKCU Run and
                            // per-user Startup folder entries in EnableConfig.
                            isRestored = RestoreINIFileSetting(configPath, isReset, userFolder.FullName);
                        }
                    }
                    //Keep the config of a user whose entries were not all restored
                    if (isRestored)
                        DeleteFilesFolders(FolderType.Users, Path.GetDirectoryName(userWorkFolder));

                    string subPath = Path.Combine(userFolder.FullName, "AppData", "Roaming", "CareCenter");
                    // Roaming data is removed whether or not the restore succeeded.
                    DeleteFilesFolders(FolderType.Users, subPath);
                }

                reg.Close();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// ProfileList subkeys are named by SID, and each holds a ProfileImagePath value. The first
        /// subkey whose path equals the folder, ignoring case, gives the SID; an empty string means
        /// no match.
        /// </summary>
        private static string GetSID(string strUserFolderPath, RegistryKey regkeybase)
        {
            string strSID = string.Empty;
            string[] subKeyNames = regkeybase.GetSubKeyNames();
            for (int i = 0; i < subKeyNames.Count(); i++)
            {
                try
                {
                    using (RegistryKey regSub = regkeybase.OpenSubKey(subKeyNames[i], false))
                    {
                        // GetValue expands REG_EXPAND_SZ by default, so a stored
                        // %SystemDrive%\Users\<name> is compared as the expanded path. A subkey
                        // without the value throws on ToString and is skipped.
                        object oValue = regSub.GetValue("ProfileImagePath");
                        if (strUserFolderPath.Equals(oValue.ToString(), StringComparison.CurrentCultureIgnoreCase))
                        {
                            strSID = subKeyNames[i];
                            break;
                        }
                    }
                }
                catch { continue; }
            }
            return strSID;
        }

        /// <summary>
        /// For Common the path argument is ignored and the common work folder is removed; for Users
        /// an empty path does nothing.
        /// </summary>
        private static void DeleteFilesFolders(FolderType type, string str_DeletedFolderPath = "")
        {
            if (type == FolderType.Common)
            {
                str_DeletedFolderPath = GetTuneUpCommonWorkFolder();
                DeleteFolder(str_DeletedFolderPath);
            }
            else
            {
                if (str_DeletedFolderPath != "")
                    DeleteFolder(str_DeletedFolderPath);
            }
        }

        /// <summary>
        /// Deletes recursively. A missing folder is skipped, and any error, such as a locked file,
        /// is swallowed so the rest of the cleanup continues.
        /// </summary>
        private static void DeleteFolder(string path)
        {
            try
            {
                if (Directory.Exists(path))
                    Directory.Delete(path, true);
            }
            catch { }
        }

        /// <summary>
        /// Accepts only a bare file name: "app.lnk" passes, while "..", "sub\app.lnk" or
        /// "C:app.lnk" fail because they contain invalid characters or GetFileName would shorten
        /// them.
        /// </summary>
        private static bool IsPlainFileName(string name)
        {
            return !string.IsNullOrEmpty(name)
                && name != "." && name != ".."
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && name == Path.GetFileName(name);
        }

        /// <summary>
        /// Follows the same pattern as DeleteFolder, for a single file.
        /// </summary>
        private static void DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                    File.Delete(path);
            }
            catch { }
        }

    }
}
