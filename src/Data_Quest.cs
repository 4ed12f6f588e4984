using System;

// One quest (an item of Data_Quest_Container.List_Quests).
[Serializable]
public class Data_Quest
{
}
