#!/usr/bin/env bash
# Builds and serves two copies of the site through start.sh and checks each job of FrmSignProxy.aspx with curl.
cd "$(dirname "$0")"
T=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$T"' EXIT
pass=0
fail=0

# hpagfc: the HPAGFC deployment with its forms and menu; test: a connection string without HPAGFC
for site in hpagfc test; do
    cp -r src "$T/$site"
    rm -rf "$T/$site/bin" "$T/$site/obj" "$T/$site/App_Data/"*.db
done
sqlite3 "$T/hpagfc/App_Data/HPAGFC.db" < src/App_Data/Sign.sql
sqlite3 "$T/hpagfc/App_Data/HPAGFC.db" "
INSERT INTO ActMain VALUES (115, '1150001', ''), (115, '1150002', 'TCase'), (115, '1150004', '');
INSERT INTO ActVisa1 VALUES (115, '1150001', 1);
INSERT INTO SysMenu VALUES (1, 'Sign/A1.aspx', '公務', '簽證', '主計', ''), (2, 'Sign/A1W.aspx', '公務', '簽證', '主計', '委辦'),
    (3, 'Sign/S8.aspx', '公務', '簽證', '承辦人', ''), (4, 'Sign/None.aspx', '公務', '簽證', '無權限', ''),
    (5, 'Sign/V1.aspx', '公務', '再簽', '主計', ''), (6, 'Fund/A1.aspx', '基金', '簽證', '主計', '');"
sed -i 's/HPAGFC\.db/Sign.db/' "$T/test/Web.config"
SITE=$T/hpagfc PORT=18080 ./start.sh > "$T/hpagfc.log" 2>&1 &
SITE=$T/test PORT=18090 ./start.sh > "$T/test.log" 2>&1 &
for port in 18080 18090; do
    for i in $(seq 60); do curl -sf -o /dev/null "http://127.0.0.1:$port/UI.Sign.Web/FrmSignProxy.aspx" && break; sleep 1; done
done

# check PORT QUERY STATUS TEXT: the answer has that status and holds that text
check() {
    out=$(curl -s -i --max-time 60 "http://127.0.0.1:$1/UI.Sign.Web/FrmSignProxy.aspx$2")
    if [[ $out == "HTTP/1.1 $3"* && $out == *"$4"* ]]; then
        pass=$((pass + 1))
    else
        fail=$((fail + 1))
        echo "FAIL $2: want $3 $4, got:"
        echo "$out"
    fi
}

# 簽證
check 18080 '?sn=B1150001&FormType=A1' 302 'Location: /Sign/A1.aspx?MenuID=1&acmwordnum=1150001&FormType=A1'
check 18080 '?sn=B1150002&FormType=A1' 302 'Location: /Sign/A1W.aspx?MenuID=2&acmwordnum=1150002&FormType=A1'
check 18080 '?acmWordNum=%20B1150001%20&FormType=%20A1%20' 302 'Location: /Sign/A1.aspx?MenuID=1&acmwordnum=1150001&FormType=A1'
check 18080 '?sn=B1150001&FormType=S9' 302 'Location: /Sign/S8.aspx?MenuID=3&acmwordnum=1150001&FormType=S9'
check 18080 '?sn=B1150001&FormType=ZZ' 302 'Location: /Sign/None.aspx?MenuID=4&acmwordnum=1150001&FormType=ZZ'
# 再簽
check 18080 '?sn=B1150001-1&FormType=A1' 302 'Location: /Sign/V1.aspx?MenuID=5&acmwordnum=1150001&acmNo1=1&FormType=A1'
check 18080 '?sn=B1150001-2&FormType=A1' 200 'alert("無法找到該筆資料，已被過濾掉。")'
# 基金
check 18090 '?sn=F1150004&FormType=A1&nodename=n1' 302 'Location: /HPAGFC/UI.Sign.Web/FrmSignProxy.aspx?sn=F1150004&FormType=A1&nodename=n1'
check 18080 '?sn=F1150004&FormType=A1' 302 'Location: /Fund/A1.aspx?MenuID=6&acmwordnum=1150004&FormType=A1'
# 訊息
check 18080 '' 200 'alert("表單編號空白")'
check 18080 '?sn=B9999999&FormType=A1' 200 'alert("無法找到該筆資料，已被過濾掉。")'
check 18080 '?sn=B1150001&FormType=R9' 200 'alert("找不到單元可顯示該筆資料。")'

[ "$fail" -eq 0 ] || cat "$T"/*.log
echo "$pass passed, $fail failed"
[ "$fail" -eq 0 ]
