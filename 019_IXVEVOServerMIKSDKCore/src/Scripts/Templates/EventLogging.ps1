# Event logging, put in front of the generated discovery and remediation scripts (not a template: no placeholders).
# Write-MIKEventLog writes one entry to the Application event log and never to the script output.
function Write-MIKEventLog([string]$Message, [string]$EntryType = 'Information') {
    $source = 'IXVEVO MIK'
    try {
        if (-not [System.Diagnostics.EventLog]::SourceExists($source)) { New-EventLog -LogName Application -Source $source }
        Write-EventLog -LogName Application -Source $source -EventId 1000 -EntryType $EntryType -Message $Message
    } catch { }
}
