#!/usr/bin/env bash
# The start (stand-in for installing and opening the app on a phone): builds, starts the Pelvelix backend stand-in on a
# free loopback port in the background, and runs the phone stand-in in the foreground with the app's settings. The
# server stops when the phone exits. Arguments go to the phone (--datos DIR, --id ID, --version V).
# Settings: TALSAVAN_CLAVE_CIFRADO and TALSAVAN_IV_CIFRADO (the same to the app and the server), PELVELIX_DATOS,
# PELVELIX_BUZON (outbox file), PELVELIX_ESTADO (the server's state, kept between starts; delete it to start from the
# seed again), PELVELIX_VERSION_MINIMA, PELVELIX_LIMITE_DIARIO.
set -euo pipefail
cd "$(dirname "$0")/.."

export TALSAVAN_CLAVE_CIFRADO="${TALSAVAN_CLAVE_CIFRADO:-clave-local-de-32-bytes-talsavan}"
export TALSAVAN_IV_CIFRADO="${TALSAVAN_IV_CIFRADO:-iv-local-16bytes}"
export PELVELIX_BUZON="${PELVELIX_BUZON:-$PWD/stubs/buzon.txt}"
export PELVELIX_ESTADO="${PELVELIX_ESTADO:-$PWD/stubs/estado.json}"

dotnet build stubs/Pelvelix/Pelvelix.csproj -v q -nologo -clp:"ErrorsOnly;NoSummary" >&2
dotnet build stubs/Telefono/Telefono.csproj -v q -nologo -clp:"ErrorsOnly;NoSummary" >&2

registro=$(mktemp)
PELVELIX_PUERTO=0 dotnet stubs/Pelvelix/bin/Debug/net10.0/Pelvelix.dll > >(tee "$registro") 2>&1 &
servidor=$!
trap 'kill $servidor 2>/dev/null; rm -f "$registro"' EXIT
for _ in $(seq 1 300); do
  url=$(grep -o 'http://127\.0\.0\.1:[0-9]*' "$registro" | head -n 1 || true)
  [ -n "$url" ] && break
  kill -0 $servidor 2>/dev/null || { echo "Pelvelix no arrancó" >&2; exit 1; }
  sleep 0.1
done
[ -n "$url" ] || { echo "Pelvelix no respondió" >&2; exit 1; }

export TALSAVAN_URL_SERVICIO="$url"
dotnet stubs/Telefono/bin/Debug/net10.0/Telefono.dll "$@"
