using UnityEngine;

namespace Tin
{
    /// <summary>
    /// The sprites and colours of a TinButtons: icon sprites, backing sprites, and the backing and
    /// rim colours for enabled and disabled.
    /// </summary>
    public class ButtonLayout : ScriptableObject
    {
        public Sprite Active;
        public Sprite Highlighted;
        public Sprite Disabled;

        public Sprite ActiveBacking;
        public Sprite HighlightedBacking;
        public Sprite DisabledBacking;

        public Color BackingColor = Color.white;
        public Color DisabledColor = Color.grey;
        public Color BackingRim = Color.white;
        public Color DisabledRim = Color.grey;
    }
}
