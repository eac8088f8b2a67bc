/*
 * Turns a raw ShrineDataJson into typed shrine data. Tags are split on commas, type strings become
 * enums, and each option string is split on pipes into a ShrineOption. ShrineUi reads this data
 * and sets ShrineCompleted. SaveData and LoadData write and read the same fields in the same
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShrineDataObject
{
    /// <summary>
    /// Each option reads "Text|Effect|Variable|RequirementAmount|Other" and needs at least three
    /// fields, the last two being optional. For example "Pray|Effect|25" gives Variable "25",
    /// RequirementAmount 0 and Other empty, while "Pray|Effect|25|50" also sets RequirementAmount
    /// to 50. Text passes through Utility.ReplaceTags first.
    /// </summary>
    public ShrineDataObject(ShrineDataJson data)
    {
        this.ShrineName = data.Name;
        this.ShrineText = data.Text;
        this.ShrineId = data.ID;
        this.Visual = data.Visual;
        this.WrongSacrificeMsg = data.WrongSacrificeMsg;
        // An empty Tags string keeps the empty list rather than adding one empty tag.
        if (data.Tags != string.Empty)
        {
            this.ShrineTags = data.Tags.Split(new char[]
            {
                ','
            }).ToList<string>();
        }
        this.ShrineType = Utility.GetEnumFromString<ShrineTypeEnum>(data.Type);
        // A null or empty SacrificeType becomes None instead of being parsed.
        this.SacrificeType = ((!(data.SacrificeType != null) || !(data.SacrificeType != string.Empty)) ? ShrineSacrificeTypeEnum.None : Utility.GetEnumFromString<ShrineSacrificeTypeEnum>(data.SacrificeType));
        for (int i = 0; i < data.Options.Length; i++)
        {
            ShrineDataObject.ShrineOption shrineOption = new ShrineDataObject.ShrineOption();
            string[] array = data.Options[i].Split(new char[]
            {
                '|'
            });
            shrineOption.Text = Utility.ReplaceTags(array[0]);
            shrineOption.Effect = Utility.GetEnumFromString<ShrineEffectEnum>(array[1]);
            shrineOption.Variable = array[2];
            // An empty fourth field counts as 0, the same as a missing one.
            shrineOption.RequirementAmount = ((array.Length <= 3 || !(array[3] != string.Empty)) ? 0 : int.Parse(array[3]));
            shrineOption.Other = ((array.Length <= 4) ? string.Empty : array[4]);
            this.ShrineOptions.Add(shrineOption);
        }
    }

    public ShrineTypeEnum ShrineType { get; private set; }

    public ShrineSacrificeTypeEnum SacrificeType { get; private set; }

    public string ShrineName { get; private set; }

    public string ShrineText { get; private set; }

    public string ShrineId { get; private set; }

    public string Visual { get; private set; }

    public string WrongSacrificeMsg { get; private set; }

    /// <summary>
    /// MemberwiseClone is shallow: the copy has its own ShrineCompleted and property values but
    /// shares the ShrineTags and ShrineOptions lists with the original.
    /// </summary>
    public ShrineDataObject getCopy()
    {
        return (ShrineDataObject)base.MemberwiseClone();
    }

    /// <summary>
    /// The order must match LoadData exactly; the option count comes first so the reader knows how
    /// many five-value groups follow.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write<ShrineTypeEnum>(this.ShrineType);
        writer.Write<ShrineSacrificeTypeEnum>(this.SacrificeType);
        writer.Write<string>(this.ShrineName);
        writer.Write<string>(this.ShrineText);
        writer.Write<string>(this.ShrineId);
        writer.Write<string>(this.Visual);
        writer.Write<string>(this.WrongSacrificeMsg);
        writer.Write<string>(this.ShrineTags);
        writer.Write<bool>(this.ShrineCompleted);
        writer.Write<int>(this.ShrineOptions.Count);
        for (int i = 0; i < this.ShrineOptions.Count; i++)
        {
            writer.Write<string>(this.ShrineOptions[i].Text);
            writer.Write<ShrineEffectEnum>(this.ShrineOptions[i].Effect);
            writer.Write<string>(this.ShrineOptions[i].Variable);
            writer.Write<int>(this.ShrineOptions[i].RequirementAmount);
            writer.Write<string>(this.ShrineOptions[i].Other);
        }
    }

    public void LoadData(ES2Reader reader)
    {
        this.ShrineType = reader.Read<ShrineTypeEnum>();
        this.SacrificeType = reader.Read<ShrineSacrificeTypeEnum>();
        this.ShrineName = reader.Read<string>();
        this.ShrineText = reader.Read<string>();
        this.ShrineId = reader.Read<string>();
        this.Visual = reader.Read<string>();
        this.WrongSacrificeMsg = reader.Read<string>();
        this.ShrineTags = reader.ReadList<string>();
        this.ShrineCompleted = reader.Read<bool>();
        int num = reader.Read<int>();
        // A fresh list replaces any options the constructor built, so loading never appends to
        // them.
        this.ShrineOptions = new List<ShrineDataObject.ShrineOption>();
        for (int i = 0; i < num; i++)
        {
            ShrineDataObject.ShrineOption shrineOption = new ShrineDataObject.ShrineOption();
            shrineOption.Text = reader.Read<string>();
            shrineOption.Effect = reader.Read<ShrineEffectEnum>();
            shrineOption.Variable = reader.Read<string>();
            shrineOption.RequirementAmount = reader.Read<int>();
            shrineOption.Other = reader.Read<string>();
            this.ShrineOptions.Add(shrineOption);
        }
    }

    /// <summary>
    /// ShrineUi sets this when it opens, and ShrineVisualObject no longer opens the UI once it is
    /// true.
    /// </summary>
    public bool ShrineCompleted;

    public List<string> ShrineTags = new List<string>();

    public List<ShrineDataObject.ShrineOption> ShrineOptions = new List<ShrineDataObject.ShrineOption>();

    public class ShrineOption
    {
        public string Text;

        public ShrineEffectEnum Effect;

        public string Variable;

        /// <summary>
        /// An item must cost more than this for ShrineUi.SacrificeItem to pick the option.
        /// </summary>
        public int RequirementAmount;

        public string Other;
    }
}
