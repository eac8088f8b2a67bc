/*
 * Data for a lootable object: name, contents, and KeyIndexRequired defaulting to -1.
 */
using System.Collections.Generic;

public class LootableObjectData
{
    public List<LootDetails> Contents = new List<LootDetails>();
    public int KeyIndexRequired = -1;
    public string ObjectName = string.Empty;
}
