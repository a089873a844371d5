# Security provisioning remediation (PSGenerator.GeneratePSRemediationContent): runs the provisioning command with the
# '{4}' method of the plugin's WMI provider class, then turns BEAM on or off and sets and locks the local access key.
# Filled with: {7} command, {8} command name, {9} compare as data type, {10} policy GUID, {11} version, {12} BEAM keys
# found, {13} enable BEAM, {14}/{15} enable/disable payloads, {16} set-LAK payload, {17} lock-LAK payload, {18} counter,
# {19} signing key modulus (base64).
$logFolder = {0}
New-Item -ItemType Directory -Force -Path $logFolder | Out-Null
$logFile = Join-Path $logFolder 'Remediation.log'
function Invoke-Siam([string]$method, [string]$xml) {{
    if (-not $xml.Trim()) {{ return 0 }}
    $r = Invoke-CimMethod -Namespace '{2}' -ClassName '{3}' -MethodName $method -Arguments @{{ xml = $xml }}
    "$(Get-Date -Format o) {1}: $method returned $($r.ReturnValue)" | Out-File $logFile -Append
    return [int]$r.ReturnValue
}}
$commandXml = @'
{6}
'@
$enableXml = @'
{14}
'@
$disableXml = @'
{15}
'@
$setLakXml = @'
{16}
'@
$lockLakXml = @'
{17}
'@
"$(Get-Date -Format o) {1}: {7} = '{8}' (policy {10} version {11}, counter {18}, compare as data type {9}, key modulus {19})" | Out-File $logFile -Append
try {{
    $rc = Invoke-Siam '{4}' $commandXml
    if ($rc -eq 0 -and "{12}" -eq "True") {{
        if ("{13}" -eq "True") {{ $rc = Invoke-Siam 'put' $enableXml }} else {{ $rc = Invoke-Siam 'put' $disableXml }}
        if ($rc -eq 0) {{ $rc = Invoke-Siam 'put' $setLakXml }}
    }}
    if ($rc -eq 0) {{ $rc = Invoke-Siam 'put' $lockLakXml }}
    Write-Output "$rc"
    [System.Environment]::Exit($rc)
}} catch {{
    "$(Get-Date -Format o) {1}: {7} failed: $_" | Out-File $logFile -Append
    Write-Output "1"
    [System.Environment]::Exit(1)
}}
