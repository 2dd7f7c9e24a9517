@echo off
rem Adds the agent's certificate (ScannerAgentCert.cer beside this file) to the certificate store
rem of each Firefox profile of this user, so that Firefox trusts https://localhost:9091.
rem Needs NSS's certutil.exe on PATH.
for /d %%p in ("%APPDATA%\Mozilla\Firefox\Profiles\*") do (
    certutil -A -n "ScannerAgentCert" -t "C,," -i "%~dp0ScannerAgentCert.cer" -d "sql:%%p"
)
