/*
 * A component that holds an obstruction type, with an overridable empty Awake.
 */
using UnityEngine;

public class TioStageObject : MonoBehaviour
{
    public ObstructionTypeEnum ObstructionType;

    virtual public void Awake()
    { }
}
