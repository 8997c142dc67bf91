# Source this file: points unixODBC at the FileMaker ODBC stand-in (odbcinst.ini beside it).
export ODBCSYSINI="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
export LD_LIBRARY_PATH="$(dirname "$(ls /usr/lib/*/odbc/psqlodbcw.so | head -n 1)")${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
