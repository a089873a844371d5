# Sure View remediation (PSGenerator.GenerateBEAMPSRemediationContent): sets one setting with the '{4}' method of the
# plugin's WMI provider class.
$logFolder = {0}
New-Item -ItemType Directory -Force -Path $logFolder | Out-Null
$logFile = Join-Path $logFolder 'Remediation.log'
$value = "{8}"
$setXml = @'
{6}
'@
$beamXml = @'
{9}
'@
if ($beamXml.Trim()) {{ $setXml = $beamXml }}  # BEAM-signed payload when P21 keys exist
if (Get-Command Write-MIKEventLog -ErrorAction SilentlyContinue) {{ Write-MIKEventLog "{1}: setting {7}" }}
try {{
    $result = Invoke-CimMethod -Namespace '{2}' -ClassName '{3}' -MethodName '{4}' -Arguments @{{ xml = $setXml }}
    "$(Get-Date -Format o) {1}: {4} {7} = '$value' returned $($result.ReturnValue)" | Out-File $logFile -Append
    Write-Output "$([int]$result.ReturnValue)"
    [System.Environment]::Exit([int]$result.ReturnValue)
}} catch {{
    "$(Get-Date -Format o) {1}: setting {7} failed: $_" | Out-File $logFile -Append
    Write-Output "1"
    [System.Environment]::Exit(1)
}}
