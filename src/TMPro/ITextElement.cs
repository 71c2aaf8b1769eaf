/*
 * Text element contract that exposes instance identity, shared material, and a rebuild for each
 * canvas update stage.
 */
using UnityEngine;


namespace TMPro
{
    public interface ITextElement
    {
        int GetInstanceID();

        Material sharedMaterial { get; }

        void Rebuild(UnityEngine.UI.CanvasUpdate update);
    }
}
