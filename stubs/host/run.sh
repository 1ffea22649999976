#!/usr/bin/env bash
# Stand-in for the Windows host: runs the given command with the environment that the project's
# code finds on Windows. The host's state lives in $HURRICANE_HOST (default: .host in the checkout):
#   registry/   HKLM, through Mono's MONO_REGISTRY_PATH
#   lib/        libfbembed.so (Debian's libfbclient.so.2 under the embedded client's name)
# Usage: bash stubs/host/run.sh COMMAND [ARGS...]
set -euo pipefail
stubs=$(cd "$(dirname "$0")/.." && pwd)
host=${HURRICANE_HOST:-$stubs/../.host}
mkdir -p "$host/lib" "$host/registry"
host=$(cd "$host" && pwd)

fbclient=$(/sbin/ldconfig -p | awk '/libfbclient\.so\.2 /{print $NF; exit}')
[ -n "$fbclient" ] && ln -sf "$fbclient" "$host/lib/libfbembed.so"

export MONO_REGISTRY_PATH="$host/registry"
export LD_LIBRARY_PATH="$host/lib${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export MONO_IOMAP=all
exec "$@"
