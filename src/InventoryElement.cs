using UnityEngine;
using UnityEngine.UI;

public class InventoryElement : MonoBehaviour {

    public Text label;

    /// <summary>
    /// All inventory elements need to implement their on setup.
    /// </summary>
    public virtual void Setup(BBInventoryItem item)
    {
        // Subclasses override this to show more than the description.
        label.text = item.inventoryDescription();
    }

    public void Setup(string s, Color c)
    {
        label.text = s;
        label.color = c;
    }
}

/// <summary>
/// An inventory element with a click callback.
/// </summary>
public class InventoryElementUsable : InventoryElement
{
    
    /// <summary>
    /// Delegate for the when the button is clicked
    /// </summary>
    public delegate void ClickAction();

    /// <summary>
    /// The event that holds all Subscribers.
    /// </summary>
    public ClickAction Click;

    public void Activate()
    {
        //Call event functions
        if (Click != null)
            Click();
    }
}
