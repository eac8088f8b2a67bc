using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A name/value pair; the parameterless constructor lets Unity serialization create instances
/// before filling fields.
/// </summary>
[System.Serializable]
public class ItemAttribute
{
    public string attributeName;
    public int attributeValue;

    public ItemAttribute(string attributeName, int attributeValue)
    {   
        //The constructor takes all the arguments necessary to instantiate an attribute 
        this.attributeName = attributeName;
        this.attributeValue = attributeValue;
    }
    public ItemAttribute()
    {
        //empty constructor
    }

}

/// <summary>
/// Asset wrapper so an attribute list can be stored and edited as a ScriptableObject.
/// </summary>
public class ItemAttributeList : ScriptableObject
{

    [SerializeField]
    public List<ItemAttribute> itemAttributeList = new List<ItemAttribute>();

  
}
