# Sure Sense remediation (PSGenerator.GeneratePSRemediationContentOnlyPut): puts {5} = {6} with the '{4}' method of the
# plugin's WMI provider class.
$logFolder = {0}
New-Item -ItemType Directory -Force -Path $logFolder | Out-Null
$logFile = Join-Path $logFolder 'Remediation.log'
$value = "{6}"
$setXml = "<si:put xmlns:si='http://frameworks.hp.com/siam'><si:header /><si:values><si:put_value name='{5}' interpretAs='string'>$value</si:put_value></si:values></si:put>"
try {{
    $result = Invoke-CimMethod -Namespace '{2}' -ClassName '{3}' -MethodName '{4}' -Arguments @{{ xml = $setXml }}
    "$(Get-Date -Format o) {1}: {5} = '$value' returned $($result.ReturnValue)" | Out-File $logFile -Append
    Write-Output "$([int]$result.ReturnValue)"
    [System.Environment]::Exit([int]$result.ReturnValue)
}} catch {{
    "$(Get-Date -Format o) {1}: setting {5} failed: $_" | Out-File $logFile -Append
    Write-Output "1"
    [System.Environment]::Exit(1)
}}
