# Sure Sense remediation (PSGenerator.GeneratePSRemediationContentForFilesList): puts the list {5} with the '{4}' method
# of the plugin's WMI provider class, one base64 (UTF-16) path per value. {6} sets and logs the paths, {7} encodes
# them, {8} is the put value lines.
$logFolder = {0}
New-Item -ItemType Directory -Force -Path $logFolder | Out-Null
$logFile = Join-Path $logFolder 'Remediation.log'
{6}
{7}
$setXml = @"
<si:put xmlns:si='http://frameworks.hp.com/siam'><si:header /><si:values>
{8}
</si:values></si:put>
"@
try {{
    $result = Invoke-CimMethod -Namespace '{2}' -ClassName '{3}' -MethodName '{4}' -Arguments @{{ xml = $setXml }}
    "$(Get-Date -Format o) {1}: {5} returned $($result.ReturnValue)" | Out-File $logFile -Append
    Write-Output "$([int]$result.ReturnValue)"
    [System.Environment]::Exit([int]$result.ReturnValue)
}} catch {{
    "$(Get-Date -Format o) {1}: setting {5} failed: $_" | Out-File $logFile -Append
    Write-Output "1"
    [System.Environment]::Exit(1)
}}
