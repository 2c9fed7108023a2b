#!/bin/bash
# Builds ExecAction and stubs/libuser32.dll.so, then runs each job as a user does.
cd "$(dirname "$0")" || exit 1
dotnet build -v q src/ExecAction && cc -shared -fPIC -o stubs/libuser32.dll.so stubs/user32.c || exit 1
export LD_LIBRARY_PATH=stubs TMPDIR=$(mktemp -d)
trap 'rm -rf "$TMPDIR"' EXIT
passed=0
failed=0

check() # NAME CODE TEXT: ExecAction exited with CODE, and TEXT was printed
{
    if [ $code = $2 ] && grep -qF -- "$3" <<< "$output"
    then
        passed=$((passed + 1))
    else
        failed=$((failed + 1))
        echo "FAIL: $1: exit code $code, output: $output"
    fi
}

run()
{
    output=$(src/ExecAction/bin/Debug/net10.0/ExecAction "$@")
    code=$?
}

run
check "no argument" 1 "Usage:"
run "bpu example.com"
check "no Fiddler" 2 "ERROR: Fiddler window was not found."

exec 3< <(exec stubs/fiddler)
read -r ready <&3
run "bpu example.com"
read -t 5 -r output <&3
kill $!
check "Fiddler running" 0 "message 74 (61181): bpu example.com"

echo "$passed passed, $failed failed"
[ $failed = 0 ]
