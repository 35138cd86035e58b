#!/bin/sh
# Sample data for the SQL Server stand-in (not main code): creates the sample databases (master's
# account-set list and one account database per version the site maps) in a data directory.
# Each account database gets its product tables (seed/<family>.sql), then the project's own script
# (web/db/...), then its sample rows (seed/<database>.sql, and seed/v3demo.sql for the V3 sets). Re-running on the same directory is harmless.
# The QF and CM sets (seed/qf*.sql, seed/cm*.sql) take the project's shared objects from web/db/v3/v3_41.sql, as the
# code names no script for QF or CM, then their own add-on procedures from web/db/qf/qf.sql and web/db/cm/cm.sql.
# usage: stubs/SqlServer/seed/seed.sh <data dir>
set -e
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$here/../../.." && pwd)
db=$root/web/db
data=${1:?usage: seed.sh <data dir>}
log=$(mktemp)
mono "$root/stubs/SqlServer/bin/SqlServer.exe" --port 0 --data "$data" \
	--seed "$db/master.sql" --db master --seed "$here/master.sql" --db master \
	--seed "$here/v3.sql" --db v3_41demo --seed "$db/v3/v3_41.sql" --db v3_41demo --seed "$here/v3_41demo.sql" --db v3_41demo --seed "$here/v3demo.sql" --db v3_41demo \
	--seed "$here/v3.sql" --db v3_60demo --seed "$db/v3/V3_60.sql" --db v3_60demo --seed "$here/v3_60demo.sql" --db v3_60demo --seed "$here/v3demo.sql" --db v3_60demo \
	--seed "$here/hh2005.sql" --db hh2005demo --seed "$db/hh/hh2005.sql" --db hh2005demo --seed "$here/hh2005demo.sql" --db hh2005demo \
	--seed "$here/hh8.sql" --db hh366_81demo --seed "$db/hh/hh366_81.sql" --db hh366_81demo --seed "$here/hh366_81demo.sql" --db hh366_81demo \
	--seed "$here/hh8.sql" --db hh2_81demo --seed "$db/hh/hhⅡ_81.sql" --db hh2_81demo --seed "$here/hh2_81demo.sql" --db hh2_81demo \
	--seed "$here/cm.sql" --db cmdemo --seed "$db/v3/v3_41.sql" --db cmdemo --seed "$db/cm/cm.sql" --db cmdemo --seed "$here/cmdemo.sql" --db cmdemo \
	--seed "$here/qf.sql" --db qfdemo --seed "$db/v3/v3_41.sql" --db qfdemo --seed "$db/qf/qf.sql" --db qfdemo --seed "$here/qfdemo.sql" --db qfdemo \
	>"$log" 2>&1 &
pid=$!
# The stand-in seeds, then listens: stop it (this process only) once it listens or has ended.
while kill -0 $pid 2>/dev/null && ! grep -q "listening" "$log"; do sleep 0.2; done
kill $pid 2>/dev/null || true
wait $pid 2>/dev/null || true
cat "$log"
if grep -q ": errors" "$log"; then rm -f "$log"; exit 1; fi
rm -f "$log"
