#!/usr/bin/env bash
# Starts the app here: the API stand-in, then the host stand-in that renders the app in a browser.
# Prints the app's URL; Ctrl+C stops both.
set -e
cd "$(dirname "$0")"
[ -d stubs/WebViewHost/node_modules ] || npm install --prefix stubs/WebViewHost --no-audit --no-fund
dotnet build Allevik.Scoms.sln -v q -nologo -clp:ErrorsOnly
dotnet run --no-build --project stubs/Allevik.Api -- --urls http://127.0.0.1:5080 &
api=$!
dotnet run --no-build --project stubs/SmsGateway -- --urls http://127.0.0.1:5070 &
sms=$!
trap 'kill $api $sms $host 2>/dev/null' EXIT
until curl -s -o /dev/null http://127.0.0.1:5080/; do sleep 1; done
dotnet run --no-build --project stubs/WebViewHost -- --urls http://127.0.0.1:5090 &
host=$!
until curl -s -o /dev/null http://127.0.0.1:5090/; do sleep 1; done
echo "The app runs at http://127.0.0.1:5090 (sign in as admin / Admin@123)"
wait
