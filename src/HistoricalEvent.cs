/*
 * Holds one recorded history entry: a description, importance, date and city, plus a list of tags
 * that each pair an event tag with a city id. The constructors differ only in how much of the date
 * and place is known. They mark a missing month or day with -1 and a missing city with an empty
 * string, and each assigns a fresh Guid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class EventTagDetails
{
    public EventTag eventTag;
    public string cityId;

    public EventTagDetails(EventTag tag, string city)
    {
        this.eventTag = tag;
        this.cityId = city;
    }
}

public class HistoricalEvent
{
    public System.Guid UNIQUE_ID;
    public string Description;
    /// <summary>
    /// Starts empty; AddTag appends without checking for duplicates or null.
    /// </summary>
    public List<EventTagDetails> mTags = new List<EventTagDetails>();
    public int Year;
    public int Month;
    public int Day;
    public string City;
    public HistoricalImportance Importance;

    /// <summary>
    /// Every constructor stores the importance argument in Importance.
    /// </summary>
    public HistoricalEvent(HistoricalImportance importance, int year, int month, int day, string city, string description)
    {
        UNIQUE_ID = Guid.NewGuid();
        this.Description = description;
        this.Year = year;
        this.Month = month;
        this.Day = day;
        this.City = city;
        this.Importance = importance;
    }

    public HistoricalEvent(HistoricalImportance importance, int year, string city, string description)
    {
        this.UNIQUE_ID = Guid.NewGuid();
        this.Description = description;
        this.Year = year;
        // -1 marks a month and day that were not given, since only the year is known.
        this.Month = -1;
        this.Day = -1;
        this.City = city;
        this.Importance = importance;
    }   
    
    public HistoricalEvent(HistoricalImportance importance, int year, string description)
    {
        this.UNIQUE_ID = Guid.NewGuid();
        this.Description = description;
        this.Year = year;
        this.Month = -1;
        this.Day = -1;
        this.City = string.Empty;
        this.Importance = importance;
    }


    public void AddTag(EventTagDetails tag)
    {
        mTags.Add(tag);
    }
}
