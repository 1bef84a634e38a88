#!/usr/bin/env bash
# OSM Explorer: ./run.sh test  installs what is missing, starts and loads the road database,
#                             starts the stand-in tile server, builds and runs the tests.
#               ./run.sh start does the same set-up, builds and starts the program with Mono.
set -euo pipefail
cd "$(dirname "$0")"

setup() {
    local packages="mono-devel libmono-system-windows-forms4.0-cil xvfb xauth postgresql python3 curl"
    # shellcheck disable=SC2086
    if ! dpkg -s $packages >/dev/null 2>&1; then
        apt-get update -qq
        DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $packages >/dev/null
    fi
    local version
    version=$(ls /usr/lib/postgresql | sort -n | tail -1)
    [ -n "$(pg_lsclusters -h | awk -v v="$version" '$1 == v')" ] || pg_createcluster "$version" main >/dev/null
    pg_ctlcluster "$version" main start 2>/dev/null || true
    for _ in $(seq 30); do pg_isready -q -h localhost && break; sleep 1; done
    su postgres -c "psql -qtAc \"SELECT 1 FROM pg_roles WHERE rolname = 'osm'\"" | grep -q 1 \
        || su postgres -c "psql -qc \"CREATE ROLE osm LOGIN PASSWORD 'osm'\""
    su postgres -c "psql -qtAc \"SELECT 1 FROM pg_database WHERE datname = 'osm'\"" | grep -q 1 \
        || su postgres -c "createdb -O osm osm"
    PGPASSWORD=osm PGOPTIONS=--client-min-messages=warning psql -q -h localhost -U osm -d osm -v ON_ERROR_STOP=1 \
        -f src/OsmExplorer/Data/schema.sql -f src/OsmExplorer/Data/network.sql
    if ! curl -sf -o /dev/null http://localhost:8077/osm/0/0/0.png; then
        nohup python3 stubs/tileserver.py 8077 >/dev/null 2>&1 &
        for _ in $(seq 20); do curl -sf -o /dev/null http://localhost:8077/osm/0/0/0.png && break; sleep 0.5; done
    fi
}

setup
case "${1:-}" in
    test)
        xvfb-run -a dotnet test tests/OsmExplorer.Tests/OsmExplorer.Tests.csproj ;;
    start)
        dotnet build src/MapDemo/MapDemo.csproj -nologo -v q
        if [ -n "${DISPLAY:-}" ]; then runner=(); else runner=(xvfb-run -a); fi
        MONO_IOMAP=all "${runner[@]}" mono src/MapDemo/bin/Debug/net48/MapDemo.exe ;;
    *)
        echo "usage: ./run.sh test|start" >&2; exit 2 ;;
esac
