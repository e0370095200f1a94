#!/bin/bash
# Starts the service B1Connector.exe (built into bin/) with the stand-ins it needs here: PostgreSQL with the
# seed of stubs/hana (the HANA server), the cloud stand-in on loopback (bin/CloudStandIn.exe; hub and portal),
# the two override files that point the program at it, and, where none exists, a subscription file for the
# company schema SBODEMOUS. Then runs the service in the foreground (mono-service --no-daemon); when it ends
# (kill -9 "$(cat /tmp/B1Connector.lock)", the pid its lock file holds) the cloud stand-in is stopped too.
set -euo pipefail
root="$(cd "$(dirname "$0")/.." && pwd)"
share=/usr/share   # Mono's common application data folder
port=5871

service postgresql start >/dev/null
bash "$root/stubs/hana/load.sh" >/dev/null

mono "$root/bin/CloudStandIn.exe" --url "http://127.0.0.1:$port/" --user alice --password secret &
cloud=$!
trap 'kill $cloud 2>/dev/null || true' EXIT
printf '%s' "http://127.0.0.1:$port/" > "$share/OVERRIDDEN_CRMFO_CLOUD_URL.txt"
printf '%s' "http://127.0.0.1:$port/portal/" > "$share/OVERRIDDEN_CRMFO_PORTAL_URL.txt"

if [ ! -f "$share/CRMFO_SUBSCRIPTIONS.json" ]; then
  cat > "$share/CRMFO_SUBSCRIPTIONS.json" <<'JSON'
{
  "DEMO-API-KEY": {
    "ApiKey": "DEMO-API-KEY", "Username": "alice", "Name": "Demo subscription", "Product": "SERVER_OUTLOOK",
    "Server": "http://127.0.0.1:5871/", "DatabaseServer": "localhost:5432", "SaUsername": "sbo", "SaPassword": "sbo",
    "DatabaseType": 9, "UseProxy": false, "ProxyAddress": "", "ProxyPort": 0, "DatabaseTrustedSecurity": false,
    "FactoryType": 2,
    "SapDatabases": [ { "Database": "SBODEMOUS", "Company": "OEC Computers US", "Username": "manager", "Password": "secret" } ],
    "AttachmentProvider": { "$type": "AttachmentStorage.FolderAttachmentProvider, AttachmentStorage", "Folder": "/var/tmp/crmfo-attachments" }
  }
}
JSON
  mkdir -p /var/tmp/crmfo-attachments
fi

# mono-service does not start while its lock file exists; a reload (the service ends with code 10) or a stop
# leaves it behind, so remove it when the process it names is gone.
lock=/tmp/B1Connector.lock
if [ -f "$lock" ] && ! kill -0 "$(cat "$lock")" 2>/dev/null; then rm -f "$lock"; fi
cd "$root/bin"
mono-service --no-daemon -l:$lock B1Connector.exe
