#!/usr/bin/env bash
# Stand-in for the Windows host: runs the given command with the environment that the project's
# code finds on Windows. The host's state lives in $HURRICANE_HOST (default: .host in the checkout):
#   registry/   HKLM, through Mono's MONO_REGISTRY_PATH
#   lib/        libfbembed.so (Debian's libfbclient.so.2 under the embedded client's name) and
#               libnetapi32.so (stubs/netapi32), found by Mono through LD_LIBRARY_PATH
#   windir/     %windir%: cmd.exe and aspnet_regiis.exe (stubs/windir), IIS's applicationHost.config,
#               the local groups that netapi32 keeps
# The host is a Windows Server 2012 R2 (HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion).
# Usage: bash stubs/host/run.sh COMMAND [ARGS...]
set -euo pipefail
stubs=$(cd "$(dirname "$0")/.." && pwd)
host=${HURRICANE_HOST:-$stubs/../.host}
mkdir -p "$host/lib" "$host/registry" "$host/windir"
host=$(cd "$host" && pwd)

fbclient=$(/sbin/ldconfig -p | awk '/libfbclient\.so\.2 / && !found {print $NF; found = 1}')
[ -n "$fbclient" ] && ln -sf "$fbclient" "$host/lib/libfbembed.so"

cp -r "$stubs/windir/." "$host/windir/"
[ "$host/lib/libnetapi32.so" -nt "$stubs/netapi32/netapi32.c" ] ||
  gcc -shared -fPIC -o "$host/lib/libnetapi32.so" "$stubs/netapi32/netapi32.c"

version="$host/registry/LocalMachine/software/microsoft/windows nt/currentversion"
if [ ! -f "$version/values.xml" ]; then
  mkdir -p "$version"
  printf '<values>\n<value name="CurrentVersion" type="string">6.3</value>\n<value name="ProductName" type="string">Windows Server 2012 R2 Standard</value>\n</values>\n' > "$version/values.xml"
fi

export windir="$host/windir"
export PATH="$windir/System32:$PATH"
export MONO_REGISTRY_PATH="$host/registry"
export LD_LIBRARY_PATH="$host/lib${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export MONO_IOMAP=all
exec "$@"
