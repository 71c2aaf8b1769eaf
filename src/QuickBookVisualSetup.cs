/*
 * Holds a cover image and book-number text for inspector assignment.
 */
using Tin;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class QuickBookVisualSetup : MonoBehaviour{

    public RawImage Cover;
    public TextMeshProUGUI BookNumber;
}
