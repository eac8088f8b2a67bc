/*
 * Holds a city's civilian population and its opinion modifiers toward the city's ruler.
 */
using System.Collections.Generic;
using UnityEngine;

public class SimCivilians
{
    public CityDetails City;
    public List<OpinionModifier> OpinionOfCityRuler = new List<OpinionModifier>();
}
