/*
 * Runs Uninstall.exe under Mono from the test binaries' folder and checks that its output shows a
 * request to remove the client's product code with a reduced user interface.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class UninstallTests
{
    // Needs the Windows Installer stand-in at /msiexec.exe (README, .ci/run).
    [Fact]
    public void Uninstall_asks_Windows_Installer_to_remove_the_client()
    {
        var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Uninstall.exe") + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
        using (Process p = Process.Start(info))
        {
            // The output is read to its end before waiting, so a full pipe cannot block the
            // process.
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            Assert.Contains("removing product {390A0C6A-8AD6-4D0F-80EC-8EDDF4BA3179} (UI: /qr", output);
        }
    }
}
