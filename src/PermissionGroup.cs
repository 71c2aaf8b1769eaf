/*
 * Pairs one permission name with a list of group names that can be built from a list, a single
 * name, or an ArrayList.
 */
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class PermissionGroup {
    public string Permission;
    public List<string> Group;

    public PermissionGroup(string p, List<string> g)
    {
        // Stores the caller's list itself, so later changes to that list show up here.
        Permission = p; Group = g;
    }

    public PermissionGroup(string p, string g)
    {
        Permission = p; Group = new List<string>(); Group.Add(g);
    }

    public PermissionGroup (string p, ArrayList g) {
        Permission = p; Group = new List<string>();
        // Each ArrayList element is cast to string as it is enumerated, so a non-string element
        // throws InvalidCastException.
        foreach(string k in g)
        {
            Group.Add(k);
        }
    }
}
