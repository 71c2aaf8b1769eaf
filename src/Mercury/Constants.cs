/*
 * Shared string constants: scenario names, keys and tags, effect hook names, link and trade
 * identifiers, item fields, and event names. Each is a const, so its value is copied into compiled
 * callers, and changing one requires rebuilding every assembly that uses it.
 */
namespace Mercury {
    public static class Constants {
        #region KEYWORD STYLINGS

            /// <summary>
            /// Scenario names; this region also holds the key and tag strings below.
            /// </summary>
            public const string SCENARIO_READING = "reading";
            public const string SCENARIO_COMBAT = "combat";
            public const string KEY_TYPE = "type";
            public const string KEY_VALUE = "value";
            public const string KEY_STYLE = "style";
            public const string KEY_DROPALL = "dropall";
            public const string KEY_REPLACEITEM = "replaceitem";
            public const string KEY_EXPRESSION = "expression";
            public const string KEY_ICON = "icon";
            public const string KEY_ACTION = "action";
            public const string KEY_HIDE = "hide";
            public const string KEY_ITEM = "item";
            public const string TAG_SETVALUE = "setvalue";
            public const string TAG_CLAMP = "clamp";
        #endregion

        /// <summary>
        /// Effect hook names start with "on", except the per-turn one, whose value is plain
        /// "perturn".
        /// </summary>
        public const string EFFECT_USEITEM = "onUseItem";
        public const string EFFECT_PLAYERDAMAGE = "onPlayerTakeDamage";
        public const string EFFECT_ENEMYDAMAGE = "onEnemyTakeDamage";
        public const string EFFECT_COMBAT_START = "onCombatStart";
        public const string EFFECT_COMBAT_END = "onCombatEnd";
        public const string EFFECT_COMBAT_TURN = "perturn";
        public const string EFFECT_COMBAT_ROLL = "onCombatRoll";
        public const string EFFECT_SECTION_NEW = "onNewSection";
        /// <summary>
        /// Link identifiers, followed by trade limit names; these values are camel-cased, unlike
        /// the lowercase keys above.
        /// </summary>
        public const string LINK_TRADE = "customTrade";
        public const string LINK_ROLL = "customRoll";
        public const string LINK_CONJURE = "conjure";
        public const string TRADE_MAX_PURCHASED = "maxPurchased";
        public const string TRADE_MAX_REQUIRED = "maxRequired";
        public const string TRADE_MAX_BET = "maxBet";
        /// <summary>
        /// Item field names; the constant names say ITEM, while the values say character.
        /// </summary>
        public const string ITEM_NAME = "characterName";
        public const string ITEM_SPRITE = "characterSprite";
        public const string ITEM_TYPE_HIDDEN = "hidden";
        public const string META_SHOWVALUE = "showvalue";

        #region EVENTS

            /// <summary>
            /// Event name strings; StartedPlay is a phrase with spaces rather than an
            /// identifier-style name.
            /// </summary>
            public static class Events {
                public const string Victory = "VictoryEvent";
                public const string Death = "DeathEvent";
                public const string StartedPlay = "Started a Book";
            }
        #endregion
    }
}
