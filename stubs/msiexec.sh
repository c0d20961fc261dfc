#!/bin/sh
# Stand-in for Windows Installer, which these machines lack.
# Installed as /msiexec.exe it plays `msiexec /x <product code> /qr` (UnInstall.Main);
# as stubs/bin/SmSetup.msi on PATH it plays Windows opening the downloaded package
# (DownLoadSafeware.RunInstall), from the working folder it is started in.
if [ "$1" = "/x" ]; then
    echo "Windows Installer: removing product $2${3:+ (UI: $3, reduced)}"
else
    echo "Windows Installer: installing $PWD/SmSetup.msi ($(stat -c %s SmSetup.msi) bytes)"
fi
