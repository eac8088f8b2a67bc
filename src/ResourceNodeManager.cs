using System.Collections.Generic;

/// <summary>
/// Runs the resource nodes of the realm each simulated day. InitStage gathers the nodes the
/// cities of the loaded world contest.
/// </summary>
public class ResourceNodeManager
{
    private List<ResourceNodeBase> mNodes = new List<ResourceNodeBase>();

    public void InitStage()
    {
        mNodes.Clear();
        foreach (CityDetails city in RealmSimManager.Instance.GetCities())
        {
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
