/*
 * A roll link that reads which stat it tests from its record, defaulting to fitness, and falls
 * back to the skill link type.
 */
using Mercury;
using System.Collections;
using UnityEngine;

public class DifficultyLink : RollLink
{
    public string statID = "fitness";

    public DifficultyLink(Hashtable aRecord) : base(aRecord)
    {
        if (record["statID"] != null)
        {
            statID = record["statID"] as string;
        }
    }

    public override LinkType ActiveLinkType()
    {
        return linktype ?? LinkType.SKILL;
    }
}
