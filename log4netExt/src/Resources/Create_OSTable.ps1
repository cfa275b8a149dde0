# Create-OSTables.ps1: creates the OpenSchema logging tables OS_<logTab>_Main etc.
# Either sqlServer/database (trusted or userName/password) or an open sqlConnection/sqlTransaction.
param(
    [string] $sqlServer,
    [string] $database,
    [string] $logTab,
    [bool] $trusted = $true,
    [string] $sqlScriptPathName,
    [string] $userName,
    [string] $password,
    [bool] $importScripts = $true,
    [System.Data.SqlClient.SqlConnection] $sqlConnection,
    [System.Data.SqlClient.SqlTransaction] $sqlTransaction
)

$ErrorActionPreference = 'Stop'
. (Join-Path (Get-Location) 'Common-Functions.ps1')
. (Join-Path (Get-Location) 'Version-Functions.ps1')

$ownConnection = $false
if ($sqlConnection -eq $null) {
    $builder = New-Object System.Data.SqlClient.SqlConnectionStringBuilder
    $builder['Data Source'] = $sqlServer
    $builder['Initial Catalog'] = $database
    $builder['Integrated Security'] = $trusted
    if (-not $trusted) { $builder['User ID'] = $userName; $builder['Password'] = $password }
    $sqlConnection = New-Object System.Data.SqlClient.SqlConnection $builder.ConnectionString
    $sqlConnection.Open()
    $sqlTransaction = $sqlConnection.BeginTransaction()
    $ownConnection = $true
}

try {
    if ($importScripts -or -not (Test-SqlProcedure $sqlConnection $sqlTransaction 'CREATE_HSPH')) {
        Invoke-SqlBatches $sqlConnection $sqlTransaction (Join-Path $sqlScriptPathName 'Create_HSPH.sql')
    }
    if ($importScripts -or -not (Test-SqlProcedure $sqlConnection $sqlTransaction 'CREATE_OS')) {
        Invoke-SqlBatches $sqlConnection $sqlTransaction (Join-Path $sqlScriptPathName 'Create_OS.sql')
    }
    Invoke-SqlProcedure $sqlConnection $sqlTransaction 'CREATE_HSPH'
    Invoke-SqlProcedure $sqlConnection $sqlTransaction 'CREATE_OS' @{ '@logTab' = $logTab }
    if ($ownConnection) { $sqlTransaction.Commit() }
    Write-Output "Created table OS_$logTab"
}
catch {
    if ($ownConnection) { $sqlTransaction.Rollback() }
    throw
}
finally {
    if ($ownConnection) { $sqlConnection.Close() }
}
