using System.Collections.Generic;

/// <summary>
/// Runs the resource nodes of the realm each simulated day. InitStage gathers the nodes the
/// cities of the loaded world contest; a city that contests none works the land around it, a node
/// for each good it uses, yielding a little more a day than a large city uses.
/// </summary>
public class ResourceNodeManager
{
    private static readonly float[] HomeYields = { 1.25f, 1.1f, 0.6f, 0.3f };

    private List<ResourceNodeBase> mNodes = new List<ResourceNodeBase>();

    public void InitStage()
    {
        mNodes.Clear();
        foreach (CityDetails city in RealmSimManager.Instance.GetCities())
        {
            if (city.ContestedResourceNodes.Count == 0)
            {
                for (int i = 0; i < HomeYields.Length; i++)
                {
                    city.ContestedResourceNodes.Add(new ResourceNodeBase { Resource = ResourceId.FOOD + i, AmountPerDay = HomeYields[i], ControllingCity = city });
                }
            }
            for (int i = 0; i < city.ContestedResourceNodes.Count; i++)
            {
                if (!mNodes.Contains(city.ContestedResourceNodes[i]))
                {
                    mNodes.Add(city.ContestedResourceNodes[i]);
                }
            }
        }
    }

    public void AdvanceDay()
    {
        for (int i = 0; i < mNodes.Count; i++)
        {
            mNodes[i].AdvanceDay();
        }
    }
}
