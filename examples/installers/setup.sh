#!/bin/bash
# Lays out what the three installers read, under out/: Mono's emulated registry (the IDE's keys
# for 8.0 and 9.0 as an IDE install leaves them, and the product's install folders) and the
# install folder itself with the files the installers load or run. Run from the project's root
# after a build; then start the installers with MONO_REGISTRY_PATH=$PWD/out/registry.
set -e
root=$PWD/out
lm=$root/registry/LocalMachine/software
value() { mkdir -p "$1"; printf '<values>\n<value name="%s" type="string">%s</value>\n</values>\n' "$2" "$3" > "$1/values.xml"; }
for v in 8.0 9.0; do
	for k in packages installedproducts toolsoptionspages toolwindows menus editors; do mkdir -p "$lm/microsoft/visualstudio/$v/$k"; done
done
value "$lm/microsoft/visualstudio/8.0" InstallDir "$root/ide/"
value "$lm/sybase/adaptive server anywhere/10.0" Location "$root/sa"
value "$lm/sybase/sql anywhere/10.0" Location "$root/sa"
mkdir -p "$root/sa/win32/VS8" "$root/sa/Assembly/v2" "$root/sa/ultralite/UltraLite.NET/Assembly/v2"
cp stubs/VSPackage.AsaClient/bin/Debug/iAnywhere.VSPackage.AsaClient.dll "$root/sa/win32/VS8/"
cp stubs/SetupVSPackage/bin/Debug/SetupVSPackage.exe "$root/sa/Assembly/v2/"
cp iAnywhere.VSPackage.UltraLite/bin/Debug/iAnywhere.VSPackage.UltraLite.dll "$root/sa/ultralite/UltraLite.NET/Assembly/v2/"
