#!/usr/bin/env bash
# Builds and runs the tests against a throwaway PostgreSQL that it starts and stops again.
set -euo pipefail
cd "$(dirname "$0")/.."
export PGPORT=${PGPORT:-55433} PGWORK=$(mktemp -d)
trap 'bash scripts/db.sh stop' EXIT
MELA_DB=$(bash scripts/db.sh start) dotnet test tests
