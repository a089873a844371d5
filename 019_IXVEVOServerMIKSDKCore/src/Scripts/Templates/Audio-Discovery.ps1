# Audio discovery (PSGenerator.GeneratePSDiscoveryContent): prints the current value of one setting, read with
# the 'get' method of the plugin's WMI provider class.
$logFolder = {0}
New-Item -ItemType Directory -Force -Path $logFolder | Out-Null
$logFile = Join-Path $logFolder 'Discovery.log'
$expected = "{5}"
$getXml = @'
{6}
'@
try {{
    $result = Invoke-CimMethod -Namespace '{2}' -ClassName '{3}' -MethodName 'get' -Arguments @{{ xml = $getXml }}
    $current = ([xml]($result.xml)).SelectSingleNode("//*[@name='{4}']").InnerText
    "$(Get-Date -Format o) {1}: {4} is '$current', the policy wants '$expected'" | Out-File $logFile -Append
    Write-Output $current
}} catch {{
    "$(Get-Date -Format o) {1}: reading {4} failed: $_" | Out-File $logFile -Append
    Write-Output "Non-Compliant"
}}
