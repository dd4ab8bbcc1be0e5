#!/usr/bin/env bash
# Builds and runs the library example under Mono: bash example/library-example.sh [ontology.owl]
set -e
here=$(cd "$(dirname "$0")" && pwd)
dotnet build "$here/LibraryExample/LibraryExample.csproj" -o "$here/LibraryExample/bin/out" -v q -nologo
owl=$(realpath "${1:-$here/rivers.owl}")
cd "$here/LibraryExample/bin/out" && mono LibraryExample.exe "$owl"
