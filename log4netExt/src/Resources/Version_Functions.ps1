# Version-Functions.ps1: checks which procedures a database already holds

function Test-SqlProcedure([System.Data.SqlClient.SqlConnection] $connection, [System.Data.SqlClient.SqlTransaction] $transaction, [string] $name) {
    $cmd = $connection.CreateCommand()
    $cmd.Transaction = $transaction
    $cmd.CommandText = "SELECT COUNT(*) FROM INFORMATION_SCHEMA.ROUTINES WHERE ROUTINE_TYPE = 'PROCEDURE' AND ROUTINE_NAME = @name"
    [void]$cmd.Parameters.AddWithValue('@name', $name)
    return ([int]$cmd.ExecuteScalar() -gt 0)
}
