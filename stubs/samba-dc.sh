#!/usr/bin/env bash
# A stand-in for the Active Directory domain the program scans: a Samba AD DC for CORP.TEST
# on 127.0.0.1, with a second site, a few users and computers. Used by the start script and CI.
# Idempotent: provisions and seeds once, starts samba if it is not running, exits 0 when it is.
set -euo pipefail

LDAP_PASSWORD="${LDAP_PASSWORD:-Stand1n-Passw0rd}"
DATA_DIR="${DC_DATA_DIR:-/var/lib/weakpasswords-dc}"
CONF="$DATA_DIR/etc/smb.conf"
SAM="$DATA_DIR/private/sam.ldb"
BASE="DC=corp,DC=test"

port_open()
{
    (exec 3<>/dev/tcp/127.0.0.1/389) 2>/dev/null
}

if port_open; then
    echo "samba-dc: already running on 127.0.0.1:389"
    exit 0
fi

# 1-2. Provision once, outside the repo, listening on loopback with only the ldap service.
if [ ! -f "$CONF" ]; then
    echo "samba-dc: provisioning CORP.TEST in $DATA_DIR"
    mkdir -p "$DATA_DIR"
    samba-tool domain provision --targetdir="$DATA_DIR" \
        --realm=CORP.TEST --domain=CORP --host-name=DC1 \
        --server-role=dc --dns-backend=NONE \
        --adminpass="$LDAP_PASSWORD" \
        --option="interfaces = lo" \
        --option="bind interfaces only = yes" \
        --option="ldap server require strong auth = no" \
        --option="server services = ldap" >"$DATA_DIR/provision.log" 2>&1 \
        || { cat "$DATA_DIR/provision.log" >&2; echo "samba-dc: provision failed" >&2; exit 1; }
fi
# The provision leaves this one out of the generated smb.conf, so it is added here.
grep -q "ldap server require strong auth" "$CONF" \
    || sed -i 's/^\[global\]$/&\n\tldap server require strong auth = no/' "$CONF"

# 3. Host names of the domain and its two DCs.
for name in corp.test dc1.corp.test dc2.corp.test; do
    grep -qE "^127\.0\.0\.1[[:space:]].*\b$name\b" /etc/hosts || echo "127.0.0.1 $name" >>/etc/hosts
done

# 4. Start samba (it daemonizes) and wait for its LDAP port.
samba -s "$CONF"
for _ in $(seq 1 60); do
    port_open && break
    sleep 1
done
if ! port_open; then
    echo "samba-dc: samba did not answer on 127.0.0.1:389 within 60 s (see $DATA_DIR/var/log or run 'samba -s $CONF -i')" >&2
    exit 1
fi
echo "samba-dc: running on 127.0.0.1:389"

# 5. Seed once: site Branch with DC2, users, and computers in OU=Workstations.
if [ ! -f "$DATA_DIR/seeded" ]; then
    echo "samba-dc: seeding"
    ldap()
    {
        "$@" -x -H ldap://127.0.0.1 -D Administrator@corp.test -w "$LDAP_PASSWORD" >/dev/null
    }
    samba-tool sites create Branch -s "$CONF" -H "$SAM" >/dev/null
    samba-tool computer create DC2 -s "$CONF" -H "$SAM" --computerou="OU=Domain Controllers" >/dev/null
    ldap ldapadd <<EOF
dn: CN=DC2,CN=Servers,CN=Branch,CN=Sites,CN=Configuration,$BASE
objectClass: server
dNSHostName: dc2.corp.test
serverReference: CN=DC2,OU=Domain Controllers,$BASE
EOF
    for user in alice bob carol; do
        samba-tool user create "$user" "User-Passw0rd" -s "$CONF" -H "$SAM" >/dev/null
    done
    samba-tool ou create "OU=Workstations,$BASE" -s "$CONF" -H "$SAM" >/dev/null
    for ws in WS1 WS2 WS3 WS4; do
        samba-tool computer create "$ws" -s "$CONF" -H "$SAM" --computerou="OU=Workstations" >/dev/null
    done
    now=$(( ($(date +%s) + 11644473600) * 10000000 ))
    for ws in WS1 WS2; do
        ldap ldapmodify <<EOF
dn: CN=$ws,OU=Workstations,$BASE
changetype: modify
replace: lastLogonTimestamp
lastLogonTimestamp: $now
EOF
    done
    touch "$DATA_DIR/seeded"
fi
