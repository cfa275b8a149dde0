# Common-Functions.ps1: SQL helpers for Create-OSTables.ps1

function Invoke-SqlBatches([System.Data.SqlClient.SqlConnection] $connection, [System.Data.SqlClient.SqlTransaction] $transaction, [string] $path) {
    $text = [System.IO.File]::ReadAllText($path)
    foreach ($batch in ($text -csplit 'GO')) {
        if ($batch.Trim().Length -gt 0) {
            $cmd = $connection.CreateCommand()
            $cmd.Transaction = $transaction
            $cmd.CommandText = $batch
            [void]$cmd.ExecuteNonQuery()
        }
    }
}

function Invoke-SqlProcedure([System.Data.SqlClient.SqlConnection] $connection, [System.Data.SqlClient.SqlTransaction] $transaction, [string] $name, [hashtable] $parameters = @{}) {
    $cmd = $connection.CreateCommand()
    $cmd.Transaction = $transaction
    $cmd.CommandType = [System.Data.CommandType]::StoredProcedure
    $cmd.CommandText = $name
    foreach ($key in $parameters.Keys) { [void]$cmd.Parameters.AddWithValue($key, $parameters[$key]) }
    [void]$cmd.ExecuteNonQuery()
}
