#!/usr/bin/env bash
# Builds Data_Import, lays out the run folder (run/) and starts the program there under Mono.
set -e
cd "$(dirname "$0")"
dotnet build Data_Import/Data_Import.csproj -c Release -o run -nologo -v q
# Program.Main reads C:\IlluminatusDXA\elralin\rsc\DataImport.ini: under Mono on Linux one file of that name.
cp Data_Import/rsc/DataImport.ini 'run/C:\IlluminatusDXA\elralin\rsc\DataImport.ini'
cd run
exec mono Data_Import.exe "$@"
