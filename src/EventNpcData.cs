
/// <summary>
/// Holds an event NPC's id, names and portrait key plus an optional character, and writes them to
/// or reads them from an ES2 save stream. Fields are written and read in the same order, followed
/// by a flag saying whether character data comes after them.
/// </summary>
public class EventNpcData
{

    public EventNpcData(string id, string nm, string lastName, string portrait)
    {
        IdName = id;
        Name = nm;
        LastName = lastName;
        PortraitImage = portrait;
    }

    public string IdName { get; private set; }
    public string Name { get; private set; }
    public string LastName { get; private set; }
    public string PortraitImage { get; private set; }

    public BaseClass Character { get; set; }

    public void SaveData(ES2Writer writer)
    {
        writer.Write(IdName);
        writer.Write(Name);
        writer.Write(LastName);
        writer.Write(PortraitImage);
        // This presence flag tells LoadData whether character data follows in the stream.
        writer.Write(Character != null);

        if (Character != null)
        {
            Character.SaveData(writer);
        }
    }

    public void LoadData(ES2Reader reader)
    {
        IdName = reader.Read<string>();
        Name = reader.Read<string>();
        LastName = reader.Read<string>();
        PortraitImage = reader.Read<string>();
        var hasCharacter = reader.Read<bool>();

        if (hasCharacter)
        {
            Character.LoadData(reader);
        }
    }
}
