/*
 * Removes what a vendor support application leaves on a Windows machine: it works out the
 * machine's brand and Windows version, then deletes registry keys, Start menu and desktop
 * shortcuts, install and data folders, scheduled tasks and a screenshot folder. The brand comes
 * first from a registry metadata value and, when that yields Other, from the WMI manufacturer
 * string. Only Brand.Alririo, Brand.Gateway and Brand.PackardBell get the brand-specific cleanup
 * in Main, while the task, screenshot and self-upgrade folder steps run for every brand. The
 * deletion helpers other than DeleteTaskSchedule catch and ignore their own exceptions, so one
 * missing key or locked file does not stop the later steps.
 */
namespace ClearData
{
    using System;
    using System.Linq;
    using System.Management;
    using Microsoft.Win32;
    using System.IO;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Threading;
/// <summary>
/// Windows releases that GetWindowsOS can report; Unknown covers any platform and version pair it
/// does not map.
/// </summary>
public enum WindowsOS
{
    WindowsNT3,
    WindowsNT4,
    Windows95,
    Windows98,
    Windows98SE,
    WindowsME,
    Windows2000,
    WindowsXP,
    WindowsVista,
    Windows7,
    Windows8,
    Windows81,
    Windows10,
    Unknown
}

 /// <summary>
 /// Supported brands with fixed numeric values; Unknown is -1 and serves as the "not yet
 /// determined" marker for m_brand, while Other means detection ran but matched no known brand.
 /// </summary>
 public  enum Brand
{
    Alririo=0,
    Gateway=1,
    PackardBell=2,
    EMachine=3,
    Founder=4,
    Other=5,
    Unknown = -1
}

class Program
{
        /// <summary>
        /// Cached brand; GetBrand returns it directly whenever it holds anything other than
        /// Unknown, skipping the registry and WMI lookups.
        /// </summary>
        protected static Brand m_brand = Brand.Unknown;
        /// <summary>
        /// Win32 ShellExecute, used here only to run the "taskbarunpin" verb on a Start menu
        /// shortcut; its return code is ignored by the caller.
        /// </summary>
        [DllImport("shell32.dll")]
        static public extern int ShellExecute(IntPtr hwnd, string lpszOp, string lpszFile, string lpszParams, string lpszDir, int FsShowCmd);
        /// <summary>
        /// Maps a brand to the folder name used under the common Start menu Programs folder and in
        /// the recovery shortcut paths; unlike Enum.ToString, PackardBell gives a name with a space
        /// and EMachine gives the plural spelling.
        /// </summary>
        public static string GetBrandCommonString(Brand brand)
        {
            switch (brand)
            {
                case Brand.Alririo:
                    return "Alririo";
                case Brand.Gateway:
                    return "Gateway";
                case Brand.PackardBell:
                    return "Packard Bell";
                case Brand.EMachine:
                    return "eMachines";
                case Brand.Founder:
                    return "Founder";
                default:
                    // Unknown and Other fall back to the Alririo folder name.
                    return "Alririo";
            }
        }

        /// <summary>
        /// Resolution order is cache, then registry metadata, then WMI, so a WMI query only runs
        /// when the registry gives no recognisable brand.
        /// </summary>
        public static Brand GetBrand()
        {
            if (m_brand != Brand.Unknown)
                return m_brand;                
            
           Brand brand= GetBrandMetadata();
           // GetBrandMetadata reports a missing key, a missing value and an unmatched string all
           // as Other, so each of these falls through to WMI.
           if (brand != Brand.Other)
                           return brand;
           return GetBrandWMI();

        }

