#!/usr/bin/env bash
# Builds the library and runs all tests under Mono, with the stand-ins of stubs/: the LogonUser libraries
# and a slapd for Active Directory on 127.0.0.1:3890 (tests/App.config points the tests at it).
set -euo pipefail
cd "$(dirname "$0")"
for lib in advapi32 kernel32; do cc -shared -fPIC -o "stubs/logon/lib$lib.so" stubs/logon/logon.c; done
export LD_LIBRARY_PATH="$PWD/stubs/logon${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}" LOGON_ACCOUNTS="$PWD/stubs/logon/accounts"
cd stubs/ldap
rm -rf db && mkdir db && slapadd -f slapd.conf -l users.ldif
slapd -d 0 -f slapd.conf -h ldap://127.0.0.1:3890/ & slapd_pid=$!
trap 'kill $slapd_pid' EXIT
cd ../..
dotnet test tests
