/*
 * Plain data for one backstory entry. Its array fields start as empty arrays rather than null, and
 * DaysUntilRepeatable starts at 2400.
 */
using System;

public class BackstoryJsonObject {
    public string Id;

    public string Category;
    public float ProbabilityWeight;

    public string Goal;

    public String[] StoryPrereq = new String[0];
    public String[] OtherPrereq = new String[0];

    public String[] Text = new String[0];

    public int DaysUntilRepeatable = 2400;

    public String[] LoyaltyQuest = new String[0];

    public String[] Traits = new String[0];
}