        /// <summary>
        /// Reads HKLM\SOFTWARE\OEM\MetaData\Brand and matches lower-cased substrings in a fixed
        /// order, so the first match wins: a value such as "Gateway Founder" gives Gateway because
        /// that test comes before the Founder test.
        /// </summary>
        protected static Brand GetBrandMetadata()
        {
            
            using (var regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\OEM\MetaData"))
            {
                if (regKey == null)
                    return  Brand.Other;

                if (regKey.GetValue("Brand") == null)
                    return  Brand.Other;

                var brand = regKey.GetValue("Brand") as string;
                // Lower-casing makes the match case-insensitive, since the IndexOf patterns below
                // are all lower case.
                brand = brand.ToLowerInvariant();
                if (brand.IndexOf("alririo") != -1)
                {
                    return  Brand.Alririo;
                }
                else if (brand.IndexOf("gateway") != -1)
                {
                    return  Brand.Gateway;
                }
                else if (brand.IndexOf("packard") != -1)
                {
                    return  Brand.PackardBell;
                }
                else if (brand.IndexOf("emachines") != -1)
                {
                    return  Brand.EMachine;
                }
                else if (brand.IndexOf("founder") != -1)
                {
                    return  Brand.Founder;
                }
                return Brand.Other;
            }
        }
        /// <summary>
        /// Reads the Manufacturer property of the first Win32_ComputerSystem instance and matches
        /// it like GetBrandMetadata, with one difference: "packard" must appear at the very start
        /// of the string here, while the registry lookup accepts it anywhere.
        /// </summary>
        protected static Brand GetBrandWMI()
        {
            Brand brand = Brand.Other;
            using(ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystem"))
            {
            object value = null;
               ManagementObjectCollection mos = searcher.Get();
            // Only the first returned instance matters; the loop breaks after reading one value.
            foreach (ManagementObject mo in mos)
            {
                value = mo.GetPropertyValue("Manufacturer");
                break;
            }
            // A null or empty manufacturer leaves brand at its initial Other rather than Unknown.
            if (value != null)
            {
                string tmp = value.ToString();
                if (!String.IsNullOrEmpty(tmp))
                {
                    tmp = tmp.ToLowerInvariant();
                    if (tmp.Contains("alririo"))
                    {
                        brand = Brand.Alririo;
                    }
                    else if (tmp.Contains("gateway"))
                    {
                        brand = Brand.Gateway;
                    }
                    else if (tmp.IndexOf("packard") == 0)
                    {
                        brand = Brand.PackardBell;
                    }
                    else if (tmp.Contains("emachines"))
                    {
                        brand = Brand.EMachine;
                    }
                    else if (tmp.Contains("founder"))
                    {
                        brand = Brand.Founder;
                    }
                    else
                        brand = Brand.Other;
                }
            }
           }
            return brand;      
        }


        /// <summary>
        /// Maps Environment.OSVersion to a WindowsOS value from the platform and the
        /// major/minor/build numbers; for example Win32NT 6.1 gives Windows7 and Win32NT 6.3 gives
        /// Windows81.
        /// </summary>
        protected static WindowsOS GetWindowsOS()
        {
            OperatingSystem OSVersion = Environment.OSVersion;
           PlatformID platform = OSVersion.Platform;
           if (platform == PlatformID.Win32Windows)
            {
                // Any Win32Windows version other than 4.0, 4.10 or 4.90 falls out of this block
                // and ends as Unknown.
                if (OSVersion.Version.Major == 4)
                {
                    switch (OSVersion.Version.Minor)
                    {
                        case 0:
                            return WindowsOS.Windows95;
                        case 10:
                            // This tells Windows 98 and 98 SE apart by the build number 2222
                            // under version 4.10.
                            return  (OSVersion.Version.Build == 2222) ? WindowsOS.Windows98SE : WindowsOS.Windows98;
                        case 90:
                            return WindowsOS.WindowsME;
                    }
                }
            }
            else if (platform == PlatformID.Win32NT)
            {
                switch (OSVersion.Version.Major)
                {
                    case 3:
                        return WindowsOS.WindowsNT3;
                    case 4:
                        return WindowsOS.WindowsNT4;
                    case 5:
                        // Major 5 with minor 0 is Windows 2000; every other 5.x minor, such as 5.1
                        // or 5.2, is reported as XP.
                        return (OSVersion.Version.Minor == 0) ? WindowsOS.Windows2000 : WindowsOS.WindowsXP;
                    case 6:
                        if (OSVersion.Version.Minor == 0)
                        {
                            return WindowsOS.WindowsVista;
                        }
                        if (OSVersion.Version.Minor == 1)
                        {
                            return WindowsOS.Windows7;
                        }
                        if (OSVersion.Version.Minor == 2)
                        {
                            return WindowsOS.Windows8;
                        }
                        // Every NT 6.x minor from 3 upward ends here, so 6.3 and any later 6.x are
                        // all reported as Windows81.
                        return WindowsOS.Windows81;
                    case 10:
                        return WindowsOS.Windows10;
                }
            }
            return WindowsOS.Unknown;

        }
        /// <summary>
        /// Runs the brand-specific cleanup first and the brand-independent steps last; an EMachine,
        /// Founder or Other machine skips straight to DeleteTaskSchedule.
        /// </summary>
        static void Main(string[] args)
        {
            Brand brand = GetBrand();
            WindowsOS windowsOS = GetWindowsOS();
            if (brand == Brand.Alririo)
            {
                DeleteUserData(Brand.Alririo);
                DeleteInstalledFolder(Brand.Alririo);
                //when current windows version is win10, check if upgrade or not ,if not upgrade,delete the shortcut of recovery
                //When upgrade from win8.1 to win10 ,don't delete shortcut becauese the task 10085
                if (windowsOS == WindowsOS.Windows10)
                {
                    // CheckUpgrade returning false is the only case that removes the recovery
                    // shortcut, which includes an OSFlag of 100 or more and a registry read that
                    // throws.
                    if (!CheckUpgrade())
                    {
                        DeleteRecoveryShortcut4Win10(Brand.Alririo);
                    }

                }
                DeleteDesktopIcon(Brand.Alririo);
            }
            else if (brand == Brand.Gateway)
            {
                DeleteUserData(Brand.Gateway);
                DeleteInstalledFolder(Brand.Gateway);
                if (windowsOS == WindowsOS.Windows10)
                {
                    if (!CheckUpgrade())
                    {
                        DeleteRecoveryShortcut4Win10(Brand.Gateway);
                    }

                }
                DeleteDesktopIcon(Brand.Gateway);
            }
            else if (brand == Brand.PackardBell)
            {
                DeleteUserData(Brand.PackardBell);
                DeleteInstalledFolder(Brand.PackardBell);
                if (windowsOS == WindowsOS.Windows10)
                {
                    if (!CheckUpgrade())
                    {
                        DeleteRecoveryShortcut4Win10(Brand.PackardBell);
                    }

                }
                DeleteDesktopIcon(Brand.PackardBell);
            }
            DeleteTaskSchedule();
            DeleteACCFeedBackScreenShots();

            // Runs last so the self-upgrade folder and its now-empty parents are removed after
            // everything else.
            DeleteSelfUpgradeFolder();
        }

        /// <summary>
        /// Deletes the self-upgrade folder, then walks up and removes UpgradeTool and then its OEM
        /// parent, but only when each is left empty, so other content under those folders survives.
        /// </summary>
        static private void DeleteSelfUpgradeFolder()
        {
            try
            {
                if (Directory.Exists(@"C:\ProgramData\OEM\UpgradeTool\CareCenter_v4"))
                {
                    Directory.Delete(@"C:\ProgramData\OEM\UpgradeTool\CareCenter_v4", true);
                }
            }
            catch (Exception ex)
            {
            }

            try 
            {
                // Path.GetDirectoryName here yields the UpgradeTool folder, and applied again
                // below yields C:\ProgramData\OEM.
                string upgradeToolFolder = Path.GetDirectoryName(@"C:\ProgramData\OEM\UpgradeTool\CareCenter_v4");
                // Only subdirectories are counted for UpgradeTool, so loose files in it do not
                // keep it alive; the recursive delete removes them with the folder.
                if (Directory.Exists(upgradeToolFolder) && !Directory.EnumerateDirectories(upgradeToolFolder).Any())
                {
                    Directory.Delete(upgradeToolFolder, true);
                }

                string oemFolder = Path.GetDirectoryName(upgradeToolFolder);
                // The OEM folder uses a stricter test: any file or subfolder in it keeps it.
                if (Directory.Exists(oemFolder) && !Directory.EnumerateFileSystemEntries(oemFolder).Any())
                {
                    Directory.Delete(oemFolder, true);
                }
            }
            catch (Exception ex)
            {
            }            
        }

        /// <summary>
        /// Deletes the "ACC FeedBack" folder and everything under it in the current user's Pictures
        /// folder.
        /// </summary>
        static private void DeleteACCFeedBackScreenShots()
        {
            try
            {
                String path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "ACC FeedBack");

                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Clears the application's footprint for the current brand in a fixed order: HKCU
        /// settings, the uninstall entry in both registry views, the application registration, an
        /// older HKLM value, the Start menu shortcuts and folder, then the data and registration
        /// folders. Each step has its own try/catch, so a missing key (DeleteSubKeyTree and
        /// DeleteValue throw when the target is absent) only skips that one step.
        /// </summary>
        static private void DeleteUserData(Brand brand)
        {
            //the window registry of lastest version
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\OEM", true))
                {
                    if (key != null)
                    {
                        key.DeleteSubKeyTree("CareCenter");
                    }

                }
            }
            catch
            {

            }

            //clear add/remove info
            try
            {
                // Both names hold the same product code, so the same uninstall entry is removed
                // from the 64-bit view (Wow6432Node) and from the native view.
                String strSubKeyname = "{AFB52E98-7597-4484-9202-58F0FD3512ED}";
                String strParentKeyname = "{AFB52E98-7597-4484-9202-58F0FD3512ED}";

                String strSysUninstallName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";//For x86os
                String strSysUninstallNameX64 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";//For x64oS
                
                try
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(strSysUninstallNameX64, true))
                    {
                        if (key != null)
                        {
                            key.DeleteSubKeyTree(strParentKeyname);
                        }

                    }
                }
                catch
                {

                }


                try
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(strSysUninstallName, true))
                    {
                        if (key != null)
                        {
                            key.DeleteSubKeyTree(strSubKeyname);
                        }

                    }
                }
                catch
                {

                }


            }
            catch
            {

            }

