using System;

// One row of MyQuestTable.
[Serializable]
public struct QuestContent
{
}
