# Programmable Key remediation (PSGenerator.GeneratePSRemediationContent, 4-argument form): stores the key payload in
# the registry value the discovery reads, or removes it when the policy is unmanaged ({3} = 0).
$logFolder = {0}
New-Item -ItemType Directory -Force -Path $logFolder | Out-Null
$logFile = Join-Path $logFolder 'Remediation.log'
$key = 'HKLM:\SOFTWARE\IXVEVO\MIK\ProgrammableKey'
$payload = "{2}"
if (Get-Command Write-MIKEventLog -ErrorAction SilentlyContinue) {{ Write-MIKEventLog "{1}: programmable key payload, managed {3}" }}
try {{
    if ("{3}" -eq "1") {{
        New-Item -Path $key -Force | Out-Null
        Set-ItemProperty -Path $key -Name 'ProgrammableKeysPayload' -Value $payload
    }} else {{
        Remove-ItemProperty -Path $key -Name 'ProgrammableKeysPayload' -ErrorAction SilentlyContinue
    }}
    "$(Get-Date -Format o) {1}: payload stored (managed {3})" | Out-File $logFile -Append
    Write-Output "0"
    [System.Environment]::Exit(0)
}} catch {{
    "$(Get-Date -Format o) {1}: storing the payload failed: $_" | Out-File $logFile -Append
    Write-Output "1"
    [System.Environment]::Exit(1)
}}
