#!/usr/bin/env bash
# Starts the app on the stand-ins: the web service on 127.0.0.1:5080, then the phone reaching it
# through HTTP_PROXY, with the GPS_LOCATION it is given; the service stops when the phone ends.
set -euo pipefail
cd "$(dirname "$0")/../.."
dotnet build stubs/WebService -nologo -v q >&2
dotnet build stubs/Phone -nologo -v q >&2
dotnet stubs/WebService/bin/Debug/net10.0/WebService.dll --urls http://127.0.0.1:5080 >&2 &
service=$!
trap 'kill $service' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/5080) 2>/dev/null; do sleep 0.2; done
HTTP_PROXY=http://127.0.0.1:5080 dotnet stubs/Phone/bin/Debug/net10.0/Phone.dll
