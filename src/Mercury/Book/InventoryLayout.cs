/*
 * Holds, as an asset created from the editor menu, the layout for a character sheet. It lists stat
 * entries, each pairing an inventory key with its maximum key, an inventory config name, a stat
 * type and a colour, plus inventory groups and two extra groups.
 */
using UnityEngine;
using Tin;
using Tin.Editor.Tick;
using System;

namespace Mercury.Book
{
    [CreateAssetMenu]
    public class InventoryLayout : ScriptableObject
    {
        [Serializable]
        public class StatConfig
        {
            public string inventoryKey;
            public string maxKey;
            public string inventoryConfig;
            public StatType Type;
            public Colour statColor;
        }

        [Serializable]
        public class InventoryConfig
        {
            public string configTitle;
            public string[] categories;
            public bool ShowHiddenItems;
            public bool ShowWhenEmpty;
            public bool ActivatableItems;
            public bool ShowIcons;
            public bool Equippable;

            /// <summary>
            /// True only when the group has neither a title nor any categories, so a group with
            /// either set counts as configured.
            /// </summary>
            public bool IsEmpty()
            {
                return configTitle.IsNullOrEmpty() && (categories == null || categories.Length == 0);
            }
        }

        public enum StatType
        {
            None,
            Stamina,
            Skill,
            Luck,
            Fear
        }

        public StatConfig[] Stats;
        public InventoryConfig[] InventoryGroups;
        public InventoryConfig OverflowGroup;
        public InventoryConfig LeftoverGroup;
    }

}
