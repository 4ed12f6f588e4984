/*
 * Checks that DataTable<QuestContent> converts implicitly to and from the same array, and that it
 * is false for a new MyQuestTable but true for three null rows.
 */
using Xunit;

public class Tests_DataTable
{
    [Fact]
    public void DataTable_Converts_Rows_Both_Ways()
    {
        QuestContent[] rows = new QuestContent[3];
        MyQuestTable empty = new MyQuestTable();
        DataTable<QuestContent> table = rows;

        Assert.False(empty);
        Assert.True(table);
        Assert.Equal(3, table.Count);
        QuestContent[] back = table;
        Assert.Same(rows, back);
    }
}
