# Sourced by start.sh and .ci/run: gives the shell the stand-ins that the program needs off
# Windows. Starts the stand-in domain (samba-dc.sh) when it is not running, builds the user32
# stand-in, and sets the settings that Windows would give.
stubs_dir=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)

# The logged-on domain user, which the System.DirectoryServices stand-in binds as.
export LDAP_USER="${LDAP_USER:-Administrator@corp.test}"
export LDAP_PASSWORD="${LDAP_PASSWORD:-Stand1n-Passw0rd}"
# The domain the Choose domain page proposes, and the temp folder SerializerUtils expands.
export USERDNSDOMAIN="${USERDNSDOMAIN:-corp.test}"
export temp="${temp:-${TMPDIR:-/tmp}}"

bash "$stubs_dir/samba-dc.sh"

gcc -shared -fPIC -o "$stubs_dir/user32/libuser32.so" "$stubs_dir/user32/user32.c"
export LD_LIBRARY_PATH="$stubs_dir/user32${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