            //clear RestartManager info [NT 6.1 or 7 system]
            try
            {
                String strSysRestartManagerName = @"SOFTWARE\Classes\Applications";
                String strKeyname = "CareCenter.exe";

                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(strSysRestartManagerName, true))
                {
                    if (key != null)
                    {
                        key.DeleteSubKeyTree(strKeyname);
                    }

                }
            }
            catch
            {

            }


            //the older version
            try
            {
                String strkeyname = @"SOFTWARE\OEM\CareCenter";

                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(strkeyname, true))
                {
                    if (key != null)
                    {
                        // Removes just the Model value and leaves the rest of
                        // HKLM\SOFTWARE\OEM\CareCenter in place, which CheckUpgrade reads
                        // afterwards for OSFlag.
                        key.DeleteValue("Model");
                    }
                }
            }
            catch
            {

            }

               string specialFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu);
                //delete shortcut from start menu 
            try
            {
                // First pass: unpin the first shortcut in the brand's Start menu folder whose full
                // path contains "Care Center"; IndexOf > 0 works here because a full path never
                // starts with that text.
                if (Directory.Exists(string.Format(@"{0}\Programs\{1}", specialFolder,GetBrandCommonString(brand))))
                {
                    String[] filenamearray = Directory.GetFiles(string.Format(@"{0}\Programs\{1}", specialFolder,GetBrandCommonString(brand)));
                    for (int i = 0; i < filenamearray.Length; i++)
                    {
                        if (filenamearray[i].IndexOf("Care Center") > 0)
                        {
                            ShellExecute(IntPtr.Zero, "taskbarunpin", filenamearray[i], null, null, 0);
                            break;
                        }

                    }
                }

            }
            catch
            {

            }
            // The 1.5-second pause lets the unpin request take effect before the second pass
            // deletes the same shortcut file.
            System.Threading.Thread.Sleep(1500);
            try
            {
                if (Directory.Exists(string.Format(@"{0}\Programs\{1}", specialFolder,GetBrandCommonString(brand))))
                {
                    String[] filenamearray = Directory.GetFiles(string.Format(@"{0}\Programs\{1}", specialFolder,GetBrandCommonString(brand)));
                    for (int i = 0; i < filenamearray.Length; i++)
                    {
                        if (filenamearray[i].IndexOf("Care Center") > 0)
                        {
                            // Clearing attributes first lets File.Delete remove a shortcut marked
                            // read-only.
                            File.SetAttributes(filenamearray[i], FileAttributes.Normal);
                            File.Delete(filenamearray[i]);
                        }
                    }
                }
                // The brand's Start menu folder is removed only if no files remain in it after the
                // shortcut deletion.
                if (Directory.Exists(string.Format(@"{0}\Programs\{1}", specialFolder,GetBrandCommonString(brand))))
                {
                    if (Directory.GetFiles(string.Format(@"{0}\Programs\{1}", specialFolder,GetBrandCommonString(brand))).Length == 0)
                    {
                        Directory.Delete(string.Format(@"{0}\Programs\{1}", specialFolder,GetBrandCommonString(brand)), true);
                    }
                }
            }
            catch
            {

            }

           
          
    //delete the C:\OEM\CareCenen folder(DataBase)
            try
            {
                if (Directory.Exists(@"C:\OEM\CareCenter"))
                {
                    Directory.Delete(@"C:\OEM\CareCenter", true);
                }
            }
            catch
            {

            }

            try
            {
                // These three registration folders are removed whatever the detected brand is.
                if (Directory.Exists("C:\\ProgramData\\OEM\\Alririo Registration"))
                {
                    Directory.Delete("C:\\ProgramData\\OEM\\Alririo Registration", true);
                }
                if (Directory.Exists("C:\\ProgramData\\OEM\\Packard Bell Registration"))
                {
                    Directory.Delete("C:\\ProgramData\\OEM\\Packard Bell Registration", true);
                }
                if (Directory.Exists("C:\\ProgramData\\OEM\\Gateway Registration"))
                {
                    Directory.Delete("C:\\ProgramData\\OEM\\Gateway Registration", true);
                }
            }
            catch
            {

            }
            
        }

        /// <summary>
        /// Deletes six scheduled tasks by name with SCHTASKS /Delete /F, one after another, waiting
        /// for each process to exit; a task that does not exist only makes that SCHTASKS run fail,
        /// but an exception from Process.Start is not caught and ends Main before the remaining
        /// steps.
        /// </summary>
        static private void DeleteTaskSchedule()
        {

            Process p = new Process();
            p.StartInfo.FileName = "SCHTASKS.exe";
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p.StartInfo.Arguments = "/Delete /TN  \"ACC\" /F";
            p.Start();
            p.WaitForExit();
            p.Close();

            Process p1 = new Process();
            p1.StartInfo.FileName = "SCHTASKS.exe";
            p1.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p1.StartInfo.Arguments = "/Delete /TN  \"ACCAgent\" /F";
            p1.Start();
            p1.WaitForExit();
            p1.Close();

            Process p2 = new Process();
            p2.StartInfo.FileName = "SCHTASKS.exe";
            p2.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p2.StartInfo.Arguments = "/Delete /TN  \"ACC_SelfUpgrade\" /F";
            p2.Start();
            p2.WaitForExit();
            p2.Close();

            Process p3 = new Process();
            p3.StartInfo.FileName = "SCHTASKS.exe";
            p3.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p3.StartInfo.Arguments = "/Delete /TN  \"Upgrade Alririo Care Center Application\" /F";
            p3.Start();
            p3.WaitForExit();
            p3.Close();

            Process p4 = new Process();
            p4.StartInfo.FileName = "SCHTASKS.exe";
            p4.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p4.StartInfo.Arguments = "/Delete /TN  \"ACCBackgroundApplication\" /F";
            p4.Start();
            p4.WaitForExit();
            p4.Close();

            Process p5 = new Process();
            p5.StartInfo.FileName = "SCHTASKS.exe";
            p5.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p5.StartInfo.Arguments = "/Delete /TN  \"ACC Feedback Enhance\" /F";
            p5.Start();
            p5.WaitForExit();
            p5.Close();
        }


        /// <summary>
        /// Logging counts as on when the CareCenterLog value exists under either
        /// HKCU\SOFTWARE\Wow6432Node\OEM\CareCenter\Log or HKCU\SOFTWARE\OEM\CareCenter\Log; its
        /// content is never inspected, so a value of 0 still enables it.
        /// </summary>
        static private bool CheckIfLogEnabled()
        {
            string regPath = @"HKEY_CURRENT_USER";
            // Check if log key exists.
            string logPath = @"SOFTWARE\Wow6432Node\OEM\CareCenter\Log";//For x64os
            string path = regPath + @"\" + logPath;
            object logEnabled = Microsoft.Win32.Registry.GetValue(path, "CareCenterLog", null);
            // When the target key not found in x64 os path, get the value from x86 os path.
            if (logEnabled == null)
            {
                logPath = @"SOFTWARE\OEM\CareCenter\Log";//For x86os
                path = regPath + @"\" + logPath;
                logEnabled = Microsoft.Win32.Registry.GetValue(path, "CareCenterLog", null);
            }
            return (logEnabled != null);
        }

        /// <summary>
        /// Deletes the brand's install folder under the 32-bit Program Files folder, optionally
        /// writing a trace of each step to a log file under C:\OEM.
        /// </summary>
        static private void DeleteInstalledFolder(Brand brand)
        {
            // The log name carries a minute-resolution timestamp, so two runs within the same
            // minute write to the same file and the later one overwrites it.
            String resultPath = "C:\\OEM\\ClearData_" + DateTime.Now.ToString("yyyyMMddHHmm") + ".txt";
            bool enabled = false;
            System.IO.StreamWriter sw = null;

            // Check if log enabled.
            if (CheckIfLogEnabled())
            {
                try
                {
                    // If the log file cannot be created, for example because C:\OEM does not
                    // exist, logging is turned off and the deletion still goes ahead.
                    sw = new System.IO.StreamWriter(resultPath);
                    enabled = true;
                }
                catch (Exception ex)
                {
                    enabled = false;
                }
            }
            if (enabled)
                sw.WriteLine("DeleteInstalledFolder start");

            DirectoryInfo installedFolder=null;
           if (brand == Brand.PackardBell)
            {                
                // PackardBell gets a literal folder name because Brand.ToString() gives
                // "PackardBell" without the space; every other brand uses its enum name, so
                // Brand.Gateway resolves to "<Program Files (x86)>\Gateway\Care Center".
                installedFolder = new DirectoryInfo(Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"Packard Bell\Care Center"));
            }
            else
            {                
                installedFolder = new DirectoryInfo(Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), brand.ToString(),"Care Center"));
            }
            if (enabled)
                sw.WriteLine(installedFolder.FullName);
            if (installedFolder.Exists)
            {
                if (enabled)
                    sw.WriteLine("installedFolder Exists");
                try
                {
                    if (enabled)
                        sw.WriteLine("Start to installedFolder.Delete");
                    // Recursive delete; a locked or in-use file throws, the exception message is
                    // logged, and the folder may be left partly deleted.
                    installedFolder.Delete(true);

                    if (enabled)
                        sw.WriteLine("installedFolder.Delete finish");
                }
                catch (IOException ex)
                {
                    if (enabled)
                        sw.WriteLine(ex.Message);
                }
                catch (Exception ex)
                {
                    if (enabled)
                        sw.WriteLine(ex.Message);
                }


            }
            if (enabled)
                sw.Close();
        }

        //For win10,If not upgrade ,need to delete the shortcut of recovery 
        private static void DeleteRecoveryShortcut4Win10(Brand brand)
        {
            // For any brand other than the three handled below, linkPath stays empty, File.Exists
            // returns false for it, and nothing is deleted.
            String linkPath=String.Empty;
            if (brand == Brand.Alririo)
            {
                linkPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu), @"Programs\" + GetBrandCommonString(brand) + @"\Acer Recovery Management.lnk");
            }
            else if (brand == Brand.Gateway)
            {
                linkPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu), @"Programs\" + GetBrandCommonString(brand) + @"\Gateway Recovery Management.lnk");
            }
            else if (brand == Brand.PackardBell)
            {
                linkPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu), @"Programs\" + GetBrandCommonString(brand) + @"\Packard Bell Recovery Management.lnk");
            }
            if (File.Exists(linkPath))
            {
                try
                {
                    File.Delete(linkPath);
                }
                catch
                {

                }
            }  
        }

        /// <summary>
        /// Returns true when HKLM\SOFTWARE\OEM\CareCenter is missing, when it has no OSFlag value,
        /// or when OSFlag is below 100; an OSFlag of 100 or more gives false. Main deletes the
        /// recovery shortcut only on false.
        /// </summary>
        private static bool CheckUpgrade()
        {
          try
            {
               
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\OEM\CareCenter"))
                    {
                        if (key != null)
                        {
                            if (key.GetValue("OSFlag") != null)
                            {
                                // The cast requires a DWORD value; a string or other type throws
                                // InvalidCastException, which the catch turns into the final
                                // return false.
                                int OSFlag = (int)key.GetValue("OSFlag");
                              if(OSFlag<100)
                              {
                                  return true;
                              }
                              else
                              return false;
                            }
                            else
                            return true;
                        }
                        else
                        return true;

                    }
               

            }
            catch
            {
               
            }

            return false;
       
        }
       
        /// <summary>
        /// Deletes the brand's desktop shortcut from the public desktop and from the current user's
        /// desktop. File.Delete does nothing for a missing file, but if the public delete throws
        /// (for example on access denied) the per-user delete in the same try is skipped.
        /// </summary>
        private static void DeleteDesktopIcon(Brand brand)
        {
           if (brand == Brand.Alririo)
           {

                try
                {
                   File.Delete(@"C:\Users\Public\Desktop\Alririo Care Center.lnk");
                   File.Delete(Environment.ExpandEnvironmentVariables(@"%USERPROFILE%\Desktop\Alririo Care Center.lnk"));
                }
                catch
                {
                }
           }
            if (brand == Brand.Gateway)
            {

                try
                {
                    File.Delete(@"C:\Users\Public\Desktop\Gateway Care Center.lnk");
                    File.Delete(Environment.ExpandEnvironmentVariables(@"%USERPROFILE%\Desktop\Gateway Care Center.lnk"));
                }
                catch
                {
                }
            }
            if (brand == Brand.PackardBell)
            {

                try
                {
                    File.Delete(@"C:\Users\Public\Desktop\Packard Bell Care Center.lnk");
                    File.Delete(Environment.ExpandEnvironmentVariables(@"%USERPROFILE%\Desktop\Packard Bell Care Center.lnk"));
                }
                catch
                {
                }
            }
        }
}
}
