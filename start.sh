#!/bin/bash
# Starts the replacement price server and the console device on it; the server stops when the device quits.
cd "$(dirname "$0")"
dotnet build Shutters.sln -v q -nologo >/dev/null || { echo "build failed: run dotnet build Shutters.sln"; exit 1; }
dotnet stubs/PriceServer/bin/Debug/net10.0/PriceServer.dll >/dev/null & server=$!
trap 'kill $server 2>/dev/null' EXIT
until (exec 3<>/dev/tcp/localhost/5080) 2>/dev/null; do sleep 0.2; done
dotnet stubs/Device/bin/Debug/net10.0/Device.dll 2>/dev/null
