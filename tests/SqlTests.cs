/*
 * Checks SQLDB's commands against the database at Stubs.SqlConnection. Table creates and fills a
 * table with rows (1, 'one') and (2, 'two') under a name each test chooses for itself, so no test
 * sees another's rows.
 */
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using MaxTool.Data;
using Xunit;

public class SqlTests
{
    static SQLDB Table(string name)
    {
        var db = new SQLDB(Stubs.SqlConnection);
        db.InsertCommand("CREATE TABLE " + name + " (id INTEGER, name TEXT)");
        db.InsertCommand("INSERT INTO " + name + " VALUES (1, 'one'), (2, 'two')");
        return db;
    }

    static string[] Names(SQLDB db, string table)
    {
        return db.GetDataTable("SELECT name FROM " + table + " ORDER BY id").Rows.Cast<DataRow>().Select(r => (string)r[0]).ToArray();
    }

    [Fact]
    public void ChangesAreSeenWhenReadBack()
    {
        SQLDB db = Table("changes");
        Assert.True(db.InsertCommand("INSERT INTO changes VALUES (3, 'three')"));
        Assert.True(db.UpdateCommand("UPDATE changes SET name = 'uno' WHERE id = 1"));
        Assert.True(db.DeleteCommand("DELETE FROM changes WHERE id = 2"));
        Assert.Equal(new[] { "uno", "three" }, Names(db, "changes"));
    }

    [Fact]
    public void SingleValueIsTheFirstColumnOfTheFirstRow()
    {
        // Two columns and one matching row, (2, 'two'), give the first column's value.
        Assert.Equal("two", Table("single").SelectSingleValue("SELECT name, id FROM single WHERE id > 1"));
    }

    [Fact]
    public void RowsComeAsDataSetTableAndAdapter()
    {
        SQLDB db = Table("rows");
        DataTable table = db.GetDataSet("SELECT * FROM rows ORDER BY id").Tables["DS"];
        // The id comes back as the string "2", so the server here answers the INTEGER column as
        // text; GetDataSet names its table DS.
        Assert.Equal(new object[] { "2", "two" }, table.Rows[1].ItemArray);
        Assert.Equal(new[] { "one", "two" }, Names(db, "rows"));
        var filled = new DataTable();
        db.GetDataAdapter("SELECT * FROM rows").Fill(filled);
        Assert.Equal(2, filled.Rows.Count);
    }

    [Fact]
    public void AFailingInsertThrowsAndTheNextOneWorks()
    {
        SQLDB db = Table("insert_after_failure");
        // A failing insert throws SqlException, while the next test shows that a failing update or
        // delete answers false instead.
        Assert.Throws<SqlException>(() => db.InsertCommand("INSERT INTO missing VALUES (1)"));
        Assert.True(db.InsertCommand("INSERT INTO insert_after_failure VALUES (3, 'three')"));
        Assert.Equal("three", db.SelectSingleValue("SELECT name FROM insert_after_failure WHERE id = 3"));
    }

    [Fact]
    public void AFailingUpdateOrDeleteAnswersFalseAndTheNextOneWorks()
    {
        SQLDB db = Table("change_after_failure");
        Assert.False(db.UpdateCommand("UPDATE missing SET name = 'x'"));
        Assert.True(db.UpdateCommand("UPDATE change_after_failure SET name = 'uno' WHERE id = 1"));
        Assert.False(db.DeleteCommand("DELETE FROM missing"));
        Assert.True(db.DeleteCommand("DELETE FROM change_after_failure WHERE id = 2"));
        Assert.Equal(new[] { "uno" }, Names(db, "change_after_failure"));
    }

    [Fact]
    public void NoRowGivesErrorAndAFailingQueryAnEmptyTable()
    {
        SQLDB db = Table("no_rows");
        // With no matching row SelectSingleValue answers the text "ERROR"; a failing query given
        // to GetDataTable gives an empty table without even columns, not an exception.
        Assert.Equal("ERROR", db.SelectSingleValue("SELECT name FROM no_rows WHERE id = 9"));
        DataTable table = db.GetDataTable("SELECT * FROM missing");
        Assert.Equal(0, table.Rows.Count);
        Assert.Equal(0, table.Columns.Count);
    }
}
