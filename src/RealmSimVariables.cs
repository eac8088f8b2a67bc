/// <summary>
/// Holds the tuning values of the realm simulation; Init sets them up before the world loads.
/// </summary>
public class RealmSimVariables
{
    public RealmSimVarData Data { get; private set; }

    public void Init()
    {
        Data = new RealmSimVarData();
    }
}
