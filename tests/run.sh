#!/usr/bin/env bash
# Starts the site as start.sh does and checks the page's jobs through it with curl.
cd "$(dirname "$0")/.."
site=http://127.0.0.1:8080
work=$(mktemp -d)
bash start.sh > "$work/site.log" 2>&1 &
site_pid=$!
trap 'kill $site_pid 2>/dev/null; wait; rm -rf "$work"' EXIT
for i in $(seq 120); do curl -sf -o /dev/null $site/certificados.aspx && break; sleep 1; done

passed=0 failed=0
check() { if eval "$2"; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $1"; fi; }
field() { sed -n "s/.*id=\"$1\" value=\"\([^\"]*\)\".*/\1/p" "$work/page.html"; }
# Opens the page in a new session, then posts it back as the browser does, with the given choice.
click() {
    rm -f "$work/cookies"
    curl -s -c "$work/cookies" -b "$work/cookies" -o "$work/page.html" $site/certificados.aspx
    curl -s -c "$work/cookies" -b "$work/cookies" -o "$work/answer.html" --data-urlencode "__VIEWSTATE=$(field __VIEWSTATE)" \
        --data-urlencode "__EVENTVALIDATION=$(field __EVENTVALIDATION)" ${1:+-d rbList=$1} -d btnOffice=Gerar $site/certificados.aspx
}

# Job 1: the page shows form1, one choice per template and the button.
status=$(curl -s -o "$work/page.html" -w '%{http_code}' $site/certificados.aspx)
check "page answers 200" '[ "$status" = 200 ]'
check "page shows form1 and btnOffice" 'grep -q "id=\"form1\"" "$work/page.html" && grep -q "id=\"btnOffice\"" "$work/page.html"'
for template in src/arquivos/*.doc; do
    choice=$(basename "$template" .doc)
    check "page offers $choice" 'grep -q "name=\"rbList\" value=\"$choice\"" "$work/page.html"'
done

# Job 2: a click on a choice alerts the time and opens the filled certificate.
click certificado
check "answer alerts the processing time" 'grep -q "alert(.Tempo de Processamento: [0-9.,E-]* Segundos.)" "$work/answer.html"'
url=$(grep -o "window.open('$site/arquivos/clientes/11222333000144/certificado[0-9]\{14\}\.pdf'" "$work/answer.html" | cut -d"'" -f2)
check "answer opens the PDF's URL" '[ -n "$url" ]'
curl -s -o "$work/certificate.pdf" "$url"
text=$(pdftotext "$work/certificate.pdf" - 2>/dev/null | tr '\n' ' ')
check "PDF holds the session's values" '[[ $text == *"Fulana de Tal"*"Treinamento de Faturamento"*"11/11/2016"*"carga horária de 4 Horas"* ]]'
check "PDF has no placeholder left" '[[ -n $text && $text != *"#VAR"* ]]'
check "PDF page is A4 portrait" 'pdfinfo "$work/certificate.pdf" | grep -q "595 x 842 pts"'

# With no choice the code's own catch alerts the error, opens nothing and makes no PDF.
before=$(ls src/arquivos/clientes/11222333000144 | wc -l)
click
check "no choice: answer alerts the error and neither script" 'grep -q "id=\"form1\"" "$work/answer.html" && grep -q "alert(.Erro ao gerar o certificado..)" "$work/answer.html" && ! grep -q "Tempo de Processamento\|window.open(" "$work/answer.html"'
check "no choice: no new PDF" '[ "$(ls src/arquivos/clientes/11222333000144 | wc -l)" = "$before" ]'

[ "$failed" = 0 ] || cat "$work/site.log"
echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
