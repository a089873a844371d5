# Programmable Key discovery (PSGenerator.GeneratePSDiscoveryContent, 4-argument form): prints the stored key payload as
# base64 of its UTF-16 text, the form the rule compares. The plugin names no WMI provider class: the payload is kept
# in the registry value below. Filled with: {2} the payload ("" when unmanaged), {3} 1 managed / 0 unmanaged.
$logFolder = {0}
New-Item -ItemType Directory -Force -Path $logFolder | Out-Null
$logFile = Join-Path $logFolder 'Discovery.log'
$key = 'HKLM:\SOFTWARE\IXVEVO\MIK\ProgrammableKey'
$expected = "{2}"
$current = (Get-ItemProperty -Path $key -Name 'ProgrammableKeysPayload' -ErrorAction SilentlyContinue).ProgrammableKeysPayload
"$(Get-Date -Format o) {1}: managed {3}, stored payload matches: $($current -eq $expected)" | Out-File $logFile -Append
if ($current) {{ Write-Output ([Convert]::ToBase64String([Text.Encoding]::Unicode.GetBytes($current))) }} else {{ Write-Output "" }}
