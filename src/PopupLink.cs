/*
 * Base for links that open a popup. It reads a gameID from the record and treats the link as
 * inactive while the character carries that item. Subclasses fill DoPopup and button handling,
 * then call FinishPopup to notify popupDelegate.
 */
using System.Collections;
using UnityEngine;

public class PopupLink : StoryLink
{
    public GameObject popupDelegate;
    public string gameID;

    public PopupLink(Hashtable aRecord) : base(aRecord)
    {
        if (record["gameID"] != null)
            gameID = record["gameID"] as string;
    }

    public virtual void DoPopup() { }
    public virtual void PerformPopupButtonAction(int actionIndex) { }

    public override bool IsActiveFor(Character character)
    {
        if (character.carryingItem(gameID))
            return false;

        return true;
    }

    public void FinishPopup()
    {
        // popupDelegate must be assigned before this runs; the receiver method itself is optional.
        popupDelegate.SendMessage("PopupRollDidComplete", SendMessageOptions.DontRequireReceiver);
    }

    protected BBInventoryItem ItemWithID(string gameID, int quantity)
    {
        Hashtable record = BBGameController.instance.book.gameObjectWithID(gameID);
        // When the book has no record for the ID, this returns null and the caller gets no item.
        if (record == null)
        {
            Debug.Log("CANNOT FIND GAME ID: " + gameID + ", creating AdHoc Item");
            return null;
        }
        string type = record["type"] as string;
        string name = record["name"] as string;

        BBInventoryItem theItem = new BBInventoryItem(gameID, type, name, quantity, 0);

        return theItem;
    }

}
