#!/usr/bin/env bash
# The one test command: installs what is missing, starts the loopback servers the tests use,
# builds Apps.sln and runs every test project. Exits non-zero on any failure.
set -uo pipefail
cd "$(dirname "$0")/.."
ROOT=$(pwd)
export MONO_IOMAP=all DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1

need=()
command -v mono >/dev/null || need+=(mono-complete)
command -v xvfb-run >/dev/null || need+=(xvfb)
command -v xauth >/dev/null || need+=(xauth)
command -v xdotool >/dev/null || need+=(xdotool)
command -v pg_ctlcluster >/dev/null || need+=(postgresql)
/usr/bin/python3 -c "import pyftpdlib" 2>/dev/null || need+=(python3-pyftpdlib)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q "${need[@]}" || exit 1
fi

# PostgreSQL on 127.0.0.1:5432, user postgres / postgres, database apps_test.
export PGHOST=${PGHOST:-127.0.0.1} PGPORT=${PGPORT:-5432} PGUSER=${PGUSER:-postgres} PGPASSWORD=${PGPASSWORD:-postgres}
export PGDATABASE=${PGDATABASE:-apps_test}
if ! pg_isready -q -h "$PGHOST" -p "$PGPORT"; then
  cluster=$(pg_lsclusters -h | awk 'NR==1{print $1" "$2}')
  pg_ctlcluster $cluster start || exit 1
  for _ in $(seq 30); do pg_isready -q -h "$PGHOST" -p "$PGPORT" && break; sleep 1; done
fi
# The password is set through the local socket (peer), on the postgres database: over TCP it asks
# for the password that is not set yet on a new machine.
su postgres -c "unset PGHOST PGDATABASE; psql -d postgres -q -c \"ALTER USER postgres PASSWORD '$PGPASSWORD'\"" >/dev/null || exit 1
psql -d postgres -tAc "SELECT 1 FROM pg_database WHERE datname='$PGDATABASE'" | grep -q 1 \
  || psql -d postgres -qc "CREATE DATABASE $PGDATABASE" || exit 1

# S3 (s3rver) and WebDAV (webdav-server) on loopback.
(cd scripts/servers && { [ -d node_modules/s3rver ] && [ -d node_modules/webdav-server ] || npm install --no-audit --no-fund -s; }) || exit 1
export TEST_S3_ENDPOINT=${TEST_S3_ENDPOINT:-http://127.0.0.1:4568} TEST_S3_ACCESS_KEY=S3RVER TEST_S3_SECRET_KEY=S3RVER
export TEST_WEBDAV_URL=${TEST_WEBDAV_URL:-http://127.0.0.1:1900/} TEST_WEBDAV_USER=tester TEST_WEBDAV_PASSWORD=secret
S3DIR=$(mktemp -d) DAVDIR=$(mktemp -d)
node --openssl-legacy-provider scripts/servers/node_modules/s3rver/bin/s3rver.js -a 127.0.0.1 -p 4568 -d "$S3DIR" --silent >/tmp/s3rver.log 2>&1 &
S3PID=$!
node scripts/servers/webdav.js 1900 "$DAVDIR" tester secret >/tmp/webdav.log 2>&1 &
DAVPID=$!
trap 'kill $S3PID $DAVPID 2>/dev/null' EXIT

dotnet build Apps.sln -c Release -nologo -v q -clp:ErrorsOnly || exit 1

fail=0 passed=0 failed=0
for proj in $(dotnet sln Apps.sln list | tr '\\' / | grep '^tests/.*\.csproj$'); do
  log=$(mktemp)
  # A run that hangs (a window left open, a test host that does not exit) is ended after 20 min.
  timeout -k 30 1200 xvfb-run -a dotnet test "$proj" -c Release --no-build -nologo 2>&1 | tee "$log"
  rc=${PIPESTATUS[0]}
  [ "$rc" -eq 124 ] && echo "$proj: timed out"
  p=$(grep -oE 'Passed: +[0-9]+' "$log" | awk '{s+=$2} END{print s+0}')
  f=$(grep -oE 'Failed: +[0-9]+' "$log" | awk '{s+=$2} END{print s+0}')
  # Mono's test host now and then crashes in its own runtime after WinForms tests (no test
  # fails), and a test of windows under Xvfb may miss its window on a loaded machine: a failed run
  # is made once more (the failed tests alone where the run names them), and its result counts.
  if [ "$rc" -ne 0 ]; then
    names=$(grep -oE '^\s+Failed [A-Za-z0-9_.]+ \[' "$log" | awk '{print "FullyQualifiedName="$2}' | sort -u | paste -sd'|')
    [ "$(echo "$names" | tr '|' '\n' | grep -c .)" -eq "$f" ] || names=
    echo "$proj: failed, run once more ${names:-(all)}"
    [ -n "$names" ] || p=0
    timeout -k 30 1200 xvfb-run -a dotnet test "$proj" -c Release --no-build -nologo ${names:+--filter "$names"} 2>&1 | tee "$log"
    rc=${PIPESTATUS[0]}
    p=$((p + $(grep -oE 'Passed: +[0-9]+' "$log" | awk '{s+=$2} END{print s+0}')))
    f=$(grep -oE 'Failed: +[0-9]+' "$log" | awk '{s+=$2} END{print s+0}')
  fi
  [ "$rc" -eq 0 ] || fail=1
  passed=$((passed+p)) failed=$((failed+f))
done
echo "$passed passed, $failed failed"
exit $fail
