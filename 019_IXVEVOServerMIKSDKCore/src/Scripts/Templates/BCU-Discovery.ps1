# BIOS configuration discovery (PSGenerator.GeneratePSDiscoveryContent): prints the current value of one setting, read with
# the 'get' method of the plugin's WMI provider class.
# Filled with: {7} enforced, {8} access mode, {9} policy GUID, {10} version, {11} base64 of the value (Wi-Fi profiles).
$logFolder = {0}
New-Item -ItemType Directory -Force -Path $logFolder | Out-Null
$logFile = Join-Path $logFolder 'Discovery.log'
$expected = "{5}"
$getXml = @"
{6}
"@
$enforced = "{7}"
"$(Get-Date -Format o) {1}: policy {9} version {10}, access {8}, enforced $enforced" | Out-File $logFile -Append
$base64Expected = "{11}"
if ($base64Expected) {{ $expected = $base64Expected }}
if ($enforced -eq "False" -and (Test-Path (Join-Path $logFolder ("{9}_{10}_" + "{4}" + ".applied")))) {{ Write-Output $expected; exit 0 }}
try {{
    $result = Invoke-CimMethod -Namespace '{2}' -ClassName '{3}' -MethodName 'get' -Arguments @{{ xml = $getXml }}
    $current = ([xml]($result.xml)).SelectSingleNode("//*[@name='{4}']").InnerText
    "$(Get-Date -Format o) {1}: {4} is '$current', the policy wants '$expected'" | Out-File $logFile -Append
    if ($base64Expected) {{ $current = [Convert]::ToBase64String([Text.Encoding]::UTF8.GetBytes("$current")) }}
    Write-Output $current
}} catch {{
    "$(Get-Date -Format o) {1}: reading {4} failed: $_" | Out-File $logFile -Append
    Write-Output "Non-Compliant"
}}
