/*
 * Starts Windows Installer to uninstall the product with the braced code, showing reduced UI.
 */
using System;

namespace Uninstall
{
	class UnInstall
	{
		[STAThread]
		static void Main(string[] args)
		{
			string path = System.Environment.SystemDirectory;
			// Main returns at once and does not wait for msiexec to finish.
			System.Diagnostics.Process.Start(path+ "\\msiexec.exe", "/x {390A0C6A-8AD6-4D0F-80EC-8EDDF4BA3179} /qr");
		}
	}
}
