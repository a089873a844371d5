# Sure Sense discovery (PSGenerator.GeneratePSDiscoveryContentSansPayload): calls the status method {4} of the plugin's
# WMI provider class and prints the state in the form of the rule value (enabled -> enable, disabled -> disable).
$logFolder = {0}
New-Item -ItemType Directory -Force -Path $logFolder | Out-Null
$logFile = Join-Path $logFolder 'Discovery.log'
try {{
    $result = Invoke-CimMethod -Namespace '{2}' -ClassName '{3}' -MethodName '{4}'
    $status = "$($result.status)"
    "$(Get-Date -Format o) {1}: {4} returned '$status', the policy wants '{5}'" | Out-File $logFile -Append
    Write-Output ($status -replace 'd$', '')
}} catch {{
    "$(Get-Date -Format o) {1}: {4} failed: $_" | Out-File $logFile -Append
    Write-Output "Non-Compliant"
}}
