#!/usr/bin/env bash
# Compila, inicia em segundo plano o substituto da Web API do ERP com o seu dados.json e abre o
# Monitor ECF com o Mono (sob xvfb-run quando não há tela).
set -e
cd "$(dirname "$0")"
dotnet build stubs/ErpWebApi -c Release -v q -nologo
dotnet build src -c Release -v q -nologo
bin=src/bin/Release/net48
mono stubs/ErpWebApi/bin/Release/net48/ErpWebApi.exe $bin/Configs/Config.xml stubs/ErpWebApi/dados.json &
trap "kill $!" EXIT
porta=$(sed -n 's|.*<CaminhoWebAPi>[a-z]*://[^:/]*:\([0-9]*\).*|\1|p' $bin/Configs/Config.xml)
until (exec 3<>/dev/tcp/localhost/$porta) 2>/dev/null; do sleep 0.2; done
if [ -n "$DISPLAY" ]; then mono $bin/GarbeVel.ECF.exe; else xvfb-run -a mono $bin/GarbeVel.ECF.exe; fi
