/*
 * Starts GDT2.exe from the folder holding this assembly. Main first registers COMDLG32.OCX for the
 * current user through RegisterOcx if the file exists, ignoring any failure, and stops with an
 * error box if the game is absent. It then names any missing required files and lets the user
 * cancel or continue before launching.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

internal class Launcher
{
    /// <summary>
    /// Used as the key under CLSID, and written as the default value of both ProgID keys so they
    /// resolve to it.
    /// </summary>
    private const string CLSIDComDlgOcx = "{F9043C85-F6F2-101A-A3C9-08002B2F49FB}";

    private static void Main()
    {
        string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        string ocxPath = Path.Combine(dir, "COMDLG32.OCX");
        string gameExe = Path.Combine(dir, "GDT2.exe");

        // Failures such as a refused registry write are swallowed, so the launch checks still run.
        try
        {
            if (File.Exists(ocxPath))
                RegisterOcx(ocxPath);
        }
        catch (Exception)
        {
        }

        if (!File.Exists(gameExe))
        {
            MessageBox.Show(
                "找不到 GDT2.exe。\n请把本程序放在游戏目录中运行。",
                "GirlDollToy2",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
            return;
        }

        var missing = new List<string>();
        // COMDLG32.OCX is checked again because its absence above only skipped registration.
        foreach (string file in new[] { "COMDLG32.OCX", "advdrv.dll", "Uran.dll" })
        {
            if (!File.Exists(Path.Combine(dir, file)))
                missing.Add(file);
        }

        if (missing.Count > 0)
        {
            var msg = new StringBuilder();
            msg.AppendLine("以下必需文件不在游戏目录中：");
            msg.AppendLine();
            foreach (string f in missing)
                msg.AppendLine("    " + f);
            msg.AppendLine();
            msg.AppendLine("请从原版安装包中提取上述 DLL/OCX 并放到本目录。");
            msg.AppendLine("缺失 advdrv.dll / Uran.dll 时游戏会报错 53 或无法显示画面。");
            msg.AppendLine();
            msg.AppendLine("仍要继续启动游戏吗？");

            // Any answer but Yes, including closing the box, ends without launching.
            if (MessageBox.Show(msg.ToString(), "GirlDollToy2", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                return;
        }

        try
        {
            var psi = new ProcessStartInfo(gameExe);
            // Relative paths the game opens resolve in its own folder, even when the launcher is
            // started elsewhere.
            psi.WorkingDirectory = dir;
            psi.UseShellExecute = true;
            Process.Start(psi);
        }
        catch (Exception ex)
        {
            MessageBox.Show("启动失败：\n" + ex.Message, "GirlDollToy2", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private static void RegisterOcx(string path)
    {
        // Writing under HKEY_CURRENT_USER\Software\Classes registers per user, so no administrator
        // rights are needed.
        string basePath = @"Software\Classes\CLSID\" + CLSIDComDlgOcx;

        using (RegistryKey inproc = Registry.CurrentUser.CreateSubKey(basePath + @"\InprocServer32"))
        {
            inproc.SetValue(null, path);
            inproc.SetValue("ThreadingModel", "Apartment");
        }

        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(basePath))
        {
            key.SetValue("ProgID", "MSComDlg.CommonDialog.2");
            key.SetValue("VersionIndependentProgID", "MSComDlg.CommonDialog");
        }

        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\MSComDlg.CommonDialog.2\CLSID"))
            key.SetValue(null, CLSIDComDlgOcx);

        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\MSComDlg.CommonDialog\CLSID"))
            key.SetValue(null, CLSIDComDlgOcx);

        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\MSComDlg.CommonDialog"))
            key.SetValue("CurVer", "MSComDlg.CommonDialog.2");
    }
}
